/*
 * Shows a card reward dialog whose title and detail text depend on the type of the current zone
 * action. The layout is built once on the first update. The dialog then waits for the OK button
 * and fades out. m_Status is the only state shared between the per-frame OnUpdateProduct and the
 * __OnClickOK handler: Init → WaitSelect → Hide → WaitHide → End. The caller supplies cardTextId
 * and atlas, and atlas may arrive after the dialog is already showing. GetTitleTextId and
 * GetDetailString are public statics, so GuiFieldRewardItem uses the same title and detail rules.
 */
using System;
using UnityEngine;
using Ixrelin.Gui;

public class GuiFieldRewardCard : GuiProduct
{
	private enum LayoutControl
	{
		Title = 0,
		GetItem,
		Card,
		Treasure,
		BattleCount,
		Max,
	}

	/// <summary>
	/// Text id for the card title label. It is read only once, in the Init step, so it must be set
	/// before the first update.
	/// </summary>
	public string cardTextId = string.Empty;

	private GuiFieldRewardCard.Status m_Status = GuiFieldRewardCard.Status.Init;

	/// <summary>
	/// Card thumbnail found during Init. WaitSelect assigns the caller's atlas to it and Hide
	/// clears that atlas.
	/// </summary>
	UISprite _thumnailSprite;

	public class Item : GuiBaseList.Item
	{
		public Item( int idx ) : base()
		{
			m_Index = idx;
		}
		
		public override void OnUpdate()
		{
		}

		int m_Index = 0;
	}

	private enum Status
	{
		Init,
		ShowTreasure,
		WaitSelect,
		Hide,
		WaitHide,
		End,
	}

	/// <summary>
	/// While this is null the thumbnail keeps whatever atlas it has. Once set, it is applied on
	/// every WaitSelect frame, so a late assignment still shows up.
	/// </summary>
	public UIAtlas atlas = null;

	/// <summary>
	/// Maps the current action type to a title text id: FieldReward and ArrivalReward share one id,
	/// and SelfFieldReward and DailyMissionReward each have their own. Any other type yields an
	/// empty string.
	/// </summary>
	public static string GetTitleTextId()
	{
		Ixrelin.Field.ActionInfo act = Ixrelin.Zone.Api.GetCurrentAction();
		string txtTitle = string.Empty;
		if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_FieldReward ||
		    act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_ArrivalReward )
		{
			txtTitle = "$msg_title_012";
		}
		else if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_SelfFieldReward )
		{
			txtTitle = "$msg_title_014";
		}
		else if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_DailyMissionReward )
		{
			txtTitle = "$msg_title_013";
		}
		return txtTitle;
	}

	/// <summary>
	/// Builds the detail line from the current action. Field and arrival rewards format a template
	/// with the name of the target gadget's record. Self field rewards use the action's spot id
	/// text, and daily missions use a fixed text. Any other type returns an empty string.
	/// </summary>
	public static string GetDetailString()
	{
		Ixrelin.Field.ActionInfo act = Ixrelin.Zone.Api.GetCurrentAction();
		string detailTxt = string.Empty;
		if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_FieldReward ||
		    act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_ArrivalReward )
		{
			Ixrelin.DataSheet.RecordSheet10.DataRecord spot = Ixrelin.Field.Api.GetElementGadget( Ixrelin.Field.Api.GetTargetGadgetName() );
			detailTxt = string.Format( Util.GetGuiText( "$area_msg_015" ).GetText(), Util.GetGuiText( spot.GetName() ).GetText() );
		}
		else if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_SelfFieldReward )
		{
			string sp = act.GetElementAction().GetSpotId();
			// An empty spot id falls back to a generic area message instead of looking up empty
			// text.
			if( sp.Length > 0 )
			{
				detailTxt = Util.GetGuiText( sp ).GetText();
			}
			else
			{
				detailTxt = Util.GetGuiText( "$area_msg_016" ).GetText();
			}
		}
		else if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_DailyMissionReward )
		{
			detailTxt = Util.GetGuiText( "$rw_msg_daily" ).GetText();
		}
		return detailTxt;
	}

	protected override void OnStartProduct()
	{
		base.OnStartProduct();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		Ixrelin.Common.PreciseTime lt = Ixrelin.App.Api.GetPreciseTime();
		
		switch( m_Status )
		{
		// Init runs only on the first update because the status moves to WaitSelect in the same
		// frame.
		case Status.Init:
			//レイアウト生成
			{
				GuiProduct prod = Util.GetProduct< GuiProduct >( gameObject );
				prod.SetupShowHideLayoutControl( false, 0.25f, 0.25f );
				
				GameObject layout;
				
				layout = prod.GetLayoutControl( "UniqueName_01" );
				_thumnailSprite = Util.GetComponent< UISprite >( layout, "Sprite_Card", false );
				
				layout =  prod.GetLayoutControl( "UniqueName" );
				Util.SetText(
					Util.GetComponent<UILabel>( layout, "Label_header", false ),
					Util.GetGuiText( GetTitleTextId() ), true );
				
				layout =  prod.GetLayoutControl( "UniqueName_05" );
				Util.SetText( 
					Util.GetComponent< UILabel >( layout, "Label_Title", false ),
					Util.GetGuiText( this.cardTextId ), true );
				
				layout =  prod.GetLayoutControl( "UniqueName_04" );
				Util.SetText(
					Util.GetComponent< UILabel >( layout, "Label_header", false ),
					Util.GetGuiText( GetDetailString() ), true ); 
				
				layout =  prod.GetLayoutControl( "UniqueName_02" );
				// The handler is named by the string "__OnClickOK", so that string and the method
				// name must stay in step.
				GameObject goButtonOk = Util.SetUpButton( layout, gameObject, "__OnClickOK",
				                                               Util.GetGuiText( Constants.TextLabel.OK ).GetText(),
				                                               "Button" );
				// The decision sound is attached only when the button setup returned an object.
				if ( goButtonOk )
				{
					Util.SetUpButtonSE( goButtonOk, Constants.SoundEffectKind.system_se_decision_01 );
				}
			}
			
			//エフェクト
			Ixrelin.Effect.Api.CreateMenuEffect(
				Ixrelin.Effect.Constants.MenuEffectResident.m_housyu_003, 
				Util.ConvRangeZeroToOne( Vector2.zero ) );
			
			Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui,
			                       Ixrelin.Sound.Api.GetSoundResourceName( "Resident" ),
			                       "system_se_bonus_get",
			                       1.0f, 0, 0, false, -1, 1.0f );
			
			//キャプチャ前の状態にしておく
			SetupFallThroughClick( false );
			
			m_Status = Status.WaitSelect;
			break;
			
		// The thumbnail atlas is reassigned every frame in this state, which picks up an atlas
		// supplied after Init.
		case Status.WaitSelect:
			if( atlas != null )
			{
				Util.SetAtlas(_thumnailSprite, this.atlas);
			}
			break;
			
		// This state lasts one frame. It clears the thumbnail atlas, then waits for the hide to
		// finish.
		case Status.Hide:
			m_Status = Status.WaitHide;
			Util.SetAtlas( _thumnailSprite, null );
			break;
			
		case Status.WaitHide:
			//完全に消えたら
			if( IsHideLoop != false )
			{
				//表示をやめた後の破棄の保証機能
				m_bHideDestroy = true;
				
				// End has no case, so updates after this do nothing.
				m_Status = Status.End;
			}
			break;
		}
	}

	//決定ボタン押し時
	void __OnClickOK()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickOK" : string.Empty ); 
		//デバッグ情報の表示
		
		//ここに到達２度はしないと思うが、念のため
		if( m_Status != Status.WaitSelect )
		{
			return;
		}
		
		//状態を遷移
		m_Status = Status.Hide;
		
		// The status is changed before Hide() is called, so the guard above already rejects any
		// further clicks.
		Hide();
	}
	
	//画面タッチで呼ばれる
	protected override void OnFallThroughClick()
	{
		// Only logs, so tapping outside the dialog does not close it; the OK button is the only
		// way out.
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty ); 
	}
}
