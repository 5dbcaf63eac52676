/*
 * Indexes the serialized dataLines records by their string id once Register is called, and adds
 * the sheet to a static list shared by every RecordSheetThree. Each record carries an id plus an
 * int, a float and a string value. Static Find, GetRecordNum and GetRecords work across all
 * registered sheets in registration order, so records are reachable only while their sheet is
 * registered. RecordThreeRef stores the found record and repeats Find whenever Api.GetDsPackIndex
 * returns a new value.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{

[System.Serializable]
public class RecordSheetThree : DatasheetBase
{
	public RecordSheetThree.RecordThree[] dataLines;
	
	private Dictionary<string, RecordSheetThree.RecordThree> _recordDic = new Dictionary<string, RecordSheetThree.RecordThree>();
	/// <summary>
	/// Number of Register calls not yet balanced by Unregister; 0 means the sheet is not in
	/// s_SheetList.
	/// </summary>
	private int _refCounter = 0;
	private static List<RecordSheetThree> s_SheetList = new List<RecordSheetThree>();
	
	public struct RecordThreeRef
	{
		private string m_id;
		private int m_dsPackIndex;
		private RecordThree m_ds;
	
		public RecordThreeRef(string id)
		{
			m_id = id;
			m_dsPackIndex = -1;
			m_ds = null;
		}
	
		public RecordThree GetData()
		{
			// Starting at index -1 forces a lookup on the first call. A null result is not cached,
			// so a missing id is searched again on every call. Being a struct, only the variable
			// GetData is called on keeps the update.
			if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
			{
			    m_dsPackIndex = Api.GetDsPackIndex();
				m_ds = Find( m_id );
			}
			return m_ds;
		}
	}
	
	[System.Serializable]
	public class RecordThree
	{
		[UnityEngine.SerializeField]
		string md785b6598bd0d272b885ce020ecea027; 
		[UnityEngine.SerializeField]
		int m0428bc3aef37ddab9e77e6edcdecf553; 
		[UnityEngine.SerializeField]
		float mb24e0463d79ab92000b3f6e20678b774; 
		[UnityEngine.SerializeField]
		string mb5fa428dbfa33e4bd57f9c801ae530f7; 
	
		private int _instanceHash;
	
		public RecordThree()
		{
		}
	
		
		private System.UInt16 getHash(int value)
		{
			return (System.UInt16)((value & 0xFFFF) + (value >> 16) & 0xFFFF);
		}
	
		public void init()
		{
			_instanceHash = GetHashCode();
		}
		public string GetId()
		{
			return md785b6598bd0d272b885ce020ecea027;
		}
		public void SetId(string id)
		{
			md785b6598bd0d272b885ce020ecea027 = id;
		}
		public int GetNumericValue()
		{
			return m0428bc3aef37ddab9e77e6edcdecf553;
		}
		public float GetFloatValue()
		{
			return mb24e0463d79ab92000b3f6e20678b774;
		}
		public string GetTextValue()
		{
			return mb5fa428dbfa33e4bd57f9c801ae530f7;
		}
		}
	
	public RecordThree FindRecord( string id )
	{
		RecordThree result;
		_recordDic.TryGetValue(id, out result);
		return result;
	}
	
	public int getRecordNum()
	{
		return _recordDic.Count;
	}
	
	public override void Register()
	{
		_recordDic.Clear();
		for (int i = 0; i < dataLines.Length; i++)
		{
			dataLines[i].init();
			// Throws on a null id or a duplicate id within this sheet, after earlier lines have
			// already been added.
			_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
		}
		if (s_SheetList.Contains( this ) == false)
		{
			s_SheetList.Add( this );
			_refCounter = 1;
		}
		else
		{
			_refCounter++;
		}
	}
	
	public override void Unregister()
	{
		if (s_SheetList.Contains( this ))
		{
			// Example: after three Register calls, two Unregister calls bring the count from 3 to
			// 1, and only the third removes the sheet and clears its dictionary.
			if (_refCounter > 1)
			{
				_refCounter--;
			}
			else
			{
				s_SheetList.Remove( this );
				_recordDic.Clear();
				_refCounter = 0;
			}
		}
	}
	
	
	public static RecordThree Find(string id)
	{
		if (string.IsNullOrEmpty( id ))
		{
			return null;
		}
		// A linear scan over sheets; the first sheet registered that holds the id wins.
		for (int i = 0; i < s_SheetList.Count; i++)
		{
			RecordThree result = s_SheetList[i].FindRecord( id );
			if (result != null)
			{
				return result;
			}
		}
		return null;
	}
	
	public static int GetRecordNum()
	{
		int num = 0;
		for (int i = 0; i < s_SheetList.Count; i++)
		{
			num += s_SheetList[i].getRecordNum();
		}
		return num;
	}
	
	public static IEnumerable<RecordThree> GetRecords()
	{
		for (int i = 0; i < s_SheetList.Count; i++)
		{
			// Lazy: modifying a sheet's dictionary while this enumeration is in progress makes the
			// foreach throw.
			foreach (RecordThree record in s_SheetList[i]._recordDic.Values)
			{
				yield return record;
			}	
		}
	}
}
}
