using System;

namespace LansaLix.Ares
{
    /// <summary>
    /// How an ability or action picks its targets.
    /// </summary>
    [Serializable]
    public sealed class TargetInfo : TargetInfo.IReadonly
    {
        public interface IReadonly
        {
        }
    }
}
