/*
 * Shows a fixed grid of element panels for one element sheet, with one button per panel. Create
 * builds all panel slots and wires each slot's button to the base list's click handler. Set hands
 * each slot the matching panel from the sheet. Each Item looks up its child widgets once in Setup,
 * then on each Set updates title, lock state, highlight, click state, up to three stone costs and
 * a ticket cost from the panel data.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Db;


public class GuiElementPanelList : GuiBaseList
{
	/// <summary> サポートスキルの最大数 </summary>
	public const int MAX_PANEL = 16;
	/// <summary>
	/// Number of stone-cost rows each panel can show.
	/// </summary>
	public const int MAX_ELEMENT = 3;

	/// <summary>
	/// Sheet last shown, compared in Set to skip redundant refreshes.
	/// </summary>
	public DbManager.ElementSheet m_Sheet;


	protected override void _OnStart()
	{
	}

	public override void Create(GameObject itemPrefab)
	{
		base.Create(itemPrefab);

		m_ItemDepth += 20;

		// Exactly MAX_PANEL slots are made, and Set reads that many panels from the sheet.
		for (int i = 0; i < MAX_PANEL; i++)
		{
			var item = new Item();
			this.AddItem(item);

			var obj = this._SetUpButton(item.gameObject, gameObject, CLICK_BUTTON_FUNC);
			Util.SetUpButtonSE(obj, Constants.SoundEffectKind.None);
		}
	}

	/// <summary>
	/// クリックされたボタンから親のItemオブジェクトを取得
	/// </summary>
	/// <param name="pressed"></param>
	/// <returns></returns>
	protected override GameObject _GetListObjectFromButton(GameObject pressed)
	{
		// Expects the clicked button to be a direct child of the item's root object.
		GameObject item = pressed.transform.parent.gameObject;
		return item;
	}



	public void Set(DbManager.ElementSheet sheet, bool bIsUseTicket, bool bIsForce = false)
	{
		// The same sheet is ignored unless bIsForce is set, for example to redraw after a change
		// in ticket mode.
		if ((m_Sheet == sheet) && (!bIsForce))
		{
			return;
		}

		m_Sheet = sheet;

		for (int i = 0; i < MAX_PANEL; i++)
		{
			var item = GetItem(i) as Item;
			//情報取得
			var panel = sheet.panel_list[i];
			// bIsForce is passed on so each panel also skips its own same-data check.
			item.Set(sheet, panel, bIsUseTicket, bIsForce);
		}
	}

	#region CLASS

	public class Item : GuiBaseList.Item
	{
		DbManager.ElementPanel m_Data;

		UILabel m_LabelTitle;
		UILabel m_Label_Spec;
		UISprite m_Sprite_Lock;
		GameObject m_SpriteLockObj;
		GameObject m_SpriteDisableObj;
		UISprite m_SpriteBack;
		UISprite m_SpriteFlush;
		TweenAlpha m_SpriteFlushTween;

		UILabel[] m_LabelElement = new UILabel[MAX_ELEMENT];
		UISprite[] m_SpriteElement = new UISprite[MAX_ELEMENT];

		UILabel m_Label_Ticket;
		UISprite m_Sprite_Ticket;


		public Item()
		{
		}

		/// <summary>
		/// Child widgets are looked up once by name here; Set only writes to the cached references.
		/// </summary>
		public override void Setup(GameObject owner, GameObject go)
		{
			//親の呼び出し
			base.Setup(owner, go);

			// サポートスキルのパネルの構築
			m_LabelTitle = Util.GetComponent<UILabel>(go, "Label_Title", true);
			m_Label_Spec = Util.GetComponent<UILabel>(go, "Label_Spec", true);
			m_SpriteBack = Util.GetComponent<UISprite>(go, "Sprite_BaseIcon", true);

			m_SpriteLockObj = Util.FindAllChildrenGameObject(go, "SlicedSprite_IconWaku", true);
			m_Sprite_Lock = Util.GetComponent<UISprite>(go, "Sprite_Lock", true);
			m_SpriteDisableObj = Util.FindAllChildrenGameObject(go, "DarkChange", true);
			m_Label_Ticket = Util.GetComponent<UILabel>(go, "Label_Ticket", true);
			m_Sprite_Ticket = Util.GetComponent<UISprite>(go, "Sprite_Ticket", true);


			// Activated once here; Set then switches its sprite and tween on or off.
			GameObject flush = Util.FindAllChildrenGameObject(go, "Flash_Flame", true);
			Util.SetActive(flush, true);
			m_SpriteFlush = flush.GetComponentInChildren<UISprite>();
			m_SpriteFlushTween = flush.GetComponentInChildren<TweenAlpha>();

			for (int i = 0; i < MAX_ELEMENT; i++)
			{
				// Label names use two digits and sprite names one digit, for example
				// Label_Element01 with Sprite_Element1.
				m_LabelElement[i] = Util.GetComponent<UILabel>(go, "Label_Element" + (i + 1).ToString("D2"), false);
				m_SpriteElement[i] = Util.GetComponent<UISprite>(go, "Sprite_Element" + (i + 1).ToString("D1"), false);
			}
		}

		public void Set(DbManager.ElementSheet sheet, DbManager.ElementPanel data, bool bIsUseTicket, bool bIsForce = false)
		{
			//同じものをセットしたら無視
			if (m_Data == data && (!bIsForce))
			{
				return;
			}

			//情報設定
			m_Data = data;

			//対応するスキル情報を取得
			var panelSkill = data.getPanelSkill();
			// Without a skill record the panel is left as it was. The error text is only built
			// when MainLoop.IsTTY() is true.
			if (panelSkill == null)
			{
				Util.ConsoleLogError(
					!MainLoop.IsTTY()
					? string.Empty
					: string.Format(
						"GuiElementPanelList.Item.Set() error!: SkillRecord not found! ElementSheet index: {0} panel index: {1} panel:{2}"
						, sheet.index
						, data.panelIndex
						, data.panelType
					)
				);
				return;
			}

			//キャラ能力
			Constants.CardSkillAbilityType type = (Constants.CardSkillAbilityType)(panelSkill.GetFlag04());


			//新規開放できるか
			var newcanOpenPanel = data.canOpenPanel(null, false, bIsUseTicket);


			Util.SetText(m_LabelTitle, Util.GetGuiText(data.GetPanelTitle())); // タイトルをセット
			Util.SetText(m_Label_Spec, Util.GetGuiText(data.GetPanelParam())); // 強化表示
			Util.SetActive(m_SpriteLockObj, !data.enable); //パネルロック
			// Dark only when the panel is still closed and cannot be opened now.
			Util.SetActive(m_SpriteDisableObj, (data.enable ? false : !newcanOpenPanel)); //開放できないパネルを暗くする

			//特訓化出来る
			if (m_SpriteFlushTween)
			{
				Util.SetEnable(m_SpriteFlush, newcanOpenPanel);
				Util.SetEnable(m_SpriteFlushTween, newcanOpenPanel);

				// Every flashing panel takes its tween phase from one shared value.
				m_SpriteFlushTween.tweenFactor = GuiManager.Instance.DisplayAlpha;
			}

			//ロックの色
			if (m_Sprite_Lock)
			{
				// Assigning a Color also replaces alpha, so the alpha is saved and put back.
				float alpha = m_Sprite_Lock.alpha;

				switch (data.hasExConditionType())
				{
					//通常状態
					case DbManager.ElementPanel.PanelExConditionType.PanelExConditionType_NORMAL:
						m_Sprite_Lock.color = Color.white;
						break;
					//特別状態
					case DbManager.ElementPanel.PanelExConditionType.PanelExConditionType_EX:
						m_Sprite_Lock.color = Color.red;
						break;
					//終了状態
					case DbManager.ElementPanel.PanelExConditionType.PanelExConditionType_END:
						m_Sprite_Lock.color = Color.red;
						break;
				}

				m_Sprite_Lock.alpha = alpha;
			}



			// Only closed panels on an enabled sheet can be pressed.
			var colliderEnable = (sheet.enable && !data.enable);
			Util.SetColliderEnable(this.gameObject, colliderEnable); // 開放済みならば押すことが出来ないように

			Util.SetSprite(m_SpriteBack, Util.GetAbilityTypeIcon(type)); // 種類のアイコンをセット
			Color linecolor = Util.GetElementPanelColor(type);
			Util.SetColor(m_LabelTitle, linecolor);
			Util.SetColor(m_Label_Spec, linecolor);


			for (int j = 0; j < MAX_ELEMENT; ++j)
			{
				//対応する強化スキル情報を取得
				var skillLevel = data.getPanelSkillLevel(j);
				//対応する条件玉の情報を取得
				int needVal = data.getConditionValue(j);

				//強化条件があるか、まだ開けていない、かつ条件費用
				bool addSkillbool = false;
				// A cost row shows only for an unopened panel that has a skill level and a cost
				// above zero in that row.
				if (skillLevel != null && !data.enable && 0 < needVal)
				{
					addSkillbool = true;
				}

				//条件玉の種類
				Constants.ColorStoneKind propElement = data.getConditionKind(j);

				//特訓チケットからの開け方の場合はクリスタルのみ表示
				if (addSkillbool && bIsUseTicket)
				{
					// In ticket mode every stone kind other than Crystal is hidden.
					if (propElement != Constants.ColorStoneKind.Crystal)
					{
						addSkillbool = false;
					}
				}

				//表示が規制される
				Util.SetActive(m_LabelElement[j].gameObject, addSkillbool); // ラベルの表示非表示設定
				Util.SetActive(m_SpriteElement[j].gameObject, addSkillbool); // スプライトの表示非表示設定


				//条件スキルが存在しない場合何も情報を流し込まない
				if (!addSkillbool) continue;

				Color color = Util.GetStoneColor(propElement);

				Util.SetText(m_LabelElement[j], Util.GetGuiText(needVal.ToString())); // ラベル情報の設定
				Util.SetLabelEffectColor(m_LabelElement[j], color); // ラベルの色を設定
				Util.SetSprite(m_SpriteElement[j], Util.GetStoneIcon(propElement)); // スプライトの設定
			}


			// The three ticket needs are summed, for example 1, 0 and 2 show as "x3"; ticket cost
			// shows only in ticket mode for unopened panels with a total above zero.
			int nTotalTicket = data.needPanelTicket1 + data.needPanelTicket2 + data.needPanelTicket3;
			bool bDispTicket = (data.enable == false && bIsUseTicket == true && 0 < nTotalTicket);
			Util.SetActive(m_Label_Ticket, bDispTicket);
			Util.SetActive(m_Sprite_Ticket, bDispTicket);
			if (bDispTicket)
			{
				Util.SetText(m_Label_Ticket, Util.GetGuiText("x" + nTotalTicket.ToString()));
				Util.SetSprite(m_Sprite_Ticket, Util.GetPanelTicketIcon(data));
			}
		}
	}

	#endregion CLASS
}
