/*
 * Per-frame layout for the field menu: each late update clips the 3D viewport to the area above
 * the map panel and, when the stamp button is shown, plays the stamp with offsets read from
 * resident floats. Mode changes pick view and map target offsets from resident floats. Without
 * blending they are applied at once, the viewport center is recomputed from the view sprite, and
 * the rest timer and map buttons follow the map offset. Deactivation restores a full, centered
 * viewport, and other members pass icon work to gadget entries and refresh difficulty sprites and
 * stack actions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class GuiFieldMenu : GuiProduct
{
	protected override void OnLateUpdateProduct()
	{
		if( m_NavigationMapPanel!=null )
		{
			Vector2 vScreenSize = Ixrelin.Gui.Util.GetScreenSize();
			// Turns the map panel's top edge, shifted by the view offset and clip softness, into
			// the -1..1 range by dividing by half the screen height. For example, map offset -640,
			// clip height 400, view offset 0, softness 0 and screen height 720 give (-640+200)/360
			// = -1.22, clamped to -1 below.
			float fPanelMinY = (m_MapOffsetCurrent+(m_NavigationMapPanel.finalClipRegion.w * 0.5f) - m_ViewOffsetCurrent - m_NavigationMapPanel.clipSoftness.y) / (vScreenSize.y*0.5f);
			if( fPanelMinY < -1.0f ) fPanelMinY = -1.0f;
			if( fPanelMinY > 1.0f ) fPanelMinY = 1.0f;

			Ixrelin.Renderer.CameraManager cameraManager = Ixrelin.Renderer.CameraManager.GetInstance();
			cameraManager.SetViewPortScissor(new Vector4(-1,fPanelMinY,1,1));
		}
		// Skipped when procPlayStampFrame already equals the current game frame.
		if( Ixrelin.Gui.Api.IsShowHideStampButton(true)==true &&
		 Ixrelin.Gui.Api.procPlayStampFrame != Ixrelin.App.Api.GetGameFrame() )
		{
			// All four entries use the same transform; only the offsets differ, each resident
			// value defaulting to 0.
			Transform[] child = { _stampDrawBaseObject.transform, _stampDrawBaseObject.transform, 
								_stampDrawBaseObject.transform, _stampDrawBaseObject.transform };
			Vector2[] offset = {
						new Vector2( Ixrelin.Field.Api.GetResidentFloat("StampOffsetX00",0), Ixrelin.Field.Api.GetResidentFloat("StampOffsetY00",0) ),
						new Vector2( Ixrelin.Field.Api.GetResidentFloat("StampOffsetX01",0), Ixrelin.Field.Api.GetResidentFloat("StampOffsetY01",0) ),
						new Vector2( Ixrelin.Field.Api.GetResidentFloat("StampOffsetX02",0), Ixrelin.Field.Api.GetResidentFloat("StampOffsetY02",0) ),
						new Vector2( Ixrelin.Field.Api.GetResidentFloat("StampOffsetX03",0), Ixrelin.Field.Api.GetResidentFloat("StampOffsetY03",0) )
			};
			Ixrelin.Gui.Api.ProcPlayStamp(child, offset);
		}
	}
	
	public void CreateAroundIcon( string gadgetName, GadgetInfo.IconLayer layer )
	{
		GadgetInfo gInfo	= FindGadgetInfo( gadgetName );
		
		gInfo.CreateAroundIconSingle( layer, ref _widgetList, ref _widgetAlwayChangeList, ref _tweenrList );
	}
	
	public void DestoryAroundIcon( string gadgetName, GadgetInfo.IconLayer layer )
	{
		GadgetInfo gInfo	= FindGadgetInfo( gadgetName );
		
		gInfo.DestoryAroundIconSingle( layer, ref _widgetList, ref _widgetAlwayChangeList, ref _tweenrList );
	}
	
	protected override void OnHide()
	{
		// Set before the base call so that _IsUserEnable returns false from here on, because the
		// status is no longer WaitSelect.
		m_Status = Status.WaitHide;
		
		base.OnHide();
	}
	
	public Status GetStatus()
	{
		return m_Status;
	}
	
	public void ShowHideFieldStatus(bool bIsShow)
	{
		// Returns early when the state is unchanged, so the top bar is toggled only on a real
		// change.
		if( m_bShowHideFieldStatus == bIsShow ) return;
		
		Ixrelin.Gui.Util.SetWidgetEnable(m_TopBar,bIsShow,true);
		
		m_bShowHideFieldStatus = bIsShow;
	}
	
	private	void _SetupLayoutControl( GameObject go )
	{
		if( go )
		{
			GuiProduct guiProduct = go.GetComponent< GuiProduct >();
			// Makes the attached product skip its show action.
			guiProduct.m_bIsSkipShowAction	= true;
		}
	}
		
	public void SetActiveFieldMenu( bool bIsActive )
	{
		Ixrelin.Gui.Util.SetActive(gameObject,bIsActive);
		
		Ixrelin.Gui.Util.SetActive(m_MenuLayer,bIsActive);
		
		// Deactivation resets the scissor to the whole -1..1 viewport and re-centers it, undoing
		// what OnLateUpdateProduct and _Update3DViewPosition set.
		if( bIsActive==false )
		{
			Ixrelin.Renderer.CameraManager cameraManager = Ixrelin.Renderer.CameraManager.GetInstance();
			cameraManager.SetViewPortScissor(new Vector4(-1.0f,-1.0f,1.0f,1.0f));
			cameraManager.SetViewPortCenter(Vector2.zero);
		}
		else
		{
			UpdateWidgetMarkAsChange();
		}
	}
	
	bool _IsUserEnable()
	{
		if( m_Status != Status.WaitSelect ) return false;
		
		if( Ixrelin.Field.Api.IsUserEnable() == false ) return false;
		
		return true;
	}
	
	bool _IsShowStatus()
	{
		return _IsUserEnable();
	}
	
	private void _UpdateSpriteOffsetInfo()
	{
		// Only sets targets; the current offsets and the sprites are moved by SetMode or by the
		// blend step.
		switch(m_Mode)
		{
		case Mode.ViewFull:
			{
				m_ViewOffsetTarget		= Ixrelin.Field.Api.GetResidentFloat("ViewFull_ViewOffset",0);	// 上下ベースアングル 0
				m_MapOffsetTarget		= Ixrelin.Field.Api.GetResidentFloat("ViewFull_MapOffset",-1700);	// 地図位置 -1700
			}
			break;
		case Mode.ViewAdvantage:
			{
				m_ViewOffsetTarget		= Ixrelin.Field.Api.GetResidentFloat("ViewAdvantage_ViweOffset",500);	// アドバンテージ=カーソル対象のことです
				m_MapOffsetTarget		= Ixrelin.Field.Api.GetResidentFloat("ViewAdvantage_MapOffset",-640);
			}
			break;
		case Mode.MapAdvantage:
			{
				m_ViewOffsetTarget		= Ixrelin.Field.Api.GetResidentFloat("MapAdvantage_ViewOffset",640);
				m_MapOffsetTarget		= Ixrelin.Field.Api.GetResidentFloat("MapAdvantage_MapOffset",-420);
			}
			break;
		}
	}
	
	public void SetMode(Mode mode,bool blend)
	{
		m_Mode = mode;
		
		// With blend this method does not move anything; it only records the Blend step. Without
		// it, current offsets snap to the targets and the camera and the attached widgets are
		// updated at once.
		if(blend == true)
		{
			_changeMenuModeStep = ChangeMenuModeStep.Blend;
		}
		else
		{
			_UpdateSpriteOffsetInfo();
			m_ViewOffsetCurrent = m_ViewOffsetTarget;
			m_MapOffsetCurrent  = m_MapOffsetTarget;
			m_ViewSprite.transform.localPosition = new Vector3(0,m_ViewOffsetCurrent);
			m_MapSprite.transform.localPosition  = new Vector3(0,m_MapOffsetCurrent);
			
			_Update3DViewPosition();
			_UpdateSpritePosition();
		}
	}
	
	public void RefleshDiffLevel()
	{
		string[] dLevel
		 = {
			"region_base1",
			"region_base2",
			"region_base3",
			"region_base4",
			"region_base5",
		};
		
		int deckNo = Ixrelin.Db.Api.GetCurrentCardDeck();
		
		foreach( GadgetInfo gInfo in m_GadgetInfoList )
		{
			var diffLev = Ixrelin.Battle.Api.GetDiffLevel(gInfo.m_strName, deckNo, Ixrelin.App.Api.JobType.None);
			
			// The level is cast to an index into the five names, so level 0 picks region_base1.
			gInfo.diffLevelSprite.spriteName = dLevel[(int)diffLev];
		}
	}

	void _SetOverDriveButtonPos(float fBlendTime)
	{
		if( m_OverDriveButtonRoot )
		{
			// Uses the target rather than the current map offset, so the tween ends where the map
			// will settle.
			Vector3 mapPos = (new Vector3(0, m_MapOffsetTarget));
			
			TweenPosition.Begin(m_OverDriveButtonRoot,fBlendTime, mapPos + m_vOverDriveButtonOffset);
		}
	}
	
	void _Update3DViewPosition()
	{
		Vector2 camPos = new Vector2(m_ViewSprite.transform.localPosition.x,m_ViewSprite.transform.localPosition.y);
		
		Vector2 screenSize = Ixrelin.Gui.Util.GetScreenSize();
		
		// Pixels become viewport units: dividing by the screen size and doubling maps a
		// half-screen offset to 1. For example, y = 500 on a 1000-pixel-high screen gives 1.0.
		camPos.x /= screenSize.x;
		camPos.y /= screenSize.y;
		
		camPos *= 2.0f;
		
		Ixrelin.Renderer.CameraManager cameraManager = Ixrelin.Renderer.CameraManager.GetInstance();
		cameraManager.SetViewPortCenter(camPos);
	}
	
	void _UpdateSpritePosition()
	{
		if(_restTimer != null)
		{
			// The timer and both buttons share this Y, the current map offset minus the
			// MapAdvantage map offset. For example, current -1700 against -640 puts them at -1060.
			float fOffsetY = m_MapOffsetCurrent - Ixrelin.Field.Api.GetResidentFloat("MapAdvantage_MapOffset",-640);
			Vector3 localPos = _restTimer.transform.localPosition;
			_restTimer.transform.localPosition = new Vector3(localPos.x, fOffsetY, localPos.z);
		}
		
		if(_telepoButtonObject != null)
		{
			float fterepoOffsetY = m_MapOffsetCurrent - Ixrelin.Field.Api.GetResidentFloat("MapAdvantage_MapOffset",-640);
			Vector3 telepoLocalPos = _telepoButtonObject.transform.localPosition;
			_telepoButtonObject.transform.localPosition = new Vector3(telepoLocalPos.x, fterepoOffsetY, telepoLocalPos.z);
		}
		
		if(_toPlayerButtonObject != null)
		{
			float fterepoOffsetY = m_MapOffsetCurrent - Ixrelin.Field.Api.GetResidentFloat("MapAdvantage_MapOffset",-640);
			Vector3 telepoLocalPos = _toPlayerButtonObject.transform.localPosition;
			_toPlayerButtonObject.transform.localPosition = new Vector3(telepoLocalPos.x, fterepoOffsetY, telepoLocalPos.z);
		}
	}

	public bool RefreshRegionSaveData
	{
		get {return _refreshRegionSaveData;}
		set {_refreshRegionSaveData = value;}
	}
	
	
	public void RefreshStatePool()
	{
		// Works on the menu returned by the GUI API rather than on this instance.
		GuiFieldMenu menu = Ixrelin.Gui.Api.GetFieldMenu();
		Ixrelin.DataSheet.RecordSheet16.SheetRecord info = Ixrelin.DataSheet.RecordSheet16.Find(Ixrelin.Db.Api.GetRegionName());
		
		if(info == null)
		{
			return;
		}

		// Each non-empty secondary value is taken as a gadget name, and gadgets that are not found
		// are skipped.
		for(int i = 0; i < info.CountSecondaryValues(); i++)
		{
			string productName = info.GetSecondaryValueAt(i);
			if(!string.IsNullOrEmpty(productName)){
				GadgetInfo gInfo = menu.FindGadgetInfo(productName);
				if(gInfo != null)
				{
					gInfo.UpdateStackAction();
				}
			}
		}
	}
	
	static string GetBossColorString(List<List<Color>> colors)
	{
		// A null list yields the string for white; otherwise the first color of each inner list is
		// joined in order.
		if(colors == null)
		{
			return Color.white.ToString();
		}
		
		string result = string.Empty;
		for(int i = 0; i < colors.Count; i++)
		{
			result += colors[i][0].ToString();
		}
		return result;
	}

	static void	copyNotNone<Type>( ref Type a, Type b, Type none)
	where Type : System.IComparable
	{
		// Replaces a only when it compares equal to none. For example, a = 0, none = 0 and b = 5
		// leave a = 5, while a = 3 stays 3.
		if( a.CompareTo(none) == 0 )
		{
			a = b;
		}
	}
}
