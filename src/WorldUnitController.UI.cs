using FixedPointy;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A unit of the world as the engine shows it: its transform follows the simulation's
    /// position (x, y on the ground's x, z), rotation (about the vertical, 0 facing +z) and scale.
    /// </summary>
    public partial class WorldUnitController : MonoBehaviour
    {
        protected Fix rotationWorldState;
        protected UnitContent unitContent;

        public EntityHandle EntityHandle { get; protected set; }

        /// <summary>
        /// While a cutscene moves the unit, the simulation does not.
        /// </summary>
        public virtual bool CutsceneMode { get; set; }

        public virtual void DeinitializeController()
        {
            EntityHandle = EntityHandle.InvalidEntity;
        }

        /// <summary>
        /// allowInterpolation: the unit may glide there; this one is placed at once.
        /// </summary>
        public virtual void SetEntityWorldPosition(FixVec2 setWorldPosition, bool allowInterpolation = false)
        {
            transform.position = new Vector3(setWorldPosition.X, transform.position.y, setWorldPosition.Y);
        }

        /// <summary>
        /// Without interpolation the unit turns at once; with it, it turns at its next update.
        /// </summary>
        public virtual void SetEntityRotation(Fix rotation, bool allowInterpolation = false)
        {
            rotationWorldState = rotation;
            if (!allowInterpolation)
            {
                RotateTowardsWorldState(0f);
            }
        }

        public virtual void SetEntityScale(FixVec3 scale)
        {
            transform.localScale = new Vector3(scale.X, scale.Y, scale.Z);
        }

        protected void RotateTowardsWorldState(float dt)
        {
            float halfAngle = rotationWorldState.ToFloat() / 2f;
            transform.rotation = new Quaternion(0f, Mathf.Sin(halfAngle), 0f, Mathf.Cos(halfAngle));
        }
    }
}
