/*
 * Passes the battle's GUI calls to the battle menu singleton, the raid battle menu and the result
 * screens, all through static members. Nearly every wrapper looks up the menu anew and does
 * nothing when it is absent, so the battle may call them before the menu is made or after it is
 * gone. Damage popups are built ahead and kept inactive in s_PopupList until ShowPopup shows the
 * whole batch and empties it, so callers add first and show afterwards. The raid battle menu is
 * made once from the raid battle pack and held in s_RaidBattleMenu. The status screens are tracked
 * by handles, and the result and skill invocation screens are restarted when GuiManager already
 * holds them.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Battle;

namespace Ixrelin.Gui
{
	/// <summary>
	/// The battle screens: the battle menu (GuiBattleMenu), the raid battle menu, damage and
	/// status popups, the pad battle counters, and the result screens.
	/// </summary>
	public partial class Api
	{
		/// <summary>
		/// Written by the battle while enemy gauges are to be hidden.
		/// </summary>
		public static bool InvisibleEnemyGauge;

		/// <summary>
		/// Why the player's input ended, as the raid battle shows it.
		/// </summary>
		public enum EndInputType
		{
			/// <summary>
			/// OnEndInput casts these values by their int to GuiRaidBattleTurnEndTitle.Type, so
			/// their order must stay in step with that type's members.
			/// </summary>
			ActionFinished,
			TimeOver,
			Pass,
		}

		/// <summary>
		/// Reads the singleton on every call instead of caching it, so a menu that is destroyed or
		/// made again is seen at once; that is why each wrapper checks it for null.
		/// </summary>
		private static GuiBattleMenu _BattleMenu()
		{
			return GuiBattleMenu.Instance;
		}

		//----------------------------------------------------------------------
		//battle menu

		public static void CreateBattleMenu()
		{
			GuiBattleMenu.CreateInstance();
		}

		public static bool IsBattleMenuCreated()
		{
			// Both checks are needed: the instance can exist before IsCreated reports true.
			return _BattleMenu() != null && _BattleMenu().IsCreated();
		}

		public static void ShowBattleMenu(Ixrelin.Db.Api.JOB_TYPE jobType, GuiBattleMenu.AbilityButtonInfo[] abilityButtonInfo, string jobAbilityName, ElementAttributeType[] recastElementTypes,
			int initHp, int initMaxHp, int initJobAbilityMana, int initMaxJobAbilityMana, bool isChangeJob)
		{
			// Returns silently without a menu; the data passed in is dropped and not kept for a
			// later show.
			if (_BattleMenu() == null) return;
			_BattleMenu().Show(jobType, abilityButtonInfo, jobAbilityName, recastElementTypes, initHp, initMaxHp, initJobAbilityMana, initMaxJobAbilityMana, isChangeJob);
		}

		public static void HideBattleMenu()
		{
			if (_BattleMenu() != null) _BattleMenu().Hide();
		}

		public static bool IsBattleMenuShown()
		{
			return _BattleMenu() != null && _BattleMenu().IsShown();
		}

		/// <summary>
		/// The battle menu has finished hiding (or is not there).
		/// </summary>
		public static bool IsBattleMenuFinish()
		{
			// Also true when there is no menu, so a caller polling this until the hide ends does
			// not wait forever after the menu is gone.
			return _BattleMenu() == null || _BattleMenu().IsHidden();
		}

		public static void SetBattleCardAbilityActive(int index, bool bIsEnable)
		{
			if (_BattleMenu() != null) _BattleMenu().SetCardAbilityActive(index, bIsEnable);
		}

		public static void SetBattleManaElements(ElementAttributeType[] elements)
		{
			if (_BattleMenu() != null) _BattleMenu().SetManaElements(elements);
		}

		/// <summary>
		/// The element count of a card ability: the mana held of its cost element.
		/// </summary>
		public static void SetBattleCardAbilityElementCount(int index, int costElement, int currentCount, int needCount)
		{
			if (_BattleMenu() != null) _BattleMenu().SetCardAbilityElementCount(index, currentCount);
		}

		public static void SetBattleCardAbilityTurnCount(int index, int turnCount)
		{
			if (_BattleMenu() != null) _BattleMenu().SetCardAbilityTurnCount(index, turnCount);
		}

		public static void ShowBattleCardAwakeAbility(int index, bool bIsShow)
		{
			if (_BattleMenu() != null) _BattleMenu().ShowCardAwakeAbility(index, bIsShow);
		}

		public static void SetBattlePlayerActionName(string name)
		{
			if (_BattleMenu() != null) _BattleMenu().SetPlayerActionName(name);
		}

		/// <summary>
		/// The enemy's action name, marked with the first two elements of its attack.
		/// </summary>
		public static void ShowBattleEnemyActionName(string name, ElementAttributeBitType elements)
		{
			if (_BattleMenu() == null) return;
			GuiBattleEnemyState.Type mainType = GuiBattleEnemyState.Type.None;
			GuiBattleEnemyState.Type subType = GuiBattleEnemyState.Type.None;
			// Bit i of elements becomes the Type whose value is i + 1, checked up to but not
			// including Recovery. With bits 1 and 3 set, i = 1 gives the Type of value 2 as main
			// and i = 3 gives the Type of value 4 as sub; any further set bits are ignored.
			for (int i = 0; i < (int)GuiBattleEnemyState.Type.Recovery; ++i)
			{
				if (((int)elements & (1 << i)) == 0) continue;
				GuiBattleEnemyState.Type type = (GuiBattleEnemyState.Type)(i + 1);
				if (mainType == GuiBattleEnemyState.Type.None) mainType = type;
				else if (subType == GuiBattleEnemyState.Type.None) subType = type;
			}
			_BattleMenu().ShowEnemyActionName(name, mainType, subType);
		}

		public static void ShowBattleFairyActionName(string name)
		{
			// The fairy shares the enemy's action name display, marked Fairy and with no second
			// mark.
			if (_BattleMenu() != null) _BattleMenu().ShowEnemyActionName(name, GuiBattleEnemyState.Type.Fairy);
		}

		public static void HideBattleEnemyActionName()
		{
			if (_BattleMenu() != null) _BattleMenu().HideEnemyActionName();
		}

		public static void SetBattleElementalGaugeValue(int[] value, bool immediate)
		{
			if (_BattleMenu() != null) _BattleMenu().SetElementalGaugeValue(value, immediate);
		}

		public static void SetBattleJobAbilityGaugeValue(int current, int max)
		{
			// The gauge takes a fraction: current 30 of max 120 gives 0.25. A max of zero or less
			// gives 0 instead of dividing by zero.
			if (_BattleMenu() != null) _BattleMenu().SetJobAbilityGaugeValue((0 < max) ? (float)current / max : 0f);
		}

		public static void SetBattleEnableRecastButton(bool bIsEnable)
		{
			if (_BattleMenu() != null) _BattleMenu().SetEnableRecastButton(bIsEnable);
		}

		public static void SetBattleTargetButtonEnable(bool bIsEnable)
		{
			if (_BattleMenu() != null) _BattleMenu().SetTargetButtonEnable(bIsEnable);
		}

		public static void SetBattlePlayerAttackCount(int count, GuiBattlePlayerTurnEffect effect = GuiBattlePlayerTurnEffect.None)
		{
			// PlayerTurnObject is checked before GetComponent, since calling it on a null object
			// would throw.
			if (_BattleMenu() == null || _BattleMenu().PlayerTurnObject == null) return;
			GuiBattlePlayerTurn turn = _BattleMenu().PlayerTurnObject.GetComponent<GuiBattlePlayerTurn>();
			if (turn != null) turn.SetAttackCount(count, effect);
		}

		public static void SetBattlePlayerStates(BattleActor actor, GuiBattleStateData[] states, bool immediate)
		{
			// The same states go to both menus when both exist; the raid menu takes no immediate
			// flag.
			if (_BattleMenu() != null) _BattleMenu().SetPlayerStates(actor, states, immediate);
			if (s_RaidBattleMenu != null) s_RaidBattleMenu.SetPlayerStates(actor, states);
		}

		public static void SetBattleEnemyStates(BattleActor actor, GuiBattleStateData[] states, bool immediate)
		{
			if (_BattleMenu() != null) _BattleMenu().SetBattleEnemyStates(actor, states, immediate);
		}

		public static void CreateBattleEnemyHpBar(BattleActor actor)
		{
			if (_BattleMenu() != null) _BattleMenu().CreateBattleEnemyGauge(actor);
		}

		public static void DestroyBattleEnemyHpBar(BattleActor actor)
		{
			if (_BattleMenu() != null) _BattleMenu().DestroyBattleEnemyGauge(actor);
		}

		public static void ShowBattleBreakDisplay(BattleActor actor)
		{
			if (_BattleMenu() != null) _BattleMenu().ShowBreakDisplay(actor);
		}

		public static void ShowBattleElementDrive(ElementAttributeType type)
		{
			if (_BattleMenu() != null) _BattleMenu().ShowElementDrive(type);
		}

		public static void ShowBattleJobChange(string jobName, ElementAttributeType type)
		{
			if (_BattleMenu() != null) _BattleMenu().ShowJobChange(jobName, type);
		}

		public static void ShowBreakBonusEffect()
		{
			if (_BattleMenu() != null) _BattleMenu().ShowBreakBonusEffect();
		}

		public static void AddBattleTouchAreaEvent(GuiBattleMenu.TouchAreaEventHandler handler)
		{
			// Without a menu the handler is not subscribed at all, and a menu made later will not
			// have it; RemoveBattleTouchAreaEvent is likewise a no-op then.
			if (_BattleMenu() != null) _BattleMenu().onTouchArea += handler;
		}

		public static void RemoveBattleTouchAreaEvent(GuiBattleMenu.TouchAreaEventHandler handler)
		{
			if (_BattleMenu() != null) _BattleMenu().onTouchArea -= handler;
		}

		/// <summary>
		/// The video recording mark of the battle menu.
		/// </summary>
		public static void ShowBattleRecordIcon()
		{
			_SetRecordIconActive(true);
		}

		public static void HideBattleRecordIcon()
		{
			_SetRecordIconActive(false);
		}

		private static void _SetRecordIconActive(bool bIsActive)
		{
			if (_BattleMenu() == null) return;
			// The video button is found among the menu's children, inactive ones included, so it
			// can be shown again after being hidden.
			GuiBattleMenuVideoButton button = _GetBattleMenuPart<GuiBattleMenuVideoButton>();
			if (button != null) Util.SetActive(button.gameObject, bIsActive);
		}

		//----------------------------------------------------------------------
		//element influence

		public static void ShowElementInfluenceRate(int index, ElementAttributeType element, float rate)
		{
			if (_BattleMenu() == null || _BattleMenu().ElementInfluence == null) return;
			// The rate becomes a whole percent before lookup, so 1.25 shows as 125 and picks the
			// colour for 125.
			int percent = Mathf.RoundToInt(rate * 100f);
			_BattleMenu().ElementInfluence.SetInfluenceRate(index, element, percent, _BattleMenu().GetElementInfluenceColor(percent));
		}

		public static void ShowElementInfluenceTurn(int index, sbyte turn)
		{
			if (_BattleMenu() == null || _BattleMenu().ElementInfluence == null) return;
			_BattleMenu().ElementInfluence.SetInfluenceTurn(index, turn);
		}

		//----------------------------------------------------------------------
		//popups

		// Damage popups added since the last ShowPopup.
		private static List<GuiBattleDamagePopup> s_PopupList = new List<GuiBattleDamagePopup>();

		public static void AddStatusPopup(Constants.PopupStatusKind kind, Constants.PopupStatusEffect effect, string value, Transform bindTarget, Vector2 bindOffset = default(Vector2), bool updatePosition = false, float fDelay = 0f)
		{
			if (_BattleMenu() == null || _BattleMenu().PopupEmitter == null) return;
			_BattleMenu().AddStatusPopup(kind, effect, value, bindTarget, bindOffset, updatePosition);
		}

		public static void AddChainBonusPopup(int chain)
		{
			if (_BattleMenu() == null || _BattleMenu().PopupEmitter == null) return;
			// The chain bonus is not bound to any target: null transform and zero offset.
			_BattleMenu().AddChainBonusPopup(chain, null, Vector2.zero, false);
		}

		/// <summary>
		/// A damage number over the bind target, shown at the next ShowPopup. A rate other than
		/// 1 also shows the element influence.
		/// </summary>
		public static void AddDamagePopup(Transform bindTarget, Constants.PopUpValueKind kind, int value, Vector2 screenOffset = default(Vector2), int option = 0, int chainRank = 0, float rate = 1f)
		{
			// The bound form passes a zero world offset; the popup follows bindTarget.
			_AddDamagePopup(bindTarget, Vector3.zero, screenOffset, kind, value, rate);
		}

		public static void AddDamagePopup(Constants.PopUpValueKind kind, int value, Vector3 worldPos, Vector2 screenOffset, Constants.PopUpValueOption option, int chainRank, float rate)
		{
			// This form has no target, so worldPos is passed as the offset with a null bind
			// target.
			_AddDamagePopup(null, worldPos, screenOffset, kind, value, rate);
		}

		public static void ShowDamagePopup(Transform bindTarget, Constants.PopUpValueKind kind, int value, Vector2 screenOffset = default(Vector2), int option = 0, int chainRank = 0, float rate = 1f)
		{
			AddDamagePopup(bindTarget, kind, value, screenOffset, option, chainRank, rate);
			ShowPopup();
		}

		public static void ShowDamagePopup(Transform bindTarget, Constants.PopUpValueKind kind, int value, Vector2 screenOffset, Constants.PopUpValueOption option, int chainRank, float rate)
		{
			// Casting the option to int makes this call the other overload instead of itself;
			// without the cast it would recurse.
			ShowDamagePopup(bindTarget, kind, value, screenOffset, (int)option, chainRank, rate);
		}

		/// <summary>
		/// Shows every popup added since the last call.
		/// </summary>
		public static void ShowPopup()
		{
			// Null entries are skipped, which covers popup objects destroyed since they were
			// added, as Unity compares those equal to null.
			for (int i = 0; i < s_PopupList.Count; ++i)
			{
				if (s_PopupList[i] != null) s_PopupList[i].Show();
			}
			// Clearing after the loop makes each popup shown by one call only; a second ShowPopup
			// with nothing added does nothing.
			s_PopupList.Clear();
		}

		private static void _AddDamagePopup(Transform bindTarget, Vector3 worldOffset, Vector2 screenOffset, Constants.PopUpValueKind kind, int value, float rate)
		{
			if (_BattleMenu() == null) return;
			// The prefab comes from the resident pack; a missing resource ends the call with
			// nothing queued.
			GameObject res = GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_DamagePop.ToString());
			if (res == null) return;
			GameObject go = Instantiate(res);
			// Parented under the battle menu with its world pose kept, the default of
			// Util.SetParent.
			Util.SetParent(go, _BattleMenu().gameObject);
			GuiBattleDamagePopup popup = Util.ExAttachComponent<GuiBattleDamagePopup>(go);
			popup.Init(bindTarget, worldOffset, screenOffset, kind, value, 0f);
			int percent = Mathf.RoundToInt(rate * 100f);
			// Only a rate that rounds away from 100 percent shows the influence: 1.5 gives 150 and
			// shows it, while 0.996 rounds to 100 and does not.
			if (percent != 100)
			{
				popup.SetInfluenceRate(percent, _BattleMenu().GetElementInfluenceColor(percent), _BattleMenu().GetElementInfluenceSound(percent));
			}
			// Deactivated before queueing so nothing appears until ShowPopup calls Show.
			go.SetActive(false);
			s_PopupList.Add(popup);
		}

		//----------------------------------------------------------------------
		//pad battle

		private static T _GetBattleMenuPart<T>() where T : Component
		{
			if (_BattleMenu() == null) return null;
			// Searches the whole menu, inactive children included, and takes the first match in
			// hierarchy order; a new array is built on each call.
			T[] parts = _BattleMenu().GetComponentsInChildren<T>(true);
			return (parts.Length > 0) ? parts[0] : null;
		}

		public static void ShowPadTurnCount(byte turn)
		{
			GuiPadBattleTurnCount count = _GetBattleMenuPart<GuiPadBattleTurnCount>();
			if (count == null) return;
			// The count is set before Show so the shown value is the new turn.
			count.TurnCount = turn;
			count.Show();
		}

		public static void HidePadTurnCount()
		{
			GuiPadBattleTurnCount count = _GetBattleMenuPart<GuiPadBattleTurnCount>();
			if (count != null) count.Hide();
		}

		/// <summary>
		/// The combo count and its damage rate; bIsShowLabel also shows the combo label.
		/// </summary>
		public static void ShowPadCombo(byte combo, float rate, bool bIsShowLabel)
		{
			GuiPadBattleComboCount count = _GetBattleMenuPart<GuiPadBattleComboCount>();
			if (count != null)
			{
				count.ComboCount = combo;
				count.ComboRate = rate;
				count.Show();
			}
			// The combo label is shown only on request, but HidePadCombo hides it together with
			// the count every time.
			if (bIsShowLabel && _BattleMenu() != null && _BattleMenu().PadComboLabel != null) _BattleMenu().PadComboLabel.Show();
		}

		public static void HidePadCombo()
		{
			GuiPadBattleComboCount count = _GetBattleMenuPart<GuiPadBattleComboCount>();
			if (count != null) count.Hide();
			if (_BattleMenu() != null && _BattleMenu().PadComboLabel != null) _BattleMenu().PadComboLabel.Hide();
		}

		public static void ShowPadAttackPower(int attackPower)
		{
			if (_BattleMenu() != null && _BattleMenu().PadAttackPower != null) _BattleMenu().PadAttackPower.Show(attackPower);
		}

		public static void HidePadAttackPower()
		{
			if (_BattleMenu() != null && _BattleMenu().PadAttackPower != null) _BattleMenu().PadAttackPower.Hide();
		}

		public static bool IsPadAttackPowerShown()
		{
			return _BattleMenu() != null && _BattleMenu().PadAttackPower != null && _BattleMenu().PadAttackPower.IsShown;
		}

		//----------------------------------------------------------------------
		//raid battle

		private static GuiRaidBattleMenu s_RaidBattleMenu;

		/// <summary>
		/// A prefab of the raid battle pack.
		/// </summary>
		public static GameObject LoadRaidBattleAsset(string name)
		{
			return GetResource(GuiManager.ResourcePack.RaidBattlePack, name);
		}

		public static void CreateRaidBattleMenu()
		{
			// Made at most once; later calls keep the existing menu.
			if (s_RaidBattleMenu != null) return;
			GameObject res = LoadRaidBattleAsset("g_LayoutRaidBattleMenu");
			if (res == null) return;
			GameObject go = Instantiate(res);
			go.name = "__RaidBattleMenu";
			// Registered with GuiManager under the default sort id, as one of its panels.
			GuiManager.Instance.RegisterPanel(go, Constants.SortId.Default);
			s_RaidBattleMenu = go.GetComponent<GuiRaidBattleMenu>();
		}

		public static bool IsRaidBattleMenuCreated()
		{
			return s_RaidBattleMenu != null;
		}

		public static GuiRaidBattleMenu GetRaidBattleMenu()
		{
			return s_RaidBattleMenu;
		}

		public static void OnStartInput()
		{
			if (s_RaidBattleMenu != null) s_RaidBattleMenu.OnStartInput();
		}

		public static void OnEndInput(EndInputType type)
		{
			// Forwarded by int value, relying on the matching member order noted on EndInputType.
			if (s_RaidBattleMenu != null) s_RaidBattleMenu.OnEndInput((GuiRaidBattleTurnEndTitle.Type)(int)type);
		}

		public static void OnFinishCommand()
		{
			if (s_RaidBattleMenu != null) s_RaidBattleMenu.OnFinishCommand();
		}

		public static void OnStartPlayerTurn(BattleActor actor)
		{
			if (s_RaidBattleMenu != null) s_RaidBattleMenu.OnStartPlayerTurn(actor);
		}

		public static void OnStartEnemyTurn()
		{
			if (s_RaidBattleMenu != null) s_RaidBattleMenu.OnStartEnemyTurn();
		}

		private static GuiRaidBattlePlayerTime _PlayerTime()
		{
			// The timer lives on an instance behind a reference, so the menu, the reference and
			// its instance are each checked before GetComponent.
			if (s_RaidBattleMenu == null || s_RaidBattleMenu.playerTimeReference == null || s_RaidBattleMenu.playerTimeReference.Instance == null) return null;
			return s_RaidBattleMenu.playerTimeReference.Instance.GetComponent<GuiRaidBattlePlayerTime>();
		}

		public static void ShowPlayerTurnTimer()
		{
			GuiRaidBattlePlayerTime time = _PlayerTime();
			// Turn and dead timers use the same component and differ only by count type; both take
			// the current player actor from BattleManager.
			if (time != null) time.Show(GuiRaidBattlePlayerTime.CountType.Turn, BattleManager.Instance.GetPlayerActor());
		}

		public static void ShowPlayerDeadTimer()
		{
			GuiRaidBattlePlayerTime time = _PlayerTime();
			if (time != null) time.Show(GuiRaidBattlePlayerTime.CountType.Dead, BattleManager.Instance.GetPlayerActor());
		}

		public static void HidePlayerDeadTimer()
		{
			GuiRaidBattlePlayerTime time = _PlayerTime();
			if (time != null) time.Hide();
		}

		public static void ShowDecideButton()
		{
			// Same chain of checks as the timer: menu, reference, then its instance.
			if (s_RaidBattleMenu == null || s_RaidBattleMenu.decideButtonReference == null || s_RaidBattleMenu.decideButtonReference.Instance == null) return;
			GuiRaidBattleDecideButton button = s_RaidBattleMenu.decideButtonReference.Instance.GetComponent<GuiRaidBattleDecideButton>();
			if (button != null) button.Show();
		}

		//----------------------------------------------------------------------
		//battle status and results

		private static GuiHandle s_BattleStatusHandle;
		private static GuiHandle s_BattleRewardStatusHandle;

		public static void CreateBattleStatus()
		{
			// A new status screen is made only when _IsFinish reports the held handle finished, so
			// a second call while one is up does nothing.
			if (!_IsFinish(s_BattleStatusHandle)) return;
			s_BattleStatusHandle = _Create<GuiBattleStatus>(GuiManager.ResidentResource.g_LayoutFieldScoreMenu.ToString(), Constants.SortId.StepResult);
		}

		public static void DestroyBattleStatus()
		{
			Util.DestroySingleton<GuiBattleStatus>();
			// The handle is cleared together with destroying the singleton, so the next
			// CreateBattleStatus starts from no handle.
			s_BattleStatusHandle = null;
		}

		public static void CreateBattleRewardStatus()
		{
			// Same guard as CreateBattleStatus, with its own handle.
			if (!_IsFinish(s_BattleRewardStatusHandle)) return;
			s_BattleRewardStatusHandle = _Create<GuiBattleRewardStatus>(GuiManager.ResidentResource.g_LayoutBattleResultItem.ToString(), Constants.SortId.StepResult);
		}

		public static void DestroyBattleRewardStatus()
		{
			Util.DestroySingleton<GuiBattleRewardStatus>();
			// Cleared alongside the destroyed singleton, as for the battle status.
			s_BattleRewardStatusHandle = null;
		}

		public static void CreateBattleResult()
		{
			_CreateDummy<GuiBattleResult>(Constants.SortId.BattleResult);
		}

		/// <summary>
		/// Restarts the result flow; the screen is made the first time.
		/// </summary>
		public static void StartStepResult()
		{
			// An existing result screen is restarted instead of made again; only when GuiManager
			// holds none is a new one made.
			GuiStepResult product = GuiManager.Instance.GetProduct<GuiStepResult>();
			if (product != null)
			{
				product.StartStepResult();
				return;
			}
			_CreateDummy<GuiStepResult>(Constants.SortId.StepResult);
		}

		public static void StartSkillInvocation()
		{
			// Same reuse as StartStepResult, with the sort id the skill invocation class gives
			// itself.
			GuiSkillInvocation product = GuiManager.Instance.GetProduct<GuiSkillInvocation>();
			if (product != null)
			{
				product.StartSkillInvocation();
				return;
			}
			_CreateDummy<GuiSkillInvocation>(GuiSkillInvocation.MySortId);
		}

		/// <summary>
		/// The skill invocation has run to its end; false while it is still being made.
		/// </summary>
		public static bool IsEndSkillInvocation()
		{
			GuiSkillInvocation product = GuiManager.Instance.GetProduct<GuiSkillInvocation>();
			// False both when no skill invocation exists yet and while its status is not End.
			return product != null && product.GetStatus() == GuiSkillInvocation.Status.End;
		}
	}
}
