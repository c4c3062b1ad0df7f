/*
 * Collects trace events and passes them to a list of ITraceConsumer objects. Start runs once: it
 * lets the replay system adjust the record-to-replay flag, optionally adds a file consumer,
 * restarts the stopwatch and only then sets Enabled, which gates every emit method. Each event
 * kind reuses one preallocated record object that is filled and handed to every consumer in turn,
 * so a consumer that keeps a record must copy it. Profile begin and end names are matched with a
 * stack that is pushed and popped even while disabled, so calls must stay paired.
 */
using LansaLix.ReplaySystem;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace LansaLix
{
    public sealed class Tracer
    {
        public bool Enabled { get; private set; }

        private bool started;
        private bool recordToReplay;
        private bool ignoreReplayValues;

        private List<ITraceConsumer> consumers = new List<ITraceConsumer>();

        private Stopwatch stopwatchTime = new Stopwatch();
        private long frameTimeUs;

        private Stack<string> profilesInProgress = new Stack<string>();

        private TraceRecordInstant recordInstantTemp = new TraceRecordInstant();
        private TraceRecordProfileComplete recordProfileCompleteTemp = new TraceRecordProfileComplete();
        private TraceRecordProfileBeg recordProfileBegTemp = new TraceRecordProfileBeg();
        private TraceRecordProfileEnd recordProfileEndTemp = new TraceRecordProfileEnd();

        public void Start(bool setRecordToReplay, bool setIgnoreReplay, bool writeToFile)
        {
            if (started)
                return;
            started = true;

            consumers.Clear();

            // The replay system can overwrite the requested flag through the ref argument before
            // it is stored.
            ReplayHelper.Replay.RecPlayTraceRecordToReplay(ref setRecordToReplay);
            this.recordToReplay = setRecordToReplay;

            this.ignoreReplayValues = setIgnoreReplay;
            if (writeToFile)
                this.AddTraceConsumerFile();

            stopwatchTime.Restart();

            Enabled = true;
        }

        public void Flush()
        {
            if (Enabled)
            {
                foreach (ITraceConsumer consumer in consumers)
                    consumer.Flush();
            }
        }

        private void AddTraceConsumerFile()
        {
            const string traceLogsFile = "trace"; // Trace Logs will be created in trace logs folder in Windows OS
            const string pathPostFix = "%AppData%\\..\\LocalLow\\LansaLix\\Inkbound\\" + traceLogsFile; ;
            string pathFix = pathPostFix;

            // The file name follows the current log file's base name when a log path exists, and a
            // timestamp otherwise; a log named game.log gives Trace-game.trace.
            string tracefile = string.IsNullOrEmpty(Log.LogPath)
                ? "Trace-" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".trace" : "Trace-" + Path.GetFileNameWithoutExtension(Log.LogPath) + ".trace";
            // The environment-variable path goes through CoreUtilShared normalisation, with a
            // separate WSL variant on Linux.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                pathFix = CoreUtilShared.NormalizePathForWSL(pathFix);
            }
            else
            {
                pathFix = CoreUtilShared.NormalizePath(pathFix);
            }
            ITraceConsumer consumerFile = new TraceConsumerFile(Path.Combine(pathFix, tracefile), TraceConsumerFile.Mode.Write);
            consumers.Add(consumerFile);
        }

        /// <summary>
        /// Advances a synthetic frame clock by 33000 µs per call, separate from the stopwatch, so
        /// frame values get deterministic timestamps: after three calls a frame value is stamped
        /// 99000.
        /// </summary>
        public void IncrementFrame() => frameTimeUs += 33000;

        public void AddFrameValue(string name, float value) => Add(name, frameTimeUs, value);

        public void Add(string name, long timeUs, float value)
        {
            if (Enabled)
            {
                recordInstantTemp.Set(name, timeUs, value);
                foreach (ITraceConsumer consumer in consumers)
                    consumer.Add(recordInstantTemp);
            }
        }

        public void AddProfileComplete(string name, long timeUs, long durationUs, string data)
        {
            if (Enabled)
            {
                // With replay recording on, the replay system receives both times by ref and may
                // replace them; ignoreReplayValues keeps the caller's own values instead.
                if (this.recordToReplay)
                {
                    long replayTimeUs = timeUs;
                    long replayDurationUs = durationUs;
                    ReplayHelper.Replay.RecPlayTraceProfileComplete(ref replayTimeUs, ref replayDurationUs);

                    if (!this.ignoreReplayValues)
                    {
                        timeUs = replayTimeUs;
                        durationUs = replayDurationUs;
                    }
                }

                this.recordProfileCompleteTemp.Set(name, timeUs, durationUs, data);
                for (int i = 0; i < consumers.Count; i++)
                    consumers[i].Add(this.recordProfileCompleteTemp);
            }
        }

        public void AddProfileBeg(string name, long timeUs, string data)
        {
            // Pushed before the Enabled check, so begins made before Start still pair with later
            // ends.
            profilesInProgress.Push(name);

            if (Enabled)
            {
                if (this.recordToReplay)
                {
                    long replayTimeUs = timeUs;
                    ReplayHelper.Replay.RecPlayTraceProfileBeg(ref replayTimeUs);

                    if (!this.ignoreReplayValues)
                        timeUs = replayTimeUs;
                }

                this.recordProfileBegTemp.Set(name, timeUs, data);
                for (int i = 0; i < consumers.Count; i++)
                    consumers[i].Add(this.recordProfileBegTemp);
            }
        }

        public void AddProfileEnd(string name, long timeUs, string data)
        {
            // Stack.Pop throws on an empty stack, so an end without a matching begin fails here.
            // The record takes its name from the stack, and a mismatched non-empty name is only
            // logged.
            string nameProfileStack = profilesInProgress.Pop();

            if (Enabled)
            {
                if (this.recordToReplay)
                {
                    long replayTimeUs = timeUs;
                    ReplayHelper.Replay.RecPlayTraceProfileEnd(ref replayTimeUs);

                    if (!this.ignoreReplayValues)
                        timeUs = replayTimeUs;
                }

                if(!string.IsNullOrEmpty(name) && nameProfileStack != name)
                    Log.Error(LogGroups.Engine, $"Trace profile end for {name} doesn't match expected {nameProfileStack}");

                this.recordProfileEndTemp.Set(nameProfileStack, timeUs, data);
                for (int i = 0; i < consumers.Count; i++)
                    consumers[i].Add(this.recordProfileEndTemp);
            }
        }

        public long GetCurrentTimeMicroseconds()
        {
            // Elapsed milliseconds times 1000, truncated: 2.5 ms becomes 2500 µs.
            double timeUs = stopwatchTime.Elapsed.TotalMilliseconds * 1000;
            return (long)timeUs;
        }
    }
}
