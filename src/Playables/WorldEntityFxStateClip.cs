/*
 * Defines a speed-only clip that carries an FX state name, an interaction state and activation
 * flags for a world entity. FxState parses fxStateName lazily: while the cached value equals
 * FxState.Invalid, each read calls TryParseString again, so a name that keeps yielding Invalid is
 * re-parsed on every access.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using LansaLix.Ares;

namespace LansaLix.Playables {
    [Serializable]
    public class WorldEntityFxStateBehaviour : PlayableBehaviour {
        public bool isActive = true;
        public string fxStateName = string.Empty;

        public InteractionState interactionState;
        public bool wasActivated;

        private FxState fxState;

        public FxState FxState {
            get {
                if ( fxState == FxState.Invalid ) {
                    fxStateName.TryParseString( out fxState );
                }
                return fxState;
            }
        }
    }

    [Serializable]
    public class WorldEntityFxStateClip : PlayableAsset, ITimelineClipAsset {
        public WorldEntityFxStateBehaviour template = new WorldEntityFxStateBehaviour();

        public ClipCaps clipCaps {
            get {
                return ClipCaps.SpeedMultiplier;
            }
        }

        /// <summary>
        /// The behaviour is built from the template as is; nothing is resolved or parsed here.
        /// </summary>
        public override Playable CreatePlayable( PlayableGraph graph, GameObject owner ) {
            var playable = ScriptPlayable<WorldEntityFxStateBehaviour>.Create( graph, template );
            var behaviour = playable.GetBehaviour();

            return playable;
        }
    }
}
