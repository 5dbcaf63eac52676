/*
 * Owns one engine camera object and a fixed set of battle camera controllers, one per CameraType,
 * and decides which controller drives the view. ChangeCamera selects the current controller, and
 * during a party member's turn it redirects most requests to the party attack camera. Each Update
 * advances that controller, lifts its eye above the ground, and writes its eye, aim, roll and fov
 * to the camera object. When SetInterpolation has captured a start pose, Update blends from it
 * toward the live pose instead. ChangeCamera must run before Update renders anything or before the
 * accessors that read the current camera are called.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Ixrelin;
using Ixrelin.App;

namespace Ixrelin.Battle
{
	//バトルカメラ管理クラス
	public class BattleCameraManager : IDisposable
	{		
		//カメラオブジェクト
		Ixrelin.App.CameraObject m_cameraObject;

		//現在のカメラ
		BattleCameraBase m_currentCamera = null;
		//現在のカメラタイプ
		CameraType m_currentCameraType = CameraType.None;

		//ターゲット選択カメラ
		BattleCameraTargetSelect m_cameraTargetSelect = null;
		//シーケンスカメラ
		BattleCameraSequence m_cameraSequence = null;
		//固定位置カメラ
		BattleCameraFixPoint m_cameraFixPoint = null;
		//アクションカメラ
		BattleCameraAction m_cameraAction = null;
		//２ショットカメラ
		BattleCameraTwoShot m_cameraTwoShot = null;
		//Close Attackカメラ
		BattleCameraCloseAttack m_cameraCloseAttack = null;
		//Target Changeカメラ
		BattleCameraTargetChange m_cameraTargetChange = null;

		//Party Attackカメラ
		BattleCameraPartyAttack m_cameraPartyAttack = null;

		//補間中か
		bool m_interp = false;
		//補間時間
		float m_interpSec;
		//補間終了時間
		float m_interpEndSec;
		//補間開始位置
		Vector3 m_interpEye;
		//補間開始方向
		Vector3 m_interpAim;
		//補間開始画角
		float m_interpFov;
		//補間開始角度
		float m_interpRoll;

		//バトルスローを有効にするか(強制終了)
		bool m_battleSlowEnable = true;

        #region カメラタイプ
        /// <summary>
        /// Each value except None maps to one prebuilt controller field in ChangeCamera.
        /// </summary>
        public enum CameraType : int
		{
			/// <summary>
			/// CurrentCameraType reports None until the first ChangeCamera call.
			/// </summary>
			None = 0,
			TargetSelect = 1,	//ターゲット選択カメラ
			Sequence = 2,		//シーケンスカメラ
			FixPoint = 3,		//固定位置カメラ
			Action = 4,			//アクションカメラ
			TwoShot = 5,		//２ショットカメラ
			CloseAttack = 6,	//Close Attackカメラ
			TargetChange = 7,	//Target Changeカメラ
			PartyAttack = 8,	//Party Attackカメラ
		};
		#endregion

        //シーケンスカメラを取得(主にリファレンス用)
        public BattleCameraSequence CameraSequence
		{
			get { return m_cameraSequence; }
		}

		#region コンストラクタ
		/// <summary>
		/// Every controller is built up front and reused for the whole battle, so switching cameras
		/// never allocates; no controller is current yet, so Update does nothing until
		/// ChangeCamera.
		/// </summary>
		public BattleCameraManager()
		{
			//カメラオブジェクトの作成
			m_cameraObject = App.Api.CreateCamera("BattleCamera", CameraLayer.CameraLayer_BATTLE);

			//カメラの作成
			m_cameraTargetSelect = new BattleCameraTargetSelect();
			m_cameraSequence = new BattleCameraSequence();			
			m_cameraFixPoint = new BattleCameraFixPoint();
			m_cameraAction = new BattleCameraAction();
			m_cameraTwoShot = new BattleCameraTwoShot();
			m_cameraCloseAttack = new BattleCameraCloseAttack();
			m_cameraTargetChange = new BattleCameraTargetChange();
			m_cameraPartyAttack = new BattleCameraPartyAttack();
		}
		#endregion

		#region デストラクタ
		/// <summary>
		/// Empty; the engine camera is released only through Dispose.
		/// </summary>
		~BattleCameraManager()
		{
		}
		#endregion

		/// <summary>
		/// Removes the camera by the name it reports, and clearing the field makes a second Dispose
		/// do nothing; the controllers are left as they are.
		/// </summary>
		public void Dispose()
		{
			if( m_cameraObject != null )
			{
				//メインカメラの削除
				App.Api.RemoveCamera(m_cameraObject.GetName());
				m_cameraObject = null;
			}
		}

		#region 更新処理
		/*!
			@brief	更新処理
			@param	なし
			@retval	なし
		*/
		public void Update()
		{
			// With no current controller nothing is updated and the camera object keeps its last
			// pose.
			if( m_currentCamera != null )
			{
				//カメラの更新
				m_currentCamera.Update();

				//初期位置対策(レイキャストで地面の高さを取得して補正する)
				RaycastHit hit;
				// The ray starts 50 units above the eye and runs 100 units down, so it finds "Phy
				// Bg" ground up to 50 above or below the eye. For example, with the eye at y=2 and
				// ground at y=3, the eye is written back to the controller at y=3.1.
				if( Physics.Raycast(m_currentCamera.Eye + Vector3.up * 50.0f, Vector3.down, out hit, 100.0f, 1 << LayerMask.NameToLayer("Phy Bg")) )
				{
					//初期位置が地面よりも低い場合補正する
					if( m_currentCamera.Eye.y < hit.point.y + 0.1f )
					{
						//補正後の位置をセット
						m_currentCamera.Eye = new Vector3( m_currentCamera.Eye.x, hit.point.y + 0.1f, m_currentCamera.Eye.z );
					}
				}

				//補間にする場合
				if( m_interp )
				{
					//時間 加算
					float deltaTime = (m_battleSlowEnable ? App.Api.GetDeltaTimeForBattle() : App.Api.GetDeltaTime());
					// Battle-scaled time is used while m_battleSlowEnable is true, plain frame
					// time otherwise.
					m_interpSec += deltaTime;

					//算出元データの定義
					float rate = 1.0f;
					// Guards the division; a zero duration finishes the blend at once with rate 1.
					if( m_interpEndSec != 0.0f )
					{
						// For example, 0.2 seconds into a 0.5 second blend gives rate 0.4.
						rate = m_interpSec / m_interpEndSec;
					}
					//補間終了で常に固定する
					if( rate >= 1.0f )
					{
						// Clamps at the end, stops blending and restores battle-scaled timing for
						// the next blend; from the next frame the controller pose is shown
						// directly.
						rate = 1.0f;
						m_interpSec = m_interpEndSec;
						m_interp = false;
						m_battleSlowEnable = true;
					}
					
					// Placeholders only; BlendCamera overwrites all four through its ref
					// parameters.
					Vector3 in2Eye = Vector3.one;
					Vector3 in2Aim = Vector3.zero;
					float in2Roll = 0;
					// The blend below always uses Curve, so the blendType passed to
					// SetInterpolation is used only when rebasing a running blend there.
					float in2Fov = 0;

					//視点と注視点を補間で更新
					Ixrelin.Field.CameraSequence.BlendCamera(ref in2Aim, ref in2Eye, ref in2Fov, ref in2Roll,
						m_interpAim, m_interpEye, m_interpFov, m_interpRoll,
						m_currentCamera.Aim, m_currentCamera.Eye, m_currentCamera.Fov, m_currentCamera.Roll,
						rate, Ixrelin.Field.CameraSequence.BlendType.Curve, Vector3.zero, Vector3.zero, 0.0f, 0.0f, Vector3.zero, Vector3.zero, 0.0f, 0.0f );

					//メインカメラの作成
					m_cameraObject.SetCamera(in2Eye, in2Aim, in2Roll, Vector3.up, m_cameraObject.nearClipPlane, m_cameraObject.farClipPlane, in2Fov, m_cameraObject.fNumber);
				}
				//そのまま表示する
				else
				{
					//メインカメラの作成
					m_cameraObject.SetCamera(m_currentCamera.Eye, m_currentCamera.Aim, m_currentCamera.Roll, Vector3.up, m_cameraObject.nearClipPlane, m_cameraObject.farClipPlane, m_currentCamera.Fov, m_cameraObject.fNumber);

				}

			}

		}
		#endregion

		#region イベント終了
		/*!
			@brief	イベント終了
			@param	なし
			@retval	true : 終了 false : 非終了
		*/
		public bool IsEnd()
		{
			// Reads the current controller without a null check, so ChangeCamera must have been
			// called.
			return m_currentCamera.End;
		}
		#endregion

		#region 補間時間セット
		/*!
			@brief	補間時間セット
			@param	interpSec	: 補間時間
			@param	blendType	: 補間方法
			@retval	なし
		*/
		public void SetInterpolation(float interpSec, Ixrelin.Field.CameraSequence.BlendType blendType = Ixrelin.Field.CameraSequence.BlendType.Curve, bool battleSlowEnable = true)
		{
			//パーティターン中は補間強制終了する
			if (BattleManager.Instance.PartyMemberTurn)
			{
				// During a party member turn the request is dropped, so a blend already running
				// carries on unchanged.
				return;
			}

			//補間時間が正の場合
			if( interpSec > 0.0f )
			{
				// Without a current controller there is no pose to blend from, and the request is
				// ignored.
				if( m_currentCamera != null )
				{
					//前回補間中である
					if( m_interp )
					{
						//補間率を求める
						float rate = 1.0f;
						if( m_interpEndSec != 0.0f )
						{
							rate = m_interpSec / m_interpEndSec;
						}
						// Starting a new blend mid-blend: the pose at the current rate becomes the
						// new start pose, so the view continues from where it was instead of
						// jumping back to the old start.
						Ixrelin.Field.CameraSequence.BlendCamera(ref m_interpAim, ref m_interpEye, ref m_interpFov, ref m_interpRoll,
							m_interpAim, m_interpEye, m_interpFov, m_interpRoll,
							m_currentCamera.Aim, m_currentCamera.Eye, m_currentCamera.Fov, m_currentCamera.Roll,
							rate, blendType, Vector3.zero, Vector3.zero, 0.0f, 0.0f, Vector3.zero, Vector3.zero, 0.0f, 0.0f );
					}
					//ブレンド中でない場合現在の位置をセット
					else
					{
						// Not blending, so the controller's last computed pose becomes the start
						// pose that Update blends away from.
						m_interpEye = m_currentCamera.Eye;
						m_interpAim = m_currentCamera.Aim;
						m_interpFov = m_currentCamera.Fov;
						m_interpRoll = m_currentCamera.Roll;
					}

					//補間中フラグをセット
					m_interp = true;
					// Restarts the clock; the new duration replaces any remaining time of the
					// previous blend.
					m_interpSec = 0.0f;

					//指定時間をセットする
					m_interpEndSec = interpSec;

					//バトルスローの強制終了フラグをセットする
					m_battleSlowEnable = battleSlowEnable;
				}
			}
			else
			{
				// Zero or a negative time cancels blending, and the next Update shows the
				// controller pose directly.
				m_interp = false;
			}
		}
		#endregion

		#region カメラ変更
		/*!
			@brief	カメラ変更
			@param	type	: カメラタイプ
			@retval	なし
		*/
		public void ChangeCamera(CameraType type)
		{
			//パーティターン中は特殊カメラにする
			if (BattleManager.Instance.PartyMemberTurn)
			{
				// A party attack request passes through unchanged.
				if (type == CameraType.PartyAttack)
				{
					//無視
				}
				else if (type == CameraType.Action)
				{
					//強制でパーティアタックにする
					if (m_cameraAction.IsNormalAttack())
					{
						// An action camera that plays a normal attack is replaced by the party
						// attack camera.
						type = CameraType.PartyAttack;
					}

					//強制でパーティアタックにする
					if (BattleManager.Instance.MultiBattleIgnoreMemberActionCamera)
					{
						//マルチバトルで行動キャラだった場合
						if (BattleManager.Instance.GetPlayerActor().IsMultiMember() &&
							//行動キャラで強制アクションカメラなら行動カメラのまま
							!m_cameraAction.IsMustActionInMultiBattle())
						{
							// In a multi battle, when the player actor is a multi member, the
							// action camera is replaced unless the action was marked as
							// must-action.
							type = CameraType.PartyAttack;
						}
					}
				}
				else
				{
					// Every other type becomes the party attack camera during a party member turn.
					type = CameraType.PartyAttack;
				}
			}

			//カメラを取得
			BattleCameraBase camera = null;
			switch( type )
			{
			//ターゲット選択カメラ
			case CameraType.TargetSelect:
				camera = m_cameraTargetSelect;
				break;
			//シーケンスカメラ
			case CameraType.Sequence:
				camera = m_cameraSequence;
				break;
			//固定位置カメラ
			case CameraType.FixPoint:
				camera = m_cameraFixPoint;
				break;
			//ダミー演出カメラ
			case CameraType.Action:
				camera = m_cameraAction;
				break;
			//２ショットカメラ
			case CameraType.TwoShot:
				camera = m_cameraTwoShot;
				break;
			//Close Attackカメラ
			case CameraType.CloseAttack:
				camera = m_cameraCloseAttack;
				break;
			//Target Changeカメラ
			case CameraType.TargetChange:
				camera = m_cameraTargetChange;
				break;
			//Party Attackカメラ
			case CameraType.PartyAttack:
				camera = m_cameraPartyAttack;
				break;
			}

			//もし現在のカメラと変わる場合
			if( m_currentCamera != camera )
			{
				//カメラ変更
				m_currentCamera = camera;
				//新しいカメラの開始
				m_currentCamera.Start();
				//現在のカメラタイプを記録する
				m_currentCameraType = type;
			}
		}
		#endregion

		#region 現在のカメラタイプを取得
		public CameraType CurrentCameraType
		{
			get { return m_currentCameraType; }
		}
		#endregion

		#region 現在のカメラ位置を取得
		/// <summary>
		/// Like IsEnd, this needs a current controller.
		/// </summary>
		public Vector3 GetCurrentCameraEye()
		{
			return m_currentCamera.Eye;
		}
		#endregion

		#region 現在のカメラ方向位置を取得
		public Vector3 GetCurrentCameraAim()
		{
			return m_currentCamera.Aim;
		}
		#endregion

		#region ターゲット選択カメラ
		// 初期設定
		public void InitTargetSelect( bool boss, BattleActor owner, BattleActor target )
        {
            // These target-select calls forward to that controller whether or not it is the
            // current camera.
            m_cameraTargetSelect.Init(boss, owner, target);
        }
        // 水平移動
        public void AddTargetSelectHrzAngle(float angle)
        {
            m_cameraTargetSelect.AddHrzAngle( angle );
        }
        // ターゲット位置セット
        public void SetTargetSelectTargetPos(Vector3 pos, bool focus)
        {
            m_cameraTargetSelect.SetTargetPos(pos, focus);
        }
        // 水平移動角度を取得
        public float GetTargetSelectHrzAngle()
        {
            return m_cameraTargetSelect.HrzAngle;
        }
        // 垂直移動
        public void AddTargetSelectVrtAngle(float angle)
        {
            m_cameraTargetSelect.AddVrtAngle(angle);
        }
        // フォーカス中か
        public bool IsTargetSelectForcus()
        {
            return m_cameraTargetSelect.IsForcus();
        }
        // フォーカス解除
        public void SetTargetSelectUnfocus()
        {
            m_cameraTargetSelect.SetUnfocus();
        }
		#endregion
		
		#region シーケンスカメラ
		#endregion

		#region 固定点カメラ
		//初期化
		public void InitFixPoint(Vector3 eyePos, Vector3 aimPos)
		{
			// Sets the fixed eye and aim; they are shown only once FixPoint is the current camera.
			m_cameraFixPoint.Init(eyePos, aimPos);
		}
		#endregion
		
		#region ダミー演出カメラ
		//初期化
        public void InitAction(string sequenceId, IBaseActor owner, bool loop = false, bool mustAction = false)
        {
            // Seeds the action camera with the current camera's eye, aim, fov and roll as its
            // starting view, so a current camera is required.
            m_cameraAction.Init(sequenceId, owner, GetCurrentCameraEye(), GetCurrentCameraAim(), m_currentCamera.Fov, m_currentCamera.Roll, loop, mustAction);
        }
        //ダミー演出カメラ終了判定
        public bool IsActionEnd()
        {
            // True only while the action camera is current and reports it has finished.
            return m_currentCameraType == CameraType.Action && m_currentCamera.End;
        }
        /// <summary>
        /// Returns 0 whenever another camera is current.
        /// </summary>
        public float GetActionEndInterpSec()
        {
            if( m_currentCameraType == CameraType.Action )
            {
                return m_cameraAction.InterpEndSec;
            }
            return 0.0f;
        }
        /// <summary>
        /// When the action camera is not current, the outputs are set to 0 and Curve and the result
        /// is false.
        /// </summary>
        public bool GetActionNextInterpInfo(out float sec, out Ixrelin.Field.CameraSequence.BlendType blendType)
        {
            bool ret = false;
            if( m_currentCameraType == CameraType.Action )
            {
                ret = m_cameraAction.GetNextInterpInfo(out sec, out blendType);
            }
            else
            {
                sec = 0.0f;
                blendType = Ixrelin.Field.CameraSequence.BlendType.Curve;
            }
            return ret;
        }
        /// <summary>
        /// When the action camera is not current, the refs are left untouched and false is
        /// returned.
        /// </summary>
        public bool GetActionOwnerStartInfo(ref Vector3 position, ref Quaternion rotation)
        {
            bool ret = false;
            if( m_currentCameraType == CameraType.Action )
            {
                position = m_cameraAction.OwnerStartPosition;
                rotation = m_cameraAction.OwnerStartRotation;
                ret = true;
            }
            return ret;
        }
        //ダミー演出カメラトリガー
        public void TriggerAction(BattleCameraAction.TriggerType trigger, BattleActor owner)
        {
            // Triggers sent while another camera is current are discarded, not queued.
            if( m_currentCameraType == CameraType.Action )
            {
                m_cameraAction.AddTriggerMask(trigger, owner);
            }
        }
        //ダミー演出カメラアクション者
        public bool IsActionOwner(IBaseActor owner)
        {
            bool ret = false;
            if( m_currentCameraType == CameraType.Action )
            {
                // Compares references, not actor data.
                ret = ( m_cameraAction.Owner == owner );
            }
            return ret;
        }
        //ダミー演出カメラアビリティが通常もしくは必殺技か
        public bool IsActionAbilityChangeDefault()
        {
            return ( m_currentCameraType == CameraType.Action && m_cameraAction.IsAbilityChangeDefault() );
        }
		#endregion

		#region ２ショットカメラ
		//初期化
        public void InitTwoShot(BattleActor topActor, BattleActor bottomActor, int type = 0, bool air = false)
        {
            // The top subject is an actor here; the overload below takes a fixed position instead.
            m_cameraTwoShot.Init(topActor, bottomActor, type, air);
        }
        //初期化
        public void InitTwoShot(Vector3 topPos, BattleActor bottomActor, int type = 0, bool air = false)
        {
            m_cameraTwoShot.Init(topPos, bottomActor, type, air);
        }
		#endregion

		#region Close Attackカメラ
		// 初期化
		public void InitCloseAttack( bool boss, BattleActor owner, BattleActor target, bool endPos, bool longShot, Ixrelin.Db.Api.JOB_TYPE attackType )
		{
			// The job type is passed on to the close attack controller along with the framing
			// flags.
			m_cameraCloseAttack.Init( boss, owner, target, endPos, longShot, attackType );
		}
        public void ClearCloseAttackCam()
        {
            // Clears the close attack controller's state directly; it does not switch cameras.
            m_cameraCloseAttack.Clear();
        }
		#endregion

		#region Target Changeカメラ
		// 初期化
		public void InitTargetChange( bool boss, BattleActor owner, List<BattleActor> targetList )
		{
			// The target list is handed to the controller as given.
			m_cameraTargetChange.Init( boss, owner, targetList );
		}
		#endregion

        #region Party Attackカメラ
        public void InitPartyAttack(bool boss, BattleActor owner, List<BattleActor> targetList, bool start)
        {
			// The start flag is passed through to the party attack controller's Init.
			m_cameraPartyAttack.Init(boss, owner, targetList, start);
        }
		#endregion

        #region ２ショットカメラパラメータ制御
		public float GetTwoShotDistance()
        {
            // Reads and writes the two-shot controller directly, even while it is not current.
            return m_cameraTwoShot.Distance;
        }
        public void SetTwoShotDistance( float dist )
        {
            m_cameraTwoShot.Distance = dist;
        }
        #endregion
        #region カメラ設定
        public BattleCameraBase SequenceRefarence
        {
            // Returns the same object as CameraSequence, typed as the base class.
            get { return m_cameraSequence; }
        }

		public void OnJobChange(BattleActor srcActor, BattleActor destActor)
		{
			// Only the current controller is told about the job change; the inactive ones are not
			// notified.
			if (m_currentCamera != null)
			{
				m_currentCamera.OnJobChange(srcActor, destActor);
			}
		}
        #endregion
    }
}
