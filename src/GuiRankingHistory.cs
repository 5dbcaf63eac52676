/*
 * Shows the player's own past results for the event or weekly ranking in a popup driven by a
 * per-frame state machine. The Init step fills up to two result panels from the ranking's
 * myRecords. It shows a no-result text when neither panel has data, then starts the show
 * animation. WaitShow and WaitHide poll that animation. The close button only acts in WaitSelect,
 * and OnDestroyProduct tells GuiManager the previous menu can finish.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Db;
using System;
using Api = Ixrelin.Gui.Api;

public class GuiRankingHistory : GuiProduct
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
	
	#endregion

	public override void Init ( Api.CreateInstanceArg tag )
	{
		base.Init(tag);

	}
	
	protected override void OnStartProduct ()
	{
		//クリックを貫通させない
		SetupFallThroughClick(false);
		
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

			//アクションボタンの登録
			GameObject cancel_button = GetLayoutControl("UniqueName_02");
			GameObject s_Button = Util.SetUpButton(cancel_button, gameObject, "__OnClickClose", new GuiText("$sys_answer_01").GetText(), "Button");	
			Util.SetUpButtonSE(s_Button,Constants.SoundEffectKind.system_se_decision_01);
			
			//タイトルテキスト
			GameObject textTitle = GetLayoutControl("UniqueName");
			UILabel TextTitleLabel = Util.GetComponent<UILabel>( textTitle,"Label_header",false);
			Util.SetText(TextTitleLabel, Util.GetGuiText("$rank_p_rnk"), true);
			
			// ranking info
			DbManager.RankingData ranking = DbManager.Instance.EventRanking;
			if ( GuiManager.Instance.menuMode == GuiManager.MenuMode.WeeklyRanking )
			{
				ranking = DbManager.Instance.WeeklyRanking;
			}
			
			// player ranking
			GameObject[] rankguis = new GameObject[]
			{
				GetLayoutControl("UniqueName_04"),
				GetLayoutControl("UniqueName_05"),
			};
			
			// Title text ids matched by position to the panels above, read as beforeText[rgarr -
			// 1].
			string[] beforeText = new string[]
			{
				"$rank_before",
				"$rank_before2",
			};
			
			UILabel label;
			bool isFindResult = false;
			// Starts at 1, so panel 1 shows myRecords[1] and panel 2 shows myRecords[2];
			// myRecords[0] is never displayed here.
			int rgarr = 1;
			foreach( GameObject rg in rankguis )
			{
				// A panel is hidden when its record is missing, has a rank of 0 or less, or has no
				// title text. For example, with myRecords.Count of 2, panel 1 shows myRecords[1]
				// and panel 2 is hidden because 2 <= 2.
				if ( ranking.myRecords.Count <= rgarr || ranking.myRecords[rgarr].rank <= 0 || beforeText.Length+1 <= rgarr )
				{
					Util.SetWidgetEnable(rg, false, true);
				}
				else
				{
					isFindResult = true;
					
					// title
					label = Util.GetComponent<UILabel>( rg, "Label_Title" );
					Util.SetText( label, Util.GetGuiText(beforeText[rgarr-1]) );
					
					// rank
					label = Util.GetComponent<UILabel>( rg, "Label_RankTitle" );
					Util.SetText( label, Util.GetGuiText("$rank_ranking") );
					
					// score
					label = Util.GetComponent<UILabel>( rg, "Label_ScoreTitle" );
					Util.SetText( label, Util.GetGuiText("$rank_bscr") );
					
					// turn
					label = Util.GetComponent<UILabel>( rg, "Label_TurnTitle" );
					// Turn labels are optional in the layout, so a missing one is skipped instead
					// of written.
					if ( label != null )
					{
						Util.SetText( label, Util.GetGuiText("$rank_gcnt") );
					}
					
					// record
					label = Util.GetComponent<UILabel>( rg, "Label_Score" );
					Util.SetText( label, Util.GetGuiText( ranking.myRecords[rgarr].score.ToString() ) );
					
					// rank
					label = Util.GetComponent<UILabel>( rg, "Label_Rank" );
					Util.SetText( label, Util.GetGuiText( ranking.myRecords[rgarr].rank.ToString() ) );
					
					// turn
					label = Util.GetComponent<UILabel>( rg, "Label_Turn" );
					if ( label != null )
					{
						Util.SetText( label, Util.GetGuiText( ranking.myRecords[rgarr].count.ToString() ) );
					}
				}
				
				++rgarr;
			}
			
			// The no-result text appears only when both panels were hidden.
			if ( !isFindResult )
			{
				GameObject textLableObj = GetLayoutControl("TextLabel");
				UILabel textLable = Util.GetComponent<UILabel>( textLableObj,"Label_header",false);
				Util.SetText(textLable, Util.GetGuiText("$rnk_null"), true);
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
			// End has no case, so after the hide finishes only the base status HideLoop moves
			// things on.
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
	/// Returns true to block input. With CompareStep false the step check is skipped and only the
	/// Android back key to home blocks; the close button passes true, so it acts only in
	/// WaitSelect.
	/// </summary>
	bool _IsUserDisable (bool CompareStep)
	{
		if ( CompareStep && m_Status != Status.WaitSelect )
			return true;
		
		if ( GuiManager.Instance.IsAndroidBackKeyToHome () == true)
			return true;
		
		return false;
	}
	
	private void __OnClickClose ()
	{
		Util.ConsoleLog (!MainLoop.IsTTY() ? string.Empty : "__OnClickClose()");
		
		if (true == _IsUserDisable (true))
			return;

		m_Status = Status.Hide;
	}
	
	protected override void OnFallThroughClick ()
	{
		Util.ConsoleLog (!MainLoop.IsTTY() ? string.Empty : "__OnFallThroughClick");
	}

}
