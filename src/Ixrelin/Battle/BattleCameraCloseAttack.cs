using UnityEngine;
using Ixrelin.App;
using Ixrelin.DataSheet;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Ixrelin.Battle
{
	//クローズアタック
    public class BattleCameraCloseAttack : BattleCameraBase
    {
        public enum AttackType
        {
            Close_Warrior,
            Close_Ranger,
            Far,
            Monk,
            Max
        }

        string[] m_paramId = new string[] {string.Empty, string.Empty, string.Empty, string.Empty};

        BattleActor m_battleActor;
        BattleActor m_targetActor;
        bool m_boss;
        AttackType m_attackType;

        string m_currentParamId;
        
        public static string m_DebugCameraId = string.Empty;

        public void Init(bool boss, BattleActor actor, BattleActor target, bool endPos, bool longShot, Db.Api.JOB_TYPE jobType)
        {
            this.m_battleActor = actor;
            this.m_targetActor = target;
            this.m_boss = boss;

            switch (jobType)
            {
                case Db.Api.JOB_TYPE.JOB_TYPE_KNIGHT: m_attackType = AttackType.Close_Warrior; break;
                case Db.Api.JOB_TYPE.JOB_TYPE_FORCE: m_attackType = AttackType.Close_Warrior; break;
                case Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE: m_attackType = AttackType.Close_Ranger; break;
                case Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT: m_attackType = AttackType.Far; break;
                case Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL: m_attackType = AttackType.Monk; break;
                default: m_attackType = AttackType.Close_Warrior; break;
            }

            string atkParamId = m_paramId[(int) m_attackType];
            if (endPos == true)
            {
                MixedRecordSheet.MixedRecord sheet2 = MixedRecordSheet.Find(atkParamId);
                if (sheet2 != null)
                {
                    m_paramId[(int) m_attackType] = sheet2.GetText1();
                }
            }
            else
            {
                if (string.IsNullOrEmpty(atkParamId))
                {
                    if (m_attackType == AttackType.Far)
                    {
                        string[] pool =
                        {
                            "btlcam_pm_fst_01a",
                            "btlcam_pm_fst_02a"
                        };
                        uint index = Common.Random.GetInstance().GetUnsignedInteger() % (uint) pool.Length;
                        m_paramId[(int) m_attackType] = pool[index];
                    }
                    else if (m_attackType == AttackType.Close_Ranger)
                    {
                        string[] posA =
                        {
                            "btlcam_pr_fst_01a",
                            "btlcam_pr_fst_03a"
                        };

                        string[] posB =
                        {
                            "btlcam_pr_fst_02a",
                            "btlcam_pr_fst_04a"
                        };
                        bool useA = true;
                        if (m_battleActor.AbilityId == "jr_atk000" && m_battleActor.PlayMotionName == "b_attack1")
                        {
                            useA = false;
                        }

                        string[] pool = (useA == true ? posA : posB);
                        uint index = Common.Random.GetInstance().GetUnsignedInteger() % (uint) pool.Length;
                        m_paramId[(int) m_attackType] = pool[index];
                    }
                    else if (m_attackType == AttackType.Monk)
                    {
                        string[] pool =
                        {
                            "btlcam_pf_fst_01a",
                            "btlcam_pf_fst_02a"
                        };
                        uint index = Common.Random.GetInstance().GetUnsignedInteger() % (uint) pool.Length;
                        m_paramId[(int) m_attackType] = pool[index];
                    }
                    else
                    {
                        string[] pool =
                        {
                            "btlcam_fst_01a",
                            "btlcam_fst_02a"
                        };
                        uint index = Common.Random.GetInstance().GetUnsignedInteger() % (uint) pool.Length;
                        m_paramId[(int) m_attackType] = pool[index];
                    }

                    if (BattleManager.Instance.ChaosBattle)
                    {
                        m_paramId[(int) m_attackType] = "chaos_" + m_paramId[(int) m_attackType];
                    }
                    else if (BattleManager.Instance.ShadowBlankBattle)
                    {
                        m_paramId[(int)m_attackType] = "shadow_" + m_paramId[(int)m_attackType];
                    }
                }
                else
                {
                    MixedRecordSheet.MixedRecord sheet1 = MixedRecordSheet.Find(atkParamId);
                    if (sheet1 != null)
                    {
                        if (longShot == false)
                        {
                            m_paramId[(int) m_attackType] = sheet1.GetText2();
                        }
                        else
                        {
                            m_paramId[(int) m_attackType] = boss == false ? sheet1.GetText3() : sheet1.GetText4();
                        }
                    }
                }
            }

            m_currentParamId = m_paramId[(int) m_attackType];

            if (BattleManager.Instance.ForceAllCamera || (actor.IsStatusEffectEntry(BattleStatusEffect.ProcType.NormalAttackHitAll) && actor.PlayerActionType == PlayerActionType.NormalAttack))
            {
                string allHitCameraName = "all_" + m_currentParamId;
                if (MixedRecordSheet.Find(allHitCameraName) != null)
                {
                    m_currentParamId = allHitCameraName;
                }
            }

            this.Update();
        }

        public void Clear()
        {
            m_paramId[(int)m_attackType] = string.Empty;
        }


        public override void Start()
        {
        }

        public override void Update()
        {
            MixedRecordSheet.MixedRecord sheet = MixedRecordSheet.Find(this.m_currentParamId);

            if (sheet != null)
            {
                float roll = sheet.GetValue8();
                float fov = sheet.GetValue9();

                float t = this.m_boss == false ? sheet.GetValue1() : sheet.GetValue2();

                Vector3 atkNeckPos = this.m_battleActor.chara.GetBoneTransform("neck").position;
                atkNeckPos.y = this.m_battleActor.chara.transform.position.y;

                //ターゲットの位置と攻撃者の首ボーンの位置の間（ｔ）を取る
                Vector3 targetPosition = Vector3.Lerp(this.m_targetActor.chara.transform.position, atkNeckPos, t);

                //攻撃者からターゲットへのベクトルを取得
                Vector3 a2tVec = this.m_targetActor.chara.transform.position - this.m_battleActor.chara.transform.position;

                //高さの無い（ｙが無い）ベクトル
                Vector3 a2tLav = a2tVec;
                a2tLav.y = 0.0f;
                a2tLav = a2tLav.normalized;

                //攻撃者からターゲットに向かうベクトルを攻撃者基準に回転
                Vector3 a2tLav_r = Quaternion.Euler(0.0f, sheet.GetValue3(), 0.0f) * a2tLav;

                //補完された位置から、回転したベクトルをガイドされた距離に伸ばした位置を注視点とする
                Vector3 guidedTarget = targetPosition + a2tLav_r * sheet.GetValue4();
                guidedTarget.y = 0.0f;
                guidedTarget += Vector3.up * sheet.GetValue6();
                this.Aim = guidedTarget;

                a2tVec = a2tVec.normalized;

                //a2tVec方向の垂直平面
                Vector3 cross = Vector3.Cross(Vector3.up, a2tVec);
                Vector3 cross2 = Vector3.Cross(a2tVec, cross);

                //補完された位置から、回転したベクトルをガイドされた距離に伸ばした位置をカメラ位置とする
                Vector3 guidedPos = targetPosition - Quaternion.Euler(0.0f, sheet.GetValue3(), 0.0f) * a2tVec * sheet.GetValue5(); //距離の補正が入る
                guidedPos = guidedPos + cross2 * sheet.GetValue7(); //上下の補正が入る

                if (guidedPos.y < 0.1f)
                {
                    //カメラは地面より下に来ないように補正を入れる
                    guidedPos.y = 0.1f;
                }
                this.Eye = guidedPos;

                this.Roll = roll;
                if (fov != 0)
                {
                    this.Fov = fov;
                }
            }

            UnityEngine.Debug.DrawLine(this.Aim, this.Eye, Color.green);
        }
    }
}
