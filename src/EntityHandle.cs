using System;

namespace LansaLix
{
    /// <summary>
    /// Names an entity of the world state. The default value names none.
    /// </summary>
    [Serializable]
    public readonly struct EntityHandle : IEquatable<EntityHandle>
    {
        public static readonly EntityHandle InvalidEntity = default;

        public readonly int id;

        public EntityHandle(int setId)
        {
            id = setId;
        }

        public bool IsValid => id != 0;
        public bool IsInvalid => id == 0;

        public bool Equals(EntityHandle other) => id == other.id;
        public override bool Equals(object obj) => obj is EntityHandle other && Equals(other);
        public override int GetHashCode() => id;
        public override string ToString() => id.ToString();

        public static bool operator ==(EntityHandle a, EntityHandle b) => a.id == b.id;
        public static bool operator !=(EntityHandle a, EntityHandle b) => a.id != b.id;
    }
}
