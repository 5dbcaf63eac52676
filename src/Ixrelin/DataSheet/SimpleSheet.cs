/*
 * Registers serialized sheets of records that each hold an id, a quantity and a description, and
 * resolves ids across all registered sheets. Register builds a per-sheet id dictionary and
 * reference-counts the sheet in a shared static list. Unregister removes the sheet only when its
 * last registration is released. The static lookups search the list in registration order.
 * SimpleRecordRef caches a lookup until Api reports a new pack index.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Ixrelin.DataSheet
{
	[Serializable]
	public class SimpleSheet : DatasheetBase
	{
		public SimpleSheet.SimpleRecord[] dataLines;

		private Dictionary <string, SimpleSheet.SimpleRecord> _recordDic = new Dictionary<string, SimpleSheet.SimpleRecord> ();
		private static List<SimpleSheet> s_SheetList = new List<SimpleSheet> ();
		private int _refCounter = 0;


		public SimpleSheet.SimpleRecord FindRecord (string id) {
			SimpleSheet.SimpleRecord target;
			_recordDic.TryGetValue (id, out target);
			return target;
		}
		public int getRecordNum () {
			return _recordDic.Count;
		}

		public override void Register ()
		{
			// The dictionary is rebuilt on each call. A duplicate or null record id makes Add
			// throw before the sheet joins the list.
			_recordDic.Clear ();
			for (int i = 0; i < dataLines.Length; i++) {
				dataLines [i].init ();
				_recordDic.Add (dataLines [i].GetRecordId(), dataLines [i]);
			}

			if (!s_SheetList.Contains (this)) {
				s_SheetList.Add (this);
				_refCounter = 1;
			} else {
				_refCounter++;
			}
		}

		public override void Unregister ()
		{
			// A sheet registered n times leaves the list only on the nth Unregister.
			if (s_SheetList.Contains (this)) {
				if (_refCounter > 1) {
					_refCounter--;
				} else {
					s_SheetList.Remove (this);
					_recordDic.Clear ();
					_refCounter = 0;
				}
			}
		}

		//
		// Static
		//

		public static SimpleSheet.SimpleRecord Find (string id) {
			if (string.IsNullOrEmpty (id)) {
				return null;
			}
			// Sheets are searched in registration order, and the first sheet holding the id wins.
			for (int i = 0; i < s_SheetList.Count; i++) {
				SimpleSheet.SimpleRecord target = s_SheetList[i].FindRecord (id);
				if (target != null) {
					return target;
				}
			}
			return null;
		}
		public static int GetRecordNum () {
			int sum = 0;
			for (int i = 0; i < s_SheetList.Count; i++) {
				sum += s_SheetList[i].getRecordNum ();
			}
			return sum;
		}
		public static IEnumerable<SimpleSheet.SimpleRecord> GetRecords () {
			for (int i = 0; i < s_SheetList.Count; i++) {
				foreach (KeyValuePair<string, SimpleSheet.SimpleRecord> pair in s_SheetList[i]._recordDic) {
					yield return pair.Value;
				}
			}
		}

		public struct SimpleRecordRef {
			private string m_id;
			private int m_dsPackIndex;
			private SimpleSheet.SimpleRecord m_ds;
			public SimpleRecordRef (string id) {
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
			public SimpleSheet.SimpleRecord GetData () {
				// A struct copy keeps its own cache. A null result is searched again each call,
				// and so is any change of pack index.
				if (m_ds == null || m_dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex ()) {
					m_dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex ();
					m_ds = SimpleSheet.Find (m_id);
				}
				return m_ds;
			}
		}

		[Serializable]
		public class SimpleRecord {
			

			[SerializeField]
			string recordId;
			[SerializeField]
			int quantity;
			[SerializeField]
			string description;

			int _hash;


			ushort getHash (int value) {
				return (ushort)((value & 0xffff) + (value >> 16) & 0xffff);
			}
			public void init () {
				
				_hash = GetHashCode ();
			}
			public string GetRecordId () {
				return recordId;
			}
			public void SetRecordId (string id) {
				this.recordId = id;
			}
			/// <summary>
			/// Both getters return the serialized values unchanged; description may be null.
			/// </summary>
			public int GetQuantity () {
				return quantity;
			}
			public string GetDescription () {
				return description;
			}
		}



	}
}
