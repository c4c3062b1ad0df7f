/*
 * Stores per-chunk audio settings as a ScriptableObject made from the editor asset menu. It holds
 * two flags for silencing the current ambience or music on entry, and four FMOD event references
 * for ambience, music, NPC-interaction and combat overrides. The class only holds these values and
 * exposes them read-only; nothing here plays or stops audio.
 */
using UnityEngine;
using FMODUnity;

namespace LansaLix.Ares
{
    [CreateAssetMenu(menuName = "Artemis/WorldEd/ChunkAudioData")]
    public class ChunkAudioData : BaseData
    {
        [Header("Audio Customization Options")]
        [Tooltip("Current Ambience stopped when player enters tagged chunk. Ambience may restart later")] 
        [SerializeField] private bool silenceAmbienceOnEnter;
        [Tooltip("Current Music stopped when player enters tagged chunk. Music may restart later")]
        [SerializeField] private bool silenceMusicOnEnter;
        [Tooltip("Current Ambience will be overridden with this Event while the player is on the tagged Chunk")] 
        [Space]
        [SerializeField] private EventReference ambienceOverride;
        [Tooltip("Current music will be overridden with this Event while the player is on the tagged Chunk")] 
        [Space]
        [SerializeField] private EventReference musicOverride;
        [Tooltip("Current Music will be overridden with this Event while the player interacts with NPCs")]
        [Space]
        [SerializeField] private EventReference npcInteractMusic;
        [Tooltip("Current Music will be overridden with this Event while the player is in combat on the tagged Chunk")] 
        [Space]
        [SerializeField] private EventReference combatMusic;

        public bool SilenceAmbienceOnEnter => silenceAmbienceOnEnter;
        public bool SilenceMusicOnEnter => silenceMusicOnEnter;
        /// <summary>
        /// EventReference is a struct, so each getter hands callers a copy of the serialized value.
        /// </summary>
        public EventReference AmbienceOverride => ambienceOverride;
        public EventReference MusicOverride => musicOverride;
        public EventReference CombatMusic => combatMusic;
        public EventReference NpcInteractMusic => npcInteractMusic;
    }
}
