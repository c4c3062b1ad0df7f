namespace LansaLix.Ares.WorldHandle
{
    /// <summary>
    /// Names a world-state object of the kind T. The default value names none.
    /// </summary>
    public readonly struct Handle<T>
    {
        public static readonly Handle<T> Invalid = default;

        public readonly int id;

        public bool IsValid => id != 0;
    }

    /// <summary>
    /// The kind of handle that names a status effect on a unit.
    /// </summary>
    public sealed class StatusEffect
    {
    }

    /// <summary>
    /// The kind of handle that names an item's place in an inventory.
    /// </summary>
    public sealed class Inventory
    {
    }
}
