// Stand-in for UnityEngine.Playables.PlayableDirector (the engine is not rebuilt): plays a timeline asset. Play builds the graph (a mixer per output track with its clips as inputs, the track's binding as the output's data); each frame of play advances the time (at the speed of the graph's root playable) and evaluates the graph: a clip has weight 1 from its start to its end and 0 outside, its local time is the director's time less its start; the components on its object that receive notifications are told of the notification markers passed; at the end of the timeline the director stops (no looping), raising stopped.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public sealed partial class PlayableDirector : MonoBehaviour, IExposedPropertyTable
    {
        private readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();
        private readonly Dictionary<PropertyName, Object> references = new Dictionary<PropertyName, Object>();
        private readonly List<(ScriptPlayableOutput output, TrackAsset track)> outputs = new List<(ScriptPlayableOutput, TrackAsset)>();

        public PlayableAsset playableAsset;

        public double time { get; set; }

        public PlayState state { get; private set; } = PlayState.Paused;

        public PlayableGraph playableGraph { get; private set; }

        /// <summary>
        /// Any asset that is not a TimelineAsset reads as 0 here. Unity's director reports the
        /// duration of whatever playable asset it holds.
        /// </summary>
        public double duration => playableAsset is TimelineAsset timeline ? timeline.duration : 0;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> stopped;

        public void SetGenericBinding(Object key, Object value) => bindings[key] = value;

        public Object GetGenericBinding(Object key) => bindings.TryGetValue(key, out Object value) ? value : null;

        public void ClearGenericBinding(Object key) => bindings.Remove(key);

        public void SetReferenceValue(PropertyName id, Object value) => references[id] = value;

        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            idValid = references.TryGetValue(id, out Object value);
            return value;
        }

        public void RebuildGraph()
        {
            DestroyGraph();
            BuildGraph();
        }

        public void Play()
        {
            if (playableGraph == null)
            {
                BuildGraph();
            }
            if (state == PlayState.Playing)
            {
                return;
            }
            state = PlayState.Playing;
            // Only the track mixers get OnGraphStart and OnBehaviourPlay, and clip playables never
            // get OnBehaviourPlay or OnBehaviourPause. In Timeline, a clip's behaviour is told
            // when it starts and stops playing.
            foreach ((ScriptPlayableOutput output, TrackAsset _) in outputs)
            {
                output.mixer.handle.behaviour?.OnGraphStart(output.mixer);
                output.mixer.handle.behaviour?.OnBehaviourPlay(output.mixer, new FrameData { weight = 1f, output = output.playableOutput });
            }
            played?.Invoke(this);
        }

        /// <summary>
        /// Only the state changes, so no behaviour gets OnBehaviourPause and the graph is kept. In
        /// Unity, pausing a director pauses its graph, and the playing behaviours are told through
        /// OnBehaviourPause.
        /// </summary>
        public void Pause()
        {
            state = PlayState.Paused;
        }

        public void Stop()
        {
            if (playableGraph == null)
            {
                return;
            }
            bool wasPlaying = state == PlayState.Playing;
            state = PlayState.Paused;
            foreach ((ScriptPlayableOutput output, TrackAsset _) in outputs)
            {
                output.mixer.handle.behaviour?.OnBehaviourPause(output.mixer, new FrameData { output = output.playableOutput });
                output.mixer.handle.behaviour?.OnGraphStop(output.mixer);
            }
            DestroyGraph();
            time = 0;
            if (wasPlaying)
            {
                stopped?.Invoke(this);
            }
        }

        /// <summary>
        /// Evaluates the graph at the current time without advancing it.
        /// </summary>
        public void Evaluate()
        {
            if (playableGraph == null)
            {
                BuildGraph();
            }
            Evaluate(0f);
        }

        private void Update()
        {
            if (state != PlayState.Playing)
            {
                return;
            }
            double previousTime = time;
            time = Math.Min(time + Time.deltaTime * playableGraph.GetRootPlayable(0).GetSpeed(), duration);
            Evaluate(Time.deltaTime);
            NotifyMarkersPassed(previousTime);
            if (time >= duration)
            {
                Stop();
            }
        }

        private void Evaluate(float deltaTime)
        {
            foreach ((ScriptPlayableOutput output, TrackAsset track) in outputs)
            {
                PlayableHandle mixer = output.mixer.handle;
                int index = 0;
                foreach (TimelineClip clip in track.GetClips())
                {
                    var input = new Playable(mixer.inputs[index]);
                    bool active = time >= clip.start && time <= clip.end;
                    output.mixer.SetInputWeight(index, active ? 1f : 0f);
                    input.SetTime(Math.Max(0, Math.Min(time - clip.start, clip.duration)));
                    index++;
                }
                var info = new FrameData { weight = 1f, deltaTime = deltaTime, output = output.playableOutput };
                mixer.behaviour?.PrepareFrame(output.mixer, info);
                object playerData = output.playableOutput.GetUserData();
                for (int i = 0; i < mixer.inputs.Count; i++)
                {
                    float weight = mixer.weights[i];
                    if (weight > 0f)
                    {
                        mixer.inputs[i].behaviour?.ProcessFrame(new Playable(mixer.inputs[i]), new FrameData { weight = weight, deltaTime = deltaTime, output = output.playableOutput }, playerData);
                    }
                }
                mixer.behaviour?.ProcessFrame(output.mixer, info, playerData);
            }
        }

        /// <summary>
        /// The receivers on the director's object are told of each notification marker from just
        /// after the previous time up to the current one.
        /// </summary>
        private void NotifyMarkersPassed(double previousTime)
        {
            var receivers = new List<INotificationReceiver>();
            // Receivers are gathered from the director's own object for every track. In Timeline,
            // a marker on a bound track reaches the receivers on that track's bound object.
            foreach (Component component in gameObject.GetAllComponents())
            {
                if (component is INotificationReceiver receiver)
                {
                    receivers.Add(receiver);
                }
            }
            foreach ((ScriptPlayableOutput output, TrackAsset track) in outputs)
            {
                foreach (IMarker marker in track.GetMarkers())
                {
                    if (marker is INotification notification && marker.time > previousTime && marker.time <= time)
                    {
                        foreach (INotificationReceiver receiver in receivers)
                        {
                            receiver.OnNotify(output.mixer, notification, null);
                        }
                    }
                }
            }
        }

        private void BuildGraph()
        {
            playableGraph = PlayableGraph.Create(this);
            playableGraph.roots.Add(new PlayableHandle { graph = playableGraph });
            if (!(playableAsset is TimelineAsset timeline))
            {
                return;
            }
            foreach (TrackAsset track in timeline.GetOutputTracks())
            {
                var clips = new List<TimelineClip>(track.GetClips());
                Playable mixer = track.CreateTrackMixer(playableGraph, gameObject, clips.Count);
                for (int i = 0; i < clips.Count; i++)
                {
                    Playable input = clips[i].asset.CreatePlayable(playableGraph, gameObject);
                    input.SetDuration(clips[i].duration);
                    mixer.ConnectInput(i, input, 0, 0f);
                }
                var playableOutput = new PlayableOutput();
                playableOutput.SetUserData(GetGenericBinding(track));
                outputs.Add((new ScriptPlayableOutput(mixer, playableOutput), track));
            }
        }

        private void DestroyGraph()
        {
            playableGraph?.Destroy();
            playableGraph = null;
            outputs.Clear();
        }

        private readonly struct ScriptPlayableOutput
        {
            public readonly Playable mixer;
            public readonly PlayableOutput playableOutput;

            public ScriptPlayableOutput(Playable mixer, PlayableOutput playableOutput)
            {
                this.mixer = mixer;
                this.playableOutput = playableOutput;
            }
        }
    }
}
