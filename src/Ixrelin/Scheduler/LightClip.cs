/*
 * Plays a named light animation on the cut-scene light manager when the clip is entered and stops
 * it when the clip is exited. AnimationType picks which of seven play and stop pairs is used, and
 * AnimationName is passed to both. Only SubLight reads the near and middle flags; the other types
 * ignore them.
 */
using Ixrelin.Renderer;
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class LightClip : ResizableClip
	{
		public enum AnimationTypes
		{
			SubLight,
			Attenuator,
			Context,
			BehindContext,
			DepthOfField,
			LightModulator,
			IndividualLight
		}

		[SerializeField]
		private LightClip.AnimationTypes _animationType;

		[SerializeField]
		private string _animationName;

		[SerializeField]
		private bool _middleEnabled;

		/// <summary>
		/// Near defaults on and middle defaults off, so a SubLight clip starts with near only.
		/// </summary>
		[SerializeField]
		private bool _nearEnabled = true;

		public LightClip.AnimationTypes AnimationType
		{
			get
			{
				return this._animationType;
			}
			set
			{
				this._animationType = value;
			}
		}

		public string AnimationName
		{
			get
			{
				return this._animationName;
			}
			set
			{
				this._animationName = value;
			}
		}

		public bool NearEnabled
		{
			get
			{
				return this._nearEnabled;
			}
			set
			{
				this._nearEnabled = value;
			}
		}

		public bool MiddleEnabled
		{
			get
			{
				return this._middleEnabled;
			}
			set
			{
				this._middleEnabled = value;
			}
		}

		protected override void OnEnter(ClipParameter clipParameter)
		{
			CinemaLightManager lightManager = CutScenePlayer.Instance.LightManager;
			// A value outside the enum matches no case, and nothing is played.
			switch (this.AnimationType)
			{
			case LightClip.AnimationTypes.SubLight:
				lightManager.PlaySubLightAnimation(this.AnimationName, this.NearEnabled, this.MiddleEnabled);
				break;
			case LightClip.AnimationTypes.Attenuator:
				lightManager.PlayLightAttenuatorAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.Context:
				lightManager.PlayLightContextAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.BehindContext:
				lightManager.PlayBehindContextAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.DepthOfField:
				lightManager.PlayDepthOfFieldAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.LightModulator:
				lightManager.PlayLightModulatorAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.IndividualLight:
				lightManager.PlayIndividualLightAnimation(this.AnimationName);
				break;
			}
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			CinemaLightManager lightManager = CutScenePlayer.Instance.LightManager;
			// This switch must mirror the OnEnter one. Changing AnimationType or AnimationName
			// while the clip runs would stop a different animation than the one started.
			switch (this.AnimationType)
			{
			case LightClip.AnimationTypes.SubLight:
				lightManager.StopSubLightAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.Attenuator:
				lightManager.StopLightAttenuatorAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.Context:
				lightManager.StopLightContextAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.BehindContext:
				lightManager.StopBehindContextAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.DepthOfField:
				lightManager.StopDepthOfFieldAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.LightModulator:
				lightManager.StopLightModulatorAnimation(this.AnimationName);
				break;
			case LightClip.AnimationTypes.IndividualLight:
				lightManager.StopIndividualLightAnimation(this.AnimationName);
				break;
			}
		}
	}
}
