/*
 * Runs one damage source in a battle as a component on its own GameObject. Start looks up the
 * record named by the arguments in RecordSheet11, spawns the record's effect and 3D sound, and
 * picks a behaviour from its style: a generator that keeps spawning child damage sources, a
 * one-shot spread of children to chosen enemies, or a homing mover. Hits arrive from trigger
 * callbacks, from the lifetime check and from passing the target, and each accepted hit goes to
 * BattleDamage.OnHit with repeats counted per character. Once an end is requested, the collider is
 * disabled, the effect stops looping, and the object is destroyed after the effect finishes. Init
 * has to run before Start.
 */
using Ixrelin.DataSheet;
using Ixrelin.Effect;
using Ixrelin.App;
using Ixrelin.Common;
using Ixrelin.Field;
using Ixrelin.Sound;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Battle
{
    /// <summary>
    /// State 0 is the active phase, where hits are taken and the control object moves or spawns.
    /// State 1 only waits for the effect to finish, after which the GameObject is destroyed.
    /// </summary>
    public class BattleDamageSource : MonoBehaviour
    {
        #region -Types

        // 引数群
        public class Arg
        {
            /// <summary>
            /// The actor that fired this source. Its party membership decides which actors count as
            /// enemies, and it resolves the effect and sound resources.
            /// </summary>
            public BattleActor owner;
            /// <summary>
            /// The intended victim. The pass-through check and the lifetime-end check read its
            /// MAGIC_HIT transform, and the default target type only accepts hits on it.
            /// </summary>
            public BattleActor target;
            /// <summary>
            /// Passed into resource lookups and hit arguments, and used as the RecordSheet11 key in
            /// party-mode multi-range handling.
            /// </summary>
            public string      abilityId;
            /// <summary>
            /// Key into RecordSheet11. When it is null or empty, GetDamageSourceElem returns null,
            /// so no effect, control or hit is produced.
            /// </summary>
            public string      damageSourceId;
            public BattleDamageSource parentDamageSource;
            /// <summary>
            /// Copied unchanged into every child damage source created here and into each
            /// BattleDamage.HitArg.
            /// </summary>
            public bool        multi;
        }

        // 命中
        public class HitInfo
        {
            /// <summary>
            /// The character this entry counts hits for. Entries are matched by reference.
            /// </summary>
            public Character   chara;
            /// <summary>
            /// Total hits delivered to this character so far, including the batched hits added in
            /// party mode.
            /// </summary>
            public int         count;
            /// <summary>
            /// Outside party mode this is the time of the latest delivered hit. In party mode it
            /// stays at the first hit, so elapsed time divided by the interval gives the total hits
            /// due.
            /// </summary>
            public PreciseTime preciseTime;
        }

        #endregion -Types

        #region -Variables
        /// <summary>
        /// 0 while active and 1 while waiting for the effect to end. OnHit refuses every hit once
        /// this is non-zero.
        /// </summary>
        private int m_state;
        /// <summary>
        /// Null when no effect was created. Update then skips the loop-off call.
        /// </summary>
        private Ixrelin.Effect.Api.EffectHandle m_effectHandle;
        /// <summary>
        /// 0 means no sound is playing. Destroy zeroes it after stopping, so a second call does
        /// nothing.
        /// </summary>
        private int m_soundHandle;
        /// <summary>
        /// Counts down only while it starts at zero or above. A negative lifetime from the record
        /// turns off both the per-frame hit checks and the timeout.
        /// </summary>
        private float m_lifeSec;

        /// <summary>
        /// Set by Init and read by nearly every method, so it must be assigned before Start.
        /// </summary>
        private Arg m_arg;
        /// <summary>
        /// Set only for the generator and homing styles. While it is non-null, its Update runs
        /// every active frame and its IsEndRequest can end this source.
        /// </summary>
        private BattleDamageSourceControlBase m_control;

        /// <summary>
        /// Created lazily on the first accepted hit. Update treats null as "nothing hit yet" when
        /// it decides whether to force a hit on the target.
        /// </summary>
        private List<HitInfo> m_hitInfos;
        /// <summary>
        /// Any path may set this: the lifetime, a non-multi hit, the control object, RequestEnd or
        /// a one-shot style. The next Update acts on it.
        /// </summary>
        private bool m_endRequest;

        /// <summary>
        /// Position recorded at the end of Start. It is the origin for Update's check that the
        /// source has flown past its target.
        /// </summary>
        private Vector3 m_startPos;
        #endregion -Variables

        /// <summary>
        /// Only stores the arguments. Everything that depends on them waits until Unity calls
        /// Start.
        /// </summary>
        public void Init(Arg arg)
        {
            m_arg = arg;
        }

        private void Start()
        {
            // Without a record, only the start position is recorded. No effect, sound or control
            // exists, and the lifetime stays at 0, so the first Update ends the source.
            var elem = GetDamageSourceElem();
            if (elem == null)
            {
                m_startPos = transform.transform.position;
                return;
            }
            // Read before the style switch, so the one-shot styles still wait out this lifetime
            // before their effect fades.
            m_lifeSec = elem.GetLifeSec();

            // エフェクト生成
            string effectName;
            string effectCueName;
            // The owner resolves the effect asset and cue from the record's link ids. Both outputs
            // must be non-empty for an effect to be created.
            m_arg.owner.GetEffectResource(out effectName, out effectCueName, elem.GetAssetLinkData_Id(), elem.GetEffectCueName_Id(), m_arg.abilityId, transform.position);
            if (!string.IsNullOrEmpty(effectName) && !string.IsNullOrEmpty(effectCueName))
            {
                var createInstanceArg = new Ixrelin.Effect.Api.CreateInstanceArg(effectName, effectCueName, gameObject, transform);
                float scaleRate = elem.GetEffectScale();
                // A non-zero scale style multiplies the record's scale by a per-unit value. For
                // example, 1.5 times a unit value of 2 scales the effect by 3.
                if (elem.GetGameParamScaleStyle() != 0)
                {
                    var param = UnitSheet2.Find(m_arg.owner.chara.spec);
                    if (param != null)
                    {
                        scaleRate *= param.GetValue20();
                    }
                }
                // Scales the effect's creation matrix uniformly, so the record scale applies on
                // top of whatever the effect system uses by default.
                createInstanceArg.m_Matrix.m_vScale *= scaleRate;
                m_effectHandle = Ixrelin.Effect.Api.CreateInstance(createInstanceArg);
            }

            // サウンド生成
            string soundName;
            string soundCueName;
            m_arg.owner.GetSoundResource(out soundName, out soundCueName, elem.GetSoundLinkData_Id(), elem.GetSoundCueName_Id(), m_arg.abilityId, transform.position);
            if (!string.IsNullOrEmpty(soundName) && !string.IsNullOrEmpty(soundCueName))
            {
                // Created in the 3D field category at this position and parented to this
                // transform, at full volume.
                m_soundHandle = Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Field_3D, soundName, soundCueName, 1.0f, 0, 0, transform.position, transform);
            }

            // Styles other than 1, 2, 3 and 10 leave m_control null. Such a source does nothing
            // more each frame than run its lifetime and hit checks.
            switch (elem.GetStyle())
            {
                // ジェネレータ
                case 1:
                    {
                        // The generator reads the record itself and spawns children over time from
                        // Update.
                        m_control = new BattleDamageSourceControlGenerator(this);
                    }
                    break;

                // ライト系
                case 2:
                    {
                        // Only a zero Param1 spawns anything in this style. With any other value
                        // the source ends without creating children.
                        if (elem.GetParam1() == 0.0f)
                        {
                            // A non-zero Param2 also sends one child at the original target, and
                            // the loop below then skips that target so a second enemy is chosen.
                            if (elem.GetParam2() != 0.0f)
                            {
                                BattleManager.Instance.CreateDamageSource(elem.GetDamageSourceChildId(), m_arg.owner, m_arg.target, transform.position, this, false, GetArg().multi);
                            }

                            // Starting below every real Hp means the first eligible actor is
                            // always taken. A later actor replaces it only with strictly more Hp,
                            // so on a tie the earliest in the list wins.
                            int hp = Int32.MinValue;
                            BattleActor actor = null;

                            List<BattleActor> list = BattleManager.Instance.GetActorList();
                            for (int i = 0; i < list.Count; i++)
                            {
                                BattleActor addActor = list[i];
                                if (addActor.IsActive() == false) continue;
                                if (addActor.IsParty(m_arg.owner)) continue;

                                if (elem.GetParam2() != 0.0f)
                                {
                                    // Leaves out the actor that already received a child above.
                                    if (m_arg.target == addActor) continue;
                                }

                                if (addActor.Hp > hp)
                                {
                                    actor = addActor;
                                    hp = addActor.Hp;
                                }
                            }
                            if (actor != null)
                            {
                                BattleManager.Instance.CreateDamageSource(elem.GetDamageSourceChildId(), m_arg.owner, actor, transform.position, this, false, GetArg().multi);
                            }
                        }
                        // This style ends at once after spawning, so only the lifetime delays the
                        // effect fade.
                        m_endRequest = true;
                    }
                    break;

                // 状態異常持ち
                case 3:
                    {
                        // 全員に与える
                        List<BattleActor> list = BattleManager.Instance.GetActorList();
                        for (int i = 0; i < list.Count; i++)
                        {
                            BattleActor addActor = list[i];
                            if (addActor.IsActive() == false) continue;
                            if (addActor.IsParty(m_arg.owner)) continue;

                            // Param1 is cast to a status-effect group. Actors without an entry in
                            // that group are skipped.
                            var entry = addActor.GetStatusEffectEntry((BattleStatusEffect.GroupType)(int)elem.GetParam1());
                            if (entry != null)
                            {
                                var checkParam = false;
                                switch ((int)elem.GetParam0())
                                {
                                    // 持っている
                                    case 0:      checkParam = true; break;

                                    // mp以下
                                    case 1:
                                        {
                                            // Mode 1 needs the entry's second value to be at least
                                            // Param2. For example, Param2 = 3 accepts an entry
                                            // value of 3 or more. Other modes never spawn.
                                            if ((int)elem.GetParam2() <= entry[1])
                                            {
                                                checkParam = true;
                                            }
                                        }
                                        break;
                                }

                                if (checkParam)
                                {
                                    BattleManager.Instance.CreateDamageSource(elem.GetDamageSourceChildId(), m_arg.owner, addActor, transform.position, this, false, GetArg().multi);
                                }
                            }
                        }

                        // Every qualifying enemy has already received its own child, so the source
                        // ends.
                        m_endRequest = true;
                    }
                    break;

                // 造射
                case 10:
                    {
                        BattleActor targetActor;
                        // Param7 = 0 homes on the target; any other value homes back on the owner.
                        if ((int)elem.GetParam7() == 0)
                        {
                            // 相手
                            targetActor = m_arg.target;
                        }
                        else
                        {
                            // 自分
                            targetActor = m_arg.owner;
                        }
                        // The parameters map in this order: speed is Param1, swing count is
                        // Param0, swing width is Param2, its random range is Param3, angle is
                        // Param4, angle random range is Param5, and Param6 non-zero turns on
                        // facing the direction of motion.
                        m_control = new BattleDamageSourceControlHoming(gameObject,
                                                                        targetActor,
                                                                        elem.GetParam1(),
                                                                        elem.GetParam0(),
                                                                        elem.GetParam2(),
                                                                        elem.GetParam3(),
                                                                        elem.GetParam4(),
                                                                        elem.GetParam5(),
                                                                        elem.GetParam6()
                                                               );
                    }
                    break;
            }

            // Recorded after any children were created, so all styles share the same origin for
            // the pass-through test in Update.
            m_startPos = transform.transform.position;
        }

        /// <summary>
        /// Releases the effect and fades the sound out over 250 with the sound API. The handle is
        /// then cleared so the sound is not stopped twice.
        /// </summary>
        private void Destroy()
        {
            if (m_effectHandle != null)
            {
                Ixrelin.Effect.Api.DestroyEffect(m_effectHandle);
            }
            if (0 != m_soundHandle)
            {
                Ixrelin.Sound.Api.StopSound(m_soundHandle, 250);
                m_soundHandle = 0;
            }
        }

        /// <summary>
        /// State 0 first forces a hit when the source has passed the target, then runs the lifetime
        /// and hit checks. It then either starts the ending or advances the control. State 1 waits
        /// for the effect.
        /// </summary>
        private void Update()
        {
            switch (m_state)
            {
                case 0:
                    {
                        // ターゲットにヒットした
                        if (m_hitInfos == null)
                        {
                            // Runs only while no hit has landed. It needs the target to have a
                            // MAGIC_HIT transform.
                            var magicHit = m_arg.target.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.MAGIC_HIT));
                            if (magicHit)
                            {
                                var p0 = magicHit.position;
                                var v0 = p0 - m_startPos;
                                v0.y = 0.0f;
                                var v1 = p0 - transform.position;
                                v1.y = 0.0f;

                                // Both vectors are flattened onto the horizontal plane. A negative
                                // dot product means the source is now beyond the target as seen
                                // from the start. It then snaps to the target and hits, which
                                // catches fast sources that skipped the collider in one frame.
                                if (Vector3.Dot(v0.normalized, v1.normalized) < 0.0f)
                                {
                                    transform.position = p0;
                                    OnHit(m_arg.target.chara);
                                }
                            }
                        }

                        // The lifetime counts down only while it is zero or above. A negative
                        // starting value turns this whole block off.
                        if (m_lifeSec >= 0.0f)
                        {
                            m_lifeSec -= Ixrelin.App.Api.GetDeltaTimeForBattle();

                            var tbl = GetDamageSourceElem();
                            if (tbl != null)
                            {
                                // Hit check type 1 tries the target every frame, and type 2 tries
                                // every active actor. OnHit still applies the target-type and
                                // repeat-hit rules.
                                switch (tbl.GetHitCheckType())
                                {
                                    // 1回判定
                                    case 1: OnHit(m_arg.target.chara); break;

                                    // 全アクター
                                    case 2:
                                        {
                                            var list = BattleManager.Instance.GetActorList();
                                            for (int i = 0; i < list.Count; i++)
                                            {
                                                var actor = list[i];
                                                if (actor == null) continue;
                                                if (actor.IsActive() == false) continue;

                                                OnHit(actor.chara);
                                            }
                                        }
                                        break;
                                }
                            }
                            // 生存時間がなくなったら自分へ判定してみる
                            if (m_lifeSec <= 0.0f)
                            {
                                // When the lifetime runs out and nothing has been hit yet, the
                                // source moves to the target's MAGIC_HIT point and hits it once,
                                // so a source that misses still lands.
                                if (m_hitInfos == null)
                                {
                                    var magicHit = m_arg.target.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.MAGIC_HIT));
                                    if (magicHit)
                                    {
                                        transform.position = magicHit.position;
                                        OnHit(m_arg.target.chara);
                                    }
                                }
                                // Ends the source even when the fallback could not find a
                                // MAGIC_HIT transform.
                                m_endRequest = true;
                            }
                        }

                        if (m_endRequest == true)
                        {
                            // 判定を消す
                            var collider = GetComponent<Collider>();
                            // Disabling the collider stops the trigger callbacks, and the state
                            // change makes any remaining OnHit call return false.
                            if (collider)
                            {
                                collider.enabled = false;
                            }
                            m_state = 1;

                            // エフェクトをゆっくり消す
                            if (m_effectHandle != null)
                            {
                                // Looping is only switched off, so the effect plays out and state
                                // 1 can wait for IsFinishEffect.
                                Ixrelin.Effect.Api.SetEffectLoopOff(m_effectHandle);
                            }
                        }
                        else
                        {
                            // 動きの更新
                            if (m_control != null)
                            {
                                // The control moves or spawns only while no end is requested. Its
                                // own end request is honoured from the next frame.
                                m_control.Update();

                                // 制御要求
                                if (m_control.IsEndRequest())
                                {
                                    m_endRequest = true;
                                }
                            }
                        }
                    }
                    break;

                // 終了待ち
                case 1:
                    {
                        // The GameObject is destroyed only after the effect reports finished.
                        if (Ixrelin.Effect.Api.IsFinishEffect(m_effectHandle))
                        {
                            Destroy(gameObject);
                        }
                    }
                    break;
            }
        }

        // 命中処理
        public bool OnHit(Character hitChara)
        {
            // Returns true when the hit is accepted. A repeat hit that came too soon or went over
            // the cap returns false. Only hits in the active state count, and the record's target
            // type filters the actor first.
            if (m_state != 0) return false;

            if (hitChara == null) return false;

            // 対象のデータを取ってくる
            var elem = GetDamageSourceElem();
            if (elem == null) return false;

            // ターゲット
            var actor = BattleManager.Instance.FindActor(hitChara.Name);
            // The actor is found by the character's name through the battle manager. Characters
            // without a battle actor cannot be hit.
            if (actor == null) return false;

            // 死んでたら処理しない
            if (actor.IsDead()) return false;

            // ターゲットの種類
            if (elem.GetTargetType() == 1)
            {
                // 自分のみ
                if (actor != m_arg.owner) return false;
            }
            else if (elem.GetTargetType() == 3)
            {
                // プレイヤー側
                if ((actor != m_arg.owner) && !m_arg.owner.IsParty(actor)) return false;
            }
            else if (elem.GetTargetType() == 2)
            {
                // 敵側
                if ((actor == m_arg.owner) || m_arg.owner.IsParty(actor)) return false;
            }
            else
            {
                // デフォルト
                if (actor != m_arg.target)
                {
                    // 範囲攻撃マジックじゃない場合は処理しない
                    if (elem.GetCanMultiTarget() == 0) return false;

                    // 撃った敵と、ターゲットが、敵、もしくはプレイヤー属性でないと無視
                    if (((actor.IsEnemy() == false) || (m_arg.target.IsEnemy() == false)) &&
                        ((actor.IsPlayer() == false) || (m_arg.target.IsPlayer() == false)))
                    {
                        // A non-target actor counts only when both it and the original target are
                        // enemies, or both are players. For example, an enemy target lets the area
                        // hit reach other enemies but not players.
                        return false;
                    }

                    // In party mode the default target type never accepts an extra actor. The
                    // party-mode multi-range hit further down covers that case instead.
                    if(Ixrelin.App.Api.IsPartyMode()) return false;
                }
            }


            // Multi-hit lets the same character take repeat hits. Otherwise a character is hit
            // once, and the first damage delivered ends the source.
            var multiHit = (elem.GetMultiHit() == 1);

            // ヒット情報を作っておく
            if (m_hitInfos == null) m_hitInfos = new List<HitInfo>();
            // Looks up this character's entry with a linear search by reference.
            HitInfo hitInfo = null;
            for (int i = 0; i < m_hitInfos.Count; i++)
            {
                if (m_hitInfos[i].chara == hitChara)
                {
                    hitInfo = m_hitInfos[i];
                    break;
                }
            }
            // runCount is the number of times BattleDamage.OnHit runs for this call. It is always
            // 1 outside party mode.
            int runCount = 0;

            // 初ヒットなら処理へ
            if (hitInfo == null)
            {
                // First contact always counts as one hit and records its time, whatever the
                // multi-hit settings are.
                hitInfo = new BattleDamageSource.HitInfo();
                hitInfo.chara = hitChara;
                hitInfo.count++;
                hitInfo.preciseTime = Api.GetPreciseTime();
                m_hitInfos.Add(hitInfo);
                runCount = 1;
            }
            else
            {
                // 連続ヒットしない直線攻撃の場合て、ヒットが２回目以降なら処理しない
                if (multiHit == false) return false;

                if (elem != null)
                {
                    // 最大多段ヒット回数
                    if (elem.GetCanMultiCount() <= 0 || elem.GetCanMultiCount() <= hitInfo.count)
                    {
                        // A cap of zero or less blocks all repeats. Otherwise the character can
                        // take at most CanMultiCount hits in total.
                        return false;
                    }

                    // The record's MultiInterval is the least time between repeat hits.
                    var hitIntervalTime = new PreciseTime(elem.GetMultiInterval());
                    // 特集はフレーム処理のため計算を行う
                    if (App.Api.IsPartyMode())
                    {
                        // ゼロ除算対策
                        if (hitIntervalTime.Get() == 0)
                        {
                            // A zero interval would divide by zero, so each call then adds one
                            // hit, up to the cap.
                            runCount = 1;
                        }
                        else
                        {
                            // ヒット情報との比較から補正した回数分計算する
                            runCount = (int)((Api.GetPreciseTime().Get() - hitInfo.preciseTime.Get()) / hitIntervalTime.Get()) - hitInfo.count;

                            // 1回も処理できないタイミングなら戻る
                            if (runCount < 1)
                            {
                                // Party mode catches up on missed hits. For example, with an
                                // interval of 0.5, 2.0 elapsed since the first hit and a count of
                                // 1, runCount is 4 − 1 = 3. A result below 1 means no new hit is
                                // due yet.
                                return false;
                            }
                        }
                        // 補正した回数と現在の時間を比較して補正した回数に調整
                        if (elem.GetCanMultiCount() < (hitInfo.count + runCount))
                        {
                            // Trims the batch to fit the cap. With a cap of 3, a count of 1 and a
                            // runCount of 3, the runCount becomes 2 and the count ends at 3.
                            runCount = elem.GetCanMultiCount() - hitInfo.count;
                        }
                    }
                    else
                    {
                        // Outside party mode a repeat needs a full interval since the previous
                        // hit.
                        if ((Api.GetPreciseTime().Get() - hitInfo.preciseTime.Get()) < hitIntervalTime.Get()) return false;
                        runCount = 1;
                        // Restarts the interval from this hit, unlike party mode, which keeps the
                        // first-hit time.
                        hitInfo.preciseTime = Api.GetPreciseTime();
                    }
                }

                // The count is raised before any damage is applied. A hit that is blocked later
                // below still uses up its count.
                hitInfo.count += runCount;
            }

            // Damage is only dealt when a damage source id and a target are set. A hit still
            // returns true without them, and its count is still used.
            if (m_arg != null)
            {
                // ダメージ情報があれば
                if (string.IsNullOrEmpty(m_arg.damageSourceId) == false && m_arg.target != null)
                {
                    var hitArg = new BattleDamage.HitArg();
                    hitArg.owner = m_arg.owner;
                    hitArg.target = actor;
                    hitArg.abilityId = m_arg.abilityId;
                    hitArg.damageSourceId = m_arg.damageSourceId;

                    // Moving sources, meaning generator or homing, report their own position.
                    // Static ones look for a point on the character's colliders.
                    if (m_control != null)
                    {
                        hitArg.hitPos = transform.position;
                    }
                    else
                    {
                        // Here the hit position comes from a sphere cast toward the character's
                        // body centre.
                        hitArg.hitPos = GetHitPos(hitChara);
                    }
                    hitArg.damageSource = this;
                    hitArg.multi = m_arg.multi;

                    // The same argument object is sent runCount times, once for each hit owed.
                    for (int i = 0; i < runCount; i++)
                    {
                        BattleDamage.OnHit(hitArg);
                    }

                    // In party mode an area attack on an enemy also hits a second enemy chosen by
                    // the battle manager. This happens only when the ability record's flag is 1.
                    if (App.Api.IsPartyMode() && hitArg.target.IsEnemy() && elem.GetCanMultiTarget() == 1)
                    {
                        // The ability record is found by abilityId in RecordSheet18.
                        var abilityData = RecordSheet18.Find(m_arg.abilityId);
                        if (abilityData != null && abilityData.GetSbyteValue33() == 1)
                        {
                            // The extra enemy takes the same number of hits at its own hit
                            // position. hitArg is reused with the target and position replaced.
                            var targetActor = BattleManager.Instance.GetMultiRangeAttackEnemyActor(hitArg.target);
                            if (targetActor != null)
                            {
                                hitArg.target = targetActor;
                                hitArg.hitPos = GetHitPos(targetActor.chara);
                                for (int i = 0; i < runCount; i++)
                                {
                                    BattleDamage.OnHit(hitArg);
                                }
                            }
                        }
                    }

                    // ヒットによる終了判定
                    if (multiHit == false)
                    {
                        // A single-hit source ends after its first damage, and the fade starts on
                        // the next Update.
                        m_endRequest = true;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The hit point falls back to the character's root position when there is no BODY_CENTER
        /// transform. Otherwise it is the nearest point on that character's overlap colliders, or
        /// the body centre if the cast finds none.
        /// </summary>
        private Vector3 GetHitPos(Character chara)
        {
            Vector3 hitPos;
            // The BODY_CENTER transform gives both the default hit point and the direction of the
            // cast.
            var magicHit = chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.BODY_CENTER));
            if (magicHit)
            {
                hitPos = magicHit.position;
                var bulletPos = magicHit.position - transform.position;
                var length = bulletPos.magnitude;

                // 当たった距離の近いコライダを拾うためスフィアキャストを使用
                int mask = (1 << 26) | (1 << 27);
                // A sphere of radius 0.5 is cast from here to the body centre, only against layers
                // 26 and 27, and collects every hit along the way.
                var hits = UnityEngine.Physics.SphereCastAll(transform.position, 0.5f, bulletPos.normalized, length, mask);
                for (int j = 0; j < hits.Length; j++)
                {
                    if (hits[j].collider == false) continue;
                    var overlapCollider = hits[j].collider.GetComponent<ExtensionOverlapCollider>();
                    // Only overlap colliders that belong to this character are used. Other
                    // colliders in the way are ignored.
                    if (overlapCollider && overlapCollider.Character == chara)
                    {
                        // Keeps the closest qualifying point. For example, hits at 2.1 and 1.4
                        // with a body distance of 3 give the point at 1.4.
                        var newLen = UnityEngine.Vector3.Distance(transform.position, hits[j].point);
                        if (newLen < length)
                        {
                            length = newLen;
                            hitPos = hits[j].point;
                        }
                    }
                }
            }
            else
            {
                hitPos = chara.transform.position;
            }
            return hitPos;
        }

        /// <summary>
        /// Looks up the record again on each call. Every caller that gets null must stop.
        /// </summary>
        private RecordSheet11.Record GetDamageSourceElem()
        {
            if (m_arg != null && string.IsNullOrEmpty(m_arg.damageSourceId) == false)
            {
                return RecordSheet11.Find(m_arg.damageSourceId);
            }
            return null;
        }

        /// <summary>
        /// Entering a trigger and staying in one both try a hit. Staying is what lets multi-hit
        /// sources land repeats at their interval.
        /// </summary>
        private void OnTriggerEnter(Collider collider)
        {
            OnTrigger(collider);
        }

        private void OnTriggerStay(Collider collider)
        {
            OnTrigger(collider);
        }

        /// <summary>
        /// The overlap collider's character is tried first. If it is missing or OnHit rejects it, a
        /// Character component on the same object is tried next. OnHit then ignores a null result.
        /// </summary>
        private void OnTrigger(Collider collider)
        {
            var overlapCollider = collider.GetComponent<ExtensionOverlapCollider>();
            if (overlapCollider && OnHit(overlapCollider.Character))
            {
                return;
            }
            OnHit(collider.GetComponent<Character>());
        }

        // 終了許可
        public void RequestEnd()
        {
            // Only sets the flag. The collider and effect are shut down on the next Update while
            // in state 0.
            m_endRequest = true;
        }

        // ダメージ発生ソースの終了を出力
        public bool IsEnd()
        {
            // Turns true when the fade starts, which is before the GameObject is destroyed.
            return m_state == 1;
        }

        public Arg GetArg()
        {
            return m_arg;
        }
    }

    // 今のところ定義する型がないのでここに定義する
    public abstract class BattleDamageSourceControlBase
    {
        /// <summary>
        /// Called once per active frame by the owning damage source while it has no end request.
        /// </summary>
        public abstract void Update();

        // 終了要求
        public virtual bool IsEndRequest()
        {
            // Polled after each Update. The default never asks to end, so only the lifetime, a hit
            // or RequestEnd stop the source.
            return false;
        }
    }

    // ジェネレータ制御
    public class BattleDamageSourceControlGenerator : BattleDamageSourceControlBase
    {
        // 宣言
        private BattleDamageSource m_damageSource;
        /// <summary>
        /// Battle time passed since the generator started, summed from the battle delta each frame.
        /// </summary>
        private float m_time;
        /// <summary>
        /// The number of spawns done so far. Each spawn creates two child damage sources.
        /// </summary>
        private int m_createCount;
        /// <summary>
        /// Number of spawns to do. Once it is reached, IsEndRequest ends the parent source.
        /// </summary>
        private int m_createCountMax;
        /// <summary>
        /// Bitmask by enemy index of targets already picked in this round. It is cleared when every
        /// candidate has been picked once.
        /// </summary>
        private int m_targetIndexBit;

        /// <summary>
        /// Reads the spawn count from the parent's record, so the parent's Init must have run
        /// first.
        /// </summary>
        public BattleDamageSourceControlGenerator(BattleDamageSource damageSource)
        {
            m_damageSource = damageSource;

            var elem = Ixrelin.DataSheet.RecordSheet11.Find(m_damageSource.GetArg().damageSourceId);
            if (elem != null)
            {
                // A Param0 of zero means the count is worked out from the actors in the battle
                // below.
                m_createCountMax = (int)elem.GetParam0(); // 生成数

                // パラメータで指定しなかったのでここで・・・
                if (m_createCountMax == 0)
                {
                    if (m_damageSource.GetArg().owner.IsEnemy())
                    {
                        // 特集の敵はターゲットとなり得る最大数
                        if (Ixrelin.App.Api.IsPartyMode())
                        {
                            // Counts the active actors in the multi-battle list.
                            var actors = Ixrelin.Battle.BattleManager.Instance.GetMultiBattleActorList();
                            for (int i = 0; i < actors.Count; i++)
                            {
                                if (actors[i].IsActive())
                                {
                                    ++m_createCountMax;
                                }
                            }
                        }
                        else
                        {
                            // Outside party mode an enemy owner spawns once.
                            m_createCountMax = 1;
                        }
                    }
                    else
                    {
                        // アクター数
                        var actors = BattleManager.Instance.GetActorList();
                        // Counts active actors that are not in the owner's party. For example,
                        // three living enemies give three spawns.
                        for (int i = 0; i < actors.Count; i++)
                        {
                            if (actors[i].IsActive() && actors[i].IsParty(m_damageSource.GetArg().owner) == false)
                            {
                                ++m_createCountMax;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each frame it spawns every spawn that is due. Spawn n is due once the elapsed time
        /// passes n × Param2. With a span of 0.2 and 0.45 elapsed on the first frame, spawns 0, 1
        /// and 2 happen together. A zero span releases all remaining spawns at once.
        /// </summary>
        public override void Update()
        {
            if (m_damageSource == null) return;

            var elem = Ixrelin.DataSheet.RecordSheet11.Find(m_damageSource.GetArg().damageSourceId);
            if (elem == null) return;

            // 時間を更新
            m_time += Ixrelin.App.Api.GetDeltaTimeForBattle();

            // Param1 = 1 spreads the spawns over different targets. Any other value aims every
            // spawn at the parent's target.
            int targetType = (int)elem.GetParam1();
            float createSpan = elem.GetParam2();

            while (m_time > (m_createCount * createSpan) && m_createCount < m_createCountMax)
            {
                var target = m_damageSource.GetArg().target;

                // 撃ち分けの場合
                if (targetType == 1)
                {
                    if (m_damageSource.GetArg().owner.IsEnemy())
                    {
                        // An enemy owner asks the battle manager for a target.
                        target = Ixrelin.Battle.BattleManager.Instance.GetEnemyTargetActor(m_damageSource.GetArg().owner);
                        if (Ixrelin.App.Api.IsPartyMode() && target != null && target.IsParty(m_damageSource.GetArg().owner) == false)
                        {
                            // In party mode the chosen non-party target's slot is marked on the
                            // owner's bitmask, and the slot wraps at 32.
                            m_damageSource.GetArg().owner.EnemyTargetIndexBit |= (1 << (target.PartySlot % 32));
                        }
                    }
                    else
                    {
                        var actors = BattleManager.Instance.GetActorList();

                        // Splits eligible enemies into ones not yet picked and ones already picked
                        // in this round.
                        var noTargetList = new System.Collections.Generic.List<Ixrelin.Battle.BattleActor>(actors.Count);
                        var targetList = new System.Collections.Generic.List<Ixrelin.Battle.BattleActor>(actors.Count);
                        for (int i = 0; i < actors.Count; i++)
                        {
                            if (actors[i].IsActive() == false) continue;
                            if (actors[i].IsParty(m_damageSource.GetArg().owner)) continue;

                            if ((m_targetIndexBit & (1 << actors[i].EnemyIndex)) == 0)
                            {
                                noTargetList.Add(actors[i]);
                            }
                            else
                            {
                                targetList.Add(actors[i]);
                            }
                        }
                        // When all have been picked, the round starts over with the full list and
                        // an empty mask.
                        if (noTargetList.Count == 0)
                        {
                            noTargetList = targetList;
                            m_targetIndexBit = 0;
                        }
                        // When no enemies are eligible, the generator ends by jumping the count to
                        // its maximum.
                        if (noTargetList.Count == 0)
                        {
                            m_createCount = m_createCountMax;
                            break;
                        }

                        // Picks uniformly by index among the candidates that have not been picked
                        // yet.
                        int randIndex = (int)((Api.GetRandomUnsignedInteger()) % noTargetList.Count);
                        target = noTargetList[randIndex];
                        m_targetIndexBit |= (1 << (noTargetList[randIndex].EnemyIndex % 32));
                    }
                }

                // The child for the record's child id is created at the parent's current position,
                // with the parent as its parent.
                Ixrelin.Battle.BattleManager.Instance.CreateDamageSource(
                        elem.GetDamageSourceChildId(), 
                        m_damageSource.GetArg().owner, 
                        target, 
                        m_damageSource.transform.position, 
                        m_damageSource, 
                        false, 
                        m_damageSource.GetArg().multi);
                // A second child, for the multi-child id, is created at the same target on every
                // spawn.
                Ixrelin.Battle.BattleManager.Instance.CreateDamageSource(
                        elem.GetMultiDamageSourceChildId(), 
                        m_damageSource.GetArg().owner, 
                        target, 
                        m_damageSource.transform.position, 
                        m_damageSource, 
                        false, 
                        m_damageSource.GetArg().multi);
                m_createCount += 1;
            }
        }

        // 終了要求
        public override bool IsEndRequest()
        {
            // True once all spawns are done, or at once when the computed maximum is zero.
            return m_createCount >= m_createCountMax;
        }
    }

    /// <summary>
    /// Moves the GameObject from its start toward a target along a sine sway. After covering the
    /// distance to the target, it keeps flying straight in its last direction.
    /// </summary>
    public class BattleDamageSourceControlHoming : BattleDamageSourceControlBase
    {
        /// <summary>
        /// The object that gets moved and turned. It is the parent damage source's own GameObject.
        /// </summary>
        private GameObject m_gameObject;
        /// <summary>
        /// Tracked every frame, so the path bends toward the target while it moves.
        /// </summary>
        private Ixrelin.Battle.BattleActor m_targetActor;
        /// <summary>
        /// Units per second, multiplied by the battle delta time.
        /// </summary>
        private float m_speed;
        /// <summary>
        /// The width of the sway that is applied right now. It starts as the base plus the random
        /// offset from the constructor.
        /// </summary>
        private float m_swingWidth;      // 揺れ幅
        /// <summary>
        /// Number of half-waves over the whole path. For example, 2 makes one full sine cycle.
        /// </summary>
        private int m_swingNum;          // 往復の回数
        /// <summary>
        /// Number of half-waves whose width has been rerolled, used for the width blending in
        /// Update.
        /// </summary>
        private int m_swingCount;        // 往復の回数
        private float m_baseSwingWidth;  // 揺れ幅
        /// <summary>
        /// Width blended from during the current half-wave.
        /// </summary>
        private float m_currentSwingWidth;  // 揺れ幅
        /// <summary>
        /// Width blended toward in the second half of the current half-wave.
        /// </summary>
        private float m_nextSwingWidth;  // 揺れ幅
        /// <summary>
        /// Tilts the sway plane in degrees. 0 sways vertically and 90 sways sideways.
        /// </summary>
        private float m_angle;           // コースの傾き
        /// <summary>
        /// Range for rerolling the width on each half-wave. A value of zero keeps the base width.
        /// </summary>
        private float m_randSwingWidth;  // 補正値
        /// <summary>
        /// Turns on facing the direction of motion each frame.
        /// </summary>
        private bool  m_moveRotation;    // 進行方向行列を反映するか
        /// <summary>
        /// Distance covered in the current phase. It is reset to zero when the source passes the
        /// target.
        /// </summary>
        private float m_currentDistance; // 現在の距離

        /// <summary>
        /// Fixed origin for the approach distance and direction.
        /// </summary>
        private Vector3 m_startPos;
        /// <summary>
        /// Position on the straight path before the sway is added.
        /// </summary>
        private Vector3 m_basePos;
        /// <summary>
        /// Travel direction. It follows the target while approaching and is frozen after passing
        /// it.
        /// </summary>
        private Vector3 m_moveDir;

        /// <summary>
        /// Set once the distance covered exceeds the start-to-target distance, and never cleared.
        /// </summary>
        private bool m_overTarget;

        public BattleDamageSourceControlHoming(
                        GameObject gameObject,
                        BattleActor targetActor,
                        float speed,
                        float swingNum,
		                float baseSwingWidth,
		                float randSwingWidth,
		                float angle,
                        float randAngle,
                        float moveRotation)
        {
            m_gameObject = gameObject;
            m_targetActor = targetActor;

            // The swing count is truncated to an integer, and the parity and threshold tests in
            // Update use it.
            m_swingNum = (int)swingNum;
            m_speed = speed;
            m_baseSwingWidth = baseSwingWidth;

            if (randSwingWidth != 0.0f)
            {
                // A random factor f gives f × 2r − r, so f from 0 to 1 maps to −r to +r around the
                // base width.
                randSwingWidth = Api.GetPlayerMovementRandomSingleFloat() * (randSwingWidth * 2.0f) - randSwingWidth;
            }
            m_swingWidth = m_baseSwingWidth + randSwingWidth;

            m_angle = angle;
            if (randAngle != 0.0f)
            {
                // The angle is offset by f × r − r/2, which is centred on the given angle and
                // spread over half the range either side.
                m_angle += Api.GetPlayerMovementRandomSingleFloat() * randAngle - randAngle * 0.5f;
            }

            m_moveRotation = (moveRotation != 0.0f);


            // Both the start and the straight-path position begin where the object was created.
            m_startPos = gameObject.transform.position;
            m_basePos = m_startPos;
        }

        /// <summary>
        /// Each frame it moves the straight-path position by speed × delta, adds a sine offset
        /// perpendicular to the direction of travel, keeps it above the floor while approaching,
        /// and can turn the object to face the step.
        /// </summary>
        public override void Update()
        {
            // Below this distance the sway width shrinks in proportion. After passing the target,
            // four times this value is used as the length of the outbound leg.
            const float rangeDistance = 6.5f;

            float rotation = 0.0f;

            // The step distance drives both the straight-path movement and the phase of the sine.
            float distance = m_speed * Ixrelin.App.Api.GetDeltaTimeForBattle();
            m_currentDistance += distance;

            var oldPos = m_gameObject.transform.position;


            Vector3 targetPos;
            // The target point is the MAGIC_HIT transform, or the root position of the target's
            // character when that transform is missing.
            var magicHit = m_targetActor.chara.GetElementIdTransform(ExtensionElementIdDefinition.GetName(ExtensionElementIdDefinition.Index.MAGIC_HIT));
            if ( magicHit )
            {
                targetPos = magicHit.position;
            }
            else
            {
                targetPos = m_targetActor.chara.transform.position;
            }


            float targetDistance = 0.0f;
            if (!m_overTarget)
            {
                var targetVec = targetPos - m_startPos;
                targetDistance = targetVec.magnitude;

                // The approach distance is measured from the fixed start to where the target is
                // now, so a moving target changes how far the approach goes.
                if (m_currentDistance > targetDistance)
                {
                    // Restarts the phase. The sway then runs its cycles again over the outbound
                    // leg.
                    m_overTarget = true;
                    m_currentDistance = 0.0f;
                    m_swingCount = 0;
                }
            }

            if (m_overTarget)
            {
                // The outbound leg is treated as 26 units long for both the phase and the width
                // scaling.
                targetDistance = rangeDistance * 4.0f;


                // For an even swing count, the outbound sway is shifted by half a cycle.
                if ((m_swingNum & 1) == 0)
                {
                    rotation = 180.0f;
                }
            }
            else
            {
                var targetVec = targetPos - m_startPos;
                // While approaching, the direction is recalculated every frame from the start
                // toward the target.
                m_moveDir = targetVec.normalized;
            }

            // 現在位置の更新
            m_basePos = m_basePos + m_moveDir * distance;
            // On the frame the source passes the target, the straight-path position snaps to the
            // target point.
            if (m_overTarget && m_currentDistance == 0.0f)
            {
                m_basePos = targetPos;
            }


            // 現在の振幅が出力される
            float currentSwing = (targetDistance != 0.0f) ? ((m_currentDistance / targetDistance) * m_swingNum) : 0.0f;

            // スタートでソインを打ちたくないのでそのままでは使えない
            float wave = 180.0f * currentSwing + rotation;

            // Widths are rerolled only when there are two or more half-waves. Otherwise the width
            // stays fixed.
            if (m_swingNum >= 2)
            {
                // Past the middle of the next half-wave, the next width becomes the current one
                // and a new next width is rolled.
                if ((currentSwing - m_swingCount) > 0.5f)
                {
                    m_currentSwingWidth = m_nextSwingWidth; 
                    float nextSwingWidth = 0.0f;
                    if (m_randSwingWidth != 0.0f)
                    {
                        // Uses the same mapping f × 2r − r as the constructor.
                        nextSwingWidth = Api.GetPlayerMovementRandomSingleFloat() * m_randSwingWidth * 2.0f - m_randSwingWidth;
                    }
                    m_nextSwingWidth = m_baseSwingWidth + nextSwingWidth;
                    ++m_swingCount;
                }

                // t is the progress through the half-wave that started blending. In its second
                // half the width moves linearly from the current value to the next, so at t = 1 it
                // sits halfway between them.
                var t = (currentSwing - (m_swingCount - 1));
                if (t > 0.5f)
                {
                    m_swingWidth = m_currentSwingWidth + (m_nextSwingWidth - m_currentSwingWidth) * (t - 0.5f);
                }

            }

            // 現在位置に揺れを足して計算
            var newPos = m_basePos;

            var swingt = m_swingWidth;
            // Short distances damp the sway. A target 3.25 away halves the width, so close targets
            // are not overshot sideways.
            if (targetDistance < rangeDistance)
            { 
                swingt *= targetDistance / rangeDistance;
            }

            var m_moveDirNormal = m_moveDir;
            // c is the direction turned 90° about the vertical axis, so for (1,0,0) it is
            // (0,0,−1).
            var c = new Vector3(m_moveDirNormal.z, m_moveDirNormal.y, -m_moveDirNormal.x);
            // The cross product of a horizontal direction with c points up. For (1,0,0) it gives
            // (0,1,0).
            var swingVec = Vector3.Cross(m_moveDirNormal, c);
            // The vertical part is scaled by cos(angle) and the sideways part by sin(angle), which
            // tilts the sway plane around the travel direction.
            swingVec.y = swingVec.y * Mathf.Cos(m_angle * Mathf.Deg2Rad);
            swingVec.x = (c.x) * Mathf.Sin(m_angle * Mathf.Deg2Rad);
            swingVec.z = (c.z) * Mathf.Sin(m_angle * Mathf.Deg2Rad);
      
            // The offset is sin(wave) × width. It is zero at the start and at each half-wave, and
            // at full width in between.
            newPos = newPos + swingVec * (Mathf.Sin(wave * Mathf.Deg2Rad) * swingt);
            if (!m_overTarget)
            {
                float floorHeight = 0.0f;
                // Applies only while approaching. Points below 0.75 are lifted so the sway does
                // not dig into the ground.
                if (newPos.y < floorHeight + 0.75f)
                {
                    if (newPos.y < floorHeight - 0.25f)
                    {
                        // Points far below the floor are set to a height of 0.1.
                        newPos.y = 0.1f;
                    }
                    else
                    {
                        var border = floorHeight + 0.75f;
                        // Points between −0.25 and 0.75 are pulled 35% closer to 0.75. For
                        // example, a height of 0.35 becomes 0.49.
                        newPos.y = border - (border - newPos.y) * 0.65f;
                    }
                }
            }

            // 進行方向行列
            if (m_moveRotation)
            {
                // The step since the last frame, including the sway, gives the facing.
                var newPosDir = newPos - oldPos;
                if (newPosDir.sqrMagnitude != 0.0f)
                {
                    // Turns the object by the rotation that takes its current forward onto the
                    // step, so forward follows the path. Nothing changes when the object did not
                    // move.
                    m_gameObject.transform.rotation = m_gameObject.transform.rotation * Quaternion.FromToRotation(m_gameObject.transform.forward, newPosDir);
                }
            }

            // 移動
            m_gameObject.transform.position = newPos;

        }
    }
}
