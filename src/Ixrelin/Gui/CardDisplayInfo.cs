/*
 * Builds a card-thumbnail frame from a resident resource and fills it from a mail item, showing a
 * card, an equipment record or a stamp. The constructor creates the frame, SetUp attaches and
 * scales it under an icon sprite, and SetMailItem or Set then refreshes what it shows. The frame
 * object and its CardDisplayItem wrapper are kept in public fields and used by all three steps.
 */
using UnityEngine;

namespace Ixrelin.Gui
{
	public class CardDisplayInfo
	{
		public CardDisplayInfo()
		{
			GameObject frame = Api.Instantiate(Api.GetResource(
				    GuiManager.ResourcePack.ResidentPack,
				    GuiManager.ResidentResource.g_CardFrameThumbnail.ToString()));
			m_CardDisplayItem = new GuiCardThumbnailList.CardDisplayItem(frame);
			m_CardDisplayItem.CreateStatus();
			// Creates the status set on the new item, then deletes the status types listed in
			// GuiCardComposit.s_NeedTypes from it.
			m_CardDisplayItem.DeleteStatus(GuiCardComposit.s_NeedTypes);
			m_Obj = frame;
		}
		
		public void SetUp(UISprite spriteIcon)
		{
			UISprite thumbnail = Util.GetComponent<UISprite>(m_Obj, GuiCardThumbnailList.CARD_BUTTON_NAME, false);
			// Uniform scale that matches the frame to the icon's width; for example, an 80-pixel
			// icon over a 160-pixel thumbnail gives 0.5 on every axis.
			float scl = (float)spriteIcon.width / (float)thumbnail.width;
			m_Obj.transform.localScale = new Vector3(scl, scl, scl);
			Effect.Util.SetParent(m_Obj, spriteIcon.gameObject, true);
			// Sorts the frame one depth above the icon so it draws over it.
			Api.SetupSort(m_Obj, spriteIcon.depth + 1);
		}
		
		public void Set(Db.DbManager.MailItem mail, bool bIsSmall = false) {
			if (mail.isCard()) {
                DataSheet.ItemSheet12.ItemRecord
					card = mail.getCard();
				// A card mail with no card record returns early and leaves the previous display
				// unchanged.
				if (card == null) return;
				int id = Util.GetImageStringToId(card.GetValueString3());
				
				// The displayed level is always fixed at 1.
				int level = 1;
				m_CardDisplayItem.SetDefault();
				//下の２つの関数がないと、描画がゆがみます。
				//どちらもStatusを作るときに呼び出しているものです。
				m_CardDisplayItem.SetLevel(level, -1);
				m_CardDisplayItem.SetSpriteFrame(null, card);
				m_CardDisplayItem.SetStatusSimple(GuiSortCardWindow.SortKind.Rare, card);
				//IDは最後に設定しないと、反映されない。
				//IDの設定時に、中でStatusの情報を元に、Spriteのセットをしているため。
				m_CardDisplayItem.ThumbnailId = id;
			} else if (mail.isEquipment()) {
				DataSheet.HashedSheet.HashedRecord equip = mail.getEquipment();
				m_CardDisplayItem.SetEquipment(equip);
			} else if (mail.isStamp()) {
                DataSheet.RecordSheetTwo2.SheetRecordTwo
					stamp = mail.getStamp();
				m_CardDisplayItem.SetStamp(stamp);
			}
		}
		
		public void SetMailItem(Db.DbManager.MailItem mail) {
		   	bool bActive = mail.isPresent();
			// Only a visible frame is refilled, so a hidden frame keeps its old content until a
			// later present mail arrives.
			Util.SetActive(m_Obj, bActive);
			if (bActive) {
				Set(mail);
			}
		}

		
		#region AreaField
		public GameObject m_Obj;
		public GuiCardThumbnailList.CardDisplayItem m_CardDisplayItem;

		#endregion
	}
}
