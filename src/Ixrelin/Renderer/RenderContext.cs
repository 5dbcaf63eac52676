/*
 * Holds the renderer's settings as serialized fields, each with a setter and a getter, and tracks
 * whether any of them changed. Every setter ORs the result of comparing old and new values into
 * dispatched. UpdateEvenEditMode then moves that flag into changed and clears it, so IsChanged
 * reports whether any setter changed a value, or Dispatch was called, since the previous
 * UpdateEvenEditMode. Callers therefore need to call UpdateEvenEditMode once per tick before
 * reading IsChanged. A static reference set in the constructor lets GetInstance reach the object,
 * and the two label arrays are indexed by the two enums.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
	[ExecuteInEditMode]
	public class RenderContext : MonoBehaviour
	{
		/// <summary>
		/// The declared order matters: RadiationFog.GetContainer sorts by these values, and
		/// s_controlSectionLabel is indexed by them.
		/// </summary>
		public	enum	ControlSectionType
		{
			Debug,
			Menu,
			Effect,
			Cut,
			Application,
			Field,
		}
		/// <summary>
		/// Each value's position must match its entry in s_editorEncodeLabel, because the value is
		/// used as the label index.
		/// </summary>
		public	enum	EditorEncodeType
		{
			sRGB,
			Reinhard,
			RGBE,
			Detail,
			Normal,
			BaseColor,
			Alpha,
			Gloss,
			Metallic,
			Penetration,
			Selection,
			BasisLightOcclusion,
			Radiation,
			Emission,
			AppendixDirectLightOcclusion,
			AppendixEnvironmentLightOcclusion,
			VertexEnvironmentLightOcclusion,
			TangentDirection,
			TangentShift,
			Curvature,
			Cornea,
			AmbientOcclusion,
			ReflectionOcclusion,
			BasisNormal,
			BinormalError,
		}

		/// <summary>
		/// The entries are in the same order as EditorEncodeType. A new enum member needs a label
		/// at the same position, or lookups by that value read the wrong text or go past the end of
		/// the array.
		/// </summary>
		static	private	readonly	string[]	s_editorEncodeLabel = new string[] {
			"sRGB",
			"Reinhard",
			"RGBE",
			"Detail",
			"Normal",
			"BaseColor",
			"Alpha",
			"Gloss",
			"Metallic",
			"Penetration",
			"Selection",
			"BasisLightOcclusion",
			"Radiation",
			"Emission",
			"AppendixDirectLightOcclusion",
			"AppendixEnvironmentLightOcclusion",
			"VertexEnvironmentLightOcclusion",
			"TangentDirection",
			"TangentShift",
			"Curvature",
			"Cornea",
			"AmbientOcclusion",
			"ReflectionOcclusion",
			"BasisNormal",
			"BinormalError",
		};
		/// <summary>
		/// The entries are in the same order as ControlSectionType, one label per member, so the
		/// six entries cover values 0 through 5.
		/// </summary>
		static	private	readonly	string[]	s_controlSectionLabel = new string[] {
			"Debug",
			"Menu",
			"Effect",
			"Cut",
			"Application",
			"Field",
		};

		/// <summary>
		/// The default 0.5625 equals 9/16.
		/// </summary>
		[SerializeField]	private	float	presentationAspect					= 0.5625f	;
		/// <summary>
		/// Stored only in snapped form once it passes through SetViewResolutionScale, as 1 divided
		/// by a whole number.
		/// </summary>
		[SerializeField]	private	float	viewResolutionScale					= 1.0f		;
		[SerializeField]	private	int		anisotropicFilterValue				= 3			;
		[SerializeField]	private	float	mipmapBiasValue						= -0.5f		;

		[SerializeField]	private	float	dynamicRangeCompression				= 20.0f		;

		[SerializeField]	private	float	fNumber								= 1.0f		;
		[SerializeField]	private	float	planeInFocus						= 4.0f		;

		[SerializeField]	private	bool	individualLightEnabled				= true		;
		[SerializeField]	private	bool	auxiliaryLightEnabled				= true		;
		[SerializeField]	private	bool	environmentLightEnabled				= true		;
		[SerializeField]	private	bool	emissiveLightEnabled				= true		;
		[SerializeField]	private	bool	dynamicShadowEnabled				= true		;
		[SerializeField]	private	bool	radiationFogEnabled					= true		;
		[SerializeField]	private	bool	edgeContextEnabled					= true		;
		[SerializeField]	private	bool	intermediateSurfaceEnabled			= true		;
		[SerializeField]	private	bool	depthComparisonEnabled				= true		;
		[SerializeField]	private	bool	depthOfFieldEnabled					= true		;
		[SerializeField]	private	bool	directionalBlurEnabled				= true		;
		[SerializeField]	private	bool	chromaticAberrationEnabled			= true		;
		[SerializeField]	private	bool	veilingGlareEnabled					= true		;
		[SerializeField]	private	bool	opticalVignetteEnabled				= true		;
		[SerializeField]	private	bool	colorCorrectionEnabled				= true		;
		[SerializeField]	private	bool	colorGradeEnabled					= true		;
		[SerializeField]	private	bool	surfaceBreakEnabled					= true		;
		[SerializeField]	private	bool	antiAliasEnabled					= true		;

		/// <summary>
		/// Unlike the feature toggles above, these two default to false.
		/// </summary>
		[SerializeField]	private	bool	lowPrecisionProofEnabled			= false		;
		[SerializeField]	private	bool	brokenCompilerProofEnabled			= false		;

		[SerializeField]	private	bool	colorCorrectionReplacementEnabled	= true		;

		/// <summary>
		/// Stored as given; no range is enforced here.
		/// </summary>
		[SerializeField]	private	int		depthOfFieldRecursion				= 1			;

		[SerializeField]	private EditorEncodeType	editorEncodeType	= EditorEncodeType.Reinhard;

		[SerializeField]	private	bool	renderAbstractEnabled	= false				;
		[SerializeField]	private	bool	debugOverlayEnabled		= false				;
		[SerializeField]	private	float	debugValue				= 1.0f				;
		[SerializeField]	private	bool	debugEnabled			= false				;

		/// <summary>
		/// Starts true so that the first UpdateEvenEditMode reports a change and the initial
		/// settings get applied once.
		/// </summary>
		private	bool	dispatched	= true;
		/// <summary>
		/// Holds only the result of the latest UpdateEvenEditMode; setters never write it directly.
		/// </summary>
		private	bool	changed		= false;

		/// <summary>
		/// Points at the last RenderContext constructed. Nothing in this class clears it, so it can
		/// still refer to an object that has since been disabled or destroyed.
		/// </summary>
		static	private	RenderContext	s_renderContext	= null;

		public	RenderContext()
		{
			// Each new instance overwrites the static, so with more than one object GetInstance
			// returns the newest, not necessarily the active one.
			s_renderContext	= this;
		}

		/// <summary>
		/// Two-phase handoff: a change made between two calls is reported by exactly one IsChanged
		/// window. For example, a setter raises dispatched, the next call sets changed to true, and
		/// the call after that sets it back to false unless something changed again.
		/// </summary>
		public	void UpdateEvenEditMode()
		{
			changed		= dispatched;
			dispatched	= false;
		}
		/// <summary>
		/// Forces the next UpdateEvenEditMode to report a change even when no setting differs.
		/// </summary>
		public	void Dispatch()
		{
			dispatched	= true;
		}
		public	bool IsChanged()
		{
			return changed;
		}

		/// <summary>
		/// Returns null until some RenderContext has been constructed.
		/// </summary>
		static	public	RenderContext GetInstance()
		{
			return s_renderContext;
		}
		/// <summary>
		/// Returns the array itself, not a copy, so a caller that writes into it changes the labels
		/// for every reader.
		/// </summary>
		static	public	string[] GetEditorEncodeLabel()
		{
			return s_editorEncodeLabel;
		}
		/// <summary>
		/// Returns the shared array itself, as GetEditorEncodeLabel does.
		/// </summary>
		static	public	string[] GetControlSectionLabel()
		{
			return s_controlSectionLabel;
		}

		public	void SetPresentationAspect(float presentationAspect)
		{
			// The OR means a setter can raise the flag but never lower it, so setting a value back
			// to its old value does not cancel an earlier change. The float comparison is exact,
			// and since NaN != NaN is true, storing NaN raises the flag on every call.
			dispatched	|= ( this.presentationAspect != presentationAspect );
			this.presentationAspect	= presentationAspect;
		}
		public	float GetPresentationAspect()
		{
			return presentationAspect;
		}

		public	void SetViewResolutionScale(float viewResolutionScale)
		{
			// Snaps the scale to the reciprocal of a whole number. For example, 0.4 gives
			// 1/round(2.5) = 1/2 = 0.5, and 0.3 gives 1/round(3.33) = 1/3. An input of 0 gives
			// 1/Infinity = 0. The divisor is at least 1, so an input above 1 gives 1.
			viewResolutionScale	= 1.0f / Mathf.Max(1.0f, Mathf.Round(1.0f / viewResolutionScale));
			// The comparison uses the snapped value, so with the current scale at 0.5, passing
			// 0.45 (1/0.45 = 2.22, rounded to 2) gives 0.5 again and raises no change. A negative
			// input such as -0.5 gives 1/-0.5 = -2, which Max raises to 1, so the result is 1.
			dispatched	|= ( this.viewResolutionScale != viewResolutionScale );
			this.viewResolutionScale	= viewResolutionScale;
		}
		public	float GetViewResolutionScale()
		{
			return viewResolutionScale;
		}

		/// <summary>
		/// Accepts any int; no clamping happens here, so any limit must be applied by whoever reads
		/// the value.
		/// </summary>
		public	void SetAnisotropicFilterValue(int anisotropicFilterValue)
		{
			dispatched	|= ( this.anisotropicFilterValue != anisotropicFilterValue );
			this.anisotropicFilterValue	= anisotropicFilterValue;
		}
		public	int GetAnisotropicFilterValue()
		{
			return anisotropicFilterValue;
		}

		public	void SetMipmapBiasValue(float mipmapBiasValue)
		{
			// Negative values are allowed and stored as given, as the default -0.5 shows.
			dispatched	|= ( this.mipmapBiasValue != mipmapBiasValue );
			this.mipmapBiasValue	= mipmapBiasValue;
		}
		public	float GetMipmapBiasValue()
		{
			return mipmapBiasValue;
		}

		public	void SetDynamicRangeCompression(float dynamicRangeCompression)
		{
			// Stored without validation, so zero or negative values reach whoever reads the
			// getter.
			dispatched	|= ( this.dynamicRangeCompression != dynamicRangeCompression );
			this.dynamicRangeCompression	= dynamicRangeCompression;
		}
		public	float GetDynamicRangeCompression()
		{
			return dynamicRangeCompression;
		}

		public	void SetFNumber(float fNumber)
		{
			// Stored as given, like the plane-in-focus value below; this class never checks them
			// against each other.
			dispatched	|= ( this.fNumber != fNumber );
			this.fNumber	= fNumber;
		}
		public	float GetFNumber()
		{
			return fNumber;
		}

		public	void SetPlaneInFocus(float planeInFocus)
		{
			dispatched	|= ( this.planeInFocus != planeInFocus );
			this.planeInFocus	= planeInFocus;
		}
		public	float GetPlaneInFocus()
		{
			return planeInFocus;
		}

		public	void SetIndividualLightEnabled(bool individualLightEnabled)
		{
			dispatched	|= ( this.individualLightEnabled != individualLightEnabled );
			this.individualLightEnabled	= individualLightEnabled;
		}
		public	bool IsIndividualLightEnabled()
		{
			return individualLightEnabled;
		}

		public	void SetAuxiliaryLightEnabled(bool auxiliaryLightEnabled)
		{
			dispatched	|= ( this.auxiliaryLightEnabled != auxiliaryLightEnabled );
			this.auxiliaryLightEnabled	= auxiliaryLightEnabled;
		}
		public	bool IsAuxiliaryLightEnabled()
		{
			return auxiliaryLightEnabled;
		}

		public	void SetEnvironmentLightEnabled(bool environmentLightEnabled)
		{
			dispatched	|= ( this.environmentLightEnabled != environmentLightEnabled );
			this.environmentLightEnabled	= environmentLightEnabled;
		}
		public	bool IsEnvironmentLightEnabled()
		{
			return environmentLightEnabled;
		}

		public	void SetEmissiveLightEnabled(bool emissiveLightEnabled)
		{
			dispatched	|= ( this.emissiveLightEnabled != emissiveLightEnabled );
			this.emissiveLightEnabled	= emissiveLightEnabled;
		}
		public	bool IsEmissiveLightEnabled()
		{
			return emissiveLightEnabled;
		}

		public	void SetDynamicShadowEnabled(bool dynamicShadowEnabled)
		{
			dispatched	|= ( this.dynamicShadowEnabled != dynamicShadowEnabled );
			this.dynamicShadowEnabled	= dynamicShadowEnabled;
		}
		public	bool IsDynamicShadowEnabled()
		{
			return dynamicShadowEnabled;
		}

		public	void SetRadiationFogEnabled(bool radiationFogEnabled)
		{
			// Switching this flag does not touch RadiationFog's static list; instances stay
			// registered whatever its value.
			dispatched	|= ( this.radiationFogEnabled != radiationFogEnabled );
			this.radiationFogEnabled	= radiationFogEnabled;
		}
		public	bool IsRadiationFogEnabled()
		{
			return radiationFogEnabled;
		}

		public	void SetEdgeContextEnabled(bool edgeContextEnabled)
		{
			dispatched	|= ( this.edgeContextEnabled != edgeContextEnabled );
			this.edgeContextEnabled	= edgeContextEnabled;
		}
		public	bool IsEdgeContextEnabled()
		{
			return edgeContextEnabled;
		}

		public	void SetIntermediateSurfaceEnabled(bool intermediateSurfaceEnabled)
		{
			dispatched	|= ( this.intermediateSurfaceEnabled != intermediateSurfaceEnabled );
			this.intermediateSurfaceEnabled	= intermediateSurfaceEnabled;
		}
		public	bool IsIntermediateSurfaceEnabled()
		{
			return intermediateSurfaceEnabled;
		}

		public	void SetDepthComparisonEnabled(bool depthComparisonEnabled)
		{
			dispatched	|= ( this.depthComparisonEnabled != depthComparisonEnabled );
			this.depthComparisonEnabled	= depthComparisonEnabled;
		}
		public	bool IsDepthComparisonEnabled()
		{
			return depthComparisonEnabled;
		}

		public	void SetDepthOfFieldEnabled(bool depthOfFieldEnabled)
		{
			dispatched	|= ( this.depthOfFieldEnabled != depthOfFieldEnabled );
			this.depthOfFieldEnabled	= depthOfFieldEnabled;
		}
		public	bool IsDepthOfFieldEnabled()
		{
			return depthOfFieldEnabled;
		}

		public	void SetDirectionalBlurEnabled(bool directionalBlurEnabled)
		{
			dispatched	|= ( this.directionalBlurEnabled != directionalBlurEnabled );
			this.directionalBlurEnabled	= directionalBlurEnabled;
		}
		public	bool IsDirectionalBlurEnabled()
		{
			return directionalBlurEnabled;
		}

		public	void SetChromaticAberrationEnabled(bool chromaticAberrationEnabled)
		{
			dispatched	|= ( this.chromaticAberrationEnabled != chromaticAberrationEnabled );
			this.chromaticAberrationEnabled	= chromaticAberrationEnabled;
		}
		public	bool IsChromaticAberrationEnabled()
		{
			return chromaticAberrationEnabled;
		}

		public	void SetVeilingGlareEnabled(bool veilingGlareEnabled)
		{
			dispatched	|= ( this.veilingGlareEnabled != veilingGlareEnabled );
			this.veilingGlareEnabled	= veilingGlareEnabled;
		}
		public	bool IsVeilingGlareEnabled()
		{
			return veilingGlareEnabled;
		}

		public	void SetOpticalVignetteEnabled(bool opticalVignetteEnabled)
		{
			dispatched	|= ( this.opticalVignetteEnabled != opticalVignetteEnabled );
			this.opticalVignetteEnabled	= opticalVignetteEnabled;
		}
		public	bool IsOpticalVignetteEnabled()
		{
			return opticalVignetteEnabled;
		}

		public	void SetColorCorrectionEnabled(bool colorCorrectionEnabled)
		{
			dispatched	|= ( this.colorCorrectionEnabled != colorCorrectionEnabled );
			this.colorCorrectionEnabled	= colorCorrectionEnabled;
		}
		public	bool IsColorCorrectionEnabled()
		{
			return colorCorrectionEnabled;
		}

		public	void SetColorGradeEnabled(bool colorGradeEnabled)
		{
			dispatched	|= ( this.colorGradeEnabled != colorGradeEnabled );
			this.colorGradeEnabled	= colorGradeEnabled;
		}
		public	bool IsColorGradeEnabled()
		{
			return colorGradeEnabled;
		}

		public	void SetSurfaceBreakEnabled(bool surfaceBreakEnabled)
		{
			dispatched	|= ( this.surfaceBreakEnabled != surfaceBreakEnabled );
			this.surfaceBreakEnabled	= surfaceBreakEnabled;
		}
		public	bool IsSurfaceBreakEnabled()
		{
			return surfaceBreakEnabled;
		}

		public	void SetAntiAliasEnabled(bool antiAliasEnabled)
		{
			dispatched	|= ( this.antiAliasEnabled != antiAliasEnabled );
			this.antiAliasEnabled	= antiAliasEnabled;
		}
		public	bool IsAntiAliasEnabled()
		{
			return antiAliasEnabled;
		}

		public	void SetLowPrecisionProofEnabled(bool lowPrecisionProofEnabled)
		{
			// Follows the same raise-only pattern as every setter, so turning this on and back off
			// within one tick still reports a change.
			dispatched	|= ( this.lowPrecisionProofEnabled != lowPrecisionProofEnabled );
			this.lowPrecisionProofEnabled	= lowPrecisionProofEnabled;
		}
		public	bool IsLowPrecisionProofEnabled()
		{
			return lowPrecisionProofEnabled;
		}

		public	void SetBrokenCompilerProofEnabled(bool brokenCompilerProofEnabled)
		{
			dispatched	|= ( this.brokenCompilerProofEnabled != brokenCompilerProofEnabled );
			this.brokenCompilerProofEnabled	= brokenCompilerProofEnabled;
		}
		public	bool IsBrokenCompilerProofEnabled()
		{
			return brokenCompilerProofEnabled;
		}

		public	void SetColorCorrectionReplacementEnabled(bool colorCorrectionReplacementEnabled)
		{
			dispatched	|= ( this.colorCorrectionReplacementEnabled != colorCorrectionReplacementEnabled );
			this.colorCorrectionReplacementEnabled	= colorCorrectionReplacementEnabled;
		}
		public	bool IsColorCorrectionReplacementEnabled()
		{
			return colorCorrectionReplacementEnabled;
		}

		public	void SetDepthOfFieldRecursion(int depthOfFieldRecursion)
		{
			// Compared as ints, so any different count, including zero or negative, raises the
			// change flag.
			dispatched	|= ( this.depthOfFieldRecursion != depthOfFieldRecursion );
			this.depthOfFieldRecursion	= depthOfFieldRecursion;
		}
		public	int GetDepthOfFieldRecursion()
		{
			return depthOfFieldRecursion;
		}

		public	void SetEditorEncodeType(EditorEncodeType editorEncodeType)
		{
			// Enum values are compared by their underlying numbers, so choosing the same entry
			// again raises no change.
			dispatched	|= ( this.editorEncodeType != editorEncodeType );
			this.editorEncodeType	= editorEncodeType;
		}
		public	EditorEncodeType GetEditorEncodeType()
		{
			return editorEncodeType;
		}

		public	void SetRenderAbstractEnabled(bool renderAbstractEnabled)
		{
			dispatched	|= ( this.renderAbstractEnabled != renderAbstractEnabled );
			this.renderAbstractEnabled	= renderAbstractEnabled;
		}
		public	bool IsRenderAbstractEnabled()
		{
			return renderAbstractEnabled;
		}
		public	void SetDebugOverlayEnabled(bool debugOverlayEnabled)
		{
			dispatched	|= ( this.debugOverlayEnabled != debugOverlayEnabled );
			this.debugOverlayEnabled	= debugOverlayEnabled;
		}
		public	bool IsDebugOverlayEnabled()
		{
			return debugOverlayEnabled;
		}
		public	void SetDebugValue(float debugValue)
		{
			// Exact float comparison, as in the other float setters, so even a tiny difference
			// counts as a change.
			dispatched	|= ( this.debugValue != debugValue );
			this.debugValue	= debugValue;
		}
		public	float GetDebugValue()
		{
			return debugValue;
		}
		public	void SetDebugEnabled(bool debugEnabled)
		{
			// The flag is shared by all settings and records no field, so IsChanged cannot tell
			// which setting changed, only that at least one did.
			dispatched	|= ( this.debugEnabled != debugEnabled );
			this.debugEnabled	= debugEnabled;
		}
		public	bool IsDebugEnabled()
		{
			return debugEnabled;
		}
	}
}
