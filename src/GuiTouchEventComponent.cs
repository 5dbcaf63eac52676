/*
 * Turns UI touch messages on its GameObject into calls on optional press, drag and tooltip
 * listeners. It keeps the IDs of touches pressed on this object. With exactly two tracked touches,
 * drag messages become zoom deltas computed from the change in finger distance; otherwise the drag
 * delta is passed on. Every handler exits while the component is disabled, since messages sent by
 * name still reach disabled components.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Ixrelin.Gui;

/// <summary>
/// ドラッグ 及び タップ イベントを取得
/// </summary>
public class GuiTouchEventComponent : MonoBehaviour
{
    /// <summary>
    /// Declared as the long-press threshold in seconds, but nothing here reads it.
    /// </summary>
    private const float LONG_PRESS_TIME = 0.3f;                     // ロングタップ判定の時間

    /// <summary>
    /// ドラックイベントリスナー
    /// </summary>
    public interface IDragEvent
    {
        /// <summary>
        /// ドラック開始
        /// </summary>
        void GuiOnDragStart();

        /// <summary>
        /// ドラック中
        /// </summary>
        /// <param name='delta'>
        /// 前回からのマウス移動量
        /// </param>
        void GuiOnDrag(Vector2 delta);

        /// <summary>
        /// ドラック終了
        /// </summary>
        void GuiOnDragEnd();

        /// <summary>
        /// ドラックによるズームイン/ズームアウト操作
        /// </summary>
        /// <param name="fDelta">Zoom倍率</param>
        void GuiZoomInOut(float fDelta);
    }

    /// <summary>
    /// プレスイベントリスナー
    /// </summary>
    public interface IPressEvent
    {
        /// <summary>
        /// プレス時
        /// </summary>
        /// <param name='isPressed'>
        /// プレス中フラグ
        /// (プレス開始時: true, プレス終了時: false).
        /// </param>
        void GuiOnPress(bool isPressed);

        /// <summary>
        /// 長押し時
        /// </summary>
        /// <param name='go'>
        /// 長押しされたオブジェクト
        /// </param>
        bool GuiOnLongPress(GameObject go);
    }
    
    /// <summary>
    /// ツールチップイベントリスナー
    /// </summary>
    public interface ITooltipEvent
    {
        /// <summary>
        /// ツールチップの表示・非表示
        /// </summary>
        /// <param name='bIsShow'>
        /// 表示・非表示フラグ.
        /// </param>
        void GuiOnShowTooltip(bool bIsShow);
        
        /// <summary>
        /// ツールチップの表示位置
        /// </summary>
        /// <param name='vPos'>
        /// 表示位置.
        /// </param>
        void GuiSetTooltipPos(Vector2 vPos);
        
        /// <summary>
        /// ツールチップの更新
        /// </summary>
        void GuiOnUpdateTooltip();
    }

    /// <summary>
    /// Listener for GuiDragStart/GuiDrag/GuiDragEnd events.
    /// </summary>
    private IDragEvent m_DragEventListener = null;        // ドラッグイベントリスナー
    /// <summary>
    /// Get or set GuiDragStart/GuiDrag/GuiDragEnd handler.
    /// </summary>
    public IDragEvent DragListener
    {
        get { return m_DragEventListener; }
        set { m_DragEventListener = value; }
    }
    
    /// <summary>
    /// Listener for GuiPress/GuiLongPress
    /// </summary>
    private IPressEvent m_PressEventListener = null;      // プレスイベントリスナー
    /// <summary>
    /// Get or set GuiPress/GuiLongPress handler.
    /// </summary>
    public IPressEvent PressEventListener
    {
        get { return m_PressEventListener; }
        set { m_PressEventListener = value; }
    }

    /// <summary>
    /// Listener for GuiShowTooltip/GuiSetTooltipPos/GuiUpdateTooltip event.
    /// </summary>
    private ITooltipEvent m_TooltipEventListener = null;       // ツールチップイベントリスナー
    /// <summary>
    /// Get or set GuiShowTooltip/GuiSetTooltipPos/GuiUpdateTooltip event.
    /// </summary>
    public ITooltipEvent TooltipEventListener
    {
        get { return m_TooltipEventListener; }
        set { m_TooltipEventListener = value; }
    }

    /// <summary>
    /// 押された指の情報を保持
    /// </summary>
    private List<int> m_TouchIdList = new List<int>();      // 指情報リスト
    /// <summary>
    /// Finger distance from the previous zoom step, used as the baseline for the next delta.
    /// </summary>
    private float m_fFingerDistance = 0f;                           // つかんだ指の距離

    /// <summary>
    /// Returns 0 unless exactly two touches are tracked. The result is clamped to at least 1, and a
    /// NaN distance becomes 1. On Windows the distance is simulated as the stored distance plus the
    /// current touch's horizontal delta, so moving it 10 right from 100 gives 110.
    /// </summary>
    float _GetTouchDistance()
    {
        if (m_TouchIdList.Count != 2)
        {
            return 0f;
        }
        UICamera.MouseOrTouch a = UICamera.GetTouch(m_TouchIdList[0]);
        UICamera.MouseOrTouch b = UICamera.GetTouch(m_TouchIdList[1]);
        float distance = Vector2.Distance(a.pos, b.pos);
        if (float.IsNaN(distance))
        {
            distance = 1f;
        }
        if(GuiManager.Instance.IsWin)
        {
            distance = m_fFingerDistance + UICamera.currentTouch.delta.x;
        }

        distance = Mathf.Max(1, distance);
        return distance;
    }

    //============================IEventSystemHandler============================
    void OnLongPress()
    {
        if (!enabled)
        {
            return;
        }
        if (m_PressEventListener != null)
        {
            // When the listener returns true, the current touch is marked with m_GuiCancelPress.
            if (m_PressEventListener.GuiOnLongPress(UICamera.currentTouch.pressed))
            {
                UICamera.currentTouch.m_GuiCancelPress = true;
            }
        }
    }

    void OnPress(bool isPressed)
    {
        if (!enabled)
        {
            return;
        }
        if (isPressed)
        {
            // A repeated press of an already tracked ID, or a release of an untracked one, returns
            // early, so the listener only hears real state changes.
            if (m_TouchIdList.Contains(UICamera.currentTouchID))
            {
                return;
            }
            m_TouchIdList.Add(UICamera.currentTouchID);
            // The baseline is set when the second finger lands: 100 on Windows, where there is no
            // second real pointer, and the measured distance elsewhere.
            if (m_TouchIdList.Count == 2)
            {
                if (GuiManager.Instance.IsWin)
                {
                    m_fFingerDistance = 100;
                }
                else
                {
                    m_fFingerDistance = _GetTouchDistance();
                }
            }
        }
        else
        {
            if (!m_TouchIdList.Contains(UICamera.currentTouchID))
            {
                return;
            }
            m_TouchIdList.Remove(UICamera.currentTouchID);
        }
        
        if (m_PressEventListener != null)
        {
            m_PressEventListener.GuiOnPress(isPressed);
        }
        
        // The message is formatted only on a TTY; otherwise an empty string is logged.
        Util.ConsoleLog(MainLoop.IsTTY() 
                        ? String.Format("OnPress( {0} ) id: {1} count: {2}", isPressed, UICamera.currentTouchID, m_TouchIdList.Count)
                        : String.Empty);
    }

    void OnDragStart()
    {
        if (!enabled)
        {
            return;
        }
        // Only touches that were pressed on this object can start, continue or end a drag here.
        if (!m_TouchIdList.Contains(UICamera.currentTouchID))
        {
            return;
        }
        
        Util.ConsoleLog(MainLoop.IsTTY() 
                        ? String.Format("OnDragStart() id: {0} count: {1}", UICamera.currentTouchID, m_TouchIdList.Count)
                        : String.Empty);
        
        if (m_DragEventListener != null)
        {
            m_DragEventListener.GuiOnDragStart();
        }
    }
    
    void OnDrag(Vector2 delta)
    {
        if (!enabled)
        {
            return;
        }
        if (!m_TouchIdList.Contains(UICamera.currentTouchID))
        {
            return;
        }
        
        // The zoom delta is the previous distance minus the current one, so it is positive as the
        // fingers close. For example, going from 200 to 150 sends +50, and the baseline becomes
        // 150 for the next call.
        if (m_TouchIdList.Count == 2)
        {
            float distance = _GetTouchDistance();
            float distanceDelta = m_fFingerDistance - distance;
            m_fFingerDistance = distance;
            if (m_DragEventListener != null)
            {
                m_DragEventListener.GuiZoomInOut(distanceDelta);
            }
        }
        else
        {
            // With one tracked touch, or three or more, the raw drag delta is forwarded instead.
            if (m_DragEventListener != null)
            {
                m_DragEventListener.GuiOnDrag(delta);
            }
        }
    }
    
    void OnDragEnd()
    {
        if (!enabled)
        {
            return;
        }
        if (!m_TouchIdList.Contains(UICamera.currentTouchID))
        {
            return;
        }
        
        Util.ConsoleLog(MainLoop.IsTTY() 
                        ? String.Format("OnDragEnd() id: {0} count: {1}", UICamera.currentTouchID, m_TouchIdList.Count)
                        : String.Empty);
        
        if (m_DragEventListener != null)
        {
            m_DragEventListener.GuiOnDragEnd();
        }
    }
    
    void OnShowTooltip(bool bIsShow)
    {
        if (!enabled)
        {
            return;
        }

        Util.ConsoleLog(MainLoop.IsTTY() 
                        ? String.Format("OnShowTooltip() id: {0} name: {1} show: {2}", UICamera.currentTouchID, gameObject.name, bIsShow)
                        : String.Empty);

        if (m_TooltipEventListener != null)
        {
            m_TooltipEventListener.GuiOnShowTooltip(bIsShow);
        }
    }
    
    void OnSetTooltipPos(Vector2 vPos)
    {
        if(!enabled)
        {
            return;
        }
        
        if (m_TooltipEventListener != null)
        {
            m_TooltipEventListener.GuiSetTooltipPos(vPos);
        }
    }

    void Update()
    {
        if (!enabled)
        {
            return;
        }
        // Lets the tooltip listener refresh every frame while the component is enabled.
        if (m_TooltipEventListener != null)
            m_TooltipEventListener.GuiOnUpdateTooltip();
    }
}
