/*
 * Works out values for one card instance from its ItemSheet12 record, read through getCard(), and
 * from per-rank tables in Api. These values cover bonus stones, composition price and experience,
 * sale price and ticket counts, class change checks and cost, material lookup, ability skill lists
 * and auto ability items. Most rank-based paths turn the 1-based Sbyte6 into an index and clamp it
 * to 0..GetCardRankMax()-1 before reading a table. UpdateMaterialCardInfo fills the shared
 * materials array, and IsClassChangeMaterial then reads it. Several counts are kept in fields
 * ending in an underscore and reused while they are non-negative.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;
using Ixrelin.DataSheet;

namespace Ixrelin.Db
{
	public partial class DbManager : IManager
	{
		/// <summary>
		/// カードインスタンス管理クラス
		/// </summary>
		public partial class CardInfo
		{
			// ボーナスストーン
			public static uint[] getBonusStone( string card_name )
			{
				// Holds eight stone totals. A slot value k adds to index k-1, so slot values, once
				// made positive, index this eight-entry array.
				uint[]	tempStone = new uint[8];
				int[]   req_num = Api.GetCardStoneCountList();
				int[]	tempList = Api.GetCardStoneBonusList();

				ItemSheet12.ItemRecord tempData = ItemSheet12.Find( card_name );
				
				// An unknown card name returns null, not an empty array, so callers must check the
				// result.
				if ( tempData == null )
				{
					return null;
				}

				// Sbyte6 is 1-based, and subtracting one gives the table index. The clamp below
				// keeps it in range: a stored 0 becomes index 0, and a value above the maximum
				// becomes the last index.
				int			rarity = tempData.GetValueSbyte6() - 1;

				// 範囲補正
				if ( rarity < 0 )
				{
					rarity = 0;
				}
				else if ( rarity >= Api.GetCardRankMax() )
				{
					rarity = Api.GetCardRankMax() - 1;
				}

				// Ten slots are read, but the loop only visits the first MAX_FACTOR of them.
				int[]	stoneList = new int[] { 
					tempData.GetValueSbyte29(), 
					tempData.GetValueSbyte30(), 
					tempData.GetValueSbyte31(), 
					tempData.GetValueSbyte32(), 
					tempData.GetValueSbyte33(), 
					tempData.GetValueSbyte34(), 
					tempData.GetValueSbyte35(), 
					tempData.GetValueSbyte36(), 
					tempData.GetValueSbyte37(), 
					tempData.GetValueSbyte38() 
				};
				for( int i = 0; i < MAX_FACTOR; i++ )
				{
					// A negative slot value counts the same as its positive form, so -3 and 3 both
					// add to index 2.
					if( stoneList[i] < 0 )
					{
						stoneList[i] *= -1;
					}

					if( stoneList[i] != 0 )
					{
						// This static overload grants the full per-rank bonus for every non-zero
						// slot, with no instance factor involved.
						tempStone[stoneList[i] - 1] += (uint)tempList[rarity];
					}
				}

				return tempStone;
			}
			
			// ボーナスストーン
			public uint[] getBonusStone()
			{
				// Reads the slots the same way as the static overload, but this instance's factor
				// decides between the full bonus and a single point.
				uint[]	tempStone = new uint[8];
				int[]   req_num = Api.GetCardStoneCountList();
				int[]	tempList = Api.GetCardStoneBonusList();

				// There is no null check here, unlike the static overload, so getCard() must
				// return a record.
				ItemSheet12.ItemRecord tempData = getCard();
				int			rarity = tempData.GetValueSbyte6() - 1;

				// 範囲補正
				if ( rarity < 0 )
				{
					rarity = 0;
				}
				else if ( rarity >= Api.GetCardRankMax() )
				{
					rarity = Api.GetCardRankMax() - 1;
				}

				int[]	stoneList = new int[] { 
					tempData.GetValueSbyte29(), 
					tempData.GetValueSbyte30(), 
					tempData.GetValueSbyte31(), 
					tempData.GetValueSbyte32(), 
					tempData.GetValueSbyte33(), 
					tempData.GetValueSbyte34(), 
					tempData.GetValueSbyte35(), 
					tempData.GetValueSbyte36(), 
					tempData.GetValueSbyte37(), 
					tempData.GetValueSbyte38()
				};

				for( int i = 0; i < MAX_FACTOR; i++ )
				{
					if( stoneList[i] < 0 )
					{
						stoneList[i] *= -1;
					}
						
					if( stoneList[i] != 0 )
					{
						// If factor has reached the required count for this rank, every slot gets
						// the full bonus. Otherwise only slots with index below factor get it, and
						// the rest get 1. Example: required 5, factor 2, bonus 10: slots 0 and 1
						// add 10 each, and later slots add 1 each.
						if ( req_num[rarity] <= factor )
						{
							tempStone[stoneList[i] - 1] += (uint)tempList[rarity];
						}
						else
						{
							if ( factor > i )
							{
								tempStone[stoneList[i] - 1] += (uint)tempList[rarity];
							}
							else
							{
								tempStone[stoneList[i] - 1]++;
							}
						}
					}
				}

				return tempStone;
			}

			/// <summary>
			/// 合成の素材として提供する際の値段を返す
			/// </summary>
			public int GetCompCardPrice()
			{
				// A non-zero Int6 on the record is the price itself. Zero means the price comes
				// from the rank-indexed price list.
				int[]	priceList = Api.GetCompCardPriceList();
				ItemSheet12.ItemRecord temp = getCard();
				if ( temp != null )
				{
					// 価格が設定されていなかったら基本値から計算
					if ( temp.GetValueInt6() == 0 )
					{
						int			rarity = temp.GetValueSbyte6() - 1;

						// 範囲補正
						if ( rarity < 0 )
						{
							rarity = 0;
						}
						else if ( rarity >= Api.GetCardRankMax() )
						{
							rarity = Api.GetCardRankMax() - 1;
						}

						float			costRatio = 1.0f;	// 強化費用補正値（未使用）
							
						// costRatio is fixed at 1.0. Adding 0.5 before truncation rounds the
						// product to the nearest integer.
						return (int)( priceList[rarity] * costRatio + 0.5f );
					}
					return temp.GetValueInt6();
				}
				return 0;
			}

			/// <summary>
			/// ベースのカードとして合成に使われた場合に
			/// 狙った経験値を確実に得られる値段を返す
			/// </summary>
			public int GetCompSuccessForExp( int target )
			{
				// A non-zero Int4 is returned as is. Otherwise the base comes from the rank table
				// and is scaled for Sbyte8 == 3 cards. This card's experience times a multiplier
				// is then added.
				int[]	expList = Api.GetCompCardExpList();
				ItemSheet12.ItemRecord temp = getCard();

				if ( temp != null )
				{
					float		costRatio = 1.0f;	// 強化費用補正値（未使用）
					int			baseExp = 0;

					// 確保経験値が設定外だった場合計算する
					if ( temp.GetValueInt4() != 0 )
					{
						return temp.GetValueInt4();
					}

					int			rarity = temp.GetValueSbyte6() - 1;

					// 範囲補正
					if ( rarity < 0 )
					{
						rarity = 0;
					}
					else if ( rarity >= Api.GetCardRankMax() )
					{
						rarity = Api.GetCardRankMax() - 1;
					}

					baseExp = expList[rarity];

					// サポートだったら経験値倍率補正
					if ( temp.GetValueSbyte8() == 3 )
					{
						costRatio = Api.GetSupportCardScale();
					}
					// Example: a table value of 100 with support scale 1.5 gives (int)(150.5) =
					// 150.
					baseExp = (int)( baseExp * costRatio + 0.5f );

					// 乗算値が設定され取る場合はそちらで計算
					costRatio = temp.GetValueFloat2();
					// A non-zero Float2 replaces the multiplier. When it is zero, the default is
					// 0.3, and it becomes 1.0 if the target card shares Short3 with this card.
					if ( costRatio == 0.0f )
					{
						// 乗算値が未設定ならデフォルト値を設定
						costRatio = 0.3f;
						// 乗算値が未設定かつ素材のカードが強化対象と同じカード名だったら
						// デフォルトの乗算値は1.0にする
						if ( target != 0xffff )
						{
							// target is a local card index. The value 0xffff skips this lookup and
							// leaves 0.3 in place.
							CardInfo targetCard = Api.GetCardInfoLoaclIndex( target );
							if ( temp.GetValueShort3() == targetCard.getCard().GetValueShort3() )
							{
								costRatio = 1.0f;
							}
						}
					}

					// 計算値を返す
					baseExp += (int)( experience * costRatio );

					// Example: base 150, experience 200 and multiplier 0.3 give 150 + 60 = 210.
					// The experience part is truncated, not rounded.
					return baseExp;
				}
				return 0;
			}

			// 売却価格を取得する
			public int GetSalePrice()
			{
				// A non-zero Int5 is the sale price itself. Otherwise the price is the rank price
				// scaled by a level factor.
				ItemSheet12.ItemRecord temp = getCard();
				if ( temp != null )
				{
					// ゼロ（デフォルト）の場合は標準の処理に流す
					if ( temp.GetValueInt5() == 0 )
					{
						int			rarity = temp.GetValueSbyte6() - 1;
						int[]		saleCardPriceList;
						int			rarityPrice;
						
						// 範囲補正
						if ( rarity < 0 )
						{
							rarity = 0;
						}
						else if ( rarity >= Api.GetCardRankMax() )
						{
							rarity = Api.GetCardRankMax() - 1;
						}

						// A non-zero Sbyte3 selects the gacha sale table, otherwise the normal
						// sale table. Both are indexed by the clamped rank.
						rarityPrice = 0;
						// チケット排出の場合はガチャカテゴリの
						// 売却金額を基準にする
						if ( temp.GetValueSbyte3() != 0 )
						{
							saleCardPriceList = Api.GetSaleGachaCardPriceList();
							rarityPrice = saleCardPriceList[rarity];
						}
						else
						{
							saleCardPriceList = Api.GetSaleCardPriceList();
							rarityPrice = saleCardPriceList[rarity];
						}
						// レベル分を足す
						float	salePriceByLevel = Api.GetSalePriceByLevel( level );
							
						// サポートだったら売却価格補正
						if ( temp.GetValueSbyte8() == 3 )
						{
							salePriceByLevel *= Api.GetSupportCardScale();
						}
						
						// レベル分の価格と販売価格合計を倍率を掛け算することで埋める
						int		scalePriceByLevel = (int)( salePriceByLevel * 10000 + 0.999f );	// 四捨五入

						// The level factor is turned into ten-thousandths, and adding 0.999 before
						// truncation lifts almost any fraction to the next unit. It is multiplied
						// before dividing so the fraction survives. Example: rank price 300 and
						// factor 1.25 give 12500, and 300*12500/10000 = 375.
						return rarityPrice * scalePriceByLevel / 10000;
					}
					return temp.GetValueInt5();
				}
				return 0;
			}

			// 売却時に入手できる復活の切符枚数
			public int GetSaleRevivalTicket()
			{
				ItemSheet12.ItemRecord temp = getCard();
				if ( temp != null )
				{
					// A non-zero Sbyte25 is the ticket count. When it is zero, only Sbyte3 cards
					// give tickets. Under ServiceType2, Sbyte6 values 3, 4 and 5 give 2, 4 and 7,
					// and any other value falls through to 0.
					if ( temp.GetValueSbyte25() == 0 )
					{
						// チケット排出フラグを参照
						if ( temp.GetValueSbyte3() != 0 )
						{
							// チケットDLCの場合はレアリティでチケット係数を変更する
							if ( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType2 )
							{
								if ( temp.GetValueSbyte6() == 3 )
								{
									return 2;
								}
								else if ( temp.GetValueSbyte6() == 4 )
								{
									return 4;
								}
								else if ( temp.GetValueSbyte6() == 5 )
								{
									return 7;
								}
							}
							else
							{
								// 通常DLCの場合は復活チケットを２枚固定排出するようにしておく
								return 2;
							}
						}
					}
					else
					{
						return temp.GetValueSbyte25();
					}
				}
				return 0;
			}

			// 合成に必要な復活の切符枚数
			public int GetRevivalCompTicket( bool boost=false )
			{
				// Hands the whole calculation to Api, passing this card and the boost flag.
				return Api.GetRevivalCompTicket( this, boost );
			}
			// 転職が可能かどうか
			public bool IsEnableClassChange()
			{
				// The checks run in order. An empty String12 or Sbyte8 == 4 refuses. A rank below
				// GetClassChangeLevelForExpand allows. An Sbyte23 card then refuses, and any other
				// card allows only while its rank is below Api.GetEnableClassChangeClass(false,
				// false). For Sbyte23 zero the expand level is 0, so that first rank test cannot
				// pass for a non-negative rank.
				ItemSheet12.ItemRecord temp = getCard();
				if ( temp != null )
				{
					// EvolveGroupが指定されていない場合は
					// 転職できない
					if ( temp.GetValueString12() == string.Empty )
					{
						return false;
					}
					// エクイップメントの場合は転職できない
					if ( temp.GetValueSbyte8() == 4 )
					{
						return false;
					}
					if ( temp.GetValueSbyte6() < GetClassChangeLevelForExpand() )
					{
						return true;
					}
					else if ( temp.GetValueSbyte23() != 0 )
					{
						return false;
					}
					else if ( temp.GetValueSbyte6() < Api.GetEnableClassChangeClass( false, false ) )
					{
						return true;
					}
				}
				return false;
			}

			// 転職可能レベル
			public int GetClassChangeLevel()
			{
				ItemSheet12.ItemRecord temp = getCard();
				if ( temp != null )
				{
					// Sbyte23 cards can change at level 1. Other cards use the evolve-level table
					// keyed by the raw Sbyte6, not the minus-one index.
					if ( temp.GetValueSbyte23() != 0 )
					{
						// 特殊転生可能（枠拡張）カードの場合はLV1固定
						return 1;
					}
					return Api.GetEvolveLevelList( temp.GetValueSbyte6() );
				}
				return 0;
			}

			/// <summary>
			/// 転職可能レベルに達成しているか
			/// </summary>
			public bool IsClassChangeLevel()
			{
				// Under ServiceType2 the level requirement is waived.
				if ( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType2 )
				{
					return true;
				}

				if ( GetClassChangeLevel() <= level )
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// 転職に必要なシード数に達成しているか
			/// </summary>
			public bool IsClassChangeSeed()
			{
				// Under ServiceType2 the seed requirement is waived as well.
				if ( Ixrelin.App.Api.GetService() == Ixrelin.App.Api.ServiceType.ServiceType2 )
				{
					return true;
				}

				ItemSheet12.ItemRecord temp = getCard();
				if ( temp != null )
				{
					int[]	StoneList = Api.GetCardStoneCountList();
					// Unlike the bonus-stone paths, Sbyte6 - 1 is used here without clamping. The
					// check passes once factor reaches that rank's count.
					if ( StoneList[temp.GetValueSbyte6() - 1] <= factor	)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// 転職に必要なシード数
			/// </summary>
			public int GetClassChangeSeed()
			{
				ItemSheet12.ItemRecord temp = getCard();
				if ( temp != null )
				{
					int[]	StoneList = Api.GetCardStoneCountList();
					// Uses the same unclamped Sbyte6 - 1 index as IsClassChangeSeed.
					return StoneList[temp.GetValueSbyte6() - 1];
				}
				return 0;
			}

			/// <summary>
			/// 転職に必要な素材カードの更新
			/// </summary>
			public void UpdateMaterialCardInfo()
			{
				// Creates any missing entries among the five material slots, then clears every
				// chosen card before the search.
				if ( materials[0] == null )
				{
					materials[0] = new MaterialCardInfo();
				}
				if ( materials[1] == null )
				{
					materials[1] = new MaterialCardInfo();
				}
				if ( materials[2] == null )
				{
					materials[2] = new MaterialCardInfo();
				}
				if ( materials[3] == null )
				{
					materials[3] = new MaterialCardInfo();
				}
				if ( materials[4] == null )
				{
					materials[4] = new MaterialCardInfo();
				}
				materials[0].local_card = null;
				materials[1].local_card = null;
				materials[2].local_card = null;
				materials[3].local_card = null;
				materials[4].local_card = null;

				// used_check counts, per material name, how many candidates have been taken or
				// skipped, so two slots needing the same name get different cards. The position
				// runs through the warehouse list first and then continues into _card_dec, offset
				// by the warehouse count.
				Dictionary<string, int>		used_check = new Dictionary<string, int>();
				ItemSheet12.ItemRecord card = getCard();

				if ( card != null )
				{
					// String7 to String11 name the five materials. An empty name is still looked
					// up, and IsClassChangeMaterial treats it as satisfied.
					string[] mat = new string[] { card.GetValueString7(), card.GetValueString8(), card.GetValueString9(), card.GetValueString10(), card.GetValueString11() };
					for( int i = 0; i < 5; i++ )
					{
						materials[i].card_name = mat[i];
						materials[i].count = 0;
						materials[i].ware_house_count = 0;
						materials[i].lock_count = 0;
						materials[i].local_card = null;
						
						if ( !used_check.ContainsKey( materials[i].card_name ) )
						{
							used_check.Add( materials[i].card_name, 0 );
						}

						bool		found = false;

						List<CardInfo> warehouse_card_list;
						if ( DbManager.Instance._ware_house_card_dec.TryGetValue( materials[i].card_name, out warehouse_card_list ) )
						{
							materials[i].ware_house_count = warehouse_card_list.Count;

							// カウント（ロック）
							for( int j = 0; j < warehouse_card_list.Count; j++ )
							{
								if ( warehouse_card_list[j].favorite_flag )
								{
									materials[i].lock_count++;
								}
							}

							// サーチ
							for( int j = used_check[ materials[i].card_name ]; j < warehouse_card_list.Count; j++ )
							{
								// Moves past favorite (locked) cards from the current position,
								// advancing the shared counter, and stops at the first unlocked
								// card. Locked cards are never chosen.
								if ( !warehouse_card_list[j].favorite_flag )
								{
									break;
								}

								used_check[ materials[i].card_name ]++;
							}

							// If the scan stopped before the end, that card is taken and the
							// counter moves past it. Example: for warehouse [locked, free, free]
							// and two slots with this name, the first slot gets index 1 and the
							// second gets index 2.
							if ( used_check[ materials[i].card_name ] < materials[i].ware_house_count )
							{
								materials[i].local_card = warehouse_card_list[ used_check[ materials[i].card_name ] ];
								used_check[ materials[i].card_name ]++;
								found = true;
							}
						}
						List<CardInfo> card_list;
						if ( DbManager.Instance._card_dec.TryGetValue( materials[i].card_name, out card_list ) )
						{
							// lock_count adds up locked cards from both lists, while count and
							// ware_house_count stay separate.
							materials[i].count = card_list.Count;

							// カウント（ロック）
							for( int j = 0; j < card_list.Count; j++ )
							{
								if ( card_list[j].favorite_flag )
								{
									materials[i].lock_count++;
								}
							}

							// This search runs only when the warehouse supplied nothing.
							// Subtracting ware_house_count turns the shared position into an index
							// in card_list. Example: if both of 2 warehouse cards are used, the
							// counter is 2 and the search starts at card_list[0].
							if ( !found )
							{
								// サーチ
								for( int j = used_check[ materials[i].card_name ] - materials[i].ware_house_count; j < card_list.Count; j++ )
								{
									if ( !card_list[j].favorite_flag )
									{
										break;
									}

									used_check[ materials[i].card_name ]++;
								}
							
								if ( used_check[ materials[i].card_name ] < materials[i].ware_house_count + materials[i].count )
								{
									materials[i].local_card = card_list[ used_check[ materials[i].card_name ] - materials[i].ware_house_count ];
									used_check[ materials[i].card_name ]++;
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// 転職の素材になるカードがあるかどうか
			/// </summary>
			public bool IsClassChangeMaterial()
			{
				// A slot is satisfied when its name is empty or it has an assigned card. Entries
				// are read without being created, so UpdateMaterialCardInfo must have filled all
				// five first.
				for( int i = 0; i < 5; i++ )
				{
					if ( materials[i].card_name != string.Empty && materials[i].local_card == null )
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// 転職の素材になるカードを取得する
			/// </summary>
			public MaterialCardInfo[] GetMaterialCardInfo()
			{
				// Creates missing entries the same way, then returns the shared array itself, so
				// callers see this card's slots and can change them.
				if ( materials[0] == null )
				{
					materials[0] = new MaterialCardInfo();
				}
				if ( materials[1] == null )
				{
					materials[1] = new MaterialCardInfo();
				}
				if ( materials[2] == null )
				{
					materials[2] = new MaterialCardInfo();
				}
				if ( materials[3] == null )
				{
					materials[3] = new MaterialCardInfo();
				}
				if ( materials[4] == null )
				{
					materials[4] = new MaterialCardInfo();
				}

				return materials;
			}

			// 転職コスト
			public int GetClassChangeCost()
			{
				// A non-zero Int7 is a fixed cost. Otherwise the cost is the evolve price for the
				// raw Sbyte6, rounded with a ratio of 1.0.
				ItemSheet12.ItemRecord temp = getCard();

				// 固定コストがあったら
				if ( temp.GetValueInt7() != 0 )
				{
					return temp.GetValueInt7();
				}

				// ランクアップコストテーブルから計算
				float costRatio = 1.0f;
				return (int)( Api.GetEvolvePriceList( getCard().GetValueSbyte6() ) * costRatio + 0.5f );
			}

			// 転職後のカード取得
			public CardInfo GetEvolveCardInfo()
			{
				ItemSheet12.ItemRecord temp = getCard();
				// Builds a detached card named by String12 with local_index -1, copying level,
				// ability_level, factor, skill_level and both auto abilities from this card.
				CardInfo		evoled = new CardInfo();
				evoled.card_name = temp.GetValueString12();
				evoled.local_index = -1;
				evoled.level = level;
				evoled.ability_level = ability_level;
				evoled.factor = factor;
				evoled.skill_level = skill_level;
				evoled.auto_ability1 = auto_ability1;
				evoled.auto_ability2 = auto_ability2;

				// If the evolved record has Sbyte23 set, its ability_level is replaced by the rank
				// maximum. The maximum comes from the support table when Sbyte8 is 3 and from the
				// normal table otherwise.
				if ( evoled.getCard().GetValueSbyte23() != 0 )
				{
					int[]	maxList = Api.GetCardAbilityLevelMaxList();
					int[]	spmaxList = Api.GetCardSupportAbilityLevelMaxList();
					int rarity = evoled.getCard().GetValueSbyte6() - 1;

					// 範囲補正
					if ( rarity < 0 )
					{
						rarity = 0;
					}
					else if ( rarity >= Api.GetCardRankMax() )
					{
						rarity = Api.GetCardRankMax() - 1;
					}
					
					// サポートの場合はサポート用の上限を使う
					if ( evoled.getCard().GetValueSbyte8() == 3 )
					{
						evoled.ability_level = spmaxList[rarity];
					}
					else
					{
						evoled.ability_level = maxList[rarity];
					}
				}

				return evoled;
			}

			// メイン装備品
			public bool IsEquipmentMainCard()
			{
				// Returns false for every card.
				return false;
			}

			// サブ装備品
			public bool IsEquipmentSupportCard()
			{
				// Returns true for every card.
				return true;
			}

			/// <summary>
			/// 拡張合成の表示用に転職可能ではあるが
			/// 不正に拡張することができないレベルを算出
			/// </summary>
			public int GetClassChangeLevelForExpand()
			{
				// Returns 0 when Sbyte23 is zero. Otherwise bit i of skill_level enables slot i,
				// meaning Short13 to Short24. Enabled slots holding ids 5593 to 5596 map to levels
				// 3 to 6, and the highest of these wins.
				ItemSheet12.ItemRecord temp = getCard();
				if ( temp.GetValueSbyte23() == 0 )
				{
					return 0;
				}

				// This local hides the instance field named level.
				int		level = 0;
				int[]	SkillList = new int[]{ 
							temp.GetValueShort13(), 
							temp.GetValueShort14(), 
							temp.GetValueShort15(), 
							temp.GetValueShort16(), 
							temp.GetValueShort17(), 
							temp.GetValueShort18(), 
							temp.GetValueShort19(), 
							temp.GetValueShort20(), 
							temp.GetValueShort21(), 
							temp.GetValueShort22(), 
							temp.GetValueShort23(), 
							temp.GetValueShort24()
				};
				for( int i = 0; i < SkillList.Length; i++ )
				{
					// Example: skill_level 0b101 enables slots 0 and 2. If they hold 5593 and
					// 5595, the result is 5.
					if ( ( skill_level & ( 1 << i ) ) != 0 )
					{
						if ( SkillList[i] == 5593 )
						{
							if ( level < 3 )
							{
								level = 3;
							}
						}
						else if ( SkillList[i] == 5594 )
						{
							if ( level < 4 )
							{
								level = 4;
							}
						}
						else if ( SkillList[i] == 5595 )
						{
							if ( level < 5 )
							{
								level = 5;
							}
						}
						else if ( SkillList[i] == 5596 )
						{
							if ( level < 6 )
							{
								level = 6;
							}
						}
					}
				}
				return level;
			}

			/// <summary>
			/// グレー色を取得する
			/// </summary>
			/// <returns></returns>
			public static Color GetExpandNormalColor()
			{
				// Returns the static field as stored.
				return expandNormalColor;
			}

			/// <summary>
			/// 覚醒ステータス用の緑色を取得する
			/// </summary>
			/// <returns></returns>
			public static Color GetExpandWakeColor()
			{
				return expandEnableWakeColor;
			}

			/// <summary>
			/// 赤色を取得する
			/// </summary>
			/// <returns></returns>
			public static Color GetInvalidWakeColor()
			{
				return expandInvalidWakeColor;
			}

			/// <summary>
			/// Adds an item for each slot whose bit is set in skill_level and whose skill record
			/// resolves. Slots without a record are dropped.
			/// </summary>
			public static List<AbilitySkillItem> GetAbilitySkill( ItemSheet12.ItemRecord card, ushort ability_level, ushort skill_level )
			{
				List<AbilitySkillItem>	items = new List<AbilitySkillItem>();
				int[]	SkillList = new int[]{ 
					card.GetValueShort13(), 
					card.GetValueShort14(), 
					card.GetValueShort15(), 
					card.GetValueShort16(), 
					card.GetValueShort17(), 
					card.GetValueShort18(), 
					card.GetValueShort19(), 
					card.GetValueShort20(), 
					card.GetValueShort21(), 
					card.GetValueShort22(), 
					card.GetValueShort23(), 
					card.GetValueShort24()
				};
				for( int i = 0; i < SkillList.Length; i++ )
				{
					if ( ( skill_level & ( 1 << i ) ) != 0 )
					{
						AbilitySkillItem	item = new AbilitySkillItem();
						item.skill_name = "cs" + SkillList[i].ToString();
						Ixrelin.DataSheet.SkillSheet3.SkillRecord temp_skill = item.GetAbilitySkill();
						if ( temp_skill != null )
						{
							item.image_name = temp_skill.GetText03();
							item.skill_index = SkillList[i];
							// The enum value is the skill id minus 5000.
							item.skill_type = (AbilitySkillType)(item.skill_index - 5000);
							// Slots pair up for wake level: slots 0-1 need 2, slots 2-3 need 4,
							// and so on up to 12. For Sbyte8 == 3 the level is halved plus one, so
							// slot 4 goes from 6 to 4. enable_wake is set once ability_level
							// reaches this level.
							item.wake_level = ( i / 2 + 1 ) * 2;
							if ( card.GetValueSbyte8() == 3 )
							{
								item.wake_level = item.wake_level / 2 + 1;
							}
							item.enable_wake = false;
							if ( item.wake_level <= ability_level )
							{
								item.enable_wake = true;
							}
							items.Add( item );
						}

					}
				}
				return items;
			}

			/// <summary>
			/// The count is cached while the field is non-negative. This method never clears the
			/// cache, so later changes to ability_level or skill_level are not reflected.
			/// </summary>
			public int GetAbilitySkillExistCount()
			{
				// キャッシュがあったらそれを返す
				if ( GetAbilitySkillExistCount_ >= 0 )
				{
					return GetAbilitySkillExistCount_;
				}

				ItemSheet12.ItemRecord card = getCard();

				// ライセンスを覚えるスキルの数
				GetAbilitySkillExistCount_ = GetAbilitySkill( card, (ushort)ability_level, skill_level ).Count;
				return GetAbilitySkillExistCount_;
			}

			/// <summary>
			/// Uses the same caching, but the mask 0xffff enables all twelve slots, so this counts
			/// every slot with a resolvable skill.
			/// </summary>
			public int GetAbilitySkillCount()
			{
				// キャッシュがあったらそれを返す
				if ( GetAbilitySkillCount_ >= 0 )
				{
					return GetAbilitySkillCount_;
				}

				ItemSheet12.ItemRecord card = getCard();

				// ライセンスを覚えるスキルの数
				GetAbilitySkillCount_ = GetAbilitySkill( card, (ushort)ability_level, (ushort)0xffff ).Count;
				return GetAbilitySkillCount_;
			}

			/// <summary>
			/// full uses the all-slot mask, otherwise only the bits in skill_level. This path is
			/// not cached.
			/// </summary>
			public List<AbilitySkillItem> GetAbilitySkill( bool full=false )
			{
				ItemSheet12.ItemRecord card = getCard();

				if ( full )
				{
					return GetAbilitySkill( card, (ushort)ability_level, (ushort)0xffff );
				}
				else
				{
					return GetAbilitySkill( card, (ushort)ability_level, skill_level );
				}
			}

			public bool IsExpandMaterial()
			{
				ItemSheet12.ItemRecord card = getCard();

				return card.GetValueSbyte22() == 0 ? false : true;
			}

			/// <summary>
			/// チャーム合成素材かどうかの判定
			/// </summary>
			public bool IsCharmMaterial()
			{
				// Sbyte20 is 1 for this kind of material and 2 for the one IsCharmMaterialEx
				// checks. Any other value is neither.
				ItemSheet12.ItemRecord card = getCard();

				return card.GetValueSbyte20() == 1 ? true : false;
			}

			/// <summary>
			/// チャーム合成・特別軽減素材かどうかの判定
			/// </summary>
			public bool IsCharmMaterialEx()
			{
				ItemSheet12.ItemRecord card = getCard();

				return card.GetValueSbyte20() == 2 ? true : false;
			}

			/// <summary>
			/// 啓示スキルの合成素材かどうかの判定
			/// </summary>
			public bool IsWakeAutoAbilityMaterial()
			{
				// Sbyte21 values at or above JOB_CARD_INFO_MAX are reduced by it once before the
				// zero test. So a value equal to JOB_CARD_INFO_MAX counts as not a material.
				if ( !Api.IsAwakeAbility() )
				{
					return false;
				}

				ItemSheet12.ItemRecord card = getCard();

				int		target = card.GetValueSbyte21();
				if ( target >= JOB_CARD_INFO_MAX )
				{
					target -= JOB_CARD_INFO_MAX;
				}

				return target == 0 ? false : true;
			}

			/// <summary>
			/// 啓示スキルの取得数
			/// </summary>
			public int GetWakeAutoAbilityExistCount()
			{
				// キャッシュがあったらそれを返す
				if ( GetWakeAutoAbilityExistCount_ >= 0 )
				{
					return GetWakeAutoAbilityExistCount_;
				}

				// Counts the filled auto ability fields (0 to 2), capped at the number of slots
				// the card offers. Example: both fields set with one slot offered gives 1. The
				// result is cached, including 0 when the feature is off.
				int		max_num = GetWakeAutoAbilityCount();
				int		count = 0;
				
				if ( auto_ability1 != 0 )
				{
					count++;
				}
				if ( auto_ability2 != 0 )
				{
					count++;
				}

				if ( count > max_num )
				{
					count = max_num;
				}

				GetWakeAutoAbilityExistCount_ = count;
				return GetWakeAutoAbilityExistCount_;
			}

			/// <summary>
			/// 啓示スキルの見込み取得数
			/// </summary>
			public int GetWakeAutoAbilityCount()
			{
				// キャッシュがあったらそれを返す
				if ( GetWakeAutoAbilityCount_ >= 0 )
				{
					return GetWakeAutoAbilityCount_;
				}

				// With the feature off, this returns 0 without caching, so a later call checks
				// again.
				if ( !Api.IsAwakeAbility() )
				{
					return 0;
				}

				ItemSheet12.ItemRecord card = getCard();
				// Short5, 7, 9 and 11 are the four ability slots. GetAutoAbility pairs them with
				// parameters Short6, 8, 10 and 12.
				int[]	ability = new int[]{
					card.GetValueShort5(),
					card.GetValueShort7(),
					card.GetValueShort9(),
					card.GetValueShort11()
				};

				int count = 0;
				for( int i = 0; i < 4; i++ )
				{
					// 1999が啓示イベント判定
					if ( ability[i] == 1999 )
					{
						count++;
					}
				}

				GetWakeAutoAbilityCount_ = count;
				return GetWakeAutoAbilityCount_;
			}

			/// <summary>
			/// 自動スキル発動のスキルがあるか
			/// </summary>
			public bool HasWakeAutoAbility()
			{
				return GetWakeAutoAbilityCount() == 0 ? false : true;
			}

			/// <summary>
			/// 自動検索系のスキルを取得する
			/// </summary>
			public List<AutoAbilityItem> GetAutoAbility()
			{
				// Adds one item per non-zero slot. An ordinary id maps to index id - 1000 and name
				// "cs" plus the four-digit id. Marker slots take their skills from auto_ability1
				// and then auto_ability2, resolved through SkillSheet4 and then SkillSheet3.
				List<AutoAbilityItem>	items = new List<AutoAbilityItem>();
				ItemSheet12.ItemRecord card = getCard();
				int[]	ability = new int[]{
					card.GetValueShort5(),
					card.GetValueShort7(),
					card.GetValueShort9(),
					card.GetValueShort11()
				};
				int[]	param = new int[]{
					card.GetValueShort6(),
					card.GetValueShort8(),
					card.GetValueShort10(),
					card.GetValueShort12()
				};

				int awake_count = 0;
				for( int i = 0; i < 4; i++ )
				{
					if ( ability[i] == 0 )
					{
						continue;
					}

					AutoAbilityItem	item = new AutoAbilityItem();

					// 1999が啓示イベント判定
					if ( ability[i] == 1999 )
					{
						// With the feature off, marker slots are skipped and do not advance
						// awake_count.
						if ( !Api.IsAwakeAbility() )
						{
							continue;
						}

						// 啓示スキルの格納
						SkillSheet4.SkillRecord temp = null;
						// Only the first marker reads auto_ability1. Every later marker reads
						// auto_ability2.
						if ( awake_count == 0 )
						{
							if ( auto_ability1 != 0 )
							{
								// D4 pads to four digits, so 12 becomes "aa0012".
								string sql_str = "aa" + auto_ability1.ToString( "D4" );
								temp = SkillSheet4.Find( sql_str );
							}
						}
						else
						{
							if ( auto_ability2 != 0 )
							{
								string sql_str = "aa" + auto_ability2.ToString( "D4" );
								temp = SkillSheet4.Find( sql_str );
							}
						}

						Ixrelin.DataSheet.SkillSheet3.SkillRecord	skillData = null;
						if ( temp != null )
						{
							skillData = Ixrelin.DataSheet.SkillSheet3.Find( temp.GetTooltip() );
						}
						
						// 啓示スキルデータが見つかった場合のみ内容を設定
						if ( skillData != null )
						{
							// The tooltip text without its first two characters is parsed as the
							// id. A non-numeric remainder makes int.Parse throw.
							item.ability_index = int.Parse( temp.GetTooltip().Remove( 0, 2 ) ) - 1000;
							item.ability_name = temp.GetTooltip();
							item.ability_param = temp.GetCost();
						}

						// The item is added even when no record resolved, marked awake with
						// default fields, so each marker slot keeps one entry.
						item.awake = true;
						items.Add( item );
						awake_count++;
					}
					else
					{
						item.ability_index = ability[i] - 1000;
						item.ability_name = "cs" + ability[i].ToString( "D4" );
						item.ability_param = param[i];
						items.Add( item );
					}
				}
				return items;
			}
		}

	}


}
