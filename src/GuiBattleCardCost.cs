/*
 * Shows a row of cost pips for one card; TotalCost is the number of pip sprites. Setting Cost
 * clamps it to that range and recolors the pips. Pips below the cost take the element color, using
 * its full-cost variant when every pip is filled, and the rest take the neutral color.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Common;


/// <summary>
/// カードコスト
/// </summary>
public class GuiBattleCardCost : MonoBehaviour {
	
	public UISprite[] costSprite;
	
	private ElementAttributeType elementType = ElementAttributeType.None;

	/// <summary>
	/// Starts at -1 so the first assignment, including 0, counts as a change and colors the pips.
	/// </summary>
	private int cost = -1;

	/// <summary>
	/// エレメント属性を設定/取得する
	/// </summary>
	public ElementAttributeType Element {
		get { return this.elementType; }
		// Changing the element does not recolor; the new color shows on the next Cost change or
		// UpdateCostColor call.
		set { this.elementType = value; }
	}

	/// <summary>
	/// 現在のコストを設定する
	/// </summary>
	public int Cost {
		set {
			if( this.cost != value ) {
				// The change check runs before clamping: with 5 pips, setting 7 stores 5, and a
				// later 8 recolors again even though the stored value is the same.
				this.cost = Mathf.Clamp( value, 0, this.TotalCost );
				this.UpdateCostColor();
			}
		}
	}

	/// <summary>
	/// 最大のコストを取得する
	/// </summary>
	public int TotalCost {
		get { return (this.costSprite != null) ? this.costSprite.Length : 0; }
	}

	/// <summary>
	/// コストの状態によって色を変える
	/// </summary>
	public void UpdateCostColor() {

		int totalCost = this.TotalCost;
		// Full is also true when there are no pips and the cost is 0.
		bool max = ( this.cost == totalCost );
		Color currentCostColor = GuiBattleMenu.GetElementColor( this.elementType, max );
		Color normalCostColor = GuiBattleMenu.GetNormalElementColor( ElementAttributeType.None );
		for( int i = 0; i < this.cost; ++i ) {
			if( this.costSprite[i] != null ) {
				this.costSprite[i].color = currentCostColor;
			}
		}
		for( int i = this.cost; i < totalCost; ++i ) {
			if( this.costSprite[i] != null ) {
				this.costSprite[i].color = normalCostColor;
			}
		}
	}

}
