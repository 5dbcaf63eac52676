/*
 * A text display control that uses Label_Description, falling back to Label, optionally inside a
 * scroll view clipped by SubPanel. SetText updates the text, shows the vertical scroll bar only
 * when the text is taller than the clip area, and resets the scroll. Setting.Apply sets the font
 * size and color around the base settings.
 */
using UnityEngine;
using Ixrelin.Effect;


namespace Ixrelin.Gui
{
	public class TextInfo : BaseControlInfo
	{
		public TextInfo(GameObject go) : base (go)
		{
			titleLabel = Util.GetComponent<UILabel>(go, "Label_Description", false);
			
			if(titleLabel == null)
			{
				titleLabel = Util.GetComponent<UILabel>(go, "Label", false);
			}
			
			// //ジョブ紹介見て気付いたのだが、ScrollViewじゃない仕様もあるようだ。いつの間に…
			m_ScrollView = go.GetComponentInChildren<UIScrollView>();
			
			m_Panel = Util.GetComponent<UIPanel>(go, "SubPanel", false);
			
			// Layouts without a scroll view skip this setup.
			if (m_ScrollView)
			{
				m_ScrollView.scrollWheelFactor = 10.0f;
				m_ScrollView.restrictWithinPanel = true;
			}
		}
		
		public UILabel label
		{
			get { return titleLabel; }
		}

		public void SetText(string str)
		{
			Util.SetText(titleLabel, Util.GetGuiText(str), true);

			if (m_ScrollView) {
                Util.SetActive(m_ScrollView.verticalScrollBar.gameObject,
                    m_Panel.baseClipRegion.w < titleLabel.height);
				// Resets the scroll after the text changes so the view starts from its beginning.
				m_ScrollView.ResetPosition();
			}
		}
		
		public new class Setting : BaseControlInfo.BaseSetting
		{
			public int m_FontSize = -1;
			public Color m_Color = Color.white;
			
			public Setting()
			{
			}
			
			public override void Apply(BaseControlInfo ins)
			{
				TextInfo t = (TextInfo)ins;
				
				// -1 keeps the prefab's font size; any other value is set before base.Apply runs.
				if (m_FontSize != -1)
				{
					t.titleLabel.fontSize = m_FontSize;
				}
				
				base.Apply(ins);
				
				// The color is always applied after the base settings, white unless set.
				t.titleLabel.color = m_Color;
			}
		}
		
		#region AreaField
		private UIScrollView		m_ScrollView;
		private UIPanel				m_Panel;
		#endregion
	}
}
