/*
 * Runs the Ares program as a child dotnet process twice: first as a world server that records to
 * r.replay while loopback UDP clients join and then get themselves dropped, then as a playback of
 * that file with no clients. Start launches the process, RecordSession drives the live run, and
 * Ending collects the closing summary lines. The tests compare the package count and hash printed
 * by the recording with those printed by the playback. The second test also opens the replay
 * in-process to read back what the recording stored.
 */
using System;
using System.Collections.Generic;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LansaLix;
using LansaLix.Ares.Networking;
using LansaLix.ReplaySystem;
using Xunit;

namespace Ares.Tests
{
    /// <summary>
    /// The world server's start run as a program in its own process, with clients on UDP, then
    /// played back from its recording in a new process with none.
    /// </summary>
    public class WorldServerReplayTests
    {
        /// <summary>
        /// Runs Ares.dll from the test output folder through the dotnet host, with dir as working
        /// directory so relative names such as store.json and r.replay resolve there.
        /// </summary>
        private static Process Start(string dir, params string[] args)
        {
            var startInfo = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Ares.dll"));
            foreach (string arg in args)
                startInfo.ArgumentList.Add(arg);
            Process process = Process.Start(startInfo);
            // Standard error is redirected, so it is read asynchronously and thrown away; a
            // redirected pipe left unread can fill and stall the child.
            process.ErrorDataReceived += (_, _) => { };
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// The lines the program printed at its end, from the line starting with "Playback" or "Sent" on.
        /// </summary>
        private static string[] Ending(Process process, Task<string> rest = null)
        {
            // Uses the read the caller already started when one is given, and otherwise reads all
            // remaining output, which completes only once the process closes its output.
            string output = (rest ?? process.StandardOutput.ReadToEndAsync()).Result;
            Assert.True(process.WaitForExit(60_000));
            // TrimEnd strips the carriage return of Windows line ends, so the prefix checks and
            // the later equality checks see the bare text.
            return output.Split('\n').Select(line => line.TrimEnd()).Where(line => line.StartsWith("Playback") || line.StartsWith("Sent")).ToArray();
        }

        /// <summary>
        /// Records a session in which each player joins, takes a few packages and leaves by
        /// sending bad packets; returns the recording's ending.
        /// </summary>
        private static string[] RecordSession(string dir, string[] players, params string[] extraArgs)
        {
            File.WriteAllText(Path.Combine(dir, "store.json"), JsonSerializerShared.Serialize(new
            {
                playerData = players.ToDictionary(player => player, _ => new PlayerDataWrapper()),
                characterSheets = players.Select(player => new CharacterSheetWrapper { playerId = player, characterId = player + "-c" }).ToArray(),
            }, false));
            // The server's version 100 matches the version each client sends; extra arguments such
            // as the trace flag are appended after the recording ones.
            Process server = Start(dir, new[] { "--World", "run", "--version", "100", "--backend-store", "store.json", "--record-replay", "r.replay" }.Concat(extraArgs).ToArray());
            string line;
            while (!(line = server.StandardOutput.ReadLine()).StartsWith("World server listening on"))
            {
            }
            // The endpoint is the last space-separated token of the listening line.
            var serverEndPoint = IPEndPoint.Parse(line.Substring(line.LastIndexOf(' ') + 1));
            // Reading the rest asynchronously from here keeps the pipe drained while the clients
            // run; the task is handed to Ending.
            Task<string> rest = server.StandardOutput.ReadToEndAsync();

            var clients = new List<UdpClient>();
            foreach (string player in players)
            {
                // Each client binds an ephemeral loopback port; the 10-second receive timeout
                // turns a silent server into a SocketException instead of a hang.
                var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)) { Client = { ReceiveTimeout = 10_000 } };
                clients.Add(client);
                client.Send(WorldServerTests.ClientPropsBytes(player, "100"), serverEndPoint);
                IPEndPoint from = null;
                // Five datagrams of any type are awaited, so the server has taken this player
                // before the next one joins.
                for (int i = 0; i < 5; i++)
                    client.Receive(ref from);
            }
            foreach (UdpClient client in clients)
            {
                // 21 two-byte packets of the header magic number and 99 are the burst that the
                // in-process test shows gets a client removed for SentBadData.
                for (int i = 0; i < 21; i++)
                    client.Send(new byte[] { UdpMessage.HeaderMagicNumber, 99 }, serverEndPoint);
                // Gives the server time to handle the burst before the socket closes.
                Thread.Sleep(100);
                client.Dispose();
            }
            return Ending(server, rest);
        }

        [Fact]
        public void ASessionOfTwoClientsPlayedBackWithNoneSendsTheSamePackagesInTheSameOrder()
        {
            // A random folder per test keeps the store, replay and output of each run apart.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName())).FullName;
            string[] recorded = RecordSession(dir, new[] { "rp-ada", "rp-bob" });
            // the playback takes the store the recording read from the replay, and writes none
            File.WriteAllText(Path.Combine(dir, "store.json"), "{}");

            // The playback is given only the replay file: no store argument and no clients.
            string[] played = Ending(Start(dir, "--play-replay", "r.replay"));

            // The recording prints exactly one summary line, and its package count has at least
            // two digits.
            Assert.Matches(@"^Sent ([1-9]\d+) packages, SHA-256 [0-9A-F]{64}$", Assert.Single(recorded));
            // A Sent line identical to the recording's means the same number of packages and the
            // same SHA-256 over them.
            Assert.Equal(new[] { "Playback: Done (Application has shut down)", recorded[0] }, played);
            Assert.Equal("{}", File.ReadAllText(Path.Combine(dir, "store.json")));
        }

        [Fact]
        public void WithTheTraceFlagTheProfileRecordsOfTheSessionAreInItsReplay()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName())).FullName;
            string[] recorded = RecordSession(dir, new[] { "rp-cay" }, Trace.TraceCmdLineArg);

            var replay = new Replay();
            replay.StartPlaying(Path.Combine(dir, "r.replay"), offlinePlayback: true, suppressLogs: true);
            var cmdLineArgs = new CommandLineArgs();
            // Fills cmdLineArgs with the arguments stored in the recording, where the trace flag
            // passed to RecordSession is expected.
            replay.RecPlayCmdLineArgs(cmdLineArgs);
            bool recordToReplay = false;
            // The flag starts false, so a true value can only come from the recorded entry.
            replay.RecPlayTraceRecordToReplay(ref recordToReplay);
            // the playback takes a profile record from the replay for each the session made
            string[] played = Ending(Start(dir, "--play-replay", "r.replay"));

            Assert.Contains(Trace.TraceCmdLineArg, cmdLineArgs.args);
            Assert.True(recordToReplay);
            Assert.Equal(new[] { "Playback: Done (Application has shut down)", recorded[0] }, played);
        }
    }
}
