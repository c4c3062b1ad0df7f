/*
 * Per-clip particle emission rates over distance and over time; it carries data only and overrides
 * no callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace LansaLix.Playables
{
    [Serializable]
    public class ParticleSystemControlPlayable : PlayableBehaviour
    {
        public float rateOverDistance;
        public float rateOverTime = 10;
    }
}
