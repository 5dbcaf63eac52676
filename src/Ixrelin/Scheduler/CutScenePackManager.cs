/*
 * Registry, reached through the static Instance, that files each loaded resource into a table
 * chosen by the component it carries: cut-scene pack, effect pack or sound pack. A plain prefab is
 * instantiated and its copy is stored instead. The create and remove callbacks share one (name,
 * resource, tag) shape and are meant to be called in pairs under the same name; the unload clips
 * call the remove side before unloading a bundle. Camera, motion and animation lookups search
 * every registered CutScenePack, and a queue of light resource names feeds one light instance at a
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixrelin.Loader;
using Ixrelin.App;

namespace Ixrelin.Scheduler
{
	public class CutScenePackManager
	{
		public static CutScenePackManager Instance = new CutScenePackManager();

		Dictionary<string, CutScenePack>						packCollection = new Dictionary<string, CutScenePack>();			// カットシーンイベントパック
		Dictionary<string, Loader.PrefabResourceComponent>		vfxPackCollection = new Dictionary<string, Loader.PrefabResourceComponent>();		// エフェクトパック
		Dictionary<string, Loader.ByteResourceComponent>		sndPackCollection = new Dictionary<string, Loader.ByteResourceComponent>();			// サウンドパック

		/// <summary>
		/// Set only by the creation callback in CreateLightInstance and cleared only by the private
		/// RemoveLightInstance, so it is null whenever no light instance is bound.
		/// </summary>
		string		lightInstanceName;													// 演出用ライトインスタンス
		Queue<string>							lightNameQueue = new Queue<string>();	// ライト名キュー
		/// <summary>
		/// Holds the instantiated copies of plain prefabs, not the loaded assets, keyed by resource
		/// name.
		/// </summary>
		Dictionary<string, GameObject>	prefabCollection = new Dictionary<string, GameObject>();


		public void CreateCutScenePackCallback( string name, Object resource, object tag )
		{
			if ( resource == null ) return;

			// Component checks run in a fixed order and the first match returns, so an object with
			// both a CutScenePack and a PrefabResourceComponent is filed only as a cut-scene pack.
			var pack = (resource as GameObject).GetComponent<CutScenePack>();
			if ( pack != null ) {
				// InitResources runs before the duplicate check, so a second registration under a
				// taken name still fills that pack's tables while the dictionary keeps the first
				// pack.
				pack.InitResources();
				if ( !packCollection.ContainsKey(name) ) {
					packCollection.Add( name, pack );
				}
				else {
					Ixrelin.Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : string.Format("CutPackは既に登録済みです{0}", name) );
				}
				return;
			}
			var ves = (resource as GameObject).GetComponent<PrefabResourceComponent>();
			if ( ves != null ) {
				if ( !vfxPackCollection.ContainsKey(name) ) {
					vfxPackCollection.Add( name, ves );
				}
				else {
					Ixrelin.Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : string.Format("VfxPackは既に登録済みです{0}", name) );
				}
				return;
			}
			var byt = (resource as GameObject).GetComponent<ByteResourceComponent>();
			if ( byt != null ) {
				if ( !sndPackCollection.ContainsKey(name) ) {
					sndPackCollection.Add( name, byt );
				}
				else {
					Ixrelin.Debug.Api.ConsoleLog( !MainLoop.IsTTY() ? string.Empty : string.Format("SndPackは既に登録済みです{0}", name) );
				}
				return;
			}

			var obj = resource as GameObject;
			if( obj != null )
			{
				if( !prefabCollection.ContainsKey( name ) )
				{
					// Each name gets one scene instance; a repeated name neither instantiates
					// again nor logs.
					GameObject instance = GameObject.Instantiate(obj );
					prefabCollection.Add( name, instance );
				}
			}
		}
		
		public void RemoveCutScenePackCallback( string name, Object resource, object tag )
		{
			if ( resource == null ) return;

			var pack = (resource as GameObject).GetComponent<CutScenePack>();
			if ( pack != null ) {
				if ( packCollection.ContainsKey(name) ) {
					packCollection.Remove( name );
				}
				else {
					Ixrelin.Debug.Api.ConsoleLogError( !MainLoop.IsTTY() ? string.Empty : string.Format("CutPackは未登録です{0}", name) );
				}

				pack.ClearResources();
				return;
			}

			var ves = (resource as GameObject).GetComponent<PrefabResourceComponent>();
			if ( ves != null ) {
				if ( vfxPackCollection.ContainsKey(name) ) {
					vfxPackCollection.Remove( name );
				}
				else {
					Ixrelin.Debug.Api.ConsoleLogError( !MainLoop.IsTTY() ? string.Empty : string.Format("VfxPackは未登録です{0}", name) );
				}
				return;
			}
			
			// Sound packs are removed without logging when absent. The prefab branch below is
			// reached only when the object has no ByteResourceComponent, and it destroys the
			// stored instance rather than the asset.
			var byt = (resource as GameObject).GetComponent<ByteResourceComponent>();
			if ( byt != null ) {
				if ( sndPackCollection.ContainsKey(name) ) {
					sndPackCollection.Remove( name );
				}
			}
			else if ( prefabCollection.ContainsKey( name ) ) {
				var prefab = prefabCollection[ name ];
				prefabCollection.Remove( name );
				Object.Destroy( prefab );
				prefab = null;
			}
		}

		public GameObject FindEventPack( string name )
		{
			// Searches cut-scene, effect and sound packs in that order; prefab instances are not
			// searched.
			if ( packCollection.ContainsKey( name ) ) {
				return packCollection[name].gameObject;
			}
			if ( vfxPackCollection.ContainsKey( name ) ) {
				return vfxPackCollection[name].gameObject;
			}
			if ( sndPackCollection.ContainsKey( name ) ) {
				return sndPackCollection[name].gameObject;
			}
			return null;
		}

		public CutSceneCameraParameter FindCameraResource( string name )
		{
			CutSceneCameraParameter camera;
			// Returns the first match in the dictionary's enumeration order, so this code does not
			// fix which pack wins when two packs hold the same name.
			foreach( var pair_name_pack in packCollection ) {
				camera = pair_name_pack.Value.FindCameraResource(name);
				if ( camera != null ) {
					return camera;
				}
			}
			return null;
		}

		public AnimationClip FindMotionResource( string name )
		{
			AnimationClip motion;
			foreach( var pair_name_pack in packCollection ) {
				motion = pair_name_pack.Value.FindMotionResource(name);
				if ( motion != null ) {
					return motion;
				}
			}
			return null;
		}

		public AnimationClip FindAnimationResource( string name )
		{
			AnimationClip animation;
			foreach( var pair_name_pack in packCollection ) {
				animation = pair_name_pack.Value.FindAnimationResource(name);
				if ( animation != null ) {
					return animation;
				}
			}
			return null;
		}

		// ライト名追加
		public void AddLightName( string name )
		{
			lightNameQueue.Enqueue( name );
		}

		// ライトインスタンス作成
		public string CreateLightInstance()
		{
			// With an empty queue, returns null and leaves the current light untouched.
			if ( lightNameQueue.Count == 0 ) {
				return null;
			}

			// Only a light whose creation callback has already stored its name is removed before
			// the next one is requested.
			if ( lightInstanceName != null ) {
				RemoveLightInstance();
			}
	
			string lightName = lightNameQueue.Dequeue();
			GameInstanceManager.CreateInstanceArg arg = new GameInstanceManager.CreateInstanceArg();
			arg.resource = lightName;
			arg.callback  = delegate( string name, Object _a, object _b ) {
				// ライトインスタンス紐付け
				lightInstanceName = name;
			};

			App.Api.CreateSystemInstanceCommand( lightName, arg );

			return lightName;
		}


		// ライトインスタンス消去
		public void RemoveLightInstance( string name )
		{
			if ( name != null ) {
				// Any name that does not match the bound light, including any name while none is
				// bound, is ignored.
				if ( lightInstanceName == name ) {
					RemoveLightInstance();
				}
			}
		}

		static GameInstanceManager.CreateInstanceCallBack	ve = null;

		// ライトインスタンス消去
		private void RemoveLightInstance()
		{
			GameInstanceManager.RemoveInstanceArg arg = new GameInstanceManager.RemoveInstanceArg();
			// Once removal calls back, the system resource under the removed instance's name is
			// unloaded.
			arg.callback = delegate( string name, Object _a, object _b ) {
				Loader.Api.UnloadSystemResource( 0, name, null );
			};
			
			App.Api.RemoveSystemInstanceCommand( lightInstanceName, arg );
			lightInstanceName = null;
		}

		public GameObject GetPrefabInstance( string prefabName ){
			GameObject result = null;
			prefabCollection.TryGetValue( prefabName, out result );
			return result;
		}

		public void RemoveAllPrefabInstance()
		{
			// The table is cleared only after the loop, because removing Dictionary entries while
			// enumerating it throws.
			foreach( var prefabPair in prefabCollection ) {
				Object.Destroy( prefabPair.Value );

				Loader.Api.UnloadSystemResource( 0, prefabPair.Key, null );
			}
			prefabCollection.Clear();
		}

		/// <summary>
		/// UnloadClip maps these pack names to dedicated unload paths; any other PackName takes the
		/// generic system-resource path.
		/// </summary>
		internal const string EFFECT_PACK_NAME	= "effect";
		internal const string SOUND_PACK_NAME	= "sound";
		internal const string TEXT_PACK_NAME	= "text";
		internal const string VOICE_PACK_NAME	= "voice";
	}
}
