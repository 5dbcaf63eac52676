/*
 * Shows pooled tap and stamp effects on the GUI: the component builds two pools of effect
 * instances from resident resources and, every frame, advances loading and returns finished
 * entries to their pool. A tap takes its position from the current touch. A stamp is placed on the
 * TopMost panel and returns an integer handle that IsFinishStamp can poll. Each pool moves entries
 * between a free list and a use list. An entry is loaded in Init and OnProcLoad, then played, and
 * is released once none of its tweens is still enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Ixrelin.Gui;
using Ixrelin.Party;
using Api = Ixrelin.Gui.Api;

public class GuiTapEffect : MonoBehaviour
{
    /// <summary>
    /// Size of each pool: once all 8 instances of a pool are playing, further taps are dropped and
    /// stamp requests return -1.
    /// </summary>
    private const int MAX_TAP = 8;

    private TapDataSet m_TapData = new TapDataSet();
    private TapDataSet m_StampData = new TapDataSet();

    //更新
    private void Update()
    {
        // Creation is retried every frame: if GetResource returns null, Create stores null,
        // IsCreated stays false, and the next Update tries again.
        if (!m_TapData.IsCreated)
        {
            m_TapData.Create(gameObject, Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TapEffectControl.ToString()));
        }

        if (!m_StampData.IsCreated)
        {
            m_StampData.Create(gameObject, Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_StampEffectControl.ToString()));
        }

        // Both pools must be updated every frame, because loading, activation and release all
        // happen inside OnUpdate.
        m_TapData.OnUpdate();
        m_StampData.OnUpdate();
    }

    //生成(Tap)
    public void CreateTapEffect()
    {
        m_TapData.CreateTapEffect();
    }

    //生成(Stamp)
    public int CreateStampEffect(PartyManager.StampInfo stamp, Transform guiTransform, Vector2? vOffset)
    {
        return m_StampData.CreateStampEffect(stamp, guiTransform, vOffset);
    }

    //生成(Stamp)
    public int CreateStampEffect(PartyManager.StampInfo stamp, Vector2 vScreen)
    {
        return m_StampData.CreateStampEffect(stamp, vScreen);
    }

    //スタンプ再生終了
    public bool IsFinishStamp(int handle)
    {
        // Returns true once the handle is no longer in use, which also holds for -1 and for
        // handles whose entry has since been reused.
        return m_StampData.IsFinish(handle);
    }

    //スタンプ情報
    private class TapInfo
    {
        public GameObject m_Instance;
        public UITweener[] m_Tweens;
        public GuiStampList.g_StampEffectControl m_StampEffectControl;
        public GuiStampList.StampItemInfo m_StampItemInfo;
        public PartyManager.StampInfo m_Stamp;
        /// <summary>
        /// Stays -1 until Init, and each Init draws a fresh id, so old handles never match a reused
        /// pooled entry.
        /// </summary>
        public int m_UniqueId = -1;
        private bool m_IsLoaded;

        public bool IsLoaded
        {
            get { return m_IsLoaded; }
        }

        /// <summary>
        /// A null stamp means a plain tap. The stamp control and item info are built on first stamp
        /// use and then reused by later stamps on the same pooled instance.
        /// </summary>
        public void Init(PartyManager.StampInfo stamp)
        {
            m_UniqueId = GuiManager.Instance.GetUniqueId();
            m_IsLoaded = false;
            m_Stamp = stamp;

            if (stamp != null)
            {
                if (m_StampEffectControl == null)
                {
                    m_StampEffectControl = new GuiStampList.g_StampEffectControl(m_Instance);
                    m_StampEffectControl.Init();
                }

                if (m_StampItemInfo == null)
                {
                    m_StampItemInfo = new GuiStampList.StampItemInfo(stamp);
                }

                m_StampItemInfo.Set(stamp);
                m_StampEffectControl.Set(m_StampItemInfo);
            }
        }

        //毎フレーム 読み込み
        public void OnProcLoad()
        {
            // Checks run in a fixed order, sound first and then the atlas texture. Each missing
            // one re-requests its load and exits, so OnProcLoad is called again every frame until
            // both are ready.
            if (m_Stamp != null)
            {
                //SE取得
                if (GuiManager.Instance.StampSEManager.IsLoaded(m_Stamp.stampid) == false)
                {
                    GuiManager.Instance.StampSEManager.LoadRequest(m_Stamp.stampid);
                    return;
                }

                //テクスチャ取得
                if (GuiManager.Instance.StampManager.GetAtlas(m_StampItemInfo.m_ImageId) == null)
                {
                    GuiManager.Instance.StampManager.LoadRequest(m_StampItemInfo.m_ImageId);
                    return;
                }

                //読み込み完了
                m_StampEffectControl.OnUpdate(false);

                //SE
                GuiManager.Instance.StampSEManager.PlaySE(m_StampItemInfo.m_StampId);
                m_IsLoaded = true;
            }
            else
            {
                m_IsLoaded = true;
            }

            if (IsLoaded)
            {
                // The instance was deactivated in the pool, so it is activated and its action
                // restarted only once loading is done.
                Util.SetActive(m_Instance, true);
                Util.PlayAction(m_Instance, Constants.Action.None, 0.0f);
            }
        }

        //削除
        public void OnDelete()
        {
            Util.SetActive(m_Instance, false);
        }
    }

    //データ情報
    public class TapDataSet
    {
        private GameObject m_TapEffect;
        /// <summary>
        /// Only ever appended to; it holds every instance created for this pool.
        /// </summary>
        private List<TapInfo> m_InfoList = new List<TapInfo>();

        private LinkedList<TapInfo> m_FreeList = new LinkedList<TapInfo>();
        private LinkedList<TapInfo> m_UseList = new LinkedList<TapInfo>();
        /// <summary>
        /// Entries that finished this frame are gathered here and moved afterwards, because
        /// removing from m_UseList while walking it would break the node traversal.
        /// </summary>
        private List<TapInfo> m_RemoveList = new List<TapInfo>();

        public bool IsCreated
        {
            get { return (m_TapEffect != null); }
        }

        public bool IsFinish(int iUniqueId)
        {
            LinkedListNode<TapInfo> node = _GetTapInfo(iUniqueId);

            return (node == null);
        }

        //生成
        public void Create(GameObject parent, GameObject resObj)
        {
            // Idempotent: once a resource is stored, later calls do nothing, so a pool is only
            // built once.
            if (m_TapEffect != null)
                return;

            m_TapEffect = resObj;

            if (m_TapEffect == null)
                return;

            //複製
            for (int i = 0; i < MAX_TAP; i++)
            {
                TapInfo info = new TapInfo();

                GameObject obj = Api.Instantiate(m_TapEffect);

                // Each copy is parented to the owning GameObject, sorted into the tap-effect layer
                // and hidden, then queued as free.
                Ixrelin.Effect.Util.SetParent(obj, parent, true);
                Api.SetupSort(obj, Constants.SortId.TapEffect);

                info.m_Instance = obj;
                info.m_Tweens = obj.GetComponentsInChildren<UITweener>();

                m_InfoList.Add(info);

                Util.SetActive(obj, false);
                m_FreeList.AddLast(info);
            }
        }

        //更新
        public void OnUpdate()
        {
            m_RemoveList.Clear();

            for (LinkedListNode<TapInfo> node = m_UseList.First;
                    node != null;
                    node = node.Next)
            {
                //再生終了
                bool bTweretEnable = true;

                // An entry that is not yet loaded never counts as finished. It only advances its
                // loading, so activation and the finish check happen on different frames.
                if (node.Value.IsLoaded == true)
                {
                    // A loaded entry finishes once every UITweener under it is disabled; with no
                    // tweeners at all it finishes on the first pass after loading.
                    foreach (UITweener tween in node.Value.m_Tweens)
                    {
                        if (tween.enabled == true)
                        {
                            bTweretEnable = false;
                            break;
                        }
                    }
                }
                else
                {
                    bTweretEnable = false;
                    node.Value.OnProcLoad();
                }

                if (bTweretEnable)
                {
                    m_RemoveList.Add(node.Value);
                }
            }

            for (int i = 0; i < m_RemoveList.Count; i++)
            {
                TapInfo removeInfo = m_RemoveList[i];
                removeInfo.OnDelete();
                m_UseList.Remove(removeInfo);
                m_FreeList.AddLast(removeInfo);
            }
        }

        //タップ情報を探す
        private LinkedListNode<TapInfo> _GetTapInfo(int handle)
        {
            for (LinkedListNode<TapInfo> node = m_UseList.First; node != null; node = node.Next)
            {
                if (node.Value.m_UniqueId == handle)
                {
                    return node;
                }
            }

            return null;
        }

        //使われていない タップ情報を取得する
        private LinkedListNode<TapInfo> _GetFree()
        {
            // Takes the oldest free entry and moves the same node to the use list, so an entry is
            // in exactly one of the two lists.
            LinkedListNode<TapInfo> node = m_FreeList.First;

            if (node == null)
                return null;

            m_FreeList.Remove(node);
            m_UseList.AddLast(node);

            return node;
        }

        //生成(Tap)
        public void CreateTapEffect()
        {
            if (UICamera.currentTouch == null || m_TapEffect == null)
                return;

            Vector2 vPos = Vector2.zero;

            // Taps whose touch position cannot be converted to GUI coordinates produce no effect.
            if (Util.GetMousePosToGuiPos(UICamera.currentTouch.pos, out vPos) == false)
            {
                return;
            }

            LinkedListNode<TapInfo> node = _GetFree();

            //使えるデータがない
            if (node == null)
                return;

            node.Value.Init(null);
            node.Value.m_Instance.transform.localPosition = new Vector3(vPos.x, vPos.y, 0.0f);
        }

        //生成(Stamp)
        public int CreateStampEffect(PartyManager.StampInfo stamp, Transform guiTransform, Vector2? vOffset)
        {
            // The transform's world position is passed on as the screen point and is then mapped
            // into TopMost-panel space.
            int iUniqueId = CreateStampEffect(stamp, (Vector2)guiTransform.position);

            // The entry was just added to the use list, so the lookup finds it. The offset is
            // added in the instance's local space, after the base placement.
            if (iUniqueId != -1 && vOffset != null)
            {
                LinkedListNode<TapInfo> node = _GetTapInfo(iUniqueId);
                node.Value.m_Instance.transform.localPosition = node.Value.m_Instance.transform.localPosition
                                                                + new Vector3(vOffset.Value.x, vOffset.Value.y);
            }

            return iUniqueId;
        }

        //生成(Stamp)
        public int CreateStampEffect(PartyManager.StampInfo stamp, Vector2 vScreen)
        {
            LinkedListNode<TapInfo> node = _GetFree();

            //使えるデータがない
            if (node == null)
                return -1;

            node.Value.Init(stamp);
            GameObject parent = GuiManager.Instance.GetPanel(Constants.PanelKind.TopMost);
            // The point is mapped into the TopMost panel's local space with its world-to-local
            // matrix and assigned as localPosition; z is 0.
            node.Value.m_Instance.transform.localPosition = parent.transform.worldToLocalMatrix.MultiplyPoint(new Vector3(vScreen.x, vScreen.y));

            return node.Value.m_UniqueId;
        }
    }
}
