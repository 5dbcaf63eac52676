/*
 * Shows a popup that queues an asynchronous network command and waits for it, then builds a
 * message box with one to three rows from a skill-sheet record and closes it when the cancel
 * button is pressed. OnUpdateProduct runs a state machine on each update: Init queues the command,
 * WaitNetwork polls its task id, and Create loads the layout and fills every row. WaitShow and
 * WaitSelect then wait for the box to be shown and clicked. The cancel handler calls Hide, and
 * OnHide moves the machine to WaitHide. WaitHide destroys the child once its hide animation is
 * looping, and UnLoadResource marks this product to be destroyed on hide.
 */
using UnityEngine;
using Resource = Ixrelin.Gui.GuiManager.ResidentResource;

public class GuiGlobalCounterBillboard : GuiProduct
{
	/// <summary>
	/// Carries the id that both Init and Create states pass to SkillSheet.Find; the same record
	/// decides how many rows the popup shows and what each row says.
	/// </summary>
	public class Param
	{
		public string globalCounterBillboardId = null;

		public Param(string id)
		{
			this.globalCounterBillboardId = id;
		}
	}

	/// <summary>
	/// Creation argument that Init casts back to this type; it registers the popup with the
	/// message-box sort id and carries the Param through to Init.
	/// </summary>
	public class CreateInstanceArg : Ixrelin.Gui.Api.CreateInstanceArg
	{
		public Param m_Param = null;

		public CreateInstanceArg(Param param)
			: base(Ixrelin.Gui.Constants.SortId.MessageBox, null, null)
		{
			this.m_Param = param;
		}
	}

	/// <summary>
	/// States are entered in declaration order except that WaitSelect only leaves via OnHide, which
	/// jumps to WaitHide; End has no case in the switch, so once reached the update does nothing
	/// further.
	/// </summary>
	private enum Status : int
	{
		Init,
		WaitNetwork,
		Create,
		WaitShow,
		WaitSelect,
		WaitHide,
		UnLoadResource,
		End,
	}

	/// <summary>
	/// Written only by OnUpdateProduct and OnHide; __OnClickCancel reads it to ignore clicks
	/// outside WaitSelect.
	/// </summary>
	private Status m_Status = Status.Init;

	private Param m_Param = null;

	/// <summary>
	/// The layout created in the Create state; it stays null until then and is set back to null
	/// after it is destroyed, which is why WaitShow, WaitHide and OnHide all null-check it.
	/// </summary>
	private GameObject m_MsgBox = null;

	private UISprite m_Sprite = null;
	private UILabel m_LabelTitle = null;
	private UILabel m_LabelDesc = null;

	private float _elapsedTime = 0f;

	UILabel[] _colorBlinkLabelList;

	GameObject _popupBackgroundObject = null;

	/// <summary>
	/// Id returned by AddAsyncCommand in Init; WaitNetwork polls it until the task no longer
	/// exists.
	/// </summary>
	private uint taskid;

	/// <summary>
	/// Requires the argument to be this class's CreateInstanceArg; any other subtype makes the cast
	/// throw InvalidCastException before base.Init runs.
	/// </summary>
	public override void Init(Ixrelin.Gui.Api.CreateInstanceArg tag)
	{
		CreateInstanceArg t = (CreateInstanceArg)tag;

		base.Init(t);

		this.m_Param = t.m_Param;

		this.m_bIsCanFocus = true;
	}

	/// <summary>
	/// Always reports tab buttons as disabled and leaves bEnableCollision unchanged.
	/// </summary>
	public override bool IsEnableTabButton(ref bool bEnableCollision)
	{
		return false;
	}

	/// <summary>
	/// The skip flag is set before the base call, so it is already in place when the base start
	/// logic runs.
	/// </summary>
	protected override void OnStartProduct()
	{
		this.m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}

	/// <summary>
	/// The base update runs first on every call, then at most one state step runs per call, so each
	/// transition takes effect on the following update.
	/// </summary>
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();

		switch (this.m_Status)
		{
		case Status.Init:
			{
				Ixrelin.DataSheet.SkillSheet.SkillRecord sheet = Ixrelin.DataSheet.SkillSheet.Find(this.m_Param.globalCounterBillboardId);
				// Queues the command with a null argument; the returned id is the only handle kept
				// for it.
				taskid = Ixrelin.App.Api.AddAsyncCommand(Ixrelin.Network.NetworkManager.execGetCounterValues, null);
				m_Status = Status.WaitNetwork;
			}
			break;
		case Status.WaitNetwork:
			// The queue dropping the id is taken as completion; until then the state stays
			// WaitNetwork and is polled again on the next update.
			if(!Ixrelin.App.Api.IsExistTaskId(taskid))
			{
				m_Status = Status.Create;
			}
			break;
		case Status.Create:
			{
				// The record is looked up again here because Init keeps no reference to it.
				Ixrelin.DataSheet.SkillSheet.SkillRecord sheet = Ixrelin.DataSheet.SkillSheet.Find(this.m_Param.globalCounterBillboardId);
				int lockCount = 0;
				// Counts only conditions whose tag is non-empty; for tags "A", "", "B" lockCount
				// is 2 even though the record has three conditions.
				for(int i=0; i<sheet.GetConditionCount(); ++i)
				{
					string counterName = sheet.GetTagAt(i);
					if(string.IsNullOrEmpty(counterName))	continue;

					lockCount++;
				}
				string path = string.Empty;
				string[] pathList = new string[]
				{
					Resource.g_LayoutRaidBattleUnLockMissionWindow.ToString(),
					Resource.g_LayoutRaidBattleUnLockMissionWindow2.ToString(),
					Resource.g_LayoutRaidBattleUnLockMissionWindow3.ToString(),
				};
				// The non-empty tag count picks the layout: 1 selects the first window, 2 the
				// second and 3 the third, and the per-row arrays below are filled only for those
				// three counts.
				path = pathList[lockCount - 1];


				// The control is named "__MsgBox" and parented to this object; WaitHide later
				// destroys it by that same name through m_MsgBox.name.
				GameObject obj = this.CreateControl(
					Ixrelin.Gui.GuiManager.ResourcePack.RaidBattlePack,
					path,
					"__MsgBox",
					new CreateControlInstanceArg(this.gameObject, 1));

				GuiProduct p = Ixrelin.Gui.Util.GetProduct<GuiProduct>(obj);
				// Configures the child's own show/hide animation with 0.25 for both timing values;
				// WaitShow and WaitHide poll the loops that this animation reaches.
				p.SetupShowHideLayoutControl(false, 0.25f, 0.25f);

				// Array names do not always match the child they hold, for example
				// title3LabelArray holds Label_Slash2 and battle3LabelArray2 holds Label_Title3;
				// only each array's position in the UpdateConditionRouteLock call decides which
				// parameter a widget fills.
				UILabel[] titleLabelArray = null;
				UILabel[] title1LabelArray = null;
				UILabel[] title2LabelArray = null;
				UILabel[] title3LabelArray = null;
				UILabel[] battleLabelArray = null;
				UILabel[] battle2LabelArray = null;
				UILabel[] battle3LabelArray = null;
				UILabel[] battle4LabelArray = null;
				UILabel[] battle5LabelArray = null;
				UISprite[] iconSpriteArray = null;
				UILabel[] title1LabelArray2 = null;
				UILabel[] battleLabelArray2 = null;
				UILabel[] title2LabelArray2 = null;
				UILabel[] title3LabelArray2 = null;
				UILabel[] slashLabelArray2 = null;
				UILabel[] battleNumLabelArray2 = null;
				UILabel[] battle2LabelArray2 = null;
				UILabel[] battle3LabelArray2 = null;
				UISprite[] iconSpriteArray2 = null;

				UILabel noticeLabel = null;

				GameObject noticeBillBoard2 = null;

				// Every array gets one element per row, so index i in the loop below addresses the
				// same row across all arrays; the row containers differ per layout and are found
				// by their layout names.
				if(lockCount == 1)
				{
					// In the one-row layout each array holds the widgets of a single row, taken
					// from the header, billboard and info containers.
					noticeBillBoard2 = p.GetLayoutControl("UniqueName_07");

					GameObject titleObject = p.GetLayoutControl("UniqueName_01");
					GameObject notice2BillBoardObject = p.GetLayoutControl("UniqueName_05");
					GameObject noticeObject = p.GetLayoutControl("UnLockMissionInfo2");
					GameObject notice2Object = p.GetLayoutControl("Notice");
					
					noticeLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(notice2Object, "Label_Title", false);

					titleLabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(titleObject, "Label_header", false),
					};

					battle2LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Battle", false),
					};
					
					title1LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title1", false),
					};
					
					title2LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title2", false),
					};
					
					title3LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Slash2", false),
					};
					
					battle3LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title3", false),
					};

					battleLabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_StaminaNum", false),
					};
					
					battle5LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Slash", false),
					};

					battle4LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_BattleNum", false),
					};
					
					iconSpriteArray = new UISprite[]
					{
						Ixrelin.Gui.Util.GetComponent<UISprite>(notice2BillBoardObject, "Sprite_Icon", false),
					};

					title1LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title1", false),
					};

					battle3LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Battle", false),
					};

					title2LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title2", false),
					};

					title3LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title3", false),
					};

					slashLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Slash", false),
					};

					battleNumLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_BattleNum", false),
					};

					battle2LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Slash2", false),
					};

					battleLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_StaminaNum", false),
					};

					iconSpriteArray2 = new UISprite[]
					{
						Ixrelin.Gui.Util.GetComponent<UISprite>(noticeObject, "Sprite_Icon", false),
					};
				}
				else if(lockCount == 2)
				{
					// The two-row layout adds a second header, billboard and info container;
					// element 0 of every array comes from the first row and element 1 from the
					// second.
					noticeBillBoard2 = p.GetLayoutControl("UniqueName_10");

					GameObject titleObject = p.GetLayoutControl("UniqueName_01");
					GameObject titleObject2 = p.GetLayoutControl("UniqueName_07");
					GameObject notice2BillBoardObject = p.GetLayoutControl("UniqueName_05");
					GameObject notice2BillBoardObject2 = p.GetLayoutControl("UniqueName_08");
					GameObject noticeObject = p.GetLayoutControl("UnLockMissionInfo2");
					GameObject noticeObject2 = p.GetLayoutControl("UnLockMissionInfo3");
					GameObject notice2Object = p.GetLayoutControl("Notice");
					
					noticeLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(notice2Object, "Label_Title", false);

					titleLabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(titleObject, "Label_header", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(titleObject2, "Label_header", false),
					};

					battle2LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Battle", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Battle", false),
					};
					
					title1LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title1", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Title1", false),
					};
					
					title2LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Title2", false),
					};
					
					title3LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Slash2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Slash2", false),
					};
					
					battle3LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title3", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Title3", false),
					};

					battleLabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_StaminaNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_StaminaNum", false),
					};
					
					battle5LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Slash", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Slash", false),
					};

					battle4LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_BattleNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_BattleNum", false),
					};
					
					iconSpriteArray = new UISprite[]
					{
						Ixrelin.Gui.Util.GetComponent<UISprite>(notice2BillBoardObject, "Sprite_Icon", false),
						Ixrelin.Gui.Util.GetComponent<UISprite>(notice2BillBoardObject2, "Sprite_Icon", false),
					};

					title1LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title1", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Title1", false),
					};

					battle3LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Battle", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Battle", false),
					};

					title2LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Title2", false),
					};

					title3LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title3", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Title3", false),
					};

					slashLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Slash", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Slash", false),
					};

					battleNumLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_BattleNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_BattleNum", false),
					};

					battle2LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Slash2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Slash2", false),
					};

					battleLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_StaminaNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_StaminaNum", false),
					};

					iconSpriteArray2 = new UISprite[]
					{
						Ixrelin.Gui.Util.GetComponent<UISprite>(noticeObject, "Sprite_Icon", false),
						Ixrelin.Gui.Util.GetComponent<UISprite>(noticeObject2, "Sprite_Icon", false),
					};
				}
				else if(lockCount == 3)
				{
					// The three-row layout repeats the pattern with a third container of each
					// kind, giving three-element arrays.
					noticeBillBoard2 = p.GetLayoutControl("UniqueName_13");

					GameObject titleObject = p.GetLayoutControl("UniqueName_01");
					GameObject titleObject2 = p.GetLayoutControl("UniqueName_07");
					GameObject titleObject3 = p.GetLayoutControl("UniqueName_12");
					GameObject notice2BillBoardObject = p.GetLayoutControl("UniqueName_05");
					GameObject notice2BillBoardObject2 = p.GetLayoutControl("UniqueName_08");
					GameObject notice2BillBoardObject3 = p.GetLayoutControl("UniqueName_10");
					GameObject noticeObject = p.GetLayoutControl("UnLockMissionInfo2");
					GameObject noticeObject2 = p.GetLayoutControl("UnLockMissionInfo3");
					GameObject noticeObject3 = p.GetLayoutControl("UnLockMissionInfo4");
					GameObject notice2Object = p.GetLayoutControl("Notice");
					
					noticeLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(notice2Object, "Label_Title", false);

					titleLabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(titleObject, "Label_header", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(titleObject2, "Label_header", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(titleObject3, "Label_header", false),
					};

					battle2LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Battle", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Battle", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_Battle", false),
					};
					
					title1LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title1", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Title1", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_Title1", false),
					};
					
					title2LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Title2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_Title2", false),
					};
					
					title3LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Slash2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Slash2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_Slash2", false),
					};
					
					battle3LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Title3", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Title3", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_Title3", false),
					};

					battleLabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_StaminaNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_StaminaNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_StaminaNum", false),
					};
					
					battle5LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_Slash", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_Slash", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_Slash", false),
					};

					battle4LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject, "Label_BattleNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject2, "Label_BattleNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(notice2BillBoardObject3, "Label_BattleNum", false),
					};
					
					iconSpriteArray = new UISprite[]
					{
						Ixrelin.Gui.Util.GetComponent<UISprite>(notice2BillBoardObject, "Sprite_Icon", false),
						Ixrelin.Gui.Util.GetComponent<UISprite>(notice2BillBoardObject2, "Sprite_Icon", false),
						Ixrelin.Gui.Util.GetComponent<UISprite>(notice2BillBoardObject3, "Sprite_Icon", false),
					};

					title1LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title1", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Title1", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_Title1", false),
					};

					battle3LabelArray = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Battle", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Battle", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_Battle", false),
					};

					title2LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Title2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_Title2", false),
					};

					title3LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Title3", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Title3", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_Title3", false),
					};

					slashLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Slash", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Slash", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_Slash", false),
					};

					battleNumLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_BattleNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_BattleNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_BattleNum", false),
					};

					battle2LabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_Slash2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_Slash2", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_Slash2", false),
					};

					battleLabelArray2 = new UILabel[]
					{
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject, "Label_StaminaNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject2, "Label_StaminaNum", false),
						Ixrelin.Gui.Util.GetComponent<UILabel>(noticeObject3, "Label_StaminaNum", false),
					};

					iconSpriteArray2 = new UISprite[]
					{
						Ixrelin.Gui.Util.GetComponent<UISprite>(noticeObject, "Sprite_Icon", false),
						Ixrelin.Gui.Util.GetComponent<UISprite>(noticeObject2, "Sprite_Icon", false),
						Ixrelin.Gui.Util.GetComponent<UISprite>(noticeObject3, "Sprite_Icon", false),
					};
				}

				// The window header outside the rows shows the GUI text looked up by the record's
				// category.
				GameObject titleLabel = p.GetLayoutControl("UniqueName");
				
				UILabel headerLabel = Ixrelin.Gui.Util.GetComponent<UILabel>(titleLabel, "Label_header", false);
					Ixrelin.Gui.Util.SetText(headerLabel, Ixrelin.Gui.Util.GetGuiText(sheet.GetCategory()), true);


				// Row i takes the label, tag and level from the i-th sheet entry with a non-empty
				// tag, matching how lockCount skipped empty tags.
				int sheetIndex = -1;
				for (int i = 0; i < lockCount; ++i)
				{
					// sheetIndex starts at -1 so the first pass tests index 0; with tags "", "A",
					// "", "B" row 0 gets sheetIndex 1 and row 1 gets sheetIndex 3.
					do { ++sheetIndex; } while(string.IsNullOrEmpty(sheet.GetTagAt(sheetIndex)));
					// Each row is filled as a global-counter condition built from the sheet's
					// label, tag and level at sheetIndex, using the raid battle atlas for its
					// sprites; the widget arguments are positional, so reordering any array here
					// changes which widget gets which text.
					GuiRouteLock.UpdateConditionRouteLock(
						new Ixrelin.Field.Api.RouteLockInfo.Condition()
						{
							conditionType = Ixrelin.Field.Api.RouteLockInfo.Condition.ConditionType.GlobalCounter,
							stringArg0 = sheet.GetLabelAt(sheetIndex),
							stringArg1 = sheet.GetTagAt(sheetIndex),
							integerArg = sheet.GetLevelAt(sheetIndex),
						},
						Ixrelin.Gui.GuiManager.Instance.GetAtlas(Ixrelin.Gui.GuiManager.AtlasResource.RaidBattleAtlas),
						titleLabelArray[i],
						title1LabelArray[i],
						battle2LabelArray[i],
						title2LabelArray[i],
						title3LabelArray[i],
						battle3LabelArray2[i],
						battleLabelArray[i],
						battle5LabelArray[i],
						battle4LabelArray[i],
						iconSpriteArray[i],
						title1LabelArray2[i],
						battle3LabelArray[i],
						title2LabelArray2[i],
						title3LabelArray2[i],
						slashLabelArray2[i],
						battleNumLabelArray2[i],
						battle2LabelArray2[i],
						battleLabelArray2[i],
						iconSpriteArray2[i]
					);
				}
				// The notice label exists in every layout branch and is filled once after the
				// rows.
				Ixrelin.Gui.Util.SetText(noticeLabel, Ixrelin.Gui.Util.GetGuiText("$msg_lck_ntc00"), true);
				GameObject btnBase = p.GetLayoutControl("UniqueName_04");
				// The button calls back into this object by the method name "__OnClickCancel", so
				// renaming that private method breaks the click without a compile error.
				GameObject btnObj = Ixrelin.Gui.Util.SetUpButton(btnBase, this.gameObject,"__OnClickCancel",new Ixrelin.Gui.GuiText("$sys_cancel").GetText(), "Button");
				Ixrelin.Gui.Util.SetUpButtonSE(btnObj, Ixrelin.Gui.Constants.SoundEffectKind.system_se_cancel_01);

				// The box is stored only after it is fully populated, so the null checks in
				// WaitShow and OnHide see it only once it is complete.
				this.m_MsgBox = obj;

				GuiProduct p2 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(this.m_MsgBox);

				// The open sound and collision mask are applied once, right before switching to
				// WaitShow, so they are not repeated on later updates.
				Ixrelin.Gui.Api.PlaySE(Ixrelin.Gui.Constants.SoundEffectKind.system_se_window_in,false);

				Ixrelin.Gui.GuiManager.Instance.CreateCollisionMask(this.m_MsgBox, false);
				this.m_Status = Status.WaitShow;
			}
			break;

		// Stays here until the child's show animation reaches its loop; if m_MsgBox is null the
		// state never advances from here.
		case Status.WaitShow:
			if (this.m_MsgBox != null)
			{
				GuiProduct p = this.m_MsgBox.GetComponent<GuiProduct>();
				if(p.IsShowLoop)	this.m_Status = Status.WaitSelect;
			}
			break;

		// Nothing happens here; leaving this state needs the cancel click, whose Hide call leads
		// to OnHide.
		case Status.WaitSelect:
			break;

		// Waits for the child's hide loop before destroying it; when there is no child the state
		// moves on at once.
		case Status.WaitHide:
			if (this.m_MsgBox != null)
			{
				GuiProduct p = this.m_MsgBox.GetComponent<GuiProduct>();
				if(!p.IsHideLoop)	break;
				this.DestroyControl(this.m_MsgBox.name);
				this.m_MsgBox = null;
			}
			this.m_Status = Status.UnLoadResource;
			break;

		// Flags this product to be destroyed on hide and ends the machine in one step.
		case Status.UnLoadResource:
			{
				this.m_bHideDestroy = true;
				this.m_Status = Status.End;
			}
			break;
		}
	}

	/// <summary>
	/// Forces WaitHide whatever the current state is and starts the child's hide, so the update
	/// loop can wait for that animation and then tear the box down.
	/// </summary>
	protected override void OnHide()
	{
		base.OnHide();
		this.m_Status = Status.WaitHide;

		if (this.m_MsgBox != null)
		{
			GuiProduct p = this.m_MsgBox.GetComponent<GuiProduct>();
			p.Hide();
		}

	}

	/// <summary>
	/// Logs its own name only when MainLoop reports a TTY, otherwise an empty string.
	/// </summary>
	private void __OnClickNone()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickNone" : string.Empty);
	}

	/// <summary>
	/// The state guard ignores clicks before the box has finished showing, and once Hide moves the
	/// state to WaitHide, further clicks also return early.
	/// </summary>
	private void __OnClickCancel()
	{
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickCancel" : string.Empty);
		if(this.m_Status != Status.WaitSelect)	return;
		this.Hide();
	}

};
