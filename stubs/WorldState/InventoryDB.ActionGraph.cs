// Stand-in for the simulation engine's equipment database and paperdoll slots (not rebuilt here):
// the reads of the action-graph nodes.

namespace LansaLix.Ares
{
    public sealed partial class EquipmentDB : EquipmentDB.IReadonly
    {
        public bool TryGetEquipmentStateRo(EntityHandle item, out EquipmentState.IReadonly equipmentState)
        {
            equipmentState = null;
            return false;
        }

        public partial interface IReadonly
        {
            bool TryGetEquipmentStateRo(EntityHandle item, out EquipmentState.IReadonly equipmentState);
        }
    }

    public sealed partial class EquipmentState
    {
        public partial interface IReadonly
        {
            string GetItemDataId();
        }
    }

    public enum PaperdollLocationType
    {
        None = 0,
    }

    /// <summary>
    /// The engine's paperdoll slot table is not here, so no paperdoll slot is known as an
    /// accessory slot.
    /// </summary>
    public static partial class PaperdollLocationTypeHelper
    {
        public static PaperdollLocationType LocationIndexToPaperdollType(int index) => PaperdollLocationType.None;

        public static bool IsAccessorySlot(PaperdollLocationType type) => false;
    }
}
