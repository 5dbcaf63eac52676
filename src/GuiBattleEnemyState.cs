/*
 * Shows the name of an enemy action on a panel whose two background and icon slots are coloured by
 * action type. Show plays the START group, and Update moves into Loop (RESTING) when it ends; Hide
 * plays END, and Update deactivates the object once END stops. Every per-type table is indexed by
 * the integer value of Type. A colour with zero alpha means that slot is hidden for that type.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Db;

public class GuiBattleEnemyState : MonoBehaviour
{
    /// <summary>
    /// None is 0 and the rest count upward, and these integers index every per-type colour and name
    /// table.
    /// </summary>
    public enum Type
    {
        None = 0,
        Fire,
        Water,
        Wind,
        Earth,
        Light,
        Dark,
        Recovery,
        Fairy,
    }

    /// <summary>
    /// Two slots: index 0 is the main type and index 1 the sub type.
    /// </summary>
    public UISprite[] bgSprite = new UISprite[2];
    public UISprite[] baseSprite = new UISprite[2];
    /// <summary>
    /// Sized from the number of Type values, so every type has one entry.
    /// </summary>
    public Color[] bgColor = new Color[System.Enum.GetValues(typeof(Type)).Length];
    public Color[] baseSpriteColor = new Color[System.Enum.GetValues(typeof(Type)).Length];
    public string[] baseSpriteName = new string[System.Enum.GetValues(typeof(Type)).Length];

    public UILabel actionNameLabel;
    public Color[] labelGradientColor = new Color[System.Enum.GetValues(typeof(Type)).Length];
    public Color[] labelEffectColor = new Color[System.Enum.GetValues(typeof(Type)).Length];

    private GuiBattleTweenList allTweeners;
    private string actionName;

    public enum Status
    {
        None,
        Show,
        Loop,
        Hide,
    }

    private Status status = Status.None;

    void Awake()
    {
        allTweeners = new GuiBattleTweenList(this.gameObject, true, true);
    }

    void Update()
    {
        switch (status)
        {
            case Status.None:
                // スルー.
                break;

            // When the entrance ends, the panel moves straight into the RESTING loop through Loop.
            case Status.Show:
                if (!allTweeners.IsPlaying((int)Ixrelin.Gui.Constants.GroupId.START))
                {
                    Loop();
                }
                break;

            case Status.Loop:
                // スルー.
                break;

            case Status.Hide:
                // Deactivation waits until the END group has stopped, so the exit animation is not
                // cut short.
                if (!allTweeners.IsPlaying((int)Ixrelin.Gui.Constants.GroupId.END))
                {
                    // 処理はここで完成しなければならない.
                    this.gameObject.SetActive(false);
                    status = Status.None;
                }
                break;
        }
    }

    public Status CurrentStatus
    {
        get { return status; }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.START, true, true);

        status = Status.Show;
    }
    /// <summary>
    /// Public, so a caller can skip the entrance and start the resting loop directly; it also
    /// activates the object.
    /// </summary>
    public void Loop()
    {
        this.gameObject.SetActive(true);
        allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.RESTING, true, true);

        status = Status.Loop;
    }
    public void Hide()
    {
        // An inactive panel cannot play END, so it is deactivated and reset to None at once.
        if (this.gameObject.activeInHierarchy)
        {
            allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.END, true, true);
            status = Status.Hide;
        }
        else
        {
            this.gameObject.SetActive(false);
            status = Status.None;
        }
    }

    public string ActionName
    {
        // A null or empty name hides the label but is still stored; any other value is passed
        // through Util.GetGuiText before it is shown.
        set
        {
            if (actionNameLabel != null)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    Util.SetText(this.actionNameLabel, Util.GetGuiText(value), true);
                    this.actionNameLabel.gameObject.SetActive(true);
                }
                else
                {
                    this.actionNameLabel.gameObject.SetActive(false);
                }
            }
            actionName = value;
        }
        get { return actionName; }
    }

    /// <summary>
    /// The label's gradient and outline colours follow the main type only.
    /// </summary>
    public void SetActionType(Type mainType, Type subType)
    {
        SetActionType(0, mainType);
        SetActionType(1, subType);

        // ラベル部分カラー
        if (this.actionNameLabel != null)
        {
            int index = (int)mainType;
            this.actionNameLabel.gradientBottom = this.labelGradientColor[index];
            this.actionNameLabel.effectColor = this.labelEffectColor[index];
        }
    }

    /// <summary>
    /// index must be 0 or 1 to fit the two sprite slots.
    /// </summary>
    private void SetActionType(int index, Type type)
    {
        int typeIndex = (int)type;

        // バッググラデーション色
        if (this.bgSprite[index] != null)
        {
            // Zero alpha in the table turns the slot off for that type; for example, if
            // bgColor[(int)Type.None].a is 0, the background for None is hidden.
            if (this.bgColor[typeIndex].a != 0f)
            {
                this.bgSprite[index].color = this.bgColor[typeIndex];
                this.bgSprite[index].gameObject.SetActive(true);
            }
            else
            {
                this.bgSprite[index].gameObject.SetActive(false);
            }
        }

        // 表示アイコン
        if (this.baseSprite[index] != null)
        {
            if (this.baseSpriteColor[typeIndex].a != 0f)
            {
                this.baseSprite[index].color = this.baseSpriteColor[typeIndex];
                // The sprite name is applied only when the icon is shown, so a hidden slot keeps
                // its old sprite.
                this.baseSprite[index].spriteName = this.baseSpriteName[typeIndex];
                this.baseSprite[index].gameObject.SetActive(true);
            }
            else
            {
                this.baseSprite[index].gameObject.SetActive(false);
            }
        }
    }
}
