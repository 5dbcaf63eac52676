/*
 * Keeps a list of named virtual cameras ordered by layer and, once per frame, copies the first
 * camera's settings onto the application camera. CreateCamera places each camera by layer, so
 * index 0 always holds a camera of the lowest layer present. GetActiveCamera and LateUpdateEnd
 * both read that entry. A position offset set through SetCameraOffset is added in LateUpdateEnd
 * and then reset, so it lasts one frame. The constructor registers a base camera so the list
 * starts non-empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Renderer;

namespace Ixrelin.App
{
	// カメラマネージャー
	// カメラリストから特定の条件のカメラを取得して表示処理を行う
	public class CameraManager
	{
		// カメラオフセット
		private Vector3 position_offset;
		// カメラリスト
		private List<CameraObject> cameras = new List<CameraObject> ();
		// 削除対象のカメラリスト
		private List<CameraObject> deleteCameras_RemoveLayerCamera = new List<CameraObject> ();

		// コンストラクタ
		public CameraManager ()
		{
			position_offset = Vector3.zero;
			
			// Without this entry, GetActiveCamera and LateUpdateEnd would index an empty list and
			// throw.
			CreateCamera ("BaseCamera", CameraLayer.CameraLayer_BASE);
		}

		// カメラオフセットの設定
		public void SetCameraOffset (Vector3 offset)
		{
			// Consumed and reset to zero by the next LateUpdateEnd, so it must be set again every
			// frame to persist.
			position_offset = offset;
		}

		// カメラの存在チェック
		// name カメラ名
		public bool IsExistCamera (string name)
		{
			for (int i = 0; i < cameras.Count; i++) {
				CameraObject obj = cameras [i];
				if (obj.GetName () == name) {
					return true;
				}
			}
			return false;
		}
		
		// カメラの取得
		// name カメラ名
		public CameraObject GetCamera (string name)
		{
			for (int i = 0; i < cameras.Count; i++) {
				CameraObject obj = cameras [i];
				if (obj.GetName () == name) {
					return obj;
				}
			}
			return null;
		}
		
		// カメラの作成
		// name カメラ名
		// layer カメラレイヤー
		public CameraObject CreateCamera (string name, CameraLayer layer)
		{
			// Names are unique: a duplicate name returns null and leaves the list unchanged, so
			// callers must check for null.
			if (IsExistCamera (name)) {
				return null;
			}
			CameraObject new_obj = new CameraObject (name, layer);
			int insert_index = 0;
			// Stops at the first camera whose layer is >= the new one; e.g. with layers 1, 3, 3, 5
			// a new layer-3 camera goes in at index 1, ahead of both existing 3s.
			for (int i = 0; i < cameras.Count; i++) {
				CameraObject obj = cameras [i];
				if (obj.GetLayer () >= layer) {
					break;
				}
				insert_index++;
			}
			cameras.Insert (insert_index, new_obj);
			return new_obj;
		}
		
		// カメラの削除
		// name カメラ名
		public void RemoveCamera (string name)
		{
			for (int i = 0; i < cameras.Count; i++) {
				CameraObject obj = cameras [i];
				if (obj.GetName () == name) {
					// Only the first match is removed; CreateCamera keeps names unique, so there
					// is no second one.
					cameras.Remove (obj);
					break;
				}
			}
		}
		
		// 同じレイヤのカメラの削除
		// layer カメラレイヤー
		public void RemoveLayerCamera (CameraLayer layer)
		{
			deleteCameras_RemoveLayerCamera.Clear ();
			// Matches are gathered first and removed in a second pass, so the list is not changed
			// while it is being indexed.
			for (int i = 0; i < cameras.Count; i++) {
				CameraObject obj = cameras [i];
				if (obj.GetLayer () == layer) {
					deleteCameras_RemoveLayerCamera.Add (obj);
				}
			}
			for (int i = 0; i < deleteCameras_RemoveLayerCamera.Count; i++) {
				CameraObject obj = deleteCameras_RemoveLayerCamera [i];
				cameras.Remove (obj);
			}
		}
		
		// アクティブカメラの取得
		public CameraObject GetActiveCamera ()
		{
			// Returns a camera of the lowest layer, the most recently created one in that layer;
			// throws if every camera has been removed.
			CameraObject camera = cameras [0];
			return camera;
		}

		// カメラ検索
		public CameraObject Find (Predicate<CameraObject> match)
		{
			CameraObject obj = cameras.Find (match);
			return obj;
		}

		// カメラ検索
		public List<CameraObject> FindAll (Predicate<CameraObject> match)
		{
			List<CameraObject> objs = cameras.FindAll (match);
			return objs;
		}

		// アップデートの後処理
		public void LateUpdateEnd ()
		{
			// カメラ設定の反映
			CameraObject camera = cameras [0];
			// The offset applies only to position; rotation and lens values come straight from the
			// camera.
			ApplicationCamera.GetInstance ().SetPosition (position_offset + camera.position);
			ApplicationCamera.GetInstance ().SetRotation (camera.rotation);
			ApplicationCamera.GetInstance ().SetFieldOfView (camera.fieldOfView);
			ApplicationCamera.GetInstance ().SetNearClipPlane (camera.nearClipPlane);
			ApplicationCamera.GetInstance ().SetFarClipPlane (camera.farClipPlane);
			ApplicationCamera.GetInstance ().SetFNumber (camera.fNumber);
			ApplicationCamera.GetInstance ().SetPlaneInFocus (camera.planeInFocus);

			// オフセットのクリア
			position_offset = Vector3.zero;

			// While the render debug camera is enabled, the renderer cameras and depth-of-field
			// parameters are left alone, though the values above are still stored on the
			// application camera.
			if (RenderContext.GetInstance ().IsDebugEnabled () && DebugManager.GetInstance ().IsRenderDebugEnabled () && DebugManager.GetInstance ().GetRenderDebug ().IsDebugCameraEnabled ()) {
				// デバッグ中
			} else {
				// カメラの反映
				ApplicationCamera.GetInstance ().UpdateCamera (Ixrelin.Renderer.CameraManager.GetInstance ().GetDirectionCameraGameObject ());
				// Every renderer camera object receives the same application camera state.
				ApplicationCamera.GetInstance ().UpdateCamera (Ixrelin.Renderer.CameraManager.GetInstance ().GetBehindCameraGameObject ());
				ApplicationCamera.GetInstance ().UpdateCamera (Ixrelin.Renderer.CameraManager.GetInstance ().GetDepthCameraGameObject ());
				ApplicationCamera.GetInstance ().UpdateCamera (Ixrelin.Renderer.CameraManager.GetInstance ().GetViewCameraGameObject ());
				ApplicationCamera.GetInstance ().UpdateCamera (Ixrelin.Renderer.CameraManager.GetInstance ().GetEdgeCameraGameObject ());
				ApplicationCamera.GetInstance ().UpdateCamera (Ixrelin.Renderer.CameraManager.GetInstance ().GetEffectCameraGameObject ());

				// 被写界深度カメラパラメータの更新
				RenderUtility.GetInstance ().SetFNumber (ApplicationCamera.GetInstance ().GetFNumber ());
				// Read back after the SetFNumber and SetPlaneInFocus calls above, so they match
				// this frame's camera.
				RenderUtility.GetInstance ().SetPlaneInFocus (ApplicationCamera.GetInstance ().GetPlaneInFocus ());
			}

			// 経過時間の更新
			RenderUtility.GetInstance ().SetElapsedTime (RenderUtility.GetInstance ().GetElapsedTime () + Api.GetPreciseTime ());
			// Runs on every call, debug or not, adding Api.GetPreciseTime to the running total.
			RenderUtility.GetInstance ().SetElapsedTimeEnabled (true);
		}
	}
}
