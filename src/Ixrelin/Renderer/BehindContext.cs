/*
 * Stores an exposure value, 1 by default, under a control section, and keeps every enabled
 * instance, in edit mode as well, in a static list that GetContainer sorts in place by section and
 * returns without copying.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Renderer
{
	[ExecuteInEditMode]
	public class BehindContext : MonoBehaviour
	{
		[SerializeField] private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
		[SerializeField] private float exposure = 1.0f;
		/// <summary>
		/// One entry per enable, removed on disable; contexts in the same section have no fixed
		/// order after sorting.
		/// </summary>
		private static List<BehindContext> s_container = new List<BehindContext>();
		public static List<BehindContext> GetContainer()
		{
			s_container.Sort((BehindContext left, BehindContext right) =>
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
		public void SetExposure(float exposure)
		{
			this.exposure = exposure;
		}
		public float GetExposure()
		{
			return exposure;
		}
	}
}
