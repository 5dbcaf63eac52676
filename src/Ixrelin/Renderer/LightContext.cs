/*
 * An edit-mode component that holds an exposure value and a control section type. Each enabled
 * instance joins a shared static list on enable and leaves it on disable, and GetContainer
 * re-sorts that list by section type before handing it out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{

	[ExecuteInEditMode]

	public class LightContext : MonoBehaviour 
	{
		[SerializeField]
		private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;

		[SerializeField]
		private float exposure = 1.0f;

		//--------------------------------------

		private	static	List<LightContext>	s_container	= new List<LightContext>();


		public static List<LightContext> GetContainer()
		{
			// The live list is sorted in place, ascending by the enum's underlying values.
			// List.Sort is unstable, so instances with the same section type may swap order
			// between calls.
			s_container.Sort((LightContext left, LightContext right) => { return (left.GetControlSectionType() - right.GetControlSectionType()); });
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

		public	void	SetExposure(float exposure)
		{
			this.exposure	= exposure;
		}


		public	float	GetExposure()
		{
			return	this.exposure;
		}
	}
}
