// Stand-in for Unity's Timeline package (not served by a registry): a timeline holds tracks; a track holds clips (each a playable asset with a start and a duration) and markers, and makes the mixer its clips play into; the director stand-in plays them.
using System;
using System.Collections.Generic;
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
        public double time { get; set; }
        public TrackAsset parent { get; private set; }

        public virtual void Initialize(TrackAsset parent)
        {
            this.parent = parent;
        }
    }

    public sealed partial class TimelineClip
    {
        public PlayableAsset asset { get; set; }
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
    }

    public abstract partial class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> clips = new List<TimelineClip>();
        private readonly List<IMarker> markers = new List<IMarker>();

        public IEnumerable<TimelineClip> GetClips() => clips;

        public IEnumerable<IMarker> GetMarkers() => markers;

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (TimelineClip clip in clips)
                {
                    end = Math.Max(end, clip.end);
                }
                return end;
            }
        }

        public TimelineClip CreateClip<T>() where T : PlayableAsset, new()
        {
            var clip = new TimelineClip { asset = new T(), duration = 5 };
            clips.Add(clip);
            return clip;
        }

        public T CreateMarker<T>(double time) where T : ScriptableObject, IMarker, new()
        {
            var marker = new T { time = time };
            marker.Initialize(this);
            markers.Add(marker);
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
        private readonly List<TrackAsset> tracks = new List<TrackAsset>();

        public IEnumerable<TrackAsset> GetOutputTracks() => tracks;

        public T CreateTrack<T>() where T : TrackAsset, new()
        {
            var track = new T();
            tracks.Add(track);
            return track;
        }

        public override double duration
        {
            get
            {
                double end = 0;
                foreach (TrackAsset track in tracks)
                {
                    end = Math.Max(end, track.duration);
                }
                return end;
            }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }
}
