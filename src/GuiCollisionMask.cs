/*
 * Gives a GameObject a screen-sized touch target. Bind creates a dummy widget and a flat
 * BoxCollider, both sized to the screen. The other members toggle them or read and change the
 * widget's depth, and they rely on Bind having run first.
 */
using UnityEngine;

/// <summary>
/// 当たり判定用マスク
/// </summary>
public class GuiCollisionMask : MonoBehaviour
{
    /// <summary>
    /// Depth used when Bind is asked for the highest layer, instead of one below the object's
    /// widgets.
    /// </summary>
    public const int HIGHTEST_DEPTH = 1000000;  //!<一番上

    private UIWidget m_Dummy;           //!<イベント受付用ウィジェット
    private BoxCollider m_Collider;     //!<コリジョン
    //**********************************************************************
    //!@brief Bind
    //**********************************************************************
    public void Bind( GameObject go , bool bIsHightestDepth = false )
    {
        // A second Bind returns without change, so size and depth stay from the first call.
        if (m_Dummy)
        {
            return; //作り済み
        }

        Vector2 vScreenSize = Ixrelin.Gui.Util.GetScreenSize();

        // E.g. smallest widget depth 3 gives 2, placing the mask under the object's widgets.
        int iDepth = Ixrelin.Gui.Util.GetSmallestWidgetDepth(go) - 1;
        if (bIsHightestDepth)
        {
            iDepth = HIGHTEST_DEPTH;
        }

        //タッチ判定用オブジェクト
        m_Dummy = Ixrelin.Gui.Util.CreateDummyWidget(this.gameObject);
        m_Dummy.color = Color.white;
        m_Dummy.width = (int)vScreenSize.x;
        m_Dummy.height = (int)vScreenSize.y;
        m_Dummy.depth = iDepth;

        //コリジョン
        //backGrandColliderの処理は負担が多いので、単純なboxColliderにしています。
        m_Collider = this.gameObject.AddComponent<BoxCollider>();
        // A zero z size gives a flat box matching the widget's screen extent.
        m_Collider.size = new Vector3(vScreenSize.x, vScreenSize.y, 0);

    }


    //**********************************************************************
    //!@brief boxCollider
    //**********************************************************************
    public BoxCollider boxCollider
    {
        get
        {
            return m_Collider;
        }
    }
    //**********************************************************************
    //!@brief dummyWidget
    //**********************************************************************
    public UIWidget dummyWidget
    {
        get
        {
            return m_Dummy;
        }
    }
    //**********************************************************************
    //!@brief セットアクティブ
    //**********************************************************************
    public void SetEnable(bool bIsEnable)
    {
        m_Dummy.enabled = bIsEnable;
        m_Collider.enabled = bIsEnable;
    }

    //**********************************************************************
    //!@brief IsEnable
    //**********************************************************************
    public bool IsEnable()
    {
        // Reports only the collider, which SetEnable keeps in step with the widget.
        return m_Collider.enabled;
    }

    /// <summary>
    /// Depthのセット
    /// </summary>
    /// <param name="iDepth"></param>
    public void SetDepth( int iDepth )
    {
        m_Dummy.depth = iDepth;
    }

    /// <summary>
    /// Depthの取得
    /// </summary>
    /// <returns></returns>
    public int GetDepth()
    {
        return m_Dummy.depth;
    }
}
