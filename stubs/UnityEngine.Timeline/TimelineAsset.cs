// Stand-in for Unity's Timeline package (not served by a registry): a timeline holds tracks; a track holds clips (each a playable asset with a start and a duration) and markers, and makes the mixer its clips play into; the director stand-in plays them. Tracks, clips and markers are serialized fields, as in Unity, so a timeline ships as data.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1,
        Extrapolation = 2,
        ClipIn = 4,
        SpeedMultiplier = 8,
        Blending = 16,
    }

    public partial interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;

        public TrackBindingTypeAttribute(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;

        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TrackColorAttribute : Attribute
    {
        /// <summary>
        /// The three colour components are dropped in this stub, whereas Unity's attribute keeps
        /// them as its color.
        /// </summary>
        public TrackColorAttribute(float r, float g, float b)
        {
        }
    }

    public partial interface IMarker
    {
        double time { get; set; }
        TrackAsset parent { get; }
        void Initialize(TrackAsset parent);
    }

    public abstract partial class Marker : ScriptableObject, IMarker
    {
        [SerializeField] private double m_Time;

        public double time
        {
            get => m_Time;
            set => m_Time = value;
        }

        public TrackAsset parent { get; private set; }

        public virtual void Initialize(TrackAsset parent)
        {
            this.parent = parent;
        }
    }

    [Serializable]
    public sealed partial class TimelineClip
    {
        [SerializeField] private PlayableAsset m_Asset;
        [SerializeField] private double m_Start;
        [SerializeField] private double m_Duration;

        public PlayableAsset asset
        {
            get => m_Asset;
            set => m_Asset = value;
        }

        public double start
        {
            get => m_Start;
            set => m_Start = value;
        }

        public double duration
        {
            get => m_Duration;
            set => m_Duration = value;
        }

        public double end => start + duration;
    }

    public abstract partial class TrackAsset : PlayableAsset
    {
        [SerializeField] private List<TimelineClip> m_Clips = new List<TimelineClip>();
        [SerializeField] private List<ScriptableObject> m_Markers = new List<ScriptableObject>();

        public IEnumerable<TimelineClip> GetClips() => m_Clips;

        public IEnumerable<IMarker> GetMarkers() => m_Markers.Cast<IMarker>();

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (TimelineClip clip in m_Clips)
                {
                    end = Math.Max(end, clip.end);
                }
                return end;
            }
        }

        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            var clip = new TimelineClip { asset = new T(), duration = 5 };
            m_Clips.Add(clip);
            return clip;
        }

        public T CreateMarker<T>(double time) where T : ScriptableObject, IMarker, new()
        {
            var marker = new T { time = time };
            marker.Initialize(this);
            m_Markers.Add(marker);
            return marker;
        }

        /// <summary>
        /// A track makes no mixer of its own unless it overrides this.
        /// </summary>
        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<MixerBehaviour>.Create(graph, inputCount);
        }

        public virtual void GatherProperties(PlayableDirector director, IPropertyCollector driver)
        {
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;

        private sealed class MixerBehaviour : PlayableBehaviour
        {
        }
    }

    public partial class AnimationTrack : TrackAsset
    {
    }

    public partial class TimelineAsset : PlayableAsset
    {
        [SerializeField] private List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public IEnumerable<TrackAsset> GetOutputTracks() => m_Tracks;

        public T CreateTrack<T>() where T : TrackAsset, new()
        {
            var track = new T();
            m_Tracks.Add(track);
            return track;
        }

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (TrackAsset track in m_Tracks)
                {
                    end = Math.Max(end, track.duration);
                }
                return end;
            }
        }

        /// <summary>
        /// Gives Playable.Null, so no graph is built from this timeline's tracks in this stub,
        /// whereas Unity's TimelineAsset builds a playable that plays all its tracks.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }
}
