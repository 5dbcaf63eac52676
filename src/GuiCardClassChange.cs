/**
 * GuiCardClassChange.cs
 * このクラスはカードクラスチェンジシーンを管理します
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Gui;
using Ixrelin.Network;
using App = Ixrelin.App;
using Db = Ixrelin.Db;
using Effect = Ixrelin.Effect;
using Api = Ixrelin.Gui.Api;

/// <summary>
/// カードクラスチェンジ画面のGUIクラス
/// <para>共通基底メニューヘッダ</para>
/// <para> > メニューヘッダ </para>
/// <para>   > カードクラスチェンジ画面 <- このクラス </para>
/// </summary>
public class GuiCardClassChange : GuiBaseMenu
{
// 定数宣言
	const int MAX_Condition = 3;

// 列挙型宣言
	enum Status		/// 状態
	{
		/// <summary>
		/// States do not run in declared order. OnUpdateProduct moves Init to BeginMenu, then to
		/// InitLayout, then WaitShow, then WaitSelectCard. WaitSelectCard, like WaitEdit, has no
		/// step of its own: it is left only through callbacks. In the result part,
		/// ClassChangeCardNext goes to ShowResultCard and then to StartCompositResult.
		/// </summary>
		Init,					///< 0:初期化
		InitLayout,				///< 1:レイアウト初期化
		WaitShow,				///< 2:レイアウト表示待ち
		WaitHide,				///< 3:画面削除待ち
		BeginMenu,				///< 4:カードリストメニュー開始
		WaitCardPreviewBegin,	///< 5:[状態]カードリストメニュー終了待ち->[状態]カードプレビュー終了待ち
		WaitCardPreviewEnd,		///< 6:[状態]カードプレビュー終了待ち->[状態][状態前保持]
		WaitSelectCard,			///< 7:カード選択待ち
		WaitEdit,				///< 8:編集待ち
		CheckRareCard,			///< 9:レア素材カード消失チェック
		AskRareCardLost,		///< 10:[状態]レア素材カード消失確認待ち
		ClassChangeCommand,		///< 11:クラスチェンジキャラクター送信
		WaitCommand,			///< 12:クラスチェンジキャラクター結果待ち
		WaitMsg,				///< 13:メッセージBOX
		SetUpCompositStage,		///< 14:演出の初期化設定
		WaitCardFadeIn,			///< 15:カードフェードイン演出待ち
		WaitCompositStage,		///< 16:錬成演出待ち
		ClassChangeCardBeforeFadeOut,	///< 17:クラスチェンジ前のカードフェードアウト演出待ち
		ClassChangeCardNext,			///< 18:クラスチェンジ後のカードを設置
		StartCompositResult,			///< 19:結果演出開始
		ShowResultCard,					///< 20:クラスチェンジ後のカード全体表示演出待ち
		WaitUserClick,					///< 21:ユーザークリック待ち
		WaitToUserControl,				///< 22:ユーザー操作変更待ち
		WaitUserConfirm,				///< 23:確認待ち
		WaitHideResult,					///< 24:解像時のアニメーション待ち
		WaitUpdateCommand,				///< 25:送ったコマンドの反映待ち
		End						///< 26:終了
	}

// メンバ変数
	Status m_Status;
	/// <summary>
	/// Title object from layout control 0. It is hidden while the composit stage or a card detail
	/// preview is on screen, and shown again afterwards.
	/// </summary>
	GameObject m_TitleObj;
	/// <summary>
	/// Edit panel created in Init. _ShowHideSelectCardWindow always shows it in the opposite state
	/// from the card select window, so only one of the two is visible.
	/// </summary>
	GuiProduct m_LayoutCardClassChangeProduct;			/// カードクラスチェンジメニューの商品データ

	/// <summary>
	/// Material slots. _SetClassChangeCard fills them from the chosen card's material info,
	/// CheckRareCard reads them back, and ClassChangeCommand saves them before the command is
	/// queued.
	/// </summary>
	GuiCardCompositMaterialList m_MaterialCardList;
	GuiSellRareCardConfrimWindow m_SellRareCardConfrimWindow;   ///< レアカード素材確認
	/// <summary>
	/// Built on the same CardListScroll object that hosts the material list. The composit stage
	/// drives it through Begin, FadeCards and End, in that order.
	/// </summary>
	GuiCardComposit.StageInfo m_StageInfo;	///< 演出に必要なターゲット

	/// <summary>
	/// Source card thumbnail with its info. The info object is created once and reused, and each
	/// selection overwrites it through SetCard.
	/// </summary>
	GuiCardThumbnailList.Item m_CurrentCardItem;
	GuiCardThumbnailList.ItemInfo m_CurrentCardItemInfo = new GuiCardThumbnailList.ItemInfo();
	GuiCardClassChange.g_CardClassChangeLabel m_SrcCardClassChangeLabel;
	UILabel m_LabelNeedLevel;
	GuiCardComposit.g_FieldBattleBonusItem m_CurrentCardAutoAbility;
	GuiCardComposit.g_FieldBattleBonusItem m_CurrentCardExpand;

	/// <summary>
	/// Result card thumbnail with its info. Both are filled from the source card's evolve card in
	/// _SetClassChangeCard, and the info is passed to StartClassChange during the stage.
	/// </summary>
	GuiCardThumbnailList.Item m_ResultCardItem;
	GuiCardThumbnailList.ItemInfo m_ResultCardItemInfo = new GuiCardThumbnailList.ItemInfo();
	GuiCardClassChange.g_CardClassChangeLabel m_DstCardClassChangeLabel;
	GuiAutoAbilityList.AbilityDisplayItem m_DstAbilityDisplayItem;
	/// <summary>
	/// Card the source becomes after the class change, taken from GetEvolveCardInfo of the selected
	/// card.
	/// </summary>
	Db.DbManager.CardInfo m_DstClassChangeCard;
	UILabel m_Label_Level02;
	GuiCardComposit.g_FieldBattleBonusItem m_ResultCardAutoAbility;
	GuiCardComposit.g_FieldBattleBonusItem m_ResultCardExpand;

	/// <summary>
	/// Every entry is destroyed, and the list cleared, in OnHide.
	/// </summary>
	List<UIButtonMessage> m_ButtonMessageList = new List<UIButtonMessage>();

	/// <summary>
	/// The delegate instances are kept so that OnHide can remove the same objects that BeginMenu
	/// added to the thumbnail list events.
	/// </summary>
	EventDelegate m_OnCardClick;			/// カードを選択したとき
	EventDelegate m_OnCardLongPress;		/// カードを長押したとき

	GuiCardDetailInfoMenu m_CardDetailInfo;					///< カード詳細メニュー
	/// <summary>
	/// Kept for the same reason: OnHide removes this instance from the card detail's collision mask
	/// event.
	/// </summary>
	EventDelegate m_OnClickCardDetailCollisionMask;			///< カード詳細画面の背景を押したとき
	/// <summary>
	/// Status saved by _BeginShowCardDetail and restored when the preview closes.
	/// _OnSwitchCardDetail uses it to decide which panel to hide during the preview.
	/// </summary>
	Status m_BeforeCardDetailInfoStatus;					///< カード詳細に入る前のメニューの状態。

	UILabel m_LabelClassChangeGil;
	UnityEngine.GameObject m_ClassChangeButton;
	/// <summary>
	/// Starts true and is recomputed by _UpdateClassChangeInfo. While it is false, WaitEdit flashes
	/// the cost label every frame.
	/// </summary>
	bool m_bIsGilOK = true;

	/// <summary>
	/// The three condition arrays share one index: 0 is level, 1 is seed, 2 is material, as
	/// assigned in _SetClassChangeCard.
	/// </summary>
	TweenAlpha[] m_ConditionOKTweenArray = new TweenAlpha[MAX_Condition];
	GameObject[] m_ConditionOKArray = new GameObject[MAX_Condition];
	GameObject[] m_ConditionNGArray = new GameObject[MAX_Condition];
	/// <summary>
	/// Stage timer. It adds frame delta time and is reset to 0 at each stage transition, so each
	/// threshold (0.5, 1.0, 2.0 seconds) counts from the previous step.
	/// </summary>
	float m_CompositStageTime;
	CardSellLabelDisplayItem m_CardSellLabelDisplayItem;
	GuiCardComposit.StoneBonusDisplayItem m_SrcElementBonus;
	GuiCardComposit.StoneBonusDisplayItem m_DstElementBonus;


//##########################################################################
// 外部データ取得

// メンバ関数
	
	/// <summary>
	/// クラスチェンジシーン終了か
	/// </summary>
	public bool IsEnd { get { return m_Status == Status.End; } }

	/// <summary>
	/// カードリスト
	/// </summary>
	GuiSelectCardWindow selectCard
	{
		// Select window shared through the GuiManager singleton. Every access in this class goes
		// through this property.
		get { return GuiManager.Instance.selectCard; }
	}

//##########################################################################
// ハンドラ
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		// One step of the state machine runs per update. A return leaves the status unchanged, so
		// the same check repeats on the next frame.
		switch( m_Status )
		{
		case Status.Init:
			{
				string titleId = GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.CardClassChange);
				GuiManager.Instance.CreateMainMenuBg(this, GuiMainMenu.TabKind.Card);

				// Layout control 0 is taken as the title holder, and its Label_Title gets the menu
				// title text.
				m_TitleObj = GetLayoutControl(0);
				m_TitleObj.GetComponent<UILabel>("Label_Title", false).SetText(titleId.GetGuiText(), true);

				// The edit panel is created as a child of this object. If creation fails, all of
				// the setup below is skipped.
				GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutCardClassChange, null, new GuiProduct.CreateControlInstanceArg(gameObject, 0));
				if (go)
				{
					GuiProduct product = go.GetComponent<GuiProduct>();
					product.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
					m_LayoutCardClassChangeProduct = product;

					// 説明文

					go = product.GetLayoutControl("Window01");
					if (go)
					{
						go.GetComponentInChildren<UILabel>().SetText("$main_info_018".GetGuiText(), true);
					}

					// カード詳細

					go = product.GetLayoutControl("CardSrc");
					if (go)
					{
						// Source card thumbnail. Clicks are routed to __OnCardSrc. Status is
						// created and then the types in s_NeedTypes are deleted from it.
						m_CurrentCardItem = new GuiCardThumbnailList.Item(0);
						m_CurrentCardItem.Create(go, go);
						m_CurrentCardItem.CardDisplayItem.CreateStatus();
						Util.SetUpButton(m_CurrentCardItem.CardDisplayItem.ButtonObj, gameObject, "__OnCardSrc", string.Empty, GuiCardThumbnailList.CARD_BUTTON_NAME);
						Util.SetActive(go, true);
						m_CurrentCardItem.CardDisplayItem.DeleteStatus(GuiCardComposit.s_NeedTypes);
					}

					go = product.GetLayoutControl("CardListScroll");
					if (go)
					{
						// The stage info and the material list component are both attached to the
						// scroll object. Material clicks go to __OnMaterialCardClick.
						m_StageInfo = new GuiCardComposit.StageInfo(go, false);

						m_MaterialCardList = go.AddComponent<GuiCardCompositMaterialList>();
						m_MaterialCardList.kind = GuiCardCompositMaterialList.Kind.ClassChange;
						m_MaterialCardList.Create(Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString()));
						m_MaterialCardList.ClearSlot();
						m_MaterialCardList.m_OnClickButton.Add(new EventDelegate(this, "__OnMaterialCardClick"));
					}

					go = product.GetLayoutControl("CardLabel1");
					if (go)
					{
						m_SrcCardClassChangeLabel = new g_CardClassChangeLabel(go);
					}

					go = product.GetLayoutControl("CardLabel2");
					if (go)
					{
						go.GetComponent<UILabel>("Label_title", false).SetText("$card_class_008".GetGuiText(), true);
						m_LabelNeedLevel = go.GetComponent<UILabel>("Label_Level02", false);
					}

					// 属性ボーナス

					go = product.GetLayoutControl("ElementBonus01");
					if (go)
					{
						m_SrcElementBonus = new GuiCardComposit.StoneBonusDisplayItem(go);
					}

					// Controls are named from 1, so n = 0 finds "OK1". Both the OK and NG children
					// start active, and _SetClassChangeCard later leaves only one of each pair
					// active.
					for (int n = 0; n < MAX_Condition; ++n)
					{
						go = product.GetLayoutControl("OK" + (n + 1));
						if (go)
						{
							m_ConditionOKArray[n] = go.FindAllChildrenGameObject("OK", true);
							Util.SetActive(m_ConditionOKArray[n], true);

							m_ConditionNGArray[n] = go.FindAllChildrenGameObject("NG", true);
							Util.SetActive(m_ConditionNGArray[n], true);

							m_ConditionOKArray[n].GetComponentInChildren<UILabel>().SetText("$card_class_010".GetGuiText(), true);
							m_ConditionNGArray[n].GetComponentInChildren<UILabel>().SetText("$card_class_011".GetGuiText(), true);

							// The OK tween is enabled only when its condition is met, and its
							// factor is reset on each card set.
							m_ConditionOKTweenArray[n] = m_ConditionOKArray[n].GetComponentInChildren<TweenAlpha>();
						}
					}

					go = product.GetLayoutControl("CardLabel_title");
					if (go)
					{
						go.GetComponentInChildren<UILabel>().SetText("$card_class_003".GetGuiText(), true);
					}

					// 特殊
					
					go = product.GetLayoutControl("PlusIcon");
					if (go)
					{
						m_CurrentCardAutoAbility = new GuiCardComposit.g_FieldBattleBonusItem(go, true);
					}
					
					// エクスパンド
					
					go = product.GetLayoutControl("SkillIcon");
					if (go)
					{
						m_CurrentCardExpand = new GuiCardComposit.g_FieldBattleBonusItem(go, false);
					}

					go = product.GetLayoutControl("Window02");
					if (go)
					{
						go.GetComponentInChildren<UILabel>().SetText("$main_info_019".GetGuiText(), true);
					}

					go = product.GetLayoutControl("CardLabel3");
					if (go)
					{
						m_DstCardClassChangeLabel = new g_CardClassChangeLabel(go);
					}

					// Result card thumbnail. Clicks go to __OnCardDst, and it is set up the same
					// way as the source thumbnail.
					go = product.GetLayoutControl("CardSrc2");
					if (go)
					{
						m_ResultCardItem = new GuiCardThumbnailList.Item(0);
						m_ResultCardItem.Create(go, go);
						m_ResultCardItem.CardDisplayItem.CreateStatus();

						Util.SetUpButton(m_ResultCardItem.CardDisplayItem.ButtonObj, gameObject, "__OnCardDst", string.Empty, GuiCardThumbnailList.CARD_BUTTON_NAME);
						Util.SetActive(go, true);
						m_ResultCardItem.CardDisplayItem.DeleteStatus(GuiCardComposit.s_NeedTypes);
					}
					
					// 特殊
					
					go = product.GetLayoutControl("Ablity");
					if (go)
					{
						m_DstAbilityDisplayItem = new GuiAutoAbilityList.AbilityDisplayItem(go);
					}
					
					// 属性ボーナス
					
					go = product.GetLayoutControl("UniqueName_17");
					if (go)
					{
						m_DstElementBonus = new GuiCardComposit.StoneBonusDisplayItem(go);
					}
					
					// カード情報

					go = product.GetLayoutControl("UniqueName");
					UILabel label = go.GetComponent<UILabel>("Label_title", true);
					label.SetText("$card_info_006".GetGuiText(), true);
					m_Label_Level02 = go.GetComponent<UILabel>("Label_Level02", true);
					
					// 特殊
					
					go = product.GetLayoutControl("PlusIcon2");
					if (go)
					{
						m_ResultCardAutoAbility = new GuiCardComposit.g_FieldBattleBonusItem(go, true);
					}
					
					// エクスパンド
					
					go = product.GetLayoutControl("SkillIcon2");
					if (go)
					{
						m_ResultCardExpand = new GuiCardComposit.g_FieldBattleBonusItem(go, false);
					}

					// ギル消費

					go = product.GetLayoutControl("CellLabel");
					if (go)
					{
						m_CardSellLabelDisplayItem = new CardSellLabelDisplayItem(go);
						// The cost label comes from the sell label item. _UpdateClassChangeInfo
						// writes to it, and WaitEdit flashes it.
						m_LabelClassChangeGil = m_CardSellLabelDisplayItem.m_Label_Cost;
					}

					// ボタン

					go = product.GetLayoutControl("Button1");
					// The class change button calls __OnClickClassChangeButton. Its text key is
					// passed at setup.
					m_ClassChangeButton = Util.SetUpButton(go, gameObject, "__OnClickClassChangeButton", "$card_class_002", "Button");

					// レアカード素材確認
					m_SellRareCardConfrimWindow = GuiSellRareCardConfrimWindow.Create(this, GuiSellRareCardConfrimWindow.Kind.ClassChange);
					m_SellRareCardConfrimWindow.ShowHide(false, false);
				}

				// Moves on to BeginMenu even when the panel could not be created.
				m_Status = Status.BeginMenu;
			}
			break;
		case Status.InitLayout:
			// Waits for the warehouse task started in BeginMenu before setting up the select
			// window.
			if (_IsExistTaskId(ref m_TaskId)) return;
			selectCard.SetUp(GuiCardThumbnailList.Kind.ClassChange, true);
			// Showing the select window also hides the edit panel.
			_ShowHideSelectCardWindow(true);

			m_Status = Status.WaitShow;
			break;
		case Status.WaitShow:
			// Both the select window show animation and the edit panel hide animation must finish
			// before selection is allowed.
			if(!selectCard.IsShowHideLoopLayoutControl(true)) return;
			if(!m_LayoutCardClassChangeProduct.IsShowHideLoopLayoutControl(false)) return;
			GuiManager.Instance.SetNextMenuFinish();
			m_Status = Status.WaitSelectCard;
			break;
		case Status.WaitHide:
			// Runs after OnHide. It waits for the hide animation, then queues syncs only for the
			// card deck and warehouse data that need them.
			if(!IsHideLoop) return;
			List<NetworkManager.OriginalCommandArg> originalCommandArgList = new List<NetworkManager.OriginalCommandArg>();
			if (Db.Api.IsNeedSyncCardDeck(false))
			{
				originalCommandArgList.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "CardDeck"));
			}
			
			if (Db.Api.IsNeedSyncWareHouse())
			{
				originalCommandArgList.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "WareHouse"));
			}

			if (0 < originalCommandArgList.Count)
			{
				// Two commands are queued. The second assignment leaves the rebuild command's id
				// in m_TaskId, and WaitUpdateCommand waits on that id.
				m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate, originalCommandArgList.ToArray());
				m_TaskId = App.Api.AddMainAsyncCommand(Db.DbPartyManager.rebulidPlayer, null);
			}

			// Clears the slots and overwrites the evolve card id set by _SetClassChangeCard with a
			// fixed value.
			m_MaterialCardList.ClearSlot();
			Db.Api.SetEvolveCard(65535);

			m_Status = Status.WaitUpdateCommand;
			break;
		case Status.WaitUpdateCommand:
			if (_IsExistTaskId(ref m_TaskId)) return;
			// Ends only when the connection check passes. Otherwise the status stays
			// WaitUpdateCommand and the check runs again on later frames.
			if (_CheckNetworkConnection())
			{
				_SleepProductCheckCache();
				m_Status = Status.End;
			}
			break;

		case Status.WaitEdit:
			// Brings the back button back if it is hidden, so the user can return to card
			// selection.
			if (GuiManager.Instance.mainMenu.IsBackButtonHideLoop)
			{
				GuiManager.Instance.MainMenuShowHideBackButton(true);
			}

			if(m_CurrentCardItem != null)
			{
				m_CurrentCardItem.OnUpdate();
			}
			
			if(m_ResultCardItem != null)
			{
				m_ResultCardItem.OnUpdate();
			}

			// Flashes the cost label between white and red every frame while the player cannot
			// pay.
			if(!m_bIsGilOK)
			{
				Util.SetFlushColor(m_LabelClassChangeGil, Color.white, Color.red);
			}
			break;

		case Status.WaitMsg:
			{
				// A result of -1 means the box is still open. Any other result returns to editing.
				int result = Util.CheckMessageBox(ref m_MsgHandle);
				if(result != -1)
				{
					m_Status = Status.WaitEdit;
				}
			}
			
			break;

		case Status.CheckRareCard:
			// IgnoreRareCheck is reset before each check. If any rare material is found, the
			// confirm window is used; otherwise the command is sent directly.
			Db.DbManager.CardInfo[] src = m_MaterialCardList.GetCards(false);
			m_SellRareCardConfrimWindow.m_List.IgnoreRareCheck = false;
			if (m_SellRareCardConfrimWindow.CheckRareCard(src, false))
			{
				m_Status = Status.AskRareCardLost;
			}
			else
			{
				m_Status = Status.ClassChangeCommand;
			}
			break;
		case Status.AskRareCardLost:
			// Result 0 confirms and 1 cancels back to editing. Any other value keeps waiting.
			switch (m_SellRareCardConfrimWindow.Result)
			{
				case 0: // BACK OK
					m_Status = Status.ClassChangeCommand;
					break;
				case 1: // BACK ESCAPE
					m_Status = Status.WaitEdit;
					break;
			}
			break;

		case Status.ClassChangeCommand:
			// Slots are saved before the command list is built. The list holds optional CardDeck
			// and WareHouse syncs, then EvolveCard every time, then a warehouse command when
			// warehouse materials are used.
			m_MaterialCardList.SaveCards();

			List<NetworkManager.OriginalCommandArg> classChangeOriginalCommandArgList = new List<NetworkManager.OriginalCommandArg>();
			if (Db.Api.IsNeedSyncCardDeck(false))
			{
				classChangeOriginalCommandArgList.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "CardDeck"));
			}
			
			if (Db.Api.IsNeedSyncWareHouse())
			{
				classChangeOriginalCommandArgList.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "WareHouse"));
			}
			classChangeOriginalCommandArgList.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execCommand, "EvolveCard"));
			if (Db.Api.HasEvolveWareHouseMaterialCardList())
			{
				classChangeOriginalCommandArgList.Add(new NetworkManager.OriginalCommandArg(NetworkManager.execWareHouse, null));
			}
			
			m_TaskId = App.Api.AddMainAsyncCommand(NetworkManager.execOriginalCommandCoordinate, classChangeOriginalCommandArgList.ToArray());
			// The back button stays hidden from sending until the result card is under user
			// control.
			GuiManager.Instance.MainMenuShowHideBackButton(false);

			m_Status = Status.WaitCommand;
			break;
		
		case Status.WaitCommand:
			if (Util.IsExistTaskId(ref m_TaskId)) return;		// 処理が終わるのを待つ
			if(_CheckNetworkConnection())
			{
				// These flags put the detail view into stage mode, which shows the card as it was
				// before the change. If ShowCardDetail returns false, the network check and call
				// repeat on the next frame.
				m_CardDetailInfo.EnableBackButton = false;
				m_CardDetailInfo.IsGetCard = true;
				m_CardDetailInfo.IsStage = true;
				m_CardDetailInfo.EnableShowLoopScroll = false;
				if (m_CardDetailInfo.ShowCardDetail(m_CurrentCardItemInfo, false))
				{
					m_LayoutCardClassChangeProduct.ShowHideLayoutControl(false, false);
					m_Status = Status.SetUpCompositStage;
				}
			}
			break;

		case Status.SetUpCompositStage:
			// Waits for the detail resources to load and for the edit panel to finish hiding
			// before the stage begins.
			if (!m_CardDetailInfo.IsLoadResource()) return;
			if (!m_LayoutCardClassChangeProduct.IsShowHideLoopLayoutControl(false)) return;

			Util.SetActive(m_TitleObj, false);

			m_StageInfo.Begin(false);
			m_CardDetailInfo.AutoFadeIn = true;
			m_CompositStageTime = 0;
			m_Status = Status.WaitCardFadeIn;
			break;

		case Status.WaitCardFadeIn:
			// After the detail fade-in ends, waits a further 0.5 seconds before the material cards
			// fade and their effect plays.
			if (m_CardDetailInfo.IsFadeing) return;

			m_CompositStageTime += Api.GetDeltaTime();
			if (m_CompositStageTime < 0.5f) return;

			m_StageInfo.FadeCards(false);
			m_MaterialCardList.PlayCompositCardEffect();

			m_CompositStageTime = 0;
			m_Status = Status.WaitCompositStage;
			break;

		case Status.WaitCompositStage:
			
			m_CompositStageTime += Api.GetDeltaTime();

			// The timer keeps running while the stage product hides. If hiding takes 1.2 seconds,
			// for example, the 1.0 second check is already met when hiding ends.
			if (!m_StageInfo.m_Product.IsHideLoop) return;

			if (m_CompositStageTime < 1.0f) return;
			m_StageInfo.End();

			// Plays the composit effect and sound, then waits 2.0 seconds before the detail
			// switches to the result card.
			Effect.Api.CreateMenuEffect(Effect.Constants.MenuEffectResident.m_gousei_004, Util.ConvRangeZeroToOne(Vector2.zero));
			Api.PlaySE(Constants.SoundEffectKind.system_se_gousei);

			m_CompositStageTime = 0;
			m_Status = Status.ClassChangeCardBeforeFadeOut;
			break;

		case Status.ClassChangeCardBeforeFadeOut:
			
			m_CompositStageTime += Api.GetDeltaTime();
			
			if (m_CompositStageTime < 2.0f) return;
			
			m_CardDetailInfo.StartClassChange(m_ResultCardItemInfo);
			
			m_CompositStageTime = 0;
			m_Status = Status.ClassChangeCardNext;
			break;

		case Status.ClassChangeCardNext:
			if (!m_CardDetailInfo.IsLoadResource()) return;
			
			// The rare icon is turned off during the result fade-in and turned back on in
			// StartCompositResult.
			m_CardDetailInfo.EnableRareIcon = false;
			m_CardDetailInfo.AutoFadeIn = true;
			m_Status = Status.ShowResultCard;
			break;
		case Status.ShowResultCard:
			if (m_CardDetailInfo.IsFadeing) return;

			// The cut-in text is filled with the rarity of the result card's sheet.
			string formatMessage = string.Format("$card_class_013".GetGuiText().GetDisplayText(), m_ResultCardItemInfo.Sheet.GetRarity());

			m_CardDetailInfo.PlayRareAnim();
			Api.ShowCutInMessage("$card_class_012", formatMessage);

			m_CompositStageTime = 0;
			m_Status = Status.StartCompositResult;
			break;

		case Status.StartCompositResult:
			m_CompositStageTime += Api.GetDeltaTime();
			// Three conditions must all hold before control moves on: at least 1 second has
			// passed, the cut-in is hidden, and the rare animation has finished.
			if (m_CompositStageTime < 1.0f) return;
			if (!GuiManager.Instance.cutInMessage.IsMessageHide()) return;

			if (!m_CardDetailInfo.IsFinishRareAnim()) return;
			m_CardDetailInfo.EnableRareIcon = true;
			m_CardDetailInfo.ToClassChangeUserControl();

			m_Status = Status.WaitToUserControl;
			break;

		case Status.WaitToUserControl:
			if (!m_CardDetailInfo.IsLoadResource()) return;

			// IsGetCard is cleared once the detail has switched to user control, and the back
			// button is shown so the user can leave the result.
			m_CardDetailInfo.IsGetCard = false;
			GuiManager.Instance.MainMenuShowHideBackButton(true);
			m_Status = Status.WaitUserConfirm;
			break;

		case Status.WaitUserConfirm:
			// When the user closes the detail, its resources unload. The thumbnail list is then
			// rebuilt to reflect the changed card, and selection is shown again.
			if (m_CardDetailInfo.IsUnLoadResource())
			{
				selectCard.m_ThumbnailList.ReBuild(true);
				_ShowHideSelectCardWindow(true);
				m_Status = Status.WaitHideResult;
			}
			break;

		case Status.WaitHideResult:
			if(!selectCard.IsShowHideLoopLayoutControl(true)) return;
			
			m_CardDetailInfo.AutoFadeIn = true;
			Util.SetActive(m_TitleObj, true);
			
			// Back in selection, the deck tab is refreshed and the back button is hidden.
			GuiManager.Instance.MainMenuUpdateTabDeck(true);
			GuiManager.Instance.MainMenuShowHideBackButton(false);
			m_Status = Status.WaitSelectCard;
			break;

		case Status.WaitCardPreviewBegin:
			// Preview start: once resources load, the panel under the preview is hidden. When they
			// unload, the status saved before the preview is restored.
			if (m_CardDetailInfo.IsLoadResource())
			{
				_OnSwitchCardDetail(true);
				m_Status = Status.WaitCardPreviewEnd;
			}
			break;

		case Status.WaitCardPreviewEnd:
			if (m_CardDetailInfo.IsUnLoadResource())
			{
				_OnSwitchCardDetail(false);
				m_Status = m_BeforeCardDetailInfoStatus;
			}
			break;

		case Status.BeginMenu:
			
			// Reached from Init and from the public BeginMenu. Each pass adds new delegates, and
			// OnHide removes them.
			m_CardDetailInfo = GuiManager.Instance.cardDetail;

			// Starts the warehouse task whose id InitLayout waits on.
			selectCard._CreateWarehouseTask(ref m_TaskId);
			m_OnCardClick = new EventDelegate(__OnCardClick);
			selectCard.m_ThumbnailList.m_OnClickButton.Add(m_OnCardClick);
			m_OnCardLongPress = new EventDelegate(__OnCardLongPress);
			selectCard.m_ThumbnailList.m_OnLongPressItem.Add(m_OnCardLongPress);

			m_OnClickCardDetailCollisionMask = new EventDelegate(__OnClickCardDetailCollisionMask);

			m_CardDetailInfo.m_OnClickCollisionMask.Add(m_OnClickCardDetailCollisionMask);

			selectCard.m_ThumbnailList.statusType = GuiCardThumbnailList.StatusType.Default;
			
			m_Status = Status.InitLayout;
			break;
		}
	}


	protected override void OnHide()
	{
		base.OnHide();
		
		// Unregisters the delegates, destroys the button messages and closes the select window. It
		// then sets WaitHide so that OnUpdateProduct runs the final sync.
		selectCard.m_ThumbnailList.m_OnClickButton.Remove(m_OnCardClick);
		selectCard.m_ThumbnailList.m_OnLongPressItem.Remove(m_OnCardLongPress);

		for (int n = 0; n < m_ButtonMessageList.Count; ++n)
		{
			Destroy(m_ButtonMessageList[n]);
		}

		m_ButtonMessageList.Clear();
		
		selectCard.Close();
		
		if (m_CardDetailInfo != null)
		{
			m_CardDetailInfo.m_OnClickCollisionMask.Remove(m_OnClickCardDetailCollisionMask);
		}

		GuiManager.Instance.MainMenuShowHideBackButton(false);
		m_Status = Status.WaitHide;
	}

	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Tabs can be used only while a card is being chosen. bEnableCollision is not changed.
		switch (m_Status)
		{
		case Status.WaitSelectCard:
			return true;
		}
		return false;
	}


	public override bool OnBackButtonClick()
	{
		// Only WaitEdit is handled here: back returns to card selection. Every other state is
		// passed to the base class.
		switch (m_Status)
		{
		case Status.WaitCardPreviewEnd:
			break;
		case Status.WaitEdit:
			GuiManager.Instance.MainMenuShowHideBackButton(false);
			_ShowHideSelectCardWindow(true);
			m_Status = Status.WaitSelectCard;
			return true;
		case Status.WaitUserConfirm:
			break;
		default:
			break;
		}
		
		return base.OnBackButtonClick();
	}

	public override bool OnAndroidBackButtonClick()
	{
		switch (m_Status)
		{
		// The Android back key in the rare confirm state acts as that window's false button. If
		// the window does not handle it, the base class does.
		case Status.AskRareCardLost:
			if (m_SellRareCardConfrimWindow._OnClickButton(false))
			{
				return true;
			}
			break;

		default:
			break;
		}
		return base.OnAndroidBackButtonClick();
	}

//##########################################################################
// メソッド

	public void BeginMenu()
	{
		// Skips Init, so the layout built on the first run is reused while the delegates and
		// select window are set up again.
		_WakeUpProduct();
		
		m_Status = Status.BeginMenu;
	}


	void _UpdateClassChangeInfo()
	{
		// Cost text is the prefix text plus the formatted cost. Colors are reset only when the
		// player can pay; otherwise WaitEdit's flashing sets them.
		int compositCost = m_CurrentCardItemInfo.Card.GetClassChangeCost();

		string dispGil = new GuiText("$card_class_001").GetDisplayText() + Util.GetGilStr(compositCost, true);

		m_bIsGilOK = Util.IsGilOK(compositCost);
		
		m_LabelClassChangeGil.SetText(dispGil.GetGuiText(), true);

		if (m_bIsGilOK)
		{
			m_LabelClassChangeGil.SetColor(Color.white);
			m_LabelClassChangeGil.SetLabelEffectColor(new Color(1, 1, 1, 0.5f));
		}
	}


	void _ShowHideSelectCardWindow(bool bIsShow)
	{
		selectCard.ShowHide(bIsShow);
		// The edit panel is shown exactly when the select window is hidden.
		m_LayoutCardClassChangeProduct.ShowHideLayoutControl((bIsShow ? false : true), false);

		// Hiding the select window reads the current card's cost, so _SetClassChangeCard must have
		// run first, as it does in _OnSelectCardClickEvent.
		if (bIsShow == false)
		{
			_UpdateClassChangeInfo();
		}
	}


	void _OnSwitchCardDetail(bool bIsShowCardDetail)
	{
		// The saved status decides which panel the preview hides. For any other status only the
		// title is toggled.
		switch (m_BeforeCardDetailInfoStatus)
		{
		case Status.WaitSelectCard:
			selectCard.SwitchCardDetail(bIsShowCardDetail);
			break;
		case Status.WaitEdit:
			Util.SetActive(m_LayoutCardClassChangeProduct.gameObject, !bIsShowCardDetail);
			if (bIsShowCardDetail == false)
			{
				m_LayoutCardClassChangeProduct.gameObject.PlayAction(Constants.Action.ShowLoop, 0);
			}
			break;
		}

		if (bIsShowCardDetail == false)
		{
			// When the preview changed a favorite flag, material info is refreshed and the current
			// card is applied again so that slots and conditions match.
			if (m_CardDetailInfo.IsChangeFavorite)
			{
				Db.Api.UpdateMaterialCardInfo();
				if (m_CurrentCardItemInfo.Card != null)
				{
					_SetClassChangeCard(m_CurrentCardItemInfo);
				}
			}
		}
		m_CardDetailInfo.AutoFadeIn = true;
		
		Util.SetActive(m_TitleObj, !bIsShowCardDetail);
	}

//##########################################################################
// コールバック


	// カード詳細画面の背景を押したとき
	void __OnClickCardDetailCollisionMask()
	{
		Util.ConsoleLog("" + (MainLoop.IsTTY() ? "__OnClickCardDetailCollisionMask" : ""));
	}
	

	// クラスチェンジボタンを押したとき
	void __OnClickClassChangeButton()
	{
		Util.ConsoleLog("" + (MainLoop.IsTTY() ? "__OnClickClassChangeButton" : ""));
		// Ignored outside WaitEdit. Every failed check adds a text key, in this order: gil,
		// material, seed, level.
		if (m_Status != Status.WaitEdit) return;

		int compositCost = m_CurrentCardItemInfo.Card.GetClassChangeCost();
		
		String strErrorText = null;
		List<string> errList = new List<string>();
		
		if (Db.Api.GetParameter(Db.DbManager.ParameterType.Gill) < compositCost)
		{
			errList.Add("$card_class_004");
		}
		
		if (m_CurrentCardItemInfo.Card.IsClassChangeMaterial() == false)
		{
			errList.Add("$card_class_005");
		}

		if (m_CurrentCardItemInfo.Card.IsClassChangeSeed() == false)
		{
			errList.Add("$card_class_006");
		}

		if (m_CurrentCardItemInfo.Card.IsClassChangeLevel() == false)
		{
			errList.Add("$card_class_007");
		}

		if (0 < errList.Count)
		{
			strErrorText = String.Empty;
			// Texts are joined with the separator only between entries. Two failures, A and B,
			// give A, the separator, then B.
			for (int i = 0; i < errList.Count; ++i)
			{
				strErrorText += errList[i].GetGuiText().GetDisplayText();
				if (i + 1 < errList.Count)
				{
					strErrorText += "@r@r";
				}
			}
		}

		// The decide sound plays whether or not checks fail. On failure a message box opens and
		// WaitMsg waits for it; otherwise the rare check begins.
		Util.PlayDecideSE();

		if (String.IsNullOrEmpty(strErrorText) == false)
		{
			Util.CheckMessageBox(ref m_MsgHandle, "$main_info_017", strErrorText, GuiMessageBox.Buttons.OK, GuiMessageBox.Skin.Default, true, null, Constants.SoundEffectKind.system_se_attention_01);
			m_Status = Status.WaitMsg;
			return;
		}

		m_Status = Status.CheckRareCard;
	}

	// カードを選択したとき
	void __OnCardClick()
	{
		Util.ConsoleLog("" + (MainLoop.IsTTY() ? "__OnCardClick" : ""));
		// The decide sound plays only when the click was accepted.
		if (_OnSelectCardClickEvent(false))
		{
			Util.PlayDecideSE();
		}
	}
	
	// カードを選択したとき
	void __OnCardLongPress()
	{
		Util.ConsoleLog("" + (MainLoop.IsTTY() ? "__OnCardLongPress" : ""));
		if (_OnSelectCardClickEvent(true))
		{
			Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}
	}

	void __OnCardSrc()
	{
		Util.ConsoleLog("" + (MainLoop.IsTTY() ? "__OnCardSrc" : ""));
		// Previews only while editing. The sound plays only when the detail view accepted the
		// item.
		if (m_Status != Status.WaitEdit) return;
		if (_BeginShowCardDetail(m_CurrentCardItem))
		{
			Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}
	}

	void __OnCardDst()
	{
		Util.ConsoleLog("" + (MainLoop.IsTTY() ? "__OnCardDst" : ""));
		if (m_Status != Status.WaitEdit) return;
		if (_BeginShowCardDetail(m_ResultCardItem))
		{
			Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}
	}
	
	void __OnMaterialCardClick()
	{
		Util.ConsoleLog("" + (MainLoop.IsTTY() ? "__OnMaterialCardClick" : ""));
		if (m_Status != Status.WaitEdit) return;
		
		// If the detail does not open and the slot's image id is -1, an error sound plays instead.
		GuiCardCompositMaterialList.Item item = m_MaterialCardList.GetSelectItem() as GuiCardCompositMaterialList.Item;
		if (_BeginShowCardDetail(item.item))
		{
			Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		}
		else
		{
			var info = item.Info;
			if (info != null)
			{
				if (info.ImageId == -1)
				{
					Api.PlaySE(Constants.SoundEffectKind.system_se_error_01);
				}
			}
		}
	}

	bool _BeginShowCardDetail(GuiCardThumbnailList.Item item)
	{
		// The status is saved only when the detail actually opens, so a refused preview leaves the
		// status unchanged.
		if (m_CardDetailInfo.ShowCardDetail(item))
		{
			m_BeforeCardDetailInfoStatus = m_Status;
			m_Status = Status.WaitCardPreviewBegin;
			return true;
		}
		return false;
	}

	void _SetClassChangeCard(GuiCardThumbnailList.ItemInfo info)
	{
		// キャラ名
		m_CurrentCardItemInfo.SetCard(info.Card);
		
		// Copies the card into the reused info, then refreshes the thumbnail with rarity sort
		// status.
		m_CurrentCardItem.SetItem(0, m_CurrentCardItemInfo);
		m_CurrentCardItem.CardDisplayItem.SetStatus(GuiCardThumbnailList.StatusType.Default, m_CurrentCardItemInfo, GuiSortCardWindow.SortKind.Rare);
		
		// 特殊
		if (m_CurrentCardAutoAbility != null)
		{
			m_CurrentCardAutoAbility.Set(info.Card);
		}
		// エクスパンド
		if (m_CurrentCardExpand != null)
		{
			m_CurrentCardExpand.Set(info.Card);
		}
		
		// Rarity is 1-based and the stone count list is 0-based, so a rarity 3 card reads entry 2.
		int elementIndex = info.Card.getCard().GetRarity() - 1;
		int addElementRate = Db.Api.GetCardStoneCountList()[elementIndex];
		m_SrcElementBonus.Set(info.Card, info.Card);
		// タイトル
		m_SrcElementBonus.m_LabelTitle.SetText(String.Format(new GuiText("$card_class_009").GetDisplayText(), info.Card.factor, addElementRate).GetGuiText(), true);
		// どうやらここはずっと無効らしい…
		m_SrcElementBonus.m_Label_Bonus.SetEnable(false);
		// The text is still set even though the label is disabled.
		m_SrcElementBonus.m_Label_Bonus.SetText(String.Format(new GuiText("$card_info_019").GetDisplayText(), info.Card.factor, addElementRate).GetGuiText(), true);
		// どうやらここはずっと無効らしい…
		m_SrcElementBonus.m_Label_MAX.SetEnable(false);
		
		// 素材カード
		m_SrcCardClassChangeLabel.Set(info.Card);

		// クラスチェンジに必要な最低Lv
		m_LabelNeedLevel.SetText(Util.GetGuiText(Util.GetLvStr(info.Card.GetClassChangeLevel(), false)), true);
		
		// クラスチェンジ条件
		bool bExist = true;
		// The condition order here (level, seed, material) differs from the order of the error
		// checks in __OnClickClassChangeButton.
		for (int i = 0; i < MAX_Condition; ++i)
		{
			switch (i)
			{
			case 0:
				bExist = info.Card.IsClassChangeLevel();
				break;
			case 1:
				bExist = info.Card.IsClassChangeSeed();
				break;
			case 2:
				bExist = info.Card.IsClassChangeMaterial();
				break;
			}

			Util.SetActive(m_ConditionOKArray[i], bExist);
			Util.SetActive(m_ConditionNGArray[i], !bExist);
			
			Util.SetEnable(m_ConditionOKTweenArray[i], bExist);
			m_ConditionOKTweenArray[i].tweenFactor = 0;
		}
		
		// 変更後カード
		m_DstClassChangeCard = info.Card.GetEvolveCardInfo();
		// IsUpdateGetCard is cleared before the evolve card is set into the result info.
		m_ResultCardItemInfo.IsUpdateGetCard = false;
		m_ResultCardItemInfo.SetCard(m_DstClassChangeCard);
		
		m_ResultCardItem.SetItem(0, m_ResultCardItemInfo);
		m_ResultCardItem.CardDisplayItem.SetStatus(GuiCardThumbnailList.StatusType.Default, m_ResultCardItemInfo, GuiSortCardWindow.SortKind.Rare);
		
		// 属性
		m_DstElementBonus.Set(m_DstClassChangeCard, m_DstClassChangeCard);
		
		// 素材カード
		m_DstCardClassChangeLabel.Set(m_DstClassChangeCard);
		
		// ユニークスキル
		m_DstAbilityDisplayItem.Set(m_DstClassChangeCard);
		
		// 特殊
		if (m_ResultCardAutoAbility != null)
		{
			m_ResultCardAutoAbility.Set(m_DstClassChangeCard);
		}
		// エクスパンド
		if (m_ResultCardExpand != null)
		{
			m_ResultCardExpand.Set(m_DstClassChangeCard);
		}

		// The result panel shows the evolve card's maximum level.
		m_Label_Level02.SetText(Util.GetGuiText(Util.GetLvStr(m_DstClassChangeCard.getMaxLevel(), false)), true);
		
		// 素材
		m_MaterialCardList.ClearSlot();
		Db.DbManager.MaterialCardInfo[] materialArray = info.Card.GetMaterialCardInfo();
		// Slot n matches material n. A material whose name has no dictionary id is skipped, and
		// its slot stays cleared.
		for (int n = 0; n < materialArray.Length; ++n)
		{
			Db.DbManager.MaterialCardInfo classMaterial = materialArray[n];
			GuiCardThumbnailList.ItemInfo itemInfo = new GuiCardThumbnailList.ItemInfo();
			
			string cardName = classMaterial.card_name;
			int cardId = GuiCardThumbnailList.GetDictionaryIdName(cardName);
			if (cardId == -1) continue;	// 非対応ID対応。

			GuiCardCompositMaterialList.Item item = m_MaterialCardList.GetItem(n) as GuiCardCompositMaterialList.Item;
			// A material the player owns shows the local card. Otherwise a dictionary entry built
			// from the id is shown.
			if (classMaterial.local_card != null)
			{
				itemInfo.SetCard(classMaterial.local_card);
			}
			else
			{
				itemInfo.SetDictionary(cardId, false, false, false, false, false);
			}
			item.SetClassChange(itemInfo, classMaterial);
		}
		
		// 対象カードのローカルデータIDをセット
		Db.Api.SetEvolveCard(info.Card.local_index);
	}



	/// <summary>
	/// Accepts input only in WaitSelectCard or WaitEdit, and not when the Android back key goes
	/// home. A long press opens the preview; a short press in WaitSelectCard picks the card.
	/// </summary>
	bool _OnSelectCardClickEvent(bool bIsLongPress)
	{
		// タブ見切れ対策
		switch (m_Status)
		{
		case Status.WaitSelectCard:
		case Status.WaitEdit:
			if (GuiManager.Instance.IsAndroidBackKeyToHome())
			{
				return false;
			}
			break;
		default:
			return false;
		}

		// Clicks are ignored unless the select window is waiting for a choice.
		if (!selectCard.IsWaitSelect) return false;
		
		// クリックされたカード情報
		GuiCardThumbnailList.Item item = selectCard.m_ThumbnailList.GetSelectItem() as GuiCardThumbnailList.Item;
		GuiCardThumbnailList.ItemInfo info = item.itemInfo;
		if (info == null) return false;
		
		// 長押しされたときはカード情報表示
		if (bIsLongPress)
		{
			if (_BeginShowCardDetail(item))
			{
				// After a long press opens the preview, the card's new mark is cleared.
				item.CardDisplayItem.IsNew = false;
				return true;
			}
			return false;
		}

		switch (m_Status)
		{
		case Status.WaitSelectCard:
			// Locked cards are refused with an error sound.
			if (item.CardDisplayItem.IsLock)
			{
				Api.PlaySE(Constants.SoundEffectKind.system_se_error_01);
				return false;
			}
			// The card is set before the select window hides, because hiding computes the cost
			// from it.
			_SetClassChangeCard(info);

			_ShowHideSelectCardWindow(false);
			GuiManager.Instance.MainMenuShowHideBackButton(true);
			m_Status = Status.WaitEdit;
			break;
		default:
			break;
		}

		// Also returns true for a short press in WaitEdit, which changes nothing.
		return true;
	}

//##########################################################################
// クラス宣言
	
	/// <summary>
	/// カードクラスチェンジ名
	/// </summary>
	public class g_CardClassChangeLabel
	{
		/// <summary>
		/// Name and level labels for one card: name, current level, and the level cap for the
		/// card's rarity.
		/// </summary>
		GameObject m_Obj;
		UILabel m_Label_Name;
		UILabel m_Label_Level;
		UILabel m_Label_Max;
		UISprite m_Sprite_Card;

		public g_CardClassChangeLabel(GameObject go)
		{
			m_Obj = go;
			m_Label_Name = go.GetComponent<UILabel>("Label_Name", false);
			m_Label_Level = go.GetComponent<UILabel>("Label_Level01", false);
			m_Label_Max = go.GetComponent<UILabel>("Label_Max", false);
			m_Sprite_Card = go.GetComponent<UISprite>("Sprite_Card", false);
		}
		
		public void Set(Db.DbManager.CardInfo card)
		{
			// The cap comes from the card's rarity, through the book level cap table.
			int levelCap = Db.Api.GetCardLevelCapForBook(card.getCard().GetRarity());
			
			m_Label_Name.SetText(Util.GetGuiText(card.getCard().GetNameTextId()), true);
			m_Label_Level.SetText(Util.GetGuiText(Util.GetLvStr(card.level, false)), true);
			m_Label_Max.SetText(Util.GetGuiText(Util.GetLvStr(levelCap, true)), true);
		}
	}
}
