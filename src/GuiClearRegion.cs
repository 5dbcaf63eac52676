/*
 * Runs the region-clear screen as a state machine stepped once per update. It first decides
 * whether the region is a story region and whether the class-change class or any card level cap
 * will change, then shows a black background and a clear title. It waits for a timeout or click,
 * and then either scrolls the title up to show a class-change/level-cap panel or goes straight to
 * hiding. Afterwards it plays up to four auto clips named by the current camera action, hides the
 * background and reaches End, which IsEnd reports.
 */
using UnityEngine;


public class GuiClearRegion : GuiProduct
{
	/// <summary>
	/// Number of auto-clip columns read from the action record (icon, description, name, tooltip)
	/// before the flow moves on.
	/// </summary>
	private const int AUTO_CLIP_MAX = 4;
	
	private Ixrelin.Common.PreciseTime _timer = new Ixrelin.Common.PreciseTime(0);
	
	/// <summary>
	/// Current step of the state machine; most steps advance by adding one, so the enum order is
	/// the flow order.
	/// </summary>
	private Status m_Status;
	/// <summary>
	/// These three flags are computed once in the ShowClearRegion step and reused by later steps,
	/// so they describe the region as it was when the screen opened.
	/// </summary>
	private bool _isStoryResion;
	private bool _isClassChange;
	private bool _isCardLevelCapChange;
	private GameObject _back;
	private GameObject _clearRegion;
	/// <summary>
	/// Stays null when neither flag is set, because ShowClassChangeAndLevelMax is then skipped.
	/// </summary>
	private GameObject _classChangeAndCardLevel;

	/// <summary>
	/// Replaced in OnStartProduct by the resident ClearRegionDisplayTime value (3.0 if absent),
	/// then used as the fallback when _waitSec reads the same key.
	/// </summary>
	private float DEAFULT_WAIT_SEC = 0.0f;
	private float _waitSec;

	private int _autoClipIndex;
	
	private static System.Collections.Generic.Dictionary<string,int> se;

	/// <summary>
	/// A region counts as story when its sheet cost is 0, unless the current camera action's group
	/// is "is_story" or "not_story", which overrides the cost; any other group falls back to the
	/// cost.
	/// </summary>
	private static bool IsStoryResion()
	{
		Ixrelin.DataSheet.SheetData2.DataRecord row = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
		bool isStoryResion = ( row.GetCost() == 0 );

		Ixrelin.DataSheet.RecordSheet15.Record act = Ixrelin.Zone.Api.GetCurrentActionCamera().GetElementAction();
		string story = act.GetGroup();
		if( string.IsNullOrEmpty( story ) == false )
		{
			switch( story )
			{
			case "is_story":
				return true;
				
			case "not_story":
				return false;
			}
		}
		return isStoryResion;
	}

	/// <summary>
	/// Only search regions (cost 4) and story regions are checked, each against its own region
	/// list; the result is whether the enabled class differs between now and next. Rising to class
	/// 5 also sets the flag that shows the class-change auto clip.
	/// </summary>
	private static bool IsClassChange( bool isStoryResion )
	{
		Ixrelin.DataSheet.SheetData2.DataRecord row = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
		bool isSearchResion = ( row.GetCost() == 4 );

		// 探索じゃなくてストーリーエリアじゃないなら盤を確認する必要はなし.
		if( isSearchResion == false && isStoryResion == false )
		{
			return false;
		}

		// 探索エリアなら探索エリアか確認する.
		if( isSearchResion )
		{
			if( !Ixrelin.Db.Api.IsClassChangeSearchRegion( Ixrelin.Db.Api.GetRegion() ) )
			{
				return false;	// 探索エリアじゃない.
			}
		}
		else 
		{
			// ストーリーエリアならストーリーエリアか確認する.
			if( !Ixrelin.Db.Api.IsClassChangeStroyRegion( Ixrelin.Db.Api.GetRegion() ) )
			{
				return false;	// ストーリーエリアじゃない.
			}
		}

		int classPrev = Ixrelin.Db.Api.GetEnableClassChangeClass();
		int classNext = Ixrelin.Db.Api.GetEnableClassChangeClassNext( isStoryResion );

		if( classPrev < classNext )
		{
			// 最大クラスを超えた
			if( classNext == 5 )
			{
				Ixrelin.Db.Api.SetShowClassChangeAutoClip( true );
			}
		}		
				
		return (classPrev != classNext);
	}

	/// <summary>
	/// Card classes are checked as 1..GetExistCardClass(); the first class whose current and next
	/// caps differ returns true, and zero classes return false.
	/// </summary>
	private static bool IsCardLevelCapChange( bool isStoryResion )
	{
		int cardClassMax = Ixrelin.Db.Api.GetExistCardClass();
		for( int card = 0; card < cardClassMax; card++ )
		{
			if( Ixrelin.Db.Api.GetCardLevelCap( card + 1 ) != Ixrelin.Db.Api.GetCardLevelCapNext( card + 1, isStoryResion ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Empty sound and effect columns fall back to fixed text ids; the title fallback depends on
	/// IsStoryResion, evaluated again here.
	/// </summary>
	private static void GetTitleAndMessageId( out string titleId, out string messageId )
	{
		Ixrelin.DataSheet.RecordSheet15.Record act = Ixrelin.Zone.Api.GetCurrentActionCamera().GetElementAction();
		string title = act.GetSound();
		string message = act.GetEffect();

		if (string.IsNullOrEmpty(title))
		{
			titleId = IsStoryResion() ? "$reg_clear_00" : "$reg_clear_02";
		}
		else
		{
			titleId = title;
		}
		messageId = string.IsNullOrEmpty( message ) ? "$reg_clear_01" : message;
	}

	public bool IsEnd()
	{
		return m_Status == Status.End;
	}
	
	protected override void OnStartProduct()
	{
		SetupFallThroughClick( false );

		m_FallThroughCollisionMask.SetDepth((int)m_SortId);

		DEAFULT_WAIT_SEC = Ixrelin.Field.Api.GetResidentFloat( "ClearRegionDisplayTime", 3.0f );

		// 親のStartを呼ぶ
		base.OnStartProduct();
	}
	
	
	/// <summary>
	/// Returns null when the control is null or its hide loop has finished, in which case it is
	/// also marked destroy-on-hide and destroyed through this product by name; otherwise it returns
	/// the control so the caller keeps polling. Callers assign the result back, so the field turns
	/// null and stays null.
	/// </summary>
	GameObject WaitHideControl( GameObject control )
	{
		if( control == null )
		{
			return null;
		}
		GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>(control);
		if( product.IsShowHideLoopLayoutControl( false ) )
		{
			product.SetHideDestroy( true );
			Ixrelin.Gui.Util.GetProduct<GuiProduct>(gameObject).DestroyControl( product.name );
			return null;
		}
		return control;
	}

	/// <summary>
	/// Fills the six labels Label_Loc0..5 from the $reg_clear_06 format with class number, current
	/// cap and next cap. With three card classes, labels 0-2 are enabled and 3-5 disabled, though
	/// all six still get text.
	/// </summary>
	private static void SetLevelMaxChangeTexts(GameObject cardLevel, bool isStoryResion)
	{
		string fomatMessageId = Ixrelin.Gui.Util.GetGuiText("$reg_clear_06").GetText();

		int cardClassMax = Ixrelin.Db.Api.GetExistCardClass();
		for (int i = 0, loopOut = 6; i < loopOut; i++)
		{
			string name = "Label_Loc" + i.ToString();
			UILabel label = Ixrelin.Gui.Util.GetComponent<UILabel>(cardLevel, name );
			label.enabled = ( i < cardClassMax );
			Ixrelin.Gui.Util.SetText(label, Ixrelin.Gui.Util.GetGuiText(string.Format(fomatMessageId, i + 1, Ixrelin.Db.Api.GetCardLevelCap(i + 1), Ixrelin.Db.Api.GetCardLevelCapNext(i + 1, isStoryResion))));
		}
	}

	private static void DisableLevelMaxChangeTexts(GameObject cardLevel)
	{
		// カードレベル上限いっぱい
		for (int i = 0, loopOut = 6; i < loopOut; i++)
		{
			string name = "Label_Loc" + i.ToString();
			UILabel label = Ixrelin.Gui.Util.GetComponent<UILabel>(cardLevel, name );
			label.enabled = false;
		}
	}

	// 毎ループ時にコールされます
	protected override void OnUpdateProduct()
	{
		// Read before base.OnUpdateProduct and added to _timer only in WaitSelectClearRegion.
		Ixrelin.Common.PreciseTime timeDelta = Ixrelin.App.Api.GetPreciseTime();
		
		// 親のUpdateを呼ぶ
		base.OnUpdateProduct();

		switch (m_Status)
		{
		case Status.ShowClearRegion:
			_isStoryResion = IsStoryResion();
			_isClassChange = IsClassChange( _isStoryResion );
			_isCardLevelCapChange = IsCardLevelCapChange( _isStoryResion );

			Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_region_clear");

			// 背景
			_back = CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutFieldBlackbg, "clearRegionBack", new CreateControlInstanceArg(base.gameObject));
			GuiProduct backProduct = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_back);

			_clearRegion = CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutFieldClaerTitleLabel.ToString(), "clearRegion", new CreateControlInstanceArg(base.gameObject));
			GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_clearRegion);

			Ixrelin.DataSheet.SheetData2.DataRecord row = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
			GameObject clearTitleLabel = product.GetLayoutControl("ClaerTitleLabel");

			string titleId = "";
			string messageId = "";
			GetTitleAndMessageId(out titleId, out messageId);
			
			Ixrelin.Gui.Util.SetText( Ixrelin.Gui.Util.GetComponent<UILabel>( clearTitleLabel, "Label_Text0" ), Ixrelin.Gui.Util.GetGuiText( titleId ) );
			// The message id is a format string whose first slot receives the text looked up from
			// the region row's prefab column.
			Ixrelin.Gui.Util.SetText( Ixrelin.Gui.Util.GetComponent<UILabel>( clearTitleLabel, "Label_Loc" ),
			                        Ixrelin.Gui.Util.GetGuiText(
				string.Format(
					Ixrelin.Gui.Util.GetGuiText( messageId ).GetText(),
					Ixrelin.Gui.Util.GetGuiText( row.GetPrefab() ).GetText()
				)
			));
			backProduct.ShowHideLayoutControl( true, false );
			product.ShowHideLayoutControl( true, false );

			m_Status = (Status)(m_Status + 1);
			break;
			
		case Status.WaitShowClearRegion:
			GuiProduct cr = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_clearRegion);
			if( cr.IsShowHideLoopLayoutControl(true) )
			{
				// Timer and wait time are set only once the title is fully shown, so the display
				// time counts from that point.
				_timer = new Ixrelin.Common.PreciseTime(0);
				_waitSec = Ixrelin.Field.Api.GetResidentFloat("ClearRegionDisplayTime", DEAFULT_WAIT_SEC);
				m_Status = (Status)(m_Status + 1);
			}
			break;
			
		case Status.WaitSelectClearRegion:
			_timer += timeDelta;
			// A fall-through click in this state ends the wait early through the same
			// ChangeToScrollUpOrHide call.
			if (_timer.GetSecond() > _waitSec)
			{
				ChangeToScrollUpOrHide();
			}
			break;
			
		case Status.ScrollUp:
			// Waits for the FieldIn action started in ChangeToScrollUpOrHide before building the
			// second panel.
			if (Ixrelin.Gui.Util.IsActionEnd(_clearRegion, Ixrelin.Gui.Constants.Action.FieldIn))
			{
				m_Status = (Status)(m_Status + 1);
			}
			break;

		case Status.ShowClassChangeAndLevelMax:
			// Both flags set keeps the default layout, class change alone picks Title2, and cap
			// change alone picks Title3; this step is only reached when at least one flag is set.
			Ixrelin.Gui.GuiManager.ResidentResource tableId = Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutFieldClearTitle;

			if( _isClassChange && !_isCardLevelCapChange )
			{
				tableId = Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutFieldClearTitle2;
			}

			if( !_isClassChange &&  _isCardLevelCapChange )
			{
				tableId = Ixrelin.Gui.GuiManager.ResidentResource.g_LayoutFieldClearTitle3;
			}

			_classChangeAndCardLevel = CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, tableId.ToString(), "classChangeAndCardLevel", new CreateControlInstanceArg(base.gameObject));
			GuiProduct classChangeAndLevelMaxP = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_classChangeAndCardLevel);
			
			
			if (_isClassChange)
			{
				GameObject classChange = classChangeAndLevelMaxP.GetLayoutControl("ClassChange");
				Ixrelin.Gui.Util.SetText( Ixrelin.Gui.Util.GetComponent<UILabel>( classChange, "Label_Text0" ), Ixrelin.Gui.Util.GetGuiText( "$reg_clear_03"  ) );

				int nowClass = Ixrelin.Db.Api.GetEnableClassChangeClassNext(_isStoryResion);
				// The text shows the step into the next class, e.g. next class 3 formats as 2 and
				// 3.
				string classMessageId = string.Format( Ixrelin.Gui.Util.GetGuiText( "$reg_clear_04" ).GetText(), nowClass - 1, nowClass );//"本来の間盤解放！クラス%dから%dに現在の間盤が追加された"
				Ixrelin.Gui.Util.SetText( Ixrelin.Gui.Util.GetComponent<UILabel>( classChange, "Label_Loc" ), Ixrelin.Gui.Util.GetGuiText( classMessageId ) );
			}

			if (_isCardLevelCapChange)
			{
				GameObject cardLevel = classChangeAndLevelMaxP.GetLayoutControl("CardLevel");
				Ixrelin.Gui.Util.SetText( Ixrelin.Gui.Util.GetComponent<UILabel>( cardLevel, "Label_Text0" ), Ixrelin.Gui.Util.GetGuiText( "$reg_clear_05"  ) );
				SetLevelMaxChangeTexts(cardLevel, _isStoryResion);
			}
			
			classChangeAndLevelMaxP.ShowHideLayoutControl(true, false);

			m_Status = (Status)(m_Status + 1);
			break;

		case Status.WaitShowClassChangeAndLevelMax:
			GuiProduct cll = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_classChangeAndCardLevel);
			if( cll.IsShowHideLoopLayoutControl(true) )
			{
				m_Status = (Status)(m_Status + 1);
			}
			break;

		case Status.WaitSelectClassChangeAndLevelMax:
			// Stays idle until OnFallThroughClick moves the flow to Hide.
			break;

		case Status.Hide:
			GuiProduct cr2 = null;
			cr2 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_clearRegion);
			cr2.ShowHideLayoutControl(false, false);

			if (_classChangeAndCardLevel != null)
			{
				cr2 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_classChangeAndCardLevel);
				cr2.ShowHideLayoutControl(false, false);
			}

			m_Status = (Status)(m_Status + 1);
			break;

		case Status.WaitHide:
			// クリアリージョンのみ
			_clearRegion = WaitHideControl(_clearRegion);
			_classChangeAndCardLevel = WaitHideControl(_classChangeAndCardLevel);
			// WaitHideControl returns null for a null field, so a panel that was never built
			// counts as already gone.
			if( _clearRegion == null && _classChangeAndCardLevel == null )
			{
				m_Status = (Status)(m_Status + 1);
			}
			break;

		case Status.AutoClip:
			Ixrelin.DataSheet.RecordSheet15.Record act = Ixrelin.Zone.Api.GetCurrentActionCamera().GetElementAction();
			string clipId = null;
			// Index 0-3 selects the icon, description, name and tooltip columns of the current
			// action, which are used as StringValueSheet ids.
			switch( _autoClipIndex )
			{
			case 0: 
				clipId = act.GetIcon();
				break;
			case 1:
				clipId = act.GetDescription();
				break;
			case 2:
				clipId = act.GetName();
				break;
			case 3:
				clipId = act.GetTooltip();
				break;
			}
			if (string.IsNullOrEmpty(clipId))
			{
				// The first empty column ends the auto clips and skips the rest; e.g. with icon
				// and description set but name empty, two clips play before HideBack.
				m_Status = Status.HideBack;
			}
			else
			{
				Ixrelin.DataSheet.StringValueSheet.StringValueRecord autoClip = Ixrelin.DataSheet.StringValueSheet.Find(clipId);
				Ixrelin.Gui.Api.CreateAutoClip(autoClip.GetText1(), autoClip.GetText2());
				m_Status = (Status)(m_Status + 1);
			}
			break;
			
		case Status.WaitAutoClip:
			if( Ixrelin.Gui.Api.IsAutoClipFinish() )
			{
				_autoClipIndex++;
				// After the fourth clip, adding one lands on HideBack; otherwise the next column
				// is tried.
				if( _autoClipIndex == AUTO_CLIP_MAX )
				{
					m_Status = (Status)(m_Status + 1);
				}
				else
				{
					m_Status = Status.AutoClip;
				}
			}
			break;
			
		case Status.HideBack:
			GuiProduct bp = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_back);
			bp.ShowHideLayoutControl(false, false);
			m_Status = (Status)(m_Status + 1);
			break;
			
		case Status.WaitHideBack:
			// 戻るのみ
			_back = WaitHideControl(_back);
			if( _back == null )
			{
				// 終了します!
				// GUIのDestroyは、EndWindowでやっています。
				
				SetHideDestroy( true );

				// Hide runs with destroy-on-hide set, and the move to End makes IsEnd return true.
				Hide();

				m_Status = (Status)(m_Status + 1);
			}
			break;
		case Status.End:
			break;
		}
	}

	/// <summary>
	/// Called both by the timer and by a click in WaitSelectClearRegion; with no class or cap
	/// change, the scroll and the second panel are skipped.
	/// </summary>
	void ChangeToScrollUpOrHide()
	{
			// クラスが上がるかレベルが上がるなら
			if( _isClassChange || _isCardLevelCapChange )
			{
				GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_clearRegion);
				product.PlayAction( Ixrelin.Gui.Constants.Action.FieldIn );
				m_Status = Status.ScrollUp;
			}
			// クラスも上がらない、レベルも上がらないなら
			else
			{
				m_Status = Status.Hide;
			}
	}

	/// <summary>
	/// Clicks act only in the two waiting states; elsewhere they are only logged.
	/// </summary>
	protected override void OnFallThroughClick()
	{
		Ixrelin.Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnFallThroughClick" : string.Empty );
		switch  ( m_Status )
		{
		case Status.WaitSelectClearRegion:
			ChangeToScrollUpOrHide();
			break;
			
		case Status.WaitSelectClassChangeAndLevelMax:
			m_Status = Status.Hide;
			break;
		}
	}
	
	private enum Status
	{
		ShowClearRegion,
		WaitShowClearRegion,
		WaitSelectClearRegion,
		ScrollUp,
		ShowClassChangeAndLevelMax,
		WaitShowClassChangeAndLevelMax,
		WaitSelectClassChangeAndLevelMax,
		Hide,
		WaitHide,
		AutoClip,
		WaitAutoClip,
		HideBack,
		WaitHideBack,
		End,
	};
}
