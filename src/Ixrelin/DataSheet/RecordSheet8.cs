/*
 * Keeps a serialized array of id-keyed records and makes them searchable across every registered
 * instance. Register fills a per-instance dictionary from dataLines and joins a shared static list
 * under a reference count. Unregister leaves that list when the last reference goes. The static
 * Find, GetRecordNum and GetRecords walk the list, and SheetRecordRef caches one Find result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{

[System.Serializable]
public class RecordSheet8 : Ixrelin.DataSheet.DatasheetBase
{
  [System.Serializable]
  public class SheetRecord
  {
    private  int _hashCode;
    [ UnityEngine.SerializeField]
    private string recordId;
    [ UnityEngine.SerializeField]
    private int index;
    [ UnityEngine.SerializeField]
    private string startTime;
    [ UnityEngine.SerializeField]
    private string endTime;
    [ UnityEngine.SerializeField]
    private string title;
    [ UnityEngine.SerializeField]
    private string description;
    [ UnityEngine.SerializeField]
    private string iconPath;
    [ UnityEngine.SerializeField]
    private int sequence;
    [ UnityEngine.SerializeField]
    private string tag;

    private ushort getHash(int value)
    {
      return (ushort)((value & 0xFFFF) + (value >> 16 & 0xFFFF));
    }

    private long startTime_rt;
    private long endTime_rt;

    /// <summary>
    /// Parses the time strings into the cached longs. A null, empty or non-numeric string gives 0,
    /// so the tick getters read 0 for that string, and also before init runs.
    /// </summary>
    public void init()
    {
      _hashCode = GetHashCode();
      long.TryParse(startTime, out startTime_rt);
      long.TryParse(endTime, out endTime_rt);
    }

    
    public string GetRecordId()
    {
      return recordId;
    }


    public void SetRecordId(string id)
    {
      recordId = id;
    }

    public int GetIndex()
    {
      return index;
    }

    
    public long GetStartTicks()
    {
      return startTime_rt;
    }

    
    public long GetEndTicks()
    {
      return endTime_rt;
    }

    
    public string GetTitle()
    {
      return title;
    }

    
    public string GetDescription()
    {
      return description;
    }

    
    public string GetIconPath()
    {
      return iconPath;
    }

    public int GetSequence()
    {
      return sequence;
    }

    
    public string GetTag()
    {
      return tag;
    }

    
  }

  public SheetRecord[] dataLines;

  private Dictionary<string, SheetRecord> _recordDic = new Dictionary<string, SheetRecord>();

  public SheetRecord find(string id)
  {
    SheetRecord data;
    _recordDic.TryGetValue(id, out data);
    return data;
  }

  public int getRecordNum()
  {
    return _recordDic.Count;
  }


  private int _refCounter = 0;
  /// <summary>
  /// Rebuilds the dictionary on every call, so a repeat call both refreshes entries and raises the
  /// count. A duplicate or null record id makes Dictionary.Add throw, which leaves the rebuild
  /// partial and the count unchanged.
  /// </summary>
  public override void Register()
  {
    _recordDic.Clear();
    for (int i = 0; i < dataLines.Length; i++)
    {
      dataLines[i].init();
      _recordDic.Add(dataLines[i].GetRecordId(),dataLines[i]);
    }
    if(!s_SheetList.Contains(this))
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
  /// Does nothing on an unregistered instance. Two Register calls need two Unregister calls before
  /// the entries are cleared.
  /// </summary>
  public override void Unregister()
  {
    if(s_SheetList.Contains(this))
    {
      if(_refCounter > 1)
      {
        _refCounter--;
      }
      else
      {
        s_SheetList.Remove(this);
        _recordDic.Clear();
        _refCounter = 0;
      }
    }
  }

  private static List<RecordSheet8> s_SheetList = new List<RecordSheet8>();

  /// <summary>
  /// Returns the first hit in registration order, so an id present in two sheets resolves to the
  /// one registered earlier.
  /// </summary>
  public static RecordSheet8.SheetRecord Find(string id)
  {
    if (string.IsNullOrEmpty(id))
    {
      return null;
    }
    for (int i = 0; i < s_SheetList.Count; i++)
    {
      RecordSheet8.SheetRecord ret = s_SheetList[i].find(id);
      if (ret != null) return ret;
    }
    return null;
  }
  /// <summary>
  /// An id present in two sheets is counted once per sheet.
  /// </summary>
  public static int GetRecordNum()
  {
    int ret = 0;
    for (int i = 0; i < s_SheetList.Count; i++)
    {
      ret += s_SheetList[i].getRecordNum();
    }
    return ret;
  }

  public static IEnumerable<RecordSheet8.SheetRecord> GetRecords()
  {
    for (int i = 0; i < s_SheetList.Count; i++)
    {
      foreach (var data in s_SheetList[i]._recordDic)
      {
        yield return data.Value;
      }
    }
  }

  /// <summary>
  /// The cache lives in the struct value, so each copy refreshes on its own. A null result always
  /// retries Find on the next call.
  /// </summary>
  public struct SheetRecordRef
  {
    private string m_id;
    private int m_dsPackIndex;
    private SheetRecord m_ds;

    public SheetRecordRef(string id)
    {
      m_id = id;
      m_dsPackIndex = -1;
      m_ds = null;
    }

    public SheetRecord GetData()
    {
      if (m_ds == null || m_dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex())
      {
        m_dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex();
        m_ds = Ixrelin.DataSheet.RecordSheet8.Find(m_id);
      }
      return m_ds;
    }
  }


}
}
