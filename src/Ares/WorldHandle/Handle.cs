using System;

namespace LansaLix.Ares.WorldHandle
{
    /// <summary>
    /// Names one T held by the world state (an inventory slot, a status effect...). The default
    /// value names none.
    /// </summary>
    public readonly struct Handle<T> : IEquatable<Handle<T>>
    {
        public static readonly Handle<T> Invalid = default;

        public readonly int id;

        public Handle(int setId)
        {
            id = setId;
        }

        public bool IsValid => id != 0;

        public bool Equals(Handle<T> other) => id == other.id;
        public override bool Equals(object obj) => obj is Handle<T> other && Equals(other);
        public override int GetHashCode() => id;

        public static bool operator ==(Handle<T> a, Handle<T> b) => a.id == b.id;
        public static bool operator !=(Handle<T> a, Handle<T> b) => a.id != b.id;
    }

    /// <summary>
    /// What an inventory handle names: one slot's state in a unit's inventory.
    /// </summary>
    public sealed class Inventory
    {
    }

    /// <summary>
    /// What a status-effect handle names: one status effect on a unit.
    /// </summary>
    public sealed class StatusEffect
    {
    }
}
