// Stand-in for the simulation engine's AI action intent database (not rebuilt here): the action-graph
// nodes only hand it on.
namespace LansaLix.Ares
{
    public sealed partial class AIActionIntentDB
    {
    }
}
