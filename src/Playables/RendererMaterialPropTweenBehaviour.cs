/*
 * Per-clip data for tweening one material property, either an HDR-capable color or a float,
 * between a start and an end value.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using static LansaLix.Ares.FxElement;

namespace LansaLix.Playables
{
    [Serializable]
    public class RendererMaterialPropTweenBehaviour : PlayableBehaviour
    {
        public string propName;
        public MaterialPropertyType propType;

        [ColorUsage(true, true)]
        public Color propColorStart;
        [ColorUsage(true, true)]
        public Color propColorEnd;
        
        public float propFloatStart;
        public float propFloatEnd;
        
        /// <summary>
        /// Auto-properties are not serialized by Unity, so these runtime flags and the cached
        /// property id are not saved with the clip.
        /// </summary>
        public bool isInitialized { get; set; }

        public bool isActive { get; set; }
        
        public int shaderPropertyID{ get; set; }
    }
}
