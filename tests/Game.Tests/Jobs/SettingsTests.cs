using System.Reflection;
using Ixrelin.Db;
using Ixrelin.Sound;
using Xunit;
using DbApi = Ixrelin.Db.Api;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class SettingsTests
	{
		static float PlayerVolume(SoundManager.SoundCategory category)
		{
			var volumes = (float[])typeof(SoundManager).GetField("m_customVolumeList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundManager.Instance);
			return volumes[(int)category];
		}

		// What the settings screen sets is written to the client2 save and read back from it: the
		// volumes (and loading hands them to the sound engine as the player's volumes), the
		// mail auto-delete, camera, stamina and language choices, and the server's day, which
		// becomes the client's last day (the once-a-day notices compare the two).
		[Fact]
		public void SettingsComeBackFromTheClient2Save()
		{
			DbManager db = DbManager.Instance;
			byte[] before = db.SaveClientSaveData2();
			ushort serverDay = db._lastDay;
			try
			{
				DbApi.SetBgmVolume(0.25f);
				DbApi.SetSeVolume(0.5f);
				DbApi.SetVoiceVolume(0.75f);
				DbApi.SetAutoMailDelete(false);
				DbApi.SetBattleCameraHrzRotReverse(true);
				DbApi.SetPayStamina(true);
				DbApi.SetSelectLang("us");
				DbApi.SetSelectVoice("jp");
				db._lastDay = 123;
				byte[] save = db.SaveClientSaveData2();

				DbApi.SetBgmVolume(1f);
				DbApi.SetSeVolume(1f);
				DbApi.SetVoiceVolume(1f);
				DbApi.SetAutoMailDelete(true);
				DbApi.SetBattleCameraHrzRotReverse(false);
				DbApi.SetPayStamina(false);
				DbApi.SetSelectLang("");
				DbApi.SetSelectVoice("");
				db.LoadClientSaveData2(save);

				Assert.Equal((0.25f, 0.5f, 0.75f), (DbApi.GetBgmVolume(), DbApi.GetSeVolume(), DbApi.GetVoiceVolume()));
				Assert.Equal((false, true, true), (DbApi.GetAutoMailDelete(), DbApi.GetBattleCameraHrzRotReverse(), DbApi.IsPayStamina()));
				Assert.Equal(("us", "jp"), (DbApi.GetSelectLang(), DbApi.GetSelectVoice()));
				Assert.Equal((ushort)123, DbApi.GetClientLastDay());
				Assert.Equal(0.25f, PlayerVolume(SoundManager.SoundCategory.Bgm));
				Assert.Equal(0.5f, PlayerVolume(SoundManager.SoundCategory.Gui));
				Assert.Equal(0.75f, PlayerVolume(SoundManager.SoundCategory.Voice));
			}
			finally
			{
				db._lastDay = serverDay;
				db.LoadClientSaveData2(before);
			}
		}
	}
}
