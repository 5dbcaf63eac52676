/*
 * Selector button for one battle actor on the pause overlay. Assigning TargetActor shows that
 * actor's face icon and party name, and setting Selected to false greys the icon. A click passes
 * the button itself to the onClickButton delegate, which the pause overlay sets.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Gui;

public class GuiBattlePausePlayerButton : MonoBehaviour
{
	public UILabel nameLabel;
	public UISprite faceIconSprite;

	BattleActor targetActor;

	public delegate void OnClickButton(GuiBattlePausePlayerButton self);
	public OnClickButton onClickButton;

	public BattleActor TargetActor
	{
		get
		{
			return targetActor;
		}
		set
		{
			if (targetActor != value)
			{
				targetActor = value;
				if (this.faceIconSprite != null && targetActor.ElementJobCard != null)
				{
                    // The atlas id is the parent display name after its first three characters,
                    // parsed as an integer.
                    Util.SetAtlas(this.faceIconSprite, GuiManager.Instance.cardManager.GetAtlas(System.Int32.Parse(targetActor.ElementJobCard.GetParentDispName().Substring(3))));
				}
				if (this.nameLabel != null)
				{
					this.nameLabel.text = targetActor.PartyMemberName;
				}
			}
		}
	}

	/// <summary>
	/// Starts selected, so a new button shows a white icon until it is deselected.
	/// </summary>
	bool selected = true;
	public bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			if (selected != value)
			{
				selected = value;
				if (this.faceIconSprite != null)
				{
					faceIconSprite.color = selected ? Color.white : Color.gray;
				}
			}
		}
	}


    void OnClick()
    {
        if (this.onClickButton != null)
        {
            this.onClickButton(this);
        }
    }
}
