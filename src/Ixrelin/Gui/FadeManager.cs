using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Gui
{
	/// <summary>
	/// Named full-screen fades. Each fade moves its colour from one value to another over a time
	/// and can remove itself at the end. GuiManager.Update advances them; colour changes arrive as
	/// GuiCommand.Kind.FadeCommand through ChangeFadeAlphaCommand.
	/// </summary>
	public class FadeManager
	{
		/// <summary>
		/// Default covers the whole screen; 3D sorts below the menus, so it only hides the 3D view.
		/// ScriptApi.GuiInterface.FadeLayer names the same Default layer.
		/// </summary>
		public enum FadeLayer
		{
			FadeLayer_Default,
			FadeLayer_3D,
		}

		/// <summary>
		/// Target of a colour change: the colour's rgb with m_fAlpha, reached after m_fTime seconds.
		/// </summary>
		public class FadeInitArg
		{
			public Color m_Color;
			public float m_fAlpha;
			public float m_fTime;
			public bool m_bAutoRemove;

			public FadeInitArg(Color color, float fAlpha, float fTime, bool bAutoRemove)
			{
				m_Color = color;
				m_fAlpha = fAlpha;
				m_fTime = fTime;
				m_bAutoRemove = bAutoRemove;
			}
		}

		private class FadeInstance
		{
			public FadeLayer m_Layer;
			public int m_iSortOffset;
			public GameObject m_Obj;
			public UIWidget m_Widget;
			public Color m_FromColor;
			public Color m_ToColor;
			public Color m_Color;
			public float m_fTime;
			public float m_fTimer;
			public bool m_bAutoRemove;
			// Changes queued by Api.ChangeFadeColorAlpha and not yet run; the fade counts as
			// running until they are done.
			public int m_iPendingCount;

			public bool IsFadeing { get { return m_iPendingCount > 0 || m_fTimer < m_fTime; } }
		}

		private Dictionary<string, FadeInstance> m_FadeDictionary = new Dictionary<string, FadeInstance>();
		private List<string> m_RemoveList = new List<string>();

		/// <summary>
		/// Starts a fade from (r, g, b, fromAlpha) to (r, g, b, toAlpha). A time of 0 shows the end
		/// colour at once. A fade of the same name is restarted with the new values.
		/// </summary>
		public void AddFadeInstance(string name, FadeLayer layer, float r, float g, float b, float fromAlpha, float toAlpha, float time, bool bAutoRemove, int iSortOffset)
		{
			FadeInstance fade;
			if (!m_FadeDictionary.TryGetValue(name, out fade))
			{
				fade = new FadeInstance();
				m_FadeDictionary.Add(name, fade);
			}
			else if (fade.m_Layer != layer || fade.m_iSortOffset != iSortOffset)
			{
				// A layer change needs a new sprite on the other panel.
				GuiManager.Instance.DestroyGameObject(fade.m_Obj);
				fade.m_Obj = null;
				fade.m_Widget = null;
			}
			fade.m_Layer = layer;
			fade.m_iSortOffset = iSortOffset;
			fade.m_FromColor = new Color(r, g, b, fromAlpha);
			fade.m_ToColor = new Color(r, g, b, toAlpha);
			fade.m_fTime = time;
			fade.m_fTimer = 0f;
			fade.m_bAutoRemove = bAutoRemove;
			fade.m_Color = (time > 0f) ? fade.m_FromColor : fade.m_ToColor;
			_CreateWidget(fade);
		}

		public void RemoveFadeInstance(string name)
		{
			FadeInstance fade;
			if (!m_FadeDictionary.TryGetValue(name, out fade)) return;
			GuiManager.Instance.DestroyGameObject(fade.m_Obj);
			m_FadeDictionary.Remove(name);
		}

		public bool IsExistFade(string name)
		{
			return m_FadeDictionary.ContainsKey(name);
		}

		public bool IsFadeing(string name)
		{
			FadeInstance fade;
			return m_FadeDictionary.TryGetValue(name, out fade) && fade.IsFadeing;
		}

		/// <summary>
		/// The current colour, or clear when no fade has that name.
		/// </summary>
		public Color GetFadeColor(string name)
		{
			FadeInstance fade;
			return m_FadeDictionary.TryGetValue(name, out fade) ? fade.m_Color : Color.clear;
		}

		/// <summary>
		/// The highest current alpha of all fades; 0 with none.
		/// </summary>
		public float GetAllFadeAlpha()
		{
			float alpha = 0f;
			foreach (FadeInstance fade in m_FadeDictionary.Values)
			{
				alpha = Mathf.Max(alpha, fade.m_Color.a);
			}
			return alpha;
		}

		/// <summary>
		/// Marks a change as queued, so IsFadeing holds until ChangeFadeAlphaCommand runs it. A
		/// null name marks every fade.
		/// </summary>
		public void ReserveFadeAlphaCommand(string name)
		{
			foreach (KeyValuePair<string, FadeInstance> kv in m_FadeDictionary)
			{
				if (name == null || kv.Key == name) kv.Value.m_iPendingCount++;
			}
		}

		/// <summary>
		/// Moves the named fade, or every fade for a null name, from its current colour to the
		/// target.
		/// </summary>
		public void ChangeFadeAlphaCommand(string name, FadeInitArg arg)
		{
			foreach (KeyValuePair<string, FadeInstance> kv in m_FadeDictionary)
			{
				if (name != null && kv.Key != name) continue;
				FadeInstance fade = kv.Value;
				if (fade.m_iPendingCount > 0) fade.m_iPendingCount--;
				fade.m_FromColor = fade.m_Color;
				fade.m_ToColor = new Color(arg.m_Color.r, arg.m_Color.g, arg.m_Color.b, arg.m_fAlpha);
				fade.m_fTime = arg.m_fTime;
				fade.m_fTimer = 0f;
				fade.m_bAutoRemove = arg.m_bAutoRemove;
				if (arg.m_fTime <= 0f) fade.m_Color = fade.m_ToColor;
			}
		}

		public void Update()
		{
			float deltaTime = Api.GetDeltaTime();
			m_RemoveList.Clear();
			foreach (KeyValuePair<string, FadeInstance> kv in m_FadeDictionary)
			{
				FadeInstance fade = kv.Value;
				if (fade.m_fTimer < fade.m_fTime)
				{
					fade.m_fTimer = Mathf.Min(fade.m_fTimer + deltaTime, fade.m_fTime);
					float t = fade.m_fTimer / fade.m_fTime;
					fade.m_Color = new Color(
						Mathf.Lerp(fade.m_FromColor.r, fade.m_ToColor.r, t),
						Mathf.Lerp(fade.m_FromColor.g, fade.m_ToColor.g, t),
						Mathf.Lerp(fade.m_FromColor.b, fade.m_ToColor.b, t),
						Mathf.Lerp(fade.m_FromColor.a, fade.m_ToColor.a, t));
				}
				else
				{
					fade.m_Color = fade.m_ToColor;
				}
				// A fade added before the GUI root existed gets its sprite once the panels are up.
				if (fade.m_Obj == null) _CreateWidget(fade);
				if (fade.m_Widget != null) fade.m_Widget.color = fade.m_Color;
				if (fade.m_bAutoRemove && !fade.IsFadeing) m_RemoveList.Add(kv.Key);
			}
			for (int i = 0; i < m_RemoveList.Count; ++i)
			{
				RemoveFadeInstance(m_RemoveList[i]);
			}
		}

		/// <summary>
		/// A screen-sized sprite on the fade panel (or the 3D fade depth). Nothing is made while
		/// the GUI panels do not exist yet.
		/// </summary>
		private void _CreateWidget(FadeInstance fade)
		{
			if (fade.m_Obj != null || GuiManager.Instance.GuiPanel == null) return;
			Constants.SortId sortId = (fade.m_Layer == FadeLayer.FadeLayer_3D) ? Constants.SortId.FadeFilter3D : Constants.SortId.FadeFilter;
			GameObject res = Api.GetResource(GuiManager.ResourcePack.StaticResidentPack, GuiManager.ResidentResource.g_FadeSprite.ToString());
			if (res == null) res = Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_FadeSprite.ToString());
			GameObject go = (res != null) ? Api.Instantiate(res) : GuiManager.Instance.CreateGameObject(GuiManager.ResidentResource.g_FadeSprite.ToString());
			UIWidget widget = go.GetComponent<UIWidget>();
			if (widget == null) widget = go.AddComponent<UISprite>();
			GuiManager.Instance.RegisterPanel(go, sortId);
			Vector2 screenSize = Util.GetScreenSize();
			widget.width = Mathf.CeilToInt(screenSize.x) + 2;
			widget.height = Mathf.CeilToInt(screenSize.y) + 2;
			widget.depth = (int)sortId + fade.m_iSortOffset;
			widget.color = fade.m_Color;
			fade.m_Obj = go;
			fade.m_Widget = widget;
		}
	}
}
