/*
 * Indexes the serialized dataLines records by their string id once Register is called, and adds
 * the sheet to a static list shared by every RecordSheetTwo. Static Find, GetRecordNum and
 * GetRecords search every registered sheet in the order they were added, so records are reachable
 * only while their sheet is registered. RecordTwoRef caches Find's result and refreshes it when
 * Api.GetDsPackIndex changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{

[System.Serializable]
public class RecordSheetTwo : DatasheetBase
{
	public RecordSheetTwo.RecordTwo[] dataLines;
	
	private Dictionary<string, RecordSheetTwo.RecordTwo> _recordDic = new Dictionary<string, RecordSheetTwo.RecordTwo>();
	/// <summary>
	/// Register calls minus Unregister calls; the sheet sits in s_SheetList only while this is at
	/// least 1.
	/// </summary>
	private int _refCounter = 0;
	private static List<RecordSheetTwo> s_SheetList = new List<RecordSheetTwo>();
	
	public struct RecordTwoRef
	{
		private string m_id;
		private int m_dsPackIndex;
		private RecordTwo m_ds;
	
		public RecordTwoRef(string id)
		{
			m_id = id;
			m_dsPackIndex = -1;
			m_ds = null;
		}
	
		public RecordTwo GetData()
		{
			// Index -1 from the constructor makes the first call run Find. As a struct, the
			// refreshed cache survives only in the variable GetData was called on.
			if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
			{
			    m_dsPackIndex = Api.GetDsPackIndex();
				m_ds = Find( m_id );
			}
			return m_ds;
		}
	}
	
	[System.Serializable]
	public class RecordTwo
	{
		[UnityEngine.SerializeField]
		string m6d3d3e1d70dd7001a78a0d7f1bb7325a; 
		[UnityEngine.SerializeField]
		int med306a08b299acb85155ae9e6e16940c; 
	
		private int _instanceHash;
	
		public RecordTwo()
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
			return m6d3d3e1d70dd7001a78a0d7f1bb7325a;
		}
		public void SetId(string id)
		{
			m6d3d3e1d70dd7001a78a0d7f1bb7325a = id;
		}
		public int GetNumericValue()
		{
			return med306a08b299acb85155ae9e6e16940c;
		}
		}
	
	public RecordTwo FindRecord( string id )
	{
		RecordTwo result;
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
			// Add throws on a null or repeated id, leaving the dictionary holding only the earlier
			// lines.
			_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
		}
		if (s_SheetList.Contains( this ) == false)
		{
			s_SheetList.Add( this );
			_refCounter = 1;
		}
		else
		{
			// A repeat Register refills the dictionary from dataLines and raises the count without
			// adding the sheet twice.
			_refCounter++;
		}
	}
	
	public override void Unregister()
	{
		// Unregister on a sheet never registered does nothing.
		if (s_SheetList.Contains( this ))
		{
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
	
	
	public static RecordTwo Find(string id)
	{
		if (string.IsNullOrEmpty( id ))
		{
			return null;
		}
		// Returns the first match in registration order, so an earlier sheet hides the same id in
		// later ones.
		for (int i = 0; i < s_SheetList.Count; i++)
		{
			RecordTwo result = s_SheetList[i].FindRecord( id );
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
	
	public static IEnumerable<RecordTwo> GetRecords()
	{
		for (int i = 0; i < s_SheetList.Count; i++)
		{
			foreach (RecordTwo record in s_SheetList[i]._recordDic.Values)
			{
				yield return record;
			}	
		}
	}
}
}
