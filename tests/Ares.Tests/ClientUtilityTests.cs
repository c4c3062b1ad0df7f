using System;
using System.Collections.Generic;
using System.Linq;
using LansaLix;
using LansaLix.Ares;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ares.Tests
{
    [Collection("ReplayHelper")]
    public class ClientUtilityTests
    {
        [Fact]
        public void TheCircularBufferKeepsItsOrderAcrossTheWrapAndWhenItGrows()
        {
            var buffer = new ResizeableCircularBuffer<int>(3);
            buffer.PushBack(1);
            buffer.PushBack(2);
            buffer.PushBack(3);
            Assert.Equal(1, buffer.PopFront());
            buffer.PushBack(4);
            buffer.PushBack(5);

            Assert.Equal(new[] { 2, 3, 4, 5 }, Enumerable.Range(0, buffer.Count).Select(i => buffer[i]));
            Assert.Equal((2, 5), (buffer.PeekFront(), buffer.PeekBack()));
            Assert.Throws<IndexOutOfRangeException>(() => buffer[4]);
            while (!buffer.IsEmpty)
                buffer.PopFront();
            Assert.Throws<IndexOutOfRangeException>(() => buffer.PeekFront());
        }

        [Fact]
        public void AScreenNamesSymbolHashLeadsBackToItAndAnUnknownHashToTheFailureValue()
        {
            int hash = ScreenName.Logbook.GetSymbolHashInt();

            Assert.Equal(ScreenName.Logbook, hash.SymbolHashToScreenName());
            Assert.Equal(ScreenName.Pause, 12345.SymbolHashToScreenName(ScreenName.Pause));
            Assert.Equal(default(ScreenName), 12345.SymbolHashToScreenName());
        }
    }

    [Collection("ReplayHelper")]
    public class EngineHelperRuleTests
    {
        [Fact]
        public void TheColorSwapperTogglesRoundItsColorsAndRefusesAnIndexOutsideThem()
        {
            using var ui = new UiKit();
            var image = ui.Build<Image>();
            var swapper = image.gameObject.AddComponent<ColorSwapper>();
            UiKit.Set(swapper, "colors", new List<Color> { Color.white, Color.clear });

            swapper.ToggleColor();
            Assert.Equal(Color.clear, image.color);
            swapper.ToggleColor();
            Assert.Equal(Color.white, image.color);
            Assert.True(swapper.SetAlternativeColor(true, 0.5f));
            Assert.Equal(Color.clear, image.color);
            Assert.False(swapper.SetColor(2));
            Assert.Equal(Color.clear, image.color);
        }

        [Fact]
        public void TheCameraScalarSizesTheCameraToTheScreenAtItsNextUpdate()
        {
            using var ui = new UiKit();
            Screen.SetResolution(960, 540, false);
            var gameObject = ui.Build<Camera>().gameObject;
            Camera camera = gameObject.GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5;
            var scalar = gameObject.AddComponent<CameraScalar>();

            ClientTestHost.RunFrames(1);
            Assert.Equal(2.5f, camera.orthographicSize);
            scalar.SetCameraSize(10);
            Assert.Equal(2.5f, camera.orthographicSize);
            ClientTestHost.RunFrames(1);
            Assert.Equal(5f, camera.orthographicSize);
            scalar.ResetCameraSize();
            ClientTestHost.RunFrames(1);
            Assert.Equal(2.5f, camera.orthographicSize);
        }

        [Fact]
        public void APrefabsLightmapsJoinTheScenesAndItsRenderersPointAtThem()
        {
            using var ui = new UiKit();
            LightmapData[] sceneLightmaps = LightmapSettings.lightmaps;
            try
            {
                var shared = new Texture2D(4, 4);
                var own = new Texture2D(4, 4);
                LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = new Texture2D(4, 4) }, new LightmapData { lightmapColor = shared } };
                PrefabLightmapData prefab = ui.Build<PrefabLightmapData>();
                Renderer first = ui.Build<Renderer>();
                Renderer second = ui.Build<Renderer>();
                Light bakedLight = ui.Build<Light>();
                Type infoType = typeof(PrefabLightmapData).GetNestedType("RendererInfo", System.Reflection.BindingFlags.NonPublic);
                Array infos = Array.CreateInstance(infoType, 2);
                foreach ((int index, Renderer renderer, int lightmapIndex) in new[] { (0, first, 1), (1, second, 0) })
                {
                    object info = Activator.CreateInstance(infoType);
                    infoType.GetField("renderer").SetValue(info, renderer);
                    infoType.GetField("lightmapIndex").SetValue(info, lightmapIndex);
                    infos.SetValue(info, index);
                }
                UiKit.Set(prefab, "_rendererInfo", infos);
                UiKit.Set(prefab, "_lightmaps", new[] { shared, own });
                UiKit.Set(prefab, "_lightmapDirs", new Texture2D[2]);
                UiKit.Set(prefab, "_shadowMasks", new Texture2D[2]);
                UiKit.Set(prefab, "_lightsToDisable", new[] { bakedLight });

                ClientTestHost.RunFrames(1);

                Assert.Equal(3, LightmapSettings.lightmaps.Length);
                Assert.Same(own, LightmapSettings.lightmaps[2].lightmapColor);
                Assert.Equal((2, 1), (first.lightmapIndex, second.lightmapIndex));
                Assert.False(bakedLight.gameObject.activeSelf);
            }
            finally
            {
                LightmapSettings.lightmaps = sceneLightmaps;
            }
        }
    }
}
