/*
 * A base tooltip that implements the touch-event tooltip interface. Create instantiates a layout
 * as a sub-panel under the parent, sorted above it, finds the window sprite and title, runs the
 * Setup hook and leaves the tooltip inactive. The event callbacks then show and hide it through
 * the GuiProduct animation, position it and update it while shown. Subclasses override Setup,
 * OnShowToolTip, OnUpdate and OnDelete, and m_bIsCreate guards positioning, updating and deletion.
 */
using UnityEngine;
using Ixrelin;

namespace Ixrelin.Gui
{
	public class ToolTipWindow : GuiTouchEventComponent.ITooltipEvent
	{
		#region Public
        protected GameObject m_Parent;
        protected GameObject m_Obj;
        protected GuiProduct m_Cmp;
        protected bool m_bIsCreate;
        protected bool m_bIsShow;
		protected UILabel m_LabelTitle;
		protected UISprite m_SpriteWindow;
		/// <summary>
		/// Added to the pointer position before the window is clamped on screen.
		/// </summary>
		protected Vector2 m_TooltipPosOffset = new Vector2(0, 100);
		/// <summary>
		/// Local y of g_WindowMenu, passed to the screen clamp.
		/// </summary>
		protected float m_fWindowOffsetY;		
		
		public ToolTipWindow()
		{
		}
		public bool IsShow
		{
			get { return m_bIsShow; }
		}
		
		public void Create(GameObject parent, GuiManager.ResidentResource windowLayout)
		{
			GameObject resource = Api.GetResource(GuiManager.ResourcePack.ResidentPack, windowLayout.ToString());
			Create(parent, resource);
		}
		
		public void Create(GameObject parent, GameObject resObj)
		{
			GameObject go = Api.Instantiate(resObj);
			
			// Returns with m_bIsCreate still false, so GuiSetTooltipPos, GuiOnUpdateTooltip and
			// OnDelete do nothing.
			if (go == null)
			{
				return;
			}

			m_bIsCreate = true;
			m_Parent = parent;
			m_Obj = go;

			// For example, a biggest widget depth of 20 under the parent gives a sort depth of 25.
			int depth = Util.GetBiggestWidgetDepth(parent) + 5;
			
			// サブパネルになるよ
			UIPanel panelComp = go.AddComponent<UIPanel>();
			// The panel depth is the parent panel's plus 10, so the tooltip draws above it.
			panelComp.depth = NGUITools.FindInParents<UIPanel>(parent).depth + 10;
			
			GuiProduct cmp = (GuiProduct)go.AddComponent(typeof(GuiProduct));
            m_Cmp = cmp;
			Api.SetupSort(go, depth);
			
			// Removing the colliders means the tooltip's widgets don't catch touches.
			Util.RemoveComponent<BoxCollider>(go, true);
			Effect.Util.SetParent(go, parent, true);

			// Looks for the "window" control first, then "Window".
			go = cmp.GetLayoutControl("window");
			if (go == null)
			{
				go = cmp.GetLayoutControl("Window");
			}
			if (go)
			{
				GameObject goWindow = Util.FindAllChildrenGameObject(go, "g_WindowMenu", false);
				if (goWindow)
				{
					m_fWindowOffsetY = goWindow.transform.localPosition.y;
				}
				
				Util.RemoveComponent<TweenAlpha>(go, true);		
				m_SpriteWindow = Util.GetComponent<UISprite>(go, "UISlicedSprite_window", false);
				m_LabelTitle = go.GetComponentInChildren<UILabel>();
				Util.SetText(m_LabelTitle);
			}

			// Sets the layout hidden at first with 0.25 timings and deactivates it automatically
			// once hidden.
			cmp.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
			cmp.HideLayoutAutoDeActive = true;
			// Setup runs after the controls are found, so overrides can use m_Cmp; the tooltip is
			// then deactivated until shown.
			Setup();
			
			Util.SetActive(cmp.gameObject, false);
		}
		
        public void GuiOnShowTooltip(bool bIsShow)
        {
			if (bIsShow)
			{
				// Activated before OnShowToolTip so an override can fill its widgets; a false
				// result deactivates it again and clears the flag without animating.
				Util.SetActive(m_Cmp.gameObject, true);

				if (!OnShowToolTip())
				{
					Util.SetActive(m_Cmp.gameObject, false);
					m_bIsShow = false;
					return;
				}
			}
			
            // Animates only on a real change, so repeated show calls don't restart the transition.
            if (m_bIsShow != bIsShow)
            {
                m_bIsShow = bIsShow;
                m_Cmp.ShowHideLayoutControl(bIsShow, false);
            }
        }

		public void GuiSetTooltipPos(Vector2 vPos)
		{
			if (!m_bIsCreate)
			{
				return;
			}
			
			vPos += m_TooltipPosOffset;
			
			// The tab-aware clamp flag is turned on only for this one call.
			Util.s_InsideScreenWithTab = true;
			Vector3 vInsidePos = Util.GetInsideScreenPos(vPos, m_SpriteWindow.width, m_SpriteWindow.height, null, true, m_fWindowOffsetY);
			Util.s_InsideScreenWithTab = false;

			m_Cmp.gameObject.transform.position = vInsidePos;
			Util.SetMarkAsChanged(m_Cmp.gameObject);
		}
		
        public void GuiResetTooltip()
        {
            // Reruns the show hook and ignores its result.
            OnShowToolTip();
        }
        
        public void GuiOnUpdateTooltip()
        {
            if (m_bIsCreate && m_bIsShow)
            {
                OnUpdate();
            }
        }

        public virtual void Setup()
        {
        }

        public virtual bool OnShowToolTip()
        {
			return true;
        }

        /// <summary>
        /// The base update does nothing beyond the creation check.
        /// </summary>
        public virtual void OnUpdate()
        {
			if (!m_bIsCreate)
			{
				return;
			}
        }

        public virtual void OnDelete()
        {
			if (!m_bIsCreate)
			{
				return;
			}
			
			if (m_Obj)
			{
				// Destroys the instance and resets the fields so the window can be created again.
				Api.UnInstantiate(m_Obj, false);
				m_Obj = null;
			}
			
			m_Parent = null;
            m_Cmp = null;
			m_bIsCreate = false;
		}
		#endregion
	}
}
