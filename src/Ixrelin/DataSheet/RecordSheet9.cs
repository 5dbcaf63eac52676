/*
 * Holds a table of serialized records, indexes them by id, and lets any code look a record up
 * across every registered sheet. Register initializes each record, fills the sheet's dictionary
 * and adds the sheet to a static list with a reference count. Unregister undoes one Register and
 * drops the sheet and its index only on the last one. The static Find, GetRecordNum and GetRecords
 * walk that list in registration order, and RecordRef caches one lookup until Api.GetDsPackIndex
 * reports a different index. Records keep a folded 16-bit checksum for eight short fields, set in
 * init, and the verified getters return 0 when it no longer matches.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.DataSheet {

	/// <summary>
	/// Records come from the serialized dataLines array, but nothing can be found until Register
	/// has run, because every lookup goes through the dictionary Register builds and never through
	/// the array.
	/// </summary>
	[System.Serializable]
	public class RecordSheet9 :DatasheetBase {
		/// <summary>
		/// Filled by Unity serialization; Register assumes the array is non-null and that it holds
		/// no null element.
		/// </summary>
		public Record[] dataLines;

		/// <summary>
		/// The key is the id at registration time, so calling SetId afterwards does not move a
		/// record to a new key.
		/// </summary>
		Dictionary<string, Record> _recordDic = new Dictionary<string, Record>();
		int _refCounter = 0;		// 参照カウンタ
		
		/// <summary>
		/// On a miss TryGetValue leaves result at null. A null id makes Dictionary throw
		/// ArgumentNullException, which the static Find avoids by rejecting null and empty ids
		/// first.
		/// </summary>
		public Record find(string id)
		{
			Record result;
			_recordDic.TryGetValue(id, out result);
			return result;
		}

		/// <summary>
		/// Counts indexed records, so it is 0 before Register and after the last Unregister even
		/// while dataLines still holds entries.
		/// </summary>
		public int getRecordNum()
		{
			return _recordDic.Count;
		}
		public override void Register()
		{
			// Clearing first lets a repeated Register rebuild the index from the current dataLines
			// instead of failing on keys already present.
			_recordDic.Clear();
			for ( int i = 0; i < dataLines.Length; i++ )
			{
				// init must run before the record is used so that its salt and checksums match its
				// current field values, which the verified getters compare against.
				dataLines[i].init();
				// Add throws ArgumentException on a duplicate id within this sheet; the loop then
				// stops with the index half filled, and the sheet is neither listed nor counted.
				_recordDic.Add( dataLines[i].GetId(), dataLines[i] );
			}

			// static変数
			if (!s_SheetList.Contains(this))
			{
				// The sheet joins the end of the list, so it is searched after every sheet
				// registered earlier.
				s_SheetList.Add(this);
				_refCounter = 1;
			}
			else
			{
				// Only the count rises, so each later Register needs its own Unregister. Example:
				// Register twice, Unregister once leaves the counter at 1 and the sheet still
				// findable.
				_refCounter++;
			}
		}

		/// <summary>
		/// On a sheet that is not listed this does nothing, so extra calls cannot drive the counter
		/// below 0.
		/// </summary>
		public override void Unregister()
		{
			if (s_SheetList.Contains(this))
			{
				if (_refCounter > 1)
				{
					_refCounter--;
				}
				else
				{
					// The sheet leaves the static search and its index is emptied, so its own find
					// also returns null until it is registered again.
					s_SheetList.Remove(this);
					_recordDic.Clear();
					_refCounter = 0;
				}
			}
		}

		//----------------------------------------------
		// static
		//----------------------------------------------
		static List<RecordSheet9> s_SheetList = new List<RecordSheet9>();

		/// <summary>
		/// Returns the first hit in registration order, so when two sheets share an id the
		/// earlier-registered one wins; returns null when no sheet has the id or none is
		/// registered.
		/// </summary>
		public static Record Find(string id)
		{
			// idがnullや""の場合にnullを返す
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			for (int i = 0; i < s_SheetList.Count; i++)
			{
				Record data = s_SheetList[i].find(id);
				if (data != null)
				{
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// An id present in two sheets counts twice here, although Find can only return one of
		/// those records.
		/// </summary>
		public static int GetRecordNum()
		{
			int sum = 0;
			for (int i = 0; i < s_SheetList.Count; i++)
			{
				sum += s_SheetList[i].getRecordNum();
			}

			return sum;
		}

		/// <summary>
		/// Lazy iterator: sheets are read in list order, and records within a sheet in dictionary
		/// enumeration order, which is not guaranteed to match dataLines. Re-registering the sheet
		/// being enumerated, or dropping its last reference, clears its dictionary, and the next
		/// step of the loop then throws InvalidOperationException.
		/// </summary>
		public static IEnumerable<Record> GetRecords()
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
		/// Being a struct, GetData updates only the copy it is called on, so a RecordRef held in a
		/// readonly field or read through a property keeps no cache. A default instance has a null
		/// id, and its GetData returns null.
		/// </summary>
		public struct RecordRef
		{
			string m_id;
			int m_dsPackIndex;
			Record m_ds;
			
			public RecordRef(string id)
			{
				m_id = id;
				// -1 marks that no lookup has run yet; the null m_ds already forces the first
				// lookup on its own.
				m_dsPackIndex = -1;
				m_ds = null;
			}

			public Record GetData()
			{
				// A missing id leaves m_ds null, so that id is searched again on every call.
				if (m_ds == null || m_dsPackIndex != Api.GetDsPackIndex())
				{
					m_dsPackIndex = Api.GetDsPackIndex();
					m_ds = RecordSheet9.Find(m_id);
				}
				return m_ds;
			}
		}

		/// <summary>
		/// Most fields have a plain getter; timestamp and the eight short fields with _rt_ partners
		/// need init to have run before their getters give meaningful results.
		/// </summary>
		[System.Serializable]
		public class Record {
			private int _hashSalt;		// ハッシュソルト値初期化時に設定される

			[UnityEngine.SerializeField]
			private string id;
			public string GetId() { return id; }
			public void SetId (string value) { id = value; }

			[UnityEngine.SerializeField]
			private int level;
			public int GetLevel(){return level; }

			[UnityEngine.SerializeField]
			private short rank;
			public short GetRank(){return rank; }

			[UnityEngine.SerializeField]
			private int cost;
			public int GetCost(){return cost; }

			[UnityEngine.SerializeField]
			private int range;
			public int GetRange(){return range; }

			[UnityEngine.SerializeField]
			private string name;
			public string GetName(){return name; }

			[UnityEngine.SerializeField]
			private int duration;
			public int GetDuration(){return duration; }

			[UnityEngine.SerializeField]
			private int damage;
			public int GetDamage(){return damage; }

			[UnityEngine.SerializeField]
			private string iconPath;
			public string GetIconPath(){return iconPath; }

			[UnityEngine.SerializeField]
			private string description;
			public string GetDescription(){return description; }

			[UnityEngine.SerializeField]
			private string tooltip;
			public string GetTooltip(){return tooltip; }

			[UnityEngine.SerializeField]
			private string soundName;
			public string GetSoundName(){return soundName; }

			[UnityEngine.SerializeField]
			private sbyte tier;
			public sbyte GetTier(){return tier; }

			[UnityEngine.SerializeField]
			private sbyte group;
			public sbyte GetGroup(){return group; }

			[UnityEngine.SerializeField]
			private sbyte classCode;
			public sbyte GetClassCode(){return classCode; }

			[UnityEngine.SerializeField]
			private string altName;
			public string GetAltName(){return altName; }

			[UnityEngine.SerializeField]
			private string title;
			public string GetTitle(){return title; }

			[UnityEngine.SerializeField]
			private string subtitle;
			public string GetSubtitle(){return subtitle; }

			[UnityEngine.SerializeField]
			private string note;
			public string GetNote(){return note; }

			[UnityEngine.SerializeField]
			private float weight;
			public float GetWeight(){return weight; }

			[UnityEngine.SerializeField]
			private float scale;
			public float GetScale(){return scale; }

			[UnityEngine.SerializeField]
			private float speed;
			public float GetSpeed(){return speed; }

			[UnityEngine.SerializeField]
			private float radius;
			public float GetRadius(){return radius; }

			[UnityEngine.SerializeField]
			private int maxHealth;
			public int GetMaxHealth(){return maxHealth; }

			[UnityEngine.SerializeField]
			private int minHealth;
			public int GetMinHealth(){return minHealth; }

			[UnityEngine.SerializeField]
			private int armor;
			public int GetArmor(){return armor; }

			[UnityEngine.SerializeField]
			private int shield;
			public int GetShield(){return shield; }

			[UnityEngine.SerializeField]
			private int cooldown;
			public int GetCooldown(){return cooldown; }

			[UnityEngine.SerializeField]
			private int mana;
			public int GetMana(){return mana; }

			[UnityEngine.SerializeField]
			private int stamina;
			public int GetStamina(){return stamina; }

			[UnityEngine.SerializeField]
			private string flavorText;
			public string GetFlavorText(){return flavorText; }

			[UnityEngine.SerializeField]
			private string skillName;
			public string GetSkillName(){return skillName; }

			[UnityEngine.SerializeField]
			private string skillIcon;
			public string GetSkillIcon(){return skillIcon; }

			[UnityEngine.SerializeField]
			private int slot;
			public int GetSlot(){return slot; }

			[UnityEngine.SerializeField]
			private sbyte skillTier;
			public sbyte GetSkillTier(){return skillTier; }

			[UnityEngine.SerializeField]
			private sbyte priority;
			public sbyte GetPriority(){return priority; }

			[UnityEngine.SerializeField]
			private sbyte flags;
			public sbyte GetFlags(){return flags; }

			[UnityEngine.SerializeField]
			private sbyte sortIndex;
			public sbyte GetSortIndex(){return sortIndex; }

			[UnityEngine.SerializeField]
			private sbyte ageLimit;
			public sbyte GetAgeLimit(){return ageLimit; }

			[UnityEngine.SerializeField]
			private sbyte rarity;
			public sbyte GetRarity(){return rarity; }

			[UnityEngine.SerializeField]
			private sbyte lootWeight;
			public sbyte GetLootWeight(){return lootWeight; }

			[UnityEngine.SerializeField]
			private float baseValue;
			public float GetBaseValue(){return baseValue; }

			[UnityEngine.SerializeField]
			private string timestamp;
			/// <summary>
			/// Set by init; 0 when the string is null or not a valid long, and 0 before init.
			/// </summary>
			private long _timestamp_rt;
			public long GetTimestamp(){return _timestamp_rt; }

			[UnityEngine.SerializeField]
			private int expReward;
			public int GetExpReward(){return expReward; }

			[UnityEngine.SerializeField]
			private int goldReward;
			public int GetGoldReward(){return goldReward; }

			[UnityEngine.SerializeField]
			private int sellPrice;
			public int GetSellPrice(){return sellPrice; }

			[UnityEngine.SerializeField]
			private int buyPrice;
			public int GetBuyPrice(){return buyPrice; }

			[UnityEngine.SerializeField]
			private int unlockLevel;
			public int GetUnlockLevel(){return unlockLevel; }

			[UnityEngine.SerializeField]
			private int maxStack;
			public int GetMaxStack(){return maxStack; }

			[UnityEngine.SerializeField]
			private int spawnWeight;
			public int GetSpawnWeight(){return spawnWeight; }

			[UnityEngine.SerializeField]
			private int spawnCount;
			public int GetSpawnCount(){return spawnCount; }

			[UnityEngine.SerializeField]
			private int spawnDelay;
			public int GetSpawnDelay(){return spawnDelay; }

			[UnityEngine.SerializeField]
			private short version;
			/// <summary>
			/// Checksum of version stored by init; the same pattern repeats for each short field
			/// below that has an _rt_ partner.
			/// </summary>
			ushort _rt_version;
			public short GetVerifiedVersion(){
				// Recomputes the checksum from the current field and salt, and a mismatch returns
				// 0, so a real 0 and a mismatch look the same to callers. Before init, salt and
				// checksum are both 0, getHash(0) is 0, and the raw value is returned.
				if (getHash(version.GetHashCode() * _hashSalt) != _rt_version) { return 0; }
				return version; }

			[UnityEngine.SerializeField]
			private short power;
			ushort _rt_power;
			public short GetVerifiedPower(){
				if (getHash(power.GetHashCode() * _hashSalt) != _rt_power) { return 0; }
				return power; }

			[UnityEngine.SerializeField]
			private short vitality;
			ushort _rt_vitality;
			public short GetVerifiedVitality(){
				if (getHash(vitality.GetHashCode() * _hashSalt) != _rt_vitality) { return 0; }
				return vitality; }

			[UnityEngine.SerializeField]
			private short wisdom;
			ushort _rt_wisdom;
			public short GetVerifiedWisdom(){
				if (getHash(wisdom.GetHashCode() * _hashSalt) != _rt_wisdom) { return 0; }
				return wisdom; }

			[UnityEngine.SerializeField]
			private short luck;
			ushort _rt_luck;
			public short GetVerifiedLuck(){
				if (getHash(luck.GetHashCode() * _hashSalt) != _rt_luck) { return 0; }
				return luck; }

			[UnityEngine.SerializeField]
			private short charm;
			ushort _rt_charm;
			public short GetVerifiedCharm(){
				if (getHash(charm.GetHashCode() * _hashSalt) != _rt_charm) { return 0; }
				return charm; }

			[UnityEngine.SerializeField]
			private short mastery;
			ushort _rt_mastery;
			public short GetVerifiedMastery(){
				if (getHash(mastery.GetHashCode() * _hashSalt) != _rt_mastery) { return 0; }
				return mastery; }

			[UnityEngine.SerializeField]
			private short grace;
			ushort _rt_grace;
			public short GetVerifiedGrace(){
				if (getHash(grace.GetHashCode() * _hashSalt) != _rt_grace) { return 0; }
				return grace; }

			[UnityEngine.SerializeField]
			private sbyte threatLevel;
			public sbyte GetThreatLevel(){return threatLevel; }

			[UnityEngine.SerializeField]
			private sbyte alignment;
			public sbyte GetAlignment(){return alignment; }

			[UnityEngine.SerializeField]
			private sbyte visibility;
			public sbyte GetVisibility(){return visibility; }

			[UnityEngine.SerializeField]
			private string caption;
			public string GetCaption(){return caption; }

			[UnityEngine.SerializeField]
			private string hint;
			public string GetHint(){return hint; }

			[UnityEngine.SerializeField]
			private string category;
			public string GetCategory(){return category; }

			[UnityEngine.SerializeField]
			private string source;
			public string GetSource(){return source; }

			[UnityEngine.SerializeField]
			private string author;
			public string GetAuthor(){return author; }

			[UnityEngine.SerializeField]
			private string comment;
			public string GetComment(){return comment; }

			[UnityEngine.SerializeField]
			private string locale;
			public string GetLocale(){return locale; }

			[UnityEngine.SerializeField]
			private string credits;
			public string GetCredits(){return credits; }

			[UnityEngine.SerializeField]
			private string prefab;
			public string GetPrefab(){return prefab; }

			[UnityEngine.SerializeField]
			private string audioKey;
			public string GetAudioKey(){return audioKey; }

			[UnityEngine.SerializeField]
			private string animationKey;
			public string GetAnimationKey(){return animationKey; }

			[UnityEngine.SerializeField]
			private string effectKey;
			public string GetEffectKey(){return effectKey; }

			/// <summary>
			/// Folds an int into 16 bits by adding its low and high halves; the sum can pass
			/// 0xFFFF, and the cast keeps only the low 16 bits. Example: 0x00030002 gives 2 + 3 =
			/// 5; -1 gives 0xFFFF + 0xFFFF = 0x1FFFE, cast to 0xFFFE.
			/// </summary>
			private ushort getHash(int value) {
				return (ushort)(( value & 0xFFFF ) + ( ( value >> 16 ) & 0xFFFF ) );
			}
			public void init() {
				// Record does not override GetHashCode, so the salt is the default per-instance
				// value. The int products below wrap in the default unchecked context rather than
				// throwing.
				_hashSalt = GetHashCode();
				// The bool result is ignored; a failed parse leaves _timestamp_rt at 0.
				long.TryParse(timestamp,out _timestamp_rt);
				// These must follow the salt assignment: on the first init the salt is still 0
				// before it, and checksums built with 0 would not match what the verified getters
				// compute later.
				_rt_version = getHash( version.GetHashCode() * _hashSalt );
				_rt_power = getHash( power.GetHashCode() * _hashSalt );
				_rt_vitality = getHash( vitality.GetHashCode() * _hashSalt );
				_rt_wisdom = getHash( wisdom.GetHashCode() * _hashSalt );
				_rt_luck = getHash( luck.GetHashCode() * _hashSalt );
				_rt_charm = getHash( charm.GetHashCode() * _hashSalt );
				_rt_mastery = getHash( mastery.GetHashCode() * _hashSalt );
				_rt_grace = getHash( grace.GetHashCode() * _hashSalt );
			}
			// The job's role is its class code (DbManager.JobCardInfo.getJobSlotType). Its name text id, its
			// display name (the image id after three letters), and its chara and weapon (as DbPartyManager
			// reads them) stand under these names too.
			public int GetRoleType() { return GetClassCode(); }
			public string GetJobName() { return GetSoundName(); }
			public string getJobNameTextId() { return GetSoundName(); }
			public string GetParentDispName() { return GetName(); }
			/// <summary>
			/// getCharaId returns iconPath and getPurpose returns tooltip, so editing either
			/// serialized field changes what these aliases report.
			/// </summary>
			public string getCharaId() { return GetIconPath(); }
			public string getPurpose() { return GetTooltip(); }
		}
	}
} //namespace Ixrelin.DataSheet
