// Stand-in for the game-services plug-in's turn-based match (named by a delegate only).
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class TurnBasedMatch
	{
	}
}
