// Stand-in for the NGUI UI library (the project's modified copy): UILabel. Keeps the text and
// its look, and measures the printed size with a plain metric (no font is read: a character is
// fontSize wide, half that below U+0080; a line is fontSize + spacingY high) so that the sizes
// the game reads after setting text follow the overflow rules. Nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
		Outline8,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	/// <summary>Project addition: the font used when a label has none.</summary>
	public static Font failSafeFont;
	/// <summary>Project addition: failSafeFont is used only when this is set.</summary>
	public static bool failSafeFontEnabled = false;

	[SerializeField] Font mTrueTypeFont;
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] FontStyle mFontStyle = FontStyle.Normal;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] bool mMultiline = true;

	/// <summary>Project addition: scale of the sprites that "$(#Sprite...)" macros put in the text.</summary>
	public float GuiSpriteScale = 1f;

	Vector2 mPrintedSize = Vector2.zero;
	bool mProcessing = false;

	static readonly Regex s_Markup = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[biusc]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			ProcessText();
		}
	}

	public Font trueTypeFont
	{
		get { return (mTrueTypeFont == null && failSafeFontEnabled) ? failSafeFont : mTrueTypeFont; }
		set
		{
			mTrueTypeFont = value;
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize == value) return;
			mFontSize = value;
			ProcessText();
		}
	}

	public FontStyle fontStyle
	{
		get { return mFontStyle; }
		set
		{
			mFontStyle = value;
			MarkAsChanged();
		}
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set
		{
			mEffectStyle = value;
			MarkAsChanged();
		}
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set
		{
			mEffectColor = value;
			MarkAsChanged();
		}
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set
		{
			mEffectDistance = value;
			MarkAsChanged();
		}
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set
		{
			mApplyGradient = value;
			MarkAsChanged();
		}
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set
		{
			mGradientTop = value;
			MarkAsChanged();
		}
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set
		{
			mGradientBottom = value;
			MarkAsChanged();
		}
	}

	public int spacingX
	{
		get { return mSpacingX; }
		set
		{
			mSpacingX = value;
			ProcessText();
		}
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			mSpacingY = value;
			ProcessText();
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			mOverflow = value;
			ProcessText();
		}
	}

	/// <summary>Most lines shown; 0 means no limit.</summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set
		{
			mMaxLineCount = Mathf.Max(value, 0);
			ProcessText();
		}
	}

	public bool multiLine
	{
		get { return mMultiline; }
		set
		{
			mMultiline = value;
			ProcessText();
		}
	}

	/// <summary>Size of the measured text.</summary>
	public Vector2 printedSize
	{
		get { return mPrintedSize; }
	}

	protected override void OnDimensionsChanged()
	{
		if (!mProcessing) ProcessText();
	}

	/// <summary>
	/// Measures the text; ResizeFreely then takes its size, ResizeHeight its height. Lines wrap at
	/// the width unless the label resizes freely or is single-line.
	/// </summary>
	void ProcessText()
	{
		MarkAsChanged();
		float lineHeight = mFontSize + mSpacingY;
		bool wrap = mOverflow != Overflow.ResizeFreely && mMultiline;
		List<float> lines = MeasureLines(s_Markup.Replace(mText, ""), wrap ? mWidth : float.MaxValue);
		if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);
		float w = 0f;
		foreach (float lw in lines) w = Mathf.Max(w, lw);
		mPrintedSize = new Vector2(w, lines.Count == 0 ? 0f : lines.Count * lineHeight - mSpacingY);

		mProcessing = true;
		if (mOverflow == Overflow.ResizeFreely)
		{
			width = Mathf.CeilToInt(mPrintedSize.x);
			height = Mathf.CeilToInt(mPrintedSize.y);
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			height = Mathf.CeilToInt(mPrintedSize.y);
		}
		mProcessing = false;
	}

	/// <summary>Widths of the lines the text takes when wrapped at maxWidth.</summary>
	List<float> MeasureLines(string s, float maxWidth)
	{
		List<float> lines = new List<float>();
		if (s.Length == 0) return lines;
		float lineWidth = 0f, widthAtSpace = 0f;
		int lineStart = 0, lastSpace = -1;
		for (int i = 0; i < s.Length; ++i)
		{
			char c = s[i];
			if (c == '\n')
			{
				lines.Add(lineWidth);
				lineWidth = 0f;
				lineStart = i + 1;
				lastSpace = -1;
				continue;
			}
			int at = i;
			float cw = GlyphWidth(s, ref i);
			if (c == ' ')
			{
				lastSpace = at;
				widthAtSpace = lineWidth;
			}
			if (lineWidth + cw > maxWidth && at > lineStart && !NGUIText.IsNoLineStart(c))
			{
				if (NGUIText.enabledWordWrap && lastSpace > lineStart)
				{
					// Breaks after the last space; the rest of the word starts the new line.
					lines.Add(widthAtSpace);
					lineWidth = lineWidth - widthAtSpace - CharWidth(' ');
					lineStart = lastSpace + 1;
				}
				else
				{
					lines.Add(lineWidth);
					lineWidth = 0f;
					lineStart = at;
				}
				lastSpace = -1;
			}
			lineWidth += cw;
		}
		lines.Add(lineWidth);
		return lines;
	}

	/// <summary>Width of the character at i; a "$(#...)" macro counts as one sprite and i skips it.</summary>
	float GlyphWidth(string s, ref int i)
	{
		NGUIText.GuiMacroInfo info = default(NGUIText.GuiMacroInfo);
		if (s[i] == '$' && NGUIText.GetGuiCheckMacro(ref info, s, i, s.Length))
		{
			i = info.m_idxEnd;
			return mFontSize * GuiSpriteScale + mSpacingX;
		}
		return CharWidth(s[i]);
	}

	float CharWidth(char c)
	{
		return (c < 0x80 ? mFontSize * 0.5f : mFontSize) + mSpacingX;
	}
}
