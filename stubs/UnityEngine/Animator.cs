// Stand-in for UnityEngine's animation components (the engine is not rebuilt): animators, their state machine behaviours and legacy animations, plain; no animation is played.
namespace UnityEngine
{
    public sealed partial class Animator : Behaviour
    {
    }

    public partial struct AnimatorStateInfo
    {
    }

    public abstract partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public sealed partial class Animation : Behaviour
    {
        /// <summary>
        /// Nothing is animated; the clip counts as started.
        /// </summary>
        public bool Play(string animation) => true;
    }
}
