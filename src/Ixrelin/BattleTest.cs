/*
 * Debug battle-test component that tracks a menu step running from map and battle selection
 * through level, deck and profile choice, on to battle exit and two restart waits. Awake publishes
 * it through the static Instance. It also keeps mapset and battle-scene name lists with their list
 * layouts, enemy level values and a list of test abilities with a sort type and filter string.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Battle;

namespace Ixrelin
{
	namespace Debug
	{
		public class BattleTest : MonoBehaviour
		{
			/// <summary>
			/// SELECT_MAP is 0, so an unset _selectMenu or _nextSelectMenu starts at SELECT_MAP.
			/// </summary>
			private enum SelectMenuStep
			{
				SELECT_MAP = 0,
				SELECT_BATTLE,
				SELECT_LEVEL,
				SELECT_DECK,
				SELECT_PROFILE,
				WAIT_DECK,
				WAIT_PROFILE,
				BATTLE_EXIT,
				RESTART_WAIT,
				RESTART_WAIT2
			};

			/// <summary>
			/// Stays null until some BattleTest's Awake runs.
			/// </summary>
			public static BattleTest Instance = null;
			private SelectMenuStep _selectMenu;
			private SelectMenuStep _nextSelectMenu;
			private int _selectMapsetNumber;
			private string _selectMapsetName;
			private string _selectBattleScene;
			private ListGuiLayout _selectMapsetLayout = new ListGuiLayout();
			private ListGuiLayout _selectBattleLayout = new ListGuiLayout();
			private bool _isBattleLoadedPrev;
			private int _enemyLevel;
			private int _sliderEnemyLevel;
			private int _battleSceneNumber;
			private List<string> m_mapsetList = new List<string>();
			private List<string> m_battleSceneList = new List<string>();
			private Vector2 m_testAbilityScrollPos;
			private bool m_testAbilityOpen;
			private bool m_useTestAbility;
			private List<TestAbility> m_testAbilitys = new List<TestAbility>();
			private List<TestAbility> m_sortTestAbilitys = new List<TestAbility>();
			private int m_testAbilitySortType;
			private string m_testAbilityFilterStr = string.Empty;
			private uint m_taskId;

			/// <summary>
			/// Pairs an ability id with its text resource id.
			/// </summary>
			private struct TestAbility
			{
				public string id;
				public string textResId;
			}

			public bool IsExitBattle()
			{
				// Returns false only while the step is BATTLE_EXIT and true for every other step,
				// including both restart waits.
				return _selectMenu == SelectMenuStep.BATTLE_EXIT ? false : true;
			}

			public void Init()
			{
			}

			void Awake()
			{
				Instance = this;
			}

			public bool decision;
		}
	}
}
