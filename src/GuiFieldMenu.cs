/*
 * Holds the state and helpers for the field menu screen, a GuiProduct covering the region map,
 * ring menu, overdrive button, player status bar, and the telepo and to-player buttons. Currency
 * labels animate through Countup entries indexed by CountupType. HoldPlayerStatus either snapshots
 * stamina values from the database or moves the magic stone and gil countups to the current
 * database values. The MapScale setter clamps the zoom to the range set in the constructor,
 * resizes a dummy widget to match, and marks widgets as changed. Management icon atlases go
 * through a load, poll, unload, poll sequence, and releasing the foot hold press stops the local
 * player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Sound;
using Ixrelin.Effect;
using Ixrelin.Field;
using Ixrelin.Field.Util;
using Ixrelin.DataSheet;
using Ixrelin.App;

using _Countup = Ixrelin.Field.Util.Countup;
using _VfxMatrix = Ixrelin.Effect.VfxMatrix;

public partial class GuiFieldMenu : GuiProduct
{
	/// <summary>
	/// IsEndShowMapAction is true only while this is ChangeMenuModeStep.End.
	/// </summary>
	private ChangeMenuModeStep _changeMenuModeStep;
	private LinkedList<RegionIcon> _regionIconList;
	private LinkedListNode<RegionIcon> _regionIconNode = null;

	private static bool showInfomaion = false;
	private static string[] s_arrivalRewards = new string[4];

	public Mode RegionMapMode { get { return m_Mode; } }

	public GameObject TapGameObject
	{
		get { return m_TapGameObject; }
	}

	public GuiNavigationMapSprite NavigationMapSprite
	{
		get { return m_NavigationMapSprite; }
	}

	private GuiAtlasData ResidentManagementIconAtlas
	{
		get { return _managementIconAtlas; }
	}

	/// <summary>
	/// Plays a GUI sound effect. With OneFrameMarge, the string resourceName + "/" + seName is used
	/// as a key, and a key already in _oneFramePlaySeList suppresses playback. For example, two
	/// calls with "a" and "b" produce the key "a/b" twice but play only once while the set keeps
	/// that key. Force, and any option without its own case, always plays.
	/// </summary>
	public void PlaySe(string resourceName, string seName, PlaySeOption option)
	{
		bool execute = true;
		switch (option)
		{
			case PlaySeOption.Force:
				break;
			case PlaySeOption.OneFrameMarge:
				string key = resourceName + "/" + seName;
				// The set is created lazily on the first merged call.
				if (_oneFramePlaySeList == null)
				{
					_oneFramePlaySeList = new HashSet<string>();
				}
				if (_oneFramePlaySeList.Contains(key))
				{
					execute = false;
				}
				_oneFramePlaySeList.Add(key);
				break;
		}
		if (execute)
		{
			// The resource name is resolved through GetSoundResourceName before the sound is
			// created in the Gui category.
			Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName(resourceName), seName, 1.0f, 0, 0, false, -1, 1.0f);
		}
	}

	/// <summary>
	/// Setting true snapshots stamina, party stamina, their maxima and their decrease times into
	/// the _hold fields. Setting false moves the magic stone and gil countups to the current
	/// database values over the default time.
	/// </summary>
	public bool HoldPlayerStatus
	{
		get { return _holdPlayerStatus; }
		set
		{
			_holdPlayerStatus = value;
			if (!_holdPlayerStatus)
			{
				SetCountup(CountupType.MagicStone, (uint)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.MagicStone));
				SetCountup(CountupType.Gil, (uint)Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Gill));
			}
			else
			{
				_holdStamina = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Stamina);
				_holdPartyStamina = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.MultiStamina);
				_holdStaminaMax = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.StaminaMax);
				_holdPartyStaminaMax = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.MultiStaminaMax);
				_holdStaminaDecTime = DbManager.Instance._staminaDecTime;
				_holdPartyStaminaDecTime = DbManager.Instance._multi_staminaDecTime;
			}
		}
	}

	public void SetCollisionEnable(bool b)
	{
		m_FallThroughCollisionMask.SetEnable(b);
	}

	/// <summary>
	/// Adds 0.5 before the uint cast so the float target rounds to the nearest integer. For
	/// example, 99.6 becomes 100.1 and then 100.
	/// </summary>
	public uint GetCountupTarget(CountupType type)
	{
		return (uint)(_countup[(int)type].TargetValue + 0.5f);
	}

	/// <summary>
	/// Does nothing until _countup exists. Otherwise it retargets the entry for type to value along
	/// a linear curve over time, which defaults to 1.0.
	/// </summary>
	public void SetCountup(CountupType type, uint value, float time = 1.0f)
	{
		if (_countup != null)
		{
			_countup[(int)type].SetTargetValue(value, new PreciseTime(time), Ixrelin.Field.Api.CurveType.Linear);
		}
	}

	public OuterPlayerThumnailManager GetOuterPlayerThumnailManager()
	{
		return _outerPlayerThumnailManager;
	}

	public bool RequestRefleshDiffLevel
	{
		get { return _requestRefleshDiffLevel; }
		set { _requestRefleshDiffLevel = value; }
	}

	public GameObject StaminaEffObj
	{
		get { return m_StaminaEffObj; }
	}

	public Ixrelin.Gui.StaminaSkin StaminaSkin
	{
		get { return m_StaminaSkin; }
	}


	/// <summary>
	/// Starts with five sub menu slots and the ring menu set to TabKind.Max. The zoom range from
	/// 0.01 to 3.0 is the one MapScale clamps to.
	/// </summary>
	public GuiFieldMenu()
	{
		m_Status = Status.Init;
		m_NavigationMapSize = Vector2.zero;
		m_RingMenuButtonList = new List<GameObject>();
		m_SubMenuArray = new GuiFieldSubMenuList[5];
		m_ActiveRingMenu = GuiMainMenu.TabKind.Max;
		m_vOverDriveButtonOffset = Vector3.zero;
		m_GadgetInfoList = new List<GadgetInfo>();
		_tweenrList = new LinkedList<UITweener>();
		m_RouteInfoList = new List<RouteInfo>();
		m_OuterPlayerIconList = new List<OuterPlayerIconInfo>();
		_widgetList = new LinkedList<UIWidget>();
		_widgetAlwayChangeList = new LinkedList<UIWidget>();
		_outerPlayerThumnailManager = new OuterPlayerThumnailManager();
		m_GadgetName = string.Empty;
		m_GadgetPos = Vector3.zero;
		m_bShowHideFieldStatus = true;
		_telepoCurrentGadget = string.Empty;

		_maxScale = 3.0f;
		_minScale = 0.01f;
		_refreshRegionSaveData = true;
	}

	public UIScrollView m_NavigationMapScrollView;

	private UIButtonMessage m_ViewSpriteClick;

	private Status m_Status;

	private Mode m_Mode;

	private float m_ViewOffsetCurrent;
	private float m_MapOffsetCurrent;
	private float m_ViewOffsetTarget;
	private float m_MapOffsetTarget;

	private GameObject m_ViewSprite;
	public GameObject m_MapSprite;
	private GameObject m_MapScrollMenu;

	private float m_SqrtRegionMapIconSize;
	private GameObject m_RegionMapIconRoot;

	private GameObject m_TapSprite;
	private GameObject m_TapGameObject;
	private bool m_TapSpriteBossInfo;

	private GameObject _selectDeckObject;

	private bool _selectRental;

	private GameObject _selectRentalObject;

	private UIPanel m_NavigationMapPanel;
	private UIWidget _dummyWidget;
	private GuiNavigationMapSprite m_NavigationMapSprite;
	private Vector2 m_NavigationMapSize;

	private GameObject m_MenuLayer;
	private UIPanel m_MenuLayerPanel;
	private GameObject m_SubMenuLayer;
	private GameObject m_WorldMapLayer;

	private GameObject m_TopBar;
	private GameObject m_RewardStatus;
	private bool m_BattleStatusExist;

	private GameObject m_RingMenu;
	private List<GameObject> m_RingMenuButtonList;
	private GuiFieldSubMenuList[] m_SubMenuArray;
	private GuiMainMenu.TabKind m_ActiveRingMenu;

	private GameObject m_FairyStoneButton;
	private GameObject m_GillButton;

	private GameObject m_OverDriveButtonRoot;
	private GameObject m_OverDriveButton;
	private GameObject m_OverDriveDisplay;
	private GameObject m_OverDriveOnDisplay;
	private UILabel m_LabelOverDriveButton;
	private UILabel m_LabelOverDriveDisplay;
	private UILabel m_LabelOverDriveOnDisplay;
	private Vector3 m_vOverDriveButtonOffset;

	private GameObject m_PlayerStatus;
	private GameObject m_RouteLockObj;

	private GuiAtlasData _managementIconAtlas = null;
	private HashSet<string> _oneFramePlaySeList;

	private UILabel m_LabelLevel;
	private UILabel m_LabelName;

	/// <summary>
	/// The _hold fields keep the stamina snapshot taken when HoldPlayerStatus is set to true.
	/// </summary>
	private bool _holdPlayerStatus = false;
	private int _holdStamina;
	private int _holdStaminaMax;
	private ulong _holdStaminaDecTime;
	private int _holdPartyStamina;
	private int _holdPartyStaminaMax;
	private ulong _holdPartyStaminaDecTime;
	/// <summary>
	/// Indexed by (int)CountupType in GetCountupTarget and SetCountup.
	/// </summary>
	private Countup[] _countup;
	private UILabel m_LabelMagicStone;
	private UILabel m_LabelGil;
	private UILabel m_LabelGetCardCount;
	private UILabel m_LabelGetCardRareCount;
	private UILabel m_LabelGetTreasureCount;
	private UILabel m_LabelStaminaCost;
	private UISprite m_JobIcon;


	private List<GadgetInfo> m_GadgetInfoList;
	private LinkedList<UITweener> _tweenrList;

	private List<RouteInfo> m_RouteInfoList;

	private List<OuterPlayerIconInfo> m_OuterPlayerIconList;
	public LinkedList<GadgetInfo> _tapTargetGadgets = new LinkedList<GadgetInfo>();
	public LinkedList<RouteInfo> _tapTargetRouteLocks = new LinkedList<RouteInfo>();

	private LinkedList<UIWidget> _widgetList;
	private LinkedList<UIWidget> _widgetAlwayChangeList;

	private GuiGesturePan m_GesturePan;
	private OuterPlayerThumnailManager _outerPlayerThumnailManager;
	private GameObject m_StaminaProgressBarControl;
	private SliderInfo m_StaminaSliderInfo;
	private GadgetWindowKind m_GadgetWindowKind;
	private string m_GadgetName;

	private Vector3 m_GadgetPos;
	private bool m_bIsShowMap;
	private bool m_bIsFieldMove;
	private bool m_bIsShowPlayerStatus;
	private bool m_bShowHideFieldStatus;

	private bool _requestRefleshDiffLevel = false;

	private GameObject _restTimer;
	private UIWidget[] _restTimerWidgets;
	private UILabel _labelTimeValue0;
	private UILabel _labelTimeValue1;
	private UILabel _labelTimeString0;
	private UILabel _labelTimeString1;

	private GameObject m_StaminaEffObj;
	private StaminaSkin m_StaminaSkin;

	private GameObject m_StaminaButtonObj;
	private GameObject[] m_StaminaButtonToggleObj;
	private GuiCollisionMask m_FootHoldCollisionMask;
	private bool footHoldCollisionPress;

	/// <summary>
	/// Telepo steps start at Init. By contrast, _toPlayerStep below starts at End.
	/// </summary>
	private TelepoEnableStep _telepoEnableStep = TelepoEnableStep.Init;
	private TelepoStep _telepoStep = TelepoStep.Init;
	private GameObject _telepoButtonObject = null;
	private string _telepoCurrentGadget;
	private GameObject _telepoFadeOutObject = null;
	private GameObject[] _telepoTab;
	private TweenAlpha[] _telepoTweenAlphaShowLoop;
	private bool _clearTelepo = false;
	private Ixrelin.Effect.Api.EffectHandle _telepoLoopEffectHandle;
	private Ixrelin.Gui.Api.GuiHandle _colosseumTelepoOutHandle;

	/// <summary>
	/// True only during the TapWait, FadeIn and FadeInWait telepo steps.
	/// </summary>
	public bool IsTapTelepoTarget()
	{
		if (_telepoStep == TelepoStep.TapWait || _telepoStep == TelepoStep.FadeIn || _telepoStep == TelepoStep.FadeInWait)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only raises _clearTelepo. Nothing is torn down here.
	/// </summary>
	public void ClearTelepo()
	{
		_clearTelepo = true;
	}

	public void SetTelepoEffectLoopOff()
	{
		Ixrelin.Effect.Api.SetEffectLoopOff(_telepoLoopEffectHandle);
	}

	public TelepoEnableStep GetTelepoEnableStep()
	{
		return _telepoEnableStep;
	}

	public TelepoStep GetTelepoStep()
	{
		return _telepoStep;
	}

	public GameObject TelepoObject { get { return _telepoButtonObject; } }
	/// <summary>
	/// Finds the "Tab01" child under the telepo button, then the "Button" child under that.
	/// </summary>
	public GameObject TutorialButtonObject 
	{
		get 
		{
			return Ixrelin.Gui.Util.FindAllChildrenGameObject(
							Ixrelin.Gui.Util.FindAllChildrenGameObject(_telepoButtonObject, "Tab01", false),
							"Button", false);
		} 
	} 


	private ToPlayerStep _toPlayerStep = ToPlayerStep.End;
	private ToPlayerEnableStep _toPlayerEnableStep = ToPlayerEnableStep.Init;
	private GameObject _toPlayerButtonObject = null;
	private MoveRegionMap _toPlayerMove = null;

	public bool IsEndShowMapAction
	{
		get { return _changeMenuModeStep == ChangeMenuModeStep.End ? true : false; }
	}

	/// <summary>
	/// マップ全体の拡大率
	/// </summary>
	public float MapScale
	{
		// Reads only x because the setter always applies the same value to all three axes.
		get { return m_MapScrollMenu.transform.localScale.x; }
		set
		{
			// Ignores changes of 0.0001 or less, so repeated identical values do not trigger
			// widget updates.
			if (Mathf.Abs(m_MapScrollMenu.transform.localScale.x - value) > 0.0001f)
			{
				float scale = value;
				if (scale > _maxScale)
				{
					scale = _maxScale;
				}
				if (scale < _minScale)
				{
					scale = _minScale;
				}
				m_MapScrollMenu.transform.localScale = new Vector3(scale, scale, scale);
				// The dummy widget follows the scaled map size, truncated to int. For example, a
				// 1024 by 512 sprite at a requested scale of 5 clamps to 3 and gives 3072 by 1536.
				_dummyWidget.height = (int)(m_NavigationMapSprite.height * scale);
				_dummyWidget.width = (int)(m_NavigationMapSprite.width * scale);

				//変化したので登録する
				UpdateWidgetMarkAsChange();
			}
		}
	}

	private float _maxScale;
	private float _minScale;

	private GameObject m_PlayerIcon;
	
	private GameObject _stampDrawBaseObject;

	private bool _refreshRegionSaveData;

	private Ixrelin.Gui.Api.GuiHandle _longPressGuiHandle;
	private GameObject _longPressObject;
	private DateTime _refreshTime;

	/// <summary>
	/// Returns half the navigation map sprite's width and height with z set to 1. For example, a
	/// 2048 by 1024 sprite gives (1024, 512, 1).
	/// </summary>
	public Vector3 GetBaseScale()
	{
		Vector3 localBaseScale = new Vector3(m_NavigationMapSprite.width * 0.5f, m_NavigationMapSprite.height * 0.5f, 1.0f);
		return localBaseScale;
	}

	/// <summary>
	/// Linear scan that returns the first entry whose m_strName matches, or null when none does.
	/// </summary>
	public RouteInfo FindRouteInfo(string name)
	{
		for (int i = 0; i < m_RouteInfoList.Count; i++)
		{
			if (m_RouteInfoList[i].m_strName == name)
			{
				return m_RouteInfoList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same first-match linear scan over gadgets, returning null when nothing matches.
	/// </summary>
	public GadgetInfo FindGadgetInfo(string name)
	{
		for (int i = 0; i < m_GadgetInfoList.Count; i++)
		{
			if (m_GadgetInfoList[i].m_strName == name)
			{
				return m_GadgetInfoList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Filter for AddComponentList and RemoveComponentList that accepts tweeners whose tweenGroup
	/// is 102. It expects obj to be a UITweener.
	/// </summary>
	public static bool IsUITweenerShowLoop(object obj)
	{
		UITweener t = obj as UITweener;
		
		return t.tweenGroup == 102;
	}


	/// <summary>
	/// Filter that accepts every component.
	/// </summary>
	public static bool IsTrue(object obj)
	{
		return true;
	}
	/// <summary>
	/// Walks obj depth first. It appends the matching T components on each object before visiting
	/// its children in index order. A null obj does nothing, and calling this twice on the same
	/// tree appends the same components twice.
	/// </summary>
	public static void AddComponentList<T>(GameObject obj, ref LinkedList<T> list, Func<object,bool> func)
	{
		if( obj == null )
		{
			return;
		}

		T[] twenerList = obj.transform.GetComponents<T>();
		for( int i = 0; i < twenerList.Length; i++ )
		{
			if( func( twenerList[i] ) )
			{
				list.AddLast( twenerList[ i ] );
			}
		}
		for( int i = 0; i < obj.transform.childCount; i++ )
		{
			AddComponentList<T>( obj.transform.GetChild( i ).gameObject, ref list, func );
		}
	}
	/// <summary>
	/// Mirrors AddComponentList over the same traversal. LinkedList.Remove drops only the first
	/// occurrence of each matching component.
	/// </summary>
	public static void RemoveComponentList<T>(GameObject obj, ref LinkedList<T> list, Func<object, bool> func)
	{
		if (obj == null)
		{
			return;
		}

		T[] twenerList = obj.transform.GetComponents<T>();
		for (int i = 0; i < twenerList.Length; i++)
		{
			if (func(twenerList[i]))
			{
				list.Remove(twenerList[i]);
			}
		}
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			RemoveComponentList(obj.transform.GetChild(i).gameObject, ref list,func);
		}
	}


	/// <summary>
	/// Creates the icon from the resident pack, parented under m_RegionMapIconRoot at the
	/// navigation map sprite's depth, with its position, rotation and scale packed into a
	/// VfxMatrix.
	/// </summary>
	public GameObject CreateIcon(string resourceName,string instanceName,Vector3 pos,Quaternion rot,Vector3 scale)
	{
	    CreateControlInstanceArg arg = new CreateControlInstanceArg(m_RegionMapIconRoot, m_NavigationMapSprite.depth);
		arg.m_Matrix = new VfxMatrix(pos, rot, scale);

        return CreateControl(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, resourceName, instanceName, arg);
	}

	/// <summary>
	/// Calls Push on every gadget. PopRemoveResidentManagementIcon calls Pop on every gadget in the
	/// same list order.
	/// </summary>
	public void PushRemoveResidentManagementIcon()
	{
		for( int i = 0; i < m_GadgetInfoList.Count; i++ )
		{
			GadgetInfo info = m_GadgetInfoList[ i ];
			info.Push();
		}
	}
	public void PopRemoveResidentManagementIcon()
	{
		for( int i = 0; i < m_GadgetInfoList.Count; i++ )
		{
			GadgetInfo info = m_GadgetInfoList[ i ];
			info.Pop();
		}
	}

	/// <summary>
	/// Acts only for regions whose sheet minimum level is above zero. It creates the atlas once and
	/// starts loading it for the database's current region, not for regionName. It returns true
	/// only when a new load was started.
	/// </summary>
	public bool LoadResidentManagementIcon(string regionName)
	{
		var sheet = SheetData2.Find(regionName);
		if (sheet.GetMinLevel() > 0)
		{
			if (_managementIconAtlas == null)
			{
				_managementIconAtlas = new Ixrelin.Gui.GuiAtlasData("___Image", Ixrelin.Gui.GuiAtlasData.Kind.ManagementIcon);
				_managementIconAtlas.LoadResource(Ixrelin.Db.Api.GetRegion());
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Poll after LoadResidentManagementIcon. It stays false until the atlas exists and has loaded,
	/// and every call that returns true also calls CreateInstance.
	/// </summary>
	public bool IsLoadedResidentManagementIcon()
	{
		if (_managementIconAtlas == null)
		{
			return false;
		}
		if (!_managementIconAtlas.IsLoaded())
		{
			return false;
		}
		_managementIconAtlas.CreateInstance();
		return true;
	}

	/// <summary>
	/// Null or empty names return false. Unloading starts here, but the atlas reference is kept
	/// until IsUnLoadedResidentManagementIcon sees the unload finish.
	/// </summary>
	public bool UnLoadResidentManagementIcon(string regionName)
	{
		if (string.IsNullOrEmpty(regionName))
		{
			return false;
		}
		var sheet = SheetData2.Find(regionName);
		if (sheet.GetMinLevel() > 0)
		{
			if (_managementIconAtlas != null)
			{
				_managementIconAtlas.UnLoadResource();
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Once the unload completes, the reference is dropped, so a later LoadResidentManagementIcon
	/// creates a new atlas.
	/// </summary>
	public bool IsUnLoadedResidentManagementIcon()
	{
		if(_managementIconAtlas == null )
		{
			return false;
		}
		if( !_managementIconAtlas.IsUnLoaded() )
		{
			return false;
		}
		_managementIconAtlas = null;
		return true;
	}

	static bool first_created = false;


	/// <summary>
	/// Runs the base initialisation first, then allows the menu to take focus.
	/// </summary>
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		Ixrelin.Gui.Api.CreateInstanceArg arg = tag;

		base.Init(arg);

		m_bIsCanFocus = true;
	}

	public void SetFootHoldCollisionMask(bool b)
	{
		m_FootHoldCollisionMask.SetEnable(b);
	}
	/// <summary>
	/// Records that the foot hold collision is being pressed.
	/// </summary>
	protected void __OnMousePress()
	{
		footHoldCollisionPress = true;
	}
	/// <summary>
	/// Clears the press flag. If the player's actor is found, its first actor is treated as the
	/// field player. The player's move direction is zeroed, the FSM is sent the Idle trigger, and
	/// the press move distance is reset.
	/// </summary>
	protected void __OnMouseRelease()
	{
		footHoldCollisionPress = false;
		AppActor actor = Ixrelin.App.Api.FindAppActor( Ixrelin.Db.Api.GetPlayerName() );
		if( actor != null )
		{
			FieldPlayerActor player = actor.actors[0] as FieldPlayerActor;
			player.Chara.OnSetMoveDirection( Vector3.zero );
			player.GetFsm().OnTrigger( Ixrelin.FieldActorFsm.Trigger.Idle );
			player.ResetMoveDistanceOnPress();
		}
	}
}
