using UnityEngine;

namespace Ixrelin.Scheduler
{
	// カットシーン専用のカメラ制御構造
	public struct CameraParameter
	{
		/// <summary>
		/// Radians to degrees, about 57.2958.
		/// </summary>
		private const float TO_DEGREE = 180F / Mathf.PI;

		/// <summary>
		/// EDITORでのみ使用するDEBUG用のフィールド
		/// </summary>
		public string CameraName;
		
		/// <summary>
		/// 画角水平幅
		/// （10 mm バイナリ単位は29.99ミリメートル）
		/// </summary>
		public float ApertureHorizon;

		/// <summary>
		/// 画角垂直幅(10 mm)
		/// （バイナリ単位は17.78ミリメートル）
		/// </summary>
		public float ApertureVertical;

		/// <summary>
		/// カメラ手前クリッピング距離
		/// </summary>
		public float Near;

		/// <summary>
		/// カメラ奥クリッピング距離
		/// </summary>
		public float Far;


		/// <summary>
		/// レンズの焦点距離
		/// （バイナリ単位は50.3ミリメートル）
		/// </summary>
		public float FocalLength;

		/// <summary>
		/// カメラの垂直方向を軸は視線方向を軸とした回転(-PIからPIの範囲、単位はラジアン)
		/// </summary>
		public float Roll;

		/// <summary>
		/// カメラの位置
		/// </summary>
		public Vector3 eye;

		/// <summary>
		/// カメラの見る位置 
		/// </summary>
		public Vector3 aim;

		/// <summary>
		/// カメラの上方向ベクトル
		/// </summary>
		public Vector3	up;

		/// <summary>
		/// Vertical field of view in degrees: 2·atan(ApertureVertical / (2·FocalLength)). e.g.
		/// aperture 17.78 with focal length 50.3 gives about 20.0°. A FocalLength of 0 gives 180°.
		/// </summary>
		public float Fov { get{ return TO_DEGREE * Mathf.Atan( this.ApertureVertical / ( 2.0f * this.FocalLength ) ) * 2.0f; } }
	}

	// Editor用
	[System.Serializable]
	public class CutSceneCameraParameter : MonoBehaviour
	{
		/// <summary>
		/// TRSアニメーション
		/// </summary>
		[System.Serializable]
		public class CameraAnimationCurveTRS
		{
			public string		name;		// エディタ専用
			public AnimationCurve		tx;			// X並行移動量
			public AnimationCurve		ty;			// Y並行移動量
			public AnimationCurve		tz;			// Z並行移動量
			public AnimationCurve		rx;			// X回転(ローカル座標系)
			public AnimationCurve		ry;			// Y回転(ローカル座標系)
			public AnimationCurve		rz;			// Z回転(ローカル座標系)
			public AnimationCurve		sx;			// Xスケール(ローカル座標系)
			public AnimationCurve		sy;			// Yスケール(ローカル座標系)
			public AnimationCurve		sz;			// Zスケール(ローカル座標系)

			public Vector3		GlobalTranslation { get; set; }		// デバッグ
			public Vector3		LocalTranslation { get; set; }		// デバッグ
			public Vector3		LocalRotation { get; set; }			// デバッグ
		}

		/// <summary>
		/// 位置アニメーション
		/// </summary>
		[System.Serializable]
		public class CameraAnimationCurve3D
		{
			public string		name;		// エディタ専用
			public AnimationCurve		tx;			// X並行移動量
			public AnimationCurve		ty;			// Y並行移動量
			public AnimationCurve		tz;			// Z並行移動量

			public Vector3		GlobalTranslation { get; set; }		// デバッグ
			public Vector3		LocalTranslation { get; set; }		// デバッグ
		}

		/// <summary>
		/// スライダーアニメーション
		/// </summary>
		[System.Serializable]
		public class CameraAnimationCurve
		{
			public string		name;		// エディタ専用
			public AnimationCurve		tx;			// X並行移動量
		}

		// パラメータ
		/// <summary>
		/// カメラ名
		/// </summary>
		public string		CameraName;

		/// <summary>
		/// 開始時間
		/// </summary>
		public float		StartTime;		

		/// <summary>
		/// 終了時間
		/// </summary>
		public float		EndTime;		

		/// <summary>
		/// フレームレート
		/// </summary>
		public float		Framerate;		

		/// <summary>
		/// ループフラグ
		/// </summary>
		public bool			LoopType;		
	
		/// <summary>
		/// 画角水平幅
		/// （10 mm バイナリ単位は29.99ミリメートル）
		/// </summary>
		public float		ApertureHorizon;

		/// <summary>
		/// 画角垂直幅(10 mm)
		/// （バイナリ単位は17.78ミリメートル）
		/// </summary>
		public float		ApertureVertical;

		/// <summary>
		/// カメラ手前クリッピング距離
		/// </summary>
		public float		Near;

		/// <summary>
		/// カメラ奥クリッピング距離
		/// </summary>
		public float		Far;


		/// <summary>
		/// カメラ興味点ノードの時系列カーブ
		/// </summary>
		public CameraAnimationCurve3D	interest;
		
		/// <summary>
		/// レンズの焦点距離の時系列カーブ
		/// （バイナリ単位は50.3ミリメートル）
		/// </summary>
		public CameraAnimationCurve		focalLength;

		/// <summary>
		/// カメラの垂直方向を軸は視線方向を軸とした回転
		/// （度数法のデグリー単位として、-180度から180度の値）
		/// </summary>
		public CameraAnimationCurve		roll;
		
		/// <summary>
		/// カメラの親ノードの時系列カーブ配列
		/// （親が無いときは、配列の長さが0になる）
		/// </summary>
		public CameraAnimationCurveTRS[]	roots;
		
		/// <summary>
		/// カメラ移動ノードの時系列カーブ配列
		/// （移動ノードが無いときは、配列の長さが0になる）
		/// </summary>
		public CameraAnimationCurve3D[]	moves;

		/// <summary>
		/// カメラ方向ノードの時系列カーブ配列
		/// （方向ノードが無いときは、配列の長さが0になる）
		/// </summary>
		public CameraAnimationCurve3D[]	ups;

		/// <summary>
		/// カメラ興味点ノードの時系列カーブ配列
		/// （方向ノードが無いときは、配列の長さが0になる）
		/// </summary>
		public CameraAnimationCurve3D[]	aims;

		public float LastUpdateFrame { get; set; }		// デバッグ
		public Vector3 LastUpVector { get; set; }		// デバッグ
		public float LastRoll { get; set; }				// デバッグ

		/// <summary>
		/// 各時刻での画角の評価
		/// </summary>
		/// <param name="deltaSec">開始時刻からの経過秒数</param>
		/// <param name="param">評価値</param>
		public void GetCameraParam( float deltaSec, out CameraParameter param )
		{
			// Seconds are converted to frames, e.g. 2 s at 30 fps gives frame 60.
			GetCameraParamByFrame( deltaSec * this.Framerate, out param );
		}

		/// <summary>
		/// 各時刻での画角の評価
		/// </summary>
		/// <param name="deltaFrame">開始時刻からの経過フレーム</param>
		/// <param name="param">評価値</param>
		public void GetCameraParamByFrame( float deltaFrame, out CameraParameter param )
		{
			// 指定時刻を作る
			float targetFrame = StartTime + deltaFrame;
			// Curves are sampled at StartTime plus the offset, so StartTime is in frames, not
			// seconds.
			this.LastUpdateFrame = targetFrame;

			// 指定時刻での評価を行う

			// 親ノードの座標系を求める
			Matrix4x4 mtx = Matrix4x4.identity;
			// roots must not be null; an empty array leaves the parent matrix as identity.
			for (int ir = 0; ir < this.roots.Length; ++ir) {
				// 親ノードのアニメーション曲線を取り出す
				CameraAnimationCurveTRS root = this.roots[ir];
				// アニメーション曲線を評価することで、指定時刻での
				// 平行移動、回転、拡大縮小の値を得る
				// 並行移動成分
				float root_tx = root.tx.Evaluate(targetFrame);
				float root_ty = root.ty.Evaluate(targetFrame);
				float root_tz = root.tz.Evaluate(targetFrame);
				Vector3 root_t = new Vector3(root_tx, root_ty, root_tz);
				// 回転成分
				float root_rx = root.rx.Evaluate(targetFrame);
				float root_ry = root.ry.Evaluate(targetFrame);
				float root_rz = root.rz.Evaluate(targetFrame);
				// Euler angles in degrees, applied as X first, then Y, then Z.
				Quaternion root_r = Quaternion.AngleAxis(root_rz, Vector3.forward) *
									Quaternion.AngleAxis(root_ry, Vector3.up) *
									Quaternion.AngleAxis(root_rx, Vector3.right);
				// 拡大縮小
				// スケールがゼロならば１としておく
				float root_sx = root.sx == null || root.sx.length == 0 ? 1 : root.sx.Evaluate(targetFrame);
				float root_sy = root.sy == null || root.sy.length == 0 ? 1 : root.sy.Evaluate(targetFrame);
				float root_sz = root.sz == null || root.sz.length == 0 ? 1 : root.sz.Evaluate(targetFrame);
				Vector3 root_s = new Vector3(root_sx, root_sy, root_sz);

				// 得られた変換行列を掛け合わせて行列を更新する
				mtx = mtx * Matrix4x4.TRS( root_t, root_r, root_s );

				// デバッグ用の値を更新
				root.GlobalTranslation = mtx.GetColumn(3);
				root.LocalTranslation = root_t;
				root.LocalRotation = new Vector3( root_rx, root_ry, root_rz );
			}
			// Both the aim chain and the move chain start from the root matrix.
			Matrix4x4 mtx_root = mtx;

			// カメラの視線ノードの座標系を求める
			for (int ia = 0; ia < this.aims.Length; ++ia) {
				// 視線ノードのアニメーション曲線を取り出す
				CameraAnimationCurve3D aimNode = this.aims[ia];
				// 並行移動成分
				float aim_tx = aimNode.tx.Evaluate(targetFrame);
				float aim_ty = aimNode.ty.Evaluate(targetFrame);
				float aim_tz = aimNode.tz.Evaluate(targetFrame);
				Vector3 aim_t = new Vector3(aim_tx, aim_ty, aim_tz);
				// 親行列を掛け合わせて行列を更新する
				mtx = mtx * Matrix4x4.TRS( aim_t, Quaternion.identity, Vector3.one );

				// デバッグ用の値を更新
				aimNode.GlobalTranslation = mtx.GetColumn(3);
				aimNode.LocalTranslation = aim_t;
			}
			Matrix4x4 mtx_aim = mtx;

			// カメラ移動ノードの座標系を求める
			mtx = mtx_root;
			for ( int im = 0; im < this.moves.Length; ++im) {
				// 移動ノードのアニメーション曲線を取り出す
				CameraAnimationCurve3D moveNode = this.moves[im];
				// 並行移動成分
				float move_tx = moveNode.tx.Evaluate(targetFrame);
				float move_ty = moveNode.ty.Evaluate(targetFrame);
				float move_tz = moveNode.tz.Evaluate(targetFrame);
				Vector3 move_t = new Vector3(move_tx, move_ty, move_tz);
				// 親行列を掛け合わせて行列を更新する
				mtx = mtx * Matrix4x4.TRS( move_t, Quaternion.identity, Vector3.one );

				// デバッグ用の値を更新
				moveNode.GlobalTranslation = mtx.GetColumn(3);
				moveNode.LocalTranslation = move_t;
			}
			// The up chain continues from the eye, so up nodes are offsets from the camera
			// position.
			Matrix4x4 mtx_move = mtx;

			// カメラ方向ノードの座標系を求める
			for ( int iu = 0; iu < this.ups.Length; ++iu) {
				// 用方向ノードのアニメーション曲線を取り出す
				CameraAnimationCurve3D upNode = this.ups[iu];
				// 並行移動成分
				float up_tx = upNode.tx.Evaluate(targetFrame);
				float up_ty = upNode.ty.Evaluate(targetFrame);
				float up_tz = upNode.tz.Evaluate(targetFrame);
				Vector3 up_t = new Vector3(up_tx, up_ty, up_tz);
				// 親行列を掛け合わせてカメラ軸の座標系の行列を更新する
				mtx = mtx * Matrix4x4.TRS( up_t, Quaternion.identity, Vector3.one );

				// デバッグ用の値を更新
				upNode.GlobalTranslation = mtx.GetColumn(3);
				upNode.LocalTranslation = up_t;
			}

			// 結果を保存しておく
			// カメラ方向は最後のupノードによって決まる
			this.LastUpVector = new Vector3(-(mtx.m03 - mtx_move.m03), mtx.m13 - mtx_move.m13, mtx.m23 - mtx_move.m23).normalized;
			// カメラ回転を補正値として算出する
			this.LastRoll = roll.tx.Evaluate(targetFrame);

			// 指定時刻において、各パラメータの値を以下の通り取り出します。
			// カメラパラメータの値を計算
			param.CameraName = this.CameraName;

			param.ApertureHorizon = this.ApertureHorizon;
			param.ApertureVertical = this.ApertureVertical;

			param.Near = this.Near;
			param.Far = this.Far;
			
			param.FocalLength = focalLength.tx.Evaluate(targetFrame);

			param.Roll = this.LastRoll;
			// カメラ座標
			param.eye = new Vector3(-mtx_move.m03, mtx_move.m13, mtx_move.m23);
			// カメラの興味点座標
			param.aim = new Vector3(-mtx_aim.m03, mtx_aim.m13, mtx_aim.m23);
			// カメラの上方向ベクトルは計算で求められる
			param.up = this.LastUpVector;
		}
	}
}
