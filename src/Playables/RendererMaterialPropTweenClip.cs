/*
 * Turns a RendererMaterialPropTweenBehaviour template into a Timeline clip that permits speed
 * changes only, never blending.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables {
    [Serializable]
    public class RendererMaterialPropTweenClip : PlayableAsset, ITimelineClipAsset {
        public RendererMaterialPropTweenBehaviour template = new RendererMaterialPropTweenBehaviour();

        public ClipCaps clipCaps {
            get {
                return ClipCaps.SpeedMultiplier;
            }
        }

        public override Playable CreatePlayable( PlayableGraph graph, GameObject owner ) {
            var playable = ScriptPlayable<RendererMaterialPropTweenBehaviour>.Create( graph, template );
            var behavior = playable.GetBehaviour();
            // Each new playable starts uninitialised, and propName is resolved once here into the
            // ID the mixer uses for every material lookup and save.
            behavior.isInitialized = false;
            // An empty name leaves the stored ID as it is; the mixer's SaveProperties skips an ID
            // of zero.
            if ( !string.IsNullOrEmpty( behavior.propName ) ) {
                behavior.shaderPropertyID = Shader.PropertyToID( behavior.propName );
            }
            return playable;
        }
    }
}
