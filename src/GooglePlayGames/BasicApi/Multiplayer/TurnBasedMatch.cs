/*
 * Callback signatures for delivering a match or an invitation, each with a flag, and for
 * transforming byte buffers.
 */
namespace GooglePlayGames.BasicApi.Multiplayer {
	public delegate void MatchDelegate (TurnBasedMatch match, bool shouldAutoLaunch);
}

namespace GooglePlayGames.BasicApi {
	public delegate void InvitationReceivedDelegate (Multiplayer.Invitation invitation, bool shouldAutoAccept);
	public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
