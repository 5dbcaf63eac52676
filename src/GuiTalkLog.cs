/*
 * Shows one talk balloon at a time for a message id, as a child control of this product.
 * AddTalkLog clears any existing balloon, creates a balloon window from the resident resource, and
 * lets Info fill in its title, text and height. While a balloon is listed, a click that falls
 * through to this product asks the field to skip the talk. It plays a skip sound only when the
 * talk is not waiting for a selection. SetTalkLogPos moves the whole log between top and bottom,
 * and destroying the product clears the balloons.
 */
using System.Collections.Generic;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using UnityEngine;
using Random = System.Random;
using System;
using Ixrelin.Sound;
using Ixrelin.Db;
using Ixrelin.Field;
using Ixrelin.Effect;
using Util = Ixrelin.Gui.Util;

public class GuiTalkLog : GuiProduct
{
    /// <summary>
    /// Keeps one balloon control and the GuiText it shows, and sets up the control's labels and
    /// balloon size from that text.
    /// </summary>
    private class Info
    {
        private GameObject m_Actor;
        private GameObject m_Obj;
        private GuiText m_Text;
        private UISprite m_Balloon;
        private UILabel m_labelText;

        public Info()
        {
        }
        public GameObject gameObject { get { return m_Obj; } }

        /// <summary>
        /// Both labels come from the message's GuiText: the display text goes to the description
        /// label, and the talker goes to the title label.
        /// </summary>
        public void Create(GameObject go, string strMessageId)
        {
            UILabel labelTitle = Util.GetComponent<UILabel>(go, LABEL_TITLE, /*lb_ExceptionNullComp*/ false);
            UILabel labelText = Util.GetComponent<UILabel>(go, LABEL_TEXT, /*lb_ExceptionNullComp*/ false);
            m_Obj = go;

            m_Text = new GuiText(strMessageId);
            Util.ConsoleLog(MainLoop.IsTTY() ? m_Text.GetText() : string.Empty);

            m_labelText = labelText;

            m_Balloon = Util.GetComponent<UISprite>(go, "SlicedSprite (balloon)", /*lb_ExceptionNullComp*/ false);

            Util.SetText(labelText, Util.GetGuiText(m_Text.GetDisplayText()), /*lb_UseGuiText*/ true);
            Util.SetText(labelTitle, Util.GetGuiText(m_Text.GetTalker()), /*lb_UseGuiText*/ false);

            m_Balloon.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            // The balloon grows with the text. A label 60 high gives a balloon 166 high.
            m_Balloon.height = m_labelText.height + BALLOON_HEIGHT_ADD;
        }

        public void Destroy()
        {
        }

    }

    /// <summary>
    /// Because AddTalkLog clears it first, this holds no more than one entry after each call.
    /// </summary>
    private List<Info> m_InfoList = new List<Info>();

    //サンプルメッセージボックスで指定されている名前
    const string LABEL_TITLE = "Label - Title";
    const string LABEL_TEXT = "Label_Description";

    //バルーンの高さをところのための値
    const int BALLOON_HEIGHT_ADD = 106;

    protected override void OnStartProduct()
    {
        // Setting m_bHideDestroy makes the log destroy itself once hidden. The fall-through click
        // mask sits at depth 10000.
        m_bHideDestroy = true;
        SetupFallThroughClick(false);
        m_FallThroughCollisionMask.SetDepth(10000);
        base.OnStartProduct();
    }

    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
    }

    protected override void OnDestroyProduct()
    {
        ClearTalkLog();
        base.OnDestroyProduct();
    }

    protected override void OnFallThroughClick()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "GuiTalkLog: __OnFallThroughClick" : string.Empty);
        // Skipping is requested only while a balloon is listed.
        if (0 < m_InfoList.Count)
        {
            Ixrelin.Field.Api.SetSkipTalk();

            if (Ixrelin.Field.Api.IsTalkWaitingSelection() == false)
            {
                Ixrelin.Sound.Api.CreateSound(SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_window_skip", 1.0f, 0, 0);
            }
        }
    }

    public void AddTalkLog(
        string strMessageId
    )
    {
        // バトルインフォメーションに表示できる最大メッセージ数は1つなので、その設定にあわせます。
        ClearTalkLog();

        string strInstanceName = "__Balloon:" + strMessageId;
        // This runs after ClearTalkLog, so it finds a control only if one with this name still
        // exists after being handed to SetHideDestroyControl. In that case nothing is added and
        // the list stays empty.
        if (GetControl(strInstanceName) != null)
        {
            // 既に表示済みであれば、表示しない
            return;
        }
        GameObject go = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_TalkBalloonWindow.ToString(), strInstanceName, new CreateControlInstanceArg(this.gameObject, 10));
        Info info = new Info();
        info.Create(go, strMessageId);
        m_InfoList.Add(info);
    }

    /// <summary>
    /// Hands each balloon's control, by name, to SetHideDestroyControl, then empties the list. An
    /// empty list just stays empty.
    /// </summary>
    public void ClearTalkLog()
    {
        for (int i = 0; i < m_InfoList.Count; i++)
        {
            Info info = m_InfoList[i];
            SetHideDestroyControl(info.gameObject.name);
            info.Destroy();
        }
        m_InfoList.Clear();
    }

    public void SetTalkLogPos(
        bool bIsBottom
    )
    {
        // A bottom position puts the log at y = -500, and any other position puts it at 0.
        Vector3 localPos = new Vector3(0.0f, (bIsBottom) ? -500 : 0, 0.0f);
        base.gameObject.transform.localPosition = localPos;

        // リフレクション画像の移動解消
        if ((bool)m_FallThroughCollisionMask)
        {
            // The mask gets the opposite offset so it stays in place. For example, the log at -500
            // puts the mask at +500, so its net position is 0.
            m_FallThroughCollisionMask.gameObject.transform.localPosition = -localPos;
        }
    }
}
