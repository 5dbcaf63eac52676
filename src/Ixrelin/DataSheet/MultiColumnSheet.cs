/*
 * Keeps a registry of serialized sheets whose records each hold an id, two string columns and
 * three int columns, so records can be looked up by id across every registered sheet. Register
 * builds a sheet's id dictionary from dataLines and adds the sheet to a shared static list with a
 * reference count. Unregister undoes this only when the count falls back to one. The static Find,
 * GetRecordNum and GetRecords read that shared list in registration order. MultiColumnRecordRef
 * caches a Find result and repeats the lookup when Api reports a different pack index.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace Ixrelin.DataSheet
{
	[Serializable]
	public class MultiColumnSheet : DatasheetBase
	{
		public MultiColumnRecord[] dataLines;

		/// <summary>
		/// Built by Register and emptied by the last Unregister, so FindRecord returns null for
		/// every id while the sheet is not registered.
		/// </summary>
		private Dictionary <string, MultiColumnRecord> _recordDic = new Dictionary<string, MultiColumnRecord> ();
		/// <summary>
		/// Shared by all instances; its order decides which sheet wins when two sheets hold the
		/// same id.
		/// </summary>
		private static List<MultiColumnSheet> s_SheetList = new List<MultiColumnSheet> ();
		/// <summary>
		/// How many Register calls are still open for this sheet: 1 after the first, and so on up.
		/// </summary>
		private int _refCounter = 0;


		/// <summary>
		/// TryGetValue leaves target null for an unknown id; a null id throws, which the static
		/// Find avoids by checking first.
		/// </summary>
		public MultiColumnRecord FindRecord (string id) {
			MultiColumnRecord target;
			_recordDic.TryGetValue (id, out target);
			return target;
		}
		public int getRecordNum () {
			return _recordDic.Count;
		}

		/// <summary>
		/// The dictionary is rebuilt on every call, even a repeat one, so edits to dataLines show
		/// up after the next Register. Dictionary.Add throws on a duplicate or null record id, and
		/// then the sheet is not added to the list.
		/// </summary>
		public override void Register ()
		{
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

		/// <summary>
		/// Does nothing for a sheet that is not registered. Two Register calls need two Unregister
		/// calls: the first takes the count from 2 to 1 and the second removes the sheet and clears
		/// its records.
		/// </summary>
		public override void Unregister ()
		{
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

		public static MultiColumnRecord Find (string id) {
			// Null or empty ids give null before any sheet is searched, so FindRecord never sees a
			// null key.
			if (string.IsNullOrEmpty (id)) {
				return null;
			}
			// Stops at the first match, so if sheets registered in the order X then Y both hold id
			// "a", X's record is returned.
			for (int i = 0; i < s_SheetList.Count; i++) {
				MultiColumnRecord target = s_SheetList[i].FindRecord (id);
				if (target != null) {
					return target;
				}
			}
			return null;
		}
		/// <summary>
		/// Adds up the dictionary sizes, so the total counts distinct ids per sheet and counts an
		/// id twice when two sheets share it.
		/// </summary>
		public static int GetRecordNum () {
			int sum = 0;
			for (int i = 0; i < s_SheetList.Count; i++) {
				sum += s_SheetList[i].getRecordNum ();
			}
			return sum;
		}
		/// <summary>
		/// The sequence is lazy and reads the live dictionaries, so a Register or Unregister during
		/// the loop changes what it yields, and clearing the dictionary being enumerated makes the
		/// enumerator throw.
		/// </summary>
		public static IEnumerable<MultiColumnRecord> GetRecords () {
			for (int i = 0; i < s_SheetList.Count; i++) {
				foreach (KeyValuePair<string, MultiColumnRecord> pair in s_SheetList[i]._recordDic) {
					yield return pair.Value;
				}
			}
		}

		/// <summary>
		/// Because this is a struct, the cached record and pack index are stored only in the copy
		/// GetData is called on. A copy that is then thrown away keeps no cache.
		/// </summary>
		public struct MultiColumnRecordRef {
			private string m_id;
			private int m_dsPackIndex;
			private MultiColumnRecord m_ds;
			public MultiColumnRecordRef (string id) {
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
			public MultiColumnRecord GetData () {
				// A null cache triggers a new search, so a missing id is searched again on every
				// call. For example, a pack index change from 0 to 1 also forces a new Find and
				// updates the cache.
				if (m_ds == null || m_dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex ()) {
					m_dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex ();
					m_ds = MultiColumnSheet.Find (m_id);
				}
				return m_ds;
			}
		}

		[Serializable]
		public class MultiColumnRecord {
			

			/// <summary>
			/// Each of the five column arrays starts at length 16, but serialized data can give
			/// them other lengths. Readers should use the Count methods and not assume 16.
			/// </summary>
			[SerializeField]
			string recordId;
			[SerializeField]
			string[] stringsA = new string[16];
			[SerializeField]
			string[] stringsB = new string[16];
			[SerializeField]
			int[] intsA = new int[16];
			[SerializeField]
			int[] intsB = new int[16];
			[SerializeField]
			int[] intsC = new int[16];

			int _hash;


			ushort getHash (int value) {
				return (ushort)((value & 0xffff) + (value >> 16) & 0xffff);
			}
			/// <summary>
			/// Register calls this on each record before indexing it by id.
			/// </summary>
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
			/// The numbered getters all go through the Read methods, so GetIntC15 on a shorter
			/// intsC returns 0 and does not throw.
			/// </summary>
			public string GetStringA0 () {
				return ReadStringA (0);
			}
			public string GetStringB0 () {
				return ReadStringB (0);
			}
			public int GetIntA0 () {
				return ReadIntA (0);
			}
			public int GetIntB0 () {
				return ReadIntB (0);
			}
			public int GetIntC0 () {
				return ReadIntC (0);
			}
			public string GetStringA1 () {
				return ReadStringA (1);
			}
			public string GetStringB1 () {
				return ReadStringB (1);
			}
			public int GetIntA1 () {
				return ReadIntA (1);
			}
			public int GetIntB1 () {
				return ReadIntB (1);
			}
			public int GetIntC1 () {
				return ReadIntC (1);
			}
			public string GetStringA2 () {
				return ReadStringA (2);
			}
			public string GetStringB2 () {
				return ReadStringB (2);
			}
			public int GetIntA2 () {
				return ReadIntA (2);
			}
			public int GetIntB2 () {
				return ReadIntB (2);
			}
			public int GetIntC2 () {
				return ReadIntC (2);
			}
			public string GetStringA3 () {
				return ReadStringA (3);
			}
			public string GetStringB3 () {
				return ReadStringB (3);
			}
			public int GetIntA3 () {
				return ReadIntA (3);
			}
			public int GetIntB3 () {
				return ReadIntB (3);
			}
			public int GetIntC3 () {
				return ReadIntC (3);
			}
			public string GetStringA4 () {
				return ReadStringA (4);
			}
			public string GetStringB4 () {
				return ReadStringB (4);
			}
			public int GetIntA4 () {
				return ReadIntA (4);
			}
			public int GetIntB4 () {
				return ReadIntB (4);
			}
			public int GetIntC4 () {
				return ReadIntC (4);
			}
			public string GetStringA5 () {
				return ReadStringA (5);
			}
			public string GetStringB5 () {
				return ReadStringB (5);
			}
			public int GetIntA5 () {
				return ReadIntA (5);
			}
			public int GetIntB5 () {
				return ReadIntB (5);
			}
			public int GetIntC5 () {
				return ReadIntC (5);
			}
			public string GetStringA6 () {
				return ReadStringA (6);
			}
			public string GetStringB6 () {
				return ReadStringB (6);
			}
			public int GetIntA6 () {
				return ReadIntA (6);
			}
			public int GetIntB6 () {
				return ReadIntB (6);
			}
			public int GetIntC6 () {
				return ReadIntC (6);
			}
			public string GetStringA7 () {
				return ReadStringA (7);
			}
			public string GetStringB7 () {
				return ReadStringB (7);
			}
			public int GetIntA7 () {
				return ReadIntA (7);
			}
			public int GetIntB7 () {
				return ReadIntB (7);
			}
			public int GetIntC7 () {
				return ReadIntC (7);
			}
			public string GetStringA8 () {
				return ReadStringA (8);
			}
			public string GetStringB8 () {
				return ReadStringB (8);
			}
			public int GetIntA8 () {
				return ReadIntA (8);
			}
			public int GetIntB8 () {
				return ReadIntB (8);
			}
			public int GetIntC8 () {
				return ReadIntC (8);
			}
			public string GetStringA9 () {
				return ReadStringA (9);
			}
			public string GetStringB9 () {
				return ReadStringB (9);
			}
			public int GetIntA9 () {
				return ReadIntA (9);
			}
			public int GetIntB9 () {
				return ReadIntB (9);
			}
			public int GetIntC9 () {
				return ReadIntC (9);
			}
			public string GetStringA10 () {
				return ReadStringA (10);
			}
			public string GetStringB10 () {
				return ReadStringB (10);
			}
			public int GetIntA10 () {
				return ReadIntA (10);
			}
			public int GetIntB10 () {
				return ReadIntB (10);
			}
			public int GetIntC10 () {
				return ReadIntC (10);
			}
			public string GetStringA11 () {
				return ReadStringA (11);
			}
			public string GetStringB11 () {
				return ReadStringB (11);
			}
			public int GetIntA11 () {
				return ReadIntA (11);
			}
			public int GetIntB11 () {
				return ReadIntB (11);
			}
			public int GetIntC11 () {
				return ReadIntC (11);
			}
			public string GetStringA12 () {
				return ReadStringA (12);
			}
			public string GetStringB12 () {
				return ReadStringB (12);
			}
			public int GetIntA12 () {
				return ReadIntA (12);
			}
			public int GetIntB12 () {
				return ReadIntB (12);
			}
			public int GetIntC12 () {
				return ReadIntC (12);
			}
			public string GetStringA13 () {
				return ReadStringA (13);
			}
			public string GetStringB13 () {
				return ReadStringB (13);
			}
			public int GetIntA13 () {
				return ReadIntA (13);
			}
			public int GetIntB13 () {
				return ReadIntB (13);
			}
			public int GetIntC13 () {
				return ReadIntC (13);
			}
			public string GetStringA14 () {
				return ReadStringA (14);
			}
			public string GetStringB14 () {
				return ReadStringB (14);
			}
			public int GetIntA14 () {
				return ReadIntA (14);
			}
			public int GetIntB14 () {
				return ReadIntB (14);
			}
			public int GetIntC14 () {
				return ReadIntC (14);
			}
			public string GetStringA15 () {
				return ReadStringA (15);
			}
			public string GetStringB15 () {
				return ReadStringB (15);
			}
			public int GetIntA15 () {
				return ReadIntA (15);
			}
			public int GetIntB15 () {
				return ReadIntB (15);
			}
			public int GetIntC15 () {
				return ReadIntC (15);
			}
			/// <summary>
			/// A negative or too-large index returns string.Empty, while a null element stored in
			/// range is returned as null.
			/// </summary>
			public string ReadStringA (int index) {
				if (0 > index || index >= stringsA.Length) {
					return string.Empty;
				}
				return stringsA [index];
			}
			public int CountStringA () {
				return stringsA.Length;
			}
			public string ReadStringB (int index) {
				if (0 > index || index >= stringsB.Length) {
					return string.Empty;
				}
				return stringsB [index];
			}
			public int CountStringB () {
				return stringsB.Length;
			}
			/// <summary>
			/// An index out of range gives 0, so a stored 0 cannot be told apart from a missing
			/// column.
			/// </summary>
			public int ReadIntA (int index) {
				if (0 > index || index >= intsA.Length) {
					return 0;
				}
				return intsA [index];
			}
			public int CountIntA () {
				return intsA.Length;
			}
			public int ReadIntB (int index) {
				if (0 > index || index >= intsB.Length) {
					return 0;
				}
				return intsB [index];
			}
			public int CountIntB () {
				return intsB.Length;
			}
			public int ReadIntC (int index) {
				if (0 > index || index >= intsC.Length) {
					return 0;
				}
				return intsC [index];
			}
			public int CountIntC () {
				return intsC.Length;
			}
			/// <summary>
			/// Returns the same value as CountStringA.
			/// </summary>
			public int CountStringsA() { return CountStringA(); }
		}



	}
}
