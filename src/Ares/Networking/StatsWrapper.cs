/*
 * Player stat save data: each Stat pairs a stat GUID with an int value under short JSON keys, and
 * StatsWrapper is the versioned blob holding the array. Both types also implement read-only
 * interfaces that expose getters and an enumeration only.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LansaLix.Ares.Networking
{
    [Serializable]
    public sealed class Stat : Stat.IReadonly
    {
        [JsonProperty("id")]
        public string statDataGuid = "";
        [JsonProperty("val")]
        public int value;

        /// <summary>
        /// Getters only, so code holding Stat.IReadonly can read the GUID and value but not assign
        /// them.
        /// </summary>
        public string				StatDataGuid		{ get => statDataGuid; }
        public int					Value				{ get => value; }

        public interface IReadonly
        {
            string StatDataGuid { get; }
            int Value { get; }
        }
    }

    public sealed class StatsWrapper : IPlayerSaveJsonBlob, StatsWrapper.IReadonly
    {
        [JsonProperty("ver")]
        public int    version;
        [JsonProperty("sta")]
        public Stat[] stats = new Stat[0];

        public StatsWrapper()
        {
        }

        /// <summary>
        /// The array is stored by reference, not copied.
        /// </summary>
        public StatsWrapper(int setVersion, Stat[] setStats)
        {
            version	= setVersion;
            stats	= setStats;
        }

        public int Version { get => version; set => version = value; }
        public int? OriginalVersion { get; set; }

        /// <summary>
        /// Yields the stored array itself typed as read-only stats; an empty array enumerates
        /// nothing.
        /// </summary>
        public IEnumerable<Stat.IReadonly>  EnumerateStatsRo()
        {
            return stats;
        }

        public interface IReadonly
        {
            IEnumerable<Stat.IReadonly> EnumerateStatsRo();
        }
    }
}
