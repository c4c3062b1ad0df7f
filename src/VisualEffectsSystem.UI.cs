namespace LansaLix
{
    public partial class VisualEffectsSystem
    {
        public partial class State
        {
            /// <summary>
            /// What other systems may ask of the visual effects.
            /// </summary>
            public interface IFxRequest
            {
            }
        }
    }
}
