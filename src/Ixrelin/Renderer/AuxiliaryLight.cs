/*
 * Holds a colour, intensity and angle for a light placed in the scene, and keeps every enabled
 * instance, in edit mode too, in one static list that GetContainer hands out sorted by control
 * section. The shader getters turn the stored values and the transform into vectors: a colour with
 * alpha zeroed, an axis with a cone term packed into w, and a world position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Renderer
{
	[ExecuteInEditMode]
	public class AuxiliaryLight : MonoBehaviour
	{
		[SerializeField] private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
		[SerializeField] private Color lightColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		[SerializeField] private float lightIntensity = 1.0f;
		[SerializeField] private float lightAngle = 0.0f;
		/// <summary>
		/// An entry is added on each OnEnable and one is removed on each OnDisable, so the list
		/// holds only currently enabled components.
		/// </summary>
		private static List<AuxiliaryLight> s_container = new List<AuxiliaryLight>();
		public static List<AuxiliaryLight> GetContainer()
		{
			// Sorts the shared list in place and returns it rather than a copy; List.Sort is not
			// stable, so lights in the same section keep no guaranteed order.
			s_container.Sort((AuxiliaryLight left, AuxiliaryLight right) =>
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
		public void SetLightColor(Color lightColor)
		{
			this.lightColor = lightColor;
		}
		public Color GetLightColor()
		{
			return lightColor;
		}
		public void SetLightIntensity(float lightIntensity)
		{
			this.lightIntensity = lightIntensity;
		}
		public float GetLightIntensity()
		{
			return lightIntensity;
		}
		public void SetLightAngle(float lightAngle)
		{
			this.lightAngle = lightAngle;
		}
		public float GetLightAngle()
		{
			return lightAngle;
		}
		public Vector4 GetShaderPropertyColor()
		{
			Vector4 color = RenderUtility.GetDecodedSRGB(lightColor) * lightIntensity;
			return new Vector4(color.x, color.y, color.z, 0.0f);
		}
		public Vector4 GetShaderPropertyAxis()
		{
			Vector3 direction = new Vector3(-transform.forward.x, -transform.forward.y, -transform.forward.z).normalized;
			// w is cos(π/2·(1−angle)): angle 1 gives 1 and 0.5 gives about 0.707; angle 0 is
			// mapped straight to 0 because the float cosine of π/2 is not exactly zero.
			return new Vector4(direction.x, direction.y, direction.z, lightAngle == 0.0f ? 0.0f : Mathf.Cos(Mathf.PI / 2.0f * (1.0f - lightAngle)));
		}
		public Vector3 GetShaderPropertyPosition()
		{
			return transform.position;
		}
	}
}
