/*
 * Shows a popup with the player's result from the last weekly, event or Facebook weekly ranking.
 * OnUpdateProduct runs a state machine once per frame: it queues the network command for the
 * chosen type and waits until its task id is gone. It then reads the matching DbManager ranking
 * and either builds the popup or goes straight to teardown when the player has no valid entry.
 * Building fills the rank, score, count and reward labels and a scrollable list of ranking rows,
 * and scrolls the list toward the player's row. The OK button moves WaitSelect to Hide, after
 * which the popup is hidden and destroyed and a client save command is queued.
 */
using System;
using System.Linq;
using Ixrelin;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Gui;
using UnityEngine;

public class GuiRankingDecision : GuiProduct
{
	/// <summary>
	/// Selects which ranking the popup reads; the enum values are fixed numbers.
	/// </summary>
	public class Param
	{
		public enum RankingType
		{
			Weekly = 0,
			Event = 1,
			FacebookWeekly = 2,
		}

		public RankingType rankingType;

		public Param(RankingType type)
		{
			this.rankingType = type;
		}
	}

	/// <summary>
	/// Creation argument that carries Param and places the popup at the MessageBox sort layer.
	/// </summary>
	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public GuiRankingDecision.Param m_Param;

		public CreateInstanceArg(GuiRankingDecision.Param param) : base(Constants.SortId.MessageBox, null, null)
		{
			this.m_Param = param;
		}
	}

	private enum Status
	{
		Network = 0,
		NetworkWait = 1,
		Create = 2,
		WaitShow = 3,
		WaitSelect = 4,
		Hide = 5,
		WaitHide = 6,
		Destory = 7,
		End = 8,
	}

	private Status m_Status = Status.Network;

	private Param m_Param;

	/// <summary>
	/// Gives the DbManager ranking for the selected type, or null for any value outside the three
	/// listed.
	/// </summary>
	private DbManager.RankingData TargetRankingData
	{
		get
		{
			DbManager.RankingData result = null;
			switch (this.m_Param.rankingType)
			{
			case Param.RankingType.Weekly:
				result = DbManager.Instance.LastWeeklyRanking;
				break;
			case Param.RankingType.Event:
				result = DbManager.Instance.LastEventRanking;
				break;
			case Param.RankingType.FacebookWeekly:
				result = DbManager.Instance.LastWeeklyRankingFacebook;
				break;
			}
			return result;
		}
	}

	private GameObject popupObject;

	private GuiRankingItemList _itemList;

	private UIScrollBar _scrollBar;

	private float _scrollValue;

	/// <summary>
	/// Id of the queued ranking command, polled in NetworkWait.
	/// </summary>
	private uint _taskid;

	private float timer;

	public GuiRankingDecision()
		: base()
	{
	}

	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		CreateInstanceArg createInstanceArg = (CreateInstanceArg)tag;
		base.Init(createInstanceArg);
		this.m_Param = createInstanceArg.m_Param;
		this.m_bIsCanFocus = true;
	}

	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Always false, so tab buttons are off while this popup is open.
		return false;
	}

	protected override void OnStartProduct()
	{
		// Set before the base call so that base.OnStartProduct already sees the skip flag.
		base.m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		switch (this.m_Status)
		{
		case Status.Network:
			this.timer = 0f;
			switch (this.m_Param.rankingType)
			{
			case Param.RankingType.Weekly:
				// Each ranking type queues its own command through the same coordinator command.
				this._taskid = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg(Ixrelin.Network.NetworkManager.execLastWeeklyRanking, null));
				break;
			case Param.RankingType.Event:
				this._taskid = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg(Ixrelin.Network.NetworkManager.execLastEventRanking, null));
				break;
			case Param.RankingType.FacebookWeekly:
				this._taskid = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg(Ixrelin.Network.NetworkManager.execLastFacebookRanking, null));
				break;
			}
			this.m_Status = Status.NetworkWait;
			break;
		case Status.NetworkWait:
			// The command counts as finished once its task id no longer exists; this state has no
			// time limit.
			if (!Ixrelin.App.Api.IsExistTaskId(this._taskid))
			{
				DbManager.RankingData targetRankingData = this.TargetRankingData;
				// Requires ranking data, at least one own record and one ranking row, and a
				// positive rank in the first row; otherwise the popup is skipped but Destory still
				// queues the client save.
				if (targetRankingData != null && targetRankingData.myRecords.Count > 0 && targetRankingData.myRanking.Count > 0 && targetRankingData.myRanking[0].rank > 0)
				{
					this.m_Status = Status.Create;
				}
				else
				{
					this.m_Status = Status.Destory;
				}
			}
			break;
		case Status.Create:
		{
			this.popupObject = base.CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutLoginRankingWindow.ToString(), "RankingDecision", new CreateControlInstanceArg(base.gameObject, 1));
			GuiProduct product = Util.GetProduct<GuiProduct>(this.popupObject);
			product.ShowHideLayoutControl(true, false);
			DbManager.RankingData targetRankingData2 = this.TargetRankingData;
			Util.SetText(Util.GetComponent<UILabel>(product.GetLayoutControl("UniqueName"), "Label_header", false), new GuiText("$rank_exp01ed"), true);
			// Default title key; for event rankings it is replaced by the material of the first
			// SheetData2 record whose cost is 2 and whose end time value equals
			// _eventRankingPreviewId.
			string text = "$rank_type02";
			if (this.m_Param.rankingType == Param.RankingType.Event)
			{
				foreach (SheetData2.DataRecord value in SheetData2.GetRecords())
				{
					if (value.GetCost() == 2 && value.GetEndTimeValue() == (long)DbManager.Instance._eventRankingPreviewId)
					{
						text = value.GetMaterial();
						break;
					}
				}
			}
			Util.SetText(Util.GetComponent<UILabel>(product.GetLayoutControl("UniqueName_07"), "Label_Title", false), new GuiText(text), true);
			GameObject layoutControl = product.GetLayoutControl("UniqueName_04");
			GameObject info = Util.FindAllChildrenGameObject(layoutControl, "Infor", false);
			GameObject gift = Util.FindAllChildrenGameObject(layoutControl, "Gift", false);
			// The displayed rank comes from myRecords[0], whereas the gate above checked
			// myRanking[0].rank.
			int rank = targetRankingData2.myRecords[0].rank;
			Util.SetText(Util.GetComponent<UILabel>(info, "Label_RankTitle", false), new GuiText("$rank_rnk"), true);
			Util.SetText(Util.GetComponent<UILabel>(info, "Label_Rank", false), new GuiText(rank.ToString()), true);
			if (this.m_Param.rankingType == Param.RankingType.Event)
			{
				Util.SetText(Util.GetComponent<UILabel>(info, "Label_TurnTitle", false), new GuiText("$rank_gcnt"), true);
				Util.SetText(Util.GetComponent<UILabel>(info, "Label_Turn", false), new GuiText(targetRankingData2.myRecords[0].count.ToString()), true);
			}
			else
			{
				Util.SetActive(Util.FindAllChildrenGameObject(info, "Label_TurnTitle", false), false);
				Util.SetActive(Util.FindAllChildrenGameObject(info, "Label_Turn", false), false);
			}
			Util.SetText(Util.GetComponent<UILabel>(info, "Label_ScoreTitle", false), new GuiText("$rank_bscr"), true);
			Util.SetText(Util.GetComponent<UILabel>(info, "Label_Score", false), new GuiText(targetRankingData2.myRecords[0].score.ToString()), true);
			// Picks the first border whose rank is at least the player's rank; with borders 10,
			// 100, 1000 and rank 57 that is index 1. If no border qualifies, num stays -1 and no
			// rewards are shown.
			int num = -1;
			for (int i = 0; i < targetRankingData2.borderInfoList.Count; i++)
			{
				if (targetRankingData2.borderInfoList[i].rank >= rank)
				{
					num = i;
					break;
				}
			}
			string[] array = null;
			if (num != -1)
			{
				array = new string[targetRankingData2.borderInfoList[num].rewards.Count];
				for (int j = 0; j < targetRankingData2.borderInfoList[num].rewards.Count; j++)
				{
					// Builds the trigger-mail key as "t" plus the zero-padded five-digit id, so id
					// 42 becomes "t00042".
					array[j] = "t" + targetRankingData2.borderInfoList[num].rewards[j].trigerMailId.ToString("D5");
				}
			}
			UILabel[] array2 = new UILabel[2]
			{
				Util.GetComponent<UILabel>(gift, "Label_Gift1", false),
				Util.GetComponent<UILabel>(gift, "Label_Gift2", false)
			};
			UISprite[] array3 = new UISprite[2]
			{
				Util.GetComponent<UISprite>(gift, "Sprite_Icon1", false),
				Util.GetComponent<UISprite>(gift, "Sprite_Icon2", false)
			};
			Util.SetText(Util.GetComponent<UILabel>(gift, "Label_InfoTitle", false), new GuiText((this.m_Param.rankingType == Param.RankingType.Event) ? "$rank_p_ttl01" : "$rank_p_ttl02"), true);
			// Only two gift slots exist, so rewards after the second are not shown; a slot with no
			// reward or an empty display string gets an empty label, and a slot with no reward
			// also gets the "icon_claer" sprite.
			for (int k = 0; k < array2.Length; k++)
			{
				if (array == null || array.Length <= k)
				{
					Util.SetText(array2[k], new GuiText(string.Empty), true);
					array3[k].spriteName = "icon_claer";
					continue;
				}
				string triggerMailDisplayString = GuiGiftItemList.GetTriggerMailDisplayString(array[k]);
				if (!string.IsNullOrEmpty(triggerMailDisplayString))
				{
					Util.SetText(array2[k], new GuiText(triggerMailDisplayString), true);
					continue;
				}
				Util.SetText(array2[k], new GuiText(string.Empty), true);
				array3[k].spriteName = "icon_claer";
			}
			GameObject layoutControl2 = product.GetLayoutControl("UniqueName_06");
			Util.SetText(Util.GetComponent<UILabel>(layoutControl2, "Label_Num", false), new GuiText("$rank_ar_btn"), true);
			GameObject layoutControl3 = product.GetLayoutControl("UniqueName_01");
			UIGrid grid = Util.GetComponent<UIGrid>(layoutControl3, "UIGrid", false);
			UIScrollBar component = Util.GetComponent<UIScrollBar>(layoutControl3, "Scroll Bar", true);
			GuiRankingItemList guiRankingItemList2 = (this._itemList = layoutControl3.AddComponent<GuiRankingItemList>());
			guiRankingItemList2.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutRankingScrollItem.ToString()));
			guiRankingItemList2.scrollBar = component;
			if (this.m_Param.rankingType == Param.RankingType.Event)
			{
				guiRankingItemList2.eventRanking = true;
			}
			// Index of the signed-in user's row in myRanking, or -1; when several rows match, the
			// last one wins.
			int num2 = -1;
			for (int l = 0; l < targetRankingData2.myRanking.Count; l++)
			{
				DbManager.RankingRecordDetail rankingRecordDetail = targetRankingData2.myRanking[l];
				GuiRankingItemList.Item item = new GuiRankingItemList.Item("ranking" + rankingRecordDetail.rank, rankingRecordDetail.player, rankingRecordDetail.rank, rankingRecordDetail.score, rankingRecordDetail.count, guiRankingItemList2.eventRanking);
				guiRankingItemList2.AddItem(item);
				item.gameObject.AddComponent<GuiProduct>();
				Ixrelin.Gui.Api.SetupSort(item.gameObject, 20);
				item.Initialize();
				if (item._player.userId == Ixrelin.Db.Api.GetUserId())
				{
					num2 = l;
				}
			}
			if (num2 >= 0)
			{
				float num3 = 0f;
				// Content height is taken as 300 per row. Scrolling is set only when this exceeds
				// the clip height w. The target is the row before the player's: with 10 rows, w =
				// 900 and the player at index 5, num4 = 3000, num5 = 1200 and the value is 1200 /
				// 2100 ≈ 0.571.
				float num4 = -(num3 - 300f * (float)targetRankingData2.myRanking.Count);
				float w = guiRankingItemList2.Panel.finalClipRegion.w;
				if (num4 > w)
				{
					float num5 = -(num3 - 300f * (float)(num2 - 1));
					_scrollBar = component;
					_scrollValue = num5 / (num4 - w);
				}
			}
			GameObject layoutControl4 = product.GetLayoutControl("UniqueName_02");
			GameObject go = Util.SetUpButton(layoutControl4, base.gameObject, "__OnClickOk", "$sys_answer_01", "Button");
			Util.SetUpButtonSE(go, Constants.SoundEffectKind.system_se_decision_01);
			// Adds a collision mask for the popup once it is fully built.
			GuiManager.Instance.CreateCollisionMask(this.popupObject, false);
			this.m_Status = Status.WaitShow;
			break;
		}
		case Status.WaitShow:
			if (_scrollBar != null)
			{
				// The stored scroll value is applied again on every frame until the show animation
				// ends.
				_scrollBar.value = _scrollValue;
			}
			if (Util.GetProduct<GuiProduct>(this.popupObject).IsShowHideLoopLayoutControl(true))
			{
				this.m_Status = Status.WaitSelect;
			}
			break;
		case Status.WaitSelect:
			// Stays idle until __OnClickOk moves the machine to Hide.
			break;
		case Status.Hide:
		{
			GuiProduct product2 = Util.GetProduct<GuiProduct>(this.popupObject);
			product2.ShowHideLayoutControl(false, false);
			this.m_Status = Status.WaitHide;
			break;
		}
		case Status.WaitHide:
		{
			GuiProduct product3 = Util.GetProduct<GuiProduct>(this.popupObject);
			if (product3.IsShowHideLoopLayoutControl(false))
			{
				// The popup is destroyed through this product by name, and popupObject is cleared
				// before the move to Destory.
				product3.SetHideDestroy(true);
				Util.GetProduct<GuiProduct>(base.gameObject).DestroyControl(product3.name);
				this.popupObject = null;
				this.m_Status = Status.Destory;
			}
			break;
		}
		case Status.Destory:
			// Reached both after the popup closes and when there was no data to show; either way
			// this product hides itself and a client save with argument false is queued.
			SetHideDestroy(true);
			Hide();
			Ixrelin.App.Api.AddAsyncCommand(DbManager.execClientSaveData, false);
			this.m_Status = Status.End;
			break;
		case Status.End:
			break;
		}
	}

	private void __OnClickOk()
	{
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickOK");
		// Clicks outside WaitSelect are ignored, so a second click during hiding does not start
		// Hide again.
		if (this.m_Status == Status.WaitSelect)
		{
			this.m_Status = Status.Hide;
		}
	}
}
