using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ixrelin.App;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Scheduler;
using Ixrelin.Motion;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Ixrelin.Battle
{
	//アクションカメラ
    public class BattleCameraAction : BattleCameraBase
    {
        public enum TriggerType
        {
            DamageSourceCreate,
            DamageSourceHit,
            ManaAbsorbEnd,
        }

        string m_sequenceId;
        IBaseActor m_owner;

        int m_cutIndex;

        float m_cutSec;

        BattleCameraCut m_cut;

        bool m_interp;
        
        int m_interpType;
        float m_interpSec;
        float m_interpEndSec;
        Vector3 m_interpEye;
        Vector3 m_interpAim;
        float m_interpFov;
        float m_interpRoll;

        int m_triggerMask;
        bool m_loop;
        Vector3 m_ownerStartPosition;
        Quaternion m_ownerStartRotation;
        bool m_ownerStartSet;

        bool m_mustAction_multiBattle;
        /// <summary>
        /// マルチバトルでも、必ずアクションカメラを実行するのか？
        /// </summary>
        /// <returns></returns>
        public bool IsMustActionInMultiBattle()
        {
            return m_mustAction_multiBattle;
        }

        public void Init(string sequenceId, IBaseActor owner, Vector3 eye, Vector3 aim, float fov, float roll, bool loop, bool mustAction)
        {
            StatSheet.StatRecord sheet = StatSheet.Find(sequenceId); //シーケンスのデータ収得

            if (sheet == null)
            {
                if (BattleManager.Instance.ChaosBattle)
                {
                    //カオスが別設定を用意してるならそっち
                    sheet = StatSheet.Find("c_" + sequenceId);
                    if (sheet != null)
                    {
                        sequenceId = "c_" + sequenceId;
                    }
                }


                if (sheet == null)
                {
                    //ザッコーが用意してあればそっち
                    sheet = StatSheet.Find("a_" + sequenceId);
                    if (sheet != null)
                    {
                        sequenceId = "a_" + sequenceId;
                    }
                    else if (BattleManager.Instance.m_boss)
                    {
                        sequenceId = "b_" + sequenceId;
                    }
                    else
                    {
                        //一般敵
                        sequenceId = "z_" + sequenceId;
                    }
                }
            }

            BattleActor attackActor = owner as BattleActor;
            //	パーティーモードで、カメラオーナーが敵かつその対象がプレイヤーじゃない場合
            if (App.Api.IsPartyMode() && attackActor != null && attackActor.IsEnemy() && attackActor.TargetActor != BattleManager.Instance.GetSelfActor())
            {
                //専用カメラが用意してあればそっち
                sheet = StatSheet.Find("m" + sequenceId);
                if (sheet != null)
                {
                    sequenceId = "m" + sequenceId;
                }
            }

            //	対象全体攻撃なら、差し替えカメラを使用します
            if (attackActor != null)
            {
                if (attackActor.IsStatusEffectEntry(BattleStatusEffect.ProcType.NormalAttackHitAll) && attackActor.PlayerActionType == PlayerActionType.NormalAttack)
                {
                    string allHitCameraName = "all_" + sequenceId;
                    if (StatSheet.Find(allHitCameraName) != null)
                    {
                        sequenceId = allHitCameraName;
                    }
                }
            }

            m_sequenceId = sequenceId;
            this.m_owner = owner;

            this.Eye = eye;
            this.Aim = aim;
            this.Fov = fov;
            this.Roll = roll;
            this.End = false;
            this.m_loop = loop;

            this.m_cut = null;
            this.m_interp = false;
            this.m_cutIndex = -1;

            this.m_ownerStartSet = false;
            m_ownerStartPosition = Vector3.zero;
            m_ownerStartRotation = Quaternion.identity;

            this.m_mustAction_multiBattle = mustAction;
        }

        public override void Start()
        {
        }

        public override void Update()
        {
            if (this.End)
            {
                return;
            }

            if (!this.m_ownerStartSet)
            {
                this.m_ownerStartSet = true;

                BattleActor battleActor = this.m_owner as BattleActor;
                if (battleActor != null)
                {
                    m_ownerStartPosition = battleActor.chara.transform.position;
                    m_ownerStartRotation = battleActor.chara.transform.rotation;
                }
            }

            StatSheet.StatRecord sheet = StatSheet.Find(this.m_sequenceId);

            if (sheet != null)
            {
                for (int i = this.m_cutIndex + 1; i < 8; ++i)
                {
                    bool change = false;

                    switch (sheet.GetSlotKind(i))
                    {
                        case StatSheet.ProgressType.Zero:
                            change = true;
                            break;

                        case StatSheet.ProgressType.Time:
                            if (this.m_cutSec > sheet.GetSlotWeight(i))
                            {
                                change = true;
                            }
                            break;

                        case StatSheet.ProgressType.DamageNumberWeak:
                            if ((this.m_triggerMask & (1 << (int)TriggerType.DamageSourceCreate)) != 0)
                            {
                                change = true;
                            }
                            break;

                        case StatSheet.ProgressType.DamageNumberHit:
                            if ((this.m_triggerMask & (1 << (int)TriggerType.DamageSourceHit)) != 0)
                            {
                                change = true;
                            }
                            break;

                        case StatSheet.ProgressType.ManaAbsorbEnd:
                            if ((this.m_triggerMask & (1 << (int)TriggerType.ManaAbsorbEnd)) != 0)
                            {
                                change = true;
                            }
                            break;

                        case StatSheet.ProgressType.MusclePlay_Rate:
                            BattleActor battleActor = this.m_owner as BattleActor;
                            if (battleActor != null)
                            {
                                IEnumerable<BattleDamageSourceClip> clips = battleActor.chara.GetMotionClips<BattleDamageSourceClip>(MccController.MccLayer.MccLayer_MOTION);
                                if (clips != null)
                                {
                                    int count = clips.Count();
                                    if (count >= 0)
                                    {
                                        foreach (BattleDamageSourceClip clip in clips)
                                        {
                                            float clipStartSec = (float)clip.BeginFrame/ (float)ScheduleTimer.CDevFramePerFrame / 30.0f;

                                            if (clipStartSec + sheet.GetSlotWeight(i) < battleActor.chara.GetMotionPlaySecond())
                                            {
                                                change = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }

                    if (change)
                    {
                        this.InitCut(i, sheet, this.m_loop);
                        break;
                    }
                    else if (sheet.GetSlotFlag(i) == StatSheet.LoopFlag.False)
                    {
                        break;
                    }
                }

                this.m_triggerMask = 0;
                this.m_cutSec += App.Api.GetDeltaTimeForBattle();
            }

            if (this.m_cut != null)
            {
                this.m_cut.Update();

                if (this.m_interp)
                {
                    this.m_interpSec += App.Api.GetDeltaTimeForBattle();
                    float time = this.m_interpSec / this.m_interpEndSec;
                    if (time < 1.0f)
                    {
                        Vector3 eye;
                        eye = new Vector3();
						Vector3 aim;
                        aim = new Vector3();
						float fov = 0.0f;
						float roll = 0.0f;
						CameraSequence.BlendType blendType = CameraSequence.BlendType.Linear;
                        switch (this.m_interpType)
                        {
                            case 1: blendType = CameraSequence.BlendType.Linear; break;
                            case 2: blendType = CameraSequence.BlendType.EaseOut; break;
                            case 3: blendType = CameraSequence.BlendType.EaseIn; break;
							case 4: blendType = CameraSequence.BlendType.Curve; break;
						}
						CameraSequence.BlendCamera( ref aim, ref eye, ref fov, ref roll,
							this.m_interpAim, this.m_interpEye, this.m_interpFov, this.m_interpRoll,
							this.m_cut.Aim, this.m_cut.Eye, this.m_cut.Fov, this.m_cut.Roll, time, blendType,
							Vector3.zero, Vector3.zero, 0.0f, 0.0f,
							Vector3.zero, Vector3.zero, 0.0f, 0.0f);
                        this.Eye = eye;
                        this.Aim = aim;
                        this.Fov = fov;
                        this.Roll = roll;
                    }
                    else
                    {
                        this.m_interp = false;
                        this.Eye = this.m_cut.Eye;
                        this.Aim = this.m_cut.Aim;
                        this.Fov = this.m_cut.Fov;
                        this.Roll = this.m_cut.Roll;
                    }
                }
                else
                {
                    this.Eye = this.m_cut.Eye;
                    this.Aim = this.m_cut.Aim;
                    this.Fov = this.m_cut.Fov;
                    this.Roll = this.m_cut.Roll;
                }
            }
        }

        /// <summary>
        /// カットを初期化
        /// </summary>
        /// <param name="index"></param>
        /// <param name="sheet"></param>
        /// <param name="loopCheck"></param>
        public void InitCut(int index, StatSheet.StatRecord sheet, bool loopCheck)
        {
            this.m_interpType = 0;

            string cameraId = string.Empty;
            float endSec = 0.0f;

            switch (index)
            {
                case 0:
                    this.m_interpType = sheet.GetSlotLevel0();
                    cameraId = sheet.GetSlotName0();
                    endSec = sheet.GetSlotScale0();
                    break;

                case 1:
                    this.m_interpType = sheet.GetSlotLevel1();
                    cameraId = sheet.GetSlotName1();
                    endSec = sheet.GetSlotScale1();
                    break;

                case 2:
                    this.m_interpType = sheet.GetSlotLevel2();
                    cameraId = sheet.GetSlotName2();
                    endSec = sheet.GetSlotScale2();
                    break;

                case 3:
                    this.m_interpType = sheet.GetSlotLevel3();
                    cameraId = sheet.GetSlotName3();
                    endSec = sheet.GetSlotScale3();
                    break;

                case 4:
                    this.m_interpType = sheet.GetSlotLevel4();
                    cameraId = sheet.GetSlotName4();
                    endSec = sheet.GetSlotScale4();
                    break;

                case 5:
                    this.m_interpType = sheet.GetSlotLevel5();
                    cameraId = sheet.GetSlotName5();
                    endSec = sheet.GetSlotScale5();
                    break;

                case 6:
                    this.m_interpType = sheet.GetSlotLevel6();
                    cameraId = sheet.GetSlotName6();
                    endSec = sheet.GetSlotScale6();
                    break;
                    
                case 7:
                    this.m_interpType = sheet.GetSlotLevel7();
                    cameraId = sheet.GetSlotName7();
                    endSec = sheet.GetSlotScale7();
                    break;
            }

            if (this.m_interpType != 0)
            {
                this.m_interp = true;
                this.m_interpSec = 0.0f;
                this.m_interpEndSec = endSec;
                if (this.m_cut != null)
                {
                    this.m_interpEye = this.m_cut.Eye;
                    this.m_interpAim = this.m_cut.Aim;
                    this.m_interpFov = this.m_cut.Fov;
                    this.m_interpRoll = this.m_cut.Roll;
                }
                else
                {
                    this.m_interpEye = this.Eye;
                    this.m_interpAim = this.Aim;
                    this.m_interpFov = this.Fov;
                    this.m_interpRoll = this.Roll;
                }
            }

            if (!string.IsNullOrEmpty(cameraId))
            {
                this.m_cutIndex = index;
                this.m_cut = new BattleCameraCut();
                this.m_cut.Init(this.m_sequenceId, cameraId, this.m_owner);
                this.m_cutSec = 0.0f;
            }
            else if (loopCheck)
            {
                this.InitCut(1, sheet, false);
            }
            else
            {
                this.End = true;

                this.m_cutIndex = index;
                this.m_cut = null;
                this.m_owner = null;
            }
        }

        /// <summary>
        /// 次のカットへの補間時間を取得
        /// </summary>
        public float InterpEndSec
        {
            get { return this.m_interpEndSec; }
        }

        /// <summary>
        /// 次のカットへの補間情報を取得
        /// </summary>
        /// <param name="sec"></param>
        /// <param name="blendType"></param>
        /// <returns></returns>
        public bool GetNextInterpInfo(out float sec, out CameraSequence.BlendType blendType)
        {
            bool result = false;

            sec = 0.0f;
            blendType = CameraSequence.BlendType.Linear;

            StatSheet.StatRecord sheet = StatSheet.Find(this.m_sequenceId);
            if (sheet != null)
            {
                int index = this.m_cutIndex;
                if (!this.End)
                {
                    ++index;
                }

                int type = 0;

                switch (index)
                {
                    case 0:
                        sec = sheet.GetSlotScale0();
                        type = sheet.GetSlotLevel0();
                        break;

                    case 1:
                        sec = sheet.GetSlotScale1();
                        type = sheet.GetSlotLevel1();
                        break;

                    case 2:
                        sec = sheet.GetSlotScale2();
                        type = sheet.GetSlotLevel2();
                        break;

                    case 3:
                        sec = sheet.GetSlotScale3();
                        type = sheet.GetSlotLevel3();
                        break;

                    case 4:
                        sec = sheet.GetSlotScale4();
                        type = sheet.GetSlotLevel4();
                        break;

                    case 5:
                        sec = sheet.GetSlotScale5();
                        type = sheet.GetSlotLevel5();
                        break;

                    case 6:
                        sec = sheet.GetSlotScale6();
                        type = sheet.GetSlotLevel6();
                        break;

                    case 7:
                        sec = sheet.GetSlotScale7();
                        type = sheet.GetSlotLevel7();
                        break;
                }

                switch (type)
                {
                    case 1:
                        blendType = CameraSequence.BlendType.Linear;
                        break;

                    case 2:
                        blendType = CameraSequence.BlendType.EaseOut;
                        break;

                    case 3:
                        blendType = CameraSequence.BlendType.EaseIn;
                        break;

                    case 4:
                        blendType = CameraSequence.BlendType.Curve;
                        break;
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// トリガーマスクを追加
        /// </summary>
        /// <param name="type"></param>
        public void AddTriggerMask(TriggerType type, BattleActor owner)
        {
            if (this.m_owner != null && this.m_owner == owner)
            {
                this.m_triggerMask |= (1 << (int)type);
            }
        }

        public IBaseActor Owner
        {
            get { return this.m_owner; }
        }

        //アビリティ―固有のカメラかどうか
        public bool IsAbilityChangeDefault()
        {
            bool ret = false;

            StatSheet.StatRecord sheet_tbl = StatSheet.Find(this.m_sequenceId);
            if (sheet_tbl != null)
            {
                ret = (sheet_tbl.GetRank() != StatSheet.IncludeShield.False);
            }

            return ret;
        }

        public Vector3 OwnerStartPosition
        {
            get { return this.m_ownerStartPosition; }
        }

        public Quaternion OwnerStartRotation
        {
            get { return this.m_ownerStartRotation; }
        }

        /// <summary>
        /// 対象キャラの通常攻撃か？
        /// </summary>
        /// <returns></returns>
        public bool IsNormalAttack()
        {
            return m_sequenceId.EndsWith("magicfinish1") || m_sequenceId.EndsWith("magicfinish2");
        }
    }
}
