using System;
using UnityEngine;
using UnityEngine.Animations;

namespace LansaLix.Ares
{
	/// <summary>
	/// A child class of the FxConstraintHelper class. This specifically deals with an object that wants to be constrained in a
	/// lookat manner to a specific unit.
	/// </summary>
	[RequireComponent(typeof(LookAtConstraint))]
	[AddComponentMenu("FxConstraintHelper LookAt Constraint")]
	public class FxConstraintHelperLookAtConstraint : FxConstraintHelper
	{
		[Space]
		[SerializeField, Tooltip("")]protected bool applyCustomRotationOffset;
		[SerializeField] protected Vector3 customRotationOffset;

		private LookAtConstraint constraint;

		/// <summary>
		/// Cached lazily; RequireComponent ensures the component exists on the object.
		/// </summary>
		public override IConstraint Constraint { get
			{ 
				if (constraint == null)
				{
					constraint = GetComponent<LookAtConstraint>();
				}

				return constraint;
			} 
		}

		public void BindLookAtTarget(Transform xformLookAt)
		{
			// Exceptions from binding are logged as warnings rather than propagated.
			try 
			{
				if (AddSource(xformLookAt))
				{
					//If desired, apply a custom offset
					if (constraint != null && applyCustomRotationOffset)
					{
						constraint.rotationOffset = customRotationOffset;
					}
				}
			}
			catch (Exception e)
			{
				Log.Warning(LogGroups.Gameplay, $"[FxConstraintHelper] Exception: {e}", LogOptions.None);
			}
		}

		public void UnbindLookAtTarget()
		{
			RemoveSource();
		}
	}
}
