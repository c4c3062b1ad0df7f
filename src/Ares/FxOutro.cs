using UnityEngine;
using UnityEngine.Playables;

namespace LansaLix.Ares
{
    /// <summary>
    /// An effect that plays as a world entity leaves the world (its death, or its outro), and
    /// despawns when its timeline stops.
    /// </summary>
    [AddComponentMenu("")]
    public class FxOutro : FxController
    {
        /// <summary>
        /// A unit moved to a position over a duration during an outro.
        /// </summary>
        public sealed class TweenOut
        {
            public EntityHandle handle;
            public Vector3 startPosition;
            public CoreTween tweener;
            public bool arrived;

            public TweenOut()
            {
            }

            public TweenOut(EntityHandle setHandle, Vector3 setStartPosition, float duration)
            {
                Set(setHandle, setStartPosition, duration);
            }

            public void Set(EntityHandle setHandle, Vector3 setStartPosition, float duration)
            {
                handle = setHandle;
                startPosition = setStartPosition;
                tweener.Reset(duration);
                arrived = false;
            }

            public Vector3 UpdatePosition(CoreTween.Easing easing, Vector3 targetPosition, float deltaTime)
            {
                return tweener.Update(easing, startPosition, targetPosition, deltaTime);
            }

            public bool IsCompleted() => tweener.IsCompleted();
        }

        /// <summary>
        /// Set when the entity died rather than left.
        /// </summary>
        public bool IsDeathOutro { get; set; }

        protected void OnDespawnPlayableDirectorStopped(PlayableDirector director)
        {
            Despawn();
        }
    }
}
