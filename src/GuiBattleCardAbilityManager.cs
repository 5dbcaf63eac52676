/*
 * Builds one battle card for each slot object and forwards per-card updates to it by index. Awake
 * loads the shared card prefab and places one instance under each slot. Show then hands each card
 * its AbilityButtonInfo, and the setters pass counts, flips and awakening display to a single
 * card. Indices at or above the array length are ignored, as are slots whose card was not created.
 */
using UnityEngine;
using Ixrelin.Common;
using Ixrelin.Gui;


/// <summary>
/// 全員のカードの管理
/// </summary>
public class GuiBattleCardAbilityManager : MonoBehaviour {

	public GameObject[] cardObjects;

	private GuiBattleCardAbility[] cardAbilities;

	public float maxOpenCardDelay = 0.15f;
	
	public float maxCloseCardDelay = 0.15f;

	private void Awake() {

		if( ( this.cardObjects != null ) && ( this.cardObjects.Length > 0 ) ) {

			// The array is sized before the prefab check, so slots stay null when the prefab or an
			// instance is missing; later methods skip those slots.
			this.cardAbilities = new GuiBattleCardAbility[this.cardObjects.Length];

			GameObject goPrefab = Ixrelin.Gui.Api.GetResource( GuiManager.ResourcePack.ResidentPack, "g_BattleCard" );
			if( goPrefab != null ) {
				for( int i = 0; i < this.cardObjects.Length; ++i ) {
					
					GameObject goInstance = Ixrelin.Gui.Api.Instantiate( goPrefab );
					if( goInstance != null ) {
						goInstance.name = "__BattleCard";
						// Passing false keeps the prefab's local pose relative to the slot.
						goInstance.transform.SetParent( this.cardObjects[i].transform, false );
						
						this.cardAbilities[i] = goInstance.GetComponent<GuiBattleCardAbility>();
					}
				}
			}
			else {
				Ixrelin.Gui.Util.ConsoleLogError( !MainLoop.IsTTY() ? string.Empty : MainLoop.IsTTY() ? string.Empty : "resource is not found" );
			}
		}
	}

	/// <summary>
	/// カードを表示する
	/// </summary>
	/// <param name="buttonInfo"></param>
	public void Show( GuiBattleMenu.AbilityButtonInfo[] buttonInfo ) {

		this.gameObject.SetActive( true );

		// Stops at the shorter of the two arrays; cards beyond the given info keep their current
		// state.
		for( int i = 0; ( i < this.cardAbilities.Length ) && ( i < buttonInfo.Length ); ++i ) {

			GuiBattleCardAbility card = this.cardAbilities[i];
			if( card == null ) {
				continue;
			}
			GuiBattleMenu.AbilityButtonInfo info = buttonInfo[i];
			// An entry with an empty icon name hides that slot's card.
			if( !string.IsNullOrEmpty( info.cardIconName ) ) {
				card.Show( i, info );
				// Show resets the turn count to 0, which hides the turn label, and re-enables
				// clicks in case a pause left them off.
				card.TurnCount = 0;
				card.UIEnabled = true;
			}
			else {
				card.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// カードを縮ませる
	/// </summary>
	public void MoveOut() {

	}

	/// <summary>
	/// カードを伸ばす
	/// </summary>
	public void MoveIn() {

	}

	/// <summary>
	/// カードの表示/非表示を設定する
	/// </summary>
	/// <param name="index"></param>
	/// <param name="enable"></param>
	public void SetCardAbilityActive( int index, bool enable ) {

		if( ( index < this.cardAbilities.Length ) && ( this.cardAbilities[index] != null ) ) {
			if( enable ) {
				// The random delay scaled by the maximum makes the cards flip at staggered times.
				this.cardAbilities[index].StartActive( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * this.maxOpenCardDelay );
			}
			else {
				this.cardAbilities[index].StartPassive( Ixrelin.Common.Random.GetInstance().GetSingleFloat() * this.maxCloseCardDelay );
			}
		}
	}

	/// <summary>
	/// カードのエレメントのカウントを設定する
	/// </summary>
	/// <param name="index"></param>
	/// <param name="currentCount"></param>
	public void SetCardAbilityElementCount( int index, int currentCount ) {

		if( ( index < this.cardAbilities.Length ) && ( this.cardAbilities[index] != null ) ) {
			this.cardAbilities[index].CurrentCostElementCount = currentCount;
		}
	}

	/// <summary>
	/// カードのターンカウントを設定する
	/// </summary>
	/// <param name="index"></param>
	/// <param name="turnCount"></param>
	public void SetCardAbilityTurnCount( int index, int turnCount ) {

		if( ( index < this.cardAbilities.Length ) && ( this.cardAbilities[index] != null ) ) {
			this.cardAbilities[index].TurnCount = turnCount;
		}
	}

	/// <summary>
	/// カードの目覚を設定する
	/// </summary>
	/// <param name="index"></param>
	/// <param name="show"></param>
	public void ShowCardAwakeAbility( int index, bool show ) {
		
		if( ( index < this.cardAbilities.Length ) && ( this.cardAbilities[index] != null ) ) {
			this.cardAbilities[index].ShowAwakeAbility( show, true );
		}
	}

	/// <summary>
	/// 現在設定されている全てのカード
	/// </summary>
	public GuiBattleCardAbility[] CardAbilities {
		get { return this.cardAbilities; }
	}
}
