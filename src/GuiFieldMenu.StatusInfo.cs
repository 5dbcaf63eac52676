/*
 * Runs the field menu's per-frame status and map work, plus the click handlers and coordinate
 * helpers it uses. _UpdateInfo skips all work while the menu is loading, building or tearing down.
 * In any other status it eases the map and view sprites and fills in the rest timer. It also
 * builds eight Countup animators once, retargets them when a refresh is due, and writes level,
 * currency and stamina labels from their current values. It then steps the teleport and
 * jump-to-player button and sequence state machines. Click handlers only set each machine's first
 * step. _holdPlayerStatus makes the display read held snapshot values instead of live database
 * values.
 */
using System;
using UnityEngine;
using Ixrelin;
using Ixrelin.Common;
using Ixrelin.Gui;
using Ixrelin.Field;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Zone;

/// <summary>
/// FieldMenuのGUIビューです。
/// </summary>
public partial class GuiFieldMenu : GuiProduct {

	/// <summary>
	/// パーティースタミナをリフレッシュする
	/// </summary>
	public void RefreshPartyStamina( float fTime = 1f )
	{
		// When _holdPlayerStatus is true, the held party values are used instead of the live ones,
		// so the shown party stamina stays frozen at the snapshot.
		int state;
		int maxstamina = ( _holdPlayerStatus == true ? _holdPartyStaminaMax : Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.MultiStaminaMax ) );
		TimeSpan addTime;
		int num = ( _holdPlayerStatus == true ? _holdPartyStamina : Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.MultiStamina ) );
		ulong holdTime = ( _holdPlayerStatus == true ? _holdPartyStaminaDecTime : DbManager.Instance._multi_staminaDecTime );

		// Current stamina (state) is derived from the stored value, the maximum and the decrement
		// time. The addTime output is not used here.
		Ixrelin.Db.Api.GetStaminaInfo( out state, maxstamina, out addTime, num, holdTime );

		// fTime is the duration passed to the countup. The periodic refresh passes 1 and
		// SetDeckType passes 0.
		SetCountup( CountupType.PartyStamina, ( uint ) state, fTime );
		SetCountup( CountupType.PartyStaminaMax, ( uint ) maxstamina, fTime );
		return;

	}

	/// <summary>
	/// Debug dump of the single-deck stamina inputs, in held and live form, followed by the
	/// single-deck stamina countup's own debug lines.
	/// </summary>
	public string[] GetDebugStaminaInfo()
	{
		var l = new System.Collections.Generic.List<string>();

		l.Add( "_holdPlayerStatus:" + _holdPlayerStatus.ToString() );
		// The "u" format gives a sortable universal date-time string.
		l.Add( "_holdStaminaDecTime:" + Ixrelin.Db.Api.GetAppLocalTimeFromTime( _holdStaminaDecTime ).ToString( "u" ) );
		l.Add( "Db._staminaDecTime:" + Ixrelin.Db.Api.GetAppLocalTimeFromTime( DbManager.Instance._staminaDecTime ).ToString( "u" ) );
		l.Add( "Db.Stamina:" + Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.Stamina ).ToString() );
		l.Add( "Db.StaminaNow:" + Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.StaminaNow ).ToString() );

		// _countup stays null until _UpdateInfo first runs in an active status. Index 1 is the
		// single-deck stamina countup.
		if( _countup != null && _countup[ 1 ] != null )
		{
			string[] strings = _countup[ 1 ].GetDebugString();
			foreach( string str in strings )
			{
				l.Add( str );
			}
		}
		return l.ToArray();
	}

    #region GuiFieldMenu

	/// <summary>
	/// フィールドメニューのUpdateにおいて、足元判定メニューの表示をするかどうか
	/// </summary>
	private void _UpdateFootHold()
	{
		// The collision mask is recomputed only when the field has a foothold. It is enabled only
		// in FieldIdle menu mode, when the menu is clickable and when no zone action sequence is
		// running.
		if( Ixrelin.Field.Api.IsFieldFootHold() )
		{
			bool enable = ( GuiManager.Instance.menuMode == GuiManager.MenuMode.FieldIdle );
			if( !IsClickable() )
			{
				enable = false;
			}

			if( Ixrelin.Zone.Api.IsExistZoneActionSequence() )
			{
				enable = false;
			}

			SetFootHoldCollisionMask( enable );
		}

		// While the foothold collision is pressed, the touch is forwarded to the player actor
		// every frame. If no player app actor is found, nothing happens.
		if( footHoldCollisionPress )
		{
			Ixrelin.App.AppActor app_player = Ixrelin.App.Api.FindAppActor( Ixrelin.Db.Api.GetPlayerName() );
			if( app_player != null )
			{
				Ixrelin.Field.FieldPlayerActor actor_player = app_player.actors[ 0 ] as Ixrelin.Field.FieldPlayerActor;
				actor_player.UpdateTouchPlayer();
			}
		}

	}

	/// <summary>
	/// Called every frame. Later steps read state written by earlier ones in the same call, such as
	/// _countup and scale.
	/// </summary>
	private void _UpdateInfo()
	{
		PreciseTime now = Ixrelin.App.Api.GetPreciseTime();
		// These statuses cover map loading, icon creation, hiding and teardown. The sprites,
		// scroll view and labels may not be ready then, so the whole update is skipped.
		switch( m_Status )
		{
		case Status.Init:
		case Status.LoadNavigationMap:
		case Status.CreateNavigationMap:
		case Status.CreateIcon:
		case Status.CreateIconFinish:
		case Status.WaitHide:
		case Status.UnLoadNavigationMap:
		case Status.DestroyNavigationMap:
		case Status.End:
			break;
		default:
			// Blend eases both offsets toward their targets, then re-lays out everything that
			// depends on them.
			switch( _changeMenuModeStep )
			{
			case ChangeMenuModeStep.None:	// 何もしない
				break;
			case ChangeMenuModeStep.Blend:	// ブレンド
			{
				_UpdateSpriteOffsetInfo();

				float myVelocity = 0.3f;		// マップは調整を遅くする
				float otherVelocity = 0.4f;

				Vector2 screenSize = Ixrelin.Gui.Util.GetScreenSize();

				// Each frame closes a fixed fraction of the remaining gap: 40% for the view and
				// 30% for the map. For example, with current 0 and target 100 the view goes 40,
				// 64, 78.4 and so on.
				m_ViewOffsetCurrent = ( m_ViewOffsetTarget - m_ViewOffsetCurrent ) * otherVelocity + m_ViewOffsetCurrent;
				m_MapOffsetCurrent = ( m_MapOffsetTarget - m_MapOffsetCurrent ) * myVelocity + m_MapOffsetCurrent;

				// Lower bound for the map offset relative to the view: minus half the screen
				// height minus half the panel clip height. A 720 screen with a 400 clip gives -360
				// - 200 = -560.
				float height = -(screenSize.y * 0.5f) - m_NavigationMapPanel.finalClipRegion.w * 0.5f;
				
				if( m_MapOffsetCurrent - m_ViewOffsetCurrent < height )
				{
					m_MapOffsetCurrent = height + m_ViewOffsetCurrent;
				}

				// The blend ends when the map has reached its target or sits on the clamp, and the
				// view is also within 0.001 of its target. Both are then snapped to their targets,
				// so a clamped map still lands on m_MapOffsetTarget.
				if( Mathf.Abs( m_MapOffsetCurrent - m_MapOffsetTarget ) < 0.001f || Mathf.Abs( m_MapOffsetCurrent - ( height + m_ViewOffsetCurrent ) ) < 0.001f )
				{
					if( Mathf.Abs( m_ViewOffsetCurrent - m_ViewOffsetTarget ) < 0.001f )
					{
						_changeMenuModeStep = ChangeMenuModeStep.None;
						m_MapOffsetCurrent = m_MapOffsetTarget;
						m_ViewOffsetCurrent = m_ViewOffsetTarget;
					}
				}

				// The sprite positions are written first because the 3D view, sprite layout and
				// bounds clamp that follow read them.
				m_MapSprite.transform.localPosition = new Vector3( 0, m_MapOffsetCurrent );
				m_ViewSprite.transform.localPosition = new Vector3( 0, m_ViewOffsetCurrent );

				_Update3DViewPosition();
				_UpdateSpritePosition();
				RestrictWithinBounds();

				UpdateWidgetMarkAsChange();

			}
				break;
			}

			// Region data is looked up by the current region name every frame, so a region change
			// shows up at once.
			SheetData2.DataRecord regionData = SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
			if( _restTimer != null )
			{
				TimeSpan restWorldTime = new TimeSpan( 0 );

				// A cost of 1 shows the bonus-region rest time. A cost of 6 shows the pass rest
				// time, and its timer widgets are shown only while the pass is enabled. Any other
				// cost leaves the timer at zero.
				if( regionData.GetCost() == 1 ) {

					restWorldTime = Ixrelin.Db.Api.GetBonusRegionRestTime( Ixrelin.Db.Api.GetRegion() );

				} else if( regionData.GetCost() == 6 ) {

					bool enable = false;
					if( Ixrelin.Db.Api.IsEnablePleiadesPass() )
					{
						enable = true;
						restWorldTime = Ixrelin.Db.Api.GetPleiadesRestTime();
					}

					for( int i=0 , len = _restTimerWidgets.Length ; i < len ; ++i )
					{
						_restTimerWidgets[ i ].enabled = enable;
					}

				}

				// Indexes 0 to 3 are read as value/unit pairs. When the first value is "0", the
				// first pair is hidden so only the second pair shows.
				string[] restTimeStrings = Ixrelin.Gui.Util.GetTimeString( restWorldTime );

				if( restTimeStrings[ 0 ] == "0" )
				{
					_labelTimeValue0.gameObject.SetActive( false );
					_labelTimeString0.gameObject.SetActive( false );
				}
				else
				{
					_labelTimeValue0.gameObject.SetActive( true );
					_labelTimeString0.gameObject.SetActive( true );
				}

				Ixrelin.Gui.Util.SetText( _labelTimeValue0 , Ixrelin.Gui.Util.GetGuiText( restTimeStrings[ 0 ] ) , true );
				Ixrelin.Gui.Util.SetText( _labelTimeString0 , Ixrelin.Gui.Util.GetGuiText( restTimeStrings[ 1 ] ) , true );

				Ixrelin.Gui.Util.SetText( _labelTimeValue1 , Ixrelin.Gui.Util.GetGuiText( restTimeStrings[ 2 ] ) , true );
				Ixrelin.Gui.Util.SetText( _labelTimeString1 , Ixrelin.Gui.Util.GetGuiText( restTimeStrings[ 3 ] ) , true );
			}

			DbManager.RegionSaveData regionSave = Ixrelin.Db.Api.GetRegionSaveData();
			Vector3 scale = GetBaseScale();

			DateTime utcNow = Ixrelin.Db.Api.GetUTCDate();

			string gadgetName = Ixrelin.Field.Api.GetCurrentGadgetName();

			// Built once. Slots: 0 single level, 1 single stamina, 2 single max stamina, 3 magic
			// stone, 4 gil, 5 party level, 6 party stamina, 7 party max stamina. Each starts at
			// the current value, so the first frame does not animate.
			if( _countup == null )
			{
				_countup = new Ixrelin.Field.Util.Countup[ 8 ];
				_countup[ 0 ] = new Ixrelin.Field.Util.Countup( Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.Level ) );	// シングルデッキのレベル用
				_countup[ 5 ] = new Ixrelin.Field.Util.Countup( Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.MultiLevel ) );	// パーティーのレベル用

				_countup[ 3 ] = new Ixrelin.Field.Util.Countup( Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.MagicStone ) );
				_countup[ 4 ] = new Ixrelin.Field.Util.Countup( Ixrelin.Db.Api.GetParameter( DbManager.ParameterType.Gill ) );

				int state;
				int maxstamina;
				TimeSpan addTime;

				// true asks for the single-deck stamina values, false for the party values.
				Ixrelin.Gui.Util.GetStaminaInfo( out state , out maxstamina , out addTime , true );	// シングルデッキのスタミナ用
				_countup[ 1 ] = new Ixrelin.Field.Util.Countup( state );
				_countup[ 2 ] = new Ixrelin.Field.Util.Countup( maxstamina );
				
				Ixrelin.Gui.Util.GetStaminaInfo( out state, out maxstamina, out addTime, false );	// パーティーのスタミナ用
				_countup[ 6 ] = new Ixrelin.Field.Util.Countup( state );
				_countup[ 7 ] = new Ixrelin.Field.Util.Countup( maxstamina );
			}

			DateTime updateTime = Ixrelin.Db.Api.GetUTCDate();

			TimeSpan deltaTime = updateTime - _refreshTime;

			// A refresh runs when it has been requested or when at least one hour has passed since
			// _refreshTime. The request flag is cleared before refreshing.
			if( _refreshRegionSaveData || deltaTime >= new TimeSpan( 1, 0, 0 ) )
			{
				_refreshRegionSaveData = false;
				RefreshObject();
				// While the status is held, the countups are not retargeted, so the display keeps
				// the snapshot.
				if( _holdPlayerStatus == false )
				{
					_RefreshCountup( 1.0f );	// 1秒かけて増加する
					RefreshStamina( 1.0f );
					RefreshPartyStamina( 1.0f );
				}
			}

			// Every countup advances with the same timestamp, so values animated together stay in
			// step.
			for( int i = 0; i < _countup.Length; ++i )
			{
				_countup[ i ].Update( now );
			}

			// Stamina targets are refreshed on every shown frame, unlike the hourly level and
			// currency refresh above.
			if( m_bShowHideFieldStatus )
			{
				bool bSingleDeck = GuiManager.Instance.IsSingleDeck;

				RefreshStamina( 1.0f );
				RefreshPartyStamina( 1.0f );

				if( ( bool ) m_LabelLevel ) {
					GuiText  levelStr = ( bSingleDeck )? Ixrelin.Gui.Util.GetGuiText( Ixrelin.Gui.Constants.TextKind.btl_info , 7 ) : Ixrelin.Gui.Util.GetGuiText( "$card_deck_049" );
					// Adding 0.5 before the cast rounds a non-negative value to the nearest
					// integer. For example, 41.6 becomes 42.
					String strString = levelStr.GetText() + ( ( int ) ( _countup[ bSingleDeck ? 0 : 5 ].CurrentValue + 0.5f ) ).ToString();
					Ixrelin.Gui.Util.SetText( m_LabelLevel , Ixrelin.Gui.Util.GetGuiText( strString ) , true );
				}

				Ixrelin.Gui.Util.SetText( m_LabelMagicStone , Ixrelin.Gui.Util.GetGuiText( Ixrelin.Gui.Util.GetFairyStoneStr( ( int ) ( _countup[ 3 ].CurrentValue + 0.5f ) ) ) , true );
				Ixrelin.Gui.Util.SetText( m_LabelGil , Ixrelin.Gui.Util.GetGuiText( Ixrelin.Gui.Util.GetGilStr( ( int ) ( _countup[ 4 ].CurrentValue + 0.5f ) ) ) , true );

				int state;
				int maxstamina;
				ulong holdTime = 0;
				if( bSingleDeck == true ) {
					// シングル
					maxstamina = (int)(_countup[ 2 ].CurrentValue + 0.99f);
					// Adding 0.99 rounds stamina up unless it is within 0.01 above an integer. For
					// example, 29.2 gives 30 and 29.005 gives 29.
					state = (int)(_countup[ 1 ].CurrentValue + 0.99f);
					holdTime = ( _holdPlayerStatus == true ? _holdStaminaDecTime : DbManager.Instance._staminaDecTime );
				}
				else {
					// パーティー
					maxstamina = (int)(_countup[ 7 ].CurrentValue + 0.99f);
					state = (int)(_countup[ 6 ].CurrentValue + 0.99f);
					holdTime = ( _holdPlayerStatus == true ? _holdPartyStaminaDecTime : DbManager.Instance._multi_staminaDecTime );
				}

				Ixrelin.Gui.Util.SetText( m_StaminaSliderInfo.label , Ixrelin.Gui.Util.GetGuiText( Ixrelin.Gui.Util.GetStaminaStr( state, maxstamina ) ) , true );
				if( ( bool ) m_StaminaSliderInfo.slider ) {
					// The slider shows the fraction of maximum stamina. For example, 30 of 50
					// gives 0.6.
					m_StaminaSliderInfo.slider.value = ( float ) state / ( float )maxstamina;
				}
				// holdTime matches the selected deck and uses the held or live value in the same
				// way as the stamina above.
				Ixrelin.Gui.Util.SetStaminaTimeText( m_LabelStaminaCost, holdTime, bSingleDeck );
			}

			if( m_PlayerIcon != null )
			{
				// The player's field position is multiplied by the base scale to get the icon's
				// local position on the map.
				Vector3 playerPosition = Ixrelin.Field.FieldManager.Instance.PlayerPosition;
				playerPosition.Scale( scale );
				m_PlayerIcon.transform.localPosition = playerPosition;

				ActionInfo actionInfo = Ixrelin.Zone.Api.GetCurrentActionCamera();
				// During a sequence-move camera action, the map is re-centred on the player every
				// frame. The y value is shifted by a quarter of the clip height, divided by
				// MapScale. The base scale is then removed because SetRegionMapPosition applies it
				// again.
				if( actionInfo != null && actionInfo.ActionType == ActionInfo.Type.Sequence_Move )
				{
					playerPosition.y -= m_NavigationMapScrollView.panel.baseClipRegion.w * 0.25f / MapScale;

					Vector3 inverseScale = new Vector3( 1 / scale.x , 1 / scale.y , 1 / scale.z );
					playerPosition.Scale( inverseScale );

					SetRegionMapPosition( playerPosition , Vector3.zero );
					Ixrelin.Gui.Api.GetFieldMenu().RestrictWithinBounds();
				}
			}

			// バトル中はアニメーション流さない
			bool isBattle = Ixrelin.Db.Api.IsExistBattleActionSequence();
			// A battle forces the FieldMove status and sets a flag. When the battle ends, the
			// status is set back to WaitSelect once and the flag is cleared.
			if( isBattle == true )
			{
				m_Status = Status.FieldMove;
				m_BattleStatusExist = true;
			}
			else
			{
				if( m_BattleStatusExist == true )
				{
					m_Status = Status.WaitSelect;
					m_BattleStatusExist = false;
				}
			}

			// Teleport button cycle: Enable starts a hide, Enable2DisableWait deactivates once the
			// hide finishes, Disable activates and starts a show, and Disable2Enable returns to
			// Enable once the show finishes. It needs both clickability and the EnableTelepo story
			// flag.
			switch( _telepoEnableStep )
			{
			case TelepoEnableStep.Enable :
			{
				if( IsClickableWithMainManu() == false || Ixrelin.Db.Api.IsStoryFlag( "EnableTelepo" ) == false )
				{
					GuiProduct telepoButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoButtonObject );
					telepoButton.ShowHideLayoutControl( false , false );
					_telepoEnableStep = TelepoEnableStep.Enable2DisableWait;
				}
				break;
			}
			case TelepoEnableStep.Enable2DisableWait :
			{
				GuiProduct telepoButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoButtonObject );
				if( telepoButton.IsShowHideLoopLayoutControl( false ) )
				{
					Ixrelin.Gui.Util.SetActive( _telepoButtonObject , false);
					_telepoEnableStep = TelepoEnableStep.Disable;
				}
				break;
			}
			case TelepoEnableStep.Disable :
			{
				if( IsClickableWithMainManu() == true && Ixrelin.Db.Api.IsStoryFlag( "EnableTelepo" ) == true )
				{
					Ixrelin.Gui.Util.SetActive( _telepoButtonObject , true);
					GuiProduct telepoButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoButtonObject );
					telepoButton.ShowHideLayoutControl( true , false );
					_telepoEnableStep = TelepoEnableStep.Disable2Enable;
				}
				break;
			}
			case TelepoEnableStep.Disable2Enable :
			{
				GuiProduct telepoButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoButtonObject );
				if( telepoButton.IsShowHideLoopLayoutControl( true ) )
				{
					_telepoEnableStep = TelepoEnableStep.Enable;
				}
				break;
			}
			default : break;
			}
			// Same four-step cycle for the jump-to-player button, gated only by clickability.
			switch( _toPlayerEnableStep )
			{
			case ToPlayerEnableStep.Enable :
			{
				if( IsClickableWithMainManu() == false )
				{
					GuiProduct playerButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _toPlayerButtonObject );
					playerButton.ShowHideLayoutControl( false , false );
					_toPlayerEnableStep = ToPlayerEnableStep.Enable2DisableWait;
				}
				break;
			}
			case ToPlayerEnableStep.Enable2DisableWait :
			{
				GuiProduct playerButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _toPlayerButtonObject );
				if( playerButton.IsShowHideLoopLayoutControl( false ) )
				{
					Ixrelin.Gui.Util.SetActive( _toPlayerButtonObject , false);
					_toPlayerEnableStep = ToPlayerEnableStep.Disable;
				}
				break;
			}
			case ToPlayerEnableStep.Disable :
			{
				if( IsClickableWithMainManu() == true )
				{
					Ixrelin.Gui.Util.SetActive( _toPlayerButtonObject , true);
					GuiProduct playerButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _toPlayerButtonObject );
					playerButton.ShowHideLayoutControl( true , false );
					_toPlayerEnableStep = ToPlayerEnableStep.Disable2Enable;
				}
				break;
			}
			case ToPlayerEnableStep.Disable2Enable :
			{
				GuiProduct playerButton = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _toPlayerButtonObject );
				if( playerButton.IsShowHideLoopLayoutControl( true ) )
				{
					_toPlayerEnableStep = ToPlayerEnableStep.Enable;
				}
				break;
			}
			default : break;
			}


			// The teleport sequence advances only while the player app actor exists. Otherwise it
			// pauses at its current step.
			Ixrelin.App.AppActor app = Ixrelin.App.Api.FindAppActor( Ixrelin.Db.Api.GetPlayerName() );
			if( app != null )
			{
				Ixrelin.Field.FieldPlayerActor playerActor = app.actors[ 0 ] as Ixrelin.Field.FieldPlayerActor;
				switch( _telepoStep )
				{
				case TelepoStep.Free : {
					// Clearing the flag in Free stops an old request from skipping TapWait on the
					// next teleport.
					_clearTelepo = false;
				} break;
				case TelepoStep.FadeIn : {

					// The current gadget is stored so FadeOutWait can pick the same gadgets to
					// lower. Those are teleport-enabled, cleared, not safety points and not the
					// current gadget. They are raised by 20 here and lowered by 20 later, so the
					// two filters must stay identical.
					_telepoCurrentGadget = Ixrelin.Field.Api.GetCurrentGadgetName();

					foreach( GadgetInfo gadgetInfo in m_GadgetInfoList )
					{
						DbManager.StatePoolSaveData statePoolSaveData = Ixrelin.Field.Api.GetStatePoolSaveData( gadgetInfo.m_strName );
						if( gadgetInfo.telepo == true && statePoolSaveData != null && statePoolSaveData.IsClear() == true && statePoolSaveData.IsSafety() == false && _telepoCurrentGadget != gadgetInfo.m_strName )
						{
							Ixrelin.Gui.Api.SetupSort( gadgetInfo.m_Obj , 20 );
							Ixrelin.Gui.Api.SetupSort( gadgetInfo.GetAroundIcon( GadgetInfo.IconLayer.Goal ).IconObject , 20 );

							GadgetAroundIconRegionMapIcon gadgetAroundIcon = gadgetInfo.GetAroundIcon( GadgetInfo.IconLayer.RegionMapIcon ) as GadgetAroundIconRegionMapIcon;
							if( gadgetAroundIcon.IsTelepoDepthChange( gadgetInfo ) )
							{
								Ixrelin.Gui.Api.SetupSort( gadgetAroundIcon.IconObject , 20 );
							}
						}
					}
					UpdateWidgetMarkAsChange();

					var createInstanceArg = new Ixrelin.Effect.Api.CreateInstanceArg();
					createInstanceArg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName( Ixrelin.Effect.Constants.ResourceCategory.Resident , string.Empty );
					createInstanceArg.m_strSubResource = "telepo_002";
					createInstanceArg.m_BindActor = playerActor.Chara.gameObject;
					// The loop effect is bound to the player character. Its handle is kept so
					// SetTelepoEffectLoopOff can stop it.
					_telepoLoopEffectHandle = Ixrelin.Effect.Api.CreateInstance( createInstanceArg );

					playerActor.OnTelepo();
					FieldManager.Instance.fieldCameraController.SetupTelepo();
					Ixrelin.Gui.Util.SetActive( _telepoTab[ 0 ] , false );
					Ixrelin.Gui.Util.SetActive( _telepoTab[ 1 ] , true );

					_telepoTweenAlphaShowLoop[ 2 ].enabled = true;
					_telepoTweenAlphaShowLoop[ 3 ].enabled = true;

					// A black background layer is created under the region map icon root. Its
					// widgets join _widgetList, and its sort order comes from a resident setting
					// that defaults to 50.
					_telepoFadeOutObject = CreateControl( GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldBlackbg.ToString(), "__TelepoFadeOut", new CreateControlInstanceArg( m_RegionMapIconRoot , 1 ) );
					AddComponentList< UIWidget >( _telepoFadeOutObject , ref _widgetList , IsTrue );
					Ixrelin.Gui.Api.SetupSort( _telepoFadeOutObject , Ixrelin.Field.Api.GetResidentInteger( "RegionMapDepth_TelepoFade" , 50 ) );

					GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoFadeOutObject );
					product.ShowHideLayoutControl( true , false );

					_telepoStep = TelepoStep.FadeInWait;
				} break;
				case TelepoStep.FadeInWait : {
					GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoFadeOutObject );
					// TapWait starts only after the fade has finished showing and the player actor
					// has reached TelepoIdle.
					if( product.IsShowHideLoopLayoutControl( true ) && ( playerActor.GetFsmState() == FieldActorFsm.State.TelepoIdle ) )
					{
						_clearTelepo = false;
						_telepoStep = TelepoStep.TapWait;
					}
				} break;
				case TelepoStep.TapWait : {
					// Taps are handled in __OnSwitchTelepoClick, which jumps straight to FadeOut.
					// This flag is a second way to end the teleport.
					if( _clearTelepo )
					{
						_telepoStep = TelepoStep.FadeOut;
					}
				} break;
				case TelepoStep.FadeOut : {

					// The camera layer, effect and actor state are unwound only if the player is
					// still in TelepoIdle.
					if( playerActor.GetFsmState() == FieldActorFsm.State.TelepoIdle )
					{
						Ixrelin.Field.FieldManager.Instance.fieldCameraController.ClearCameraSequenceLayer( FieldCameraController.CameraSequenceLayer.Telepo );
						SetTelepoEffectLoopOff();
						playerActor.OnTelepoEndToIdle();
					}

					Ixrelin.Gui.Util.SetActive( _telepoTab[ 1 ] , false );
					Ixrelin.Gui.Util.SetActive( _telepoTab[ 0 ] , true );
					_telepoTweenAlphaShowLoop[ 0 ].enabled = true;
					_telepoTweenAlphaShowLoop[ 1 ].enabled = true;

					GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoFadeOutObject );
					product.ShowHideLayoutControl( false , false );
					_telepoStep = TelepoStep.FadeOutWait;
				} break;
				case TelepoStep.FadeOutWait : {
					GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>( _telepoFadeOutObject );
					Ixrelin.FieldActorFsm.State currentState = playerActor.GetFsmState();
					// The fade object is destroyed only after its hide finishes and the player is
					// back in Idle or Relax. Its widgets leave _widgetList before it is destroyed.
					if( product.IsShowHideLoopLayoutControl( false ) )
					{
						if( currentState == FieldActorFsm.State.Idle || currentState == FieldActorFsm.State.Relax )
						{
							RemoveComponentList< UIWidget >( _telepoFadeOutObject , ref _widgetList , IsTrue );

							product.SetHideDestroy( true );
							Ixrelin.Gui.Util.GetProduct<GuiProduct>( gameObject ).DestroyControl( product.gameObject.name );
							_telepoFadeOutObject = null;
							foreach( GadgetInfo gadgetInfo in m_GadgetInfoList )
							{
								DbManager.StatePoolSaveData statePoolSaveData = Ixrelin.Field.Api.GetStatePoolSaveData( gadgetInfo.m_strName );
								if( gadgetInfo.telepo == true && statePoolSaveData != null && statePoolSaveData.IsClear() == true && statePoolSaveData.IsSafety() == false && _telepoCurrentGadget != gadgetInfo.m_strName )
								{
									Ixrelin.Gui.Api.SetupSort( gadgetInfo.GetAroundIcon( GadgetInfo.IconLayer.Goal ).IconObject , -20 );
									Ixrelin.Gui.Api.SetupSort( gadgetInfo.m_Obj , -20 );
									GadgetAroundIconRegionMapIcon gadgetAroundIcon = gadgetInfo.GetAroundIcon( GadgetInfo.IconLayer.RegionMapIcon ) as GadgetAroundIconRegionMapIcon;
									if( gadgetAroundIcon.IsTelepoDepthChange( gadgetInfo ) )
									{
										Ixrelin.Gui.Api.SetupSort( gadgetAroundIcon.IconObject , -20 );
									}
								}
							}
							UpdateWidgetMarkAsChange();

							_telepoStep = TelepoStep.Free;
						}
					}
				} break;
				default : break;
				}
			}

			switch( _toPlayerStep )
			{
			case ToPlayerStep.Free : break;
			case ToPlayerStep.MovePlayer : {
				// The base scale is removed from the icon's local position to get map coordinates,
				// which MoveRegionMap then moves the map toward.
				Vector3 playerPosition = m_PlayerIcon.transform.localPosition;
				Vector3 inverseScale = new Vector3( 1 / scale.x , 1 / scale.y , 1 / scale.z );
				playerPosition.Scale( inverseScale );
				_toPlayerMove = new MoveRegionMap( playerPosition , 1.0f , 1.0f );
				_toPlayerStep = ToPlayerStep.MovePlayerWait;
			} break;
			case ToPlayerStep.MovePlayerWait : {
				_toPlayerMove.Update( Ixrelin.App.Api.GetPreciseTime() );
				// When the move ends, the scroll view is clamped back within its bounds.
				if( _toPlayerMove.IsEnd() )
				{
					Ixrelin.Gui.Api.GetFieldMenu().RestrictWithinBounds();
					_toPlayerStep = ToPlayerStep.Free;
				}
			} break;
			default : break;
			}
			break;
		}
	}

	#region Update_Telepo

	void __OnSwitchTelepoClick()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnSwitchTelepoClick" : string.Empty );
		// Clicks are ignored unless the button has fully reached Enable and the menu is clickable.
		// A click starts the teleport from Free or ends it from TapWait. Any other step ignores
		// it.
		if( _telepoEnableStep != TelepoEnableStep.Enable || IsClickableWithMainManu() == false )
		{
			return;
		}

		if( _telepoStep == TelepoStep.Free )
		{
			_telepoStep = TelepoStep.FadeIn;
			Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01 );
		}
		else if( _telepoStep == TelepoStep.TapWait )
		{
			_telepoStep = TelepoStep.FadeOut;
			Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01 );
		}
	}

	void __OnToPlayerClick()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnToPlayerClick" : string.Empty );
		// Clicks are ignored until the button is fully enabled and any previous move has finished.
		if( _toPlayerEnableStep != ToPlayerEnableStep.Enable )
		{
			return;
		}

		if( _toPlayerStep != ToPlayerStep.Free )
		{
			return;
		}

		Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01 );
		_toPlayerStep = ToPlayerStep.MovePlayer;
	}
	#endregion

	#region DeckType

	public void SetDeckType( bool bIsSingleDeck )
	{
		// Skin and toggle index 0 is single deck and 1 is party. The values are refreshed with a
		// duration of 0.
		int index = ( bIsSingleDeck ? 0 : 1 );
		m_StaminaSkin.SetSkin( index );

		if( m_StaminaButtonToggleObj != null)
		{
			Ixrelin.Gui.Util.SetActive( m_StaminaButtonToggleObj[0], bIsSingleDeck);
			Ixrelin.Gui.Util.SetActive( m_StaminaButtonToggleObj[1], !bIsSingleDeck);
		}

		_RefreshCountup( 0.0f );
		RefreshStamina( 0.0f );
		RefreshPartyStamina( 0.0f );
	}

	void __OnClickStaminaToggle()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickStaminaToggle" : string.Empty );
		// The toggle works only in FieldIdle mode and outside trial mode. _UpdateInfo reads
		// IsSingleDeck on the next frame to choose which values to show.
		if( GuiManager.Instance.menuMode != GuiManager.MenuMode.FieldIdle )
		{
			Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickStaminaToggle return" : string.Empty );
			return;
		}

		if( Ixrelin.App.Api.IsTrialMode() )
		{
			return;
		}

		GuiManager.Instance.IsSingleDeck = !GuiManager.Instance.IsSingleDeck;
		Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01 );
	}

	#endregion

	/// <summary>
	/// Debug snapshot of the menu status and the teleport state machines.
	/// </summary>
	public string[] GetDebugStringList()
	{
		var l = new System.Collections.Generic.List<string>();

		l.Add( "m_Status/" + m_Status.ToString() );
		l.Add( "_telepoStep/" + _telepoStep.ToString() );
		l.Add( "_telepoEnableStep/" + _telepoEnableStep.ToString() );

		return l.ToArray();
	}

	#endregion

    #region Util

    /// <summary>
    /// Converts a map position into a scroll-view move. The position is scaled by the base scale
    /// and negated, then compared with the current position divided by MapScale. The difference is
    /// multiplied by MapScale, which also zeroes z, and the centre offset is added. The transform
    /// moves by that offset and clipOffset moves by its opposite. Example: MapScale 2, base scale
    /// 1, current (0,0), target (10,0) gives an offset of (-20,0), so the position becomes (-20,0)
    /// and clipOffset.x rises by 20.
    /// </summary>
    public void SetRegionMapPosition( Vector3 position , Vector3 centerOffsetTexturePosition )
    {
        Vector3 scale = GetBaseScale();
        position.Scale( scale );

        Vector3 basePosition = m_NavigationMapScrollView.transform.localPosition;
        float s = 1.0f / MapScale;

        position = new Vector3( -position.x , -position.y , 0.0f );
        basePosition.Scale( new Vector3( s , s , s ) );

        Vector3 offset = position - basePosition;
        offset.Scale( new Vector3( MapScale , MapScale ) );

        offset += centerOffsetTexturePosition;

        m_NavigationMapScrollView.transform.localPosition += offset;

        Vector2 clipOffset = m_NavigationMapScrollView.panel.clipOffset;
        clipOffset.x -= offset.x;
        clipOffset.y -= offset.y;
        m_NavigationMapScrollView.panel.clipOffset = clipOffset;
    }

    /// <summary>
    /// Inverse of SetRegionMapPosition with a zero centre offset: negate, remove the base scale on
    /// x and y, then divide by MapScale. A local position of (-20,0) with MapScale 2 gives (10,0).
    /// </summary>
    public Vector3 GetRegionMapPosition()
    {
        Vector3 result = m_NavigationMapScrollView.transform.localPosition;
        result = new Vector3( -result.x , -result.y , 0.0f );

        Vector3 scale = GetBaseScale();
        Vector3 inverseScale = new Vector3( 1 / scale.x , 1 / scale.y , 1 );
        result.Scale( inverseScale );

        float inverseMapScale = 1.0f / MapScale;
        result.Scale( new Vector3( inverseMapScale , inverseMapScale , inverseMapScale ) );

        return result;
    }

    /// <summary>
    /// A scroll-view content position is multiplied by MapScale, then the scroll view and map
    /// sprite positions are added to get the offset from the screen centre.
    /// </summary>
    public Vector3 GetScreenCenterOffsetFromScrollViewPosition( Vector3 pos )
    {
        Vector3 result = pos;
        result.Scale( new Vector3( MapScale , MapScale , MapScale ) );

        Vector3 screenCenterOffset = result + m_NavigationMapScrollView.transform.localPosition;

        return screenCenterOffset + m_MapSprite.transform.localPosition;
    }

    /// <summary>
    /// Clamps the scroll view into its bounds, passing false for the instant flag.
    /// </summary>
    public void RestrictWithinBounds()
    {
        m_NavigationMapScrollView.RestrictWithinBounds( false );
    }

    #endregion
}
