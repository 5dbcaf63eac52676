/*
 * Derives a job card's weapon and fairy lists from the sheet records and the unlock bitmasks, and
 * computes MD5 digests of several groups of saved player state. Each digest method writes its
 * fields to a string and hashes it with Api.GetMd5FromString. Its IsNeedSync partner compares that
 * digest with the digest last kept in a field and reports whether the data has changed.
 * IsNeedSyncCardDeck also checks the seed panel and new-icon digests. The status hash methods
 * multiply the stat totals together and check the product against stored values for the player and
 * for every enabled job card parameter.
 */
using UnityEngine;
using System.Collections.Generic;		// List

using Ixrelin.App;
using Ixrelin.DataSheet;

namespace Ixrelin.Db
{
	public partial class DbManager : IManager
{
		//=============================
		// 
		// 汎用装備情報の取得
		//
		//=============================
		public DbManager.JobCardParameter CalcJobCardStatus(
							DbManager.JobCardParameter param,
							DbManager.JobCardInfo jcard,
							DbManager.CardInfo[] cards,
							bool party )
		{
			// The seven stats are reset to zero first, so CalcJobCardJob's job correction starts
			// from a clean base. The weapon and fairy lists are only appended to here and are not
			// cleared.
			param._hp = 0;
			param._power = 0;
			param._pierce = 0;
			param._link = 0;
			param._critical = 0;
			param._speed = 0;
			param._guard = 0;

			CalcJobCardJob( jcard, cards, param );//ジョブ補正

			// Suffixes tried on each base key in the order "c", "b", "a", then the bare key. The
			// first variant whose tier bit is set is the one that gets listed.
			string[] HameBlockString;
			HameBlockString = new string[4];
			HameBlockString[0] = "c";
			HameBlockString[1] = "b";
			HameBlockString[2] = "a";
			HameBlockString[3] = "" ;
			int maxcnt;
			// Width of each tier window. A tier is accepted only if it lies above the job's base
			// and below base + 256. This keeps the word index between 0 and 7.
			maxcnt = 256;

			foreach ( var item in HashedSheet.GetRecords() )
			{
				// For a party calculation the loop exits before it reads any record, so only the
				// job correction applies and both lists stay as they were.
				if (party)
				{
					break;
				}
				if ( item.GetKind() != 0 )
				{
					if ( item.GetName() == string.Empty )
					{
						continue;
					}
					// The fairy tier is made relative to the offset and then split into a word
					// index and a bit index. For example, a relative tier of 70 tests bit 6 of
					// _fairy[2].
					int idx = item.GetTier() - Api.GetFairyOffset();
					int maskIdx = idx / 32;
					int bitIdx = idx % 32;
					// The range check comes before the mask read, and && short-circuits, so _fairy
					// is indexed only for relative tiers 0 to 127. That is four 32-bit words.
					if ( idx >= 0 && idx < 128 && ( _fairy[maskIdx] & ((uint)(0x1 << bitIdx)) ) != 0 )
					{
						param.fairyList.Add( item.GetKey() );
						int index = 0;
						// Characters 2 to 5 of the key are parsed as the list index. A failed
						// parse leaves 0. A key shorter than six characters makes Substring throw.
						int.TryParse( item.GetKey().Substring( 2, 4 ), out index );
						param.fairyListIndex.Add( index );
					}
				}
				else
				{
					// Records of kind 0 with GetFlag2 equal to 0 are skipped, so none of their
					// suffix variants is looked up.
					if ( item.GetFlag2() == 0 )
					{
						continue;
					}
					HashedSheet.HashedRecord[] data;
					data = new HashedSheet.HashedRecord[4];
					data[0] = HashedSheet.Find( item.GetKey() + HameBlockString[0] );
					data[1] = HashedSheet.Find( item.GetKey() + HameBlockString[1] );
					data[2] = HashedSheet.Find( item.GetKey() + HameBlockString[2] );
					data[3] = HashedSheet.Find( item.GetKey() + HameBlockString[3] );
					for ( int i = 0; i < 4; i++ )
					{
						// Suffix variants that do not exist in the sheet are skipped, and the next
						// suffix is tried.
						if ( data[i] == null )
						{
							continue;
						}
						if ( jcard.job_type == 0 )
						{
							// For job_type 0 the tiers are 1-based, so tier 37 gives word 1 and
							// bit 4 of s_weapon.
							int idx = ( data[i].GetTier() - 1 ) / 32;
							int bitIdx = ( data[i].GetTier() - 1 ) % 32;
							if ( data[i].GetTier() > 0 && data[i].GetTier() < 0 + maxcnt && ( s_weapon[idx] & ((uint)(0x1 << bitIdx))) != 0 )
							{
								param.weaponList.Add( data[i].GetKey() );
								int index = 0;
								// The index comes from the base record's key, not from the matched
								// variant's key. All suffix variants of one base key therefore
								// share one index.
								int.TryParse( item.GetKey().Substring( 2, 4 ), out index );
								param.weaponListIndex.Add( index );
								// The break ends the suffix loop, so at most one variant per base
								// record is added to the weapon list.
								break;
							}
						}
						else if ( jcard.job_type == 2 )
						{
							// For job_type 2 the window starts above 300 and uses k_weapon. Tier
							// 301 maps to bit 0 of word 0.
							int idx = ( data[i].GetTier() - 301 ) / 32;
							int bitIdx = ( data[i].GetTier() - 301 ) % 32;
							if ( data[i].GetTier() > 300 && data[i].GetTier() < 300 + maxcnt && ( k_weapon[idx] & ((uint)(0x1 << bitIdx))) != 0 )
							{
								param.weaponList.Add( data[i].GetKey() );
								int index = 0;
								int.TryParse( item.GetKey().Substring( 2, 4 ), out index );
								param.weaponListIndex.Add( index );
								break;
							}
						}
						else if ( jcard.job_type == 1 )
						{
							// For job_type 1 the window starts above 600 and uses w_weapon. Tier
							// 633 maps to word 1, bit 0.
							int idx = ( data[i].GetTier() - 601 ) / 32;
							int bitIdx = ( data[i].GetTier() - 601 ) % 32;
							if ( data[i].GetTier() > 600 && data[i].GetTier() < 600 + maxcnt && ( w_weapon[idx] & ((uint)(0x1 << bitIdx))) != 0 )
							{
								param.weaponList.Add( data[i].GetKey() );
								int index = 0;
								int.TryParse( item.GetKey().Substring( 2, 4 ), out index );
								param.weaponListIndex.Add( index );
								break;
							}
						}
						else if ( jcard.job_type == 5 )
						{
							// For job_type 5 the window starts above 2000 and uses f_weapon. A
							// job_type with no branch adds no weapons.
							int idx = ( data[i].GetTier() - 2001 ) / 32;
							int bitIdx = ( data[i].GetTier() - 2001 ) % 32;
							if ( data[i].GetTier() > 2000 && data[i].GetTier() < 2000 + maxcnt && ( f_weapon[idx] & ((uint)(0x1 << bitIdx))) != 0 )
							{
								param.weaponList.Add( data[i].GetKey() );
								int index = 0;
								int.TryParse( item.GetKey().Substring( 2, 4 ), out index );
								param.weaponListIndex.Add( index );
								break;
							}
						}
					}
				}
			}
			return param;
		}
		

		public string GetCardSaleTableMd5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
			// The values are concatenated with no separator. The digest therefore changes whenever
			// the decimal text of the sale table, the auto-sale filter, the sort entries or the
			// three filter entries changes.
			for ( int i=0 ; i<_cardSaleTable.Length ; ++ i){ sb.Append( _cardSaleTable[i].ToString() ); }
			sb.Append(_autoSaleFilter);
			for ( int i=0 ; i<_selectSortBook.Length ; ++ i){ sb.Append( _selectSortBook[i] ); }
			sb.Append(_selectFilterBook[0]);
			sb.Append(_selectFilterBook[1]);
			sb.Append(_selectFilterBook[2]);

			string str = sb.ToString();
			str = App.Api.GetMd5FromString( str );

			return str;
		}
		// データを同期する必要がありますか?
		public bool IsNeedSyncCardSaleTable()
		{
			string md5 = this.GetCardSaleTableMd5();

			if( md5 != this._saleCardTableMd5 )
			{
				return true;
			}
			return false;
		}


		public string GetOpenRegionMd5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
			// Only the first STORY_FLAG_MAX entries of openRegion go into the digest.
			for ( int i=0 ; i<STORY_FLAG_MAX ; ++ i){ sb.Append( openRegion[i].ToString() ); }

			string str = sb.ToString();
			str = App.Api.GetMd5FromString( str );

			return str;
		}
		// データを同期する必要がありますか?
		public bool IsNeedSyncOpenRegion()
		{
			string md5 = this.GetOpenRegionMd5();

			if( md5 != this._openRegionMd5 )
			{
				return true;
			}
			return false;
		}


		public string GetCardNewIconMd5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);

			for(int i=0 ; i<5 ; ++ i)// ジョブカード情報
			{
				// The new_flag values of the first 100 job cards are packed into five 20-bit
				// integers. A null slot counts as 0. If slots 0 and 3 are new, the first value is
				// 0x9, appended as "9".
				sb.Append( (
					((_jobCardInfo[i*20+ 0]!=null && _jobCardInfo[i*20+ 0].new_flag)? 0x1 : 0x0) |
					((_jobCardInfo[i*20+ 1]!=null && _jobCardInfo[i*20+ 1].new_flag)? 0x2 : 0x0) |
					((_jobCardInfo[i*20+ 2]!=null && _jobCardInfo[i*20+ 2].new_flag)? 0x4 : 0x0) |
					((_jobCardInfo[i*20+ 3]!=null && _jobCardInfo[i*20+ 3].new_flag)? 0x8 : 0x0) |
					((_jobCardInfo[i*20+ 4]!=null && _jobCardInfo[i*20+ 4].new_flag)? 0x10 : 0x0) |
					((_jobCardInfo[i*20+ 5]!=null && _jobCardInfo[i*20+ 5].new_flag)? 0x20 : 0x0) |
					((_jobCardInfo[i*20+ 6]!=null && _jobCardInfo[i*20+ 6].new_flag)? 0x40 : 0x0) |
					((_jobCardInfo[i*20+ 7]!=null && _jobCardInfo[i*20+ 7].new_flag)? 0x80 : 0x0) |
					((_jobCardInfo[i*20+ 8]!=null && _jobCardInfo[i*20+ 8].new_flag)? 0x100 : 0x0) |
					((_jobCardInfo[i*20+ 9]!=null && _jobCardInfo[i*20+ 9].new_flag)? 0x200 : 0x0) |
					((_jobCardInfo[i*20+10]!=null && _jobCardInfo[i*20+10].new_flag)? 0x400 : 0x0) |
					((_jobCardInfo[i*20+11]!=null && _jobCardInfo[i*20+11].new_flag)? 0x800 : 0x0) |
					((_jobCardInfo[i*20+12]!=null && _jobCardInfo[i*20+12].new_flag)? 0x1000 : 0x0) |
					((_jobCardInfo[i*20+13]!=null && _jobCardInfo[i*20+13].new_flag)? 0x2000 : 0x0) |
					((_jobCardInfo[i*20+14]!=null && _jobCardInfo[i*20+14].new_flag)? 0x4000 : 0x0) |
					((_jobCardInfo[i*20+15]!=null && _jobCardInfo[i*20+15].new_flag)? 0x8000 : 0x0) |
					((_jobCardInfo[i*20+16]!=null && _jobCardInfo[i*20+16].new_flag)? 0x10000 : 0x0) |
					((_jobCardInfo[i*20+17]!=null && _jobCardInfo[i*20+17].new_flag)? 0x20000 : 0x0) |
					((_jobCardInfo[i*20+18]!=null && _jobCardInfo[i*20+18].new_flag)? 0x40000 : 0x0) |
					((_jobCardInfo[i*20+19]!=null && _jobCardInfo[i*20+19].new_flag)? 0x80000 : 0x0)
					));
			}


			// The job_new value of each non-null job card is appended. Null slots add nothing.
			for(int i=0 ; i<JOB_CARD_INFO_MAX ; ++ i)
			{
				if( _jobCardInfo[i] != null )
				{
					sb.Append( _jobCardInfo[i].job_new );
				}
			}


			// The digest covers 1024 card slots in 64 groups of 16. The low 16 bits hold new_flag
			// and the high 16 bits hold favorite_flag. Card 0 being both new and favorite gives
			// 0x10001, appended as 65537.
			for(int i=0 ; i<64 ; ++ i)
			{
				sb.Append( (
					((_cardInfo[i*16+  0]!=null && _cardInfo[i*16+  0].new_flag)? 0x1 : 0x0) |
					((_cardInfo[i*16+  1]!=null && _cardInfo[i*16+  1].new_flag)? 0x2 : 0x0) |
					((_cardInfo[i*16+  2]!=null && _cardInfo[i*16+  2].new_flag)? 0x4 : 0x0) |
					((_cardInfo[i*16+  3]!=null && _cardInfo[i*16+  3].new_flag)? 0x8 : 0x0) |
					((_cardInfo[i*16+  4]!=null && _cardInfo[i*16+  4].new_flag)? 0x10 : 0x0) |
					((_cardInfo[i*16+  5]!=null && _cardInfo[i*16+  5].new_flag)? 0x20 : 0x0) |
					((_cardInfo[i*16+  6]!=null && _cardInfo[i*16+  6].new_flag)? 0x40 : 0x0) |
					((_cardInfo[i*16+  7]!=null && _cardInfo[i*16+  7].new_flag)? 0x80 : 0x0) |
					((_cardInfo[i*16+  8]!=null && _cardInfo[i*16+  8].new_flag)? 0x100 : 0x0) |
					((_cardInfo[i*16+  9]!=null && _cardInfo[i*16+  9].new_flag)? 0x200 : 0x0) |
					((_cardInfo[i*16+ 10]!=null && _cardInfo[i*16+ 10].new_flag)? 0x400 : 0x0) |
					((_cardInfo[i*16+ 11]!=null && _cardInfo[i*16+ 11].new_flag)? 0x800 : 0x0) |
					((_cardInfo[i*16+ 12]!=null && _cardInfo[i*16+ 12].new_flag)? 0x1000 : 0x0) |
					((_cardInfo[i*16+ 13]!=null && _cardInfo[i*16+ 13].new_flag)? 0x2000 : 0x0) |
					((_cardInfo[i*16+ 14]!=null && _cardInfo[i*16+ 14].new_flag)? 0x4000 : 0x0) |
					((_cardInfo[i*16+ 15]!=null && _cardInfo[i*16+ 15].new_flag)? 0x8000 : 0x0) |

					((_cardInfo[i*16+  0]!=null && _cardInfo[i*16+  0].favorite_flag)? 0x10000 : 0x0) |
					((_cardInfo[i*16+  1]!=null && _cardInfo[i*16+  1].favorite_flag)? 0x20000 : 0x0) |
					((_cardInfo[i*16+  2]!=null && _cardInfo[i*16+  2].favorite_flag)? 0x40000 : 0x0) |
					((_cardInfo[i*16+  3]!=null && _cardInfo[i*16+  3].favorite_flag)? 0x80000 : 0x0) |
					((_cardInfo[i*16+  4]!=null && _cardInfo[i*16+  4].favorite_flag)? 0x100000 : 0x0) |
					((_cardInfo[i*16+  5]!=null && _cardInfo[i*16+  5].favorite_flag)? 0x200000 : 0x0) |
					((_cardInfo[i*16+  6]!=null && _cardInfo[i*16+  6].favorite_flag)? 0x400000 : 0x0) |
					((_cardInfo[i*16+  7]!=null && _cardInfo[i*16+  7].favorite_flag)? 0x800000 : 0x0) |
					((_cardInfo[i*16+  8]!=null && _cardInfo[i*16+  8].favorite_flag)? 0x1000000 : 0x0) |
					((_cardInfo[i*16+  9]!=null && _cardInfo[i*16+  9].favorite_flag)? 0x2000000 : 0x0) |
					((_cardInfo[i*16+ 10]!=null && _cardInfo[i*16+ 10].favorite_flag)? 0x4000000 : 0x0) |
					((_cardInfo[i*16+ 11]!=null && _cardInfo[i*16+ 11].favorite_flag)? 0x8000000 : 0x0) |
					((_cardInfo[i*16+ 12]!=null && _cardInfo[i*16+ 12].favorite_flag)? 0x10000000 : 0x0) |
					((_cardInfo[i*16+ 13]!=null && _cardInfo[i*16+ 13].favorite_flag)? 0x20000000 : 0x0) |
					((_cardInfo[i*16+ 14]!=null && _cardInfo[i*16+ 14].favorite_flag)? 0x40000000 : 0x0) |
					((_cardInfo[i*16+ 15]!=null && _cardInfo[i*16+ 15].favorite_flag)? unchecked((int)0x80000000) : 0x0)
					));
			}


			for(int i=0 ; i<4 ; ++ i)
			{
				sb.Append( _fairy_new[i] );
			}

			for(int i=0 ; i<8 ; ++ i)
			{
				// The four weapon families' new-flag words are interleaved word by word, matching
				// the eight words each unlock mask uses.
				sb.Append( s_weapon_new[i] );
				sb.Append( k_weapon_new[i] );
				sb.Append( w_weapon_new[i] );
				sb.Append( f_weapon_new[i] );
			}

			string str = sb.ToString();
			str = App.Api.GetMd5FromString( str );

			return str;
		}
		// データを同期する必要がありますか?
		public bool IsNeedSyncCardNewIcon()
		{
			string md5 = this.GetCardNewIconMd5();

			// IsNeedSyncCardDeck also calls this, so a change in a new or favorite flag alone is
			// enough to trigger a deck sync.
			if( md5 != this._currentNewIconMd5 )
			{
				return true;
			}
			return false;
		}


		public string GetWareHouseNewIconMd5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);

			// Only warehouse favorite flags are digested here, packed 32 per integer across
			// QUEST_MASK_MAX groups. Bit 31 again appears as a negative value.
			for(int i=0 ; i<QUEST_MASK_MAX ; ++ i)
			{
				sb.Append( (
					((_wareHouseCardInfo[(i*32)+  0]!=null && _wareHouseCardInfo[(i*32)+  0].favorite_flag)? 0x1 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  1]!=null && _wareHouseCardInfo[(i*32)+  1].favorite_flag)? 0x2 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  2]!=null && _wareHouseCardInfo[(i*32)+  2].favorite_flag)? 0x4 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  3]!=null && _wareHouseCardInfo[(i*32)+  3].favorite_flag)? 0x8 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  4]!=null && _wareHouseCardInfo[(i*32)+  4].favorite_flag)? 0x10 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  5]!=null && _wareHouseCardInfo[(i*32)+  5].favorite_flag)? 0x20 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  6]!=null && _wareHouseCardInfo[(i*32)+  6].favorite_flag)? 0x40 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  7]!=null && _wareHouseCardInfo[(i*32)+  7].favorite_flag)? 0x80 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  8]!=null && _wareHouseCardInfo[(i*32)+  8].favorite_flag)? 0x100 : 0x0) |
					((_wareHouseCardInfo[(i*32)+  9]!=null && _wareHouseCardInfo[(i*32)+  9].favorite_flag)? 0x200 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 10]!=null && _wareHouseCardInfo[(i*32)+ 10].favorite_flag)? 0x400 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 11]!=null && _wareHouseCardInfo[(i*32)+ 11].favorite_flag)? 0x800 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 12]!=null && _wareHouseCardInfo[(i*32)+ 12].favorite_flag)? 0x1000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 13]!=null && _wareHouseCardInfo[(i*32)+ 13].favorite_flag)? 0x2000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 14]!=null && _wareHouseCardInfo[(i*32)+ 14].favorite_flag)? 0x4000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 15]!=null && _wareHouseCardInfo[(i*32)+ 15].favorite_flag)? 0x8000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 16]!=null && _wareHouseCardInfo[(i*32)+ 16].favorite_flag)? 0x10000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 17]!=null && _wareHouseCardInfo[(i*32)+ 17].favorite_flag)? 0x20000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 18]!=null && _wareHouseCardInfo[(i*32)+ 18].favorite_flag)? 0x40000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 19]!=null && _wareHouseCardInfo[(i*32)+ 19].favorite_flag)? 0x80000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 20]!=null && _wareHouseCardInfo[(i*32)+ 20].favorite_flag)? 0x100000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 21]!=null && _wareHouseCardInfo[(i*32)+ 21].favorite_flag)? 0x200000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 22]!=null && _wareHouseCardInfo[(i*32)+ 22].favorite_flag)? 0x400000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 23]!=null && _wareHouseCardInfo[(i*32)+ 23].favorite_flag)? 0x800000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 24]!=null && _wareHouseCardInfo[(i*32)+ 24].favorite_flag)? 0x1000000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 25]!=null && _wareHouseCardInfo[(i*32)+ 25].favorite_flag)? 0x2000000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 26]!=null && _wareHouseCardInfo[(i*32)+ 26].favorite_flag)? 0x4000000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 27]!=null && _wareHouseCardInfo[(i*32)+ 27].favorite_flag)? 0x8000000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 28]!=null && _wareHouseCardInfo[(i*32)+ 28].favorite_flag)? 0x10000000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 29]!=null && _wareHouseCardInfo[(i*32)+ 29].favorite_flag)? 0x20000000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 30]!=null && _wareHouseCardInfo[(i*32)+ 30].favorite_flag)? 0x40000000 : 0x0) |
					((_wareHouseCardInfo[(i*32)+ 31]!=null && _wareHouseCardInfo[(i*32)+ 31].favorite_flag)? unchecked((int)0x80000000) : 0x0)
					));
			}

			string str = sb.ToString();
			str = App.Api.GetMd5FromString( str );

			return str;
		}
		// データを同期する必要がありますか?
		public bool IsNeedSyncWareHouse()
		{
			string md5 = this.GetWareHouseNewIconMd5();

			if( md5 != this._currentWareHouseNewIconMd5 )
			{
				return true;
			}
			return false;
		}


		public string GetPartyItemMd5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);

			for( int i=0 ; i<6 ; ++ i )
			{
				// Each of the six parties adds its four roles, then its level, then its comment.
				// The stamp settings follow after the loop.
				for( int j=0 ; j<4 ; ++ j ){ sb.Append( party_role[i, j] ); }
				sb.Append( party_level[i] );
				sb.Append( party_comment[i] );
			}
			sb.Append( party_index );
			sb.Append( find_level_filter );
			sb.Append( find_element_filter );
			sb.Append( find_range_filter );
			sb.Append( stamp_page1 );
			sb.Append( stamp_page2 );
			sb.Append( stamp_page3 );
			sb.Append( stamp_page4 );
			sb.Append( stamp_page5 );
			for( int i=0 ; i<32 ; ++ i ){ sb.Append( stamp_table_new[i] ); }
			for( int s=0 ; s<3 ; ++ s )
			{
				// The four stamp tables are each 3 by 8 and are read row by row, in the order
				// info, info2, info3, info4.
				for( int i=0 ; i<8 ; ++ i){ sb.Append( stamp_info[s, i] ); }
			}
			for( int s=0 ; s<3 ; ++ s )
			{
				for( int i=0 ; i<8 ; ++ i){ sb.Append( stamp_info2[s, i] ); }
			}
			for( int s=0 ; s<3 ; ++ s )
			{
				for( int i=0 ; i<8 ; ++ i){ sb.Append( stamp_info3[s, i] ); }
			}
			for( int s=0 ; s<3 ; ++ s )
			{
				for( int i=0 ; i<8 ; ++ i){ sb.Append( stamp_info4[s, i] ); }
			}

			string str = sb.ToString();
			str = App.Api.GetMd5FromString( str );

			return str;
		}
		// データを同期する必要がありますか?
		public bool IsNeedSyncPartyItem()
		{
			string md5 = this.GetPartyItemMd5();

			if( md5 != this._currentPartyItemMd5 )
			{
				return true;
			}
			return false;
		}



		public string GetSeedPanelMd5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);

			for( int i=0 ; i<JOB_CARD_INFO_MAX ; ++ i )
			{
				// Each slot is read with no null check, so every job card slot below
				// JOB_CARD_INFO_MAX must exist, or this throws.
				sb.Append( _jobCardInfo[i].currentSheet );
			}

			string str = sb.ToString();
			str = App.Api.GetMd5FromString( str );

			return str;
		}
		// データを同期する必要がありますか?
		public bool IsNeedSyncSeedPanel()
		{
			string md5 = this.GetSeedPanelMd5();

			if( md5 != this._currentSeedPanelMd5 )
			{
				return true;
			}
			return false;
		}



		public string GetCardDeckMd5()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
			sb.Append( _currentCardDeck );
			sb.Append( _currentCardDeck2 );
			for( int i=0 ; i<_mainCardDeck.Length ; ++ i ){ sb.Append( _mainCardDeck[i] ); }
			// Four entries from each of the 36 support deck rows are appended.
			for( int i=0 ; i<36 ; ++ i )
			{
				sb.Append( _supportCardDeck[i, 0] );
				sb.Append( _supportCardDeck[i, 1] );
				sb.Append( _supportCardDeck[i, 2] );
				sb.Append( _supportCardDeck[i, 3] );
			}
			for( int i=0 ; i<_selectEquipment.Length ; ++ i ){ sb.Append( _selectEquipment[i] ); }
			// Each sort array is interleaved with its underscore-suffixed twin, element by
			// element, so both arrays are read up to the length of the first.
			for( int i=0 ; i<_selectSort.Length ; ++ i ){ sb.Append( _selectSort[i] ); sb.Append( _selectSort_[i] ); }
			for( int i=0 ; i<_selectSort2.Length ; ++ i ){ sb.Append( _selectSort2[i] ); sb.Append( _selectSort2_[i] ); }
			for( int i=0 ; i<_selectSort3.Length ; ++ i ){ sb.Append( _selectSort3[i] ); sb.Append( _selectSort3_[i] ); }
			sb.Append(_filter_type);
			sb.Append(_filter_type_);
			sb.Append(_selectFilter[0]);
			sb.Append(_selectFilter[1]);
			sb.Append(_selectFilter[2]);
			sb.Append(_selectFilter2[0]);
			sb.Append(_selectFilter2[1]);
			sb.Append(_selectFilter2[2]);
			sb.Append(_selectFilter3[0]);
			sb.Append(_selectFilter3[1]);
			sb.Append(_selectFilter3[2]);
			sb.Append(_selectFilter_[0]);
			sb.Append(_selectFilter_[1]);
			sb.Append(_selectFilter_[2]);
			sb.Append(_selectFilter2_[0]);
			sb.Append(_selectFilter2_[1]);
			sb.Append(_selectFilter2_[2]);
			sb.Append(_selectFilter3_[0]);
			sb.Append(_selectFilter3_[1]);
			sb.Append(_selectFilter3_[2]);
			sb.Append(_job_master[0]);
			sb.Append(_job_master[1]);
			sb.Append(_job_master[2]);

			string str = sb.ToString();
			str = App.Api.GetMd5FromString( str );

			return str;
		}
		// データを同期する必要がありますか?
		public bool IsNeedSyncCardDeck()
		{
			string md5 = this.GetCardDeckMd5();

			// The deck digest is checked first. The seed panel and new-icon digests are computed
			// only when the deck itself is unchanged.
			if( md5 != this._currentCardDeckMd5 )
			{
				return true;
			}
			if( this.IsNeedSyncSeedPanel() )
			{
				return true;
			}
			if( this.IsNeedSyncCardNewIcon() )
			{
				return true;
			}

			return false;
		}

		// ステータスHASHの付与
		public ulong getPlayerStatusHash()
		{
			// Each stat group's value is the sum of HP, power, pierce, link and critical,
			// multiplied by speed and by guard. For example, a sum of 15 with speed 2 and guard 3
			// gives 90. A zero speed or guard in any group makes the whole product zero.
			ulong hash = (_hp + _power + _pierce + _link + _critical) * _speed * _guard;
			// The sub and party groups are multiplied into the main group's value, so a change in
			// any single stat of the three groups changes the product unless a factor is zero.
			hash = hash * ((_hp_sub + _power_sub + _pierce_sub + _link_sub + _critical_sub) * _speed_sub * _guard_sub);
			hash = hash * ((_hp_party + _power_party + _pierce_party + _link_party + _critical_party) * _speed_party * _guard_party);
			return hash;
		}
		// ステータスHASHの検証
		public bool IsCheckStatusHash()
		{
			// The stored _playerHash must equal a fresh calculation. A mismatch means the stats
			// differ from when the hash was stored.
			if( this._playerHash != this.getPlayerStatusHash() )
			{
				return false;
			}
			return true;
		}
		// ステータスHASHの検証
		public bool IsCheckStatusHashAll()
		{
			if( this.IsCheckStatusHash() == false )
			{
				return false;
			}

			// The job card parameters are checked only after the player check passes. Disabled
			// entries among the 36 are skipped, and the first enabled entry with a mismatched hash
			// fails the whole check.
			for( int i=0 ; i<36 ; ++ i )
			{
				if( JobCardParameters[i]._enable )
				{
					if( JobCardParameters[i]._hash != JobCardParameters[i].getHash() )
					{
						return false;
					}
				}
			}

			return true;
		}

	}
}
