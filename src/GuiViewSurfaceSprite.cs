/*
 * Draws a fill-texture sprite showing the renderer's view texture through a private copy of the
 * shared material, so other sprites keep their texture. The copy is destroyed with the component.
 */
using UnityEngine;


using Ixrelin.Gui;
using Ixrelin.Renderer;

/// <summary>
/// GUI Sprite for ViewSurface using shared material.
/// </summary>
public class GuiViewSurfaceSprite : GuiFillTextureSprite
{
	private Material	clonedMaterial;
	private bool		clonedMaterialEnabled = false;
	
	override public Material material
	{
		get
		{
			if(clonedMaterialEnabled == false)
			{
				clonedMaterialEnabled = true;
				// The copy is made from the base class material on the first read of material.
				clonedMaterial = new Material(base.material);
			}
	
			// Assigned on every read, so the sprite always picks up whatever GetViewTexture
			// returns at that moment.
			clonedMaterial.mainTexture = RenderUtility.GetInstance().GetViewTexture();
	
			return clonedMaterial;
		}
	}
	
	private void OnDestroy()
	{
		if(clonedMaterialEnabled)
		{
			clonedMaterialEnabled = false;
			// Only a copy that was created is destroyed, and the flag is cleared so it is
			// destroyed once.
			NGUITools.DestroyImmediate(clonedMaterial);
			clonedMaterial = null;
		}
	}
}
