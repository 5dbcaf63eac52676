/*
 * Debug cost-bar component reached through the read-only static Instance, which Awake sets. It
 * holds a background texture, five textures and a list of CostInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Debug;

namespace Ixrelin
{
	namespace Debug
	{
		public class CostBar : MonoBehaviour
		{
			private static CostBar _instance = null;
			private Texture2D bg_tex;
			private int type;
			private Texture2D[] tex = new Texture2D[5];
			List<CostInfo> castList = new List<CostInfo>();

			/// <summary>
			/// Null until some CostBar's Awake runs; a later Awake replaces it.
			/// </summary>
			public static CostBar Instance
			{
				get
				{
					return _instance;
				}
			}

			public void ClearTime()
			{
			}

			public void StartTime(string name)
			{
			}

			public void EndTime(string name)
			{
			}

			// Use this for initialization
			void Awake()
			{
				_instance = this;
			}

			void Start()
			{
			}
		}
	}
} //CostBar
