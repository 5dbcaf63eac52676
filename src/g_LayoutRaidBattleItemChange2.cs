/*
 * Builds the item-change screen around one g_RaidBattleItemChangeDisplay. It hides the header and
 * sets the lower captions. It also attaches a touch component to the card frame so that presses
 * reach the given GuiItemsExchange. Set, Clear and OnUpdate refresh the display and captions, and
 * Begin turns the colliders of the drag-list section back on.
 */
using UnityEngine;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using Ixrelin.Party;

public class g_LayoutRaidBattleItemChange2 
{
	/// <summary>
	/// Not assigned anywhere in this class.
	/// </summary>
	public GuiItemsExchange parent;

	// オブジェクト
	public GameObject m_Obj;
	
	// ターゲット商品
	private g_RaidBattleItemChangeDisplay m_TargetItemInfo;
	private UILabel m_TitleDesc;

	// 変更要求商品
	private UILabel m_LabelBottom;

	private UISprite m_IconCollider;			// スプライトにコライダーがないので、プレハブと一緒にやる必要がある

    private UIDragScrollView m_ScrollViewBackGround;		// ドラッグ用のスクロールビューの背景

    public g_LayoutRaidBattleItemChange2( GameObject go, GuiItemsExchange pressEventListener ) 
    {
        m_Obj = go;

		GuiProduct product = go.GetComponent<GuiProduct>();
		// The skip flag is set on both this product and the drag-list product.
		product.m_bIsSkipShowLoopColliderEnable = true;

		// アイテム情報
		GameObject itemDisplay = product.GetLayoutControl("ItemDisplay");
		m_TargetItemInfo = new g_RaidBattleItemChangeDisplay(itemDisplay);

		// 下キャプション　変更対象
		m_TitleDesc = Util.GetComponent<UILabel>(m_Obj, "Label_Select");

		// ヘッダーキャプション
		GameObject unique = product.GetLayoutControl("UniqueName");
		Util.SetActive(unique, false);

		// 下キャプション　変換要求相手
		go = product.GetLayoutControl("UniqueName_05");
		m_LabelBottom = go.GetComponentInChildren<UILabel>();
		Util.SetText(m_LabelBottom, Util.GetGuiText("$mb_shop_91"));

		//カードのアイコンコライダー
		m_IconCollider = Util.GetComponent<UISprite>(itemDisplay, "Sprite_CardFrame");
		// The touch component is added only if a card frame sprite is found. Each construction
		// adds another component to it.
		if( m_IconCollider )
		{
			//コンポーネント
			var touchEventComponent = m_IconCollider.gameObject.AddComponent<GuiTouchEventComponent>();
			touchEventComponent.PressEventListener = pressEventListener;
		}

		//ドラッグ用のスクロールビューの背景
		go = product.GetLayoutControl("UniqueName_02");
		m_ScrollViewBackGround = Util.GetComponent<UIDragScrollView>( go, "BackGround" );
		// This flag is set here, while Begin later enables the colliders under the same control.
		go.GetComponent<GuiProduct>().m_bIsSkipShowLoopColliderEnable = true;
	}

    public void Set( PartyManager.PartyItem partyItem ) 
    {
		m_TargetItemInfo.Set( partyItem );

		// 下キャプション　変更対象
		Util.SetText( m_TitleDesc, Util.GetGuiText("$mb_shop_07") );

		// 下キャプション　変換要求相手
		Util.SetText( m_LabelBottom, Util.GetGuiText("$mb_shop_91") );
	}
	
	// クリア　
	public void Clear() {
		// 下キャプション　変換要求相手
		Util.SetText( m_LabelBottom, Util.GetGuiText("$mb_shop_91") );
	}

    public void OnUpdate() 
    {
		m_TargetItemInfo.OnUpdate();
    }

	public void Begin() {
		// The product and control are looked up again by name on every call.
		GuiProduct product = m_Obj.GetComponent<GuiProduct>();
		GameObject go = product.GetLayoutControl("UniqueName_02");
		Util.SetColliderEnable(go, true );
	}
}
