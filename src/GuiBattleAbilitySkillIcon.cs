/*
 * Keeps the sprite, header, name and body text of one skill icon and shows them in the battle
 * menu's shared tooltip. A press shows the tooltip and a release hides it. During a drag the
 * tooltip is hidden as soon as the touch reaches something that is neither the tooltip nor an icon
 * with the same owner object. Dragging over a sibling icon with the same owner switches the
 * tooltip to that sibling's data.
 */
using UnityEngine;

public class GuiBattleAbilitySkillIcon : MonoBehaviour
{
	public UISprite iconSprite;
	public string headerText;

	private string skillName;
	private string mainText;

	private GameObject ownerObject;

	public string SpriteName
	{
		// With no sprite assigned, reads return an empty name and writes are ignored, so the
		// tooltip gets an empty sprite instead of a null error.
		get{ return (iconSprite != null)? iconSprite.spriteName : string.Empty;}
		set{ if(iconSprite != null) iconSprite.spriteName = value;}
	}

	public string SkillName
	{
		get{ return skillName; }
		set{ skillName = value; }
	}

	public string MainText
	{
		get{ return mainText; }
		set{ mainText = value; }
	}

	public GameObject OwnerObject
	{
		get{ return ownerObject; }
		set{ ownerObject = value; }
	}



	/*======================================================
	 *触る
	 */
	void OnPress(bool pressed)
	{
		if(pressed)
		{
			GuiBattleMenu.Instance.ShowToolTip(gameObject, transform.position, headerText, SpriteName, skillName, mainText, string.Empty, false);
		}
		else
		{
			GuiBattleMenu.Instance.HideToolTip();
		}
	}

	/*======================================================
	 *動かす
	 */
	void OnDrag(Vector2 delta)
	{
		// No current touch target means the finger is over nothing, so the tooltip is hidden.
		if(UICamera.currentTouch == null || UICamera.currentTouch.current == null)
		{
			GuiBattleMenu.Instance.HideToolTip();
			return;
		}

		if(GuiBattleMenu.Instance.IsToolTip (UICamera.currentTouch.current))
		{
			return;
		}

		GuiBattleAbilitySkillIcon icon = UICamera.currentTouch.current.GetComponent<GuiBattleAbilitySkillIcon>();
		// Icons of the same owner form one group. Moving onto an icon of another owner, or onto a
		// non-icon, hides the tooltip. A sibling keeps it shown and refreshes it through its own
		// OnDragOver.
		if(icon == null || icon.ownerObject != ownerObject)
		{
			GuiBattleMenu.Instance.HideToolTip();
			return;
		}
	}

	/*======================================================
	 *ドラッグ中に横切る
	 */
	void OnDragOver(GameObject draggedObject)
	{
		if(draggedObject != null)
		{
			GuiBattleAbilitySkillIcon icon = draggedObject.GetComponent<GuiBattleAbilitySkillIcon>();
			// This runs on the hovered icon, so the tooltip shows this icon's data, not the
			// dragged icon's.
			if(icon != null && icon.ownerObject == ownerObject)
			{
GuiBattleMenu.Instance.ShowToolTip(gameObject, transform.position, headerText, SpriteName, skillName, mainText, string.Empty, false);
			}
		}
	}
}
