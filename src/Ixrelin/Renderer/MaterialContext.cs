/*
 * An edit-mode component with a per-object alpha. While enabled it sits in a static list, and Bind
 * pushes each registered context onto every MicrofacetBRDF beneath it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{

	[ExecuteInEditMode]

	public class MaterialContext : MonoBehaviour 
	{
		private float alpha = 1.0f;

		//--------------------------------------

		private	static	List<MaterialContext>	s_container	= new List<MaterialContext>();


		public static List<MaterialContext> GetContainer()
		{
			return s_container;
		}


		public static void Bind()
		{
			for( int i=0; i<s_container.Count; i++ )
			{
				var	materialContext = s_container[i];

				// This covers the context's own object and its active children. Where contexts
				// nest, the one later in the list binds last and wins.
				foreach( var target in materialContext.GetComponentsInChildren<MicrofacetBRDF>() )
				{
					target.SetMaterialContext( materialContext );
				}
			}
		}

		//--------------------------------------
		// UnityEngine

		public void OnEnable()
		{
			s_container.Add(this);
		}


		public	void OnDisable()
		{
			s_container.Remove(this);
		}


		//--------------------------------------

		public	void	SetAlpha(float alpha)
		{
			this.alpha	= alpha;
		}


		public	float	GetAlpha()
		{
			return	this.alpha;
		}
	}
}
