/*
 * Runs the field menu's work for each frame. First it refreshes the animated widgets, the
 * tap-scale effects on gadget popups and route lock icons, the foot-hold and info displays, and
 * the thumbnails for other players' icons. Then it advances one state machine held in m_Status.
 * That machine loads the region map texture and the management icons, then settles in WaitSelect.
 * From WaitSelect it goes through a fixed priority list of pending notices, party actions,
 * teleport, tutorials and region exit. Most states open a window or queue an async command when
 * entered, poll it on later frames, and return to WaitSelect when it is done. The WaitHide path
 * tears down icons, lists and textures before reaching End.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Ixrelin;
using Ixrelin.App;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Effect;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Party;
using Ixrelin.Field;
using Ixrelin.Sound;
using Ixrelin.Zone;

using Gui = Ixrelin.Gui.Util;

public partial class GuiFieldMenu : GuiProduct
{
	/// <summary>
	/// フレーム更新
	/// </summary>
	protected override void OnUpdateProduct()
	{
		// The base update runs before any of this menu's own work for the frame.
		base.OnUpdateProduct();

		// SE再生リスト初期化
		_oneFramePlaySeList = null;

		// 自動更新の開始
		for(LinkedListNode<UITweener> item = _tweenrList.First; item != null; item = item.Next)
		{
			// Every tweener in _tweenrList is re-enabled on each frame, so tweens that switch
			// themselves off keep running while they remain in the list.
			item.Value.enabled = true;
		}
		for(LinkedListNode<UIWidget> item = _widgetAlwayChangeList.First; item != null; item = item.Next)
		{
			// These widgets are marked changed on every frame, so they are redrawn even when none
			// of their properties changed.
			item.Value.MarkAsChanged();
		}

		// ポップアップの拡大縮小更新
		for(LinkedListNode<GadgetInfo> item = _tapTargetGadgets.First; item != null; item = item.Next)
		{
			GadgetInfo gadget = item.Value;
			// This advances the press animation with the precise time. tapScale then holds the
			// current scale, and it is applied equally to all three axes. Both widgets are marked
			// changed so the new size gets drawn.
			gadget.tapScale.Update(Ixrelin.App.Api.GetPreciseTime());
			float tapScale = gadget.tapScale.tapScale;
			Vector3 scale = new Vector3(tapScale, tapScale, tapScale);
			gadget.diffLevelSprite.gameObject.transform.localScale = scale;
			gadget.baseSpriteWidget.MarkAsChanged();
			gadget.diffLevelSpriteWidget.MarkAsChanged();
			// A pressStep of 0 is treated as the end of the press animation, so the gadget is
			// taken out of the tap list and is no longer rescaled.
			if(gadget.tapScale.pressStep == 0)
				_tapTargetGadgets.Remove(item);
		}

		// ロック画像の拡大縮小更新
		for(LinkedListNode<RouteInfo> item = _tapTargetRouteLocks.First; item != null; item = item.Next)
		{
			RouteInfo route = item.Value;
			// This is the same tap-scale handling as for the gadget popups, but it applies only to
			// the route's lock icon.
			route.tapScale.Update(Ixrelin.App.Api.GetPreciseTime());
			float tapScale = route.tapScale.tapScale;
			Vector3 scale = new Vector3(tapScale, tapScale, tapScale);
			route.lockIconSprite.gameObject.transform.localScale = scale;
			route.lockIconSpriteWidget.MarkAsChanged();
			if(route.tapScale.pressStep == 0)
				_tapTargetRouteLocks.Remove(item);
		}

		// 足元更新
		_UpdateFootHold();

		// 施設情報表示更新
		_UpdateInfo();

		// 他プレイヤーアイコン用サムネイル管理
		_outerPlayerThumnailManager.Update();
		// Thumbnail atlases come from _outerPlayerThumnailManager, which was updated just above.
		// Each icon checks every frame until its atlas is available.
		for(int i = 0; i < m_OuterPlayerIconList.Count; ++i)
		{
			OuterPlayerIconInfo iconInfo = m_OuterPlayerIconList[i];
			// A negative thumnailId means the icon has no thumbnail. Once the atlas is assigned,
			// setupSprite keeps it from being assigned again.
			if(iconInfo.thumnailId >= 0 && iconInfo.setupSprite == false)
			{
				UIAtlas atlas = _outerPlayerThumnailManager.CardManager.GetAtlas(iconInfo.thumnailId);
				if(atlas != null)
				{
					Gui.SetAtlas(iconInfo.iconSprite, atlas);
					iconInfo.setupSprite = true;
				}
			}
			// The social icon sprite is forced hidden on any frame where it is active.
			if(iconInfo.facebookIconSprite != null && iconInfo.facebookIconSprite.gameObject.activeInHierarchy)
				Gui.SetActive(iconInfo.facebookIconSprite.gameObject, false);
		}

		// ステートマシン
		switch(m_Status)
		{
			// Init only moves on to loading, so the map texture is requested on the next frame.
			case Status.Init:
				m_Status = Status.LoadNavigationMap;
				break;

			// The region texture request is asynchronous. Completion is checked in
			// CreateNavigationMap, not here.
			case Status.LoadNavigationMap:
				// リージョン情報
				var regionData = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());

				// マップ画像 Load async
				GuiManager.Instance.LoadRegionTexture(Ixrelin.Field.Api.GetRegionTextureNumber());

				m_Status = Status.CreateNavigationMap;
				break;

			case Status.CreateNavigationMap:
				// Three conditions must all hold: the sprite exists, the background manager is
				// stable, and the region texture is loaded. Until then the state stays here and is
				// checked again next frame.
				if(m_NavigationMapSprite != null && Ixrelin.Field.Api.IsStableBgManager() && GuiManager.Instance.IsStableRegionTexture())
				{
					// ナビゲーションマップ作成

					// 画像サイズ
					m_NavigationMapSize = new Vector2(m_NavigationMapSprite.width, m_NavigationMapSprite.height);

					// 伸縮倍率は画像サイズと表示パネルサイズの比率で大きい方を使用する
					Vector2 panelSize = new Vector2(m_NavigationMapPanel.baseClipRegion.z, m_NavigationMapPanel.baseClipRegion.w - m_NavigationMapPanel.clipSoftness.y);
					// The usable panel height leaves out the vertical clip softness.
					Vector2 rate = new Vector2(panelSize.x / m_NavigationMapSize.x, panelSize.y / m_NavigationMapSize.y);
					// Taking the larger ratio makes the map cover the panel on both axes. Example:
					// a 640x400 panel and a 1280x1024 map give ratios of 0.5 and about 0.39, so
					// _minScale is 0.5. The map then fills the width exactly and is 512 high,
					// which is more than 400.
					_minScale = (rate.x < rate.y) ? rate.y : rate.x;

					// マップ設定
					Gui.SetAtlas(m_NavigationMapSprite, GuiManager.Instance.regionMapData.GetAtlas());
					// Icon loading starts only after the map atlas has been assigned.
					m_Status = Status.LoadManagementIcon;
				}
				break;

			case Status.LoadManagementIcon:
				// When LoadResidentManagementIcon returns false, the state skips the wait for icon
				// loading and goes straight to icon creation.
				if(LoadResidentManagementIcon(Ixrelin.Db.Api.GetRegionName()) == true)
					m_Status = Status.CreateManagementIcon;
				else
					m_Status = Status.CreateIcon;
				break;

			case Status.CreateManagementIcon:
				// This is checked every frame until the resident management icons have finished
				// loading.
				if(IsLoadedResidentManagementIcon() == true)
					m_Status = Status.CreateIcon;
				break;

			case Status.CreateIcon:
				// _CreateIconAll may take several frames, and the state advances only once it
				// returns true.
				if(_CreateIconAll() == true)
					m_Status = Status.CreateIconFinish;
				break;

			case Status.CreateIconFinish:
				// CreateIconFinish lasts one frame before selection begins.
				m_Status = Status.WaitSelect;
				break;

			case Status.WaitSelect:
				// Nothing is dispatched unless the main menu accepts clicks and no tutorial is
				// running. Otherwise WaitSelect simply idles.
				if(IsClickableWithMainManu() == true && Ixrelin.Gui.Api.IsTutorial() == false)
				{
					// 掲示物化
					Ixrelin.Gui.Api.ShowHideBillboard(false);
					// The billboard is hidden and the top-level loading icon removed on every
					// frame that passes the guard, before the priority checks run.
					Ixrelin.Gui.Api.RemoveDelayLoadingIcon(NowLoadingManager.Layer.TopLevel, NowLoadingManager.Layer.TopLevel.ToString());

					// The if/else chain below is a priority order, and only the first matching
					// condition acts in a given frame. Each popup flow ends back in WaitSelect,
					// which runs the chain again, so pending items are handled one after another.
					var rData = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
					// Pre mode is checked first unless a telepo tutorial is in progress. No
					// transition out of PrePlayMode happens in this method.
					if(Ixrelin.Db.Api.IsTutorialTelepo() == false && Ixrelin.Db.Api.IsPreMode() == true)
					{
						m_Status = Status.PrePlayMode;
					}
					else if(Ixrelin.Party.Api.GetSuspendPartyId() > 0)
					{
						// サスペンド
						CreateQuestReception();
					}
					else if(Ixrelin.Party.Api.IsForceBattleStep() == true)
					{
						// 離脱処理を行ったためバトルへ飛ばす
						Ixrelin.Party.Api.SetCurrentPary(PartyManager.Instance.froce_party, true);
						// The party and the server sequence index stored for a forced battle are
						// restored. The force flag is then cleared with empty values so this
						// branch does not fire again, and only after that does the battle start.
						Ixrelin.Db.Api.SetServerSequenceIndex(PartyManager.Instance.froce_sequenceIndex);
						Ixrelin.Party.Api.SetForceBattleStep(false, null, 0u);
						Ixrelin.Party.Api.StartPartyBattle();
					}
					else if(Ixrelin.Db.Api.IsChangedDate() == true)
					{
						// ベリーメール
						Ixrelin.Db.Api.ClearChangedDate();
						// The flag is cleared before the state changes, so a later return to
						// WaitSelect does not enter this branch again. ShowChangedDate leads into
						// the full chain of login bonus, friend, invite, licence, mission and
						// ranking notices.
						m_Status = Status.ShowChangedDate;
					}
					else if(Ixrelin.Db.Api.IsChangedDateLocal() == true)
					{
						// ローカルベリーメール
						m_Status = Status.ChangedDateLocal;
					}
					else if(Ixrelin.Db.Api.IsForceChangedRegion() == true)
					{
						// 強制移動
						Ixrelin.Db.Api.ClearForceChangedRegion();
						// This flag is cleared first, for the same reason as the date change flag.
						m_Status = Status.ShowForceChangeRegion;
					}
					else if(Ixrelin.Db.Api.IsNeedNucoFairy() == true)
					{
						// 妖精NUCOセットアップ中
						m_Status = Status.ChangedDateNuco;
					}
					else if(Ixrelin.Db.Api.IsShowClassChangeAutoClip() == true)
					{
						// 第五・後期クラス解放
						m_Status = Status.ChangedDateClass5;
					}
					else if(Ixrelin.Db.Api.GetLoginBonusResultId(false) != 0)
					{
						// ログインボーナス
						m_Status = Status.ShowChangedDateLogin;
					}
					else if(Ixrelin.Db.Api.GetLoginBonusResultId(true) != 0)
					{
						// ログインボーナス2
						m_Status = Status.ShowChangedDateLogin2;
					}
					else if(Ixrelin.Db.Api.GetFriendRentalResult() != 0)
					{
						// フレンド報酬
						m_Status = Status.ShowChangedDateFriend;
					}
					else if(Ixrelin.Db.Api.GetInvitedResult() != 0)
					{
						// サブアク報酬
						m_Status = Status.ShowChangedDateInvite;
					}
					else if((Ixrelin.Db.Api.GetLicenceResoult() & 3u) != 0)
					{
						// Mask 3 covers the two low bits of the licence result. The licence states
						// below test and clear the same two bits.
						m_Status = Status.ShowChangedDateLicence;
					}
					else if(DbManager.Instance.last_weekly_ranking_reward_time != DbManager.Instance._weeklyRankingPreviewId)
					{
						// A ranking notice is pending whenever the last reward time differs from
						// the stored preview id. The ranking states copy the time into the preview
						// id, so each notice shows once.
						m_Status = Status.ShowWeeklyRanking;
					}
					else if(DbManager.Instance.last_event_ranking_reward_time != DbManager.Instance._eventRankingPreviewId)
					{
						m_Status = Status.ShowEventRanking;
					}
					else if(showInfomaion == false)
					{
						// Information is offered at most once per instance of this menu, because
						// the ShowInfomaion state sets showInfomaion.
						m_Status = Status.ShowInfomaion;
					}
					else if((Ixrelin.Db.Api.GetLicenceResoult() & 4u) != 0)
					{
						// Bit 4 is tested separately from mask 3. It is checked only after the
						// information step, and it has its own pair of states.
						m_Status = Status.ShowChangedDateLicenceEnd;
					}
					else if(rData.GetCost() == 1)
					{
						// リージョン滞在時間切れ？
						TimeSpan rest = Ixrelin.Db.Api.GetBonusRegionRestTime(Ixrelin.Db.Api.GetRegion());
						// For a region whose cost is 1, only the remaining stay time is checked.
						// While time remains, none of the checks in the else branch run on that
						// frame.
						if(rest <= TimeSpan.Zero)
						{
							m_Status = Status.ExitRegion;
						}
					}
					else
					{
						// A term string of "off" for the region title sends the player out of the
						// region. Maintenance does the same, but only while the main menu is
						// active.
						if(Ixrelin.App.Api.GetTermString(rData.GetTitle(), null) == "off")
						{
							m_Status = Status.ExitRegion;
						}
						else if(Ixrelin.Db.Api.IsMaintenanceRegion(rData.GetScore()) == true
							&& Ixrelin.Zone.Api.IsActiveMainMenu() == true)
						{
							// メンテナンスのため帰還
							m_Status = Status.ExitRegion;
						}
						else if(Ixrelin.App.Api.IsPartyMode() == true && Ixrelin.Party.Api.IsCreateItemExchange() == true)
						{
							// The tab set is hidden before the exchange window opens. The request
							// flag is then cleared so the window is created only once.
							GuiManager.Instance.mainMenu.SetActiveTabSet(false);
							Ixrelin.Gui.Api.CreateItemsExchange();
							Ixrelin.Party.Api.ClearCreateItemExchange();
						}
						else if(Ixrelin.App.Api.IsPartyMode() == true && Ixrelin.Party.Api.IsCreateQuestReception() == true)
						{
							// Quest reception is also created for a suspended party higher in the
							// chain. Here it is triggered by a pending party-mode request instead.
							CreateQuestReception();
						}
						else if(Ixrelin.Script.Resident.CheckTelepoTutorial() == true)
						{
							m_Status = Status.TelepoTutorial;
						}
						else
						{
							// This is the final fallback when nothing else is pending, and it runs
							// on every idle frame. An awake card opens card composition.
							if(Ixrelin.Db.Api.IsExistAwakeCard() == true)
							{
								GuiManager.Instance.MainMenuDoIt(GuiManager.MenuMode.CardComposit);
							}
							// pleiades_flag caches the last pass state, so the state pool is
							// refreshed only on frames where the pass state changes.
							if(DbManager.Instance.pleiades_flag != Ixrelin.Db.Api.IsEnablePleiadesPass())
							{
								DbManager.Instance.pleiades_flag = Ixrelin.Db.Api.IsEnablePleiadesPass();
								Ixrelin.Gui.Api.RefreshStatePool();
							}
							// The field status is shown again on every idle frame that reaches
							// this branch.
							Ixrelin.Gui.Api.ShowHideFieldStatus(true);
						}
					}
				}
				break;

			case Status.PrePlayMode:
				// The quit message box is checked on every frame, and no transition follows from
				// it.
				Gui.CheckMessageBox(ref m_MsgHandle,
					"$app_quit_ts",
					"$app_pre_mode",
					GuiMessageBox.Buttons.FromText, GuiMessageBox.Skin.Default);
				break;

			case Status.ShowChangedDate:
				// A CheckMessageBox result of -1 is treated as "no answer yet". Any other value
				// moves on to the login bonus stage.
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$msg_title_000", "$field_msg_008") != -1)
				{
					m_Status = Status.ShowChangedDateLogin;
				}
				break;
			case Status.ShowChangedDateLoginPre:
				// This stage is reached when the login sheet has changed. The notice is shown and
				// the sheet flag is cleared before the bonus itself is handled.
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$main_info_035", "$field_msg_014") != -1)
				{
					Ixrelin.Db.Api.ClearChangedLoginSheet(false);
					m_Status = Status.ShowChangedDateLogin;
				}
				break;
			// This is the first login bonus stage. A changed sheet is handled first. A result id
			// of zero skips to the second bonus. Otherwise the bonus window opens and its handle
			// is kept for polling.
			case Status.ShowChangedDateLogin:
				if(Ixrelin.Db.Api.IsChangedLoginSheet(false) == true)
				{
					m_Status = Status.ShowChangedDateLoginPre;
				}
				else if(Ixrelin.Db.Api.GetLoginBonusResultId(false) == 0)
				{
					m_Status = Status.ShowChangedDateLogin2;
				}
				else
				{
					m_MsgHandle = Ixrelin.Gui.Api.CreateLoginBonusWindow(false);
					m_Status = Status.ShowChangedDateLoginWait;
				}
				break;
			case Status.ShowChangedDateLoginWait:
				// The bonus result is cleared only after the window has reported an answer.
				if(Ixrelin.Gui.Api.GetLoginBonusWindowResult(ref m_MsgHandle) != -1)
				{
					Ixrelin.Db.Api.ClearLoginBonusResult(false);
					m_Status = Status.ShowChangedDateLoginComplete;
				}
				break;
			case Status.ShowChangedDateLoginComplete:
				// When the reserve ticket count is zero, an extra message is shown and the sheet
				// flag is cleared before moving on. A non-zero count goes straight to the second
				// bonus.
				if(Ixrelin.Db.Api.GetLoginBonusReserveTicket(false) == 0)
				{
					if(Gui.CheckMessageBox(ref m_MsgHandle, "$main_info_035", "$login_006") != -1)
					{
						Ixrelin.Db.Api.ClearChangedLoginSheet(false);
						m_Status = Status.ShowChangedDateLogin2;
					}
				}
				else
				{
					m_Status = Status.ShowChangedDateLogin2;
				}
				break;

			// The second login bonus (argument true) repeats the first bonus's steps, using its
			// own message key and result.
			case Status.ShowChangedDateLoginPre2:
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$main_info_035", "$field_msg_014a") != -1)
				{
					Ixrelin.Db.Api.ClearChangedLoginSheet(true);
					m_Status = Status.ShowChangedDateLogin2;
				}
				break;
			case Status.ShowChangedDateLogin2:
				if(Ixrelin.Db.Api.IsChangedLoginSheet(true) == true)
				{
					m_Status = Status.ShowChangedDateLoginPre2;
				}
				else if(Ixrelin.Db.Api.GetLoginBonusResultId(true) == 0)
				{
					m_Status = Status.ShowChangedDateFriend;
				}
				else
				{
					m_MsgHandle = Ixrelin.Gui.Api.CreateLoginBonusWindow(true);
					m_Status = Status.ShowChangedDateLoginWait2;
				}
				break;
			case Status.ShowChangedDateLoginWait2:
				if(Ixrelin.Gui.Api.GetLoginBonusWindowResult(ref m_MsgHandle) != -1)
				{
					Ixrelin.Db.Api.ClearLoginBonusResult(true);
					m_Status = Status.ShowChangedDateFriend;
				}
				break;

			case Status.ShowChangedDateFriend:
				// A friend rental result of zero skips the friend notice entirely.
				if(Ixrelin.Db.Api.GetFriendRentalResult() == 0)
				{
					m_Status = Status.ShowChangedDateInvite;
				}
				else
				{
					// The handle is cleared before the wait state, so the box checked there does
					// not start from a handle left by an earlier message.
					m_MsgHandle = null;
					m_Status = Status.ShowChangedDateFriendWait;
				}
				break;
			case Status.ShowChangedDateFriendWait:
				var mes = new GuiText("$field_msg_010").GetDisplayText();
				// The message is rebuilt on every frame while waiting. The middle argument caps
				// the rental result at 10: a result of 14 displays 10, and a result of 3 displays
				// 3.
				mes = string.Format(mes, new GuiFormatArg("$field_msg_010a", (int)Ixrelin.Db.Api.GetFriendRentalResult()), new GuiFormatArg("$scratch_013", (Ixrelin.Db.Api.GetFriendRentalResult() > 10 ? 10 : Ixrelin.Db.Api.GetFriendRentalResult())), new GuiFormatArg("$scratch_013", (int)Ixrelin.Db.Api.getTicketCount(Ixrelin.Db.Api.TICKET_TYPE.TICKET_TYPE_FRIEND)));
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$msg_title_019", mes) != -1)
				{
					Ixrelin.Db.Api.ClearFriendRentalResult();
					m_Status = Status.ShowChangedDateInvite;
				}
				break;

			case Status.ShowChangedDateInvite:
				if(Ixrelin.Db.Api.GetInvitedResult() == 0)
				{
					m_Status = Status.ShowChangedDateLicence;
				}
				else
				{
					m_MsgHandle =  null;
					m_Status = Status.ShowChangedDateInviteWait;
				}
				break;
			case Status.ShowChangedDateInviteWait:
				string text = new GuiText("$field_msg_015").GetDisplayText();
				// The format arguments are the invite result, the invite count and the reserve
				// invite count, in that order.
				text = string.Format(text, Ixrelin.Db.Api.GetInvitedResult(), Ixrelin.Db.Api.GetInviteCount(), Ixrelin.Db.Api.GetReserveInviteCount());
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$msg_title_022", text) != -1)
				{
					Ixrelin.Db.Api.ClearInvitedResult();
					m_Status = Status.ShowChangedDateLicence;
				}
				break;

			case Status.ShowChangedDateLicence:
				// When both low bits are clear there is no licence notice, and the flow goes
				// straight to the mission step.
				if((Ixrelin.Db.Api.GetLicenceResoult() & 3u) == 0)
				{
					m_Status = Status.ShowChangedDateMission;
				}
				else
				{
					m_MsgHandle = null;
					m_Status = Status.ShowChangedDateLicenceWait;
				}
				break;
			case Status.ShowChangedDateLicenceWait:
				string licence = new GuiText("$field_msg_012").GetDisplayText();
				// Bit 1 selects message 011. Otherwise only bit 2 is set, and message 012 stays.
				if((Ixrelin.Db.Api.GetLicenceResoult() & 1u) != 0)
				{
					licence = new GuiText("$field_msg_011").GetDisplayText();
				}
				// This uses the reserve minus one, divided by 6 with integer division. A reserve
				// of 13 gives 12/6 = 2, and a reserve of 6 gives 5/6 = 0.
				licence = string.Format(licence, ((Ixrelin.Db.Api.GetLicenceReserve() - 1) / 6));
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$msg_title_021", licence) != -1)
				{
					// Only the two bits handled by this notice are cleared.
					Ixrelin.Db.Api.ClearLicenceResoult(3u);
					m_Status = Status.ShowChangedDateMission;
				}
				break;

			case Status.ShowChangedDateMission:
				// The mission window opens only when a daily mission result exists. The first-show
				// mark and the result clear happen only after the window finishes.
				if(Ixrelin.Db.Api.IsDailyMissionResult() == false)
				{
					m_Status = Status.ShowWeeklyRanking;
				}
				else
				{
					Ixrelin.Gui.Api.CreateDailyMission();
					m_Status = Status.ShowChangedDateMissionWait;
				}
				break;

			case Status.ShowChangedDateMissionWait:
				if(Ixrelin.Gui.Api.IsDailyMissionFinish() == true)
				{
					Ixrelin.Db.Api.FixFirstShowMissionShow();
					Ixrelin.Db.Api.ClearDailyMissionResult();
					m_Status = Status.ShowWeeklyRanking;
				}
				break;

			case Status.ShowWeeklyRanking:
				if(DbManager.Instance.last_weekly_ranking_reward_time != DbManager.Instance._weeklyRankingPreviewId)
				{
					// The preview id is set to the reward time, and a client save is queued before
					// the window opens. This removes the mismatch that triggered the notice, so it
					// does not repeat.
					DbManager.Instance._weeklyRankingPreviewId = DbManager.Instance.last_weekly_ranking_reward_time;
					Ixrelin.App.Api.AddAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(DbManager.execClientSaveData2), false);
					Ixrelin.Gui.Api.CreateRankingDecision(GuiRankingDecision.Param.RankingType.Weekly);
					m_Status = Status.ShowWeeklyRankingWait;
				}
				else
				{
					m_Status = Status.ShowEventRanking;
				}
				break;
			case Status.ShowWeeklyRankingWait:
				if(Ixrelin.Gui.Api.IsRankingDecisionFinish() == true)
				{
					m_Status = Status.ShowEventRanking;
				}
				break;

			case Status.ShowEventRanking:
				if(DbManager.Instance.last_event_ranking_reward_time != DbManager.Instance._eventRankingPreviewId)
				{
					// This follows the same pattern as the weekly ranking, applied to the event
					// ranking fields.
					DbManager.Instance._eventRankingPreviewId = DbManager.Instance.last_event_ranking_reward_time;
					Ixrelin.App.Api.AddAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(DbManager.execClientSaveData2), false);
					Ixrelin.Gui.Api.CreateRankingDecision(GuiRankingDecision.Param.RankingType.Event);
					m_Status = Status.ShowEventRankingWait;
				}
				else
				{
					m_Status = Status.ShowFacebookWeeklyRanking;
				}
				break;
			case Status.ShowEventRankingWait:
				if(Ixrelin.Gui.Api.IsRankingDecisionFinish() == true)
				{
					m_Status = Status.ShowFacebookWeeklyRanking;
				}
				break;
			case Status.ShowFacebookWeeklyRanking:
				// ShowFacebookWeeklyRanking passes straight on to information. No transition out
				// of its wait state happens in this method.
				m_Status = Status.ShowInfomaion;
				break;

			case Status.ShowFacebookWeeklyRankingWait:
				break;

			case Status.ShowInfomaion:
				if(showInfomaion == false)
				{
					showInfomaion = true;
					// Information opens only on a master boot, and only when the server's last day
					// differs from the client's. The save is queued before the menu opens.
					if(Ixrelin.App.Api.IsMasterBoot() == true && Ixrelin.Db.Api.GetLastDay() != Ixrelin.Db.Api.GetClientLastDay())
					{
						// ステータスをセーブ
						Ixrelin.App.Api.AddAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(DbManager.execClientSaveData2), false);

						// インフォメーションを呼ぶ
						GuiManager.Instance.MainMenuDoIt(GuiManager.MenuMode.Information);
					}
				}
				// Whether or not anything was shown, the notice chain ends back in WaitSelect.
				m_Status = Status.WaitSelect;
				break;

			case Status.ShowChangedDateLicenceEnd:
				m_MsgHandle = null;
				m_Status = Status.ShowChangedDateLicenceEndWait;
				break;
			case Status.ShowChangedDateLicenceEndWait:
				string licenceEnd = new GuiText("$field_msg_013").GetDisplayText();
				// The licence end message shows the licence count. Once it is answered,
				// ClearLicenceResoult is passed 255 rather than 3, and the shop tab opens.
				licenceEnd = string.Format(licenceEnd, Ixrelin.Db.Api.GetLicenceCount());
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$msg_title_021", licenceEnd) != -1)
				{
					Ixrelin.Db.Api.ClearLicenceResoult(255u);
					GuiManager.Instance.MainMenuTabOpen(GuiMainMenu.TabKind.Shop);
					m_Status = Status.WaitSelect;
				}
				break;

			case Status.ChangedDateLocal:
				// The command is queued only when no contact menu exists. The coordinate command
				// carries two sub-commands: "ChangeAction" and a party item command.
				if(Ixrelin.Gui.Api.ExistContactMenu() == false)
				{
					// サーバとのコマンドのやりとり
					// 他プレイヤーのマップセットを見ていた場合のマップセットの更新
					// 時刻アクションの更新
					m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execOriginalCommandCoordinate)
						, new NetworkManager.OriginalCommandArg[] {
							new NetworkManager.OriginalCommandArg(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execCommand), "ChangeAction"),
							new NetworkManager.OriginalCommandArg(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execPartyItem), null)
						}
					);
					m_Status = Status.ChangedDateLocalWait;
				}
				break;
			case Status.ChangedDateLocalWait:
				// m_TaskId is checked every frame until the async task no longer exists.
				if(Ixrelin.App.Api.IsExistTaskId(m_TaskId) == false)
				{
					m_Status = Status.WaitSelect;
				}
				break;

			case Status.ShowForceChangeRegion:
				m_MsgHandle = null;
				m_Status = Status.ShowForceChangeRegionWait;
				break;
			case Status.ShowForceChangeRegionWait:
				if(Gui.CheckMessageBox(ref m_MsgHandle, "$msg_title_023", "$$field_msg_017") != -1)
				{
					m_Status = Status.WaitSelect;
				}
				break;

			case Status.ChangedDateNuco:
				// The command is queued on entry. The wait state shows its message only once the
				// task has gone.
				m_TaskId = Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execCommandCoordinate), "FairyNuco");
				m_Status = Status.ChangedDateNucoWait;
				break;

			case Status.ChangedDateNucoWait:
				if(Ixrelin.App.Api.IsExistTaskId(m_TaskId) == false)
				{
					if(Gui.CheckMessageBox(ref m_MsgHandle, "$main_info_060", "$field_msg_016") != -1)
					{
						m_Status = Status.WaitSelect;
					}
				}
				break;

			case Status.ChangedDateClass5:
				// The auto clip flag is cleared before the lookup, so a missing string sheet entry
				// still keeps this branch from firing again.
				Ixrelin.Db.Api.SetShowClassChangeAutoClip(false);
				var autoClipHash = StringValueSheet.Find("atc_0013_05");
				if(autoClipHash != null)
				{
					Ixrelin.Gui.Api.CreateAutoClip(autoClipHash.GetText1(), autoClipHash.GetText2());
					m_Status = Status.ChangedDateClass5Wait;
				}
				else
				{
					// When the sheet entry is missing, the flow returns to WaitSelect without
					// showing a clip.
					m_Status = Status.WaitSelect;
				}
				break;

			case Status.ChangedDateClass5Wait:
				if(Ixrelin.Gui.Api.IsAutoClipFinish() == true)
				{
					m_Status = Status.WaitSelect;
				}
				break;

			// No transition out of FieldMove or WaitShortCutSelect happens in this method.
			case Status.FieldMove:
				break;

			case Status.WaitShortCutSelect:
				break;

			case Status.WaitHide:
				// Teardown begins only after the menu's hide animation has finished.
				if(IsHideLoop == true)
					m_Status = Status.DestroyNavigationMap;
				break;

			case Status.DestroyNavigationMap:
				// The tap lists are emptied first, so the scaling loops at the top stop touching
				// gadgets and lock icons that are about to be destroyed.
				_tapTargetGadgets.Clear();
				_tapTargetRouteLocks.Clear();

				// The player icon's components are removed from the tracked lists before its
				// reference is dropped. Tweeners are filtered by IsUITweenerShowLoop, while
				// widgets are removed with IsTrue.
				RemoveComponentList<UITweener>(m_PlayerIcon, ref _tweenrList, IsUITweenerShowLoop);
				RemoveComponentList<UIWidget>(m_PlayerIcon, ref _widgetList, IsTrue);
				RemoveComponentList<UIWidget>(m_PlayerIcon, ref _widgetAlwayChangeList, IsTrue);
				m_PlayerIcon = null;

				// 親ページに戻す
				Ixrelin.Effect.Util.SetParent(m_TopBar, base.gameObject, true);
				// The top bar and ring menu are moved back under this object before the map
				// objects are destroyed.
				Ixrelin.Effect.Util.SetParent(m_RingMenu, base.gameObject, true);

				// Each gadget goes through these steps: its around icon is pre-finished, its
				// components are removed from all three lists, the icon is finished, and last the
				// gadget object's own widgets are removed.
				foreach(GadgetInfo gadgetInfo in m_GadgetInfoList)
				{
					// 新しいアラウンドの終了
					gadgetInfo.PreFinishAroundIcon();

					// 館のコンポーネント削除
					gadgetInfo.DestoryAroundIcon( ref _widgetList, ref _widgetAlwayChangeList, ref _tweenrList);

					// 館の新しいアラウンドの終了
					gadgetInfo.FinishAroundIcon();

					// 管理用リストから管理オブジェクトの削除
					RemoveComponentList<UIWidget>(gadgetInfo.m_Obj, ref _widgetList, IsTrue);
				}
				m_GadgetInfoList.Clear();

				foreach(RouteInfo routeInfo in m_RouteInfoList)
				{
					// Only some routes have a lock icon. Its widgets leave the list before the
					// control is destroyed and both references are cleared.
					if(routeInfo.lockIcon != null)
					{
						RemoveComponentList<UIWidget>(routeInfo.lockIcon, ref _widgetList, IsTrue);
						DestroyControl(routeInfo.lockIcon.name);
						routeInfo.lockIcon = null;
						routeInfo.lockIconSpriteWidget = null;
					}

					RemoveComponentList<UIWidget>(routeInfo.m_Obj, ref _widgetList, IsTrue);
				}
				m_RouteInfoList.Clear();

				foreach(OuterPlayerIconInfo item in m_OuterPlayerIconList)
				{
					// For each other player, the icon object and the name object are both removed
					// from the widget list and destroyed. The thumbnails are unloaded afterwards.
					RemoveComponentList<UIWidget>(item.iconObject, ref _widgetList, IsTrue);
					DestroyControl(item.iconObject.name);
					RemoveComponentList<UIWidget>(item.nameObject, ref _widgetList, IsTrue);
					DestroyControl(item.nameObject.name);
				}
				m_OuterPlayerIconList.Clear();
				_outerPlayerThumnailManager.UnloadAll();

				// ナビゲーションマップ削除
				RemoveComponentList<UIWidget>(m_NavigationMapPanel.gameObject, ref _widgetList, IsTrue);
				// The panel reference is dropped and the sprite's atlas detached before the region
				// texture is unloaded.
				m_NavigationMapPanel = null;
				m_NavigationMapSprite.atlas = null;
				GuiManager.Instance.UnloadRegionTexture();
				m_Status = Status.UnLoadManagementIcon;
				break;

			case Status.UnLoadManagementIcon:
				// This mirrors the loading step but uses the uninit region name. A false result
				// skips the wait for icon unloading.
				if(UnLoadResidentManagementIcon(Ixrelin.Db.Api.GetUninitRegionName()) == true)
					m_Status = Status.DestoryManagementIcon;
				else
					m_Status = Status.UnLoadNavigationMap;
				break;

			case Status.DestoryManagementIcon:
				if(IsUnLoadedResidentManagementIcon() == true)
					m_Status = Status.UnLoadNavigationMap;
				break;

			case Status.UnLoadNavigationMap:
				// The early return keeps this state polling until the region map data reports it
				// is unloaded.
				if(GuiManager.Instance.regionMapData.IsUnLoaded() == false)
					return;
				m_Status = Status.End;
				// End together with m_bHideDestroy marks the teardown as complete.
				m_bHideDestroy = true;
				break;

			case Status.TapSpriteHide:
			{
				GuiProduct tapGui = m_TapSprite.GetComponent<GuiProduct>();
				// Hide is called only once the tap window has finished its show animation, so
				// until then the state waits.
				if(tapGui.IsShowLoop == true)
				{
					tapGui.Hide();
					m_Status = Status.TapSpriteHideWait;
				}
			}
				break;
			case Status.TapSpriteHideWait:
			{
				GuiProduct tapGui = m_TapSprite.GetComponent<GuiProduct>();
				if(tapGui.IsHideLoop == true)
				{
					// The tapped object's name is recorded before the tap window is destroyed.
					if(m_TapGameObject != null)
						m_GadgetName = m_TapGameObject.name;

					DestroyControl(m_TapSprite.name);
					m_TapSprite = null;
					m_Status = Status.WaitSelect;
				}
			}
				break;

			case Status.SelectBattle:
			{
				GuiSelectBattle guiSelectBattle = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				// Select battle is started only when it is not already running. The wait state
				// then checks for End.
				if(guiSelectBattle.GetStatus() == GuiSelectBattle.Status.End)
					guiSelectBattle.StartSelectBattle();
				m_Status = Status.SelectBattleWait;
			}
				break;
			case Status.SelectBattleWait:
			{
				GuiSelectBattle guiSelectBattle = GuiManager.Instance.GetProduct<GuiSelectBattle>();
				if(guiSelectBattle != null && guiSelectBattle.GetStatus() == GuiSelectBattle.Status.End)
				{
					// GotoCard is read before the singleton is destroyed. When it is set, a
					// decision sound plays and the card tab opens.
					bool gotoCard = guiSelectBattle.GotoCard;
					Gui.DestroySingleton<GuiSelectBattle>();
					m_Status = Status.WaitSelect;
					if(gotoCard)
					{
						Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01, false);
						GuiManager.Instance.MainMenuTabOpen(GuiMainMenu.TabKind.Card);
					}
				}
			}
				break;

			// テレポ
			case Status.Telepo:
				Ixrelin.Gui.Api.CreateTelepo();
				m_Status = Status.TelepoTapWait;
				break;
			case Status.TelepoTapWait:
				{
					GuiTelepo gui = GuiManager.Instance.GetProduct<GuiTelepo>();
					// This acts only when the telepo window has ended and _telepoStep is TapWait.
					// The window is destroyed in both outcomes.
					if (gui != null && gui.IsEnd() && _telepoStep == TelepoStep.TapWait)
					{
						// テレポ開始
						if (gui.IsTelepo())
						{
							Ixrelin.Gui.Api.GetFieldMenu().ClearTelepo();
							// A confirmed telepo goes through the colosseum check. A cancelled one
							// waits in TelepoHideWait until the window is gone.
							m_Status = Status.CheckColosseumOut;
						}
						// テレポキャンセル
						else
						{
							m_Status = Status.TelepoHideWait;
						}
						Ixrelin.Gui.Api.DestroyTelepo();
					}
				}
				break;

			// テレポ終了待機
			case Status.TelepoHideWait:
				{
					GuiTelepo gui = GuiManager.Instance.GetProduct<GuiTelepo>();
					if(gui == null)
						m_Status = Status.WaitSelect;
				}
				break;

			// テレポ時の残チト数チェック
			case Status.CheckColosseumOut:
				_colosseumTelepoOutHandle = null;
				// 残チト確認
				Ixrelin.Db.DbManager.RegionSaveData data = Ixrelin.Db.Api.GetRegionSaveData();
				// When this bit of regionFlag is set, a confirmation box is opened. Otherwise the
				// wait state proceeds without a box.
				if((data.regionFlag & 65536u) != 0u)
				{
					_colosseumTelepoOutHandle = Ixrelin.Gui.Api.CreateMessageBox(new GuiMessageBox.Param(GuiMessageBox.Buttons.FromText, "$csm_retire_ttl", "$csm_retire_txt"));
				}

				m_Status = Status.CheckColosseumOutWait;
				break;

			// テレポ時の残チト数チェック終了待機
			case Status.CheckColosseumOutWait:
				// The outcomes are: no box means telepo; a box answered with 0 means telepo; any
				// other answer returns to WaitSelect. While the box is still open its handle stays
				// non-null, and the state waits.
				bool isTelepo = false;
				if (_colosseumTelepoOutHandle == null)
				{
					isTelepo = true;
				}
				else
				{
					int select = Gui.CheckMessageBox(ref _colosseumTelepoOutHandle);
					if (select != -1)
					{
						if (select == 0)
						{
							isTelepo = true;
						}
						_colosseumTelepoOutHandle = null;
					}
				}

				// テレポキャンセル
				if (_colosseumTelepoOutHandle == null)
				{
					if (isTelepo == true)
					{
						FieldPlayerActor player = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName()).actors[0] as FieldPlayerActor;
						// The target id is derived from the target gadget's route name, then
						// turned back into a route name to look up the telepo gadget record. The
						// field mapset then switches from the current gadget's mapset to the
						// target's.
						FieldManager.Instance.TelepoTargetId = (ushort)Ixrelin.Field.Api.GetServerTargetIdFromGadgetRouteName(Ixrelin.Field.Api.GetTargetGadgetName());
						Ixrelin.Db.DbManager.RegionSaveData rData = Ixrelin.Db.Api.GetRegionSaveData();
						string telepoGadgetName = Ixrelin.Field.Api.GetGadgetRouteNameFromServerTargetId(FieldManager.Instance.TelepoTargetId);
						RecordSheet10.DataRecord telepoGadget = Ixrelin.Field.Api.GetElementGadget(telepoGadgetName);
						RecordSheet10.DataRecord currentGadget = Ixrelin.Field.Api.GetElementGadget(Ixrelin.Field.Api.GetCurrentGadgetName());
						Ixrelin.Field.Api.ChangeMapsetField(Ixrelin.Field.Api.GetGadgetMapset(currentGadget, null), Ixrelin.Field.Api.GetGadgetMapset(telepoGadget, null));
						// 中央に移す
						FieldManager.Instance.CurrentDeck = -1;
						FieldManager.Instance.StartAction();

						// TelepoEffectCheckLoopを止める
						SetTelepoEffectLoopOff();

						// The order here is: action started, effect loop turned off, the player's
						// telepo exec, camera setup, fade effect handle stored on FieldManager,
						// and finally the warp sound.
						player.OnTelepoEndToExec();

						FieldManager.Instance.fieldCameraController.SetupTelepoStart();
						Ixrelin.Effect.Api.CreateInstanceArg effectArg = new Ixrelin.Effect.Api.CreateInstanceArg();
						effectArg.m_strResourceName = Ixrelin.Effect.Api.GetResourceName(Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty);
						effectArg.m_strSubResource = "telepo_001";
						FieldManager.Instance.telepoFadeEffectHandle = Ixrelin.Effect.Api.CreateInstance(effectArg);
						Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_warp", 1.0f);

						m_Status = Status.TelepoMotion;
					}
					else
					{
						m_Status = Status.WaitSelect;
					}
				}
				break;

			// テレポモーション
			case Status.TelepoMotion:
				{
					FieldPlayerActor player = Ixrelin.App.Api.FindAppActor(Ixrelin.Db.Api.GetPlayerName()).actors[0] as FieldPlayerActor;
					// The state waits until the player's state machine is back in Idle.
					if(player.GetFsmState() == Ixrelin.FieldActorFsm.State.Idle)
						m_Status = Status.WaitSelect;
				}
				break;

			case Status.ExitRegion:
				// The window is created on the menu layer with sort order 50 and a collision mask.
				// Its title and information come from the region sheet, but maintenance keys
				// replace them when the region is under maintenance.
				m_TapSprite = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldBonusTimeWindow.ToString(), "TapWindow", new CreateControlInstanceArg(m_MenuLayer, 50));
				Ixrelin.Gui.Api.SetupSort(m_TapSprite, 50);
				GuiManager.Instance.CreateCollisionMask(m_TapSprite, false);
				var dataExit = SheetData2.Find(Ixrelin.Db.Api.GetRegionName());
				string titleMessageExit = dataExit.GetExtra();
				string informationExit = dataExit.GetNote();
				if(Ixrelin.Db.Api.IsMaintenanceRegion(dataExit.GetScore()) == true)
				{
					titleMessageExit = "$msg_ttl_ext00";
					informationExit = "$msg_inf_ext00";
				}
				var exitGui = Gui.GetProduct<GuiProduct>(m_TapSprite);
				var exitUniqueName = exitGui.GetLayoutControl("UniqueName");
				var exitTitleMessage = Gui.GetComponent<UILabel>(exitUniqueName, "Label_header");
				Gui.SetText(exitTitleMessage, Gui.GetGuiText(titleMessageExit));
				var exitUniqueName01 = exitGui.GetLayoutControl("UniqueName_01");
				var exitInformation = Gui.GetComponent<UILabel>(exitUniqueName01, "Label_header");
				Gui.SetText(exitInformation, Gui.GetGuiText(informationExit));
				var exitUniqueName02 = exitGui.GetLayoutControl("UniqueName_02");
				// The button sends "__OnExitBonusRegoinClick" to this object. No transition out of
				// ExitBonusRegionWait happens in this method.
				var exitButton = Gui.SetUpButton(exitUniqueName02
					, base.gameObject, "__OnExitBonusRegoinClick"
					, new GuiText("$sys_answer_01").GetText());
				if(exitButton != null)
					Gui.SetUpButtonSE(exitButton
						, Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
				m_Status = Status.ExitBonusRegionWait;
				break;
			case Status.ExitBonusRegionWait:
				break;

			case Status.TelepoTutorial:
				Ixrelin.Gui.Api.CreateTutorial(Ixrelin.Gui.Constants.TutorialKind.FieldMenuTelepo);
				m_Status = Status.TelepoTutorialWait;
				break;

			case Status.TelepoTutorialWait:
				// This is checked every frame until the telepo tutorial is finished.
				if(Ixrelin.Gui.Api.IsFinishTutorial(Ixrelin.Gui.Constants.TutorialKind.FieldMenuTelepo) == true)
				{
					m_Status = Status.WaitSelect;
				}
				break;

			case Status.RouteWait:
				if(Ixrelin.Gui.Api.IsRouteWindowFinish() == true)
					m_Status = Status.WaitSelect;
				break;

			case Status.OuterPlayer:
				// OuterPlayer and RouteLock each pass through for one frame. Their wait states
				// then poll for the matching window to finish.
				m_Status = Status.OuterPlayerWait;
				break;
			case Status.OuterPlayerWait:
				if(Ixrelin.Gui.Api.IsOuterPlayerInfoFinish() == true)
					m_Status = Status.WaitSelect;
				break;

			case Status.RouteLock:
				m_Status = Status.RouteLockWait;
				break;
			case Status.RouteLockWait:
				if(Ixrelin.Gui.Api.IsRouteLockFinish() == true)
					m_Status = Status.WaitSelect;
				break;

			case Status.Tutorial:
				// The state waits until a tutorial becomes active. It then does the same billboard
				// and loading-icon cleanup as WaitSelect, and TutorialWait waits for the tutorial
				// to end.
				if(Ixrelin.Gui.Api.IsTutorial() == true)
				{
					Ixrelin.Gui.Api.ShowHideBillboard(false);
					Ixrelin.Gui.Api.RemoveDelayLoadingIcon(NowLoadingManager.Layer.TopLevel, NowLoadingManager.Layer.TopLevel.ToString());
					m_Status = Status.TutorialWait;
				}
				break;
			case Status.TutorialWait:
				if(Ixrelin.Gui.Api.IsTutorial() == false)
				{
					m_Status = Status.WaitSelect;
				}
				break;

			default:
				break;
		}
	}
}
