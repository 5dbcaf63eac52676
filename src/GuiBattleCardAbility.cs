/*
 * Drives one ability card in the battle menu. It fills sprites, labels and cost pips from an
 * AbilityButtonInfo, turns the card face up or face down with tweens, and asks the battle to use
 * the ability when an enabled, face-up card is clicked. Show, Hide, StartActive, StartPassive and
 * the Pause/Pad methods each start a tween and set currentStatus; Update then polls that tween
 * every frame and moves the status on. Show goes to Loop, Hide ends by deactivating the object,
 * and a flip returns to None. Whatever face is shown, the card is drawn lit only when the current
 * cost count equals a nonzero total.
 */
using UnityEngine;
using System;
using Ixrelin.Battle;
using Ixrelin.Common;
using Ixrelin.Effect;
using Ixrelin.Gui;


public class GuiBattleCardAbility : MonoBehaviour {

	public GameObject cardButtonObject;
	
	public UISprite cardActiveSprite;
	
	public UISprite cardBodySprite;
	
	public GuiQuadColorSprite cardFrameSprite;

	public UISprite cardElementSprite;

	public UILabel abilityNameLabel;

	public UILabel turnCountLabel;

	public GuiBattleDamageTargetIcon damageTargetIcon;

	public GuiBattleAwakeAbility awakeAbility;
	
	public GuiBattleCardCost[] cardCost;

	/// <summary>
	/// The cardCost entry whose TotalCost equals totalCostElementCount, picked in
	/// UpdateTotalCostElementCount; while it is null, no pips are updated.
	/// </summary>
	private GuiBattleCardCost currentCardCost;
	
	public const int MIN_COST_ELEMENT_COUNT = 0;
	
	public const int MAX_COST_ELEMENT_COUNT = 9;

	private string originalAbilityName = null;
	
	private int cardIndex = 0;
	
	private int cardClass = 1;

	private ElementAttributeType cardElementType = ElementAttributeType.None;
	
	private ElementAttributeType costElementType = ElementAttributeType.None;

	private int currentCostElementCount = 0;

	private int totalCostElementCount = 0;

	/// <summary>
	/// Starts at -1 so the first assignment of 0, made by the manager's Show, counts as a change
	/// and hides the turn label.
	/// </summary>
	private int turnCount = -1;

	/// <summary>
	/// Gates clicks, and decides whether StartActive and StartPassive play a tween or only flip the
	/// flag; the Pause and Pad methods clear it and restore it.
	/// </summary>
	private bool uiEnabled = true;

	/// <summary>
	/// The logical face-up flag. It changes even while the UI is disabled, so it stays in step with
	/// game state when no tween plays.
	/// </summary>
	private bool active = false;

	private static Color activeCardColor = new Color( 1f, 1f, 1f, 1f );

	private static Color passiveCardColor = new Color( 0.3137255f, 0.3137255f, 0.3137255f, 1f );

	private int cardAttribute = 0;

	/// <summary>
	/// Added to every widget depth by PauseAcitve and subtracted by PausePassive, so the calls must
	/// pair: a depth of 10 becomes 610 and then 10 again.
	/// </summary>
	public int pauseDepthOffset = 600;

	private GuiBattleTweenList allTweeners = null;
	
	/// <summary>
	/// Captured once in Awake, inactive children included; widgets added later are not shifted by
	/// the pause depth offset.
	/// </summary>
	private UIWidget[] allWidgets = null;
	
	private enum Status {
		None,
		
		Show,
		
		Loop,
		
		Hide,

		ToActive,

		ToPassive,
	}


	private Status currentStatus = Status.None;

	private void Awake() {
		
		// Both lists are built here, so tween and depth calls made before Awake would hit null.
		this.allTweeners = new GuiBattleTweenList( gameObject, true, false );
		this.allWidgets = this.gameObject.GetComponentsInChildren<UIWidget>( true );

		// With the total still 0, this shows only cost children whose TotalCost is 0 and dims the
		// card, because a total of 0 never counts as full.
		this.UpdateTotalCostElementCount();

		// When IsGDCMode reports true outside portrait, every child widget is disabled, and a bare
		// UIWidget the size of the body sprite is added to the button object.
		if( Ixrelin.App.Api.IsGDCMode() && Screen.orientation != ScreenOrientation.Portrait ) {
			Array.ForEach(
				this.gameObject.GetComponentsInChildren<UIWidget>( true ),
				( widget ) => { widget.enabled = false; } );

			var coll = this.cardButtonObject.AddComponent<UIWidget>();
			coll.width = this.cardBodySprite.width;
			coll.height = this.cardBodySprite.height;
		}
	}

	/// <summary>
	/// The name as received in the info, before GetGuiText; AbilityName returns the label's
	/// converted text instead.
	/// </summary>
	public string OriginalAbilityName {
		get { return this.originalAbilityName; }
	}

	/// <summary>
	/// カードを表にします。
	/// </summary>
	public void StartActive( float delay ) {
		// Does nothing if the card is already face up. With UI enabled it shows the name label,
		// recomputes the cost color and plays ToActive after the delay; otherwise only the flag
		// changes.
		if( !this.active ) {
			if( this.UIEnabled ) {
				if( this.abilityNameLabel != null ) {
					this.abilityNameLabel.transform.localScale = Vector3.one;
				}
				// Turning face up does not light the card by itself; the color still follows the
				// cost, so a card with partial cost stays dimmed.
				this.UpdateCurrentCostElementCount();
				this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.ToActive, delay, true );
				this.currentStatus = Status.ToActive;
			}

			this.active = true;
		}
	}
	
	/// <summary>
	/// カードを裏にします。
	/// </summary>
	public void StartPassive( float delay ) {
		// Mirror of StartActive: hides the name label and plays ToPassive, or only clears the flag
		// while the UI is disabled.
		if( this.active ) {
			if( this.UIEnabled ) {
				if( this.abilityNameLabel != null ) {
					this.abilityNameLabel.transform.localScale = Vector3.zero;
				}
				this.UpdateCurrentCostElementCount();
				this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.ToPassive, delay, true );
				this.currentStatus = Status.ToPassive;
			}

			this.active = false;
		}
	}

	/// <summary>
	/// カードを画面外へ遷移させ表にセットする
	/// </summary>
	public void PauseAcitve() {

		// Lifts every widget by pauseDepthOffset, hides the icon and label, forces the face-up
		// tween and full color when the card is face down, and blocks clicks. The active flag is
		// left alone so PausePassive can restore the earlier face.
		for( int i = 0; i < this.allWidgets.Length; ++i ) {
			this.allWidgets[i].depth += this.pauseDepthOffset;
		}

		this.damageTargetIcon.transform.localScale = Vector3.zero;
		this.abilityNameLabel.transform.localScale = Vector3.zero;

		if( !this.active ) {
			this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.ToActive, true, true );
			this.SetCardColor( true );
		}

		this.UIEnabled = false;
		
		this.currentStatus = Status.ToActive;
	}

	/// <summary>
	/// カードを画面外へ遷移させ裏にセットする
	/// </summary>
	public void PausePassive() {

		for( int i = 0; i < this.allWidgets.Length; ++i ) {
			this.allWidgets[i].depth -= this.pauseDepthOffset;
		}

		// The target icon comes back only when DamageTarget is nonzero.
		this.damageTargetIcon.transform.localScale = this.damageTargetIcon.DamageTarget != 0 ? Vector3.one : Vector3.zero;

		// A card that was face down before the pause is tweened back to passive; a face-up card
		// only gets its name label back.
		if( !this.active ) {
			this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.ToPassive, true, true );
		}
		else {
			this.abilityNameLabel.transform.localScale = Vector3.one;
		}
		// Recomputes the color from the cost, undoing the full color that PauseAcitve may have
		// forced.
		this.UpdateCurrentCostElementCount();

		this.UIEnabled = true;

		this.currentStatus = Status.ToPassive;
	}

	/// <summary>
	/// カードを画面外へ遷移させ表にセットする
	/// </summary>
	public void PadAcitve() {
		// Same as PauseAcitve, but widget depths are not changed; PadPassive is its counterpart.
		this.damageTargetIcon.transform.localScale = Vector3.zero;
		this.abilityNameLabel.transform.localScale = Vector3.zero;

		if( !this.active ) {
			this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.ToActive, true, true );
			this.SetCardColor( true );
		}

		this.UIEnabled = false;
		
		this.currentStatus = Status.ToActive;
	}
	
	/// <summary>
	/// カードを画面外へ遷移させ裏にセットする
	/// </summary>
	public void PadPassive() {

		this.damageTargetIcon.transform.localScale = this.damageTargetIcon.DamageTarget != 0 ? Vector3.one : Vector3.zero;

		if( !this.active ) {
			this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.ToPassive, true, true );
		}
		else {
			this.abilityNameLabel.transform.localScale = Vector3.one;
		}
		this.UpdateCurrentCostElementCount();

		this.UIEnabled = true;
		
		this.currentStatus = Status.ToPassive;
	}

	/// <summary>
	/// カード状態取得
	/// </summary>
	public bool Active {
		get { return this.active; }
		set {
			// Setting the current value does nothing; otherwise this forwards to StartActive or
			// StartPassive with a delay of -1.
			if( this.active != value ) {
				if( value ) {
					this.StartActive( -1 );
				}
				else {
					this.StartPassive( -1 );
				}
			}
		}
	}

	/// <summary>
	/// アビリティ名を取得する
	/// </summary>
	public string AbilityName {
		get { return this.abilityNameLabel != null ? this.abilityNameLabel.text : string.Empty ; }
	}

	/// <summary>
	/// ターンカウントを取得・設定する
	/// </summary>
	public int TurnCount {
		get { return this.turnCount; }
		set {
			// The label is visible only for positive counts. Text is written only while the label
			// is active in the hierarchy; if an inactive parent skips the write, setting the same
			// value again will not refresh it.
			if( this.turnCount != value ) {
				if( this.turnCountLabel != null ) {
					this.turnCountLabel.gameObject.SetActive( value > 0 );
					if( this.turnCountLabel.gameObject.activeInHierarchy ) {
						Ixrelin.Gui.Util.SetText( this.turnCountLabel, Ixrelin.Gui.Util.GetGuiText( value.ToString() ), true );
					}
				}
				this.turnCount = value;
			}
		}
	}

	/// <summary>
	/// カードの属性を取得する
	/// </summary>
	public ElementAttributeType CardElementType {
		get { return this.cardElementType; }
	}

	/// <summary>
	/// 目覚めのスキルのアイコンの表示の設定
	/// </summary>
	public void ShowAwakeAbility( bool show, bool showEffect ) {

		if( this.awakeAbility != null ) {
			if( show ) {
				this.awakeAbility.Show();
			}
			else {
				this.awakeAbility.Hide();
			}
		}

		// The effect and sound play only when both flags are true; UpdateCardAbility passes false,
		// so refreshing a card stays silent.
		if( show && showEffect ) {
			if( this.cardElementSprite != null ) {
				Ixrelin.Effect.Api.CreateMenuEffect( Ixrelin.Effect.Constants.MenuEffectResident.m_hirameki_001, this.cardElementSprite.gameObject, null, null );
			}
			
			Ixrelin.Gui.Api.PlaySE( "ResidentSnd", "system_se_hirameita", 1f, 0 );
		}
	}

	/// <summary>
	/// カードを表示する
	/// </summary>
	/// <param name="cardIndex"></param>
	public void Show( int cardIndex, GuiBattleMenu.AbilityButtonInfo info ) {
		
		this.gameObject.SetActive( true );
		this.cardIndex = cardIndex;

		this.UpdateCardAbility( info );
		// Sampling ToPassive at its end puts the card face down before the Show tween plays;
		// Update later switches to the Loop tween.
		this.allTweeners.Sample( (int)GuiBattleTweeners.CardAbilityTween.ToPassive, 1f );
		this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.Show, true, true );
		this.currentStatus = Status.Show;
	}

	/// <summary>
	/// 表示しているカードを更新する
	/// </summary>
	public void UpdateCardAbility( GuiBattleMenu.AbilityButtonInfo info ) {

		int cardId = GuiBattleMenu.GetCardId( info.cardIconName );
		// When the icon name yields -1, the body keeps whatever atlas the previous card left.
		if( cardId != -1 ) {

			UIAtlas atlas = GuiManager.Instance.cardManager.GetAtlas( cardId );
			Ixrelin.Gui.Util.SetAtlas( this.cardBodySprite, atlas );
		}

		this.cardElementType = info.cardElementType;
		if( this.cardElementSprite != null ) {
			this.cardElementSprite.spriteName = GuiBattleMenu.GetElementIconName( this.cardElementType );
		}
		
		this.costElementType = info.costElementType;
		this.totalCostElementCount = info.costElementTotalCount;
		if( this.cardCost != null ) {
			for( int i = 0; i < this.cardCost.Length; i++ ) {
				if( this.cardCost[i] != null ) {
					this.cardCost[i].Element = this.costElementType;
				}
			}
		}

		this.originalAbilityName = info.cardAbilityName;
		if( this.abilityNameLabel != null ) {
			Ixrelin.Gui.Util.SetText( this.abilityNameLabel, Ixrelin.Gui.Util.GetGuiText( this.originalAbilityName ), true );
		}

		if( this.damageTargetIcon != null ) {
			this.damageTargetIcon.DamageTarget = info.damageTarget;
		}

		if( ( this.abilityNameLabel != null ) ) {

			// The name is offset by half the icon width from the icon's x: with the icon at x 40
			// and width 30, a single-target card puts the label at 55, and any other target at 25.
			if( ( this.damageTargetIcon != null ) && ( this.damageTargetIcon.iconSprite != null ) ) {
				int offset = this.damageTargetIcon.iconSprite.width / 2;

				if( this.damageTargetIcon.DamageTarget == Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_SINGLE ) {
					this.abilityNameLabel.transform.localPosition =
						new Vector3(
							this.damageTargetIcon.transform.localPosition.x + offset,
							this.abilityNameLabel.transform.localPosition.y,
							this.abilityNameLabel.transform.localPosition.z);
				}
				else {
					this.abilityNameLabel.transform.localPosition =
						new Vector3(
							this.damageTargetIcon.transform.localPosition.x - offset,
							this.abilityNameLabel.transform.localPosition.y,
							this.abilityNameLabel.transform.localPosition.z);
				}
			}

			// A refreshed card is always face down with its label hidden; the caller must call
			// StartActive again.
			this.abilityNameLabel.transform.localScale = Vector3.zero;
		}
		this.active = false;

		this.cardClass = info.cardClass;
		if( this.cardFrameSprite != null ) {
			this.cardFrameSprite.spriteName = Ixrelin.Gui.Util.GetSpriteFrameName( this.cardClass );
		}

		// The current count is reset before the total is applied, so the final
		// UpdateTotalCostElementCount shows zero pips lit and a dimmed card.
		this.currentCostElementCount = 0;

		this.ShowAwakeAbility( info.awakeAbility, false );

		this.cardAttribute = info.cardAttribute;

		this.UpdateTotalCostElementCount();
	}

	/// <summary>
	/// カードを非表示にする
	/// </summary>
	public void Hide() {

		// Skipped when the object is already inactive, so the status does not become Hide for a
		// card that will never finish hiding.
		if( this.gameObject.activeSelf ) {
			this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.Hide, true, true );
			this.currentStatus = Status.Hide;
		}
	}
	
	/// <summary>
	/// カードが表示しているかを取得する
	/// </summary>
	public bool Shown {
		get {
			// True during Loop and during a flip tween. It is false during the entrance tween,
			// during Hide, and after a flip ends, because the status then returns to None.
			return ( this.gameObject.activeSelf )
			    && ( this.currentStatus == Status.Loop || this.currentStatus == Status.ToActive || this.currentStatus == Status.ToPassive  );
		}
	}

	/// <summary>
	/// カードのコスト属性を取得する
	/// </summary>
	public ElementAttributeType CostElementType {
		get { return this.costElementType; }
	}
	
	/// <summary>
	/// 現在のコストの数を設定する
	/// </summary>
	public int CurrentCostElementCount {
		get { return this.currentCostElementCount; }
		set {
			// Only a change is applied; setting the same count again does not refresh the pips or
			// color.
			if( this.currentCostElementCount != value ) {
				this.currentCostElementCount = value;
				this.UpdateCurrentCostElementCount();
			}
		}
	}

	/// <summary>
	/// コストの合計値を取得する
	/// </summary>
	public int TotalCostElementCount {
		get { return this.totalCostElementCount; }
	}

	/// <summary>
	/// カードのダメージ対象を取得する
	/// </summary>
	public Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE DamageTarget {
		get {
			if( this.damageTargetIcon != null ) {
				return this.damageTargetIcon.DamageTarget;
			}
			// With no icon assigned, the card reports a single target.
			return Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_SINGLE;
		}
	}

	/// <summary>
	/// カードのクラスを取得する
	/// </summary>
	public int CardClass {
		get { return this.cardClass; }
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update() {

		switch( this.currentStatus ) {
		case Status.None:
			break;
		case Status.Show:
			// Show is set by Show(); once its tween ends the card moves on to the loop tween.
			if( !this.allTweeners.IsPlaying( (int)GuiBattleTweeners.CardAbilityTween.Show ) ) {
				this.allTweeners.PlayForward( (int)GuiBattleTweeners.CardAbilityTween.Loop, true, true );
				this.currentStatus = Status.Loop;
			}
			break;
		case Status.Loop:
			break;
		case Status.Hide:
			if( !this.allTweeners.IsPlaying( (int)GuiBattleTweeners.CardAbilityTween.Hide ) ) {
				// Deactivating here stops this Update, so the status stays Hide until Show is
				// called again.
				this.gameObject.SetActive( false );
			}
			break;
		case Status.ToActive:
			if( !this.allTweeners.IsPlaying( (int)GuiBattleTweeners.CardAbilityTween.ToActive ) ) {
				// Returning to None, rather than Loop, also makes Shown report false.
				this.currentStatus = Status.None;
			}
			break;
		case Status.ToPassive:
			if( !this.allTweeners.IsPlaying( (int)GuiBattleTweeners.CardAbilityTween.ToPassive ) ) {
				this.currentStatus = Status.None;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// 現在のコストの数を更新する
	/// </summary>
	private void UpdateCurrentCostElementCount() {

		// Pushes the count to the selected pip row, then lights the card only when the cost is
		// full: with a total of 3, a count of 3 lights it and 2 dims it.
		if( ( this.cardCost != null ) && ( this.currentCardCost != null ) ) {
			this.currentCardCost.Cost = this.currentCostElementCount;
		}

		bool active = ( this.totalCostElementCount != 0 ) && ( this.currentCostElementCount == this.totalCostElementCount );
		this.SetCardColor( active );
	}

	/// <summary>
	/// コストの合計値を更新する
	/// </summary>
	private void UpdateTotalCostElementCount() {

		// Shows every child whose pip count equals the total and hides the rest. If several
		// children match, all stay visible but the last one becomes current.
		if( this.cardCost != null ) {

			this.currentCardCost = null;
			for( int i = 0; i < this.cardCost.Length; ++i ) {
				if( this.cardCost[i] != null ) {
					
					if( this.cardCost[i].TotalCost == this.totalCostElementCount ) {
						if( !this.cardCost[i].gameObject.activeSelf ) {
							this.cardCost[i].gameObject.SetActive( true );
						}
						this.currentCardCost = this.cardCost[i];
					}
					else {
						if( this.cardCost[i].gameObject.activeSelf ) {
							this.cardCost[i].gameObject.SetActive( false );
						}
					}
				}
			}
		}

		this.UpdateCurrentCostElementCount();
	}

	/// <summary>
	/// カードに対してのクリック可/不可を設定する
	/// </summary>
	public bool UIEnabled {
		get { return this.uiEnabled; }
		set { this.uiEnabled = value; }
	}

	/// <summary>
	/// カードがクリックされた時の処理
	/// </summary>
	/// <param name="target"></param>
	void OnClickAbility( GameObject target ) {

		// A click only acts on an enabled, face-up card, and it passes the index that Show stored.
		if( !this.UIEnabled ) {
			return;
		}

		if( !this.Active ) {
			return;
		}

		Ixrelin.Battle.Api.UseCardAbility( this.cardIndex );
		Ixrelin.Gui.Api.PlaySE( Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01, false );
	}

	/// <summary>
	/// カードの色を設定する
	/// </summary>
	/// <param name="active"></param>
	private void SetCardColor( bool active ) {

		if( this.cardActiveSprite != null ) {
			this.cardActiveSprite.enabled = active;
		}
		if( this.cardBodySprite != null ) {
			this.cardBodySprite.color = active ? activeCardColor : passiveCardColor;
		}
		if( this.cardFrameSprite != null ) {
			if( active ) {
				// In the lit state the frame is colored by the stored card attribute, cast to the
				// database's attribute type; in the dim state it takes the flat passive color.
				Ixrelin.Gui.Util.SetAbilityCardFrameColor( this.cardFrameSprite, (Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE)this.cardAttribute );
			}
			else {
				this.cardFrameSprite.SetColor( passiveCardColor );
			}
		}
	}
}
