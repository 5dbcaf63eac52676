/*
 * Describes attachments as serialized data and builds them. Each AttachmentModel holds a prefab, a
 * bone name and a local transform, and AttachmentAsset stores the list that Attachment indexes by
 * position. CreateInstanceObject clones the prefab and finds the named bone, through a Character
 * component or else by searching child names. It then parents the clone to that bone and applies
 * the local offset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Model {
	[System.Serializable]
	public struct AttachmentModel {
		public string         attachmentName;
		public GameObject	  prefabObject;                 // プレファブ
		public string		  attachingPoint;				// 保持する骨の名前
		public Vector3        position;                     // 座標 
		public Vector3        rotation;                     // 回転
		public Vector3        scaling;                      // スケール
		public bool           visibility;                   // 表示フラグ
		/// <summary>
		/// Scaling resets to one rather than zero, so a freshly initialized model is not shrunk to
		/// nothing.
		/// </summary>
		public void Init(){
			attachmentName = string.Empty;
			prefabObject = null;
			attachingPoint = string.Empty;
			position = Vector3.zero;
			rotation = Vector3.zero;
			scaling  = Vector3.one;
			visibility = false;
		}

		public GameObject CreateInstanceObject(GameObject gameObject){
			// プレファブ読込
			if(prefabObject == null){
				return null;
			}

			GameObject instance 				= (GameObject)GameObject.Instantiate(prefabObject);
			if(instance == null) {
                return null;
			}
			instance.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontUnloadUnusedAsset;
			// This stays null when attachingPoint is empty, so the clone is later parented to the
			// scene root rather than to a bone.
			Transform attachingTransform  = null;
			// 取得できなかったら指定の付け方は諦める
			if(!string.IsNullOrEmpty(attachingPoint)) {
				// ボーンを探す
				Character chara = gameObject.GetComponent<Character>();
				if(chara != null) {
					attachingTransform = chara.GetBoneTransform(attachingPoint);
				}else{
					// Without a Character, the first transform in the hierarchy whose name matches
					// exactly is used; the search includes the object's own transform.
					Transform[] transformList = gameObject.transform.GetComponentsInChildren<Transform>();
					for(int i = 0; i < transformList.Length; ++i) {
						if(transformList[i].name == attachingPoint) {
							attachingTransform = transformList[i];
							break;
						}
					}
				}
				// 骨が見つからなければ破棄
				if(attachingTransform == null) {
					// A named bone that cannot be found counts as failure: the clone is destroyed
					// and null is returned, so Attachment leaves that slot empty.
					Object.DestroyImmediate(instance);
					instance = null;
					return null;
				}
			}
					
			instance.transform.SetParent(attachingTransform);			
			instance.name = attachmentName;
			instance.transform.localPosition = position;
			// The rotation field holds Euler angles in degrees.
			instance.transform.localRotation = Quaternion.Euler(rotation);
			instance.transform.localScale = scaling;	
			return instance;
		}
	}

	/// <summary>
	/// アタッチメントの情報を記述したアセット
	/// </summary>
	public class AttachmentAsset : ScriptableObject {
		public List<AttachmentModel> modelList = new List<AttachmentModel>();
	}

}
