/*
 * Caches card thumbnail atlases, or another GuiAtlasData kind chosen at construction, keyed by
 * integer id with a default limit of 384 entries. The base class runs loading and eviction; this
 * class only creates entries and reads their atlases back.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class CardManager : ResourceCacheManager
    {
        public const int MAX_THUM_LOAD_COUNT = 384;

        private GuiAtlasData.Kind m_kind = GuiAtlasData.Kind.CardThum;

        public CardManager(int iMaxLoadCount = MAX_THUM_LOAD_COUNT, GuiAtlasData.Kind kind = GuiAtlasData.Kind.CardThum) : base(iMaxLoadCount)
        {
            m_maxLoadCount = iMaxLoadCount;
            m_kind = kind;
        }

        protected override BaseResource _CreateResource(int id)
        {
            // Every kind gets this name prefix, so id 7 becomes "__Thum:00007".
            return new GuiAtlasData("__Thum:" + id.ToString("D5"), m_kind);
        }

        /// <summary>
        /// Idからアトラスを取得
        /// </summary>
        public UIAtlas GetAtlas(int identifier)
        {
            BaseResource res;
            // Returns null both for an unknown id and for an entry whose atlas has not been
            // created yet.
            return m_ResourceDictionary.TryGetValue(identifier, out res) ? res.GetResource() as UIAtlas : null;
        }
    }
}
