// Stand-in for the Unity engine: the device side (Application, Screen, Input, SystemInfo, QualitySettings,
// Debug). The host sets the data folder; the device is an Android phone with a fixed 1280x720 screen and no
// touches unless the host sets some.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, AutoRotation = 5 }
	public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }
	public enum KeyCode { Escape = 27, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308 }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Application
	{
		static string s_Data = Path.GetFullPath("data");
		internal static bool s_QuitRequested;

		// Called by the host: every path lives under this folder.
		internal static void SetDataFolder(string folder) { s_Data = Path.GetFullPath(folder); }

		/// <summary>
		/// Always Android and never the editor in this stub, unlike Unity, which reports the player
		/// it actually runs in.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static string unityVersion { get { return "5.3.4f1"; } }
		public static string persistentDataPath { get { return s_Data; } }
		public static string dataPath { get { return s_Data; } }
		public static string streamingAssetsPath { get { return Path.Combine(s_Data, "StreamingAssets"); } }
		/// <summary>
		/// Only writes the address to the console, whereas Unity hands it to the device to open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
		/// <summary>
		/// Only sets a flag that PlayerLoop.QuitRequested reads, whereas Unity closes the player.
		/// </summary>
		public static void Quit() { s_QuitRequested = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280x720 and 320 dpi, unlike Unity, which reports the real display.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 320f; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Touch[] s_Touches = new Touch[0];
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		/// <summary>
		/// Mouse, key and axis input always reads as idle or zero here, unlike Unity, which reports
		/// real input.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return "Android OS 6.0.1 / API-23"; } }
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
