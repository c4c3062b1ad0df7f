/*
 * Drives one drawn piece of a targeting guide. It keeps a mesh per ability id and points the mesh
 * filter's shared mesh at the chosen one. It switches the renderer between an in-range and an
 * out-of-range shared material. The per-renderer material used for the center mask is fetched
 * lazily through RendererMaterial, forgotten when the range material changes, and destroyed by
 * DestroyElement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// One drawn part of a targeting guide: a mesh kept per ability, drawn with the in-range or
    /// the out-of-range material.
    /// </summary>
    public class TargetAsset : MonoBehaviour
    {
        /// <summary>
        /// Looked up once, so SetCombatCenter sets the vector by id, not by name.
        /// </summary>
        private static readonly int centerMaskId = Shader.PropertyToID("_CenterMask");

        [SerializeField] private MeshRenderer elementMeshRenderer;
        [SerializeField] private MeshFilter meshFilter;
        [SerializeField] private Material inRangeMaterial;
        [SerializeField] private Material outOfRangeMaterial;

        private readonly Dictionary<string, Mesh> abilityMeshes = new Dictionary<string, Mesh>();
        private RendererMaterial rendererMaterial;

        public MeshRenderer ElementMeshRenderer => elementMeshRenderer;
        public Mesh SharedMesh => meshFilter != null ? meshFilter.sharedMesh : null;
        public bool IsInRange { get; private set; }

        public RendererMaterial RendererMaterial => RendererMaterial.GetOrCreateCanBeNull(ref rendererMaterial, elementMeshRenderer, true, true);

        /// <summary>
        /// The mesh is drawn now and kept for the ability, to be drawn again by LoadAbilityMesh.
        /// </summary>
        public void SetMesh(Mesh mesh, string abilityId)
        {
            // Replaces any mesh kept for the same id. The mesh is kept even when there is no
            // filter to show it.
            abilityMeshes[abilityId] = mesh;
            if (meshFilter != null)
            {
                meshFilter.sharedMesh = mesh;
            }
        }

        public void LoadAbilityMesh(string abilityId)
        {
            // An unknown id leaves the current mesh showing.
            if (meshFilter != null && abilityMeshes.TryGetValue(abilityId, out Mesh mesh))
            {
                meshFilter.sharedMesh = mesh;
            }
        }

        /// <summary>
        /// Removes only the kept entry; the filter goes on showing the mesh if it is the current
        /// one.
        /// </summary>
        public void ClearAbilityId(string abilityId) => abilityMeshes.Remove(abilityId);

        public void ClearAbilities() => abilityMeshes.Clear();

        public void DestroyElement()
        {
            ClearAbilities();
            // Destroys the per-renderer material if one exists, then drops the reference so
            // RendererMaterial has to fetch one again.
            rendererMaterial?.Destroy();
            rendererMaterial = null;
        }

        public void SetInRange(bool isInRange)
        {
            // Recorded even when the renderer or the material is missing and nothing visible
            // changes.
            IsInRange = isInRange;
            Material material = isInRange ? inRangeMaterial : outOfRangeMaterial;
            if (elementMeshRenderer != null && material != null)
            {
                // Forgets the per-renderer material without destroying it. The next read of
                // RendererMaterial then goes back to GetOrCreateCanBeNull with the new shared
                // material in place.
                rendererMaterial = null;
                elementMeshRenderer.sharedMaterial = material;
            }
        }

        public void SetCombatCenter(Vector3 combatCenter)
        {
            // Does nothing when RendererMaterial or its Material is null.
            RendererMaterial?.Material?.SetVector(centerMaskId, combatCenter);
        }
    }
}
