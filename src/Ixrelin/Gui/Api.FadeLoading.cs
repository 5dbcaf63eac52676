/*
 * A static facade over GuiManager.Instance for fades, loading icons, the transmitting box, message
 * boxes, layout windows and the manager's menu, cinema and talk-log controls. Every call reads
 * GuiManager.Instance, so the manager must exist before any of these methods run. Fade and
 * loading-icon calls go straight to the manager's fade and loading members and act at once.
 * ChangeFadeColorAlpha is the one call here that goes through GameCommandManager. It marks the
 * fade on the fade manager, then queues a GUI command that runs at the end of LateUpdate.
 */
using UnityEngine;
using Ixrelin.App;

namespace Ixrelin.Gui
{
	/// <summary>
	/// Fade, loading indicators, message boxes and the requests that GuiManager queues.
	/// </summary>
	public partial class Api
	{
		//----------------------------------------------------------------------
		//fade

		public static void AddFadeInstance(string name, FadeManager.FadeLayer layer, float r, float g, float b, float fromAlpha, float toAlpha, float time = 0f, bool bAutoRemove = false, int iSortOffset = 0)
		{
			// The defaults (time 0, no auto remove, sort offset 0) pass through unchanged;
			// FadeManager decides what they mean.
			GuiManager.Instance.m_fadeManager.AddFadeInstance(name, layer, r, g, b, fromAlpha, toAlpha, time, bAutoRemove, iSortOffset);
		}

		public static void RemoveFadeInstance(string name)
		{
			GuiManager.Instance.m_fadeManager.RemoveFadeInstance(name);
		}

		public static bool IsExistFade(string name)
		{
			return GuiManager.Instance.m_fadeManager.IsExistFade(name);
		}

		public static bool IsFadeing(string name)
		{
			return GuiManager.Instance.m_fadeManager.IsFadeing(name);
		}

		public static Color GetFadeColor(string name)
		{
			return GuiManager.Instance.m_fadeManager.GetFadeColor(name);
		}

		public static float GetAllFadeAlpha()
		{
			return GuiManager.Instance.m_fadeManager.GetAllFadeAlpha();
		}

		/// <summary>
		/// Queues a move of the named fade (every fade for null) to the colour's rgb with alpha,
		/// over time seconds. The fade counts as running from this call on.
		/// </summary>
		public static void ChangeFadeColorAlpha(string name, Color color, float alpha, float time, bool bAutoRemove = false)
		{
			// The reserve must come before the queued command, because the command only runs at
			// the end of LateUpdate. Reserving first keeps the fade from looking idle in the
			// window between this call and that command running.
			GuiManager.Instance.m_fadeManager.ReserveFadeAlphaCommand(name);
			// The name is the command's target and FadeInitArg carries the colour, alpha, time and
			// auto-remove flag. Calls made in one frame reach the fade manager together, in the
			// late-update-end queue.
			GameCommandManager.Instance.addGameCommand(
				GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd,
				GameCommandManager.GameCommandType.GameCommandType_GuiCommand,
				GuiCommand.Kind.FadeCommand,
				name,
				new FadeManager.FadeInitArg(color, alpha, time, bAutoRemove));
		}

		//----------------------------------------------------------------------
		//loading

		public static void AddLoadingIcon(NowLoadingManager.Layer layer, string name)
		{
			GuiManager.Instance.nowLoadingManager.AddLoadingIcon(layer, name);
		}

		public static void RemoveLoadingIcon(NowLoadingManager.Layer layer, string name)
		{
			GuiManager.Instance.nowLoadingManager.RemoveLoadingIcon(layer, name);
		}

		public static void RemoveDelayLoadingIcon(NowLoadingManager.Layer layer, string name)
		{
			GuiManager.Instance.nowLoadingManager.RemoveDelayLoadingIcon(layer, name);
		}

		public static void SetReserveDelayRemove(NowLoadingManager.Layer layer, string name)
		{
			GuiManager.Instance.nowLoadingManager.SetReserveDelayRemove(layer, name);
		}

		public static void EndLoadingIcon()
		{
			GuiManager.Instance.nowLoadingManager.EndLoadingIcon();
		}

		public static bool IsExistLoadingIconInstance(NowLoadingManager.Layer layer, string name)
		{
			return GuiManager.Instance.nowLoadingManager.IsExistLoadingIconInstance(layer, name);
		}

		public static bool IsNowLoading()
		{
			return GuiManager.Instance.nowLoadingManager.IsNowLoading();
		}

		/// <summary>
		/// Shows the shared "transmitting" box with the given text; calls nest with EndLoadingMsg.
		/// </summary>
		public static void BeginLoadingMsg(string strTextId)
		{
			// The box is built from the resident transmitting-box resource, drawn at the
			// NowLoading sort id with the default skin; strTextId picks its text.
			GuiLoadingMessage.CreateSystemMenuLoadingMsg(new GuiLoadingMessage.Param(GuiManager.ResidentResource.g_TransmittingBox.ToString(), strTextId, GuiLoadingMessage.Skin.Default, Constants.SortId.NowLoading));
		}

		public static void EndLoadingMsg()
		{
			GuiLoadingMessage.EndSystemMenuLoadingMsg();
		}

		//----------------------------------------------------------------------
		//message box

		public static GuiHandle CreateMessageBox(GuiMessageBox.Param param)
		{
			return GuiMessageBox.CreateInstance(param);
		}

		/// <summary>
		/// The chosen button index, or -1 while the box is not created yet or has no answer. The
		/// answer stays readable after the box has destroyed itself.
		/// </summary>
		public static int GetMessageBoxResult(GuiHandle handle)
		{
			// A missing handle gives the same -1 as an unanswered box, so callers can poll without
			// a null check.
			if (handle == null) return -1;
			GuiMessageBox box = handle.Product as GuiMessageBox;
			// ReferenceEquals tests the managed reference rather than the overloaded equality, so
			// a box that has destroyed itself still reaches GetResult. A handle whose product is
			// another type fails the cast and also gives -1.
			if (ReferenceEquals(box, null)) return -1;
			return box.GetResult();
		}

		public static GuiHandle CreateLayoutWindow(GuiLayoutWindow.Param param)
		{
			return GuiLayoutWindow.CreateInstance(param);
		}

		//----------------------------------------------------------------------
		//GuiManager

		public static void SetEnableUI(bool bIsEnable)
		{
			// This forward, and the GuiManager forwards after it, add no checks of their own.
			GuiManager.Instance.SetEnableUI(bIsEnable);
		}

		public static void LoadRegionTexture(int textureNumber)
		{
			GuiManager.Instance.LoadRegionTexture(textureNumber);
		}

		public static void SetRaidBattleRegion(bool bIsRaidBattleRegion)
		{
			GuiManager.Instance.SetRaidBattleRegion(bIsRaidBattleRegion);
		}

		public static void MainMenuReBuildInformation()
		{
			GuiManager.Instance.MainMenuReBuildInformation();
		}

		public static void BeginEncountFilter()
		{
			GuiManager.Instance.BeginEncountFilter();
		}

		public static void EndEncountFilter()
		{
			GuiManager.Instance.EndEncountFilter();
		}

		public static void CreateSystemMenu()
		{
			GuiManager.Instance.CreateSystemMenu();
		}

		public static void DestroySystemMenu()
		{
			GuiManager.Instance.DestroySystemMenu();
		}

		public static bool IsExistSystemMenu()
		{
			return GuiManager.Instance.IsExistSystemMenu();
		}

		public static void SetSystemMenuStatus(GuiSystemMenu.SystemStatus status)
		{
			GuiManager.Instance.SetSystemMenuStatus(status);
		}

		public static int GetSystemMenuResult(GuiSystemMenu.ResultKind kind)
		{
			return GuiManager.Instance.GetSystemMenuResult(kind);
		}

		public static void SetFieldMenuMode(GuiFieldMenu.Mode mode, bool blend)
		{
			GuiManager.Instance.SetFieldMenuMode(mode, blend);
		}

		public static GuiFieldMenu.Status GetFieldMenuStatus()
		{
			return GuiManager.Instance.GetFieldMenuStatus();
		}

		public static void ShowCinemaMessage(string strMessageId)
		{
			GuiManager.Instance.ShowCinemaMessage(strMessageId);
		}

		public static void HideCinemaMessage()
		{
			GuiManager.Instance.HideCinemaMessage();
		}

		public static void ShowCinemaChoice(string talkEventId)
		{
			GuiManager.Instance.ShowCinemaChoice(talkEventId);
		}

		public static void HideCinemaChoice()
		{
			GuiManager.Instance.HideCinemaChoice();
		}

		public static void AddTalkLog(string strMessageId)
		{
			GuiManager.Instance.AddTalkLog(strMessageId);
		}

		public static void ClearTalkLog()
		{
			GuiManager.Instance.ClearTalkLog();
		}

		public static void SetTalkLogPos(bool bIsBottom)
		{
			GuiManager.Instance.SetTalkLogPos(bIsBottom);
		}
	}
}
