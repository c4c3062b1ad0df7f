namespace LansaLix.SharedDataLoader
{
    public interface INameable
    {
        string NameKey { get; }
    }

    public interface IDescribeable
    {
        string DescriptionKey { get; }
    }

    public interface IFlavorText
    {
    }

    public interface IRarity
    {
    }

    public interface IGuid
    {
    }

    public interface IAssetAddress
    {
    }

    public interface IAssetAddressIcon
    {
    }

    public interface IAssetAddressIconLarge
    {
    }

    public interface IAssetAddressIconStore
    {
    }

    public interface ILootable
    {
    }

    public interface ISellable
    {
    }

    public interface ICollidable
    {
    }

    public interface IPurchasable
    {
    }

    /// <summary>
    /// Data for something that can sit in an inventory.
    /// </summary>
    public interface IItemable
    {
        string DescriptionKey { get; }
        string AssetAddressIcon { get; }
        bool IsStackable { get; }
    }

    public static class ItemableHelper
    {
        /// <summary>
        /// The default stack size of an item kind, the same 99 that a stackable plain item
        /// starts with; an item that doesn't stack holds one.
        /// </summary>
        public const int DefaultMaxStackSize = 99;

        public static int GetMaxStackSizeDefault(this IItemable item)
        {
            return item.IsStackable ? DefaultMaxStackSize : 1;
        }
    }
}
