/*
 * Byte-backed enums whose values fit one byte; EntityType's zero is None, while
 * PlayerRecordVariableDataType's zero is Bool.
 */
namespace LansaLix.Ares
{
    public enum EntityType : byte
    {
        None,
        Unit,
        Interactable,
        HealthPod,
        Totem,
        Pickup,
        Obstacle,
        Loot,
        Currency,
        Cosmetic,
        Equipment,
        PlainItem,
        QuestRewardLootPack,
        PlayerRecordLootPack,
    }

    public enum PlayerRecordVariableDataType : byte
    {
        Bool,
        Byte,
        Integer,
        DateTime,
    }
}
