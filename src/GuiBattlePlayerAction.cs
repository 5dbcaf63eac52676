/*
 * Shows and hides the player's action name with tweens. A non-empty ActionName fills the label,
 * resets the scale and plays the forward tween. An empty one plays the backward tween, and Update
 * moves each state on once its tween ends.
 */
using Ixrelin.Gui;
using UnityEngine;

public class GuiBattlePlayerAction : MonoBehaviour
{
	public enum Status
	{
		Sleep,
		UIActive,
		Idle,
		UIPassive,
	}

	public UILabel actionNameLabel;

	GuiBattleTweenList allTweeners;

	Status status;

	void Awake()
	{
		this.allTweeners = new GuiBattleTweenList(this.gameObject, true, false);
	}
	void Update()
	{
		switch (this.status)
		{
			case Status.UIActive:

				if (!this.allTweeners.IsPlaying(GuiBattleTweenKind.PlayerActionForward))
				{
					this.status = Status.Idle;
				}
				break;
			case Status.Idle:
				break;
			case Status.UIPassive:

				if (!this.allTweeners.IsPlaying(GuiBattleTweenKind.PlayerActionBackward))
				{
					// Zero scale hides the panel at the end of the backward tween; the object
					// itself stays active.
					this.transform.localScale = Vector3.zero;
					this.status = Status.Sleep;
				}
				break;
			case Status.Sleep:
				break;
		}
	}

	public string ActionName
	{
		set
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (this.actionNameLabel != null)
				{
					this.actionNameLabel.text = Util.GetGuiText(value).GetText();
				}
				this.gameObject.SetActive(true);
				this.transform.localScale = Vector3.one;
				allTweeners.PlayForward(GuiBattleTweenKind.PlayerActionForward, true, true);
				this.status = Status.UIActive;
			}
			else
			{
				if (this.gameObject.activeInHierarchy)
				{
					allTweeners.PlayForward(GuiBattleTweenKind.PlayerActionBackward, true, true);
					this.status = Status.UIPassive;
				}
				else
				{
					// When the object is not active in the hierarchy, no tween is played and the
					// state goes straight to Sleep.
					this.status = Status.Sleep;
				}
			}
		}
	}
}
