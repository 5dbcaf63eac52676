/*
 * Holds one equipment item's effect values in two tables indexed by Effect, one read through
 * GetOffParam and one through GetOnParam, plus a movement MP cost. Both constructors end in Init,
 * which reads a QuestSheet record. Numbers 01 to 08 fill the off table as four (effect index,
 * value) pairs. Number 09 is the MP cost. Numbers 10 to 17 fill the on table the same way. Slots
 * not named by any pair stay 0.
 */
using System;
using Ixrelin.DataSheet;

namespace Ixrelin.Equipment
{
    public class EquipmentAbility
    {
        /// <summary>
        /// 装備効果の種類
        /// </summary>
        public enum Effect
        {
            None,
            HpRecover,			//!< 戦闘中にHP回復
            AnchorSelectNum,	//!< 配置数
            PowerUpRate,		//!< 攻撃力増加率
            CriticalProb,		//!< 撃破部クリティカル確率値
            CriticalDamageRate,	//!< クリティカルダメージ値(倍率)
            ChainBonusRate,		//!< 連結ボーナス値
            DamageReductionRate,//!< ダメージ軽減率
        };

        /// <summary>
        /// 移動消費MP
        /// </summary>
        private int m_spendMp;

        /// <summary>
        /// 効果の種類
        /// </summary>
        private int[] m_off = new int[Enum.GetValues(typeof(Effect)).Length];
        /// <summary>
        /// Both arrays have one slot per Effect member, which is 8 slots. An index from the record
        /// outside 0..7 throws IndexOutOfRangeException in Init.
        /// </summary>
        private int[] m_on = new int[Enum.GetValues(typeof(Effect)).Length];

        public EquipmentAbility(string id)
        {
            Init(QuestSheet.Find(id));
        }
        public EquipmentAbility(QuestSheet.QuestRecord dse)
        {
            Init(dse);
        }

        private void Init(QuestSheet.QuestRecord dse)
        {
            // With a null record nothing is written, so every parameter and the MP cost stay 0.
            if (dse != null)
            {
                // If two pairs name the same effect, the later pair overwrites the earlier one. A
                // pair naming index 0 writes into the None slot.
                m_off[dse.GetNumber01()] = dse.GetNumber02();
                m_off[dse.GetNumber03()] = dse.GetNumber04();
                m_off[dse.GetNumber05()] = dse.GetNumber06();
                m_off[dse.GetNumber07()] = dse.GetNumber08();

                m_spendMp = dse.GetNumber09();

                m_on[dse.GetNumber10()] = dse.GetNumber11();
                m_on[dse.GetNumber12()] = dse.GetNumber13();
                m_on[dse.GetNumber14()] = dse.GetNumber15();
                m_on[dse.GetNumber16()] = dse.GetNumber17();
            }
        }

        public int GetSpendMp()
        {
            return m_spendMp;
        }

        /// <summary>
        /// 補助OFF状態になった時のパラメーターを取得する.
        /// </summary>
        /// <param name="effect"></param>
        public int GetOffParam(Effect effect)
        {
            return m_off[(int)effect];
        }
        /// <summary>
        /// 補助ON状態になった時のパラメーターを取得する.
        /// </summary>
        /// <param name="effect"></param>
        public int GetOnParam(Effect effect)
        {
            return m_on[(int)effect];
        }
    }
}
