/*
 * Keeps every enabled break component in a static list and hands that list out sorted by control
 * section type, so taking the first entry yields the lowest section. The settings are serialized
 * fields with getters only, so they are changed on the component itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{
	/// <summary>
	/// Breaks the view into blocks that shift in a wave. The effect camera uses the first
	/// enabled one; its values are set on the component.
	/// </summary>
	[ExecuteInEditMode]
	public class SurfaceBreak : MonoBehaviour
	{
		[SerializeField]
		private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;

		[SerializeField]
		private float resolution = 0.5f;	// 0..1 : ブロック数 2^0〜2^13

		[SerializeField]
		private float frequency = 1.0f;

		[SerializeField]
		private float phase = 0.0f;

		[SerializeField]
		private float amplitude = 0.0f;

		[SerializeField]
		private float intensity = 0.0f;

		//--------------------------------------

		private	static	List<SurfaceBreak>	s_container	= new List<SurfaceBreak>();


		public static List<SurfaceBreak> GetContainer()
		{
			// Sorts the shared list in place on every call by the numeric difference of the enum
			// values; List.Sort is not stable, so components in the same section can come back in
			// any order.
			s_container.Sort((SurfaceBreak left, SurfaceBreak right) => { return (left.GetControlSectionType() - right.GetControlSectionType()); });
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
			// Removing on disable keeps only enabled components in the list.
			s_container.Remove(this);
		}

		//--------------------------------------

		public RenderContext.ControlSectionType GetControlSectionType()
		{
			return this.controlSectionType;
		}


		public	float	GetResolution()
		{
			return	this.resolution;
		}


		public	float	GetFrequency()
		{
			return	this.frequency;
		}


		public	float	GetPhase()
		{
			return	this.phase;
		}


		public	float	GetAmplitude()
		{
			return	this.amplitude;
		}


		public	float	GetIntensity()
		{
			return	this.intensity;
		}
	}
}
