/*
 * Decodes card and job card records from a save byte buffer, schedules one licence-expiry app
 * notification, and encodes the client's sequence, foothold and battle snapshot into a fixed
 * 4096-byte buffer. The two static readers take a buffer and a start offset and return the offset
 * just past what they consumed, so a caller can chain calls across consecutive records.
 * UpdateAppNotification reads licence state through Api and leaves at most one pending
 * notification. SaveClientSaveData writes fields in a fixed order, and that order is the layout;
 * any reader of this buffer has to walk the same sequence with the same sizes. Multi-byte values
 * use the byte order BitConverter produces on the running platform.
 */
using System;

namespace Ixrelin.Db
{
	public partial class DbManager : IManager
	{
		//各構造体へセーブデータからデータを変換
		public static int SetupCardInfo(byte[] data, int offset, CardInfo cardinfo)
		{
			// Reads the 16-bit slot marker without advancing offset. A marker of zero or below
			// means an empty slot, and the skip in the else branch is then counted from the marker
			// itself.
			short local_index = BitConverter.ToInt16(data, offset);
			// A populated record takes 32 bytes in total: marker 2, factor 2, skill word 2,
			// ability level 1, skill count 1, experience 4, level 1, flags 1, card number 2,
			// reserve 4, two auto abilities 2 each, decTime 8.
			if (local_index > 0)
			{
				offset += 2;
				cardinfo.local_index = local_index;
				// The stored index is one-based, so a marker of 5 becomes local_index 4.
				cardinfo.local_index--;
				cardinfo.factor = BitConverter.ToUInt16(data, offset);
				offset += 2;
				ushort skillinfo = BitConverter.ToUInt16(data, offset);
				offset += 2;
				// The skill word packs two values: the low 12 bits are skill_level and the top 4
				// bits are skill_one. For example, 0x3012 gives skill_level 18 and skill_one 3.
				cardinfo.skill_level = (ushort)(skillinfo & 0x0FFF);
				cardinfo.skill_one = (ushort)((skillinfo >> 12) & 0x0F);
				cardinfo.ability_level = data[offset];
				++offset;
				cardinfo.skill_count = data[offset];
				++offset;
				cardinfo.experience = BitConverter.ToUInt32(data, offset);
				offset += 4;
				cardinfo.level = data[offset];
				++offset;
				// Both flags come from the same byte, bit 0 for new and bit 1 for favorite; the
				// other bits are ignored. The offset moves on only after both reads.
				cardinfo.new_flag = (data[offset] & 0x01) != 0 ? true : false;
				cardinfo.favorite_flag = (data[offset] & 0x02) != 0 ? true : false;
				++offset;
				ushort card_no = BitConverter.ToUInt16(data, offset);
				offset += 2;
				// The number is zero-padded to at least four digits, so 7 becomes "c0007"; numbers
				// above 9999 give five digits.
				cardinfo.card_name = "c" + card_no.ToString("D4");		// "cnnnn"でテンプレート名を作成
				cardinfo.experience_reserve = BitConverter.ToInt32(data, offset);
				offset += 4;
				cardinfo.auto_ability1 = BitConverter.ToUInt16(data, offset);
				offset += 2;
				cardinfo.auto_ability2 = BitConverter.ToUInt16(data, offset);
				offset += 2;
				cardinfo.decTime = BitConverter.ToUInt64(data, offset);
				offset += 8;
			}
			else
			{
				// An empty slot is marked with -1 and skipped by CHALLENGE_REGION_CLEAR_GADGET_MAX
				// bytes. Other fields of cardinfo keep whatever values they already had.
				cardinfo.local_index = -1;
				offset += CHALLENGE_REGION_CLEAR_GADGET_MAX;
			}
			
			// The returned offset is where the next record starts.
			return offset;
		}
		
		public static int SetupJobCardInfo(byte[] data, int offset, JobCardInfo jobCard)
		{
			// Same slot-marker convention as SetupCardInfo: a positive marker is a one-based
			// index, anything else is an empty slot skipped from the marker.
			short local_index = BitConverter.ToInt16(data, offset);
			// A populated job card record takes 80 bytes: 6 header bytes, 34 for the element
			// sheet, 24 for the job_new, custom and skipped words, 2 for ability points, 6 single
			// bytes, and an 8-byte decTime.
			if (local_index > 0)
			{
				offset += 2;
				jobCard.local_index = local_index;
				jobCard.local_index--;
				ushort card_no = BitConverter.ToUInt16(data, offset);
				offset += 2;
				jobCard.job_ability_level = data[offset];
				++offset;
				//ブレイクハート対応下位7bitでクラスタイプ
				jobCard.job_type = (byte)(data[offset] & 0x7F);
				
				// Raw type codes 1 to 4 are translated into the JobType enum values NORMAL, EARTH,
				// SUBJOB and REVIVAL_ITEM. Codes outside 1 to 4 are left as read.
				if (jobCard.job_type == 1)
				{
					jobCard.job_type = (int)JobCardInfo.JobType.NORMAL;
				}
				if (jobCard.job_type == 2)
				{
					jobCard.job_type = (int)JobCardInfo.JobType.EARTH;
				}
				if (jobCard.job_type == 3)
				{
					jobCard.job_type = (int)JobCardInfo.JobType.SUBJOB;
				}
				if (jobCard.job_type == 4)
				{
					jobCard.job_type = (int)JobCardInfo.JobType.REVIVAL_ITEM;
				}
				
				// new_flag tests the same type byte against ITEM_INFO_MAX, so it has to be read
				// before the offset moves past that byte.
				jobCard.new_flag = (data[offset] & ITEM_INFO_MAX) != 0 ? true : false;
				++offset;

				// Seventeen 16-bit entries, 34 bytes. elementSheet must already hold at least 17
				// elements.
				for (int i = 0; i < 17; ++i)
				{
					jobCard.elementSheet[i] = BitConverter.ToUInt16(data, offset);
					offset += 2;
				}
				
				// The template-name prefix depends on the translated type. A type outside the four
				// enum values leaves card_name unchanged.
				if (jobCard.job_type == (int)JobCardInfo.JobType.NORMAL)
				{
					jobCard.card_name = "js" + card_no.ToString("D4");		// "jsnnnn"でテンプレート名を作成
				}
				else if (jobCard.job_type == (int)JobCardInfo.JobType.SUBJOB)
				{
					jobCard.card_name = "jm" + card_no.ToString("D4");		// "jmnnnn"でテンプレート名を作成
				}
				else if (jobCard.job_type == (int)JobCardInfo.JobType.EARTH)
				{
					jobCard.card_name = "jr" + card_no.ToString("D4");		// "jrnnnn"でテンプレート名を作成
				}
				else if (jobCard.job_type == (int)JobCardInfo.JobType.REVIVAL_ITEM)
				{
					jobCard.card_name = "jf" + card_no.ToString("D4");		// "jfnnnn"でテンプレート名を作成
				}

				jobCard.job_new = BitConverter.ToUInt32(data, offset);
				offset += 4;
				// These 4 bytes are passed over without being read.
				offset += 4;
				jobCard.job_ability_custom = BitConverter.ToUInt32(data, offset);
				offset += 4;
				// Another 12 bytes, in three 4-byte steps, are skipped before job_ability_point.
				offset += 4;
				offset += 4;
				offset += 4;
				jobCard.job_ability_point = BitConverter.ToUInt16(data, offset);
				offset += 2;
				jobCard.start_element_count = data[offset];
				++offset;
				jobCard.currentSheet = data[offset];
				++offset;
				jobCard.break_count = data[offset];
				++offset;
				jobCard.count = data[offset];
				++offset;
				jobCard.add_job_type = data[offset];
				++offset;
				// The flag byte holds classChange in bit 0, classChangeNew in bit 1 and jobMaster
				// in bit 2.
				jobCard.classChange = (data[offset] & 0x01) != 0 ? true : false;
				jobCard.classChangeNew = (data[offset] & 0x02) != 0 ? true : false;
				jobCard.jobMaster = (data[offset] & 0x04) != 0 ? true : false;
				// showEnable is set to true in both the populated and the empty branch.
				jobCard.showEnable = true;
				++offset;
				
				jobCard.decTime = BitConverter.ToUInt64(data, offset);
				offset += 8;
			}
			else
			{
				jobCard.local_index = -1;
				jobCard.showEnable = true;
				// An empty job slot is skipped by MAIL_MAX bytes counted from the marker.
				offset += MAIL_MAX;
			}
			
			return offset;
		}
		
		//
		// 購読通知の登録
		//
		public void UpdateAppNotification()
		{
			// Pending notifications are cleared first, so each early return below leaves nothing
			// scheduled.
			Ixrelin.App.AppNotification.Clear();
			
			// No notification is scheduled when messaging is disabled or the licence reserve is
			// zero.
			if (Api.IsEnableMessage() == false)
			{
				return;
			}
			
			if (Api.GetLicenceReserve() == 0)
			{
				return;
			}
			
			//購読期限(日付計算)
			DateTime time = Api.GetAppLocalTimeFromTime(Instance._licene_time);
			// The expiry moment is converted to app local time and moved back 30 days; the loop
			// then works forward from that point.
			time = time.AddDays(-30);
			
			DateTime now = Api.GetLocalDate();
			// Comparing against a moment 10 seconds ahead keeps a candidate time that is just
			// about to pass from being scheduled.
			now = now.AddSeconds(10);	//10秒後で判定

			// Iteration 0 is skipped, so the loop checks four candidates: expiry minus 24, 18, 12
			// and 6 days. If expiry is 20 days away, minus 24 days is already past and minus 18
			// days is about 2 days ahead, so that one is scheduled.
			for (int i = 0; i < 5; ++i)
			{
				if (i == 0)
				{
					continue;
				}
			
				time = time.AddDays(6);
				if (time > now)
				{
					//$sys_mes_04	アプリのお知らせ
					string title = new Gui.GuiText("$sys_mes_04").GetDisplayText();
					//$field_msg_012p	（残り{0}日）購読権限の有効期限がまもなく切れます。
					string msg = new Gui.GuiText("$field_msg_012p").GetDisplayText();
					// Ticks are 100 ns each, so dividing the difference by 10000 gives the delay
					// in milliseconds. The method returns after scheduling one notification.
					Ixrelin.App.AppNotification.Notify(title, msg, (int)((time.Ticks - now.Ticks) / 10000));
					return;
				}
			}
			
			//再購読タイミング
			time = time.AddDays(6);
			string title2 = new Gui.GuiText("$sys_mes_04").GetDisplayText();
			string msg2 = new Gui.GuiText("$field_msg_013p").GetDisplayText();
			// If expiry is already behind now, the computed delay is negative and is passed as it
			// is.
			Ixrelin.App.AppNotification.Notify(title2, msg2, (int)((time.Ticks - now.Ticks) / 10000));
		}
		
		public byte[] SaveClientSaveData()
		{
			int offset = 0;
			// The buffer is zero-filled and fixed at 4096 bytes, so skipped gaps and unused tail
			// bytes stay zero, and the whole layout has to fit within it.
			var data = new byte[4096];

			{
				// 各値をData配列に格納していく
				byte[] bytes = BitConverter.GetBytes(DbManager._client_version);

				// Each copy writes bytes.Length bytes, but the offset moves by a fixed count, so
				// each field's type size must match its advance or fields overlap.
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;

				// Int32
				bytes = BitConverter.GetBytes(_sequenceId);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;

				// Int32
				bytes = BitConverter.GetBytes(_sequenceIndex);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;

				// Int32
				bytes = BitConverter.GetBytes(_current_hp);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;

				// Int32
				bytes = BitConverter.GetBytes(_current_ability_point);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;

				// bool
				bytes = BitConverter.GetBytes(_hasBattleData);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 1;
				
				// Int32
				bytes = BitConverter.GetBytes(_footHoldSequenceId);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_footHoldSequenceIndex);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_footHoldSequenceMask);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_footHoldPos[0]);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_footHoldPos[1]);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_footHoldPos[2]);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_footHoldRot[0]);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_footHoldRot[1]);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_footHoldRot[2]);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_footHoldRot[3]);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.step);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.randSeed);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.turnNum);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.chainNum);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.breakNum);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.deadNum);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.playerHp);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Byte
				data[offset] = _battleData.playerActionNum;
				offset += 1;
				
				// Byte
				data[offset] = _battleData.playerActionType;
				offset += 1;
				
				// Byte
				data[offset] = _battleData.playerNormalAttackNum;
				offset += 1;
				
				// Byte
				data[offset] = _battleData.playerAreaState;
				offset += 1;
				
				// Float
				bytes = BitConverter.GetBytes(_battleData.playerPosX);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_battleData.playerPosZ);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Float
				bytes = BitConverter.GetBytes(_battleData.playerRot);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32
				data[offset] = (byte)_battleData.playerTargetIndex;
				offset += 1;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.createStartManaNum);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32[16]
				for (int i = 0; i < STORY_FLAG_MAX; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.statusEffectIds[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte[16]
				for (int i = 0; i < STORY_FLAG_MAX; ++i)
				{
					data[offset] = (byte)_battleData.statusEffectTurns[i];
					offset += 1;
				}
				
				// Byte[16]
				for (int i = 0; i < STORY_FLAG_MAX; ++i)
				{
					data[offset] = _battleData.statusEffectStates[i];
					offset += 1;
				}
				
				// Int32[16]
				for (int i = 0; i < STORY_FLAG_MAX; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.statusEffectParams[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte[10]
				for (int i = 0; i < _battleData.cardAbilityChargeTurns.Length; ++i)
				{
					data[offset] = (byte)_battleData.cardAbilityChargeTurns[i];
					offset += 1;
				}
				
				// Short[10]
				for (int i = 0; i < _battleData.cardAbilityUseCounts.Length; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.cardAbilityUseCounts[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 2;
				}
				
				// Byte
				data[offset] = (byte)_battleData.prevUseCardAbilityIndex;
				offset += 1;
				
				// Bool[2]
				for (int i = 0; i < _battleData.autoAbilityPinchFlags.Length; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.autoAbilityPinchFlags[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 1;
				}
				
				// Int32
				bytes = BitConverter.GetBytes(this._continueIdentifier);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Int32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyHps[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Int32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyBps[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Int32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyBpArmorDamages[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte[8]
				for (int i = 0; i < 8; ++i)
				{
					data[offset] = _battleData.enemyBreakCounts[i];
					offset += 1;
				}
				
				// Int32[8][8]
				for (int i = 0; i < 8; ++i)
				{
					for (int j = 0; j < 8; ++j)
					{
						bytes = BitConverter.GetBytes(_battleData.enemyAiCounters[i, j]);
						System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
						offset += 4;
					}
				}
				
				// Int32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyAiFlags[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Int32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyAiSpCounters[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Float[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyYRots[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Int32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyAttributeBit[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyUnknownAttribute[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 1;
				}
				
				// Short[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyChangeAttributeBit[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 2;
				}
				
				// String[8]
				for (int i = 0; i < 8; ++i)
				{
					// Each enemy id has a fixed slot of STORY_FLAG_MAX bytes, encoded as ASCII. A
					// null or empty id leaves the slot all zeros, and a shorter id is followed by
					// zero bytes.
					if (!string.IsNullOrEmpty(_battleData.enemyChangeBtCharaSpecId[i]))
					{
						bytes = System.Text.Encoding.ASCII.GetBytes(_battleData.enemyChangeBtCharaSpecId[i]);
						System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					}
					offset += STORY_FLAG_MAX;
				}
				
				// Int32[8][16]
				for (int i = 0; i < 8; ++i)
				{
					for (int j = 0; j < STORY_FLAG_MAX; ++j)
					{
						bytes = BitConverter.GetBytes(_battleData.enemyStatusEffectIds[i, j]);
						System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
						offset += 4;
					}
				}
				
				// Byte[8][16]
				for (int i = 0; i < 8; ++i)
				{
					for (int j = 0; j < STORY_FLAG_MAX; ++j)
					{
						data[offset] = (byte)_battleData.enemyStatusEffectTurns[i, j];
						offset += 1;
					}
				}
				
				// Byte[8][16]
				for (int i = 0; i < 8; ++i)
				{
					for (int j = 0; j < STORY_FLAG_MAX; ++j)
					{
						data[offset] = _battleData.enemyStatusEffectStates[i, j];
						offset += 1;
					}
				}
				
				// Int32[8][16]
				for (int i = 0; i < 8; ++i)
				{
					for (int j = 0; j < STORY_FLAG_MAX; ++j)
					{
						bytes = BitConverter.GetBytes(_battleData.enemyStatusEffectParams[i, j]);
						System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
						offset += 4;
					}
				}
				
				// Byte[8]
				for (int i = 0; i < 8; ++i)
				{
					data[offset] = _battleData.enemyAiTakeDamageBit[i];
					offset += 1;
				}
				
				// Int32[16]
				for (int i = 0; i < STORY_FLAG_MAX; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.manaElements[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Int32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.elementalGauge[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Int32[25]
				for (int i = 0; i < 25; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.missionCount[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte[412]
				{
					// 412 bytes are passed over here and stay zero.
					offset += 4 * 103;
				}
				
				// Byte
				data[offset] = (byte)_battleData.optimaType;
				offset += 1;
				
				// Byte
				data[offset] = _battleData.optimaEffectCount;
				offset += 1;
				
				// Byte[3]
				for (int i = 0; i < 3; ++i)
				{
					data[offset] = _battleData.optimaUseCount[i];
					offset += 1;
				}
				
				// Byte[12]
				{
					// A 12-byte gap and then a 4-byte gap are also left zero.
					offset += 4 * 3;
				}
				
				// Int32
				{
					offset += 4;
				}
				
				// Int32[8]
				for (int i = 0; i < _battleData.enemyEscapeActionIndex.Length; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyEscapeActionIndex[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte[8][8]
				{
					// The loop bounds come from the array's own dimensions rather than constants.
					int enemyEscapeCharaFlagsCount1 = _battleData.enemyEscapeCharaFlags.GetLength(0);	// 8
					int enemyEscapeCharaFlagsCount2 = _battleData.enemyEscapeCharaFlags.GetLength(1);	// 8
					for(int i = 0 ; i < enemyEscapeCharaFlagsCount1 ; ++i)
					{
						for(int j = 0 ; j < enemyEscapeCharaFlagsCount2 ; ++j)
						{
							bytes = BitConverter.GetBytes(_battleData.enemyEscapeCharaFlags[i,j]);
							System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
							offset += 1;
						}
					}
				}
				
				// Int32
				bytes = BitConverter.GetBytes(_current_card_ability_skill);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// UInt64
				bytes = BitConverter.GetBytes(_weeklyRankingPreviewId);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 8;
				
				// UInt64
				bytes = BitConverter.GetBytes(_eventRankingPreviewId);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 8;
				
				// UInt16[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyAbsorbAttributeBit[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 2;
				}
				
				// UInt16[4]
				for (int i = 0; i < 4; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyAiCommonCounters[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 2;
				}
				
				// Byte[8]
				for (int i = 0; i < 8; ++i)
				{
					data[offset] = _battleData.enemyAiTakeDamageAttributeBit[i];
					offset += 1;
				}
				
				// Byte
				data[offset] = _battleData.version;
				offset += 1;
				
				// Byte
				data[offset] = _battleData.playerJobChangeChargeTurn;
				offset += 1;

				// Byte
				data[offset] = _battleData.playerJobChangeThroughTurn;
				offset += 1;
				
				// Byte[8]
				for (int i = 0; i < _battleData.subCardAbilityChargeTurns.Length; ++i)
				{
					data[offset] = (byte)_battleData.subCardAbilityChargeTurns[i];
					offset += 1;
				}
				
				// Ushort[8]
				for (int i = 0; i < _battleData.subCardAbilityUseCounts.Length; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.subCardAbilityUseCounts[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 2;
				}

				// UInt16
				bytes = BitConverter.GetBytes(_battleData.prevUseCardAbilityAttributeBit);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 2;
				
				// UInt32
				bytes = BitConverter.GetBytes(_current_ability_point_sub);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;

				// Byte
				bytes = BitConverter.GetBytes(_battleData.fairyHour);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 1;

				// Int32
				bytes = BitConverter.GetBytes(_current_job);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;

				//Byte[8][16]
				for (int i = 0; i < 8; ++i)
				{
					// This is a two-dimensional byte block of 8 enemies by STORY_FLAG_MAX slots,
					// stored row by row like the other enemy tables.
					for (int j = 0; j < STORY_FLAG_MAX; ++j)
					{
						data[offset] = _battleData.enemyDebuffInvalidCounts[i, j];
						offset += 1;
					}
				}
				
				// Int32[16]
				for (int i = 0; i < DbManager.STORY_FLAG_MAX; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.statusEffectIds2[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte[16]
				for (int i = 0; i < DbManager.STORY_FLAG_MAX; ++i)
				{
					data[offset] = (byte)_battleData.statusEffectTurns2[i];
					offset += 1;
				}
				
				// Byte[16]
				for (int i = 0; i < DbManager.STORY_FLAG_MAX; ++i)
				{
					data[offset] = _battleData.statusEffectStates2[i];
					offset += 1;
				}
				
				// Int32[16]
				for (int i = 0; i < DbManager.STORY_FLAG_MAX; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.statusEffectParams2[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Byte
				data[offset] = _battleData.padCombo;
				offset += 1;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.padDamageRate);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Byte
				data[offset] = _battleData.padDamageType;
				offset += 1;
				
				// UInt16
				bytes = BitConverter.GetBytes(_battleData.padUseElementBonusCount);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 2;
				
				// Byte
				data[offset] = _battleData.padComboBonusCount;
				offset += 1;
				
				// Byte
				data[offset] = _battleData.padComboTurn;
				offset += 1;
				
				// Byte
				data[offset] = (byte)_battleData.elementInfluenceTurn;
				// The two influence enum values are narrowed to one byte each.
				offset += 1;
				
				// Byte
				data[offset] = (byte)_battleData.elementInfluenceAttribute;
				offset += 1;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.elementInfluenceRate);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// Byte
				data[offset] = (byte)_battleData.elementInfluenceTurnNext;
				offset += 1;
				
				// Byte
				data[offset] = (byte)_battleData.elementInfluenceAttributeNext;
				offset += 1;
				
				// Int32
				bytes = BitConverter.GetBytes(_battleData.elementInfluenceRateNext);
				System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
				offset += 4;
				
				// UInt32[8]
				for (int i = 0; i < 8; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.enemyVisibleGroupNodeBits[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}
				
				// Int32[3]
				for (int i = 0; i < 3; ++i)
				{
					bytes = BitConverter.GetBytes(_battleData.playerRevengeDamages[i]);
					System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
					offset += 4;
				}

				// Int32[8][8]
				for (int i = 0; i < 8; ++i)
				{
					for (int j = 0; j < 8; ++j)
					{
						bytes = BitConverter.GetBytes(_battleData.enemyAiCounters2[i, j]);
						System.Buffer.BlockCopy(bytes, 0, data, offset, bytes.Length);
						offset += 4;
					}
				}
			}

			// The whole 4096-byte buffer is returned, with zeros after the last field; the length
			// actually used is not reported.
			return data;
		}
	}
}
