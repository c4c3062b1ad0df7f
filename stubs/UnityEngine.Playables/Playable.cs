// Stand-in for Unity's Playables API (the engine is not rebuilt): a playable is a node of a graph with weighted inputs, a local time and duration, and an optional script behaviour; the timeline stand-in connects and evaluates them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public sealed partial class PlayableHandle
    {
        internal readonly List<PlayableHandle> inputs = new List<PlayableHandle>();
        internal readonly List<float> weights = new List<float>();
        internal PlayableBehaviour behaviour;
        internal PlayableGraph graph;
        internal double time;
        internal double previousTime;
        internal double duration = double.MaxValue;
        internal double speed = 1.0;
    }

    public partial struct Playable : IPlayable
    {
        internal readonly PlayableHandle handle;

        internal Playable(PlayableHandle handle)
        {
            this.handle = handle;
        }

        public static Playable Null => default;

        public PlayableHandle GetHandle() => handle;
    }

    public partial struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        private readonly PlayableHandle handle;

        private ScriptPlayable(PlayableHandle handle)
        {
            this.handle = handle;
        }

        public PlayableHandle GetHandle() => handle;

        public T GetBehaviour() => handle.behaviour as T;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Create(graph, new T(), inputCount, false);

        /// <summary>
        /// The behaviour is a copy of the template, as Unity makes one.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0) => Create(graph, template, inputCount, true);

        private static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount, bool copy)
        {
            var behaviour = (PlayableBehaviour)(object)template;
            var handle = new PlayableHandle { graph = graph, behaviour = copy ? behaviour.Copy() : behaviour };
            handle.SetInputCount(inputCount);
            graph.Add(handle);
            var playable = new ScriptPlayable<T>(handle);
            handle.behaviour.OnPlayableCreate(playable);
            return playable;
        }

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.handle);

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (!(playable.handle?.behaviour is T))
            {
                throw new InvalidCastException($"The playable does not hold a {typeof(T).Name}.");
            }
            return new ScriptPlayable<T>(playable.handle);
        }
    }

    public sealed partial class PlayableHandle
    {
        /// <summary>
        /// This only grows the lists, adding empty inputs with weight 0, and a smaller count leaves
        /// them as they are. Unity's SetInputCount also removes inputs beyond the count.
        /// </summary>
        internal void SetInputCount(int count)
        {
            while (inputs.Count < count)
            {
                inputs.Add(null);
                weights.Add(0f);
            }
        }
    }

    public static partial class PlayableExtensions
    {
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().inputs.Count;
        public static Playable GetInput<U>(this U playable, int inputIndex) where U : struct, IPlayable => new Playable(playable.GetHandle().inputs[inputIndex]);
        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable => playable.GetHandle().weights[inputIndex];
        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable => playable.GetHandle().weights[inputIndex] = weight;
        public static double GetTime<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().time;
        public static double GetPreviousTime<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().previousTime;
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().duration;
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable => playable.GetHandle().duration = value;
        public static double GetSpeed<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().speed;
        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable => playable.GetHandle().speed = value;

        /// <summary>
        /// The time before this one becomes the previous time.
        /// </summary>
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            PlayableHandle handle = playable.GetHandle();
            handle.previousTime = handle.time;
            handle.time = value;
        }

        /// <summary>
        /// The source's output index is ignored and nothing is recorded on the source, so it has no
        /// outputs. Unity connects the given output port of the source to this input.
        /// </summary>
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight) where U : struct, IPlayable where V : struct, IPlayable
        {
            PlayableHandle handle = playable.GetHandle();
            handle.SetInputCount(inputIndex + 1);
            handle.inputs[inputIndex] = sourcePlayable.GetHandle();
            handle.weights[inputIndex] = weight;
        }
    }

    public partial interface IPlayableBehaviour
    {
    }

    public abstract partial class PlayableBehaviour : IPlayableBehaviour
    {
        internal PlayableBehaviour Copy() => (PlayableBehaviour)MemberwiseClone();

        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    /// <summary>
    /// What a behaviour is told about the frame: its playable's weight, the time step, and the
    /// output it plays into.
    /// </summary>
    public partial struct FrameData
    {
        public float weight { get; internal set; }
        public float deltaTime { get; internal set; }
        public PlayableOutput output { get; internal set; }
    }

    public partial struct PlayableOutput
    {
        /// <summary>
        /// The user data lives in this struct, so a value set on one copy is not seen by other
        /// copies. In Unity a PlayableOutput is a handle, and its copies share one output.
        /// </summary>
        private object userData;

        public object GetUserData() => userData;

        public void SetUserData(object value) => userData = value;
    }

    /// <summary>
    /// The playables created in a graph, and the table its exposed references resolve from.
    /// </summary>
    public sealed partial class PlayableGraph
    {
        internal readonly List<PlayableHandle> playables = new List<PlayableHandle>();
        /// <summary>
        /// Only handles that a caller adds here count as roots, whatever is connected. Unity counts
        /// every playable in the graph that has no connected output.
        /// </summary>
        internal readonly List<PlayableHandle> roots = new List<PlayableHandle>();
        private IExposedPropertyTable resolver;

        /// <summary>
        /// The argument here is the resolver. Unity's Create takes a graph name instead, and the
        /// resolver is set through SetResolver.
        /// </summary>
        public static PlayableGraph Create(IExposedPropertyTable resolver = null) => new PlayableGraph { resolver = resolver };

        public IExposedPropertyTable GetResolver() => resolver;

        internal void Add(PlayableHandle handle) => playables.Add(handle);

        /// <summary>
        /// The playables nothing plays into: a timeline's is the one whose speed its director
        /// plays at.
        /// </summary>
        public int GetRootPlayableCount() => roots.Count;

        public Playable GetRootPlayable(int index) => new Playable(roots[index]);

        /// <summary>
        /// Each behaviour is told it is destroyed, but the roots list is not cleared. In Unity, a
        /// destroyed graph and all its playables become invalid.
        /// </summary>
        public void Destroy()
        {
            foreach (PlayableHandle handle in playables)
            {
                handle.behaviour?.OnPlayableDestroy(new Playable(handle));
            }
            playables.Clear();
        }
    }

    public partial interface IPlayableAsset
    {
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract partial class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration => 0;
    }

    public partial interface INotification
    {
    }

    /// <summary>
    /// A component told of the notification markers its timeline passes.
    /// </summary>
    public partial interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    public partial interface IPropertyCollector
    {
        void AddFromName(Component component, string propertyName);
    }
}

namespace UnityEngine
{
    public partial struct PropertyName : IEquatable<PropertyName>
    {
        private readonly string name;

        public PropertyName(string name)
        {
            this.name = name;
        }

        public bool Equals(PropertyName other) => name == other.name;
        public override bool Equals(object obj) => obj is PropertyName other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public static implicit operator PropertyName(string name) => new PropertyName(name);
    }

    public partial interface IExposedPropertyTable
    {
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    /// <summary>
    /// A reference to a scene object, looked up by name in the playing director's table; the
    /// default value stands when the table has no entry.
    /// </summary>
    [Serializable]
    public partial struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                Object value = resolver.GetReferenceValue(exposedName, out bool idValid);
                if (idValid)
                {
                    return value as T;
                }
            }
            return defaultValue as T;
        }
    }
}
