/*
 * Shows each ability skill that a card has gained since the backed-up reward snapshot, one popup
 * at a time. StartSkillInvocation wakes the product and resets to Init, where OnUpdateProduct
 * builds the queue. On each later frame it steps through Check, show, tap-wait and hide for the
 * current entry, and it sleeps once the queue is used up. OnFallThroughClick only sets a skip
 * flag, which the tap-wait step turns into hiding the popup.
 */
using UnityEngine;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using D = Ixrelin.Db;
using DbManager = Ixrelin.Db.DbManager;

using System;
using System.Collections.Generic;


public class GuiSkillInvocation : GuiProduct
{
	public const Constants.SortId MySortId = Constants.SortId.MainMenuBackTab;
	
	public enum Status : int
	{
		Init,
		Check,
		SkillInvocation,
		SkillInvocationShowWait,
		SkillInvocationTapWait,
		SkillInvocationHideWait,
		Sleep,
		End,
	};
	
	private Status					_Status						= Status.Init;
	/// <summary>
	/// Set by OnFallThroughClick and cleared once the popup has finished hiding.
	/// </summary>
	private bool					_skipSkillInvocation		= false;
	/// <summary>
	/// Created on first use and reused for every later entry; between entries it is only switched
	/// inactive.
	/// </summary>
	private GameObject				_skillInvocationObject;
	private DbManager.OuterPlayer	_skillInvocationOuterPlayer;
	private GuiOuterPlayerInfo.GuiPlayerInfomation _skillInvocationPlayerInfo;
	private int						_skillInvocationIndex		= 0;

	/// <summary>
	/// One queued popup: the card's current info and the position of the newly gained skill in its
	/// ability skill list.
	/// </summary>
	private class ViewSkillInvocation {
		public DbManager.CardInfo info;
		public int skillIndex;
	};
	private List<ViewSkillInvocation>	_skillInvocationList;
	
	// ----------------------------------------------------------------------
	//! ゲットステータスの処理
	public Status GetStatus()
	{
		return _Status;
	}
	
	// ----------------------------------------------------------------------
	//! スキルの取得スタート
	public void StartSkillInvocation(){
		_WakeUpProduct();
		
		_Status = Status.Init;
	}
	
	// ----------------------------------------------------------------------
	//! オンスタートプロダクトの処理
	protected override void OnStartProduct() 
	{
		SetupFallThroughClick( false );
		base.OnStartProduct();
	}

	// ----------------------------------------------------------------------
	//! スキル情報更新
	private void _UpdateSkillInfo() {
		if( _skillInvocationPlayerInfo != null ){
			_skillInvocationPlayerInfo.Update();
		}
	}

	/// <summary>
	/// Appends index unless it is -1 or already present, so the list stays unique and keeps the
	/// order in which indexes were first seen.
	/// </summary>
	private void _AddCardLocalIndex(int index, ref List<int> cardLocalIndexs) {
		if (index == -1) {
			return;
		}
		if (cardLocalIndexs.Contains(index)) {
			return;
		}
		cardLocalIndexs.Add(index);
	}

	// ----------------------------------------------------------------------
	//! オンアップデートプロダクトの処理
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		
		DbManager.BackupReward backupReward = D.Api.GetBackupReward();
		
		switch( _Status ){
		case Status.Init:
			{
				_skillInvocationList = new List<ViewSkillInvocation>();

				List<int> cardLocalIndexs = new List<int>();
				// Exactly four support slots are read, so the returned array must hold at least
				// four entries.
				int[] supportCard = D.Api.GetSupportCardLoaclIndex(D.Api.GetCurrentCardDeck());
				for (int i = 0; i < 4; ++i) {
					_AddCardLocalIndex(supportCard[i], ref cardLocalIndexs);
				}
				// Example: support slots [3, -1, 3, 7] and backup cards with local indexes 0 to 3
				// give the list [3, 7, 0, 1, 2].
				foreach( DbManager.CardInfo cardInfo in backupReward.cardInfo ){
					_AddCardLocalIndex(cardInfo.local_index, ref cardLocalIndexs);
				}
				
				for (int i = 0; i < cardLocalIndexs.Count; ++i) {
					int cardLocalIndex = cardLocalIndexs[i];
					// Each index is also used directly as a position in backupReward.cardInfo, so
					// any index outside that array is skipped.
					if (cardLocalIndex < 0 || cardLocalIndex >= backupReward.cardInfo.Length) {
						continue;
					}

					DbManager.CardInfo nowInfo = D.Api.GetCardInfoLoaclIndex(cardLocalIndex);
					DbManager.CardInfo oldInfo = backupReward.cardInfo[cardLocalIndex];
					
					List<DbManager.AbilitySkillItem> nowSkills = nowInfo.GetAbilitySkill();
					List<DbManager.AbilitySkillItem> oldSkills = oldInfo.GetAbilitySkill();
					// Only growth is queued. With 2 old skills and 4 current ones, entries for
					// skill indexes 2 and 3 are added; an equal or smaller count adds nothing.
					if (oldSkills.Count < nowSkills.Count) {
						for (int j = oldSkills.Count; j < nowSkills.Count; ++j) {
							ViewSkillInvocation viewSkill = new ViewSkillInvocation();
							viewSkill.info = nowInfo;
							viewSkill.skillIndex = j;
							_skillInvocationList.Add(viewSkill);
						}
					}
				}

				_skillInvocationIndex = 0;

				_Status = Status.Check;
			}
			break;
		case Status.Check:
			{
				// An empty queue goes straight to Sleep.
				if( _skillInvocationList.Count <= _skillInvocationIndex ){
					_Status = Status.Sleep;
					break;
				}
				
				_Status = Status.SkillInvocation;
			}
			break;
		case Status.SkillInvocation:
			{
				if( _skillInvocationObject == null ){
					_skillInvocationObject	= this.CreateControl(
						GuiManager.ResourcePack.ResidentPack,
						GuiManager.ResidentResource.g_LayoutBattleResultSkillInfo.ToString(),
						"popup_skill",
						new GuiProduct.CreateControlInstanceArg(
							gameObject,
							3010
						)
					);
					_skillInvocationPlayerInfo = new GuiOuterPlayerInfo.GuiPlayerInfomation();
					_skillInvocationPlayerInfo.Create( GuiOuterPlayerInfo.GuiPlayerInfomation.ResourceType.Skill, _skillInvocationObject, null, 0 );
				}
				
				// 3010 is also the depth the popup control was created with, so the fall-through
				// mask sits at the popup's level.
				m_FallThroughCollisionMask.SetDepth( 3010 );
				DbManager.JobCardInfo  jobCardInfo = D.Api.GetJobCardInfoLoaclIndex(D.Api.GetMainCardLoaclIndex(D.Api.GetCurrentCardDeck()));
				// A one-deck OuterPlayer is built only to feed GuiPlayerInfomation. Its job card
				// name comes from the current deck's main card, and rentalCard is filled below
				// with the queued card's name and levels.
				_skillInvocationOuterPlayer						= new DbManager.OuterPlayer();
				_skillInvocationOuterPlayer.currentDeck 		= 0;
				_skillInvocationOuterPlayer.rentalCard			= new DbManager.OuterPlayerSupportCard();
				_skillInvocationOuterPlayer.userId				= string.Empty;
				_skillInvocationOuterPlayer.currentDeck			= 0;
				_skillInvocationOuterPlayer.decks				= new DbManager.OuterPlayerDeck[1];
				_skillInvocationOuterPlayer.decks[0]			= new DbManager.OuterPlayerDeck();
				_skillInvocationOuterPlayer.decks[0].jobCard	= new DbManager.OuterPlayerJobCard();
				_skillInvocationOuterPlayer.decks[0].jobCard.cardName	= jobCardInfo.card_name;
				_skillInvocationOuterPlayer.decks[0].supportCards		= new DbManager.OuterPlayerSupportCard[1];
				_skillInvocationOuterPlayer.decks[0].supportCards[0]	= new DbManager.OuterPlayerSupportCard();
				for(int i=0; i<_skillInvocationOuterPlayer.decks.Length; i++){
					_skillInvocationOuterPlayer.decks[i].Repair();
				}
				
				_skillInvocationPlayerInfo.OuterPlayer = _skillInvocationOuterPlayer;
				_skillInvocationPlayerInfo.Refresh = true;
				Util.SetActive( _skillInvocationObject.gameObject, true );
				GuiProduct prod = Util.GetProduct<GuiProduct>(_skillInvocationObject);
				prod.ShowHideLayoutControl( true );

				// The entry's skillIndex picks the skill from the card's list and also tells the
				// player info which skill to show.
				ViewSkillInvocation viewSkill = _skillInvocationList[_skillInvocationIndex];
				DbManager.AbilitySkillItem skillItems = viewSkill.info.GetAbilitySkill()[viewSkill.skillIndex];
				_skillInvocationPlayerInfo.SkillInvocationIndex = viewSkill.skillIndex;
				_skillInvocationOuterPlayer.rentalCard.cardName = viewSkill.info.card_name;
				_skillInvocationOuterPlayer.rentalCard.ability_level = (byte)viewSkill.info.ability_level;
				_skillInvocationOuterPlayer.rentalCard.level = (byte)viewSkill.info.level;
				_skillInvocationOuterPlayer.rentalCard.skill_level = viewSkill.info.skill_level;
				SkillSheet3.SkillRecord skill =
						skillItems.GetAbilitySkill();

				{
					GameObject go = prod.GetLayoutControl("UniqueName");
					Util.SetText(Util.GetComponent<UILabel>(go, "Label_header"), Util.GetGuiText("$result_bt_185"));
				}

				{
					GameObject go = prod.GetLayoutControl("UniqueName_01");
					Util.SetText(Util.GetComponent<UILabel>(go, "Label_Name"), Util.GetGuiText(skill.GetText01()));
					Util.SetText(Util.GetComponent<UILabel>(go, "Label_Spec01"), Util.GetGuiText(skillItems.GetHelp()));
					UISprite sprite = Util.GetComponent<UISprite>(go, "Sprite_Icon");
					if( sprite != null ){
						sprite.spriteName = skill.GetText03();
					}
				}

				// Refresh is set again after the labels and icon are written, and the info is
				// updated at once.
				_skillInvocationPlayerInfo.Refresh = true;
				_UpdateSkillInfo();

				Ixrelin.Sound.Api.CreateSound( Ixrelin.Sound.SoundManager.SoundCategory.Gui, Ixrelin.Sound.Api.GetSoundResourceName("Resident"), "system_se_rank-joblevelup" );
				_Status = Status.SkillInvocationShowWait;
			}
			break;
		case Status.SkillInvocationShowWait:
			{
				GuiProduct prod = Util.GetProduct<GuiProduct>(_skillInvocationObject);
				// Moves on once IsShowHideLoopLayoutControl(true) reports the shown state; a tap
				// made while showing is already held in the skip flag.
				if( prod.IsShowHideLoopLayoutControl( true ) ){
					_Status = Status.SkillInvocationTapWait;
				}
				_UpdateSkillInfo();
			}
			break;
		case Status.SkillInvocationTapWait:
			{
				// The popup is hidden only after a tap and never closes on its own.
				if( _skipSkillInvocation ){
					GuiProduct prod	= Util.GetProduct<GuiProduct>(_skillInvocationObject);
					prod.ShowHideLayoutControl( false );
					_Status	= Status.SkillInvocationHideWait;
					Ixrelin.Gui.Api.PlaySE( Constants.SoundEffectKind.system_se_window_out );					
				}
				_UpdateSkillInfo();
			}
			break;
		case Status.SkillInvocationHideWait:
			{
				GuiProduct prod	= Util.GetProduct<GuiProduct>(_skillInvocationObject);
				if( prod.IsShowHideLoopLayoutControl( false ) ){
					Util.SetActive( _skillInvocationObject.gameObject, false );
					// The flag is cleared before the next entry, so one tap closes only one popup.
					_skipSkillInvocation = false;

					_skillInvocationIndex++;
					_Status = Status.Check;
				}
				_UpdateSkillInfo();
			}
			break;
		case Status.Sleep:
			{
				// End does nothing until StartSkillInvocation sets Init again.
				_SleepProduct();
				_Status = Status.End;
			}
			break;
		case Status.End:
		default:
			break;
		}
	}

	// ------------------------------------------
	protected override void OnFallThroughClick()
	{
		Util.ConsoleLog( MainLoop.IsTTY()?"__OnFallThroughClick":string.Empty );
		// Taps during creation and show-in also set the flag, so the popup closes as soon as the
		// tap-wait step is reached; taps in any other status are ignored.
		switch( _Status ){
		case Status.SkillInvocation:
		case Status.SkillInvocationShowWait:
		case Status.SkillInvocationTapWait:
			_skipSkillInvocation = true;
			break;
		default:
			break;
		}
	}
}
