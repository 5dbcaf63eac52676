/*
 * Drives the battle status panel: a score, or the remaining time in party mode, plus a current/max
 * battle-step counter. In normal mode OnUpdateProduct polls the total score. When it changes, the
 * panel starts a timed blend from the value on screen to the new total, shows a score-up effect
 * with the difference, and counts the timer down. DisplayScore reads the blend through _ratio
 * while the timer runs. In party mode the score label instead shows mm:ss left, computed from the
 * server time and the party's battle start and base time. _UpdateInfo writes a label only when its
 * value differs from the cached last* fields, and re-applies the title when party mode toggles.
 */
using System;
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Gui;

public class GuiBattleStatus : GuiProduct
{
    UILabel _scoreLabel;
    UILabel _battleCountLabel;
    /// <summary>
    /// Blend length in seconds; the 1.0 initial value is replaced in OnAwakeProduct by the resident
    /// "BattleScoreBlendTime" setting, with 0.5 as its fallback.
    /// </summary>
    float	_endTimer = 1.0f;

    int _blendStart;
    int _blendEnd;
    float		_ratio;

    int _currentBattleScore;
    int _targetBattleScore;

    PreciseTime _timer;

    bool isPartyMode;
    UnityEngine.GameObject scoreUpObject;

    UInt64 lastTime;

    /// <summary>
    /// The -1 starting values differ from any real step or score at the start, so the first
    /// _UpdateInfo call writes both labels.
    /// </summary>
    int lastCurrentStep = -1;
    int lastMaxStep = -1;
    int lastDisplayScore = -1;

    public GuiBattleStatus():base()
    {
    }

    protected override void OnAwakeProduct()
    {
        base.OnAwakeProduct();
        SetHideDestroy(true);

		_endTimer = Ixrelin.Field.Api.GetResidentFloat("BattleScoreBlendTime", 0.5f);

		float width = Util.GetFullHDSize().x;
		float width2 = Util.GetScreenSize().x;

		float x = (width2 - width) / 2;

		Vector3 pos = new Vector3(x, 0, 0);
		gameObject.transform.localPosition -= pos;

        GameObject obj = GetLayoutControl("UniqueName_22_22");

		isPartyMode = Ixrelin.App.Api.IsPartyMode();

		SetTitleLabel(isPartyMode);

        _scoreLabel = Util.GetComponent<UILabel>(obj, "Label_Score", false);
        _battleCountLabel = Util.GetComponent<UILabel>(obj, "Label_Battle", false);

        _currentBattleScore = Ixrelin.Battle.Api.GetMissionCount(MissionCountType.ScoreTotal);
        // Starting target equal to current means score earned before this panel existed shows at
        // once, with no blend or score-up effect.
        _targetBattleScore = _currentBattleScore;

        _UpdateInfo();
    }

    public int DisplayScore
    {
        get
        {
            int displayScore = _currentBattleScore;
            if (_timer.Get() > 0)
            {
                // Adding 0.5 before the int cast rounds to nearest for non-negative scores; e.g.
                // blending 100 to 250 at _ratio 0.5 gives 175.
                displayScore = (int)(Mathf.Lerp(_blendStart, _blendEnd, _ratio) + 0.5f);
            }
            return displayScore;
        }
    }

    void _UpdateInfo()
    {
		if (isPartyMode != Ixrelin.App.Api.IsPartyMode()){
			isPartyMode = Ixrelin.App.Api.IsPartyMode();
			SetTitleLabel(isPartyMode);

		}
		if (isPartyMode){

			UInt64 beginTime = Ixrelin.Party.Api.GetBeginBattleTime();
			UInt64 realtime = Ixrelin.Db.Api.GetRealtimeFromServer();
			UInt64 limitSec = Ixrelin.Party.Api.GetBaseBattleTime();
			// Elapsed time is capped at the limit, so the remainder reaches 0 rather than
			// wrapping; e.g. limit 300 and 125 s elapsed leave 175, shown as "02:55".
			UInt64 elapsedTime = Math.Min(realtime - beginTime, limitSec);
			UInt64 currentBattleTime = Math.Min(Math.Max(limitSec - elapsedTime, 0), limitSec);

            if (currentBattleTime != lastTime)
            {
                var builder = new System.Text.StringBuilder();
                // Minutes are not wrapped into hours, so 3600 seconds displays as "60:00".
                builder.AppendFormat("{0:00}", currentBattleTime / 60);
                builder.Append(":");
                builder.AppendFormat("{0:00}", currentBattleTime % 60);
                _scoreLabel.text = builder.ToString();
                lastTime = currentBattleTime;
            }
        }
		else {
            var displayScore = DisplayScore;
            if (displayScore != lastDisplayScore)
            {
                Util.SetText(_scoreLabel, Util.GetGuiText(displayScore.ToString()), true);
                lastDisplayScore = displayScore;
            }
        }

        int currentStep = Ixrelin.Db.Api.GetBattleActionSequenceCurrentStep();
        int maxStep = Ixrelin.Db.Api.GetBattleActionSequenceMaxStep();
        if (currentStep != lastCurrentStep || maxStep != lastMaxStep)
        {
            // "$btl_info_17" is a format text filled with the current step and the max step in
            // that order.
            Util.SetText(_battleCountLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$btl_info_17").GetText(), currentStep, maxStep)), true);
            lastCurrentStep = currentStep;
            lastMaxStep = maxStep;
        }
    }
    protected override void OnUpdateProduct()
    {
        // Frame delta is read before the base update and later subtracted from the blend timer.
        PreciseTime delta = Ixrelin.App.Api.GetPreciseTime();
        
        base.OnUpdateProduct();

		if (!Ixrelin.App.Api.IsPartyMode()){
        _targetBattleScore = Ixrelin.Battle.Api.GetMissionCount(MissionCountType.ScoreTotal);
        if (_targetBattleScore != _currentBattleScore)
        {
            int addedScore = _targetBattleScore - _currentBattleScore;

            // Starting from DisplayScore rather than the old total lets a change arriving
            // mid-blend continue from the value already on screen instead of jumping.
            _blendStart = DisplayScore;
            _blendEnd = _targetBattleScore;
            _timer = new PreciseTime(_endTimer);

            _currentBattleScore = _targetBattleScore;

            //	スコア増加演出
            if (scoreUpObject == null)
            {
                // Created once on the first score change, then reused at a fixed local position
                // for every later increase.
                scoreUpObject = GuiBattleMenu.CreateBattleControl("g_BattleScoreUp", "__ScoreUp", transform);
                scoreUpObject.transform.localPosition = new Vector3(-540f, 845f, 0f);
            }

            if (scoreUpObject != null)
            {
                scoreUpObject.GetComponent<GuiBattleScoreUp>().Show(addedScore);
            }

        }

        if (_timer.GetSecond() > 0)
        {
            // t goes from 0 to 1 as the timer runs down; e.g. a 0.5 s blend with 0.2 s left gives
            // t = 0.6 before the FastInSlowOut curve maps it to _ratio.
            float t = _timer.GetSecond() / _endTimer;
            t = 1 - t;
            _ratio = Ixrelin.Field.Api.GetCurveValue(Ixrelin.Field.Api.CurveType.FastInSlowOut, t);
            _timer -= delta;
            if (_timer.GetSecond() <= 0)
            {
                // Clamping to exactly zero ends the blend, so DisplayScore falls back to
                // _currentBattleScore.
                _timer = new PreciseTime(0);
            }
        }
    }

        _UpdateInfo();
    }

    // バトル回数表示ラベルの取得
    public UILabel BattleCountLabel {
        get {
            return _battleCountLabel;
        }
    }

    /// <summary>
    /// Only Label_Title depends on the mode; Label_Title2 gets "$btl_info_16" in both modes.
    /// </summary>
    private void SetTitleLabel(bool isPartyMode)
    {
        UnityEngine.GameObject obj = GetLayoutControl("UniqueName_22_22");
        if (isPartyMode)
        {
            Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Title", false), Util.GetGuiText("$rbt_info_13"), true);
        }
        else
        {
            Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Title", false), Util.GetGuiText("$btl_info_15"), true);
        }
        
        Util.SetText(Util.GetComponent<UILabel>(obj, "Label_Title2", false), Util.GetGuiText("$btl_info_16"), true);
    }
}
