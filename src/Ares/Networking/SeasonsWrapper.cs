/*
 * Season save data serialized with Newtonsoft under short keys: the current season and slice,
 * pending and claimed rewards, progress per reward season, and level history. SeasonsWrapper is
 * the top-level versioned blob that holds one Season. It exposes the current season GUID through
 * IReadonly.
 */
using System;
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
	[Serializable]
	public class PendingSeasonReward
	{
		[JsonProperty("sdg")]
		public string seasonDataGuid = string.Empty;
		[JsonProperty("srg")]
		public string seasonRewardDataGuid = string.Empty;

		public PendingSeasonReward()
		{
		}

		/// <summary>
		/// Pairs a season with one of its rewards; both default to empty strings when deserialized
		/// without values.
		/// </summary>
		public PendingSeasonReward(string setSeasonDataGuid, string setRewardDataGuid)
        {
			seasonDataGuid = setSeasonDataGuid;
			seasonRewardDataGuid = setRewardDataGuid;
        }
	}

	[Serializable]
	public class ClaimedSeasonReward
	{
		[JsonProperty("srd")]
		public string seasonRewardDataGuid = string.Empty;

		public ClaimedSeasonReward()
		{
		}

		public ClaimedSeasonReward(string setDataGuid)
        {
			seasonRewardDataGuid = setDataGuid;
		}
	}

	/// <summary>
	/// Progress level for one season, keyed by its data GUID under "psdg".
	/// </summary>
	[Serializable]
	public class SeasonProgress
	{
		[JsonProperty("psdg")] 
		public string progressForSeasonDataGuid = string.Empty;
	
		// 1 is the starting player level
		[JsonProperty("pls")] 
		public int progressLevelForSeason = 1;

		public SeasonProgress()
		{
		}

		/// <summary>
		/// The single-argument form starts at level 1, the same as the field default, so a new
		/// season never begins at 0.
		/// </summary>
		public SeasonProgress(string setDataGuid)
		{
			progressForSeasonDataGuid = setDataGuid;
			progressLevelForSeason = 1;
		}
		
		public SeasonProgress(string setDataGuid, int setProgress)
		{
			progressForSeasonDataGuid = setDataGuid;
			progressLevelForSeason = setProgress;
		}
	}

	[Serializable]
	public class SeasonLevelHistoryEntry
	{
		[JsonProperty("sle")] 
		public int seasonLevel;
		[JsonProperty("sdg")] 
		public string seasonDataGuid = string.Empty;

		public SeasonLevelHistoryEntry()
		{
		}
		
		public SeasonLevelHistoryEntry(string setSeasonDataGuid, int setSeasonLevel)
		{
			seasonDataGuid = setSeasonDataGuid;
			seasonLevel = setSeasonLevel;
		}
	}
	
	/// <summary>
	/// Every array defaults to empty and every GUID string to string.Empty, so a fresh Season needs
	/// no null checks.
	/// </summary>
	[Serializable]
	public class Season
	{
		[JsonProperty("siup")]
		public int seasonItemUnlockProgress;
		[JsonProperty("csg")]
        public string currentSeasonGuid = string.Empty;
		[JsonProperty("cssg")]
	    public string currentSeasonSliceGuid = string.Empty;
		[JsonProperty("psr")]
		public PendingSeasonReward[] pendingSeasonRewards = new PendingSeasonReward[0];
		[JsonProperty("csr")]
        public ClaimedSeasonReward[] claimedSeasonRewards = new ClaimedSeasonReward[0];
		[JsonProperty("srsg")]
		public string selectedRewardSeasonGuid = string.Empty;
        /// <summary>
        /// Progress entries per reward season; selectedRewardSeasonGuid under "srsg" names one of
        /// those seasons by GUID.
        /// </summary>
        [JsonProperty("arsp")]
        public SeasonProgress[] allRewardSeasonsProgress = new SeasonProgress[0];
        [JsonProperty("slh")]
        public SeasonLevelHistoryEntry[] seasonLevelHistory = new SeasonLevelHistoryEntry[0];
    }
    
	public class SeasonsWrapper : IPlayerSaveJsonBlob, SeasonsWrapper.IReadonly
	{
		[JsonProperty("ver")]
		public int version;
		[JsonProperty("sea")]
		public Season season = new Season();

        public SeasonsWrapper()
        {
        }

        /// <summary>
        /// setSeason is stored as is; passing null makes GetCurrentSeasonGuid throw
        /// NullReferenceException.
        /// </summary>
        public SeasonsWrapper(int setVersion, Season setSeason)
        {
            version = setVersion;
            season = setSeason;
        }

		public int Version { get => version; set => version = value; }
		public int? OriginalVersion { get; set; }

		/// <summary>
		/// Reads through season each time, so it follows any later change to the season object or
		/// its GUID.
		/// </summary>
		public string GetCurrentSeasonGuid()
		{
			return season.currentSeasonGuid;	
		}
		
		public interface IReadonly
		{
			string GetCurrentSeasonGuid();
		}
    }
}
