using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LansaLix;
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
        [Fact]
        public void FollowTransformFollowsItsTargetWhileActive()
        {
            using var ui = new UiKit();
            FollowTransform follower = ui.Build<FollowTransform>();
            Transform target = UiKit.Get<Transform>(follower, "transformToFollow");

            target.position = new Vector3(1, 2, 3);
            ClientTestHost.RunFrames(1);
            Assert.Equal(new Vector3(1, 2, 3), follower.transform.position);

            follower.enabled = false;
            target.position = new Vector3(4, 5, 6);
            ClientTestHost.RunFrames(1);
            Assert.Equal(new Vector3(1, 2, 3), follower.transform.position);
        }

        [Fact]
        public void TheClientsMainThreadRunnerRunsOnTheMainThreadAnActionQueuedFromAnother()
        {
            using var host = new ClientTestHost();
            host.StartClient("runner");
            int ranOnThread = 0;

            Task.Run(() => UnityMainThreadRunner.Run(() => ranOnThread = Environment.CurrentManagedThreadId)).Wait();
            Assert.Equal(0, ranOnThread);
            ClientTestHost.RunFrames(1);

            Assert.Equal(Environment.CurrentManagedThreadId, ranOnThread);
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
            application.AddComponent<ApplicationBinding>().Bind(footsteps);
            GameObject striker = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>("b32456f481e14c519e5e8d64d9ea01d7").WaitForCompletion());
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

        [Fact]
        public void AUIMeshRendererDrawsItsMeshWhileEnabledOnAnActiveObject()
        {
            var gameObject = new GameObject("UIMesh");
            gameObject.SetActive(false);
            CanvasRenderer canvasRenderer = gameObject.AddComponent<CanvasRenderer>();
            UIMeshRenderer meshRenderer = gameObject.AddComponent<UIMeshRenderer>();
            var mesh = new Mesh();
            UiKit.Set(meshRenderer, "_mesh", mesh);
            UiKit.Set(meshRenderer, "_material", new Material());
            Assert.Null(canvasRenderer.mesh);

            gameObject.SetActive(true);
            Assert.Same(mesh, canvasRenderer.mesh);

            meshRenderer.enabled = false;
            Assert.Null(canvasRenderer.mesh);
            meshRenderer.enabled = true;
            Assert.Same(mesh, canvasRenderer.mesh);

            UnityEngine.Object.Destroy(gameObject);
            Assert.Null(canvasRenderer.mesh);
        }

        [Fact]
        public void AnAspectRatioFittedImageFitsItsSpriteAndHidesWithoutOne()
        {
            using var ui = new UiKit();
            var gameObject = ui.Build<Image>().gameObject;
            gameObject.AddComponent<AspectRatioFitter>();
            var fitted = gameObject.AddComponent<AspectRatioFittedImage>();
            UiKit.Set(fitted, "disableGameObjectWhenNoSprite", true);

            fitted.sprite = Sprite.Create(new Texture2D(400, 100), new Rect(0, 0, 200, 100), Vector2.zero);
            Assert.Equal(2f, fitted.aspectRatioFitter.aspectRatio);
            Assert.True(gameObject.activeSelf);

            fitted.sprite = null;
            Assert.Equal(2f, fitted.aspectRatioFitter.aspectRatio);
            Assert.False(gameObject.activeSelf);
        }
    }
}
