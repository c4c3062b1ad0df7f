/*
 * The bounds are kept as serialized FixWrapper fields so Unity can store them, and they are turned
 * back into Fix on every read. IReadonly exposes only the two getters.
 */
using System;
using FixedPointy;
using LansaLix.Ares;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A span between a minimum and a maximum fixed-point value.
    /// </summary>
    [Serializable]
    public sealed class Range : Range.IReadonly
    {
        [SerializeField] private FixWrapper min;
        [SerializeField] private FixWrapper max;

        public Range(Fix setMin, Fix setMax)
        {
            min = new FixWrapper(setMin);
            max = new FixWrapper(setMax);
        }

        public Fix GetMinRange() => min.ToFix();
        public Fix GetMaxRange() => max.ToFix();

        public interface IReadonly
        {
            Fix GetMinRange();
            Fix GetMaxRange();
        }
    }
}
