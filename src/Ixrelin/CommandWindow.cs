/*
 * Debug command window that keeps typed input, an output log and a command history, each with its
 * own pointer. It also holds an optional output file and a map from names to GameObjects. Awake
 * publishes it as the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Ixrelin;
using Ionic.Zlib;

namespace Ixrelin
{
	namespace Debug
	{
		public class CommandWindow : MonoBehaviour
		{
			public static CommandWindow Instance = null;
			private string inputText = string.Empty;
			private List<string> outputText = new List<string>();
			private List<string> inputCommand = new List<string>();
			private int OUT_PUT_MAX = 36;
			private bool hideMenu = false;
			private bool hideLog = false;
			private int outputTextPointer = 0;
			private int outputTextPointerOffset = 0;
			private int inputCommandPointer = 0;
			/// <summary>
			/// Null until a file is assigned.
			/// </summary>
			private FileInfo outputFile = null;

			/// <summary>
			/// A Dictionary allows one GameObject per name, so Add with a repeated name throws.
			/// </summary>
			Dictionary<string, GameObject> objectactives = new Dictionary<string, GameObject>();

			void Awake()
			{
				Instance = this;
			}

			void Start()
			{
			}

			//コマンド実行
			public void ExecCommand(string command, string[] arg, uint task)
			{
			}
		}
	}
}
