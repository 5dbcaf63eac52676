/*
 * Runs a card-draw menu as one state machine stepped once per frame in OnUpdateProduct. It loads a
 * menu model, a backdrop, a button atlas and three cut scenes, builds its child layouts, and lets
 * the user pick a draw from up to six buttons filled from data records. It then confirms the cost
 * in message boxes, sends the draw request, plays a cut scene, and reveals each card with detail,
 * bonus-count and prize pop-ups before going back to selection. Click handlers only record the
 * chosen keys and switch m_Status. After the state switch the same method moves the menu camera
 * toward the pose _setMenuMode picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Ixrelin.Field;
using Db = Ixrelin.Db;
using App = Ixrelin.App;

/// <summary>
/// 召喚メニュー
/// </summary>
public class GuiScratchMenu : GuiProduct {
    public static bool s_DebugCardClassChange = false;

    public static bool s_DebugMovieSkip = false;
    public static bool s_DebugCardDetailOpen = false;

    /// <summary> 召喚演出リソース名 1枚引き仕様 </summary>
    public const string c_NormalResultCut = "ev_0000_330";
    /// <summary> 召喚演出リソース名 レア確定仕様 </summary>
    public const string c_RareResultCut = "ev_0000_340";
    /// <summary> 召喚演出リソース名 Lv5確定仕様 </summary>
    public const string c_RareLv5Cut = "ev_0000_350";
    /// <summary> 召喚演出リソース名 Lv6確定仕様 </summary>
    public const string c_RareLv6Cut = "ev_0000_360";
    /// <summary> 召喚演出リソース名 日替わりLv5確定 </summary>
    public const string c_RareLv5NewCut = "ev_0000_345";

    /// <summary>
    /// Public id handed to m_ButtonAtlas.LoadResource when the menu starts; the banner sprites on
    /// the draw buttons and in the detail view come from the atlas it loads.
    /// </summary>
    public const int c_ScratchBillBoard = 2000;

    /// <summary> カメラ名 </summary>
    private const string c_CameraName = "ScratchMenuCamera";
    /// <summary> 背景スペック名 </summary>
    private const string c_BgSpec = "fa9011";

    /// <summary> メニュー用モデル</summary>
    private const string c_ObjSpec = "fa9021";
    /// <summary> メニュー用モデル接頭辞 </summary>
    private const string c_objPreFix = "menu_";
    /// <summary> タッチ表示までの時間 </summary>
    private const float m_TouchScreenTimeEnd = 0.8f;

    /// <summary>
    /// Steps of the menu's state machine; OnUpdateProduct acts on the current value once per frame.
    /// Init through WaitSelect load and show the menu, WaitHide and WaitUnLoadResource take it
    /// down, and the Scratch_ values cover one draw from the cost question to the last prize
    /// pop-up. Most cases set the next value and break, so each step runs for at least one frame,
    /// and waiting steps simply leave the value unchanged.
    /// </summary>
    private enum Status {
        Init,
        WaitShow,
        SetBgActive,
        WaitSelect,
        WaitDetailLoad,
        WaitSelect_Detail,
        WaitResult,
        WaitHide,
        WaitLoadResource,
        WaitUnLoadResource,
        /// <summary>
        /// Entry point of every draw. Several later steps come back here so the cost question is
        /// rebuilt with fresh counts, for example after a friend ticket warning is accepted or
        /// stones are bought.
        /// </summary>
        Scratch_Ask,
        Scratch_WaitAnswer,
        Scratch_WaitWarningConfirm,
        Scratch_WaitOtherWarning,
        Scratch_WaitBenifitItemConfirm,
        Scratch_WaitFairyStoneBuy,
        Scratch_DoIt,
        Scratch_Wait,
        Scratch_CutBegin,
        Scratch_CutCameraWait,
        Scratch_CutWait,
        Scratch_CutFadeOut,
        Scratch_WaitCardOpen,
        Scratch_CardOpen,
        Scratch_CardDetailWaitLoad,
        Scratch_CardDetailBegin,
        Scratch_CardDetail,
        Scratch_CardDetailWaitNew,
        Scratch_CardClassChange,
        Scratch_WaitClassChange,
        Scratch_JobClassChange,
        Scratch_WaitJobClassChange,
        Scratch_CountSeedInit,
        Scratch_CountSeedShowWait,
        Scratch_CountSeedWait,
        Scratch_CardDetailWaitEnd,
        Scratch_CardDetailWaitUserControl,
        Scratch_CardDetailEnd,
        Scratch_OverCard,
        Scratch_FairyTicket,
        Scratch_MailItemCheck,
        Scratch_MailItemWait,
        End,
    };
    /// <summary>
    /// Current step; written by OnUpdateProduct, by the click handlers, by OnBackButtonClick and by
    /// OnHide, which moves it to WaitHide from any step.
    /// </summary>
    private Status m_Status = Status.Init;
    /// <summary>
    /// Step to resume when a draw is declined or fails. __OnClickScratchButton sets WaitSelect and
    /// __OnClickDetailButton sets WaitSelect_Detail; __OnClickDetailScratchButton leaves it alone,
    /// so a draw started from the detail view returns to that view.
    /// </summary>
    private Status m_StatusMemo = Status.Init;

    private GameObject m_TitleObj = null;

    private GuiProduct m_MainProduct = null;
    private GuiCardThumbnailList m_ThumbnailList = null;

    /// <summary>
    /// Maps a button slot name such as "Button_02" to the record key read from the term string for
    /// that slot. updateButtonMenu clears and refills it, and the click handlers look up the
    /// pressed slot in it; a slot that was hidden has no entry.
    /// </summary>
    private Dictionary<string, string> m_GachaSetDic = new Dictionary<string, string>();
    /// <summary>
    /// Maps the same slot names to their term category, for example "Button_02" to "GachaSet_six".
    /// The chosen value becomes the first part of the id passed to SetConnectGachaId in
    /// Scratch_DoIt.
    /// </summary>
    private Dictionary<string, string> m_GachaEntryDic = new Dictionary<string, string>();
    /// <summary>
    /// Number of cards in the current draw, read from the record in Scratch_Ask. It selects the
    /// slot layout in Scratch_CutWait, bounds the reveal loop in Scratch_CardOpen and is added to
    /// the owned card count for the capacity check.
    /// </summary>
    private int m_ScratchCount = 0;
    /// <summary>
    /// Stones still needed after counting owned draw tickets; passed to CreateFairyStoneCheckFlow
    /// and shown in the cost text. When tickets cover the price the subtraction can drop below
    /// zero, for example 50 - 3 × 25 = -25.
    /// </summary>
    private int m_NeedStoneCount = 0;
    /// <summary>
    /// Shared card detail window from GuiManager, taken in Scratch_CardDetailWaitLoad for the card
    /// being revealed. Scratch_CardDetailEnd puts back the flags it changed; a failed
    /// ShowCardDetail sets it back to null.
    /// </summary>
    private GuiCardDetailInfoMenu m_CardDetail;
    /// <summary>
    /// Created once in the Init step so the same delegate instance can be added to and later
    /// removed from the detail window's click mask.
    /// </summary>
    private EventDelegate m_OnClickCardDetail;

    /// <summary> 背景用起動タスクID。</summary>
    private uint m_TaskId2 = 0;

    /// <summary>
    /// Character component of the menu model, found in WaitShow; the three cut effects bind to its
    /// GameObject.
    /// </summary>
    private Character m_ScratcherChara = null;

    /// <summary>
    /// Cinema actor of the menu model, taken as entry 2 of its AppActor's actors. The camera init
    /// steps play idle motions on it, and each use is null-checked.
    /// </summary>
    private Ixrelin.Cinema.MenuActor m_ScratcherActor = null;

    /// <summary>
    /// Child layouts built in WaitLoadResource. _setMenuMode shows and hides the title, button and
    /// detail layouts; the result, bonus and prize layouts are shown only during a draw.
    /// </summary>
    private GuiProduct m_TitleMenu = null;
    private GuiProduct m_ButtonMenu = null;
    private GuiProduct m_DetailMenu = null;
    private GuiProduct m_ResultMenu = null;
    private GuiProduct m_BonusMenu = null;
    /// <summary>
    /// One pop-up reused for a fairy ticket gain and then for each mail prize; its icon and labels
    /// are rewritten every time it opens.
    /// </summary>
    private GuiProduct m_FairyTicketMenu = null;

    /// <summary>
    /// "Touch the screen" prompt shown while waiting for a tap before the cut scene and before the
    /// cards open; its label text is switched between those two uses.
    /// </summary>
    private GuiProduct m_TouchScreen = null;
    private UILabel m_TouchScreenLabel = null;
    /// <summary>
    /// Seconds the prompt has been hidden; once it reaches 0.8 (m_TouchScreenTimeEnd) the prompt is
    /// shown and the timer goes back to 0.
    /// </summary>
    private float m_TouchScreenTimer = 0.0f;

    /// <summary>
    /// Billboard atlas for button banners. It must be loaded and instanced before WaitLoadResource
    /// builds the layouts, and it is unloaded in WaitHide.
    /// </summary>
    private GuiAtlasData m_ButtonAtlas = null;

    /// <summary>
    /// Record key and term category of the draw the user picked; set by the click handlers and read
    /// by Scratch_Ask, Scratch_WaitAnswer and Scratch_DoIt.
    /// </summary>
    private string m_SelectedGachaSet = string.Empty;
    private string m_SelectedGachaEntry = string.Empty;

    /// <summary>
    /// Whether Scratch_Ask may still show the "not enough friend tickets" warning. Each button
    /// click resets it to true, and accepting the warning sets it to false so the repeated
    /// Scratch_Ask goes straight to the stone cost.
    /// </summary>
    private bool m_CheckFriendTicketWarning = true;
    /// <summary>
    /// Set in Scratch_Ask when the friend tickets owned cover the cost; the confirmed draw then
    /// skips the stone purchase check.
    /// </summary>
    private bool m_UseFriendTicket = false;
    /// <summary>
    /// Set once the user confirms a stone-paid draw on a friend-ticket record. Only the Init step
    /// resets it, so the warning stays off for the rest of the menu's life.
    /// </summary>
    private bool m_FriendTickeWarningConfirmed = false;
    /// <summary>
    /// Set when the required-item confirmation was accepted, so the repeated Scratch_Ask skips it;
    /// each button click clears it.
    /// </summary>
    private bool m_BenefitItemChecked = false;

    /// <summary>
    /// Parallel arrays indexed by result slot, nine entries each: the card thumbnail, the card back
    /// sprite shown until the card opens, and the "new" label.
    /// </summary>
    private GuiCardThumbnailList.Item[] m_CardItemList = null;
    private UISprite[] m_CardBackList = null;
    private UILabel[] m_CardNewList = null;

    /// <summary>
    /// Result slots in use for this draw, in card order: entry i is the slot that shows result card
    /// i.
    /// </summary>
    private int[] m_ActiveCardIndexList = null;

    /// <summary>
    /// Seconds between card openings in Scratch_CardOpen, and the delay before the detail view in
    /// Scratch_CardDetailWaitLoad.
    /// </summary>
    private float m_CardOpenTimeEnd = 0.7f;
    /// <summary>
    /// Accumulates delta time toward m_CardOpenTimeEnd. It reaches the limit during
    /// Scratch_CardDetailWaitLoad and is not reset, so after the detail closes the next card opens
    /// on the first frame the fade allows.
    /// </summary>
    private float m_CardOpenTimer = 0.0f;

    /// <summary>
    /// Index of the next result card to open; after ++ it points past the card just opened, so the
    /// detail steps read slot m_ActiveCardIndexList[m_ScratchIndex - 1].
    /// </summary>
    private int m_ScratchIndex = 0;
    /// <summary>
    /// Item info of the card opened last that needs the detail view; the detail window, the
    /// class-change check and the rarity text read it.
    /// </summary>
    private GuiCardThumbnailList.ItemInfo m_NewCardItemInfo;

    /// <summary>
    /// True when the card being shown is first obtained: a job card with count 1, or an ability
    /// card not yet received before the draw. It triggers the "new" cut-in and sets new_flag on the
    /// card.
    /// </summary>
    private bool m_NewCard = false;
    private float m_NewCardLabelTimerEnd = 3.0f;
    /// <summary>
    /// Measures the pause after the detail fade ends; Scratch_CardDetail acts once it passes 0.5 s,
    /// and the cut-in steps reset it.
    /// </summary>
    private float m_NewCardLabelTimer = 0.0f;
    /// <summary>
    /// When true, WaitResult closes the results without a tap and without the cancel sound. It is
    /// set for a one-card draw that opened the detail view and after any mail prize is dismissed.
    /// </summary>
    private bool m_CardOpenAutoReturn = false;
    
    /// <summary>
    /// True if any card in the draw counts as rare in Scratch_Wait; only then can the alternative
    /// scratch motion be chosen.
    /// </summary>
    private bool m_rareResult = false;

    private uint m_cutLoadTaskId = 0;
    /// <summary>
    /// Cut scenes preloaded while the menu is open, indexed by rarity tier: 0 normal, 1 rare, 2
    /// highest. Scratch_Wait picks an entry by index, and Scratch_CutBegin waits until every entry
    /// is loaded.
    /// </summary>
    public string[] m_RarityCutNames;
    /// <summary>
    /// Cut scene chosen for the current draw; also the base name of its effect resource and the
    /// cinema created in Scratch_CutCameraWait.
    /// </summary>
    private string m_rarityCutName = string.Empty;

    /// <summary>
    /// Which mail prize record Scratch_MailItemCheck reads next; starts at 0 for each draw and
    /// stops below 2.
    /// </summary>
    private int m_MailItemIndex = 0;
    
    /// <summary>
    /// Makes the changed-amount scan in Scratch_CardOpen run only for the first job card of a draw;
    /// reset when a draw succeeds.
    /// </summary>
    private bool m_RewardStoneCountedUp = false;

    /// <summary>
    /// Effect played on the card slot as it opens; looping is switched off when the detail view
    /// starts.
    /// </summary>
    private Ixrelin.Effect.Api.EffectHandle m_cardOpenEffect = null;
    /// <summary>
    /// Effects of the cut scene, created one per frame in Scratch_CutBegin and destroyed when the
    /// cinema ends; the CutEffect properties expose them.
    /// </summary>
    private Ixrelin.Effect.Api.EffectHandle m_cutEffectMain = null;
    private Ixrelin.Effect.Api.EffectHandle m_cutEffectLeaf = null;
    private Ixrelin.Effect.Api.EffectHandle m_cutEffectFil = null;

    /// <summary>
    /// Per-row data for the bonus count-up, each array sized 3 in Scratch_CountSeedInit for
    /// Bonus_01 to Bonus_03: start and end amounts, whether the row shows gil, its two labels, and
    /// its elapsed time and duration.
    /// </summary>
    private int[] m_startStones = null;
    private int[] m_endStones = null;
    private bool[] m_isGil = null;
    private UILabel[] m_currentStoneLabels = null;
    private UILabel[] m_rewardStoneLables = null;
    private float[] m_currentTimer = null;
    private float[] m_endTime = null;
    /// <summary>
    /// Indices into the eight-entry amount arrays (six stones, crystal, gil) whose value changed in
    /// this draw. Scratch_CardOpen fills it, Scratch_CountSeedInit shows the first three, and
    /// Scratch_CardDetailEnd clears it.
    /// </summary>
    List<int> m_showStoneIndexList = new List<int>();
    /// <summary>
    /// Sound id of the looping count-up sound, so Scratch_CountSeedWait can stop it; 0 when nothing
    /// plays.
    /// </summary>
    private int m_countUpSeId = 0;

    /// <summary>
    /// Loop motion played when the camera enters Idle_OnScratch; Scratch_Wait sets it to
    /// "z_exidle2" or, for a lucky rare draw, "z_exidle3".
    /// </summary>
    string m_scratchMotionName = "z_exidle2";

    /// <summary>
    /// Screen layout and camera pose: selection, waiting for the tap before the cut scene, and
    /// during or after the cut scene.
    /// </summary>
    private enum MenuMode {
        Mode_Common,
        Mode_OnScratch,
        Mode_OnEvent,
    }
    private MenuMode m_menuMode = MenuMode.Mode_Common;

    /// <summary>
    /// Camera sub-state checked after the step switch each frame. An _Init value sets a fixed pose
    /// and a motion once, then moves on to its idle value; Idle_Common also turns the camera every
    /// frame.
    /// </summary>
    private enum CameraStatus {
        None,
        Idle_Common_Init,
        Idle_Common,
        Idle_OnScratch_Init,
        Idle_OnScratch,
        Idle_OnEvent_Init,
        Idle_OnEvent,
    }
    private CameraStatus m_CameraStatus = CameraStatus.None;

    /// <summary>
    /// Camera made in WaitShow and removed in WaitHide; while it is null the whole camera update is
    /// skipped.
    /// </summary>
    private Ixrelin.App.CameraObject m_menuCamera = null;
    /// <summary>
    /// Pivot of the turning selection camera; eye and aim both circle it.
    /// </summary>
    private Vector3 m_camCenter;
    /// <summary>
    /// Target pose the camera settles into. The init steps set it and Idle_Common keeps turning it;
    /// blends move from the m_interp pose toward it.
    /// </summary>
    private Vector3 m_currentAim;
    private Vector3 m_currentEye;
    private float m_currentFov;
    private float m_currentRoll;

    /// <summary>
    /// Blend from the m_interp pose to the current pose: m_interpSec counts up to m_interpEndSec,
    /// and m_interp clears once the ratio reaches 1.
    /// </summary>
    private bool m_interp = false;
    private float m_interpSec = 0;
    private float m_interpEndSec = 0;

    /// <summary>
    /// Pose the blend starts from; _setCameraInterp fills it from the current pose, or from the
    /// mid-blend pose if a blend is already running.
    /// </summary>
    private Vector3 m_interpAim;
    private Vector3 m_interpEye;
    private float m_interpFov;
    private float m_interpRoll;

    public GuiScratchMenu() : base() {
    }

    /// <summary>
    /// The order of the three cut names matters: Scratch_Wait takes entry 0 for a plain draw, 1 for
    /// a rare one and 2 for the highest tier. c_RareLv6Cut and c_RareLv5NewCut are not in this
    /// list, so the c_RareLv5NewCut branches in Scratch_CutBegin take effect only if the public
    /// m_RarityCutNames is given that name.
    /// </summary>
    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg arg) {
        base.Init(arg);

        m_bIsCanFocus = true;
        m_RarityCutNames = new string[] { c_NormalResultCut, c_RareResultCut, c_RareLv5Cut };
    }

    protected override void OnStartProduct() {
        base.OnStartProduct();
    }

    /// <summary>
    /// After the base class cleans up, tells GuiManager that the previous menu has finished.
    /// </summary>
    protected override void OnDestroyProduct() {
        base.OnDestroyProduct();
        Ixrelin.Gui.GuiManager.Instance.SetPrevMenuFinish();
    }

    /// <summary>
    /// True, meaning clicks are ignored, in every step except WaitSelect and WaitSelect_Detail; the
    /// three click handlers return at once when it is true.
    /// </summary>
    private bool _IsUserDisable() {
        switch (m_Status) {
            case Status.WaitSelect:
            case Status.WaitSelect_Detail:
                return false;
            default:
                break;
        }

        return true;
    }

    /// <summary>
    /// Tab buttons are allowed only in WaitSelect; bEnableCollision is left unchanged.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision) {
        switch (m_Status) {
            case Status.WaitSelect:
                return true;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// In the detail view, Back returns to the button list: the buttons are refreshed first so
    /// counts are current, the detail is hidden, the list is shown and the back button is hidden
    /// again. In every other step the base class handles it.
    /// </summary>
    public override bool OnBackButtonClick() {
        switch (m_Status) {
            case Status.WaitSelect_Detail:
                updateButtonMenu();
                if (m_DetailMenu.gameObject.activeInHierarchy) {
                    m_DetailMenu.ShowHideLayoutControl(false, false);
                }
                if (!m_ButtonMenu.gameObject.activeInHierarchy) {
                    m_ButtonMenu.ShowHideLayoutControl(true, false);
                }
                GuiManager.Instance.MainMenuShowHideBackButton(false);
                m_Status = Status.WaitSelect;
                return true;
            default:
                return base.OnBackButtonClick();
        }
    }

    /// <summary>
    /// Hiding the menu jumps from any step straight to teardown, so a draw in progress is not
    /// completed here.
    /// </summary>
    protected override void OnHide() {
        base.OnHide();
        m_Status = Status.WaitHide;
    }

    /// <summary>
    /// Requests the four resources a cut scene needs: the scene, its actor pack with the "_a00"
    /// suffix, its effect pack under the key name + "Vfx", and its sound pack. isCutScenePreloaded
    /// and unloadCutScene rely on these exact keys, so all three must change together.
    /// </summary>
    private void preloadCutScene(string cutName) {
        Ixrelin.Loader.Api.LoadSystemResource(0,
                                             cutName,
                                             "CutScene/" + cutName + "/" + cutName);

        // For "ev_0000_330" the pack key is "ev_0000_330_a00", loaded from
        // "CutScene/ev_0000_330/Pack/ev_0000_330_a00__packm".
        string actorPackName = cutName + "_a00";
        Ixrelin.Loader.Api.LoadSystemResource(0,
                                             actorPackName,
                                             "CutScene/" + cutName + "" +
                                             "/Pack/" + actorPackName + "__packm");

        Ixrelin.Effect.Api.LoadResource(cutName + "Vfx", "VFX_Event/" + cutName + "_vfx__pack", false);

        Ixrelin.Sound.Api.LoadResourcePack(Ixrelin.Sound.Api.GetSoundResourceName(cutName), "Sound/CutScene/" + cutName);
    }

    /// <summary>
    /// Returns true only when all four resources from preloadCutScene can be found; the first
    /// missing one makes it return false. Scratch_CutBegin polls this each frame.
    /// </summary>
    private bool isCutScenePreloaded(string cutName) {
        if (Ixrelin.Loader.Api.GetSystemResource(cutName) == null) {
            return false;
        }

        string actorPackName = cutName + "_a00";
        if (Ixrelin.Loader.Api.GetSystemResource(actorPackName) == null) {
            return false;
        }

        if (Ixrelin.Loader.Api.GetEffectResource(cutName + "Vfx") == null) {
            return false;
        }

        if (Ixrelin.Loader.Api.GetSoundResource(Ixrelin.Sound.Api.GetSoundResourceName(cutName)) == null) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Releases the four resources loaded by preloadCutScene, using the same keys.
    /// </summary>
    private void unloadCutScene(string cutName) {
        Ixrelin.Loader.Api.UnloadSystemResource(0, cutName, null);
        string actorPackName = cutName + "_a00";
        Ixrelin.Loader.Api.UnloadSystemResource(0, actorPackName, null);
        Ixrelin.Effect.Api.UnLoadResource(cutName + "Vfx");
        Ixrelin.Sound.Api.UnLoadResource(Ixrelin.Sound.Api.GetSoundResourceName(cutName));
    } // unloadCutScene()

    /// <summary>
    /// Rounded linear blend of two integers: start 100, end 250, ratio 0.5 gives 100 + (int)(75 +
    /// 0.5) = 175. The cast drops the fraction, so the +0.5 rounds halves up when end is at least
    /// start.
    /// </summary>
    private int lerp(int start, int end, float ratio) {
        return start + (int)((end - start) * ratio + 0.5f);
    }

    /// <summary>
    /// Refreshes each bonus row from its timer: the ratio is elapsed over duration, capped at 1,
    /// and the row shows the blended total and the gain so far. With start 1000, end 1300 and 0.25
    /// of 0.5 s elapsed, the row shows 1150 and 150. Gil rows go through GetGilStr, other rows are
    /// plain numbers.
    /// </summary>
    private void updateStoneInfo() {
        for (int i = 0; i < m_startStones.Length; ++i) {
            float ratio = m_currentTimer[i] / m_endTime[i];
            if (ratio > 1.0f) {
                ratio = 1.0f;
            }

            int value = lerp(m_startStones[i], m_endStones[i], ratio);
            string str = (m_isGil[i] == true) ? Ixrelin.Gui.Util.GetGilStr(value) : value.ToString();
            Ixrelin.Gui.Util.SetText(m_currentStoneLabels[i], Ixrelin.Gui.Util.GetGuiText(str));
            // The gain is measured from the pre-draw amount, so it reaches end - start on the
            // final frame.
            int difference = value - m_startStones[i];
            string differenceStr = (m_isGil[i] == true) ? Ixrelin.Gui.Util.GetGilStr(difference) : difference.ToString();
            Ixrelin.Gui.Util.SetText(m_rewardStoneLables[i], Ixrelin.Gui.Util.GetGuiText(differenceStr));
        }
    }

    /// <summary>
    /// Fills the detail layout from the selected record: title, text, draw button and its label,
    /// banner, price, and the friend ticket line. Button2 is hidden because this view's only button
    /// is the draw button. Does nothing when the record is not found.
    /// </summary>
    private void updateDetailMenu() {
        Ixrelin.DataSheet.RecordSheetOne2.SheetRecord _rec;
        _rec = Ixrelin.DataSheet.RecordSheetOne2.Find(m_SelectedGachaSet);

        if (_rec != null) {
            GameObject po = m_DetailMenu.GetLayoutControl("Button_01");
            if (po) {
                UILabel titleLabel = Util.GetComponent<UILabel>(po, "Label_Title");
                Util.SetText(titleLabel, Util.GetGuiText(_rec.GetName()));

                UILabel textLabel = Util.GetComponent<UILabel>(po, "Label_Text");
                Util.SetText(textLabel, Util.GetGuiText(_rec.GetDesc()));

                UIButton bu = Util.GetComponent<UIButton>(po, "Button");
                // The draw button is set up only when it has no UIButtonMessage yet; later
                // refreshes just relabel it.
                if (bu.gameObject.GetComponent<UIButtonMessage>() == null) {
                    GameObject bu2 = Util.SetUpButton(bu.gameObject, base.gameObject, "__OnClickScratchButton", _rec.GetButton01(), "Button");
                }
                // smart phone特別仕様
                if (_rec.GetSpecialSymbol() > 0 && Ixrelin.Db.Api.IsBuySpecifiedGacha()) {
                    // When the record has a special symbol and IsBuySpecifiedGacha is true, the
                    // button shows the record's special label instead of its usual text;
                    // Scratch_Ask then shows a notice instead of drawing.
                    UILabel buttonLabel = Util.GetComponent<UILabel>(bu.gameObject, "Label");
                    Util.SetText(buttonLabel, Util.GetGuiText(_rec.GetSpecialSymbolLabel()));
                } else {
                    UILabel buttonLabel = Util.GetComponent<UILabel>(bu.gameObject, "Label");
                    Util.SetText(buttonLabel, Util.GetGuiText(_rec.GetButton01()));
                }

                UIButton bu3 = Util.GetComponent<UIButton>(po, "Button2");
                bu3.gameObject.SetActive(false);

                UISprite banner = Util.GetComponent<UISprite>(po, "Banner");
                if (banner) {
                    Util.SetSprite(banner, _rec.GetBannerIcon(), m_ButtonAtlas.GetAtlas());
                }

                UILabel maseki_label = Util.GetComponent<UILabel>(po, "Maseki_Num");
                UISprite maseki_sprite = Util.GetComponent<UISprite>(po, "Maseki_icon");
                string masekiStr = Util.GetGilStr(_rec.GetMaseki());
                // "$scratch_012" is used as a format string with the price text inserted into it;
                // the ticket count further down uses the same format.
                Util.SetText(maseki_label, Util.GetGuiText(string.Format(Util.GetGuiText("$scratch_012").GetText(), masekiStr)));
                UILabel ticket_label = Util.GetComponent<UILabel>(po, "Ticket_Num");
                UISprite ticket_sprite = Util.GetComponent<UISprite>(po, "Ticket_icon");
                // Records with a friend ticket cost: the tweens with tweenGroup 102 on the price
                // icon and number are made to run from 1 to 0, and the ticket icon and count are
                // shown. Otherwise the ShowLoop tweens are held at 1 so the price stays visible,
                // and the ticket parts are hidden.
                if (_rec.GetFriendTicket() != 0) {
                    {
                        TweenAlpha[] childrenArray = maseki_sprite.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                        for (int i = 0; i < childrenArray.Length; ++i) {
                            if (childrenArray[i].tweenGroup == 102) {
                                childrenArray[i].from = 1.0f;
                                childrenArray[i].to = 0.0f;
                            }
                        }
                    }
                    {
                        TweenAlpha[] childrenArray = maseki_label.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                        for (int i = 0; i < childrenArray.Length; ++i) {
                            if (childrenArray[i].tweenGroup == 102) {
                                childrenArray[i].from = 1.0f;
                                childrenArray[i].to = 0.0f;
                            }
                        }
                    }
                    Util.SetActive(ticket_sprite.gameObject, true);
                    Util.SetActive(ticket_label.gameObject, true);
                    string ticketStr = Db.Api.GetGachaSaboTicketCount().ToString();
                    Util.SetText(ticket_label, Util.GetGuiText(string.Format(Util.GetGuiText("$scratch_012").GetText(), ticketStr)));
                    Util.SetSprite(ticket_sprite, "icon_item_friend2", (UIAtlas)null);
                } else {
                    {
                        TweenAlpha[] childrenArray = maseki_sprite.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                        for (int i = 0; i < childrenArray.Length; ++i) {
                            if (childrenArray[i].m_GuiAction == Ixrelin.Gui.Constants.Action.ShowLoop) {
                                childrenArray[i].from = 1.0f;
                                childrenArray[i].to = 1.0f;
                            }
                        }
                    }
                    {
                        TweenAlpha[] childrenArray = maseki_label.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                        for (int i = 0; i < childrenArray.Length; ++i) {
                            if (childrenArray[i].m_GuiAction == Ixrelin.Gui.Constants.Action.ShowLoop) {
                                childrenArray[i].from = 1.0f;
                                childrenArray[i].to = 1.0f;
                            }
                        }
                    }
                    Util.SetActive(ticket_sprite.gameObject, false);
                    Util.SetActive(ticket_label.gameObject, false);
                }
            }

            // The unique-effect panel, if present, gets the record's unique description.
            GameObject cj = m_DetailMenu.GetLayoutControl("UniqueName"); // ユニーク演出
            if (cj) {
                UILabel descLabel = Util.GetComponent<UILabel>(cj, "Label_Description");
                Util.SetText(descLabel, Util.GetGuiText(_rec.GetDescUnique()));
            }
        }
    }

    /// <summary>
    /// Rebuilds the six draw buttons and both slot maps. Slot i reads term string i to get a record
    /// key; a slot is hidden when no record is found, in testing mode for slots 3 to 5, or when its
    /// required item is missing and secret. It is called on entering selection, after Back, after
    /// each draw and after a failed request, so its results always reflect current counts.
    /// </summary>
    private void updateButtonMenu() {
        m_GachaSetDic.Clear();
        m_GachaEntryDic.Clear();

        // The two arrays pair by index: "Button_sp01" reads the "GachaSet_term1" term, and so on.
        string[] gachaChildName = { "Button_01", "Button_02", "Button_03", "Button_sp01", "Button_sp02", "Button_sp03" };
        string[] gachaEntryCategory = { "GachaSet_normal", "GachaSet_six", "GachaSet_sabo", "GachaSet_term1", "GachaSet_term2", "GachaSet_term3" };
        for (int i = 0; i < gachaChildName.Length; ++i) {
            GameObject child = m_ButtonMenu.GetLayoutControl(gachaChildName[i]);
            if (child) {
                string gachaEntry = Ixrelin.App.Api.GetTermString(gachaEntryCategory[i]);
                Ixrelin.DataSheet.RecordSheetOne2.SheetRecord _rec;
                _rec = Ixrelin.DataSheet.RecordSheetOne2.Find(gachaEntry);
                // デバッグ用 restMode
                if (Ixrelin.Db.Api.IsTestingMode() && i >= 3) {
                    // In testing mode the last three slots are treated as having no record and are
                    // hidden further down.
                    _rec = null;
                }

                if (_rec != null) {
                    // スペック指定のガチャ用
                    string spec = _rec.GetRequireItem();
                    // A required item that is both unavailable and secret hides the slot and skips
                    // the map entries, so the button cannot be clicked. An unavailable item that
                    // is not secret keeps the button, and Scratch_Ask then shows the "not
                    // available" message.
                    if (!string.IsNullOrEmpty(spec)) {
                        bool isEnable = Db.Api.isEnableGachaByNeedItem(spec);
                        bool isSecret = Db.Api.isSecretGachaByNeedItem(spec);
                        if (isEnable == false && isSecret == true) {
                            child.SetActive(false);
                            continue;
                        }
                    }
                    
                    // Only visible slots get map entries, so a click on a slot hidden here finds
                    // no key.
                    m_GachaSetDic[gachaChildName[i]] = gachaEntry;
                    m_GachaEntryDic[gachaChildName[i]] = gachaEntryCategory[i];

                    UILabel titleLabel = Util.GetComponent<UILabel>(child, "Label_Title");
                    Util.SetText(titleLabel, Util.GetGuiText(_rec.GetName()));

                    UILabel textLabel = Util.GetComponent<UILabel>(child, "Label_Text");
                    Util.SetText(textLabel, Util.GetGuiText(_rec.GetDesc()));

                    UIButton bu = Util.GetComponent<UIButton>(child, "Button");
                    // The same set-up-once rule as the detail view; the button calls
                    // __OnClickScratchButton on this menu.
                    if (bu.gameObject.GetComponent<UIButtonMessage>() == null) {
                        GameObject bu2 = Util.SetUpButton(bu.gameObject, base.gameObject, "__OnClickScratchButton", _rec.GetButton01(), "Button");
                    }
                    if (_rec.GetSpecialSymbol() > 0 && Ixrelin.Db.Api.IsBuySpecifiedGacha()) {
                        UILabel buttonLabel = Util.GetComponent<UILabel>(bu.gameObject, "Label");
                        Util.SetText(buttonLabel, Util.GetGuiText(_rec.GetSpecialSymbolLabel()));
                    } else {
                        UILabel buttonLabel = Util.GetComponent<UILabel>(bu.gameObject, "Label");
                        Util.SetText(buttonLabel, Util.GetGuiText(_rec.GetButton01()));
                    }

                    UIButton bu3 = Util.GetComponent<UIButton>(child, "Button2");
                    // Button2 opens the detail view through __OnClickDetailButton. Its label is
                    // set only when it is first set up; later refreshes just rewrite the same
                    // "$scratch_011" text.
                    if (bu3.gameObject.GetComponent<UIButtonMessage>() == null) {
                        GameObject bu4 = Util.SetUpButton(bu3.gameObject, base.gameObject, "__OnClickDetailButton", "$scratch_011", "Button2");
                        Util.SetUpButtonSE(bu4, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
                    } else {
                        // ラベルは詳細表示用に常に同じもの
                        UILabel buttonLabel = Util.GetComponent<UILabel>(bu3.gameObject, "Label");
                        Util.SetText(buttonLabel, Util.GetGuiText("$scratch_011"));
                    }
                    // 呼び出し状態に関係なく、詰め
                    Ixrelin.Gui.Util.SetButtonEnable(new UIButton[] { bu3 });

                    UISprite banner = Util.GetComponent<UISprite>(child, "Banner");
                    if (banner) {
                        Util.SetSprite(banner, _rec.GetBannerIcon(), m_ButtonAtlas.GetAtlas());
                    }

                    UILabel maseki_label = Util.GetComponent<UILabel>(child, "Maseki_Num");
                    UISprite maseki_sprite = Util.GetComponent<UISprite>(child, "Maseki_icon");
                    string masekiStr = Util.GetGilStr(_rec.GetMaseki());
                    Util.SetText(maseki_label, Util.GetGuiText(string.Format(Util.GetGuiText("$scratch_012").GetText(), masekiStr)));
                    UILabel ticket_label = Util.GetComponent<UILabel>(child, "Ticket_Num");
                    UISprite ticket_sprite = Util.GetComponent<UISprite>(child, "Ticket_icon");
                    // The same price and ticket tween switch as in updateDetailMenu, applied to
                    // each slot.
                    if (_rec.GetFriendTicket() != 0) {
                        {
                            TweenAlpha[] childrenArray = maseki_sprite.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                            for (int j = 0; j < childrenArray.Length; ++j) {
                                if (childrenArray[j].tweenGroup == 102) {
                                    childrenArray[j].from = 1.0f;
                                    childrenArray[j].to = 0.0f;
                                }
                            }
                        }
                        {
                            TweenAlpha[] childrenArray = maseki_label.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                            for (int j = 0; j < childrenArray.Length; ++j) {
                                if (childrenArray[j].tweenGroup == 102) {
                                    childrenArray[j].from = 1.0f;
                                    childrenArray[j].to = 0.0f;
                                }
                            }
                        }
                        Util.SetActive(ticket_sprite.gameObject, true);
                        Util.SetActive(ticket_label.gameObject, true);
                        string ticketStr = Db.Api.GetGachaSaboTicketCount().ToString();
                        Util.SetText(ticket_label, Util.GetGuiText(string.Format(Util.GetGuiText("$scratch_012").GetText(), ticketStr)));
                        Util.SetSprite(ticket_sprite, "icon_item_friend2", (UIAtlas)null);
                    } else {
                        {
                            TweenAlpha[] childrenArray = maseki_sprite.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                            for (int j = 0; j < childrenArray.Length; ++j) {
                                if (childrenArray[j].m_GuiAction == Ixrelin.Gui.Constants.Action.ShowLoop) {
                                    childrenArray[j].from = 1.0f;
                                    childrenArray[j].to = 1.0f;
                                }
                            }
                        }
                        {
                            TweenAlpha[] childrenArray = maseki_label.gameObject.GetComponentsInChildren<TweenAlpha>(true);
                            for (int j = 0; j < childrenArray.Length; ++j) {
                                if (childrenArray[j].m_GuiAction == Ixrelin.Gui.Constants.Action.ShowLoop) {
                                    childrenArray[j].from = 1.0f;
                                    childrenArray[j].to = 1.0f;
                                }
                            }
                        }
                        Util.SetActive(ticket_sprite.gameObject, false);
                        Util.SetActive(ticket_label.gameObject, false);
                    }
                } else {
                    // No usable record: the whole slot is hidden. A later refresh can find a
                    // record, but nothing in this method shows the slot again.
                    child.SetActive(false);
                }
            }
        }
    } // updateButtonMenu()

    /// <summary>
    /// チケットの更新管理
    /// </summary>
    private void updateTickeNumDisplay() {
        // Refreshes the counts in the title bar. The arrays pair by index: "TicketItem2" gets the
        // friend ticket count and "TicketItem1" the draw ticket count.
        if (m_TitleMenu != null) {
            string[] ticketChildName = { "TicketItem2", "TicketItem1" };
            uint[] ticketCount = {
                Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_FRIEND),
                Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_GACHA),
            };
            for (int i = 0; i < ticketChildName.Length; ++i) {
                GameObject child = m_TitleMenu.GetLayoutControl(ticketChildName[i]);
                if (child != null) {
                    UILabel countLabel = Util.GetComponent<UILabel>(child, "Label_Num");
                    string valueStr = string.Format(Util.GetGuiText("$scratch_015").GetText(), ticketCount[i]);
                    Util.SetText(countLabel, Util.GetGuiText(valueStr));
                }
            }

            //特典クローバー
            string[] originChildName = { "CloverItem2", "CloverItem1" };
            // Bonus items: "CloverItem2" pairs with the gold count and "CloverItem1" with the
            // rainbow count.
            uint[] benefitCount = {
                Db.Api.getGiftBenefitCount(Db.Api.GIFT_BENEFIT.GIFT_BENEFIT_GOLD),
                Db.Api.getGiftBenefitCount(Db.Api.GIFT_BENEFIT.GIFT_BENEFIT_RAINBOW),
            };
            bool[] isSecretCheck = {
                Db.Api.isGiftBenefitSecret(Db.Api.GIFT_BENEFIT.GIFT_BENEFIT_GOLD),
                Db.Api.isGiftBenefitSecret(Db.Api.GIFT_BENEFIT.GIFT_BENEFIT_RAINBOW),
            };
            for (int i = 0; i < originChildName.Length; ++i) {
                GameObject child = m_TitleMenu.GetLayoutControl(originChildName[i]);
                if (child != null) {
                    UILabel countLabel = Util.GetComponent<UILabel>(child, "Label_Num");
                    string valueStr = string.Format(Util.GetGuiText("$scratch_031").GetText(), benefitCount[i]);
                    Util.SetText(countLabel, Util.GetGuiText(valueStr));


                    // A bonus item is hidden outside the benefit period, or when it is secret and
                    // none are owned; otherwise it is shown, so a secret item appears once one is
                    // owned.
                    if (Db.Api.isGiftBenefitPeriod() == false ||
                        (isSecretCheck[i] == true && benefitCount[i] == 0)) {
                        Util.SetActive(child, false);
                    } else {
                        Util.SetActive(child, true);
                    }
                }

            }           
        }
    }

    /// <summary>
    /// Runs one step of the state machine, then updates the camera. Returns inside a case end the
    /// frame early and also skip the camera update for that frame; breaks fall through to it.
    /// </summary>
    protected override void OnUpdateProduct() {
        base.OnUpdateProduct();

        switch (m_Status) {
            case Status.Init:
                // The first layout control of this menu is hidden at start.
                m_TitleObj = GetLayoutControl(0);
                m_TitleObj.SetActive(false);

                // The delegate is kept in a field so Scratch_CardDetailEnd can remove the exact
                // instance Scratch_CountSeedWait added.
                m_OnClickCardDetail = new EventDelegate(__OnClickCardDetail);

                m_GachaSetDic.Clear();
                m_GachaEntryDic.Clear();

                // モデル読み込み
                m_TaskId = Ixrelin.Loader.Api.LoadCharaSpec(c_ObjSpec);

                // フィールドキャラ削除
                Ixrelin.App.Api.SetActiveFieldActors(Ixrelin.App.Api.ActiveFieldActorsLayer.Application, false);
                // 背景表示
                Ixrelin.Field.Api.ChangeMapSet(Ixrelin.Field.BgManager.Slot.Menu, "mapset0010_00");

                // All three cut scenes are requested now so none has to load when a draw starts;
                // Scratch_CutBegin waits for all of them, not just the one it needs.
                for (int i = 0; i < m_RarityCutNames.Length; ++i) {
                    preloadCutScene(m_RarityCutNames[i]);
                }

                Ixrelin.Field.Api.SetEndAreaFreeTalk(true);

                m_ButtonAtlas = new GuiAtlasData("__ClipImage", GuiAtlasData.Kind.BillBoard); //召喚ボタン BillBoard 
                m_ButtonAtlas.LoadResource(c_ScratchBillBoard);

                // Confirmation flags start clear for each opening of the menu;
                // m_FriendTickeWarningConfirmed is reset only here.
                m_CheckFriendTicketWarning = true;
                m_BenefitItemChecked = false;
                m_FriendTickeWarningConfirmed = false;

                m_Status = Status.WaitLoadResource;
                break;
            case Status.WaitLoadResource:
                // Waits until the model load task is gone and the background manager is stable;
                // only then are the layouts built.
                if (Ixrelin.App.Api.IsExistTaskId(m_TaskId) || !Ixrelin.Field.Api.IsStableBgManager()) {
                    return;
                }

                m_TaskId = 0;

                // The atlas must be loaded and its instance created before the layouts use it for
                // banners; if CreateInstance fails, the step tries again next frame.
                if (m_ButtonAtlas != null) {
                    if (!m_ButtonAtlas.IsLoaded()) {
                        return;
                    }
                    if (!m_ButtonAtlas.CreateInstance()) {
                        return;
                    }
                }
                // タイトル
                {
                    // Title bar: title text, the two ticket items, the two bonus items and the
                    // label under "UniqueName"; the counts are filled by updateTickeNumDisplay.
                    GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetCardTitle,
                                                  "__TitleMenu", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
                    if (go) {
                        m_TitleMenu = go.GetComponent<GuiProduct>();
                        m_TitleMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
                        m_TitleMenu.HideLayoutAutoDeActive = true;
                        GameObject po = m_TitleMenu.GetLayoutControl(0);

                        Util.SetText(Util.GetComponent<UILabel>(po, "Label_Title", false),
                                     Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.Scratch)), true);

                        // チケット
                        {
                            string[] ticketChildName = { "TicketItem2", "TicketItem1" };
                            string[] titleTextKey = { "$scratch_013", "$scratch_014" };
                            string[] iconSpriteName = { "icon_item_friend2", "icon_item_summon2" };
                            for (int i = 0; i < ticketChildName.Length; ++i) {
                                GameObject child = m_TitleMenu.GetLayoutControl(ticketChildName[i]);
                                if (child != null) {
                                    UILabel titleLabel = Util.GetComponent<UILabel>(child, "Label_Item", false);
                                    Util.SetText(titleLabel, Util.GetGuiText(titleTextKey[i]));
                                    UISprite iconSprite = Util.GetComponent<UISprite>(child, "Sprite_Icon", false);
                                    Util.SetSprite(iconSprite, iconSpriteName[i], null);
                                }
                            }
                        }

                        //アイテム_特典クローバー
                        {
                            string[] originChildName = { "CloverItem2", "CloverItem1" };
                            string[] titleTextKey = { "$item_0036", "$item_0037" };
                            string[] iconSpriteName = { "icon_item_CloverGold2", "icon_item_CloverPlatinum2" };
                            for (int i = 0; i < originChildName.Length; ++i) {
                                GameObject child = m_TitleMenu.GetLayoutControl(originChildName[i]);
                                if (child != null) {
                                    UILabel titleLabel = Util.GetComponent<UILabel>(child, "Label_Item", true);
                                    Util.SetText(titleLabel, Util.GetGuiText(titleTextKey[i]));
                                    UISprite iconSprite = Util.GetComponent<UISprite>(child, "Sprite_Icon", true);
                                    Util.SetSprite(iconSprite, iconSpriteName[i], null);
                                }
                            }
                        }
                        updateTickeNumDisplay();

                        // テクスト
                        // 01
                        {
                            GameObject po2 = m_TitleMenu.GetLayoutControl("UniqueName");
                            if (po2) {
                                UILabel label = Util.GetComponent<UILabel>(po2, "Label_Num", true);
                                Util.SetText(label, Util.GetGuiText("$scratch_022"));
                            }
                        }
                    }
                }

                // メニュー：グループBOX
                {
                    // Draw button list. Its two ticket items are hidden because the title bar
                    // shows the counts. It starts showing at once, and WaitShow waits for that to
                    // finish.
                    GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetCardMenu,
                                                  "__ShopGetCardMenu", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
                    if (go != null) {
                        m_ButtonMenu = go.GetComponent<GuiProduct>();
                        m_ButtonMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
                        m_ButtonMenu.m_bIsSkipShowLoopColliderEnable = true; // ★コライダー強制表示
                        m_ButtonMenu.HideLayoutAutoDeActive = true;

                        // 演出
                        {
                            GameObject po = m_ButtonMenu.GetLayoutControl("UniqueName_01");
                            if (po) {
                                po.SetActive(false);
                            }
                        }

                        {
                            string[] tickeChildName = { "TicketItem2", "TicketItem1" };
                            for (int i = 0; i < tickeChildName.Length; ++i) {
                                GameObject child = m_ButtonMenu.GetLayoutControl(tickeChildName[i]);
                                if (child != null) {
                                    child.SetActive(false);
                                }
                            }                           
                        }

                        m_ButtonMenu.ShowHideLayoutControl(true, false);
                    }
                }

                // メニュー：詳細表示
                {
                    // Detail view: its draw button calls __OnClickDetailScratchButton, and it
                    // stays inactive until a detail button is clicked.
                    GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetCardInfo,
                                                  "__DetailMenu", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
                    m_DetailMenu = go.GetComponent<GuiProduct>();

                    // ボタン
                    {
                        GameObject o = m_DetailMenu.GetLayoutControl("Button_01");
                        if (o) {
                            UIButton btn = Util.GetComponent<UIButton>(o, "Button");
                            if (btn) {
                                GameObject _btn = Util.SetUpButton(btn.gameObject, base.gameObject, "__OnClickDetailScratchButton", string.Empty, "Button");
                            }
                            UIButton bu3 = Util.GetComponent<UIButton>(o, "Button2");
                            if (bu3) {
                                bu3.gameObject.SetActive(false);
                            }
                        }
                    }

                    // ユニーク演出
                    {
                        GameObject co = m_DetailMenu.GetLayoutControl("UniqueName");
                        if (co) {
                            float _screenWidth = Ixrelin.Gui.Util.GetScreenSize().x;
                            float _screenWidthHalf = _screenWidth * 0.5f;
                            Vector3 _xy = co.gameObject.transform.localPosition;
                            // The unique panel is placed at x = 560 minus half the screen width: a
                            // 1280-wide screen gives 560 - 640 = -80.
                            _xy.x = 560 - _screenWidthHalf;
                            co.gameObject.transform.localPosition = _xy;
                        }
                    }

                    m_DetailMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
                    m_DetailMenu.HideLayoutAutoDeActive = true;
                    m_DetailMenu.m_bIsSkipShowLoopColliderEnable = true; // ★コライダー強制表示
                    m_DetailMenu.gameObject.SetActive(false);
                }

                // 結果
                {
                    // Result view with nine card slots. Each slot has a thumbnail (first name
                    // list) and a back layer with a "new" label (second list, same index); the two
                    // are cached into the three parallel arrays.
                    GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetCard,
                                                  "__ResultMenu", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
                    m_ResultMenu = go.GetComponent<GuiProduct>();
                    m_ResultMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
                    m_ResultMenu.HideLayoutAutoDeActive = true;

                    //必要な部分以外を非表示
                    string[] item11ChildName = {
                    "CardThumbnail_01",
                    "CardThumbnail_02",
                    "CardThumbnail_03",
                    "CardThumbnail_04",
                    "CardThumbnail_05",
                    "CardThumbnail_06",
                    "CardThumbnail_07",
                    "CardThumbnail_08",
                    "CardThumbnail_09",
                };

                    string[] item2ChildName = {
                    "CardThumbnail_01_1",
                    "CardThumbnail_02_1",
                    "CardThumbnail_03_1",
                    "CardThumbnail_04_1",
                    "CardThumbnail_05_1",
                    "CardThumbnail_06_1",
                    "CardThumbnail_07_1",
                    "CardThumbnail_08_1",
                    "CardThumbnail_09_1",
                };

                    m_CardItemList = new GuiCardThumbnailList.Item[item11ChildName.Length];
                    m_CardBackList = new UISprite[item11ChildName.Length];
                    m_CardNewList = new UILabel[item11ChildName.Length];
                    for (int i = 0; i < item11ChildName.Length; ++i) {
                        GameObject child = m_ResultMenu.GetLayoutControl(item11ChildName[i]);
                        if (child) {
                            Util.SetActive(child, true);
                            // The thumbnail item is made with its slot index and given a "new"
                            // mark that Scratch_CardDetail can switch on.
                            GuiCardThumbnailList.Item _item = new GuiCardThumbnailList.Item(i);
                            _item.Create(child, child);
                            _item.CardDisplayItem.CreateNewMark();
                            m_CardItemList[i] = _item;
                        }

                        GameObject child2 = m_ResultMenu.GetLayoutControl(item2ChildName[i]);
                        if (child2 != null) {
                            Util.SetActive(child2, true);
                            {
                                UISprite item1Sprite = Util.GetComponent<UISprite>(child2, "Sprite_Card", true);
                                m_CardBackList[i] = item1Sprite;
                            }
                            {
                                UILabel item1Label = Util.GetComponent<UILabel>(child2, "Label_New", true);
                                Util.SetText(item1Label, Util.GetGuiText("$result_bt_230"));
                                m_CardNewList[i] = item1Label;
                            }
                        }
                    }
                    // Results stay hidden until Scratch_CutWait fills the slots and shows them.
                    m_ResultMenu.gameObject.SetActive(false);
                }

                // 結果：ボーナス
                {
                    // Bonus count-up panel. The added UIPanel gets the high card-detail depth so
                    // it draws over the detail window.
                    GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetCardBonus,
                                                  "__BonusMenu", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
                    if (go) {
                        m_BonusMenu = go.GetComponent<GuiProduct>();
                        m_BonusMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
                        m_BonusMenu.HideLayoutAutoDeActive = true;

                        // パネル
                        UIPanel panel = m_BonusMenu.gameObject.AddComponent<UIPanel>();
                        panel.depth = Util.GetCardDetailPanelDepthHigh();

                        m_BonusMenu.gameObject.SetActive(false);
                    }
                }

                // 結果：妖精チケット
                {
                    // Prize pop-up, drawn at the same high depth; its text is set again each time
                    // it opens.
                    GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetFairyTicket,
                                                  "__FairyTicketMenu", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
                    if (go) {
                        m_FairyTicketMenu = go.GetComponent<GuiProduct>();
                        m_FairyTicketMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
                        m_FairyTicketMenu.HideLayoutAutoDeActive = true;

                        // パネル
                        UIPanel panel = m_FairyTicketMenu.gameObject.AddComponent<UIPanel>();
                        panel.depth = Util.GetCardDetailPanelDepthHigh();

                        {
                            UILabel nameLabel = Util.GetComponent<UILabel>(go, "Label_Name", false);
                            Util.SetText(nameLabel, Util.GetGuiText("$scratch_016"));
                            UILabel textLabel = Util.GetComponent<UILabel>(go, "Label_Text", false);
                            Util.SetText(textLabel, Util.GetGuiText("$scratch_017"));
                        }

                        m_FairyTicketMenu.gameObject.SetActive(false);
                    }
                }

                // タッチスクリーン
                {
                    // Touch prompt. The panel goes on the label so it draws above the detail
                    // layers, and it starts hidden.
                    GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_ShopTouchLabel,
                                                  "__TouchScreen", new GuiProduct.CreateControlInstanceArg(this.gameObject, 0));
                    if (go) {
                        m_TouchScreen = go.GetComponent<GuiProduct>();
                        m_TouchScreenLabel = Util.GetComponent<UILabel>(go, "Label_Touch", true);

                        // パネル
                        {
                            UIPanel panel = m_TouchScreenLabel.gameObject.AddComponent<UIPanel>();
                            panel.depth = Util.GetCardDetailPanelDepthHigh();
                        }

                        m_TouchScreen.SetHideDeactive(true);
                        m_TouchScreen.gameObject.SetActive(false);
                    }
                }

                // モデル表示
                string[] residentPackArray = new string[] {
                c_ObjSpec
            };
                // Spawns the menu model as a cinema actor named "menu_" + c_ObjSpec at the origin;
                // WaitShow and WaitHide find and remove it by that same name.
                foreach (string resource in residentPackArray) {
                    Ixrelin.App.GameInstanceManager.CreateInstanceArg callback = new Ixrelin.App.GameInstanceManager.CreateInstanceArg();
                    callback.resource = resource;
                    callback.callback = Ixrelin.App.AppManager._i.appActorManager.delegateCreateActor;
                    callback.callbacktag = new Ixrelin.App.delegateCreateActorArg {
                        spec = resource,
                        mode = Ixrelin.App.ActorMode.ActorMode_CINEMA,
                        fieldType = Ixrelin.App.FieldControllerType.FieldControllerType_NONE,
                        cinemaType = Ixrelin.App.CinemaControllerType.CinemaControllerType_MENU,
                        battleType = Ixrelin.App.BattleControllerType.BattleControllerType_NONE,
                        talkType = Ixrelin.App.TalkControllerType.TalkControllerType_NONE,
                        pos = Vector3.zero,

                        // 初期回転角を指定
                        rot = Vector3.zero,
                    };

                    Ixrelin.App.Api.CreateCharaInstanceCommand(c_objPreFix + resource, callback);
                }

                Ixrelin.App.Api.SetActiveCinemaActors(true);

                // 背景表示
                Ixrelin.Field.Api.SetMapsetActive(Ixrelin.Field.BgManager.Slot.Menu, true);

                // 描画開始
                Ixrelin.Renderer.CameraManager.GetInstance().SetViewRenderEnabled(true);

                // Layouts exist, the model is requested and rendering is on; WaitShow waits for
                // the model to appear.
                m_Status = Status.WaitShow;
                break;

            case Status.WaitShow: {
                    // Stays in this step until the model's GameObject exists; the actor lookups
                    // below depend on it.
                    GameObject o = Ixrelin.App.Api.FindChrGameObject("menu_" + c_ObjSpec);
                    if (o == null) {
                        return;
                    }

                    m_ScratcherChara = o.GetComponent<Character>();
                    Ixrelin.App.AppActor appActor = Ixrelin.App.AppManager._i.appActorManager.FindActor(m_ScratcherChara.name);

                    // The cast gives null if entry 2 is not a MenuActor; the camera steps check
                    // for null before playing motions.
                    m_ScratcherActor = appActor.actors[2] as Ixrelin.Cinema.MenuActor;

                    // The camera is made only if none with this name exists, and making it starts
                    // the selection camera pose. The model and camera lookups above repeat every
                    // frame until the button list finishes showing.
                    if (Ixrelin.App.Api.GetCamera(c_CameraName) == null) {
                        m_menuCamera = Ixrelin.App.Api.CreateCamera(c_CameraName, Ixrelin.App.CameraLayer.CameraLayer_CINEMA);
                        m_CameraStatus = CameraStatus.Idle_Common_Init;
                    }

                    if (!m_ButtonMenu.IsShowHideLoopLayoutControl(true)) {
                        break;
                    }
                    updateButtonMenu();

                    // Tells GuiManager this menu is ready, then one more frame turns on background
                    // objects.
                    GuiManager.Instance.SetNextMenuFinish();
                    m_Status = Status.SetBgActive;
                }
                break;

            case Status.SetBgActive:
                Ixrelin.App.Api.SetActiveBgObjects(true);
                m_Status = Status.WaitSelect;
                break;

            case Status.WaitSelect:
                break;
            // Fills the detail view from the selected record and starts showing it.
            case Status.WaitDetailLoad:
                updateDetailMenu();
                m_DetailMenu.ShowHideLayoutControl(true, false);
                m_Status = Status.WaitSelect_Detail;
                break;
            case Status.WaitSelect_Detail:
                // The back button is shown every frame while in the detail view; OnBackButtonClick
                // and __OnClickDetailScratchButton hide it again.
                GuiManager.Instance.MainMenuShowHideBackButton(true);
                break;
            // Teardown starts only after the menu's hide animation has ended. It then removes the
            // model, unloads its spec, the camera, the atlas, the backdrop and the cut scenes, and
            // starts a deck sync if one is pending.
            case Status.WaitHide:
                if (!IsHideLoop) {
                    return;
                }

                {
                    Ixrelin.App.GameInstanceManager.RemoveInstanceArg callback = new Ixrelin.App.GameInstanceManager.RemoveInstanceArg();
                    callback.callback = Ixrelin.App.AppManager._i.appActorManager.delegateRemoveActor;
                    callback.callbacktag = null;

                    Ixrelin.App.Api.RemoveCharaInstanceCommand("menu_" + c_ObjSpec, callback);
                }

                // m_TaskId now tracks the unload, and WaitUnLoadResource waits for it.
                m_TaskId = Ixrelin.Loader.Api.UnLoadCharaSpec(c_ObjSpec);

                Ixrelin.App.Api.RemoveCamera(c_CameraName);
                m_menuCamera = null;
                if (m_ButtonAtlas != null) {
                    m_ButtonAtlas.UnLoadResource();
                }
                Ixrelin.App.Api.SetActiveCinemaActors(false);

                Ixrelin.Field.Api.ClearMapsetSlot(Ixrelin.Field.BgManager.Slot.Menu);

                if (Db.Api.IsNeedSyncCardDeck(false)) {
                    m_TaskId2 = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinate, "CardDeck");
                }

                for (int i = 0; i < m_RarityCutNames.Length; ++i) {
                    unloadCutScene(m_RarityCutNames[i]);
                }

                m_Status = Status.WaitUnLoadResource;
                break;

            // Waits for the unload task, a stable background and the deck sync before marking the
            // menu to be destroyed when hidden.
            case Status.WaitUnLoadResource:
                if (Ixrelin.App.Api.IsExistTaskId(m_TaskId) || !Ixrelin.Field.Api.IsStableBgManager()) {
                    return;
                }
                if (Ixrelin.App.Api.IsExistTaskId(m_TaskId2)) {
                    return;
                }

                m_TaskId = 0;
                m_TaskId2 = 0;
                Ixrelin.Field.Api.SetEndAreaFreeTalk(false);

                m_bHideDestroy = true;
                m_Status = Status.End;
                break;
            // Builds and opens one message box for the selected draw and moves to the step that
            // waits for its answer. The checks run in order: special-symbol notice, required-item
            // check (once per click), friend ticket cost, then draw ticket and stone cost. A
            // missing record returns to m_StatusMemo.
            case Status.Scratch_Ask: {
                    Ixrelin.DataSheet.RecordSheetOne2.SheetRecord _rec;
                    _rec = Ixrelin.DataSheet.RecordSheetOne2.Find(m_SelectedGachaSet);
                    if (_rec != null) {
                        // Special records already bought show an OK-only notice, and the draw
                        // stops there.
                        if (_rec.GetSpecialSymbol() > 0 && Ixrelin.Db.Api.IsBuySpecifiedGacha()) {
                            Util.CheckMessageBox(ref m_MsgHandle,
                                                _rec.GetBodyText(),
                                                 "$scratch_026",
                                                 GuiMessageBox.Buttons.OK,
                                                 GuiMessageBox.Skin.Default,
                                                 false,
                                                 GuiMessageBox.DefaultFromTextButtonSE,
                                                 Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01);
                            m_Status = Status.Scratch_WaitOtherWarning;
                            break;
                        }

                        string msgStr = string.Empty;

                        // The required-item check runs only until its confirmation is accepted,
                        // after which m_BenefitItemChecked skips it.
                        if (!m_BenefitItemChecked) { //すでに確認したかどうか
                            //必要アイテムやクローバーのチェック
                            string spec = _rec.GetRequireItem();
                            if (!string.IsNullOrEmpty(spec)) {
                                bool isEnable = Ixrelin.Db.Api.isEnableGachaByNeedItem(spec);
                                if (isEnable == true) {
                                    msgStr = Ixrelin.Db.Api.getGachaOKStringByNeedItem(spec);
                                    // The box text is the item message, then '|', then the
                                    // record's OK button text, the same suffix every FromText box
                                    // here gets.
                                    msgStr += "|" + new GuiText(_rec.GetButtonOk()).GetText();

                                    Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle,
                                                                    _rec.GetBodyText(),
                                                                    msgStr,
                                                                    GuiMessageBox.Buttons.FromText,
                                                                    GuiMessageBox.Skin.Default,
                                                                    false,
                                                                    GuiMessageBox.DefaultFromTextButtonSE,
                                                                    Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01);
                                    m_Status = Status.Scratch_WaitBenifitItemConfirm;
                                    break;
                                } else {
                                    // The item is missing: an OK-only message, and the draw ends
                                    // in Scratch_WaitOtherWarning.
                                    msgStr = Ixrelin.Db.Api.getGachaNGStringByNeedItem(spec);

                                    Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle,
                                                                    _rec.GetBodyText(),
                                                                    msgStr,
                                                                    GuiMessageBox.Buttons.OK,
                                                                    GuiMessageBox.Skin.Default,
                                                                    false,
                                                                    GuiMessageBox.DefaultFromTextButtonSE,
                                                                    Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01);
                                    m_Status = Status.Scratch_WaitOtherWarning;
                                    break;
                                }
                            }
                        }

                        m_UseFriendTicket = false;

                        // The card count is read here, before any cost checks, so the capacity
                        // check in Scratch_WaitAnswer uses this record's count.
                        m_ScratchCount = _rec.GetCount();

                        bool isFriendTicketEnabled = _rec.GetFriendTicket() == 1;

                        if (isFriendTicketEnabled) {
                            int ticketCost = Db.Api.GetGachaSaboTicketCount();

                            // Example: a cost of 3 friend tickets with 4 owned uses tickets, and
                            // the text shows 3, the card count and the owned count.
                            if (ticketCost <= Db.Api.getTicketCount(Db.Api.TICKET_TYPE.TICKET_TYPE_FRIEND)) {
                                // チケット枚数で足りる
                                m_UseFriendTicket = true;
                                // フレンドチケット３枚を消費します。５枚引きます。残りチケットは１枚です。よろしいですか？
                                msgStr = string.Format(new GuiText("$syoukan_004").GetText(),
                                    ticketCost, m_ScratchCount,
                                    Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_FRIEND));
                            } else if (m_CheckFriendTicketWarning && !m_FriendTickeWarningConfirmed) {
                                // フレンドチケット枚数が足りない
                                // マジックストーンを消費してガチャを引こうとしています
                                // フレンドチケットXX枚が不足しているため、魔法石消費でガチャを引く予定です。

                                msgStr = string.Format(new GuiText("$scratch_024").GetText(), ticketCost);
                                // Not enough friend tickets, and the warning has been neither
                                // skipped nor confirmed: the user is warned that stones will be
                                // used. If accepted, Scratch_Ask runs again with the warning off.
                                msgStr += "|" + new GuiText(_rec.GetButtonOk()).GetText();

                                Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle,
                                                                _rec.GetBodyText(),
                                                                msgStr,
                                                                GuiMessageBox.Buttons.FromText,
                                                                GuiMessageBox.Skin.Default,
                                                                false,
                                                                GuiMessageBox.DefaultFromTextButtonSE,
                                                                Ixrelin.Gui.Constants.SoundEffectKind.system_se_attention_01);
                                m_Status = Status.Scratch_WaitWarningConfirm;
                                break;
                            }
                        }

                        // Ticket and stone cost. As an example, take a price of 50 stones and a
                        // draw ticket worth 25: the draw needs (50 + 24) / 25 = 2 tickets. Owning
                        // 2 or more gives the ticket-only text; owning 0 gives the stone-only text
                        // for 50 stones; owning 1 gives the mixed text with 50 - 25 = 25 stones.
                        if (m_UseFriendTicket == false) {
                            // ガチャ券と石消費の確認
                            int stones = _rec.GetMaseki(); //必要石数
                            int hasTicket = (int)Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_GACHA); //ガチャ券
                            // Integer ceiling: adding cost - 1 before dividing rounds up, so 51
                            // stones at 25 each needs 3 tickets.
                            int maxTicket = (stones + Db.Api.GetGachaCost() - 1) / Db.Api.GetGachaCost(); //必要ガチャ券枚数
                            m_NeedStoneCount = stones - (hasTicket * Db.Api.GetGachaCost()); //ガチャ券消費＋必要石数

                            // ガチャ券と石あとで計算
                            if (maxTicket <= hasTicket) {
                                // ガチャ券使用 文言
                                // ガチャ券召喚券×2枚を消費します。3枚引きます。残りチケット枚数は3枚です。よろしいですか？
                                msgStr = string.Format(new GuiText("$syoukan_001").GetText(),
                                                    new GuiFormatArg("$item_0030", maxTicket), //ガチャ券
                                                    new GuiFormatArg("$item_0001", m_ScratchCount), //召喚回数
                                                    new GuiFormatArg("$item_0030", hasTicket));
                            } else if (hasTicket == 0) {
                                // 石消費だけ文言
                                // 50個の[item_0003]を消費して召喚します。残り[item_0003]は200個です。よろしいですか？
                                msgStr = string.Format(new GuiText("$syoukan_002").GetText(),
                                                                  new GuiFormatArg("$item_0003", m_NeedStoneCount),
                                                                  new GuiFormatArg("$item_0001", m_ScratchCount),
                                                                  new GuiFormatArg("$item_0003", Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.MagicStone)));
                            } else {
                                // ガチャ券と石文言
                                msgStr = string.Format(new GuiText("$syoukan_003").GetText(),
                                                    new GuiFormatArg("$item_0030", hasTicket),
                                                    new GuiFormatArg("$item_0003", m_NeedStoneCount),
                                                    new GuiFormatArg("$item_0001", m_ScratchCount),
                                                    new GuiFormatArg("$item_0030", hasTicket),
                                                    new GuiFormatArg("$item_0003", Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.MagicStone)));
                            }
                        }

                        // Every path that reaches here adds the OK button text.
                        msgStr += "|" + new GuiText(_rec.GetButtonOk()).GetText();

                        // ガチャを回しますか？
                        int ms = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle,
                                           _rec.GetBodyText(),
                                           msgStr,
                                           GuiMessageBox.Buttons.FromText,
                                           GuiMessageBox.Skin.Default,
                                           false,
                                           GuiMessageBox.DefaultFromTextButtonSE,
                                           Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
                        // The box stays open; Scratch_WaitAnswer polls it with the same handle.
                        m_Status = Status.Scratch_WaitAnswer;
                    } else {
                        m_Status = m_StatusMemo;
                    }
                }
                break;
            // Polls the confirmation box each frame. 0 means yes and 1 means no; any other result
            // keeps waiting.
            case Status.Scratch_WaitAnswer: {
                    int msr = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
                    switch (msr) {
                        case 0: // Yes
                            // Capacity check: with a maximum of 500, 498 owned and 3 cards drawn,
                            // 501 > 500 and the draw turns into the "too many cards" message.
                            if (Ixrelin.Db.Api.GetCardFolderMaxCount() < Ixrelin.Db.Api.GetCardFolderCount() + m_ScratchCount) {
                                // 所有限界
                                m_Status = Status.Scratch_OverCard;
                                break;
                            }

                            // A friend-ticket draw goes straight to the request. A stone draw may
                            // first open the stone purchase flow for m_NeedStoneCount; if the flow
                            // is not started, the draw goes ahead.
                            if (m_UseFriendTicket) {
                                m_Status = Status.Scratch_DoIt;
                            } else if (Ixrelin.Gui.Api.CreateFairyStoneCheckFlow(m_NeedStoneCount)) {
                                m_Status = Status.Scratch_WaitFairyStoneBuy;
                            } else {
                                // フレンドチケットのワーニング出さなかった場合、フィックスする

                                Ixrelin.DataSheet.RecordSheetOne2.SheetRecord _rec;
                                // Accepting a stone-paid draw on a friend-ticket record marks the
                                // warning as confirmed, so later draws in this menu do not warn
                                // again.
                                _rec = Ixrelin.DataSheet.RecordSheetOne2.Find(m_SelectedGachaSet);
                                if (_rec != null) {
                                    bool friendTicketCostEnabled = _rec.GetFriendTicket() == 1;
                                    if (friendTicketCostEnabled) {
                                        m_FriendTickeWarningConfirmed = true;
                                    }
                                }

                                m_Status = Status.Scratch_DoIt;
                            }
                            break;
                        case 1: // No
                            m_Status = m_StatusMemo;
                            break;
                    }
                }
                break;
            // Answer to the friend ticket warning: yes reruns Scratch_Ask without the warning, no
            // returns to the saved step.
            case Status.Scratch_WaitWarningConfirm: {
                    int msr = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
                    switch (msr) {
                        case 0: // Yes
                            m_CheckFriendTicketWarning = false;
                            m_Status = Status.Scratch_Ask;
                            break;
                        case 1: // No
                            m_Status = m_StatusMemo;
                            break;
                    }
                }
                break;
            // Answer to the required-item confirmation: yes reruns Scratch_Ask with that check
            // done, no returns to the saved step.
            case Status.Scratch_WaitBenifitItemConfirm:{
                int msr = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
                switch (msr) {
                    case 0: // Yes
                        m_BenefitItemChecked = true;
                        m_Status = Status.Scratch_Ask;
                        break;
                    case 1: // No
                        m_Status = m_StatusMemo;
                        break;
                }
            }
                break;
            // OK-only notices: any answer of 0 or more returns to the saved step.
            case Status.Scratch_WaitOtherWarning: {
                    int msr = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle);
                    if (msr >= 0) {
                        m_Status = m_StatusMemo;
                    }
                }
                break;
            // After the purchase flow ends, Scratch_Ask runs again so the cost text reflects the
            // new stone count. While _CheckNetworkConnection returns false, the step stays here.
            case Status.Scratch_WaitFairyStoneBuy:
                if (!Ixrelin.Gui.Api.IsFinishFairyStoneCheckFlow()) {
                    return;
                }
                
                if (_CheckNetworkConnection()) {
                    m_Status = Status.Scratch_Ask; //購入できなかったら、メッセージを変更する
                }
                break;
            // Sends the draw request. BackupReward is called first so the pre-draw amounts,
            // received-card flags and fairy ticket count can be compared with the results;
            // WaitResult removes the backup.
            case Status.Scratch_DoIt:
                Ixrelin.Db.Api.BackupReward();
                GuiManager.Instance.MainMenuShowHidePlayerStatus(false);
                // The id is the term category and the record key joined by a comma, for example
                // "GachaSet_normal," followed by the key.
                Db.Api.SetConnectGachaId(m_SelectedGachaEntry + "," + m_SelectedGachaSet);
                // カードデッキを呼び出していたら同時に実行
                if(Db.Api.IsNeedSyncCardDeck(false)) {
                    // A pending card deck sync goes in the same request as the draw.
                    m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinateWithIdentifier
                        , new string[] { "CardDeck", "Gacha" });
                } else {
                    m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execCommandCoordinateWithIdentifier, "Gacha");
                }
                m_Status = Status.Scratch_Wait;
                break;
            // Waits for the request task, then goes on only if _CheckNetworkConnection returns
            // true. On success it picks the cut scene and motion from the results; on failure it
            // rebuilds the buttons and goes back.
            case Status.Scratch_Wait:
                if (Util.IsExistTaskId(ref m_TaskId)) {
                    return;
                }

                if (_CheckNetworkConnection()) {
                    if (Ixrelin.Db.Api.IsGachaSuccess()) {
                        // Rarity tier, computed from the results: 0 keeps the normal cut, 1
                        // selects the rare cut and 2 the highest one. maxRarity only rises, so the
                        // best card decides.
                        m_rareResult = false;

                        m_rarityCutName = m_RarityCutNames[0];
                        int maxRarity = 0;
                        int motionPercent = -1;

                        m_RewardStoneCountedUp = false;

                        Db.DbManager.BackupReward backupRewardInfo = Db.Api.GetBackupReward();

                        // Each card can raise the tier. A job card counts when it is new (count 1,
                        // tier 1) or a new class change (last tier); an ability card counts when
                        // it was not received before the draw or is a class change card, giving
                        // tier 2 at rarity 5 or more and tier 1 below.
                        for (int i = 0; i < m_ScratchCount; ++i) {
                            Db.Api.GachaCardResultType resultType = Ixrelin.Db.Api.GetGachaResultType(i);
                            if (resultType == Db.Api.GachaCardResultType.JOB) {
                                // 上期クラス
                                Db.DbManager.JobCardInfo jobCardInfo = Ixrelin.Db.Api.GetGachaJobCardResultInfo(i);
                                if (jobCardInfo.count == 1) {
                                    // 初回
                                    m_rareResult = true;
                                    if (maxRarity < 1) {
                                        maxRarity = 1;
                                    }
                                }
                                // 新規入手以外の転職カード
                                if (jobCardInfo.isClassChangeCardNew()) {
                                    m_rareResult = true;
                                    // With three cut names this is tier 2, the same cut as a
                                    // rarity-5 card.
                                    if (maxRarity < m_RarityCutNames.Length - 1) { // 特殊
                                        maxRarity = m_RarityCutNames.Length - 1;
                                    }
                                }
                            } else {
                                // アビリティカード
                                Db.DbManager.CardInfo abilityCard = Ixrelin.Db.Api.GetGachaAbilityCardResultInfo(i);
                                // Received-card flags are checked in the backup taken before the
                                // request, so a card added by this draw still counts as first
                                // obtained.
                                int index = Db.Api.GetCardIndexByName(abilityCard.card_name);

                                // 初回判定
                                if (!backupRewardInfo.get_receive_card(index) || Ixrelin.Db.Api.IsClassChangeCard(i)) {
                                    m_rareResult = true;
                                    if (abilityCard.getCard().GetRarity() >= 5) {
                                        if (maxRarity < 2) {
                                            maxRarity = 2;
                                        }
                                    } else {
                                        if (maxRarity < 1) {
                                            maxRarity = 1;
                                        }
                                    }
                                }
                            }
                        }

                        // The chance of the alternative motion comes from resident settings, with
                        // defaults of 30 for tier 1 and 80 for tier 2.
                        if (maxRarity == 1) {
                            m_rarityCutName = m_RarityCutNames[1];
                            motionPercent = Ixrelin.Field.Api.GetResidentInteger("gacha_rare_motion_percent", 30);
                        } else if (maxRarity == 2) {
                            m_rarityCutName = m_RarityCutNames[2];
                            motionPercent = Ixrelin.Field.Api.GetResidentInteger("gacha_rare_motion_percent_lv5", 80);
                        }

                        m_scratchMotionName = "z_exidle2";
                        // The random value modulo 100 lies in 0 to 99 and passes when it is at
                        // most the percentage: 30 lets 31 of 100 values through, and 80 lets 81. A
                        // draw without rare cards never gets the alternative motion.
                        if (m_rareResult && (Ixrelin.Common.Random.GetInstance().GetUnsignedInteger() % 100) <= motionPercent) {
                            m_scratchMotionName = "z_exidle3";
                        }

                        // Hides the menu layouts and moves the camera to the scratch pose, which
                        // plays the chosen motion.
                        _setMenuMode(MenuMode.Mode_OnScratch);
                        Ixrelin.Gui.Util.SetText(m_TouchScreenLabel, Ixrelin.Gui.Util.GetGuiText("$scratch_018"));
                        m_Status = Status.Scratch_CutBegin;
                    } else {
                        // A request that ran but failed. If it failed because the draw period
                        // ended, a message is polled each frame; once answered, the buttons are
                        // rebuilt, the layout returns to selection and the step goes to
                        // WaitSelect.
                        Ixrelin.Network.NetworkManager.SessionResultType sessionResult = Ixrelin.Network.Api.GetSessionResult();
                        if (sessionResult == Ixrelin.Network.NetworkManager.SessionResultType.SessionResultType_TERM_OUT) { //期間外だった場合、再構築
                            int msr = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle,
                                                           "$syoukan_011",
                                                           "$syoukan_006", // すみません。ガチャの開催期間が終了しました。
                                                           GuiMessageBox.Buttons.OK,
                                                           GuiMessageBox.Skin.Default,
                                                           false,
                                                            GuiMessageBox.DefaultFromTextButtonSE,
                                                           Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
                            if (msr >= 0) {
                                updateButtonMenu();
                                updateTickeNumDisplay();
                                _setMenuMode(MenuMode.Mode_Common);
                                m_Status = Status.WaitSelect;
                            }

                        } else {
                            // For any other failure, counts and buttons are refreshed and the step
                            // returns to the saved one without a message.
                            updateButtonMenu();
                            updateTickeNumDisplay();
                            m_Status = m_StatusMemo;
                        }
                    }
                }
                break;
            // Waits for all preloaded cuts, then creates the three effects one per frame, then
            // shows the touch prompt. A tap plays a sound and starts the camera move to the event
            // pose.
            case Status.Scratch_CutBegin:
                {
                    bool loaded = true;
                    // One missing resource makes the whole step wait a frame.
                    for (int i = 0; i < m_RarityCutNames.Length; ++i) {
                        if (!isCutScenePreloaded(m_RarityCutNames[i])) {
                            loaded = false;
                            break;
                        }
                    }

                    if (!loaded) {
                        break;
                    }

                    string effectResourceName = m_rarityCutName + "Vfx";
                    string fileName = m_rarityCutName;

                    // 日替わり専用ファイル名処理
                    if (m_rarityCutName == c_RareLv5NewCut) {
                        // The alternative effect names apply only when m_rarityCutName is
                        // c_RareLv5NewCut.
                        fileName = "ev0_345";
                    }

                    // The else-if chain creates main, then leaf, then filter effects, one per
                    // frame; once all three exist it moves on to waiting for the tap.
                    if (m_cutEffectMain == null) {
                        string subResourceName = fileName + "_main_001";
                        Ixrelin.Effect.Api.CreateInstanceArg createArg = new Ixrelin.Effect.Api.CreateInstanceArg();
                        createArg.m_BindActor = m_ScratcherChara.gameObject;
                        createArg.m_strResourceName = effectResourceName;
                        createArg.m_strSubResource = subResourceName;
                        createArg.m_EffectLayer = Ixrelin.Effect.Constants.EffectLayer.Cinema;
                        // Effects start inactive and are bound to the model.
                        createArg.m_initActive = false;
                        m_cutEffectMain = Ixrelin.Effect.Api.CreateInstance(createArg);
                    } else if (m_cutEffectLeaf == null) {
                        string subResourceName = fileName + "_a_leaf";

                        // 日替わり専用ファイル名処理
                        if (m_rarityCutName == c_RareLv5NewCut) {
                            subResourceName = "leaf_" + fileName + "_001";
                        }

                        Ixrelin.Effect.Api.CreateInstanceArg createArg = new Ixrelin.Effect.Api.CreateInstanceArg();
                        createArg.m_BindActor = m_ScratcherChara.gameObject;
                        createArg.m_strResourceName = effectResourceName;
                        createArg.m_strSubResource = subResourceName;
                        createArg.m_EffectLayer = Ixrelin.Effect.Constants.EffectLayer.Cinema;
                        createArg.m_initActive = false;
                        m_cutEffectLeaf = Ixrelin.Effect.Api.CreateInstance(createArg);
                    } else if (m_cutEffectFil == null) {
                        // The normal cut uses the "_fil_001" filter and every other cut uses
                        // "_fil_002".
                        string subResourceName = fileName + "_fil_002";
                        if (m_rarityCutName == c_NormalResultCut) {
                            subResourceName = fileName + "_fil_001";
                        }
                        Ixrelin.Effect.Api.CreateInstanceArg createArg = new Ixrelin.Effect.Api.CreateInstanceArg();
                        createArg.m_BindActor = m_ScratcherChara.gameObject;
                        createArg.m_strResourceName = effectResourceName;
                        createArg.m_strSubResource = subResourceName;
                        createArg.m_EffectLayer = Ixrelin.Effect.Constants.EffectLayer.Cinema;
                        createArg.m_initActive = false;
                        m_cutEffectFil = Ixrelin.Effect.Api.CreateInstance(createArg);
                    } else {
                        // The prompt appears after 0.8 s of waiting and stays up.
                        if (!m_TouchScreen.gameObject.activeInHierarchy) {
                            if (m_TouchScreenTimer >= m_TouchScreenTimeEnd) {
                                m_TouchScreen.Show();
                                m_TouchScreenTimer = 0.0f;
                            } else {
                                m_TouchScreenTimer += Ixrelin.App.Api.GetDeltaTime();
                            }
                        }

                        // A tap plays the crack sound, hides the prompt and switches to the event
                        // pose; the cinema starts once the camera blend has ended.
                        if (Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate)) {
                            Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         "system_se_gacha_hibi",
                                                         1.0f, 0, 0, false);
                            if (m_TouchScreen.gameObject.activeInHierarchy) {
                                m_TouchScreen.Hide();
                            }
                            _setMenuMode(MenuMode.Mode_OnEvent);
                            m_Status = Status.Scratch_CutCameraWait;
                        }
                    }
                }
                break;
            // Starts the cinema only when the camera has reached Idle_OnEvent and no blend is
            // running, so the cut scene begins from a settled camera.
            case Status.Scratch_CutCameraWait:
                if (m_CameraStatus == CameraStatus.Idle_OnEvent && !m_interp) {
                    Ixrelin.ScriptApi.CinemaInterface.CreateCinema(m_rarityCutName,
                                            "Resident.LoadCutScene_ScratchMenu",
                                            "CutScene." + m_rarityCutName,
                                            "Resident.UnLoadCutScene_ScratchMenu",
                                            "suc_Default",
                                            m_rarityCutName);
                    m_Status = Status.Scratch_CutWait;
                }
                break;
            // Waits for the cinema to end, destroys the three cut effects, restores time scale,
            // and lays out the result slots for the drawn cards before showing the result view.
            case Status.Scratch_CutWait:
                if (Ixrelin.Cinema.Api.GetCinemaCount() == 0) {
                    if (m_cutEffectMain != null) {
                        Ixrelin.Effect.Api.DestroyEffect(m_cutEffectMain);
                        m_cutEffectMain = null;
                    }
                    if (m_cutEffectLeaf != null) {
                        Ixrelin.Effect.Api.DestroyEffect(m_cutEffectLeaf);
                        m_cutEffectLeaf = null;
                    }
                    if (m_cutEffectFil != null) {
                        Ixrelin.Effect.Api.DestroyEffect(m_cutEffectFil);
                        m_cutEffectFil = null;
                    }
                    Ixrelin.App.Api.SetEventTimeScale(1.0f);
                    // The mode is already Mode_OnEvent, so force is needed to reset the camera
                    // after the cut scene.
                    _setMenuMode(MenuMode.Mode_OnEvent, true);
                    // All nine slots start hidden and not new; only the slots used by this draw
                    // are turned back on below.
                    for (int i = 0; i < m_CardItemList.Length; ++i) {
                        m_CardItemList[i].gameObject.SetActive(false);
                        m_CardItemList[i].CardDisplayItem.IsNew = false;
                        m_CardBackList[i].gameObject.SetActive(false);
                        m_CardNewList[i].gameObject.SetActive(false);
                    }

                    // Card back sprite by rarity: index rarity - 1, so rarity 3 uses "R3". Rarity
                    // 1 and 2 both use "R1", and rarity above 6 keeps the default "R3".
                    string[] colorSpriteName = new string[] {
                    "R1",    // 0:薄い赤
                    "R1",    // 1:赤
                    "R3",    // 2:黄
                    "R4",    // 3:緑
                    "R5",    // 4:青
                    "R6",    // 5:紫
                };

                    // Slot layouts by card count: 1 card uses slot 1; 5 cards use 0, 1, 2, 6 and
                    // 7; 6 cards use 0 to 5; 7 cards use 0 to 5 and 8.
                    switch (m_ScratchCount) {
                        case 1:
                            m_ActiveCardIndexList = new int[] { 1 };
                            break;
                        case 6:
                            m_ActiveCardIndexList = new int[] { 0, 1, 2, 3, 4, 5 };
                            break;
                        case 5:
                            m_ActiveCardIndexList = new int[] { 0, 1, 2, 6, 7 };
                            break;
                        case 7:
                            m_ActiveCardIndexList = new int[] { 0, 1, 2, 3, 4, 5, 8 };
                            break;
                    }
                    for (int i = 0; i < m_ActiveCardIndexList.Length; ++i) {
                        int cardIndex = m_ActiveCardIndexList[i];

                        m_CardItemList[cardIndex].gameObject.SetActive(true);
                        m_CardBackList[cardIndex].gameObject.SetActive(true);
                        
                        // Result index i matches card i from the server, while cardIndex is the
                        // slot that shows it.
                        Db.Api.GachaCardResultType resultType = Ixrelin.Db.Api.GetGachaResultType(i);
                        GuiCardThumbnailList.ItemInfo _info = new GuiCardThumbnailList.ItemInfo();

                        //　演出用カードの背景の色を変更
                        if (resultType == Db.Api.GachaCardResultType.JOB) {
                            Db.DbManager.JobCardInfo jobCardInfo = Ixrelin.Db.Api.GetGachaJobCardResultInfo(i);
                            _info.SetJobCard(jobCardInfo);
                            m_CardItemList[cardIndex].SetItem(i, (GuiCycleList.ItemInfo)_info);
                            // Job cards use a "Job2" back when they are class change cards and
                            // "Job" otherwise, and show no status card.
                            if (jobCardInfo.isClassChangeCard()) {
                                Util.SetSprite(m_CardBackList[cardIndex], "Job2", null);
                            } else {
                                Util.SetSprite(m_CardBackList[cardIndex], "Job", null);
                            }
                            m_CardItemList[cardIndex].CardDisplayItem.SetStatusSimple(GuiSortCardWindow.SortKind.Rare, null);
                        } else {
                            Db.DbManager.CardInfo abilityCard = Ixrelin.Db.Api.GetGachaAbilityCardResultInfo(i);
                            _info.SetCard(abilityCard);
                            m_CardItemList[cardIndex].SetItem(i, (GuiCycleList.ItemInfo)_info);
                            string frameStr = "R3";
                            if (abilityCard.getCard().GetRarity() - 1 < colorSpriteName.Length) {
                                frameStr = colorSpriteName[abilityCard.getCard().GetRarity() - 1];
                            }
                            Util.SetSprite(m_CardBackList[cardIndex], frameStr, null);
                            m_CardItemList[cardIndex].CardDisplayItem.CreateStatus();
                            m_CardItemList[cardIndex].CardDisplayItem.SetStatusSimple(GuiSortCardWindow.SortKind.Rare, abilityCard.getCard());
                            
                            // The back is drawn 10 above the thumbnail's sort label so it covers
                            // the card until it opens.
                            m_CardBackList[cardIndex].depth = m_CardItemList[cardIndex].CardDisplayItem.m_LabelActiveSortValue.depth + 10;
                        }

                        m_CardItemList[cardIndex].OnUpdate();
                    }
                    // Reveal counters start fresh for this draw.
                    m_ScratchIndex = 0;
                    m_MailItemIndex = 0;
                    m_CardOpenAutoReturn = false;

                    m_ResultMenu.ShowHideLayoutControl(true, false);

                    // The next step waits for the result view to finish showing.
                    m_Status = Status.Scratch_CutFadeOut;
                } else {
                    // A tap during the cinema runs it at 3× speed until it ends.
                    if (Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate)) { // デバイスニュートラル
                        Ixrelin.App.Api.SetEventTimeScale(3.0f);
                    }
                }
                break;
            // Once the result view is fully shown, starts the fade and restores field volume.
            // Scratch_CardOpen waits until GetAllFadeAlpha reports exactly 1.0 before opening
            // cards.
            case Status.Scratch_CutFadeOut:
                if (m_ResultMenu.IsShowHideLoopLayoutControl(true)) {
                    Ixrelin.Gui.Api.ChangeFadeColorAlpha(string.Empty, Color.black, 0.0f, 1.0f, true);
                    Ixrelin.Sound.Api.SetFieldSoundVolume(1.0f, Ixrelin.Sound.Api.FIELDSOUND_FADE_TIME, false);
                    Ixrelin.Gui.Util.SetText(m_TouchScreenLabel, Ixrelin.Gui.Util.GetGuiText("$scratch_023"));

                    m_Status = Status.Scratch_WaitCardOpen;
                }
                break;
            // Keeps the visible thumbnails updating while waiting for the tap that starts the card
            // openings.
            case Status.Scratch_WaitCardOpen:
                for (int i = 0; i < m_CardItemList.Length; ++i) {
                    if (m_CardItemList[i].gameObject.activeInHierarchy) {
                        m_CardItemList[i].OnUpdate();
                    }
                }

                if (!m_TouchScreen.gameObject.activeInHierarchy) {
                    if (m_TouchScreenTimer >= m_TouchScreenTimeEnd) {
                        m_TouchScreen.Show();
                        m_TouchScreenTimer = 0.0f;
                    } else {
                        m_TouchScreenTimer += Ixrelin.App.Api.GetDeltaTime();
                    }
                }

                if (Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate)) {
                    if (m_TouchScreen.gameObject.activeInHierarchy) {
                        m_TouchScreen.Hide();
                    }
                    // Setting the timer to its limit lets the first card open as soon as the fade
                    // allows.
                    m_CardOpenTimer = m_CardOpenTimeEnd;
                    m_Status = Status.Scratch_CardOpen;
                }
                break;
            // Opens one card every 0.7 s, with the visible thumbnails updated each frame. A card
            // that needs the detail view moves to Scratch_CardDetailWaitLoad; other cards are
            // simply flipped. After the last card, checks for a fairy ticket gain and then mail
            // prizes.
            case Status.Scratch_CardOpen:
                for (int i = 0; i < m_CardItemList.Length; ++i) {
                    if (m_CardItemList[i].gameObject.activeInHierarchy) {
                        m_CardItemList[i].OnUpdate();
                    }
                }

                // The exact compare means nothing opens until the fade is complete.
                if (Ixrelin.Gui.Api.GetAllFadeAlpha() == 1.0f) {
                    m_CardOpenTimer += Ixrelin.App.Api.GetDeltaTime();
                    if (m_CardOpenTimer >= m_CardOpenTimeEnd) {
                        // Cards remain: open card m_ScratchIndex.
                        if (m_ScratchIndex < m_ScratchCount) {
                            Db.DbManager.BackupReward backupRewardInfo = Db.Api.GetBackupReward();
                            Db.Api.GachaCardResultType resultType = Ixrelin.Db.Api.GetGachaResultType(m_ScratchIndex);

                            bool backupCheck = false;
                            int itemIndex = m_ActiveCardIndexList[m_ScratchIndex];

                            m_NewCard = false;
                            // Every job card opens the detail view; it counts as new only when its
                            // count is 1.
                            if (resultType == Db.Api.GachaCardResultType.JOB) { // 上期カードなら最初の1枚だけ表示
                                GuiCardThumbnailList.ItemInfo info = (GuiCardThumbnailList.ItemInfo)m_CardItemList[itemIndex].baseItemInfo;
                                backupCheck = true;
                                m_NewCardItemInfo = info;
                                GuiManager.Instance.cardDetail.EnableRareIcon = true;
                                if (info.JobCard.count == 1) {
                                    m_NewCard = true;
                                }
                                // The first job card of a draw compares each amount with the
                                // backup. A changed amount's index is listed once, so all stone,
                                // crystal and gil gains appear together in the bonus count-up.
                                if (m_NewCardItemInfo.JobCard != null && !m_RewardStoneCountedUp) {
                                    // ストーン獲得量をまとめて表示
                                    int[] stones = new int[] {
                                        (int)Db.Api.getFireStone(),
                                        (int)Db.Api.getWaterStone(),
                                        (int)Db.Api.getWindStone(),
                                        (int)Db.Api.getSoilStone(),
                                        (int)Db.Api.getLightStone(),
                                        (int)Db.Api.getDarkStone(),
                                        (int)Db.Api.getCrystal(),
                                        (int)Db.Api.GetParameter(Db.DbManager.ParameterType.Gill)
                                    };

                                    int[] backupStones = new int[] {
                                        backupRewardInfo.stones[0],
                                        backupRewardInfo.stones[1],
                                        backupRewardInfo.stones[2],
                                        backupRewardInfo.stones[3],
                                        backupRewardInfo.stones[4],
                                        backupRewardInfo.stones[5],
                                        backupRewardInfo.crystal,
                                        backupRewardInfo.gil,
                                    };
                                    // Example: fire 120 after against 100 before, and gil
                                    // unchanged, lists only index 0.
                                    for (int s = 0; s < stones.Length; ++s) {
                                        if (stones[s] != backupStones[s]) {
                                            m_showStoneIndexList.Add(s);
                                        }
                                    }
                                    m_RewardStoneCountedUp = true;
                                }
                            } else { //アビリティカードなら報酬獲得済みかを確認
                                // Ability cards open the detail view when they were not received
                                // before or are class change cards.
                                GuiCardThumbnailList.ItemInfo info = (GuiCardThumbnailList.ItemInfo)m_CardItemList[itemIndex].baseItemInfo;
                                GuiManager.Instance.cardDetail.EnableRareIcon = true;
                                int index = Db.Api.GetCardIndexByName(info.Card.card_name);

                                // 初回判定
                                if (!backupRewardInfo.get_receive_card(index)) {
                                    // The card is marked as received in the backup record returned
                                    // by GetBackupReward.
                                    backupRewardInfo.set_receive_card(index);
                                    backupCheck = true;
                                    m_NewCardItemInfo = info;
                                    m_NewCard = true;
                                }

                                //転職カードだった場合バックアップを取る
                                if (Db.Api.IsClassChangeCard(m_ScratchIndex)) {
                                    // Class change cards always open the detail view, new or not.
                                    backupCheck = true;
                                    m_NewCardItemInfo = info;

                                    // Lv.4以下は黄枠演出はナシ
                                    if (info.Sheet.GetProtect() != 4) {
                                        // EnableRareIcon stays on only when the sheet's protect
                                        // value is 4. When it is off, Scratch_CardDetail plays the
                                        // rare animation through Scratch_CardClassChange.
                                        GuiManager.Instance.cardDetail.EnableRareIcon = false;
                                    }
                                }
                            }

                            m_CardOpenTimer = 0.0f;
                            // Advanced before the effect and sound are chosen, so later steps use
                            // m_ScratchIndex - 1 for this card.
                            ++m_ScratchIndex;

                            string resultImageId = string.Empty;
                            if (backupCheck) {
                                // NEW表示
                                if (m_ScratchCount == 1) {
                                    // A single-card draw that opened the detail view closes the
                                    // results on its own in WaitResult.
                                    m_CardOpenAutoReturn = true;
                                }
                                resultImageId = "m_gachacard_004";
                                m_Status = Status.Scratch_CardDetailWaitLoad;
                            } else {
                                // Plain card: flipped right away with the "001" effect, and the
                                // timer restarts for the next card.
                                m_CardBackList[itemIndex].gameObject.SetActive(false);
                                m_CardItemList[itemIndex].gameObject.SetActive(true);

                                resultImageId = "m_gachacard_001";
                            }

                            // The opening effect is placed at the slot's world position.
                            Ixrelin.Effect.Api.CreateInstanceArg effectCreateArg = new Ixrelin.Effect.Api.CreateInstanceArg();
                            effectCreateArg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty);
                            effectCreateArg.m_strSubResource = resultImageId;
                            effectCreateArg.m_Matrix.m_vPos = m_CardItemList[itemIndex].gameObject.transform.position;
                            m_cardOpenEffect = Ixrelin.Effect.Api.CreateInstance(effectCreateArg);

                            string soundId = "system_se_card_open";

                            // A 5-card draw always uses its own opening sound. Otherwise a card
                            // that opens the detail view gets the first-time sound.
                            if (m_ScratchCount == 5) {
                                soundId = "system_se_card_open_sabotender";
                            } else if (backupCheck) {
                                soundId = "system_se_card_open_first";
                            }

                            Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         soundId,
                                                         1.0f, 0, 0, false);
                        } else {
                            // All cards are open. A fairy ticket count above the backup opens the
                            // ticket pop-up first; either way, the mail prize check comes next.
                            Db.DbManager.BackupReward backupRewardInfo = Db.Api.GetBackupReward();

                            if (Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_FAIRY) > backupRewardInfo.fairyTicketCount) { //妖精チケット獲得
                                UISprite sprite = Util.GetComponent<UISprite>(m_FairyTicketMenu.gameObject, "Sprite_Icon");
                                Util.SetSprite(sprite, "icon_item_fairy1", (UIAtlas)null);
                                UILabel nameLabel = Util.GetComponent<UILabel>(m_FairyTicketMenu.gameObject, "Label_Name");
                                Util.SetText(nameLabel, Util.GetGuiText("$scratch_016"));
                                UILabel textLabel = Util.GetComponent<UILabel>(m_FairyTicketMenu.gameObject, "Label_Text");
                                Util.SetText(textLabel, Util.GetGuiText("$scratch_017"));

                                m_FairyTicketMenu.ShowHideLayoutControl(true, false);

                                Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         "system_se_fairy_ticket",
                                                         1.0f, 0, 0, false);

                                m_Status = Status.Scratch_FairyTicket;
                            } else {
                                m_Status = Status.Scratch_MailItemCheck;
                            }
                        }
                    }
                }
                break;
            // Waits the same 0.7 s after opening, then shows the card in the shared detail window
            // with card-get settings: no back button and no scrolling until the user may act.
            case Status.Scratch_CardDetailWaitLoad:
                m_CardOpenTimer += Ixrelin.App.Api.GetDeltaTime();
                if (m_CardOpenTimer >= m_CardOpenTimeEnd) {
                    m_CardDetail = GuiManager.Instance.cardDetail;
                    m_CardDetail.IsGetCard = true;
                    m_CardDetail.IsStage = true;
                    m_CardDetail.EnableBackButton = false;
                    m_CardDetail.FadeOutColor = Color.white;
                    m_CardDetail.EnableShowLoopScroll = false;
                    bool flag = m_CardDetail.ShowCardDetail(m_NewCardItemInfo);
                    if (flag) {
                        m_Status = Status.Scratch_CardDetailBegin;
                    } else {
                        m_CardDetail = null;
                        // When ShowCardDetail fails, the card is skipped; the timer is already at
                        // its limit, so the next card opens at once.
                        m_Status = Status.Scratch_CardOpen; //展開失敗したら、カードを戻す
                    }
                }
                break;
            // When the detail resources have loaded, fades it in, stops the slot effect from
            // looping, and plays the "002" effect and the display sound at the detail window.
            case Status.Scratch_CardDetailBegin:
                if (m_CardDetail.IsLoadResource()) {
                    m_CardDetail.AutoFadeIn = true;

                    if (m_cardOpenEffect != null) {
                        Ixrelin.Effect.Api.SetEffectLoopOff(m_cardOpenEffect);
                        m_cardOpenEffect = null;
                    }

                    Ixrelin.Effect.Api.CreateInstanceArg effectCreateArg = new Ixrelin.Effect.Api.CreateInstanceArg();
                    effectCreateArg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty);
                    effectCreateArg.m_strSubResource = "m_gachacard_002";
                    effectCreateArg.m_Matrix.m_vPos = m_CardDetail.gameObject.transform.position;
                    Ixrelin.Effect.Api.EffectHandle effect = Ixrelin.Effect.Api.CreateInstance(effectCreateArg);

                    // 詳細展開時のSE
                    Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         "system_se_card_hyouzi",
                                                         1.0f, 0, 0, false);

                    m_Status = Status.Scratch_CardDetail;
                }
                break;
            // After the detail's fade ends and 0.5 s more pass, flips the slot card and picks the
            // follow-up, in this order: new class change job card, bonus count-up, "new" cut-in,
            // then either the end or the rare animation.
            case Status.Scratch_CardDetail:
                if (!m_CardDetail.IsFadeing) {
                    m_NewCardLabelTimer += Ixrelin.App.Api.GetDeltaTime();
                    if (m_NewCardLabelTimer > 0.5f) {
                        m_NewCardLabelTimer = 0.0f;

                        // The slot of the card just opened; m_ScratchIndex was already advanced.
                        int cardIndex = m_ActiveCardIndexList[m_ScratchIndex - 1];

                        m_CardBackList[cardIndex].gameObject.SetActive(false);
                        m_CardItemList[cardIndex].gameObject.SetActive(true);

                        // A new class change job card gets its own bonus title text and cut-in;
                        // any amount changes are counted after that.
                        if (m_NewCardItemInfo.JobCard != null && m_NewCardItemInfo.JobCard.isClassChangeCardNew()) {
                            GameObject titleCntObj = m_BonusMenu.GetLayoutControl("BonusTitle");
                            if (titleCntObj != null) {
                                UILabel label = Util.GetComponent<UILabel>(titleCntObj, "Label_Result", true);
                                Util.SetText(label, Util.GetGuiText("$scratch_029"));
                                UILabel label2 = Util.GetComponent<UILabel>(titleCntObj, "Label_Result2", true);
                                Util.SetText(label2, Util.GetGuiText("$scratch_030"));
                            }
                            m_Status = Status.Scratch_JobClassChange;
                        } else if (m_showStoneIndexList.Count > 0) {
                            GameObject titleCntObj = m_BonusMenu.GetLayoutControl("BonusTitle");
                            if (titleCntObj != null) {
                                UILabel label = Util.GetComponent<UILabel>(titleCntObj, "Label_Result", true);
                                Util.SetText(label, Util.GetGuiText("$scratch_008"));
                                UILabel label2 = Util.GetComponent<UILabel>(titleCntObj, "Label_Result2", true);
                                Util.SetText(label2, Util.GetGuiText("$scratch_009"));
                            }
                                m_Status = Status.Scratch_CountSeedInit;
                        } else if (m_NewCard) {
                            Ixrelin.Gui.Api.ShowCutInMessage("$scratch_019");
                            m_CardItemList[cardIndex].CardDisplayItem.IsNew = true;
                            m_Status = Status.Scratch_CardDetailWaitNew;
                        } else {
                            // With the rare icon on, the card is finished. With it off, the rare
                            // animation plays first.
                            if (m_CardDetail.ActiveList.EnableRareIcon) {
                                m_Status = Status.Scratch_CardDetailWaitEnd;
                            } else {
                                m_Status = Status.Scratch_CardClassChange;
                            }
                        }
                    }
                }
                break;
            // Plays the class change effect, sound and cut-in for a new class change job card,
            // then waits for the cut-in in the next step.
            case Status.Scratch_JobClassChange:
                {
                    Ixrelin.Effect.Api.CreateInstanceArg effectCreateArg = new Ixrelin.Effect.Api.CreateInstanceArg();
                    effectCreateArg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty);
                    effectCreateArg.m_strSubResource = "m_gachacard_003";
                    effectCreateArg.m_Matrix.m_vPos = m_CardDetail.gameObject.transform.position;
                    Ixrelin.Effect.Api.EffectHandle effect = Ixrelin.Effect.Api.CreateInstance(effectCreateArg);
                    Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         "system_se_card_hyouzi",
                                                         1.0f, 0, 0, false);

                    string noteStr = Ixrelin.Gui.Util.GetGuiText("$scratch_027").GetDisplayText();
                    Ixrelin.Gui.Api.ShowCutInMessage("$scratch_020", noteStr);

                    m_Status = Status.Scratch_WaitJobClassChange;
                }
                break;
            // Goes on when the cut-in starts hiding or is tapped while shown; amount changes are
            // counted next if there are any.
            case Status.Scratch_WaitJobClassChange:
                if (Ixrelin.Gui.GuiManager.Instance.cutInMessage.IsMessageHiding() ||
                    (Ixrelin.Gui.GuiManager.Instance.cutInMessage.IsMessageShow() && App.Api.IsButtionDown(App.InputType.InputType_TouchEmulate))) {
                    m_NewCardLabelTimer = 0.0f;
                    Ixrelin.Gui.Api.HideCutInMessage();

                    if (m_showStoneIndexList.Count > 0) {
                        m_Status = Status.Scratch_CountSeedInit;
                    } else {
                        m_Status = Status.Scratch_CardDetailWaitEnd;
                    }
                }
                break;
            // Same release rule for the "new" cut-in; afterwards the rare icon setting decides
            // between ending and the rare animation.
            case Status.Scratch_CardDetailWaitNew:
                if (Ixrelin.Gui.GuiManager.Instance.cutInMessage.IsMessageHiding() ||
                    (Ixrelin.Gui.GuiManager.Instance.cutInMessage.IsMessageShow() && App.Api.IsButtionDown(App.InputType.InputType_TouchEmulate))) {
                    m_NewCardLabelTimer = 0.0f;
                    Ixrelin.Gui.Api.HideCutInMessage();
                    if (m_CardDetail.ActiveList.EnableRareIcon) {
                        m_Status = Status.Scratch_CardDetailWaitEnd;
                    } else {
                        m_Status = Status.Scratch_CardClassChange;
                    }
                }
                break;
            // Waits until no cut-in is shown, then starts the detail's rare animation.
            case Status.Scratch_CardClassChange:
                if (Ixrelin.Gui.GuiManager.Instance.cutInMessage.IsMessageHide()) {
                    m_CardDetail.PlayRareAnim();
                    m_Status = Status.Scratch_WaitClassChange;
                }
                break;
            // After the rare animation, plays the effect and sound and shows a cut-in with the
            // sheet's rarity formatted into "$scratch_021".
            case Status.Scratch_WaitClassChange:
                if (m_CardDetail.IsFinishRareAnim()) {
                    Ixrelin.Effect.Api.CreateInstanceArg effectCreateArg = new Ixrelin.Effect.Api.CreateInstanceArg();
                    effectCreateArg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty);
                    effectCreateArg.m_strSubResource = "m_gachacard_003";
                    effectCreateArg.m_Matrix.m_vPos = m_CardDetail.gameObject.transform.position;
                    Ixrelin.Effect.Api.EffectHandle effect = Ixrelin.Effect.Api.CreateInstance(effectCreateArg);
                    Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         "system_se_card_hyouzi",
                                                         1.0f, 0, 0, false);

                    string noteStr = string.Format(Ixrelin.Gui.Util.GetGuiText("$scratch_021").GetText(),
                                m_NewCardItemInfo.Sheet.GetRarity());

                    Ixrelin.Gui.Api.ShowCutInMessage("$scratch_020", noteStr);
                    m_Status = Status.Scratch_CardDetailWaitEnd;
                }
                break;
            // Sets up up to three bonus rows from m_showStoneIndexList. Each row gets the before
            // and after amounts, name, icon and outline colour of its item, and a duration from
            // the resident setting "RewardColorStoneAnimTime" (0.5 s by default). Rows beyond the
            // list are hidden, and entries past the third are not shown.
            case Status.Scratch_CountSeedInit: {
                    m_BonusMenu.ShowHideLayoutControl(true, false);

                    Db.DbManager.BackupReward backupRewardInfo = Db.Api.GetBackupReward();

                    int[] stones = new int[] {
                        (int)Db.Api.getFireStone(),
                        (int)Db.Api.getWaterStone(),
                        (int)Db.Api.getWindStone(),
                        (int)Db.Api.getSoilStone(),
                        (int)Db.Api.getLightStone(),
                        (int)Db.Api.getDarkStone(),
                        (int)Db.Api.getCrystal(),
                        (int)Db.Api.GetParameter(Db.DbManager.ParameterType.Gill)
                    };

                    int[] backupStones = new int[] {
                        backupRewardInfo.stones[0],
                        backupRewardInfo.stones[1],
                        backupRewardInfo.stones[2],
                        backupRewardInfo.stones[3],
                        backupRewardInfo.stones[4],
                        backupRewardInfo.stones[5],
                        backupRewardInfo.crystal,
                        backupRewardInfo.gil,
                    };
                    // The five arrays here are indexed by the same item index as the amount
                    // arrays; gil, the last entry, takes the DarkMatterStone colour and the
                    // "icon_gil" icon.
                    Ixrelin.Gui.Constants.ColorStoneKind[] colorStones = new Ixrelin.Gui.Constants.ColorStoneKind[] {
                        Ixrelin.Gui.Constants.ColorStoneKind.FireStone,
                        Ixrelin.Gui.Constants.ColorStoneKind.WaterStone,
                        Ixrelin.Gui.Constants.ColorStoneKind.WindStone,
                        Ixrelin.Gui.Constants.ColorStoneKind.SoilStone,
                        Ixrelin.Gui.Constants.ColorStoneKind.LightStone,
                        Ixrelin.Gui.Constants.ColorStoneKind.DarkStone,
                        Ixrelin.Gui.Constants.ColorStoneKind.Crystal,
                        Ixrelin.Gui.Constants.ColorStoneKind.DarkMatterStone,
                    };
                    string[] stoneIcon = new string[] {
                        Util.GetStoneIcon(Ixrelin.Gui.Constants.ColorStoneKind.FireStone),
                        Util.GetStoneIcon(Ixrelin.Gui.Constants.ColorStoneKind.WaterStone),
                        Util.GetStoneIcon(Ixrelin.Gui.Constants.ColorStoneKind.WindStone),
                        Util.GetStoneIcon(Ixrelin.Gui.Constants.ColorStoneKind.SoilStone),
                        Util.GetStoneIcon(Ixrelin.Gui.Constants.ColorStoneKind.LightStone),
                        Util.GetStoneIcon(Ixrelin.Gui.Constants.ColorStoneKind.DarkStone),
                        Util.GetStoneIcon(Ixrelin.Gui.Constants.ColorStoneKind.Crystal),
                        "icon_gil",
                    };
                    string[] itemName = new string[] {
                        "$jobcard_002",
                        "$jobcard_003",
                        "$jobcard_004",
                        "$jobcard_005",
                        "$jobcard_006",
                        "$jobcard_007",
                        "$jobcard_009",
                        "$item_0002",
                    };

                    // Only three rows exist, so the per-row arrays are sized 3.
                    string[] stoneChildName = new string[] {
                        "Bonus_01", "Bonus_02", "Bonus_03"
                    };

                    m_startStones = new int[stoneChildName.Length];
                    m_endStones = new int[stoneChildName.Length];
                    m_currentStoneLabels = new UILabel[stoneChildName.Length];
                    m_rewardStoneLables = new UILabel[stoneChildName.Length];
                    m_currentTimer = new float[stoneChildName.Length];
                    m_endTime = new float[stoneChildName.Length];
                    m_isGil = new bool[stoneChildName.Length];

                    for (int i = 0; i < stoneChildName.Length; ++i) {
                        GameObject child = m_BonusMenu.GetLayoutControl(stoneChildName[i]);
                        if (i < m_showStoneIndexList.Count) {
                            child.SetActive(true);
                            int resultStoneIndex = m_showStoneIndexList[i];
                            m_startStones[i] = backupStones[resultStoneIndex];
                            m_endStones[i] = stones[resultStoneIndex];
                            // Index 7, the last of eight, is gil, and its row is formatted with
                            // GetGilStr.
                            m_isGil[i] = (resultStoneIndex == (stones.Length - 1));
                            m_currentStoneLabels[i] = Util.GetComponent<UILabel>(child, "Label_Num", false);
                            m_rewardStoneLables[i] = Util.GetComponent<UILabel>(child, "Label_Num2", false);
                            UILabel itemLabel = Util.GetComponent<UILabel>(child, "Label_Name", false);
                            UILabel bonusLabel = Util.GetComponent<UILabel>(child, "Label_Plus", false);
                            UILabel bonusLabel2 = Util.GetComponent<UILabel>(child, "Label_Bonus", false);
                            UISprite itemIcon = Util.GetComponent<UISprite>(child, "Sprite_icon", false);
                            UISprite itemIcon2 = Util.GetComponent<UISprite>(child, "Sprite_icon2", false);
                            UISprite itemIcon3 = Util.GetComponent<UISprite>(child, "Sprite_icon2", false);

                            Util.SetText(itemLabel, Util.GetGuiText(itemName[resultStoneIndex]));
                            // The extra bonus label is not used in this view.
                            bonusLabel2.enabled = false;
                            Color col = Util.GetStoneColor(colorStones[resultStoneIndex]);
                            // Outline colours take the item colour and keep each label's own
                            // alpha.
                            itemLabel.effectColor = new Color(col.r, col.g, col.b, itemLabel.effectColor.a);
                            bonusLabel.effectColor = new Color(col.r, col.g, col.b, bonusLabel.effectColor.a);
                            m_currentStoneLabels[i].effectColor = new Color(col.r, col.g, col.b, m_currentStoneLabels[i].effectColor.a);
                            m_rewardStoneLables[i].effectColor = new Color(col.r, col.g, col.b, m_rewardStoneLables[i].effectColor.a);
                            Util.SetSprite(itemIcon, stoneIcon[resultStoneIndex], null);
                            Util.SetSprite(itemIcon2, stoneIcon[resultStoneIndex], null);
                            m_currentTimer[i] = 0;
                            m_endTime[i] = Ixrelin.Field.Api.GetResidentFloat("RewardColorStoneAnimTime", 0.5f);
                        } else {
                            child.SetActive(false);
                        }
                    }
                    // The first refresh shows the starting amounts and a gain of 0 before the
                    // panel appears.
                    updateStoneInfo();
                    m_Status = Status.Scratch_CountSeedShowWait;
                }
                break;

            // When the panel has finished showing, starts the looping count-up sound and the
            // count.
            case Status.Scratch_CountSeedShowWait:
                if (m_BonusMenu.IsShowHideLoopLayoutControl(true)) {
                    m_Status = Status.Scratch_CountSeedWait;

                    m_countUpSeId = Ixrelin.Sound.Api.CreateSound(
                        Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                        Ixrelin.Sound.Api.GetSoundResourceName("Resident"),
                        "system_se_countup_loop",
                        1.0f, 0, 0, false);
                }
                updateStoneInfo();
                break;
            // Advances every row timer by the frame time. The count ends only when every row has
            // reached its duration; then the sound stops and a tap on the detail hides it through
            // __OnClickCardDetail.
            case Status.Scratch_CountSeedWait: {
                    bool isFinish = true;
                    for (int i = 0; i < m_startStones.Length; ++i) {
                        m_currentTimer[i] += Ixrelin.App.Api.GetDeltaTime();
                        if (m_currentTimer[i] < m_endTime[i]) {
                            isFinish = false;
                        }
                    }
                    if (isFinish) {
                        Ixrelin.Sound.Api.StopSound(m_countUpSeId, 100);
                        m_countUpSeId = 0;

                        m_CardDetail.m_OnClickCollisionMask.Add(m_OnClickCardDetail);
                        m_Status = Status.Scratch_CardDetailWaitEnd;
                    }
                    updateStoneInfo();
                }
                break;
            // Without bonus rows, the user gets control of the detail: back button, scrolling and
            // the main back button. With bonus rows, the tap set up in Scratch_CountSeedWait
            // closes the detail instead.
            case Status.Scratch_CardDetailWaitEnd:
                if (m_showStoneIndexList.Count == 0 && !m_CardDetail.EnableBackButton) {
                    m_CardDetail.EnableBackButton = true;
                    m_CardDetail.EnableShowLoopScroll = true;
                    m_CardDetail.ToCardScratchUserControl();
                    GuiManager.Instance.MainMenuShowHideBackButton(true);
                }
                m_Status = Status.Scratch_CardDetailWaitUserControl;
                break;
            // When the detail starts fading out, hides any cut-in and, for a new card, sets
            // new_flag on the slot card's data.
            case Status.Scratch_CardDetailWaitUserControl:
                if (m_CardDetail.IsLoadResource()) {
                    m_CardDetail.DisplayIllustlatorName = false;
                    if (m_CardDetail.IsFadeing) {
                        Ixrelin.Gui.Api.HideCutInMessage();

                        if (m_NewCard) {
                            int cardIndex = m_ActiveCardIndexList[m_ScratchIndex - 1];

                            GuiCardThumbnailList.ItemInfo info = m_CardItemList[cardIndex].itemInfo;
                            if (info.Card != null) {
                                info.Card.new_flag = true;
                            } else if (info.JobCard != null) {
                                info.JobCard.new_flag = true;
                            }
                        }

                        m_Status = Status.Scratch_CardDetailEnd;
                    }
                }
                break;
            // After the detail has unloaded and stopped fading, removes the tap hook, puts back
            // the shared window's default flags, hides and clears the bonus rows, and goes back to
            // open the next card.
            case Status.Scratch_CardDetailEnd:
                if (m_CardDetail.IsUnLoadResource() && !m_CardDetail.IsFadeing) {
                    m_CardDetail.m_OnClickCollisionMask.Remove(m_OnClickCardDetail);
                    m_CardDetail.AutoFadeIn = true;
                    m_CardDetail.IsGetCard = false;
                    m_CardDetail.EnableBackButton = true;
                    m_CardDetail.IsStage = false;
                    m_CardDetail.EnableShowLoopScroll = true;

                    GuiManager.Instance.MainMenuShowHidePlayerStatus(false);

                    // m_CardOpenTimer already passed its limit in Scratch_CardDetailWaitLoad, so
                    // the next card opens on the first frame the fade allows.
                    m_Status = Status.Scratch_CardOpen;

                    if (m_showStoneIndexList.Count > 0) {
                        m_BonusMenu.ShowHideLayoutControl(false, false);
                        m_showStoneIndexList.Clear();
                    }
                }
                break;
            // Fairy ticket pop-up: once it has finished showing, a tap hides it and goes on to the
            // mail prizes.
            case Status.Scratch_FairyTicket:
                for (int i = 0; i < m_CardItemList.Length; ++i) {
                    if (m_CardItemList[i].gameObject.activeInHierarchy) {
                        m_CardItemList[i].OnUpdate();
                    }
                }

                if (m_FairyTicketMenu.IsShowHideLoopLayoutControl(true)) {
                    if (Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate)) {
                        m_FairyTicketMenu.ShowHideLayoutControl(false, false);

                        Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                     Ixrelin.Sound.Api.GetResidentResourceName(),
                                                     "system_se_cancel_01",
                                                     1.0f, 0, 0, false);

                        m_Status = Status.Scratch_MailItemCheck;
                    }
                }
                break;
            // Waits for the pop-up to be fully hidden before reusing it. Shows mail prize
            // m_MailItemIndex if both its record and its string record exist; otherwise goes to
            // WaitResult.
            case Status.Scratch_MailItemCheck: {
                    if (m_FairyTicketMenu.IsShowHideLoopLayoutControl(false)) {
                        Ixrelin.DataSheet.BetaSheet.BetaRecord _gachaMailItemPackRecord = Ixrelin.Db.Api.GetGachaMailItem(m_MailItemIndex);
                        if (_gachaMailItemPackRecord != null) {
                            Ixrelin.DataSheet.StringRecordSheet.StringRecord _itemPackRecord = Ixrelin.DataSheet.StringRecordSheet.Find(_gachaMailItemPackRecord.GetDescription());
                            if (_itemPackRecord != null) {
                                UISprite sprite = Util.GetComponent<UISprite>(m_FairyTicketMenu.gameObject, "Sprite_Icon");
                                Util.SetSprite(sprite, _itemPackRecord.GetStringValue3(), (UIAtlas)null);
                                UILabel nameLabel = Util.GetComponent<UILabel>(m_FairyTicketMenu.gameObject, "Label_Name");
                                // The name is the item name with the record's sort order value
                                // formatted through "$scratch_012" appended.
                                Util.SetText(nameLabel, Util.GetGuiText(
                                    Util.GetGuiText(_itemPackRecord.GetStringValue1()).GetDisplayText() +
                                    string.Format(Util.GetGuiText("$scratch_012").GetText(), _gachaMailItemPackRecord.GetSortOrder())));
                                UILabel textLabel = Util.GetComponent<UILabel>(m_FairyTicketMenu.gameObject, "Label_Text");
                                Util.SetText(textLabel, Util.GetGuiText("$scratch_028"));

                                m_FairyTicketMenu.ShowHideLayoutControl(true, false);

                                Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                             Ixrelin.Sound.Api.GetResidentResourceName(),
                                                             "system_se_lucky_tousen",
                                                             1.0f, 0, 0, false);

                                m_Status = Status.Scratch_MailItemWait;
                            } else {
                                m_Status = Status.WaitResult;
                            }
                        } else {
                            m_Status = Status.WaitResult;
                        }
                    }
                }
                break;
            // Mail prize pop-up: a tap hides it, goes to the next prize index and sets automatic
            // return.
            case Status.Scratch_MailItemWait:
                for (int i = 0; i < m_CardItemList.Length; ++i) {
                    if (m_CardItemList[i].gameObject.activeInHierarchy) {
                        m_CardItemList[i].OnUpdate();
                    }
                }

                if (m_FairyTicketMenu.IsShowHideLoopLayoutControl(true)) {
                    if (Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate)) {
                        m_FairyTicketMenu.ShowHideLayoutControl(false, false);

                        Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                     Ixrelin.Sound.Api.GetResidentResourceName(),
                                                     "system_se_cancel_01",
                                                     1.0f, 0, 0, false);

                        ++m_MailItemIndex;

                        if (m_MailItemIndex < 2 /*数字テーブルの行数（カラム数じゃない）*/) {
                            m_Status = Status.Scratch_MailItemCheck;
                        } else {
                            m_Status = Status.WaitResult;
                        }
                        // Once any prize is shown, the results close right after the last pop-up
                        // without another tap.
                        m_CardOpenAutoReturn = true;
                    }
                }
                break;
            // A tap, or automatic return, closes the results, drops the reward backup, refreshes
            // counts and buttons, and returns to selection. The cancel sound plays only for a tap.
            case Status.WaitResult:
                for (int i = 0; i < m_CardItemList.Length; ++i) {
                    if (m_CardItemList[i].gameObject.activeInHierarchy) {
                        m_CardItemList[i].OnUpdate();
                    }
                }

                if (Ixrelin.App.Api.IsButtionDown(Ixrelin.App.InputType.InputType_TouchEmulate) || m_CardOpenAutoReturn) {
                    m_ResultMenu.ShowHideLayoutControl(false, false);

                    Ixrelin.Db.Api.RemoveBackupReward();
                    updateTickeNumDisplay();
                    updateButtonMenu();
                    _setMenuMode(MenuMode.Mode_Common);

                    if (!m_CardOpenAutoReturn) {
                        Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                     Ixrelin.Sound.Api.GetResidentResourceName(),
                                                     "system_se_cancel_01",
                                                     1.0f, 0, 0, false);
                    }

                    m_Status = Status.WaitSelect;
                }
                break;
            // Polls the "too many cards" box; any result other than -1 opens the card tab and
            // returns to selection.
            case Status.Scratch_OverCard:
                int ms2 = Ixrelin.Gui.Util.CheckMessageBox(ref m_MsgHandle,
                                   "$msg_title_009",
                                   "$field_msg_007",
                                   GuiMessageBox.Buttons.FromText,
                                   GuiMessageBox.Skin.Default,
                                   false,
                                   null,
                                   Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in);
                if (ms2 != -1) {
                    GuiManager.Instance.MainMenuTabOpen(GuiMainMenu.TabKind.Card);
                    m_Status = Status.WaitSelect;
                }
                break;
        }

        // カメラ更新
        if (m_menuCamera != null) {
            // Camera update. An _Init state sets a fixed target pose and motion once; Idle_Common
            // turns eye and aim around the pivot. The camera then gets either the blend from the
            // start pose toward the target or the target itself.
            switch (m_CameraStatus) {
                // Selection pose: eye 22 units in front of the pivot, level with it.
                case CameraStatus.Idle_Common_Init: {
                        m_camCenter = new Vector3(0, -3.3f, 0);
                        m_currentAim = new Vector3(0, -3.3f, 0);
                        m_currentEye = new Vector3(0, -3.3f, -22);
                        m_currentFov = 52.95f;
                        m_currentRoll = 0;
                        m_CameraStatus = CameraStatus.Idle_Common;

                        if (m_ScratcherActor != null) {
                            m_ScratcherActor.PlayAction_Smooth("z_idle1");
                        }
                    }
                    break;

                // Turns eye and aim by -9 degrees per second around the vertical axis through the
                // pivot, so one full circle takes 360 / 9 = 40 s.
                case CameraStatus.Idle_Common: {
                        float deltaTime = Ixrelin.App.Api.GetDeltaTime();
                        Quaternion q;

                        q = Quaternion.Euler(0, -9 * deltaTime, 0);
                        var camdiff = m_currentEye - m_camCenter;
                        camdiff = q * camdiff;
                        m_currentEye = camdiff + m_camCenter;

                        q = Quaternion.Euler(0, -9 * deltaTime, 0);
                        var aimdiff = m_currentAim - m_camCenter;
                        aimdiff = q * aimdiff;
                        m_currentAim = aimdiff + m_camCenter;
                    }
                    break;

                // Pose before the cut scene; the motion chosen in Scratch_Wait loops here.
                case CameraStatus.Idle_OnScratch_Init: {
                        m_currentAim = new Vector3(0, -0.5f, 3.5f);
                        m_currentEye = new Vector3(0, -0.5f, -14.5f);
                        m_currentFov = 63.8f;
                        m_currentRoll = 0;
                        m_CameraStatus = CameraStatus.Idle_OnScratch;

                        if (m_ScratcherActor != null) {
                            m_ScratcherActor.PlayAction_Loop(m_scratchMotionName);
                        }
                    }
                    break;

                case CameraStatus.Idle_OnScratch: {
                    }
                    break;

                // Event pose, 4 units closer than the scratch pose.
                case CameraStatus.Idle_OnEvent_Init: {
                        m_currentAim = new Vector3(0, -0.5f, 3.5f);
                        m_currentEye = new Vector3(0, -0.5f, -10.5f);
                        m_currentFov = 63.8f;
                        m_currentRoll = 0;
                        m_CameraStatus = CameraStatus.Idle_OnEvent;

                        if (m_ScratcherActor != null) {
                            m_ScratcherActor.PlayAction_Loop("z_exidle1");
                        }
                    }
                    break;

                case CameraStatus.Idle_OnEvent: {
                    }
                    break;

                default:
                    break;
            }

            // Blend ratio is elapsed over duration, for example 0.25 s into a 1 s blend gives
            // 0.25. A zero duration blends at ratio 1, and the blend ends on the frame the ratio
            // reaches 1.
            if (m_interp) {
                m_interpSec += Ixrelin.App.Api.GetDeltaTime();

                Vector3 blendAim = Vector3.zero;
                Vector3 blendEye = Vector3.zero;
                float blendFov = 0;
                float blendRoll = 0;

                float radioRate = 1;
                if (m_interpEndSec != 0) {
                    radioRate = m_interpSec / m_interpEndSec;
                }
                if (radioRate >= 1) {
                    m_interp = false;
                }

                Ixrelin.Field.CameraSequence.BlendCamera(ref blendEye, ref blendAim, ref blendFov, ref blendRoll,
                        m_interpAim, m_interpEye, m_interpFov, m_interpRoll,
                        m_currentAim, m_currentEye, m_currentFov, m_currentRoll,
                        radioRate, Ixrelin.Field.CameraSequence.BlendType.Curve, Vector3.zero, Vector3.zero, 0f, 0f, Vector3.zero, Vector3.zero, 0f, 0f);

                m_menuCamera.fieldOfView = blendFov;
                m_menuCamera.SetCamera(blendAim, blendEye, blendRoll);
            } else {
                m_menuCamera.fieldOfView = m_currentFov;
                m_menuCamera.SetCamera(m_currentEye, m_currentAim, m_currentRoll);
            }
        }
    }

    /// <summary>
    /// Tap hook added during the bonus count-up; hiding the detail starts the fade that
    /// Scratch_CardDetailWaitUserControl waits for.
    /// </summary>
    private void __OnClickCardDetail() {
        if (m_CardDetail) {
            m_CardDetail.HideCardDetail();
        }
    }

    // 召喚ボタン押下
    private void __OnClickScratchButton() {
        // Draw button click: maps the pressed button's parent to a slot key, selects that draw,
        // clears the per-click confirmations and starts Scratch_Ask, with WaitSelect as the step
        // to go back to.
        if (_IsUserDisable()) {
            return;
        }

        GameObject o = UICamera.currentTouch.pressed;
        GameObject onp_btn = o.transform.parent.gameObject;

        string[] nameNode = onp_btn.name.Split(':');
        Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickScratchButton() name: " + onp_btn.name);

        // The key is the last ':'-separated part of the parent's name, or the whole name if it has
        // no ':'. It must match a slot name used in updateButtonMenu.
        string index = nameNode[nameNode.Length - 1];

        // On a missing key, TryGetValue stores null, and Scratch_Ask then finds no record and goes
        // back.
        m_GachaSetDic.TryGetValue(index, out m_SelectedGachaSet);
        m_GachaEntryDic.TryGetValue(index, out m_SelectedGachaEntry);

        m_CheckFriendTicketWarning = true;
        m_BenefitItemChecked = false;

        m_Status = Status.Scratch_Ask;
        m_StatusMemo = Status.WaitSelect;

        Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         "system_se_decision_01",
                                                         1.0f, 0, 0, false);
    }

    /// <summary>
    /// Detail button click: selects the slot's draw the same way. For a URL draw it opens the
    /// record's URL and stays in selection; otherwise it hides the list and loads the detail view.
    /// </summary>
    private void __OnClickDetailButton() {
        if (_IsUserDisable()) {
            return;
        }

        GameObject o = UICamera.currentTouch.pressed;
        GameObject onp_btn = o.transform.parent.gameObject;

        string[] nameNode = onp_btn.name.Split(':');
        Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickScratchButton() name: " + onp_btn.name);

        string index = nameNode[nameNode.Length - 1];

        m_GachaSetDic.TryGetValue(index, out m_SelectedGachaSet);
        m_GachaEntryDic.TryGetValue(index, out m_SelectedGachaEntry);

        //URLガチャの時
        if (Db.Api.IsGachaURL()) {
            //候補エラー防止として、NULLチェック
            Ixrelin.DataSheet.RecordSheetOne2.SheetRecord _rec;
            _rec = Ixrelin.DataSheet.RecordSheetOne2.Find(m_SelectedGachaSet);

            if (_rec != null) {
                // The URL opens only when the record exists.
                Application.OpenURL(_rec.GetUrl()); 
            }
            return;
        }

        m_ButtonMenu.ShowHideLayoutControl(false, false);

        m_Status = Status.WaitDetailLoad;
        m_StatusMemo = Status.WaitSelect_Detail;
    }

    /// <summary>
    /// Draw button inside the detail view: the draw selected by __OnClickDetailButton is used as
    /// is. m_StatusMemo stays WaitSelect_Detail, so cancelling returns to the detail view.
    /// </summary>
    private void __OnClickDetailScratchButton() {
        if (_IsUserDisable()) {
            return;
        }

        GameObject o = UICamera.currentTouch.pressed;
        GameObject onp_btn = o.transform.parent.gameObject;

        Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickScratchButton() name: " + onp_btn.name);
        // The detail view's back button is hidden for the whole draw.
        GuiManager.Instance.MainMenuShowHideBackButton(false);

        m_CheckFriendTicketWarning = true;
        m_BenefitItemChecked = false;

        m_Status = Status.Scratch_Ask;

        Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui,
                                                         Ixrelin.Sound.Api.GetResidentResourceName(),
                                                         "system_se_decision_01",
                                                         1.0f, 0, 0, false);
    }

    /// <summary>
    /// Starts a blend from the camera's present pose to m_current over interpSec seconds. If a
    /// blend is already running, its start becomes the mid-blend pose so the camera does not jump.
    /// A duration of 0 or less cancels blending, and nothing happens without a camera.
    /// </summary>
    private void _setCameraInterp(float interpSec, CameraSequence.BlendType blendType = CameraSequence.BlendType.Curve) {
        if (interpSec > 0) {
            if (m_menuCamera != null) {
                // The mid-blend pose is computed at the running blend's ratio, then becomes the
                // new start.
                if (m_interp) {
                    float radioRate = 1;
                    if (m_interpEndSec != 0) {
                        radioRate = m_interpSec / m_interpEndSec;
                    }

                    Ixrelin.Field.CameraSequence.BlendCamera(ref m_interpAim, ref m_interpEye, ref m_interpFov, ref m_interpRoll,
                            m_interpAim, m_interpEye, m_interpFov, m_interpRoll,
                            m_currentAim, m_currentEye, m_currentFov, m_currentRoll,
                            radioRate, blendType, Vector3.zero, Vector3.zero, 0f, 0f, Vector3.zero, Vector3.zero, 0f, 0f);
                } else {
                    // No blend running: starts from the target pose of the last frame.
                    m_interpEye = m_currentEye;
                    m_interpAim = m_currentAim;
                    m_interpFov = m_currentFov;
                    m_interpRoll = m_currentRoll;
                }

                m_interp = true;
                m_interpSec = 0;
                m_interpEndSec = interpSec;
            }
        } else {
            m_interp = false;
        }
    }

    /// <summary>
    /// Switches the screen layout and camera for a menu mode. The camera blend and pose reset run
    /// only when the mode changes or force is set; the layout show and hide calls run every time
    /// and only act on layouts in the wrong state.
    /// </summary>
    private void _setMenuMode(MenuMode mode, bool force = false) {
        // force lets Scratch_CutWait reset the event pose while already in Mode_OnEvent.
        bool changed = (mode != m_menuMode || force);

        switch (mode) {
            case MenuMode.Mode_Common:
                if (changed) {
                    _setCameraInterp(1.0f, CameraSequence.BlendType.Curve);
                    m_CameraStatus = CameraStatus.Idle_Common_Init;
                }

                // Selection shows the buttons, title and player status, and hides the detail view.
                if (!m_ButtonMenu.gameObject.activeInHierarchy) {
                    m_ButtonMenu.ShowHideLayoutControl(true, false);
                }

                if (!m_TitleMenu.gameObject.activeInHierarchy) {
                    m_TitleMenu.ShowHideLayoutControl(true, false);
                }

                if (m_DetailMenu.gameObject.activeInHierarchy) {
                    m_DetailMenu.ShowHideLayoutControl(false, false);
                }
                GuiManager.Instance.MainMenuShowHidePlayerStatus(true);
                break;

            case MenuMode.Mode_OnScratch:
                if (changed) {
                    _setCameraInterp(1.0f, CameraSequence.BlendType.Curve);
                    m_CameraStatus = CameraStatus.Idle_OnScratch_Init;
                }

                if (m_ButtonMenu.gameObject.activeInHierarchy) {
                    m_ButtonMenu.ShowHideLayoutControl(false, false);
                }

                if (m_DetailMenu.gameObject.activeInHierarchy) {
                    m_DetailMenu.ShowHideLayoutControl(false, false);
                }

                if (m_TitleMenu.gameObject.activeInHierarchy) {
                    m_TitleMenu.ShowHideLayoutControl(false, false);
                }
                GuiManager.Instance.MainMenuShowHidePlayerStatus(false);
                break;

            case MenuMode.Mode_OnEvent:
                if (changed) {
                    // The move into the event pose uses an ease-out blend; the other two modes use
                    // Curve.
                    _setCameraInterp(1.0f, CameraSequence.BlendType.EaseOut);
                    m_CameraStatus = CameraStatus.Idle_OnEvent_Init;
                }

                if (m_ButtonMenu.gameObject.activeInHierarchy) {
                    m_ButtonMenu.ShowHideLayoutControl(false, false);
                }

                if (m_DetailMenu.gameObject.activeInHierarchy) {
                    m_DetailMenu.ShowHideLayoutControl(false, false);
                }

                if (m_TitleMenu.gameObject.activeInHierarchy) {
                    m_TitleMenu.ShowHideLayoutControl(false, false);
                }
                GuiManager.Instance.MainMenuShowHidePlayerStatus(false);
                break;
        }

        // Stored last so the change test above compares with the previous mode.
        m_menuMode = mode;
    }

    /// <summary>
    /// Returns the draw button of the first slot, or null when the button list or that slot does
    /// not exist.
    /// </summary>
    public GameObject GetNormalButtonObject() {
        if (m_ButtonMenu != null) {
            GameObject go = m_ButtonMenu.GetLayoutControl("Button_01");
            if (go) {
                UIButton button = Util.GetComponent<UIButton>(go, "Button");
                return button.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// True only while waiting for a draw selection.
    /// </summary>
    public bool IsShowForTutorial() {
        return (m_Status == Status.WaitSelect);
    }

    /// <summary>
    /// True only while the user controls a revealed card's detail view.
    /// </summary>
    public bool IsDetailForTutorial() {
        return (m_Status == Status.Scratch_CardDetailWaitUserControl);
    }

    /// <summary>
    /// Read-only access to the cut effects; they are null outside the span from Scratch_CutBegin to
    /// the end of the cinema.
    /// </summary>
    public Ixrelin.Effect.Api.EffectHandle CutEffectMain {
        get { return m_cutEffectMain; }
    }

    public Ixrelin.Effect.Api.EffectHandle CutEffectLeaf {
        get { return m_cutEffectLeaf; }
    }

    public Ixrelin.Effect.Api.EffectHandle CutEffectFil {
        get { return m_cutEffectFil; }
    }
};
