/*
 * Loads a table of records serialized by Unity, indexes them by id and lets any code look a record
 * up across all sheet instances currently registered. Register builds this sheet's id dictionary
 * from dataLines and seeds each record's check values. It then adds the sheet to a static list
 * shared by all instances. A per-sheet counter means repeated Register calls need as many
 * Unregister calls before the sheet is dropped. The static Find, GetRecordNum and GetRecords walk
 * that shared list. RecordRef caches one lookup until Api.GetDsPackIndex reports a different
 * value.
 */
namespace Ixrelin.DataSheet
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public class RecordSheet18 : DatasheetBase
	{
		/// <summary>
		/// Shared by all instances: the sheets currently registered, in the order they first
		/// registered. Find returns the first match in this order, so when two registered sheets
		/// hold the same id, the earlier one wins.
		/// </summary>
		static List<RecordSheet18> s_SheetList = new List<RecordSheet18>();

		/// <summary>
		/// Serialized rows. Register needs this to be non-null and reads it front to back. A row
		/// only becomes findable after Register has put it into _recordDic.
		/// </summary>
		public Record[] dataLines;
		/// <summary>
		/// Id-to-record index for this sheet alone. It is rebuilt from dataLines on each Register
		/// and emptied on the final Unregister.
		/// </summary>
		private Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();
		/// <summary>
		/// Number of Register calls not yet balanced by Unregister. It is 1 after the first
		/// Register and returns to 0 when the sheet leaves s_SheetList.
		/// </summary>
		private int _refCounter;
		/// <summary>
		/// レコードの参照を保持するためのテンプレート
		/// </summary>
		public struct RecordRef
		{
			/// <summary>
			/// m_id is the id to look up, and the other two fields hold the cached record and the
			/// pack index it was fetched under. RecordRef is a struct whose GetData writes these
			/// fields, so the cache only persists when GetData is called on the stored variable
			/// itself. It does not persist when the call goes to a copy, such as the defensive copy
			/// made for a readonly field.
			/// </summary>
			string m_id;
			int m_dsPackIndex;
			Record m_ds;

			public RecordRef(string id)
			{
				m_id = id;
				// A null m_ds marks that nothing is cached yet, so the first GetData always
				// performs a lookup.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public Record GetData()
			{
				// Looks the id up again when nothing is cached or the pack index has moved on. For
				// example, a record cached under index 2 is fetched anew once Api reports 3. A
				// lookup that finds nothing leaves m_ds null, so a missing id is searched again on
				// every call.
				if(m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = RecordSheet18.Find(m_id);
				}
				return m_ds;
			}
		}

		/// <summary>
		/// Searches only this sheet's dictionary and returns null when the id is absent, including
		/// before Register and after the final Unregister. A null id makes TryGetValue throw, which
		/// is why the static Find rejects null and empty ids first.
		/// </summary>
		public Record FindRecord(string id)
		{
			Record retValue;
			this._recordDic.TryGetValue(id, out retValue);
			return retValue;
		}

		/// <summary>
		/// Counts dictionary entries rather than dataLines, so it is 0 until Register has run.
		/// </summary>
		public int getRecordNum()
		{
			return this._recordDic.Count;
		}

		/// <summary>
		/// Rebuilds the index, then either lists the sheet or raises its count. On a sheet that is
		/// already registered, it still rebuilds the dictionary and recomputes every record's check
		/// values from their current contents before incrementing _refCounter.
		/// </summary>
		public override void Register()
		{
			// 登録
			_recordDic.Clear();
			// InitHashes runs before a record is indexed, so any record reachable through Find has
			// its check values set. Dictionary.Add throws on a null or repeated id, so ids in
			// dataLines must be unique and non-null. If Add throws partway, the dictionary keeps
			// only the earlier rows and the sheet is not listed.
			for(int idx=0;idx<dataLines.Length;idx++)
			{
				dataLines[idx].InitHashes();
				_recordDic.Add( dataLines[idx].GetRecordId(), dataLines[idx] );	// IDをキーにしてディクショナリに登録します
			}

			// 登録リストに登録
			if (!s_SheetList.Contains(this))
			{
				// First registration: the sheet joins the shared list with one reference.
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				// Already listed, so only the count changes, and a matching number of Unregister
				// calls is needed before Find stops seeing this sheet.
				_refCounter += 1;
			}
		}

		/// <summary>
		/// Does nothing for a sheet that is not in s_SheetList. Example: after two Register calls,
		/// the first Unregister takes _refCounter from 2 to 1 and the sheet stays findable. The
		/// second call removes it from the list and empties its dictionary.
		/// </summary>
		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter -= 1;
				}
				else
				{
					s_SheetList.Remove(this);

					// After this, FindRecord on this instance returns null even when called
					// directly. dataLines is kept, so a later Register can rebuild the index.
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		/// <summary>
		/// Asks each registered sheet in list order and returns the first record with that id, or
		/// null if none has it.
		/// </summary>
		public static Record Find(string id)
		{
			// Needed because FindRecord hands the id to Dictionary.TryGetValue, which throws on a
			// null key. An empty id is treated as not found without searching.
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			// The count is read once, so the loop relies on no sheet being registered or removed
			// while it runs.
			int listNum = s_SheetList.Count;
			for(int i=0; i < listNum; ++i)
			{
				var ret = s_SheetList[i].FindRecord(id);
				if (ret != null)
				{
					return ret;
				}
			}

			return null;
		}

		/// <summary>
		/// Sums the dictionary sizes of the registered sheets. For example, sheets with 3 and 5
		/// records give 8. A sheet registered twice is listed once, so it counts once.
		/// </summary>
		public static int GetRecordNum()
		{
			int retValue = 0;
			int listNum = s_SheetList.Count;
			for(int i=0; i < listNum; ++i)
			{
				retValue += s_SheetList[i].getRecordNum();
			}

			return retValue;
		}

		/// <summary>
		/// A lazy iterator: nothing runs until enumeration starts. Records come sheet by sheet in
		/// list order, and within a sheet in dictionary order. The list count is captured at the
		/// start and each dictionary is enumerated live, so don't register or unregister sheets
		/// until the loop ends.
		/// </summary>
		public static IEnumerable<Record> GetRecords()
		{
			int listNum = s_SheetList.Count;
			for(int i=0; i < listNum; ++i)
			{
				foreach(var l_dataField in s_SheetList[i]._recordDic)
				{
					yield return l_dataField.Value;
				}
			}
		}

		/// <summary>
		/// One serialized row. The first string field is its id. Some fields are read through plain
		/// getters. Others go through GetVerified getters, which compare each value with a check
		/// value stored by InitHashes.
		/// </summary>
		[Serializable]
		public class Record
		{
			/// <summary>
			/// Seed for every check value. Before InitHashes runs it is 0, so each product is 0 and
			/// getHash(0) is 0. The stored check values are also 0, so the verified getters return
			/// the raw fields until InitHashes is called.
			/// </summary>
			private int hashSeed;
			/// <summary>
			/// The record id: Register uses it as the dictionary key, and Find matches against it.
			/// </summary>
			[SerializeField] private string mea95f268a19fafbae355590c72e0af82;
			[SerializeField] private string m88bb7c7b5bff31b8f55452d91923bb12;
			[SerializeField] private string m7c1ed2752737fd11ac255816d08f12b4;
			[SerializeField] private string m56fb8a46aa695e80a8412c2ad811c60b;
			[SerializeField] private string m3d37fcc9b5e5e4174b1ab43a4da6d2f0;
			[SerializeField] private string meb70b84d8f7632d2197bf94303f1b90d;
			[SerializeField] private string m67be8a61e343c7ecd8824346d43ea8b7;
			[SerializeField] private string me37bd2195ab85215257357867bf1f31f;
			[SerializeField] private float m67ec87f06cc7ea6067c51ce469258ff1;
			[SerializeField] private sbyte m6e47e895ee1bd7d71cdc2dadf64683cf;
			[SerializeField] private sbyte m8cc870765accd7ef44e23fdccca06fe1;
			[SerializeField] private float m58a133b519a8e9ff6d78677f443c1f93;
			[SerializeField] private short m58523e175465c50d704cf4dd99a65abc;
			[SerializeField] private sbyte m8254fdf963971c53859a0fdd797929a7;
			[SerializeField] private sbyte me1aafd05e3b384941dfd787e42f41f82;
			[SerializeField] private string m518d2ff789ebb92cb72a89b6c5df146f;
			[SerializeField] private string mdcebb16498abe86b43c4c65b2ce68b58;
			[SerializeField] private string m3275d14bd73163af5ffe81ce4705c090;
			[SerializeField] private string mcfaa7581366536a353d3bd8343cce021;
			[SerializeField] private string mcc0aa492d8519c0610eb09f7c321413e;
			[SerializeField] private string maef88a55a024c9ef463a499606bce822;
			[SerializeField] private sbyte m3a4b67691e0878c0493b9e09a41b0e53;
			[SerializeField] private sbyte mcd4465c67993098d1c58e42a0b1a6d22;
			[SerializeField] private sbyte m1343b207be7145cfcf3007713100a7de;
			[SerializeField] private sbyte m6cf7ae9af45aa68052cb3af83a6d2182;
			[SerializeField] private sbyte m2f4078a20efafc7e5bb02988e52d3228;
			[SerializeField] private sbyte mb9c96fc5e70597c2592c36016ca10fa0;
			[SerializeField] private sbyte m9a532a8e43445bdd55cba8c385c2589d;
			[SerializeField] private sbyte m3d8efa3b95bee7198af2e0ab87c7b2e8;
			[SerializeField] private short m8241d3106c0a620e2d852e38470145ec;
			[SerializeField] private short m9320fd1356af2f992f06924e8b2137da;
			[SerializeField] private short m1ecade3787fe8702a2ba38152f53f9cf;
			[SerializeField] private sbyte mf67e39ddb085309d77d1d9edab24bbcc;
			[SerializeField] private string mba50449bb16149be0cb9107b3332af55;
			[SerializeField] private string m1ed26ba8a7567c4d412cddcb33a7c1b9;
			[SerializeField] private float m253f198ad2d16ad8df790b850cfc6ecf;
			[SerializeField] private float m2ab54bc1c9c369f04fc50eb9c00df6f4;
			[SerializeField] private float m71a525cbaf6bf2ecb34f014298d20add;
			[SerializeField] private float m9d35f5291aa7c7672172e8322ae52abd;
			[SerializeField] private float m207d8b44d7eb7b3f420360fa1c4ef2a1;
			[SerializeField] private float m10b68e06b5617e888faef5f5dbe9695a;
			[SerializeField] private float m929b88c80f76ff5da2fa75868ef33307;
			[SerializeField] private float m1e88211ab55a68b15d23ad52f6bceb0d;
			[SerializeField] private float m72e44e82d68d46dd702675c58f241360;
			[SerializeField] private float mb2c73500e80b9ba634172728909fca68;
			[SerializeField] private sbyte md8585dacb21bbb21234062d01ee04eca;
			[SerializeField] private int mc6679713af3ca443d8f53e28ebc90fe1;
			[SerializeField] private int m1833b6f0f4211b5456d5ef2c02bf4093;
			[SerializeField] private int m376e2ba9b98b7df079b383f82297964b;
			[SerializeField] private int m4d86748c306e2574d229d4c886ec65e2;
			[SerializeField] private int m35f69b268c128ee80f4f01bf7cfcd68b;
			[SerializeField] private int m285837e8335f5ca1098d23c6a450386e;
			[SerializeField] private int m8f17697024a08f447889bdccc95bb217;
			[SerializeField] private int m08f592b46d56652c24d8b3e2407f0fb7;
			[SerializeField] private int mf06ab086652aea72fc07b400fa1e87cb;
			[SerializeField] private int m7ad3f08178978d1c6c66f5c2c3d6e548;
			[SerializeField] private sbyte me9aab03864d4b368ee6872cba6f25b6f;
			[SerializeField] private string m222bb1fb8457955e75bb66b9f95c2eec;
			[SerializeField] private string meee20c1541fa7369bf3195118845342c;
			[SerializeField] private string m41ed34342f684142d5181954e1286194;
			[SerializeField] private string mb40d6c4351339e352b2b8a59c1553b64;
			[SerializeField] private string mfcd8fc0409c28788a0e376aad388f005;
			[SerializeField] private short m26d85265ed945179cb5be06cc1527a30;
			[SerializeField] private short mb23d07449bfd0ca307fca99c2d5aca3d;
			[SerializeField] private short me17b3ad49af7d722ed4ca750f7f41820;
			[SerializeField] private short m3bc8de9a35efb2bc022a8fe66b617a9e;
			[SerializeField] private short md771762174ecb1887ae4849ab87a3bad;
			[SerializeField] private short m596aabb532704445b9a3991b7f9ac4d0;
			[SerializeField] private short mfc9b24d627a467e30a6cf31dc9e24441;
			[SerializeField] private short m1116fb9adf41c5b696b63f59d025600e;
			[SerializeField] private short m924e3d9fad19cd8ad19dcb11cb5af50c;
			[SerializeField] private short m36a109401bef631989e9563d8da4cb99;
			[SerializeField] private sbyte m2ef31fafa41b05c2ee0dfd7d0e71e6c3;
			[SerializeField] private float m9d159484284142b725f0570e2d2671a2;
			[SerializeField] private sbyte me1e8a9abfea2770f7b0d50b6b0e39bb6;
			[SerializeField] private float mb6fa2dc3c1cc1cd75848e10d8afa0e8c;
			/// <summary>
			/// Check values for the fields read through GetVerified getters. The number in each
			/// name matches the getter that reads it, and only InitHashes writes them.
			/// </summary>
			private ushort sbyteValue10Hash;
			private ushort sbyteValue11Hash;
			private ushort floatValue12Hash;
			private ushort shortValue13Hash;
			private ushort sbyteValue14Hash;
			private ushort sbyteValue15Hash;
			private ushort textValue16Hash;
			private ushort textValue17Hash;
			private ushort textValue18Hash;
			private ushort textValue19Hash;
			private ushort sbyteValue22Hash;
			private ushort sbyteValue23Hash;
			private ushort sbyteValue24Hash;
			private ushort sbyteValue25Hash;
			private ushort sbyteValue26Hash;
			private ushort sbyteValue27Hash;
			private ushort sbyteValue28Hash;
			private ushort textValue34Hash;
			private ushort textValue35Hash;
			private ushort sbyteValue46Hash;
			private ushort textValue62Hash;
			private ushort shortValue63Hash;
			private ushort shortValue64Hash;
			private ushort shortValue65Hash;
			private ushort shortValue66Hash;
			private ushort shortValue67Hash;
			private ushort shortValue68Hash;
			private ushort shortValue69Hash;
			private ushort shortValue70Hash;
			private ushort shortValue71Hash;
			private ushort shortValue72Hash;
			private ushort sbyteValue73Hash;
			private ushort floatValue74Hash;
			private ushort sbyteValue75Hash;
			private ushort floatValue76Hash;

			/// <summary>
			/// Folds a 32-bit value into 16 bits. It adds the low half to the arithmetically
			/// shifted high half and keeps the low 16 bits of the sum. Example: 0x00030005 gives 5
			/// + 3 = 8, and -1 gives 0xFFFF + (-1) = 0xFFFE.
			/// </summary>
			private ushort getHash(int value)
			{
				return (ushort)(((value & 0xffff) + (value >> 0x10)) & 0xffff);
			}

			/// <summary>
			/// For each checked field, stores getHash of the field's hash code multiplied by the
			/// seed. The product wraps on overflow in the default unchecked context. Each checked
			/// text field must be non-null here, because GetHashCode is called on it directly. A
			/// checked value that changes after this call makes its getter return 0 or an empty
			/// string until InitHashes runs again, which each Register does.
			/// </summary>
			public void InitHashes()
			{
				// Set first because every line below multiplies by it. A later call gives the same
				// stored values only if the seed and the field values are both unchanged.
				this.hashSeed = this.GetHashCode();
				this.sbyteValue10Hash = getHash(m6e47e895ee1bd7d71cdc2dadf64683cf.GetHashCode() * this.hashSeed);
				this.sbyteValue11Hash = getHash(m8cc870765accd7ef44e23fdccca06fe1.GetHashCode() * this.hashSeed);
				this.floatValue12Hash = getHash(m58a133b519a8e9ff6d78677f443c1f93.GetHashCode() * this.hashSeed);
				this.shortValue13Hash = getHash(m58523e175465c50d704cf4dd99a65abc.GetHashCode() * this.hashSeed);
				this.sbyteValue14Hash = getHash(m8254fdf963971c53859a0fdd797929a7.GetHashCode() * this.hashSeed);
				this.sbyteValue15Hash = getHash(me1aafd05e3b384941dfd787e42f41f82.GetHashCode() * this.hashSeed);
				this.textValue16Hash = getHash(m518d2ff789ebb92cb72a89b6c5df146f.GetHashCode() * this.hashSeed);
				this.textValue17Hash = getHash(mdcebb16498abe86b43c4c65b2ce68b58.GetHashCode() * this.hashSeed);
				this.textValue18Hash = getHash(m3275d14bd73163af5ffe81ce4705c090.GetHashCode() * this.hashSeed);
				this.textValue19Hash = getHash(mcfaa7581366536a353d3bd8343cce021.GetHashCode() * this.hashSeed);
				this.sbyteValue22Hash = getHash(m3a4b67691e0878c0493b9e09a41b0e53.GetHashCode() * this.hashSeed);
				this.sbyteValue23Hash = getHash(mcd4465c67993098d1c58e42a0b1a6d22.GetHashCode() * this.hashSeed);
				this.sbyteValue24Hash = getHash(m1343b207be7145cfcf3007713100a7de.GetHashCode() * this.hashSeed);
				this.sbyteValue25Hash = getHash(m6cf7ae9af45aa68052cb3af83a6d2182.GetHashCode() * this.hashSeed);
				this.sbyteValue26Hash = getHash(m2f4078a20efafc7e5bb02988e52d3228.GetHashCode() * this.hashSeed);
				this.sbyteValue27Hash = getHash(mb9c96fc5e70597c2592c36016ca10fa0.GetHashCode() * this.hashSeed);
				this.sbyteValue28Hash = getHash(m9a532a8e43445bdd55cba8c385c2589d.GetHashCode() * this.hashSeed);
				this.textValue34Hash = getHash(mba50449bb16149be0cb9107b3332af55.GetHashCode() * this.hashSeed);
				this.textValue35Hash = getHash(m1ed26ba8a7567c4d412cddcb33a7c1b9.GetHashCode() * this.hashSeed);
				this.sbyteValue46Hash = getHash(md8585dacb21bbb21234062d01ee04eca.GetHashCode() * this.hashSeed);
				this.textValue62Hash = getHash(mfcd8fc0409c28788a0e376aad388f005.GetHashCode() * this.hashSeed);
				this.shortValue63Hash = getHash(m26d85265ed945179cb5be06cc1527a30.GetHashCode() * this.hashSeed);
				this.shortValue64Hash = getHash(mb23d07449bfd0ca307fca99c2d5aca3d.GetHashCode() * this.hashSeed);
				this.shortValue65Hash = getHash(me17b3ad49af7d722ed4ca750f7f41820.GetHashCode() * this.hashSeed);
				this.shortValue66Hash = getHash(m3bc8de9a35efb2bc022a8fe66b617a9e.GetHashCode() * this.hashSeed);
				this.shortValue67Hash = getHash(md771762174ecb1887ae4849ab87a3bad.GetHashCode() * this.hashSeed);
				this.shortValue68Hash = getHash(m596aabb532704445b9a3991b7f9ac4d0.GetHashCode() * this.hashSeed);
				this.shortValue69Hash = getHash(mfc9b24d627a467e30a6cf31dc9e24441.GetHashCode() * this.hashSeed);
				this.shortValue70Hash = getHash(m1116fb9adf41c5b696b63f59d025600e.GetHashCode() * this.hashSeed);
				this.shortValue71Hash = getHash(m924e3d9fad19cd8ad19dcb11cb5af50c.GetHashCode() * this.hashSeed);
				this.shortValue72Hash = getHash(m36a109401bef631989e9563d8da4cb99.GetHashCode() * this.hashSeed);
				this.sbyteValue73Hash = getHash(m2ef31fafa41b05c2ee0dfd7d0e71e6c3.GetHashCode() * this.hashSeed);
				this.floatValue74Hash = getHash(m9d159484284142b725f0570e2d2671a2.GetHashCode() * this.hashSeed);
				this.sbyteValue75Hash = getHash(me1e8a9abfea2770f7b0d50b6b0e39bb6.GetHashCode() * this.hashSeed);
				this.floatValue76Hash = getHash(mb6fa2dc3c1cc1cd75848e10d8afa0e8c.GetHashCode() * this.hashSeed);
			}
			/// <summary>
			/// The key that Register indexes under and Find matches.
			/// </summary>
			public string GetRecordId()
			{
				return this.mea95f268a19fafbae355590c72e0af82;
			}
			

			/// <summary>
			/// Changes the id without touching any sheet's dictionary. A registered record
			/// therefore stays keyed under its old id, and Find won't match the new one until
			/// Register runs again.
			/// </summary>
			public void setmea95f268a19fafbae355590c72e0af82(string id)
			{
				this.mea95f268a19fafbae355590c72e0af82 = id;
			}
			

			/// <summary>
			/// Plain getters such as this one return the serialized field as it is, with no check
			/// value behind it.
			/// </summary>
			public string GetTextValue02()
			{
				return this.m88bb7c7b5bff31b8f55452d91923bb12;
			}
			

			public string GetTextValue03()
			{
				return this.m7c1ed2752737fd11ac255816d08f12b4;
			}
			

			public string GetTextValue04()
			{
				return this.m56fb8a46aa695e80a8412c2ad811c60b;
			}
			

			public string GetTextValue05()
			{
				return this.m3d37fcc9b5e5e4174b1ab43a4da6d2f0;
			}
			

			public string GetTextValue06()
			{
				return this.meb70b84d8f7632d2197bf94303f1b90d;
			}
			

			public string GetTextValue07()
			{
				return this.m67be8a61e343c7ecd8824346d43ea8b7;
			}
			

			public string GetTextValue08()
			{
				return this.me37bd2195ab85215257357867bf1f31f;
			}
			

			public float GetFloatValue09()
			{
				return this.m67ec87f06cc7ea6067c51ce469258ff1;
			}
			

			/// <summary>
			/// Recomputes the check value from the current field and the seed. It returns the field
			/// only when this matches the value InitHashes stored, and 0 otherwise. A field that
			/// really holds 0 and a mismatch look the same to callers.
			/// </summary>
			public sbyte GetVerifiedSbyteValue10()
			{
				return (this.getHash(this.m6e47e895ee1bd7d71cdc2dadf64683cf.GetHashCode() * this.hashSeed) != this.sbyteValue10Hash)
					? ((sbyte)0)
					: this.m6e47e895ee1bd7d71cdc2dadf64683cf;
			}
			

			public sbyte GetVerifiedSbyteValue11()
			{
				return (this.getHash(this.m8cc870765accd7ef44e23fdccca06fe1.GetHashCode() * this.hashSeed) != this.sbyteValue11Hash)
					? ((sbyte)0)
					: this.m8cc870765accd7ef44e23fdccca06fe1;
			}
			

			/// <summary>
			/// Same check, using float's own hash code, and a mismatch yields 0f.
			/// </summary>
			public float GetVerifiedFloatValue12()
			{
				return (this.getHash(this.m58a133b519a8e9ff6d78677f443c1f93.GetHashCode() * this.hashSeed) != this.floatValue12Hash)
					? (float)0
					: this.m58a133b519a8e9ff6d78677f443c1f93;
			}
			

			/// <summary>
			/// Same check for a short, and a mismatch yields 0.
			/// </summary>
			public short GetVerifiedShortValue13()
			{
				return (this.getHash(this.m58523e175465c50d704cf4dd99a65abc.GetHashCode() * this.hashSeed) != this.shortValue13Hash)
					? ((short)0)
					: this.m58523e175465c50d704cf4dd99a65abc;
			}
			

			public sbyte GetVerifiedSbyteValue14()
			{
				return (this.getHash(this.m8254fdf963971c53859a0fdd797929a7.GetHashCode() * this.hashSeed) != this.sbyteValue14Hash)
					? ((sbyte)0)
					: this.m8254fdf963971c53859a0fdd797929a7;
			}
			

			public sbyte GetVerifiedSbyteValue15()
			{
				return (this.getHash(this.me1aafd05e3b384941dfd787e42f41f82.GetHashCode() * this.hashSeed) != this.sbyteValue15Hash)
					? ((sbyte)0)
					: this.me1aafd05e3b384941dfd787e42f41f82;
			}
			

			/// <summary>
			/// Text version of the check. A mismatch returns string.Empty rather than null, so
			/// callers cannot tell it from a field that really holds an empty string.
			/// </summary>
			public string GetVerifiedTextValue16()
			{
				return (this.getHash(this.m518d2ff789ebb92cb72a89b6c5df146f.GetHashCode() * this.hashSeed) != this.textValue16Hash)
					? string.Empty
					: this.m518d2ff789ebb92cb72a89b6c5df146f;
			}
			

			public string GetVerifiedTextValue17()
			{
				return (this.getHash(this.mdcebb16498abe86b43c4c65b2ce68b58.GetHashCode() * this.hashSeed) != this.textValue17Hash)
					? string.Empty
					: this.mdcebb16498abe86b43c4c65b2ce68b58;
			}
			

			public string GetVerifiedTextValue18()
			{
				return (this.getHash(this.m3275d14bd73163af5ffe81ce4705c090.GetHashCode() * this.hashSeed) != this.textValue18Hash)
					? string.Empty
					: this.m3275d14bd73163af5ffe81ce4705c090;
			}
			

			public string GetVerifiedTextValue19()
			{
				return (this.getHash(this.mcfaa7581366536a353d3bd8343cce021.GetHashCode() * this.hashSeed) != this.textValue19Hash)
					? string.Empty
					: this.mcfaa7581366536a353d3bd8343cce021;
			}
			

			/// <summary>
			/// Text fields 20 and 21 have no check value and are read directly, although the text
			/// fields just before them are checked.
			/// </summary>
			public string GetTextValue20()
			{
				return this.mcc0aa492d8519c0610eb09f7c321413e;
			}
			

			public string GetTextValue21()
			{
				return this.maef88a55a024c9ef463a499606bce822;
			}
			

			/// <summary>
			/// Fields 22 through 28 are each checked against their own stored value, so a mismatch
			/// in one does not affect the others.
			/// </summary>
			public sbyte GetVerifiedSbyteValue22()
			{
				return (this.getHash(this.m3a4b67691e0878c0493b9e09a41b0e53.GetHashCode() * this.hashSeed) != this.sbyteValue22Hash)
					? ((sbyte)0)
					: this.m3a4b67691e0878c0493b9e09a41b0e53;
			}
			

			public sbyte GetVerifiedSbyteValue23()
			{
				return (this.getHash(this.mcd4465c67993098d1c58e42a0b1a6d22.GetHashCode() * this.hashSeed) != this.sbyteValue23Hash)
					? ((sbyte)0)
					: this.mcd4465c67993098d1c58e42a0b1a6d22;
			}
			

			public sbyte GetVerifiedSbyteValue24()
			{
				return (this.getHash(this.m1343b207be7145cfcf3007713100a7de.GetHashCode() * this.hashSeed) != this.sbyteValue24Hash)
					? ((sbyte)0)
					: this.m1343b207be7145cfcf3007713100a7de;
			}
			

			public sbyte GetVerifiedSbyteValue25()
			{
				return (this.getHash(this.m6cf7ae9af45aa68052cb3af83a6d2182.GetHashCode() * this.hashSeed) != this.sbyteValue25Hash)
					? ((sbyte)0)
					: this.m6cf7ae9af45aa68052cb3af83a6d2182;
			}
			

			public sbyte GetVerifiedSbyteValue26()
			{
				return (this.getHash(this.m2f4078a20efafc7e5bb02988e52d3228.GetHashCode() * this.hashSeed) != this.sbyteValue26Hash)
					? ((sbyte)0)
					: this.m2f4078a20efafc7e5bb02988e52d3228;
			}
			

			public sbyte GetVerifiedSbyteValue27()
			{
				return (this.getHash(this.mb9c96fc5e70597c2592c36016ca10fa0.GetHashCode() * this.hashSeed) != this.sbyteValue27Hash)
					? ((sbyte)0)
					: this.mb9c96fc5e70597c2592c36016ca10fa0;
			}
			

			public sbyte GetVerifiedSbyteValue28()
			{
				return (this.getHash(this.m9a532a8e43445bdd55cba8c385c2589d.GetHashCode() * this.hashSeed) != this.sbyteValue28Hash)
					? ((sbyte)0)
					: this.m9a532a8e43445bdd55cba8c385c2589d;
			}
			

			/// <summary>
			/// Fields 29 through 33 have no check value and are returned unchanged.
			/// </summary>
			public sbyte GetSbyteValue29()
			{
				return this.m3d8efa3b95bee7198af2e0ab87c7b2e8;
			}
			

			public short GetShortValue30()
			{
				return this.m8241d3106c0a620e2d852e38470145ec;
			}
			

			public short GetShortValue31()
			{
				return this.m9320fd1356af2f992f06924e8b2137da;
			}
			

			public short GetShortValue32()
			{
				return this.m1ecade3787fe8702a2ba38152f53f9cf;
			}
			

			public sbyte GetSbyteValue33()
			{
				return this.mf67e39ddb085309d77d1d9edab24bbcc;
			}
			

			/// <summary>
			/// Checked text again, returning string.Empty on a mismatch like fields 16 to 19.
			/// </summary>
			public string GetVerifiedTextValue34()
			{
				return (this.getHash(this.mba50449bb16149be0cb9107b3332af55.GetHashCode() * this.hashSeed) != this.textValue34Hash)
					? string.Empty
					: this.mba50449bb16149be0cb9107b3332af55;
			}
			

			public string GetVerifiedTextValue35()
			{
				return (this.getHash(this.m1ed26ba8a7567c4d412cddcb33a7c1b9.GetHashCode() * this.hashSeed) != this.textValue35Hash)
					? string.Empty
					: this.m1ed26ba8a7567c4d412cddcb33a7c1b9;
			}
			

			/// <summary>
			/// The float fields 36 through 45 are unchecked.
			/// </summary>
			public float GetFloatValue36()
			{
				return this.m253f198ad2d16ad8df790b850cfc6ecf;
			}
			

			public float GetFloatValue37()
			{
				return this.m2ab54bc1c9c369f04fc50eb9c00df6f4;
			}
			

			public float GetFloatValue38()
			{
				return this.m71a525cbaf6bf2ecb34f014298d20add;
			}
			

			public float GetFloatValue39()
			{
				return this.m9d35f5291aa7c7672172e8322ae52abd;
			}
			

			public float GetFloatValue40()
			{
				return this.m207d8b44d7eb7b3f420360fa1c4ef2a1;
			}
			

			public float GetFloatValue41()
			{
				return this.m10b68e06b5617e888faef5f5dbe9695a;
			}
			

			public float GetFloatValue42()
			{
				return this.m929b88c80f76ff5da2fa75868ef33307;
			}
			

			public float GetFloatValue43()
			{
				return this.m1e88211ab55a68b15d23ad52f6bceb0d;
			}
			

			public float GetFloatValue44()
			{
				return this.m72e44e82d68d46dd702675c58f241360;
			}
			

			public float GetFloatValue45()
			{
				return this.mb2c73500e80b9ba634172728909fca68;
			}
			

			/// <summary>
			/// A checked sbyte placed among unchecked fields, returning 0 on a mismatch.
			/// </summary>
			public sbyte GetVerifiedSbyteValue46()
			{
				return (this.getHash(this.md8585dacb21bbb21234062d01ee04eca.GetHashCode() * this.hashSeed) != this.sbyteValue46Hash)
					? ((sbyte)0)
					: this.md8585dacb21bbb21234062d01ee04eca;
			}
			

			/// <summary>
			/// The int fields 47 through 56 have no check value at all.
			/// </summary>
			public int GetIntValue47()
			{
				return this.mc6679713af3ca443d8f53e28ebc90fe1;
			}
			

			public int GetIntValue48()
			{
				return this.m1833b6f0f4211b5456d5ef2c02bf4093;
			}
			

			public int GetIntValue49()
			{
				return this.m376e2ba9b98b7df079b383f82297964b;
			}
			

			public int GetIntValue50()
			{
				return this.m4d86748c306e2574d229d4c886ec65e2;
			}
			

			public int GetIntValue51()
			{
				return this.m35f69b268c128ee80f4f01bf7cfcd68b;
			}
			

			public int GetIntValue52()
			{
				return this.m285837e8335f5ca1098d23c6a450386e;
			}
			

			public int GetIntValue53()
			{
				return this.m8f17697024a08f447889bdccc95bb217;
			}
			

			public int GetIntValue54()
			{
				return this.m08f592b46d56652c24d8b3e2407f0fb7;
			}
			

			public int GetIntValue55()
			{
				return this.mf06ab086652aea72fc07b400fa1e87cb;
			}
			

			public int GetIntValue56()
			{
				return this.m7ad3f08178978d1c6c66f5c2c3d6e548;
			}
			

			/// <summary>
			/// Unchecked, unlike the checked sbyte fields elsewhere in this record.
			/// </summary>
			public sbyte GetSbyteValue57()
			{
				return this.me9aab03864d4b368ee6872cba6f25b6f;
			}
			

			/// <summary>
			/// Text fields 58 through 61 are read directly, while field 62 is checked.
			/// </summary>
			public string GetTextValue58()
			{
				return this.m222bb1fb8457955e75bb66b9f95c2eec;
			}
			

			public string GetTextValue59()
			{
				return this.meee20c1541fa7369bf3195118845342c;
			}
			

			public string GetTextValue60()
			{
				return this.m41ed34342f684142d5181954e1286194;
			}
			

			public string GetTextValue61()
			{
				return this.mb40d6c4351339e352b2b8a59c1553b64;
			}
			

			/// <summary>
			/// Returns string.Empty if the text no longer matches the check value stored for it.
			/// </summary>
			public string GetVerifiedTextValue62()
			{
				return (this.getHash(this.mfcd8fc0409c28788a0e376aad388f005.GetHashCode() * this.hashSeed) != this.textValue62Hash)
					? string.Empty
					: this.mfcd8fc0409c28788a0e376aad388f005;
			}
			

			/// <summary>
			/// The short fields 63 through 72 are all checked, and each returns 0 on a mismatch.
			/// </summary>
			public short GetVerifiedShortValue63()
			{
				return (this.getHash(this.m26d85265ed945179cb5be06cc1527a30.GetHashCode() * this.hashSeed) != this.shortValue63Hash)
					? ((short)0)
					: this.m26d85265ed945179cb5be06cc1527a30;
			}
			

			public short GetVerifiedShortValue64()
			{
				return (this.getHash(this.mb23d07449bfd0ca307fca99c2d5aca3d.GetHashCode() * this.hashSeed) != this.shortValue64Hash)
					? ((short)0)
					: this.mb23d07449bfd0ca307fca99c2d5aca3d;
			}
			

			public short GetVerifiedShortValue65()
			{
				return (this.getHash(this.me17b3ad49af7d722ed4ca750f7f41820.GetHashCode() * this.hashSeed) != this.shortValue65Hash)
					? ((short)0)
					: this.me17b3ad49af7d722ed4ca750f7f41820;
			}
			

			public short GetVerifiedShortValue66()
			{
				return (this.getHash(this.m3bc8de9a35efb2bc022a8fe66b617a9e.GetHashCode() * this.hashSeed) != this.shortValue66Hash)
					? ((short)0)
					: this.m3bc8de9a35efb2bc022a8fe66b617a9e;
			}
			

			public short GetVerifiedShortValue67()
			{
				return (this.getHash(this.md771762174ecb1887ae4849ab87a3bad.GetHashCode() * this.hashSeed) != this.shortValue67Hash)
					? ((short)0)
					: this.md771762174ecb1887ae4849ab87a3bad;
			}
			

			public short GetVerifiedShortValue68()
			{
				return (this.getHash(this.m596aabb532704445b9a3991b7f9ac4d0.GetHashCode() * this.hashSeed) != this.shortValue68Hash)
					? ((short)0)
					: this.m596aabb532704445b9a3991b7f9ac4d0;
			}
			

			public short GetVerifiedShortValue69()
			{
				return (this.getHash(this.mfc9b24d627a467e30a6cf31dc9e24441.GetHashCode() * this.hashSeed) != this.shortValue69Hash)
					? ((short)0)
					: this.mfc9b24d627a467e30a6cf31dc9e24441;
			}
			

			public short GetVerifiedShortValue70()
			{
				return (this.getHash(this.m1116fb9adf41c5b696b63f59d025600e.GetHashCode() * this.hashSeed) != this.shortValue70Hash)
					? ((short)0)
					: this.m1116fb9adf41c5b696b63f59d025600e;
			}
			

			public short GetVerifiedShortValue71()
			{
				return (this.getHash(this.m924e3d9fad19cd8ad19dcb11cb5af50c.GetHashCode() * this.hashSeed) != this.shortValue71Hash)
					? ((short)0)
					: this.m924e3d9fad19cd8ad19dcb11cb5af50c;
			}
			

			public short GetVerifiedShortValue72()
			{
				return (this.getHash(this.m36a109401bef631989e9563d8da4cb99.GetHashCode() * this.hashSeed) != this.shortValue72Hash)
					? ((short)0)
					: this.m36a109401bef631989e9563d8da4cb99;
			}
			

			/// <summary>
			/// Fields 73 through 76 alternate sbyte and float, and all are checked.
			/// </summary>
			public sbyte GetVerifiedSbyteValue73()
			{
				return (this.getHash(this.m2ef31fafa41b05c2ee0dfd7d0e71e6c3.GetHashCode() * this.hashSeed) != this.sbyteValue73Hash)
					? ((sbyte)0)
					: this.m2ef31fafa41b05c2ee0dfd7d0e71e6c3;
			}
			

			/// <summary>
			/// A float whose hash no longer matches reads as 0f, the same as a stored 0.
			/// </summary>
			public float GetVerifiedFloatValue74()
			{
				return (this.getHash(this.m9d159484284142b725f0570e2d2671a2.GetHashCode() * this.hashSeed) != this.floatValue74Hash)
					? (float)0
					: this.m9d159484284142b725f0570e2d2671a2;
			}
			

			public sbyte GetVerifiedSbyteValue75()
			{
				return (this.getHash(this.me1e8a9abfea2770f7b0d50b6b0e39bb6.GetHashCode() * this.hashSeed) != this.sbyteValue75Hash)
					? ((sbyte)0)
					: this.me1e8a9abfea2770f7b0d50b6b0e39bb6;
			}
			

			/// <summary>
			/// The last checked field. Like the other GetVerified getters, it returns the real
			/// value only if InitHashes ran after the field took its current value.
			/// </summary>
			public float GetVerifiedFloatValue76()
			{
				return (this.getHash(this.mb6fa2dc3c1cc1cd75848e10d8afa0e8c.GetHashCode() * this.hashSeed) != this.floatValue76Hash)
					? (float)0
					: this.mb6fa2dc3c1cc1cd75848e10d8afa0e8c;
			}
		}
	}
}
