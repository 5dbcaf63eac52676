/*
 * Holds serialized rows and makes every registered sheet searchable by row id through static
 * methods. Each row has an id, three integers and five parallel 16-slot arrays: one string column
 * and four integer columns. Register rebuilds an instance's id-to-row dictionary from dataLines
 * and adds the instance to a shared static list under a reference count. Unregister undoes one
 * Register and, on the last one, removes the sheet and empties its dictionary. The static Find,
 * GetRecordNum and GetRecords read only that list, in registration order. SheetRecordRef keeps an
 * id and caches the row Find returns for it.
 */
namespace Ixrelin.DataSheet {
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RecordSheet17 : DatasheetBase {
 /// <summary>
 /// Lightweight handle that defers the lookup until GetData is first called. The cache lives in
 /// each struct value, so a copy of the struct keeps its own cache and repeats the lookup.
 /// </summary>
 public struct SheetRecordRef
 {
  private string m_id;
  /// <summary>
  /// Starts at -1 so that, together with the null row, the first GetData always performs a lookup.
  /// </summary>
  private int m_dsPackIndex;
  private SheetRecord m_ds;

  public SheetRecordRef(string id)
  {
   m_id = id;
   m_dsPackIndex = -1;
   m_ds = null;
  }

  /// <summary>
  /// Looks the row up again when nothing is cached or when Api.GetDsPackIndex no longer returns the
  /// value stored at the last lookup. Otherwise it returns the cached row. If Find returns null,
  /// m_ds stays null and the next call searches again.
  /// </summary>
  public SheetRecord GetData()
  {
   if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
   {
    m_dsPackIndex = Api.GetDsPackIndex();
    m_ds = RecordSheet17.Find(m_id);
   }
   return m_ds;
  }
 } // struct SheetRecordRef

 /// <summary>
 /// One serialized row. Index i across the string array and the four integer arrays forms one
 /// entry, so GetStringItem(3) and GetIntItemA(3) through GetIntItemD(3) describe the same slot.
 /// </summary>
 [System.Serializable]
 public class SheetRecord
 {
  private int _hashCode;

  [SerializeField]
  private string mb79cab559a59227de2beb016c94ba9b4;
  [SerializeField]
  private int mb12f55dc8f83b8517ff43e7189b17133;
  [SerializeField]
  private int m43ac4ffd5474acddc07534bfebf68bbe;
  [SerializeField]
  private int m1ef50042357c263db2eac8170598411c;
  [SerializeField]
  private string[] mc4e821f4646dcf4ada2b16235efb08da = new string[16];
  [SerializeField]
  private int[] mab701c709ac096bdd9bfaa6617c86a47 = new int[16];
  [SerializeField]
  private int[] m40f7357cada65a1f6c4a37a92bfc931d = new int[16];
  [SerializeField]
  private int[] mf7f8c97902e6d482da02ffaf65f4d718 = new int[16];
  [SerializeField]
  private int[] m5e2373c09aae9c7d5e989304685b930d = new int[16];

  /// <summary>
  /// Folds the high 16 bits into the low 16: + binds tighter than &amp;, so the sum is masked. For
  /// example, 0x00030005 gives 5 + 3 = 8, and 0x0001FFFF gives 0xFFFF + 1 = 0x10000, which masks to
  /// 0. For -1, the arithmetic shift yields -1, so 0xFFFF - 1 = 65534.
  /// </summary>
  private ushort getHash(int value) { return (ushort)((value & 0xffff) + (value >> 16) & 0xffff); }

  /// <summary>
  /// Register calls this on each row before indexing it.
  /// </summary>
  public void Initialize()
  {
   _hashCode = GetHashCode();
  }


  public string GetRecordId()

  {
   return mb79cab559a59227de2beb016c94ba9b4;
  }

  public void SetRecordId(string id)
  {
   mb79cab559a59227de2beb016c94ba9b4 = id;
  }


  public int GetNumberA()

  {
   return mb12f55dc8f83b8517ff43e7189b17133;
  }


  public int GetNumberB()

  {
   return m43ac4ffd5474acddc07534bfebf68bbe;
  }


  public int GetNumberC()

  {
   return m1ef50042357c263db2eac8170598411c;
  }


  /// <summary>
  /// Fixed-index shortcuts, five per slot from 0 to 15. Each forwards to the bounds-checked indexed
  /// getter, so on a shorter array the high-numbered ones return an empty string or 0 instead of
  /// throwing.
  /// </summary>
  public string GetStringItem0()
  {
   return GetStringItem(0);
  }
  public int GetIntItemA0()
  {
   return GetIntItemA(0);
  }
  public int GetIntItemB0()
  {
   return GetIntItemB(0);
  }
  public int GetIntItemC0()
  {
   return GetIntItemC(0);
  }
  public int GetIntItemD0()
  {
   return GetIntItemD(0);
  }

  public string GetStringItem1()
  {
   return GetStringItem(1);
  }
  public int GetIntItemA1()
  {
   return GetIntItemA(1);
  }
  public int GetIntItemB1()
  {
   return GetIntItemB(1);
  }
  public int GetIntItemC1()
  {
   return GetIntItemC(1);
  }
  public int GetIntItemD1()
  {
   return GetIntItemD(1);
  }

  public string GetStringItem2()
  {
   return GetStringItem(2);
  }
  public int GetIntItemA2()
  {
   return GetIntItemA(2);
  }
  public int GetIntItemB2()
  {
   return GetIntItemB(2);
  }
  public int GetIntItemC2()
  {
   return GetIntItemC(2);
  }
  public int GetIntItemD2()
  {
   return GetIntItemD(2);
  }

  public string GetStringItem3()
  {
   return GetStringItem(3);
  }
  public int GetIntItemA3()
  {
   return GetIntItemA(3);
  }
  public int GetIntItemB3()
  {
   return GetIntItemB(3);
  }
  public int GetIntItemC3()
  {
   return GetIntItemC(3);
  }
  public int GetIntItemD3()
  {
   return GetIntItemD(3);
  }

  public string GetStringItem4()
  {
   return GetStringItem(4);
  }
  public int GetIntItemA4()
  {
   return GetIntItemA(4);
  }
  public int GetIntItemB4()
  {
   return GetIntItemB(4);
  }
  public int GetIntItemC4()
  {
   return GetIntItemC(4);
  }
  public int GetIntItemD4()
  {
   return GetIntItemD(4);
  }

  public string GetStringItem5()
  {
   return GetStringItem(5);
  }
  public int GetIntItemA5()
  {
   return GetIntItemA(5);
  }
  public int GetIntItemB5()
  {
   return GetIntItemB(5);
  }
  public int GetIntItemC5()
  {
   return GetIntItemC(5);
  }
  public int GetIntItemD5()
  {
   return GetIntItemD(5);
  }

  public string GetStringItem6()
  {
   return GetStringItem(6);
  }
  public int GetIntItemA6()
  {
   return GetIntItemA(6);
  }
  public int GetIntItemB6()
  {
   return GetIntItemB(6);
  }
  public int GetIntItemC6()
  {
   return GetIntItemC(6);
  }
  public int GetIntItemD6()
  {
   return GetIntItemD(6);
  }

  public string GetStringItem7()
  {
   return GetStringItem(7);
  }
  public int GetIntItemA7()
  {
   return GetIntItemA(7);
  }
  public int GetIntItemB7()
  {
   return GetIntItemB(7);
  }
  public int GetIntItemC7()
  {
   return GetIntItemC(7);
  }
  public int GetIntItemD7()
  {
   return GetIntItemD(7);
  }

  public string GetStringItem8()
  {
   return GetStringItem(8);
  }
  public int GetIntItemA8()
  {
   return GetIntItemA(8);
  }
  public int GetIntItemB8()
  {
   return GetIntItemB(8);
  }
  public int GetIntItemC8()
  {
   return GetIntItemC(8);
  }
  public int GetIntItemD8()
  {
   return GetIntItemD(8);
  }

  public string GetStringItem9()
  {
   return GetStringItem(9);
  }
  public int GetIntItemA9()
  {
   return GetIntItemA(9);
  }
  public int GetIntItemB9()
  {
   return GetIntItemB(9);
  }
  public int GetIntItemC9()
  {
   return GetIntItemC(9);
  }
  public int GetIntItemD9()
  {
   return GetIntItemD(9);
  }

  public string GetStringItem10()
  {
   return GetStringItem(10);
  }
  public int GetIntItemA10()
  {
   return GetIntItemA(10);
  }
  public int GetIntItemB10()
  {
   return GetIntItemB(10);
  }
  public int GetIntItemC10()
  {
   return GetIntItemC(10);
  }
  public int GetIntItemD10()
  {
   return GetIntItemD(10);
  }

  public string GetStringItem11()
  {
   return GetStringItem(11);
  }
  public int GetIntItemA11()
  {
   return GetIntItemA(11);
  }
  public int GetIntItemB11()
  {
   return GetIntItemB(11);
  }
  public int GetIntItemC11()
  {
   return GetIntItemC(11);
  }
  public int GetIntItemD11()
  {
   return GetIntItemD(11);
  }

  public string GetStringItem12()
  {
   return GetStringItem(12);
  }
  public int GetIntItemA12()
  {
   return GetIntItemA(12);
  }
  public int GetIntItemB12()
  {
   return GetIntItemB(12);
  }
  public int GetIntItemC12()
  {
   return GetIntItemC(12);
  }
  public int GetIntItemD12()
  {
   return GetIntItemD(12);
  }

  public string GetStringItem13()
  {
   return GetStringItem(13);
  }
  public int GetIntItemA13()
  {
   return GetIntItemA(13);
  }
  public int GetIntItemB13()
  {
   return GetIntItemB(13);
  }
  public int GetIntItemC13()
  {
   return GetIntItemC(13);
  }
  public int GetIntItemD13()
  {
   return GetIntItemD(13);
  }

  public string GetStringItem14()
  {
   return GetStringItem(14);
  }
  public int GetIntItemA14()
  {
   return GetIntItemA(14);
  }
  public int GetIntItemB14()
  {
   return GetIntItemB(14);
  }
  public int GetIntItemC14()
  {
   return GetIntItemC(14);
  }
  public int GetIntItemD14()
  {
   return GetIntItemD(14);
  }

  public string GetStringItem15()
  {
   return GetStringItem(15);
  }
  public int GetIntItemA15()
  {
   return GetIntItemA(15);
  }
  public int GetIntItemB15()
  {
   return GetIntItemB(15);
  }
  public int GetIntItemC15()
  {
   return GetIntItemC(15);
  }
  public int GetIntItemD15()
  {
   return GetIntItemD(15);
  }


  public string GetStringItem(int index)
  {
   // An out-of-range index returns string.Empty. An in-range slot that was never filled can still
   // return null.
   if (index < 0 || index >= mc4e821f4646dcf4ada2b16235efb08da.Length) return string.Empty;
   return mc4e821f4646dcf4ada2b16235efb08da[index];
  }

  public int CountStringItems()
  {
   return mc4e821f4646dcf4ada2b16235efb08da.Length;
  }

  public int GetIntItemA(int index)
  {
   // An out-of-range index returns 0, which cannot be told apart from a stored 0. The B, C and D
   // getters below follow the same rule on their own arrays.
   if (index < 0 || index >= mab701c709ac096bdd9bfaa6617c86a47.Length) return 0;
   return mab701c709ac096bdd9bfaa6617c86a47[index];
  }

  public int CountIntItemsA()
  {
   return mab701c709ac096bdd9bfaa6617c86a47.Length;
  }

  public int GetIntItemB(int index)
  {
   if (index < 0 || index >= m40f7357cada65a1f6c4a37a92bfc931d.Length) return 0;
   return m40f7357cada65a1f6c4a37a92bfc931d[index];
  }

  public int CountIntItemsB()
  {
   return m40f7357cada65a1f6c4a37a92bfc931d.Length;
  }

  public int GetIntItemC(int index)
  {
   if (index < 0 || index >= mf7f8c97902e6d482da02ffaf65f4d718.Length) return 0;
   return mf7f8c97902e6d482da02ffaf65f4d718[index];
  }

  public int CountIntItemsC()
  {
   return mf7f8c97902e6d482da02ffaf65f4d718.Length;
  }

  public int GetIntItemD(int index)
  {
   if (index < 0 || index >= m5e2373c09aae9c7d5e989304685b930d.Length) return 0;
   return m5e2373c09aae9c7d5e989304685b930d[index];
  }

  public int CountIntItemsD()
  {
   return m5e2373c09aae9c7d5e989304685b930d.Length;
  }
 
  // One motion sequence step per index: the motion, whether the player plays it too, the facial
  // expression, the camera and the look-at type.
  public string GetMotion(int index) { return GetStringItem(index); }
  public string motionName(int index) { return GetStringItem(index); }
  public int GetPlayerAction(int index) { return GetIntItemA(index); }
  public int GetFacialType(int index) { return GetIntItemB(index); }
  public int GetCameraType(int index) { return GetIntItemC(index); }
  public int GetLookAtType(int index) { return GetIntItemD(index); }
 }

 /// <summary>
 /// Serialized rows; Register reads them, while lookups use only the dictionary built from them.
 /// </summary>
 public SheetRecord[] dataLines;
 /// <summary>
 /// Searches only this instance's dictionary, which is empty until Register runs and after the
 /// final Unregister. A missing id gives null, and a null id makes TryGetValue throw
 /// ArgumentNullException.
 /// </summary>
 public SheetRecord FindRecord(string id)
 {
  SheetRecord val;
  _recordDic.TryGetValue(id, out val);
  return val;
 }

 public int getRecordNum()
 {
  return _recordDic.Count;
 }

 /// <summary>
 /// Id-to-row index owned by this instance and rebuilt from scratch on every Register.
 /// </summary>
 private Dictionary<string, SheetRecord> _recordDic = new Dictionary<string, SheetRecord>();
 /// <summary>
 /// Number of Register calls not yet matched by Unregister; it is meaningful only while the
 /// instance is in s_SheetList.
 /// </summary>
 private int _refCounter;

 public override void Register()
 {
  // Clearing first lets a repeated Register rebuild the index from dataLines without duplicate-key
  // failures from the earlier pass.
  _recordDic.Clear();
  for (var i = 0; i < dataLines.Length; i++)
  {
   dataLines[i].Initialize();
   // Dictionary.Add throws on a null id or an id repeated within dataLines, which leaves the sheet
   // partly indexed and not added to s_SheetList.
   _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
  }
  // The first Register adds the sheet and sets the count to 1. Each later one only raises the
  // count, so the sheet appears in the list once.
  if (!s_SheetList.Contains(this))
  {
   s_SheetList.Add(this);
   _refCounter = 1;
  }
  else
  { 
   _refCounter++;
  }
 }

 /// <summary>
 /// Calling this on a sheet that is not registered does nothing. Two Register calls need two
 /// Unregister calls before the sheet leaves the list.
 /// </summary>
 public override void Unregister()
 {
  if (s_SheetList.Contains(this))
  {
   if (_refCounter > 1) _refCounter--;
   else
   {
    s_SheetList.Remove(this);
    // The index is emptied as well, so FindRecord on this instance returns null until it is
    // registered again.
    _recordDic.Clear();
    _refCounter = 0;
   }
  }
 }
 /// <summary>
 /// Static list shared by all instances; it sets the search order used by Find and GetRecords.
 /// </summary>
 private static List<RecordSheet17> s_SheetList = new List<RecordSheet17>();
 /// <summary>
 /// Returns the first match in registration order, so an id present in two registered sheets
 /// resolves to the earlier one. A null or empty id returns null without searching.
 /// </summary>
 public static SheetRecord Find(string id)
 {
  if (String.IsNullOrEmpty(id)) return null;
  for (var i = 0; i < s_SheetList.Count; i++)
  {
   var element = s_SheetList[i].FindRecord(id);
   if (element != null) return element;
  }
  return null;
 }

 public static int GetRecordNum()
 {
  int count = 0;
  // Adds each sheet's dictionary size, so an id present in two sheets is counted twice even though
  // Find returns only one of them.
  for (var i = 0; i < s_SheetList.Count; i++)
  {
   count += s_SheetList[i].getRecordNum();
  }
  return count;
 }

 /// <summary>
 /// Lazy iterator that runs only while the result is enumerated. Calling Register on a sheet whose
 /// dictionary is being walked changes that dictionary, and the enumeration then throws. The order
 /// within one sheet follows the dictionary, not dataLines.
 /// </summary>
 public static IEnumerable<SheetRecord> GetRecords()
 {
  for (var i = 0; i < s_SheetList.Count; i++)
  {
   foreach (KeyValuePair<string, SheetRecord> recordDic in s_SheetList[i]._recordDic)
   {
    yield return recordDic.Value;
   }
  }
 }
 
 
} // class RecordSheet17

} // namespace Ixrelin.DataSheet
