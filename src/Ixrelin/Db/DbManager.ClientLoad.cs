/*
 * Reads and writes two client-side binary save records, moves them through encrypted files on a
 * worker thread, and also holds stone experience tables, the per-frame update and a few item data
 * classes. LoadClientSaveData unpacks a versioned battle-resume record field by field at a running
 * byte offset. SaveClientSaveData2 and LoadClientSaveData2 pack and unpack a settings record, and
 * their field order and widths must match exactly. The coroutines execClientSaveData and
 * execClientSaveData2 queue ThreadExecClientSaveData as a thread command for the files named
 * "client" and "client2", then poll each frame until it finishes. On a load they apply the
 * decrypted bytes through Instance, and after a settings load the volumes go to the sound API,
 * social auto-connect runs and the GUI reloads its config.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Ixrelin.Db
{
	public partial class DbManager
		: IManager
	{
		/// <summary>
		/// Unpacks the record in strict sequence: each read uses the running index and then
		/// advances it by the width of the type read. Adding, removing or resizing any field
		/// therefore shifts every later offset, and the writer must change the same way. Numbers
		/// are read with BitConverter in the platform's byte order. There is no length check, so a
		/// buffer shorter than the layout makes the read throw partway through, with earlier fields
		/// already assigned.
		/// </summary>
		public void LoadClientSaveData( byte[] data )
		{
			int index = 0;
			_version = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );
			// A version other than _client_version ends the load before any other field is
			// touched, so the previous battle state stays in place; _version itself has already
			// been overwritten with the stored value.
			if( _version != _client_version )
			{
				return;
			}

			_serverSequenceId = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			_sequenceIndex = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			_current_hp = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			_current_ability_point = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			// A boolean occupies a single byte and any non-zero byte reads as true, hence the
			// one-byte step.
			_hasBattleData = BitConverter.ToBoolean( data, index );
			++index;

			_footHoldServerSequenceId = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			_footHoldSequenceIndex = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );

			_footHoldSequenceMask = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			// Position is three consecutive floats (12 bytes) and the rotation that follows is
			// four floats (16 bytes), filling the preallocated arrays in index order.
			_footHoldPos[ 0 ] = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_footHoldPos[ 1 ] = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_footHoldPos[ 2 ] = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			_footHoldRot[ 0 ] = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_footHoldRot[ 1 ] = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_footHoldRot[ 2 ] = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_footHoldRot[ 3 ] = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			_battleData.step = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );

			_battleData.randSeed = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			_battleData.turnNum = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );

			_battleData.chainNum = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );

			_battleData.breakNum = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );

			_battleData.deadNum = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );

			_battleData.playerHp = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );


			// Single-byte fields are taken straight from the buffer with no conversion call; these
			// four consume exactly four bytes before the floats that follow.
			_battleData.playerActionNum = data[ index ];
			++index;

			_battleData.playerActionType = data[ index ];
			++index;
			_battleData.playerNormalAttackNum = data[ index ];
			++index;
			_battleData.playerAreaState = data[ index ];
			++index;
			_battleData.playerPosX = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			_battleData.playerPosZ = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			_battleData.playerRot = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			// Casting to SByte reinterprets the byte as signed, so a stored 0xFF becomes -1 while
			// 0x7F stays 127.
			_battleData.playerTargetIndex = (SByte)data[ index ];
			++index;

			_battleData.createStartManaNum = BitConverter.ToInt32( data, index );
			index += sizeof( Int32 );

			// The status-effect data is stored as separate arrays, not as interleaved records: all
			// ids first, then all turns, then all states, then all params, each STORY_FLAG_MAX
			// entries long. Ids and params take four bytes per entry, while turns and states take
			// one.
			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectIds[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectTurns[ i ] = (SByte)data[ index ];
				++index;
			}

			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectStates[ i ] = data[ index ];
				++index;
			}

			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectParams[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			// These loops take their counts from the destination arrays, so the number of bytes
			// consumed here depends on how those arrays were sized when _battleData was built.
			for( int i = 0; i < _battleData.cardAbilityChargeTurns.Length; ++i )
			{
				_battleData.cardAbilityChargeTurns[ i ] = (SByte)data[ index ];
				++index;
			}

			for( int i = 0; i < _battleData.cardAbilityUseCounts.Length; ++i )
			{
				_battleData.cardAbilityUseCounts[ i ] = BitConverter.ToUInt16( data, index );
				index += sizeof( UInt16 );
			}

			_battleData.prevUseCardAbilityIndex = (SByte)data[ index ];
			++index;
			for( int i = 0; i < _battleData.autoAbilityPinchFlags.Length; ++i )
			{
				_battleData.autoAbilityPinchFlags[ i ] = BitConverter.ToBoolean( data, index );
				++index;
			}

			_continueIdentifier = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			// Each per-enemy block uses a fixed count of eight slots.
			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyHps[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyBps[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyBpArmorDamages[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyBreakCounts[ i ] = data[ index ];
				++index;
			}

			// Two-dimensional arrays are laid out row by row: all eight entries for [0, *] come
			// before [1, *], giving 64 ints (256 bytes) in total.
			for( int i = 0; i < 8; ++i )
			{
				for( int j = 0; j < 8; ++j )
				{
					_battleData.enemyAiCounters[ i, j ] = BitConverter.ToInt32( data, index );
					index += sizeof( Int32 );
				}
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyAiFlags[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyAiSpCounters[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyYRots[ i ] = BitConverter.ToSingle( data, index );
				index += sizeof( Single );
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyAttributeBit[ i ] = BitConverter.ToUInt16( data, index );
				// Each slot spans four bytes in the layout, but only the first two are read into
				// the UInt16 value; the other two are passed over.
				index += sizeof( UInt32 );//only enemy
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyUnknownAttribute[ i ] = BitConverter.ToBoolean( data, index );
				++index;
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyChangeAttributeBit[ i ] = BitConverter.ToUInt16( data, index );
				index += sizeof( UInt16 );
			}

			for( int i = 0; i < 8; ++i )
			{
				// Each name is stored as a fixed-width ASCII field of STORY_FLAG_MAX bytes.
				// TrimEnd with new char[1], an array holding only '\0', strips the zero padding,
				// so "ab" followed by zero bytes comes back as "ab".
				_battleData.enemyChangeBtCharaSpecId[ i ] = System.Text.Encoding.ASCII.GetString( data, index, STORY_FLAG_MAX );
				_battleData.enemyChangeBtCharaSpecId[ i ] = _battleData.enemyChangeBtCharaSpecId[ i ].TrimEnd( new char[1] );
				index += STORY_FLAG_MAX;
			}

			for( int i = 0; i < 8; ++i )
			{
				for( int j = 0; j < STORY_FLAG_MAX; ++j )
				{
					_battleData.enemyStatusEffectIds[ i, j ] = BitConverter.ToInt32( data, index );
					index += sizeof( Int32 );
				}
			}


			for( int i = 0; i < 8; ++i )
			{
				for( int j = 0; j < STORY_FLAG_MAX; ++j )
				{
					_battleData.enemyStatusEffectTurns[ i, j ] = (SByte)data[ index ];
					++index;
				}
			}

			for( int i = 0; i < 8; ++i )
			{
				for( int j = 0; j < STORY_FLAG_MAX; ++j )
				{
					_battleData.enemyStatusEffectStates[ i, j ] = data[ index ];
					++index;
				}
			}

			for( int i = 0; i < 8; ++i )
			{
				for( int j = 0; j < STORY_FLAG_MAX; ++j )
				{
					_battleData.enemyStatusEffectParams[ i, j ] = BitConverter.ToInt32( data, index );
					index += sizeof( Int32 );
				}
			}

			for( int i = 0; i < 8; i++ )
			{
				_battleData.enemyAiTakeDamageBit[ i ] = data[ index ];
				++index;
			}

			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.manaElements[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < 8; ++i )
			{
				_battleData.elementalGauge[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			// This count comes from ITEM_INFO_MAX, not from the fixed eight used for the enemy
			// blocks.
			for( int i = 0; i < ITEM_INFO_MAX; ++i )
			{
				_battleData.missionCount[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			_battleData.optimaType = (SByte)data[ index ];
			++index;

			_battleData.optimaEffectCount = data[ index ];
			++index;

			for( int i = 0; i < 3; ++i )
			{
				_battleData.optimaUseCount[ i ] = data[ index ];
				++index;
			}
			// 残りはパディング
			// 本来は enemyLeaveIndices だが使用しないので
			index += 12;
			// Together with the step above, this passes over 16 bytes without reading them, which
			// keeps the escape-action data at its stored offset.
			index += sizeof( Int32 );

			// 敵の逃走行動
			for( int i = 0; i < _battleData.enemyEscapeActionIndex.Length; ++i )
			{
				_battleData.enemyEscapeActionIndex[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			// The grid dimensions come from the array itself through GetLength. Any non-zero byte
			// counts as true, the same rule BitConverter.ToBoolean applies to the other flags.
			for( int i = 0; i < _battleData.enemyEscapeCharaFlags.GetLength( 0 ); ++i )
			{
				for( int j = 0; j < _battleData.enemyEscapeCharaFlags.GetLength( 1 ); ++j )
				{
					_battleData.enemyEscapeCharaFlags[ i, j ] = data[ index ] != 0 ? (true) : (false);
					++index;
				}
			}

			_current_card_ability_skill = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );

			_weeklyRankingPreviewId = BitConverter.ToUInt64( data, index );
			index += sizeof( UInt64 );

			_eventRankingPreviewId = BitConverter.ToUInt64( data, index );
			index += sizeof( UInt64 );
			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyAbsorbAttributeBit[ i ] = BitConverter.ToUInt16( data, index );
				index += sizeof( UInt16 );
			}
			for( int i = 0; i < 4; ++i )
			{
				_battleData.enemyAiCommonCounters[ i ] = BitConverter.ToInt16( data, index );
				index += sizeof( Int16 );
			}
			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyAiTakeDamageAttributeBit[ i ] = data[ index ];
				++index;
			}
			// バトルデータのバージョン
			_battleData.version = data[ index ];
			++index;

			// ターンゲージ系の処理
			_battleData.playerJobChangeChargeTurn = data[ index ];
			++index;

			_battleData.playerJobChangeThroughTurn = data[ index ];
			++index;

			for( int i = 0; i < _battleData.subCardAbilityChargeTurns.Length; ++i )
			{
				_battleData.subCardAbilityChargeTurns[ i ] = (SByte)data[ index ];
				++index;
			}
			for( int i = 0; i < _battleData.subCardAbilityUseCounts.Length; ++i )
			{
				_battleData.subCardAbilityUseCounts[ i ] = BitConverter.ToUInt16( data, index );
				index += sizeof( UInt16 );
			}
			_battleData.prevUseCardAbilityAttributeBit = BitConverter.ToUInt16( data, index );
			index += sizeof( UInt16 );

			_current_ability_point_sub = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );
			_battleData.fairyHour = BitConverter.ToBoolean( data, index );
			++index;
			_current_job = BitConverter.ToUInt32( data, index );
			index += sizeof( UInt32 );
			// The debuff counts are single bytes in an 8 by STORY_FLAG_MAX grid, read row by row
			// like the other grids.
			for( int i = 0; i < 8; ++i )
			{
				for( int j = 0; j < STORY_FLAG_MAX; ++j )
				{
					_battleData.enemyDebuffInvalidCounts[ i, j ] = data[ index ];
					++index;
				}
			}

			// A second set of player status-effect arrays, read in the same ids, turns, states,
			// params grouping as the first set.
			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectIds2[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectTurns2[ i ] = (SByte)data[ index ];
				++index;
			}

			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectStates2[ i ] = data[ index ];
				++index;
			}

			for( int i = 0; i < STORY_FLAG_MAX; ++i )
			{
				_battleData.statusEffectParams2[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			// The pad fields mix one-, two- and four-byte widths, and each step matches the type
			// read: padDamageRate advances four bytes while padCombo advances one.
			_battleData.padCombo = data[ index ];
			++index;
			_battleData.padDamageRate = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_battleData.padDamageType = data[ index ];
			++index;
			_battleData.padUseElementBonusCount = BitConverter.ToUInt16( data, index );
			index += sizeof( UInt16 );
			_battleData.padComboBonusCount = data[ index ];
			++index;
			_battleData.padComboTurn = data[ index ];
			++index;

			// The current and next element influence have the same shape: a signed turn byte, a
			// signed attribute byte and a float rate, six bytes each.
			_battleData.elementInfluenceTurn = (SByte)data[ index ];
			++index;
			_battleData.elementInfluenceAttribute = (SByte)data[ index ];
			++index;
			_battleData.elementInfluenceRate = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_battleData.elementInfluenceTurnNext = (SByte)data[ index ];
			++index;
			_battleData.elementInfluenceAttributeNext = (SByte)data[ index ];
			++index;
			_battleData.elementInfluenceRateNext = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			for( int i = 0; i < 8; ++i )
			{
				_battleData.enemyVisibleGroupNodeBits[ i ] = BitConverter.ToUInt32( data, index );
				index += sizeof( UInt32 );
			}

			for( int i = 0; i < 3; ++i )
			{
				_battleData.playerRevengeDamages[ i ] = BitConverter.ToInt32( data, index );
				index += sizeof( Int32 );
			}

			// This is the last block read, so the record's size is the sum of every step above;
			// any bytes after it are ignored.
			for( int i = 0; i < 8; ++i )
			{
				for( int j = 0; j < 8; ++j )
				{
					_battleData.enemyAiCounters2[ i, j ] = BitConverter.ToInt32( data, index );
					index += sizeof( Int32 );
				}
			}
		}

		/// <summary>
		/// Packs the settings record into a fresh, zero-filled buffer of WARE_HOUSE_CARD_INFO_MAX
		/// bytes. Each value is serialised with BitConverter.GetBytes and copied at the running
		/// index. The index step after each copy must equal the width written, and the order must
		/// match LoadClientSaveData2 field for field.
		/// </summary>
		public byte[] SaveClientSaveData2()
		{
			int index = 0;
			byte[] saveData = new byte[ WARE_HOUSE_CARD_INFO_MAX ];

			// GetBytes of a bool yields a single byte (1 or 0), which is why boolean fields
			// advance the index by one.
			byte[] value = BitConverter.GetBytes( _accountLogin );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _mainMenuSwitch );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _bgmVolume );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( Single );

			value = BitConverter.GetBytes( _seVolume );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( Single );

			value = BitConverter.GetBytes( _voiceVolume );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( Single );

			value = BitConverter.GetBytes( _autoMailKeep );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _battleCameraVrtRotReverse );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _battleCameraHrzRotReverse );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _resource_high );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _resource_confirm );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _rare_card_confirm );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _weapon_confirm );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _job_confirm );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			// This value is read through the static Instance rather than through this object, then
			// written as two bytes.
			value = BitConverter.GetBytes( Instance._lastDay );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( UInt16 );

			value = BitConverter.GetBytes( _disable_message );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _ecology_enable );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _reso_scale );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( Single );

			value = BitConverter.GetBytes( _ecology_enable2 );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;
			value = BitConverter.GetBytes( _story_level );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( UInt16 );
			value = BitConverter.GetBytes( _lobi_job );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( UInt16 );
			value = BitConverter.GetBytes( _lobi_score );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( UInt16 );
			value = BitConverter.GetBytes( _lobi_selfMic );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;
			value = BitConverter.GetBytes( _lobi_selfCamera );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _battle_fast );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;
			value = BitConverter.GetBytes( _battle_auto_type );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			index += sizeof( UInt16 );

			value = BitConverter.GetBytes( _job_change_confirm );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;
			value = BitConverter.GetBytes( _auto_job_change );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			// 汗は常に隠すからいらなくなった…互換のため残しておく
			value = BitConverter.GetBytes( _hide_hand_kerchief );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _disable_comp_direction );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _quick_select_battle );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			// inクラス対応しているので
			if( !string.IsNullOrEmpty( _lang_select ) )
			{
				// The language code occupies a fixed four-byte slot, and the index advances by
				// four even when the string is null or empty, leaving those bytes zero. A
				// two-letter code such as "en" fills two bytes and leaves two zero bytes for the
				// loader to trim.
				value = System.Text.Encoding.ASCII.GetBytes( _lang_select );
				Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			}
			index += 4;

			// inクラス対応しているので
			if( !string.IsNullOrEmpty( _voice_select ) )
			{
				// This uses the same fixed four-byte slot and zero padding as the language code
				// above.
				value = System.Text.Encoding.ASCII.GetBytes( _voice_select );
				Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			}
			index += 4;

			value = BitConverter.GetBytes( _pay_stamina );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _auto_job_ability );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			value = BitConverter.GetBytes( _disable_sound );
			Buffer.BlockCopy( value, 0, saveData, index, value.Length );
			++index;

			// The whole buffer is returned without trimming to index, so its length is always
			// WARE_HOUSE_CARD_INFO_MAX, however many bytes were written.
			return saveData;
		}

		/// <summary>
		/// Reads the settings record in the same order and widths that SaveClientSaveData2 wrote,
		/// then calls onClientSaveData2Loaded. Like the battle loader, it does no length check and
		/// throws if the buffer ends early.
		/// </summary>
		public void LoadClientSaveData2( byte[] data )
		{
			int index = 0;
			_accountLogin = BitConverter.ToBoolean( data, index );
			++index;
			_mainMenuSwitch = BitConverter.ToBoolean( data, index );
			++index;

			_bgmVolume = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_seVolume = BitConverter.ToSingle( data, index );
			index += sizeof( Single );
			_voiceVolume = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			_autoMailKeep = BitConverter.ToBoolean( data, index );
			++index;

			_battleCameraVrtRotReverse = BitConverter.ToBoolean( data, index );
			++index;

			_battleCameraHrzRotReverse = BitConverter.ToBoolean( data, index );
			++index;

			_resource_high = BitConverter.ToBoolean( data, index );
			++index;

			_resource_confirm = BitConverter.ToBoolean( data, index );
			++index;

			_rare_card_confirm = BitConverter.ToBoolean( data, index );
			++index;

			_weapon_confirm = BitConverter.ToBoolean( data, index );
			++index;

			_job_confirm = BitConverter.ToBoolean( data, index );
			++index;

			//DayStartOfWeekDayとして、weekday(0:日曜～6:土曜)が格納される
			_last_day = BitConverter.ToUInt16( data, index );
			index += sizeof( UInt16 );

			_disable_message = BitConverter.ToBoolean( data, index );
			++index;

			_ecology_enable = BitConverter.ToBoolean( data, index );
			++index;

			_reso_scale = BitConverter.ToSingle( data, index );
			index += sizeof( Single );

			_ecology_enable2 = BitConverter.ToBoolean( data, index );
			++index;
			_story_level = BitConverter.ToUInt16( data, index );
			index += sizeof( UInt16 );
			_lobi_job = BitConverter.ToUInt16( data, index );
			index += sizeof( UInt16 );
			_lobi_score = BitConverter.ToUInt16( data, index );
			index += sizeof( UInt16 );
			_lobi_selfMic = BitConverter.ToBoolean( data, index );
			++index;
			_lobi_selfCamera = BitConverter.ToBoolean( data, index );
			++index;

			_battle_fast = BitConverter.ToBoolean( data, index );
			++index;
			_battle_auto_type = BitConverter.ToUInt16( data, index );
			index += sizeof( UInt16 );

			_job_change_confirm = BitConverter.ToBoolean( data, index );
			++index;

			_auto_job_change = BitConverter.ToBoolean( data, index );
			++index;
			// 汗は常に隠すからいらなくなった…互換のため残しておく
			_hide_hand_kerchief = BitConverter.ToBoolean( data, index );
			++index;

			_disable_comp_direction = BitConverter.ToBoolean( data, index );
			++index;

			_quick_select_battle = BitConverter.ToBoolean( data, index );
			++index;

			// The four-byte slot may carry zero padding, so a stored "en" arrives as "en" plus two
			// '\0' characters until the TrimEnd below removes them.
			_lang_select = System.Text.Encoding.ASCII.GetString( data, index, 4 );
			// TrimEndしないと二回目以降正しい値が取れない
			_lang_select = _lang_select.TrimEnd( new char[ 1 ] );
			index += 4;

			_voice_select = System.Text.Encoding.ASCII.GetString( data, index, 4 );
			// TrimEndしないと二回目以降正しい値が取れない
			_voice_select = _voice_select.TrimEnd( new char[ 1 ] );
			index += 4;

			_pay_stamina = BitConverter.ToBoolean( data, index );
			++index;

			_auto_job_ability = BitConverter.ToBoolean( data, index );
			++index;

			_disable_sound = BitConverter.ToBoolean( data, index );
			++index;

			// Only the first settings load copies _disable_sound into _disable_sound_stock; once
			// _disable_sound_stock_write is set, later loads leave the stock value unchanged.
			if( !_disable_sound_stock_write )
			{
				_disable_sound_stock_write = true;
				_disable_sound_stock = _disable_sound;
			}

			onClientSaveData2Loaded();
		}

		/// <summary>
		/// execClientSaveData2 calls this after a successful settings load, so the GUI manager
		/// reloads its config once the settings fields are set.
		/// </summary>
		public void LoadedSystemSaveData()
		{
			Ixrelin.Gui.GuiManager.Instance.LoadConfigData();
		}

		/// <summary>
		/// クライアントセーブデータが読み込まれた直後に実施されるメソッド。
		/// LoadClientSaveData2 の中ではフックできないので、ここを使う。
		/// </summary>
		private void onClientSaveData2Loaded()
		{
			//ロード時にvolume設定
			Ixrelin.Sound.Api.SetBgmVolume( _bgmVolume, 0, true );
			Ixrelin.Sound.Api.SetSeVolume( _seVolume, 0, true );
			Ixrelin.Sound.Api.SetVoiceVolume( _voiceVolume, 0, true );

			// 自動ソーシャル連携を行う
			Ixrelin.Common.Api.SocialAutoConnect();
		}

		/// <summary>
		/// Worker-thread body for both save files. The tag must be a ThreadExecClientSaveDataArg,
		/// whose name selects the file as data path + name + platform name + ".dat". On load it
		/// fills arg.data, leaving it null when no file exists or decryption throws; on save it
		/// replaces arg.data with the encrypted bytes before writing. Results pass back only
		/// through arg, so callers must wait for the thread command to finish before reading it.
		/// </summary>
		public static void ThreadExecClientSaveData( object tag )
		{
			ThreadExecClientSaveDataArg arg = tag as ThreadExecClientSaveDataArg;
			if( arg.load )
			{
				string path = Ixrelin.App.Api.GetDataPath() + arg.name + Ixrelin.App.Api.GetPlatoformName() + ".dat";
				// ベックアップがあるならそちらを読み込む
				string bak_path = Ixrelin.App.Api.GetDataPath() + arg.name + Ixrelin.App.Api.GetPlatoformName() + ".dat_bak";

				// The backup is read in preference to the main file whenever it exists. Within
				// this code, a backup survives only when a save stops after moving the old file
				// aside and before the final delete, so it holds the file as it was before that
				// save began.
				if( System.IO.File.Exists( bak_path ) )
				{
					arg.data = System.IO.File.ReadAllBytes( bak_path );
				}
				else
				{
					if( System.IO.File.Exists( path ) )
					{
						arg.data = System.IO.File.ReadAllBytes( path );
					}
				}
				if( arg.data != null )
				{
					// データの破損時は null にする
					try
					{
						// Any exception from Decrypt is swallowed here, and the coroutines treat
						// the resulting null as no saved data and skip applying it.
						arg.data = Ixrelin.App.Api.Decrypt( arg.data );
					}
					catch
					{
						arg.data = null;
					}
				}
			}
			else
			{
				string path = Ixrelin.App.Api.GetDataPath() + arg.name + Ixrelin.App.Api.GetPlatoformName() + ".dat";

				// Save sequence: delete any stale backup, move the current file to path + "_bak"
				// (the same ".dat_bak" name the loader checks), write the new file, then delete
				// the backup. If the process stops mid-write, the moved copy remains for the next
				// load.
				if( System.IO.File.Exists( path ) )
				{
					// 古いバックアップを消しておく
					if( System.IO.File.Exists( path + "_bak" ) )
					{
						System.IO.File.Delete( path + "_bak" );
					}

					// 保存前に退避
					System.IO.File.Move( path, path + "_bak" );
				}

				// arg.data is overwritten with the encrypted bytes, so once the command finishes
				// the caller's arg no longer holds the plain buffer.
				arg.data = Ixrelin.App.Api.Encrypt( arg.data );

				System.IO.File.WriteAllBytes( path, arg.data );

				// 古いバックアップを消しておく
				if( System.IO.File.Exists( path + "_bak" ) )
				{
					System.IO.File.Delete( path + "_bak" );
				}
			}
		}

		/// <summary>
		/// Coroutine for the "client" file, where the tag is a boxed bool: true means load, false
		/// means save. It does nothing while Ixrelin.Zone.Api reports a return to title. Either way
		/// the file work is queued as a thread command, and the coroutine yields one frame at a
		/// time until IsExistThreadCommand reports the command gone.
		/// </summary>
		public static IEnumerator execClientSaveData( object tag )
		{
			//アプリ終了中なら、ファイル処理は実行しない
			if( Ixrelin.Zone.Api.IsReturnToTitle() )
			{
				yield break;
			}
			bool load = (bool)tag;
			if( !load )
			{
				// Serialisation happens here, before queuing, so the worker thread receives a
				// finished byte array.
				byte[] data = Instance.SaveClientSaveData();

				ThreadExecClientSaveDataArg arg = new ThreadExecClientSaveDataArg();
				arg.data = data;
				arg.load = false;
				arg.name = "client";
				uint sid = Ixrelin.App.Api.AddThreadCommand(
								new Ixrelin.App.ThreadCommandManager.ThreadCommandCallBack( ThreadExecClientSaveData ),
								arg
								);
				while( Ixrelin.App.Api.IsExistThreadCommand( sid ) )
				{
					yield return null;
				}
			}
			else
			{
				ThreadExecClientSaveDataArg arg = new ThreadExecClientSaveDataArg();
				arg.data = null;
				arg.load = true;
				arg.name = "client";
				uint sid = Ixrelin.App.Api.AddThreadCommand(
								   new Ixrelin.App.ThreadCommandManager.ThreadCommandCallBack( ThreadExecClientSaveData ),
								   arg
								   );
				while( Ixrelin.App.Api.IsExistThreadCommand( sid ) )
				{
					yield return null;
				}

				// The data is applied here in the coroutine, not on the worker, and only when a
				// file was found and decrypted; a null result leaves the current state untouched.
				if( arg.data != null )
				{
					Instance.LoadClientSaveData( arg.data );
				}
			}

			yield return null;
		}

		/// <summary>
		/// Follows the same flow as execClientSaveData, but for the "client2" settings file and
		/// with one extra step after a load.
		/// </summary>
		public static IEnumerator execClientSaveData2( object tag )
		{
			//アプリ終了中なら、ファイル処理は実行しない
			if( Ixrelin.Zone.Api.IsReturnToTitle() )
			{
				yield break;
			}
			bool load = (bool)tag;
			if( !load )
			{
				byte[] data = Instance.SaveClientSaveData2();

				ThreadExecClientSaveDataArg arg = new ThreadExecClientSaveDataArg();
				arg.data = data;
				arg.load = false;
				arg.name = "client2";
				uint sid = Ixrelin.App.Api.AddThreadCommand(
								   new Ixrelin.App.ThreadCommandManager.ThreadCommandCallBack( ThreadExecClientSaveData ),
								   arg
								   );
				while( Ixrelin.App.Api.IsExistThreadCommand( sid ) )
				{
					yield return null;
				}
			}
			else
			{
				ThreadExecClientSaveDataArg arg = new ThreadExecClientSaveDataArg();
				arg.data = null;
				arg.load = true;
				arg.name = "client2";
				uint sid = Ixrelin.App.Api.AddThreadCommand(
								   new Ixrelin.App.ThreadCommandManager.ThreadCommandCallBack( ThreadExecClientSaveData ),
								   arg
								   );
				while( Ixrelin.App.Api.IsExistThreadCommand( sid ) )
				{
					yield return null;
				}

				if( arg.data != null )
				{
					// LoadedSystemSaveData runs only after LoadClientSaveData2 has set the
					// settings fields, and only when data was loaded.
					Instance.LoadClientSaveData2( arg.data );
					Instance.LoadedSystemSaveData();
				}
			}

			yield return null;
		}

		/// <summary>
		/// Builds the stone experience tables once, using _lastLevel &lt; 0 to mark them as not yet
		/// built. It reads resident integers named colorStoneLimit0, colorStoneLimit1 and so on
		/// until one comes back as -1, storing each as that level's step and counting them into
		/// _lastLevel. It then fills _totalStoneExp with running sums: steps 10, 20, 30 give
		/// _lastLevel 3 and totals [10, 30, 60].
		/// </summary>
		private void _initStoneExperience()
		{
			if( _lastLevel < 0 )
			{
				_lastLevel = 0;
				while( true )
				{
					string stname = "colorStoneLimit" + _lastLevel.ToString();
					int exp = Ixrelin.DataSheet.Api.GetResidentInteger( stname, -1 );
					if( exp == -1 )
					{
						break;
					}
					_nextLevelStoneExp.Add( exp );
					++_lastLevel;
				}

				int t = 0;
				for( int i = 0; i < _lastLevel; ++i )
				{
					t += _nextLevelStoneExp[ i ];
					_totalStoneExp.Add( t );
				}
			}
		}

		/// <summary>
		/// lvから値を取れるが LastLevelの場合補正値を含まないので注意
		/// </summary>
		public int getNextLevelStoneExperience( int level )
		{
			_initStoneExperience();
			if( level < _lastLevel )
			{
				return _nextLevelStoneExp[ level ];
			}
			return _nextLevelStoneExp[ _nextLevelStoneExp.Count - 1 ];
		}

		/// <summary>
		/// lvから値を取れるが LastLevelの場合補正値を含まないので注意
		/// </summary>
		public int getTotalStoneExperience( int level )
		{
			_initStoneExperience();
			if( level < _lastLevel )
			{
				return _totalStoneExp[ level ];
			}
			else
			{
				int lv = level - _lastLevel + 1;
				return (_totalStoneExp[ _totalStoneExp.Count - 1 ] + _nextLevelStoneExp[ _nextLevelStoneExp.Count - 1 ] * lv);
			}
		}

		/// <summary>
		/// These IManager hooks do no work here; Update is the only one that does anything.
		/// </summary>
		public void Init()
		{
		}

		public void Final()
		{
		}

		/// <summary>
		/// Forwards the frame tick to the eight held managers in a fixed order; each must already
		/// be assigned, or the call throws.
		/// </summary>
		public void Update()
		{
			partyManager.Update();
			partyManager2.Update();
			partyManager3.Update();
			partyManager4.Update();
			subpartyManager.Update();
			menuPlayerManager.Update();
			freindPlayerManager1.Update();
			freindPlayerManager2.Update();
		}

		public void UpdateEnd()
		{
		}

		public void LateUpdate()
		{
		}

		public void LateUpdateEnd()
		{
		}

		/// <summary>
		/// A plain string holder with no behaviour.
		/// </summary>
		public class InfomationItem
		{
			public string sBillBoard;
			public string sTitle;
			public string spriteName;
			public string textId;
		}

		public class ItemLabel
		{
			public string name;
			public string sLable;
			public string imageType;
			public string atlasName;
		}

		public partial class MailItem
		{
			public UInt32 index;

			public string sItemOverrideName = string.Empty;
			public string sTitle;
			public string sSentence;

			public UInt64 receiveTime;

			public string sItem;
			public Int32 itemCount;

			public Int32 itemPrice;
			public Int32 itemPriceType;
			public bool onceItem;
			public bool showOnceText;
			public bool received;
			public bool termItem;
			public Int32 receivedItem;

			public UInt64 arg0;
			public UInt64 arg1;

			/// <summary>
			/// Builds the purchase confirmation text by choosing a GUI text template and formatting
			/// it with digit strings. The "iPleiadesPass" item is checked first and uses
			/// "$buy_item_011"; otherwise itemPriceType 0 uses "$buy_item_003". Both of these show
			/// the price, the item name and the MagicStone balance. Any other price type is
			/// compared against the Gill balance instead.
			/// </summary>
			public string getBuyShopText( int price )
			{
				if( sItem == "iPleiadesPass" )
				{
					string name = Gui.Util.GetPresentString( this );
					return string.Format(
							Gui.Util.GetGuiText( "$buy_item_011" ).GetText(),
								Gui.Util.GetDigitString( price ),
							   name,
							   Gui.Util.GetDigitString( Api.GetParameter( ParameterType.MagicStone ) )
							);
				}
				else if( itemPriceType == 0 )
				{
					string name = Gui.Util.GetPresentString( this );
					return string.Format(
							Gui.Util.GetGuiText( "$buy_item_003" ).GetText(),
								Gui.Util.GetDigitString( price ),
							   name,
							   Gui.Util.GetDigitString( Api.GetParameter( ParameterType.MagicStone ) )
							);
				}
				else
				{
					string name = Gui.Util.GetPresentString( this );
					// When the price exceeds the Gill balance, "$buy_item_015" is used, with the
					// name first and then price and balance, an order unlike the other templates.
					// A price of 500 with 300 Gill picks this branch, while exactly 500 Gill falls
					// through to "$buy_item_013".
					if( price > Api.GetParameter( ParameterType.Gill ) )
					{
						return string.Format(
								Gui.Util.GetGuiText( "$buy_item_015" ).GetText(),
								 name,
							   Gui.Util.GetDigitString( price ),
							   Gui.Util.GetDigitString( Api.GetParameter( ParameterType.Gill ) )
							);
					}
					return string.Format(
							Gui.Util.GetGuiText( "$buy_item_013" ).GetText(),
								Gui.Util.GetDigitString( price ),
							   name,
							   Gui.Util.GetDigitString( Api.GetParameter( ParameterType.Gill ) )
							);
				}
			}
		}
	}
}
