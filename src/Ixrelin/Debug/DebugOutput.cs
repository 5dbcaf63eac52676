/*
 * A scene-wide debug output component that Awake publishes as the singleton Instance. Other debug
 * tools, such as EventTest, switch its Enable…Info flags on and off. Its fields hold the display
 * scale, a frame rate, an error log list and the log types.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Debug
{
	public class DebugOutput : MonoBehaviour
	{

		public enum DebugLogType
		{
			NORMAL,
			WARNING,
			ERROR,
			POSITIVE
		}
		
		public float Frequency = 0.5f; // updates per second
		public int FramePerSecond { get; protected set; }

		public float FontScale = 1;
		public int output_type = 0;
		public bool all_debug = false;
		
		public List<string> ErrorLogList = new List<string>();

		public bool EnableEventInfo;
		public bool EnableSoundInfo;
		public bool EnableAutoCameraInfo;
		public bool EnableTouchScreenInfo;

		#region Singleton
		private static DebugOutput _instance = null;

		public static DebugOutput Instance
		{
			get{ return _instance; }
		}
		#endregion
		
		private Texture2D inputBar_tex;


		private bool net_type = true;

		private int time_sign_index = 2; // フォーマットキーを動的に追加するのがめんど

		/// <summary>
		/// Instance is null until this runs, so any component that reads DebugOutput.Instance in
		/// its own Awake needs this object to wake first.
		/// </summary>
		void Awake()
		{
			// instanceの保持
			_instance = this;
		}

		// Use this for initialization
		void Start () {

		}
		#region output
		void DrawDebugOutput(ref int offset,string output,Color color)
		{
		}

		void DrawDebugOutput(ref int offset,string output)
		{
		}
		#endregion
		
		
		
		
		public void addDebugLog(string text,DebugLogType type)
		{
		}
		public void setDeubgLogLineSize(int size)
		{
		}
	}
}
