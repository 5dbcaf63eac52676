/*
 * Decodes the binary save-data block sent by the server into the many fields of the DbManager
 * singleton, then rebuilds the client state that depends on them. Every field is read in a fixed
 * order from one running offset, and each read is followed by advancing that offset by the field's
 * width, so the order of the statements is the wire layout itself: moving, adding or dropping a
 * read shifts every later field. Three early checks (format version, app version, maintenance) can
 * end the call after only the version has been stored. After the raw fields, it builds card and
 * job-card lists, region-clear counts, hash snapshots and the region and temporary sub-blocks.
 * Last, it refreshes the field, GUI and notification state.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Field;
using Ixrelin.DataSheet;
using System.Linq;
using System.Text;
using System;

namespace Ixrelin.Db{
    /// <summary>
    /// ゲーム起動時からのセーブデータ管理を行います
    /// </summary>
    public partial class DbManager : IManager
    {
        /// <summary>
        /// Parses one server save blob in place; nothing is returned, and every result lands in
        /// DbManager fields. Multi-byte values go through BitConverter, so they are taken in the
        /// host's byte order. If the buffer is shorter than the layout, BitConverter or array
        /// indexing throws part-way through, and the fields read up to that point keep their new
        /// values. Several fields are only overwritten when the wire value is nonzero or when game
        /// state allows it, so some values from an earlier call can survive a later one.
        /// </summary>
        public void ServerToClientServerSaveData( byte[] data )
        {
            // The blob does not start at index 0; the network layer supplies where the save data
            // begins inside the received buffer.
            int offset = Network.Api.GetServerSaveDataOffset();
            // The version is stored before it is checked, so after a rejected blob
            // _saveDataVersion still holds the rejected value while every other field keeps its
            // previous contents.
            _saveDataVersion = BitConverter.ToInt16( data, offset ); offset += 2;
            // Only format 7 is accepted; any other value stops parsing before any further field is
            // touched.
            if ( _saveDataVersion != 7 )
            {
                return;
            }
            // When app checking is on, the installed version and the server's reported app version
            // are both turned into comparable numbers; if the installed one is lower, the blob is
            // ignored. An equal or higher installed version continues.
            if ( App.Api.IsCheckApp() && App.Api.GetVersionValue( App.Api.GetVersion() ) < App.Api.GetVersionValue( Network.Api.GetAppVersion() ) )
            {
                return;
            }
            // Parsing also stops during maintenance, whether the network layer reports it or the
            // "maintenace_term" term string reads "on". The term check runs only once the resident
            // GUI is initialized, because otherwise the term string is not consulted at all.
            if ( Network.Api.IsMaintenance() || ( Ixrelin.Script.Resident.InitedGuiInstance() && App.Api.GetTermString( "maintenace_term", null ) == "on" ) )
            {
                return;
            }

            _selectRegion = BitConverter.ToInt16( data, offset ); offset += 2;
            // Runs straight after the region is read, so the region name is rebuilt from the new
            // value before anything else uses it.
            UpdateRegionName();
            _stamina = BitConverter.ToInt32( data, offset ); offset += 4;
            _serviceMagicStone = BitConverter.ToUInt32( data, offset ); offset += 4;

			_worldFlag = BitConverter.ToUInt32( data, offset ); offset += 4;
			// Bit 0 of the world flag turns off field actors on the application layer. When the
			// bit is clear, nothing here turns them back on.
			if( (_worldFlag & 1u) != 0 ) {
				App.Api.SetActiveFieldActors( App.Api.ActiveFieldActorsLayer.Application, false );
			}
            // Four offsets into the same buffer are kept for other code. The temporary-data offset
            // is also used further down to decide whether an optional fairy block is present.
            _regionSaveDataOffset = BitConverter.ToUInt32( data, offset ); offset += 4;
			_temporarySaveDataOffset = BitConverter.ToUInt32( data, offset ); offset += 4;
			_debugSaveDataOffset = BitConverter.ToUInt32( data, offset ); offset += 4;
			_saveDataEndOffset = BitConverter.ToUInt32( data, offset ); offset += 4;

			_staminaDecTime = BitConverter.ToUInt64( data, offset ); offset += 8;
            // In trial mode the stamina time just read is discarded and set to 0. The 8 bytes have
            // already been consumed, so the layout stays aligned.
            if ( App.Api.IsTrialMode() )
            {
                _staminaDecTime = 0;
            }
            
            _serverProgramVersion = BitConverter.ToUInt16( data, offset ); offset += 2;
			_serverDataVersion = BitConverter.ToUInt16( data, offset ); offset += 2;

			_level = BitConverter.ToInt32( data, offset ); offset += 4;
            _staminaMax = BitConverter.ToInt32( data, offset ); offset += 4;
            _experience = BitConverter.ToUInt32( data, offset ); offset += 4;
            _hp = BitConverter.ToUInt32( data, offset ); offset += 4;
            _gill = BitConverter.ToUInt32( data, offset ); offset += 4;
            // A nonzero login-bonus result is copied into the stock field and raises the
            // daily-mission result flag. A zero leaves both untouched, so a pending result from an
            // earlier call is not cleared by a later blob.
            _loginBonusResult = data[offset]; offset++;
            if ( _loginBonusResult != 0 )
            {
                _loginBonusResultStock = _loginBonusResult;
                _dailyMissionResult = true;
            }

            _supportCardMax = data[offset]; offset++;
            _commitCardMax = BitConverter.ToUInt16( data, offset ); offset += 2;
            _cardMax = BitConverter.ToUInt16( data, offset ); offset += 2;
            _currentCardDeck = BitConverter.ToUInt16( data, offset ); offset += 2;
            _cardDeckMax = BitConverter.ToUInt16( data, offset ); offset += 2;
            _codeResult = BitConverter.ToUInt16( data, offset ); offset += 2;
            _jobLevel = BitConverter.ToUInt16( data, offset ); offset += 2;
            // The wire stores the rental card as index plus one, and the decrement restores the
            // index. Unlike the main deck slots below, a wire 0 is not mapped back to 0
            // afterwards.
            _rentalCard = BitConverter.ToUInt16( data, offset ); offset += 2; _rentalCard--;
            // First group of main deck slots (0–11), stored on the wire as index plus one. A wire
            // 0 wraps to 65535 on the decrement and is then forced to 0. Example: wire 5 gives 4,
            // and wire 0 gives 65535 and then 0, so wire values 0 and 1 both end up as 0.
            for ( int i = 0; i < 12; ++i )
            {
                _mainCardDeck[ i ] = BitConverter.ToUInt16( data, offset ); offset += 2; _mainCardDeck[ i ]--; if ( _mainCardDeck[ i ] == 65535 )
                {
                    _mainCardDeck[ i ] = 0;
                }
            }
            // Four support slots per deck for decks 0–11, each stored as index plus one. Unlike
            // the main slots, these are decremented without the 65535 check, so an empty wire slot
            // keeps the wrapped value.
            for ( int i = 0; i < 12; ++i )
            {
                _supportCardDeck[ i, 0 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i, 0 ]--;
                _supportCardDeck[ i, 1 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i, 1 ]--;
                _supportCardDeck[ i, 2 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i, 2 ]--;
                _supportCardDeck[ i, 3 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i, 3 ]--;
            }
            // The equipment array is filled from several separate wire blocks. This block and the
            // next fill indices 0–11 and 36–47. Later blocks fill 12–23, 48–59, the party-slot
            // range and 60–71.
            for ( int i = 0; i < 12; ++i )
            {
                _selectEquipment[ i ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }
            for ( int i = 0; i < 12; ++i )
            {
                _selectEquipment[ 36 + i ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }

            // Two fixed 8-byte ASCII fields whose trailing NUL padding is trimmed. On the wire,
            // equipment2 comes before equipment1.
            _equipment2 = Encoding.ASCII.GetString( data, offset, 8 ); _equipment2 = _equipment2.TrimEnd( '\0' ); offset += 8;
            _equipment1 = Encoding.ASCII.GetString( data, offset, 8 ); _equipment1 = _equipment1.TrimEnd( '\0' ); offset += 8;

            // Fills only the first QUEST_MASK_MAX words of the card table. The second half is read
            // much later in the blob.
            for ( int i = 0; i < QUEST_MASK_MAX; ++i )
            {
                _cardTable[ i ] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }

            // The list is cleared first so that repeated calls rebuild it rather than append to
            // it.
            _jobCardList.Clear();

            for ( int i = 0; i < JOB_CARD_INFO_MAX; ++i )
            {
                // SetupJobCardInfo decodes one record into the existing _jobCardInfo element and
                // returns the offset just past it; that element objects are reused between calls.
                // A negative local_index marks an unused slot, which stays in the array but is
                // kept out of _jobCardList.
                offset = SetupJobCardInfo( data, offset, _jobCardInfo[ i ] );
                if ( _jobCardInfo[ i ].local_index >= 0 )
                {
                    _jobCardList.Add( _jobCardInfo[ i ] );
                }
            }

			// Both collections are emptied and all 1024 CardInfo objects are freshly allocated, so
			// any reference kept from an earlier call still points at the old objects.
			_card_dec.Clear(); _cardList.Clear();
			_cardInfo = new CardInfo[ 1024 ];

            for ( int i = 0; i < 1024; ++i )
            {
                _cardInfo[ i ] = new CardInfo();

                // The same pattern as the job cards: SetupCardInfo consumes one record and returns
                // the advanced offset, and only slots with local_index >= 0 enter _cardList.
                offset = SetupCardInfo( data, offset, _cardInfo[ i ] );
                if ( _cardInfo[ i ].local_index >= 0 )
                {
                    _cardList.Add( _cardInfo[ i ] );
                    var card = _cardInfo[ i ].getCard();
                    // A card whose sheet data cannot be found stays in _cardList but is left out
                    // of the grouping below.
                    if ( card == null )
                    {
                        continue;
                    }
                    // Only cards whose sheet value GetValueSbyte8 equals 4 are grouped by
                    // card_name in _card_dec, and only those have their ability_level reset to 0.
                    if ( card.GetValueSbyte8() != 4 )
                    {
                        continue;
                    }
                    // The first card of a name creates its list; later cards of the same name are
                    // appended. So three owned copies of one name give one key holding a list of
                    // three.
                    if ( !_card_dec.ContainsKey( _cardInfo[ i ].card_name ) )
                    {
                        var array = new List<CardInfo>();
                        array.Add( _cardInfo[ i ] );
                        _card_dec.Add( _cardInfo[ i ].card_name, array );
                    }
                    else
                    {
                        _card_dec[ _cardInfo[ i ].card_name ].Add( _cardInfo[ i ] );
                    }
					_cardInfo[ i ].ability_level = 0;
                }
            }

            // Runs after _cardList and _card_dec are rebuilt, so the material info is derived from
            // this blob's cards.
            UpdateMaterialCardInfo();

            _power = BitConverter.ToUInt32( data, offset ); offset += 4;
            _pierce = BitConverter.ToUInt32( data, offset ); offset += 4;
            _link = BitConverter.ToUInt32( data, offset ); offset += 4;
            _critical = BitConverter.ToUInt32( data, offset ); offset += 4;
            _speed = BitConverter.ToUInt32( data, offset ); offset += 4;
            _guard = BitConverter.ToUInt32( data, offset ); offset += 4;

            _sabo_count = data[offset]; offset++;
            _battleResult = data[offset]; offset++;

            _commitJobCardMax = BitConverter.ToUInt16( data, offset ); offset += 2;
            _commitJobCardShowMax = _commitJobCardMax;

            _jobAttribute = data[offset]; offset++;
            // One byte after the job attribute is skipped without being read.
            offset++;
            _server_error = data[offset]; offset++;
            _mailCount = data[offset]; offset++;
            _managed_version = BitConverter.ToUInt16( data, offset ); offset += 2;
            _tutorial_step = BitConverter.ToUInt16( data, offset ); offset += 2;
            // Skips the 2-byte field named in the comment, then another 2 bytes before the connect
            // identifier.
            offset += 2; // TDiv_32

            offset += 2;
            _serverConnectIdentifier = BitConverter.ToUInt32( data, offset ); offset += 4;

            _birthday_year = BitConverter.ToUInt16( data, offset ); offset += 2;
            _birthday_month = BitConverter.ToUInt16( data, offset ); offset += 2;

            // Only the first of four consecutive floats is kept; the other three are skipped, 4
            // bytes each.
            _cardExpScale = BitConverter.ToSingle( data, offset ); offset += 4;
            offset += 4; // float, option_exp_scale
            offset += 4; // float, gill_draw_scale
            offset += 4; // float, option_gill_scale

            // Ten gacha result words are read one after another into slots 0–9.
            _gachaResult[ 0 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 1 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 2 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 3 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 4 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 5 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 6 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 7 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 8 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _gachaResult[ 9 ] = BitConverter.ToUInt16( data, offset ); offset += 2;

            _experience_reserve = BitConverter.ToInt32( data, offset ); offset += 4;
			// The update time is taken only when no battle is running and the party is not ready.
			// Otherwise its 8 bytes are skipped and the previous value stays, which keeps it
			// stable during party play while the offset stays aligned.
			if( !Party.PartyManager.Instance.exec_battle && !Party.Api.IsReadyParty() ) {
				_updateDecTime = BitConverter.ToUInt64( data, offset ); offset += 8;
			} else {
				offset += 8;
			}

            _colorStone = BitConverter.ToUInt32( data, offset ); offset += 4;

            _licene_count = BitConverter.ToUInt16( data, offset ); offset += 2;
            var licene_mask = BitConverter.ToUInt16( data, offset ); offset += 2;
			// License bits accumulate: the wire mask is ORed in and never cleared here. Example: a
			// stored 0x0001 and a wire 0x0004 give 0x0005.
			if( licene_mask != 0 ) {
				_licene_resoult |= licene_mask;
			}
            _licene_time = BitConverter.ToUInt64( data, offset ); offset += 8;

            _magicStone[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _magicStone[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _magicStone[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _magicStone[3] = BitConverter.ToUInt32( data, offset ); offset += 4;

            // The device id spans CHALLENGE_REGION_CLEAR_GADGET_MAX bytes of ASCII and is not
            // trimmed, so any NUL padding stays in the string.
            _deviceId = Encoding.ASCII.GetString( data, offset, CHALLENGE_REGION_CLEAR_GADGET_MAX ); offset += CHALLENGE_REGION_CLEAR_GADGET_MAX;

            // The name field is decoded as UTF-8, re-encoded, stripped of every zero byte
            // (embedded or trailing), and decoded again. Two bytes follow the field and are
            // skipped.
            _playerName = Encoding.UTF8.GetString( data, offset, SKILL_MAX ); offset += SKILL_MAX;
            var playerName = Encoding.UTF8.GetBytes( _playerName );
            var saveByte = new List<byte>();
            for ( int i = 0; i < playerName.Length; i++ )
            {
                if ( playerName[i] != 0 )
                {
                    saveByte.Add( playerName[i] );
                }
            }
            _playerName = Encoding.UTF8.GetString( saveByte.ToArray() );
            offset += 2;

            _followCount = data[offset]; offset++;
            _followMax = data[offset]; offset++;
            ushort friendRentalCount = BitConverter.ToUInt16( data, offset ); offset += 2;
            // A zero on the wire leaves the friend rental count as it was, so only nonzero values
            // overwrite it.
            if ( friendRentalCount != 0 )
            {
                _friendRentalCount = friendRentalCount;
            }
            _loginBonusIndex = data[offset]; offset++;
            offset++;
            // STORY_FLAG_MAX bytes become two lowercase hex digits each. Example: bytes 0x0A, 0xFF
            // give "0aff". The loop itself advances the offset past these bytes.
            var userIdStrBuilder = new System.Text.StringBuilder();
            for ( int i = 0; i < STORY_FLAG_MAX; ++i )
            {
                userIdStrBuilder.Append( data[offset].ToString( "x2" ) );
                offset++;
            }
            _bindAccountId = userIdStrBuilder.ToString();
            // After the id bytes, three more blocks of STORY_FLAG_MAX bytes are skipped.
            offset += STORY_FLAG_MAX;

            offset += STORY_FLAG_MAX;
            offset += STORY_FLAG_MAX;
            _service_release_counter = BitConverter.ToUInt16( data, offset );
            // The top bit is masked off, so only 15 bits remain. Example: 0x8005 gives 5.
            _service_release_counter = (ushort)(_service_release_counter & 0x7FFF);
            offset += 2;
            // Any nonzero byte counts as true.
            _buy_specified_gacha = data[offset] != 0 ? true : false; offset++;
            ushort inviteCount = data[offset];
            // Same rule as the rental count: a zero invite count keeps the previous value.
            if ( inviteCount != 0 ) _inviteCount = inviteCount;
            offset++;

            offset += 4; // mst_book_id;

            // The seed is the sum of three bytes at positions 0, 4 and 7 of the user-id block,
            // taken before the offset moves past that block. Its range is 0–765; for example,
            // bytes 10, 20 and 30 give 60.
            _shot_seed = (uint)data[offset] + ( (uint)data[offset + 4] ) + data[offset + 7];
            // Six bytes are hex-encoded into a 12-character user id, then two padding bytes are
            // skipped.
            userIdStrBuilder = new System.Text.StringBuilder();
            for ( int i = 0; i < 6; ++i )
            {
                userIdStrBuilder.Append( data[offset].ToString( "x2" ) );
                offset++;
            }
            _userId = userIdStrBuilder.ToString();
            offset += 2;
			// The item words and time values are parallel arrays indexed by mail slot. The two
			// argument arrays for the same slots come much later in the blob.
			for( int i = 0; i < MAIL_MAX; ++i ) {
				_mailItem[ i ] = BitConverter.ToUInt32( data, offset ); offset += 4;
			}
			for( int i = 0; i < MAIL_MAX; ++i ) {
				_mailTime[ i ] = BitConverter.ToUInt64( data, offset ); offset += 8;
			}

			// _storyFlag holds STORY_FLAG_MAX words here and is a separate array from storyFlag,
			// which is filled later with 256 words.
			for( int i = 0; i < STORY_FLAG_MAX; ++i ) {
				_storyFlag[ i ] = BitConverter.ToUInt32( data, offset ); offset += 4;
			}
            for ( int i = 0; i < 12; ++i )
            {
                achievementMask[i] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }

			_loginBonusMask = BitConverter.ToUInt32( data, offset ); offset += 4;

			_loginBonusId = BitConverter.ToUInt16( data, offset ); offset += 2;
			_lastDay = BitConverter.ToUInt16( data, offset ); offset += 2;
			_loginBonusTime = BitConverter.ToUInt64( data, offset ); offset += 8;

			// Bits 19, 20, 5 and 6 of the world flag read earlier set these four flags. They are
			// only ever set to true here, never cleared, so a flag raised by one blob stays raised
			// after later blobs.
			if( ( _worldFlag & 524288u ) != 0 ) {
				_changeDate = true;
			}
			if( ( _worldFlag & 1048576u ) != 0 ) {
                _changeLoginSheet = true;
			}
			if( ( _worldFlag & 32u ) != 0 ) {
                _changeLoginSheet2 = true;
			}
			if( ( _worldFlag & 64u ) != 0 ) {
				_forceChangeRegion = true;
			}

            dailyMissionType = BitConverter.ToUInt16( data, offset ); offset += 2;
            // The mission mask between the type and the target value is skipped.
            offset += 2; // daily_mission_mask
            dailyMissionTargetValue = BitConverter.ToUInt32( data, offset ); offset += 4;
            var dailyMissionToWorld = BitConverter.ToUInt16( data, offset ); offset += 2;
            // Any nonzero value turns on going to the world map, and zero turns it off, so this
            // setting follows every accepted blob.
            Zone.Api.SetGoToWorldMap( dailyMissionToWorld > 0 ? true : false );
            dailyMissionGetReward = BitConverter.ToUInt16( data, offset ); offset += 2;
            dailyMissionCurrentValue = BitConverter.ToUInt32( data, offset ); offset += 4;

            for (int i = 0; i < 8; ++i)
            {
                _selectSort[i] = data[offset];
                offset++;
            }
            for (int i = 0; i < 8; ++i)
            {
                _selectSortBook[i] = data[offset];
                offset++;
            }

            // End times and region numbers are two parallel arrays of 8, matched by index.
            for ( int i = 0; i < 8; ++i )
            {
                bonusRegionEndTime[i] = BitConverter.ToUInt64( data, offset ); offset += 8;
            }
            for (int i = 0; i < 8; ++i)
            {
                bonusRegionNumber[i] = BitConverter.ToUInt32(data, offset); offset += 4;
            }
            bonusRegionKey = BitConverter.ToUInt32( data, offset ); offset += 4;
            lastWeeklyRankingIndex = BitConverter.ToUInt16( data, offset ); offset += 2;
            lastEventRankingIndex = BitConverter.ToUInt16( data, offset ); offset += 2;
            // The same 8-byte ASCII field format as the equipment names, with trailing NULs
            // trimmed. After it, SKILL_MAX bytes are skipped.
            _fairyId = Encoding.ASCII.GetString( data, offset, 8 ); _fairyId = _fairyId.TrimEnd( '\0' ); offset += 8;
            offset += SKILL_MAX; // mst_file_name;

            debug_timeOffsetSecond = BitConverter.ToUInt32( data, offset ); offset += 4;
            debug_mask = BitConverter.ToUInt32( data, offset ); offset += 4;

            uint card_name = BitConverter.ToUInt32( data, offset ); offset += 4;
            uint level = BitConverter.ToUInt32( data, offset ); offset += 4;
            // A zero card id clears only the name; the level, ability level and skill keep their
            // previous values.
            if ( card_name == 0 )
            {
                Instance._current_card_name = string.Empty;
            }
            else
            {
                // The id is formatted as four zero-padded digits, so 12 becomes "c0012". The level
                // word packs three values: one byte taken from a shift of CARD_DECK_PARTY_SLOT,
                // one byte from a shift of STORY_FLAG_MAX, and the low 16 bits as the skill.
                Instance._current_card_name = "c" + card_name.ToString( "D4" );
                Instance._current_card_level = ( level >> CARD_DECK_PARTY_SLOT ) & 0xFF;
                Instance._current_card_ability_level = ( level >> STORY_FLAG_MAX ) & 0xFF;
                Instance._current_card_ability_skill = ( level >> 0 ) & 0xFFFF;
            }
            // Mission items 0 and 1 with their counts come before an 8-byte gap, and items 2 and 3
            // with their counts come after it.
            offset += 8; // ixrelin::u32 mst_stage_id[2], 今遊んでいるRegion

            dailyMissionItem[0] = BitConverter.ToInt32( data, offset ); offset += 4;
            dailyMissionItem[1] = BitConverter.ToInt32( data, offset ); offset += 4;
            dailyMissionItemCount[0] = BitConverter.ToInt32( data, offset ); offset += 4;
            dailyMissionItemCount[1] = BitConverter.ToInt32( data, offset ); offset += 4;

            offset += 8;
            dailyMissionItem[2] = BitConverter.ToInt32( data, offset ); offset += 4;
            dailyMissionItem[3] = BitConverter.ToInt32( data, offset ); offset += 4;
            dailyMissionItemCount[2] = BitConverter.ToInt32( data, offset ); offset += 4;
            dailyMissionItemCount[3] = BitConverter.ToInt32( data, offset ); offset += 4;

            lastSelectBattleLevelIndex = BitConverter.ToUInt16( data, offset ); offset += 2;
            _inviteReserve = data[offset]; offset++;
            _inviteTotal = data[offset]; offset++;


            awake_ability_index = data[offset]; offset++;
            awake_ability_count = data[offset]; offset++;
            // The direction is not on the wire; it is reset to 0 on every accepted blob.
            awake_ability_direction = 0;
            awake_card_exist = BitConverter.ToUInt16( data, offset ); offset += 2;

            // A 52-byte span is skipped without being read.
            offset += 52;

            var snap_id = BitConverter.ToUInt16( data, offset ); offset += 2;
            // A zero snap id is treated as 1, so the fairy name is never "ef0000". Example: 0
            // gives "ef0001", and 37 gives "ef0037". Four more bytes are skipped after the name.
            if ( snap_id == 0 )
            {
                snap_id = 1;
            }
            _snap_fairy = "ef" + snap_id.ToString( "D4" ); offset += 4;

            // Two bytes of shop mask, then four more skipped bytes.
            _shopMask = BitConverter.ToUInt16( data, offset ); offset += 2; offset += 4;
            
            last_network_time = BitConverter.ToUInt64( data, offset ); offset += 8;
            weekly_ranking_end_time = BitConverter.ToUInt64( data, offset ); offset += 8;

            // Three weapon arrays of 8 words each come back to back. Their "_new" counterparts and
            // the f_weapon arrays appear later in the blob.
            s_weapon[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            k_weapon[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            w_weapon[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            offset += 4; // flag_7_tame_only
            offset += 4; // flag_7_tame_only_check
            strengthen_exp = BitConverter.ToUInt16( data, offset ); offset += 2;
            strengthen_gill = BitConverter.ToUInt16( data, offset ); offset += 2;
            strengthen_seed = BitConverter.ToUInt16( data, offset ); offset += 2;
            offset += 2; // TDiv_27

            int len;
            // Scans at most ITEM_INFO_MAX bytes for the first NUL and decodes only the bytes
            // before it. The offset still advances by the full field width. With no NUL at all,
            // the whole field is decoded.
            for ( len = 0; len < ITEM_INFO_MAX; ++len )
            {
                if ( data[offset + len] == 0 )
                {
                    break;
                }
            }
            _playerComment = Encoding.UTF8.GetString( data, offset, len ); offset += ITEM_INFO_MAX;

            datasheetTime = BitConverter.ToUInt64( data, offset ); offset += 8;
            programBuiltTime = BitConverter.ToUInt64( data, offset ); offset += 8;

            // The last support user id is hex-encoded from 6 bytes like the user id. It is cleared
            // further down if it consists only of '0' characters.
            userIdStrBuilder = new System.Text.StringBuilder();
            for ( int i = 0; i < 6; ++i )
            {
                userIdStrBuilder.Append( data[offset].ToString( "x2" ) );
                offset++;
            }
            lastSupportUserId = userIdStrBuilder.ToString();
            offset += 2;
            offset += 8; // duel_review_time
            // newRegion takes STORY_FLAG_MAX words, followed by two ranking reward times and four
            // pay-money words.
            for ( int i = 0; i < STORY_FLAG_MAX; ++i )
            {
                newRegion[i] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }
            last_weekly_ranking_reward_time = BitConverter.ToUInt64( data, offset ); offset += 8;
            last_event_ranking_reward_time = BitConverter.ToUInt64( data, offset ); offset += 8;
            _payMoney[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _payMoney[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _payMoney[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _payMoney[3] = BitConverter.ToUInt32( data, offset ); offset += 4; // next_pal_donate

            offset += 4; // flag_7_clear_dungeon
            offset += 4; // option_ask_stroke
            offset += 4; // option_landscape
            offset += 4; // option_all_skipped
            // The first filter word packs two values: its low byte goes to slot 0 and its high
            // byte to slot 2, while the second word goes to slot 1 unchanged. Example: 0x0302
            // gives slot 0 = 2 and slot 2 = 3. The book, 2, 3 and underscore filter sets are
            // unpacked the same way.
            _selectFilter[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter[2] = (ushort)( _selectFilter[0] >> 8 );
            _selectFilter[0] = (ushort)( _selectFilter[0] & 0xff );
            _selectFilter[2] = (ushort)( _selectFilter[2] & 0xff );

            _selectFilterBook[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilterBook[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilterBook[2] = (ushort)( _selectFilterBook[0] >> 8 );
            _selectFilterBook[0] = (ushort)( _selectFilterBook[0] & 0xff );
            _selectFilterBook[2] = (ushort)( _selectFilterBook[2] & 0xff );

            // Tickets 0–7 are read here; tickets 8–10 come much later in the blob.
            _ticket[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            // A second comment-sized field is skipped without being read.
            offset += ITEM_INFO_MAX; // comment;

            _colorStones[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _colorStones[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _colorStones[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _colorStones[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _colorStones[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _colorStones[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _colorStones[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _colorStones[7] = BitConverter.ToUInt32( data, offset ); offset += 4;
            
            // The "_new" weapon arrays repeat the s, k, w order of the weapon arrays, 8 words
            // each.
            s_weapon_new[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon_new[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon_new[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon_new[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon_new[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon_new[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon_new[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            s_weapon_new[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            k_weapon_new[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon_new[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon_new[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon_new[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon_new[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon_new[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon_new[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            k_weapon_new[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            w_weapon_new[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon_new[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon_new[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon_new[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon_new[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon_new[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon_new[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            w_weapon_new[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            _fairy_new[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _fairy_new[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _fairy_new[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _fairy_new[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            // The extra fairy words and the _fairy array are read only while the running offset is
            // still below the temporary-data offset from the header. When the block is absent,
            // those fields keep their previous values and the reads below start where the block
            // would have begun.
            if ( offset < _temporarySaveDataOffset )
            {
                _fairy_new[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy_new[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy_new[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy_new[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

                _fairy[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
                _fairy[7] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }

            // The two argument arrays follow the mail item and time arrays, indexed by the same
            // mail slot.
            for ( int i = 0; i < MAIL_MAX; ++i )
            {
                _mailArg0[i] = BitConverter.ToUInt64( data, offset ); offset += 8;
            }
            for ( int i = 0; i < MAIL_MAX; ++i )
            {
                _mailArg1[i] = BitConverter.ToUInt64( data, offset ); offset += 8;
            }

            // 256 story-flag words are read, followed by open regions (32-bit), region history
            // (16-bit) and clear-gadget counts (16-bit).
            for ( int i = 0; i < 256; ++i )
            {
                storyFlag[i] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }
            for ( int i = 0; i < STORY_FLAG_MAX; ++i )
            {
                openRegion[i] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }
            for ( int i = 0; i < STORY_FLAG_MAX; ++i )
            {
                historyRegion[i] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }
            for ( int i = 0; i < CHALLENGE_REGION_CLEAR_GADGET_MAX; ++i )
            {
                challengeRegionClearGadgetCount[i] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }

            // Four fields are skipped here without being read, with widths of
            // CHALLENGE_REGION_CLEAR_GADGET_MAX, STORY_FLAG_MAX, 8 and 4 bytes.
            offset += CHALLENGE_REGION_CLEAR_GADGET_MAX; // daily_mission_regions;
            offset += STORY_FLAG_MAX; // unlimited_mission_regions;
            offset += 8; // opening_movie_seen;
            offset += 4; //0==pc,1==android,2==ios

            offset += 4; // cooper_expired;
            for ( int i = 0; i < STORY_FLAG_MAX; ++i )
            {
                maintenanceRegoin[i] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }

            int enc_id_len;
            // The same NUL-bounded decode as the player comment, applied to two fixed fields of
            // CHALLENGE_REGION_CLEAR_GADGET_MAX bytes each. The offset always skips the full
            // width.
            for ( enc_id_len = 0; enc_id_len < CHALLENGE_REGION_CLEAR_GADGET_MAX; ++enc_id_len )
            {
                if ( data[offset + enc_id_len] == 0 )
                {
                    break;
                }
            }
            lobi_EncryptedExternalID_base64 = Encoding.UTF8.GetString( data, offset, enc_id_len ); offset += CHALLENGE_REGION_CLEAR_GADGET_MAX;
            int iv_len;
            for ( iv_len = 0; iv_len < CHALLENGE_REGION_CLEAR_GADGET_MAX; ++iv_len )
            {
                if ( data[offset + iv_len] == 0 )
                {
                    break;
                }
            }
            lobi_IV_base64 = Encoding.UTF8.GetString( data, offset, iv_len ); offset += CHALLENGE_REGION_CLEAR_GADGET_MAX;

            // The second group of main deck slots (12–23), decoded with the same minus-one and
            // 65535-to-0 rule as the first.
            for ( int i = 0; i < 12; ++i )
            {
                _mainCardDeck[ i + 12 ] = BitConverter.ToUInt16( data, offset ); offset += 2;
                _mainCardDeck[i + 12]--;
                if ( _mainCardDeck[i + 12] == 65535 )
                    _mainCardDeck[i + 12] = 0;
            }
            // Support slots for decks 12–23, again decremented without the clamp.
            for ( int i = 0; i < 12; ++i )
            {
                _supportCardDeck[ i + 12, 0 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i + 12, 0 ]--;
                _supportCardDeck[ i + 12, 1 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i + 12, 1 ]--;
                _supportCardDeck[ i + 12, 2 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i + 12, 2 ]--;
                _supportCardDeck[ i + 12, 3 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ i + 12, 3 ]--;
            }
            for ( int i = 0; i < 12; ++i )
            {
                // Equipment indices 12–23 and 48–59 fill part of the gaps left by the first
                // equipment blocks.
                _selectEquipment[ 12 + i ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }
            for ( int i = 0; i < 12; ++i )
            {
                _selectEquipment[ 48 + i ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }

            gift_pass_time = BitConverter.ToUInt64( data, offset ); offset += 8;
            // Six single-byte pass values, followed by a 16-bit count.
            gift_pass[0] = data[ offset ]; offset += 1;
            gift_pass[1] = data[ offset ]; offset += 1;
            gift_pass[2] = data[ offset ]; offset += 1;
            gift_pass[3] = data[ offset ]; offset += 1;
            gift_pass[4] = data[ offset ]; offset += 1;
            gift_pass[5] = data[ offset ]; offset += 1;
            gift_pass_count = BitConverter.ToUInt16( data, offset ); offset += 2;

            for ( int i = 0; i < STORY_FLAG_MAX; ++i )
            {
                awake_ability[ i ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }
            _wareHouseCardMax = BitConverter.ToUInt16( data, offset ); offset += 2;

            _filter_type = BitConverter.ToUInt16( data, offset ); offset += 2;

            // Two 2-byte fields after the job master words are skipped.
            _jobLevel_sub = BitConverter.ToUInt16( data, offset ); offset += 2;
            _job_master[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _job_master[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _job_master[2] = BitConverter.ToUInt16( data, offset ); offset += 2;
            offset += 2; // job_division
            offset += 2; // TDiv_19

            // Read as signed 32-bit values, unlike most neighbouring counters.
            for ( int i = 0; i < STORY_FLAG_MAX; ++i ) // supportvalue
            {
                rewardSupportValue[ i ] = BitConverter.ToInt32( data, offset );
                offset += 4;
            }

            _selectFilter2[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter2[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter2[2] = (ushort)( _selectFilter2[0] >> 8 );
            _selectFilter2[0] = (ushort)( _selectFilter2[0] & 0xff );
            _selectFilter2[2] = (ushort)( _selectFilter2[2] & 0xff );

            _selectFilter3[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter3[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter3[2] = (ushort)( _selectFilter3[0] >> 8 );
            _selectFilter3[0] = (ushort)( _selectFilter3[0] & 0xff );
            _selectFilter3[2] = (ushort)( _selectFilter3[2] & 0xff );

            // Two more groups of 8 sort bytes, for the second and third sort sets.
            for (int i = 0; i < 8; ++i)
            {
                _selectSort2[i] = data[offset];
                offset++;
            }

            for (int i = 0; i < 8; ++i)
            {
                _selectSort3[i] = data[offset];
                offset++;
            }

            for ( int i = 0; i < 12; ++i )
            {
                // The third deck group starts at CARD_DECK_PARTY_SLOT and uses the same minus-one
                // and clamp rule for main slots.
                _mainCardDeck[ CARD_DECK_PARTY_SLOT + i ] = BitConverter.ToUInt16( data, offset ); offset += 2; _mainCardDeck[ CARD_DECK_PARTY_SLOT + i ]--;
                if ( _mainCardDeck[ CARD_DECK_PARTY_SLOT + i ] == 65535 )
                {
                    _mainCardDeck[ CARD_DECK_PARTY_SLOT + i ] = 0;
                }
            }
            for ( int i = 0; i < 12; ++i )
            {
                // Party-range support slots, decremented without the clamp like the other support
                // blocks.
                _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 0 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 0 ]--;
                _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 1 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 1 ]--;
                _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 2 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 2 ]--;
                _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 3 ] = BitConverter.ToUInt16( data, offset ); offset += 2; _supportCardDeck[ CARD_DECK_PARTY_SLOT + i, 3 ]--;
            }

            for ( int i = 0; i < 12; ++i )
            {
                // Equipment for the party range and indices 60–71 complete the equipment array.
                _selectEquipment[ CARD_DECK_PARTY_SLOT + i ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }
            for ( int i = 0; i < 12; ++i )
            {
                _selectEquipment[ 60 + i ] = BitConverter.ToUInt16( data, offset ); offset += 2;
            }

            // The second current-deck index is kept and its deck maximum is skipped.
            _currentCardDeck2 = BitConverter.ToUInt16( data, offset ); offset += 2;
			offset += 2; // cardDeckMax2

            // f_weapon and f_weapon_new follow the same 8-word layout as the other weapon arrays.
            f_weapon[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            f_weapon_new[0] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon_new[1] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon_new[2] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon_new[3] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon_new[4] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon_new[5] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon_new[6] = BitConverter.ToUInt32( data, offset ); offset += 4;
            f_weapon_new[7] = BitConverter.ToUInt32( data, offset ); offset += 4;

            party_stock = BitConverter.ToUInt32( data, offset ); offset += 4;
            pleiades_pass = BitConverter.ToUInt64( data, offset ); offset += 8;

            // This fills the second half of the card table, starting at index QUEST_MASK_MAX,
            // followed by ITEM_INFO_MAX sale-table words.
            for ( int i = 0; i < QUEST_MASK_MAX; ++i )
            {
                _cardTable[ QUEST_MASK_MAX + i ] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }
            for ( int i = 0; i < ITEM_INFO_MAX; ++i )
            {
                _cardSaleTable[ i ] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }

			// A second stamina, level and experience set is laid out in the same order as the
			// first.
			_multi_staminaDecTime = BitConverter.ToUInt64( data, offset ); offset += 8;
			_multi_stamina = BitConverter.ToInt32( data, offset ); offset += 4;
			_multi_staminaMax = BitConverter.ToInt32( data, offset ); offset += 4; 
			_multi_level = BitConverter.ToInt32( data, offset ); offset += 4; 
			_multi_experience = BitConverter.ToUInt32( data, offset ); offset += 4; 
			_multi_experience_reserve = BitConverter.ToInt32( data, offset ); offset += 4; 
            _loginBonusResult2 = data[ offset ]; offset += 1;
            // The second login bonus follows the same rule as the first and raises the same shared
            // daily-mission flag. A result from either bonus is therefore enough to set it.
            if ( _loginBonusResult2 != 0 )
            {
                _loginBonusResultStock2 = _loginBonusResult2;
                _dailyMissionResult = true;
            }
            _loginBonusIndex2 = data[ offset ]; offset += 1;
			_loginBonusId2 = BitConverter.ToUInt16( data, offset ); offset += 2;
			_loginBonusTime2 = BitConverter.ToUInt64( data, offset ); offset += 8; 
            _loginBonusMask2 = BitConverter.ToUInt32( data, offset ); offset += 4;

            for ( int i = 0; i < CHALLENGE_REGION_CLEAR_GADGET_MAX; ++i )
            {
                coopActionSequence[i] = BitConverter.ToUInt32( data, offset ); offset += 4;
            }

            offset += 2; // quest_filter_type_3
			offset += 2; // multi_clear_form
            offset += 8; // tower_pass

            // The auto-sale filter is kept, and the board check and seed are skipped.
            _autoSaleFilter = BitConverter.ToUInt16( data, offset ); offset += 2;
            offset += 2; // board_sale_check
			offset += 4; // friend_seed

			multi_strengthen_exp = BitConverter.ToUInt16( data, offset ); offset += 2;
            multi_strengthen_gill = BitConverter.ToUInt16( data, offset ); offset += 2;
            multi_strengthen_seed = BitConverter.ToUInt16( data, offset ); offset += 2; 
            offset += 2; // multi_strengthen_disp

            // Tickets 8–10 continue the ticket array begun earlier.
            _ticket[8] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[9] = BitConverter.ToUInt32( data, offset ); offset += 4;
            _ticket[10] = BitConverter.ToUInt32( data, offset ); offset += 4;

            _filter_type_ = BitConverter.ToUInt16( data, offset ); offset += 2;
            offset += 2; // 4 byte padding

            // These use the same two-word filter packing as the earlier filter sets, this time
            // into the underscore-suffixed arrays.
            _selectFilter_[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter_[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter_[2] = (ushort)( _selectFilter_[0] >> 8 );
            _selectFilter_[0] = (ushort)( _selectFilter_[0] & 0xff );
            _selectFilter_[2] = (ushort)( _selectFilter_[2] & 0xff );

            _selectFilter2_[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter2_[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter2_[2] = (ushort)( _selectFilter2_[0] >> 8 );
            _selectFilter2_[0] = (ushort)( _selectFilter2_[0] & 0xff );
            _selectFilter2_[2] = (ushort)( _selectFilter2_[2] & 0xff );

            _selectFilter3_[0] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter3_[1] = BitConverter.ToUInt16( data, offset ); offset += 2;
            _selectFilter3_[2] = (ushort)( _selectFilter3_[0] >> 8 );
            _selectFilter3_[0] = (ushort)( _selectFilter3_[0] & 0xff );
            _selectFilter3_[2] = (ushort)( _selectFilter3_[2] & 0xff );

            // Three groups of 8 sort bytes go into the underscore-suffixed sort arrays.
            for ( int i = 0; i < 8; ++i )
            {
                _selectSort_[i] = data[offset];
                offset++;
            }
            for ( int i = 0; i < 8; ++i )
            {
                _selectSort2_[i] = data[offset];
                offset++;
            }
            for ( int i = 0; i < 8; ++i )
            {
                _selectSort3_[i] = data[offset];
                offset++;
            }

            offset += 2; // event_recovery_item
            offset += 2; // 4 byte padding

            offset += 8; // magic_stone_recovery_time
            offset += 8; // buy_magic_stone_value

            // Only the previous recovery time is kept from this area; the surrounding fields are
            // skipped, including a 304-byte span after it.
            _prevMagicStoneRecoveryTime = BitConverter.ToUInt64( data, offset ); offset += 8;

            offset += 304; // dress,アプリ用　キャラクタ着替え

            // Each reward record takes 16 bytes: 2 padding, 2 rarity, 2 entry, 2 padding, 4 count
            // and 4 id. The number of records follows the array's two dimensions, and every slot
            // gets a new object on each call.
            for ( int i = 0; i < delayRewardItems.GetLength( 0 ); i++ )
            {
                for ( int j = 0; j < delayRewardItems.GetLength( 1 ); j++ )
                {
                    delayRewardItems[i, j] = new TemporaryRewardItemCore();
                    offset += 2; //long padding

                    delayRewardItems[i, j].rarityRank = BitConverter.ToUInt16( data, offset ); offset += 2;
                    delayRewardItems[i, j].entryIndex = BitConverter.ToUInt16( data, offset ); offset += 2;

                    offset += 2; //long padding

                    delayRewardItems[i, j].itemCount = BitConverter.ToUInt32( data, offset ); offset += 4;
                    delayRewardItems[i, j].itemId = BitConverter.ToUInt32( data, offset ); offset += 4;
                }
            }

            // The pleiades flag is captured only once, on the first accepted blob. Later blobs do
            // not refresh it, even if pleiades_pass changes.
            if ( !pleiades_init )
            {
                pleiades_init = true;
                pleiades_flag = Api.IsEnablePleiadesPass();
            }

            //lastSupportUserIdがmd5として存在しない文字（同行の0の連続）が存在する可能性の排除、0が並ぶことがあった為。
            bool clearLastSupportUserId = true;
            // The flag starts true and any non-'0' character clears it, so an all-'0' id becomes
            // empty. Example: "000000000000" becomes an empty string, while "00a000000000" is
            // kept.
            for ( int a = 0; a < lastSupportUserId.Length; ++a )
            {
                if ( lastSupportUserId[a] != '0' )
                {
                    clearLastSupportUserId = false;
                    break;
                }
            }
            if ( clearLastSupportUserId ) lastSupportUserId = string.Empty;

            // Looks up keys "StroyRegion12" down to "StroyRegion01" and takes the highest number
            // whose region is cleared. A missing key yields -1 and is skipped. Example: 12 and 11
            // not cleared and 10 cleared gives 10. With none cleared the result stays 0.
            int storyMaxCount = 12;
            _clearStoryRegion = 0;
            for ( int i = 0; i < storyMaxCount; ++i )
            {
                int sheetId = Ixrelin.DataSheet.Api.GetResidentInteger( "StroyRegion" + ( storyMaxCount - i ).ToString( "D2" ), -1 );
                if ( 0 <= sheetId && Api.IsClearRegion( sheetId ) )
                {
                    _clearStoryRegion = storyMaxCount - i;
                    break;
                }
            }
            // Unlike the story scan, this counts every cleared search region among keys 06 down to
            // 01 instead of stopping at the first. Example: regions 1, 3 and 6 cleared gives 3.
            int searchMaxCount = 6;
            _clearSearchRegion = 0;
            for ( int i = 0; i < searchMaxCount; ++i )
            {
                int sheetId = Ixrelin.DataSheet.Api.GetResidentInteger( "SearchRegion" + ( searchMaxCount - i ).ToString( "D2" ), -1 );
                if ( 0 <= sheetId && Api.IsClearRegion( sheetId ) )
                    _clearSearchRegion++;
            }

            // Each sheet record with a nonzero cost and a rank from 1 to _commitJobCardMax whose
            // job slot (rank minus 1) is empty hides that slot and lowers the shown maximum by
            // one. Example: a record with rank 3 and slot 2 empty takes 10 down to 9. The shown
            // maximum was reset to the committed maximum earlier in the parse, so repeated calls
            // do not keep lowering it.
            foreach ( RecordSheet9.Record record in RecordSheet9.GetRecords() )
            {
                if ( record.GetCost() != 0 && record.GetRank() > 0 && record.GetRank() <= _commitJobCardMax && _jobCardInfo[record.GetRank() - 1].local_index == -1 )
                {
                    _commitJobCardShowMax -= 1;
                    _jobCardInfo[record.GetRank() - 1].showEnable = false;
                }
            }

            _compCardBonus = App.Api.GetTermString( "composeBonus", null ); //コンボが発動した場合の合成度

            // Job-card parameters are cleared and the book level caps rebuilt only after all cards
            // and job cards are loaded.
            ClearJobCardParameters();
            Api.RefreshCardLevelCapListForBook();
            Api.GetSalePriceByLevel( 1 );
            
            //サーバからの情報にて内容の変更があった場合の表示更新に対応
            _currentCardDeckMd5 = GetCardDeckMd5();
            // Taken only after decks, seed panel, new icons, open regions and the sale table are
            // all filled, so the hashes describe this blob.
            _currentSeedPanelMd5 = GetSeedPanelMd5();
            _currentNewIconMd5 = GetCardNewIconMd5();
            _openRegionMd5 = GetOpenRegionMd5();
            _saleCardTableMd5 = GetCardSaleTableMd5();

            // Both sub-blocks are taken from the whole buffer, and player status is recalculated
            // only afterwards so it sees every field above.
            _regionSaveData = GetRegionSaveData( data );
			_temporarySaveData = GetTemporarySaveData( data );
            Instance.CalcPlayerStatus();

            // Stores DateTime.Now.Ticks, which counts 100-nanosecond units of local wall-clock
            // time.
            _realtimeSinceStartup = ( ulong )System.DateTime.Now.Ticks;

            FieldManager.Instance.UpdateSaveData();

            //コンボス一覧の契約画面にて、契約背景の情報を作成
            //これがないとコンボスから契約画面は背景が表示されないまま
            Gui.Api.RefreshStatePool();

            //契約画面用情報の作成
            var gadgetName = Ixrelin.Field.Api.GetCurrentGadgetName();
            // When the current gadget has a state-change name, the sheet record for that name
            // supplies the free-talk view type.
            var next_state_name = Ixrelin.Field.Api.GetStateChangeName( gadgetName );
            if ( !string.IsNullOrEmpty( next_state_name ) )
            {
                var record = RecordSheet21.Find( next_state_name );
                Ixrelin.Field.Api.SetAreaFreeTalkDataType( ( AreaFreeTalkManager.ViewType )record.GetNumber121() );
            }

            // The first accepted blob sets the one-time flag and updates app notifications, and
            // later blobs skip that step. Rejected blobs return before reaching it.
            if ( !FirstServerToClientServerSaveData )
            {
                FirstServerToClientServerSaveData = true;
                UpdateAppNotification();
            }
        }
    }
}
