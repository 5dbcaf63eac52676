/*
 * Runs a single mana orb as a per-frame state machine on its GameObject. Each Init overload rolls
 * a random hover direction and creates the element's looping effect bound to the object. It then
 * starts the orb in one of three ways: jumping once and then hovering, hovering in place, or
 * flying to a given point. Draw switches a still-active orb to home in on a transform. On arrival
 * the orb plays an absorb sound and hit effect, waits for its looping effect to finish and asks
 * BattleManager to remove mana. Remove and ConvertAttribute let callers end the orb or change its
 * element while it lives.
 */
using UnityEngine;

using Ixrelin.Common;
using Ixrelin.DataSheet;
using Ixrelin.Effect;
using Ixrelin.Sound;
using Ixrelin.Field;

namespace Ixrelin.Battle
{
    /// <summary>
    /// バトル：魔力
    /// </summary>
    [System.Serializable]
    public class BattleMana : MonoBehaviour
    {
        public enum DrawType
        {
            Ability = 0,
            Recast,
        }

        public enum StateType
        {
            Stay = 0,    // 待ち状態
            HitMove,     // インスタンス生成時のヒットバックする状態
            TargetMove,  // 指定した座標に向かって移動する状態
            Drawing,     // 吸収中
	        EndWait,     // 終了待ち
            End,         // 処理終了
        }
        
        private ElementAttributeType m_elementAttribute;
        private StateType m_state;                      // 現在の状態
        /// <summary>
        /// Phase of the hover sine in battle time, wrapped below 6.28.
        /// </summary>
        private float m_move;                           // 移動用変数
        private float m_moveSpeed;                      // 移動速度
        /// <summary>
        /// The offset currently applied by the hover, so each frame adds only the change and the
        /// base position does not drift.
        /// </summary>
        private Vector3 m_offsetPos;                    // オフセット座標
        /// <summary>
        /// Per-axis hover direction: x and z are each 1, 0 or -1, and y is 1 or -1, scaling the
        /// sine amplitudes.
        /// </summary>
        private Vector3 m_offsetVec;                    // 移動するベクトル

	    /// <summary>
	    /// The looping element effect from CreateEffect. ConvertAttribute replaces it, and absorb
	    /// arrival or Remove turns its looping off.
	    /// </summary>
	    private Effect.Api.EffectHandle m_effectHandle = null;
	    private Transform m_targetTransform = null;
        private Vector3 m_targetPos;
	    private DrawType m_drawType;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="hitMove">ヒットパックするもしくはしない</param>
        public void Init(ElementAttributeType elementAttribute, bool hitMove)
        {
            InitCommon(elementAttribute);

            // HitMove lasts a single frame: one jump, then hovering.
            if (hitMove == true)
            {
                // バトル設置直後は左右関係なく放出し、ヒットバックする
                m_state = StateType.HitMove;
            }
            else
            {
                // 死んだ時などはその場で動かないように設定する
                m_state = StateType.Stay;
            }
        }

        /// <summary>
        /// 初期化（指定した座標へと移動する初期化）
        /// </summary>
        public void Init(ElementAttributeType elementAttribute, Vector3 targetPos)
        {
            InitCommon(elementAttribute);

            // Flying starts on the next Update, and the hover only begins after arrival.
            m_targetPos = targetPos;
            m_state = StateType.TargetMove;
        }

        // 初期化処理の共通部分
        private void InitCommon(ElementAttributeType elementAttribute)
        {
            m_elementAttribute = elementAttribute;
            m_move = 0.0f;
            m_moveSpeed = 0.75f + Common.Random.GetInstance().GetSingleFloat() * 0.25f;

            // バトル設置直後のみランダムにヒットバック
            // 右・左・中央減を決定
            switch (Common.Random.GetInstance().GetUnsignedInteger() % 3)
            {
                    // 右
                case 0:
                    // GetUnsignedInteger() % 3 picks among the three cases; the same scheme sets z
                    // below, and the low bit picks up or down for y.
                    m_offsetVec.x = 1.0f;
                    break;
                // 中央
                case 1:
                    m_offsetVec.x = 0;
                    break;
                // 左
                case 2:
                    m_offsetVec.x = -1.0f;
                    break;
            }
            // 上or下を決定
            if ((Common.Random.GetInstance().GetUnsignedInteger() & 0x01) == 0)
            {
                m_offsetVec.y = 1.0f;
            }
            else
            {
                m_offsetVec.y = -1.0f;
            }

            // 奥、手前、中央減を決定
            switch (Common.Random.GetInstance().GetUnsignedInteger() % 3)
            {
                // 奥
                case 0:
                    m_offsetVec.z = 1.0f;
                    break;
                // 中央
                case 1:
                    m_offsetVec.z = 0;
                    break;
                // 手前
                case 2:
                    m_offsetVec.z = -1.0f;
                    break;
            }
            // Created last because CreateEffect reads the m_elementAttribute set above.
            CreateEffect();
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            switch (m_state)
            {
                case StateType.Stay:
                    // その場でフワフワ
                    m_move += App.Api.GetDeltaTimeForBattle();
                    // Wrapping keeps the sine phase small over long hovers; 6.28 is just under one
                    // full period, so the jump is barely visible.
                    if (m_move >= 6.28f)
                    {
                        m_move -= 6.28f;
                    }
                    float pyonWaid = Mathf.Sin(m_move);
                    // Amplitude is 0.125 sideways and 0.25 vertically; e.g. a sine of 1 with
                    // direction (1, -1, 0) gives an offset of (0.125, -0.25, 0).
                    Vector3 nextOffsetPos = new Vector3(pyonWaid * 0.125f * m_offsetVec.x,
                                                        pyonWaid * 0.25f * m_offsetVec.y,
                                                        pyonWaid * 0.125f * m_offsetVec.z);
                    // Only the difference from last frame's offset is added, so moves made in
                    // other states are kept.
                    transform.position += (nextOffsetPos - m_offsetPos);
                    m_offsetPos = nextOffsetPos;
                    break;
                case StateType.HitMove:
                    // Absolute values keep x and z non-negative and y is 1, so after normalizing
                    // the orb jumps one unit upward and outward; e.g. random values of 0 and 0
                    // give a jump straight up.
                    Vector3 nextVec = new Vector3(Mathf.Abs(Ixrelin.Common.Random.GetInstance().GetSingleFloat()), 1.0f,
                                                  Mathf.Abs(Ixrelin.Common.Random.GetInstance().GetSingleFloat()))
                                      .normalized;

                    transform.position += nextVec;
                    m_state = StateType.Stay;
                    break;
                case StateType.TargetMove:
                    Vector3 targetDist = m_targetPos - transform.position;
                    // Moves at 12.5 units per second; the snap below prevents overshooting on the
                    // last frame.
                    float tMoveValue = 12.5f * App.Api.GetDeltaTimeForBattle();
                    if (targetDist.magnitude < tMoveValue)
                    {
                        transform.position = m_targetPos;
                        m_state = StateType.Stay;
                    }
                    else
                    {
                        transform.position += (targetDist.normalized * tMoveValue);
                    }
                    break;
                case StateType.Drawing:
                    if (m_targetTransform != null)
                    {
                        // Moves first and checks the distance after, so arrival is detected once
                        // the orb is within one step of the possibly moving target.
                        Vector3 nextPos = (m_targetTransform.position - transform.position).normalized;
                        float moveValue = 12.5f * App.Api.GetDeltaTimeForBattle();
                        transform.position += (nextPos * moveValue);
                        if (Vector3.Distance(m_targetTransform.position, transform.position) < moveValue)
                        {
						    {
							    // The absorb sound plays at the orb's position and is chosen by
							    // the DrawType given to Draw.
							    string sResourceName = Sound.Api.GetSoundResourceName("Resident");
							    string szSoundName = string.Empty;
							    // 効果音

							    if ( m_drawType == DrawType.Ability )
							    {
								    szSoundName = "system_se_ca_absorb";
							    }
							    else
							    {
								    szSoundName = "system_se_ed_absorb";
							    }
						        Sound.Api.CreateSound(Sound.SoundManager.SoundCategory.Field_3D, sResourceName, szSoundName, 
								        1.0f, 0, 0, transform.position, null, false);
						    }

		                    // With a looping effect, the effect stops looping and a one-shot hit
		                    // effect for the element plays; EndWait then polls the looping
		                    // effect's handle, not the hit effect. Without a handle the orb goes
		                    // straight to End.
		                    if( m_effectHandle != null )
		                    {
		                        Effect.Api.SetEffectLoopOff(m_effectHandle);

			                    Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
			                    arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident);
			                    switch( m_elementAttribute )
			                    {
			                    // Unlisted elements fall through to the fire effect, as in
			                    // CreateEffect.
			                    default:
			                    case ElementAttributeType.Fire:
				                    arg.m_strSubResource = "c_elem_hit_001";
				                    break;
			                    case ElementAttributeType.Water:
				                    arg.m_strSubResource = "c_elem_hit_002";
				                    break;
			                    case ElementAttributeType.Earth:
				                    arg.m_strSubResource = "c_elem_hit_003";
				                    break;
			                    case ElementAttributeType.Wind:
				                    arg.m_strSubResource = "c_elem_hit_004";
				                    break;
			                    case ElementAttributeType.Recovery:
				                    arg.m_strSubResource = "c_elem_hit_005";
				                    break;
			                    case ElementAttributeType.Light:
				                    arg.m_strSubResource = "c_elem_hit_007";
				                    break;
			                    case ElementAttributeType.Dark:
				                    arg.m_strSubResource = "c_elem_hit_008";
				                    break;
			                    case ElementAttributeType.OriginalMax:
				                    arg.m_strSubResource = "c_elem_hit_006";
				                    break;
			                    }
			                    arg.m_Matrix.m_vPos = transform.position;
			                    Effect.Api.CreateInstance(arg);
			                    m_state = StateType.EndWait;
		                    }
		                    else
		                    {
			                    m_state = StateType.End;
		                    }
                        }
                    }
                    else
                    {
		                // A target that compares equal to null, as a destroyed Unity object does,
		                // ends the orb at once and requests removal.
		                m_state = StateType.End;
		                BattleManager.Instance.RequestRemoveMana();
                    }
                    break;
                case StateType.EndWait:
                    // Waits for the looping effect to fade out before removal is requested.
                    if( Effect.Api.IsFinishEffect( m_effectHandle ) )
                    {
		                m_state = StateType.End;
		                BattleManager.Instance.RequestRemoveMana();
                    }
                    break;
            }
        }

        /// <summary>
        /// エフェクトリソースネーム取得
        /// </summary>
        private void CreateEffect()
        {
            string resourceName;
            string subEffectName;

            // このエリアを持っているならフィールドのリソースを取得する
            SheetData2.DataRecord record =
                SheetData2.Find(Db.Api.GetRegionName());
            // Regions with a sheet record and a non-zero spawn count take effects from the current
            // field mapset block; all others use the resident resource.
            if (record != null && record.GetSpawnCount() != 0)
            {
                resourceName = Field.Api.GetCurrentMapsetEffectBlockName();
            }
            else
            {
                resourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Resident);
            }

            switch (m_elementAttribute)
            {
                default:
                case ElementAttributeType.Fire:
                    subEffectName = "c_element_001";
                    break;
                case ElementAttributeType.Water:
                    subEffectName = "c_element_002";
                    break;
                case ElementAttributeType.Earth:
                    subEffectName = "c_element_003";
                    break;
                case ElementAttributeType.Wind:
                    subEffectName = "c_element_004";
                    break;
                case ElementAttributeType.Recovery:
                    subEffectName = "c_element_005";
                    break;
                case ElementAttributeType.Light:
                    subEffectName = "c_element_007";
                    break;
                case ElementAttributeType.Dark:
                    subEffectName = "c_element_008";
                    break;
                case ElementAttributeType.OriginalMax:
                    subEffectName = "c_element_006";
                    break;
            }

	        Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
	        arg.m_strResourceName = resourceName;
	        arg.m_strSubResource = subEffectName;
	        // Binding to this object and transform makes the effect follow the orb as it moves.
	        arg.m_BindActor = gameObject;
	        arg.m_BindTransform = transform;
	        m_effectHandle = Effect.Api.CreateInstance(arg);
        }


        /// <summary>
        /// 吸収演出
        /// </summary>
        /// <returns></returns>
        public bool Draw(Transform targetTransform, DrawType drawType)
        {
            bool retVal = false;
            // Only Stay, HitMove or TargetMove orbs accept a draw, so an orb that is already
            // drawing or ending cannot be drawn twice; the false return tells the caller so.
            if (IsActiveState())
            {
                m_targetTransform = targetTransform;
                m_state = StateType.Drawing;
			    m_drawType = drawType;
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// 現在の状態を返す
        /// </summary>
        public StateType State
        {
            get { return m_state; }
        }

        public ElementAttributeType ElementAttribute
        {
            get { return m_elementAttribute; }
        }

        /// <summary>
        /// エフェクト終了用
        /// 終了時はフェイドアウトのみ
        /// </summary>
        public void Remove()
        {
	        // Ending goes through EndWait, so the effect fades out first and Update requests
	        // removal afterwards.
	        Effect.Api.SetEffectLoopOff(m_effectHandle);
	        m_state = StateType.EndWait;
        }

        public void ConvertAttribute(ElementAttributeType attribute)
        {
	        m_elementAttribute = attribute;
	        // The current effect is destroyed before one for the new element is created; position
	        // and hover state are kept.
	        Effect.Api.DestroyEffect(m_effectHandle);
	        CreateEffect();
        }

        public bool IsActiveState()
        {
            return (State == BattleMana.StateType.Stay || State == BattleMana.StateType.HitMove || State == BattleMana.StateType.TargetMove);
        }
    }
}
