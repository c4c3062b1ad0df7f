/*
 * Player record save data serialized with Newtonsoft under short keys: typed variable sets stored
 * as base64 text, the dialogue events already rolled, and flags for version, patch version and
 * whether the intro run was completed. RecordsWrapper is the top-level blob, and IReadonly exposes
 * only the intro flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    [Serializable]
    public sealed class RecordVariableSet
    {
        /// <summary>
        /// setId is a short, and setDataType says how the bytes decoded from base64EncodedData are
        /// to be read.
        /// </summary>
        [JsonProperty("id")]
        public short                   setId;		
        [JsonProperty("typ")] 
        public PlayerRecordVariableDataType setDataType;
        [JsonProperty("dat")]
        public string                      base64EncodedData;
    }

    [Serializable]
    public sealed class RolledDialogueEvents
    {
        /// <summary>
        /// The count of completed runs at the moment rolledEventGuids was saved, so the two values
        /// describe the same point in time.
        /// </summary>
        [JsonProperty("cpl")]
        public int             runsCompletedWhenEventsWereSaved = 0;
        [JsonProperty("ids")]
        public List<string>    rolledEventGuids                 = new();
    }
    
    public class RecordsWrapper : IPlayerSaveJsonBlob, RecordsWrapper.IReadonly
    {
        [JsonProperty("ver")]
        public int					 version;
        [JsonProperty("pve")]
        public int					 patchVersion;
        [JsonProperty("irc")]
        public bool                  introRunCompleted;
        [JsonProperty("var")]
		public RecordVariableSet[] variableSets     = new RecordVariableSet[0];
        [JsonProperty("rol")]
        public RolledDialogueEvents  rolledDialogueEvents = new();

        public RecordsWrapper()
        {
        }

        /// <summary>
        /// Arrays and the RolledDialogueEvents object are stored by reference, not copied.
        /// </summary>
        public RecordsWrapper(int setVersion, int setPatchVersion, RecordVariableSet[] setRecords, RolledDialogueEvents setRolledDialogueEvents, bool setIntroRunCompleted)
        {
            version				= setVersion;
            patchVersion        = setPatchVersion;
            variableSets		= setRecords;
            rolledDialogueEvents = setRolledDialogueEvents;
            introRunCompleted    = setIntroRunCompleted;
        }

        public int Version { get => version; set => version = value; }
        public int? OriginalVersion { get; set; }
        
        public bool IntroRunCompleted => introRunCompleted;

        /// <summary>
        /// Read-only view with just the intro flag, so holders of IReadonly cannot change the save
        /// data.
        /// </summary>
        public interface IReadonly
        {
            bool IntroRunCompleted { get; }
        }
    }
}
