//  テクスチャプロパティをオーバーライドするための仕組み

using UnityEngine;

namespace Ixrelin.Renderer
{
	public class TextureProperty
	{
		private string 		name;
		private int     identifier;
		private Texture2D   texture;


		public TextureProperty (string name, Texture2D texture)
		{
			this.name 		= name;
			// PropertyToID is resolved once here, so GetIdentifier always returns the id for the
			// name given at construction; none of the three fields changes afterward.
			this.identifier 	= Shader.PropertyToID(name);
			this.texture		= texture;
		}

		public string GetName()
		{
			return ( name );
		}
		
		public int GetIdentifier()
		{
			return ( identifier );
		}
		
		public Texture2D GetTexture()
		{
			return ( texture );
		}
		
	}

}//namespace Ixrelin.Renderer
