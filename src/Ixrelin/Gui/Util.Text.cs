using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Db;

namespace Ixrelin.Gui
{
	/// <summary>
	/// Texts, numbers and icons of the game data as the screens show them. Words come from the
	/// text resources by id; only digits and separators are put together here.
	/// </summary>
	public static partial class Util
	{
		//----------------------------------------------------------------------
		//text

		/// <summary>
		/// A text by id ("$..."), or the string itself when it is not an id.
		/// </summary>
		public static GuiText GetGuiText(this string text)
		{
			return new GuiText(text);
		}

		/// <summary>
		/// The fixed labels are text ids named after the label.
		/// </summary>
		public static GuiText GetGuiText(Constants.TextLabel label)
		{
			return new GuiText("$" + label.ToString());
		}

		/// <summary>
		/// A numbered text of a kind: sys_mes and 3 give "$sys_mes_03".
		/// </summary>
		public static GuiText GetGuiText(Constants.TextKind kind, int index)
		{
			return new GuiText("$" + kind.ToString() + "_" + index.ToString("D2"));
		}

		/// <summary>
		/// Counts other than one take the plural form.
		/// </summary>
		public static bool isPlural(int iCount)
		{
			return iCount != 1;
		}

		/// <summary>
		/// A number with the UI culture's group separator and iDecimals decimals.
		/// </summary>
		public static string GetCultureDigitString(int value, int iDecimals)
		{
			return value.ToString("N" + iDecimals.ToString(), GuiManager.Instance.cultureInfo);
		}

		public static string GetDigitString(int value)
		{
			return GetCultureDigitString(value, 0);
		}

		/// <summary>
		/// The service without the text gets an empty label.
		/// </summary>
		public static string GetServiceWorldWideNullText(string strTextId)
		{
			return GuiManager.Instance.IsServiceWorldWide() ? string.Empty : strTextId;
		}

		/// <summary>
		/// An NGUI colour code for the first colour of a GuiManager.FontColorDict entry.
		/// </summary>
		public static string GetColorMacroString(int iFontColorIndex)
		{
			Api.FontColorInfo info;
			if (!GuiManager.Instance.FontColorDict.TryGetValue(iFontColorIndex, out info)) return string.Empty;
			Color c = info.m_GradientTop;
			return string.Format("[{0:X2}{1:X2}{2:X2}]", Mathf.RoundToInt(c.r * 255f), Mathf.RoundToInt(c.g * 255f), Mathf.RoundToInt(c.b * 255f));
		}

		/// <summary>
		/// A sprite embedded in a text: "$(#Sprite,atlas,sprite,width,height,r,g,b)".
		/// </summary>
		public static string CreateSpriteMacro(GuiManager.AtlasResource atlas, string strSpriteName, int iWidth, int iHeight, float r, float g, float b)
		{
			return string.Format(GuiManager.GUI_SPRITE_MACRO + ",{0},{1},{2},{3},{4},{5},{6})", atlas.ToString(), strSpriteName, iWidth, iHeight, r, g, b);
		}

		//----------------------------------------------------------------------
		//numbers

		public static int GetRoundUp(int value, int unit)
		{
			if (unit <= 0) return value;
			return (value + unit - 1) / unit * unit;
		}

		public static string GetLvStr(int iLevel, bool bIsMax)
		{
			return (bIsMax ? GetGuiText("$level_slash").GetDisplayText() : GetGuiText("$area_inf_lv").GetDisplayText()) + iLevel.ToString();
		}

		public static string GetRankLvStr(int iLevel)
		{
			return GetGuiText("$rank_lv_player").GetDisplayText() + iLevel.ToString();
		}

		public static GuiText GetQuestLevelStr(int iLevel, bool bIsMax = false)
		{
			return GetGuiText(GetLvStr(iLevel, bIsMax));
		}

		/// <summary>
		/// A gil amount; isUnit adds the gil unit.
		/// </summary>
		public static string GetGilStr(int gil, bool isUnit = false)
		{
			return GetDigitString(gil) + (isUnit ? GetGuiText("$btl_info_12").GetDisplayText() : string.Empty);
		}

		public static string GetFairyStoneStr(int iCount)
		{
			return GetDigitString(iCount);
		}

		public static bool IsGilOK(int gil)
		{
			return gil <= Db.Api.GetParameter(DbManager.ParameterType.Gill);
		}

		public static string GetStaminaStr(int iStamina, int iStaminaMax)
		{
			return iStamina.ToString() + "/" + iStaminaMax.ToString();
		}

		public static GuiText GetStaminaCostStr(int iStamina)
		{
			return GetGuiText(iStamina.ToString());
		}

		public static GuiText GetBattleCountStr(int iCount)
		{
			return GetGuiText(iCount.ToString());
		}

		public static GuiText GetLimitTimeStr(int iTime)
		{
			return GetGuiText(iTime.ToString());
		}

		public static GuiText GetDeckCountStr(int idxDeck)
		{
			return GetGuiText((idxDeck + 1).ToString("D2"));
		}

		public static string GetRankingStr(int iRanking)
		{
			return (iRanking <= 0) ? "-" : GetDigitString(iRanking);
		}

		public static string GetSeedStr(ushort factor, int iMax)
		{
			return factor.ToString() + "/" + iMax.ToString();
		}

		/// <summary>
		/// The critical rate as a count of stars, one per started 20 percent, at most five.
		/// </summary>
		public static string GetStarCountForCritical(int iProb)
		{
			int count = Mathf.Clamp(GetRoundUp(Mathf.Max(iProb, 0), 20) / 20, 0, 5);
			return count.ToString();
		}

		/// <summary>
		/// A time as its hours, minutes and seconds parts, two digits each: { "0", "05", "09" }.
		/// </summary>
		public static string[] GetTimeString(TimeSpan span)
		{
			if (span < TimeSpan.Zero) span = TimeSpan.Zero;
			return new string[] { ((int)span.TotalHours).ToString(), span.Minutes.ToString("D2"), span.Seconds.ToString("D2") };
		}

		public static string GetTimeSecondsStr(long lSeconds)
		{
			if (lSeconds < 0) lSeconds = 0;
			return (lSeconds / 60).ToString("D2") + ":" + (lSeconds % 60).ToString("D2");
		}

		/// <summary>
		/// An amount of real money in the store's currency, or the UI culture's currency.
		/// </summary>
		public static string GetRealMoneyString(decimal amount, string strCurrencyCode)
		{
			if (string.IsNullOrEmpty(strCurrencyCode))
			{
				return amount.ToString("C0", GuiManager.Instance.cultureInfoMoney);
			}
			return amount.ToString("N0", GuiManager.Instance.cultureInfoMoney) + " " + strCurrencyCode;
		}

		public static int GetMaxCharCount(int iCount)
		{
			return iCount;
		}

		//----------------------------------------------------------------------
		//input

		public static bool IsValidUserName(string strName)
		{
			if (string.IsNullOrEmpty(strName)) return false;
			return strName.Trim().Length > 0;
		}

		public static bool IsValidBirthDay(uint year, uint month)
		{
			if (month < 1 || 12 < month) return false;
			DateTime now = Db.Api.GetUTCDate();
			return 1900 <= year && year <= now.Year && (year < now.Year || month <= now.Month);
		}

		//----------------------------------------------------------------------
		//label colours

		/// <summary>
		/// A level at its cap shows in the cap colour.
		/// </summary>
		public static void SetLabelLvColor(UILabel label, int iLevel, int iLevelMax)
		{
			if (label == null) return;
			label.color = (0 <= iLevelMax && iLevelMax <= iLevel) ? StaminaSkin.LabelEffColor : Color.white;
		}

		public static void SetLabelLvMaxColor(UILabel label)
		{
			if (label == null) return;
			label.color = StaminaSkin.LabelEffColor;
		}

		/// <summary>
		/// The value after a change is green when it improves and red when it worsens; bIsUp false
		/// means a smaller value is the improvement. The unit label takes the same colour.
		/// </summary>
		public static void SetLabelUpDownColor(UILabel label, int iBefore, int iAfter, UILabel unitLabel, bool bIsUp = true)
		{
			Color col = Color.white;
			if (iBefore != iAfter)
			{
				col = ((iBefore < iAfter) == bIsUp) ? Color.green : Color.red;
			}
			SetColor(label, col);
			SetColor(unitLabel, col);
		}

		//----------------------------------------------------------------------
		//stones

		// Element colours of the stones, in ColorStoneKind order; the dark ability stone shares
		// the dark stone's colour and the crystal is white.
		private static readonly Color[] s_StoneColor =
		{
			new Color(200f / 255f, 0f, 0f),
			new Color(0f, 190f / 255f, 1f),
			new Color(0f, 150f / 255f, 0f),
			new Color(190f / 255f, 180f / 255f, 0f),
			new Color(1f, 1f, 190f / 255f),
			new Color(140f / 255f, 80f / 255f, 1f),
			new Color(140f / 255f, 80f / 255f, 1f),
			Color.white,
		};

		private static readonly Color[] s_StoneFontColor =
		{
			new Color(1f, 0f, 0f),
			new Color(0f, 1f, 1f),
			new Color(0f, 1f, 0f),
			new Color(1f, 1f, 0f),
			new Color(1f, 1f, 150f / 255f),
			new Color(110f / 255f, 0f, 1f),
			new Color(110f / 255f, 0f, 1f),
			Color.white,
		};

		private static readonly string[] s_StoneIcon =
		{
			"icon_Seed_fire",
			"icon_Seed_water",
			"icon_Seed_wind",
			"icon_Seed_earth",
			"icon_Seed_light",
			"icon_Seed_dark",
			"icon_Seed_dark",
			"icon_Seed_rainbow",
		};

		public static Color GetStoneColor(Constants.ColorStoneKind kind)
		{
			int idx = (int)kind;
			return (0 <= idx && idx < s_StoneColor.Length) ? s_StoneColor[idx] : Color.white;
		}

		public static Color GetStoneFontColor(Constants.ColorStoneKind kind)
		{
			int idx = (int)kind;
			return (0 <= idx && idx < s_StoneFontColor.Length) ? s_StoneFontColor[idx] : Color.white;
		}

		public static string GetStoneIcon(Constants.ColorStoneKind kind)
		{
			int idx = (int)kind;
			return (0 <= idx && idx < s_StoneIcon.Length) ? s_StoneIcon[idx] : string.Empty;
		}

		public static string GetSeedIcon()
		{
			return GetStoneIcon(Constants.ColorStoneKind.Crystal);
		}

		public static Constants.ColorStoneKind ConvColorStoneKind(Db.Api.COLOR_STONE_TYPE type)
		{
			switch (type)
			{
				case Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_FIRE: return Constants.ColorStoneKind.FireStone;
				case Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_WATER: return Constants.ColorStoneKind.WaterStone;
				case Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_WIND: return Constants.ColorStoneKind.WindStone;
				case Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_SOIL: return Constants.ColorStoneKind.SoilStone;
				case Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_LIGHT: return Constants.ColorStoneKind.LightStone;
				case Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_DARK: return Constants.ColorStoneKind.DarkStone;
				case Db.Api.COLOR_STONE_TYPE.COLOR_STONE_TYPE_CRYSTAL: return Constants.ColorStoneKind.Crystal;
			}
			return Constants.ColorStoneKind.Max;
		}
	}
}
