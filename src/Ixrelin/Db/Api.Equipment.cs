/*
 * Static accessors over fields of the DbManager.Instance singleton: connect-prefixed values,
 * player and account data, equipment names, and bitsets of "new" flags for jobs, weapons and
 * fairies. Most members read or write one field directly, so all callers share the same state and
 * a value stays until it is overwritten. Each flag bitset turns a data-sheet record's tier into a
 * bit: subtract a per-category base, then split the result into a 32-bit word index and a bit
 * offset. Is* methods test that bit and Clear* methods reset it. Equipment lookups turn a slot or
 * deck number into a name, then the name into a HashedSheet record.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Db
{
    public partial class Api
    {
        // 接続デバイス
        public static uint GetConnectRentalCard() {
            return DbManager.Instance._connectRentalCard;
        }
        public static uint GetFairyToRevival() {
            return DbManager.Instance._connectFairyToRevival;
		}
        public static void SetFairyToRevival( uint count ) {
            DbManager.Instance._connectFairyToRevival = count;
        }
        public static uint GetConnectAwakeSlot() {
            return DbManager.Instance._connectAwakeSlot;
        }
        public static void SetConnectAwakeSlot( uint slot ) {
            DbManager.Instance._connectAwakeSlot = slot;
        }
        /// <summary>
        /// Packs year into the upper 16 bits and month into the lower 16, so month must stay below
        /// 65536 or it spills into the year. For example, year 2000 and month 5 give 2000 &lt;&lt;
        /// 16 = 131072000, plus 5 = 131072005.
        /// </summary>
        public static void SetConnectBityhDay( uint year, uint month ) {
            DbManager.Instance._connectBirthDay = year << 16 | month;
        }
        public static uint GetConnectBityhDay() {
            return DbManager.Instance._connectBirthDay;
        }
        public static string GetConnectPurchaseData() {
            return DbManager.Instance._connectPurchaseData;
        }
        public static string GetConnectPurchaseSignature() {
            return DbManager.Instance._connectPurchaseSignature;
        }
        public static void SetConnectPurchaseData( string connectPurchaseData, string connectPurchaseSignature ) {
            DbManager.Instance._connectPurchaseData = connectPurchaseData;
            DbManager.Instance._connectPurchaseSignature = connectPurchaseSignature;
        }
		/// <summary>
		/// uint.MaxValue is the value used for deleting every mailbox message.
		/// </summary>
		public static void ConnectAllDeleteMailBoxMessage() {
			DbManager.Instance._connectMailBoxMessage = uint.MaxValue;
		}
		/// <summary>
		/// 0xFFFFFFFE marks receiving every message. When auto mail delete is on, it becomes
		/// 0xFFFFFFFC, which differs from it only in bit 1.
		/// </summary>
		public static void ConnectAllReceiveMailBoxMessage() {
			DbManager.Instance._connectMailBoxMessage = 0xFFFFFFFEu;

			if( GetAutoMailDelete() )
			{
				DbManager.Instance._connectMailBoxMessage = 0xFFFFFFFCu;
			}
		}
		/// <summary>
		/// A single message value is stored as given. With auto mail delete on, bit 30 is also set,
		/// so the message value itself must not use bit 30.
		/// </summary>
		public static void ConnectSendMailBoxMessage( uint message ) {
			DbManager.Instance._connectMailBoxMessage = message;
			if( GetAutoMailDelete() )
			{
				DbManager.Instance._connectMailBoxMessage |= 0x40000000u;
			}
		}
		/// <summary>
		/// The top bit (bit 31) turns the message value into a delete request. Any bit 31 already
		/// set in message is lost in the merge.
		/// </summary>
		public static void ConnectSendDeleteMailBoxMessage( uint message ) {
			DbManager.Instance._connectMailBoxMessage = message | 0x80000000u;
		}
		public static uint GetConnectMailBoxMessage() {
			return DbManager.Instance._connectMailBoxMessage;
		}
        public static string GetConnectSecretCode() {
            return DbManager.Instance._connectSecretCode;
        }
        public static void SetConnectSecretCode( string secretCode ) {
            DbManager.Instance._connectSecretCode = secretCode;
        }
		/// <summary>
		/// Stores the eight inquiry strings in separate fields. GetInquireInfomaion returns them in
		/// this same parameter order.
		/// </summary>
		public static void SetInquireInfomaion( string customer, string os_version, string app_version, string model, string mail, string type1, string type2, string comment )
		{
			DbManager.Instance._connectCustomer = customer;
			DbManager.Instance._connectOs_version = os_version;
			DbManager.Instance._connectApp_version = app_version;
			DbManager.Instance._connectModel = model;
			DbManager.Instance._connectMail = mail;
			DbManager.Instance._connectType1 = type1;
			DbManager.Instance._connectType2 = type2;
			DbManager.Instance._connectComment = comment;
		}

		public static string[] GetInquireInfomaion()
		{
			// Index order: 0 customer, 1 os_version, 2 app_version, 3 model, 4 mail, 5 type1, 6
			// type2, 7 comment. The array is new on each call, but it holds the stored string
			// references.
			return new string[] { DbManager.Instance._connectCustomer, DbManager.Instance._connectOs_version, DbManager.Instance._connectApp_version, DbManager.Instance._connectModel, DbManager.Instance._connectMail, DbManager.Instance._connectType1, DbManager.Instance._connectType2, DbManager.Instance._connectComment };
		}

        // 常在データ
        public static int GetCommitCardMax() {
            return DbManager.Instance._commitCardMax;
        }
        public static int GetCardDeckMax() {
            return DbManager.Instance._cardDeckMax;
        }
        public static void RefreshConnectIdentifier() {
            // Replaces the identifier with a fresh random unsigned value on each call. Callers
            // that cached the old value must re-read it.
            DbManager.Instance._connectIdentifier = Ixrelin.Common.Random.GetInstance().GetUnsignedInteger();
        }
        public static uint GetConnectIdentifier() {
            return DbManager.Instance._connectIdentifier;
        }
        public static uint GetServerConnectIdentifier() {
            return DbManager.Instance._serverConnectIdentifier;
        }
        public static bool IsBattleContinueTicket() {
            // True when the lowest bit of the server identifier is clear. For example, 6 (binary
            // 110) gives true and 7 gives false.
            return ( DbManager.Instance._serverConnectIdentifier & 1u ) == 0 ? true : false;
        }
        public static bool IsEmptyBindAccount() {
            if ( DbManager.Instance._bindAccountId == EmptyBindAccount )
            {
                return true;
            }
            return false;
        }
        public static bool IsMatchBindAccount() {
            // The stored bind id is compared with the MD5 of the social id, not with the raw
            // social id. Without social authentication this is always false.
            if ( Ixrelin.Common.Api.IsSocialAuthenticated && DbManager.Instance._bindAccountId == Ixrelin.App.Api.GetMd5FromString( Ixrelin.Common.Api.SocialId ) )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts the three-character separator " － " after the 4th character. The second Insert
        /// at 11 accounts for the 3 characters already added (4 + 3 + 4). For example,
        /// "ABCDEFGHIJKL" becomes "ABCD － EFGH － IJKL". A non-empty id shorter than 8 characters
        /// makes the second Insert throw ArgumentOutOfRangeException.
        /// </summary>
        public static string GetUserIdAutoHyphen() {
            if ( string.IsNullOrEmpty( DbManager.Instance._userId ) )
            {
                return string.Empty;
            }
            string s = DbManager.Instance._userId;
            s = s.Insert( 4, " － " );
            s = s.Insert( 11, " － " );
            return s;
        }
        public static string GetUserId() {
            string s = DbManager.Instance._userId;
            return s;
        }
        /// <summary>
        /// Converts the stored string id into its numeric form through DbManager.UserIdToULong.
        /// </summary>
        public static ulong GetUserIdData() {
            return DbManager.UserIdToULong( DbManager.Instance._userId );
        }
        public static int GetInviteCount() {
            return DbManager.Instance._inviteTotal;
		}
        public static int GetReserveInviteCount() {
            // Remaining invites out of a fixed 10. For example, a reserve of 3 gives 7. A reserve
            // above 10 gives a negative result.
            return 10 - DbManager.Instance._inviteReserve;
        }
        // 招待結果
        public static int GetInvitedResult() {
            return DbManager.Instance._inviteCount;
        }
        // 招待結果クリア
        public static void ClearInvitedResult() {
            DbManager.Instance._inviteCount = 0;
		}
		public static string GetInvitationCode() {
            return DbManager.Instance.GetInvitationCode();
        }
		/// <summary>
		/// The official account list is read only after the first server save data has arrived;
		/// before that the result is always false. The list is a comma-separated resident string
		/// and the match is exact, with no trimming, so "a, b" does not match "b".
		/// </summary>
		public static bool IsCheckOfficialAccount( string userid ) {
            if ( DbManager.Instance.FirstServerToClientServerSaveData )
            {
                string official_account = Ixrelin.DataSheet.Api.GetResidentString( "OfficialAccount", string.Empty );
                string[] userId = official_account.Split( ',' );
                for( int i = 0; i < userId.Length; ++i )
                {
                    if( userid == userId[i] )
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool IsOfficialAccount() {
            return false;
        }
		public static string GetUserName() {
			return DbManager.Instance._playerName;
		}
		public static string GetPlayerComment() {
			return DbManager.Instance._playerComment;
		}
		public static bool IsSetUpBirthDay() {
			// どちらか入っていない場合はダメ
			if( DbManager.Instance._birthday_year==0 ||
			    DbManager.Instance._birthday_month==0 )
			{
				return false;
			}
			return true;
		}
		public static BIRTHDAY_TYPE GetBirthDayType() {

			// 生年月が設定されていなければNONE
			if( IsSetUpBirthDay() == false ){
				return BIRTHDAY_TYPE.BIRTHDAY_TYPE_NONE;
			}
			// The current year and month are formatted to text and parsed back into unsigned
			// values. If parsing fails, the value is 0.
			DateTime localDate = DateTime.Now;
			string str;
			str = localDate.ToString("yyyy");
			uint iyear;
			uint.TryParse( str, out iyear );
			str = localDate.ToString("MM");
			uint imonth;
			uint.TryParse( str, out imonth );

			// 現在の月数
			uint nowMonth = iyear*12 + (imonth-1);

			// 生まれた月数
			uint birthMonth = DbManager.Instance._birthday_year * 12 + (DbManager.Instance._birthday_month-1);

			// 現在月数 - 生まれた月数
			nowMonth -= birthMonth;
			// Age is counted in whole months, so the boundary is the birth month itself. For
			// example, born in month 3 and now in month 2 sixteen years later: (Y+16)*12+1 -
			// (Y*12+2) = 191, which is below 192, so the result is UNDER_16. The next month gives
			// 192, which is UNDER_20.
			if( nowMonth < 16 * 12 ) {
				return BIRTHDAY_TYPE.BIRTHDAY_TYPE_UNDER_16;
			}
			else if( nowMonth < 20 * 12 ){
				return BIRTHDAY_TYPE.BIRTHDAY_TYPE_UNDER_20;
			}else{
				return BIRTHDAY_TYPE.BIRTHDAY_TYPE_OVER_20;
			}
		}
		public static uint GetPayMoneyPerMonth() {
			return DbManager.Instance._payMoney[0] + DbManager.Instance._payMoney[1] + DbManager.Instance._payMoney[2] + DbManager.Instance._payMoney[2];
		}
		/// <summary>
		/// Only the two under-age types get a limit. It comes from the resident sheet, with
		/// defaults of 5000 and 30000. NONE and OVER_20 return 0.
		/// </summary>
		public static uint GetPayMoneyMaxPerMonth( BIRTHDAY_TYPE type ) {
			// UNDER16限度額
			if( type == BIRTHDAY_TYPE.BIRTHDAY_TYPE_UNDER_16 ) {
				return (uint)(Ixrelin.DataSheet.Api.GetResidentInteger( "PayMoneyMaxPerMonth16", 5000 ));
			}
			// UNDER20限度額
			else if( type == BIRTHDAY_TYPE.BIRTHDAY_TYPE_UNDER_20 ){
				return (uint)Ixrelin.DataSheet.Api.GetResidentInteger( "PayMoneyMaxPerMonth20", 30000 );
			}
			return 0;
		}
        /// <summary>
        /// slot indexes _mainCardDeck, and the card id found there picks the JobCardInfo. The
        /// result is the number of set bits in job_new. For example, job_new = 0b1011 gives 3.
        /// </summary>
        public static int GetJobNewCount( int slot ) {
            DbManager.JobCardInfo jobCardInfo = DbManager.Instance._jobCardInfo[DbManager.Instance._mainCardDeck[slot]];
            int bits = 0;
            // すべてクリア中
            if ( jobCardInfo.job_new != 0 )
            {
                // Checks all 32 bit positions. 1 << 31 is int.MinValue, and it still tests bit 31
                // correctly against the flags.
                for( int j = 0; j < sizeof(int)*8; ++j )
                {
                    if( ( jobCardInfo.job_new & ( 1 << j ) ) != 0x00000000 )
                    {
                        bits++;
                    }
                }
            }
            return bits;
        }
        /// <summary>
        /// Converts job_name to a bit. First it finds the name's position in jobList, then maps
        /// that position through jobLocalIndex. An unknown name falls back to position 0, so it
        /// reports the first job's flag.
        /// </summary>
        public static bool IsJobNewIcon( int slot, string job_name ) {
            DbManager.JobCardInfo jobCardInfo = DbManager.Instance._jobCardInfo[DbManager.Instance._mainCardDeck[slot]];
            DbManager.JobCardParameter jobParam = DbManager.Instance.GetJobParam( slot );
            if ( jobParam != null )
            {
                int index = jobParam.jobList.FindIndex( delegate( string s ) { return s == job_name; } );
                if ( index < 0 )
                {
                    index = 0;
                }
                index = jobParam.jobLocalIndex[index];
                int value = ( 1 << index );
                if ( ( jobCardInfo.job_new & value ) != 0 )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same name-to-bit mapping as IsJobNewIcon. An unknown name therefore clears the
        /// flag of the job at position 0.
        /// </summary>
        public static void ClearJobNewIcon( int slot, string job_name ) {
            DbManager.JobCardInfo jobCardInfo = DbManager.Instance._jobCardInfo[DbManager.Instance._mainCardDeck[slot]];
            DbManager.JobCardParameter jobParam = DbManager.Instance.GetJobParam( slot );
            if ( jobParam != null )
            {
                int index = jobParam.jobList.FindIndex( delegate( string s ) { return s == job_name; } );
                if ( index < 0 )
                {
                    index = 0;
                }
                index = jobParam.jobLocalIndex[index];
                jobCardInfo.job_new &= ~(uint)( 1 << index );
            }
        }
        /// <summary>
        /// The first two characters of the name pick the weapon family: ws, wk, ww or wf. Each
        /// family has a 256-bit owned-weapon set made of 8 uint words, and a tier base of 1, 301,
        /// 601 or 2001. The name must have at least two characters or indexing it throws.
        /// </summary>
        public static bool IsExistWeapon( string name ) {
            Ixrelin.DataSheet.HashedSheet.HashedRecord item = Ixrelin.DataSheet.HashedSheet.Find( name );
            int bits = 256;
            if ( name[0] == 'w' && name[1] == 's' )
            {
                int index = ( item.GetTier() - 1 ) / 32;
                int offsetbit = ( item.GetTier() - 1 ) % 32;
                // The tier range is checked before the array is indexed, and && stops early.
                // Out-of-range tiers return false without touching the word array.
                if ( item.GetTier() > 0 && item.GetTier() < 0 + bits
                && ( ( DbManager.Instance.s_weapon[index] & ( 1 << offsetbit ) ) != 0x00000000 ) )
                {
                    return true;
                }
            }
            else if ( name[0] == 'w' && name[1] == 'k' )
            {
                // Example: a wk record with tier 340 gives 340 - 301 = 39, which is word 1 and bit
                // 7 of k_weapon.
                int index = ( item.GetTier() - 301 ) / 32;
                int offsetbit = ( item.GetTier() - 301 ) % 32;
                if ( item.GetTier() > 300 && item.GetTier() < 300 + bits 
                && ( ( DbManager.Instance.k_weapon[index] & ( 1 << offsetbit ) ) != 0x00000000 ) )
                {
                    return true;
                }
            }
            else if ( name[0] == 'w' && name[1] == 'w' )
            {
                int index = ( item.GetTier() - 601 ) / 32;
                int offsetbit = ( item.GetTier() - 601 ) % 32;
                if ( item.GetTier() > 600 && item.GetTier() < 600 + bits
                && ( ( DbManager.Instance.w_weapon[index] & ( 1 << offsetbit ) ) != 0x00000000 ) )
                {
                    return true;
                }
            }
            else if ( name[0] == 'w' && name[1] == 'f' )
            {
                int index = ( item.GetTier() - 2001 ) / 32;
                int offsetbit = ( item.GetTier() - 2001 ) % 32;
                if ( item.GetTier() > 2000 && item.GetTier() < 2000 + bits
                && ( ( DbManager.Instance.f_weapon[index] & ( 1 << offsetbit ) ) != 0x00000000 ) )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts the set new-flag bits across the 8 words (256 flags) of the bitset chosen by the
        /// job type.
        /// </summary>
        public static int GetWeaponNewCount( JOB_TYPE type ) {
            uint[] weapon_new = null;
            if ( type == Api.JOB_TYPE.JOB_TYPE_STRONG )
            {
                weapon_new = DbManager.Instance.s_weapon_new;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_TECHNIQUE )
            {
                weapon_new = DbManager.Instance.k_weapon_new;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_INTELLECT )
            {
                weapon_new = DbManager.Instance.w_weapon_new;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_MARTIAL )
            {
                weapon_new = DbManager.Instance.f_weapon_new;
            }
            int bits = 0;
            for( int i = 0; i < 8; ++i)
            {
                // すべてクリア中
                if ( weapon_new[i] != 0 )
                {
                    for( int j = 0; j < sizeof(int)*8; ++j )
                    {
                        if( ( weapon_new[i] & ( 1 << j ) ) != 0x00000000 )
                        {
                            bits++;
                        }
                    }
                }
            }
            return bits;
        }
        /// <summary>
        /// The name is cut to its first 6 characters before the lookup. Longer names therefore
        /// resolve to the record of their 6-character prefix.
        /// </summary>
        public static bool IsWeaponNewIcon( JOB_TYPE type, string name ) {
            if(name.Length > 6){
                name = name.Substring ( 0, 6 );
            }
            uint[] weapon_new = null;
            int offset = 0;
            if ( type == Api.JOB_TYPE.JOB_TYPE_STRONG )
            {
                weapon_new = DbManager.Instance.s_weapon_new;
                offset = 1;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_TECHNIQUE )
            {
                weapon_new = DbManager.Instance.k_weapon_new;
                offset = 301;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_INTELLECT )
            {
                weapon_new = DbManager.Instance.w_weapon_new;
                offset = 601;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_MARTIAL )
            {
                weapon_new = DbManager.Instance.f_weapon_new;
                offset = 2001;
            }
            Ixrelin.DataSheet.HashedSheet.HashedRecord item = Ixrelin.DataSheet.HashedSheet.Find( name );
            // The type picks both the bitset and the tier base. The bit position is tier minus
            // base, and only positions 0 through 255 are tested. For example, tier 601 on an
            // intellect weapon is bit 0 of word 0.
            int bitIndex = item.GetTier() - offset;
            if ( bitIndex >= 0 && bitIndex < 256 )
            {
                int index = bitIndex / 32;
                int offsetbit = bitIndex % 32;
                if ( ( weapon_new[index] & ( 1 << offsetbit ) ) != 0x00000000 )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Mirrors IsWeaponNewIcon: the same truncation, bitset and base selection. It clears the
        /// bit in place, and a tier out of range leaves every flag unchanged.
        /// </summary>
        public static void ClearWeaponNewIcon( JOB_TYPE type, string name ) {
            if(name.Length > 6){
                name = name.Substring ( 0, 6 );
            }
            uint[] weapon_new = null;
            int offset = 0;
            if ( type == Api.JOB_TYPE.JOB_TYPE_STRONG )
            {
                weapon_new = DbManager.Instance.s_weapon_new;
                offset = 1;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_TECHNIQUE )
            {
                weapon_new = DbManager.Instance.k_weapon_new;
                offset = 301;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_INTELLECT )
            {
                weapon_new = DbManager.Instance.w_weapon_new;
                offset = 601;
            }
            else if ( type == Api.JOB_TYPE.JOB_TYPE_MARTIAL )
            {
                weapon_new = DbManager.Instance.f_weapon_new;
                offset = 2001;
            }
            Ixrelin.DataSheet.HashedSheet.HashedRecord item = Ixrelin.DataSheet.HashedSheet.Find( name );
            int bitIndex = item.GetTier() - offset;
            if ( bitIndex >= 0 && bitIndex < 256 )
            {
                int index = bitIndex / 32;
                int offsetbit = bitIndex % 32;
                weapon_new[index] &= ~(uint)(1 << offsetbit);
            }
        }
        // メイン
        public static string GetEquipment( EQUIPMENT_TYPE type, bool sub=false, bool party=false ) {
            if ( type == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB )
            {
                if (party){
                    return DbManager.Instance._equipment1_party;
                }
                else if (sub){
                    return DbManager.Instance._equipment1_sub;
                }else{
                    return DbManager.Instance._equipment1;
                }
            }
            else if ( type == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON )
            {
                if (party){
                    return DbManager.Instance._equipment2_party;
                }
                else if (sub){
                    return DbManager.Instance._equipment2_sub;
                }else{
                    return DbManager.Instance._equipment2;
                }
            }
            else if ( type == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY )
            {
                return DbManager.Instance._fairyId;
            }
            return string.Empty;
        }

        /// <summary>
        /// Deck numbers pick the source. Decks 36, 37 and 38 map to the three NPC entries, 24–35 to
        /// party, and 12–23 to sub. Every other value, including negatives and numbers above 38,
        /// falls back to the main equipment.
        /// </summary>
        public static string GetEquipment2( int deck, EQUIPMENT_TYPE type ) {
            if ( type == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB )
            { 
                if( deck == 36 ){
                    return DbManager.Instance._equipment1_npc[0];
                }else if( deck == 37 ){
                    return DbManager.Instance._equipment1_npc[1];
                }else if( deck == 38 ){
                    return DbManager.Instance._equipment1_npc[2];
                }else if( deck >= 24 && deck < 36 ){
                    return DbManager.Instance._equipment1_party;
                }else if( deck >= 12 && deck < 24 ){
                    return DbManager.Instance._equipment1_sub;
                }else{
                    return DbManager.Instance._equipment1;
                }
            }
            else if ( type == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON )
            {
                if( deck == 36 ){
                    return DbManager.Instance._equipment2_npc[0];
                }else if( deck == 37 ){
                    return DbManager.Instance._equipment2_npc[1];
                }else if( deck == 38 ){
                    return DbManager.Instance._equipment2_npc[2];
                }else if( deck >= 24 && deck < 36 ){
                    return DbManager.Instance._equipment2_party;
                }else if( deck >= 12 && deck < 24 ){
                    return DbManager.Instance._equipment2_sub;
                }else{
                    return DbManager.Instance._equipment2;
                }
            }
            else if ( type == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY )
            {
                return DbManager.Instance._fairyId;
            }
            return string.Empty;
        }

        public static bool IsEnableJobChange() {
            return IsStoryFlag( 4233 );
        }

        public static bool IsEnableMonk() {
            // Features are gated by comparing _managed_version with fixed thresholds. Here, 430 or
            // higher enables this feature.
            return ( DbManager.Instance._managed_version >= 430 ) ? true : false;
        }

        public static bool IsEnableQuickFunction() {
            return ( DbManager.Instance._managed_version >= 300 ) ? true : false;
        }

        public static bool IsEnablePartyBattle() {
            // Only ServiceType2 is gated, at version 200. Every other service always allows party
            // battle.
            if ( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType2 )
            {
                return ( DbManager.Instance._managed_version >= 200 ) ? true : false;
            }
            return true;
        }

        public static bool IsEnablePartyTest() {
			return false;
        }

        public static bool IsAwakeAbility() {
            return ( DbManager.Instance._managed_version >= 320 ) ? true : false;
        }

        public static bool IsCustomPanel() {
            return false ;
        }

        /// <summary>
        /// type picks a field pair: 0 uses Health and Mana, 1 uses Armor and Agility, 2 uses Luck
        /// and Wisdom. Any other type falls back to the type 0 pair.
        /// </summary>
        public static DbManager.AutoAbilityItem GetAutoAbilityItemFromEquipment( Ixrelin.DataSheet.HashedSheet.HashedRecord equip, int type=0 ) {
            DbManager.AutoAbilityItem autoAbility = null;
            int item_id = equip.GetVerifiedHealth();
            if( type == 1 ) {
                item_id = equip.GetVerifiedArmor();
            }else if( type == 2 ) {
                item_id = equip.GetVerifiedLuck();
            }
            int item_param = equip.GetVerifiedMana();
				if( type == 1 ) {
				item_param = equip.GetVerifiedAgility();
				}else if( type == 2 ) {
				item_param = equip.GetVerifiedWisdom();
			}

				// Only ids in 1001–2000 produce an item; any other id returns null. For example,
				// id 1023 gives ability_index 23, ability_name "cs1023" and the paired value as
				// ability_param.
				if ( item_id > 1000 && item_id <= 2000 ) {
                int ability_index = item_id;
                autoAbility = new DbManager.AutoAbilityItem();
                autoAbility.ability_index = ability_index - 1000;
                autoAbility.ability_name = "cs" + ability_index.ToString( "D4" );
                autoAbility.ability_param = item_param;
            }
            return autoAbility;
        }
		/// <summary>
		/// Counts how many of the three id fields (Health, Armor, Luck) hold an auto-ability id in
		/// 1001–2000, so the result is 0 to 3. The fields match types 0, 1 and 2 of
		/// GetAutoAbilityItemFromEquipment.
		/// </summary>
		public static int GetAutoAbilityItemCountFromEquipment( Ixrelin.DataSheet.HashedSheet.HashedRecord equip ) {
			int count = 0;
			{
				int item_id = equip.GetVerifiedHealth();
				if ( item_id > 1000 && item_id <= 2000 ) {
					count++;
				}
			}
			{
				int item_id = equip.GetVerifiedArmor();
				if ( item_id > 1000 && item_id <= 2000 ) {
					count++;
				}
			}
			{
				int item_id = equip.GetVerifiedLuck();
				if ( item_id > 1000 && item_id <= 2000 ) {
					count++;
				}
			}
			return count;
		}
        public static string GetEqipmentHelpText( Ixrelin.DataSheet.HashedSheet.HashedRecord dee ) {
            // Only an empty note falls through to the title plus "h". A null note differs from
            // string.Empty, so it is returned as null.
            if ( string.Empty != dee.GetNote() )
            {
                return dee.GetNote();
            }
            else
            {
                return dee.GetTitle() + "h";
            }
        }
        public static Ixrelin.DataSheet.HashedSheet.HashedRecord[] GetEquipmentDatasheetElem() {
            // Returns the main (not sub, not party) job, weapon and fairy records, in that order.
            return new Ixrelin.DataSheet.HashedSheet.HashedRecord[] {
                GetEquipmentDatasheetElem( EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, false, false ),
                GetEquipmentDatasheetElem( EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, false, false ),
                GetEquipmentDatasheetElem( EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false, false ),
            };
        }
        /// <summary>
        /// For jobs, a HashedRecord is built from the RecordSheet9 entry, with its key set to the
        /// job id. A job name missing from RecordSheet9, and every other type, fall back to a plain
        /// HashedSheet lookup.
        /// </summary>
        public static Ixrelin.DataSheet.HashedSheet.HashedRecord GetEquipmentDatasheetElem(EQUIPMENT_TYPE type, string name) {
            if(type == Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB )
            {
                Ixrelin.DataSheet.HashedSheet.HashedRecord elem = new Ixrelin.DataSheet.HashedSheet.HashedRecord();
                Ixrelin.DataSheet.RecordSheet9.Record job = Ixrelin.DataSheet.RecordSheet9.Find( name );
                if( job != null )
                {
                    elem.SetKey( job.GetId() );
                    elem.Name = job.GetDescription();
                    elem.Title = job.GetSoundName();
                    elem.Note = string.Empty;
                    elem.Icon = job.GetName();
                    elem.Category = 0;
                    return elem;
                }
            }
            return Ixrelin.DataSheet.HashedSheet.Find( name );
        }

        public static Ixrelin.DataSheet.HashedSheet.HashedRecord GetEquipmentDatasheetElem( EQUIPMENT_TYPE type, bool sub=false, bool party=false) {
            string name = GetEquipment( type, sub, party );
            return GetEquipmentDatasheetElem( type, name );
        }
        public static Ixrelin.DataSheet.HashedSheet.HashedRecord GetEquipmentDatasheetElemSlot( int slot, EQUIPMENT_TYPE type ) {
            string name = GetEquipment( slot, type );
            return GetEquipmentDatasheetElem( type, name );
        }
        /// <summary>
        /// The slot's job record is built with the job id as its key. Looking that key up again in
        /// RecordSheet9 returns the original job record.
        /// </summary>
        public static Ixrelin.DataSheet.RecordSheet9.Record GetEquipmentJobDatasheetElemSlot( int slot ) {
            Ixrelin.DataSheet.HashedSheet.HashedRecord item = GetEquipmentDatasheetElemSlot( slot, EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB );
            return Ixrelin.DataSheet.RecordSheet9.Find( item.GetKey() );
        }
        public static void SetEquipment( int slot, EQUIPMENT_TYPE type, string name ) {
            DbManager.Instance.SetEquipment( slot, (int)type, name );
        }
        public static List<string> GetEquipmentList( int slot, EQUIPMENT_TYPE type ) {
            return DbManager.Instance.GetEquipmentList( slot, (int)type );
        }
        public static string GetEquipment( int slot, EQUIPMENT_TYPE type ) {
            return DbManager.Instance.GetEquipment( slot, (int)type );
        }
        /// <summary>
        /// Fairy equipment always uses slot 0 of the slot-based equipment calls.
        /// </summary>
        public static void SetFairyEquipment( string name ) {
            SetEquipment( 0, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, name );
        }
        public static List<string> GetFairyEquipmentList() {
            return GetEquipmentList( 0, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY );
        }
        public static string GetFairyEquipment() {
            return GetEquipment( 0, Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY );
        }
        public static int GetFairyOffset() {
            // Fairy tiers start at 901. Bit positions are tier minus 901, kept within 0–127, which
            // is 4 uint words.
            return 901;
        }
        public static int GetFairyNewCount() {
            int bits = 0;
            // すべてクリア中
            if ( DbManager.Instance._fairy_new[0] != 0 || DbManager.Instance._fairy_new[1] != 0 || DbManager.Instance._fairy_new[2] != 0 || DbManager.Instance._fairy_new[3] != 0 )
            {
                // work starts with every bit set, so the second test passes for each flag. The
                // count equals the total number of set bits across the four _fairy_new words.
                uint[] work = new uint[4];
                work[0] = uint.MaxValue;
                work[1] = uint.MaxValue;
                work[2] = uint.MaxValue;
                work[3] = uint.MaxValue;
                for(int i = 0; i < 4; ++i)
                {
                    if ( DbManager.Instance._fairy_new[i] != 0 )
                    {
                        for( int j = 0; j < sizeof(int)*8; ++j )
                        {
                            if( ( DbManager.Instance._fairy_new[i] & ( 1 << j ) ) != 0x00000000 && ( work[i] & ( 1 << j ) ) != 0x00000000 )
                            {
                                bits++;
                            }
                        }
                        
                    }
                }

            }
            return bits;
        }

        /////////////////////////////////////////////////
        //　＜妖精ＩＦ＞
        /////////////////////////////////////////////////
        public static bool IsFairyNewIcon( string name ) {
            Ixrelin.DataSheet.HashedSheet.HashedRecord item = Ixrelin.DataSheet.HashedSheet.Find( name );
            // Example: tier 950 gives 950 - 901 = 49, which is word 1 and bit 17.
            int bitIndex = item.GetTier() - GetFairyOffset();
            if ( bitIndex >= 0 && bitIndex < 128 )
            {
                int index = bitIndex / 32;
                int offsetbit = bitIndex % 32;
                if ( ( DbManager.Instance._fairy_new[index] & ( 1 << offsetbit ) ) != 0x00000000 )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Clears only the bit found for this record. A tier outside 901–1028 changes nothing.
        /// </summary>
        public static void ClearFairyNewIcon( string name ) {
            Ixrelin.DataSheet.HashedSheet.HashedRecord item = Ixrelin.DataSheet.HashedSheet.Find( name );
            int bitIndex = item.GetTier() - GetFairyOffset();
            if ( bitIndex >= 0 && bitIndex < 128 )
            {
                int index = bitIndex / 32;
                int offsetbit = bitIndex % 32;
                DbManager.Instance._fairy_new[index] &= ~(uint)(1 << offsetbit);
            }
        }
        /// <summary>
        /// Returns the job parameter's own dictionary reference, so changes made by the caller
        /// change the stored data. Returns null when the slot has no job parameter.
        /// </summary>
        public static Dictionary<int, DbManager.AutoAbilityItem> GetAutoAbility( int slot ) {
            DbManager.JobCardParameter jobParam = DbManager.Instance.GetJobParam( slot );
            if ( jobParam != null )
            {
                return jobParam.autoAbility;
            }
            return null;
        }
        /// <summary>
        /// Returns a sorted copy of the dictionary values, ordered by ascending ability_index. When
        /// the slot has no job parameter, the list is empty instead of null.
        /// </summary>
        public static List<DbManager.AutoAbilityItem> GetAutoAbilityList( int slot ) {
            List<DbManager.AutoAbilityItem> list = new List<DbManager.AutoAbilityItem>();
            DbManager.JobCardParameter jobParam = DbManager.Instance.GetJobParam( slot );
            if ( jobParam != null )
            {
                list = new List<DbManager.AutoAbilityItem>( jobParam.autoAbility.Values );
                list.Sort( delegate( DbManager.AutoAbilityItem a, DbManager.AutoAbilityItem b ) { return a.ability_index - b.ability_index; } );
            }
            return list;
        }
        /// <summary>
        /// Nine cost slots. The first seven come from the card's sbyte values 10–16, and the last
        /// two are always 0.
        /// </summary>
        public static int[] GetElementCosts( Ixrelin.DataSheet.ItemSheet12.ItemRecord cardElem ) {
            int[] elementCosts = new int[]{
                cardElem.GetValueSbyte10(),
                cardElem.GetValueSbyte11(),
                cardElem.GetValueSbyte12(),
                cardElem.GetValueSbyte13(),
                cardElem.GetValueSbyte14(),
                cardElem.GetValueSbyte15(),
                cardElem.GetValueSbyte16(),
                0,
                0
            };
            return elementCosts;
        }
        /// <summary>
        /// The server-to-client calls and the client save and load calls pass the raw bytes
        /// straight to DbManager.Instance.
        /// </summary>
        public static void ServerToClientServerSaveData( byte[] data ) {
            DbManager.Instance.ServerToClientServerSaveData( data );
        }
        public static void ServerToWareHouseServerSaveData( byte[] data ) {
            DbManager.Instance.ServerToWareHouseServerSaveData( data );
        }
        public static void ServerToPartyItemServerSaveData( byte[] data ) {
            DbManager.Instance.ServerToPartyItemServerSaveData( data );
        }
        public static byte[] SaveClientSaveData() {
            return DbManager.Instance.SaveClientSaveData();
        }
        public static void LoadClientSaveData( byte[] data ) {
            DbManager.Instance.LoadClientSaveData( data );
        }
        public static bool IsEnableClientSaveData() {
            // Client save data counts as usable only when both sequence ids are non-zero and
            // equal. Zero means not set.
            if ( DbManager.Instance._serverSequenceId != 0 && DbManager.Instance._sequenceId != 0 && DbManager.Instance._serverSequenceId == DbManager.Instance._sequenceId )
            {
                return true;
            }
			return false;
        }
        public static uint GetClientContinueIdentifier() {
            return DbManager.Instance._continueIdentifier;
        }
        public static void SetClientContinueIdentifier( uint value ) {
            DbManager.Instance._continueIdentifier = value;
        }
        public static uint GetServerSequenceId() {
            return DbManager.Instance._serverSequenceId;
        }
        /// <summary>
        /// Setting the server sequence id to 0 makes IsEnableClientSaveData return false until a
        /// new server value is stored.
        /// </summary>
        public static void ClearServerSequenceId() {
            DbManager.Instance._serverSequenceId = 0;
        }
        public static uint GetSequenceId() {
            return DbManager.Instance._sequenceId;
        }
    }
}
