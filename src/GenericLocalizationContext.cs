using LansaLix.Ares;
using LansaLix.SharedDataLoader;

namespace LansaLix
{
    /// <summary>
    /// What a localized description reads its values from: whose view it is, for which preview,
    /// in which world state and data.
    /// </summary>
    public sealed class GenericLocalizationContext
    {
        public EntityHandle EntityHandle { get; }
        public DamagePreviewType DamagePreviewType { get; }
        public WorldState.IReadonly WorldStateRo { get; }
        public AssetLibrary AssetLibrary { get; }

        public GenericLocalizationContext(EntityHandle entityHandle, DamagePreviewType damagePreviewType, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            EntityHandle = entityHandle;
            DamagePreviewType = damagePreviewType;
            WorldStateRo = worldStateRo;
            AssetLibrary = assetLibrary;
        }
    }

    /// <summary>
    /// What an equipment's card description reads its values from.
    /// </summary>
    public sealed class EquipmentDataLocalizationContext
    {
    }

    /// <summary>
    /// What an ability's card description reads its values from.
    /// </summary>
    public sealed class AbilityDataLocalizationContext
    {
    }
}
