/*
 * Stores one object's fog settings (density, deep, turn, height, color and a control section) and
 * keeps every enabled instance in one static list shared by all instances. OnEnable and OnDisable
 * add and remove the instance, and GetContainer returns that same list sorted by control section.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Renderer
{

	[ExecuteInEditMode]
	public class RadiationFog : MonoBehaviour
	{
		[SerializeField]	private RenderContext.ControlSectionType	controlSectionType;
		[SerializeField]	private float	density;
		[SerializeField]	private float	deep;
		[SerializeField]	private bool	turn;
		[SerializeField]	private float	height;
		[SerializeField]	private Color	color;

		/// <summary>
		/// These defaults apply at construction; serialized values saved on the object replace them
		/// afterwards.
		/// </summary>
		public	RadiationFog()
		{
			controlSectionType	= RenderContext.ControlSectionType.Debug;
			density	= 0;
			deep	= 0.999f;
			turn	= false;
			height	= 0;
			color	= new Color(1, 1, 1, 1);
		}

		static	private	List<RadiationFog> s_container	= new List<RadiationFog>();
		static	public	List<RadiationFog> GetContainer()
		{
			// Subtracting the enum values sorts in ascending declared order, so Debug (0) comes
			// before Field (5). List.Sort is not stable, so instances in the same section may come
			// back in any order, and the shared list itself is reordered.
			s_container.Sort((RadiationFog left, RadiationFog right) => {
				return left.GetControlSectionType() - right.GetControlSectionType();
			});
			return s_container;
		}
		public	void OnEnable()
		{
			s_container.Add(this);
		}
		public	void OnDisable()
		{
			s_container.Remove(this);
		}

		public	void SetControlSectionType(RenderContext.ControlSectionType controlSectionType) {
			this.controlSectionType	= controlSectionType;
		}
		public	RenderContext.ControlSectionType GetControlSectionType() {
			return controlSectionType;
		}
		public	void SetDensity(float density) {
			this.density	= density;
		}
		public	float GetDensity() {
			return density;
		}
		public	void SetDeep(float deep) {
			this.deep	= deep;
		}
		public	float GetDeep() {
			return deep;
		}
		public	void SetTurn(bool turn) {
			this.turn	= turn;
		}
		public	bool IsTurn() {
			return turn;
		}
		public	void SetHeight(float height) {
			this.height	= height;
		}
		public	float GetHeight() {
			return height;
		}
		public	void SetColor(Color color) {
			this.color	= color;
		}
		public	Color GetColor() {
			return color;
		}
		public	Vector4 GetShaderPropertyColor()
		{
			Vector4	decodedSRGB	= RenderUtility.GetDecodedSRGB(color);
			// Caps each color channel at 0.9 and forces alpha to 1, so a decoded (1, 0.5, 0.95,
			// 0.3) yields (0.9, 0.5, 0.9, 1).
			return new Vector4(
			Mathf.Min(decodedSRGB.x, 0.9f),
			Mathf.Min(decodedSRGB.y, 0.9f),
			Mathf.Min(decodedSRGB.z, 0.9f), 1);
		}
	}

}
