/*
 * Skins let a UI element switch between several stored colour sets by index. BaseSkin keeps four
 * dictionaries (widgets, button colour components, four-corner quads and label outlines). Each
 * maps an element to a list whose entry 0 is the element's colours captured on first registration;
 * later Register calls append further sets. SetSkin applies the entry at the requested index to
 * every registered element, and falls back to entry 0 when a list is too short. The derived skins
 * register fixed colour sets in their constructors, TabControl runs a group of toggle tabs, and
 * GuiBaseWindow drives a per-frame show/hide state machine that ends with the object deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Gui
{
	//---------------------------------------------------------------------------------------------------
	/// <summary>
	/// ウィンドウのスキン
	/// </summary>
	public class BaseSkin
	{
		/// <summary>
		/// Shared mutable colours used by RegisterDeckBack. The sub-deck colours land at skin index
		/// 1 and the party-deck colours at index 2, matching GetDeckSkin.
		/// </summary>
		public static Color s_SubDeckBaseColor				= Util.GetColor(120, 50, 140, 180);
		public static Color s_SubDeckWakuColor				= Util.GetColor(180, 120, 220, 255);
		public static Color s_PartyDeckBaseColor			= Util.GetColor(30, 15, 0, 80);
		public static Color s_PartyDeckWakuColor			= Util.GetColor(200, 160, 0, 255);

		/// <summary> デッキのスキン数 </summary>
		public const int MAX_DECK_SKIN						= 3;
		/// <summary>
		/// Holds the last index passed to SetSkin as given, without clamping, so it can exceed the
		/// length of some lists.
		/// </summary>
		protected int m_idxSkin;
		protected GameObject m_Obj;
		public GameObject Obj	{get{return m_Obj;}}
		public int CurrentSkin { get{ return m_idxSkin; } }

		/// <summary> UIWidgetスキン登録辞書 </summary>
		protected Dictionary<UIWidget, List<Color>> m_WidgetDict			= new Dictionary<UIWidget, List<Color>>();
		/// <summary> UIButtonColorスキン登録辞書 </summary>
		protected Dictionary<UIButtonColor, List<ButtonColorInfo>> m_ButtonDict		= new Dictionary<UIButtonColor, List<ButtonColorInfo>>();
		/// <summary> 4角を個別に色を変えることが出来る汎用立方体なクワッドのスキン登録辞書 </summary>
		protected Dictionary<GuiQuadColorSprite, List<QuadColorInfo>> m_QuadDict		= new Dictionary<GuiQuadColorSprite, List<QuadColorInfo>>();
		/// <summary> UILabelスキン登録辞書 </summary>
		protected Dictionary<UILabel, List<LabelColorInfo>> m_LabelOutLineDict	= new Dictionary<UILabel, List<LabelColorInfo>>();

		/// <summary>
		/// Rows are indexed by deck skin kind 0 to 2. Column 0 is the label text colour and column
		/// 1 is the label effect colour for the currently selected tab.
		/// </summary>
		private static readonly Color[,] TAB_INDEX_ACTIVE_COLOR = new Color[,]
		{
			{ Util.GetColor(255, 255, 255, 255), Util.GetColor(160, 160, 160, 255) },
			{ Util.GetColor(255, 255, 0, 255), Util.GetColor(240, 180, 255, 255) },
			{ Util.GetColor(255, 255, 255, 255), Util.GetColor(160, 140, 0, 255) },
		};

		/// <summary>
		/// Same layout as the active table, used for tabs that are not the current one.
		/// </summary>
		private static readonly Color[,] TAB_INDEX_DEACTIVE_COLOR = new Color[,]
		{
			{ Util.GetColor(220, 240, 255, 255), Util.GetColor(56, 165, 255, 220) },
			{ Util.GetColor(250, 220, 255, 255), Util.GetColor(140, 50, 160, 220) },
			{ Util.GetColor(230, 220, 170, 255), Util.GetColor(90, 70, 0, 220) },
		};

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="obj">このスキンが削除される時のために、自分が持っているGameObject</param>
		public BaseSkin(GameObject obj)
		{
			// The object is only stored and exposed through Obj; the constructor registers
			// nothing.
			m_Obj	= obj;
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		public void Delete()
		{
			m_WidgetDict.Clear();
			m_ButtonDict.Clear();
		}

		/// <summary>
		/// スキン登録(カラーを1色登録)
		/// </summary>
		public void Register(UIWidget widget, Color color)
		{
			// Finds or creates this widget's colour list, so repeated calls for one widget extend
			// the same list.
			List<Color> list;
			if (!m_WidgetDict.TryGetValue(widget, out list))
			{
				list = new List<Color>();
				m_WidgetDict.Add(widget, list);
			}

			// The list is empty only right after creation, so the widget's current colour is
			// captured once as index 0. Example: two calls with c1 and c2 give [original, c1, c2];
			// SetSkin(2) applies c2 and SetSkin(5) falls back to the original.
			if (1 > list.Count)
			{
				list.Add(widget.color);
			}

			// Duplicates are not filtered: every call appends, so the call order alone fixes each
			// colour's skin index.
			list.Add(color);
		}

		/// <summary>
		/// スキン登録(UIButtonColor)
		/// </summary>
		public void Register(UIButtonColor button, Color normal, Color hover, Color press, Color disable)
		{
			List<ButtonColorInfo> list;
			if (!m_ButtonDict.TryGetValue(button, out list))
			{
				list = new List<ButtonColorInfo>();
				m_ButtonDict.Add(button, list);
			}

			if (1 > list.Count)
			{
				// Snapshots the component's current colours as index 0 before the first registered
				// set is appended.
				ButtonColorInfo old = new ButtonColorInfo();
				old.Create(button);
				list.Add(old);
			}

			ButtonColorInfo new_clr = new ButtonColorInfo();
			new_clr.Create(normal, hover, press, disable);
			list.Add(new_clr);
		}

		/// <summary>
		/// Follows the same pattern as the widget overload: the first call captures the quad's four
		/// current corner colours at index 0, then each call appends one four-corner set.
		/// </summary>
		public void Register(GuiQuadColorSprite quad, Color leftTop, Color rightTop, Color leftBottom, Color rightBottom )
		{
			List<QuadColorInfo> list;
			if (!m_QuadDict.TryGetValue(quad, out list))
			{
				list = new List<QuadColorInfo>();
				m_QuadDict.Add(quad, list);
			}

			if (0 == list.Count)
			{
				QuadColorInfo old = new QuadColorInfo();
				old.Create(quad);
				list.Add(old);
			}

			QuadColorInfo new_clr = new QuadColorInfo();
			new_clr.Create(leftTop, rightTop, leftBottom, rightBottom);
			list.Add(new_clr);
		}
		/// <summary>
		/// Follows the same pattern for a label's effect colour and gradient stops; the label's own
		/// values become index 0 on first registration.
		/// </summary>
		public void RegisterLabelOutLine( UILabel label, Color effectColor, Color gradientTop, Color gradientBottom )
		{
			List<LabelColorInfo> list;
			if (!m_LabelOutLineDict.TryGetValue(label, out list))
			{
				list = new List<LabelColorInfo>();
				m_LabelOutLineDict.Add(label, list);
			}

			if (0 == list.Count)
			{
				LabelColorInfo old = new LabelColorInfo();
				old.Create(label);
				list.Add(old);
			}

			LabelColorInfo new_clr = new LabelColorInfo();
			new_clr.Create(effectColor, gradientTop, gradientBottom);
			list.Add(new_clr);
		}

		/// <summary>
		/// Registers two sets that differ only in effect colour. The label's current gradients are
		/// passed back unchanged, so index 1 carries the sub-deck outline and index 2 the
		/// party-deck outline, provided the label had no earlier registration shifting the indices.
		/// </summary>
		public void RegisterDeckOutLine( UILabel label )
		{
			Color subDeckColor		= GuiCardDeck.StatusInfoSet.GetDeckLabelEffectColor(GuiCardDeckList.DeckKind.Sub);
			Color partyDeckColor	= GuiCardDeck.StatusInfoSet.GetDeckLabelEffectColor(GuiCardDeckList.DeckKind.Party);

			RegisterLabelOutLine(label, subDeckColor, label.gradientTop, label.gradientBottom );
			RegisterLabelOutLine(label, partyDeckColor, label.gradientTop, label.gradientBottom );
		}

		/// <summary>
		/// Gives the back sprite and its frame sprite the sub-deck colours at index 1 and the
		/// party-deck colours at index 2.
		/// </summary>
		public void RegisterDeckBack( UISprite back, UISprite backLine )
		{
			Register(back,		s_SubDeckBaseColor);
			Register(back,		s_PartyDeckBaseColor);
			Register(backLine,	s_SubDeckWakuColor);
			Register(backLine,	s_PartyDeckWakuColor);
		}

		/// <summary>
		/// スキン変更
		/// </summary>
		public void SetSkin(int idxSkin)
		{
			// The four loops run independently; each element chooses its own entry, so one index
			// can hit a registered set on some elements and the original colours on others.
			m_idxSkin	= idxSkin;
			foreach(KeyValuePair<UIWidget, List<Color>> pair in m_WidgetDict)
			{
				// Any index at or past the list length uses entry 0, the captured original
				// colours.
				int idx		= idxSkin < pair.Value.Count ? idxSkin : 0;
				Color col	= pair.Value[idx];
				pair.Key.color	= col;
			}

			foreach(KeyValuePair<UIButtonColor, List<ButtonColorInfo>> pair in m_ButtonDict)
			{
				int idx		= idxSkin < pair.Value.Count ? idxSkin : 0;
				ButtonColorInfo col	= pair.Value[idx];
				col.Apply(pair.Key);
			}
			foreach(KeyValuePair<GuiQuadColorSprite, List<QuadColorInfo>> pair in m_QuadDict)
			{
				int idx		= idxSkin < pair.Value.Count ? idxSkin : 0;
				QuadColorInfo col	= pair.Value[idx];
				col.Apply(pair.Key);
			}
			foreach( KeyValuePair<UILabel, List<LabelColorInfo>> pair in m_LabelOutLineDict )
			{
				int idx		= idxSkin < pair.Value.Count ? idxSkin : 0;
				pair.Value[idx].Apply( pair.Key );
			}
		}

		/// <summary>
		/// デッキスキンの設定
		/// </summary>
		public void SetDeckSkin()
		{
			// GetDeckSkin returns 0 for the main deck, so SetDeckSkin restores the original
			// colours there.
			int idx	= GetDeckSkin();
			SetSkin(idx);
		}
		/// <summary>
		/// Main deck gives 0, sub deck gives 1, and anything else gives 2. This lines up with the
		/// index order written by RegisterDeckOutLine and RegisterDeckBack.
		/// </summary>
		public static int GetDeckSkin()
		{
			int skinIdx = GuiCardDeckList.IsMainDeck() ? 0 : GuiCardDeckList.IsSubDeck() ? 1 : 2;
			return skinIdx;
		}

		/// <summary>
		/// Colours one tab label. It uses the active row when idx equals idxCurrent and the
		/// inactive row otherwise. An idxSkin of MAX_DECK_SKIN or more uses row 0.
		/// </summary>
		public static void SetTabLabelColor( UILabel label, int idx, int idxCurrent, int idxSkin )
		{
			int kind	= idxSkin < MAX_DECK_SKIN ? idxSkin : 0;
			Util.SetColor(		label, idx == idxCurrent ? TAB_INDEX_ACTIVE_COLOR[kind,0] : TAB_INDEX_DEACTIVE_COLOR[kind,0] );
			Util.SetLabelEffectColor( label, idx == idxCurrent ? TAB_INDEX_ACTIVE_COLOR[kind,1] : TAB_INDEX_DEACTIVE_COLOR[kind,1] );
		}

		/// <summary>
		/// Max (4) sizes the colour arrays. The two aliases share slots 0 and 3 with Normal and
		/// Disable.
		/// </summary>
		public enum UIButtonColorKind
		{
			Normal,
			Hover,
			Press,
			Disable,
			Max,
			SlicedSprite = Normal,
			Messeage = Disable,
		}

		/// <summary>
		/// ボタンの色情報
		/// </summary>
		public struct ButtonColorInfo
		{
			/// <summary>
			/// Always sized to UIButtonColorKind.Max by either Create overload; a
			/// default-constructed struct has a null array until Create runs.
			/// </summary>
			public Color[] m_Colors;

			public void Create(UIButtonColor buttonColor)
			{
				// Only a UIButton has a disabled colour. For other UIButtonColor components the
				// Disable slot keeps default(Color), which is all zeros.
				UIButton button		= buttonColor as UIButton;
				m_Colors			= new Color[(int)UIButtonColorKind.Max];
				m_Colors[(int)UIButtonColorKind.Normal]		= buttonColor.defaultColor;
				m_Colors[(int)UIButtonColorKind.Hover]		= buttonColor.hover;
				m_Colors[(int)UIButtonColorKind.Press]		= buttonColor.pressed;
				if (button)
				{
					m_Colors[(int)UIButtonColorKind.Disable]= button.disabledColor;
				}
			}

			public void Create(Color normal, Color hover, Color press, Color disable)
			{
				m_Colors			= new Color[(int)UIButtonColorKind.Max];
				m_Colors[(int)UIButtonColorKind.Normal]		= normal;
				m_Colors[(int)UIButtonColorKind.Hover]		= hover;
				m_Colors[(int)UIButtonColorKind.Press]		= press;
				m_Colors[(int)UIButtonColorKind.Disable]	= disable;
			}

			public void Apply(UIButtonColor buttonColor)
			{
				// The colour is written onto the tween target's UIWidget so the new default colour
				// shows at once, not only on the next state transition.
				UIWidget widget			= buttonColor.tweenTarget.GetComponent<UIWidget>();
				UIButton button			= buttonColor as UIButton;

				buttonColor.defaultColor	= m_Colors[(int)UIButtonColorKind.Normal];
				buttonColor.hover			= m_Colors[(int)UIButtonColorKind.Hover];
				buttonColor.pressed			= m_Colors[(int)UIButtonColorKind.Press];
				if (button)
				{
					button.disabledColor	= m_Colors[(int)UIButtonColorKind.Disable];
				}

				// Uses the value just assigned to defaultColor, which is the Normal entry.
				Util.SetColor(widget, buttonColor.defaultColor);
			}

			/// <summary>
			/// Reads one slot by kind; the aliases read the same slots as Normal and Disable.
			/// </summary>
			public Color GetColor(UIButtonColorKind kind)
			{
				return m_Colors[(int)kind];
			}
		}

		/// <summary>
		/// Quadの色情報
		/// </summary>
		public struct QuadColorInfo
		{
			/// <summary>
			/// The enum order fixes the slot for each corner in m_Colors; Max (4) is the array
			/// length.
			/// </summary>
			public enum Kind
			{
				LeftTop,
				RightTop,
				LeftBottom,
				RightBottom,
				Max,
			}

			public Color[] m_Colors;

			/// <summary>
			/// Captures the quad's current corners; Register uses this for index 0.
			/// </summary>
			public void Create(GuiQuadColorSprite quad)
			{
				m_Colors			= new Color[(int)Kind.Max];
				m_Colors[(int)Kind.LeftTop]		= quad.LeftTop;
				m_Colors[(int)Kind.RightTop]	= quad.RightTop;
				m_Colors[(int)Kind.LeftBottom]	= quad.LeftBottom;
				m_Colors[(int)Kind.RightBottom]	= quad.RightBottom;
			}

			public void Create(Color leftTop, Color rightTop, Color leftBottm, Color rightBottom)
			{
				m_Colors						= new Color[(int)Kind.Max];
				m_Colors[(int)Kind.LeftTop]		= leftTop;
				m_Colors[(int)Kind.RightTop]	= rightTop;
				m_Colors[(int)Kind.LeftBottom]	= leftBottm;
				m_Colors[(int)Kind.RightBottom]	= rightBottom;
			}

			/// <summary>
			/// Pushes each stored corner colour through the quad's own setter, in the order
			/// LeftTop, RightTop, LeftBottom, RightBottom.
			/// </summary>
			public void Apply(GuiQuadColorSprite quad)
			{
				quad.SetLeftTopColor(m_Colors[(int)Kind.LeftTop]);
				quad.SetRightTopColor(m_Colors[(int)Kind.RightTop]);
				quad.SetLeftBottomColor(m_Colors[(int)Kind.LeftBottom]);
				quad.SetRightBottomColor(m_Colors[(int)Kind.RightBottom]);
			}
		}

		/// <summary>
		/// Stores a label's effect colour and both gradient stops as one set that can be switched.
		/// </summary>
		public struct LabelColorInfo
		{
			public enum Kind
			{
				OutLine,
				GradientTop,
				GradientBottom,
				Max,
			}
			/// <summary>
			/// Three entries, indexed by Kind: OutLine, GradientTop and GradientBottom.
			/// </summary>
			public Color[] m_Colors;

			public void Create( UILabel label )
			{
				m_Colors						= new Color[(int)Kind.Max];
				m_Colors[(int)Kind.OutLine]		= label.effectColor;
				m_Colors[(int)Kind.GradientTop]	= label.gradientTop;
				m_Colors[(int)Kind.GradientBottom]= label.gradientBottom;
			}

			public void Create( Color effectColor, Color gradientTop, Color gradientBottom )
			{
				m_Colors						= new Color[(int)Kind.Max];
				m_Colors[(int)Kind.OutLine]		= effectColor;
				m_Colors[(int)Kind.GradientTop]	= gradientTop;
				m_Colors[(int)Kind.GradientBottom]= gradientBottom;
			}

			/// <summary>
			/// Overwrites all three label colours together, so a set registered with the label's
			/// own gradients changes only the effect colour.
			/// </summary>
			public void Apply( UILabel label )
			{
				label.effectColor	= m_Colors[(int)Kind.OutLine];
				label.gradientTop	= m_Colors[(int)Kind.GradientTop];
				label.gradientBottom= m_Colors[(int)Kind.GradientBottom];
			}
		}
	}

	/// <summary>
	/// 汎用ウィンドウスキン
	/// </summary>
	public class WindowSkin : BaseSkin
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="obj">このスキンが削除される時のために、自分が持っているGameObject</param>
		public WindowSkin(GameObject obj)
			: base(obj)
		{
			// Child widgets are looked up by name. Each receives three registered colours, so
			// SetSkin(1) to SetSkin(3) select the sets in the order they are registered, and
			// SetSkin(0) restores the colours the widgets had when built.
			UIWidget window		= Util.GetComponent<UIWidget>(obj, "UISlicedSprite_window");
			UIWidget waku		= Util.GetComponent<UIWidget>(obj, "UISlicedSprite_waku");
			UIWidget header		= Util.GetComponent<UIWidget>(obj, "UISlicedSprite_header");
			UIWidget color		= Util.GetComponent<UIWidget>(obj, "UISlicedSprite_color");

			// デフォルトスキン登録
			Register(window,		Util.GetColor(200, 160, 255, 220));
			Register(waku,			Util.GetColor(190, 165, 255, 255));
			Register(header,		Util.GetColor(240, 180, 255, 255));
			Register(color,			Util.GetColor(170, 150, 240, 160));

			// バトルシーン用スキン登録
			Register(window,		Util.GetColor(170, 120, 0, 255));
			Register(waku,			Util.GetColor(255, 220, 0, 255));
			Register(header,		Util.GetColor(255, 200, 0, 200));
			Register(color,			Util.GetColor(220, 190, 0, 160));

			// 通信コマンド
			Register(window,		Util.GetColor(100, 100, 255, 255));
			Register(waku,			Util.GetColor(0, 180, 255, 255));
			Register(header,		Util.GetColor(120, 170, 255, 255));
			Register(color,			Util.GetColor(120, 145, 255, 220));
		}
	}

	/// <summary>
	/// 生命力スキン
	/// </summary>
	public class StaminaSkin : BaseSkin
	{
		/// <summary>
		/// Read from label2 after the registrations, which do not modify the label, so these hold
		/// label2's colours as constructed.
		/// </summary>
		public readonly Color OriginalLabelEffColor;
		public readonly Color OriginalLabelTopColor;
		public readonly Color OriginalLabelBtmColor;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="obj">このスキンが削除される時のために、自分が持っているGameObject</param>
		public StaminaSkin(GameObject obj)
			: base(obj)
		{
			// Foreground is registered as a quad, and the two labels as outline sets, each with
			// one extra set at index 1.
			GuiQuadColorSprite fore	= Util.GetComponent<GuiQuadColorSprite>(obj, "Foreground");
			UILabel label			= Util.GetComponent<UILabel>(obj, "Label_Stamina");
			UILabel label2			= Util.GetComponent<UILabel>(obj, "Label_Text");
			// Falls back to a second child name when the first lookup returns null.
			if(label2 == null)
			{
				label2					= Util.GetComponent<UILabel>(obj, "Label_StaminaNum");
			}

			Color lowColor	= Util.GetColor(110, 190, 0, 255);
			Color highColor	= Util.GetColor(255, 170, 0, 255);
			// Left corners take lowColor and right corners take highColor, giving a left-to-right
			// blend across the quad.
			Register(fore,			lowColor,	highColor,	lowColor,	highColor);

			RegisterLabelOutLine( label,  LabelEffColor, LabelTopColor, LabelBtmColor );
			RegisterLabelOutLine( label2, LabelEffColor, LabelTopColor, LabelBtmColor );

			OriginalLabelEffColor	= label2.effectColor;
			OriginalLabelTopColor	= label2.gradientTop;
			OriginalLabelBtmColor	= label2.gradientBottom;
		}

		/// <summary>
		/// Static field initialisers run before any instance constructor, so the constructor above
		/// can use these even though they are declared after it.
		/// </summary>
		public static Color LabelEffColor	= Util.GetColor(255, 200, 0, 255);
		public static Color LabelTopColor	= Util.GetColor(255, 255, 210, 255);
		public static Color LabelBtmColor	= Util.GetColor(255, 255, 255, 255);
	}

	/// <summary>
	/// ボタンスキン
	/// </summary>
	public class ButtonSkin : BaseSkin
	{
		/// <summary>
		/// Default (0) selects the captured original colours. Purple to Red (1 to 4) match the four
		/// sets each button registers in order, and the aliases reuse indices 3 and 4.
		/// </summary>
		public enum ColorSet
		{
			Default,
			Purple,
			Yellow,
			Blue,
			Red,
			Max,
			Cyan = Blue,
			Orange = Red,
		}

		/// <summary>
		/// s_PressColor1 fills all four states of the first button's index-1 set; s_PressColor2 is
		/// not referenced in this class.
		/// </summary>
		public static readonly Color s_PressColor1			= Util.GetColor(215, 125, 240, 255);
		public static readonly Color s_PressColor2			= Util.GetColor(255, 200, 0, 255);

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="obj">このスキンが削除される時のために、自分が持っているGameObject</param>
		public ButtonSkin(GameObject obj, bool bIgnoreDisableColor = false)
			: base(obj)
		{
			// Only the first two UIButtonColor components on the object get skins; any further
			// components are left unregistered.
			UIButtonColor[] buttons	= obj.GetComponents<UIButtonColor>();
			if (0 < buttons.Length)
			{
				int i=0;
				// With bIgnoreDisableColor the disabled colour copies the normal colour, or uses a
				// set-specific value, in place of the shared dark grey.
				Register(buttons[i], s_PressColor1, s_PressColor1, s_PressColor1, bIgnoreDisableColor ? s_PressColor1 : Util.GetColor(70, 60, 80, 255));
				Color normal	= Util.GetColor(230, 240, 0, 255);
				Register(buttons[i], normal, Util.GetColor(220, 220, 0, 255), Util.GetColor(220, 220, 0, 255), bIgnoreDisableColor ? normal : Util.GetColor(80, 80, 60, 255));
				Register(buttons[i], Util.GetColor(0, 120, 255, 255), Util.GetColor(60, 150, 255, 255), Util.GetColor(30, 80, 190, 255), bIgnoreDisableColor ? Util.GetColor(20, 50, 80, 255) : Util.GetColor(80, 80, 60, 255));
				Register(buttons[i], Util.GetColor(255, 120, 0, 255), Util.GetColor(255, 80, 0, 255), Util.GetColor(255, 80, 0, 255), bIgnoreDisableColor ? Util.GetColor(0, 0, 0, 90) : Util.GetColor(80, 80, 60, 255));
			}
			// The second component gets its own four sets, again at indices 1 to 4.
			if (1 < buttons.Length)
			{
				int i=1;
				Color normal	= new Color(0.471f, 0.000f, 0.510f, 1.000f);
				// The pressed entry matches normal except for alpha 0.
				Register(buttons[i], normal, normal, new Color(0.471f, 0.000f, 0.510f, 0.000f), bIgnoreDisableColor ? normal : Util.GetColor(70, 60, 80, 255));
				normal			= Util.GetColor(210, 180, 0, 255);
				Register(buttons[i], normal, Util.GetColor(255, 180, 0, 255), Util.GetColor(255, 180, 0, 255), bIgnoreDisableColor ? normal : Util.GetColor(80, 80, 60, 255));
				Register(buttons[i], Util.GetColor(0, 150, 255, 255), Util.GetColor(0, 200, 255, 255), Util.GetColor(80, 150, 255, 255), bIgnoreDisableColor ? Util.GetColor(30, 30, 60, 100) : Util.GetColor(80, 80, 60, 255));
				Register(buttons[i], Util.GetColor(200, 0, 0, 210), Util.GetColor(255, 0, 0, 255), Util.GetColor(255, 0, 0, 140), bIgnoreDisableColor ? Util.GetColor(70, 0, 0, 150) : Util.GetColor(80, 80, 60, 255));
			}
		}

		/// <summary>
		/// Returns the colour set that SetSkin would apply to this button for idxSkin, including
		/// the fallback to entry 0.
		/// </summary>
		public ButtonColorInfo GetColorInfo(UIButtonColor button, int idxSkin)
		{
			// A null button takes the first key yielded by enumerating the button dictionary.
			if(button == null)
			{
				foreach(UIButtonColor tmp in m_ButtonDict.Keys)
				{
					button	= tmp;
					break;
				}
			}
			List<ButtonColorInfo> list;
			m_ButtonDict.TryGetValue(button, out list);
			// Same out-of-range rule as SetSkin: an index past the list end returns entry 0.
			int idx					= idxSkin < list.Count ? idxSkin : 0;
			return list[idx];
		}

		/// <summary>
		/// Passes the enum value straight through as a skin index, so ColorSet.Default restores the
		/// original colours.
		/// </summary>
		public void SetSkin(ColorSet set)
		{
			base.SetSkin((int)set);
		}
	}

	/// <summary>
	/// タブ制御クラス
	/// </summary>
	public class TabControl : MonoBehaviour
	{
		/// <summary>
		/// Tabs are child objects named with this prefix plus a two-digit number starting at 01.
		/// __OnChangeToggle parses the number back out of the name.
		/// </summary>
		private const string TAB_PREFIX	= "Tab";

		/// <summary>
		/// Root object passed to Create and searched for the tab children.
		/// </summary>
		public GameObject m_Obj					= null;

		/// <summary>
		/// These arrays are parallel, one slot per tab in Create's order, so slot i belongs to the
		/// tab whose name ends in i+1.
		/// </summary>
		public GameObject[] m_TabObjs			= null;
		public UILabel[] m_Labels				= null;
		public UIToggle[] m_Toggles				= null;
		private BoxCollider[] m_Colliders		= null;

		/// <summary>
		/// Zero-based index of the selected tab. It becomes -1 when a tapped tab's name does not
		/// parse.
		/// </summary>
		private int m_idxActive					= 0;
		/// <summary>
		/// Runs only after a touch selects a tab whose name parses, not when ActiveIndex is set.
		/// </summary>
		public List<EventDelegate> m_OnChangeEvent	= new List<EventDelegate>();

		private bool m_bIsEnableCollider		= true;
		private Color m_LabelActiveColor		= Color.white;
		private Color m_LabelDeactiveColor		= Color.white;

		/// <summary>
		/// アクティブなタブインデックスを取得/設定
		/// </summary>
		public int ActiveIndex
		{
			// Returns the stored index, which a tap or an ActiveIndex assignment last wrote.
			get
			{
				return m_idxActive;
			}
			// Setting a toggle to true in a shared group turns off the others. __OnChangeToggle
			// returns early when UICamera.currentTouch is null, so the index and colours are
			// updated directly here.
			set
			{
				m_Toggles[value].value	= true;
				m_idxActive				= value;
				_UpdateTabColor();
			}
		}

		/// <summary>
		/// A new value takes effect at the next _UpdateTabColor call, which runs on ActiveIndex
		/// assignment or on a tab tap.
		/// </summary>
		public Color LabelDeactiveColor
		{
			get
			{
				return m_LabelDeactiveColor;
			}
			set
			{
				m_LabelDeactiveColor	= value;
			}
		}

		/// <summary>
		/// Toggles every tab's collider. Missing colliders are skipped.
		/// </summary>
		public bool IsEnableCollider
		{
			get
			{
				return m_bIsEnableCollider;
			}
			set
			{
				// Repeating the current value returns at once without touching the colliders.
				if (m_bIsEnableCollider == value)
				{
					return;
				}
				m_bIsEnableCollider = value;
				for (int i=0 ; i<m_Colliders.Length ; ++i)
				{
					if (m_Colliders[i])
					{
						m_Colliders[i].enabled = value;
					}
				}
			}
		}

		/// <summary>
		/// 作成
		/// </summary>
		public void Create(GameObject go, int iTabCount, int iTabGroup = 200)
		{
			// Expects children named Tab01 up to the count, each holding a UILabel, a UIToggle and
			// optionally a BoxCollider. Each label's text is replaced with Util.GetGuiText using
			// the key "1", "2" and so on.
			m_Obj					= go;

			m_TabObjs				= new GameObject[iTabCount];
			m_Labels				= new UILabel[iTabCount];
			m_Toggles				= new UIToggle[iTabCount];
			m_Colliders				= new BoxCollider[iTabCount];

			for (int i = 0; i < m_TabObjs.Length; i++)
			{
				// Example: i = 0 gives "01", so the search is for "Tab01".
				string index			= (i+1).ToString("D2");
				m_TabObjs[i]			= Util.FindAllChildrenGameObject(go, TAB_PREFIX + index);
				m_Labels[i]				= m_TabObjs[i].GetComponentInChildren<UILabel>();
					Util.SetText(m_Labels[i], Util.GetGuiText((i + 1).ToString()) );
				m_Toggles[i]			= m_TabObjs[i].GetComponentInChildren<UIToggle>();
				// Every toggle gets the same group number, which makes the toggles mutually
				// exclusive; different tab sets need different groups.
				m_Toggles[i].group		= iTabGroup;
				m_Toggles[i].onChange.Add(new EventDelegate(__OnChangeToggle));
				m_Colliders[i]			= m_TabObjs[i].GetComponentInChildren<BoxCollider>();

				// The active colour is the first label's starting colour. The inactive colour is
				// the same colour at alpha 0.5.
				if (0 == i)
				{
					m_LabelActiveColor		= m_Labels[0].color;
					m_LabelDeactiveColor	= m_LabelActiveColor;
					m_LabelDeactiveColor.a	= 0.5f;
				}
			}
		}

		/// <summary>
		/// タブの色を更新する
		/// </summary>
		private void _UpdateTabColor()
		{
			// Every label other than m_idxActive gets the inactive colour, so an index of -1 dims
			// all tabs.
			for (int i = 0; i < m_Labels.Length; i++)
			{
				Util.SetColor(m_Labels[i], m_idxActive == i ? m_LabelActiveColor : m_LabelDeactiveColor);
			}
		}

		/// <summary>
		/// タブクリック時のコールバック
		/// </summary>
		private void __OnChangeToggle()
		{	
			// Ignores changes with no touch and events where a toggle switched off, so a group
			// change fires once, for the toggle that turned on.
			if (UICamera.currentTouch == null) return;
			if (UIToggle.current == null  ||  UIToggle.current.value == false) return;

			// The tab index comes from the name of the pressed object's parent. Example: "Tab03"
			// minus the three-letter prefix gives "03", which parses to 3 and is decremented to 2.
			GameObject obj			= UICamera.currentTouch.pressed.transform.parent.gameObject;
			Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnChangeToggle: " + obj.name);

			// TryParse writes m_idxActive even when it fails, so the else branch sets -1
			// explicitly.
			if (int.TryParse(obj.name.Remove(0, TAB_PREFIX.Length), out m_idxActive))
			{
				// The sound and the change events happen only when the name parses.
				Api.PlaySE(Constants.SoundEffectKind.system_se_cursor_01);

				--m_idxActive;
				if (EventDelegate.IsValid(m_OnChangeEvent))
				{
					EventDelegate.Execute(m_OnChangeEvent);
				}
			}
			else
			{
				// An unparsable name leaves no tab selected.
				m_idxActive			= -1;
			}

			_UpdateTabColor();
		}
	}

	/// <summary>
	/// ベースウィンドウ
	/// </summary>
	public class GuiBaseWindow : MonoBehaviour
	{
		/// <summary>
		/// Flow: Init, then Start, then Hide and HideLoop. ShowHide(true) moves to Show, which
		/// becomes ShowLoop once the layout animation finishes.
		/// </summary>
		protected enum Status
		{
			Init,

			Start,

			Show,

			ShowLoop,

			Hide,
			
			HideLoop,

			End,
		}

		/// <summary>
		/// Advanced only by OnUpdate and ShowHide.
		/// </summary>
		protected GuiBaseWindow.Status m_BaseStatus		= GuiBaseWindow.Status.Init;

		protected GameObject m_Obj						= null;
		/// <summary> 見た目と制御のクラス </summary>
		protected GuiProduct m_Cmp						= null;

		/// <summary> 当たり判定を無視する用のパネル </summary>
		protected UIPanel m_Panel						= null;
		/// <summary>
		/// Created with m_Panel and toggled with it; it stays null when m_CreatePanel is false.
		/// </summary>
		protected GuiCollisionMask m_CollisionMask		= null;

		/// <summary>
		/// Must be set before _Init runs for the window to get its own panel and collision mask.
		/// </summary>
		protected bool m_CreatePanel					= false;
		/// <summary>
		/// When set, the window stays in Start and never hides itself; ShowHide must be called from
		/// outside.
		/// </summary>
		protected bool m_SkipStartHide					= false;

		/// <summary>
		/// 開く音
		/// </summary>
		protected Constants.SoundEffectKind m_WindowInSE = Constants.SoundEffectKind.system_se_window_in;

		public GuiProduct Cmp		{ get { return m_Cmp; } }

		/// <summary>
		/// Passed to Api.SetupSort in _Init; derived windows can override it.
		/// </summary>
		public virtual int DepthOffset
		{
			get { return 10; }
		}

		/// <summary>
		/// Must run before ShowHide or the Show and Hide states, because those dereference Cmp,
		/// which only this method assigns.
		/// </summary>
		protected virtual void _Init()
		{
			GameObject gameObject	= this.gameObject;
			if (gameObject)
			{
				Api.SetupSort(gameObject, DepthOffset);
				GuiProduct cmp = gameObject.GetComponent<GuiProduct>();
				cmp.SetupShowHideLayoutControl(false, 0.25f, 0.25f);	// アニメーション無し設定

				m_Cmp		= cmp;
				if (m_CreatePanel)
				{
					// The added panel takes the FieldMenu depth from GuiManager.
					m_Panel						= gameObject.AddComponent<UIPanel>();
					m_Panel.depth				= GuiManager.Instance.GetPanelDepth(Constants.PanelKind.FieldMenu);
					m_CollisionMask				= GuiManager.Instance.CreateCollisionMask(gameObject, false);

					// The panel and mask start disabled. ShowHide(true) enables them, and they are
					// disabled again only once a hide completes.
					m_Panel.enabled				= false;
					m_CollisionMask.SetEnable(false);

					// Panels found under this object are given a depth one above m_Panel.
					UIPanel[] panels			= gameObject.GetComponentsInChildren<UIPanel>();
					foreach(UIPanel pan in panels)
					{
						pan.depth				= m_Panel.depth + 1;
					}
				}
			}
		}

		/// <summary>
		/// パネル表示の表示/非表示
		/// </summary>
		public void ShowHide(bool bIsShow, bool bIsPlaySE = true)
		{
			// Activated even when hiding, so Update keeps running and the hide animation can
			// finish before OnUpdate deactivates the object.
			Util.SetActive(gameObject, true);
			if (bIsPlaySE && bIsShow)
			{
				Api.PlaySE(m_WindowInSE);
			}

			// Disabling is deliberately not done here; the Hide state does it after the animation
			// ends.
			if (m_Panel && bIsShow)
			{
				m_Panel.enabled				= true;
				m_CollisionMask.SetEnable(true);
			}

			// Subclasses react before the layout animation starts.
			_OnShowHide(bIsShow);
			Cmp.ShowHideLayoutControl(bIsShow);
			m_BaseStatus			= bIsShow ? GuiBaseWindow.Status.Show : GuiBaseWindow.Status.Hide;
		}

		/// <summary>
		/// 終了判定
		/// </summary>
		public bool IsFinish()
		{
			// True only between a completed hide and the next ShowHide call.
			return GuiBaseWindow.Status.HideLoop == m_BaseStatus;
		}

		/// <summary>
		/// Unity calls this each frame while the object is active, so the state machine stops once
		/// Hide deactivates it.
		/// </summary>
		private void Update()
		{
			OnUpdate();
		}

		protected virtual void _OnShowHide(bool bIsShow) {}
		protected virtual void _OnFinishShowHide(bool bIsShow) {}

		/// <summary>
		/// ShowLoop and HideLoop have no case, so both are resting states.
		/// </summary>
		protected virtual void OnUpdate()
		{
			switch (m_BaseStatus)
			{
				case GuiBaseWindow.Status.Init:
				{
					m_BaseStatus	= GuiBaseWindow.Status.Start;
				}
				break;
				case GuiBaseWindow.Status.Start:
				{
					if (m_SkipStartHide)
					{
						return;
					}
					// Hides without a sound on the first pass through Start, so a new window
					// begins hidden.
					ShowHide(false, false);
				}
				break;
				case GuiBaseWindow.Status.Show:
				{
					// Waits until the show animation reports done before calling
					// _OnFinishShowHide(true).
					if (Cmp.IsShowHideLoopLayoutControl(true))
					{
						_OnFinishShowHide(true);
						m_BaseStatus = GuiBaseWindow.Status.ShowLoop;
					}
				}
				break;
				case GuiBaseWindow.Status.Hide:
				{
					// Returns each frame until the hide animation is done.
					if (!Cmp.IsShowHideLoopLayoutControl(false))
					{
						return;
					}
					_OnFinishShowHide(false);

					if (m_Panel)
					{
						m_Panel.enabled					= false;
						m_CollisionMask.SetEnable(false);
					}

					// Deactivating stops Update. A later ShowHide reactivates the object first.
					Util.SetActive(gameObject, false);
					m_BaseStatus					= GuiBaseWindow.Status.HideLoop;
				}
				break;
			}
		}
	}
}
