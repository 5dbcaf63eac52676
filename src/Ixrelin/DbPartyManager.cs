/*
 * Keeps one character's equipment resources loaded and its character instances built, using a
 * state machine that Update advances once per call. The request methods only set a starting state,
 * and only while the state is NONE. Update then does that step's work in a single call and moves
 * to a WAIT state, which returns to NONE once a loader task ends or the expected objects appear or
 * disappear. The equipment getters read the stored _menu_* fields for menu, friend and
 * party-member instances, and read Api data otherwise. The _loaded_* fields record what was last
 * loaded, so later passes can compare against them and release the old resources. The static
 * coroutines chain the requests through Api and wait for idle between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixrelin.Party;
using Ixrelin.DataSheet;
using Ixrelin.Loader;
using Ixrelin.App;
using UnityEngine;
using Ixrelin.Cinema;

namespace Ixrelin
{
	namespace Db
	{
		/// <summary>
		/// The constructor flags decide which instance this is: main player, sub player (_sub),
		/// party member (_party &gt; 0), menu preview (_menu) or friend (_friend). Those flags
		/// select where equipment comes from and which suffixes go on instance names.
		/// </summary>
		public class DbPartyManager
		{
			/// <summary>
			/// Each action state is followed by its WAIT state. NONE is idle, and the request
			/// methods accept a new request only in that state.
			/// </summary>
			public enum DbPartyStatus
			{
				DbPartyStatus_NONE = 0,
				DbPartyStatus_LOAD_RESOURCE,
				DbPartyStatus_LOAD_RESOURCE_WAIT,
				DbPartyStatus_REMOVE_PLAYER,
				DbPartyStatus_REMOVE_PLAYER_WAIT,
				DbPartyStatus_CREATE_PLAYER,
				DbPartyStatus_CREATE_PLAYER_WAIT,
				DbPartyStatus_LOAD_ABILITY_RESOURCE,
				DbPartyStatus_LOAD_ABILITY_RESOURCE_WAIT,
				DbPartyStatus_LOAD_CUT_RESOURCE,
				DbPartyStatus_UNLOAD_CUT_RESOURCE,
				DbPartyStatus_LOAD_CUT_RESOURCE_WAIT,
			};

			/// <summary>
			/// Selects the name tag and the actor mode used when removing and creating instances.
			/// FIELD adds no tag, and FRIEND uses "_" plus the friend name.
			/// </summary>
			public enum DbPartyTypes
			{
				DbPartyTypes_NONE = 0,
				DbPartyTypes_FIELD,
				DbPartyTypes_BATTLE,
				DbPartyTypes_MENU,
				DbPartyTypes_CINEMA,
				DbPartyTypes_TALK,
				DbPartyTypes_FRIEND,
			};

			/// <summary>
			/// Read only on the job-change branch of CREATE_PLAYER and its WAIT state, where slots
			/// 0–2 take this manager's loaded job and weapon. It must be assigned before that
			/// branch runs.
			/// </summary>
			public DbPartyManager _sub_party_manager = null;

			/// <summary>
			/// The _loaded_* values name what the last LOAD_RESOURCE pass loaded. IsRefreshResource
			/// and LOAD_RESOURCE compare them with the getters to decide what to release and load.
			/// CREATE_PLAYER builds its spec arrays from them.
			/// </summary>
			public string _loaded_equipment1 = string.Empty;
			public string _loaded_equipment1CharaSpec = string.Empty;
			public string _loaded_equipment2 = string.Empty;
			public string _loaded_fairy = string.Empty;
			/// <summary>
			/// Effect and sound bundle names from the last ability refresh. Both lists are replaced
			/// wholesale at the end of each pass.
			/// </summary>
			public List<string> _loaded_ability = new List<string>();
			public List<string> _loaded_ability_sound = new List<string>();
			/// <summary>
			/// The _menu_* values are returned by the getters instead of Api data whenever _party
			/// &gt; 0, _menu or _friend is set.
			/// </summary>
			public string _menu_equipment1 = string.Empty;
			/// <summary>
			/// Appended to the job record's name in GetEquipmentJobCharaSpec for every instance,
			/// not only menu ones.
			/// </summary>
			public string _menu_equipment1AddCharaSpec = string.Empty;
			public string _menu_equipment2 = string.Empty;
			public string _menu_fairy = string.Empty;
			/// <summary>
			/// A suffix appended to the fairy spec name when loading and creating. A non-empty
			/// value also stops the handkerchief slot from being created or waited for.
			/// </summary>
			public string _fairy_add_name = string.Empty;
			/// <summary>
			/// Holds the suffix that was in use when the fairy was loaded, so the unload builds the
			/// same name even if _fairy_add_name has changed since.
			/// </summary>
			private string _loaded_fairy_add_name = string.Empty;
			/// <summary>
			/// The Current_Job parameter recorded at the last FIELD creation on the job-change
			/// path. IsRefreshJobChange compares against it.
			/// </summary>
			private int _create_player_type = 0;
			private bool _sub = false;
			private bool _menu = false;
			private bool _friend = false;
			private int _party = 0;
			public string _friend_name = string.Empty;
			private DbPartyTypes partyType = DbPartyTypes.DbPartyTypes_NONE;
			private bool weapon_only = false;
			private DbPartyStatus partyStatus = DbPartyStatus.DbPartyStatus_NONE;
			/// <summary>
			/// Holds only the id of the last loader call made. The WAIT states poll this single id,
			/// not every task that was started.
			/// </summary>
			private UInt32 task = 0;
			/// <summary>
			/// The player object's position, captured while removing instances. A FIELD creation in
			/// party mode uses it as the spawn position.
			/// </summary>
			private Vector3 _player_pos = new Vector3(0.0f, 0.0f, 0.0f);

			/// <summary>
			/// _friend keeps its default of false here.
			/// </summary>
			public DbPartyManager(bool menu, bool sub = false, int party = 0)
			{
				_menu = menu;
				_sub = sub;
				_party = party;
				_menu_fairy = string.Empty;
			}

			/// <summary>
			/// _menu, _sub and _party keep their defaults, so the getters use the _menu_* fields
			/// only because _friend is set.
			/// </summary>
			public DbPartyManager(bool friend, string name)
			{
				_friend = friend;
				_friend_name = name;
			}

			/// <summary>
			/// Clearing the fairy and its suffix makes GetFairy return empty for menu and friend
			/// instances until a fairy is set again.
			/// </summary>
			public void SetMenuEquipmentJob(string job, string weapon)
			{
				_menu_equipment1 = job;
				_menu_equipment2 = weapon;
				_fairy_add_name = string.Empty;
				_menu_fairy = string.Empty;
			}

			/// <summary>
			/// The job and weapon are cleared, so only a fairy preview remains. With an empty fairy
			/// the suffix is left unchanged.
			/// </summary>
			public void SetMenuEquipmentFairy(string fairy)
			{
				_menu_equipment1 = string.Empty;
				_menu_equipment2 = string.Empty;
				_menu_fairy = fairy;
				if (_menu_fairy != string.Empty)
				{
					_fairy_add_name = "_profile";
				}
			}

			/// <summary>
			/// A null deck clears the job, weapon and fairy fields and returns. Otherwise the
			/// current deck entry is read, so decks must be indexable by currentDeck.
			/// </summary>
			public void SetFriendEquipmentJob(Db.DbManager.OuterPlayer deck, string addCharaSpec)
			{
				if (deck == null)
				{
					_menu_equipment1 = string.Empty;
					_menu_equipment2 = string.Empty;
					_menu_fairy = string.Empty;
					return;
				}

				Db.DbManager.JobCardParameter jobCardParameter = new Db.DbManager.JobCardParameter();
				jobCardParameter._hp = 0;
				jobCardParameter._power = 0;
				jobCardParameter._pierce = 0;
				jobCardParameter._link = 0;
				jobCardParameter._critical = 0;
				jobCardParameter._speed = 0;
				jobCardParameter._guard = 0;

				Db.DbManager.JobCardInfo jobCardInfo = new Db.DbManager.JobCardInfo();
				jobCardInfo.card_name = deck.decks[deck.currentDeck].jobCard.cardName;
				// With no job id, the job and weapon fields take the job card's icon path and
				// tooltip instead of ids.
				if (deck.decks[deck.currentDeck].jobId == string.Empty)
				{
					_menu_equipment1 = jobCardInfo.getJobCard().GetIconPath();
					_menu_equipment1AddCharaSpec = addCharaSpec;
					_menu_equipment2 = jobCardInfo.getJobCard().GetTooltip();
				}
				else {
					_menu_equipment1 = deck.decks[deck.currentDeck].jobId;
					_menu_equipment1AddCharaSpec = addCharaSpec;
					_menu_equipment2 = deck.decks[deck.currentDeck].weaponId;
				}
				_menu_fairy = deck.fairyId;
			}

			/// <summary>
			/// Both fields are cleared first, so outside party mode, or for a _party other than 2,
			/// 3 or 4, the getters return empty. For example, _party 3 reads GetJobParam(37).
			/// </summary>
			public void UpdatePartyInfo()
			{
				_menu_equipment1 = string.Empty;
				_menu_equipment2 = string.Empty;
				if (!Ixrelin.App.Api.IsPartyMode())
				{
					return;
				}

				Db.DbManager.JobCardParameter dbJobCardParameter = null;
				if (_party == 2)
				{
					dbJobCardParameter = Db.DbManager.Instance.GetJobParam(27 + 9);
				}
				else if(_party == 3)
				{
					dbJobCardParameter = Db.DbManager.Instance.GetJobParam(27 + 10);
				}
				else if(_party == 4)
				{
					dbJobCardParameter = Db.DbManager.Instance.GetJobParam(27 + 11);
				}
				if (dbJobCardParameter != null)
				{
					_menu_equipment1 = dbJobCardParameter._job;
					_menu_equipment2 = dbJobCardParameter._weapon;
				}
			}

			/// <summary>
			/// The result is true only when the sequence id is non-zero and the Current_Job
			/// parameter differs from the one recorded at creation. For example, recorded 0 and
			/// parameter 3 gives true.
			/// </summary>
			public bool IsRefreshJobChange()
			{
				if (Api.GetSequenceId() == 0)
				{
					return false;
				}

				if (_create_player_type == Api.GetParameter(DbManager.ParameterType.Current_Job))
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// There are three sources: the stored menu job, the party-mode equipment, or the
			/// player equipment. In the last case _sub is passed only when neither the foothold
			/// check nor the event-on-menu check holds, and false is passed otherwise.
			/// </summary>
			public string GetEquipmentJob()
			{
				if(_party > 0 || _menu || _friend)
				{
					return _menu_equipment1;
				}

				if (Ixrelin.App.Api.IsPartyMode())
				{
					return Api.GetEquipment(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, false, true);
				}
 				return Api.GetEquipment(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, Ixrelin.Field.Api.IsFieldFootHold() || Ixrelin.Cinema.Api.IsEventOnMenu() ? false : _sub);
            }

			/// <summary>
			/// This returns the record name plus the add suffix, or empty when there is no job or
			/// no record. LOAD_RESOURCE compares and loads this value, so a suffix change alone
			/// triggers a reload.
			/// </summary>
			public string GetEquipmentJobCharaSpec()
			{
				string equipmentJob = GetEquipmentJob();
				if (string.IsNullOrEmpty(equipmentJob))
				{
					return string.Empty;
				}

				DataSheet.HashedSheet.HashedRecord matchData = Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB, equipmentJob);
				if (matchData != null)
				{
					return matchData.GetName() + _menu_equipment1AddCharaSpec;
				}

				return string.Empty;
			}

			/// <summary>
			/// The weapon chooses its source the same way as GetEquipmentJob.
			/// </summary>
			public string GetEquipmentWeapon()
			{
				if (_party > 0 || _menu || _friend)
				{
					return _menu_equipment2;
				}

				if (Ixrelin.App.Api.IsPartyMode())
				{
					return Api.GetEquipment(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, false, true);
				}
 					return Api.GetEquipment(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, Ixrelin.Field.Api.IsFieldFootHold() || Ixrelin.Cinema.Api.IsEventOnMenu() ? false : _sub);
            }

			/// <summary>
			/// The checks run in order: party members get no fairy, menu and friend instances use
			/// the stored fairy, the sub player gets none, a party-mode battle uses a fixed id, and
			/// all other cases read the player's fairy equipment.
			/// </summary>
			public string GetFairy()
			{
				if (_party >= 1)
				{
					return string.Empty;
				}

				if (_menu || _friend)
				{
					return _menu_fairy;
				}

				if (_sub)
				{
					return string.Empty;
				}

				if (Ixrelin.App.Api.IsPartyMode() && Ixrelin.Party.PartyManager.Instance.exec_battle)
				{
					return "ef0061";
				}

				return Api.GetEquipment(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, false);
			}

			/// <summary>
			/// Returns true when a LOAD_RESOURCE pass would change any of the three slots. The job
			/// is compared by chara spec, not by raw job id.
			/// </summary>
			public bool IsRefreshResource()
			{
				if (GetEquipmentJobCharaSpec() != _loaded_equipment1CharaSpec)
				{
					return true;
				}

				if (GetEquipmentWeapon() != _loaded_equipment2)
				{
					return true;
				}

				if (GetFairy() != _loaded_fairy)
				{
					return true;
				}

				return false;
			}

			public bool IsPartyStatusNone()
			{
				if (partyStatus == DbPartyStatus.DbPartyStatus_NONE)
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// Like the other request methods, this ignores calls while busy, so callers should
			/// poll IsPartyStatusNone first, as the coroutines do.
			/// </summary>
			public void ReloadPartyResource()
			{
				if (partyStatus != DbPartyStatus.DbPartyStatus_NONE)
				{
					return;
				}

				partyStatus = DbPartyStatus.DbPartyStatus_LOAD_RESOURCE;
			}

			/// <summary>
			/// weapon = true matters only for the MENU type, where only the two weapon slots are
			/// created, at fixed standalone poses.
			/// </summary>
			public void CreatePartyResource(DbPartyTypes type = DbPartyTypes.DbPartyTypes_MENU, bool weapon = false)
			{
				if (partyStatus != DbPartyStatus.DbPartyStatus_NONE)
				{
					return;
				}

				partyType = type;
				weapon_only = weapon;
				partyStatus = DbPartyStatus.DbPartyStatus_CREATE_PLAYER;
			}

			public void RemovePartyResource(DbPartyTypes type = DbPartyTypes.DbPartyTypes_MENU)
			{
				if (partyStatus != DbPartyStatus.DbPartyStatus_NONE)
				{
					return;
				}

				partyType = type;
				partyStatus = DbPartyStatus.DbPartyStatus_REMOVE_PLAYER;
			}

			public void RefreshAbilityResource()
			{
				if (partyStatus != DbPartyStatus.DbPartyStatus_NONE)
				{
					return;
				}

				partyStatus = DbPartyStatus.DbPartyStatus_LOAD_ABILITY_RESOURCE;
			}

			/// <summary>
			/// Must be called repeatedly. Each call handles the current state once. An action state
			/// finishes its work in that call and switches to WAIT, and a WAIT state returns to
			/// NONE once its condition holds.
			/// </summary>
			public void Update()
			{
				switch (partyStatus)
				{
				case DbPartyStatus.DbPartyStatus_LOAD_ABILITY_RESOURCE:
					{
						task = 0;

						List<string> abilityAssetBundle = new List<string>();
						List<string> abilitySoundAssetBundle = new List<string>();
						// Slot index: party members use _party - 2 + 36, party mode uses deck2 +
						// 24, and otherwise the deck plus 12 for the sub player. For example,
						// _party 4 gives 38. The job card at 381 uses the same index.
						Db.DbManager.CardInfo[] cardInfoArray = Api.GetCardInfoSlot(_party >= 2 ? _party - 2 + (27 + 9) : (Ixrelin.App.Api.IsPartyMode() ? Api.GetCurrentCardDeck2() + 24 : Api.GetCurrentCardDeck() + (_sub ? 12 : 0)));
						// Four deck cards plus the friend card as a fifth entry. A null card is
						// skipped.
						for( int i = 0 ; i < 5 ; i++ )
						{
							DbManager.CardInfo cardInfo = null;
							if( i == 4 )
							{
								cardInfo = Api.GetFriendCard();
							}
							else {
								cardInfo = cardInfoArray[i];
							}
							if (cardInfo != null)
							{
								RecordSheet18.Record card = RecordSheet18.Find(cardInfo.getCard().getCardId());
								if (card != null)
								{
									// Text values 02–04 name effect bundles and 05–07 name sound
									// bundles. Empty values and names already in a list are
									// skipped, so each bundle appears once.
									if (card.GetTextValue02() != string.Empty && abilityAssetBundle.Contains(card.GetTextValue02()) == false)
									{
										abilityAssetBundle.Add(card.GetTextValue02());
									}
									if (card.GetTextValue03() != string.Empty && abilityAssetBundle.Contains(card.GetTextValue03()) == false)
									{
										abilityAssetBundle.Add(card.GetTextValue03());
									}
									if (card.GetTextValue04() != string.Empty && abilityAssetBundle.Contains(card.GetTextValue04()) == false)
									{
										abilityAssetBundle.Add(card.GetTextValue04());
									}

									if (card.GetTextValue05() != string.Empty && abilitySoundAssetBundle.Contains(card.GetTextValue05()) == false)
									{
										abilitySoundAssetBundle.Add(card.GetTextValue05());
									}
									if (card.GetTextValue06() != string.Empty && abilitySoundAssetBundle.Contains(card.GetTextValue06()) == false)
									{
										abilitySoundAssetBundle.Add(card.GetTextValue06());
									}
									if (card.GetTextValue07() != string.Empty && abilitySoundAssetBundle.Contains(card.GetTextValue07()) == false)
									{
										abilitySoundAssetBundle.Add(card.GetTextValue07());
									}
								}
							}
						}

						DbManager.JobCardInfo jobCardInfo = Api.GetJobCardInfoSlot(_party >= 2 ? _party - 2 + (27 + 9) : (Ixrelin.App.Api.IsPartyMode() ? Api.GetCurrentCardDeck2() + 24 : Api.GetCurrentCardDeck() + (_sub ? 12 : 0)));
						if (jobCardInfo != null && jobCardInfo.getJobCard() != null)
						{
							// A group-1 job card adds the fixed ruin_01 bundle to both lists
							// directly, before its skill record is read.
							if (jobCardInfo.getJobCard().GetGroup() == 1)
							{
								abilityAssetBundle.Add("ruin_01");
								abilitySoundAssetBundle.Add("ruin_01");
							}

							RecordSheet18.Record card = RecordSheet18.Find(jobCardInfo.getJobCard().GetSkillName());
							if (card != null)
							{
								if (card.GetTextValue02() != string.Empty && abilityAssetBundle.Contains(card.GetTextValue02()) == false)
								{
									abilityAssetBundle.Add(card.GetTextValue02());
								}
								if (card.GetTextValue03() != string.Empty && abilityAssetBundle.Contains(card.GetTextValue03()) == false)
								{
									abilityAssetBundle.Add(card.GetTextValue03());
								}
								if (card.GetTextValue04() != string.Empty && abilityAssetBundle.Contains(card.GetTextValue04()) == false)
								{
									abilityAssetBundle.Add(card.GetTextValue04());
								}

								if (card.GetTextValue05() != string.Empty && abilitySoundAssetBundle.Contains(card.GetTextValue05()) == false)
								{
									abilitySoundAssetBundle.Add(card.GetTextValue05());
								}
								if (card.GetTextValue06() != string.Empty && abilitySoundAssetBundle.Contains(card.GetTextValue06()) == false)
								{
									abilitySoundAssetBundle.Add(card.GetTextValue06());
								}
								if (card.GetTextValue07() != string.Empty && abilitySoundAssetBundle.Contains(card.GetTextValue07()) == false)
								{
									abilitySoundAssetBundle.Add(card.GetTextValue07());
								}
							}
						}

						// The sets are diffed against what is loaded: stale entries are unloaded
						// first, then new ones loaded, and bundles in both sets are untouched. For
						// example, loaded {a,b} and needed {b,c} unloads a and loads c.
						for (int i = 0; i < _loaded_ability.Count; i++)
						{
							if (abilityAssetBundle.Contains(_loaded_ability[i]))
							{
								continue;
							}

							Ixrelin.Effect.Api.UnLoadAbilityResource(_loaded_ability[i]);
						}

						for (int i = 0; i < _loaded_ability_sound.Count; i++)
						{
							if (abilitySoundAssetBundle.Contains(_loaded_ability_sound[i]))
							{
								continue;
							}

							// Only the sound calls assign task, so the WAIT state tracks the last
							// sound unload or load issued.
							task = Ixrelin.Sound.Api.UnLoadAbilityResource(_loaded_ability_sound[i]);
						}

						for (int i = 0; i < abilityAssetBundle.Count; i++)
						{
							if (_loaded_ability.Contains(abilityAssetBundle[i]) == false)
							{
								Ixrelin.Effect.Api.LoadAbilityResource(abilityAssetBundle[i]);
							}
						}

						for (int i = 0; i < abilitySoundAssetBundle.Count; i++)
						{
							if (_loaded_ability_sound.Contains(abilitySoundAssetBundle[i]) == false)
							{
								task = Ixrelin.Sound.Api.LoadAbilityResource(abilitySoundAssetBundle[i]);
							}
						}

						// Replacing the lists makes the next pass diff against this set.
						_loaded_ability = abilityAssetBundle;
						_loaded_ability_sound = abilitySoundAssetBundle;

						partyStatus = DbPartyStatus.DbPartyStatus_LOAD_ABILITY_RESOURCE_WAIT;
						break;
					}
				case DbPartyStatus.DbPartyStatus_LOAD_ABILITY_RESOURCE_WAIT:
					if (Ixrelin.App.Api.IsExistTaskId(task) == false)
					{
						partyStatus = DbPartyStatus.DbPartyStatus_NONE;
					}
					break;
				case DbPartyStatus.DbPartyStatus_LOAD_RESOURCE:
					// Reset so the WAIT state does not poll a task from an earlier pass.
					task = 0;

					if (GetEquipmentJobCharaSpec() != _loaded_equipment1CharaSpec) {

						// The old spec is released only if one was loaded. The extra "_p" part
						// resource exists only for the main player instance.
						if (_loaded_equipment1CharaSpec != string.Empty) {
							if (_party == 0 && !_sub && !_menu && !_friend)
							{
								// パーツカット（legなど） プレイヤーの場合のみ
								UnitSheet2.UnitRecord datasheetEquipment = UnitSheet2.Find(_loaded_equipment1CharaSpec);
								if (datasheetEquipment != null)
								{
									task = Ixrelin.Loader.Api.UnloadChrResource(datasheetEquipment.GetText01() + "_p");
								}
							}

							task = Ixrelin.Loader.Api.UnLoadCharaSpec(_loaded_equipment1CharaSpec);
						}
						// The new job and spec are recorded before loading, so later comparisons
						// already see the new values.
						_loaded_equipment1 = GetEquipmentJob();
						_loaded_equipment1CharaSpec = GetEquipmentJobCharaSpec();
						if (_loaded_equipment1CharaSpec != string.Empty) {
							
							task = Ixrelin.Loader.Api.LoadCharaSpec(GetEquipmentJobCharaSpec());

							if (_party == 0 && !_sub && !_menu && !_friend)
							{
								// パーツカット（legなど） プレイヤーの場合のみ
								UnitSheet2.UnitRecord datasheetEquipment = UnitSheet2.Find(_loaded_equipment1CharaSpec);
								if (datasheetEquipment != null)
								{
									// Built from the first character of the record's text value.
									// For a text value "abc" the resource is "abc_p", loaded from
									// "Chr/<category>/abc/Extension/abc_event".
									string category = Ixrelin.Loader.AssetBundleCreater.GetCategoryChar2Path(datasheetEquipment.GetText01()[0]);
									task = Ixrelin.Loader.Api.LoadChrResource(datasheetEquipment.GetText01() + "_p",
											"Chr/" + category + "/" + datasheetEquipment.GetText01() + "/Extension/" + datasheetEquipment.GetText01() + "_event",
											false, false
									);
								}
							}
						}
					}

					if (GetEquipmentWeapon() != _loaded_equipment2) {
						// Old and new weapons are each looked up by id and handled by the record's
						// name, so a weapon id with no datasheet record cannot pass here.
						if (_loaded_equipment2 != string.Empty) {
							HashedSheet.HashedRecord datasheetEquipment = Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, _loaded_equipment2);;
							task = Ixrelin.Loader.Api.UnLoadCharaSpec(datasheetEquipment.GetName());
						}
						_loaded_equipment2 = GetEquipmentWeapon();
						if (_loaded_equipment2 != string.Empty) {
							HashedSheet.HashedRecord datasheetEquipment = Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON, _loaded_equipment2);;
							task = Ixrelin.Loader.Api.LoadCharaSpec(datasheetEquipment.GetName());
						}
					}
						
					if (GetFairy() != _loaded_fairy) {
						if (_loaded_fairy != string.Empty) {
							HashedSheet.HashedRecord datasheetEquipment = Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, _loaded_fairy);;
							// The fairy spec is unloaded with the suffix recorded when it was
							// loaded, so the same name is released.
							task = Ixrelin.Loader.Api.UnLoadCharaSpec(datasheetEquipment.GetName() + _loaded_fairy_add_name);
						}
						// The fairy is recorded before loading, and the current suffix is captured
						// with it so the matching unload at 523 can rebuild the name.
						_loaded_fairy = GetFairy();
						if (_loaded_fairy != string.Empty) {
							HashedSheet.HashedRecord datasheetEquipment = Api.GetEquipmentDatasheetElem(Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY, _loaded_fairy);;
							_loaded_fairy_add_name = _fairy_add_name;
							task = Ixrelin.Loader.Api.LoadCharaSpec(datasheetEquipment.GetName() + _loaded_fairy_add_name);
						}
					}
						
					// Only the last task assigned in this pass is awaited.
					partyStatus = DbPartyStatus.DbPartyStatus_LOAD_RESOURCE_WAIT;
					break;
				case DbPartyStatus.DbPartyStatus_LOAD_RESOURCE_WAIT:
					if (Ixrelin.App.Api.IsExistTaskId(task) == false)
					{
						partyStatus = DbPartyStatus.DbPartyStatus_NONE;
					}
					break;
				case DbPartyStatus.DbPartyStatus_REMOVE_PLAYER:
					{
					// Names in the reverse order of the creation array: handkerchief, fairy,
					// second weapon, weapon, player.
					string[] removeName = {
						Api.GetPlayerHandkerchiefName(),
						Api.GetPlayerFairyName(),
						Api.GetPlayerWeaponName() + "2",
						Api.GetPlayerWeaponName(),
						Api.GetPlayerName(),
					};

					for (int m = 0; m < removeName.Length; m++)
					{
						// The tag is the view tag, then "_sub", then the party number. For
						// example, CINEMA with _sub and _party 3 gives "_cinema_sub3". FIELD has
						// no view tag, so a field party member 2 gives "2".
						string nameTag = string.Empty;
						if (partyType == DbPartyTypes.DbPartyTypes_BATTLE)
						{
							nameTag = "_battle";
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_FIELD)
						{
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_CINEMA)
						{
							nameTag = "_cinema";
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_MENU)
						{
							nameTag = "_menu";
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_TALK)
						{
							nameTag = "_talk";
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_FRIEND)
						{
							nameTag = "_" + _friend_name;
						}
						if (_sub)
						{
							nameTag = nameTag + "_sub";
						}
						if (_party > 0)
						{
							nameTag = nameTag + _party.ToString();
						}

						// Index 4 is the player. Its position is saved before removal, and a FIELD
						// creation in party mode spawns there.
						if (m == 4)
						{
							GameObject chr = Ixrelin.App.Api.FindChrGameObject(removeName[m] + nameTag);
							if (chr != null)
							{
								_player_pos = chr.transform.position;
							}
						}

						// The removal is only queued. REMOVE_PLAYER_WAIT confirms it by looking
						// the names up again.
						GameInstanceManager.RemoveInstanceArg removeInstanceArg = new GameInstanceManager.RemoveInstanceArg();
						removeInstanceArg.callback = new GameInstanceManager.CreateInstanceCallBack(AppManager._i.appActorManager.delegateRemoveActor);
						removeInstanceArg.callbacktag = null;
						Ixrelin.App.Api.RemoveCharaInstanceCommand(removeName[m] + nameTag, removeInstanceArg);
					}
					partyStatus = DbPartyStatus.DbPartyStatus_REMOVE_PLAYER_WAIT;
					break;
					}
				case DbPartyStatus.DbPartyStatus_REMOVE_PLAYER_WAIT:
					{
						// isExit is set while any of the five names is still found, so the state
						// stays in WAIT until all are gone.
						bool isExit = false;
						string[] removeName = {
							Api.GetPlayerHandkerchiefName(),
							Api.GetPlayerFairyName(),
							Api.GetPlayerWeaponName() + "2",
							Api.GetPlayerWeaponName(),
							Api.GetPlayerName(),
						};

						for (int m = 0; m < removeName.Length; m++)
						{
							string nameTag = string.Empty;
							if (partyType == DbPartyTypes.DbPartyTypes_BATTLE)
							{
								nameTag = "_battle";
							}
							else if (partyType == DbPartyTypes.DbPartyTypes_FIELD)
							{
							}
							else if (partyType == DbPartyTypes.DbPartyTypes_CINEMA)
							{
								nameTag = "_cinema";
							}
							else if (partyType == DbPartyTypes.DbPartyTypes_MENU)
							{
								nameTag = "_menu";
							}
							else if (partyType == DbPartyTypes.DbPartyTypes_TALK)
							{
								nameTag = "_talk";
							}
							else if (partyType == DbPartyTypes.DbPartyTypes_FRIEND)
							{
								nameTag = "_" + _friend_name;
							}
							if (_sub)
							{
								nameTag = nameTag + "_sub";
							}
							if (_party > 0)
							{
								nameTag = nameTag + _party.ToString();
							}

							// UnityEngine.Object converts to bool, so null or destroyed objects
							// count as gone.
							if (Ixrelin.App.Api.FindChrGameObject(removeName[m] + nameTag))
							{
								isExit = true;
							}
						}
						if (isExit == false)
						{
							partyStatus = DbPartyStatus.DbPartyStatus_NONE;
						}
						break;
					}
				case DbPartyStatus.DbPartyStatus_CREATE_PLAYER:
					// Five parallel slots: job, weapon, the same weapon again as a second copy,
					// fairy, and a fixed handkerchief spec. Their indexes line up with
					// charaSpecType and removeName2.
					string[] charaSpec = {
						_loaded_equipment1,
						_loaded_equipment2,
						_loaded_equipment2,
						_loaded_fairy,
						"hc1001",
					};

					Api.EQUIPMENT_TYPE[] charaSpecType = {
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON,
					};

					string[] removeName2 = {
						Api.GetPlayerName(),
						Api.GetPlayerWeaponName(),
						Api.GetPlayerWeaponName() + "2",
						Api.GetPlayerFairyName(),
						Api.GetPlayerHandkerchiefName(),
					};

					// Outside party mode and battle, with job change enabled and a non-zero
					// sequence, a non-zero current job swaps slots 0–2 to the sub manager's loaded
					// job and weapon. FIELD records the job, or 0, for IsRefreshJobChange.
					if (Ixrelin.App.Api.IsPartyMode() == false && partyType != DbPartyTypes.DbPartyTypes_BATTLE)
					{
						if (Api.IsEnableJobChange())
						{
							if (Api.GetSequenceId() != 0)
							{
								int currentJob = 0;

								if (Api.GetParameter(Db.DbManager.ParameterType.Current_Job) != 0)
								{
									currentJob = Api.GetParameter(Db.DbManager.ParameterType.Current_Job);

									charaSpec[0] = _sub_party_manager._loaded_equipment1;
									charaSpec[1] = _sub_party_manager._loaded_equipment2;
									charaSpec[2] = _sub_party_manager._loaded_equipment2;
								}
								
								if (partyType == DbPartyTypes.DbPartyTypes_FIELD)
								{
									_create_player_type = currentJob;
								}
							}
						}
					}
					// ダジフ設定上武器2を生成しないジョブである場合
					RecordSheet9.Record character = RecordSheet9.Find(charaSpec[0]);
					// The record is looked up by whatever job ended up in slot 0, including a
					// swapped one.
					if (character != null && character.GetTier() != 0)
					{
						charaSpec[2] = String.Empty;
					}

					for (int i = 0; i < charaSpec.Length; i++)
					{
						// Empty slots are skipped, so an unset fairy or weapon creates nothing.
						if (charaSpec[i] == string.Empty)
						{
							continue;
						}

						// Every non-empty slot must have a datasheet record, because later steps
						// read from it without a null check.
						HashedSheet.HashedRecord datasheetEquipment = Api.GetEquipmentDatasheetElem(charaSpecType[i], charaSpec[i]);
						// The second weapon copy is created only when the weapon record's category
						// is 1.
						if (i == 2 && datasheetEquipment.GetCategory() != 1)
						{
							continue;
						}
						// Fairy creation by view type: outside party mode without the story flag,
						// only FIELD, FRIEND and CINEMA; with the flag, all types except NONE; in
						// party mode, FIELD, CINEMA, TALK and MENU.
						if (i == 3)
						{
							// マネージャーフラグがない場合
							if (Ixrelin.App.Api.IsPartyMode() == false && Api.IsStoryFlagFairyFriend() == false)
							{
								if (partyType != DbPartyTypes.DbPartyTypes_FIELD
								&& partyType != DbPartyTypes.DbPartyTypes_FRIEND
								&& partyType != DbPartyTypes.DbPartyTypes_CINEMA)
								{
									continue;
								}
							}
							// マネージャーフラグがある場合
							else if (Ixrelin.App.Api.IsPartyMode() == false && Api.IsStoryFlagFairyFriend() == true)
							{
								if (partyType != DbPartyTypes.DbPartyTypes_FIELD
								&& partyType != DbPartyTypes.DbPartyTypes_FRIEND
								&& partyType != DbPartyTypes.DbPartyTypes_TALK
								&& partyType != DbPartyTypes.DbPartyTypes_CINEMA
								&& partyType != DbPartyTypes.DbPartyTypes_MENU
								&& partyType != DbPartyTypes.DbPartyTypes_BATTLE)
								{
									continue;
								}
							}
							else if (Ixrelin.App.Api.IsPartyMode() == true)
							{
								if (partyType != DbPartyTypes.DbPartyTypes_FIELD
								&& partyType != DbPartyTypes.DbPartyTypes_CINEMA
								&& partyType != DbPartyTypes.DbPartyTypes_TALK
								&& partyType != DbPartyTypes.DbPartyTypes_MENU)
								{
									continue;
								}
							}
						}
						// The handkerchief is not created for party members, when a fairy suffix
						// is set, or for friend creation.
						if (i == 4)
						{
							if (_party > 0)
							{
								continue;
							}
							if (_fairy_add_name != string.Empty)
							{
								continue;
							}
							if (partyType == DbPartyTypes.DbPartyTypes_FRIEND)
							{
								continue;
							}
						}

						string resource = datasheetEquipment.GetName();
						// Menu and friend instances create the job from the loaded chara spec,
						// suffix included, instead of the record name. The fairy gets the current
						// suffix appended.
						if (i == 0)
						{
							if (_menu || _friend)
							{
								resource = _loaded_equipment1CharaSpec;
							}
						}
						else if(i == 3)
						{
							resource = resource + _fairy_add_name;
						}

						// The creation arg carries the resource and the creation callback.
						// Per-actor options go in delegateCreateActorArg1, attached as callbacktag
						// at 1092.
						GameInstanceManager.CreateInstanceArg instanceArgPlayer1 = new GameInstanceManager.CreateInstanceArg();
						instanceArgPlayer1.resource = resource;
						instanceArgPlayer1.callback = new GameInstanceManager.CreateInstanceCallBack(AppManager._i.appActorManager.delegateCreateActor);

						// デフォルト引数を取得
						delegateCreateActorArg delegateCreateActorArg1 = new delegateCreateActorArg();
						delegateCreateActorArg1.spec = resource;

						// 武器1
						if (i == 1)
						{
							// Default binding to the player's back, with the parent named without
							// a view tag. The view branches below may overwrite both parent and
							// element.
							delegateCreateActorArg1.parentObject = removeName2[0];
							delegateCreateActorArg1.bindElement = "wep_deactive_back";
						}
						// 武器2
						else if (i == 2)
						{
							delegateCreateActorArg1.parentObject = removeName2[0];
							delegateCreateActorArg1.bindElement = "wep_deactive_back_sub";
						}
						// ハンカチ
						else if(i == 4)
						{
							delegateCreateActorArg1.parentObject = removeName2[0];
							delegateCreateActorArg1.bindElement = "body_hip";
							UnitSheet2.UnitRecord hankerchief = UnitSheet2.Find(_loaded_equipment1CharaSpec);
							if (hankerchief != null)
							{
								// Offsets come from values 24–29 of the job's UnitSheet2 record.
								// Without a record the defaults are kept.
								delegateCreateActorArg1.bindOffsetPosition = new UnityEngine.Vector3(hankerchief.GetValue24(), hankerchief.GetValue25(), hankerchief.GetValue26());
								delegateCreateActorArg1.bindOffsetRotation = new UnityEngine.Vector3(hankerchief.GetValue27(), hankerchief.GetValue28(), hankerchief.GetValue29());
							}
							delegateCreateActorArg1.active = Api.IsEnableHandkerchief(true);
						}

						string tag = string.Empty;
						if (partyType == DbPartyTypes.DbPartyTypes_BATTLE)
						{
							delegateCreateActorArg1.mode = ActorMode.ActorMode_BATTLE;
							delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_NONE;
							delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
							delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_NONE;

							// プレイヤー
							if (i == 0)
							{
								if (_sub == false)
								{
									delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_PLAYER;
								}
								else {
									delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_PLAYER_SUB;
								}

								// A party member's number is _party - 2, so _party 3 gives 1. The
								// main and sub players use 3.
								if (_party > 0)
								{
									delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_PARTYMEMBER;
									delegateCreateActorArg1.partyNumber = _party - 2;
								}
								else {
									delegateCreateActorArg1.partyNumber = 3;
								}
							}
							// その他
							else if (i == 1 || i == 2 || i == 4)
							{
								delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_NONE;
							}
							// フェアリー
							else if (i == 3)
							{
								delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_FAIRY;
							}

							// Battle builds its full tag here, including "_sub" and the party
							// number. That is why the suffix step at 1099 skips battle.
							tag = "_battle";
							if (_sub)
							{
								tag = tag + "_sub";
							}
							if (_party > 0)
							{
								tag = tag + _party.ToString();
							}
							if (i == 1)
							{
								// In battle the weapons are bound to the active left and right
								// elements instead of the back elements.
								delegateCreateActorArg1.parentObject = removeName2[0] + tag;
								delegateCreateActorArg1.bindElement = Ixrelin.Field.ExtensionElementIdDefinition.GetName(Ixrelin.Field.ExtensionElementIdDefinition.Index.WEP_ACTIVE_RIGHT);
							}
							else if (i == 2)
							{
								delegateCreateActorArg1.parentObject = removeName2[0] + tag;
								delegateCreateActorArg1.bindElement = Ixrelin.Field.ExtensionElementIdDefinition.GetName(Ixrelin.Field.ExtensionElementIdDefinition.Index.WEP_ACTIVE_LEFT);
							}
							else if(i == 4)
							{
								delegateCreateActorArg1.parentObject = removeName2[0] + tag;
							}
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_FIELD)
						{
							delegateCreateActorArg1.mode = ActorMode.ActorMode_FIELD;

							// プレイヤー以外
							if (i == 1 || i == 2 || i == 4)
							{
								delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_NONE;
							}
							else if(i == 3)
							{
								delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_FAIRY;
							}
							// プレイヤー
							else {
								delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_PLAYER;

								// Only the party-mode field player spawns at the position captured
								// during removal. Otherwise the arg's default position is kept.
								if (Ixrelin.App.Api.IsPartyMode())
								{
									delegateCreateActorArg1.pos = _player_pos;
								}
							}
							delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
							delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_NONE;

							// プレイヤートーク
							if (i == 0)
							{
								delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_TALK;
							}
							else {
								delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_NONE;
							}
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_CINEMA)
						{
							delegateCreateActorArg1.mode = ActorMode.ActorMode_CINEMA;
							delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_NONE;
							if (i == 3)
							{
								delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_FAIRY;
							}
							else {
								delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_DEFAULT;
							}
							delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_NONE;
							delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_NONE;
							tag = "_cinema";
							if (i == 1 || i == 2 || i == 4)
							{
								delegateCreateActorArg1.parentObject = removeName2[0] + tag;
							}
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_MENU)
						{
							// The menu uses cinema mode. menuActor marks these actors apart from
							// the cinema view's.
							delegateCreateActorArg1.mode = ActorMode.ActorMode_CINEMA;
							delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_NONE;
							if (i == 1 || i == 2 || i == 4)
							{
								delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
							}
							else {
								delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_MENU;
							}
							delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_NONE;
							delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_NONE;
							delegateCreateActorArg1.menuActor = true;
							tag = "_menu";

							// In weapon_only mode each weapon is unparented and placed at a y
							// height of base plus weight. For example, a "ws" resource with weight
							// 0.3 goes to y 1.5 with rotation (90, -70, 0). "ws" is tested first,
							// and a resource matching none of the strings keeps the default pose.
							if (weapon_only)
							{
								// アクティブに対応した装備にする
								if (i == 1)
								{
									delegateCreateActorArg1.parentObject = string.Empty;
									if (resource.Contains("ws"))
									{
										delegateCreateActorArg1.pos = new Vector3(
												0.0f, 1.20f + datasheetEquipment.GetWeight(), 0.0f
										);
										delegateCreateActorArg1.rot = new Vector3(
												90.0f, -70.0f, 0.0f
										);
									} else if (resource.Contains("wk") ||
										resource.Contains("wf"))
									{
										delegateCreateActorArg1.pos = new Vector3(
												0.0f, 0.7f + datasheetEquipment.GetWeight(), 0.0f
										);
										delegateCreateActorArg1.rot = new Vector3(
												70.0f, -70.0f, 0.0f
										);
									} else if (resource.Contains("ww"))
									{
										delegateCreateActorArg1.pos = new Vector3(
												0.0f, 0.5f + datasheetEquipment.GetWeight(), 0.0f
										);
										delegateCreateActorArg1.rot = new Vector3(
												-90.0f, -70.0f, 0.0f
										);
									}
								}
								else if (i == 2)
								{
									delegateCreateActorArg1.parentObject = string.Empty;
									if (resource.Contains("wk") ||
										resource.Contains("wf"))
									{
										delegateCreateActorArg1.pos = new Vector3(
												0.05f, 0.7f + datasheetEquipment.GetWeight(), 0.0f
										);
										delegateCreateActorArg1.rot = new Vector3(
												100.0f, 0.0f, 0.0f
										);
									}
								}
								else {
									// In weapon_only mode the player, fairy and handkerchief slots
									// are never created.
									continue;
								}
							}
							else if (i == 1 || i == 2 || i == 4)
							{
								delegateCreateActorArg1.parentObject = removeName2[0] + tag;
							}
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_TALK)
						{
							delegateCreateActorArg1.mode = ActorMode.ActorMode_TALK;
							delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_NONE;
							delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
							if (i == 1 || i == 2 || i == 4)
							{
								delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_NONE;
							}
							else if (i == 3)
							{
								delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_FAIRY;
							}
							else {
								delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_TALK;
							}
							delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_NONE;
							tag = "_talk";
							if (i == 1 || i == 2 || i == 4)
							{
								delegateCreateActorArg1.parentObject = removeName2[0] + tag;
							}
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_FRIEND)
						{
							// A friend's player uses the outer-player controller, and the weapons
							// are field objects parented to it. The weapons get alpha 1, while the
							// player and fairy start at alpha 0.
							delegateCreateActorArg1.mode = ActorMode.ActorMode_FIELD;
							// プレイヤー以外
							if (i == 1 || i == 2)
							{
								delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_OBJECT;
							}
							else if(i == 3)
							{
								delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_FAIRY;
							}
							// プレイヤー
							else
							{
								delegateCreateActorArg1.fieldType = FieldControllerType.FieldControllerType_OUTER_PLAYER;
							}
							delegateCreateActorArg1.cinemaType = CinemaControllerType.CinemaControllerType_NONE;
							delegateCreateActorArg1.battleType = BattleControllerType.BattleControllerType_NONE;
							delegateCreateActorArg1.talkType = TalkControllerType.TalkControllerType_NONE;
							tag = "_" + _friend_name;

							float alpha = 0.0f;
							if (i == 1 || i == 2)
							{
								delegateCreateActorArg1.parentObject = removeName2[0] + tag;
								alpha = 1.0f;
							}

							delegateCreateActorArg1.alphaLayer = AlphaContainer.AlphaLayer.Application;
							delegateCreateActorArg1.alpha = alpha;

							// The friend name must contain at least two '@' with an integer third
							// part. For example, "x@y@7" gives tag "_x@y@7", parts ["_x","y","7"],
							// and charaId 7.
							string[] tagData = tag.Split('@');
							int charaId = System.Int32.Parse(tagData[2]);

							Ixrelin.Field.PositionMarkerManager.SRT startInfo = Ixrelin.Field.Api.FindPositionMarker("MoveStartOuterPlayer" + charaId);
							Ixrelin.Field.PositionMarkerManager.SRT idleInfo = Ixrelin.Field.Api.FindPositionMarker("MoveIdleOuterPlayer" + charaId);
							// If either marker is missing, the friend keeps the default position
							// and rotation.
							if (startInfo != null && idleInfo != null)
							{
								// Facing is the flattened direction from the start marker to the
								// idle marker. Angle gives its size and the cross product's y
								// gives its sign. For example, start (0,0,0) and idle (-1,0,0)
								// give angle 90 and cross y -1, so the rotation is -90.
								Vector3 diffPos = idleInfo.position - startInfo.position;
								diffPos.y = 0.0f;
								diffPos.Normalize();
								delegateCreateActorArg1.pos = startInfo.position;
								float rot_y = Vector3.Angle(Vector3.forward, diffPos);
								if (Vector3.Cross(Vector3.forward, diffPos)[1] < 0.0f)
								{
									rot_y = -rot_y;
								}
								delegateCreateActorArg1.rot = new Vector3(0.0f, rot_y, 0.0f);
							}
						}
						instanceArgPlayer1.callbacktag = delegateCreateActorArg1;

						// The instance is named like the remove and wait states: base name plus
						// tag. Battle applies "_sub" and the party number itself. The other views
						// have both appended here, together with the parent name.
						if (partyType != DbPartyTypes.DbPartyTypes_BATTLE)
						{
							// For example, TALK with _party 4 gives the suffix "4", so the
							// instance is named like weapon + "_talk4" with parent player +
							// "_talk4".
							string suffix = (_sub ? "_sub" : string.Empty) + (_party > 0 ? _party.ToString() : string.Empty);
							if (delegateCreateActorArg1.parentObject == removeName2[0] + tag)
							{
								delegateCreateActorArg1.parentObject = removeName2[0] + tag + suffix;
							}
							tag = tag + suffix;
						}
						// These names are the ones the remove state and both WAIT states look up,
						// so all three must build them the same way.
						Ixrelin.App.Api.CreateCharaInstanceCommand(removeName2[i] + tag, instanceArgPlayer1);
					}
					partyStatus = DbPartyStatus.DbPartyStatus_CREATE_PLAYER_WAIT;
					break;
				case DbPartyStatus.DbPartyStatus_CREATE_PLAYER_WAIT:
					// isExit2 turns true when any expected instance is not found yet, which keeps
					// the state in WAIT.
					bool isExit2 = false;

					string[] charaSpec2 = {
						_loaded_equipment1,
						_loaded_equipment2,
						_loaded_equipment2,
						_loaded_fairy,
						"hc1001",
					};

					Api.EQUIPMENT_TYPE[] charaSpecType2 = {
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_JOB,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_FAIRY,
						Api.EQUIPMENT_TYPE.EQUIPMENT_TYPE_WEAPON,
					};

					string[] removeName3 = {
						Api.GetPlayerName(),
						Api.GetPlayerWeaponName(),
						Api.GetPlayerWeaponName() + "2",
						Api.GetPlayerFairyName(),
						Api.GetPlayerHandkerchiefName(),
					};
					// This condition must match the one used at creation, or the wait checks
					// different names.
					if (Ixrelin.App.Api.IsPartyMode() == false && partyType != DbPartyTypes.DbPartyTypes_BATTLE)
					{
						if (Api.IsEnableJobChange())
						{
							if (Api.GetSequenceId() != 0)
							{
								if (Api.GetParameter(Db.DbManager.ParameterType.Current_Job) != 0)
								{
									charaSpec2[0] = _sub_party_manager._loaded_equipment1;
									charaSpec2[1] = _sub_party_manager._loaded_equipment2;
									charaSpec2[2] = _sub_party_manager._loaded_equipment2;
								}
							}
						}
					}
					// ダジフ設定上武器2を生成しないジョブである場合
					RecordSheet9.Record character2 = RecordSheet9.Find(charaSpec2[0]);
					if (character2 != null && character2.GetTier() != 0)
					{
						charaSpec2[2] = String.Empty;
					}

					for (int i = 0; i < charaSpec2.Length; i++)
					{
						if (charaSpec2[i] == string.Empty)
						{
							continue;
						}

						// These filters decide which names are expected. A slot skipped here is
						// not waited for.
						HashedSheet.HashedRecord datasheetEquipment = Api.GetEquipmentDatasheetElem(charaSpecType2[i], charaSpec2[i]);
						if (i == 2 && datasheetEquipment.GetCategory() != 1)
						{
							continue;
						}
						if (i == 3)
						{
							// マネージャーフラグがない場合
							if (Ixrelin.App.Api.IsPartyMode() == false && Api.IsStoryFlagFairyFriend() == false)
							{
								if (partyType != DbPartyTypes.DbPartyTypes_FIELD
								&& partyType != DbPartyTypes.DbPartyTypes_FRIEND
								&& partyType != DbPartyTypes.DbPartyTypes_CINEMA)
								{
									continue;
								}
							}
							// マネージャーフラグがある場合
							else if (Ixrelin.App.Api.IsPartyMode() == false && Api.IsStoryFlagFairyFriend() == true)
							{
								if (partyType != DbPartyTypes.DbPartyTypes_FIELD
								&& partyType != DbPartyTypes.DbPartyTypes_FRIEND
								&& partyType != DbPartyTypes.DbPartyTypes_TALK
								&& partyType != DbPartyTypes.DbPartyTypes_CINEMA
								&& partyType != DbPartyTypes.DbPartyTypes_MENU
								&& partyType != DbPartyTypes.DbPartyTypes_BATTLE)
								{
									continue;
								}
							}
							else if (Ixrelin.App.Api.IsPartyMode() == true)
							{
								if (partyType != DbPartyTypes.DbPartyTypes_FIELD
								&& partyType != DbPartyTypes.DbPartyTypes_CINEMA
								&& partyType != DbPartyTypes.DbPartyTypes_TALK)
								{
									continue;
								}
							}
						}
						if (i == 4)
						{
							if (_party > 0)
							{
								continue;
							}
							if (_fairy_add_name != string.Empty)
							{
								continue;
							}
							if (partyType == DbPartyTypes.DbPartyTypes_FRIEND)
							{
								continue;
							}
						}

						string tag = string.Empty;
						if (partyType == DbPartyTypes.DbPartyTypes_BATTLE)
						{
							tag = "_battle";
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_FIELD)
						{
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_CINEMA)
						{
							tag = "_cinema";
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_MENU)
						{
							tag = "_menu";
							// A weapon_only menu creation waits only for the two weapon slots.
							if (weapon_only)
							{
								if (i != 1 && i != 2)
								{
									continue;
								}
							}
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_TALK)
						{
							tag = "_talk";
						}
						else if (partyType == DbPartyTypes.DbPartyTypes_FRIEND)
						{
							tag = "_" + _friend_name;
						}
						if (_sub)
						{
							tag = tag + "_sub";
						}
						if (_party > 0)
						{
							tag = tag + _party.ToString();
						}

						// The state stays in WAIT until every expected name resolves to an object.
						if (Ixrelin.App.Api.FindChrGameObject(removeName3[i] + tag) == null)
						{
							isExit2 = true;
						}
					}

					if (isExit2 == false)
					{
						// Once all field instances exist, the player name is handed to the field.
						if (partyType == DbPartyTypes.DbPartyTypes_FIELD)
						{
							Ixrelin.Field.Api.SetPlayer(Api.GetPlayerName());
						}
						partyStatus = DbPartyStatus.DbPartyStatus_NONE;
					}
					break;
				}
			}

			// プレイヤー作成
			public static IEnumerator rebulidPlayer(object tag)
			{
				// Rebuild
				while (Api.IsPartyStatusNone() == false)
				{
					yield return null;
				}
				// Runs the full rebuild in order: wait for idle, remove field instances, reload
				// specs, create field instances, refresh abilities, then reload the sub manager
				// and refresh its abilities. Each step waits for idle before the next, because
				// requests made while busy are ignored.
				Api.RemovePartyResource(DbPartyTypes.DbPartyTypes_FIELD);

				while (Api.IsPartyStatusNone() == false)
				{
					yield return null;
				}
				Api.ReloadPartyResource();
				while (Api.IsPartyStatusNone() == false)
				{
					yield return null;
				}
				Api.CreatePartyResource(DbPartyTypes.DbPartyTypes_FIELD);
				while (Api.IsPartyStatusNone() == false)
				{
					yield return null;
				}
				Api.RefreshAbilityResource();

				while (Api.IsPartyStatusNone() == false)
				{
					yield return null;
				}
				Api.ReloadSubPartyResource();
				while (Api.IsSubPartyStatusNone() == false)
				{
					yield return null;
				}
				Api.RefreshSubAbilityResource();
				while (Api.IsSubPartyStatusNone() == false)
				{
					yield return null;
				}

				// Yields one more frame after the sub manager reports idle.
				yield return null;
			}

			// プレイヤー作成
			public static IEnumerator rebulidSubPlayer(object tag)
			{
				// Starts without first waiting for idle. It reloads the sub manager's specs and
				// then refreshes its abilities, waiting for idle after each.
				Api.ReloadSubPartyResource();
				while (Api.IsSubPartyStatusNone() == false)
				{
					yield return null;
				}
				Api.RefreshSubAbilityResource();
				while (Api.IsSubPartyStatusNone() == false)
				{
					yield return null;
				}

				yield return null;
			}
		}
	}
}
