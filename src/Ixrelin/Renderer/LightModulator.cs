/*
 * An edit-mode component that carries four light multipliers, each defaulting to 1, plus a control
 * section type. Instances sit in a static list while enabled, and GetContainer returns that list
 * sorted by section type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{

	[ExecuteInEditMode]

	public class LightModulator : MonoBehaviour 
	{
		[SerializeField]
		private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;

		/// <summary>
		/// These are plain stored values. The setters keep any float, including negatives, with no
		/// clamping.
		/// </summary>
		[SerializeField]
		private float individualLight = 1.0f;

		[SerializeField]
		private float auxiliaryLight = 1.0f;

		[SerializeField]
		private float environmentLight = 1.0f;

		[SerializeField]
		private float emissiveLight = 1.0f;

		//--------------------------------------

		private	static	List<LightModulator>	s_container	= new List<LightModulator>();


		public static List<LightModulator> GetContainer()
		{
			// The list is sorted in place, ascending by enum value, so a lower-valued section
			// comes before a higher one. The comparer's subtraction supplies the sign that
			// List.Sort needs.
			s_container.Sort((LightModulator left, LightModulator right) => { return (left.GetControlSectionType() - right.GetControlSectionType()); });
			return s_container;
		}

		//--------------------------------------
		// UnityEngine

		public void OnEnable()
		{
			// Unity pairs OnEnable with OnDisable, and OnDisable also runs on destroy. An instance
			// is therefore in the list once while enabled and is removed when disabled or
			// destroyed.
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

		public	void	SetIndividualLight(float individualLight)
		{
			this.individualLight	= individualLight;
		}


		public	float	GetIndividualLight()
		{
			return	this.individualLight;
		}


		//--------------------------------------

		public	void	SetAuxiliaryLight(float auxiliaryLight)
		{
			this.auxiliaryLight	= auxiliaryLight;
		}


		public	float	GetAuxiliaryLight()
		{
			return	this.auxiliaryLight;
		}


		//--------------------------------------

		public	void	SetEnvironmentLight(float environmentLight)
		{
			this.environmentLight	= environmentLight;
		}


		public	float	GetEnvironmentLight()
		{
			return	this.environmentLight;
		}


		//--------------------------------------

		public	void	SetEmissiveLight(float emissiveLight)
		{
			this.emissiveLight	= emissiveLight;
		}


		public	float	GetEmissiveLight()
		{
			return	this.emissiveLight;
		}
	}
}
