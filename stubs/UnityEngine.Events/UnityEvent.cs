// Stand-in for UnityEngine.Events (the engine is not rebuilt): an event calls its listeners (set up with the scene) in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public partial class UnityEvent<T0>
    {
        [System.NonSerialized] private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
