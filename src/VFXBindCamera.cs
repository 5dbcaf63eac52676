/*
 * Keeps an object pinned to the effect camera. The local pose captured at Start is treated as an
 * offset in camera space, and every LateUpdate places the object there, turns it to face the
 * camera and applies the captured rotation on top. Nothing moves while the effect manager has no
 * effect camera.
 */
using UnityEngine;
using Ixrelin.Effect;

public class VFXBindCamera : MonoBehaviour {


	private Vector3 m_vOriginalPos;
	private Quaternion m_vOriginalQuat;

	void Start() 
	{
		m_vOriginalPos = gameObject.transform.localPosition;
		// Unity camera space looks down negative z, so negating z puts a positive local z in front
		// of the camera: localPosition (0, 0, 2) becomes camera-space (0, 0, -2), two units ahead.
		m_vOriginalPos.z = -m_vOriginalPos.z;	// 前後反転

		m_vOriginalQuat = gameObject.transform.localRotation;
	}
	/// <summary>
	/// LateUpdate runs after every Update, so camera movement done in Update this frame is already
	/// included.
	/// </summary>
	void LateUpdate()
	{
		Camera	Camera = EffectManager.Instance.EffectCamera;
		if( Camera==null ) return;

		Matrix4x4 vCMatrix = EffectManager.Instance.EffectCamera.cameraToWorldMatrix;	// カメラのワールド行列計算
		gameObject.transform.position = vCMatrix.MultiplyPoint( m_vOriginalPos );

		gameObject.transform.LookAt( Camera.transform, Camera.transform.rotation * Vector3.up ); 	// カメラのほうを向く		
		// Multiplying on the right applies the captured rotation in the object's own frame after
		// it faces the camera.
		gameObject.transform.rotation = gameObject.transform.rotation * m_vOriginalQuat;
	}
}
