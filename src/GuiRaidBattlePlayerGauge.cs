/*
 * Drives one player's panel in the raid battle HUD. Show binds a battle actor and fills the name,
 * icons, turn labels and gauges once. Update then polls that actor every frame and pushes changes
 * to the widgets: hp, job ability gauge, turns, connection status, revive countdown, the dead
 * marker and a damage shake. Update does nothing until Show has been given a non-null actor. Hide
 * deactivates the object, and the three On methods forward battle phase changes to the command
 * list.
 */
using UnityEngine;

public class GuiRaidBattlePlayerGauge : MonoBehaviour
{
    public UILabel nameLabel;
    public UISprite faceIconSprite;
    public UISprite jobIconSprite;
    public UILabel currentTurnLabel;
    public UILabel maxTurnLabel;
    public GuiBattleHpGauge hpGauge;
    public GuiBattleJobAbilityGauge jobAbilityGauge;
    public GuiBattleStateIconManager stateIconManager;
    public GameObject timeObject;
    public GameObject stampObject;
    public GuiRaidBattleConnectStatus connectStatus;
    public GuiRaidBattleCommandList commandList;
    public GameObject deadObject;

    /// <summary>
    /// Actor whose state is mirrored; while null, Update returns at once.
    /// </summary>
    Ixrelin.Battle.BattleActor targetPlayerActor;
    /// <summary>
    /// Last values written to the turn labels, so each label's text is rebuilt only when the
    /// actor's value differs.
    /// </summary>
    int currentTurn;
    int maxTurn;

    void Update()
    {
        if (targetPlayerActor == null)
        {
            return;
        }

        if (hpGauge != null)
        {
            hpGauge.ChangeHp(targetPlayerActor.Hp, targetPlayerActor.HpMax);
        }
        if (jobAbilityGauge != null)
        {
            // Fill ratio of mana used to the job ability cost, e.g. 3 of 6 gives 0.5.
            jobAbilityGauge.GaugeAmount = (float)targetPlayerActor.ManaUseNum / (float)targetPlayerActor.JobAbilityUseManaUseNum;
        }
        if (currentTurnLabel != null)
        {
            if (currentTurn != targetPlayerActor.ActionNum)
            {
                currentTurn = targetPlayerActor.ActionNum;
                currentTurnLabel.text = currentTurn.ToString();
            }
        }
        if (maxTurnLabel != null)
        {
            int actionNumMax = targetPlayerActor.GetActionNumMax();
            if (maxTurn != actionNumMax)
            {
                maxTurn = actionNumMax;
                maxTurnLabel.text = "/" + maxTurn.ToString();
            }
        }

        // Connection state is looked up by party slot, and the widget is refreshed only when it
        // differs from what it already shows.
        Ixrelin.Party.Api.ConnectStatus isConnect = Ixrelin.Party.Api.IsConnectStatus(targetPlayerActor.PartySlot);
        if (connectStatus != null && isConnect != connectStatus.CurrentStatus) {
            connectStatus.Show(isConnect);
        }

        //時間表示
        if (timeObject != null)
        {
            GuiRaidBattlePlayerTime playerTime = timeObject.GetComponent<GuiRaidBattlePlayerTime>();
            if (playerTime != null)
            {
                // A countdown appears only while hp is 0 and the slot has a positive dead limit
                // time; otherwise it is hidden.
                if (targetPlayerActor.Hp == 0)
                {
                    ulong limitTime = Ixrelin.Party.Api.GetDeadLimitTime(targetPlayerActor.PartySlot);
                    if (limitTime > 0)
                    {
                        // Show is called only when the timer is off or counting another type, so
                        // it is not restarted every frame.
                        if (!playerTime.enabled || playerTime.CurrentCountType != GuiRaidBattlePlayerTime.CountType.Dead)
                        {
                            playerTime.Show(GuiRaidBattlePlayerTime.CountType.Dead, targetPlayerActor);
                        }
                    }
                    else
                    {
                        if (playerTime.enabled)
                        {
                            playerTime.Hide();
                        }
                    }
                }
                else {
                    if (playerTime.enabled)
                    {
                        playerTime.Hide();
                    }
                }
            }
        }

        //DEAD
        if (deadObject != null)
        {
            // Visibility is switched by scale, not SetActive; Show already activated the object
            // with scale zero.
            if (targetPlayerActor.Hp == 0)
            {
                deadObject.transform.localScale = Vector3.one;
            }
            else {
                deadObject.transform.localScale = Vector3.zero;
            }
        }

        //ダメージ演出
        if (targetPlayerActor.Hp < lastPlayerHp)
        {
            // Shakes only when hp fell since the last frame, e.g. 120 to 95; equal or higher hp
            // does nothing.
            PlayDamageAnimation();
        }
        // Stored after the comparison so the next frame compares against this frame's hp.
        lastPlayerHp = targetPlayerActor.Hp;
    }

    /// <summary>
    /// Seeded in Show with the actor's current hp, so binding a new actor does not trigger a shake.
    /// </summary>
    int lastPlayerHp;

    /// <summary>
    /// Binds the actor and resets every widget to its state; a null actor hides the panel instead.
    /// </summary>
    public void Show(Ixrelin.Battle.BattleActor playerActor)
    {
        targetPlayerActor = playerActor;
        if (targetPlayerActor != null)
        {
            gameObject.SetActive(true);
            transform.localPosition = Vector3.zero;

            {
                if (faceIconSprite != null && playerActor.ElementJobCard != null)
                {
                    // The atlas number is parsed from the parent display name after its first
                    // three characters, e.g. "ABC12" gives 12. int.Parse throws if that remainder
                    // is not an integer.
                    Ixrelin.Gui.Util.SetAtlas(faceIconSprite, Ixrelin.Gui.GuiManager.Instance.cardManager.GetAtlas(int.Parse(playerActor.ElementJobCard.GetParentDispName().Substring(3))));
                }
            }
            if (nameLabel != null)
            {
                nameLabel.text = playerActor.PartyMemberName;
            }
            if (jobIconSprite != null && playerActor.CurrentJobRow != null)
            {
                // The job row's role type is cast to the party role enum to pick the icon name.
                jobIconSprite.spriteName = GuiBattleMenu.GetRollTypeIcon((Ixrelin.Party.Api.PARTY_ROLE_TYPE)targetPlayerActor.CurrentJobRow.GetRoleType());
            }
            if (currentTurnLabel != null)
            {
                currentTurn = targetPlayerActor.ActionNum;
                currentTurnLabel.text = currentTurn.ToString();
            }
            if (maxTurnLabel != null)
            {
                maxTurn = targetPlayerActor.GetActionNumMax();
                maxTurnLabel.text = "/" + maxTurn.ToString();
            }
            if (hpGauge != null)
            {
                hpGauge.Init(targetPlayerActor.Hp, targetPlayerActor.HpMax);
            }
            if (jobAbilityGauge != null)
            {
                jobAbilityGauge.InitGaugeAmount((float)targetPlayerActor.ManaUseNum / (float)targetPlayerActor.JobAbilityUseManaUseNum);
            }
            if (stateIconManager != null)
            {
                stateIconManager.ClearStates();
            }
            if (connectStatus != null)
            {
                connectStatus.Hide();
            }
            if (commandList != null)
            {
                commandList.TargetActor = targetPlayerActor;
            }
            if (deadObject != null)
            {
                // Activated here but scaled to zero; Update scales it up when hp reaches 0.
                deadObject.SetActive(true);
                deadObject.transform.localScale = Vector3.zero;
            }

            lastPlayerHp = targetPlayerActor.Hp;
        }
        else {
            Hide();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnStartInput()
    {
        if (commandList != null)
        {
            //コマンド選択表示
            commandList.ShowInputCommand();
        }
    }

    public void OnFinishCommand()
    {
        if (commandList != null)
        {
            //コマンド選択終了
            commandList.ShowInputCommandEnd();
        }
    }

    public void OnStartEnemyTurn()
    {
        if (commandList != null)
        {
            commandList.Hide();
        }
    }

    public Ixrelin.Battle.BattleActor TargetPlayerActor
    {
        get
        {
            return targetPlayerActor;
        }
    }

    public void PlayDamageAnimation()
    {
        TweenPosition tp = GetComponent<TweenPosition>();
        if(tp != null) {
            // Rewinding first makes every hit replay the tween from its start, even if one is
            // still running.
            tp.ResetToBeginning();
            tp.PlayForward();
        }
    }
}
