/*
 * Holds state for a debug boot menu: a list layout, a public list of byte arrays, and flags, step
 * counters and task ids for its ageing runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Battle;

namespace Ixrelin
{
	namespace Debug
	{
		public class BootMenu : MonoBehaviour
		{
			private ListGuiLayout _layout = new ListGuiLayout();
			public bool kill;
			/// <summary>
			/// Created empty at construction, so it is not null unless reassigned from outside.
			/// </summary>
			public List<byte[]> kill_list = new List<byte[]>();
			private int ageing_res = 0;
			private bool ageing1 = false;
			private bool ageing2 = false;
			private bool ageing3 = false;
			private int ageing_step1 = 0;
			private int ageing_step2 = 0;
			private uint ageing_task1 = 0;
			private uint ageing_task2 = 0;
			/// <summary>
			/// Starts null and is the only ageing field that holds a Unity object.
			/// </summary>
			private UnityEngine.Object ageing_instance2 = null;
			private float buttonHeight;

			void Start()
			{
			}

			public bool decision;
			public bool chara_test_graphics;
		}
	}
}
