/*
 * Indexes the serialized dataLines records by their string id once Register is called, and adds
 * the sheet to a static list shared by every RecordSheetOne. Static Find, GetRecordNum and
 * GetRecords work across all registered sheets in the order they were registered, so records are
 * visible only between Register and the matching final Unregister. RecordOneRef keeps the result
 * of Find and looks it up again whenever Api.GetDsPackIndex changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{

[System.Serializable]
public class RecordSheetOne : DatasheetBase
{
	public RecordSheetOne.RecordOne[] dataLines;
	
	private Dictionary<string, RecordSheetOne.RecordOne> _recordDic = new Dictionary<string, RecordSheetOne.RecordOne>();
	/// <summary>
	/// Counts Register calls not yet matched by Unregister; it is 0 whenever the sheet is absent
	/// from s_SheetList.
	/// </summary>
	private int _refCounter = 0;
	private static List<RecordSheetOne> s_SheetList = new List<RecordSheetOne>();
	
	public struct RecordOneRef
	{
		private string m_id;
		private int m_dsPackIndex;
		private RecordOne m_ds;
	
		public RecordOneRef(string id)
		{
			m_id = id;
			m_dsPackIndex = -1;
			m_ds = null;
		}
	
		public RecordOne GetData()
		{
			// A ref from the constructor starts at index -1, so its first call always runs Find.
			// Being a struct, the refreshed cache stays only in the variable GetData was called
			// on.
			if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
			{
			    m_dsPackIndex = Api.GetDsPackIndex();
				m_ds = Find( m_id );
			}
			return m_ds;
		}
	}
	
	[System.Serializable]
	public class RecordOne
	{
		[UnityEngine.SerializeField]
		string m039a1280a6b0f130011cd241d929dcb0; 
		[UnityEngine.SerializeField]
		int mb75ac377c9ea5efeb252241c59f884b5; 
	
		private int _instanceHash;
	
		public RecordOne()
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
			return m039a1280a6b0f130011cd241d929dcb0;
		}
		public void SetId(string id)
		{
			m039a1280a6b0f130011cd241d929dcb0 = id;
		}
		public int GetNumericValue()
		{
			return mb75ac377c9ea5efeb252241c59f884b5;
		}
		}
	
	public RecordOne FindRecord( string id )
	{
		RecordOne result;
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
			// Dictionary.Add throws on a null id or on an id repeated within this sheet, leaving
			// the dictionary partly filled.
			_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
		}
		if (s_SheetList.Contains( this ) == false)
		{
			s_SheetList.Add( this );
			_refCounter = 1;
		}
		else
		{
			// Registering again rebuilds the dictionary from dataLines and only raises the count,
			// so two Register calls need two Unregister calls.
			_refCounter++;
		}
	}
	
	public override void Unregister()
	{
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
	
	
	public static RecordOne Find(string id)
	{
		if (string.IsNullOrEmpty( id ))
		{
			return null;
		}
		// Earlier-registered sheets win when ids repeat across sheets; null or empty ids return
		// null before FindRecord, whose TryGetValue would throw on null.
		for (int i = 0; i < s_SheetList.Count; i++)
		{
			RecordOne result = s_SheetList[i].FindRecord( id );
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
	
	public static IEnumerable<RecordOne> GetRecords()
	{
		for (int i = 0; i < s_SheetList.Count; i++)
		{
			foreach (RecordOne record in s_SheetList[i]._recordDic.Values)
			{
				yield return record;
			}	
		}
	}
}
}
