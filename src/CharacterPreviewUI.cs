using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A player's character drawn in the UI from their appearance; the character's model and
    /// effects are the visual effects system's.
    /// </summary>
    public sealed class CharacterPreviewUI : MonoBehaviour
    {
        public IPlayerAppearance PlayerAppearance { get; private set; }

        public void Initialize(ClientAssetDB clientAssetDb, EventDB eventDb, ResourceRegistrySystem.State.IReadonly resourcesRo, AssetLibrary assetLibrary)
        {
        }

        /// <summary>
        /// True once an appearance is set.
        /// </summary>
        public bool IsInitialized()
        {
            return PlayerAppearance != null;
        }

        public void Clear()
        {
            PlayerAppearance = null;
        }

        public void Set(IPlayerAppearance playerAppearance, VisualEffectsSystem.State.IFxRequest vfxState, WorldState.IReadonly worldStateRo)
        {
            PlayerAppearance = playerAppearance;
        }

        public void UpdateUI(VisualEffectsSystem.State.IFxRequest vfxState, WorldState.IReadonly worldStateRo)
        {
        }

        public void SetVisible(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }
    }
}
