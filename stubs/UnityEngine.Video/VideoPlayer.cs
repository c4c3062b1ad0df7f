// Stand-in for Unity's video playback (the engine is not rebuilt): the clip a player plays, kept as set; no video is decoded, so a clip has no frames and reaches its end as soon as it plays.
namespace UnityEngine.Video
{
    public sealed partial class VideoClip : Object
    {
    }

    public sealed partial class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }

        public void Play()
        {
            loopPointReached?.Invoke(this);
        }
    }
}
