using System;
using System.IO;
using GameServer;
using Ixrelin.Db;
using Ixrelin.Network;
using Xunit;
using DbApi = Ixrelin.Db.Api;

namespace Game.Tests.Jobs
{
	[Collection("Network")]
	public class FollowTests : IDisposable
	{
		readonly GameServerHost server = GameServerHost.Start(Path.Combine(AppContext.BaseDirectory, "no-files"), 0, 0, null, 0);

		public void Dispose()
		{
			server.Dispose();
		}

		IxrelinClient LoggedIn()
		{
			Guid user = Guid.NewGuid(), password = Guid.NewGuid();
			new IxrelinClient("127.0.0.1", server.GamePort, false).Register(user, password);
			Guid session = new IxrelinClient("127.0.0.1", server.GamePort, false).Login(user, password, "d", "g", "gl", "os");
			return new IxrelinClient("127.0.0.1", server.GamePort, false) { SessionId = session };
		}

		// The search screen's follow button: the found player (execFindPlayer) goes to the card, the
		// server is told (execFollow, execUnfollow), then SetFollow flips the bit the caption and
		// the next tap read (GuiOuterPlayerInfo `& 0x01`, GuiSearchID `& 1`, GuiFollowBase FRIEND).
		[Fact]
		public void FollowThenUnfollowFlipsTheBitTheScreensRead()
		{
			IxrelinClient other = LoggedIn(), me = LoggedIn();
			DbApi.SetFoundOuterPlayers(me.GetPlayers());
			string id = DbApi.GetFoundOuterPlayer()[0].userId;

			DbApi.SetFoundOuterPlayer(me.FindPlayer(id));
			var info = new GuiOuterPlayerInfo.GuiPlayerInfomation { OuterPlayer = DbManager.Instance._foundOuterPlayer };
			Assert.Equal(0, (byte)info.OuterPlayer.flags & 1);

			me.Follow(id);
			info.SetFollow(true);
			Assert.Equal(1, (byte)info.OuterPlayer.flags & 1);
			Assert.NotEqual(0, (int)(info.OuterPlayer.flags & DbManager.OuterPlayerFlag.FRIEND));
			Assert.Single(me.GetFollowing(0, 10));
			Assert.Single(other.GetFollowers(0, 10));
			// A new search shows the player as followed: the next tap unfollows.
			DbApi.SetFoundOuterPlayer(me.FindPlayer(id));
			Assert.Equal(1, (byte)DbManager.Instance._foundOuterPlayer.flags & 1);

			me.Unfollow(id);
			info.SetFollow(false);
			Assert.Equal(0, (byte)info.OuterPlayer.flags & 1);
			Assert.Empty(me.GetFollowing(0, 10));
		}
	}
}
