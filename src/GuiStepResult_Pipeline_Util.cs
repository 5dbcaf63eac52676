/*
 * Small helpers shared by the result pipeline. They cover a tolerant float compare and trimmed
 * number text for multiplier labels, the coop test by region cost, and the looped count-up sound.
 * The rest are shortcuts that end or hide each part, star strings, a rounding lerp and the current
 * ranking products.
 */
using Ixrelin.Common;// PreciseTime
using Ixrelin.Gui;// Util
using UnityEngine;// Mathf

/// <summary>
/// 結果画面.
/// </summary>
public partial class GuiStepResult
{
	public static bool IsSameFloat( float a , float b )
	{
		// Equal within 0.001 inclusive: 1.0005 equals 1, but 1.002 does not.
		return !(Mathf.Abs(a-b) > 0.001f);
	}
	// .が存在する場合のみだが、末尾の0を削除.
	public static string NormalizeString( string str ){
		// Trailing zeros and then a trailing dot are removed, but only when a dot exists: 1.50
		// becomes 1.5, 2.00 becomes 2, and 100 is kept.
		if( str.Contains(".") ){
			for( int i = str.Length-1 ; i >= 0 ; i-- ){
				if( str[i] == '0' ){
					str = str.Remove(i);
				}else if( str[i] == '.' ){
					str = str.Remove(i);
					break;
				}
				else{
					break;
				}
			}
		}
		return str;
	}

	/// <summary>
	/// カード管理.
	/// </summary>
	private Ixrelin.Gui.CardManager CardManager
	{
		get{ return GuiManager.Instance.cardManager; }
	}

	/// <summary>
	/// Coopの地域か.
	/// </summary>
	private bool _IsCoop()
	{
		var region = Ixrelin.DataSheet.SheetData2.Find( Ixrelin.Db.Api.GetRegionName() );
		// A region costing 7 is the coop case; the region is looked up again on every call.
		return region.GetCost() == 7;
	}

	/// <summary>
	/// カウントアップSE.
	/// </summary>
	private void _PlayCountUpSe()
	{
		// Any running loop is stopped first, so at most one is tracked; _seId 0 means none is
		// playing.
		this._StopCountUpSe();
		this._seId = Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_countup_loop" , 1f, 0, 0, false, -1, 1f);
	}
	private void _StopCountUpSe()
	{
		if( 0 != this._seId ){
			Ixrelin.Sound.Api.StopSound( this._seId, 100 );
			this._seId = 0;
		}
	}

	/// <summary>
	/// 定型化を簡潔に.
	/// </summary>
	private void _EndShowRanking(){
		foreach( var it in GetRankingProduct() ){
			if( null != it ){
				it.ShowHideLayoutControl( false , false );
			}
		}
	}
	/// <summary>
	/// Putting the timer at its end makes the next _updateGilExpInfo show the full gil.
	/// </summary>
	private void _EndShowGil(){
		float ans1 = Ixrelin.Field.Api.GetResidentFloat( "RewardGilAnimTime" , 0.5f );
		this._gilTimer = new PreciseTime(ans1);
	}
	private void _EndShowExp(){
		var backup = Ixrelin.Db.Api.GetBackupReward();
		this._expTimer = this._expCountUpEndTimer;
		this._rewardExp = backup.temporarySaveData.rewardExperience; 
		foreach( var e in this._expList ){
			if( null != e ){
				e.SetEnd();
			}
		}
	}
	private void _EndShowGilExp(){
		GuiProduct engp = Util.GetProduct<GuiProduct>(this.GilExpObject);
		engp.ShowHideLayoutControl(false,false);
	}
	private GameObject GilExpObject{
		get{ return this._IsCoop() ? this._gilExpCoopObject : this._gilExpObject; }
	}

	private static string _GetValueToString( int val ){
		string ret = string.Empty;
		for( int i = 0 ; i < val ; i++ ){
			ret += "★";
		}
		return ret;
	}

	// 補間(UIでのFloatのバグ対策)
	private uint lerp( uint start , uint end , float ratio )
	{		return start + (uint)(((float)(end-start) * ratio) + 0.5f);	}

	private GuiProduct[] GetRankingProduct(){
		// The order is fixed: score, my-rank, neighbour before, neighbour after, all for the
		// current step. The ranking layout arrays must already exist.
		GuiProduct[] ret = new GuiProduct[4]{
			Util.GetProduct<GuiProduct>(this._rankingObjects[(int)this._rankingStep]),
			Util.GetProduct<GuiProduct>(this._rankingMyRankObjects[(int)this._rankingStep]),
			Util.GetProduct<GuiProduct>(this._rankingOuterPlayerObject[(int)this._rankingStep,0]),
			Util.GetProduct<GuiProduct>(this._rankingOuterPlayerObject[(int)this._rankingStep,1])
		};
		return ret;
	}
	
	/// <summary>
	/// ステータス
	/// </summary>
	private enum Depth : int
	{
		/// <summary>
		/// Sort depths passed to SetupSort and the tap collider; the title uses 23 directly.
		/// </summary>
		BaseGraySprite	= 23,
		Normal	= 30 ,
		PopUp	= 500 ,
		TapCollider = 520 ,
		Follow	= 540 ,	// フォローさせるかさせないか
	}

	/// <summary>
	/// アイテム表示の進行結果.
	/// </summary>
	private enum UpdateItemListOpenReturenType : int
	{
		/// <summary>
		/// Continue keeps waiting, Finish means the last item opened, and LoopEnd means a page is
		/// full with items left.
		/// </summary>
		Continue = 0,
		Finish,
		LoopEnd,
	}
}
