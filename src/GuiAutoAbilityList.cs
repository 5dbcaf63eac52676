/*
 * Fills a recycling list with auto abilities and lets whole attribute categories be hidden.
 * _Create, or its synchronous Create wrapper, builds the row cells and clears the masks.
 * _BuildListInfo then picks the source list, drops masked categories and wraps each entry in an
 * ItemInfo, which the base list hands to Item.SetItem for drawing through AbilityDisplayItem.
 * Masks are indexed through _ConvIndex by position in
 * GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable, so the table order and the mask slots must
 * stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GuiUtil = Ixrelin.Gui.Util;
using DatabaseApi = Ixrelin.Db.Api;
using Db = Ixrelin.Db;
using DbManager = Ixrelin.Db.DbManager;

using GuiManager = Ixrelin.Gui.GuiManager;
using WrapperApi = Ixrelin.Gui.Api;
using ConstValue = Ixrelin.Gui.Constants;

using uint32 = System.UInt32;
using SkillRecord = Ixrelin.DataSheet.SkillSheet3.SkillRecord;     // AUTO_ABILITY
using Record = Ixrelin.DataSheet.RecordSheet18.Record;      // ABILITY


public class GuiAutoAbilityList : GuiCycleList
{
    // ======================================================================
    //! @brief　AbilityのUIを制御するクラス
    public class AbilityDisplayItem
    {
        GameObject m_Obj;
        GameObject m_ButtonObj;

        public UILabel m_LabelName;
        public UILabel m_LabelLevel;
        public UILabel m_LabelLevelMax;
        public UILabel m_LabelHelp;
        public UISprite m_SpriteIcon;
        public UISprite m_SpriteHelpIcon;
        public UISprite m_Sprite_PlusIcon;
        public UISprite m_Sprite_RedBase;

        GuiAbilityList.AbilityItem.RangeIconInfo m_RangeIconInfo;

        public AbilityDisplayItem( GameObject go )
        {
            m_Obj = go;

            // The card overload hides this button child when the card has no ability.
            m_ButtonObj = GuiUtil.FindAllChildrenGameObject( go, "Button" );

            var line = GuiUtil.GetComponent<UISprite>( go, "Sprite_Line01" );
            // Reparents the separator line sprite directly under the row object.
            Ixrelin.Effect.Util.SetParent( line.gameObject, go );

            m_LabelName = GuiUtil.GetComponent<UILabel>( go, "Label_Name" );

            m_LabelLevel = GuiUtil.GetComponent<UILabel>( go, "Label_Level" );
            m_LabelLevelMax = GuiUtil.GetComponent<UILabel>( go, "Label_Max" );
            GuiUtil.SetLabelLvMaxColor( m_LabelLevelMax );

            m_LabelHelp = GuiUtil.GetComponent<UILabel>( go, "Label_Help" );
            GuiUtil.SetupElectricBulletinBoard( m_LabelHelp );

            m_SpriteIcon = GuiUtil.GetComponent<UISprite>( go, "Sprite_Icon" );
            m_SpriteHelpIcon = GuiUtil.GetComponent<UISprite>( go, "Sprite_HelpIcon" );
            m_Sprite_PlusIcon = GuiUtil.GetComponent<UISprite>( go, "Sprite_PlusIcon" );
            m_Sprite_RedBase = GuiUtil.GetComponent<UISprite>( go, "Sprite_RedBase" );

            // Range icons go through the shared GuiAbilityList helper, so this list and the
            // ability list show targets the same way.
            m_RangeIconInfo = new GuiAbilityList.AbilityItem.RangeIconInfo( go );
        }

        public GameObject Obj { get { return m_Obj; } }

        // カードアビリティ
        public void Set( DbManager.CardInfo card )
        {
            var cardMaxLevel = card.getCard().GetRarity() - 1;
            var aniMaxLevel = GuiUtil.GetCardAbilityMaxLevel( card.getCard() );
            Record ability = card.getAbility();
            // Without an ability, the row's button is hidden and the method returns early, leaving
            // the other labels as they were.
            bool isSetActive = ability != null;
            GuiUtil.SetActive( m_ButtonObj, isSetActive );
            if (!isSetActive)
            {
                return;
            }

            var attributeType = (DatabaseApi.CARD_ATTRIBUTE_TYPE)card.getCard().GetAttribute();
            // The target type is read from the ability record and passed to the range icons at the
            // end of the method.
            var targetType = (DatabaseApi.CARD_ABILITY_TARGET_TYPE)ability.GetSbyteValue33();
            var fontColor = GuiUtil.GetAttributeFontColor( attributeType );

            GuiUtil.SetText( m_LabelName, GuiUtil.GetGuiText( ability != null ? ability.GetTextValue08() : string.Empty ) );
            GuiUtil.SetLabelEffectColor( m_LabelName, fontColor );

            GuiUtil.SetText( m_LabelLevel, GuiUtil.GetGuiText( GuiUtil.GetLvStr( card.ability_level, false ) ) );
            // The level label's colour is chosen by comparing the current level with the computed
            // maximum.
            GuiUtil.SetLabelLvColor( m_LabelLevel, card.ability_level, aniMaxLevel );
            GuiUtil.SetText( m_LabelLevelMax, GuiUtil.GetGuiText( GuiUtil.GetLvStr( aniMaxLevel, true ) ) );
            // The help text key is the name key with "h" appended.
            GuiUtil.SetText( m_LabelHelp, GuiUtil.GetGuiText( ability != null ? (ability.GetTextValue08() + "h") : string.Empty ) );
            GuiUtil.SetSprite( m_SpriteIcon, GuiUtil.GetCardAttributeIcon( attributeType ) );

            m_RangeIconInfo.Set( targetType );
        }

        // Auto Ability
        public void Set(DbManager.AutoAbilityItem item)
        {
            bool hasItem = item != null;
            // An awakened item in slot 0 shows placeholder name and help keys and a question icon,
            // even without an ability record.
            bool isAwake = hasItem && item.awake && item.ability_index == 0;
            SkillRecord ability = hasItem ? item.GetAutoAbility() : null;
            bool hasAbility = ability != null;
            bool drawIcon = hasAbility || isAwake;

            GuiUtil.SetEnable( m_LabelLevel, false );
            GuiUtil.SetEnable( m_LabelLevelMax, false );
            GuiUtil.SetText( m_LabelName, GuiUtil.GetGuiText( hasAbility ? ability.GetText01() : isAwake ? "$card_comp_029" : string.Empty) ); //UniqieName
            GuiUtil.SetText( m_LabelHelp, GuiUtil.GetGuiText( hasAbility ? item.GetHelp() : isAwake ? "$card_comp_030" : string.Empty ) ); //HelpText
            GuiUtil.SetEnable( m_SpriteIcon, drawIcon );
            GuiUtil.SetEnable( m_SpriteHelpIcon, drawIcon );
            GuiUtil.SetEnable( m_Sprite_PlusIcon, hasItem && item.awake );

            if (drawIcon)
            {
                // Real abilities take their type icon from the skill atlas; the awakened
                // placeholder uses the build atlas.
                GuiUtil.SetAtlas( m_SpriteIcon, GuiManager.Instance.GetAtlas(hasAbility? GuiManager.AtlasResource.SkillIcon : GuiManager.AtlasResource.Build) );
                GuiUtil.SetSprite( m_SpriteIcon, hasAbility ? GuiUtil.GetAutoAbilityTypeIcon( ability.GetFlag04() ) : isAwake ? "icon_question" : string.Empty);
                // Dims the row when the item is marked ignore_subdeck. For example, ignore_subdeck
                // true gives 0.3; false, or no item, gives 1.0.
                var alpha = hasItem ? item.ignore_subdeck ? 0.3f : 1.0f : 1.0f; 
                GuiUtil.SetAlpha( m_LabelName, alpha );
                GuiUtil.SetAlpha( m_LabelHelp, alpha );
                GuiUtil.SetAlpha( m_SpriteIcon, alpha );
                GuiUtil.SetAlpha( m_SpriteHelpIcon, alpha );
                GuiUtil.SetAlpha( m_Sprite_PlusIcon, alpha );
            }

            // Passes the enum's MAX value rather than a real target type.
            m_RangeIconInfo.Set (DatabaseApi.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_MAX);
        }


        public void SetEnableHelp(bool bEnable)
        {
            GuiUtil.SetEnable( m_LabelHelp, bEnable );
            GuiUtil.SetEnable(m_SpriteHelpIcon, bEnable);
        }

        public void SetEnableRedBack( bool bEnable )
        {
            GuiUtil.SetEnable( m_Sprite_RedBase, bEnable );
        }
    }


    // ======================================================================
    //! @brief　リスト情報
	public class ItemInfo : GuiCycleList.ItemInfo
	{
		/// <summary>
		/// Holds a reference to the source list entry, not a copy.
		/// </summary>
		public DbManager.AutoAbilityItem m_Item;
	
		public ItemInfo( DbManager.AutoAbilityItem item )
		{
			m_Item = item;
		}
	};

    // ======================================================================
    //! @brief　リストアイテム
	public class Item : GuiCycleList.Item
	{
        AbilityDisplayItem m_AbilityDisplayItem;

		public Item()
            : base()
		{
		}

		// 初期化
		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );

			m_AbilityDisplayItem = new AbilityDisplayItem( go );

            // Cells start inactive until the base list uses them.
            GuiUtil.SetActive( gameObject, false );
        }

		// リストアイテム情報を設定
		public override void SetItem( int idxList, GuiCycleList.ItemInfo itemInfo )
		{
			// The cast requires this list's ItemInfo; any other subtype throws
			// InvalidCastException.
			var itemInfoZenithSkill = (ItemInfo)itemInfo;
			base.SetItem( idxList, itemInfo );

            m_AbilityDisplayItem.Set( itemInfoZenithSkill.m_Item );
		}

		// 表示を初期化
		public override void ClearItem()
		{
			base.ClearItem();
		}
    };

    // ======================================================================

	List<DbManager.AutoAbilityItem> m_AutoAbilityItemList = null;

    /// <summary>
    /// One flag per category, in table order. True means the category is hidden from the list.
    /// </summary>
    bool[] m_MaskArray = new bool[ GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable.Length ];
	
	// ======================================================================
	// 設定
	// ======================================================================
    public override float cellHeight { get { return 160; } }
    public List<DbManager.AutoAbilityItem> AutoAbilityItemList { get { return m_AutoAbilityItemList; } set { m_AutoAbilityItemList = value; } }

	// ======================================================================
	// プレハブから作成
	public IEnumerator _Create( GameObject itemPrefab )
    {
        base.Create( itemPrefab );

		m_bSkipReposition = true;		// 常に中央にくるので実行しないでよい
		m_EnableScrollFromItemCount = false;	// アイテム数よりスクロールは実行しない
		m_Panel.widgetsAreStatic = false;	// WidgetのPositionがリアルタイムで変化する

		// リストを上から作成するステップに入る
		m_CenterOnChild.enabled = false;

		// Creates m_MaxRowScreen + 1 reusable cells in total.
		for(int i=0; i<m_MaxRowScreen+1; i++)
		{
			// リストアイテムを作る
			var itemData = new Item();
			AddItem( itemData );

            // Yields only when the init timer requests a step.
            if (GuiUtil.s_InitTimer.IsStep())    // ステップ実験用
            {
                yield return null;
                GuiUtil.s_InitTimer.Start();
            }
		}

        // マスク情報もあるので、リストを作る前にInit()を読んではだめ。
        for (int i = 0; i < m_MaskArray.Length; i++ )
        {
            // Clearing the masks here, after the cells exist, makes every category start visible.
            m_MaskArray[i] = false;
        }
	}

    // オリジナルのCreateはIEnumeratorを使った非同期のものなので、同期版を作る
    public override void Create(GameObject itemPrefab)
    {
        // Runs the coroutine to completion within this one call; each yield simply loops again.
        IEnumerator ie = _Create(itemPrefab);
        while (ie.MoveNext()) ;
    }

	// ======================================================================
	// 状態遷移
	// ======================================================================

	protected override void _BuildListInfo()
	{
        List<DbManager.AutoAbilityItem> items = null;

        //外部指定があれば外部情報を元にリストを作る
		var hasItemList = m_AutoAbilityItemList != null;
		// When the list comes from the deck, entries without an ability record are dropped. An
		// externally supplied list keeps them, so awakened placeholders can appear.
		var hasEmptyItemFlag = hasItemList == false;

		//外部情報がなければサブデッキの現在セットを使ってリストを作る
		if (hasItemList == true)
		{
			items = m_AutoAbilityItemList;
		}
		else
		{
			int deckIndex = GuiCardDeckList.GetCurrentDeck();
			// The deck index comes from GuiCardDeckList, and the list is fetched fresh on every
			// build.
			items = DatabaseApi.GetAutoAbilityList( deckIndex );
		}

		for( int i = 0; i < items.Count; ++i )
		{
			var item = items[i];

			var ability = item.GetAutoAbility();
			if (hasEmptyItemFlag == true && ability == null)
			{
				continue;
			}

            if ( ability != null )
            {
                var key = (DbManager.AutoAbilityAttirbute)ability.GetFlag04();
                // For example, with RAID masked, GetMask returns true for a raid ability and the
                // entry is skipped. Entries without an ability are never masked.
                if ( GetMask( key ) )
                {
                    continue;
                }
            }

			var itemInfo = new ItemInfo( items[i] );		// アイテムはm_AutoAbilityItemListのものをそのまま参照している
			m_ItemInfoList.Add( itemInfo );
		}
	}

    // DbManager.AutoAbilityAttirbute をプルダウンメニューの並び順とマスク配列の順に変換する
    int _ConvIndex( DbManager.AutoAbilityAttirbute kind )
    {
        // A linear search by table position: PARAM maps to 0 and RAID to 3.
        for( int i=0; i<GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable.Length; i++ )
        {
            if( kind == GuiAutoAbilityWindow.m_AutoAbilityAttirbuteTable[i] )
            {
                return i;
            }
        }

        // An unknown kind logs a warning (with text only when IsTTY) and falls back to slot 0, so
        // it shares the first category's mask.
        GuiUtil.ConsoleLogWarning( MainLoop.IsTTY() ? "GuiAutoAbilityList Data Error Found! DbManager.AutoAbilityAttirbute: " + (int)kind : string.Empty );

        return 0;
    }

    /// <summary>
    /// 指定したカテゴリの表示／非表示
    /// </summary>
    public void SetMask( DbManager.AutoAbilityAttirbute kind, bool bEnable )
    {
        // SetMask only records the flag; ReBuild must follow for the list to change.
        var stylesheetIdx = _ConvIndex( kind );
        m_MaskArray[stylesheetIdx] = bEnable;
    }

    /// <summary>
    /// 指定したカテゴリの表示／非表示のチェック
    /// </summary>
    public bool GetMask( DbManager.AutoAbilityAttirbute kind )
    {
        var stylesheetIdx = _ConvIndex( kind );
        return m_MaskArray[stylesheetIdx];
    }

    /// <summary>
    /// 画面内にすべての要素が収まっていたら、入力を無効にする
    /// </summary>
    public void SetScrollColliderIfNeed()
    {
        // In baseClipRegion, w holds the clip height.
        var scrollRect = scrollView.panel.baseClipRegion;
        float itemTotalHeight = m_ItemInfoList.Count * cellHeight;
        // For example, 5 items × 160 = 800 against a 600-high clip enables the collider. 3 items
        // give 480, so the collider is disabled.
        SetColliderEnable( scrollRect.w <= itemTotalHeight ); // itemが表示領域よりもすくないなら無効にする
    }
};
