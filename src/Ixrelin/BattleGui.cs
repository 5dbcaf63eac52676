/*
 * Debug battle GUI component that publishes itself through the static Instance when Awake runs,
 * then clears its sleep flag through Init.
 */
using UnityEngine;
using Ixrelin.Battle;

namespace Ixrelin
{
	namespace Debug
	{
		public class BattleGui : MonoBehaviour
		{
			private const float IntervalSecFirst = 0.25f;
			private const float IntervalSec = 0.0625f;

			private bool _sleep;

			/// <summary>
			/// Holds the most recently awakened BattleGui, so a second instance replaces the first.
			/// </summary>
			public static BattleGui Instance;

			public void Init()
			{
				_sleep = false;
			}

			void Awake()
			{
				Instance = this;
				// Awake calls Init, so _sleep starts false on every fresh instance.
				Init();
			}

			public bool decision;
			private bool m_onButton = false;
			private int m_manaCreateNum = 0;
			private float m_waitSec = 0;
			private bool m_manaCreateDisp;

			void Update()
			{

			}

			void OnGUI()
			{

			}

			private void CreateMana(ElementAttributeType attribute)
			{

			}
		}
	}
}
