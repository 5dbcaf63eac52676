/*
 * Shows a modal filter window where the player picks one option in each of four groups: region,
 * area, job and score. The player then either confirms or cancels. OnUpdateProduct runs a state
 * machine. Init builds the option buttons once from template layout controls. ToShow loads the
 * current selections. WaitShow waits for the show animation. Edit waits for OK, Cancel or the back
 * button. Each of those goes through Hide, and OnHide saves the job and score choices and moves to
 * WaitHide. Once the hide animation ends, WaitHide opens the web view with the four chosen
 * indices, but only after OK, and then parks in FinishEdit, the only state BeginEdit accepts.
 */
using Ixrelin.Db;
using Ixrelin.Effect;
using Ixrelin.Gui;
using static Ixrelin.Gui.Constants;
using Ixrelin.Lobi;
using UnityEngine;
using Api = Ixrelin.Gui.Api;
using Util = Ixrelin.Gui.Util;

/// <summary>
/// 生放送プロダクト
/// </summary>
public class GuiMovieFilterWindow : GuiProduct
{
	// デフォルトパラメータ
	public class Param
	{
		/// <summary>
		/// The only constructor assigns both fields, so this initializer is always overwritten.
		/// </summary>
		public LobiWebViewTypeRegion m_Region = LobiWebViewTypeRegion.LobiWebViewTypeRegion_NOW;
		public LobiWebViewTypeArea m_Area;

		public Param(LobiWebViewTypeRegion region, LobiWebViewTypeArea area)
		{
			m_Region = region;
			m_Area = area;
		}
	}
	// Productのパラメータ用
	public class CreateInstanceArg : Api.CreateInstanceArg
	{
		public Param m_Param;

		/// <summary>
		/// Registers the window with the MessageBox sort id, with the other two base arguments
		/// null.
		/// </summary>
		public CreateInstanceArg(Param param)
			: base(SortId.MessageBox, null, null)
		{
			m_Param = param;
		}
	}

	// ステータス
	enum Status
	{
		Init,		// 初期化
		ToShow,		// 表示くる
		WaitShow,	// 表示待ち
		WaitHide,	// 閉じるのを待つ
		Edit,		// 入力待ち
		FinishEdit,	// 終了
	}
	/// <summary>
	/// Drives OnUpdateProduct; OnShow and OnHide also set it, so showing or hiding the window
	/// restarts the matching part of the cycle.
	/// </summary>
	private Status m_Status = Status.Init;
	private Param m_Param;

	/// <summary>
	/// Set when OK or Cancel is pressed and read in WaitHide after the hide animation; only true
	/// starts the web view.
	/// </summary>
	private bool m_bIsPlay = false;

	// 絞り込み用の項目リスト
	private const int MAX_JOB_COL = 4;
	/// <summary>
	/// Column counts for the button grids: the icon job grid uses 4 columns and the others use 2,
	/// so index 3 with 2 columns lands at column 1, row 1, an offset of (475, -75).
	/// </summary>
	private const int MAX_COL = 2;
	// ボタンのオフセット値
	private const int OFFSET_BUTTON_ICON_X = 255;
	private const int OFFSET_BUTTON_X = 475;
	private const int OFFSET_BUTTON_Y = -75;
	// ボタン名称
	private const string BUTTON_PREFIX = "__Button:";

	// フィルタ用
	private GuiSortCardWindow.FilterInfo[] m_FilterRegion = new GuiSortCardWindow.FilterInfo[2];
	private GuiSortCardWindow.FilterInfo[] m_FilterArea = new GuiSortCardWindow.FilterInfo[2];
	private GuiSortCardWindow.FilterInfo[] m_FilterJob = new GuiSortCardWindow.FilterInfo[6];
	private GuiSortCardWindow.FilterInfo[] m_FilterScore = new GuiSortCardWindow.FilterInfo[6];

	/// <summary>
	/// フィルタ編集の開始
	/// </summary>
	public void BeginEdit(LobiWebViewTypeRegion region, LobiWebViewTypeArea area)
	{
		// Calls made while the window is building, animating or being edited are ignored.
		if (m_Status != Status.FinishEdit)
		{
			return;
		}
		m_Param.m_Region = region;
		m_Param.m_Area = area;
		Show();
		Api.PlaySE(SoundEffectKind.system_se_window_in);
	}

	/// <summary>
	/// プロダクトの初期化
	/// </summary>
	public override void Init(Api.CreateInstanceArg tag)
	{
		// The argument must be this class's CreateInstanceArg, or the cast throws.
		var _tag = (CreateInstanceArg)tag;
		base.Init(_tag);
		m_Param = _tag.m_Param;
		m_bIsCanFocus = true;
	}

	/// <summary>
	/// プロダクト開始
	/// </summary>
	protected override void OnStartProduct()
	{
		m_bIsSkipShowAction = true;
		SetupFallThroughClick(false);
		base.OnStartProduct();
	}

	/// <summary>
	/// プロダクト終了
	/// </summary>
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
	}

	/// <summary>
	/// プロダクト稼働
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		// Edit and FinishEdit do nothing per frame; Init falls through from default, builds
		// everything once and moves to ToShow.
		switch (m_Status)
		{
		case Status.Edit:
		case Status.FinishEdit:
			break;
		default:
		case Status.Init:
			{
				m_bIsSkipShowLoopColliderEnable = true;
				SetupShowHideLayoutControl(false, 0.25f, 0.25f);

				GameObject content;

				content = GetLayoutControl("window");
				GameObject frame = content;
				Util.SetText(content.GetComponentInChildren<UILabel>(), Util.GetGuiText("$plau_movie_018"));

				content = GetLayoutControl("Box1");
				// The deepest widget depth inside Box1 is passed to every generated button's sort
				// setup, so the buttons are layered against that box.
				int depth = Util.GetBiggestWidgetDepth(content);

				// 決定ボタン
				content = GetLayoutControl("Ok_button");
				Util.SetUpButton(content, gameObject, "__OnClickButton_OK", "$plau_movie_017");

				// キャンセルボタン
				content = GetLayoutControl("Cancel_button");
				content = Util.SetUpButton(content, gameObject, "__OnClickButton_Cancel", "$sys_cancel");

				// ラベル
				content = GetLayoutControl("BoxLabel1");
				Util.SetText(content.GetComponentInChildren<UILabel>(), Util.GetGuiText("$plau_movie_013"));

				content = GetLayoutControl("BoxLabel2");
				Util.SetText(content.GetComponentInChildren<UILabel>(), Util.GetGuiText("$plau_movie_014"));

				content = GetLayoutControl("BoxLabel3");
				Util.SetText(content.GetComponentInChildren<UILabel>(), Util.GetGuiText("$plau_movie_015"));

				content = GetLayoutControl("BoxLabel4");
				Util.SetText(content.GetComponentInChildren<UILabel>(), Util.GetGuiText("$plau_movie_016"));

				// 各フィルターボタン生成
				Vector3 start = Vector3.zero;
				int idx = 0;
				string text = string.Empty;

				// 開催エリア
				Ixrelin.Gui.GuiManager.ResidentResource resRe = Ixrelin.Gui.GuiManager.ResidentResource.g_BattleMovieSortButton;
				content = GetLayoutControl("RegionSort");
				if (content)
				{
					idx = 0;
					start = content.transform.localPosition;
					string icon = string.Empty;
					for (int i = 0; i < m_FilterRegion.Length; ++i)
					{
						GameObject go = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, resRe.ToString()));
						int x = idx % MAX_COL;
						int y = idx / MAX_COL;

						go.name = "__Region_" + BUTTON_PREFIX + i;
						Ixrelin.Gui.Api.SetupSort(go, depth);
						// The grid offset is added to the template's local position, and the
						// frame's local position is subtracted before the button is parented under
						// the frame.
						go.transform.localPosition = start + new Vector3(x * OFFSET_BUTTON_X, y * OFFSET_BUTTON_Y, 0.0f) - frame.transform.localPosition;
						Ixrelin.Effect.Util.SetParent(go, frame, true);

						// The loop index is cast straight to the enum, so the enum order must
						// match the button order; indices without a case fall to the ALL text.
						LobiWebViewTypeRegion type = (LobiWebViewTypeRegion)i;
						var info = new GuiSortCardWindow.FilterInfo(go);
						m_FilterRegion[i] = info;
						switch (type)
						{
						default:
						case LobiWebViewTypeRegion.LobiWebViewTypeRegion_ALL:
							{
								text = "$plau_movie_001";
							}
							break;
						case LobiWebViewTypeRegion.LobiWebViewTypeRegion_NOW:
							{
								text = "$plau_movie_002";
							}
							break;
						}

						Util.SetText(info.label, Util.GetGuiText(text));
						// icon is never assigned in this group, so every sprite here is disabled
						// and given an empty sprite name.
						Util.SetEnable(info.sprite, !string.IsNullOrEmpty(icon));	// アイコンの表示 on/off
						Util.SetSprite(info.sprite, icon);
						Util.SetUpButton(go, gameObject, "__OnClickRegion", string.Empty, "Icon");

						++idx;
					}
					// The template control only marks where the grid starts and is hidden once the
					// buttons exist.
					Util.SetActive(content, false);
				}

				// 表示開始エリア
				content = GetLayoutControl("AreaSort");
				if (content)
				{
					idx = 0;
					start = content.transform.localPosition;
					string icon = string.Empty;
					for (int i = 0; i < m_FilterArea.Length; ++i)
					{
						GameObject go = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, resRe.ToString()));
						int x = idx % MAX_COL;
						int y = idx / MAX_COL;

						go.name = "__Area_" + BUTTON_PREFIX + i;
						Ixrelin.Gui.Api.SetupSort(go, depth);
						go.transform.localPosition = start + new Vector3(x * OFFSET_BUTTON_X, y * OFFSET_BUTTON_Y, 0.0f) - frame.transform.localPosition;
						Ixrelin.Effect.Util.SetParent(go, frame, true);

						LobiWebViewTypeArea type = (LobiWebViewTypeArea)i;
						var info = new GuiSortCardWindow.FilterInfo(go);
						m_FilterArea[i] = info;
						switch (type)
						{
						default:
						case LobiWebViewTypeArea.LobiWebViewTypeArea_ALL:
							{
								text = "$plau_movie_003";
							}
							break;
						case LobiWebViewTypeArea.LobiWebViewTypeArea_NOW:
							{
								text = "$plau_movie_004";
							}
							break;
						}

						Util.SetText(info.label, Util.GetGuiText(text));
						Util.SetEnable(info.sprite, !string.IsNullOrEmpty(icon));	// アイコンの表示 on/off
						Util.SetSprite(info.sprite, icon);
						Util.SetUpButton(go, gameObject, "__OnClickArea", string.Empty, "Icon");

						++idx;
					}
					Util.SetActive(content, false);
				}

				// 対応職業
				content = GetLayoutControl("JobSort1");
				if (content)
				{
					Ixrelin.Gui.GuiManager.ResidentResource jobRe = Ixrelin.Gui.GuiManager.ResidentResource.g_BattleMovieSortButton;
					int jobX = MAX_COL;
					int offX = OFFSET_BUTTON_X;
					idx = 0;
					start = content.transform.localPosition;
					string icon = string.Empty;
					for (int i = 0; i < m_FilterJob.Length; ++i)
					{
						// At i == 2 the first two job buttons have filled JobSort1; the rest go
						// into JobSort2 using the icon resource, 4 columns and 255 spacing, with
						// the grid restarting at its origin.
						if (i == MAX_COL)
						{
							Util.SetActive(content, false);
							content = GetLayoutControl("JobSort2");
							idx = 0;
							jobRe = Ixrelin.Gui.GuiManager.ResidentResource.g_CardSortElementIcon;
							jobX = MAX_JOB_COL;
							offX = OFFSET_BUTTON_ICON_X;
							start = content.transform.localPosition;
						}

						GameObject go = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, jobRe.ToString()));
						int x = idx % jobX;
						int y = idx / jobX;
						bool bEnable = true;

						go.name = "__Job_" + BUTTON_PREFIX + i;
						Ixrelin.Gui.Api.SetupSort(go, depth);
						go.transform.localPosition = start + new Vector3(x * offX, y * OFFSET_BUTTON_Y, 0.0f) - frame.transform.localPosition;
						Ixrelin.Effect.Util.SetParent(go, frame, true);

						LobiWebViewTypeJob type = (LobiWebViewTypeJob)i;
						var info = new GuiSortCardWindow.FilterInfo(go);
						m_FilterJob[i] = info;
						switch (type)
						{
						default:
						case LobiWebViewTypeJob.LobiWebViewTypeJob_ALL:
							{
								text = "$plau_movie_005";
								icon = string.Empty;
							}
							break;
						case LobiWebViewTypeJob.LobiWebViewTypeJob_NOW:
							{
								text = "$plau_movie_006";
								icon = string.Empty;
							}
							break;
						case LobiWebViewTypeJob.LobiWebViewTypeJob_FORCE:
							{
								text = Util.GetJobText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_FORCE);
								icon = Util.GetCardTypeIcon(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_FORCE);
							}
							break;
						case LobiWebViewTypeJob.LobiWebViewTypeJob_TECHNIQUE:
							{
								text = Util.GetJobText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE);
								icon = Util.GetCardTypeIcon(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_TECHNIQUE);
							}
							break;
						case LobiWebViewTypeJob.LobiWebViewTypeJob_INTELLECT:
							{
								text = Util.GetJobText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT);
								icon = Util.GetCardTypeIcon(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_INTELLECT);
							}
							break;
						case LobiWebViewTypeJob.LobiWebViewTypeJob_MARTIAL:
							{
								text = Util.GetJobText(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL);
								icon = Util.GetCardTypeIcon(Ixrelin.Db.Api.JOB_TYPE.JOB_TYPE_MARTIAL);
								// The martial job button exists in the array but is hidden when
								// this check fails.
								bEnable = Ixrelin.Db.Api.IsEnableMonk();
							}
							break;
						}

						Util.SetText(info.label, Util.GetGuiText(text));
						Util.SetEnable(info.sprite, !string.IsNullOrEmpty(icon));	// アイコンの表示 on/off
						Util.SetSprite(info.sprite, icon);
						Util.SetUpButton(go, gameObject, "__OnClickJob", string.Empty, "Icon");
						Util.SetActive(go, bEnable);

						// A hidden button does not advance the grid position, so any later buttons
						// close the gap.
						if (bEnable)
						{
							++idx;
						}
					}
					// Hides JobSort2, or JobSort1 if the array has two or fewer entries.
					Util.SetActive(content, false);
				}

				// スコア基準
				content = GetLayoutControl("ScoreSort");
				if (content)
				{
					idx = 0;
					start = content.transform.localPosition;
					string icon = string.Empty;
					for (int i = 0; i < m_FilterScore.Length; ++i)
					{
						GameObject go = Ixrelin.Gui.Api.Instantiate(Ixrelin.Gui.Api.GetResource(Ixrelin.Gui.GuiManager.ResourcePack.ResidentPack, resRe.ToString()));
						int x = idx % MAX_COL;
						int y = idx / MAX_COL;

						go.name = "__Score_" + BUTTON_PREFIX + i;
						Ixrelin.Gui.Api.SetupSort(go, depth);
						go.transform.localPosition = start + new Vector3(x * OFFSET_BUTTON_X, y * OFFSET_BUTTON_Y, 0.0f) - frame.transform.localPosition;
						Ixrelin.Effect.Util.SetParent(go, frame, true);

						LobiWebViewTypeScore type = (LobiWebViewTypeScore)i;
						var info = new GuiSortCardWindow.FilterInfo(go);
						m_FilterScore[i] = info;
						switch (type)
						{
						default:
						case LobiWebViewTypeScore.LobiWebViewTypeScore_ALL:
							{
								text = "$plau_movie_007";
							}
							break;
						case LobiWebViewTypeScore.LobiWebViewTypeScore_TYPE1:
							{
								text = "$plau_movie_008";
							}
							break;
						case LobiWebViewTypeScore.LobiWebViewTypeScore_TYPE2:
							{
								text = "$plau_movie_009";
							}
							break;
						case LobiWebViewTypeScore.LobiWebViewTypeScore_TYPE3:
							{
								text = "$plau_movie_010";
							}
							break;
						case LobiWebViewTypeScore.LobiWebViewTypeScore_TYPE4:
							{
								text = "$plau_movie_011";
							}
							break;
						case LobiWebViewTypeScore.LobiWebViewTypeScore_TYPE5:
							{
								text = "$plau_movie_012";
							}
							break;
						}

						Util.SetText(info.label, Util.GetGuiText(text));
						Util.SetEnable(info.sprite, !string.IsNullOrEmpty(icon));	// アイコンの表示 on/off
						Util.SetSprite(info.sprite, icon);
						Util.SetUpButton(go, gameObject, "__OnClickScore", string.Empty, "Icon");

						++idx;
					}
					Util.SetActive(content, false);
				}
				m_Status = Status.ToShow;
			}
			break;
		case Status.ToShow:
			// Selections are applied every time the window is shown, not only after the first
			// build.
			_Load();
			m_Status = Status.WaitShow;
			break;
		case Status.WaitShow:
			{
				// Stays in WaitShow until the layout reports the shown loop, so OK and Cancel wait
				// for the show animation to finish.
				if (!IsShowHideLoopLayoutControl(true))
				{
					break;
				}
				m_Status = Status.Edit;
			}
			break;
		case Status.WaitHide:
			{
				if (!IsShowHideLoopLayoutControl(false))
				{
					break;
				}
				if (m_bIsPlay)
				{
					// Each group's first enabled slot index is cast back to its enum for the call.
					LobiWebViewTypeRegion region = (LobiWebViewTypeRegion)_GetActiveFilter(m_FilterRegion);
					LobiWebViewTypeArea area = (LobiWebViewTypeArea)_GetActiveFilter(m_FilterArea);
					LobiWebViewTypeJob job = (LobiWebViewTypeJob)_GetActiveFilter(m_FilterJob);
					LobiWebViewTypeScore score = (LobiWebViewTypeScore)_GetActiveFilter(m_FilterScore);
					Ixrelin.Lobi.Api.LobiWebView(region, area, job, score);
				}
				// The product is put to sleep before FinishEdit so that BeginEdit can wake it
				// again through Show and OnShow.
				_SleepProduct();
				m_Status = Status.FinishEdit;
			}
			break;
		}
	}

	/// <summary>
	/// タブの表示
	/// </summary>
	protected override void OnShow()
	{
		base.OnShow();
		_WakeUpProduct();
		ShowHideLayoutControl(true);
		// Sending the state back to ToShow makes the next update reload the selections from
		// m_Param and the stored job and score filters.
		m_Status = Status.ToShow;
	}

	/// <summary>
	/// タブの非表示
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		// Job and score choices are stored on every hide, including Cancel; region and area are
		// not stored and come from m_Param on the next BeginEdit.
		Ixrelin.Db.Api.SetLobiJobFilter(_GetActiveFilter(m_FilterJob));
		Ixrelin.Db.Api.SetLobiScoreFilter(_GetActiveFilter(m_FilterScore));
		ShowHideLayoutControl(false);
		m_Status = Status.WaitHide;
	}

	/// <summary>
	/// タブボタンが有効か
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return true;
	}

	/// <summary>
	/// Androidの戻るボタンが押された
	/// </summary>
	public override bool OnAndroidBackButtonClick()
	{
		// During Edit the back button acts like Cancel. If Cancel is refused because the window is
		// still animating, the base handler runs instead.
		switch (m_Status)
		{
		case Status.Edit:
			{
				if (__OnClickButton_OKCancel(false))
				{
					return true;
				}
			}
			break;
		}
		return base.OnAndroidBackButtonClick();
	}

	public bool IsFinish
	{
		get
		{
			return m_Status == Status.FinishEdit;
		}
	}

	/// <summary>
	/// フィルター情報をLoad
	/// </summary>
	private void _Load()
	{
		// 開催エリア
		_SetActiveFilter(m_FilterRegion, (int)m_Param.m_Region);
		// 表示開始エリア
		_SetActiveFilter(m_FilterArea, (int)m_Param.m_Area);
		// 対応職業
		_SetActiveFilter(m_FilterJob, Ixrelin.Db.Api.GetLobiJobFilter());
		// スコア基準
		_SetActiveFilter(m_FilterScore, Ixrelin.Db.Api.GetLobiScoreFilter());
	}
	/// <summary>
	/// クリックしたオブジェクト名からindex取得
	/// </summary>
	private int _GetClickIndex(GameObject go)
	{
		// The text after the first colon is parsed as the index; a name without a colon or with a
		// non-number there throws.
		string name = go.name;
		string[] strs = name.Split(new char[] { ':' });
		int idx = int.Parse(strs[1]);
		return idx;
	}
	/// <summary>
	/// active情報を取得する
	/// </summary>
	private int _GetActiveFilter(GuiSortCardWindow.FilterInfo[] filterInfoArray)
	{
		// Returns the lowest enabled index, or -1 when no slot is enabled.
		for (int i = 0; i < filterInfoArray.Length; ++i)
		{
			if (filterInfoArray[i].Enable)
			{
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// 指定のフィルタに切り替える
	/// </summary>
	private void _SetActiveFilter(GuiSortCardWindow.FilterInfo[] filterInfoArray, int idx)
	{
		for (int i = 0; i < filterInfoArray.Length; ++i)
		{
			// Leaves exactly one slot enabled when idx is in range; an out-of-range idx, such as
			// -1, disables them all.
			filterInfoArray[i].Enable = (i == idx);
		}
	}
	/// <summary>
	/// フィルタボタン
	/// </summary>
	private void _OnClickFilter(GuiSortCardWindow.FilterInfo[] filterInfoArray)
	{
		// The pressed object is treated as a child of the generated button, so its parent's name
		// carries the index.
		var index = _GetClickIndex(UICamera.currentTouch.pressed.transform.parent.gameObject);
		// The format string is built only when MainLoop.IsTTY() is true; otherwise an empty string
		// is logged.
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : string.Format("_OnClickFilter() idx:{0}", index));
		Api.PlaySE(SoundEffectKind.system_se_cursor_01);
		_SetActiveFilter(filterInfoArray, index);
	}
	/// <summary>
	/// クリックした対象からアクティブなフィルタを設定する
	/// </summary>
	private void __OnClickRegion()
	{
		_OnClickFilter(m_FilterRegion);
	}
	private void __OnClickArea()
	{
		_OnClickFilter(m_FilterArea);
	}
	private void __OnClickJob()
	{
		_OnClickFilter(m_FilterJob);
	}
	private void __OnClickScore()
	{
		_OnClickFilter(m_FilterScore);
	}

	/// <summary>
	/// 「ＯＫ」が押された
	/// </summary>
	private void __OnClickButton_OK()
	{
		__OnClickButton_OKCancel(true);
	}
	/// <summary>
	/// 「キャンセル」が押された
	/// </summary>
	private void __OnClickButton_Cancel()
	{
		__OnClickButton_OKCancel(false);
	}
	/// <summary>
	/// OK/NGボタンが押された
	/// </summary>
	private bool __OnClickButton_OKCancel(bool bIsOk)
	{
		// キャンセルできない状態だったら何もしない
		if (!IsShowHideLoopLayoutControl(true))
		{
			return false;
		}
		Util.ConsoleLog(!MainLoop.IsTTY() ? string.Empty : "__OnClickButton_OKCancel() " + bIsOk);

		// 閉じる
		Hide();
		// Hide only starts the hide animation here; the flag is read after it finishes in
		// WaitHide.
		m_bIsPlay = bIsOk;
		Util.PlayDecideSE(bIsOk);
		return true;
	}
}
