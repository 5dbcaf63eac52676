using UnityEngine;

using Ixrelin.GameObjects;
using Ixrelin.Map;
using Ixrelin.Battle;
using Ixrelin.Players.Status;
using Cross.SceneManagement;
using Ixrelin.Battle.Mission;
using Ixrelin.Loader;

public class EndDraw : MonoBehaviour
{
    /// <summary>
    /// Runs after this camera renders, so the frame rate is settled once per frame before the
    /// result reaches the screen.
    /// </summary>
    public void OnPostRender()
    {
        // RenderTextureAPIで画面に描画する直前にフレームレート確定処理をかける
        MainLoop.FrameRateContorol();
    }
}
