/*
 * Draws a two-point line between an origin and a destination, each given either as a transform to
 * follow or as a fixed position. While the element is visible, each update rewrites the endpoints,
 * and a non-null transform wins over the stored position. Init switches the renderer to world
 * space and disables it, and despawn clears all four targets and hides the line, so a pooled
 * instance starts clean on its next spawn.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxElement LineRenderer")]
    public class FxElementLineRenderer : FxElement
    {

        public LineRenderer LineRenderer => lineRenderer;
        public Transform TargetingTransformOrigin
        {
            set;
            get;
        }
        
        public Transform TargetingTransformDestination
        {
            set;
            get;
        }
        
        public Vector3 TargetingPositionOrigin
        {
            set;
            get;
        }
        
        public Vector3 TargetingPositionDestination
        {
            set;
            get;
        }

        /// <summary>
        /// Keeps the renderer's enabled flag in step with the GameObject's active state.
        /// </summary>
        public override void SetVisible(bool isVisible)
        {
            if (lineRenderer != null)
            {
                this.lineRenderer.enabled = isVisible;
            }
            base.SetVisible(isVisible);
        }
        
        public void UnbindTargetingParams()
        {
            TargetingTransformOrigin = null;
            TargetingTransformDestination = null;

            // Zero positions are what the update falls back to when no transform is set.
            TargetingPositionOrigin = new Vector3(0,0,0);
            TargetingPositionDestination = new Vector3(0,0,0);
        }
    

        public override void Spawn(bool isVisible = true)
        {
            base.Spawn(isVisible);
        }

        public override void Despawn()
        {
            UnbindTargetingParams();
            // The line is hidden here because the base despawn leaves visibility alone.
            SetVisible(false);
            base.Despawn();
        }
     
        public override void VfxSystemInitController(FxController parent = null)
        {
            if (lineRenderer != null)
            {
                // World space is needed because the endpoints written in the update are world
                // positions read from transforms.
                lineRenderer.useWorldSpace = true;
                lineRenderer.enabled = false;
            }
            
            base.VfxSystemInitController(parent);
        }
        
        public override void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
            if(IsVisible && lineRenderer != null){
                // Only the first two positions are written, one for each end.
                lineRenderer.SetPosition(0, TargetingTransformOrigin != null ? TargetingTransformOrigin.position: TargetingPositionOrigin);
                lineRenderer.SetPosition(1, TargetingTransformDestination != null ? TargetingTransformDestination.position: TargetingPositionDestination);
            }
        }
  
        [Tooltip(""), SerializeField] private LineRenderer lineRenderer;
    }
}
