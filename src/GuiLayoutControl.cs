/*
 * A layout component whose serialized array of control settings names UI controls and pushes
 * per-widget overrides onto them; the [ExecuteInEditMode] attribute means Unity also runs it while
 * editing. GetName(int) joins an index, the control object's name and the model name into one
 * colon-separated label, and GetName(string) finds a label by its third part. The static
 * ApplyWidget walks one ControlInfo's widget list, finds each named descendant of a given
 * GameObject, and sets size, colours, font, clip region, scroll bar, grid and transform on the
 * NGUI components there. It writes clamped sizes and scales back into the WidgetInfo it reads, and
 * can finally deactivate the object.
 */
using UnityEngine;
using System;

using Ixrelin.Gui;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;

[ExecuteInEditMode]
public class GuiLayoutControl : MonoBehaviour {
	public const string UNIQUE_NAME = "UniqueName";
	/// <summary>
	/// The value -1 gives the bare name. Any other index gets a suffix padded to at least two
	/// digits: 3 gives "UniqueName_03" and 123 gives "UniqueName_123".
	/// </summary>
	public static string GetUniqueName(int idx) {
		if (idx == -1) {
			return UNIQUE_NAME;
		} else {
			return UNIQUE_NAME + "_" + idx.ToString("D2");
		}
	}

	public enum Anchor {
		None = 0,
		TopLeft,
		Top,
		TopRight,
		Left,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}
	
	/// <summary>
	/// ApplyWidget uses each member's ToString() as the name of the child object to find. The
	/// exception is UserInput, which means that m_Name is used instead.
	/// </summary>
	public enum WidgetNameTemplate {
		UserInput = 0,
		UISlicedSprite_window,
		SlicedSprite_diff,
		BackGround,
		SubPanel,
		Label_Description,
		Label,
		UIGrid,
		g_PageListIcon,
	}
	
	[Serializable]
	public class WidgetInfo {
		public WidgetNameTemplate m_NameTemplate;
		public string m_Name = string.Empty;
		/// <summary>
		/// ApplyWidget raises width and height to at least 1 and stores the result back here. For
		/// labels, a stored value of 1 leaves the label's size as it was.
		/// </summary>
		public int m_Width = 500;
		public int m_Height = 300;
		public bool m_EditColor = false;
		public Color m_Color = Color.white;
		public bool m_EditLabelColor = false;
		/// <summary>
		/// A value of -1 leaves the label's font size unchanged.
		/// </summary>
		public int m_FontSize = -1;
		public Color m_EffectColor = Color.white;
		public Color m_GradientTopColor = Color.white;
		public Color m_GradientBottomColor = Color.white;
		
		public bool m_EditTransform = false;
		/// <summary>
		/// A zero scale is replaced by one before the matrix is handed to the child's transform.
		/// </summary>
		public VfxMatrix m_TransformMatrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one);
		
		// Specificaton for UIGrid
		public bool m_EditGrid = false;
		/// <summary>
		/// These grid values are applied only when m_EditGrid is set and the child carries a
		/// UIGrid.
		/// </summary>
		public int m_GridWidth = 300;
		public int m_GridHeight = 250;
		public int m_GridMaxPerLine = 2;
		public UIGrid.Arrangement m_GridArrangement = UIGrid.Arrangement.Vertical;
	}
	
	[Serializable]
	public class ControlInfo {
		/// <summary>
		/// This is the third field of the GetName label, which is the part that GetName(string)
		/// compares.
		/// </summary>
		public string m_Name = UNIQUE_NAME;
		public GameObject m_Control;
		public VfxMatrix m_Matrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one);
		public GuiManager.ResourcePack m_ResourcePack;
		public int m_DepthOffset;
		public bool m_DeActive;
		public Anchor m_Anchor = Anchor.None;
		public bool m_IgnoreTabButtonOffset = false;
		public WidgetInfo[] m_WidgetInfoArray;
	}
	
	public ControlInfo[] m_ControlArray;
	
	public bool m_RealTimePreview = true;
	
	public void Update() {
	}
	
	/// <summary>
	/// Placeholders remain when the index is out of range or the entry is null. The object
	/// placeholder also remains when m_Control is null. For example, index 2 with an object named
	/// "Menu" and m_Name "Main" gives "__Layout02:Menu:Main".
	/// </summary>
	public string GetName(int idx) {
		string controlObjName   =   "__Error_MissingObj";
		string controlModelName = "__Error";
		if (idx  <  m_ControlArray.Length) {
			ControlInfo info = m_ControlArray[idx];
			if (info != null) {
				if (info.m_Control != null) {
					controlObjName = info.m_Control.name;
				}
				controlModelName = info.m_Name;
			}
		}
		return    "__Layout" + idx.ToString("D2") + ":"
				+ controlObjName + ":"
				+ controlModelName;
	}


	
	/// <summary>
	/// Each label is rebuilt and split on ':', and the first label whose third part equals strName
	/// is returned. "Error" comes back when nothing matches.
	/// </summary>
	public string GetName(string strName) {
		for (int i  =  0; i  <  m_ControlArray.Length; i++) {
			string name =  GetName(i);
			string[] paramArray =   name.Split(':');
			if (paramArray[2] == strName) return name;
		}
		return "Error";
	}


	public static void ApplyWidget(GameObject go, ControlInfo info) {
		foreach (WidgetInfo widgetInfo in info.m_WidgetInfoArray) {
			// A blank resolved name skips the entry entirely.
			string name =  (widgetInfo.m_NameTemplate == WidgetNameTemplate.UserInput) ? widgetInfo.m_Name : widgetInfo.m_NameTemplate.ToString();
			if (string.IsNullOrEmpty(name))			continue;
			
			GameObject progenyGo = Util.FindAllChildrenGameObject(go, name, false);
			if ( progenyGo == null )	continue;
			
			UIWidget widget = progenyGo.GetComponent<UIWidget>();
			UIPanel panel   = progenyGo.GetComponent<UIPanel>();
			
			// Because the clamp writes back into the serialized info, a stored 0 becomes 1.
			widgetInfo.m_Width   = Mathf.Max(widgetInfo.m_Width,  1);
			widgetInfo.m_Height  = Mathf.Max(widgetInfo.m_Height, 1);
			
			if( widget )	//	WARNING : UILabel is subclass of UIWidget!!
			{
				UILabel label	= widget as UILabel;
				if( widgetInfo.m_EditColor )
				{
					Util.SetColor( widget, widgetInfo.m_Color );
				}
				if( label ) {
					if( widgetInfo.m_FontSize  !=  -1 ) {
						label.fontSize = widgetInfo.m_FontSize;
					}
					// The strict comparison with 1 makes 1 mean "keep the label's current size".
					// Other widgets take the clamped size unconditionally.
					if (1 < widgetInfo.m_Width) {
						widget.width = widgetInfo.m_Width;
					}
					if (1 < widgetInfo.m_Height) {
						widget.height = widgetInfo.m_Height;
					}
					if( widgetInfo.m_EditLabelColor ) {
						Util.SetLabelEffectColor( label, widgetInfo.m_EffectColor );
						label.gradientTop 	= widgetInfo.m_GradientTopColor;
						label.gradientBottom 	= widgetInfo.m_GradientBottomColor;
					}
				} else {
					widget.width  = widgetInfo.m_Width;
					widget.height = widgetInfo.m_Height;
					// The parent's BoxCollider is resized to match the sliced sprite. The
					// two-argument Vector3 leaves the collider's depth at 0.
					if (name == WidgetNameTemplate.SlicedSprite_diff.ToString() && progenyGo.transform.parent) {
						BoxCollider collider = progenyGo.transform.parent.gameObject.GetComponent<BoxCollider>();
						if (collider) {
							collider.size = new Vector3(widgetInfo.m_Width, widgetInfo.m_Height);
						}
					}
				}
			}
			
			if( panel )
			{
				// Only z and w (width and height) are replaced, so the clip centre in x and y is
				// kept.
				Vector4 clipRegion      =   panel.baseClipRegion;
				UIScrollView sv = panel.gameObject.GetComponent<UIScrollView>();
				clipRegion.z            =   widgetInfo.m_Width;
				clipRegion.w            =   widgetInfo.m_Height;
				panel.baseClipRegion    =   clipRegion;
				if( sv )
				{
					// The drag area is searched under the panel's parent and resized to the clip
					// size, so dragging covers the whole visible region.
					UIDragScrollView dragSV = panel.transform.parent.gameObject.GetComponentInChildren<UIDragScrollView>();
					if( dragSV )
					{
						UIWidget collider = dragSV.gameObject.GetComponent<UIWidget>();
						if( collider )
						{
							collider.autoResizeBoxCollider = true;
							collider.width                  = widgetInfo.m_Width;
							collider.height                  = widgetInfo.m_Height;
						}
					}
					if( sv.verticalScrollBar )
					{
						// Integer division puts the bar at the right edge of the clip: a width of
						// 500 gives 250, and 301 gives 150.
						sv.verticalScrollBar.transform.localPosition   =   new Vector3( widgetInfo.m_Width / 2, 0 );
						sv.verticalScrollBar.foregroundWidget.autoResizeBoxCollider = true;
						sv.verticalScrollBar.foregroundWidget.height                = widgetInfo.m_Height;
						sv.verticalScrollBar.backgroundWidget.autoResizeBoxCollider = true;
						sv.verticalScrollBar.backgroundWidget.height                = widgetInfo.m_Height;
					}
					// The scroll view is reset after the clip and bars change, so the content
					// realigns to the new region.
					sv.ResetPosition();
				}
			}
			if (widgetInfo.m_EditGrid) {
				UIGrid grid = progenyGo.GetComponent<UIGrid>();
				if (grid) {
					grid.cellWidth          = widgetInfo.m_GridWidth;
					grid.cellHeight         = widgetInfo.m_GridHeight;
					grid.maxPerLine         = widgetInfo.m_GridMaxPerLine;
					grid.arrangement        = widgetInfo.m_GridArrangement;
				}
			}
			if (widgetInfo.m_EditTransform) {
				// A zero scale would collapse the child, so it is replaced by one and stored back.
				if (widgetInfo.m_TransformMatrix.m_vScale == Vector3.zero) {
					widgetInfo.m_TransformMatrix.m_vScale = new Vector3(1, 1, 1);
				}
				widgetInfo.m_TransformMatrix.Get(progenyGo.transform);
			}
		}
		// Deactivation comes after the loop, so every widget is configured even on a control that
		// starts hidden.
		if (info.m_DeActive) {
			Util.SetActive(go, false);
		}
	}
}
