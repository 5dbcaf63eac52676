/*
 * Filter choices for a web view by job, area, region and score. Each enum counts up from ALL at
 * zero and ends with a MAX that equals its number of distinct choices. OFF is an alias of ALL, so
 * "no filter" and "all" are the same value.
 */
using UnityEngine;
namespace Ixrelin.Lobi
{
    public enum LobiWebViewTypeJob
    {
        LobiWebViewTypeJob_ALL = 0,
        LobiWebViewTypeJob_NOW,
        LobiWebViewTypeJob_FORCE,
        LobiWebViewTypeJob_TECHNIQUE,
        LobiWebViewTypeJob_INTELLECT,
        LobiWebViewTypeJob_MARTIAL,


        /// <summary>
        /// Six, since ALL through MARTIAL take 0 to 5.
        /// </summary>
        LobiWebViewTypeJob_MAX,
        LobiWebViewTypeJob_OFF = LobiWebViewTypeJob_ALL,              ///< 絞り込まない
    };

    public enum LobiWebViewTypeArea
    {
        LobiWebViewTypeArea_ALL = 0,
        LobiWebViewTypeArea_NOW,


        /// <summary>
        /// Two, after ALL and NOW.
        /// </summary>
        LobiWebViewTypeArea_MAX,
        LobiWebViewTypeArea_OFF = LobiWebViewTypeArea_ALL,              ///< 絞り込まない
    };

    public enum LobiWebViewTypeRegion
    {
        LobiWebViewTypeRegion_ALL = 0,
        LobiWebViewTypeRegion_NOW,

        /// <summary>
        /// Two, after ALL and NOW.
        /// </summary>
        LobiWebViewTypeRegion_MAX,
        LobiWebViewTypeRegion_OFF = LobiWebViewTypeRegion_ALL,              ///< 絞り込まない
    };

    public enum LobiWebViewTypeScore
    {
        LobiWebViewTypeScore_ALL = 0,
        LobiWebViewTypeScore_TYPE1,
        LobiWebViewTypeScore_TYPE2,
        LobiWebViewTypeScore_TYPE3,
        LobiWebViewTypeScore_TYPE4,
        LobiWebViewTypeScore_TYPE5,

        /// <summary>
        /// Six, after ALL and TYPE1 to TYPE5.
        /// </summary>
        LobiWebViewTypeScore_MAX,
        LobiWebViewTypeScore_OFF = LobiWebViewTypeScore_ALL,              ///< 絞り込まない
    };
}
