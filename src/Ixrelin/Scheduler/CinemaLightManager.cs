/*
 * A scheduler listener that owns one cut scene's lighting objects. On schedule start it builds a
 * CinemaLights root holding a SubLights child with three auxiliary lights and a light target, plus
 * child objects for depth of field, shadow, light context, attenuator, background context,
 * modulator and individual light, all tagged Cut. On schedule end it destroys the root and clears
 * every reference. Clips reach these objects through the properties, the Play and Stop pairs add
 * and remove named animation clips, and each frame a changed time scale is pushed to every
 * animation.
 */
using System.Collections.Generic;
using Ixrelin.Renderer;
using UnityEngine;

namespace Ixrelin.Scheduler{
    public class CinemaLightManager : ISchedulerListener
    {
        /// <summary>
        /// Number of auxiliary lights created under SubLights; they are named Light1 through Light3
        /// and sit in _lights at indices 0 to 2.
        /// </summary>
        public const int LIGHT_MAX = 3;

        private GameObject _cinemaLightsObject = null;
        private GameObject _subLightsObject = null;
        private Animation _subLightsAnimation = null;
        private DepthOfFieldFNumber _depthOfField = null;
        private Animation _depthOfFieldAnimation = null;
        private DynamicShadow _dynamicShadow = null;
        private LightContext _lightContext = null;
        private Animation _lightContextAnimation = null;
        private AuxiliaryLightAttenuator _lightAttenuator = null;
        private Animation _lightAttenuatorAnimation = null;
        /// <summary>
        /// Filled in creation order, so GetLight(0) is Light1; the list is cleared on release.
        /// </summary>
        private List<AuxiliaryLight> _lights = new List<AuxiliaryLight>();
        private AuxiliaryLightTarget _lightTarget = null;
        private BehindContext _behindContext = null;
        private Animation _behindContextAnimation = null;
        private LightModulator _lightModulator = null;
        private Animation _lightModulatorAnimation = null;
        private IndividualLight _individualLight = null;
        private Animation _individualLightAnimation = null;
        /// <summary>
        /// Last time scale applied to the animations. Starting at 0 means the first frame after
        /// creation applies any nonzero scale.
        /// </summary>
        private float _speed = 0.0f;

        #region Scheduler Event

        void ISchedulerListener.OnStartOfSchedule(Scheduler scheduler, uint currentFrame)
        {
            // Every object is created here, so the accessors below return null before schedule
            // start and after schedule end.
            CreateCinemaLightsObject(Ixrelin.Renderer.RenderContext.ControlSectionType.Cut);
        }

        void ISchedulerListener.OnEndOfSchedule(Scheduler scheduler, uint currentFrame)
        {
            ReleaseCinemaLightsObject();
        }

        void ISchedulerListener.OnEndOfBlock(Scheduler scheduler, uint currentFrame, int nextBlockIndex, int nextBlockInstanceIndex)
        {
        }

        void ISchedulerListener.OnCurrentFrame(Scheduler scheduler, uint currentFrame)
        {
            var speed = App.Api.GetTimeScale();
            // The animations are touched only when the time scale changes, so most frames cost one
            // float comparison.
            if (_speed != speed)
            {
                _speed = speed;
                SetAnimationSpeed(speed);
            }
        }

        int ISchedulerListener.OnSelectedNextBlock(Scheduler scheduler, int nextBlockInstanceIndex)
        {
            // Passes the scheduler's choice through unchanged; this listener never redirects
            // blocks and never pauses the schedule.
            return nextBlockInstanceIndex;
        }

        bool ISchedulerListener.OnIsPauseOfSchedule(Scheduler scheduler)
        {
            return false;
        }

        void ISchedulerListener.OnAbortOfSchedule(Scheduler scheduler,uint currentFrame)
        {
        }

        void ISchedulerListener.OnReceiveParentData(Scheduler scheduler, object data)
        {
        }

        void ISchedulerListener.OnReleaseOfSchedule(Scheduler scheduler)
        {
        }

        void ISchedulerListener.OnAfterReleaseOfSchedule(Scheduler scheduler)
        {
        }

        #endregion
        public GameObject SubLightsObject
        {
            get
            {
                return this._subLightsObject;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for indices outside 0 to LIGHT_MAX - 1, and for any
        /// index while the lights are not created.
        /// </summary>
        public AuxiliaryLight GetLight(int index)
        {
            return _lights[index];
        }

        /// <summary>
        /// Linear search over the three lights by GameObject. It returns -1 when the object is not
        /// one of them, for example the SubLights parent itself.
        /// </summary>
        public int IndexOfSubLight(GameObject gameObject)
        {
            for (var index = 0; index < _lights.Count; index++ )
            {
                if (_lights[index].gameObject == gameObject)
                {
                    return index;
                }
            }

            return -1;
        }

        public DynamicShadow DynamicShadow
        {
            get
            {
                return this._dynamicShadow;
            }
        }

        public AuxiliaryLightAttenuator LightAttenuator
        {
            get
            {
                return this._lightAttenuator;
            }
        }

        public AuxiliaryLightTarget LightTarget
        {
            get
            {
                return this._lightTarget;
            }
        }

        public LightContext LightContext
        {
            get
            {
                return this._lightContext;
            }
        }

        public BehindContext BehindContext
        {
            get
            {
                return this._behindContext;
            }
        }

        /// <summary>
        /// Exposed through the DepthOfField type, while the stored component is the
        /// DepthOfFieldFNumber that FNumber reads and writes.
        /// </summary>
        public DepthOfField DepthOfField
        {
            get
            {
                return this._depthOfField;
            }
        }

        public LightModulator LightModulator
        {
            get
            {
                return this._lightModulator;
            }
        }

        public IndividualLight IndividualLight
        {
            get
            {
                return this._individualLight;
            }
        }

        /// <summary>
        /// Creates a GameObject named after T and parents it under the given object. It deactivates
        /// the object before adding T, so the component's Awake and OnEnable do not run yet, and
        /// returns the component for the caller to activate when needed.
        /// </summary>
        static T AddChildren<T>(GameObject parent) where T : MonoBehaviour
        {
            var gameObject = new GameObject(typeof(T).Name);
            gameObject.transform.parent = parent.transform;
            gameObject.SetActive(false);
            var component = gameObject.AddComponent<T>();
            return component;
        }

        private void CreateCinemaLightsObject(Ixrelin.Renderer.RenderContext.ControlSectionType controlSectionType)
        {
            _cinemaLightsObject = new GameObject("CinemaLights");
            _subLightsObject = new GameObject("SubLights");
            _subLightsObject.transform.parent = _cinemaLightsObject.transform;
            _subLightsAnimation = _subLightsObject.AddComponent<Animation>();

            // Indices run from 1 to LIGHT_MAX, giving the names Light1, Light2 and Light3. Each
            // light is activated at once, but SubLights is deactivated afterwards, so none runs
            // until a sub-light animation activates the parent.
            for (int index = 1; index <= LIGHT_MAX; index++)
            {
                var light = AddChildren<AuxiliaryLight>(_subLightsObject);
                light.name = "Light" + index;
                light.gameObject.SetActive(true);
                light.SetControlSectionType(controlSectionType);
                _lights.Add(light);
            }

            // The light target sits on SubLights itself, so it shares that object's active state
            // and its Animation component.
            _lightTarget = _subLightsObject.AddComponent<AuxiliaryLightTarget>();
            _lightTarget.SetControlSectionType(controlSectionType);
            _subLightsObject.SetActive(false);

            // The remaining objects start inactive from AddChildren; PlayAnimation,
            // SetEnableDepthOfField or a clip calling SetActive(true) turns them on.
            _depthOfField = AddChildren<DepthOfFieldFNumber>(_cinemaLightsObject);
            _depthOfField.gameObject.name = "DepthOfField";
            _depthOfFieldAnimation = _depthOfField.gameObject.AddComponent<Animation>();
            _depthOfField.SetControlSectionType(controlSectionType);

            // The dynamic shadow gets no Animation component, so SetAnimationSpeed never touches
            // it.
            _dynamicShadow = AddChildren<DynamicShadow>(_cinemaLightsObject);
            _dynamicShadow.SetControlSectionType(controlSectionType);

            _lightContext = AddChildren<LightContext>(_cinemaLightsObject);
            _lightContextAnimation = _lightContext.gameObject.AddComponent<Animation>();
            _lightContext.SetControlSectionType(controlSectionType);

            _lightAttenuator = AddChildren<AuxiliaryLightAttenuator>(_cinemaLightsObject);
            _lightAttenuatorAnimation = _lightAttenuator.gameObject.AddComponent<Animation>();
            _lightAttenuator.SetControlSectionType(controlSectionType);

            _behindContext = AddChildren<BehindContext>(_cinemaLightsObject);
            _behindContextAnimation = _behindContext.gameObject.AddComponent<Animation>();
            _behindContext.SetControlSectionType(controlSectionType);

            _lightModulator = AddChildren<LightModulator>(_cinemaLightsObject);
            _lightModulatorAnimation = _lightModulator.gameObject.AddComponent<Animation>();
            _lightModulator.SetControlSectionType(controlSectionType);

            _individualLight = AddChildren<IndividualLight>(_cinemaLightsObject);
            _individualLightAnimation = _individualLight.gameObject.AddComponent<Animation>();
            _individualLight.SetControlSectionType(controlSectionType);
        }

        /// <summary>
        /// Clears the list, then destroys the root, which removes every child with it, and nulls
        /// all references so the next schedule start builds a fresh set. Unity defers the actual
        /// destruction to the end of the frame.
        /// </summary>
        private void ReleaseCinemaLightsObject()
        {
            _lights.Clear();
            Component.Destroy(_cinemaLightsObject);
            _cinemaLightsObject = null;
            _depthOfField = null;
            _dynamicShadow = null;
            _lightContext = null;
            _lightAttenuator = null;
            _lightTarget = null;
            _subLightsObject = null;
            _behindContext = null;
            _lightModulator = null;
            _individualLight = null;
            _subLightsAnimation = null;
            _depthOfFieldAnimation = null;
            _lightContextAnimation = null;
            _lightAttenuatorAnimation = null;
            _behindContextAnimation = null;
            _lightModulatorAnimation = null;
            _individualLightAnimation = null;
            // Resetting the cached speed makes the next schedule reapply the time scale to its new
            // animations.
            _speed = 0.0f;
        }

        /// <summary>
        /// Activates or deactivates the depth-of-field object and sets its constant context to the
        /// opposite state; it does nothing when the objects do not exist.
        /// </summary>
        public void SetEnableDepthOfField(bool value)
        {
            if (_depthOfField != null)
            {
                _depthOfField.gameObject.SetActive(value);
                _depthOfField.SetConstantContextEnabled( ! value);
            }
        }

        public bool IsEnableDepthOfField()
        {
            // Checks whether its GameObject is active, the state SetEnableDepthOfField changes.
            return _depthOfField != null && _depthOfField.gameObject.activeSelf; 
        }

        /// <summary>
        /// Dereferences the component directly, so it needs the objects that exist only between
        /// schedule start and end.
        /// </summary>
        public float FNumber
        {
            set
            {
                _depthOfField.fNumber = value;
            }

            get
            {
                return _depthOfField.fNumber;
            }
        }

        /// <summary>
        /// Queues the named clip on the SubLights animation and sets the target's near and middle
        /// flags. The flags are set even when the clip is not found and nothing plays.
        /// </summary>
        public void PlaySubLightAnimation(string animationName, bool nearEnabled, bool middleEnabled)
        {
            PlayAnimation(_subLightsAnimation, animationName);
            _lightTarget.SetNearEnabled(nearEnabled);
            _lightTarget.SetMiddleEnabled(middleEnabled);
        }

        public void StopSubLightAnimation(string animationName)
        {
            StopAnimation(_subLightsAnimation, animationName);
        }

        public void PlayLightAttenuatorAnimation(string animationName)
        {
            PlayAnimation(_lightAttenuatorAnimation, animationName);
        }

        public void StopLightAttenuatorAnimation(string animationName)
        {
            StopAnimation(_lightAttenuatorAnimation, animationName);
        }

        public void PlayLightModulatorAnimation(string animationName)
        {
            PlayAnimation(_lightModulatorAnimation, animationName);
        }

        public void StopLightModulatorAnimation(string animationName)
        {
            StopAnimation(_lightModulatorAnimation, animationName);
        }

        public void PlayLightContextAnimation(string animationName)
        {
            PlayAnimation(_lightContextAnimation, animationName);
        }

        public void StopLightContextAnimation(string animationName)
        {
            StopAnimation(_lightContextAnimation, animationName);
        }

        public void PlayBehindContextAnimation(string animationName)
        {
            PlayAnimation(_behindContextAnimation, animationName);
        }

        public void StopBehindContextAnimation(string animationName)
        {
            StopAnimation(_behindContextAnimation, animationName);
        }

        /// <summary>
        /// Depth of field is enabled before its animation plays and disabled after it stops, so its
        /// active state follows the animation.
        /// </summary>
        public void PlayDepthOfFieldAnimation(string animationName)
        {
            SetEnableDepthOfField(true);
            PlayAnimation(_depthOfFieldAnimation, animationName);
        }

        public void StopDepthOfFieldAnimation(string animationName)
        {
            StopAnimation(_depthOfFieldAnimation, animationName);
            SetEnableDepthOfField(false);
        }

        public void PlayIndividualLightAnimation(string animationName)
        {
            PlayAnimation(_individualLightAnimation, animationName);
        }

        public void StopIndividualLightAnimation(string animationName)
        {
            StopAnimation(_individualLightAnimation, animationName);
        }

        /// <summary>
        /// Looks the clip up in the cut scene pack, and an unknown name leaves the object
        /// untouched. Otherwise it activates the object, adds the clip under its name, sets the
        /// clip's speed to the current time scale and queues it behind any clip already playing.
        /// </summary>
        static void PlayAnimation(Animation animation, string animationName)
        {
            var animationClip = CutScenePackManager.Instance.FindAnimationResource(animationName);
            if (animationClip == null)
            {
                return;
            }

            animation.gameObject.SetActive(true);
            animation.AddClip(animationClip, animationName);
            animation[animationName].speed = App.Api.GetTimeScale();
            animation.PlayQueued(animationName);
        }

        /// <summary>
        /// Returns at once when no clip is registered under the name. Otherwise it stops the clip
        /// if it is playing and removes it. Once the component holds no clips, it deactivates the
        /// object, which pairs with the activation in PlayAnimation.
        /// </summary>
        static void StopAnimation(Animation animation, string animationName)
        {
            if (animation[animationName] == null)
            {
                return;
            }

            if (animation.IsPlaying(animationName))
            {
                animation.Stop(animationName);
            }

            animation.RemoveClip(animationName);

            if (animation.GetClipCount() == 0)
            {
                animation.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Applies one speed to every state of all seven Animation components; each component must
        /// exist, so this needs the objects built on schedule start.
        /// </summary>
        public void SetAnimationSpeed(float speed)
        {
            SetAnimationSpeed(_subLightsAnimation, speed);
            SetAnimationSpeed(_lightAttenuatorAnimation, speed);
            SetAnimationSpeed(_lightContextAnimation, speed);
            SetAnimationSpeed(_behindContextAnimation, speed);
            SetAnimationSpeed(_depthOfFieldAnimation, speed);
            SetAnimationSpeed(_lightModulatorAnimation, speed);
            SetAnimationSpeed(_individualLightAnimation, speed);
        }

        static void SetAnimationSpeed(Animation animation, float speed)
        {
            // Enumerating an Animation yields its AnimationState objects, so every clip added by
            // PlayAnimation gets the new speed.
            var it =  animation.GetEnumerator();
            while (it.MoveNext())
            {
                (it.Current as AnimationState).speed = speed;
            }
        }

    };
}
