/*
 * Holds the list of NPC dialogue assets and finds one by its ink name.
 */
using LansaLix.SharedDataLoader;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class NpcDialogueDataListData : BaseData
    {
        [SerializeField]
        private List<NpcDialogueData> npcs;

        public List<NpcDialogueData> NPCs => npcs;

        public NpcDialogueData GetNpcWithInkName(string inkName)
        {
            foreach (var npc in npcs)
            {
                // Compares lower-cased copies, so "Bob" matches "bob"; entries with an empty
                // InkName are skipped, the first match wins and null means none matched.
                if (!string.IsNullOrEmpty(npc.InkName) && npc.InkName.ToLower() == inkName.ToLower())
                {
                    return npc;
                }
            }

            return null;
        }
    }
}
