// Stand-in for the NGUI UI library (the project's modified copy): UICamera, the touch and event
// state of the UI. Reads no input and raycasts nothing: the touch state is plain data that stays
// empty (no current touch, no touches) unless something sets it.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>One touch (or the mouse): where it is, how far it moved, what it is on.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		/// <summary>The object under the touch.</summary>
		public GameObject current;
		/// <summary>The object the touch went down on.</summary>
		public GameObject pressed;
		/// <summary>Project addition: set by a handler to cancel the press (no click follows).</summary>
		public bool m_GuiCancelPress;
	}

	static Dictionary<int, MouseOrTouch> s_Touches = new Dictionary<int, MouseOrTouch>();

	/// <summary>The touch whose event is being handled, or null.</summary>
	public static MouseOrTouch currentTouch = null;
	public static int currentTouchID = -1;
	/// <summary>Objects that receive the events nothing else takes.</summary>
	public static GameObject fallThrough;

	/// <summary>Project addition: the message box buttons, whose clicks play no touch sound.</summary>
	public static List<GameObject> GuiMessageBoxButtonObjList = null;
	/// <summary>Project addition: during a tutorial, the only objects that take clicks (null: all).</summary>
	public static List<GameObject> GuiTutorialEnableClickObjList = null;
	/// <summary>Project addition: run when a tutorial object is clicked.</summary>
	public static EventDelegate GuiTutorialClickObjCallBack = null;

	/// <summary>Number of touches down.</summary>
	public static int touchCount
	{
		get
		{
			int count = 0;
			foreach (MouseOrTouch t in s_Touches.Values)
				if (t.pressed != null) ++count;
			return count;
		}
	}

	/// <summary>The touch with the given id, made when new.</summary>
	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch touch;
		if (!s_Touches.TryGetValue(id, out touch))
		{
			touch = new MouseOrTouch();
			s_Touches.Add(id, touch);
		}
		return touch;
	}

	/// <summary>
	/// Project addition, called by the game when the application pauses: all touches are let go,
	/// so none stays pressed across the pause.
	/// </summary>
	public static void _OnApplicationPause(bool pause)
	{
		if (!pause) return;
		s_Touches.Clear();
		currentTouch = null;
		currentTouchID = -1;
	}

	/// <summary>
	/// Project addition: shows or hides the tooltip of the object under the current touch by
	/// sending it OnShowTooltip.
	/// </summary>
	public void GuiShowTooltip(bool val)
	{
		GameObject go = null;
		if (currentTouch != null) go = (currentTouch.current != null) ? currentTouch.current : currentTouch.pressed;
		if (go != null) go.SendMessage("OnShowTooltip", val, SendMessageOptions.DontRequireReceiver);
	}
}
