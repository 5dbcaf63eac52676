/*
 * Marks an object with two switches, near and middle, both on by default, under a control section,
 * and tracks every enabled instance, including in edit mode, in a static list. GetContainer
 * returns that shared list after sorting it in place by section value, lowest first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Renderer
{
	[ExecuteInEditMode]
	public class AuxiliaryLightTarget : MonoBehaviour
	{
		[SerializeField] private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
		[SerializeField] private bool nearEnabled = true;
		[SerializeField] private bool middleEnabled = true;
		/// <summary>
		/// Filled by OnEnable and emptied by OnDisable, one entry per enable.
		/// </summary>
		private static List<AuxiliaryLightTarget> s_container = new List<AuxiliaryLightTarget>();
		public static List<AuxiliaryLightTarget> GetContainer()
		{
			// Targets in the same section keep no guaranteed order because List.Sort is unstable.
			s_container.Sort((AuxiliaryLightTarget left, AuxiliaryLightTarget right) =>
			{
				return (int)left.GetControlSectionType() - (int)right.GetControlSectionType();
			});
			return s_container;
		}
		public void OnEnable()
		{
			s_container.Add(this);
		}
		public void OnDisable()
		{
			s_container.Remove(this);
		}
		public void SetControlSectionType(RenderContext.ControlSectionType controlSectionType)
		{
			this.controlSectionType = controlSectionType;
		}
		public RenderContext.ControlSectionType GetControlSectionType()
		{
			return controlSectionType;
		}
		public void SetNearEnabled(bool nearEnabled)
		{
			this.nearEnabled = nearEnabled;
		}
		public bool IsNearEnabled()
		{
			return nearEnabled;
		}
		public void SetMiddleEnabled(bool middleEnabled)
		{
			this.middleEnabled = middleEnabled;
		}
		public bool IsMiddleEnabled()
		{
			return middleEnabled;
		}
	}
}
