/*
 * Holds label rows that Register copies from dataLines into a dictionary keyed by record id. Every
 * registered LabelSheet2 sits in a static list shared by all instances, so the static Find,
 * GetRecordNum and GetRecords answer across all loaded sheets. LabelRef resolves its id lazily
 * through Find.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet {
	[System.Serializable]
	public class LabelSheet2 : DatasheetBase {
		[System.Serializable]
		public class LabelRecord {
			private int _hash;		//哈希值

			[UnityEngine.SerializeField]
			private string m691d2f29ef152c7bf0ec39e54c2f5a49;		//FXid
			[UnityEngine.SerializeField]
			private string m0aef1f6d71d26eb1f80c4cb0afc6f0fa;		//_name
			[UnityEngine.SerializeField]
			private short mf3fa55bc8bd700be53a2c2bdac4a7f2a;		//_useType

			private UInt16 getHash(Int32 value) {
				return (UInt16)((value & 0xFFFF) + (value >> 16) & 0xFFFF);
			}

			/// <summary>
			/// Stores the record's own GetHashCode value; Register calls this on each row before
			/// indexing it.
			/// </summary>
			public void init() {
				_hash = this.GetHashCode();
				}

			public string GetRecordId() {		//FXid
				return m691d2f29ef152c7bf0ec39e54c2f5a49;
			}

			public void SetRecordId(string id) {
				this.m691d2f29ef152c7bf0ec39e54c2f5a49 = id;
			}

			public string GetLabel() {		//_name
				return m0aef1f6d71d26eb1f80c4cb0afc6f0fa;
			}

			public short GetRank() {		//_useType
				return mf3fa55bc8bd700be53a2c2bdac4a7f2a;
			}
		}


		public LabelRecord[] dataLines;

		private Dictionary<string, LabelRecord> _recordDic = new Dictionary<string, LabelRecord>();	//string 是唯一ID
		private int		_refCounter = 0;	//被引用次数, 0表示没有被引用 1表示被引用一次

		/// <summary>
		/// 构造函数
		/// </summary>
		public LabelSheet2() { }		//构造函数

		/// <summary>
		/// 已经注册的表列表
		/// </summary>
		static List<LabelSheet2> s_SheetList = new List<LabelSheet2>();


		/// <summary>
		/// 返回指定ID的记录
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public LabelRecord find(string id) {
			LabelRecord dataLine;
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
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i) {
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}

			// The first registration sets the count to 1. Later ones on an instance already in the
			// list only add to it, after the dictionary has been rebuilt.
			if (s_SheetList.Contains(this) == false) {
				s_SheetList.Add(this);
				_refCounter = 1;
			} else {
				++_refCounter;
			}
		}

		public override void Unregister() {
			// A sheet that is not in the list is left untouched, so an extra Unregister does
			// nothing.
			if (s_SheetList.Contains(this)) {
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
		public static LabelRecord Find(string id) {
			// Returns null for a null or empty id before any dictionary is asked, since a null key
			// would throw in find.
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; ++i) {
				LabelRecord dataLine = s_SheetList[i].find(id);
				if (dataLine != null) {
					return dataLine;
				}
			}
			return null;
		}

		public static int GetRecordNum() {
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i) {
				// An id present in two registered sheets is counted once per sheet.
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}

		public struct LabelRef {
			string m_id;
			int m_dsPackIndex;
			LabelRecord m_ds;

			public LabelRef(string id) {
				m_id = id;
				// -1 marks that no pack index has been seen yet; m_ds starting null already forces
				// the first GetData to call Find.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public LabelRecord GetData() {
				// Because LabelRef is a struct, the refreshed cache is written into whichever copy
				// GetData is called on, and calling it on a copy leaves the original uncached.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = LabelSheet2.Find(m_id);
				}
				return m_ds;
			}
		}

		public static IEnumerable<LabelRecord> GetRecords() {
			for (int i = 0; i < s_SheetList.Count; ++i) {
				// Changing this dictionary while the loop is suspended, for example by Register or
				// Unregister on the same sheet, makes the next MoveNext throw
				// InvalidOperationException.
				foreach (var line in s_SheetList[i]._recordDic) {
					yield return line.Value;
				}
			}
		}

		 #endregion
	}
}
