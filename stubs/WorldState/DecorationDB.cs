// Stand-in for the simulation's DecorationDB (not rebuilt here): the decorations placed in the world,
// in the order they were placed.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    /// <summary>
    /// Stand-in for the simulation's result of a decoration query.
    /// </summary>
    public sealed class DecorationDBResultCollection : List<EntityHandle>
    {
    }

    public sealed partial class DecorationDB : DecorationDB.IReadonly
    {
        private readonly DecorationDBResultCollection decorations = new DecorationDBResultCollection();

        public void AddDecoration(EntityHandle decoration) => decorations.Add(decoration);

        public DecorationDBResultCollection GetDecorations() => decorations;

        public partial interface IReadonly
        {
            DecorationDBResultCollection GetDecorations();
        }
    }
}
