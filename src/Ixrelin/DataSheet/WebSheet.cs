/*
 * Holds serialized web list rows and makes every registered sheet searchable by id through static
 * methods. Each row has an id, two integers and seven further strings. Register indexes dataLines
 * by id and adds the sheet to a shared static list under a reference count. Unregister drops one
 * count and removes and empties the sheet on the last. WebRecordRef caches one Find result per id
 * until Api.GetDsPackIndex returns a different value.
 */
namespace Ixrelin.DataSheet {
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WebSheet : DatasheetBase {
 /// <summary>
 /// The cache is per struct value, so a copy performs its own lookup. The -1 start and the null row
 /// force a lookup on the first GetData.
 /// </summary>
 public struct WebRecordRef
 {
  private string m_id;
  private int m_dsPackIndex;
  private WebRecord m_ds;

  public WebRecordRef(string id)
  {
   m_id = id;
   m_dsPackIndex = -1;
   m_ds = null;
  }

  /// <summary>
  /// Repeats the lookup when nothing is cached or the pack index has changed, so a null result is
  /// retried on every call.
  /// </summary>
  public WebRecord GetData()
  {
   if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
   {
    m_dsPackIndex = Api.GetDsPackIndex();
    m_ds = WebSheet.Find(m_id);
   }
   return m_ds;
  }
 } // struct WebRecordRef

 [System.Serializable]
 public class WebRecord
 {
  private int _hashCode;

  [SerializeField]
  private string m1ef35c833f0255c35216198802563c12;
  [SerializeField]
  private int m22e36dd360ab562ce51211046b2c4b1e;
  [SerializeField]
  private string mfd725112badd1dec6f54290de32836c8;
  [SerializeField]
  private int mf9465fa87e0eed8bebb789792010f1a9;
  [SerializeField]
  private string md290decf5f416b0a6cf5e910146f287c;
  [SerializeField]
  private string m6b27070bfcf05c2b4d595e9faf80a54b;
  [SerializeField]
  private string m38960db10a22df9fe0bac672798f16f5;
  [SerializeField]
  private string m1a477235393168b12027e76ae0c35c7c;
  [SerializeField]
  private string md3b4a7131b45609df5f05164ce1cd370;
  [SerializeField]
  private string m44135a1bcd16ee0b059c1b118281e8aa;

  /// <summary>
  /// Adds the upper 16 bits to the lower 16 and masks the sum. For example, 0x00020007 gives 9, and
  /// -1 gives 65534.
  /// </summary>
  private ushort getHash(int value) { return (ushort)((value & 0xffff) + (value >> 16) & 0xffff); }

  /// <summary>
  /// Register calls this on each row before adding it to the index.
  /// </summary>
  public void Initialize()
  {
   _hashCode = GetHashCode();
  }


  public string GetRecordId()

  {
   return m1ef35c833f0255c35216198802563c12;
  }

  public void SetRecordId(string id)
  {
   m1ef35c833f0255c35216198802563c12 = id;
  }


  public int GetNumberA()

  {
   return m22e36dd360ab562ce51211046b2c4b1e;
  }


  public string GetTextA()

  {
   return mfd725112badd1dec6f54290de32836c8;
  }


  public int GetNumberB()

  {
   return mf9465fa87e0eed8bebb789792010f1a9;
  }


  public string GetTextB()

  {
   return md290decf5f416b0a6cf5e910146f287c;
  }


  public string GetTextC()

  {
   return m6b27070bfcf05c2b4d595e9faf80a54b;
  }


  public string GetTextD()

  {
   return m38960db10a22df9fe0bac672798f16f5;
  }


  public string GetTextE()

  {
   return m1a477235393168b12027e76ae0c35c7c;
  }


  public string GetTextF()

  {
   return md3b4a7131b45609df5f05164ce1cd370;
  }


  public string GetTextG()

  {
   return m44135a1bcd16ee0b059c1b118281e8aa;
  }

 
  // A web list entry: its list type and the term that shows it, then its priority and texts.
  public string GetId() { return GetRecordId(); }
  public int GetListType() { return GetNumberA(); }
  public string GetTerm() { return GetTextA(); }
  public int GetPriority() { return GetNumberB(); }
  public string GetTitle() { return GetTextB(); }
  public string GetPictureName() { return GetTextC(); }
  public string GetUrl() { return GetTextD(); }
  public string GetDescriptionTitle() { return GetTextE(); }
  public string GetSubTitle() { return GetTextF(); }
  public string GetScheme() { return GetTextG(); }
 }

 public WebRecord[] dataLines;
 /// <summary>
 /// Reads only this instance's index, so it returns null before Register and after the final
 /// Unregister.
 /// </summary>
 public WebRecord FindRecord(string id)
 {
  WebRecord val;
  _recordDic.TryGetValue(id, out val);
  return val;
 }

 public int getRecordNum()
 {
  return _recordDic.Count;
 }

 /// <summary>
 /// Rebuilt from dataLines on every Register and emptied on the final Unregister.
 /// </summary>
 private Dictionary<string, WebRecord> _recordDic = new Dictionary<string, WebRecord>();
 private int _refCounter;

 public override void Register()
 {
  // Clearing first keeps a second Register from failing on keys added by the first pass.
  _recordDic.Clear();
  for (var i = 0; i < dataLines.Length; i++)
  {
   dataLines[i].Initialize();
   // Dictionary.Add throws on a null or repeated id, stopping the pass before the sheet joins
   // s_SheetList.
   _recordDic.Add(dataLines[i].GetRecordId(), dataLines[i]);
  }
  // The sheet enters the list once; repeated Register calls only raise _refCounter.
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
 /// Unregistered sheets are ignored; the sheet leaves the list and loses its index only when the
 /// count is at 1.
 /// </summary>
 public override void Unregister()
 {
  if (s_SheetList.Contains(this))
  {
   if (_refCounter > 1) _refCounter--;
   else
   {
    s_SheetList.Remove(this);
    _recordDic.Clear();
    _refCounter = 0;
   }
  }
 }
 private static List<WebSheet> s_SheetList = new List<WebSheet>();
 /// <summary>
 /// A null or empty id returns null. Otherwise the earliest registered sheet holding the id wins.
 /// </summary>
 public static WebRecord Find(string id)
 {
  if (String.IsNullOrEmpty(id)) return null;
  for (var i = 0; i < s_SheetList.Count; i++)
  {
   var element = s_SheetList[i].FindRecord(id);
   if (element != null) return element;
  }
  return null;
 }

 /// <summary>
 /// The per-sheet counts are summed, so an id held by two sheets counts twice.
 /// </summary>
 public static int GetRecordNum()
 {
  int count = 0;
  for (var i = 0; i < s_SheetList.Count; i++)
  {
   count += s_SheetList[i].getRecordNum();
  }
  return count;
 }

 /// <summary>
 /// Lazy; registering a sheet whose dictionary is being walked makes the enumeration throw. The
 /// order within a sheet follows the dictionary, not dataLines.
 /// </summary>
 public static IEnumerable<WebRecord> GetRecords()
 {
  for (var i = 0; i < s_SheetList.Count; i++)
  {
   foreach (KeyValuePair<string, WebRecord> recordDic in s_SheetList[i]._recordDic)
   {
    yield return recordDic.Value;
   }
  }
 }
 
 
} // class WebSheet

} // namespace Ixrelin.DataSheet
