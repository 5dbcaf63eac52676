/*
 * Describes entries of a file list and a container for them. A FileListNode may carry split parts
 * in packs, and its reported size is either its own or the sum of those parts. DsFileListInfo maps
 * string keys to nodes and holds static strings shared by every instance.
 */
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Renderer;

namespace Ixrelin.App
{
	public class FileListNode
	{
		// ファイル名
		public string name;
		// パック情報
		public string pack;
		// リビジョン
		public uint revision;
		// サイズ
		public int size;
		// 常駐フラグ
		public bool resident;
		// 管理フラグ
		public bool management;
		// タッチフラグ
		public bool touch;
		// 事前処理コード
		public int predata;
		// 分割情報
		public List<FileListNode> packs;
		
		// パック情報が存在するか
		public bool IsPackData ()
		{
			return (packs != null && packs.Count >= 1) ? true : false;
		}
		
		// サイズの取得
		public int GetDataSize ()
		{
			// Sums the parts only when there are two or more, e.g. parts of 100 and 50 give 150;
			// with exactly one part, the node's own size is returned.
			if (packs != null && packs.Count > 1) {
				int data_size = 0;
				for (int i = 0; i < packs.Count; i++) {
					data_size += packs [i].size;
				}
				return data_size;
			}
			return size;
		}
	}

	// キャッシュ情報
	public class DsFileListInfo
	{
		public Dictionary<string,FileListNode> server = new Dictionary<string, FileListNode> ();
		public bool success = true;

		/// <summary>
		/// Static, so a single value is shared across all instances.
		/// </summary>
		public static string ds_resident = string.Empty;
		public static string ds_region = string.Empty;
		public static string text_resident = string.Empty;
		public static string text_service_resident = string.Empty;
		public static string text_region = string.Empty;
		public static string last_text_region = string.Empty;
	}
}
