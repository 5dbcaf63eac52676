/*
 * Shows an event ranking screen as a frame-driven state machine in OnUpdateProduct.
 * StartEventRanking resets the state to Network, which queues an asynchronous ranking request,
 * polls its task id until it is gone, and then moves to Init. Init builds the layout on the first
 * pass only, fills the player's own rank, score and battle count, and fills the scroll list. After
 * the show animation ends, the screen waits in WaitSelect, where the button handlers move it to
 * the Gift or History sub-screens and back, or hide it. Every frame also refreshes the
 * remaining-time label and the open or closed event title.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Common;
using Ixrelin.App;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.Network;

public class GuiEventRanking : GuiProduct
{
    /// <summary>
    /// States run Network, NetworkEndWait, Init, WaitShow, then WaitSelect; Gift and History each
    /// return to WaitSelect once their screen is gone, and only WaitHide leads to End.
    /// </summary>
    public enum Status
    {
        Network,
        NetworkEndWait,
        Init,
        WaitShow,
        WaitSelect, // 選択待ち.
        Gift, // 賞品一覧.
        GiftEndWait, // 賞品一覧終了待ち.
        History,
        HistoryEndWait,
        WaitHide,

        End
    }
    
    public Status status
    {
        get { return this.m_Status; }
    }
    
    /// <summary>
    /// Restarts the whole flow, so each call fetches the ranking again. Setting tab 0 can raise its
    /// change event, but the tab handler then sees the Network state and returns, so the Top list
    /// is built by Init instead.
    /// </summary>
    public void StartEventRanking()
    {
        this._WakeUpProduct();
        this.m_Status = Status.Network;
        this._rankingType = RankingType.Top;
        if (this._tabs != null)
        {
            this._tabs[0].value = true;
        }
    }
    
    enum RankingType
    {
        Top,
        Near
    }
    
    public const int MAX_ITEM = 8;
    
    /// <summary>
    /// Index 0 is the Top tab and index 1 the Near tab; stays null until Init has built the layout
    /// the first time.
    /// </summary>
    UIToggle[] _tabs = null;
    int m_Result = -1; // 結果.
    Status m_Status = Status.Network; // ロード終了待ち.
    RankingType _rankingType;
    GuiRankingItemList _itemList;
    UILabel _rankingNameLabel;
    /// <summary>
    /// Set once the layout has been created, so later passes through Init only refresh the data.
    /// </summary>
    bool initializeCreate = false;
    
    UISprite[] _openSprites;
    UILabel[] _openLabels;
    UILabel[] _closeLabels;
    UILabel _restTimeLabel;
    
    /// <summary>
    /// Left at its default of DateTime.MinValue when Init finds no active event, so the remaining
    /// time is negative and the closed title shows.
    /// </summary>
    DateTime _endTimeUTC;
    
    /// <summary>
    /// Task id returned by AddMainAsyncCommand; NetworkEndWait leaves only when that id no longer
    /// exists.
    /// </summary>
    uint _taskid;

    public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
    {
        // 共通初期化.
        base.Init(tag);

        m_bIsCanFocus = true;
    }

    protected override void OnStartProduct()
    {
        m_bIsSkipShowAction = true;
        base.OnStartProduct();
    }

    protected override void OnDestroyProduct()
    {
        base.OnDestroyProduct();
        GuiManager.Instance.SetPrevMenuFinish();
    }
    
    /// <summary>
    /// Shows the Top or Near record list in the shared item list, adding items when there are too
    /// few and hiding the extra ones. The label text array is indexed by the enum value, so Top (0)
    /// uses "$rank_tp_btn" and Near (1) uses "$rank_ar_btn".
    /// </summary>
    void _ChangeRankingType(RankingType type)
    {
        this._rankingType = type;
        string[] titleSwitch = {
            "$rank_tp_btn",
            "$rank_ar_btn",
        };
        
        Util.SetText(this._rankingNameLabel,Util.GetGuiText(titleSwitch[(int)this._rankingType]));
        
        DbManager.RankingData rankingList = DbManager.Instance.EventRanking;
        List<DbManager.RankingRecordDetail> records = null;
        switch(this._rankingType)
        {
        case RankingType.Top:
            if(rankingList.topRanking != null)
            {
                records = rankingList.topRanking;
            }
            break;
        case RankingType.Near:
            if(rankingList.myRanking != null)
            {
                records = rankingList.myRanking;
            }
            break;
        }
        
        // When the chosen list is null, the items keep their old contents and only the label and
        // positions change.
        if(records != null)
        {
            int current = this._itemList.ItemCount;
            // For example, 5 existing items and 8 records give 3 new items named ranking5 to
            // ranking7; with more items than records the count is negative and nothing is created.
            int createNum = records.Count - current;
            GuiRankingItemList.Item item;
            
            for(int i=0;i<createNum;++i)
            {
                item = new GuiRankingItemList.Item("ranking" + (i + current).ToString(), null, 0, 0, 0, true);
                this._itemList.AddItem(item);
                item.gameObject.AddComponent<GuiProduct>();
                item.Initialize();
            }
            // Item i always shows record i, and each is reactivated in case an earlier, shorter
            // list hid it.
            for(int i=0;i<records.Count;++i)
            {
                item = this._itemList.GetItemIndex(i) as GuiRankingItemList.Item;
                item.gameObject.SetActive(true);
                item._player = records[i].player;
                item._info.OuterPlayer = records[i].player;
                item._info.Rank = records[i].rank;
                item._info.Score = records[i].score;
                item._info.BattleCount = records[i].count;
                item._info.Refresh = true;
            }
            int usedRecordCount = records.Count;
            // For example, 10 items and 6 records hide items 6 through 9; the list never shrinks,
            // it only hides.
            for(int i=0;i<(this._itemList.ItemCount - records.Count);++i)
            {
                GuiBaseList.Item item2 = this._itemList.GetItemIndex(i + usedRecordCount);
                item2.gameObject.SetActive(false);
            }
        }
        
        // Passes true only for the Near list.
        this._itemList.UpdatePosition(this._rankingType == RankingType.Near ? true : false);
    }


    /// <summary>
    /// Advances the state machine by at most one step per frame, then always runs the
    /// remaining-time update below.
    /// </summary>
    protected override void OnUpdateProduct()
    {
        base.OnUpdateProduct();
        
        PreciseTime now = Ixrelin.App.Api.GetPreciseTime();

        switch (m_Status)
        {
        // Clears the social time and queues the event ranking request; the state changes at once,
        // so the request is queued only once per start.
        case Status.Network:
        {
            NetworkManager.clearSocialTime();
                    this._taskid = Ixrelin.App.Api.AddMainAsyncCommand(
                        NetworkManager.execOriginalCommandCoordinate,
                        new NetworkManager.OriginalCommandArg(NetworkManager.execEventRanking)
                        );
            this.m_Status = Status.NetworkEndWait;
            break;
            }
        // Waits for the request task to finish; success and failure are not told apart here.
        case Status.NetworkEndWait:
            {
                if (!Ixrelin.App.Api.IsExistTaskId(this._taskid))
                {
                    this.m_Status = Status.Init;
                }
                break;
            }
        // Picks the active event, builds the layout if needed, fills the player's data and the
        // list, and starts the show animation.
        case Status.Init:
        {
            DateTime UTCDate = Ixrelin.Db.Api.GetUTCDate();
            Ixrelin.DataSheet.SheetData2.DataRecord info = null;
            // The first record whose start is strictly before now and whose end is at or after now
            // wins; its end time drives the countdown.
            foreach(Ixrelin.DataSheet.SheetData2.DataRecord it in Ixrelin.DataSheet.SheetData2.GetRecords())
            {
                DateTime st = Ixrelin.Db.Api.GetAppUTCTimeFromTime((ulong)it.GetStartTimeValue());
                DateTime ed = Ixrelin.Db.Api.GetAppUTCTimeFromTime((ulong)it.GetEndTimeValue());
                if(st < UTCDate && ed >= UTCDate)
                {
                    this._endTimeUTC = ed;
                    info = it;
                    break;
                }
            }
            
            // Layout creation runs only once per instance; the event title text is set here from
            // the record found in this first pass only.
            if(!this.initializeCreate)
            {
                GuiMainMenu.TabKind tab = GuiManager.Instance.GetMenuModeToTab(GuiManager.MenuMode.EventRanking);
                GuiManager.Instance.CreateMainMenuBg(this, tab);
                
                GuiProduct host = Ixrelin.Gui.Util.GetProduct<GuiProduct>(gameObject);
                GameObject layout;
                layout = this.GetLayoutControl("UniqueName");
                UILabel title = Util.GetComponent<UILabel>(layout, "Label_Title");
                Util.SetText(title,Util.GetGuiText("$rank_type01"));
                
                layout = this.GetLayoutControl("UniqueName_10");
                UISprite titleIcon = Util.GetComponent<UISprite>(layout, "Sprite_Icon",false);
                if(titleIcon)
                {
                    titleIcon.atlas = Ixrelin.Gui.GuiManager.Instance.GetAtlas(Ixrelin.Gui.GuiManager.AtlasResource.ResidentIcon);
                    titleIcon.spriteName = "icon_rank005";
                }
                
                layout = this.GetLayoutControl("UniqueName_01");
                this._restTimeLabel = Util.GetComponent<UILabel>(layout, "Label_Point");
                
                // Wires the two tabs; their order in _tabs must match the indices that the tab
                // handlers read.
                layout = this.GetLayoutControl("UniqueName_12");
                this._tabs = new UIToggle[2];
                GameObject tagData;
                tagData = Util.FindAllChildrenGameObject(layout,"Tab01");
                UIToggle topRankingToggle = Util.GetComponent<UIToggle>(tagData,"Button");
                // The handlers are bound by method name, so renaming __OnClickTopRunking or
                // __OnClickNearRunking breaks the tabs.
                topRankingToggle.onChange.Add(new EventDelegate(this,"__OnClickTopRunking"));
                this._tabs[0] = topRankingToggle;
                UILabel topRankingLabel = Util.GetComponent<UILabel>(tagData,"Label01");
                Util.SetText(topRankingLabel,Util.GetGuiText("$rank_tp_btn"));
                tagData = Util.FindAllChildrenGameObject(layout,"Tab02");
                UIToggle nearRankingToggle = Util.GetComponent<UIToggle>(tagData,"Button");
                nearRankingToggle.onChange.Add(new EventDelegate(this,"__OnClickNearRunking"));
                this._tabs[1] = nearRankingToggle;
                UILabel nearRankingLabel = Util.GetComponent<UILabel>(tagData,"Label01");
                Util.SetText(nearRankingLabel,Util.GetGuiText("$rank_ar_btn"));
                
                layout = this.GetLayoutControl("Label_Message");
                Util.SetText(Util.GetComponent<UILabel>(layout,"Label_Point"),Util.GetGuiText("$rank_exp01"));
                
                layout = this.GetLayoutControl("UniqueName_06");
                UIGrid grid = Util.GetComponent<UIGrid>(layout, "UIGrid");
                grid.enabled = false;
                UIScrollBar scrollBar = Util.GetComponent<UIScrollBar>(layout,"Scroll Bar",true);
                
                List<UILabel> openLabels = new List<UILabel>();
                List<UISprite> openSprites = new List<UISprite>();
                List<UILabel> closeLabels = new List<UILabel>();
                
                // The event title, the self score display and the scroll title are made from
                // resident prefabs under the grid and handed to the item list further down.
                GameObject eventTitle = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack,GuiManager.ResidentResource.g_RankingEventTitle.ToString()));
                Ixrelin.Effect.Util.SetParent(eventTitle, grid.gameObject);
                UILabel eventTitleLabel = Util.GetComponent<UILabel>(eventTitle,"Label_Title");
                if(info != null)
                {
                    Util.SetText(eventTitleLabel,Util.GetGuiText(info.GetMaterial()));
                }
                openLabels.Add(eventTitleLabel);
                UILabel eventSubTitle = Util.GetComponent<UILabel>(eventTitle,"Label_SubTitle");
                Util.SetText(eventSubTitle,Util.GetGuiText("$rank_sbttl01"));
                openLabels.Add(eventSubTitle);
                UILabel eventCloseLabel = Util.GetComponent<UILabel>(eventTitle,"Label_Close");
                Util.SetText(eventCloseLabel,Util.GetGuiText("$rank_sbttl01ed"));
                closeLabels.Add(eventCloseLabel);
                openSprites.Add(Util.GetComponent<UISprite>(eventTitle,"Sprite_Line"));
                openSprites.Add(Util.GetComponent<UISprite>(eventTitle,"Sprite_Line2"));
                // Open labels and sprites show while the event runs; close labels show after it
                // ends.
                this._openLabels = openLabels.ToArray();
                this._openSprites = openSprites.ToArray();
                this._closeLabels = closeLabels.ToArray();
                
                GameObject selfScoreDisplay = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack,GuiManager.ResidentResource.g_RankingSelfDisplay2.ToString()));
                Ixrelin.Effect.Util.SetParent(selfScoreDisplay, grid.gameObject);
                UILabel rankingName = Util.GetComponent<UILabel>(selfScoreDisplay,"Label_RankTitle");
                Util.SetText(rankingName,Util.GetGuiText("$rank_rnk"));
                UILabel battleCountName = Util.GetComponent<UILabel>(selfScoreDisplay,"Label_TurnTitle");
                Util.SetText(battleCountName,Util.GetGuiText("$rank_gcnt"));
                UILabel battleScoreName = Util.GetComponent<UILabel>(selfScoreDisplay,"Label_ScoreTitle");
                Util.SetText(battleScoreName,Util.GetGuiText("$rank_bscr"));
                UILabel messageLabel = Util.GetComponent<UILabel>(selfScoreDisplay,"Label_Message");
                Util.SetText(messageLabel,Util.GetGuiText("$rank_exp01"));
                // The gift and history buttons call their handlers by method name on this object.
                GameObject giftButton = Util.SetUpButton(selfScoreDisplay,gameObject,"__OnClickGift",new GuiText("$rank_p_btn").GetText(),"Button_gift");
                Util.SetUpButtonSE(giftButton,Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
                GameObject historyButton = Util.SetUpButton(selfScoreDisplay,gameObject,"__OnClickHistory",new GuiText("$rank_p_rnk").GetText(),"Button_history");
                Util.SetUpButtonSE(historyButton,Ixrelin.Gui.Constants.SoundEffectKind.system_se_decision_01);
                
                UILabel rankingSelfLabel =Util.GetComponent<UILabel>(selfScoreDisplay,"Label_Title");
                Util.SetText(rankingSelfLabel,Util.GetGuiText("$rank_bscr"));
                
                GameObject scrollTitle = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack,GuiManager.ResidentResource.g_RankingScrollTitle.ToString()));
                Ixrelin.Effect.Util.SetParent(scrollTitle, grid.gameObject);
                this._rankingNameLabel = Util.GetComponent<UILabel>(scrollTitle,"Label_Title");
                
                // The item list lives on the "UniqueName_06" layout and is created only once;
                // _ChangeRankingType reuses it on later passes.
                this._itemList = layout.AddComponent<GuiRankingItemList>();
                this._itemList.Create(Ixrelin.Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack,GuiManager.ResidentResource.g_LayoutRankingScrollItem.ToString()));
                this._itemList.scrollBar = scrollBar;
                this._itemList.eventTitle = eventTitle;
                this._itemList.selfDisplay = selfScoreDisplay;
                this._itemList.scrollTitle = scrollTitle;
                this.initializeCreate = true;
            }
            
            // This part runs on every Init, so the player's data is refreshed after each new
            // request.
            DbManager.RankingData rankingList = DbManager.Instance.EventRanking;
            
            {
                GameObject score = Util.FindAllChildrenGameObject(this._itemList.selfDisplay,"Score");
                UILabel battleScoreName = Util.GetComponent<UILabel>(score,"Label_ScoreTitle");
                Util.SetText(battleScoreName,Util.GetGuiText("$rank_bscr"));
                GameObject turn = Util.FindAllChildrenGameObject(score,"Turn");
                UILabel battleCount = Util.GetComponent<UILabel>(score,"Label_Turn");
                // Reads myRecords[0] only when the list holds at least one record.
                if(rankingList.myRecords != null && rankingList.myRecords.Count > 0)
                {
                    Util.SetText(battleCount,Util.GetGuiText(rankingList.myRecords[0].count.ToString()));
                }
            }
            
            // Rank, score and last ranking indices all stay 0 when there is no own record or the
            // first one is null.
            int mineScore = 0;
            int mineRank = 0;
            int lastEventRank = 0;
            int lastWeeklyRank = 0;
            
            List<DbManager.RankingRecord> records = rankingList.myRecords;
            if(records != null && records.Count > 0)
            {
                DbManager.RankingRecord mine = records[0];
                if (mine != null)
                {
                    mineScore = mine.score;
                    mineRank = mine.rank;
                    lastEventRank = DbManager.Instance.lastEventRankingIndex;
                    lastWeeklyRank = DbManager.Instance.lastWeeklyRankingIndex;
                }
            }
            
            this._itemList.Rank = mineRank;
            this._itemList.Score = mineScore;
            this._itemList.LastEventRank = lastEventRank;
            this._itemList.LastWeeklyRank = lastWeeklyRank;
            this._itemList.eventRanking = true;
            
            // Rebuilds the list for the current tab, which StartEventRanking has reset to Top.
            this._ChangeRankingType(this._rankingType);
            ShowHideLayoutControl(true);
            
            m_Status = Status.WaitShow;
            break;
        }
        // Polls the show animation; user input stays blocked until WaitSelect is reached.
        case Status.WaitShow:
        {
            // 表示終了確認.
            if (IsShowHideLoopLayoutControl(true))
            {
                GuiManager.Instance.SetNextMenuFinish();
                m_Status = Status.WaitSelect;
            }
            break;
        }
        // Opens the gift list as a singleton and then waits for it to be destroyed.
        case Status.Gift:
        {
            Util.CreateSingleton<GuiRankingGift>(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutRankingGiftList.ToString());
            m_Status = Status.GiftEndWait;        

            break;
        }
        // Returns to WaitSelect once no gift product is found.
        case Status.GiftEndWait:
        {
            GuiRankingGift product = GuiManager.Instance.GetProduct<GuiRankingGift>();
            if (product == null)
            {
                m_Status = Status.WaitSelect;
            }
            break;
        }
        case Status.History:
        {
            Util.CreateSingleton<GuiRankingHistory>(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutRankingEventHistory.ToString());
            m_Status = Status.HistoryEndWait;        

            break;
        }
        case Status.HistoryEndWait:
        {
            GuiRankingHistory product = GuiManager.Instance.GetProduct<GuiRankingHistory>();
            if (product == null)
            {
                m_Status = Status.WaitSelect;
            }
            break;
        }

        // Reached through OnHide; puts the product to sleep once the hide animation ends, which
        // makes GetResult return m_Result.
        case Status.WaitHide:
        {
            // ２D破棄させます.
                    if (IsHideLoop) {
                _SleepProduct();
                m_Status = Status.End;
            }
            break;
        }
        case Status.WaitSelect: //Gift OR Close.
            break;
        }
        
        // Skipped until Init has created the layout; after that it runs every frame in every
        // state.
        if(this._restTimeLabel != null)
        {
            DateTime now2 = Ixrelin.Db.Api.GetUTCDate();
            DateTime end = this._endTimeUTC;
            TimeSpan rest = end  - now2;
            // After the end time, the title switches to its closed form and the remaining-time
            // text is cleared.
            if(rest < TimeSpan.Zero)
            {
                foreach(UILabel label in this._openLabels)
                {
                    Util.SetWidgetEnable(label.gameObject,false);
                }
                foreach(UISprite sprite in this._openSprites)
                {
                    Util.SetWidgetEnable(sprite.gameObject,false);
                }
                foreach(UILabel label in this._closeLabels)
                {
                    Util.SetWidgetEnable(label.gameObject,true);
                }
                Util.SetText(this._restTimeLabel,Util.GetGuiText(string.Empty));
            }
            else
            {
                foreach(UILabel label in this._openLabels)
                {
                    Util.SetWidgetEnable(label.gameObject,true);
                }
                foreach(UISprite sprite in this._openSprites)
                {
                    Util.SetWidgetEnable(sprite.gameObject,true);
                }
                foreach(UILabel label in this._closeLabels)
                {
                    if(label != null) Util.SetWidgetEnable(label.gameObject,false);
                }
                // The first pair of time parts is added only when its first part is not "0"; parts
                // 2 and 3 are always shown.
                string[] _time = Util.GetTimeString(rest);
                string rt = string.Empty;
                if(_time[0] != "0")
                {
                    rt += _time[0];
                    rt += _time[1];
                }
                rt += _time[2];
                rt += _time[3];
                Util.SetText(this._restTimeLabel,Util.GetGuiText(string.Format(new GuiText("$rank_rest").GetText(),rt)));
            }
        }
    }
    
    /// <summary>
    /// Any hide moves the state machine to WaitHide, whatever state it was in.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();
        m_Status = Status.WaitHide;
    }

    /// <summary>
    /// Returns true, which blocks input, unless the screen is in WaitSelect and the Android back
    /// key is not set to go home.
    /// </summary>
    bool _IsUserDisable()
    {
        if (m_Status != Status.WaitSelect)
        {
            return true;
        }

        if (GuiManager.Instance.IsAndroidBackKeyToHome())
        {
            // ホームキーが有効なら何もしない.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Enables tab buttons only in WaitSelect; bEnableCollision is left unchanged.
    /// </summary>
    public override bool IsEnableTabButton(ref bool bEnableCollision)
    {
        switch (m_Status)
        {
        default: return false;
        case Status.WaitSelect: break; // 入力待ち.
        }

        return true;
    }
    
    // 結果.
    public int GetResult()
    {
        // Returns -1 until the state machine has reached End.
        if (m_Status == Status.End)
        {
            return m_Result;
        }
        return -1;
    }
    
    void __OnClickFacebook()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickFacebook()" : string.Empty);
    }

    /// <summary>
    /// Only changes the state; OnUpdateProduct opens the gift screen on the next frame.
    /// </summary>
    void __OnClickGift()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickGift()" : string.Empty);
        if (this._IsUserDisable())
        {
            return;
        }

        this.m_Status = Status.Gift;
        
    }

    void __OnClickHistory()
    {
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickHistory()" : string.Empty);
        if (this._IsUserDisable())
        {
            return;
        }

        this.m_Status = Status.History;
    }
    
    /// <summary>
    /// Returns early when the toggle is off, so only the tab being switched on acts, and switching
    /// to the tab already shown does nothing.
    /// </summary>
    void __OnClickTopRunking()
    {
        if (this._IsUserDisable() || this._tabs[0].value == false)
        {
            return;
        }
        
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickTopRunking()" : string.Empty);
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
        if(this._rankingType != RankingType.Top)
        {
            this._ChangeRankingType(RankingType.Top);
        }
    }
    
    void __OnClickNearRunking()
    {
        if (this._IsUserDisable() || this._tabs[1].value == false)
        {
            return;
        }
        
        Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickNearRunking()" : string.Empty);
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_cursor_01);
        if(this._rankingType != RankingType.Near)
        {
            this._ChangeRankingType(RankingType.Near);
        }
    }
    
    /// <summary>
    /// Hiding leads through OnHide to WaitHide and then End.
    /// </summary>
    void __OnClickClose()
    {
       Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickClose()" : string.Empty);
        if (this._IsUserDisable())
        {
            return;
        }

        this.Hide();
    }


}
