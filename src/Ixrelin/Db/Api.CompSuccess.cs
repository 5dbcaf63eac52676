/*
 * Checks material combinations and computes success percentages for combining cards, all from the
 * shared DbManager.Instance state. In that state, _compCard[0] holds the main card's local index
 * and _compCard[1] to _compCard[5] hold up to five material indices, with empty slots set to
 * EmptyCardLoaclIndex. Stone (factor) and ability rates are computed in two ways: per selected
 * material and summed to a cap of 100, or per card in the normal or warehouse list for display.
 * Both use ratio tables and level caps from other Api methods, and a nonzero _compRevival forces
 * 100. The charm checks reuse the ability rate with the charm and fairy adjustments turned off.
 * The remaining members read and write evolve, revival, awake-step and connection-profile fields,
 * and trim strings to a UTF-8 byte limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Ixrelin.Db
{
	public partial class Api
	{
		//!@brief	カード合成判定
		public static CHARM_MATERIAL_COMP CheckCharmMaterrialComp(){
			//メインが無い
			DbManager.CardInfo maincard = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			// If the main slot resolves to no card, every charm rule is skipped and OK is
			// returned.
			if (maincard == null) 
			{
				return CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_OK;
			}
			//合成成功値を先に算出
			int percent = GetCompSuccessForAbility (false);
			int count	= GetCharmMaterialCount ();
			int exCount = GetCharmMaterialExCount ();
			// The first matching branch wins. With percent 85, count 2 and exCount 0, the check
			// passes ERROR5, ERROR4 (not 100), ERROR3 and ERROR1 (not below 80) and lands on
			// ERROR2. With percent 70 and count 2, it stops at ERROR3 before ERROR1 can match.
			if (exCount >= 1 && count >= 1) {
				return CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR5;
			} else if (percent == 100 && count >= 1) {
				return CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR4;
			} else if (percent < 80 && count >= 2) {
				return CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR3;
			} else if (percent < 80 && count >= 1) {
				return CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR1;
			} else if (count >= 2) {
				return CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR2;
			}
			// Reached when there is no charm material, or exactly one with a raw rate from 80 to
			// 99.
			return CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_OK;
		}

		//!@brief	合成決定ボタン点滅判定
		public static bool IsCharmMaterialFlash(){
			// The button flashes on OK, ERROR4 and ERROR5; ERROR1, ERROR2 and ERROR3 return false.
			CHARM_MATERIAL_COMP err = CheckCharmMaterrialComp ();
			if (err == CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_OK ||
				err == CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR4 ||
				err == CHARM_MATERIAL_COMP.CHARM_MATERIAL_COMP_ERROR5) {
				return true;
			}
			return false;
		}
		//!@brief	合成判定で点滅される合成確率かどうか
		public static bool IsAbilityCompFlashForCharmMaterial(){
			//合成成功値を先に算出
			int percent = GetCompSuccessForAbility (false);
			int count	= GetCharmMaterialCount ();
			int exCount = GetCharmMaterialExCount ();
			//×で終了
			if (exCount >= 1) {
				return false;
			}
			// True only in the band where a charm material is present and the rate is from 80 to
			// 99. For example, percent 90 with one charm gives true, while percent 100 or 79 gives
			// false.
			if (percent >= 80 && percent < 100 && count >= 1 ) {
				return true;
			}
			return false;
		}
		//!@brief	合成で必要なチャーム素材の数
		public static int GetCharmMaterialCount(){
			// Walks material slots _compCard[1] to _compCard[5] and counts those whose card
			// reports IsCharmMaterial(); empty slots are skipped before the lookup.
			int count = 0;
			//合成素材でチャーム素材が存在したら追加
			for(int i=0; i<5; i++){
				//[0]はメインカード
				if(DbManager.Instance._compCard[1+i] != EmptyCardLoaclIndex){
					// A non-empty slot must resolve to a card here, since the result is used
					// directly.
					DbManager.CardInfo target = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1+i]);
					if(target.IsCharmMaterial()){
						count ++;
					}
				}
			}
			return count;
		}

		//!@brief	合成判定
		public static WAKE_AUTO_ABILITY_COMP CheckWakeAutoAbilityComp(){
			//メインが無い
			DbManager.CardInfo maincard = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			// ERROR1 means at least one material qualifies through getCompSuccessForAwake while
			// the main card has no wake auto ability.
			if (maincard == null) 
			{
				return WAKE_AUTO_ABILITY_COMP.WAKE_AUTO_ABILITY_COMP_OK;
			}
			if (!maincard.HasWakeAutoAbility () && GetWakeAutoAbilityCount () >= 1) {
				return WAKE_AUTO_ABILITY_COMP.WAKE_AUTO_ABILITY_COMP_ERROR1;
			}
			return WAKE_AUTO_ABILITY_COMP.WAKE_AUTO_ABILITY_COMP_OK;
		}
		//!@brief	合成位覚醒で判定される材料の数を求める
		public static int GetWakeAutoAbilityCount(){
			// Counts the non-empty material slots for which getCompSuccessForAwake returns true
			// for that card's local index.
			int count = 0;
			//合成素材で覚醒自動能力が存在したら追加
			for(int i=0; i<5; i++){
				//[0]はメインカード
				if(DbManager.Instance._compCard[1+i] != EmptyCardLoaclIndex){
					DbManager.CardInfo target = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1+i]);
					if(getCompSuccessForAwake(target.local_index)){
						count ++;
					}
				}
			}
			return count;
		}

		//!@brief	ステップ覚醒ポップアップ判定
		public static bool IsAwakeAutoAbilityStep(){
			// The reverse of the ERROR1 case in CheckWakeAutoAbilityComp: the step popup applies
			// when the main card already has a wake auto ability and at least one material
			// qualifies.
			DbManager.CardInfo maincard = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
			if (maincard == null) {
				return false;
			}
			if (maincard.HasWakeAutoAbility () && GetWakeAutoAbilityCount () > 0) {
				return true;
			}
			return false;
		}

		//!@brief	合成料金
		public static int GetCompCardPrice(){
			// Adds the GetCompCardPrice of each material in slots 1 to 5; the main card adds
			// nothing, and with no materials the price is 0.
			int result = 0;
			for(int i=0; i<5; i++){
				//[0]はメインカード
				if(DbManager.Instance._compCard[1+i] != EmptyCardLoaclIndex){
					DbManager.CardInfo target = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1+i]);
					result += target.GetCompCardPrice();
				}
			}
			return result;
		}

		//	!@brief	経験値合成の成功値の合計を返す
		public static int GetCompSuccessTotalForExp(){
			// Stays 0 when the main slot is empty. Otherwise each material reports its own
			// experience value relative to the main card's local index, and the values are added
			// with no cap.
			int result = 0;
			if(DbManager.Instance._compCard[0] != EmptyCardLoaclIndex){
				for(int i=0; i<5; i++){
					//[0]はメインカード
					if(DbManager.Instance._compCard[1+i] != EmptyCardLoaclIndex){
						DbManager.CardInfo target = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1+i]);
						result += target.GetCompSuccessForExp(DbManager.Instance._compCard[0]);
					}
				}
			}
			return result;
		}
		//	!@brief	パーセンテージの算出をして返す
		private static int[] GetCompSuccessAllForExp(int target, bool wareHouse = false){
			// Builds one entry per card in the chosen list (the warehouse list when wareHouse is
			// true), aligned by position so that result[i] belongs to cardList[i]; skipped entries
			// stay 0.
			DbManager.CardInfo[] cardList = null;
			if (wareHouse) {
				cardList = DbManager.Instance._wareHouseCardInfo;
			} else {
				cardList = DbManager.Instance._cardInfo;
			}
			int[] result = new int[cardList.Length];

			if (target != EmptyCardLoaclIndex) {
				for (int i=0; i<cardList.Length; i++) {
					//カードが存在しないならスキップ
					if( cardList[i].local_index == EmptyCardLoaclIndex )
					{
						continue;
					}
					// Negative local indices are also treated as no card.
					if( 0 > cardList[i].local_index )
					{
						continue;
					}
					//対象カードと同一ならスキップ
					if( target == cardList[i].local_index )
					{
						// The target cannot be its own material, so its entry stays 0.
						continue;
					}

					DbManager.CardInfo source = cardList[i];
					result[i] = source.GetCompSuccessForExp (target);
				}
			}
			return result;
		}

		//	!@brief	パーセンテージの算出をして返す
		private static bool[] GetCompSuccessAllForAwake(int target, bool wareHouse = false){

			DbManager.CardInfo[] cardList = null;
			if (wareHouse) {
				cardList = DbManager.Instance._wareHouseCardInfo;
			} else {
				cardList = DbManager.Instance._cardInfo;
			}
			// Flags each card that could awaken the target: either it is a wake auto ability
			// material, or it shares the target's GetValueShort3 value and has at least one wake
			// auto ability.
			bool[] result = new bool[cardList.Length];


			if (target != EmptyCardLoaclIndex) {
				// The target must resolve to a card, since targetCard is used without a null
				// check.
				DbManager.CardInfo targetCard = GetCardInfoLoaclIndex (target);
				DataSheet.ItemSheet12.ItemRecord targetData = targetCard.getCard();
				for (int i=0; i<cardList.Length; i++) {
					//カードが存在しないならスキップ
					if( cardList[i].local_index == EmptyCardLoaclIndex )
					{
						continue;
					}
					if( 0 > cardList[i].local_index )
					{
						continue;
					}
					//対象カードと同一ならスキップ
					if( target == cardList[i].local_index )
					{
						continue;
					}

					DbManager.CardInfo source = cardList[i];
					//覚醒自動能力素材なら対象
					if( source.IsWakeAutoAbilityMaterial() ){
						result[i] = true;
					}
					//同カードシートのuidで覚醒自動能力を持つなら対象
					else if( targetCard.getCard().GetValueShort3() == source.getCard().GetValueShort3() &&
						     source.GetWakeAutoAbilityExistCount() > 0){
						result[i] = true;
					}
				}
			}
			return result;
		}

		//	!@brief	合成対象の倍率を返す
		private static float GetCompTargetScale(bool gacha, float gacha_scale, float ingame_scale, int base_class, int material_class ){
			// Starts from the gacha or in-game base scale and adds a penalty when the material
			// class is below the base class; an equal or higher class adds nothing, and the gacha
			// path doubles the penalty. Example: gacha_scale 3.0 with base 5 and material 4 gives
			// -1, doubled to -2, so 1.0; the in-game path with ingame_scale 3.0 gives 2.0. Any
			// result at or below 1.0 becomes 1.0.
			float result = 1.0f;
			//	ガチャ
			if (gacha) {
				int luck_bonus = (material_class - base_class);
				//	0以上なら0にする
				if (luck_bonus >= 0) {
					luck_bonus = 0;
				} else {
					//	負なら２倍
					luck_bonus = luck_bonus * 2;
				}
				result = gacha_scale + luck_bonus;
				//	最終価が1.0以下だったら1.0f
				if (result <= 1.0f) {
					result = 1.0f;
				}
			}
			//	インゲーム
			else {
				int luck_bonus = (material_class - base_class);
				if (luck_bonus >= 0) {
					luck_bonus = 0;
				}
				result = ingame_scale + luck_bonus;
				if (result <= 1.0f) {
					result = 1.0f;
				}
			}
			return result;
		}

		//!@brief	所属系名を取得
		public static string GetCompAbilityName(DataSheet.ItemSheet12.ItemRecord card){
			// Prefers GetValueString6 and falls back to GetValueString5 when it is empty. An empty
			// return is what the ability calculators treat as no group, and they then return 0.
			if (card.GetValueString6() != string.Empty) {
				return card.GetValueString6();
			}
			return card.GetValueString5();
		}

		//	!@brief	パーセンテージの算出をして返す
		private static int[] GetCompSuccessAllForStone(int target, bool wareHouse = false){

			// Each card in the chosen list gets the rate it would give alone as a material toward
			// the target, capped at 100; skipped cards stay at 0.
			DbManager.CardInfo[] cardList = null;
			if (wareHouse) {
				cardList = DbManager.Instance._wareHouseCardInfo;
			} else {
				cardList = DbManager.Instance._cardInfo;
			}
			int[] result = new int[cardList.Length];


			//素材ボーナス
			int comp_bonus = GetCompCardSeedMaterialBonus();
			//合成確率
			int[,] comp_ratio = GetCompCardSeedRatioList();
			//合成可能値
			int[] comp_max = GetCardStoneCountList ();

			if (target != EmptyCardLoaclIndex) {
				DbManager.CardInfo targetCard = GetCardInfoLoaclIndex (target);
				DataSheet.ItemSheet12.ItemRecord targetData = targetCard.getCard();
				// Sbyte6 holds a 1-based rank. It is turned into a 0-based index and clamped to
				// the range 0 to GetCardRankMax()-1 so the cap table lookup stays in range; for
				// example, a raw value of 0 becomes -1 and is clamped to 0.
				int targetRank = targetData.GetValueSbyte6() - 1;
				if (targetRank < 0) {
					targetRank = 0;
				} else if (targetRank >= GetCardRankMax ()) {
					targetRank = GetCardRankMax () - 1;
				}
				// A target whose factor has already reached the cap for its rank gets an all-zero
				// result.
				if (targetCard.factor >= comp_max [targetRank]) {
					return result;
				}
				int bonus = GetCompBouns();
				//ジョブ一致
				int base_job = targetData.GetValueSbyte9();
				for (int i=0; i<cardList.Length; i++) {
					//カードが存在しないならスキップ
					if( cardList[i].local_index == EmptyCardLoaclIndex )
					{
						continue;
					}
					if( 0 > cardList[i].local_index )
					{
						continue;
					}
					//対象カードと同一ならスキップ
					if( target == cardList[i].local_index )
					{
						continue;
					}

					DbManager.CardInfo source = cardList[i];
					DataSheet.ItemSheet12.ItemRecord sourceData = source.getCard();
					//ランク
					int sourceRank = sourceData.GetValueSbyte6() - 1;
					if (sourceRank < 0) {
						sourceRank = 0;
					} else if (sourceRank >= GetCardRankMax ()) {
						sourceRank = GetCardRankMax () - 1;
					}
					//合成確率
					int per = 0;
					// The ratio table's column is the target's factor, so a rate is read only
					// while the factor is below 10. At 10 or more, per stays 0 and the bonus step
					// below adds nothing.
					if (10 > targetCard.factor) {
						int stone_per = comp_ratio [sourceRank, targetCard.factor];
						//同カードシートのuidで素材の値が大きいなら100%
						if (targetData.GetValueShort3() == sourceData.GetValueShort3() && targetCard.factor < source.factor) {
							per = 100;
						}
						//	同一カードなら基本値+加算値
						else if (targetData.GetValueShort3() == sourceData.GetValueShort3()) {
							if (sourceData.GetValueSbyte3 () != 0) {
								// A same-card source adds row 7 of comp_ratio when its own Sbyte3
								// is nonzero and row 6 otherwise, on top of the rank-based rate.
								per = stone_per + comp_ratio [7, targetCard.factor];
							} else {
								per = stone_per + comp_ratio [6, targetCard.factor];
							}
						}
						//	素材カードで同じジョブならボーナス倍
						else if (sourceData.GetValueSbyte8 () == 4 && base_job == sourceData.GetValueSbyte9()) {
							// A source whose Sbyte8 is 4 is multiplied by comp_bonus when its
							// Sbyte9 matches the target's or equals 8. Any other source whose
							// Sbyte9 differs from the target's gets 0.
							per = stone_per * comp_bonus;
						} else if (sourceData.GetValueSbyte8 () == 4 && sourceData.GetValueSbyte9() == 8) {
							per = stone_per * comp_bonus;
						}
						//	ジョブが一致したら基本値
						else if (base_job == sourceData.GetValueSbyte9()) {
							per = stone_per;
						}
						//成功確率の倍率を掛ける
						if (sourceData.GetValueFloat3 () > 0.0f) {
							// A positive Float3 scales the rate and the result is truncated toward
							// zero; for example, 15 times 1.5 gives 22.
							per = (int)( (float)per * sourceData.GetValueFloat3 () );
						}
					}
					//ボーナス加算
					if (bonus > 0 && per > 0) {
						// The shared bonus is a percentage of per, rounded down but never below 1
						// when it applies. Per 30 with bonus 10 adds 3, giving 33; per 5 with
						// bonus 10 would add 0, which is raised to 1, giving 6.
						int text_per = (per * bonus) / 100;
						if (text_per == 0) {
							text_per = 1;
						}
						per += text_per;
					}
					result [i] = per;
					if (result [i] >= 100) {
						result [i] = 100;
					}
				}
			}
			return result;
		}

		//	!@brief	パーセンテージの算出をして返す
		public static int GetCompSuccessForStone(){

			// Sums each selected material's rate toward the main card's factor, using the same
			// rules as GetCompSuccessAllForStone, and caps the total at 100. For example,
			// materials giving 40 and 70 total 110, which is returned as 100.
			int result = 0;
			//素材ボーナス
			int comp_bonus = GetCompCardSeedMaterialBonus();
			//合成確率
			int[,] comp_ratio = GetCompCardSeedRatioList();
			//合成可能値
			int[] comp_max = GetCardStoneCountList ();

			if(DbManager.Instance._compCard[0] != EmptyCardLoaclIndex){
				DbManager.CardInfo targetCard = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
				//メインカードが取得できなければ0
				if (targetCard == null) {
					return 0;
				}
				DataSheet.ItemSheet12.ItemRecord targetData = targetCard.getCard();
				//ランク
				int targetRank = targetData.GetValueSbyte6() - 1;
				if (targetRank < 0) {
					targetRank = 0;
				} else if (targetRank >= GetCardRankMax ()) {
					targetRank = GetCardRankMax () - 1;
				}
				// A capped main card returns 0 even when revival is set, because this check runs
				// first.
				if (targetCard.factor >= comp_max [targetRank]) {
					return 0;
				}
				//蘇生有効ならMAX
				if ((int)(DbManager.Instance._compRevival) != 0) {
					return 100;
				} else {
					int bonus = GetCompBouns();
					//ジョブ一致
					int base_job = targetData.GetValueSbyte9();

					//合成素材ごとに算出
					for(int i=0; i<5; i++){
						//カードが存在しないならスキップ
						if(DbManager.Instance._compCard[1+i] == EmptyCardLoaclIndex){
							continue;
						}
						// Only empty slots are skipped here; unlike the per-card version, there is
						// no check for a negative index or for the main card itself.
						DbManager.CardInfo source = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1+i]);
						DataSheet.ItemSheet12.ItemRecord sourceData = source.getCard();
						//ランク
						int sourceRank = sourceData.GetValueSbyte6() - 1;
						if (sourceRank < 0) {
							sourceRank = 0;
						} else if (sourceRank >= GetCardRankMax ()) {
							sourceRank = GetCardRankMax () - 1;
						}
						//合成確率
						int per = 0;
						if (10 > targetCard.factor) {
							int stone_per = comp_ratio[sourceRank,targetCard.factor];
							//同カードシートのuidで素材の値が大きいなら100%
							if (targetData.GetValueShort3 () == sourceData.GetValueShort3() && targetCard.factor < source.factor) {
								per = 100;
							}
							//	同一カードなら基本値+加算値
							else if (targetData.GetValueShort3 () == sourceData.GetValueShort3 ()) {
								if (sourceData.GetValueSbyte3 () != 0) {
									per = stone_per + comp_ratio [7, targetCard.factor];
								} else {
									per = stone_per + comp_ratio [6, targetCard.factor];
								}
							}
							//	素材カードで同じジョブならボーナス倍
							else if (sourceData.GetValueSbyte8 () == 4 && base_job == sourceData.GetValueSbyte9 ()) {
								per = stone_per * comp_bonus;
							} else if (sourceData.GetValueSbyte8 () == 4 && sourceData.GetValueSbyte9() == 8) {
								per = stone_per * comp_bonus;
							}
							//	ジョブが一致したら基本値
							else if (base_job == sourceData.GetValueSbyte9 ()) {
								per = stone_per;
							}
							//成功確率の倍率を掛ける
							if (sourceData.GetValueFloat3 () > 0.0f) {
								per = (int)( (float)per * sourceData.GetValueFloat3 () );
							}
						}
						//	ボーナス加算
						if (bonus > 0 && per > 0) {
							int text_per = (per * bonus) / 100;
							if (text_per == 0) {
								text_per = 1;
							}
							per += text_per;
						}
						result += per;
					}
				}
			}
			if (result >= 100) {
				result = 100;
			}
			return result;
		}

		//	!@brief	パーセンテージの算出をして返す
		private static int[] GetCompSuccessAllForAbility(int target, bool wareHouse = false){

			DbManager.CardInfo[] cardList = null;
			if (wareHouse) {
				cardList = DbManager.Instance._wareHouseCardInfo;
			} else {
				cardList = DbManager.Instance._cardInfo;
			}
			// Gives per-card ability-level rates toward the target, aligned with the chosen list.
			// All entries stay 0 when the target is at its rank's level cap or has an empty group
			// name from GetCompAbilityName.
			int[] result = new int[cardList.Length];

			//合成確率
			int[,] comp_ratio = GetCompCardAbilityRatioList();
			int[] comp_max = GetCardAbilityLevelMaxList ();
			int[] comp_max_support = GetCardSupportAbilityLevelMaxList ();

			if (target != EmptyCardLoaclIndex) {
				DbManager.CardInfo targetCard = GetCardInfoLoaclIndex (target);
				DataSheet.ItemSheet12.ItemRecord targetData = targetCard.getCard();
				//ランク
				int targetRank = targetData.GetValueSbyte6() - 1;
				if (targetRank < 0) {
					targetRank = 0;
				} else if (targetRank >= GetCardRankMax ()) {
					targetRank = GetCardRankMax () - 1;
				}
				// A target whose Sbyte8 is 3 is checked against the support level cap table; every
				// other target is checked against the normal one.
				if (targetData.GetValueSbyte8 () == 3) {
					if (targetCard.ability_level >= comp_max_support [targetRank]) {
						return result;
					}
				} else if (targetCard.ability_level >= comp_max [targetRank]) {
					return result;
				}
				int bonus = GetCompBouns();
				//所属系無し
				string comp_check = GetCompAbilityName(targetData);
				if ( comp_check == string.Empty ) {
					return result;
				}
				for (int i=0; i<cardList.Length; i++) {
					//カードが存在しないならスキップ
					if( cardList[i].local_index == EmptyCardLoaclIndex )
					{
						continue;
					}
					if( 0 > cardList[i].local_index )
					{
						continue;
					}
					//対象カードと同一ならスキップ
					if( target == cardList[i].local_index )
					{
						continue;
					}
					DbManager.CardInfo source = cardList[i];
					DataSheet.ItemSheet12.ItemRecord sourceData = source.getCard();
					// A source whose Sbyte8 is 4 never contributes to ability rates and keeps 0.
					if (sourceData.GetValueSbyte8 () == 4) {
						continue;
					}
					//合成確率
					int per = 0;
					//能力レベルを0起点に変換する
					int comp_target_level = (targetCard.ability_level);
					if (targetData.GetValueSbyte8 () == 3) {
						//サポートは2倍換算
						comp_target_level = comp_target_level * 2 - 1;
					}
					comp_target_level--;
					//	スキルレベルを0起点に変換する
					int comp_source_level = (source.ability_level);
					if (sourceData.GetValueSbyte8 () == 3) {
						//サポートは2倍換算
						comp_source_level = comp_source_level * 2 - 2;
						if (comp_source_level <= 0) {
							comp_source_level = 1;
						}
					}
					comp_source_level--;
					//	所属系が同一系統かつ配列の範囲内なら
					if (comp_check == GetCompAbilityName(sourceData) && comp_target_level < 12 && comp_source_level <= 12) {

						// Reached only when the group names match, the target column is below 12
						// and the source column is at most 12; otherwise per stays 0. Row 0 gives
						// the base rate by target column and row 3 the multiplier by source
						// column.
						int spec_per = comp_ratio [0, comp_target_level];
						//	同カードシートのuidで素材の能力レベルが高いなら100%
						if (targetData.GetValueShort3 () == sourceData.GetValueShort3 () && targetCard.ability_level < source.ability_level) {
							per = 100;
						}
						//	同カードシートのuidで素材のランクが同等以上なら加算値を足す
						else if( targetData.GetValueShort3 () == sourceData.GetValueShort3 () 
							&& targetData.GetValueSbyte6() <= sourceData.GetValueSbyte6() ){
							if (targetData.GetValueSbyte3 () != 0) {
								// A same-card source of equal or higher rank adds row 2 when the
								// target's Sbyte3 is nonzero and row 1 otherwise; here the
								// target's Sbyte3 decides, while the stone rates use the source's.
								per = spec_per * comp_ratio [3, comp_source_level] + comp_ratio [2, comp_target_level];
							} else {
								per = spec_per * comp_ratio [3, comp_source_level] + comp_ratio [1, comp_target_level];
							}
						}
						//所属系が一致したら素材レベルの倍率を掛ける
						else {
							// Example: a base rate of 10 from row 0 and a multiplier of 2 from row
							// 3 give 20 before the bonus.
							per = spec_per * comp_ratio [3, comp_source_level];
						}
					}
					//ボーナス加算
					if (bonus > 0 && per > 0) {
						int text_per = (per * bonus) / 100;
						if (text_per == 0) {
							text_per = 1;
						}
						per += text_per;
					}
					result [i] = per;
					if (result [i] >= 100) {
						result [i] = 100;
					}
				}
			}
			return result;
		}
		//	!@brief	パーセンテージの算出をして返す
		public static int GetCompSuccessForAbility(bool charm = true){

			// Sums each selected material's ability rate toward the main card, using the same
			// rules as GetCompSuccessAllForAbility. When charm is true, it then applies the charm
			// or fairy adjustment chosen from the materials' Sbyte20 values, and caps the result
			// at 100.
			int result = 0;
			//合成確率
			int[,] comp_ratio = GetCompCardAbilityRatioList();
			int[] comp_max = GetCardAbilityLevelMaxList ();
			int[] comp_max_support = GetCardSupportAbilityLevelMaxList ();
			//妖精が存在しているかのチェック
			bool comp_fairy_download = false;
			bool comp_charm_download = false;

			if(DbManager.Instance._compCard[0] != EmptyCardLoaclIndex){
				DbManager.CardInfo targetCard = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
				//メインカードが取得できなければ0
				if (targetCard == null) {
					return 0;
				}
				DataSheet.ItemSheet12.ItemRecord targetData = targetCard.getCard();
				//ランク
				int targetRank = targetData.GetValueSbyte6() -1;
				if (targetRank < 0) {
					targetRank = 0;
				} else if (targetRank >= GetCardRankMax ()) {
					targetRank = GetCardRankMax () - 1;
				}
				if (targetData.GetValueSbyte8 () == 3) {
					if (targetCard.ability_level >= comp_max_support [targetRank]) {
						return 0;
					}
				} else if (targetCard.ability_level >= comp_max [targetRank]) {
					return 0;
				}
				//蘇生有効ならMAX
				if ((int)(DbManager.Instance._compRevival) != 0) {
					return 100;
				} else {
					int bonus = GetCompBouns();
					//所属系無し
					string comp_check = GetCompAbilityName(targetData);
					if ( comp_check == string.Empty ) {
						return 0;
					}

					//合成素材ごとに算出
					for(int i=0; i<5; i++){
						//カードが存在しないならスキップ
						if(DbManager.Instance._compCard[1+i] == EmptyCardLoaclIndex){
							continue;
						}
						// Unlike the per-card version, a source whose Sbyte8 is 4 is not skipped
						// here. Sbyte20 is read before any rate check, so a charm or fairy
						// material sets its flag even if it adds 0 itself.
						DbManager.CardInfo source = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1+i]);
						DataSheet.ItemSheet12.ItemRecord sourceData = source.getCard();
						//妖精枠を使用しているのかのチェック
						if (sourceData.GetValueSbyte20 () == 1) {
							comp_fairy_download = true;
						}
						if (sourceData.GetValueSbyte20 () == 2) {
							comp_charm_download = true;
						}
						//合成確率
						int per = 0;
						//能力レベルを0起点に変換する
						int comp_target_level = (targetCard.ability_level);
						if (targetData.GetValueSbyte8 () == 3) {
							//サポートは2倍換算
							comp_target_level = comp_target_level * 2 - 1;
						}
						comp_target_level--;
						//	スキルレベルを0起点に変換する
						int comp_source_level = (source.ability_level);
						if (sourceData.GetValueSbyte8 () == 3) {
							//サポートは2倍換算
							comp_source_level = comp_source_level * 2 - 2;
							if (comp_source_level <= 0) {
								comp_source_level = 1;
							}
						}
						comp_source_level--;
						//	所属系が同一系統かつ配列の範囲内なら
						if (comp_check == GetCompAbilityName(sourceData) && comp_target_level < 12 && comp_source_level <= 12) {
							int spec_per = comp_ratio [0, comp_target_level];
							//	同カードシートのuidで素材の能力レベルが高いなら100%
							if (targetData.GetValueShort3 () == sourceData.GetValueShort3 () && targetCard.ability_level < source.ability_level) {
								per = 100;
							}
							//	同カードシートのuidで素材のランクが同等以上なら加算値を足す
							else if( targetData.GetValueShort3 () == sourceData.GetValueShort3 () 
								&& targetData.GetValueSbyte6() <= sourceData.GetValueSbyte6() ){
								if (targetData.GetValueSbyte3 () != 0) {
									per = spec_per * comp_ratio [3, comp_source_level] + comp_ratio [2, comp_target_level];
								} else {
									per = spec_per * comp_ratio [3, comp_source_level] + comp_ratio [1, comp_target_level];
								}
							}
							//所属系が一致したら素材レベルの倍率を掛ける
							else {
								per = spec_per * comp_ratio [3, comp_source_level];
							}
						}
						//ボーナス加算
						if (bonus > 0 && per > 0) {
							int text_per = (per * bonus) / 100;
							if (text_per == 0) {
								text_per = 1;
							}
							per += text_per;
						}
						result += per;
					}
				}
			}
			//チャーム素材があれば1.5倍
			if (comp_charm_download && charm) {
				// A charm raises the total by half, rounded down, and takes precedence over the
				// fairy rule; 60 becomes 90, and 70 becomes 105 before the cap brings it to 100.
				result += (result / 2);
			}
			//妖精素材があり80以上ならMAX
			else if( result >= 80 && comp_fairy_download && charm){
				// The fairy rule lifts a total of 80 or more to 100, and it only applies when no
				// charm material is present.
				result = 100;
			}
			if (result >= 100) {
				result = 100;
			}
			return result;
		}

		//	!@brief	ボーナス情報
		public static List<List<COMP_BONUS_TYPE>> GetCompCardBonus(){
			// Returns five lists, one per material slot in order, each holding the bonus types
			// that material earns against the main card. Empty slots and a missing main card leave
			// lists empty. A material can earn several types, and SAME_JOB is added twice when
			// both Sbyte8 and Sbyte9 match.
			List<List<COMP_BONUS_TYPE>> result = new List<List<COMP_BONUS_TYPE>> ();
			result.Add (new List<COMP_BONUS_TYPE> ());
			result.Add (new List<COMP_BONUS_TYPE> ());
			result.Add (new List<COMP_BONUS_TYPE> ());
			result.Add (new List<COMP_BONUS_TYPE> ());
			result.Add (new List<COMP_BONUS_TYPE> ());
			if(DbManager.Instance._compCard[0] != EmptyCardLoaclIndex){
				DbManager.CardInfo targetCard = GetCardInfoLoaclIndex(DbManager.Instance._compCard[0]);
				//メインカードが取得できなければ終了
				if (targetCard == null) {
					return result;
				}
				DataSheet.ItemSheet12.ItemRecord targetData = targetCard.getCard();
				//ランク
				int targetRank = targetData.GetValueSbyte6() - 1;
				if (targetRank < 0) {
					targetRank = 0;
				} else if (targetRank >= GetCardRankMax ()) {
					targetRank = GetCardRankMax () - 1;
				}
				int target_job = targetData.GetValueSbyte8 ();
				int target_family = targetData.GetValueSbyte9 ();
				string target_card_name = targetCard.card_name;
				//合成素材ごとに判定
				for(int i=0; i<5; i++){
					//カードが存在しないならスキップ
					if(DbManager.Instance._compCard[1+i] == EmptyCardLoaclIndex){
						continue;
					}
					DbManager.CardInfo source = GetCardInfoLoaclIndex(DbManager.Instance._compCard[1+i]);
					DataSheet.ItemSheet12.ItemRecord sourceData = source.getCard();
					//ランク
					int sourceRank = sourceData.GetValueSbyte6() - 1;
					if (sourceRank < 0) {
						sourceRank = 0;
					} else if (sourceRank >= GetCardRankMax ()) {
						sourceRank = GetCardRankMax () - 1;
					}
					//	同名カードなら
					if (source.card_name == target_card_name) {
						result [i].Add (COMP_BONUS_TYPE.COMP_BONUS_TYPE_SAME_CARD);
					}
					//	素材カードなら
					if (sourceData.GetValueSbyte8 () == 4) {
						// A source whose Sbyte8 is 4 gets SAME_MATERIAL when its Sbyte9 matches
						// the target's or equals 7, and it never gets the job bonus.
						if (target_family == sourceData.GetValueSbyte9 ()) {
							result [i].Add (COMP_BONUS_TYPE.COMP_BONUS_TYPE_SAME_MATERIAL);
						} else if (sourceData.GetValueSbyte9 () == 7) {
							result [i].Add (COMP_BONUS_TYPE.COMP_BONUS_TYPE_SAME_MATERIAL);
						}
					} else {
						//	素材が同じジョブなら
						if (target_job == sourceData.GetValueSbyte8 ()) {
							result [i].Add (COMP_BONUS_TYPE.COMP_BONUS_TYPE_SAME_JOB);
						}
						//	系統が一致したら
						if (target_family == sourceData.GetValueSbyte9 ()) {
							result [i].Add (COMP_BONUS_TYPE.COMP_BONUS_TYPE_SAME_JOB);
						}
					}
				}
			}
			return result;
		}

		//!@brief	蘇生カード取得
		public static int GetRevivalCard(){
			return DbManager.Instance._revivalCard;
		}
		//!@brief	蘇生カードのブースト有無
		public static bool IsBoostRevivalCard(){
			return DbManager.Instance._revivalBoost;
		}
		//!@brief	蘇生カード設定
		public static void SetRevivalCard(int cardId, bool isBoost = false){
			// The value is stored as ushort, so a card id outside the ushort range wraps.
			DbManager.Instance._revivalCard = (ushort)cardId;
			DbManager.Instance._revivalBoost = isBoost;
		}


		//!@brief	進化カードを取得
		public static int GetEvolveCard(){
			return DbManager.Instance._evolveCard;
		}
		//!@brief	進化カードを設定し素材カードを反映
		public static void SetEvolveCard(int target){
			// Stores the target as a ushort, then rebuilds the evolve material slots from the
			// card's material info, writing EmptyCardLoaclIndex where a material has no local
			// card. A card that cannot be found clears every slot.
			DbManager.Instance._evolveCard = (ushort)target;
			DbManager.CardInfo card = GetCardInfoLoaclIndex(DbManager.Instance._evolveCard);
			if (card == null) {
				SetEvolveMaterialCard(null);
			} else {
				DbManager.MaterialCardInfo[] material = card.GetMaterialCardInfo ();
				int[] output = new int[material.Length];
				for (int i = 0; i < material.Length; i++) {
					if (material [i].local_card == null) {
						output [i] = EmptyCardLoaclIndex;
					} else {
						output [i] = material [i].local_card.local_index;
					}
				}
				SetEvolveMaterialCard (output);
			}
		}
		//!@brief	進化素材に倉庫カードが含まれるか
		public static bool HasEvolveWareHouseMaterialCardList(){
			// Checks the five evolve material slots in order and returns true at the first
			// warehouse card.
			if (IsWareHouseCard (DbManager.Instance._evolveMaterialCard [0])) {
				return true;
			}
			if (IsWareHouseCard (DbManager.Instance._evolveMaterialCard [1])) {
				return true;
			}
			if (IsWareHouseCard (DbManager.Instance._evolveMaterialCard [2])) {
				return true;
			}
			if (IsWareHouseCard (DbManager.Instance._evolveMaterialCard [3])) {
				return true;
			}
			if (IsWareHouseCard (DbManager.Instance._evolveMaterialCard [4])) {
				return true;
			}
			return false;
		}
		
		//!@brief	進化素材カードを取得
		public static int[] GetEvolveMaterialCard(){
			// Returns a new int array with the first five slots, so changing it leaves the stored
			// slots untouched.
			int[] result = new int[] { 
				DbManager.Instance._evolveMaterialCard [0], DbManager.Instance._evolveMaterialCard [1], DbManager.Instance._evolveMaterialCard [2], DbManager.Instance._evolveMaterialCard [3], DbManager.Instance._evolveMaterialCard [4]
			};
			return result;
		}
		//!@brief	進化素材カードを設定
		public static void SetEvolveMaterialCard(int[] material){

			// Every slot is cleared first, so a shorter or null array leaves the remaining slots
			// empty. Values are cast to ushort, and material must not be longer than the stored
			// slot array.
			for (int i = 0; i < DbManager.Instance._evolveMaterialCard.Length; i++) {
				DbManager.Instance._evolveMaterialCard [i] = EmptyCardLoaclIndex;
			}
			if (material != null) {
				for (int i = 0; i < material.Length; i++) {
					DbManager.Instance._evolveMaterialCard [i] = (ushort)material [i];
				}
			}
		}

		//!@brief	覚醒ステップ中か
		public static bool IsStepAwakeCard(){
			// The awake step stays active while an awakening card remains to present or while
			// _connectAwakeStep is still set.
			return IsExistAwakeCard() || DbManager.Instance._connectAwakeStep;
		}

		//!@brief	覚醒ステップを進める
		public static void ClearStepAwakeCard(){
			// Advances the direction counter but never past awake_ability_index, and clears
			// _connectAwakeStep once awake_ability_count is at or below the counter. Example: with
			// index 2 and count 2, direction 1 moves to 2, which ends the step.
			if (DbManager.Instance.awake_ability_direction < DbManager.Instance.awake_ability_index) {
				DbManager.Instance.awake_ability_direction ++;
			}
			if (DbManager.Instance.awake_ability_count <= DbManager.Instance.awake_ability_direction) {
				DbManager.Instance._connectAwakeStep = false;
			}
		}

		//!@brief	覚醒処理ステップで覚醒能力を所持しているのか
		public static bool IsExistAwakeCard(){
			// An awake_card_exist of 0 means no card; otherwise it is a 1-based position into
			// _cardInfo, used by GetExistAwakeCard. Presentation ends once the direction reaches
			// awake_ability_index.
			if(DbManager.Instance.awake_card_exist == 0 || DbManager.Instance.awake_ability_direction >= DbManager.Instance.awake_ability_index){
				return false;
			} 
			return true;
		}
		//!@brief	覚醒処理ステップで覚醒能力を所持しているカードを返す
		public static DbManager.CardInfo GetExistAwakeCard(){
			if (IsExistAwakeCard ()) {
				return DbManager.Instance._cardInfo [DbManager.Instance.awake_card_exist - 1];
			}
			return null;
		}

		//!@brief	覚醒でスキル配布
		public static DbManager.AutoAbilityItem GetAwakeAbility(){
			// The entry at awake_ability_direction is formatted as a zero-padded four-digit key
			// after the prefix, so 12 gives aa0012, and looked up in SkillSheet4; that record's
			// tooltip then names a SkillSheet3 record. Only when both lookups succeed are the
			// index, name and cost filled. Otherwise the item comes back with only awake set
			// beyond what the constructor gave it.
			DbManager.AutoAbilityItem item = new DbManager.AutoAbilityItem ();
			//所持していない場合は通知しない
			DataSheet.SkillSheet4.SkillRecord ability = null;
			if (DbManager.Instance.awake_ability [DbManager.Instance.awake_ability_direction] != 0) {
				string text = "aa" + string.Format ("{0:0000}", DbManager.Instance.awake_ability [DbManager.Instance.awake_ability_direction]);
				ability = DataSheet.SkillSheet4.Find (text);
			}
			DataSheet.SkillSheet3.SkillRecord list = null;
			if (ability != null) {
				list = DataSheet.SkillSheet3.Find (ability.GetTooltip());
			}
			if (list != null) {
				// Drops the tooltip's first two characters, parses the rest as an integer and
				// subtracts 1000, so a tooltip such as xx1005 gives 5. int.Parse throws if the
				// remainder is not numeric.
				item.ability_index = int.Parse (ability.GetTooltip().Remove (0, 2)) - 1000;
				item.ability_name = ability.GetTooltip();
				item.ability_param = ability.GetCost ();
			}
			item.awake = true;
			return item;
		}

		//!@brief	接続へ親の連絡先があるか
		public static bool IsEmptyCreateCode(){
			// Only the exact text "empty" counts as having no stored code.
			return DbManager.Instance._connectCodeId == "empty" ? true : false;
		}
		//!@brief	接続へ親の連絡先を取得
		public static string GetConnectCreateCode(){
			return DbManager.Instance._connectCodeId;
		}
		//!@brief	接続へ親の連絡先を保存
		public static void SetConnectCreateCodeId(string id){
			DbManager.Instance._connectCodeId = id;
		}

		//!@brief	連絡先親ポッドの宣伝文を取得
		public static string GetConnectPresentCode(){
			return DbManager.Instance._connectPresentCode;
		}
		//!@brief	連絡先親ポッドの宣伝文を保存
		public static void SetConnectPresentCode(string name){
			DbManager.Instance._connectPresentCode = name;
		}
		//!@brief	連絡先親ポッドのプレイヤー名を保存
		public static void SetConnectPlayerName(string name){
			DbManager.Instance._connectPlayerName = name;
		}
		//!@brief	連絡先親ポッドのプレイヤー名を取得
		public static string GetConnectPlayerName(){
			return DbManager.Instance._connectPlayerName;
		}
		//!@brief	バイト数計算に使うエンコーディング
		public static System.Text.Encoding CheckByteEncoding(){
			// GetEncoding("UTF-8") returns the UTF-8 encoding, so byte limits count each character
			// by its encoded size; a Japanese kana, for example, takes 3 bytes.
			return System.Text.Encoding.GetEncoding("UTF-8");
		}
		
		
		//!@brief	バイト数が上限以内か
		public static bool CheckByteCountFlag(string value, int count, System.Text.Encoding enc = null){
			if (enc == null) {
				enc = CheckByteEncoding ();
			}
			// GetByteCount throws on a null value.
			int len = enc.GetByteCount(value);
			if (len <= count) {
				return true;
			}
			return false;
		}
		//!@brief	バイト数上限に合わせて切り詰める
		public static string CheckByteCount(string value, int count){
			System.Text.Encoding enc = CheckByteEncoding ();
			// Removes one UTF-16 char at a time from the end until the byte count fits. With a
			// limit of 7, three 3-byte kana (9 bytes) lose one char and return at 6 bytes.
			while (true) {
				if (CheckByteCountFlag (value, count, enc)) {
					return value;
				}
				value = value.Remove (value.Length - 1, 1);
			}
		}

		/// <summary>
		/// Writes name, comment, fairy and rental card in one call; the name goes to the same field
		/// that SetConnectPlayerName writes.
		/// </summary>
		public static void SetConnectProfile(string name, string comment, string fairy, uint card){
			DbManager.Instance._connectPlayerName = name;
			DbManager.Instance._connectPlayerComment = comment;
			DbManager.Instance._connectFairy = fairy;
			DbManager.Instance._connectRentalCard = card;
		}
		public static string GetConnectPlayerComment(){return DbManager.Instance._connectPlayerComment;}
		public static string GetConnectFairy(){return DbManager.Instance._connectFairy;}

	}
}
