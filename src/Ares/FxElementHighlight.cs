/*
 * Switches a particle system's material property between an off and an on value to highlight an
 * effect. VfxSystemInitController turns the property name into an ID, finds the particle renderer
 * under particleEffect, and marks the element valid only when that renderer's material has the
 * property. SetHighlight then writes the float or color pair chosen by shaderPropertyType. When
 * disabled or not valid, which includes any call made before init, SetHighlight changes nothing
 * and returns false.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxElement Highlight")]
    public class FxElementHighlight : FxElement
    {
        [SerializeField, Tooltip("Use ParticleSystem Renderer, if present, to implement highlighting")] private ParticleSystem particleEffect;
        [SerializeField, Tooltip("Use this Shader Param, if present, to implement highlighting"), Space] public string shaderPropertyName = string.Empty;
        /// <summary>
        /// Selects which of the two on/off pairs SetHighlight writes; the other pair is ignored.
        /// </summary>
        [SerializeField, Tooltip("Type of 'shaderPropertyName'")] private MaterialPropertyType shaderPropertyType;
        [SerializeField] private float floatValueOff;
        [SerializeField] private float floatValueOn;
        [SerializeField, ColorUsage(true, true)] private Color colorValueOff;
        [SerializeField, ColorUsage(true, true)] private Color colorValueOn;
        [SerializeField, Space, Tooltip("Explicitly turn off this highlighter")] private bool disable;

        public bool IsValid { get; private set; } = false;
        public int ShaderPropertyID { get; private set; } = 0;
        
        /// <summary>
        /// Writes the value on every call, and returns true whether or not the state actually
        /// changed.
        /// </summary>
        public bool SetHighlight(bool active)
        {
            if (!disable && IsValid)
            {
                switch (shaderPropertyType)
                {
                    case MaterialPropertyType.Float:
                        if (active)
                        {
                            // Reading Renderer.material gives this renderer its own material
                            // instance, so the highlight does not change other renderers that
                            // share the asset.
                            particleRenderer?.material.SetFloat(shaderPropertyName, floatValueOn);
                        }
                        else
                        {
                            particleRenderer?.material.SetFloat(shaderPropertyName, floatValueOff);
                        }
                        break;
                    case MaterialPropertyType.Color:
                        if (active)
                        {
                            particleRenderer?.material.SetColor(shaderPropertyName, colorValueOn);
                        }
                        else
                        {
                            particleRenderer?.material.SetColor(shaderPropertyName, colorValueOff);
                        }
                        break;
                }

                return true;
            }

            return false;
        }
        
        public override void VfxSystemInitController(FxController parent = null)
        {
            if (!string.IsNullOrEmpty(shaderPropertyName))
            {
                // ShaderPropertyID stays 0 when the name is empty, and the validity check below
                // treats 0 as no property.
                ShaderPropertyID = Shader.PropertyToID(shaderPropertyName);
            }
            
            if (particleEffect != null)
            {
                particleRenderer = particleEffect.GetComponentInChildren<ParticleSystemRenderer>();
                if (particleRenderer.material != null && ShaderPropertyID != 0 && particleRenderer.material.HasProperty(ShaderPropertyID))
                {
                    IsValid = true;
                }
            }
            
            // Base init runs last, so IsFxInitialized becomes true only after validity is decided.
            base.VfxSystemInitController(parent);
        }

        private ParticleSystemRenderer particleRenderer;
    }
}
