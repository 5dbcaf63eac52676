/*
 * Fills the shared follow screen with the players the user follows, refreshed by a "Following"
 * list request capped by the resident FollowerMax value (default 30), with the follow count shown.
 */
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiFollowing : GuiFollowBase
{
	protected override DbManager.OuterPlayer[] _Players
	{
		get { return DbManager.Instance._followingOuterPlayers; }
	}

	/// <summary>
	/// Clears the social time before queuing the request; the base class polls the returned task
	/// id.
	/// </summary>
	protected override uint _UpdateFollowList()
	{
		Ixrelin.Network.NetworkManager.clearSocialTime();

		int maxCnt = Ixrelin.Field.Api.GetResidentInteger("FollowerMax", 30);
		return Ixrelin.App.Api.AddMainAsyncCommand(Ixrelin.Network.NetworkManager.execOriginalCommandCoordinate, new Ixrelin.Network.NetworkManager.OriginalCommandArg(Ixrelin.Network.NetworkManager.execListPlayers, new Ixrelin.Network.NetworkManager.ListPlayersParams("Following", 0, (uint)maxCnt)));
	}

	protected override string _GetTitleTextId()
	{
		return "$main_info_033";
	}

	protected override bool _IsShowFollowCount()
	{
		return true;
	}

	protected override GuiManager.MenuMode _GetMenuMode()
	{
		return GuiManager.MenuMode.FollowList;
	}
}
