// Stand-in for the game-services plug-in's signed-in client. No instance is handed out on this
// machine (PlayGamesPlatform.GetPlayGamesClient is null); the members are the ones the game calls.
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.Android
{
	public class AndroidClient
	{
		public string SnapshotBaseName { get; set; }

		public List<Achievement> GetAchievements()
		{
			return new List<Achievement>();
		}

		public string GetCurrentAccountName()
		{
			return null;
		}

		public void SignOut()
		{
		}
	}
}
