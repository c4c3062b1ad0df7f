/*
 * These tests drive client-side code frame by frame through ClientTestHost.RunFrames. One group
 * constructs an AssetLibrary over the shipped data so that Addressables can load a unit prefab by
 * guid, then checks the unit's shadow follower and footstep throttling. Another starts a client
 * through the host and checks the main-thread runner, HUD widgets, camera sizing and the sharing
 * of portal lightmaps. Tests that start a host dispose it with using. The "ReplayHelper"
 * collection keeps xUnit from running this class in parallel with other classes in that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Cinemachine;
using LansaLix;
using LansaLix.Ares;
using LansaLix.AudioSystem.State;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Ares.Tests
{
    [Collection("ReplayHelper")]
    public class EngineHelperTests
    {
        private const string StrikerPrefab = "b32456f481e14c519e5e8d64d9ea01d7";

        [Fact]
        public void AShippedUnitsShadowFollowsTheUnitsPositionWhileEnabled()
        {
            // The library is built only so that the shipped prefab becomes loadable through
            // Addressables; the instance itself is not kept.
            new AssetLibrary(Path.Combine(AppContext.BaseDirectory, "data"));
            GameObject striker = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>(StrikerPrefab).WaitForCompletion());
            FollowTransform shadow = striker.transform.GetChild(0).gameObject.GetComponent<FollowTransform>();

            // While the follower is enabled, one frame sets the shadow's world position to the
            // unit's, discarding its local offset of (0, 0, 1).
            striker.transform.position = new Vector3(1, 2, 3);
            shadow.transform.localPosition = new Vector3(0, 0, 1);
            ClientTestHost.RunFrames(1);
            Assert.Equal(new Vector3(1, 2, 3), shadow.transform.position);

            // With the follower off, the child keeps its local offset, so (4, 5, 6) plus (0, 0, 1)
            // gives (4, 5, 7).
            shadow.enabled = false;
            striker.transform.position = new Vector3(4, 5, 6);
            shadow.transform.localPosition = new Vector3(0, 0, 1);
            ClientTestHost.RunFrames(1);
            Assert.Equal(new Vector3(4, 5, 7), shadow.transform.position);
            UnityEngine.Object.Destroy(striker);
        }

        [Fact]
        public void TheClientsMainThreadRunnerRunsOnTheMainThreadAnActionQueuedFromAnother()
        {
            using var host = new ClientTestHost();
            host.StartClient("runner");
            int ranOnThread = 0;

            // The action is queued from a pool thread and the wait returns before it runs; it runs
            // only when a frame is stepped on the test thread, which the thread-id check confirms.
            Task.Run(() => UnityMainThreadRunner.Run(() => ranOnThread = Environment.CurrentManagedThreadId)).Wait();
            Assert.Equal(0, ranOnThread);
            ClientTestHost.RunFrames(1);

            Assert.Equal(Environment.CurrentManagedThreadId, ranOnThread);

            // an action that throws runs once, and is not run again in the next frame
            int runs = 0;
            UnityMainThreadRunner.Run(() => { runs++; throw new InvalidOperationException("queued action failed"); });
            ClientTestHost.RunFrames(2);
            Assert.Equal(1, runs);
        }

        private sealed class FootstepsHeard : IAudioRequest
        {
            public int Count { get; private set; }

            public int GetDefaultFootstepSoundType() => (int)FootstepSoundType.None;

            public void PlayFootstepSound(FootstepSoundType footstepSoundType, Vector3 position) => Count++;

            public void PlayOneShot(string eventName, Vector3 position)
            {
            }
        }

        [Fact]
        public void AShippedUnitsFootstepsSoundThroughTheBoundApplicationAtMostOnceInFiftyMilliseconds()
        {
            new AssetLibrary(Path.Combine(AppContext.BaseDirectory, "data"));
            var application = new GameObject("Application");
            var footsteps = new FootstepsHeard();
            // Binding the counter on an "Application" object is what lets the unit's footsteps
            // reach it.
            application.AddComponent<ApplicationBinding>().Bind(footsteps);
            GameObject striker = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>(StrikerPrefab).WaitForCompletion());
            // Every frame steps 0.03 s. The first footstep counts; the second comes 0.03 s later,
            // inside 50 ms, and is dropped; the third comes 0.06 s after the first and counts,
            // which gives 2.
            ClientTestHost.RunFrames(1, 0.03f);
            var dispatcher = striker.GetComponent<AnimationEventDispatcher>();

            dispatcher.Footstep();
            ClientTestHost.RunFrames(1, 0.03f);
            dispatcher.Footstep();
            ClientTestHost.RunFrames(1, 0.03f);
            dispatcher.Footstep();

            Assert.Equal(2, footsteps.Count);
            UnityEngine.Object.Destroy(striker);
            UnityEngine.Object.Destroy(application);
        }

        /// <summary>
        /// Starts a client for the player id and returns its HudRunInfo screen visual, handing the
        /// client back through the out parameter.
        /// </summary>
        private static HudRunInfoScreenVisual StartWithHud(ClientTestHost host, string playerId, out ClientApplication client)
        {
            client = host.StartClient(playerId);
            return ScreenKit.Visual<HudRunInfoScreenVisual>(client, ScreenName.HudRunInfo);
        }

        [Fact]
        public void TheHudsRankRingGlowsOnlyWhileARankedRunShowsIt()
        {
            using var host = new ClientTestHost();
            HudRunInfoScreenVisual hud = StartWithHud(host, "glow-player", out ClientApplication client);
            Image ring = UiKit.Get<Image>(hud, "rankedRingImage");
            CanvasRenderer glow = ring.transform.GetChild(0).gameObject.GetComponent<CanvasRenderer>();
            // The shipped ring mesh exists in the library, but the glow has no mesh until a ranked
            // run shows the ring.
            Assert.True(client.AppState.AssetLibrary.TryGetData("meshRng1", out Mesh shippedMesh));
            Assert.Null(glow.mesh);

            WorldGenerationDB worldGenerationDB = client.AppState.WorldClient.GetWorldState().GetWorldGenerationDB();
            // After a stage is set and the run marked ranked, one frame gives the glow the shipped
            // mesh; marking it unranked clears it again on the next frame.
            worldGenerationDB.SetStageGuid("stage-1");
            worldGenerationDB.SetIsRanked(true);
            ClientTestHost.RunFrames(1);
            Assert.Same(shippedMesh, glow.mesh);

            worldGenerationDB.SetIsRanked(false);
            ClientTestHost.RunFrames(1);
            Assert.Null(glow.mesh);
        }

        [Fact]
        public void TheVillainHighlightTogglesRoundItsColorsAndRefusesAnIndexOutsideThem()
        {
            using var host = new ClientTestHost();
            HudRunInfoScreenVisual hud = StartWithHud(host, "colour-player", out _);
            Image highlight = UiKit.Get<Image>(hud, "villainGamepadSelectionHighlight");
            var swapper = highlight.gameObject.GetComponent<ColorSwapper>();
            Color gold = new Color(1, 0.8f, 0.2f, 1);

            // Toggling flips between gold and white. SetAlternativeColor returns true and shows
            // gold; SetColor(2) returns false and leaves gold in place.
            swapper.ToggleColor();
            Assert.Equal(gold, highlight.color);
            swapper.ToggleColor();
            Assert.Equal(Color.white, highlight.color);
            Assert.True(swapper.SetAlternativeColor(true, 0.5f));
            Assert.Equal(gold, highlight.color);
            Assert.False(swapper.SetColor(2));
            Assert.Equal(gold, highlight.color);
        }

        [Fact]
        public void TheHudsMutatorRowLendsItsSizeWhileItsGroupIsOffItsTooltipFollowsItAndTheRankIconKeepsItsSpritesShape()
        {
            using var host = new ClientTestHost();
            HudRunInfoScreenVisual hud = StartWithHud(host, "layout-player", out _);
            GameObject row = UiKit.Get<GameObject>(hud, "stageMutatorContainer");
            RectTransform rowRect = row.GetComponent<RectTransform>();
            // The row gets a known size, position and top-left pivot so that the copied values
            // below can be checked.
            rowRect.sizeDelta = new Vector2(300, 60);
            rowRect.position = new Vector3(10, 20, 0);
            rowRect.pivot = new Vector2(0, 1);
            var replacement = row.GetComponent<LayoutGroupReplacementElement>();
            var background = row.transform.GetChild(3).gameObject.GetComponent<FillParentLayoutElement>();

            // Turning the layout group off copies the row's current 300 × 60 into the min size of
            // both the replacement element and the background child at index 3. Turning it back on
            // re-enables the group and disables the replacement.
            replacement.DisableLayoutGroup();
            Assert.Equal((300f, 60f), (replacement.minWidth, replacement.minHeight));
            Assert.Equal((300f, 60f), (background.minWidth, background.minHeight));
            Assert.False(row.GetComponent<LayoutGroup>().enabled);
            replacement.EnableLayoutGroup();
            Assert.True(row.GetComponent<LayoutGroup>().enabled);
            Assert.False(replacement.enabled);

            // After one frame the tooltip takes the row's position, pivot and size.
            RectTransform tooltip = UiKit.Get<Transform>(hud, "tooltipPosModifiers").gameObject.GetComponent<RectTransform>();
            ClientTestHost.RunFrames(1);
            Assert.Equal((rowRect.position, rowRect.pivot, rowRect.sizeDelta), (tooltip.position, tooltip.pivot, tooltip.sizeDelta));

            var rankIcon = UiKit.Get<Image>(hud, "rankedRunLevelIcon").gameObject.GetComponent<AspectRatioFittedImage>();
            // The ratio comes from the sprite's 200 × 100 rect, giving 2, not from the 400 × 100
            // texture, which would give 4. Clearing the sprite keeps 2 and leaves the icon active.
            rankIcon.sprite = Sprite.Create(new Texture2D(400, 100), new Rect(0, 0, 200, 100), Vector2.zero);
            Assert.Equal(2f, rankIcon.aspectRatioFitter.aspectRatio);
            rankIcon.sprite = null;
            Assert.Equal(2f, rankIcon.aspectRatioFitter.aspectRatio);
            Assert.True(rankIcon.gameObject.activeSelf);
        }

        [Fact]
        public void TheWorldsCameraIsSizedToTheScreenAtItsNextUpdate()
        {
            using var host = new ClientTestHost();
            // The resolution is set before the client starts, so the camera begins sized for a
            // 540-pixel-high screen.
            Screen.SetResolution(960, 540, false);
            ClientApplication client = host.StartClient("camera-player");
            CinemachineBrain brain = client.AppState.ResourceRegistry.GetResource<WorldController>("WorldController").GetCameraBrain();
            Camera camera = brain.GetComponent<Camera>();
            var scalar = brain.GetComponent<CameraScalar>();
            Assert.Equal(5f, camera.orthographicSize);

            // A new size takes effect only at the next frame. The results fit the requested size
            // times screen height over 1080: 20 at 540 gives 10, and at 1080 gives 20; after a
            // reset at 1080 the size is 10, which matches the starting 5 at 540.
            scalar.SetCameraSize(20);
            Assert.Equal(5f, camera.orthographicSize);
            ClientTestHost.RunFrames(1);
            Assert.Equal(10f, camera.orthographicSize);
            Screen.SetResolution(1920, 1080, false);
            ClientTestHost.RunFrames(1);
            Assert.Equal(20f, camera.orthographicSize);
            scalar.ResetCameraSize();
            ClientTestHost.RunFrames(1);
            Assert.Equal(10f, camera.orthographicSize);
        }

        [Fact]
        public void PortalsShareTheirLightmapWithTheSceneOnceAndTurnOffTheirBakedLights()
        {
            using var host = new ClientTestHost();
            // LightmapSettings is global, so the scene's lightmaps are saved here and put back in
            // the finally block even if an assert fails.
            LightmapData[] sceneLightmaps = LightmapSettings.lightmaps;
            try
            {
                // A single scene lightmap occupies index 0, so the portal lightmap is expected at
                // index 1.
                LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = new Texture2D(4, 4) } };
                ClientApplication client = host.StartClient("lightmap-player");
                WorldState world = client.AppState.WorldClient.GetWorldState();
                var portals = new List<WorldInteractableController>();
                // Two portals are spawned, with two frames each for the controller to appear
                // before it is fetched.
                for (int i = 0; i < 2; i++)
                {
                    EntityHandle portal = world.GetEntityDB().AddEntity(EntityType.Interactable);
                    world.GetInteractableDB().AddInteractable(portal, "prtlNxt1");
                    ClientTestHost.RunFrames(2);
                    portals.Add(client.AppState.Entities.GetWorldInteractableController(portal));
                }

                // Two lightmaps in total means the portal lightmap was added once for both
                // portals. Both portals' renderers use index 1, and each portal's second child is
                // switched off.
                Assert.Equal(2, LightmapSettings.lightmaps.Length);
                Assert.True(client.AppState.AssetLibrary.TryGetData("lmPortl1", out Texture2D portalLightmap));
                Assert.Same(portalLightmap, LightmapSettings.lightmaps[1].lightmapColor);
                Assert.All(portals, portal => Assert.Equal(1, portal.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Renderer>().lightmapIndex));
                Assert.All(portals, portal => Assert.False(portal.transform.GetChild(1).gameObject.activeSelf));
            }
            finally
            {
                LightmapSettings.lightmaps = sceneLightmaps;
            }
        }
    }
}
