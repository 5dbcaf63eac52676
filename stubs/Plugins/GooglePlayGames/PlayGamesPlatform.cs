// Stand-in for the platform game-services plug-in. This machine has no game services: nobody is
// signed in, there are no achievements, and the cloud save slots can be neither read nor written.
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform s_Instance = new PlayGamesPlatform();
		private readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

		public static PlayGamesPlatform Instance
		{
			get { return s_Instance; }
		}

		public ILocalUser localUser
		{
			get { return m_LocalUser; }
		}

		/// <summary>
		/// The signed-in client; null, as nobody signs in.
		/// </summary>
		public AndroidClient GetPlayGamesClient()
		{
			return null;
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievement[0]);
			}
		}

		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			if (callback != null)
			{
				callback(new IAchievementDescription[0]);
			}
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public void ShowAchievementsUI()
		{
		}

		public void LoadState(int slot, OnStateLoadedListener listener)
		{
			listener.OnStateLoaded(false, slot, null);
		}

		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
		{
			listener.OnStateSaved(false, slot);
		}
	}
}
