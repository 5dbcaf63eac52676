/*
 * Builds name-keyed lookup tables from the cameras, motion clips and animation clips assigned in
 * the inspector, and answers lookups against them. InitResources must run before any Find method,
 * because the Find methods read only the dictionaries and never the arrays. ClearResources empties
 * all three tables, and CutScenePackManager calls these two methods when a pack is registered and
 * removed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Scheduler
{
	// カットシーンリソーススクリプトコンポーネント
	public class CutScenePack : MonoBehaviour
	{
		/// <summary>
		/// Keyed by GameObject name; the first object with a given name is kept and any later
		/// duplicate is only logged.
		/// </summary>
		Dictionary<string, GameObject>		camCollection = new Dictionary<string, GameObject>();		// カメラパラメータオブジェクト
		Dictionary<string, AnimationClip>	motCollection = new Dictionary<string, AnimationClip>();	// モーションリソース
		Dictionary<string, AnimationClip>	aniCollection = new Dictionary<string, AnimationClip>();	// 小物アニメなどエフェクトパラメータリソース

		public GameObject[]		Camera;			// カメラパラメータオブジェクト列
		public AnimationClip[]	Motion;			// モーションリソース列
		public AnimationClip[]	Animation;		// 小物アニメなどエフェクトパラメータリソース列

		public void InitResources()
		{
			foreach ( var camera in this.Camera ) {
				var name = camera.name;
				if ( !camCollection.ContainsKey(name) ) {
					camCollection.Add( name, camera );
				}
				else {
					// The message text is built only when MainLoop.IsTTY() returns true; otherwise
					// an empty string goes to the logger.
					Ixrelin.Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : string.Format("CutScenePack:Cameraリソース二重登録！{0}", name) );
				}
			}
			foreach ( var motion in this.Motion ) {
				// Unity's bool conversion of an Object is false for null or destroyed clips, so
				// empty array slots are skipped.
				if ( motion == false ) continue;
				var name = motion.name;
				if ( !motCollection.ContainsKey(name) ) {
					motCollection.Add( name, motion );
				}
				else {
					Ixrelin.Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : string.Format("CutScenePack:Motionリソース二重登録！{0}", name) );
				}
			}
			// A null Animation array stops here, after cameras and motions are registered, and
			// leaves the animation table as it is.
			if ( Animation == null ) return;
			if ( aniCollection == null ) aniCollection = new Dictionary<string, AnimationClip>();
			foreach ( var animation in this.Animation ) {
				if ( animation == false ) continue;
				var name = animation.name;
				if ( !aniCollection.ContainsKey(name) ) {
					aniCollection.Add( name, animation );
				}
				else {
					Ixrelin.Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : string.Format("CutScenePack:Animationリソース二重登録！{0}", name) );
				}
			}
		}
		
		public void ClearResources()
		{
			camCollection.Clear();
			motCollection.Clear();
			aniCollection.Clear();
		}

		public GameObject FindResourceNode( string name )
		{
			GameObject camera;
			if ( camCollection.TryGetValue( name, out camera ) ) {
				return camera;
			}
			return null;
		}

		public CutSceneCameraParameter FindCameraResource( string name )
		{
			GameObject camera;
			if ( camCollection.TryGetValue( name, out camera ) ) {
				// Returns null both for an unknown name and for a stored object that has no
				// CutSceneCameraParameter component.
				return camera.GetComponent<CutSceneCameraParameter>();
			}
			return null;
		}

		public AnimationClip FindMotionResource( string name )
		{
			AnimationClip motion;
			if ( motCollection.TryGetValue( name, out motion ) ) {
				return motion;
			}
			return null;
		}

		public AnimationClip FindAnimationResource( string name )
		{
			AnimationClip animation;
			if ( aniCollection.TryGetValue( name, out animation ) ) {
				return animation;
			}
			return null;
		}
	}
}
