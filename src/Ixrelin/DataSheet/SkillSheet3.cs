/*
 * Holds one table of skill records that Unity fills into dataLines and lets callers find them by
 * id. Register indexes dataLines into a per-sheet dictionary and adds the sheet to a static list
 * shared by all SkillSheet3 instances. A counter makes repeated Register calls need matching
 * Unregister calls. Static Find, GetRecordNum and GetRecords search or walk every listed sheet in
 * registration order, and SkillRecordRef keeps one Find result until Api.GetDsPackIndex() changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.DataSheet {

	[System.Serializable]
	public class SkillSheet3 : DatasheetBase {

		public SkillSheet3.SkillRecord[] dataLines;
		private Dictionary<string,SkillSheet3.SkillRecord> _recordDic = new Dictionary<string, SkillSheet3.SkillRecord>();

		private static List<SkillSheet3> s_SheetList = new List<SkillSheet3>();
		private int _refCounter = 0;

		public SkillRecord find(string id) {
			SkillSheet3.SkillRecord rec;
			// On a miss TryGetValue leaves rec null, which is returned; a null id throws here,
			// which static Find avoids by checking first.
			_recordDic.TryGetValue(id, out rec);
			return rec;
		}

		public int getRecordNum() {
			return _recordDic.Count;
		}

		public override void Register() {

			_recordDic.Clear();
			// Dictionary.Add throws on a duplicate or null id, leaving the sheet partly indexed
			// and not listed.
			for (int i=0; i< dataLines.Length; i++) {
				dataLines[i].init();
				_recordDic.Add(dataLines[i].GetId(), dataLines[i]);
			}

			// Registering an already listed sheet rebuilds its index and only raises the counter,
			// so two Register calls need two Unregister calls before removal.
			if (!s_SheetList.Contains(this)) {
				s_SheetList.Add(this);
				_refCounter = 1;

			} else {
				_refCounter++;
			}
		}

		public override void Unregister() {
			if (s_SheetList.Contains(this)) {
				if (_refCounter > 1) {
					_refCounter--;
				} else {
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		public static SkillRecord Find(string id) {
			if (string.IsNullOrEmpty(id)) {
				return null;
			}
			// With the same id in two sheets, the one registered earlier wins.
			for (int i=0; i< s_SheetList.Count; i++) {
				SkillRecord ret = s_SheetList[i].find(id);
				if (ret != null) {
					return ret;
				}
			}
			return null;
		}

		public static int GetRecordNum() {
			int ret = 0;
			for (int i=0; i < s_SheetList.Count; i++) {
				ret+= s_SheetList[i].getRecordNum();
			}
			return ret;
		}

		public static IEnumerable<SkillRecord> GetRecords() {
			for(int i=0; i < s_SheetList.Count; i++) {
				foreach (var rec in s_SheetList[i]._recordDic) {
					yield return rec.Value;
				}
			}
		}

	  public struct SkillRecordRef {
			private string m_id;
			private int m_dsPackIndex;
			private SkillRecord m_ds;

			public SkillRecordRef(string id) {
				m_id = id;
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public SkillRecord GetData() {
				// A null result is looked up again on every call; since this is a mutable struct,
				// calling this on a copy does not keep the cache.
				if ((m_ds == null) || (m_dsPackIndex != Api.GetDsPackIndex())) {
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = Find(m_id);
				}
				return m_ds;
			}
		}

		[System.Serializable]
		public class SkillRecord {
			private int _hashCode;
			[SerializeField] private string m5ac597afe3c302971d949cfcd9fad0f1;
			[SerializeField] private string mc503221d3784715caaf51e3ec3a8dfcb;
			[SerializeField] private sbyte mc1b028dc191027567349ca115c99fe55;
			[SerializeField] private string m36de56179cdee4240928e4fe25f1c80f;
			[SerializeField] private sbyte mf6d8f07aaf8045805ad29d7b29625420;
			[SerializeField] private sbyte mc497bb7e6ebcd01be89b95786eb1f96b;
			[SerializeField] private sbyte m7fc42cab4b5d756c86528b9a030fe6d1;
			[SerializeField] private sbyte mc3f2d34b2f93843db335cb2657797351;
			[SerializeField] private string m27c4c629cc2598e484164f2f261147bb;

			private ushort getHash(int value) {
				ushort hash;
				// Adds the low 16 bits to the next 16 bits and wraps, e.g. 0x00010002 gives 2+1 =
				// 3.
				hash = (ushort)(((ushort)((ulong)value)) + ((ushort)((ulong)((ulong)value>>16))));
				return hash;
			}

			public void init() {
    		_hashCode = GetHashCode();
			}

			public void SetId(string id) {
				m5ac597afe3c302971d949cfcd9fad0f1=id;
			}

			public string GetId() {
				return m5ac597afe3c302971d949cfcd9fad0f1;
			}
			public string GetText01() {
				return mc503221d3784715caaf51e3ec3a8dfcb;
			}
			public sbyte GetFlag01() {
				return mc1b028dc191027567349ca115c99fe55;
			}
			public string GetText02() {
				return m36de56179cdee4240928e4fe25f1c80f;
			}
			public sbyte GetFlag02() {
				return mf6d8f07aaf8045805ad29d7b29625420;
			}
			public sbyte GetFlag03() {
				return mc497bb7e6ebcd01be89b95786eb1f96b;
			}
			public sbyte GetFlag04() {
				return m7fc42cab4b5d756c86528b9a030fe6d1;
			}
			public sbyte GetFlag05() {
				return mc3f2d34b2f93843db335cb2657797351;
			}
			public string GetText03() {
				return m27c4c629cc2598e484164f2f261147bb;
			}
			/// <summary>
			/// Returns the same field as GetFlag05.
			/// </summary>
			public sbyte GetDevelopStory() { return GetFlag05(); }
		}
	}
}
