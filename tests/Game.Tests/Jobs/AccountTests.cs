using Ixrelin.Db;
using Xunit;
using DbApi = Ixrelin.Db.Api;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class AccountTests
	{
		// The user id screen shows the id in groups of four and the invitation code made from it:
		// "MVIC" and twelve characters of the 48-bit id after Encrypt48 (multiply, rotate by 27,
		// XOR, multiply, modulo 2^48), each nibble offset by five times its place in a 34-letter
		// alphabet. Worked out by hand from DbManager.Encrypt48: 0123456789ab -> 9b280d8e2f21
		// -> MVICAHDPL55G9SJN; the neighbouring id 0123456789ac -> 77a18bcd2dac -> MVIC8DLHU39F9QSZ.
		[Fact]
		public void UserIdScreenShowsTheIdAndItsInvitationCode()
		{
			DbManager db = DbManager.Instance;
			string saved = db._userId;
			try
			{
				db._userId = "0123456789ab";
				Assert.Equal("0123 － 4567 － 89ab", DbApi.GetUserIdAutoHyphen());
				Assert.Equal("MVICAHDPL55G9SJN", DbApi.GetInvitationCode());
				db._userId = "0123456789ac";
				Assert.Equal("MVIC8DLHU39F9QSZ", DbApi.GetInvitationCode());
				db._userId = "000000000000";
				Assert.Equal("MVIC1CCQ1738HHVN", DbApi.GetInvitationCode());
			}
			finally
			{
				db._userId = saved;
			}
		}
	}
}
