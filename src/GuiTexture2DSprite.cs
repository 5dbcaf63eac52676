/*
 * Draws a fill-texture sprite through a private copy of the shared material, so that setting its
 * main texture leaves other users of the shared material untouched, and destroys that copy when
 * the component is destroyed.
 */
using UnityEngine;


using Ixrelin.Gui;
using Ixrelin.Renderer;

/// <summary>
/// GUI Sprite for Texture2D using shared material.
/// </summary>
public class GuiTexture2DSprite : GuiFillTextureSprite
{
	private Material	clonedMaterial;
	private bool		clonedMaterialEnabled = false;

	private Texture overrideTexture = null;

	override public Material material
	{
		get
		{
			if(clonedMaterialEnabled == false)
			{
				clonedMaterialEnabled = true;
				// The copy is made lazily, on the first read of material, from whatever the base
				// class returns at that moment.
				clonedMaterial = new Material(base.material);
			}

			// Assigned on every read, so the copy always carries the current overrideTexture.
			clonedMaterial.mainTexture = overrideTexture;

			return clonedMaterial;
		}
	}

	private void OnDestroy()
	{
		if(clonedMaterialEnabled)
		{
			clonedMaterialEnabled = false;
			// Only a copy that was actually created is destroyed, and the flag is reset so it
			// cannot be destroyed twice.
			NGUITools.DestroyImmediate(clonedMaterial);
			clonedMaterial = null;
		}
	}
}
