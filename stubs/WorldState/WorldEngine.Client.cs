// Stand-in for the simulation engine (not rebuilt): the client only passes its read-only view on.
namespace LansaLix.Ares
{
    public sealed partial class WorldEngine : WorldEngine.IReadonly
    {
        public partial interface IReadonly
        {
        }
    }
}
