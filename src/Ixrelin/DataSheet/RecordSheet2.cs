/*
 * Holds tables of records loaded from serialized data and lets callers look up a record by its
 * string id across every sheet that is currently registered. Register fills each sheet's
 * id-to-record dictionary from its dataLines array and adds the sheet to a shared static list with
 * a reference count. Unregister undoes that when the count reaches its last reference. The static
 * Find, GetRecordNum and GetRecords walk that shared list, so they only see sheets between
 * Register and the matching final Unregister. RecordRef caches one lookup and repeats it when the
 * value from Api.GetDsPackIndex changes, while each Record exposes its arrays through
 * bounds-checked getters and numbered shortcuts.
 */
#region Namespace
using System.Collections.Generic;
using Ixrelin.DataSheet;
#endregion // Namespace
namespace Ixrelin.DataSheet {
  #region Classes // データテーブル定義注釈
  /// <summary>
  /// Serializable sheet whose rows arrive in dataLines. Register reads dataLines.Length without a
  /// null check, so the array must be set before Register runs.
  /// </summary>
  [System.Serializable]
  public class RecordSheet2 : DatasheetBase {
    /// <summary>
    /// Source rows for the index. Only rows present when Register runs reach the dictionary, so
    /// find does not see later changes to this array until Register is called again.
    /// </summary>
    public Record[] dataLines;
    /// <summary>
    /// Number of Register calls not yet matched by Unregister while this sheet is in s_SheetList.
    /// It is 0 when the sheet is not listed.
    /// </summary>
    private int _refCounter = 0;
    /// <summary>
    /// Per-sheet index from record id to record, built by Register and emptied by the final
    /// Unregister. The static GetRecords reads it directly, not through find.
    /// </summary>
    private Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();
    public RecordSheet2() : base() {}
    #region Public Members  // データテーブル公開メンバ
    /// <summary>
    /// Value type that remembers one id and the record last found for it. GetData writes the
    /// struct's own fields, so calling it on a copy, such as one returned from a property, caches
    /// into the copy and the stored value repeats the lookup next time.
    /// </summary>
    public struct RecordRef {
      private string m_id;
      private int m_dsPackIndex;
      private Record m_ds;
      /// <summary>
      /// Starts with no cached record and pack index -1, so the first GetData always performs a
      /// lookup.
      /// </summary>
      public RecordRef(string id) {
        m_id = id;
        m_dsPackIndex = -1;
        m_ds = null;
      }
      public Record GetData() {
        // Looks up again when nothing is cached or the pack index has moved. A null result is
        // stored too, so an id that matches nothing repeats the search over all sheets on every
        // call. Example: with a record cached under index 2, once the index becomes 3 the next
        // call reruns Find and stores 3 with the new result.
        if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex()) {
          m_dsPackIndex = Api.GetDsPackIndex();
          m_ds = Find(m_id);
        }
        return m_ds;
      }
    }

    /// <summary>
    /// Looks only in this sheet and returns null when the id is absent. A null id makes TryGetValue
    /// throw ArgumentNullException, whereas the static Find returns null for it.
    /// </summary>
    public Record find(string id) {
      Record record;
      _recordDic.TryGetValue(id, out record);
      return record;
    }
    /// <summary>
    /// Counts dictionary entries, not dataLines, so it is 0 before Register and after the final
    /// Unregister.
    /// </summary>
    public int getRecordNum() {
      return _recordDic.Count;
    }
    #endregion // Public Members
    #region Protected Members   // データテーブル保護メンバ
    /// <summary>
    /// Rebuilds the whole index on every call, then either lists the sheet or raises its count.
    /// Records are added in array order. A second row with the same id, or a null id, makes Add
    /// throw, which leaves the dictionary partly filled and skips the list update below.
    /// </summary>
    public override void Register() {
      _recordDic.Clear();
      for (var i = 0; i < dataLines.Length; i++) {
        // Each record's init runs here once per Register call, before the record is indexed.
        dataLines[i].init();
        _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
      }
      
      // Membership decides the count. The first registration sets it to 1 and each repeat adds
      // one, so two Register calls need two Unregister calls before the sheet leaves the list.
      if (!s_SheetList.Contains(this)) {
        s_SheetList.Add(this);
        _refCounter = 1;
      }
      else {
        ++_refCounter;
      }
    }

    /// <summary>
    /// Does nothing for a sheet that is not listed. With a count of 3, two calls only lower it to
    /// 1, and the third removes the sheet, empties its dictionary and resets the count to 0.
    /// </summary>
    public override void Unregister() {
      if (s_SheetList.Contains(this)) {
        if (_refCounter > 1) {
          --_refCounter;
        }
        else {
          s_SheetList.Remove(this);
          _recordDic.Clear();
          _refCounter = 0;
        }
      }
    }
    #endregion // Protected Members
    #region Static Prop Function
    /// <summary>
    /// Shared by every RecordSheet2 instance. Its order is registration order, and that order
    /// decides which sheet wins in Find.
    /// </summary>
    private static List<RecordSheet2>  s_SheetList = new List<RecordSheet2>();
    #endregion // Static Prop Function

    #region Static Function
    /// <summary>
    /// Scans registered sheets in list order and returns the first hit. When two sheets both hold
    /// id "a", the sheet registered first supplies it. Null or empty ids return null without
    /// consulting any sheet.
    /// </summary>
    public static Record Find(string id) {
       if (string.IsNullOrEmpty(id)) {
         return null;
       }
       for (var i = 0; i < s_SheetList.Count; ++i) {
          var recordData = s_SheetList[i].find(id);
          if (recordData != null) {
            return recordData;
          }
       }
       return null;
    }

    /// <summary>
    /// Sums each sheet's dictionary count. An id held by two sheets is counted twice, so the total
    /// can exceed the number of distinct records Find can reach.
    /// </summary>
    public static int GetRecordNum() {
      int recordNum = 0;
      for (var i = 0; i < s_SheetList.Count; ++i) {
         recordNum += s_SheetList[i].getRecordNum();
      }
      return recordNum;
    }

    /// <summary>
    /// Runs lazily, reading the live list and dictionaries as the caller advances. Records come
    /// sheet by sheet in list order, then in each dictionary's enumeration order, which is not tied
    /// to dataLines order. Duplicate ids from later sheets are yielded even though Find never
    /// returns them.
    /// </summary>
    public static IEnumerable<Record> GetRecords() {
      for (var i = 0; i < s_SheetList.Count; ++i) {
        foreach (var ds in s_SheetList[i]._recordDic) {
          yield return ds.Value;
        }
      }
    }
    #endregion //Static Function


    #region DataLine Definition
    /// <summary>
    /// One serialized row: an id, a kind, a label and thirteen parallel arrays that each start with
    /// sixteen entries.
    /// </summary>
    [System.Serializable]
    public class Record {
      /// <summary>
      /// Set by init from GetHashCode and left at 0 until init runs.
      /// </summary>
      int _hashCode;
      [UnityEngine.SerializeField]
      private string m_id;
      [UnityEngine.SerializeField]
      private sbyte m_kind;
      [UnityEngine.SerializeField]
      private string m_label;
      [UnityEngine.SerializeField]
      private sbyte[] m_flags = new sbyte[16];
      [UnityEngine.SerializeField]
      private string[] m_names = new string[16];
      [UnityEngine.SerializeField]
      private string[] m_titles = new string[16];
      [UnityEngine.SerializeField]
      private string[] m_descriptions = new string[16];
      [UnityEngine.SerializeField]
      private string[] m_categories = new string[16];
      [UnityEngine.SerializeField]
      private int[] m_levels = new int[16];
      [UnityEngine.SerializeField]
      private int[] m_costs = new int[16];
      [UnityEngine.SerializeField]
      private int[] m_ranks = new int[16];
      [UnityEngine.SerializeField]
      private int[] m_scores = new int[16];
      [UnityEngine.SerializeField]
      private float[] m_weights = new float[16];
      [UnityEngine.SerializeField]
      private float[] m_speeds = new float[16];
      [UnityEngine.SerializeField]
      private float[] m_powers = new float[16];
      [UnityEngine.SerializeField]
      private float[] m_rates = new float[16];
      #region Operation Functions
      /// <summary>
      /// Folds a 32-bit value into 16 bits by adding the low half to the arithmetically shifted
      /// high half. Example: 0x00030005 gives 5 + 3 = 8. For -1, 65535 + (-1) = 65534, which fits
      /// the ushort cast unchanged.
      /// </summary>
      private ushort getHash(int value) { return (ushort)(((value) & 0xFFFF) + ((value) >> 16)); }
      /// <summary>
      /// Stores GetHashCode once. Register calls it each time it indexes the record.
      /// </summary>
      public void init() {
       _hashCode = GetHashCode();
      }
      public string GetRecordId() {
        return m_id;
      }
      /// <summary>
      /// Changes only the field. A sheet that already indexed this record keeps it under the old
      /// key, so find and Find answer to the old id until Register runs again.
      /// </summary>
      public void SetRecordId(string id) {
        m_id = id;
      }
      public sbyte GetKind() {
        return m_kind;
      }
      public string GetLabel() {
        return m_label;
      }
      /// <summary>
      /// The numbered getters fix the slot. GetFlag0 through GetRate0 read index 0 through the
      /// bounds-checked methods, so an empty array gives the fallback value instead of throwing.
      /// </summary>
      public sbyte GetFlag0() {
        return GetFlag(0);
      }
      public string GetName0() {
        return GetName(0);
      }
      public string GetTitle0() {
        return GetTitle(0);
      }
      public string GetDescription0() {
        return GetDescription(0);
      }
      public string GetCategory0() {
        return GetCategory(0);
      }
      public int GetLevel0() {
        return GetLevel(0);
      }
      public int GetCost0() {
        return GetCost(0);
      }
      public int GetRank0() {
        return GetRank(0);
      }
      public int GetScore0() {
        return GetScore(0);
      }
      public float GetWeight0() {
        return GetWeight(0);
      }
      public float GetSpeed0() {
        return GetSpeed(0);
      }
      public float GetPower0() {
        return GetPower(0);
      }
      public float GetRate0() {
        return GetRate(0);
      }
      /// <summary>
      /// Slot 1 of each array, with the same fallback rules as the indexed getters.
      /// </summary>
      public sbyte GetFlag1() {
        return GetFlag(1);
      }
      public string GetName1() {
        return GetName(1);
      }
      public string GetTitle1() {
        return GetTitle(1);
      }
      public string GetDescription1() {
        return GetDescription(1);
      }
      public string GetCategory1() {
        return GetCategory(1);
      }
      public int GetLevel1() {
        return GetLevel(1);
      }
      public int GetCost1() {
        return GetCost(1);
      }
      public int GetRank1() {
        return GetRank(1);
      }
      public int GetScore1() {
        return GetScore(1);
      }
      public float GetWeight1() {
        return GetWeight(1);
      }
      public float GetSpeed1() {
        return GetSpeed(1);
      }
      public float GetPower1() {
        return GetPower(1);
      }
      public float GetRate1() {
        return GetRate(1);
      }
      public sbyte GetFlag2() {
        return GetFlag(2);
      }
      public string GetName2() {
        return GetName(2);
      }
      public string GetTitle2() {
        return GetTitle(2);
      }
      public string GetDescription2() {
        return GetDescription(2);
      }
      public string GetCategory2() {
        return GetCategory(2);
      }
      public int GetLevel2() {
        return GetLevel(2);
      }
      public int GetCost2() {
        return GetCost(2);
      }
      public int GetRank2() {
        return GetRank(2);
      }
      public int GetScore2() {
        return GetScore(2);
      }
      public float GetWeight2() {
        return GetWeight(2);
      }
      public float GetSpeed2() {
        return GetSpeed(2);
      }
      public float GetPower2() {
        return GetPower(2);
      }
      public float GetRate2() {
        return GetRate(2);
      }
      /// <summary>
      /// Returns the sbyte from GetFlag(3) widened to int, so the value matches GetFlag(3) even
      /// though the return type differs from the other flag shortcuts.
      /// </summary>
      public int GetFlag3() {
        return GetFlag(3);
      }
      public string GetName3() {
        return GetName(3);
      }
      public string GetTitle3() {
        return GetTitle(3);
      }
      public string GetDescription3() {
        return GetDescription(3);
      }
      public string GetCategory3() {
        return GetCategory(3);
      }
      public int GetLevel3() {
        return GetLevel(3);
      }
      public int GetCost3() {
        return GetCost(3);
      }
      public int GetRank3() {
        return GetRank(3);
      }
      public int GetScore3() {
        return GetScore(3);
      }
      public float GetWeight3() {
        return GetWeight(3);
      }
      public float GetSpeed3() {
        return GetSpeed(3);
      }
      public float GetPower3() {
        return GetPower(3);
      }
      public float GetRate3() {
        return GetRate(3);
      }
      /// <summary>
      /// Slot 4 of each array. An array stored with four or fewer entries gives 0 or string.Empty
      /// here.
      /// </summary>
      public sbyte GetFlag4() {
        return GetFlag(4);
      }
      public string GetName4() {
        return GetName(4);
      }
      public string GetTitle4() {
        return GetTitle(4);
      }
      public string GetDescription4() {
        return GetDescription(4);
      }
      public string GetCategory4() {
        return GetCategory(4);
      }
      public int GetLevel4() {
        return GetLevel(4);
      }
      public int GetCost4() {
        return GetCost(4);
      }
      public int GetRank4() {
        return GetRank(4);
      }
      public int GetScore4() {
        return GetScore(4);
      }
      public float GetWeight4() {
        return GetWeight(4);
      }
      public float GetSpeed4() {
        return GetSpeed(4);
      }
      public float GetPower4() {
        return GetPower(4);
      }
      public float GetRate4() {
        return GetRate(4);
      }
      public sbyte GetFlag5() {
        return GetFlag(5);
      }
      public string GetName5() {
        return GetName(5);
      }
      public string GetTitle5() {
        return GetTitle(5);
      }
      public string GetDescription5() {
        return GetDescription(5);
      }
      public string GetCategory5() {
        return GetCategory(5);
      }
      public int GetLevel5() {
        return GetLevel(5);
      }
      public int GetCost5() {
        return GetCost(5);
      }
      public int GetRank5() {
        return GetRank(5);
      }
      public int GetScore5() {
        return GetScore(5);
      }
      public float GetWeight5() {
        return GetWeight(5);
      }
      public float GetSpeed5() {
        return GetSpeed(5);
      }
      public float GetPower5() {
        return GetPower(5);
      }
      public float GetRate5() {
        return GetRate(5);
      }
      public sbyte GetFlag6() {
        return GetFlag(6);
      }
      public string GetName6() {
        return GetName(6);
      }
      public string GetTitle6() {
        return GetTitle(6);
      }
      public string GetDescription6() {
        return GetDescription(6);
      }
      public string GetCategory6() {
        return GetCategory(6);
      }
      public int GetLevel6() {
        return GetLevel(6);
      }
      public int GetCost6() {
        return GetCost(6);
      }
      public int GetRank6() {
        return GetRank(6);
      }
      public int GetScore6() {
        return GetScore(6);
      }
      public float GetWeight6() {
        return GetWeight(6);
      }
      public float GetSpeed6() {
        return GetSpeed(6);
      }
      public float GetPower6() {
        return GetPower(6);
      }
      public float GetRate6() {
        return GetRate(6);
      }
      public sbyte GetFlag7() {
        return GetFlag(7);
      }
      public string GetName7() {
        return GetName(7);
      }
      public string GetTitle7() {
        return GetTitle(7);
      }
      public string GetDescription7() {
        return GetDescription(7);
      }
      public string GetCategory7() {
        return GetCategory(7);
      }
      public int GetLevel7() {
        return GetLevel(7);
      }
      public int GetCost7() {
        return GetCost(7);
      }
      public int GetRank7() {
        return GetRank(7);
      }
      public int GetScore7() {
        return GetScore(7);
      }
      public float GetWeight7() {
        return GetWeight(7);
      }
      public float GetSpeed7() {
        return GetSpeed(7);
      }
      public float GetPower7() {
        return GetPower(7);
      }
      public float GetRate7() {
        return GetRate(7);
      }
      public sbyte GetFlag8() {
        return GetFlag(8);
      }
      public string GetName8() {
        return GetName(8);
      }
      public string GetTitle8() {
        return GetTitle(8);
      }
      public string GetDescription8() {
        return GetDescription(8);
      }
      public string GetCategory8() {
        return GetCategory(8);
      }
      public int GetLevel8() {
        return GetLevel(8);
      }
      public int GetCost8() {
        return GetCost(8);
      }
      public int GetRank8() {
        return GetRank(8);
      }
      public int GetScore8() {
        return GetScore(8);
      }
      public float GetWeight8() {
        return GetWeight(8);
      }
      public float GetSpeed8() {
        return GetSpeed(8);
      }
      public float GetPower8() {
        return GetPower(8);
      }
      public float GetRate8() {
        return GetRate(8);
      }
      /// <summary>
      /// Slot 9 of each array. It reads the same values as GetFlag(9) through GetRate(9).
      /// </summary>
      public sbyte GetFlag9() {
        return GetFlag(9);
      }
      public string GetName9() {
        return GetName(9);
      }
      public string GetTitle9() {
        return GetTitle(9);
      }
      public string GetDescription9() {
        return GetDescription(9);
      }
      public string GetCategory9() {
        return GetCategory(9);
      }
      public int GetLevel9() {
        return GetLevel(9);
      }
      public int GetCost9() {
        return GetCost(9);
      }
      public int GetRank9() {
        return GetRank(9);
      }
      public int GetScore9() {
        return GetScore(9);
      }
      public float GetWeight9() {
        return GetWeight(9);
      }
      public float GetSpeed9() {
        return GetSpeed(9);
      }
      public float GetPower9() {
        return GetPower(9);
      }
      public float GetRate9() {
        return GetRate(9);
      }
      public sbyte GetFlag10() {
        return GetFlag(10);
      }
      public string GetName10() {
        return GetName(10);
      }
      public string GetTitle10() {
        return GetTitle(10);
      }
      public string GetDescription10() {
        return GetDescription(10);
      }
      public string GetCategory10() {
        return GetCategory(10);
      }
      public int GetLevel10() {
        return GetLevel(10);
      }
      public int GetCost10() {
        return GetCost(10);
      }
      public int GetRank10() {
        return GetRank(10);
      }
      public int GetScore10() {
        return GetScore(10);
      }
      public float GetWeight10() {
        return GetWeight(10);
      }
      public float GetSpeed10() {
        return GetSpeed(10);
      }
      public float GetPower10() {
        return GetPower(10);
      }
      public float GetRate10() {
        return GetRate(10);
      }
      public sbyte GetFlag11() {
        return GetFlag(11);
      }
      public string GetName11() {
        return GetName(11);
      }
      public string GetTitle11() {
        return GetTitle(11);
      }
      public string GetDescription11() {
        return GetDescription(11);
      }
      public string GetCategory11() {
        return GetCategory(11);
      }
      public int GetLevel11() {
        return GetLevel(11);
      }
      public int GetCost11() {
        return GetCost(11);
      }
      public int GetRank11() {
        return GetRank(11);
      }
      public int GetScore11() {
        return GetScore(11);
      }
      public float GetWeight11() {
        return GetWeight(11);
      }
      public float GetSpeed11() {
        return GetSpeed(11);
      }
      public float GetPower11() {
        return GetPower(11);
      }
      public float GetRate11() {
        return GetRate(11);
      }
      public sbyte GetFlag12() {
        return GetFlag(12);
      }
      public string GetName12() {
        return GetName(12);
      }
      public string GetTitle12() {
        return GetTitle(12);
      }
      public string GetDescription12() {
        return GetDescription(12);
      }
      public string GetCategory12() {
        return GetCategory(12);
      }
      public int GetLevel12() {
        return GetLevel(12);
      }
      public int GetCost12() {
        return GetCost(12);
      }
      public int GetRank12() {
        return GetRank(12);
      }
      public int GetScore12() {
        return GetScore(12);
      }
      public float GetWeight12() {
        return GetWeight(12);
      }
      public float GetSpeed12() {
        return GetSpeed(12);
      }
      public float GetPower12() {
        return GetPower(12);
      }
      public float GetRate12() {
        return GetRate(12);
      }
      /// <summary>
      /// Slot 13 of each array, reached only when the stored array has at least 14 entries.
      /// </summary>
      public sbyte GetFlag13() {
        return GetFlag(13);
      }
      public string GetName13() {
        return GetName(13);
      }
      public string GetTitle13() {
        return GetTitle(13);
      }
      public string GetDescription13() {
        return GetDescription(13);
      }
      public string GetCategory13() {
        return GetCategory(13);
      }
      public int GetLevel13() {
        return GetLevel(13);
      }
      public int GetCost13() {
        return GetCost(13);
      }
      public int GetRank13() {
        return GetRank(13);
      }
      public int GetScore13() {
        return GetScore(13);
      }
      public float GetWeight13() {
        return GetWeight(13);
      }
      public float GetSpeed13() {
        return GetSpeed(13);
      }
      public float GetPower13() {
        return GetPower(13);
      }
      public float GetRate13() {
        return GetRate(13);
      }
      public sbyte GetFlag14() {
        return GetFlag(14);
      }
      public string GetName14() {
        return GetName(14);
      }
      public string GetTitle14() {
        return GetTitle(14);
      }
      public string GetDescription14() {
        return GetDescription(14);
      }
      public string GetCategory14() {
        return GetCategory(14);
      }
      public int GetLevel14() {
        return GetLevel(14);
      }
      public int GetCost14() {
        return GetCost(14);
      }
      public int GetRank14() {
        return GetRank(14);
      }
      public int GetScore14() {
        return GetScore(14);
      }
      public float GetWeight14() {
        return GetWeight(14);
      }
      public float GetSpeed14() {
        return GetSpeed(14);
      }
      public float GetPower14() {
        return GetPower(14);
      }
      public float GetRate14() {
        return GetRate(14);
      }
      /// <summary>
      /// Highest numbered slot. With 16-entry arrays, index 15 is the last valid one. The indexed
      /// getters reach higher slots only when the stored arrays are longer.
      /// </summary>
      public sbyte GetFlag15() {
        return GetFlag(15);
      }
      public string GetName15() {
        return GetName(15);
      }
      public string GetTitle15() {
        return GetTitle(15);
      }
      public string GetDescription15() {
        return GetDescription(15);
      }
      public string GetCategory15() {
        return GetCategory(15);
      }
      public int GetLevel15() {
        return GetLevel(15);
      }
      public int GetCost15() {
        return GetCost(15);
      }
      public int GetRank15() {
        return GetRank(15);
      }
      public int GetScore15() {
        return GetScore(15);
      }
      public float GetWeight15() {
        return GetWeight(15);
      }
      public float GetSpeed15() {
        return GetSpeed(15);
      }
      public float GetPower15() {
        return GetPower(15);
      }
      public float GetRate15() {
        return GetRate(15);
      }
      /// <summary>
      /// A negative index, or one at or past Length, returns 0 instead of throwing. For example,
      /// GetFlag(16) on a 16-entry array gives 0, the same as a stored 0, so callers cannot tell
      /// the two apart.
      /// </summary>
      public sbyte GetFlag(int index) {
        if (index < 0 || index >= m_flags.Length) {
          return 0;
        }
        return m_flags[index];
      }
      /// <summary>
      /// Reports the current length, so looping from 0 to CountFlags() - 1 reaches every stored
      /// flag without hitting the fallback.
      /// </summary>
      public int CountFlags() {
        return m_flags.Length;
      }
      /// <summary>
      /// Out of range returns string.Empty, but an in-range slot that holds null returns null.
      /// Callers needing a non-null string must handle both.
      /// </summary>
      public string GetName(int index) {
        if (index < 0 || index >= m_names.Length) {
          return string.Empty;
        }
        return m_names[index];
      }
      public int CountNames() {
        return m_names.Length;
      }
      /// <summary>
      /// Same string rule as GetName: empty only for a bad index, and whatever is stored otherwise.
      /// </summary>
      public string GetTitle(int index) {
        if (index < 0 || index >= m_titles.Length) {
          return string.Empty;
        }
        return m_titles[index];
      }
      public int CountTitles() {
        return m_titles.Length;
      }
      public string GetDescription(int index) {
        if (index < 0 || index >= m_descriptions.Length) {
          return string.Empty;
        }
        return m_descriptions[index];
      }
      public int CountDescriptions() {
        return m_descriptions.Length;
      }
      /// <summary>
      /// Category lookups follow the string rule, so an index such as 20 on a 16-entry array yields
      /// string.Empty.
      /// </summary>
      public string GetCategory(int index) {
        if (index < 0 || index >= m_categories.Length) {
          return string.Empty;
        }
        return m_categories[index];
      }
      public int CountCategories() {
        return m_categories.Length;
      }
      /// <summary>
      /// The integer getters share one rule: an out-of-range index gives 0, and a valid one gives
      /// the stored value.
      /// </summary>
      public int GetLevel(int index) {
        if (index < 0 || index >= m_levels.Length) {
          return 0;
        }
        return m_levels[index];
      }
      public int CountLevels() {
        return m_levels.Length;
      }
      public int GetCost(int index) {
        if (index < 0 || index >= m_costs.Length) {
          return 0;
        }
        return m_costs[index];
      }
      public int CountCosts() {
        return m_costs.Length;
      }
      public int GetRank(int index) {
        if (index < 0 || index >= m_ranks.Length) {
          return 0;
        }
        return m_ranks[index];
      }
      public int CountRanks() {
        return m_ranks.Length;
      }
      /// <summary>
      /// GetScore(-1) returns 0 through the index &lt; 0 test, before the array is touched.
      /// </summary>
      public int GetScore(int index) {
        if (index < 0 || index >= m_scores.Length) {
          return 0;
        }
        return m_scores[index];
      }
      public int CountScores() {
        return m_scores.Length;
      }
      /// <summary>
      /// The float fallback is the int literal 0, converted to 0f by the return type.
      /// </summary>
      public float GetWeight(int index) {
        if (index < 0 || index >= m_weights.Length) {
          return 0;
        }
        return m_weights[index];
      }
      public int CountWeights() {
        return m_weights.Length;
      }
      public float GetSpeed(int index) {
        if (index < 0 || index >= m_speeds.Length) {
          return 0;
        }
        return m_speeds[index];
      }
      public int CountSpeeds() {
        return m_speeds.Length;
      }
      /// <summary>
      /// The same range test as the other float getters, so GetPower(16) on a 16-entry array gives
      /// 0f.
      /// </summary>
      public float GetPower(int index) {
        if (index < 0 || index >= m_powers.Length) {
          return 0;
        }
        return m_powers[index];
      }
      public int CountPowers() {
        return m_powers.Length;
      }
      /// <summary>
      /// Last of the bounds-checked getters. Its fallback of 0f matches the default value of an
      /// unset float slot.
      /// </summary>
      public float GetRate(int index) {
        if (index < 0 || index >= m_rates.Length) {
          return 0;
        }
        return m_rates[index];
      }
      /// <summary>
      /// Like every Count method, it reports the rates array's own length, which may differ from
      /// the other arrays if the stored data sized them differently.
      /// </summary>
      public int CountRates() {
        return m_rates.Length;
      }
      #endregion
    }
    #endregion // DataLine Definition
  }
  #endregion  // Classes
}
