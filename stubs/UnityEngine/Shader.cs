// Stand-in for UnityEngine.Shader (the engine is not rebuilt): a property name's id, the same for the same name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count + 1;
                    ids.Add(name, id);
                }
                return id;
            }
        }
    }
}
