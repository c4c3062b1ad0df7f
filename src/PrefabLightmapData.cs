/*
 * On Start, restores baked lightmaps stored with a prefab instance. The prefab's lightmap textures
 * are merged into the scene's LightmapSettings.lightmaps, and each recorded renderer is pointed at
 * its merged index with its saved scale-offset. Textures already present in the scene, matched by
 * color lightmap, are reused rather than appended. Listed baked lights are deactivated the first
 * time lightmaps are applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabLightmapData : MonoBehaviour
{
    [SerializeField] private PrefabLightmapData.RendererInfo[] _rendererInfo;
    [SerializeField] private Texture2D[] _lightmaps;
    [SerializeField] private Texture2D[] _lightmapDirs;
    [SerializeField] private Texture2D[] _shadowMasks;
    [SerializeField] private Light[] _lightsToDisable;
    [SerializeField] private LightmapsMode _lightmapMode;
    private bool _hasAppliedLightmaps;

    private void Start() => this.ApplyLightmaps();

    /// <summary>
    /// The check looks at the recorded renderers, not the textures; a null or empty array means
    /// nothing is applied.
    /// </summary>
    private bool HasLightmaps()
    {
        PrefabLightmapData.RendererInfo[] rendererInfo = this._rendererInfo;
        return rendererInfo != null && rendererInfo.Length != 0;
    }

    private void ApplyLightmaps()
    {
        if (!this.HasLightmaps())
            return;
        // A mismatch only logs a warning; the lightmaps are still applied.
        if (this._lightmapMode != LightmapSettings.lightmapsMode)
            Debug.LogWarning((object)string.Format("Applying lightmaps for {0}: Lightmap mode is {1} but this prefab's lightmaps were generated using lightmap mode {2}.  The lighting on this prefab will be wrong.", (object)((UnityEngine.Object)this.gameObject).name, (object)LightmapSettings.lightmapsMode, (object)this._lightmapMode));
        LightmapData[] lightmaps = LightmapSettings.lightmaps;
        // Maps each prefab lightmap slot to its scene index. Example: the scene has 3 lightmaps
        // and the prefab has 2; the first matches scene slot 1 and the second is new, so the
        // mapping becomes [1, 3] and the scene list grows to 4.
        int[] mapPrefabLmIdxToSceneLmIdx = new int[this._lightmaps.Length];
        int length1 = lightmaps.Length;
        List<LightmapData> second = new List<LightmapData>(this._lightmaps.Length);
        for (int index1 = 0; index1 < this._lightmaps.Length; ++index1)
        {
            int index2;
            // Linear search comparing color textures by reference; the loop has no body, so index2
            // stops at the first match or at lightmaps.Length.
            for (index2 = 0; index2 < lightmaps.Length && !((UnityEngine.Object)this._lightmaps[index1] == (UnityEngine.Object)lightmaps[index2].lightmapColor); ++index2)
            {
            }
            if (index2 < lightmaps.Length)
            {
                mapPrefabLmIdxToSceneLmIdx[index1] = index2;
            }
            else
            {
                mapPrefabLmIdxToSceneLmIdx[index1] = length1;
                LightmapData lightmapData = new LightmapData();
                lightmapData.lightmapColor = this._lightmaps[index1];
                // The direction and shadow mask arrays are read with the same index as _lightmaps,
                // so they must be at least as long.
                lightmapData.lightmapDir = this._lightmapDirs[index1];
                lightmapData.shadowMask = this._shadowMasks[index1];
                second.Add(lightmapData);
                ++length1;
            }
        }
        if (second.Count > 0)
        {
            // Existing scene entries keep their positions and new ones follow, so indexes already
            // used by other renderers remain valid.
            LightmapData[] destinationArray = new LightmapData[length1];
            lightmaps.CopyTo((Array)destinationArray, 0);
            second.ToArray().CopyTo((Array)destinationArray, lightmaps.Length);
            LightmapSettings.lightmaps = destinationArray;
        }
        PrefabLightmapData.ApplyRendererInfo(this._rendererInfo, mapPrefabLmIdxToSceneLmIdx);
        // The flag limits light deactivation to the first application, even if ApplyLightmaps runs
        // again.
        if (!this._hasAppliedLightmaps)
            this.TurnOffBakedLights();
        this._hasAppliedLightmaps = true;
    }

    private static void ApplyRendererInfo(
      PrefabLightmapData.RendererInfo[] infos,
      int[] mapPrefabLmIdxToSceneLmIdx)
    {
        for (int index = 0; index < infos.Length; ++index)
        {
            PrefabLightmapData.RendererInfo info = infos[index];
            // The stored lightmapIndex is the prefab-local slot, translated here into the scene
            // index.
            info.renderer.lightmapIndex = mapPrefabLmIdxToSceneLmIdx[info.lightmapIndex];
            info.renderer.lightmapScaleOffset = info.lightmapOffsetScale;
        }
    }

    private void TurnOffBakedLights()
    {
        foreach (Component lightmap in this._lightsToDisable)
            lightmap.gameObject.SetActive(false);
    }

    [Serializable]
    private struct RendererInfo
    {
        public Renderer renderer;
        public int lightmapIndex;
        public Vector4 lightmapOffsetScale;
    }
}
