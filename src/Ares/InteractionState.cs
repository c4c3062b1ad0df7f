using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// A state of an interactable, authored as an asset; its handle is its name's CRC.
    /// </summary>
    public partial class InteractionState : ScriptableObject
    {
        public uint GetHandle() => CoreCRC.GenerateCRC(name);
    }
}
