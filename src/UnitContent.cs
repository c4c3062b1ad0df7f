using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A unit's model: how fast its movement animation plays (0 stands still, 1 runs).
    /// </summary>
    public sealed class UnitContent : MonoBehaviour
    {
        public float MovementAnimationSpeed { get; private set; }

        public void SetUnitMovementAnimationSpeed(float speed)
        {
            MovementAnimationSpeed = speed;
        }
    }
}
