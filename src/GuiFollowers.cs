/*
 * Follower-list variant of GuiFollowBase. It supplies the request that loads followers, the
 * DbManager array it reads back, the title id, a hidden follow count, and the FollowerList menu
 * mode.
 */
using Ixrelin.Gui;
using Ixrelin.App;
using Ixrelin.Network;
using Ixrelin.Db;

public class GuiFollowers : GuiFollowBase 
{
	protected override uint _UpdateFollowList()
	{
		// Clears the social timer and then queues a main async command that runs the list-players
		// call for "Followers" with the parameters 0 and 100. The value returned is the uint that
		// AddMainAsyncCommand gives back.
		NetworkManager.clearSocialTime();
		return Ixrelin.App.Api.AddMainAsyncCommand(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execOriginalCommandCoordinate),
		                               new NetworkManager.OriginalCommandArg(new AsyncCommandManager.AsyncCommandCallBack(NetworkManager.execListPlayers),
		                                                                     new NetworkManager.ListPlayersParams("Followers", 0u, 100u)));
	}
	
	protected override DbManager.OuterPlayer[] _Players
	{
		get
		{
			// Reads the follower array from DbManager on every access.
			return DbManager.Instance._followersOuterPlayers;
		}
	}

	protected override string _GetTitleTextId()
	{
		return "$main_info_056";
	}
	protected override bool _IsShowFollowCount()
	{
		return false;
	}
	
	protected override Ixrelin.Gui.GuiManager.MenuMode _GetMenuMode()
	{
		return GuiManager.MenuMode.FollowerList;
	}

}
