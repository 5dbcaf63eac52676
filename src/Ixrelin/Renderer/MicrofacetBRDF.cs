using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{
	/// <summary>
	/// The model material component. Every enabled one is listed, so the cameras can ask whether
	/// any model needs the behind, intermediate or edge pass. The material and edge contexts are
	/// cleared every frame by ResetProperty and bound again by MaterialContext.Bind and
	/// EdgeContext.Bind.
	/// </summary>
	[ExecuteInEditMode]
	public class MicrofacetBRDF : MonoBehaviour
	{
		[SerializeField]
		private bool radiationGlassEnabled = false;			// 背景を透かすガラス

		[SerializeField]
		private bool intermediateSurfaceEnabled = false;	// 中間サーフェスを参照する

		private MaterialContext materialContext = null;
		private EdgeContext edgeContext = null;

		//--------------------------------------

		private	static	List<MicrofacetBRDF>	s_container	= new List<MicrofacetBRDF>();


		public static void ResetProperty()
		{
			for( int i=0; i<s_container.Count; i++ )
			{
				s_container[i].materialContext = null;
				s_container[i].edgeContext = null;
			}
		}


		public static bool IsRadiationGlassExisted()
		{
			return s_container.Exists(target => target.radiationGlassEnabled);
		}


		public static bool IsIntermediateSurfaceExisted()
		{
			return s_container.Exists(target => target.intermediateSurfaceEnabled);
		}


		public static bool IsEdgeContextExisted()
		{
			return s_container.Exists(target => target.IsEdgeContextEnabled());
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

		public	void	SetMaterialContext(MaterialContext materialContext)
		{
			this.materialContext = materialContext;
		}


		public	void	SetEdgeContext(EdgeContext edgeContext)
		{
			this.edgeContext = edgeContext;
		}


		public	EdgeContext	GetEdgeContext()
		{
			return	this.edgeContext;
		}


		public	bool	IsEdgeContextEnabled()
		{
			return	this.edgeContext != null;
		}
	}
}
