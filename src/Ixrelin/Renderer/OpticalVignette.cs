/*
 * An edit-mode component that stores a luminance value, defaulting to 0, and a control section
 * type. Enabled instances join a static list, and GetContainer sorts that list by section type
 * before returning it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{

	[ExecuteInEditMode]

	public class OpticalVignette : MonoBehaviour 
	{
		[SerializeField]
		private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;

		[SerializeField]
		private float luminance = 0.0f;

		//--------------------------------------

		private	static	List<OpticalVignette>	s_container	= new List<OpticalVignette>();


		public static List<OpticalVignette> GetContainer()
		{
			// The list is sorted in place on every call, ascending by enum value. The returned
			// list is the static one, so later enables are appended unsorted until the next call.
			s_container.Sort((OpticalVignette left, OpticalVignette right) => { return (left.GetControlSectionType() - right.GetControlSectionType()); });
			return s_container;
		}

		//--------------------------------------
		// UnityEngine

		public void OnEnable()
		{
			s_container.Add(this);
		}


		public	void OnDisable()
		{
			s_container.Remove(this);
		}


		//--------------------------------------

		public void SetControlSectionType(RenderContext.ControlSectionType controlSectionType)
		{
			this.controlSectionType	= controlSectionType;
		}


		public RenderContext.ControlSectionType GetControlSectionType()
		{
			return this.controlSectionType;
		}


		//--------------------------------------

		public	void	SetLuminance(float luminance)
		{
			this.luminance	= luminance;
		}


		public	float	GetLuminance()
		{
			return	this.luminance;
		}
	}
}
