/*
 * Base component for single effect pieces. It tracks initialised and spawned flags and offers
 * virtual hooks for camera binding, visibility, placement and per-frame updates. Spawn runs only
 * once per spawn and applies the requested visibility by toggling the GameObject, while Despawn
 * only clears the spawned flag and leaves visibility to subclasses. Init stores the optional
 * parent controller and deinit clears it.
 */
using Cinemachine;
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("")]
    public class FxElement : MonoBehaviour, IFxElement, IHasUnityObjectNullCheck
    {
        public enum MaterialPropertyType
        {
            Float = 0,
            Color = 1,
        };
        
        public bool IsFxInitialized { get; set; }

        public bool IsSpawned { get; set; }
        
        /// <summary>
        /// The this != null test uses Unity's overloaded equality, so a destroyed element reports
        /// not visible instead of throwing when gameObject is read.
        /// </summary>
        public bool IsVisible => this != null && gameObject.activeSelf;

        public virtual void BindCamera(CinemachineVirtualCamera camera, CinemachineBrain worldCameraBrain = null)
        {
        }

        public virtual void UnbindCamera()
        {
        }

        public virtual void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }

        public virtual void Spawn(bool isVisible = true)
        {
            // A repeat Spawn while already spawned leaves visibility unchanged.
            if (!IsSpawned)
            {
                IsSpawned = true;
                
                SetVisible(isVisible);
            }
        }

        public virtual void Despawn()
        {
            if (IsSpawned)
            {
                IsSpawned = false;
            }
        }

        public virtual void SetFxPosition(Vector3 position)
        {
            transform.position = position;
        }
        
        public virtual void SetFxRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        public virtual void VfxSystemInitController(FxController parent = null)
        {
            // The parent is optional and may stay null, as the line renderers created by the
            // weaver's pool are initialised without one.
            parentController = parent;
            IsFxInitialized = true;
        }

        public virtual void VfxSystemDeinitController()
        {
            parentController = null;
            IsFxInitialized = false;
        }

        public virtual void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime)
        {
        }

        protected FxController parentController;
    }
}
