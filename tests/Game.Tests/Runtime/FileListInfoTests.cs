/*
 * Saves a local asset list to a temporary data directory, then reloads it with
 * First_AssetListCheck three ways: a good list, a broken list beside a _bak copy, and a broken
 * list alone.
 */
using System.IO;
using System.Reflection;
using Ixrelin.App;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("MainLoop statics")]
	public class FileListInfoTests
	{
		[Fact]
		public void LocalAssetListKeepsRevisionsTakesRealSizesAndPrefersTheBackup()
		{
			string dir = Path.Combine(Path.GetTempPath(), "rt-filelist-" + System.Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(dir + "Hash/ab");
			// Redirects MainLoop's private static data path so every list and asset file lands in
			// the temporary directory.
			typeof(MainLoop).GetField("dataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, dir);
			string savedKey = Api.AesKey;
			Api.AesKey = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(Ixrelin.Common.NativePlugin.getCryKey2(0)).Split(',')[1];
			try
			{
				var info = new FileListInfo();
				info.local.Add("Hash/ab/cd", new FileListNode { name = "Hash/ab/cd", revision = 7, size = 999 });
				info.local.Add("Hash/ab/ef", new FileListNode { name = "Hash/ab/ef", revision = 3, size = 5 });
				string plat = Api.GetPlatoformName(), list = dir + "assetList_hash" + plat + ".dat";
				File.WriteAllBytes(dir + "Hash/ab/cd" + plat + ".unity3d", new byte[10]);	// ef has no file on disk
				FileListInfo.ThreadSaveFileList(info);

				FileListInfo.first_local.Clear();
				FileListInfo.First_AssetListCheck();
				Assert.True(FileListInfo.finish_first_local);
				Assert.Single(FileListInfo.first_local);
				Assert.Equal(7u, FileListInfo.first_local["Hash/ab/cd"].revision);
				// The revision comes from the saved list, but the stored size 999 is replaced by
				// the 10 bytes found on disk, and ef is dropped since its file is missing.
				Assert.Equal(10, FileListInfo.first_local["Hash/ab/cd"].size);

				// An interrupted save leaves the last good list as "_bak": it wins over a broken list.
				File.Move(list, list + "_bak");
				// A 33-byte zero file takes the list's place, so only the backup can yield the
				// entry.
				File.WriteAllBytes(list, new byte[33]);
				FileListInfo.first_local.Clear();
				FileListInfo.First_AssetListCheck();
				Assert.Single(FileListInfo.first_local);

				// A list that does not decrypt to whole records is ignored.
				File.Delete(list + "_bak");
				FileListInfo.first_local.Clear();
				FileListInfo.First_AssetListCheck();
				Assert.Empty(FileListInfo.first_local);
				Directory.Delete(dir, true);
			}
			finally { Api.AesKey = savedKey; }
		}
	}
}
