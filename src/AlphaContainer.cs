/*
 * Keeps one alpha blender per layer, advances them all by the frame delta, and multiplies their
 * values into one combined alpha. Each blender moves linearly from the alpha it shows when a new
 * target is set toward that target over the given time, then settles on the target. Blends only
 * progress and finish when Update is called; the getters only read state.
 */
using System;
using UnityEngine;
using Ixrelin;
using Ixrelin.Common;


public class AlphaContainer {

    AlphaBlender[] _alphaBlenders;

    public enum AlphaLayer : int {
        Camera,  // カメラによるブラックアウト
        Action,  // 演出によるフェードイン/アウト
        Battle,  // バトル中のアイコンhide/show
        Effect,  // パーティクルエフェクトのon/off
        Application,  // アプリケーションによるアイコンhide/show
        Debug,  // デバッグ用
        Max,  // これはレイヤーではない。レイヤー数を表す
        None,  // レイヤー指定なし
    }


    public AlphaContainer() {

        // The array is sized by Max, so only layers declared before Max have a blender, and each
        // starts at alpha 1.
        _alphaBlenders = new AlphaBlender[(int)AlphaLayer.Max];
        for(int i = 0; i < (int)AlphaLayer.Max; i++) {
            _alphaBlenders[i] = new AlphaBlender();
        }
    }

    public void Update(PreciseTime delta) {

        for(int i = 0; i < (int)AlphaLayer.Max; i++) {
            _alphaBlenders[i].Update(delta);
        }
    }

    public float GetCurrentAlpha() {

        float alpha = 1f;
        // Starting at 1 and multiplying means idle layers have no effect and any layer at 0 hides
        // everything; for example, Camera 0.5 and Action 0.4 give 0.2.
        for(int i = 0; i < (int)AlphaLayer.Max; i++) {
            alpha *= _alphaBlenders[i].GetCurrentAlpha();
        }
        return alpha;
    }

    public float GetCurrentAlpha(AlphaLayer layer) {

        return _alphaBlenders[(int)layer].GetCurrentAlpha();
    }

    public void SetBlendAlpha(AlphaLayer layer, float alpha, PreciseTime blendTime) {

        _alphaBlenders[(int)layer].SetAlpha(alpha, blendTime);
    }

    public string GetDebugString(AlphaLayer layer) {

        return _alphaBlenders[(int)layer].GetDebugString();
    }



    public class AlphaBlender {

        /// <summary>
        /// Requested changes smaller than this are applied at once instead of blended.
        /// </summary>
        public static float s_alphaDiff = 0.00024420026f;

        BlendStep _blendStep = BlendStep.None;
        float _current = 1f;
        float _blendStart = 1f;
        float _blendTarget = 1f;
        PreciseTime _blendTimer = new PreciseTime(1f);  // 経過時間
        PreciseTime _blendEndTime = new PreciseTime(1f);  // 終了予定時刻

        public enum BlendStep : int {
            None,
            Blending,
        }

        public AlphaBlender() {
        }

        public void Update(PreciseTime delta) {

            switch(this._blendStep) {
            case BlendStep.None : {
                    // なにもしない
                }
                break;
            case BlendStep.Blending : {
                    _blendTimer += delta;
                    // The rate in GetCurrentAlpha is clamped at 1, so this passes the target, and
                    // the zero blend time makes SetAlpha store it in _current and stop blending.
                    if(_blendTimer.Get() >= _blendEndTime.Get()) {
                        // 終了時刻を超えたら、設定し直す
                        SetAlpha(GetCurrentAlpha(), new PreciseTime(0L));
                    }
                }
                break;
            }
        }

        // ブレンド始点には現在の_currentが入る
        public void SetAlpha(float alpha, PreciseTime blendTime) {
            float current = GetCurrentAlpha();
            // A non-positive time or a tiny change jumps at once and also cancels any running
            // blend.
            if(blendTime.Get() <= 0 || Mathf.Abs(alpha - current) < s_alphaDiff) {
                // ブレンドしない
                this._blendStep = BlendStep.None;
                this._current = alpha;
            } else {
                // ブレンド開始
                this._blendStep = BlendStep.Blending;
                // Starting from the displayed value keeps a retarget smooth: halfway through a
                // one-second blend from 1 to 0, a new target of 1 blends from 0.5.
                this._blendStart = current;
                this._blendTarget = alpha;
                this._blendEndTime = blendTime;
                this._blendTimer = new PreciseTime(0L);
            }
        }

        public float GetCurrentAlpha() {
            // _current only changes when a blend is skipped or finishes, so mid-blend it is
            // interpolated instead.
            float alpha = _current;

            if(_blendStep == BlendStep.Blending) {
                if(_blendEndTime.Get() > 0) {  // ゼロの割り算を回避 
                    // With 0.25 s elapsed of 1 s, start 1 and target 0, rate is 0.25 and alpha
                    // 0.75; the clamp covers the frame that overshoots.
                    float rate = _blendTimer.GetSecond() / _blendEndTime.GetSecond();
                    if (rate > 1f) rate = 1f;
                    alpha = Mathf.Lerp(_blendStart, _blendTarget, rate);
                }
            }

            return alpha;
        }

        public string GetDebugString() {
            return _blendStep.ToString() +"/"+ _blendStart.ToString() +"/"+ _blendTarget.ToString() +"/"+ _blendTimer.GetSecond().ToString() +"/"+ _blendEndTime.GetSecond().ToString() +"/"+ GetCurrentAlpha().ToString();
        }
    }

}
