/*
 * Lists ranking reward tiers, one item per entry of a ranking's border list. Each item shows a
 * rank range built from its border and the one before it, the border score and battle count, up to
 * two reward texts, and a rank icon for the first three tiers. GetTriggerMailDisplayString turns a
 * trigger mail id into a reward text through data sheet lookups. The list uses fixed 800 by 300
 * cells and repositions its grid when created and when started.
 */
using UnityEngine;
using Ixrelin.DataSheet;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Sound;
using Ixrelin.Common;
using Ixrelin.App;

public class GuiGiftItemList : GuiBaseList
{
    /// <summary>
    /// Holds the border index, the ranking data and the weekly flag, and fills its prefab in Setup.
    /// </summary>
    public class Item : GuiBaseList.Item
    {
        private int _rankIndex;
        private DbManager.RankingData _rankingData;
        private bool _weekly;

        /// <summary>
        /// rankIndex must be a valid index into rankingData.borderInfoList, since Setup reads it
        /// directly.
        /// </summary>
        public Item(int rankIndex, DbManager.RankingData rankingData, bool weekly)
            :base()
        {
            this._rankIndex = rankIndex;
            this._rankingData = rankingData;
            this._weekly = weekly;
        }
            
        /// <summary>
        /// Fills the prefab for one border tier; items with an index of 3 or more share the fourth
        /// range label and get no rank icon.
        /// </summary>
        public override void Setup(GameObject owner, GameObject go)
        {
            base.Setup(owner,go);
            string[] rankSprite = {
                "icon_rank001",
                "icon_rank002",
                "icon_rank003",
            };
            string[] rankSprite2 = {
                "icon_rank004",
                "icon_rank005",
                "icon_rank006",
            };
            string[] rankRangeText = {
                "Label_Ranking1", "Label_Ranking2", "Label_Ranking3","Label_Ranking4"
            };
            string[] giftIcon = {
                "Sprite_GiftIcon01","Sprite_GiftIcon02"
            };
            string[] giftLabel = {
                "Label_Gift01","Label_Gift02"
            };
            string[] giftLine = {
                "Sprite_Line1","Sprite_Line2"
            };
            
            Util.SetText(Util.GetComponent<UILabel>(go,"Label_ScoreTitle"),Util.GetGuiText("$rank_bscr"));
            UILabel score = Util.GetComponent<UILabel>(go,"Label_Score");
            UISprite rankIcon = Util.GetComponent<UISprite>(go,"Sprite_RankIcon01");
            DbManager.RankingBorderInfo borderInfo = this._rankingData.borderInfoList[this._rankIndex];
            // Shows only one of the four range labels and hides the rest.
            for(int i=0;i<rankRangeText.Length;++i)
            {
                UILabel label = Util.GetComponent<UILabel>(go,rankRangeText[i]);
                // Indices 0 to 3 use their own label; any index of 4 or more uses the last label
                // (i = 3).
                if(i == this._rankIndex || (i>= (rankRangeText.Length - 1) && this._rankIndex >= rankRangeText.Length))
                {
                    // The range starts one past the previous border's rank. For example, borders
                    // at ranks 10 and 50 give "1 to 10" for index 0 and "11 to 50" for index 1.
                    int rankBottom = 0;
                    if(i >= 1)
                    {
                        rankBottom = this._rankingData.borderInfoList[this._rankIndex - 1].rank;
                    }
                    Util.SetText(label,Util.GetGuiText(string.Format(new GuiText("$rank_p_rng").GetText(),rankBottom + 1,borderInfo.rank)));
                }
                else
                {
                    Util.SetWidgetEnable(label.gameObject,false);
                }
            }
            
            Util.SetText(score,Util.GetGuiText(borderInfo.score.ToString()));
            // Two reward slots; a slot without a reward, or whose text comes back empty, has its
            // icon, label and line hidden.
            for(int i=0;i<2;++i)
            {
                UISprite icon = Util.GetComponent<UISprite>(go,giftIcon[i]);
                UILabel label = Util.GetComponent<UILabel>(go,giftLabel[i]);
                UISprite line = Util.GetComponent<UISprite>(go,giftLine[i]);
                bool isHit = false;
                if(borderInfo.rewards.Count > i)
                {
                    // The reward id becomes a five-digit, zero-padded key with a "t" prefix, so 42
                    // becomes "t00042".
                    string text = GuiGiftItemList.GetTriggerMailDisplayString("t" + borderInfo.rewards[i].trigerMailId.ToString("D5"));
                    if(!string.IsNullOrEmpty(text))
                    {
                        Util.SetText(label, Util.GetGuiText(text));
                        isHit = true;
                    }
                }
                if(!isHit)
                {
                    Util.SetWidgetEnable(icon.gameObject,false);
                    Util.SetWidgetEnable(label.gameObject,false);
                    Util.SetWidgetEnable(line.gameObject,false);
                }
            }
            // Indices 0 to 2 get an icon, chosen from the first set when weekly and the second set
            // otherwise; higher indices hide it.
            if(rankSprite.Length <= this._rankIndex)
            {
                Util.SetWidgetEnable(rankIcon.gameObject,false);
            }
            else
            {
                if(this._weekly)
                {
                    rankIcon.spriteName = rankSprite[this._rankIndex];
                }
                else
                {
                    rankIcon.spriteName = rankSprite2[this._rankIndex];
                }
            }
            
            UILabel battleCountName = Util.GetComponent<UILabel>(go,"Label_TurnTitle");
            UILabel battleCount = Util.GetComponent<UILabel>(go,"Label_Turn");
            Util.SetText(battleCountName,Util.GetGuiText("$rank_gcnt"));
            Util.SetText(battleCount,Util.GetGuiText(borderInfo.count.ToString()));
           
            // The battle count is hidden when the menu mode is the weekly ranking.
            if(GuiManager.Instance.menuMode == Ixrelin.Gui.GuiManager.MenuMode.WeeklyRanking)
            {
                Util.SetWidgetEnable(battleCount.gameObject,false);
                Util.SetWidgetEnable(battleCountName.gameObject,false);
            }
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
        }
    }

    /// <summary>
    /// Returns an empty string when the record is missing, its key is empty, or no message is
    /// found; otherwise it formats the message, the sort order value and the item type name with
    /// "$area_msg_018".
    /// </summary>
    public static string GetTriggerMailDisplayString(string triggerMailId)
    {
        Ixrelin.DataSheet.BetaSheet.BetaRecord triggerSheet = Ixrelin.DataSheet.BetaSheet.Find(triggerMailId);
        if(triggerSheet != null)
        {
            string msg = string.Empty;
            string itemTypeName = "$shop_info_022";
            string present = string.Empty;
            // The description is looked up first in the string record sheet; only if that fails is
            // it looked up in the item sheet, whose result also adds the card class string.
            if (triggerSheet.GetKey().Length > 0)
            {
                Ixrelin.DataSheet.StringRecordSheet.StringRecord item = Ixrelin.DataSheet.StringRecordSheet.Find (triggerSheet.GetDescription ());
                if (item != null) {
                    msg = item.GetStringValue1 ();
                    itemTypeName = item.GetStringValue2 ();
                } else {
                    // On this path itemTypeName keeps its default "$shop_info_022".
                    Ixrelin.DataSheet.ItemSheet12.ItemRecord card = Ixrelin.DataSheet.ItemSheet12.Find(triggerSheet.GetDescription());
                    if(card != null){
                        msg = card.GetValueString2();
                        present = DbManager.MailItem.getCardClassString(card);
                    }
                }
            }
            if (!string.IsNullOrEmpty (msg)) {
                string s = new GuiText (msg).GetText() + present;
                // 個数付きのメッセージを作成.
                s = string.Format(new GuiText("$area_msg_018").GetText(), s, triggerSheet.GetSortOrder().ToString(), Util.GetGuiText(itemTypeName).GetText());
            
                return s;
            }
        }
        
        return string.Empty;
    }
    
    /// <summary>
    /// Turns off centering on a child and marks the panel widgets as static before repositioning
    /// the grid.
    /// </summary>
    public override void Create(GameObject itemPrefab)
    {
        base.Create(itemPrefab);
        this.m_CenterOnChild.enabled = false;
        this.m_Panel.widgetsAreStatic = true;
        this.m_Grid.Reposition();
    }
    
    /// <summary>
    /// Fixed cell size of 800 by 300 for every tier.
    /// </summary>
    public override float cellWidth
    {
        get{return 800f;}
    }

    public override float cellHeight
    {
        get{return 300f;}
    }

    /// <summary>
    /// Repositions the grid again on start, after the items have been added.
    /// </summary>
    protected override void _OnStart()
    {
        base._OnStart();
        this.m_Grid.Reposition();
    }
    
    protected override void _OnUpdate()
    {
        base._OnUpdate();
    }
}
