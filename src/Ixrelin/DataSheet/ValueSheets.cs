/*
 * Holds three kinds of serialized data tables, each an array of records that Register indexes by
 * key into a per-sheet dictionary and adds to a static list of live sheets. Static Find searches
 * the registered sheets in registration order and returns the first record whose key matches. The
 * nested Ref structs cache that result until Api.GetDsPackIndex() reports a different value.
 * Register must run before lookups, since it calls init on every record and that seeds per-record
 * state the getters read. Registration is reference-counted, so a sheet leaves the static list
 * only after as many Unregister calls as Register calls.
 */
using Ixrelin;
using Ionic.Zlib;
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.DataSheet{
[System.Serializable]
public class ShortValueSheet : DatasheetBase
{ 
	/// <summary>
	/// Resolves a record by key on first use and caches it together with the pack index read at
	/// lookup time. Because this is a struct, the cache written by GetData persists only when it is
	/// called on a stored variable; calling through a copy repeats the lookup every time.
	/// </summary>
	public struct ShortValueRef
	{
		private string m_id;
		private int m_dsPackIndex;
		private ShortValueSheet.ShortValueRecord	m_ds;
		
		public ShortValueRef(string id){
			m_id = id;
			// The -1 index and the null record together make the first GetData call always do a
			// lookup.
			m_dsPackIndex= -1;
			m_ds = null;
		}
		
		public ShortValueSheet.ShortValueRecord GetData()
		{
			// Looks up again while nothing has been found yet, so a missing key is retried on
			// every call, or when the pack index moved since the last lookup, e.g. stored 2 and
			// current 3 triggers a new Find.
			if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) 
			{
				m_dsPackIndex = Api.GetDsPackIndex();
				m_ds = ShortValueSheet.Find(m_id);
			}
			return m_ds;
		}
	}

		
	[System.Serializable]
	public class ShortValueRecord
	{
		/// <summary>
		/// Seeded in init from this record object's own hash code and multiplied into every stored
		/// field hash, so the same value usually yields different stored hashes in different record
		/// instances.
		/// </summary>
		private int _hashSeed;
		[SerializeField]
		private string m08f205cd518be52b907c487273e07ca4;
		[SerializeField]
		private short mc99015521f888613e963a9df90e7079e;
		[SerializeField]
		private short mf1d25d61c7a9080e4013a4c7d5e1b356;
		[SerializeField]
		private short m49c473125051c73433810a0ebb154492;
		[SerializeField]
		private short m0e6194bb36d946a3371255ea77567737;
		[SerializeField]
		private sbyte md5a1d35f2bd6a777f821b403d5a11dc6;
		[SerializeField]
		private sbyte mb88ebb870c41aced810a78a901f74764;
		[SerializeField]
		private sbyte m24ce060ec508336af8cd82aebe1a1634;
	
		/// <summary>
		/// Hashes taken by init for each numeric field; each getter recomputes its field's hash and
		/// compares it with its entry here. Before init, these and the seed are all zero, so every
		/// comparison matches and the getters return the raw values.
		/// </summary>
		private ushort _short1Hash;
		private ushort _short2Hash;
		private ushort _short3Hash;
		private ushort _short4Hash;
		private ushort _sbyte1Hash;
		private ushort _sbyte2Hash;
		private ushort _sbyte3Hash;
		
		/// <summary>
		/// Folds 32 bits into 16: the low half plus the arithmetically shifted high half, then
		/// masked, since + binds tighter than &amp;. Example: 0x00030005 gives 5 + 3 = 8;
		/// 0x0001FFFF gives 0xFFFF + 1 = 0x10000, which masks to 0. Distinct inputs can give the
		/// same result.
		/// </summary>
		private ushort getHash(int value)
		{
			return (ushort)((value & 0xffff) + (value >> 16) & 0xffff); 
		}
		

		/// <summary>
		/// Must run after the fields are deserialized and before any getter; Register calls it for
		/// each line. The seed products wrap on overflow in an unchecked context.
		/// </summary>
		public void init()
		{
			_hashSeed = GetHashCode();
			_short1Hash = getHash( mc99015521f888613e963a9df90e7079e.GetHashCode() * _hashSeed);
			_short2Hash = getHash( mf1d25d61c7a9080e4013a4c7d5e1b356.GetHashCode() * _hashSeed);
			_short3Hash = getHash( m49c473125051c73433810a0ebb154492.GetHashCode() * _hashSeed);
			_short4Hash = getHash( m0e6194bb36d946a3371255ea77567737.GetHashCode() * _hashSeed);
			_sbyte1Hash = getHash( md5a1d35f2bd6a777f821b403d5a11dc6.GetHashCode() * _hashSeed);
			_sbyte2Hash = getHash( mb88ebb870c41aced810a78a901f74764.GetHashCode() * _hashSeed);
			_sbyte3Hash = getHash( m24ce060ec508336af8cd82aebe1a1634.GetHashCode() * _hashSeed);
		}
		
		public string GetKey(){ return m08f205cd518be52b907c487273e07ca4; }
		/// <summary>
		/// Changing the key does not move the record within a dictionary that already holds it;
		/// Register must run again for lookups under the new key.
		/// </summary>
		public void SetKey(string id){ m08f205cd518be52b907c487273e07ca4 = id; }
		/// <summary>
		/// Returns 0 when the field's current hash differs from the one taken at init, e.g. if the
		/// field changes without init running again. A stored 0 and a mismatch look the same to the
		/// caller.
		/// </summary>
		public short GetShort1()
		{
			if(getHash( mc99015521f888613e963a9df90e7079e.GetHashCode() * _hashSeed) != _short1Hash)
				return 0;	
			return mc99015521f888613e963a9df90e7079e;
		}
		public short GetShort2()
		{
			if(getHash( mf1d25d61c7a9080e4013a4c7d5e1b356.GetHashCode() * _hashSeed) != _short2Hash)
				return 0;	
			return mf1d25d61c7a9080e4013a4c7d5e1b356;
		}
		public short GetShort3()
		{
			if(getHash( m49c473125051c73433810a0ebb154492.GetHashCode() * _hashSeed) != _short3Hash)
				return 0;	
			return m49c473125051c73433810a0ebb154492;
		}
		public short GetShort4()
		{
			if(getHash( m0e6194bb36d946a3371255ea77567737.GetHashCode() * _hashSeed) != _short4Hash)
				return 0;	
			return m0e6194bb36d946a3371255ea77567737;
		}
		/// <summary>
		/// The sbyte getters apply the same hash comparison as the short getters, each against its
		/// own stored hash.
		/// </summary>
		public sbyte GetSByte1()
		{
			if(getHash( md5a1d35f2bd6a777f821b403d5a11dc6.GetHashCode() * _hashSeed) != _sbyte1Hash)
				return 0;	
			return md5a1d35f2bd6a777f821b403d5a11dc6;
		}
		public sbyte GetSByte2()
		{
			if(getHash( mb88ebb870c41aced810a78a901f74764.GetHashCode() * _hashSeed) != _sbyte2Hash)
				return 0;	
			return mb88ebb870c41aced810a78a901f74764;
		}
		public sbyte GetSByte3()
		{
			if(getHash( m24ce060ec508336af8cd82aebe1a1634.GetHashCode() * _hashSeed) != _sbyte3Hash)
				return 0;	
			return m24ce060ec508336af8cd82aebe1a1634;
		}
	};
	
	/// <summary>
	/// Serialized rows; Register reads every one and throws if the array is null.
	/// </summary>
	public ShortValueRecord[] dataLines;
	
	
	
	
	/// <summary>
	/// Key-to-record index for this sheet only, rebuilt by each Register and emptied by the final
	/// Unregister.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, ShortValueRecord> _recordDic = new System.Collections.Generic.Dictionary<string, ShortValueRecord>();

	/// <summary>
	/// Shared by every ShortValueSheet; registration order decides which sheet wins in Find when
	/// keys repeat across sheets.
	/// </summary>
	private static System.Collections.Generic.List<ShortValueSheet> s_SheetList = new System.Collections.Generic.List<ShortValueSheet>();

	/// <summary>
	/// Number of Register calls not yet matched by Unregister.
	/// </summary>
	private int _refCounter = 0;

	/// <summary>
	/// Returns null when the key is absent; a null id makes TryGetValue throw, which static Find
	/// avoids by checking first.
	/// </summary>
	public ShortValueRecord FindRecord(string id)
	{
		ShortValueRecord  retValue;
		_recordDic.TryGetValue(id, out retValue);
		
		return retValue;
	}

	public int getRecordNum()
	{
		return _recordDic.Count;
	}

	/// <summary>
	/// Each call rebuilds the index from dataLines, so re-registering picks up changed rows. Add
	/// throws on a null or duplicate key, leaving the index partly filled and the sheet neither
	/// added to the list nor counted.
	/// </summary>
	public override void Register()
	{
		_recordDic.Clear();
		
		for(int i = 0 ;i < dataLines.Length ;i++ )
		{
			dataLines[i].init();
			_recordDic.Add(dataLines[i].GetKey(),dataLines[i]);
		} 
			
		if(!s_SheetList.Contains(this))
		{
			s_SheetList.Add(this);
			_refCounter = 1;
		}else{
			_refCounter++;
		}
	}
	
	/// <summary>
	/// Does nothing for a sheet that is not in the list. With a counter of 3 it takes three calls:
	/// 3 to 2, 2 to 1, then removal and clearing.
	/// </summary>
	public override void Unregister()
	{
		if(s_SheetList.Contains(this))
		{
			if(_refCounter > 1)
			{
				_refCounter--;
			}else{
				s_SheetList.Remove(this);
				_recordDic.Clear();
				_refCounter = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns null for a null or empty id, or when no registered sheet holds the key.
	/// </summary>
	public static ShortValueRecord Find(string id)
	{
		if(string.IsNullOrEmpty(id))
			return null;
		
		for(int  i = 0 ;i < s_SheetList.Count; ++i)
		{
			ShortValueRecord retValue = s_SheetList[i].FindRecord(id);
			if(retValue != null)
				return retValue;
		}
		return null;
	}
	
	/// <summary>
	/// Sums the per-sheet counts, so a key present in two registered sheets is counted twice.
	/// </summary>
	public static int GetRecordNum()
	{
		int num = 0;
		for(int  i = 0 ;i < s_SheetList.Count; ++i)
		{
			num += s_SheetList[i].getRecordNum() ;
		}
		return num;
	}

	
	/// <summary>
	/// Lazy: sheets are read only as the caller iterates, so registering or unregistering meanwhile
	/// changes what is visited, and changing a sheet's dictionary during its own enumeration makes
	/// the enumerator throw. Order within a sheet follows dictionary enumeration.
	/// </summary>
	public static System.Collections.Generic.IEnumerable<ShortValueRecord> GetRecords()
	{
		for(var i =0 ;i< s_SheetList.Count; ++i)
		{
		 	foreach(var record in s_SheetList[i]._recordDic)
		 		yield return record.Value;
		}
	}
}

[System.Serializable]
public class StringValueSheet : DatasheetBase
{ 
	/// <summary>
	/// Same caching and refresh rule as ShortValueRef, resolved through StringValueSheet.Find.
	/// </summary>
	public struct StringValueRef
	{
		private string m_id;
		private int m_dsPackIndex;
		private StringValueSheet.StringValueRecord	m_ds;
		
		public StringValueRef(string id){
			m_id = id;
			m_dsPackIndex= -1;
			m_ds = null;
		}
		
		public StringValueSheet.StringValueRecord GetData()
		{
			if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) 
			{
				m_dsPackIndex = Api.GetDsPackIndex();
				m_ds = StringValueSheet.Find(m_id);
			}
			return m_ds;
		}
	}

		
	/// <summary>
	/// A key plus two strings; the text getters return the stored strings directly, with no hash
	/// comparison.
	/// </summary>
	[System.Serializable]
	public class StringValueRecord
	{
		private int _hashSeed;
		[SerializeField]
		private string mc8a6512ad416a225e578c16deaddb2ad;
		[SerializeField]
		private string m1b083bee92eae842bbd38d8e541fe476;
		[SerializeField]
		private string m0bfd332fd3d1246eb95f2b65801e563c;
	
		

		private ushort getHash(int value)
		{
			return (ushort)((value & 0xffff) + (value >> 16) & 0xffff); 
		}
		

		/// <summary>
		/// Only sets the seed; no per-field state is derived here.
		/// </summary>
		public void init()
		{
			_hashSeed = GetHashCode();
		}
		
		public string GetKey(){ return mc8a6512ad416a225e578c16deaddb2ad; }
		public void SetKey(string id){ mc8a6512ad416a225e578c16deaddb2ad = id; }
		public string GetText1()
		{
			return m1b083bee92eae842bbd38d8e541fe476;
		}
		public string GetText2()
		{
			return m0bfd332fd3d1246eb95f2b65801e563c;
		}
	};
	
	public StringValueRecord[] dataLines;
	
	
	
	
	private System.Collections.Generic.Dictionary<string, StringValueRecord> _recordDic = new System.Collections.Generic.Dictionary<string, StringValueRecord>();

	private static System.Collections.Generic.List<StringValueSheet> s_SheetList = new System.Collections.Generic.List<StringValueSheet>();

	private int _refCounter = 0;

	public StringValueRecord FindRecord(string id)
	{
		StringValueRecord  retValue;
		_recordDic.TryGetValue(id, out retValue);
		
		return retValue;
	}

	public int getRecordNum()
	{
		return _recordDic.Count;
	}

	/// <summary>
	/// Same rebuild and reference counting as in ShortValueSheet, including the throw on a null or
	/// duplicate key.
	/// </summary>
	public override void Register()
	{
		_recordDic.Clear();
		
		for(int i = 0 ;i < dataLines.Length ;i++ )
		{
			dataLines[i].init();
			_recordDic.Add(dataLines[i].GetKey(),dataLines[i]);
		} 
			
		if(!s_SheetList.Contains(this))
		{
			s_SheetList.Add(this);
			_refCounter = 1;
		}else{
			_refCounter++;
		}
	}
	
	public override void Unregister()
	{
		if(s_SheetList.Contains(this))
		{
			if(_refCounter > 1)
			{
				_refCounter--;
			}else{
				s_SheetList.Remove(this);
				_recordDic.Clear();
				_refCounter = 0;
			}
		}
	}
	
	/// <summary>
	/// The first registered StringValueSheet holding the key wins.
	/// </summary>
	public static StringValueRecord Find(string id)
	{
		if(string.IsNullOrEmpty(id))
			return null;
		
		for(int  i = 0 ;i < s_SheetList.Count; ++i)
		{
			StringValueRecord retValue = s_SheetList[i].FindRecord(id);
			if(retValue != null)
				return retValue;
		}
		return null;
	}
	
	public static int GetRecordNum()
	{
		int num = 0;
		for(int  i = 0 ;i < s_SheetList.Count; ++i)
		{
			num += s_SheetList[i].getRecordNum() ;
		}
		return num;
	}

	
	/// <summary>
	/// Lazy, like the ShortValueSheet version, and subject to the same enumeration rules.
	/// </summary>
	public static System.Collections.Generic.IEnumerable<StringValueRecord> GetRecords()
	{
		for(var i =0 ;i< s_SheetList.Count; ++i)
		{
		 	foreach(var record in s_SheetList[i]._recordDic)
		 		yield return record.Value;
		}
	}
}

[System.Serializable]
public class MixedValueSheet : DatasheetBase
{ 
	/// <summary>
	/// Same caching and refresh rule as ShortValueRef, resolved through MixedValueSheet.Find.
	/// </summary>
	public struct MixedValueRef
	{
		private string m_id;
		private int m_dsPackIndex;
		private MixedValueSheet.MixedValueRecord	m_ds;
		
		public MixedValueRef(string id){
			m_id = id;
			m_dsPackIndex= -1;
			m_ds = null;
		}
		
		public MixedValueSheet.MixedValueRecord GetData()
		{
			if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) 
			{
				m_dsPackIndex = Api.GetDsPackIndex();
				m_ds = MixedValueSheet.Find(m_id);
			}
			return m_ds;
		}
	}

		
	/// <summary>
	/// A key plus int and string fields; most are returned as stored, while two strings are also
	/// read once as 64-bit numbers in init.
	/// </summary>
	[System.Serializable]
	public class MixedValueRecord
	{
		private int _hashSeed;
		[SerializeField]
		private string m4e687dbebb4e2bdade687adf4bd6c3b3;
		[SerializeField]
		private int m044e6a88b0d620edaec5445e52586d72;
		[SerializeField]
		private int m7a957ecc8425fff187937abeb4842953;
		[SerializeField]
		private int m328305258a832ab3c97abfac4ecd729a;
		[SerializeField]
		private string mfeab1e3a46fef5adc8db60b763d19d4a;
		[SerializeField]
		private string ma50976126294818c225156cfd446ed62;
		[SerializeField]
		private int m25dc1fe4fd95bed2f623e5876de1c872;
		[SerializeField]
		private string m6abeff6cae4f10b410b1f095903b67ae;
		[SerializeField]
		private int m102712812d51ac2cef5249aaa79a4455;
		[SerializeField]
		private string maa9e84d68eb442fc232d9343d6bb3881;
		[SerializeField]
		private int m5f566b26952f24cc4df2bc6d707236d2;
		[SerializeField]
		private string m36b08edfc13a3b40143bdf5244b97267;
		[SerializeField]
		private int m41decacf412b118fe98fd341426dab9b;
		[SerializeField]
		private string md723ba291f079928ad6d8cf91fc5ad08;
		[SerializeField]
		private int mf8ffa8d051ee0a0812d05dfca4e3a6ab;
		[SerializeField]
		private string m1d4270d14aedac7f7464eb4025e0cf1e;
		[SerializeField]
		private int mf725fe0528fcd3783ac97bd2106f9b08;
		[SerializeField]
		private string m0b1586feea1b78b0de9d5fe6f2a9c70e;
		[SerializeField]
		private int m194bc403229a8c4c168cb968a813c301;
		[SerializeField]
		private string meebc528347a04461109eaaf38828fdb2;
		[SerializeField]
		private int m9c20595a19f5b048cafd88273985f461;
		[SerializeField]
		private string m06930131c04b72035684aaed95de1937;
		[SerializeField]
		private int mbb4e6c0f2b8a11e659c0ba7776d768d6;
		[SerializeField]
		private string mcbfc86da09f8a45900e08a3e924e4bc0;
		[SerializeField]
		private int m55e54b4ca4529e3373484b705c545082;
		[SerializeField]
		private string mc388814a96aba9e649739ec60e3371f6;
		[SerializeField]
		private int m41c3417893eb7c056a4150f5d972a68d;
		[SerializeField]
		private string m3d2cec800160657b20fc8a0cbeb25e1f;
		[SerializeField]
		private int m9be5e6f9c27eb5478b36a83060927cc1;
		[SerializeField]
		private string mc8ec71dc25616da1e6c9fbd3f7475b5f;
		[SerializeField]
		private int mfce573060f7e194ec962c015a260cd26;
	
		/// <summary>
		/// Parsed copies of the second and third serialized string fields; both stay 0 until init
		/// runs.
		/// </summary>
		private long _text2Long;
		private long _text3Long;
		
		private ushort getHash(int value)
		{
			return (ushort)((value & 0xffff) + (value >> 16) & 0xffff); 
		}
		

		/// <summary>
		/// TryParse writes 0 when the text is null, empty, not an integer or outside the Int64
		/// range, e.g. "1234" gives 1234 and "12a" gives 0. The parsed values are not refreshed if
		/// the strings change after init.
		/// </summary>
		public void init()
		{
			_hashSeed = GetHashCode();
			System.Int64.TryParse(mfeab1e3a46fef5adc8db60b763d19d4a, out _text2Long);
			System.Int64.TryParse(ma50976126294818c225156cfd446ed62, out _text3Long);
		}
		
		public string GetKey(){ return m4e687dbebb4e2bdade687adf4bd6c3b3; }
		public void SetKey(string id){ m4e687dbebb4e2bdade687adf4bd6c3b3 = id; }
		public int GetNumber1(){ return m044e6a88b0d620edaec5445e52586d72; }
		public int GetNumber2(){ return m7a957ecc8425fff187937abeb4842953; }
		public int GetNumber3(){ return m328305258a832ab3c97abfac4ecd729a; }
		/// <summary>
		/// Returns the number parsed at init, not a fresh parse of the current string.
		/// </summary>
		public long GetText2Long()
		{
			return _text2Long;
		}
		public long GetText3Long()
		{
			return _text3Long;
		}
		public int GetNumber4(){ return m25dc1fe4fd95bed2f623e5876de1c872; }
		public string GetText4(){ return m6abeff6cae4f10b410b1f095903b67ae; }
		public int GetNumber5(){ return m102712812d51ac2cef5249aaa79a4455; }
		public string GetText5(){ return maa9e84d68eb442fc232d9343d6bb3881; }
		public int GetNumber6(){ return m5f566b26952f24cc4df2bc6d707236d2; }
		public string GetText6(){ return m36b08edfc13a3b40143bdf5244b97267; }
		public int GetNumber7(){ return m41decacf412b118fe98fd341426dab9b; }
		public string GetText7(){ return md723ba291f079928ad6d8cf91fc5ad08; }
		public int GetNumber8(){ return mf8ffa8d051ee0a0812d05dfca4e3a6ab; }
		public string GetText8(){ return m1d4270d14aedac7f7464eb4025e0cf1e; }
		public int GetNumber9(){ return mf725fe0528fcd3783ac97bd2106f9b08; }
		public string GetText9(){ return m0b1586feea1b78b0de9d5fe6f2a9c70e; }
		public int GetNumber10(){ return m194bc403229a8c4c168cb968a813c301; }
		public string GetText10(){ return meebc528347a04461109eaaf38828fdb2; }
		public int GetNumber11(){ return m9c20595a19f5b048cafd88273985f461; }
		public string GetText11(){ return m06930131c04b72035684aaed95de1937; }
		public int GetNumber12(){ return mbb4e6c0f2b8a11e659c0ba7776d768d6; }
		public string GetText12(){ return mcbfc86da09f8a45900e08a3e924e4bc0; }
		public int GetNumber13(){ return m55e54b4ca4529e3373484b705c545082; }
		public string GetText13(){ return mc388814a96aba9e649739ec60e3371f6; }
		public int GetNumber14(){ return m41c3417893eb7c056a4150f5d972a68d; }
		public string GetText14(){ return m3d2cec800160657b20fc8a0cbeb25e1f; }
		public int GetNumber15(){ return m9be5e6f9c27eb5478b36a83060927cc1; }
		public string GetText15(){ return mc8ec71dc25616da1e6c9fbd3f7475b5f; }
		public int GetNumber16(){ return mfce573060f7e194ec962c015a260cd26; }
	};
	
	public MixedValueRecord[] dataLines;
	
	
	
	
	private System.Collections.Generic.Dictionary<string, MixedValueRecord> _recordDic = new System.Collections.Generic.Dictionary<string, MixedValueRecord>();

	private static System.Collections.Generic.List<MixedValueSheet> s_SheetList = new System.Collections.Generic.List<MixedValueSheet>();

	private int _refCounter = 0;

	public MixedValueRecord FindRecord(string id)
	{
		MixedValueRecord  retValue;
		_recordDic.TryGetValue(id, out retValue);
		
		return retValue;
	}

	public int getRecordNum()
	{
		return _recordDic.Count;
	}

	/// <summary>
	/// Same rebuild and reference counting as in ShortValueSheet, including the throw on a null or
	/// duplicate key.
	/// </summary>
	public override void Register()
	{
		_recordDic.Clear();
		
		for(int i = 0 ;i < dataLines.Length ;i++ )
		{
			dataLines[i].init();
			_recordDic.Add(dataLines[i].GetKey(),dataLines[i]);
		} 
			
		if(!s_SheetList.Contains(this))
		{
			s_SheetList.Add(this);
			_refCounter = 1;
		}else{
			_refCounter++;
		}
	}
	
	public override void Unregister()
	{
		if(s_SheetList.Contains(this))
		{
			if(_refCounter > 1)
			{
				_refCounter--;
			}else{
				s_SheetList.Remove(this);
				_recordDic.Clear();
				_refCounter = 0;
			}
		}
	}
	
	/// <summary>
	/// The first registered MixedValueSheet holding the key wins; a null or empty id returns null.
	/// </summary>
	public static MixedValueRecord Find(string id)
	{
		if(string.IsNullOrEmpty(id))
			return null;
		
		for(int  i = 0 ;i < s_SheetList.Count; ++i)
		{
			MixedValueRecord retValue = s_SheetList[i].FindRecord(id);
			if(retValue != null)
				return retValue;
		}
		return null;
	}
	
	public static int GetRecordNum()
	{
		int num = 0;
		for(int  i = 0 ;i < s_SheetList.Count; ++i)
		{
			num += s_SheetList[i].getRecordNum() ;
		}
		return num;
	}

	
	/// <summary>
	/// Lazy, like the ShortValueSheet version, and subject to the same enumeration rules.
	/// </summary>
	public static System.Collections.Generic.IEnumerable<MixedValueRecord> GetRecords()
	{
		for(var i =0 ;i< s_SheetList.Count; ++i)
		{
		 	foreach(var record in s_SheetList[i]._recordDic)
		 		yield return record.Value;
		}
	}
}

}
