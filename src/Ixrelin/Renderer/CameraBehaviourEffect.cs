/*
 * Runs a fixed chain of full-screen post-processing passes after a camera draws, using render
 * targets from CameraManager, per-effect settings from LightManager's containers, and switches and
 * values from RenderContext and RenderUtility. The stages run in this order: depth of field,
 * directional blur, chromatic aberration, veiling glare, one combined Uber pass, surface break,
 * then anti-alias. Each stage writes one of two full-size surfaces, viewSurface and
 * viewSurfaceOne0, and reads the other. The XOR of the earlier stage flags tells each stage which
 * surface holds the current image. Shaders, materials and property IDs are statics shared by every
 * instance, so vectors and textures set on the materials stay bound from one frame to the next.
 * The final image ends up in viewSurface; if it was written to viewSurfaceOne0, it is copied back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixrelin.Renderer
{
    /// <summary>
    /// Unity sends OnPreRender and OnPostRender only to scripts on a GameObject that has a Camera,
    /// so this attribute keeps the component on an object where both callbacks fire. The lens
    /// values used below come from CameraManager's view camera, not from this Camera.
    /// </summary>
    [RequireComponent (typeof (Camera))]
    public class CameraBehaviourEffect : MonoBehaviour
    {
        /// <summary>
        /// Leaves the static cache setup to Awake, once the engine allows shader lookups. It is
        /// repeated per frame in OnPostRender, where the guard makes it cheap.
        /// </summary>
        public CameraBehaviourEffect ()
        {
        }

        void Awake ()
        {
            InitializePropertyIdentifier ();
        }

        /// <summary>
        /// Shaders are looked up by name once, when the class's static fields are initialized, and
        /// are shared by every instance. Shader.Find only locates shaders that are included in the
        /// build, so each name here has to match one of them.
        /// </summary>
        private static Shader s_shaderRendererConversionSRGB2RGBD = Shader.Find ("Renderer/ConversionSRGB2RGBD");
        private static Shader s_shaderRendererDepthOfField = Shader.Find ("Renderer/DepthOfField");
        private static Shader s_shaderRendererDirectionalBlur = Shader.Find ("Renderer/DirectionalBlur");
        private static Shader s_shaderRendererAberration = Shader.Find ("Renderer/Aberration");
        private static Shader s_shaderRendererGlare = Shader.Find ("Renderer/Glare");
        private static Shader s_shaderRendererUber = Shader.Find ("Renderer/Uber");
        private static Shader s_shaderRendererBreak = Shader.Find ("Renderer/Break");
        private static Shader s_shaderRendererAntiAlias = Shader.Find ("Renderer/AntiAlias");

        /// <summary>
        /// C# runs static field initializers in textual order, so each shader field above is
        /// already set when its material is built here. The materials are static, so any instance's
        /// OnPostRender sees vectors and textures that an earlier frame left bound.
        /// </summary>
        private static Material s_materialRendererConversionSRGB2RGBD = new Material (s_shaderRendererConversionSRGB2RGBD);
        private static Material s_materialRendererDepthOfField = new Material (s_shaderRendererDepthOfField);
        private static Material s_materialRendererDirectionalBlur = new Material (s_shaderRendererDirectionalBlur);
        private static Material s_materialRendererAberration = new Material (s_shaderRendererAberration);
        private static Material s_materialRendererGlare = new Material (s_shaderRendererGlare);
        private static Material s_materialRendererUber = new Material (s_shaderRendererUber);
        private static Material s_materialRendererBreak = new Material (s_shaderRendererBreak);
        private static Material s_materialRendererAntiAlias = new Material (s_shaderRendererAntiAlias);

        /// <summary>
        /// Computes exp(-x²/(2s²)) / (2s²) / π. Example: x = 0, s = 1 gives a = 2 and 1 / 2 / π ≈
        /// 0.159. Only the ratios between calls matter to GetGaussianWeightEdge, which normalizes
        /// them.
        /// </summary>
        public static float GetGaussian (float x, float s)
        {
            float a = 2.0f * s * s;
            return (Mathf.Exp (-x * x / a) / a / Mathf.PI);
        }

        /// <summary>
        /// Wraps x into [0, 1) by subtracting its floor, so negative inputs wrap upward: -0.25
        /// gives 0.75 and 2.4 gives about 0.4. Surface break passes the phase through it, so phase
        /// values that differ by a whole number produce the same result.
        /// </summary>
        public static float GetFraction (float x)
        {
            return x - Mathf.Floor (x);
        }

        /// <summary>
        /// Builds six weights for a symmetric blur: one center tap at distance d0 and five edge
        /// taps at d1 to d5. Each edge weight is doubled before normalization. Index 0 is the
        /// center and indices 1 to 5 are the edges, in the same order as _BlurContext0 to
        /// _BlurContext5 receive them in OnPostRender.
        /// </summary>
        public static float[] GetGaussianWeightEdge (float d0, float d1, float d2, float d3, float d4, float d5, float dispersion)
        {
            float weightCenter = GetGaussian (d0, dispersion);
            float weightEdge0 = GetGaussian (d1, dispersion) * 2.0f;
            float weightEdge1 = GetGaussian (d2, dispersion) * 2.0f;
            float weightEdge2 = GetGaussian (d3, dispersion) * 2.0f;
            float weightEdge3 = GetGaussian (d4, dispersion) * 2.0f;
            float weightEdge4 = GetGaussian (d5, dispersion) * 2.0f;
            // Each doubled edge weight is added twice because it applies on both sides of the
            // center. With this divisor, center + 2 × (sum of the five returned edge weights)
            // equals exactly 1, so a full kernel neither brightens nor darkens its input.
            float factor = 1.0f / (weightCenter + weightEdge0 + weightEdge0 + weightEdge1 + weightEdge1 + weightEdge2 + weightEdge2 + weightEdge3 + weightEdge3 + weightEdge4 + weightEdge4);

            return new float[] {weightCenter * factor, weightEdge0 * factor, weightEdge1 * factor, weightEdge2 * factor, weightEdge3 * factor, weightEdge4 * factor};
        }

        /// <summary>
        /// Guard for InitializePropertyIdentifier. The int fields below hold Shader.PropertyToID
        /// results and are valid only once it is true; OnPostRender runs the initializer before it
        /// reads any of them.
        /// </summary>
        private static bool s_propertyIdentifierInitialized = false;
        private static int s_DynamicRangeCompression;
        private static int s_DepthOfFieldContext;
        private static int s_CameraContext;
        private static int s_Source;
        private static int s_COC;
        private static int s_Base;
        private static int s_Blur;
        private static int s_Direction;
        private static int s_BlurContext0;
        private static int s_BlurContext1;
        private static int s_BlurContext2;
        private static int s_BlurContext3;
        private static int s_BlurContext4;
        private static int s_BlurContext5;
        private static int s_BlurOne;
        private static int s_BlurHalf;
        private static int s_BlurQuarter;
        private static int s_AberrationContext;
        private static int s_AberrationContext2;
        private static int s_Glare;
        private static int s_GlareContext;
        private static int s_VignetteContext;
        private static int s_VignetteContext2;
        private static int s_GradeContext;
        private static int s_Correction;
        private static int s_RasterContext;
        private static int s_BlockContext0;
        private static int s_BlockContext1;
        /// <summary>
        /// Blur weights are computed once and then reused by every glare blur pass, at full, half
        /// and quarter size, in both directions.
        /// </summary>
        private static float[] s_gaussianWeightEdge;
        /// <summary>
        /// These two fields hold the pass indices used by the Uber and Break blits. In OnPostRender
        /// each is set to the freshly computed value before the blit that uses it.
        /// </summary>
        private static int s_keywordHashValueUber;
        private static int s_keywordHashValueBreak;

        /// <summary>
        /// Property IDs are cached once in statics and shared by every instance. The call from
        /// OnPostRender makes sure they are set even if Awake has not run yet.
        /// The keyword caches start at -1 so that the first real value always differs from them.
        /// </summary>
        private static void InitializePropertyIdentifier ()
        {
            if (!s_propertyIdentifierInitialized) {
                s_DynamicRangeCompression = Shader.PropertyToID ("_DynamicRangeCompression");
                s_DepthOfFieldContext = Shader.PropertyToID ("_DepthOfFieldContext");
                s_CameraContext = Shader.PropertyToID ("_CameraContext");
                s_Source = Shader.PropertyToID ("_Source");
                s_COC = Shader.PropertyToID ("_COC");
                s_Base = Shader.PropertyToID ("_Base");
                s_Blur = Shader.PropertyToID ("_Blur");
                s_Direction = Shader.PropertyToID ("_Direction");
                s_BlurContext0 = Shader.PropertyToID ("_BlurContext0");
                s_BlurContext1 = Shader.PropertyToID ("_BlurContext1");
                s_BlurContext2 = Shader.PropertyToID ("_BlurContext2");
                s_BlurContext3 = Shader.PropertyToID ("_BlurContext3");
                s_BlurContext4 = Shader.PropertyToID ("_BlurContext4");
                s_BlurContext5 = Shader.PropertyToID ("_BlurContext5");
                s_BlurOne = Shader.PropertyToID ("_BlurOne");
                s_BlurHalf = Shader.PropertyToID ("_BlurHalf");
                s_BlurQuarter = Shader.PropertyToID ("_BlurQuarter");
                s_AberrationContext = Shader.PropertyToID ("_AberrationContext");
                s_AberrationContext2 = Shader.PropertyToID ("_AberrationContext2");
                s_Glare = Shader.PropertyToID ("_Glare");
                s_GlareContext = Shader.PropertyToID ("_GlareContext");
                s_VignetteContext = Shader.PropertyToID ("_VignetteContext");
                s_VignetteContext2 = Shader.PropertyToID ("_VignetteContext2");
                s_GradeContext = Shader.PropertyToID ("_GradeContext");
                s_Correction = Shader.PropertyToID ("_Correction");
                s_RasterContext = Shader.PropertyToID ("_RasterContext");
                s_BlockContext0 = Shader.PropertyToID ("_BlockContext0");
                s_BlockContext1 = Shader.PropertyToID ("_BlockContext1");
                // The distances 0, 1.5, 3.5, 5.5, 7.5 and 9.5 are the tap offsets the half and
                // quarter glare passes send, and 4.8 is the dispersion given to every GetGaussian
                // call.
                s_gaussianWeightEdge = GetGaussianWeightEdge (0.0f, 1.5f, 3.5f, 5.5f, 7.5f, 9.5f, 4.8f);
                s_keywordHashValueUber = -1;
                s_keywordHashValueBreak = -1;
                s_propertyIdentifierInitialized = true;
            }
        }

        /// <summary>
        /// MarkRestoreExpected tells Unity that reusing the surfaces' existing contents is
        /// intended, so it does not report an unexpected restore.
        /// </summary>
        void OnPreRender ()
        {
            CameraManager.GetInstance ().GetViewSurface ().MarkRestoreExpected ();
            CameraManager.GetInstance ().GetDepthSurface ().MarkRestoreExpected ();
            // The arguments (true, false) discard the color of the depth surface and keep its
            // depth buffer.
            CameraManager.GetInstance ().GetDepthSurface ().DiscardContents (true, false);
        }

        /// <summary>
        /// The surface each stage reads is picked by parity. Depth of field, directional blur,
        /// chromatic aberration, the Uber pass, surface break and anti-alias each write the
        /// opposite surface from the one they read. If the XOR of the flags of the swapping stages
        /// before a stage is true, the current image is in viewSurfaceOne0; otherwise it is in
        /// viewSurface. A stage that is added or removed must also be added to or removed from
        /// every later XOR.
        /// </summary>
        void OnPostRender ()
        {
            CameraManager.GetInstance ().GetViewSurface ().MarkRestoreExpected ();
            // Called with no arguments, DiscardContents drops both the color and the depth of the
            // depth surface.
            CameraManager.GetInstance ().GetDepthSurface ().DiscardContents ();
            InitializePropertyIdentifier ();
            CameraManager cameraManager = CameraManager.GetInstance ();
            RenderTexture viewSurface = cameraManager.GetViewSurface ();
            RenderTexture viewSurfaceOneDepth = cameraManager.GetViewSurfaceOneDepth ();
            RenderTexture viewSurfaceOneClone = cameraManager.GetViewSurfaceOneClone ();
            RenderTexture viewSurfaceOne0 = cameraManager.GetViewSurfaceOne0 ();
            RenderTexture viewSurfaceOne1 = cameraManager.GetViewSurfaceOne1 ();
            RenderTexture viewSurfaceHalf0 = cameraManager.GetViewSurfaceHalf0 ();
            RenderTexture viewSurfaceHalf1 = cameraManager.GetViewSurfaceHalf1 ();
            RenderTexture blurSurfaceOne0 = cameraManager.GetBlurSurfaceOne0 ();
            RenderTexture blurSurfaceOne1 = cameraManager.GetBlurSurfaceOne1 ();
            RenderTexture blurSurfaceHalf0 = cameraManager.GetBlurSurfaceHalf0 ();
            RenderTexture blurSurfaceHalf1 = cameraManager.GetBlurSurfaceHalf1 ();
            RenderTexture blurSurfaceQuarter0 = cameraManager.GetBlurSurfaceQuarter0 ();
            RenderTexture blurSurfaceQuarter1 = cameraManager.GetBlurSurfaceQuarter1 ();
            RenderTexture directionSurface = cameraManager.GetDirectionSurface ();
            RenderContext renderContext = RenderContext.GetInstance ();
            RenderUtility renderUtility = RenderUtility.GetInstance ();
            Camera renderCamera = cameraManager.GetViewCameraGameObject ().GetComponent<Camera> ();
            // Each list is fetched once per frame. The gates below test their Count, and the
            // stages read their entries.
            List<IndividualLight> containerIndividualLight = LightManager.GetInstance ().GetIndividualLightContainer ();
            List<DepthOfField> containerDepthOfField = LightManager.GetInstance ().GetDepthOfFieldContainer ();
            List<ChromaticAberration> containerChromaticAberration = LightManager.GetInstance ().GetChromaticAberrationContainer ();
            List<VeilingGlare> containerVeilingGlare = LightManager.GetInstance ().GetVeilingGlareContainer ();
            List<OpticalVignette> containerOpticalVignette = LightManager.GetInstance ().GetOpticalVignetteContainer ();
            List<ColorCorrection> containerColorCorrection = LightManager.GetInstance ().GetColorCorrectionContainer ();
            List<ColorGrade> containerColorGrade = LightManager.GetInstance ().GetColorGradeContainer ();
            List<SurfaceBreak> containerSurfaceBreak = LightManager.GetInstance ().GetSurfaceBreakContainer ();
            // A stage runs only when its RenderContext switch is on and its container is
            // non-empty. Most stages read only entry 0. Chromatic aberration and color grade
            // instead combine several entries.
            bool depthOfFieldEnabled = renderContext.IsDepthOfFieldEnabled () && (containerDepthOfField.Count > 0);
            // Directional blur has no container; its second condition comes from StandardEffect.
            bool directionalBlurEnabled = renderContext.IsDirectionalBlurEnabled () && StandardEffect.IsDirectionalBlurExisted ();
            bool chromaticAberrationEnabled = renderContext.IsChromaticAberrationEnabled () && (containerChromaticAberration.Count > 0);
            bool veilingGlareEnabled = renderContext.IsVeilingGlareEnabled () && (containerVeilingGlare.Count > 0);
            bool opticalVignetteEnabled = renderContext.IsOpticalVignetteEnabled () && (containerOpticalVignette.Count > 0);
            bool colorCorrectionEnabled = renderContext.IsColorCorrectionEnabled () && (containerColorCorrection.Count > 0);
            bool colorGradeEnabled = renderContext.IsColorGradeEnabled () && (containerColorGrade.Count > 0);
            bool surfaceBreakEnabled = renderContext.IsSurfaceBreakEnabled () && (containerSurfaceBreak.Count > 0);
            // Anti-alias needs only its switch. Through glareEnabled it also turns on the combined
            // Uber pass, in addition to its own pass at the end.
            bool antiAliasEnabled = renderContext.IsAntiAliasEnabled ();

            // As the first stage, depth of field always reads viewSurface and writes
            // viewSurfaceOne0. It fills viewSurfaceOne1 from the depth surface, converts the image
            // into viewSurfaceHalf0, blurs that repeatedly with growing steps, and then composites
            // the source, the blur and viewSurfaceOne1.
            if (depthOfFieldEnabled) {
                RenderTexture actualViewSurface = viewSurface;
                RenderTexture actualViewSurface0 = viewSurfaceOne0;
                int depthOfFieldRecursion = renderContext.GetDepthOfFieldRecursion ();
                float nearClip = renderCamera.nearClipPlane;
                float farClip = renderCamera.farClipPlane;
                float fieldOfView = renderCamera.fieldOfView * Mathf.Deg2Rad;
                // parameter1 is 0.036 when the surface is at least as tall as it is wide;
                // otherwise it is scaled by height / width. Example: 1920×1080 gives 0.036 ×
                // 0.5625 = 0.02025, while a portrait surface keeps 0.036.
                float parameter1 = 0.036f * ((viewSurface.height >= viewSurface.width) ? 1.0f : (float) viewSurface.height / (float) viewSurface.width);
                // Half of parameter1 divided by the tangent of half the field of view. Example: a
                // 60° field of view with parameter1 = 0.02025 gives 0.010125 / 0.5774 ≈ 0.01754.
                float distanceOfLeans = 0.5f * parameter1 / Mathf.Tan (fieldOfView * 0.5f);
                // Both values come from RenderContext when the first depth-of-field entry has its
                // constant context enabled, and from RenderUtility otherwise. Later entries never
                // change this choice.
                float fNumber = containerDepthOfField [0].IsConstantContextEnabled () ? renderContext.GetFNumber () : renderUtility.GetFNumber ();
                float focalDistance = containerDepthOfField [0].IsConstantContextEnabled () ? renderContext.GetPlaneInFocus () : renderUtility.GetPlaneInFocus ();
                // d·F / (d + F). For positive inputs the result stays below both distanceOfLeans
                // and focalDistance.
                float focalLength = distanceOfLeans * focalDistance / (distanceOfLeans + focalDistance);
                float sizeOfView = Mathf.Max (viewSurface.width, viewSurface.height);
                float textureSpace = 1.0f / sizeOfView;
                // sizeOfView / 4^recursion / 2. Example: sizeOfView 1024 and recursion 2 give 1024
                // / 16 / 2 = 32. The loop multiplies this by 1, 2, 4 and 8, so its last step is
                // 256, a quarter of sizeOfView. That is the same value the composite receives in
                // z.
                float unitInSpace = sizeOfView / Mathf.Pow (2.0f, (float) (depthOfFieldRecursion * 2)) * 0.5f;
                float unitInView = 27.777779f;
                // The radius grows with the square of focalLength and falls as focalDistance or
                // fNumber rises. It is sent in the y component of the vector below.
                float radius = unitInView * focalLength * focalLength / focalDistance / fNumber;
                s_materialRendererDepthOfField.SetVector (s_DepthOfFieldContext, new Vector4 (textureSpace, radius, focalLength, focalDistance));
                // Packs near, far, their product and their difference for the shader.
                s_materialRendererDepthOfField.SetVector (s_CameraContext, new Vector4 (nearClip, farClip, farClip * nearClip, farClip - nearClip));
                viewSurfaceOne1.DiscardContents ();
                // Pass 0 reads viewSurfaceOneDepth and fills viewSurfaceOne1. Every later
                // depth-of-field pass binds that surface as _COC, so this blit has to come first.
                Graphics.Blit (viewSurfaceOneDepth, viewSurfaceOne1, s_materialRendererDepthOfField, 0);
                // The vector is (c, 1/c, c/255, 255/c), where c is the compression value. Example:
                // c = 4 gives (4, 0.25, 0.0157, 63.75). Pass 1 of the conversion material then
                // writes the current image into viewSurfaceHalf0.
                s_materialRendererConversionSRGB2RGBD.SetVector (s_DynamicRangeCompression, new Vector4 (renderContext.GetDynamicRangeCompression (), 1.0f / renderContext.GetDynamicRangeCompression (), renderContext.GetDynamicRangeCompression () / 255.0f, 255.0f / renderContext.GetDynamicRangeCompression ()));
                viewSurfaceHalf0.DiscardContents ();
                Graphics.Blit (actualViewSurface, viewSurfaceHalf0, s_materialRendererConversionSRGB2RGBD, 1);

                // Each iteration blurs twice, from Half0 into Half1 and back, so after any count,
                // including zero, the result is in viewSurfaceHalf0. The steps are unitInSpace ×
                // 4^i and then × 2·4^i, divided by width and height to get texture-coordinate
                // offsets. Each pass therefore doubles the step of the pass before it.
                for (int i = 0; i < depthOfFieldRecursion; i++) {
                    s_materialRendererDepthOfField.SetTexture (s_Source, viewSurfaceHalf0);
                    s_materialRendererDepthOfField.SetTexture (s_COC, viewSurfaceOne1);
                    s_materialRendererDepthOfField.SetVector (s_DepthOfFieldContext, new Vector4 (Mathf.Pow (2.0f, (float) (i * 2)) * unitInSpace / viewSurface.width, Mathf.Pow (2.0f, (float) (i * 2)) * unitInSpace / viewSurface.height, 0.0f, 0.0f));
                    viewSurfaceHalf1.DiscardContents ();
                    // With a null source the pass reads only the textures bound on the material
                    // just above.
                    Graphics.Blit (null, viewSurfaceHalf1, s_materialRendererDepthOfField, 1);
                    s_materialRendererDepthOfField.SetTexture (s_Source, viewSurfaceHalf1);
                    s_materialRendererDepthOfField.SetTexture (s_COC, viewSurfaceOne1);
                    s_materialRendererDepthOfField.SetVector (s_DepthOfFieldContext, new Vector4 (Mathf.Pow (2.0f, (float) (i * 2 + 1)) * unitInSpace / viewSurface.width, Mathf.Pow (2.0f, (float) (i * 2 + 1)) * unitInSpace / viewSurface.height, 0.0f, 0.0f));
                    viewSurfaceHalf0.DiscardContents ();
                    Graphics.Blit (null, viewSurfaceHalf0, s_materialRendererDepthOfField, 1);
                }

                s_materialRendererDepthOfField.SetTexture (s_Source, actualViewSurface);
                s_materialRendererDepthOfField.SetTexture (s_Blur, viewSurfaceHalf0);
                s_materialRendererDepthOfField.SetTexture (s_COC, viewSurfaceOne1);
                // x and y are one unitInSpace in texture coordinates, z is sizeOfView / 4 (1 /
                // textureSpace / 4), and w is 1.
                s_materialRendererDepthOfField.SetVector (s_DepthOfFieldContext, new Vector4 (1.0f * unitInSpace / viewSurface.width, 1.0f * unitInSpace / viewSurface.height, 1.0f / textureSpace / 4.0f, 1.0f));
                // Pass 2 receives the same compression vector that the conversion pass used.
                s_materialRendererDepthOfField.SetVector (s_DynamicRangeCompression, new Vector4 (renderContext.GetDynamicRangeCompression (), 1.0f / renderContext.GetDynamicRangeCompression (), renderContext.GetDynamicRangeCompression () / 255.0f, 255.0f / renderContext.GetDynamicRangeCompression ()));
                actualViewSurface0.DiscardContents ();
                Graphics.Blit (null, actualViewSurface0, s_materialRendererDepthOfField, 2);
            }

            // Reads viewSurfaceOne0 if depth of field ran and viewSurface otherwise, and writes
            // the other surface. _Blur is bound to viewSurfaceHalf1 before that surface is filled.
            // The binding refers to the texture object, so pass 1 sees what pass 0 writes into it.
            if (directionalBlurEnabled) {
                RenderTexture actualViewSurface = depthOfFieldEnabled ? viewSurfaceOne0 : viewSurface;
                RenderTexture actualViewSurface0 = depthOfFieldEnabled ? viewSurface : viewSurfaceOne0;
                s_materialRendererDirectionalBlur.SetTexture (s_Direction, directionSurface);
                s_materialRendererDirectionalBlur.SetTexture (s_Base, actualViewSurface);
                s_materialRendererDirectionalBlur.SetTexture (s_Blur, viewSurfaceHalf1);
                viewSurfaceHalf0.DiscardContents ();
                // A Blit without a material copies the image, resized to viewSurfaceHalf0.
                Graphics.Blit (actualViewSurface, viewSurfaceHalf0);
                viewSurfaceHalf1.DiscardContents ();
                Graphics.Blit (viewSurfaceHalf0, viewSurfaceHalf1, s_materialRendererDirectionalBlur, 0);
                actualViewSurface0.DiscardContents ();
                Graphics.Blit (null, actualViewSurface0, s_materialRendererDirectionalBlur, 1);
            }

            if (chromaticAberrationEnabled) {
                // The parity of the two earlier flags picks the input. Example: depth of field on
                // and directional blur off make the XOR true, so this stage reads viewSurfaceOne0
                // and writes viewSurface.
                RenderTexture actualViewSurface = depthOfFieldEnabled ^ directionalBlurEnabled ? viewSurfaceOne0 : viewSurface;
                RenderTexture actualViewSurface0 = depthOfFieldEnabled ^ directionalBlurEnabled ? viewSurface : viewSurfaceOne0;
                float pixelDisplacementChromaR = 0.0f;
                float pixelDisplacementChromaG = 0.0f;
                float pixelDisplacementChromaB = 0.0f;

                // Sums the scaled coefficients of entries that share the first entry's control
                // section type. The first entry with a different type ends the loop, so entries
                // after it are skipped even if their type matches again. Coefficient5 goes to red,
                // Coefficient3 to green and Coefficient1 to blue.
                for (int i = 0; i < containerChromaticAberration.Count; i++) {
                    ChromaticAberration chromaticAberration = containerChromaticAberration [i];

                    if (chromaticAberration.GetControlSectionType () != containerChromaticAberration [0].GetControlSectionType ()) {
                        break;
                    } else {
                        pixelDisplacementChromaR += chromaticAberration.GetCoefficient5 () * chromaticAberration.GetScale ();
                        pixelDisplacementChromaG += chromaticAberration.GetCoefficient3 () * chromaticAberration.GetScale ();
                        pixelDisplacementChromaB += chromaticAberration.GetCoefficient1 () * chromaticAberration.GetScale ();
                    }
                }

                // Two unit vectors built from the aspect ratio, one from width/height and one from
                // height/width. Example: for 1920×1080, vectorToE ≈ (0.872, 0.490) and vectorToC ≈
                // (0.490, 0.872).
                Vector2 vectorToE = new Vector2 ((float) viewSurface.width / (float) viewSurface.height, 1.0f).normalized;
                Vector2 vectorToC = new Vector2 ((float) viewSurface.height / (float) viewSurface.width, 1.0f).normalized;
                s_materialRendererAberration.SetTexture (s_Base, actualViewSurface);
                s_materialRendererAberration.SetTexture (s_Blur, viewSurfaceHalf1);
                // The summed displacements are sent negated in x, y and z.
                s_materialRendererAberration.SetVector (s_AberrationContext, new Vector4 (-pixelDisplacementChromaR, -pixelDisplacementChromaG, -pixelDisplacementChromaB, 0.0f));
                s_materialRendererAberration.SetVector (s_AberrationContext2, new Vector4 (vectorToE.x, vectorToE.y, vectorToC.x, vectorToC.y));
                viewSurfaceHalf0.DiscardContents ();
                Graphics.Blit (actualViewSurface, viewSurfaceHalf0);
                viewSurfaceHalf1.DiscardContents ();
                // As with directional blur, pass 0 fills viewSurfaceHalf1 from the downsized copy,
                // and pass 1 then composites it with _Base into the output.
                Graphics.Blit (viewSurfaceHalf0, viewSurfaceHalf1, s_materialRendererAberration, 0);
                actualViewSurface0.DiscardContents ();
                Graphics.Blit (null, actualViewSurface0, s_materialRendererAberration, 1);
            }

            // Veiling glare reads the current image but writes only blur surfaces, and its result
            // ends in blurSurfaceOne1, which the Uber pass samples as _Glare. Because it never
            // swaps the view surfaces, its flag is left out of every XOR. The Uber pass's own flag
            // covers it.
            if (veilingGlareEnabled) {
                RenderTexture actualViewSurface = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ? viewSurfaceOne0 : viewSurface;
                // The compression vector is set again because depth of field, which also sets it,
                // may not have run this frame.
                s_materialRendererConversionSRGB2RGBD.SetVector (s_DynamicRangeCompression, new Vector4 (renderContext.GetDynamicRangeCompression (), 1.0f / renderContext.GetDynamicRangeCompression (), renderContext.GetDynamicRangeCompression () / 255.0f, 255.0f / renderContext.GetDynamicRangeCompression ()));
                viewSurfaceHalf0.DiscardContents ();
                Graphics.Blit (actualViewSurface, viewSurfaceHalf0, s_materialRendererConversionSRGB2RGBD, 1);
                RenderTexture[] blurSurfaceChainContainer = cameraManager.GetBlurSurfaceChainContainer ();
                RenderTexture source = viewSurfaceHalf0;
                bool isFirstOne = true;

                // Pass index is 0 when the larger width is at most twice the smaller and 1
                // otherwise, plus 2 after the first blit. The widths are ints, so the division
                // truncates. Example: 1920 to 640 gives 3 and pass 1; 1280 to 640 gives 2 and pass
                // 0; widths 5 and 2 also give 2.
                for (int i = 0; i < blurSurfaceChainContainer.Length; i++) {
                    RenderTexture destination = blurSurfaceChainContainer [i];
                    destination.DiscardContents ();
                    Graphics.Blit (source, destination, s_materialRendererGlare, ((Mathf.Max (source.width, destination.width) / Mathf.Min (source.width, destination.width)) <= 2.0f ? 0 : 1) + (isFirstOne ? 0 : 2));
                    source = destination;
                    isFirstOne = false;
                }

                // The last link feeds blurSurfaceOne0 with the same pass rule. If the chain is
                // empty, viewSurfaceHalf0 goes straight here while isFirstOne is still true.
                RenderTexture destinationOne = blurSurfaceOne0;
                destinationOne.DiscardContents ();
                Graphics.Blit (source, destinationOne, s_materialRendererGlare, ((Mathf.Max (source.width, destinationOne.width) / Mathf.Min (source.width, destinationOne.width)) <= 2.0f ? 0 : 1) + (isFirstOne ? 0 : 2));
                // This starts a separable blur at three sizes, each done with pass 4: horizontal,
                // then vertical. The One surfaces use offsets of 1 to 5 texels, and the Half and
                // Quarter surfaces use 1.5 to 9.5. Each _BlurContext vector holds an offset,
                // divided by the texture size, in x and y, and its weight in w.
                s_materialRendererGlare.SetVector (s_BlurContext0, new Vector4 (0.0f / blurSurfaceOne0.width, 0.0f / blurSurfaceOne0.height, 0.0f, s_gaussianWeightEdge [0]));
                s_materialRendererGlare.SetVector (s_BlurContext1, new Vector4 (1.0f / blurSurfaceOne0.width, 0.0f / blurSurfaceOne0.height, 0.0f, s_gaussianWeightEdge [1]));
                s_materialRendererGlare.SetVector (s_BlurContext2, new Vector4 (2.0f / blurSurfaceOne0.width, 0.0f / blurSurfaceOne0.height, 0.0f, s_gaussianWeightEdge [2]));
                s_materialRendererGlare.SetVector (s_BlurContext3, new Vector4 (3.0f / blurSurfaceOne0.width, 0.0f / blurSurfaceOne0.height, 0.0f, s_gaussianWeightEdge [3]));
                s_materialRendererGlare.SetVector (s_BlurContext4, new Vector4 (4.0f / blurSurfaceOne0.width, 0.0f / blurSurfaceOne0.height, 0.0f, s_gaussianWeightEdge [4]));
                s_materialRendererGlare.SetVector (s_BlurContext5, new Vector4 (5.0f / blurSurfaceOne0.width, 0.0f / blurSurfaceOne0.height, 0.0f, s_gaussianWeightEdge [5]));
                blurSurfaceOne1.DiscardContents ();
                // Horizontal blur from One0 into One1.
                Graphics.Blit (blurSurfaceOne0, blurSurfaceOne1, s_materialRendererGlare, 4);
                s_materialRendererGlare.SetVector (s_BlurContext0, new Vector4 (0.0f / blurSurfaceOne1.width, 0.0f / blurSurfaceOne1.height, 0.0f, s_gaussianWeightEdge [0]));
                s_materialRendererGlare.SetVector (s_BlurContext1, new Vector4 (0.0f / blurSurfaceOne1.width, 1.0f / blurSurfaceOne1.height, 0.0f, s_gaussianWeightEdge [1]));
                s_materialRendererGlare.SetVector (s_BlurContext2, new Vector4 (0.0f / blurSurfaceOne1.width, 2.0f / blurSurfaceOne1.height, 0.0f, s_gaussianWeightEdge [2]));
                s_materialRendererGlare.SetVector (s_BlurContext3, new Vector4 (0.0f / blurSurfaceOne1.width, 3.0f / blurSurfaceOne1.height, 0.0f, s_gaussianWeightEdge [3]));
                s_materialRendererGlare.SetVector (s_BlurContext4, new Vector4 (0.0f / blurSurfaceOne1.width, 4.0f / blurSurfaceOne1.height, 0.0f, s_gaussianWeightEdge [4]));
                s_materialRendererGlare.SetVector (s_BlurContext5, new Vector4 (0.0f / blurSurfaceOne1.width, 5.0f / blurSurfaceOne1.height, 0.0f, s_gaussianWeightEdge [5]));
                blurSurfaceOne0.DiscardContents ();
                // Vertical blur back into One0, so the finished full-size level is in
                // blurSurfaceOne0.
                Graphics.Blit (blurSurfaceOne1, blurSurfaceOne0, s_materialRendererGlare, 4);
                blurSurfaceHalf0.DiscardContents ();
                // A plain copy downsizes the level. It is blurred the same way and ends back in
                // blurSurfaceHalf0.
                Graphics.Blit (blurSurfaceOne0, blurSurfaceHalf0);
                s_materialRendererGlare.SetVector (s_BlurContext0, new Vector4 (0.0f / blurSurfaceHalf0.width, 0.0f / blurSurfaceHalf0.height, 0.0f, s_gaussianWeightEdge [0]));
                s_materialRendererGlare.SetVector (s_BlurContext1, new Vector4 (1.5f / blurSurfaceHalf0.width, 0.0f / blurSurfaceHalf0.height, 0.0f, s_gaussianWeightEdge [1]));
                s_materialRendererGlare.SetVector (s_BlurContext2, new Vector4 (3.5f / blurSurfaceHalf0.width, 0.0f / blurSurfaceHalf0.height, 0.0f, s_gaussianWeightEdge [2]));
                s_materialRendererGlare.SetVector (s_BlurContext3, new Vector4 (5.5f / blurSurfaceHalf0.width, 0.0f / blurSurfaceHalf0.height, 0.0f, s_gaussianWeightEdge [3]));
                s_materialRendererGlare.SetVector (s_BlurContext4, new Vector4 (7.5f / blurSurfaceHalf0.width, 0.0f / blurSurfaceHalf0.height, 0.0f, s_gaussianWeightEdge [4]));
                s_materialRendererGlare.SetVector (s_BlurContext5, new Vector4 (9.5f / blurSurfaceHalf0.width, 0.0f / blurSurfaceHalf0.height, 0.0f, s_gaussianWeightEdge [5]));
                blurSurfaceHalf1.DiscardContents ();
                Graphics.Blit (blurSurfaceHalf0, blurSurfaceHalf1, s_materialRendererGlare, 4);
                s_materialRendererGlare.SetVector (s_BlurContext0, new Vector4 (0.0f / blurSurfaceHalf1.width, 0.0f / blurSurfaceHalf1.height, 0.0f, s_gaussianWeightEdge [0]));
                s_materialRendererGlare.SetVector (s_BlurContext1, new Vector4 (0.0f / blurSurfaceHalf1.width, 1.5f / blurSurfaceHalf1.height, 0.0f, s_gaussianWeightEdge [1]));
                s_materialRendererGlare.SetVector (s_BlurContext2, new Vector4 (0.0f / blurSurfaceHalf1.width, 3.5f / blurSurfaceHalf1.height, 0.0f, s_gaussianWeightEdge [2]));
                s_materialRendererGlare.SetVector (s_BlurContext3, new Vector4 (0.0f / blurSurfaceHalf1.width, 5.5f / blurSurfaceHalf1.height, 0.0f, s_gaussianWeightEdge [3]));
                s_materialRendererGlare.SetVector (s_BlurContext4, new Vector4 (0.0f / blurSurfaceHalf1.width, 7.5f / blurSurfaceHalf1.height, 0.0f, s_gaussianWeightEdge [4]));
                s_materialRendererGlare.SetVector (s_BlurContext5, new Vector4 (0.0f / blurSurfaceHalf1.width, 9.5f / blurSurfaceHalf1.height, 0.0f, s_gaussianWeightEdge [5]));
                blurSurfaceHalf0.DiscardContents ();
                Graphics.Blit (blurSurfaceHalf1, blurSurfaceHalf0, s_materialRendererGlare, 4);
                blurSurfaceQuarter0.DiscardContents ();
                // Quarter level, filled from the blurred half level, so each level builds on the
                // one above it.
                Graphics.Blit (blurSurfaceHalf0, blurSurfaceQuarter0);
                s_materialRendererGlare.SetVector (s_BlurContext0, new Vector4 (0.0f / blurSurfaceQuarter0.width, 0.0f / blurSurfaceQuarter0.height, 0.0f, s_gaussianWeightEdge [0]));
                s_materialRendererGlare.SetVector (s_BlurContext1, new Vector4 (1.5f / blurSurfaceQuarter0.width, 0.0f / blurSurfaceQuarter0.height, 0.0f, s_gaussianWeightEdge [1]));
                s_materialRendererGlare.SetVector (s_BlurContext2, new Vector4 (3.5f / blurSurfaceQuarter0.width, 0.0f / blurSurfaceQuarter0.height, 0.0f, s_gaussianWeightEdge [2]));
                s_materialRendererGlare.SetVector (s_BlurContext3, new Vector4 (5.5f / blurSurfaceQuarter0.width, 0.0f / blurSurfaceQuarter0.height, 0.0f, s_gaussianWeightEdge [3]));
                s_materialRendererGlare.SetVector (s_BlurContext4, new Vector4 (7.5f / blurSurfaceQuarter0.width, 0.0f / blurSurfaceQuarter0.height, 0.0f, s_gaussianWeightEdge [4]));
                s_materialRendererGlare.SetVector (s_BlurContext5, new Vector4 (9.5f / blurSurfaceQuarter0.width, 0.0f / blurSurfaceQuarter0.height, 0.0f, s_gaussianWeightEdge [5]));
                blurSurfaceQuarter1.DiscardContents ();
                Graphics.Blit (blurSurfaceQuarter0, blurSurfaceQuarter1, s_materialRendererGlare, 4);
                s_materialRendererGlare.SetVector (s_BlurContext0, new Vector4 (0.0f / blurSurfaceQuarter1.width, 0.0f / blurSurfaceQuarter1.height, 0.0f, s_gaussianWeightEdge [0]));
                s_materialRendererGlare.SetVector (s_BlurContext1, new Vector4 (0.0f / blurSurfaceQuarter1.width, 1.5f / blurSurfaceQuarter1.height, 0.0f, s_gaussianWeightEdge [1]));
                s_materialRendererGlare.SetVector (s_BlurContext2, new Vector4 (0.0f / blurSurfaceQuarter1.width, 3.5f / blurSurfaceQuarter1.height, 0.0f, s_gaussianWeightEdge [2]));
                s_materialRendererGlare.SetVector (s_BlurContext3, new Vector4 (0.0f / blurSurfaceQuarter1.width, 5.5f / blurSurfaceQuarter1.height, 0.0f, s_gaussianWeightEdge [3]));
                s_materialRendererGlare.SetVector (s_BlurContext4, new Vector4 (0.0f / blurSurfaceQuarter1.width, 7.5f / blurSurfaceQuarter1.height, 0.0f, s_gaussianWeightEdge [4]));
                s_materialRendererGlare.SetVector (s_BlurContext5, new Vector4 (0.0f / blurSurfaceQuarter1.width, 9.5f / blurSurfaceQuarter1.height, 0.0f, s_gaussianWeightEdge [5]));
                blurSurfaceQuarter0.DiscardContents ();
                Graphics.Blit (blurSurfaceQuarter1, blurSurfaceQuarter0, s_materialRendererGlare, 4);
                // Each level ends in its 0 surface because every vertical pass writes back there.
                // Pass 5 combines the three levels into blurSurfaceOne1.
                s_materialRendererGlare.SetTexture (s_BlurOne, blurSurfaceOne0);
                s_materialRendererGlare.SetTexture (s_BlurHalf, blurSurfaceHalf0);
                s_materialRendererGlare.SetTexture (s_BlurQuarter, blurSurfaceQuarter0);
                blurSurfaceOne1.DiscardContents ();
                Graphics.Blit (null, blurSurfaceOne1, s_materialRendererGlare, 5);
            }

            // Uber handles five features in one draw and runs when any of them is on. Its flag
            // joins the later XORs because it swaps the view surfaces.
            bool glareEnabled = veilingGlareEnabled || opticalVignetteEnabled || colorCorrectionEnabled || colorGradeEnabled || antiAliasEnabled;

            if (glareEnabled) {
                // Veiling glare did not swap, so the same three-flag parity still finds the
                // current image.
                RenderTexture actualViewSurface = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ? viewSurfaceOne0 : viewSurface;
                RenderTexture actualViewSurface0 = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ? viewSurface : viewSurfaceOne0;
                // The bits are veiling glare 1, vignette 2, correction 4, grade 8 and anti-alias
                // 16, and their sum is the pass index. Example: vignette plus anti-alias gives 2 +
                // 16 = 18. At least one bit is set here, so the index ranges from 1 to 31, and the
                // Uber shader needs a pass at every index that can occur.
                int keywordHashValueUber = (veilingGlareEnabled ? 1 : 0) + ((opticalVignetteEnabled ? 1 : 0) << 1) + ((colorCorrectionEnabled ? 1 : 0) << 2) + ((colorGradeEnabled ? 1 : 0) << 3) + ((antiAliasEnabled ? 1 : 0) << 4);

                // After this, the static value equals the freshly computed one and is the pass
                // index used by the blit at the end of this block.
                if (s_keywordHashValueUber != keywordHashValueUber) {
                    s_keywordHashValueUber = keywordHashValueUber;
                }

                s_materialRendererUber.SetTexture (s_Source, actualViewSurface);

                if (veilingGlareEnabled) {
                    s_materialRendererUber.SetTexture (s_Glare, blurSurfaceOne1);
                    // The glare strength is the first entry's luminance × the compression value ×
                    // 0.25, sent in x.
                    s_materialRendererUber.SetVector (s_GlareContext, new Vector4 (containerVeilingGlare [0].GetLuminance () * renderContext.GetDynamicRangeCompression () * 0.25f, 0.0f, 0.0f, 0.0f));
                }

                if (opticalVignetteEnabled) {
                    float fieldOfView = renderCamera.fieldOfView * Mathf.Deg2Rad;
                    // Same rule as for depth of field: 0.036, scaled by height / width when the
                    // surface is wider than tall.
                    float parameter1 = 0.036f * ((cameraManager.GetViewSurface ().height >= cameraManager.GetViewSurface ().width) ? 1.0f : (float) cameraManager.GetViewSurface ().height / (float) cameraManager.GetViewSurface ().width);
                    // Scales the height back up by the aspect ratio. Example: 1920×1080 gives
                    // 0.02025 × 1.778 ≈ 0.036, and 1080×1920 gives 0.036 × 0.5625 = 0.02025, so
                    // the longer side always maps to 0.036.
                    float imageWidthInBuffer = parameter1 * viewSurface.width / viewSurface.height;
                    float distanceOfLeans = 0.5f * parameter1 / Mathf.Tan (fieldOfView * 0.5f);
                    // Sends half the width, half the height and distanceOfLeans. The first
                    // vignette entry's luminance goes in the w component of the second vector.
                    s_materialRendererUber.SetVector (s_VignetteContext, new Vector4 (imageWidthInBuffer * 0.5f, parameter1 * 0.5f, distanceOfLeans, 1.0f));
                    s_materialRendererUber.SetVector (s_VignetteContext2, new Vector4 (0.0f, 0.0f, 0.0f, containerOpticalVignette [0].GetLuminance ()));
                }

                if (colorCorrectionEnabled) {
                    // The RenderUtility texture replaces the entry's own texture only when
                    // replacement is enabled and the first entry's control section type is Field.
                    s_materialRendererUber.SetTexture (s_Correction, (renderContext.IsColorCorrectionReplacementEnabled () && (containerColorCorrection [0].GetControlSectionType () == RenderContext.ControlSectionType.Field)) ? renderUtility.GetColorCorrectionTexture () : containerColorCorrection [0].GetTexture ());
                }

                if (colorGradeEnabled) {
                    // Blends every grade entry: colors are decoded from sRGB, weighted by their
                    // alpha, averaged and re-encoded. The strength is 1 − the product of (1 −
                    // alpha). Example: two entries with alpha 0.5 give a plain average of the two
                    // colors and a strength of 1 − 0.25 = 0.75.
                    Vector4 colorRGBAXY = Vector4.zero;
                    float denominatorXY = 0.0f;
                    float controlStrengthReversalX = 1.0f;

                    foreach (ColorGrade colorGrade in containerColorGrade) {
                        Vector4 fromColor = RenderUtility.GetDecodedSRGB (colorGrade.GetColor ());
                        colorRGBAXY += fromColor * fromColor.w;
                        denominatorXY += fromColor.w;
                        controlStrengthReversalX *= (1.0f - fromColor.w);
                    }

                    // When the alpha total is at most 0.0001, the average falls back to
                    // Vector4.one instead of dividing by a near-zero sum.
                    Vector4 denominatorRGB = denominatorXY > 1.0f / 10000.0f ? colorRGBAXY / denominatorXY : Vector4.one;
                    Vector4 resultRGB = RenderUtility.GetEncodedSRGB (denominatorRGB);
                    // Each channel and the strength are clamped to [0, 1] before they reach the
                    // shader.
                    s_materialRendererUber.SetVector (s_GradeContext, new Vector4 (Mathf.Clamp01 (resultRGB.x), Mathf.Clamp01 (resultRGB.y), Mathf.Clamp01 (resultRGB.z), Mathf.Clamp01 (1.0f - controlStrengthReversalX)));
                }

                actualViewSurface0.DiscardContents ();
                Graphics.Blit (null, actualViewSurface0, s_materialRendererUber, s_keywordHashValueUber);
            }

            // The Uber flag joins the parity here because that pass swapped the view surfaces.
            if (surfaceBreakEnabled) {
                RenderTexture actualViewSurface = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ^ glareEnabled ? viewSurfaceOne0 : viewSurface;
                RenderTexture actualViewSurface0 = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ^ glareEnabled ? viewSurface : viewSurfaceOne0;
                // The block grid uses the logical screen size from CameraManager, not the size of
                // viewSurface.
                int bufferWidth = cameraManager.GetLogicalScreenWidth ();
                int bufferHeight = cameraManager.GetLogicalScreenHeight ();
                int sizeOfView = Mathf.Max (bufferWidth, bufferHeight);
                float rateOfWNH = (float) bufferWidth / (float) sizeOfView;
                float rateOfHNW = (float) bufferHeight / (float) sizeOfView;
                // The clamped resolution setting maps to 2^0 through 2^13, that is 1 to 8192
                // blocks along the longer side. Example: a setting of 0.5 gives 2^6.5 ≈ 90.51.
                float resolution = Mathf.Pow (2.0f, 13.0f * (Mathf.Clamp01 (containerSurfaceBreak [0].GetResolution ())));
                float resolutionXW = rateOfWNH * resolution;
                float resolutionYH = rateOfHNW * resolution;
                // This is half the shortfall of the whole blocks that fit, so it is never
                // positive. Example: 1920×1080 with resolution 90.51 gives 90.51 and 50.91 blocks,
                // so fractionXW = (90 / 90.51 − 1) × 0.5 ≈ −0.0028 and fractionYH ≈ −0.0089.
                float fractionXW = (Mathf.Floor (resolutionXW) / resolutionXW - 1.0f) * 0.5f;
                float fractionYH = (Mathf.Floor (resolutionYH) / resolutionYH - 1.0f) * 0.5f;
                // Break always uses pass 0.
                int keywordHashValueBreak = 0;

                if (s_keywordHashValueBreak != keywordHashValueBreak) {
                    s_keywordHashValueBreak = keywordHashValueBreak;
                }

                // x is the frequency scaled by height over the longer side, y is the phase wrapped
                // into [0, 1), z is the amplitude divided by the width ratio, and w is the
                // intensity clamped to [0, 1].
                s_materialRendererBreak.SetVector (s_RasterContext, new Vector4 (containerSurfaceBreak [0].GetFrequency () * rateOfHNW, GetFraction (containerSurfaceBreak [0].GetPhase ()), containerSurfaceBreak [0].GetAmplitude () / rateOfWNH, Mathf.Clamp01 (containerSurfaceBreak [0].GetIntensity ())));
                // The block counts along each axis and their reciprocals.
                s_materialRendererBreak.SetVector (s_BlockContext0, new Vector4 (resolutionXW, resolutionYH, 1.0f / resolutionXW, 1.0f / resolutionYH));
                // The fractions are sent in block units and as offsets in texture coordinates,
                // combined with half a block.
                s_materialRendererBreak.SetVector (s_BlockContext1, new Vector4 (fractionXW * resolutionXW, fractionYH * resolutionYH, 0.5f / resolutionXW - fractionXW, 0.5f / resolutionYH - fractionYH));
                s_materialRendererBreak.SetTexture (s_Source, actualViewSurface);
                actualViewSurface0.DiscardContents ();
                Graphics.Blit (null, actualViewSurface0, s_materialRendererBreak, s_keywordHashValueBreak);
            }

            // Runs after the Uber pass, which also had anti-alias in its index. Its parity
            // includes the surface break flag.
            if (antiAliasEnabled) {
                RenderTexture actualViewSurface = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ^ glareEnabled ^ surfaceBreakEnabled ? viewSurfaceOne0 : viewSurface;
                RenderTexture actualViewSurface0 = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ^ glareEnabled ^ surfaceBreakEnabled ? viewSurface : viewSurfaceOne0;
                actualViewSurface0.DiscardContents ();
                Graphics.Blit (actualViewSurface, actualViewSurface0, s_materialRendererAntiAlias, 0);
            }

            // Adding the anti-alias flag gives the parity of all swapping stages. If it is odd,
            // the image is in viewSurfaceOne0 and is copied back, so viewSurface always holds the
            // finished frame.
            RenderTexture finalViewSurface = depthOfFieldEnabled ^ directionalBlurEnabled ^ chromaticAberrationEnabled ^ glareEnabled ^ surfaceBreakEnabled ^ antiAliasEnabled ? viewSurfaceOne0 : viewSurface;
            RenderTexture expectedViewSurface = viewSurface;

            if (finalViewSurface != expectedViewSurface) {
                expectedViewSurface.DiscardContents ();
                Graphics.Blit (finalViewSurface, expectedViewSurface);
            }

            // One-shot request: the flag is cleared first, and then the finished viewSurface is
            // copied into viewSurfaceOneClone, so exactly one frame is captured per request.
            if (renderUtility.IsViewCloneEnabled ()) {
                renderUtility.SetViewCloneEnabled (false);
                viewSurfaceOneClone.DiscardContents ();
                Graphics.Blit (viewSurface, viewSurfaceOneClone);
            }
        }
    }
}
