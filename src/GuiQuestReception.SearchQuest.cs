/*
 * Builds and runs three panels of the quest reception screen: a search filter, a list of search
 * results, and a join-party view. SearchQuest.Create builds the controls once. Load then copies
 * the stored filters from Ixrelin.Party.Api into the level buttons, the attribute buttons and the
 * range slider. Clicks toggle single filters. Save writes the level and element masks back, while
 * the range is stored each time the slider changes. JoinParty switches between three states
 * through its SetUp methods, skipping the work when it is already in the requested state, and
 * refreshes its deck and loading helpers every frame.
 */
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Party;
using System;
using System.Linq;
using UnityEngine;

public partial class GuiQuestReception : GuiBaseMenu
{
	// 検索
	public partial class SearchQuest : MonoBehaviour
	{
		/// <summary>
		/// Builds the search panel from the RaidBattle layout and keeps the references that Load,
		/// Save and the click handlers use later. Each filter button is named with a trailing ':'
		/// and its array index, so _GetClickIndex can tell which filter was pressed.
		/// </summary>
		public void Create(GuiProduct parent)
		{
			GameObject go;
			GuiProduct gp;

			var r = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestSort;
			go = parent.CreateControl(GuiManager.ResourcePack.RaidBattlePack, r.ToString(), r.ToString(), new GuiProduct.CreateControlInstanceArg(parent.gameObject));
			gp = go.GetComponent<GuiProduct>();
			gp.SetupShowHideLayoutControl(true);
			gp.HideLayoutAutoDeActive = true;
			m_Product = gp;

			// This single prefab is instantiated for every level button and every attribute button
			// below.
			GameObject iconPrefab = Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, GuiManager.RaidBattleResource.g_RaidBattleQuestSortIcon.ToString());

			// 基本ウィンドウ
			go = gp.GetLayoutControl("Window");
			UILabel l = Util.GetComponent<UILabel>(go, "Label_header", true);
			Util.SetText(l, Util.GetGuiText("$quest_rece_029"));
			UISprite spriteWindow = Util.GetComponent<UISprite>(go, "UISlicedSprite_window", true);

			go = gp.GetLayoutControl("Button_OK");
			m_ButtonObj = go;

			// パーティー選択
			go = gp.GetLayoutControl("CardDeckScroll");
			GuiCardDeckList deck = go.AddComponent<GuiCardDeckList>();
			m_DeckList = deck;
			deck.EnableDragCard = false;
			deck.deckKind = GuiCardDeckList.DeckKind.Party;
			deck.SetWindowSprite(spriteWindow);
			deck.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString()));
			// A change of the selected deck goes through __OnChangeCurrentDeck to the outer
			// class's _OnChangeCurrentDeck.
			deck.m_OnChangeCurrentItem.Add(new EventDelegate(__OnChangeCurrentDeck));
			deck.DeleteStatus(s_DeckNeedTypes);

			go = gp.GetLayoutControl("Title");
			UILabel labelSelect = Util.GetComponent<UILabel>(go, "Label_Select", true);
			Util.SetText(labelSelect, Util.GetGuiText("$quest_rece_004"));

			go = gp.GetLayoutControl("SortBase1");
			l = Util.GetComponent<UILabel>(go, "Label_Title", true);
			Util.SetText(l, Util.GetGuiText("$quest_rece_039"));

			// クエストレベル
			go = gp.GetLayoutControl("SortLvIcon");
			// index counts only active buttons, so inactive ones leave no gap in the grid. Here
			// every button is active, so index equals i and the six levels fill two rows of three.
			// For example, button 4 sits at x=1, y=1.
			int index = 0;
			int depth = Util.GetBiggestWidgetDepth(go);
			m_QuestLevels = new GuiSortCardWindow.FilterInfo[6];
			for (int i = 0; i < 6; ++i)
			{
				GameObject obj = Ixrelin.Gui.Api.Instantiate(iconPrefab);
				int x = index % 3;
				int y = index / 3;
				bool bIsActive = true;
				// The text after ':' is parsed back into the array index by _GetClickIndex, so
				// this name format must stay.
				obj.name = "__Level___Button:" + i.ToString();
				Ixrelin.Gui.Api.SetupSort(obj, depth);
				obj.transform.localPosition = new Vector3(x * BUTTON_X, -y * BUTTON_Y);
				Ixrelin.Effect.Util.SetParent(obj, go);
				// Level labels are 1-based while the array is 0-based: slot 0 shows level 1.
				var lt = Util.GetQuestLevelStr(i + 1);
				GuiSortCardWindow.FilterInfo work = new GuiSortCardWindow.FilterInfo(obj);
				m_QuestLevels[i] = work;
				// 表示
				Util.SetText(work.label, lt);				// 名前
				Util.SetEnable(work.sprite, false);			// チェックマーク
				// __OnClickQuestLevel reads the button name from the pressed object's parent, so
				// the hit collider must sit exactly one level below this named object.
				Util.SetUpButton(obj, gameObject, "__OnClickQuestLevel", string.Empty, "Icon");
				Util.SetActive(obj, bIsActive);
				if (bIsActive)
				{
					++index;
				}
			}
			Util.SetActive(Util.FindAllChildrenGameObject(go, "Icon", false), false);

			go = gp.GetLayoutControl("SortBase2");
			l = Util.GetComponent<UILabel>(go, "Label_Title", true);
			Util.SetText(l, Util.GetGuiText("$quest_rece_040"));

			// 属性
			go = gp.GetLayoutControl("SortAttributeIcon");
			index = 0;
			depth = Util.GetBiggestWidgetDepth(go);
			UISprite spriteBackBase = Util.GetComponent<UISprite>(go, "Sprite", true);
			UISprite spriteCheckBase = Util.GetComponent<UISprite>(go, "Sprite_check", true);
			UILabel labelBase = Util.GetComponent<UILabel>(go, "Label_Discription", true);

			// There are nine attribute buttons, one for each CARD_ATTRIBUTE_TYPE value 0 to 8,
			// cast from the loop index. Their positions are set by Load from the enable mask, not
			// here.
			m_SummonAttributes = new GuiSortCardWindow.FilterInfo[9];
			for (int i = 0; i < 9; ++i)
			{
				GameObject obj = Ixrelin.Gui.Api.Instantiate(iconPrefab);
				int x = index % 4;
				int y = index / 4;
				bool bIsActive = true;
				Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE a = (Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE)i;
				obj.name = "__Attr___Button:" + i.ToString();
				Ixrelin.Gui.Api.SetupSort(obj, depth);
				Ixrelin.Effect.Util.SetParent(obj, go);

				var attrNum = Util.GetCardAttributeText(a);
				var attrIcon = Util.GetCardAttributeIcon(a);
				GuiSortCardWindow.FilterInfo work = new GuiSortCardWindow.FilterInfo(obj);
				// The width and local positions come from the layout's template sprite, check
				// sprite and label, so each instantiated prefab matches this control's design.
				work.spriteBack.width = spriteBackBase.width;
				work.label.width = labelBase.width;
				work.label.transform.localPosition = labelBase.transform.localPosition;
				work.spriteBack.transform.localPosition = spriteBackBase.transform.localPosition;
				work.spriteCheck.transform.localPosition = spriteCheckBase.transform.localPosition;
				m_SummonAttributes[i] = work;

				// 表示
				Util.SetText(work.label, Util.GetGuiText(attrNum));				// 名前
				// 公開していない属性用
				Util.SetText(work.labelUnpublished,  Util.GetGuiText("$quest_rece_112"));
				Util.SetSprite(work.sprite, attrIcon);

				// The prefab's collider under 'Icon' is removed and a new one is put on the back
				// sprite, resized to that sprite. This makes the whole back area the hit target,
				// which is why __OnClickSummonAttr climbs three parents from the pressed object to
				// reach the named button.
				GameObject collObj = Util.FindAllChildrenGameObject(obj, "Icon", false);
				Util.RemoveComponent<BoxCollider>(collObj, true);

				BoxCollider c = work.spriteBack.gameObject.AddComponent<BoxCollider>();
				work.spriteBack.autoResizeBoxCollider = true;
				work.spriteBack.ResizeCollider();

				Util.SetUpButton(obj, gameObject, "__OnClickSummonAttr", string.Empty, "Sprite");
				Util.SetActive(obj, bIsActive);

				if (bIsActive)
				{
					++index;
				}
			}
			Util.SetActive(Util.FindAllChildrenGameObject(go, "Icon", false), false);

            // パーティー番号で探す
			go = gp.GetLayoutControl("SearchId");
			// The Setting is built with Standard, None and Default, and then overridden with
			// Integer validation and a number pad. Only these later assignments reach Apply.
			m_PartyIdInputInfo = new InputInfo(go);
			InputInfo.Setting ini = new InputInfo.Setting(UIInput.InputType.Standard, UIInput.Validation.None, UIInput.KeyboardType.Default);
			ini.m_Title = "$quest_rece_012";
			ini.m_InputType = UIInput.InputType.Standard;
			ini.m_Valication = UIInput.Validation.Integer;
			ini.m_KeyboardType = UIInput.KeyboardType.NumberPad;
			ini.m_OnChange = new EventDelegate(__OnChangePartyID);
			ini.m_DefaultValue = string.Empty;
			ini.m_Comment = false;
			ini.Apply(m_PartyIdInputInfo);
			m_PartyIdInputInfo.SetToUpper(true);
			m_PartyIdInputInfo.SetMaxCodeChara(8);

			go = gp.GetLayoutControl("SearchIdText");
			UILabel labelTitle = Util.GetComponent<UILabel>(go, "Label_Select", true);
			Util.SetText(labelTitle, Util.GetGuiText("$quest_rece_065"));

			go = gp.GetLayoutControl("StaminaButton");
			// The stamina tabs are optional in the layout. When they are missing, the array is not
			// created here, and SetPayStamina does nothing while the array is null.
			if(go)
			{
				m_PayStaminaObjs = new GameObject[2];
				for (int i = 0; i < 2; ++i)
				{
					// Tab01 goes to slot 0 and Tab02 to slot 1. SetPayStamina shows slot 0 when
					// stamina is paid and slot 1 otherwise.
					GameObject obj = Util.FindAllChildrenGameObject(go, "Tab0"+(i+1), false);
					m_PayStaminaObjs[i] = obj;
				}
			}

			go = gp.GetLayoutControl("LvSetting");
			UILabel labelSelectRange = Util.GetComponent<UILabel>(go, "Label_Title", true);
			Util.SetText(labelSelectRange, Util.GetGuiText("$quest_rece_051"));
			GameObject goColoredSlider = Util.FindAllChildrenGameObject(go, "ColoredSlider");
			m_LabelLevelSlider = Util.GetComponent<UILabel>(goColoredSlider, "Label", false);
			m_LevelSlider = goColoredSlider.GetComponent<UISlider>();
			// Every slider change updates the label and stores the range filter at once. The end
			// of a drag only plays a sound.
			m_LevelSlider.onChange.Add(new EventDelegate(this, "__OnChangeLevelSlider"));
			m_LevelSlider.onDragFinished = __Slider_OnDragFinished;
		}

		/// <summary>
		/// Create must have run first, because this fills the buttons and slider it built. It also
		/// refreshes the deck list and applies the stored pay-stamina setting.
		/// </summary>
		public void Load()
		{
			UpdateDeck();
			SetPayStamina(Ixrelin.Db.Api.IsPayStamina());

			int findElementEnable = Ixrelin.Party.Api.GetFindElementEnableFilter();	// フィルターの出現する属性
			int findElementFilter = Ixrelin.Party.Api.GetFindElementFilter();			// フィルター検索属性
			int findAttributeEnable = Ixrelin.Party.Api.GetFindOpenElementEnableFilter();

			// Places the attribute buttons on a four-column grid and moves the position forward
			// only for attributes whose bit is set in the enable mask. For example, enable mask
			// 0b101 puts attribute 0 at column 0 and attribute 2 at column 1. Attribute 1 is also
			// placed at column 1, but its bit is clear.
			int index = 0;
			for (int i = 0; i < 9; ++i)
			{
				int x = index % 4;
				int y = index / 4;
				bool bIsActive = ((findElementEnable >> i) & 1) > 0;
				// A clear bit in the open mask shows the unpublished label on that attribute.
				bool bIsActiveAttr = ((findAttributeEnable >> i) & 1) > 0;
				m_SummonAttributes[i].Obj.transform.localPosition = new Vector3(x * ATTR_BUTTON_X, -y * BUTTON_Y);
				Util.SetActive(m_SummonAttributes[i].labelUnpublished, !bIsActiveAttr);
				if (!bIsActiveAttr)
				{
					// This keeps an unopened attribute out of the search even when it was saved as
					// selected. For example, i=3 clears the value 8.
					findElementFilter &= (~(1 << (i & 0x1f)));	// OPENしてないお題の属性がマスクされている場合
				}
				if (bIsActive)
				{
					++index;
				}
			}

			GuiSortCardWindow.FilterInfo.SetMask(m_QuestLevels, Ixrelin.Party.Api.GetFindLevelFilter());
			// This passes the attribute filter with the bits of unopened attributes already
			// cleared in the loop above.
			GuiSortCardWindow.FilterInfo.SetMask(m_SummonAttributes, findElementFilter);
			GuiSortCardWindow.FilterInfo.SetMaskActive(m_QuestLevels, Ixrelin.Party.Api.GetFindLevelEnableFilter());
			GuiSortCardWindow.FilterInfo.SetMaskActive(m_SummonAttributes, findElementEnable);

			// The slider maps ranges 0 to maxLevel-1 onto 0..1 in equal units, with maxLevel
			// steps. For example, maxLevel 5 gives a unit of 0.25, so a stored range of 2 sets the
			// slider to 0.5. With maxLevel 1 or less, the value stays 1.
			int maxLevel = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Level);
			float value = 1f;
			if (1 < maxLevel)
			{
				float unit = 1f / (maxLevel-1);
				value = unit * Ixrelin.Party.Api.GetFindRangeFilter();
			}
			m_LevelSlider.numberOfSteps = maxLevel;
			m_LevelSlider.value = value;

			// Lvを読み取るのでここでやる
			m_bIgnoreInit = false;
			// The handler returns early while m_bIgnoreInit is set. It is cleared just above, once
			// the slider has its steps and value, and this call refreshes the label and writes the
			// range back.
			__OnChangeLevelSlider();
		}

		/// <summary>
		/// Writes back the level and attribute selections only. The range filter is stored by the
		/// slider handler on each change. The casts to ushort keep only the low 16 bits of each
		/// mask.
		/// </summary>
		public void Save()
		{
			int QuestLevel = GuiSortCardWindow.FilterInfo.GetMask(m_QuestLevels);
			int element = GuiSortCardWindow.FilterInfo.GetMask(m_SummonAttributes);

			Ixrelin.Party.Api.SetFindLevelFilter((ushort)QuestLevel);
			Ixrelin.Party.Api.SetFindElementFilter((ushort)element);
		}

		/// <summary>
		/// Rebuilds the deck list and selects the deck that the database marks as current.
		/// </summary>
		public void UpdateDeck()
		{
			m_DeckList.ReBuild();
			m_DeckList.SetActiveIndex(Ixrelin.Db.Api.GetCurrentCardDeck2());
		}

		/**
		 * スタミナを使うか、使わずquestに行くかを設定する
		 */
		public void SetPayStamina(bool bIsPay)
		{
			// Without the stamina tabs, neither the button label nor the stored pay setting
			// changes.
			if (m_PayStaminaObjs != null)
			{
				Util.SetText(Util.GetComponent<UILabel>(m_ButtonObj, "Label", false), Util.GetGuiText(bIsPay ? "$quest_rece_097" : "$quest_rece_041"));
				Ixrelin.Db.Api.SetPayStamina(bIsPay);
				Util.SetActive(m_PayStaminaObjs[0], bIsPay);
				Util.SetActive(m_PayStaminaObjs[1], !bIsPay);
			}
		}

		/**
		 * フィルターのマスクから他の画面でも統一したQuestLevelのマスクを取る
		 */
		public int QuestLevelMask
		{
			get
			{
				// Each selected level adds its entry from PartyLevelMaskTable rather than its
				// position bit, which gives the mask in the table's format.
				int level = GetMask(m_QuestLevels, Ixrelin.Party.Api.PartyLevelMaskTable);
				return level;
			}
		}

		/**
		 * フィルターのマスクから他の画面でも統一したSummonAttributeMaskを取る
		 */
		public int SummonAttributeMask
		{
			get
			{
				int attr = GetMask(m_SummonAttributes, Ixrelin.Party.Api.PartyElementMaskTable);
				return attr;
			}
		}

		/// <summary>
		/// ORs together masks[i] for every enabled info. For example, with entries 0 and 2 enabled
		/// the result is masks[0] | masks[2]. A length mismatch only logs an error, with text only
		/// on a TTY, and the loop still walks infos.
		/// </summary>
		public static int GetMask(GuiSortCardWindow.FilterInfo[] infos, int[] masks)
		{
			int mask = 0;
			if (infos.Length != masks.Length)
			{
                Util.ConsoleLogError(MainLoop.IsTTY() ? "数が合ってないです" : "");
			}
			for (int i = 0; i < infos.Length; ++i)
			{
				if (infos[i].Enable)
				{
					mask |= masks[i];
				}
			}
			return mask;
		}

		/// <summary>
		/// Returns the text after the first ':' as an integer, so '__Attr___Button:7' gives 7.
		/// int.Parse throws when that part is missing or not a number.
		/// </summary>
		private int _GetClickIndex(GameObject go)
		{
			var name = go.name;
			var splits = name.Split(':');
			int idx = int.Parse(splits[1]);
			return idx;
		}

		private void _UpdateButtonStatus(bool bImmediateColor = false)
		{

		}

		private void __OnChangeCurrentDeck()
		{
			_OnChangeCurrentDeck(m_DeckList);
		}

		/// <summary>
		/// Toggles one level. If that would leave no level selected, it undoes the toggle and plays
		/// the cancel sound, so the last selected level cannot be turned off.
		/// </summary>
		private void __OnClickQuestLevel()
		{
			int idx = _GetClickIndex(UICamera.currentTouch.pressed.transform.parent.gameObject);
            Util.ConsoleLog(MainLoop.IsTTY() ? string.Format("__OnClickQuestLevel() idx:{0}", idx) : "");

			m_QuestLevels[idx].Enable = !m_QuestLevels[idx].Enable;
			int mask = GuiSortCardWindow.FilterInfo.GetMask(m_QuestLevels);
			if (mask == 0)
			{
				m_QuestLevels[idx].Enable = !m_QuestLevels[idx].Enable;
				Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cancel_01);
				return;
			}

			_UpdateButtonStatus();
			Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}

		private void __OnClickSummonAttr()
		{
			int idx = _GetClickIndex(UICamera.currentTouch.pressed.transform.parent.parent.parent.gameObject);
			int maskEnable = Ixrelin.Party.Api.GetFindOpenElementEnableFilter();
            Util.ConsoleLog(MainLoop.IsTTY() ? string.Format("__OnClickSummonAttr() idx:{0}", idx) : "");

			// The open mask is read again on every click, so an attribute opened after Load
			// becomes clickable without reloading. A click on an unopened attribute is refused
			// with the cancel sound.
			bool bIsActive = ((maskEnable >> idx) & 1) > 0;
			if (!bIsActive)
			{
				Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cancel_01);
				return;
			}

			m_SummonAttributes[idx].Enable = !m_SummonAttributes[idx].Enable;
			int mask = GuiSortCardWindow.FilterInfo.GetMask(m_SummonAttributes);
			// The same guard as for levels: turning off the last selected attribute is undone.
			if (mask == 0)
			{
				m_SummonAttributes[idx].Enable = !m_SummonAttributes[idx].Enable;
				Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cancel_01);
				return;
			}

			_UpdateButtonStatus();
			Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}

		public void __OnChangePartyID()
		{
            Util.ConsoleLog(MainLoop.IsTTY() ? "__OnChangePartyID()" : "");
		}

		/// <summary>
		/// Turns the slider position back into a range with num = ceil(value / unit). For example,
		/// maxLevel 5 and value 0.5 give 2. A value of 0 gives 0, which shows the $quest_rece_054
		/// text instead of the number formatted with $quest_rece_031. With maxLevel 1 or less, the
		/// slider is pinned to 1 and the range is 0.
		/// </summary>
		private void __OnChangeLevelSlider()
		{
			if (m_bIgnoreInit) {
				return;
			}

			int maxLevel = Ixrelin.Db.Api.GetParameter(DbManager.ParameterType.Level);
			int num = 0;

			if (1 < maxLevel)
			{
				float unit = 1f / (maxLevel-1);
				num = Mathf.CeilToInt(m_LevelSlider.value / unit);
			}
			else
			{
				m_LevelSlider.value = 1;
			}

			Util.SetText(m_LabelLevelSlider, Util.GetGuiText(num==0?"$quest_rece_054":string.Format(Util.GetGuiText("$quest_rece_031").GetText(), num)));
			Ixrelin.Party.Api.SetFindRangeFilter((ushort)num);
		}

		private void __Slider_OnDragFinished()
		{
			Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}

		/// <summary>
		/// Clears the references taken in Create. The stamina tabs and the slider references are
		/// not cleared here.
		/// </summary>
		public void OnDelete()
		{
			m_Product = null;
			m_DeckList = null;
			m_ButtonObj = null;
			m_PartyIdInputInfo = null;
			m_QuestLevels = null;
			m_SummonAttributes = null;
		}
	}

	// 検索結果
	public class SearchQuestResult : MonoBehaviour
	{
		public GuiProduct m_Product;
		public GameObject m_ReLoadButtonObj;
		// 検索対象リスト
		public GuiQuestResultList m_QuestResultList;

		/// <summary>
		/// Builds the result panel. Set uses m_QuestResultList, so Create must run first.
		/// </summary>
		public void Create(GuiProduct parent)
		{
			GameObject go;
			GuiProduct gp;

			var r = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestSortList;
			go = parent.CreateControl(GuiManager.ResourcePack.RaidBattlePack, r.ToString(), r.ToString(), new GuiProduct.CreateControlInstanceArg(parent.gameObject));
			gp = go.GetComponent<GuiProduct>();
			gp.SetupShowHideLayoutControl(true);
			gp.HideLayoutAutoDeActive = true;
			m_Product = gp;

			go = gp.GetLayoutControl("UniqueName_01");
			UILabel labelSelect = Util.GetComponent<UILabel>(go, "Label_Select", true);
			Util.SetText(labelSelect, Util.GetGuiText("$quest_rece_042"));

			go = gp.GetLayoutControl("UniqueName_02");
			m_QuestResultList = go.AddComponent<GuiQuestResultList>();
			m_QuestResultList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.RaidBattlePack, GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestSortScrollItem.ToString()));

			go = gp.GetLayoutControl("Reload");
			m_ReLoadButtonObj = Util.FindAllChildrenGameObject(go, "Button", false);
		}

		/// <summary>
		/// Hands the party headers to the list, then rebuilds it so the rows show the new data.
		/// </summary>
		public void Set(PartyHeaderSaveData[] phsds)
		{
			m_QuestResultList.Set(phsds);
			m_QuestResultList.ReBuild();
		}

		public void OnDelete()
		{
			m_Product = null;
			m_ReLoadButtonObj = null;
			m_QuestResultList = null;
		}
	}

	// クエストに参加
	public partial class JoinParty : MonoBehaviour
	{
		public GuiProduct m_Product;
		public GameObject m_CancelButtonObj;
		private UILabel m_Label_header;
		private UILabel m_LabelButton;
		private UILabel m_LabelRoleError;
		private TweenAlpha m_LabelRoleErrorTween;
		private UIButton[] m_Buttons;

		// カードのデッキリスト
		public GuiCardDeckList m_DeckList;

		private string m_battle_id;

		private g_RaidBattleQuestInfoTitle                  m_RaidBattleQuestInfoTitle;
		private g_RaidBattleQuestClearLabel                 m_RaidBattleQuestClearLabel;
		private g_RaidBattleQuestComment                    m_RaidBattleQuestComment;

		// カードデッキ
		public g_RaidBattleQuestCardDeckBase                m_RaidBattleQuestCardDeckBase;
		public g_RaidBattleQuestPartyLoading                m_RaidBattleQuestPartyLoading;

		private PartyHeaderSaveData                         m_PartyHeaderSaveData;

		private GuiQuestReception m_Parent;

		public Kind kind
		{
			get { return m_Kind; }
		}

		/// <summary>
		/// Builds the join panel and its helper views. Update drives m_RaidBattleQuestCardDeckBase
		/// and m_RaidBattleQuestPartyLoading every frame, so this must run before the component
		/// updates.
		/// </summary>
		public void Create(GuiQuestReception parent)
		{
			GameObject go;
			GuiProduct gp;

			var r = GuiManager.RaidBattleResource.g_LayoutRaidBattleQuestJoin;
			go = parent.CreateControl(GuiManager.ResourcePack.RaidBattlePack, r.ToString(), r.ToString(), new GuiProduct.CreateControlInstanceArg(parent.gameObject));
			gp = go.GetComponent<GuiProduct>();
			gp.SetupShowHideLayoutControl(true);
			gp.HideLayoutAutoDeActive = true;
			m_Product = gp;
			m_Parent = parent;
			go = gp.GetLayoutControl("Window");
			m_Label_header = Util.GetComponent<UILabel>(go, "Label_header", true);
            UISprite sprite = Util.GetComponent<UISprite>(go, "UISlicedSprite_window", true);

			go = gp.GetLayoutControl("UniqueName_01");
			m_RaidBattleQuestInfoTitle                 = new g_RaidBattleQuestInfoTitle     (go);

			// 戻る
			go = gp.GetLayoutControl("Button_OK");
			m_CancelButtonObj = go;
			m_LabelButton = Util.GetComponent<UILabel>(go, "Label", false);
			m_Buttons = go.GetComponentsInChildren<UIButton>();


			// カードリスト
			go = gp.GetLayoutControl("CardDeckScroll");
			GuiCardDeckList deck = go.AddComponent<GuiCardDeckList>();
			m_DeckList = deck;
			deck.EnableDragCard = false;
			// Unlike the search panel, this deck list also turns deck toggling off.
			deck.EnableToggleDeck = false;
			deck.deckKind = GuiCardDeckList.DeckKind.Party;
			deck.SetWindowSprite(sprite);
			deck.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutMainCardDeck.ToString()));
			deck.m_OnChangeCurrentItem.Add(new EventDelegate(__OnChangeCurrentDeck));
			deck.DeleteStatus(s_DeckNeedTypes);

			go = gp.GetLayoutControl("ClearLabel");
			m_RaidBattleQuestClearLabel = new g_RaidBattleQuestClearLabel(go);
			//クリア条件
            go = gp.GetLayoutControl("Title");
			UILabel labelClearTitle = Util.GetComponent<UILabel>(go, "Label_Select", true);
			Util.SetText(labelClearTitle, Util.GetGuiText("$quest_rece_049"));
            //導入スキル
			go = gp.GetLayoutControl("Title2");
			UILabel labelSkillTitle = Util.GetComponent<UILabel>(go, "Label_Select", true);
			Util.SetText(labelSkillTitle, Util.GetGuiText("$quest_rece_017"));

			// メンバー
            go = gp.GetLayoutControl("MemberSetting");
            m_RaidBattleQuestCardDeckBase              = new g_RaidBattleQuestCardDeckBase   (this, go, false, true, true);
            m_RaidBattleQuestCardDeckBase.IsEnablePartyStatus = true;
			// 読み込み
            go = gp.GetLayoutControl("Loading");
            m_RaidBattleQuestPartyLoading               = new g_RaidBattleQuestPartyLoading     (go); 

			go = gp.GetLayoutControl("Comment");
			m_RaidBattleQuestComment                   = new g_RaidBattleQuestComment       (go);
		
			go = gp.GetLayoutControl("Notice");
			if(go)
			{
				m_LabelRoleError = Util.GetComponent<UILabel>(go, "Label_Select", true);
				Util.SetText(m_LabelRoleError);
                // The notice label fades its alpha between 1 and 0 over 0.5 s in a ping-pong loop.
                // Every SetUp method disables both the label and this tween.
                TweenAlpha talpha = m_LabelRoleError.gameObject.AddComponent<TweenAlpha>();
				m_LabelRoleErrorTween = talpha;
                talpha.m_GuiAction = Constants.Action.ShowLoop;
                talpha.tweenGroup = (int)(talpha.m_GuiAction);
                talpha.duration = 0.5f;
                talpha.method = UITweener.Method.EaseInOut;
                talpha.style = UITweener.Style.PingPong;
                talpha.GuiSkipDisableTween = true;
                talpha.from = 1;
                talpha.to = 0;
			}

			// The two confirm arrays are allocated only when Button_Confirm1 exists.
			// Button_Confirm2 and Button_Confirm3 then fill slots 1 and 2 of those arrays.
			go = gp.GetLayoutControl("Button_Confirm1");
			if(go)
			{
				m_ConfirmButtonObjArray = new GameObject[3];
				m_ConfirmButtonLabelArray = new UILabel[3];
				m_ConfirmButtonObjArray[0] = go;
				m_ConfirmButtonLabelArray[0] = go.GetComponentInChildren<UILabel>();
			}
			go = gp.GetLayoutControl("Button_Confirm2");
			if(go)
			{
				m_ConfirmButtonObjArray[1] = go;
				m_ConfirmButtonLabelArray[1] = go.GetComponentInChildren<UILabel>();
			}
			go = gp.GetLayoutControl("Button_Confirm3");
			if(go)
			{
				m_ConfirmButtonObjArray[2] = go;
				m_ConfirmButtonLabelArray[2] = go.GetComponentInChildren<UILabel>();
			}
		}

		public GameObject[] m_ConfirmButtonObjArray;
		public UILabel[] m_ConfirmButtonLabelArray;

		public OnClickRoleDelegate m_OnClickRole;

		/// <summary>
		/// Starts at Kind.Max, so the first call to any SetUp method passes its check for the
		/// current state.
		/// </summary>
		private Kind m_Kind = Kind.Max;

		private void Update()
		{
			_Update(false);
		}

		/// <summary>
		/// Update calls this with false every frame. Each SetUp method calls it with true, so the
		/// loading view refreshes at once after a state change.
		/// </summary>
		void _Update(bool bIsForce = false)
		{
			m_RaidBattleQuestCardDeckBase.OnUpdate();
			m_RaidBattleQuestPartyLoading.OnUpdate(bIsForce);
		}

		// どのポジションで戦うか
		public void SetUpSelectRole(bool bIsReBuildDeck = false)
		{
            // The rebuild runs before the state check, so it happens even when the panel is
            // already selecting a role.
            if(bIsReBuildDeck)
            {
    			m_DeckList.ReBuild();
    			m_DeckList.SetActiveIndex(Ixrelin.Db.Api.GetCurrentCardDeck2());
            }
            
            if(m_Kind == Kind.SelectRole)
            {
                return;
            }
            
			// Enters role selection: deck dragging and the arrows are turned on, the button shows
			// the cancel text, and the loading view switches to slot selection.
			m_Kind = Kind.SelectRole;
			m_DeckList.EnableDragDeck = true;
			m_DeckList.EnableLeftRightArrow = true;
			m_DeckList.UpdateInfo();

			m_RaidBattleQuestCardDeckBase.SetUpSelectRole(true);

			Util.SetText(m_LabelButton, Util.GetGuiText("$sys_cancel"));
			m_RaidBattleQuestPartyLoading.LoadingKind = g_RaidBattleQuestPartyLoading.Kind.SelectSlot;
			Util.SetButtonEnable(m_CancelButtonObj, true);
			_DeActiveConfirmButton();

			Util.SetEnable(m_LabelRoleError, false);
			Util.SetEnable(m_LabelRoleErrorTween, false);

			_Update(true);
		}

		/// <summary>
		/// 演出まで含めたパーティーの準備は出来たが、演出がまだ始まっていない時の対戦相手のロード画面
		/// </summary>
		public void SetUpWaitHostBattleStart()
		{
			// A repeated call in the same state returns here without redoing the setup.
			if(m_Kind == Kind.WaitHostBattleStart)
			{
				return;
			}
			m_Kind = Kind.WaitHostBattleStart;
			m_DeckList.EnableDragDeck = true;
			m_DeckList.EnableLeftRightArrow = true;
			m_DeckList.UpdateInfo();

			m_RaidBattleQuestCardDeckBase.SetUpSelectRole(false);

			Util.SetText(m_LabelButton, Util.GetGuiText("$quest_rece_045"));

			m_RaidBattleQuestPartyLoading.LoadingKind = g_RaidBattleQuestPartyLoading.Kind.MemberReady;
			Util.SetButtonEnable(m_CancelButtonObj, true);

			// Shows and enables only the confirm button of the chosen slot. SelectRoleSlot is
			// 1-based, so slot 2 activates array index 1 and hides indexes 0 and 2. The 1-based
			// slot itself goes to EnableConfirmButtonIndex.
			if(m_ConfirmButtonObjArray != null)
			{
				int role = GuiQuestReception.SelectRoleSlot;					// ポジションは1始まり
				int find = role - 1;
				m_RaidBattleQuestCardDeckBase.EnableConfirmButtonIndex = role;
				for (int i = 0; i < m_ConfirmButtonObjArray.Length; ++i)
				{
					bool bIsActive = find == i;
					Util.SetActive(m_ConfirmButtonObjArray[i], bIsActive);
					Util.SetButtonEnable(m_ConfirmButtonObjArray[i], bIsActive);
					Util.SetText(m_ConfirmButtonLabelArray[i], Util.GetGuiText("$quest_rece_105"));
				}
			}

			Util.SetEnable(m_LabelRoleError, false);
			Util.SetEnable(m_LabelRoleErrorTween, false);

			_Update(true);
		}

		/// <summary>
		/// クエスト出発前
		/// </summary>
		public void SetUpJoinPartyReadyGo()
		{
			if(m_Kind == Kind.JoinPartyReadyGo)
			{
				return;
			}
			m_Kind = Kind.JoinPartyReadyGo;

			// slots is indexed directly with the 1-based role. When that slot is not enabled, the
			// deck index in SelectRoleDeck becomes the current deck, both in the database and in
			// the list.
			int role = GuiQuestReception.SelectRoleSlot;					// ポジションは1始まり
			bool[] slots = GuiQuestReception.Instance.GetPartySlotEnable(null);
			if (!slots[role])
			{
				int index = GuiQuestReception.SelectRoleDeck;					// カードデッキの場所
				Ixrelin.Db.Api.SetCurrentCardDeck2(index);
				m_DeckList.SetActiveIndex(index);
			}

			// Before departure the deck is locked: no dragging, no arrows, and the cancel button
			// is disabled while the loading view waits for the members.
			m_DeckList.EnableDragDeck = false;
			m_DeckList.EnableLeftRightArrow = false;
			m_DeckList.UpdateInfo();

			m_RaidBattleQuestPartyLoading.LoadingKind = g_RaidBattleQuestPartyLoading.Kind.WaitMemberReady;
			Util.SetButtonEnable(m_CancelButtonObj, false);

			_DeActiveConfirmButton();

			Util.SetEnable(m_LabelRoleError, false);
			Util.SetEnable(m_LabelRoleErrorTween, false);

			_Update(true);
		}
	}
}
