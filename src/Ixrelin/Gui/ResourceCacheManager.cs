/*
 * Keeps a bounded cache of BaseResource entries keyed by id, with a linked list recording request
 * order for eviction. LoadRequest creates an entry through the subclass and starts its load.
 * OnUpdate, run each frame, instantiates entries whose load has finished, counts failures, and
 * removes entries whose unload has finished. When the count reaches the limit, the oldest entry
 * that already has a resource is unloaded; it stays in the dictionary until OnUpdate sees its
 * unload finish. SetHistoryLast moves an id to the newest end so it is evicted later.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixrelin.Gui
{
    public abstract class ResourceCacheManager
    {
        #region Util

        /// <summary>
        /// Read by BaseResource: more than 150 failed instantiation attempts trigger a reload.
        /// </summary>
        public const int MAX_FAIL_FRAME = 150;
        protected int m_maxLoadCount;

        #endregion

        #region 管理タイプ毎のデータの構築

        abstract protected BaseResource _CreateResource(int id);

        #endregion

        //--------------

        #region ResourceAtlas＞＞＞

        /// <summary>
        /// キャッシュの歴史
        /// </summary>
        private LinkedList<int> m_HistoryLinkedList = new LinkedList<int>();

        /// <summary>
        /// キャッシュオブジェクト
        /// </summary>
        protected Dictionary<int, BaseResource> m_ResourceDictionary = new Dictionary<int, BaseResource>();

        public ResourceCacheManager(int iMaxLoadCount)
        {
            m_maxLoadCount = iMaxLoadCount;
        }

        /// <summary>
        /// Holds the ids to remove; they are removed after the loop because a Dictionary cannot be
        /// changed while it is being enumerated.
        /// </summary>
        static private List<int> s_unloadedIdentifierList = new List<int>();
        /// <summary>
        /// 主にリクエスト系の処理
        /// </summary>
        public void OnUpdate()
        {
            s_unloadedIdentifierList.Clear();
            foreach (var iter in m_ResourceDictionary)
            {
                var resource = iter.Value;
                // A LoadId of -1 means UnLoadResource has run, and the entry is waiting for its
                // unload to finish.
                if (resource.LoadId != -1)
                {
                    // Only entries whose load is done and that have no resource yet are
                    // instantiated. Each failed frame adds one to that entry's failure count.
                    if (resource.IsLoaded() && resource.GetResource() == null)
                    {
                        if (resource.CreateInstance() == false)
                        {
                            resource.CreateInstanceFail();
                        }
                    }
                }
                else
                {
                    // Once the unload task is finished, the id is removed from both the dictionary
                    // and the history.
                    if (resource.IsUnLoaded())
                    {
                        s_unloadedIdentifierList.Add(iter.Key);
                    }
                }
            }

            for (int ii = 0; ii < s_unloadedIdentifierList.Count; ++ii)
            {
                var id = s_unloadedIdentifierList[ii];
                m_ResourceDictionary.Remove(id);
                m_HistoryLinkedList.Remove(id);
            }
        }

        /// <summary>
        /// アトラスを所持しているかどうか
        /// </summary>
        public bool IsExist(int identifier)
        {
            return m_ResourceDictionary.ContainsKey(identifier);
        }

        /// <summary>
        /// アトラスをロードリクエストする
        /// </summary>
        public void LoadRequest(int identifier)
        {
            // While the flag is set, requests are dropped and nothing is queued.
            if (GuiManager.Instance.IsCreateCardCache) {
                return;
            }

            //既に同じIDが登録中なら何もしない
            if (m_ResourceDictionary.ContainsKey(identifier))
            {
                return;
            }

            BaseResource resource = _CreateResource(identifier);
            // The load starts before the entry is added. An id of -1 leaves the entry with LoadId
            // -1, which OnUpdate treats as unloading and then removes.
            resource.LoadResource(identifier);
            m_ResourceDictionary.Add(identifier, resource);
            m_HistoryLinkedList.AddLast(identifier);

            // The check runs after the add, so with a limit of 384 the 384th request triggers
            // eviction. At most one entry is unloaded per request. If no entry has a resource yet,
            // nothing is evicted and the count can pass the limit.
            if (m_ResourceDictionary.Count >= m_maxLoadCount)
            {
                //先頭から順に見てデータピースが作られているかチェック
                //作られているものが見の始めに見つかったらアンロードリクエストする
                for (LinkedListNode<int> node = m_HistoryLinkedList.First; node != null; node = node.Next)
                {
                    BaseResource lastResource;
                    if (m_ResourceDictionary.TryGetValue(node.Value, out lastResource))
                    {
                        // Entries still loading are skipped. This includes the entry just added.
                        if (lastResource.GetResource() == null) { continue; }
                        // The evicted entry stays in the dictionary and history with LoadId -1
                        // until OnUpdate removes it. Until then, a new LoadRequest for that id
                        // returns early.
                        lastResource.UnLoadResource();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// アトラスをアンロードリクエストする
        /// </summary>
        public void UnLoadRequest(int identifier)
        {
            BaseResource resource;
            if (!m_ResourceDictionary.TryGetValue(identifier, out resource)) { return; }
            // Unlike eviction, the entry is removed at once, so OnUpdate never polls its unload
            // task.
            resource.UnLoadResource();
            m_ResourceDictionary.Remove(identifier);
            m_HistoryLinkedList.Remove(identifier);
        }

        /// <summary>
        /// Resourceを全てリリースする
        /// </summary>
        public void UnLoadAll()
        {
            // Entries stay in the dictionary; OnUpdate removes each one as its unload finishes.
            foreach (var resource in m_ResourceDictionary)
            {
                resource.Value.UnLoadResource();
            }
        }

        /// <summary>
        /// Returns true for an empty cache. Each IsLoaded call also resets finished task ids.
        /// </summary>
        public bool IsLoaded()
        {
            foreach (var iter in m_ResourceDictionary)
            {
                if (!iter.Value.IsLoaded())
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsUnLoaded()
        {
            foreach (var iter in m_ResourceDictionary)
            {
                if (!iter.Value.IsUnLoaded())
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsCreated()
        {
            foreach (var iter in m_ResourceDictionary)
            {
                if (!iter.Value.IsCreated())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the overload without an argument, this requires the resource itself to exist, not
        /// only a finished task.
        /// </summary>
        public bool IsLoaded(int identifier)
        {
            BaseResource resource;
            return (m_ResourceDictionary.TryGetValue(identifier, out resource) && resource.GetResource() != null);
        }

        /// <summary>
        /// 使用するものを歴史の最後尾に移動させる
        /// </summary>
        public void SetHistoryLast(int identifier)
        {
            // Find walks the list; an id that is not in the list is ignored.
            LinkedListNode<int> node = m_HistoryLinkedList.Find(identifier);
            if (node == null) { return; }
            m_HistoryLinkedList.Remove(identifier);
            m_HistoryLinkedList.AddLast(identifier);
        }


        #endregion
    }
}
