/*
 * Holds one table of unit records that Unity fills into dataLines, each a flat row of strings,
 * floats and a few small integers read through numbered getters. Register copies dataLines into a
 * dictionary keyed by each record's id and adds the sheet to a static list shared by all
 * UnitSheet2 instances. A per-sheet counter makes Register and Unregister calls pair up. Static
 * lookups walk that list in registration order, and UnitRecordRef keeps one looked-up record until
 * the value from Api.GetDsPackIndex() changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet {

	[System.Serializable]
	public class UnitSheet2 : DatasheetBase {

		/// <summary>
		/// Register reads this array without changing it; a null array makes Register throw at the
		/// loop.
		/// </summary>
		public UnitSheet2.UnitRecord[] dataLines;
		/// <summary>
		/// Rebuilt from dataLines by each Register and emptied by the final Unregister; until then
		/// find misses on every id.
		/// </summary>
		private Dictionary<string,UnitSheet2.UnitRecord> _recordDic = new Dictionary<string, UnitSheet2.UnitRecord>();

		/// <summary>
		/// Static, so it is shared by all UnitSheet2 instances; entries stay in the order of their
		/// first Register.
		/// </summary>
		private static List<UnitSheet2> s_SheetList = new List<UnitSheet2>();
		/// <summary>
		/// Counts Register calls not yet matched by Unregister; 0 means the sheet is not in
		/// s_SheetList.
		/// </summary>
		private int _refCounter = 0;

		public UnitRecord find(string id) {
			UnitSheet2.UnitRecord rec;
			// A missing id leaves rec null; a null id throws ArgumentNullException here, so the
			// static Find filters null and empty ids first.
			_recordDic.TryGetValue(id, out rec);
			return rec;
		}

		public int getRecordNum() {
			return _recordDic.Count;
		}

		public override void Register() {

			// Clearing first lets Register run again on a registered sheet without Add failing on
			// the ids stored last time.
			_recordDic.Clear();
			for (int i=0; i< dataLines.Length; i++) {
				// init runs before indexing, so each record has its hash cached by the time it can
				// be found.
				dataLines[i].init();
				// Add throws ArgumentException on a duplicate id within this sheet and
				// ArgumentNullException on a null id, stopping before the sheet is listed.
				_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
			}

			// First registration lists the sheet with a count of 1; later ones only count up, e.g.
			// Register, Register, Unregister leaves the sheet findable with count 1.
			if (!s_SheetList.Contains(this)) {
				s_SheetList.Add(this);
				_refCounter = 1;

			} else {
				_refCounter++;
			}
		}

		public override void Unregister() {
			// Unregister on a sheet that is not listed does nothing, so extra calls cannot push
			// the count below zero.
			if (s_SheetList.Contains(this)) {
				if (_refCounter > 1) {
					_refCounter--;
				} else {
					// Only the last matching Unregister removes the sheet and drops its index;
					// dataLines is kept, so a later Register can rebuild it.
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		public static UnitRecord Find(string id) {
			// Empty ids are rejected as well as null, so no sheet is searched for them.
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			// The first sheet in registration order that holds the id wins; the same id in a later
			// sheet is never returned.
			for (int i=0; i< s_SheetList.Count; i++) {
				UnitRecord ret = s_SheetList[i].find(id);
				if (ret != null) {
					return ret;
				}
			}
			return null;
		}

		public static int GetRecordNum() {
			int ret = 0;
			// Sums per-sheet counts, so an id present in two sheets counts twice, e.g. sheets of
			// 10 and 5 records give 15 even if they share ids.
			for (int i=0; i < s_SheetList.Count; i++) {
				ret+= s_SheetList[i].getRecordNum();
			}
			return ret;
		}

		/// <summary>
		/// Lazy: nothing runs until enumeration, and an Unregister that clears a dictionary being
		/// walked makes the next step throw InvalidOperationException.
		/// </summary>
		public static IEnumerable<UnitRecord> GetRecords() {
			for(int i=0; i < s_SheetList.Count; i++) {
				foreach (var rec in s_SheetList[i]._recordDic) {
					yield return rec.Value;
				}
			}
		}

	  /// <summary>
	  /// Holds an id plus a cached record; each copy of this struct has its own cache, so GetData
	  /// on a copy leaves the original's cache unchanged.
	  /// </summary>
	  public struct UnitRecordRef {
			private string m_id;
			private int m_dsPackIndex;
			private UnitRecord m_ds;

			public UnitRecordRef(string id) {
				m_id = id;
				// -1 together with the null record forces a lookup on the first GetData.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public UnitRecord GetData() {
				// Looks up again when nothing is cached or the pack index has moved, e.g. cached
				// at index 2 and now 3 triggers a fresh Find; a null result is never kept, so a
				// missing id searches every sheet on each call.
				if ((m_ds == null) || (m_dsPackIndex != Api.GetDsPackIndex())) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		[System.Serializable]
		public class UnitRecord {
			/// <summary>
			/// Set by init from GetHashCode, which this class does not override.
			/// </summary>
			private int _hashCode;
			/// <summary>
			/// The id: GetId returns it and Register uses it as the dictionary key, so it must be
			/// non-null and unique within a sheet.
			/// </summary>
			[SerializeField] private string mda4bbec911e3f0a004ad3e8a67dbb89f;
			/// <summary>
			/// Private fields marked SerializeField are filled by Unity from the asset by field
			/// name, so renaming one loses its stored value.
			/// </summary>
			[SerializeField] private short m6b9fc48529d06af240a37056ec9815dd;
			[SerializeField] private string m511e135cff48023e5dfb19f761c4d1b9;
			[SerializeField] private string mf3a9cbe8422cc5dfd4e6bdb878032889;
			[SerializeField] private string m3eb073b4b91f0ee371969b0545bbffd2;
			[SerializeField] private string m8e25575aa360f64b015e88bf21fd8e78;
			[SerializeField] private string mca2defc872ff1138008d1eee7c6a8fcb;
			[SerializeField] private string m7efc0270e72c0cb58cef59b7c1fa69f7;
			/// <summary>
			/// The float fields are returned unchanged by the GetValue getters, with no range or
			/// unit checks.
			/// </summary>
			[SerializeField] private float m6b1787b60ac473c8fc3a404ac22a4d3c;
			[SerializeField] private float m16d94aa2c06dfc6a94afee449ba20c2c;
			[SerializeField] private float m827041f656acdfdfd35a9465e4cca6e7;
			[SerializeField] private int m9e92a78a286e801f41afd2aad98f2965;
			[SerializeField] private string m2f4b500fad1439fc7e5e4f89f33d33cf;
			[SerializeField] private string mb177b5535b9f5041e5a891b022a7ec1e;
			[SerializeField] private string ma188f36a1e8a87c20b9f613ae4eddef1;
			[SerializeField] private string ma4f6ac3db257cc129e793bf93dc39a72;
			[SerializeField] private float m561e0917f58dfdc44494234e8c7650cd;
			[SerializeField] private float m7867aa2ed08bf2b0813816eee67f7ef9;
			[SerializeField] private float m6e143f4e276d013a57a9da9dc3942fa3;
			[SerializeField] private float m0d09fe28d71710f07a9ae5ca1f7ecde1;
			[SerializeField] private float m1c6336787eebee860d3c4081fae49cb8;
			[SerializeField] private float m81e7b0062347a4bd07cbeb15651e9cc6;
			[SerializeField] private float m619583356cfc1d87a6a4e19395625bac;
			[SerializeField] private float m67b62608454a314bb46abba5fa7aafaa;
			[SerializeField] private float m3c5d7dca682de11c13a256111fbbe5d5;
			[SerializeField] private float m048f8d528f9f354d38a3c14fefd70798;
			[SerializeField] private float m55b7221a251b15028f6bbc823afa2567;
			[SerializeField] private float m9ca4a3701f21d5d3cd76dc6959a51bce;
			[SerializeField] private float mf1fcdc9acc63d3b1399992e81be37cc1;
			[SerializeField] private float m1eafd9d2ce943a0019aee2eb2fb1e35f;
			[SerializeField] private float mb30f575da27e1482521fa25798b3922d;
			[SerializeField] private float mc7484c121c124a87b1ee97e1c9f4f3ef;
			[SerializeField] private float md37333bdffe9dd28f0e2d2e47346a31e;
			[SerializeField] private string m7e09c2d7ace2d46912bb6cfb0519abf9;
			[SerializeField] private string m5cce143c5666c4947a7582558081fd49;
			[SerializeField] private string me7b81b77a29f670df1be455976385e8c;
			[SerializeField] private string m75e0e069dfd0d08c84bf1707b2b9938f;
			[SerializeField] private string m51825848ee3276ae169489385446f3d0;
			[SerializeField] private string m63c5bb3912b02342c224c740c279d1a5;
			[SerializeField] private string m5a665237b93aeec9ab498ba8def000fa;
			[SerializeField] private string madb3374daba9a3eeffd4b143a834f9ba;
			[SerializeField] private string m0f7138e0a0ad07e7fdf8e49c76616096;
			[SerializeField] private string mce9c5d13221d0ead8dacfb194b695f99;
			[SerializeField] private string mb3fc92008cc36240e0d7a5a014f4f57f;
			[SerializeField] private string m805331ef309f05f65d6753193ff3b44f;
			[SerializeField] private string ma8d18db4eaef60be287e9b54493e1990;
			/// <summary>
			/// One of only two sbyte fields, read by GetFlag01; the other, read by GetFlag02, is
			/// the last field.
			/// </summary>
			[SerializeField] private sbyte m061b24b33fec94a5d2cce37a0883743c;
			[SerializeField] private string m082f653872733059d9bde351e5fc0efb;
			[SerializeField] private string m8ef7c2e67e83b0bc2a9e40c28ac4cd79;
			[SerializeField] private string m6c1c0287f32b33db7c240744d3f4e85f;
			[SerializeField] private string mdafc53c5fdd3ed4522bc485873fe8cea;
			[SerializeField] private string mff2ad438c9faa557edab35907bf52c48;
			[SerializeField] private string mb0dd57981e6d85b8889547d17ec2a4a8;
			[SerializeField] private string m6f03f5ee6ea46495f4d6d18f84244a26;
			[SerializeField] private float m5ad23a7223579be99dfc6fb603d69d00;
			[SerializeField] private float m501642417a4f9f8250636a1cff34c6e4;
			[SerializeField] private string m552c292016265cd8abfe6e1db7dfe156;
			[SerializeField] private string m23b9f3f0761dffd79d42ec52aad3550e;
			[SerializeField] private string m551daeb7e81f2011596ac793988598e5;
			[SerializeField] private string mf0a2aa15cdc37e1237383d647aa5bd74;
			[SerializeField] private string m14856cbe1c5af45d8eb94aea15fef8df;
			[SerializeField] private float mf127d17285ad96127612a0898eeb17b1;
			[SerializeField] private float m00d61471483d8e4897677d38943c385d;
			[SerializeField] private float mfca254f1d9ff9d8c6f568b3433bb5b73;
			[SerializeField] private float m4a98dfc097d1d78a9775f6d83fbd6ac1;
			[SerializeField] private float m08cb3cd945e420f464820a3715c0dcde;
			[SerializeField] private float m8f1448d738cd89c27da678a5e3628d58;
			[SerializeField] private float mfdd1387fad9bb0c09308bc0b6b3115b9;
			[SerializeField] private sbyte m88b5b700061cad547bc223b2b28f52ae;

			private ushort getHash(int value) {
				ushort hash;
				// Adds the low 16 bits of value to the next 16 bits and keeps the low 16 bits of
				// the sum, e.g. 0x00030005 gives 5+3 = 8, and -1 gives 0xFFFF+0xFFFF = 0x1FFFE,
				// kept as 0xFFFE.
				hash = (ushort)(((ushort)((ulong)value)) + ((ushort)((ulong)((ulong)value>>16))));
				return hash;
			}

			public void init() {
    		// Called by Register on each record before it is indexed; calling it again just
    		// overwrites the cached value.
    		_hashCode = GetHashCode();
			}

			public void SetId(string id) {
				// Changing the id after Register does not re-key the dictionary; the record stays
				// under its old id until the next Register.
				mda4bbec911e3f0a004ad3e8a67dbb89f=id;
			}

			public string GetId() {
				return mda4bbec911e3f0a004ad3e8a67dbb89f;
			}
			/// <summary>
			/// The only short field, range -32768 to 32767.
			/// </summary>
			public short GetLevel() {
				return m6b9fc48529d06af240a37056ec9815dd;
			}
			public string GetText01() {
				return m511e135cff48023e5dfb19f761c4d1b9;
			}
			public string GetText02() {
				return mf3a9cbe8422cc5dfd4e6bdb878032889;
			}
			public string GetText03() {
				return m3eb073b4b91f0ee371969b0545bbffd2;
			}
			public string GetText04() {
				return m8e25575aa360f64b015e88bf21fd8e78;
			}
			public string GetText05() {
				return mca2defc872ff1138008d1eee7c6a8fcb;
			}
			public string GetText06() {
				return m7efc0270e72c0cb58cef59b7c1fa69f7;
			}
			public float GetValue01() {
				return m6b1787b60ac473c8fc3a404ac22a4d3c;
			}
			public float GetValue02() {
				return m16d94aa2c06dfc6a94afee449ba20c2c;
			}
			public float GetValue03() {
				return m827041f656acdfdfd35a9465e4cca6e7;
			}
			/// <summary>
			/// Returns the int field as stored; nothing here ties it to the record's position in
			/// dataLines.
			/// </summary>
			public int GetIndex() {
				return m9e92a78a286e801f41afd2aad98f2965;
			}
			public string GetText07() {
				return m2f4b500fad1439fc7e5e4f89f33d33cf;
			}
			public string GetText08() {
				return mb177b5535b9f5041e5a891b022a7ec1e;
			}
			public string GetText09() {
				return ma188f36a1e8a87c20b9f613ae4eddef1;
			}
			public string GetText10() {
				return ma4f6ac3db257cc129e793bf93dc39a72;
			}
			public float GetValue04() {
				return m561e0917f58dfdc44494234e8c7650cd;
			}
			public float GetValue05() {
				return m7867aa2ed08bf2b0813816eee67f7ef9;
			}
			public float GetValue06() {
				return m6e143f4e276d013a57a9da9dc3942fa3;
			}
			public float GetValue07() {
				return m0d09fe28d71710f07a9ae5ca1f7ecde1;
			}
			public float GetValue08() {
				return m1c6336787eebee860d3c4081fae49cb8;
			}
			public float GetValue09() {
				return m81e7b0062347a4bd07cbeb15651e9cc6;
			}
			public float GetValue10() {
				return m619583356cfc1d87a6a4e19395625bac;
			}
			public float GetValue11() {
				return m67b62608454a314bb46abba5fa7aafaa;
			}
			public float GetValue12() {
				return m3c5d7dca682de11c13a256111fbbe5d5;
			}
			public float GetValue13() {
				return m048f8d528f9f354d38a3c14fefd70798;
			}
			public float GetValue14() {
				return m55b7221a251b15028f6bbc823afa2567;
			}
			public float GetValue15() {
				return m9ca4a3701f21d5d3cd76dc6959a51bce;
			}
			public float GetValue16() {
				return mf1fcdc9acc63d3b1399992e81be37cc1;
			}
			public float GetValue17() {
				return m1eafd9d2ce943a0019aee2eb2fb1e35f;
			}
			public float GetValue18() {
				return mb30f575da27e1482521fa25798b3922d;
			}
			public float GetValue19() {
				return mc7484c121c124a87b1ee97e1c9f4f3ef;
			}
			public float GetValue20() {
				return md37333bdffe9dd28f0e2d2e47346a31e;
			}
			public string GetText11() {
				return m7e09c2d7ace2d46912bb6cfb0519abf9;
			}
			public string GetText12() {
				return m5cce143c5666c4947a7582558081fd49;
			}
			public string GetText13() {
				return me7b81b77a29f670df1be455976385e8c;
			}
			public string GetText14() {
				return m75e0e069dfd0d08c84bf1707b2b9938f;
			}
			public string GetText15() {
				return m51825848ee3276ae169489385446f3d0;
			}
			public string GetText16() {
				return m63c5bb3912b02342c224c740c279d1a5;
			}
			public string GetText17() {
				return m5a665237b93aeec9ab498ba8def000fa;
			}
			public string GetText18() {
				return madb3374daba9a3eeffd4b143a834f9ba;
			}
			public string GetText19() {
				return m0f7138e0a0ad07e7fdf8e49c76616096;
			}
			public string GetText20() {
				return mce9c5d13221d0ead8dacfb194b695f99;
			}
			public string GetText21() {
				return mb3fc92008cc36240e0d7a5a014f4f57f;
			}
			public string GetText22() {
				return m805331ef309f05f65d6753193ff3b44f;
			}
			public string GetText23() {
				return ma8d18db4eaef60be287e9b54493e1990;
			}
			/// <summary>
			/// Flags are sbyte, so values range from -128 to 127.
			/// </summary>
			public sbyte GetFlag01() {
				return m061b24b33fec94a5d2cce37a0883743c;
			}
			public string GetText24() {
				return m082f653872733059d9bde351e5fc0efb;
			}
			public string GetText25() {
				return m8ef7c2e67e83b0bc2a9e40c28ac4cd79;
			}
			public string GetText26() {
				return m6c1c0287f32b33db7c240744d3f4e85f;
			}
			public string GetText27() {
				return mdafc53c5fdd3ed4522bc485873fe8cea;
			}
			public string GetText28() {
				return mff2ad438c9faa557edab35907bf52c48;
			}
			public string GetText29() {
				return mb0dd57981e6d85b8889547d17ec2a4a8;
			}
			public string GetText30() {
				return m6f03f5ee6ea46495f4d6d18f84244a26;
			}
			public float GetValue21() {
				return m5ad23a7223579be99dfc6fb603d69d00;
			}
			public float GetValue22() {
				return m501642417a4f9f8250636a1cff34c6e4;
			}
			public string GetText31() {
				return m552c292016265cd8abfe6e1db7dfe156;
			}
			public string GetText32() {
				return m23b9f3f0761dffd79d42ec52aad3550e;
			}
			public string GetText33() {
				return m551daeb7e81f2011596ac793988598e5;
			}
			public string GetText34() {
				return mf0a2aa15cdc37e1237383d647aa5bd74;
			}
			public string GetText35() {
				return m14856cbe1c5af45d8eb94aea15fef8df;
			}
			public float GetValue23() {
				return mf127d17285ad96127612a0898eeb17b1;
			}
			public float GetValue24() {
				return m00d61471483d8e4897677d38943c385d;
			}
			public float GetValue25() {
				return mfca254f1d9ff9d8c6f568b3433bb5b73;
			}
			public float GetValue26() {
				return m4a98dfc097d1d78a9775f6d83fbd6ac1;
			}
			public float GetValue27() {
				return m08cb3cd945e420f464820a3715c0dcde;
			}
			public float GetValue28() {
				return m8f1448d738cd89c27da678a5e3628d58;
			}
			public float GetValue29() {
				return mfdd1387fad9bb0c09308bc0b6b3115b9;
			}
			/// <summary>
			/// Like every getter here it returns its field unchanged, with no defaulting or checks.
			/// </summary>
			public sbyte GetFlag02() {
				return m88b5b700061cad547bc223b2b28f52ae;
			}
		}
	}
}
