/*
 * Holds one sheet of skill rows, each carrying a record id and a short array of coefficients.
 * Register indexes the rows by id and joins a static list shared by all SkillSheet2 instances,
 * with a reference count. Static lookups search that list in registration order. SkillRecordRef
 * caches one lookup until Api.GetDsPackIndex() changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
	[Serializable]
	public class SkillSheet2 : DatasheetBase
	{
		[Serializable]
		public class SkillRecord
		{
			int _hash;
			[SerializeField]
			private string m939e4018f3084898c5984ea75ba2826c;
			[SerializeField]
			private short[] mc927ad0f032ade66329a70d859284604 = new short[3];
			private UInt16 getHash(int value)
			{
				return (UInt16)(((value & 0xffff) + (value >> 16))&0xffff);
			}
			public void init()
			{
				_hash = (int)this.GetHashCode();
			}
			public String GetRecordId() { return m939e4018f3084898c5984ea75ba2826c; }
			public void SetRecordId( String id ) { m939e4018f3084898c5984ea75ba2826c = id; }
			public Int16 GetCoefficient0() { return this.GetCoefficientAt( 0); }
			public Int16 GetCoefficient1() { return this.GetCoefficientAt( 1); }
			public Int16 GetCoefficient2() { return this.GetCoefficientAt( 2); }
			/// <summary>
			/// Out-of-range indexes return 0 instead of throwing. Example: with three coefficients,
			/// index 3 or -1 gives 0, and on a two-element array GetCoefficient2 also gives 0.
			/// </summary>
			public Int16 GetCoefficientAt(int index)
			{
				if( index < 0 || index >= mc927ad0f032ade66329a70d859284604.Length ) return 0;
				return mc927ad0f032ade66329a70d859284604[index];
			}
			public int GetCoefficientCount()
			{
				return mc927ad0f032ade66329a70d859284604.Length;
			}
		}
		public SkillRecord[] dataLines;

		#region Member variables
		 private int _refCounter; // 参照カウンター
		 private Dictionary<string, SkillRecord> _recordDic = new Dictionary<string, SkillRecord>();
		#endregion

		#region public Methods
	
		public SkillRecord FindRecord(string id)
		{
			SkillRecord record;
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
				 // A duplicate or null id throws here and leaves the index incomplete and the
				 // sheet unlisted.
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
				// The sheet stays listed and searchable until the number of Unregister calls
				// matches the number of Register calls.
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
		 static List<SkillSheet2> s_SheetList = new List<SkillSheet2>();
		
		/// <summary>
		/// Null or empty ids return null; otherwise the earliest registered sheet holding the id
		/// wins.
		/// </summary>
		public static SkillRecord Find(string id)
		{
			if( string.IsNullOrEmpty(id) ) return null;
		
			for (int i = 0; i < s_SheetList.Count; ++i)
			{
				SkillRecord record = s_SheetList[i].FindRecord(id);
				if (record != null) return record;

			}
			return null;
		}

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
		/// Lazy, in sheet registration order, with rows within a sheet in dictionary order.
		/// </summary>
		public static IEnumerable<SkillRecord> GetRecords()
		{
			for (int i=0; i<s_SheetList.Count; ++i)
			{
				foreach (KeyValuePair<string, SkillRecord> pair in s_SheetList[i]._recordDic)
				{
					yield return pair.Value;
				}
			}
			yield break;
		}
		#endregion

		public struct SkillRecordRef
		{
			private string m_id;
			private int m_dsPackIndex;
			private SkillRecord m_ds;
			public SkillRecordRef(string id)
			{
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}
			public SkillRecord GetData()
			{
				// Refetches when nothing is cached or the pack index differs; missing ids are
				// searched again on every call.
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
