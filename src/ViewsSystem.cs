using LansaLix.EcsEventSystem;

namespace LansaLix
{
    /// <summary>
    /// The world's views: what the effects it drives are handed each frame.
    /// </summary>
    public static partial class ViewsSystem
    {
        public sealed partial class Components
        {
            public EventSystemState events;
        }
    }
}
