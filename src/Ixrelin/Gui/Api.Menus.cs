/*
 * Opens, polls and closes the field, menu, cinema, tutorial, event and shop screens, most of them
 * through Util.CreateSingleton on the resident pack. Each is given a sub-resource and a sort id.
 * Static handles kept per screen let the matching Is...Finish poll use _IsFinish to tell three
 * cases apart: creation still queued, screen alive, and screen gone again. The usual order is a
 * Create call, then an Is...Finish poll each frame, then an optional Destroy that also clears the
 * handle. Shared static state also holds the billboard visibility, the per-layer stamp-button
 * hides, the tutorial handles by kind and the one system web view.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Db;

namespace Ixrelin.Gui
{
	/// <summary>
	/// Creating, polling and removing the screens of the field, the menus, the cinema and the
	/// shops. A screen that lays out its own controls comes from g_DummyControl; one that reads
	/// layout controls comes from its layout.
	/// </summary>
	public partial class Api
	{
		/// <summary>
		/// Creates the one screen of type T (see Util.CreateSingleton).
		/// </summary>
		private static GuiHandle _Create<T>(string subRes, Constants.SortId sortId, CreateInstanceArg arg = null) where T : GuiProduct
		{
			// Every screen built here comes from the resident pack; Util.CreateSingleton keeps to
			// one instance per type T.
			return Util.CreateSingleton<T>(GuiManager.ResourcePack.ResidentPack, subRes, sortId, arg);
		}

		private static GuiHandle _CreateDummy<T>(Constants.SortId sortId, CreateInstanceArg arg = null) where T : GuiProduct
		{
			// The sub-resource is the empty dummy control, so the product type adds and lays out
			// its own controls.
			return _Create<T>(GuiManager.ResidentResource.g_DummyControl.ToString(), sortId, arg);
		}

		/// <summary>
		/// True once the screen of the handle has been created and is gone again; false while its
		/// creation is still queued.
		/// </summary>
		private static bool _IsFinish(GuiHandle handle)
		{
			// A null handle means never created or already cleared, so it counts as finished.
			if (handle == null) return true;
			GuiProduct product = handle.Product;
			// The handle exists but its product is not set yet, so creation is still queued.
			if (ReferenceEquals(product, null)) return false;
			// The reference is set, so this result depends on the overloaded equality alone. It is
			// true only when the product compares equal to null, as a destroyed Unity object does.
			// For example, a live screen gives false and the same screen after destruction gives
			// true.
			return product == null;
		}

		private static T _GetProduct<T>(GuiHandle handle) where T : GuiProduct
		{
			// A product of another type gives null here, the same as a missing handle.
			return (handle != null) ? handle.Product as T : null;
		}

		//----------------------------------------------------------------------
		//field menu

		public static GuiFieldMenu GetFieldMenu()
		{
			return GuiManager.Instance.GetProduct<GuiFieldMenu>();
		}

		public static void CreateFieldMenu()
		{
			// The check stops a second creation request while a field menu exists.
			if (GetFieldMenu() != null) return;
			_Create<GuiFieldMenu>(GuiManager.ResidentResource.g_LayoutFieldMenu.ToString(), Constants.SortId.FieldMenu);
		}

		public static void DestroyFieldMenu()
		{
			Util.DestroySingleton<GuiFieldMenu>();
		}

		/// <summary>
		/// Changes the mode at once instead of through GuiManager's command queue.
		/// </summary>
		public static void SetFieldMenuModeDirect(GuiFieldMenu.Mode mode, bool blend)
		{
			GuiFieldMenu menu = GetFieldMenu();
			if (menu != null) menu.SetMode(mode, blend);
		}

		public static void SetFieldMenuPosition(Vector3 position, Vector3 centerOffset)
		{
			GuiFieldMenu menu = GetFieldMenu();
			if (menu != null) menu.SetRegionMapPosition(position, centerOffset);
		}

		public static Vector3 GetFielMenuPosition()
		{
			GuiFieldMenu menu = GetFieldMenu();
			// Vector3.zero is returned when there is no field menu.
			return (menu != null) ? menu.GetRegionMapPosition() : Vector3.zero;
		}

		public static void RefreshStatePool()
		{
			GuiFieldMenu menu = GetFieldMenu();
			if (menu != null) menu.RefreshStatePool();
		}

		public static void ShowHideFieldStatus(bool bIsShow)
		{
			GuiFieldMenu menu = GetFieldMenu();
			if (menu != null) menu.ShowHideFieldStatus(bIsShow);
		}

		/// <summary>
		/// The field accepts taps: its menu is idle and nothing else runs.
		/// </summary>
		public static bool IsClickable()
		{
			GuiFieldMenu menu = GetFieldMenu();
			// With no field menu the field is never clickable.
			return menu != null && menu.IsClickable();
		}

		/// <summary>
		/// True once the field menu has settled after a map action.
		/// </summary>
		public static bool IsEndShowMapAction()
		{
			GuiFieldMenu.Status status = GetFieldMenuStatus();
			// Only Init counts as unsettled; every other status, whatever it is, ends the wait.
			return status != GuiFieldMenu.Status.Init;
		}

		//----------------------------------------------------------------------
		//billboard

		private static GuiHandle s_BillBoardHandle;
		/// <summary>
		/// The flag starts true, so a billboard created before any ShowHideBillboard call is
		/// visible.
		/// </summary>
		private static bool s_bIsShowBillboard = true;

		/// <summary>
		/// The information board of the field: an auto clip of the billboard picture.
		/// </summary>
		public static void CreateBillBoard(string strTextId, string strImageId, string strImageName)
		{
			// Only one billboard is kept. A new request is dropped while the previous one is
			// queued or alive, and is accepted once that one is gone.
			if (!_IsFinish(s_BillBoardHandle)) return;
			GuiAutoClip.CreateInstanceArg arg = new GuiAutoClip.CreateInstanceArg(new GuiAutoClip.Param(strTextId, strImageId, strImageName, true));
			arg.m_SortId = Constants.SortId.FieldMenu;
			arg.m_AddComponentType = typeof(GuiAutoClip);
			// This is built through GuiManager.CreateInstance under a fixed object name, not
			// through _Create, and uses the dummy control with the GuiAutoClip component added.
			s_BillBoardHandle = GuiManager.Instance.CreateInstance(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_DummyControl.ToString(), "__BillBoard", arg);
			// The stored flag is applied so that a hide requested before creation still holds for
			// the new billboard.
			ShowHideBillboard(s_bIsShowBillboard);
		}

		public static void ShowHideBillboard(bool bIsShow)
		{
			// The flag is kept even when no billboard exists, for the next CreateBillBoard.
			s_bIsShowBillboard = bIsShow;
			if (s_BillBoardHandle != null) GuiManager.Instance.SetActiveProduct(s_BillBoardHandle, bIsShow);
		}

		//----------------------------------------------------------------------
		//main menu

		public static void CreateMainMenu()
		{
			// The check stops a second main menu while one exists.
			if (GuiManager.Instance.mainMenu != null) return;
			_CreateDummy<GuiMainMenu>(Constants.SortId.MainMenu);
		}

		public static bool IsUserEnableMainMenu()
		{
			GuiMainMenu menu = GuiManager.Instance.mainMenu;
			return menu != null && menu.IsUserEnable();
		}

		/// <summary>
		/// The rebuild that MainMenuReBuildInformation started has finished.
		/// </summary>
		public static bool IsFinishMainMenuReBuildInformation()
		{
			GuiMainMenu menu = GuiManager.Instance.mainMenu;
			// With no main menu this reports finished, so a wait on it cannot stall.
			return menu == null || menu.IsFinishReBuildInformation();
		}

		public static void SetEnableTalkIcon(bool bIsEnable)
		{
			GuiManager.Instance.EnableTalkIcon = bIsEnable;
		}

		public static bool ExistContactMenu()
		{
			return Util.IsExistSingleton<GuiContactMenu>();
		}

		//----------------------------------------------------------------------
		//stamp

		public enum StampLayer
		{
			Menu,
			ActionSequence,
		}

		/// <summary>
		/// The frame of the last ProcPlayStamp, so the field menu plays stamps only in frames
		/// where no other screen did.
		/// </summary>
		public static long procPlayStampFrame = -1;

		/// <summary>
		/// The array holds one hide flag per StampLayer member, indexed by (int)layer, so its
		/// length must match the enum's member count.
		/// </summary>
		private static bool[] s_StampLayerHide = new bool[2];
		private static bool s_bIsShowStampButton = true;

		private static GuiStampMenu.StampTabPage _GetStampTabPage()
		{
			GuiMainMenu menu = GuiManager.Instance.mainMenu;
			return (menu != null) ? menu.stampTabPage : null;
		}

		/// <summary>
		/// The stamp button shows only while no layer hides it.
		/// </summary>
		public static void ShowHideStampButton(bool bIsShow)
		{
			s_bIsShowStampButton = bIsShow;
			_ApplyStampButton();
		}

		public static void ShowHideStampButtonLayer(StampLayer layer, bool bIsShow)
		{
			s_StampLayerHide[(int)layer] = !bIsShow;
			_ApplyStampButton();
		}

		private static void _ApplyStampButton()
		{
			// Every layer can veto. For example, with the global flag true and only ActionSequence
			// hidden, the result is false; once that layer shows again, the result is true.
			bool bIsShow = s_bIsShowStampButton;
			for (int i = 0; i < s_StampLayerHide.Length; ++i)
			{
				if (s_StampLayerHide[i]) bIsShow = false;
			}
			GuiMainMenu menu = GuiManager.Instance.mainMenu;
			// Without a main menu nothing is shown now, but the flags stay in these static fields.
			if (menu != null) menu.ShowHideStampButton(bIsShow);
		}

		public static bool IsShowHideStampButton(bool bIsShow)
		{
			GuiStampMenu.StampTabPage page = _GetStampTabPage();
			return page != null && page.IsShowHideStampButton(bIsShow);
		}

		public static void ProcPlayStamp(Transform[] transArray, Vector2[] offsetArray = null)
		{
			GuiStampMenu.StampTabPage page = _GetStampTabPage();
			// With no stamp tab page nothing plays and the recorded frame is left unchanged.
			if (page == null) return;
			page.ProcPlayStamp(transArray, offsetArray);
			// The frame is recorded only after a stamp really played.
			procPlayStampFrame = Ixrelin.App.Api.GetGameFrame();
		}

		//----------------------------------------------------------------------
		//card menus

		public static GuiHandle CreateCardDeck(bool bIsStartHide)
		{
			GuiCardDeck.Param param = new GuiCardDeck.Param();
			param.m_bIsStartHide = bIsStartHide;
			// The card menus share the menu-title layout at the default sort id; only the deck
			// takes a start-hidden flag.
			return _Create<GuiCardDeck>(GuiManager.ResidentResource.g_LayoutMenuTitle.ToString(), Constants.SortId.Default, new GuiCardDeck.CreateInstanceArg(param));
		}

		public static GuiHandle CreateCardComposit()
		{
			return _Create<GuiCardComposit>(GuiManager.ResidentResource.g_LayoutMenuTitle.ToString(), Constants.SortId.Default);
		}

		public static GuiHandle CreateCardClassChange()
		{
			return _Create<GuiCardClassChange>(GuiManager.ResidentResource.g_LayoutMenuTitle.ToString(), Constants.SortId.Default);
		}

		public static GuiHandle CreateJobCard()
		{
			return _Create<GuiJobCardMenu>(GuiManager.ResidentResource.g_LayoutMenuTitle.ToString(), Constants.SortId.Default);
		}

		public static void CreateSelectCard()
		{
			_Create<GuiSelectCardWindow>(GuiManager.ResidentResource.g_LayoutCardList.ToString(), Constants.SortId.SelectCard);
		}

		public static void CreateCardDetail()
		{
			_CreateDummy<GuiCardDetailInfoMenu>(Constants.SortId.CardDetail);
		}

		public static void CreateSkillSheet()
		{
			_CreateDummy<GuiSkillSheetMenu>(Constants.SortId.CardDetail);
		}

		public static void CreateAwakeAutoAbility(DbManager.CardInfo card)
		{
			// The card goes to the screen through its Param and is drawn at message-box sort
			// order.
			_CreateDummy<GuiAwakeAutoAbility>(Constants.SortId.MessageBox, new GuiAwakeAutoAbility.CreateInstanceArg(new GuiAwakeAutoAbility.Param(card)));
		}

		//----------------------------------------------------------------------
		//cut-in

		public static void CreateCutInMessage()
		{
			_Create<GuiCutInMessage>(GuiManager.ResidentResource.g_LayoutSkillInformation.ToString(), Constants.SortId.MessageBox);
		}

		public static void ShowCutInMessage(string strTextId, string strSubTextId = null)
		{
			// A no-op until CreateCutInMessage's screen exists on GuiManager.
			GuiCutInMessage message = GuiManager.Instance.cutInMessage;
			if (message != null) message.ShowMessage(strTextId, strSubTextId);
		}

		public static void HideCutInMessage()
		{
			GuiCutInMessage message = GuiManager.Instance.cutInMessage;
			if (message != null) message.HideMessage();
		}

		//----------------------------------------------------------------------
		//tutorial

		private static Dictionary<Constants.TutorialKind, GuiHandle> s_TutorialHandleDict = new Dictionary<Constants.TutorialKind, GuiHandle>();

		public static bool IsTutorial()
		{
			return GuiManager.Instance.IsTutorial;
		}

		public static void CreateTutorial(Constants.TutorialKind kind)
		{
			// A kind with no case leaves the handle null. That null is still stored, so
			// IsFinishTutorial reports the kind finished at once.
			GuiHandle handle = null;
			switch (kind)
			{
				case Constants.TutorialKind.CardDeck: handle = _CreateDummy<GuiCardDeckTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.CardDeck2: handle = _CreateDummy<GuiCardDeckTutorial2>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.SkillSeed: handle = _CreateDummy<GuiSkillSeedTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.CardComposit: handle = _CreateDummy<GuiCardCompositTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.RentalCard: handle = _CreateDummy<GuiRentalCardTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.GachaCard: handle = _CreateDummy<GuiGachaTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.StepResultExp: handle = _CreateDummy<GuiStepResultExpTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.StepResultSeed: handle = _CreateDummy<GuiStepResultSeedTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.FieldMenu0: handle = _CreateDummy<GuiFieldMenu0Tutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.FieldMenu1: handle = _CreateDummy<GuiFieldMenu1Tutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.FieldMenu2: handle = _CreateDummy<GuiFieldMenu2Tutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.SelectBattle0: handle = _CreateDummy<GuiSelectBattle0Tutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.SelectBattle1: handle = _CreateDummy<GuiSelectBattle1Tutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.SelectBattle2: handle = _CreateDummy<GuiSelectBattle2Tutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.FieldMenuTelepo: handle = _CreateDummy<GuiFieldMenuTelepoTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.Telepo: handle = _CreateDummy<GuiTelepoTutorial>(Constants.SortId.MessageBox); break;
				case Constants.TutorialKind.NewJobWeapon: handle = _CreateDummy<GuiNewJobWeaponTutorial>(Constants.SortId.MessageBox); break;
			}
			// A later call for the same kind replaces the earlier handle, and polling then follows
			// only the newest screen.
			s_TutorialHandleDict[kind] = handle;
		}

		/// <summary>
		/// A tutorial that was never started counts as finished.
		/// </summary>
		public static bool IsFinishTutorial(Constants.TutorialKind kind)
		{
			GuiHandle handle;
			// A kind missing from the dictionary counts as finished, just like a null or destroyed
			// handle.
			return !s_TutorialHandleDict.TryGetValue(kind, out handle) || _IsFinish(handle);
		}

		//----------------------------------------------------------------------
		//cinema

		public static void CreateCinemaMessage<T>() where T : GuiCinemaMessage
		{
			// The check stops a second message of type T while one exists.
			if (Util.IsExistSingleton<T>()) return;
			_Create<T>(GuiManager.ResidentResource.g_CinemaMessageBox.ToString(), Constants.SortId.CinemaMessage);
		}

		public static void DestroyCinemaMessage<T>() where T : GuiCinemaMessage
		{
			Util.DestroySingleton<T>();
		}

		/// <summary>
		/// True once the message of type T is gone.
		/// </summary>
		public static bool IsCinemaMessageFinish<T>() where T : GuiCinemaMessage
		{
			// This is also true before the message was ever created.
			return !Util.IsExistSingleton<T>();
		}

		public static void CreateCinemaController<T>() where T : GuiCinemaControler
		{
			if (Util.IsExistSingleton<T>()) return;
			_Create<T>(GuiManager.ResidentResource.g_LayoutCinemaController.ToString(), Constants.SortId.CinemaController);
		}

		public static void DestroyCinemaController<T>() where T : GuiCinemaControler
		{
			Util.DestroySingleton<T>();
		}

		public static bool IsCinemaControllerFinish<T>() where T : GuiCinemaControler
		{
			return !Util.IsExistSingleton<T>();
		}

		public static void CreateCinemaChoice()
		{
			if (Util.IsExistSingleton<GuiCinemaChoice>()) return;
			_CreateDummy<GuiCinemaChoice>(Constants.SortId.CinemaMessage);
		}

		public static void DestroyCinemaChoice()
		{
			Util.DestroySingleton<GuiCinemaChoice>();
		}

		public static void CreateCinemaTerraBattleMessage()
		{
			if (Util.IsExistSingleton<GuiCinemaTerraBattleMessage>()) return;
			_Create<GuiCinemaTerraBattleMessage>(GuiManager.ResidentResource.g_CinemaTitleLabel2.ToString(), Constants.SortId.CinemaMessage);
		}

		public static void DestoryCinemaTerraBattleMessage()
		{
			Util.DestroySingleton<GuiCinemaTerraBattleMessage>();
		}

		public static void CreateTalkLog()
		{
			if (Util.IsExistSingleton<GuiTalkLog>()) return;
			_CreateDummy<GuiTalkLog>(Constants.SortId.TalkLog);
		}

		public static void DestroyTalkLog()
		{
			Util.DestroySingleton<GuiTalkLog>();
		}

		public static void CreateTalkIcon(GameObject actor, string strElement)
		{
			GuiTalkIcon.CreateInstance(actor, strElement);
		}

		public static void DestroyTalkIcon(GameObject actor)
		{
			GuiTalkIcon.DestroyInstance(actor);
		}

		//----------------------------------------------------------------------
		//field events

		private static GuiHandle s_ClearRegionHandle;
		private static GuiHandle s_DailyMissionHandle;
		private static GuiHandle s_DailyMissionClearHandle;
		private static GuiHandle s_DisplayTextActionHandle;
		private static GuiHandle s_FieldRewardCardHandle;
		private static GuiHandle s_FieldRewardItemHandle;
		private static GuiHandle s_GlobalCounterBillboardHandle;
		private static GuiHandle s_HitBossHandle;
		private static GuiHandle s_MissBossHandle;
		private static GuiHandle s_UnlockRouteHandle;
		private static GuiHandle s_RouteLockHandle;
		private static GuiHandle s_RouteWindowHandle;
		private static GuiHandle s_SelectEntryHandle;
		private static GuiHandle s_RankingDecisionHandle;
		private static GuiHandle s_TelepoHandle;
		private static GuiHandle s_OuterPlayerInfoHandle;
		private static GuiHandle s_MovieFilterWindowHandle;
		private static GuiHandle s_AutoClipHandle;
		private static GuiHandle s_QuestReceptionHandle;

		public static void CreateClearRegion()
		{
			// Each call replaces the stored handle; an earlier screen is not destroyed here, and
			// only the newest one is polled.
			s_ClearRegionHandle = _CreateDummy<GuiClearRegion>(Constants.SortId.MessageBox);
		}

		public static bool IsClearRegionFinish()
		{
			GuiClearRegion product = _GetProduct<GuiClearRegion>(s_ClearRegionHandle);
			// The screen counts as finished when it is gone, or while still alive once it reports
			// IsEnd. The same pattern is used for the boss, entry and filter screens below.
			return _IsFinish(s_ClearRegionHandle) || (product != null && product.IsEnd());
		}

		public static void CreateDailyMission()
		{
			s_DailyMissionHandle = _CreateDummy<GuiDailyMission>(Constants.SortId.MessageBox, new GuiDailyMission.CreateInstanceArg(new GuiDailyMission.Param()));
		}

		public static bool IsDailyMissionFinish()
		{
			return _IsFinish(s_DailyMissionHandle);
		}

		public static void CreateDailyMissionClear(int keyCount)
		{
			GuiDailyMission.Param param = new GuiDailyMission.Param();
			// A negative count is clamped before the cast to uint. For example, -3 becomes 0
			// rather than wrapping to a huge value.
			param.keyCount = (uint)Mathf.Max(0, keyCount);
			s_DailyMissionClearHandle = _CreateDummy<GuiDailyMissionClear>(Constants.SortId.MessageBox, new GuiDailyMission.CreateInstanceArg(param));
		}

		public static bool IsDailyMissionClearFinish()
		{
			return _IsFinish(s_DailyMissionClearHandle);
		}

		public static void CreateDisplayTextAction()
		{
			s_DisplayTextActionHandle = _CreateDummy<GuiDisplayTextAction>(Constants.SortId.MessageBox);
		}

		public static bool IsDisplayTextActionFinish()
		{
			return _IsFinish(s_DisplayTextActionHandle);
		}

		public static void CreateFieldRewardCard()
		{
			s_FieldRewardCardHandle = _CreateDummy<GuiFieldRewardCard>(Constants.SortId.MessageBox);
		}

		public static bool IsFieldRewardCardFinish()
		{
			return _IsFinish(s_FieldRewardCardHandle);
		}

		public static void CreateFieldRewardItem()
		{
			s_FieldRewardItemHandle = _CreateDummy<GuiFieldRewardItem>(Constants.SortId.MessageBox);
		}

		public static bool IsFieldRewardItemFinish()
		{
			return _IsFinish(s_FieldRewardItemHandle);
		}

		public static void CreateGlobalCounterBillboard(string strId)
		{
			s_GlobalCounterBillboardHandle = _CreateDummy<GuiGlobalCounterBillboard>(Constants.SortId.MessageBox, new GuiGlobalCounterBillboard.CreateInstanceArg(new GuiGlobalCounterBillboard.Param(strId)));
		}

		public static bool IsGlobalCounterBillboardFinish()
		{
			return _IsFinish(s_GlobalCounterBillboardHandle);
		}

		/// <summary>
		/// The boss-arrival label; a negative time keeps it up until HideHitBossDisplay.
		/// </summary>
		public static void CreateHitBossDisplay(string strLabelId, float fWaitTime)
		{
			s_HitBossHandle = _CreateDummy<GuiHitBoss>(Constants.SortId.MessageBox, GuiHitBoss.CreateArg(strLabelId, fWaitTime));
		}

		public static bool IsHitBossDisplyFinish()
		{
			GuiHitBoss product = _GetProduct<GuiHitBoss>(s_HitBossHandle);
			return _IsFinish(s_HitBossHandle) || (product != null && product.IsEnd());
		}

		public static void HideHitBossDisplay()
		{
			GuiHitBoss product = _GetProduct<GuiHitBoss>(s_HitBossHandle);
			if (product != null) product.Hide();
		}

		public static void DestroyHitBossDisply()
		{
			// The product is destroyed only while it is alive. Clearing the handle afterwards
			// makes IsHitBossDisplyFinish report finished.
			if (s_HitBossHandle != null && _GetProduct<GuiHitBoss>(s_HitBossHandle) != null) DestroyProduct(s_HitBossHandle);
			s_HitBossHandle = null;
		}

		public static void CreateMissBossDisply()
		{
			s_MissBossHandle = _CreateDummy<GuiMissBoss>(Constants.SortId.MessageBox);
		}

		public static bool IsMissBossDisplyFinish()
		{
			GuiMissBoss product = _GetProduct<GuiMissBoss>(s_MissBossHandle);
			return _IsFinish(s_MissBossHandle) || (product != null && product.IsEnd());
		}

		public static void CreateUnlockRoute()
		{
			s_UnlockRouteHandle = _CreateDummy<GuiUnlockRoute>(Constants.SortId.MessageBox);
		}

		public static bool IsUnlockRouteFinish()
		{
			return _IsFinish(s_UnlockRouteHandle);
		}

		public static void CreateRouteLock(string strRouteLockId, string strRouteName, bool bIsCallToRegionMap)
		{
			s_RouteLockHandle = _CreateDummy<GuiRouteLock>(Constants.SortId.MessageBox, new GuiRouteLock.CreateInstanceArg(new GuiRouteLock.Param(strRouteLockId, strRouteName, bIsCallToRegionMap)));
		}

		public static bool IsRouteLockFinish()
		{
			return _IsFinish(s_RouteLockHandle);
		}

		public static void CreateRouteWindow(string strRouteName)
		{
			s_RouteWindowHandle = _CreateDummy<GuiRoute>(Constants.SortId.MessageBox, new GuiRoute.CreateInstanceArg(new GuiRoute.Param(strRouteName)));
		}

		public static bool IsRouteWindowFinish()
		{
			return _IsFinish(s_RouteWindowHandle);
		}

		/// <summary>
		/// The arena entry (level) choice.
		/// </summary>
		public static void CreateSelectEntry(bool bIsColosseum)
		{
			s_SelectEntryHandle = _CreateDummy<GuiColosseumEntry>(Constants.SortId.MessageBox);
		}

		public static bool IsSelectEntryFinish()
		{
			GuiColosseumEntry product = _GetProduct<GuiColosseumEntry>(s_SelectEntryHandle);
			return _IsFinish(s_SelectEntryHandle) || (product != null && product.IsEnd());
		}

		public static void CreateRankingDecision(GuiRankingDecision.Param.RankingType type)
		{
			s_RankingDecisionHandle = _CreateDummy<GuiRankingDecision>(Constants.SortId.MessageBox, new GuiRankingDecision.CreateInstanceArg(new GuiRankingDecision.Param(type)));
		}

		public static bool IsRankingDecisionFinish()
		{
			return _IsFinish(s_RankingDecisionHandle);
		}

		public static void CreateTelepo()
		{
			s_TelepoHandle = _CreateDummy<GuiTelepo>(Constants.SortId.MessageBox);
		}

		public static void DestroyTelepo()
		{
			// The product is destroyed only while it is alive, and the handle is cleared either
			// way.
			if (s_TelepoHandle != null && _GetProduct<GuiTelepo>(s_TelepoHandle) != null) DestroyProduct(s_TelepoHandle);
			s_TelepoHandle = null;
		}

		public static void CreateOuterPlayerInfo(int iOuterPlayerIndex)
		{
			GuiOuterPlayerInfo.Param param = new GuiOuterPlayerInfo.Param();
			param.outerPlayerIndex = iOuterPlayerIndex;
			s_OuterPlayerInfoHandle = _CreateDummy<GuiOuterPlayerInfo>(Constants.SortId.MessageBox, new GuiOuterPlayerInfo.CreateInstanceArg(param));
		}

		public static bool IsOuterPlayerInfoFinish()
		{
			return _IsFinish(s_OuterPlayerInfoHandle);
		}

		public static void CreateMovieFilterWindow(Ixrelin.Lobi.LobiWebViewTypeRegion region, Ixrelin.Lobi.LobiWebViewTypeArea area)
		{
			s_MovieFilterWindowHandle = _Create<GuiMovieFilterWindow>(GuiManager.ResidentResource.g_LayoutBattleMovieSortWindow.ToString(), Constants.SortId.MessageBox, new GuiMovieFilterWindow.CreateInstanceArg(new GuiMovieFilterWindow.Param(region, area)));
		}

		public static bool IsMovieFilterWindowFinish()
		{
			GuiMovieFilterWindow product = _GetProduct<GuiMovieFilterWindow>(s_MovieFilterWindowHandle);
			// This uses the window's IsFinish property rather than an IsEnd method.
			return _IsFinish(s_MovieFilterWindowHandle) || (product != null && product.IsFinish);
		}

		public static void CreateAutoClip(string strTextId, string strImageId)
		{
			// Unlike the billboard, the clip has no image name and passes false as its last Param
			// flag, and it sits at message-box sort order.
			s_AutoClipHandle = _CreateDummy<GuiAutoClip>(Constants.SortId.MessageBox, new GuiAutoClip.CreateInstanceArg(new GuiAutoClip.Param(strTextId, strImageId, string.Empty, false)));
		}

		public static bool IsAutoClipFinish()
		{
			return _IsFinish(s_AutoClipHandle);
		}

		public static void CreateItemsExchange()
		{
			// An existing exchange screen is restarted with BeginMenu rather than duplicated; no
			// handle is kept for it.
			GuiItemsExchange product = GuiManager.Instance.GetProduct<GuiItemsExchange>();
			if (product != null)
			{
				product.BeginMenu();
				return;
			}
			_Create<GuiItemsExchange>(GuiManager.ResidentResource.g_LayoutMenuTitle.ToString(), Constants.SortId.Default);
		}

		public static void CreateQuestReception(bool bIsStartHide)
		{
			// The static flag is set before the branch, so both a restarted and a newly created
			// reception read it.
			GuiQuestReception.IsStartHide = bIsStartHide;
			GuiQuestReception product = GuiManager.Instance.GetProduct<GuiQuestReception>();
			if (product != null)
			{
				product.BeginMenu();
				return;
			}
			s_QuestReceptionHandle = _Create<GuiQuestReception>(GuiManager.ResidentResource.g_LayoutMenuTitle.ToString(), Constants.SortId.Default);
		}

		public static bool IsFinishQuestReception()
		{
			GuiQuestReception product = GuiManager.Instance.GetProduct<GuiQuestReception>();
			// While no reception exists the handle decides: queued gives false, and cleared or
			// gone gives true.
			if (product == null) return _IsFinish(s_QuestReceptionHandle);
			return product.IsFinish;
		}

		public static void DestroyQuestReception()
		{
			Util.DestroySingleton<GuiQuestReception>();
			// Clearing the handle makes IsFinishQuestReception report finished after the destroy.
			s_QuestReceptionHandle = null;
		}

		//----------------------------------------------------------------------
		//login bonus

		public static GuiHandle CreateLoginBonusWindow(bool bIsSpecial)
		{
			GuiLoginBonus.Param param = new GuiLoginBonus.Param(true, bIsSpecial);
			GuiLoginBonus.CreateInstanceArg arg = new GuiLoginBonus.CreateInstanceArg(param);
			arg.m_AddComponentType = typeof(GuiLoginBonus);
			// The unique-id suffix lets several login bonus windows exist at once, unlike the
			// singleton screens.
			return GuiManager.Instance.CreateInstance(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutLoginBonusWindow2.ToString(), "__LoginBonusWindow" + GuiManager.Instance.GetUniqueId(), arg);
		}

		/// <summary>
		/// -1 until the window has closed; then the handle is cleared and its result returned.
		/// </summary>
		public static int GetLoginBonusWindowResult(ref GuiHandle handle)
		{
			GuiLoginBonus product = _GetProduct<GuiLoginBonus>(handle);
			if (ReferenceEquals(product, null)) return -1;
			// For example, while the window is open -1 comes back and the handle is kept. An
			// answer of 2 clears the caller's handle, so the next call returns -1.
			int result = product.GetResult();
			if (result != -1) handle = null;
			return result;
		}

		//----------------------------------------------------------------------
		//shop flows

		private static GuiHandle s_FairyStoneCheckHandle;
		private static GuiHandle s_BuyCheckHandle;

		/// <summary>
		/// Opens the magic stone shop when the player lacks iNeedStone stones; false when there
		/// are enough and no flow is needed.
		/// </summary>
		public static bool CreateFairyStoneCheckFlow(int iNeedStone)
		{
			// For example, needing 50 with 50 stones owned returns false; needing 51 opens the
			// shop and returns true.
			if (iNeedStone <= Db.Api.GetParameter(DbManager.ParameterType.MagicStone)) return false;
			GuiFairyStoneShop.CreateInstanceArg arg = new GuiFairyStoneShop.CreateInstanceArg(new GuiFairyStoneShop.Param(false, iNeedStone), Constants.SortId.BuyFairyStone);
			s_FairyStoneCheckHandle = _CreateDummy<GuiFairyStoneShop>(Constants.SortId.BuyFairyStone, arg);
			return true;
		}

		public static bool IsFinishFairyStoneCheckFlow()
		{
			return _IsFinish(s_FairyStoneCheckHandle);
		}

		/// <summary>
		/// Checks the purchase; a result that needs the shop window opens it.
		/// </summary>
		public static GuiPopUpItemShop.Result BuyCheckFlow(GuiPopUpItemShop.Param param)
		{
			GuiPopUpItemShop.Result result = GuiPopUpItemShop.CheckBuyFlow(param);
			// OK and Error return without a window; any other result opens the shop pop-up for the
			// caller to wait on.
			if (result != GuiPopUpItemShop.Result.OK && result != GuiPopUpItemShop.Result.Error)
			{
				s_BuyCheckHandle = _CreateDummy<GuiPopUpItemShop>(Constants.SortId.BuyFairyStone, new GuiPopUpItemShop.CreateInstanceArg(param, Constants.SortId.BuyFairyStone));
			}
			return result;
		}

		public static bool IsFinishBuyCheckFlow()
		{
			return _IsFinish(s_BuyCheckHandle);
		}

		//----------------------------------------------------------------------
		//social

		/// <summary>
		/// Following needs room under the follow limit.
		/// </summary>
		public static AddFollowerStatus UpdateAddFollower(string strUserId)
		{
			// For example, 99 follows against a limit of 100 gives Ok, and 100 of 100 gives Faild.
			return (Db.Api.GetFollowCount() < Db.Api.GetFollowMax()) ? AddFollowerStatus.Ok : AddFollowerStatus.Faild;
		}

		/// <summary>
		/// The mark shown after an official account's name; empty for other accounts.
		/// </summary>
		public static string GetOfficialAccountIcon()
		{
			return Db.Api.IsOfficialAccount() ? Util.CreateSpriteMacro(GuiManager.AtlasResource.ResidentIcon, "icon_official", 32, 32, 1f, 1f, 1f) : string.Empty;
		}

		//----------------------------------------------------------------------
		//system menu

		public static void SetSystemMenuUpdateFileList(Ixrelin.App.FileListInfo fileListInfo)
		{
			GuiManager.Instance.UpdateFileListInfo = fileListInfo;
		}

		private static WebViewObject s_SystemWebView;

		/// <summary>
		/// The information page over the download screen, iMargin pixels in from each edge.
		/// </summary>
		public static void CreateSystemWebView(int iMargin)
		{
			// Only one web view exists at a time; a repeat call keeps the current one and ignores
			// the new margin.
			if (s_SystemWebView != null) return;
			GameObject go = GuiManager.Instance.CreateGameObject("__SystemWebView");
			s_SystemWebView = go.AddComponent<WebViewObject>();
			// Init runs before margins, loading and visibility are set on the view.
			s_SystemWebView.Init();
			s_SystemWebView.SetMargins(iMargin, iMargin, iMargin, iMargin);
			s_SystemWebView.LoadURL(Ixrelin.App.Api.GetInfoUrl());
			s_SystemWebView.SetVisibility(true);
		}

		public static void ShowHideSystemWebView(bool bIsShow)
		{
			if (s_SystemWebView != null) s_SystemWebView.SetVisibility(bIsShow);
		}

		public static void DestroySystemWebView()
		{
			if (s_SystemWebView == null) return;
			// The whole GameObject is destroyed and the field cleared, so CreateSystemWebView can
			// build a new view later.
			GuiManager.Instance.DestroyGameObject(s_SystemWebView.gameObject);
			s_SystemWebView = null;
		}
	}
}
