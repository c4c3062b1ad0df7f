using System;
using System.Collections.Generic;

namespace LansaLix.ReplaySystem
{
    /// <summary>
    /// The type of a replay entry. The value gives the id written before the entry: values below
    /// 8 take one byte in the file, the rest two (see ReplayEntryTypeUtil). The entries are
    /// grouped by the apps that use them; each group ends with a GROUP_END marker, which is never
    /// written.
    /// </summary>
    public enum ReplayEntryType : ushort
    {
        // One-byte ids, for entries the server writes several times a frame. Used by the server
        // only, which never splits its replays, so these short ids are never searched for.
        StopwatchTimeSmall = 1,
        StopwatchTimeFloatSmall,
        TraceTimeIntSmall,
        TraceTimeLongSmall,

        // Two-byte ids from here on. Used by every app.
        Header = 8,
        BuildNumber,
        CommitHash,
        IdleMode,
        ServerLogDir,
        LogFileName,
        CmdLineArgs,
        RandomSeed,
        DateTime,
        DateTimeOffset,
        StopwatchTimeSpan,
        StopwatchIsRunning,
        Exception,
        TaskCancelled,
        CallbackParams,
        SyncContextActionToInvoke,
        AwaitTaskToInvoke,
        ReplayCallbackToInvoke,
        RegisterAwait,
        VerifyRegisterCallback,
        VerifyUnregisterCallback,
        VerifyString,
        TraceStack,
        TraceRecordToReplay,
        HttpResponse,
        HttpResponseData,
        HttpResponseDataNumBytes,
        FileExists,
        FileReadAllText,
        FileReadAllBytes,
        DirectoryExists,
        DirectoryGetFiles,
        WebSocketState,
        WebSocketData,
        WebSocketIsAvailable,
        WebSocketIsConnecting,
        WebSocketOnMessageEventData,
        WebSocketOnErrorEventMsg,
        CrashDumpDir,
        PrevReplayFile,
        IsBackendOnline,
        WaitForTaskDoneIsCompleted,
        CurrentOffsetDayOfYearForDailyQuest,
        LastPassedSeasonSliceGuid,
        DeserializeSaveGameHeader,
        DeserializePlayerSaveFileHeader,
        TimeToSaveTimerIsExpired,
        TimeToSaveTimerStopTime,
        HasAuthTokenRefreshTimerIsExpired,
        HasAuthTokenRefreshTimerStopTime,
        CollectedWarningsFlushTimerIsExpired,
        CollectedWarningsFlushTimerStopTime,
        GROUP_END_IN_ALL,

        // Used by the server only.
        ServerUpdate,
        UdpServerPort,
        UdpServerCreate,
        UdpServerNumBytesSent,
        UdpServerNumBytesReceived,
        UdpServerClientIp,
        UdpServerPollResultLarge,
        UdpServerClientEvent,
        HttpListenerStart,
        HttpListenerRequest,
        GameLiftGameSession,
        DailyChallengeHasEnded,
        IsClientAfk,
        ShutdownScheduledTimerIsExpired,
        ShutdownScheduledTimerStopTime,
        LastPlayerRemovalTimerIsExpired,
        LastPlayerRemovalTimerStopTime,
        ShutdownTimerIsExpired,
        ShutdownTimerStopTime,
        ShouldUpdatePlayerActivityIsExpired,
        ShouldUpdatePlayerActivityStopTime,
        AnalyticsFlushTimerIsExpired,
        AnalyticsFlushTimerStopTime,
        ServerHealthAnalyticsTimerIsExpired,
        ServerHealthAnalyticsTimerStopTime,
        ActiveDailyChallengesTimerIsExpired,
        ActiveDailyChallengesTimerStopTime,
        UptimeBeforeCyclingTimerIsExpired,
        UptimeBeforeCyclingTimerStopTime,
        GROUP_END_IN_SERVER,

        // Used by clients, and kept in a client's simulation playback stream.
        EnteringWorld,
        StopwatchTimeLarge,
        StopwatchTimeFloatLarge,
        UdpClientReceive,
        UdpClientNextSequence,
        UdpClientIsConnected,
        UdpClientEstimatedRtt,
        VerifyPlayerPos,
        GROUP_END_IN_CLIENT_SIMULATION,

        // Used by clients, and kept only in a client's full playback stream.
        FullReplayPreference,
        InputEventTrace,
        InputFieldText,
        UnityWebRequestResult,
        UnityWebRequestResultNumBytesSent,
        UnityWebRequestResultNumBytesReceived,
        SteamClientIsValid,
        SteamClientIsLoggedOn,
        SteamClientSteamId,
        SteamClientName,
        SteamClientState,
        SteamClientAppId,
        SteamClientRestartAppIfNecessary,
        SteamUserGetAuthSessionTicket,
        SteamUserStatsIsAchievementFinished,
        SteamFriendsGetFriends,
        SteamAppsGameLanguage,
        SteamUtilsIsOverlayEnabled,
        SteamUtilsIpCountry,
        SteamUtilsIsSteamInBigPictureMode,
        SteamUtilsIsRunningOnSteamDeck,
        SteamUtilsShowGamepadTextInput,
        SteamUtilsGetEnteredGamepadText,
        ScreenResolutionChange,
        ScreenMainWindowDisplayInfo,
        ScreenResolutions,
        ScreenFullScreen,
        ScreenHeight,
        ScreenWidth,
        ScreenFullScreenMode,
        ScreenDisplayLayout,
        QualitySettingsVSyncCount,
        ApplicationTargetFrameRate,
        ParticleSystemIsPlaying,
        ParticleSystemTime,
        CameraTransform,
        RagdollReady,
        VideoIsPlaying,
        PlayerPrefsGetFloat,
        PlayerPrefsGetInt,
        PlayerPrefsGetString,
        PlayerPrefsHasKey,
        IsPingTime,
        OfflineModeOpenFileSuccess,
        UnityDeltaTime,
        UnityRealtimeSinceStartupAsDouble,
        UnityRealtimeSinceStartup,
        UnitySmoothDeltaTime,
        UnityFixedUnscaledDeltaTime,
        UnityUnscaledDeltaTime,
        UnityFixedUnscaledTimeAsDouble,
        UnityFixedUnscaledTime,
        UnityUnscaledTimeAsDouble,
        UnityUnscaledTime,
        UnityFixedTimeAsDouble,
        UnityFixedTime,
        UnityTimeSinceLevelLoadAsDouble,
        UnityTimeSinceLevelLoad,
        UnityTimeAsDouble,
        UnityTime,
        GROUP_END_IN_CLIENT_FULL,
    }

    public static class ReplayEntryTypeUtil
    {
        private const int NumOneByteIds = 8;
        private const byte OneByteIdBase = 0xF0;
        private const byte TwoByteIdBase = 0xF8;

        /// <summary>
        /// For each first byte of an id, the types whose id starts with it. The GROUP_END markers
        /// are left out, as they are never written.
        /// </summary>
        public static readonly Dictionary<byte, List<ReplayEntryType>> replayEntryStartingBytes = CreateStartingBytes();

        /// <summary>
        /// A one-byte id is 0xF0 plus the value; a two-byte id is 0xF8 with the value's high bits,
        /// then its low byte. So no id is the start of another, and the ids start with bytes that
        /// small numbers and text seldom hold.
        /// </summary>
        public static int GetIdNumBytes(ReplayEntryType type)
        {
            return (ushort)type < NumOneByteIds ? 1 : 2;
        }

        public static byte GetIdIthByte(ReplayEntryType type, int i)
        {
            ushort value = (ushort)type;
            if (GetIdNumBytes(type) == 1)
                return (byte)(OneByteIdBase + value);
            return i == 0 ? (byte)(TwoByteIdBase | (value >> 8)) : (byte)value;
        }

        /// <summary>
        /// A server uses the entries of every app and its own. A client uses those of its playback
        /// stream, the full one unless only its simulation is recorded or played.
        /// </summary>
        public static bool IsUsedByApp(ReplayEntryType type, ReplayAppType appType, Replay.Mode mode,
                                       Replay.ClientReplayType clientReplayType)
        {
            if (ReplayAppTypeUtil.IsServer(appType))
                return type < ReplayEntryType.GROUP_END_IN_SERVER && type != ReplayEntryType.GROUP_END_IN_ALL;
            return IsInClientPlaybackStream(type, clientReplayType == Replay.ClientReplayType.Simulation
                                                        ? Replay.ClientReplayType.Simulation : Replay.ClientReplayType.Full);
        }

        public static bool IsInClientPlaybackStream(ReplayEntryType type, Replay.ClientReplayType clientReplayType)
        {
            if (type >= ReplayEntryType.Header && type < ReplayEntryType.GROUP_END_IN_ALL)
                return true;
            if (type > ReplayEntryType.GROUP_END_IN_SERVER && type < ReplayEntryType.GROUP_END_IN_CLIENT_SIMULATION)
                return true;
            return clientReplayType == Replay.ClientReplayType.Full
                && type > ReplayEntryType.GROUP_END_IN_CLIENT_SIMULATION && type < ReplayEntryType.GROUP_END_IN_CLIENT_FULL;
        }

        private static Dictionary<byte, List<ReplayEntryType>> CreateStartingBytes()
        {
            var startingBytes = new Dictionary<byte, List<ReplayEntryType>>();
            foreach (ReplayEntryType type in Enum.GetValues(typeof(ReplayEntryType)))
            {
                if (type == ReplayEntryType.GROUP_END_IN_ALL || type == ReplayEntryType.GROUP_END_IN_SERVER
                    || type == ReplayEntryType.GROUP_END_IN_CLIENT_SIMULATION || type == ReplayEntryType.GROUP_END_IN_CLIENT_FULL)
                    continue;
                byte firstByte = GetIdIthByte(type, 0);
                if (!startingBytes.TryGetValue(firstByte, out List<ReplayEntryType> types))
                    startingBytes[firstByte] = types = new List<ReplayEntryType>();
                types.Add(type);
            }
            return startingBytes;
        }
    }
}
