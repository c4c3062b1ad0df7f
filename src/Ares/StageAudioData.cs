/*
 * Asset holding one stage's combat music as a list of FMOD event references, in inspector order;
 * the property returns the list itself, so callers can change it.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

namespace LansaLix.Ares
{
    [CreateAssetMenu(menuName = "Artemis/WorldEd/StageAudioData", fileName = "NEW_StageAudioData")]
    public class StageAudioData : BaseData
    {
        [Tooltip("")]
        [Space]
        [SerializeField]
        [Header("Audio Customization Options")]
        private List<EventReference> stageCombatMusicPlaylist = new List<EventReference>();

        public List<EventReference> StageCombatMusicPlaylist => stageCombatMusicPlaylist;
    }
}
