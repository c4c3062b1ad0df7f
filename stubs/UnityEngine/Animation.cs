// Stand-in for UnityEngine's animation parts (the engine is not rebuilt): clips are named assets of a length; an animator keeps its parameters; a curve is evaluated from its keys by Hermite interpolation, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public partial class Animator : Behaviour
    {
        public static int StringToHash(string name) => name.GetHashCode();
    }

    [Serializable]
    public partial struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// Before the first key and after the last the curve holds the end value.
    /// </summary>
    [Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1];
                Keyframe b = keys[i];
                if (time <= b.time)
                {
                    float dt = b.time - a.time;
                    float t = (time - a.time) / dt;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}

namespace UnityEngine.Animations
{
    /// <summary>
    /// The animator controller's parameters, as set.
    /// </summary>
    public partial struct AnimatorControllerPlayable
    {
        private Dictionary<int, bool> bools;

        public void SetBool(int id, bool value)
        {
            bools ??= new Dictionary<int, bool>();
            bools[id] = value;
        }

        public bool GetBool(int id) => bools != null && bools.TryGetValue(id, out bool value) && value;
    }

    public partial struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    public partial interface IConstraint
    {
        bool constraintActive { get; set; }
        int sourceCount { get; }
        int AddSource(ConstraintSource source);
        void SetSource(int index, ConstraintSource source);
    }

    /// <summary>
    /// Keeps its sources; nothing is turned to face them.
    /// </summary>
    public sealed partial class LookAtConstraint : Behaviour, IConstraint
    {
        private readonly List<ConstraintSource> sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }
        public Vector3 rotationOffset { get; set; }
        public int sourceCount => sources.Count;

        public int AddSource(ConstraintSource source)
        {
            sources.Add(source);
            return sources.Count - 1;
        }

        public void SetSource(int index, ConstraintSource source) => sources[index] = source;
    }
}
