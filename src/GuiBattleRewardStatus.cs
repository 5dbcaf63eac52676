/*
 * Shows running counts of the cards and treasure items won so far in a battle, adding up the
 * reward data of every camera sequence from the first up to and including the current one.
 * OnAwakeProduct shifts the panel horizontally to make up for the gap between the screen width and
 * Full HD width. It then caches the card and treasure widgets, reads the sequence index once, and
 * does the first count. _UpdateInfo runs again on every product update, so the labels follow
 * changes to battle step, actor state and away parameters. In coop the card count is blanked and
 * its sprite hidden, and the treasure icon uses the coop atlas.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Common;
using Ixrelin.Db;
using Ixrelin.Gui;
using static Ixrelin.Network.IxrelinClient;

public class GuiBattleRewardStatus : GuiProduct
{
    UISprite	_cardSprite;
    UILabel		_cardCountLabel;
    UISprite	_itemSprite;
    UILabel		_itemCountLabel;
	int			_sequenceIndex;
    
        public GuiBattleRewardStatus() : base(){}

		protected override void OnAwakeProduct()
    {
        base.OnAwakeProduct();
        SetHideDestroy(true);
        
        float width = Util.GetFullHDSize().x;
		float width2 = Util.GetScreenSize().x;

		// Half the width difference centres a Full HD layout on the actual screen; e.g. a
		// 2400-wide screen gives x = (2400 - 1920) / 2 = 240, and subtracting moves the panel 240
		// units left (a narrower screen gives a negative x and moves it right).
		float x = ( width2 - width ) / 2;

		Vector3 pos = new Vector3(x, 0 ,0);
		gameObject.transform.localPosition -= pos;

        GameObject obj = GetLayoutControl("UniqueName_01");
        _cardSprite = Util.GetComponent<UISprite>(obj, "Sprite_Card", false);
        _cardCountLabel = Util.GetComponent<UILabel>(obj, "Label_Card", false);
        obj = GetLayoutControl("UniqueName_02");
        _itemSprite = Util.GetComponent<UISprite>(obj, "Sprite_Treasure", false);
        _itemCountLabel = Util.GetComponent<UILabel>(obj, "Label_Treasure", false);

        // Read only here, so the loop in _UpdateInfo always sums entries 0 through this index
        // inclusive; rewardSaveData must hold at least _sequenceIndex + 1 entries.
        _sequenceIndex = Ixrelin.Db.Api.GetCameraSequenceIndex();

        _UpdateInfo();
    }

    void _UpdateInfo()
    {
        var tempData = Ixrelin.Db.Api.GetTemporarySaveData();
        int itemCount = 0;
        int cardCount = 0;

          var awayParamList = AwayParam.GetCurrentAwayParamList();
            
        //現在のシーケンスを含む以前の報酬
        for (int rewardIndex=0;rewardIndex<=_sequenceIndex;rewardIndex++)
        {
            var reward = tempData.rewardSaveData[rewardIndex];
            
            foreach (var item in reward.items)
            {
                // Only entries whose itemId is greater than 1 are counted; ids of 1, 0 or below
                // are skipped entirely.
                if (item.core.itemId > 1)
                {
                    //NPCから逃げ出した場合は消すので予め判定しておく
                    bool bEscaped = false;
                    // Because the default is true, rewards from earlier sequences count unless the
                    // away list marks them as escaped. This also holds for the current sequence
                    // when the battle step is outside AttackStart..LeaveMessageWaitNext.
                    bool bDeadOrEscape = true;    //敵に勝利している可能性があるBattleWaitNext以降は死亡している判定
                    
                    //現在のシーケンス
                    if (rewardIndex == _sequenceIndex && (int)Ixrelin.Battle.Api.GetBattleStep() >= (int)BattleManager.BattleStep.AttackStart && (int)Ixrelin.Battle.Api.GetBattleStep() <= (int)BattleManager.BattleStep.LeaveMessageWaitNext)
                    {
                        // During the attack window the live battle actor decides, so a reward only
                        // counts once its enemy is dead. If no AppActor is found under the name,
                        // the defaults above stand.
                        string enemyName = BattleManager.GetEnemyActorName(item.core.entryIndex);
                        var appActor = Ixrelin.App.Api.FindAppActor(enemyName);
                        if (appActor != null)
                        {
                            var enemy = appActor.actors[Ixrelin.App.AppActor.KIND_BATTLE_ACTOR] as BattleActor;
                            bDeadOrEscape = enemy.IsDead();
                            bEscaped = enemy.IsEscape();
                        }
                    }

                    //AwayParamListを参照して判定する(AppActorへのアクセスが不可能な場合)
                    for (int paramIndex=0;paramIndex<awayParamList.Count;paramIndex++)
                    {
                        // A match on both sequence (actionIndex) and enemy entry forces bEscaped
                        // to true, overriding what the live actor reported.
                        if (awayParamList[paramIndex].actionIndex == rewardIndex
                            && awayParamList[paramIndex].enemyIndex == item.core.entryIndex)
                        {
                            bEscaped = true;
                            break;
                        }
                    }
                    
                    //NPCから逃げ出した場合は個数を減らす
                    if (bDeadOrEscape && !bEscaped)
                    {
                        // An entry that is neither a card nor an item passes the checks but adds
                        // to neither count.
                        if (item.core.IsCard())
                            cardCount++;
                        else if (item.core.IsItem())
                            itemCount++;
                    }
                }
            }
        }

        // シナリオバトル/ちからバトルでアイコンを切り替える
        Util.SetSprite(_itemSprite, Ixrelin.Field.Api.IsCoop() ? "RaidBattle_icon_treasure" : "icon_treasure000", GuiManager.Instance.GetAtlas(Ixrelin.Field.Api.IsCoop() ? GuiManager.AtlasResource.battle_menu_c : GuiManager.AtlasResource.battle_menu));

        var cardIsMaxLabelVisible = true; // カードの最大総数超え注意表示の可視状態
        // "{0:00}" pads to two digits before the text id formats it, so a count of 7 shows as
        // "07"; counts of 100 or more print all digits.
        var cardLabelText = string.Format(Util.GetGuiText("$ar_inf_cnt").GetText(), string.Format("{0:00}", cardCount));
        if(Ixrelin.Field.Api.IsCoop())
        {
            // In coop both the card label text and the card sprite are suppressed; only the
            // treasure count stays visible.
            cardIsMaxLabelVisible = false;
            cardLabelText = string.Empty;
        }

        // カード超え注意アトラス表示
        Util.SetWidgetEnable(_cardSprite.gameObject, cardIsMaxLabelVisible, true);

        Util.SetText(_cardCountLabel, Util.GetGuiText(cardLabelText), true);
        Util.SetText(_itemCountLabel, Util.GetGuiText(string.Format(Util.GetGuiText("$ar_inf_cnt").GetText(), string.Format("{0:00}", itemCount))), true);
    }


    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();

        // Recounts on every update, rebuilding both labels each time.
        _UpdateInfo();
    }
}
