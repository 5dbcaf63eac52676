/*
 * Save-data, ranking and battle-state containers nested inside DbManager, plus one CardInfo method
 * that computes an ability card's display values for a deck slot. CardInfo.GetAbiliyParam reads
 * the singleton DbManager.Instance for the slot's job parameters and deck contents, then scales
 * the ability's base numbers by link, attribute and party bonuses. Field and boss progress is kept
 * as uint words whose flag enums start at bit 16, and reward item ids carry their category in the
 * top four bits. BattleData.Clear puts the battle state back to its starting values, partly
 * through DbManager.Instance._battleData rather than through this instance.
 */
using System.Collections.Generic;

using Ixrelin.Battle;
using Ixrelin.DataSheet;
using Ixrelin.Field;
using Ixrelin.Sound;


/// <summary>
/// DataManager - Ixrelin Database 管理類
/// </summary>
namespace Ixrelin.Db
{
	public partial class DbManager : IManager
	{
		//================================================================================================================
		//	CardInfo
		//================================================================================================================
		public partial class CardInfo
		{
			/// <summary>
			/// Every output is zeroed first. When slot is not -1, the slot's job parameters set
			/// three values: a link bonus, an attribute bonus and, for party slots, percentage
			/// multipliers. The ability's base power, break power and critical chance then come
			/// from Api.GetAbilityDisplayInfo and are scaled. power_add and breakPower_add report
			/// how much the scaling changed each value. chargeTurn comes from BattleUtility for the
			/// same ability and level.
			/// </summary>
			public void GetAbiliyParam(int slot, out int power, out int breakPower, out int criticalProb, out int linkBonus, out int attributeBonus,
			                           out int chargeTurn, out int power_add, out int breakPower_add)
			{
				// Zeroing every output up front means the early return below hands back all zeros,
				// including chargeTurn, because the Api and BattleUtility calls are never reached.
				power			= 0;
				breakPower		= 0;
				criticalProb	= 0;
				linkBonus		= 0;
				attributeBonus	= 0;
				chargeTurn		= 0;
				power_add		= 0;
				breakPower_add	= 0;

				// Both multipliers start at 1.0, so they leave the result unchanged unless a party
				// slot has the matching PARTY_*_UP auto ability.
				float JobType_Power_Bonus		= 1.0f;
				float JobType_BreakPower_Bonus	= 1.0f;

				// With slot -1 every job lookup is skipped. linkBonus and attributeBonus stay 0,
				// but the base values are still scaled by JOB_CARD_INFO_MAX / 100 in both factors.
				if( slot != -1 )
				{
					// If the slot has no job parameters, the method returns at once with all
					// outputs left at zero.
					JobCardParameter jobParam = DbManager.Instance.GetJobParam( slot );
					if( jobParam == null )
					{
						return;
					}
					// The slot indexes _mainCardDeck, and the value found there indexes
					// _jobCardInfo, so slot must be a valid index into _mainCardDeck.
					JobCardInfo jcInfo	= DbManager.Instance._jobCardInfo[ DbManager.Instance._mainCardDeck[slot] ];
					RecordSheet9.Record job			= jcInfo.getJobCard();
					// The card is this CardInfo's own card; job is the job card placed in the
					// slot. The link and attribute checks compare the two.
					ItemSheet12.ItemRecord card			= this.getCard();
					
					// リンクボーナス
					DbManager.ParameterType type = DbManager.ParameterType.Link;
					// The party range is tested before the slot >= 12 test, so a slot that passes
					// both tests gets Link_Party rather than Link_Sub. Slots below 12 keep Link.
					if( slot >= CARD_DECK_PARTY_SLOT )
					{
						type = DbManager.ParameterType.Link_Party;
					}
					else if( slot >= 12 )
					{
						type = DbManager.ParameterType.Link_Sub;
					}
					// The full link bonus is granted when the card's GetValueSbyte8 equals the
					// job's group or equals JobType.All. Every granting branch reads the same
					// Api.GetParameter(type), so the bonus size depends only on the slot range.
					if( job.GetGroup() == card.GetValueSbyte8() ||
						card.GetValueSbyte8() == (int)JobCardInfo.JobType.All )
					{
						linkBonus = Api.GetParameter( type );
					}
					else
					{
						// For a card whose type differs from the job's group, the bonus is still
						// granted if the job has the matching cross-type auto ability: Knight
						// needs LINK_AI, Ninja needs LINK_NI, Samurai needs LINK_SA and Monk needs
						// LINK_MO. In every other case linkBonus stays 0.
						if( card.GetValueSbyte8() == (int)JobCardInfo.JobType.Knight &&
							jobParam.autoAbility.ContainsKey( ABILITY_TYPE.LINK_AI ) )
						{
							linkBonus = Api.GetParameter( type );
						}
						else if( card.GetValueSbyte8() == (int)JobCardInfo.JobType.Ninja &&
								 jobParam.autoAbility.ContainsKey( ABILITY_TYPE.LINK_NI ) )
						{
							linkBonus = Api.GetParameter( type );
						}
						else if( card.GetValueSbyte8() == (int)JobCardInfo.JobType.Samurai &&
								 jobParam.autoAbility.ContainsKey( ABILITY_TYPE.LINK_SA ) )
						{
							linkBonus = Api.GetParameter( type );
						}
						else if( card.GetValueSbyte8() == (int)JobCardInfo.JobType.Monk &&
								 jobParam.autoAbility.ContainsKey( ABILITY_TYPE.LINK_MO ) )
						{
							linkBonus = Api.GetParameter( type );
						}
					}
					// PageParty特殊効果
					if( slot >= CARD_DECK_PARTY_SLOT )
					{
						// ability_param is read as a percentage. For example, PARTY_ATTACK_UP with
						// param 15 gives a power multiplier of 1.0 + 0.01 × 15 = 1.15.
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.PARTY_ATTACK_UP ) )
						{
							// This multiplier applies only to power. The PARTY_BREAK_UP multiplier
							// below applies only to break power.
							JobType_Power_Bonus = 1.0f + (0.01f *
										   jobParam.autoAbility[ABILITY_TYPE.PARTY_ATTACK_UP].ability_param);
						}
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.PARTY_BREAK_UP ) )
						{
							JobType_BreakPower_Bonus = 1.0f + (0.01f *
											  jobParam.autoAbility[ABILITY_TYPE.PARTY_BREAK_UP].ability_param);
						}
					}
					// 属性ボーナス
					attributeBonus = 0;
					// Only the enchant ability that matches the card's GetValueSbyte9 attribute
					// counts, so at most one of these branches sets attributeBonus. For example, a
					// FIRE card on a job with ENCHANT_HONO param 10 gets attributeBonus 10. An ICE
					// enchant on that job would be ignored.
					if( card.GetValueSbyte9() == (int)CARD_ATTRIBUTE.FIRE )
					{
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.ENCHANT_HONO ) )
						{
							attributeBonus = jobParam.autoAbility[ABILITY_TYPE.ENCHANT_HONO].ability_param;
						}
					}
					else if( card.GetValueSbyte9() == (int)CARD_ATTRIBUTE.ICE )
					{
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.ENCHANT_KOOLI ) )
						{
							attributeBonus = jobParam.autoAbility[ABILITY_TYPE.ENCHANT_KOOLI].ability_param;
						}
					}
					else if( card.GetValueSbyte9() == (int)CARD_ATTRIBUTE.THUNDER )
					{
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.ENCHANT_DENKI ) )
						{
							attributeBonus = jobParam.autoAbility[ABILITY_TYPE.ENCHANT_DENKI].ability_param;
						}
					}
					else if( card.GetValueSbyte9() == (int)CARD_ATTRIBUTE.LIFE )
					{
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.ENCHANT_IKASU ) )
						{
							attributeBonus = jobParam.autoAbility[ABILITY_TYPE.ENCHANT_IKASU].ability_param;
						}
					}
					else if( card.GetValueSbyte9() == (int)CARD_ATTRIBUTE.DEATH )
					{
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.ENCHANT_KOROSU ) )
						{
							attributeBonus = jobParam.autoAbility[ABILITY_TYPE.ENCHANT_KOROSU].ability_param;
						}
					}
					else if( card.GetValueSbyte9() == (int)CARD_ATTRIBUTE.ULTIMATE )
					{
						if( jobParam.autoAbility.ContainsKey( ABILITY_TYPE.ENCHANT_KIWAMI ) )
						{
							attributeBonus = jobParam.autoAbility[ABILITY_TYPE.ENCHANT_KIWAMI].ability_param;
						}
					}
				}

				// Api 呼び出し。
				Ixrelin.Battle.Api.GetAbilityDisplayInfo( getAbility(), ability_level, out power, out breakPower, out criticalProb );
				// The unscaled values are stored here first so the bonus-only parts can be worked
				// out after scaling.
				power_add		= power;
				breakPower_add	= breakPower;
				// Power is multiplied by the link factor, the attribute factor and the party
				// multiplier. The int cast truncates toward zero. With M = JOB_CARD_INFO_MAX,
				// linkBonus 20, attributeBonus 10 and multiplier 1.15, a base of 100 becomes
				// (int)(100 × (M+20)/100 × (M+10)/100 × 1.15).
				power		= (int)((float)power  * ((JOB_CARD_INFO_MAX + linkBonus) / 100.0f) * ((JOB_CARD_INFO_MAX + attributeBonus) / 100.0f) * JobType_Power_Bonus );
				// Break power uses the link factor and the break multiplier only. The attribute
				// bonus does not affect it.
				breakPower	= (int)((float)breakPower  * ((JOB_CARD_INFO_MAX + linkBonus) / 100.0f) *  JobType_BreakPower_Bonus );
				// Subtracting the saved base leaves only the amount the bonuses added, as computed
				// after truncation.
				power_add		= power   - power_add;
				breakPower_add	= breakPower - breakPower_add;

				// チャージターン
				chargeTurn = BattleUtility.GetChargeTurnNum( getAbility(), ability_level );

			}
		};

		/// <summary>
		/// A plain id and count pair. RegionSaveData.itemList holds an array of these.
		/// </summary>
		public class ItemInfo
		{
			public ushort	itemId;
			public uint		itemCount;

			public ItemInfo()
			{
			}
		};

		//================================================================================================================
		//	OuterPlayerDeck
		//================================================================================================================
		public class OuterPlayerDeck
		{
			/// <summary>
			/// The numeric ids are marked obsolete in favor of the string weaponId and jobId. Clear
			/// still resets both forms.
			/// </summary>
			[System.Obsolete("use weaponId")]
			public ushort	selectEquipment;								// 装備中の武器ID
			[System.Obsolete("use jobId")]
			public ushort	selectJob;										// 装備中のジョブID
			
			public string	weaponId;										//装備中の武器ID
			public string	jobId;											//装備中のジョブID
			public OuterPlayerJobCard jobCard = new OuterPlayerJobCard();	// ジョブカード
			/// <summary>
			/// The constructor fills all four entries, so after construction the support slots are
			/// never null and Clear can call into each one.
			/// </summary>
			public OuterPlayerSupportCard[] supportCards = new OuterPlayerSupportCard[4];
			
			public OuterPlayerDeck()
			{
				for(int i = 0; i < supportCards.Length; i++)
				{
					supportCards[i] = new OuterPlayerSupportCard();
				}
			}
			/// <summary>
			/// Clear resets in place and keeps the existing jobCard and supportCards instances, so
			/// references held elsewhere stay valid.
			/// </summary>
			public void Clear()
			{
				jobCard.Clear();
				for(int i = 0; i < supportCards.Length; i++)
				{
					supportCards[i].Clear();
				}
				selectEquipment = 0;
				selectJob = 0;
				weaponId = string.Empty;
				jobId = string.Empty;
			}
			/// <summary>
			/// Repair runs only when jobId is empty. It fills jobId from the job record's
			/// GetIconPath and weaponId from its GetTooltip. The record is looked up by
			/// jobCard.cardName and used directly, so cardName must name an existing RecordSheet9
			/// record. A deck whose jobId is set but whose weaponId is empty is left as it is.
			/// </summary>
			public void Repair()
			{
				if( string.IsNullOrEmpty( jobId ) )
				{
					RecordSheet9.Record job = RecordSheet9.Find( jobCard.cardName );
					jobId = job.GetIconPath();
					weaponId = job.GetTooltip();
				}
			}
		};
		
		//================================================================================================================
		//	OuterPlayerJobCard
		//================================================================================================================
		public class OuterPlayerJobCard
		{
			/// <summary>
			/// GetCurrentDeckJobImageId and Repair pass this string to RecordSheet9.Find.
			/// </summary>
			public string	cardName;	// データシート、ジョブカードIDを文字列で！
			public byte		ability_level;
			public byte		complete_sheet_count;
			public bool		classChange;
			public byte		add_job_type;

			public OuterPlayerJobCard()
			{
			}

			/// <summary>
			/// Clear sets cardName to an empty string rather than null.
			/// </summary>
			public void Clear()
			{
				cardName = string.Empty;
				ability_level			= 0;
				complete_sheet_count		= 0;
				classChange				= false;
				add_job_type			= 0;
			}
		};

		//================================================================================================================
		//	OuterPlayerSupportCard
		//================================================================================================================
		public class OuterPlayerSupportCard
		{
			public string	cardName;
			public ushort	factor;				//ファクターID
			public byte		ability_level;		// アビリティレベル
			public byte		level;				// レベル
			public ushort	skill_level;		//技能レベル
			
			public OuterPlayerSupportCard()
			{
			}
			
			/// <summary>
			/// Clear resets the card to empty in place. OuterPlayerDeck.Clear and OuterPlayer.Clear
			/// call it for the support and rental cards.
			/// </summary>
			public void Clear()
			{
				cardName = string.Empty;
				factor = 0;
				ability_level				= 0;
				level						= 0;
				skill_level					= 0;
			}
		};

		//================================================================================================================
		//	OuterPlayer
		//================================================================================================================
		public class OuterPlayer
		{
			public string	userId;				// ユーザーID
			public string	playerName;			// ユーザーネーム
			public string	comment;			// ひとこと
			public long		lastLoginTime;		// 最終ログイン時間
			public ushort	jobLevel;			// 冒険者ジョブレベル
			public ushort	currentDeck;		//現在選択中のデッキID
			
			/// <summary>
			/// All 36 decks are created by the constructor. currentDeck indexes this array, so it
			/// must stay below 36.
			/// </summary>
			public OuterPlayerDeck[] decks = new OuterPlayerDeck[36];
			/// <summary>
			/// The rental card is a single support card outside the decks. Clear resets it along
			/// with the decks.
			/// </summary>
			public OuterPlayerSupportCard rentalCard = new OuterPlayerSupportCard();
			
			public string	fairyId;			//使用中のピクシーID

			public ushort	currentRegion;		//隠し探し中のリージョンID
			public ushort	currentGadget;		//隠し探し中のポイントID

			public byte		lastWeeklyRankingRankIndex;	//直近の結果が出た週間ランキングのインデックス
			public byte		lastEventRankingRankIndex;	//直近の結果が出たイベントランキングのインデックス

			/// <summary>
			/// Test bits with the OuterPlayerFlag values, or with their aliases in Flag below.
			/// </summary>
			public OuterPlayerFlag	flags;

			/// <summary>
			/// The bits of flags under their OuterPlayer name.
			/// </summary>
			public static class Flag
			{
				public const OuterPlayerFlag SUPPORTER = OuterPlayerFlag.SUPPORTER;
			}
			
			public string	facebookId;			// facebook_user_id

			/// <summary>
			/// The constructor allocates every deck, so CurrentDeck and Clear can rely on non-null
			/// entries.
			/// </summary>
			public OuterPlayer()
			{
				for(int i = 0; i < decks.Length; i++)
				{
					decks[i] = new OuterPlayerDeck();
				}
			}
			/// <summary>
			/// Clear resets the player in place, deck by deck, instead of replacing arrays. It sets
			/// flags to OuterPlayerFlag.None.
			/// </summary>
			public void Clear()
			{
				userId = string.Empty;
				playerName = string.Empty;
				comment = string.Empty;
				lastLoginTime = 0;
				jobLevel = 0;
				currentDeck = 0;
				for(int i = 0; i < decks.Length; i++)
				{
					decks[i].Clear();
				}
				rentalCard.Clear();
				fairyId = string.Empty;
				currentRegion = 0;
				currentGadget = 0;
				lastWeeklyRankingRankIndex = 0;
				lastEventRankingRankIndex = 0;

				flags = OuterPlayerFlag.None;
				
				facebookId = string.Empty;
			}

			/// <summary>
			/// 現在のデッキを取得。
			/// </summary>
			public OuterPlayerDeck CurrentDeck
			{
				get
				{
					// There is no bounds check. A currentDeck of 36 or more throws
					// IndexOutOfRangeException.
					return decks[currentDeck];
				}
			}

			/// <summary>
			/// 現在のデッキのジョブカードの画像IDを取得。
			/// </summary>
			/// <returns>画像ID。</returns>
			public int GetCurrentDeckJobImageId()
			{
				// The job card record's name has its first three characters removed, and the rest
				// is parsed as an int. A name such as XYZ105 would give 105. Remove throws if the
				// name is shorter than three characters, and int.Parse throws FormatException if
				// the remainder is not a number.
				OuterPlayerDeck deck = decks[currentDeck];
				RecordSheet9.Record jobCard = RecordSheet9.Find( deck.jobCard.cardName );
				string jobImageId = jobCard.GetName();
				int imageId = int.Parse( jobImageId.Remove(0,3) );
				return imageId;
			}
		}

		//================================================================================================================
		//	PlayerDetail
		//================================================================================================================
		public class PlayerDetail : OuterPlayer
		{
			/// <summary>
			/// PlayerDetail adds no members, so it holds the same data as OuterPlayer. Its
			/// constructor runs the base constructor that allocates the decks.
			/// </summary>
			public PlayerDetail() : base()
			{
			}
		};
		
		//================================================================================================================
		//	RankingRecord
		//================================================================================================================
		public class RankingRecord
		{
			public int		rank;		//順位
			public int		count;		//参加数
			public int		score;		//バトルスコア
			
			public RankingRecord()
			{
			}
		};

		//================================================================================================================
		//	RankingRecordDetail
		//================================================================================================================
		public class RankingRecordDetail
		{
			public int		rank;		//順位
			public int		count;		//参加数
			public int		score;		//バトルスコア
			/// <summary>
			/// The nested OuterPlayer is allocated up front, so its 36 decks exist even before any
			/// data is loaded.
			/// </summary>
			public OuterPlayer	player = new OuterPlayer();	//プレイヤー情報
			
			public RankingRecordDetail()
			{
			}
		};

		//================================================================================================================
		//	RankingRewardInfo
		//================================================================================================================
		public class RankingRewardInfo
		{
			public int		trigerMailId;		//報酬メールのTbM_Mail_Presentのid
			public int		trigerMailCount;	//報酬メールのカウントをRANKING_COUNTからremoveした残り

			public RankingRewardInfo()
			{
			}
		}

		//================================================================================================================
		//	RankingBorderInfo
		//================================================================================================================
		public class RankingBorderInfo
		{
			public int		rank;		//順位
			public int		count;		//参加数
			public int		score;		//バトルスコア
			/// <summary>
			/// The reward list starts empty rather than null.
			/// </summary>
			public List<RankingRewardInfo> rewards = new List<RankingRewardInfo>();

			public RankingBorderInfo()
			{
			}
		}

		//================================================================================================================
		//	RankingData
		//================================================================================================================
		public class RankingData
		{
			/// <summary>
			/// Every collection is created empty when the object is built, so readers can iterate
			/// without null checks.
			/// </summary>
			public List<long>						rankingIdList	= new List<long>();	//RankingDBのIDリスト（表示反映に使用）
			public List<RankingRecord>				myRecords		= new List<RankingRecord>();		//自分の記録（全ランキング種別に対し1件ずつ）
			public RankingRecord					aboveRecord		= new RankingRecord();			//自分の上の順位の記録
			/// <summary>
			/// The key is the ranking type and the value is that type's border score.
			/// </summary>
			public Dictionary<int,int>				borderScores	= new Dictionary<int,int>();		//ランキング種別ごとのボーダースコア
			public List<RankingRecordDetail>		topRanking		= new List<RankingRecordDetail>();	//トップランキング
			public List<RankingRecordDetail>		myRanking		= new List<RankingRecordDetail>();	//自分周辺のランキング（表示反映時、このリストの最初の要素が自分を指していること）

			public List<RankingBorderInfo>			borderInfoList	= new List<RankingBorderInfo>();	//ネットからランキングを取得した時のボーダー情報
		}

		//================================================================================================================
		//	RewardVisit
		//================================================================================================================
		public class RewardVisit
		{
			/// <summary>
			/// The span from startTime to endTime marks the period a reward id applies to. No time
			/// unit is fixed here.
			/// </summary>
			public long		startTime;
			public long		endTime;
			public ushort	reward;

			public RewardVisit()
			{}
		}

		//================================================================================================================
		//	StatePoolSaveData
		//================================================================================================================
		public class StatePoolSaveData
		{
			/// <summary>
			/// These constants size the action and rewardVisit arrays. The constructor does not
			/// allocate either array, so both stay null until assigned.
			/// </summary>
			public const int	c_ActionMax			= 32;
			public const int	c_RewardVisitMax	= 2;

			/// <summary>
			/// _index is zero-based. GadgetRouteName adds 1 to it to form the server target id.
			/// </summary>
			private uint			_index;
			
			// Local Flag [19bit], StateControl [16bit]
			public uint				localFlag;					// Local Flag
			public uint				currentStateChange;			// 現在のステートチェンジ番号
			public ushort			gadgetLocalBgmIndex;
			
			public ushort[]			action;						//現在使用しているアクションデータの実行状況
			public RewardVisit[]	rewardVisit;				// クリアしていても勝手に取りにいかないように情報を保持しておく

			public StatePoolSaveData( uint index )
			{
				_index = index;
			}

			public bool IsClear()
			{
				// Only the Clear bit is tested, so other LocalFlag bits do not affect the result.
				return ((localFlag & (uint)LocalFlag.Clear) != 0);
			}

			public string GadgetRouteName
			{
				get{
					// The name is resolved each time the property is read, from _index + 1. For
					// example, pool 0 asks for server target id 1.
					return Ixrelin.Field.Api.GetGadgetRouteNameFromServerTargetId( (_index + 1) );
				}
			}
			/// <summary>
			/// Returns true if any of these holds. First, the map node's sound-path term resolves
			/// to "off"; the tooltip term is checked only when the sound path is empty. Second, the
			/// node's amount is PriorityType.ONLY and the node is not among the routes around the
			/// current gadget. Third, the Safety bit is set in localFlag. When no map node is
			/// found, only the Safety bit is checked.
			/// </summary>
			public bool IsSafety()
			{
				RecordSheet10.DataRecord mapNode = Ixrelin.Field.Api.GetElementGadget( GadgetRouteName );

				if( mapNode != null )
				{
					if( string.IsNullOrEmpty( mapNode.GetSoundPath() ) == false )
					{
						// The IsNullOrEmpty test adds nothing beyond the "off" comparison, since
						// an empty or null string can never equal "off".
						string ret = Ixrelin.App.Api.GetTermString( mapNode.GetSoundPath(), null );
						if( !string.IsNullOrEmpty(ret) && ret=="off" )
						{
							return true;				
						}
					}
					else if( string.IsNullOrEmpty( mapNode.GetTooltip() ) == false )
					{
						string ret = Ixrelin.App.Api.GetTermWrapperString( mapNode.GetTooltip(), Ixrelin.App.Api.JobType.None );
						if( !string.IsNullOrEmpty(ret) && ret=="off" )
						{
							return true;				
						}
					}

					// An ONLY node counts as safe when its id is missing from the routes around
					// the current gadget, that is, when the current position cannot reach it
					// directly.
					if( mapNode.GetAmount() == (int)RecordSheet10.PriorityType.ONLY )
					{
						List<string> routeNames = new List<string>();
						List<string> triggerNames = new List<string>();
						// The out arguments replace the two lists created just above. Only
						// routeNames is used afterwards.
						Ixrelin.Field.Api.GetAroundGadgetRoute( Ixrelin.Field.Api.GetCurrentGadgetName(), out routeNames, out triggerNames );
						if( routeNames.Contains( mapNode.GetId() ) == false )
						{
							return true;				
						}
					}
				}

				// The stored Safety bit is checked last, so any of the table-driven conditions
				// above can return true before the saved flag is consulted.
				if( ( localFlag & (uint)LocalFlag.Safety ) != 0 )
				{
					return true;				
				}

				return false;
			}

			/// Local Flag [19bit]
			public enum LocalFlag
			{
				/// <summary>
				/// Each flag is a single bit from 1&lt;&lt;16 to 1&lt;&lt;29, and they can be
				/// combined in localFlag. Unknown and SequenceEnd are not read in this code.
				/// </summary>
				Clear					=	1<<16,	// クリア
				Invisible				=	1<<17,	// 未出現
				RouteClose				=	1<<18,	// 経路閉鎖
				DisableClearReward		=	1<<19,	// クリア報酬消滅
				Safety					=	1<<20,	// 安全地帯
				Goal					=	1<<21,	// ゴール
				AttributeHide			=	1<<22,	// 属性隠蔽
				ElementHide				=	1<<23,	// 要素隠蔽
				DisableOverDrive		=	1<<24,	// オーバードライブ不可能
				RequestClearReward		=	1<<25,	// クリア報酬の再計算
				RequestRouteOpen		=	1<<26,	// 経路の開通をやり直す
				RequestVisible			=	1<<27,	// 可視のやり直し
				Unknown					=	1<<28,
				SequenceEnd				=	1<<29,
			};
		}

		//================================================================================================================
		//	BossLifeSaveData
		//================================================================================================================
		public class BossLifeSaveData
		{
			/// <summary>
			/// A whole uint word that holds life flags.
			/// </summary>
			public uint		bossLifeFlag;
		}
		//================================================================================================================
		//	BossSaveData
		//================================================================================================================
		public class BossSaveData
		{
			/// <summary>
			/// These limits size the boss life and moveable gadget data. The hiddenHitGadget and
			/// hiddenMissGadget arrays are not allocated here, so they stay null until assigned.
			/// </summary>
			public const int	c_BossLifeMax			= 8;
			public const int	c_MoveableGadgetMax		= 16;
			
            public ulong time;							// 機能停止時の時刻。
            public ushort currentGadget;				// 待機中拠点。

			/// <summary>
			/// A char holds the life id.
			/// </summary>
			public char _currentLife;					// 現在使っているライフID : A_LifeId
			public ushort step;							// 現在のライフステップ（遭遇演出前なのかバトル中なのか等を登録）
			public uint bossFlag;
			public ushort repopValue;					// 現在の再出現値
			public ushort currentAddLevel;
			public ushort __restBattleCount;
			public ushort targetRepopValue;				// 目標の再出現値

			public ushort battleCount;					// 現在登録されている拠点遭遇時のバトルカウント
			public ushort targetBattleCount;			// 定期移動時のターン間隔
			public ushort[] hiddenHitGadget;
			public ushort[] hiddenMissGadget;
			
			// ボス名
			public string bossName;
			
			public enum BossFlag
			{
				/// <summary>
				/// As with LocalFlag, these flags start at bit 16 of bossFlag.
				/// </summary>
				Active						=	1<<16,		// 稼働
				PlayStartFirstActionSequence=	1<<17,		// 遭遇演出を再生済み
				PlayEndFirstActionSequence	=	1<<18,		// 除外演出を再生済み
				UseFlag						=	1<<19,
			}

			/// <summary>
			/// Type column of a boss record (GetPoints); 0 is a plain boss.
			/// </summary>
			public enum BossType
			{
				Hidden = 1,
			}

			/// <summary>
			/// A boss exists only when the Active bit is set and step is exactly 4. Being active at
			/// any other step returns false.
			/// </summary>
			public bool IsExist()
			{
				bool ret = false;
				if( ((bossFlag & (uint)BossSaveData.BossFlag.Active) != 0) && step == 4 )
				{
					ret = true;
				}
				return ret;
			}
		}

		//================================================================================================================
		//	RouteLock
		//================================================================================================================
		public class RouteLock
		{
			/// <summary>
			/// The number of condition totals a route lock can hold. conditionTotalValue is left
			/// unallocated.
			/// </summary>
			public const int	c_ConditionRouteLockMax		= 4;

			public uint[] conditionTotalValue;
		}

		//================================================================================================================
		//	RegionSaveData
		//================================================================================================================
		public class RegionSaveData
		{
			/// <summary>
			/// These constants set the sizes for the arrays below. None of the arrays are allocated
			/// here, so they stay null until assigned. Only the two boss dictionaries are created
			/// up front.
			/// </summary>
			public const int	c_GadgetMax 			= 96;
			public const int	c_RouteMax				= 96;
			public const int	c_StatePoolMax 			= 192;
			public const int	c_ItemMax 				= 16;
			public const int	c_BossMax				= 32;
			public const int	c_RouteLockMax			= 32;
			public const int	c_LevelMax				= 3;
			public const int	c_ActionStateRegionLocalMax		= 64;	// 64byte 確保。だけれど現状は32bitも使っていない...
			public const int	c_RegionSaveDataWorkMax			= 32;
			
			// 共通ステートプール
			public ushort			regionSaveDataVersion;				// リージョンセーブデータのバージョン情報 0:がらくた完成時仕様 それ以降、対応時に加算。これが0なら初期化する。
			public ushort			regionBgmIndex;						// BgmIndex。
			public ushort			gadgetTopBgmIndex;					// 拠点Bgm上段。
			public ushort			gadgetBottomBgmIndex;				// 拠点Bgmの下段。
			public ushort			crowdIndex;							// クラウドDataId。
			public ushort			mapsetIndex;						// マップセットDataId。
			public ushort			regionTextureIndex;					// 最後に撮ったリージョンテクスチャのID
			public StatePoolSaveData[] statePools; 
			public ushort[] 		colosseumBattleInfoIndex;			// コロシアムに挑戦中のバトルの詳細セットにあるデータのインデックス
			public ushort			colosseumBattleStage;				// コロシアムに挑戦中のバトルのステージ番号
			public ushort[] 		colosseumBattlePreset;				// コロシアムの戦闘でプレイヤー２チームを登録したもの
			public ushort			colosseumBattleEntryLevel;			// コロシアムの戦闘ランク
			public uint				regionEnemyKillCount;				// リージョン毎に記録する、倒した敵の数
			public uint				regionMaxBattleScore;				// リージョン毎に記録するバトルスコアの最大値
			public ushort			regionOneShotBgmIndex;				// リージョン毎にの１回のみ再生BGMを記録する

			/// <summary>
			/// A bit array packed into uint words. IsExecActionState reads it bit by bit.
			/// </summary>
			public uint[]			actionStateExecBits;
			public uint[]			regionSaveDataWork;					// 汎用リージョンセーブデータワーク
			
			/// <summary>
			/// These are keyed by gadget name, so each gadget has at most one current boss entry
			/// and one hidden boss entry.
			/// </summary>
			public Dictionary<string, BossSaveData>	dicGadgetName2CurrentBossSaveData	= new Dictionary<string, BossSaveData>();
			public Dictionary<string, BossSaveData> dicGadgetName2HiddenBossSaveData	= new Dictionary<string, BossSaveData>();

			public BossSaveData[]	boss;

			// Region Flag, CurrentGadgetId
			public uint				regionFlag;							// RegionFlag
			/// <summary>
			/// This is a uint, while StatePoolSaveData stores its gadget id as ushort.
			/// </summary>
			public uint				currentGadget;						// CurrentGadgetId

			public ItemInfo[]		itemList;							// アイテムリスト
			public RouteLock[]		routeLockList;						// 特定のルートを封鎖している情報

			public enum RegionFlag
			{
				EntryColosseum				=	1<<16,	// コロシアムへ入っている
			}

			/// <summary>
			/// The SlotSheet record's GetIntTwo gives a bit number, which selects a word and a bit
			/// within it. For example, bit 70 gives word 70 / 32 = 2 and bit 70 % 32 = 6. The bit
			/// number must be below 32 × actionStateExecBits.Length, or the index throws.
			/// </summary>
			public bool IsExecActionState( string actionStateId )
			{
				SlotSheet.SlotRecord action = SlotSheet.Find( actionStateId );
				int bitID = action.GetIntTwo();
				int id32 = (int)(bitID / 32);
				int bit = bitID % 32;
				return ((actionStateExecBits[id32] & (1<<bit)) != 0);
			}
		}

		//================================================================================================================
		//	TemporaryRewardEnemy
		//================================================================================================================
		public class TemporaryRewardEnemy
		{
			/// <summary>
			/// TemporarySaveData.rewardGil and rewardExperience add these up over every reward
			/// entry.
			/// </summary>
			public uint gil;
			public uint exp;
		}
		//================================================================================================================
		//	TemporaryRewardItem
		//================================================================================================================
		public class TemporaryRewardItem
		{
			// ID とか Count とかそのもの
			public TemporaryRewardItemCore core;
			
			// スペシャルアイテム用に追加
			// NO_DELAY=0, 後はskillDelayFlagIndexが1始まりなので-1する。
			public uint delayRewardBranchServerUniqueIndex;
			// NO_SP_COND =4294967295, 後はcharaSpecServerUniqueIndexが1始まりなので-1する。
			public uint delayBattleCharaSpecServerUniqueIndex;
			// NO_DELAY_CONDITION=0
			public ushort delayLevel;
		}
		
		//================================================================================================================
		//	TemporaryRewardItemCore
		//================================================================================================================
		public class TemporaryRewardItemCore
		{
			// とりあえず、決まっている BranchParam のインデックスを入れておく
			// 32bit * 2, とかにしても良いし、同じ箱を指さないようにすればそのままで良っかもしれない
			// 保存用の Prev 情報に持たせてある id と回避作をとっていないのは Start 時そのときに分かれば良い
			// Index の大きさだけで、分岐が変わるかも知れないので。
			public ushort	step;					// 直近の BranchParam でのステップ
			public ushort	rarityRank;				// 直近の BranchParam でのレアリティ蘭外
			public ushort	entryIndex;				// 直近の BranchParam でのステップ内での index


			/// <summary>
			/// Example: 0xC0000005 splits into category 0xC = 12 (JobCardR) and low id 5.
			/// </summary>
			public uint	itemId;					// [0-28] この上の 4bit はカテゴリを表す
			public uint	itemCount;
			
			/// <summary>
			/// Ids 0 and 1 both count as empty. An id with any category bit set is always greater
			/// than 1.
			/// </summary>
			public bool IsExist()	{ return itemId > 1; }
			/// <summary>
			/// Card categories are the four job card ranks (12 to 15) and AbilityCard (8).
			/// </summary>
			public bool IsCard()
			{
				bool ret = false;
				if( itemId > 1 ){
					RewardCategory category = ItemCategory;
					if( category == RewardCategory.JobCardR ||
						category == RewardCategory.JobCardS ||
						category == RewardCategory.JobCardM ||
						category == RewardCategory.JobCardF ||
						category == RewardCategory.AbilityCard )
					{
						ret = true;
					}
				}
				return ret;
			}
			/// <summary>
			/// Category 0 is Item, but the itemId &gt; 1 guard keeps ids 0 and 1 out, so empty
			/// entries are never items.
			/// </summary>
			public bool IsItem()
			{
				bool ret = false;
				if( itemId > 1 ){
					RewardCategory category = ItemCategory;
					if( category == RewardCategory.Item )
					{
						ret = true;
					}
				}
				return ret;
			}
			/// <summary>
			/// Both Fairy (1) and Equipment (2) count as equipment.
			/// </summary>
			public bool IsEquipment()
			{
				bool ret = false;
				if( itemId > 1 ){
					RewardCategory category = ItemCategory;
					if( category == RewardCategory.Fairy || category == RewardCategory.Equipment )
					{
						ret = true;
					}
				}
				return ret;
			}

			public RewardCategory ItemCategory { get{ return GetItemCategory(itemId); }}
			
			/// <summary>
			/// The shift leaves a value from 0 to 15. Values with no named member, such as 3 to 7
			/// and 9 to 11, are still cast to RewardCategory, and then none of the Is* tests return
			/// true.
			/// </summary>
			public static RewardCategory GetItemCategory( uint id )
			{
				return (RewardCategory)((id & 0xF0000000)>>28);
			}
			/// <summary>
			/// The mask keeps the low 28 bits, so it drops the category. For example, 0xC0000005
			/// gives 5.
			/// </summary>
			public static uint GetItemLowId( uint id )
			{
				return (id & 0x0FFFFFFF);
			}
			
			public enum RewardCategory
			{
				JobCardR				=	12,		// ジョブカードR	カードランクが7-11になっている。
				JobCardS				=	13,		// ジョブカードS
				JobCardM				=	14,		// ジョブカードM
				JobCardF				=	15,		// ジョブカードF
				AbilityCard				=	8,		// アビリティカード
				Equipment				=	2,		// 装備
				Fairy					=	1,		// 精霊
				Item					=	0,		// アイテム
			};	
		}
		
		
		//================================================================================================================
		//	TemporaryRewardSaveData
		//================================================================================================================
		public class TemporaryRewardSaveData
		{
			// TempSaveData で報酬のデフォルト値を使うために集まった enemys.c_Reward_None
			public const uint	c_RewardId_None				= 1;
			/// <summary>
			/// The value 1 matches the IsExist threshold, so an item holding c_ItemId_None reports
			/// that it does not exist.
			/// </summary>
			public const uint	c_ItemId_None				= 1;
			
			// TempSaveData で報酬のデフォルト値を使うために集まった enemys.item_array
			public TemporaryRewardEnemy[] enemys;
			public TemporaryRewardItem[] items;
		}
		
		//================================================================================================================
		//	TemporarySaveData
		//================================================================================================================
		public class TemporarySaveData
		{
			/// <summary>
			/// These constants bound sequence and battle data. None of the arrays below are
			/// allocated here.
			/// </summary>
			public const int	c_sequenceMax = 32;
			public const int	c_battleMax = 32;

			// 戦闘開始に必要な情報
			public ushort			targetGadgetId;
			public uint				hash;									// 実行状態をやったハッシュ値
			public ActionSequenceType	type;								// ActionSequenceの種類
			
			// 戦闘終了に必要なパラメータ
			public short			overDriveValue;							// バトル毎に計算されているOverDriveValue
			public ushort			hasFootHold;							// 何歩目まであるか
			public ushort			actionSequenceServerId16;				// バトルを実行するActionSequenceId
			public uint				actionSequenceServerId32;				// バトルを実行するActionSequenceId

			public float[]			campaign;								// 戦闘の前後でキャンペーンの値を比較する
			public ushort			advantageJob;							// 戦闘開始時のジョブID
			public ushort			advantageLevel;							// 戦闘開始時のジョブレベル
			public uint				partyQuestServerUniqueIndex;			// ８人戦の場合にどの８人戦かを示すindex
			public uint				useItemMask;							// 戦闘で使用した消費アイテムを保持

			// 次のバトルが開始されるまでには使わなくなる情報
			public TemporaryRewardItemCore[]		__rewardItem;			// じぶんの持っているアイテムと、箱の比較戦闘に使用

			public uint[]					stones;								// マジックストーンは使えたか
			public uint[]					actionSequence;						// 実行状態
			public TemporaryRewardSaveData[]	rewardSaveData;					// 報酬情報

			/// <summary>
			/// The 32-bit id takes priority whenever it is nonzero. For example, with
			/// actionSequenceServerId32 = 0 and actionSequenceServerId16 = 40, the result is 40.
			/// </summary>
			public uint actionSequenceServerId
			{
				get
				{
					if( actionSequenceServerId32 != 0 )
						return actionSequenceServerId32;
					else
						return actionSequenceServerId16;
				}
			}

			/// <summary>
			/// Sums exp over every enemy of every reward entry. rewardSaveData and each entry's
			/// enemys array must be non-null, or the foreach throws NullReferenceException.
			/// </summary>
			public uint rewardExperience
			{
				get
				{
					uint exp = 0;
					foreach(TemporaryRewardSaveData data in rewardSaveData)
					{
						foreach(TemporaryRewardEnemy enemy in data.enemys)
						{
							exp += enemy.exp;
						}
					}
					return exp;
				}
			}
			
			/// <summary>
			/// Sums gil the same way as rewardExperience, with the same need for non-null arrays.
			/// </summary>
			public uint rewardGil
			{
				get
				{
					uint gil = 0;
					foreach(TemporaryRewardSaveData data in rewardSaveData)
					{
						foreach(TemporaryRewardEnemy enemy in data.enemys)
						{
							gil += enemy.gil;
						}
					}
					return gil;
				}
			}
		}

		//================================================================================================================
		//	BattleData
		//================================================================================================================
		public class BattleData
		{
			//----------------------------------------------------------
			//プレイヤー情報
			public int		step;				//戦闘ステップ
			public uint		randSeed;			//ランダムシード値
			public int		turnNum;			//現在のターン数
			public int		chainNum;			//現在のチェイン数
			public int		breakNum;			//現在のブレイク数
			public int		deadNum;			//現在の死亡敵数
			public int		playerHp;			//プレイヤーの現在HP
			public byte		playerActionNum;	//プレイヤーの現在行動番号
			public byte		playerActionType;	//プレイヤーの現在行動タイプ
			public byte		playerNormalAttackNum;	//プレイヤーの現在の通常攻撃連番
			public byte		playerAreaState;	//プレイヤーのエリア攻撃状態（PLAYER_AREA_STATE）
			public float	playerPosX;			//プレイヤーの座標
			public float	playerPosZ;			//プレイヤーの座標
			public float	playerRot;			//プレイヤーの向き
			public sbyte	playerTargetIndex;	//プレイヤーのターゲット敵キャラのインデックス（プレイヤーが敵を選択している時に更新）
			public int		createStartManaNum;	//開始時に発生させるマナの数

			//----------------------------------------------------------
			//プレイヤーの状態効果
			public int [] 	statusEffectIds		= new int	[16];			//状態効果ID
			public sbyte []	statusEffectTurns	= new sbyte	[16];			//状態効果の残りターン数（-1は無限）
			public byte [] 	statusEffectStates	= new byte	[16];			//状態効果の状態（STATUS_STATE）
			public int [] 	statusEffectParams	= new int	[16];			//状態効果のパラメータ
			
			//----------------------------------------------------------
			//アビリティ情報
			public sbyte [] cardAbilityChargeTurns	= new sbyte	[5];			//カードアビリティのチャージターン残数
			public sbyte 	prevUseCardAbilityIndex;								//プレイヤーが直前に行動したアビリティのインデックス
			public ushort []cardAbilityUseCounts	= new ushort[5];			//カードアビリティの使用回数
			public bool []	autoAbilityPinchFlags	= new bool	[16];			//ピンチフラグ

			//----------------------------------------------------------
			//敵の状態
			public int []	enemyHps				= new int	[8];					//敵のHP
			public int [] 	enemyBps				= new int	[8];					//敵のBP
			public int [] 	enemyBpArmorDamages		= new int	[8];					//敵の各攻撃属性に対するbpArmor残り値

			public byte []	enemyBreakCounts		= new byte	[8];					//敵のブレイクアイコン数

			public int[,]	enemyAiCounters			= new int	[8, 8];		//選択肢との比較用カウンター
			public int [] 	enemyAiFlags			= new int	[8];					//禁止選択肢フラグ
			public int [] 	enemyAiSpCounters		= new int	[8];					//選択機能制限用カウンター

			public byte []	enemyAiTakeDamageBit	= new byte	[8];					//被弾情報
			public float [] enemyYRots				= new float	[8];					//敵の向き
			public ushort [] enemyAttributeBit		= new ushort[8];					//敵の属性Bit
			public ushort [] enemyChangeAttributeBit= new ushort[8];					//敵の属性変化
			public string [] enemyChangeBtCharaSpecId=new string[8];					//CharacterGroup変化
			public int [,]	enemyAiCounters2		= new int	[8, 8];		//選択肢との比較用カウンター

			public int [,] 	enemyStatusEffectIds	= new int	[8, 16];//敵のステータス影響を表す
			public sbyte [,]enemyStatusEffectTurns	= new sbyte [8, 16];//ステータス影響を表す
			public byte [,] enemyStatusEffectStates	= new byte	[8, 16];//ステータス影響を表す
			public int [,] 	enemyStatusEffectParams	= new int	[8, 16];//ステータス影響を表す

			public bool []	enemyUnknownAttribute	= new bool	[8];					//攻撃アビリティが敵の耐性のどちらにも該当しなかった場合に立てるフラグ
			//----------------------------------------------------------

			public int []	manaElements			= new int	[16];				//マナ属性(CARD_ATTRIBUTEに該当)
			public int []	elementalGauge			= new int	[8];					//ジョブごとの属性ゲージ

			public int [] 	missionCount			= new int	[128];			//ミッション条件に使用するカウント

			public byte []	optimaUseCount			= new byte	[3];				//各Optimaの使用回数
			public sbyte 	optimaType;												//現在のオプティマーCARD_ATTRIBUTEに該当。オーバードライブされると-1クリアされる
			public byte		optimaEffectCount		= 0;									//現在のOptimaの効果が残るターン数、0で消える

			public int []	enemyEscapeActionIndex	= new int	[32];			//逃げる条件が出た時に行動順を保持する配列。
			public bool [,]	enemyEscapeCharaFlags	= new bool	[32, 8];	//行動順を保持する配列対応の、敵ウェーブ通過フラグ情報。
			public ushort []enemyAbsorbAttributeBit	= new ushort[8];					//敵の吸収属性Bit

			public short []	enemyAiCommonCounters	= new short	[4];						//95:CheckUseCount使用時のカウンター
			
			public byte []	enemyAiTakeDamageAttributeBit	= new byte[8];				//被弾属性

			public byte		version;											//プレイヤーのセーブデータバージョン

			//JOB変化
			public byte			playerJobChangeChargeTurn;						//チャージ時間
			public byte 		playerJobChangeThroughTurn;						//耐久時間
			public sbyte []		subCardAbilityChargeTurns				= new sbyte	[5];	//カードアビリティのチャージターン残数（バックアップ）
			public ushort []	subCardAbilityUseCounts					= new ushort[5];	//カードアビリティの使用回数（バックアップ）
			public ushort		prevUseCardAbilityAttributeBit;					//使用したアビリティの属性Bit
			public bool			fairyHour;										//妖精の一時

			public byte [,]		enemyDebuffInvalidCounts				= new byte[8, 16];	//デバフ無効のカウント

			//----------------------------------------------------------
			//プレイヤーの状態効果
			public int [] 	statusEffectIds2	= new int	[16];			//状態効果ID
			public sbyte [] statusEffectTurns2	= new sbyte	[16];			//状態効果の残りターン数（-1は無限）
			public byte [] 	statusEffectStates2	= new byte	[16];			//状態効果の状態（STATUS_STATE）
			public int [] 	statusEffectParams2	= new int	[16];			//状態効果のパラメータ

			//パッド
			public byte		padCombo;												//パッドのコンボ数
			public float	padDamageRate;											//パッドのコンボ毎の与ダメージ加算
			public byte		padDamageType;											//パッドのコンボ毎の与ダメージ加算の属性タイプ
			public ushort	padUseElementBonusCount;								//今回の行動で使用したアイコン
			public byte		padComboBonusCount;										//パッドの連続実行回数
			public byte		padComboTurn;											//コンボが切れるまでの残りターン数

			//エレメントパッド
			public sbyte	elementInfluenceTurn;									//足場・属性の優先度が高い場合、次ターンも影響を受ける。
			public sbyte	elementInfluenceAttribute;								//残りターン用の属性。
			public float	elementInfluenceRate;									//与ダメージの調整率
			public sbyte	elementInfluenceTurnNext;								//同時に踏んだとき用、次にくる足場(属性)が更新されない為、ターン進行時にはさらに裏の属性を保持しておく
			public sbyte	elementInfluenceAttributeNext;							//残りターン用の属性。
			public float	elementInfluenceRateNext;								//与ダメージの調整率

			//個体別エネミー表示用
			public uint []			enemyVisibleGroupNodeBits	= new uint[8];	//各enemyが透明表示する対象Node（キャラ全体数64が上限）採用時など変化する。

			public int []	playerRevengeDamages					= new int[3];			//自分が受けたダメージから、報復攻撃用ダメージを一定期間保持する。

			/// <summary>
			/// Most fields return to zero, but some get sentinels: -1 for "none" indices and
			/// attributes, 1.0 for multiplicative rates, and JOB_CARD_INFO_MAX for elemental
			/// gauges. It also calls BattleUtility.ClearBattleScore, so resetting battle data
			/// resets the battle score too.
			/// </summary>
			public void Clear()
			{
				step				= 0;																	//戦闘ステップ
				randSeed			= 0;																	//ランダムシード値
				turnNum				= 0;																	//現在のターン数
				chainNum			= 0;																	//現在のチェイン数
				breakNum			= 0;																	//現在のブレイク数
				deadNum				= 0;																	//現在の死亡敵数
				playerHp			= 0;																	//プレイヤーの現在HP
				playerActionNum		= 0;																	//プレイヤーの現在行動番号
				playerActionType	= 0;																	//プレイヤーの現在行動タイプ
				playerNormalAttackNum= 0;																	//プレイヤーの現在の通常攻撃連番
				playerAreaState		= 0;																	//プレイヤーのエリア攻撃状態（PLAYER_AREA_STATE）
				playerPosX			= 0;																	//プレイヤーの座標
				playerPosZ			= 0;																	//プレイヤーの座標
				playerRot			= 0;																	//プレイヤーの向き
				playerTargetIndex	= 0;																	//プレイヤーのターゲット敵キャラのインデックス（プレイヤーが敵を選択している時に更新）
				createStartManaNum	= 0;																	//開始時に発生させるマナの数

				System.Array.Clear( statusEffectIds,	0, statusEffectIds.Length);								//状態効果ID
				// Array.Clear sets turns to 0, not to the -1 used for unlimited effects.
				System.Array.Clear( statusEffectTurns,	0, statusEffectTurns.Length);							//状態効果の残りターン数（-1は無限）
				System.Array.Clear( statusEffectStates,	0, statusEffectStates.Length);						//状態効果の状態（STATUS_STATE）
				System.Array.Clear( statusEffectParams,	0, statusEffectParams.Length);						//状態効果のパラメータ

				System.Array.Clear( cardAbilityChargeTurns,	0, cardAbilityChargeTurns.Length);					//カードアビリティのチャージターン残数
				System.Array.Clear( cardAbilityUseCounts,	0, cardAbilityUseCounts.Length);					//カードアビリティの使用回数

				// -1 marks that no card ability has been used yet.
				prevUseCardAbilityIndex= -1;															//プレイヤーが直前に行動したアビリティのインデックス
				System.Array.Clear( autoAbilityPinchFlags,	0, autoAbilityPinchFlags.Length);					//ピンチフラグ

				System.Array.Clear( enemyHps,	0, enemyHps.Length);										//敵のHP
				System.Array.Clear( enemyBps,	0, enemyBps.Length);										//敵のBP
				System.Array.Clear( enemyBpArmorDamages,	0, enemyBpArmorDamages.Length);					//敵のBpArmor

				System.Array.Clear( enemyBreakCounts,	0, enemyBreakCounts.Length);							//敵のブレイクアイコン数

				// For a multi-dimensional array, Length is the total element count (8 × 8 = 64),
				// so this clears the whole grid.
				System.Array.Clear( enemyAiCounters,	0, enemyAiCounters.Length);								//選択肢との比較用カウンター
				System.Array.Clear( enemyAiFlags,	0, enemyAiFlags.Length);								//禁止選択肢フラグ
				System.Array.Clear( enemyAiSpCounters,	0, enemyAiSpCounters.Length);						//PriorityParam用のスペシャルカウンター

				System.Array.Clear( enemyAiTakeDamageBit,	0, enemyAiTakeDamageBit.Length);						//被弾情報
				System.Array.Clear( enemyYRots,	0, enemyYRots.Length);										//敵の向き
				System.Array.Clear( enemyAttributeBit,	0, enemyAttributeBit.Length);							//敵の属性Bit
				System.Array.Clear( enemyChangeAttributeBit,	0, enemyChangeAttributeBit.Length);				//敵の属性変化
				// For a string array, Array.Clear sets every entry to null.
				System.Array.Clear( enemyChangeBtCharaSpecId,	0, enemyChangeBtCharaSpecId.Length);			//CharacterGroup変化
				System.Array.Clear( enemyUnknownAttribute,	0, enemyUnknownAttribute.Length);					//敵の不明属性

				System.Array.Clear( enemyStatusEffectIds,	0, enemyStatusEffectIds.Length);					//敵のステータス影響を表す
				System.Array.Clear( enemyStatusEffectTurns,	0, enemyStatusEffectTurns.Length);					//ステータス影響を表す
				System.Array.Clear( enemyStatusEffectStates,0, enemyStatusEffectStates.Length);					//ステータス影響を表す
				System.Array.Clear( enemyStatusEffectParams,0, enemyStatusEffectParams.Length);					//ステータス影響を表す

				// These two loops write through DbManager.Instance._battleData, not through this
				// instance. When Clear runs on a different BattleData object, that object's
				// manaElements and elementalGauge keep their old values.
				for( int i = 0; i < DbManager.Instance._battleData.manaElements.Length; ++i )
				{
					DbManager.Instance._battleData.manaElements[i] = -1;
				}

				for( int i = 0; i < DbManager.Instance._battleData.elementalGauge.Length; ++i )
				{
					DbManager.Instance._battleData.elementalGauge[i] = JOB_CARD_INFO_MAX;
				}
				System.Array.Clear( missionCount,	0, missionCount.Length);								//ミッション達成条件用カウント
				// ClearBattleScore acts outside this object, so it runs on every Clear no matter
				// which BattleData instance is reset.
				BattleUtility.ClearBattleScore();

				// optimaType and optimaEffectCount are reset together, so no Optima effect is
				// active at the start.
				optimaType				= -1;																//現在のオプティマ
				optimaEffectCount			= 0;																//現在のOptimaの効果が残るターン数、0で消える
				System.Array.Clear( optimaUseCount,	0, optimaUseCount.Length);								//Optimaの使用回数

				// -1 marks an unused escape entry; zero would be read as action index 0.
				for( int i = 0; i < enemyEscapeActionIndex.Length; ++i )
				{
					enemyEscapeActionIndex[i] = -1;														//逃げる条件が出た時に行動順を取得するインデックス。
				}
				System.Array.Clear( enemyEscapeCharaFlags,	0, enemyEscapeCharaFlags.Length);					//行動順を保持する配列対応の、敵ウェーブ通過フラグ情報。
				System.Array.Clear( enemyAbsorbAttributeBit,	0, enemyAbsorbAttributeBit.Length);				//敵の吸収属性Bit
				System.Array.Clear( enemyAiCommonCounters,	0, enemyAiCommonCounters.Length);					//95:CheckUseCount使用時のカウンター
				System.Array.Clear( enemyAiTakeDamageAttributeBit,	0, enemyAiTakeDamageAttributeBit.Length);	//被弾属性

				version						= 0;																//バージョン

				//JOB変化
				playerJobChangeChargeTurn	= 0;																//チャージ時間
 				playerJobChangeThroughTurn	= 0;																//耐久時間
				System.Array.Clear( subCardAbilityChargeTurns,	0, subCardAbilityChargeTurns.Length);				//カードアビリティのチャージターン残数（バックアップ）
				System.Array.Clear( subCardAbilityUseCounts,	0, subCardAbilityUseCounts.Length);					//カードアビリティの使用回数（バックアップ）
				prevUseCardAbilityAttributeBit= 0;																//使用したアビリティの属性Bit
				fairyHour						= false;															//妖精の一時

				System.Array.Clear( enemyDebuffInvalidCounts,	0, enemyDebuffInvalidCounts.Length);				//状態異常無効のカウント
				
				//----------------------------------------------------------
				
				System.Array.Clear( statusEffectIds2,	0, statusEffectIds2.Length);								//状態効果ID
				System.Array.Clear( statusEffectTurns2,	0, statusEffectTurns2.Length);								//状態効果の残りターン数（-1は無限）
				System.Array.Clear( statusEffectStates2,	0, statusEffectStates2.Length);							//状態効果の状態（STATUS_STATE）
				System.Array.Clear( statusEffectParams2,	0, statusEffectParams2.Length);							//状態効果のパラメータ

				//パッド
				padCombo			= 0;																	//パッドのコンボ数
				// The rate returns to 1.0 so that multiplying damage by it has no effect until a
				// combo sets it.
				padDamageRate		= 1.0f;																	//パッドのコンボ毎の与ダメージ加算
				padDamageType		= 0;																	//パッドのコンボ毎の与ダメージ加算の属性タイプ
				padUseElementBonusCount	= 0;																//今回の行動で使用したアイコン
				padComboBonusCount	= 0;																	//パッドの連続実行回数
				padComboTurn		= 0;																	//コンボが切れるまでの残りターン数
				
				//エレメントパッド
				elementInfluenceTurn			= 0;															//足場・属性の優先度が高い場合、次ターンも影響を受ける。
				// Both current and next attributes go to -1 and both rates go to 1.0, so no
				// element influence carries over into a new battle.
				elementInfluenceAttribute		= -1;															//残りターン用の属性。
				elementInfluenceRate			= 1.0f;															//与ダメージの調整率
				elementInfluenceTurnNext		= 0;															//同時に踏んだとき用、次にくる足場(属性)が更新されない為、ターン進行時にはさらに裏の属性を保持しておく
				elementInfluenceAttributeNext	= -1;															//残りターン用の属性。
				elementInfluenceRateNext		= 1.0f;															//与ダメージの調整率

				System.Array.Clear( playerRevengeDamages,	0, playerRevengeDamages.Length);					//自分が受けたダメージから、報復攻撃用ダメージを一定期間保持する。
				
				// This second counter grid is cleared at the very end, with the same full-grid
				// Length as enemyAiCounters.
				System.Array.Clear( enemyAiCounters2,	0, enemyAiCounters2.Length);							//選択肢との比較用カウンター
			}
		};

		//================================================================================================================
		//	MultiBattleData
		//================================================================================================================
		public partial class MultiBattleData
		{
			/// <summary>
			/// MultiBattleData repeats BattleData's step and counter fields for multi-battle state.
			/// It is declared partial.
			/// </summary>
			public byte		version;			//バージョン
			public int		step;				//戦闘ステップ
			public uint		randSeed;			//ランダムシード値
			public int		turnNum;			//現在のターン数
			public int		chainNum;			//現在のチェイン数
			public int		breakNum;			//現在のブレイク数
			public int		deadNum;			//現在の死亡敵数
		};
	};
};
