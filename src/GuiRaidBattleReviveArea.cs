/*
 * Acts as a drop area over one party slot, where a dragged revive item can be dropped. Each
 * LateUpdate shows the red frame and turns on the collider only while the linked item button is
 * dragging and the target actor's slot is open for revival. It stays hidden once a revival is
 * reserved for that slot. Drag over and drag out start or reverse the inner blinking tweens, and a
 * valid drop reserves revival through the party API. TargetActor and ItemButton must be set by the
 * owner before the drag checks can succeed.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Party;
using Api = Ixrelin.Party.Api;

public class GuiRaidBattleReviveArea : MonoBehaviour
{
	const int				ANIM_GROUP_SELECT_FRAME	= 102;
	const int				ANIM_GROUP_TARGETED		= 113;

	public GameObject		redFrameObject	= null;
	public UISprite			reserveIcon		= null;

	GuiRaidBattleItemButton	itemButton		= null;
	UITweener[]				redFrameTweeners= null;
	bool					displayDropArea	= false;
	BattleActor				targetActor		= null;

	void Awake()
	{
		if (redFrameObject != null)
		{
			// Passing true also collects tweeners on inactive children, so the list is complete
			// even while the frame is hidden.
			redFrameTweeners = redFrameObject.GetComponentsInChildren<UITweener>(true);
		}
	}

	void Update()
	{
		if (reserveIcon != null)
		{
			// The icon shows only when a revival is reserved for the slot and the actor's HP is
			// exactly zero.
			reserveIcon.gameObject.SetActive(targetActor != null && Api.IsReserveRevival(targetActor.PartySlot) && targetActor.Hp == 0);
		}
	}

	void LateUpdate()
	{
		// A reserved slot takes no second drop, so the area is hidden and the drag check below is
		// skipped.
		if (targetActor != null && Api.IsReserveRevival(targetActor.PartySlot))
		{
			if (DisplayDropArea)
			{
				DisplayDropArea = false;
			}
			return;
		}

		if (itemButton != null && itemButton.Dragging && targetActor != null && Api.IsEnableRevivalSlot(targetActor.PartySlot))
		{
			// The setter is called only on a change, because each set to true restarts the
			// select-frame tweens.
			if (!DisplayDropArea)
			{
				DisplayDropArea = true;
			}
		}
		else
		{
			if (DisplayDropArea)
			{
				DisplayDropArea = false;
			}
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		DisplayDropArea	= false;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	bool DisplayDropArea
	{
		get
		{
			return displayDropArea;
		}
		set
		{
			displayDropArea = value;

			// The collider follows the flag, so drag and drop events reach this area only while it
			// is shown.
			BoxCollider bc = GetComponent<BoxCollider>();
			if (bc != null)
			{
				bc.enabled = displayDropArea;
			}

			redFrameObject.SetActive(displayDropArea);
			if (displayDropArea)
			{
				for (int i=0; i<redFrameTweeners.Length; ++i)
				{
					UITweener tw = redFrameTweeners[i];

					if (tw.tweenGroup == ANIM_GROUP_SELECT_FRAME)
					{
						// Resetting and zeroing the factor makes the frame animation start from
						// the beginning every time it appears.
						tw.ResetToBeginning();
						tw.tweenFactor = 0;
						tw.PlayForward();
					}
				}
			}
			else
			{
				for (int i=0; i<redFrameTweeners.Length; ++i)
				{
					UITweener tw = redFrameTweeners[i];

					// Stopping every tweener leaves the targeted ones disabled, which OnDragOver
					// checks before it restarts them.
					tw.enabled = false;
				}
			}
		}
	}

	public BattleActor TargetActor
	{
		get
		{
			return targetActor;
		}
		set
		{
			targetActor = value;
		}
	}

	public GuiRaidBattleItemButton ItemButton
	{
		get
		{
			return itemButton;
		}
		set
		{
			itemButton = value;
		}
	}

	void OnDragOver(GameObject dragged)
	{
		// A null dragged object is not rejected here and goes on to the animation.
		if (dragged != null && dragged.GetComponent<GuiRaidBattleItemButton>() == null)
		{
			return;
		}

		// 消えていってるアニメをもとにアニメを再開する
		float tweenFactor = 0;
		for (int i=0; i<redFrameTweeners.Length; ++i)
		{
			UITweener tw = redFrameTweeners[i];

			if (tw.tweenGroup == ANIM_GROUP_SELECT_FRAME)
			{
				// The first select-frame tweener's progress becomes the blink's starting point, or
				// 0 if there is none.
				tweenFactor = tw.tweenFactor;
				break;
			}
		}

		for (int i=0; i<redFrameTweeners.Length; ++i)
		{
			UITweener tw = redFrameTweeners[i];

			// 内周の点滅
			if (tw.tweenGroup == ANIM_GROUP_TARGETED && !tw.enabled)
			{
				// Only stopped blinks restart, so repeated drag-over events do not reset a blink
				// that is already running.
				tw.tweenFactor = tweenFactor;
				tw.style = UITweener.Style.PingPong;
				tw.PlayForward();
			}
		}
	}

	void OnDragOut(GameObject dragged)
	{
		for (int i=0; i<redFrameTweeners.Length; ++i)
		{
			UITweener tw = redFrameTweeners[i];

			// 消えていく
			// アニメが停止しているときは再起動できないのでスルーしてよし
			if (tw.tweenGroup == ANIM_GROUP_TARGETED && tw.enabled)
			{
				tw.style = UITweener.Style.Once;
				tw.PlayReverse();
			}
		}
	}

	void OnDrop(GameObject dragged)
	{
		if (dragged == null)
		{
			return;
		}

		GuiRaidBattleItemButton button = dragged.GetComponent<GuiRaidBattleItemButton>();
		if (button == null)
		{
			return;
		}

		if (!button.EnableRevial)
		{
			return;
		}

		// The slot is checked again at drop time, since its state may have changed during the
		// drag.
		if (targetActor != null && (Api.IsEnableRevivalSlot(targetActor.PartySlot)))
		{
			Api.SetRevicalSlot(targetActor.PartySlot);
		}
	}
}
