using System;
using System.Collections.Generic;
using UnityEngine;
#if !DATASHEET
using Ixrelin;
#endif
namespace Ixrelin.DataSheet 
{
	[Serializable]
	public class TextRecordSheet : DatasheetBase
	{
		[Serializable]
		public class TextRecordData
		{
			public string		Key;
		}

		public class TextRecord
		{
			TextRecordData _data;
			int			_hash;

			public TextRecord( TextRecordData data )
			{
				_data = data;
				_hash = GetHashCode( );
			}

			public string	GetKey()								{ return _data.Key;	}
		}
		public TextRecordData[] dataLines;
		Dictionary<string, TextRecord > _recordDic = new Dictionary<string, TextRecord >();

		private static List< TextRecordSheet>	s_SheetList = new List< TextRecordSheet>( );
		private int        _refCounter			= 0;

		public TextRecord find( string id )
		{
			TextRecord ret;
			_recordDic.TryGetValue( id, out ret );
			return ret;
		}

		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public override void Register()
		{
			_recordDic.Clear( );
			for( int i = 0; i < dataLines.Length; i++ ) {
				TextRecord e = new TextRecord( dataLines[i] );
				_recordDic.Add( e.GetKey(), e );
			}
			if( s_SheetList.Contains( this ) == false ) {
				s_SheetList.Add( this );
				_refCounter = 1;
			} else {
				_refCounter++;
			}
		}
		public override void Unregister()
		{
			if( s_SheetList.Contains( this ) ) {
				if( _refCounter > 1 ) {
					_refCounter--;
				} else {
					s_SheetList.Remove( this );
					_recordDic.Clear( );
					_refCounter = 0;
				}
			}
		}

		public static TextRecord  Find( string id )
		{
			if( string.IsNullOrEmpty( id ) ) {
				return null;
			}
        
			for( int i = 0; i < s_SheetList.Count; i++ ) {
				TextRecord  ret = s_SheetList[i].find( id );
				if( ret != null ) {
					return ret;
				}
			}
			return null;
		}
		
		public static int GetRecordNum()
		{
			int records = 0;
			for( int i = 0; i < s_SheetList.Count; i++ ) {
				records += s_SheetList[i].getRecordNum( );
			}
			return records;
		}
		
		public static IEnumerable<TextRecord > GetRecords()
        {
			for( int i = 0; i < s_SheetList.Count; i++ ) {
				foreach( var record in s_SheetList[i]._recordDic )
				{
					yield return record.Value;
				}
			}
			
		}
	}
    
}
