/*
 * Holds one sheet of unit records from a serialized asset and lets the rest of the program look a
 * record up by its string id across every registered sheet. Register builds a per-sheet id
 * dictionary from dataLines and calls init on each Record to seed its per-field hashes. It also
 * adds the sheet to a static list shared by all sheets of this type, with a reference count so
 * that repeated Register and Unregister calls pair up. Static Find, GetRecordNum and GetRecords
 * walk that list in registration order. Getters for hashed fields recompute the hash and return 0
 * or an empty string when it no longer matches the one stored at init, so a field changed after
 * init reads as a default. RecordRef caches one looked-up record and looks it up again when
 * Api.GetDsPackIndex changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet {
	/// <summary>
	/// Each instance owns its records in dataLines; the id dictionary and reference count below
	/// start empty and at zero, and only Register and Unregister change them.
	/// </summary>
	[Serializable]
	public class RecordSheet11 : DatasheetBase {
		///<summary>
		///DataSheetアセットからRefを取得するためのstruct
		///</summary>
		public struct RecordRef {
			/// <summary>
			/// Lookup key passed to RecordSheet11.Find; a default-constructed RecordRef leaves it
			/// null, and Find returns null for a null or empty id, so GetData then yields null.
			/// </summary>
			private string m_id;
			/// <summary>
			/// Value of Api.GetDsPackIndex seen at the last lookup; the constructor sets -1, and
			/// GetData compares against it on every call to decide whether the cached record is
			/// stale.
			/// </summary>
			int m_dsPackIndex;
			/// <summary>
			/// Cached result of the last Find; it stays null when the id matched no registered
			/// record, which makes every later GetData call search again.
			/// </summary>
			RecordSheet11.Record m_ds;

			/// <summary>
			/// Only stores the id; no lookup happens until the first GetData call, so the ref can
			/// be built before any sheet is registered.
			/// </summary>
			public RecordRef(string id){
				m_id = id;
				// -1 together with the null cache makes sure the first GetData calls Find.
				m_dsPackIndex = -1;
				m_ds = null;
			}
			/// <summary>
			/// Returns the cached record, refreshing it first when nothing is cached or the pack
			/// index differs from the recorded one. Example: a ref built with "u01" first reads
			/// index 3 and finds the record; while the index stays 3, later calls skip Find; when
			/// it becomes 4, the next call searches all registered sheets again. Because RecordRef
			/// is a struct, the refreshed fields land in whichever copy GetData is called on.
			/// </summary>
			public RecordSheet11.Record GetData(){
				// Both conditions are checked so that a lookup that found nothing is retried and a
				// changed pack index discards the cached record.
				if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()){
					// The index is stored before Find runs, so if Find returns null, the next call
					// still retries through the null check even though the index now matches.
					m_dsPackIndex = Api.GetDsPackIndex();
					// Static RecordSheet11.Find: walks every registered sheet and returns the
					// first match, or null.
					m_ds = Find(m_id);
				}
				// Can be null when no registered sheet holds the id.
				return m_ds;
			}
		}
		///<summary>
		///データシート参照用DataLine
		///</summary>
		[Serializable]
		public class Record {
			///<summary>
			///識別ID(ハッシュ値)
			///</summary>		
			private int _hashSeed;
			///<summary>
			///識別ID
			///</summary>		
			[SerializeField]
			private string m2fdc5dfffb1b3d841ac3f8230f882c53;
			///<summary>
			///Attack Power
			///</summary>		
			[SerializeField]
			private sbyte m6480c21f15ae986a3abf61194fd6a37f;
			///<summary>
			///HP
			///</summary>		
			[SerializeField]
			private int m7e024ed285de34a9f7483eb072477c80;
			///<summary>
			///Range
			///</summary>		
			[SerializeField]
			private sbyte md11d39aa00a1b29455aa77cfc8557a01;
			///<summary>
			///MinDamage 
			///</summary>		
			[SerializeField]
			private short m8bafa3580a38581118515f64dbe08697;
			///<summary>
			///MaxDamage 
			///</summary>		
			[SerializeField]
			private byte m21dbca5ce47412490c8a97bbf74c2442;
			///<summary>
			///UseWpn 
			///</summary>		
			[SerializeField]
			private byte m8a3bfbf513f6871e9d6832321433dab2;
			///<summary>
			///InvSize 
			///</summary>		
			[SerializeField]
			private sbyte m916e055b3b2fa5a49f6c9670aab25f82;
			///<summary>
			///Speed 
			///</summary>		
			[SerializeField]
			private float m9b02e9b83111813487d1aa240f4833b9;
			///<summary>
			///ReloadTime 
			///</summary>		
			[SerializeField]
			private sbyte m1d0fa7d9f03c7e86ed69e0ee8a565ee0;
			///<summary>
			///ExpValue 
			///</summary>		
			[SerializeField]
			private sbyte m7ee7d219416a22fceb79f334a1f2fc1f;
			///<summary>
			///SpellResist 
			///</summary>		
			[SerializeField]
			private sbyte m6a0aa6e049137d9a8e92dec20aaa64cb;
			///<summary>
			///BaseStatHP 
			///</summary>		
			[SerializeField]
			private sbyte m9ecb1e034f9866450607e9da98148a9d;
			///<summary>
			///BaseStatPower 
			///</summary>		
			[SerializeField]
			private sbyte m04a93e010038a83253239d87b22d3a06;
			///<summary>
			///BaseStatFinesse 
			///</summary>		
			[SerializeField]
			private sbyte m7d487dda1c9be2c23f5fa6b7acd10f47;
			///<summary>
			///BaseStatDextarity 
			///</summary>		
			[SerializeField]
			private sbyte m4dee61ff41c4ca662eb531bfcb2a6a23;
			///<summary>
			///BaseStatMagic 
			///</summary>		
			[SerializeField]
			private float maf2cbc7dd405e1877acc7668fe3a8f1c;
			///<summary>
			///BaseStatMaht 
			///</summary>		
			[SerializeField]
			private float m232ee576923851b2f6b50a1e96174ebf;
			///<summary>
			///Elem1Alchemy 
			///</summary>		
			[SerializeField]
			private sbyte meaeea622f2586f161d1b5d11201c0a69;
			///<summary>
			///Elem2Alchemy 
			///</summary>		
			[SerializeField]
			private sbyte mda5f5a0a10736238394cfb52a181ed8d;
			///<summary>
			///TotalAlchemy 
			///</summary>		
			[SerializeField]
			private sbyte mda5c5330c6e22693cd8160b7b6526591;
			///<summary>
			///PdefDead 
			///</summary>		
			[SerializeField]
			private float me176aaa6d115116ed2b647278936a2b2;
			///<summary>
			///MDefDead 
			///</summary>		
			[SerializeField]
			private float me39535930c2a166dc7f08af0d4a3f085;
			///<summary>
			///FadeDelay 
			///</summary>		
			[SerializeField]
			private float madd012d8d79c7e5c2048f677f6440900;
			///<summary>
			///FadeTime 
			///</summary>		
		[SerializeField]
		private float m19340b45e9700c044b57b33544896804;
		///<summary>
		///AIEscapeTimer 
		///</summary>		
		[SerializeField]
		private float mc179e6de2e455a0fae14f121fd1f0ba1;
		///<summary>
		///AITurnTimer 
		///</summary>		
		[SerializeField]
		private float m784a87223acc0cdc943e93b2065a8bb1;
		///<summary>
		///EffectDuration 
		///</summary>		
		[SerializeField]
		private sbyte mc0e85657175b2f596f858b8e10884392;
		///<summary>
		///ManaUsage 
		///</summary>		
		[SerializeField]
		private sbyte m0b5ef1d7aab44405e1142d6288f406d1;
		///<summary>
		///label 
		///</summary>		
		[SerializeField]
		private string m141fbc6685aa36c47b8b7c97eeff932b;
		///<summary>
		///PdefCritypen 
		///</summary>		
		[SerializeField]
		private sbyte m0827f782a0736a8bd3451b1ec3f41d0d;
		///<summary>
		///MdefCritypen 
		///</summary>		
		[SerializeField]
		private float m5b62409e30cb02dcf332bc6e6a230550;
		///<summary>
		///ElemResElect 
		///</summary>		
		[SerializeField]
		private sbyte m7a51306dfca0f4ff577dca5f72a0532b;
		///<summary>
		///ElemResFire 
		///</summary>		
		[SerializeField]
		private sbyte m882baa1c0fb70bc90216be0d2aa79ddd;
		///<summary>
		///ElemResNature 
		///</summary>		
		[SerializeField]
		private sbyte m2bd390c8bd86a9a164765897b5eff2b0;
		///<summary>
		///ElemResAqua 
		///</summary>		
		[SerializeField]
		private sbyte m430d02b2372247604b38d02b4a89fbbc;
		///<summary>
		///ElemResWind 
		///</summary>		
		[SerializeField]
		private sbyte m231ee77ce8c939b2457cb3ca8ab78f93;
		///<summary>
		///ParryFront50 
		///</summary>		
		[SerializeField]
		private float md6f6f2ee9ba500c5f2af43e5bffad2a7;
		///<summary>
		///ParryLeft50 
		///</summary>		
		[SerializeField]
		private float m86cd0ccc62cd5f3f8eb9461852b6cd85;
		///<summary>
		///ParryRight50 
		///</summary>		
		[SerializeField]
		private float mfa094e7f6620ef2b4d68b4544c65408f;
		///<summary>
		///ParryBack50 
		///</summary>		
		[SerializeField]
		private float m0d2ccec47304af81817cc6a131997736;
		///<summary>
		///InterceptLevel 
		///</summary>		
		[SerializeField]
		private float m34aecdae7157dad35e91e3da2266c2e9;
		///<summary>
		///AllResCap 
		///</summary>		
		[SerializeField]
		private float m687b93e46ae46ca926adc9eb4dfb1e90;
		///<summary>
		///ParryCap 
		///</summary>		
		[SerializeField]
		private float mdf541d51f901116aefff3e5fab873955;
		///<summary>
		///InterceptCap 
		///</summary>		
		[SerializeField]
		private float m995e2c9aee92d96b04660c7c54468ac5;
		///<summary>
		///MP Type 
		///</summary>		
		[SerializeField]
		private sbyte m9e17441cdf951ca71ed0706662360844;
		///<summary>
		///Unit Name 
		///</summary>		
		[SerializeField]
		private string m3b077fed45cbed1fa872d91a1dee81f9;
		///<summary>
		///Unit Class 
		///</summary>		
		[SerializeField]
		private sbyte m455f1a5ca4e290d40f83badd91e5ce64;
		///<summary>
		///Interception 
		///</summary>		
		[SerializeField]
		private float me31f17862f7b60276749e90192ecab91;
		///<summary>
		///LvComponent Count 
		///</summary>		
		[SerializeField]
		private sbyte m99d4565ae0e7cf872ad0b12f991b8e2b;
		///<summary>
		///Material Prefab 
		///</summary>		
		[SerializeField]
		private string m8b2fab61720f468aea45d2b21b04e3e1;
		///<summary>
		///Weak Resist 
		///</summary>		
		[SerializeField]
		private sbyte m5a4b6ecadfe5376baa8592bdd9f5bcff;
		///<summary>
		///Specific Resist Name
		///</summary>		
		[SerializeField]
		private string m8591a1ab51ba49b8ef50d9055203cc80;
		///<summary>
		///CriticalHits +/- 
		///</summary>		
		[SerializeField]
		private sbyte mb2201f0f3d1ea910a2c30a8a3bb9d48c;
		///<summary>
		///CritBonusDamage 
		///</summary>		
		[SerializeField]
		private float mf65fe1a75198a3c50bff6adbde6b00d2;
		///<summary>
		///CritBonusType 
		///</summary>		
		[SerializeField]
		private sbyte mac42bb9efd71bc23506ab3f9a4c8c1bc;
		///<summary>
		///AI Class 
		///</summary>		
		[SerializeField]
		private string m6cef044bb59b31523e6bd30504521420;
		///<summary>
		///Summon Count 
		///</summary>		
		[SerializeField]
		private sbyte m1d38962d6dd30119213e0fe2f3c05849;
		///<summary>
		///Action Sound 
		///</summary>		
		[SerializeField]
		private string mf8f5925915bde482d976edd9095cfae4;
		///<summary>
		///summonType 
		///</summary>		
		[SerializeField]
		private sbyte m5f93a0df1b1a3d1e394dc3fb30f9f215;
		///<summary>
		///UnitNameID 
		///</summary>		
		[SerializeField]
		private string mac50ba663e7243030f3841c482c57913;
		///<summary>
		///FormationSlot 
		///</summary>		
		[SerializeField]
		private sbyte m76bf5e2c1b5fef91b2560692ca2a30a1;
		///<summary>
		///DeliveryTime 
		///</summary>		
		[SerializeField]
		private float m7372c7cf995e8baa9189a830d46bd7e0;
		///<summary>
		///FormationReq 
		///</summary>		
		[SerializeField]
		private sbyte m64d57da9d70930a9b188f4f6aa0c5614;
		///<summary>
		///Especial Effect 
		///</summary>		
		[SerializeField]
		private string mcf6f389be06b9cce31cd3518d6643f44;
		///<summary>
		///TargettingCapacity 
		///</summary>		
		[SerializeField]
		private sbyte m9b70af8142ac8ca91d80eb4a2318aae3;
		///<summary>
		///Physical 
		///</summary>		
		[SerializeField]
		private byte mbd10f0aef2b7c61687371c0f7de385d7;
		///<summary>
		///Blunt 
		///</summary>		
		[SerializeField]
		private sbyte m36dde0bc3246e78f0bd51c3450d9bc69;
		///<summary>
		///Pierce 
		///</summary>		
		[SerializeField]
		private sbyte m994d4e1ad0d9eda07321fcfbe6e87287;
		///<summary>
		///Slash 
		///</summary>		
		[SerializeField]
		private byte mf72ce828fb91fc639faaf341de2096f5;
		///<summary>
		///Electricity 
		///</summary>		
		[SerializeField]
		private sbyte m072c238da24e5125a477c2c5b84ee8d8;
		///<summary>
		///Fire 
		///</summary>		
		[SerializeField]
		private sbyte mdc5b205500ea1ed16341d9a4d9bee4a9;
		///<summary>
		///Nature 
		///</summary>		
		[SerializeField]
		private byte mf72b3b01d0de212265226b9dfba2c5ea;
		///<summary>
		///Aqua 
		///</summary>		
		[SerializeField]
		private sbyte m5d4c3b300c28febb20f7abbf7beaad79;
		///<summary>
		///Wind 
		///</summary>		
		[SerializeField]
		private sbyte m05ced7e20b8e7ecfe1d5eec04f8a8958;
		///<summary>
		///Dark 
		///</summary>		
		[SerializeField]
		private byte m70a7e54f6c07644bf87e004421d927b1;
		///<summary>
		///BaseStatVit Female 
		///</summary>		
		[SerializeField]
		private sbyte m5e403dbef69e407e4b9a5b563c445fde;
		///<summary>
		///BaseStatLuck Female 
		///</summary>		
		[SerializeField]
		private sbyte mb79886ee572ee2f554c46f5145cf8416;
		///<summary>
		///BaseStatSpeed Female 
		///</summary>		
		[SerializeField]
		private sbyte m70c89fc810477938f4eeac016e2055ce;
		///<summary>
		///Summon Value 
		///</summary>		
		[SerializeField]
		private sbyte m12ebb6afd07060242bfe21c0178cefaf;
		///<summary>
		///Reinforce 
		///</summary>		
		[SerializeField]
		private sbyte me44ce20290e51b9ea8fae862404f5c3a;
		///<summary>
		///Summon Units Alt 
		///</summary>		
		[SerializeField]
		private sbyte m369fe0e4d9dfa5eecfb7a1f0bae80247;
		///<summary>
		///Preemptive Attack 
		///</summary>		
		[SerializeField]
		private sbyte md69431b76192699cbedacd669dc284fa;
		///<summary>
		///Backstrike 
		///</summary>		
		[SerializeField]
		private sbyte m7bba01a2f507fd8c2e0feac0b009158b;
		///<summary>
		///Alchemist Range 
		///</summary>		
		[SerializeField]
		private sbyte m59bd45ae375900390ea6f7d2ab2ea88f;
		///<summary>
		///Evade Power 
		///</summary>		
		[SerializeField]
		private sbyte ma3d44aa2011f9e3ad0644ffc1b047e47;
		///<summary>
		///Evade Magic 
		///</summary>		
		[SerializeField]
		private sbyte m317ee35c0d8b1285d464d1cf3cbec679;
		///<summary>
		///Initiative 
		///</summary>		
		[SerializeField]
		private sbyte m8b4494fe23119999ace4ff4b41a525ee;
		///<summary>
		///Pierce Res % 
		///</summary>		
		[SerializeField]
		private sbyte m02098c3d17353afd8f6000ecad8f886a;
		///<summary>
		///Pierce Module 
		///</summary>		
		[SerializeField]
		private sbyte mf0b63c5efb335f74ebbc37be6a08c8f1;
		///<summary>
		///Pierce Power 
		///</summary>		
		[SerializeField]
		private sbyte m05e479ff48cc0cafe570446874341c77;
		///<summary>
		///Cover % 
		///</summary>		
		[SerializeField]
		private sbyte m4266b2d615fbe00cbf8b53d7f77657ba;
		///<summary>
		///Cover Range 
		///</summary>		
		[SerializeField]
		private sbyte m22904269df339b1d70e6f2e65deae9c8;
		///<summary>
		///Cover Power 
		///</summary>		
		[SerializeField]
		private sbyte m56abe6d2194e9214b05c2c15e4a6d3a5;
		///<summary>
		///action1 
		///</summary>		
		[SerializeField]
		private string[] m2c8f11c2c6c9758a89a28fa2469923c3 = new string[2];

			///<summary>
			///Attack Power(Hash)
			///</summary>		
			private ushort attackPowerHash;
			///<summary>
			///HP(Hash)
			///</summary>		
			private ushort hpHash;
			///<summary>
			///Range(Hash)
			///</summary>		
			private ushort rangeHash;
			///<summary>
			///MinDamage (Hash)
			///</summary>		
			private ushort minDamageHash;
			///<summary>
			///MaxDamage (Hash)
			///</summary>		
			private ushort maxDamageHash;
			///<summary>
			///UseWpn (Hash)
			///</summary>		
			private ushort useWpnHash;
			///<summary>
			///InvSize (Hash)
			///</summary>		
			private ushort invSizeHash;
			///<summary>
			///Speed (Hash)
			///</summary>		
			private ushort speedHash;
			///<summary>
			///ReloadTime (Hash)
			///</summary>		
			private ushort reloadTimeHash;
			///<summary>
			///ExpValue (Hash)
			///</summary>		
			private ushort expValueHash;
			///<summary>
			///SpellResist (Hash)
			///</summary>		
			private ushort spellResistHash;
			///<summary>
			///BaseStatHP (Hash)
			///</summary>		
			private ushort baseStatHpHash;
			///<summary>
			///BaseStatPower (Hash)
			///</summary>		
			private ushort baseStatPowerHash;
			///<summary>
			///BaseStatFinesse (Hash)
			///</summary>		
			private ushort baseStatFinesseHash;
			///<summary>
			///BaseStatDextarity (Hash)
			///</summary>		
			private ushort baseStatDexterityHash;
			///<summary>
			///BaseStatMagic (Hash)
			///</summary>		
			private ushort baseStatMagicHash;
			///<summary>
			///BaseStatMaht (Hash)
			///</summary>		
			private ushort baseStatMahtHash;
			///<summary>
			///Elem1Alchemy (Hash)
			///</summary>		
			private ushort elem1AlchemyHash;
			///<summary>
			///Elem2Alchemy (Hash)
			///</summary>		
			private ushort elem2AlchemyHash;
			///<summary>
			///TotalAlchemy (Hash)
			///</summary>		
			private ushort totalAlchemyHash;
			///<summary>
			///PdefDead (Hash)
			///</summary>		
			private ushort pdefDeadHash;
			///<summary>
			///MDefDead (Hash)
			///</summary>		
			private ushort mdefDeadHash;
			///<summary>
			///FadeDelay (Hash)
			///</summary>		
			private ushort fadeDelayHash;
			///<summary>
			///FadeTime (Hash)
			///</summary>		
			private ushort fadeTimeHash;
			///<summary>
			///AIEscapeTimer (Hash)
			///</summary>		
		private ushort aiEscapeTimerHash;
		///<summary>
		///AITurnTimer (Hash)
		///</summary>		
		private ushort aiTurnTimerHash;
		///<summary>
		///EffectDuration (Hash)
		///</summary>		
		private ushort effectDurationHash;
		///<summary>
		///ManaUsage (Hash)
		///</summary>		
		private ushort manaUsageHash;
		///<summary>
		///label (Hash)
		///</summary>		
		private ushort labelHash;
		///<summary>
		///PdefCritypen (Hash)
		///</summary>		
		private ushort pdefCritypenHash;
		///<summary>
		///MdefCritypen (Hash)
		///</summary>		
		private ushort mdefCritypenHash;
		///<summary>
		///ElemResElect (Hash)
		///</summary>		
		private ushort elemResElectHash;
		///<summary>
		///ElemResFire (Hash)
		///</summary>		
		private ushort elemResFireHash;
		///<summary>
		///ElemResNature (Hash)
		///</summary>		
		private ushort elemResNatureHash;
		///<summary>
		///ElemResWind (Hash)
		///</summary>		
		private ushort elemResWindHash;
		///<summary>
		///ParryFront50 (Hash)
		///</summary>		
		private ushort parryFront50Hash;
		///<summary>
		///ParryLeft50 (Hash)
		///</summary>		
		private ushort parryLeft50Hash;
		///<summary>
		///ParryRight50 (Hash)
		///</summary>		
		private ushort parryRight50Hash;
		///<summary>
		///ParryBack50 (Hash)
		///</summary>		
		private ushort parryBack50Hash;
		///<summary>
		///InterceptLevel (Hash)
		///</summary>		
		private ushort interceptLevelHash;
		///<summary>
		///AllResCap (Hash)
		///</summary>		
		private ushort allResCapHash;
		///<summary>
		///ParryCap (Hash)
		///</summary>		
		private ushort parryCapHash;
		///<summary>
		///InterceptCap (Hash)
		///</summary>		
		private ushort interceptCapHash;
		///<summary>
		///summonType (Hash)
		///</summary>		
		private ushort summonTypeHash;
		///<summary>
		///UnitNameID (Hash)
		///</summary>		
		private ushort unitNameIdHash;
		///<summary>
		///TargettingCapacity (Hash)
		///</summary>		
		private ushort targettingCapacityHash;
		///<summary>
		///Physical (Hash)
		///</summary>		
		private ushort physicalHash;
		///<summary>
		///Blunt (Hash)
		///</summary>		
		private ushort bluntHash;
		///<summary>
		///Pierce (Hash)
		///</summary>		
		private ushort pierceHash;
		///<summary>
		///Slash (Hash)
		///</summary>		
		private ushort slashHash;
		///<summary>
		///Electricity (Hash)
		///</summary>		
		private ushort electricityHash;
		///<summary>
		///Fire (Hash)
		///</summary>		
		private ushort fireHash;
		///<summary>
		///Nature (Hash)
		///</summary>		
		private ushort natureHash;
		///<summary>
		///Aqua (Hash)
		///</summary>		
		private ushort aquaHash;
		///<summary>
		///Wind (Hash)
		///</summary>		
		private ushort windHash;
		///<summary>
		///Dark (Hash)
		///</summary>		
		private ushort darkHash;
		///<summary>
		///BaseStatVit Female (Hash)
		///</summary>		
		private ushort baseStatVitFemaleHash;
		///<summary>
		///BaseStatLuck Female (Hash)
		///</summary>		
		private ushort baseStatLuckFemaleHash;
		///<summary>
		///BaseStatSpeed Female (Hash)
		///</summary>		
		private ushort baseStatSpeedFemaleHash;
		///<summary>
		///Summon Value (Hash)
		///</summary>		
		private ushort summonValueHash;
		///<summary>
		///Reinforce (Hash)
		///</summary>		
		private ushort reinforceHash;
		///<summary>
		///Summon Units Alt (Hash)
		///</summary>		
		private ushort summonUnitsAltHash;
		///<summary>
		///Preemptive Attack (Hash)
		///</summary>		
		private ushort preemptiveAttackHash;
		///<summary>
		///Backstrike (Hash)
		///</summary>		
		private ushort backstrikeHash;
		///<summary>
		///Alchemist Range (Hash)
		///</summary>		
		private ushort alchemistRangeHash;
		///<summary>
		///Evade Power (Hash)
		///</summary>		
		private ushort evadePowerHash;
		///<summary>
		///Evade Magic (Hash)
		///</summary>		
		private ushort evadeMagicHash;
		///<summary>
		///Initiative (Hash)
		///</summary>		
		private ushort initiativeHash;
		///<summary>
		///Pierce Res % (Hash)
		///</summary>		
		private ushort pierceResPercentHash;
		///<summary>
		///Pierce Module (Hash)
		///</summary>		
		private ushort pierceModuleHash;
		///<summary>
		///Pierce Power (Hash)
		///</summary>		
		private ushort piercePowerHash;
		///<summary>
		///Cover % (Hash)
		///</summary>		
		private ushort coverPercentHash;
		///<summary>
		///Cover Range (Hash)
		///</summary>		
		private ushort coverRangeHash;
		///<summary>
		///Cover Power (Hash)
		///</summary>		
		private ushort coverPowerHash;
		///<summary>
		///action1 (Hash)
		///</summary>		
		private ushort[] action1Hash = new ushort[2];
			///<summary>
			///Hash変換関数
			///</summary>
			private ushort getHash(int value){
				// Folds a 32-bit int into 16 bits by adding its low half to its arithmetically
				// shifted high half; + binds tighter than &, so the sum is masked once more.
				// Examples: 0x00030005 gives 5 + 3 = 8; 0x0001FFFF gives 0xFFFF + 1 = 0x10000,
				// masked to 0; -1 gives 0xFFFF + (-1) = 0xFFFE, that is 65534. Different inputs
				// can fold to the same value, so a match means the field probably, not certainly,
				// still holds its init-time value.
				return (ushort)((value & 65535) + (value >> 16) & 65535);
			}
			///<summary>
			///ハッシュ値初期化
			///</summary>
			public void init(){
				// Seeds every check from this Record object's own GetHashCode, then stores a
				// folded hash of each checked field's hash code times that seed; the int product
				// wraps silently outside a checked context. Register calls this on each line
				// before the record becomes findable. Until init runs, the seed and all stored
				// hashes are 0, so getHash(value * 0) is 0, every check passes, and the getters
				// return raw values. Running init again accepts whatever the fields hold at that
				// moment as the new reference values.
				_hashSeed = GetHashCode();
				// The pattern each line follows: with a field hash code of 0x00010002 and a seed
				// of 2, the product 0x00020004 folds to 2 + 4 = 6, and the matching getter must
				// reproduce that 6 later.
				attackPowerHash = getHash(m6480c21f15ae986a3abf61194fd6a37f.GetHashCode()*_hashSeed);
				hpHash = getHash(m7e024ed285de34a9f7483eb072477c80.GetHashCode()*_hashSeed);
				rangeHash = getHash(md11d39aa00a1b29455aa77cfc8557a01.GetHashCode()*_hashSeed);
				minDamageHash = getHash(m8bafa3580a38581118515f64dbe08697.GetHashCode()*_hashSeed);
				maxDamageHash = getHash(m21dbca5ce47412490c8a97bbf74c2442.GetHashCode()*_hashSeed);
				useWpnHash = getHash(m8a3bfbf513f6871e9d6832321433dab2.GetHashCode()*_hashSeed);
				invSizeHash = getHash(m916e055b3b2fa5a49f6c9670aab25f82.GetHashCode()*_hashSeed);
				speedHash = getHash(m9b02e9b83111813487d1aa240f4833b9.GetHashCode()*_hashSeed);
				reloadTimeHash = getHash(m1d0fa7d9f03c7e86ed69e0ee8a565ee0.GetHashCode()*_hashSeed);
				expValueHash = getHash(m7ee7d219416a22fceb79f334a1f2fc1f.GetHashCode()*_hashSeed);
				spellResistHash = getHash(m6a0aa6e049137d9a8e92dec20aaa64cb.GetHashCode()*_hashSeed);
				baseStatHpHash = getHash(m9ecb1e034f9866450607e9da98148a9d.GetHashCode()*_hashSeed);
				baseStatPowerHash = getHash(m04a93e010038a83253239d87b22d3a06.GetHashCode()*_hashSeed);
				baseStatFinesseHash = getHash(m7d487dda1c9be2c23f5fa6b7acd10f47.GetHashCode()*_hashSeed);
				baseStatDexterityHash = getHash(m4dee61ff41c4ca662eb531bfcb2a6a23.GetHashCode()*_hashSeed);
				// BaseStatMagic and BaseStatMaht are float fields among sbyte neighbours; their
				// float hash codes go through the same fold.
				baseStatMagicHash = getHash(maf2cbc7dd405e1877acc7668fe3a8f1c.GetHashCode()*_hashSeed);
				baseStatMahtHash = getHash(m232ee576923851b2f6b50a1e96174ebf.GetHashCode()*_hashSeed);
				elem1AlchemyHash = getHash(meaeea622f2586f161d1b5d11201c0a69.GetHashCode()*_hashSeed);
				elem2AlchemyHash = getHash(mda5f5a0a10736238394cfb52a181ed8d.GetHashCode()*_hashSeed);
				totalAlchemyHash = getHash(mda5c5330c6e22693cd8160b7b6526591.GetHashCode()*_hashSeed);
				pdefDeadHash = getHash(me176aaa6d115116ed2b647278936a2b2.GetHashCode()*_hashSeed);
				mdefDeadHash = getHash(me39535930c2a166dc7f08af0d4a3f085.GetHashCode()*_hashSeed);
				fadeDelayHash = getHash(madd012d8d79c7e5c2048f677f6440900.GetHashCode()*_hashSeed);
				fadeTimeHash = getHash(m19340b45e9700c044b57b33544896804.GetHashCode()*_hashSeed);
				aiEscapeTimerHash = getHash(mc179e6de2e455a0fae14f121fd1f0ba1.GetHashCode()*_hashSeed);
				aiTurnTimerHash = getHash(m784a87223acc0cdc943e93b2065a8bb1.GetHashCode()*_hashSeed);
				effectDurationHash = getHash(mc0e85657175b2f596f858b8e10884392.GetHashCode()*_hashSeed);
				manaUsageHash = getHash(m0b5ef1d7aab44405e1142d6288f406d1.GetHashCode()*_hashSeed);
				// label is a string: if it is null, calling GetHashCode on it throws
				// NullReferenceException and init stops partway, so the hashes after this line
				// keep their previous values.
				labelHash = getHash(m141fbc6685aa36c47b8b7c97eeff932b.GetHashCode()*_hashSeed);
				pdefCritypenHash = getHash(m0827f782a0736a8bd3451b1ec3f41d0d.GetHashCode()*_hashSeed);
				mdefCritypenHash = getHash(m5b62409e30cb02dcf332bc6e6a230550.GetHashCode()*_hashSeed);
				elemResElectHash = getHash(m7a51306dfca0f4ff577dca5f72a0532b.GetHashCode()*_hashSeed);
				elemResFireHash = getHash(m882baa1c0fb70bc90216be0d2aa79ddd.GetHashCode()*_hashSeed);
				elemResNatureHash = getHash(m2bd390c8bd86a9a164765897b5eff2b0.GetHashCode()*_hashSeed);
				// The ElemResAqua field gets no hash between ElemResNature and this line, which is
				// why its getter has no check.
				elemResWindHash = getHash(m231ee77ce8c939b2457cb3ca8ab78f93.GetHashCode()*_hashSeed);
				parryFront50Hash = getHash(md6f6f2ee9ba500c5f2af43e5bffad2a7.GetHashCode()*_hashSeed);
				parryLeft50Hash = getHash(m86cd0ccc62cd5f3f8eb9461852b6cd85.GetHashCode()*_hashSeed);
				parryRight50Hash = getHash(mfa094e7f6620ef2b4d68b4544c65408f.GetHashCode()*_hashSeed);
				parryBack50Hash = getHash(m0d2ccec47304af81817cc6a131997736.GetHashCode()*_hashSeed);
				interceptLevelHash = getHash(m34aecdae7157dad35e91e3da2266c2e9.GetHashCode()*_hashSeed);
				allResCapHash = getHash(m687b93e46ae46ca926adc9eb4dfb1e90.GetHashCode()*_hashSeed);
				parryCapHash = getHash(mdf541d51f901116aefff3e5fab873955.GetHashCode()*_hashSeed);
				interceptCapHash = getHash(m995e2c9aee92d96b04660c7c54468ac5.GetHashCode()*_hashSeed);
				// The MP Type through Action Sound fields and the FormationSlot through Especial
				// Effect fields get no hash, so their getters return the fields directly;
				// summonType and UnitNameID, between those runs, are hashed.
				summonTypeHash = getHash(m5f93a0df1b1a3d1e394dc3fb30f9f215.GetHashCode()*_hashSeed);
				// UnitNameID is a string, so a null value throws here just as a null label does.
				unitNameIdHash = getHash(mac50ba663e7243030f3841c482c57913.GetHashCode()*_hashSeed);
				targettingCapacityHash = getHash(m9b70af8142ac8ca91d80eb4a2318aae3.GetHashCode()*_hashSeed);
				// Physical, Slash, Nature and Dark are byte fields, while their neighbours are
				// sbyte; the hashing is the same for every numeric type.
				physicalHash = getHash(mbd10f0aef2b7c61687371c0f7de385d7.GetHashCode()*_hashSeed);
				bluntHash = getHash(m36dde0bc3246e78f0bd51c3450d9bc69.GetHashCode()*_hashSeed);
				pierceHash = getHash(m994d4e1ad0d9eda07321fcfbe6e87287.GetHashCode()*_hashSeed);
				slashHash = getHash(mf72ce828fb91fc639faaf341de2096f5.GetHashCode()*_hashSeed);
				electricityHash = getHash(m072c238da24e5125a477c2c5b84ee8d8.GetHashCode()*_hashSeed);
				fireHash = getHash(mdc5b205500ea1ed16341d9a4d9bee4a9.GetHashCode()*_hashSeed);
				natureHash = getHash(mf72b3b01d0de212265226b9dfba2c5ea.GetHashCode()*_hashSeed);
				aquaHash = getHash(m5d4c3b300c28febb20f7abbf7beaad79.GetHashCode()*_hashSeed);
				windHash = getHash(m05ced7e20b8e7ecfe1d5eec04f8a8958.GetHashCode()*_hashSeed);
				darkHash = getHash(m70a7e54f6c07644bf87e004421d927b1.GetHashCode()*_hashSeed);
				baseStatVitFemaleHash = getHash(m5e403dbef69e407e4b9a5b563c445fde.GetHashCode()*_hashSeed);
				baseStatLuckFemaleHash = getHash(mb79886ee572ee2f554c46f5145cf8416.GetHashCode()*_hashSeed);
				baseStatSpeedFemaleHash = getHash(m70c89fc810477938f4eeac016e2055ce.GetHashCode()*_hashSeed);
				summonValueHash = getHash(m12ebb6afd07060242bfe21c0178cefaf.GetHashCode()*_hashSeed);
				reinforceHash = getHash(me44ce20290e51b9ea8fae862404f5c3a.GetHashCode()*_hashSeed);
				summonUnitsAltHash = getHash(m369fe0e4d9dfa5eecfb7a1f0bae80247.GetHashCode()*_hashSeed);
				preemptiveAttackHash = getHash(md69431b76192699cbedacd669dc284fa.GetHashCode()*_hashSeed);
				backstrikeHash = getHash(m7bba01a2f507fd8c2e0feac0b009158b.GetHashCode()*_hashSeed);
				alchemistRangeHash = getHash(m59bd45ae375900390ea6f7d2ab2ea88f.GetHashCode()*_hashSeed);
				evadePowerHash = getHash(ma3d44aa2011f9e3ad0644ffc1b047e47.GetHashCode()*_hashSeed);
				evadeMagicHash = getHash(m317ee35c0d8b1285d464d1cf3cbec679.GetHashCode()*_hashSeed);
				initiativeHash = getHash(m8b4494fe23119999ace4ff4b41a525ee.GetHashCode()*_hashSeed);
				pierceResPercentHash = getHash(m02098c3d17353afd8f6000ecad8f886a.GetHashCode()*_hashSeed);
				pierceModuleHash = getHash(mf0b63c5efb335f74ebbc37be6a08c8f1.GetHashCode()*_hashSeed);
				piercePowerHash = getHash(m05e479ff48cc0cafe570446874341c77.GetHashCode()*_hashSeed);
				coverPercentHash = getHash(m4266b2d615fbe00cbf8b53d7f77657ba.GetHashCode()*_hashSeed);
				coverRangeHash = getHash(m22904269df339b1d70e6f2e65deae9c8.GetHashCode()*_hashSeed);
				coverPowerHash = getHash(m56abe6d2194e9214b05c2c15e4a6d3a5.GetHashCode()*_hashSeed);
				// Hashes each action1 slot separately so Action1 can check an index on its own.
				// The loop follows the serialized array's length, and action1Hash is sized to match
				// it first.
				action1Hash = new ushort[m2c8f11c2c6c9758a89a28fa2469923c3.Length];
				for(var i = 0; i < m2c8f11c2c6c9758a89a28fa2469923c3.Length; i++){
					// A null element throws NullReferenceException here; since action1Hash has
					// already been replaced by a zero-filled array, the slots after the failing
					// one keep 0 and will most likely fail their checks.
					action1Hash[i] = getHash(m2c8f11c2c6c9758a89a28fa2469923c3[i].GetHashCode()*_hashSeed);
				}
			}
			///<summary>
			///識別ID
			///</summary>
			public string Id() {
				// Returned with no hash check. Register keys the dictionary with this value, so
				// changing it after Register does not move the record to the new key.
				return m2fdc5dfffb1b3d841ac3f8230f882c53;
			}
			///<summary>
			///識別IDの設定
			///</summary>
			public void SetId(string id) {
				// Only rewrites the field: a record already in _recordDic stays under its old key
				// until the next Register rebuilds the dictionary, and until then find with the
				// new id misses it.
				m2fdc5dfffb1b3d841ac3f8230f882c53 = id;
			}
			///<summary>
			///Attack Power
			///</summary>
			public sbyte AttackPower(){
				// Recomputes the folded hash of the current field with the same seed and returns 0
				// when it differs from attackPowerHash stored by init. Example: init stored 6; if
				// the field is later changed so its fold gives another value, callers see 0
				// instead of the new value. Each checked getter below repeats this pattern with
				// its own hash field.
				if(getHash(m6480c21f15ae986a3abf61194fd6a37f.GetHashCode()*_hashSeed) != attackPowerHash){
					return 0;
				}
				return m6480c21f15ae986a3abf61194fd6a37f;
			}
			///<summary>
			///HP
			///</summary>
			public int Hp(){
				// 0 is also a legitimate stored value, so callers cannot tell a failed check from
				// a real zero.
				if(getHash(m7e024ed285de34a9f7483eb072477c80.GetHashCode()*_hashSeed) != hpHash){
					return 0;
				}
				return m7e024ed285de34a9f7483eb072477c80;
			}
			///<summary>
			///Range
			///</summary>
			public sbyte Range(){
				if(getHash(md11d39aa00a1b29455aa77cfc8557a01.GetHashCode()*_hashSeed) != rangeHash){
					return 0;
				}
				return md11d39aa00a1b29455aa77cfc8557a01;
			}
			///<summary>
			///MinDamage 
			///</summary>
			public short MinDamage(){
				if(getHash(m8bafa3580a38581118515f64dbe08697.GetHashCode()*_hashSeed) != minDamageHash){
					return 0;
				}
				return m8bafa3580a38581118515f64dbe08697;
			}
			///<summary>
			///MaxDamage 
			///</summary>
			public byte MaxDamage(){
				// This column is byte rather than sbyte, so stored values run from 0 to 255, and a
				// failed check still reads as 0.
				if(getHash(m21dbca5ce47412490c8a97bbf74c2442.GetHashCode()*_hashSeed) != maxDamageHash){
					return 0;
				}
				return m21dbca5ce47412490c8a97bbf74c2442;
			}
			///<summary>
			///UseWpn 
			///</summary>
			public byte UseWpn(){
				if(getHash(m8a3bfbf513f6871e9d6832321433dab2.GetHashCode()*_hashSeed) != useWpnHash){
					return 0;
				}
				return m8a3bfbf513f6871e9d6832321433dab2;
			}
			///<summary>
			///InvSize 
			///</summary>
			public sbyte InvSize(){
				if(getHash(m916e055b3b2fa5a49f6c9670aab25f82.GetHashCode()*_hashSeed) != invSizeHash){
					return 0;
				}
				return m916e055b3b2fa5a49f6c9670aab25f82;
			}
			///<summary>
			///Speed 
			///</summary>
			public float Speed(){
				if(getHash(m9b02e9b83111813487d1aa240f4833b9.GetHashCode()*_hashSeed) != speedHash){
					return 0;
				}
				return m9b02e9b83111813487d1aa240f4833b9;
			}
			///<summary>
			///ReloadTime 
			///</summary>
			public sbyte ReloadTime(){
				if(getHash(m1d0fa7d9f03c7e86ed69e0ee8a565ee0.GetHashCode()*_hashSeed) != reloadTimeHash){
					return 0;
				}
				return m1d0fa7d9f03c7e86ed69e0ee8a565ee0;
			}
			///<summary>
			///ExpValue 
			///</summary>
			public sbyte ExpValue(){
				if(getHash(m7ee7d219416a22fceb79f334a1f2fc1f.GetHashCode()*_hashSeed) != expValueHash){
					return 0;
				}
				return m7ee7d219416a22fceb79f334a1f2fc1f;
			}
			///<summary>
			///SpellResist 
			///</summary>
			public sbyte SpellResist(){
				if(getHash(m6a0aa6e049137d9a8e92dec20aaa64cb.GetHashCode()*_hashSeed) != spellResistHash){
					return 0;
				}
				return m6a0aa6e049137d9a8e92dec20aaa64cb;
			}
			///<summary>
			///BaseStatHP 
			///</summary>
			public sbyte BaseStatHp(){
				if(getHash(m9ecb1e034f9866450607e9da98148a9d.GetHashCode()*_hashSeed) != baseStatHpHash){
					return 0;
				}
				return m9ecb1e034f9866450607e9da98148a9d;
			}
			///<summary>
			///BaseStatPower 
			///</summary>
			public sbyte BaseStatPower(){
				if(getHash(m04a93e010038a83253239d87b22d3a06.GetHashCode()*_hashSeed) != baseStatPowerHash){
					return 0;
				}
				return m04a93e010038a83253239d87b22d3a06;
			}
			///<summary>
			///BaseStatFinesse 
			///</summary>
			public sbyte BaseStatFinesse(){
				if(getHash(m7d487dda1c9be2c23f5fa6b7acd10f47.GetHashCode()*_hashSeed) != baseStatFinesseHash){
					return 0;
				}
				return m7d487dda1c9be2c23f5fa6b7acd10f47;
			}
			///<summary>
			///BaseStatDextarity 
			///</summary>
			public sbyte BaseStatDexterity(){
				if(getHash(m4dee61ff41c4ca662eb531bfcb2a6a23.GetHashCode()*_hashSeed) != baseStatDexterityHash){
					return 0;
				}
				return m4dee61ff41c4ca662eb531bfcb2a6a23;
			}
			///<summary>
			///BaseStatMagic 
			///</summary>
			public float BaseStatMagic(){
				if(getHash(maf2cbc7dd405e1877acc7668fe3a8f1c.GetHashCode()*_hashSeed) != baseStatMagicHash){
					return 0;
				}
				return maf2cbc7dd405e1877acc7668fe3a8f1c;
			}
			///<summary>
			///BaseStatMaht 
			///</summary>
			public float BaseStatMaht(){
				if(getHash(m232ee576923851b2f6b50a1e96174ebf.GetHashCode()*_hashSeed) != baseStatMahtHash){
					return 0;
				}
				return m232ee576923851b2f6b50a1e96174ebf;
			}
			///<summary>
			///Elem1Alchemy 
			///</summary>
			public sbyte Elem1Alchemy(){
				if(getHash(meaeea622f2586f161d1b5d11201c0a69.GetHashCode()*_hashSeed) != elem1AlchemyHash){
					return 0;
				}
				return meaeea622f2586f161d1b5d11201c0a69;
			}
			///<summary>
			///Elem2Alchemy 
			///</summary>
			public sbyte Elem2Alchemy(){
				if(getHash(mda5f5a0a10736238394cfb52a181ed8d.GetHashCode()*_hashSeed) != elem2AlchemyHash){
					return 0;
				}
				return mda5f5a0a10736238394cfb52a181ed8d;
			}
			///<summary>
			///TotalAlchemy 
			///</summary>
			public sbyte TotalAlchemy(){
				if(getHash(mda5c5330c6e22693cd8160b7b6526591.GetHashCode()*_hashSeed) != totalAlchemyHash){
					return 0;
				}
				return mda5c5330c6e22693cd8160b7b6526591;
			}
			///<summary>
			///PdefDead 
			///</summary>
			public float PdefDead(){
				if(getHash(me176aaa6d115116ed2b647278936a2b2.GetHashCode()*_hashSeed) != pdefDeadHash){
					return 0;
				}
				return me176aaa6d115116ed2b647278936a2b2;
			}
			///<summary>
			///MDefDead 
			///</summary>
			public float MdefDead(){
				if(getHash(me39535930c2a166dc7f08af0d4a3f085.GetHashCode()*_hashSeed) != mdefDeadHash){
					return 0;
				}
				return me39535930c2a166dc7f08af0d4a3f085;
			}
			///<summary>
			///FadeDelay 
			///</summary>
			public float FadeDelay(){
				if(getHash(madd012d8d79c7e5c2048f677f6440900.GetHashCode()*_hashSeed) != fadeDelayHash){
					return 0;
				}
				return madd012d8d79c7e5c2048f677f6440900;
			}
			///<summary>
			///FadeTime 
			///</summary>
			public float FadeTime(){
				if(getHash(m19340b45e9700c044b57b33544896804.GetHashCode()*_hashSeed) != fadeTimeHash){
					return 0;
				}
				return m19340b45e9700c044b57b33544896804;
			}
			///<summary>
			///AIEscapeTimer 
			///</summary>
			public float AiEscapeTimer(){
				if(getHash(mc179e6de2e455a0fae14f121fd1f0ba1.GetHashCode()*_hashSeed) != aiEscapeTimerHash){
					return 0;
				}
				return mc179e6de2e455a0fae14f121fd1f0ba1;
			}
			///<summary>
			///AITurnTimer 
			///</summary>
			public float AiTurnTimer(){
				if(getHash(m784a87223acc0cdc943e93b2065a8bb1.GetHashCode()*_hashSeed) != aiTurnTimerHash){
					return 0;
				}
				return m784a87223acc0cdc943e93b2065a8bb1;
			}
			///<summary>
			///EffectDuration 
			///</summary>
			public sbyte EffectDuration(){
				if(getHash(mc0e85657175b2f596f858b8e10884392.GetHashCode()*_hashSeed) != effectDurationHash){
					return 0;
				}
				return mc0e85657175b2f596f858b8e10884392;
			}
			///<summary>
			///ManaUsage 
			///</summary>
			public sbyte ManaUsage(){
				if(getHash(m0b5ef1d7aab44405e1142d6288f406d1.GetHashCode()*_hashSeed) != manaUsageHash){
					return 0;
				}
				return m0b5ef1d7aab44405e1142d6288f406d1;
			}
			///<summary>
			///label 
			///</summary>
			public string Label(){
				// A failed check on a string column returns string.Empty rather than null; a null
				// field never reaches the comparison, because GetHashCode on it throws.
				if(getHash(m141fbc6685aa36c47b8b7c97eeff932b.GetHashCode()*_hashSeed) != labelHash){
					return string.Empty;
				}
				return m141fbc6685aa36c47b8b7c97eeff932b;
			}
			///<summary>
			///PdefCritypen 
			///</summary>
			public sbyte PdefCritypen(){
				if(getHash(m0827f782a0736a8bd3451b1ec3f41d0d.GetHashCode()*_hashSeed) != pdefCritypenHash){
					return 0;
				}
				return m0827f782a0736a8bd3451b1ec3f41d0d;
			}
			///<summary>
			///MdefCritypen 
			///</summary>
			public float MdefCritypen(){
				if(getHash(m5b62409e30cb02dcf332bc6e6a230550.GetHashCode()*_hashSeed) != mdefCritypenHash){
					return 0;
				}
				return m5b62409e30cb02dcf332bc6e6a230550;
			}
			///<summary>
			///ElemResElect 
			///</summary>
			public sbyte ElemResElect(){
				if(getHash(m7a51306dfca0f4ff577dca5f72a0532b.GetHashCode()*_hashSeed) != elemResElectHash){
					return 0;
				}
				return m7a51306dfca0f4ff577dca5f72a0532b;
			}
			///<summary>
			///ElemResFire 
			///</summary>
			public sbyte ElemResFire(){
				if(getHash(m882baa1c0fb70bc90216be0d2aa79ddd.GetHashCode()*_hashSeed) != elemResFireHash){
					return 0;
				}
				return m882baa1c0fb70bc90216be0d2aa79ddd;
			}
			///<summary>
			///ElemResNature 
			///</summary>
			public sbyte ElemResNature(){
				if(getHash(m2bd390c8bd86a9a164765897b5eff2b0.GetHashCode()*_hashSeed) != elemResNatureHash){
					return 0;
				}
				return m2bd390c8bd86a9a164765897b5eff2b0;
			}
			///<summary>
			///ElemResAqua 
			///</summary>
			public sbyte ElemResAqua(){
				// Returns the field directly: init records no hash for it, so a change after init
				// shows through here, unlike the other ElemRes getters.
				return m430d02b2372247604b38d02b4a89fbbc;
			}
			///<summary>
			///ElemResWind 
			///</summary>
			public sbyte ElemResWind(){
				if(getHash(m231ee77ce8c939b2457cb3ca8ab78f93.GetHashCode()*_hashSeed) != elemResWindHash){
					return 0;
				}
				return m231ee77ce8c939b2457cb3ca8ab78f93;
			}
			///<summary>
			///ParryFront50 
			///</summary>
			public float ParryFront50(){
				if(getHash(md6f6f2ee9ba500c5f2af43e5bffad2a7.GetHashCode()*_hashSeed) != parryFront50Hash){
					return 0;
				}
				return md6f6f2ee9ba500c5f2af43e5bffad2a7;
			}
			///<summary>
			///ParryLeft50 
			///</summary>
			public float ParryLeft50(){
				if(getHash(m86cd0ccc62cd5f3f8eb9461852b6cd85.GetHashCode()*_hashSeed) != parryLeft50Hash){
					return 0;
				}
				return m86cd0ccc62cd5f3f8eb9461852b6cd85;
			}
			///<summary>
			///ParryRight50 
			///</summary>
			public float ParryRight50(){
				if(getHash(mfa094e7f6620ef2b4d68b4544c65408f.GetHashCode()*_hashSeed) != parryRight50Hash){
					return 0;
				}
				return mfa094e7f6620ef2b4d68b4544c65408f;
			}
			///<summary>
			///ParryBack50 
			///</summary>
			public float ParryBack50(){
				if(getHash(m0d2ccec47304af81817cc6a131997736.GetHashCode()*_hashSeed) != parryBack50Hash){
					return 0;
				}
				return m0d2ccec47304af81817cc6a131997736;
			}
			///<summary>
			///InterceptLevel 
			///</summary>
			public float InterceptLevel(){
				if(getHash(m34aecdae7157dad35e91e3da2266c2e9.GetHashCode()*_hashSeed) != interceptLevelHash){
					return 0;
				}
				return m34aecdae7157dad35e91e3da2266c2e9;
			}
			///<summary>
			///AllResCap 
			///</summary>
			public float AllResCap(){
				if(getHash(m687b93e46ae46ca926adc9eb4dfb1e90.GetHashCode()*_hashSeed) != allResCapHash){
					return 0;
				}
				return m687b93e46ae46ca926adc9eb4dfb1e90;
			}
			///<summary>
			///ParryCap 
			///</summary>
			public float ParryCap(){
				if(getHash(mdf541d51f901116aefff3e5fab873955.GetHashCode()*_hashSeed) != parryCapHash){
					return 0;
				}
				return mdf541d51f901116aefff3e5fab873955;
			}
			///<summary>
			///InterceptCap 
			///</summary>
			public float InterceptCap(){
				if(getHash(m995e2c9aee92d96b04660c7c54468ac5.GetHashCode()*_hashSeed) != interceptCapHash){
					return 0;
				}
				return m995e2c9aee92d96b04660c7c54468ac5;
			}
			///<summary>
			///action1の1件目
			///</summary>
			public string Action1First(){
				// Slot 0 of the action1 array; yields string.Empty when the array is empty or the
				// slot fails its hash check.
				return Action1(0);
			}
			///<summary>
			///action1の2件目
			///</summary>
			public string Action1Second(){
				// Slot 1; the array starts with two slots, but if the stored array is shorter,
				// this returns string.Empty through Action1's range check.
				return Action1(1);
			}
			///<summary>
			///MP Type 
			///</summary>
			public sbyte MpType(){
				// From here through ActionSound, and again from FormationSlot to EspecialEffect,
				// getters return fields with no hash comparison, so changes made after init come
				// back as they are.
				return m9e17441cdf951ca71ed0706662360844;
			}
			///<summary>
			///Unit Name 
			///</summary>
			public string UnitName(){
				// Can return null, since no check runs and nothing replaces a null field with an
				// empty string.
				return m3b077fed45cbed1fa872d91a1dee81f9;
			}
			///<summary>
			///Unit Class 
			///</summary>
			public sbyte UnitClass(){
				return m455f1a5ca4e290d40f83badd91e5ce64;
			}
			///<summary>
			///Interception 
			///</summary>
			public float Interception(){
				return me31f17862f7b60276749e90192ecab91;
			}
			///<summary>
			///LvComponent Count 
			///</summary>
			public sbyte LvComponentCount(){
				return m99d4565ae0e7cf872ad0b12f991b8e2b;
			}
			///<summary>
			///Material Prefab 
			///</summary>
			public string MaterialPrefab(){
				return m8b2fab61720f468aea45d2b21b04e3e1;
			}
			///<summary>
			///Weak Resist 
			///</summary>
			public sbyte WeakResist(){
				return m5a4b6ecadfe5376baa8592bdd9f5bcff;
			}
			///<summary>
			///Specific Resist Name
			///</summary>
			public string SpecificResistName(){
				return m8591a1ab51ba49b8ef50d9055203cc80;
			}
			///<summary>
			///CriticalHits +/- 
			///</summary>
			public sbyte CriticalHits(){
				return mb2201f0f3d1ea910a2c30a8a3bb9d48c;
			}
			///<summary>
			///CritBonusDamage 
			///</summary>
			public float CritBonusDamage(){
				return mf65fe1a75198a3c50bff6adbde6b00d2;
			}
			///<summary>
			///CritBonusType 
			///</summary>
			public sbyte CritBonusType(){
				return mac42bb9efd71bc23506ab3f9a4c8c1bc;
			}
			///<summary>
			///AI Class 
			///</summary>
			public string AiClass(){
				return m6cef044bb59b31523e6bd30504521420;
			}
			///<summary>
			///Summon Count 
			///</summary>
			public sbyte SummonCount(){
				return m1d38962d6dd30119213e0fe2f3c05849;
			}
			///<summary>
			///Action Sound 
			///</summary>
			public string ActionSound(){
				return mf8f5925915bde482d976edd9095cfae4;
			}
			///<summary>
			///summonType 
			///</summary>
			public sbyte SummonType(){
				// Hash-checked again: summonType and UnitNameID are hashed in init, although the
				// fields around them are not.
				if(getHash(m5f93a0df1b1a3d1e394dc3fb30f9f215.GetHashCode()*_hashSeed) != summonTypeHash){
					return 0;
				}
				return m5f93a0df1b1a3d1e394dc3fb30f9f215;
			}
			///<summary>
			///UnitNameID 
			///</summary>
			public string UnitNameId(){
				// Returns string.Empty on a mismatch, unlike the unchecked UnitName above, which
				// can return null.
				if(getHash(mac50ba663e7243030f3841c482c57913.GetHashCode()*_hashSeed) != unitNameIdHash){
					return string.Empty;
				}
				return mac50ba663e7243030f3841c482c57913;
			}
			///<summary>
			///FormationSlot 
			///</summary>
			public sbyte FormationSlot(){
				return m76bf5e2c1b5fef91b2560692ca2a30a1;
			}
			///<summary>
			///DeliveryTime 
			///</summary>
			public float DeliveryTime(){
				return m7372c7cf995e8baa9189a830d46bd7e0;
			}
			///<summary>
			///FormationReq 
			///</summary>
			public sbyte FormationReq(){
				return m64d57da9d70930a9b188f4f6aa0c5614;
			}
			///<summary>
			///Especial Effect 
			///</summary>
			public string EspecialEffect(){
				// Can return null, as no check or substitution runs.
				return mcf6f389be06b9cce31cd3518d6643f44;
			}
			///<summary>
			///TargettingCapacity 
			///</summary>
			public sbyte TargettingCapacity(){
				// From here to CoverPower, every getter compares against its own hash.
				if(getHash(m9b70af8142ac8ca91d80eb4a2318aae3.GetHashCode()*_hashSeed) != targettingCapacityHash){
					return 0;
				}
				return m9b70af8142ac8ca91d80eb4a2318aae3;
			}
			///<summary>
			///Physical 
			///</summary>
			public byte Physical(){
				if(getHash(mbd10f0aef2b7c61687371c0f7de385d7.GetHashCode()*_hashSeed) != physicalHash){
					return 0;
				}
				return mbd10f0aef2b7c61687371c0f7de385d7;
			}
			///<summary>
			///Blunt 
			///</summary>
			public sbyte Blunt(){
				if(getHash(m36dde0bc3246e78f0bd51c3450d9bc69.GetHashCode()*_hashSeed) != bluntHash){
					return 0;
				}
				return m36dde0bc3246e78f0bd51c3450d9bc69;
			}
			///<summary>
			///Pierce 
			///</summary>
			public sbyte Pierce(){
				if(getHash(m994d4e1ad0d9eda07321fcfbe6e87287.GetHashCode()*_hashSeed) != pierceHash){
					return 0;
				}
				return m994d4e1ad0d9eda07321fcfbe6e87287;
			}
			///<summary>
			///Slash 
			///</summary>
			public byte Slash(){
				if(getHash(mf72ce828fb91fc639faaf341de2096f5.GetHashCode()*_hashSeed) != slashHash){
					return 0;
				}
				return mf72ce828fb91fc639faaf341de2096f5;
			}
			///<summary>
			///Electricity 
			///</summary>
			public sbyte Electricity(){
				if(getHash(m072c238da24e5125a477c2c5b84ee8d8.GetHashCode()*_hashSeed) != electricityHash){
					return 0;
				}
				return m072c238da24e5125a477c2c5b84ee8d8;
			}
			///<summary>
			///Fire 
			///</summary>
			public sbyte Fire(){
				if(getHash(mdc5b205500ea1ed16341d9a4d9bee4a9.GetHashCode()*_hashSeed) != fireHash){
					return 0;
				}
				return mdc5b205500ea1ed16341d9a4d9bee4a9;
			}
			///<summary>
			///Nature 
			///</summary>
			public byte Nature(){
				if(getHash(mf72b3b01d0de212265226b9dfba2c5ea.GetHashCode()*_hashSeed) != natureHash){
					return 0;
				}
				return mf72b3b01d0de212265226b9dfba2c5ea;
			}
			///<summary>
			///Aqua 
			///</summary>
			public sbyte Aqua(){
				if(getHash(m5d4c3b300c28febb20f7abbf7beaad79.GetHashCode()*_hashSeed) != aquaHash){
					return 0;
				}
				return m5d4c3b300c28febb20f7abbf7beaad79;
			}
			///<summary>
			///Wind 
			///</summary>
			public sbyte Wind(){
				if(getHash(m05ced7e20b8e7ecfe1d5eec04f8a8958.GetHashCode()*_hashSeed) != windHash){
					return 0;
				}
				return m05ced7e20b8e7ecfe1d5eec04f8a8958;
			}
			///<summary>
			///Dark 
			///</summary>
			public byte Dark(){
				if(getHash(m70a7e54f6c07644bf87e004421d927b1.GetHashCode()*_hashSeed) != darkHash){
					return 0;
				}
				return m70a7e54f6c07644bf87e004421d927b1;
			}
			///<summary>
			///BaseStatVit Female 
			///</summary>
			public sbyte BaseStatVitFemale(){
				if(getHash(m5e403dbef69e407e4b9a5b563c445fde.GetHashCode()*_hashSeed) != baseStatVitFemaleHash){
					return 0;
				}
				return m5e403dbef69e407e4b9a5b563c445fde;
			}
			///<summary>
			///BaseStatLuck Female 
			///</summary>
			public sbyte BaseStatLuckFemale(){
				if(getHash(mb79886ee572ee2f554c46f5145cf8416.GetHashCode()*_hashSeed) != baseStatLuckFemaleHash){
					return 0;
				}
				return mb79886ee572ee2f554c46f5145cf8416;
			}
			///<summary>
			///BaseStatSpeed Female 
			///</summary>
			public sbyte BaseStatSpeedFemale(){
				if(getHash(m70c89fc810477938f4eeac016e2055ce.GetHashCode()*_hashSeed) != baseStatSpeedFemaleHash){
					return 0;
				}
				return m70c89fc810477938f4eeac016e2055ce;
			}
			///<summary>
			///Summon Value 
			///</summary>
			public sbyte SummonValue(){
				if(getHash(m12ebb6afd07060242bfe21c0178cefaf.GetHashCode()*_hashSeed) != summonValueHash){
					return 0;
				}
				return m12ebb6afd07060242bfe21c0178cefaf;
			}
			///<summary>
			///Reinforce 
			///</summary>
			public sbyte Reinforce(){
				// Reinforce and the getters after it have no GetValueNN alias; the numbered
				// aliases stop at SummonValue.
				if(getHash(me44ce20290e51b9ea8fae862404f5c3a.GetHashCode()*_hashSeed) != reinforceHash){
					return 0;
				}
				return me44ce20290e51b9ea8fae862404f5c3a;
			}
			///<summary>
			///Summon Units Alt 
			///</summary>
			public sbyte SummonUnitsAlt(){
				if(getHash(m369fe0e4d9dfa5eecfb7a1f0bae80247.GetHashCode()*_hashSeed) != summonUnitsAltHash){
					return 0;
				}
				return m369fe0e4d9dfa5eecfb7a1f0bae80247;
			}
			///<summary>
			///Preemptive Attack 
			///</summary>
			public sbyte PreemptiveAttack(){
				if(getHash(md69431b76192699cbedacd669dc284fa.GetHashCode()*_hashSeed) != preemptiveAttackHash){
					return 0;
				}
				return md69431b76192699cbedacd669dc284fa;
			}
			///<summary>
			///Backstrike 
			///</summary>
			public sbyte Backstrike(){
				if(getHash(m7bba01a2f507fd8c2e0feac0b009158b.GetHashCode()*_hashSeed) != backstrikeHash){
					return 0;
				}
				return m7bba01a2f507fd8c2e0feac0b009158b;
			}
			///<summary>
			///Alchemist Range 
			///</summary>
			public sbyte AlchemistRange(){
				if(getHash(m59bd45ae375900390ea6f7d2ab2ea88f.GetHashCode()*_hashSeed) != alchemistRangeHash){
					return 0;
				}
				return m59bd45ae375900390ea6f7d2ab2ea88f;
			}
			///<summary>
			///Evade Power 
			///</summary>
			public sbyte EvadePower(){
				if(getHash(ma3d44aa2011f9e3ad0644ffc1b047e47.GetHashCode()*_hashSeed) != evadePowerHash){
					return 0;
				}
				return ma3d44aa2011f9e3ad0644ffc1b047e47;
			}
			///<summary>
			///Evade Magic 
			///</summary>
			public sbyte EvadeMagic(){
				if(getHash(m317ee35c0d8b1285d464d1cf3cbec679.GetHashCode()*_hashSeed) != evadeMagicHash){
					return 0;
				}
				return m317ee35c0d8b1285d464d1cf3cbec679;
			}
			///<summary>
			///Initiative 
			///</summary>
			public sbyte Initiative(){
				if(getHash(m8b4494fe23119999ace4ff4b41a525ee.GetHashCode()*_hashSeed) != initiativeHash){
					return 0;
				}
				return m8b4494fe23119999ace4ff4b41a525ee;
			}
			///<summary>
			///Pierce Res % 
			///</summary>
			public sbyte PierceResPercent(){
				if(getHash(m02098c3d17353afd8f6000ecad8f886a.GetHashCode()*_hashSeed) != pierceResPercentHash){
					return 0;
				}
				return m02098c3d17353afd8f6000ecad8f886a;
			}
			///<summary>
			///Pierce Module 
			///</summary>
			public sbyte PierceModule(){
				if(getHash(mf0b63c5efb335f74ebbc37be6a08c8f1.GetHashCode()*_hashSeed) != pierceModuleHash){
					return 0;
				}
				return mf0b63c5efb335f74ebbc37be6a08c8f1;
			}
			///<summary>
			///Pierce Power 
			///</summary>
			public sbyte PiercePower(){
				if(getHash(m05e479ff48cc0cafe570446874341c77.GetHashCode()*_hashSeed) != piercePowerHash){
					return 0;
				}
				return m05e479ff48cc0cafe570446874341c77;
			}
			///<summary>
			///Cover % 
			///</summary>
			public sbyte CoverPercent(){
				if(getHash(m4266b2d615fbe00cbf8b53d7f77657ba.GetHashCode()*_hashSeed) != coverPercentHash){
					return 0;
				}
				return m4266b2d615fbe00cbf8b53d7f77657ba;
			}
			///<summary>
			///Cover Range 
			///</summary>
			public sbyte CoverRange(){
				if(getHash(m22904269df339b1d70e6f2e65deae9c8.GetHashCode()*_hashSeed) != coverRangeHash){
					return 0;
				}
				return m22904269df339b1d70e6f2e65deae9c8;
			}
			///<summary>
			///Cover Power 
			///</summary>
			public sbyte CoverPower(){
				if(getHash(m56abe6d2194e9214b05c2c15e4a6d3a5.GetHashCode()*_hashSeed) != coverPowerHash){
					return 0;
				}
				return m56abe6d2194e9214b05c2c15e4a6d3a5;
			}
			///<summary>
			///action1
			///</summary>
			public string Action1(int index){
				// Negative or past-the-end indexes give string.Empty instead of throwing.
				if(index < 0 || index >= m2c8f11c2c6c9758a89a28fa2469923c3.Length){
					return string.Empty;
				}
				// Each slot is checked on its own, so one changed entry empties only that index.
				if(getHash(m2c8f11c2c6c9758a89a28fa2469923c3[index].GetHashCode()*_hashSeed) != action1Hash[index]){
					return string.Empty;
				}
				return m2c8f11c2c6c9758a89a28fa2469923c3[index];
			}
			///<summary>
			///action1の要素数
			///</summary>
			public int Action1Count() {
				// Counts the string array itself, including slots whose check would fail, so
				// Action1(i) can still return string.Empty for an i below this count.
				return m2c8f11c2c6c9758a89a28fa2469923c3.Length;
			}
			// Columns of a damage source as its callers read them: the damage it deals, the collider it
			// spawns, the source component and the job and mana effects. GetValue01 to GetValue79 read the
			// record's own value columns above, in order.
			[SerializeField] private int[] _intColumns = new int[95];
			/// <summary>
			/// Twenty-seven float columns read by fixed index through FloatColumn; none of them are
			/// hashed, unlike the value fields above.
			/// </summary>
			[SerializeField] private float[] _floatColumns = new float[27];
			/// <summary>
			/// Ten string columns read by fixed index; like the int and float arrays, the
			/// initializer sets their length only for a freshly built Record.
			/// </summary>
			[SerializeField] private string[] _stringColumns = new string[10];
			/// <summary>
			/// No bounds check: an index at or past the array's length throws
			/// IndexOutOfRangeException, so every fixed index below needs the int array to keep at
			/// least 95 entries.
			/// </summary>
			private int IntColumn(int index) { return _intColumns[index]; }
			/// <summary>
			/// Same as IntColumn for floats; the fixed indexes below need at least 27 entries.
			/// </summary>
			private float FloatColumn(int index) { return _floatColumns[index]; }
			/// <summary>
			/// Turns a null slot into string.Empty, so the string column getters never return null;
			/// an index past the array still throws.
			/// </summary>
			private string StringColumn(int index) { return _stringColumns[index] ?? string.Empty; }
			/// <summary>
			/// Same value as Id(), with no hash check.
			/// </summary>
			public string GetId() { return Id(); }
			/// <summary>
			/// Int column getters return the stored int as is, with no hash check and no range
			/// check on the value; a column that was never set reads as 0.
			/// </summary>
			public int GetKind() { return IntColumn(0); }
			public int GetPower() { return IntColumn(1); }
			public int GetPowerType() { return IntColumn(2); }
			public int GetBreakPower() { return IntColumn(3); }
			public int GetCritical() { return IntColumn(4); }
			public int GetDamageAttribute() { return IntColumn(5); }
			public int GetAttributeFire() { return IntColumn(6); }
			public int GetAttributeWater() { return IntColumn(7); }
			public int GetAttributeWind() { return IntColumn(8); }
			public int GetAttributeEarth() { return IntColumn(9); }
			public int GetAttributeLight() { return IntColumn(10); }
			public int GetAttributeDark() { return IntColumn(11); }
			/// <summary>
			/// The four status-effect slots use three parallel runs: ids in 12 to 15, params in 16
			/// to 19, states in 20 to 23, so slot k reads 12 + k, 16 + k and 20 + k.
			/// </summary>
			public int GetStatusEffectId0() { return IntColumn(12); }
			public int GetStatusEffectId1() { return IntColumn(13); }
			public int GetStatusEffectId2() { return IntColumn(14); }
			public int GetStatusEffectId3() { return IntColumn(15); }
			public int GetStatusEffectParam0() { return IntColumn(16); }
			public int GetStatusEffectParam1() { return IntColumn(17); }
			public int GetStatusEffectParam2() { return IntColumn(18); }
			public int GetStatusEffectParam3() { return IntColumn(19); }
			public int GetStatusEffectState0() { return IntColumn(20); }
			public int GetStatusEffectState1() { return IntColumn(21); }
			public int GetStatusEffectState2() { return IntColumn(22); }
			public int GetStatusEffectState3() { return IntColumn(23); }
			public int GetHitEffectName() { return IntColumn(24); }
			public int GetHitSoundName() { return IntColumn(25); }
			public int GetHitSubSoundName() { return IntColumn(26); }
			public int GetHitEffectCharaScale() { return IntColumn(27); }
			public int GetDrainType() { return IntColumn(28); }
			public int GetDrainRate() { return IntColumn(29); }
			public int GetResistGuard() { return IntColumn(30); }
			public int GetPopUpDisable() { return IntColumn(31); }
			public int GetWeaknessEffectDisable() { return IntColumn(32); }
			public int GetRandomRange() { return IntColumn(33); }
			/// <summary>
			/// The sbyte getters cast the stored int outside a checked context and keep only its
			/// low 8 bits: 100 stays 100, 200 becomes -56, 300 becomes 44.
			/// </summary>
			public sbyte GetElementManaMin0() { return (sbyte)IntColumn(34); }
			public sbyte GetElementManaMin1() { return (sbyte)IntColumn(35); }
			public sbyte GetElementManaMin2() { return (sbyte)IntColumn(36); }
			public sbyte GetElementManaMin3() { return (sbyte)IntColumn(37); }
			public sbyte GetElementManaMin4() { return (sbyte)IntColumn(38); }
			public sbyte GetElementManaMin5() { return (sbyte)IntColumn(39); }
			public sbyte GetElementManaMin6() { return (sbyte)IntColumn(40); }
			/// <summary>
			/// The Max values fill 41 to 47, seven columns after their Min counterparts in 34 to
			/// 40, so Min k and Max k are always read seven indexes apart.
			/// </summary>
			public sbyte GetElementManaMax0() { return (sbyte)IntColumn(41); }
			public sbyte GetElementManaMax1() { return (sbyte)IntColumn(42); }
			public sbyte GetElementManaMax2() { return (sbyte)IntColumn(43); }
			public sbyte GetElementManaMax3() { return (sbyte)IntColumn(44); }
			public sbyte GetElementManaMax4() { return (sbyte)IntColumn(45); }
			public sbyte GetElementManaMax5() { return (sbyte)IntColumn(46); }
			public sbyte GetElementManaMax6() { return (sbyte)IntColumn(47); }
			/// <summary>
			/// Plain int with no narrowing, unlike the per-element mana columns above.
			/// </summary>
			public int GetManaMin() { return IntColumn(48); }
			public int GetManaMax() { return IntColumn(49); }
			public int GetDirectHitType() { return IntColumn(50); }
			public int GetDirectHitElementId() { return IntColumn(51); }
			public int GetColliderType() { return IntColumn(52); }
			public int GetTarget() { return IntColumn(53); }
			public int GetTargetCondition() { return IntColumn(54); }
			public int GetTargetRange() { return IntColumn(55); }
			public int GetRandomType() { return IntColumn(56); }
			public int GetOwner() { return IntColumn(57); }
			public int GetHitStatusEffect() { return IntColumn(58); }
			public int GetHitIdlStatusEffect() { return IntColumn(59); }
			public int GetAddStatusEffect() { return IntColumn(60); }
			public int GetEffectForm() { return IntColumn(61); }
			public int GetSoundForm() { return IntColumn(62); }
			public int GetEffectTypeCorrectionFlag() { return IntColumn(63); }
			public int GetStyle() { return IntColumn(64); }
			public int GetTargetType() { return IntColumn(65); }
			public int GetAssetLinkData_Id() { return IntColumn(66); }
			public int GetSoundLinkData_Id() { return IntColumn(67); }
			public int GetGameParamScaleStyle() { return IntColumn(68); }
			public int GetHitCheckType() { return IntColumn(69); }
			public int GetMultiHit() { return IntColumn(70); }
			public int GetCanMultiCount() { return IntColumn(71); }
			public int GetCanMultiTarget() { return IntColumn(72); }
			public int GetDamageSource() { return IntColumn(73); }
			/// <summary>
			/// Reads the same column 73 as GetDamageSource, so the two always agree.
			/// </summary>
			public int GetDamageSource1() { return IntColumn(73); }
			public int GetRecoverHp() { return IntColumn(74); }
			/// <summary>
			/// Shares column 74 with GetRecoverHp and returns the same value.
			/// </summary>
			public int GetDamageRate1() { return IntColumn(74); }
			public int GetAttackAbilityType() { return IntColumn(75); }
			public int GetDivisionFlag() { return IntColumn(76); }
			public int GetHitStopType() { return IntColumn(77); }
			public int GetHitMaxCount() { return IntColumn(78); }
			public int GetDamageEffectIndex() { return IntColumn(79); }
			public int GetDamageEffectType() { return IntColumn(80); }
			public int GetBreakDamageFlag() { return IntColumn(81); }
			/// <summary>
			/// AttributeValue1 to 6 fill 82 to 87, so AttributeValueN reads 81 + N.
			/// </summary>
			public int GetAttributeValue1() { return IntColumn(82); }
			public int GetAttributeValue2() { return IntColumn(83); }
			public int GetAttributeValue3() { return IntColumn(84); }
			public int GetAttributeValue4() { return IntColumn(85); }
			public int GetAttributeValue5() { return IntColumn(86); }
			public int GetAttributeValue6() { return IntColumn(87); }
			public int GetRecoveryPowerType() { return IntColumn(88); }
			public int GetElementChargeNum() { return IntColumn(89); }
			public int GetForcePower() { return IntColumn(90); }
			/// <summary>
			/// Byte casts keep the low 8 bits: 255 stays 255, 256 becomes 0, -1 becomes 255. Each
			/// EffectValueN and SupportTypeN pair reads the same column, 90 + N, so both names
			/// return one value.
			/// </summary>
			public byte GetEffectValue1() { return (byte)IntColumn(91); }
			public byte GetSupportType1() { return (byte)IntColumn(91); }
			public byte GetEffectValue2() { return (byte)IntColumn(92); }
			public byte GetSupportType2() { return (byte)IntColumn(92); }
			public byte GetEffectValue3() { return (byte)IntColumn(93); }
			public byte GetSupportType3() { return (byte)IntColumn(93); }
			public byte GetEffectValue4() { return (byte)IntColumn(94); }
			public byte GetSupportType4() { return (byte)IntColumn(94); }
			/// <summary>
			/// Float getters return the stored float unchanged; their indexes 0 to 26 fill the
			/// whole 27-entry array.
			/// </summary>
			public float GetHitEffectScale() { return FloatColumn(0); }
			public float GetWaitSec() { return FloatColumn(1); }
			public float GetRadius() { return FloatColumn(2); }
			public float GetCenterX() { return FloatColumn(3); }
			public float GetCenterY() { return FloatColumn(4); }
			public float GetCenterZ() { return FloatColumn(5); }
			public float GetHeigth() { return FloatColumn(6); }
			public float GetWidth() { return FloatColumn(7); }
			public float GetYawBase() { return FloatColumn(8); }
			public float GetYawOffset() { return FloatColumn(9); }
			public float GetDistanceMin() { return FloatColumn(10); }
			public float GetDistanceMax() { return FloatColumn(11); }
			public float GetTimetoHit() { return FloatColumn(12); }
			public float GetHitEffectScaleFactor() { return FloatColumn(13); }
			/// <summary>
			/// Param0 to Param7 are contiguous in 14 to 21, so ParamN reads column 14 + N.
			/// </summary>
			public float GetParam0() { return FloatColumn(14); }
			public float GetParam1() { return FloatColumn(15); }
			public float GetParam2() { return FloatColumn(16); }
			public float GetParam3() { return FloatColumn(17); }
			public float GetParam4() { return FloatColumn(18); }
			public float GetParam5() { return FloatColumn(19); }
			public float GetParam6() { return FloatColumn(20); }
			public float GetParam7() { return FloatColumn(21); }
			/// <summary>
			/// LifeSec through HitDuration take the last five float slots, 22 to 26, so a new float
			/// column needs a longer array first.
			/// </summary>
			public float GetLifeSec() { return FloatColumn(22); }
			public float GetEffectScale() { return FloatColumn(23); }
			public float GetMultiInterval() { return FloatColumn(24); }
			public float GetHitInterval() { return FloatColumn(25); }
			public float GetHitDuration() { return FloatColumn(26); }
			/// <summary>
			/// GetNextDamageSourceId and GetNextDamageId both read string column 0.
			/// </summary>
			public string GetNextDamageSourceId() { return StringColumn(0); }
			public string GetNextDamageId() { return StringColumn(0); }
			public string GetHitEffectPath() { return StringColumn(1); }
			public string GetHitSoundPath() { return StringColumn(2); }
			public string GetHitSubSoundPath() { return StringColumn(3); }
			public string GetCommonEffectGroup() { return StringColumn(4); }
			public string GetCommonSoundGroup() { return StringColumn(5); }
			public string GetDamageSourceChildId() { return StringColumn(6); }
			public string GetMultiDamageSourceChildId() { return StringColumn(7); }
			/// <summary>
			/// The last two string slots, 8 and 9; the 10-entry array has no spare slot.
			/// </summary>
			public string GetEffectCueName_Id() { return StringColumn(8); }
			public string GetSoundCueName_Id() { return StringColumn(9); }
			/// <summary>
			/// Numbered aliases forward to the named getters with the same types and the same hash
			/// checks, so GetValue01 also returns 0 when AttackPower's check fails.
			/// </summary>
			public sbyte GetValue01() { return AttackPower(); }
			public int GetValue02() { return Hp(); }
			public sbyte GetValue03() { return Range(); }
			public short GetValue04() { return MinDamage(); }
			public byte GetValue05() { return MaxDamage(); }
			public byte GetValue06() { return UseWpn(); }
			public sbyte GetValue07() { return InvSize(); }
			public float GetValue08() { return Speed(); }
			public sbyte GetValue09() { return ReloadTime(); }
			public sbyte GetValue10() { return ExpValue(); }
			public sbyte GetValue11() { return SpellResist(); }
			public sbyte GetValue12() { return BaseStatHp(); }
			public sbyte GetValue13() { return BaseStatPower(); }
			public sbyte GetValue14() { return BaseStatFinesse(); }
			public sbyte GetValue15() { return BaseStatDexterity(); }
			public float GetValue16() { return BaseStatMagic(); }
			public float GetValue17() { return BaseStatMaht(); }
			public sbyte GetValue18() { return Elem1Alchemy(); }
			public sbyte GetValue19() { return Elem2Alchemy(); }
			public sbyte GetValue20() { return TotalAlchemy(); }
			public float GetValue21() { return PdefDead(); }
			public float GetValue22() { return MdefDead(); }
			public float GetValue23() { return FadeDelay(); }
			public float GetValue24() { return FadeTime(); }
			public float GetValue25() { return AiEscapeTimer(); }
			public float GetValue26() { return AiTurnTimer(); }
			public sbyte GetValue27() { return EffectDuration(); }
			public sbyte GetValue28() { return ManaUsage(); }
			/// <summary>
			/// String aliases keep the named getter's handling: GetValue29 and GetValue60 give
			/// string.Empty on a failed check, while GetValue46, 50, 52, 56, 58 and 64 can return
			/// null.
			/// </summary>
			public string GetValue29() { return Label(); }
			public sbyte GetValue30() { return PdefCritypen(); }
			public float GetValue31() { return MdefCritypen(); }
			public sbyte GetValue32() { return ElemResElect(); }
			public sbyte GetValue33() { return ElemResFire(); }
			public sbyte GetValue34() { return ElemResNature(); }
			/// <summary>
			/// Forwards to ElemResAqua, the one ElemRes getter without a hash check.
			/// </summary>
			public sbyte GetValue35() { return ElemResAqua(); }
			public sbyte GetValue36() { return ElemResWind(); }
			public float GetValue37() { return ParryFront50(); }
			public float GetValue38() { return ParryLeft50(); }
			public float GetValue39() { return ParryRight50(); }
			public float GetValue40() { return ParryBack50(); }
			public float GetValue41() { return InterceptLevel(); }
			public float GetValue42() { return AllResCap(); }
			public float GetValue43() { return ParryCap(); }
			public float GetValue44() { return InterceptCap(); }
			/// <summary>
			/// GetValue45 to GetValue58 and GetValue61 to GetValue64 forward to getters without a
			/// hash check, so they return changes made after init as they are.
			/// </summary>
			public sbyte GetValue45() { return MpType(); }
			public string GetValue46() { return UnitName(); }
			public sbyte GetValue47() { return UnitClass(); }
			public float GetValue48() { return Interception(); }
			public sbyte GetValue49() { return LvComponentCount(); }
			public string GetValue50() { return MaterialPrefab(); }
			public sbyte GetValue51() { return WeakResist(); }
			public string GetValue52() { return SpecificResistName(); }
			public sbyte GetValue53() { return CriticalHits(); }
			public float GetValue54() { return CritBonusDamage(); }
			public sbyte GetValue55() { return CritBonusType(); }
			public string GetValue56() { return AiClass(); }
			public sbyte GetValue57() { return SummonCount(); }
			public string GetValue58() { return ActionSound(); }
			public sbyte GetValue59() { return SummonType(); }
			public string GetValue60() { return UnitNameId(); }
			public sbyte GetValue61() { return FormationSlot(); }
			public float GetValue62() { return DeliveryTime(); }
			public sbyte GetValue63() { return FormationReq(); }
			public string GetValue64() { return EspecialEffect(); }
			public sbyte GetValue65() { return TargettingCapacity(); }
			public byte GetValue66() { return Physical(); }
			public sbyte GetValue67() { return Blunt(); }
			public sbyte GetValue68() { return Pierce(); }
			public byte GetValue69() { return Slash(); }
			public sbyte GetValue70() { return Electricity(); }
			public sbyte GetValue71() { return Fire(); }
			public byte GetValue72() { return Nature(); }
			public sbyte GetValue73() { return Aqua(); }
			public sbyte GetValue74() { return Wind(); }
			public byte GetValue75() { return Dark(); }
			public sbyte GetValue76() { return BaseStatVitFemale(); }
			public sbyte GetValue77() { return BaseStatLuckFemale(); }
			public sbyte GetValue78() { return BaseStatSpeedFemale(); }
			/// <summary>
			/// Last alias; Reinforce and the fields after it are reached only through their named
			/// getters.
			/// </summary>
			public sbyte GetValue79() { return SummonValue(); }
		}
		///<summary>
		///データ行の配列
		///</summary>
		public Record[] dataLines;
		/// <summary>
		/// Counts Register calls on this sheet since it last joined s_SheetList; the sheet leaves
		/// the list only when Unregister runs while the count is 1 or less.
		/// </summary>
		private int _refCounter;
		/// <summary>
		/// Id-to-record map that Register rebuilds from dataLines and the final Unregister clears;
		/// find, getRecordNum and GetRecords read only this map, never dataLines.
		/// </summary>
		private Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();

		#region シート操作のメソッド
		///<summary>
		///このシートから、指定したIDでデータを探す
		///</summary>
		public Record find(string id){
			// Looks in this sheet only; an unknown id leaves outRec at its default null, which is
			// returned.
			Record outRec;
			// A null id reaches Dictionary.TryGetValue, which throws ArgumentNullException; the
			// static Find filters out null and empty ids before it calls this.
			_recordDic.TryGetValue(id, out outRec);
			return outRec;
		}
		///<summary>
		///シートに記録している数
		///</summary>
		public int getRecordNum(){
			// Counts dictionary entries, so it is 0 before Register and after the final
			// Unregister, whatever dataLines holds.
			return _recordDic.Count;
		}
		#endregion

		#region 共通処理
		///<summary>
		///データシートの登録/アイテムプールへの詰め込み
		///</summary>
		public override void Register() {
			// Clearing first lets a repeated Register rebuild the map instead of failing on the
			// keys added by the earlier call.
			_recordDic.Clear();
			// A null dataLines, or a null entry in it, throws NullReferenceException here.
			for(int i = 0; i < dataLines.Length; i++){
				// init reseeds the hashes from the current field values, so edits made to a record
				// before this call become its accepted values.
				dataLines[i].init();
				// Dictionary.Add throws ArgumentException for a duplicate id and
				// ArgumentNullException for a null one; the throw leaves the map partly filled and
				// skips the list and counter updates below.
				_recordDic.Add(dataLines[i].Id(), dataLines[i]);
			}
			// The first registration adds the sheet to the shared list with a count of 1; each
			// later one only raises the count, so a sheet never appears in the list twice.
			if(!s_SheetList.Contains(this)){
				s_SheetList.Add(this);
				_refCounter = 1;
			} else {
				// Example: Register, Register, Unregister leaves the count at 1 and the sheet
				// still findable.
				++_refCounter;
			}
		}
		///<summary>
		///データシートの解除/アイテムプールからの削除
		///</summary>
		public override void Unregister() {
			// A sheet that is not in the list is ignored, so extra Unregister calls change
			// nothing.
			if(s_SheetList.Contains(this)) {
				// Only the Unregister that matches the first Register removes the sheet; earlier
				// ones just decrement. Example: a count of 2 goes to 1 and the records stay
				// findable; the next call removes the sheet and empties its map.
				if (_refCounter > 1) {
					--_refCounter;
				} else {
					s_SheetList.Remove(this);
					// After this, the sheet's find and getRecordNum report nothing even to code
					// that still holds the sheet directly; the Record objects in dataLines are
					// left as they are.
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}
		#endregion

		#region staticな処理
		/// <summary>
		/// Shared by every RecordSheet11 instance; its order is registration order, which decides
		/// which sheet wins when two hold the same id.
		/// </summary>
		private static List<RecordSheet11> s_SheetList = new List<RecordSheet11>();
		///<summary>
		///登録している全シートから、指定したIDでデータを探す
		///</summary>
		public static Record Find(string id){
			// Null and empty ids return null before any sheet is consulted, which also keeps null
			// away from the per-sheet dictionaries.
			if(string.IsNullOrEmpty(id)){
				return null;
			}
			// Linear over the sheets, with one dictionary lookup in each. The first match wins: if
			// sheets A and then B both hold "u01", A's record is returned and B's is never
			// reached.
			for(int i = 0; i < s_SheetList.Count; i++){
				Record record = s_SheetList[i].find(id);
				if(record != null){
					return record;
				}
			}
			// Also reached when no sheet is registered.
			return null;
		}
		///<summary>
		///登録している全てのシートに記録している数
		///</summary>
		public static int GetRecordNum() {
			// Sums the per-sheet dictionary sizes, so an id held by two sheets counts twice, and
			// the total can exceed the number of ids Find can reach.
			int recordNum = 0;
			for (int i = 0; i < s_SheetList.Count; i++) {
				recordNum += s_SheetList[i].getRecordNum();
			}
			return recordNum;
		}
		///<summary>
		///登録している全てのシートのレコードのIEnumerable
		///</summary>
		public static IEnumerable<Record> GetRecords(){
			// Iterator: nothing runs until enumeration starts, and each step reads the list and
			// dictionaries as they are at that moment. An id held by several sheets is yielded
			// once per sheet, unlike Find. Within a sheet, the order follows Dictionary
			// enumeration, which that type does not promise to be insertion order.
			for ( int i = 0; i < s_SheetList.Count; i++) {
				// A repeated Register or the final Unregister of the sheet being walked clears its
				// dictionary, and the dictionary enumerator then throws InvalidOperationException
				// on its next step.
				foreach( KeyValuePair<string, Record> entry in s_SheetList[i]._recordDic) {
					yield return entry.Value;
				}
			}
		}
		#endregion
	}
}
