/*
 * Resolves one hit of a damage source from an owner actor onto a target actor. OnHit looks up the
 * damage-source record by id and, by its kind, either applies a non-damage effect (buff or debuff
 * removal, mana conversion or removal, gauge, BP or action-count changes, status merging) or
 * computes damage through CalcDamage. For damaging kinds, ProcTakeOver first lets allies of the
 * target that hold a take-over status absorb part of the power percentage, and the remainder feeds
 * the main CalcDamage call. OnHit then applies the resulting DamageInfo and adds score, status
 * effects, popups, chained damage sources and, for player owners, mana and card-skill rewards.
 * State that must persist across the many hits of one action is kept in the owner's ActionFlagBit,
 * whose bits make rolls such as attack miss, critical and several skill rewards happen only once
 * while those bits stay set.
 */
using UnityEngine;
using System;
using static Ixrelin.Battle.Constants;
using Ixrelin.Common;
using Ixrelin.Party;
using Ixrelin.Db;
using Ixrelin.Field;

namespace Ixrelin.Battle {
    /// <summary>
    /// Holds only static methods and two nested data classes and keeps no fields of its own, so
    /// anything that has to survive from one hit to the next within an action is written to the
    /// owner's ActionFlagBit rather than to this class.
    /// </summary>
    public class BattleDamage {
        /// <summary>
        /// Argument bundle for OnHit. owner and target are dereferenced without a null check, so
        /// both must be set; damageSourceId selects the record, and abilityId is compared with
        /// owner.JobAbilityId to tell job-ability hits apart from card-ability hits and normal
        /// attacks.
        /// </summary>
        [System.Serializable()]
        public class HitArg {
            /// <summary>
            /// The actor whose action produced the hit; it receives drains, rewards, per-action
            /// flags and its own OnHit report.
            /// </summary>
            public BattleActor owner;
            /// <summary>
            /// The actor the damage source landed on; it receives damage, status effects and
            /// record-defined mana drops.
            /// </summary>
            public BattleActor target;
            /// <summary>
            /// Passed on unchanged as the parent argument when the record names a follow-up damage
            /// source to create.
            /// </summary>
            public BattleDamageSource damageSource;
            /// <summary>
            /// Key looked up in RecordSheet11; an id with no record makes OnHit return false before
            /// anything changes.
            /// </summary>
            public string         damageSourceId;
            /// <summary>
            /// Compared with the owner's JobAbilityId to enable job-ability drain, the level-5
            /// Strong upgrade of status slots and the job-ability mana refill; also handed to the
            /// effect and sound resource lookups.
            /// </summary>
            public string         abilityId;
            /// <summary>
            /// World position of the hit: the hit effect spawns here, the damage popup is placed
            /// here, and every mana spawn in OnHit starts from it.
            /// </summary>
            public Vector3        hitPos;
            /// <summary>
            /// Optional anchor for status popups and 3D sounds; when it is null or a destroyed
            /// Unity object, OnHit falls back to the target character's transform.
            /// </summary>
            public GameObject     hitGameObject;
            /// <summary>
            /// When true, OnHit skips the hit effect and both hit sounds; the flag is forwarded to
            /// any chained damage source so the whole chain behaves the same.
            /// </summary>
            public bool           multi;
        }

        /// <summary>
        /// Lets one actor holding a take-over status of the hit's element absorb part of the
        /// incoming power. The actor's status value is a percentage taken out of powerPercent,
        /// which is passed by ref so the caller sees how much remains; damage for the absorbed
        /// share is computed with this actor as the target and applied to it, with shield, score,
        /// popup and OnDamage/OnHit handling like a normal hit but with no drain, status effects or
        /// rewards.
        /// </summary>
        private static void ProcTakeOver(
            ref int                                     powerPercent,
                 BattleActor                            owner,
                 BattleActor                            target,
                 Ixrelin.DataSheet.RecordSheet11.Record  damageSourceElem,
                 BattleStatusEffect.ProcType            procType
        ) {
            // Zero or negative status values mean this actor takes nothing and powerPercent is
            // left as it was.
            int takeOverPercent = target.GetStatusEffectValue( procType );
            if ( takeOverPercent > 0 ) {
                // Clamp so the actor never takes more than what is left: with powerPercent 100 and
                // a status of 130, powerPercent becomes -30, the share is cut back to 100 and
                // powerPercent is set to 0, which makes the caller stop visiting further actors.
                powerPercent -= takeOverPercent;
                if ( powerPercent < 0 ) {
                    takeOverPercent += powerPercent;
                    powerPercent = 0;
                }

                // After clamping the share can still be 0 if nothing was left to take, in which
                // case no damage is computed.
                if ( takeOverPercent > 0 ) {
                    DamageInfo damageInfo = null;
                    // The owner's CriticalCalc and Critical bits are handed over so that a
                    // critical already rolled in this action is reused; takeOverPercent is the
                    // power percentage of this partial hit. damageInfo starts null and stays null
                    // if CalcDamage exits early, which the following check covers.
                    CalcDamage( ref damageInfo, owner, target, damageSourceElem, false, ( ( owner.ActionFlagBit & BattleActor.ActionFlagBitType.CriticalCalc ) != 0 ), ( ( owner.ActionFlagBit & BattleActor.ActionFlagBitType.Critical ) != 0 ), takeOverPercent );
                    if ( damageInfo != null && damageInfo.damage != 0 ) {
                        // The first time a critical is actually rolled, the outcome is stored on
                        // the owner, so the main hit in OnHit and later hits of the same action
                        // see the same result.
                        if ( damageInfo.isCriticalCalc ) {
                            if ( damageInfo.isCritical ) {
                                owner.ActionFlagBit |= BattleActor.ActionFlagBitType.Critical;
                            }
                            owner.ActionFlagBit |= BattleActor.ActionFlagBitType.CriticalCalc;
                        }

                        // Shield statuses may lower the damage value in place, so the score total,
                        // the popup and the applied damage all use the shielded amount.
                        target.ProcStatusEffectShield( ref damageInfo.damage );

                        // Only damage dealt by a player owner to a non-player counts toward the
                        // total that BattleManager keeps per owner.
                        if ( owner.IsPlayer() && !target.IsPlayer() ) {
                            BattleManager.Instance.AddTotalTakeDamage( owner, damageInfo.damage );
                        }

                        Ixrelin.Gui.Constants.PopUpValueKind popUpValueKind = Ixrelin.Gui.Constants.PopUpValueKind.None;
                        int popUpValueNum = 0;
                        Ixrelin.Gui.Constants.PopUpValueOption popUpValueOption = 0;
                        // The popup kind depends on who absorbed the hit: a player actor shows the
                        // TakeOver kind and anything else shows ordinary Damage; a break hit then
                        // overrides either with Fatal, and a negative value overrides everything
                        // with Heal.
                        if ( target.IsPlayer() ) {
                            popUpValueKind = Ixrelin.Gui.Constants.PopUpValueKind.TakeOver;
                        } else {
                            popUpValueKind = Ixrelin.Gui.Constants.PopUpValueKind.Damage;
                        }
                        popUpValueNum = damageInfo.damage;
                        if ( damageInfo.isResist ) {
                            popUpValueOption |= Ixrelin.Gui.Constants.PopUpValueOption.Resist;
                        }
                        if ( damageInfo.isCritical ) {
                            popUpValueOption |= Ixrelin.Gui.Constants.PopUpValueOption.Critical;
                        }
                        if ( damageInfo.isWeakness ) {
                            popUpValueOption |= Ixrelin.Gui.Constants.PopUpValueOption.Weekness;
                            // The resident effect instance is spawned only when the record does
                            // not set its weakness-effect-disable value.
                            if ( damageSourceElem.GetWeaknessEffectDisable() == 0 ) {
                                Ixrelin.Effect.Api.CreateInstance( new Ixrelin.Effect.Api.CreateInstanceArg() { m_strResourceName = Ixrelin.Effect.Api.GetResourceName( Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty ), m_strSubResource = "weak_fil_001" } );
                            }
                        }
                        if ( damageInfo.isBreak ) {
                            popUpValueKind = Ixrelin.Gui.Constants.PopUpValueKind.Fatal;
                        }
                        // CalcDamage returns negative damage for heals and absorbed elements; the
                        // popup needs a positive number, so the sign is flipped and the kind
                        // switched to Heal, while damageInfo keeps its sign for OnDamage.
                        if ( popUpValueNum < 0 ) {
                            popUpValueNum *= -1;
                            popUpValueKind = Ixrelin.Gui.Constants.PopUpValueKind.Heal;
                        }

                        bool isTargetDead     = false;
                        bool isTargetBreak    = false;
                        bool isTargetBreakEnd = false;
                        bool isOwnerDead      = false;
                        // The absorbing actor's OnDamage must run before the owner's OnHit,
                        // because OnHit takes that actor's death and break results as input.
                        target.OnDamage( out isTargetDead, out isTargetBreak, out isTargetBreakEnd, damageInfo, damageSourceElem );
                        owner.OnHit( out isOwnerDead, isTargetDead, isTargetBreak );

                        // GetSingleFloat is scaled by 100 and shifted by 50 to scatter the popup
                        // around its anchor; a value between 0 and 1 gives an offset between -50
                        // and 50 on each axis, so several popups from one action do not sit
                        // exactly on top of each other.
                        Vector2 dipPos = new Vector2( ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50, ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50 );
                        Ixrelin.Gui.Api.ShowDamagePopup( target.chara.gameObject.transform, popUpValueKind, popUpValueNum, dipPos, popUpValueOption, 1, 1.0f );
                    }
                }
            }
        }

        /// <summary>
        /// Processes one hit and returns false when the damage-source record is missing or the
        /// owner's attack missed, true otherwise. The record's kind selects one branch of the long
        /// if-chain below, and only the final else branch computes damage. Every other path then
        /// runs the shared steps in order: hit effect and sounds, status effects, popups, chained
        /// damage source, player mana and card-skill rewards, critical sound, element enchant mana,
        /// record-defined mana drops, camera trigger and enemy gauge.
        /// </summary>
        public static bool OnHit( HitArg arg ) {
            // Unknown ids end the hit before any actor, flag or popup is touched.
            Ixrelin.DataSheet.RecordSheet11.Record damageSourceElem = Ixrelin.DataSheet.RecordSheet11.Find( arg.damageSourceId );
            if ( damageSourceElem == null ) {
                return false;
            }

            // Unity converts a GameObject to false when it is null or destroyed, so a hit object
            // that is already gone falls back to the target's character transform.
            Transform popUpParent;
            if ( arg.hitGameObject ) {
                popUpParent = arg.hitGameObject.transform;
            } else {
                popUpParent = arg.target.chara.gameObject.transform;
            }

            // Popup data gathered along the way and shown together near the end. The four status
            // slots line up with the record's four status-effect ids; popUpRate stays 1.0 unless
            // CalcDamage applied an element influence rate, in which case it scales the damage
            // popup.
            Ixrelin.Gui.Constants.PopUpValueKind     popUpKind      = Ixrelin.Gui.Constants.PopUpValueKind.None;
            int                                     popUpNum       = 0;
            Ixrelin.Gui.Constants.PopUpValueOption   popUpOption    = 0;
            Ixrelin.Gui.Constants.PopupStatusKind[]  popUpStatus    = new Ixrelin.Gui.Constants.PopupStatusKind[4];
            Ixrelin.Gui.Constants.PopupStatusEffect[] popUpStatusEfc = new Ixrelin.Gui.Constants.PopupStatusEffect[4];
            string[]                                popUpStatusStr = {string.Empty, string.Empty, string.Empty, string.Empty};
            float                                   popUpRate      = 1.0f;

            // Results from the target's OnDamage and the owner's OnHit. They remain false for
            // every non-damage kind, so the break, break-end and kill rewards later in this method
            // only follow damaging hits.
            bool isTargetDead        = false;
            bool isBreakDamage       = false;
            bool isTargetBreak       = false;
            bool isOwnerDead         = false;
            bool isTargetBreakEnd    = false;

            // isValidHit is true only for the hit that first sets the owner's ValidHit bit in the
            // current action, so rewards guarded by it run once per action;
            // isValidHitFirstActionTarget comes from the owner and gates effects meant for the
            // first valid hit on each target.
            bool isValidHit              = false;
            bool isValidHitFirstActionTarget = false;

            // damageInfo stays null for every kind except the damage branch, and later code checks
            // for null before reading it. originalDamageNum keeps the damage before shields, so a
            // hit fully soaked by a shield still counts as valid.
            DamageInfo damageInfo        = null;
            int        originalDamageNum = 0;

            // Buff removal: the record's power is passed as the removal amount. Card skill 5255 on
            // the owner upgrades the state type to Strong, which RemoveStatusEffectBuff receives
            // as its second argument.
            if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BUFF ) {
                BattleStatusEffect.StateType stateType = BattleStatusEffect.StateType.Normal;
                if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5255 ) ) {
                    stateType = BattleStatusEffect.StateType.Strong;
                }
                arg.target.RemoveStatusEffectBuff( damageSourceElem.GetPower(), stateType );

                // The same set-once pattern repeats in most branches: the first hit of the action
                // that reaches it flips ValidHit and marks isValidHit, while later hits of that
                // action leave isValidHit false and so skip the once-per-action rewards.
                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_DEBUFF ) {
                BattleStatusEffect.StateType stateType = BattleStatusEffect.StateType.Normal;
                // Either the card skill or the enemy skill with id 5303 upgrades debuff removal to
                // Strong, so both player and enemy owners can have the stronger removal.
                if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5303 ) ||
                     arg.owner.IsUseEnemyAbilitySkill( EnemyAbilitySkillType.Id5303 )
                ) {
                    stateType = BattleStatusEffect.StateType.Strong;
                }
                arg.target.RemoveStatusEffectDebuff( damageSourceElem.GetPower(), stateType );

                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_EXCLUSIVE_GROUP ) {
                BattleStatusEffect.StateType stateType = BattleStatusEffect.StateType.Normal;
                // For this kind the record's power is read as a status-effect group type, and that
                // group is removed from the target with the Normal state.
                arg.target.RemoveStatusEffect( ( BattleStatusEffect.GroupType )damageSourceElem.GetPower(), stateType );

                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( ( damageSourceElem.GetKind() >= (int)BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_ADD ) &&
                        ( damageSourceElem.GetKind() < (int)BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_REMOVE ) ) {
                // The kind's offset from BAD_KIND_ELEMENT_MANA_ADD is the element; the range stops
                // before BAD_KIND_ELEMENT_MANA_REMOVE, so each kind in between picks one
                // ElementAttributeType by its distance from the start of the range.
                ElementAttributeType attributeType = ( ElementAttributeType )( damageSourceElem.GetKind() - (int)BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_ADD );

                int manaNum = damageSourceElem.GetPower();
                // A power of 0 is replaced by 16 as the mana count, so records may leave the power
                // empty.
                if ( manaNum == 0 ) {
                    manaNum = 16;
                }

                // The power type chooses the third argument of ConvertManaElement: Param passes
                // None, a value from Syncro_Add to Syncro_End passes the element at that offset
                // from Syncro_Add, and any other power type converts nothing at all.
                DamageSourcePowerType syncroType = ( DamageSourcePowerType )damageSourceElem.GetPowerType();
                if ( syncroType == DamageSourcePowerType.Param ) {
                    arg.target.ConvertManaElement( attributeType, manaNum, ElementAttributeType.None );
                } else if ( ( syncroType >= DamageSourcePowerType.Syncro_Add ) &&
                            ( syncroType <= DamageSourcePowerType.Syncro_End )
                ) {
                    ElementAttributeType syncroAttributeName = ( ElementAttributeType )( syncroType - DamageSourcePowerType.Syncro_Add );
                    arg.target.ConvertManaElement( attributeType, manaNum, syncroAttributeName );
                }

                // Element card skills fire here as well, because this branch is an element action
                // even though it deals no damage; ProcElementAbilitySkill reads the same kind to
                // choose the mana element for skill 5351.
                ProcElementAbilitySkill( arg.owner, damageSourceElem, arg.hitPos );
                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( ( damageSourceElem.GetKind() >= (int)BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_REMOVE ) &&
                        ( damageSourceElem.GetKind() <= (int)BattleDamageSourceType.BAD_KIND_MANA_REMOVE )
            ) {
                // The remove range runs from BAD_KIND_ELEMENT_MANA_REMOVE up to and including
                // BAD_KIND_MANA_REMOVE; the last kind removes mana of any element, the others
                // remove mana of the element at their offset. A power of 0 again becomes 16.
                int manaNum = damageSourceElem.GetPower();
                if ( manaNum == 0 ) {
                    manaNum = 16;
                }

                if ( damageSourceElem.GetKind() ==
                     (int)BattleDamageSourceType.BAD_KIND_MANA_REMOVE
                ) {
                    arg.target.RemoveMana( manaNum );
                } else {
                    ElementAttributeType attributeType = ( ElementAttributeType )( damageSourceElem.GetKind() - (int)BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_REMOVE );
                    arg.target.RemoveManaElement( attributeType, manaNum );
                }

                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_JOB_ABILITY_GAUGE ) {
                // A power of 0 changes nothing but still counts as a valid hit below.
                int value = damageSourceElem.GetPower();
                if ( value != 0 ) {
                    DamageSourcePowerType type = ( DamageSourcePowerType )damageSourceElem.GetPowerType();
                    // Param subtracts the power directly from the target's ManaUseNum. The two
                    // rate types take a percentage of either the current ManaUseNum or
                    // JobAbilityUseManaUseNum; any other power type leaves targetValue at 0 and
                    // nothing changes.
                    if ( type == DamageSourcePowerType.Param ) {
                        arg.target.AddManaUseNum( -value );
                    } else {
                        int targetValue = 0;
                        if ( type == DamageSourcePowerType.JobAbilityGaugeRate ) {
                            targetValue = arg.target.ManaUseNum;
                        } else if ( type == DamageSourcePowerType.JobAbilityGaugeMaxRate ) {
                            targetValue = arg.target.JobAbilityUseManaUseNum;
                        }

                        if ( targetValue != 0 ) {
                            // Rounded percentage with a floor of one point in the power's
                            // direction: ManaUseNum 30 and power 10 give 3.3, rounded to 3; power
                            // 1 gives 0.3, rounded to 0 and then forced to 1. A negative power
                            // that rounds to 0 becomes -1 instead.
                            float wk   = ( float )( targetValue * value ) * 0.01f;
                            int   mana = (int)( wk + 0.5f );
                            if ( mana == 0 ) {
                                if ( 0 < value ) {
                                    mana = 1;
                                } else {
                                    mana = -1;
                                }
                            }

                            // The amount is subtracted, so a positive power drains the target's
                            // gauge and a negative power fills it.
                            arg.target.AddManaUseNum( -mana );
                        }
                    }
                }

                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BP ) ||
                        ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BP_ARMOR ) ||
                        ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BP_AND_BP_ARMOR ) ) {
                int recoverValue = 0;
                // Recovery is the power as a percentage of BpMax, rounded: BpMax 200 and power 25
                // give 50. A target with no BpMax recovers 0 but still shows the status popup.
                if ( arg.target.BpMax > 0 ) {
                    recoverValue = (int)( ( float )( arg.target.BpMax * damageSourceElem.GetPower() ) * 0.01f + 0.5f );
                }

                // BAD_KIND_BP feeds only BP, BAD_KIND_BP_ARMOR only the armor, and the combined
                // kind gives the same computed amount to both.
                int addBpNum = 0;
                if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BP ||
                     damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BP_AND_BP_ARMOR
                ) {
                    addBpNum = recoverValue;
                }
                int addBpArmorNum = 0;
                if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BP_ARMOR ||
                     damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BP_AND_BP_ARMOR
                ) {
                    addBpArmorNum = recoverValue;
                }
                arg.target.OnBpAndBpArmorRecover( addBpNum, addBpArmorNum );

                Vector2 diPos = new Vector2( ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50, ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50 );
                // A status popup with a fixed label key, anchored to popUpParent; ShowPopup is
                // called here right away instead of waiting for the shared popup step near the end
                // of OnHit.
                Ixrelin.Gui.Api.AddStatusPopup( Ixrelin.Gui.Constants.PopupStatusKind.Full, Ixrelin.Gui.Constants.PopupStatusEffect.None, "$bt_info_BPheal", popUpParent, diPos, true );
                Ixrelin.Gui.Api.ShowPopup();

                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( ( damageSourceElem.GetKind() >= (int)BattleDamageSourceType.BAD_KIND_ELEMENTAL_GAUGE_FIRE_DOWN ) &&
                        ( damageSourceElem.GetKind() <= (int)BattleDamageSourceType.BAD_KIND_ELEMENTAL_GAUGE_DARK_DOWN )
            ) {
                // Actors without an elemental gauge skip the decrease but the hit still counts as
                // valid. The element is the kind's offset from the fire-down kind, and the
                // record's power is the decrease amount.
                if ( arg.target.ElementalGauge != null ) {
                    ElementAttributeType attributeType = ( ElementAttributeType )( damageSourceElem.GetKind() - (int)BattleDamageSourceType.BAD_KIND_ELEMENTAL_GAUGE_FIRE_DOWN );
                    arg.target.ElementalGauge.Decrease( attributeType, damageSourceElem.GetPower() );
                }

                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( damageSourceElem.GetKind() ==
                        (int)BattleDamageSourceType.BAD_KIND_BUFF_PIECE_COMBINE
            ) {
                bool isCombine = false;
                // Merging looks only at the target's own side: for a non-enemy target, and only in
                // party mode, over the multi-battle actor list; for an enemy target, over every
                // other active enemy. Each actor whose buffs merge into the target then has
                // RemoveStatusEffectBuff called with 0 and Strong. Neither merge kind sets
                // ValidHit.
                if ( !arg.target.IsEnemy() ) {
                    if ( App.Api.IsPartyMode() ) {
                        foreach ( BattleActor item in BattleManager.Instance.GetMultiBattleActorList() ) {
                            if ( item != arg.target ) {
                                if ( arg.target.CombineStatusEffectBuff( item ) ) {
                                    isCombine = true;
                                    item.RemoveStatusEffectBuff( 0, BattleStatusEffect.StateType.Strong );
                                }
                            }
                        }
                    }
                } else {
                    foreach ( BattleActor item in BattleManager.Instance.GetActorList() ) {
                        if ( item != arg.target ) {
                            if ( item.IsActive() ) {
                                if ( item.IsEnemy() ) {
                                    if ( arg.target.CombineStatusEffectBuff( item ) ) {
                                        isCombine = true;
                                        item.RemoveStatusEffectBuff( 0, BattleStatusEffect.StateType.Strong );
                                    }
                                }
                            }
                        }
                    }
                }

                // RefreshStatusEffect runs once after all merges, and only when at least one merge
                // succeeded.
                if ( isCombine ) {
                    arg.target.RefreshStatusEffect();
                }
            } else if ( damageSourceElem.GetKind() ==
                        (int)BattleDamageSourceType.BAD_KIND_DEBUFF_PIECE_COMBINE
            ) {
                // Same walk as the buff merge above, but CombineStatusEffectDebuff and
                // RemoveStatusEffectDebuff are used for each candidate actor.
                bool isCombine = false;
                if ( !arg.target.IsEnemy() ) {
                    if ( App.Api.IsPartyMode() ) {
                        foreach ( BattleActor item in BattleManager.Instance.GetMultiBattleActorList() ) {
                            if ( item != arg.target ) {
                                if ( arg.target.CombineStatusEffectDebuff( item ) ) {
                                    isCombine = true;
                                    item.RemoveStatusEffectDebuff( 0, BattleStatusEffect.StateType.Strong );
                                }
                            }
                        }
                    }
                } else {
                    foreach ( BattleActor item in BattleManager.Instance.GetActorList() ) {
                        if ( item != arg.target ) {
                            if ( item.IsActive() ) {
                                if ( item.IsEnemy() ) {
                                    if ( arg.target.CombineStatusEffectDebuff( item ) ) {
                                        isCombine = true;
                                        item.RemoveStatusEffectDebuff( 0, BattleStatusEffect.StateType.Strong );
                                    }
                                }
                            }
                        }
                    }
                }

                if ( isCombine ) {
                    arg.target.RefreshStatusEffect();
                }
            } else if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BUFF_STATUS_UP ) {
                // The power is passed to the target as a factor: power 150 gives 1.5 and power 50
                // gives 0.5.
                arg.target.MulStatusEffectTrunBuff( ( float )( damageSourceElem.GetPower() * 0.01f ) );

                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_DEBUFF_STATUS_UP ) {
                // Debuff counterpart of the buff factor above, using the same power-to-factor
                // conversion.
                arg.target.MulStatusEffectTrunDebuff( ( float )( damageSourceElem.GetPower() * 0.01f ) );
                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                    isValidHit = true;
                }
                isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
            } else if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_ACTION_SPEED_DOWN ) {
                // Lowers the target's action count. Slow on the target raises the amount by half
                // and Haste halves it, both rounded: power 10 becomes 15 or 5. Slow is checked
                // first, so a target holding both only gets the Slow factor. Neither speed branch
                // sets ValidHit.
                int value = damageSourceElem.GetPower();
                if ( arg.target.IsStatusEffectEntry( BattleStatusEffect.ProcType.Slow ) ) {
                    value = (int)( ( float )( value ) * 1.5f + 0.5f );
                } else if ( arg.target.IsStatusEffectEntry( BattleStatusEffect.ProcType.Haste ) ) {
                    value = (int)( ( float )( value ) * 0.5f + 0.5f );
                }

                arg.target.AddActionNum( -value );
            } else if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_ACTION_SPEED_UP ) {
                // Mirror of the speed-down case: Haste on the target raises the gain by half and
                // Slow halves it, with the same rounding.
                int value = damageSourceElem.GetPower();
                if ( arg.target.IsStatusEffectEntry( BattleStatusEffect.ProcType.Haste ) ) {
                    value = (int)( ( float )( value ) * 1.5f + 0.5f );
                } else if ( arg.target.IsStatusEffectEntry( BattleStatusEffect.ProcType.Slow ) ) {
                    value = (int)( ( float )( value ) * 0.5f + 0.5f );
                }

                arg.target.AddActionNum( value );
            } else {
                // The miss roll is made once per action: AttackMissCheck records that it happened,
                // and AttackMiss, once set, stays set for the rest of the action, so every later
                // damage hit of that action also misses.
                if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_DAMAGE ) {
                    if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.AttackMissCheck ) == 0 ) {
                        int attackMissProb = arg.owner.GetStatusEffectValue( BattleStatusEffect.ProcType.AttackMissProb );
                        if ( attackMissProb > 0 ) {
                            // rand is 0 to 99, so a status value of 30 misses when rand is 0 to
                            // 29, a 30 percent chance; values of 100 or more always miss.
                            uint rand = Api.GetRandomUnsignedInteger() % 100;
                            if ( attackMissProb > rand ) {
                                arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AttackMiss;
                            }
                        }

                        arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AttackMissCheck;
                    }

                    // A miss still reports a hit to the owner with no death and no break, then
                    // ends OnHit before effects, popups, status effects and rewards.
                    if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.AttackMiss ) != 0 ) {
                        bool isDead = false;
                        arg.owner.OnHit( out isDead, false, false );
                        return false;
                    }
                }

                // inheritPowerPercent starts at 100 and is reduced by take-over actors. The
                // element used for the take-over status is the first element flag set on the
                // record in the order Fire, Water, Wind, Earth, Light, Dark; with no flag it stays
                // None.
                int inheritPowerPercent = 100;
                ElementAttributeType inheritAttributeType = ElementAttributeType.None;
                if ( damageSourceElem.GetAttributeFire() != 0 ) {
                    inheritAttributeType = ElementAttributeType.Fire;
                } else if ( damageSourceElem.GetAttributeWater() != 0 ) {
                    inheritAttributeType = ElementAttributeType.Water;
                } else if ( damageSourceElem.GetAttributeWind() != 0 ) {
                    inheritAttributeType = ElementAttributeType.Wind;
                } else if ( damageSourceElem.GetAttributeEarth() != 0 ) {
                    inheritAttributeType = ElementAttributeType.Earth;
                } else if ( damageSourceElem.GetAttributeLight() != 0 ) {
                    inheritAttributeType = ElementAttributeType.Light;
                } else if ( damageSourceElem.GetAttributeDark() != 0 ) {
                    inheritAttributeType = ElementAttributeType.Dark;
                }

                // Take-over proc types are laid out per element starting at TakeOverFire, so the
                // element's value is added as an offset.
                BattleStatusEffect.ProcType procType = ( BattleStatusEffect.ProcType )( BattleStatusEffect.ProcType.TakeOverFire + (int)inheritAttributeType );
                // Redistribution happens only when the target itself does not hold the take-over
                // status; when it does, the full power goes to the target.
                if ( arg.target.GetStatusEffectValue( procType ) == 0 ) {
                    // Candidates are the target's side: for a non-enemy target in party mode,
                    // active actors from the multi-battle list; for an enemy target, every active
                    // actor not in the owner's party. If the target is in a list, its value of 0
                    // makes ProcTakeOver do nothing for it. A non-enemy target outside party mode
                    // gets no redistribution.
                    if ( !arg.target.IsEnemy() ) {
                        if ( App.Api.IsPartyMode() ) {
                            for ( int ii = 0; ii < BattleManager.Instance.GetMultiBattleActorList().Count; ii++ ) {
                                BattleActor item = BattleManager.Instance.GetMultiBattleActorList()[ii];
                                if ( item.IsActive() ) {
                                    ProcTakeOver( ref inheritPowerPercent, arg.owner, item, damageSourceElem, procType );
                                    // Stop as soon as nothing is left: with take-overs of 60 and
                                    // 50, the first actor leaves 40, the second takes 40 and
                                    // leaves 0, and any further actors are not visited.
                                    if ( inheritPowerPercent <= 0 ) {
                                        break;
                                    }
                                }
                            }
                        }
                    } else {
                        for ( int ii = 0; ii < BattleManager.Instance.GetActorList().Count; ii++ ) {
                            BattleActor item = BattleManager.Instance.GetActorList()[ii];
                            if ( item.IsActive() ) {
                                if ( !item.IsParty( arg.owner ) ) {
                                    ProcTakeOver( ref inheritPowerPercent, arg.owner, item, damageSourceElem, procType );
                                    if ( inheritPowerPercent <= 0 ) {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Main damage with whatever power percentage remains; at 0 the usePower inside
                // CalcDamage becomes 0, so only override power types can still deal damage.
                CalcDamage( ref damageInfo, arg.owner, arg.target, damageSourceElem, false, ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.CriticalCalc ) != 0 ), ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.Critical ) != 0 ), inheritPowerPercent );
                if ( damageInfo != null ) {
                    // Saved before shields change the damage, for the valid-hit test further down.
                    originalDamageNum = damageInfo.damage;
                    if ( damageInfo.damage != 0 ) {
                        // The first real critical roll is stored on the owner so later hits of
                        // this action reuse it through the flags passed to CalcDamage.
                        if ( damageInfo.isCriticalCalc ) {
                            if ( damageInfo.isCritical ) {
                                arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.Critical;
                            }
                            arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.CriticalCalc;
                        }

                        // Shields lower the damage in place, so the score total, popup, drains,
                        // DOT and applied damage all use the shielded value.
                        arg.target.ProcStatusEffectShield( ref damageInfo.damage );

                        if ( arg.owner.IsPlayer() && !arg.target.IsPlayer() ) {
                            BattleManager.Instance.AddTotalTakeDamage( arg.owner, damageInfo.damage );
                        }

                        // Damage popups start as the Damage kind; break and heal results override
                        // it below.
                        popUpKind = Ixrelin.Gui.Constants.PopUpValueKind.Damage;
                        popUpNum = damageInfo.damage;
                        if ( damageInfo.isResist ) {
                            popUpOption |= Ixrelin.Gui.Constants.PopUpValueOption.Resist;
                        }
                        if ( damageInfo.isCritical ) {
                            popUpOption |= Ixrelin.Gui.Constants.PopUpValueOption.Critical;
                        }
                        if ( damageInfo.isWeakness ) {
                            popUpOption |= Ixrelin.Gui.Constants.PopUpValueOption.Weekness;
                            if ( damageSourceElem.GetWeaknessEffectDisable() == 0 ) {
                                Ixrelin.Effect.Api.CreateInstance( new Ixrelin.Effect.Api.CreateInstanceArg() { m_strResourceName = Ixrelin.Effect.Api.GetResourceName( Ixrelin.Effect.Constants.ResourceCategory.Resident, string.Empty ), m_strSubResource = "weak_fil_001" } );
                            }
                        }
                        // Enhanced and Reduced come from the owner's BraveDamage or Synchro status
                        // as computed in CalcDamage.
                        if ( damageInfo.isEnhance ) {
                            popUpOption |= Ixrelin.Gui.Constants.PopUpValueOption.Enhanced;
                        }
                        if ( damageInfo.isReduce ) {
                            popUpOption |= Ixrelin.Gui.Constants.PopUpValueOption.Reduced;
                        }

                        // Kept for the normal-attack mana step, where a break hit gives a fixed
                        // mana count instead of the table value.
                        isBreakDamage = damageInfo.isBreak;
                        if ( isBreakDamage ) {
                            popUpKind = Ixrelin.Gui.Constants.PopUpValueKind.Fatal;
                        }
                        if ( popUpNum < 0 ) {
                            // 回復
                            popUpNum *= -1;
                            popUpKind = Ixrelin.Gui.Constants.PopUpValueKind.Heal;
                        }

                        // Carries the element influence rate from CalcDamage to the damage popup.
                        popUpRate = damageInfo.elementInfluenceRate;

                        // All drains below apply only to the plain damage kind, not to PAD or heal
                        // records.
                        if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_DAMAGE ) {
                            int drainNum = 0;
                            // The Drain status applies to enemy owners always, and to player
                            // owners only on their job ability or a normal attack. The drained
                            // amount is the Drain value as a percentage of the damage: 1000 damage
                            // with Drain 10 gives 100. ProcStatusEffectDrain receives the absolute
                            // value while the signed amount adds to drainNum.
                            if ( !arg.owner.IsPlayer() || arg.abilityId == arg.owner.JobAbilityId ||
                                 arg.owner.NormalAttackNum > 0
                            ) {
                                int drain = (int)( (float)( damageInfo.damage * arg.owner.GetStatusEffectValue( BattleStatusEffect.ProcType.Drain ) ) * 0.01f + 0.5f );
                                if ( drain != 0 ) {
                                    arg.owner.ProcStatusEffectDrain( Mathf.Abs( drain ) );
                                }
                                drainNum += drain;
                            }

                            // Card skill 5153 adds a percentage of the damage per copy with a
                            // resident fallback of 10: 1000 damage and two copies give 200. The
                            // enemy skill does the same with its own resident key.
                            int skill5153Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5153 );
                            if ( 0 < skill5153Num ) {
                                float temp = (float)( damageInfo.damage * Field.Api.GetResidentFloat( "abilitySkill5153", 10.0f ) * skill5153Num * 0.01f );
                                drainNum += (int)( temp + 0.5f );
                            }

                            int skill5153EnemyNum = arg.owner.GetUseEnemyAbilitySkillNum( EnemyAbilitySkillType.Id5153 );
                            if ( 0 < skill5153EnemyNum ) {
                                float temp = ( float )( damageInfo.damage * Field.Api.GetResidentFloat( "abilitySkill5153_e", 10.0f ) * skill5153EnemyNum * 0.01f );
                                drainNum += ( int )( temp + 0.5f );
                            }

                            // The record's own drain is truncated rather than rounded: 999 damage
                            // at 10 percent gives 99.
                            if ( damageSourceElem.GetDrainType() == 1 ) {
                                float temp = (float)( damageInfo.damage * damageSourceElem.GetDrainRate() * 0.01f );
                                drainNum += (int)( temp );
                            }

                            // The total heals the owner: the popup shows it as Heal and
                            // OnDamageNoReaction gets the negated value, a negative damage. A
                            // total of 0 or less shows and applies nothing.
                            if ( drainNum > 0 ) {
                                Vector2 diPopUpPos = new Vector2( ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50, ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50 );
                                Ixrelin.Gui.Api.ShowDamagePopup( arg.owner.chara.gameObject.transform, Ixrelin.Gui.Constants.PopUpValueKind.Heal, drainNum, diPopUpPos, 0, 1, 1.0f );
                                arg.owner.OnDamageNoReaction( -drainNum );
                            }
                        }
                    }

                    // Enchants that gave an element-less normal attack its element, but hit an
                    // absorbing or same-element target, are removed from the owner with Strong,
                    // one group per element bit recorded by CalcDamage.
                    if ( damageInfo.removeEnchantAttributeBit != 0 ) {
                        if ( ( damageInfo.removeEnchantAttributeBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 ) {
                            arg.owner.RemoveStatusEffect( BattleStatusEffect.GroupType.AttributeEnchantFire, BattleStatusEffect.StateType.Strong );
                        }
                        if ( ( damageInfo.removeEnchantAttributeBit & ( 1 << (int)( ElementAttributeType.Water ) ) ) != 0 ) {
                            arg.owner.RemoveStatusEffect( BattleStatusEffect.GroupType.AttributeEnchantWater, BattleStatusEffect.StateType.Strong );
                        }
                        if ( ( damageInfo.removeEnchantAttributeBit & ( 1 << (int)( ElementAttributeType.Wind ) ) ) != 0 ) {
                            arg.owner.RemoveStatusEffect( BattleStatusEffect.GroupType.AttributeEnchantWind, BattleStatusEffect.StateType.Strong );
                        }
                        if ( ( damageInfo.removeEnchantAttributeBit & ( 1 << (int)( ElementAttributeType.Earth ) ) ) != 0 ) {
                            arg.owner.RemoveStatusEffect( BattleStatusEffect.GroupType.AttributeEnchantEarth, BattleStatusEffect.StateType.Strong );
                        }
                        if ( ( damageInfo.removeEnchantAttributeBit & ( 1 << (int)( ElementAttributeType.Light ) ) ) != 0 ) {
                            arg.owner.RemoveStatusEffect( BattleStatusEffect.GroupType.AttributeEnchantLight, BattleStatusEffect.StateType.Strong );
                        }
                        if ( ( damageInfo.removeEnchantAttributeBit & ( 1 << (int)( ElementAttributeType.Dark ) ) ) != 0 ) {
                            arg.owner.RemoveStatusEffect( BattleStatusEffect.GroupType.AttributeEnchantDark, BattleStatusEffect.StateType.Strong );
                        }
                    }

                    // The target's OnDamage runs before the owner's OnHit, which needs the death
                    // and break results; both run even when the damage is 0.
                    arg.target.OnDamage( out isTargetDead, out isTargetBreak, out isTargetBreakEnd, damageInfo, damageSourceElem );
                    arg.owner.OnHit( out isOwnerDead, isTargetDead, isTargetBreak );

                    // ＤＯＴ算出
                    int dotDamageNum;
                    // With auto ability CS1321 the target returns a percentage of positive damage
                    // to the owner, rounded: 1000 damage at 10 gives 100. It is skipped if the
                    // owner is already dead; the two popups need the owner's body-center
                    // transform, but the damage is applied even when that transform is missing.
                    if ( arg.target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1321, out dotDamageNum ) ) {
                        int damage = damageInfo.damage;
                        if ( damage > 0 ) {
                            damage = (int)( (float)( damage * dotDamageNum ) * 0.01f + 0.5f );
                            if ( !arg.owner.IsDead() ) {
                                Vector2 diPopUpPos = new Vector2( ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50, ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50 );
                                Transform t = arg.owner.chara.GetElementIdTransform( Ixrelin.Field.ExtensionElementIdDefinition.GetName( Ixrelin.Field.ExtensionElementIdDefinition.Index.BODY_CENTER ) );
                                if ( t ) {
                                    Ixrelin.Gui.Api.AddStatusPopup( Ixrelin.Gui.Constants.PopupStatusKind.Full, Ixrelin.Gui.Constants.PopupStatusEffect.None, "$dmg_label_02", t, diPopUpPos, true, 0.0f );
                                    Ixrelin.Gui.Api.AddDamagePopup( t, Gui.Constants.PopUpValueKind.DOT, damage, diPopUpPos, 0, 1, 1.0f );
                                }
                                Ixrelin.Gui.Api.ShowPopup();
                                arg.owner.OnDamageNoReaction( damage );
                            }
                        }
                    }

                    // スコア加算
                    if ( arg.owner.IsPlayer() && !arg.target.IsPlayer() ) {
                        // Only player hits on non-players score: a break adds its resident rate
                        // (fallback 10) and a kill its rate (fallback 2) to the scoreRate built by
                        // CalcDamage. Score is damage times scoreRate times the battle rate,
                        // rounded; 500 damage, a rate of 3.5 and a battle rate of 1 give 1750.
                        if ( isTargetBreak ) {
                            damageInfo.scoreRate += Ixrelin.Field.Api.GetResidentFloat( "scoreBreakJustRate", 10.0f );
                        }
                        if ( isTargetDead ) {
                            damageInfo.scoreRate += Ixrelin.Field.Api.GetResidentFloat( "scoreKillRate", 2.0f );
                        }

                        float battleScoreRate = BattleUtility.GetScoreRate();
                        int score = (int)( damageInfo.damage * damageInfo.scoreRate * battleScoreRate + 0.5f );
                        BattleUtility.AddBattleScore( score );
                    }

                    if ( damageInfo != null ) {
                        // A hit counts as valid if it dealt damage before shields or dealt break
                        // damage; a hit that CalcDamage left at 0 with no break damage does not.
                        if ( ( originalDamageNum != 0 ) || ( damageInfo.breakDamage != 0 ) ) {
                            // ダメージが通った事にする
                            if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) {
                                arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                                isValidHit = true;
                            }
                            isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
                        }
                    }

                    // 耐性スコア
                    if ( damageInfo.resistScore != 0 ) {
                        // resistScore is only filled by CalcDamage when an enemy hits a player, as
                        // the damage removed by defence; it is added without the damage-based
                        // formula above.
                        BattleUtility.AddBattleScore( damageInfo.resistScore );
                    }
                }
            }

            // エフェクト
            if ( !arg.multi ) {
                // The owner resolves the record's effect name and path for this ability and
                // position; both results must be non-empty for the effect to spawn.
                string strEffectResourceName;
                string strEffectResourcePath;
                arg.owner.GetEffectResource(
                    out strEffectResourceName,
                    out strEffectResourcePath,
                    damageSourceElem.GetHitEffectName(),
                    damageSourceElem.GetHitEffectPath(),
                    arg.abilityId,
                    arg.hitPos,
                    null
                );
                if ( !string.IsNullOrEmpty( strEffectResourceName ) && !string.IsNullOrEmpty( strEffectResourcePath ) ) {
                    float scale = damageSourceElem.GetHitEffectScale();
                    // Optionally scales the effect by the target character's size value from
                    // UnitSheet2; when no record is found, the record's own scale is used
                    // unchanged.
                    if ( damageSourceElem.GetHitEffectCharaScale() != 0 ) {
                        Ixrelin.DataSheet.UnitSheet2.UnitRecord charaSizeElem = Ixrelin.DataSheet.UnitSheet2.Find( arg.target.chara.spec );
                        if ( charaSizeElem != null ) {
                            scale *= charaSizeElem.GetValue20();
                        }
                    }

                    Ixrelin.Effect.Api.CreateInstanceArg effectArg = new Ixrelin.Effect.Api.CreateInstanceArg( strEffectResourceName, strEffectResourcePath, arg.hitPos, Quaternion.identity, Vector3.one * scale );
                    Ixrelin.Effect.Api.CreateInstance( effectArg );
                }

                string strSoundResourceName;
                string strSoundResourcePath;
                arg.owner.GetSoundResource(
                    out strSoundResourceName,
                    out strSoundResourcePath,
                    damageSourceElem.GetHitSoundName(),
                    damageSourceElem.GetHitSoundPath(),
                    arg.abilityId,
                    arg.hitPos,
                    null
                );
                if ( !string.IsNullOrEmpty( strSoundResourceName ) && !string.IsNullOrEmpty( strSoundResourcePath ) ) {
                    // Both hit sounds play at popUpParent, which is the hit object or the target,
                    // while the hit effect spawns at hitPos.
                    Ixrelin.Sound.Api.CreateSound(
                        Ixrelin.Sound.SoundManager.SoundCategory.Field_3D,
                        strSoundResourceName,
                        strSoundResourcePath,
                        1.0f,
                        0,
                        0,
                        popUpParent.position,
                        null,
                        false,
                        -1,
                        0,
                        1.0f
                    );
                }

                // A second sound from the record's sub-sound fields, resolved and played the same
                // way; the out variables are reused from the first lookup.
                arg.owner.GetSoundResource(
                    out strSoundResourceName,
                    out strSoundResourcePath,
                    damageSourceElem.GetHitSubSoundName(),
                    damageSourceElem.GetHitSubSoundPath(),
                    arg.abilityId,
                    arg.hitPos,
                    null
                );
                if ( !string.IsNullOrEmpty( strSoundResourceName ) && !string.IsNullOrEmpty( strSoundResourcePath ) ) {
                    Ixrelin.Sound.Api.CreateSound(
                        Ixrelin.Sound.SoundManager.SoundCategory.Field_3D,
                        strSoundResourceName,
                        strSoundResourcePath,
                        1.0f,
                        0,
                        0,
                        popUpParent.position,
                        null,
                        false,
                        -1,
                        0,
                        1.0f
                    );
                }
            }

            // Card skill 5203 triggers for player owners only on the hit that set ValidHit, so
            // once per action, with the skill count passed on.
            if ( arg.owner.IsPlayer() && isValidHit ) {
                int skill5203Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5203 );
                if ( skill5203Num > 0 ) {
                    arg.owner.AddStatusEffectTrunBuff( skill5203Num );
                }
            }

            // ステータス効果
            if ( !arg.target.IsDead() ) {
                // The record's four status slots are read into parallel arrays so one loop can
                // handle id, parameter and state per slot.
                int[] statusEffectIds = new int[] {
                    damageSourceElem.GetStatusEffectId0(),
                    damageSourceElem.GetStatusEffectId1(),
                    damageSourceElem.GetStatusEffectId2(),
                    damageSourceElem.GetStatusEffectId3()
                };
                int[] statusEffectParams = new int[] {
                    damageSourceElem.GetStatusEffectParam0(),
                    damageSourceElem.GetStatusEffectParam1(),
                    damageSourceElem.GetStatusEffectParam2(),
                    damageSourceElem.GetStatusEffectParam3()
                };
                int[] statusEffectStates = new int[] {
                    damageSourceElem.GetStatusEffectState0(),
                    damageSourceElem.GetStatusEffectState1(),
                    damageSourceElem.GetStatusEffectState2(),
                    damageSourceElem.GetStatusEffectState3()
                };
                bool isStatusEffectAdd = false;
                bool isJobAbilityStrong = false;
                // A job ability at level 5 or more upgrades any slot whose state is Normal to
                // Strong; other states are kept.
                if ( ( arg.abilityId == arg.owner.JobAbilityId ) && ( 5 <= arg.owner.AbilityLevel ) ) {
                    isJobAbilityStrong = true;
                }
                for ( int ii = 0; ii < statusEffectIds.Length; ii++ ) {
                    BattleStatusEffect.StateType stateType = ( BattleStatusEffect.StateType )statusEffectStates[ ii ];
                    if ( ( stateType == BattleStatusEffect.StateType.Normal ) && isJobAbilityStrong ) {
                        stateType = BattleStatusEffect.StateType.Strong;
                    }

                    // A slot is applied unless the record has ResistGuard set and the damage was
                    // resisted. With the guard and a resist, a slot with non-zero id and parameter
                    // gets a Guard popup instead, labelled with that status's category and marked
                    // Buff or Debuff by its group; Provoke counts as a debuff.
                    if ( ( damageSourceElem.GetResistGuard() == 0 ) || ( damageInfo == null ) || ( !damageInfo.isResist ) ) {
                        BattleUtility.AddStatusEffect( out popUpStatus[ ii ], out popUpStatusEfc[ ii ], out popUpStatusStr[ ii ], arg.owner, arg.target, statusEffectIds[ ii ], statusEffectParams[ ii ], stateType );
                        isStatusEffectAdd = true;
                    } else if ( ( statusEffectIds[ ii ] != 0 ) && ( statusEffectParams[ ii ] != 0 ) ) {
                        popUpStatus[ ii ] = Ixrelin.Gui.Constants.PopupStatusKind.Guard;
                        // The status record is looked up by the id as text, and its Strength value
                        // is read as the group type.
                        Ixrelin.DataSheet.UnitSheet.UnitRecord statusEffectElem = Ixrelin.DataSheet.UnitSheet.Find( statusEffectIds[ ii ].ToString() );
                        if ( statusEffectElem != null ) {
                            BattleStatusEffect.GroupType groupType = ( BattleStatusEffect.GroupType )statusEffectElem.GetStrength();
                            if ( BattleUtility.IsStatusEffectGroupBuff( groupType ) ) {
                                popUpStatusEfc[ ii ] = Ixrelin.Gui.Constants.PopupStatusEffect.Buff;
                            } else if ( BattleUtility.IsStatusEffectGroupDebuff( groupType ) || ( groupType == BattleStatusEffect.GroupType.Provoke ) ) {
                                popUpStatusEfc[ ii ] = Ixrelin.Gui.Constants.PopupStatusEffect.Debuff;
                            }
                            popUpStatusStr[ ii ] = statusEffectElem.GetCategory();
                        }
                    }

                    // A slot makes this a valid hit only when it holds a status that was passed on
                    // to the target.
                    if ( ( ( damageSourceElem.GetResistGuard() == 0 ) || ( damageInfo == null ) || ( !damageInfo.isResist ) ) &&
                         ( statusEffectIds[ ii ] != 0 ) && ( statusEffectParams[ ii ] != 0 ) &&
                         ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.ValidHit ) == 0 ) ) {
                        arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.ValidHit;
                        isValidHit = true;
                    }
                }
                // The per-target check only runs once some slot was applied and an earlier branch
                // has not already set the flag.
                if ( isStatusEffectAdd && !isValidHitFirstActionTarget ) {
                    isValidHitFirstActionTarget = arg.owner.IsActionTargetValidHitFirst( arg.target );
                }
            }

            // ポップアップ
            if ( damageSourceElem.GetPopUpDisable() == 0 ) {
                // Nothing is shown when the record disables popups, or when there is no damage
                // popup and the first two status slots have no text. The chain rank defaults to 1;
                // in party mode a player owner's attribute chain rank for the card ability's
                // element is passed instead.
                if ( ( popUpKind != Ixrelin.Gui.Constants.PopUpValueKind.None ) || !string.IsNullOrEmpty( popUpStatusStr[ 0 ] ) || !string.IsNullOrEmpty( popUpStatusStr[ 1 ] ) ) {
                    int chainRank = 1;
                    if ( App.Api.IsPartyMode() && arg.owner.IsPlayer() ) {
                        ElementAttributeType chainAttributeType = arg.owner.GetUseCardAbilityAttribute();
                        if ( chainAttributeType != ElementAttributeType.None ) {
                            chainRank = Ixrelin.Party.Api.GetChainCommand( (int)BattleChainType.Attribute, (int)chainAttributeType );
                        }
                    }
                    Vector2 popUpPos = new Vector2( ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50, ( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * 100 ) - 50 );
                    // Every status popup shares the damage popup's random offset, and all are
                    // added before the single ShowPopup call.
                    Ixrelin.Gui.Api.AddDamagePopup( popUpKind, popUpNum, arg.hitPos, popUpPos, popUpOption, chainRank, popUpRate );
                    for ( int ii = 0; ii < popUpStatus.Length; ii++ ) {
                        if ( !string.IsNullOrEmpty( popUpStatusStr[ ii ] ) ) {
                            Ixrelin.Gui.Api.AddStatusPopup( popUpStatus[ ii ], popUpStatusEfc[ ii ], popUpStatusStr[ ii ], popUpParent, popUpPos, true );
                        }
                    }
                    Ixrelin.Gui.Api.ShowPopup();
                }
            }

            // 連続ダメージソース
            if ( !string.IsNullOrEmpty( damageSourceElem.GetNextDamageSourceId() ) ) {
                // A record can name a follow-up damage source; it is created right away with the
                // same owner, target, position, parent and multi flag, so chains of records play
                // out from one hit.
                BattleManager.Instance.CreateDamageSource( damageSourceElem.GetNextDamageSourceId(), arg.owner, arg.target, arg.hitPos, arg.damageSource, false, arg.multi );
            }

            // Taken only from the main damage; take-over hits set the owner's flag but do not
            // change this value.
            bool isCritical = ( damageInfo == null ) ? false : damageInfo.isCritical;

            if ( arg.owner.IsPlayer() ) {
                if ( isValidHit ) {
                    // 通常攻撃
                    if ( arg.owner.NormalAttackNum > 0 ) {
                        // Normal attacks drop mana. A break hit gives 3 plus the CS1319 bonus;
                        // otherwise the count comes from the drop table at NormalAttackNum − 1
                        // (the second attack reads index 1), the last table step adds the CS1313
                        // bonus, and a step past the table gives 0. manaCount leaves out both
                        // auto-ability bonuses.
                        int   manaNum   = 0;
                        int   manaCount = 0;

                        // ブレイクダメージ
                        if ( isBreakDamage ) {
                            manaNum   = 3;
                            manaCount = manaNum;

                            int manaBreakUpNum;
                            if ( arg.owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1319, out manaBreakUpNum ) ) {
                                manaNum += manaBreakUpNum;
                            }
                        } else {
                            // 通常時
                            int[] tableCount = Ixrelin.Db.Api.GetDropElementCountTable();
                            if ( arg.owner.NormalAttackNum <= tableCount.Length ) {
                                manaNum = tableCount[ arg.owner.NormalAttackNum - 1 ];
                            }
                            manaCount = manaNum;

                            int manaFinishUpNum;
                            if ( ( arg.owner.NormalAttackNum == tableCount.Length ) &&
                                 ( arg.owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1313, out manaFinishUpNum ) )
                            ) {
                                manaNum += manaFinishUpNum;
                            }
                        }

                        // クリティカル時のマナの回復量ＵＰ
                        if ( isCritical ) {
                            // A critical adds one to both the mana number and the count.
                            manaNum   += 1;
                            manaCount += 1;
                        }

                        if ( manaNum > 0 ) {
                            // CS1322's value, when present, is passed through to CreateMana;
                            // otherwise 0 is passed.
                            int zukanPower = 0;
                            int zukanChara;
                            if ( arg.owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1322, out zukanChara ) ) {
                                zukanPower = zukanChara;
                            }

                            // When the hit broke the target and the owner holds no elemental gauge
                            // status, the mana takes the element from the inverse of the target's
                            // attribute bits; otherwise CreateMana is called without an element.
                            if ( isTargetBreak && ( arg.owner.GetStatusEffectElementalGaugeEntry() == BattleStatusEffect.ProcType.None ) ) {
                                int weaknessId = BattleUtility.GetInverseAttributeBit( arg.target.GetElementAttributeBit() );
                                BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, BattleUtility.GetAttributeTypeFromBit( weaknessId ), manaNum, true, zukanPower, manaCount );
                            } else {
                                BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, manaNum, true, zukanPower, manaCount );
                            }
                        }

                        // The NormalAttackJobAbilityGaugeAdd status adds its value to the owner's
                        // ManaUseNum on each valid normal-attack hit.
                        int normalAttackPower = arg.owner.GetStatusEffectValue( BattleStatusEffect.ProcType.NormalAttackJobAbilityGaugeAdd );
                        if ( normalAttackPower != 0 ) {
                            arg.owner.AddManaUseNum( normalAttackPower );
                        }
                    }

                    // Card skill 5004 adds a status whose id is CounterExecFire offset by the
                    // card's job type, with a value of mana times copies times a resident percent
                    // (fallback 50), rounded: 4 mana and one copy give 2.
                    int skill5004Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5004 );
                    int skill5004JobType;
                    int skill5004ManaNum;
                    if ( ( skill5004Num > 0 ) &&
                         ( arg.owner.GetUseCardAbilityManaInfo( out skill5004JobType, out skill5004ManaNum ) ) ) {
                        skill5004ManaNum = skill5004ManaNum * skill5004Num;
                        int statusEffectId = ( int )BattleStatusEffect.ProcType.CounterExecFire + skill5004JobType;
                        float value = skill5004ManaNum * Field.Api.GetResidentInteger( "abilitySkill2", 50 ) * 0.01f + 0.5f;
                        arg.owner.AddStatusEffect( statusEffectId, 1, BattleStatusEffect.StateType.Normal, (int)value, true, true );
                    }

                    // Card skill 5302 adds the owner-element ability-attack status with a resident
                    // count (fallback 1) and value 0.
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5302 ) ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.RatioStatusAbilityAttackForOwnElementFire,
                            Field.Api.GetResidentInteger( "abilitySkill12", 1 ),
                            BattleStatusEffect.StateType.Normal,
                            0,
                            true,
                            true
                        );
                    }

                    // Element card skills run on a player's first valid hit of each action; the
                    // 5351 mana part inside has its own once-per-action flag.
                    ProcElementAbilitySkill( arg.owner, damageSourceElem, arg.hitPos );

                    // Skills 5405 to 5505 each add one status to the owner; the skill's copy count
                    // is passed as the value argument, with a fixed second argument of 1 or 3.
                    int skill5405Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5405 );
                    if ( skill5405Num > 0 ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.AutoAttack,
                            1,
                            BattleStatusEffect.StateType.Normal,
                            skill5405Num,
                            true,
                            false
                        );
                    }

                    int skill5406Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5406 );
                    if ( skill5406Num > 0 ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.AutoCover,
                            1,
                            BattleStatusEffect.StateType.Normal,
                            skill5406Num,
                            true,
                            false
                        );
                    }

                    int skill5407Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5407 );
                    if ( skill5407Num > 0 ) {
                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, ElementAttributeType.Recovery, skill5407Num, true, 0, 0 );
                    }

                    int skill5408Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5408 );
                    if ( skill5408Num > 0 ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.TurnActionNum,
                            1,
                            BattleStatusEffect.StateType.Normal,
                            skill5408Num,
                            true,
                            false
                        );
                    }

                    int skill5409Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5409 );
                    if ( skill5409Num > 0 ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.RatioStatusAbilityAttack,
                            3,
                            BattleStatusEffect.StateType.Normal,
                            skill5409Num,
                            true,
                            false
                        );
                    }

                    int skill5502Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5502 );
                    if ( skill5502Num > 0 ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.JobAbilityRatioDamageUp,
                            3,
                            BattleStatusEffect.StateType.Normal,
                            skill5502Num,
                            true,
                            false
                        );
                    }

                    int skill5503Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5503 );
                    if ( skill5503Num > 0 ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.JobAbilityRatioBreakDamageUp,
                            3,
                            BattleStatusEffect.StateType.Normal,
                            skill5503Num,
                            true,
                            false
                        );
                    }

                    int skill5505Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5505 );
                    if ( skill5505Num > 0 ) {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.HitEndStatusAbilityAttackToAll,
                            3,
                            BattleStatusEffect.StateType.Normal,
                            skill5505Num,
                            true,
                            false
                        );
                    }

                    // One resident value (fallback 3) is passed as the second argument for all six
                    // break-damage skills 5256 to 5261; each skill the owner uses adds its own
                    // break-damage status with value 0.
                    int skill5256Num = Field.Api.GetResidentInteger("abilitySkill5256", 3);
                    if (arg.owner.IsUseCardAbilitySkill(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5256))
                    {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.BreakDamageElementNoneWeakness,
                            skill5256Num,
                            BattleStatusEffect.StateType.Normal,
                            0,
                            true,
                            true
                        );
                    }
                    if (arg.owner.IsUseCardAbilitySkill(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5257))
                    {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.BreakDamageFire,
                            skill5256Num,
                            BattleStatusEffect.StateType.Normal,
                            0,
                            true,
                            true
                        );
                    }
                    if (arg.owner.IsUseCardAbilitySkill(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5258))
                    {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.BreakDamageWater,
                            skill5256Num,
                            BattleStatusEffect.StateType.Normal,
                            0,
                            true,
                            true
                        );
                    }
                    if (arg.owner.IsUseCardAbilitySkill(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5259))
                    {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.BreakDamageWind,
                            skill5256Num,
                            BattleStatusEffect.StateType.Normal,
                            0,
                            true,
                            true
                        );
                    }
                    if (arg.owner.IsUseCardAbilitySkill(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5260))
                    {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.BreakDamageEarth,
                            skill5256Num,
                            BattleStatusEffect.StateType.Normal,
                            0,
                            true,
                            true
                        );
                    }
                    if (arg.owner.IsUseCardAbilitySkill(DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5261))
                    {
                        arg.owner.AddStatusEffect(
                            (int)BattleStatusEffect.ProcType.BreakDamageLight,
                            skill5256Num,
                            BattleStatusEffect.StateType.Normal,
                            0,
                            true,
                            true
                        );
                    }

                    if ( arg.abilityId == arg.owner.JobAbilityId ) {
                        // ジョブ技能発動時マナ補充
                        int jobAbilityGaugeCreateManaNum = arg.owner.GetJobAbilityCreateManaNum();
                        // The refill uses the owner's job ability mana number both as the mana
                        // amount and as the count.
                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, jobAbilityGaugeCreateManaNum, true, 0, jobAbilityGaugeCreateManaNum );
                    }

                    // Card skill 5001 creates one untyped mana per copy.
                    int skill5001Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5001 );
                    if ( skill5001Num > 0 ) {
                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, skill5001Num, true, 0, 0 );
                    }

                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5404 ) ) {
                        // Card skill 5404 adds Regen with a resident count (fallback 1).
                        arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Regen, Field.Api.GetResidentInteger( "abilitySkill5404", 1 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                    }

                    // Each of these self-buffs rolls on its own: rand 0 to 99 below a resident
                    // probability (fallback 10, so 10 percent) adds the status with a resident
                    // count (fallback 1).
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5601 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5601_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Brave, Field.Api.GetResidentInteger( "abilitySkill5601_1", 1 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5602 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5602_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Syncle, Field.Api.GetResidentInteger( "abilitySkill5602_1", 1 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5603 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5603_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Barrier, Field.Api.GetResidentInteger( "abilitySkill5603_1", 1 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5604 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5604_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.BuffStart, Field.Api.GetResidentInteger( "abilitySkill5604_1", 1 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }

                    // These self-statuses are tried only when the owner does not already have that
                    // group, and are added with the Ignore state and a count fallback of 2.
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5611 ) && !arg.owner.IsStatusEffectEntry( BattleStatusEffect.GroupType.DebuffStart ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5611_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.DebuffStart, Field.Api.GetResidentInteger( "abilitySkill5611_1", 2 ), BattleStatusEffect.StateType.Ignore, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5612 ) && !arg.owner.IsStatusEffectEntry( BattleStatusEffect.GroupType.Slow ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5612_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Slow, Field.Api.GetResidentInteger( "abilitySkill5612_1", 2 ), BattleStatusEffect.StateType.Ignore, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5613 ) && !arg.owner.IsStatusEffectEntry( BattleStatusEffect.GroupType.Debarrier ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5613_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Debarrier, Field.Api.GetResidentInteger( "abilitySkill5613_1", 2 ), BattleStatusEffect.StateType.Ignore, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5614 ) && !arg.owner.IsStatusEffectEntry( BattleStatusEffect.GroupType.Debrave ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5614_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Debrave, Field.Api.GetResidentInteger( "abilitySkill5614_1", 2 ), BattleStatusEffect.StateType.Ignore, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5615 ) && !arg.owner.IsStatusEffectEntry( BattleStatusEffect.GroupType.Stun ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5615_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Stun, Field.Api.GetResidentInteger( "abilitySkill5615_1", 2 ), BattleStatusEffect.StateType.Ignore, 0, true, true );
                        }
                    }

                    int cs1330JobType;
                    int cs1330ManaNum;
                    int cs1330Prob;
                    // Needs the card's mana info and the CS1330 auto ability; the roll compares
                    // rand 0 to 99 with the parameter, so 25 gives a 25 percent chance. Mana of
                    // the OriginalMax element is created with the card's mana number.
                    if ( arg.owner.GetUseCardAbilityManaInfo( out cs1330JobType, out cs1330ManaNum ) &&
                         arg.owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1330, out cs1330Prob ) &&
                         ( Api.GetRandomUnsignedInteger() % 100 ) < cs1330Prob
                    ) {
                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, ElementAttributeType.OriginalMax, cs1330ManaNum, false, 0, 0 );
                    }

                    int cs1340JobType;
                    int cs1340ManaNum;
                    int cs1340Prob;
                    // CS1340 repeats the same roll independently, so both auto abilities can
                    // succeed on the same hit.
                    if ( arg.owner.GetUseCardAbilityManaInfo( out cs1340JobType, out cs1340ManaNum ) &&
                         arg.owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1340, out cs1340Prob ) &&
                         ( Api.GetRandomUnsignedInteger() % 100 ) < cs1340Prob
                    ) {
                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, ElementAttributeType.OriginalMax, cs1340ManaNum, false, 0, 0 );
                    }
                }

                // On the first valid hit on this target, card skills 5301 and 5254 strip the
                // target's debuffs and buffs by their copy counts, upgraded to Strong by 5303 and
                // 5255 respectively.
                if ( isValidHitFirstActionTarget ) {
                    int skill5301Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5301 );
                    if ( skill5301Num > 0 ) {
                        BattleStatusEffect.StateType stateType = BattleStatusEffect.StateType.Normal;
                        if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5303 ) ) {
                            stateType = BattleStatusEffect.StateType.Strong;
                        }
                        arg.target.RemoveStatusEffectDebuff( skill5301Num, stateType );
                    }

                    int skill5254Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5254 );
                    if ( skill5254Num > 0 ) {
                        BattleStatusEffect.StateType stateType = BattleStatusEffect.StateType.Normal;
                        if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5255 ) ) {
                            stateType = BattleStatusEffect.StateType.Strong;
                        }
                        arg.target.RemoveStatusEffectBuff( skill5254Num, stateType );
                    }
                }

                // Break-end rewards put statuses on the target, each with its own roll against a
                // resident probability (fallback 10) and count (fallback 2).
                if ( isTargetBreakEnd ) {
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5605 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5605_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.target.AddStatusEffect( (int)BattleStatusEffect.ProcType.DebuffStart, Field.Api.GetResidentInteger( "abilitySkill5605_1", 2 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5606 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5606_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.target.AddStatusEffect( (int)BattleStatusEffect.ProcType.Stun, Field.Api.GetResidentInteger( "abilitySkill5606_1", 2 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5607 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5607_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.target.AddStatusEffect( (int)BattleStatusEffect.ProcType.Slow, Field.Api.GetResidentInteger( "abilitySkill5607_1", 2 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5608 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5608_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.target.AddStatusEffect( (int)BattleStatusEffect.ProcType.Debarrier, Field.Api.GetResidentInteger( "abilitySkill5608_1", 2 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5609 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5609_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.target.AddStatusEffect( (int)BattleStatusEffect.ProcType.Debrave, Field.Api.GetResidentInteger( "abilitySkill5609_1", 2 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5610 ) ) {
                        int prob = Field.Api.GetResidentInteger( "abilitySkill5610_0", 10 );
                        uint rand = Api.GetRandomUnsignedInteger() % 100;
                        if ( rand < prob ) {
                            arg.target.AddStatusEffect( (int)BattleStatusEffect.ProcType.Desyncle, Field.Api.GetResidentInteger( "abilitySkill5610_1", 2 ), BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }

                    // Skills 5616 to 5619 move a status from target to owner: when the target has
                    // the group and the entry's third element is 0, the target loses it and the
                    // owner gains it with the entry's second element as the second argument.
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5616 ) ) {
                        int[] entry = arg.target.GetStatusEffectEntry( BattleStatusEffect.GroupType.Brave );
                        if ( ( entry != null ) && ( entry[ 2 ] == 0 ) ) {
                            arg.target.RemoveStatusEffect( BattleStatusEffect.GroupType.Brave, BattleStatusEffect.StateType.Normal );
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Brave, entry[ 1 ], BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5617 ) ) {
                        int[] entry = arg.target.GetStatusEffectEntry( BattleStatusEffect.GroupType.Syncle );
                        if ( ( entry != null ) && ( entry[ 2 ] == 0 ) ) {
                            arg.target.RemoveStatusEffect( BattleStatusEffect.GroupType.Syncle, BattleStatusEffect.StateType.Normal );
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Syncle, entry[ 1 ], BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5618 ) ) {
                        int[] entry = arg.target.GetStatusEffectEntry( BattleStatusEffect.GroupType.BuffStart );
                        if ( ( entry != null ) && ( entry[ 2 ] == 0 ) ) {
                            arg.target.RemoveStatusEffect( BattleStatusEffect.GroupType.BuffStart, BattleStatusEffect.StateType.Normal );
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.BuffStart, entry[ 1 ], BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                    if ( arg.owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5619 ) ) {
                        int[] entry = arg.target.GetStatusEffectEntry( BattleStatusEffect.GroupType.Clit );
                        if ( ( entry != null ) && ( entry[ 2 ] == 0 ) ) {
                            arg.target.RemoveStatusEffect( BattleStatusEffect.GroupType.Clit, BattleStatusEffect.StateType.Normal );
                            arg.owner.AddStatusEffect( (int)BattleStatusEffect.ProcType.Clit, entry[ 1 ], BattleStatusEffect.StateType.Normal, 0, true, true );
                        }
                    }
                }

                // Card skill 5051 creates two mana per copy on a critical, once per action through
                // its flag, which is set only when the skill is present.
                if ( isCritical && ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.AbilitySkill5051 ) == 0 ) ) {
                    int skill5051Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5051 );
                    if ( skill5051Num > 0 ) {
                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, skill5051Num * 2, true, 0, 0 );
                        arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AbilitySkill5051;
                    }
                }

                // Card skill 5101 creates mana once per action. A weakness hit always creates it;
                // otherwise one 50 percent roll is made per action, marked by the Check bit so a
                // failed roll is not retried. A later weakness hit can still create it, since only
                // the Create bit stops it.
                if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.AbilitySkill5101_Create ) == 0 ) {
                    int skill5101Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5101 );
                    int skill5101JobType;
                    int skill5101ManaNum;
                    if ( ( skill5101Num > 0 ) &&
                         ( arg.owner.GetUseCardAbilityManaInfo( out skill5101JobType, out skill5101ManaNum ) ) &&
                         ( skill5101JobType != -1 )
                    ) {
                        if ( ( damageInfo != null ) && damageInfo.isWeakness ) {
                            bool isUp = false;
                            // The mana takes the card's job type as its element when that element
                            // is among the deck's job attributes; otherwise CreateMana is called
                            // without an element.
                            ElementAttributeType[] elementAttributeTable = BattleUtility.GetJobUseAttributeArray( arg.owner.Deck, false );
                            for ( int ii = 0; ii < elementAttributeTable.Length; ii++ ) {
                                if ( skill5101JobType == (int)elementAttributeTable[ ii ] ) {
                                    isUp = true;
                                    break;
                                }
                            }
                            if ( isUp ) {
                                BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, ( ElementAttributeType )skill5101JobType, skill5101Num, true, 0, 0 );
                            } else {
                                BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, skill5101Num, true, 0, 0 );
                            }
                            arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AbilitySkill5101_Create;
                        } else {
                            if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.AbilitySkill5101_Check ) == 0 ) {
                                uint rand = Api.GetRandomUnsignedInteger() % 100;
                                if ( rand < 50 ) {
                                    bool isUp = false;
                                    ElementAttributeType[] elementAttributeTable = BattleUtility.GetJobUseAttributeArray( arg.owner.Deck, false );
                                    for ( int ii = 0; ii < elementAttributeTable.Length; ii++ ) {
                                        if ( skill5101JobType == (int)elementAttributeTable[ ii ] ) {
                                            isUp = true;
                                            break;
                                        }
                                    }
                                    if ( isUp ) {
                                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, ( ElementAttributeType )skill5101JobType, skill5101Num, true, 0, 0 );
                                    } else {
                                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, skill5101Num, true, 0, 0 );
                                    }
                                    arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AbilitySkill5101_Create;
                                }

                                arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AbilitySkill5101_Check;
                            }
                        }
                    }
                }

                // Kill rewards. 5161 runs once per action, and its flag is set on the first kill
                // even when the skill is absent; the count is the resident value (fallback 1)
                // times copies, capped at the card's mana number. CS1324 gives its value on every
                // killing hit.
                if ( isTargetDead ) {
                    if ( ( arg.owner.ActionFlagBit & BattleActor.ActionFlagBitType.AbilitySkill5161 ) == 0 ) {
                        arg.owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AbilitySkill5161;
                        int skill5161Num = arg.owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5161 );
                        if ( skill5161Num > 0 ) {
                            int jobType;
                            int manaNum;
                            arg.owner.GetUseCardAbilityManaInfo( out jobType, out manaNum );

                            int addManaNum = Field.Api.GetResidentInteger( "abilitySkill5161", 1 ) * skill5161Num;
                            if ( manaNum < addManaNum ) {
                                addManaNum = manaNum;
                            }

                            BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, ( ElementAttributeType )jobType, addManaNum, false, 0, 0 );
                        }
                    }

                    int breakAutoAbilityManaNum;
                    if ( arg.owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1324, out breakAutoAbilityManaNum ) ) {
                        BattleManager.Instance.CreateMana( arg.owner, arg.hitPos, breakAutoAbilityManaNum, true, 0, 0 );
                    }
                }

                // Reports every player hit to BattleManager, valid or not, after all of this hit's
                // results are known.
                BattleManager.Instance.OnPlayerHit( isCritical, isOwnerDead, isTargetBreak );
            }

            // A target with the GimmickMr0301 group loses it on the first valid hit from an owner
            // whose RecordSheet18 record for its ability has value 11 equal to 2.
            if ( isValidHitFirstActionTarget && arg.target.IsStatusEffectEntry( BattleStatusEffect.GroupType.GimmickMr0301 ) ) {
                Ixrelin.DataSheet.RecordSheet18.Record charaElem = Ixrelin.DataSheet.RecordSheet18.Find( arg.owner.AbilityId );
                if ( ( charaElem != null ) && ( charaElem.GetVerifiedSbyteValue11() == 2 ) ) {
                    arg.target.RemoveStatusEffect( BattleStatusEffect.GroupType.GimmickMr0301, BattleStatusEffect.StateType.Strong );
                }
            }

            // クリティカル
            if ( isCritical ) {
                // The critical sound plays for any owner at the same anchor as the hit sounds.
                string strSoundResourcePack = Ixrelin.Sound.Api.GetSoundResourceName( "Resident" );
                Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Field_3D, strSoundResourcePack, "system_se_critical", 1.0f, 0, 0, popUpParent.position, null, false, -1, 0, 1.0f );
            }

            // For a player target that took non-zero damage: for each element index below Dark's
            // value, if the hit carried that element, the target holds the matching enchant group
            // and has the matching auto ability, mana of that element is created for the target
            // with the ability's value.
            if ( arg.target.IsPlayer() && ( damageInfo != null ) && ( originalDamageNum != 0 ) ) {
                for ( int ii = 0; ii < (int)ElementAttributeType.Dark; ii++ ) {
                    int addManaNum;
                    if ( ( ( damageInfo.elementAttributeBit & ( 1 << ii ) ) != 0 ) &&
                         ( arg.target.IsStatusEffectEntry( BattleStatusEffect.GroupType.AttributeEnchantFire + ii ) ) &&
                         ( arg.target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_ATTRIBUTE_ENCHANT_FIRE + ii, out addManaNum ) )
                    ) {
                        BattleManager.Instance.CreateMana( arg.target, arg.hitPos, ( ElementAttributeType )ii, addManaNum, true, 0, 0 );
                    }
                }
            }

            // Per-element mana ranges from the record are read through delegates so one loop can
            // walk seven getters; the loop indexes them by the element's integer value.
            System.Func<SByte>[] minArray = new System.Func<SByte>[] {
                new System.Func<SByte>( damageSourceElem.GetElementManaMin0 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMin1 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMin2 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMin3 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMin4 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMin5 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMin6 )
            };
            System.Func<SByte>[] maxArray = new System.Func<SByte>[] {
                new System.Func<SByte>( damageSourceElem.GetElementManaMax0 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMax1 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMax2 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMax3 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMax4 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMax5 ),
                new System.Func<SByte>( damageSourceElem.GetElementManaMax6 )
            };
            // For each element from Fire on, the count is the minimum plus, when the maximum
            // exceeds it by more than 1, a random value from 0 to the difference: min 1 and max 4
            // give 1 to 4. Counts of 0 or less spawn nothing, and the mana goes to the target, not
            // the owner.
            for ( ElementAttributeType ii=ElementAttributeType.Fire; (int)ii<minArray.Length; ++ii ) {
                int min = minArray[ (int)ii ]();
                int manaNum = min;
                int disa = maxArray[ (int)ii ]() - min;
                if ( disa > 1 ) {
                    manaNum += (int)( Api.GetRandomUnsignedInteger() % ( disa + 1 ) );
                }
                if ( manaNum > 0 ) {
                    BattleManager.Instance.CreateMana( arg.target, arg.hitPos, ii, manaNum, true, 0, 0 );
                }
            }

            {
                // The record's untyped mana range follows the same rule and also spawns for the
                // target.
                int min    = damageSourceElem.GetManaMin();
                int manaNum = min;
                int disa    = damageSourceElem.GetManaMax() - min;
                if ( disa > 1 ) {
                    manaNum += (int)( Api.GetRandomUnsignedInteger() % ( disa + 1 ) );
                }
                if ( manaNum > 0 ) {
                    BattleManager.Instance.CreateMana( arg.target, arg.hitPos, manaNum, true, 0, 0 );
                }
            }

            // カメラ（ダメージソースヒット）
            BattleManager.Instance.CameraManager.TriggerAction( BattleCameraAction.TriggerType.DamageSourceHit, arg.owner );

            // 敵ゲージ表示
            Gui.Api.InvisibleEnemyGauge = false;

            // Every path that found the record and did not miss ends here with true, including
            // kinds that changed nothing.
            return true;
        }

        /// <summary>
        /// Applies the owner's element card skills: a one-time mana gift from 5351 and enchant and
        /// versus-enchant statuses from 5352 to 5363. A null owner or record does nothing. OnHit
        /// calls it from the element-mana branch and after a player's first valid hit.
        /// </summary>
        public static void ProcElementAbilitySkill( BattleActor owner, Ixrelin.DataSheet.RecordSheet11.Record damageSourceElem, Vector3 pos ) {
            if ( ( owner == null ) || ( damageSourceElem == null ) ) {
                return;
            }
            // Skill 5351 grants two mana per copy once per action. The element comes from the kind
            // when it lies from ELEMENT_MANA_ADD to ELEMENT_MANA_DARK and is overridden by status
            // id 11 to 16 in slot 0 and then slot 1, mapping to id − 11; slot 1 wins when both
            // match.
            if ( ( owner.ActionFlagBit & BattleActor.ActionFlagBitType.AbilitySkill5351 ) == 0 ) {
                int skill5351Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5351 );
                if ( skill5351Num > 0 ) {
                    ElementAttributeType attributeType = ElementAttributeType.None;

                    if ( ( damageSourceElem.GetKind() >= ( int )BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_ADD ) &&
                         ( damageSourceElem.GetKind() <= ( int )BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_DARK )
                    ) {
                        attributeType = ( ElementAttributeType )( damageSourceElem.GetKind() - ( int )BattleDamageSourceType.BAD_KIND_ELEMENT_MANA_ADD );
                    }
                    if ( ( damageSourceElem.GetStatusEffectId0() >= 11 ) &&
                         ( damageSourceElem.GetStatusEffectId0() <= 16 )
                    ) {
                        attributeType = ( ElementAttributeType )( damageSourceElem.GetStatusEffectId0() - 11 );
                    }
                    if ( ( damageSourceElem.GetStatusEffectId1() >= 11 ) &&
                         ( damageSourceElem.GetStatusEffectId1() <= 16 )
                    ) {
                        attributeType = ( ElementAttributeType )( damageSourceElem.GetStatusEffectId1() - 11 );
                    }

                    ElementAttributeType addManaNumAttribute = ElementAttributeType.None;
                    // Typed mana only when that element is one of the deck's job attributes;
                    // otherwise CreateMana is called without an element.
                    ElementAttributeType[] elementAttributeTable = BattleUtility.GetJobUseAttributeArray( owner.Deck, false );
                    for ( int ii = 0; ii < elementAttributeTable.Length; ii++ ) {
                        if ( attributeType == elementAttributeTable[ ii ] ) {
                            addManaNumAttribute = elementAttributeTable[ ii ];
                            break;
                        }
                    }

                    if ( addManaNumAttribute == ElementAttributeType.None ) {
                        BattleManager.Instance.CreateMana( owner, pos, 2 * skill5351Num, true, 0, 0 );
                    } else {
                        BattleManager.Instance.CreateMana( owner, pos, addManaNumAttribute, 2 * skill5351Num, true, 0, 0 );
                    }

                    owner.ActionFlagBit |= BattleActor.ActionFlagBitType.AbilitySkill5351;
                }
            }

            // Every status below is added with the Normal state.
            BattleStatusEffect.StateType stateType = BattleStatusEffect.StateType.Normal;

            // 火強化確定
            int skill5352Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5352 );
            // Each enchant skill 5352 to 5357 adds its element's Enchant status; the second
            // argument is the resident value abilitySkill13 (fallback 1) and the skill's copy
            // count is the value argument.
            if ( skill5352Num > 0 ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.EnchantFire,
                    Field.Api.GetResidentInteger( "abilitySkill13", 1 ),
                    stateType,
                    skill5352Num,
                    true,
                    true
                );
            }

            // 水強化確定
            int skill5353Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5353 );
            if ( skill5353Num > 0 ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.EnchantWater,
                    Field.Api.GetResidentInteger( "abilitySkill13", 1 ),
                    stateType,
                    skill5353Num,
                    true,
                    true
                );
            }

            // 風強化確定
            int skill5354Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5354 );
            if ( skill5354Num > 0 ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.EnchantWind,
                    Field.Api.GetResidentInteger( "abilitySkill13", 1 ),
                    stateType,
                    skill5354Num,
                    true,
                    true
                );
            }

            // 土強化確定
            int skill5355Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5355 );
            if ( skill5355Num > 0 ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.EnchantEarth,
                    Field.Api.GetResidentInteger( "abilitySkill13", 1 ),
                    stateType,
                    skill5355Num,
                    true,
                    true
                );
            }

            // 光強化確定
            int skill5356Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5356 );
            if ( skill5356Num > 0 ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.EnchantLight,
                    Field.Api.GetResidentInteger( "abilitySkill13", 1 ),
                    stateType,
                    skill5356Num,
                    true,
                    true
                );
            }

            // 闇強化確定
            int skill5357Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5357 );
            if ( skill5357Num > 0 ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.EnchantDark,
                    Field.Api.GetResidentInteger( "abilitySkill13", 1 ),
                    stateType,
                    skill5357Num,
                    true,
                    true
                );
            }

            // VS火強化確定
            if ( owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5358 ) ) {
                // Versus-enchant skills 5358 to 5363 use the resident value abilitySkill15
                // (fallback 1) and pass 0 as the value, so copy counts make no difference.
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.VsEnchantFire,
                    Field.Api.GetResidentInteger( "abilitySkill15", 1 ),
                    stateType,
                    0,
                    true,
                    true
                );
            }

            // VS水強化確定
            if ( owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5359 ) ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.VsEnchantWater,
                    Field.Api.GetResidentInteger( "abilitySkill15", 1 ),
                    stateType,
                    0,
                    true,
                    true
                );
            }

            // VS風強化確定
            if ( owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5360 ) ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.VsEnchantWind,
                    Field.Api.GetResidentInteger( "abilitySkill15", 1 ),
                    stateType,
                    0,
                    true,
                    true
                );
            }

            // VS土強化確定
            if ( owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5361 ) ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.VsEnchantEarth,
                    Field.Api.GetResidentInteger( "abilitySkill15", 1 ),
                    stateType,
                    0,
                    true,
                    true
                );
            }

            // VS光強化確定
            if ( owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5362 ) ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.VsEnchantLight,
                    Field.Api.GetResidentInteger( "abilitySkill15", 1 ),
                    stateType,
                    0,
                    true,
                    true
                );
            }

            // VS闇強化確定
            if ( owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5363 ) ) {
                owner.AddStatusEffect(
                    (int)BattleStatusEffect.ProcType.VsEnchantDark,
                    Field.Api.GetResidentInteger( "abilitySkill15", 1 ),
                    stateType,
                    0,
                    true,
                    true
                );
            }
        }

        /// <summary>
        /// Computes damage and break damage of one hit into a new DamageInfo. It leaves damageInfo
        /// untouched when the record is null or the party-mode exit applies, so callers pass null
        /// and check for it. Override power types skip every multiplier and defence; the rest go
        /// through element, critical, break, buff and defence factors. Heals and absorbed elements
        /// return negative damage. isNoCriticalCalc and isCritical carry the owner's CriticalCalc
        /// and Critical bits.
        /// </summary>
        public static void CalcDamage(
            ref BattleDamage.DamageInfo   damageInfo,
                 BattleActor              owner,
                 BattleActor              target,
                 Ixrelin.DataSheet.RecordSheet11.Record damageSourceElem,
                 bool                     isRandMinTest,
                 bool                     isNoCriticalCalc,
                 bool                     isCritical,
                 int                      powerPercent = 100
        ) {
            if ( damageSourceElem == null ) {
                return;
            }

            // In party mode, a kind-0 record with zero power deals nothing at all for owners whose
            // ability record has value 73 or 75 equal to 3.
            if ( ( App.Api.IsPartyMode() ) && ( damageSourceElem.GetKind() == 0 ) && ( damageSourceElem.GetPower() == 0 ) ) {
                Ixrelin.DataSheet.RecordSheet18.Record charaElem = Ixrelin.DataSheet.RecordSheet18.Find( owner.AbilityId );
                if ( charaElem != null ) {
                    if ( ( charaElem.GetVerifiedSbyteValue73() == 3 ) || ( charaElem.GetVerifiedSbyteValue75() == 3 ) ) {
                        return;
                    }
                }
            }

            damageInfo = new BattleDamage.DamageInfo();

            int basePower        = 0;
            int criticalPercent  = 0;
            int breakPower       = 0;
            float statusPower    = 1.0f;
            bool isOveridePower  = false;
            int usePower         = damageSourceElem.GetPower();
            // Heal power gains the resident abilitySkill14 (fallback 50) per copy of 5401 and, in
            // party mode, the CS1508 value; only positive heal power is boosted.
            if ( ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_HEAL ) && ( 0 < usePower ) ) {
                int skill5401Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5401 );
                if ( skill5401Num > 0 ) {
                    usePower += Field.Api.GetResidentInteger( "abilitySkill14", 50 ) * skill5401Num;
                }
                int healUpNum;
                if ( ( App.Api.IsPartyMode() ) &&
                     ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1508, out healUpNum ) )
                ) {
                    usePower += healUpNum;
                }
            }
            // Scaled by the percentage left after take-over and rounded: power 150 at 60 percent
            // gives 90.
            usePower = (int)( ( usePower * powerPercent ) * 0.01f + 0.5f );

            // Power sources are tried in order and the first match wins. Branches that set
            // isOveridePower produce a final basePower that skips every modifier below.
            if ( ( owner.IsPlayer() ) && ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_PAD ) ) {
                basePower = BattleUtility.GetPadAttackDamage( owner );
                isOveridePower = true;
            } else if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.EnableTurnNum ) {
                // EnableTurnNum takes the scaled power and the record's break power as they are.
                basePower = usePower;
                breakPower = damageSourceElem.GetBreakPower();
                isOveridePower = true;
            } else if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.BpDamage ) {
                // BpDamage takes the target's current Hp times powerPercent as a percentage: Hp
                // 800 at 50 percent gives 400.
                basePower = ( int )( ( float )( target.Hp * powerPercent ) / 100.0f + 0.5f );
                isOveridePower = true;
            } else if ( ( owner.IsPlayer() ) && ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.JobStatus ) ) {
                // Player JobStatus power reads stats from the database. The stat index is this
                // slot's party parameter type in party mode, 1000 for a sub player, else 0, and is
                // added to each ParameterType base.
                int index = 0;
                if ( App.Api.IsPartyMode() ) {
                    int[] typeTable = Ixrelin.Party.Api.GetPartyParameterType();
                    index = typeTable[ owner.PartySlot ];
                } else if ( owner.IsPlayerSub() ) {
                    index = 1000;
                }

                int statusJobStatusPerup = owner.GetStatusEffectJobStatusUpValue();
                float jobStatusUp = 1.0f;
                if ( statusJobStatusPerup != 0 ) {
                    // A job status bonus of 10 makes the factor 1.1.
                    jobStatusUp = jobStatusUp + ( statusJobStatusPerup / 100.0f );
                }
                // DrawingPower 2000, factor 1.1 and usePower 150 give 2000 × 1.1 × 150 / 100 =
                // 3300. Break power uses BreakDrawingPower with the record's break power the same
                // way, and the critical percent is the stat plus the record's value.
                basePower = (int)( ( float )( Ixrelin.Db.Api.GetParameter( ( DbManager.ParameterType )( (int)DbManager.ParameterType.DrawingPower + index ) ) ) * jobStatusUp * usePower / 100.0f + 0.5f );

                criticalPercent = Ixrelin.Db.Api.GetParameter( ( DbManager.ParameterType )( (int)DbManager.ParameterType.CriticalValue + index ) ) + damageSourceElem.GetCritical();
                breakPower = (int)( ( float )( Ixrelin.Db.Api.GetParameter( ( DbManager.ParameterType )( (int)DbManager.ParameterType.BreakDrawingPower + index ) ) ) * jobStatusUp * damageSourceElem.GetBreakPower() / 100.0f + 0.5f );
            } else if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.MaxHpDamage ) {
                // Percentage of the target's maximum Hp: 5000 max Hp and power 10 give 500.
                basePower = (int)( ( ( float )( target.HpMax ) ) / 100.0f * usePower + 0.5f );
                breakPower = damageSourceElem.GetBreakPower();
                isOveridePower = true;
            } else if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.HpDamage ) {
                // Same as above with the target's current Hp.
                basePower = (int)( ( ( float )( target.Hp ) ) / 100.0f * usePower + 0.5f );
                breakPower = damageSourceElem.GetBreakPower();
                isOveridePower = true;
            } else {
                // These four rates compute basePower like the Hp types above but still go through
                // every modifier below, and they keep break power at 0.
                if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.TargetMaxHpRate ) {
                    basePower = (int)( ( ( float )( target.HpMax ) ) / 100.0f * usePower + 0.5f );
                } else if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.OwnerMaxHpRate ) {
                    basePower = (int)( ( ( float )( owner.HpMax ) ) / 100.0f * usePower + 0.5f );
                } else if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.TargetHpRate ) {
                    basePower = (int)( ( ( float )( target.Hp ) ) / 100.0f * usePower + 0.5f );
                } else if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.OwnerHpRate ) {
                    basePower = (int)( ( ( float )( owner.Hp ) ) / 100.0f * usePower + 0.5f );
                } else {
                    // Mana-count kinds multiply power by the target's mana: the base kind by its
                    // total element mana, the next six kinds by the count at index kind −
                    // (BAD_KIND_BUFF_MANA_NUM + 1), 0 to 5.
                    if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_BUFF_MANA_NUM ) {
                        usePower *= target.GetManaElementNum();
                    } else if ( ( damageSourceElem.GetKind() > (int)BattleDamageSourceType.BAD_KIND_BUFF_MANA_NUM ) &&
                                ( damageSourceElem.GetKind() <= (int)BattleDamageSourceType.BAD_KIND_BUFF_MANA_NUM + 6 )
                    ) {
                        usePower *= target.GetManaElementNums()[damageSourceElem.GetKind() - ( (int)BattleDamageSourceType.BAD_KIND_BUFF_MANA_NUM + 1 )];
                    }

                    // Players use usePower directly; stats only enter through statusPower when
                    // AbilityJobMatch is set.
                    if ( owner.IsPlayer() ) {
                        basePower = usePower;
                        breakPower = damageSourceElem.GetBreakPower();

                        if ( owner.AbilityJobMatch ) {
                            int index = 0;
                            if ( App.Api.IsPartyMode() ) {
                                int[] typeTable = Ixrelin.Party.Api.GetPartyParameterType();
                                index = typeTable[ owner.PartySlot ];
                            } else if ( owner.IsPlayerSub() ) {
                                index = 1000;
                            }

                            criticalPercent += Ixrelin.Db.Api.GetParameter( ( DbManager.ParameterType )( (int)DbManager.ParameterType.CriticalValue + index ) );
                            // statusPower is 1 plus PowerPercentStatus as a percent, times the job
                            // status bonus and the Synchro status, and never below 1: a stat of
                            // 20, bonus 10 and Synchro 0 give 1.2 × 1.1 = 1.32.
                            statusPower = 1.0f + Ixrelin.Db.Api.GetParameter( ( DbManager.ParameterType )( (int)DbManager.ParameterType.PowerPercentStatus + index ) ) * 0.01f;

                            int statusJobStatusPerup = owner.GetStatusEffectJobStatusUpValue();
                            if ( statusJobStatusPerup != 0 ) {
                                statusPower *= ( 1.0f + statusJobStatusPerup / 100.0f );
                            }

                            statusPower *= ( 1.0f + owner.GetStatusEffectValue( BattleStatusEffect.ProcType.Synchro ) * 0.01f );

                            if ( statusPower < 1.0f ) {
                                statusPower = 1.0f;
                            }
                        }

                        // Card skill 5166 adds power from recent damage taken: up to three
                        // RevengeDamages entries (resident count clamped to 0..3) are summed and
                        // capped. The curve is (maxPower − maxDamage × base) / 2 × (cos(π(d −
                        // max)/max) + 1) × √(d/max) + d × base, rounded as percent points. With
                        // fallbacks 3, 3 and 1.0 the first term is 0, so d = 2 adds 0.02.
                        int skill5166Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5166 );
                        if ( skill5166Num > 0 ) {
                            float maxDamageValue5166 = Field.Api.GetResidentInteger( "abilitySkill5166_0", 3 );
                            float maxPowerValue5166  = Field.Api.GetResidentInteger( "abilitySkill5166_1", 3 );
                            float baseValue5166      = Field.Api.GetResidentFloat( "abilitySkill5166_2", 1.0f );
                            float damageValue5166    = 0;

                            int trunNum = Field.Api.GetResidentInteger( "abilitySkill5166_3", 3 );
                            if ( trunNum < 0 ) {
                                trunNum = 0;
                            } else if ( trunNum > 3 ) {
                                trunNum = 3;
                            }

                            for ( int ii = 0; ii < trunNum; ii++ ) {
                                damageValue5166 += owner.RevengeDamages[ ii ];
                            }

                            if ( damageValue5166 > maxDamageValue5166 ) {
                                damageValue5166 = maxDamageValue5166;
                            }

                            float percentValue5166 = ( ( maxPowerValue5166 - ( maxDamageValue5166 * baseValue5166 ) ) * 0.5f );
                            float wkAngle5166      = Mathf.PI * ( ( damageValue5166 - maxDamageValue5166 ) / maxDamageValue5166 );
                            float wkPow5166        = Mathf.Cos( wkAngle5166 ) + 1.0f;
                            float wkRoot5166       = Mathf.Sqrt( ( damageValue5166 / maxDamageValue5166 ) );
                            float valueMulY5166    = ( damageValue5166 * baseValue5166 );

                            int powerValue5166 = (int)( percentValue5166 * wkPow5166 * wkRoot5166 + valueMulY5166 + 0.5f );
                            statusPower += (float)( powerValue5166 ) * 0.01f;
                        }

                        // In party mode both powers are multiplied by the chain bonus for the
                        // player's current attribute chain rank; rank 1 reads the first table
                        // entry.
                        if ( ( App.Api.IsPartyMode() ) &&
                             ( owner.IsPlayer() )
                        ) {
                            ElementAttributeType chainAttributeType = owner.GetUseCardAbilityAttribute();
                            if ( chainAttributeType != ElementAttributeType.None ) {
                                int chainRank = Ixrelin.Party.Api.GetChainCommand( (int)BattleChainType.Attribute, (int)chainAttributeType );
                                float[] chainBonusTable = Ixrelin.Party.Api.GetChainBonus();
                                basePower = (int)( ( float )( basePower ) * chainBonusTable[ chainRank - 1 ] + 0.5f );
                                breakPower = (int)( ( float )( breakPower ) * chainBonusTable[ chainRank - 1 ] + 0.5f );
                            }
                        }
                    } else {
                        // Enemies scale their Power stat by usePower as a percentage: Power 300
                        // and usePower 120 give 360.
                        basePower = (int)( owner.Power * usePower / 100.0f + 0.5f );
                    }
                }

                // Only this final branch adds the record's critical percent here; JobStatus added
                // it in its own branch and the override branches never roll criticals on it.
                criticalPercent += damageSourceElem.GetCritical();
            }

            // BreakDisable on the target zeroes break power for every power type.
            if ( target.IsStatusEffectEntry( BattleStatusEffect.ProcType.BreakDisable ) ) {
                breakPower = 0;
            }

            bool isTargetBreak         = false;
            bool isMagicResist         = false;
            bool isWeakness            = false;
            // True when the owner's current ability is its job ability; it separates job-ability
            // hits from card-ability hits for criticals, caps and several bonuses.
            bool isOwnerStrong         = ( owner.AbilityId == owner.JobAbilityId );
            bool isAbsorb              = false;
            bool isSameAttribute       = false;
            bool isTargetEnhance       = false;
            bool isTargetReduce        = false;
            int  originalDamage;
            if ( isOveridePower ) {
                // Override powers also become the original damage, so resistScore and the
                // minimum-of-1 rule see no reduction.
                originalDamage = basePower;
            } else {
                // Multipliers start at 1 and the Addup counters collect percentage points that are
                // turned into fractions later: totalPowerAddup 30 makes totalPower 1.3.
                float continuous      = 1.0f;
                float breakUp         = 1.0f;
                float criticalUp      = 1.0f;
                float powerUp         = 1.0f;
                float defenceDown     = 1.0f;
                int   totalPowerAddup = 0;
                int   defenceAddup    = 0;
                int   takeDamageAddup = 0;
                int   toleranceAddup  = 0;
                int   attributeResistAddup = 0;
                int   breakUpAddup    = 0;
                int   criticalAddup   = 0;
                int   powerUpAddup    = 0;
                int   stackAddup      = 0;
                float totalPowerUp    = 1.0f;
                int   skillNewUpAddup = 0;
                int   defenceDownAddup = 0;
                int   breakDownAddup  = 0;
                int targetElementAttributeBit = target.GetElementAttributeBit();
                int targetAbsorbBit = target.AbsorbAttributeBit;

                // Records with a damage attribute use the owner's BraveDamage status as a percent
                // multiplier on continuous; other records use an enemy owner's Synchro status,
                // except for heals. The enhance and reduce flags are set only for enemy owners, by
                // the sign of that value.
                if ( damageSourceElem.GetDamageAttribute() != 0 ) {
                    // 勇者特攻
                    int expectationPlus = owner.GetStatusEffectValue( BattleStatusEffect.ProcType.BraveDamage );
                    continuous *= ( 1.0f + expectationPlus * 0.01f );
                    if ( owner.IsEnemy() ) {
                        if ( expectationPlus > 0 ) {
                            isTargetEnhance = true;
                        } else if ( expectationPlus < 0 ) {
                            isTargetReduce = true;
                        }
                    }
                } else {
                    if ( ( owner.IsEnemy() ) &&
                         ( damageSourceElem.GetKind() != (int)BattleDamageSourceType.BAD_KIND_HEAL ) ) {
                        // 連動特攻
                        int expectationPlus = owner.GetStatusEffectValue( BattleStatusEffect.ProcType.Synchro );
                        continuous *= ( 1.0f + expectationPlus * 0.01f );
                        if ( expectationPlus > 0 ) {
                            isTargetEnhance = true;
                        } else if ( expectationPlus < 0 ) {
                            isTargetReduce = true;
                        }
                    }
                }

                // One bit per element flag on the record; several can be set at once.
                int attackAttributeBit = 0;
                if ( damageSourceElem.GetAttributeFire() != 0 ) {
                    attackAttributeBit |= ( 1 << ( int )( ElementAttributeType.Fire ) );
                }
                if ( damageSourceElem.GetAttributeWater() != 0 ) {
                    attackAttributeBit |= ( 1 << ( int )( ElementAttributeType.Water ) );
                }
                if ( damageSourceElem.GetAttributeWind() != 0 ) {
                    attackAttributeBit |= ( 1 << ( int )( ElementAttributeType.Wind ) );
                }
                if ( damageSourceElem.GetAttributeEarth() != 0 ) {
                    attackAttributeBit |= ( 1 << ( int )( ElementAttributeType.Earth ) );
                }
                if ( damageSourceElem.GetAttributeLight() != 0 ) {
                    attackAttributeBit |= ( 1 << ( int )( ElementAttributeType.Light ) );
                }
                if ( damageSourceElem.GetAttributeDark() != 0 ) {
                    attackAttributeBit |= ( 1 << ( int )( ElementAttributeType.Dark ) );
                }

                bool isUseEnchant = false;
                // An element-less normal attack takes the element of every enchant status the
                // owner holds and marks isUseEnchant, so OnHit can later remove an enchant that
                // was absorbed or resisted.
                if ( ( attackAttributeBit == 0 ) && ( owner.NormalAttackNum > 0 ) ) {
                    if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.EnchantFire ) ) {
                        attackAttributeBit |= ( 1 << (int)( ElementAttributeType.Fire ) );
                        isUseEnchant = true;
                    }
                    if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.EnchantWater ) ) {
                        attackAttributeBit |= ( 1 << (int)( ElementAttributeType.Water ) );
                        isUseEnchant = true;
                    }
                    if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.EnchantWind ) ) {
                        attackAttributeBit |= ( 1 << (int)( ElementAttributeType.Wind ) );
                        isUseEnchant = true;
                    }
                    if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.EnchantEarth ) ) {
                        attackAttributeBit |= ( 1 << (int)( ElementAttributeType.Earth ) );
                        isUseEnchant = true;
                    }
                    if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.EnchantLight ) ) {
                        attackAttributeBit |= ( 1 << (int)( ElementAttributeType.Light ) );
                        isUseEnchant = true;
                    }
                    if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.EnchantDark ) ) {
                        attackAttributeBit |= ( 1 << (int)( ElementAttributeType.Dark ) );
                        isUseEnchant = true;
                    }
                }
                // Stored for OnHit, which grants enchant mana to a player target per element in
                // this mask.
                damageInfo.elementAttributeBit = attackAttributeBit;

                // Break bonus (fallback 2.0) for a target in break state, except for PAD hits.
                if ( target.IsBreakDamage() &&
                     ( damageSourceElem.GetKind() != (int)BattleDamageSourceType.BAD_KIND_PAD )
                ) {
                    isTargetBreak = true;
                    breakUp *= Field.Api.GetResidentFloat( "damageBreakRate", 2.0f );
                }

                // Resident rates with fallbacks: same element 0.5, weakness 2.0, weakness on a
                // broken target 2.0.
                float damageSameValue         = Field.Api.GetResidentFloat( "damageSameAttributeRate", 0.5f );
                float damageReverseValue      = Field.Api.GetResidentFloat( "damageReverseAttributeRate", 2.0f );
                float damageBreakReverseValue = Field.Api.GetResidentFloat( "damageBreakReverseAttributeRate", 2.0f );

                // Each element block has the same shape: an absorb check, then same-element and
                // weakness checks against the target's own element. Absorb zeroes break power and
                // marks a used enchant for removal; isAbsorb is never reset, so an absorb for one
                // element also spares later elements the same-element penalty.
                if ( ( ( targetAbsorbBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 ) &&
                     ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 )
                ) {
                    isAbsorb = true;
                    if ( isUseEnchant ) {
                        damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Fire ) );
                    }
                    breakPower = 0;
                }
                // The same element as the target halves power with the fallback rate. Card skill
                // 5003 instead lowers defenceDownAddup by 100 − resident × copies (fallback 50, so
                // −50 for one copy) and keeps break power; without it break power drops to 0. The
                // hit is flagged as resisted.
                if ( ( targetElementAttributeBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 ) {
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 ) {
                        isSameAttribute = true;
                        if ( !isAbsorb ) {
                            powerUp *= damageSameValue;
                            int mpHitEffect = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5003 );
                            if ( mpHitEffect > 0 ) {
                                defenceDownAddup -= (int)( 100 - ( Field.Api.GetResidentInteger( "abilitySkill1", 50 ) * mpHitEffect ) );
                            } else {
                                breakPower = 0;
                            }
                            isMagicResist = true;
                            if ( isUseEnchant ) {
                                damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Fire ) );
                            }
                        }
                    }
                    // Weakness pairs are Fire/Water, Wind/Earth and Light/Dark, each both ways.
                    // Against a broken target only powerUp gets the break weakness rate; otherwise
                    // both powerUp and defenceDown, which only scales break power, get the
                    // weakness rate.
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Water ) ) ) != 0 ) {
                        if ( isTargetBreak ) {
                            powerUp *= damageBreakReverseValue;
                        } else {
                            powerUp *= damageReverseValue;
                            defenceDown *= damageReverseValue;
                        }
                        isWeakness = true;
                    }
                }

                if ( ( targetAbsorbBit & ( 1 << (int)( ElementAttributeType.Water ) ) ) != 0 &&
                     ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Water ) ) ) != 0
                ) {
                    isAbsorb = true;
                    if ( isUseEnchant ) {
                        damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Water ) );
                    }
                    breakPower = 0;
                }
                if ( ( targetElementAttributeBit & ( 1 << (int)( ElementAttributeType.Water ) ) ) != 0 ) {
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Water ) ) ) != 0 ) {
                        isSameAttribute = true;
                        if ( !isAbsorb ) {
                            powerUp *= damageSameValue;
                            int mpHitEffect = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5003 );
                            if ( mpHitEffect > 0 ) {
                                defenceDownAddup -= (int)( 100 - ( Field.Api.GetResidentInteger( "abilitySkill1", 50 ) * mpHitEffect ) );
                            } else {
                                breakPower = 0;
                            }
                            isMagicResist = true;
                            if ( isUseEnchant ) {
                                damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Water ) );
                            }
                        }
                    }
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 ) {
                        if ( isTargetBreak ) {
                            powerUp *= damageBreakReverseValue;
                        } else {
                            powerUp *= damageReverseValue;
                            defenceDown *= damageReverseValue;
                        }
                        isWeakness = true;
                    }
                }

                if ( ( targetAbsorbBit & ( 1 << (int)( ElementAttributeType.Wind ) ) ) != 0 &&
                     ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Wind ) ) ) != 0
                ) {
                    isAbsorb = true;
                    if ( isUseEnchant ) {
                        damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Wind ) );
                    }
                    breakPower = 0;
                }
                if ( ( targetElementAttributeBit & ( 1 << (int)( ElementAttributeType.Wind ) ) ) != 0 ) {
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Wind ) ) ) != 0 ) {
                        isSameAttribute = true;
                        if ( !isAbsorb ) {
                            powerUp *= damageSameValue;
                            int mpHitEffect = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5003 );
                            if ( mpHitEffect > 0 ) {
                                defenceDownAddup -= (int)( 100 - ( Field.Api.GetResidentInteger( "abilitySkill1", 50 ) * mpHitEffect ) );
                            } else {
                                breakPower = 0;
                            }
                            isMagicResist = true;
                            if ( isUseEnchant ) {
                                damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Wind ) );
                            }
                        }
                    }
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Earth ) ) ) != 0 ) {
                        if ( isTargetBreak ) {
                            powerUp *= damageBreakReverseValue;
                        } else {
                            powerUp *= damageReverseValue;
                            defenceDown *= damageReverseValue;
                        }
                        isWeakness = true;
                    }
                }

                if ( ( targetAbsorbBit & ( 1 << (int)( ElementAttributeType.Earth ) ) ) != 0 &&
                     ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Earth ) ) ) != 0
                ) {
                    isAbsorb = true;
                    if ( isUseEnchant ) {
                        damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Earth ) );
                    }
                    breakPower = 0;
                }
                if ( ( targetElementAttributeBit & ( 1 << (int)( ElementAttributeType.Earth ) ) ) != 0 ) {
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Earth ) ) ) != 0 ) {
                        isSameAttribute = true;
                        if ( !isAbsorb ) {
                            powerUp *= damageSameValue;
                            int mpHitEffect = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5003 );
                            if ( mpHitEffect > 0 ) {
                                defenceDownAddup -= (int)( 100 - ( Field.Api.GetResidentInteger( "abilitySkill1", 50 ) * mpHitEffect ) );
                            } else {
                                breakPower = 0;
                            }
                            isMagicResist = true;
                            if ( isUseEnchant ) {
                                damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Earth ) );
                            }
                        }
                    }
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Wind ) ) ) != 0 ) {
                        if ( isTargetBreak ) {
                            powerUp *= damageBreakReverseValue;
                        } else {
                            powerUp *= damageReverseValue;
                            defenceDown *= damageReverseValue;
                        }
                        isWeakness = true;
                    }
                }

                if ( ( targetAbsorbBit & ( 1 << (int)( ElementAttributeType.Light ) ) ) != 0 &&
                     ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Light ) ) ) != 0
                ) {
                    isAbsorb = true;
                    if ( isUseEnchant ) {
                        damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Light ) );
                    }
                    breakPower = 0;
                }
                if ( ( targetElementAttributeBit & ( 1 << (int)( ElementAttributeType.Light ) ) ) != 0 ) {
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Light ) ) ) != 0 ) {
                        isSameAttribute = true;
                        if ( !isAbsorb ) {
                            powerUp *= damageSameValue;
                            int mpHitEffect = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5003 );
                            if ( mpHitEffect > 0 ) {
                                defenceDownAddup -= (int)( 100 - ( Field.Api.GetResidentInteger( "abilitySkill1", 50 ) * mpHitEffect ) );
                            } else {
                                breakPower = 0;
                            }
                            isMagicResist = true;
                            if ( isUseEnchant ) {
                                damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Light ) );
                            }
                        }
                    }
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Dark ) ) ) != 0 ) {
                        if ( isTargetBreak ) {
                            powerUp *= damageBreakReverseValue;
                        } else {
                            powerUp *= damageReverseValue;
                            defenceDown *= damageReverseValue;
                        }
                        isWeakness = true;
                    }
                }

                if ( ( targetAbsorbBit & ( 1 << (int)( ElementAttributeType.Dark ) ) ) != 0 &&
                     ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Dark ) ) ) != 0
                ) {
                    isAbsorb = true;
                    if ( isUseEnchant ) {
                        damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Dark ) );
                    }
                    breakPower = 0;
                }
                if ( ( targetElementAttributeBit & ( 1 << (int)( ElementAttributeType.Dark ) ) ) != 0 ) {
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Dark ) ) ) != 0 ) {
                        isSameAttribute = true;
                        if ( !isAbsorb ) {
                            powerUp *= damageSameValue;
                            int mpHitEffect = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5003 );
                            if ( mpHitEffect > 0 ) {
                                defenceDownAddup -= (int)( 100 - ( Field.Api.GetResidentInteger( "abilitySkill1", 50 ) * mpHitEffect ) );
                            } else {
                                breakPower = 0;
                            }
                            isMagicResist = true;
                            if ( isUseEnchant ) {
                                damageInfo.removeEnchantAttributeBit += ( 1 << (int)( ElementAttributeType.Dark ) );
                            }
                        }
                    }
                    if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Light ) ) ) != 0 ) {
                        if ( isTargetBreak ) {
                            powerUp *= damageBreakReverseValue;
                        } else {
                            powerUp *= damageReverseValue;
                            defenceDown *= damageReverseValue;
                        }
                        isWeakness = true;
                    }
                }

                // For each attack element, the owner's EnhanceDamage status adds points; when the
                // battle has an element influence for that element, powerUp and the popup rate are
                // both multiplied by the battle's rate.
                if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 ) {
                    totalPowerAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.EnhanceDamageFire );
                    int infFire = BattleUtility.GetElementInfluenceType();
                    if ( infFire != 0 ) {
                        Ixrelin.Db.DbManager.BattleData bt = Ixrelin.Db.Api.GetBattleData();
                        if ( bt.elementInfluenceAttribute == (int)ElementAttributeType.Fire ) {
                            damageInfo.elementInfluenceRate *= bt.elementInfluenceRate;
                            powerUp *= bt.elementInfluenceRate;
                        }
                    }
                }
                if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Water ) ) ) != 0 ) {
                    totalPowerAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.EnhanceDamageWater );
                    int infWater = BattleUtility.GetElementInfluenceType();
                    if ( infWater != 0 ) {
                        Ixrelin.Db.DbManager.BattleData bt = Ixrelin.Db.Api.GetBattleData();
                        if ( bt.elementInfluenceAttribute == (int)ElementAttributeType.Water ) {
                            damageInfo.elementInfluenceRate *= bt.elementInfluenceRate;
                            powerUp *= bt.elementInfluenceRate;
                        }
                    }
                }
                if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Wind ) ) ) != 0 ) {
                    totalPowerAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.EnhanceDamageWind );
                    int infWind = BattleUtility.GetElementInfluenceType();
                    if ( infWind != 0 ) {
                        Ixrelin.Db.DbManager.BattleData bt = Ixrelin.Db.Api.GetBattleData();
                        if ( bt.elementInfluenceAttribute == (int)ElementAttributeType.Wind ) {
                            damageInfo.elementInfluenceRate *= bt.elementInfluenceRate;
                            powerUp *= bt.elementInfluenceRate;
                        }
                    }
                }
                if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Earth ) ) ) != 0 ) {
                    totalPowerAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.EnhanceDamageEarth );
                    int infEarth = BattleUtility.GetElementInfluenceType();
                    if ( infEarth != 0 ) {
                        Ixrelin.Db.DbManager.BattleData bt = Ixrelin.Db.Api.GetBattleData();
                        if ( bt.elementInfluenceAttribute == (int)ElementAttributeType.Earth ) {
                            damageInfo.elementInfluenceRate *= bt.elementInfluenceRate;
                            powerUp *= bt.elementInfluenceRate;
                        }
                    }
                }
                if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Light ) ) ) != 0 ) {
                    totalPowerAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.EnhanceDamageLight );
                    int infLight = BattleUtility.GetElementInfluenceType();
                    if ( infLight != 0 ) {
                        Ixrelin.Db.DbManager.BattleData bt = Ixrelin.Db.Api.GetBattleData();
                        if ( bt.elementInfluenceAttribute == (int)ElementAttributeType.Light ) {
                            damageInfo.elementInfluenceRate *= bt.elementInfluenceRate;
                            powerUp *= bt.elementInfluenceRate;
                        }
                    }
                }
                if ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Dark ) ) ) != 0 ) {
                    totalPowerAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.EnhanceDamageDark );
                    int infDark = BattleUtility.GetElementInfluenceType();
                    if ( infDark != 0 ) {
                        Ixrelin.Db.DbManager.BattleData bt = Ixrelin.Db.Api.GetBattleData();
                        if ( bt.elementInfluenceAttribute == (int)ElementAttributeType.Dark ) {
                            damageInfo.elementInfluenceRate *= bt.elementInfluenceRate;
                            powerUp *= bt.elementInfluenceRate;
                        }
                    }
                }

                // Player owners' per-element strengthen auto abilities add flat points for each
                // element the attack carries.
                if ( owner.IsPlayer() ) {
                    int fireAddValue;
                    if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Fire ) ) != 0 ) &&
                         ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_FIRE_STRENGTHEN, out fireAddValue ) ) ) {
                        totalPowerAddup += fireAddValue;
                    }
                    int waterAddValue;
                    if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Water ) ) != 0 ) &&
                         ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_ICE_STRENGTHEN, out waterAddValue ) ) ) {
                        totalPowerAddup += waterAddValue;
                    }
                    int windAddValue;
                    if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Wind ) ) != 0 ) &&
                         ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_WIND_STRENGTHEN, out windAddValue ) ) ) {
                        totalPowerAddup += windAddValue;
                    }
                    int earthAddValue;
                    if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Earth ) ) != 0 ) &&
                         ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_SOIL_STRENGTHEN, out earthAddValue ) ) ) {
                        totalPowerAddup += earthAddValue;
                    }
                    int lightAddValue;
                    if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Light ) ) != 0 ) &&
                         ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_LIGHT_STRENGTHEN, out lightAddValue ) ) ) {
                        totalPowerAddup += lightAddValue;
                    }
                    int darkAddValue;
                    if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Dark ) ) != 0 ) &&
                         ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_DARK_STRENGTHEN, out darkAddValue ) ) ) {
                        totalPowerAddup += darkAddValue;
                    }
                }

                // JobStatus hits add the owner's Break status to totalPowerUp, which only scales
                // break power.
                if ( damageSourceElem.GetPowerType() == (int)DamageSourcePowerType.JobStatus ) {
                    skillNewUpAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.Break );
                }

                // Everything in this block is skipped for heals, so heals ignore GiveDamage,
                // defence, criticals and the player skill bonuses.
                if ( damageSourceElem.GetKind() != (int)BattleDamageSourceType.BAD_KIND_HEAL ) {
                    // The target's TakeDamage value is subtracted, so a TakeDamage of 20 makes
                    // takeDef 1.2 later, meaning more damage taken, and −20 makes it 0.8.
                    totalPowerAddup += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.GiveDamage );
                    takeDamageAddup -= target.GetStatusEffectValue( BattleStatusEffect.ProcType.TakeDamage );

                    // Player targets' per-element tolerance auto abilities collect points that
                    // become toleranceDef later.
                    if ( target.IsPlayer() ) {
                        int fireShieldValue;
                        if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Fire ) ) != 0 ) &&
                             ( target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_FIRE_TOLERANCE, out fireShieldValue ) ) ) {
                            toleranceAddup += fireShieldValue;
                        }
                        int waterShieldValue;
                        if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Water ) ) != 0 ) &&
                             ( target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_ICE_TOLERANCE, out waterShieldValue ) ) ) {
                            toleranceAddup += waterShieldValue;
                        }
                        int windShieldValue;
                        if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Wind ) ) != 0 ) &&
                             ( target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_WIND_TOLERANCE, out windShieldValue ) ) ) {
                            toleranceAddup += windShieldValue;
                        }
                        int earthShieldValue;
                        if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Earth ) ) != 0 ) &&
                             ( target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_SOIL_TOLERANCE, out earthShieldValue ) ) ) {
                            toleranceAddup += earthShieldValue;
                        }
                        int lightShieldValue;
                        if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Light ) ) != 0 ) &&
                             ( target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_LIGHT_TOLERANCE, out lightShieldValue ) ) ) {
                            toleranceAddup += lightShieldValue;
                        }
                        int darkShieldValue;
                        if ( ( ( attackAttributeBit & ( 1 << (int)ElementAttributeType.Dark ) ) != 0 ) &&
                             ( target.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_DARK_TOLERANCE, out darkShieldValue ) ) ) {
                            toleranceAddup += darkShieldValue;
                        }
                    }

                    // 属性耐性
                    for ( int ii = 0; ii < 7; ii++ ) {
                        // For each attack element bit 0 to 6, adds the target's TakeDamage status
                        // for that element and the owner's CS1317 value, so CS1317 counts once per
                        // set bit. Any positive running total marks the hit resisted.
                        if ( ( attackAttributeBit & ( 1 << ii ) ) != 0 ) {
                            attributeResistAddup += target.GetStatusEffectValue( BattleStatusEffect.ProcType.TakeDamageFire + ii );
                            int resistAutoAbilityParam;
                            if ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1317, out resistAutoAbilityParam ) ) {
                                attributeResistAddup += resistAutoAbilityParam;
                            }
                            if ( attributeResistAddup > 0 ) {
                                isMagicResist = true;
                            }
                        }
                    }

                    // Weakness adds the target's SufferDamageWeak to both powerUp and defenceDown
                    // points, 5103 adds to totalPowerUp, and CS1310 adds to both powerUp and
                    // defenceDown.
                    if ( ( isWeakness ) ) {
                        powerUpAddup += target.GetStatusEffectValue( BattleStatusEffect.ProcType.SufferDamageWeak );
                        defenceDownAddup += target.GetStatusEffectValue( BattleStatusEffect.ProcType.SufferDamageWeak );

                        int skill5103Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5103 );
                        if ( skill5103Num > 0 ) {
                            skillNewUpAddup += Field.Api.GetResidentInteger( "abilitySkill8", 50 ) * skill5103Num;
                        }

                        int dropEnableAutoAbilityParam;
                        if ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1310, out dropEnableAutoAbilityParam ) ) {
                            powerUpAddup += dropEnableAutoAbilityParam;
                            defenceDownAddup += dropEnableAutoAbilityParam;
                        }
                    }

                    // Player-only bonuses from card skills and auto abilities; most add to
                    // totalPowerAddup, some to skillNewUpAddup, which only scales break power.
                    if ( owner.IsPlayer() ) {
                        int skill5152Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5152 );
                        if ( skill5152Num > 0 ) {
                            totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill16", 50 ) * skill5152Num;
                        }
                        int continuousAbilityParam;
                        // CS1314 applies only to card-ability hits after an earlier card ability:
                        // not the job ability, not a normal attack, and with a previous attribute
                        // recorded.
                        if ( ( owner.PrevUseCardAbilityAttribute != ElementAttributeType.None ) &&
                             ( !isOwnerStrong ) &&
                             ( owner.NormalAttackNum == 0 ) &&
                             ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1314, out continuousAbilityParam ) ) ) {
                            totalPowerAddup += continuousAbilityParam;
                        }
                        ElementAttributeType prevUseAbilityAttributeType = owner.PrevUseCardAbilityAttribute;
                        // Repeating the previous card ability's attribute adds CS1315 and 5164; a
                        // different attribute adds CS1316 instead.
                        if ( prevUseAbilityAttributeType != ElementAttributeType.None ) {
                            ElementAttributeType useAbilityAttributeType = owner.GetUseCardAbilityAttribute();
                            if ( useAbilityAttributeType != ElementAttributeType.None ) {
                                if ( prevUseAbilityAttributeType == useAbilityAttributeType ) {
                                    int sameAbilityContinuousAutoAbilityParam;
                                    if ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1315, out sameAbilityContinuousAutoAbilityParam ) ) {
                                        totalPowerAddup += sameAbilityContinuousAutoAbilityParam;
                                    }
                                    int skill5164Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5164 );
                                    if ( skill5164Num > 0 ) {
                                        totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5164", 10 ) * skill5164Num;
                                    }
                                } else {
                                    int anotherAbilityContinuousAutoAbilityParam;
                                    if ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1316, out anotherAbilityContinuousAutoAbilityParam ) ) {
                                        totalPowerAddup += anotherAbilityContinuousAutoAbilityParam;
                                    }
                                }
                            }
                        }
                        // Skill 5154 applies only while exactly one enemy remains, as counted by
                        // GetEnemyNum with false.
                        int skill5154Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5154 );
                        if ( ( skill5154Num > 0 ) &&
                             ( BattleManager.Instance.GetEnemyNum( false ) == 1 )
                        ) {
                            totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5154", 10 ) * skill5154Num;
                        }
                        int skill5155Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5155 );
                        // Skill 5155 depends on the difficulty level of the current target, deck
                        // and main job; only the two toughest levels add points, each with its own
                        // key.
                        if ( skill5155Num > 0 ) {
                            DiffLevel diffLevel = Api.GetDiffLevel( Ixrelin.Field.Api.GetTargetGadgetName(), Ixrelin.Db.Api.GetCurrentCardDeck(), App.Api.GetMainJobTypeCurrentDeck() );
                            if ( diffLevel == DiffLevel.VeryTough ) {
                                totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5155_0", 10 ) * skill5155Num;
                            } else if ( diffLevel == DiffLevel.IncrediblyTough ) {
                                totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5155_1", 10 ) * skill5155Num;
                            }
                        }
                        // Skill 5156 applies only on turn 1 of the battle.
                        int skill5156Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5156 );
                        if ( ( skill5156Num > 0 ) &&
                             ( 1 == BattleManager.Instance.TurnNum )
                        ) {
                            totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5156", 10 ) * skill5156Num;
                        }
                        // Skill 5157 scales with the number of debuffs on the target: 3 debuffs
                        // and one copy give 30 points with the fallback 10.
                        int skill5157Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5157 );
                        if ( skill5157Num > 0 ) {
                            int debuffNum = target.GetStatusEffectDebuffNum();
                            if ( debuffNum > 0 ) {
                                totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5157", 10 ) * skill5157Num * debuffNum;
                            }
                        }
                        // Skill 5159 needs the target at full BP with no armor damage and feeds
                        // break power through totalPowerUp.
                        int skill5159Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5159 );
                        if ( ( skill5159Num > 0 ) &&
                             ( target.BpMax == target.Bp ) &&
                             ( target.BpArmorDamage == 0 )
                        ) {
                            skillNewUpAddup += Field.Api.GetResidentInteger( "abilitySkill5159", 10 ) * skill5159Num;
                        }
                        // Skill 5160 uses the target's Hp rate: at 25 percent or less the
                        // higher-tier key applies, above 25 and up to 50 percent the lower one,
                        // above that nothing.
                        int skill5160Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5160 );
                        if ( skill5160Num > 0 ) {
                            float hpRate = target.GetHpRate();
                            if ( hpRate <= 0.25f ) {
                                totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5160_1", 10 ) * skill5160Num;
                            } else if ( hpRate <= 0.50f ) {
                                totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5160_0", 10 ) * skill5160Num;
                            }
                        }
                        // Skills 5162 and 5163 only count when their action flags have been set on
                        // the owner.
                        if ( ( owner.ActionFlagBit & BattleActor.ActionFlagBitType.AbilitySkill5162 ) != 0 ) {
                            int skill5162Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5162 );
                            if ( skill5162Num > 0 ) {
                                totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5162", 10 ) * skill5162Num;
                            }
                        }
                        if ( ( owner.ActionFlagBit & BattleActor.ActionFlagBitType.AbilitySkill5163 ) != 0 ) {
                            int skill5163Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5163 );
                            if ( skill5163Num > 0 ) {
                                totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5163", 10 ) * skill5163Num;
                            }
                        }

                        // Skills 5616 to 5619 add points while the target holds the matching
                        // group; OnHit later lets the same skills take those groups at break end.
                        int skill5616Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5616 );
                        if ( ( skill5616Num > 0 ) && target.IsStatusEffectEntry( BattleStatusEffect.GroupType.Brave ) ) {
                            totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5616", 10 ) * skill5616Num;
                        }
                        int skill5617Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5617 );
                        if ( ( skill5617Num > 0 ) && target.IsStatusEffectEntry( BattleStatusEffect.GroupType.Syncle ) ) {
                            totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5617", 10 ) * skill5617Num;
                        }
                        int skill5618Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5618 );
                        if ( ( skill5618Num > 0 ) && target.IsStatusEffectEntry( BattleStatusEffect.GroupType.BuffStart ) ) {
                            totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5618", 10 ) * skill5618Num;
                        }
                        int skill5619Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5619 );
                        if ( ( skill5619Num > 0 ) && target.IsStatusEffectEntry( BattleStatusEffect.GroupType.Clit ) ) {
                            totalPowerAddup += Field.Api.GetResidentInteger( "abilitySkill5619", 10 ) * skill5619Num;
                        }

                        // 敵族の討伐者
                        int addEnemySlayerValue = BattleUtility.GetAbilitySkillEnemySlayer( owner, target );
                        // The slayer bonus raises both damage and break power.
                        totalPowerAddup += addEnemySlayerValue;
                        skillNewUpAddup += addEnemySlayerValue;

                        int stackEffectAutoAbility;
                        // CS1506 applies in party mode to card-ability hits only, through
                        // stackPower.
                        if ( App.Api.IsPartyMode() && ( !isOwnerStrong ) && ( owner.NormalAttackNum == 0 ) &&
                             ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1506, out stackEffectAutoAbility ) )
                        ) {
                           stackAddup += stackEffectAutoAbility;
                        }

                        // Skill 5502 adds points that rise with the square of the gauge rate above
                        // a threshold: with low 0.5 and high 1.0, a rate of 0.75 gives (1 / 0.25)
                        // × 0.0625 × 100 = 25, and a full gauge gives 100.
                        if ( owner.NormalAttackNum > 0 ) {
                            if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.JobAbilityRatioDamageUp ) ) {
                                float rate = owner.GetJobAbilityUseManaUseNumRate();
                                float low = Field.Api.GetResidentInteger( "abilitySkill5502_0", 50 ) * 0.01f;
                                if ( low <= rate ) {
                                    float high = Field.Api.GetResidentInteger( "abilitySkill5502_1", 100 ) * 0.01f;
                                    float x1 = ( 1 - low );
                                    float x2 = ( rate - low );
                                    totalPowerAddup += (int)( ( high / ( x1 * x1 ) ) * ( x2 * x2 ) * 100 + 0.5f );
                                }
                            }
                            // Skill 5503 adds break points that rise as the gauge rate falls below
                            // the threshold: with low 0.5 and high 1.0, a rate of 0.25 gives 25
                            // and an empty gauge gives 100.
                            if ( owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.JobAbilityRatioBreakDamageUp ) ) {
                                float rate = owner.GetJobAbilityUseManaUseNumRate();
                                float low = Field.Api.GetResidentInteger( "abilitySkill5503_0", 50 ) * 0.01f;
                                if ( low >= rate ) {
                                    float high = Field.Api.GetResidentInteger( "abilitySkill5503_1", 100 ) * 0.01f;
                                    float x1 = low;
                                    float x2 = ( rate - low );
                                    skillNewUpAddup += (int)( ( high / ( x1 * x1 ) ) * ( x2 * x2 ) * 100 + 0.5f );
                                }
                            }
                        }
                    }

                    // The owner's action damage group value adds straight to the damage points.
                    totalPowerAddup += owner.ActionDamageGroupParam;

                    // The third normal attack adds the finish rate (fallback 20) to both damage
                    // and break points.
                    if ( owner.NormalAttackNum == 3 ) {
                        int finishAddUp = Field.Api.GetResidentInteger( "damageFinishAddRate", 20 );
                        totalPowerAddup += finishAddUp;
                        skillNewUpAddup += finishAddUp;
                    }

                    // クリティカル
                    if ( ( !isMagicResist ) &&
                         ( !isRandMinTest ) &&
                         ( !owner.IsStatusEffectEntry( BattleStatusEffect.ProcType.CriticalZero ) ) &&
                         ( ( basePower != 0 ) || ( breakPower != 0 ) )
                    ) {
                        // Card-ability hits roll every time; job-ability hits and normal attacks
                        // roll only while no critical has been computed in this action, otherwise
                        // they keep the incoming isCritical.
                        bool isCriticalOk = ( ( !isOwnerStrong ) && ( owner.NormalAttackNum <= 0 ) ) || ( !isNoCriticalCalc );
                        if ( isCriticalOk ) {
                            criticalPercent += owner.GetStatusEffectValue( BattleStatusEffect.ProcType.Critical );
                            criticalPercent += target.GetStatusEffectValue( BattleStatusEffect.ProcType.TakeCritical );
                            if ( owner.IsPlayer() ) {
                                if ( isTargetBreak ) {
                                    int skill5052Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5052 );
                                    if ( skill5052Num > 0 ) {
                                        criticalPercent += Field.Api.GetResidentInteger( "abilitySkill3", 50 ) * skill5052Num;
                                    }
                                }
                                if ( isWeakness ) {
                                    int skill5104Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5104 );
                                    if ( skill5104Num > 0 ) {
                                        criticalPercent += Field.Api.GetResidentInteger( "abilitySkill9", 50 ) * skill5104Num;
                                    }
                                }
                            }

                            // A debug probability other than −1 replaces the computed percentage.
                            if ( BattleManager.Instance.DebugParameter.criticalProb != -1 ) {
                                criticalPercent = BattleManager.Instance.DebugParameter.criticalProb;
                            }

                            // A percentage of 0 leaves isCritical as passed in; otherwise rand 0
                            // to 99 below the percentage decides, so 25 gives a 25 percent chance.
                            if ( criticalPercent != 0 ) {
                                uint rand = Api.GetRandomUnsignedInteger() % 100;
                                if ( rand < criticalPercent ) {
                                    isCritical = true;
                                } else {
                                    isCritical = false;
                                }
                            }

                            // Tells the caller that a roll was made, so it can store the result on
                            // the owner's flags.
                            damageInfo.isCriticalCalc = true;
                        }
                    } else {
                        // Resisted hits, the minimum-damage test, CriticalZero on the owner and
                        // hits with no base or break power never crit.
                        isCritical = false;
                    }

                    if ( isCritical ) {
                        // Critical multiplier with fallback 1.5, raised further by 5054 and CS1311
                        // points, while 5053 adds to break power.
                        criticalUp = Field.Api.GetResidentFloat( "damageCriticalRate", 1.5f );
                        if ( owner.IsPlayer() ) {
                            int skill5053Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5053 );
                            if ( skill5053Num > 0 ) {
                                skillNewUpAddup += Field.Api.GetResidentInteger( "abilitySkill4", 50 ) * skill5053Num;
                            }
                            int skill5054Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5054 );
                            if ( skill5054Num > 0 ) {
                                criticalAddup += Field.Api.GetResidentInteger( "abilitySkill5", 50 ) * skill5054Num;
                            }
                            int criticalUpAutoAbilityParam;
                            if ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1311, out criticalUpAutoAbilityParam ) ) {
                                criticalAddup += criticalUpAutoAbilityParam;
                            }
                        }
                    }

                    // Break-hit bonuses for players: 5002 and CS1309 raise breakUp, and 5102 on a
                    // weakness raises powerUp.
                    if ( ( isTargetBreak ) && ( owner.IsPlayer() ) ) {
                        int skill5002Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5002 );
                        if ( skill5002Num > 0 ) {
                            breakUpAddup += Field.Api.GetResidentInteger( "abilitySkill0", 50 ) * skill5002Num;
                        }
                        if ( isWeakness ) {
                            int skill5102Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5102 );
                            if ( skill5102Num > 0 ) {
                                powerUpAddup += Field.Api.GetResidentInteger( "abilitySkill7", 50 ) * skill5102Num;
                            }
                        }
                        int dropWeaknessAutoAbilityParam;
                        if ( owner.GetAutoAbilityParam( Ixrelin.Db.DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1309, out dropWeaknessAutoAbilityParam ) ) {
                            breakUpAddup += dropWeaknessAutoAbilityParam;
                        }
                    }

                    // Only job-ability hits and normal attacks feel TakeBreakDamage; subtracting a
                    // value of 20 makes breakDown 1.2 later.
                    if ( target.IsStatusEffectEntry( BattleStatusEffect.ProcType.TakeBreakDamage ) ) {
                        if ( ( isOwnerStrong ) || ( owner.NormalAttackNum > 0 ) ) {
                            breakDownAddup -= target.GetStatusEffectValue( BattleStatusEffect.ProcType.TakeBreakDamage );
                        }
                    }

                    // Defence is skipped with DefenceZero. Player owners ignore defence on a
                    // broken target; enemy owners hitting a player use the player's RegistentPower
                    // stat by slot index; all other cases use the target's Defense.
                    if ( !target.IsStatusEffectEntry( BattleStatusEffect.ProcType.DefenceZero ) ) {
                        if ( owner.IsPlayer() ) {
                            if ( !isTargetBreak ) {
                                defenceAddup += target.Defense;
                            }
                        } else if ( target.IsPlayer() ) {
                            int index = 0;
                            if ( App.Api.IsPartyMode() ) {
                                int[] typeTable = Ixrelin.Party.Api.GetPartyParameterType();
                                index = typeTable[ target.PartySlot ];
                            } else if ( target.IsPlayerSub() ) {
                                index = 1000;
                            }
                            defenceAddup += Ixrelin.Db.Api.GetParameter( ( DbManager.ParameterType )( (int)DbManager.ParameterType.RegistentPower + index ) );
                        } else {
                            defenceAddup += target.Defense;
                        }

                        // A critical with 5054 lowers defence by a resident amount per copy
                        // (fallback 20), but never below 0.
                        if ( isCritical ) {
                            int skill5054Num = owner.GetUseCardAbilitySkillNum( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5054 );
                            if ( skill5054Num > 0 ) {
                                defenceAddup -= Field.Api.GetResidentInteger( "abilitySkill6", 20 ) * skill5054Num;
                            }
                        }

                        if ( defenceAddup < 0 ) {
                            defenceAddup = 0;
                        }
                    }
                }

                // A target with MagicDamageFire scales the base power of fire hits from records
                // without a damage attribute by its value as a percentage.
                if ( ( ( attackAttributeBit & ( 1 << (int)( ElementAttributeType.Fire ) ) ) != 0 ) &&
                     ( damageSourceElem.GetDamageAttribute() == 0 ) &&
                     ( target.IsStatusEffectEntry( BattleStatusEffect.ProcType.MagicDamageFire ) )
                ) {
                    basePower = (int)( basePower * target.GetStatusEffectValue( BattleStatusEffect.ProcType.MagicDamageFire ) * 0.01f + 0.5f );
                }

                // Points become fractions added to the running multipliers: a weakness powerUp of
                // 2.0 plus powerUpAddup 30 gives 2.3.
                float totalPower = 1.0f + ( totalPowerAddup * 0.01f );
                breakUp       += ( breakUpAddup     * 0.01f );
                powerUp       += ( powerUpAddup     * 0.01f );
                criticalUp    += ( criticalAddup    * 0.01f );
                totalPowerUp  += ( skillNewUpAddup  * 0.01f );
                defenceDown   += ( defenceDownAddup * 0.01f );
                float stackPower = 1.0f + ( stackAddup * 0.01f );

                // Negative multipliers are clamped to 0 so large negative points cannot flip the
                // sign of damage.
                if ( statusPower < 0.0f ) {
                    statusPower = 0.0f;
                }
                if ( totalPower < 0.0f ) {
                    totalPower = 0.0f;
                }
                if ( breakUp < 0.0f ) {
                    breakUp = 0.0f;
                }
                if ( powerUp < 0.0f ) {
                    powerUp = 0.0f;
                }
                if ( criticalUp < 0.0f ) {
                    criticalUp = 0.0f;
                }
                if ( totalPowerUp < 0.0f ) {
                    totalPowerUp = 0.0f;
                }
                if ( defenceDown < 0.0f ) {
                    defenceDown = 0.0f;
                }

                // Heals ignore the break multiplier.
                if ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_HEAL ) {
                    breakUp = 1.0f;
                }

                // ブレイク非対応時の能力ダメージを下げる
                if ( target.BpSpecialCalc &&
                     ( !isWeakness ) &&
                     ( damageSourceElem.GetPowerType() != (int)DamageSourcePowerType.JobStatus )
                ) {
                    // Against a target with BpSpecialCalc, non-weakness hits that are not
                    // JobStatus get a quarter (fallback) of totalPowerUp, which only feeds break
                    // power.
                    totalPowerUp *= Field.Api.GetResidentFloat( "breakDamageUnWeaknessAbilityAttackRate", 0.25f );
                }

                // Absorbed hits leave out powerUp and breakUp, so element and break rates do not
                // enlarge the healing.
                if ( isAbsorb ) {
                    basePower = 
                        (int)( basePower * owner.AbilityDamageCoef * 
                        statusPower * 
                        continuous * 
                        totalPower * 
                        criticalUp * 
                        stackPower + 0.5f );
                } else {
                    // Base 1000, coefficient 1, statusPower 1.2, powerUp 2, totalPower 1.3 and all
                    // other factors 1 give 1000 × 1.2 × 2 × 1.3 = 3120.
                    basePower = 
                        (int)( basePower * owner.AbilityDamageCoef * 
                        statusPower * 
                        powerUp * 
                        continuous * 
                        totalPower * 
                        breakUp * 
                        criticalUp * 
                        stackPower + 0.5f );
                }

                // breakDownAddup −20 gives 1.2; the factor is clamped between 0.3 and 2.0.
                float breakDown = ( 100 - breakDownAddup ) * 0.01f;
                if ( breakDown < 0.3f ) {
                    breakDown = 0.3f;
                } else if ( breakDown > 2.0f ) {
                    breakDown = 2.0f;
                }

                // Break power combines status, defenceDown, totalPowerUp and breakDown, so
                // same-element and weakness handling reach it through defenceDown.
                breakPower = (int)( breakPower * owner.AbilityDamageCoef * statusPower * defenceDown * totalPowerUp * breakDown + 0.5f );

                if ( basePower > 0 ) {
                    // The record's random range is a percentage: 10 becomes 0.1, and 0 disables
                    // the spread.
                    float random = damageSourceElem.GetRandomRange() / 100.0f;
                    if ( random != 0.0f ) {
                        float ran = 0.0f;
                        if ( !isRandMinTest ) {
                            ran = GetRandomSingleFloat( owner.IsPlayer() );
                        }
                        // wk runs from −random to +random: with random 0.1 and ran 0.75, wk is
                        // 0.05, and 1000 base power gains 50. The minimum test keeps ran at 0,
                        // which gives the lowest value.
                        float wk = ran * 2.0f * random - random;
                        int un = (int)( basePower * wk );
                        // When the spread rounds to 0 on small damage, values of ran far from the
                        // middle still move it by 1 in their direction.
                        if ( un == 0 ) {
                            if ( ( ran <= 0.3f ) || ( 0.7f <= ran ) ) {
                                if ( ran >= 0.5f ) {
                                    un = 1;
                                } else {
                                    un = -1;
                                }
                            }
                        }
                        // The spread never takes damage below 1.
                        basePower += un;
                        if ( basePower <= 0 ) {
                            basePower = 1;
                        }
                    }
                }

                // Damage before defence, used for resistScore, the floor of 1 and the heal sign
                // flip.
                originalDamage = basePower;

                if ( !isAbsorb ) {
                    // Defence factors: statusDef is clamped to 0..1, the others to 0.3..2.0; a
                    // defence of 40 gives 0.6.
                    float statusDef = ( 100 - defenceAddup ) * 0.01f;
                    float takeDef = ( 100 - takeDamageAddup ) * 0.01f;
                    float toleranceDef = ( 100 - toleranceAddup ) * 0.01f;
                    float attributeDef = ( 100 - attributeResistAddup ) * 0.01f;
                    if ( statusDef < 0.0f ) {
                        statusDef = 0.0f;
                    } else if ( statusDef > 1.0f ) {
                        statusDef = 1.0f;
                    }

                    if ( takeDef < 0.3f ) {
                        takeDef = 0.3f;
                    } else if ( takeDef > 2.0f ) {
                        takeDef = 2.0f;
                    }

                    if ( toleranceDef < 0.3f ) {
                        toleranceDef = 0.3f;
                    } else if ( toleranceDef > 2.0f ) {
                        toleranceDef = 2.0f;
                    }

                    if ( attributeDef < 0.3f ) {
                        attributeDef = 0.3f;
                    } else if ( attributeDef > 2.0f ) {
                        attributeDef = 2.0f;
                    }

                    // Enemy resistance from auto abilities, as a percentage reduction that is not
                    // clamped here.
                    float enemyResist = ( 100 - BattleUtility.GetAutoAbilityEnemyResist( owner, target ) ) * 0.01f;

                    // 3120 with defence 40 (0.6) and all other factors 1 gives 1872.
                    basePower = 
                        (int)( basePower * 
                        statusDef * 
                        enemyResist *
                        takeDef *
                        toleranceDef *
                        attributeDef + 0.5f );
                }
            }

            // A hit that had damage before defence never drops below 1; only a zero original stays
            // 0.
            if ( basePower <= 0 ) {
                if ( originalDamage != 0 ) {
                    basePower = 1;
                } else {
                    basePower = 0;
                }
            }

            // Player hits on enemies add rates to scoreRate, which starts at 1: a weakness and a
            // critical with fallbacks give 1 + 1.3 + 1.2 = 3.5.
            if ( ( owner.IsPlayer() ) && ( target.IsEnemy() ) ) {
                if ( isWeakness ) {
                    damageInfo.scoreRate += Field.Api.GetResidentFloat( "scoreWeaknessRate", 1.3f );
                }
                if ( isCritical ) {
                    damageInfo.scoreRate += Field.Api.GetResidentFloat( "scoreCriticalRate", 1.2f );
                }
                if ( isTargetBreak ) {
                    damageInfo.scoreRate += Field.Api.GetResidentFloat( "scoreBreakRate", 1.5f );
                }

                // Each completed sheet on the owner's job card adds a rate with fallback 0.05.
                Ixrelin.Db.DbManager.JobCardInfo jobCardData = Ixrelin.Db.Api.GetJobCardInfoSlot( owner.Deck );
                if ( jobCardData != null ) {
                    damageInfo.scoreRate += (float)( jobCardData.CompleteSheetCount() ) * Field.Api.GetResidentFloat( "scoreSkillCompleteRate", 0.05f );
                }
            }

            // Enemy hits on players score the damage removed by defence: original 500, final 300
            // and a total rate of 1.2 give 240.
            if ( ( owner.IsEnemy() ) && ( target.IsPlayer() ) ) {
                float baseScoreRate = Field.Api.GetResidentFloat( "scoreResistRate", 1.2f ) * BattleUtility.GetScoreRate();
                damageInfo.resistScore += (int)( ( originalDamage - basePower ) * baseScoreRate + 0.5f );
            }

            // Player card-ability and normal-attack hits are capped at 9999 unless 5151 (card
            // ability) or CS1331 (normal attack) lifts the cap; job abilities, override powers and
            // PAD hits skip it.
            if ( ( !isOveridePower ) &&
                 ( basePower > 9999 ) &&
                 ( !isOwnerStrong ) &&
                 ( owner.IsPlayer() ) &&
                 ( damageSourceElem.GetKind() != (int)BattleDamageSourceType.BAD_KIND_PAD )
            ) {
                if ( owner.NormalAttackNum > 0 ) {
                    if ( !owner.IsAutoAbility( DbManager.AutoAbilityType.AUTOABILITYTYPE_CS1331 ) ) {
                        basePower = 9999;
                    }
                } else {
                    if ( !owner.IsUseCardAbilitySkill( DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5151 ) ) {
                        basePower = 9999;
                    }
                }
            }

            // Debug switches force any non-zero damage or break damage to 999999.
            if ( ( ( BattleManager.Instance.DebugParameter.deathAttackPc ) && ( owner.IsPlayer() ) ) ||
                 ( ( BattleManager.Instance.DebugParameter.deathAttackEnemy ) && ( owner.IsEnemy() ) )
            ) {
                if ( basePower != 0 ) {
                    basePower = 999999;
                }
            }
            if ( ( BattleManager.Instance.DebugParameter.maxBreakDamage ) && ( breakPower != 0 ) ) {
                breakPower = 999999;
            }

            // PAD hits use their own resident limit (fallback 9999999); every other kind is capped
            // at 999999, and break damage always is.
            if ( damageSourceElem.GetKind() != (int)BattleDamageSourceType.BAD_KIND_PAD ) {
                if ( basePower > 999999 ) {
                    basePower = 999999;
                }
            } else {
                int padDamageLimit = Field.Api.GetResidentInteger( "padDamageLimit", 9999999 );
                if ( basePower > padDamageLimit ) {
                    basePower = padDamageLimit;
                }
            }
            if ( breakPower > 999999 ) {
                breakPower = 999999;
            }

            if ( BattleManager.Instance.DebugParameter.noBreakDamage ) {
                breakPower = 0;
            }

            // Heals and absorbs flip both values negative, and OnHit shows a negative value as a
            // heal.
            if ( ( damageSourceElem.GetKind() == (int)BattleDamageSourceType.BAD_KIND_HEAL ) ||
                 ( isAbsorb )
            ) {
                basePower *= -1;
                originalDamage *= -1;
            }
            // Fields not set here keep their defaults or the values written above, such as
            // scoreRate, resistScore and elementInfluenceRate.
            damageInfo.owner = owner;
            damageInfo.damage = basePower;
            damageInfo.breakDamage = breakPower;
            damageInfo.isCritical = isCritical;
            damageInfo.isWeakness = isWeakness;
            damageInfo.isResist = isMagicResist;
            damageInfo.isSameAttribute = isSameAttribute;
            damageInfo.isBreak = isTargetBreak;
            damageInfo.isEnhance = isTargetEnhance;
            damageInfo.isReduce = isTargetReduce;
            damageInfo.originalDamage = originalDamage;
        }

        /// <summary>
        /// Player damage, and any damage in party mode, draws from the player-damage random stream;
        /// other damage in solo play uses the general stream.
        /// </summary>
        private static uint GetRandomUnsignedInteger( bool isPlayerDamage ) {
            uint maxDamageValue;
            if ( isPlayerDamage ) {
                maxDamageValue = Api.GetPlayerDamageRandomUnsignedInteger();
            } else {
                if ( App.Api.IsPartyMode() ) {
                    maxDamageValue = Api.GetPlayerDamageRandomUnsignedInteger();
                } else {
                    maxDamageValue = Api.GetRandomUnsignedInteger();
                }
            }
            return maxDamageValue;
        }

        /// <summary>
        /// Same stream choice for floats; CalcDamage's damage spread draws from here.
        /// </summary>
        private static float GetRandomSingleFloat( bool isPlayerDamage ) {
            float maxDamageValue;
            if ( isPlayerDamage ) {
                maxDamageValue = Api.GetPlayerDamageRandomSingleFloat();
            } else {
                if ( App.Api.IsPartyMode() ) {
                    maxDamageValue = Api.GetPlayerDamageRandomSingleFloat();
                } else {
                    maxDamageValue = Api.GetRandomSingleFloat();
                }
            }
            return maxDamageValue;
        }

        /// <summary>
        /// Result of CalcDamage, read by OnHit and ProcTakeOver. damage is signed, negative for
        /// heals and absorbs, and OnHit may lower it through shields before applying it.
        /// </summary>
        public class DamageInfo {
            public BattleActor owner;
            public int         damage;
            /// <summary>
            /// Damage to the target's break gauge; a non-zero value makes a hit valid even when
            /// damage is 0.
            /// </summary>
            public int         breakDamage;
            /// <summary>
            /// Element bits the attack carried, including those taken from enchants on normal
            /// attacks.
            /// </summary>
            public int         elementAttributeBit;
            /// <summary>
            /// Set for same-element hits and positive element resistance; with ResistGuard it
            /// blocks the record's status effects.
            /// </summary>
            public bool        isResist;
            public bool        isCritical;
            /// <summary>
            /// True only when a critical roll was actually made; callers use it to store the result
            /// on the owner.
            /// </summary>
            public bool        isCriticalCalc;
            public bool        isWeakness;
            public bool        isKnown;
            public bool        isSameAttribute;
            public bool        isBreak;
            public bool        isEnhance;
            public bool        isReduce;
            /// <summary>
            /// Filled only for enemy-on-player hits and added to the battle score by OnHit.
            /// </summary>
            public int         resistScore;
            /// <summary>
            /// Each element's bit is added at most once, because the same-element branch runs only
            /// when no absorb was found, so the sum equals a bitwise OR.
            /// </summary>
            public int         removeEnchantAttributeBit;
            /// <summary>
            /// Damage before defence and resistance, negated together with damage for heals and
            /// absorbs.
            /// </summary>
            public int         originalDamage;

            /// <summary>
            /// Starts at 1; CalcDamage adds weakness, critical, break and job-card rates, and OnHit
            /// adds break and kill rates. Rates add together rather than multiply.
            /// </summary>
            public float scoreRate = 1.0f;
            /// <summary>
            /// Multiplied by the battle's element influence rate for each matching attack element
            /// and shown as the damage popup's rate.
            /// </summary>
            public float elementInfluenceRate = 1.0f;
        }
    }
}
