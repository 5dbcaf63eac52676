/*
 * Displays one raid party command as icons and labels, with a move tween and a chain counter. Show
 * picks the sprites and labels for the command type and sets the step to Show. Update moves Show
 * to Idle once any TweenPosition has stopped, and moves Hide to None by zeroing the scale. While
 * the step is not None, Update polls the party's chain count for the current type and element and
 * refreshes the counter only when it changes. Clear resets the values to -1 and hides the command
 * at once.
 */
using UnityEngine;

using Ixrelin.Battle;
using Ixrelin.Gui;
using Params = Ixrelin.Party.PartyCommonSaveData.PartyCommandType;
using Api_Db = Ixrelin.Db.Api;

public class GuiRaidBattleCommand : MonoBehaviour
{
	//--------------------------------------------------------------------------------------------------
	//						外部に公開している enum / class
	//--------------------------------------------------------------------------------------------------
	public enum Step
	{
		/// <summary>
		/// None is hidden and not polled. Show waits for the entry tween to finish. Idle is shown
		/// and settled. Hide waits for the exit tween before zeroing the scale.
		/// </summary>
		None,
		Show,
		Idle,
		Hide,
	}

	//--------------------------------------------------------------------------------------------------
	//						外部に公開しているフィールド
	//--------------------------------------------------------------------------------------------------
	//	コマンド関係.
	public UISprite commandIconSprite;
	public UILabel chainCountLabel;
	public UISprite subIconSprite;
	public UILabel decideLabel;
	public string decideText;
	public UILabel turnLabel;
	public UISprite lightIconSprite;

	public UILabel targetLabel;
	/// <summary>
	/// Indexed by Show's target argument. An index past the end, or an empty name, hides the target
	/// label.
	/// </summary>
	public string[] targetNameList = new string[0];
	public string attackCommandIcon;

	public string attackSubIcon;

	/// <summary>
	/// Indexed by element + 1, so 8 entries cover elements -1 to 6. For example, element 2 uses
	/// index 3.
	/// </summary>
	public string[] abilityElementIcon = new string[8];
	public string abilityCommandIcon;

	public string jobAbilityCommandIcon;
	public string jobAbilitySubIcon;

	/// <summary>
	/// Indexed the same way as abilityElementIcon.
	/// </summary>
	public string[] elementDriveElementIcon = new string[8];
	public string elementDriveCommandIcon;

	public string decideCommandIcon;

	//	プライベート.
	private int commandType;
	private int commandElement;
	private int chainCount;
	private Step step = Step.None;

	//--------------------------------------------------------------------------------------------------
	//						外部に公開しているプロパティ
	//--------------------------------------------------------------------------------------------------
	public int CommandType { get{ return commandType; } }
	public int CommandElement { get{ return commandElement; } }
	public int ChainCount
	{
		get
		{
			return chainCount;
		}
		set
		{
			// Setting the property runs the label logic. Clear writes the field directly, so the
			// label is untouched there.
			chainCount = value;
			if ( chainCountLabel != null )
			{
				// The counter shows only for chains above 1. A value of 1 hides it, and 3 shows
				// "3" and restarts the fade-in from the beginning.
				if( 1 < chainCount )
				{
					//	表示に切り替える.
					chainCountLabel.enabled = true;
					chainCountLabel.text = chainCount.ToString();

					// 表示アルファアニメーションを再生.
					TweenAlpha alpha = chainCountLabel.GetComponent<TweenAlpha>();
					if ( alpha != null )
					{
						alpha.ResetToBeginning();
						alpha.tweenFactor = 0;
						alpha.PlayForward();
					}
				}else{
					//	非表示に切り替える.
					chainCountLabel.enabled = false;
				}
			}
		}
	}

	public bool Moving
	{
		get
		{
			TweenPosition pos = GetComponent<TweenPosition>();
			// Counts as moving while a TweenPosition exists and is enabled. Update and MoveTo use
			// the same enabled check to mean the tween is still running.
			return ( pos != null && pos.enabled );
		}
	}

	public bool Focused
	{
		get
		{
			return ( lightIconSprite != null && lightIconSprite.enabled );
		}
		set
		{
			if( lightIconSprite != null )
			{
				// The sprite stays enabled, and focus is shown through its scale of one or zero.
				lightIconSprite.enabled = true;
				lightIconSprite.transform.localScale = (value ? Vector3.one : Vector3.zero);
			}
		}
	}

	public Step CurrentStep { get { return step; } }

	//--------------------------------------------------------------------------------------------------
	//						外部に公開しているメソッド
	//--------------------------------------------------------------------------------------------------
	//! コマンドを表示.
	public void Show( int type, int element, int target, int chain, Vector3 from, Vector3 to )
	{
		// Sets up the content first, then moves from from to to over 0.2 seconds, adding a
		// TweenPosition if the object has none.
		Show( type, element, target, chain );

		// 移動アニメーションを再生.
		TweenPosition tween = GetComponent<TweenPosition>();
		if ( tween == null )
		{
			tween = gameObject.AddComponent<TweenPosition>();
		}
		tween.to = to;
		tween.from = from;
		// Resetting and setting the factor to 0 restart the tween even if one was partway through.
		tween.ResetToBeginning();
		tween.duration = 0.2f;
		tween.tweenFactor = 0;
		tween.PlayForward();
	}

	//! コマンドを表示.
	public void Show( int type, int element, int target, int chain )
	{
		gameObject.SetActive( true );
		transform.localScale = Vector3.one;
		commandType = type;
		commandElement = element;

		// The int type is cast to the party command enum, and any value not listed falls into
		// default.
		switch ( (Params)commandType )
		{
		case Params.NORMAL_ATTACK:
			if ( commandIconSprite != null ) {
				commandIconSprite.spriteName = attackCommandIcon;
				commandIconSprite.enabled = true;
				commandIconSprite.transform.localRotation = Quaternion.identity;
				commandIconSprite.transform.localScale = Vector3.one;
			}
			if ( subIconSprite != null ) {
				subIconSprite.spriteName = attackSubIcon;
				subIconSprite.enabled = true;
				subIconSprite.transform.localScale = Vector3.one;
			}
			if ( decideLabel != null ) {
				decideLabel.transform.localScale = Vector3.zero;
			}
			if ( turnLabel != null ) {
				turnLabel.transform.localScale = Vector3.zero;
			}
			if ( targetLabel != null ) {
				// For example, with three names, target 3 hides the label by scaling it to zero.
				if ( target < targetNameList.Length && !string.IsNullOrEmpty( targetNameList[target] ) )
				{
					targetLabel.enabled = true;
					targetLabel.text = targetNameList[target];
					targetLabel.transform.localScale = Vector3.one;
				}else{
					targetLabel.transform.localScale = Vector3.zero;
				}
			}
			break;
		case Params.CARD_ABLITY:
			if ( commandIconSprite != null ) {
				commandIconSprite.spriteName = abilityCommandIcon;
				commandIconSprite.enabled = true;
				commandIconSprite.transform.localRotation = Quaternion.identity;
				commandIconSprite.transform.localScale = Vector3.one;
			}
			if ( subIconSprite != null ) {
				subIconSprite.spriteName = abilityElementIcon[ element + 1 ];//+1してindex補正.
				subIconSprite.enabled = true;
				subIconSprite.transform.localScale = Vector3.one;
			}
			if ( decideLabel != null ) {
				decideLabel.transform.localScale = Vector3.zero;
			}
			if ( turnLabel != null ) {
				turnLabel.transform.localScale = Vector3.zero;
			}

			if ( targetLabel != null ) {
				// カース属性以外で有効なターゲットが指定されていたら表示する.
				if ( 6 != element && target < targetNameList.Length && !string.IsNullOrEmpty( targetNameList[target] ) ) {
					targetLabel.enabled = true;
					targetLabel.text = targetNameList[target];
					targetLabel.transform.localScale = Vector3.one;
				//	ターゲット指定できない属性か、ターゲット指定されていないなら非表示.
				}else{
					targetLabel.transform.localScale = Vector3.zero;
				}
			}
			break;
		case Params.JOB_ABLITY:
			if ( commandIconSprite != null ) {
				commandIconSprite.spriteName = jobAbilityCommandIcon;
				commandIconSprite.enabled = true;
				commandIconSprite.transform.localRotation = Quaternion.identity;
				commandIconSprite.transform.localScale = Vector3.one;
			}
			if ( subIconSprite != null ) {
				subIconSprite.spriteName = jobAbilitySubIcon;
				subIconSprite.enabled = true;
				subIconSprite.transform.localScale = Vector3.one;
			}
			if ( decideLabel != null ) {
				decideLabel.transform.localScale = Vector3.zero;
			}
			if ( turnLabel != null ) {
				turnLabel.transform.localScale = Vector3.zero;
			}
			if ( targetLabel != null ) {
				if ( target < targetNameList.Length && !string.IsNullOrEmpty( targetNameList[target] ) )
				{
					targetLabel.enabled = true;
					targetLabel.text = targetNameList[target];
					targetLabel.transform.localScale = Vector3.one;
				}else{
					targetLabel.transform.localScale = Vector3.zero;
				}
			}
			break;
		case Params.ELEMENT_RECAST:
			// エレメント・リキャスト
			if ( commandIconSprite != null ) {
				commandIconSprite.spriteName = elementDriveCommandIcon;
				commandIconSprite.enabled = true;
				commandIconSprite.transform.localRotation = Quaternion.identity;
				commandIconSprite.transform.localScale = Vector3.one;
			}
			if ( subIconSprite != null ) {
				subIconSprite.spriteName = elementDriveElementIcon[ element + 1 ];//+1してindex補正.
				subIconSprite.enabled = true;
				subIconSprite.transform.localScale = Vector3.one;
			}
			if ( decideLabel != null ) {
				decideLabel.transform.localScale = Vector3.zero;
			}
			if ( turnLabel != null ) {
				turnLabel.transform.localScale = Vector3.zero;
			}
			if ( targetLabel != null ) {
				targetLabel.transform.localScale = Vector3.zero;
			}
			break;
		case Params.DECIDE1:
		case Params.DECIDE2:
		case Params.DECIDE3:
		case Params.DECIDE4:
			if ( commandIconSprite != null ) {
				commandIconSprite.spriteName = decideCommandIcon;
				commandIconSprite.enabled = true;
				// The decide icon is mirrored about the Y axis when the main menu switch is on.
				commandIconSprite.transform.localRotation = Api_Db.GetMainMenuSwitch() ? Quaternion.Euler(0,180,0) : Quaternion.identity;
				commandIconSprite.transform.localScale = Vector3.one;
			}
			if ( subIconSprite != null ) {
				subIconSprite.transform.localScale = Vector3.zero;
			}
			if ( decideLabel != null ) {
				decideLabel.enabled = true;
				decideLabel.transform.localScale = Vector3.one;
			}
			if ( turnLabel != null ) {
				// The turn number is commandType - 7 + 1. For example, a type value of 8 shows
				// "2".
				turnLabel.text = ((commandType - 7) + 1).ToString();
				turnLabel.enabled = true;
				turnLabel.transform.localScale = Vector3.one;
			}
			if ( targetLabel != null ) {
				targetLabel.transform.localScale = Vector3.zero;
			}
			break;
		default:
			// Unknown types are logged and the object is deactivated, but the code below still
			// sets the chain count and step.
			Ixrelin.Debug.Api.ConsoleLogWarning( "サポートされていないコマンドタイプ'" + commandType + "'です" );
			gameObject.SetActive( false );
			break;
		}

		// Goes through the setter so that the counter label is refreshed.
		ChainCount = chain;

		if ( lightIconSprite != null ) {
			// Each Show starts unfocused by collapsing the light icon.
			lightIconSprite.transform.localScale = Vector3.zero;
		}

		step = Step.Show;
	}

	//! 移動.
	public void MoveTo( Vector3 to )
	{
		TweenPosition tween = GetComponent<TweenPosition>();
		if ( tween == null )
		{
			tween = gameObject.AddComponent<TweenPosition>();
		}
		// The target is always updated. A running tween keeps going and ends at the new target;
		// otherwise a fresh 0.2-second move starts from the current position.
		tween.to = to;
		if ( !tween.enabled )
		{
			tween.from = transform.localPosition;
			tween.ResetToBeginning();
			tween.duration = 0.2f;
			tween.tweenFactor = 0;
			tween.PlayForward();
		}
	}

	//! コマンドを非表示.
	public void Hide()
	{
		// Only flags the step, and Update zeroes the scale once the position tween stops. A
		// command already at None stays None.
		if ( step != Step.None )
		{
			step = Step.Hide;
		}
	}

	//! コマンドを非表示.
	public void Hide( Vector3 from, Vector3 to )
	{
		// The 0.5-second exit tween plays regardless. If the step was None, nothing zeroes the
		// scale when it ends.
		Hide();

		// 移動アニメーションを再生.
		TweenPosition tween = GetComponent<TweenPosition>();
		if ( tween == null )
		{
			tween = gameObject.AddComponent<TweenPosition>();
		}
		tween.to = to;
		tween.from = from;
		tween.ResetToBeginning();
		tween.duration = 0.5f;
		tween.tweenFactor = 0;
		tween.PlayForward();
	}

	//! コマンドをクリア.
	public void Clear()
	{
		// Writes the fields directly, bypassing the ChainCount setter. Unlike Hide, the scale goes
		// to zero at once and any tween is stopped.
		commandType = -1;
		commandElement = -1;
		chainCount = -1;
		transform.localScale = Vector3.zero;
		step = Step.None;

		TweenPosition tween = GetComponent<TweenPosition>();
		if ( tween != null )
		{
			tween.enabled = false;
		}
	}

	//--------------------------------------------------------------------------------------------------
	//						プライベートメソッド
	//--------------------------------------------------------------------------------------------------
	private void Awake()
	{
		// 表示文字列を設定.
		if ( decideLabel != null ) {
			// The decide label's text is set once from the localized text key.
			Util.SetText( decideLabel, Util.GetGuiText( decideText ) );
		}
	}

	private void OnDisable()
	{
		// Stopping the tween on disable makes Moving false afterwards. A later MoveTo then starts
		// a fresh tween instead of only changing the target.
		TweenPosition tween = GetComponent<TweenPosition>();
		if ( tween != null )
		{
			tween.enabled = false;
		}
	}

	private void Update()
	{
		// 開始・終了時の処理.
		switch ( step )
		{
			case Step.None:
				break;
			case Step.Show:
				TweenPosition tweenStart = GetComponent<TweenPosition>();
				// With no tween, or a finished one, the command is settled and becomes Idle.
				if ( tweenStart == null || !tweenStart.enabled )
				{
					step = Step.Idle;
				}
				break;
			case Step.Idle:
				break;
			case Step.Hide:
				TweenPosition tweenEnd = GetComponent<TweenPosition>();
				if ( tweenEnd == null || !tweenEnd.enabled )
				{
					transform.localScale = Vector3.zero;
					step = Step.None;
				}
				break;
		}

		// パーティーの連携状況を随時チェック.
		if( step != Step.None )
		{
			// Polled every frame. Comparing first means the setter and its fade animation run only
			// when the count changes.
			int chain = Ixrelin.Party.Api.GetChainCommand( CommandType, CommandElement );
			if( chain != ChainCount)
			{
				ChainCount = chain;
			}
		}
	}
}
