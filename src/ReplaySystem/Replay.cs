/*
 * Records the program's outside inputs (Steam, screen, Unity clock, web and file results, input
 * events) to a binary replay stream, and on playback hands the recorded values back through the
 * same calls. Each public RecPlayXXX method takes its value by ref: in Recording mode it writes an
 * entry-type id and then the value, and in Playing mode it reads both back and overwrites the ref.
 * StartRecording or StartPlaying moves mode out of None, and Stop moves it back, compressing a
 * recorded file with Deflate. Playback loads the whole decompressed file into memory and can
 * narrow it to client-stream entries and then to one simulation's byte range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Queue;
using LansaLix.ReplaySystem.SteamAPI;
using LansaLix.ReplaySystem.UnityScreen;
using Steamworks;
using UnityEngine;

#pragma warning disable 1998
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 67  // The event xxx is never used

namespace LansaLix.ReplaySystem
{
    using System.Runtime.CompilerServices;

    // When making record-side OR play back-side changes within any of these RecPlayXXX methods, kindly use the 
    // prefix Rec in the name of local vars and parameters for variables that will be used ONLY in recording 
    // mode and the prefix Play for variables ONLY used in playback mode.
	public sealed partial class Replay
	{
        /// <summary>
        /// Holds the header, build number, commit hash, log name and simulation count as they are
        /// recorded or played back; GetMetadataCopy hands it out.
        /// </summary>
        private ReplayMetadata metadata = new ReplayMetadata();

        /// <summary>
        /// The current mode. Every record/play method branches on it, and Stop puts it back to
        /// None.
        /// </summary>
        private Replay.Mode mode;
        /// <summary>
        /// The kind of the last started session. Unlike mode it survives Stop, which lets
        /// WasPlaying, GetRuntimeDisplay and GetPlaybackPercent report on a playback that has
        /// ended.
        /// </summary>
        private Replay.Mode sessionMode;
        /// <summary>
        /// The full path after environment-variable expansion. Stop clears it after playback but
        /// keeps it after recording, since CompressRecordedFile, CreateCompressedCopy and
        /// StopAndDelete still need the file.
        /// </summary>
        private string replayFilePath = "";
        /// <summary>
        /// When true, Stop neither logs nor exits or breaks, and ReplayError skips its log line.
        /// </summary>
        private bool offlinePlayback = false;   // Is replay.exe running and no game client to connect with?
        /// <summary>
        /// Set by StartPlaying; it silences most of this class's Log.Info, Log.Error and Log.Assert
        /// calls.
        /// </summary>
        private bool suppressLogs = false;
        /// <summary>
        /// An empty sentinel so that writer is never null; CloseWriter and CompressRecordedFile
        /// compare against it by reference to tell whether a real file is open.
        /// </summary>
        private static BinaryWriter writerNone = new BinaryWriter(new MemoryStream(new byte[0]));
        private BinaryWriter writer = writerNone;
        /// <summary>
        /// The byte length of the in-memory playback stream; AdvanceToSimulation uses it as the end
        /// of the last simulation's range.
        /// </summary>
        private long playbackStreamLength;
        /// <summary>
        /// The bounds of the part of the stream being played. They start as the whole stream and
        /// AdvanceToSimulation narrows them; CommonChecks stops playback past the end, and
        /// GetPlaybackPercent measures progress between them.
        /// </summary>
        private long playbackStreamBegPos;
        private long playbackStreamEndPos;
        /// <summary>
        /// The empty sentinel reader that matches writerNone; CloseReader swaps it back in after a
        /// playback.
        /// </summary>
        private static BinaryReader readerNone = new BinaryReader(new MemoryStream(new byte[0]));
        private BinaryReader reader = readerNone;
        /// <summary>
        /// Hands out ids for awaits, callbacks and FX controllers; each request goes through
        /// threadLock.
        /// </summary>
        private ReplayAsyncMethodIdProvider asyncMethodIdProvider = new ReplayAsyncMethodIdProvider();
        private bool clientStartupMode = true;  // If playing from client's full replay, in this mode until we find Simulation N entry
        private bool anyInNoneMode = false;     // A non-boot up RecPlayXXX method called while mode == Mode.None
        private bool isHeaderDone = false;      // When this replay's header info has been processed (RecPlayHeader())
        private bool idleMode = false;          // Are we in the period after game boot up and the start of gameplay?
        private bool skipIdleFrames = false;    // Allow replaying through idle frame periods via fast forwarding
        private int clientSimulationIndex;      // When replaying a client's simulation recording, the simulation index to play
        /// <summary>
        /// Starts as a fresh GUID string. RecPlayServerLogDir records it, and on playback it is
        /// replaced by the recorded directory name.
        /// </summary>
        private string serverLogDir = Guid.NewGuid().ToString(); // Log files are put in this directory
        /// <summary>
        /// CommonChecks stops the recording once the writer's position passes this many bytes.
        /// </summary>
        private int maxRecordingSize;    // In bytes
        private ClientReplayType clientReplayType = ClientReplayType.None;
        /// <summary>
        /// The reason given to the last Stop call; GetRuntimeDisplay shows it.
        /// </summary>
        private string stopDesc = "";
        private bool wasError = false;            // At some point were we in an error state
        private bool debuggingOn = false;         // Writing replay debugging assist entries
        private bool isReplayFileCompressed = false;   // At end of recording, do not try to write to file again
        /// <summary>
        /// While set, CommonChecks makes the record/play methods skip their work in both modes.
        /// </summary>
        private bool isPaused = false;
        
        /// <summary>
        /// Guards all replay state. C# locks are re-entrant, so nested calls here (a RecPlayXXX
        /// method into CommonChecks, WriteType or Stop) take the lock again on the same thread
        /// without blocking.
        /// </summary>
        private readonly object threadLock = new object();

        /// <summary>
        /// 10 * 1024 = 10,240 bytes of buffering between the BinaryWriter and the recording file;
        /// data waits there until Flush or Stop.
        /// </summary>
        private const int MemoryBufferSize = 10 * 1024;

        /// <summary>
        /// If an entry type used with the if-changed methods is missing here, the call raises
        /// ReplayAssert, which stops the replay. Each state's Type must also equal its key, because
        /// the if-changed methods assert that as well.
        /// </summary>
        private Dictionary<ReplayEntryType, ReplayWriteIfChangedState> writeIfChangedStates = new Dictionary<ReplayEntryType, ReplayWriteIfChangedState>
        {   // This dictionary has 1 entry per "write if changed" replay entry type used by the engine.  All RecPlayXXXIfChanged() methods must 
            // get their state from this dictionary.
            { ReplayEntryType.ScreenMainWindowDisplayInfo,      new ReplayWriteIfChangedState8(ReplayEntryType.ScreenMainWindowDisplayInfo) },
            { ReplayEntryType.ScreenResolutions,                new ReplayWriteIfChangedState8(ReplayEntryType.ScreenResolutions) },
            { ReplayEntryType.ScreenFullScreen,                 new ReplayWriteIfChangedState8(ReplayEntryType.ScreenFullScreen) },
            { ReplayEntryType.ScreenHeight,                     new ReplayWriteIfChangedState8(ReplayEntryType.ScreenHeight) },
            { ReplayEntryType.ScreenWidth,                      new ReplayWriteIfChangedState8(ReplayEntryType.ScreenWidth) },
            { ReplayEntryType.ScreenFullScreenMode,             new ReplayWriteIfChangedState8(ReplayEntryType.ScreenFullScreenMode) },
            { ReplayEntryType.ScreenDisplayLayout,              new ReplayWriteIfChangedState8(ReplayEntryType.ScreenDisplayLayout) },
            { ReplayEntryType.QualitySettingsVSyncCount,        new ReplayWriteIfChangedState8(ReplayEntryType.QualitySettingsVSyncCount) },
            { ReplayEntryType.ApplicationTargetFrameRate,       new ReplayWriteIfChangedState8(ReplayEntryType.ApplicationTargetFrameRate) },
            { ReplayEntryType.ParticleSystemIsPlaying,          new ReplayWriteIfChangedState8(ReplayEntryType.ParticleSystemIsPlaying) },
            { ReplayEntryType.ParticleSystemTime,               new ReplayWriteIfChangedState8(ReplayEntryType.ParticleSystemTime) },
            { ReplayEntryType.VideoIsPlaying,                   new ReplayWriteIfChangedState8(ReplayEntryType.VideoIsPlaying) },
            { ReplayEntryType.UnityDeltaTime,                   new ReplayWriteIfChangedState8(ReplayEntryType.UnityDeltaTime) },
            { ReplayEntryType.UnitySmoothDeltaTime,             new ReplayWriteIfChangedState8(ReplayEntryType.UnitySmoothDeltaTime) },
            { ReplayEntryType.UnityFixedUnscaledDeltaTime,      new ReplayWriteIfChangedState8(ReplayEntryType.UnityFixedUnscaledDeltaTime) },
            { ReplayEntryType.UnityUnscaledDeltaTime,           new ReplayWriteIfChangedState8(ReplayEntryType.UnityUnscaledDeltaTime) },
            { ReplayEntryType.UnityFixedUnscaledTimeAsDouble,   new ReplayWriteIfChangedState8(ReplayEntryType.UnityFixedUnscaledTimeAsDouble) },
            { ReplayEntryType.UnityFixedUnscaledTime,           new ReplayWriteIfChangedState8(ReplayEntryType.UnityFixedUnscaledTime) },
            { ReplayEntryType.UnityUnscaledTimeAsDouble,        new ReplayWriteIfChangedState8(ReplayEntryType.UnityUnscaledTimeAsDouble) },
            { ReplayEntryType.UnityUnscaledTime,                new ReplayWriteIfChangedState8(ReplayEntryType.UnityUnscaledTime) },
            { ReplayEntryType.UnityFixedTimeAsDouble,           new ReplayWriteIfChangedState8(ReplayEntryType.UnityFixedTimeAsDouble) },
            { ReplayEntryType.UnityFixedTime,                   new ReplayWriteIfChangedState8(ReplayEntryType.UnityFixedTime) },
            { ReplayEntryType.UnityTimeSinceLevelLoadAsDouble,  new ReplayWriteIfChangedState8(ReplayEntryType.UnityTimeSinceLevelLoadAsDouble) },
            { ReplayEntryType.UnityTimeSinceLevelLoad,          new ReplayWriteIfChangedState8(ReplayEntryType.UnityTimeSinceLevelLoad) },
            { ReplayEntryType.UnityTimeAsDouble,                new ReplayWriteIfChangedState8(ReplayEntryType.UnityTimeAsDouble) },
            { ReplayEntryType.UnityTime,                        new ReplayWriteIfChangedState8(ReplayEntryType.UnityTime) },
            { ReplayEntryType.CameraTransform,                  new ReplayWriteIfChangedState8(ReplayEntryType.CameraTransform) },
            { ReplayEntryType.StopwatchIsRunning,               new ReplayWriteIfChangedState8(ReplayEntryType.StopwatchIsRunning) },
            { ReplayEntryType.UdpServerPollResultLarge,         new ReplayWriteIfChangedState8(ReplayEntryType.UdpServerPollResultLarge) },
            { ReplayEntryType.TimeToSaveTimerIsExpired,         new ReplayWriteIfChangedState8(ReplayEntryType.TimeToSaveTimerIsExpired) },
            { ReplayEntryType.TimeToSaveTimerStopTime,          new ReplayWriteIfChangedState8(ReplayEntryType.TimeToSaveTimerStopTime) },
            { ReplayEntryType.HasAuthTokenRefreshTimerIsExpired, new ReplayWriteIfChangedState8(ReplayEntryType.HasAuthTokenRefreshTimerIsExpired) },
            { ReplayEntryType.HasAuthTokenRefreshTimerStopTime, new ReplayWriteIfChangedState8(ReplayEntryType.HasAuthTokenRefreshTimerStopTime) },
            { ReplayEntryType.ShutdownScheduledTimerIsExpired,  new ReplayWriteIfChangedState8(ReplayEntryType.ShutdownScheduledTimerIsExpired) },
            { ReplayEntryType.ShutdownScheduledTimerStopTime,   new ReplayWriteIfChangedState8(ReplayEntryType.ShutdownScheduledTimerStopTime) },
            { ReplayEntryType.LastPlayerRemovalTimerIsExpired,  new ReplayWriteIfChangedState8(ReplayEntryType.LastPlayerRemovalTimerIsExpired) },
            { ReplayEntryType.LastPlayerRemovalTimerStopTime,   new ReplayWriteIfChangedState8(ReplayEntryType.LastPlayerRemovalTimerStopTime) },
            { ReplayEntryType.ShutdownTimerIsExpired,           new ReplayWriteIfChangedState8(ReplayEntryType.ShutdownTimerIsExpired) },
            { ReplayEntryType.ShutdownTimerStopTime,            new ReplayWriteIfChangedState8(ReplayEntryType.ShutdownTimerStopTime) },
            { ReplayEntryType.ShouldUpdatePlayerActivityIsExpired, new ReplayWriteIfChangedState8(ReplayEntryType.ShouldUpdatePlayerActivityIsExpired) },
            { ReplayEntryType.ShouldUpdatePlayerActivityStopTime, new ReplayWriteIfChangedState8(ReplayEntryType.ShouldUpdatePlayerActivityStopTime) },
            { ReplayEntryType.AnalyticsFlushTimerIsExpired,     new ReplayWriteIfChangedState8(ReplayEntryType.AnalyticsFlushTimerIsExpired) },
            { ReplayEntryType.AnalyticsFlushTimerStopTime,      new ReplayWriteIfChangedState8(ReplayEntryType.AnalyticsFlushTimerStopTime) },
            { ReplayEntryType.CollectedWarningsFlushTimerIsExpired, new ReplayWriteIfChangedState8(ReplayEntryType.CollectedWarningsFlushTimerIsExpired) },
            { ReplayEntryType.CollectedWarningsFlushTimerStopTime, new ReplayWriteIfChangedState8(ReplayEntryType.CollectedWarningsFlushTimerStopTime) },
            { ReplayEntryType.ServerHealthAnalyticsTimerIsExpired, new ReplayWriteIfChangedState8(ReplayEntryType.ServerHealthAnalyticsTimerIsExpired) },
            { ReplayEntryType.ServerHealthAnalyticsTimerStopTime, new ReplayWriteIfChangedState8(ReplayEntryType.ServerHealthAnalyticsTimerStopTime) },
            { ReplayEntryType.ActiveDailyChallengesTimerIsExpired, new ReplayWriteIfChangedState8(ReplayEntryType.ActiveDailyChallengesTimerIsExpired) },
            { ReplayEntryType.ActiveDailyChallengesTimerStopTime, new ReplayWriteIfChangedState8(ReplayEntryType.ActiveDailyChallengesTimerStopTime) },
            { ReplayEntryType.UptimeBeforeCyclingTimerIsExpired,         new ReplayWriteIfChangedState8(ReplayEntryType.UptimeBeforeCyclingTimerIsExpired) },
            { ReplayEntryType.UptimeBeforeCyclingTimerStopTime, new ReplayWriteIfChangedState8(ReplayEntryType.UptimeBeforeCyclingTimerStopTime) },
            { ReplayEntryType.CurrentOffsetDayOfYearForDailyQuest, new ReplayWriteIfChangedState8(ReplayEntryType.CurrentOffsetDayOfYearForDailyQuest) },
            { ReplayEntryType.WebSocketIsAvailable,             new ReplayWriteIfChangedState8(ReplayEntryType.WebSocketIsAvailable) },
            { ReplayEntryType.SteamClientIsValid,               new ReplayWriteIfChangedState8(ReplayEntryType.SteamClientIsValid) },
            { ReplayEntryType.WaitForTaskDoneIsCompleted,       new ReplayWriteIfChangedState8(ReplayEntryType.WaitForTaskDoneIsCompleted) },

            { ReplayEntryType.LastPassedSeasonSliceGuid,        new ReplayWriteIfChangedState32(ReplayEntryType.LastPassedSeasonSliceGuid) },
            { ReplayEntryType.DailyChallengeHasEnded,           new ReplayWriteIfChangedState32(ReplayEntryType.DailyChallengeHasEnded) },
            { ReplayEntryType.IsClientAfk,                      new ReplayWriteIfChangedState32(ReplayEntryType.IsClientAfk) },
            { ReplayEntryType.SteamUtilsIsSteamInBigPictureMode, new ReplayWriteIfChangedState32(ReplayEntryType.SteamUtilsIsSteamInBigPictureMode) },
            { ReplayEntryType.SteamUtilsIsRunningOnSteamDeck,   new ReplayWriteIfChangedState32(ReplayEntryType.SteamUtilsIsRunningOnSteamDeck) },
    };

        /// <summary>
        /// None means no replay is active; the record/play methods then leave the caller's values
        /// as they are.
        /// </summary>
        public enum Mode
		{
			None,
			Recording,
			Playing
		}

		/// <summary>
		/// StartPlaying with Full or Simulation cuts the stream down to the entries that
		/// ReplayEntryTypeUtil.IsInClientPlaybackStream accepts for that value, while None keeps
		/// the file whole. When recording, TurnOffRecordingFullReplay switches Full to Simulation.
		/// </summary>
		public enum ClientReplayType
		{
			None,
			Full,
			Simulation
		}

        /// <summary>
        /// IsCurrentVersion compares the header's Version with CurrentVersion; the other constants
        /// name the earlier values.
        /// </summary>
        public const int CurrentVersion = 2;
        public const int VersionInitial = 0;
        public const int VersionFullClientReplay = 1;
        public const int VersionTurnOffFullReplay = 2;
        


        /// <summary>
        /// Marks entry into a simulation. Clearing clientStartupMode lets RecPlayUdpClientReceive
        /// start recording or playing packets. The counter makes the first world entered
        /// "Simulation 0" in the log and the second "Simulation 1".
        /// </summary>
        public void RecPlayEnteringWorld()
        {
            RecPlayType(ReplayEntryType.EnteringWorld, true);
            this.clientStartupMode = false;
            this.metadata.NumClientEnterWorlds++;

            if (IsRecording())
            {
                Log.Info(LogGroups.Replay, $"Starting simulation: 'Simulation {metadata.NumClientEnterWorlds - 1}'");
            }
        }
        
        /// <summary>
        /// expectToFind is true, so on playback a missing input trace is a replay error that stops
        /// the replay.
        /// </summary>
        public void RecPlayInputEvents(InputEventTraceWrapper trace)
        {
            RecPlayEntry(ReplayEntryType.InputEventTrace, trace, true);
        }

        /// <summary>
        /// The result and its two byte counts are three separate entries, and playback reads them
        /// in this same order, so these calls must not be reordered.
        /// </summary>
        public void RecPlayUnityWebRequestResult(UnityHttpRequest.UnityWebRequestResult requestResult, ref uint numBytesSent, 
                                                                                                       ref uint numBytesReceived) 
        {
            RecPlayEntry(ReplayEntryType.UnityWebRequestResult, requestResult, true);
            RecPlayUInt(ReplayEntryType.UnityWebRequestResultNumBytesSent, ref numBytesSent, true, false);
            RecPlayUInt(ReplayEntryType.UnityWebRequestResultNumBytesReceived, ref numBytesReceived, true, false);
        }

        /// <summary>
        /// Written only when the value differs from resultPrev or the if-changed state forces it;
        /// on playback an absent entry leaves result equal to resultPrev.
        /// </summary>
        public void RecPlaySteamClientIsValid(ref bool result, ref bool resultPrev) 
        {
            RecPlayBoolIfChanged(ReplayEntryType.SteamClientIsValid, ref result, ref resultPrev); 
        }

        /// <summary>
        /// A plain entry written on every call. The true/false arguments mean playback requires the
        /// entry and does not compare the recorded value with the live one.
        /// </summary>
        public void RecPlaySteamClientIsLoggedOn(ref bool result) 
        {
            RecPlayBool(ReplayEntryType.SteamClientIsLoggedOn, ref result, true, false); 
        }

        public void RecPlaySteamClientSteamId(ref ulong result) 
        {
            RecPlayULong(ReplayEntryType.SteamClientSteamId, ref result, true, false); 
        }

        public void RecPlaySteamClientName(ref string result) 
        {
            RecPlayString(ReplayEntryType.SteamClientName, ref result, true, false); 
        }

        public void RecPlaySteamClientState(ref byte result) 
        {
            RecPlayByte(ReplayEntryType.SteamClientState, ref result, true, false); 
        }

        public void RecPlaySteamClientAppId(ref uint result) 
        {
            RecPlayUInt(ReplayEntryType.SteamClientAppId, ref result, true, false); 
        }

        public void RecPlaySteamClientRestartAppIfNecessary(ref bool result) 
        {
            RecPlayBool(ReplayEntryType.SteamClientRestartAppIfNecessary, ref result, true, false); 
        }

        /// <summary>
        /// The ticket goes through AuthTicketWrapper so it can be written and read as an
        /// IReplayEntry.
        /// </summary>
        public void RecPlaySteamUserGetAuthSessionTicket(AuthTicket result) 
        {
            RecPlayEntry(ReplayEntryType.SteamUserGetAuthSessionTicket, new AuthTicketWrapper(result), true); 
        }

        public void RecPlaySteamUserStatsIsAchievementFinished(ref bool result) 
        {
            RecPlayBool(ReplayEntryType.SteamUserStatsIsAchievementFinished, ref result, true, false); 
        }

        /// <summary>
        /// The wrapper is a local, so after playback fills it the friend has to be copied back into
        /// the ref.
        /// </summary>
        public void RecPlaySteamFriendsGetFriends(ref Friend friend) 
        {
            var wrapper = new SteamFriendWrapper(friend);
            RecPlayEntry(ReplayEntryType.SteamFriendsGetFriends, wrapper, true); 
            friend = wrapper.friend;
        }

        public void RecPlaySteamAppsGameLanguage(ref string result) 
        {
            RecPlayString(ReplayEntryType.SteamAppsGameLanguage, ref result, true, false); 
        }

        public void RecPlaySteamUtilsIsOverlayEnabled(ref bool result) 
        {
            RecPlayBool(ReplayEntryType.SteamUtilsIsOverlayEnabled, ref result, true, false); 
        }

        public void RecPlaySteamUtilsIpCountry(ref string result) 
        {
            RecPlayString(ReplayEntryType.SteamUtilsIpCountry, ref result, true, false); 
        }

        public void RecPlaySteamUtilsIsSteamInBigPictureMode(ref bool result, ref bool resultPrev) 
        {
            RecPlayBoolIfChanged(ReplayEntryType.SteamUtilsIsSteamInBigPictureMode, ref result, ref resultPrev); 
        }

        public void RecPlaySteamUtilsIsRunningOnSteamDeck(ref bool result, ref bool resultPrev) 
        {
            RecPlayBoolIfChanged(ReplayEntryType.SteamUtilsIsRunningOnSteamDeck, ref result, ref resultPrev); 
        }

        public void RecPlaySteamUtilsShowGamepadTextInput(ref bool result) 
        {
            RecPlayBool(ReplayEntryType.SteamUtilsShowGamepadTextInput, ref result, true, false); 
        }

        public void RecPlaySteamUtilsGetEnteredGamepadText(ref string result) 
        {
            RecPlayString(ReplayEntryType.SteamUtilsGetEnteredGamepadText, ref result, true, false); 
        }

        /// <summary>
        /// Records the screen size only when it differs from resolutionPrev, then updates
        /// resolutionPrev. On playback the entry is optional and is applied only when it differs
        /// from the current screen. Example: with resolutionPrev 1920x1080 and a screen at
        /// 1280x720, recording writes 1280 and 720; playing that on a 1920x1080 screen calls
        /// Screen.SetResolution(1280, 720, false), which gives a windowed screen.
        /// </summary>
        public void RecPlayScreenResolution(ref Resolution resolutionPrev)
        {  // Called from Update()

            lock(threadLock){
                var type = ReplayEntryType.ScreenResolutionChange;
                if (CommonChecks(type)) return; 

                if (mode == Mode.Recording) {
                    if (Screen.width != resolutionPrev.width || Screen.height != resolutionPrev.height){
                        WriteType(type);
                        writer.Write(Screen.width);
                        writer.Write(Screen.height);
                        resolutionPrev.width = Screen.width;
                        resolutionPrev.height = Screen.height;
                    }
                }

                else if (mode == Mode.Playing) {
                    try {
                        if (ReadType(type, false)) {
                            // Found a resolution change
                            int resWidth = reader.ReadInt32();
                            int resHeight = reader.ReadInt32();

                            // The resolution change differed from the current.  Change it
                            if (resWidth != Screen.width || resHeight != Screen.height){
                                // The Editor's game view can't be resized this way, so the replay
                                // stops with an assertion that tells the user which size to set.
                                if (Application.isEditor) {
                                    ReplayAssert(false,
                                        string.Format("This replay was recorded at screen resolution ({0}x{1}).  Since this is "
                                        + "the Editor, you'll have to manual set the game view to this resolution and restart the replay.",
                                        resWidth, resHeight));
                                }
                                else Screen.SetResolution(resWidth, resHeight, false);
                            }
                        }
                    } catch (EndOfStreamException) {
                        // Running out of data in the middle of the entry ends playback through
                        // Stop.
                        OnEndOfStream();
                    }
                }
            }

        }

        /// <summary>
        /// Follows the same if-changed pattern as the other Update-time screen values, with the
        /// display info written as an IReplayEntry.
        /// </summary>
        public void RecPlayScreenMainWindowDisplayInfo(
                                                ref DisplayInfoWrapper displayInfoResult, ref 
                                                DisplayInfoWrapper displayInfoPrev)  // Called from Update()
        {
            RecPlayEntryIfChanged(ReplayEntryType.ScreenMainWindowDisplayInfo, 
                                            ref displayInfoResult, 
                                            ref displayInfoPrev);
        }

        public void RecPlayScreenResolutions(ref ResolutionArrayWrapper resolutionsResult, ref ResolutionArrayWrapper resolutionsPrev)
        {  // Called from Update()
            RecPlayEntryIfChanged(ReplayEntryType.ScreenResolutions, ref resolutionsResult, ref resolutionsPrev);
        }

        public void RecPlayScreenFullScreen(ref bool fullScreenResult, ref bool fullScreenPrev)
        {  // Called from Update()
            RecPlayBoolIfChanged(ReplayEntryType.ScreenFullScreen, ref fullScreenResult, ref fullScreenPrev);
        }

        public void RecPlayScreenHeight(ref int heightResult, ref int heightPrev)
        {  // Called from Update()
            RecPlayIntIfChanged(ReplayEntryType.ScreenHeight, ref heightResult, ref heightPrev);
        }

        public void RecPlayScreenWidth(ref int widthResult, ref int widthPrev)
        {  // Called from Update()
            RecPlayIntIfChanged(ReplayEntryType.ScreenWidth, ref widthResult, ref widthPrev);
        }

        /// <summary>
        /// The mode is stored as a single byte. modePrev keeps the byte form, and the played-back
        /// byte is cast back into the enum.
        /// </summary>
        public void RecPlayScreenFullScreenMode(ref FullScreenMode mode, ref byte modePrev)
        {  // Called from Update()
           
            byte modeByte = (byte) mode;
            RecPlayByteIfChanged(ReplayEntryType.ScreenFullScreenMode, ref modeByte, ref modePrev);
            mode = (FullScreenMode) modeByte;
        }

        public void RecPlayScreenDisplayLayout(ref DisplayInfoListWrapper displayLayoutResult, ref DisplayInfoListWrapper displayLayoutPrev)
        {  // Called from Update()
            RecPlayEntryIfChanged(ReplayEntryType.ScreenDisplayLayout, ref displayLayoutResult, ref displayLayoutPrev);
        }

        public void RecPlayQualitySettingsVSyncCount(ref int vSyncCountResult, ref int vSyncCountPrev)
        {  // Called from Update()
            RecPlayIntIfChanged(ReplayEntryType.QualitySettingsVSyncCount, ref vSyncCountResult, ref vSyncCountPrev);
        }

        public void RecPlayApplicationTargetFrameRate(ref int targetFrameRateResult, ref int targetFrameRatePrev)
        {  // Called from Update()
            RecPlayIntIfChanged(ReplayEntryType.ApplicationTargetFrameRate, ref targetFrameRateResult, ref targetFrameRatePrev);
        }

        public void RecPlayParticleSystemIsPlaying(ref bool isPlaying, ref bool isPlayingPrev)
        {
            RecPlayBoolIfChanged(ReplayEntryType.ParticleSystemIsPlaying, ref isPlaying, ref isPlayingPrev);
        }

        public void RecPlayParticleSystemTime(ref float time, ref float timePrev)
        {
            RecPlayFloatIfChanged(ReplayEntryType.ParticleSystemTime, ref time, ref timePrev);
        }

        public void RecPlayCameraTransform(ref ReplayUnityPosRot cameraTransform, ref ReplayUnityPosRot cameraTransformPrev)
        {  // Called from Update()
            RecPlayEntryIfChanged(ReplayEntryType.CameraTransform, ref cameraTransform, ref cameraTransformPrev);
        }

        /// <summary>
        /// Besides the entry, metadata notes whether full replay was off from the start. On
        /// playback it reflects the recorded preference, because the bool is overwritten before the
        /// assignment.
        /// </summary>
        public void RecPlayFullReplayPreference(bool fullReplayPrefOn)
        {
            RecPlayBool(ReplayEntryType.FullReplayPreference, ref fullReplayPrefOn, true, false);
            this.metadata.IsFullReplayDisabledRightAway = !fullReplayPrefOn;
        }

        public void RecPlayRagdollReady(ref bool ragdollReady)
        {
            RecPlayBool(ReplayEntryType.RagdollReady, ref ragdollReady, true, false);
        }

        public void RecPlayVideoIsPlaying(ref bool isPlaying, ref bool isPlayingPrev)
        {
            RecPlayBoolIfChanged(ReplayEntryType.VideoIsPlaying, ref isPlaying, ref isPlayingPrev);
        }

        /// <summary>
        /// PlayerPrefs reads are recorded as returned, and playback hands back the recorded result
        /// in place of the locally stored one.
        /// </summary>
        public void RecPlayPlayerPrefsGetFloat(ref float result)
        {  
            RecPlayFloat(ReplayEntryType.PlayerPrefsGetFloat, ref result, true, false);
        }

        public void RecPlayPlayerPrefsGetInt(ref int result)
        {  
            RecPlayInt(ReplayEntryType.PlayerPrefsGetInt, ref result, true, false);
        }

        public void RecPlayPlayerPrefsGetString(ref string result)
        {  
            RecPlayString(ReplayEntryType.PlayerPrefsGetString, ref result, true, false);
        }

        public void RecPlayPlayerPrefsHasKey(ref bool result)
        {  
            RecPlayBool(ReplayEntryType.PlayerPrefsHasKey, ref result, true, false);
        }

        public void RecPlayInputFieldText(ref string fieldText)
        {  
            RecPlayString(ReplayEntryType.InputFieldText, ref fieldText, true, false);
        }

        public void RecPlayIsPingTime(ref bool result)
        {  
            RecPlayBool(ReplayEntryType.IsPingTime, ref result, true, false);
        }

        /// <summary>
        /// Each Unity clock value below is its own if-changed entry. A frame in which a value did
        /// not change writes nothing for it, and playback then reuses the previous value.
        /// </summary>
        public void RecPlayUnityDeltaTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityDeltaTime, ref time, ref timePrev);
        }

        /// <summary>
        /// Realtime since startup is written on every call rather than only when it changes.
        /// </summary>
        public void RecPlayUnityRealtimeSinceStartupAsDouble(ref double time)
        {  
            RecPlayDouble(ReplayEntryType.UnityRealtimeSinceStartupAsDouble, ref time, true, false);
        }

        public void RecPlayUnityRealtimeSinceStartup(ref float time)
        {  
            RecPlayFloat(ReplayEntryType.UnityRealtimeSinceStartup, ref time, true, false);
        }

        public void RecPlayUnitySmoothDeltaTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnitySmoothDeltaTime, ref time, ref timePrev);
        }

        public void RecPlayUnityFixedUnscaledDeltaTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityFixedUnscaledDeltaTime, ref time, ref timePrev);
        }

        public void RecPlayUnityUnscaledDeltaTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityUnscaledDeltaTime, ref time, ref timePrev);
        }

        public void RecPlayUnityFixedUnscaledTimeAsDouble(ref double time, ref double timePrev)
        {   // Called from Update()
            RecPlayDoubleIfChanged(ReplayEntryType.UnityFixedUnscaledTimeAsDouble, ref time, ref timePrev);
        }

        public void RecPlayUnityFixedUnscaledTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityFixedUnscaledTime, ref time, ref timePrev);
        }

        public void RecPlayUnityUnscaledTimeAsDouble(ref double time, ref double timePrev)
        {   // Called from Update()
            RecPlayDoubleIfChanged(ReplayEntryType.UnityUnscaledTimeAsDouble, ref time, ref timePrev);
        }

        public void RecPlayUnityUnscaledTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityUnscaledTime, ref time, ref timePrev);
        }

        public void RecPlayUnityFixedTimeAsDouble(ref double time, ref double timePrev)
        {   // Called from Update()
            RecPlayDoubleIfChanged(ReplayEntryType.UnityFixedTimeAsDouble, ref time, ref timePrev);
        }

        public void RecPlayUnityFixedTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityFixedTime, ref time, ref timePrev);
        }

        public void RecPlayUnityTimeSinceLevelLoadAsDouble(ref double time, ref double timePrev)
        {   // Called from Update()
            RecPlayDoubleIfChanged(ReplayEntryType.UnityTimeSinceLevelLoadAsDouble, ref time, ref timePrev);
        }

        public void RecPlayUnityTimeSinceLevelLoad(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityTimeSinceLevelLoad, ref time, ref timePrev);
        }

        public void RecPlayUnityTimeAsDouble(ref double time, ref double timePrev)
        {   // Called from Update()
            RecPlayDoubleIfChanged(ReplayEntryType.UnityTimeAsDouble, ref time, ref timePrev);
        }

        public void RecPlayUnityTime(ref float time, ref float timePrev)
        {   // Called from Update()
            RecPlayFloatIfChanged(ReplayEntryType.UnityTime, ref time, ref timePrev);
        }

        public void RecPlayWebSocketIsAvailable(ref bool available, ref bool availablePrev)
        {
            RecPlayBoolIfChanged(ReplayEntryType.WebSocketIsAvailable, ref available, ref availablePrev);
        }

        public void RecPlayWebSocketIsConnecting(ref bool connecting)
        {
            RecPlayBool(ReplayEntryType.WebSocketIsConnecting, ref connecting, true, false);
        }

        /// <summary>
        /// Stored as a length-prefixed byte array.
        /// </summary>
        public void RecPlayWebSocketOnMessageEventParams(ref byte[] data)
        {
            RecPlayByteArray(ReplayEntryType.WebSocketOnMessageEventData, ref data, true);
        }

        public void RecPlayWebSocketOnErrorEventParams(ref string errorMsg)
        {
            RecPlayString(ReplayEntryType.WebSocketOnErrorEventMsg, ref errorMsg, true, false);
        }

        public void RecPlayCrashDumpDir(ref string crashDumpDir)
        {
            RecPlayString(ReplayEntryType.CrashDumpDir, ref crashDumpDir, true, false);
        }

        /// <summary>
        /// The parameter hides the replayFilePath field, so only the caller's string is recorded or
        /// overwritten.
        /// </summary>
        public void RecPlayPrevReplayFile(ref string replayFilePath)
        {
            RecPlayString(ReplayEntryType.PrevReplayFile, ref replayFilePath, true, false);
        }

        public void RecPlayOfflineModeOpenFileSuccess(ref bool success)
        {
            RecPlayBool(ReplayEntryType.OfflineModeOpenFileSuccess, ref success, true, false);
        }

        public void RecPlayIsBackendOnline(ref bool isBackendOnline)
        {
            RecPlayBool(ReplayEntryType.IsBackendOnline, ref isBackendOnline, true, false);
        }

        public void RecPlayWaitForTaskDoneIsCompleted(ref bool result, ref bool resultPrev)
        {
            RecPlayBoolIfChanged(ReplayEntryType.WaitForTaskDoneIsCompleted, ref result, ref resultPrev);
        }

        /// <summary>Start recording a replay to the specified file</summary>
        public void StartRecording(string replayFilePath, ReplayHeader header, int maxRecordingSize)
        {
            // Starting is only allowed from None; a call while a session is running does nothing.
            lock(threadLock){
                if(this.mode != Mode.None)
                    return;

                try
                {
                    // sessionMode and the other settings are set before the file is opened, so
                    // they remain even if opening fails.
                    this.sessionMode = Mode.Recording;
                    this.clientReplayType = ClientReplayType.Full;
                    this.replayFilePath = Path.GetFullPath(Environment.ExpandEnvironmentVariables(replayFilePath));
                    this.maxRecordingSize = maxRecordingSize;
                    this.isReplayFileCompressed = false;
                    // Creates the folder if needed. The file is then opened with FileShare.Read so
                    // that CreateCompressedCopy can read it while the writer still holds it.
                    Directory.CreateDirectory(Path.GetDirectoryName(this.replayFilePath));
                    this.writer = new BinaryWriter(new BufferedStream(File.Open(this.replayFilePath,FileMode.Create,FileAccess.ReadWrite,FileShare.Read),
                                                                                                        Replay.MemoryBufferSize));

                    // mode must be Recording before RecPlayHeader, because the record/play methods
                    // write only in Recording mode. This makes the header the first entry in the
                    // file.
                    this.mode = Mode.Recording;

                    RecPlayHeader(header);
                    // GetInitialIdleMode reads the header set just above, so this call must follow
                    // RecPlayHeader. Servers start in idle mode, and the choice is itself recorded
                    // as an IdleMode entry.
                    SetIdleMode(GetInitialIdleMode());
                    // Records the GUID-named log directory so that playback restores the same
                    // name.
                    RecPlayServerLogDir();

                    if (ReplayAppTypeUtil.IsServer(header.AppType))
                        Log.Assert(LogGroups.Engine, true);
                }
                catch (Exception exception)
                {
                    // Failures are logged unless suppressed and are not rethrown. mode may already
                    // be Recording if the failure came after it was set.
                    if (!this.suppressLogs)
                    {
                       Log.Error(LogGroups.Replay, $"Failed to start recording replay: {exception}");
                    }
                }
            }
        }

        /// <summary>
        /// The defaults expect a Deflate-compressed file like the one Stop writes; passing
        /// compressed false reads raw bytes. onlyHeader stops after the header and leaves mode at
        /// Playing. progressBar, when given, receives a short status text at each phase.
        /// </summary>
        public void StartPlaying(string replayFilePath, 
                                ClientReplayType clientReplayType = ClientReplayType.None, 
                                int simulationIndex = 0, 
                                bool skipIdleFrames = false, 
                                bool offlinePlayback = false, 
                                bool suppressLogs = false,
                                bool compressed = true,
                                bool onlyHeader = false,
                                System.Action<string> progressBar = null)
        {
            lock(threadLock){
                // As in StartRecording, a running session makes this call do nothing.
                if(this.mode != Mode.None)
                    return;

                this.sessionMode = Mode.Playing;
                this.offlinePlayback = offlinePlayback;
                this.suppressLogs = suppressLogs;
                this.clientReplayType = clientReplayType;
                this.replayFilePath = Path.GetFullPath(Environment.ExpandEnvironmentVariables(replayFilePath));
                this.clientSimulationIndex = simulationIndex;
                this.skipIdleFrames = skipIdleFrames;
                

                try
                {
                    // A DeflateStream can't seek, so a compressed file is copied whole into
                    // memory. That lets SetPosition, IterateEntries and AdvanceToSimulation move
                    // the reader freely.
                    Stream stream = new BufferedStream(File.Open(this.replayFilePath,FileMode.Open,FileAccess.Read,FileShare.Read));

                    if (compressed) {
                        if (progressBar != null)
                            progressBar("Decompressing stream");
                        // Disposing the DeflateStream also closes the file stream under it, so the
                        // file is released once its bytes are in memory.
                        using (Stream deflateStream = new DeflateStream(stream, CompressionMode.Decompress)){
                            stream = new MemoryStream();
                            deflateStream.CopyTo(stream);
                            stream.Position = 0;
                        }
                    }
                    
                    if(clientReplayType != ClientReplayType.None){
                        if (progressBar != null)
                            progressBar("Splitting stream");
                        // The split copy replaces the stream, and the using disposes the larger
                        // stream it was taken from.
                        using (Stream originalStream = stream){
                            stream = CreateSplitClientStream(originalStream, clientReplayType);
                        }
                    }
                        
                    if (progressBar != null)
                        progressBar("Initializing to play");
                    // mode becomes Playing before the header is read, since reads happen only in
                    // Playing mode.
                    this.reader = new BinaryReader(stream);
                    this.mode = Mode.Playing;
                    // The playable range starts as the whole stream; AdvanceToSimulation may
                    // narrow it later.
                    this.playbackStreamLength = this.reader.BaseStream.Length;
                    this.playbackStreamBegPos = 0; 
                    this.playbackStreamEndPos = this.playbackStreamLength;

                    // Read type must be assigned first because RecPlayHeader() checks it
                    RecPlayHeader(new ReplayHeader());
                    // A header-only load skips reading the idle mode and the log directory; mode
                    // stays at Playing.
                    if (onlyHeader)
                        return;
                    // The false argument is replaced by the recorded idle mode, and the next call
                    // overwrites serverLogDir with the recorded directory.
                    RecPlayIdleMode(false);
                    RecPlayServerLogDir();

                    if (ReplayAppTypeUtil.IsServer(this.metadata.Header.AppType)) 
                        Log.NoOp();  // Replay.exe doesn't have the logger set up
                }
                catch (Exception exception)
                {
                    if (!this.suppressLogs){
                        Log.Error(LogGroups.Replay, $"Failed to start playing replay: {exception}");
                    }
                }
            }
        }

        /// <summary>
        /// Adds the reader's byte position to the stop reason.
        /// </summary>
        private void OnEndOfStream()
        {
            Stop($"Reached end of replay file {reader.BaseStream.Position}");
        }

        private void OnReachedMaxSize()
        {
            Stop("Reached max replay file size");
        }

        /// <summary>
        /// Setting wasError lets GetPlaybackPercent and GetRuntimeDisplay keep showing a percentage
        /// after the error has stopped the replay.
        /// </summary>
        private void OnReplayError(string errorMsg)
        {
            wasError = true;
            Stop(errorMsg);
        }

        public void OnShutdown()
        {
            // A shutdown ends the session like any other Stop; a recording is compressed on the
            // way out.
            Stop("Application has shut down");
        }

        public void StopAndDelete()
        {
            lock(threadLock){
                // The mode and path are captured first because Stop resets mode. Only a
                // recording's file is deleted, after Stop has closed and compressed it, and a
                // failed delete is only logged as a warning.
                bool isRecording = this.mode == Mode.Recording;
                string replayFilePath = this.replayFilePath;

                Stop("Stop and delete");

                if (isRecording){
                    try {
                        File.Delete(replayFilePath);
                    } catch(Exception exception) {
                        if (!this.suppressLogs)
                        {
                            Log.Warning(LogGroups.Replay, "StopAndDelete failed to delete replay file " + 
                                                                replayFilePath + "\n" + exception);
                        }
                    }
                }
            }
        }
		
		public void Stop(string stopDesc)
		{
			lock(threadLock){
				// Closes the writer and reader first, because CompressRecordedFile requires a
				// closed writer while mode is still Recording; mode becomes None only afterwards.
				// With nothing running, nothing is closed but the reason is still stored and
				// logged.
				bool isPlaying = this.mode == Mode.Playing;

                CloseWriter();
                CloseReader();

                if (mode == Mode.Recording) {
                    CompressRecordedFile();
                }
                else
                    replayFilePath = "";
        
                this.mode = Mode.None;
                this.stopDesc = stopDesc;

				// Offline playback skips both the log line and the exit or break below.
				if (offlinePlayback == false)
				{
					if (!this.suppressLogs)
					{
						Log.Info(LogGroups.Replay, "Stopping replay: " + stopDesc);
					}
					if (isPlaying)
					{
						// For server or headless-client playback the process waits for a key press
						// and then exits. In the Editor it pauses through Debug.Break, and any
						// exception from that call is ignored.
						if (ReplayAppTypeUtil.IsServer(this.metadata.Header.AppType) || 
                                                                    this.metadata.Header.AppType ==
                                                                            ReplayAppType.HeadlessClient)
						{
							Console.WriteLine("Stopping replay: " + stopDesc);
							Console.WriteLine("Press any key to exit...");
							Console.ReadKey();
							Environment.Exit(0);
						}
						else if (CoreUtilShared.IsEditor())
						{
							try { Debug.Break(); } catch {}
						}
					}
				}
			}
		}

        public void Flush()
        {
            // Pushes the writer's buffered bytes to the file. This is needed before
            // CreateCompressedCopy during a recording, since that method reads the file on disk.
            lock(threadLock){
                if (this.mode == Mode.Recording){
                    this.writer.Flush();
                }
            }
        }
		
		private void CloseWriter()
		{
			lock(threadLock){
                // Flushes before disposing and swaps in writerNone, so later calls find nothing to
                // close.
                if (this.writer != writerNone){
                    this.writer.Flush();
                    this.writer.Dispose();
                    this.writer = writerNone;
                }
			}
		}
		
		private void CloseReader()
		{
			lock(threadLock){
                // Disposes the playback reader and swaps in readerNone, so later calls find
                // nothing to close.
                if (this.reader != readerNone){
                    this.reader.Dispose();
                    this.reader = readerNone;
                }
			}
		}
		
        public string GetServerLogDir()
        {
            return this.serverLogDir;
        }

        public bool IsOff()
        {
            return GetMode() == Mode.None;
        }
		
		public bool IsRecording()
		{
			return GetMode() == Mode.Recording;
		}

        public bool IsRecordingFull()
        {
            // A full recording means recording with client replay type Full.
            return IsRecording() && GetClientReplayType() == ClientReplayType.Full;
        }

        public bool IsRecordingSimulation()
        {
            // True for any client-side recording, full or simulation-only;
            // IsRecordingOnlySimulation narrows it to the latter.
            return IsRecording() && CoreUtilShared.IsClient();
        }

        public bool IsRecordingOnlySimulation()
        {
            return IsRecordingSimulation() && GetClientReplayType() == ClientReplayType.Simulation;
        }

        public bool IsPlaying()
		{
			return GetMode() == Mode.Playing;
		}

        public bool IsPlayingServer()
        {
            // Decided by whether this process is a client, not by the app type in the header.
            return IsPlaying() && !CoreUtilShared.IsClient();
        }

		public bool IsPlayingClientSimulation()
		{
			return IsPlaying() && GetClientReplayType() == ClientReplayType.Simulation;
		}

        public bool IsPlayingClientFull()
        {
            return IsPlaying() && GetClientReplayType() == ClientReplayType.Full;
        }

        public bool IsPlayingFull()
        {
            // Server playback counts as full, and so does a client's full replay; only a client
            // simulation replay does not.
            return IsPlayingServer() || IsPlayingClientFull();
        }

		public bool WasPlaying()
		{
			// True after a playback has ended, since sessionMode outlives mode.
			return !IsPlaying() && GetSessionMode() == Mode.Playing;
		}

		public bool IsCurrentVersion()
		{
			// Compares the loaded header's Version with CurrentVersion.
			return GetVersion() == CurrentVersion;
		}

		public Mode GetMode()
		{
            lock(threadLock){
                return this.mode;
			}
		}
		
		public Mode GetSessionMode()
		{
			lock(threadLock){
                return this.sessionMode;
			}
		}

		public ReplayMetadata GetMetadataCopy()
		{
            lock(threadLock){
                return this.metadata.Copy();
			}
		}
		
		public int GetVersion()
		{
            lock(threadLock){
                return this.metadata.Header.Version;
			}
		}
		
		public string GetReplayFilePath()
		{
            lock(threadLock){
                return this.replayFilePath;
			}
		}

		public ClientReplayType GetClientReplayType()
		{
            lock(threadLock){
                return this.clientReplayType;
			}
		}

        public void SetPaused(bool paused)
        {
            lock(threadLock){
                this.isPaused = paused;
            }
        }

        private bool GetInitialIdleMode()
        {
            lock(threadLock){
                // Servers start in idle mode. The header must already be set, which StartRecording
                // ensures.
                return ReplayAppTypeUtil.IsServer(this.metadata.Header.AppType);
            }
        }

        public void SetIdleMode(bool idleMode)
        {
            // Goes through RecPlayIdleMode so the switch becomes an entry in the replay, and
            // playback flips idle mode at the same point.
            RecPlayIdleMode(idleMode);
        }

        /// <summary>The engine calls this method when a full recording from a client is switched to only a simulation recording</summary>
        public void TurnOffRecordingFullReplay()
        {
            // Only a full recording on a Steam client can switch. Afterwards CommonChecks passes
            // Simulation to ReplayEntryTypeUtil.IsUsedByApp, which decides which entries are still
            // written.
            bool isSteamClient = metadata.Header.AppType == ReplayAppType.SteamClient;
            if (IsRecordingFull() && CoreUtilShared.IsClient() && isSteamClient)
            {
                this.clientReplayType = Replay.ClientReplayType.Simulation;
                Log.Assert(LogGroups.Replay, IsRecordingOnlySimulation());
            }
        }

        public ReplayAsyncMethodId GetNewAwaitId() 
        {
            lock(threadLock){
                return this.asyncMethodIdProvider.GetNextId(ReplayAsyncMethodType.Await); 
            }
        }

        public ReplayAsyncMethodId GetNewCallbackId() 
        {
            lock(threadLock){
                return this.asyncMethodIdProvider.GetNextId(ReplayAsyncMethodType.Callback); 
            }
        }

        public int GetNewFxControllerId()
        {
            lock(threadLock){
                // Draws an FX controller id under the lock and returns only its InstId part.
                var id = this.asyncMethodIdProvider.GetNextId(ReplayAsyncMethodType.FxController);
                return id.InstId;
            }
        }
        
        /// <summary>When playing full and a client's private replay, advance to simulation enter world time</summary>
        public void AdvanceToSimulation()
		{
            // Must be called before any EnteringWorld has been seen, while still in startup mode,
            // and the asserts check this. It does nothing unless a client replay is playing in
            // Simulation mode.
            lock(threadLock){
            
				if (!this.suppressLogs){
					Log.Assert(LogGroups.Replay, this.clientStartupMode);
                }
                if (!this.suppressLogs){
                    Log.Assert(LogGroups.Replay, this.metadata.NumClientEnterWorlds == 0);
                }
                
                // Advance to Simulation N beginning time X and its ending time, which is Simulation N+1 beginning time Y.
                if(mode != Mode.Playing || 
                                    !ReplayAppTypeUtil.IsClient(this.metadata.Header.AppType) || 
                                    clientReplayType != ClientReplayType.Simulation)    return;
                                    
                // Scans from the current reader position to the end for EnteringWorld ids. The
                // scan moves the reader, which is set back below.
                List<ReplayFileEntryMatch> enterWorldTimes = new List<ReplayFileEntryMatch>();
                foreach (ReplayFileEntryMatch entry in IterateEntries()) {
                    if (entry.replayEntryType == ReplayEntryType.EnteringWorld){
                        enterWorldTimes.Add(entry);
                    }
                }
                
                // An index outside the simulations found is a replay error and stops playback.
                if (clientSimulationIndex < 0 || clientSimulationIndex >= enterWorldTimes.Count){
                    ReplayAssert(false, $"Failed to find simulation index {clientSimulationIndex}");
                    return;
                }

                // Example: EnteringWorld entries found at bytes 100, 500 and 900 with index 1 give
                // reader position 500 and range 500..900, while index 2 ends at the stream length.
                // The reader sits on the EnteringWorld entry itself, so the next
                // RecPlayEnteringWorld reads it.
                reader.BaseStream.Position = enterWorldTimes[clientSimulationIndex].pos;

                // Limit the entries in the playback stream to the range of Simulation N
                this.playbackStreamBegPos = reader.BaseStream.Position;
                this.playbackStreamEndPos = clientSimulationIndex + 1 < enterWorldTimes.Count ? 
                                            enterWorldTimes[clientSimulationIndex + 1].pos : this.playbackStreamLength;

                // While startup mode is on, RecPlayUdpClientReceive is skipped until that
                // EnteringWorld plays. Setting the count to the index makes RecPlayEnteringWorld's
                // increment land on index + 1.
                this.clientStartupMode = true;		// Just keep replaying till the enter world
                this.metadata.NumClientEnterWorlds = this.clientSimulationIndex;
            }
		}

        /// <summary>
        /// The caller-info attributes fill in the caller's method, file and line at compile time,
        /// so the log points at the caller. A failed check stops the replay through ReplayError.
        /// </summary>
        public void ReplayAssert(bool exprTrue, 
                                 string message = "",
                                [CallerMemberName] string      methodName = "???",
                                [CallerFilePath]   string      sourceFile = "???",
                                [CallerLineNumber] int          lineNumber = 0)
        {
            if(!exprTrue){
                ReplayError(message, methodName, sourceFile, lineNumber);
            }
        }

        /// <summary>
        /// Stops the replay first and marks wasError, then logs the prefixed message unless
        /// playback is offline or logs are suppressed.
        /// </summary>
        public void ReplayError(string message = "",
                                [CallerMemberName] string      methodName = "???",
                                [CallerFilePath]   string      sourceFile = "???",
                                [CallerLineNumber] int          lineNumber = 0)
        {
            message = "Error: " + message;
            OnReplayError(message);
            if (!offlinePlayback && !suppressLogs){
                Log.Error(LogGroups.Replay, message, LogOptions.None, methodName, sourceFile, lineNumber);
            }
        }

        public string GetStatusDesc()
        {
            // For client playback the text also says whether one simulation, by index, or the full
            // replay is playing.
            lock(threadLock){
                if (mode == Mode.Recording)
                    return "Recording to " + replayFilePath;
                else if (this.mode == Mode.Playing)
                {
                    if (ReplayAppTypeUtil.IsClient(this.metadata.Header.AppType))
                    {
                        if (this.clientReplayType == ClientReplayType.Simulation)
                            return string.Format("Playing simulation {0} from {1}", this.clientSimulationIndex, replayFilePath);
                        else
                            return "Playing Full from " + replayFilePath;
                    }
                    else
                        return "Playing from " + replayFilePath;
                }
                else
                    return "None";
            }
		}
		
		public string GetRuntimeDisplay()
		{
			// Example: after a clean end with stopDesc "Reached end of replay file 5000", it
			// returns "Playback: Done (Reached end of replay file 5000)"; during a first playback
			// at 40% it returns "Playback: 40%". Recording sessions get an empty string.
			lock(threadLock){
				// Report only the most significant of two mode statuses
				if (this.sessionMode == Mode.Playing)
				{
					string desc = "Done";
					if (mode == Mode.Playing || this.wasError)
					{
						int percent = (int)(GetPlaybackPercent() * 100);
                        desc = string.Format("{0}%", percent);
					}
					if (string.IsNullOrEmpty(this.stopDesc) == false)
						desc = desc + " (" + this.stopDesc + ")";
					return "Playback: " + desc;
				}
				return string.Empty;
			}
		}

		public float GetPlaybackPercent()
		{
            // Returns a fraction from 0 to 1, not a percent. Example: with range 500..900 and the
            // reader at 700, the result is 200 / 400 = 0.5. An empty range gives 1, and a playback
            // that ended without error gives 0.
            lock(threadLock){
                float percent = 0;
                if (this.sessionMode == Mode.Playing){
                    if (mode == Mode.Playing || this.wasError){
                        long totalBytes = this.playbackStreamEndPos - this.playbackStreamBegPos;
                        long playedBytes = this.reader.BaseStream.Position - this.playbackStreamBegPos;
                        percent = totalBytes != 0 ? ((float)playedBytes) / totalBytes : 1;
                    }
                }
                return percent;
            }
		}

        /// <param name="pos">Stream position in bytes</param>
        public void SetPosition(long pos)
        {
            // Moves the reader to a byte position; the assert requires offline playback.
            lock(threadLock){
                if (this.suppressLogs == false){
                    Log.Assert(LogGroups.Replay, mode == Mode.Playing && offlinePlayback);
                }
                reader.BaseStream.Position = pos;
            }
        }

        /// <returns>Stream position in bytes</returns>
        public long GetPosition()
        {
            // Returns the reader's byte position and pairs with SetPosition; the assert requires
            // offline playback.
            lock(threadLock){
                if (!this.suppressLogs){
                    Log.Assert(LogGroups.Replay, mode == Mode.Playing && offlinePlayback);
                }
                return this.reader.BaseStream.Position;
            }
        }

        public IEnumerable<ReplayFileEntryMatch> IterateEntries()
        {
            // Returns a lazy sequence, so the lock covers only its creation. Enumerating it later
            // reads from the reader's current position onward and leaves the reader moved.
            lock(threadLock){
                if(!this.suppressLogs){
                    Log.Assert(LogGroups.Replay, mode == Mode.Playing);
                }
                return IterateEntries(this.reader);
            }
        }
        
        /// <summary>
        /// pos is where the id starts. numMatchingBytes counts the id bytes matched so far and
        /// equals the id length by the time the match is yielded.
        /// </summary>
        public sealed class ReplayFileEntryMatch
        {
            public long pos;
            public ReplayEntryType replayEntryType;
            public int numMatchingBytes;
        }
        
        private static IEnumerable<ReplayFileEntryMatch> IterateEntries(BinaryReader reader)
        {
            return IterateEntries(reader.BaseStream);
        }
        
        /// <summary>
        /// Finds entry ids by byte pattern rather than by parsing entries, so payload bytes that
        /// spell an id are reported as well. Each byte that begins some id opens candidates at that
        /// position. Every candidate then tests the byte against its next id byte, growing on a
        /// match and dropping out on a mismatch, and a candidate whose whole id matched is yielded.
        /// Example: for a 2-byte id A B, reading A opens a candidate that matches one byte at once,
        /// and reading B completes it.
        /// </summary>
        private static IEnumerable<ReplayFileEntryMatch> IterateEntries(Stream stream)
        {
            List<ReplayFileEntryMatch> potentialMatches = new List<ReplayFileEntryMatch>();
            while(true){
                long prevPos = stream.Position;

                int valueByteInt = stream.ReadByte();
                if(valueByteInt < 0){
                    break;
                }
                byte valueByte = (byte)valueByteInt;
                
                List<ReplayEntryType> matchesWithByte;
                if(ReplayEntryTypeUtil.replayEntryStartingBytes.TryGetValue(valueByte, out matchesWithByte)){
                    // One byte can begin several ids, so each of them gets its own candidate.
                    foreach (var replayEntryType in matchesWithByte) {
                        potentialMatches.Add(new ReplayFileEntryMatch(){pos = prevPos, replayEntryType = replayEntryType});
                    }
                }

                // Walking backwards lets RemoveAt drop candidates without skipping the next one. A
                // candidate opened on this byte is tested against that same byte here, with
                // numMatchingBytes 0.
                for (int i = potentialMatches.Count - 1; i >= 0; i--) {
                    var match = potentialMatches[i];
                    if(ReplayEntryTypeUtil.GetIdIthByte(match.replayEntryType, match.numMatchingBytes) == valueByte){
                        match.numMatchingBytes++;

                        if(match.numMatchingBytes == ReplayEntryTypeUtil.GetIdNumBytes(match.replayEntryType)){
                            yield return match;
                            potentialMatches.RemoveAt(i);
                        }
                    }
                    else{
                        potentialMatches.RemoveAt(i);
                    }
                }
            }
        }
        
        private Stream CreateSplitClientStream(Stream originalStream, ClientReplayType clientReplayType)
        {
            // Keeps only the runs of consecutive entries that IsInClientPlaybackStream accepts for
            // the given type and joins them into a new MemoryStream starting at position 0. A run
            // starts at the first accepted entry and ends where the next rejected entry begins.
            // Example: accepted entries at 0 and 10, a rejected one at 25, an accepted one at 40
            // and the end marker at 60 (if rejected) give runs 0..25 and 40..60, 45 bytes in all.
            lock(threadLock){
                
                List<long> clientStuffStarts = new List<long>();
                List<long> clientStuffEnds = new List<long>();
                long longestStuffSize = 0;

                bool isSearching = false;
                long searchStart = 0;
                foreach (var match in CreateSplitClientStream_IterateEntries(originalStream)) {
                    bool isClientType = ReplayEntryTypeUtil.IsInClientPlaybackStream(match.replayEntryType, clientReplayType);
                    
                    if(isClientType && !isSearching){
                        isSearching = true;
                        searchStart = match.pos;
                    }
                    else if(!isClientType && isSearching){
                        clientStuffStarts.Add(searchStart);
                        clientStuffEnds.Add(match.pos);
                        longestStuffSize = Math.Max(longestStuffSize, match.pos - searchStart);
                        isSearching = false;
                    }
                }

                Stream splitClientStream = new MemoryStream();
                // One buffer sized to the longest run serves every copy, and runs are copied in
                // file order.
                byte[] copyBuffer = new byte[longestStuffSize];
                for (int i = 0; i < clientStuffStarts.Count; i++) {
                    originalStream.Position = clientStuffStarts[i];
                    int copyBytes = (int)(clientStuffEnds[i] - originalStream.Position);
                    originalStream.Read(copyBuffer, 0, copyBytes);
                    splitClientStream.Write(copyBuffer, 0, copyBytes);
                }
                splitClientStream.Position = 0;

                return splitClientStream;
            }
        }
        
        private static IEnumerable<ReplayFileEntryMatch> CreateSplitClientStream_IterateEntries(Stream originalStream)
        {
            // Rewinds to 0 because IterateEntries scans from the current position. It then appends
            // a GROUP_END_IN_ALL match at the stream length so that a run reaching the end of the
            // data can be closed.
            originalStream.Position = 0;
            foreach (var match in IterateEntries(originalStream)) {
                yield return match;
            }
            yield return new ReplayFileEntryMatch(){
                pos = originalStream.Length,
                replayEntryType = ReplayEntryType.GROUP_END_IN_ALL
            };
        }

        public byte[] CreateCompressedCopy()
        {
            // Returns the replay as Deflate bytes: the file itself once Stop has compressed it, or
            // otherwise a compressed copy of the raw file. The file is opened with
            // FileShare.ReadWrite so this also works while the recording writer has it open, but
            // bytes still in the writer's buffer are left out unless Flush ran first.
            lock(threadLock){
                if (this.isReplayFileCompressed) {
                    // This file was already written
                    return File.ReadAllBytes(replayFilePath);
                }
                
                using (FileStream inputRawStream = File.Open(replayFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) ){
                    using (MemoryStream outputStream = new MemoryStream()) {
                        using (DeflateStream deflateStream = new DeflateStream(outputStream, CompressionMode.Compress)) {
                            inputRawStream.CopyTo(deflateStream);
                            // Closing the DeflateStream writes its last block, and ToArray still
                            // works on the closed MemoryStream.
                            deflateStream.Close();
                            return outputStream.ToArray();
                        }
                    }
                }
            }
        }

        private void CompressRecordedFile()
        {
            // Requires mode Recording and a closed writer, which Stop arranges; otherwise it
            // asserts and returns. It rewrites the file in place with its compressed form, which
            // is the format StartPlaying reads by default, and isReplayFileCompressed keeps it
            // from being compressed twice.
            lock(threadLock){
                if(this.mode != Replay.Mode.Recording || this.writer != writerNone){
                    if (!this.suppressLogs){
                        Log.Assert(LogGroups.Replay, false, $"CompressRecordedFile {this.mode} {this.writer}");
                    }
                    return;
                }

                if (!this.isReplayFileCompressed) {
                    byte[] compressed = CreateCompressedCopy();
                    using (FileStream outputRawStream = File.Open(replayFilePath, FileMode.Create)) {
                        outputRawStream.Write(compressed);
                        outputRawStream.Close();
                        this.isReplayFileCompressed = true;
                        
                        if (!this.suppressLogs){
                            Log.Info(LogGroups.Replay, "Replay file has been compressed");
                        }
                    }
                }
            }
        }
    }
}
