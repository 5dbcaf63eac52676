/*
 * Builds a fixed chain of ten Unity cameras under one holder object and owns the render textures
 * they draw into. A single instance is created by a static field. The constructor creates the
 * cameras and gives each its layers, depth order, clear color and projection. When
 * UpdateOnlyRuntime is called, it reads the screen size and render settings and rebuilds and
 * rebinds the surfaces if any input changed. It also fits an orthographic shadow projection around
 * the view frustum, switches cameras on or off from feature flags, and passes textures, matrices,
 * time counters and the eye position to RenderUtility. Getters expose the current cameras,
 * surfaces and sizes, and setters for viewport center, scissor and enable flags take effect on the
 * next update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Renderer
{
	/// <summary>
	/// Holds the ten camera objects, their render surfaces and the sizes derived from the screen;
	/// the one instance is built by the static field below and reached through GetInstance.
	/// </summary>
	public class CameraManager
	{
		/// <summary>
		/// Guards InitializePropertyIdentifier so the property lookup runs once; it is set true
		/// only after the id has been stored.
		/// </summary>
		private static bool s_propertyIdentifierInitialized = false;
		/// <summary>
		/// Id of the "_ScissorContext" shader property, filled by InitializePropertyIdentifier; it
		/// holds the int default 0 until that call has run.
		/// </summary>
		private static int s_ScissorContext;
		/// <summary>
		/// Shaders are looked up by name when the class is first used; the materials below are
		/// built from them.
		/// </summary>
		private static Shader s_shaderRendererScissors = Shader.Find("Renderer/Scissors");
		private static Shader s_shaderRendererClear = Shader.Find("Renderer/Clear");
		private static Shader s_shaderRendererDebug = Shader.Find("Renderer/Debug");
		/// <summary>
		/// Materials are built once from the shaders above; the scissors and debug materials are
		/// drawn with Graphics.DrawMesh in UpdateOnlyRuntime.
		/// </summary>
		private static Material s_materialRendererScissors = new Material(s_shaderRendererScissors);
		private static Material s_materialRendererClear = new Material(s_shaderRendererClear);
		private static Material s_materialRendererDebug = new Material(s_shaderRendererDebug);
		/// <summary>
		/// Replacement shaders for the shadow, depth and edge cameras, registered in the
		/// constructor with the "ShaderType" tag, so each object is drawn by the subshader whose
		/// ShaderType value matches its own shader's.
		/// </summary>
		private static Shader s_shaderRendererShadow = Shader.Find("Renderer/MicrofacetBRDFReplacementShadow");
		private static Shader s_shaderRendererDepth = Shader.Find("Renderer/MicrofacetBRDFReplacementDepth");
		private static Shader s_shaderRendererEdge = Shader.Find("Renderer/MicrofacetBRDFReplacementEdge");
		/// <summary>
		/// Meshes built once by RenderUtility: the frame mesh is drawn for the viewport scissor and
		/// the surface mesh for the debug overlay.
		/// </summary>
		private static Mesh s_frameMesh = RenderUtility.CreateFrameMesh();
		private static Mesh s_surfaceMesh = RenderUtility.CreateSurfaceMesh();
		/// <summary>
		/// Static initializers run in text order, so this instance is built after the shaders,
		/// materials and meshes above; the constructor reads the replacement shaders, so moving
		/// this line higher would hand it null shaders.
		/// </summary>
		private static CameraManager s_cameraManager = new CameraManager();

		public enum CameraType
		{
			Editor,
			EvenEditMode,
			OnlyRunTime,

			Direction,
			Shadow,
			Behind,
			Depth,
			View,
			Edge,
			Effect,
			Composite,
			Menu,
			Null
		}

		/// <summary>
		/// Layer indices looked up by name in the constructor; the camera culling masks and both
		/// DrawMesh calls are built from them.
		/// </summary>
		private int layerDirection;
		private int layerShadow;
		private int layerViewBehind;
		private int layerViewMatte;
		private int layerViewFar;
		private int layerViewMiddle;
		private int layerViewNear;
		private int layerViewFront;
		private int layerViewEdge;
		private int layerEffectOpaque;
		private int layerEffectTransparent;
		private int layerMenu;
		private int layerEffectOverlay;

		/// <summary>
		/// The holder and the ten camera objects, all assigned only in the constructor; the getters
		/// below return them.
		/// </summary>
		private GameObject rendererCameraHolderGameObject;
		private GameObject directionCameraGameObject;
		private GameObject shadowCameraGameObject;
		private GameObject behindCameraGameObject;
		private GameObject depthCameraGameObject;
		private GameObject viewCameraGameObject;
		private GameObject edgeCameraGameObject;
		private GameObject effectCameraGameObject;
		private GameObject compositeCameraGameObject;
		private GameObject menuCameraGameObject;
		private GameObject nullCameraGameObject;

		/// <summary>
		/// Surface sizes from the last rebuild in UpdateOnlyRuntime; all stay 0 until the first
		/// update.
		/// </summary>
		private int directionScreenWidth;
		private int directionScreenHeight;
		private int shadowScreenWidth;
		private int shadowScreenHeight;
		private int viewScreenWidth;
		private int viewScreenHeight;
		private int logicalScreenWidth;
		private int logicalScreenHeight;
		private int displayScreenWidth;
		private int displayScreenHeight;

		/// <summary>
		/// Inputs cached from the previous update; UpdateOnlyRuntime compares fresh values with
		/// these to decide whether surfaces must be rebuilt.
		/// </summary>
		private int logicalResolution;
		private int presentationWidth;
		private int presentationHeight;
		private float presentationAspect;

		private float viewResolutionScale;

		/// <summary>
		/// Offset of the viewport in -1..1 panel space; any nonzero component shrinks the drawn
		/// area through the scissor frame in UpdateOnlyRuntime.
		/// </summary>
		private Vector2 viewPortCenter;
		/// <summary>
		/// Visible rectangle as (minX, minY, maxX, maxY) in -1..1, kept clamped and ordered by
		/// SetViewPortScissor; together with a zero center, (-1,-1,1,1) means no scissor frame is
		/// drawn.
		/// </summary>
		private Vector4 viewPortScissor;
		private float viewRenderLuminance;
		private bool viewRenderEnabled;
		private bool menuRenderEnabled;

		/// <summary>
		/// Render targets owned by this class, null until the first update; each one is released
		/// and destroyed before its replacement is created.
		/// </summary>
		private RenderTexture directionSurface;
		private RenderTexture menuSurface;
		private RenderTexture shadowSurface;
		private RenderTexture depthSurface;
		private RenderTexture viewSurface;
		private RenderTexture viewSurfaceOneDepth;
		private RenderTexture viewSurfaceOneClone;
		private RenderTexture viewSurfaceOne0;
		private RenderTexture viewSurfaceOne1;
		private RenderTexture viewSurfaceHalf0;
		private RenderTexture viewSurfaceHalf1;
		private RenderTexture blurSurfaceOne0;
		private RenderTexture blurSurfaceOne1;
		private RenderTexture blurSurfaceHalf0;
		private RenderTexture blurSurfaceHalf1;
		private RenderTexture blurSurfaceQuarter0;
		private RenderTexture blurSurfaceQuarter1;
		/// <summary>
		/// Extra blur surfaces whose count and sizes come from the sizing loop in
		/// UpdateOnlyRuntime; the array may be empty.
		/// </summary>
		private RenderTexture[] blurSurfaceChainContainer;
		private GameObject syncherGameObject;
		/// <summary>
		/// Set from Application.isEditor in the constructor: true in a player build, false in the
		/// editor.
		/// </summary>
		private bool cameraInitialized;

		/// <summary>
		/// Builds view and projection matrices for an orthographic shadow camera that covers the
		/// view frustum between nearDistance and farDistance. The frustum goes from view space to
		/// world space to light space, and its center is snapped to a coarse texel grid. The box is
		/// a fixed square sized from the frustum, with depth stretched to reach a point
		/// lightDistance along the light axis. The returned view matrix is only the light rotation
		/// at the origin; the move to the snapped center is folded into the projection.
		/// </summary>
		private static void GetOrthoShadowMatrix(out Matrix4x4 shadowViewMatrix, out Matrix4x4 shadowProjectionMatrix, Vector3 lightDirection, Matrix4x4 viewMatrix, Matrix4x4 projectionMatrix, float nearDistance, float farDistance, float lightDistance, int surfaceSize)
		{
			// Margin counted in shadow texels: the square is widened by this many texels' worth,
			// and the center snaps in steps of this many texels.
			float paddingForFloatError = 16.0f;
			Matrix4x4 invViewMatrix = viewMatrix.inverse;

			Frustum frustum = new Frustum(projectionMatrix, nearDistance, farDistance);

			// The length is taken from the frustum in view space, before any transform, so it
			// depends only on the projection and the two distances, not on where the camera looks.
			float trippedSurfaceLength = frustum.GetMagnitude();
			// Widens the length so the frustum spans surfaceSize - 16 texels of the surfaceSize
			// texture; with 512 and a length of 100 this gives 100 * 512 / 496 ≈ 103.23.
			trippedSurfaceLength *= surfaceSize / (surfaceSize - paddingForFloatError);

			// The frustum is moved into world space here, then into light space with a look-at
			// from the origin along lightDirection; that look-at is also returned as the shadow
			// view matrix.
			frustum.Transform(invViewMatrix);

			shadowViewMatrix = Frustum.GetLookAt(Vector3.zero, lightDirection, Vector3.up);

			frustum.Transform(shadowViewMatrix);

			// World size of one shadow texel: 103.23 over 512 texels is about 0.2016.
			float unitLength = trippedSurfaceLength / surfaceSize;
			Vector3 fcenter = frustum.GetCenter();
			// Snaps the center down to a multiple of 16 texels on each axis, so the box moves in
			// whole steps instead of sliding with the camera; with a step of 0.2016 * 16 ≈ 3.226,
			// a center x of 10 becomes floor(3.1) * 3.226 ≈ 9.677.
			fcenter = new Vector3(
				Mathf.Floor(fcenter.x / unitLength / paddingForFloatError) * unitLength * paddingForFloatError,
				Mathf.Floor(fcenter.y / unitLength / paddingForFloatError) * unitLength * paddingForFloatError,
				Mathf.Floor(fcenter.z / unitLength / paddingForFloatError) * unitLength * paddingForFloatError);

			// Moves the snapped center to the origin; the same translation is later folded into
			// the projection.
			Matrix4x4 transMatrix = Matrix4x4.identity;
			transMatrix.SetTRS(-fcenter, Quaternion.identity, Vector3.one);
			frustum.Transform(transMatrix);

			// The light point lies lightDistance along light-space +z; including it in the min and
			// max stretches the box's z range to reach that point even where the frustum does not.
			Vector3 lightPoint = lightDistance * Vector3.forward;
			Vector3 fminimum = Vector3.Min(frustum.GetMinimum(), lightPoint);
			Vector3 fmaximum = Vector3.Max(frustum.GetMaximum(), lightPoint);

			// Only the z range comes from the bounds; x and y use the fixed length, so the texel
			// size stays the same as long as the projection and distances stay the same.
			Matrix4x4 proMatrix = Frustum.GetOrtho(-trippedSurfaceLength * 0.5f, trippedSurfaceLength * 0.5f, -trippedSurfaceLength * 0.5f, trippedSurfaceLength * 0.5f, fminimum.z, fmaximum.z);

			// Negates z after the orthographic projection; the final projection is flip * ortho *
			// translate.
			Matrix4x4 zReverseMatrix = Matrix4x4.identity;
			zReverseMatrix.SetTRS(Vector3.zero, Quaternion.identity, new Vector3(1.0f, 1.0f, -1.0f));
			shadowProjectionMatrix = zReverseMatrix * proMatrix * transMatrix;
		}

		/// <summary>
		/// Returns the single instance built by the static initializer.
		/// </summary>
		public static CameraManager GetInstance()
		{
			return s_cameraManager;
		}

		/// <summary>
		/// Five reference aspect ratios: 16:9, 4:3, 1:1, 3:4 and 9:16.
		/// </summary>
		private static readonly float[] s_aspectTypeValue = { 16 / 9f, 4 / 3f, 1 / 1f, 3 / 4f, 9 / 16f };
		/// <summary>
		/// Snaps an aspect within 0.001 of a reference ratio to that exact ratio, checking them in
		/// array order, and otherwise returns it unchanged; 1.7771 becomes 16/9 ≈ 1.7778, while 1.6
		/// stays 1.6.
		/// </summary>
		private static float GetAdjustmentAspect(float x)
		{
			for (int i = 0; i < s_aspectTypeValue.Length; i++)
			{
				if (x >= s_aspectTypeValue[i] - 0.001f && x <= s_aspectTypeValue[i] + 0.001f)
				{
					return s_aspectTypeValue[i];
				}
			}

			return x;
		}

		/// <summary>
		/// Called by both the constructor and every UpdateOnlyRuntime; because of the flag, every
		/// call after the first returns at once.
		/// </summary>
		private static void InitializePropertyIdentifier()
		{
			if (s_propertyIdentifierInitialized)
			{
				return;
			}

			s_ScissorContext = Shader.PropertyToID("_ScissorContext");

			s_propertyIdentifierInitialized = true;
		}

		/// <summary>
		/// Tells Unity that the contents of each existing surface need not be kept, skipping any
		/// that are null.
		/// </summary>
		public void DiscardContents()
		{
			if (shadowSurface != null)
			{
				shadowSurface.DiscardContents();
			}

			if (depthSurface != null)
			{
				depthSurface.DiscardContents();
			}

			if (viewSurface != null)
			{
				viewSurface.DiscardContents();
			}

			if (viewSurfaceOneDepth != null)
			{
				viewSurfaceOneDepth.DiscardContents();
			}

			if (viewSurfaceOne0 != null)
			{
				viewSurfaceOne0.DiscardContents();
			}

			if (viewSurfaceOne1 != null)
			{
				viewSurfaceOne1.DiscardContents();
			}

			if (viewSurfaceHalf0 != null)
			{
				viewSurfaceHalf0.DiscardContents();
			}

			if (viewSurfaceHalf1 != null)
			{
				viewSurfaceHalf1.DiscardContents();
			}

			if (blurSurfaceOne0 != null)
			{
				blurSurfaceOne0.DiscardContents();
			}

			if (blurSurfaceOne1 != null)
			{
				blurSurfaceOne1.DiscardContents();
			}

			if (blurSurfaceHalf0 != null)
			{
				blurSurfaceHalf0.DiscardContents();
			}

			if (blurSurfaceHalf1 != null)
			{
				blurSurfaceHalf1.DiscardContents();
			}

			if (blurSurfaceQuarter0 != null)
			{
				blurSurfaceQuarter0.DiscardContents();
			}

			if (blurSurfaceQuarter1 != null)
			{
				blurSurfaceQuarter1.DiscardContents();
			}

			if (directionSurface != null)
			{
				directionSurface.DiscardContents();
			}

			// The chain array is an empty array from the constructor or a full one after a
			// rebuild, so this loop runs zero times before the first build.
			for (int i = 0; i < blurSurfaceChainContainer.Length; i++)
			{
				RenderTexture renderTexture = blurSurfaceChainContainer[i];
				if (renderTexture != null)
				{
					renderTexture.DiscardContents();
				}
			}
		}

		/// <summary>
		/// Creates the camera objects and their fixed settings; surfaces stay null and sizes zero
		/// until UpdateOnlyRuntime runs.
		/// </summary>
		public CameraManager()
		{
			InitializePropertyIdentifier();

			// Enum
			this.layerDirection = LayerMask.NameToLayer("Direction");
			// If a layer name is not defined, NameToLayer returns -1, and the masks below then
			// contain 1 << -1, which C# evaluates as 1 << 31.
			this.layerShadow = LayerMask.NameToLayer("Shadow");
			this.layerViewBehind = LayerMask.NameToLayer("ViewBehind");
			this.layerViewMatte = LayerMask.NameToLayer("ViewMatte");
			this.layerViewFar = LayerMask.NameToLayer("ViewFar");
			this.layerViewMiddle = LayerMask.NameToLayer("ViewMiddle");
			this.layerViewNear = LayerMask.NameToLayer("ViewNear");
			this.layerViewEdge = LayerMask.NameToLayer("ViewEdge");
			this.layerViewFront = LayerMask.NameToLayer("ViewFront");
			this.layerEffectOpaque = LayerMask.NameToLayer("EffectOpaque");
			this.layerEffectTransparent = LayerMask.NameToLayer("EffectTransparent");
			this.layerMenu = LayerMask.NameToLayer("Menu");
			this.layerEffectOverlay = LayerMask.NameToLayer("EffectOverlay");

			// GameObject
			this.directionCameraGameObject = new GameObject();
			// Each camera object gets a Camera and its own behaviour component; the number in each
			// name follows the depth order set below.
			this.directionCameraGameObject.name = "RendererCamera 1 Direction";
			this.directionCameraGameObject.AddComponent<Camera>();
			this.directionCameraGameObject.AddComponent<CameraBehaviourDirection>();
			this.shadowCameraGameObject = new GameObject();
			this.shadowCameraGameObject.name = "RendererCamera 2 Shadow";
			this.shadowCameraGameObject.AddComponent<Camera>();
			this.shadowCameraGameObject.AddComponent<CameraBehaviourShadow>();
			this.behindCameraGameObject = new GameObject();
			this.behindCameraGameObject.name = "RendererCamera 3 Behind";
			this.behindCameraGameObject.AddComponent<Camera>();
			this.behindCameraGameObject.AddComponent<CameraBehaviourBehind>();
			this.depthCameraGameObject = new GameObject();
			this.depthCameraGameObject.name = "RendererCamera 4 Depth";
			this.depthCameraGameObject.AddComponent<Camera>();
			this.depthCameraGameObject.AddComponent<CameraBehaviourDepth>();
			this.viewCameraGameObject = new GameObject();
			this.viewCameraGameObject.name = "RendererCamera 5 View";
			this.viewCameraGameObject.AddComponent<Camera>();
			this.viewCameraGameObject.AddComponent<CameraBehaviourView>();
			this.edgeCameraGameObject = new GameObject();
			this.edgeCameraGameObject.name = "RendererCamera 6 Edge";
			this.edgeCameraGameObject.AddComponent<Camera>();
			this.edgeCameraGameObject.AddComponent<CameraBehaviourEdge>();
			this.effectCameraGameObject = new GameObject();
			this.effectCameraGameObject.name = "RendererCamera 7 Effect";
			this.effectCameraGameObject.AddComponent<Camera>();
			this.effectCameraGameObject.AddComponent<CameraBehaviourEffect>();
			this.compositeCameraGameObject = new GameObject();
			this.compositeCameraGameObject.name = "RendererCamera 8 Composite";
			this.compositeCameraGameObject.AddComponent<Camera>();
			this.compositeCameraGameObject.AddComponent<CameraBehaviourComposite>();
			this.menuCameraGameObject = new GameObject();
			this.menuCameraGameObject.name = "RendererCamera 9 Menu";
			this.menuCameraGameObject.AddComponent<Camera>();
			this.menuCameraGameObject.AddComponent<CameraBehaviourMenu>();
			this.nullCameraGameObject = new GameObject();
			this.nullCameraGameObject.name = "RendererCamera A Null";
			this.nullCameraGameObject.AddComponent<Camera>();
			this.nullCameraGameObject.AddComponent<CameraBehaviourNull>();
			this.nullCameraGameObject.AddComponent<GUILayer>();
			// Holder object carrying CameraManagerInterface; all ten camera objects are parented
			// to it.
			this.rendererCameraHolderGameObject = new GameObject();
			this.rendererCameraHolderGameObject.name = "RendererCamera";
			this.rendererCameraHolderGameObject.AddComponent<CameraManagerInterface>();
			this.directionCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.shadowCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.behindCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.depthCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.viewCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.edgeCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.effectCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.compositeCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.menuCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			this.nullCameraGameObject.transform.parent = this.rendererCameraHolderGameObject.transform;
			// After parenting, every camera is placed at the world origin with no rotation.
			this.directionCameraGameObject.transform.position = Vector3.zero;
			this.shadowCameraGameObject.transform.position = Vector3.zero;
			this.behindCameraGameObject.transform.position = Vector3.zero;
			this.depthCameraGameObject.transform.position = Vector3.zero;
			this.viewCameraGameObject.transform.position = Vector3.zero;
			this.edgeCameraGameObject.transform.position = Vector3.zero;
			this.effectCameraGameObject.transform.position = Vector3.zero;
			this.compositeCameraGameObject.transform.position = Vector3.zero;
			this.menuCameraGameObject.transform.position = Vector3.zero;
			this.nullCameraGameObject.transform.position = Vector3.zero;
			this.directionCameraGameObject.transform.rotation = Quaternion.identity;
			this.shadowCameraGameObject.transform.rotation = Quaternion.identity;
			this.behindCameraGameObject.transform.rotation = Quaternion.identity;
			this.depthCameraGameObject.transform.rotation = Quaternion.identity;
			this.viewCameraGameObject.transform.rotation = Quaternion.identity;
			this.edgeCameraGameObject.transform.rotation = Quaternion.identity;
			this.effectCameraGameObject.transform.rotation = Quaternion.identity;
			this.compositeCameraGameObject.transform.rotation = Quaternion.identity;
			this.menuCameraGameObject.transform.rotation = Quaternion.identity;
			this.nullCameraGameObject.transform.rotation = Quaternion.identity;
			// These component references are kept only for the settings below; UpdateOnlyRuntime
			// fetches them again on each call.
			Camera directionCameraComponent = this.directionCameraGameObject.GetComponent<Camera>();
			Camera shadowCameraComponent = this.shadowCameraGameObject.GetComponent<Camera>();
			Camera behindCameraComponent = this.behindCameraGameObject.GetComponent<Camera>();
			Camera depthCameraComponent = this.depthCameraGameObject.GetComponent<Camera>();
			Camera viewCameraComponent = this.viewCameraGameObject.GetComponent<Camera>();
			Camera edgeCameraComponent = this.edgeCameraGameObject.GetComponent<Camera>();
			Camera effectCameraComponent = this.effectCameraGameObject.GetComponent<Camera>();
			Camera compositeCameraComponent = this.compositeCameraGameObject.GetComponent<Camera>();
			Camera menuCameraComponent = this.menuCameraGameObject.GetComponent<Camera>();
			Camera nullCameraComponent = this.nullCameraGameObject.GetComponent<Camera>();

			// Shader
			shadowCameraComponent.SetReplacementShader(s_shaderRendererShadow, "ShaderType");
			// The shadow, depth and edge cameras draw through the replacement shaders; the other
			// seven use each object's own shader.
			depthCameraComponent.SetReplacementShader(s_shaderRendererDepth, "ShaderType");
			edgeCameraComponent.SetReplacementShader(s_shaderRendererEdge, "ShaderType");

			// CullingMask
			directionCameraComponent.cullingMask = 1 << this.layerDirection;
			// Culling masks choose the layers each camera draws. ViewMiddle, ViewNear and ViewEdge
			// are in the shadow, depth and view masks, ViewMatte and ViewFar are in the depth and
			// view masks, and the composite and null cameras draw no layers.
			shadowCameraComponent.cullingMask = 1 << this.layerShadow | 1 << this.layerViewMiddle | 1 << this.layerViewNear | 1 << this.layerViewEdge;
			behindCameraComponent.cullingMask = 1 << this.layerViewBehind;
			depthCameraComponent.cullingMask = 1 << this.layerViewMatte | 1 << this.layerViewFar | 1 << this.layerViewMiddle | 1 << this.layerViewNear | 1 << this.layerViewEdge;
			viewCameraComponent.cullingMask = 1 << this.layerViewMatte | 1 << this.layerViewFar | 1 << this.layerViewMiddle | 1 << this.layerViewNear | 1 << this.layerViewEdge;
			edgeCameraComponent.cullingMask = 1 << this.layerViewEdge;
			effectCameraComponent.cullingMask = 1 << this.layerViewFront | 1 << this.layerEffectOpaque | 1 << this.layerEffectTransparent;
			compositeCameraComponent.cullingMask = 0;
			menuCameraComponent.cullingMask = 1 << this.layerMenu | 1 << this.layerEffectOverlay;
			nullCameraComponent.cullingMask = 0;

			// Depth
			directionCameraComponent.depth = 3;
			// Unity renders lower depth first, so the order is direction, shadow, behind, depth,
			// view, edge, effect, composite, menu, null; UpdateOnlyRuntime's clear logic relies on
			// depth rendering before view and composite before menu.
			shadowCameraComponent.depth = 4;
			behindCameraComponent.depth = 5;
			depthCameraComponent.depth = 6;
			viewCameraComponent.depth = 7;
			edgeCameraComponent.depth = 8;
			effectCameraComponent.depth = 9;
			compositeCameraComponent.depth = 10;
			menuCameraComponent.depth = 11;
			nullCameraComponent.depth = 12;

			// BackgroundColor
			directionCameraComponent.backgroundColor = Color.clear;
			// Colors used when a camera clears with SolidColor: white for shadow and depth,
			// transparent for direction and composite, black for the others.
			shadowCameraComponent.backgroundColor = Color.white;
			behindCameraComponent.backgroundColor = Color.black;
			depthCameraComponent.backgroundColor = Color.white;
			viewCameraComponent.backgroundColor = Color.black;
			edgeCameraComponent.backgroundColor = Color.black;
			effectCameraComponent.backgroundColor = Color.black;
			compositeCameraComponent.backgroundColor = Color.clear;
			menuCameraComponent.backgroundColor = Color.black;
			nullCameraComponent.backgroundColor = Color.black;

			// ClearColor
			directionCameraComponent.clearFlags = CameraClearFlags.SolidColor;
			// Starting clear flags only; UpdateOnlyRuntime sets them again on every call from the
			// enable flags.
			shadowCameraComponent.clearFlags = CameraClearFlags.SolidColor;
			behindCameraComponent.clearFlags = CameraClearFlags.SolidColor;
			depthCameraComponent.clearFlags = CameraClearFlags.SolidColor;
			viewCameraComponent.clearFlags = CameraClearFlags.SolidColor;
			edgeCameraComponent.clearFlags = CameraClearFlags.SolidColor;
			effectCameraComponent.clearFlags = CameraClearFlags.Nothing;
			compositeCameraComponent.clearFlags = CameraClearFlags.SolidColor;
			menuCameraComponent.clearFlags = CameraClearFlags.Nothing;
			nullCameraComponent.clearFlags = CameraClearFlags.Nothing;

			// Projection
			directionCameraComponent.orthographic = false;
			// The shadow, composite, menu and null cameras are orthographic; the shadow camera's
			// projection is later replaced by an explicit matrix.
			shadowCameraComponent.orthographic = true;
			behindCameraComponent.orthographic = false;
			depthCameraComponent.orthographic = false;
			viewCameraComponent.orthographic = false;
			edgeCameraComponent.orthographic = false;
			effectCameraComponent.orthographic = false;
			compositeCameraComponent.orthographic = true;
			menuCameraComponent.orthographic = true;
			nullCameraComponent.orthographic = true;

			// Zoom
			directionCameraComponent.orthographicSize = 1.0f;
			// An orthographic size of 1 makes the orthographic cameras span -1..1 vertically.
			shadowCameraComponent.orthographicSize = 1.0f;
			behindCameraComponent.orthographicSize = 1.0f;
			depthCameraComponent.orthographicSize = 1.0f;
			viewCameraComponent.orthographicSize = 1.0f;
			edgeCameraComponent.orthographicSize = 1.0f;
			effectCameraComponent.orthographicSize = 1.0f;
			compositeCameraComponent.orthographicSize = 1.0f;
			menuCameraComponent.orthographicSize = 1.0f;
			nullCameraComponent.orthographicSize = 1.0f;

			// Occlusion
			directionCameraComponent.useOcclusionCulling = false;
			shadowCameraComponent.useOcclusionCulling = false;
			behindCameraComponent.useOcclusionCulling = false;
			depthCameraComponent.useOcclusionCulling = false;
			viewCameraComponent.useOcclusionCulling = false;
			edgeCameraComponent.useOcclusionCulling = false;
			effectCameraComponent.useOcclusionCulling = false;
			compositeCameraComponent.useOcclusionCulling = false;
			menuCameraComponent.useOcclusionCulling = false;
			nullCameraComponent.useOcclusionCulling = false;

			// NEAR
			directionCameraComponent.nearClipPlane = 0.100f;
			// The orthographic cameras take negative near planes so their clip ranges cover both
			// sides of the camera plane: -1..1 for composite and null, -10..10 for menu, and 0..1
			// for shadow.
			shadowCameraComponent.nearClipPlane = 0.000f;
			behindCameraComponent.nearClipPlane = 0.100f;
			depthCameraComponent.nearClipPlane = 0.100f;
			viewCameraComponent.nearClipPlane = 0.100f;
			edgeCameraComponent.nearClipPlane = 0.100f;
			effectCameraComponent.nearClipPlane = 0.100f;
			compositeCameraComponent.nearClipPlane = -1.0f;
			menuCameraComponent.nearClipPlane = -10.0f;
			nullCameraComponent.nearClipPlane = -1.0f;

			// FAR
			directionCameraComponent.farClipPlane = 2000.0f;
			shadowCameraComponent.farClipPlane = 1.000f;
			behindCameraComponent.farClipPlane = 2000.0f;
			depthCameraComponent.farClipPlane = 2000.0f;
			viewCameraComponent.farClipPlane = 2000.0f;
			edgeCameraComponent.farClipPlane = 2000.0f;
			effectCameraComponent.farClipPlane = 2000.0f;
			compositeCameraComponent.farClipPlane = 1.0f;
			menuCameraComponent.farClipPlane = 10.0f;
			nullCameraComponent.farClipPlane = 1.0f;

			// DEPTH
			directionCameraComponent.depthTextureMode = DepthTextureMode.None;
			shadowCameraComponent.depthTextureMode = DepthTextureMode.None;
			behindCameraComponent.depthTextureMode = DepthTextureMode.None;
			depthCameraComponent.depthTextureMode = DepthTextureMode.None;
			viewCameraComponent.depthTextureMode = DepthTextureMode.None;
			edgeCameraComponent.depthTextureMode = DepthTextureMode.None;
			effectCameraComponent.depthTextureMode = DepthTextureMode.None;
			compositeCameraComponent.depthTextureMode = DepthTextureMode.None;
			menuCameraComponent.depthTextureMode = DepthTextureMode.None;
			nullCameraComponent.depthTextureMode = DepthTextureMode.None;

			// Viewport
			directionCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			// These are one-pixel rects; UpdateOnlyRuntime replaces them with full normalized
			// viewports when it binds targets.
			shadowCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			behindCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			depthCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			viewCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			edgeCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			effectCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			compositeCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			menuCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			nullCameraComponent.pixelRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

			// View-Angle
			directionCameraComponent.fieldOfView = 53.000f;
			// Starting vertical field of view; UpdateOnlyRuntime passes the view camera's value to
			// RenderUtility.GetCurrentVerticalFieldOfView and copies the result to the perspective
			// cameras.
			shadowCameraComponent.fieldOfView = 53.000f;
			behindCameraComponent.fieldOfView = 53.000f;
			depthCameraComponent.fieldOfView = 53.000f;
			viewCameraComponent.fieldOfView = 53.000f;
			edgeCameraComponent.fieldOfView = 53.000f;
			effectCameraComponent.fieldOfView = 53.000f;
			compositeCameraComponent.fieldOfView = 53.000f;
			menuCameraComponent.fieldOfView = 53.000f;
			nullCameraComponent.fieldOfView = 53.000f;

			// Zero sizes, a zero scale and null surfaces make the first UpdateOnlyRuntime see
			// changed inputs and build everything.
			this.directionScreenWidth = 0;
			this.directionScreenHeight = 0;
			this.shadowScreenWidth = 0;
			this.shadowScreenHeight = 0;
			this.viewScreenWidth = 0;
			this.viewScreenHeight = 0;
			this.logicalScreenWidth = 0;
			this.logicalScreenHeight = 0;
			this.displayScreenWidth = 0;
			this.displayScreenHeight = 0;

			this.logicalResolution = 0;
			this.presentationWidth = 0;
			this.presentationHeight = 0;
			this.presentationAspect = 0.0f;

			this.viewResolutionScale = 0.0f;

			this.viewPortCenter = Vector2.zero;
			// A zero center and the full -1..1 rectangle are the state in which no scissor frame
			// is drawn.
			this.viewPortScissor = new Vector4(-1.0f, -1.0f, 1.0f, 1.0f);
			this.viewRenderLuminance = 1.0f;
			this.viewRenderEnabled = true;
			this.menuRenderEnabled = true;

			this.directionSurface = null;
			this.shadowSurface = null;
			this.depthSurface = null;
			this.viewSurface = null;
			this.viewSurfaceOneDepth = null;
			this.viewSurfaceOneClone = null;
			this.viewSurfaceOne0 = null;
			this.viewSurfaceOne1 = null;
			this.viewSurfaceHalf0 = null;
			this.viewSurfaceHalf1 = null;
			this.blurSurfaceOne0 = null;
			this.blurSurfaceOne1 = null;
			this.blurSurfaceHalf0 = null;
			this.blurSurfaceHalf1 = null;
			this.blurSurfaceQuarter0 = null;
			this.blurSurfaceQuarter1 = null;
			// An empty array rather than null, so the chain loops in DiscardContents and
			// UpdateOnlyRuntime run zero times before the first build.
			this.blurSurfaceChainContainer = new RenderTexture[0];
			this.menuSurface = null;

			// A separate object holding the Syncher component, not parented to the holder;
			// GetSyncher reads the component back.
			this.syncherGameObject = new GameObject();
			this.syncherGameObject.name = "Syncher";
			this.syncherGameObject.AddComponent<Syncher>();
			this.cameraInitialized = !Application.isEditor;
		}

		/// <summary>
		/// Each call reads the screen and render settings and rebuilds and rebinds the surfaces if
		/// they changed. It then refreshes the shadow matrix and decides which cameras run and how
		/// they clear. Finally it passes the time counters and eye position to RenderUtility and
		/// queues the scissor frame and debug overlay for this frame.
		/// </summary>
		public void UpdateOnlyRuntime()
		{

			// Repeated here so the scissor property id is set even if the constructor's call was
			// skipped by the flag.
			InitializePropertyIdentifier();

			RenderContext renderContext = RenderContext.GetInstance();
			RenderUtility renderUtility = RenderUtility.GetInstance();

			Camera directionCamera = this.directionCameraGameObject.GetComponent<Camera>();
			Camera shadowCamera = this.shadowCameraGameObject.GetComponent<Camera>();
			Camera behindCamera = this.behindCameraGameObject.GetComponent<Camera>();
			Camera depthCamera = this.depthCameraGameObject.GetComponent<Camera>();
			Camera viewCamera = this.viewCameraGameObject.GetComponent<Camera>();
			Camera edgeCamera = this.edgeCameraGameObject.GetComponent<Camera>();
			Camera effectCamera = this.effectCameraGameObject.GetComponent<Camera>();
			Camera compositeCamera = this.compositeCameraGameObject.GetComponent<Camera>();
			Camera menuCamera = this.menuCameraGameObject.GetComponent<Camera>();
			Camera nullCamera = this.nullCameraGameObject.GetComponent<Camera>();

			// Fresh inputs: the logical resolution settings from RenderUtility, the display size
			// from Screen, and the presentation aspect and view resolution scale from
			// RenderContext.
			int logicalResolution = renderUtility.GetLogicalResolution();
			bool logicalResolutionEnabled = renderUtility.IsLogicalResolutionEnabled();
			int displayScreenWidth = Screen.width;
			int displayScreenHeight = Screen.height;
			float presentationAspect = renderContext.GetPresentationAspect();
			float viewResolutionScale = renderContext.GetViewResolutionScale();
			float displayAspect = (float)displayScreenWidth / displayScreenHeight;
			// A presentation aspect of 0 means the display's own aspect is used.
			presentationAspect = (presentationAspect == 0.0f) ? displayAspect : presentationAspect;


			//------------------------------------------------------------------
			// Comparison of Panel surface size
			//------------------------------------------------------------------
			if (this.displayScreenWidth != displayScreenWidth || this.displayScreenHeight != displayScreenHeight || this.logicalResolution != logicalResolution || this.presentationAspect != presentationAspect || this.viewResolutionScale != viewResolutionScale || (this.menuSurface != null) != logicalResolutionEnabled)
			{
				// Reached when any cached input differs, or when logical resolution has been
				// switched, which shows as menuSurface existing or not. The shadow map is a fixed
				// 512 square, and 128 is the longer side of the base blur surface.
				int shadowScreenLength = 512;
				int blurScreenLength = 128;

				// Fits the presentation aspect inside the display: a 2560x1080 display at 16/9
				// gives 1920x1080 with side margins, and a 1920x1200 display gives 1920x1080 with
				// top and bottom margins.
				int presentationWidth = (displayAspect == presentationAspect)
					? displayScreenWidth
					: Mathf.RoundToInt((displayAspect > presentationAspect) ? (displayScreenHeight * presentationAspect) : displayScreenWidth);
				int presentationHeight = (displayAspect == presentationAspect)
					? displayScreenHeight
					: Mathf.RoundToInt((displayAspect > presentationAspect) ? displayScreenHeight : (displayScreenWidth / presentationAspect));
				// With logical resolution on, its value becomes the longer side: 1280 at 16/9
				// gives 1280x720, and at 9/16 gives 720x1280; with it off, the presentation size
				// is used.
				int logicalScreenWidth = (logicalResolutionEnabled)
					? Mathf.RoundToInt((presentationAspect < 1.0f) ? (logicalResolution * presentationAspect) : logicalResolution)
					: presentationWidth;
				int logicalScreenHeight = (logicalResolutionEnabled)
					? Mathf.RoundToInt((presentationAspect < 1.0f) ? logicalResolution : (logicalResolution / presentationAspect))
					: presentationHeight;
				// Turns the scale into an integer divisor and divides rounding up: a scale of 0.5
				// gives a divisor of 2, so a logical width of 1921 becomes 961.
				int viewResolutionInt = Mathf.RoundToInt(1.0f / viewResolutionScale);
				int viewScreenWidth = (logicalScreenWidth + (viewResolutionInt - 1)) / viewResolutionInt;
				int viewScreenHeight = (logicalScreenHeight + (viewResolutionInt - 1)) / viewResolutionInt;
				// This must run before the logical size fields are overwritten below, because it
				// takes both the previous size (zero on the first call) and the new one.
				float currentFOV = RenderUtility.GetCurrentVerticalFieldOfView(viewCamera.fieldOfView, this.logicalScreenWidth, this.logicalScreenHeight, logicalScreenWidth, logicalScreenHeight);

				this.displayScreenWidth = displayScreenWidth;
				this.displayScreenHeight = displayScreenHeight;
				this.viewScreenWidth = viewScreenWidth;
				this.viewScreenHeight = viewScreenHeight;
				// The direction surface is a quarter of the view size, rounded to nearest:
				// 1920x1080 gives 480x270.
				this.directionScreenWidth = (viewScreenWidth + 2) / 4;
				this.directionScreenHeight = (viewScreenHeight + 2) / 4;
				this.logicalScreenWidth = logicalScreenWidth;
				this.logicalScreenHeight = logicalScreenHeight;
				this.presentationWidth = presentationWidth;
				this.presentationHeight = presentationHeight;
				this.presentationAspect = presentationAspect;
				this.viewResolutionScale = viewResolutionScale;
				this.logicalResolution = logicalResolution;

				this.shadowScreenWidth = shadowScreenLength;
				this.shadowScreenHeight = shadowScreenLength;

				// Shadow
				if (
						this.shadowSurface == null ||
						this.shadowSurface.width != this.shadowScreenWidth ||
						this.shadowSurface.height != this.shadowScreenHeight
				)
				{
					// The shadow surface is rebuilt only when it is missing or a different size,
					// which with the fixed 512 length means the first update. Release frees the
					// GPU memory before the object is destroyed.
					if (this.shadowSurface != null)
					{
						if (this.shadowSurface.IsCreated())
						{
							this.shadowSurface.Release();
						}
						GameObject.Destroy(this.shadowSurface);
						this.shadowSurface = null;
					}
					// A 24-bit depth gives the shadow camera its own depth buffer.
					this.shadowSurface = new RenderTexture(this.shadowScreenWidth, this.shadowScreenHeight, 24, RenderTextureFormat.ARGB32);
					this.shadowSurface.hideFlags = HideFlags.HideAndDontSave;
					this.shadowSurface.antiAliasing = 1;
					this.shadowSurface.useMipMap = false;
					this.shadowSurface.generateMips = false;
					this.shadowSurface.filterMode = FilterMode.Bilinear;
					this.shadowSurface.wrapMode = TextureWrapMode.Clamp;
					this.shadowSurface.Create();
				}

				// Surface
				if (
						this.viewSurface == null ||
						this.viewSurface.width != this.viewScreenWidth ||
						this.viewSurface.height != this.viewScreenHeight
				)
				{
					// When the view size changes, every surface in this block is released,
					// destroyed and built again together: view, half, blur, chain and direction.
					if (this.depthSurface != null)
					{
						if (this.depthSurface.IsCreated())
						{
							this.depthSurface.Release();
						}
						GameObject.Destroy(this.depthSurface);
						this.depthSurface = null;
					}
					if (this.viewSurface != null)
					{
						if (this.viewSurface.IsCreated())
						{
							this.viewSurface.Release();
						}
						GameObject.Destroy(this.viewSurface);
						this.viewSurface = null;
					}
					if (this.viewSurfaceOneDepth != null)
					{
						if (this.viewSurfaceOneDepth.IsCreated())
						{
							this.viewSurfaceOneDepth.Release();
						}
						GameObject.Destroy(this.viewSurfaceOneDepth);
						this.viewSurfaceOneDepth = null;
					}
					if (this.viewSurfaceOneClone != null)
					{
						if (this.viewSurfaceOneClone.IsCreated())
						{
							this.viewSurfaceOneClone.Release();
						}
						GameObject.Destroy(this.viewSurfaceOneClone);
						this.viewSurfaceOneClone = null;
					}
					if (this.viewSurfaceOne0 != null)
					{
						if (this.viewSurfaceOne0.IsCreated())
						{
							this.viewSurfaceOne0.Release();
						}
						GameObject.Destroy(this.viewSurfaceOne0);
						this.viewSurfaceOne0 = null;
					}
					if (this.viewSurfaceOne1 != null)
					{
						if (this.viewSurfaceOne1.IsCreated())
						{
							this.viewSurfaceOne1.Release();
						}
						GameObject.Destroy(this.viewSurfaceOne1);
						this.viewSurfaceOne1 = null;
					}
					if (this.viewSurfaceHalf0 != null)
					{
						if (this.viewSurfaceHalf0.IsCreated())
						{
							this.viewSurfaceHalf0.Release();
						}
						GameObject.Destroy(this.viewSurfaceHalf0);
						this.viewSurfaceHalf0 = null;
					}
					if (this.viewSurfaceHalf1 != null)
					{
						if (this.viewSurfaceHalf1.IsCreated())
						{
							this.viewSurfaceHalf1.Release();
						}
						GameObject.Destroy(this.viewSurfaceHalf1);
						this.viewSurfaceHalf1 = null;
					}
					if (this.blurSurfaceOne0 != null)
					{
						if (this.blurSurfaceOne0.IsCreated())
						{
							this.blurSurfaceOne0.Release();
						}
						GameObject.Destroy(this.blurSurfaceOne0);
						this.blurSurfaceOne0 = null;
					}
					if (this.blurSurfaceOne1 != null)
					{
						if (this.blurSurfaceOne1.IsCreated())
						{
							this.blurSurfaceOne1.Release();
						}
						GameObject.Destroy(this.blurSurfaceOne1);
						this.blurSurfaceOne1 = null;
					}
					if (this.blurSurfaceHalf0 != null)
					{
						if (this.blurSurfaceHalf0.IsCreated())
						{
							this.blurSurfaceHalf0.Release();
						}
						GameObject.Destroy(this.blurSurfaceHalf0);
						this.blurSurfaceHalf0 = null;
					}
					if (this.blurSurfaceHalf1 != null)
					{
						if (this.blurSurfaceHalf1.IsCreated())
						{
							this.blurSurfaceHalf1.Release();
						}
						GameObject.Destroy(this.blurSurfaceHalf1);
						this.blurSurfaceHalf1 = null;
					}
					if (this.blurSurfaceQuarter0 != null)
					{
						if (this.blurSurfaceQuarter0.IsCreated())
						{
							this.blurSurfaceQuarter0.Release();
						}
						GameObject.Destroy(this.blurSurfaceQuarter0);
						this.blurSurfaceQuarter0 = null;
					}
					if (this.blurSurfaceQuarter1 != null)
					{
						if (this.blurSurfaceQuarter1.IsCreated())
						{
							this.blurSurfaceQuarter1.Release();
						}
						GameObject.Destroy(this.blurSurfaceQuarter1);
						this.blurSurfaceQuarter1 = null;
					}
					if (this.directionSurface != null)
					{
						if (this.directionSurface.IsCreated())
						{
							this.directionSurface.Release();
						}
						GameObject.Destroy(this.directionSurface);
						this.directionSurface = null;
					}
					// depthSurface carries the only depth buffer in this group; the other
					// view-sized surfaces are color only and borrow that depth buffer when bound
					// below.
					this.depthSurface = new RenderTexture(viewScreenWidth, viewScreenHeight, 24, RenderTextureFormat.ARGB32);
					this.viewSurface = new RenderTexture(viewScreenWidth, viewScreenHeight, 0, RenderTextureFormat.ARGB32);
					this.viewSurfaceOneDepth = new RenderTexture(viewScreenWidth, viewScreenHeight, 0, RenderTextureFormat.ARGB32);
					this.viewSurfaceOneClone = new RenderTexture(viewScreenWidth, viewScreenHeight, 0, RenderTextureFormat.ARGB32);
					this.viewSurfaceOne0 = new RenderTexture(viewScreenWidth, viewScreenHeight, 0, RenderTextureFormat.ARGB32);
					this.viewSurfaceOne1 = new RenderTexture(viewScreenWidth, viewScreenHeight, 0, RenderTextureFormat.ARGB32);
					// Half surfaces round up: a width of 1921 becomes 961.
					this.viewSurfaceHalf0 = new RenderTexture((viewScreenWidth + 1) / 2, (viewScreenHeight + 1) / 2, 0, RenderTextureFormat.ARGB32);
					this.viewSurfaceHalf1 = new RenderTexture((viewScreenWidth + 1) / 2, (viewScreenHeight + 1) / 2, 0, RenderTextureFormat.ARGB32);
					this.depthSurface.hideFlags = HideFlags.HideAndDontSave;
					this.viewSurface.hideFlags = HideFlags.HideAndDontSave;
					this.viewSurfaceOneDepth.hideFlags = HideFlags.HideAndDontSave;
					this.viewSurfaceOneClone.hideFlags = HideFlags.HideAndDontSave;
					this.viewSurfaceOne0.hideFlags = HideFlags.HideAndDontSave;
					this.viewSurfaceOne1.hideFlags = HideFlags.HideAndDontSave;
					this.viewSurfaceHalf0.hideFlags = HideFlags.HideAndDontSave;
					this.viewSurfaceHalf1.hideFlags = HideFlags.HideAndDontSave;
					this.depthSurface.antiAliasing = 1;
					this.viewSurface.antiAliasing = 1;
					this.viewSurfaceOneDepth.antiAliasing = 1;
					this.viewSurfaceOneClone.antiAliasing = 1;
					this.viewSurfaceOne0.antiAliasing = 1;
					this.viewSurfaceOne1.antiAliasing = 1;
					this.viewSurfaceHalf0.antiAliasing = 1;
					this.viewSurfaceHalf1.antiAliasing = 1;
					this.depthSurface.useMipMap = false;
					this.viewSurface.useMipMap = false;
					this.viewSurfaceOneDepth.useMipMap = false;
					this.viewSurfaceOneClone.useMipMap = false;
					this.viewSurfaceOne0.useMipMap = false;
					this.viewSurfaceOne1.useMipMap = false;
					this.viewSurfaceHalf0.useMipMap = false;
					this.viewSurfaceHalf1.useMipMap = false;
					this.depthSurface.generateMips = false;
					this.viewSurface.generateMips = false;
					this.viewSurfaceOneDepth.generateMips = false;
					this.viewSurfaceOneClone.generateMips = false;
					this.viewSurfaceOne0.generateMips = false;
					this.viewSurfaceOne1.generateMips = false;
					this.viewSurfaceHalf0.generateMips = false;
					this.viewSurfaceHalf1.generateMips = false;
					this.depthSurface.filterMode = FilterMode.Bilinear;
					this.viewSurface.filterMode = FilterMode.Bilinear;
					this.viewSurfaceOneDepth.filterMode = FilterMode.Bilinear;
					this.viewSurfaceOneClone.filterMode = FilterMode.Bilinear;
					this.viewSurfaceOne0.filterMode = FilterMode.Bilinear;
					this.viewSurfaceOne1.filterMode = FilterMode.Bilinear;
					this.viewSurfaceHalf0.filterMode = FilterMode.Bilinear;
					this.viewSurfaceHalf1.filterMode = FilterMode.Bilinear;
					this.depthSurface.wrapMode = TextureWrapMode.Clamp;
					this.viewSurface.wrapMode = TextureWrapMode.Clamp;
					this.viewSurfaceOneDepth.wrapMode = TextureWrapMode.Clamp;
					this.viewSurfaceOneClone.wrapMode = TextureWrapMode.Clamp;
					this.viewSurfaceOne0.wrapMode = TextureWrapMode.Clamp;
					this.viewSurfaceOne1.wrapMode = TextureWrapMode.Clamp;

					this.viewSurfaceHalf0.wrapMode = TextureWrapMode.Clamp;
					this.viewSurfaceHalf1.wrapMode = TextureWrapMode.Clamp;

					this.depthSurface.Create();
					this.viewSurface.Create();
					this.viewSurfaceOneDepth.Create();
					this.viewSurfaceOneClone.Create();
					this.viewSurfaceOne0.Create();
					this.viewSurfaceOne1.Create();
					this.viewSurfaceHalf0.Create();
					this.viewSurfaceHalf1.Create();

					// The base blur surface keeps the presentation aspect with 128 on its longer
					// side: 16/9 gives 128x72, and 9/16 gives 72x128.
					int blurRatioWidth = Mathf.RoundToInt(presentationAspect > 1.0f ? blurScreenLength : blurScreenLength * presentationAspect);
					int blurRatioHeight = Mathf.RoundToInt(presentationAspect > 1.0f ? blurScreenLength / presentationAspect : blurScreenLength);
					this.blurSurfaceOne0 = new RenderTexture(blurRatioWidth, blurRatioHeight, 0, RenderTextureFormat.ARGB32);
					this.blurSurfaceOne1 = new RenderTexture(blurRatioWidth, blurRatioHeight, 0, RenderTextureFormat.ARGB32);
					// Half and quarter blur surfaces divide that size with rounding: 128x72 gives
					// 64x36 and 32x18.
					this.blurSurfaceHalf0 = new RenderTexture((blurRatioWidth + 1) / 2, (blurRatioHeight + 1) / 2, 0, RenderTextureFormat.ARGB32);
					this.blurSurfaceHalf1 = new RenderTexture((blurRatioWidth + 1) / 2, (blurRatioHeight + 1) / 2, 0, RenderTextureFormat.ARGB32);
					this.blurSurfaceQuarter0 = new RenderTexture((blurRatioWidth + 2) / 4, (blurRatioHeight + 2) / 4, 0, RenderTextureFormat.ARGB32);
					this.blurSurfaceQuarter1 = new RenderTexture((blurRatioWidth + 2) / 4, (blurRatioHeight + 2) / 4, 0, RenderTextureFormat.ARGB32);

					this.blurSurfaceOne0.hideFlags = HideFlags.HideAndDontSave;
					this.blurSurfaceOne1.hideFlags = HideFlags.HideAndDontSave;
					this.blurSurfaceHalf0.hideFlags = HideFlags.HideAndDontSave;
					this.blurSurfaceHalf1.hideFlags = HideFlags.HideAndDontSave;
					this.blurSurfaceQuarter0.hideFlags = HideFlags.HideAndDontSave;
					this.blurSurfaceQuarter1.hideFlags = HideFlags.HideAndDontSave;
					this.blurSurfaceOne0.antiAliasing = 1;
					this.blurSurfaceOne1.antiAliasing = 1;
					this.blurSurfaceHalf0.antiAliasing = 1;
					this.blurSurfaceHalf1.antiAliasing = 1;
					this.blurSurfaceQuarter0.antiAliasing = 1;
					this.blurSurfaceQuarter1.antiAliasing = 1;
					this.blurSurfaceOne0.useMipMap = false;
					this.blurSurfaceOne1.useMipMap = false;
					this.blurSurfaceHalf0.useMipMap = false;
					this.blurSurfaceHalf1.useMipMap = false;
					this.blurSurfaceQuarter0.useMipMap = false;
					this.blurSurfaceQuarter1.useMipMap = false;
					this.blurSurfaceOne0.generateMips = false;
					this.blurSurfaceOne1.generateMips = false;
					this.blurSurfaceHalf0.generateMips = false;
					this.blurSurfaceHalf1.generateMips = false;
					this.blurSurfaceQuarter0.generateMips = false;
					this.blurSurfaceQuarter1.generateMips = false;
					this.blurSurfaceOne0.filterMode = FilterMode.Bilinear;
					this.blurSurfaceOne1.filterMode = FilterMode.Bilinear;
					this.blurSurfaceHalf0.filterMode = FilterMode.Bilinear;
					this.blurSurfaceHalf1.filterMode = FilterMode.Bilinear;
					this.blurSurfaceQuarter0.filterMode = FilterMode.Bilinear;
					this.blurSurfaceQuarter1.filterMode = FilterMode.Bilinear;
					this.blurSurfaceOne0.wrapMode = TextureWrapMode.Clamp;
					this.blurSurfaceOne1.wrapMode = TextureWrapMode.Clamp;
					this.blurSurfaceHalf0.wrapMode = TextureWrapMode.Clamp;
					this.blurSurfaceHalf1.wrapMode = TextureWrapMode.Clamp;
					this.blurSurfaceQuarter0.wrapMode = TextureWrapMode.Clamp;
					this.blurSurfaceQuarter1.wrapMode = TextureWrapMode.Clamp;
					this.blurSurfaceOne0.Create();
					this.blurSurfaceOne1.Create();
					this.blurSurfaceHalf0.Create();
					this.blurSurfaceHalf1.Create();
					this.blurSurfaceQuarter0.Create();
					this.blurSurfaceQuarter1.Create();

					// Old chain surfaces are released and destroyed before the array is replaced.
					for (int i = 0; i < this.blurSurfaceChainContainer.Length; ++i)
					{
						RenderTexture renderTexture = this.blurSurfaceChainContainer[i];
						if (renderTexture.IsCreated())
						{
							renderTexture.Release();
						}
						GameObject.Destroy(renderTexture);
					}
					this.blurSurfaceChainContainer = new RenderTexture[0];
					// Builds intermediate blur surfaces between the 128-based blur size and half
					// the view size.
					LinkedList<RenderTexture> linkedList = new LinkedList<RenderTexture>();
					int blurSourceWidth = blurRatioWidth;
					int blurSourceHeight = blurRatioHeight;
					int blurDestinationMaxWidth = (this.viewScreenWidth + 1) / 2;
					int blurDestinationMaxHeight = (this.viewScreenHeight + 1) / 2;
					int blurDestinationWidth = blurDestinationMaxWidth;
					int blurDestinationHeight = blurDestinationMaxHeight;
					int blurLoopCounter = 0;
					int blurRatio = 4;
					// The loop runs while the last computed width and the base blur width differ
					// by more than four times; only widths are compared, and heights follow the
					// same steps.
					while ((Mathf.Max((float)blurDestinationWidth, (float)blurSourceWidth) / Mathf.Min((float)blurDestinationWidth, (float)blurSourceWidth)) > 4.0f)
					{
						// Each pass divides half the view size by 4, 16, 64 and so on with
						// rounding, or multiplies it when it is smaller than the base. For a
						// 7680x4320 view the half is 3840x2160, and 3840/128 = 30, so the loop
						// makes 960x540 and then 240x135, stopping at 240/128 = 1.875. A 1920x1080
						// view gives one surface of 240x135.
						blurDestinationWidth = (blurDestinationMaxWidth < blurSourceWidth) ? (blurDestinationMaxWidth * blurRatio) : ((blurDestinationMaxWidth + (blurRatio / 2)) / blurRatio);
						blurDestinationHeight = (blurDestinationMaxHeight < blurSourceHeight) ? (blurDestinationMaxHeight * blurRatio) : ((blurDestinationMaxHeight + (blurRatio / 2)) / blurRatio);
						RenderTexture newBlurSurface = new RenderTexture(blurDestinationWidth, blurDestinationHeight, 0, RenderTextureFormat.ARGB32);
						newBlurSurface.hideFlags = HideFlags.HideAndDontSave;
						newBlurSurface.antiAliasing = 1;
						newBlurSurface.useMipMap = false;
						newBlurSurface.generateMips = false;
						newBlurSurface.filterMode = FilterMode.Bilinear;
						newBlurSurface.wrapMode = TextureWrapMode.Clamp;
						newBlurSurface.Create();

						linkedList.AddLast(newBlurSurface);
						++blurLoopCounter;
						blurRatio *= 4;
					}
					// Copied into the array in build order, so the largest surface comes first
					// when the view is larger than the blur base.
					this.blurSurfaceChainContainer = new RenderTexture[linkedList.Count];
					linkedList.CopyTo(this.blurSurfaceChainContainer, 0);

					// Uses the quarter-size dimensions stored in the fields above.
					this.directionSurface = new RenderTexture(directionScreenWidth, directionScreenHeight, 0, RenderTextureFormat.ARGB32);
					this.directionSurface.hideFlags = HideFlags.HideAndDontSave;
					this.directionSurface.antiAliasing = 1;
					this.directionSurface.useMipMap = false;
					this.directionSurface.generateMips = false;
					this.directionSurface.filterMode = FilterMode.Bilinear;
					this.directionSurface.wrapMode = TextureWrapMode.Clamp;
					this.directionSurface.Create();
				}

				// Menu
				if (this.menuSurface != null)
				{
					// The menu surface is rebuilt on every input change and exists only while
					// logical resolution is on.
					if (this.menuSurface.IsCreated())
					{
						this.menuSurface.Release();
					}
					GameObject.Destroy(this.menuSurface);
					this.menuSurface = null;
				}
				// With logical resolution on, the composite and menu cameras draw into this
				// logical-size surface; otherwise they draw to the screen.
				if (logicalResolutionEnabled)
				{
					this.menuSurface = new RenderTexture(logicalScreenWidth, logicalScreenHeight, 24, RenderTextureFormat.ARGB32);
					this.menuSurface.hideFlags = HideFlags.HideAndDontSave;
					this.menuSurface.antiAliasing = 1;
					this.menuSurface.useMipMap = false;
					this.menuSurface.generateMips = false;
					this.menuSurface.filterMode = FilterMode.Bilinear;
					this.menuSurface.wrapMode = TextureWrapMode.Clamp;
					this.menuSurface.Create();
				}

				// Binding
				directionCamera.SetTargetBuffers(this.directionSurface.colorBuffer, this.directionSurface.depthBuffer);
				// Targets must be rebound on every rebuild because the textures they pointed at
				// were destroyed; the direction, shadow and menu cameras use their own surfaces'
				// buffers.
				shadowCamera.SetTargetBuffers(this.shadowSurface.colorBuffer, this.shadowSurface.depthBuffer);
				// The behind, depth, view, edge and effect cameras share depthSurface's depth
				// buffer with different color buffers: behind writes viewSurfaceOne0, depth writes
				// viewSurfaceOneDepth, and view, edge and effect all draw into viewSurface.
				behindCamera.SetTargetBuffers(this.viewSurfaceOne0.colorBuffer, this.depthSurface.depthBuffer);
				depthCamera.SetTargetBuffers(this.viewSurfaceOneDepth.colorBuffer, this.depthSurface.depthBuffer);
				viewCamera.SetTargetBuffers(this.viewSurface.colorBuffer, this.depthSurface.depthBuffer);
				edgeCamera.SetTargetBuffers(this.viewSurface.colorBuffer, this.depthSurface.depthBuffer);
				effectCamera.SetTargetBuffers(this.viewSurface.colorBuffer, this.depthSurface.depthBuffer);

				// With logical resolution off, a null targetTexture sends the composite and menu
				// output to the screen.
				if (logicalResolutionEnabled)
				{
					compositeCamera.SetTargetBuffers(this.menuSurface.colorBuffer, this.menuSurface.depthBuffer);
				}
				else
				{
					compositeCamera.targetTexture = null;
				}

				if (logicalResolutionEnabled)
				{
					menuCamera.SetTargetBuffers(this.menuSurface.colorBuffer, this.menuSurface.depthBuffer);
				}
				else
				{
					menuCamera.targetTexture = null;
				}

				// The null camera always renders to the screen.
				nullCamera.targetTexture = null;

				// Rect
				directionCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				// Every camera uses the full normalized viewport of its target.
				shadowCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				behindCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				depthCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				viewCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				edgeCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				effectCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				compositeCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				menuCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
				nullCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

				// View-Angle
				directionCamera.fieldOfView = currentFOV;
				// The perspective cameras follow the computed field of view; the value 1 given to
				// the orthographic cameras does not affect an orthographic projection.
				shadowCamera.fieldOfView = 1.000f;
				behindCamera.fieldOfView = currentFOV;
				depthCamera.fieldOfView = currentFOV;
				viewCamera.fieldOfView = currentFOV;
				edgeCamera.fieldOfView = currentFOV;
				effectCamera.fieldOfView = currentFOV;
				compositeCamera.fieldOfView = 1.000f;
				menuCamera.fieldOfView = 1.000f;
				nullCamera.fieldOfView = 1.000f;

				// Texture
				renderUtility.SetShadowTexture(this.shadowSurface);
				// Hands the surfaces to RenderUtility: the behind pass result, the view color, the
				// depth pass color, and viewSurfaceOne1 as the intermediate texture.
				renderUtility.SetBehindTexture(this.viewSurfaceOne0);
				renderUtility.SetViewTexture(this.viewSurface);
				renderUtility.SetDepthTexture(this.viewSurfaceOneDepth);
				renderUtility.SetIntermediateTexture(this.viewSurfaceOne1);
			}

			// Update Shadow Matrix
			if (this.viewRenderEnabled && renderContext.IsDynamicShadowEnabled() && 0 < LightManager.GetInstance().GetDynamicShadowContainer().Count && 0 < LightManager.GetInstance().GetIndividualLightContainer().Count)
			{
				// The shadow matrices are refreshed on each call while view rendering and dynamic
				// shadows are on and at least one shadow and one light exist; only the first of
				// each is used.
				DynamicShadow dynamicShadow = LightManager.GetInstance().GetDynamicShadowContainer()[0];
				IndividualLight individualLight = LightManager.GetInstance().GetIndividualLightContainer()[0];

				Vector3 lightDirection = individualLight.GetShaderPropertyDirection();
				Matrix4x4 shadowViewMatrix = Matrix4x4.identity;
				Matrix4x4 shadowProjectionMatrix = Matrix4x4.identity;

				// The shadow box is fitted to the view camera's current matrices, with the 512
				// shadow width as its texel count.
				GetOrthoShadowMatrix(out shadowViewMatrix, out shadowProjectionMatrix, lightDirection, viewCamera.worldToCameraMatrix, viewCamera.projectionMatrix, dynamicShadow.GetNearDistance(), dynamicShadow.GetFarDistance(), dynamicShadow.GetLightDistance(), this.shadowScreenWidth);

				// Assigning the matrices directly overrides the shadow camera's own orthographic
				// settings.
				shadowCamera.worldToCameraMatrix = shadowViewMatrix;
				shadowCamera.projectionMatrix = shadowProjectionMatrix;

				// GPU projection * projection * view maps world positions into shadow map clip
				// space for the shaders.
				Matrix4x4 shadowMatrix = renderUtility.GetGPUProjectionMatrix() * shadowProjectionMatrix * shadowViewMatrix;

				renderUtility.SetShadowMatrix(shadowMatrix);
			}

			// Enable
			bool directionEnabled = this.viewRenderEnabled && renderContext.IsDirectionalBlurEnabled() && StandardEffect.IsDirectionalBlurExisted();
			// Decides which cameras run on this call. View-side cameras need viewRenderEnabled
			// plus their RenderContext switch and a check from StandardEffect, MicrofacetBRDF or
			// LightManager. The menu camera follows menuRenderEnabled, and the null camera always
			// runs.
			bool shadowEnabled = this.viewRenderEnabled && renderContext.IsDynamicShadowEnabled() && 0 < LightManager.GetInstance().GetDynamicShadowContainer().Count;
			bool behindEnabled = this.viewRenderEnabled && MicrofacetBRDF.IsRadiationGlassExisted();
			// The depth camera runs for depth of field when at least one entry exists, or for
			// depth comparison when that effect is present.
			bool depthEnabled = this.viewRenderEnabled && ((renderContext.IsDepthOfFieldEnabled() && 0 < LightManager.GetInstance().GetDepthOfFieldContainer().Count) || (renderContext.IsDepthComparisonEnabled() && StandardEffect.IsDepthComparisonExisted()));
			bool viewEnabled = this.viewRenderEnabled;
			bool edgeEnabled = this.viewRenderEnabled && (renderContext.IsEdgeContextEnabled() && MicrofacetBRDF.IsEdgeContextExisted());
			bool effectEnabled = this.viewRenderEnabled;
			bool compositeEnabled = this.viewRenderEnabled;
			bool menuEnabled = this.menuRenderEnabled;
			bool nullEnabled = true;
			bool presentationEnabled = renderUtility.IsLogicalResolutionEnabled();
			bool captureEnabled = renderUtility.IsCaptureEnabled();

			// ClearColor
			directionCamera.clearFlags = (viewEnabled) ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
			shadowCamera.clearFlags = (viewEnabled) ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
			behindCamera.clearFlags = (viewEnabled) ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
			depthCamera.clearFlags = (viewEnabled) ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
			// The view camera clears unless the depth camera is running, in which case it keeps
			// the shared depth buffer; with capture enabled it clears anyway.
			viewCamera.clearFlags = (viewEnabled && (!depthEnabled || captureEnabled)) ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
			edgeCamera.clearFlags = CameraClearFlags.Nothing;
			effectCamera.clearFlags = CameraClearFlags.Nothing;
			compositeCamera.clearFlags = (viewEnabled) ? CameraClearFlags.SolidColor : CameraClearFlags.Nothing;
			// The composite camera shares the menu's target and renders earlier, so it clears
			// while view rendering is on; the menu camera clears only when view rendering is off.
			menuCamera.clearFlags = (viewEnabled) ? CameraClearFlags.Nothing : CameraClearFlags.SolidColor;
			nullCamera.clearFlags = CameraClearFlags.Nothing;

			// A deactivated camera object does not render; the flags are recomputed on each call,
			// so cameras return as soon as their conditions hold again.
			this.directionCameraGameObject.SetActive(directionEnabled);
			this.shadowCameraGameObject.SetActive(shadowEnabled);
			this.behindCameraGameObject.SetActive(behindEnabled);
			this.depthCameraGameObject.SetActive(depthEnabled);
			this.viewCameraGameObject.SetActive(viewEnabled);
			this.edgeCameraGameObject.SetActive(edgeEnabled);
			this.effectCameraGameObject.SetActive(effectEnabled);
			this.compositeCameraGameObject.SetActive(compositeEnabled);
			this.menuCameraGameObject.SetActive(menuEnabled);
			this.nullCameraGameObject.SetActive(nullEnabled);

			// Update ModelPlayTime Counter
			float currentOscillationProgress = renderUtility.IsElapsedTimeEnabled() ? renderUtility.GetElapsedTime().GetSecond() : Time.time;
			// The time comes from RenderUtility's elapsed time when that is enabled, or from
			// Time.time otherwise, and is wrapped by modulo: 2250 seconds becomes about 0.369.
			float amplitudeOscillatedProgress = currentOscillationProgress % 2249.631f;
			renderUtility.SetOscillationProgress(amplitudeOscillatedProgress);

			// Update FogPlayTime Counter
			float currentFogProgress = renderUtility.IsElapsedTimeEnabled() ? renderUtility.GetElapsedTime().GetSecond() : Time.time;
			// The same time source, wrapped at 78750 seconds, drives the fog counter.
			float fogOscillatedProgress = currentFogProgress % 78750.0f;
			renderUtility.SetFogProgress(fogOscillatedProgress);

			// Update EmissionPlayTime Counter
			float currentEmissionProgress = renderUtility.IsElapsedTimeEnabled() ? renderUtility.GetElapsedTime().GetSecond() : Time.time;
			// Wrapped at 10000 seconds for emission: 12345 seconds gives 2345.
			float emissionOscillatedProgress = currentEmissionProgress % 10000.0f;
			renderUtility.SetEmissionProgress(emissionOscillatedProgress);

			// Update EyePosition
			renderUtility.SetEyePosition(this.viewCameraGameObject.transform.position);

			// A scissor frame is queued only while view rendering is on and the center or scissor
			// differs from its default.
			if (viewRenderEnabled)
			{
				if (this.viewPortCenter.x != 0.0f || this.viewPortCenter.y != 0.0f || this.viewPortScissor.x != -1.0f || this.viewPortScissor.y != -1.0f || this.viewPortScissor.z != 1.0f || this.viewPortScissor.w != 1.0f)
				{
					// Render queue 0 places the frame ahead of the regular queues in the cameras
					// that draw it.
					s_materialRendererScissors.renderQueue = 0;
					// The quad sits 0.0001 beyond the near plane and is scaled by the frustum's
					// half-extents at that distance. With near 0.1 and a 53-degree field of view,
					// tan(26.5°) * 0.1001 ≈ 0.0499 vertically, or about 0.0887 horizontally at
					// 1920x1080.
					float fShortestDistance = viewCamera.nearClipPlane + 0.0001f;
					float fVerticalMagnitude = Mathf.Tan(viewCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * fShortestDistance;
					float fHorizontalMagnitude = fVerticalMagnitude * this.viewScreenWidth / this.viewScreenHeight;
					Matrix4x4 surfaceMatrix = Matrix4x4.identity;
					// Unity camera space looks along -z, so the quad sits at z = -distance; the
					// inverse view matrix maps it to world space when it is drawn.
					surfaceMatrix.SetTRS(new Vector3(0.0f, 0.0f, -fShortestDistance), Quaternion.identity, new Vector3(fHorizontalMagnitude, fVerticalMagnitude, 1.0f));
					Vector4 panelScissor = new Vector4(-1.0f, -1.0f, 1.0f, 1.0f);
					// The center moves one edge inward: a center x of 0.5 pulls the right edge to
					// 0.5, giving (-1,-1,0.5,1), and a center x of -0.5 moves the left edge to
					// -0.5.
					panelScissor -= new Vector4(this.viewPortCenter.x < 0.0f ? this.viewPortCenter.x : 0.0f, this.viewPortCenter.y < 0.0f ? this.viewPortCenter.y : 0.0f, this.viewPortCenter.x > 0.0f ? this.viewPortCenter.x : 0.0f, this.viewPortCenter.y > 0.0f ? this.viewPortCenter.y : 0.0f);
					// Reorders each pair so that min ≤ max.
					panelScissor = new Vector4(Mathf.Min(panelScissor.x, panelScissor.z), Mathf.Min(panelScissor.y, panelScissor.w), Mathf.Max(panelScissor.x, panelScissor.z), Mathf.Max(panelScissor.y, panelScissor.w));
					// Intersects with viewPortScissor by keeping the larger minimum and the
					// smaller maximum: (-1,-1,0.5,1) with (-0.8,-1,1,0.6) gives (-0.8,-1,0.5,0.6).
					panelScissor = new Vector4(Mathf.Max(panelScissor.x, this.viewPortScissor.x), Mathf.Max(panelScissor.y, this.viewPortScissor.y), Mathf.Min(panelScissor.z, this.viewPortScissor.z), Mathf.Min(panelScissor.w, this.viewPortScissor.w));
					// Orders the edges again, so crossed edges such as x from 0.5 to 0.2 become
					// the span 0.2..0.5.
					panelScissor = new Vector4(Mathf.Min(panelScissor.x, panelScissor.z), Mathf.Min(panelScissor.y, panelScissor.w), Mathf.Max(panelScissor.x, panelScissor.z), Mathf.Max(panelScissor.y, panelScissor.w));
					// Keeps every edge inside -1..1 before the vector goes to the shader.
					panelScissor = new Vector4(Mathf.Clamp(panelScissor.x, -1.0f, 1.0f), Mathf.Clamp(panelScissor.y, -1.0f, 1.0f), Mathf.Clamp(panelScissor.z, -1.0f, 1.0f), Mathf.Clamp(panelScissor.w, -1.0f, 1.0f));
					s_materialRendererScissors.SetVector(s_ScissorContext, panelScissor);
					// DrawMesh queues the frame for this frame only, on the ViewNear layer, so the
					// shadow, depth and view cameras, whose masks hold that layer, pick it up.
					Graphics.DrawMesh(s_frameMesh, viewCamera.worldToCameraMatrix.inverse * surfaceMatrix, s_materialRendererScissors, layerViewNear);
				}
			}

			// Debug Overlay
			if (renderContext.IsDebugOverlayEnabled() && menuRenderEnabled)
			{
				// Queue 4000 with an identity matrix on the Menu layer, so the menu camera draws
				// it; it is queued only when the debug overlay and menu rendering are both on.
				s_materialRendererDebug.renderQueue = 4000;
				Graphics.DrawMesh(s_surfaceMesh, Matrix4x4.identity, s_materialRendererDebug, layerMenu);
			}
		}

		/// <summary>
		/// These getters return the objects built in the constructor; they remain the same objects
		/// for the life of the instance.
		/// </summary>
		public GameObject GetDirectionCameraGameObject()
		{
			return this.directionCameraGameObject;
		}

		public GameObject GetShadowCameraGameObject()
		{
			return this.shadowCameraGameObject;
		}

		public GameObject GetBehindCameraGameObject()
		{
			return this.behindCameraGameObject;
		}

		public GameObject GetDepthCameraGameObject()
		{
			return this.depthCameraGameObject;
		}

		public GameObject GetViewCameraGameObject()
		{
			return this.viewCameraGameObject;
		}

		public GameObject GetEdgeCameraGameObject()
		{
			return this.edgeCameraGameObject;
		}

		public GameObject GetEffectCameraGameObject()
		{
			return this.effectCameraGameObject;
		}

		public GameObject GetCompositeCameraGameObject()
		{
			return this.compositeCameraGameObject;
		}

		public GameObject GetMenuCameraGameObject()
		{
			return this.menuCameraGameObject;
		}

		public GameObject GetNullCameraGameObject()
		{
			return this.nullCameraGameObject;
		}

		/// <summary>
		/// Surface getters return the current texture, or null before the first update; a rebuild
		/// destroys the old textures, so references must be fetched again after a size change.
		/// </summary>
		public RenderTexture GetShadowSurface()
		{
			return this.shadowSurface;
		}

		public RenderTexture GetDepthSurface()
		{
			return this.depthSurface;
		}

		public RenderTexture GetViewSurface()
		{
			return this.viewSurface;
		}

		public RenderTexture GetViewSurfaceOneDepth()
		{
			return this.viewSurfaceOneDepth;
		}

		public RenderTexture GetViewSurfaceOneClone()
		{
			return this.viewSurfaceOneClone;
		}

		public RenderTexture GetViewSurfaceOne0()
		{
			return this.viewSurfaceOne0;
		}

		public RenderTexture GetViewSurfaceOne1()
		{
			return this.viewSurfaceOne1;
		}

		public RenderTexture GetViewSurfaceHalf0()
		{
			return this.viewSurfaceHalf0;
		}

		public RenderTexture GetViewSurfaceHalf1()
		{
			return this.viewSurfaceHalf1;
		}

		public RenderTexture GetBlurSurfaceOne0()
		{
			return this.blurSurfaceOne0;
		}

		public RenderTexture GetBlurSurfaceOne1()
		{
			return this.blurSurfaceOne1;
		}

		public RenderTexture GetBlurSurfaceHalf0()
		{
			return this.blurSurfaceHalf0;
		}

		public RenderTexture GetBlurSurfaceHalf1()
		{
			return this.blurSurfaceHalf1;
		}

		public RenderTexture GetBlurSurfaceQuarter0()
		{
			return this.blurSurfaceQuarter0;
		}

		public RenderTexture GetBlurSurfaceQuarter1()
		{
			return this.blurSurfaceQuarter1;
		}

		/// <summary>
		/// Returns the array itself; a rebuild replaces it with a new array instead of changing it.
		/// </summary>
		public RenderTexture[] GetBlurSurfaceChainContainer()
		{
			return this.blurSurfaceChainContainer;
		}

		public RenderTexture GetDirectionSurface()
		{
			return this.directionSurface;
		}

		/// <summary>
		/// Null whenever logical resolution is off.
		/// </summary>
		public RenderTexture GetMenuSurface()
		{
			return this.menuSurface;
		}

		/// <summary>
		/// Size getters report the values stored at the last rebuild, or 0 before the first update.
		/// </summary>
		public int GetShadowScreenWidth()
		{
			return this.shadowScreenWidth;
		}

		public int GetShadowScreenHeight()
		{
			return this.shadowScreenHeight;
		}

		public int GetViewScreenWidth()
		{
			return this.viewScreenWidth;
		}

		public int GetViewScreenHeight()
		{
			return this.viewScreenHeight;
		}

		public int GetLogicalScreenWidth()
		{
			return this.logicalScreenWidth;
		}

		public int GetLogicalScreenHeight()
		{
			return this.logicalScreenHeight;
		}

		public int GetDisplayScreenWidth()
		{
			return this.displayScreenWidth;
		}

		public int GetDisplayScreenHeight()
		{
			return this.displayScreenHeight;
		}

		public int GetPresentationWidth()
		{
			return this.presentationWidth;
		}

		public int GetPresentationHeight()
		{
			return this.presentationHeight;
		}

		public float GetPresentationAspect()
		{
			return this.presentationAspect;
		}

		public float GetViewResolutionScale()
		{
			return this.viewResolutionScale;
		}

		/// <summary>
		/// Stored without checks and applied on the next UpdateOnlyRuntime; any nonzero component
		/// causes the scissor frame to be drawn.
		/// </summary>
		public void SetViewPortCenter(Vector2 viewPortCenter)
		{
			this.viewPortCenter = viewPortCenter;
		}

		public Vector2 GetViewPortCenter()
		{
			return this.viewPortCenter;
		}

		/// <summary>
		/// Clamps each value to -1..1 and then orders each pair: (0.5, 2, -0.5, -3) becomes (-0.5,
		/// -1, 0.5, 1).
		/// </summary>
		public void SetViewPortScissor(Vector4 viewPortScissor)
		{
			viewPortScissor = new Vector4(Mathf.Clamp(viewPortScissor.x, -1.0f, 1.0f), Mathf.Clamp(viewPortScissor.y, -1.0f, 1.0f), Mathf.Clamp(viewPortScissor.z, -1.0f, 1.0f), Mathf.Clamp(viewPortScissor.w, -1.0f, 1.0f));
			viewPortScissor = new Vector4(Mathf.Min(viewPortScissor.x, viewPortScissor.z), Mathf.Min(viewPortScissor.y, viewPortScissor.w), Mathf.Max(viewPortScissor.x, viewPortScissor.z), Mathf.Max(viewPortScissor.y, viewPortScissor.w));
			this.viewPortScissor = viewPortScissor;
		}

		public Vector4 GetViewPortScissor()
		{
			return this.viewPortScissor;
		}

		/// <summary>
		/// Stored and returned exactly as given, with no clamping.
		/// </summary>
		public void SetViewRenderLuminance(float viewRenderLuminance)
		{
			this.viewRenderLuminance = viewRenderLuminance;
		}

		public float GetViewRenderLuminance()
		{
			return this.viewRenderLuminance;
		}

		/// <summary>
		/// Read by the next UpdateOnlyRuntime: turning it off deactivates every view-side camera
		/// and stops the shadow refresh and scissor frame, leaving the menu and null cameras.
		/// </summary>
		public void SetViewRenderEnabled(bool viewRenderEnabled)
		{
			this.viewRenderEnabled = viewRenderEnabled;
		}

		public bool IsViewRenderEnabled()
		{
			return this.viewRenderEnabled;
		}

		/// <summary>
		/// Read by the next UpdateOnlyRuntime, which uses it to switch the menu camera and to gate
		/// the debug overlay.
		/// </summary>
		public void SetMenuRenderEnabled(bool menuRenderEnabled)
		{
			this.menuRenderEnabled = menuRenderEnabled;
		}

		public bool IsMenuRenderEnabled()
		{
			return this.menuRenderEnabled;
		}

		/// <summary>
		/// Converts a screen pixel position into 0..1 coordinates inside the presentation area by
		/// subtracting half the unused margin on each axis; a position outside the area gives NaN
		/// on both axes. With a 2560-wide display and a 1920-wide presentation, the margin of 640
		/// is halved to 320, so x = 1280 maps to (1280 - 320) / 1920 = 0.5.
		/// </summary>
		public Vector2 GetPresentationPosition(Vector2 position)
		{
			float x = (position.x - ((this.displayScreenWidth - this.presentationWidth) >> 1)) / this.presentationWidth;
			float y = (position.y - ((this.displayScreenHeight - this.presentationHeight) >> 1)) / this.presentationHeight;
			if (x < 0.0f || x > 1.0f || y < 0.0f || y > 1.0f)
			{
				x = float.NaN;
				y = float.NaN;
			}
			return new Vector2(x, y);
		}

		/// <summary>
		/// Converts pixels to meters: pixels divided by Screen.dpi gives inches, times 0.0254
		/// meters per inch, so 1920 pixels at 96 dpi gives 0.508. When the dpi is reported as 0,
		/// both values stay 0.
		/// </summary>
		public Vector2 GetPhysicalDisplaySize()
		{
			float dpi = Screen.dpi;
			float x = 0.0f;
			float y = 0.0f;
			if (dpi != 0.0f)
			{
				x = 0.0254f * Screen.width / dpi;
				y = 0.0254f * Screen.height / dpi;
			}
			return new Vector2(x, y);
		}

		/// <summary>
		/// Fetches the Syncher component from the object created in the constructor.
		/// </summary>
		public Syncher GetSyncher()
		{
			return this.syncherGameObject.GetComponent<Syncher>();
		}
	}
}
