/*
 * Debug character-test component whose Step enum covers lists for characters, mapsets, motions,
 * talk and field weapons, plus motion playback, three talk phases and shadow-blank effects. Awake
 * publishes it as the static Instance.
 */
using UnityEngine;
using Ixrelin.Battle;

namespace Ixrelin
{
	namespace Debug
	{
		public class CharaTest : MonoBehaviour
		{
			private enum Step
			{
				CharaList,
				MapsetList,
				MotionList,
				TalkList,
				FieldWeaponList,
				PlayMotion,
				PlayTalk_Wait,
				PlayTalk,
				PlayTalk_After,
				ShadowBlankEffect,
				ShadowBlankElementList,
				NoneList,
			}

			public static CharaTest Instance = null;


			public bool decision;
			/// <summary>
			/// Defaults to CharaList, the first Step member, until assigned.
			/// </summary>
			private Step _step;
			private string[] _motionNameArray;

			private ListGuiLayout _selectCharaSpecLayout = new ListGuiLayout();
			private ListGuiLayout _selectMapsetLayout = new ListGuiLayout();
			private ListGuiLayout _selectMotionLayout = new ListGuiLayout();
			private ListGuiLayout _selectTalkLayout = new ListGuiLayout();

			private ListGuiLayout _selectFieldWeapon = new ListGuiLayout();

			void Awake()
			{
				Instance = this;
			}
		}
	}
}
