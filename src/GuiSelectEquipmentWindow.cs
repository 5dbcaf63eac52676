/**
 * @file	GuiSelectEquipmentWindow.cs
 * @brief	ギル・ジョブ・武器・モンスターを選ぶ為のリスト.
 * @date	2015/08/24
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using Api = Ixrelin.Gui.Api;

/// <summary>
/// ギル・ジョブ・武器・モンスターを選ぶ為のリスト
/// </summary>
public class GuiSelectEquipmentWindow : GuiBaseWindow
{
	/// <summary>
	/// Toggle group shared by the job-medal toggles; UIToggle treats toggles with the same nonzero
	/// group as radio buttons, so turning one on turns the other off.
	/// </summary>
	const int JOB_MEDAL_TOGGLE_GROUP = 101;
	/// <summary>
	/// Index into m_JobMedalToggles of the toggle meaning "enabled"; index 0 is taken as "disabled"
	/// by _OnShowHide and __OnJobMedalClick.
	/// </summary>
	const int JOB_MEDAL_ENABLE_TOGGLE_INDEX = 1;

	/// <summary>
	/// Init until _InitFunc has built every control, then Idle; OnUpdate does nothing in Init.
	/// </summary>
	private enum Status
	{
		Init,
		Idle,
	}

	public bool IsOK { get { return m_bIsOK; } }

	// 地味に styp, entityを無くした時の事を想定し、m_CurrentIdを残しておく
	// entityから引いてくると油断してると呼びつづける事になる
	int		m_InitAtlasId = -1;
	/// <summary>
	/// Key of the record shown in the preview, so Select can skip a repeat of the same record
	/// unless forced.
	/// </summary>
	string	m_CurrentId = string.Empty;
	/// <summary>
	/// Max until Create assigns the real kind; Create's switch and _InitFunc copy it into the list.
	/// </summary>
	GuiEquipmentList.Kind	m_Kind = GuiEquipmentList.Kind.Max;

	// estDatasheetの切替で影響を及ぼすモノ達
	public GuiEquipmentList			m_EquipmentList;
	Status							m_Status;
	UILabel							m_LabelTitle;
	UILabel							m_LabelListTitle;
	UILabel							m_LabelName;
	UILabel							m_LabelHelp;
	UILabel							m_LabelCount;

	// カスタム情報
	bool							m_bIsOK;
	// 装備項目
	GuiEquipmentList.EquipmentItem	m_EquipItem;
	/// <summary>
	/// Null until the first Select; OnUpdate uses it as the sign that the preview card has content
	/// to update.
	/// </summary>
	GuiEquipmentList.EquipmentItemInfo	m_EquipItemInfo;
	// 装備切替Tab
    GuiBaseList.LeftRightArrow?                     m_LeftRightArrow;
    GuiAutoAbilityList.AbilityDisplayItem           m_AutoAbility;
    GuiEquipmentAutoAbilityTab                      m_EquipmentAutoAbilityTab;

    WindowSkin      m_WindowSkin;
    ButtonSkin[]    m_ButtonSkins = new ButtonSkin[2];


    // ジョブメダル
    GameObject      m_JobMedalObj;
    UIToggle[]      m_JobMedalToggles;
    /// <summary>
    /// Set true around code that changes m_JobMedalToggles values itself, so __OnJobMedalClick
    /// ignores those onChange calls and does not write to the database.
    /// </summary>
    bool            m_JobMedalToggleInit;
    /// <summary>
    /// Copied from the job card's jobMaster flag in SetUp; _OnShowHide syncs the medal toggles only
    /// when it is set.
    /// </summary>
    bool            m_bIsJobMedal;

	/// <summary>
	/// クリックイベント.
	/// </summary>
	public List<EventDelegate> m_SelectEvent = new List<EventDelegate>();
	/// <summary>
	/// Fired by _OnEquipButtonClick after m_bIsOK is set, so listeners can read IsOK to tell OK
	/// from Cancel.
	/// </summary>
	public List<EventDelegate> m_DecideEvent = new List<EventDelegate>();

	/// <summary>
	/// Fired after a user-driven medal toggle change has been saved.
	/// </summary>
	public List<EventDelegate> m_JobMedalToggleEvent = new List<EventDelegate>();

	public const int MAX_WEAPON_AUTO_ABILITY = 3;


	/// <summary>
	/// 生成
	/// </summary>
	static public GuiSelectEquipmentWindow Create(GuiProduct parent, GuiEquipmentList.Kind kind)
	{
		// Weapon and Fairy have their own layouts; every other kind, Job included, falls to the
		// job layout.
		GuiManager.ResidentResource layout = GuiManager.ResidentResource.Max;
		switch (kind)
		{
		case GuiEquipmentList.Kind.Weapon:	layout = GuiManager.ResidentResource.g_LayoutSelectWeapon;		break;
		case GuiEquipmentList.Kind.Fairy:	layout = GuiManager.ResidentResource.g_LayoutSelectFairy;		break;
		default:							layout = GuiManager.ResidentResource.g_LayoutSelectJob;			break;	// 他はジョブリスト扱い 
		}
		GameObject obj = parent.CreateControl(GuiManager.ResourcePack.ResidentPack, layout, null, new GuiProduct.CreateControlInstanceArg(parent.gameObject, 0));
		GuiSelectEquipmentWindow handle = null;
		// If the layout could not be created, null is returned and no component is added, so
		// callers must check the result.
		if (obj)
		{
			handle = obj.AddComponent<GuiSelectEquipmentWindow>();
			handle.m_Kind = kind;
			handle._Init(parent);
		}
		return handle;
	}


	/// <summary>
	/// 初期化処理
	/// </summary>
	private void _Init(GuiProduct parent)
	{
		_Init();
		// Set after the base _Init; the built controls are filled in later by the _InitFunc
		// coroutine, not here.
		m_SkipStartHide = true;
	}


	/// <summary>
	/// リスト項目のサムネイル画像が消えるので、StartにRefreshThumbを持たせる
	/// </summary>
	public IEnumerator _InitFunc()
	{
		GameObject proxy10, proxy;
		proxy10 = gameObject;	// _Initの親の中にあるモノ専用, foreachで殺されるので、いちいち覚えておく
		GuiProduct cmp = Cmp;
		cmp.HideLayoutAutoDeActive = true;
		if (proxy10)
		{
            UISprite windowSprite = null;

            // ウィンドウ
            proxy = cmp.GetLayoutControl("window01");
            if (proxy)
            {
                m_WindowSkin = new WindowSkin(proxy);

				windowSprite = Util.GetComponent<UISprite>(proxy, "UISlicedSprite_window");
                m_LabelTitle = proxy.GetComponentInChildren<UILabel>();
            }

			// ウィンドウ内リストヘッダー
			proxy = cmp.GetLayoutControl("listtitle");
			if (proxy)
			{
				m_LabelListTitle = proxy.GetComponentInChildren<UILabel>();
			}

			// 選択項目表示フレーム
			proxy = (GameObject)cmp.GetLayoutControl("CardFrame");
			GuiCardThumbnailList.Item item = new GuiCardThumbnailList.Item(0);
			item.Create(proxy, proxy);
			m_EquipItem = new GuiEquipmentList.EquipmentItem(item);

			// Each IsStep check may yield a frame and restart the shared init timer, so building
			// the window is spread over several frames rather than done in one.
			if (Util.s_InitTimer.IsStep("GuiSelectEquipmentWindow 1"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}

            // タイトル表示
            proxy = cmp.GetLayoutControl("jobdisplay");
            if (proxy)
            {
                m_LabelName = Util.GetComponent<UILabel>(proxy, "Label_Name");
                m_LabelHelp = Util.GetComponent<UILabel>(proxy, "Label_Help");
                m_LabelCount = Util.GetComponent<UILabel>(proxy, "Label_Num");
            }

			// ウィンドウ内リストヘッダー2
			proxy = cmp.GetLayoutControl("listtitle2");
			if(proxy)
			{
				UILabel labelListTitle2 = proxy.GetComponentInChildren<UILabel>();
				Util.SetText(labelListTitle2, Util.GetGuiText("$card_deck_005"));
			}


			proxy = cmp.GetLayoutControl("Ability");
			if(proxy)
			{
				m_AutoAbility = new GuiAutoAbilityList.AbilityDisplayItem(proxy);
			}
			proxy = cmp.GetLayoutControl("AbilityTab");
			if(proxy)
			{
				m_EquipmentAutoAbilityTab = new GuiEquipmentAutoAbilityTab();
				m_EquipmentAutoAbilityTab.Create(this, m_AutoAbility, proxy);
			}

			if (Util.s_InitTimer.IsStep("GuiSelectEquipmentWindow 2"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}

			// 左右の装備切替ボタン
			proxy = (GameObject)cmp.GetLayoutControl("Arrow");
			if (proxy)
			{
				m_LeftRightArrow = new GuiBaseList.LeftRightArrow(proxy);
			}

			// 装備変更OKボタン
			proxy = (GameObject)cmp.GetLayoutControl("OKButton");
			if (proxy)
			{
				var buttonObj = Util.SetUpButton(proxy, this.gameObject, "__OnEquipOKButtonClick", "$sys_answer_01", "Button");
				m_ButtonSkins[0] = new ButtonSkin(buttonObj, true);
			}

			// 装備変更キャンセルボタン
			proxy = (GameObject)cmp.GetLayoutControl("CancelButton");
			if (proxy)
			{
				var buttonObj = Util.SetUpButton(proxy, this.gameObject, "__OnEquipCancelButtonClick", "$sys_cancel", "Button");
				m_ButtonSkins[1] = new ButtonSkin(buttonObj, true);
			}

			// メダル設定モード
			proxy = (GameObject)cmp.GetLayoutControl("MedalButton");
			if (proxy)
			{
				m_JobMedalObj = proxy;
				// Passing true also collects toggles on inactive children.
				m_JobMedalToggles = proxy.GetComponentsInChildren<UIToggle>(true);
				// Held true while handlers are attached so any onChange raised during setup is
				// ignored.
				m_JobMedalToggleInit = true;
				for (int i=0; i<m_JobMedalToggles.Length; ++i)
				{
					m_JobMedalToggles[i].group = JOB_MEDAL_TOGGLE_GROUP;
					m_JobMedalToggles[i].onChange.Add(new EventDelegate(__OnJobMedalClick));
				}
                m_JobMedalToggleInit = false;
			}

			if (Util.s_InitTimer.IsStep("GuiSelectEquipmentWindow 3"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}


            // BoxColliderがあるとスクロールしてしまい、ボタンが押しにくい
			proxy = cmp.GetLayoutControl("Scroll01");
			if (proxy)
			{
				GameObject obj = Util.FindAllChildrenGameObject(proxy, "BackGround");
				var col = obj.GetComponent<BoxCollider>();
				if (col) Destroy(col);
			}

			if (Util.s_InitTimer.IsStep("GuiSelectEquipmentWindow 4"))
			{
				yield return null;
				Util.s_InitTimer.Start();
			}


            // 装備リスト
            m_EquipmentList = gameObject.AddComponent<GuiEquipmentList>();
            m_EquipmentList.SetWindowSprite(windowSprite);

            m_EquipmentList.kind = m_Kind;
            var initList = m_EquipmentList._Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString()));
            // The list's own creation coroutine is stepped here, yielding one frame per step until
            // it finishes.
            while(initList.MoveNext())
            { yield return null; }
			m_EquipmentList.m_OnClickButton.Add(new EventDelegate(this, "__OnEquipmentClick"));
			// Idle is only reached after the list exists and its click handler is attached.
			m_Status = Status.Idle;
			cmp = null;
		}
	}


	/// <summary>
	///  更新
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		switch (m_Status)
		{
			case Status.Init:			break;
			case Status.Idle:
			// Only after Select has built the preview is the preview card's item updated each
			// frame.
			if (m_EquipItemInfo != null)
			{
				m_EquipItem.m_Item.OnUpdate();
			}
			break;
		}
	}


	/// <summary>
	/// 開始・終了エフェクト
	/// </summary>
	protected override void _OnShowHide(bool bIsShow)
	{
		base._OnShowHide(bIsShow);
		
		if (bIsShow)
		{
            // メダル設定
            if (m_Kind == GuiEquipmentList.Kind.Job)
            {
                // Runs each time the window is shown, so the toggles reflect the stored setting
                // for the current deck even if it changed while hidden.
                if (m_bIsJobMedal && m_JobMedalObj != null)
                {
                    int deck = GuiCardDeckList.GetCurrentDeck();

                    bool isEnable = Ixrelin.Db.Api.GetJobMasterEnable(deck);
                    m_JobMedalToggleInit = true;
                    // Enabled selects toggle 1, disabled toggle 0; the group clears the other one.
                    // The guard flag stops this from being saved back.
                    m_JobMedalToggles[isEnable ? JOB_MEDAL_ENABLE_TOGGLE_INDEX : 0].value = true;
                    m_JobMedalToggleInit = false;
                }
            }
		}
	}

	#region ============ ゲッターメソッド(GetVisit系のみパスを受け取る事が可能)
	#endregion

	#region ============ セッターメソッド
	#endregion

	#region ============ 内部メソッド(Private系)
	#endregion

	#region ============ 外部メソッド(Public系)
    void __OnEquipmentClick()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnEquipmentClick" : string.Empty);
        GuiEquipmentList.EquipmentItem item = m_EquipmentList.GetSelectItem();
        GuiEquipmentList.EquipmentItemInfo info = item.m_Info;
        // Slots with no record are ignored: no new-icon clearing, sound or select event.
        if (info.m_Data == null) return;
        string key = info.m_Data.GetKey();
        switch (m_EquipmentList.kind)
        {
            case GuiEquipmentList.Kind.Job: Ixrelin.Db.Api.ClearJobNewIcon(GuiCardDeckList.GetCurrentDeck(), key); break;
            // For weapons the new flag is kept per job type, taken from the group of the current
            // deck's job card.
            case GuiEquipmentList.Kind.Weapon: Ixrelin.Db.Api.ClearWeaponNewIcon((Ixrelin.Db.Api.JOB_TYPE)Util.GetJobCard(GuiCardDeckList.GetCurrentDeck()).getJobCard().GetGroup(), key); break;
            case GuiEquipmentList.Kind.Fairy: Ixrelin.Db.Api.ClearFairyNewIcon(key); break;
        }
        // リストは解除しない
        item.m_Item.CardDisplayItem.IsNew = false;
        // Refreshes the main menu badge counts after the new flag was cleared.
        GuiManager.Instance.MainMenuUpdateTabBadge();

        Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);

        if (EventDelegate.IsValid(m_SelectEvent))
        {
            EventDelegate.Execute(m_SelectEvent);
        }
    }

	/// <summary>
	/// 装備変更ボタンクリック.
	/// </summary>
	void __OnEquipOKButtonClick() {
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnEquipOKButtonClick" : string.Empty);
		_OnEquipButtonClick(true);
	}


	/// <summary>
	/// 装備キャンセルボタンクリック.
	/// </summary>
	void __OnEquipCancelButtonClick() {
		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnEquipCancelButtonClick" : string.Empty);
		_OnEquipButtonClick(false);
	}

	void _OnEquipButtonClick(bool bIsOk){
		Util.PlayDecideSE(bIsOk);

        // Stored before m_DecideEvent runs so handlers can read IsOK.
        m_bIsOK = bIsOk;

		// イベントに追加されたら、EventDelegate.Execute()を実行する
		if (EventDelegate.IsValid(m_DecideEvent))
		{
			EventDelegate.Execute(m_DecideEvent);
		}
	}



	
	/// <summary>
	/// メダル設定切り替え
	/// </summary>
	void __OnJobMedalClick()
	{
        if (m_JobMedalToggleInit)
		{
		    return;
		}
        
		// Only touch-driven changes are handled; a change with no current touch returns here.
		bool b0 = (UICamera.currentTouch != null);
		if (!b0)
		{
			return;
		}

        // The group raises onChange for the toggle being turned off as well; only the one turning
        // on carries on, so each change is saved once.
        if (!UIToggle.current.value)
        {
            return;
        }

		Util.ConsoleLog(MainLoop.IsTTY() ? "__OnJobMedalClick": string.Empty);
		int deck = GuiCardDeckList.GetCurrentDeck();
        // True only when toggle index 1 is the one turned on, for example when the user taps
        // toggle 1.
        var isEnable = UIToggle.current == m_JobMedalToggles[JOB_MEDAL_ENABLE_TOGGLE_INDEX];
        Ixrelin.Db.Api.SetJobMasterEnable(deck, isEnable);

		// イベントに追加されたら、EventDelegate.Execute()を実行する
		if (EventDelegate.IsValid(m_JobMedalToggleEvent))
		{
			EventDelegate.Execute(m_JobMedalToggleEvent);
		}
		Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
        
	}



			

	/// <summary>
	/// 設定
	/// </summary>
	public void SetUp(GuiEquipmentList.Kind kind) {

		string proxyWinTitle, proxyListTitle;
		// These stay false for Fairy and default kinds, so those lookups use the main deck's
		// equipment.
		bool isSubDeck = false, isPartyDeck = false, isJobMaster = false;
		int deckId = -1;

		m_EquipmentList.kind	= kind;
		// Rebuilt before titles and selection so SetActiveIndex below indexes the list of the new
		// kind.
		m_EquipmentList.ReBuild(true);
		m_EquipmentList.leftRightArrow = m_LeftRightArrow;

        switch (kind)
        {
            // ジョブ変更
            case GuiEquipmentList.Kind.Job:
                isSubDeck	= GuiCardDeckList.IsSubDeck();
                isPartyDeck = GuiCardDeckList.IsPartyDeck();
                proxyWinTitle  = "$card_deck_015";
                proxyListTitle = "$card_deck_016";
                deckId = GuiCardDeckList.GetCurrentDeck();
                // Only the Job kind can turn on medal mode; other kinds leave isJobMaster false
                // and hide the medal buttons.
                isJobMaster	= Util.GetJobCard(GuiCardDeckList.GetCurrentDeck()).jobMaster;
                break;

            // 武器
            case GuiEquipmentList.Kind.Weapon:
                isSubDeck	= GuiCardDeckList.IsSubDeck();
                isPartyDeck = GuiCardDeckList.IsPartyDeck();
                proxyWinTitle  = "$card_deck_017";
                proxyListTitle = "$card_deck_018";
				// Only weapons refresh the ability tab colors with the deck skin here.
				m_EquipmentAutoAbilityTab.SetDeckSkin();
				break;

            // モンスター
            case GuiEquipmentList.Kind.Fairy:
                proxyWinTitle  = "$user_name_008";
                proxyListTitle = "$user_name_009";
                break;

            default:
                proxyWinTitle  = string.Empty;
                proxyListTitle = string.Empty;
                break;
        }

        // 見た目
        m_WindowSkin.SetDeckSkin();
        m_ButtonSkins[0].SetDeckSkin();
        m_ButtonSkins[1].SetDeckSkin();

        // メダル設定モード切り替え
        m_bIsJobMedal = isJobMaster;
        Util.SetActive(m_JobMedalObj, isJobMaster);

        // 文字描画
		Util.SetText(m_LabelTitle,  Util.GetGuiText(proxyWinTitle));
		Util.SetText(m_LabelListTitle,  Util.GetGuiText(proxyListTitle));

        // 装備データ
        HashedSheet.HashedRecord data = Ixrelin.Db.Api.GetEquipmentDatasheetElem(m_EquipmentList.EquipType, isSubDeck, isPartyDeck);
        // Forced so labels, ability and preview refresh even when m_CurrentId already matches this
        // key.
        Select(data, true);

        // リスト項目と同じデータならリストを選択状態にする
        int index = 0;
        for (int i = 0; i < m_EquipmentList.ItemCount; ++i)
        {
            var info = m_EquipmentList.GetItemInfo(i) as GuiEquipmentList.ItemInfo;
            // Each list row holds several entries; break leaves only this inner loop, so the outer
            // loop goes on and a later matching row would replace index.
            for (int j = 0; j < info.m_ItemInfoArray.Length; ++j)
            {
                GuiEquipmentList.EquipmentItemInfo item = info.m_ItemInfoArray[j];
                if (item.m_Data != null &&
                    data != null &&
                    item.m_Data.GetKey() == data.GetKey())
                {
                    index = i;
                    break;
                }
            }
        }

        // リストコントロールルールでは 下にあるものが上にスルーされて透過するので、こうしておく
        m_EquipmentList.SetActiveIndex(index);
    }

	/// <summary>
	/// 項目を選択する
	/// </summary>
	public void Select(HashedSheet.HashedRecord data, bool bIsForce = false)
	{
		if(data == null)
		{
			Util.ConsoleLogError(MainLoop.IsTTY() ? "GuiSelectEquipmentWindow.Select data is null!" : string.Empty);
			return;
		}

		// A repeat of the shown key is skipped unless forced, e.g. clicking the item already
		// shown.
		if(!bIsForce && m_CurrentId == data.GetKey())
		{
			return;
		}
		int imageId = Util.GetImageStringToId(data.GetIcon());

		m_CurrentId = data.GetKey();


		// 装備名
		Util.SetText(m_LabelName, Util.GetGuiText(data.GetTitle()), true);


        // 説明文
        Util.SetText(m_LabelHelp, Util.GetGuiText(Ixrelin.Db.Api.GetEqipmentHelpText(data)), true);

		// 表示対象の数更新
		Util.SetText(m_LabelCount);
        m_EquipmentList.UpdateInfo();

		if(m_AutoAbility != null)
		{
			if(m_EquipmentAutoAbilityTab != null)
			{
				// SetInit sets tab 0 on with its init flag up, which shows ability 0 and resets
				// tab visibility without a sound.
				m_EquipmentAutoAbilityTab.SetInit(data);
			}
			// Ability at index 0 is shown whatever tab was chosen before.
			m_AutoAbility.Set(Ixrelin.Db.Api.GetAutoAbilityItemFromEquipment(data, 0));
		}

		// カード表示
        m_EquipItemInfo = new GuiEquipmentList.EquipmentItemInfo(data);

        m_EquipItem.SetItem(0, m_EquipItemInfo);
		m_EquipItem.SetFrame(data, GuiEquipmentList.GetEquipmentType(m_Kind));

	}
	#endregion
	#region ============ 内部クラス(外から参照しない)

	/// <summary>
	/// 左右タブ管理
	/// </summary>
	public class GuiEquipmentAutoAbilityTab
	{
		/// <summary>
		/// When false, tab label colors use skin 0 instead of the deck skin.
		/// </summary>
		public bool m_bIsDeckSkin = true;

		public HashedSheet.HashedRecord data { get { return m_Data; } }

		GameObject				m_Obj;
		GameObject[]			m_ToggleObjs;
		UIToggle[]				m_Toggles;
		UILabel[]				m_LabelTabIds;
		bool					m_bInit;
		GuiAutoAbilityList.AbilityDisplayItem	m_AutoAbility;
		HashedSheet.HashedRecord 	m_Data;

        ButtonSkin[] m_ButtonSkins = new ButtonSkin[3];

		public void Create(MonoBehaviour parent, GuiAutoAbilityList.AbilityDisplayItem autoAbility, GameObject go)
		{
			m_Obj = go;
			m_AutoAbility = autoAbility;
			// Each array is fixed to three tabs; Create, SetInit and the click handler all loop
			// over 0 to 2.
			m_ToggleObjs = new GameObject[3];
			m_Toggles = new UIToggle[3];
			m_LabelTabIds = new UILabel[3];

			EventDelegate.Callback[] toggleCallbackArray = new EventDelegate.Callback[3]
			{
				__OnEquipmentAutoAbilityTabClick_0,
				__OnEquipmentAutoAbilityTabClick_1,
				__OnEquipmentAutoAbilityTabClick_2,
			};

			// Held true during setup so onChange calls raised here do not play a sound.
			m_bInit = true;
			for(int i=0; i<3; ++i)
			{
				// ID利用
				string idstr = (i+1).ToString("D2");
				// UIToggleとGuiOnDisable
				GameObject proxyObj = Util.FindAllChildrenGameObject(go, "Tab" + idstr);
				// Found by name "Tab01", "Tab02", "Tab03": "D2" pads i+1, so i = 0 gives "01".
				UIToggle tab = proxyObj.GetComponentInChildren<UIToggle>();

                GameObject buttonObj = Util.FindAllChildrenGameObject(proxyObj, "Button");

				// ラベル
				m_LabelTabIds[i] = proxyObj.GetComponentInChildren<UILabel>();
				// The tab's label text is looked up by its padded number, e.g. "02" for the second
				// tab.
				Util.SetText(m_LabelTabIds[i], Util.GetGuiText(idstr));

				tab.startsActive		= false;
				tab.GuiOnDisableFalse	= true;
				// Group 990 makes the three ability tabs mutually exclusive.
				tab.group				= 990;
				tab.onChange.Add(new EventDelegate(toggleCallbackArray[i]));

				// Panelと開いてるタブ、テキストを覚えておく
				m_Toggles[i] = tab;
				m_ToggleObjs[i] = proxyObj;


                UnityEngine.Color color;
                UIWidget highlight = Util.GetComponent<UIWidget>(buttonObj, "Highlight");
                m_ButtonSkins[i] = new ButtonSkin(buttonObj);
                color = ButtonSkin.s_PressColor1;
                // Only the first tab keeps the press colors' alpha; tabs 1 and 2 register them
                // with alpha 0.
                if (0 < i) color.a = 0;
                m_ButtonSkins[i].Register(highlight, color);
                color = ButtonSkin.s_PressColor2;
                if (0 < i) color.a = 0;
                m_ButtonSkins[i].Register(highlight, color);
			}
			m_bInit = false;
		}


        public void SetDeckSkin()
        {
            int idxSkin = BaseSkin.GetDeckSkin();
            SetSkin(idxSkin);
        }

        /// <summary>
        /// Applies one skin index to all three tab button skins.
        /// </summary>
        public void SetSkin(int idxSkin)
        {
            for (int i=0; i<m_ButtonSkins.Length; ++i)
            {
                m_ButtonSkins[i].SetSkin(idxSkin);
            }
        }

		public void SetInit(HashedSheet.HashedRecord data)
		{
			if(data == null)
			{
				return;
			}
			int count = Ixrelin.Db.Api.GetAutoAbilityItemCountFromEquipment(data);

			m_Data = data;

			m_bInit = true;
			m_Toggles[0].value = true;
			for(int i=0; i<3; ++i)
			{
				// A tab shows only if its index is below count and count is at least 2; count 1
				// hides every tab, count 2 shows tabs 0 and 1, count 3 shows all three.
				Util.SetActive(m_ToggleObjs[i], !(i >= count || 2 > count));
			}
			m_bInit = false;
		}


		void __OnEquipmentAutoAbilityTabClick_0()
		{
			__OnEquipmentAutoAbilityTabClick(0);
		}

		void __OnEquipmentAutoAbilityTabClick_1()
		{
			__OnEquipmentAutoAbilityTabClick(1);
		}

		void __OnEquipmentAutoAbilityTabClick_2()
		{
			__OnEquipmentAutoAbilityTabClick(2);
		}


		/// <summary>
		/// タブ押下時処理
		/// </summary>
		void __OnEquipmentAutoAbilityTabClick(int idx)
		{
			// Ignores the onChange raised when this tab is turned off by the group.
			if(!m_Toggles[idx].value)
			{
				return;
			}

			Util.ConsoleLog(MainLoop.IsTTY() ? "__OnEquipmentAutoAbilityTabClick: " + idx : string.Empty);

			// Nothing is drawn before SetInit has given a record.
			if(m_AutoAbility == null || m_Data == null)
			{
				return;
			}
			for(int i=0; i<3; ++i)
			{
				// Recolors every tab label against the selected index idx.
				BaseSkin.SetTabLabelColor(m_LabelTabIds[i], i, idx, m_bIsDeckSkin ? BaseSkin.GetDeckSkin() : 0);
			}

			m_AutoAbility.Set(Ixrelin.Db.Api.GetAutoAbilityItemFromEquipment(m_Data, idx));
			// The sound plays only for a user switch, not for the tab set on by SetInit or Create.
			if(m_bInit)
			{
				// 初期化時はSEを鳴らさない
				return;
			}
			Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
		}
	}
	#endregion
}
