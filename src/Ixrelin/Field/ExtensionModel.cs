/*
 * Builds a character's runtime collision spheres and element-ID anchor transforms from its overlap
 * and element-ID assets, and lets the editor tools change the overlap asset. Init must run first:
 * it finds the Character, creates a sphere under the named bone for each overlap entry in battle
 * or chara-test mode, and registers element-ID transforms with the Character. The OverlapReceive
 * dictionary, which Init creates only in chara-test mode, is what the Editor_use methods read and
 * change. overlapScale lets SetupOverlap store sizes without the load scale.
 */
using UnityEngine;

namespace Ixrelin.Field
{
	/**	@brief コンバータ側から取り込まれるエクステンションデータの仕様　エディタ設定
	*	　インポート　エクスポートは　拡張データ側からはフックしない。
	*/
	/// <summary>
	/// フィールド用カノでωやその他独自処理を呼ぶためのデータ
	/// </summary>
	public class ExtensionModel : MonoBehaviour {
		/// <summary>
		/// Set from the same GameObject in Init, and every later bone lookup goes through it, so
		/// Init needs a Character component present.
		/// </summary>
		Character chara = null;

		/// <summary>
		/// 接触判定自身の参照を持つ
		/// </summary>
		private System.Collections.Generic.Dictionary<string, GameObject> OverlapReceive = null;
		/// <summary>
		/// The factor Init applied to collider sizes; SetupOverlap divides by it to get back the
		/// asset values.
		/// </summary>
		private float overlapScale = 1.0f;
		public ExtensionOverlap overlapData;

		public ExtensionElementId elementIdData;


		public GameObject _reserveObject0;
		public GameObject _reserveObject1;
		public GameObject _reserveObject2;
		public GameObject _reserveObject3;
		public string     _reserveString0 = string.Empty;
		public string     _reserveString1 = string.Empty;
		public string     _reserveString2 = string.Empty;
		public string     _reserveString3 = string.Empty;
		public int        _reserveInteger0;
		public int        _reserveInteger1;
		public int        _reserveInteger2;
		public int        _reserveInteger3;
		public float      _reserveFloat0;
		public float      _reserveFloat1;
		public float      _reserveFloat2;
		public float      _reserveFloat3;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(Ixrelin.DataSheet.UnitSheet2.UnitRecord dseSpec, Ixrelin.App.ActorMode actorMode)
		{
			//# 参照取得
			chara = GetComponent<Character>();
			// Chara-test mode creates the name lookup and an empty asset if none is assigned; in
			// other modes OverlapReceive stays null, so the Editor_use accessors depend on this
			// mode.
			var isTest = Ixrelin.Zone.Api.GetPlayMode() == Ixrelin.Zone.ZoneStateMachine.PlayMode.PlayMode_CHARA_TEST;
			if(isTest) {
				OverlapReceive = new System.Collections.Generic.Dictionary<string, GameObject>();
				if(overlapData == null) {
					// そもそももってないので作成するだけ
					overlapData = ScriptableObject.CreateInstance<ExtensionOverlap>();
				}
			}
			// Example: GetValue01 returning 2 turns an asset radius of 0.5 into a collider radius
			// of 1.0; without dseSpec the scale is 1.
			float scale = 1.0f;
			if (dseSpec != null) {
				scale *= dseSpec.GetValue01 ();
			}
			overlapScale = scale;

			//# オーバーラップ受け取りデータ生成
			if(overlapData != null) {
				// キャラチューン時はOverlapReceiveオブジェクトを有効にするため条件を打たないといけない
				if(overlapData.OverlapReceivesEx != null && (actorMode == Ixrelin.App.ActorMode.ActorMode_BATTLE || isTest)) {
					// One template fetched by name is cloned for each entry; entries whose bone is
					// not found get no sphere.
					GameObject origin = GameObjectPackManager.GetGameObject ("OverlapObject");
					for (int i = 0; i < overlapData.OverlapReceivesEx.Length; ++i) {
						// 親になるオブジェクトを探す
						Transform parent = chara.GetBoneTransform (overlapData.OverlapReceivesEx[i].target);
                        if(parent)  {												
							GameObject obj = (GameObject)GameObject.Instantiate(origin);
							if( obj ){
								var newName = overlapData.OverlapReceivesEx[i].name;								
								obj.name = newName;
								Transform trans = obj.transform;
								trans.parent = parent;
								trans.localPosition = Vector3.zero;
								trans.localRotation = Quaternion.identity;
								SphereCollider collider = obj.GetComponent<SphereCollider>();
								if(collider)
								{
									collider.center = overlapData.OverlapReceivesEx[i].center * scale;
									collider.radius = overlapData.OverlapReceivesEx[i].radius * scale;
									// Type 0 entries only detect hits, so they become triggers on
									// layer 26; any other type keeps a solid collider on layer 30.
									if(overlapData.OverlapReceivesEx[i].type == 0)
									{
										collider.isTrigger = true;
										obj.layer = 26;
									} else {
										obj.layer = 30;
									}
									// ゲームバランスチューンは初期のBoxCollider(Unique)があり操作できないので無効化しておく
									if(isTest) {
										collider.enabled = false;
									}
								}
								// 保持しておく
								if(OverlapReceive != null) {
									// Names are the keys, so two entries with the same name make
									// Add throw.
									OverlapReceive.Add(newName, obj);
								}

								ExtensionOverlapCollider ol_collider = obj.GetComponent<ExtensionOverlapCollider>();
								if(ol_collider) {
									// Gives the collider the owner it reports trigger contacts to.
									ol_collider.Character = chara;
								}

							}
						}
					}
				}
			}
			// バトル定義IDの生成
			if(elementIdData != null && elementIdData.elements != null)
            {
				int version;
				// Any version other than 1 is treated as 0. With version 1, an idIndex of 0 is
				// looked up as definition 1, so stored indices sit one below the enum.
				if(elementIdData.version == 1)
					version = 1;
				else
					version = 0;
				// Elements whose bone is missing or whose name resolves empty are left out, and a
				// name produced twice makes Add throw.
				System.Collections.Generic.Dictionary<string, Transform> dic = new System.Collections.Generic.Dictionary<string, Transform>(elementIdData.elements.Length);
				foreach(var item in elementIdData.elements)
				{
					// 対象のボーンが存在するか
					Transform target = chara.GetBoneTransform(item.target);
					if(target)
					{
						// 設定された情報から文字列にする
						string name = ExtensionElementIdDefinition.GetName(item.idIndex + version);
						if(!string.IsNullOrEmpty(name))
						{
							// 登録する情報の作成
							if(item.offset == Vector3.zero && item.rotEuler == Vector3.zero)
							{
								// ゼロ指定の場合はダイレクトにボーンの情報を設定する
								dic.Add(name, target);
							}
							else
							{
								// 新規オブジェクト作成して親子付け
								GameObject obj = new GameObject(name);
								// The child carries the offset and rotation, so the registered
								// transform follows the bone.
								Transform trans = obj.transform;
								trans.parent = target;
								trans.localPosition = item.offset;
								trans.localEulerAngles = item.rotEuler;
								trans.localScale = Vector3.one;
								dic.Add(name, trans);
							}
						}
					}
					
				}
				// The whole table goes to the Character in one call, even when no element resolved
				// and the table is empty.
				chara.SetElementIdHash(dic);
			}
		}

		void Start () 
		{		
		}

		/// <summary>
		/// 開放処理
		/// </summary>
		public void UnInit()
		{
		}

		// Update is called once per frame
		void Update () 
		{

		}

		void LateUpdate ()
		{
		}

		#region Editor_use
		/// <summary>
		/// アタック受付用当たり判定へのアクセス
		/// </summary>
		/// <returns>The overlap receive.</returns>
		/// <param name="name">Name.</param>
		public GameObject GetOverlapReceive(string name)
		{
			// An unknown name throws KeyNotFoundException from the dictionary indexer.
			return OverlapReceive[name];
		}

		public System.Collections.Generic.List<string> GetOverlapReceiveList()
		{
			// The keys are copied into a new list, so callers can change the dictionary while
			// looping over the result.
			return new System.Collections.Generic.List<string> (OverlapReceive.Keys);
		}

		public int GetOverlapReceiveCount()
		{
			return OverlapReceive.Count;
		}

		/// <summary>
		/// Linear search of the asset by name; returns the first match, or null when there is none.
		/// </summary>
		public ExtensionOverlapReceiveEx GetOverlapRecieveData(string name)
		{
			if(overlapData != null && overlapData.OverlapReceivesEx != null)
			{
				foreach(var item in overlapData.OverlapReceivesEx)
				{
					if(item.name == name)
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 保存前に位置等を補正しておく処理
		/// </summary>
		public void SetupOverlap()
		{
			// Writes the live bone parent, centre and radius back into the asset so that edits
			// made in the scene are stored; the centre and radius are divided by the load scale
			// so they are stored unscaled.
			if(overlapData.OverlapReceivesEx != null)
			{
				for(int i = 0; i < overlapData.OverlapReceivesEx.Length; ++i)
				{
					GameObject receive;
					// Entries with no live object are left as they are.
					if(!OverlapReceive.TryGetValue(overlapData.OverlapReceivesEx[i].name, out receive))
					{
						continue;
					}
					// Records whichever bone the object now sits under, so moving it in the scene
					// changes its target.
					overlapData.OverlapReceivesEx[i].target = receive.transform.parent.gameObject.name;
					SphereCollider collider = receive.GetComponent<SphereCollider>();
					overlapData.OverlapReceivesEx[i].center = collider.center / overlapScale;
					overlapData.OverlapReceivesEx[i].radius = collider.radius / overlapScale;
				}
			}
		}

		public GameObject AddOverlapReceive(GameObject parent)
		{
			// 新規追加用連番名を取得
			int next = 0;
			// The new number is one above the highest numeric suffix: keys OverlapReceive000 and
			// OverlapReceive003 give OverlapReceive004. A key whose suffix does not parse counts
			// as 0, so next is at least 1; an empty lookup gives OverlapReceive000.
			System.Collections.Generic.List<string> keyList = new System.Collections.Generic.List<string>(OverlapReceive.Keys);
			for(int i = 0; i < keyList.Count; ++i)
			{
				string number = keyList[i].Replace("OverlapReceive", string.Empty);
				int index = 0;
				int.TryParse(number, out index);
				++index;
				if(index > next)
				{
					next = index;
				}
			}

			// オブジェクト追加            
			GameObject obj = new GameObject("OverlapReceive" + next.ToString("000"));
			obj.transform.parent = parent.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			SphereCollider collider = obj.AddComponent<SphereCollider>();
			if(collider)
			{
				// Starts disabled, as Init does for spheres in chara-test mode.
				collider.enabled = false;
			}
			OverlapReceive.Add(obj.name, obj);
			// カスタム
			obj.AddComponent<ExtensionOverlapCollider>();

			// データ追加
			ExtensionOverlapReceiveEx[] oldData = overlapData.OverlapReceivesEx;
			// The new array is sized from the old asset entries plus one; the new entry goes in
			// the last slot and the old ones are copied in front.
			int oldLength = oldData != null ? oldData.Length : 0;
			overlapData.OverlapReceivesEx = new ExtensionOverlapReceiveEx[oldLength + 1];
			// The asset entry gets only the name; target, centre and radius are filled in by
			// SetupOverlap.
			ExtensionOverlapReceiveEx add = ScriptableObject.CreateInstance<ExtensionOverlapReceiveEx>();
			add.name = obj.name;
			overlapData.OverlapReceivesEx[oldLength] = add;
			// 以前のデータ
			if(oldData != null)
			{
				for(int i = 0; i < oldData.Length; ++i)
				{
					overlapData.OverlapReceivesEx[i] = oldData[i];
				}
			}
			return obj;
		}

		public void RemoveOverlapReceive(string name)
		{
			// An unknown name throws here, before anything is changed.
			GameObject obj = OverlapReceive[name];
			OverlapReceive.Remove(name);
			// Detached first because Destroy takes effect only at the end of the frame.
			obj.transform.parent = null;
			GameObject.Destroy(obj);
			// アセットデータの書き換え 参照の付け直しはセーブ時に

			// 新しく追加するデータの作成
			ExtensionOverlapReceiveEx[] oldData = overlapData.OverlapReceivesEx;
			// The array takes the count of asset entries whose name differs from the removed one.
			overlapData.OverlapReceivesEx = new ExtensionOverlapReceiveEx[System.Array.FindAll(oldData, d => d.name != name).Length];
			int index = 0;
			for(int i = 0; i < oldData.Length; ++i)
			{
				// Every asset entry with this name is dropped and destroyed as an asset, not just
				// the first one.
				bool check = oldData[i].name != name;
				if(check)
				{
					overlapData.OverlapReceivesEx[index] = oldData[i];
					++index;
				}
				else
				{
					// 削除してしまう
					GameObject.DestroyImmediate(oldData[i], true);
				}
			}
		}

		public void AddOverlapCast(GameObject parent)
		{
		}
		#endregion //Editor_use

		/// <summary>
		/// 描画用にエディタ情報を設定する
		/// </summary>
		void OnDrawGizmos ()
		{
		}
	}

}
