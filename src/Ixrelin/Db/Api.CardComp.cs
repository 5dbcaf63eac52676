/*
 * Static helpers that fill, read and check the sale slot array and the composition slot array held
 * by DbManager.Instance, and read per-rank tuning values from resident sheet values.
 * SetCompCardList writes the target into composition slot 0 and up to five materials into slots
 * 1–5. It also refreshes the stored success tables and returns a preview CardInfo built from them.
 * The success readers, the Check* validators and the flash helpers all read those same slots, so
 * they reflect whatever the last SetCompCardList call stored. Most per-rank getters fill a static
 * array on first call and return the cached array on later calls.
 */
using System;
namespace Ixrelin.Db
{
	/// <summary>
	/// API に定義されているDB操作を実行する手段を提供する
	/// </summary>
	public partial class Api
	{
		//--------------------------------------------------------------------
		// 排他チェック用
		//--------------------------------------------------------------------

		#region [販売カードの排他チェック用]

		/// <summary>
		/// 以下の設定メソッド呼出しで倉庫カードが含まれているかCheck
		/// </summary>
		public static bool HasSaleWareHouseCardList()
		{
			// Checks all ten sale slots in order and returns true at the first one that
			// IsWareHouseCard accepts; false only if none of the ten match.
			if(IsWareHouseCard(DbManager.Instance._saleCard[0])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[1])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[2])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[3])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[4])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[5])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[6])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[7])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[8])) return true;
			if(IsWareHouseCard(DbManager.Instance._saleCard[9])) return true;
			return false;
		}
		
		/// <summary>
		/// [販売]カード一覧を「相互排他」でセットする
		/// </summary>
		public static void SetSaleCardList(
			int sale1,
			int sale2 = EmptyCardLoaclIndex,
			int sale3 = EmptyCardLoaclIndex,
			int sale4 = EmptyCardLoaclIndex,
			int sale5 = EmptyCardLoaclIndex,
			int sale6 = EmptyCardLoaclIndex,
			int sale7 = EmptyCardLoaclIndex,
			int sale8 = EmptyCardLoaclIndex,
			int sale9 = EmptyCardLoaclIndex,
			int sale10 = EmptyCardLoaclIndex 
		)
		{
			// Every call overwrites all ten slots, so slots the caller omits are reset to
			// EmptyCardLoaclIndex rather than keeping earlier values. The cast to ushort keeps
			// only the low 16 bits, so an int outside 0..65535 wraps.
			DbManager.Instance._saleCard[0] = (ushort)sale1;
			DbManager.Instance._saleCard[1] = (ushort)sale2;
			DbManager.Instance._saleCard[2] = (ushort)sale3;
			DbManager.Instance._saleCard[3] = (ushort)sale4;
			DbManager.Instance._saleCard[4] = (ushort)sale5;
			DbManager.Instance._saleCard[5] = (ushort)sale6;
			DbManager.Instance._saleCard[6] = (ushort)sale7;
			DbManager.Instance._saleCard[7] = (ushort)sale8;
			DbManager.Instance._saleCard[8] = (ushort)sale9;
			DbManager.Instance._saleCard[9] = (ushort)sale10;
		}
		#endregion

		#region [合成・強化カードの排他チェック用]

		/// <summary>
		/// 以下の設定メソッド呼出しで倉庫カードが含まれているかCheck
		/// </summary>
		public static bool HasCompWareHouseCardList()
		{
			// Scans slot 0 (the target) and slots 1–5 (materials); any single match returns true.
			if(IsWareHouseCard(DbManager.Instance._compCard[0])) return true;
			if(IsWareHouseCard(DbManager.Instance._compCard[1])) return true;
			if(IsWareHouseCard(DbManager.Instance._compCard[2])) return true;
			if(IsWareHouseCard(DbManager.Instance._compCard[3])) return true;
			if(IsWareHouseCard(DbManager.Instance._compCard[4])) return true;
			if(IsWareHouseCard(DbManager.Instance._compCard[5])) return true;
			return false;
		}

		/// <summary>
		/// [合成・強化カード]の対象カードと5枚目までの素材カードを取得する
		/// </summary>
		public static int[] GetCompCardList()
		{
			// Returns a fresh int copy of the six slots: index 0 is the target and indexes 1–5 are
			// the materials, with EmptyCardLoaclIndex in unused positions.
			return new int[]
			{
				DbManager.Instance._compCard[0],
				DbManager.Instance._compCard[1],
				DbManager.Instance._compCard[2],
				DbManager.Instance._compCard[3],
				DbManager.Instance._compCard[4],
				DbManager.Instance._compCard[5],
			};
		}

		/// <summary>
		/// [合成・強化カード]の復刻タイプを取得する
		/// </summary>
		public static CARD_COMP_REVIVAL GetCompRevivalType()
		{
			return DbManager.Instance._compRevival;
		}

		/// <summary>
		/// [合成・強化カード]のボーナス文字列を取得する
		/// </summary>
		public static string GetCompCardBouns()
		{
			return DbManager.Instance._compCardBonus;
		}

		/// <summary>
		/// [合成・強化カード]の保存された成功確率(%)を取得する：[対象カード]と[強化素材1]のみ倉庫対象
		/// </summary>
		public static int getCompSuccessForStone( int target )
		{
			// Warehouse indexes are first mapped through GetOriginalWareHouseCard and then read
			// from the warehouse table; other indexes read the normal table. A null table or an
			// index outside 0..Length-1 yields 0 instead of throwing.
			if( IsWareHouseCard(target) )
				{
					target = GetOriginalWareHouseCard(target);
					if ((compWareHouseSuccessAllForStone == null) || (compWareHouseSuccessAllForStone.Length <= target) || (target<0)) return 0;
					return compWareHouseSuccessAllForStone[target];
				}
				
			// Both tables were filled by the last SetCompCardList call, so this reflects the
			// target chosen there.
			if ((compSuccessAllForStone == null) || (compSuccessAllForStone.Length <= target) || (target<0)) return 0;
			return compSuccessAllForStone[target];
		}

		/// <summary>
		/// [合成・強化カード]の保存された成功確率(%)を取得する：[対象カード]と[強化素材1]のみ倉庫対象
		/// </summary>
		public static int getCompSuccessForAbility( int target )
		{
			// Same lookup scheme as getCompSuccessForStone, but reading the ability tables;
			// out-of-range or missing data yields 0.
			if( IsWareHouseCard(target) )
				{
					target = GetOriginalWareHouseCard(target);
					if ((compWareHouseSuccessAllForAbility == null) || (compWareHouseSuccessAllForAbility.Length <= target) || (target<0)) return 0;
					return compWareHouseSuccessAllForAbility[target];
				}
			if ((compSuccessAllForAbility == null) || (compSuccessAllForAbility.Length <= target) || (target<0)) return 0;
			return compSuccessAllForAbility[target];
		}

		/// <summary>
		/// [合成・強化カード]の保存された成功確率(%)を取得する：[対象カード]と[強化素材1]のみ倉庫対象
		/// </summary>
		public static int getCompSuccessForExp( int target )
		{
			// Same lookup scheme, reading the exp tables; SetCompCardList adds these values
			// together across materials to get the experience to apply.
			if( IsWareHouseCard(target) )
				{
					target = GetOriginalWareHouseCard(target);
					if ((compWareHouseSuccessAllForExp == null) || (compWareHouseSuccessAllForExp.Length <= target) || (target<0)) return 0;
					return compWareHouseSuccessAllForExp[target];
				}
			if ((compSuccessAllForExp == null) || (compSuccessAllForExp.Length <= target) || (target<0)) return 0;
			return compSuccessAllForExp[target];
		}

		/// <summary>
		/// [合成・強化カード]の保存された成功フラグを取得する：[対象カード]と[強化素材1]のみ倉庫対象
		/// </summary>
		public static bool getCompSuccessForAwake( int target )
		{
			// Boolean variant of the same lookup; a missing table or out-of-range index yields
			// false.
			if( IsWareHouseCard(target) )
				{
					target = GetOriginalWareHouseCard(target);
					if ((compWareHouseSuccessAllForAwake == null) || (compWareHouseSuccessAllForAwake.Length <= target)|| (target<0)) return false;
					return compWareHouseSuccessAllForAwake[target];
				}

			if ((compSuccessAllForAwake == null) || (compSuccessAllForAwake.Length <= target)|| (target<0)) return false;
			return compSuccessAllForAwake[target];
		}

		/// <summary>
		/// [合成・強化カード]で実行した成功確率(%)を取得する
		/// </summary>
		public static int getCompSuccessForRivival( int target )
		{
			// Returns 0 for every target; the argument is not read.
			return 0;
		}

		/// <summary>
		/// [合成・強化カード]：[対象カード]と[素材カード1-5]の値を「相互排他」でセットする
		/// </summary>
		public static DbManager.CardInfo SetCompCardList(int target, int[] comp, CARD_COMP_REVIVAL revival = CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE)
		{
			// The target is stored before anything else because later steps, including the flash
			// and check helpers, read slot 0 as the current target.
			DbManager.Instance._compCard[0] = (ushort)target;
			DbManager.Instance._compRevival = revival;

			// 復刻専用画面が選ばれていたらnullにして、復刻チケットをもらえないようにする
			if(revival != CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NONE) comp = null;

			// All eight success tables are rebuilt for the new target before the material loop
			// below, since that loop reads them through getCompSuccessFor* per material index.
			// Each pair is built once for normal cards and once for warehouse cards.
			compSuccessAllForStone = GetCompSuccessAllForStone(target, false);
			compSuccessAllForAbility = GetCompSuccessAllForAbility(target, false);
			compSuccessAllForExp = GetCompSuccessAllForExp(target, false);
			compSuccessAllForAwake = GetCompSuccessAllForAwake(target, false);
			compWareHouseSuccessAllForStone = GetCompSuccessAllForStone(target, true);
			compWareHouseSuccessAllForAbility = GetCompSuccessAllForAbility(target, true);
			compWareHouseSuccessAllForExp = GetCompSuccessAllForExp(target, true);
			compWareHouseSuccessAllForAwake = GetCompSuccessAllForAwake(target, true);

			// comp配列からデータを詰める
			for (int i = 0; i < 5; ++i)
			{
				// Copies up to five materials; a null array (including the revival case above) or
				// a short array leaves the remaining slots at EmptyCardLoaclIndex. For example,
				// comp = {7, 9} fills slots 1 and 2 and empties slots 3–5.
				if ((comp != null) && (comp.Length >= (i+1)))
				{
					DbManager.Instance._compCard[i+1] = (ushort)comp[i];
				}
				else
				{
					DbManager.Instance._compCard[i+1] = Api.EmptyCardLoaclIndex;
				}
			}

			// The preview is a new CardInfo copied from the target; the stored target card itself
			// is not modified here.
			DbManager.CardInfo ret = new DbManager.CardInfo();

			// These three tables are indexed by base_rarelity below, so they must cover every rank
			// up to GetCardRankMax() - 1.
			int[] stone_max_table = Api.GetCardStoneCountList();
			int[] skill_max_table = Api.GetCardAbilityLevelMaxList();
			int[] sup_skill_max_table = Api.GetCardSupportAbilityLevelMaxList();


			DbManager.CardInfo tgt_info = GetCardInfoLoaclIndex(target);
			Ixrelin.DataSheet.ItemSheet12.ItemRecord tgt_data = tgt_info.getCard();
			
			// データ初期化
			ret.local_index = (short)target;
			ret.card_name = tgt_info.card_name;
			ret.level = tgt_info.level;
			ret.experience = tgt_info.experience;
			ret.experience_reserve = tgt_info.experience_reserve;
			ret.factor = tgt_info.factor;
			ret.skill_level = tgt_info.skill_level;
			ret.ability_level = tgt_info.ability_level;
			
			int total_exp = 0;

			// Converts the one-based rank from GetValueSbyte6 to a zero-based table index and
			// clamps it to 0..GetCardRankMax()-1. For example, with a rank max of 6, a value of 1
			// gives 0 and a value of 9 gives 5.
			int base_rarelity = tgt_data.GetValueSbyte6() - 1;
			if (base_rarelity < 0)
			{
				base_rarelity = 0;
			}
			else if(base_rarelity >= GetCardRankMax())
			{
				// レアリティの最大数がベースになる
				base_rarelity = GetCardRankMax() - 1;
			}

			// 復刻ベースの強化でデータを初期化してから、処理開始
			if (revival == CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_NORMAL)
			{
				// A normal revival raises factor and ability level by one step each, each capped
				// by the rank's table value. For example, factor 2 with a cap of 3 becomes 3, and
				// factor 3 stays 3.
				ret.factor += 1;		// 成長強化は1段階
				if (ret.factor > stone_max_table[base_rarelity])
				{
					ret.factor = (ushort)stone_max_table[base_rarelity];
				}

				ret.ability_level += 1;	// 能力強化は1段階
				// When GetValueSbyte8 returns 3, the support ability table supplies the cap;
				// otherwise the regular ability table does. The same split is repeated in each
				// branch below.
				if (tgt_data.GetValueSbyte8() == 3)	// サポートならSPカードテーブルを参照
				{
					if (ret.ability_level > sup_skill_max_table[base_rarelity])
					{
						ret.ability_level = (ushort)sup_skill_max_table[base_rarelity];
					}
				}
				else
				{
					if (ret.ability_level > skill_max_table[base_rarelity])
					{
						ret.ability_level = (ushort)skill_max_table[base_rarelity];
					}
				}
			}
			else if (revival == CARD_COMP_REVIVAL.CARD_COMP_REVIVAL_BOOST)
			{
				// A boost revival jumps factor and ability level straight to the rank's maximum,
				// regardless of their current values.
				ret.factor = (ushort)stone_max_table[base_rarelity];

				if (tgt_data.GetValueSbyte8() == 3)	// サポートならSPカードテーブルを参照
				{
					ret.ability_level = (ushort)sup_skill_max_table[base_rarelity];
				}
				else
				{
					ret.ability_level = (ushort)skill_max_table[base_rarelity];
				}
			}

			// 素材カードの効果を反映する
			for (int i = 0; i < 5; ++i)
			{
				// Reads the slot just filled above, so empty slots are skipped and a revival run
				// (which empties all materials) skips this whole loop.
				int index = DbManager.Instance._compCard[i+1];
				if (index != Api.EmptyCardLoaclIndex)
				{
					DbManager.CardInfo src_info = GetCardInfoLoaclIndex(index);
					Ixrelin.DataSheet.ItemSheet12.ItemRecord src_data = src_info.getCard();

					// 強化石が成功していたら
					if (getCompSuccessForStone(index) > 0)
					{
						// 対象カードと同じカードで素材の方が高いなら
						if(tgt_data.GetValueShort3() == src_data.GetValueShort3() && ret.factor < src_info.factor)
						{
							// A material with the same GetValueShort3 and a higher factor passes
							// its factor over. Otherwise the result is raised to target factor +
							// 1. That bound comes from tgt_info, not from ret, so several
							// materials do not stack: with target factor 2, two unrelated
							// materials still give 3, while a same-card material with factor 4
							// gives 4.
							ret.factor = src_info.factor;
						}
						// それ以外なら
						else if(ret.factor < tgt_info.factor + 1)
						{
							ret.factor = (ushort)(tgt_info.factor + 1);
						}
						// The cap is applied after either branch so a same-card material above the
						// rank limit cannot push the preview past it.
						if (ret.factor > stone_max_table[base_rarelity])
						{
							ret.factor = (ushort)stone_max_table[base_rarelity];
						}
					}

					// 特技石が成功していたら
					if (getCompSuccessForAbility(index) > 0)
					{
						// 対象カードと同じカードで素材の方が高いなら
						if(tgt_data.GetValueShort3() == src_data.GetValueShort3() && ret.ability_level < src_info.ability_level)
						{
							// Same rule as the factor step: copy a higher level from a same-card
							// material, or otherwise raise to target level + 1, then clamp by the
							// appropriate ability table.
							ret.ability_level = src_info.ability_level;
						}
						// それ以外なら
						else if(ret.ability_level < tgt_info.ability_level+1)
						{
							ret.ability_level = (ushort)(tgt_info.ability_level+1);
						}

						if (tgt_data.GetValueSbyte8() == 3)	// サポートならSPカードテーブルを参照
						{
							if (ret.ability_level > sup_skill_max_table[base_rarelity])
							{
								ret.ability_level = (ushort)sup_skill_max_table[base_rarelity];
							}
						}
						else
						{
							if (ret.ability_level > skill_max_table[base_rarelity])
							{
								ret.ability_level = (ushort)skill_max_table[base_rarelity];
							}
						}
					}
		
					// 強化アイテムが成功していたら
					total_exp += getCompSuccessForExp(index);
				}
			}
				
			// Experience from all materials is applied only after the loop, so the level cap is
			// taken from the preview after factor and ability changes.
			int lv_limit = ret.getMaxLevel();
			
			// Experience_reserve is the amount still needed for the next level. For example, with
			// 150 experience to apply and a reserve of 100, the first pass uses 100 and raises the
			// level; the reserve becomes GetNextLevelExperience() (say 200). The second pass uses
			// the remaining 50, leaving a reserve of 150.
			while (0 < total_exp)
			{
				int deposite = UnityEngine.Mathf.Min(total_exp, ret.experience_reserve);
				ret.experience_reserve -= (ushort)deposite;
				
				total_exp -= deposite;
				int reserve = ret.experience_reserve;
				if((ret.experience_reserve == 0)) // 経験値全消化
				{
					ret.level++;					// indexは自動で次Lvに進む
					// On reaching lv_limit, both the remaining experience and the reserve are set
					// to 0, which ends the loop and discards any excess experience.
					if( lv_limit <= ret.level )
					{
						total_exp = reserve = ret.experience_reserve = 0;
					}
					else
					{
						ret.experience_reserve = ret.GetNextLevelExperience();
					}
				}
			}

			return ret;
		}
		#endregion


		#region [ ゲーム内への設定値の制御 ]

		/// <summary>
		/// 要素ごとの落とし物の確率テーブルを返す：要素数は６
		/// </summary>
		public static int[] GetElementDropProbs()
		{
			// Built once on first call from six resident values (with defaults 0, 6, 11, 31, 61
			// and 101) and then reused. The cached array itself is returned, so a caller that
			// writes to it changes later results.
			if(elementDropProb == null)
			{
				elementDropProb = new int[6];
				elementDropProb[0] = DataSheet.Api.GetResidentInteger("elementDropProb0", 0);
				elementDropProb[1] = DataSheet.Api.GetResidentInteger("elementDropProb1", 6);
				elementDropProb[2] = DataSheet.Api.GetResidentInteger("elementDropProb2", 11);
				elementDropProb[3] = DataSheet.Api.GetResidentInteger("elementDropProb3", 31);
				elementDropProb[4] = DataSheet.Api.GetResidentInteger("elementDropProb4", 61);
				elementDropProb[5] = DataSheet.Api.GetResidentInteger("elementDropProb5", 101);
			}
			return elementDropProb;
		}
		/// <summary>
		/// RどのAPカードの合成値段かを返す
		/// </summary>
		public static int[] GetCompCardPriceList()
		{
			// One entry per rank, read from composePriceR1, composePriceR2 and so on; missing
			// values fall back to 30000.
			if( compCardPriceList == null){
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				compCardPriceList = new int[maxrare];
				
				// レアリティ数分ループ
				for( int i = 0; i < maxrare; i++){
					compCardPriceList[i] = DataSheet.Api.GetResidentInteger("composePriceR"+(i+1).ToString(),30000);
				}
			}
			return compCardPriceList;
		}	
		
		/// <summary>
		/// RどのAPカードの合成したらかもらえる経験値を返す
		/// </summary>
		public static int[] GetCompCardExpList() 
		{
			// One entry per rank from composeExpR{n}. A missing key returns -1, and any negative
			// value leaves that rank's entry at 0.
			if( compCardExpList == null){
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				compCardExpList = new int[maxrare];
				
				// レアリティ数分ループ
				for( int i = 0; i < maxrare; i++){
					// 値取得
					int exp = DataSheet.Api.GetResidentInteger("composeExpR"+(i+1).ToString(),-1);
					if (exp >= 0)	// 値が-1でなければ代入
					{
						compCardExpList[i] = exp;
					}
				}
			}
			return compCardExpList;
		}

		/// <summary>
		/// RごとのAPカードの石穴数を返す
		/// </summary>
		public static int[] GetCardStoneCountList()
		{
			// Loaded the same way from StoneCountR{n}, missing or negative values giving 0.
			if( stoneCountList == null){
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				stoneCountList = new int[maxrare];
				
				// レアリティ数分ループ
				for( int i = 0; i < maxrare; i++){
					// 値取得
					int StoneCount = DataSheet.Api.GetResidentInteger("StoneCountR"+(i+1).ToString(),-1);
					if (StoneCount >= 0)	// 値が-1でなければ代入
					{
						stoneCountList[i] = StoneCount;
					}
				}
			}
			// Unlike the other per-rank getters, this one returns a copy, so callers cannot alter
			// the cached stone counts.
			return (int[])stoneCountList.Clone();
		}

		/// <summary>
		/// RどのAPカードのコンプボーナス値を返す
		/// </summary>
		public static int[] GetCardStoneBonusList() 
		{
			// Lazily filled from completeBonusR{n}; negative or missing values leave 0 in that
			// rank's slot.
			if( CardStoneBonusList == null){
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				CardStoneBonusList = new int[maxrare];
				
				// レアリティ数分ループ
				for( int i = 0; i < maxrare; i++){
					// 値取得
					int CompleteBonus = DataSheet.Api.GetResidentInteger("completeBonusR"+(i+1).ToString(),-1);
					if (CompleteBonus >= 0)	// 値が-1でなければ代入
					{
						CardStoneBonusList[i] = CompleteBonus;
					}
				}
			}
			return CardStoneBonusList;
		}

		/// <summary>
		/// RやスキルのレベルMAX値を返す
		/// </summary>
		public static int[] GetCardAbilityLevelMaxList() 
		{
			// Lazily filled from AbilityLevelR{n}; its last entry also sizes the revival prefix
			// table in GetRevivalCompTicket.
			if( cardAbilityLevelMaxList == null){
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				cardAbilityLevelMaxList = new int[maxrare];
				
				// レアリティ数分ループ
				for( int i = 0; i < maxrare; i++){
					// 値取得
					int levelmax = DataSheet.Api.GetResidentInteger("AbilityLevelR"+(i+1).ToString(),-1);
					if (levelmax >= 0)	// 値が-1でなければ代入
					{
						cardAbilityLevelMaxList[i] = levelmax;
					}
				}
			}
			return cardAbilityLevelMaxList;
		}

		/// <summary>
		/// サポートカードのRやスキルのレベルMAX値を返す
		/// </summary>
		public static int[] GetCardSupportAbilityLevelMaxList() 
		{
			// Same scheme with SAbilityLevelR{n}, used whenever GetValueSbyte8 returns 3.
			if( cardSupportAbilityLevelMaxList == null){
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				cardSupportAbilityLevelMaxList = new int[maxrare];
				
				// レアリティ数分ループ
				for( int i = 0; i < maxrare; i++){
					// 値取得
					int levelmax = DataSheet.Api.GetResidentInteger("SAbilityLevelR"+(i+1).ToString(),-1);
					if (levelmax >= 0)	// 値が-1でなければ代入
					{
						cardSupportAbilityLevelMaxList[i] = levelmax;
					}
				}
			}
			return cardSupportAbilityLevelMaxList;
		}

		/// <summary>
		/// 合成のSEED画面のタップ時の確率
		/// </summary>
		public static int[,] GetCompCardSeedRatioList() 
		{
			// Rebuilt on every call with no caching. Rows 0–5 come from composeSeedL1..L6, row 6
			// from composeSeedIB and row 7 from composeSeedGB. Each value is a dash-separated
			// list, such as "10-20-30" giving 10, 20 and 30 in the first three columns.
			int[,] Percent = new int[8, 10];
			for (int i = 0; i< 6; i++)
			{
				string[] persents = DataSheet.Api.GetResidentString("composeSeedL" + (i +1).ToString(), string.Empty).Split('-');
				for (int j = 0; j < persents.Length; j++)
				{
					if (j >= 10)	// 10以上は受け取らない
						break;
					int InputInt = 0;
					// A token that fails to parse, including the single empty token from a missing
					// key, leaves 0 in that cell; columns past 9 are ignored.
					int.TryParse(persents[j], out InputInt);
					Percent[i, j] = InputInt;
				}
			}

			// Row 6 is filled with the same parsing rules as the rows above.
			string[] inputA = DataSheet.Api.GetResidentString("composeSeedIB", string.Empty).Split('-');
			for (int i = 0; i < inputA.Length; i++)
			{
				if (i >= 10)	// 10以上は受け取らない
						break;
				int InputInt = 0;
				int.TryParse(inputA[i], out InputInt);
				Percent[6, i] = InputInt;
			}
			string[] inputB = DataSheet.Api.GetResidentString("composeSeedGB", string.Empty).Split('-');
			for (int i = 0; i < inputB.Length; i++)
			{
				if (i >= 10)	// 10以上は受け取らない
						break;
				int InputInt = 0;
				int.TryParse(inputB[i], out InputInt);
				Percent[7, i] = InputInt;
			}
			return Percent;
		}

		/// <summary>
		/// 合成のSEED画面にある要素同じときの強化アップ
		/// </summary>
		public static int GetCompCardSeedMaterialBonus()
		{
			// Read fresh on each call, defaulting to 2 when the key is missing.
			return DataSheet.Api.GetResidentInteger("composeMaterialB",2);
		}

		/// <summary>
		/// 合成のABILITY画面のタップ時の確率
		/// </summary>
		public static int[,] GetCompCardAbilityRatioList() 
		{
			// Four rows, one per key in AbilityString order, each taking up to 12 dash-separated
			// integers. Unparsable or missing entries stay 0.
			int[,] Percent = new int[4, 12];
			string[] AbilityString = { "composeAbilityB","composeAbilityI","composeAbilityG","composeAbilityLB"};

			for (int i = 0; i< 4 ; i++)
			{
				string[] persents = DataSheet.Api.GetResidentString(AbilityString[i], string.Empty).Split('-');
				for (int j = 0; j < persents.Length; j++)
				{
					if (j >= 12)	// 12以上は受け取らない
						break;
					int InputInt = 0;
					int.TryParse(persents[j], out InputInt);
					Percent[i, j] = InputInt;
				}
			}
			return Percent;
		}

		/// <summary>
		/// サポートカードの時の拡張の基本スライス
		/// </summary>
		public static float GetSupportCardScale()
		{
			// Zero serves as the not-yet-loaded marker. If the sheet yields a negative value, the
			// field stays 0 and the sheet is read again on the next call.
			if(supportCardScale == 0)
			{
				float result = DataSheet.Api.GetResidentFloat("supportScale",-1);
				if(result >= 0)
				{
					supportCardScale = result;
				}
			}

			return supportCardScale;
		}

		/// <summary>
		/// 該当カード強化した時にもらえる復刻が獲得できる素材数
		/// </summary>
		public static int GetRevivalCompTicket(DbManager.CardInfo card, bool boost = false)
		{
			// 最初のみ配列作成
			if(revivalBoostCompMax == null)
			{
				// On first call, builds two running-total tables sized by the top rank's ability
				// maximum. For example, RevivalComp0 = 0, RevivalComp1 = 2 and RevivalComp2 = 3
				// give {0, 2, 5}, so a difference of two entries is the number of materials needed
				// between those levels.
				int[] skill_max_table = Api.GetCardAbilityLevelMaxList();
				int[] sup_skill_max_table = Api.GetCardSupportAbilityLevelMaxList();
				revivalBoostCompMax = new int[skill_max_table[GetCardRankMax() - 1]];
				revivalBoostCompSMax = new int[sup_skill_max_table[GetCardRankMax() - 1]];
				for(int i = 0; i < revivalBoostCompMax.Length; ++i)
				{
					int before   = DataSheet.Api.GetResidentInteger("RevivalComp" + i.ToString(), 0);
					revivalBoostCompMax[i] = (i > 0 ? revivalBoostCompMax[i - 1] : 0) + before;
				}
				for(int i = 0; i < revivalBoostCompSMax.Length; ++i)
				{
					int before   = DataSheet.Api.GetResidentInteger("SRevivalComp" + i.ToString(), 0);
					revivalBoostCompSMax[i] = (i > 0 ? revivalBoostCompSMax[i - 1] : 0) + before;
				}
			}

			// 「boost == false」は今いるLvより１段階上げる。Lv限界に達している時は抜ける
			int to_lv = card.ability_level;
			// The level cap comes from the card's rank and from its GetValueSbyte8 value.
			int lv_limit = GetCardAbilityLevelCapForBook(card.getCard().GetValueSbyte6(), card.getCard().GetValueSbyte8());
			if(boost)
			{
				to_lv = lv_limit;	// 制限はLv限界までboost可能
			}
			else
			{
				to_lv++;
				if(to_lv > lv_limit)
				{
					// 復刻の上昇は１段階
					to_lv = lv_limit;
				}
			}
			// 極稀に現在参照中のカードデータのAbiltiyLv(限界突破)がゲームデータのAbiltiyLvにない時がある
			if(card.ability_level > lv_limit)
			{
				// The passed card is modified here: an ability level above the cap is lowered to
				// the cap before it is used as a table index.
				card.ability_level = (ushort)lv_limit;
			}
			
			// boostならAbility,Seed関係なく取得できる
			if(!boost && to_lv == lv_limit)
			{
				// Without boost, any to_lv equal to the cap returns 0, including a one-step raise
				// that lands exactly on it. For example, level 4 with a cap of 5 gives to_lv 5 and
				// returns 0.
				return 0;
			}
			// 差を求める
			int dif = 0;
			// The difference of running totals gives the count between the current level and
			// to_lv. For example, with {0, 2, 5}, going from level 1 to level 2 gives 5 - 2 = 3.
			if(card.getCard().GetValueSbyte8() == 3)	// サポートならSPカードテーブルを参照
			{
				dif = revivalBoostCompSMax[to_lv] - revivalBoostCompSMax[card.ability_level];
			}
			else
			{
				dif = revivalBoostCompMax[to_lv] - revivalBoostCompMax[card.ability_level];
			}
			if(dif == 0 && boost == true)
			{
				// When a boost gains nothing on ability but the factor is still below the seed
				// cap, the result falls back to a rank-based price.
				int max_seed_lv = GetCardSeedLevelCapForBook(card.getCard().GetValueSbyte6());
				if(card.factor < max_seed_lv)
				{
					// 現在のランク値取得
					int price = GetRevivalPriceList(card.getCard().GetValueSbyte6() - 1);

					// ☆3以下は３枚。そうでないなら２枚
					if(card.getCard().GetValueSbyte6() <= 3)
					{
						// The price is read with GetValueSbyte6() - 1 (zero-based); ranks 3 and
						// below take three times that value, and higher ranks take twice it.
						return price * 3;
					}
					return price * 2;
				}
			}

			return dif;
		}
		
		// 復刻のタブ毎の必要購入枚数
		public static int GetRevivalPriceList(int card_class, Ixrelin.DataSheet.ItemSheet12.ItemRecord max_card = null)
		{
			// On first call, fills three per-rank arrays from RevivalR{n}, RevivalR{n}_MAX and
			// RevivalR{n}_SMAX; any negative or missing value leaves 0.
			if(revivalPriceList == null)
			{
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				revivalPriceList = new int[maxrare];
				revivalPriceListMax = new int[maxrare];
				revivalPriceListSMax = new int[maxrare];
			
				// レアリティ数分ループ
				for(int i = 0; i < maxrare; ++i)
				{
					// 値取得
					int price = DataSheet.Api.GetResidentInteger("RevivalR"+(i+1).ToString(),-1);
					if (price >= 0)	// 値が-1でなければ代入
					{
						revivalPriceList[i] = price;
					}
					int priceMax = DataSheet.Api.GetResidentInteger("RevivalR"+(i+1).ToString() + "_MAX",-1);
					if(priceMax >= 0)
					{
						revivalPriceListMax[i] = priceMax;
					}
					int pricesMax = DataSheet.Api.GetResidentInteger("RevivalR"+(i+1).ToString() + "_SMAX",-1);
					if(pricesMax >= 0)
					{
						revivalPriceListSMax[i] = pricesMax;
					}
				}
			}

			// 計算用途
			if(max_card == null)
			{
				// Here card_class is a zero-based rank index, unlike GetEvolveLevelList and
				// GetEvolvePriceList, which subtract 1 themselves.
				return revivalPriceList[card_class];
			}
			// 最大カード用途
			if(max_card.GetValueSbyte23() != 0)
			{
				// ☆3以下は３枚。そうでないなら２枚
				if(max_card.GetValueSbyte6() <= 3)
				{
					// When max_card's GetValueSbyte23 is nonzero, the base price is multiplied by
					// 3 for ranks up to 3 and by 2 above. Otherwise the SMAX or MAX table is
					// chosen by whether GetValueSbyte8 is 3.
					return revivalPriceList[card_class] * 3;
				}
				return revivalPriceList[card_class] * 2;
			}
			if(max_card.GetValueSbyte8() == 3)
			{
				return revivalPriceListSMax[card_class];
			}
			return revivalPriceListMax[card_class];
		}

		// 進化に必要なレベル
		public static int GetEvolveLevelList(int card_class)
		{
			if(evolveLevelList == null)
			{
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				evolveLevelList = new int[maxrare];
			
				// レアリティ数分ループ
				for(int i = 0; i < maxrare; ++i)
				{
					// Loaded from evolveLevelR{n}, negative or missing values giving 0.
					int lv = DataSheet.Api.GetResidentInteger("evolveLevelR" + (i + 1).ToString(), -1);
					if(lv >= 0)
					{
						evolveLevelList[i] = lv;
					}
				}
			}
			// card_class is one-based here: card_class 1 reads index 0, and 0 would index -1.
			return evolveLevelList[card_class - 1];
		}

		// 進化で要求されるコインの値
		public static int GetEvolvePriceList(int card_class)
		{
			if(evolvePriceList == null)
			{
				// 最大レアリティ数を取得
				int maxrare = Api.GetCardRankMax();
				// 最大レアリティ数だけ確保
				evolvePriceList = new int[maxrare];
			
				// レアリティ数分ループ
				for(int i = 0; i < maxrare; ++i)
				{
					// Loaded from evolvePriceR{n} with the same defaulting rule.
					int price = DataSheet.Api.GetResidentInteger("evolvePriceR" + (i + 1).ToString(), -1);
					if(price >= 0)
					{
						evolvePriceList[i] = price;
					}
				}
			}
			// One-based indexing, as in GetEvolveLevelList.
			return evolvePriceList[card_class - 1];
		}

		#endregion
		// ============================================================
		#region [ ゲーム内のUI画面更新と連動して使う制御 ]

		/// <summary>
		/// 拡張コンプが可能かどうか判定する
		/// </summary>
		public static EXPAND_CARD_COMP CheckExpandCardComp(ref int exitExpandCard, ref int reserveExpand)
		{
			// 対象カードの情報を取得
			DbManager.CardInfo tgt_info = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			// The target's sheet record is fetched but not read in this method.
			Ixrelin.DataSheet.ItemSheet12.ItemRecord tgt_data = tgt_info.getCard();

			// 素材カード配列は５枚
			int exitExpand = 0;
			// Counts materials in slots 1–5 for which IsExpandMaterial returns true; empty slots
			// are skipped.
			for(int i = 0; i < 5; ++i)
			{
				// カードが装着されていないなら次へ
				if(DbManager.Instance._compCard[1 + i] == EmptyCardLoaclIndex){ continue; }
	
				// 素材カードの情報を取得
				DbManager.CardInfo comp_info = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1 + i]);
				
				// 拡張素材かチェック
				if(comp_info.IsExpandMaterial()){ exitExpand++; }
			}
			// The number of open skill slots on the target, compared below against the number of
			// expand materials present.
			int reserveExpandCard = GetExpandMaterialFlashCount();

			// Both counts are passed back through the ref parameters, whatever the result.
			exitExpandCard = exitExpand;
			reserveExpand = reserveExpandCard;
			
			// 予約できないなら
			if(reserveExpand == 0 && exitExpandCard >= 1)
			{ return EXPAND_CARD_COMP.EXPAND_CARD_COMP_ERROR1; }
			
			// 要素が足りない
			if(exitExpand > reserveExpand)
			{ return EXPAND_CARD_COMP.EXPAND_CARD_COMP_ERROR2; }
			
			// 全部セーフ！
			return EXPAND_CARD_COMP.EXPAND_CARD_COMP_OK;
		}



		/// <summary>
		/// 拡張可能な要素かどうか。サポートは通常能力Lvが２倍になっているのでケア
		/// </summary>
		public static int GetExpandMaterialFlashCount()
		{
			// Counts skill slots that are unlocked by the target's ability level, defined
			// (nonzero) on the sheet record, and whose bit in skill_level is still clear.
			int needSkillCount = 0;

			// 拡張対象カード情報取得
			DbManager.CardInfo target = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			Ixrelin.DataSheet.ItemSheet12.ItemRecord target_info = target.getCard();

			int ability_level = target.ability_level;
			if(target_info.GetValueSbyte8() == 3)	// サポートカードなら
			{
				// When GetValueSbyte8 is 3, the level is rescaled before being compared against
				// the thresholds. For example, level 4 becomes (4 - 1) * 2 = 6.
				ability_level = (ability_level - 1) * 2;
			}

			// 2
			if(ability_level >= 2 && target_info.GetValueShort13() != 0 && (target.skill_level & 0x01) == 0) { needSkillCount++; }
			if(ability_level >= 2 && target_info.GetValueShort14() != 0 && (target.skill_level & 0x02) == 0) { needSkillCount++; }
			
			// 4
			if(ability_level >= 4 && target_info.GetValueShort15() != 0 && (target.skill_level & 0x04) == 0) { needSkillCount++; }
			if(ability_level >= 4 && target_info.GetValueShort16() != 0 && (target.skill_level & 0x08) == 0) { needSkillCount++; }
			
			// 6
			if(ability_level >= 6 && target_info.GetValueShort17() != 0 && (target.skill_level & 0x10) == 0) { needSkillCount++; }
			if(ability_level >= 6 && target_info.GetValueShort18() != 0 && (target.skill_level & 0x20) == 0) { needSkillCount++; }
			
			// 8
			if(ability_level >= 8 && target_info.GetValueShort19() != 0 && (target.skill_level & 0x40) == 0) { needSkillCount++; }
			if(ability_level >= 8 && target_info.GetValueShort20() != 0 && (target.skill_level & 0x80) == 0) { needSkillCount++; }
			
			// 10
			if(ability_level >= 10 && target_info.GetValueShort21() != 0 && (target.skill_level & 0x100) == 0) { needSkillCount++; }
			if(ability_level >= 10 && target_info.GetValueShort22() != 0 && (target.skill_level & 0x200) == 0) { needSkillCount++; }
			
			// 12
			if(ability_level >= 12 && target_info.GetValueShort23() != 0 && (target.skill_level & 0x400) == 0) { needSkillCount++; }
			if(ability_level >= 12 && target_info.GetValueShort24() != 0 && (target.skill_level & 0x800) == 0) { needSkillCount++; }

			// 合計値をぶっこぬく
			return needSkillCount;
		}

 		/// <summary>
		/// 素材カード(1-5)に対象と同じカードで★数・能力Lvが上回るものがあるか判定する
		/// </summary>
		public static TRANSFER_CARD_COMP CheckTransferCardComp()
		{
			// 対象カードの情報を取得
			DbManager.CardInfo tgt_info = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			// These flags and counts are evaluated against every nonempty material slot, and the
			// result is decided only after the loop.
			Ixrelin.DataSheet.ItemSheet12.ItemRecord tgt_data = tgt_info.getCard();

			// 特殊素材判定用
			bool err4 = false;
			// 能力名なしサポート判定用
			bool err5 = false;
			// 能力Lvの引継ぎ判定用
			bool success_p1 = false;
			// ★数の引継ぎ判定用
			bool success_p3 = false;
			// 能力Lvの引継ぎ対象外の素材数
			int num_success_failure2 = 0;
			// ★数の引継ぎ対象外の素材数
			int num_success_failure1 = 0;

			// 素材カード配列は５枚
			for(int i = 0; i < 5; ++i)
			{
				// カードが装着されていないなら次へ
				if(DbManager.Instance._compCard[1 + i] == EmptyCardLoaclIndex){ continue; }
	
				// 素材カードの情報を取得
				DbManager.CardInfo cmp_info = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1 + i]);
				Ixrelin.DataSheet.ItemSheet12.ItemRecord cmp_data = cmp_info.getCard();
	
				// 特殊素材が含まれているか
				if(cmp_data.GetValueShort1() == 749) { err4 = true; }
		
				// 能力名のないサポートカードが含まれているか
				if(cmp_data.GetValueSbyte8() == 3 && GetCompAbilityName(cmp_data) == string.Empty)
				{ err5 = true; }

				// 同じカードで★数が高いか
				if(tgt_data.GetValueShort3() == cmp_data.GetValueShort3() && tgt_info.factor < cmp_info.factor && !success_p3)
				{
					// Only the first qualifying material sets the flag. Because of the !success_p3
					// guard, a second qualifying material falls into the else branch and counts as
					// a failure. For example, two same-card materials that both have higher
					// factors give ERROR2, not VALID2.
					success_p3 = true;
				}
				else
				{
					num_success_failure1++;
				}

				// 同じカード・同じ能力名で能力Lvが高いか
				if(tgt_data.GetValueShort3() == cmp_data.GetValueShort3() && GetCompAbilityName(tgt_data) == GetCompAbilityName(cmp_data) && tgt_info.ability_level < cmp_info.ability_level && !success_p1)
				{
					// Same first-match rule for ability level. This also requires equal names from
					// GetCompAbilityName, so a same-card material with a different ability name
					// counts as a failure.
					success_p1 = true;
				}
				else
				{
					num_success_failure2++;
				}
			}
			// Results are ranked as ERROR4, ERROR5, then VALID3/2/1, then ERROR3/2/1. When no
			// material qualifies on either count, including when every slot is empty, the result
			// is OK.
			if(err4)
			{
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR4;
			}
			if(err5)
			{
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR5;
			}
			// ★数と能力Lvの両方を引き継げる
			if(success_p3 && num_success_failure1 == 0 && success_p1 && num_success_failure2 == 0)
			{
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_VALID3;
			}
			// ★数を引き継げる
			else if(success_p3 && num_success_failure1 == 0)
			{
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_VALID2;
			}
			// 能力Lvを引き継げる
			else if(success_p1 && num_success_failure2 == 0)
			{
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_VALID1;
			}
			// ★数・能力Lvとも引き継げるが対象外の素材が含まれている
			else if(success_p3 && num_success_failure1 > 0 && success_p1 && num_success_failure2 > 0)
			{ 
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR3;
			}
			// ★数を引き継げるが対象外の素材が含まれている
			else if(success_p3 && num_success_failure1 > 0)
			{
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR2;
			}
			// 能力Lvを引き継げるが対象外の素材が含まれている
			else if(success_p1 && num_success_failure2 > 0)
			{
				return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_ERROR1;
			}
			return TRANSFER_CARD_COMP.TRANSFER_CARD_COMP_OK;
		}
		
		/// <summary>
		/// 格上げ判定をする要素を返す
		/// </summary>
		public static bool[] IsTransferCardFlash()
		{
			// 返すレスポンダ
			bool[] success = new bool[5];
			// 対象カードの情報を取得
			DbManager.CardInfo tgt_info = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			// Builds one flag per material slot: index i describes slot i + 1, and empty slots
			// stay false.
			Ixrelin.DataSheet.ItemSheet12.ItemRecord tgt_data = tgt_info.getCard();

			for(int i = 0; i < 5; ++i)
			{
				// カードが装着されていないなら次へ
				if(DbManager.Instance._compCard[1 + i] == EmptyCardLoaclIndex){ continue; }
	
				// 素材カードの情報を取得
				DbManager.CardInfo cmp_info = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1 + i]);
				Ixrelin.DataSheet.ItemSheet12.ItemRecord cmp_data = cmp_info.getCard();
	
				//
				// 今いるカードのユニットと取得するカードのユニットが同じか
				if(tgt_data.GetValueShort3() == cmp_data.GetValueShort3())
				{
					// レアリティの取得
					if(tgt_info.factor < cmp_info.factor)
					{
						success[i] = true;
					}
					// 能力レベルの取得
					if(tgt_info.ability_level < cmp_info.ability_level)
					{
						success[i] = true;
					}
				}
			}
			return success;
		}
		
		
		/// <summary>
		/// DBのカード情報を参照して拡張ユニット素材の合成が可能か判定して値を返す
		/// </summary>
		public static CHARM_MATERIAL_EX_COMP CheckCharmMaterrialExComp()
		{
			// カード指定されていないならOKで抜ける
			DbManager.CardInfo target = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			// A null target lookup returns OK before any material is counted.
			if(target == null){ return CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_OK; }
			
			// 能力強化の成功確率を取得
			int success = GetCompSuccessForAbility(false);
			// Counts materials for which IsCharmMaterialEx returns true, across slots 1–5.
			int reserveCharmMaterialEx = GetCharmMaterialExCount();

			// 能力値MAXで拡張素材が含まれているときにエラー
			if(success == 0 && reserveCharmMaterialEx >= 1)
			{ return CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_ERROR3; }

			// 100%なら
			if(success == 100 && reserveCharmMaterialEx >= 1)
			{ return CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_ERROR2; }

			// 素材が重複中でエラー
			if(reserveCharmMaterialEx >= 2)
			{	
				return CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_ERROR1; 
			}

			// 全部セーフ！
			return CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_OK;
		}

		/// <summary>
		/// 拡張素材を表示するかどうか
		/// </summary>
		public static bool IsCharmMaterialExFlash()
		{
			// 値の取得
			CHARM_MATERIAL_EX_COMP success = CheckCharmMaterrialExComp();
			
			// 追加しても壊れない場合は点滅
			if(success == default(CHARM_MATERIAL_EX_COMP)
			 || success == CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_ERROR2
			 || success == CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_ERROR3
			 || success == CHARM_MATERIAL_EX_COMP.CHARM_MATERIAL_EX_COMP_OK
			 )
			{ return true; }
			
			// True when the check result is the enum's default value or ERROR2, ERROR3 or OK;
			// every other result gives false.
			return false;
		}

		/// <summary>
		/// 拡張素材で能力強化に適用できる可能性がある場合の点滅
		/// </summary>
		public static bool IsAbilityCompFlashForCharmMaterialEx()
		{
			int success = GetCompSuccessForAbility(false);
			int reserveCharmMaterialEx = GetCharmMaterialExCount();

			// True when the ability rate is under 100 and at least one charm material is attached;
			// this does not consult CheckCharmMaterrialExComp.
			if(success < 100 && reserveCharmMaterialEx >= 1)
			{ return true; }

			return false;
		}

		/// <summary>
		/// 拡張素材専用の特別素材カードが装着されている数
		/// </summary>
		public static int GetCharmMaterialExCount()
		{
			// 素材カード配列は５枚
			int exitExpand = 0;
			// Counts charm materials in slots 1–5 the same way CheckExpandCardComp counts expand
			// materials, skipping empty slots.
			for(int i = 0; i < 5; ++i)
			{
				// カードが装着されていないなら次へ
				if(DbManager.Instance._compCard[1 + i] == EmptyCardLoaclIndex){ continue; }

				// 素材カードの情報を取得
				DbManager.CardInfo comp_info = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1 + i]);
				
				// 拡張素材かチェック
				if(comp_info.IsCharmMaterialEx()){ exitExpand++; }
			}
			// 合計値を返す
			return exitExpand;
		}
		#endregion
	}
}
