/*
 * Holds Inspector-assigned VFX prefabs and textures; its Init method is empty.
 */
using UnityEngine;


namespace Ixrelin.Loader
{
    public class VfxResidentResourceComponent : MonoBehaviour
    {
        public GameObject[] prefabData;
        public Texture[] textureData;
		
		public void Init(){}
    }
}
