namespace LansaLix
{
    /// <summary>
    /// The NPC dialogues: which authored Ink asset a running story came from.
    /// </summary>
    public static partial class NpcDialogueSystem
    {
        public sealed partial class State
        {
            public partial interface IReadonly
            {
                bool TryGetInkAssetGuid(Ink.Runtime.Story inkStory, out string inkAssetGuid);
            }
        }
    }
}
