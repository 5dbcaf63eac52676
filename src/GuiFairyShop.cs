/*
 * Runs the fairy shop menu as a state machine that advances once per frame. On its first pass,
 * OnUpdateProduct builds the title bar, the scrolling fairy list, the unlock confirm window and
 * the result window. It then waits for the 3D fairy viewer to load and settles in WaitSelect.
 * Button callbacks only move m_Status to a request state; later update passes open message boxes,
 * change the local DB and queue server commands, polling the task id and session result before
 * going back to WaitSelect. Fairy tickets are spent one at a time to unlock a fairy, or traded one
 * or five at a time through the FairyToRevival command. Hiding passes through viewer unload and an
 * optional party rebuild before End.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Cinema;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.App;
using Ixrelin.Field;
using Ixrelin.Renderer;
using Ixrelin.Effect;
using Ixrelin.Sound;
using Api = Ixrelin.Db.Api;
using Util = Ixrelin.Gui.Util;
using Constants = Ixrelin.Gui.Constants;
using CameraManager = Ixrelin.Renderer.CameraManager;

public class GuiFairyShop : GuiBaseMenu {
	//------------------------------------
	//-- フィールド

	private Status m_Status;
	private GameObject m_TitleObj;

	private GuiCharaViewer m_CharaViewer;
	private GuiProduct m_FairyList;
	private GuiFairyShopList m_FairyShopList;
	/// <summary>
	/// Key of the fairy last made current in the list. Unlock requests are ignored while it is null
	/// or empty, and the unlock command derives its numeric id from it.
	/// </summary>
	private string m_selectedItemDataId;

	private GameObject m_UnlockButtonObj;
	private GuiProduct m_ConfirmWindow;
	private GuiProduct m_TitleMenu;
	private GuiProduct m_GetFairyWindow;
	/// <summary>
	/// True when the fairy being loaded differs from the one the viewer already held. In that case
	/// _PlayFairyMotion plays the label motion instead of a random one; a tap on the fairy clears
	/// it.
	/// </summary>
	private bool m_FirstLoad = true;
	/// <summary>
	/// Thumbnail slot inside the confirm window, created once in Init and refilled on each unlock
	/// request.
	/// </summary>
	private GuiFairyShopList.EquipmentItem m_selectedItemConfirm;
	/// <summary>
	/// Set when the confirm window is filled; while it is non-null, UnlockFairy_WaitAnswer ticks
	/// the thumbnail every frame.
	/// </summary>
	private GuiFairyShopList.EquipmentItemInfo m_selectedItemConfirmInfo;

	/// <summary>
	/// Actor found by _PlayFairyMotion. It is null until then and is reset whenever a new fairy is
	/// loaded, so _CheckFairyClick never hit-tests an actor from an earlier load.
	/// </summary>
	private MenuActor m_FairyActor;
	/// <summary>
	/// Tickets requested in the current exchange (1 or 5). It is kept across states so the result
	/// message can report it.
	/// </summary>
	private uint m_ticketChangeCount;

	//------------------------------------
	//-- メソッド

	void updateMenu()
	{
		// Refreshes the detail labels and unlock button from the list's current fairy. It is
		// called once resources load, after each list click and after an unlock succeeds.
		var id = string.Empty; 
		if (m_FairyShopList.CurrentFairy != null)
		{
			id = m_FairyShopList.CurrentFairy.GetKey();
		}
		GameObject obj = m_FairyList.GetLayoutControl("UniqueName_11");
		if(obj && m_FairyShopList.CurrentFairy != null)
		{
			UILabel label = Util.GetComponent<UILabel>(obj, "Label_Name", true);
			Util.SetText(label, Util.GetGuiText(m_FairyShopList.CurrentFairy.GetTitle()));
			UILabel helpLabel = Util.GetComponent<UILabel>(obj, "Label_Help", true);
			Util.SetText(helpLabel, Util.GetGuiText(Api.GetEqipmentHelpText(m_FairyShopList.CurrentFairy)));
			UILabel numLabel = Util.GetComponent<UILabel>(obj, "Label_Num", true);
			Util.SetText(numLabel, Util.GetGuiText(m_FairyShopList.CurrentFairyShopData.GetDisplayNumber()));
		}


		// With no current fairy, the button keeps the default label and is disabled. An owned
		// fairy (its key found in the equipment list) gets the other label and also stays
		// disabled. Only an unowned fairy enables the button, shows its frame sprite and starts
		// the looping show action.
		if (m_UnlockButtonObj)
		{
			bool enableFlag = false;
			string btnLabel = "$fairyroom_007";
			if (m_FairyShopList.CurrentFairy != null)
			{
				if (Api.GetFairyEquipmentList().Contains(id))
				{

					btnLabel = "$fairyroom_008";
				}
				else
				{
					enableFlag = true;
				}
			}
			var btnText = Util.GetComponent<UILabel>(m_UnlockButtonObj, "Label", true);
			Util.SetText(btnText, Util.GetGuiText(btnLabel));
			Util.SetButtonEnable(m_UnlockButtonObj, enableFlag);
			var slicedSprite = Util.GetComponent<UISprite>(m_UnlockButtonObj, "SlicedSprite_waku", true);
			if (enableFlag)
			{
				slicedSprite.gameObject.SetActive(true);
				Util.PlayAction(m_UnlockButtonObj, Constants.Action.ShowLoop);
			}
			else
			{
				slicedSprite.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Formats the current fairy ticket count into a text template and writes it into the title
	/// bar. Runs during Init and after each successful server command that spends tickets.
	/// </summary>
	void updateTickeNumDisplay()
	{
		if(m_TitleMenu != null)
		{
			var ticketItem = m_TitleMenu.GetLayoutControl("TicketItem1");
			if (ticketItem != null)
			{
				var Label = Util.GetComponent<UILabel>(ticketItem, "Label_Num", true);
				var num = string.Format(Util.GetGuiText("$fairyroom_010").GetText(), Api.getTicketCount(Api.TICKET_TYPE.TICKET_TYPE_FAIRY));
				Util.SetText(Label, Util.GetGuiText(num));
			}
		}
	}
	//------------------------------------

	//------------------------------------
	//-- vitual メソッド /コールバック

	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();

		// Pairs with the SetNextMenuFinish call made in WaitShow.
		GuiManager.Instance.SetPrevMenuFinish();
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		// Each case does one step and names its successor. Cases that wait simply break until
		// their condition holds, so the same case runs again next frame. Entry runs Init,
		// WaitLoadResource, WaitShow, SetBgActive, WaitLoadFairy and then WaitSelect.
		switch (m_Status)
		{
		case Status.Init:
			{
				// Layout control 0 is hidden, and the title bar is created below as its own
				// control.
				m_TitleObj = GetLayoutControl(0);
				m_TitleObj.SetActive(false);
				GameObject temp;

				//Title
				temp = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopGetCardTitle, "__TitleMenu", new GuiProduct.CreateControlInstanceArg(gameObject, 0));
				if (temp)
				{
					m_TitleMenu = temp.GetComponent<GuiProduct>();
					m_TitleMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
					m_TitleMenu.HideLayoutAutoDeActive = true;
					var row1 = m_TitleMenu.GetLayoutControl(0);
					//Label_Title
					Util.SetText(
						Util.GetComponent<UILabel>(row1, "Label_Title", false),
						Util.GetGuiText(GuiManager.Instance.GetMainMenuTitleTextId(GuiManager.MenuMode.FairyShop))
					);

					//Ticket2枚目
					var ticketItem2 = m_TitleMenu.GetLayoutControl("TicketItem2");
					
					// Only one ticket kind is shown here, so the second ticket slot is hidden.
					if (ticketItem2)
					{
						ticketItem2.SetActive(false);
					}
					//Ticket1枚目
					var ticketItem1 = m_TitleMenu.GetLayoutControl("TicketItem1");
					
					if (ticketItem1)
					{
						var ticketItemLabel = Util.GetComponent<UILabel>(ticketItem1, "Label_Item", false);
						Util.SetText(ticketItemLabel, Util.GetGuiText("$fairyroom_009"));
						var icon = Util.GetComponent<UISprite>(ticketItem1, "Sprite_Icon", false);
						Util.SetSprite(icon, "icon_item_fairy2");
					}

					
					// Fills in the ticket count now that TicketItem1's label and icon are set.
					updateTickeNumDisplay();

					var UniqueName = m_TitleMenu.GetLayoutControl("UniqueName");

					if (UniqueName)
					{
						var Label = Util.GetComponent<UILabel>(UniqueName, "Label_Num", true);
						Util.SetText(Label, Util.GetGuiText("$fairyroom_011"));
					}
					var changeTicketButton = m_TitleMenu.GetLayoutControl("ChangeTicket");
					if (changeTicketButton)
					{
						// The exchange button is bound to __OnChangeTicketClick by method name;
						// its clicks are ignored outside WaitSelect.
						Util.SetUpButton(changeTicketButton, gameObject, "__OnChangeTicketClick", "");
						changeTicketButton.SetActive(true);
					}
				}

				//Body

				temp = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopFairy, null, new GuiProduct.CreateControlInstanceArg(gameObject, 1));
				if (temp)
				{
					m_FairyList = temp.GetComponent<GuiProduct>();

					// Arrows are optional: the list receives null when the layout has no Arrow
					// control.
					GuiBaseList.LeftRightArrow? leftRightArrow;
					GameObject control;
					leftRightArrow = null;
					control = m_FairyList.GetLayoutControl("Arrow");
					
					if (control) {
						leftRightArrow = new GuiBaseList.LeftRightArrow(control);
					}
					
					control = m_FairyList.GetLayoutControl("Scroll01");
					// The list component is attached at runtime to the Scroll01 control, set to
					// the fairy kind, created with the card frame thumbnail resource and rebuilt
					// before its current item is read.
					m_FairyShopList = control.AddComponent<GuiFairyShopList>();
					m_FairyShopList.kind = GuiFairyShopList.Kind.Fairy;
					m_FairyShopList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CardFrameThumbnail.ToString()));
					m_FairyShopList.m_OnClickButton.Add(new EventDelegate(this, "__OnFairyClick"));
					m_FairyShopList.ReBuild(true);
					m_FairyShopList.leftRightArrow = leftRightArrow;

					// When the built list has a current fairy, that fairy is marked selected and
					// becomes the unlock target. Otherwise m_selectedItemDataId stays null and the
					// unlock button does nothing.
					if (m_FairyShopList.CurrentFairy != null)
					{
						m_FairyShopList.SetCurrent(m_FairyShopList.CurrentFairy);
						m_selectedItemDataId = m_FairyShopList.CurrentFairy.GetKey();
					}
					
					//解放ボタン
					m_UnlockButtonObj = m_FairyList.GetLayoutControl("Button01");
					// Util.s_IgnoreButtonDisableColor is a static flag, so it is lowered only
					// around this button's setup and restored afterwards; other button setups
					// still see it as true.
					Util.s_IgnoreButtonDisableColor = false;
					Util.SetUpButton(m_UnlockButtonObj, gameObject, "__OnUnlockFairyClick", "$fairyroom_006");
					Util.SetUpButtonSE(m_UnlockButtonObj, Constants.SoundEffectKind.system_se_decision_01);
					Util.s_IgnoreButtonDisableColor = true;
				}

				//解放確認ウィンドウ
				temp = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutShopFairyConfirmWindow, "__confirmWindow", new GuiProduct.CreateControlInstanceArg(gameObject, 0));
				if (temp)
				{
					m_ConfirmWindow = temp.GetComponent<GuiProduct>();
					m_ConfirmWindow.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
					m_ConfirmWindow.HideLayoutAutoDeActive = true;
					// A separate UIPanel sorted ten above the card detail depth draws this window
					// over the list.
					UIPanel pan = m_ConfirmWindow.gameObject.AddComponent<UIPanel>();
					Ixrelin.Gui.Api.SetupPanelSort(temp, GuiManager.Instance.GetPanelDepth(Constants.PanelKind.CardDetail) + 10);
					var ConfirmWindow = m_ConfirmWindow.GetLayoutControl("window");
					if (ConfirmWindow)
					{
						var label = Util.GetComponent<UILabel>(ConfirmWindow, "Label_header", true);
						Util.SetText(label, Util.GetGuiText("$fairyroom_007"));
					}

					//UniqueName
					var itemWindow = m_ConfirmWindow.GetLayoutControl("UniqueName");
					if (itemWindow)
					{
						// One thumbnail at index 0 is built inside the window and wrapped as a
						// shop item, so UnlockFairy_Ask can later show the chosen fairy in it.
						var thum = new GuiCardThumbnailList.Item(0);
						thum.Create(itemWindow, itemWindow);
						m_selectedItemConfirm = new GuiFairyShopList.EquipmentItem(thum);

					}

					//OK
					var okButton = m_ConfirmWindow.GetLayoutControl("button1");

					if (okButton)
					{
						Util.SetUpButton(okButton, gameObject, "__ConfirmWindowClickOK", "$sys_answer_01");
						Util.SetUpButtonSE(okButton, Constants.SoundEffectKind.system_se_decision_01);
					}

					var cancelButton = m_ConfirmWindow.GetLayoutControl("button2");

					if (cancelButton)
					{
						Util.SetUpButton(cancelButton, gameObject, "__ConfirmWindowClickCancel", "$sys_cancel");
						Util.SetUpButtonSE(cancelButton, Constants.SoundEffectKind.system_se_cancel_01);
						
					}
					
					// Starts hidden; UnlockFairy_Ask shows it through ShowHideLayoutControl.
					m_ConfirmWindow.gameObject.SetActive(false);
				}

				//通知ウィンドウ
				temp = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldAreaBonusItem, "__getFairyWindow", new GuiProduct.CreateControlInstanceArg(gameObject, 0));

				if (temp)
				{
					m_GetFairyWindow = temp.GetComponent<GuiProduct>();
					m_GetFairyWindow.HideLayoutAutoDeActive = true;
					UIPanel pan = m_GetFairyWindow.gameObject.AddComponent<UIPanel>();
					// Same depth rule as the confirm window, so the result window also draws above
					// the list.
					Ixrelin.Gui.Api.SetupPanelSort(temp, GuiManager.Instance.GetPanelDepth(Constants.PanelKind.CardDetail) + 10);
					var ConfirmWindow = m_GetFairyWindow.GetLayoutControl("UniqueName");
					if (ConfirmWindow)
					{
						var label = Util.GetComponent<UILabel>(ConfirmWindow, "Label_header", true);
						Util.SetText(label, Util.GetGuiText("$fairyroom_001"));
					}
					//OK
					var okButton = m_GetFairyWindow.GetLayoutControl("UniqueName_02");

					if (okButton)
					{
						Util.SetUpButton(okButton, gameObject, "__GetFairyWindowClickOK", "$sys_answer_01");
						Util.SetUpButtonSE(okButton, Constants.SoundEffectKind.system_se_decision_01);
					}

					m_GetFairyWindow.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
					// Starts hidden; UnlockFairy_WaitCommand fills and shows it after a successful
					// unlock.
					m_GetFairyWindow.gameObject.SetActive(false);
				}

				// フェアリービュー
				m_CharaViewer = GuiCharaViewer.Create(gameObject);
				m_CharaViewer.SetUpFairy(true);

				// The viewer loads the list's current fairy, falling back to the player's equipped
				// fairy when the list has none.
				string fairyId = Api.GetFairyEquipment();
				if (m_FairyShopList.CurrentFairy != null)
				{
					fairyId = m_FairyShopList.CurrentFairy.GetKey();
				}

				_UpdateFairyStatus(fairyId);

				m_Status = Status.WaitLoadResource;
			}
			break;

		case Status.WaitLoadResource:
			{
				// Labels are filled only once the viewer exists.
				if (!m_CharaViewer.IsCreated())
					break;
				updateMenu();
				m_Status = Status.WaitShow;
			}
			break;
		case Status.WaitShow:
			{
				GuiManager.Instance.SetNextMenuFinish();
				m_Status = Status.SetBgActive;
			}
			break;

		case Status.SetBgActive:
			{
				// Runs for a single frame, then waits for the fairy model to load.
				m_CharaViewer.SetBgActive();
				m_Status = Status.WaitLoadFairy;
			}
			break;

		case Status.WaitHide:
			{
				// Entered from OnHide. The viewer is deleted only after the hide animation has
				// looped, and the next state waits for its resources to unload.
				if (!IsHideLoop)
					break;

				m_CharaViewer.Delete();


				m_Status = Status.WaitUnLoadResource;
			}
			break;
		case Status.WaitUnLoadResource:
			{
				if (!m_CharaViewer.IsUnLoaded())
					break;

				//レベルが変化する可能性がある（フェアリーを持つことによって）ので、ここでパーティヘッダーを更新する
				//DbPartyManagerのみのAPIをコールしたいので、avatarは持たない
				if (Api.IsRefreshResource())
				{
					// When a refresh is needed, a party rebuild task is queued and its id is
					// polled in WaitUpdateCommand. Otherwise m_TaskId is left unchanged.
					m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(DbPartyManager.rebulidPlayer, null);
				}

				m_Status = Status.WaitUpdateCommand;
			}
			break;

		case Status.WaitUpdateCommand:
			{
				// While the network check fails, the status stays here and the check repeats each
				// frame. Once it passes, the menu is flagged for destruction after hiding and
				// moves to End.
				if (_IsExistTaskId(ref m_TaskId))
					break;


				//中間でネットワークエラー発生
				if (_CheckNetworkConnection())
				{
					m_bHideDestroy = true;
					m_Status = Status.End;
				}
			}
			break;

		case Status.WaitLoadFairy:
			{
				// Once the fairy model is loaded, its motion plays and input is accepted again.
				// __OnFairyClick also routes back through this state after each selection.
				if (!m_CharaViewer.IsCharaLoaded())
					break;

				_PlayFairyMotion();
				m_Status = Status.WaitSelect;
			}
			break;

		case Status.WaitSelect:
			{
				// Only taps on the fairy model are polled here; button clicks arrive through the
				// callbacks.
				_CheckFairyClick();
			}
			break;

		case Status.ChangeTicket_Ask:
			{
				// チケット→蘇生チケットの確認

				string message = string.Empty;
				// The prompt embeds the owned fairy ticket count and is joined by '|' with a
				// second text before being shown with Buttons.FromText. The box is opened once
				// here and answered in the next state.
				uint ticketMaxNum = Api.getTicketCount(Api.TICKET_TYPE.TICKET_TYPE_FAIRY);
				message = string.Format(new GuiText("$fairyroom_015").GetText(), ticketMaxNum);
				message = message + "|" + new GuiText("$fairyroom_016").GetText();
				var select = Util.CheckMessageBox(ref m_MsgHandle,
													"$fairyroom_014",
													message,
													GuiMessageBox.Buttons.FromText,
													GuiMessageBox.Skin.Default,
													false,
													null,
													Constants.SoundEffectKind.system_se_window_in);

				m_Status = Status.ChangeTicket_WaitAnswer;
			}
			break;

		case Status.ChangeTicket_WaitAnswer:
			{
				// Polls the open box. Answer 0 trades one ticket, answer 1 trades five, and answer
				// 2 returns to WaitSelect. Any other value, such as -1, sets nothing, so polling
				// repeats next frame.
				int select = Util.CheckMessageBox(ref m_MsgHandle);
				
				m_ticketChangeCount = 0;
				bool exchangeFlag = false;
				switch (select)
				{
					case 0: exchangeFlag = true; m_ticketChangeCount = 1; break;
					case 1: exchangeFlag = true; m_ticketChangeCount = 5; break;
					case 2: exchangeFlag = false; m_Status = Status.WaitSelect; break;
				}

				if (exchangeFlag)
				{
					uint ticketMaxNum = Api.getTicketCount(Api.TICKET_TYPE.TICKET_TYPE_FAIRY);
					// Example: with 3 tickets, choosing five gives 3 < 5, so the shortage box
					// opens and no command is sent. Choosing one gives 3 >= 1, so the exchange
					// proceeds.
					if(ticketMaxNum < m_ticketChangeCount)
                    {
						Util.CheckMessageBox(ref m_MsgHandle,
												"$fairyroom_014",
												"$fairyroom_004",
												GuiMessageBox.Buttons.OK,
												GuiMessageBox.Skin.Default,
												false,
												GuiMessageBox.DefaultFromTextButtonSE,
												Constants.SoundEffectKind.system_se_window_in);
						m_Status = Status.ChangeTicket_WaitCancel;
					}
                    else
                    {
						//DBを変更
						Api.SetFairyToRevival(m_ticketChangeCount);

						//サーバへ
						
						m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, "FairyToRevival");

						// The local DB has already been changed; the next state waits for the
						// queued server sync to finish.
						m_Status = Status.ChangeTicket_WaitCommand;
					}
				}
			}
			break;
		case Status.ChangeTicket_WaitCommand:
			{
				// Nothing else happens until the task ends; then the session result chooses the
				// message.
				if (Util.IsExistTaskId(ref m_TaskId))
					break;

				//コマンド失敗
				if (_CheckNetworkConnection())
				{
					var res = Ixrelin.Network.Api.GetSessionResult();
					// On success, the ticket display is refreshed and a box reports the traded
					// count and the new revival ticket count. The status changes only when the
					// call returns a non-negative answer, so this branch repeats each frame until
					// then.
					if (res == NetworkManager.SessionResultType.SessionResultType_OK)
					{
						//チケット枚数更新
						updateTickeNumDisplay();

						//Ok
						string message = "";
						uint revival = Api.getTicketCount(Api.TICKET_TYPE.TICKET_TYPE_REVIVAL);
						message = string.Format(new GuiText("$fairyroom_017").GetText(), m_ticketChangeCount, revival);
						var select = Util.CheckMessageBox(ref m_MsgHandle,
															"$fairyroom_014",
															message,
															GuiMessageBox.Buttons.OK,
															GuiMessageBox.Skin.Default,
															false,
															GuiMessageBox.DefaultFromTextButtonSE,
															Constants.SoundEffectKind.system_se_window_in);
						if (select >= 0)
						{
							m_Status = Status.WaitSelect;
						}
                    }
					else if(res == NetworkManager.SessionResultType.SessionResultType_ITEM_FULL)
                    {
						//Menu
						var select = Util.CheckMessageBox(ref m_MsgHandle,
													"$fairyroom_014",
													"$fairyroom_018",
													GuiMessageBox.Buttons.OK,
													GuiMessageBox.Skin.Default,
													false,
													GuiMessageBox.DefaultFromTextButtonSE,
													Constants.SoundEffectKind.system_se_window_in);
						if (select >= 0)
						{
							m_Status = Status.WaitSelect;
						}
					}
					else
					{
						m_Status = Status.WaitSelect;
					}
				}
			}
			break;
		case Status.ChangeTicket_WaitCancel:
			{
				// Returns to WaitSelect once the box reports anything other than -1.
				int select = Util.CheckMessageBox(ref m_MsgHandle);
				if (select != -1)
				{
					m_Status = Status.WaitSelect;
				}
			}
			break;

		case Status.UnlockFairy_Ask:
			{
				//確認ウィンドウ出す
				var itemInfo = Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, m_selectedItemDataId);
				
				if (itemInfo != null)
				{
					var itemId = itemInfo.GetKey();
					var fairyList = Api.GetFairyEquipmentList();
					string message = string.Empty;
					GuiMessageBox.Buttons buttons = GuiMessageBox.Buttons.OK;
					if(fairyList.Contains(itemId))
					{
						//Menu
						message = string.Format(new GuiText("$fairyroom_002").GetText(), new GuiText(itemInfo.GetTitle()).GetText());
						m_Status = Status.UnlockFairy_WaitCancel;
						var select = Util.CheckMessageBox(ref m_MsgHandle,
															"$fairyroom_001",
															message,
															buttons, 
															GuiMessageBox.Skin.Default, 
															false,
															null,
															Constants.SoundEffectKind.system_se_window_in);
					}
					else
					{
						//Menu
						uint consumeNum = 1;
						// One ticket is charged per unlock. For example, with 0 tickets the check
						// 0 >= 1 fails and the shortage branch runs.
						uint ownedNum = Api.getTicketCount(Api.TICKET_TYPE.TICKET_TYPE_FAIRY);
						if (ownedNum >= consumeNum)
						{
							var child = m_ConfirmWindow.GetLayoutControl("FairyDisplay");
							if (child)
							{
								UILabel label = Util.GetComponent<UILabel>(child, "Label_Name", true);
								Util.SetText(label, Util.GetGuiText(itemInfo.GetTitle()));
								UILabel helpLabel = Util.GetComponent<UILabel>(child, "Label_Help", true);
								Util.SetText(helpLabel, Util.GetGuiText(Api.GetEqipmentHelpText(itemInfo)));
								UILabel numLabel = Util.GetComponent<UILabel>(child, "Label_Num", true);

								Util.SetText(numLabel);

								// Kept in a field so UnlockFairy_WaitAnswer can keep ticking the
								// thumbnail while the window is open.
								m_selectedItemConfirmInfo = new GuiFairyShopList.EquipmentItemInfo(itemInfo, null);
								m_selectedItemConfirm.SetItem(0, m_selectedItemConfirmInfo);
								m_selectedItemConfirm.SetFrame(itemInfo, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY);
							}

							var label2 = m_ConfirmWindow.GetLayoutControl("TitleIcon");
							if (label2)
							{
								UILabel description = Util.GetComponent<UILabel>(label2, "Label_Description", true);
								// The description shows the ticket cost, the fairy's title and the
								// owned count, in that argument order.
								message = string.Format(new GuiText("$fairyroom_003").GetText(), consumeNum, new GuiText(itemInfo.GetTitle()).GetText(), ownedNum);
								Util.SetText(description, Util.GetGuiText(message));
							}

							m_ConfirmWindow.ShowHideLayoutControl(true);
							Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetResidentResourceName(), "system_se_window_in", 1.0f, 0, 0, false, -1, 1.0f);
							buttons = GuiMessageBox.Buttons.FromText;
							// The status then waits here until __ConfirmWindowClickOK or
							// __ConfirmWindowClickCancel changes it.
							m_Status = Status.UnlockFairy_WaitAnswer;
						}
						else
						{
							//Menu
							message = new GuiText("$fairyroom_004").GetText();
							m_Status = Status.UnlockFairy_WaitCancel;
							var select = Util.CheckMessageBox(ref m_MsgHandle,
																"$fairyroom_001",
																message,
																buttons, 
																GuiMessageBox.Skin.Default,
																false,
																null,
																Constants.SoundEffectKind.system_se_attention_01);
						}
					}

				}
				else
				{
					m_Status = Status.WaitSelect;
				}

			}
			break;

		case Status.UnlockFairy_WaitAnswer:
			{
				//変な止まり方したので対策
				if(m_selectedItemConfirmInfo != null)
					m_selectedItemConfirm.m_Item.OnUpdate();
			}
			break;

		case Status.UnlockFairy_SendCommand:
			{
				//フェアリー解放
				//サーバにコマンド送って、戻ってきたら通知

				//IDから切り出し
				string itemId = m_selectedItemDataId;
				uint id = 0;
				// The numeric id is the key from its first '0' onward. A key such as "abc0012"
				// gives "0012", which parses to 12; if parsing fails, id stays 0.
				uint.TryParse(itemId.Substring(itemId.IndexOf('0')), out id);

				//DBを変更
				Api.SetFariyShopId(id);

				//サーバへ
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, "Fairy");

				m_Status = Status.UnlockFairy_WaitCommand;
			}
			break;
		case Status.UnlockFairy_WaitCommand:
			{
				if (Util.IsExistTaskId(ref m_TaskId))
					break;

				//コマンド失敗
				if (_CheckNetworkConnection())
				{
					var res = Ixrelin.Network.Api.GetSessionResult();
					// The datasheet entry is fetched again to name the fairy in the result window.
					var itemInfo = Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, m_selectedItemDataId);
					if (res == NetworkManager.SessionResultType.SessionResultType_OK)
					{
						//チケット枚数更新
						updateTickeNumDisplay();

						//通知ウィンドウ
						string TitleName = string.Format(Util.GetGuiText("$fairyroom_006").GetText(), Util.GetGuiText(itemInfo.GetTitle()).GetText());
						var showWin = m_GetFairyWindow.GetLayoutControl("UniqueName_05");
						if (showWin)
						{
							UILabel label = Util.GetComponent<UILabel>(showWin, "Label_header", true);
							Util.SetText(label, Util.GetGuiText(TitleName));
						}
						//通知ウィンドウ
						var fairy = m_GetFairyWindow.GetLayoutControl("UniqueName_07");
						if (fairy)
						{
							UILabel fairyName = Util.GetComponent<UILabel>(fairy, "Label_Name", true);
							Util.SetText(fairyName, Util.GetGuiText(itemInfo.GetTitle()));
							UISprite sprite = Util.GetComponent<UISprite>(fairy, "Sprite_Icon", true);
							string sprite_name = itemInfo.GetIcon();
							// The icon name loses its first three characters, and the rest must
							// parse as an integer used to look up the card atlas. For example,
							// "abc105" becomes 105. If no atlas is found, the sprite keeps its
							// current atlas.
							sprite_name = sprite_name.Remove(0, 3);
							int resourceId = int.Parse(sprite_name);
							var atlus = GuiManager.Instance.cardManager.GetAtlas(resourceId);
							if (atlus != null)
							{
								Util.SetAtlas(sprite, atlus);
							}
						}
						m_GetFairyWindow.ShowHideLayoutControl(true);
						Ixrelin.Effect.Api.CreateMenuEffect(Ixrelin.Effect.Constants.MenuEffectResident.m_housyu_002, Util.ConvRangeZeroToOne(Vector2.zero));
						Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetResidentResourceName(), "system_se_bonus_get", 1.0f, 0, 0, false, -1, 1.0f);
						// The result window appears with a reward effect at the origin and a bonus
						// sound. It stays open until __GetFairyWindowClickOK moves the status on.
						m_Status = Status.UnlockFairy_WaitOK;
					}
					else if (res == NetworkManager.SessionResultType.SessionResultType_TERM_OUT)
					{
						//イベント期間過ぎてた場合
						var select = Util.CheckMessageBox(ref m_MsgHandle,
															"$fairyroom_013",
															"$fairyroom_012",
															GuiMessageBox.Buttons.OK,
															GuiMessageBox.Skin.Default,
															false,
															GuiMessageBox.DefaultFromTextButtonSE,
															Constants.SoundEffectKind.system_se_window_in);
						// Uses the same rule as the other result boxes: the status changes only
						// once the answer is non-negative.
						if (select >= 0)
						{
							m_Status = Status.WaitSelect;
						}
					}
					else
					{
						m_Status = Status.WaitSelect;
					}
				}
			}
			break;

		case Status.UnlockFairy_WaitOK:
			{

			}
			break;

		case Status.UnlockFairy_WaitCancel:
			{
				int select = Util.CheckMessageBox(ref m_MsgHandle);
				if (select != -1)
				{
					m_Status = Status.WaitSelect;
				}
			}
			break;

		case Status.UnlockFairy_WaitClose:
			{
				// Once the result window has finished hiding, its icon atlas is cleared so the
				// next unlock starts from an empty icon; then the status returns to WaitSelect.
				if (m_GetFairyWindow.IsShowHideLoopLayoutControl(false)){
					var fairy = m_GetFairyWindow.GetLayoutControl("UniqueName_07");
					if (fairy)
					{
						UISprite sprite = Util.GetComponent<UISprite>(fairy, "Sprite_Icon", true);
						Util.SetAtlas(sprite, null);
					}
					m_Status = Status.WaitSelect;
				}
			}
			break;
		}
	}

	protected override void OnHide()
	{
		base.OnHide();

		// Starts the exit chain (WaitHide, WaitUnLoadResource, WaitUpdateCommand, End) from
		// whichever step was running.
		m_Status = Status.WaitHide;
	}

	//ユーザー操作できない状態か？
	private bool _IsUserDisable()
	{
		//待機中以外は操作しても無駄
		if (m_Status != Status.WaitSelect)
			return true;

		//タブが許可されてないとき
		if (GuiManager.Instance.IsAndroidBackKeyToHome())
		{
			return true;
		}

		return false;
	}

	//----------------------------------
	// ハンドラー
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		// Tabs are enabled only while idle in WaitSelect; bEnableCollision is left unchanged.
		switch (m_Status)
		{
		case Status.WaitSelect:
			return true;
		}
		return false;
	}

	private void __ConfirmWindowClickOK()
	{
		// The log text is empty unless MainLoop.IsTTY() returns true; the other handlers follow
		// the same pattern.
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__ConfirmWindowClickOK()");
		// Hides the confirm window and lets the next update send the unlock command.
		m_Status = Status.UnlockFairy_SendCommand;
		m_ConfirmWindow.ShowHideLayoutControl(false);
	}

	private void __ConfirmWindowClickCancel()
	{
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__ConfirmWindowClickCancel()");
		m_Status = Status.WaitSelect;
		m_ConfirmWindow.ShowHideLayoutControl(false);
	}

	private void __GetFairyWindowClickOK()
	{
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__GetFairyWindowClickOK()");
		// Ignored until the result window has finished showing. After that, the list is rebuilt so
		// the unlocked fairy shows as owned, the labels refresh, and the first-look motion is
		// forced.
		if (m_GetFairyWindow.IsShowHideLoopLayoutControl(true))
		{
			m_FairyShopList.ReBuild(true);
			m_GetFairyWindow.ShowHideLayoutControl(false);
			updateMenu();
			_PlayFairyMotion(true);
			m_Status = Status.UnlockFairy_WaitClose;
		}
	}

	private void __OnFairyClick()
	{
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnFairyClick()");

		if (_IsUserDisable())
			return;

		// Entries without equipment data are ignored. Otherwise the viewer loads the chosen fairy,
		// the list marks it current, and it becomes the unlock target. The status goes to
		// WaitLoadFairy, so input stays blocked until the model is ready.
		var item = m_FairyShopList.GetSelectItem();
		GuiFairyShopList.EquipmentItemInfo equipmentItemInfo = item.m_Info;
		if (equipmentItemInfo.equipmentData == null)
			return;

		// 効果音を鳴らす
		Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);
		_UpdateFairyStatus(equipmentItemInfo.equipmentData.GetKey());
		m_FairyShopList.SetCurrent(equipmentItemInfo.equipmentData);
		m_selectedItemDataId = equipmentItemInfo.equipmentData.GetKey();
		updateMenu();
		m_Status = Status.WaitLoadFairy;
	}

	//解放
	private void __OnUnlockFairyClick()
	{
		Util.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : "__OnUnlockFairyClick()" );

		if (_IsUserDisable())
			return;

		// Without a selected key, the click does nothing.
		if (!string.IsNullOrEmpty(m_selectedItemDataId))
		{
			m_Status = Status.UnlockFairy_Ask;
		}
	}

	//----------------------------------

	//----------------------------------
	//-- プライベート /protected メソッド 

	private void _UpdateFairyStatus(string fairyId)
	{
		var spec = Api.GetEquipmentDatasheetElem(m_FairyShopList.EquipType, fairyId);
		
		// The comparison runs before SetLoadChara replaces the viewer's spec. For example,
		// choosing the fairy already shown gives false, so a random motion plays after loading.
		m_FirstLoad = fairyId != m_CharaViewer.GetCurrentCharaSpec();
		m_CharaViewer.SetLoadChara(fairyId, string.Empty);
		m_FairyActor = null;

	}

	private void _PlayFairyMotion(bool forceFirstMotion = false)
	{
		// The menu actor is looked up by the player fairy name plus "_menu", and its third
		// sub-actor is used. If either lookup fails, nothing plays and m_FairyActor stays as it
		// was.
		var actor = AppManager._i.appActorManager.FindActor(Api.GetPlayerFairyName() + "_menu");
		if (actor != null)
		{
			m_FairyActor = actor.actors[2] as MenuActor;
			if(m_FairyActor != null) { 
				//視線を向ける対象をセットする
				Camera camera = CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();
				if (camera != null && m_FairyActor.GetCharacter() != null)
				{
					m_FairyActor.GetCharacter().SetLookAtTarget(camera.transform);
				}

				//初見では初見モーションを再生する。
				string motion = null;

				HashedSheet.HashedRecord fairySpec = HashedSheet.Find(m_CharaViewer.GetCurrentCharaSpec());
				if (fairySpec != null)
				{
					// The label motion is the default and is used as-is on a first look or when
					// forced.
					motion = fairySpec.GetLabel();
					//初見の場合はパラメータに設定されているモーションを利用する
					if (!m_FirstLoad && !forceFirstMotion)
					{
						//複数あった場合はランダムで切り替え（先頭詰め形で）
						string[] motionNames = new string[] { fairySpec.GetLabel(), fairySpec.GetCaption(), fairySpec.GetSummary() };
						// Only leading non-empty names are counted. Label, caption and summary all
						// set gives 3, while an empty caption stops the count at 1 even if the
						// summary is set. A random unsigned integer modulo the count picks the
						// index: 7 with a count of 2 picks index 1, the caption.
						uint motionCount = 0;
						for (int i = 0; i < motionNames.Length; ++i)
						{
							if (string.IsNullOrEmpty(motionNames[i]))
								break;

							++motionCount;

						}
						if (motionCount != 0)
						{
							motion = motionNames[Ixrelin.Common.Random.GetInstance().GetUnsignedInteger() % motionCount];
						}
					}
				}

				m_FairyActor.PlayAction_ToIdle(motion);
			}
		}
	}

	private void _CheckFairyClick()
	{

		// タッチされた位置にフェアリーがいるか
		if (Ixrelin.App.Api.IsButtionDown(InputType.InputType_TouchEmulate) && m_FairyActor != null)
		{
			CameraManager cam = CameraManager.GetInstance();
			Camera _cam = cam.GetViewCameraGameObject().GetComponent<Camera>();
			Vector2 p = Ixrelin.App.Api.GetTouchEmulatePosition();
			Vector2 touchPos = cam.GetPresentationPosition(p);
            // Dividing y by the presentation aspect puts the touch and the fairy's viewport point
            // on the same scale before the distance is compared.
            touchPos.y /= cam.GetPresentationAspect();

			string centerName = Ixrelin.Field.ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER);
			//当たり判定がちょっと微妙なので中心点にしてみる。
			Transform center = m_FairyActor.GetCharacter().GetElementIdTransform(centerName);
			if (center)
			{
				Vector3 centerPos = _cam.WorldToViewportPoint(center.position);
				centerPos.y /= cam.GetPresentationAspect();

				// A point with z <= 0 lies behind the camera and is ignored.
				if (centerPos.z > 0)
				{
					// A distance under 0.15 counts as a hit. For example, touch (0.5, 0.3) and
					// centre (0.55, 0.4) are about 0.11 apart, so they hit.
					var dist = Vector2.Distance(touchPos, (Vector2)centerPos);
					//指の高さに合わせて感覚を調整
					if (dist < 0.15f)
					{
						// Clearing the first-load flag makes every tap play a motion picked from
						// the random pool.
						m_FirstLoad = false;
						_PlayFairyMotion();
					}
				}

			}
		}
	}

	private void __OnChangeTicketClick()
	{
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnChangeTicketClick()");

		if (_IsUserDisable())
			return;

		// The exchange prompt opens on the next update.
		m_Status = Status.ChangeTicket_Ask;
	}
	//----------------------------------

	//--------------------------------
	//-- インターナル列挙 /static クラス

	private enum Status
	{
		/// <summary>
		/// Member order does not set the flow, because each case assigns its successor explicitly.
		/// </summary>
		Init,
		WaitBuildList,
		WaitShow,
		WaitSelect,
		WaitHide,
		WaitLoadFairy,
		WaitLoadResource,
		WaitUnLoadResource,
		SetBgActive,
		WaitUpdateCommand,
		UnlockFairy_Ask,
		UnlockFairy_WaitAnswer,
		UnlockFairy_SendCommand,
		UnlockFairy_WaitCommand,
		UnlockFairy_WaitOK,
		UnlockFairy_WaitCancel,
		UnlockFairy_WaitClose,
		ChangeTicket_Ask,
		ChangeTicket_WaitAnswer,
		ChangeTicket_WaitCommand,
		ChangeTicket_WaitOK,
		ChangeTicket_WaitCancel,
		End,
	}

	//--------------------------------
}
