using System.Collections.Generic;
using LansaLix.SharedDataLoader;

namespace LansaLix.Ares
{
    /// <summary>
    /// The hash of one save component as last saved. Invalid when it could not be made; Cleared
    /// when the component must be saved next time whatever its hash.
    /// </summary>
    public sealed class PlayerSaveHash : PlayerSaveHash.IReadonly
    {
        public enum Status
        {
            Invalid,
            Valid,
            Cleared,
        }

        public interface IReadonly
        {
            SaveComponent SaveComponent { get; }
            Status StatusType { get; }
            int Hash { get; }
        }

        public SaveComponent SaveComponent { get; }
        public Status StatusType { get; set; }
        public int Hash { get; set; }

        public PlayerSaveHash(SaveComponent saveComponent, Status status, int hash)
        {
            SaveComponent = saveComponent;
            StatusType = status;
            Hash = hash;
        }

        public override string ToString() => $"{SaveComponent} {StatusType} {Hash}";
    }

    /// <summary>
    /// The hashes of a player's save components as last saved, one per component in the order of
    /// SaveComponent, for the unit entity of the player.
    /// </summary>
    public sealed class PlayerSaveHashes
    {
        public EntityHandle UnitEntHandle { get; }
        private readonly List<PlayerSaveHash> saveHashes = new List<PlayerSaveHash>();

        private PlayerSaveHashes(EntityHandle unitEntHandle)
        {
            UnitEntHandle = unitEntHandle;
        }

        /// <summary>
        /// Hashes with nothing saved yet: every component Invalid.
        /// </summary>
        public static PlayerSaveHashes CreateEmpty(EntityHandle unitEntHandle)
        {
            var hashes = new PlayerSaveHashes(unitEntHandle);
            for (int bit = 1; bit <= (int)SaveComponentHelper.saveComponentsAll; bit <<= 1)
                hashes.saveHashes.Add(new PlayerSaveHash((SaveComponent)bit, PlayerSaveHash.Status.Invalid, 0));
            return hashes;
        }

        /// <summary>
        /// The hashes of the unit's components as they are in the world now.
        /// </summary>
        public static PlayerSaveHashes CreateAndInitialize(EntityHandle unitEntHandle, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary)
        {
            PlayerSaveHashes hashes = CreateEmpty(unitEntHandle);
            foreach (PlayerSaveHash saveHash in hashes.saveHashes)
            {
                if (CreatePlayerSaveDataHelper.TryGetSaveHash(unitEntHandle, saveHash.SaveComponent, worldStateRo, assetLibrary, out VerifyHash hash))
                {
                    saveHash.StatusType = PlayerSaveHash.Status.Valid;
                    saveHash.Hash = hash.hash;
                }
            }
            return hashes;
        }

        public EntityHandle GetPlayerEntHandle() => UnitEntHandle;

        public IReadOnlyList<PlayerSaveHash.IReadonly> GetSaveHashes() => saveHashes;

        /// <summary>
        /// Takes the hash as the component's saved one.
        /// </summary>
        public void SetSaveHash(PlayerSaveHash.IReadonly saveHash)
        {
            PlayerSaveHash stored = saveHashes.Find(hash => hash.SaveComponent == saveHash.SaveComponent);
            stored.StatusType = saveHash.StatusType;
            stored.Hash = saveHash.Hash;
        }

        public void ClearSaveHashes(SaveComponent saveComponents)
        {
            foreach (PlayerSaveHash saveHash in saveHashes)
            {
                if ((saveComponents & saveHash.SaveComponent) != 0)
                    saveHash.StatusType = PlayerSaveHash.Status.Cleared;
            }
        }
    }
}
