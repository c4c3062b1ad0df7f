// Stand-in for FMOD for Unity: a serialized reference to a sound event.
using System;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public string Path;
    }
}
