/*
 * Turns serialized record arrays into id lookups shared by every registered sheet. Register
 * indexes a sheet's dataLines by record id and adds the sheet to a static list with a reference
 * count, and Unregister undoes that once the count runs out. The static Find, GetRecordNum and
 * GetRecords work only on sheets in that list, searched in registration order. SheetRecordRef
 * keeps the result of a Find and repeats the lookup when Api.GetDsPackIndex returns a different
 * value. SheetRecord holds scalar fields plus four parallel per-slot arrays, read through
 * bounds-checked accessors.
 */
namespace Ixrelin.DataSheet
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class ConfigSheet : DatasheetBase
	{
		/// <summary>
		/// Serialized source rows; they can be found by id only after Register has indexed them.
		/// </summary>
		public SheetRecord[] dataLines;

		/// <summary>
		/// Returns null for an unknown id, because TryGetValue leaves the out value at its default;
		/// a null id makes the dictionary throw, which the static Find avoids by checking first.
		/// </summary>
		public SheetRecord FindRecord(string id)
		{
			SheetRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public override void Register()
		{
			// Clearing first lets a sheet be registered again without duplicate-key errors; Add
			// still throws if two rows in this sheet share an id, but the same id in two different
			// sheets is allowed.
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i) 
			{
				dataLines[i].CacheHashCode();
				_recordDic.Add(dataLines[i].GetRecordId(), dataLines[i] );
			}
			// A sheet that is already listed only has its count raised, so it stays in the list
			// once and Find never scans it twice.
			if( !s_SheetList.Contains(this) )
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}else{
				_refCounter++;
			}
		}
		/// <summary>
		/// Must be called as many times as Register: after two Registers, the first Unregister
		/// drops the count from 2 to 1 and the second removes the sheet and empties its index; a
		/// sheet that is not listed is ignored.
		/// </summary>
		public override void Unregister()
		{
			if( s_SheetList.Contains(this) )
			{
				if( _refCounter > 1 )
				{
					_refCounter--;
				}
				else
				{
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}
		private int _refCounter;
		/// <summary>
		/// Shared by all instances; its order is registration order, which decides which sheet wins
		/// in Find.
		/// </summary>
		private static List<ConfigSheet> s_SheetList = new List<ConfigSheet>();
		private Dictionary<string,SheetRecord> _recordDic = new Dictionary<string,SheetRecord>();
		/// <summary>
		/// Null or empty ids return null at once; otherwise the sheets are scanned in order and the
		/// first hit is returned, so a sheet registered earlier hides a later sheet's row with the
		/// same id.
		/// </summary>
		public static SheetRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id)) return null;
			for (int i = 0; i < s_SheetList.Count; ++i) {
				var r = s_SheetList[i].FindRecord(id);
				if( r != null ) return r;
			}
			return null;
		}

		/// <summary>
		/// Sums each sheet's index size, so an id present in two sheets is counted twice.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; ++i) {
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}

		/// <summary>
		/// Runs lazily, sheet by sheet; registering or unregistering a sheet while this is being
		/// enumerated changes its dictionary, and the dictionary's enumerator then throws.
		/// </summary>
		public static IEnumerable<SheetRecord> GetRecords()
		{
			for(int j=0; j < s_SheetList.Count; j++)
			{
			foreach(KeyValuePair<string,SheetRecord> pair in s_SheetList[j]._recordDic)
			{
				yield return pair.Value;
			}
			}
		}
		/// <summary>
		/// Being a struct, GetData writes its cache into whichever copy it is called on, so a copy,
		/// such as the one made for a readonly field, does not keep the cached record.
		/// </summary>
		public struct SheetRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			SheetRecord m_ds;
			public SheetRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
			public SheetRecord GetData()
			{
				// Looks up again when nothing is cached or the pack index has changed; a missing
				// id leaves m_ds null, so every call repeats the search until the id appears.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex ()) 
				{
					m_dsPackIndex = Api.GetDsPackIndex ();
					m_ds = ConfigSheet.Find(m_id);
				}
				return m_ds;
			}
		}

		[Serializable]
		public class SheetRecord
		{
			public SheetRecord()
			{
			}
			/// <summary>
			/// Folds 32 bits into 16 by adding the low half to the arithmetic-shifted high half:
			/// 0x00030005 gives 5 + 3 = 8, and -1 gives 0xFFFF + (-1) = 0xFFFE.
			/// </summary>
			ushort getHash(int value)
			{
				return (ushort)(((value & 0xFFFF) + (value >> 16)) & 0xFFFF);
			}

			/// <summary>
			/// Stores whatever GetHashCode returns at the moment Register indexes the record.
			/// </summary>
			public void CacheHashCode()
			{
				cachedHash = GetHashCode();
			}
			private int cachedHash = 0;
			
			[UnityEngine.SerializeField]
			string recordId;
			public string GetRecordId()
			{
				return recordId;
			}

			public void SetRecordId(string id)
			{
				recordId = id;
			}
			
			[UnityEngine.SerializeField]
			int level;
			public int GetLevel()
			{
				return level;
			}
			
			[UnityEngine.SerializeField]
			int rank;
			public int GetRank()
			{
				return rank;
			}
			
			[UnityEngine.SerializeField]
			int weight;
			public int GetWeight()
			{
				return weight;
			}


			
			/// <summary>
			/// Slot i of labels, notes, keys and scores belongs together; the arrays are
			/// serialized, so their length comes from the data and may differ from 24.
			/// </summary>
			[UnityEngine.SerializeField]
			string[] labels = new string[24];
			/// <summary>
			/// Each numbered accessor forwards to the matching At method, so a shorter array yields
			/// an empty string or 0 for the missing slots instead of throwing.
			/// </summary>
			public string GetLabel0()
			{
				return GetLabelAt(0);
			}
			public string GetNote0()
			{
				return GetNoteAt(0);
			}
			public string GetKey0()
			{
				return GetKeyAt(0);
			}
			public int GetScore0()
			{
				return GetScoreAt(0);
			}

			public string GetLabel1()
			{
				return GetLabelAt(1);
			}
			public string GetNote1()
			{
				return GetNoteAt(1);
			}
			public string GetKey1()
			{
				return GetKeyAt(1);
			}
			public int GetScore1()
			{
				return GetScoreAt(1);
			}

			public string GetLabel2()
			{
				return GetLabelAt(2);
			}
			public string GetNote2()
			{
				return GetNoteAt(2);
			}
			public string GetKey2()
			{
				return GetKeyAt(2);
			}
			public int GetScore2()
			{
				return GetScoreAt(2);
			}

			public string GetLabel3()
			{
				return GetLabelAt(3);
			}
			public string GetNote3()
			{
				return GetNoteAt(3);
			}
			public string GetKey3()
			{
				return GetKeyAt(3);
			}
			public int GetScore3()
			{
				return GetScoreAt(3);
			}

			public string GetLabel4()
			{
				return GetLabelAt(4);
			}
			public string GetNote4()
			{
				return GetNoteAt(4);
			}
			public string GetKey4()
			{
				return GetKeyAt(4);
			}
			public int GetScore4()
			{
				return GetScoreAt(4);
			}

			public string GetLabel5()
			{
				return GetLabelAt(5);
			}
			public string GetNote5()
			{
				return GetNoteAt(5);
			}
			public string GetKey5()
			{
				return GetKeyAt(5);
			}
			public int GetScore5()
			{
				return GetScoreAt(5);
			}

			public string GetLabel6()
			{
				return GetLabelAt(6);
			}
			public string GetNote6()
			{
				return GetNoteAt(6);
			}
			public string GetKey6()
			{
				return GetKeyAt(6);
			}
			public int GetScore6()
			{
				return GetScoreAt(6);
			}

			public string GetLabel7()
			{
				return GetLabelAt(7);
			}
			public string GetNote7()
			{
				return GetNoteAt(7);
			}
			public string GetKey7()
			{
				return GetKeyAt(7);
			}
			public int GetScore7()
			{
				return GetScoreAt(7);
			}

			public string GetLabel8()
			{
				return GetLabelAt(8);
			}
			public string GetNote8()
			{
				return GetNoteAt(8);
			}
			public string GetKey8()
			{
				return GetKeyAt(8);
			}
			public int GetScore8()
			{
				return GetScoreAt(8);
			}

			public string GetLabel9()
			{
				return GetLabelAt(9);
			}
			public string GetNote9()
			{
				return GetNoteAt(9);
			}
			public string GetKey9()
			{
				return GetKeyAt(9);
			}
			public int GetScore9()
			{
				return GetScoreAt(9);
			}

			public string GetLabel10()
			{
				return GetLabelAt(10);
			}
			public string GetNote10()
			{
				return GetNoteAt(10);
			}
			public string GetKey10()
			{
				return GetKeyAt(10);
			}
			public int GetScore10()
			{
				return GetScoreAt(10);
			}

			public string GetLabel11()
			{
				return GetLabelAt(11);
			}
			public string GetNote11()
			{
				return GetNoteAt(11);
			}
			public string GetKey11()
			{
				return GetKeyAt(11);
			}
			public int GetScore11()
			{
				return GetScoreAt(11);
			}

			public string GetLabel12()
			{
				return GetLabelAt(12);
			}
			public string GetNote12()
			{
				return GetNoteAt(12);
			}
			public string GetKey12()
			{
				return GetKeyAt(12);
			}
			public int GetScore12()
			{
				return GetScoreAt(12);
			}

			public string GetLabel13()
			{
				return GetLabelAt(13);
			}
			public string GetNote13()
			{
				return GetNoteAt(13);
			}
			public string GetKey13()
			{
				return GetKeyAt(13);
			}
			public int GetScore13()
			{
				return GetScoreAt(13);
			}

			public string GetLabel14()
			{
				return GetLabelAt(14);
			}
			public string GetNote14()
			{
				return GetNoteAt(14);
			}
			public string GetKey14()
			{
				return GetKeyAt(14);
			}
			public int GetScore14()
			{
				return GetScoreAt(14);
			}

			public string GetLabel15()
			{
				return GetLabelAt(15);
			}
			public string GetNote15()
			{
				return GetNoteAt(15);
			}
			public string GetKey15()
			{
				return GetKeyAt(15);
			}
			public int GetScore15()
			{
				return GetScoreAt(15);
			}

			public string GetLabel16()
			{
				return GetLabelAt(16);
			}
			public string GetNote16()
			{
				return GetNoteAt(16);
			}
			public string GetKey16()
			{
				return GetKeyAt(16);
			}
			public int GetScore16()
			{
				return GetScoreAt(16);
			}

			public string GetLabel17()
			{
				return GetLabelAt(17);
			}
			public string GetNote17()
			{
				return GetNoteAt(17);
			}
			public string GetKey17()
			{
				return GetKeyAt(17);
			}
			public int GetScore17()
			{
				return GetScoreAt(17);
			}

			public string GetLabel18()
			{
				return GetLabelAt(18);
			}
			public string GetNote18()
			{
				return GetNoteAt(18);
			}
			public string GetKey18()
			{
				return GetKeyAt(18);
			}
			public int GetScore18()
			{
				return GetScoreAt(18);
			}

			public string GetLabel19()
			{
				return GetLabelAt(19);
			}
			public string GetNote19()
			{
				return GetNoteAt(19);
			}
			public string GetKey19()
			{
				return GetKeyAt(19);
			}
			public int GetScore19()
			{
				return GetScoreAt(19);
			}

			public string GetLabel20()
			{
				return GetLabelAt(20);
			}
			public string GetNote20()
			{
				return GetNoteAt(20);
			}
			public string GetKey20()
			{
				return GetKeyAt(20);
			}
			public int GetScore20()
			{
				return GetScoreAt(20);
			}

			public string GetLabel21()
			{
				return GetLabelAt(21);
			}
			public string GetNote21()
			{
				return GetNoteAt(21);
			}
			public string GetKey21()
			{
				return GetKeyAt(21);
			}
			public int GetScore21()
			{
				return GetScoreAt(21);
			}

			public string GetLabel22()
			{
				return GetLabelAt(22);
			}
			public string GetNote22()
			{
				return GetNoteAt(22);
			}
			public string GetKey22()
			{
				return GetKeyAt(22);
			}
			public int GetScore22()
			{
				return GetScoreAt(22);
			}

			public string GetLabel23()
			{
				return GetLabelAt(23);
			}
			public string GetNote23()
			{
				return GetNoteAt(23);
			}
			public string GetKey23()
			{
				return GetKeyAt(23);
			}
			public int GetScore23()
			{
				return GetScoreAt(23);
			}
			public string GetLabelAt(int index)
			{
				// Index 24 on a 24-entry array returns string.Empty; an in-range slot may still
				// hold null if the data left it unset.
				if (index < 0 || index >= labels.Length) return string.Empty;
				return labels[index];
			}
			/// <summary>
			/// Gives the array length, counting empty or null slots too.
			/// </summary>
			public int CountLabels()
			{
				return labels.Length;
			}
			[UnityEngine.SerializeField]
			string[] notes = new string[24];
			public string GetNoteAt(int index)
			{
				// Same bounds rule as GetLabelAt: out-of-range indexes return string.Empty.
				if (index < 0 || index >= notes.Length) return string.Empty;
				return notes[index];
			}
			public int CountNotes()
			{
				return notes.Length;
			}
			[UnityEngine.SerializeField]
			string[] keys = new string[24];
			public string GetKeyAt(int index)
			{
				// Same bounds rule as GetLabelAt: out-of-range indexes return string.Empty.
				if (index < 0 || index >= keys.Length) return string.Empty;
				return keys[index];
			}
			public int CountKeys()
			{
				return keys.Length;
			}
			[UnityEngine.SerializeField]
			int[] scores = new int[24];
			public int GetScoreAt(int index)
			{
				// Out-of-range indexes return 0, which cannot be told apart from a stored score of
				// 0.
				if (index < 0 || index >= scores.Length) return 0;
				return scores[index];
			}
			public int CountScores()
			{
				return scores.Length;
			}
		}
	}
}
