using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin;
using Ixrelin.Gui;
using Ixrelin.Db;


#region -
/**
﻿* 合成素材
*/
public class GuiCardCompositMaterialList : GuiBaseList
{
    public enum Kind
    {
        Composit,       // 合成
        ClassChange,    // 転職
        Max
    }
    
    public const int MAX_MATERIAL = 5;
    public static readonly GuiCardThumbnailList.CardDisplayItem.StatusObj[] s_NeedTypes =
    {
            GuiCardThumbnailList.CardDisplayItem.StatusObj.Label_Num,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.Revival,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.Composition1,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.Composition2,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.EXP,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.AutoAbilityPlus,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.Card,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.Lock,
            GuiCardThumbnailList.CardDisplayItem.StatusObj.Warehouse,
    };
    
    private Kind m_Kind;
    private DbManager.CardInfo[] m_SaveCards;

    public Kind kind
    {
        get { return m_Kind; }
        set { m_Kind = value; }
    }
    public bool IsComposit
    {
        get { return (m_Kind == Kind.Composit); }
    }

    // 生成
    public override void Create(GameObject itemPrefab)
    {
        base.Create(itemPrefab);

        // 最大スロット数
        for (int i = 0; i < MAX_MATERIAL; i++)
        {
            Item item = new Item();
            AddItem(item);
        }

        _InVisibleScrollBar();
    }

    public void ClearSlot()
    {
        for (int i = 0; i < MAX_MATERIAL; i++)
        {
            Item item = (Item)m_ItemList[i];
            item.Set(null);
        }
    }

    /// <summary>
    /// セットした素材ID
    /// </summary>
    public int[] GetMaterialCards()
    {
        List<int> ints = new List<int>();

        DbManager.CardInfo[] cards = GetCards();
        for (int i = 0; i < cards.Length; i++)
        {
            ints.Add((int)cards[i].local_index);
        }

        return ints.ToArray();
    }

    /// <summary>
    /// セットした素材一覧
    /// </summary>
    public DbManager.CardInfo[] GetCards(bool includeEmpty = false)
    {
        List<DbManager.CardInfo> list = new List<DbManager.CardInfo>();
        for (int i = 0; i < MAX_MATERIAL; i++)
        {
            Item item = (Item)m_ItemList[i];
            DbManager.CardInfo card = (item.Info != null && item.Info.Card != null) ? item.Info.Card : null;
            if (!includeEmpty &&
                card == null)
            {
                continue;
            }
            list.Add(card);
        }
        return list.ToArray();
    }

    /// <summary>
    /// 素材のセット
    /// </summary>
    public void SetCards(List<DbManager.CardInfo> list)
    {
        ClearSlot();

        for (int i = 0; i < MAX_MATERIAL; i++ )
        {
            Item item = (Item)GetItem(i);
            for (int j = 0; j < list.Count; j++)
            {
                DbManager.CardInfo test = list[j];
                int idx = list.IndexOf(test);
                if (i != idx)
                {
                    continue;
                }

                GuiCardThumbnailList.ItemInfo info = new GuiCardThumbnailList.ItemInfo();
                info.SetCard(test);
                item.Set(info, i);
            }            
        }
    }

    public void SaveCards()
    {
        m_SaveCards = GetCards();
    }

    public void PlayCompositCardEffect()
    {
        DbManager.CardInfo[] cards = m_SaveCards;
        if(cards == null)
        {
            return;
        }

        int type = (m_Kind == Kind.Composit) ? 63 : 68;
        for(int i = 0; i < cards.Length; i++)
        {
            Item item = (Item)GetItem(i);
            Ixrelin.Effect.Api.CreateMenuEffect((Ixrelin.Effect.Constants.MenuEffectResident)(type + i), item.item.gameObject);
        }
        Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_gousei_in);

    }



    #region
    // アイテム
    public class Item : GuiBaseList.Item
    {
        private GuiCardThumbnailList.Item m_Item;
        private GuiCardThumbnailList.ItemInfo m_Info;

        public GuiCardThumbnailList.Item item
        {
            get { return m_Item; }
        }
        public GuiCardThumbnailList.ItemInfo Info
        {
            get { return m_Info; }
        }
        public DbManager.CardInfo Card
        {
            get { return (m_Info != null) ? m_Info.Card : null; }
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        public override void Setup(UnityEngine.GameObject owner, UnityEngine.GameObject go)
        {
            base.Setup(owner, go);
            GuiCardCompositMaterialList list = (GuiCardCompositMaterialList)m_BaseList;

            // use CardItem
            m_Item = new GuiCardThumbnailList.Item(0);
            m_Item.Create(go, go);
            Util.SetActive(m_Item.gameObject, true);

            // item set up
            m_Item.CardDisplayItem.ThumbnailId = -1;
            m_Item.CardDisplayItem.SetLevel(-1, -1);
            m_Item.CardDisplayItem.CreateStatus();
            m_Item.CardDisplayItem.CreatePointUp();
            m_Item.CardDisplayItem.SetUpButton(m_BaseList, owner);
            m_Item.CardDisplayItem.DeleteStatus(s_NeedTypes);

            return;
        }

        /// <summary>
        /// ロングプレスボタンの取得
        /// </summary>
        public override UnityEngine.GameObject[] GetLongPressButtonObjects()
        {
            return m_Item.CardDisplayItem.GetLongPressButtonObjects();
        }

        // 毎Update呼ばれる
        public override void OnUpdate()
        {
            base.OnUpdate();
            m_Item.OnUpdate();
        }

        /// <summary>
        /// カード情報のセット
        /// </summary>
        public void Set(GuiCardThumbnailList.ItemInfo info, int idxSlot = -1)
        {
            GuiCardCompositMaterialList list = (GuiCardCompositMaterialList)m_BaseList;

            GuiCardThumbnailList.StatusType type = GuiCardThumbnailList.StatusType.Max;

            int thumbnailId = (info != null) ? info.ImageId : -1;
            bool exist = ((thumbnailId != -1) && info.Card != null ? true : false);
            int curLevel = exist ? info.Card.level : -1;
            int maxLevel = exist ? info.Card.getMaxLevel() : -1;
            m_Info = info;
            m_Item.AppearItem(0, info);
            m_Item.CardDisplayItem.SetDefault();
            m_Item.CardDisplayItem.SetLevel(curLevel, maxLevel);
            m_Item.CardDisplayItem.ThumbnailId = thumbnailId;
            m_Item.CardDisplayItem.SetSpriteFrame((DbManager.JobCardInfo)null, (info != null ? info.Card : null));
            if ((info != null) && (info.ImageId == -1))
            {
                m_Item.CardDisplayItem.SetQuestion(true);
            }

            if (thumbnailId != -1)
            {
                switch (list.kind)
                {
                    case GuiCardCompositMaterialList.Kind.Composit:
                    {
                        bool[] bFlash = Ixrelin.Db.Api.IsTransferCardFlash();
                        
                        // 合成
                        type = GuiCardThumbnailList.StatusType.CompositMaterialCard;
                        
                        if (info != null)
                        {
                            UnityEngine.Color color = UnityEngine.Color.white;
                            if ((info.Card.IsCharmMaterial() && Ixrelin.Db.Api.IsCharmMaterialFlash()) || (info.Card.IsCharmMaterialEx() && Ixrelin.Db.Api.IsCharmMaterialExFlash()))
                            {
                                m_Item.CardDisplayItem.IsPointUp = true;
                            }

                            if (bFlash[idxSlot])
                            {
                                m_Item.CardDisplayItem.IsPointUp = true;
                                color = new UnityEngine.Color(1f, 0.8627451f, 0f);
                            }
                        
                            if (m_Item.CardDisplayItem.IsPointUp)
                            {
                                m_Item.CardDisplayItem.m_SpritePointUp.color = color;
                            }
                        }
                    }
                        break;

                    case GuiCardCompositMaterialList.Kind.ClassChange:
                        // 転職
                        type = GuiCardThumbnailList.StatusType.Default;
                        break;
                }
            }

            m_Item.CardDisplayItem.SetStatus(type, info, GuiSortCardWindow.SortKind.Rare);
            m_Item.CardDisplayItem.IsWarehouse = (exist) ? info.Card.ware_house : false;
        }

        /// <summary>
        /// 転職専用
        /// </summary>
        public void SetClassChange(GuiCardThumbnailList.ItemInfo info, DbManager.MaterialCardInfo material)
        {
            bool isValid = (info != null && info.ImageId != -1);
            bool exist = (material.local_card != null);
            bool flag = false;

            // セットする
            Set(info);

            // ゲット
            UnityEngine.GameObject cardCountObj = m_Item.CardDisplayItem.GetStatusObj(GuiCardThumbnailList.CardDisplayItem.StatusObj.Card);
            UnityEngine.GameObject lockCoutObj = m_Item.CardDisplayItem.GetStatusObj(GuiCardThumbnailList.CardDisplayItem.StatusObj.Lock);

            // ラベルの表示
            Util.SetActive(cardCountObj, isValid);
            Util.SetActive(lockCoutObj, isValid);

            // カード所持数
            int count = (material.count + material.ware_house_count);
            Util.SetText(m_Item.CardDisplayItem.m_LabelCardCount, Ixrelin.Gui.Util.GetGuiText("x" + count.ToString()), true);
            Util.SetWidgetEnable(cardCountObj, (0 < count), true);

            // プレイヤーロック数
            count = material.lock_count;
            Util.SetText(m_Item.CardDisplayItem.m_LabelLockCount, Ixrelin.Gui.Util.GetGuiText("x" + count.ToString()), true);
            Util.SetWidgetEnable(lockCoutObj, (0 < count), true);


            if (isValid)
            {
                flag = (!exist) ? true : false;
            }

            m_Item.CardDisplayItem.IsSelect = flag;

            m_Item.CardDisplayItem.RootSprite.alpha = (info == null || info.Card == null || Ixrelin.Db.Api.IsCollectionCardFlag(info.Card.getCard().getId())) ? 1f : 0.5f;
        }
    }
    #endregion
}
#endregion
