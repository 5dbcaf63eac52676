using System;
using System.Collections.Generic;
using UnityEngine;
#if !DATASHEET
using Ixrelin;
#endif
namespace Ixrelin.DataSheet 
{
	[Serializable]
	public class RecordSheet3 : DatasheetBase
	{
		public struct RecordRef
		{
			string				m_id;		//!< データレコードのキー
			int					m_dsPackIndex;
			Record		m_ds;

			public RecordRef( string id )
			{
				m_id  = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

		public Record		GetData()
			{
				if( m_ds == null || m_dsPackIndex != Api.GetDsPackIndex() ) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds  = Find( m_id );
				}
				return m_ds;
			}
		}



		[Serializable]
		public class Record
		{
			private int _hash;
			[SerializeField]
			private string		mf8f5e3d0ff0248b4c35b44590b3724d6;
			[SerializeField]
			private byte		m26ca6111ebc47ffcdd68c0fe9c427d0d;
			[SerializeField]
			private string		m7bd6e6ca4d2beb26ae85ea5519a846dd;
			[SerializeField]
			private byte		mbd1d0ad20238379e73445e692476c0c4;
			[SerializeField]
			private string		md24669d8a69a9c21396f0a8bd3e7a0ec;
			[SerializeField]
			private byte		m12765b05ab1e985e680c2913540f31d4;
			[SerializeField]
			private string		m43f33dcae476566237b01a6b6121116e;
			[SerializeField]
			private byte		m077528aa17dedef8b42f079856c750d9;
			[SerializeField]
			private string		mfd361aa852511a4befd0c97f716e7dff;
			[SerializeField]
			private byte		m92ffa8755e2471c4038791d593782198;
			[SerializeField]
			private string		mbccf3619f23cbb5de70679df9b1ff326;
			[SerializeField]
			private byte		mb9ae1687a6299caccb15c6dddce03285;
			[SerializeField]
			private string		m14d4f62b29ec54ce23759a610d49532f;
			[SerializeField]
			private byte		m11cf4db76e85f4492692e4abf283dbb4;
			[SerializeField]
			private string		m948b75a1e96787f9d1756dfe3560cbe7;
			[SerializeField]
			private byte		m53410c0e009a92f9aa9f6e3d8110c455;
			[SerializeField]
			private string		m0da75fef20d825e4cc8470308cca45fa;
			[SerializeField]
			private byte		mcbc543f9a930fa8bc72ffcff36c685d5;
			[SerializeField]
			private string		m60a922f3e67859cb8f67060550664a0d;
			[SerializeField]
			private byte		m5112848acd2414a05e2bfbe9cca8462d;
			[SerializeField]
			private string		mbb31bad379bf913712fe6c3ea96af4b6;
			[SerializeField]
			private byte		m242f19cb287ab384674cb764e650961d;
			[SerializeField]
			private string		m6b8bf2f57f6094abe1db6f1a4f1b0609;
			[SerializeField]
			private byte		m25792f4e0bb9f9ddc532972698c0da9e;
			[SerializeField]
			private string		macc90b88155745d27ab000a513ca6c81;
			[SerializeField]
			private byte		meaaf3581faca0dec885c9961b3670e0c;
			[SerializeField]
			private string		m1224c74c0e4b0ca1efa561b26a1abd4c;
			[SerializeField]
			private byte		mcb0f29862dac502ed53a6ab1be70e005;
			[SerializeField]
			private string		mefdedad71916e4608a15fc1f56af84fa;
			[SerializeField]
			private byte		md1265b8033cf4446af75430750381403;
			[SerializeField]
			private string		mb472fd798a6827d10024b7f3329f8b4c;
			[SerializeField]
			private byte		m825a7b7dbc8cd21f64916c910f5eb99d;
			[SerializeField]
			private string		m0ddc11e3f82efb7d3bdcda73b62074ae;
			[SerializeField]
			private byte		mef66b91ee430cc7bbb784da7be38a329;
			[SerializeField]
			private string		m2be2ebf4f831d198b60f91de25ef867b;
			[SerializeField]
			private byte		mfe196af37d4a9f9e54ece32da9fa3344;
			[SerializeField]
			private string		mfa4712e11d6bdadb35d1c260c101f28e;
			[SerializeField]
			private byte		m2b54b0edda71f48e66e9f5f65f65d9a2;
			[SerializeField]
			private string		m9b1650570920f1b6994fd247b7469fcc;
			[SerializeField]
			private byte		m725510f93a7dfe1d2d1c6674d2f4a233;
			[SerializeField]
			private string		m646f8c4a2db4d18de767f6f3f4e7bcbb;
			[SerializeField]
			private byte		m7e83a2a96327be911d36cfcdc954382d;
			[SerializeField]
			private string		m56758961752daef3b50683ad500a50c1;
			[SerializeField]
			private byte		m1528fa9a2edc38d59f13b746ccea2b7b;
			[SerializeField]
			private string		m8337858d99ab616a9508fcfbe97248fb;
			[SerializeField]
			private byte		me5d8f0568da5cb822d42a8c50e34ca75;
			[SerializeField]
			private string		mf0a8027fc876072c8a222e4c65d430d3;
			[SerializeField]
			private byte		mffc48b13abf5a5bec3d10c732f34b01d;
			[SerializeField]
			private string		m4da760afdc231e87d0ac74ee96270778;
			[SerializeField]
			private byte		m92d67c91e25af57c084d8689ca960da5;
			[SerializeField]
			private string		meb25492465350a7e683b06fe20c0c878;
			[SerializeField]
			private byte		mab00740e60616c59f24c4adbd20b14a2;
			[SerializeField]
			private string		m36caa3643a423a40b1ef91e9e289ee7a;
			[SerializeField]
			private byte		m56618fc1d9b6b12f581d2c44c76446cf;
			[SerializeField]
			private string		mb51a1aa5ce3ef2de8bac1ff1e1d0c98e;
			[SerializeField]
			private byte		m92ed35cc3b28a9b008a15066dcc1afdf;
			[SerializeField]
			private string		m4e109f6d333cda3113cf94a1ac79fbd9;
			[SerializeField]
			private byte		m4ed9e865e612d21b052fd45bf8ae9bef;
			[SerializeField]
			private string		md8ea6e315ca2bdede836349a610f8a1c;
			[SerializeField]
			private byte		m451ee5c55e0b7161936c5b005d09fa4f;
			[SerializeField]
			private string		m456c500090bcd715496dfa0586102bb3;
			[SerializeField]
			private byte		m820761acfc2764e10b8060f8a3cc91cb;
			[SerializeField]
			private string		m7b64b61c5b59412f29fc17a27b738e0f;
			[SerializeField]
			private byte		m8f172bffb29f04cfd7b39fad2752b2c5;
			[SerializeField]
			private string		md5e3b2a025f51a41ad2898791ca3b925;
			[SerializeField]
			private byte		m894f3ecf525124f99c25bd719f9f28a7;
			[SerializeField]
			private string		m6d5fa138b317f02516712ce97cf70b96;
			[SerializeField]
			private byte		m39ce76e327b8a5a88e90e291058e35a4;
			[SerializeField]
			private string		mb5dd1c1fdd923b2dc01cf754a28004f8;
			[SerializeField]
			private byte		mb9c39c7390fee300b2b530c909ca9b7b;
			[SerializeField]
			private string		mae1e05fef53898ee5b61da0a20ca1467;
			[SerializeField]
			private byte		m553c4c9dee45e1471365f0ef6c39196a;
			[SerializeField]
			private string		mcecbd94741ae22c4623f83d018f781c0;
			[SerializeField]
			private byte		m2e91a5df7697a00c02dbfb8dcc7b8f71;
			[SerializeField]
			private string		m1a574caed8213bcb439a282a1d8792be;
			[SerializeField]
			private byte		m92e0139fb56eb1b93559ac8c48d392d4;
			[SerializeField]
			private string		ma56807c71cd6287007c888715bbafa23;
			[SerializeField]
			private byte		m2e148926c3905296d220268feca925a1;
			[SerializeField]
			private string		m5ffbad8aff3a921e15ff3dc3fb63b9e5;
			[SerializeField]
			private byte		m89bb9db4a0a60d550171ee06766e6e4a;
			[SerializeField]
			private string		m2750dae88bf28f8064bedeb2c3796d68;
			  
			ushort getHash(int value)
			{
				return (ushort)(((value & 0x0000FFFF) + (value >> 16)) & 0x0000FFFF);
			}
			public void init()
			{
 				_hash = GetHashCode();
			}
			   
		  
			public string	GetRecordId()									{ return mf8f5e3d0ff0248b4c35b44590b3724d6;					}
			public void		SetRecordId( string id)					{ mf8f5e3d0ff0248b4c35b44590b3724d6 = id;						}
			public byte		GetByteValue01()									{ return m26ca6111ebc47ffcdd68c0fe9c427d0d;					}
			public string	GetTextValue02()									{ return m7bd6e6ca4d2beb26ae85ea5519a846dd;					}
			public byte		GetByteValue02()									{ return mbd1d0ad20238379e73445e692476c0c4;					}
			public string	GetTextValue03()									{ return md24669d8a69a9c21396f0a8bd3e7a0ec;					}
			public byte		GetByteValue03()									{ return m12765b05ab1e985e680c2913540f31d4;					}
			public string	GetTextValue04()									{ return m43f33dcae476566237b01a6b6121116e;					}
			public byte		GetByteValue04()									{ return m077528aa17dedef8b42f079856c750d9;					}
			public string	GetTextValue05()									{ return mfd361aa852511a4befd0c97f716e7dff;					}
			public byte		GetByteValue05()									{ return m92ffa8755e2471c4038791d593782198;					}
			public string	GetTextValue06()									{ return mbccf3619f23cbb5de70679df9b1ff326;					}
			public byte		GetByteValue06()									{ return mb9ae1687a6299caccb15c6dddce03285;					}
			public string	GetTextValue07()									{ return m14d4f62b29ec54ce23759a610d49532f;					}
			public byte		GetByteValue07()									{ return m11cf4db76e85f4492692e4abf283dbb4;					}
			public string	GetTextValue08()									{ return m948b75a1e96787f9d1756dfe3560cbe7;					}
			public byte		GetByteValue08()									{ return m53410c0e009a92f9aa9f6e3d8110c455;					}
			public string	GetTextValue09()									{ return m0da75fef20d825e4cc8470308cca45fa;					}
			public byte		GetByteValue09()									{ return mcbc543f9a930fa8bc72ffcff36c685d5;					}
			public string	GetTextValue10()									{ return m60a922f3e67859cb8f67060550664a0d;					}
			public byte		GetByteValue10()									{ return m5112848acd2414a05e2bfbe9cca8462d;					}
			public string	GetTextValue11()									{ return mbb31bad379bf913712fe6c3ea96af4b6;					}
			public byte		GetByteValue11()									{ return m242f19cb287ab384674cb764e650961d;					}
			public string	GetTextValue12()									{ return m6b8bf2f57f6094abe1db6f1a4f1b0609;					}
			public byte		GetByteValue12()									{ return m25792f4e0bb9f9ddc532972698c0da9e;					}
			public string	GetTextValue13()									{ return macc90b88155745d27ab000a513ca6c81;					}
			public byte		GetByteValue13()									{ return meaaf3581faca0dec885c9961b3670e0c;					}
			public string	GetTextValue14()									{ return m1224c74c0e4b0ca1efa561b26a1abd4c;					}
			public byte		GetByteValue14()									{ return mcb0f29862dac502ed53a6ab1be70e005;					}
			public string	GetTextValue15()									{ return mefdedad71916e4608a15fc1f56af84fa;					}
			public byte		GetByteValue15()									{ return md1265b8033cf4446af75430750381403;					}
			public string	GetTextValue16()									{ return mb472fd798a6827d10024b7f3329f8b4c;					}
			public byte		GetByteValue16()									{ return m825a7b7dbc8cd21f64916c910f5eb99d;					}
			public string	GetTextValue17()									{ return m0ddc11e3f82efb7d3bdcda73b62074ae;					}
			public byte		GetByteValue17()									{ return mef66b91ee430cc7bbb784da7be38a329;					}
			public string	GetTextValue18()									{ return m2be2ebf4f831d198b60f91de25ef867b;					}
			public byte		GetByteValue18()									{ return mfe196af37d4a9f9e54ece32da9fa3344;					}
			public string	GetTextValue19()									{ return mfa4712e11d6bdadb35d1c260c101f28e;					}
			public byte		GetByteValue19()									{ return m2b54b0edda71f48e66e9f5f65f65d9a2;					}
			public string	GetTextValue20()									{ return m9b1650570920f1b6994fd247b7469fcc;					}
			public byte		GetByteValue20()									{ return m725510f93a7dfe1d2d1c6674d2f4a233;					}
			public string	GetTextValue21()									{ return m646f8c4a2db4d18de767f6f3f4e7bcbb;					}
			public byte		GetByteValue21()									{ return m7e83a2a96327be911d36cfcdc954382d;					}
			public string	GetTextValue22()									{ return m56758961752daef3b50683ad500a50c1;					}
			public byte		GetByteValue22()									{ return m1528fa9a2edc38d59f13b746ccea2b7b;					}
			public string	GetTextValue23()									{ return m8337858d99ab616a9508fcfbe97248fb;					}
			public byte		GetByteValue23()									{ return me5d8f0568da5cb822d42a8c50e34ca75;					}
			public string	GetTextValue24()									{ return mf0a8027fc876072c8a222e4c65d430d3;					}
			public byte		GetByteValue24()									{ return mffc48b13abf5a5bec3d10c732f34b01d;					}
			public string	GetTextValue25()									{ return m4da760afdc231e87d0ac74ee96270778;					}
			public byte		GetByteValue25()									{ return m92d67c91e25af57c084d8689ca960da5;					}
			public string	GetTextValue26()									{ return meb25492465350a7e683b06fe20c0c878;					}
			public byte		GetByteValue26()									{ return mab00740e60616c59f24c4adbd20b14a2;					}
			public string	GetTextValue27()									{ return m36caa3643a423a40b1ef91e9e289ee7a;					}
			public byte		GetByteValue27()									{ return m56618fc1d9b6b12f581d2c44c76446cf;					}
			public string	GetTextValue28()									{ return mb51a1aa5ce3ef2de8bac1ff1e1d0c98e;					}
			public byte		GetByteValue28()									{ return m92ed35cc3b28a9b008a15066dcc1afdf;					}
			public string	GetTextValue29()									{ return m4e109f6d333cda3113cf94a1ac79fbd9;					}
			public byte		GetByteValue29()									{ return m4ed9e865e612d21b052fd45bf8ae9bef;					}
			public string	GetTextValue30()									{ return md8ea6e315ca2bdede836349a610f8a1c;					}
			public byte		GetByteValue30()									{ return m451ee5c55e0b7161936c5b005d09fa4f;					}
			public string	GetTextValue31()									{ return m456c500090bcd715496dfa0586102bb3;					}
			public byte		GetByteValue31()									{ return m820761acfc2764e10b8060f8a3cc91cb;					}
			public string	GetTextValue32()									{ return m7b64b61c5b59412f29fc17a27b738e0f;					}
			public byte		GetByteValue32()									{ return m8f172bffb29f04cfd7b39fad2752b2c5;					}
			public string	GetTextValue33()									{ return md5e3b2a025f51a41ad2898791ca3b925;					}
			public byte		GetByteValue33()									{ return m894f3ecf525124f99c25bd719f9f28a7;					}
			public string	GetTextValue34()									{ return m6d5fa138b317f02516712ce97cf70b96;					}
			public byte		GetByteValue34()									{ return m39ce76e327b8a5a88e90e291058e35a4;					}
			public string	GetTextValue35()									{ return mb5dd1c1fdd923b2dc01cf754a28004f8;					}
			public byte		GetByteValue35()									{ return mb9c39c7390fee300b2b530c909ca9b7b;					}
			public string	GetTextValue36()									{ return mae1e05fef53898ee5b61da0a20ca1467;					}
			public byte		GetByteValue36()									{ return m553c4c9dee45e1471365f0ef6c39196a;					}
			public string	GetTextValue37()									{ return mcecbd94741ae22c4623f83d018f781c0;					}
			public byte		GetByteValue37()									{ return m2e91a5df7697a00c02dbfb8dcc7b8f71;					}
			public string	GetTextValue38()									{ return m1a574caed8213bcb439a282a1d8792be;					}
			public byte		GetByteValue38()									{ return m92e0139fb56eb1b93559ac8c48d392d4;					}
			public string	GetTextValue39()									{ return ma56807c71cd6287007c888715bbafa23;					}
			public byte		GetByteValue39()									{ return m2e148926c3905296d220268feca925a1;					}
			public string	GetTextValue40()									{ return m5ffbad8aff3a921e15ff3dc3fb63b9e5;					}
			public byte		GetByteValue40()									{ return m89bb9db4a0a60d550171ee06766e6e4a;					}
			public string	GetTextValue41()									{ return m2750dae88bf28f8064bedeb2c3796d68;					}
		}
		public Record[] dataLines;
		Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();

		private static List< RecordSheet3>	s_SheetList = new List< RecordSheet3>( );
		private int        _refCounter			= 0;

		public Record find( string id )
		{
			Record ret;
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
				dataLines[i].init( );
				_recordDic.Add( dataLines[i].GetRecordId( ), dataLines[i] );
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

		public static Record Find( string id )
		{
			if( string.IsNullOrEmpty( id ) ) {
				return null;
			}
        
			for( int i = 0; i < s_SheetList.Count; i++ ) {
				Record ret = s_SheetList[i].find( id );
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
		
		public static IEnumerable<Record> GetRecords()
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
