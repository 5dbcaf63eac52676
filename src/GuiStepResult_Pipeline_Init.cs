/*
 * Prepares the stone and card parts of the reward layouts before their per-frame updates run.
 * _InitStone picks the stone colours that have a bonus and fills one row per colour with its name,
 * multiplier, colour and start and end counts. _updateStoneCountup advances the row timers that
 * _updateStoneInfo reads, with the looped sound started and stopped around it. _InitCard readies
 * ten card slots from _cardList and marks cards not received before. The next-arrow helpers hide
 * the arrows on setup and reveal them at the tap wait.
 */
using Ixrelin.Common;// PreciseTime
using Ixrelin.Db;// DbManager
using Ixrelin.Gui;// GuiText
using UnityEngine;// Color

/// <summary>
/// 結果画面.
/// </summary>
public partial class GuiStepResult
{
	/// <summary>
	/// 一番最初
	/// </summary>
	private void _InitStone( GameObject targetGameObject, DbManager.BackupReward backup ){
		// Bonus stones for the deck in use, with the same +24 coop deck index as the pipeline.
		// Each is lowered to the actual gain, current count minus backup count, when that is
		// smaller: a bonus of 50 with a gain of 30 becomes 30.
		uint[] bonusStones = Ixrelin.Db.Api.getBonusStone( this._IsCoop() ? (Ixrelin.Db.Api.GetCurrentCardDeck2()+24) : Ixrelin.Db.Api.GetCurrentCardDeck() );
		var jCard = Ixrelin.Db.Api.GetJobCardInfoLoaclIndex(Ixrelin.Db.Api.GetMainCardLoaclIndex(Ixrelin.Db.Api.GetCurrentCardDeck()));
		int[] colorStones = new int[6]{
			(int)Ixrelin.Db.Api.getFireStone(),
			(int)Ixrelin.Db.Api.getWaterStone(),
			(int)Ixrelin.Db.Api.getWindStone(),
			(int)Ixrelin.Db.Api.getSoilStone(),
			(int)Ixrelin.Db.Api.getLightStone(),
			(int)Ixrelin.Db.Api.getDarkStone(),
		} ;
		for( int i = 0 ; i < colorStones.Length ; i++ ){
			uint bonus = (uint)(colorStones[i] - backup.stones[i]);
			if( bonus < bonusStones[i] ){
				bonusStones[i] = bonus;
			}
		}

		GuiProduct pattern = Ixrelin.Gui.Util.GetProduct<GuiProduct>(targetGameObject);
		GameObject titleBase1 = pattern.GetLayoutControl("UniqueName_01");
		UILabel label1 = Ixrelin.Gui.Util.GetComponent<UILabel>( titleBase1, "Label_Title", false );
		Ixrelin.Gui.Util.SetText( label1, Ixrelin.Gui.Util.GetGuiText("$result_bt_210"), true );
		////////////
		GameObject titleBase2 = pattern.GetLayoutControl("UniqueName_02");
		UILabel label2 = Ixrelin.Gui.Util.GetComponent<UILabel>( titleBase2, "Label_Title", false );
		Ixrelin.Gui.Util.SetText( label2, Ixrelin.Gui.Util.GetGuiText("$result_bt_220"), true );
		//////////// ベース3行
		string[] list = new string[]{
			"UniqueName_03",
			"UniqueName_04",
			"UniqueName_05",
			"UniqueName_06",
			"UniqueName_07",
			"UniqueName_08",
		};
		// 文言
		string[] stoneNames = new string[]{
			"$jobcard_002",
			"$jobcard_003",
			"$jobcard_004",
			"$jobcard_005",
			"$jobcard_006",
			"$jobcard_007",
		};
		// 効果
		Ixrelin.Db.Api.REGION_CAMPAIGN[] regionCampaign = new Ixrelin.Db.Api.REGION_CAMPAIGN[6]{
			Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_FIRE_STONE,
			Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_WATER_STONE,
			Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_WIND_STONE,
			Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_SOIL_STONE,
			Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_LIGHT_STONE,
			Ixrelin.Db.Api.REGION_CAMPAIGN.REGION_CAMPAIGN_DARK_STONE,
		};
		Ixrelin.Gui.Constants.ColorStoneKind[] colorTypes = new Ixrelin.Gui.Constants.ColorStoneKind[6]{
			Ixrelin.Gui.Constants.ColorStoneKind.FireStone,
			Ixrelin.Gui.Constants.ColorStoneKind.WaterStone,
			Ixrelin.Gui.Constants.ColorStoneKind.WindStone,
			Ixrelin.Gui.Constants.ColorStoneKind.SoilStone,
			Ixrelin.Gui.Constants.ColorStoneKind.LightStone,
			Ixrelin.Gui.Constants.ColorStoneKind.DarkStone,
		};
		string[] iconList = new string[6]{
			"icon_Seed_fire",
			"icon_Seed_water",
			"icon_Seed_wind",
			"icon_Seed_earth",
			"icon_Seed_light",
			"icon_Seed_dark",
		} ;
		// All row arrays have the length of bonusStones and are rebuilt on every call. Rows hidden
		// below keep default entries.
		this._startStones = new int[bonusStones.Length];
		this._endStones = new int[bonusStones.Length];
		this._currentTimer = new PreciseTime[bonusStones.Length];
		this._endTimer = new PreciseTime[bonusStones.Length];
		this._currentStoneLabels = new UILabel[bonusStones.Length];
		this._rewardStoneLabels = new UILabel[bonusStones.Length];
		this._stoneExpList = new LevelUpContainer[bonusStones.Length];
		// cache.
		for( int i = 0 ; i < list.Length ; i++ ){
			// Labels are cached for all six rows first, because the filling loop below writes
			// outline colours into them by row index.
			GameObject g1 = pattern.GetLayoutControl(list[i]);
			// 当面の加算計
			this._currentStoneLabels[i] = Ixrelin.Gui.Util.GetComponent<UILabel>( g1, "Label_Num" , false );
			this._rewardStoneLabels[i] = Ixrelin.Gui.Util.GetComponent<UILabel>( g1, "Label_Num2" , false );
		}
		///////////////////////
		int alpha = 0;
		// alpha walks through the colours, skipping any with no bonus, so row i shows the i-th
		// colour that has one; rows after the last such colour are hidden. Bonuses of 0, 5, 0, 3,
		// 0, 0 put water in row 0 and soil in row 1, and hide rows 2 to 5.
		for( int i = 0 ; i < list.Length ; i++ ){
			GameObject goNext = pattern.GetLayoutControl(list[i]);
			UILabel name0 = Ixrelin.Gui.Util.GetComponent<UILabel>( goNext, "Label_Name" , false );
			UILabel name1 = Ixrelin.Gui.Util.GetComponent<UILabel>( goNext, "Label_Plus" , false );
			UILabel bonus = Ixrelin.Gui.Util.GetComponent<UILabel>( goNext, "Label_Bonus" , false );
			UISprite resourceBase = Ixrelin.Gui.Util.GetComponent<UISprite>( goNext, "Sprite_icon" , false );
			UISprite resource1 = Ixrelin.Gui.Util.GetComponent<UISprite>( goNext, "Sprite_icon2" , false );
			for( int j = alpha ; j < list.Length ; j++ ){
				if( 0 >= bonusStones[j] ){
					alpha++;
				}
				else{
					break;
				}
			}
			if( alpha >= list.Length ){ // カードなしの場合の不味さがあるので、抑制
				Ixrelin.Gui.Util.SetWidgetEnable( goNext , false , true );
			}
			else{
				Ixrelin.Gui.Util.SetWidgetEnable( goNext , true , true );
				Ixrelin.Gui.Util.SetText( name0, Ixrelin.Gui.Util.GetGuiText(stoneNames[alpha]), true );
				// The multiplier is that colour's campaign value times _bonusSeedScale. It is
				// shown only when not within 0.001 of 1, so 1.25 x 1.2 = 1.5 is printed as 1.5.
				float now = backup.temporarySaveData.campaign[(int)regionCampaign[alpha]];
				now *= this._bonusSeedScale;
				if( null != bonus ){
					if( !IsSameFloat( now, 1f ) ){
						bonus.enabled = true;
						string textWithoutInt = NormalizeString(string.Format("{0:0.00}",now));
						Ixrelin.Gui.Util.SetText( bonus , Ixrelin.Gui.Util.GetGuiText(string.Format(new GuiText("$result_bt_030").GetText(),textWithoutInt)) , true );
					}
					else{
						bonus.enabled = false;
					}
				}
				// The four labels take the stone colour as their outline colour but keep their own
				// alpha.
				Color color = Ixrelin.Gui.Util.GetStoneColor(colorTypes[alpha]);
				name0.effectColor = new Color( color.r , color.g , color.b , name0.effectColor.a );
				name1.effectColor = new Color( color.r , color.g , color.b , name1.effectColor.a );
				this._currentStoneLabels[i].effectColor = new Color( color.r , color.g , color.b , this._currentStoneLabels[i].effectColor.a );
				this._rewardStoneLabels[i].effectColor = new Color( color.r , color.g , color.b , this._rewardStoneLabels[i].effectColor.a );
				resourceBase.spriteName = iconList[alpha];
				resource1.spriteName = iconList[alpha];
				this._currentTimer[i] = new PreciseTime(0);
				this._endTimer[i] = new PreciseTime(Ixrelin.Field.Api.GetResidentFloat( "RewardColorStoneAnimTime" , 0.5f));
				// The row counts from the backup total to the current total of its colour, over
				// RewardColorStoneAnimTime (default 0.5 s).
				this._startStones[i] = backup.stones[alpha];
				this._endStones[i] = colorStones[alpha];
				// 超えないようにする、これ系は100%複数回攻略があるためには必須処理
				if( this._endStones[i] > colorStones[alpha] ){
					this._endStones[i] = colorStones[alpha];
				}
			}
			////////
			alpha++;
		}
		///////////
	}

	/// <summary>
	/// 色石
	/// </summary>
	private void _InitStoneCountup(){
		this._PlayCountUpSe();
	}
    /// <summary>
    /// 色石
    /// </summary>
	private bool _updateStoneCountup( PreciseTime delta ){
		// Adds the frame time to every row timer and clamps each at its end. Returns true only
		// when all timers have passed their end, so the slowest row decides; all rows share one
		// length, so they finish together.
		bool ret = true;
		// 今はシンクロした印象だが、最終的に標準に並行にすることは決まっているので、あえてここはこう.
		for( int i = 0 ; i < this._currentTimer.Length ; i++ ){
			// 数値の推移
			this._currentTimer[i] += delta;
			if( this._currentTimer[i].Get() > this._endTimer[i].Get() ){
				this._currentTimer[i] = this._endTimer[i];
			}else{
				ret = false;
			}
		}
		return ret;
	}
    /// <summary>
    /// 色石
    /// </summary>
	private void _FinishStoneCountup(){
		this._StopCountUpSe();
	}

	/// <summary>
	/// 一番最初
	/// </summary>
	private void _InitCard( GameObject targetGameObject, DbManager.BackupReward backup ){
		GuiProduct pattern = Ixrelin.Gui.Util.GetProduct<GuiProduct>(targetGameObject);
		// カード
		string[] cardList = new string[]{
			"UniqueName_10",
			"UniqueName_11",
			"UniqueName_12",
			"UniqueName_13",
			"UniqueName_14",
			"UniqueName_15",
			"UniqueName_16",
			"UniqueName_17",
			"UniqueName_18",
			"UniqueName_19",
		};
		// カード
		string[] cardList2 = new string[]{
			"UniqueName_21",
			"UniqueName_22",
			"UniqueName_23",
			"UniqueName_24",
			"UniqueName_25",
			"UniqueName_26",
			"UniqueName_27",
			"UniqueName_28",
			"UniqueName_29",
			"UniqueName_30",
		};
		// The arrays for ten slots are rebuilt per page, but _cardDisplayItems is kept, so
		// thumbnails made for earlier pages are reused.
		this._cardSprite = new UISprite[cardList.Length];
		this._cardNewLabel = new UILabel[cardList.Length];
		this._cardThumbnailObject = new GameObject[cardList.Length];
        this._cardNewReceives = new bool[cardList.Length];
        if (this._cardDisplayItems == null)
        {
            this._cardDisplayItems = new GuiCardThumbnailList.CardDisplayItem[cardList.Length];
        }
		for( int i = 0 ; i < cardList.Length ; i++ ){
			GameObject go = pattern.GetLayoutControl(cardList[i]);
			this._cardSprite[i] = Ixrelin.Gui.Util.GetComponent<UISprite>( go, "Sprite_Card" , false );
			this._cardNewLabel[i] = Ixrelin.Gui.Util.GetComponent<UILabel>( go, "Label_New" , false );
			this._cardThumbnailObject[i] = pattern.GetLayoutControl( cardList2[i] );
			Ixrelin.Gui.Util.SetText( this._cardNewLabel[i], Ixrelin.Gui.Util.GetGuiText("$result_bt_230"), true );
			Ixrelin.Gui.Util.SetWidgetEnable( this._cardThumbnailObject[i] , false, true );
			Ixrelin.Gui.Util.SetEnable( this._cardNewLabel[i] , false );
			this._cardNewReceives[i] = false;
			int cardId = 0;
			if( i < this._cardList.Count ){
				// The card id is the itemId masked with ITEM_ID_MASKS.CARD. Slots past the list
				// keep id 0 and are never marked new.
				cardId = (int)this._cardList[i].itemId & (int)Ixrelin.Field.Constants.ITEM_ID_MASKS.CARD;
			}
			// A card is new only if the backup has not recorded its id. Recording it at once means
			// a second copy later in the list, or on a later page, is not marked again.
			if( cardId > 0 && !backup.get_receive_card( cardId ) ){
				this._cardNewReceives[i] = true;
				backup.set_receive_card( cardId );
			}
			if( i >= this._cardList.Count ){
				Ixrelin.Gui.Util.SetEnable( this._cardSprite[i] , false );
			}
			else{
				Ixrelin.Gui.Util.SetEnable( this._cardSprite[i] , true );
				// Cards at or above RareRewardRarityRank (default 2) switch their slot sprite to
				// icon_card002.
				if( this._cardList[i].rarityRank >= Ixrelin.Field.Api.GetResidentInteger( "RareRewardRarityRank" , 2 ) )
				{
					this._cardSprite[i].spriteName = "icon_card002";
				}
			}
		}
		// Each page starts at slot 0 with a fresh open timer of StepResultCardOpenInterval
		// (default 0.5 s).
		this._cardOpenIndex = 0;
		this._cardOpenTimer = new PreciseTime( 0 );
		this._cardOpenEndTime = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "StepResultCardOpenInterval" , 0.5f ) );
	}
	/// <summary>
	/// カード表示へ
	/// </summary>
	private void _InitStoneCardItemNextSprite( GameObject targetGameObject ){
		GuiProduct pattern = Ixrelin.Gui.Util.GetProduct<GuiProduct>(targetGameObject);
		// The arrows are looked up on the given layout and kept in _stoneCardNextSprites, so the
		// normal and coop layouts share this field and the reveal helper below.
		GameObject goNext = pattern.GetLayoutControl("UniqueName");
		this._stoneCardNextSprites = new UISprite[2];
		this._stoneCardNextSprites[0] = Ixrelin.Gui.Util.GetComponent<UISprite>( goNext , "Sprite_Next" , false );
		this._stoneCardNextSprites[1] = Ixrelin.Gui.Util.GetComponent<UISprite>( goNext , "Sprite_Next2" , false );
		foreach( var sprite in this._stoneCardNextSprites ){
			if( null != sprite ){
				Ixrelin.Gui.Util.SetWidgetEnable( sprite.gameObject , false , true );
			}
		}
	}
	/// <summary>
	/// カード表示へ
	/// </summary>
	private void _FinishStoneCardItemNextSprite(){
		if( null != this._stoneCardNextSprites ){
			foreach( var sprite in this._stoneCardNextSprites ){
				if( null != sprite ){
					Ixrelin.Gui.Util.SetWidgetEnable( sprite.gameObject , true , true );
				}
			}
		}
	}
}
