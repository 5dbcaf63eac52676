using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Effect.Constants;

namespace Ixrelin.Effect
{
    /// <summary>
    /// Owns the live effects. Instances are made and removed through the game's instance commands
    /// (App.Api.CreateEffectInstanceCommand), which run in the frame's last command pass; each
    /// lives under the root object of its layer. Also sums the camera shake of playing effects.
    /// </summary>
    public class EffectManager : IManager
    {
        public const string RESIDENT_RESOURCE_NAME = "ResidentVfx";

        // シングルトンなインスタンスを定義
        public static EffectManager Instance = new EffectManager();

        private int m_iUniqueId = 0;
        private HashSet<Api.EffectHandle> m_HandleSet = new HashSet<Api.EffectHandle>();
        private Dictionary<EffectLayer, GameObject> m_LayerRootDictionary = new Dictionary<EffectLayer, GameObject>();
        private List<VfxCameraShakeControl> m_CameraShakeList = new List<VfxCameraShakeControl>();

        public string Name()
        {
            return "EffectManager";
        }

        public void Init()
        {
        }

        public void Final()
        {
        }

        public void Update()
        {
        }

        public void UpdateEnd()
        {
        }

        /// <summary>
        /// The shake offsets of this frame go to the application camera, which applies them once
        /// in its LateUpdateEnd.
        /// </summary>
        public void LateUpdate()
        {
            m_CameraShakeList.RemoveAll(shake => shake == null);
            if (m_CameraShakeList.Count == 0)
            {
                return;
            }
            Vector3 vOffset = Vector3.zero;
            for (int i = 0; i < m_CameraShakeList.Count; i++)
            {
                vOffset += m_CameraShakeList[i].Offset;
            }
            App.Api.SetCameraOffset(vOffset);
        }

        public void LateUpdateEnd()
        {
        }

        // エフェクト専用コマンド
        public void ExecCommand(App.EffectCommand.Kind command, object arg1 = null, object arg2 = null)
        {
            Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : string.Format("Effect ExecCommand: {0}", command.ToString()));
        }

        //----------------------------------------------------------------------
        // 常駐リソース

        public string GetResidentResourceName()
        {
            return Api.GetResourcePath("Resident", "resident");
        }

        public uint LoadResidentResource()
        {
            return Ixrelin.Loader.Api.LoadEffectResource(0, RESIDENT_RESOURCE_NAME, GetResidentResourceName(), true, false, true);
        }

        //----------------------------------------------------------------------
        // インスタンス

        /// <summary>
        /// Checks that the pack is loaded and holds the prefab, then queues the instance and
        /// returns its handle at once. Returns null when there is nothing to create.
        /// </summary>
        public Api.EffectHandle CreateInstance(Api.CreateInstanceArg arg)
        {
            if (arg == null || _GetResource(arg.m_strResourceName, arg.m_strSubResource) == null)
            {
                Util.ConsoleLog(!MainLoop.IsTTY() || arg == null ? string.Empty : string.Format("effect not found! pack:{0} res name:{1}", arg.m_strResourceName, arg.m_strSubResource));
                return null;
            }
            Api.EffectHandle handle = new Api.EffectHandle(arg.m_strSubResource + ":" + (m_iUniqueId++).ToString(), arg);
            arg.Handle = handle;
            m_HandleSet.Add(handle);

            App.GameInstanceManager.CreateInstanceArg command = new App.GameInstanceManager.CreateInstanceArg();
            command.resource = arg.m_strResourceName;
            command.sub_resource = arg.m_strSubResource;
            command.callback = new App.GameInstanceManager.CreateInstanceCallBack(_DelegateCreateEffect);
            command.callbacktag = arg;
            App.Api.CreateEffectInstanceCommand(handle.Name, command);
            return handle;
        }

        // The same lookup as the instance command makes: the pack's main object, or the named
        // prefab of its PrefabResourceComponent.
        private GameObject _GetResource(string strResourceName, string strSubResource)
        {
            if (string.IsNullOrEmpty(strResourceName))
            {
                return null;
            }
            Ixrelin.Loader.AssetBundleManager.assetBundleInfo info = Ixrelin.Loader.Api.GetEffectResource(strResourceName);
            GameObject pack = (info != null) ? info.mainAsset as GameObject : null;
            if (pack == null || strSubResource == string.Empty)
            {
                return pack;
            }
            Ixrelin.Loader.PrefabResourceComponent component = pack.GetComponent<Ixrelin.Loader.PrefabResourceComponent>();
            return (component != null) ? component.GetResource(strSubResource) : null;
        }

        // エフェクト専用コールバック
        private void _DelegateCreateEffect(string name, UnityEngine.Object instance, object tag)
        {
            GameObject go = instance as GameObject;
            Api.CreateInstanceArg arg = tag as Api.CreateInstanceArg;

            // VfxEffectComponent.Init needs the object to have a parent already.
            Util.SetParent(go, GetEffectLayerRoot(arg.m_EffectLayer), false);
            VfxEffectComponent component = go.GetComponent<VfxEffectComponent>();
            if (component == null)
            {
                component = go.AddComponent<VfxEffectComponent>();
            }
            component.Init(arg);
            if (arg.Handle.IsSetLoopOff)
            {
                component.SetLoopOff();
            }
            if (!arg.m_initActive)
            {
                component.SetEffectActive(false);
            }
        }

        public bool IsPlaying(Api.EffectHandle handle)
        {
            return handle != null && m_HandleSet.Contains(handle);
        }

        /// <summary>
        /// Forgets the handle and queues the removal of its instance; the removal runs after a
        /// creation queued before it, so an effect destroyed in the frame it was made never shows.
        /// </summary>
        public void DestroyEffect(Api.EffectHandle handle)
        {
            if (handle == null || !m_HandleSet.Remove(handle))
            {
                return;
            }
            App.Api.RemoveEffectInstanceCommand(handle.Name, null);
        }

        public void DestroyEffectLayer(EffectLayer layer)
        {
            List<Api.EffectHandle> handles = new List<Api.EffectHandle>(m_HandleSet);
            for (int i = 0; i < handles.Count; i++)
            {
                if (handles[i].Arg.m_EffectLayer == layer)
                {
                    DestroyEffect(handles[i]);
                }
            }
        }

        // The instance went away by another path (its parent was destroyed, say).
        public void _OnDestroyCheck(Api.EffectHandle handle)
        {
            if (handle == null)
            {
                return;
            }
            m_HandleSet.Remove(handle);
        }

        public GameObject GetEffectLayerRoot(EffectLayer layer)
        {
            GameObject root;
            if (!m_LayerRootDictionary.TryGetValue(layer, out root) || root == null)
            {
                root = CreateGameObject("__EffectLayer:" + layer.ToString());
                m_LayerRootDictionary[layer] = root;
            }
            return root;
        }

        //----------------------------------------------------------------------
        // GameObject

        public GameObject CreateGameObject(string name)
        {
            return new GameObject(name);
        }

        public void DestroyGameObject(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            GameObject.Destroy(go);
        }

        //----------------------------------------------------------------------
        // カメラ

        public Camera EffectCamera
        {
            get
            {
                GameObject go = Ixrelin.Renderer.CameraManager.GetInstance().GetEffectCameraGameObject();
                return (go != null) ? go.GetComponent<Camera>() : null;
            }
        }

        public void AddCameraShake(VfxCameraShakeControl shake)
        {
            m_CameraShakeList.Add(shake);
        }

        public void RemoveCameraShake(VfxCameraShakeControl shake)
        {
            m_CameraShakeList.Remove(shake);
        }

        //----------------------------------------------------------------------
        // 時間

        /// <summary>
        /// Effects run on the game clock (App.Api.GetDeltaTime), whatever their layer.
        /// </summary>
        public static float GetEngineDeltaTime(VfxEffectComponent effectComponent = null)
        {
            return App.Api.GetDeltaTime();
        }

        public static float GetEngineTimeScale(VfxEffectComponent effectComponent)
        {
            return App.Api.GetTimeScale();
        }

        public int GetCollisionLayerBg()
        {
            return 1 << LayerMask.NameToLayer("Phy Bg");
        }
    }
}
