using System;
using LansaLix.Ares;

namespace LansaLix
{
    /// <summary>
    /// Names a player's appearance.
    /// </summary>
    public readonly struct PlayerAppearanceId : IVerifyHash, IEquatable<PlayerAppearanceId>
    {
        public readonly int id;

        public PlayerAppearanceId(int setId)
        {
            id = setId;
        }

        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(id);
            return hash.hash;
        }

        public bool Equals(PlayerAppearanceId other) => id == other.id;
        public override bool Equals(object obj) => obj is PlayerAppearanceId other && Equals(other);
        public override int GetHashCode() => id;

        public static bool operator ==(PlayerAppearanceId a, PlayerAppearanceId b) => a.id == b.id;
        public static bool operator !=(PlayerAppearanceId a, PlayerAppearanceId b) => a.id != b.id;
    }

    /// <summary>
    /// How a player looks, for drawing them in the UI.
    /// </summary>
    public interface IPlayerAppearance
    {
        PlayerAppearanceId Id { get; }
        EntityHandle PlayerEntHandle { get; }

        /// <summary>
        /// Whether the player's equipment is still in the world's inventory.
        /// </summary>
        bool IsInWorld(InventoryDB.IReadonly inventoryDbRo);
    }

    /// <summary>
    /// No appearance: no player, nothing in the world.
    /// </summary>
    public sealed class PlayerAppearanceNull : IPlayerAppearance
    {
        public static readonly PlayerAppearanceNull Null = new PlayerAppearanceNull();

        public PlayerAppearanceId Id => default;
        public EntityHandle PlayerEntHandle => EntityHandle.InvalidEntity;

        public bool IsInWorld(InventoryDB.IReadonly inventoryDbRo) => false;
    }
}
