/*
 * Debug manager implementing IManager, kept as one instance that a static initializer creates and
 * GetInstance returns. It holds a paused flag set through SetPaused and read through IsPaused. It
 * also checks the running editor's Unity version against a required string.
 */
using UnityEngine;
using Ixrelin;

namespace Ixrelin
{
	namespace Debug
	{
		public class DebugManager : IManager
		{
			public static string s_RequirementUnityVersion = "5.0.0b11";

			/// <summary>
			/// Created when the class is first used, so GetInstance never returns null.
			/// </summary>
			private static DebugManager s_instance = new DebugManager();
			private bool paused = false;
			private bool steped = false;

			public static bool IsConformedUnityVersion()
			{
				// Outside the editor this is always true; in the editor it is true only on an
				// exact string match with s_RequirementUnityVersion, so any other version, later
				// ones included, gives false.
				return UnityEngine.Application.isEditor ? (UnityEngine.Application.unityVersion == s_RequirementUnityVersion) : true;
			}

			public static DebugManager GetInstance()
			{
				return s_instance;
			}

			public string Name()
			{
				return "DebugManager";
			}

			public void SetPaused(bool paused)
			{
				// The parameter hides the field, so this. is needed to store it.
				this.paused = paused;
			}

			public bool IsPaused()
			{
				return paused;
			}

			public void Init()
			{
			}

			public void Final()
			{
			}

			public void Update()
			{
			}

			public void UpdateEnd()
			{
			}

			public void LateUpdate()
			{

			}

			public void LateUpdateEnd()
			{
			}

		}
	} //Debug
} //Ixrelin
