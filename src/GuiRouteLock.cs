/*
 * Shows a modal dialog that explains why a route is closed and, once the lock's conditions are
 * met, lets the player start the unlock. Init stores the Param that arrives through
 * CreateInstanceArg. OnUpdateProduct then runs one step of a per-frame state machine. The Init
 * step reads the lock record and decides which atlases to load, WaitResource polls them, and
 * Create builds one of several layouts chosen by the record's lock type. WaitShow and WaitSelect
 * wait for the show animation and for input, while WaitHide and UnLoadResource tear everything
 * down after OnHide. The static UpdateConditionRouteLock fills one condition row per call, and the
 * click handlers act only during WaitSelect.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin;
using Gui = Ixrelin.Gui;
using App = Ixrelin.App;
using Db = Ixrelin.Db;
using Field = Ixrelin.Field;
using DataSheet = Ixrelin.DataSheet;

public class GuiRouteLock : GuiProduct
{
    /// <summary>
    /// Current step of the state machine run by OnUpdateProduct. It starts at Init, the enum's
    /// first member, and only OnUpdateProduct and OnHide change it; OnHide can jump it to WaitHide
    /// from any step.
    /// </summary>
    Status	m_Status;

 	/// <summary>
 	/// Carries the Param into Init. The constructor registers the dialog under the message-box sort
 	/// id and passes null for the other two base arguments.
 	/// </summary>
 	public class CreateInstanceArg : Gui.Api.CreateInstanceArg
    {
        /// <summary>
        /// Read once by Init and copied into m_Param; nothing else reads it afterwards.
        /// </summary>
        public Param m_Param;

		public CreateInstanceArg(Param param)
            : base(Gui.Constants.SortId.MessageBox, null, null)
        {
            m_Param = param;
        }
    }

    /// <summary>
    /// Describes which lock to show. routeLockId keys the ItemSheet9 lookups in both the Init and
    /// Create steps. routeName is turned into the unlock target id when OK is pressed.
    /// callToRegionMap adds a dark background panel and sends the GUI back to the home tab after
    /// OK.
    /// </summary>
    public class Param
    {
		public string  routeLockId;		// ロックID.
		public string  routeName;		// 通行禁止ルートの名前.
        /// <summary>
        /// When true, Create adds a UIPanel and a background control, and __OnClickOK calls
        /// BackToHomeTab before hiding.
        /// </summary>
        public bool    callToRegionMap; // マップから呼ばれているか(開けた後にマップに戻す必要があるか)
        public Param(string id, string name, bool toRegionMap)
		{
			routeLockId = id;
			routeName = name;
            callToRegionMap = toRegionMap;
		}
	} 

    /// <summary>
    /// Set in Init and dereferenced on the very first Init step of OnUpdateProduct, so Init must
    /// run before any update.
    /// </summary>
    Param		m_Param;
	/// <summary>
	/// The dialog control built in Create. WaitShow, WaitHide and OnHide check it for null.
	/// WaitHide destroys it by name and clears it, so a second hide pass skips straight to
	/// unloading.
	/// </summary>
	GameObject	m_MsgBox;

	/// <summary>
	/// Non-null only for Auto or Stop locks with a positive IntValue4, and for ImageCondition
	/// locks. In the Auto/Stop Create branch its null state picks the plain text window over the
	/// picture window.
	/// </summary>
	Gui.GuiAtlasData	m_AtlasDataClipImage;
	/// <summary>
	/// Created for ManagementKey locks, and for Condition locks whose needs include an item or an
	/// item-priced global counter. It is loaded for the region returned by Db.Api.GetRegion and
	/// unloaded in UnLoadResource.
	/// </summary>
	Gui.GuiAtlasData	m_AtlasDataManagementImage;

	UISprite	m_Sprite;
	UILabel		m_LabelTitle;
	UILabel		m_LabelDesc;

    /// <summary>
    /// Seconds spent in WaitSelect. It only grows and drives the phase of the label blink, so it
    /// never resets while the dialog stays open.
    /// </summary>
    private float _elapsedTime = 0.0f;
    /// <summary>
    /// Labels recoloured every WaitSelect frame. Only the ManagementKey branch assigns it; for
    /// every other lock type it stays null and the blink loop is skipped.
    /// </summary>
    private UILabel[] _colorBlinkLabelList = null;

    /// <summary>
    /// Dark background created under the dialog only when callToRegionMap is set. It is a child of
    /// the dialog control, so destroying the dialog also takes it away.
    /// </summary>
    private GameObject _popupBackgroundObject = null;

	/// <summary>
	/// The cast requires the tag to be this class's CreateInstanceArg; any other argument type
	/// throws InvalidCastException before base.Init runs. m_bIsCanFocus is set so the dialog can
	/// take focus.
	/// </summary>
	public override void Init(Gui.Api.CreateInstanceArg tag)
	{
		CreateInstanceArg arg = (CreateInstanceArg)tag;

		base.Init(arg);
		m_Param = arg.m_Param;
		m_bIsCanFocus = true;
	}
   
    /// <summary>
    /// Always reports that no tab button is enabled while this dialog is up, and leaves
    /// bEnableCollision untouched.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return(false);
	}

    /// <summary>
    /// The flag is set before the base call, so the base start logic already sees that the show
    /// action is to be skipped.
    /// </summary>
    protected override void OnStartProduct()
    {
		m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }

    /// <summary>
    /// Fills one condition row of a Condition or ImageCondition layout. The layout holds two widget
    /// sets: a normal set and a global-counter (Gc) set. The set that does not match the condition
    /// is disabled, although fixed captions are still written to both. The switch then fills the
    /// detail text, the current and required numbers, and the icon for the condition's type.
    /// </summary>
    public static void UpdateConditionRouteLock(
        Ixrelin.Field.Api.RouteLockInfo.Condition condition,
        UIAtlas itemAtlas,
        UILabel labelConditionDetail,
        UILabel labelConditionLeftTop,
        UILabel labelConditionLeftMiddle,
        UILabel labelConditionRightTop0,
        UILabel labelConditionRightTop1,
        UILabel labelConditionRightTop2,
        UILabel labelConditionRightMiddle0,
        UILabel labelConditionRightMiddle1,
        UILabel labelConditionRightMiddle2,
        UISprite spriteIcons,
        UILabel labelConditionGcLeftTop,
        UILabel labelConditionGcLeftMiddle,
        UILabel labelConditionGcLeftBottom,
        UILabel labelConditionGcRightTop,
        UILabel labelConditionGcRightMiddle0,
        UILabel labelConditionGcRightMiddle1,
        UILabel labelConditionGcRightBottom0,
        UILabel labelConditionGcRightBottom1,
        UISprite spriteIconsGc
    )
    {
        // Table addressed by the condition type cast to int; the trailing row comments name the
        // type each row serves. Column 0 holds the default detail-text key and column 1 the key
        // for the left-middle label. Types whose ordinal falls outside the six rows would throw
        // IndexOutOfRangeException.
        string[,] nameList = new string[6, 2] 
        { 
            { string.Empty, string.Empty },
            { "$lock_cond_a", "$lock_gekiha" },   // 激破 KillCount
            { "$lock_cond_b", "$lock_gekiha" },   // 激破 JobKillCount
            { "$lock_cond_c", "$lock_touha" },    // 踏破 ClearGadget
            { "$lock_cond_d", string.Empty },     // 取得 Item
            { string.Empty, string.Empty },       // 取得GlobalCounter
        };

        // Only the unused set is disabled; the matching set keeps whatever enabled state the
        // layout prefab gave it.
        if (!condition.IsGlobalCounter())
        {
            Gui.Util.SetEnable(labelConditionGcLeftTop, false);
            Gui.Util.SetEnable(labelConditionGcLeftMiddle, false);
            Gui.Util.SetEnable(labelConditionGcLeftBottom, false);
            Gui.Util.SetEnable(labelConditionGcRightTop, false);
            Gui.Util.SetEnable(labelConditionGcRightMiddle0, false);
            Gui.Util.SetEnable(labelConditionGcRightMiddle1, false);
            Gui.Util.SetEnable(labelConditionGcRightBottom0, false);
            Gui.Util.SetEnable(labelConditionGcRightBottom1, false);
            Gui.Util.SetEnable(spriteIconsGc, false);
        }
        else
        {
            // A global-counter condition hides every normal widget, including the icon sprite, so
            // only the Gc widgets remain visible.
            Gui.Util.SetEnable(labelConditionLeftTop, false);
            Gui.Util.SetEnable(labelConditionLeftMiddle, false);
            Gui.Util.SetEnable(labelConditionRightTop0, false);
            Gui.Util.SetEnable(labelConditionRightTop1, false);
            Gui.Util.SetEnable(labelConditionRightTop2, false);
            Gui.Util.SetEnable(labelConditionRightMiddle0, false);
            Gui.Util.SetEnable(labelConditionRightMiddle1, false);
            Gui.Util.SetEnable(labelConditionRightMiddle2, false);
            Gui.Util.SetEnable(spriteIcons, false);
        }

        // Fixed captions are written unconditionally, even to labels that were just disabled, so
        // both sets always carry their captions.
        Gui.Util.SetText(labelConditionLeftTop, Gui.Util.GetGuiText("$lock_cnd_title"), true);
        Gui.Util.SetText(labelConditionRightTop0, Gui.Util.GetGuiText("$lock_cnd_num"), true);
        Gui.Util.SetText(labelConditionRightTop1, Gui.Util.GetGuiText("$level_slash"), true);
        Gui.Util.SetText(labelConditionRightMiddle1, Gui.Util.GetGuiText("$level_slash"), true);
        Gui.Util.SetText(labelConditionRightTop2, Gui.Util.GetGuiText("$route_lock_nd"), true);

        // Column 1 of the row fills the left-middle label. The Item case overwrites it below with
        // the item's own name.
        Gui.Util.SetText(labelConditionLeftMiddle, Gui.Util.GetGuiText(nameList[(int)condition.conditionType, 1]), true);
        Gui.Util.SetText(labelConditionGcLeftTop, Gui.Util.GetGuiText("$coop_lock_00"), true);
        Gui.Util.SetText(labelConditionGcLeftBottom, Gui.Util.GetGuiText("$coop_lock_02"), true);
        Gui.Util.SetText(labelConditionGcRightTop, Gui.Util.GetGuiText("$coop_lock_01"), true);
        Gui.Util.SetText(labelConditionGcRightMiddle0, Gui.Util.GetGuiText("$coop_lock_03"), true);
        Gui.Util.SetText(labelConditionGcRightBottom0, Gui.Util.GetGuiText("$coop_lock_03"), true);

        // Same column-1 text for the Gc left-middle label. The GlobalCounter case may replace it
        // with the counter's item name.
        Gui.Util.SetText(labelConditionGcLeftMiddle, Gui.Util.GetGuiText(nameList[(int)condition.conditionType, 1]), true);

        switch (condition.conditionType)
        {
            case Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.KillCount:
                {
                    // value is the current count and integerArg the required count. For example,
                    // value 3 and integerArg 10 show "3" and "10" on either side of the slash
                    // label set above.
                    int valueCurrent = condition.value;
                    int valueNeed    = condition.integerArg;
                    // stringArg0 must be non-null. A non-empty custom key wins; an empty one falls
                    // back to column 0 of this type's row.
                    Gui.Util.SetText(labelConditionDetail, Gui.Util.GetGuiText(condition.stringArg0.Length > 0 ? condition.stringArg0 : nameList[(int)condition.conditionType, 0]), true);
                    Gui.Util.SetText(labelConditionRightMiddle0, Gui.Util.GetGuiText(valueCurrent.ToString()), true);
                    Gui.Util.SetText(labelConditionRightMiddle2, Gui.Util.GetGuiText(valueNeed.ToString()), true);
                    // The kill-count icon comes from the resident icon atlas, not from the
                    // itemAtlas argument.
                    Gui.Util.SetSprite(spriteIcons, "icon_unlock006", Gui.GuiManager.Instance.GetAtlas(Gui.GuiManager.AtlasResource.ResidentIcon));
                }
                break;
            case Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.JobKillCount:
                {
                    string iconName = string.Empty;
                    string jobName = string.Empty;

                    // stringArg1 must match one of four job-name strings exactly to choose the job
                    // text key and icon. Any other value leaves both as empty strings, which
                    // yields an empty-key text and an empty sprite name.
                    switch (condition.stringArg1)
                    {
                        case "戦士":
                            jobName = "$lock_job01";
                            iconName = "icon_unlock002";
                            break;
                        case "冒険家":
                            jobName = "$lock_job03";
                            iconName = "icon_unlock003";
                            break;
                        case "魔導師":
                            jobName = "$lock_job02";
                            iconName = "icon_unlock004";
                            break;
                        case "モンク":
                            jobName = "$lock_job04";
                            iconName = "icon_unlock008";
                            break;
                    }

                    // The detail text is used as a composite format string, and its {0} receives
                    // the chosen job's display text.
                    string detailStr = Gui.Util.GetGuiText(condition.stringArg0.Length > 0 ? condition.stringArg0 : nameList[(int)condition.conditionType, 0]).GetText();
                    detailStr = string.Format(detailStr, Gui.Util.GetGuiText(jobName).GetText());

                    int valueCurrent = condition.value;
                    int valueNeed = condition.integerArg;
                    Gui.Util.SetText(labelConditionDetail, Gui.Util.GetGuiText(detailStr), true);
                    Gui.Util.SetText(labelConditionRightMiddle0, Gui.Util.GetGuiText(valueCurrent.ToString()), true);
                    Gui.Util.SetText(labelConditionRightMiddle2, Gui.Util.GetGuiText(valueNeed.ToString()), true);
                    Gui.Util.SetSprite(spriteIcons, iconName, Gui.GuiManager.Instance.GetAtlas(Gui.GuiManager.AtlasResource.ResidentIcon));
                }
                break;
            case Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.ClearGadget:
                {
                    // Clear-gadget rows follow the kill-count pattern with their own resident
                    // icon.
                    Gui.Util.SetText(labelConditionDetail, Gui.Util.GetGuiText(condition.stringArg0.Length > 0 ? condition.stringArg0 : nameList[(int)condition.conditionType, 0]), true);
                    int valueCurrent = condition.value;
                    int valueNeed = condition.integerArg;
                    Gui.Util.SetText(labelConditionRightMiddle0, Gui.Util.GetGuiText(valueCurrent.ToString()), true);
                    Gui.Util.SetText(labelConditionRightMiddle2, Gui.Util.GetGuiText(valueNeed.ToString()), true);
                    Gui.Util.SetSprite(spriteIcons, "icon_unlock005", Gui.GuiManager.Instance.GetAtlas(Gui.GuiManager.AtlasResource.ResidentIcon));
                }
                break;
            case Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.Item:
                {
                    // The string record keyed by stringArg1 supplies both the sprite name
                    // (StringValue3, looked up in itemAtlas) and the display-name key
                    // (StringValue1). itemAtlas is the management atlas or null, depending on what
                    // the caller loaded.
                    Ixrelin.DataSheet.StringRecordSheet.StringRecord itemDb = Ixrelin.DataSheet.StringRecordSheet.Find(condition.stringArg1);
                    Gui.Util.SetSprite(spriteIcons, itemDb.GetStringValue3(), itemAtlas);
                    Gui.Util.SetText(labelConditionDetail, Gui.Util.GetGuiText(condition.stringArg0.Length > 0 ? condition.stringArg0 : nameList[(int)condition.conditionType, 0]), true);
                    // Replaces the generic column-1 text written earlier with this item's own
                    // name.
                    Gui.Util.SetText(labelConditionLeftMiddle, Gui.Util.GetGuiText(itemDb.GetStringValue1()), true);
                    // The held count versus the count needed, shown in the same current/needed
                    // slots as the other types.
                    int valueItemNum = condition.value;
                    int valueNeed = condition.integerArg;
                    Gui.Util.SetText(labelConditionRightMiddle0, Gui.Util.GetGuiText(valueItemNum.ToString()), true);
                    Gui.Util.SetText(labelConditionRightMiddle2, Gui.Util.GetGuiText(valueNeed.ToString()), true);
                }
                break;
            case Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.GlobalCounter:
                {
                    Gui.Util.SetText(labelConditionDetail, Gui.Util.GetGuiText(condition.stringArg0.Length > 0 ? condition.stringArg0 : nameList[(int)condition.conditionType, 0]), true);

                    // The ItemSheet8 record keyed by stringArg1 describes the counter: its
                    // quantity is the counter key, its price selects the icon source, and its
                    // tooltip holds an optional name.
                    Ixrelin.DataSheet.ItemSheet8.ItemEntry globalCounterDb = Ixrelin.DataSheet.ItemSheet8.Find(condition.stringArg1);

                    // The "{0:#,0}" format inserts group separators, so a target of 12345 prints
                    // as "12,345" under a culture using commas.
                    Gui.Util.SetText(labelConditionGcRightMiddle1, Gui.Util.GetGuiText(string.Format("{0:#,0}", condition.integerArg)), true);
                    // The current shared total is read from the Db by the counter key, which is
                    // the record's quantity converted to a string.
                    Gui.Util.SetText(labelConditionGcRightBottom1, Gui.Util.GetGuiText(string.Format("{0:#,0}", Ixrelin.Db.Api.GetGlobalCounter(globalCounterDb.GetQuantity().ToString()))), true);

                    // The tooltip is the preferred name. Price 0 and price 1 choose different icon
                    // sources, and any other price sets neither the name nor the icon.
                    string itemName = globalCounterDb.GetTooltip();
                    switch (globalCounterDb.GetPrice())
                    {
                        case 0:
                            // Price 0: the icon path is itself a string-record key. That record
                            // gives the sprite, and its name is used only when the tooltip is
                            // empty.
                            Ixrelin.DataSheet.StringRecordSheet.StringRecord itemDb = Ixrelin.DataSheet.StringRecordSheet.Find(globalCounterDb.GetIconPath());
                            if (string.IsNullOrEmpty(itemName))
                            {
                                itemName = itemDb.GetStringValue1();
                            }
                            Gui.Util.SetText(labelConditionGcLeftMiddle, Gui.Util.GetGuiText(itemName), true);
                            Gui.Util.SetSprite(spriteIconsGc, itemDb.GetStringValue3(), itemAtlas);
                            break;
                        case 1:
                            // Price 1: the first ten characters of the icon path are dropped and
                            // the rest is parsed as an integer. A ten-character prefix followed by
                            // "42" gives 42. A shorter path throws ArgumentOutOfRangeException,
                            // and a non-numeric rest throws FormatException.
                            string tmpEnd2 = globalCounterDb.GetIconPath();
                            tmpEnd2 = tmpEnd2.Remove(0, 10);
                            int eventId2 = int.Parse(tmpEnd2);
                            // Scans TextSheet2 for the first record whose line count equals the
                            // parsed id; that record's note becomes the sprite name.
                            foreach (var list in Ixrelin.DataSheet.TextSheet2.GetRecords())
                            {
                                if (list.GetLineCount() == eventId2)
                                {
                                    Gui.Util.SetText(labelConditionGcLeftMiddle, Gui.Util.GetGuiText(itemName), true);
                                    Gui.Util.SetSprite(spriteIconsGc, list.GetNote(), itemAtlas);
                                    // Leaves the loop at the first match. If nothing matches, the
                                    // Gc left-middle label keeps the column-1 text written earlier
                                    // and the icon stays unchanged.
                                    break;
                                }
                            }
                            break;
                    }
                }
                break;

            // Condition types outside these five leave the detail text, numbers and icon as the
            // layout had them.
            default:
                // do nothing.
                break;
        }

    }

	/// <summary>
	/// Runs the base update first, then exactly one step of the state machine per frame. Returning
	/// early from a step keeps m_Status, so the same step is retried next frame.
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (m_Status)
		{
		case Status.Init:
			{
				// The lock record is looked up again in Create, so both steps read the same row
				// for the same id.
				Ixrelin.DataSheet.ItemSheet9.ItemEntry routeLockDb = Ixrelin.DataSheet.ItemSheet9.Find( m_Param.routeLockId );

				// IntValue5 of the lock record holds the lock type. Init uses it to choose which
				// atlases to load, and Create uses it to choose the layout.
				Ixrelin.Field.Api.RouteLockInfo.LockType type = (Ixrelin.Field.Api.RouteLockInfo.LockType)( routeLockDb.GetIntValue5() );
				switch (type)
				{
                case Ixrelin.Field.Api.RouteLockInfo.LockType.Auto:
                case Ixrelin.Field.Api.RouteLockInfo.LockType.Stop:
                    {
                        // A non-positive IntValue4 means there is no picture, so Create is reached
                        // without loading anything. This inner break leaves the switch before any
                        // atlas is made.
                        if (routeLockDb.GetIntValue4() <= 0)
                        {
                            m_Status = Status.Create;
                            break;
                        }
                        // IntValue4 is passed as the resource id of an automatically clipped
                        // atlas. Its non-null state later selects the picture window in Create.
                        m_AtlasDataClipImage = new Gui.GuiAtlasData("__ClipImage", Gui.GuiAtlasData.Kind.AutoClip);
                        m_AtlasDataClipImage.LoadResource(routeLockDb.GetIntValue4());
                        m_Status = Status.WaitResource;
                        break;
                    }
					case Ixrelin.Field.Api.RouteLockInfo.LockType.ManagementKey:
						{
							// 管制鍵用アトラス作る
							m_AtlasDataManagementImage = new Gui.GuiAtlasData("___Image", Gui.GuiAtlasData.Kind.ManagementIcon);
							// ManagementKey locks always need the region's key-icon atlas, because
							// Create assigns it to every shown key sprite without a null check.
							m_AtlasDataManagementImage.LoadResource( Ixrelin.Db.Api.GetRegion() );
							m_Status = Status.WaitResource;
						}
						break;

                    case Ixrelin.Field.Api.RouteLockInfo.LockType.Condition:
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ImageCondition:
						{
							bool isManagementKey = false;
							// Scans every int value of the record as a condition type. It stops at
							// the first Item condition, or at the first GlobalCounter whose
							// ItemSheet8 record has price 0. Either one means some row will draw
							// an item icon from the management atlas.
							for (int i = 0; i < routeLockDb.CountIntValues(); ++i)
							{
								Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType conditionType = (Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType)( routeLockDb.GetIntValue(i) );
								if( conditionType == Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.Item )
								{
									// "足りないもの"がアイテムなので、選択中の地方の管制鍵アトラスを作成しておく.
									isManagementKey = true;
									break;
								}
                                else if( conditionType == Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.GlobalCounter)
                                {
                                    // The text value at the same index i names the counter record
                                    // for that condition slot.
                                    Ixrelin.DataSheet.ItemSheet8.ItemEntry globalCounterDb = Ixrelin.DataSheet.ItemSheet8.Find(routeLockDb.GetTextValues2(i));
                                    if (globalCounterDb.GetPrice() == 0)   // 0:Item
                                    {
                                        // "足りないもの"がアイテムなので、選択中の地方の管制鍵アトラスを作成しておく.
                                        isManagementKey = true;
                                        break;
                                    }

                                }
							}

                            bool isClipImage = false;
                            // ImageCondition always loads the clip image, which the Create step
                            // assigns to the picture sprite.
                            if (type == Ixrelin.Field.Api.RouteLockInfo.LockType.ImageCondition)
                            {
                                m_AtlasDataClipImage = new Gui.GuiAtlasData("__ClipImage", Gui.GuiAtlasData.Kind.AutoClip);
                                m_AtlasDataClipImage.LoadResource(routeLockDb.GetIntValue4());
                                isClipImage = true;
                            }


							// 管制鍵用のアトラスを作る(アイテム以外の条件でアンロックをする場合も考えられるので、Itemが含まれない条件の場合は作らない)
							if ( isManagementKey )
							{
								// 管制鍵用アトラス作る
								m_AtlasDataManagementImage = new Gui.GuiAtlasData("___Image", Gui.GuiAtlasData.Kind.ManagementIcon);
								m_AtlasDataManagementImage.LoadResource( Ixrelin.Db.Api.GetRegion() );
								// isClipImage is also set here, so the flag means that at least
								// one atlas is loading and must be awaited.
								isClipImage = true;
							}

                            // With no atlas started, Create runs on the next frame and never
                            // enters WaitResource.
                            if (isClipImage)
                            {
                                m_Status = Status.WaitResource;
                            }
                            else
                            {
                                m_Status = Status.Create;
                            }
						}
						break;

                    // These types show text only and need no atlas.
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ServiceRelease:
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.EntryRegion:
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ClearRegion:
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ServiceReleaseAuto:
                        {
                            m_Status = Status.Create;
                        }
                        break;

					// An unrecognised lock type leaves m_Status at Init, so this step repeats
					// every frame.
					default:
						break;
				}

			}
			break;

		// リソース完了待ち
		case Status.WaitResource:
			// Each atlas must first finish loading and then instantiate successfully. Null atlases
			// are skipped. Returning early keeps the WaitResource state, so the checks are retried
			// the next frame.
			if (m_AtlasDataClipImage != null && !m_AtlasDataClipImage.IsLoaded())
				return;
            if (m_AtlasDataClipImage != null && !m_AtlasDataClipImage.CreateInstance())
            {
                return;
            }
			if (m_AtlasDataManagementImage != null && !m_AtlasDataManagementImage.IsLoaded())
				return;
			if( m_AtlasDataManagementImage != null && !m_AtlasDataManagementImage.CreateInstance() )
			{
				return;
			}
			// Reached only when every started atlas is both loaded and instantiated.
			m_Status = Status.Create;
			break;
	
		// ボタン生成
		case Status.Create:
			{
				// The RouteLockInfo built for the current region and lock id provides the
				// condition lists, the key list and IsUnlock for the layouts below.
				Ixrelin.Field.Api.RouteLockInfo p = new Ixrelin.Field.Api.RouteLockInfo(Ixrelin.Db.Api.GetRegionName(), m_Param.routeLockId );

                Ixrelin.DataSheet.SheetData2.DataRecord regionDb = Ixrelin.DataSheet.SheetData2.Find(Ixrelin.Db.Api.GetRegionName());

				Ixrelin.DataSheet.ItemSheet9.ItemEntry routeLockDb = Ixrelin.DataSheet.ItemSheet9.Find( m_Param.routeLockId );
				// The lock type is read again from the record, so Create picks the same branch
				// that Init prepared atlases for.
				Ixrelin.Field.Api.RouteLockInfo.LockType type = (Ixrelin.Field.Api.RouteLockInfo.LockType)(routeLockDb.GetIntValue5());

				Ixrelin.Db.DbManager.RegionSaveData saveData = Ixrelin.Db.Api.GetRegionSaveData();
				GameObject msgBox = null;

				switch (type)
				{
                    // Auto and Stop share a branch. It uses the plain text window when no clip
                    // atlas was loaded and the picture window when one was.
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.Auto:
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.Stop:
                        {
                            if (m_AtlasDataClipImage == null)
                            {
                                msgBox = CreateControl(Gui.GuiManager.ResourcePack.ResidentPack, Gui.GuiManager.ResidentResource.g_LayoutFieldUnLockTextNormalWindow.ToString(), "routeLock", new GuiProduct.CreateControlInstanceArg(gameObject, 1));
                            }
                            else
                            {
                                msgBox = CreateControl(Gui.GuiManager.ResourcePack.ResidentPack, Gui.GuiManager.ResidentResource.g_LayoutFieldUnlockPictureWindow.ToString(), "routeLock", new GuiProduct.CreateControlInstanceArg(gameObject, 1));
                            }

                            GuiProduct product = Gui.Util.GetProduct<GuiProduct>(msgBox);
                            product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

                            // These locks offer only a close button and no OK. The sound is
                            // attached only when SetUpButton returned a button.
                            GameObject button = Gui.Util.SetUpButton(msgBox, gameObject, "__OnClickCancel", new Gui.GuiText("$sys_mes_08").GetText());
                            if (button)
                            {
                                Gui.Util.SetUpButtonSE(button, Gui.Constants.SoundEffectKind.system_se_cancel_01);
                            }

                            // タイトル
                            m_LabelTitle = Gui.Util.GetComponent<UILabel>(msgBox, "Label_header");
                            // Stop locks get their own title key; Auto locks use the general
                            // locked title.
                            if (type == Ixrelin.Field.Api.RouteLockInfo.LockType.Stop)
                            {
                                Gui.Util.SetText(m_LabelTitle, Gui.Util.GetGuiText("$route_lock_stp"), true);
                            }
                            else
                            {
                                Gui.Util.SetText(m_LabelTitle, Gui.Util.GetGuiText("$route_lock_00"), true);
                            }

                            m_LabelDesc = Gui.Util.GetComponent<UILabel>(msgBox, "Label_Description");
                            // Some layouts lack Label_Description, so the header label of
                            // UniqueName_01 takes the record's description instead.
                            if (m_LabelDesc == null)
                            {
                                GameObject uniqueName01 = product.GetLayoutControl("UniqueName_01");
                                m_LabelDesc = Gui.Util.GetComponent<UILabel>(uniqueName01, "Label_header");
                            }
                            Gui.Util.SetText(m_LabelDesc, Gui.Util.GetGuiText(routeLockDb.GetTextValue1()), true);

                            // スクロールバー位置、UIScrollView位置を先頭にリセット
                            UIScrollBar scrollBar = Gui.Util.GetComponent<UIScrollBar>(msgBox, "Scroll Bar", true);
                            // The scroll bar and scroll view are reset so the description always
                            // opens at its start. Both are optional in the layout, hence the null
                            // checks.
                            if (scrollBar != null)
                            {
                                scrollBar.value = 0f;
                            }
                            UIScrollView panel = Gui.Util.GetComponent<UIScrollView>(msgBox, "SubPanel");
                            if (panel != null)
                            {
                                panel.ResetPosition();
                                panel.RestrictWithinBounds(false);
                            }

                            // スプライトにアトラスを設定する
                            if (m_AtlasDataClipImage != null)
                            {
                                m_Sprite = Gui.Util.GetComponent<UISprite>(msgBox, "Sprite_beta");
                                if (m_Sprite)
                                {
                                    m_Sprite.atlas = m_AtlasDataClipImage.GetAtlas();
                                    // Shows the first sprite of the clip atlas. An empty atlas
                                    // leaves the sprite name as the prefab set it.
                                    if (0 < m_Sprite.atlas.spriteList.Count)
                                    {
                                        m_Sprite.spriteName = m_Sprite.atlas.spriteList[0].name;
                                    }
                                }
                            }
                        }
                        break;
					// ManagementKey shows up to four key slots with their icon, name, held count
					// and required count.
					case Ixrelin.Field.Api.RouteLockInfo.LockType.ManagementKey:
						{
							msgBox = CreateControl(Gui.GuiManager.ResourcePack.ResidentPack, Gui.GuiManager.ResidentResource.g_LayoutFieldUnlockIconWindow.ToString(), "routeLock", new GuiProduct.CreateControlInstanceArg(gameObject, 1));

							GuiProduct product = Gui.Util.GetProduct<GuiProduct>(msgBox);
							product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

                            // 鍵は持っているか
                            bool bHaveKeyAll = p.IsUnlock();

                            // 数
                            GameObject groupIcon = product.GetLayoutControl((int)g_LayoutFieldUnlockIconWindowLayout.__Layout01g_FieldUnlockItemLabel);
							UISprite[] spriteIcon = new UISprite[4]
							{
								Gui.Util.GetComponent<UISprite>(groupIcon, "Sprite_UnlockIcon01"),
								Gui.Util.GetComponent<UISprite>(groupIcon, "Sprite_UnlockIcon02"),
								Gui.Util.GetComponent<UISprite>(groupIcon, "Sprite_UnlockIcon03"),
								Gui.Util.GetComponent<UISprite>(groupIcon, "Sprite_UnlockIcon04")
							};
							UILabel[] labelItem = new UILabel[4]
							{
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Item01"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Item02"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Item03"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Item04")
							};
							UILabel[] labelNum = new UILabel[4]
							{
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Num01"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Num02"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Num03"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Num04")
							};
							UILabel[] labelArrow = new UILabel[4]
							{
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Arrow01"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Arrow02"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Arrow03"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Arrow04")
							};
							UILabel[] labelDeno = new UILabel[4]
							{
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Deno01"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Deno02"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Deno03"),
								Gui.Util.GetComponent<UILabel>(groupIcon, "Label_Deno04")
							};

							List<UILabel> blinkList = new List<UILabel>();

							// Keys beyond managementKeyList.Count leave their slot hidden, and
							// keys past the fourth are not shown. For example, with two keys slots
							// 0 and 1 are filled and slots 2 and 3 are disabled.
							for (int i = 0; i < spriteIcon.Length; ++i)
							{
								if (i < p.managementKeyList.Count)
								{
									Ixrelin.Field.Api.RouteLockInfo.ManagementKey key = p.managementKeyList[i];
									Ixrelin.DataSheet.StringRecordSheet.StringRecord itemDb = Ixrelin.DataSheet.StringRecordSheet.Find(key.managementKeyName);
									// Relies on the management atlas that the Init step always
									// loads for this lock type.
									spriteIcon[i].atlas = m_AtlasDataManagementImage.GetAtlas();
									spriteIcon[i].spriteName = itemDb.GetStringValue3();

									Gui.Util.SetText(labelItem[i], Gui.Util.GetGuiText(itemDb.GetStringValue1()), true);
									// Held count (value) and required count (integerArg) fill the
									// numerator and denominator labels.
									Gui.Util.SetText(labelNum[i], Gui.Util.GetGuiText(key.value.ToString()), true);
									Gui.Util.SetText(labelDeno[i], Gui.Util.GetGuiText(key.integerArg.ToString()), true);
								}
								else
								{
									Gui.Util.SetWidgetEnable(spriteIcon[i].gameObject, false);
                                    Gui.Util.SetWidgetEnable(labelItem[i].gameObject, false);
                                    Gui.Util.SetWidgetEnable(labelNum[i].gameObject, false);
                                    Gui.Util.SetWidgetEnable(labelArrow[i].gameObject, false);
                                    Gui.Util.SetWidgetEnable(labelDeno[i].gameObject, false);
								}
							}

                            // The array replaces any earlier list and is what the WaitSelect blink
                            // loop recolours.
                            _colorBlinkLabelList = blinkList.ToArray();

							// ボタン用レイアウト
							GameObject baseBtnArea = product.GetLayoutControl((int)g_LayoutFieldUnlockIconWindowLayout.__Layout02g_ButtonControl);

							// The OK and None groups carry the same caption, and only one of them
							// stays active. OK is hidden when not every key is held, while None,
							// whose handler only logs, is hidden when all are held.
							GameObject btnOK = Gui.Util.SetUpButton(baseBtnArea, gameObject, "__OnClickOK", new Gui.GuiText("$route_lock_01").GetText());
							Gui.Util.SetUpButtonSE(btnOK, Gui.Constants.SoundEffectKind.system_se_decision_01);
							if (!bHaveKeyAll)
							{
								baseBtnArea.SetActive(false);
							}

							GameObject baseBtnAreaNone = product.GetLayoutControl((int)g_LayoutFieldUnlockIconWindowLayout.__Layout06g_ButtonControl);
							GameObject btnNone = Gui.Util.SetUpButton(baseBtnAreaNone, gameObject, "__OnClickNone", new Gui.GuiText("$route_lock_01").GetText());
							if (bHaveKeyAll)
							{
								baseBtnAreaNone.SetActive(false);
							}

							// The cancel group is always shown, whatever the unlock state.
							GameObject baseBtnAreaCancel = product.GetLayoutControl((int)g_LayoutFieldUnlockIconWindowLayout.__Layout05g_ButtonControl);
							GameObject btnCancel = Gui.Util.SetUpButton(baseBtnAreaCancel, gameObject, "__OnClickCancel", new Gui.GuiText("$sys_cancel").GetText());
							Gui.Util.SetUpButtonSE(btnCancel, Gui.Constants.SoundEffectKind.system_se_cancel_01);

							// タイトル
							m_LabelTitle = Gui.Util.GetComponent<UILabel>(msgBox, "Label_header");
							Gui.Util.SetText(m_LabelTitle, Gui.Util.GetGuiText("$route_lock_00"), true);

							UILabel label = null;

							label = Gui.Util.GetComponent<UILabel>(msgBox, "Label_ItemUnlock");
							Gui.Util.SetText(label, Gui.Util.GetGuiText("$route_lock_lst"), true);

							label = Gui.Util.GetComponent<UILabel>(msgBox, "Label_ItemInventry");
							Gui.Util.SetText(label, Gui.Util.GetGuiText("$route_lock_hv"), true);

							label = Gui.Util.GetComponent<UILabel>(msgBox, "Label_ItemNecessity");
							Gui.Util.SetText(label, Gui.Util.GetGuiText("$route_lock_nd"), true);
						}
						break;

                    // Condition and ImageCondition share this branch and differ only in prefab
                    // choice and the extra picture setup.
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ImageCondition:
					case Ixrelin.Field.Api.RouteLockInfo.LockType.Condition:
						{
							// 条件
							string prefabName = string.Empty;

							if( type == Ixrelin.Field.Api.RouteLockInfo.LockType.Condition )
							{
								string[] conditionLayout = new string[3]
								{
									Gui.GuiManager.ResidentResource.g_LayoutFieldUnLockMissionWindow.ToString(),
									Gui.GuiManager.ResidentResource.g_LayoutFieldUnLockMissionWindow2.ToString(),
									Gui.GuiManager.ResidentResource.g_LayoutFieldUnLockMissionWindow3.ToString()
								};

								// The Condition prefab is picked by condition count: one condition
								// gives the first window, two the second and three the third. The
								// count must be from 1 to 3, or the index falls outside the array.
								prefabName = conditionLayout[p.conditionList.Count-1];
							}
                            else if (type == Ixrelin.Field.Api.RouteLockInfo.LockType.ImageCondition)
                            {
                                // ImageCondition always uses the picture window, whatever the
                                // condition count.
                                prefabName = Gui.GuiManager.ResidentResource.g_LayoutFieldUnLockWantedWindow.ToString();
                            }

							msgBox = CreateControl(Gui.GuiManager.ResourcePack.ResidentPack, prefabName, "__MsgBox", new GuiProduct.CreateControlInstanceArg(gameObject, 1));

							GuiProduct product = Gui.Util.GetProduct<GuiProduct>(msgBox);
							product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

                            if (type == Ixrelin.Field.Api.RouteLockInfo.LockType.ImageCondition)
                            {
                                // The picture sprite gets the clip atlas loaded in Init. The
                                // description comes from the first condition's stringArg0, so at
                                // least one condition is required.
                                GameObject control = product.GetLayoutControl("UniqueName_08");
                                UISprite clipImageSprite = Gui.Util.GetComponent<UISprite>(control, "Sprite_beta");
                                Gui.Util.SetAtlas(clipImageSprite, m_AtlasDataClipImage.GetAtlas());

                                Ixrelin.Field.Api.RouteLockInfo.Condition condition0 = p.conditionList[0];
                                GameObject property0 = product.GetLayoutControl("UniqueName_01");
                                UILabel descLabel = Gui.Util.GetComponent<UILabel>(msgBox, "Label_Description");
                                Gui.Util.SetText(descLabel, Gui.Util.GetGuiText(condition0.stringArg0), true);
                            }


							// One array per widget role, with one element per condition row. The
							// count branch below fills them; a count outside 1 to 3 leaves them
							// null.
							UILabel[] labelConditionLeftTop = null;
							UILabel[] labelConditionLeftMiddle = null;
							UILabel[] labelConditionRigTopRi0 = null;
							UILabel[] labelConditionRigTopRi1 = null;
							UILabel[] labelConditionRigTopRi2 = null;
							UILabel[] labelConditionRigMidMid0 = null;
							UILabel[] labelConditionRigMidMid1 = null;
							UILabel[] labelConditionRigMidMid2 = null;
							UILabel[] labelConditionRigMidMid3 = null;
							UISprite[] spriteConditionIcon = null;

                            UILabel[] labelConditionGcLeftTop = null;
                            UILabel[] labelConditionGcLeftMiddle = null;
                            UILabel[] labelConditionGcLeftBottom = null;
                            UILabel[] labelConditionGcRigTopRi = null;
                            UILabel[] labelConditionGcRigMidMid0 = null;
                            UILabel[] labelConditionGcRigMidMid1 = null;
                            UILabel[] labelConditionGcRigBotBot0 = null;
                            UILabel[] labelConditionGcRigBotBot1 = null;
                            UISprite[] spriteConditionGcIcon = null;

                            UILabel labelConditionDetail = null;
                            GameObject button = null;

							// 各レイアウトに代入
							if (p.conditionList.Count == 1)
							{
								// 条件所持（小）レイアウト
								button = product.GetLayoutControl("UniqueName_07");

								GameObject conditionHave_0 = product.GetLayoutControl("UniqueName_05");

								// Gc widgets live in the UnLockMissionInfoN controls, which
								// parallel the normal rows by index.
								GameObject conditionHave_G = product.GetLayoutControl("UnLockMissionInfo2");
                                GameObject conditionNotice = product.GetLayoutControl("Notice");

                                // The notice label shows the level warning when any condition is a
                                // global counter and is cleared otherwise.
                                labelConditionDetail = Gui.Util.GetComponent<UILabel>(conditionNotice, "Label_Title");

								labelConditionLeftTop = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(product.GetLayoutControl("UniqueName_01"), "Label_header")
								};
								labelConditionLeftMiddle = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_Battle"),
								};
								labelConditionRigTopRi0 = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_Title1"),
								};
								labelConditionRigTopRi1 = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_Title2"),
								};
								labelConditionRigTopRi2 = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_Slash2"),
								};
								labelConditionRigMidMid0 = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_Title3"),
								};
								labelConditionRigMidMid1 = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_StaminaNum"),
								};
								labelConditionRigMidMid2 = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_Slash"),
								};
								labelConditionRigMidMid3 = new UILabel[1]
								{
									Gui.Util.GetComponent<UILabel>(conditionHave_0, "Label_BattleNum"),
								};
								spriteConditionIcon = new UISprite[1]
								{
									Gui.Util.GetComponent<UISprite>(conditionHave_0, "Sprite_Icon"),
								};

                                labelConditionGcLeftTop = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_Title1"),
                                };
                                labelConditionGcLeftMiddle = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_Battle"),
                                };
                                labelConditionGcLeftBottom = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_Title2"),
                                };
                                labelConditionGcRigTopRi = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_Title3"),
                                };
                                labelConditionGcRigMidMid0 = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_Slash"),
                                };
                                labelConditionGcRigMidMid1 = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_BattleNum"),
                                };
                                labelConditionGcRigBotBot0 = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_Slash2"),
                                };
                                labelConditionGcRigBotBot1 = new UILabel[1]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHave_G, "Label_StaminaNum"),
                                };
                                spriteConditionGcIcon = new UISprite[1]
                                {
                                    Gui.Util.GetComponent<UISprite>(conditionHave_G, "Sprite_Icon"),
                                };
                            }
							else if (p.conditionList.Count == 2)
							{
								// 条件所持（中）レイアウト
								button = product.GetLayoutControl("UniqueName_10");

								GameObject conditionLeftTop = product.GetLayoutControl("UniqueName_01");
								GameObject conditionHaveLeft_0 = product.GetLayoutControl("UniqueName_05");
								GameObject conditionLeftBot = product.GetLayoutControl("UniqueName_07");
								GameObject conditionHaveLeft_1 = product.GetLayoutControl("UniqueName_08");

                                GameObject conditionHaveLeftGC_G0 = product.GetLayoutControl("UnLockMissionInfo2");
                                GameObject conditionHaveLeftGC_G1 = product.GetLayoutControl("UnLockMissionInfo3");

                                GameObject conditionNotice = product.GetLayoutControl("Notice");

                                labelConditionDetail = Gui.Util.GetComponent<UILabel>(conditionNotice, "Label_Title");

								labelConditionLeftTop = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionLeftTop, "Label_header"),
									Gui.Util.GetComponent<UILabel>(conditionLeftBot, "Label_header"),
								};
								labelConditionLeftMiddle = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Battle"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Battle"),
								};
								labelConditionRigTopRi0 = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Title1"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Title1"),
								};
								labelConditionRigTopRi1 = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Title2"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Title2"),
								};
								labelConditionRigTopRi2 = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Slash2"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Slash2"),
								};
								labelConditionRigMidMid0 = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Title3"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Title3"),
								};
								labelConditionRigMidMid1 = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_StaminaNum"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_StaminaNum"),
								};
								labelConditionRigMidMid2 = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Slash"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Slash"),
								};
								labelConditionRigMidMid3 = new UILabel[2]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_BattleNum"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_BattleNum"),
								};
								spriteConditionIcon = new UISprite[2]
								{
									Gui.Util.GetComponent<UISprite>(conditionHaveLeft_0, "Sprite_Icon"),
									Gui.Util.GetComponent<UISprite>(conditionHaveLeft_1, "Sprite_Icon"),
								};

                                labelConditionGcLeftTop = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Title1"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Title1"),
                                };
                                labelConditionGcLeftMiddle = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Battle"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Battle"),
                                };
                                labelConditionGcLeftBottom = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Title2"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Title2"),
                                };
                                labelConditionGcRigTopRi = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Title3"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Title3"),
                                };
                                labelConditionGcRigMidMid0 = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Slash"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Slash"),
                                };
                                labelConditionGcRigMidMid1 = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_BattleNum"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_BattleNum"),
                                };
                                labelConditionGcRigBotBot0 = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Slash2"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Slash2"),
                                };
                                labelConditionGcRigBotBot1 = new UILabel[2]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_StaminaNum"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_StaminaNum"),
                                };
                                spriteConditionGcIcon = new UISprite[2]
                                {
                                    Gui.Util.GetComponent<UISprite>(conditionHaveLeftGC_G0, "Sprite_Icon"),
                                    Gui.Util.GetComponent<UISprite>(conditionHaveLeftGC_G1, "Sprite_Icon"),
                                };
                            }
							else if (p.conditionList.Count == 3)
							{
								// 条件所持（大）レイアウト
								button = product.GetLayoutControl("UniqueName_13");

								GameObject conditionLeftTop = product.GetLayoutControl("UniqueName_01");
								GameObject conditionLeftMid = product.GetLayoutControl("UniqueName_07");
								GameObject conditionLeftBot = product.GetLayoutControl("UniqueName_12");
								GameObject conditionHaveLeft_0 = product.GetLayoutControl("UniqueName_05");
								GameObject conditionHaveLeft_1 = product.GetLayoutControl("UniqueName_08");
								GameObject conditionHaveLeft_2 = product.GetLayoutControl("UniqueName_10");

                                GameObject conditionHaveLeftGC_G0 = product.GetLayoutControl("UnLockMissionInfo2");
                                GameObject conditionHaveLeftGC_G1 = product.GetLayoutControl("UnLockMissionInfo3");
                                GameObject conditionHaveLeftGC_G2 = product.GetLayoutControl("UnLockMissionInfo4");

                                GameObject conditionNotice = product.GetLayoutControl("Notice");

                                labelConditionDetail = Gui.Util.GetComponent<UILabel>(conditionNotice, "Label_Title");

								labelConditionLeftTop = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionLeftTop, "Label_header"),
									Gui.Util.GetComponent<UILabel>(conditionLeftMid, "Label_header"),
									Gui.Util.GetComponent<UILabel>(conditionLeftBot, "Label_header"),
								};
								labelConditionLeftMiddle = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Battle"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Battle"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_Battle"),
								};
								labelConditionRigTopRi0 = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Title1"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Title1"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_Title1"),
								};
								labelConditionRigTopRi1 = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Title2"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Title2"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_Title2"),
								};
								labelConditionRigTopRi2 = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Slash2"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Slash2"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_Slash2"),
								};
								labelConditionRigMidMid0 = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Title3"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Title3"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_Title3"),
								};
								labelConditionRigMidMid1 = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_StaminaNum"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_StaminaNum"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_StaminaNum"),
								};
								labelConditionRigMidMid2 = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_Slash"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_Slash"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_Slash"),
								};
								labelConditionRigMidMid3 = new UILabel[3]
								{
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_0, "Label_BattleNum"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_1, "Label_BattleNum"),
									Gui.Util.GetComponent<UILabel>(conditionHaveLeft_2, "Label_BattleNum"),
								};
								spriteConditionIcon = new UISprite[3]
								{
									Gui.Util.GetComponent<UISprite>(conditionHaveLeft_0, "Sprite_Icon"),
									Gui.Util.GetComponent<UISprite>(conditionHaveLeft_1, "Sprite_Icon"),
									Gui.Util.GetComponent<UISprite>(conditionHaveLeft_2, "Sprite_Icon"),
								};

                                labelConditionGcLeftTop = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Title1"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Title1"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_Title1"),
                                };
                                labelConditionGcLeftMiddle = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Battle"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Battle"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_Battle"),
                                };
                                labelConditionGcLeftBottom = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Title2"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Title2"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_Title2"),
                                };
                                labelConditionGcRigTopRi = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Title3"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Title3"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_Title3"),
                                };
                                labelConditionGcRigMidMid0 = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Slash"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Slash"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_Slash"),
                                };
                                labelConditionGcRigMidMid1 = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_BattleNum"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_BattleNum"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_BattleNum"),
                                };
                                labelConditionGcRigBotBot0 = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_Slash2"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_Slash2"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_Slash2"),
                                };
                                labelConditionGcRigBotBot1 = new UILabel[3]
                                {
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G0, "Label_StaminaNum"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G1, "Label_StaminaNum"),
                                    Gui.Util.GetComponent<UILabel>(conditionHaveLeftGC_G2, "Label_StaminaNum"),
                                };
                                spriteConditionGcIcon = new UISprite[3]
                                {
                                    Gui.Util.GetComponent<UISprite>(conditionHaveLeftGC_G0, "Sprite_Icon"),
                                    Gui.Util.GetComponent<UISprite>(conditionHaveLeftGC_G1, "Sprite_Icon"),
                                    Gui.Util.GetComponent<UISprite>(conditionHaveLeftGC_G2, "Sprite_Icon"),
                                };
                            }

							// アイテムはあるか
							bool bHaveItemAll = p.IsUnlock();

                            // 大タイトル
							GameObject controlUnLockTannai = product.GetLayoutControl("UniqueName");
                            UILabel label = Gui.Util.GetComponent<UILabel>(controlUnLockTannai, "Label_header");

                            // Locks containing a global counter use the cooperative title; all
                            // others use the general locked title.
                            if (p.IsGlobalCounter())
                            {
                                Gui.Util.SetText(label, Gui.Util.GetGuiText("$coop_lock_ti"), true);
                            }
                            else
                            {
                                Gui.Util.SetText(label, Gui.Util.GetGuiText("$route_lock_00"), true); // 下層解放条件を満たしていません
                            }

                            bool isGC = false;

							// 各アイテム
							for (int i = 0; i < p.conditionList.Count; ++i)
							{
								Ixrelin.Field.Api.RouteLockInfo.Condition condition = p.conditionList[i];
                                // isGC becomes true if any condition is a global counter, and it
                                // then controls the notice text below.
                                if (condition.IsGlobalCounter())
                                {
                                    isGC = true;
                                }

                                UpdateConditionRouteLock(
                                    condition,
                                    m_AtlasDataManagementImage == null ? null : m_AtlasDataManagementImage.GetAtlas(),
                                    labelConditionLeftTop[i],
                                    labelConditionRigTopRi0[i],
                                    labelConditionLeftMiddle[i],
                                    labelConditionRigTopRi1[i],
                                    labelConditionRigTopRi2[i],
                                    labelConditionRigMidMid0[i],
                                    labelConditionRigMidMid1[i],
                                    labelConditionRigMidMid2[i],
                                    labelConditionRigMidMid3[i],
                                    spriteConditionIcon[i],
                                    labelConditionGcLeftTop[i],
                                    labelConditionGcLeftMiddle[i],
                                    labelConditionGcLeftBottom[i],
                                    labelConditionGcRigTopRi[i],
                                    labelConditionGcRigMidMid0[i],
                                    labelConditionGcRigMidMid1[i],
                                    labelConditionGcRigBotBot0[i],
                                    labelConditionGcRigBotBot1[i],
                                    spriteConditionGcIcon[i]
                                );
							}

                            // Without a global-counter condition the notice label gets the text of
                            // an empty key, so no warning appears.
                            if (!isGC)
                            {
                                // 連携解放の推奨レベル注意文はセットしない
                                Gui.Util.SetText(labelConditionDetail, Gui.Util.GetGuiText(string.Empty), true);
                            }
                            else
                            {
                                Gui.Util.SetText(labelConditionDetail, Gui.Util.GetGuiText("$msg_lck_ntc00"), true);  // 説明：条件達成を達成したら、必ずレベルを上げてから連携解放を行ってください。成功率が極端に低くなる恐れがあります。
                            }

							// 解除ボタン
							GameObject groupButtonUnLock	= product.GetLayoutControl("UniqueName_03");

							// The OK group and the None group share the same caption; exactly one
							// stays active, chosen by bHaveItemAll.
							GameObject btnOK = Gui.Util.SetUpButton(groupButtonUnLock, gameObject, "__OnClickOK", new Gui.GuiText("$route_lock_01").GetText());
							Gui.Util.SetUpButtonSE(btnOK, Gui.Constants.SoundEffectKind.system_se_decision_01);

							// The None button is placed on the layout-specific group picked in the
							// count branch above.
							GameObject btnNone = Gui.Util.SetUpButton(button, gameObject, "__OnClickNone", new Gui.GuiText("$route_lock_01").GetText());

							if (!bHaveItemAll)
							{
								groupButtonUnLock.SetActive(false);
							}
							if (bHaveItemAll)
							{
								button.SetActive(false);
							}

							// 閉じるボタン
							GameObject groupButtonClose	= product.GetLayoutControl("UniqueName_04");
							GameObject btnCancel = Gui.Util.SetUpButton(groupButtonClose, gameObject, "__OnClickCancel", new Gui.GuiText("$sys_cancel").GetText());
							Gui.Util.SetUpButtonSE(btnCancel, Gui.Constants.SoundEffectKind.system_se_cancel_01);
						}
						break;

                    // These three types show a text window whose description and buttons depend on
                    // one yes-or-no check.
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ServiceRelease:
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.EntryRegion:
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ClearRegion:
                        {
                            msgBox = CreateControl(Gui.GuiManager.ResourcePack.ResidentPack, Gui.GuiManager.ResidentResource.g_LayoutFieldUnLockTextWindow.ToString(), "routeLock", new GuiProduct.CreateControlInstanceArg(gameObject, 1));

                            GuiProduct product = Gui.Util.GetProduct<GuiProduct>(msgBox);
                            product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

                            GameObject controlUnLockTannai = product.GetLayoutControl("UniqueName");
                            UILabel label = Gui.Util.GetComponent<UILabel>(controlUnLockTannai, "Label_header");
                            Gui.Util.SetText(label, Gui.Util.GetGuiText("$route_lock_00"), true);  // 下層解放条件を満たしていません

                            bool isCondFilled = false;
                            if (type == Ixrelin.Field.Api.RouteLockInfo.LockType.ServiceRelease)
                            {
                                // The condition is met when the required version in integerArg is
                                // at most the managed version. For example, integerArg 5 and
                                // version 7 is met, while integerArg 8 and version 7 is not.
                                isCondFilled = (p.serviceRelease.integerArg <= (int)Ixrelin.Db.DbManager.Instance._managed_version);
                            }
                            else if (type == Ixrelin.Field.Api.RouteLockInfo.LockType.EntryRegion)
                            {
                                // The region id is zero-padded to four digits, so integerArg 12
                                // checks "Region0012".
                                if ( Ixrelin.Db.Api.IsEnableRegion("Region" + p.entryRegion.integerArg.ToString("D4")) )
                                {
                                    isCondFilled = true;
                                }
                            }
                            else if (type == Ixrelin.Field.Api.RouteLockInfo.LockType.ClearRegion)
                            {
                                if (Ixrelin.Db.Api.IsClearRegion(p.clearRegion.integerArg))
                                {
                                    isCondFilled = true;
                                }
                            }

                            // 説明文
                            GameObject controlUnLockDesc = product.GetLayoutControl("UniqueName_01");
                            // The second text value is shown when the condition is met and the
                            // first one when it is not.
                            string descKeyName = isCondFilled ? routeLockDb.GetTextValues1At2() : routeLockDb.GetTextValues1At1();
                            Gui.Util.SetText(Gui.Util.GetComponent<UILabel>(controlUnLockDesc, "Label_header"), Gui.Util.GetGuiText(descKeyName), true);

                            // 解除ボタン
                            GameObject groupButtonUnLock = product.GetLayoutControl("UniqueName_03");
                            GameObject btnOK = Gui.Util.SetUpButton(groupButtonUnLock, gameObject, "__OnClickOK", new Gui.GuiText("$route_lock_01").GetText());
                            Gui.Util.SetUpButtonSE(btnOK, Gui.Constants.SoundEffectKind.system_se_decision_01);

                            GameObject groupButtonNone = product.GetLayoutControl("UniqueName_07");
                            GameObject btnNone = Gui.Util.SetUpButton(groupButtonNone, gameObject, "__OnClickNone", new Gui.GuiText("$route_lock_01").GetText());

                            // Exactly one of the OK and None groups remains visible.
                            if (!isCondFilled)
                            {
                                groupButtonUnLock.SetActive(false);
                            }
                            else
                            {
                                groupButtonNone.SetActive(false);
                            }

                            // 閉じるボタン
                            GameObject groupButtonClose = product.GetLayoutControl("UniqueName_04");
                            GameObject btnCancel = Gui.Util.SetUpButton(groupButtonClose, gameObject, "__OnClickCancel", new Gui.GuiText("$sys_mes_08").GetText());
                            Gui.Util.SetUpButtonSE(btnCancel, Gui.Constants.SoundEffectKind.system_se_cancel_01);
                        }
                        break;

                    // ServiceReleaseAuto only informs the player. It shows the record's first text
                    // value and a close button, with no OK.
                    case Ixrelin.Field.Api.RouteLockInfo.LockType.ServiceReleaseAuto:
                        {
                            msgBox = CreateControl(Gui.GuiManager.ResourcePack.ResidentPack, Gui.GuiManager.ResidentResource.g_LayoutFieldBonusTimeWindow.ToString(), "routeLock", new GuiProduct.CreateControlInstanceArg(gameObject, 1));

                            GuiProduct product = Gui.Util.GetProduct<GuiProduct>(msgBox);
                            product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

                            // 大タイトル
                            GameObject controlUnLockTannai = product.GetLayoutControl("UniqueName");
                            UILabel label = Gui.Util.GetComponent<UILabel>(controlUnLockTannai, "Label_header");
                            Gui.Util.SetText(label, Gui.Util.GetGuiText("$route_lock_00"), true);  // 下層解放条件を満たしていません

                            // 下層解放条件未定義だった場合
                            GameObject controlUnLockBonusTime = product.GetLayoutControl("UniqueName_01");
                            Gui.Util.SetText(Gui.Util.GetComponent<UILabel>(controlUnLockBonusTime, "Label_header"), Gui.Util.GetGuiText(routeLockDb.GetTextValues1At1()), true);

                            // 閉じるボタン
                            GameObject groupButtonClose = product.GetLayoutControl("UniqueName_02");
                            GameObject btnCancel = Gui.Util.SetUpButton(groupButtonClose, gameObject, "__OnClickCancel", new Gui.GuiText("$sys_mes_08").GetText());
                            Gui.Util.SetUpButtonSE(btnCancel, Gui.Constants.SoundEffectKind.system_se_cancel_01);
                        }
                        break;

					default:
						break;
				}

				// Kept so WaitShow, WaitHide and OnHide can reach the dialog's GuiProduct.
				m_MsgBox = msgBox;

				GuiProduct productMsgBox = Gui.Util.GetProduct<GuiProduct>(m_MsgBox);
                
                // When opened from the region map, the dialog gets its own UIPanel at the
                // field-menu depth and a dark background child, which is shown at once.
                if( m_Param.callToRegionMap )
                {
                    UIPanel panel = productMsgBox.gameObject.AddComponent<UIPanel>() as UIPanel;
                    panel.depth = Gui.GuiManager.Instance.GetPanelDepth(Gui.Constants.PanelKind.FieldMenu);

                    _popupBackgroundObject = productMsgBox.CreateControl(Gui.GuiManager.ResourcePack.ResidentPack, Gui.GuiManager.ResidentResource.g_LayoutFieldBlackbg.ToString(), "regionInfo_popup_background", new GuiProduct.CreateControlInstanceArg(productMsgBox.gameObject, 1));
                    GuiProduct profuct = Gui.Util.GetProduct<GuiProduct>(_popupBackgroundObject);

                    profuct.ShowHideLayoutControl(true, false);
                }

                // The open sound and the collision mask are applied for every lock type before
                // waiting for the show animation.
                Gui.Api.PlaySE(Gui.Constants.SoundEffectKind.system_se_window_in, false);
                Gui.GuiManager.Instance.CreateCollisionMask(m_MsgBox, false);

				// WaitShow follows, so input is accepted only after the show animation completes.
				m_Status = Status.WaitShow;
			}
			break;
	
		// Moves on once the dialog reports IsShowLoop. With no dialog the state stays at WaitShow.
		case Status.WaitShow:
			if (m_MsgBox)
			{
				GuiProduct product = m_MsgBox.GetComponent<GuiProduct>();
				if (product.IsShowLoop)
				{
					m_Status = Status.WaitSelect;
				}
			}
			break;
		
		// Every frame while waiting for input, the blink labels are tinted between two colours
		// read from resident integers.
		case Status.WaitSelect:

            // GUIの文字を光らせる処理
            const string colorFromTagName = "LockAchievement0";
            const string colorFromR       = "LockAchievement0R";
            const string colorFromG       = "LockAchievement0G";
            const string colorFromB       = "LockAchievement0B";
            const string colorFromA       = "LockAchievement0A";

            const string colorToTagName = "LockAchievement1";
            const string colorToR       = "LockAchievement1R";
            const string colorToG       = "LockAchievement1G";
            const string colorToB       = "LockAchievement1B";
            const string colorToA       = "LockAchievement1A";


            // Time keeps accumulating across frames while waiting, and it sets the blink phase.
            _elapsedTime += Ixrelin.App.Api.GetDeltaTime();

            // Each channel is a resident integer from 0 to 255 scaled to the 0 to 1 range. A
            // missing value defaults to 255, so unset colours come out opaque white.
            Color color0 = new Color(
            Ixrelin.Field.Api.GetResidentInteger(colorFromR, 255) * (1.0f / 255.0f),
            Ixrelin.Field.Api.GetResidentInteger(colorFromG, 255) * (1.0f / 255.0f),
            Ixrelin.Field.Api.GetResidentInteger(colorFromB, 255) * (1.0f / 255.0f),
            Ixrelin.Field.Api.GetResidentInteger(colorFromA, 255) * (1.0f / 255.0f)
            );

            Color color1 = new Color(
            Ixrelin.Field.Api.GetResidentInteger(colorToR, 255) * (1.0f / 255.0f),
            Ixrelin.Field.Api.GetResidentInteger(colorToG, 255) * (1.0f / 255.0f),
            Ixrelin.Field.Api.GetResidentInteger(colorToB, 255) * (1.0f / 255.0f),
            Ixrelin.Field.Api.GetResidentInteger(colorToA, 255) * (1.0f / 255.0f)
            );

            // t swings between 0 and 1 with a two-second period. At an elapsed time of 0 it is
            // 0.5, at 0.5 s it is 1 (pure colour1), and at 1.5 s it is 0 (pure colour0).
            float t = Mathf.Sin(_elapsedTime * Mathf.PI) * 0.5f + 0.5f;

            // The two colours are blended channel by channel, alpha included, through Vector4.Lerp
            // with t.
            Vector4 vectorColor = Vector4.Lerp(
            new Vector4(color0.r, color0.g, color0.b, color0.a),
            new Vector4(color1.r, color1.g, color1.b, color1.a),
            t);

            Color changedColor = new Color(vectorColor.x, vectorColor.y, vectorColor.z, vectorColor.w);

            // Only the ManagementKey layout assigns this array; for other lock types no label is
            // recoloured.
            if (_colorBlinkLabelList != null)
            {
                foreach (UILabel label in _colorBlinkLabelList)
                {
                    label.color = changedColor;
                }
            }
			break;

		// 消滅待ち
		case Status.WaitHide:
			if (m_MsgBox)
			{
				GuiProduct product = m_MsgBox.GetComponent<GuiProduct>();
				if (!product.IsHideLoop)
				{
					return;
				}
				DestroyControl(m_MsgBox.name);
				m_MsgBox = null;
			}
			m_Status = Status.UnLoadResource;
			break;

		// リソース破棄
		case Status.UnLoadResource:
			if (m_AtlasDataManagementImage != null)
			{
				m_AtlasDataManagementImage.UnLoadResource();
			}
			if( m_AtlasDataClipImage != null )
			{
				m_AtlasDataClipImage.UnLoadResource();
			}
			m_bHideDestroy = true;
			m_Status = Status.End;
			break;
		}
	}

	/// <summary>
	/// Entered through Hide() from the OK and Cancel handlers. It forces WaitHide regardless of the
	/// current step and starts the dialog's own hide animation.
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();

		m_Status = Status.WaitHide;
        if (m_MsgBox)
		{
			GuiProduct	product = m_MsgBox.GetComponent<GuiProduct>();
			product.Hide();
		}
	}

	private void __OnClickNone()
	{
		Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickNone" : "" );
	}

	/// <summary>
	/// Clicks before the dialog has finished showing, or after hiding has begun, are ignored by the
	/// WaitSelect check.
	/// </summary>
	private void __OnClickOK()
	{
		Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickOK" : "" );

		if (m_Status != Status.WaitSelect)
		{
			return;
		}

		// The target id is the server id for routeName less a fixed offset, stored on the field
		// manager before StartAction is called.
		Ixrelin.Field.FieldManager.Instance.RouteUnlockTargetId = Ixrelin.Field.Api.GetServerTargetIdFromGadgetRouteName(m_Param.routeName) - 96;
		Ixrelin.Field.FieldManager.Instance.StartAction();

        // When opened from the region map, the GUI returns to the home tab before this dialog
        // hides.
        if( m_Param.callToRegionMap )
        {
            Gui.GuiManager.Instance.BackToHomeTab();
        }

		Hide();
	}

	/// <summary>
	/// Ignored outside WaitSelect; otherwise it hides without touching the field manager.
	/// </summary>
	private void __OnClickCancel()
	{
		Gui.Util.ConsoleLog( MainLoop.IsTTY() ? "__OnClickCancel" : "" );

		if (m_Status != Status.WaitSelect)
		{
			return;
		}
		Hide();
	}

    /// <summary>
    /// Steps in the order OnUpdateProduct walks them. Init is the default value, and End has no
    /// handling, so it is final.
    /// </summary>
    private enum Status
    {
        Init,
        WaitResource,
        Create,
        WaitShow,
        WaitSelect,
        WaitHide,
        UnLoadResource,
        End,
    }

    /// <summary>
    /// Ordinals are cast to int and passed to GetLayoutControl, so declaration order fixes which
    /// control each name fetches. For example, __Layout05g_ButtonControl is index 5, and reordering
    /// members would change the controls fetched.
    /// </summary>
    private enum g_LayoutFieldUnlockIconWindowLayout
    {
        __Layout00g_WindowControl,
        __Layout01g_FieldUnlockItemLabel,
        __Layout02g_ButtonControl,
        __Layout03g_SeparateLineControl,
        __Layout04g_SeparateLineControl,
        __Layout05g_ButtonControl,
        __Layout06g_ButtonControl,
    }
}
