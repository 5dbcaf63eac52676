/*
 * Keeps the rows of a serialized sheet in a per-instance id dictionary and answers lookups across
 * every registered sheet through static methods. Register rebuilds the dictionary from dataLines
 * and adds the sheet to a shared static list with a reference count. Unregister undoes that only
 * when the count falls back to one. Static Find searches the sheets in registration order, and
 * DataRecordRef caches its result until Api reports a different pack index. DataRecord exposes its
 * serialized values through getters, and its array getters return an empty string or zero when the
 * index is out of range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[System.Serializable]
	public class RecordSheet10 : DatasheetBase
	{
		/// <summary>
		/// Lazy handle to a record by id. Because it is a struct, the cached record and pack index
		/// are updated only in the copy GetData is called on. Calling it through a readonly field
		/// or a copied value repeats the lookup each time.
		/// </summary>
		public struct DataRecordRef
		{
			string m_id;
			int m_dsPackIndex;
			RecordSheet10.DataRecord m_ds;

			public DataRecordRef(string id)
			{
				m_id = id;
				// Minus one is a sentinel that makes the first GetData look up the record, along
				// with the null m_ds.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public RecordSheet10.DataRecord GetData()
			{
				// A lookup is redone when the cache is empty or the pack index has changed since
				// the last lookup. A miss is stored as null, so an unknown id is searched again on
				// every call.
				if (m_ds ==  null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = RecordSheet10.Find(m_id);
				}
				return m_ds;
			}
		}

		[System.Serializable]
		public class DataRecord
		{
			/// <summary>
			/// Set by init from the object's default hash code, not from any record content.
			/// </summary>
			int _hashCode;


			[UnityEngine.SerializeField]
			string macd029c64a92a6d2f35ab28eec794ef7;
			[UnityEngine.SerializeField]
			int m91d27b73770bda76e8d3054cb996ceca;
			[UnityEngine.SerializeField]
			int m75e16885f4afad75f9563eb384a250e2;
			[UnityEngine.SerializeField]
			string m3f0b2c8e40a08d250d519f054f078041;
			[UnityEngine.SerializeField]
			string mc41d87019277db6e1ac79eb86280de79;
			[UnityEngine.SerializeField]
			string m9b4c1cb25acf109bf5d36c4f6963bcc3;
			[UnityEngine.SerializeField]
			string m0d07d97ce1f8f0055a0222f66c58318f;
			[UnityEngine.SerializeField]
			string m691aff795c61e69ea9ce2fc472df038d;
			[UnityEngine.SerializeField]
			string mc420256e1220e2f75e66ecc113a74ccb;
			[UnityEngine.SerializeField]
			int m529d441d5c6f7acec2ca9d98663f19dc;
			[UnityEngine.SerializeField]
			int mf33429b2cf5960556b7233eafaba6479;
			[UnityEngine.SerializeField]
			int m70484ab35e0fa0c407520acc72b81f9f;
			[UnityEngine.SerializeField]
			int m287a2b4eb91cb85aec5522417320578d;
			[UnityEngine.SerializeField]
			int m0cf78727a1c5802f319badc2502d24f7;
			[UnityEngine.SerializeField]
			string m977f0d0ce478f95543dec4ee4856630c;
			[UnityEngine.SerializeField]
			string mad9d7ab051da3cd781580e06ff5629db;
			/// <summary>
			/// These arrays start at four or eight slots. Deserialized data can replace them with
			/// arrays of another length, so the Count methods report the current length.
			/// </summary>
			[UnityEngine.SerializeField]
			string[] md6316174a66fdb164e8c6a4ed7030b3b = new string[4];
			[UnityEngine.SerializeField]
			string[] mb2b257e9249a24fd2e94c446b133f1d0 = new string[4];
			[UnityEngine.SerializeField]
			string[] m63ffdf368a5d90a0b0e32198ce6d5414 = new string[4];
			[UnityEngine.SerializeField]
			string[] m486d74e906c052dabf63b2ae7955078a = new string[8];
			[UnityEngine.SerializeField]
			int[] mc3d20851068a2806992d2cf1569c5bac = new int[8];
			[UnityEngine.SerializeField]
			string[] m94b63acdba0b02e821eb9798db840c2b = new string[8];
			[UnityEngine.SerializeField]
			string[] maf773e8f12b8948ea16e3ab8d4cd40ba = new string[8];

		
			/// <summary>
			/// Folds the low and high 16 bits into a ushort. For example, 0x00030005 gives 5 + 3 =
			/// 8. The shift is arithmetic, so -1 gives 0xFFFF + (-1) = 0xFFFE.
			/// </summary>
			ushort getHash(int value)
			{
				return (ushort)(((value & 0x0000FFFF) + (value >> 16)) & 0xFFFF);
			}

			/// <summary>
			/// Called by Register on each row before the row is added to the dictionary.
			/// </summary>
			public void init()
			{
				_hashCode = base.GetHashCode();
			}
			
			public string GetId()
			{
				return macd029c64a92a6d2f35ab28eec794ef7;
			}

			
			/// <summary>
			/// Changing the id after Register does not re-key the dictionary, so lookups still use
			/// the old id.
			/// </summary>
			public void SetId(string id)
			{
				macd029c64a92a6d2f35ab28eec794ef7 = id;
			}
			
			public int GetLevel()
			{
				return m91d27b73770bda76e8d3054cb996ceca;
			}
			
			public int GetRank()
			{
				return m75e16885f4afad75f9563eb384a250e2;
			}
			
			public string GetName()
			{
				return m3f0b2c8e40a08d250d519f054f078041;
			}
			
			public string GetTitle()
			{
				return mc41d87019277db6e1ac79eb86280de79;
			}
			
			public string GetDescription()
			{
				return m9b4c1cb25acf109bf5d36c4f6963bcc3;
			}
			
			public string GetIconPath()
			{
				return m0d07d97ce1f8f0055a0222f66c58318f;
			}
			
			public string GetSoundPath()
			{
				return m691aff795c61e69ea9ce2fc472df038d;
			}
			
			public string GetTooltip()
			{
				return mc420256e1220e2f75e66ecc113a74ccb;
			}
			
			public int GetCost()
			{
				return m529d441d5c6f7acec2ca9d98663f19dc;
			}
			
			public int GetDuration()
			{
				return mf33429b2cf5960556b7233eafaba6479;
			}
			
			public int GetCooldown()
			{
				return m70484ab35e0fa0c407520acc72b81f9f;
			}
			
			public int GetAmount()
			{
				return m287a2b4eb91cb85aec5522417320578d;
			}
			
			public int GetCapacity()
			{
				return m0cf78727a1c5802f319badc2502d24f7;
			}
			
			public string GetLabel0()
			{
				return GetLabel(0);
			}
			
			public string GetAlias0()
			{
				return GetAlias(0);
			}
			
			public string GetLabel1()
			{
				return GetLabel(1);
			}
			
			public string GetAlias1()
			{
				return GetAlias(1);
			}
			
			public string GetLabel2()
			{
				return GetLabel(2);
			}
			
			public string GetAlias2()
			{
				return GetAlias(2);
			}
			
			public string GetLabel3()
			{
				return GetLabel(3);
			}
			
			public string GetAlias3()
			{
				return GetAlias(3);
			}
			
			public string GetCategory()
			{
				return m977f0d0ce478f95543dec4ee4856630c;
			}
			
			public string GetHint0()
			{
				return GetHint(0);
			}
			
			public string GetHint1()
			{
				return GetHint(1);
			}
			
			public string GetHint2()
			{
				return GetHint(2);
			}
			
			public string GetHint3()
			{
				return GetHint(3);
			}
			
			public string GetNotes()
			{
				return mad9d7ab051da3cd781580e06ff5629db;
			}
			
			public string GetKeyword0()
			{
				return GetKeyword(0);
			}
			
			public int GetScore0()
			{
				return GetScore(0);
			}
			
			public string GetCode0()
			{
				return GetCode(0);
			}
			
			public string GetKeyword1()
			{
				return GetKeyword(1);
			}
			
			public int GetScore1()
			{
				return GetScore(1);
			}
			
			public string GetCode1()
			{
				return GetCode(1);
			}
			
			public string GetKeyword2()
			{
				return GetKeyword(2);
			}
			
			public int GetScore2()
			{
				return GetScore(2);
			}
			
			public string GetCode2()
			{
				return GetCode(2);
			}
			
			public string GetKeyword3()
			{
				return GetKeyword(3);
			}
			
			public int GetScore3()
			{
				return GetScore(3);
			}
			
			public string GetCode3()
			{
				return GetCode(3);
			}
			
			public string GetKeyword4()
			{
				return GetKeyword(4);
			}
			
			public int GetScore4()
			{
				return GetScore(4);
			}
			
			public string GetCode4()
			{
				return GetCode(4);
			}
			
			public string GetKeyword5()
			{
				return GetKeyword(5);
			}
			
			public int GetScore5()
			{
				return GetScore(5);
			}
			
			public string GetCode5()
			{
				return GetCode(5);
			}
			
			public string GetKeyword6()
			{
				return GetKeyword(6);
			}
			
			public int GetScore6()
			{
				return GetScore(6);
			}
			
			public string GetCode6()
			{
				return GetCode(6);
			}
			
			public string GetKeyword7()
			{
				return GetKeyword(7);
			}
			
			public int GetScore7()
			{
				return GetScore(7);
			}
			
			public string GetCode7()
			{
				return GetCode(7);
			}
			
			public string GetLink0()
			{
				return GetLink(0);
			}
			
			public string GetLink1()
			{
				return GetLink(1);
			}
			
			public string GetLink2()
			{
				return GetLink(2);
			}
			
			public string GetLink3()
			{
				return GetLink(3);
			}
			
			public string GetLink4()
			{
				return GetLink(4);
			}
			
			public string GetLink5()
			{
				return GetLink(5);
			}
			
			public string GetLink6()
			{
				return GetLink(6);
			}
			
			public string GetLink7()
			{
				return GetLink(7);
			}
			
			/// <summary>
			/// Out-of-range indexes, negative or past the array length, return string.Empty instead
			/// of throwing. An in-range slot can still hold null if the serialized data left it
			/// empty.
			/// </summary>
			public string GetLabel(int index)
			{
				if( index < 0 || index >= md6316174a66fdb164e8c6a4ed7030b3b.Length )
				{
					return string.Empty;
				}
				return md6316174a66fdb164e8c6a4ed7030b3b[index];
			}
			
			public int CountLabels()
			{
				return md6316174a66fdb164e8c6a4ed7030b3b.Length;
			}
			
			public string GetAlias(int index)
			{
				if( index < 0 || index >= mb2b257e9249a24fd2e94c446b133f1d0.Length )
				{
					return string.Empty;
				}
				return mb2b257e9249a24fd2e94c446b133f1d0[index];
			}
			
			public int CountAliases()
			{
				return mb2b257e9249a24fd2e94c446b133f1d0.Length;
			}
			
			public string GetHint(int index)
			{
				if( index < 0 || index >= m63ffdf368a5d90a0b0e32198ce6d5414.Length )
				{
					return string.Empty;
				}
				return m63ffdf368a5d90a0b0e32198ce6d5414[index];
			}
			
			public int CountHints()
			{
				return m63ffdf368a5d90a0b0e32198ce6d5414.Length;
			}
			
			public string GetKeyword(int index)
			{
				if( index < 0 || index >= m486d74e906c052dabf63b2ae7955078a.Length )
				{
					return string.Empty;
				}
				return m486d74e906c052dabf63b2ae7955078a[index];
			}
			
			public int CountKeywords()
			{
				return m486d74e906c052dabf63b2ae7955078a.Length;
			}
			
			/// <summary>
			/// Unlike the string getters, an out-of-range index here returns 0. A caller cannot
			/// tell this apart from a stored zero.
			/// </summary>
			public int GetScore(int index)
			{
				if( index < 0 || index >= mc3d20851068a2806992d2cf1569c5bac.Length )
				{
					return 0;
				}
				return mc3d20851068a2806992d2cf1569c5bac[index];
			}
			
			public int CountScores()
			{
				return mc3d20851068a2806992d2cf1569c5bac.Length;
			}
			
			public string GetCode(int index)
			{
				if( index < 0 || index >= m94b63acdba0b02e821eb9798db840c2b.Length )
				{
					return string.Empty;
				}
				return m94b63acdba0b02e821eb9798db840c2b[index];
			}
			
			public int CountCodes()
			{
				return m94b63acdba0b02e821eb9798db840c2b.Length;
			}
			
			public string GetLink(int index)
			{
				if( index < 0 || index >= maf773e8f12b8948ea16e3ab8d4cd40ba.Length )
				{
					return string.Empty;
				}
				return maf773e8f12b8948ea16e3ab8d4cd40ba[index];
			}
			
			public int CountLinks()
			{
				return maf773e8f12b8948ea16e3ab8d4cd40ba.Length;
			}
		}

		[UnityEngine.SerializeField]
		public DataRecord[] dataLines;

		/// <summary>
		/// Counts how many times Register ran while the sheet was in s_SheetList. Unregister
		/// removes the sheet only when this is at most one.
		/// </summary>
		int _refCounter;
		/// <summary>
		/// Id-to-record index built by Register and emptied by Register and by the final
		/// Unregister.
		/// </summary>
		Dictionary<string, RecordSheet10.DataRecord> _recordDic = new Dictionary<string, RecordSheet10.DataRecord>();

		

		public RecordSheet10()
		{
			
		}

		/// <summary>
		/// Static list shared by all instances. Its order is registration order, which decides
		/// which sheet wins in Find when several sheets hold the same id.
		/// </summary>
		static List<RecordSheet10> s_SheetList = new List<RecordSheet10>();

		
		/// <summary>
		/// Returns null when the id is absent. A null id throws from TryGetValue, and static Find
		/// guards against that.
		/// </summary>
		public RecordSheet10.DataRecord find(string id)
		{
			RecordSheet10.DataRecord ret;
			_recordDic.TryGetValue(id, out ret);
			return ret;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		/// <summary>
		/// Each call clears and rebuilds the dictionary, even for a sheet already registered. If
		/// Add throws on a duplicate id, the list and the counter are left unchanged and the
		/// dictionary is left partly filled.
		/// </summary>
		public override void Register()
		{
			_recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
			}
			
			// The first registration adds the sheet and sets the count to 1. Each later call only
			// increments it, so the sheet appears in the list once.
			if (!s_SheetList.Contains(this))
			{
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				_refCounter += 1;
			}
		}

		/// <summary>
		/// Balances Register. With a count of 3, two calls only decrement it, and the third removes
		/// the sheet and clears its records. Calling it on a sheet that is not in the list does
		/// nothing.
		/// </summary>
		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter -= 1;
					return;
				}
				
				s_SheetList.Remove(this);
				_recordDic.Clear();
				_refCounter = 0;
			}
		}
		
		
		/// <summary>
		/// Null or empty ids return null before any dictionary is touched. Otherwise the first
		/// sheet in registration order holding the id wins, and null means no registered sheet has
		/// it.
		/// </summary>
		public static RecordSheet10.DataRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				RecordSheet10.DataRecord ret = s_SheetList[i].find(id);
				if (ret != null)
				{
					return ret;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Sums the dictionary sizes of all registered sheets, so an id present in two sheets is
		/// counted twice.
		/// </summary>
		public static int GetRecordNum()
		{
			int ret = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				ret += s_SheetList[i].getRecordNum();
			}
			return ret;
		}
		
		/// <summary>
		/// Lazy iterator over the sheets in registration order. Registering or unregistering a
		/// sheet mid-enumeration clears a dictionary, and that throws InvalidOperationException if
		/// the dictionary is being iterated.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<RecordSheet10.DataRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var data in s_SheetList[i]._recordDic)
				{
					yield return data.Value;
				}
			}
		}
		/// <summary>
		/// Priority of a map node (GetAmount); 0 is an ordinary node.
		/// </summary>
		public enum PriorityType
		{
			/// <summary>
			/// No member has the value 0, so a default PriorityType has no named member.
			/// </summary>
			ONLY = 1,
		}
	}
}
