/*
 * Calls MainLoop frame-rate control from Unity's post-render callback, after each camera render.
 */
using UnityEngine;

using Ixrelin.Battle;
using Ixrelin.Loader;

public class EndDraw : MonoBehaviour
{
    public void OnPostRender()
    {
        // RenderTextureAPIで画面に描画する直前にフレームレート確定処理をかける
        MainLoop.FrameRateContorol();
    }
}
