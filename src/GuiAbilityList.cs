/*
 * Builds a scrolling list of ability panels for the current deck: one row per card in the deck,
 * then one row for the deck's job card at the bottom. _BuildListInfo turns deck entries into
 * ItemInfo records, and each record works out up front how many of the five spec rows it shows and
 * how tall it is. _GetHeight adds those heights to place rows. Each recycled Item owns an
 * AbilityItem whose Set fills labels, icons, the button collider and skill icons from one
 * ItemInfo. Skill icons share a tooltip window that reads the skill lists stored on it by the
 * latest Set.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Db;
using Ixrelin.Gui;
using Ixrelin.DataSheet;
using CardInfo = Ixrelin.Db.DbManager.CardInfo;
using JobCardInfo = Ixrelin.Db.DbManager.JobCardInfo;
using AbilitySkillItem = Ixrelin.Db.DbManager.AbilitySkillItem;
using CARD_ATTRIBUTE_TYPE = Ixrelin.Db.Api.CARD_ATTRIBUTE_TYPE;
using CARD_ABILITY_TARGET_TYPE = Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE;
using JOB_TYPE = Ixrelin.Db.Api.JOB_TYPE;
using Api = Ixrelin.Db.Api;

public class GuiAbilityList : GuiCycleList
{
	public enum Kind
	{
		Job = 0,
		Attack,
		Support,
		Max
	}

	/// <summary>
	/// Row data for one panel, holding either a job card or a card; m_iSpecCount is how many of the
	/// five spec rows are visible, and the subcount and height fields are derived from it in _Set.
	/// </summary>
	public class ItemInfo : GuiCycleList.ItemInfo
	{
		public JobCardInfo m_JobCard;
		public CardInfo m_Card;
		public bool m_bIsCardDetail = false;

		public int m_Index = 0;
		public int m_iSpecCount = 0;
		public int m_iSubCount = 0;
		public int m_iSubHeight = 0;
		public int m_iHeight = LIST_ITEM_HEIGHT;

		/// <summary>
		/// Passed to the job card's ability and parameter lookups in AbilityItem.Set.
		/// </summary>
		public string m_SuperJob = string.Empty;

		/// <summary>
		/// The job branch of _Set never reads m_bIsCardDetail, so setting the flag after _Set makes
		/// no difference here.
		/// </summary>
		public ItemInfo( JobCardInfo jobCard, bool bIsCardDetail = false )
		{
			_Set(jobCard, null);
			m_bIsCardDetail = bIsCardDetail;
		}

		/// <summary>
		/// The flag must be set before _Set, because the support-card branch reads it to choose the
		/// deck index.
		/// </summary>
		public ItemInfo( CardInfo card, bool bIsCardDetail = false, int idx = 0)
		{
			m_bIsCardDetail = bIsCardDetail;
			_Set(null, card, idx);
		}

		/// <summary>
		/// Derives the row layout. Job card: 5 specs, 0 hidden rows, and 64 is taken off for the
		/// absent skill icon row, so 440 - 0 - 64 = 376. Non-support card: 4 specs, 1 hidden row,
		/// height 440 - 40 = 400. Support card with power or break power: also 400. Support card
		/// without them: 2 specs, 3 hidden rows, 440 - 120 = 320. Neither card: 0 specs, 440 - 200
		/// = 240.
		/// </summary>
		private void _Set( JobCardInfo jobCard, CardInfo card, int idx = 0)
		{
			m_JobCard = jobCard;
			m_Card    = card;

			m_Index = idx;

			int iSubHeight = 0;
			if( jobCard != null )
			{
				m_iSpecCount = 5;
				iSubHeight = SKILL_ICON_HEIGHT;
			}
			else if( card != null )
			{
				if( GuiCardThumbnailList.IsJobType( card.getCard(), JOB_TYPE.JOB_TYPE_SUPPORT ) )
				{
					// Uses the same deck-index rule as AbilityItem.Set (-1 in card-detail mode),
					// so the spec count agrees with the rows Set fills later.
					int deckIndex = m_bIsCardDetail ? -1 : GuiCardDeckList.GetCurrentDeck();

					int power, breakPower, criticalProb, linkBonus, attributeBonus, powerAdd, breakPowerAdd, chargeTurn;
					bool isTransFormParamExist = AbilityItem.GetAbiliyParam( card, deckIndex, out power, out breakPower, out criticalProb, out linkBonus, out attributeBonus, out powerAdd, out breakPowerAdd, out chargeTurn );

					// A support card with transform parameters shows cost, power, break power and
					// charge turn (4 rows); without them it shows only cost and charge turn (2
					// rows).
					m_iSpecCount = isTransFormParamExist ? 4 : 2;
				}
				else
				{
					m_iSpecCount = 4;
				}
			}
			else
			{
				m_iSpecCount = 0;
			}

			// Each of the five rows left unused shrinks the item by LABEL_HEIGHT.
			m_iSubCount = 5 - m_iSpecCount;
			m_iSubHeight = m_iSubCount * LABEL_HEIGHT;
			m_iHeight = LIST_ITEM_HEIGHT - m_iSubHeight - iSubHeight;

		}

	}

	/// <summary>
	/// Binds to the named child widgets of one list-item prefab instance and repaints them from an
	/// ItemInfo on each Set.
	/// </summary>
	public class AbilityItem
	{
		/// <summary>
		/// Skill icon objects are named with this prefix plus a two-digit number, and the tooltip
		/// parses the icon index back out of that suffix.
		/// </summary>
		public const string PREFIX_SKILL_ICON = "Skill_Icon";

		private GameObject m_Obj;
		private GameObject m_ButtonObj;

		public  UILabel m_LabelTitle;

		private UILabel m_LabelName;
		private UILabel m_LabelHelp;
		private UISprite m_SpriteIcon;
		private UISprite m_SpriteElementIcon;
		private UISprite m_SpriteHelpIcon;
		private UISprite m_SpriteRangeIcon;

		private UILabel   m_Label_BonusTitle;
		private UILabel m_LabelLevel;
		private UILabel m_LabelLevelMax;

		/// <summary>
		/// Indexed by spec row, bound to children Label_Spec01 through Label_Spec05 and the
		/// matching SpecNum and SpecAdd labels.
		/// </summary>
		private UILabel[] m_LabelSpecArray = new UILabel[ MAX_ABILITY_SPEC ];
		private UILabel[] m_LabelSpecNumArray = new UILabel[ MAX_ABILITY_SPEC ];
		private UILabel[] m_LabelSpecSyncArray = new UILabel[ MAX_ABILITY_SPEC ];

		/// <summary>
		/// One colour tween per SpecAdd label, created only when that label exists; Set rewinds
		/// each one and enables it only for bonus rows.
		/// </summary>
		private GuiTweenHsvColor[] m_TweenHsvColorArray = new GuiTweenHsvColor[ MAX_ABILITY_SPEC ];

		private UISprite m_SpriteBottomLine;

		/// <summary>
		/// Baseline y of the first skill icon at construction; Set shifts every icon from this
		/// baseline by the row's hidden height.
		/// </summary>
		private float m_fSkillIconY;
		private BoxCollider m_Collider;

		// 増減表示参照データ.
		private RangeIconInfo m_RangeIconInfo = null;

		private GameObject m_Sprite_waku_root = null;

		private ItemInfo m_ItemInfo = null;

		private SkillToolTip m_SkillToolTip = null;

		public AbilityItem( GameObject go, bool bIsCardDetail = false )
		{
			GameObject buttonObj = Util.FindAllChildrenGameObject( go, "Button", false );

			m_Obj = go;
			m_ButtonObj = buttonObj;

			// パラメータ線
			GameObject bottomLine = Util.FindAllChildrenGameObject( go, "Sprite_Line01", false );
			// Reparents the line so that it sits directly under the item root.
			Ixrelin.Effect.Util.SetParent( bottomLine, go, false );

			// ウェイク間パラメータ枠
			m_Sprite_waku_root = Util.FindAllChildrenGameObject( go, "Sprite_waku_root", false );

			//ボーナステキスト
			m_Label_BonusTitle = Util.GetComponent<UILabel>(go,"Label_BonusTitle",true);
			Util.SetText( m_Label_BonusTitle, Util.GetGuiText("$abi_win_010"), true );

			// コライダー
			m_Collider = go.GetComponentInChildren<BoxCollider>();

			// 文字
			m_LabelTitle    = Util.GetComponent<UILabel>( go, "Label_title", true );

			m_LabelName     = Util.GetComponent<UILabel>( go, "Label_Name", true );
			Util.SetupElectricBulletinBoard( m_LabelName );

			m_LabelHelp     = Util.GetComponent<UILabel>( go, "Label_Help", true );
			Util.SetupElectricBulletinBoard( m_LabelHelp );

			m_LabelLevelMax = Util.GetComponent<UILabel>( go, "Label_Max", true );
			Util.SetLabelLvMaxColor( m_LabelLevelMax );

			m_SpriteIcon        = Util.GetComponent<UISprite>( go, "Sprite_Icon", true );
			m_SpriteRangeIcon   = Util.GetComponent<UISprite>( go, "Sprite_Range01", true );
			m_SpriteElementIcon = Util.GetComponent<UISprite>( go, "Sprite_Element01", true );
			m_SpriteHelpIcon    = Util.GetComponent<UISprite>( go, "Sprite_HelpIcon", true );

			m_LabelLevel = Util.GetComponent<UILabel>(go, "Label_Level", true);
			m_SpriteBottomLine = Util.GetComponent<UISprite>(go, "Sprite_Line02", true);

			for (int i = 0; i < MAX_ABILITY_SPEC; i++)
			{
				// Turns i = 0..4 into "1".."5", which, after the "0" in the prefixes below, gives
				// names such as Label_Spec01 through Label_Spec05.
				string iStr = System.Convert.ToString(i + 1);
				m_LabelSpecArray[i] = Util.GetComponent<UILabel>(go, "Label_Spec0" + iStr, true);
				m_LabelSpecNumArray[i] = Util.GetComponent<UILabel>(go, "Label_SpecNum0" + iStr, true);
				m_LabelSpecSyncArray[i] = Util.GetComponent<UILabel>(go, "Label_SpecAdd0" + iStr, true);

				{
					if( m_LabelSpecSyncArray[i] )
					{
						m_TweenHsvColorArray[i] = _AddTweenHsvColor(m_LabelSpecSyncArray[i]);
					}
					// Only the fifth number label gets the bulletin-board setup; in job rows that
					// slot holds the spirit cost text.
					if( m_LabelSpecNumArray[i] && 4 == i)
					{
						Util.SetupElectricBulletinBoard( m_LabelSpecNumArray[i] );
					}
				}
			}

			m_SkillToolTip = new SkillToolTip();
			m_SkillToolTip.Create(go);
			// Requires a Skill_Icon01 child, because element 0 is read here to capture the
			// baseline.
			m_fSkillIconY = m_SkillToolTip.m_Skill_IconArray[0].transform.localPosition.y;

			m_RangeIconInfo = new RangeIconInfo( go );

		}

		public GameObject Obj
		{
			get { return m_Obj; }
		}

		// Private ///////////////////////////

		private GuiTweenHsvColor _AddTweenHsvColor(UIWidget widget)
		{
			// A missing widget yields no tween, which leaves a null slot in the tween array.
			if (widget == null)
			{
				return null;
			}

			GuiTweenHsvColor tweenHsvColor = Util.CreateTweenHsvColor(widget.gameObject);
			return tweenHsvColor;
		}

		// 項目を設定.
		public void Set( ItemInfo info )
		{
			// Fills every widget for one row. It looks up the ability, bails out early when there
			// is none, sizes the collider, shows the first spec_count spec rows, and then takes
			// either the job layout (five fixed rows) or the card layout (cost, optional power and
			// break pair, then charge turn or critical) before setting the skill icons.
			int spec_count = info.m_iSpecCount;

			JobCardInfo jobCard = info.m_JobCard;
			CardInfo    card    = info.m_Card;

			bool bIsJob = jobCard != null;
			bool bIsAbilityExist = true;

			// Card-detail views use deck index -1; list rows use the current deck, which matches
			// ItemInfo._Set.
			int deckIndex = info.m_bIsCardDetail ?  -1 : GuiCardDeckList.GetCurrentDeck();
			RecordSheet18.Record ability = null;
			if( bIsJob )
			{
				ability = jobCard.getAbility( deckIndex, info.m_SuperJob );
			}
			else if( card != null )
			{
				ability = card.getAbility();
			}

			bIsAbilityExist = ( ability != null );

			m_ItemInfo = info;

			// The button is hidden when there is no ability. Card rows then show the title only on
			// the first row (m_Index 0), and the method returns leaving every other widget as it
			// was.
			Util.SetActive( m_ButtonObj, bIsAbilityExist );

			// アビリティを所持していない場合
			if( !bIsAbilityExist )
			{
				if( !bIsJob )
				{
					Util.SetText(m_LabelTitle,  Util.GetGuiText(info.m_Index == 0 ? "$card_deck_011" : string.Empty), true);
				}
				return;
			}

			//////////////////////////////////

			// コライダー (ボタン範囲) 位置調整
			m_Collider.enabled = ( 0 < spec_count );
			// The collider spans the row's height, and its center is raised by half of the hidden
			// rows: with one hidden row the size is 400 and the center y is 40 / 2 = 20.
			m_Collider.size = new Vector3( m_Collider.size.x, info.m_iHeight );
			m_Collider.center = new Vector3( 0, info.m_iSubCount * LABEL_HEIGHT / 2 );

			// Show/Hide GameObjects
			m_LabelSpecNumArray[3].pivot = UIWidget.Pivot.Left;
			m_LabelSpecNumArray[3].width = 224;

			for (int i = 0; i < MAX_ABILITY_SPEC; i++)
			{
				bool isActive = (i < spec_count);

				Util.SetEnable(m_LabelSpecArray[i],    isActive);
				Util.SetEnable(m_LabelSpecNumArray[i], isActive);
				Util.SetEnable(m_LabelSpecSyncArray[i],isActive);

				// Rewinds every highlight tween so that no row keeps a half-played colour from a
				// previous item.
				m_TweenHsvColorArray[i].tweenFactor = 0.0f;
			}

			int idxSpec = 0;

			// The level shown is the job's ability level for job rows and the card's ability level
			// otherwise.
			int lvLim = bIsJob ?
					jobCard.job_ability_level : card.ability_level;

			// 属性アイコン
			Util.SetEnable(m_SpriteElementIcon, !bIsJob );

			// アビリティ名
			Util.SetText(m_LabelName, Util.GetGuiText( ability.GetTextValue08() ), true);

			// ヘルプ文字列
			Util.SetText(m_LabelHelp, Util.GetGuiText( ability.GetTextValue08() + "h" ), true);

			// パラメータ文字列のレベル
			Util.SetText(m_LabelLevel, Util.GetGuiText( Util.GetLvStr( lvLim, false ) ), true );

			// カードスキルの初期化
			for( int i = 0 ; i < m_SkillToolTip.m_Skill_IconArray.Length ; ++ i )
			{
				UISprite spriteIcon = m_SkillToolTip.m_Skill_IconArray[i];

				if( spriteIcon )
				{
					// Moves each icon to baseline + m_iSubHeight - 40, so icons follow the row's
					// height. One hidden row (40) keeps the baseline, a job row (0) moves them
					// down 40, and three hidden rows (120) move them up 80.
					spriteIcon.transform.localPosition = new Vector3(
							spriteIcon.transform.localPosition.x,
							m_fSkillIconY + info.m_iSubHeight - LABEL_HEIGHT );
				}
			}

			// ジョブ・アルバム共通
			if( bIsJob )
			{
				// The job layout always fills all five rows: attribute bonus, power, break power
				// with its link bonus, critical stars, and spirit cost.
				int power = 0;
				int breakPower = 0;
				int linkBonus = 0;
				int attributeBonus = 0;
				int criticalProb = 0;
				string seirei = string.Empty;

				// ジョブアビリティの場合、ステータスの補正を反映
				info.m_JobCard.GetAbiliyParam( deckIndex, info.m_SuperJob, out power,
				                                                        out breakPower,
				                                                        out criticalProb,
				                                                        out linkBonus,
				                                                        out attributeBonus,
				                                                        out seirei,
				                                                        false );

				// A positive link bonus turns on the bonus title and the highlighted bonus text
				// next to break power.
				bool isLinkBonus = 0 < linkBonus;

				Color nonColor = Util.GetAttributeFontColor( CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_MAX );
				Util.SetLabelEffectColor( m_LabelName, nonColor );

				Util.SetText( m_LabelTitle, Util.GetGuiText( "$abi_win_001" ), true );
				Util.SetText( m_LabelLevelMax );
				Util.SetEnable( m_Label_BonusTitle, isLinkBonus );
				Util.SetLabelLvColor(m_LabelLevel, lvLim, -1);

				// 枠
				Util.SetActive(m_Sprite_waku_root, true);
				// The MAX target type hides both range icons, because job abilities show no range.
				m_RangeIconInfo.Set( CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_MAX );

				// ジョブアイコン
				Util.SetSprite( m_SpriteIcon, Util.GetCardTypeIcon( (JOB_TYPE)jobCard.job_type ) );

				// 攻撃力
				Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$abi_win_006" ), true );
				Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( attributeBonus.ToString() ), true );
				Util.SetLabelEffectColor( m_LabelSpecNumArray[idxSpec], nonColor );
				Util.SetText( m_LabelSpecSyncArray[idxSpec] );
				Util.SetEnable( m_TweenHsvColorArray[idxSpec], false );
				++idxSpec;

				// 文字
				Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$chr_status_010" ), true );
				Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( power.ToString() ), true );
				Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], false);
				Util.SetText( m_LabelSpecSyncArray[idxSpec] );
				Util.SetEnable( m_TweenHsvColorArray[idxSpec], false );
				++idxSpec;

				// 絵柄
				Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$chr_status_020" ), true );
				Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( breakPower.ToString() ), true );
				Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], isLinkBonus);
				Util.SetText( m_LabelSpecSyncArray[idxSpec], Util.GetGuiText( isLinkBonus ?
														string.Format( new GuiText( "$abi_win_009" ).GetDisplayText(), linkBonus ) : string.Empty ), true );
				Util.SetEnable( m_TweenHsvColorArray[idxSpec], true );
				++idxSpec;

				// 会心発動率
				Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$chr_status_030" ), true );
				Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( Util.GetStarCountForCritical( criticalProb ) ), true );
				Util.SetText( m_LabelSpecSyncArray[idxSpec] );
				++idxSpec;

				// 精霊コスト
				Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$abi_win_007" ), true );
				Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( seirei ), true );
				Util.SetText( m_LabelSpecSyncArray[idxSpec] );
				++idxSpec;

				// カードスキル
				m_SkillToolTip.Set( null, null );
			}
			else
			{

				// The card layout. Row 0 is mana cost; rows for power and break power follow only
				// when transform parameters exist, and the remaining row or rows depend on whether
				// the card is a support spell.
				CardInfo cardInfo = info.m_Card;

				ItemSheet12.ItemRecord cardOrg = cardInfo.getCard();

				int lvCap = Util.GetCardAbilityMaxLevel( cardOrg );
				int jobType = cardOrg.GetValueSbyte6() - 1;

				CARD_ATTRIBUTE_TYPE attrType = (cardOrg != null) ?
						(CARD_ATTRIBUTE_TYPE)cardOrg.GetValueSbyte9() : CARD_ATTRIBUTE_TYPE.CARD_ATTRIBUTE_TYPE_NORMAL;

				Color attrColor = Util.GetAttributeFontColor( attrType );
				bool isJobSupport = GuiCardThumbnailList.IsJobType( cardOrg, JOB_TYPE.JOB_TYPE_SUPPORT );
				int manaCost = Util.GetManaCost( cardOrg );
				// The ability's target type drives both the range sprite and the RangeIconInfo
				// toggles.
				CARD_ABILITY_TARGET_TYPE targetType = (CARD_ABILITY_TARGET_TYPE)ability.GetSbyteValue33();

				// パワー値をAbilityItemのメソッドから取ってくる.
				int power, breakPower, criticalProb, linkBonus, attributeBonus, chargeTurn, powerAdd, breakPowerAdd;
				// The same static helper that ItemInfo._Set used, so isTransFormParamExist agrees
				// with the precomputed spec count.
				bool isTransFormParamExist = GetAbiliyParam( info.m_Card, deckIndex, out power, out breakPower, out criticalProb, out linkBonus, out attributeBonus, out powerAdd, out breakPowerAdd, out chargeTurn );

				Util.SetText( m_LabelTitle, Util.GetGuiText( info.m_Index == 0 ? "$card_deck_011" : string.Empty ), true );
				Util.SetLabelEffectColor( m_LabelName, attrColor );

				Util.SetLabelLvColor(m_LabelLevel, lvLim, lvCap);
				Util.SetText( m_LabelLevelMax, Util.GetGuiText( Util.GetLvStr( lvCap, true ) ), true );

				m_RangeIconInfo.Set( targetType );

				// カード種別アイコンと属性アイコン
				Util.SetSprite( m_SpriteIcon,        Util.GetCardAttributeIcon( attrType ) );
				Util.SetSprite( m_SpriteElementIcon, Util.GetCardAttributeIcon( attrType ) );
				Util.SetSprite( m_SpriteRangeIcon,   Util.GetAbilityRangeIcon( targetType ) );


				// 枠
				Util.SetActive(m_Sprite_waku_root, isTransFormParamExist);

				// コスト
				Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$abi_win_002" ), true );
				Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( "x" + manaCost.ToString() ), true );
				Util.SetLabelEffectColor( m_LabelSpecNumArray[idxSpec], attrColor );
				Util.SetText( m_LabelSpecSyncArray[idxSpec] );
				Util.SetEnable( m_TweenHsvColorArray[idxSpec], false );
				++idxSpec;

				// 文字
				Util.SetEnable( m_Label_BonusTitle, isTransFormParamExist && ( 0 < attributeBonus || 0 < linkBonus ) );
				if( isTransFormParamExist )
				{
					Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$chr_status_010" ), true );
					// A power of zero or below is shown as an empty string rather than a number.
					Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( 0 < power ? power.ToString() : string.Empty ), true );
					Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], ( 0 < attributeBonus ));
					Util.SetText( m_LabelSpecSyncArray[idxSpec], Util.GetGuiText( 0 < attributeBonus ?
												string.Format( new GuiText( "$abi_win_005" ).GetDisplayText(), attributeBonus ) : string.Empty ), true );
					Util.SetEnable( m_TweenHsvColorArray[idxSpec], true );
					++idxSpec;

					// 絵柄
					Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$chr_status_020" ), true );
					Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( 0 < breakPower ? breakPower.ToString() : string.Empty ), true );
					Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], ( 0 < linkBonus ));
					Util.SetText( m_LabelSpecSyncArray[idxSpec], Util.GetGuiText( 0 < linkBonus ?
												string.Format( new GuiText( "$abi_win_004" ).GetDisplayText(), linkBonus ) : string.Empty ), true );
					Util.SetEnable( m_TweenHsvColorArray[idxSpec], true );
					++idxSpec;
				}

				///////////////////////////////////
				// サポート呪文のチャージターン数 //
				if( isJobSupport )
				{
					// For support cards the charge-turn row always follows; it is row 1 without
					// transform parameters and row 3 with them.
					Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$abi_win_003" ), true );
					Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( BattleUtility.GetChargeTurnNum( ability, cardInfo.ability_level ).ToString() ), true );
					Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], false);
					Util.SetText( m_LabelSpecSyncArray[idxSpec] );
					Util.SetEnable( m_TweenHsvColorArray[idxSpec], false );
					++idxSpec;

					if( isTransFormParamExist )
					{
						// In the four-row layout the charge-turn number in row 3 is narrowed to 90
						// and right-aligned; the reset near the top of Set undoes this for the
						// next item.
						m_LabelSpecNumArray[3].width = 90;
						m_LabelSpecNumArray[3].pivot = UIWidget.Pivot.Right;
					}
					else
					{
						// In the two-row layout the bonus labels of rows 2 and 3 are hidden, and
						// idxSpec steps past them.
						Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], false);
						++idxSpec;
						Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], false);
						++idxSpec;
					}
				}
				// ここで、チャージターンが0以上の場合、チャージターンを表示
				else
				{
					// Non-support cards show the charge turn when it is above zero and fall back
					// to critical stars otherwise, always in a single row.
					int chargeTurnNum = BattleUtility.GetChargeTurnNum( ability, cardInfo.ability_level );
					if( 0 < chargeTurnNum )
					{
						Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$abi_win_003" ), true );
						Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( chargeTurnNum.ToString() ), true );
					}
					else
					{
						// 会心発動率
						Util.SetText( m_LabelSpecArray[idxSpec],    Util.GetGuiText( "$chr_status_030" ), true );
						Util.SetText( m_LabelSpecNumArray[idxSpec], Util.GetGuiText( Util.GetStarCountForCritical( criticalProb ) ), true );
					}
					Util.SetActive((MonoBehaviour)m_LabelSpecSyncArray[idxSpec], false);
					Util.SetText( m_LabelSpecSyncArray[idxSpec] );
					Util.SetEnable( m_TweenHsvColorArray[idxSpec], false );
					++idxSpec;
				}

				///////////////////////////////////

				List<AbilitySkillItem> skillList = cardInfo.GetAbilitySkill();
				List<AbilitySkillItem> skillListAll = cardInfo.GetAbilitySkill( true );

				m_SkillToolTip.Set( skillList, skillListAll );

			}

		}


		////////////////////////////
		static public bool GetAbiliyParam( CardInfo cardInfo, int idxDeck, out int power, out int breakPower, out int criticalProb, out int linkBonus, out int attributeBonus, out int power_add, out int breakPower_add, out int chargeTurn )
		{
			// The card method returns chargeTurn before the two add values; this wrapper reorders
			// them into its own out-parameter order.
			cardInfo.GetAbiliyParam( idxDeck, out power, out breakPower, out criticalProb, out linkBonus, out attributeBonus, out chargeTurn, out power_add, out breakPower_add );

			// Transform parameters count as present when either power or break power is nonzero.
			// For example, power 0 with break power 12 returns true.
			bool isTransFormParamExist = power != 0 || breakPower != 0;

			return isTransFormParamExist;

		}


		////////////////////////
		public class RangeIconInfo
		{
			/// <summary>
			/// Two toggled range icons bound to children RangeIcon1 and RangeIcon2; the constructor
			/// hides both.
			/// </summary>
			public GameObject[] m_RangeIconObjArray = new GameObject[2];

			public RangeIconInfo( GameObject go )
			{
				// カードの効果範囲
				for( int i = 0; i < m_RangeIconObjArray.Length; i++ )
				{
					m_RangeIconObjArray[i] = Util.FindAllChildrenGameObject( go, "RangeIcon" + ( i + 1 ).ToString(), true);
				}

				Set( CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_MAX );
			}

			// 効果範囲アイコンを指定.
			public void Set( CARD_ABILITY_TARGET_TYPE targetType )
			{
				// RANGE shows the first icon and ALL shows the second; any other target type hides
				// both.
				Util.SetActive( m_RangeIconObjArray[0], ( targetType == CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_RANGE ) );
				Util.SetActive( m_RangeIconObjArray[1], ( targetType == CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_ALL ) );
			}

		}

		/// <summary>
		/// Fills the skill-information layout of the tooltip with one skill's icon, name, help text
		/// and wake-level note.
		/// </summary>
		public class g_SkillInformation
		{
			private UISprite m_Sprite_Icon;
			private UISprite m_Sprite_HelpIcon;
			private UILabel   m_Label_Name;
			private UILabel   m_Label_Spec01;
			private UILabel   m_Label_Spec02;

			public g_SkillInformation( GameObject go )
			{
				m_Sprite_Icon     = Util.GetComponent<UISprite>( go, "Sprite_Icon", false );
				m_Sprite_HelpIcon = Util.GetComponent<UISprite>( go, "Sprite_HelpIcon", false );
				m_Label_Name      = Util.GetComponent<UILabel>( go, "Label_Name", false );
				m_Label_Spec01    = Util.GetComponent<UILabel>( go, "Label_Spec01", false );
				m_Label_Spec02    = Util.GetComponent<UILabel>( go, "Label_Spec02", false );
			}

			// スキル情報を設定.
			public void Set( AbilitySkillItem skill, bool bIsAwake = true )
			{

				// The wake-level line is shown in card-dictionary mode or for skills that are not
				// yet awakened; otherwise it is empty.
				string textWake = ( GuiManager.Instance.menuMode == GuiManager.MenuMode.CardDictionary || !bIsAwake ) ?
					string.Format( Util.GetGuiText( "$card_info_36" ).GetDisplayText(), skill.wake_level) : string.Empty;

				Util.SetSprite( m_Sprite_Icon, skill.image_name);
				Util.SetText( m_Label_Name,   Util.GetGuiText( skill.GetName() ),   true );
				Util.SetText( m_Label_Spec01, Util.GetGuiText( skill.GetHelp() ),   true );
				Util.SetText( m_Label_Spec02, Util.GetGuiText( textWake ),                    true );
			}

		}

		public class SkillToolTipWindow : ToolTipWindow
		{
			public g_SkillInformation m_SkillInformation;
			public List<AbilitySkillItem> m_SkillList;
			public List<AbilitySkillItem> m_SkillListAll;

			public override void Setup()
			{
				base.Setup();

				// m_SkillInformation stays null when the layout has no UniqueName control.
				GameObject layoutControl = m_Cmp.GetLayoutControl("UniqueName");
				if (layoutControl)
				{
					m_SkillInformation = new g_SkillInformation( layoutControl );
				}

				Util.SetText(m_LabelTitle, Util.GetGuiText("$card_info_25"), true); // スキル.
			}

			public override bool OnShowToolTip()
			{
				// Returning false when either list is null keeps the tooltip from opening on job
				// rows, which pass null lists.
				if( ( m_SkillList == null ) || ( m_SkillListAll == null ) )
				{
					return false;
				}

				if ( UICamera.currentTouch != null
						&& UICamera.currentTouch.current != null
						&& ((UICamera.currentTouch.current.name).StartsWith(PREFIX_SKILL_ICON)) )
				{
					// Takes the skill index from the touched icon's name: "Skill_Icon03" leaves
					// "03", which parses to 3 and gives index 2. A suffix that is not a number
					// makes int.Parse throw.
					int iIdx = int.Parse(UICamera.currentTouch.current.name.Remove(0,PREFIX_SKILL_ICON.Length)) - 1;

					Util.ConsoleLog( MainLoop.IsTTY() ? "GuiOnShowTooltip: " + UICamera.currentTouch.current.name : string.Empty );

					// An index past the end of the full list changes nothing, but the method still
					// reports that the tooltip is shown.
					if( iIdx < m_SkillListAll.Count  )
					{
						// The skill counts as awake when its index falls within the awakened list.
						m_SkillInformation.Set( m_SkillListAll[iIdx], iIdx < m_SkillList.Count );
					}
				}

				return true;
			}
		}

		// スキル
		public class SkillToolTip
		{
			public SkillToolTipWindow m_SkillToolTipWindow;
			public UISprite[] m_Skill_IconArray = new UISprite[ MAX_SKILL_ICON ];

			public GameObject[] GetChildGameObjects()
			{
				// Slots for icons that were not found stay null in the returned array.
				GameObject[] childObjectArray = new GameObject[ m_Skill_IconArray.Length ];

				for( int i = 0; i < m_Skill_IconArray.Length; i++ )
				{
					if( m_Skill_IconArray[i] != null )
					{
						childObjectArray[i] = m_Skill_IconArray[i].gameObject;
					}
				}

				return childObjectArray;
			}

			/// <summary>
			/// One tooltip window is created per AbilityItem and shared by all of its skill icons.
			/// </summary>
			public void Create( GameObject go )
			{
				m_SkillToolTipWindow = new GuiAbilityList.AbilityItem.SkillToolTipWindow();
				m_SkillToolTipWindow.Create( go, GuiManager.ResidentResource.g_LayoutSkillInformation );

				for (uint i = 0; i < MAX_SKILL_ICON; i++)
				{
					// "D2" pads to two digits, giving Skill_Icon01 through Skill_Icon11; icons
					// that are absent are skipped without a listener.
					string iStr = ( i + 1 ).ToString("D2");
					m_Skill_IconArray[i] = Util.GetComponent<UISprite>(go, PREFIX_SKILL_ICON + iStr, true);
					if (m_Skill_IconArray[i] == null)
					{
						continue;
					}

					// ツールチップ
					GuiTouchEventComponent touchEventComponent = m_Skill_IconArray[i].gameObject.AddComponent<GuiTouchEventComponent>();
					touchEventComponent.TooltipEventListener = m_SkillToolTipWindow;
				}
			}

			// カードのスキルをセット.
			public void Set( List<AbilitySkillItem> skillList, List<AbilitySkillItem> skillListAll )
			{
				Vector2 screenHalfSize = Util.GetScreenSize() * 0.5f;

				m_SkillToolTipWindow.m_SkillList = skillList;
				m_SkillToolTipWindow.m_SkillListAll = skillListAll;

				for( int i = 0 ; i < m_Skill_IconArray.Length ; ++ i )
				{
					UISprite spriteIcon = m_Skill_IconArray[i];

					// An icon is visible when the full list reaches its index, and it counts as
					// awakened when the awakened list reaches it too.
					bool isActive    = ( skillListAll != null ) && ( i < skillListAll.Count );
					bool isWakeEnable = ( skillList != null ) && ( i < skillList.Count ); 

					Util.SetActive( spriteIcon, isActive );

					if( isActive && spriteIcon )
					{
						AbilitySkillItem abilitySkillItem = skillListAll[i];

						// Awakened skills use the normal colour; the rest use the wake colour if
						// enable_wake is set, or the invalid colour otherwise.
						spriteIcon.color = isWakeEnable ? CardInfo.GetExpandNormalColor() : ( abilitySkillItem.enable_wake ? CardInfo.GetExpandWakeColor() : CardInfo.GetInvalidWakeColor() );

						Util.SetSprite( spriteIcon, skillListAll[i].image_name );
					}
				}

			}
		}

	}


	/// <summary>
	/// Number of recycled row objects created in _Create.
	/// </summary>
	private const int MAX_ABILITY_COUNT = 5; // アビリティ数
	private const int MAX_ABILITY_SPEC  = 5; // アビリティの詳細表示数
	private const int MAX_SKILL_ICON    = 11; // スキルの最大数
	private const int SKILL_ICON_HEIGHT = 64;
	/// <summary>
	/// Height taken off an item for each unused spec row.
	/// </summary>
	private const int LABEL_HEIGHT      = 40;

	// 描画一つ分の縦幅.
	private const int LIST_ITEM_HEIGHT = 440;

	// リストアイテム高さ.
	override public float cellHeight  { get { return LIST_ITEM_HEIGHT; } }

	// Constructor /////////////////////////////
	public GuiAbilityList()
	{
	}

	/// <summary>
	/// Sets up the list without grid layout, sorting, item-count scrolling or centering, because
	/// rows have different heights and are placed by _GetHeight. It then creates five recycled
	/// items and yields after any item at which the init timer reports a step is due.
	/// </summary>
	public IEnumerator _Create( GameObject itemPrefab )
	{
		base.Create( itemPrefab );
		
		m_Grid.enabled = false;                     // アビリティリストのみ重なり表示をするため、Grldは使用しない.
		m_bSkipReposition = true;                   // このリストでは、ソートしない
		m_EnableScrollFromItemCount = false;

		m_Panel.widgetsAreStatic = false;

		m_CenterOnChild.enabled = false;

		m_MaxRowScreen = MAX_ABILITY_COUNT;

		for (int i = 0; i < m_MaxRowScreen; i++)
		{
			Item item = new Item();
			AddItem(item);

			// フレーム処理.
			if( Util.s_InitTimer.IsStep( "GuiAbilityList" ) )
			{
				yield return null;

				// フレーム処理.
				Util.s_InitTimer.Start();
			}
		}
	}

	/// <summary>
	/// Runs _Create to completion in one call, so its yields pause nothing when the list is built
	/// through this method.
	/// </summary>
	override public void Create( GameObject itemPrefab )
	{
		IEnumerator enumerator = _Create( itemPrefab );
		while( enumerator.MoveNext() )
		{
		}
	}

	/// <summary>
	/// Collects the current deck's cards in deck order and adds the job card last. Slot 0, slots
	/// with no card info and cards without an ability are skipped. m_Index counts only the cards
	/// kept, so the title shows on the first card row that remains.
	/// </summary>
	protected override void _BuildListInfo()
	{
		int idxCardDeck = GuiCardDeckList.GetCurrentDeck();

		// デッキのカード情報
		int[] cardDeckLocaIndexArray = Util.GetCardDeckLocalIndexArray( idxCardDeck );

		// 味方カード・アビリティ情報リスト
		List<CardInfo> cardInfoList = new List<CardInfo>();

		for( int idxCard = 0; idxCard < cardDeckLocaIndexArray.Length; idxCard++ )
		{
			if( idxCard == 0 )
			{
				continue;
			}

			CardInfo cardInfo = Api.GetCardInfoLoaclIndex( cardDeckLocaIndexArray[ idxCard ] );
			// カード IDがないため、nullになっている
			if( cardInfo == null )
			{
				continue;
			}

			if( cardInfo.getAbility() == null)
			{
				continue;
			}

			cardInfoList.Add( cardInfo );
		}

		for( int i = 0; i < cardInfoList.Count; i++ )
		{
			ItemInfo itemInfo = new GuiAbilityList.ItemInfo( cardInfoList[i], false, i );
			m_ItemInfoList.Add( itemInfo );
		}

		// ジョブカード情報
		JobCardInfo jobCard = Util.GetJobCard( idxCardDeck );

		// ジョブカードはカードリストの一番下に挿入する
		{
			// The job row is always added, whatever the result of the job card lookup.
			ItemInfo itemInfo = new GuiAbilityList.ItemInfo( jobCard, false );
			m_ItemInfoList.Add( itemInfo );
		}
	}

	/// <summary>
	/// Returns the y offset of row idx: the sum of the heights of the rows before it plus a 3-pixel
	/// gap per row. For example, rows of 400 and 320 put row 2 at 720 + 6 = 726.
	/// </summary>
	protected override int _GetHeight( int idx )
	{
		int height = 0;
		for( int i = 0; i < m_ItemInfoList.Count; ++i )
		{
			ItemInfo itemInfo = m_ItemInfoList[ i ] as ItemInfo;

			if( idx == i )
			{
				break;
			}

			height += itemInfo.m_iHeight;
		}

		height += 3 * idx;

		return height;
	}
	


	/// <summary>
	/// A recycled row that pairs the cycle list's item with one AbilityItem; Setup hides the object
	/// until SetItem fills it.
	/// </summary>
	public class Item : GuiCycleList.Item
	{
		private AbilityItem m_AbilityItem = null;

		public Item()
		{
		}

		public override void Setup( GameObject owner, GameObject go )
		{
			base.Setup( owner, go );

			m_AbilityItem = new GuiAbilityList.AbilityItem( go, false );

			Util.SetActive( gameObject, false );
		}

		public override void SetItem(int idxList, GuiCycleList.ItemInfo itemInfo)
		{
			ItemInfo info     = (ItemInfo)itemInfo;
			GuiAbilityList cl = (GuiAbilityList)m_BaseList;

			// The base class updates its own state first, and then the ability panel is repainted
			// from the new ItemInfo.
			base.SetItem( idxList, itemInfo );

			m_AbilityItem.Set(info);
		}

		public override void ClearItem()
		{
			base.ClearItem();
		}
	}


}
