// Stand-in for UnityEngine (the engine is not rebuilt): the inspector attribute base.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract partial class PropertyAttribute : Attribute
    {
    }
}
