/*
 * A single shared instance caches references to the registration lists of twenty component types.
 * UpdateEvenEditMode must run before the getters are useful, because it pulls each list from its
 * type's GetContainer. LightContext, LightModulator and OpticalVignette hand back their static
 * lists themselves, so the cached fields for those track later enables and disables without
 * another update. Until the first update, each getter returns a fresh empty list instead of null,
 * so callers can loop without null checks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{

	public class LightManager 
	{
		// 定期更新
		// 入り乱れが存在している可能性があるため、遅延更新しない

		private List<IndividualLight>			individualLightContainer			= null;
		/// <summary>
		/// Every container field starts null and is filled only by UpdateEvenEditMode; the getters
		/// below substitute an empty list while a field is still null.
		/// </summary>
		private List<AuxiliaryLight>			auxiliaryLightContainer				= null;
		private List<EnvironmentLight>			environmentLightContainer			= null;
		private List<RadiationFog>				radiationFogContainer				= null;
		private List<DynamicShadow>				dynamicShadowContainer				= null;
		private	List<DepthOfField>				depthOfFieldContainer				= null;
		private	List<ChromaticAberration>		chromaticAberrationContainer		= null;
		private	List<VeilingGlare>				veilingGlareContainer				= null;
		private	List<OpticalVignette>			opticalVignetteContainer			= null;
		private	List<ColorCorrection>			colorCorrectionContainer			= null;
		private	List<ColorGrade>				colorGradeContainer					= null;
		private	List<SurfaceBreak>				surfaceBreakContainer				= null;
		private	List<SurfaceBlend>				surfaceBlendContainer				= null;
		private	List<LightModulator>			lightModulatorContainer				= null;
		private	List<AuxiliaryLightAttenuator>	auxiliaryLightAttenuatorContainer	= null;
		private	List<AuxiliaryLightTarget>		auxiliaryLightTargetContainer		= null;
		/// <summary>
		/// Holds the same list object as LightContext's static container, in the section-type order
		/// left by the last sort.
		/// </summary>
		private	List<LightContext>				lightContextContainer				= null;
		private	List<BehindContext>				behindContextContainer				= null;
		private	List<WindContext>				windContextContainer				= null;
		private	List<EmissionContext>			emissionContextContainer			= null;


		//--------------------------------------

		private	static	LightManager	s_lightManager	= new LightManager();


		/// <summary>
		/// The static initializer builds the instance when the class is first used, and every
		/// caller of GetInstance shares that one set of cached references.
		/// </summary>
		public	static	LightManager	GetInstance()
		{
			return	s_lightManager;
		}


		//--------------------------------------

		public	void	UpdateEvenEditMode()
		{
			// 定期更新項目
			{
				// Each line stores whatever list GetContainer returns, and no copy is made here.
				// Where that is the type's static list, editing the returned list edits the
				// registrations themselves.
				individualLightContainer			= IndividualLight.GetContainer();
				auxiliaryLightContainer				= AuxiliaryLight.GetContainer();
				environmentLightContainer			= EnvironmentLight.GetContainer();
				radiationFogContainer				= RadiationFog.GetContainer();
				dynamicShadowContainer				= DynamicShadow.GetContainer();
				depthOfFieldContainer				= DepthOfField.GetContainer();
				chromaticAberrationContainer		= ChromaticAberration.GetContainer();
				veilingGlareContainer				= VeilingGlare.GetContainer();
				// OpticalVignette, LightModulator and LightContext sort their static lists by
				// section type inside GetContainer, so each run of this update re-orders those
				// registrations. Equal section types have no fixed order.
				opticalVignetteContainer			= OpticalVignette.GetContainer();
				colorCorrectionContainer			= ColorCorrection.GetContainer();
				colorGradeContainer					= ColorGrade.GetContainer();
				surfaceBreakContainer				= SurfaceBreak.GetContainer();
				surfaceBlendContainer				= SurfaceBlend.GetContainer();
				lightModulatorContainer				= LightModulator.GetContainer();
				auxiliaryLightAttenuatorContainer	= AuxiliaryLightAttenuator.GetContainer();
				auxiliaryLightTargetContainer		= AuxiliaryLightTarget.GetContainer();
				lightContextContainer				= LightContext.GetContainer();
				behindContextContainer				= BehindContext.GetContainer();
				windContextContainer				= WindContext.GetContainer();
				emissionContextContainer			= EmissionContext.GetContainer();
			}
		}


		//--------------------------------------

		public	List<IndividualLight> GetIndividualLightContainer()
		{
			// While the field is null, each call yields a new empty list that is not stored.
			// Anything added to it is lost, and two calls return different objects.
			return (individualLightContainer				!= null) ? (individualLightContainer				): (new List<IndividualLight>());
		}


		public	List<AuxiliaryLight> GetAuxiliaryLightContainer()
		{
			return (auxiliaryLightContainer					!= null) ? (auxiliaryLightContainer					): (new List<AuxiliaryLight>());
		}


		public	List<EnvironmentLight> GetEnvironmentLightContainer()
		{
			return (environmentLightContainer				!= null) ? (environmentLightContainer				): (new List<EnvironmentLight>());
		}


		public	List<RadiationFog> GetRadiationFogContainer()
		{
			return (radiationFogContainer					!= null) ? (radiationFogContainer					): (new List<RadiationFog>());
		}


		public	List<DynamicShadow> GetDynamicShadowContainer()
		{
			return (dynamicShadowContainer					!= null) ? (dynamicShadowContainer					): (new List<DynamicShadow>());
		}


		public	List<DepthOfField> GetDepthOfFieldContainer()
		{
			return (depthOfFieldContainer					!= null) ? (depthOfFieldContainer					): (new List<DepthOfField>());
		}


		public	List<ChromaticAberration> GetChromaticAberrationContainer()
		{
			// Once set, the cached reference itself is returned, so repeated calls after an update
			// give the same object.
			return (chromaticAberrationContainer			!= null) ? (chromaticAberrationContainer			): (new List<ChromaticAberration>());
		}


		public	List<VeilingGlare> GetVeilingGlareContainer()
		{
			return (veilingGlareContainer					!= null) ? (veilingGlareContainer					): (new List<VeilingGlare>());
		}


		public	List<OpticalVignette> GetOpticalVignetteContainer()
		{
			return (opticalVignetteContainer				!= null) ? (opticalVignetteContainer				): (new List<OpticalVignette>());
		}


		public	List<ColorCorrection> GetColorCorrectionContainer()
		{
			return (colorCorrectionContainer				!= null) ? (colorCorrectionContainer				): (new List<ColorCorrection>());
		}


		public	List<ColorGrade> GetColorGradeContainer()
		{
			return (colorGradeContainer						!= null) ? (colorGradeContainer						): (new List<ColorGrade>());
		}


		public	List<SurfaceBreak> GetSurfaceBreakContainer()
		{
			return (surfaceBreakContainer					!= null) ? (surfaceBreakContainer					): (new List<SurfaceBreak>());
		}


		public	List<SurfaceBlend> GetSurfaceBlendContainer()
		{
			return (surfaceBlendContainer					!= null) ? (surfaceBlendContainer					): (new List<SurfaceBlend>());
		}


		public	List<LightModulator> GetLightModulatorContainer()
		{
			// After an update the LightModulator list comes back in ascending section-type order;
			// components enabled since then are appended at the end, unsorted.
			return (lightModulatorContainer					!= null) ? (lightModulatorContainer					): (new List<LightModulator>());
		}


		public	List<AuxiliaryLightAttenuator> GetAuxiliaryLightAttenuatorContainer()
		{
			return (auxiliaryLightAttenuatorContainer		!= null) ? (auxiliaryLightAttenuatorContainer		): (new List<AuxiliaryLightAttenuator>());
		}


		public	List<AuxiliaryLightTarget> GetAuxiliaryLightTargetContainer()
		{
			return (auxiliaryLightTargetContainer			!= null) ? (auxiliaryLightTargetContainer			): (new List<AuxiliaryLightTarget>());
		}


		public	List<LightContext> GetLightContextContainer()
		{
			// LightContext instances enabled after the last update sit at the end of this list
			// until UpdateEvenEditMode sorts it again.
			return (lightContextContainer					!= null) ? (lightContextContainer					): (new List<LightContext>());
		}


		public	List<BehindContext> GetBehindContextContainer()
		{
			return (behindContextContainer					!= null) ? (behindContextContainer					): (new List<BehindContext>());
		}


		public	List<WindContext> GetWindContextContainer()
		{
			return (windContextContainer					!= null) ? (windContextContainer					): (new List<WindContext>());
		}


		public	List<EmissionContext> GetEmissionContextContainer()
		{
			// Before the first UpdateEvenEditMode this returns an empty list even if
			// EmissionContext components are already enabled, because the field has not been
			// filled yet.
			return (emissionContextContainer				!= null) ? (emissionContextContainer				): (new List<EmissionContext>());
		}
	}
}
