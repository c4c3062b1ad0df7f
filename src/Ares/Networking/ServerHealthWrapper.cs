using System;

namespace LansaLix.Ares.Networking
{
    /// <summary>
    /// No JsonProperty attributes here, so the field names are the JSON keys, and renaming a field
    /// changes the serialized form.
    /// </summary>
    [Serializable]
    public sealed class ServerHealth
    {
        public string instanceId = "";
        public bool   isHub;
        public bool   isActive;
        public int    connectedClientCount;
        public long   memoryInUseBytes; // should be uint64. Using int64 instead because int64 is the default for the Newtonsoft serializer
        public int    duration; // in seconds since the last health report
        // bucket values are the number of seconds the server spent in each bucket
        public int    bucket1Value;
        public int    bucket2Value;
        public int    bucket3Value;
        public int    bucket4Value;
        public int    bucket5Value;
        public int    bucket6Value;
        /// <summary>
        /// DateTime.MinValue means no timestamp was set.
        /// </summary>
        public DateTime timestamp = DateTime.MinValue;
        public string buildNumber = "";
        public string fleetId = "";
        public string hostInstanceId = "";
    }

    public sealed class ServerHealthWrapper
    {
        public ServerHealth[] serverHealths = new ServerHealth[0];
    }
}
