using System;
using System.IO;
using FixedPointy;
using LansaLix;
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine;
using Xunit;

namespace Ares.Tests
{
    [Collection("ReplayHelper")]
    public class RemotePlayerMovementTests : IDisposable
    {
        /// <summary>
        /// 0.05 s per frame, 20 frames a second.
        /// </summary>
        private const float SegmentSeconds = 0.05f;
        private readonly GlobalGameData globalGameData;
        private readonly GameObject units = new GameObject("units");

        public RemotePlayerMovementTests()
        {
            globalGameData = new AssetLibrary(Path.Combine(AppContext.BaseDirectory, "data")).GetOrLoadGlobalGameData();
        }

        /// <summary>
        /// A remote player's unit, past its first update, so it takes movement frames.
        /// </summary>
        private WorldRemotePlayerUnitController NewUnit(WorldClient worldClient)
        {
            var gameObject = new GameObject("remote");
            gameObject.transform.SetParent(units.transform);
            var unit = gameObject.AddComponent<WorldRemotePlayerUnitController>();
            unit.InitDataViewerUnitRemotePlayer(globalGameData, worldClient);
            // One frame runs first so the unit is past its first update; before that it does not
            // take movement frames.
            ClientTestHost.RunFrames(1, SegmentSeconds);
            return unit;
        }

        /// <summary>
        /// Frames of a walk along x, a unit a frame, up to the server's frame.
        /// </summary>
        private static void AddFrames(WorldRemotePlayerUnitController unit, int from, int to)
        {
            for (int frame = from; frame <= to; frame++)
            {
                // Frame n sits at x = n, so each frame moves one unit along x.
                unit.AddMovementFrame(frame, new FixVec2((Fix)frame, (Fix)0), (Fix)0, true);
            }
            // Marks `to` as the server's latest frame, which is how far ahead the buffer reaches.
            unit.SetSimFrameSet(to);
        }

        [Fact]
        public void MovementFramesMoveTheUnitInLateUpdateAndABufferAheadSpeedsItUp()
        {
            WorldRemotePlayerUnitController steady = NewUnit(new WorldClient());
            WorldRemotePlayerUnitController behind = NewUnit(new WorldClient());
            AddFrames(steady, 1, 5);
            AddFrames(behind, 1, 5);

            ClientTestHost.RunFrames(1, SegmentSeconds);

            // After one frame the steady unit is at x = 2, one frame into its buffer.
            Assert.Equal(2f, steady.transform.position.x, 3);
            Assert.True(steady.IsMoving());

            AddFrames(steady, 6, 6);
            AddFrames(behind, 6, 9);
            ClientTestHost.RunFrames(1, SegmentSeconds);

            Assert.Equal(3f, steady.transform.position.x, 3);
            // With frames buffered up to 9 instead of 6, the unit behind moves 1.2 units in the
            // same frame instead of 1.
            Assert.Equal(3.2f, behind.transform.position.x, 3);
        }

        private static ResizeableCircularBuffer<WorldRemotePlayerUnitController.FrameMovement> Frames(WorldRemotePlayerUnitController unit)
        {
            // Reads the unit's "frames" member by that name, so renaming it breaks these tests.
            return UiKit.Get<ResizeableCircularBuffer<WorldRemotePlayerUnitController.FrameMovement>>(unit, "frames");
        }

        [Fact]
        public void ARemotePlayerInTheClientsWorldFollowsTheFramesTheClientReceives()
        {
            using var host = new ClientTestHost();
            ClientApplication client = host.StartClient("watcher");
            WorldState world = client.AppState.WorldClient.GetWorldState();
            EntityHandle other = world.GetUnitCombatDB().AddPlayerUnit(world.GetEntityDB().AddEntity(EntityType.Unit), "other", "other-hero", "Other");
            world.GetWorldBoardDB().SetEntityIsMoving(other, true);
            for (int step = 1; step <= 20; step++)
            {
                // The other player moves one unit along x per frame, 20 frames in all.
                world.GetWorldBoardDB().SetEntityPosition(other, new FixVec2((Fix)step, (Fix)0));
                ClientTestHost.RunFrames(1, SegmentSeconds);
            }

            WorldRemotePlayerUnitController remote = Assert.IsType<WorldRemotePlayerUnitController>(client.AppState.Entities.GetWorldUnitController(other));
            Assert.True(remote.IsMoving());
            // The remote unit trails the last position sent (20) by 3 units.
            Assert.Equal(17f, remote.transform.position.x, 3);
        }

        [Fact]
        public void ASkippedFrameIsIgnoredAndABufferFarAheadOrACutsceneStartsOver()
        {
            WorldRemotePlayerUnitController unit = NewUnit(new WorldClient());
            AddFrames(unit, 1, 5);
            ClientTestHost.RunFrames(1, SegmentSeconds);

            // Frame 8 after frame 5 skips frames 6 and 7, so it is not buffered.
            unit.AddMovementFrame(8, new FixVec2((Fix)8, (Fix)0), (Fix)0, true);
            Assert.Equal(5, Frames(unit).PeekBack().frame);

            // Frames up to 30 put the buffer far ahead. The buffer empties and the unit starts
            // over.
            AddFrames(unit, 6, 30);
            ClientTestHost.RunFrames(1, SegmentSeconds);
            Assert.True(Frames(unit).IsEmpty);
            Assert.Equal(2f, unit.transform.position.x, 3);

            AddFrames(unit, 31, 35);
            // Entering cutscene mode also empties the buffered frames.
            unit.CutsceneMode = true;
            Assert.True(Frames(unit).IsEmpty);
        }

        [Fact]
        public void PastItsLastFrameTheUnitGoesOnAlongItsLastStepAtItsRunningSpeed()
        {
            WorldRemotePlayerUnitController unit = NewUnit(new WorldClient());
            AddFrames(unit, 1, 5);

            // Eight frames run past the five buffered ones, so the unit must predict frames beyond
            // its last.
            ClientTestHost.RunFrames(8, SegmentSeconds);

            Assert.True(Frames(unit).PeekBack().hasPredicted);
            // One predicted step is the non-combat speed divided by the simulation update rate.
            float runningStepPerFrame = globalGameData.GetPlayerNonCombatSpeed() / SimUpdateRate.UpdateRateFixed;
            WorldRemotePlayerUnitController.FrameMovement last = Frames(unit).PeekBack();
            WorldRemotePlayerUnitController.FrameMovement beforeLast = Frames(unit)[Frames(unit).Count - 2];
            Assert.Equal(runningStepPerFrame, last.GetPos().x - beforeLast.GetPos().x, 3);
            // The unit has passed x = 5 but has gone no more than four predicted steps beyond it.
            Assert.InRange(unit.transform.position.x, 5f, 5f + 4 * runningStepPerFrame);
        }

        public void Dispose()
        {
            // Destroying the root also takes every remote unit parented under it.
            UnityEngine.Object.Destroy(units);
        }
    }
}
