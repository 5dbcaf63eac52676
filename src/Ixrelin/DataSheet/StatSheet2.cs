/*
 * Keeps a serialized array of stat records and makes them searchable across every registered
 * instance. Each record is a flat row of byte, float and int values under a string id. Register
 * initialises each row, indexes it by id in a per-instance dictionary, then joins a shared static
 * list with a reference count. Unregister drops the instance only at its last reference, and the
 * static Find, GetRecordNum and GetRecords read through that list. StatRecordRef caches a single
 * Find result and redoes it when Api.GetDsPackIndex reports a different value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.DataSheet
{

[System.Serializable]
public class StatSheet2 : Ixrelin.DataSheet.DatasheetBase
{
  /// <summary>
  /// One serialized row. Only the id is private; the stats are public fields that callers can read
  /// or overwrite directly as well as through the getters.
  /// </summary>
  [System.Serializable]
  public class StatRecord
  {
    private  int _hashCode;
    [ UnityEngine.SerializeField]
    private string recordId;
    /// <summary>
    /// Unity serializes public fields of a serializable class without an attribute. The byte fields
    /// hold only 0 to 255.
    /// </summary>
    public byte rarity;
public float weight;
public byte tier;
public float power;
public float defense;
public float speed;
public byte element;
public byte category;
public byte grade;
public byte slot;
public byte stage;
public float duration;
public float cooldown;
public float range;
public byte priority;
public float accuracy;
public float evasion;
public float critRate;
public float critDamage;
public float mana;
public byte rank;
public byte level;
public byte group;
public byte order;
public byte flag;
public float height;
public float width;
public float length;
public byte shape;
public float inset;
public float offset;
public float scale;
public float angle;
public float pitch;
public byte mode;
public byte phase;
public byte layer;
public byte channel;
public byte bank;
public float volume;
public float pan;
public float tempo;
public byte loop;
public float attack;
public float decay;
public float sustain;
public float release;
public float gain;
public byte trigger;
public float minX;
public float minY;
public float maxX;
public byte visible;
public float maxY;
public float padding;
public float margin;
public byte icon;
public float opacity;
public float brightness;
public float contrast;
public byte locked;
public float cost;
public float reward;
public float bonus;
public byte unlocked;
public float delay;
public byte repeat;
public float timeout;
public float interval;
public float lifetime;
public byte enabled;
public float threshold;
/// <summary>
/// The only int stat; every other stat is a byte or a float.
/// </summary>
public int count;
public float factor;
public float multiplier;
public float modifier;
    private ushort getHash(int value)
    {
      return (ushort)((value & 0xFFFF) + (value >> 16 & 0xFFFF));
    }


    /// <summary>
    /// Stores the hash code only; the stat fields are used exactly as deserialized, with no
    /// conversion step.
    /// </summary>
    public void init()
    {
      _hashCode = GetHashCode();
    }

    
    public string GetRecordId()
    {
      return recordId;
    }


    public void SetRecordId(string id)
    {
      recordId = id;
    }

    /// <summary>
    /// Each getter returns its field unchanged, so a write to the public field is seen by the next
    /// getter call.
    /// </summary>
    public byte GetRarity()
{
return rarity;
}

public float GetWeight()
{
return weight;
}

public byte GetTier()
{
return tier;
}

public float GetPower()
{
return power;
}

public float GetDefense()
{
return defense;
}

public float GetSpeed()
{
return speed;
}

public byte GetElement()
{
return element;
}

public byte GetCategory()
{
return category;
}

public byte GetGrade()
{
return grade;
}

public byte GetSlot()
{
return slot;
}

public byte GetStage()
{
return stage;
}

public float GetDuration()
{
return duration;
}

public float GetCooldown()
{
return cooldown;
}

public float GetRange()
{
return range;
}

public byte GetPriority()
{
return priority;
}

public float GetAccuracy()
{
return accuracy;
}

public float GetEvasion()
{
return evasion;
}

public float GetCritRate()
{
return critRate;
}

public float GetCritDamage()
{
return critDamage;
}

public float GetMana()
{
return mana;
}

public byte GetRank()
{
return rank;
}

public byte GetLevel()
{
return level;
}

public byte GetGroup()
{
return group;
}

public byte GetOrder()
{
return order;
}

public byte GetFlag()
{
return flag;
}

public float GetHeight()
{
return height;
}

public float GetWidth()
{
return width;
}

public float GetLength()
{
return length;
}

public byte GetShape()
{
return shape;
}

public float GetInset()
{
return inset;
}

public float GetOffset()
{
return offset;
}

public float GetScale()
{
return scale;
}

public float GetAngle()
{
return angle;
}

public float GetPitch()
{
return pitch;
}

public byte GetMode()
{
return mode;
}

public byte GetPhase()
{
return phase;
}

public byte GetLayer()
{
return layer;
}

public byte GetChannel()
{
return channel;
}

public byte GetBank()
{
return bank;
}

public float GetVolume()
{
return volume;
}

public float GetPan()
{
return pan;
}

public float GetTempo()
{
return tempo;
}

public byte GetLoop()
{
return loop;
}

public float GetAttack()
{
return attack;
}

public float GetDecay()
{
return decay;
}

public float GetSustain()
{
return sustain;
}

public float GetRelease()
{
return release;
}

public float GetGain()
{
return gain;
}

public byte GetTrigger()
{
return trigger;
}

public float GetMinX()
{
return minX;
}

public float GetMinY()
{
return minY;
}

public float GetMaxX()
{
return maxX;
}

public byte GetVisible()
{
return visible;
}

public float GetMaxY()
{
return maxY;
}

public float GetPadding()
{
return padding;
}

public float GetMargin()
{
return margin;
}

public byte GetIcon()
{
return icon;
}

public float GetOpacity()
{
return opacity;
}

public float GetBrightness()
{
return brightness;
}

public float GetContrast()
{
return contrast;
}

public byte GetLocked()
{
return locked;
}

public float GetCost()
{
return cost;
}

public float GetReward()
{
return reward;
}

public float GetBonus()
{
return bonus;
}

public byte GetUnlocked()
{
return unlocked;
}

public float GetDelay()
{
return delay;
}

public byte GetRepeat()
{
return repeat;
}

public float GetTimeout()
{
return timeout;
}

public float GetInterval()
{
return interval;
}

public float GetLifetime()
{
return lifetime;
}

public byte GetEnabled()
{
return enabled;
}

public float GetThreshold()
{
return threshold;
}

public int GetCount()
{
return count;
}

public float GetFactor()
{
return factor;
}

public float GetMultiplier()
{
return multiplier;
}

public float GetModifier()
{
return modifier;
}

    
  }

  /// <summary>
  /// Rows as deserialized. Lookups go only through the dictionary built from them, so adding,
  /// removing or replacing elements after Register is not seen until Register runs again.
  /// </summary>
  public StatRecord[] dataLines;

  private Dictionary<string, StatRecord> _recordDic = new Dictionary<string, StatRecord>();

  /// <summary>
  /// Returns null when the id is absent. A null id makes TryGetValue throw, which the static Find
  /// avoids by rejecting null and empty ids first.
  /// </summary>
  public StatRecord find(string id)
  {
    StatRecord data;
    _recordDic.TryGetValue(id, out data);
    return data;
  }

  public int getRecordNum()
  {
    return _recordDic.Count;
  }


  private int _refCounter = 0;
  /// <summary>
  /// Calls init on each row before indexing it. A duplicate or null record id makes Dictionary.Add
  /// throw midway, leaving the dictionary partly filled and the count unchanged. A repeat call
  /// still rebuilds the dictionary before raising the count.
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
  /// Only the last matching Unregister removes the instance and clears its dictionary. Calls on an
  /// instance not in the list change nothing.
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

  private static List<StatSheet2> s_SheetList = new List<StatSheet2>();

  /// <summary>
  /// Sheets are searched in registration order and the first hit wins, so a shared id resolves to
  /// the earliest registered sheet.
  /// </summary>
  public static StatSheet2.StatRecord Find(string id)
  {
    if (string.IsNullOrEmpty(id))
    {
      return null;
    }
    for (int i = 0; i < s_SheetList.Count; i++)
    {
      StatSheet2.StatRecord ret = s_SheetList[i].find(id);
      if (ret != null) return ret;
    }
    return null;
  }
  /// <summary>
  /// Sums each sheet's dictionary size, so an id present in two sheets counts twice; GetRecords
  /// also yields it twice.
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

  /// <summary>
  /// Yields lazily per sheet, in dictionary order. A Register or Unregister that clears a sheet
  /// while its entries are being enumerated makes the enumerator throw.
  /// </summary>
  public static IEnumerable<StatSheet2.StatRecord> GetRecords()
  {
    for (int i = 0; i < s_SheetList.Count; i++)
    {
      foreach (var data in s_SheetList[i]._recordDic)
      {
        yield return data.Value;
      }
    }
  }

  public struct StatRecordRef
  {
    private string m_id;
    private int m_dsPackIndex;
    private StatRecord m_ds;

    public StatRecordRef(string id)
    {
      m_id = id;
      m_dsPackIndex = -1;
      m_ds = null;
    }

    /// <summary>
    /// Looks up again when nothing is cached or the pack index has changed, and a missing id is
    /// retried on each call. Because this is a struct, the refreshed cache stays in this copy only.
    /// </summary>
    public StatRecord GetData()
    {
      if (m_ds == null || m_dsPackIndex != Ixrelin.DataSheet.Api.GetDsPackIndex())
      {
        m_dsPackIndex = Ixrelin.DataSheet.Api.GetDsPackIndex();
        m_ds = Ixrelin.DataSheet.StatSheet2.Find(m_id);
      }
      return m_ds;
    }
  }


}
}
