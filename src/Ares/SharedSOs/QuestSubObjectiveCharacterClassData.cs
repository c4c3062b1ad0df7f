/*
 * Character class requirement for a sub-objective, given either as a broad class type or as a list
 * of specific class assets.
 */
using System;
using System.Collections.Generic;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {

[Serializable]
public sealed class QuestSubObjectiveCharacterClassData {
    public CharacterClassType CharacterClassType => characterClassType;
    public List<CharacterClassData> SpecificCharacterClasses => specificCharacterClasses;
    /// <summary>
    /// True if the class type is anything other than None, or if at least one specific class is
    /// listed. None with an empty list means there is no class requirement.
    /// </summary>
    public bool RequiresSpecificClass => characterClassType != CharacterClassType.None || specificCharacterClasses.Count > 0;

    [SerializeField]
    private CharacterClassType characterClassType;
    [SerializeField]
    private List<CharacterClassData> specificCharacterClasses = new List<CharacterClassData>();
}
}
