using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Common;

namespace Ixrelin.Gui
{
	/// <summary>
	/// Loading requests by layer and name. While any request is held the GuiNowLoading screen is
	/// shown; when the last one goes it hides (and destroys itself).
	/// A request marked by SetReserveDelayRemove ignores RemoveLoadingIcon and is only taken away
	/// by RemoveDelayLoadingIcon, which removes it on the next Update once the screen has shown.
	/// </summary>
	public class NowLoadingManager
	{
		public enum Layer
		{
			Resource,
			TopLevel,
			Scene,
			CharaViewer,
			ChangeDeckBattleStart,
		}

		private class Request
		{
			public Layer m_Layer;
			public string m_strName;
			public bool m_bReserveDelayRemove;
			public bool m_bDelayRemove;
		}

		private const string INSTANCE_NAME = "__NowLoading";

		private List<Request> m_RequestList = new List<Request>();
		private Api.GuiHandle m_Handle;

		private Request _Find(Layer layer, string name)
		{
			for (int i = 0; i < m_RequestList.Count; ++i)
			{
				if (m_RequestList[i].m_Layer == layer && m_RequestList[i].m_strName == name) return m_RequestList[i];
			}
			return null;
		}

		public void AddLoadingIcon(Layer layer, string name)
		{
			Request request = _Find(layer, name);
			if (request != null)
			{
				// Asked again while a delayed removal was pending: it stays.
				request.m_bDelayRemove = false;
				return;
			}
			request = new Request();
			request.m_Layer = layer;
			request.m_strName = name;
			m_RequestList.Add(request);
		}

		public void RemoveLoadingIcon(Layer layer, string name)
		{
			Request request = _Find(layer, name);
			if (request == null || request.m_bReserveDelayRemove) return;
			m_RequestList.Remove(request);
		}

		public void RemoveDelayLoadingIcon(Layer layer, string name)
		{
			Request request = _Find(layer, name);
			if (request == null) return;
			request.m_bDelayRemove = true;
		}

		public void SetReserveDelayRemove(Layer layer, string name)
		{
			Request request = _Find(layer, name);
			if (request == null) return;
			request.m_bReserveDelayRemove = true;
		}

		/// <summary>
		/// Drops every request, reserved ones included.
		/// </summary>
		public void EndLoadingIcon()
		{
			m_RequestList.Clear();
		}

		public bool IsExistLoadingIconInstance(Layer layer, string name)
		{
			return _Find(layer, name) != null;
		}

		public bool IsNowLoading()
		{
			return m_RequestList.Count > 0;
		}

		public void Update(PreciseTime deltaTime)
		{
			GuiProduct product = GuiManager.Instance.GetProduct(m_Handle);
			// Delayed removals wait until the screen has finished showing, so it never flashes.
			if (product == null || product.IsShowLoop)
			{
				m_RequestList.RemoveAll(request => request.m_bDelayRemove);
			}

			if (m_RequestList.Count > 0)
			{
				if (m_Handle == null || (product == null && !_IsCreating()))
				{
					_Create();
				}
			}
			else if (m_Handle != null)
			{
				if (product != null)
				{
					product.Hide();
					m_Handle = null;
				}
				else if (!_IsCreating())
				{
					m_Handle = null;
				}
			}
		}

		/// <summary>
		/// The instance was requested and its creation has not been carried out yet.
		/// </summary>
		private bool _IsCreating()
		{
			return m_Handle != null && m_Handle.Product == null;
		}

		private void _Create()
		{
			// The screen lives in the resident pack; until it is loaded the requests only wait.
			if (Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_NowLoading.ToString()) == null) return;
			Api.CreateInstanceArg arg = new Api.CreateInstanceArg(Constants.SortId.NowLoading);
			arg.m_AddComponentType = typeof(GuiNowLoading);
			// A screen that is still hiding keeps its name, so each one gets a name of its own.
			m_Handle = GuiManager.Instance.CreateInstance(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_NowLoading.ToString(), INSTANCE_NAME + GuiManager.Instance.GetUniqueId(), arg);
		}
	}
}
