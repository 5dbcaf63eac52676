/*
 * Loads one table of records from dataLines, indexes them by id, and joins a static list of
 * registered sheets so a record can be found in any of them. Register builds the per-sheet
 * dictionary and adds the sheet to s_SheetList with a reference count. Unregister lowers that
 * count and, once it reaches zero, removes the sheet and empties its dictionary. The static Find,
 * GetRecordNum and GetRecords walk s_SheetList in registration order, so nothing can be found
 * until Register has run. SheetRecordRef caches one Find result and looks it up again when
 * Api.GetDsPackIndex returns a new value.
 */
namespace Ixrelin.DataSheet {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	#pragma warning disable 0162

	[Serializable]
	public class RecordSheet12 : global::Ixrelin.DataSheet.DatasheetBase
	{
		public SheetRecord[] dataLines = null;
		/// <summary>
		/// Counts Register calls not yet matched by Unregister. It is 1 after the first Register
		/// and 0 once the sheet leaves s_SheetList.
		/// </summary>
		private int _refCounter = 0;

		/// <summary>
		/// Maps the GetId value of each entry in dataLines to that entry. Only Register fills it,
		/// and only the final Unregister empties it.
		/// </summary>
		private Dictionary<string, SheetRecord> _recordDic = new Dictionary<string, SheetRecord>();
		public RecordSheet12() { }

		/// <summary>
		/// Because this is a struct, each copy keeps its own cache, so calling GetData on a copy
		/// leaves the original's cached record unchanged.
		/// </summary>
		public struct SheetRecordRef {
			private string m_id;
			private int m_dsPackIndex;
			private global::Ixrelin.DataSheet.RecordSheet12.SheetRecord m_ds;

			public SheetRecordRef(string id) {
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public global::Ixrelin.DataSheet.RecordSheet12.SheetRecord GetData() {
				// Looks the record up again when nothing is cached or the pack index has moved,
				// for example from 3 to 4, so a record from a replaced pack is not returned. A
				// null result from Find is not kept, so a missing id is searched again on every
				// call.
				if (m_ds == null || m_dsPackIndex != global::Ixrelin.DataSheet.Api.GetDsPackIndex()) {
					m_dsPackIndex = global::Ixrelin.DataSheet.Api.GetDsPackIndex();
					m_ds = global::Ixrelin.DataSheet.RecordSheet12.Find(m_id);
				}
				return m_ds;
			}
		}
		[Serializable]
		public class SheetRecord {
			int _hashCode;
			/// <summary>
			/// Register calls this on each record before indexing it. It stores the object's hash
			/// code in _hashCode.
			/// </summary>
			public void init() {_hashCode = GetHashCode();
}
			[SerializeField] string m196b37d8d0a23a9e8ea95f0e21ac8e6f;
			public string GetId () {return m196b37d8d0a23a9e8ea95f0e21ac8e6f;
}
			/// <summary>
			/// Changing the id does not re-key _recordDic. FindRecord keeps answering to the old id
			/// until Register rebuilds the dictionary.
			/// </summary>
			public void SetId (string id) {m196b37d8d0a23a9e8ea95f0e21ac8e6f = id;
}
			[SerializeField] string m3d34b4ffd4c5c1710fdaf09cf7ced742;
			public string GetTitle () {return m3d34b4ffd4c5c1710fdaf09cf7ced742;
}
			[SerializeField] int m7bd48d1137a6ca3a57205b53c21877bf;
			public int GetLevel () {return m7bd48d1137a6ca3a57205b53c21877bf;
}
			[SerializeField] int m8a7a774eaa0037be72520b05bbf48d4e;
			public int GetRank () {return m8a7a774eaa0037be72520b05bbf48d4e;
}
			[SerializeField] int md5cc5480f94b5423bf26587196871c70;
			public int GetCost () {return md5cc5480f94b5423bf26587196871c70;
}
			[SerializeField] string m06d9c2116c4b73f516c887e15e1e9824;
			public string GetIconPath () {return m06d9c2116c4b73f516c887e15e1e9824;
}
			[SerializeField] string m47b64609bc02707dce0ba5b439fb113a;
			public string GetSoundName () {return m47b64609bc02707dce0ba5b439fb113a;
}
			[SerializeField] float mcc9d92d20cd97f5fb95f05dd8dbec01a;
			public float GetSpeed () {return mcc9d92d20cd97f5fb95f05dd8dbec01a;
}
			[SerializeField] int mbd23fdb89fdd0d8e79f3570997fd78dd;
			public int GetCount () {return mbd23fdb89fdd0d8e79f3570997fd78dd;
}
			[SerializeField] float madb03e87b6bb282563a68f619c4ab290;
			public float GetRange () {return madb03e87b6bb282563a68f619c4ab290;
}
			[SerializeField] string m6fb15752f15c1faa0727235fef2bfa55;
			public string GetTag () {return m6fb15752f15c1faa0727235fef2bfa55;
}
			[SerializeField] float m0d495c4768fcd9330ffaada2cd67562c;
			public float GetWeight () {return m0d495c4768fcd9330ffaada2cd67562c;
}
			[SerializeField] int ma84b0e87650c9a687344a07947741d52;
			public int GetSlot () {return ma84b0e87650c9a687344a07947741d52;
}
			[SerializeField] float m3c4846865e732ee6c25d9d2ba576caeb;
			public float GetRadius () {return m3c4846865e732ee6c25d9d2ba576caeb;
}
			[SerializeField] string mfe5824187ade5963fb852125397626da;
			public string GetModel () {return mfe5824187ade5963fb852125397626da;
}
			[SerializeField] float m21c3b7d201c13d4689999f1dfe35db8b;
			public float GetDelay () {return m21c3b7d201c13d4689999f1dfe35db8b;
}
			[SerializeField] int m6211826a837f5eeb6519c39bec12d902;
			public int GetGroup () {return m6211826a837f5eeb6519c39bec12d902;
}
			[SerializeField] float m762867c2c857c2a19c3b97423cb9c891;
			public float GetScale () {return m762867c2c857c2a19c3b97423cb9c891;
}
			[SerializeField] string m4aa6dd410d78628c4ab82f80c32534c6;
			public string GetEffect () {return m4aa6dd410d78628c4ab82f80c32534c6;
}
			[SerializeField] float m01a77a2e587e7d944ded1ff79a9d8ead;
			public float GetDuration () {return m01a77a2e587e7d944ded1ff79a9d8ead;
}
			[SerializeField] int maa02187c05dfd10998d7ab6788de3aa7;
			public int GetPrice () {return maa02187c05dfd10998d7ab6788de3aa7;
}
			[SerializeField] float meeb95c8d35ef21997a1334e48f8f242f;
			public float GetPower () {return meeb95c8d35ef21997a1334e48f8f242f;
}
			[SerializeField] string m03a9f9ca1afb8573f4cff1ee5d18c5f7;
			public string GetText () {return m03a9f9ca1afb8573f4cff1ee5d18c5f7;
}
			[SerializeField] float mbd66190e5c310923b46d098a01e5841a;
			public float GetDamage () {return mbd66190e5c310923b46d098a01e5841a;
}
			[SerializeField] int meb8a01200c04f94aecb4ae5f79217ef3;
			public int GetPriority () {return meb8a01200c04f94aecb4ae5f79217ef3;
}
			[SerializeField] float mce53f43ce8546c85efc4fd3cd3809f3a;
			public float GetChance () {return mce53f43ce8546c85efc4fd3cd3809f3a;
}
			[SerializeField] string m4434575066762fd52b96f7c0afd64c9c;
			public string GetIcon () {return m4434575066762fd52b96f7c0afd64c9c;
}
			[SerializeField] float m38c2d1c669a0fcef39a33e2b337005d4;
			public float GetAngle () {return m38c2d1c669a0fcef39a33e2b337005d4;
}
			[SerializeField] int m11d6136820aa4392fc91dcbff2badefd;
			public int GetQuality () {return m11d6136820aa4392fc91dcbff2badefd;
}
			[SerializeField] float maa8d58e9e2c57ebef6a0aaa164f7a0fa;
			public float GetMass () {return maa8d58e9e2c57ebef6a0aaa164f7a0fa;
}
			[SerializeField] string m6100cf6a60f77fa64108e303560f3c72;
			public string GetPrefab () {return m6100cf6a60f77fa64108e303560f3c72;
}
			[SerializeField] float mbbeb4481a208fd19a1def33e3f3ae965;
			public float GetHeight () {return mbbeb4481a208fd19a1def33e3f3ae965;
}
			[SerializeField] int m5e987c13e33f83b9976d17d3d4f78ba6;
			public int GetMaxCount () {return m5e987c13e33f83b9976d17d3d4f78ba6;
}
			[SerializeField] float mab8d292afeadb0350c463a4f6d432daa;
			public float GetWidth () {return mab8d292afeadb0350c463a4f6d432daa;
}
			[SerializeField] string m0a0cd68ff055e80e8c452c3d588193c4;
			public string GetHint () {return m0a0cd68ff055e80e8c452c3d588193c4;
}
			[SerializeField] float m2dff055b12ccdc56f4195d33bc993f2c;
			public float GetOffsetX () {return m2dff055b12ccdc56f4195d33bc993f2c;
}
			[SerializeField] float m49029cbb08949df8d47abb9f917dc7be;
			public float GetOffsetY () {return m49029cbb08949df8d47abb9f917dc7be;
}
			[SerializeField] float m27886d772b09353632fd1629c3d07ffb;
			public float GetOffsetZ () {return m27886d772b09353632fd1629c3d07ffb;
}
			[SerializeField] float m7acd67ea57cb5c7d34389a064f63befd;
			public float GetMultiplier () {return m7acd67ea57cb5c7d34389a064f63befd;
}
			[SerializeField] float mfb66f5ffffa9609267ea774f028f9787;
			public float GetBonus () {return mfb66f5ffffa9609267ea774f028f9787;
}
			[SerializeField] float mead3e7f5f98242a636bafcc941164abf;
			public float GetModifier () {return mead3e7f5f98242a636bafcc941164abf;
}
			[SerializeField] float mdab0891d86ef3c69f641cb710428a9e3;
			public float GetThreshold () {return mdab0891d86ef3c69f641cb710428a9e3;
}
			[SerializeField] float mae2c55d8acac355923870aca0605b484;
			public float GetLimit () {return mae2c55d8acac355923870aca0605b484;
}
		}



		/// <summary>
		/// Shared by every instance. The order in which sheets register decides which sheet Find
		/// checks first.
		/// </summary>
		private static List<RecordSheet12> s_SheetList = new List<RecordSheet12>();
		/// <summary>
		/// Returns null when the id is absent. A null id makes TryGetValue throw
		/// ArgumentNullException, so the static Find filters it out first.
		/// </summary>
		public SheetRecord FindRecord(string id)
		{
			SheetRecord d;
			_recordDic.TryGetValue(id, out d);
			return d;
		}
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public override void Register()
		{
			// Clearing first lets a repeated Register rebuild the index from the current dataLines
			// instead of throwing on ids that are already present.
			this._recordDic.Clear();
			for (int i = 0; i < dataLines.Length; i++)
			{
				dataLines[i].init();
				// Dictionary.Add throws when two records share an id or when an id is null, so ids
				// in dataLines must be unique and non-null.
				this._recordDic.Add(dataLines[i].GetId(), dataLines[i]);
			}

			// A repeated Register only raises the count: two calls leave the sheet listed once,
			// with _refCounter at 2.
			if (!s_SheetList.Contains(this)) {
				s_SheetList.Add(this);
				this._refCounter = 1;
			} else {
				this._refCounter +=1;
			}
		}
		public override void Unregister()
		{
			if (s_SheetList.Contains(this)) {
			// With _refCounter at 2, the first Unregister lowers it to 1 and keeps the sheet
			// listed, and the next one removes it. A sheet that is not listed is left unchanged.
			if (this._refCounter > 1) {
				this._refCounter -= 1;
				} else {
				s_SheetList.Remove(this);
				this._recordDic.Clear();
				this._refCounter = 0;
				}
			}
		}

		/// <summary>
		/// Sheets are searched in registration order and the first match wins, so an id held by two
		/// sheets resolves to the sheet registered earlier.
		/// </summary>
		public static SheetRecord Find(string id)
		{
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			for (int i = 0; i < s_SheetList.Count; i++) {
				SheetRecord d = s_SheetList[i].FindRecord(id);
				if (d != null) {
					return d;
				}
			}
			return null;
		}
		/// <summary>
		/// Adds up each sheet's dictionary size, counting an id twice if two sheets hold it. For
		/// example, sheets with 10 and 5 records give 15.
		/// </summary>
		public static int GetRecordNum()
		{
			int num = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				num += s_SheetList[i].getRecordNum();
			}
			return num;
		}
		/// <summary>
		/// Runs lazily, only as the caller enumerates. A Register or Unregister that clears a
		/// sheet's dictionary while that sheet is being enumerated makes the enumerator throw
		/// InvalidOperationException.
		/// </summary>
		public static IEnumerable<SheetRecord> GetRecords()
		{
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				foreach (var record in s_SheetList[i]._recordDic)
				{
					yield return record.Value;
				}
			}
		}
	}
}
