/*
 * Builds an id-to-record dictionary from the serialized dataLines when a sheet is registered, and
 * keeps each registered ItemSheet7 in one static list that the static Find, GetRecordNum and
 * GetRecords search. Records are visible only after Register, and a sheet leaves the list once
 * Unregister has run as many times as Register. ItemRef holds one looked-up record and reloads it
 * when Api.GetDsPackIndex changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet {
	[System.Serializable]
	public class ItemSheet7 : DatasheetBase {
		[System.Serializable]
		public class ItemRecord {
			private int _hash;		//哈希值

			[UnityEngine.SerializeField]
			private string mc040b974c277539e5a49c87800d2342b;		//Id
			[UnityEngine.SerializeField]
			private int me0f2d4aff11e0d2ecc10e9256c4ff21a;		//ZhuangBeiZhongLei
			[UnityEngine.SerializeField]
			private string m1964c5426a98d240644f6db28dd9b8ea;		//name
			[UnityEngine.SerializeField]
			private string m24fec5f8514f898a88cf4f58052f0683;		//Icon
			[UnityEngine.SerializeField]
			private float m6c98e10c7a60e589580a2e3b0ffa5f69;		//height
			[UnityEngine.SerializeField]
			private float m9108da7f8cd6023c64078943bf327de0;		//width

			/// <summary>
			/// The addition binds before the mask, so 0x00030005 gives (5 + 3) &amp; 0xFFFF = 8.
			/// </summary>
			private UInt16 getHash(Int32 value) {
				return (UInt16)((value & 0xFFFF) + (value >> 16) & 0xFFFF);
			}

			public void init() {
				_hash = this.GetHashCode();
				}

			public string GetRecordId() {		//Id
				return mc040b974c277539e5a49c87800d2342b;
			}

			public void SetRecordId(string id) {
				this.mc040b974c277539e5a49c87800d2342b = id;
			}

			public int GetAmount() {		//ZhuangBeiZhongLei
				return me0f2d4aff11e0d2ecc10e9256c4ff21a;
			}

			public string GetCategory() {		//name
				return m1964c5426a98d240644f6db28dd9b8ea;
			}

			public string GetDescription() {		//Icon
				return m24fec5f8514f898a88cf4f58052f0683;
			}

			public float GetWeight() {		//height
				return m6c98e10c7a60e589580a2e3b0ffa5f69;
			}

			public float GetPrice() {		//width
				return m9108da7f8cd6023c64078943bf327de0;
			}
		}


		public ItemRecord[] dataLines;

		private Dictionary<string, ItemRecord> _recordDic = new Dictionary<string, ItemRecord>();	//string 是唯一ID
		private int		_refCounter = 0;	//被引用次数, 0表示没有被引用 1表示被引用一次

		/// <summary>
		/// 构造函数
		/// </summary>
		public ItemSheet7() { }		//构造函数

		/// <summary>
		/// 已经注册的表列表
		/// </summary>
		static List<ItemSheet7> s_SheetList = new List<ItemSheet7>();


		/// <summary>
		/// 返回指定ID的记录
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ItemRecord find(string id) {
			ItemRecord dataLine;
			// An absent id leaves dataLine null; a null id makes TryGetValue throw
			// ArgumentNullException.
			_recordDic.TryGetValue(id, out dataLine);
			return dataLine;
		}

		/// <summary>
		/// 获取当前记录数
		/// </summary>
		/// <returns></returns>
		public int getRecordNum() {
			return _recordDic.Count;
		}

		#region Method_Register_Unregiste

		/// <summary>
		/// 注册当前表单到全局静态管理列表
		/// </summary>
		public override void Register() {
			// Clearing first lets a repeated Register rebuild the same sheet. Add still throws on
			// a duplicate or null id inside dataLines, before the list and the count are touched.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i) {
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}

			if (s_SheetList.Contains(this) == false) {
				s_SheetList.Add(this);
				_refCounter = 1;
			} else {
				++_refCounter;
			}
		}

		public override void Unregister() {
			if (s_SheetList.Contains(this)) {
				// Two Register calls give a count of 2. The first Unregister drops it to 1 and
				// keeps the records, and the second removes the sheet and empties its dictionary.
				if (_refCounter > 1) {
					--_refCounter;
				} else {
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		 #endregion


		#region Static_Operator	静态操作

		/// <summary>
		/// 查找指定ID的记录
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static ItemRecord Find(string id) {
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			// Sheets are searched in registration order, so the earliest registered sheet holding
			// an id wins.
			for (int i = 0; i < s_SheetList.Count; ++i) {
				ItemRecord dataLine = s_SheetList[i].find(id);
				if (dataLine != null) {
					return dataLine;
				}
			}
			return null;
		}

		public static int GetRecordNum() {
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i) {
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}

		public struct ItemRef {
			string m_id;
			int m_dsPackIndex;
			ItemRecord m_ds;

			public ItemRef(string id) {
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public ItemRecord GetData() {
				// A null m_ds also triggers a lookup, so an id that is not found is searched again
				// on every call.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = ItemSheet7.Find(m_id);
				}
				return m_ds;
			}
		}

		public static IEnumerable<ItemRecord> GetRecords() {
			for (int i = 0; i < s_SheetList.Count; ++i) {
				// The dictionaries are read only as the caller iterates.
				foreach (var line in s_SheetList[i]._recordDic) {
					yield return line.Value;
				}
			}
		}

		 #endregion
	}
}
