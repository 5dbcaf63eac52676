/*
 * Extracts selected files from a single pack file whose header is an Int32 entry count followed by
 * 40-byte entries of an Int64 size and a 32-character key, with each entry's data stored back to
 * back in entry order after the header. UnpackAssets derives a key from each requested path and
 * scans the header to find each entry's offset. It copies matching entries via writeToFile to
 * paths under rootPath, then deletes the pack.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Ixrelin.Loader
{
	class AssetUnpacker
	{
		/// <summary>
		/// インデックスで指定したアセットを書き出します
		/// </summary>
		/// <param name="bw"></param>
		/// <param name="br"></param>
		/// <param name="startAddress"></param>
		/// <param name="assetSize"></param>
		private static void writeToFile(BinaryWriter bw, BinaryReader br, long startAddress, long assetSize)
		{
			// 何回かに分けて書き出す
			byte[] bArray = new byte[1024];
			br.BaseStream.Position = startAddress;

			// Copies in chunks of up to 1024 bytes; a read of zero bytes ends the copy early,
			// leaving the output short.
			for (long i = 0; i < assetSize; )
			{
				// 配列の容量がこれ以上なければ書き出さない
				int bmax = bArray.Length;
				if (assetSize - i < bmax) bmax = (int)(assetSize - i);

				int read = br.Read(bArray, 0, System.Math.Min(bArray.Length, (int)(assetSize - i)));
				// 0バイト以下＝ファイルは破損？途中でとめる
				if (read < 1)
					break;
				bw.Write(bArray, 0, read);
				i += read;
				startAddress = 0;
			}
		}
		
		/// <summary>
		/// 指定したパスからアセットを解凍して取り出します 
		/// </summary>
		/// <param name="rootPath"></param>
		/// <param name="packPath"></param>
		/// <param name="unpackAssets"></param>
		public static void UnpackAssets(string rootPath, string packPath, List<string> unpackAssets)
		{
			// 書き出したいパスの検索テーブルを作る
			List<int> indexList = new List<int>();
			List<string> outFileList = new List<string>();
			List<long> startAddressList = new List<long>();
			List<long> assetSizeList = new List<long>();
			List<string> hashList = new List<string>();
			for (int j = 0; j < unpackAssets.Count; j++)
			{
				// The key is the second and third path segments joined, taken before the first
				// underscore, e.g. "a/bc/de_1.dat" gives "bcde"; a path with fewer than three
				// segments throws.
				string s2 = unpackAssets[j].Split('_')[0];
				s2 = s2.Replace('\\', '/');
				string[] split = s2.Split('/');
				string key = split[1] + split[2];
				
				hashList.Add(key);
			}

			// アセットパック
			string sourcePath = System.IO.Path.Combine(rootPath, packPath);
			FileInfo sourceFile = new FileInfo(sourcePath);

			// パックを開く
			using (BinaryReader br = new BinaryReader(sourceFile.OpenRead()))
			{
				// 最初がインデックス数
				int indexCount = br.ReadInt32();

				//アセットデータの位置
				long currentAddress = 4 + 40 * indexCount;

				// ヘッダ情報を読む
				for (int j = 0; j < indexCount; j++)
				{
					// 32バイトのハッシュまで読み込む
					long assetSize = br.ReadInt64();
					// The 40-byte entry size holds only if the 32 characters are single-byte under
					// the reader's default UTF-8 encoding.
					string key = new string(br.ReadChars(32));

					if (hashList.Contains(key))
					{
						indexList.Add(j);

						// 見つかったファイル名のインデックス
						int hashIndex = hashList.IndexOf(key);
						outFileList.Add(unpackAssets[hashIndex]);
					}

					// Offsets are recorded for every entry, matched or not, since later data
					// positions depend on all earlier sizes.
					startAddressList.Add(currentAddress);
					assetSizeList.Add(assetSize);

					//次のアセットデータの位置を計算
					currentAddress += assetSize;
				}

				for (int j = 0; j < indexList.Count; j++)
				{
					int index = indexList[j];
					string s = outFileList[j];

					long startAddress = startAddressList[index];
					long assetSize = assetSizeList[index];

					// 書き出す先のパスを作成
					string outPath = System.IO.Path.Combine(rootPath, s);
					FileInfo outFile = new FileInfo(outPath);

					if (!Directory.Exists(outFile.DirectoryName))
						Directory.CreateDirectory(outFile.DirectoryName);
					// FileMode.Create replaces an existing file of the same name.
					using (BinaryWriter bw = new BinaryWriter(outFile.Open(FileMode.Create, FileAccess.Write)))
					{
						writeToFile(bw, br, startAddress, assetSize);
					}
				}
			}
			
			// パック自体は削除
			try
			{
				// Runs after the reader is disposed, so the pack is no longer held open; a failed
				// delete is ignored.
				sourceFile.Delete();
			}
			catch { };
		}
		
	}
}
