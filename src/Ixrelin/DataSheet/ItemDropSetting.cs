/*
 * Holds rows of fifty-one serialized columns (a string key plus strings, ints and one float) and
 * resolves them by key across every registered TextSheet3 instance. Register initialises each row
 * and indexes it by key in a per-sheet dictionary. It also adds the sheet to a static list,
 * counting repeat registrations so that the matching number of Unregister calls is needed before
 * the sheet is dropped. The static Find, GetRecordNum and GetRecords walk that list in
 * registration order. TextRecordRef keeps the result of one Find and repeats the lookup when
 * DataSheet.Api reports a different data pack index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet
{
[Serializable]
public class TextSheet3 : DatasheetBase
{
/// <summary>
/// One row. Each GetColumnNN returns the NN-th serialized field in declaration order, with the key
/// as the first field, so GetColumn02 returns the second field. Unlike ValueRecord, these getters
/// return stored values directly without any hash comparison.
/// </summary>
[Serializable]
public class TextRecord
{
   private int _hashSalt;
   [SerializeField]
   private string m806326e1195b9e76e45ea7b5b071ee9e ;
   [SerializeField]
   private string m20d873e9d35b877e48698510f2683285 ;
   [SerializeField]
   private int m143661aaaaff276c52d23d05b3e19fa2 ;
   [SerializeField]
   private string me23d5f4126f2fec3b835340765655700 ;
   [SerializeField]
   private int m86d3eebfdce02b065940310c1fe22ad7 ;
   [SerializeField]
   private string mc6f5fb817878c59dfdc76aa7a0f94ca6 ;
   [SerializeField]
   private string mc5ac061db91f2538d3f7a0bb1cbe8139 ;
   [SerializeField]
   private int m915d96270aa1449b194da5bbd853688c ;
   [SerializeField]
   private string m98ba2c7201a010814e498a21d3595a85 ;
   [SerializeField]
   private int m27fb1c205d627fc485778d13d98f5c3a ;
   [SerializeField]
   private int m7a75d2b92e4411e8765e2aa9fe356d65 ;
   [SerializeField]
   private int m128f0ec288df6ea5b6a1a472d5e5ed7b ;
   [SerializeField]
   private float m844a82315a6a1f7f6aa2d8e94df60076 ;
   [SerializeField]
   private int m48dc548c8618ff19b26fc8afbe5af9ae ;
   [SerializeField]
   private string m8bd322b3f29b60caf09cb4d36e469db9 ;
   [SerializeField]
   private string m45ac1eae41bce523d3e6c762e422e364 ;
   [SerializeField]
   private string m889af99d6b72c9663463b1cf58bbe795 ;
   [SerializeField]
   private string ma551a5a118c1859902ec93d3672cb550 ;
   [SerializeField]
   private string m59416e33a34d70802c77b416ce72a3e8 ;
   [SerializeField]
   private string mee7cdbd1f7e50e61516199d6ae7ea458 ;
   [SerializeField]
   private string mead1c2b4a28dc51ce75ccbbc4f9ba4a1 ;
   [SerializeField]
   private string m715af9119c332f617571064dd8c8c553 ;
   [SerializeField]
   private string maa54de061d04bebd82c8d9c45fe09f8f ;
   [SerializeField]
   private string mf3180d57fcce51b5dc908a12c51563df ;
   [SerializeField]
   private string m49f437f90e9761c4d8e0d7dcf234730a ;
   [SerializeField]
   private string ma6c5d971939b26ca3e58c1abb576993c ;
   [SerializeField]
   private string me441cfcf956c1b80a1b9462b719f8acd ;
   [SerializeField]
   private string md9dac89cfcb71c22664ee08dc14200f0 ;
   [SerializeField]
   private string m093ea58c6900044514380f80c39163e5 ;
   [SerializeField]
   private string m63ff1d12447e7dfe83555e879b54d179 ;
   [SerializeField]
   private string m6e0679e1320a0a1d53651eb661d7f313 ;
   [SerializeField]
   private string m2eacffaf21703821a1097756939f3211 ;
   [SerializeField]
   private string m05e86dc0e3408f0833c77d1f62ce8358 ;
   [SerializeField]
   private string m0419e484bfea91fd40f57d7785c95c10 ;
   [SerializeField]
   private string m5bb108ffcfd1d7ad20a23359766d441e ;
   [SerializeField]
   private string md53291c286249dc14be8aa8365eb17b9 ;
   [SerializeField]
   private string m89ade0dabe792999ed1cdf108b33f3ed ;
   [SerializeField]
   private string mf8cb6aba027081e1721b556ad41f4e63 ;
   [SerializeField]
   private string mc803d3745f0994f57188163e23a68132 ;
   [SerializeField]
   private string me607801849e5a45e3f55b8d428efc304 ;
   [SerializeField]
   private string mf009085b66578c8fc53c554e002a4f80 ;
   [SerializeField]
   private string mb81d0f912ed01e412068a96e4e0d39b5 ;
   [SerializeField]
   private string m79caabcaa550868f4fa1c4cb9cfd6e4e ;
   [SerializeField]
   private string m0c1a2e9ebee26e51657bb66666301363 ;
   [SerializeField]
   private string m015fe9420c59c46143dbd5fe6fc01385 ;
   [SerializeField]
   private string m5db25e714259116235136a25ac0e7b22 ;
   [SerializeField]
   private string m7e9c485b58b86020f228e9a827ff14d8 ;
   [SerializeField]
   private string m1f0f4cba4f1ab02eaaedefa5385cc98b ;
   [SerializeField]
   private string mc9b757658af4737f889c866ea4e02c93 ;
   [SerializeField]
   private string m171cd25ff9a5e437ee4f58590e8596d1 ;
   [SerializeField]
   private string m8325215a3c5ba7f0f3a719663f25ac9a ;

	/// <summary>
	/// Assigns nothing. Field values come from serialization or SetKey; otherwise C# defaults apply
	/// (null strings, zero numbers).
	/// </summary>
	public TextRecord()
	{
	}

   private ushort getHash( int value )
   {
      return (ushort)( ( value & 0xFFFF ) + ( ( value >> 16 ) & 0xFFFF ) );
   }

   /// <summary>
   /// Register calls this on every row before indexing it; it stores this object's hash code as the
   /// salt.
   /// </summary>
   public void init()
   {
      _hashSalt = GetHashCode();
   }

   public string GetKey()
   {
      return m806326e1195b9e76e45ea7b5b071ee9e;
   }
   /// <summary>
   /// Register reads the key only while building the dictionary. A key changed afterwards is
   /// invisible to find and Find until the sheet is registered again.
   /// </summary>
   public void SetKey( string id ) { m806326e1195b9e76e45ea7b5b071ee9e = id ; }

   public string GetColumn02()
   {
      return m20d873e9d35b877e48698510f2683285;
   }

   /// <summary>
   /// Columns 03, 05, 08, 10, 11, 12 and 14 are ints, column 13 is a float, and every other column
   /// is a string.
   /// </summary>
   public int GetColumn03()
   {
      return m143661aaaaff276c52d23d05b3e19fa2;
   }

   public string GetColumn04()
   {
      return me23d5f4126f2fec3b835340765655700;
   }

   public int GetColumn05()
   {
      return m86d3eebfdce02b065940310c1fe22ad7;
   }

   public string GetColumn06()
   {
      return mc6f5fb817878c59dfdc76aa7a0f94ca6;
   }

   public string GetColumn07()
   {
      return mc5ac061db91f2538d3f7a0bb1cbe8139;
   }

   public int GetColumn08()
   {
      return m915d96270aa1449b194da5bbd853688c;
   }

   public string GetColumn09()
   {
      return m98ba2c7201a010814e498a21d3595a85;
   }

   public int GetColumn10()
   {
      return m27fb1c205d627fc485778d13d98f5c3a;
   }

   public int GetColumn11()
   {
      return m7a75d2b92e4411e8765e2aa9fe356d65;
   }

   public int GetColumn12()
   {
      return m128f0ec288df6ea5b6a1a472d5e5ed7b;
   }

   /// <summary>
   /// The only float column in the row.
   /// </summary>
   public float GetColumn13()
   {
      return m844a82315a6a1f7f6aa2d8e94df60076;
   }

   public int GetColumn14()
   {
      return m48dc548c8618ff19b26fc8afbe5af9ae;
   }

   /// <summary>
   /// From here through GetColumn51, every column is a string.
   /// </summary>
   public string GetColumn15()
   {
      return m8bd322b3f29b60caf09cb4d36e469db9;
   }

   public string GetColumn16()
   {
      return m45ac1eae41bce523d3e6c762e422e364;
   }

   public string GetColumn17()
   {
      return m889af99d6b72c9663463b1cf58bbe795;
   }

   public string GetColumn18()
   {
      return ma551a5a118c1859902ec93d3672cb550;
   }

   public string GetColumn19()
   {
      return m59416e33a34d70802c77b416ce72a3e8;
   }

   public string GetColumn20()
   {
      return mee7cdbd1f7e50e61516199d6ae7ea458;
   }

   public string GetColumn21()
   {
      return mead1c2b4a28dc51ce75ccbbc4f9ba4a1;
   }

   public string GetColumn22()
   {
      return m715af9119c332f617571064dd8c8c553;
   }

   public string GetColumn23()
   {
      return maa54de061d04bebd82c8d9c45fe09f8f;
   }

   public string GetColumn24()
   {
      return mf3180d57fcce51b5dc908a12c51563df;
   }

   public string GetColumn25()
   {
      return m49f437f90e9761c4d8e0d7dcf234730a;
   }

   public string GetColumn26()
   {
      return ma6c5d971939b26ca3e58c1abb576993c;
   }

   public string GetColumn27()
   {
      return me441cfcf956c1b80a1b9462b719f8acd;
   }

   public string GetColumn28()
   {
      return md9dac89cfcb71c22664ee08dc14200f0;
   }

   public string GetColumn29()
   {
      return m093ea58c6900044514380f80c39163e5;
   }

   public string GetColumn30()
   {
      return m63ff1d12447e7dfe83555e879b54d179;
   }

   public string GetColumn31()
   {
      return m6e0679e1320a0a1d53651eb661d7f313;
   }

   public string GetColumn32()
   {
      return m2eacffaf21703821a1097756939f3211;
   }

   public string GetColumn33()
   {
      return m05e86dc0e3408f0833c77d1f62ce8358;
   }

   public string GetColumn34()
   {
      return m0419e484bfea91fd40f57d7785c95c10;
   }

   public string GetColumn35()
   {
      return m5bb108ffcfd1d7ad20a23359766d441e;
   }

   public string GetColumn36()
   {
      return md53291c286249dc14be8aa8365eb17b9;
   }

   public string GetColumn37()
   {
      return m89ade0dabe792999ed1cdf108b33f3ed;
   }

   public string GetColumn38()
   {
      return mf8cb6aba027081e1721b556ad41f4e63;
   }

   public string GetColumn39()
   {
      return mc803d3745f0994f57188163e23a68132;
   }

   public string GetColumn40()
   {
      return me607801849e5a45e3f55b8d428efc304;
   }

   public string GetColumn41()
   {
      return mf009085b66578c8fc53c554e002a4f80;
   }

   public string GetColumn42()
   {
      return mb81d0f912ed01e412068a96e4e0d39b5;
   }

   public string GetColumn43()
   {
      return m79caabcaa550868f4fa1c4cb9cfd6e4e;
   }

   public string GetColumn44()
   {
      return m0c1a2e9ebee26e51657bb66666301363;
   }

   public string GetColumn45()
   {
      return m015fe9420c59c46143dbd5fe6fc01385;
   }

   public string GetColumn46()
   {
      return m5db25e714259116235136a25ac0e7b22;
   }

   public string GetColumn47()
   {
      return m7e9c485b58b86020f228e9a827ff14d8;
   }

   public string GetColumn48()
   {
      return m1f0f4cba4f1ab02eaaedefa5385cc98b;
   }

   public string GetColumn49()
   {
      return mc9b757658af4737f889c866ea4e02c93;
   }

   public string GetColumn50()
   {
      return m171cd25ff9a5e437ee4f58590e8596d1;
   }

   public string GetColumn51()
   {
      return m8325215a3c5ba7f0f3a719663f25ac9a;
   }

}

	/// <summary>
	/// Serialized rows; Register indexes them by GetKey. An empty array registers a sheet with no
	/// records.
	/// </summary>
	public TextRecord[] dataLines;

    /// <summary>
    /// Caches one Find result for a fixed id. Because this is a struct, the cached fields live in
    /// whichever copy GetData runs on. Calling it through a temporary copy repeats the lookup each
    /// time.
    /// </summary>
    public struct TextRecordRef
    {
        string m_id;

        int m_dsPackIndex;
        TextRecord m_ds;

        public TextRecordRef(string id)
        {
            m_id = id;
            m_dsPackIndex = -1;
            m_ds = null;
        }

        public TextRecord GetData()
        {
            // The starting index of -1 and the null record both force the first lookup. Later
            // calls repeat it only if the record is still null or the pack index has changed. An
            // id that is not found is therefore searched again on every call.
            if (m_ds == null || m_dsPackIndex != DataSheet.Api.GetDsPackIndex())
            {
                m_dsPackIndex = DataSheet.Api.GetDsPackIndex();
                m_ds = TextSheet3.Find(m_id);
            }

            return m_ds;
       }
    }

/// <summary>
/// Per-sheet index from key to row. It is rebuilt by Register and cleared when the last Unregister
/// removes the sheet.
/// </summary>
private Dictionary< string, TextRecord > _recordDic = new Dictionary< string, TextRecord >();

/// <summary>
/// Returns null when the id is absent. A null id would make TryGetValue throw, so the static Find
/// filters null and empty ids before calling this.
/// </summary>
public TextRecord find( string id )
{
	TextRecord data;
	_recordDic.TryGetValue( id, out data );
	return( data );
}

/// <summary>
/// Counts only this sheet's indexed rows, not the size of dataLines; the two differ if Register has
/// not run or stopped early.
/// </summary>
public int getRecordNum()
{
    return(_recordDic.Count);
}

/// <summary>
/// Number of outstanding Register calls for this sheet. Registering twice gives 2; one Unregister
/// lowers it to 1 and keeps the sheet listed; the second removes it and resets the count to 0.
/// </summary>
private int _refCounter = 0;

/// <summary>
/// The dictionary is cleared and rebuilt on every call, even when the sheet is already listed. Only
/// the reference count changes for a repeat registration.
/// </summary>
public override void Register()
{
	_recordDic.Clear();
    for (int i = 0; i < dataLines.Length; i++)
	{
        dataLines[i].init();
		// Dictionary.Add throws on a duplicate or null key. That stops this call with some rows
		// indexed and skips the list and counter update that follows.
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
/// Does nothing for a sheet that is not in the static list. Otherwise it decrements the count until
/// the last registration, then removes the sheet and drops its index.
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

/// <summary>
/// Shared by every TextSheet3 instance and kept in registration order, which decides which sheet
/// wins in Find.
/// </summary>
private static List< TextSheet3 > s_SheetList = new List< TextSheet3 >();

/// <summary>
/// Walks the sheets in registration order and returns the first match. If sheets A then B both hold
/// id "x", A's row is returned and B's is never reached. Null or empty ids return null without
/// searching.
/// </summary>
public static TextRecord Find( string id )
{
	if( string.IsNullOrEmpty( id ) )
	{
		return( null );
	}
	for( int i = 0; i < s_SheetList.Count; ++i )
	{
		TextRecord data = s_SheetList[i].find( id );
		if( data != null )
		{
			return( data );
		}
	}
	return( null );
}

/// <summary>
/// Adds up each sheet's dictionary size. An id present in two sheets counts twice here, although
/// Find returns only one of them.
/// </summary>
public static int GetRecordNum()
{
	int recordNum = 0;
	for( int i = 0; i < s_SheetList.Count; ++i )
		recordNum += s_SheetList[i].getRecordNum();
	return( recordNum );
}

/// <summary>
/// Yields each sheet's records in turn while the caller iterates. Nothing is copied in advance, so
/// the result follows the sheets registered at the time of enumeration.
/// </summary>
public static IEnumerable< TextRecord > GetRecords()
{
	for( int i = 0; i < s_SheetList.Count; ++i )
		foreach( var item in s_SheetList[i]._recordDic )
			yield return( item.Value );
}
}
}
