// Stand-in for the game-services plug-in's achievement record: the fields the game reads.
namespace GooglePlayGames.BasicApi
{
	public class Achievement
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public bool IsUnlocked { get; set; }
		public bool IsRevealed { get; set; }
		public int TotalSteps { get; set; }
	}
}
