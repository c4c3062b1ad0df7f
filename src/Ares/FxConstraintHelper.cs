/*
 * Base component for FX objects driven by a Unity constraint. Subclasses expose their IConstraint,
 * and AddSource and RemoveSource bind or clear a single weighted source on it.
 * BindEntityController passes the unit's FX state controller to an overridable hook, but only when
 * that controller exists.
 */
using UnityEngine;
using UnityEngine.Animations;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
	/// <summary>
	/// A parent class to any constraints on an FX object. This should be extended to also provide methods to the constraint the child object has.
	/// </summary>
	public abstract class FxConstraintHelper : MonoBehaviour
	{
		[SerializeField] protected FxConstraintLocationOption mappingOption;
		/// <summary>
		/// Default-valued source that is written into slot 0 on unbind, so that slot holds no
		/// transform afterwards.
		/// </summary>
		protected static readonly ConstraintSource NullSource;

		public virtual IConstraint Constraint { get { return null; } }

		protected bool AddSource(Transform xformFxAttachment)
		{
			if (Constraint == null)
			{
				return false;
			}
			ConstraintSource Source = new ConstraintSource { sourceTransform = xformFxAttachment, weight = 1.0f };
			// Only slot 0 is used. An existing first source is overwritten rather than a new one
			// appended, so repeated binds do not grow the source list.
			if (Constraint.sourceCount > 0)
			{
				Constraint.SetSource(0, Source);
			}
			else
			{
				Constraint.AddSource(Source);
			}

			Constraint.constraintActive = true;
			return true;
		}

		protected void RemoveSource()
		{
			if (Constraint != null)
			{
				if (Constraint.sourceCount > 0)
				{
					Constraint.SetSource(0, NullSource);
				}
				Constraint.constraintActive = false;
			}

			this.gameObject.SetActive(true);
		}  
		
		public virtual void BindEntityController(WorldUnitController unitCtrlOwner, FxHandle handle, UnitData unitData = null)
		{
			WorldUnitFxStateController unitFxStateCtrl = unitCtrlOwner.UnitFxStateController;
			if (unitFxStateCtrl != null)
			{
				BindEntityFxStateController(unitFxStateCtrl, handle);
			}
		}

		public virtual void BindEntityFxStateController(IDataViewerFxStateController viewerFxStateController, FxHandle handle)
		{}

		public virtual void UnbindEntityFxStateController()
		{}
	}
}
