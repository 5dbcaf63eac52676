/*
 * Keeps one registry per instance kind (character, GUI, background, system, sound, effect) of
 * named objects cloned from asset-bundle prefabs, reached through the static Instance.
 * CreateInstance looks the resource up in that kind's loader, optionally picks a sub-prefab,
 * clones it, names the clone, runs the caller's callback and then records it. RemoveInstance runs
 * an optional callback, unregisters and destroys, while FindGameObject and GetGameObjectCount read
 * the same dictionaries. A create request for a name already registered in that kind is dropped,
 * except for effects whose stored object has been destroyed.
 */
using System;
using Ixrelin.Loader;
using Ixrelin.Debug;
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.DataSheet;

namespace Ixrelin.App {

	//インスタンスの管理クラス
	public class GameInstanceManager {
		/// <summary>
		/// Built with the class, and its constructor creates a GameObject, so the class must first
		/// be touched where Unity allows scene objects to be created.
		/// </summary>
		public static GameInstanceManager Instance = new GameInstanceManager();

		public GameInstanceManager() {
			debugObjects = new GameObject("DebugObjects");
		}
		private GameObject debugObjects;


		//インスタンスタイプ
		public enum InstacneType {
			/// <summary>
			/// These values index InstanceTypeName, so their order must match that table.
			/// </summary>
			InstacneType_Chr,
			InstacneType_Gui,
			InstacneType_Bg,
			InstacneType_System,
			InstacneType_Sound,
			InstacneType_Effect,
		};

		//インスタンスタイプタイプ名テーブル
		private string[] InstanceTypeName = {
			"Chr",
			"Gui",
			"Bg",
			"System",
			"Sound",
			"Effect"
		};

		public string getInstanceTypeName( InstacneType type ) {
			// The enum's ordinal picks the entry, e.g. InstacneType_Bg is 2 and gives "Bg"; a
			// value outside 0-5 throws IndexOutOfRangeException.
			return InstanceTypeName[ (int)type ];
		}

		//生成されてるキャラクターGameObject名を取得
		public string[] GetDebugChrKeys() {
			// The keys are copied into a new array, so the caller gets a snapshot that later
			// creates or removes do not change; the other key getters below work the same way.
			string[] keys = new string[ ChrCollection.Count ];
			ChrCollection.Keys.CopyTo( keys, 0 );
			return keys;
		}
		//生成されてるエフェクトGameObject名を取得
		public string[] GetDebugEffectKeys() {
			// May include names whose effect objects were destroyed but not yet pruned by a later
			// effect create.
			string[] keys = new string[ EffectCollection.Count ];
			EffectCollection.Keys.CopyTo( keys, 0 );
			return keys;
		}
		//生成されてるGuiGameObject名を取得
		public string[] GetDebugGuiKeys() {
			string[] keys = new string[ GuiCollection.Count ];
			GuiCollection.Keys.CopyTo( keys, 0 );
			return keys;
		}
		//生成されてるBgGameObject名を取得
		public string[] GetDebugBgKeys() {
			string[] keys = new string[ BgCollection.Count ];
			BgCollection.Keys.CopyTo( keys, 0 );
			return keys;
		}
		//生成されてるSystemGameObject名を取得
		public string[] GetDebugSystemKeys() {
			string[] keys = new string[ SystemCollection.Count ];
			SystemCollection.Keys.CopyTo( keys, 0 );
			return keys;
		}
		//生成されてるSoundGameObject名を取得
		public string[] GetDebugSoundKeys() {
			string[] keys = new string[ SoundCollection.Count ];
			SoundCollection.Keys.CopyTo( keys, 0 );
			return keys;
		}

		//インスタンス生成コールバック引数
		public class CreateInstanceArg : IDisposable {
			public string resource;
			/// <summary>
			/// Empty makes GetResource return the bundle's main prefab; any other value picks a
			/// named prefab through that prefab's PrefabResourceComponent.
			/// </summary>
			public string sub_resource = string.Empty;
			/// <summary>
			/// Called after the clone is named but before it is stored, so FindGameObject cannot
			/// see the new object from inside the callback.
			/// </summary>
			public CreateInstanceCallBack callback;
			public System.Object callbacktag;

			/// <summary>
			/// Has no body; CreateInstance calls it on each path of each case, so anything added
			/// here runs once per request.
			/// </summary>
			public void Dispose() {

			}
		};

		//インスタンス削除コールバック引数
		public class RemoveInstanceArg : IDisposable {
			public CreateInstanceCallBack callback;
			public System.Object callbacktag;

			public void Dispose() {

			}
		};

		public delegate void CreateInstanceCallBack( string name, UnityEngine.Object instance, System.Object tag );

		//生成
		public void delegateCreateDebugObject( string name, UnityEngine.Object instance, System.Object tag ) {
			// Matches CreateInstanceCallBack, so it can be passed as a create callback to put the
			// clone under DebugObjects. The instance must be a GameObject; position is set in
			// world space, while rotation and scale are local to the new parent.
			GameObject go = instance as GameObject;
			go.transform.parent = debugObjects.transform;
			go.transform.position = new Vector3( 0, 0, 0 );
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = new Vector3( 1, 1, 1 );
		}

		//リソース取得
		private GameObject GetResource( GameObject mainResource, string subName ) {
			// A non-empty sub name requires the main prefab to carry a PrefabResourceComponent
			// that resolves it.
			if( subName == string.Empty ) {
				return mainResource;
			}
			Ixrelin.Loader.PrefabResourceComponent component = mainResource.GetComponent<Ixrelin.Loader.PrefabResourceComponent>();
			return component.GetResource( subName );
		}

		//インスタンス生成
		public void CreateInstance( InstacneType type, string name, System.Object tag ) {
			switch( type ) {
				case InstacneType.InstacneType_Chr:
					// In every case, tag must be a CreateInstanceArg; any other object makes the
					// cast yield null and the member access throws.
					CreateInstanceArg arg0 = tag as CreateInstanceArg;
					// Characters take two lookups: the resource must exist in specLoader, then the
					// UnitSheet2 record for the same name supplies, through GetText01, the bundle
					// name looked up in chrLoader.
					if( AssetBundleManager.Instance.specLoader.getResource( arg0.resource ) == null ) {
						Ixrelin.Debug.Api.ConsoleLogError( MainLoop.IsTTY() ? "not exist spec: error(" + arg0.resource + ")" : string.Empty );
						arg0.Dispose();
						break;
					}
					UnitSheet2.UnitRecord spec = UnitSheet2.Find(arg0.resource);
					AssetBundleManager.assetBundleInfo info = AssetBundleManager.Instance.chrLoader.getResource( spec.GetText01() );
					// A missing bundle or a name already registered creates nothing and logs
					// nothing.
					if( info != null && !ChrCollection.ContainsKey( name ) ) {
						GameObject resourceGameObject = GetResource( info.mainAsset as GameObject, arg0.sub_resource );
						// Only this kind passes an explicit origin position and identity rotation
						// to Instantiate.
						UnityEngine.Object instance = GameObject.Instantiate( (UnityEngine.Object)resourceGameObject, new Vector3( 0, 0, 0 ), Quaternion.identity );
						instance.name = name;
						if( arg0.callback != null ) {
							arg0.callback( name, instance, arg0.callbacktag );
						}
						ChrCollection.Add( name, instance );
					}
					else {
					}
					arg0.Dispose();
					break;

				case InstacneType.InstacneType_Effect:
					CreateInstanceArg arg1 = tag as CreateInstanceArg;
					AssetBundleManager.assetBundleInfo info1 = AssetBundleManager.Instance.effectLoader.getResource( arg1.resource );
					// A name is accepted when absent or when its stored object compares equal to
					// null, as Unity reports for destroyed objects, so an effect that destroyed
					// itself can be recreated under the same name.
					if( info1 != null && ( !EffectCollection.ContainsKey( name ) || EffectCollection[ name ] == null ) ) {
						List<string> removes = new List<string>();
						// Drops every null-valued entry, including the one for this name, so the
						// Add below does not throw on a reused name.
						var en = EffectCollection.GetEnumerator();
						while( en.MoveNext() ) {
							if( en.Current.Value == null ) {
								removes.Add( en.Current.Key );
							}
						}
						for( int i = 0 ; i < removes.Count ; i++ ) {
							EffectCollection.Remove( removes[ i ] );
						}
						GameObject resourceGameObject = GetResource( info1.mainAsset as GameObject, arg1.sub_resource );
						UnityEngine.Object instance = GameObject.Instantiate<GameObject>( resourceGameObject );
						instance.name = name;
						if( arg1.callback != null ) {
							arg1.callback( name, instance, arg1.callbacktag );
						}
						EffectCollection.Add( name, instance );
					}
					else {
					}
					arg1.Dispose();
					break;

				case InstacneType.InstacneType_Gui:
					CreateInstanceArg arg2 = tag as CreateInstanceArg;
					AssetBundleManager.assetBundleInfo info2 = AssetBundleManager.Instance.guiLoader.getResource( arg2.resource );
					if( info2 != null && !GuiCollection.ContainsKey( name ) ) {
						GameObject resourceGameObject = GetResource( info2.mainAsset as GameObject, arg2.sub_resource );
						UnityEngine.Object instance = GameObject.Instantiate<GameObject>( resourceGameObject );
						instance.name = name;
						if( arg2.callback != null ) {
							arg2.callback( name, instance, arg2.callbacktag );
						}
						GuiCollection.Add( name, instance );
					}
					else {
					}
					arg2.Dispose();
					break;

				case InstacneType.InstacneType_Bg:
					CreateInstanceArg arg3 = tag as CreateInstanceArg;
					AssetBundleManager.assetBundleInfo info3 = AssetBundleManager.Instance.bgLoader.getResource( arg3.resource );
					if( info3 != null && !BgCollection.ContainsKey( name ) ) {
						GameObject resourceGameObject = GetResource( info3.mainAsset as GameObject, arg3.sub_resource );
						UnityEngine.Object instance = GameObject.Instantiate<GameObject>( resourceGameObject );
						instance.name = name;
						if( arg3.callback != null ) {
							arg3.callback( name, instance, arg3.callbacktag );
						}
						BgCollection.Add( name, instance );
					}
					else {
					}
					arg3.Dispose();
					break;

				case InstacneType.InstacneType_System:
					CreateInstanceArg arg4 = tag as CreateInstanceArg;
					AssetBundleManager.assetBundleInfo info4 = AssetBundleManager.Instance.systemLoader.getResource( arg4.resource );
					if( info4 != null && !SystemCollection.ContainsKey( name ) ) {
						GameObject resourceGameObject = GetResource( info4.mainAsset as GameObject, arg4.sub_resource );
						UnityEngine.Object instance = GameObject.Instantiate<GameObject>( resourceGameObject );
						instance.name = name;
						if( arg4.callback != null ) {
							arg4.callback( name, instance, arg4.callbacktag );
						}
						SystemCollection.Add( name, instance );
					}
					else {
						// System is the only kind that logs a failed create; the message text is
						// built only when MainLoop.IsTTY() is true.
						Ixrelin.Debug.Api.ConsoleLogError( MainLoop.IsTTY() ? "create instance: error(" + Api.GetInstanceTypeName(type) + ") " + name : string.Empty );
					}
					arg4.Dispose();
					break;

				case InstacneType.InstacneType_Sound:
					CreateInstanceArg arg5 = tag as CreateInstanceArg;
					AssetBundleManager.assetBundleInfo info5 = AssetBundleManager.Instance.soundLoader.getResource( arg5.resource );
					if( info5 != null && !SoundCollection.ContainsKey( name ) ) {
						GameObject resourceGameObject = GetResource( info5.mainAsset as GameObject, arg5.sub_resource );
						// The clone comes from the object GameObjectPackManager returns for
						// "SoundObject"; the bundle lookup still decides whether anything is
						// created.
						UnityEngine.Object instance = GameObject.Instantiate<GameObject>( GameObjectPackManager.GetGameObject( "SoundObject" ) );
						instance.name = name;
						if( arg5.callback != null ) {
							arg5.callback( name, instance, arg5.callbacktag );
						}
						SoundCollection.Add( name, instance );
					}
					else {
					}
					arg5.Dispose();
					break;
			}
		}

		//インスタンス削除コールバック
		public delegate void RemoveInstanceCallBack( string name, UnityEngine.Object instance, System.Object tag );

		//インスタンス削除
		public void RemoveInstance( InstacneType type, string name, System.Object tag ) {
			UnityEngine.Object dest;
			switch( type ) {
				case InstacneType.InstacneType_Chr:
					// An unregistered name does nothing, and the tag is then neither called nor
					// disposed; when found, the callback sees the object while it is still
					// registered.
					if( ChrCollection.TryGetValue( name, out dest ) ) {
						if( tag != null ) {
							// A non-null tag must be a RemoveInstanceArg, otherwise the cast
							// yields null and the member access throws.
							RemoveInstanceArg arg = tag as RemoveInstanceArg;
							if( arg.callback != null ) {
								arg.callback( name, dest, arg.callbacktag );
							}
							arg.Dispose();
						}
						ChrCollection.Remove( name );
						// Unity defers Destroy to the end of the frame, but the name is already
						// free for a new CreateInstance.
						GameObject.Destroy( dest );
					}
					break;

				case InstacneType.InstacneType_Effect:
					if( EffectCollection.TryGetValue( name, out dest ) ) {
						if( tag != null ) {
							RemoveInstanceArg arg = tag as RemoveInstanceArg;
							if( arg.callback != null ) {
								arg.callback( name, dest, arg.callbacktag );
							}
							arg.Dispose();
						}
						EffectCollection.Remove( name );
						GameObject.Destroy( dest );
					}
					break;

				case InstacneType.InstacneType_Gui:
					if( GuiCollection.TryGetValue( name, out dest ) ) {
						if( tag != null ) {
							RemoveInstanceArg arg = tag as RemoveInstanceArg;
							if( arg.callback != null ) {
								arg.callback( name, dest, arg.callbacktag );
							}
							arg.Dispose();
						}
						GuiCollection.Remove( name );
						GameObject.Destroy( dest );
					}
					break;

				case InstacneType.InstacneType_Bg:
					if( BgCollection.TryGetValue( name, out dest ) ) {
						if( tag != null ) {
							RemoveInstanceArg arg = tag as RemoveInstanceArg;
							if( arg.callback != null ) {
								arg.callback( name, dest, arg.callbacktag );
							}
							arg.Dispose();
						}
						BgCollection.Remove( name );
						GameObject.Destroy( dest );
					}
					break;

				case InstacneType.InstacneType_System:
					if( SystemCollection.TryGetValue( name, out dest ) ) {
						if( tag != null ) {
							RemoveInstanceArg arg = tag as RemoveInstanceArg;
							if( arg.callback != null ) {
								arg.callback( name, dest, arg.callbacktag );
							}
							arg.Dispose();
						}
						SystemCollection.Remove( name );
						GameObject.Destroy( dest );
					}
					break;

				case InstacneType.InstacneType_Sound:
					if( SoundCollection.TryGetValue( name, out dest ) ) {
						if( tag != null ) {
							RemoveInstanceArg arg = tag as RemoveInstanceArg;
							if( arg.callback != null ) {
								arg.callback( name, dest, arg.callbacktag );
							}
							arg.Dispose();
						}
						SoundCollection.Remove( name );
						GameObject.Destroy( dest );
					}
					break;
			}
		}

		//インスタンスGameObjectを取得
		public UnityEngine.Object FindGameObject( InstacneType type, string name ) {
			UnityEngine.Object dest;
			switch( type ) {
				case InstacneType.InstacneType_Chr:
					// Unknown names yield null; for effects the returned object may already be
					// destroyed, since such entries stay until the next effect create prunes them.
					if( ChrCollection.TryGetValue( name, out dest ) ) {
						return dest;
					}
					break;

				case InstacneType.InstacneType_Effect:
					if( EffectCollection.TryGetValue( name, out dest ) ) {
						return dest;
					}
					break;

				case InstacneType.InstacneType_Gui:
					if( GuiCollection.TryGetValue( name, out dest ) ) {
						return dest;
					}
					break;

				case InstacneType.InstacneType_Bg:
					if( BgCollection.TryGetValue( name, out dest ) ) {
						return dest;
					}
					break;

				case InstacneType.InstacneType_System:
					if( SystemCollection.TryGetValue( name, out dest ) ) {
						return dest;
					}
					break;

				case InstacneType.InstacneType_Sound:
					if( SoundCollection.TryGetValue( name, out dest ) ) {
						return dest;
					}
					break;
			}
			return null;
		}

		//インスタンスGameObject数を取得
		public int GetGameObjectCount( InstacneType type ) {
			switch( type ) {
				case InstacneType.InstacneType_Chr:
					return ChrCollection.Count;

				case InstacneType.InstacneType_Effect:
					// Includes effect entries whose objects were destroyed but not yet pruned.
					return EffectCollection.Count;

				case InstacneType.InstacneType_Gui:
					return GuiCollection.Count;

				case InstacneType.InstacneType_Bg:
					return BgCollection.Count;

				case InstacneType.InstacneType_System:
					return SystemCollection.Count;

				case InstacneType.InstacneType_Sound:
					return SoundCollection.Count;
			}
			return 0;
		}

		//インスタンスコレクション
		private Dictionary<string, UnityEngine.Object> ChrCollection = new Dictionary<string, UnityEngine.Object>();
		/// <summary>
		/// Each dictionary maps a name to the clone given that name; names are unique only within
		/// one kind, so the same name can exist under Chr and Gui at once.
		/// </summary>
		private Dictionary<string, UnityEngine.Object> EffectCollection = new Dictionary<string, UnityEngine.Object>();
		private Dictionary<string, UnityEngine.Object> GuiCollection = new Dictionary<string, UnityEngine.Object>();
		private Dictionary<string, UnityEngine.Object> BgCollection = new Dictionary<string, UnityEngine.Object>();
		private Dictionary<string, UnityEngine.Object> SystemCollection = new Dictionary<string, UnityEngine.Object>();
		private Dictionary<string, UnityEngine.Object> SoundCollection = new Dictionary<string, UnityEngine.Object>();
	}
}
