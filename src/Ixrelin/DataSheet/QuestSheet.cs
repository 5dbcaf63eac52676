/*
 * Holds one sheet of quest rows that Unity deserializes into dataLines and indexes by record id.
 * Register rebuilds the index and joins a static list shared by all QuestSheet instances, counting
 * repeated registrations. Unregister leaves that list only when the count runs out. Static lookups
 * search the registered sheets in registration order. QuestRecordRef caches a single lookup keyed
 * to Api.GetDsPackIndex().
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class QuestSheet : DatasheetBase
	{
		/// <summary>
		/// One serialized row with a string record id and seventeen ints, each read through a plain
		/// getter; only the id can be set.
		/// </summary>
		[Serializable]
		public class QuestRecord
		{
			int _hash;
			[SerializeField]
			private string m95efeb3c462097fcc67e88ea581a9cb6;
			[SerializeField]
			private int m5523865783632bc4b9b89eb8b6a01943;
			[SerializeField]
			private int m28c61a67c3e8a6544fc5ba2f3e204f43;
			[SerializeField]
			private int m519e6ff5581c0171b188af6bded41e76;
			[SerializeField]
			private int mb1a456aff7159c7a17f548dc24402e87;
			[SerializeField]
			private int m8f9d9bb22e17f524bdbc3c5f878011f0;
			[SerializeField]
			private int m4e4c6507c5d8223d300937cdb60cbbfc;
			[SerializeField]
			private int mc78ccfa18b149b6d33cf6b172fc30a7e;
			[SerializeField]
			private int mb1e1b024eafcce60ce843c40ca5dc327;
			[SerializeField]
			private int mb8684f703a6ff011ba0dcb552fae46a7;
			[SerializeField]
			private int me8b1f9a3466d94deed016be32e37d6d8;
			[SerializeField]
			private int m9f85b9e3e931f386fa8c245a216089f0;
			[SerializeField]
			private int m082b9e0c6767a89e5d0ebeab9809a991;
			[SerializeField]
			private int m0e4ac83c0b2ac46f467b2eb67f765230;
			[SerializeField]
			private int m6a8f6b157896ad25eb0f845186919d90;
			[SerializeField]
			private int mabcb2bd29213f1a3e083a35007d5bd46;
			[SerializeField]
			private int mcecba1c6e267840da9689de5134afc3d;
			[SerializeField]
			private int m2c5b048ef7182a9d42c52992acb384e5;
			private UInt16 getHash(int value)
			{
				return (UInt16)(((value & 0xffff) + (value >> 16))&0xffff);
			}
			/// <summary>
			/// Stores this object's hash code in _hash; Register calls it for each row.
			/// </summary>
			public void init()
			{
				_hash = (int)this.GetHashCode();
			}
			public String GetRecordId() { return m95efeb3c462097fcc67e88ea581a9cb6; }
			public void SetRecordId( String id ) { m95efeb3c462097fcc67e88ea581a9cb6 = id; }
			public int GetNumber01() { return m5523865783632bc4b9b89eb8b6a01943; }
			public int GetNumber02() { return m28c61a67c3e8a6544fc5ba2f3e204f43; }
			public int GetNumber03() { return m519e6ff5581c0171b188af6bded41e76; }
			public int GetNumber04() { return mb1a456aff7159c7a17f548dc24402e87; }
			public int GetNumber05() { return m8f9d9bb22e17f524bdbc3c5f878011f0; }
			public int GetNumber06() { return m4e4c6507c5d8223d300937cdb60cbbfc; }
			public int GetNumber07() { return mc78ccfa18b149b6d33cf6b172fc30a7e; }
			public int GetNumber08() { return mb1e1b024eafcce60ce843c40ca5dc327; }
			public int GetNumber09() { return mb8684f703a6ff011ba0dcb552fae46a7; }
			public int GetNumber10() { return me8b1f9a3466d94deed016be32e37d6d8; }
			public int GetNumber11() { return m9f85b9e3e931f386fa8c245a216089f0; }
			public int GetNumber12() { return m082b9e0c6767a89e5d0ebeab9809a991; }
			public int GetNumber13() { return m0e4ac83c0b2ac46f467b2eb67f765230; }
			public int GetNumber14() { return m6a8f6b157896ad25eb0f845186919d90; }
			public int GetNumber15() { return mabcb2bd29213f1a3e083a35007d5bd46; }
			public int GetNumber16() { return mcecba1c6e267840da9689de5134afc3d; }
			public int GetNumber17() { return m2c5b048ef7182a9d42c52992acb384e5; }
		}
		/// <summary>
		/// Must be non-null with no null entries when Register runs.
		/// </summary>
		public QuestRecord[] dataLines;

		#region Member variables
		 private int _refCounter; // 参照カウンター
		 /// <summary>
		 /// Rebuilt by each Register and cleared by the final Unregister.
		 /// </summary>
		 private Dictionary<string, QuestRecord> _recordDic = new Dictionary<string, QuestRecord>();
		#endregion

		#region public Methods
	
		/// <summary>
		/// Unknown ids give null; a null id throws, so prefer the static Find when the id may be
		/// null.
		/// </summary>
		public QuestRecord FindRecord(string id)
		{
			QuestRecord record;
			_recordDic.TryGetValue(id, out record);
			return record;
		}
		
		public int getRecordNum()
		{
			return _recordDic.Count;
		}

		/*
			Public override Methods
		 */
		public override void Register()
		{
			// クリアしてから登録
			 _recordDic.Clear();
			for (int i = 0; i < dataLines.Length; ++i)
			{ 
				dataLines[i].init();
				 // A duplicate or null id makes Add throw partway through, and the sheet is then
				 // never added to s_SheetList.
				 _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
			}
			// カウンター調整
			if (!s_SheetList.Contains ( this ) ) 
			{
				s_SheetList.Add(this);
				 _refCounter = 1;
			} 
			else 
			{
				++ _refCounter;
			}
		}

		public override void Unregister()
		{
			// カウンター調整
			if (s_SheetList.Contains ( this ) ) 
			{
				// Example: after three Register calls, the first two Unregister calls only
				// decrement the counter (3→2→1); the third removes the sheet and empties its
				// index.
				if (_refCounter > 1) 
				{   // 自分が最後で無い場合
					-- _refCounter;
				} 
				else 
				{
					s_SheetList.Remove ( this ); // リストと自分の中身をクリア
					 _recordDic.Clear();  // 辞書もクリア
					 _refCounter = 0;
				}
			}
		}
		#endregion        

		#region static Methods
		 /// <summary>
		 /// Registration order here decides which sheet answers first in Find.
		 /// </summary>
		 static List<QuestSheet> s_SheetList = new List<QuestSheet>();
		
		/// <summary>
		/// Null or empty ids return null at once. Otherwise the first registered sheet that
		/// contains the id supplies the record.
		/// </summary>
		public static QuestRecord Find(string id)
		{
			if( string.IsNullOrEmpty(id) ) return null;
		
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				QuestRecord record = s_SheetList[i].FindRecord(id);
				if (record != null) return record;

			}
			return null;
		}

		/// <summary>
		/// Ids repeated across sheets are counted once for each sheet that holds them.
		/// </summary>
		public static int GetRecordNum()
		{
			int sum = 0;
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				sum += s_SheetList[i].getRecordNum();
			}
			return sum;
		}
		/// <summary>
		/// Enumerates lazily, sheet by sheet in list order, with each sheet's rows in dictionary
		/// order.
		/// </summary>
		public static IEnumerable<QuestRecord> GetRecords()
		{
			for (int i=0; i<s_SheetList.Count; ++i)
			{
				foreach (KeyValuePair<string, QuestRecord> pair in s_SheetList[i]._recordDic)
				{
					yield return pair.Value;
				}
			}
			yield break;
		}
		#endregion

		/// <summary>
		/// The cached record lives inside each struct copy, so copies do not share what another
		/// copy has fetched.
		/// </summary>
		public struct QuestRecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private QuestRecord m_ds;
			public QuestRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
			public QuestRecord GetData()
			{
				// A null cache or a changed pack index triggers a new Find; a failed lookup leaves
				// m_ds null and is retried on the next call.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}
	}
}
