/*
 * Per-frame drawing helpers called from the result states. _updateRanking writes the ranking
 * countdown and updates the player rows. _updateGilExpInfo turns the gil timer and exp containers
 * into labels, thumbnail levels and field menu counters. _updateStoneInfo and _updateCardInfo draw
 * stone counts and opened card thumbnails. _InitItemList, _updateItemListOpen and
 * _updateItemListInfo page through reward items, and _UpdateFollow refreshes the follow row. Each
 * reads fields an earlier setup step filled, such as _startStones from _InitStone or _expList from
 * GillExp.
 */
using System; // DateTime
using Ixrelin.Common;// PreciseTime
using Ixrelin.Db;// DbManager
using Ixrelin.Gui;// Util
using UnityEngine;// Mathf

/// <summary>
/// 結果画面.
/// </summary>
public partial class GuiStepResult
{
	/// <summary>
	/// 関連の更新
	/// </summary>
	private void _updateRanking(){
		////  ランキング関連
		if( null != this._rankingRestTime ){
			// キリいいとこまでの時間
			DateTime utc = Ixrelin.Db.Api.GetUTCDate();
			// The weekly ranking uses the stored weekly end time. The event ranking uses the first
			// SheetData2 record whose start is before now and whose end is at or after now. If
			// none matches, endTime stays at now and zero time is shown.
			DateTime endTime = utc;
			// 切り良いの調整
			if( (int)this._rankingStep == (int)RankingStep.WeeklyRanking ){
				endTime = Ixrelin.Db.Api.GetAppUTCTimeFromTime(DbManager.Instance.weekly_ranking_end_time);
			}
			else if( this._rankingStep == RankingStep.EventRanking ){
				var ptr = Ixrelin.DataSheet.SheetData2.GetRecords();
				foreach( var t in ptr ){
					DateTime startTime = Ixrelin.Db.Api.GetAppUTCTimeFromTime((ulong)t.GetStartTimeValue());
					DateTime endTime2 = Ixrelin.Db.Api.GetAppUTCTimeFromTime((ulong)t.GetEndTimeValue());
					if( startTime < utc && endTime2 >= utc ){
						endTime = endTime2;
						break;
					}
				}
			}
			var time = endTime - utc;
			if( time < TimeSpan.Zero ){
				time = TimeSpan.Zero;
			}
			// The first two parts from GetTimeString are dropped when the first part is "0"; the
			// last two are always shown.
			string[] s = Util.GetTimeString(time);
			string val = string.Empty;
			if( s[0] != "0" ){
				val += s[0];
				val += s[1];
			}
			val += s[2];
			val += s[3];
			Util.SetText( this._rankingRestTime,Util.GetGuiText(string.Format(new GuiText("$rank_rest").GetText(),val)), true ); 
		}
		//
		if( null != this._outerPlayerInfos ){
			var animeResource = this._outerPlayerInfos;
			foreach (var animeInfo in animeResource)
			{
				if (animeInfo != null)
				{
					animeInfo.Update();
				}
			}
		}
		// All four entries are updated, so the array must have been created with every entry set,
		// as the setup in Ranking does.
		if( null != this._myRankOuterPlayerInfos ){
			this._myRankOuterPlayerInfos[0,0].Update();
			this._myRankOuterPlayerInfos[0,1].Update();
			this._myRankOuterPlayerInfos[1,0].Update();
			this._myRankOuterPlayerInfos[1,1].Update();
		}
	}
    /// <summary>
    /// ギル、ExP関連を更新.
    /// </summary>
	private void _updateGilExpInfo(){
		// タイマーを元に
		var backup = Ixrelin.Db.Api.GetBackupReward();
		float ans1 = Ixrelin.Field.Api.GetResidentFloat( "RewardGilAnimTime" , 0.5f );
		// Shown gil is the reward times the eased timer share, rounded; a nonzero
		// rewardSupportValue[0] replaces the reward. 1000 gil at an eased 0.42 shows 420, and the
		// field menu gil count is set to backup.gil + 420.
		float ratio4 = this._gilTimer.GetSecond() / ans1;
		if( ratio4 > 1f ){
			ratio4 = 1f;
		}
		ratio4 = Ixrelin.Field.Api.GetCurveValue( Ixrelin.Field.Api.CurveType.FastInSlowOut , ratio4 , 0f , 0f );
		int scriptGilRewardSupportValue = DbManager.Instance.rewardSupportValue[ 0 ];
		if( 0 == scriptGilRewardSupportValue ){
			scriptGilRewardSupportValue = (int)backup.temporarySaveData.rewardGil;
		}
		int value0 = (int)((float)scriptGilRewardSupportValue * ratio4 + 0.5);
		Util.SetText( this._gilNumLabel , Util.GetGuiText(value0.ToString()),true );
		//
		Ixrelin.Gui.Api.GetFieldMenu().SetCountup( GuiFieldMenu.CountupType.Gil , (uint)(backup.gil + value0) , 0f );
		// カード
		if( this._IsCoop() ){
			foreach( var e in this._gilExpCardCoopItems ){
				if( null != e ){
					e.OnUpdate();
				}
			}
		}
		else{
			foreach( var e in this._gilExpCardItems ){
				if( null != e ){
					e.OnUpdate();
				}
			}
		}
		//
		int cardLvAdd = 0;
		int bigLevel = 0;
		foreach( var e in this._expList ){
			e.Update();
			// originalCardならカードの解放.
			if( e.type == LevelUpContainer.LevelUpType.Card ){
				if( this._IsCoop() ){
					if( null != this._gilExpCardCoopItems[cardLvAdd] ){
						this._gilExpCardCoopItems[cardLvAdd].SetLevel(e.CurrentLevel,-1);
					}
				}
				else{
					if( null != this._gilExpCardItems[cardLvAdd] ){
						this._gilExpCardItems[cardLvAdd].SetLevel(e.CurrentLevel,-1);
					}
				}
				bigLevel += e.CurrentLevel;
				cardLvAdd++;
			}
			else if( e.type == LevelUpContainer.LevelUpType.Player ){
				GuiFieldMenu menu = Ixrelin.Gui.Api.GetFieldMenu();
				menu.SetCountup(this._IsCoop() ? GuiFieldMenu.CountupType.RaidBattlePlayerLv : GuiFieldMenu.CountupType.UserLv , (uint)e.CurrentLevel, 0f);
			}
		}
		// 合計レベルは一緒だから最後を使わなくてもいい
		Util.SetText( this._jobTotalLevelLabel,Util.GetGuiText(bigLevel.ToString()),true );
		// exp
		Util.SetText( this._expNumLabel , Util.GetGuiText(this._rewardExp.ToString()),true );
	}

    /// <summary>
    /// 色石情報を更新　
    /// </summary>
	private void _updateStoneInfo()
	{
		// こちらは上げ下げが存在する 追加分
		for( int i = 0 ; i < this._startStones.Length ; i++ ){
			// The count moves from start to end by the rounding lerp on the absolute difference,
			// with the sign restored, so it works both up and down. 40 to 55 at ratio 0.5 gives 40
			// + 8 = 48, and the gain label shows 8.
			float ratio3 = this._currentTimer[i].GetSecond() / this._endTimer[i].GetSecond();
			if( ratio3 > 1f ){
				ratio3 = 1f;
			}
			int diffStone = (int)this._endStones[i] - (int)this._startStones[i];
			int addStone = this._startStones[i] + Math.Sign(diffStone) * (int)lerp(0, (uint)Math.Abs(diffStone), ratio3);
			Util.SetText( this._currentStoneLabels[i] , Util.GetGuiText(addStone.ToString()),true );
			// 差分
			int reword = Math.Sign(diffStone) * Mathf.CeilToInt(lerp(0, (uint)Math.Abs(diffStone), ratio3));
			Util.SetText( this._rewardStoneLabels[i] , Util.GetGuiText(reword.ToString()),true );
			// 経験値.
			if( null != this._stoneExpList[i] ){
				this._stoneExpList[i].currentExp = (int)lerp((uint)this._stoneExpList[i].totalStartExp, (uint)this._stoneExpList[i].totalEndExp, ratio3);
				this._stoneExpList[i].Update();
			}
		}
	}
    /// <summary>
    /// カード情報を更新する
    /// </summary>
	private void _updateCardInfo(){
		var backup = Ixrelin.Db.Api.GetBackupReward();
		// Every thumbnail is hidden first, then only slots below _cardOpenIndex are shown again,
		// so a new page starts with all slots closed.
		if( null != this._cardDisplayItems ){
			for (int i = 0; i < this._cardDisplayItems.Length; ++i) {
				if (null != this._cardDisplayItems[i]) {
					this._cardDisplayItems[i].GetGameObject().SetActive(false);
				}
			}
		}
		for( int i = 0; i < this._cardOpenIndex; ++i ){
			string resultCardId = Ixrelin.Field.Api.GetItemId2DahasheetStringId(this._cardList[i].itemId);
			Ixrelin.DataSheet.ItemSheet12.ItemRecord cardElem = Ixrelin.DataSheet.ItemSheet12.Find(resultCardId);
			if( null != cardElem ){
				// A display item is made the first time its slot opens and reused after that. The
				// slot's closed sprite is disabled once the thumbnail shows.
				if (null == this._cardDisplayItems[i]) {
					this._cardDisplayItems[i] = new GuiCardThumbnailList.CardDisplayItem(this._cardThumbnailObject[i]);
					this._cardDisplayItems[i].CreateStatus();
					this._cardDisplayItems[i].CreateNewMark();
					this._cardDisplayItems[i].DeleteStatus(s_NeedTypes);
				}
				this._cardDisplayItems[i].SetDefault();
				this._cardDisplayItems[i].IsNew = this._cardNewReceives[i];
				if( this._cardNewReceives[i] ){
					this._cardDisplayItems[i].SetEnableLabelNew();
				}
				Util.PlayTween( this._cardDisplayItems[i].GetGameObject(), Ixrelin.Gui.Constants.Action.ShowLoop, null, string.Empty );
				this._cardDisplayItems[i].GetGameObject().SetActive(true);
				this._cardDisplayItems[i].SetEnableLabelNum();
				{
					GuiCardThumbnailList.CardDisplayItem ite = this._cardDisplayItems[i];
					bool alflag = false;
					int __m = -1;
					int m_nID = -1;
					int m_nTheme = 1;
					string unitName = string.Empty;
					if( null != cardElem ){
						__m = cardElem.GetValueSbyte9();
						m_nID = cardElem.GetValueSbyte8();
						unitName = cardElem.GetValueString3();
						m_nTheme = cardElem.GetValueSbyte6();
					}
					// The thumbnail id is the value string without its first three characters,
					// parsed as an int, as in GillExpLoadCard.
					ite.ThumbnailId = int.Parse(unitName.Remove(0,3));
					ite.SetLevel(1,-1);
					ite.SetSpriteFrame(alflag, __m,m_nID,m_nTheme, false);
					// 追加セット内容.
					if( null != cardElem ){
						// The gil status appears only for cards flagged for auto-sale. When the
						// auto-sale filter also matches, the sale price and revival ticket value
						// are set.
						bool isAutoSaleFlag = Ixrelin.Db.Api.IsAutoSaleCardFlag(resultCardId);
						ite.SetStatusSimple( GuiSortCardWindow.SortKind.Rare, cardElem );
						Util.SetActive( ite.GetStatusObj( GuiCardThumbnailList.CardDisplayItem.StatusObj.Gil ), isAutoSaleFlag );
						if( isAutoSaleFlag && Ixrelin.Db.Api.IsAutoSaleCardFilter(resultCardId) ){
							DbManager.CardInfo card = Ixrelin.Db.Api.GetCardInfo( resultCardId , false , false, false, false );
			    			ite.SetGilStr(card.GetSalePrice(),card.GetSaleRevivalTicket());
						}
					}
					ite.OnUpdate();
				}
				Util.SetWidgetEnable( this._cardSprite[i].gameObject , false , true );
			}
		}
	}

	// もし、itemごとにスキンが変わる場合は対処が必要.
	private void _InitItemList( GameObject targetGameObject )
	{
		GuiProduct pattern0 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(targetGameObject);
		GameObject titleBase1 = pattern0.GetLayoutControl("Title_ItemList");
		UILabel label1 = Ixrelin.Gui.Util.GetComponent<UILabel>( titleBase1, "Label_Title", false );
		Ixrelin.Gui.Util.SetText( label1, Ixrelin.Gui.Util.GetGuiText(this._IsCoop() ? "$result_bt_124" : "$result_bt_330"), true );
		//////////////
		this._itemOpenIndex = 0;
		// Restarts paging at index 0 with the longer first delay, StepResultItemOpenIntervalFirst
		// (default 1 s).
		this._itemOpenTimer = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "StepResultItemOpenIntervalFirst" , 1f ) );
	}
	// 更新
	private UpdateItemListOpenReturenType _updateItemListOpen( PreciseTime delta , string[] itemGameObjectNames ){
		UpdateItemListOpenReturenType ret = UpdateItemListOpenReturenType.Continue;
		// When the countdown passes zero, the item at _itemOpenIndex opens; that index must be
		// below _rewardItem.Count. A normal-group MAGIC_CRYSTAL or GIL item adds its count to the
		// matching field menu counter.
		this._itemOpenTimer -= delta;
		if( this._itemOpenTimer.Get() < 0 )
		{
			var it = this._rewardItem[this._itemOpenIndex];
			
			if( (int)it.ItemCategory == (int)Ixrelin.Db.Api.ITEM_GROUP.ITEM_GROUP_NORMAL )
			{
				GuiFieldMenu menu = Ixrelin.Gui.Api.GetFieldMenu();
		    	if ( it.itemId == (uint)Ixrelin.Field.Constants.ITEM_ID_MASKS.MAGIC_CRYSTAL )
				{
					menu.SetCountup( GuiFieldMenu.CountupType.MagicStone, menu.GetCountupTarget(GuiFieldMenu.CountupType.MagicStone) + it.itemCount, 1f );
				}
				else if ( it.itemId == (uint)Ixrelin.Field.Constants.ITEM_ID_MASKS.GIL ) 
				{
					Ixrelin.Gui.Api.GetFieldMenu().SetCountup( GuiFieldMenu.CountupType.Gil, menu.GetCountupTarget(GuiFieldMenu.CountupType.Gil) + it.itemCount, 1f );
				}
			}
			this._itemOpenTimer = new PreciseTime( Ixrelin.Field.Api.GetResidentFloat( "StepResultItemOpenInterval" , 0.5f ) );
			this._itemOpenIndex++;
			bool soundFlag = false;
			// Returns Finish after the last item, LoopEnd when the index passes the slot count
			// with items left, and Continue otherwise. With eight slots and three items, the third
			// opening returns Finish. The sound plays on every opening except LoopEnd.
			if( this._itemOpenIndex >= this._rewardItem.Count ){// 最後はどちらにせよBREAK
				ret = UpdateItemListOpenReturenType.Finish;
				soundFlag = true;
			}
			else if( this._itemOpenIndex > itemGameObjectNames.Length ){
				ret = UpdateItemListOpenReturenType.LoopEnd;
			}
			else{
				soundFlag = true;
			}
			if( soundFlag )
			{
				Ixrelin.Sound.Api.CreateSound(Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_card_open" , 1f, 0, 0, false, -1, 1f);
			}
		}
		return ret;
	}
	// ロードが必要な物は、Unloadと表示分のリソースを作るタイミングを同じにしているので、影響の受ける処理はそこに分ける.
    /// <summary>
    /// アイテム情報を更新
    /// </summary>
	private void _updateItemListInfo( GameObject targetGameObject, string[] itemGameObjectNames )
	{
		GuiProduct pattern0 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(targetGameObject);
		// Slot i is blank when it has no item and shows a closed treasure icon while i is not
		// below _itemOpenIndex. Once opened it shows name, icon, count and term mark. An item
		// missing from StringRecordSheet leaves its slot as it was.
		for( int i = 0 ; i < itemGameObjectNames.Length ; i++ ){
			var it0 = (this._rewardItem.Count > i) ? this._rewardItem[i] : null;
			GameObject go = pattern0.GetLayoutControl(itemGameObjectNames[i]);
			UISprite line1 = Ixrelin.Gui.Util.GetComponent<UISprite>( go , "Sprite_Line1", false );
			UISprite line2 = Ixrelin.Gui.Util.GetComponent<UISprite>( go , "Sprite_Line2", false );
			UISprite baseSprite = Ixrelin.Gui.Util.GetComponent<UISprite>( go , "Sprite_Base", false );
			UISprite icon = Ixrelin.Gui.Util.GetComponent<UISprite>( go , "Sprite_icon1" , false );
			UISprite timeSprite = Ixrelin.Gui.Util.GetComponent<UISprite>( go , "Sprite_Time" , true );
			UILabel label = Ixrelin.Gui.Util.GetComponent<UILabel>( go , "Label_Item" , false );
			UILabel num = Ixrelin.Gui.Util.GetComponent<UILabel>( go , "Label_Num" , false );
			if( null == it0 ){// 隠す.
				Ixrelin.Gui.Util.SetWidgetEnable( line1.gameObject , false , true );
				Ixrelin.Gui.Util.SetWidgetEnable( line2.gameObject , false , true );
				Ixrelin.Gui.Util.SetWidgetEnable( baseSprite.gameObject , false , true );
				Ixrelin.Gui.Util.SetWidgetEnable( icon.gameObject , false , true );
				Ixrelin.Gui.Util.SetWidgetEnable( label.gameObject , false , true );
				Ixrelin.Gui.Util.SetWidgetEnable( num.gameObject , false , true );
				Ixrelin.Gui.Util.SetWidgetEnable( timeSprite.gameObject , false , true );
			}else{
				string itemId0 = Ixrelin.Field.Api.GetItemId2DahasheetStringId( it0.itemId );
				var data0 = Ixrelin.DataSheet.StringRecordSheet.Find(itemId0);
				if( null != data0 )
				{
					if( this._itemOpenIndex > i )
					{
						Ixrelin.Gui.Util.SetWidgetEnable( label.gameObject , true , true );
						Ixrelin.Gui.Util.SetWidgetEnable( num.gameObject , true , true );
						Ixrelin.Gui.Util.SetText( label , Ixrelin.Gui.Util.GetGuiText(data0.GetStringValue1()) , true );
						// The management atlas replaces the resident icon atlas only for accessory
						// and ITEM_GROUP_MATERIAL_ARESULT items, and only while that atlas is
						// loaded.
						icon.atlas = GuiManager.Instance.GetAtlas(GuiManager.AtlasResource.ResidentIcon);
						if( null != this._managementIconAtlasManager ){
							 if( data0.GetIntValue1() == (int)Ixrelin.Db.Api.ITEM_GROUP.ITEM_GROUP_ACCESSORY || data0.GetIntValue1() == (int)Ixrelin.Db.Api.ITEM_GROUP.ITEM_GROUP_MATERIAL_ARESULT ){ // アクセサリ or 素材A
								icon.atlas = this._managementIconAtlasManager.GetAtlas();
							 }
						}
						icon.spriteName = data0.GetStringValue3();
						// 個数.
						Ixrelin.Gui.Util.SetText( num , Ixrelin.Gui.Util.GetGuiText(Ixrelin.Gui.Util.GetGuiText(string.Format(new GuiText("$result_bt_170").GetText(),it0.itemCount))
							.GetText() + Ixrelin.Gui.Util.GetGuiText(data0.GetStringValue2()).GetText()) , true );
						// The time sprite is shown only for items that isTermItem returns true
						// for.
						bool termed = Ixrelin.Db.Api.isTermItem(data0.GetRecordId());
						Ixrelin.Gui.Util.SetWidgetEnable( timeSprite.gameObject , termed , true );
						Ixrelin.Gui.Util.SetActive(timeSprite.gameObject,termed);
					}
					else{
						Ixrelin.Gui.Util.SetSprite( icon, Ixrelin.Field.Api.IsCoop() ? "RaidBattle_icon_treasure" : "icon_treasure000" , GuiManager.Instance.GetAtlas(Ixrelin.Field.Api.IsCoop() ? GuiManager.AtlasResource.RaidBattleIcon : GuiManager.AtlasResource.FieldIcon) );
						Ixrelin.Gui.Util.SetWidgetEnable( icon.gameObject , true , true );
						Ixrelin.Gui.Util.SetWidgetEnable( line1.gameObject , true , true );
						Ixrelin.Gui.Util.SetWidgetEnable( line2.gameObject , true , true );
						Ixrelin.Gui.Util.SetWidgetEnable( baseSprite.gameObject , true , true );
						Ixrelin.Gui.Util.SetWidgetEnable( label.gameObject , false , true );
						Ixrelin.Gui.Util.SetWidgetEnable( num.gameObject , false , true );
						Ixrelin.Gui.Util.SetWidgetEnable( timeSprite.gameObject , false , true );
					}
				}
			}
		}
	}
    /// <summary>
    /// フォローの更新処理.
    /// </summary>
	private void _UpdateFollow(){
		if( null != this._followPlayerInfo ){
			this._followPlayerInfo.Update();
		}
	}
}
