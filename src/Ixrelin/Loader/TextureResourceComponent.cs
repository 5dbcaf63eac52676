/*
 * Holds Inspector-assigned textures; its Init method is empty and does nothing.
 */
using UnityEngine;


namespace Ixrelin.Loader
{
    public class TextureResourceComponent : MonoBehaviour
    {
        public Texture[] textureData;
		
		public void Init(){}
    }
}
