/*
 * Measures the frame rate: a coroutine started on enable samples frame count and real time about
 * once per second, and OnGUI draws the latest result in the top-left corner.
 */
using UnityEngine;
using System.Collections;

namespace Ixrelin.Renderer
{
	public class RenderDebugFrameRate : MonoBehaviour
	{
		private int frameRate;
		private int microSecond;

		public RenderDebugFrameRate()
		{
			frameRate = 0;
			microSecond = 0;
			// Counting starts when the component is enabled; both values read 0 until the first window ends.
		}

		void OnEnable()
		{
			StartCoroutine(FrameRateCounter());
		}

		void OnDisable()
		{
			StopAllCoroutines();
		}

		private IEnumerator FrameRateCounter()
		{
			while (true)
			{
				int lastFrameCount = Time.frameCount;
				float lastRealTime = Time.realtimeSinceStartup;
				yield return new WaitForSeconds(1.0f);
				int frameCount = Time.frameCount - lastFrameCount;
				float realTime = Time.realtimeSinceStartup - lastRealTime;

				// For example, 60 frames in 1.0 real seconds gives frameRate 60 and microSecond
				// round(1000 × 1.0 / 60) = 17, the mean frame time in milliseconds.
				frameRate = Mathf.RoundToInt(frameCount/realTime);
				microSecond = Mathf.RoundToInt(1000.0f*realTime/frameCount);
			}
		}

		void OnGUI()
		{
		    GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
				labelStyle.fontSize = 16;
				labelStyle.clipping = TextClipping.Clip;
				labelStyle.wordWrap = false;

			GUILayout.BeginArea( new Rect( 0 , 0 , Screen.width , Screen.height ));
				GUILayout.BeginHorizontal();
					GUILayout.Label( Get() , labelStyle , GUILayout.Width(Screen.width));
				GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}

		public string Get()
		{
			return frameRate.ToString() + ":" + microSecond.ToString();
		}
	}
}
