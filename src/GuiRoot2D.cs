/*
 * Makes this object the UI camera's fall-through target while enabled.
 */
using UnityEngine;
using Ixrelin.Gui;

public class GuiRoot2D : MonoBehaviour
{
	void OnEnable() { UICamera.fallThrough = this.gameObject; }
	void OnDisable() { UICamera.fallThrough = null; }
}
