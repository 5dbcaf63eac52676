/*
 * Shows an item or equipment reward dialog. OnStartProduct fills the header and detail texts,
 * caches the icon sprite and name label, and sets a placeholder icon. The first update adds an
 * effect chosen by action type, a sound, and the OK button. While waiting, the icon and message
 * are rebuilt every frame, either from item (a string record) or, when item is null, from
 * equipmentId (a hashed record). On OK, money-like goods add their count to the field menu's
 * countup target before the dialog hides.
 */
using System;
using UnityEngine;
using Ixrelin.Gui;

public class GuiFieldRewardItem : GuiProduct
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
	/// Record key that is used only when item is null.
	/// </summary>
	public string equipmentId = string.Empty;

	/// <summary>
	/// When this is non-null it takes precedence over equipmentId, both for display and for the
	/// countup on OK.
	/// </summary>
	public GuiFieldRewardItem.ItemInfo item = null;
	
	private GuiFieldRewardItem.Status m_Status = GuiFieldRewardItem.Status.Init;

	/// <summary>
	/// Atlas for goods of type 4 or 11 and for every equipment icon. The other goods types use
	/// resident atlases.
	/// </summary>
	public UIAtlas atlas = null;

	public UISprite _iconSprite;
	public UILabel _detailLabel;

	/// <summary>
	/// itemName is the key into StringRecordSheet. itemCount is shown in the message and added to
	/// the counter.
	/// </summary>
	public class ItemInfo
	{
		public string itemName;
		public int itemCount;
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
	/// Caches _iconSprite and _detailLabel, which WaitSelect fills later. Until then the icon shows
	/// a placeholder and the label is empty.
	/// </summary>
	protected override void OnStartProduct()
	{
		base.OnStartProduct();
		
		GuiProduct prod = Util.GetProduct< GuiProduct >( gameObject );

		GameObject layout;
		
		layout =  prod.GetLayoutControl( "UniqueName" );
		Util.SetText(
			Util.GetComponent<UILabel>( layout, "Label_header", false ),
			Util.GetGuiText( GuiFieldRewardCard.GetTitleTextId() ), true );
		
		
		layout =  prod.GetLayoutControl( "UniqueName_07" );
		_iconSprite = Util.GetComponent< UISprite >( layout, "Sprite_Icon", false );
		_detailLabel = Util.GetComponent< UILabel >( layout, "Label_Name", false );
		
		layout =  prod.GetLayoutControl( "UniqueName_05" );
		Util.SetText(
			Util.GetComponent< UILabel >( layout, "Label_header", false ),
			Util.GetGuiText( GuiFieldRewardCard.GetDetailString() ), true );

		Util.SetSprite( _iconSprite, "icon_claer", null );
		Util.SetText( _detailLabel );
	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		Ixrelin.Common.PreciseTime lt = Ixrelin.App.Api.GetPreciseTime();
		
		switch( m_Status )
		{
		case Status.Init:
			//レイアウト生成
			{
				GuiProduct prod = Util.GetProduct< GuiProduct >( gameObject );
				prod.SetupShowHideLayoutControl( false, 0.25f, 0.25f );
				
				Ixrelin.Field.ActionInfo act = Ixrelin.Zone.Api.GetCurrentAction();
				// Field and arrival rewards get one effect, while self field and daily mission
				// rewards get another. Any other action type gets no effect.
				if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_FieldReward ||
				    act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_ArrivalReward )
				{
					Ixrelin.Effect.Api.CreateMenuEffect(
						Ixrelin.Effect.Constants.MenuEffectResident.m_housyu_001, 
						Util.ConvRangeZeroToOne( Vector2.zero ) );
				}
				else if( act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_SelfFieldReward ||
				         act.ActionType == Ixrelin.Field.ActionInfo.Type.Sequence_DailyMissionReward )
				{
					Ixrelin.Effect.Api.CreateMenuEffect(
						Ixrelin.Effect.Constants.MenuEffectResident.m_housyu_002, 
						Util.ConvRangeZeroToOne( Vector2.zero ) );
				}
				
				Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui,
				                       Ixrelin.Sound.Api.GetSoundResourceName( "Resident" ),
				                       "system_se_bonus_get",
				                       1.0f, 0, 0, false, -1, 1.0f );

				//キャプチャ前の状態にしておく
				SetupFallThroughClick( false );

				GameObject layout;
				layout =  prod.GetLayoutControl( "UniqueName_02" );
				
				GameObject goButtonOk = Util.SetUpButton( layout, gameObject, "__OnClickOK",
				                                          Util.GetGuiText( Constants.TextLabel.OK ).GetText(),
				                                               "Button" );
				if ( goButtonOk )
				{
					Util.SetUpButtonSE( goButtonOk, Constants.SoundEffectKind.system_se_decision_01 );
				}
			}
			
			m_Status = Status.WaitSelect;
			break;
			
		case Status.WaitSelect:
			
			// Defaults used on the equipment path: a count of 1 and an empty general name.
			int num = 1;
			string itemName = string.Empty;
			string generalName = string.Empty;
			if( this.item != null )
			{
				
				Ixrelin.DataSheet.StringRecordSheet.StringRecord goods = Ixrelin.DataSheet.StringRecordSheet.Find( this.item.itemName );
				int type = goods.GetIntValue1();
				// The record's first int value picks the icon atlas. For example, type 15 selects
				// ResidentAtlas2, type 4 uses the caller's atlas, and a type such as 7 falls to
				// ResidentIcon.
				switch( type )
				{
				case 4:
				case 11:
					this._iconSprite.atlas = this.atlas;
					break;
				case 13:
				case 14:
				case 15:
				case 16:
				case 17:
				case 18:
					this._iconSprite.atlas = GuiManager.Instance.GetAtlas( GuiManager.AtlasResource.ResidentAtlas2 );
					break;
				default:
					this._iconSprite.atlas = GuiManager.Instance.GetAtlas( GuiManager.AtlasResource.ResidentIcon );
					break;
				}
				this._iconSprite.spriteName = goods.GetStringValue3();
				num = this.item.itemCount;
				itemName = goods.GetStringValue1();
				generalName = goods.GetStringValue2();
			}
			else
			{
				// Equipment path: the caller's atlas is applied through Util.SetAtlas, and only
				// the title is taken from the record.
				Ixrelin.DataSheet.HashedSheet.HashedRecord
				n = Ixrelin.DataSheet.HashedSheet.Find( this.equipmentId );
				Util.SetAtlas(_iconSprite, this.atlas );
				itemName = n.GetTitle();
			}
			// The message template receives, in order, the item name text, the count, and the
			// general name text. An item with a count of 3 passes "3" as the second argument.
			string strTutorialMessage = string.Format( Util.GetGuiText( "$area_msg_018" ).GetText() ,	Util.GetGuiText( itemName ).GetText(), num.ToString(), Util.GetGuiText( generalName ).GetText() );
			Util.SetText( this._detailLabel, Util.GetGuiText( strTutorialMessage ), true );
			break;
			
		case Status.Hide:
			// Unlike the card dialog, hiding does not clear the icon atlas.
			m_Status = Status.WaitHide;
			break;
			
		case Status.WaitHide:
			//完全に消えたら
			if (IsHideLoop != false)
			{
				//表示をやめた後の破棄の保証機能
				m_bHideDestroy = true;
				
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

		if(item != null)
		{
			GuiFieldMenu field_menu = Api.GetFieldMenu();
			Ixrelin.DataSheet.StringRecordSheet.StringRecord goods = Ixrelin.DataSheet.StringRecordSheet.Find( this.item.itemName );
			// A missing record skips the countup but still lets the dialog close.
			if( goods != null ) 
			{
				// This uses GetIntValue, which is a different field from the GetIntValue1 used for
				// the icon. A value of 3 raises the MagicStone target and 2 raises Gil, each over
				// 1.0f. For example, a target of 100 plus a count of 50 becomes 150.
				if( goods.GetIntValue() == 3 )
				{
					field_menu.SetCountup( GuiFieldMenu.CountupType.MagicStone, 
					                       field_menu.GetCountupTarget( GuiFieldMenu.CountupType.MagicStone ) + (uint)(item.itemCount), 1.0f );
				}
				else if( goods.GetIntValue() == 2 )
				{
					field_menu.SetCountup( GuiFieldMenu.CountupType.Gil,
					                       field_menu.GetCountupTarget( GuiFieldMenu.CountupType.Gil ) + (uint)(item.itemCount), 1.0f );
				}
			}
		}

		//状態を遷移
		m_Status = Status.Hide;
		Hide();
	}
	
	//画面タッチで呼ばれる
	protected override void OnFallThroughClick()
	{
		Util.ConsoleLog( MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty ); 
	}
}
