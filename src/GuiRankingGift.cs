/*
 * Shows the reward tiers of the event or weekly ranking as a popup driven by a per-frame state
 * machine. The Init step picks the ranking from the menu mode and sets up the title and close
 * button. It adds one gift item per border score, then starts the show animation. WaitShow and
 * WaitHide poll that animation, and only in WaitSelect does the close button act. After the hide,
 * m_bHideDestroy is set and the base status becomes HideLoop; OnDestroyProduct then tells
 * GuiManager the previous menu can finish.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Db;
using System;
using Api = Ixrelin.Gui.Api;

//プレゼント受取画面
public class GuiRankingGift : GuiProduct
{
	enum Status
	{
		Init,
		WaitShow,
		WaitSelect,
		Hide,
		WaitHide,
		End,
	}
	
	#region private_variable
	
	private Status m_Status = Status.Init;
	
	private GuiGiftItemList _itemList = null;
	
	#endregion

	public override void Init ( Api.CreateInstanceArg tag )
	{
		base.Init(tag);

	}
	
	protected override void OnStartProduct ()
	{
		//クリックを貫通させない
		SetupFallThroughClick(false);
		
		//depth
		m_FallThroughCollisionMask.SetDepth(50);
		
		m_bIsSkipShowAction = true;
		
		base.OnStartProduct ();
	}

	protected override void OnDestroyProduct ()
	{
		base.OnDestroyProduct();
		
		GuiManager.Instance.SetPrevMenuFinish();
	}
	
	protected override void OnUpdateProduct ()
	{
		base.OnUpdateProduct ();
		
		switch(m_Status)
		{
		case Status.Init:
			
			GuiProduct prd = Util.GetProduct<GuiProduct>(gameObject);
			
			// ranking info
			bool isWeeklyRanking = false;
			// Event ranking is the default; only the WeeklyRanking menu mode swaps in the weekly
			// data, which also picks the weekly title and is passed to every item.
			DbManager.RankingData ranking = DbManager.Instance.EventRanking;
			if ( GuiManager.Instance.menuMode == GuiManager.MenuMode.WeeklyRanking )
			{
				isWeeklyRanking = true;
				ranking = DbManager.Instance.WeeklyRanking;
			}
			
			//アクションボタンの登録
			GameObject cancel_button = GetLayoutControl("UniqueName_02");
			GameObject s_Button = Util.SetUpButton(cancel_button, gameObject, "__OnClickClose", new GuiText("$sys_answer_01").GetText(), "Button");	
			Util.SetUpButtonSE(s_Button,Constants.SoundEffectKind.system_se_decision_01);
			
			//タイトルテキスト
			GameObject textTitle = GetLayoutControl("UniqueName");
			UILabel TextTitleLabel = Util.GetComponent<UILabel>( textTitle,"Label_header",false);
			Util.SetText(TextTitleLabel, Util.GetGuiText(isWeeklyRanking ? "$rank_p_ttl02" : "$rank_p_ttl01"), true);

			//プレゼントリスト
			GameObject itemLayout = GetLayoutControl("UniqueName_10");
			_itemList = itemLayout.AddComponent<GuiGiftItemList>();
			_itemList.Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_RankingGift.ToString()));

			// One item per border score, indexed from 0; a ranking with three border scores yields
			// items 0, 1 and 2.
			for ( int i = 0; i < ranking.borderScores.Count; i++ )
			{
				GuiGiftItemList.Item item = new GuiGiftItemList.Item(i, ranking, isWeeklyRanking);
				_itemList.AddItem(item);
			}
			Util.SetActive(itemLayout,false);//再配置を行うため一回非表示
			Util.SetActive(itemLayout,true);

			//プレゼント0
			GameObject zeroTextTitle = GetLayoutControl("TextLabel");
			UILabel zeroTextLabel = Util.GetComponent<UILabel>(zeroTextTitle,"Label_header",false);
			// The empty-list text is only written when there are no border scores; otherwise the
			// label is left as the layout has it.
			if( ranking.borderScores.Count <= 0 )
			{
				Util.SetText(zeroTextLabel, Util.GetGuiText("$rnk_item_null"), true);
			}
			
			//サウンド
			Api.PlaySE(Constants.SoundEffectKind.system_se_window_in, false);
			
			//show
			prd.SetupShowHideLayoutControl( false, 0.25f, 0.25f );
			prd.ShowHideLayoutControl( true, false );
			
			m_Status = Status.WaitShow;
			
			break;
		case Status.WaitShow:
			GuiProduct prd_ = Util.GetProduct<GuiProduct>(gameObject);
			// The popup only reaches WaitSelect after the show animation ends, so clicks during it
			// are ignored by _IsUserDisable.
			if ( true == prd_.IsShowHideLoopLayoutControl( true ) )
			{
				m_Status = Status.WaitSelect;
			}
			break;
		case Status.WaitSelect:
			
			break;
		case Status.Hide:
			
			GuiProduct prd__ = Util.GetProduct<GuiProduct>(gameObject);
			
			Util.SetActive(gameObject,false);
			Util.SetActive(gameObject,true);
			
			prd__.ShowHideLayoutControl( false, false );
			
			m_Status = Status.WaitHide;
			
			break;
		case Status.WaitHide:
			
			GuiProduct prd___ = Util.GetProduct<GuiProduct>(gameObject);
			// End has no case, so once the hide is done this machine does nothing more and the
			// base status takes over.
			if ( true == prd___.IsShowHideLoopLayoutControl( false ) )
			{
				m_bHideDestroy = true;
				
				m_BaseStatus = BaseStatus.HideLoop;
				
				m_Status = Status.End;
			}
			
			break;
		}
	}
	
	/// <summary>
	/// Returns true to block input in every step except WaitSelect, and also while GuiManager
	/// reports the Android back key going home.
	/// </summary>
	bool _IsUserDisable ()
	{
		if ( m_Status != Status.WaitSelect )
			return true;
		
		if ( GuiManager.Instance.IsAndroidBackKeyToHome () == true)
			return true;
		
		return false;
	}
	
	private void __OnClickClose ()
	{
		Util.ConsoleLog (!MainLoop.IsTTY() ? string.Empty : "__OnClickClose()");
		
		if (true == _IsUserDisable ())
			return;

		m_Status = Status.Hide;
	}
	
	protected override void OnFallThroughClick ()
	{
		Util.ConsoleLog (!MainLoop.IsTTY() ? string.Empty : "__OnFallThroughClick");
	}

}
