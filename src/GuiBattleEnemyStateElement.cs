/*
 * Shows one enemy action label with an entrance tween and hides it with an exit tween. Update
 * moves Show to Idle when START ends, and Hide to Sleep once END ends, deactivating the object at
 * that point.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.Db;

public class GuiBattleEnemyStateElement : MonoBehaviour
{
    public UILabel actionLabel;

    private GuiBattleTweenList allTweeners;

    /// <summary>
    /// Sleep is the only state in which IsHidden reports true.
    /// </summary>
    private enum Status
    {
        Sleep,
        Show,
        Idle,
        Hide,
    }

    private Status status = Status.Sleep;

    void Awake()
    {
        allTweeners = new GuiBattleTweenList(this.gameObject, true, false);
    }

    /// <summary>
    /// Only Show and Hide wait on tweens; Idle and Sleep do nothing each frame.
    /// </summary>
    void Update()
    {
        switch (status)
        {
            case Status.Show:
                if (!allTweeners.IsPlaying((int)Ixrelin.Gui.Constants.GroupId.START))
                {
                    status = Status.Idle;
                }
                break;

            case Status.Idle:
                break;

            case Status.Hide:
                if (!allTweeners.IsPlaying((int)Ixrelin.Gui.Constants.GroupId.END))
                {
                    this.gameObject.SetActive(false);
                    status = Status.Sleep;
                }
                break;

            case Status.Sleep:
                break;
        }
    }

    /// <summary>
    /// The text is set before the START group plays, so the entrance animates the new name.
    /// </summary>
    public void Show(string actionName)
    {
        this.gameObject.SetActive(true);

        if (this.actionLabel != null)
        {
            Util.SetText(this.actionLabel, Util.GetGuiText(actionName), true);
        }

        allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.START, true, true);

        status = Status.Show;
    }

    public void Hide()
    {
        // An inactive element goes straight to Sleep; otherwise IsHidden turns true only after
        // Update sees the END group stop.
        if (!this.isActiveAndEnabled)
        {
            this.gameObject.SetActive(false);
            status = Status.Sleep;
            return;
        }

        allTweeners.PlayForward((int)Ixrelin.Gui.Constants.GroupId.END, true, true);

        status = Status.Hide;
    }

    /// <summary>
    /// Show, Idle and Hide all count as not hidden, so a caller waiting on this keeps polling until
    /// the exit tween has finished.
    /// </summary>
    public bool IsHidden
    {
        get { return status == Status.Sleep; }
    }

}
