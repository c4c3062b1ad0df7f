/*
 * Implements the entry-specific record/play methods: session header and metadata, idle mode,
 * server updates, timers and clocks, UDP, HTTP, WebSocket and file-system results, async callbacks
 * with their parameters, debug checks and trace timing. Most delegate to the generic steps with
 * expectToFind set, so on playback a missing entry stops the replay. Several write their own
 * layouts, which the playback branch must read back field for field in the same order. A few also
 * store what they record or read into metadata.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.Ares.Networking;
using LansaLix.Queue;
using UnityEngine;
using Debug = UnityEngine.Debug;

#pragma warning disable 1998

namespace LansaLix.ReplaySystem
{
    public partial class Replay
    {
        public void RecPlayHeader(ReplayHeader header)
        {
            // On playback the passed header object is filled from the stream and becomes
            // metadata.Header. Setting isHeaderDone turns on CommonChecks' per-app entry
            // filtering, which needs the header's AppType.
            RecPlayEntry(ReplayEntryType.Header, header, true);
            this.metadata.Header = header;
            this.isHeaderDone = true;
        }

        public void RecPlayBuildNumber(ref string buildNumber)
        {
            // In both modes metadata ends up holding the recorded build number.
            RecPlayString(ReplayEntryType.BuildNumber, ref buildNumber, true, false);
            this.metadata.BuildNumber = buildNumber;
        }

        public void RecPlayCommitHash(ref string commitHash)
        {
            RecPlayString(ReplayEntryType.CommitHash, ref commitHash, true, false);
            this.metadata.CommitHash = commitHash;
        }

        public void RecPlayIdleMode(bool idleMode)
        {
            // On playback the argument is replaced by the recorded value before idleMode is set.
            RecPlayBool(ReplayEntryType.IdleMode, ref idleMode, true, false);
            this.idleMode = idleMode;
        }

        public void RecPlayServerLogDir()
        {
            // The field itself is passed by ref, so playback overwrites the fresh GUID with the
            // recorded directory name.
            RecPlayString(ReplayEntryType.ServerLogDir, ref this.serverLogDir, true, false);
        }

        public void RecPlayLogName()
        {
            // Records the log file name without its extension; playback keeps the recorded name in
            // metadata.
            string logFileName = Path.GetFileNameWithoutExtension(Log.LogPath);
            RecPlayString(ReplayEntryType.LogFileName, ref logFileName, true, false);
            this.metadata.LogFileName = logFileName;
        }

        public void RecPlayCmdLineArgs(CommandLineArgs cmdLineArgs)
        {
            RecPlayEntry(ReplayEntryType.CmdLineArgs, cmdLineArgs, true);
        }

        public void RecPlaySeed(ref int seed)
        {
            // On playback the recorded seed replaces the live one.
            RecPlayInt(ReplayEntryType.RandomSeed, ref seed, true, false);
        }

        public void RecPlayServerUpdate()
        {
            // No marker is written or expected while idle, so both sides must agree on idleMode at
            // this point; RecPlayIdleMode records each change.
            if (!this.idleMode)
                RecPlayType(ReplayEntryType.ServerUpdate, true);
        }

        /// <summary>
        /// The Conditional attribute removes calls to this from builds without
        /// LANSALIX_DEVELOPMENT. Even in those builds it does nothing unless debuggingOn is set.
        /// </summary>
        [Conditional("LANSALIX_DEVELOPMENT")]
        public void VerifyString(string valueString, bool log = true)
        {
            // Compares the live string with the recorded one, and a difference is a replay error.
            // When log is set, the string is also logged as a warning.
            if (debuggingOn){
                if (log)
                    Log.Warning(LogGroups.Engine, valueString, LogOptions.DontCollectWarning);
                RecPlayString(ReplayEntryType.VerifyString, ref valueString, true, true);
            }
        }

        /// <summary>
        /// The caller picks the entry type, and the recorded value must match the live one.
        /// </summary>
        [Conditional("LANSALIX_DEVELOPMENT")]
        public void VerifyInt(ReplayEntryType type, int valueInt)
        {
            if (debuggingOn)
                RecPlayInt(type, ref valueInt, true, true);
        }

        [Conditional("LANSALIX_DEVELOPMENT")]
        public void VerifyFloat(ReplayEntryType type, float value)
        {
            if (debuggingOn)
                RecPlayFloat(type, ref value, true, true);
        }

        [Conditional("LANSALIX_DEVELOPMENT")]
        public void VerifyPlayerPos(FixVec2 pos)
        {
            if (debuggingOn)
                RecPlayFixVec2(ReplayEntryType.VerifyPlayerPos, ref pos, true, true);
        }

        /// <summary>
        /// The UDP server's port, create result and byte counts are plain required entries.
        /// </summary>
        public void RecPlayUdpServerPort(ref int port)
        {
            RecPlayInt(ReplayEntryType.UdpServerPort, ref port, true, false);
        }

        public void RecPlayUdpServerCreate(ref bool result)
        {
            RecPlayBool(ReplayEntryType.UdpServerCreate, ref result, true, false);
        }

        public void RecPlayUdpServerNumBytesSent(ref uint result)
        {
            RecPlayUInt(ReplayEntryType.UdpServerNumBytesSent, ref result, true, false);
        }

        public void RecPlayUdpServerNumBytesReceived(ref uint result)
        {
            RecPlayUInt(ReplayEntryType.UdpServerNumBytesReceived, ref result, true, false);
        }

        public void RecPlayUdpServerClientIp(ref string ip)
        {
            RecPlayString(ReplayEntryType.UdpServerClientIp, ref ip, true, false);
        }

        public void RecPlayUdpServerPoll(ref bool result, ref bool resultPrev, ClientEvent clientEvent)
        {
            lock(threadLock){
                // The poll result is an if-changed entry, and a client event entry follows only
                // when it is true. Playback uses the played-back result to decide whether to read
                // the event.
                RecPlayBoolIfChanged(ReplayEntryType.UdpServerPollResultLarge, ref result, ref resultPrev);
                if (result)
                    RecPlayEntry(ReplayEntryType.UdpServerClientEvent, clientEvent, true);
            }
        }

        public void RecPlayHttpListenerStart()
        {
            RecPlayType(ReplayEntryType.HttpListenerStart, true);
        }

        public void RecPlayHttpListenerRequest(ref HttpRequestBase.RequestNonCloudParams request)
        {
            RecPlayEntry(ReplayEntryType.HttpListenerRequest, ref request, true);
        }

        public void RecPlayWebSocketState(ref WebSocketState state)
        {
            // Stored as one byte. Outside full playback the recorded state must match the live
            // one, while full playback just takes the recorded state.
            byte stateByte = (byte) state;
            RecPlayByte(ReplayEntryType.WebSocketState, ref stateByte, true, false);
            ReplayAssert(IsPlayingFull() || (byte) state == stateByte);
            state = (WebSocketState) stateByte;
        }

        public void RecPlayWebSocketData(ref WebSocketReceiveResult result, ArraySegment<byte> buffer)
        {
            // The layout is a close-status flag and int, a description flag and string, the count,
            // the end-of-message flag, the message type byte, and then count bytes taken from the
            // buffer at its offset. Playback rebuilds the result and copies the bytes into the
            // caller's buffer at the same offset.
            lock(threadLock){
                var type = ReplayEntryType.WebSocketData;
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(result.CloseStatus.HasValue);
                    if (result.CloseStatus.HasValue)
                        writer.Write((int) result.CloseStatus.Value);
                    writer.Write(result.CloseStatusDescription != null);
                    if (result.CloseStatusDescription != null)
                        writer.Write(result.CloseStatusDescription);
                    writer.Write(result.Count);
                    writer.Write(result.EndOfMessage);
                    writer.Write((byte) result.MessageType);
                    writer.Write(buffer.Array, buffer.Offset, result.Count);
                }

                else if (mode == Mode.Playing){
                    try {
                        ReadType(type, true);
                        WebSocketCloseStatus? closeStatus = null;
                        if (reader.ReadBoolean())
                            closeStatus = (WebSocketCloseStatus) reader.ReadInt32();
                        string closeStatusDescription = null;
                        if (reader.ReadBoolean())
                            closeStatusDescription = reader.ReadString();
                        int count = reader.ReadInt32();
                        bool endOfMessage = reader.ReadBoolean();
                        WebSocketMessageType messageType = (WebSocketMessageType) reader.ReadByte();
                        result = new WebSocketReceiveResult(count, messageType, endOfMessage, closeStatus, closeStatusDescription);
                        byte[] data = reader.ReadBytes(result.Count);
                        Array.Copy(data, 0, buffer.Array, buffer.Offset, data.Length);
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }
        }

        /// <summary>
        /// The caller passes one of the timer entry types, each of which has a state in
        /// writeIfChangedStates.
        /// </summary>
        public void RecPlaySimpleSecsExpirationTimerExpired(ReplayEntryType type, ref bool result, ref bool resultPrev)
        {
            RecPlayBoolIfChanged(type, ref result, ref resultPrev);
        }

        public void RecPlaySimpleSecsExpirationTimerStopTime(ReplayEntryType type, ref long result, ref long resultPrev)
        {
            RecPlayLongIfChanged(type, ref result, ref resultPrev);
        }

        public void RecPlayDateTimeOffset(ref DateTimeOffset dateTimeOffset)
        {
            // Stores DateTime.ToBinary as an Int64 and the offset as whole minutes in a short;
            // offsets are limited to ±14 hours (±840 minutes), which fits.
            lock(threadLock){
                var type = ReplayEntryType.DateTimeOffset;
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(dateTimeOffset.DateTime.ToBinary());
                    writer.Write((short) dateTimeOffset.Offset.TotalMinutes);
                }

                else if (mode == Mode.Playing){
                    try {
                        if (ReadType(type, true)){
                            long dateTimeBinary = reader.ReadInt64();
                            short offsetMinutes = reader.ReadInt16();
                            dateTimeOffset = new DateTimeOffset(dateTimeBinary, TimeSpan.FromMinutes(offsetMinutes));
                        }
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }
        }

        public void RecPlayDateTime(ref DateTime dateTime)
        {
            // Stores only the Ticks, as an Int64.
            lock(threadLock){
                var type = ReplayEntryType.DateTime;
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(dateTime.Ticks);
                }

                else if (mode == Mode.Playing){
                    try {
                        if (ReadType(type, true)){
                            long ticks = reader.ReadInt64();
                            dateTime = new DateTime(ticks);
                        }
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }
        }

        public void RecPlayStopwatchTimeSpan(ref TimeSpan timeSpan)
        {
            RecPlayTimeSpan(ReplayEntryType.StopwatchTimeSpan, ref timeSpan, true, false);
        }

        public void RecPlayStopwatchTime(ref long time)
        {
            // Servers use the Small entry type and other apps the Large one. The choice reads the
            // header's AppType, so the header must already be recorded or played.
            lock(threadLock){
                var type = ReplayAppTypeUtil.IsServer(this.metadata.Header.AppType) ? ReplayEntryType.StopwatchTimeSmall 
                                                                                      : ReplayEntryType.StopwatchTimeLarge;
                RecPlayLong(type, ref time, true, false);
            }
        }

        public void RecPlayStopwatchTimeFloat(ref float time)
        {
            lock(threadLock){
                var type = ReplayAppTypeUtil.IsServer(this.metadata.Header.AppType) ? ReplayEntryType.StopwatchTimeFloatSmall 
                                                                                      : ReplayEntryType.StopwatchTimeFloatLarge;
                RecPlayFloat(type, ref time, true, false);
            }
        }

        public void RecPlayStopwatchIsRunning(ref bool running, ref bool runningPrev)
        {
            RecPlayBoolIfChanged(ReplayEntryType.StopwatchIsRunning, ref running, ref runningPrev);
        }

        public void RecPlayHttpResponse(ref HttpResponseMessage response)
        {
            // Only the status code is stored, and playback builds a new response with it; the body
            // goes through RecPlayHttpResponseData.
            lock(threadLock){
                var type = ReplayEntryType.HttpResponse;
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write((int) response.StatusCode);
                }

                else if (mode == Mode.Playing){
                    try {
                        ReadType(type, true);
                        HttpStatusCode statusCode = (HttpStatusCode) reader.ReadInt32();
                        response = new HttpResponseMessage(statusCode);
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }
        }

        public void RecPlayHttpResponseData(ref string responseData, ref uint responseNumBytes)
        {
            // Writes the text and then its byte count, and reads them back in that order.
            RecPlayString(ReplayEntryType.HttpResponseData, ref responseData, true, false);
            RecPlayUInt(ReplayEntryType.HttpResponseDataNumBytes, ref responseNumBytes, true, false);
        }

        public void RecPlayFileExists(ref bool result)
        {
            // File-system results are plain required entries; on playback the recorded result
            // replaces the live one.
            RecPlayBool(ReplayEntryType.FileExists, ref result, true, false);
        }

        public void RecPlayFileReadAllText(ref string text)
        {
            RecPlayString(ReplayEntryType.FileReadAllText, ref text, true, false);
        }

        public void RecPlayFileReadAllBytes(ref byte[] bytes)
        {
            RecPlayByteArray(ReplayEntryType.FileReadAllBytes, ref bytes, true);
        }

        public void RecPlayDirectoryExists(ref bool result)
        {
            RecPlayBool(ReplayEntryType.DirectoryExists, ref result, true, false);
        }

        public void RecPlayDirectoryGetFiles(ref string[] files)
        {
            RecPlayStringArray(ReplayEntryType.DirectoryGetFiles, ref files, true);
        }

        public void RecPlayGameLift(ReplayEntryType type, IReplayEntry genericOutcome)
        {
            // The caller picks the GameLift entry type, and on playback the outcome object is
            // filled in place.
            RecPlayEntry(type, genericOutcome, true);
        }

        public void RecPlayGameLiftGameSession(IReplayEntry gameSession)
        {
            RecPlayEntry(ReplayEntryType.GameLiftGameSession, gameSession, true);
        }

        public void RecPlayRegisterAwait(ref ReplayAsyncMethodId asyncMethodId)
        {
            // In full online playback, a recorded id other than Invalid must equal the id the live
            // run produced. The reader position is taken first for the error message.
            long prevPos = reader.BaseStream.Position;
            ReplayAsyncMethodId asyncMethodIdPassedIn = asyncMethodId;
            RecPlayEntry(ReplayEntryType.RegisterAwait, ref asyncMethodId, true);

            if (IsPlayingFull() && !offlinePlayback && asyncMethodId != ReplayAsyncMethodId.Invalid 
                                                    && !object.Equals(asyncMethodId, asyncMethodIdPassedIn)){
                ReplayAssert(false, $"RecPlayRegisterAwait: Verify {typeof(ReplayAsyncMethodId)}, pos {prevPos}:\n"
                                    + $"recorded: {asyncMethodId}\nplayed: {asyncMethodIdPassedIn}");
            }
        }

        /// <summary>
        /// Records the callback id and debug name together, and in full playback both must match
        /// the live values. The reader position and the live values are taken before the lock for
        /// the messages.
        /// </summary>
        [Conditional("LANSALIX_DEVELOPMENT")]
        public void VerifyRegisterCallback(ReplayAsyncMethodId asyncMethodId, string debugName, bool register)
        {
            if (!debuggingOn)
                return;

            var type = register ? ReplayEntryType.VerifyRegisterCallback : ReplayEntryType.VerifyUnregisterCallback;
            long prevPos = reader.BaseStream.Position;
            ReplayAsyncMethodId asyncMethodIdPassedIn = asyncMethodId;
            string debugNamePassedIn = debugName;

            lock(threadLock){
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    asyncMethodId.WriteToReplay(writer);
                    writer.Write(debugName);
                }

                else if (mode == Mode.Playing){
                    try {
                        ReadType(type, true);
                        asyncMethodId.ReadFromReplay(reader);
                        debugName = reader.ReadString();
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }

            if (IsPlayingFull()){
                if (asyncMethodId != asyncMethodIdPassedIn){
                    ReplayAssert(false, $"Verify {type} asyncMethodId, pos {prevPos}:\n"
                                        + $"recorded: {asyncMethodId}\nplayed: {asyncMethodIdPassedIn}");
                }
                if (debugName != debugNamePassedIn){
                    ReplayAssert(false, $"Verify {type} debugName, pos {prevPos}:\n"
                                        + $"recorded: {debugName}\nplayed: {debugNamePassedIn}");
                }
            }
        }

        public void ReadVerifyRegisterCallback(ReplayEntryType type, out ReplayAsyncMethodId asyncMethodId, out string debugName)
        {
            // Reads the entry directly, without CommonChecks and without catching end of stream,
            // so the caller must be playing and positioned on that entry.
            asyncMethodId = ReplayAsyncMethodId.Invalid;
            debugName = "";
            lock(threadLock){
                ReadType(type, true);
                asyncMethodId.ReadFromReplay(reader);
                debugName = reader.ReadString();
            }
        }

        public void RecordCallbackParams<TParam1, TParam2, TParam3, TParam4>(TParam1 param1, TParam2 param2, 
                                                                             TParam3 param3, TParam4 param4)
        {
            // Writes the four parameters after one CallbackParams id, each encoded by its static
            // type. PlayCallbackParams must be called with the same type arguments to read them
            // back.
            lock(threadLock){
                var type = ReplayEntryType.CallbackParams;
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    RecordCallbackParams_OneParam(param1);
                    RecordCallbackParams_OneParam(param2);
                    RecordCallbackParams_OneParam(param3);
                    RecordCallbackParams_OneParam(param4);
                }
            }
        }

        public bool PlayCallbackParams<TParam1, TParam2, TParam3, TParam4>(out TParam1 param1, out TParam2 param2, 
                                                                           out TParam3 param3, out TParam4 param4)
        {
            // The outputs start at their defaults so every path assigns them. Returns false when
            // not playing, when CommonChecks skips the entry, or when the stream ends.
            lock(threadLock){
                param1 = default(TParam1);
                param2 = default(TParam2);
                param3 = default(TParam3);
                param4 = default(TParam4);

                if (mode == Mode.Playing){
                    var type = ReplayEntryType.CallbackParams;
                    if (CommonChecks(type)) return false;

                    try {
                        ReadType(type, true);
                        PlayCallbackParams_OneParam(out param1);
                        PlayCallbackParams_OneParam(out param2);
                        PlayCallbackParams_OneParam(out param3);
                        PlayCallbackParams_OneParam(out param4);
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }

        private void RecordCallbackParams_OneParam<TParam>(TParam param)
        {
            // UnusedParam slots write nothing. For string, byte[] and IReplayEntry, the bool
            // written first is true when the value is null, the reverse of RecPlayNullableString's
            // flag. Example: "hi" writes false and then "hi", while null writes only true.
            // Unsupported types are logged as errors and write nothing.
            Type paramType = typeof(TParam);
            if (paramType == typeof(ReplayCallback.UnusedParam))
                return;

            if (paramType == typeof(bool))
                writer.Write((bool)(object)param);
            else if (paramType == typeof(byte))
                writer.Write((byte)(object)param);
            else if (paramType == typeof(int))
                writer.Write((int)(object)param);
            else if (paramType == typeof(uint))
                writer.Write((uint)(object)param);
            else if (paramType == typeof(long))
                writer.Write((long)(object)param);
            else if (paramType == typeof(ulong))
                writer.Write((ulong)(object)param);
            else if (paramType == typeof(float))
                writer.Write((float)(object)param);
            else if (paramType == typeof(string)){
                writer.Write(param == null);
                if (param != null)
                    writer.Write((string)(object)param);
            }
            else if (paramType == typeof(byte[])){
                writer.Write(param == null);
                if (param != null){
                    byte[] bytes = (byte[])(object)param;
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
            }
            else if (typeof(IReplayEntry).IsAssignableFrom(paramType)){
                writer.Write(param == null);
                if (param != null)
                    ((IReplayEntry)(object)param).WriteToReplay(writer);
            }
            else{
                Log.Error(LogGroups.Replay, $"We don't yet support {paramType} replay callback params.  Please write the code in "
                                            + "Record/PlayCallbackParams_OneParam to support this type.");
            }
        }

        private void PlayCallbackParams_OneParam<TParam>(out TParam param)
        {
            // Mirrors RecordCallbackParams_OneParam: a true null flag leaves the default. A
            // missing IReplayEntry object is created with Activator.CreateInstance before being
            // read into.
            param = default(TParam);
            Type paramType = typeof(TParam);
            if (paramType == typeof(ReplayCallback.UnusedParam))
                return;

            if (paramType == typeof(bool))
                param = (TParam)(object)reader.ReadBoolean();
            else if (paramType == typeof(byte))
                param = (TParam)(object)reader.ReadByte();
            else if (paramType == typeof(int))
                param = (TParam)(object)reader.ReadInt32();
            else if (paramType == typeof(uint))
                param = (TParam)(object)reader.ReadUInt32();
            else if (paramType == typeof(long))
                param = (TParam)(object)reader.ReadInt64();
            else if (paramType == typeof(ulong))
                param = (TParam)(object)reader.ReadUInt64();
            else if (paramType == typeof(float))
                param = (TParam)(object)reader.ReadSingle();
            else if (paramType == typeof(string)){
                if (!reader.ReadBoolean())
                    param = (TParam)(object)reader.ReadString();
            }
            else if (paramType == typeof(byte[])){
                if (!reader.ReadBoolean()){
                    int numBytes = reader.ReadInt32();
                    param = (TParam)(object)reader.ReadBytes(numBytes);
                }
            }
            else if (typeof(IReplayEntry).IsAssignableFrom(paramType)){
                if (!reader.ReadBoolean()){
                    if (param == null)
                        param = (TParam)Activator.CreateInstance(paramType);
                    ((IReplayEntry)(object)param).ReadFromReplay(reader);
                }
            }
            else{
                Log.Error(LogGroups.Replay, $"We don't yet support {paramType} replay callback params.  Please write the code in "
                                            + "Record/PlayCallbackParams_OneParam to support this type.");
            }
        }

        public void RecPlayAmazonUtilString(ReplayEntryType type, ref string result)
        {
            RecPlayString(type, ref result, true, false);
        }

        public void RecPlayUdpClientReceive(ref byte[] bytes)
        {
            lock(threadLock){
                // Skipped entirely in client startup mode, that is before the first EnteringWorld
                // and after AdvanceToSimulation until its world entry plays. A null or empty array
                // records a length of 0 and plays back as null.
                if (this.clientStartupMode)
                    return;

                var type = ReplayEntryType.UdpClientReceive;
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    int numBytes = bytes?.Length ?? 0;
                    writer.Write(numBytes);
                    if (numBytes > 0)
                        writer.Write(bytes);
                }

                else if (mode == Mode.Playing){
                    try {
                        ReadType(type, true);
                        int numBytes = reader.ReadInt32();
                        bytes = numBytes > 0 ? reader.ReadBytes(numBytes) : null;
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }
        }

        public void RecPlayUdpClientNextSequence(ref int result)
        {
            RecPlayInt(ReplayEntryType.UdpClientNextSequence, ref result, true, false);
        }

        public void RecPlayUdpClientIsConnected(ref bool result)
        {
            RecPlayBool(ReplayEntryType.UdpClientIsConnected, ref result, true, false);
        }

        public void RecPlayUdpClientEstimatedRtt(ref int result)
        {
            RecPlayInt(ReplayEntryType.UdpClientEstimatedRtt, ref result, true, false);
        }

        public void TraceStack()
        {
            // Runs only with debugging on. Recording captures the current stack and shortens it by
            // removing a namespace prefix and a path segment. On playback the recorded stack is
            // read into the local, which keeps the stream in step.
            if (debuggingOn){
                string stack = "";
                if (IsRecording()){
                    stack = Environment.StackTrace;
                    stack = stack.Replace("at LansaLix.", "");
                    stack = stack.Replace("ArtemisClientUnity\\Assets\\Scripts\\", "");
                }
                RecPlayString(ReplayEntryType.TraceStack, ref stack, true, false);
            }
        }

        public void ReadTraceStack(out string stack)
        {
            // The playback-side read of a TraceStack entry into stack.
            stack = "";
            RecPlayString(ReplayEntryType.TraceStack, ref stack, true, false);
        }

        public void RecPlayLastPassedSeasonSliceGuid(ref string lastPassedSeasonSliceGuid, string currentSeasonSlice)
        {
            // An if-changed entry that compares against currentSeasonSlice instead of a stored
            // previous value. On playback an absent entry yields currentSeasonSlice. Unlike the
            // generic if-changed methods, reaching the end of the stream here stops the replay.
            lock(threadLock){
                var type = ReplayEntryType.LastPassedSeasonSliceGuid;
                if (CommonChecks(type)) return;

                ReplayWriteIfChangedState writeIfChangedState;
                if(!writeIfChangedStates.TryGetValue(type, out writeIfChangedState)){
                    ReplayAssert(false, 
                        $"No 'if changed' state found.  Add an entry for {type} to writeIfChangedStates in Replay_RecGeneral.cs");
                    return;
                }

                ReplayAssert(type == writeIfChangedState.Type);
                writeIfChangedState.IncrCurId();

                if (mode == Mode.Recording){
                    if (lastPassedSeasonSliceGuid != currentSeasonSlice || writeIfChangedState.IsMustWrite()){
                        WriteType(type);
                        writeIfChangedState.WriteToReplay(this.writer);
                        writer.Write(lastPassedSeasonSliceGuid);
                        writeIfChangedState.SetLastIdWritten();
                    }
                }

                else if (mode == Mode.Playing){
                    long prevPos = reader.BaseStream.Position;
                    bool success = false;
                    if (ReadType(type, false)){
                        try {
                            if (writeIfChangedState.ReadFromReplay(this.reader)){
                                lastPassedSeasonSliceGuid = reader.ReadString();
                                success = true;
                            }
                        } catch (EndOfStreamException){
                            OnEndOfStream();
                            return;
                        }
                    }
                    if (!success){
                        lastPassedSeasonSliceGuid = currentSeasonSlice;
                        this.reader.BaseStream.Position = prevPos;
                    }
                }
            }
        }

        public void RecPlayCurrentOffsetDayOfYearForDailyQuest(ref int currentDay, ref int currentDayPrev)
        {
            RecPlayIntIfChanged(ReplayEntryType.CurrentOffsetDayOfYearForDailyQuest, ref currentDay, ref currentDayPrev);
        }

        public void RecPlayTraceRecordToReplay(ref bool recordToReplay)
        {
            RecPlayBool(ReplayEntryType.TraceRecordToReplay, ref recordToReplay, true, false);
        }

        public void RecPlayTraceProfileComplete(ref long timeUs, ref long durationUs)
        {
            // Time and then duration, in this order on both sides.
            this.RecPlayTraceTime(ref timeUs);
            this.RecPlayTraceTime(ref durationUs);
        }

        public void RecPlayTraceProfileBeg(ref long timeUs)
        {
            this.RecPlayTraceTime(ref timeUs);
        }

        public void RecPlayTraceProfileEnd(ref long timeUs)
        {
            this.RecPlayTraceTime(ref timeUs);
        }

        private void RecPlayTraceTime(ref long time)
        {   // Called multiple times/frame
            // Recording picks the 4-byte int entry when the value fits in Int32 and the 8-byte
            // long entry otherwise. Playback tries the int entry as optional and falls back to the
            // required long entry. Example: 3,000,000,000 exceeds 2,147,483,647, so it is stored
            // as a long.
            if (this.GetMode() == Mode.Recording){
                if (time >= Int32.MinValue && time <= Int32.MaxValue){
                    int timeInt = (int) time;
                    RecPlayInt(ReplayEntryType.TraceTimeIntSmall, ref timeInt, true, false);
                }
                else{
                    RecPlayLong(ReplayEntryType.TraceTimeLongSmall, ref time, true, false);
                }
            }
            else if (this.GetMode() == Mode.Playing){
                int timeInt = 0;
                if (RecPlayInt(ReplayEntryType.TraceTimeIntSmall, ref timeInt, false, false)){
                    // Int entry
                    time = timeInt;
                }
                else{
                    // Long entry
                    RecPlayLong(ReplayEntryType.TraceTimeLongSmall, ref time, true, false);
                }
            }
        }

        public void RecPlayTaskCancelled(ref bool cancelled)
        {
            RecPlayBool(ReplayEntryType.TaskCancelled, ref cancelled, true, false);
        }

        public void RecPlayDeserializeSaveGameHeader(ref SaveGameHeader header)
        {
            // A missing header is recorded as absent and plays back as null.
            RecPlayNullableEntry(ReplayEntryType.DeserializeSaveGameHeader, ref header, true);
        }
        
        public void RecPlayDeserializePlayerSaveFileHeader(ref PlayerSaveFileHeader header)
        {
            RecPlayNullableEntry(ReplayEntryType.DeserializePlayerSaveFileHeader, ref header, true);
        }

        public void RecPlayDailyChallengeHasEnded(ref bool result, ref bool resultPrev)
        {
            RecPlayBoolIfChanged(ReplayEntryType.DailyChallengeHasEnded, ref result, ref resultPrev);
        }

        public void RecPlayIsClientAfk(ref bool result, ref bool resultPrev)
        {
            RecPlayBoolIfChanged(ReplayEntryType.IsClientAfk, ref result, ref resultPrev);
        }
	}
}
