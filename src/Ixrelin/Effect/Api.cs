using UnityEngine;
using Ixrelin.Effect.Constants;

namespace Ixrelin.Effect
{
    /// <summary>
    /// Static front end over EffectManager: loads effect packs through the loader and creates,
    /// moves, stops and destroys effect instances by handle. Every call accepts a null handle.
    /// </summary>
    public class Api
    {
        /// <summary>
        /// What to create: the pack (m_strResourceName), the prefab in it (m_strSubResource, empty
        /// for the pack's main object), what it follows and where it starts.
        /// </summary>
        public class CreateInstanceArg
        {
            public string m_strResourceName = string.Empty;
            public string m_strSubResource = string.Empty;
            public string m_strBindElement = string.Empty;      // キャラにアタッチメントする際のエレメント指定
            public GameObject m_BindActor = null;
            public Transform m_BindTransform = null;
            public VfxMatrix m_Matrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one);
            public EffectLayer m_EffectLayer = EffectLayer.Default;
            public int m_iRenderQueue = 0;                      // 0:プレハブのまま
            public Mesh m_ParticleMesh = null;
            public bool m_initActive = true;
            public EffectHandle Handle = null;

            public CreateInstanceArg()
            {
            }

            public CreateInstanceArg(string strResourceName, string strSubResource, GameObject bindActor, Transform bindTransform)
            {
                m_strResourceName = strResourceName;
                m_strSubResource = strSubResource;
                m_BindActor = bindActor;
                m_BindTransform = bindTransform;
            }

            public CreateInstanceArg(string strResourceName, string strSubResource, Vector3 vPos, Quaternion rotation, Vector3 vScale)
            {
                m_strResourceName = strResourceName;
                m_strSubResource = strSubResource;
                m_Matrix = new VfxMatrix(vPos, rotation, vScale);
            }
        }

        /// <summary>
        /// Stands for one effect from CreateInstance on. The instance is made in the frame's last
        /// command pass, so EffectComponent stays null until then; requests made before that are
        /// kept in the argument and applied when it is made.
        /// </summary>
        public class EffectHandle
        {
            private string m_strName;
            private CreateInstanceArg m_Arg;
            private VfxEffectComponent m_EffectComponent = null;
            private bool m_bSetLoopOff = false;

            public EffectHandle(string strName, CreateInstanceArg arg)
            {
                m_strName = strName;
                m_Arg = arg;
            }

            public string Name { get { return m_strName; } }

            public CreateInstanceArg Arg { get { return m_Arg; } }

            public VfxEffectComponent EffectComponent { get { return m_EffectComponent; } }

            public bool IsSetLoopOff { get { return m_bSetLoopOff; } }

            public void SetEffectComponent(VfxEffectComponent effectComponent)
            {
                m_EffectComponent = effectComponent;
            }

            public void SetLoopOff()
            {
                m_bSetLoopOff = true;
                if (m_EffectComponent != null)
                {
                    m_EffectComponent.SetLoopOff();
                }
            }
        }

        /// <summary>
        /// The resident pack has one fixed name; a character's pack is named by its id.
        /// </summary>
        public static string GetResourceName(ResourceCategory category, string name = "")
        {
            switch (category)
            {
                case ResourceCategory.Resident:
                    return EffectManager.RESIDENT_RESOURCE_NAME;
                default:
                    return name;
            }
        }

        /// <summary>
        /// Pack paths are "VFX_" + folder + "/" + name + "_vfx__pack", as for event packs
        /// ("VFX_Event/...").
        /// </summary>
        internal static string GetResourcePath(string folder, string name)
        {
            return "VFX_" + folder + "/" + name + "_vfx__pack";
        }

        public static uint LoadResource(string resourceName, string path, bool resident)
        {
            return Ixrelin.Loader.Api.LoadEffectResource(0, resourceName, path, resident, false, false);
        }

        public static uint UnLoadResource(string resourceName)
        {
            return Ixrelin.Loader.Api.UnloadEffectResource(resourceName);
        }

        /// <summary>
        /// The pack is registered under the id itself, which is what battle code passes as the
        /// resource name. An empty id does nothing.
        /// </summary>
        public static uint LoadChrResource(string strId)
        {
            if (string.IsNullOrEmpty(strId))
            {
                return 0;
            }
            return LoadResource(strId, GetResourcePath("Chr", strId), false);
        }

        public static uint UnLoadChrResource(string strId)
        {
            if (string.IsNullOrEmpty(strId))
            {
                return 0;
            }
            return UnLoadResource(strId);
        }

        public static uint LoadAbilityResource(string packName)
        {
            if (string.IsNullOrEmpty(packName))
            {
                return 0;
            }
            return LoadResource(packName, GetResourcePath("Ability", packName), false);
        }

        public static uint UnLoadAbilityResource(string packName)
        {
            if (string.IsNullOrEmpty(packName))
            {
                return 0;
            }
            return UnLoadResource(packName);
        }

        /// <summary>
        /// Returns null when the pack is not loaded or lacks the prefab; nothing is created then.
        /// </summary>
        public static EffectHandle CreateInstance(CreateInstanceArg arg)
        {
            return EffectManager.Instance.CreateInstance(arg);
        }

        /// <summary>
        /// A resident menu effect at a viewport position of the menu camera. none creates nothing.
        /// </summary>
        public static EffectHandle CreateMenuEffect(MenuEffectResident effect, Vector2 vViewport)
        {
            Camera camera = Ixrelin.Gui.GuiManager.Instance.GetCamera();
            Vector3 vPos = (camera != null) ? camera.ViewportToWorldPoint(new Vector3(vViewport.x, vViewport.y, 0.0f)) : Vector3.zero;
            return CreateMenuEffectFromWorldPos(effect, vPos);
        }

        /// <summary>
        /// A resident menu effect at a position in the menu's world space. none creates nothing.
        /// </summary>
        public static EffectHandle CreateMenuEffectFromWorldPos(MenuEffectResident effect, Vector3 vPos)
        {
            if (effect == MenuEffectResident.none)
            {
                return null;
            }
            CreateInstanceArg arg = new CreateInstanceArg(GetResourceName(ResourceCategory.Resident), effect.ToString(), vPos, Quaternion.identity, Vector3.one);
            arg.m_EffectLayer = EffectLayer.Menu;
            return CreateInstance(arg);
        }

        /// <summary>
        /// A resident menu effect that follows a menu object. none creates nothing.
        /// </summary>
        public static EffectHandle CreateMenuEffect(MenuEffectResident effect, GameObject target, Quaternion? rotation = null, Vector3? vScale = null)
        {
            if (effect == MenuEffectResident.none)
            {
                return null;
            }
            return CreateMenuEffect(effect.ToString(), target, rotation, vScale);
        }

        /// <summary>
        /// The same by prefab name; an empty name creates nothing.
        /// </summary>
        public static EffectHandle CreateMenuEffect(string strSubResource, GameObject target, Quaternion? rotation = null, Vector3? vScale = null)
        {
            if (string.IsNullOrEmpty(strSubResource))
            {
                return null;
            }
            CreateInstanceArg arg = new CreateInstanceArg(GetResourceName(ResourceCategory.Resident), strSubResource, target, null);
            arg.m_Matrix = new VfxMatrix(Vector3.zero, rotation ?? Quaternion.identity, vScale ?? Vector3.one);
            arg.m_EffectLayer = EffectLayer.Menu;
            return CreateInstance(arg);
        }

        public static void DestroyEffect(EffectHandle handle)
        {
            EffectManager.Instance.DestroyEffect(handle);
        }

        public static void DestroyEffectLayer(EffectLayer layer)
        {
            EffectManager.Instance.DestroyEffectLayer(layer);
        }

        /// <summary>
        /// True once the effect has ended or was destroyed, and for a null handle.
        /// </summary>
        public static bool IsFinishEffect(EffectHandle handle)
        {
            return !EffectManager.Instance.IsPlaying(handle);
        }

        public static bool IsLoopEffect(EffectHandle handle)
        {
            return handle != null && handle.EffectComponent != null && handle.EffectComponent.IsLoopEffect();
        }

        /// <summary>
        /// Lets a looping effect play out to its end.
        /// </summary>
        public static void SetEffectLoopOff(EffectHandle handle)
        {
            if (handle == null)
            {
                return;
            }
            handle.SetLoopOff();
        }

        public static void SetEffectActive(EffectHandle handle, bool bActive)
        {
            if (handle == null)
            {
                return;
            }
            if (handle.EffectComponent != null)
            {
                handle.EffectComponent.SetEffectActive(bActive);
            }
            else
            {
                handle.Arg.m_initActive = bActive;
            }
        }

        /// <summary>
        /// Shows or hides every effect of the layer at once.
        /// </summary>
        public static void SetEffectActive(EffectLayer layer, bool bActive)
        {
            EffectManager.Instance.GetEffectLayerRoot(layer).SetActive(bActive);
        }

        public static void SetEffectMatrix(EffectHandle handle, Vector3 vPos, Quaternion rotation, Vector3 vScale)
        {
            if (handle == null)
            {
                return;
            }
            VfxMatrix matrix = new VfxMatrix(vPos, rotation, vScale);
            if (handle.EffectComponent != null)
            {
                handle.EffectComponent.SetMatrix(matrix);
            }
            else
            {
                handle.Arg.m_Matrix = matrix;
            }
        }

        public static VfxSplineRenderer CreateSpline(string name)
        {
            GameObject go = EffectManager.Instance.CreateGameObject("__Spline:" + name);
            Util.SetParent(go, EffectManager.Instance.GetEffectLayerRoot(EffectLayer.Default), false);
            return go.AddComponent<VfxSplineRenderer>();
        }

        public static void DeleteSpline(VfxSplineRenderer spline)
        {
            if (spline == null)
            {
                return;
            }
            EffectManager.Instance.DestroyGameObject(spline.gameObject);
        }
    }
}
