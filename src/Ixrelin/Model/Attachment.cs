/*
 * Shows and hides the attachments listed in an AttachmentAsset by index. Each one is created only
 * the first time it is shown, kept in a list that runs parallel to the asset's model list, and
 * after that only switched active or inactive.
 */
using UnityEngine;
using System.Collections.Generic;

using Ixrelin.Debug;

namespace Ixrelin.Model {
    /// <summary>
    /// Attachment.
    /// </summary>
    public class Attachment : MonoBehaviour {

        [SerializeField]
        private AttachmentAsset attachmentAsset;

        /// <summary>
        /// A null slot means the object has not been created yet or its creation failed, so a
        /// failed slot is tried again on the next show.
        /// </summary>
        private List<GameObject> instanceObjects = new List<GameObject>();

        /// <summary>
        /// アタッチメントを表示
        /// </summary>
        public void ShowAttachment(int index, bool show)
        {
            ExpandInstanceObjects();
			
            if(show)
            {
                // 足りなかったら作る
				if(instanceObjects[index] == null) {
					instanceObjects[index] = attachmentAsset.modelList[index].CreateInstanceObject(this.gameObject);
                }
				if(instanceObjects[index] != null) {
					instanceObjects[index].SetActive(true);
				}
            }
            else
            {
				if(instanceObjects[index] != null) {
					instanceObjects[index].SetActive(false);
				}
            }
        }

        public void ExpandInstanceObjects()
        {
            if(attachmentAsset != null && instanceObjects.Count < attachmentAsset.modelList.Count)
			{
                // Pads the list with null slots up to the model count. For example, 3 models and 1
                // cached entry adds 2 empty slots.
                instanceObjects.AddRange(new GameObject[attachmentAsset.modelList.Count - instanceObjects.Count]);
            }
        }
    }
}
