/*
 * Three GuiInformationInfo subclasses fill the shared m_Labels list and supply a billboard string
 * from different sources, then start an image load through the base class.
 * GuiStoryLineInformationInfo copies a story item's label list, and GuiRealInformationInfo stores
 * two fields of an information item. GuiBillBoardInformationInfo takes its text and image ids
 * directly, leaves m_Labels empty and reports IsBuildParts as false. Before building, it writes
 * the text and atlas into a caller-supplied label and sprite. GuiInformationList and its Item only
 * forward to GuiBaseList.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuiStoryLineInformationInfo : GuiInformationInfo 
{
    /// <summary>
    /// Stays null until Create runs, so _GetBillBoardString returns null before then.
    /// </summary>
    private Ixrelin.Db.DbManager.StoryItem m_Item = null;

    public GuiStoryLineInformationInfo() { }

    protected override string _GetBillBoardString() 
    {
        return m_Item != null ? m_Item.sBillBoard : null;
    }

    public void Create( string strName, Ixrelin.Db.DbManager.StoryItem item, GuiBaseList list ) 
    {
        // _Set runs between _Create and _LoadImage, so _GetImageId is evaluated after the new item
        // is stored.
        _Create(strName, list, "Scroll View");
        _Set(item);
        _LoadImage(_GetImageId());
    }
    private void _Set( Ixrelin.Db.DbManager.StoryItem item ) 
    {
        m_Item = item;
        // The list is cleared first so that repeated Create calls replace the labels rather than
        // append to them; a null item leaves the list empty.
        m_Labels.Clear();
        if (item != null) 
        {
            m_Labels.AddRange(item.lables.ToArray());
        }
    }
}

public class GuiRealInformationInfo : GuiInformationInfo 
{
    private Ixrelin.Db.DbManager.InfomationItem m_Item = null;

    public GuiRealInformationInfo() { }

    protected override string _GetBillBoardString() 
    {
        return m_Item != null ? m_Item.sBillBoard : null;
    }

    public void Create(string strName, Ixrelin.Db.DbManager.InfomationItem item, GuiBaseList list) 
    {
        _Create(strName, list, "Scroll View");
        _Set(item);
        _LoadImage(_GetImageId());
    }
    private void _Set( Ixrelin.Db.DbManager.InfomationItem item) 
    {
        m_Item = item;
        m_Labels.Clear();
        if (item != null) 
        {
            // Exactly two entries in fixed order, sprite name then text id, whatever their values,
            // including null.
            string[] datas = {
                item.spriteName,
                item.textId,
            };
            m_Labels.AddRange(datas);
        }
    }
}

public class GuiBillBoardInformationInfo : GuiInformationInfo 
{
    private string m_strTextId = null;
    private string m_strImageId = null;
    private UISprite m_Sprite = null;
    private UILabel m_Label = null;
    /// <summary>
    /// An empty name means _OnBeforeBuild selects no sprite; SetSpriteName must be called before
    /// the build for a name to take effect.
    /// </summary>
    private string m_strSpriteName = string.Empty;

    public GuiBillBoardInformationInfo() { }

    public void SetSpriteName( string imageName ) {
        m_strSpriteName = imageName;
    }

    protected override string _GetBillBoardString() 
    {
        // The image id given to Create is used directly as the billboard string.
        return m_strImageId;
    }

    public override bool IsBuildParts 
    {
        get {
            return false;
        }
    }

    public void Create(string strName, string strTextId, string strImageId, UISprite sprite, UILabel label ) 
    {
        m_strTextId = strTextId;
        m_strImageId = strImageId;
        m_Sprite = sprite;
        m_Label = label;
        // No labels are added for this variant, so the list is only emptied.
        m_Labels.Clear();
        _LoadImage(_GetImageId());
    }

    protected override void _OnBeforeBuild() 
    {
        base._OnBeforeBuild();

        UIAtlas atlas = m_AtlasData.GetAtlas();
        Ixrelin.Gui.Util.SetText(m_Label, Ixrelin.Gui.Util.GetGuiText(m_strTextId), true);
        Ixrelin.Gui.Util.SetAtlas(m_Sprite, atlas);

        // The name is matched exactly against every sprite in the atlas. With name "icon_a" and an
        // atlas lacking it, the loop finishes without calling SetSprite, and the sprite keeps
        // whatever it showed before.
        if (!string.IsNullOrEmpty(m_strSpriteName))
        {
            // あるか確認
            for (int i = 0; i < atlas.spriteList.Count; i++) {
                if (m_strSpriteName == atlas.spriteList[i].name) {
                    Ixrelin.Gui.Util.SetSprite(m_Sprite, m_strSpriteName, null);
                    break;
                }
            }
        }
    }

    public override void UnLoad() 
    {
        // The atlas is detached from the external sprite before the base class unloads its data.
        Ixrelin.Gui.Util.SetAtlas(m_Sprite, null);
        base.UnLoad();
    }
}

public class GuiInformationList : GuiBaseList 
{
    public GuiInformationList() { }

    public override void Create( GameObject itemPrefab ) {
        base.Create( itemPrefab );
    }

    public class Item : GuiBaseList.Item 
    {
        public Item() : base() { }

        public override void Setup(GameObject owner, GameObject go) {
            base.Setup(owner, go);
        }
    }
}
