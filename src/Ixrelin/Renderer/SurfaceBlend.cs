using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{
	/// <summary>
	/// Blends the cloned view over the current one at the given alpha (1 shows only the clone).
	/// The composite camera uses the first enabled one.
	/// </summary>
	[ExecuteInEditMode]
	public class SurfaceBlend : MonoBehaviour
	{
		[SerializeField]
		private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;

		[SerializeField]
		private float alpha = 1.0f;

		//--------------------------------------

		private	static	List<SurfaceBlend>	s_container	= new List<SurfaceBlend>();


		public static List<SurfaceBlend> GetContainer()
		{
			s_container.Sort((SurfaceBlend left, SurfaceBlend right) => { return (left.GetControlSectionType() - right.GetControlSectionType()); });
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


		public	void	SetAlpha(float alpha)
		{
			this.alpha	= alpha;
		}


		public	float	GetAlpha()
		{
			return	this.alpha;
		}
	}
}
