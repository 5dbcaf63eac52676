/*
 * Defines a set of Unity components that each hold the settings for one render feature and sit in
 * a per-type static list for as long as they are enabled. Consumers read the enabled instances
 * through GetContainer, which for most types first sorts the list in place by control section
 * type. EdgeContext instead pushes itself onto MicrofacetBRDF components under a target object,
 * where the higher identifier wins, and derives texture transform vectors from its rotation
 * setting. DebugManager is a polled singleton that creates or destroys a RenderDebug object to
 * follow RenderContext's debug flag and keeps the manager's cameras on one pose. IndividualLight
 * converts its color, intensity and facing into vectors ready for shaders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

namespace Ixrelin.Renderer
{
    /// <summary>
    /// Holds a scale and three coefficients for one chromatic aberration setup. Because of
    /// ExecuteInEditMode, OnEnable and OnDisable also run in the editor, so edit-mode instances
    /// enter the shared list too.
    /// </summary>
    [ExecuteInEditMode]
    public class ChromaticAberration: MonoBehaviour
    {
        /// <summary>
        /// Sort key that GetContainer uses to order instances; it starts as Debug until changed.
        /// </summary>
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
        [SerializeField]
        private float scale = 0.0f;
        [SerializeField]
        private float coefficient5 = 0.0f;
		[SerializeField]
		private float coefficient3 = 0.0f;
        [SerializeField]
        private float coefficient1 = 0.0f;
		///////////////////////////////
		private static List<ChromaticAberration> s_container = new List<ChromaticAberration>();
		/// <summary>
		/// Sorts the shared list in place on every call by ascending control section type and
		/// returns the live list, not a copy. Subtracting the two enums gives the difference of
		/// their underlying integers, so values 2 and 5 compare as -3 and the first sorts ahead.
		/// List.Sort is not stable, so instances with equal types may change places between calls.
		/// </summary>
		public static List<ChromaticAberration> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		/// <summary>
		/// An instance is in the list only from enable until disable, so disabled or destroyed
		/// components drop out before GetContainer sees them.
		/// </summary>
		public void OnEnable()
		{
			s_container.Add( this );
		}
		public void OnDisable()
		{
			// Remove takes out only the first matching entry.
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
        public void SetScale( float scale )
		{
			this.scale = scale;
		}
		public float GetScale()
		{
			return scale;
		}
        ///////////////////////////////
        public void SetCoefficient5( float coefficient5 )
		{
			this.coefficient5 = coefficient5;
		}
		public float GetCoefficient5()
		{
			return coefficient5;
		}
        ///////////////////////////////
        public void SetCoefficient3( float coefficient3 )
        {
            this.coefficient3 = coefficient3;
        }
        public float GetCoefficient3()
        {
            return coefficient3;
        }
        ///////////////////////////////
        public void SetCoefficient1( float coefficient1 )
		{
			this.coefficient1 = coefficient1;
		}
		public float GetCoefficient1()
		{
			return coefficient1;
		}
    }
	/// <summary>
	/// Uses the same enable-time registration and section-type sorting as ChromaticAberration,
	/// around a single color texture.
	/// </summary>
	[ExecuteInEditMode]
	public class ColorCorrection : MonoBehaviour
	{
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
		[SerializeField]
		private Texture2D colorTexture = null;
		///////////////////////////////
		private static List<ColorCorrection> s_container = new List<ColorCorrection>();
		public static List<ColorCorrection> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		public void OnEnable()
		{
			// A null texture is filled from RenderUtility.CreateColorCorrectionTexture before the
			// component registers, so code walking the container gets that texture instead of an
			// unset field. An existing texture, including one passed to SetTexture, is kept.
			if( colorTexture == null )
			{
				colorTexture = RenderUtility.CreateColorCorrectionTexture();
			}
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
        public void SetTexture( Texture2D colorTexture )
		{
			this.colorTexture = colorTexture;
		}
		public Texture2D GetTexture()
		{
			return colorTexture;
		}
	}
	[ExecuteInEditMode]
	public class ColorGrade : MonoBehaviour
	{
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
        /// <summary>
        /// Defaults to mid gray (0.5 on each channel) with zero alpha.
        /// </summary>
        [SerializeField]
		private Color color = new Color( 0.5f, 0.5f, 0.5f, 0.0f );
		///////////////////////////////
		private static List<ColorGrade> s_container = new List<ColorGrade>();
		public static List<ColorGrade> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		public void OnEnable()
		{
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
        public void SetColor( Color color )
		{
			this.color = color;
		}
		public Color GetColor()
		{
			return color;
		}
	}
    /// <summary>
    /// Plain singleton rather than a component, created by the static initializer. It acts only
    /// when UpdateOnlyRuntime is called, so it follows the debug flag only as often as something
    /// polls it.
    /// </summary>
    public class DebugManager
    {
        private static DebugManager s_debugManager = new DebugManager();
        public static DebugManager GetInstance()
        {
            return s_debugManager;
        }
        ///////////////////////////////
        private GameObject renderDebugGameObject = null;
        private RenderDebug renderDebug = null;
        /// <summary>
        /// Records whether this manager currently owns a RenderDebug object. Callers should test
        /// this flag rather than the renderDebug reference, because the reference is left as it is
        /// when the object is destroyed.
        /// </summary>
        private bool renderDebugEnabled = false;
        ///////////////////////////////
        public void UpdateOnlyRuntime()
        {
            // The object is created on the first call that sees debugging on. Later calls while
            // debugging stays on do nothing because of the flag, so at most one RenderDebug object
            // is created per on period.
            if( RenderContext.GetInstance().IsDebugEnabled() ) 
            {
                if( !renderDebugEnabled )
                {
                    renderDebugGameObject = new GameObject( "RenderDebug" );
                    renderDebug = renderDebugGameObject.AddComponent<RenderDebug>();
                    renderDebugEnabled = true;
                }
            }
            else
            {
                // The flag is cleared before Object.Destroy. Unity defers that destruction to the
                // end of the frame, and the cleared flag is what makes the camera block below skip
                // for the rest of this call.
                if( renderDebugEnabled ) 
                {
                    renderDebugEnabled = false;
                    UnityEngine.Object.Destroy( renderDebugGameObject );
                    renderDebugGameObject = null;
                }
            }
            // Runs only while a RenderDebug exists and reports its debug camera on. UpdateCamera
            // gets the view camera first and the pose is read afterwards, so every camera below
            // copies whatever pose that call left on the view camera.
            if( IsRenderDebugEnabled() && GetRenderDebug().IsDebugCameraEnabled() )
            {
                GetRenderDebug().UpdateCamera( CameraManager.GetInstance().GetViewCameraGameObject() );
                ///////////////////////////////
                Vector3 position = CameraManager.GetInstance().GetViewCameraGameObject().transform.position;
                Quaternion rotation = CameraManager.GetInstance().GetViewCameraGameObject().transform.rotation;
                CameraManager.GetInstance().GetDirectionCameraGameObject().transform.position = position;
                CameraManager.GetInstance().GetDirectionCameraGameObject().transform.rotation = rotation;
                CameraManager.GetInstance().GetBehindCameraGameObject().transform.position = position;
                CameraManager.GetInstance().GetBehindCameraGameObject().transform.rotation = rotation;
                CameraManager.GetInstance().GetEdgeCameraGameObject().transform.position = position;
                CameraManager.GetInstance().GetEdgeCameraGameObject().transform.rotation = rotation;
                CameraManager.GetInstance().GetDepthCameraGameObject().transform.position = position;
                CameraManager.GetInstance().GetDepthCameraGameObject().transform.rotation = rotation;
                CameraManager.GetInstance().GetViewCameraGameObject().transform.position = position;
                CameraManager.GetInstance().GetViewCameraGameObject().transform.rotation = rotation;
                CameraManager.GetInstance().GetEffectCameraGameObject().transform.position = position;
                CameraManager.GetInstance().GetEffectCameraGameObject().transform.rotation = rotation;
            }
        }
        ///////////////////////////////
        public RenderDebug GetRenderDebug()
        {
            return renderDebug;
        }
        public bool IsRenderDebugEnabled()
        {
            return renderDebugEnabled;
        }
    }
	/// <summary>
	/// Carries only a section type and a constant-context flag, which defaults to true, and
	/// registers like the other setting components.
	/// </summary>
	[ExecuteInEditMode]
	public class DepthOfField : MonoBehaviour
	{
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
        [SerializeField]
        private bool constantContextEnabled = true;
        ///////////////////////////////
        private static List<DepthOfField> s_container = new List<DepthOfField>();
		public static List<DepthOfField> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		public void OnEnable()
		{
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
		public void SetConstantContextEnabled( bool constantContextEnabled )
		{
			this.constantContextEnabled = constantContextEnabled;
		}
		public bool IsConstantContextEnabled()
		{
			return constantContextEnabled;
		}
	}
	/// <summary>
	/// Default distances are near 0, far 50 and light 50, with depth exponent 4 and depth bias
	/// 0.07. The setters store values as given with no range or ordering checks.
	/// </summary>
	[ExecuteInEditMode]
	public class DynamicShadow : MonoBehaviour
	{
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
        [SerializeField]
        private float nearDistance = 0.0f;
        [SerializeField]
        private float farDistance = 50.0f;
        [SerializeField]
        private float lightDistance = 50.0f;
        [SerializeField]
        private float depthExponent = 4.0f;
        [SerializeField]
        private float depthBias = 0.07f;
        ///////////////////////////////
        private static List<DynamicShadow> s_container = new List<DynamicShadow>();
		public static List<DynamicShadow> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		public void OnEnable()
		{
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
		public void SetNearDistance( float nearDistance )
		{
			this.nearDistance = nearDistance;
		}
		public float GetNearDistance()
		{
			return nearDistance;
		}
        ///////////////////////////////
		public void SetFarDistance( float farDistance )
		{
			this.farDistance = farDistance;
		}
		public float GetFarDistance()
		{
			return farDistance;
		}
        ///////////////////////////////
		public void SetLightDistance( float lightDistance )
		{
			this.lightDistance = lightDistance;
		}
		public float GetLightDistance()
		{
			return lightDistance;
		}
        ///////////////////////////////
		public void SetDepthExponent( float depthExponent )
		{
			this.depthExponent = depthExponent;
		}
		public float GetDepthExponent()
		{
			return depthExponent;
		}
        ///////////////////////////////
		public void SetDepthBias( float depthBias )
		{
			this.depthBias = depthBias;
		}
		public float GetDepthBias()
		{
			return depthBias;
		}
	}
	/// <summary>
	/// None of the fields here carry SerializeField, so Unity does not save them with a scene or
	/// prefab. Values come from the initializers, from Awake and from code that calls the setters.
	/// </summary>
	[ExecuteInEditMode]
	public class EdgeContext : MonoBehaviour
	{
        /// <summary>
        /// Precedence key for Bind: when several contexts cover the same MicrofacetBRDF, the one
        /// with the higher identifier ends up assigned.
        /// </summary>
        private ulong identifier = 0;
		///////////////////////////////
		private bool boundGameObjectEnabled = false;
		private GameObject boundGameObject = null;
		private Texture2D passiveTexture = null;
		private Vector2 passiveTextureScale = new Vector2( 1.0f, 1.0f );
		private Vector2 passiveTextureOffset = new Vector2( 0.0f, 0.0f );
		private Color passiveTextureColor = new Color( 0.5f, 0.5f, 0.5f, 0.0f );
		private Color passiveModulateColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		private Color passiveViewDependentColorFront = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		private Color passiveViewDependentColorSide = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		private Texture2D emissiveTexture = null;
		private Vector2 emissiveTextureScale = new Vector2( 1.0f, 1.0f );
		private Vector2 emissiveTextureOffset = new Vector2( 0.0f, 0.0f );
		private Color emissiveTextureColor = new Color( 0.5f, 0.5f, 0.5f, 0.0f );
		private Color emissiveModulateColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		private Color emissiveViewDependentColorFront = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		private Color emissiveViewDependentColorSide = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		private Texture2D parallaxTexture = null;
		private Vector2 parallaxTextureScale = new Vector2( 1.0f, 1.0f );
		private Vector2 parallaxTextureOffset = new Vector2( 0.0f, 0.0f );
		private float parallaxTextureIntensity = 0.0f;
		private StandardEffect.TextureRotationType textureRotationType = StandardEffect.TextureRotationType.Rotation0;
        ///////////////////////////////
        private static List<EdgeContext> s_container = new List<EdgeContext>();
        /// <summary>
        /// Unlike the other containers, this list is returned unsorted, so Bind walks contexts in
        /// the order they were enabled.
        /// </summary>
        public static List<EdgeContext> GetContainer()
        {
            return s_container;
        }
        /// <summary>
        /// Assigns each registered context to every MicrofacetBRDF in its target hierarchy unless
        /// that BRDF already holds a context with an equal or higher identifier. Contexts with
        /// identifiers 3 and 5 covering one BRDF leave it with 5 in either list order. Two contexts
        /// that both have identifier 4 leave it with whichever came first in the list.
        /// </summary>
        public static void Bind()
		{
			for( int i = 0; i < s_container.Count; ++i )
			{
				EdgeContext edgeContext = s_container[ i ];
				// The bound object is used only when binding is enabled; otherwise the context's
				// own GameObject is searched.
				GameObject containedGameObject = edgeContext.IsBoundGameObjectEnabled() ? edgeContext.GetBoundGameObject() : edgeContext.transform.gameObject;
				// GetComponentsInChildren includes the object itself and by default returns only
				// active components, so inactive children are not bound on this pass.
				List<MicrofacetBRDF> serviceContainer = new List<MicrofacetBRDF>( containedGameObject.GetComponentsInChildren<MicrofacetBRDF>() );
				for( int j = 0; j < serviceContainer.Count; ++j )
				{
					MicrofacetBRDF serviceMicrofacetBRDF = serviceContainer[ j ];
					// A BRDF with no context yet, or with one of lower identifier, falls through
					// to SetEdgeContext.
					if( serviceMicrofacetBRDF.IsEdgeContextEnabled() && serviceMicrofacetBRDF.GetEdgeContext().GetIdentifier() >= edgeContext.GetIdentifier() )
					{
						continue;
					}
					serviceMicrofacetBRDF.SetEdgeContext( edgeContext );
				}
			}
		}
        ///////////////////////////////
        void Awake()
		{
			// Awake runs before the first OnEnable, so any texture still null is replaced with a
			// RenderUtility default before the context can be bound. The passive and emissive
			// textures get the default effect texture, and the parallax texture gets the default
			// radiation texture.
			if( passiveTexture == null ) 
			{
				passiveTexture = RenderUtility.GetInstance().GetDefaultEffectTexture();
			}
			if( emissiveTexture == null ) 
			{
				emissiveTexture = RenderUtility.GetInstance().GetDefaultEffectTexture();
			}
			if( parallaxTexture == null ) 
			{
				parallaxTexture = RenderUtility.GetInstance().GetDefaultRadiationTexture();
			}
		}
		public void OnEnable()
		{
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetIdentifier( ulong identifier )
        {
            this.identifier = identifier;
        }
        public ulong GetIdentifier()
        {
            return identifier;
        }
        ///////////////////////////////
        public void SetBoundGameObject()
		{
            // The overload with no argument unbinds, so Bind falls back to this component's own
            // object.
            boundGameObjectEnabled = false;
            boundGameObject = null;
		}
		public void SetBoundGameObject( GameObject boundGameObject )
		{
            // Passing null has the same effect as the overload with no argument: binding is turned
            // off and the field is cleared.
            boundGameObjectEnabled = boundGameObject != null;
			this.boundGameObject = boundGameObject;
		}
		public bool IsBoundGameObjectEnabled()
		{
			return boundGameObjectEnabled;
		}
		public GameObject GetBoundGameObject()
		{
			return boundGameObject;
		}
		///////////////////////////////
		public void SetPassiveTexture( Texture2D passiveTexture )
		{
			this.passiveTexture = passiveTexture;
		}
		public Texture2D GetPassiveTexture()
		{
			return passiveTexture;
		}
		public void SetPassiveTextureScale( Vector2 passiveTextureScale )
		{
			this.passiveTextureScale = passiveTextureScale;
		}
		public Vector2 GetPassiveTextureScale()
		{
			return passiveTextureScale;
		}
		public void SetPassiveTextureOffset( Vector2 passiveTextureOffset )
		{
			this.passiveTextureOffset = passiveTextureOffset;
		}
		public Vector2 GetPassiveTextureOffset()
		{
			return passiveTextureOffset;
		}
		/// <summary>
		/// Packs scale into x and y and offset into z and w, so the defaults give (1, 1, 0, 0).
		/// </summary>
		public Vector4 GetPassiveTextureCoordinate()
		{
			return new Vector4( passiveTextureScale.x, passiveTextureScale.y, passiveTextureOffset.x, passiveTextureOffset.y );
		}
		public void SetPassiveTextureColor( Color passiveTextureColor )
		{
			this.passiveTextureColor = passiveTextureColor;
		}
		public Color GetPassiveTextureColor()
		{
			return passiveTextureColor;
		}
		public void SetPassiveModulateColor( Color passiveModulateColor )
		{
			this.passiveModulateColor = passiveModulateColor;
		}
		public Color GetPassiveModulateColor()
		{
			return passiveModulateColor;
		}
		public void SetPassiveViewDependentColorFront( Color passiveViewDependentColorFront )
		{
			this.passiveViewDependentColorFront = passiveViewDependentColorFront;
		}
		public Color GetPassiveViewDependentColorFront()
		{
			return passiveViewDependentColorFront;
		}
		public void SetPassiveViewDependentColorSide( Color passiveViewDependentColorSide )
		{
			this.passiveViewDependentColorSide = passiveViewDependentColorSide;
		}
		public Color GetPassiveViewDependentColorSide()
		{
			return passiveViewDependentColorSide;
		}
		///////////////////////////////
		public void SetEmissiveTexture( Texture2D emissiveTexture )
		{
			this.emissiveTexture = emissiveTexture;
		}
		public Texture2D GetEmissiveTexture()
		{
			return emissiveTexture;
		}
		public void SetEmissiveTextureScale( Vector2 emissiveTextureScale )
		{
			this.emissiveTextureScale = emissiveTextureScale;
		}
		public Vector2 GetEmissiveTextureScale()
		{
			return emissiveTextureScale;
		}
		public void SetEmissiveTextureOffset( Vector2 emissiveTextureOffset )
		{
			this.emissiveTextureOffset = emissiveTextureOffset;
		}
		public Vector2 GetEmissiveTextureOffset()
		{
			return emissiveTextureOffset;
		}
		/// <summary>
		/// Same packing as the passive coordinate: scale in x and y, offset in z and w.
		/// </summary>
		public Vector4 GetEmissiveTextureCoordinate()
		{
			return new Vector4( emissiveTextureScale.x, emissiveTextureScale.y, emissiveTextureOffset.x, emissiveTextureOffset.y );
		}
		public void SetEmissiveTextureColor( Color emissiveTextureColor )
		{
			this.emissiveTextureColor = emissiveTextureColor;
		}
		public Color GetEmissiveTextureColor()
		{
			return emissiveTextureColor;
		}
		public void SetEmissiveModulateColor( Color emissiveModulateColor )
		{
			this.emissiveModulateColor = emissiveModulateColor;
		}
		public Color GetEmissiveModulateColor()
		{
			return emissiveModulateColor;
		}
		public void SetEmissiveViewDependentColorFront( Color emissiveViewDependentColorFront )
		{
			this.emissiveViewDependentColorFront = emissiveViewDependentColorFront;
		}
		public Color GetEmissiveViewDependentColorFront() 
		{
			return emissiveViewDependentColorFront;
		}
		public void SetEmissiveViewDependentColorSide( Color emissiveViewDependentColorSide )
		{
			this.emissiveViewDependentColorSide = emissiveViewDependentColorSide;
		}
		public Color GetEmissiveViewDependentColorSide()
		{
			return emissiveViewDependentColorSide;
		}
		///////////////////////////////
		public void SetParallaxTexture( Texture2D parallaxTexture )
		{
			this.parallaxTexture = parallaxTexture;
		}
		public Texture2D GetParallaxTexture()
		{
			return parallaxTexture;
		}
		public void SetParallaxTextureScale( Vector2 parallaxTextureScale )
		{
			this.parallaxTextureScale = parallaxTextureScale;
		}
		public Vector2 GetParallaxTextureScale()
		{
			return parallaxTextureScale;
		}
		public void SetParallaxTextureOffset( Vector2 parallaxTextureOffset )
		{
			this.parallaxTextureOffset = parallaxTextureOffset;
		}
		public Vector2 GetParallaxTextureOffset()
		{
			return parallaxTextureOffset;
		}
		/// <summary>
		/// Same scale-then-offset packing, applied to the parallax texture's scale and offset.
		/// </summary>
		public Vector4 GetParallaxTextureCoordinate()
		{
			return new Vector4( parallaxTextureScale.x, parallaxTextureScale.y, parallaxTextureOffset.x, parallaxTextureOffset.y );
		}
		public void SetParallaxTextureIntensity( float parallaxTextureIntensity )
		{
			this.parallaxTextureIntensity = parallaxTextureIntensity;
		}
		public float GetParallaxTextureIntensity()
		{
			return parallaxTextureIntensity;
		}
		///////////////////////////////
		public void SetTextureRotationType( StandardEffect.TextureRotationType textureRotationType )
		{
			this.textureRotationType = textureRotationType;
		}
		public StandardEffect.TextureRotationType GetTextureRotationType()
		{
			return textureRotationType;
		}
		public Vector4 GetTextureRotation()
		{
			// The enum's integer value is taken as an angle in degrees.
			float argument = ( int )textureRotationType;
			float quotient = argument / 360.0f;
			// Adding ceil(|q|) makes the quotient non-negative before its fractional part is
			// taken. For -90 degrees, q is -0.25, ceil(0.25) is 1 and s_quotient is 0.75, so the
			// angle becomes 1.5π, the same direction as 270 degrees.
			float s_quotient = Mathf.Ceil( Mathf.Abs( quotient ) ) + quotient;
			// The fractional part keeps the angle in [0, 2π): 450 degrees gives quotient 1.25,
			// s_quotient 3.25 and an angle of 0.5π.
			float s_angle = ( s_quotient - Mathf.Floor( s_quotient ) ) * 2.0f * Mathf.PI;
			float s_cosAngle = Mathf.Cos( s_angle );
			float s_sinAngle = Mathf.Sin( s_angle );
			// The rotated corners (1,1) and (1,-1) have coordinates of magnitude |c−s| and |c+s|,
			// so dividing by the larger one keeps them within [-1, 1]. At 0 degrees this factor is
			// 1. At 45 degrees c and s are both about 0.707, the maximum is about 1.414 and the
			// factor is about 0.707.
			float s_invMaxMagnitude = 1.0f / Mathf.Max( Mathf.Abs( s_cosAngle - s_sinAngle ), Mathf.Abs( s_sinAngle + s_cosAngle ) );
			// x is the cosine, y is the sine and z is the inverse-magnitude factor; w is always 0.
			return new Vector4( s_cosAngle, s_sinAngle, s_invMaxMagnitude, 0.0f );
		}
		/// <summary>
		/// Returns the first row of the texture coordinate transform: the scaled cosine and negated
		/// scaled sine, plus a constant term. At 0 degrees this gives (1, 0, 0). At 90 degrees,
		/// with c about 0 and s about 1, it gives about (0, -1, 1), so u' = 1 - v.
		/// </summary>
		public Vector4 GetTextureRotationX()
		{
			Vector4 s_rotation = GetTextureRotation();
			return new Vector4( s_rotation.x * s_rotation.z, -s_rotation.y * s_rotation.z, 0.5f * ( 1.0f - ( s_rotation.x - s_rotation.y ) ), 0.0f );
		}
		/// <summary>
		/// Returns the second row of the transform. At 0 degrees it gives (0, 1, 0). At 90 degrees
		/// it gives about (1, 0, 0), so v' = u, which together with the first row maps (0,0) to
		/// (1,0).
		/// </summary>
		public Vector4 GetTextureRotationY()
		{
			Vector4 s_rotation = GetTextureRotation();
			return new Vector4( s_rotation.y * s_rotation.z, s_rotation.x * s_rotation.z, 0.5f * ( 1.0f - ( s_rotation.y + s_rotation.x ) ), 0.0f );
		}
	}
    /// <summary>
    /// Singleton created by the static initializer that has no state or behavior beyond
    /// GetInstance.
    /// </summary>
    public class EffectUtility
    {
        private static EffectUtility s_effectUtility = new EffectUtility();
        public static EffectUtility GetInstance()
        {
            return s_effectUtility;
        }
    }
	/// <summary>
	/// Holds a velocity (default 1), divisor (default 4) and limitation (default 2). The setters
	/// store these as given, and the component registers like the other settings components.
	/// </summary>
	[ExecuteInEditMode]
	public class EmissionContext : MonoBehaviour
	{
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
        [SerializeField]
		private float velocity = 1.0f;
		[SerializeField]
		private int divisor = 4;
		[SerializeField]
		private int limitation = 2;
		///////////////////////////////
		private static List<EmissionContext> s_container = new List<EmissionContext>();
		public static List<EmissionContext> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		public void OnEnable()
		{
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
        public void SetVelocity( float velocity )
        {
            this.velocity = velocity;
        }
        public float GetVelocity()
        {
            return velocity;
        }
		///////////////////////////////
		public void SetDivisor( int divisor )
		{
			this.divisor = divisor;
		}
		public int GetDivisor()
		{
			return divisor;
		}
        ///////////////////////////////
        public void SetLimitation( int limitation )
        {
            this.limitation = limitation;
        }
        public int GetLimitation()
        {
            return limitation;
        }
	}
	[ExecuteInEditMode]
	public class EnvironmentLight : MonoBehaviour
	{
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
        /// <summary>
        /// Holds nine Vector4 entries by default. The setter stores the caller's array reference
        /// rather than copying it, so later edits to that array show through here.
        /// </summary>
        [SerializeField]
        private Vector4[] radianceSphericalHarmonics = new Vector4[ 9 ];
		[SerializeField]
		private Texture2D radianceDualParaboloid = null;
		/// <summary>
		/// Holds three entries by default; like the harmonics, it is shared with the caller by
		/// reference once set.
		/// </summary>
		[SerializeField]
		private Vector4[] hazyIrradiance = new Vector4[ 3 ];
		///////////////////////////////
		private static List<EnvironmentLight> s_container = new List<EnvironmentLight>();
		public static List<EnvironmentLight> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		public void OnEnable()
		{
			// A null paraboloid texture is filled from RenderUtility.CreateEnvironmentLightTexture
			// before registration, so code walking the container gets that texture instead of an
			// unset field. An existing texture is kept.
			if( radianceDualParaboloid == null )
			{
				radianceDualParaboloid = RenderUtility.CreateEnvironmentLightTexture();
			}
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
        public void SetRadianceSphericalHarmonics( Vector4[] radianceSphericalHarmonics )
        {
            this.radianceSphericalHarmonics = radianceSphericalHarmonics;
        }
        public Vector4[] GetRadianceSphericalHarmonics()
        {
            return radianceSphericalHarmonics;
        }
        ///////////////////////////////
        public void SetRadianceDualParaboloid( Texture2D radianceDualParaboloid )
        {
            this.radianceDualParaboloid = radianceDualParaboloid;
        }
        public Texture2D GetRadianceDualParaboloid()
        {
            return radianceDualParaboloid;
        }
        ///////////////////////////////
        public void SetHazyIrradiance( Vector4[] hazyIrradiance )
		{
			this.hazyIrradiance = hazyIrradiance;
		}
		public Vector4[] GetHazyIrradiance()
		{
			return hazyIrradiance;
		}
	}
	/// <summary>
	/// Holds a color and an intensity for one directional light, with defaults of white and 1, and
	/// exposes both in forms ready for shaders.
	/// </summary>
	[ExecuteInEditMode]
	public class IndividualLight : MonoBehaviour
	{
        [SerializeField]
        private RenderContext.ControlSectionType controlSectionType = RenderContext.ControlSectionType.Debug;
        [SerializeField]
		private Color lightColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		[SerializeField]
		private float lightIntensity = 1.0f;
		///////////////////////////////
		private static List<IndividualLight> s_container = new List<IndividualLight>();
		public static List<IndividualLight> GetContainer()
		{
			s_container.Sort( (left, right) => left.GetControlSectionType() - right.GetControlSectionType() );
			return s_container;
		}
		public void OnEnable()
		{
			s_container.Add( this );
		}
		public void OnDisable()
		{
			s_container.Remove( this );
		}
        ///////////////////////////////
        public void SetControlSectionType( RenderContext.ControlSectionType controlSectionType )
        {
            this.controlSectionType = controlSectionType;
        }
        public RenderContext.ControlSectionType GetControlSectionType()
        {
            return controlSectionType;
        }
        ///////////////////////////////
        public void SetLightColor( Color lightColor )
		{
			this.lightColor = lightColor;
		}
		public Color GetLightColor()
		{
			return lightColor;
		}
        ///////////////////////////////
        public void SetLightIntensity( float lightIntensity )
		{
			this.lightIntensity = lightIntensity;
		}
		public float GetLightIntensity()
		{
			return lightIntensity;
		}
		///////////////////////////////
		public Vector4 GetShaderPropertyColor()
		{
			// Passes the color through RenderUtility.GetDecodedSRGB and then multiplies by
			// intensity. With an intensity of 2, each decoded channel doubles. The alpha channel
			// is dropped and w is set to 0.
			Vector4 s_decodeSRGB = RenderUtility.GetDecodedSRGB( ( Vector4 )lightColor ) * lightIntensity;
			return new Vector4( s_decodeSRGB.x, s_decodeSRGB.y, s_decodeSRGB.z, 0.0f );
		}
		public Vector3 GetShaderPropertyDirection()
		{
			// Negates the transform's forward axis, so the vector points back toward where the
			// light comes from rather than along its facing. Normalizing keeps it unit length.
			return new Vector3( -( transform.forward.x ), -( transform.forward.y ), -( transform.forward.z ) ).normalized;
		}
	}
}
