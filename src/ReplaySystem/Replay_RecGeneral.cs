/*
 * Provides the generic record/play steps that the entry-specific methods build on. Each step takes
 * threadLock and calls CommonChecks first. In Recording mode it writes the entry's id bytes
 * through WriteType and then the payload; in Playing mode ReadType matches the id at the current
 * position and the payload is read into the caller's ref. ReadType rewinds on a mismatch, so an
 * absent optional entry leaves both the stream and the value untouched, while expectToFind turns
 * absence into a replay error. The if-changed variants write only on change and fall back to the
 * previous value on playback.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.Core;
using LansaLix.Logging;
using LansaLix.Queue;
using UnityEngine;

namespace LansaLix.ReplaySystem
{
	public partial class Replay
	{
        /// <summary>
        /// Returns true when the value was written or read back, and false when it was skipped, not
        /// found, or cut off by the end of the stream. writeFn and readFn supply the encoding, so
        /// both must use the same binary layout.
        /// </summary>
        private bool RecPlayPrimitiveValue<T>(ReplayEntryType type, ref T value, 
                                                 Action<T> writeFn, Func<T> readFn,
                                                bool expectToFind, bool verify)
        {
            lock(threadLock){
                if (CommonChecks(type)) return false;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writeFn(value);
                    return true;
                }

                else if (mode == Mode.Playing){
                    long prevPos = reader.BaseStream.Position;
                    if (ReadType(type, expectToFind)){
                        try {
                            // Keeps the live value so that verify can compare it with the recorded
                            // value that replaces it.
                            T valuePlayedBack = value;
                            value = readFn();

                            if (verify){
                                ReplayAssert(object.Equals(value, valuePlayedBack), 
                                          $"Verify {type} at pos {prevPos}:\nrecorded: {value}\nplayed: {valuePlayedBack}");
                            }
                            return true;
                        } catch (EndOfStreamException){
                            OnEndOfStream();
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// BinaryWriter uses fixed sizes: 1 byte for bool and byte, 4 for int, uint and float, and
        /// 8 for long, ulong and double. Strings are written as UTF-8 with a 7-bit encoded length
        /// prefix.
        /// </summary>
        private void WriteBool(bool value)
        {
            this.writer.Write(value);
        }

        private void WriteByte(byte value)
        {
            this.writer.Write(value);
        }

        private void WriteInt(int value)
        {
            this.writer.Write(value);
        }

        private void WriteUInt(uint value)
        {
            this.writer.Write(value);
        }

        private void WriteLong(long value)
        {
            this.writer.Write(value);
        }

        private void WriteULong(ulong value)
        {
            this.writer.Write(value);
        }

        private void WriteFloat(float value)
        {
            this.writer.Write(value);
        }

        private void WriteDouble(double value)
        {
            this.writer.Write(value);
        }

        private void WriteString(string value)
        {
            this.writer.Write(value);
        }

        /// <summary>
        /// IncrCurId runs on every call in both modes, so the call count is the same on record and
        /// play. Recording writes the id bytes, the state's data and the value when the value
        /// differs from valuePrev or the state demands a write, and it updates valuePrev on every
        /// call. Example: with valuePrev 0 and values 5, 5, 7, entries are written on the first and
        /// third calls only, unless IsMustWrite forces another.
        /// </summary>
        private void RecPlayPrimitiveValueIfChanged<T>(ReplayEntryType type, ref T value, ref T valuePrev, 
                                                        Action<T> writeFn, Func<T> readFn)
        {
            lock(threadLock){
                if (CommonChecks(type)) return;
                
                ReplayWriteIfChangedState writeIfChangedState;
                // A missing state is a replay error, which stops the replay.
                if(!writeIfChangedStates.TryGetValue(type, out writeIfChangedState)){
                    ReplayAssert(false, 
                        $"No 'if changed' state found.  Add an entry for {type} to writeIfChangedStates in Replay_RecGeneral.cs");
                    return;
                }

                ReplayAssert(type == writeIfChangedState.Type);
                writeIfChangedState.IncrCurId();

                if (mode == Mode.Recording){
                    if (!object.Equals(value, valuePrev) || writeIfChangedState.IsMustWrite()){
                        WriteType(type);
                        writeIfChangedState.WriteToReplay(this.writer);
                        writeFn(value);
                        writeIfChangedState.SetLastIdWritten();
                    }
                    valuePrev = value;
                }

                else if (mode == Mode.Playing){
                    // Playback reads without expecting the entry. When the id is absent,
                    // ReadFromReplay returns false, or the stream ends, the value falls back to
                    // valuePrev and the stream is rewound so the entry is tried again on the next
                    // call.
                    long prevPos = reader.BaseStream.Position;
                    bool success = false;
                    if (ReadType(type, false)){
                        try {
                            if(writeIfChangedState.ReadFromReplay(this.reader)){
                                value = readFn();
                                success = true;
                            }
                        } catch (EndOfStreamException){
                            // Reverted below
                        }
                    }
                    if (success)
                        valuePrev = value;
                    else{
                        value = valuePrev;
                        this.reader.BaseStream.Position = prevPos;
                    }
                }
            }
        }

        /// <summary>
        /// An entry with no payload that only marks a point in the run, such as entering a world or
        /// a server update.
        /// </summary>
        private void RecPlayType(ReplayEntryType type, bool expectToFind)
        {
            lock(threadLock){
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                }

                else if (mode == Mode.Playing){
                    ReadType(type, expectToFind);
                }
            }
        }

        private void RecPlayNullableString(ReplayEntryType type, ref string valueString, bool expectToFind, bool verify)
        {
            lock(threadLock){
                if (CommonChecks(type)) return;

                // A bool flag comes first because BinaryWriter.Write(string) throws on null;
                // playback reads the flag to know whether a string follows.
                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(valueString != null);
                    if (valueString != null)
                        writer.Write(valueString);
                }

                else if (mode == Mode.Playing && ReadType(type, expectToFind)) {
                    try {
                        string valuePlayedBack = valueString;
                        valueString = null;
                        if (reader.ReadBoolean())
                            valueString = reader.ReadString();

                        if (verify){
                            ReplayAssert(object.Equals(valueString, valuePlayedBack), 
                                           "Verify nullable string:\nrecorded: " + valueString + "\nplayed: " + valuePlayedBack);
                        }
                    } catch (EndOfStreamException){ 
                        OnEndOfStream();
                    }
                }
            }
        }
        
        /// <summary>
        /// Stored as an int count followed by each string.
        /// </summary>
        private void RecPlayStringArray(ReplayEntryType type, ref string[] valueStrings, bool expectToFind)
        {
            lock(threadLock){
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(valueStrings.Length);
                    for (int i = 0; i < valueStrings.Length; i++){
                        writer.Write(valueStrings[i]);
                    }
                }

                else if (mode == Mode.Playing && ReadType(type, expectToFind)) {
                    try {
                        valueStrings = new string[reader.ReadInt32()];
                        for (int i = 0; i < valueStrings.Length; i++){
                            valueStrings[i] = reader.ReadString();
                        }
                    } catch (EndOfStreamException){ 
                        OnEndOfStream();
                    }
                }
            }
        }

        /// <summary>
        /// Stored as an int length followed by the raw bytes.
        /// </summary>
        private void RecPlayByteArray(ReplayEntryType type, ref byte[] valueBytes, bool expectToFind)
        {
            lock(threadLock){
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(valueBytes.Length);
                    writer.Write(valueBytes);
                }

                else if (mode == Mode.Playing && ReadType(type, expectToFind)) {
                    try {
                        valueBytes = reader.ReadBytes(reader.ReadInt32());
                    } catch (EndOfStreamException){ 
                        OnEndOfStream();
                    }
                }
            }
        }

        /// <summary>
        /// Stores the two fixed-point raw ints, X then Y, so playback rebuilds the exact values
        /// with no rounding.
        /// </summary>
        private void RecPlayFixVec2(ReplayEntryType type, ref FixVec2 value, bool expectToFind, bool verify)
        {
            lock(threadLock){
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(value.X.Raw);
                    writer.Write(value.Y.Raw);
                }

                else if (mode == Mode.Playing && ReadType(type, expectToFind)) {
                    try {
                        FixVec2 valuePlayedBack = value;
                        int rawX = reader.ReadInt32();
                        int rawY = reader.ReadInt32();

                        value = new FixVec2(new Fix(rawX), new Fix(rawY));

                        ReplayAssert(!verify || value == valuePlayedBack);
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }
        }

        /// <summary>
        /// Stores only the Ticks, as an Int64.
        /// </summary>
        private void RecPlayTimeSpan(ReplayEntryType type, ref TimeSpan timeSpan, bool expectToFind, bool verify)
        {
            lock(threadLock){
                if (CommonChecks(type)) return;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(timeSpan.Ticks);
                }

                else if (mode == Mode.Playing && ReadType(type, expectToFind)) {
                    try {
                        TimeSpan valuePlayedBack = timeSpan;

                        timeSpan = new TimeSpan(reader.ReadInt64());

                        ReplayAssert(!verify || timeSpan == valuePlayedBack);
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
            }
        }

        /// <summary>
        /// The read fills the object the caller passed. A value-type entry would be boxed here and
        /// the read lost, so those use the generic ref overload.
        /// </summary>
        private void RecPlayEntry(ReplayEntryType type, IReplayEntry replayEntry, bool expectToFind)
        {
            RecPlayEntry<IReplayEntry>(type, ref replayEntry, expectToFind);
        }

        /// <summary>
        /// Returns true when the entry was written or read back. Because T is passed by ref, a
        /// value-type entry's read reaches the caller's variable.
        /// </summary>
        private bool RecPlayEntry<T>(ReplayEntryType type, ref T replayEntry, bool expectToFind) where T : IReplayEntry
        {
            lock(threadLock){
                if (CommonChecks(type)) return false;

                if (mode == Mode.Recording){
                    WriteType(type);
                    replayEntry.WriteToReplay(writer);
                    return true;
                }

                if (mode == Mode.Playing && ReadType(type, expectToFind)) {
                    try {
                        replayEntry.ReadFromReplay(reader);
                        return true;
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Writes a presence flag and then the entry, if there is one. On playback a true flag
        /// reuses the caller's object or creates one with new T(), and a false flag sets the ref to
        /// null.
        /// </summary>
        private bool RecPlayNullableEntry<T>(ReplayEntryType type, ref T replayEntry, bool expectToFind) 
                                                                                    where T : class, IReplayEntry, new()
        {
            lock(threadLock){
                if (CommonChecks(type)) return false;

                if (mode == Mode.Recording){
                    WriteType(type);
                    writer.Write(replayEntry != null);
                    if (replayEntry != null)
                        replayEntry.WriteToReplay(writer);
                    return true;
                }

                if (mode == Mode.Playing && ReadType(type, expectToFind)) {
                    try {
                        if (reader.ReadBoolean()){
                            replayEntry = replayEntry != null ? replayEntry : new T();
                            replayEntry.ReadFromReplay(reader);
                        }
                        else{
                            replayEntry = default(T);
                        }
                        return true;
                    } catch (EndOfStreamException){
                        OnEndOfStream();
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Follows the same if-changed flow as RecPlayPrimitiveValueIfChanged, with the entry
        /// writing and reading its own payload. Changes are detected with object.Equals, so T's
        /// Equals decides what counts as a change; reference types without an override compare by
        /// identity.
        /// </summary>
        private void RecPlayEntryIfChanged<T>(ReplayEntryType type, ref T value, ref T valuePrev) where T : IReplayEntry
        {
            // Sadly, T[] do not inherit from IReplayEntry
            lock(threadLock){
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
                    if (!object.Equals(value, valuePrev) || writeIfChangedState.IsMustWrite()){
                        WriteType(type);
                        writeIfChangedState.WriteToReplay(this.writer);
                        value.WriteToReplay(writer);
                        writeIfChangedState.SetLastIdWritten();
                    }
                    valuePrev = value;
                }

                else if (mode == Mode.Playing){
                    long prevPos = reader.BaseStream.Position;
                    bool success = false;
                    if (ReadType(type, false)){
                        try {
                            if(writeIfChangedState.ReadFromReplay(this.reader)){
                                value.ReadFromReplay(reader);
                                success = true;
                            }
                        } catch (EndOfStreamException){
                            // Reverted below
                        }
                    }
                    if (success)
                        valuePrev = value;
                    else{
                        value = valuePrev;
                        this.reader.BaseStream.Position = prevPos;
                    }
                }
            }
        }

        public void RecPlayException(ref Exception exception)
        {
            // Only a non-null exception is written. Its assembly-qualified type name goes first so
            // playback can create a matching wrapper before reading the rest. On playback the
            // entry is optional, and the ref is null when none is found.
            lock(threadLock){
                if (CommonChecks(ReplayEntryType.Exception)) return;

                if (mode == Mode.Recording) {
                    if (exception != null) {
                        WriteType(ReplayEntryType.Exception);
                        writer.Write(exception.GetType().AssemblyQualifiedName);
                        ReplayEntryExceptionBase.Create(exception).WriteToReplay(writer);
                    }
                } else if (mode == Mode.Playing) {
                    exception = null;
                    if (ReadType(ReplayEntryType.Exception, false)) {
                        try {
                            ReplayEntryExceptionBase wrapper = ReplayEntryExceptionBase.Create(reader.ReadString());
                            wrapper.ReadFromReplay(reader);
                            exception = wrapper.Exception;
                        } catch (EndOfStreamException){
                            OnEndOfStream();
                        }
                    }
                }
            }
        }

        public void RecordException(Exception exception)
        {
            // The record-side entry point. The exception is copied to a local because
            // RecPlayException takes it by ref.
            lock(threadLock){
                if (CommonChecks(ReplayEntryType.Exception)) return;

                if (mode == Mode.Recording)
                {
                    Exception tmpExceptionStruct = exception;	// Initialized to what the app called.
                    RecPlayException(ref tmpExceptionStruct);
                }
            }
        }

        public void PlayException()
        {
            // On playback, throws the recorded exception at the matching point in the run.
            lock(threadLock){
                if (CommonChecks(ReplayEntryType.Exception)) return;

                if (mode == Mode.Playing) {
                    Exception tmpExceptionStruct = null;
                    RecPlayException(ref tmpExceptionStruct);
                    if (tmpExceptionStruct != null)
                    {
                        throw tmpExceptionStruct;
                    }
                }
            }
        }

        public void RecordException<T>(TaskOrTaskRet<T> task)
        {
            // GetBaseException unwraps the task's AggregateException to the innermost exception
            // before it is recorded.
            lock(threadLock){
                if (CommonChecks(ReplayEntryType.Exception)) return;

                if (mode == Mode.Recording) {
                    if (task.Exception != null) {
                        Exception tmpExceptionStruct = task.Exception.GetBaseException();
                        RecPlayException(ref tmpExceptionStruct);
                    }
                }
            }
        }
        
        public void PlayException<T>(ref TaskOrTaskRet<T> task)
        {
            // Replaces the task with one already faulted with the recorded exception, so awaiting
            // it throws.
            lock(threadLock){
                if (CommonChecks(ReplayEntryType.Exception)) return;

                if (mode == Mode.Playing) {
                    Exception tmpExceptionStruct = null;
                    RecPlayException(ref tmpExceptionStruct);
                    if (tmpExceptionStruct != null)
                    {
                        task = new TaskOrTaskRet<T>(System.Threading.Tasks.Task.FromException<T>(tmpExceptionStruct));
                    }
                }
            }
        }

        public void RecPlaySyncContextActionToInvoke(ref ReplayAsyncMethodId asyncMethodId)
        {
            RecPlayAsyncMethodIdToInvoke(ReplayEntryType.SyncContextActionToInvoke, ref asyncMethodId);
        }

        public void RecPlayAwaitTaskToInvoke(ref ReplayAsyncMethodId asyncMethodId)
        {
            RecPlayAsyncMethodIdToInvoke(ReplayEntryType.AwaitTaskToInvoke, ref asyncMethodId);
        }

        public void RecPlayReplayCallbackToInvoke(ref ReplayAsyncMethodId asyncMethodId)
        {
            RecPlayAsyncMethodIdToInvoke(ReplayEntryType.ReplayCallbackToInvoke, ref asyncMethodId);
        }

        private void RecPlayAsyncMethodIdToInvoke(ReplayEntryType type, ref ReplayAsyncMethodId asyncMethodId)
        {
            // Recording skips Invalid ids. In full playback the id is reset to Invalid before
            // reading, so only a recorded id is used; the entry is optional, so when it is absent
            // the id stays Invalid.
            if (IsRecording() && asyncMethodId == ReplayAsyncMethodId.Invalid)  // If not sent via networking
                return;
                
            if(IsPlayingFull()){  
                asyncMethodId = ReplayAsyncMethodId.Invalid;
            }

            RecPlayEntry(type, ref asyncMethodId, false);
        }

        private void WriteType(ReplayEntryType type)
        {
            // Writes the type's id as GetIdNumBytes bytes. Ids can differ in length, and ReadType
            // and IterateEntries follow them byte by byte.
            lock(threadLock){
                if (this.mode == Mode.Recording){
                    int byteCount = ReplayEntryTypeUtil.GetIdNumBytes(type);
                    
                    for (int i = 0; i < byteCount; i++){
                        this.writer.Write(ReplayEntryTypeUtil.GetIdIthByte(type, i));
                    }
                }
            }
        }

        private bool ReadType(ReplayEntryType type, bool expectToFind)
        {
            // Returns true with the stream past the id when every id byte matches; otherwise it
            // rewinds to where it started. With expectToFind set, a mismatch is a replay error and
            // a cut-off id ends playback. Example: a 2-byte id failing on its second byte at
            // position 250 of a 1000-byte stream reports "pos 250 (25%), byte 2/2".
            lock(threadLock){
                if (this.mode != Mode.Playing)
                    return false;

                long prevPos = reader.BaseStream.Position;
                try {
                    int byteCount = ReplayEntryTypeUtil.GetIdNumBytes(type);
                    
                    for (int byteNumber = 0; byteNumber < byteCount; byteNumber++){
                        byte expectedByte = ReplayEntryTypeUtil.GetIdIthByte(type, byteNumber);
                        if (this.reader.ReadByte() != expectedByte){
                            if (expectToFind){
                                int percent = (int)(((float)prevPos) / reader.BaseStream.Length * 100);
                                ReplayError($"Didn't find {type} at pos {prevPos} ({percent}%), "
                                                                        + $"byte {byteNumber + 1}/{byteCount}");
                            }
                            reader.BaseStream.Position = prevPos;
                            return false;
                        }
                    }
                } catch (EndOfStreamException) {
                    reader.BaseStream.Position = prevPos;
                    if (expectToFind){
                        OnEndOfStream();
                    }
                    return false;
                }
                return true;
            }
        }

        public void SkipIdleFrames()
        {
            // Works only on server playback in idle mode with skipping turned on. It reads
            // consecutive StopwatchTimeFloatSmall entries; with more than five it leaves the
            // reader at the start of the last one so that frame still plays, and with five or
            // fewer it rewinds to the start. Example: eight idle entries skip the first seven.
            lock(threadLock){
                if(!this.idleMode || !this.skipIdleFrames || !IsPlayingServer())
                    return;

                long startPos = this.reader.BaseStream.Position;
                long lastIdlePos = startPos;
                long currentIdlePos = startPos;
                int numIdleFrames = 0;
                
                while(ReadIdleFrame()){
                    numIdleFrames++;
                    lastIdlePos = currentIdlePos;
                    currentIdlePos = this.reader.BaseStream.Position;
                }

                if(numIdleFrames > 5){
                    if (!this.suppressLogs){
                        Log.Info(LogGroups.Replay, 
                            $"Skipped {numIdleFrames} idle frames (from pos {startPos} to {lastIdlePos})");
                    }
                    reader.BaseStream.Position = lastIdlePos;
                }
                else{
                    reader.BaseStream.Position = startPos;
                }
            }
        }

        private bool ReadIdleFrame()
        {
            // An optional read of one idle-frame entry; it returns true when one was there.
            float time = 0;
            return RecPlayFloat(ReplayEntryType.StopwatchTimeFloatSmall, ref time, false, false);
        }

        private bool CommonChecks(ReplayEntryType type)
        {
            // Returns true when the caller should skip its work. It checks in order: paused; after
            // the header, entry types that ReplayEntryTypeUtil.IsUsedByApp rejects for this app,
            // mode and client type; the end of the playback range; and the maximum recording size,
            // the last two also stopping the replay. With mode None it returns false, and callers
            // then do nothing because neither mode branch runs.
            lock(threadLock){
                
                if(this.isPaused)
                    return true;
                    
                if (this.isHeaderDone && !ReplayEntryTypeUtil.IsUsedByApp(type, this.metadata.Header.AppType, this.mode, 
                                                                                                        this.clientReplayType))
                    return true;

                // On non-client processes, a record/play call made before the replay started is
                // noted, and the first call after it starts raises the assertion, which stops the
                // replay.
                if (!CoreUtilShared.IsClient()){
                    if (this.mode == Mode.None)
                        this.anyInNoneMode = true;
                    else if(this.anyInNoneMode)
                        ReplayAssert(false, "There were record/play methods called before the replay started");
                }
                
                if (this.mode == Mode.Playing && this.reader.BaseStream.Position > this.playbackStreamEndPos) {
                    OnEndOfStream();
                    return true;
                }

                if (this.mode == Mode.Recording && this.writer.BaseStream.Position > this.maxRecordingSize) {
                    OnReachedMaxSize();
                    return true;
                }
            }
            return false;
        }
	}
}
