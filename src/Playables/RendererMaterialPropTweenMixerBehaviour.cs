/*
 * Tweens one float or color shader property per clip across all materials of a bound Renderer,
 * then puts the materials back when the graph stops. OnBehaviourPlay resolves the renderer,
 * records its shared materials, applies the start items and collects the property IDs the clips
 * use. ProcessFrame lerps each weighted clip by its normalised time. OnGraphStop applies the stop
 * items or, if that list is empty, copies the recorded IDs back from the shared materials, then
 * clears trackBinding and the record so the next play starts fresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using static LansaLix.Ares.FxElement;
using LansaLix.Ares;

namespace LansaLix.Playables {
    [Serializable]
    public class RendererMaterialPropTweenMixerBehaviour : PlayableBehaviour {
        /// <summary>
        /// Properties set by name on every material when playback begins; a value already equal to
        /// the current one is not written.
        /// </summary>
        public List<MaterialPropertyItem > OnStartItems = new List<MaterialPropertyItem >();

        /// <summary>
        /// Properties set on stop; a non-empty list replaces the restore from shared materials
        /// entirely.
        /// </summary>
        public List<MaterialPropertyItem > OnStopItems = new List<MaterialPropertyItem >();

        /// <summary>
        /// Set by the track from the director's binding when the mixer is created; OnBehaviourPlay
        /// falls back to the output's user data when it is null.
        /// </summary>
        public Renderer trackBinding { get; set; }

        /// <summary>
        /// Maps each property ID that any clip on this track tweens to its type; filled by
        /// SaveProperties and read by RestoreProperties.
        /// </summary>
        private Dictionary<int , MaterialPropertyType > tweenParamIds = new Dictionary<int , MaterialPropertyType >();

        /// <summary>
        /// Recorded only while null, so repeated OnBehaviourPlay calls in one run keep the first
        /// snapshot until OnGraphStop clears it.
        /// </summary>
        private Material[] originalSharedMaterials;

        public override void OnBehaviourPlay( Playable playable, FrameData info ) {
            if ( trackBinding == null ) {
                trackBinding = info.output.GetUserData() as Renderer;
            }
            if ( trackBinding == null ) {
                return;
            }
            // Start items are applied before tweening begins. SaveProperties records only which
            // property IDs the clips touch, not their values; the values are read back on stop from
            // the shared materials recorded here before the renderer's materials are instanced.
            if ( originalSharedMaterials == null ) {
                originalSharedMaterials = trackBinding.sharedMaterials;
            }
            ApplyOnStartItems();
            SaveProperties( playable );
        }

        public override void OnGraphStop( Playable playable ) {
            if ( trackBinding == null ) {
                return;
            }
            bool restored = ApplyOnStopItems();
            // ApplyOnStopItems returns false for a missing renderer or an empty list, so the
            // restore runs only when there are no stop items.
            if ( !restored ) {
                RestoreProperties( playable );
            }
            trackBinding = null;
            originalSharedMaterials = null;
        }

        public override void ProcessFrame( Playable playable, FrameData info, object playerData ) {
            if ( trackBinding == null ) {
                return;
            }

            if ( trackBinding.materials == null ) {
                return;
            }

            int inputCount = playable.GetInputCount();

            for ( int i = 0; i < inputCount; i++ ) {
                // Any non-zero weight applies the clip fully; overlapping clips are not blended,
                // and for a shared property the later input in the loop wins.
                if ( playable.GetInputWeight( i ) > 0.0f ) {
                    var inputPlayable = (ScriptPlayable<RendererMaterialPropTweenBehaviour>)playable.GetInput( i );
                    RendererMaterialPropTweenBehaviour input = inputPlayable.GetBehaviour();
                    input.isActive = true;

                    // Example: 1.5 s into a 3 s clip gives 0.5, so a float tween from 0 to 10
                    // writes 5.
                    float normalisedTime = (float)( inputPlayable.GetTime() / inputPlayable.GetDuration() );

                    foreach ( Material material in trackBinding.materials ) {
                        ApplyInputToMaterial( material, input, normalisedTime );
                    }
                }
                else {
                    var inputPlayable = (ScriptPlayable<RendererMaterialPropTweenBehaviour>)playable.GetInput( i );
                    RendererMaterialPropTweenBehaviour input = inputPlayable.GetBehaviour();

                    // isActive makes this snap happen once: a clip that just lost its weight is
                    // written at its end value, then ignored until it is weighted again.
                    if ( input.isActive ) {
                        input.isActive = false;

                        foreach ( Material material in trackBinding.materials ) {
                            ApplyInputToMaterial( material, input, 1.0f );
                        }
                    }
                }
            }
        }

        protected void ApplyInputToMaterial( Material material, RendererMaterialPropTweenBehaviour input, float normalisedTime ) {
            switch ( input.propType ) {
                case MaterialPropertyType.Float: {
                    // Materials without the property are skipped, so on a renderer mixing shaders
                    // only the ones that declare it change.
                    if ( !material.HasFloat( input.shaderPropertyID ) ) {
                        break;
                    }

                    float propFloat = Mathf.Lerp( input.propFloatStart, input.propFloatEnd, normalisedTime );
                    material.SetFloat( input.shaderPropertyID, propFloat );
                    break;
                }
                case MaterialPropertyType.Color: {
                    if ( material.HasColor( input.shaderPropertyID ) ) {
                        Color propColor = Color.Lerp( input.propColorStart, input.propColorEnd, normalisedTime );
                        material.SetColor( input.shaderPropertyID, propColor );
                    }
                    break;
                }
            }
        }

        protected void SaveProperties( Playable playable ) {
            if ( trackBinding == null ) {
                return;
            }

            tweenParamIds.Clear();

            int inputCount = playable.GetInputCount();

            for ( int i = 0; i < inputCount; i++ ) {
                var inputPlayable = (ScriptPlayable<RendererMaterialPropTweenBehaviour>)playable.GetInput( i );
                RendererMaterialPropTweenBehaviour input = inputPlayable.GetBehaviour();

                // Zero marks a clip with no resolved property name. TryAdd keeps the first type
                // seen when two clips share an ID.
                if ( input.shaderPropertyID != 0 ) {
                    tweenParamIds.TryAdd( input.shaderPropertyID, input.propType );
                }
            }
        }

        protected void RestoreProperties( Playable playable ) {
            if ( trackBinding == null ) {
                return;
            }

            if ( trackBinding.materials == null ) {
                return;
            }

            if ( originalSharedMaterials == null ) {
                return;
            }

            // Materials are paired by index with the recorded shared materials; with three current
            // and two recorded, only the first two are restored.
            int count = Mathf.Min( trackBinding.materials.Length, originalSharedMaterials.Length );

            for ( int i = 0; i < count; i++ ) {
                Material material = trackBinding.materials[i];
                Material materialSource = originalSharedMaterials[i];

                if ( material == null || materialSource == null ) {
                    continue;
                }

                foreach ( KeyValuePair<int, MaterialPropertyType> kvp in tweenParamIds ) {
                    // Only properties present on both sides are copied back, read from the shared
                    // material and written to the current one.
                    if ( !material.HasProperty( kvp.Key ) || !materialSource.HasProperty( kvp.Key ) ) {
                        continue;
                    }

                    switch ( kvp.Value ) {
                        case MaterialPropertyType.Float: {
                            float value = material.GetFloat( kvp.Key );
                            float originalValue = materialSource.GetFloat( kvp.Key );
                            material.SetFloat( kvp.Key, originalValue );
                            break;
                        }
                        case MaterialPropertyType.Color: {
                            Color value = material.GetColor( kvp.Key );
                            Color originalValue = materialSource.GetColor( kvp.Key );

                            material.SetColor( kvp.Key, originalValue );
                            break;
                        }
                    }
                }
            }
        }

        protected bool ApplyOnStartItems() {
            if ( trackBinding == null ) {
                return false;
            }

            if ( trackBinding.materials == null ) {
                return false;
            }

            return ApplyItemsFromList( OnStartItems );
        }

        protected bool ApplyOnStopItems() {
            if ( trackBinding == null ) {
                return false;
            }

            if ( trackBinding.materials == null ) {
                return false;
            }

            return ApplyItemsFromList( OnStopItems );
        }

        protected bool ApplyItemsFromList( List<MaterialPropertyItem> itemList ) {
            int count = itemList.Count;

            // Returning false here is what lets OnGraphStop fall back to RestoreProperties; any
            // non-empty list returns true even if nothing changed.
            if ( count == 0 ) {
                return false;
            }

            foreach ( MaterialPropertyItem item in itemList ) {
                foreach ( Material material in trackBinding.materials ) {
                    switch ( item.type ) {
                        case MaterialPropertyType.Float: {
                            // The string overloads look the property up by name on each call; an
                            // item whose value already matches is not written.
                            if ( !material.HasFloat( item.name ) || material.GetFloat( item.name ) == item.floatValue ) {
                                break;
                            }
                            material.SetFloat( item.name, item.floatValue );
                            break;
                        }
                        case MaterialPropertyType.Color: {
                            if ( !material.HasColor( item.name ) || material.GetColor( item.name ) == item.colorValue ) {
                                break;
                            }
                            material.SetColor( item.name, item.colorValue );
                            break;
                        }
                    }
                }
            }

            return true;
        }
    }
}
