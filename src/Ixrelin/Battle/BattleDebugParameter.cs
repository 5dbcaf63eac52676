/*
 * Holds battle debug switches as public fields with no logic of their own. Every bool starts false
 * and every fairy probability starts at 0, while criticalProb starts at -1. manaPhysicsType keeps
 * a ManaPhysicsType value as a bare int.
 */
using UnityEngine;

namespace Ixrelin.Battle
{
    /// <summary>
    /// バトル中に参照するデバッグ機能の為のパラメーター
    /// </summary>
    public class BattleDebugParameter
    {
        // 魔力の物理挙動
        public enum ManaPhysicsType
        {
            /// <summary>
            /// Off is 0, the same as the default of the int field manaPhysicsType, so a new
            /// instance starts with Off; MapOnly is 1 and MapAndMana is 2.
            /// </summary>
            Off,
            MapOnly,
            MapAndMana,
        }
        // スキップする
        public bool skip = false;
        // HPを減らさない
        public bool invinciblePc = false;
        // 敵は死なない(敵のHPを減らさない)
        public bool invincibleEnemy = false;
        // 必ず自分の番
        public bool alwaysPlayerTurn = false;
        // 必ず敵の番
        public bool alwaysEnemyTurn = false;
        // 命中率100%
        public bool deathAttackPc = false;
        // 命中率0%
        public bool deathAttackEnemy = false;
        // ブレイクダメージ0
        public bool noBreakDamage = false;
        // ブレイクダメージ最大
        public bool maxBreakDamage = false;
        // 魔力を作らない
        public bool manaNoCreate = false;
        // 魔力作成を固定
        public int manaPhysicsType = 0;
        // アビリティ使用回数制限無し
        public bool freeAbility = false;
        // ジョブ変更回数制限無し
        public bool freeJobChange = false;
        // クリティカル発生率
        public int criticalProb = -1;
        // 妖精効果発生確率（0）
        public int fairyEffect0Prob = 0;
        // 妖精効果発生確率（1）
        public int fairyEffect1Prob = 0;
        // 妖精効果発生確率（2）
        public int fairyEffect2Prob = 0;
        // 妖精効果発生確率（3）
        public int fairyEffect3Prob = 0;
        // AIのログを画面に表示する
        public bool displayAiLog = false;
        // パッドギミック演出
        public bool padGimmick = false;
        // マルチターゲットAI分岐
        public bool skipMultiAi = false;
    }
}
