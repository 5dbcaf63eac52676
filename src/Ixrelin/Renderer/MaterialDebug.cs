/*
 * An edit-mode debug component that stores, for each of thirteen material properties, a ModeType
 * and a modifier, with a target value on eight of them. It also keeps a serialized list of
 * GameObjects it applies to. Enabled instances register in a static list, and MaterialManager
 * matches a material to an instance by searching the renderers under each registered GameObject.
 * Every accessor just stores or returns a field without validation, so how mode, modifier and
 * target combine is decided wherever these values are read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{

	/// <summary>
	/// Material汎用デバッグクラス
	/// </summary>
	
	[ExecuteInEditMode]

	public class MaterialDebug : MonoBehaviour 
	{
		/// <summary>
		/// Declaration order fixes the values Intact = 0, Modify = 1 and Settle = 2, which the name
		/// array below mirrors index for index. Reordering members here breaks that index match
		/// unless the array is reordered too.
		/// </summary>
		public enum ModeType
		{
			Intact,
			Modify,
			Settle,
		}

		//--------------------------------------

		[SerializeField]
		private ModeType		colorMode					= ModeType.Intact;

		/// <summary>
		/// Modifier defaults differ per property: most start at 0.5, while normal, radiation and
		/// tangent shift start at 1.
		/// </summary>
		[SerializeField]
		private float			colorModifier				= 0.5f;

		/// <summary>
		/// A grey with equal RGB channels; the three-argument Color constructor sets alpha to 1.
		/// </summary>
		[SerializeField]
		private Color			colorTarget					= new Color( 0.4586f, 0.4586f, 0.4586f );

		/// <summary>
		/// Normal has only a mode and a modifier, with no target field. The same holds for the four
		/// occlusion properties further down.
		/// </summary>
		[SerializeField]
		private ModeType		normalMode					= ModeType.Intact;

		[SerializeField]
		private float			normalModifier				= 1.0f;

		[SerializeField]
		private ModeType		glossMode					= ModeType.Intact;

		[SerializeField]
		private float			glossModifier				= 0.5f;

		[SerializeField]
		private float			glossTarget					= 0.5f;

		[SerializeField]
		private ModeType		metallicMode				= ModeType.Intact;

		[SerializeField]
		private float			metallicModifier			= 0.5f;

		[SerializeField]
		private float			metallicTarget				= 0.0f;

		[SerializeField]
		private ModeType		penetrationMode				= ModeType.Intact;

		[SerializeField]
		private float			penetrationModifier			= 0.5f;

		[SerializeField]
		private float			penetrationTarget			= 0.0f;

		[SerializeField]
		private ModeType		selectionMode				= ModeType.Intact;

		[SerializeField]
		private float			selectionModifier			= 0.5f;

		[SerializeField]
		private float			selectionTarget				= 0.0f;

		[SerializeField]
		private ModeType		basisLightOcclusionMode		= ModeType.Intact;

		[SerializeField]
		private float			basisLightOcclusionModifier	= 0.5f;

		[SerializeField]
		private ModeType		radiationMode				= ModeType.Intact;

		[SerializeField]
		private float			radiationModifier			= 1.0f;

		/// <summary>
		/// Radiation is the only property whose target is split into a colour, defaulting to white,
		/// and a separate float intensity, defaulting to 1.
		/// </summary>
		[SerializeField]
		private Color			radiationTarget				= new Color( 1.0f, 1.0f, 1.0f );

		[SerializeField]
		private float			radiationTargetIntensity	= 1.0f;

		[SerializeField]
		private ModeType		curvatureMode				= ModeType.Intact;

		[SerializeField]
		private float			curvatureModifier			= 0.5f;

		[SerializeField]
		private float			curvatureTarget				= 0.0f;

		[SerializeField]
		private ModeType		tangentShiftMode			= ModeType.Intact;

		[SerializeField]
		private float			tangentShiftModifier		= 1.0f;

		[SerializeField]
		private float			tangentShiftTarget			= 0.0f;

		[SerializeField]
		private ModeType		appendixDirectLightOcclusionMode		= ModeType.Intact;

		[SerializeField]
		private float			appendixDirectLightOcclusionModifier	= 0.5f;

		[SerializeField]
		private ModeType		appendixEnvironmentLightOcclusionMode		= ModeType.Intact;

		[SerializeField]
		private float			appendixEnvironmentLightOcclusionModifier	= 0.5f;

		/// <summary>
		/// Unity's default Inspector lists serialized fields in declaration order, so moving these
		/// groups changes where they appear.
		/// </summary>
		[SerializeField]
		private ModeType		vertexEnvironmentLightOcclusionMode			= ModeType.Intact;

		[SerializeField]
		private float			vertexEnvironmentLightOcclusionModifier		= 0.5f;

		/// <summary>
		/// Because the list is serialized, GameObjects added in the editor persist with the scene.
		/// MaterialManager searches every renderer beneath each entry, including the entry itself.
		/// </summary>
		[SerializeField]
		private List<GameObject> gameObjectContainer		= new List<GameObject>();


		//--------------------------------------

		private	static	readonly	string[]						s_modeTypeStringContainer	= new string[] { ModeType.Intact.ToString(), ModeType.Modify.ToString(), ModeType.Settle.ToString() };

		/// <summary>
		/// Holds each enabled instance once, in enable order. MaterialManager.GetMaterialDebug
		/// walks it in this order and returns the first match.
		/// </summary>
		private	static	List<MaterialDebug>						s_container					= new List<MaterialDebug>();


		//--------------------------------------

		public static string[] GetModeTypeStringContainer()
		{
			// This returns the shared array itself, so writing into it changes the names for every
			// caller. Index i corresponds to (ModeType)i; for example, 1 gives Modify.
			return	s_modeTypeStringContainer;
		}


		public static List<MaterialDebug> GetContainer()
		{
			// Unlike the sorted light component lists, this list is returned as is, in the order
			// instances were enabled.
			return s_container;
		}


		//--------------------------------------
		// UnityEngine

		public void OnEnable()
		{
			// Each enable adds the instance once, and the paired OnDisable removes it again. A
			// disabled component is therefore not found by MaterialManager.
			s_container.Add(this);
		}


		public	void OnDisable()
		{
			s_container.Remove(this);
		}


		//--------------------------------------

		public	void	SetColorMode(ModeType colorMode)
		{
			// Only the mode is stored here and nothing is recomputed when it changes; readers see
			// the new value on their next read.
			this.colorMode	= colorMode;
		}


		public	ModeType	GetColorMode()
		{
			return	this.colorMode;
		}


		//--------------------------------------

		public	void	SetColorModifier(float colorModifier)
		{
			// No range is enforced on modifiers: any float, such as 2 or -1, is stored as given.
			this.colorModifier	= colorModifier;
		}


		public	float	GetColorModifier()
		{
			return	this.colorModifier;
		}


		//--------------------------------------

		public	void	SetColorTarget(Color colorTarget)
		{
			// Color is a struct, so the stored value is independent of the caller's variable after
			// this assignment.
			this.colorTarget	= colorTarget;
		}


		public	Color	GetColorTarget()
		{
			return	this.colorTarget;
		}


		//--------------------------------------

		public	void	SetNormalMode(ModeType normalMode)
		{
			this.normalMode	= normalMode;
		}


		public	ModeType	GetNormalMode()
		{
			return	this.normalMode;
		}


		//--------------------------------------

		public	void	SetNormalModifier(float normalModifier)
		{
			this.normalModifier	= normalModifier;
		}


		public	float	GetNormalModifier()
		{
			return	this.normalModifier;
		}


		//--------------------------------------

		public	void	SetGlossMode(ModeType glossMode)
		{
			this.glossMode	= glossMode;
		}


		public	ModeType	GetGlossMode()
		{
			return	this.glossMode;
		}


		//--------------------------------------

		public	void	SetGlossModifier(float glossModifier)
		{
			this.glossModifier	= glossModifier;
		}


		public	float	GetGlossModifier()
		{
			return	this.glossModifier;
		}


		//--------------------------------------

		public	void	SetGlossTarget(float glossTarget)
		{
			// Targets are stored unclamped, like the modifiers. Gloss defaults to 0.5, while
			// metallic, penetration, selection, curvature and tangent shift default to 0.
			this.glossTarget	= glossTarget;
		}


		public	float	GetGlossTarget()
		{
			return	this.glossTarget;
		}


		//--------------------------------------

		public	void	SetMetallicMode(ModeType metallicMode)
		{
			this.metallicMode	= metallicMode;
		}


		public	ModeType	GetMetallicMode()
		{
			return	this.metallicMode;
		}


		//--------------------------------------

		public	void	SetMetallicModifier(float metallicModifier)
		{
			this.metallicModifier	= metallicModifier;
		}


		public	float	GetMetallicModifier()
		{
			return	this.metallicModifier;
		}


		//--------------------------------------

		public	void	SetMetallicTarget(float metallicTarget)
		{
			this.metallicTarget	= metallicTarget;
		}


		public	float	GetMetallicTarget()
		{
			return	this.metallicTarget;
		}


		//--------------------------------------

		public	void	SetPenetrationMode(ModeType penetrationMode)
		{
			this.penetrationMode	= penetrationMode;
		}


		public	ModeType	GetPenetrationMode()
		{
			return	this.penetrationMode;
		}


		//--------------------------------------

		public	void	SetPenetrationModifier(float penetrationModifier)
		{
			this.penetrationModifier	= penetrationModifier;
		}


		public	float	GetPenetrationModifier()
		{
			return	this.penetrationModifier;
		}


		//--------------------------------------

		public	void	SetPenetrationTarget(float penetrationTarget)
		{
			this.penetrationTarget	= penetrationTarget;
		}


		public	float	GetPenetrationTarget()
		{
			return	this.penetrationTarget;
		}


		//--------------------------------------

		public	void	SetSelectionMode(ModeType selectionMode)
		{
			// Selection follows the full mode, modifier and target pattern, with a modifier
			// default of 0.5 and a target default of 0.
			this.selectionMode	= selectionMode;
		}


		public	ModeType	GetSelectionMode()
		{
			return	this.selectionMode;
		}


		//--------------------------------------

		public	void	SetSelectionModifier(float selectionModifier)
		{
			this.selectionModifier	= selectionModifier;
		}


		public	float	GetSelectionModifier()
		{
			return	this.selectionModifier;
		}


		//--------------------------------------

		public	void	SetSelectionTarget(float selectionTarget)
		{
			this.selectionTarget	= selectionTarget;
		}


		public	float	GetSelectionTarget()
		{
			return	this.selectionTarget;
		}


		//--------------------------------------

		public	void	SetCurvatureMode(ModeType curvatureMode)
		{
			this.curvatureMode	= curvatureMode;
		}


		public	ModeType	GetCurvatureMode()
		{
			return	this.curvatureMode;
		}


		//--------------------------------------

		public	void	SetCurvatureModifier(float curvatureModifier)
		{
			this.curvatureModifier	= curvatureModifier;
		}


		public	float	GetCurvatureModifier()
		{
			return	this.curvatureModifier;
		}


		//--------------------------------------

		public	void	SetCurvatureTarget(float curvatureTarget)
		{
			this.curvatureTarget	= curvatureTarget;
		}


		public	float	GetCurvatureTarget()
		{
			return	this.curvatureTarget;
		}


		//--------------------------------------

		public	void	SetTangentShiftMode(ModeType tangentShiftMode)
		{
			// Tangent shift starts with a modifier of 1 and a target of 0, unlike the 0.5 modifier
			// default used by most properties.
			this.tangentShiftMode	= tangentShiftMode;
		}


		public	ModeType	GetTangentShiftMode()
		{
			return	this.tangentShiftMode;
		}


		//--------------------------------------

		public	void	SetTangentShiftModifier(float tangentShiftModifier)
		{
			this.tangentShiftModifier	= tangentShiftModifier;
		}


		public	float	GetTangentShiftModifier()
		{
			return	this.tangentShiftModifier;
		}


		//--------------------------------------

		public	void	SetTangentShiftTarget(float tangentShiftTarget)
		{
			this.tangentShiftTarget	= tangentShiftTarget;
		}


		public	float	GetTangentShiftTarget()
		{
			return	this.tangentShiftTarget;
		}


		//--------------------------------------

		public	void	SetBasisLightOcclusionMode(ModeType basisLightOcclusionMode)
		{
			// Basis light occlusion is controlled through this mode and the modifier below only.
			this.basisLightOcclusionMode	= basisLightOcclusionMode;
		}


		public	ModeType	GetBasisLightOcclusionMode()
		{
			return	this.basisLightOcclusionMode;
		}


		//--------------------------------------

		public	void	SetBasisLightOcclusionModifier(float basisLightOcclusionModifier)
		{
			this.basisLightOcclusionModifier	= basisLightOcclusionModifier;
		}


		public	float	GetBasisLightOcclusionModifier()
		{
			return	this.basisLightOcclusionModifier;
		}


		//--------------------------------------

		public	void	SetRadiationMode(ModeType radiationMode)
		{
			this.radiationMode	= radiationMode;
		}


		public	ModeType	GetRadiationMode()
		{
			return	this.radiationMode;
		}


		//--------------------------------------

		public	void	SetRadiationModifier(float radiationModifier)
		{
			this.radiationModifier	= radiationModifier;
		}


		public	float	GetRadiationModifier()
		{
			return	this.radiationModifier;
		}


		//--------------------------------------

		public	void	SetRadiationTarget(Color radiationTarget)
		{
			// White by default; the colour is stored as a struct copy, like the colour target.
			this.radiationTarget	= radiationTarget;
		}


		public	Color	GetRadiationTarget()
		{
			return	this.radiationTarget;
		}


		//--------------------------------------

		public	void	SetRadiationTargetIntensity(float radiationTargetIntensity)
		{
			// Kept separate from the radiation colour, so changing one leaves the other untouched.
			this.radiationTargetIntensity	= radiationTargetIntensity;
		}


		public	float	GetRadiationTargetIntensity()
		{
			return	this.radiationTargetIntensity;
		}


		//--------------------------------------

		public	void	SetAppendixDirectLightOcclusionMode(ModeType appendixDirectLightOcclusionMode)
		{
			// The two appendix occlusion properties and the vertex occlusion property each follow
			// the same mode-plus-modifier pattern, with a 0.5 modifier default.
			this.appendixDirectLightOcclusionMode	= appendixDirectLightOcclusionMode;
		}


		public	ModeType	GetAppendixDirectLightOcclusionMode()
		{
			return	this.appendixDirectLightOcclusionMode;
		}


		//--------------------------------------

		public	void	SetAppendixDirectLightOcclusionModifier(float appendixDirectLightOcclusionModifier)
		{
			this.appendixDirectLightOcclusionModifier	= appendixDirectLightOcclusionModifier;
		}


		public	float	GetAppendixDirectLightOcclusionModifier()
		{
			return	this.appendixDirectLightOcclusionModifier;
		}


		//--------------------------------------

		public	void	SetAppendixEnvironmentLightOcclusionMode(ModeType appendixEnvironmentLightOcclusionMode)
		{
			this.appendixEnvironmentLightOcclusionMode	= appendixEnvironmentLightOcclusionMode;
		}


		public	ModeType	GetAppendixEnvironmentLightOcclusionMode()
		{
			return	this.appendixEnvironmentLightOcclusionMode;
		}


		//--------------------------------------

		public	void	SetAppendixEnvironmentLightOcclusionModifier(float appendixEnvironmentLightOcclusionModifier)
		{
			this.appendixEnvironmentLightOcclusionModifier	= appendixEnvironmentLightOcclusionModifier;
		}


		public	float	GetAppendixEnvironmentLightOcclusionModifier()
		{
			return	this.appendixEnvironmentLightOcclusionModifier;
		}


		//--------------------------------------

		public	void	SetVertexEnvironmentLightOcclusionMode(ModeType vertexEnvironmentLightOcclusionMode)
		{
			this.vertexEnvironmentLightOcclusionMode	= vertexEnvironmentLightOcclusionMode;
		}


		public	ModeType	GetVertexEnvironmentLightOcclusionMode()
		{
			return	this.vertexEnvironmentLightOcclusionMode;
		}


		//--------------------------------------

		public	void	SetVertexEnvironmentLightOcclusionModifier(float vertexEnvironmentLightOcclusionModifier)
		{
			this.vertexEnvironmentLightOcclusionModifier	= vertexEnvironmentLightOcclusionModifier;
		}


		public	float	GetVertexEnvironmentLightOcclusionModifier()
		{
			return	this.vertexEnvironmentLightOcclusionModifier;
		}


		//--------------------------------------

		public	void	Register(GameObject gameObject)
		{
			// There is no duplicate check. An object added twice is stored twice, and
			// MaterialManager then scans its renderers twice.
			this.gameObjectContainer.Add( gameObject );
		}


		//--------------------------------------

		public	void	Unregister(GameObject gameObject)
		{
			// List.Remove drops only the first matching entry, so an object registered twice needs
			// two calls. Removing an object that is not in the list does nothing.
			this.gameObjectContainer.Remove( gameObject );
		}


		//--------------------------------------

		public	List<GameObject>	GetGameObjectContainer()
		{
			// This returns the live serialized list rather than a copy, so adding through it has
			// the same effect as Register.
			return	this.gameObjectContainer;
		}
	}
}
