/*
 * Orbits a camera around a focus point from drag and zoom input. Rotation in radians and a
 * distance feed _CalcPos. It clamps the distance, slides the focus between a near and a far point
 * by where the distance lies in its range, and places the camera on a sphere around that focus.
 * SetUpChara, SetUpWeapon and SetUpFairy swap distance limits, focus points and tilt limits.
 * OnUpdate adds the current touch delta when dragging, recomputes, and pushes position and focus
 * to the camera unless ClearCamera has dropped it.
 */
using System;
using UnityEngine;

namespace Ixrelin.Gui
{
    /// <summary>
    /// マウスでグリグリする
    /// 注意：UICameraのEventsGoToなどで制限しないとだめ
    /// </summary>
    [Serializable]
    public class GuiMayaCamera
    {
        private const float MIN_DISTANCE = 1.0f;    //最低距離
        private const float MAX_DISTANCE = 4.0f;    //最大距離
        private const float MAX_DISTANCE_WEAPON = 5.0f; //武器だけ表示のときの最大距離
        private const float INIT_CAMERA_DISTANCE = 4.0f;    //カメラ距離
        /// <summary>
        /// Tilt limits are stored in radians: up to 30 degrees one way and 20 the other, while the
        /// fairy preset allows no tilt below level.
        /// </summary>
        private const float LIMIT_ROT_POSITIVE_X = 30.0f * Mathf.Deg2Rad; //X軸回転限界値
        private const float LIMIT_ROT_NEGATIVE_X = 20.0f * Mathf.Deg2Rad; //X軸回転限界値
        private const float LIMIT_ROT_NEGATIVE_X_FAIRY = 0.0f; //X軸回転限界値 フェアリーはそんなにマイナス見えない

        private Ixrelin.App.CameraObject m_Camera;           //!<カメラ

        //計算結果
        private Vector3 m_vPos;         //!<絶対座標
        /// <summary>
        /// Overwritten by _CalcPos from near, far and distance, so a value set directly only holds
        /// until the next update.
        /// </summary>
        public Vector3 m_vRefPos;       //!<注視点 m_fDistanceによって lerpで変動される
        public Vector3 m_vRefPosNear;   //!<注視点のnear
        public Vector3 m_vRefPosFar;    //!<注視点のfar

        //内部データ
        private Vector3 m_vRot;         //!<回転       

        /// <summary>
        /// Degree copy of m_vRot refreshed by _CalcPos; writing it has no effect on the camera.
        /// </summary>
        public Vector3 m_vRotAngle;     //!<回転(角度表記、こっちは触らない)
        public float m_fDistance;       //!<距離

        public float m_fMinDistance = MIN_DISTANCE; //近寄った距離
        public float m_fMaxDistance = MAX_DISTANCE; //遠ざかった距離

        public float m_fRotPositiveX = LIMIT_ROT_POSITIVE_X; //X回転限界値
        public float m_fRotNegativeX = LIMIT_ROT_NEGATIVE_X; //X回転限界値
        

        /// <summary>
        /// マヤカメラ
        /// </summary>
        public GuiMayaCamera(Ixrelin.App.CameraObject camera)
        {
            m_Camera = camera;
            Init();
        }


        /// <summary>
        /// 絶対座標
        /// </summary>
        public Vector3 Pos
        {
            get
            {
                return m_vPos;
            }
        }

        /// <summary>
        /// 注視点
        /// </summary>
        public Vector3 RefPos
        {
            get
            {
                return m_vRefPos;
            }
            set
            {
                m_vRefPos = value;
                // Setting RefPos makes near and far equal; each preset then sets near separately
                // so the focus moves as the camera zooms.
                RefPosNear = value;
                RefPosFar = value;
            }
        }

        /// <summary>
        /// 注視点のnear
        /// </summary>
        public Vector3 RefPosNear
        {
            get
            {
                return m_vRefPosNear;
            }
            set
            {
                m_vRefPosNear = value;
            }
        }

        /// <summary>
        /// 注視点のfar
        /// </summary>
        public Vector3 RefPosFar
        {
            get
            {
                return m_vRefPosFar;
            }
            set
            {
                m_vRefPosFar = value;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            //角度
            m_vRot = new Vector3(0, 0, 0);

            // 注視点
            SetUpChara();

            //距離
            m_fDistance = INIT_CAMERA_DISTANCE;

            // The camera object is not touched here; OnUpdate applies the position.
            _CalcPos();
        }

        public void ClearCamera()
        {
            // OnUpdate still recalculates after this but stops calling SetCamera.
            m_Camera = null;
        }

        /// <summary>
        /// 通常の値にセット
        /// </summary>
        public void SetUpChara()
        {
            m_fMinDistance = MIN_DISTANCE;
            m_fMaxDistance = MAX_DISTANCE;
            // Far ends at y 1.67 and near at 1.74, so zooming in moves the focus up slightly.
            RefPos = new Vector3(0.0f, 1.67f, 0.0f);
            RefPosNear = new Vector3(0.0f, 1.74f, 0.0f);

            m_fRotPositiveX = LIMIT_ROT_POSITIVE_X;
            m_fRotNegativeX = LIMIT_ROT_NEGATIVE_X;
        }

        /// <summary>
        /// 武器表示用の値にセット
        /// </summary>
        public void SetUpWeapon()
        {
            // Weapon range is 3.5 to 5, so the camera never comes closer than 3.5.
            m_fMinDistance = MIN_DISTANCE * 3.5f;
            m_fMaxDistance = MAX_DISTANCE_WEAPON;
            // The two-argument Vector3 leaves z at 0.
            RefPos = new Vector3(0.0f, 2.0f );
            RefPosNear = new Vector3(0.0f, 1.6f);

            m_fRotPositiveX = LIMIT_ROT_POSITIVE_X;
            m_fRotNegativeX = LIMIT_ROT_NEGATIVE_X;
        }

        /// <summary>
        /// フェアリー用の値
        /// </summary>
        public void SetUpFairy()
        {
            m_fMinDistance = MIN_DISTANCE;
            m_fMaxDistance = MAX_DISTANCE;
            RefPos = new Vector3(0.0f, 1.7f);
            RefPosNear = new Vector3(0.0f, 1.4f);

            m_fRotPositiveX = LIMIT_ROT_POSITIVE_X;
            m_fRotNegativeX = LIMIT_ROT_NEGATIVE_X_FAIRY;
        }

        /// <summary>
        /// 座標計算
        /// </summary>
        private void _CalcPos()
        {
            // Clamping here also bounds zoom accumulated by AddDeltaDistance.
            m_fDistance = Mathf.Clamp(m_fDistance, m_fMinDistance, m_fMaxDistance);

            Vector3 r = m_vRefPos;
            // E.g. character preset at distance 2.5 gives t = (2.5 - 1) / (4 - 1) = 0.5, so focus
            // y = lerp(1.74, 1.67, 0.5) = 1.705.
            float t = (m_fDistance - m_fMinDistance) / (m_fMaxDistance - m_fMinDistance);
            r = Vector3.Lerp(m_vRefPosNear, m_vRefPosFar, t);
            m_vRefPos = r;

            m_vPos = m_vRefPos;

            float _fSinRotY = Mathf.Sin(m_vRot.y);
            float _fCosRotY = Mathf.Cos(m_vRot.y);
            float _fSinRotX = Mathf.Sin(m_vRot.x);
            float _fCosRotX = Mathf.Cos(m_vRot.x);

            // With zero rotation the camera sits distance units along +z from the focus; a
            // positive x rotation raises it by distance times sin(x).
            float _fPlaneSin = _fSinRotY * _fCosRotX;
            float _fPlaneCos = _fCosRotY * _fCosRotX;
            m_vPos.x -= m_fDistance * _fPlaneSin;
            m_vPos.y += m_fDistance * _fSinRotX;
            m_vPos.z += m_fDistance * _fPlaneCos;

            m_vRotAngle = m_vRot * Mathf.Rad2Deg;
        }

        /// <summary>
        /// 回転の差分
        /// </summary>
        /// <param name="vDelta"></param>
        private void _AddDelta(Vector2 vDelta)
        {
            const float fSpeed = 0.5f;
            // Half speed in degrees: a touch delta of (10, 4) lowers yaw by 5 degrees and pitch by
            // 2.
            vDelta *= fSpeed;

            m_vRot.x -= Mathf.Deg2Rad * vDelta.y;
            m_vRot.y -= Mathf.Deg2Rad * vDelta.x;

            //X
            if (m_fRotPositiveX < m_vRot.x) {
                // Pitch is held within minus m_fRotNegativeX to plus m_fRotPositiveX.
                m_vRot.x = m_fRotPositiveX;
            }
            if (m_vRot.x < -m_fRotNegativeX) {
                m_vRot.x = -m_fRotNegativeX;
            }

            // Yaw is brought back by one full turn once it reaches plus or minus 2π.
            if (Mathf.PI * 2.0f <= m_vRot.y)
            {
                m_vRot.y -= Mathf.PI * 2.0f;
            }
            if (m_vRot.y <= -Mathf.PI * 2.0f)
            {
                m_vRot.y += Mathf.PI * 2.0f;
            }
        }

        /// <summary>
        /// 距離の差分
        /// </summary>
        /// <param name="fZoom"></param>
        public void AddDeltaDistance(float fZoom)
        {
            // No clamp here; _CalcPos clamps on the next OnUpdate.
            m_fDistance += fZoom;
        }




        //----------------------------                                                                        ----------------------------
        //内部更新
        //----------------------------                                                                        ----------------------------

        //**********************************************************************
        //!@brief 更新
        //**********************************************************************
        public void OnUpdate( bool bMouseDrag = false)
        {
            //マウスドラッグ
            if ( bMouseDrag  )
            {
                // Uses the touch UICamera is currently processing; with none, only the
                // recalculation runs.
                UICamera.MouseOrTouch touch = UICamera.currentTouch;
                if (touch != null)
                {
                    _AddDelta(touch.delta);
                }

            }

            _CalcPos();

            //カメラに適用
            if (m_Camera != null)
            {
                m_Camera.SetCamera(Pos, RefPos, 0 );
            }
        }
    }
}
