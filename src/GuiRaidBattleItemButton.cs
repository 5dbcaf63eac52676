/*
 * Drives a raid-battle revive button that shows which resource a revive will use and lets the
 * player drag an icon out of it. Each frame, Update reads the counts from Ixrelin.Db.Api, tints
 * the icon by EnableRevial, and switches the count icon and label between PhoenixDownCount and
 * MagicStoneCount. LateUpdate then repositions the label's parent. A press arms dragging only when
 * revival is allowed and shows the frame, notice and arrows; OnDrag moves dragObject under the
 * touch, and OnDragEnd snaps it back.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Battle;
using Ixrelin.Gui;

public class GuiRaidBattleItemButton : MonoBehaviour
{
	public GameObject dragObject = null;
	public UISprite mainItemSprite = null;
	public GameObject subItemObject = null;
	public UILabel subItemLabel = null;
	public UISprite itemCountSprite = null;
	public UILabel itemCountLabel = null;
	public GameObject redFrameObject = null;
	public UILabel noticeLabel = null;
	public UISprite noticeBgSprite = null;
	public string phoenixDownIconName;
	public string magicStoneIconName;
	public string phoenixDownNoticeText;
	public string magicStoneNoticeText;
	
	public Color enableIconColor = Color.white;
	public Color disableIconColor = Color.gray;
	public GameObject[] playerArrowObjects = new GameObject[0];
	public GameObject[] friendArrowObjects = new GameObject[0];
	
	private bool dragging = false;
	private int lastItemCount = 0;
	
	public bool Dragging
	{
		get { return dragging; }
		set { dragging = value; }
	}
	
	// レヴィアル出来る？
	public bool EnableRevial
	{
		get
		{
			// フェニックスの尾を所有していない場合
			if(PhoenixDownCount < 1)
			{
				// 魔晶石で蘇生する場合
				if(MagicStoneCount < Ixrelin.Db.Api.GetBattleContinueCost())
				{
					// 魔晶石が足りない
					return false;
				}
			}

			return Ixrelin.Party.Api.IsEnableRevival();
		}
	}

	void Awake()
	{
		if(subItemLabel != null)
		{
			// Writes the revive cost once; the sub item shown in stone mode displays it.
			subItemLabel.text = Ixrelin.Db.Api.GetBattleContinueCost().ToString();
		}
	}

	void Update () 
	{
		int currentPhoenixDownCount = PhoenixDownCount;
		int currentMagicStoneCount = MagicStoneCount;
		
		if(mainItemSprite != null)
		{
			if(EnableRevial)
			{
				mainItemSprite.color = enableIconColor;
			}
			else
			{
				mainItemSprite.color = disableIconColor;
			}
		}
		
		// Tickets take priority. subItemObject (the cost label) is visible only when stones would
		// be spent.
		if(currentPhoenixDownCount > 0)
		{
			if(itemCountSprite != null && itemCountSprite.spriteName != phoenixDownIconName)
			{
				itemCountSprite.spriteName = phoenixDownIconName;
			}
			// Writes the label only when the count changes, not every frame.
			if(currentPhoenixDownCount != CurrentItemCount)
			{
				CurrentItemCount = currentPhoenixDownCount;
			}
			if(subItemObject != null)
			{
				subItemObject.SetActive(false);
			}
		}
		else
		{
			if(itemCountSprite != null && itemCountSprite.spriteName != magicStoneIconName)
			{
				itemCountSprite.spriteName = magicStoneIconName;
			}
			if(currentMagicStoneCount != CurrentItemCount)
			{
				CurrentItemCount = currentMagicStoneCount;
			}
			if(subItemObject != null)
			{
				subItemObject.SetActive(true);
			}
		}
	}

	void LateUpdate()
	{
		if(itemCountLabel != null)
		{
			if(Ixrelin.Db.Api.GetMainMenuSwitch())
			{
				// Shifts the label's parent by the label's unused width. For example, a width of
				// 100 with a printed width of 60 gives x = 40.
				itemCountLabel.transform.parent.localPosition = new Vector3 (itemCountLabel.width - itemCountLabel.printedSize.x, 0, 0);
			}
			else
			{
				itemCountLabel.transform.parent.localPosition = Vector3.zero;
			}
		}
	}

	void OnPress(bool pressed)
	{
		if(pressed)			
		{
			// OnDrag checks this flag, so the icon follows the finger only when EnableRevial held
			// at the moment of the press.
			dragging = EnableRevial;
			if(redFrameObject != null)
			{
				redFrameObject.SetActive(dragging);
			}
			if(noticeLabel != null)
			{
				// Picks the notice by the same ticket-first rule that Update uses, then sizes the
				// background to the printed text.
				Ixrelin.Gui.Util.SetText(noticeLabel,Ixrelin.Gui.Util.GetGuiText((PhoenixDownCount > 0)?phoenixDownNoticeText:magicStoneNoticeText),true);
				if(noticeBgSprite != null)
				{
					noticeBgSprite.width = (int)noticeLabel.printedSize.x;
					noticeBgSprite.height = (int)noticeLabel.printedSize.y;
				}
			}
			ShowArrows(playerArrowObjects, PlayerDead);
			ShowArrows(friendArrowObjects, FriendDead);
		}
		else
		{
			if(redFrameObject != null)
			{
				redFrameObject.SetActive(false);
			}

			dragging = false;
		}
	}

	void OnDrag (Vector2 delta)
	{
		if(dragging)
		{
			if(dragObject != null )
			{
				// ドラッグアイコンの現在位置		
				dragObject.transform.position = GuiManager.Instance.GetCamera().ScreenToWorldPoint(UICamera.currentTouch.pos);
			}
		}
	}

	void OnDragEnd ()
	{
		if(dragObject != null )
		{
			// ドラッグアイコンを元の位置に戻す		
			dragObject.transform.localPosition = Vector3.zero;
		}
		dragging =  false;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		dragging =  false;
		// Resetting to -1 makes the next Update rewrite the label for any count of 0 or more.
		lastItemCount = -1;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}


	//開いている状態でセーブがあったとき用
	
	private int CurrentItemCount
	{
		get
		{
			return lastItemCount;
		}
		set
		{
			if(itemCountLabel != null)
			{
				// The label is clamped, but lastItemCount keeps the raw value. For example, 123456
				// shows as "x99999+" and -3 shows as "x0". lastItemCount is stored only when
				// itemCountLabel exists.
				int val = Mathf.Clamp(value,0,99999);
				if(value > 99999 )
				{
					itemCountLabel.text = "x"+ val + "+";
				}
				else
				{
					itemCountLabel.text = "x"+ val;
				}
				lastItemCount = value;
			}
		}
	}
	
	// 所有数情報を見に行く
	private int PhoenixDownCount
	{
		get
		{
			return (int)Ixrelin.Db.Api.getTicketCount( Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_RAISE);
		}
	}
	
	private int MagicStoneCount
	{
		get
		{
			return Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.MagicStone);
		}
	}
	
	// プレイヤーが死んでいるか？
	private bool PlayerDead
	{
		get
		{
			BattleActor actor = BattleManager.Instance.GetSelfActor();
			if(actor != null)
			{
				return Ixrelin.Party.Api.IsEnableRevivalSlot(actor.PartySlot);
			}
			// With no self actor, the player arrows are shown.
			return true;
		}
	}
	
	// 友だちが死んでいるか？
	private bool FriendDead
	{
		get
		{
			List<BattleActor> multiList = BattleManager.Instance.GetMultiBattleActorList();
			// An empty list also counts as true. Otherwise, any non-null actor outside slot 0 that
			// can be revived makes it true.
			if(multiList.Count > 0)
			{
				bool result = false;
				for(int i = 0; i < multiList.Count;i++)
				{
					if(multiList[i] != null && multiList[i].PartySlot != 0 && Ixrelin.Party.Api.IsEnableRevivalSlot(multiList[i].PartySlot))
					{
						result = true;
						break;
					}
				}

				return result;
			}
			return true;
		}
	}
	
	static void ShowArrows(GameObject[] arrows, bool show)
	{
		for(int i = 0; i < arrows.Length; i++)
		{
			if(arrows[i] != null)
			{
				if(show)
				{
					arrows[i].SetActive(true);
					TweenAlpha tween = arrows[i].GetComponent<TweenAlpha>();
					if(tween != null)
					{
						// Toggle flips a reversed tween to forward. Sample(0) and ResetToBeginning
						// then restart the fade from its start on every press.
						if(tween.direction == AnimationOrTween.Direction.Reverse)
						{
							tween.Toggle();
						}
						tween.Sample(0.0f, false);
						tween.ResetToBeginning();
						tween.PlayForward();
					}
				}
				else
				{
					arrows[i].SetActive(false);
				}
			}
		}
	}
}
