/*
 * Keeps rows that each hold an id and eight float values, which Register indexes by id. Registered
 * StatSheet4 instances share one static list that the static lookups walk in registration order.
 * Registration is reference-counted per instance, and StatRef caches a found record per
 * Api.GetDsPackIndex value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet {
	[System.Serializable]
	public class StatSheet4 : DatasheetBase {
		[System.Serializable]
		public class StatRecord {
			private int _hash;		//哈希值

			[UnityEngine.SerializeField]
			private string m052ab3941aa5175b133204e29962f981;		//key
			[UnityEngine.SerializeField]
			private float m04d1bce671ba9d8bbf05d67951cfa875;		//x轴到屏幕左边的距离比
			[UnityEngine.SerializeField]
			private float m2e8faa0d910797be1fbb739e8613abc3;		//y轴到屏幕底边的距离比
			[UnityEngine.SerializeField]
			private float m88c5a70e14b83b020d276cf796dfc191;		//舞台的长对应我现在的长度比
			[UnityEngine.SerializeField]
			private float m830519031c5c6b17cef6334a0769e730;		//舞台的宽对应我现在的宽度比
			[UnityEngine.SerializeField]
			private float m3aa4d454b346c31c46eda72276833927;		//缩放
			[UnityEngine.SerializeField]
			private float m8439e1ef0ba511cbf019c7a7eed99186;		//x轴旋转
			[UnityEngine.SerializeField]
			private float m82f46a13e3f278a4da92202f5a819898;		//y轴旋转
			[UnityEngine.SerializeField]
			private float m5d09d4b56a41fc8c2190790af1ed6415;		//z轴旋转

			/// <summary>
			/// The arithmetic shift keeps the sign, so -1 gives (0xFFFF + -1) &amp; 0xFFFF =
			/// 0xFFFE.
			/// </summary>
			private UInt16 getHash(Int32 value) {
				return (UInt16)((value & 0xFFFF) + (value >> 16) & 0xFFFF);
			}

			public void init() {
				_hash = this.GetHashCode();
				}

			public string GetRecordId() {		//key
				return m052ab3941aa5175b133204e29962f981;
			}

			public void SetRecordId(string id) {
				this.m052ab3941aa5175b133204e29962f981 = id;
			}

			/// <summary>
			/// GetValue1 to GetValue8 return the eight float fields in the order they are declared.
			/// </summary>
			public float GetValue1() {		//x轴到屏幕左边的距离比
				return m04d1bce671ba9d8bbf05d67951cfa875;
			}

			public float GetValue2() {		//y轴到屏幕底边的距离比
				return m2e8faa0d910797be1fbb739e8613abc3;
			}

			public float GetValue3() {		//舞台的长对应我现在的长度比
				return m88c5a70e14b83b020d276cf796dfc191;
			}

			public float GetValue4() {		//舞台的宽对应我现在的宽度比
				return m830519031c5c6b17cef6334a0769e730;
			}

			public float GetValue5() {		//缩放
				return m3aa4d454b346c31c46eda72276833927;
			}

			public float GetValue6() {		//x轴旋转
				return m8439e1ef0ba511cbf019c7a7eed99186;
			}

			public float GetValue7() {		//y轴旋转
				return m82f46a13e3f278a4da92202f5a819898;
			}

			public float GetValue8() {		//z轴旋转
				return m5d09d4b56a41fc8c2190790af1ed6415;
			}
		}


		public StatRecord[] dataLines;

		private Dictionary<string, StatRecord> _recordDic = new Dictionary<string, StatRecord>();	//string 是唯一ID
		private int		_refCounter = 0;	//被引用次数, 0表示没有被引用 1表示被引用一次

		/// <summary>
		/// 构造函数
		/// </summary>
		public StatSheet4() { }		//构造函数

		/// <summary>
		/// 已经注册的表列表
		/// </summary>
		static List<StatSheet4> s_SheetList = new List<StatSheet4>();


		/// <summary>
		/// 返回指定ID的记录
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public StatRecord find(string id) {
			StatRecord dataLine;
			// Looks up within this one sheet only; the static Find calls it for each listed sheet.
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
			// A null dataLines throws NullReferenceException here, after the dictionary has
			// already been cleared.
			for (int i = 0; i < dataLines.Length; ++i) {
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}

			if (s_SheetList.Contains(this) == false) {
				// A newly listed sheet starts at one reference, and its rows become reachable
				// through the static methods from here on.
				s_SheetList.Add(this);
				_refCounter = 1;
			} else {
				++_refCounter;
			}
		}

		public override void Unregister() {
			if (s_SheetList.Contains(this)) {
				// Only the last Unregister matching a Register clears the dictionary and drops the
				// sheet, so records stay findable while any registration remains.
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
		public static StatRecord Find(string id) {
			// Null or empty ids return null at once. Otherwise the first listed sheet holding the
			// id supplies the record.
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; ++i) {
				StatRecord dataLine = s_SheetList[i].find(id);
				if (dataLine != null) {
					return dataLine;
				}
			}
			return null;
		}

		public static int GetRecordNum() {
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i) {
				// Adds each sheet's dictionary size, so the total is 0 when no sheet is
				// registered.
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}

		public struct StatRef {
			string m_id;
			int m_dsPackIndex;
			StatRecord m_ds;

			public StatRef(string id) {
				m_id = id;
				// With -1 stored and m_ds null, the first GetData always calls Find.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public StatRecord GetData() {
				// The pack index is read again on every call. When it differs from the stored one,
				// or nothing was found before, the record is looked up again through Find.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = StatSheet4.Find(m_id);
				}
				return m_ds;
			}
		}

		public static IEnumerable<StatRecord> GetRecords() {
			for (int i = 0; i < s_SheetList.Count; ++i) {
				// Records are yielded sheet by sheet in list order. The order inside one sheet
				// follows the dictionary's enumeration and is not fixed.
				foreach (var line in s_SheetList[i]._recordDic) {
					yield return line.Value;
				}
			}
		}

		 #endregion
	}
}
