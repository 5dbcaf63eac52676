using UnityEngine;
using Ixrelin.Battle;

/// <summary>
/// One element drive button of the recast ring. A disabled button has its collider off, so drags
/// and releases pass over it.
/// </summary>
public class GuiBattleRecastElement : MonoBehaviour
{
	public UISprite buttonSprite;
	public Color disabledColor = Color.gray;

	private ElementAttributeType elementType = ElementAttributeType.None;
	private bool uiEnabled = true;

	public ElementAttributeType ElementType
	{
		get { return elementType; }
		set
		{
			elementType = value;
			if (buttonSprite != null && elementType != ElementAttributeType.None)
			{
				buttonSprite.spriteName = GuiBattleMenu.GetElementIconName(elementType);
			}
		}
	}

	public bool UIEnabled
	{
		get { return uiEnabled; }
		set
		{
			uiEnabled = value;
			if (buttonSprite != null)
			{
				buttonSprite.color = uiEnabled ? Color.white : disabledColor;
				Collider collider = buttonSprite.GetComponent<Collider>();
				if (collider != null)
				{
					collider.enabled = uiEnabled;
				}
			}
		}
	}
}
