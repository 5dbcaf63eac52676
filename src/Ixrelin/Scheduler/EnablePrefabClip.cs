/*
 * On entry, sets the active state of a prefab instance from the cutscene pack, looked up by
 * PrefabName.
 */
using Ixrelin.App;
using Ixrelin.Scheduler;
using UnityEngine;

namespace Ixrelin.Scheduler
{
    //================================================================
    /// <summary>
    /// プレハブコントロールのクリップ
    /// </summary>
    public class EnablePrefabClip : ClipBase
    {
        public string PrefabName;

        /// <summary>
        /// Defaults to false, so an unedited clip deactivates the prefab.
        /// </summary>
        public bool Enable;

        //----------------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EnablePrefabClip()
        {
        }

        //----------------------------------------------------------------
        /// <summary>
        /// クリップ開始時の処理
        /// </summary>
        /// <param name="clipParameter">クリップパラメータ</param>
        protected override void OnEnter(ClipParameter clipParameter)
        {
            GameObject gameObject = CutScenePackManager.Instance.GetPrefabInstance(PrefabName);
            // A name with no instance in the pack is ignored.
            if (null != gameObject)
            {
                gameObject.SetActive(Enable);
            }
        }
    }
}
