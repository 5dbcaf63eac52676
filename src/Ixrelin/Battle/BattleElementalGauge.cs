/*
 * Tracks one actor's seven per-element gauges as floats and shifts value between them. Decrease
 * lowers one element that the actor's job deck uses and spreads the removed amount over the deck's
 * other non-recovery elements in proportion to their values. OnPlayerAction then pulls the deck
 * gauges a bounded step back toward 100. GetValues reports integer values and, while the actor has
 * a gauge-raising or gauge-lowering status effect, reshapes them for display without touching the
 * stored floats. After a change, both mutators ask the actor to refresh its gauge GUI.
 */
using UnityEngine;

namespace Ixrelin.Battle
{
    /// <summary>
    /// 属性ゲージ
    /// </summary>
    public class BattleElementalGauge
    {
        /// <summary>
        /// The deck and the status effect are read from the owning actor. When it is null,
        /// GetValues returns zeros and Decrease and OnPlayerAction do nothing.
        /// </summary>
        private BattleActor m_actor;
        // 炎、水、土、風、光、闇、回復
        private float[] m_values = new float[7];

        public BattleElementalGauge(BattleActor actor)
        {
            m_actor = actor;
        }

        /// <summary>
        /// Copies only as many entries as both arrays hold. With a shorter input, the remaining
        /// gauges keep their earlier values; extra input entries are ignored.
        /// </summary>
        public void Init(int[] values)
        {
            for (int i = 0; i < m_values.Length && i < values.Length; i++)
            {
                m_values[i] = values[i];
            }
        }

        // 属性ゲージリセット
        public void Reset()
        {
            // Sets every gauge, the recovery slot included, to 100, the neutral level that
            // OnPlayerAction steers back toward.
            for (int i = 0; i < m_values.Length; ++ i)
            {
                m_values[i] = 100f;
            }
        }

        // シーケンスの最終的な属性ゲージ数値を取得する
        public int[] GetValues()
        {
            // Stays None when there is no actor, so the overload below still returns zeros through
            // its own null check.
            BattleStatusEffect.ProcType statusEffectAttribute = BattleStatusEffect.ProcType.None;

            if (m_actor != null)
            {
                // 属性ゲージ操作を行うステータス異常をテーブルから引く
                statusEffectAttribute = m_actor.GetStatusEffectElementalGaugeEntry();
            }

            return GetValues(statusEffectAttribute);
        }

        // シーケンスの最終的な属性ゲージ数値を取得する
        public int[] GetValues(BattleStatusEffect.ProcType statusEffectProcType)
        {
            int[] values = new int[m_values.Length];

            // Without an actor the deck and status cannot be read, so the caller gets an all-zero
            // array of the full length.
            if (m_actor == null)
            {
                return values;
            }
            // 属性ゲージを急変させるスキル、アイテムの場合は、値を補正
            if (statusEffectProcType == BattleStatusEffect.ProcType.None)
            {
                // 補正なし
                for (int setCount = 0; setCount < m_values.Length; ++setCount)
                {
                    values[setCount] = (int)m_values[setCount];
                }
            }
            else if (statusEffectProcType >= BattleStatusEffect.ProcType.ElementalGauge_FireUP &&
                     statusEffectProcType <= BattleStatusEffect.ProcType.ElementalGauge_DarkUP)
            {
                // 他属性を下げて特定属性のゲージを100%にする
                values[(int)statusEffectProcType - (int)BattleStatusEffect.ProcType.ElementalGauge_FireUP] = 300;

                // 減っていく値には通常時の値を使う
                values[(int)ElementAttributeType.Recovery] = (int)m_values[(int)ElementAttributeType.Recovery];
            }
            else if (statusEffectProcType >= BattleStatusEffect.ProcType.ElementalGauge_FireDOWN && 
                     statusEffectProcType <= BattleStatusEffect.ProcType.ElementalGauge_DarkDOWN)
            {
                // 特定属性を下げる

                // 計算し易くするために現在値をコピーしておく
                float[] tmpValues = new float[m_values.Length];
                // Works on a copy, so the stored gauges stay untouched and the reshaping exists
                // only in the returned array.
                for (int copyCount = 0; copyCount < m_values.Length; ++copyCount)
                {
                    tmpValues[copyCount] = m_values[copyCount];
                }

                // The offset from FireDOWN is read as an element, so the DOWN proc types must
                // follow the same order as the elements.
                ElementAttributeType downAttribute = (ElementAttributeType)((int)statusEffectProcType - (int)BattleStatusEffect.ProcType.ElementalGauge_FireDOWN);
                float downValue = tmpValues[(int)downAttribute];
                tmpValues[(int)downAttribute] = 0;

                // The sum and count cover the deck's elements other than recovery and the lowered
                // one. Elements outside the deck keep their stored values.
                float totalValues = 0;
                int deckElementCount = 0;
                ElementAttributeType[] types = BattleUtility.GetJobUseAttributeArray(m_actor.Deck);
                for (int deckCount = 0; deckCount < types.Length; ++deckCount)
                {
                    if (types[deckCount] != ElementAttributeType.Recovery &&
                        types[deckCount] != downAttribute)
                    {
                        totalValues += tmpValues[(int)types[deckCount]];
                        ++deckElementCount;
                    }
                }

                // Proportional spread example: fire is lowered while water and earth are at 100
                // each, so downValue is 100 and the total is 200. Each receives 100*100/200 = 50
                // and ends at 150, leaving the overall 300 unchanged.
                if (totalValues != 0)
                {
                    for (int deckCount = 0; deckCount < types.Length; ++deckCount)
                    {
                        if (types[deckCount] != ElementAttributeType.Recovery &&
                            types[deckCount] != downAttribute)
                        {
                            tmpValues[(int)types[deckCount]] += downValue * tmpValues[(int)types[deckCount]] / totalValues;
                        }
                    }
                }
                else if (deckElementCount != 0)
                {
                    // All receivers are at 0 here, so downValue is split evenly. If no other deck
                    // element exists, the lowered value is dropped and only its slot changes, to
                    // 0.
                    float setValue = (m_values[(int)downAttribute] / deckElementCount);

                    for (int deckCount = 0; deckCount < types.Length; ++deckCount)
                    {
                        if (types[deckCount] != ElementAttributeType.Recovery &&
                            types[deckCount] != downAttribute)
                        {
                            tmpValues[(int)types[deckCount]] = setValue;
                        }
                    }
                }

                // Floats are truncated toward zero, e.g. 126.67 becomes 126.
                for (int setCount = 0; setCount < m_values.Length; ++setCount)
                {
                    values[setCount] = (int)tmpValues[setCount];
                }
            }

            // A proc type that is neither None nor in either range matches no branch and yields
            // all zeros.
            return values;
        }

        /// <summary>
        /// Returns the raw stored gauges truncated to int, ignoring any status-effect reshaping and
        /// without the null-actor check.
        /// </summary>
        public int[] GetOriginalValues()
        {
            int[] values = new int[m_values.Length];
            for (int i = 0; i < m_values.Length; ++i)
            {
                values[i] = (int)m_values[i];
            }
            return values;
        }

        // 属性ゲージ減算（命中回数が多くなることによるもの）
        public void OnRecast(ElementAttributeType elementType, int num)
        {
            // The decrease grows linearly with num, with the base amount taken from Db; e.g. an
            // influence of 5 and num of 3 remove 15.
            Decrease(elementType, Db.Api.GetEelementalInfluence() * num);
        }
        /// <summary>
        /// 属性ゲージ減算
        /// </summary>
        public void Decrease(ElementAttributeType elementType, float value)
        {
            // A negative amount is ignored. Zero passes through, redistributes nothing and still
            // refreshes the GUI.
            if (m_actor == null || value < 0)
            {
                return;
            }

            // ステータス異常による属性ゲージ操作が行われている場合はなにも行わない
            BattleStatusEffect.ProcType procType = m_actor.GetStatusEffectElementalGaugeEntry();
            // While a raising effect holds, the stored values are frozen; a lowering effect does
            // not block the change.
            if (procType >= BattleStatusEffect.ProcType.ElementalGauge_FireUP &&
                procType <= BattleStatusEffect.ProcType.ElementalGauge_DarkUP)
            {
                return;
            }

            // Element values outside the None..Dark range are ignored without any change.
            if (elementType > ElementAttributeType.None && elementType <= ElementAttributeType.Dark)
            {
                // 操作する属性がJOBのデッキにない場合は値を操作しない
                bool isEmpty = true;
                ElementAttributeType[] types = BattleUtility.GetJobUseAttributeArray(m_actor.Deck);
                for (int typesCount = 0; typesCount < types.Length; ++typesCount)
                {
                    if (types[typesCount] == elementType)
                    {
                        isEmpty = false;
                        break;
                    }
                }
                if (isEmpty)
                {
                    return;
                }

                // Kept so that the amount actually removed after clamping at 0 is what gets
                // redistributed.
                float prevValue = m_values[(int)elementType];

                // 連携中の攻撃ならばゲージの減少値を昂揚値から取得
                if (App.Api.IsPartyMode())
                {
                    // In party mode the amount is scaled by a chain bonus. The command value is
                    // used as a 1-based index into the bonus array, so it must be at least 1 and
                    // no larger than the array length.
                    int index = Party.Api.GetChainCommand(4, (int)elementType);

                    float[] bonusArray = Party.Api.GetChainBonus();
                    value *= bonusArray[index - 1];
                }

                // val文ゲージを減らす
                m_values[(int)elementType] -= value;
                // The clamp keeps the gauge non-negative; e.g. 30 minus 50 stops at 0, and only 30
                // is passed on to the other elements.
                if(m_values[(int)elementType] < 0)
                {
                    m_values[(int)elementType] = 0;
                }

                // 減らしたゲージに応じて他の属性のゲージを増やす
                // 補正値の合計を求める
                float totalValues = 0;
                int deckElementCount = 0;
                for (int deckCount = 0; deckCount < types.Length; ++deckCount)
                {
                    if (types[deckCount] != ElementAttributeType.Recovery &&
                        types[deckCount] != elementType)
                    {
                        totalValues += m_values[(int)(types[deckCount])];
                        ++deckElementCount;
                    }
                }

                // 差分を補完する
                float diffValues = prevValue - m_values[(int)elementType];
                // Proportional refill example: fire drops by 40 from 100 to 60, while water at 100
                // and earth at 50 give a total of 150. They gain 40*100/150 ≈ 26.67 and 40*50/150
                // ≈ 13.33, ending at 126.67 and 63.33, so the sum stays 250. Each term reads only
                // its own gauge, so updating in place does not skew the others.
                if (totalValues != 0)
                {
                    for (int deckCount = 0; deckCount < types.Length; ++deckCount)
                    {
                        if (types[deckCount] != ElementAttributeType.Recovery &&
                            types[deckCount] != elementType)
                        {
                            m_values[(int)(types[deckCount])] += diffValues * m_values[(int)types[deckCount]] / totalValues;
                        }
                    }
                }
                else if (deckElementCount != 0)
                {
                    // Every receiver is 0 here, so assigning equals adding. The share is truncated
                    // to int, e.g. 25 over two elements gives 12 each. With no receivers in the
                    // deck, the removed amount is not restored anywhere.
                    int setValue = (int)(diffValues / deckElementCount);

                    // デッキに存在する属性が他になくゲージを分配出来ない場合は、均等に配布
                    for (int deckCount = 0; deckCount < types.Length; ++deckCount)
                    {
                        if (types[deckCount] != ElementAttributeType.Recovery &&
                            types[deckCount] != elementType)
                        {
                            m_values[(int)(types[deckCount])] = setValue;
                        }
                    }
                }

                // 表示を更新
                m_actor.UpdateElementalGaugeGui();
            }
        }

        // プレイヤーがコマンド選択した場合の処理
        public void OnPlayerAction()
        {
            if (m_actor == null)
            {
                return;
            }

            // ステータス異常による属性ゲージ操作が行われている場合は、100に戻る処理を行わない
            BattleStatusEffect.ProcType procType = m_actor.GetStatusEffectElementalGaugeEntry();
            // While a raising effect holds, the gauges are left as they are.
            if (procType >= BattleStatusEffect.ProcType.ElementalGauge_FireUP &&
                procType <= BattleStatusEffect.ProcType.ElementalGauge_DarkUP)
            {
                return;
            }

            // These are the total excess above 100 and the total shortfall below 100 over the
            // non-recovery deck gauges; a gauge at exactly 100 adds 0 to the shortfall.
            float diffValueUp = 0;
            float diffValueDown = 0;

            ElementAttributeType[] types = BattleUtility.GetJobUseAttributeArray(m_actor.Deck);
            for (int deckCount = 0; deckCount < types.Length; ++deckCount)
            {
                if (types[deckCount] != ElementAttributeType.Recovery)
                {
                    int typeIndex = (int)types[deckCount];
                    if (m_values[typeIndex] > 100f)
                    {
                        diffValueUp += (m_values[typeIndex] - 100f);
                    }
                    else
                    {
                        diffValueDown += (100f - m_values[typeIndex]);
                    }
                }
            }

            // いずれか片方でも0なら処理を終了
            if (diffValueUp == 0 ||
                diffValueDown == 0)
            {
                // Nothing moves unless some gauge is above 100 and some below, because every rise
                // is paid for by a fall.
                return;
            }

            // The step is one interval, but never more than the smaller side's total deviation, so
            // no gauge passes 100.
            float elementalGuageInterval = Mathf.Min(Db.Api.GetEelementalGaugeInterval(), Mathf.Min(diffValueUp, diffValueDown));
            // Example with an interval of 20: fire at 160 and water at 40 give an excess of 60 and
            // a shortfall of 60, so the step is 20. Fire drops by 60/60*20 = 20 to 140, and water
            // rises by 20 to 60.
            for (int deckCount = 0; deckCount < types.Length; ++deckCount)
            {
                if (types[deckCount] != ElementAttributeType.Recovery)
                {
                    int typeIndex = (int)types[deckCount];
                    if (m_values[typeIndex] > 100f)
                    {
                        if (diffValueUp != 0)
                        {
                            // Each gauge moves in proportion to its share of the total excess, so
                            // all above-100 gauges together drop by one step per action.
                            m_values[typeIndex] -= (m_values[typeIndex] - 100f) / diffValueUp * elementalGuageInterval;
                        }
                    }
                    else 
                    {
                        if (diffValueDown != 0)
                        {
                            // Mirrors the step above: the below-100 gauges together rise by one
                            // step, leaving the sum unchanged.
                            m_values[typeIndex] += (100f - m_values[typeIndex]) / diffValueDown * elementalGuageInterval;
                        }
                    }
                    
                }
            }
            // 表示を更新
            m_actor.UpdateElementalGaugeGui();
        }
    }
}
