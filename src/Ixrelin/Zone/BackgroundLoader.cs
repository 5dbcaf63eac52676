/*
 * Declares per-action hooks for preloading, activating and releasing resources, plus a default
 * loader that has no resources and only tracks whether the action camera has finished. The default
 * loader subscribes to ZoneActionSequenceExecutor callbacks in its constructor and must be
 * disposed to unsubscribe. Its only state is one flag: Active clears it, the camera-end callback
 * sets it, and IsRequestNext turns true once the flag is set and the executor's action index has
 * moved past the queried one. The two subclasses add no behaviour of their own.
 */
using UnityEngine;
using System;

namespace Ixrelin.Zone
{
    /// <summary>
    /// バックグラウンドローディング用の抽象クラス
    /// </summary>
    public abstract class BackgroundLoader
    {
        // 指定した行動に必要なリソースを先読みする
        public abstract void Load(int actionIndex);
        // 指定した行動に必要なリソースがすべてロードされたらtrueが返る
        public abstract bool IsLoaded(int actionIndex);
        // 指定した行動を有効化する
        public abstract void Active(int actionIndex);
        // 指定した行動を無効化する
        public abstract void Deactive(int actionIndex);
        // 指定した行動に必要なリソースをアンロードする
        public abstract void Unload(int actionIndex);
        // 指定した行動に必要な処理終了を通知
        public abstract void End(int actionIndex);
        // 指定した行動に必要なリソースがすべてアンロードされたらtrueが返る
        public abstract bool IsUnloaded(int actionIndex);
        // ActionCameraのアクションが終了されたらtrueが返る
        public abstract bool IsEndActionCamera(int actionIndex);
        // Resourceリストのアクションが終了されたらtrueが返る
        public abstract bool IsEndResource(int actionIndex);
        // リソースアンロード可否
        public abstract bool IsUnloadable(int actionIndex, string resourceName);
        // 次のシーケンスに進めるかどうか
        public abstract bool IsRequestNext(int actionIndex);
    }

    /// <summary>
    /// デフォルトのローダー
    /// </summary>
    public class DefaultBackgroundLoader : BackgroundLoader, IDisposable
    {
        //--- メンバー変数 ---
        private bool _end = true;

        //--- Public ---
        public DefaultBackgroundLoader()
        {
            // Subscribing ties this loader to the executor singleton; until Dispose runs, the
            // executor keeps a reference to it and keeps calling changeCameraEnd.
            ZoneActionSequenceExecutor.Instance.changeActionEndCallback1 += this.changeActionEnd;
            ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 += this.changeCameraEnd;
        }
        public void Dispose()
        {
            ZoneActionSequenceExecutor.Instance.changeActionEndCallback1 -= this.changeActionEnd;
            ZoneActionSequenceExecutor.Instance.changeCameraEndCallback1 -= this.changeCameraEnd;
        }
        public void changeActionEnd()
        {
        }
        public void changeCameraEnd()
        {
            // Marks the camera as finished for whatever action is currently active.
            this._end = true;
        }

        //--- Override Public ---
        public override void Load(int actionIndex)
        {
        }

        /// <summary>
        /// The default loader has no resources, so every load and unload query reports done at
        /// once.
        /// </summary>
        public override bool IsLoaded(int actionIndex)
        {
            return true;
        }

        public override void Active(int actionIndex)
        {
            // Clearing the flag keeps an earlier camera end from counting toward the action that
            // starts now.
            this._end = false;
        }

        public override void Deactive(int actionIndex)
        {
        }

        public override void Unload(int actionIndex)
        {
        }

        public override void End(int actionIndex)
        {
        }

        public override bool IsUnloaded(int actionIndex)
        {
            return true;
        }

        public override bool IsUnloadable(int actionIndex, string resourceName)
        {
            return true;
        }
        public override bool IsEndActionCamera(int actionIndex)
        {
            // Both conditions must hold. For example, with the flag set and the current action
            // index at 3, the call returns true for action 2 and false for action 3.
            return this._end && Ixrelin.Zone.Api.GetActionIndex() > actionIndex;
        }
        public override bool IsEndResource(int actionIndex)
        {
            return true;
        }

        public override bool IsRequestNext(int actionIndex)
        {
            // Advancing depends only on the camera end; no resource check is involved.
            return this.IsEndActionCamera(actionIndex);
        }
    }

    public class AutoClipBackgroundLoader : DefaultBackgroundLoader
    {
        public AutoClipBackgroundLoader()
            : base()
        {
        }
    }

    /// <summary>
    /// ゲーム起動時のタイトル画面に設定したゾーンバックグラウンドローダ
    /// </summary>
    public class PreEndRewardBackgroundLoader : DefaultBackgroundLoader
    {
        public PreEndRewardBackgroundLoader()
            : base()
        {
            return;
        }
    }
}
