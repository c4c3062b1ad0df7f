// Stand-in for UnityEngine.Playables.PlayableDirector (Timeline is not rebuilt): playing a director is asked for; no timeline runs here.
namespace UnityEngine.Playables
{
    public partial class PlayableDirector : Behaviour
    {
        public void Play()
        {
        }
    }
}
