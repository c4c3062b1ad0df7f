/*
 * Timeline track bound to a WorldEntityFxStateController and holding WorldEntityFxStateClip clips,
 * mixed by a WorldEntityFxStateMixerBehaviour with one input per clip.
 */
using LansaLix.Ares;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LansaLix.Playables
{
  [TrackBindingType(typeof (WorldEntityFxStateController))]
  [TrackColor(0.9339623f, 0.8873202f, 0.4449537f)]
  [TrackClipType(typeof (WorldEntityFxStateClip))]
  public class WorldEntityFxStateTrack : TrackAsset
  {
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => (Playable) ScriptPlayable<WorldEntityFxStateMixerBehaviour>.Create(graph, inputCount);
  }
}
