/*
 * Keeps one animated level gauge: a start level, a current exp value and a list of LevelUp bands,
 * each covering exp from startExp up to but not including endExp. CurrentLevel is startLevel plus
 * the index of the band holding currentExp, or the band count once past the last band, capped at
 * maxLevel. The owner fills the fields and calls Init once. It then moves currentExp or calls
 * SetEnd, and calls Update each frame to redraw and play the level-up sound. Finish switches back
 * on any objects Update hid.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Gui;
public partial class GuiStepResult
{
	/// <summary>
	/// レベル表示管理用のクラス
	/// レベル+Expの管理を行う、中継的な管理を行う
	/// </summary>
	private class LevelUpContainer
	{
		// 最大レベル、データシート等が無い場合は、999とか入れておいて平気だよ.
		public int maxLevel = 9999999;
		// 経験値の倍率
		public float expScale = 1.0f;

		//////////////////////////////////

		public enum LevelUpType : int
		{
			Card,
			Player,
			Stone,
		}

		/// <summary>
		/// Defaults to Card, the first value. _updateGilExpInfo matches Card containers to
		/// thumbnails in order and sends the Player one to the field menu.
		/// </summary>
		public LevelUpType type;

		// 開始のレベル
		public int startLevel;
		// 現在の経験値
		public int currentExp;
		// トータル開始値
		public int totalStartExp;
		// トータル終了値
		public int totalEndExp;


		// チェック用
		private int _oldLevel;

		// Exp上げ処理
		public List<LevelUp> expLevelUpList;

		// 表示非表示
		public GameObject[] activeObjects;

		// -- 表示系(ランタイムで作られるので、UniqueName見てない)--
		public UILabel levelNumLabel;
		public UILabel levelStrLabel;
		public UILabel levelMaxNumLabel;
		public UILabel levelMaxStrLabel;
		public UILabel nextNumLabel;
		public UILabel nextStrLabel;
		public UILabel levelUpLabel;
		public UISlider expSlider;
		public UISprite expOutlineSprite;
		// リバイバルのボーナス表示
		public UILabel expBonusLabel;



		/// <summary>
		/// 現在のレベル（ＵＩ上で表示されるレベルは、１からの加算なのです）
		/// </summary>
		public int CurrentLevel
		{
			get{
				// startLevel 3 with band index 2 gives level 5; the cap keeps the result at or
				// below maxLevel.
				int lv = this._ExpTableIndex + this.startLevel;

				if( lv > this.maxLevel )
				{
					lv = this.maxLevel;
				}
				return lv;
			}
		}
		/// <summary>
		/// 現在の経験値テーブルインデックス
		/// レベルは、-1の値で使うためのもの.
		/// </summary>
		private int _ExpTableIndex
		{
			get{
				// Returns the first band with startExp <= currentExp < endExp, or 0 when none
				// matches or the list is empty. Returns the band count when currentExp is at or
				// past the last band's end. With bands [0,100) and [100,250), exp 120 gives 1 and
				// exp 300 gives 2.
				int ret = 0;
				if( this.expLevelUpList != null  &&   0 < this.expLevelUpList.Count )
				{
					for( int i = 0 ; i < this.expLevelUpList.Count ; i++ )
					{
						
						if( this.expLevelUpList[i].startExp <= this.currentExp &&
							this.currentExp < this.expLevelUpList[i].endExp  )
						{
							ret = i;
							break;
						}
					}
					// 最大値を超えた場合は 今は無しだけど.
					if( this.currentExp >= this.expLevelUpList[this.expLevelUpList.Count-1].endExp ){
						ret = this.expLevelUpList.Count;
					}
				}
				return ret;
			}
		}

		
		/// <summary>
		/// Init
		/// </summary>
		public void Init()
		{
			// Storing the starting level means the first Update plays no level-up sound.
			this._oldLevel = this.CurrentLevel;
			Util.SetText( nextStrLabel, Util.GetGuiText("$result_bt_090"), true );
			Util.SetText( levelStrLabel, Util.GetGuiText("$result_bt_070"), true );
			Util.SetText( levelMaxStrLabel, Util.GetGuiText("$result_bt_070"), true );
		}
		/// <summary>
		/// 終了する際に、表示で薄くなっているものを消す.
		/// </summary>
		public void Finish()
		{
			if( null != activeObjects )
			{
				foreach ( GameObject obj in activeObjects ) 
				{
					if( null != obj )
					{
						obj.SetActive( true ) ;
					}
				}
			}
		}

		/// <summary>
		/// 終わりの経験値.
		/// </summary>
		public void SetEnd()
		{
			this.currentExp = this.totalEndExp;
		}

		/// <summary>
		/// 出力を更新.
		/// </summary>
		public void Update()
		{
			// バグのないように確認.
			if( null == this.expLevelUpList )
			{
				// A container with no bands belongs to an empty slot, so its objects are hidden
				// and nothing else is drawn.
				if( null != activeObjects )
				{
					foreach ( GameObject obj in activeObjects ) 
					{
						if( null != obj )
						{
							obj.SetActive( false ) ;
						}
					}
				}
				return;
			}
			// レベルチェック.
			int currentLevel = this.CurrentLevel;
			// レベルアップ.
			if( currentLevel != this._oldLevel ){
				Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_levelup" , 1f, 0, 0, false,-1, 1f);
			}

			int index = this._ExpTableIndex;
			// 最大.
			if( currentLevel >= this.maxLevel ||
				index >= this.expLevelUpList.Count ){// ってかテーブルの最大値
				// At max level, or past the last band, the max labels replace the level number and
				// the gauge parts are hidden.
				Util.SetText( levelMaxNumLabel,  Util.GetGuiText(currentLevel.ToString()), true );
				// MAXは非表示.
				if( null != nextNumLabel){ nextNumLabel.gameObject.SetActive(false); }
				if( null != expSlider ){ expSlider.gameObject.SetActive(false); }
				if( null != expOutlineSprite ){ expOutlineSprite.gameObject.SetActive(false); }
				if( null != nextStrLabel ){ nextStrLabel.gameObject.SetActive(false); }
				if( null != levelMaxNumLabel ){ levelMaxNumLabel.enabled = true; }
				if( null != levelMaxStrLabel ){ levelMaxStrLabel.enabled = true; }
				if( null != levelNumLabel ){ levelNumLabel.enabled = false; }
				if( null != levelStrLabel ){ levelStrLabel.enabled = false; }
			}else{
				Util.SetText( levelNumLabel,  Util.GetGuiText(currentLevel.ToString()), true  );
				// The label shows the exp left in the band, and the slider the share filled: band
				// [100,250) at exp 160 shows 90 and fills 0.4.
				Util.SetText( nextNumLabel,  Util.GetGuiText((this.expLevelUpList[ index ].endExp - this.currentExp).ToString()), true );
				if( null != this.expSlider ){
					this.expSlider.value = ( this.currentExp - this.expLevelUpList[ index ].startExp ) / ( float )( this.expLevelUpList[ index ].endExp - this.expLevelUpList[ index ].startExp );
				}
				if( null != nextNumLabel){ nextNumLabel.gameObject.SetActive(true); }
				if( null != expSlider ){ expSlider.gameObject.SetActive(true); }
				if( null != expOutlineSprite ){ expOutlineSprite.gameObject.SetActive(true); }
				if( null != nextStrLabel ){ nextStrLabel.gameObject.SetActive(true); }

				if( null != levelMaxNumLabel ){ levelMaxNumLabel.enabled = false; }
				if( null != levelMaxStrLabel ){ levelMaxStrLabel.enabled = false; }
				if( null != levelNumLabel ){ levelNumLabel.enabled = true; }
				if( null != levelStrLabel ){ levelStrLabel.enabled = true; }
			}

			if( null != expBonusLabel ){
				// The bonus text appears only when expScale is not within 0.001 of 1; otherwise
				// the label object is switched off.
				if( !GuiStepResult.IsSameFloat( this.expScale , 1f ) ){
					string textWithoutInt = string.Format("{0:0.00}",this.expScale);
					textWithoutInt = GuiStepResult.NormalizeString(textWithoutInt);
					Util.SetText( expBonusLabel,  Util.GetGuiText(string.Format(new GuiText("$result_bt_110").GetText(),textWithoutInt)), true );
				}
				else{
					expBonusLabel.gameObject.SetActive(false);
				}
			}
			if( null != levelUpLabel ){
				levelUpLabel.gameObject.SetActive(false);
			}
			this._oldLevel = this.CurrentLevel;
		}
	}

	/// <summary>
	/// One level's exp range; _ExpTableIndex scans these in list order.
	/// </summary>
	private class LevelUp
	{
		public uint startExp;
		public uint endExp;
	}
}
