/*
 * Draws a text field of up to 64 characters and an OK button across the lower half of the screen;
 * pressing OK sets IsFinish, which nothing in this class clears.
 */
using UnityEngine;

namespace Ixrelin.Debug
{
	public class InputDebug : MonoBehaviour {
		
		public string inputText = string.Empty;
		public bool IsFinish;
		
		void Start () {
		}

		void Update () {
		}
		
		void OnGUI()
		{
			GUILayout.BeginArea(new Rect(0, Screen.height/2f, Screen.width, 200));
			
			inputText = GUILayout.TextField(inputText, 64);
			
			if(GUILayout.Button("OK"))
			{
				IsFinish = true;
			}
			
			GUILayout.EndArea();
		}
	}
}
