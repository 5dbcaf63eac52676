/*
 * Caches up to eight stamp sound effects by stamp id. A sound plays only if its entry exists and
 * its dummy instance has been created.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
    public class StampSEManager : ResourceCacheManager
    {
        public const int MAX_LOAD_COUNT = 8;

        public StampSEManager(int iMaxLoadCount = MAX_LOAD_COUNT) : base(iMaxLoadCount)
        {
            m_maxLoadCount = iMaxLoadCount;
        }

        protected override BaseResource _CreateResource(int id)
        {
            // For example, id 3 becomes "__StampSE:00003", and that name is also the sound key.
            return new StampSE("__StampSE:" + id.ToString("D5"), id);
        }

        public void PlaySE(int stampId)
        {
            BaseResource res;
            if (!m_ResourceDictionary.TryGetValue(stampId, out res)) { return; }
            // Play requests are dropped while the sound is loading or after it has been evicted.
            if (res.GetResource() == null) { return; }

            //Resourceの再生
            StampSE stampSE = res as StampSE;
            stampSE.PlaySE();
        }
    }
}
