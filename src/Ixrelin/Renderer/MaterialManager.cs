/*
 * A singleton that refreshes its cached MaterialDebug list and resets shared properties on
 * MicrofacetBRDF and StandardEffect on each update. It binds material and edge contexts in its
 * runtime-only update, and it maps a material back to the first MaterialDebug whose registered
 * objects render it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{

	public class MaterialManager 
	{
		// 定期更新
		// 入り乱れが存在している可能性があるため、遅延更新しない

		private	List<MaterialDebug>				materialDebugContainer			= null;


		//--------------------------------------

		private	static	MaterialManager	s_materialManager	= new MaterialManager();


		public	static	MaterialManager	GetInstance()
		{
			return	s_materialManager;
		}


		//--------------------------------------

		public	void	UpdateEvenEditMode()
		{
			// 定期更新項目
			{
				materialDebugContainer = MaterialDebug.GetContainer();
			}

			MicrofacetBRDF.ResetProperty();
			StandardEffect.ResetProperty();
		}


		public	void	UpdateOnlyRuntime()
		{	
			// バインド型
			MaterialContext.Bind();
			EdgeContext.Bind();
		}


		//--------------------------------------

		public	List<MaterialDebug> GetMaterialDebugContainer()
		{
			return (materialDebugContainer != null) ? (materialDebugContainer): (new List<MaterialDebug>());
		}


		//--------------------------------------

		public	MaterialDebug	GetMaterialDebug(Material material)
		{
			var	container			= GetMaterialDebugContainer();

			for( int i=0; i<container.Count; i++ )
			{
				var	materialDebug	= container[i];

				var	gameObjectContainer = materialDebug.GetGameObjectContainer();

				for( int j=0; j<gameObjectContainer.Count; j++ )
				{
					var	gameObject = gameObjectContainer[j];

					// Each call walks every renderer under every registered object, so its cost
					// grows with both counts.
					foreach( var target in gameObject.GetComponentsInChildren<UnityEngine.Renderer>() )
					{
						// sharedMaterial is only the first material slot, so a renderer that uses
						// the material in a later slot is not matched. When nothing matches, the
						// method falls through and returns null.
						if( target.sharedMaterial == material ) return	materialDebug;
					}
				}
			}

			return	null;
		}
	}
}
