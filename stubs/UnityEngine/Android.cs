// Stand-in for the Unity engine: the bridge to Java on Android. There is no Java here: a call answers the
// default of its type (an object-typed answer is a blank Java object), except for the few platform classes
// the engine knows the answer to (the activity's files folder, java.io.File, android.os.StatFs), which answer
// from the data folder and the real file system.
using System;
using System.IO;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_Class;
		internal readonly object[] m_Args;

		public AndroidJavaObject(string className, params object[] args) { m_Class = className; m_Args = args ?? new object[0]; }

		string PathArg { get { return m_Args.Length > 0 ? m_Args[0] as string : null; } }

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable r) { r(); }
		}
		public T Call<T>(string methodName, params object[] args)
		{
			object answer = null;
			switch (m_Class + "." + methodName)
			{
				case "android.app.Activity.getFilesDir": answer = new AndroidJavaObject("java.io.File", Application.persistentDataPath); break;
				case "java.io.File.getAbsolutePath": answer = Path.GetFullPath(PathArg); break;
				case "java.io.File.setReadable": answer = File.Exists(PathArg) || Directory.Exists(PathArg); break;
				case "android.os.StatFs.getBlockSize": answer = 4096; break;
				case "android.os.StatFs.getAvailableBlocks": answer = (int)Math.Min(int.MaxValue, FreeBytes(PathArg) / 4096); break;
			}
			return Answer<T>(answer);
		}
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(null); }
		public T GetStatic<T>(string fieldName)
		{
			if (m_Class == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") { return Answer<T>(new AndroidJavaObject("android.app.Activity")); }
			return Answer<T>(null);
		}
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public void Dispose() { }

		static T Answer<T>(object answer)
		{
			if (answer is T t) { return t; }
			if (typeof(T) == typeof(AndroidJavaObject)) { return (T)(object)new AndroidJavaObject("java.lang.Object"); }
			return default(T);
		}
		static long FreeBytes(string path)
		{
			try { return new DriveInfo(Path.GetFullPath(path ?? ".")).AvailableFreeSpace; }
			catch (Exception) { return 0; }
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
