// Stand-in for the NGUI UI library (the project's modified copy): NGUIText, the shared text
// settings (word wrap, line-break rules by language) and the project's "$(#...)" macro parser.
// Nothing is rendered: UILabel only measures lines with these rules.

public static class NGUIText
{
	/// <summary>Line-break rules (kinsoku) by language.</summary>
	public enum KinsokuType
	{
		None,
		Japanese,
		TraditionalChinese,
		Korean,
	}

	/// <summary>A macro found in a text: its comma-separated parts and the index of its ')'.</summary>
	public struct GuiMacroInfo
	{
		public string[] m_strArray;
		public int m_idxEnd;
	}

	/// <summary>Lines break only at spaces when set; anywhere when not.</summary>
	public static bool enabledWordWrap = true;

	public static KinsokuType kinsokuType = KinsokuType.None;

	const string MacroBegin = "$(#";

	/// <summary>
	/// True when text holds a macro "$(#part,part,...)" starting at index start and closing at or
	/// before end; info then gets the parts ("Sprite", atlas, sprite, ...) and the index of ')'.
	/// </summary>
	public static bool GetGuiCheckMacro(ref GuiMacroInfo info, string text, int start, int end)
	{
		if (string.IsNullOrEmpty(text) || start < 0 || start + MacroBegin.Length > text.Length) return false;
		if (string.CompareOrdinal(text, start, MacroBegin, 0, MacroBegin.Length) != 0) return false;
		int close = text.IndexOf(')', start + MacroBegin.Length);
		if (close < 0 || close >= end) return false;
		int from = start + MacroBegin.Length;
		info.m_strArray = text.Substring(from, close - from).Split(',');
		info.m_idxEnd = close;
		return true;
	}

	/// <summary>True when c may not begin a line under the current kinsoku rules.</summary>
	internal static bool IsNoLineStart(char c)
	{
		switch (kinsokuType)
		{
			case KinsokuType.Japanese:
				return "、。，．・：；？！ー」』）】〕〉》’”ゃゅょっぁぃぅぇぉャュョッァィゥェォ々…".IndexOf(c) >= 0 || ",.:;?!)]}".IndexOf(c) >= 0;
			case KinsokuType.TraditionalChinese:
				return "、。，．：；？！」』）】〕〉》’”…".IndexOf(c) >= 0 || ",.:;?!)]}".IndexOf(c) >= 0;
			case KinsokuType.Korean:
				return ",.:;?!)]}".IndexOf(c) >= 0;
			default:
				return false;
		}
	}
}
