// Stand-in for JetBrains.Annotations: the marker for members used from outside the code base.
using System;

namespace JetBrains.Annotations
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed partial class PublicAPIAttribute : Attribute
    {
    }
}
