/*
 * Runs the battle screen's HUD as one scene-wide component. CreateInstance loads and registers the
 * layout, then Update builds the child controls over three frames (Layout1 to Layout3) before it
 * settles in Idle. Once IsCreated is true, Show activates and sets up the controls for the current
 * job, mode and region and switches to Shown, where each frame refreshes the player HP gauge, the
 * target cursor and the enemy gauges and watches for Escape. Hide only requests teardown: the next
 * Update deactivates everything, and the status waits in WaitHide until the pause menu closes,
 * then reaches Hidden. Battle code drives the rest through setters that forward to the child
 * controls, and touch presses are re-raised through onTouchArea.
 */
using UnityEngine;
using Ixrelin.Battle;
using System.Collections.Generic;
using Ixrelin.Common;
using Ixrelin.Gui;
using Constants = Ixrelin.Gui.Constants;

/// <summary>
/// Most controls live behind GuiBattleControlReference fields whose Instance is only filled once
/// CreateInstance has run on them in Update. Members that read Instance assume that has already
/// happened.
/// </summary>
public class GuiBattleMenu : MonoBehaviour
{
	/// <summary>
	/// Set by CreateInstance and cleared by DestroyInstance. It is null before the first successful
	/// create.
	/// </summary>
	private static GuiBattleMenu singletonInstance = null;
	/// <summary>
	/// Starts at Layout1 so the first Update begins building child controls. The Status declaration
	/// order matters because IsCreated compares with &gt;= Idle.
	/// </summary>
	private Status menuStatus = Status.Layout1;

	/// <summary>
	/// Smaller touch region whose presses count as attack input. It is created in Layout3 and
	/// placed one depth below the lowest widget.
	/// </summary>
	private GuiBattleTouchArea guiTouchArea = null;
	/// <summary>
	/// Touch region that covers the full reference size and is reported with ignoreAttack set. It
	/// sits two depths below the lowest widget, so it is behind guiTouchArea.
	/// </summary>
	private GuiBattleTouchArea guiTouchAreaWithoutAttack = null;
	/// <summary>
	/// Created by the first ShowEnemyActionName call and reused afterwards.
	/// </summary>
	private GameObject enemyStateObject = null;
	/// <summary>
	/// Cursor that marks the gauge of the player's current target. UpdateSelectedEnemyGauge assigns
	/// its owner gauge.
	/// </summary>
	private GameObject fingerCursorObject = null;
	/// <summary>
	/// Eight display slots. Each entry points at a pooled object from enemyGaugeInstanceList or
	/// bossGaugeInstanceList, and a slot counts as free when it is null or its object is inactive.
	/// </summary>
	private GameObject[] enemyGaugeList = new GameObject[8];
	/// <summary>
	/// Pool of ordinary enemy gauges. The first three are built in Layout3 and the rest on demand.
	/// </summary>
	private GameObject[] enemyGaugeInstanceList = new GameObject[8];
	/// <summary>
	/// Pool of up to four raid boss gauges, instantiated only when CreateBattleEnemyGauge needs
	/// one.
	/// </summary>
	private GameObject[] bossGaugeInstanceList = new GameObject[4];
	private GameObject elementDriveDisplayObject = null;
	private GameObject breakDisplayObject = null;
	/// <summary>
	/// Built in Layout3. Show and Hide toggle it, and the popup methods call into it without a null
	/// check, so they need the layout to have finished.
	/// </summary>
	private GameObject popupEmitterObject = null;
	/// <summary>
	/// Created lazily by ShowPauseMenu. Its active state drives Pausing.
	/// </summary>
	private GameObject pauseMenuObject = null;
	/// <summary>
	/// Created by the first ShowToolTip call and parented under the field menu panel rather than
	/// under this object.
	/// </summary>
	private GameObject toolTipObject = null;
	/// <summary>
	/// Most reference fields below are built by Update's layout states through CreateInstance. The
	/// pad combo, pad attack power and full auto controls are instead created on demand.
	/// </summary>
	[SerializeField]
	private GuiBattleControlReference manaElementReference;
	[SerializeField]
	private GuiBattleControlReference playerGaugeReference;
	[SerializeField]
	private GuiBattleControlReference playerTurnReference;
	[SerializeField]
	private List<GuiBattleControlReference> cardAbilities = new List<GuiBattleControlReference>();
	[SerializeField]
	private GuiBattleControlReference elementRingReference;
	[SerializeField]
	private GuiBattleControlReference playerStateReference;
	[SerializeField]
	private GuiBattleControlReference autoButtonReference;
	[SerializeField]
	private GuiBattleControlReference fullAutoButtonReference;
	[SerializeField]
	private GuiBattleControlReference targetButtonReference;
	[SerializeField]
	private GuiBattleControlReference menuButtonReference;
	[SerializeField]
	private GuiBattleControlReference speedButtonReference;
	[SerializeField]
	private GuiBattleControlReference jobChangeReference;
	[SerializeField]
	private GuiBattleControlReference elementDriveReference;
	[SerializeField]
	private GuiBattleControlReference breakDisplayReference;
	[SerializeField]
	private GuiBattleControlReference elementInfluenceReference;
	[SerializeField]
	private GuiBattleControlReference enemyStateReference;
	/// <summary>
	/// When this is left empty, ShowJobChange shows nothing.
	/// </summary>
	[SerializeField]
	private string jobChangeTitleText = string.Empty;
	[SerializeField]
	private GameObject pauseMenuPrefab;
	[SerializeField]
	private GameObject popupEmitterPrefab;
	[SerializeField]
	private GameObject fingerCursorPrefab;
	[SerializeField]
	private GameObject enemyGaugePrefab = null;
	/// <summary>
	/// Per-slot depth step: slot i gets this value times i+1. With the default -5, slot 0 sits at
	/// -5 and slot 2 at -15; the targeted gauge is lifted to 0.
	/// </summary>
	[SerializeField]
	private int enemyGaugeDepthOffset = -5;
	/// <summary>
	/// Text key passed to Util.GetGuiText for raid boss gauge labels.
	/// </summary>
	[SerializeField]
	private string bossNameText = string.Empty;
	/// <summary>
	/// Indexed by the actor's GuardianIndex, clamped into range. An empty array leaves the servant
	/// label text unchanged, though the label is still enabled.
	/// </summary>
	[SerializeField]
	private string[] servantNameTextList = new string[]{};
	/// <summary>
	/// Chosen by GetElementInfluenceColor: the increase colour at 100 percent or more, the decrease
	/// colour below that.
	/// </summary>
	[SerializeField]
	private Color influenceIncreaseTextColor = new Color(0.0f, 1.0f, 1.0f);
	[SerializeField]
	private Color influenceDecreaseTextColor = new Color(1.0f, 0.0f, 0.0f);
	/// <summary>
	/// Uses the same 100 percent threshold as the colours and is returned by
	/// GetElementInfluenceSound.
	/// </summary>
	[SerializeField]
	private string influenceIncreaseSoundName = "system_se_eleinfluence_up";
	[SerializeField]
	private string influenceDecreaseSoundName = "system_se_eleinfluence_down";
	[SerializeField]
	private string chainCountText = "$rbt_info_11";
	[SerializeField]
	private Color chainCountColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[SerializeField]
	private Color chainCountOutline = new Color(0.3750f, 0.3181f, 0.0f, 1.0f);
	[SerializeField]
	private Color chainCountGradientBottom = new Color(1.0f, 0.8196f, 0.3765f, 1.0f);
	[SerializeField]
	private Color chainCountGradientTop = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[SerializeField]
	private List<DamageOption> damageOptionList = new List<DamageOption>();

	/// <summary>
	/// Indexed directly by the ElementAttributeType integer value. None never reaches this table
	/// because both getters return blankElementColor first. It holds seven entries, like
	/// activeElementColor.
	/// </summary>
	private static Color[] normalElementColor = new Color[]
	{
		new Color( 200.0f / 255.0f, 0.0f, 0.0f ),
		new Color( 0.0f, 190.0f / 255.0f, 1.0f ),
		new Color( 0.0f, 150.0f / 255.0f, 0.0f ),
		new Color( 190.0f / 255.0f, 180.0f / 255.0f, 0.0f ),
		new Color( 1.0f, 1.0f, 190.0f / 255.0f ),
		new Color( 140.0f / 255.0f, 80.0f / 255.0f, 1.0f),
		new Color( 1.0f, 80.0f / 255.0f, 1.0f),
	};

	/// <summary>
	/// Brighter counterpart of normalElementColor at the same indices, returned when active is
	/// true.
	/// </summary>
	private static Color[] activeElementColor = new Color[]
	{
		new Color( 1.0f, 0.0f, 0.0f ),
		new Color( 0.0f, 1.0f, 1.0f ),
		new Color( 0.0f, 1.0f, 0.0f ),
		new Color( 1.0f, 1.0f, 0.0f ),
		new Color( 1.0f, 1.0f, 150.0f / 255.0f ),
		new Color( 110.0f / 255.0f, 0.0f, 1.0f ),
		new Color( 1.0f, 0.0f, 1.0f ),
	};

	private static Color blankElementColor = new Color( 140.0f / 255.0f, 140.0f / 255.0f, 140.0f / 255.0f );

	/// <summary>
	/// Shared by two enums. GuiBattleElementType indexes it directly, while ElementAttributeType
	/// values are shifted by two, so integer value 0 reads entry 2.
	/// </summary>
	private static string[] elementIconNames =
	{
		"icon_question",
		"icon_Element_none",
		"icon_Element_fire",
		"icon_Element_water",
		"icon_Element_wind",
		"icon_Element_earth",
		"icon_Element_light",
		"icon_Element_dark",
		"icon_Element_heart",
		"icon_Element_rainbow",
	};

	/// <summary>
	/// Show instantiates these two only in regions whose spawn rate is non-zero. Their properties
	/// return null until then.
	/// </summary>
	[SerializeField] private GuiBattleControlReference padComboLabelReference;
	[SerializeField] private GuiBattleControlReference padAttackPowerReference;

	/// <summary>
	/// Keyed by sprite name and static, so the lookups done by GetStateIconAtlas are shared by
	/// every menu instance. Nothing here removes entries.
	/// </summary>
	private static Dictionary<string, UIAtlas> iconAtlasList = new Dictionary<string, UIAtlas>();//動的にアトラスをキャッシュ

	/// <summary>
	/// isPressed is true for a press and false for a release. ignoreAttack is true when the event
	/// came from guiTouchAreaWithoutAttack.
	/// </summary>
	public delegate void TouchAreaEventHandler(bool isPressed, bool ignoreAttack);
	public event TouchAreaEventHandler onTouchArea = null;

	public static GuiBattleMenu Instance
	{
		get
		{
			return singletonInstance;
		}
	}

	/// <summary>
	/// Returns the existing instance if there is one. Otherwise it loads the layout from the
	/// resident pack, instantiates it, registers it as a panel and takes its GuiBattleMenu
	/// component. A missing resource or a failed instantiate returns null and leaves the singleton
	/// unset, so a later call tries again.
	/// </summary>
	public static GuiBattleMenu CreateInstance()
	{
		if (singletonInstance == null)
		{
			GameObject goLayer = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, "g_LayoutBattleMenu");
			if (goLayer == null)
			{
				return null;
			}

			GameObject go = Ixrelin.Gui.Api.Instantiate(goLayer);
			if (go == null)
			{
				return null;
			}
			go.name = "__BattleMenu";
			GuiManager.Instance.RegisterPanel(go, Constants.SortId.Default);

			singletonInstance = go.GetComponent<GuiBattleMenu>();
		}

		return singletonInstance;
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame, but the static reference is cleared at once,
	/// so Instance is null immediately.
	/// </summary>
	public static void DestroyInstance()
	{
		if (singletonInstance != null)
		{
			Destroy(singletonInstance.gameObject);
			singletonInstance = null;
		}
	}

	public static Color GetElementColor(ElementAttributeType type, bool active)
	{
		if(active)
		{
			return GetActiveElementColor(type);
		}
		return GetNormalElementColor(type);
	}

	/// <summary>
	/// None returns the grey blank colour. Any other value indexes the seven-entry table, so a
	/// value past its end throws IndexOutOfRangeException.
	/// </summary>
	public static Color GetNormalElementColor(ElementAttributeType type)
	{
		if( type == ElementAttributeType.None )
        {
			return GuiBattleMenu.blankElementColor;
        }
		return GuiBattleMenu.normalElementColor[(int)type];
    }

	public static Color GetActiveElementColor(ElementAttributeType type)
	{
		if( type == ElementAttributeType.None )
        {
			return GuiBattleMenu.blankElementColor;
        }
		return GuiBattleMenu.activeElementColor[(int)type];
    }

	/// <summary>
	/// Offset of two: ElementAttributeType value 0 gives index 2, and value 7 gives index 9, the
	/// last entry.
	/// </summary>
	public static string GetElementIconName(ElementAttributeType type)
	{
		return GuiBattleMenu.elementIconNames[(int)type + 2];
	}

	/// <summary>
	/// Indexes from the start of the table with no offset, so values 0 and 1 reach the first two
	/// entries.
	/// </summary>
	public static string GetElementIconName(GuiBattleElementType type)
	{
		return GuiBattleMenu.elementIconNames[(int)type];
	}

	/// <summary>
	/// Skips the first three characters and parses the rest as an int, so a name such as abc12
	/// yields 12. int.Parse throws on non-digits, and Substring throws if the name is shorter than
	/// three characters.
	/// </summary>
	public static int GetCardId(string name)
	{
		return int.Parse(name.Substring(3));
	}

	/// <summary>
	/// Region record that Show looks up from the current region name. It is null before the first
	/// Show or when the lookup finds nothing.
	/// </summary>
	public Ixrelin.DataSheet.SheetData2.DataRecord CurrentRegion
	{
		get{ return this.currentRegion; }
	}
	Ixrelin.DataSheet.SheetData2.DataRecord currentRegion = null;
	public GuiBattleTouchArea TouchArea
	{
		get
		{
			return this.guiTouchArea;
		}
	}

	public GuiBattleTouchArea TouchAreaWithoutAttack
	{
		get
		{
			return this.guiTouchAreaWithoutAttack;
		}
	}

	/// <summary>
	/// Reads the component on each call. The element ring must already be instanced, as with the
	/// other reference-backed properties below.
	/// </summary>
	public GuiBattleRecastMenu ElementRing
	{
		get
		{
			return elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>();
		}
	}

	public GuiBattleHpGauge HpGauge
	{
		get
		{
			return playerGaugeReference.Instance.GetComponent<GuiBattleHpGauge>();
		}
	}

	public GameObject PlayerTurnObject
	{
		get
		{
			return playerTurnReference.Instance;
		}
	}

	public GameObject MenuButtonObject
	{
		get
		{
			return menuButtonReference.Instance;
		}
	}

	public GameObject TargetButtonObject
	{
		get
		{
			return targetButtonReference.Instance;
		}
	}

	public GameObject FingerCursorObject
	{
		get
		{
			return fingerCursorObject;
		}
	}

	public GameObject ElementListObject
	{
		get
		{
			return manaElementReference.Instance;
		}
	}

	/// <summary>
	/// The index must be below CardAbilityCount and the entry must be non-null, since neither is
	/// checked here.
	/// </summary>
	public GuiBattleCardAbility GetCardAbility(int index)
	{
		return cardAbilities[index].Instance.GetComponent<GuiBattleCardAbility>();
	}

	public int CardAbilityCount
	{
		get
		{
			return cardAbilities.Count;
		}
	}

	public GuiBattleStateIconManager PlayerState
	{
		get
		{
			return playerStateReference.Instance.GetComponent<GuiBattleStateIconManager>();
		}
	}

	public GameObject AutoButtonObject
	{
		get
		{
			return autoButtonReference.Instance;
		}
	}

	/// <summary>
	/// Null until Layout3 creates the emitter.
	/// </summary>
	public GuiBattlePopupEmitter PopupEmitter
	{
		get
		{
			if (popupEmitterObject == null)
			{
				return null;
			}
			return popupEmitterObject.GetComponent<GuiBattlePopupEmitter>();
		}
	}

	public GuiBattleElementInfluence ElementInfluence
	{
		get
		{
			if (elementInfluenceReference == null || elementInfluenceReference.Instance == null)
			{
				return null;
			}
			return elementInfluenceReference.Instance.GetComponent<GuiBattleElementInfluence>();
		}
	}

	/// <summary>
	/// 100 counts as an increase: 100 gives the increase colour, 99 the decrease colour.
	/// </summary>
	public Color GetElementInfluenceColor( int percent )
	{
		if( percent >= 100 )
		{
			return influenceIncreaseTextColor;
		}

		return influenceDecreaseTextColor;
	}

	public string GetElementInfluenceSound( int percent )
	{
		if( percent >= 100 )
		{
			return influenceIncreaseSoundName;
		}

		return influenceDecreaseSoundName;
	}

	public GuiPadBattleComboLabel PadComboLabel
	{
		get
		{
			if (padComboLabelReference == null || padComboLabelReference.Instance == null)
			{
				return null;
			}
			return padComboLabelReference.Instance.GetComponent<GuiPadBattleComboLabel>();
		}
	}
	
	public GuiPadBattleAttackPower PadAttackPower
	{
		get 
		{
			if (padAttackPowerReference == null || padAttackPowerReference.Instance == null)
			{
				return null;
			}
			return padAttackPowerReference.Instance.GetComponent<GuiPadBattleAttackPower>();
		}
	}
	
	public void ShowPauseMenu()
	{
		// The battle step is compared as an integer, so any step declared after BattleState_11_End
		// is refused too.
		if ((int)Ixrelin.Battle.Api.GetBattleStep() >= (int)BattleManager.BattleStep.BattleState_11_End)
		{	//ステップがバトル終了以降は表示しない
			return;
		}
		GameObject obj = autoButtonReference.Instance;
		// Auto attack is forced off before the pause menu appears. Show later restores the
		// battle's setting.
		obj.GetComponent<GuiBattleAutoButton>().SetEnableAutoAttack( BattleManager.AutoAttackType.Off, true );

		if(pauseMenuObject == null)
		{
			pauseMenuObject = CreateBattleControl("g_LayoutBattleMenuPause", "__MenuPause", this.transform);
		}

		pauseMenuObject.GetComponent<GuiBattleMenuPause>().Show();
	}

	public void HidePauseMenu()
	{
		if (pauseMenuObject != null)
		{
			pauseMenuObject.GetComponent<GuiBattleMenuPause>().Hide();
		}
	}

	/// <summary>
	/// Returns None when the pause menu was never created.
	/// </summary>
	public GuiBattleMenuPause.Result PauseResult
	{
		get
		{
			if(pauseMenuObject != null)
			{
				return pauseMenuObject.GetComponent<GuiBattleMenuPause>().PauseResult;
			}
			return GuiBattleMenuPause.Result.None;
		}
	}

	/// <summary>
	/// activeInHierarchy is false when any parent is inactive, so Pausing also reads false while
	/// this menu object itself is inactive.
	/// </summary>
	public bool Pausing
	{
		get
		{
			return ( pauseMenuObject != null && pauseMenuObject.activeInHierarchy );
		}
	}

	/// <summary>
	/// Both element drive helpers go through the recast menu's element manager, which needs the
	/// element ring to be instanced.
	/// </summary>
	public GuiBattleRecastElement GetElementDriveButton( int index )
	{
		return elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().recastElementManager.GetElementDriveButton( index );
	}

	public int GetElementDriveButtonCount()
	{
		return elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().recastElementManager.GetElementDriveCount();
	}

	/// <summary>
	/// Must run after IsCreated returns true, because it dereferences the touch areas and the popup
	/// emitter assigned in Layout3. isChangeJob separates a full show from a mid-battle job switch.
	/// Only a full show hides the cursor, the enemy and boss gauges and the pause menu. Only a full
	/// show also shows the pad combo label and hides the pad attack power panel.
	/// </summary>
	public void Show( Ixrelin.Db.Api.JOB_TYPE jobType,
					  AbilityButtonInfo[] abilityButtonInfo,
					  string jobAbilityName,
					  ElementAttributeType[] recastElementTypes,
					  int initHp,
					  int initMaxHp,
					  int initJobAbilityMana,
					  int initMaxJobAbilityMana,
					  bool isChangeJob )
	{
		// Controls common to every mode are activated first; the mode-specific branch below may
		// switch some back off.
		this.gameObject.SetActive(true);
		manaElementReference.Instance.SetActive(true);
		for (int i = 0; i < cardAbilities.Count; ++i)
		{
			if (cardAbilities[i] != null)
			{
				cardAbilities[i].Instance.SetActive(true);
			}
		}
		playerGaugeReference.Instance.SetActive(true);
		elementRingReference.Instance.SetActive(true);
		playerStateReference.Instance.SetActive(true);
		targetButtonReference.Instance.SetActive(true);
		menuButtonReference.Instance.SetActive(true);
		guiTouchArea.gameObject.SetActive(true);
		guiTouchAreaWithoutAttack.gameObject.SetActive(true);
		popupEmitterObject.SetActive(true);
		// Party mode hides the auto button, the player turn and job change. It also moves the
		// element drive and break displays to y 500 and y 100. Outside party mode those positions
		// go back to zero, undoing any party offset.
		if (Ixrelin.App.Api.IsPartyMode())
		{
			if (autoButtonReference != null)
			{
				autoButtonReference.Instance.SetActive(false);
			}
			if (playerTurnReference != null)
			{
				playerTurnReference.Instance.SetActive(false);
			}
			if (elementDriveReference != null)
			{
				elementDriveReference.transform.localPosition = new Vector3(0.0f,500.0f,0.0f);
			}
			if (breakDisplayReference != null)
			{
				breakDisplayReference.transform.localPosition = new Vector3(0.0f,100.0f,0.0f);
			}
			if (jobChangeReference != null)
			{
				jobChangeReference.Instance.SetActive(false);
			}
		}
		else
		{
			if (autoButtonReference != null)
			{
				autoButtonReference.Instance.SetActive(true);
			}
			if (playerTurnReference != null)
			{
				playerTurnReference.Instance.SetActive(true);
			}
			if (elementDriveReference != null)
			{
				elementDriveReference.transform.localPosition = Vector3.zero;
			}
			if (breakDisplayReference != null)
			{
				breakDisplayReference.transform.localPosition = Vector3.zero;
			}
			// The speed button is only touched in this branch. Party mode leaves it in whatever
			// state Layout2 or an earlier Show left it.
			if (speedButtonReference != null)
			{
				speedButtonReference.Instance.SetActive(true);
			}
			if (jobChangeReference != null)
			{
				jobChangeReference.Instance.SetActive(Ixrelin.Db.Api.IsEnableJobChange());
			}
		}

		if( !isChangeJob )
		{
			if(fingerCursorObject != null)
			{
				fingerCursorObject.SetActive(false);
			}
			for( int i = 0 ; i < enemyGaugeInstanceList.Length ; ++i )
			{
				if(enemyGaugeInstanceList[i] != null)
				{
					enemyGaugeInstanceList[i].SetActive(false);
				}
			}
			
			for( int i = 0; i < bossGaugeInstanceList.Length; ++i)
			{
				if(bossGaugeInstanceList[i] != null)
				{
					bossGaugeInstanceList[i].SetActive(false);
				}
			}
			
			if(pauseMenuObject != null)
			{
				pauseMenuObject.SetActive(false);
			}
		}

		// These three are hidden on every Show, including job changes.
		if(enemyStateObject != null)
		{
			enemyStateObject.SetActive(false);
		}
		
		if(elementDriveDisplayObject != null)
		{
			elementDriveDisplayObject.SetActive(false);
		}
		
		if(breakDisplayObject != null)
		{
			breakDisplayObject.SetActive(false);
		}
		
		// Trial mode overrides the activation above and hides the menu and target buttons.
		if( Ixrelin.App.Api.IsTrialMode() )
		{
			menuButtonReference.Instance.SetActive(false);
			targetButtonReference.Instance.SetActive(false);
		}

		currentRegion = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
		// Pad controls appear only when a region record is found and its spawn rate is non-zero.
		// CreateInstance is called on the references each time Show gets here.
		if( currentRegion != null && currentRegion.GetSpawnRate() != 0 )
		{
			if( padComboLabelReference != null && !isChangeJob )
			{
				GuiPadBattleComboLabel l = padComboLabelReference.CreateInstance().GetComponent<GuiPadBattleComboLabel>();
				l.Show();
			}
			if( padAttackPowerReference != null )
			{
				GuiPadBattleAttackPower a = padAttackPowerReference.CreateInstance().GetComponent<GuiPadBattleAttackPower>();
				a.Init( abilityButtonInfo );
				if( !isChangeJob )
				{
					a.Hide();
				}
			}
		}

		// A null info array leaves the cards as activated above, with no per-card setup.
		if(abilityButtonInfo != null)
		{
			ShowCardAbilities( abilityButtonInfo );
		}
		
		// Runs only if the pause menu is still active, which happens when isChangeJob skipped the
		// deactivation above.
		if( pauseMenuObject != null && pauseMenuObject.activeSelf )
		{
			pauseMenuObject.GetComponent<GuiBattleMenuPause>().Show();
		}
		
		playerGaugeReference.Instance.GetComponent<GuiBattleHpGauge>().Init( initHp, initMaxHp );
		GuiBattleRecastMenu e = elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>();
		e.JobAbilityName = jobAbilityName;
		e.SetRecastElementTypes(recastElementTypes);
		// Fraction filled: 30 of 120 mana gives 0.25. A max of zero or less gives 0 instead of
		// dividing by zero.
		e.jobAbilityGauge.InitGaugeAmount( initMaxJobAbilityMana > 0 ? initJobAbilityMana / (float)initMaxJobAbilityMana : 0.0f );

		playerTurnReference.Instance.GetComponent<GuiBattlePlayerTurn>().JobType = jobType;

		GameObject autoButton = autoButtonReference.Instance;
		// Restores the battle's current auto attack setting, which ShowPauseMenu may have forced
		// off.
		autoButton.GetComponent<GuiBattleAutoButton>().SetEnableAutoAttack( Ixrelin.Battle.Api.GetAutoAttack(), true );

		manaElementReference.Instance.GetComponent<GuiBattleManaElementManager>().ClearElements();

		// Set last, so Update starts its per-frame refresh only after every control is
		// initialised.
		menuStatus = Status.Shown;
	}

	/// <summary>
	/// Layout1 to Layout3 each run once, one per frame, to spread control creation over three
	/// frames. Idle and Hidden do nothing. Shown refreshes every frame. Hide runs the teardown once
	/// and moves on.
	/// </summary>
	private void Update()
	{
		switch(menuStatus)
		{
		case Status.Layout1:
		{
			// Cards are created hidden; Show activates them.
			for (int i = 0; i < cardAbilities.Count; ++i)
			{
				if (cardAbilities[i] != null)
				{
					cardAbilities[i].CreateInstance();
					cardAbilities[i].Instance.SetActive(false);
				}
			}
			
			menuStatus = Status.Layout2;
			break;
		}
		case Status.Layout2:
		{
			manaElementReference.CreateInstance();
			manaElementReference.Instance.SetActive(false);
			playerGaugeReference.CreateInstance();
			playerGaugeReference.Instance.SetActive(false);
			playerTurnReference.CreateInstance();
			playerTurnReference.Instance.SetActive(false);
			elementRingReference.CreateInstance();
			elementRingReference.Instance.SetActive(false);
			playerStateReference.CreateInstance();
			playerStateReference.Instance.SetActive(false);
			autoButtonReference.CreateInstance();
			autoButtonReference.Instance.SetActive(false);
			targetButtonReference.CreateInstance();
			targetButtonReference.Instance.SetActive(false);
			menuButtonReference.CreateInstance();
			menuButtonReference.Instance.SetActive(false);
			if (speedButtonReference != null)
			{
				speedButtonReference.CreateInstance();
				speedButtonReference.Instance.SetActive(false);
			}
			
			menuStatus = Status.Layout3;
			break;
		}
		case Status.Layout3:
		{
			if (jobChangeReference != null)
			{
				jobChangeReference.CreateInstance();
				jobChangeReference.Instance.SetActive(false);
			}

			popupEmitterObject = CreateBattleControl("g_BattlePopupEmitter", "PopupEmitter", this.transform);
			popupEmitterObject.SetActive(false);
			
			// Only the first three gauges are prebuilt, because the i < 3 bound caps the loop even
			// though the pool holds eight.
			for( int i = 0 ; i < enemyGaugeInstanceList.Length && i < 3 ; ++i )
			{
				enemyGaugeInstanceList[i] = CreateBattleControl("g_BattleHpGaugeEnemy", "EnemyGauge", this.transform);
				// Uses the same slot-based depth formula as CreateBattleEnemyGauge.
				enemyGaugeInstanceList[i].GetComponent<GuiBattleEnemyGauge>().ApplyDepthOffset( enemyGaugeDepthOffset * (i+1) );
				enemyGaugeInstanceList[i].SetActive(false);
			}
			
			fingerCursorObject = CreateBattleControl("g_BattleFingerCursor", "FingerCursor", this.transform);
			fingerCursorObject.SetActive(false);

			if (elementDriveReference != null)
			{
				elementDriveReference.CreateInstance().SetActive(false);
			}
			if (breakDisplayReference != null)
			{
				breakDisplayReference.CreateInstance().SetActive(false);
			}
			if (elementInfluenceReference != null)
			{
				elementInfluenceReference.CreateInstance().SetActive(false);
			}
						
			// CreateTouchArea scales the width for the screen's aspect but not the height.
			guiTouchArea = CreateTouchArea("__TouchArea", new Vector2(-25.0f, 200), 1030, 1520, 0);
			guiTouchArea.gameObject.SetActive(false);
			guiTouchArea.onPresse += OnPressTouchArea;
			guiTouchArea.onRelease += OnReleaseTouchArea;

			guiTouchAreaWithoutAttack = CreateTouchArea("__TouchAreaWithoutAttack", Vector2.zero, 1080, 1920, 0);
			guiTouchAreaWithoutAttack.gameObject.SetActive(false);
			guiTouchAreaWithoutAttack.onPresse += OnPressTouchArea;
			guiTouchAreaWithoutAttack.onRelease += OnReleaseTouchArea;

			// Includes inactive children, since most controls are still inactive at this point.
			UIWidget[] uiWidgetList = gameObject.GetComponentsInChildren<UIWidget>(true);
			int maxDepth = 0, minDepth = int.MaxValue;
			for(int i = 0; i < uiWidgetList.Length; ++i)
			{	//最も手前&後ろの深度取得
				if (maxDepth < uiWidgetList[i].depth) { maxDepth = uiWidgetList[i].depth;}
				if (minDepth > uiWidgetList[i].depth) { minDepth = uiWidgetList[i].depth;}
			}
		
			// Both touch areas are ordered below every widget found, and the without-attack area
			// is one step further back.
			guiTouchArea.Depth = minDepth-1;
			guiTouchAreaWithoutAttack.Depth = minDepth-2;
			menuStatus = Status.Idle;
			break;
		}
		case Status.Idle:
		{
			break;
		}
		case Status.Shown:
		{
			// Pushes the self actor's HP to the gauge every frame.
			BattleActor self = BattleManager.Instance.GetSelfActor();
			if(self != null && playerGaugeReference != null)
			{
				GuiBattleHpGauge hpGauge = playerGaugeReference.Instance.GetComponent<GuiBattleHpGauge>();
				if(hpGauge != null)
				{
					hpGauge.ChangeHp(self.Hp, self.HpMax);
				}
			}
			
			UpdateSelectedEnemyGauge();
			
			// On Android and in the Windows editor, Escape opens the pause menu through the menu
			// button unless the game is already paused. Unity maps the Android back key to Escape.
			if( ( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor ) 
			  )
			{
				if( Instance != null && !Instance.Pausing && Input.GetKeyDown( KeyCode.Escape ) )
				{
					menuButtonReference.Instance.GetComponent<GuiBattleMenuButton>().ShowPauseMenu();
				}
			}
			break;
		}
		case Status.Hide:
		{
			// Player state icons are cleared before their container is deactivated.
			ClearPlayerStates();
			
			manaElementReference.Instance.SetActive(false);
			for (int i = 0; i < cardAbilities.Count; ++i)
			{
				if (cardAbilities[i] != null)
				{
					cardAbilities[i].Instance.SetActive(false);
				}
			}
			playerGaugeReference.Instance.SetActive(false);
			playerTurnReference.Instance.SetActive(false);
			elementRingReference.Instance.SetActive(false);
			playerStateReference.Instance.SetActive(false);
			autoButtonReference.Instance.SetActive(false);
			targetButtonReference.Instance.SetActive(false);
			menuButtonReference.Instance.SetActive(false);

			if(speedButtonReference != null)
			{
				speedButtonReference.Instance.SetActive(false);
			}
			guiTouchArea.gameObject.SetActive(false);
			guiTouchAreaWithoutAttack.gameObject.SetActive(false);
			popupEmitterObject.SetActive(false);
			if(jobChangeReference != null)
			{
				jobChangeReference.Instance.SetActive(false);
			}

			if (elementDriveReference != null)
			{
				elementDriveReference.Instance.SetActive(false);
			}
			if (breakDisplayReference != null)
			{
				breakDisplayReference.Instance.SetActive(false);
			}
			if (elementInfluenceReference != null)
			{
				elementInfluenceReference.Instance.SetActive(false);
			}
						
			for( int i = 0 ; i < enemyGaugeInstanceList.Length ; ++i )
			{
				if(enemyGaugeInstanceList[i] != null)
				{
					enemyGaugeInstanceList[i].SetActive(false);
				}
			}
			
			for( int i = 0; i < bossGaugeInstanceList.Length; ++i )
			{
				if(bossGaugeInstanceList[i] != null)
				{
					bossGaugeInstanceList[i].SetActive(false);
				}
			}
			
			if(pauseMenuObject != null)
			{
				pauseMenuObject.GetComponent<GuiBattleMenuPause>().Hide();
			}
			
			if(fingerCursorObject != null)
			{
				fingerCursorObject.SetActive(false);
			}
			
			if(enemyStateObject != null)
			{
				enemyStateObject.SetActive(false);
			}
			
			if(elementDriveDisplayObject != null)
			{
				elementDriveDisplayObject.SetActive(false);
			}
			
			if(breakDisplayObject != null)
			{
				breakDisplayObject.SetActive(false);
			}

			if( padComboLabelReference != null && padComboLabelReference.Instance != null )
			{
				padComboLabelReference.Instance.GetComponent<GuiPadBattleComboLabel>().Hide();
			}
			if( padAttackPowerReference != null && padAttackPowerReference.Instance != null )
			{
				padAttackPowerReference.Instance.SetActive( false );
			}
			
			// The teardown above runs once. WaitHide then holds until the pause menu is no longer
			// active.
			menuStatus = Status.WaitHide;
			break;
		}
		case Status.WaitHide:
		{
			if( !Pausing )
			{
				menuStatus = Status.Hidden;
			}
			break;
		}
		case Status.Hidden:
		{
			break;
		}
		}
	}
	
	/// <summary>
	/// Only records the request; the work happens in the next Update. IsHidden becomes true only
	/// after the pause menu is gone.
	/// </summary>
	public void Hide()
	{
		menuStatus = Status.Hide;
	}
	
	/// <summary>
	/// Relies on the Status order, so Idle and every later state count as created.
	/// </summary>
	public bool IsCreated()
	{
		return menuStatus >= Status.Idle;
	}

	public bool IsShown()
	{
		return menuStatus == Status.Shown;
	}

	public bool IsHidden()
	{
		return menuStatus == Status.Hidden;
	}

	/// <summary>
	/// Walks the shorter of the card list and the info array. A card with an empty icon name is
	/// hidden. The others are shown with their slot index, reset to zero turns and enabled. Cards
	/// beyond the end of the info array stay as Show left them, active.
	/// </summary>
	private void ShowCardAbilities(AbilityButtonInfo[] buttonInfo)
	{
		for( int i = 0 ; i < cardAbilities.Count && i < buttonInfo.Length ; ++i )
		{
			if( cardAbilities[i] == null )
			{
				continue;
			}

			AbilityButtonInfo info = buttonInfo[i];

			if( !string.IsNullOrEmpty( info.cardIconName ) )
			{
				GuiBattleCardAbility ability = cardAbilities[i].Instance.GetComponent<GuiBattleCardAbility>();
				ability.Show( i, info );
				ability.TurnCount = 0;
				ability.UIEnabled = true;
			}
			else
			{
				cardAbilities[i].Instance.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each call draws a fresh random value, scaled by 0.15, as the delay passed to StartActive or
	/// StartPassive. Cards toggled together therefore get different delays.
	/// </summary>
	public void SetCardAbilityActive( int index, bool enable )
	{
		if (index < cardAbilities.Count && cardAbilities[index] != null)
		{
			GuiBattleCardAbility card = cardAbilities[index].Instance.GetComponent<GuiBattleCardAbility>();
			if( enable )
			{
				card.StartActive( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 0.15f );
			}
			else
			{
				card.StartPassive( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 0.15f );
			}
		}
	}
	
	/// <summary>
	/// Sends the same array to both the mana list and the element ring, so the two show the same
	/// elements.
	/// </summary>
	public void SetManaElements( ElementAttributeType[] elements )
	{
		manaElementReference.Instance.GetComponent<GuiBattleManaElementManager>().SetElements(elements);
		elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().SetManaElementTypes(elements);
	}

	public void SetCardAbilityElementCount( int index, int currentCount )
	{
		if (index < cardAbilities.Count && cardAbilities[index] != null)
		{
			cardAbilities[index].Instance.GetComponent<GuiBattleCardAbility>().CurrentCostElementCount = currentCount;
		}
	}

	public void SetCardAbilityTurnCount( int index, int turnCount )
	{
		if (index < cardAbilities.Count && cardAbilities[index] != null)
		{
			cardAbilities[index].Instance.GetComponent<GuiBattleCardAbility>().TurnCount = turnCount;
		}
	}

	public void SetPlayerActionName( string name )
	{
		elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().ActionName = name;
	}

	/// <summary>
	/// Uses the one type as both the main and the sub type.
	/// </summary>
	public void ShowEnemyActionName( string name, GuiBattleEnemyState.Type type )
	{
		ShowEnemyActionName( name, type, type );
	}

	/// <summary>
	/// Built on first use. The name is assigned only when it differs from the current one, while
	/// the action type and Show run on every call.
	/// </summary>
	public void ShowEnemyActionName( string name, GuiBattleEnemyState.Type mainType, GuiBattleEnemyState.Type subType )
	{
		if(enemyStateObject == null)
		{
			enemyStateObject = CreateBattleControl("g_BattleEnemyState", "__EnemyState", this.transform);
		}
		GuiBattleEnemyState state = enemyStateObject.GetComponent<GuiBattleEnemyState>();
		if( state.ActionName != name )
		{
			state.ActionName = name;
		}
		state.SetActionType( mainType, subType );
		state.Show();
	}

	public void HideEnemyActionName()
	{
		if( enemyStateObject != null )
		{
			enemyStateObject.GetComponent<GuiBattleEnemyState>().Hide();
		}
	}

	public void SetElementalGaugeValue( int[] value, bool immediate )
	{
		elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().SetElementalGaugeValue(value, immediate);
	}

	public void SetJobAbilityGaugeValue( float value )
	{
		elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().JobAbilityGaugeValue = value;
	}

	public void SetEnableRecastButton( bool enable )
	{
		elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().EnableRecastButton = enable;
	}
	
	/// <summary>
	/// Picks the first slot whose gauge is null or inactive, then fills it from a pool. Raid bosses
	/// (party mode with IsNeedNotKill false) use bossGaugeInstanceList, and every other actor uses
	/// enemyGaugeInstanceList. Each pool hands out its first empty entry, creating it, or else its
	/// first inactive one. With all eight slots busy the call does nothing.
	/// </summary>
	public void CreateBattleEnemyGauge( BattleActor actor )
	{
		int index = -1;
		for(int i = 0; i < enemyGaugeList.Length; ++i)
		{
			if( enemyGaugeList[i] == null || !enemyGaugeList[i].activeSelf )
			{
				index = i;
				break;
			}
		}
		
		if(index == -1)
		{
			return;
		}
				
		// The slot is cleared here so that, if all four boss gauges are active, the null check
		// below ends the call.
		if( Ixrelin.App.Api.IsPartyMode() && !actor.IsNeedNotKill() )
		{
			//レイドバトルのボスゲージ生成
			enemyGaugeList[index] = null;
			for( int i = 0; i < bossGaugeInstanceList.Length ; ++i )
			{
				if(bossGaugeInstanceList[i] == null)
				{
					// Boss gauges come from the raid asset loader rather than CreateBattleControl,
					// so the layer and parent are set here.
					GameObject prefab = Ixrelin.Gui.Api.LoadRaidBattleAsset("g_RaidBattleBossGauge");
					GameObject inst = GameObject.Instantiate(prefab) as GameObject;
					inst.name = "BossGauge";
					inst.layer = Ixrelin.Gui.Api.GetMenuLayer();
					inst.transform.SetParent(this.transform, false);
					bossGaugeInstanceList[i] = inst;
					
					enemyGaugeList[index] = inst;
					break;
				}
				
				if(bossGaugeInstanceList[i].activeSelf == false)
				{
					enemyGaugeList[index] = bossGaugeInstanceList[i];
					break;
				}
			}
		}
		else
		{
			for( int i = 0 ; i < enemyGaugeInstanceList.Length ; ++i )
			{
				if(enemyGaugeInstanceList[i] == null)
				{
					enemyGaugeInstanceList[i] = CreateBattleControl("g_BattleHpGaugeEnemy", "EnemyGauge", this.transform);
					enemyGaugeList[index] = enemyGaugeInstanceList[i];
					break;
				}
			
				if(enemyGaugeInstanceList[i].activeSelf == false)
				{
					enemyGaugeList[index] = enemyGaugeInstanceList[i];
					break;
				}
			}
		}
				
		// Reached when the chosen pool had nothing free.
		if(enemyGaugeList[index] == null)
		{
			return;
		}

		GuiBattleEnemyGauge gauge = enemyGaugeList[index].GetComponent<GuiBattleEnemyGauge>();
		// The slot index sets the depth, so slot 1 gets the offset times 2.
		gauge.ApplyDepthOffset( enemyGaugeDepthOffset * (index+1) );
		gauge.TargetActor = actor;
		gauge.Show();
		
		// Party mode names boss gauges with bossNameText and names servants by clamped
		// GuardianIndex: index 5 with three names uses the last name. Outside party mode the label
		// is hidden.
		if (gauge.nameLabel != null)
		{
			if (Ixrelin.App.Api.IsPartyMode() )
			{
				if ( !actor.IsNeedNotKill() )
				{
					Util.SetText(gauge.nameLabel, Util.GetGuiText( bossNameText ), true );
				}
				else if( servantNameTextList.Length > 0 )
				{
					Util.SetText(gauge.nameLabel, Util.GetGuiText( servantNameTextList[Mathf.Clamp(actor.GuardianIndex, 0, servantNameTextList.Length - 1)] ), true );
				}
				gauge.nameLabel.enabled = true;
			}
			else
			{
				gauge.nameLabel.enabled = false;
			}
		}
	}

	/// <summary>
	/// Runs every frame in Shown and is skipped until slot 0 holds a gauge and the cursor exists.
	/// It compares the player's target with the actor of the gauge the cursor owns. On a change,
	/// the new target's visible gauge is lifted to depth 0 and takes the cursor, and the old
	/// target's gauge returns to its slot depth. Dead gauges are then hidden.
	/// </summary>
	public void UpdateSelectedEnemyGauge()
	{
		if( enemyGaugeList[0] != null && fingerCursorObject != null )
		{
			GuiBattleFingerCursor cursor = fingerCursorObject.GetComponent<GuiBattleFingerCursor>();
			BattleActor target = Ixrelin.Battle.Api.GetPlayerTargetActor();
			BattleActor currentTarget;
			if(cursor.OwnerObject != null)
			{
				currentTarget = cursor.OwnerObject.TargetActor;
			}
			else
			{
				currentTarget = null;
			}
			
			if(target != currentTarget)
			{
				for(int i = 0; i < enemyGaugeList.Length; ++i)
				{
					if(enemyGaugeList[i] != null)
					{
						GuiBattleEnemyGauge gauge = enemyGaugeList[i].GetComponent<GuiBattleEnemyGauge>();
						if(gauge.TargetActor != currentTarget)
						{
							// Only gauges in Show or Loop can take the cursor. A gauge that is
							// still appearing is passed over, and the mismatch makes a later frame
							// try again.
							if(gauge.CurrentStatus == GuiBattleEnemyGauge.Status.Show || gauge.CurrentStatus == GuiBattleEnemyGauge.Status.Loop )
							{
								if(gauge.TargetActor != null && gauge.TargetActor == target)
								{
									gauge.ApplyDepthOffset( 0 );
									cursor.OwnerObject = gauge;
									// Moves the cursor when it is already visible; otherwise shows
									// it at the new gauge.
									if( fingerCursorObject.activeSelf )
									{
										fingerCursorObject.GetComponent<GuiBattleFingerCursor>().Move();
									}
									else
									{
										fingerCursorObject.GetComponent<GuiBattleFingerCursor>().Show();
									}
								}
							}
						}
						else
						{
							gauge.ApplyDepthOffset( enemyGaugeDepthOffset * (i+1) );
						}
					}
				}
			}
			else if(target != null)
			{
				if( !fingerCursorObject.activeSelf )
				{
					fingerCursorObject.GetComponent<GuiBattleFingerCursor>().Show();
				}
			}
			else
			{
				if( fingerCursorObject.activeSelf )
				{
					fingerCursorObject.GetComponent<GuiBattleFingerCursor>().Hide();
				}
			}
			
			// Slots keep pointing at hidden gauges; CreateBattleEnemyGauge reuses them once they
			// are inactive.
			for(int i = 0; i < enemyGaugeList.Length; ++i)
			{
				if(enemyGaugeList[i] != null && enemyGaugeList[i].activeSelf && enemyGaugeList[i].GetComponent<GuiBattleEnemyGauge>().IsDead)
				{
					HideEnemyGauge( i );
				}
			}
		}
	}

	public GameObject GetBattleEnemyGauge(int index)
	{
		return enemyGaugeList[index];
	}
	
	public int BattleEnemyGaugeCount
	{
		get
		{
			return enemyGaugeList.Length;
		}
	}
	
	/// <summary>
	/// Hides only the first gauge bound to the actor.
	/// </summary>
	public void DestroyBattleEnemyGauge(BattleActor actor)
	{
		for(int i = 0; i < enemyGaugeList.Length; ++i)
		{
			if( enemyGaugeList[i] != null && enemyGaugeList[i].GetComponent<GuiBattleEnemyGauge>().TargetActor == actor)
			{
				HideEnemyGauge( i );
				break;
			}
		}
	}

	/// <summary>
	/// Releases the cursor first if this gauge owns it, so the cursor does not stay on a hidden
	/// gauge.
	/// </summary>
	private void HideEnemyGauge( int index )
	{
		GuiBattleFingerCursor cursor = fingerCursorObject.GetComponent<GuiBattleFingerCursor>();
		if( cursor.OwnerObject == enemyGaugeList[index].GetComponent<GuiBattleEnemyGauge>())
		{
			cursor.OwnerObject = null;
			cursor.Hide();
		}
		enemyGaugeList[index].GetComponent<GuiBattleEnemyGauge>().Hide();
	}
	
	/// <summary>
	/// Updates every gauge bound to the actor, not just the first as DestroyBattleEnemyGauge does.
	/// A null actor logs an error, and the message text is only built when MainLoop.IsTTY() is
	/// true.
	/// </summary>
	public void SetBattleEnemyStates(BattleActor actor, GuiBattleStateData[] states, bool immediate)
	{
		if(actor == null)
		{
			Ixrelin.Debug.Api.ConsoleLogError( MainLoop.IsTTY() ? "BattleActor is invalid!" : string.Empty );
			return;
		}
		for(int i = 0; i < enemyGaugeList.Length; ++i)
		{
			if( enemyGaugeList[i] != null && enemyGaugeList[i].GetComponent<GuiBattleEnemyGauge>().TargetActor == actor)
			{
				enemyGaugeList[i].GetComponent<GuiBattleStateIconManager>().SetStates(states, immediate);
			}
		}
	}
	
	public void ShowBreakDisplay(BattleActor actor)
	{
		if (breakDisplayReference != null)
		{
			breakDisplayReference.Instance.GetComponent<GuiBattleBreakDisplay>().Show();
		}
	}
	
	public void SetTargetButtonEnable(bool enable)
	{
		if(targetButtonReference.Instance != null)
		{
			GuiBattleTargetButton targetButton = targetButtonReference.Instance.GetComponent<GuiBattleTargetButton>();
			if( targetButton != null )
			{
				if( enable )
				{
					targetButton.UIActive();
				}
				else
				{
					targetButton.UIPassive();
				}
			}
		}
	}
	
	/// <summary>
	/// Ignores every actor except the self actor.
	/// </summary>
	public void SetPlayerStates(BattleActor actor, GuiBattleStateData[] states, bool immediate)
	{
		if( BattleManager.Instance.GetSelfActor() == actor )
		{
			playerStateReference.Instance.GetComponent<GuiBattleStateIconManager>().SetStates(states, immediate);
		}			
	}
	
	public void ClearPlayerStates()
	{
		playerStateReference.Instance.GetComponent<GuiBattleStateIconManager>().ClearStates();
	}

	public void ShowCardAwakeAbility( int index, bool show )
	{
		if (index < cardAbilities.Count && cardAbilities[index] != null )
		{
			cardAbilities[index].Instance.GetComponent<GuiBattleCardAbility>().ShowAwakeAbility( show, true );
		}
	}

	/// <summary>
	/// Builds a bare GameObject under this menu with a touch area and a non-reversed
	/// GuiBattleReversibleUI. Width is scaled by s, the screen's width measured at reference height
	/// divided by the reference width. With a reference size of 1080 by 1920 and a 720 by 1440
	/// screen, screenSize is 960 by 1920, s is about 0.889, and width 1030 becomes 915.
	/// </summary>
	private GuiBattleTouchArea CreateTouchArea(string name, Vector2 center, int width, int height, int depth)
	{
		GameObject collider = new GameObject(name);
		collider.layer = Ixrelin.Gui.Api.GetMenuLayer();
		collider.transform.parent = this.gameObject.transform;
		collider.transform.localPosition = Vector3.zero;
		collider.transform.localRotation = Quaternion.identity;
		collider.transform.localScale = Vector3.one;
		Vector2 fullHD = Util.GetFullHDSize();
		Vector2 screenSize = new Vector2(Screen.width, Screen.height) * fullHD.y / Screen.height;
		float s = screenSize.x / fullHD.x;
		GuiBattleTouchArea t = collider.AddComponent<GuiBattleTouchArea>();
		t.Center = center;
		t.Width = (int)(width * s);
		t.Height = height;
		t.Depth = depth;
		GuiBattleReversibleUI r = collider.AddComponent<GuiBattleReversibleUI>();
		r.reverseDirection = false;
		return t;
	}
	
	public void ShowElementDrive( ElementAttributeType elementType )
	{
		if( elementDriveReference != null )
		{
			elementDriveReference.Instance.GetComponent<GuiBattleElementDrive>().Show( elementType );
		}
	}

	public void ShowJobChange( string jobName, ElementAttributeType elementType )
	{
		// Shows nothing when jobChangeTitleText is empty. Otherwise it reuses the element drive
		// display with the title, job name and element.
		if( !string.IsNullOrEmpty(jobChangeTitleText) && elementDriveReference != null )
		{
			elementDriveReference.Instance.GetComponent<GuiBattleElementDrive>().Show( jobChangeTitleText, jobName, elementType );
		}
	}

	/// <summary>
	/// Needs the popup emitter that Layout3 creates.
	/// </summary>
	public void AddStatusPopup( Constants.PopupStatusKind kind, Constants.PopupStatusEffect effect, string value, Transform bindTarget, Vector2 bindOffset, bool updatePosition )
	{
		popupEmitterObject.GetComponent<GuiBattlePopupEmitter>().AddStatus(kind, effect, value, bindTarget, bindOffset, updatePosition);
	}

	public void AddChainBonusPopup( int chain, Transform bindTarget, Vector2 bindOffset, bool updatePosition )
	{
		popupEmitterObject.GetComponent<GuiBattlePopupEmitter>().AddChainBonus(chain, bindTarget, bindOffset, updatePosition);
	}

	public void SetFocusElement( ElementAttributeType type )
	{
		manaElementReference.Instance.GetComponent<GuiBattleManaElementManager>().SetFocusElement( type );
	}

	/// <summary>
	/// Both touch areas share these handlers. The comparison with guiTouchAreaWithoutAttack tells
	/// subscribers which one fired.
	/// </summary>
	private void OnPressTouchArea(GuiBattleTouchArea touch)
	{
		if(onTouchArea != null)
		{
			onTouchArea( true, touch == guiTouchAreaWithoutAttack );
		}
	}
	
	private void OnReleaseTouchArea(GuiBattleTouchArea touch)
	{
		if(onTouchArea != null)
		{
			onTouchArea( false, touch == guiTouchAreaWithoutAttack );
		}
	}

	/// <summary>
	/// Static helper used to build the lazily created controls. If the resource is missing it
	/// returns null and logs, with the text built only when MainLoop.IsTTY() is true. The prefab's
	/// local position, rotation and scale are read before parenting and written back afterwards.
	/// The menu layer is applied to the root object only.
	/// </summary>
	public static GameObject CreateBattleControl(string resourceName, string objectName, Transform parent)
	{
		GameObject prefab = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, resourceName);
		if( prefab == null )
		{
			Util.ConsoleLogError( MainLoop.IsTTY() ? string.Format("リソースの取得に失敗 {0}", resourceName) : string.Empty );
			return null;
		}
		GameObject inst = GameObject.Instantiate(prefab) as GameObject;
		Vector3 pos = inst.transform.localPosition;
		Quaternion rot = inst.transform.localRotation;
		Vector3 scale = inst.transform.localScale;
		inst.name = objectName;
		inst.layer = Ixrelin.Gui.Api.GetMenuLayer();
		inst.transform.SetParent(parent, false);
		inst.transform.localPosition = pos;
		inst.transform.localRotation = rot;
		inst.transform.localScale = scale;
		return inst;
	}

	//操作の有効化状態
	public bool EnableAttackCollider
	{
		get
		{
			return guiTouchArea.UIEnabled;
		}
		set
		{
			guiTouchArea.UIEnabled = value;
		}
	}
	
	/// <summary>
	/// Controls guiTouchAreaWithoutAttack, whose presses reach onTouchArea with ignoreAttack true.
	/// </summary>
	public bool EnableTouchCollider
	{
		get
		{
			return guiTouchAreaWithoutAttack.UIEnabled;
		}
		set
		{
			guiTouchAreaWithoutAttack.UIEnabled = value;
		}
	}
	
	public bool EnableElementDrive
	{
		get
		{
			return elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().UIEnabled;
		}
		set
		{
			elementRingReference.Instance.GetComponent<GuiBattleRecastMenu>().UIEnabled = value;
		}
	}
	
	public bool EnableTargetButton
	{
		get
		{
			return targetButtonReference.Instance.GetComponent<GuiBattleTargetButton>().UIEnabled;
		}
		set
		{
			targetButtonReference.Instance.GetComponent<GuiBattleTargetButton>().UIEnabled = value;
		}
	}
	
	public bool EnableAutoButton
	{
		get
		{
			return autoButtonReference.Instance.GetComponent<GuiBattleAutoButton>().UIEnabled;
		}
		set
		{
			autoButtonReference.Instance.GetComponent<GuiBattleAutoButton>().UIEnabled = value;
		}
	}
	
	public bool EnableMenuButton
	{
		get
		{
			return menuButtonReference.Instance.GetComponent<GuiBattleMenuButton>().UIEnabled;
		}
		set
		{
			menuButtonReference.Instance.GetComponent<GuiBattleMenuButton>().UIEnabled = value;
		}
	}

	public void ShowBreakBonusEffect()
	{
		if( fingerCursorObject != null )
		{
			fingerCursorObject.GetComponent<GuiBattleFingerCursor>().ShowBreakBonusEffect();
		}
	}

	//ツールチップ
	public void ShowToolTip( GameObject ownerObject, Vector3 position, string headerText, string iconSpriteName, string skillName, string mainText, string subText, bool isStatusToolTip )
	{
		// Parented under the field menu panel and reused after the first call.
		if( toolTipObject == null )
		{
			toolTipObject = CreateBattleControl("g_BattleToolTip", "__BattleToolTip", GuiManager.Instance.GetPanel( Constants.PanelKind.FieldMenu ).transform );
		}

		GuiBattleToolTip tip = toolTipObject.GetComponent<GuiBattleToolTip>();
		// Show is called only when the tip is not already in Show or Loop, so repeated calls while
		// it is visible just update its content.
		if( tip.CurrentStatus != GuiBattleToolTip.Status.Show && tip.CurrentStatus != GuiBattleToolTip.Status.Loop )
		{
			toolTipObject.GetComponent<GuiBattleToolTip>().Show();
		}

		UpdateToolTip( ownerObject, position, headerText, iconSpriteName, skillName, mainText, subText, isStatusToolTip );
	}

	/// <summary>
	/// Does nothing while the tip is hidden or hiding, so content updates only take effect after
	/// ShowToolTip.
	/// </summary>
	public void UpdateToolTip( GameObject ownerObject, Vector3 position, string headerText, string iconSpriteName, string skillName, string mainText, string subText, bool isStatusToolTip )
	{
		if( toolTipObject == null )
		{
			return;
		}
		
		GuiBattleToolTip tip = toolTipObject.GetComponent<GuiBattleToolTip>();
		if( tip.CurrentStatus == GuiBattleToolTip.Status.Hidden || tip.CurrentStatus == GuiBattleToolTip.Status.Hide )
		{
			return;
		}

		//ステートアイコンかスキルアイコン
		UIAtlas iconAtlas = isStatusToolTip ? GetStateIconAtlas( iconSpriteName ) : GuiManager.Instance.GetAtlas("ResidentIcon");
		
		// Shifts the tip up by 100 reference pixels in units where half the reference height is 1.
		// A reference height of 1920 gives 100/960, about 0.104.
		float offsetY = 100.0f / ( Util.GetFullHDSize().y/2 );
		position += new Vector3(0.0f, offsetY, 0.0f);
		tip.SetPosition( position );

		// Each field below is assigned only when its value differs.
		if( tip.HeaderText != headerText )
		{
			tip.HeaderText = headerText;
		}
		
		if( tip.IconAtlas != iconAtlas )
		{
			tip.IconAtlas = iconAtlas;
		}

		if( tip.IconSpriteName != iconSpriteName )
		{
			tip.IconSpriteName = iconSpriteName;
		}

		if( tip.SkillName != skillName )
		{
			tip.SkillName = skillName;
		}

		if( tip.MainText != mainText )
		{
			tip.MainText = mainText;
		}

		if( tip.SubText != subText )
		{
			tip.SubText = subText;
		}

		// The owner is reassigned on every update.
		tip.OwnerObject = ownerObject;
	}

	//goがツールチップかどうかを返します
	public bool IsToolTip( GameObject go )
	{
		// Matches the tooltip root or its window widget's object; other children are not matched.
		if( toolTipObject == null || go == null )
		{
			return false;
		}

		if( toolTipObject == go )
		{
			return true;
		}

		GuiBattleToolTip tip = toolTipObject.GetComponent<GuiBattleToolTip>();
		if( tip.windowReference.Instance.GetComponent<GuiBattleWindowControl>().windowWidget.gameObject == go )
		{
			return true;
		}

		return false;
	}

	public void HideToolTip()
	{
		// Skips Hide when the tip is already hidden or hiding.
		if( toolTipObject != null )
		{
			GuiBattleToolTip tip = toolTipObject.GetComponent<GuiBattleToolTip>();
			if( tip.CurrentStatus != GuiBattleToolTip.Status.Hidden && tip.CurrentStatus != GuiBattleToolTip.Status.Hide )
			{
				toolTipObject.GetComponent<GuiBattleToolTip>().Hide();
			}
		}
	}

	/// <summary>
	/// Calls CreateInstance on every show, while HideFullAutoButton only hides an existing
	/// instance.
	/// </summary>
	public void ShowFullAutoButton()
	{
		if( fullAutoButtonReference != null )
		{
			GameObject fullAutoButton = fullAutoButtonReference.CreateInstance();
			fullAutoButton.GetComponent<GuiBattleAutoFullButton>().Show();
		}
	}

	public void HideFullAutoButton()
	{
		if( fullAutoButtonReference != null && fullAutoButtonReference.Instance != null )
		{
			fullAutoButtonReference.Instance.GetComponent<GuiBattleAutoFullButton>().Hide();
		}
	}


	public void SetJobChangeChargeTurn(int turn, bool noEffect)
	{
		if (jobChangeReference != null && jobChangeReference.Instance != null)
		{
			GuiBattleJobChangeControl jobChangeControl = jobChangeReference.Instance.GetComponent<GuiBattleJobChangeControl>();
			if (jobChangeControl != null)
			{
				jobChangeControl.SetJobChangeChargeTurn(turn, noEffect);
			}
		}
	}

	public void SetSubJobElementalGauge( ElementAttributeType[] gaugeElements )
	{
		if (jobChangeReference != null)
		{
			GuiBattleJobChangeControl jobChangeControl = jobChangeReference.Instance.GetComponent<GuiBattleJobChangeControl>();
			if ( jobChangeControl != null && jobChangeControl.elementalGauge != null )
			{
	            jobChangeControl.elementalGauge.GaugeElements = gaugeElements;
			}
		}
	}

	/// <summary>
	/// Looks the sprite name up in the cache first. On a miss it scans the sprite list of
	/// ResidentAtlas2 and falls back to ResidentIcon when the name is absent. Either result is
	/// cached, so later calls for the same name skip the scan, and a sprite added to ResidentAtlas2
	/// afterwards is not seen for a name already cached.
	/// </summary>
	public static UIAtlas GetStateIconAtlas( string name )
	{
		UIAtlas atlas = null;
		if( !iconAtlasList.TryGetValue( name, out atlas ) )
		{	//常駐アイコンアトラスに名前が含まれているか。
			UIAtlas globalAtlas = GuiManager.Instance.GetAtlas("ResidentAtlas2");
			for( int i = 0; i < globalAtlas.spriteList.Count; ++i )
			{
				if( globalAtlas.spriteList[i].name == name )
				{
					atlas = globalAtlas;
					break;
				}
			}

			if( atlas == null )
			{	//常駐アトラスにないなら常駐アイコンのアトラスを使う。
				atlas = GuiManager.Instance.GetAtlas( "ResidentIcon" );
			}

			//キャッシュ
			iconAtlasList.Add( name, atlas );
		}
		return atlas;
	}

	/// <summary>
	/// Four job types map to sprites. Any other logs an error, with the text built only when IsTTY
	/// is true, and returns null.
	/// </summary>
	public static string GetJobTypeIcon(Ixrelin.Db.Api.JOB_TYPE jobType)
	{
		string spriteName = null;
		switch(jobType)
		{
			case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_FORCE:
				spriteName = "icon_job000";
				break;
			case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE:
				spriteName = "icon_job001";
				break;
			case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT:
 				spriteName = "icon_job002";
				break;
			case Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL:
				spriteName = "icon_job005";
				break;
			default:
				Ixrelin.Debug.Api.ConsoleLogError( MainLoop.IsTTY() ? string.Format("無効なジョブタイプ {0}", jobType) : string.Empty );
				break;
		}
		return spriteName;
	}
	/// <summary>
	/// Unlisted roles return null without logging.
	/// </summary>
	public static string GetRollTypeIcon(Ixrelin.Party.Api.PARTY_ROLE_TYPE roll)
    {
        string spriteName = null;
        switch (roll)
        {
            case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER:
                spriteName = "Rollicon_attacker_s";
                break;
            case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER:
                spriteName = "Rollicon_bleaker_s";
                break;
            case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER:
                spriteName = "Rollicon_defender_s";
                break;
            case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR:
                spriteName = "Rollicon_healer_s";
                break;
        }
        return spriteName;
    }
	/// <summary>
	/// Per-card data passed to Show. ShowCardAbilities hands entry i to card i, and the pad attack
	/// power control is initialised with the whole array.
	/// </summary>
	public class AbilityButtonInfo
	{
		public string cardAbilityName = string.Empty;
		public string cardIconName = string.Empty;
		public ElementAttributeType cardElementType = ElementAttributeType.None;
		public ElementAttributeType costElementType = ElementAttributeType.None;
		public int costElementTotalCount = 1;
		public Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE damageTarget;
		public int cardClass = 1;
		public bool awakeAbility = false;
		public int cardAttribute = 0;
	}

	/// <summary>
	/// Serializable so damageOptionList can be edited in the Unity inspector.
	/// </summary>
	[System.Serializable]
	public class DamageOption
	{
		public string text;
		public Color color;
		public Color outline;
	}

	/// <summary>
	/// IsCreated relies on this declaration order and treats Idle and every later state as created.
	/// </summary>
	private enum Status
	{
		Layout1,
		Layout2,
		Layout3,
		Idle,
		Shown,
		Hide,
		WaitHide,
		Hidden,
	}
}
