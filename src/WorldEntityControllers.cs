/*
 * Partial MonoBehaviours that tie a world entity's handle to its scene object and find its
 * visual-state controller among its children, inactive ones included. The interactable also keeps
 * a visual override state, where 0 stands for cleared, and finds the extension for its kind on its
 * own object. The portal extension exposes its icon transform.
 */
using LansaLix.Ares;
using UnityEngine;

namespace LansaLix
{
    public partial class WorldTotemController : MonoBehaviour
    {
        public EntityHandle EntityHandle { get; set; }

        /// <summary>
        /// Looked up again on every read, so it returns null if no such child exists.
        /// </summary>
        public WorldTotemFxStateController TotemFxStateController => GetComponentInChildren<WorldTotemFxStateController>(true);
    }

    /// <summary>
    /// An interactable of the world in the scene; a visual override state, when set, is shown in
    /// place of its interaction state.
    /// </summary>
    public partial class WorldInteractableController : MonoBehaviour
    {
        public EntityHandle EntityHandle { get; set; }
        public uint VisualOverrideState { get; private set; }

        /// <summary>
        /// Searches this object only, so an extension placed on a child is not found.
        /// </summary>
        public InteractableControllerExtension InteractableControllerExtension => GetComponent<InteractableControllerExtension>();

        public WorldInteractableFxStateController InteractableFxStateController => GetComponentInChildren<WorldInteractableFxStateController>(true);

        /// <summary>
        /// The handle is stored as given; passing 0 clears the override, the same as
        /// ClearVisualOverrideState.
        /// </summary>
        public void SetVisualOverrideState(uint interactionStateHandle) => VisualOverrideState = interactionStateHandle;

        public void ClearVisualOverrideState() => VisualOverrideState = 0;
    }

    /// <summary>
    /// What a kind of interactable adds to its controller.
    /// </summary>
    public partial class InteractableControllerExtension : MonoBehaviour
    {
    }

    public partial class InteractableControllerExtensionPortal : InteractableControllerExtension
    {
        [SerializeField] private Transform visualsPortalIcon;

        public Transform VisualsPortalIcon => visualsPortalIcon;
    }

    public partial class WorldPickupController : MonoBehaviour
    {
        public EntityHandle EntityHandle { get; set; }

        /// <summary>
        /// Uses the base controller type, so a derived controller on a child also matches.
        /// </summary>
        public WorldEntityFxStateController PickupFxStateController => GetComponentInChildren<WorldEntityFxStateController>(true);
    }

    public partial class WorldLootController : MonoBehaviour
    {
        public EntityHandle EntityHandle { get; set; }

        public WorldEntityFxStateController LootFxStateController => GetComponentInChildren<WorldEntityFxStateController>(true);
    }
}
