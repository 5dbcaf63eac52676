/*
 * Loads rows of twelve float values keyed by a string, indexes them per sheet, and answers lookups
 * across every registered sheet. Each row stores a 16-bit hash of each float when it is
 * initialised, and each getter checks that hash before returning the value. Register must run
 * before lookups: it initialises every row, fills the sheet's dictionary and adds the sheet to a
 * static list shared by all ValueSheet instances. Find, GetRecordNum and GetRecords walk that list
 * in registration order. ValueRecordRef caches one lookup and repeats it when the data pack index
 * reported by DataSheet.Api changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
[Serializable]
public class ValueSheet : DatasheetBase
{
[Serializable]
public class ValueRecord
{
   /// <summary>
   /// Set in init from this row object's own GetHashCode, so two rows holding equal floats still
   /// get different stored hashes.
   /// </summary>
   private int _hashSalt;
   [SerializeField]
   private string me88671433df880c421447702860b99c6 ;
   [SerializeField]
   private float m3f99b7defff5c53589b7140e79997ee6 ;
   [SerializeField]
   private float m5cabfaa2003339ec6de614da4e435aa3 ;
   [SerializeField]
   private float mc526e873cbe5aa59a5c5efdf3e301fd5 ;
   [SerializeField]
   private float m52b0088e4bae43104abcab32b5812b21 ;
   [SerializeField]
   private float mf0bb2d12453d7eb1bb94a8d0a2740422 ;
   [SerializeField]
   private float m1a8d4735c471ef5738ad04df77c77a65 ;
   [SerializeField]
   private float m8de866f7473cb1e6f791293d587889a7 ;
   [SerializeField]
   private float mb94b41c3b2396ab84c5e89ff57b93e5b ;
   [SerializeField]
   private float m99e52bc2f4fe9fae79a50c5b18c77fcf ;
   [SerializeField]
   private float m5f19da90757338b7cb2c91d1ce0762b6 ;
   [SerializeField]
   private float ma935876ad87c59c9a13f6227fdca312f ;
   [SerializeField]
   private float m733550f2e94a7533840c164bfeb86583 ;
   /// <summary>
   /// Set only by init; each getter compares a freshly computed hash against its own field here.
   /// </summary>
   private ushort _strengthHash;
   private ushort _agilityHash;
   private ushort _intellectHash;
   private ushort _staminaHash;
   private ushort _criticalHash;
   private ushort _hasteHash;
   private ushort _masteryHash;
   private ushort _armorHash;
   private ushort _dodgeHash;
   private ushort _parryHash;
   private ushort _blockHash;
   private ushort _leechHash;

   /// <summary>
   /// Adds the low and high 16-bit halves and drops any carry past 16 bits. For example, 0x00030005
   /// gives 5 + 3 = 8, and 0xFFFF0001 gives 0x0001 + 0xFFFF = 0x10000, which truncates to 0.
   /// </summary>
   private ushort getHash( int value )
   {
      return (ushort)( ( value & 0xFFFF ) + ( ( value >> 16 ) & 0xFFFF ) );
   }

   public void init()
   {
      // The salt must be assigned first because every hash below is multiplied by it. The product
      // of two ints can overflow int before it is folded to 16 bits.
      _hashSalt = GetHashCode();
      _strengthHash = getHash( m3f99b7defff5c53589b7140e79997ee6.GetHashCode() * _hashSalt );
      _agilityHash = getHash( m5cabfaa2003339ec6de614da4e435aa3.GetHashCode() * _hashSalt );
      _intellectHash = getHash( mc526e873cbe5aa59a5c5efdf3e301fd5.GetHashCode() * _hashSalt );
      _staminaHash = getHash( m52b0088e4bae43104abcab32b5812b21.GetHashCode() * _hashSalt );
      _criticalHash = getHash( mf0bb2d12453d7eb1bb94a8d0a2740422.GetHashCode() * _hashSalt );
      _hasteHash = getHash( m1a8d4735c471ef5738ad04df77c77a65.GetHashCode() * _hashSalt );
      _masteryHash = getHash( m8de866f7473cb1e6f791293d587889a7.GetHashCode() * _hashSalt );
      _armorHash = getHash( mb94b41c3b2396ab84c5e89ff57b93e5b.GetHashCode() * _hashSalt );
      _dodgeHash = getHash( m99e52bc2f4fe9fae79a50c5b18c77fcf.GetHashCode() * _hashSalt );
      _parryHash = getHash( m5f19da90757338b7cb2c91d1ce0762b6.GetHashCode() * _hashSalt );
      _blockHash = getHash( ma935876ad87c59c9a13f6227fdca312f.GetHashCode() * _hashSalt );
      _leechHash = getHash( m733550f2e94a7533840c164bfeb86583.GetHashCode() * _hashSalt );
   }

   public string GetKey()
   {
      return me88671433df880c421447702860b99c6;
   }
   /// <summary>
   /// The key is read only when Register builds the dictionary, so changing it afterwards is not
   /// seen by find or Find until Register runs again.
   /// </summary>
   public void SetKey( string id ) { me88671433df880c421447702860b99c6 = id ; }

   public float GetStrength()
   {
      // If the float has changed since init and init was not called again, the recomputed hash
      // usually differs and 0 is returned instead of the value. Because the hash is only 16 bits
      // wide, some changes still match and pass through. The other eleven getters follow the same
      // pattern, each using its own field and stored hash.
      if ( getHash( m3f99b7defff5c53589b7140e79997ee6.GetHashCode() * _hashSalt ) != _strengthHash ) return 0f;
      return m3f99b7defff5c53589b7140e79997ee6;
   }
   public float GetAgility()
   {
      if ( getHash( m5cabfaa2003339ec6de614da4e435aa3.GetHashCode() * _hashSalt ) != _agilityHash ) return 0f;
      return m5cabfaa2003339ec6de614da4e435aa3;
   }
   public float GetIntellect()
   {
      if ( getHash( mc526e873cbe5aa59a5c5efdf3e301fd5.GetHashCode() * _hashSalt ) != _intellectHash ) return 0f;
      return mc526e873cbe5aa59a5c5efdf3e301fd5;
   }
   public float GetStamina()
   {
      if ( getHash( m52b0088e4bae43104abcab32b5812b21.GetHashCode() * _hashSalt ) != _staminaHash ) return 0f;
      return m52b0088e4bae43104abcab32b5812b21;
   }
   public float GetCritical()
   {
      if ( getHash( mf0bb2d12453d7eb1bb94a8d0a2740422.GetHashCode() * _hashSalt ) != _criticalHash ) return 0f;
      return mf0bb2d12453d7eb1bb94a8d0a2740422;
   }
   public float GetHaste()
   {
      if ( getHash( m1a8d4735c471ef5738ad04df77c77a65.GetHashCode() * _hashSalt ) != _hasteHash ) return 0f;
      return m1a8d4735c471ef5738ad04df77c77a65;
   }
   public float GetMastery()
   {
      if ( getHash( m8de866f7473cb1e6f791293d587889a7.GetHashCode() * _hashSalt ) != _masteryHash ) return 0f;
      return m8de866f7473cb1e6f791293d587889a7;
   }
   public float GetArmor()
   {
      if ( getHash( mb94b41c3b2396ab84c5e89ff57b93e5b.GetHashCode() * _hashSalt ) != _armorHash ) return 0f;
      return mb94b41c3b2396ab84c5e89ff57b93e5b;
   }
   public float GetDodge()
   {
      if ( getHash( m99e52bc2f4fe9fae79a50c5b18c77fcf.GetHashCode() * _hashSalt ) != _dodgeHash ) return 0f;
      return m99e52bc2f4fe9fae79a50c5b18c77fcf;
   }
   public float GetParry()
   {
      if ( getHash( m5f19da90757338b7cb2c91d1ce0762b6.GetHashCode() * _hashSalt ) != _parryHash ) return 0f;
      return m5f19da90757338b7cb2c91d1ce0762b6;
   }
   public float GetBlock()
   {
      if ( getHash( ma935876ad87c59c9a13f6227fdca312f.GetHashCode() * _hashSalt ) != _blockHash ) return 0f;
      return ma935876ad87c59c9a13f6227fdca312f;
   }
   public float GetLeech()
   {
      if ( getHash( m733550f2e94a7533840c164bfeb86583.GetHashCode() * _hashSalt ) != _leechHash ) return 0f;
      return m733550f2e94a7533840c164bfeb86583;
   }

}

	/// <summary>
	/// Serialized rows; Register indexes them by GetKey.
	/// </summary>
	public ValueRecord[] dataLines;

    /// <summary>
    /// Because this is a struct, the cached record and pack index are stored in whichever copy
    /// GetData is called on. A copy that was never updated does the lookup again.
    /// </summary>
    public struct ValueRecordRef
    {
        string m_id;

        int m_dsPackIndex;
        ValueRecord m_ds;

        public ValueRecordRef(string id)
        {
            m_id = id;
            m_dsPackIndex = -1;
            m_ds = null;
        }

        public ValueRecord GetData()
        {
            // The lookup runs again when nothing is cached yet or when the pack index has changed.
            // A failed lookup leaves m_ds null, so it is retried on every call.
            if (m_ds == null || m_dsPackIndex != DataSheet.Api.GetDsPackIndex())
            {
                m_dsPackIndex = DataSheet.Api.GetDsPackIndex();
                m_ds = ValueSheet.Find(m_id);
            }

            return m_ds;
       }
    }

private Dictionary< string, ValueRecord > _recordDic = new Dictionary< string, ValueRecord >();

public ValueRecord find( string id )
{
	ValueRecord data;
	_recordDic.TryGetValue( id, out data );
	return( data );
}

public int getRecordNum()
{
    return(_recordDic.Count);
}

private int _refCounter = 0;

/// <summary>
/// Each call rebuilds the dictionary from dataLines, but the sheet is added to the static list only
/// once. Later calls only raise the reference count that Unregister consumes.
/// </summary>
public override void Register()
{
	_recordDic.Clear();
    for (int i = 0; i < dataLines.Length; i++)
	{
        dataLines[i].init();
		// Dictionary.Add throws on a duplicate or null key. That ends this call with the
		// dictionary partly filled and without reaching the list and count update below.
		_recordDic.Add( dataLines[i].GetKey(), dataLines[i] );
	}
	if( !s_SheetList.Contains( this ) )
	{
		s_SheetList.Add( this );
		_refCounter = 1;
	}
	else
	{
		++_refCounter;
	}
}

/// <summary>
/// Removes the sheet and clears its records only when the last outstanding Register is released.
/// For a sheet that is not in the list, the call does nothing.
/// </summary>
public override void Unregister()
{
	if( s_SheetList.Contains( this ) )
	{
		if( _refCounter > 1 )
		{
			--_refCounter;
		}
		else
		{
			s_SheetList.Remove( this );
			_recordDic.Clear();
			_refCounter = 0;
		}
	}
}

private static List< ValueSheet > s_SheetList = new List< ValueSheet >();

/// <summary>
/// Null or empty ids return null at once; they never reach the dictionary, which would reject a
/// null key. Sheets are searched in registration order, so an id present in two sheets resolves to
/// the sheet registered first.
/// </summary>
public static ValueRecord Find( string id )
{
	if( string.IsNullOrEmpty( id ) )
	{
		return( null );
	}
	for( int i = 0; i < s_SheetList.Count; ++i )
	{
		ValueRecord data = s_SheetList[i].find( id );
		if( data != null )
		{
			return( data );
		}
	}
	return( null );
}

/// <summary>
/// Sums the dictionary sizes of all sheets, so an id repeated across sheets is counted once per
/// sheet.
/// </summary>
public static int GetRecordNum()
{
	int recordNum = 0;
	for( int i = 0; i < s_SheetList.Count; ++i )
		recordNum += s_SheetList[i].getRecordNum();
	return( recordNum );
}

/// <summary>
/// Lazy: records are produced while the caller iterates, reflecting the registered sheets at that
/// moment.
/// </summary>
public static IEnumerable< ValueRecord > GetRecords()
{
	for( int i = 0; i < s_SheetList.Count; ++i )
		foreach( var item in s_SheetList[i]._recordDic )
			yield return( item.Value );
}
}
}
