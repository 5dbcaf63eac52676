// Stand-in for the game-services plug-in's multiplayer invitation (named by a delegate only).
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}
}
