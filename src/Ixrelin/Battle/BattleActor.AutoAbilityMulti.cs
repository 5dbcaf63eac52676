/*
 * Decides one automatic multiplayer battle action for this actor and keeps a set of numeric and
 * flag fields behind hash-checked properties. Each guarded property stores its value next to a
 * hash built from BattleManager.Instance.BattleHash; a read that finds the two disagreeing returns
 * a fallback instead of the stored value. AutoAbilityAttackMulti picks the last living enemy as
 * target and sorts the card slots into lists by element and role. It then walks role-specific
 * priorities (cards, job ability, element recasts, a triple normal attack) and queues the first
 * action whose conditions hold. If none applies, it may pass the turn and send the command.
 */
using System.Collections.Generic;

using UnityEngine;
using Ixrelin.App;
using Ixrelin.Db;
using Ixrelin.DataSheet;

namespace Ixrelin.Battle
{
    /// <summary>
    /// バトル用キャラクターインスタンス.
    /// </summary>
    public partial class BattleActor : System.IDisposable, Ixrelin.App.IBaseActor
    {
        /// <summary>
        /// キャラスペックID.
        /// </summary>
        public string BattleCharaSpecId { get { return _battleCharaSpecId; } }

        /// <summary>
        /// 同期エラー時の初期値取得.
        /// </summary>
        int get_int_error()
        {
            // Fallback for a guarded int whose hash check fails: a player reads 1, any other actor
            // reads 99999.
            if (IsPlayer()) return 1;
            else return 99999;
        }
        /// <summary>
        /// Float fallback for a failed hash check: a player reads 0f, any other actor reads 99999f.
        /// </summary>
        float get_float_error()
        {
            if (IsPlayer()) return 0f;
            else return 99999f;
        }
        /// <summary>
        /// Bool fallback for a failed hash check: a player reads false, any other actor reads true.
        /// </summary>
        bool get_bool_error()
        {
            if (IsPlayer()) return false;
            else return true;
        }

        /// <summary>
        /// hash計算して値を返す.
        /// </summary>
        int get_int_hash(int value)
        {
            // An int's GetHashCode is the int itself, so with a BattleHash of 7 the value 5 stores
            // 5*7+7=42. In C#'s default unchecked context the product wraps on overflow instead of
            // throwing. A value stored under one BattleHash and read after BattleHash changes will
            // not match, so the read yields the fallback.
            return (value.GetHashCode() * Battle.BattleManager.Instance.BattleHash) + Battle.BattleManager.Instance.BattleHash;
        }
        int get_float_hash(float value)
        {
            // Same formula over the float's own hash code, so the check compares hash codes rather
            // than float equality.
            return (value.GetHashCode() * Battle.BattleManager.Instance.BattleHash) + Battle.BattleManager.Instance.BattleHash;
        }
        int get_bool_hash(bool value)
        {
            // A bool's hash code is 1 for true and 0 for false, so false stores BattleHash itself
            // and true stores twice BattleHash plus nothing else.
            return (value.GetHashCode() * Battle.BattleManager.Instance.BattleHash) + Battle.BattleManager.Instance.BattleHash;
        }

        /// <summary>
        /// パワー値同期用プロパティ.
        /// </summary>
        int m_power
        {
            get
            {
                // Every guarded property below works this way: the getter recomputes the hash of
                // the backing field and returns the field only when it equals the hash saved by
                // the setter, otherwise a fallback.
                if (m_power_hash == get_int_hash(m_power_))
                {
                    return m_power_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                // The value is written before its hash; writing m_power_ directly, without this
                // setter, would leave a stale hash and make the next read return the fallback.
                m_power_ = value;
                m_power_hash = get_int_hash(m_power_);
            }
        }

        /// <summary>
        /// HP値同期用プロパティ.
        /// </summary>
        int m_hp
        {
            get
            {
                if (m_hp_hash == get_int_hash(m_hp_))
                {
                    return m_hp_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                // HP follows the same rule: only writes made through this setter keep m_hp_hash in
                // step with m_hp_.
                m_hp_ = value;
                m_hp_hash = get_int_hash(m_hp_);
            }
        }

        /// <summary>
        /// HP最大値同期用プロパティ.
        /// </summary>
        int m_hpMax
        {
            get
            {
                if (m_hpMax_hash == get_int_hash(m_hpMax_))
                {
                    return m_hpMax_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                m_hpMax_ = value;
                m_hpMax_hash = get_int_hash(m_hpMax_);
            }
        }

        /// <summary>
        /// BP値同期用プロパティ.
        /// </summary>
        int m_bp
        {
            get
            {
                if (m_bp_hash == get_int_hash(m_bp_))
                {
                    return m_bp_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                m_bp_ = value;
                m_bp_hash = get_int_hash(m_bp_);
            }
        }

        /// <summary>
        /// BP最大値同期用プロパティ.
        /// </summary>
        int m_bpMax
        {
            get
            {
                if (m_bpMax_hash == get_int_hash(m_bpMax_))
                {
                    return m_bpMax_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                m_bpMax_ = value;
                m_bpMax_hash = get_int_hash(m_bpMax_);
            }
        }

        /// <summary>
        /// BP殻踏み状態値同期用プロパティ.
        /// </summary>
        int m_bpArmorDamage
        {
            get
            {
                if (m_bpArmorDamage_hash == get_int_hash(m_bpArmorDamage_))
                {
                    return m_bpArmorDamage_;
                }
                else
                {
                    // Unlike the side-dependent fallbacks, a failed check on armor damage reads 0
                    // for every actor.
                    return 0;
                }
            }

            set
            {
                m_bpArmorDamage_ = value;
                m_bpArmorDamage_hash = get_int_hash(m_bpArmorDamage_);
            }
        }

        /// <summary>
        /// BP値ブレイク状態同期用プロパティ.
        /// </summary>
        BreakStateType m_breakState
        {
            get
            {
                // The enum is hashed through its int value, so the stored hash and the check must
                // both use the same cast.
                if (m_breakState_hash == get_int_hash((int)m_breakState_))
                {
                    return m_breakState_;
                }
                else
                {
                    // A failed check reads as no break state for every actor.
                    return BreakStateType.None;
                }
            }

            set
            {
                m_breakState_ = value;
                m_breakState_hash = get_int_hash((int)m_breakState_);
            }
        }

        /// <summary>
        /// BPブレイクカウント同期用プロパティ.
        /// </summary>
        int m_breakCount
        {
            get
            {
                if (m_breakCount_hash == get_int_hash(m_breakCount_))
                {
                    return m_breakCount_;
                }
                else
                {
                    // A failed check on the break count reads 0 for every actor.
                    return 0;
                }
            }

            set
            {
                m_breakCount_ = value;
                m_breakCount_hash = get_int_hash(m_breakCount_);
            }
        }

        /// <summary>
        /// ダメージ計算係数.
        /// </summary>
        float m_abilityDamageCoef
        {
            get
            {
                // Compared through get_float_hash, matching how the setter stored it.
                if (m_abilityDamageCoef_hash == get_float_hash(m_abilityDamageCoef_))
                {
                    return m_abilityDamageCoef_;
                }
                else
                {
                    return get_float_error();
                }
            }

            set
            {
                m_abilityDamageCoef_ = value;
                m_abilityDamageCoef_hash = get_float_hash(m_abilityDamageCoef_);
            }
        }

        /// <summary>
        /// 属性・職業補正発動状態.
        /// </summary>
        bool m_abilityJobMatch
        {
            get
            {
                if (m_abilityJobMatch_hash == get_bool_hash(m_abilityJobMatch_))
                {
                    return m_abilityJobMatch_;
                }
                else
                {
                    // On a failed check a non-player reads true here, so the job-match bonus reads
                    // as active for non-players.
                    return get_bool_error();
                }
            }

            set
            {
                m_abilityJobMatch_ = value;
                m_abilityJobMatch_hash = get_bool_hash(m_abilityJobMatch_);
            }
        }

        /// <summary>
        /// マナ使用量.
        /// </summary>
        int m_manaUseNum
        {
            get
            {
                if (m_manaUseNum_hash == get_int_hash(m_manaUseNum_))
                {
                    return m_manaUseNum_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                m_manaUseNum_ = value;
                m_manaUseNum_hash = get_int_hash(m_manaUseNum_);
            }
        }

        /// <summary>
        /// マナ使用量.
        /// </summary>
        int m_jobAbilityUseManaUseNum
        {
            get
            {
                // Compared later against m_multiAiManaUseNum to decide whether the attacker role
                // may use its job ability.
                if (m_jobAbilityUseManaUseNum_hash == get_int_hash(m_jobAbilityUseManaUseNum_))
                {
                    return m_jobAbilityUseManaUseNum_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                m_jobAbilityUseManaUseNum_ = value;
                m_jobAbilityUseManaUseNum_hash = get_int_hash(m_jobAbilityUseManaUseNum_);
            }
        }

        /// <summary>
        /// 行動済み回数.
        /// </summary>
        int m_actionNum
        {
            get
            {
                if (m_actionNum_hash == get_int_hash(m_actionNum_))
                {
                    return m_actionNum_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                m_actionNum_ = value;
                m_actionNum_hash = get_int_hash(m_actionNum_);
            }
        }

        /// <summary>
        /// 行動済み回数最大値.
        /// </summary>
        int m_actionNumMax
        {
            get
            {
                if (m_actionNumMax_hash == get_int_hash(m_actionNumMax_))
                {
                    return m_actionNumMax_;
                }
                else
                {
                    return get_int_error();
                }
            }

            set
            {
                m_actionNumMax_ = value;
                m_actionNumMax_hash = get_int_hash(m_actionNumMax_);
            }
        }

        /// <summary>
        /// 職業データ用プロパティ.
        /// </summary>
        public RecordSheet9.Record CurrentJobRow { get { return dsElementJob; } }
        /// <summary>
        /// 職業攻撃能力データ用プロパティ.
        /// </summary>
        public RecordSheet9.Record ElementJobCard { get { return dsElementJobCard; } }

        //****************************************************
        // IBaseActor.
        //****************************************************
        /// <summary>
        /// 破棄.
        /// </summary>
        public void Dispose()
        {
        }


        // 初期化.
        void InitHash()
        {
            // Assigning through each property makes every listed field store a hash under the
            // current BattleHash, so later reads return these zeros rather than fallbacks.
            m_power = 0;
            m_hp = 0;
            m_hpMax = 0;

            m_bpMax = 0;

            m_bpArmorDamage = 0;

            m_breakState = BreakStateType.None;

            m_breakCount = 0;

            m_abilityDamageCoef = 0;

            m_abilityJobMatch = false;

            m_manaUseNum = 0;

            m_jobAbilityUseManaUseNum = 0;

            m_actionNum = 0;

            m_actionNumMax = 0;
        }

        /// <summary>
        /// Returns true when an action or a pass was queued this call, false when nothing applied
        /// and IsToFinishAction declined to finish.
        /// </summary>
        public bool AutoAbilityAttackMulti()
        {
            // With the debug skip flag set, the actor passes and sends its command without any
            // selection.
            if (BattleManager.Instance.DebugParameter.skipMultiAi)
            {
                UseActionPass(false, true);
                SendMultiBattleCommand(true);
                return true;
            }

            List<BattleActor> actorList = BattleManager.Instance.GetActorList();
            // Scans from the end, so the last living enemy in the actor list becomes the target;
            // if none is alive, TargetActor is not assigned here.
            for (int i = actorList.Count - 1; i >= 0; i--)
            {
                if (actorList[i].IsEnemy() && !actorList[i].IsDead())
                {
                    TargetActor = actorList[i];
                    break;
                }
            }

            // The target's element bit and its inverse drive the card sorting below; the inverse
            // is the element the card comments treat as the target's weakness.
            ElementAttributeBitType targetAttributeTypeBit = (ElementAttributeBitType)TargetActor.GetElementAttributeBit();
            ElementAttributeBitType targetInverseAttributeType = GetInverseAttribute(targetAttributeTypeBit);

            ElementAttributeType myAttributeType = GetAttributeTypeFromBit(targetAttributeTypeBit);
            ElementAttributeType targetInverseType = GetAttributeTypeFromBit(targetInverseAttributeType);


            // All lists are rebuilt from scratch on every call so they reflect the current card
            // slots and target.
            m_autoAttackWeakIndex.Clear();
            m_autoAttackResistIndex.Clear();
            m_autoAttackRecoveryIndex.Clear();
            m_autoAttackSupportIndex.Clear();
            m_autoAttackShiftIndex.Clear();
            m_autoAttackPreSupportIndex.Clear();
            m_autoAttackDebuffIndex.Clear();
            m_autoAttackDebuffEffect.Clear();
            m_autoAttackNormalIndex.Clear();
            m_autoAttackCardElementType.Clear();
            for (int i = 0; i < CardAbilityInfos.Length; i++)
            {
                CardAbilityInfo cardInfo = CardAbilityInfos[i];
                // Empty slots are skipped entirely, so they add no element to
                // m_autoAttackCardElementType either.
                if (cardInfo.id == null)
                {
                    continue;
                }
                RecordSheet18.Record jobCardMaster = RecordSheet18.Find(cardInfo.id);
                RecordSheet11.Record jobCardEffectMaster = null;
                if (jobCardMaster != null)
                {
                    jobCardEffectMaster = RecordSheet11.Find(jobCardMaster.GetVerifiedTextValue34());
                }


                // The card's attribute index becomes a one-bit mask, e.g. attribute 3 gives bit 8,
                // so it can be compared with the target's bit values.
                ElementAttributeBitType atribute = (ElementAttributeBitType)(1 << cardInfo.cardAttribute);
                if (atribute == ElementAttributeBitType.Recovery)
                {
                    if (jobCardEffectMaster != null)
                    {
                        DamageSourceType damageSource = (DamageSourceType)jobCardEffectMaster.GetDamageSource();
                        int supportSourceBit = jobCardEffectMaster.GetEffectValue1();
                        // A recovery card is a direct heal only when its damage source is Recover,
                        // it heals at least 10 and its first effect value is 0; any other recovery
                        // card is considered later as a possible support.
                        if (damageSource == DamageSourceType.Recover && jobCardEffectMaster.GetRecoverHp() >= 10 && supportSourceBit == 0)
                        {   // チャージ回数0である程度回復可能なカード見つかったらそれを使う
                            m_autoAttackRecoveryIndex.Add(i);
                        }
                        else
                        {
                            m_autoAttackPreSupportIndex.Add(i);
                        }
                    }
                }
                else if (cardInfo.jobType == Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_SUPPORT)
                {   // デバフが有るか調べる
                    // Index and effect record are added together so that position i in both lists
                    // refers to the same card; the effect record is null when no card master was
                    // found.
                    m_autoAttackDebuffIndex.Add(i);
                    m_autoAttackDebuffEffect.Add(jobCardEffectMaster);
                }
                else if (atribute == targetAttributeTypeBit)
                {   // 弱点じゃ無いが攻撃カード
                    // Attack card of the same element as the target.
                    m_autoAttackResistIndex.Add(i);
                }
                else if (atribute == targetInverseAttributeType)
                {   // 弱点
                    m_autoAttackWeakIndex.Add(i);
                }
                else
                {   // 無属性
                    m_autoAttackNormalIndex.Add(i);
                }
                // Every non-empty slot, whatever list it went to, records its element here for the
                // Contains checks below.
                m_autoAttackCardElementType.Add((ElementAttributeType)cardInfo.cardAttribute);
            }

            // Second pass over recovery cards that are not direct heals, deciding which count as
            // support worth using.
            for (int i = 0; i < m_autoAttackPreSupportIndex.Count; i++)
            {
                int index = m_autoAttackPreSupportIndex[i];
                CardAbilityInfo cardInfo = CardAbilityInfos[index];
                RecordSheet18.Record jobCardMaster = RecordSheet18.Find(cardInfo.id);
                RecordSheet11.Record jobCardEffectMaster = RecordSheet11.Find(jobCardMaster.GetVerifiedTextValue34());
                DamageSourceType damageSource = (DamageSourceType)jobCardEffectMaster.GetDamageSource();
                byte grantNextElementAttribute = jobCardEffectMaster.GetEffectValue1();
                ElementAttributeType changeNextAttackElementType = ElementAttributeType.None;

                switch (damageSource)
                {
                    case DamageSourceType.ConvertFire:
                        changeNextAttackElementType = ElementAttributeType.Fire;
                        break;
                    case DamageSourceType.ConvertWater:
                        changeNextAttackElementType = ElementAttributeType.Water;
                        break;
                    case DamageSourceType.ConvertWind:
                        changeNextAttackElementType = ElementAttributeType.Wind;
                        break;
                    case DamageSourceType.ConvertEarth:
                        changeNextAttackElementType = ElementAttributeType.Earth;
                        break;
                    case DamageSourceType.ConvertLight:
                        changeNextAttackElementType = ElementAttributeType.Light;
                        break;
                    case DamageSourceType.ConvertDark:
                        changeNextAttackElementType = ElementAttributeType.Dark;
                        break;
                }

                // For damage sources 4 through 9 the element is the source minus 4, e.g. 6 gives
                // element 2, which replaces whatever the switch above chose.
                if ((4 <= jobCardEffectMaster.GetDamageSource() && jobCardEffectMaster.GetDamageSource() <= 9))
                {
                    changeNextAttackElementType = (ElementAttributeType)(jobCardEffectMaster.GetDamageSource() - 4);

                    // A converting card is kept only when it converts to the target's weakness and
                    // some slot already holds a card of that element.
                    if (changeNextAttackElementType == targetInverseType && m_autoAttackCardElementType.Contains(changeNextAttackElementType))
                    {
                        m_autoAttackShiftIndex.Add(index);
                    }
                }
                else
                {
                    bool select = false;
                    // Effect values 11 through 16 grant an element equal to the value minus 11,
                    // e.g. 13 gives element 2; when both effect values qualify, the second one
                    // wins.
                    if ((11 <= grantNextElementAttribute) && (grantNextElementAttribute <= 16))
                    {
                        select = true;
                        changeNextAttackElementType = (ElementAttributeType)(grantNextElementAttribute - 11);
                    }
                    if ((11 <= jobCardEffectMaster.GetEffectValue2()) && (jobCardEffectMaster.GetEffectValue2() <= 16))
                    {
                        select = true;
                        changeNextAttackElementType = (ElementAttributeType)(jobCardEffectMaster.GetEffectValue2() - 11);
                    }
                    if (select)
                    {
                        // An element-granting card counts as support only if the granted element
                        // is the target's weakness and a slot holds a card of that element.
                        if (changeNextAttackElementType == targetInverseType && m_autoAttackCardElementType.Contains(changeNextAttackElementType))
                        {
                            m_autoAttackSupportIndex.Add(index);
                        }
                    }
                    else
                    {
                        // A card that grants no element is always treated as support.
                        m_autoAttackSupportIndex.Add(index);
                    }
                }
            }

            int[] elementStockNum = m_manaManager.ElementNums;
            int elementJewelCount = 0;
            for (int i = 0; i < elementStockNum.Length; i++)
            {
                elementJewelCount += elementStockNum[i];
            }

            // Stock slots 6 and 7 are summed; the defender role recasts Recovery only while this
            // total is above zero.
            int elementAtsushiCount = elementStockNum[6] + elementStockNum[7];

            // The job's class code selects which role branch of the switch below runs.
            Ixrelin.Party.Api.PARTY_ROLE_TYPE type = (Ixrelin.Party.Api.PARTY_ROLE_TYPE)CurrentJobRow.GetClassCode();
            // When the input limit is reached, every card, recast and attack choice is skipped and
            // only the finish check runs.
            if (!IsReachedInputLimit)
            {
                for (int i = 0; i < m_autoAttackSupportIndex.Count; i++)
                {
                    int index = m_autoAttackSupportIndex[i];
                    CardAbilityInfo cardInfo = CardAbilityInfos[index];
                    int chargeTurn = m_multiAiCardChargeTurn[index];
                    // Because && binds tighter than ||, the debug freeAbility flag alone makes a
                    // card usable even with charge turns left or mana short.
                    if (chargeTurn == 0 && IsEnoughMana(cardInfo.costs) || BattleManager.Instance.DebugParameter.freeAbility)
                    {
                        UseCardAbility(index, true, true);
                        return true;
                    }
                }
                for (int i = 0; i < m_autoAttackDebuffIndex.Count; i++)
                {
                    int index = m_autoAttackDebuffIndex[i];
                    CardAbilityInfo cardInfo = CardAbilityInfos[index];
                    int chargeTurn = m_multiAiCardChargeTurn[index];
                    if (chargeTurn == 0 && IsEnoughMana(cardInfo.costs) || BattleManager.Instance.DebugParameter.freeAbility)
                    {
                        // The four effect values of the support card are read as status-effect
                        // groups; position i matches the card index taken from
                        // m_autoAttackDebuffIndex.
                        BattleStatusEffect.GroupType[] groupComps = new BattleStatusEffect.GroupType[] { (BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[i].GetEffectValue1(), (BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[i].GetEffectValue2(), (BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[i].GetEffectValue3(), (BattleStatusEffect.GroupType)m_autoAttackDebuffEffect[i].GetEffectValue4() };

                        bool isOK = false;
                        int nCheckCount = 0;
                        for (int nBin = 0; nBin < groupComps.Length; ++nBin)
                        {
                            BattleStatusEffect.GroupType nGrpComp = groupComps[nBin];
                            // A zero group is an empty effect slot and neither counts nor decides
                            // anything.
                            if ((int)nGrpComp == 0)
                            {
                                continue;
                            }
                            ++nCheckCount;
                            if (BattleUtility.IsStatusEffectGroupDebuff(nGrpComp))
                            {
                                // For a debuff group the target's current entry decides: no entry
                                // means the debuff is not present yet, so the card is worth using.
                                int[] entry = m_targetActor.GetStatusEffectEntry(nGrpComp);
                                if (entry != null)
                                {
                                    if ((int)(BattleStatusEffect.StateType)entry[2] == 0)
                                    {
                                        // When the target already holds the debuff with state 0,
                                        // the card is used only if it has ability skill 5251 on
                                        // either the card or enemy lookup.
                                        if (IsUseCardAbilitySkill(index, DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5251) ||
                                            IsUseEnemyAbilitySkill(RecordSheet18.Find(cardInfo.id), EnemyAbilitySkillType.Id5251))
                                        {
                                            isOK = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    isOK = true;
                                    break;
                                }
                            }
                            else
                            {
                                // A non-debuff group makes the card usable at once.
                                isOK = true;
                                break;
                            }
                        }

                        // A card whose four groups are all zero has nothing to check and is
                        // treated as usable.
                        if (nCheckCount == 0)
                        {
                            isOK = true;
                        }

                        if (isOK)
                        {
                            UseCardAbility(index, true, true);
                            return true;
                        }
                    }
                }

                switch (type)
                {
                    case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER:
                        // Attacker: once the target's BP is 0 or below, the job ability is used
                        // first when the stored mana use matches the job ability's mana use.
                        if (TargetActor.Bp <= 0)
                        {
                            if (m_multiAiManaUseNum == m_jobAbilityUseManaUseNum || BattleManager.Instance.DebugParameter.freeAbility)
                            {
                                UseJobAbility(true, true);
                                return true;
                            }
                        }
                        // Weakness cards are tried before neutral ones, and only while BP is gone
                        // or armor damage is still below BP.
                        if (TargetActor.Bp <= 0 || TargetActor.BpArmorDamage < TargetActor.Bp)
                        {
                            for (int i = 0; i < m_autoAttackWeakIndex.Count; i++)
                            {
                                int index = m_autoAttackWeakIndex[i];
                                CardAbilityInfo cardInfo = CardAbilityInfos[index];
                                int chargeTurn = m_multiAiCardChargeTurn[index];
                                if (chargeTurn == 0 && IsEnoughMana(cardInfo.costs) || BattleManager.Instance.DebugParameter.freeAbility)
                                {
                                    UseCardAbility(index, true, true);
                                    return true;
                                }
                            }

                            for (int i = 0; i < m_autoAttackNormalIndex.Count; i++)
                            {
                                int index = m_autoAttackNormalIndex[i];
                                CardAbilityInfo cardInfo = CardAbilityInfos[index];
                                int chargeTurn = m_multiAiCardChargeTurn[index];
                                if (chargeTurn == 0 && IsEnoughMana(cardInfo.costs) || BattleManager.Instance.DebugParameter.freeAbility)
                                {
                                    UseCardAbility(index, true, true);
                                    return true;
                                }
                            }
                        }

                        // カードスロットにない属性の精霊石を持っているならそれをリキャスト
                        for (int i = 0; i < elementStockNum.Length; i++)
                        {
                            ElementAttributeType elementType = (ElementAttributeType)i;
                            // Recasts an element held in at least 4 stones that no card slot uses,
                            // skipping the OriginalMax slot.
                            if (!m_autoAttackCardElementType.Contains(elementType) && elementType != ElementAttributeType.OriginalMax)
                            {
                                int stockSpiritStoneCount = elementStockNum[i];
                                if (stockSpiritStoneCount >= 4)
                                {
                                    UseRecast(elementType, true, true);
                                    return true;
                                }
                            }
                        }

                        // 敵の属性と同じ属性のリキャスト
                        for (int i = 0; i < elementStockNum.Length; i++)
                        {
                            ElementAttributeType elementType = (ElementAttributeType)i;
                            // myAttributeType was derived from the target's own element bit, so
                            // this recasts stones of the target's element held 4 or more.
                            if (elementType == myAttributeType)
                            {
                                int stockSpiritStoneCount = elementStockNum[i];
                                if (stockSpiritStoneCount >= 4)
                                {
                                    UseRecast(elementType, true, true);
                                    return true;
                                }
                            }
                        }

                        // The triple attack needs armor damage at or above a positive BP, at least
                        // 3 commands, and room for 3 more stocked commands under the resident
                        // limit (default 8), e.g. 5 stocked plus 3 equals 8 and passes, 6 stocked
                        // fails.
                        if (!(TargetActor.BpArmorDamage < TargetActor.Bp) && (TargetActor.Bp > 0) && CommandNum >= 3 && Ixrelin.Party.Api.GetStockCommandCount() + 3 <= Field.Api.GetResidentInteger("multi_inputUpperLimit", 8))
                        {
                            // Three normal attacks are queued back to back as one choice, and the
                            // method returns after them.
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            if (!IsReachedInputLimit)
                            {//玉の個数オーバーでない場合は0
                                m_commandNum = 0;
                            }

                            return true;
                        }

                        // 相性の良い属性の精霊石
                        for (int i = 0; i < elementStockNum.Length; i++)
                        {
                            ElementAttributeType elementType = (ElementAttributeType)i;
                            // As a last attacker choice, any element other than the target's
                            // weakness with 4 or more stones is recast.
                            if (!(elementType == targetInverseType) && elementType != ElementAttributeType.OriginalMax)
                            {
                                int stockSpiritStoneCount = elementStockNum[i];
                                if (stockSpiritStoneCount >= 4)
                                {
                                    UseRecast(elementType, true, true);
                                    return true;
                                }
                            }
                        }
                        break;

                    case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER:
                        // Breaker: weakness then neutral cards are tried only while armor damage
                        // is below BP.
                        if (TargetActor.BpArmorDamage < TargetActor.Bp)
                        {
                            for (int i = 0; i < m_autoAttackWeakIndex.Count; i++)
                            {
                                int index = m_autoAttackWeakIndex[i];
                                CardAbilityInfo cardInfo = CardAbilityInfos[index];
                                int chargeTurn = m_multiAiCardChargeTurn[index];
                                if (chargeTurn == 0 && IsEnoughMana(cardInfo.costs) || BattleManager.Instance.DebugParameter.freeAbility)
                                {
                                    UseCardAbility(index, true, true);
                                    return true;
                                }
                            }

                            for (int i = 0; i < m_autoAttackNormalIndex.Count; i++)
                            {
                                int index = m_autoAttackNormalIndex[i];
                                CardAbilityInfo cardInfo = CardAbilityInfos[index];
                                int chargeTurn = m_multiAiCardChargeTurn[index];
                                if (chargeTurn == 0 && IsEnoughMana(cardInfo.costs) || BattleManager.Instance.DebugParameter.freeAbility)
                                {
                                    UseCardAbility(index, true, true);
                                    return true;
                                }
                            }
                        }

                        // The breaker's triple attack does not check BP, only the command count
                        // and the stock limit.
                        if (CommandNum >= 3 && Ixrelin.Party.Api.GetStockCommandCount() + 3 <= Field.Api.GetResidentInteger("multi_inputUpperLimit", 8))
                        {
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            if (!IsReachedInputLimit)
                            {//玉の個数オーバーでない場合は0
                                m_commandNum = 0;
                            }
                            return true;
                        }
                        break;

                    case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER:

                        // 誰かのHPが少ない
                        List<BattleActor> multiBattleActorList = BattleManager.Instance.GetMultiBattleActorList();
                        bool pinch = false;
                        for (int i = 0; i < multiBattleActorList.Count; i++)
                        {
                            // Pinch means a living party member below 30% of max HP, e.g. with
                            // HpMax 1000, Hp 299 counts and Hp 300 does not.
                            if (!multiBattleActorList[i].IsDead() && multiBattleActorList[i].Hp < (multiBattleActorList[i].HpMax * 0.3))
                            {
                                pinch = true;
                                break;
                            }
                        }

                        if (pinch && elementAtsushiCount > 0)
                        {
                            UseRecast(ElementAttributeType.Recovery, true, true);
                            return true;
                        }

                        if (myAttributeType != ElementAttributeType.None)
                        {
                            // The elemental defense group is 17 plus the element value, e.g.
                            // element 2 gives group 19, checked on this actor itself.
                            BattleStatusEffect.GroupType elementDeffnseGroupType = (BattleStatusEffect.GroupType)(17 + (int)myAttributeType);
                            int[] elementDeffenseEntry = GetStatusEffectEntry(elementDeffnseGroupType);
                            bool isElementDeffnseToBuff = false;
                            if (elementDeffenseEntry != null)
                            {
                                BattleStatusEffect.StateType elementDeffenseStateType = (BattleStatusEffect.StateType)elementDeffenseEntry[2];
                                // The defense is renewed when it is missing or its second entry
                                // value is 2 or less.
                                if (elementDeffenseEntry[1] <= 2)
                                {
                                    isElementDeffnseToBuff = true;
                                }
                            }
                            else
                            {
                                isElementDeffnseToBuff = true;
                            }
                            // Renewing needs at least one stone of that element or one in stock
                            // slot 7.
                            if (isElementDeffnseToBuff && elementStockNum[(int)myAttributeType] + elementStockNum[7] > 0)
                            {
                                UseRecast(myAttributeType, true, true);
                                return true;
                            }
                        }
                        // 相性が良くない属性があったらリキャスト
                        for (int i = 0; i < elementStockNum.Length; i++)
                        {
                            ElementAttributeType elementType = (ElementAttributeType)i;
                            // Otherwise any element other than myAttributeType with 4 or more
                            // stones is recast before attacking.
                            if (!(elementType == myAttributeType) && elementType != ElementAttributeType.OriginalMax)
                            {
                                int stockSpiritStoneCount = elementStockNum[i];
                                if (stockSpiritStoneCount >= 4)
                                {
                                    UseRecast(elementType, true, true);
                                    return true;
                                }
                            }
                        }

                        if (CommandNum >= 3 && Ixrelin.Party.Api.GetStockCommandCount() + 3 <= Field.Api.GetResidentInteger("multi_inputUpperLimit", 8))
                        {
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            if (!IsReachedInputLimit)
                            {//玉の個数オーバーでない場合は0
                                m_commandNum = 0;
                            }
                            return true;
                        }
                        break;

                    // Supporter: recasts any non-Recovery element held in 4 or more stones, then
                    // falls back to the triple attack.
                    case Ixrelin.Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR:

                        // サポート用てき満載か
                        for (int i = 0; i < elementStockNum.Length; i++)
                        {
                            ElementAttributeType elementType = (ElementAttributeType)i;
                            if (!(elementType == ElementAttributeType.Recovery) && elementType != ElementAttributeType.OriginalMax)
                            {
                                int stockSpiritStoneCount = elementStockNum[i];
                                if (stockSpiritStoneCount >= 4)
                                {
                                    UseRecast(elementType, true, true);
                                    return true;
                                }
                            }
                        }

                        if (CommandNum >= 3 && Ixrelin.Party.Api.GetStockCommandCount() + 3 <= Field.Api.GetResidentInteger("multi_inputUpperLimit", 8))
                        {
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            NormalAttack(Vector3.forward, true, true);
                            if (!IsReachedInputLimit)
                            {//玉の個数オーバーでない場合は0
                                m_commandNum = 0;
                            }
                            return true;
                        }
                        break;
                }
            }
            // Reached when no branch queued an action or the input limit was reached;
            // IsToFinishAction decides from the role whether to pass and send the command.
            if (IsToFinishAction(type))
            {
                UseActionPass(false, true);
                SendMultiBattleCommand(true);
                return true;
            }
            // Nothing was queued on this call.
            return false;

        }
    }





}   // namespace Battle.
