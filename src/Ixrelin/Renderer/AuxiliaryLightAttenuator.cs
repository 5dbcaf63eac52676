/*
 * Stores four light scale factors (individual, auxiliary, environment and emissive, each 1 by
 * default) under a control section, and registers every enabled instance, including in edit mode,
 * in a static list. GetContainer sorts that shared list by section before returning it, so readers
 * walk attenuators in ascending section order; the setters only overwrite fields and do not check
 * ranges.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Renderer
{
	[ExecuteInEditMode]
	public class AuxiliaryLightAttenuator : MonoBehaviour
	{
		[SerializeField] private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
		[SerializeField] private float individualLight = 1.0f;
		[SerializeField] private float auxiliaryLight = 1.0f;
		[SerializeField] private float environmentLight = 1.0f;
		[SerializeField] private float emissiveLight = 1.0f;
		/// <summary>
		/// Holds one entry per enable, removed on disable, so disabled components never appear.
		/// </summary>
		private static List<AuxiliaryLightAttenuator> s_container = new List<AuxiliaryLightAttenuator>();
		public static List<AuxiliaryLightAttenuator> GetContainer()
		{
			// In-place unstable sort by the section's integer value; callers receive the live
			// list, not a copy.
			s_container.Sort((AuxiliaryLightAttenuator left, AuxiliaryLightAttenuator right) =>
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
		public void SetIndividualLight(float individualLight)
		{
			this.individualLight = individualLight;
		}
		public float GetIndividualLight()
		{
			return individualLight;
		}
		public void SetAuxiliaryLight(float auxiliaryLight)
		{
			this.auxiliaryLight = auxiliaryLight;
		}
		public float GetAuxiliaryLight()
		{
			return auxiliaryLight;
		}
		public void SetEnvironmentLight(float environmentLight)
		{
			this.environmentLight = environmentLight;
		}
		public float GetEnvironmentLight()
		{
			return environmentLight;
		}
		public void SetEmissiveLight(float emissiveLight)
		{
			this.emissiveLight = emissiveLight;
		}
		public float GetEmissiveLight()
		{
			return emissiveLight;
		}
	}
}
