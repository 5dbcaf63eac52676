/*
 * Shows a window that lets the player pick one job type before a battle entry, then writes the
 * choice and its stamina cost into the GuiSelectBattle product. OnUpdateProduct is a per-frame
 * state machine: it loads the management icon atlas for the current region, builds the window once
 * the atlas is loaded, and waits for the show animation. It then idles in WaitSelect, and
 * afterwards hides the window, unloads the atlas and destroys both the created control and this
 * product. The click handlers act only in WaitSelect and all leave by setting Hide, so the window
 * takes at most one choice.
 */
using UnityEngine;
using Ixrelin.Gui;

using Ixrelin.DataSheet;
using Ixrelin.Db;

public class GuiSpecificJob : GuiProduct {
	private enum Status {
		Init,
		LoadResource,
		LoadResourceWait,
		WaitShow,
		WaitSelect,
		Hide,
		WaitHide,
		End,
	}
	/// <summary>
	/// Starts at Init, the enum's default; the click handlers use it as a guard, so a click during
	/// loading, showing or hiding does nothing.
	/// </summary>
	private Status m_Status;

	/// <summary>
	/// Root of the control created in LoadResourceWait; read by the later states and set to null
	/// once destroyed.
	/// </summary>
	private GameObject _obj;
	/// <summary>
	/// Created in LoadResource and used for the win icons; unloaded in Hide and dropped in WaitHide
	/// only after IsUnLoaded reports true.
	/// </summary>
	private GuiAtlasData _managementIconAtlasManager;

	/// <summary>
	/// Handlers named __OnClickSelectEntry_ plus a JobType name are bound by string in
	/// LoadResourceWait. Each stores its job on GuiSelectBattle, recomputes the stamina needed for
	/// the current target gadget with that job, and requests Hide; a second click finds m_Status
	/// already past WaitSelect and returns.
	/// </summary>
	private void __OnClickSelectEntry_Force() {
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickSelectEntry_Force()" : string.Empty);
		if (m_Status != Status.WaitSelect) { return; }

		GuiSelectBattle product = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		product._specificJob = Ixrelin.App.Api.JobType.Force;
		product._selectEntryNeedStamina = Ixrelin.Field.Api.GetTargetStamina(Ixrelin.Field.Api.GetTargetGadgetName(), product._specificJob);
		m_Status = Status.Hide;
	}

	private void __OnClickSelectEntry_Intellect() {
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickSelectEntry_Intellect()" : string.Empty);
		if (m_Status != Status.WaitSelect) { return; }

		GuiSelectBattle product = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		product._specificJob = Ixrelin.App.Api.JobType.Intellect;
		product._selectEntryNeedStamina = Ixrelin.Field.Api.GetTargetStamina(Ixrelin.Field.Api.GetTargetGadgetName(), product._specificJob);
		m_Status = Status.Hide;
	}

	private void __OnClickSelectEntry_Technique() {
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickSelectEntry_Technique()" : string.Empty);
		if (m_Status != Status.WaitSelect) { return; }

		GuiSelectBattle product = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		product._specificJob = Ixrelin.App.Api.JobType.Technique;
		product._selectEntryNeedStamina = Ixrelin.Field.Api.GetTargetStamina(Ixrelin.Field.Api.GetTargetGadgetName(), product._specificJob);
		m_Status = Status.Hide;
	}

	private void __OnClickSelectEntry_Martial() {
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickSelectEntry_Martial()" : string.Empty);
		if (m_Status != Status.WaitSelect) { return; }

		GuiSelectBattle product = GuiManager.Instance.GetProduct<GuiSelectBattle>();
		product._specificJob = Ixrelin.App.Api.JobType.Martial;
		product._selectEntryNeedStamina = Ixrelin.Field.Api.GetTargetStamina(Ixrelin.Field.Api.GetTargetGadgetName(), product._specificJob);
		m_Status = Status.Hide;
	}

	/// <summary>
	/// Leaves without writing to GuiSelectBattle, so its earlier _specificJob and stamina values
	/// stay as they were.
	/// </summary>
	private void __OnClickCancel() {
		Ixrelin.Gui.Util.ConsoleLog(MainLoop.IsTTY() ? "__OnClickCancel()" : string.Empty);
		if (m_Status != Status.WaitSelect) { return; }
		m_Status = Status.Hide;
	}

	protected override void OnUpdateProduct() {
		base.OnUpdateProduct();

		switch (m_Status) {
		case Status.Init: {
			// 準備フェーズへ。
			m_Status = Status.LoadResource;
		}
		break;
		case Status.LoadResource: {
			// Loaded for the region from Ixrelin.Db.Api; LoadResourceWait polls IsLoaded each
			// frame.
			this._managementIconAtlasManager = new GuiAtlasData("___Image", GuiAtlasData.Kind.ManagementIcon);
			this._managementIconAtlasManager.LoadResource(Ixrelin.Db.Api.GetRegion());

			m_Status = Status.LoadResourceWait;
		}
		break;
		case Status.LoadResourceWait: {
			// Nothing in this case runs until the atlas is loaded, so the whole window is built in
			// the single frame in which loading is seen complete.
			if (this._managementIconAtlasManager.IsLoaded()) {
				this._managementIconAtlasManager.CreateInstance();

				// Chain from the current target gadget to a state-change record, then to the array
				// record named by its GetText114 field; that record's rows decide which job
				// buttons are set up.
				string stateChangeName = Ixrelin.Field.Api.GetStateChangeName(Ixrelin.Field.Api.GetTargetGadgetName());
				Ixrelin.DataSheet.RecordSheet21.Record elementStateChange = Ixrelin.Field.Api.GetElementStateChange(stateChangeName);
				Ixrelin.DataSheet.ArrayRecordSheet.ArrayRecord tableElementManageMentCampaign = Ixrelin.DataSheet.ArrayRecordSheet.Find(elementStateChange.GetText114());
				this._obj = CreateControl(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_LayoutFieldArenaLevelSelectWindow3, "selectEntry", new GuiProduct.CreateControlInstanceArg(base.gameObject, 0));
				GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>(this._obj);

				GameObject obj = product.GetLayoutControl("UniqueName");
				Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(obj, "Label_header"), Ixrelin.Gui.Util.GetGuiText("$fsys_clsum_01"));
				GameObject obj2 = product.GetLayoutControl("UniqueName_01");
				Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(obj2, "Label_header"), Ixrelin.Gui.Util.GetGuiText("$fsys_clsum_02"));

				GameObject obj5 = product.GetLayoutControl("UniqueName_06");
				// The cancel button is wired by method name to __OnClickCancel on this GameObject.
				GameObject obj6 = Ixrelin.Gui.Util.SetUpButton(obj5, base.gameObject, "__OnClickCancel", "$sys_mes_08", "Button");
				Ixrelin.Gui.Util.SetUpButtonSE(obj6, Constants.SoundEffectKind.system_se_cancel_01);

				// One row per button: row i fills control League(i+1), so row 0 fills League1, and
				// a row whose job name resolves to Intellect binds __OnClickSelectEntry_Intellect;
				// the layout needs a League control for every row, and each job type a matching
				// handler.
				for (int i = 0; i < tableElementManageMentCampaign.GetCount(); i++) {
					Ixrelin.App.Api.JobType jobType2 = Ixrelin.App.Api.GetJobType(tableElementManageMentCampaign.GetJobName(i));
					GameObject obj2_2 = product.GetLayoutControl("League" + (i + 1).ToString());
					GameObject obj3 = Ixrelin.Gui.Util.SetUpButton(obj2_2, base.gameObject, "__OnClickSelectEntry_" + jobType2.ToString(), string.Empty, "Button");
					Ixrelin.Gui.Util.SetUpButtonSE(obj3, Constants.SoundEffectKind.system_se_decision_01);
					// The stamina cost for this job is formatted into the $fsys_clsum_03 text; the
					// click handler repeats the same GetTargetStamina call when it stores the
					// choice.
					Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(obj2_2, "Label_stamina"), Ixrelin.Gui.Util.GetGuiText(string.Format(Ixrelin.Gui.Util.GetGuiText("$fsys_clsum_03").GetText(), Ixrelin.Field.Api.GetTargetStamina(Ixrelin.Field.Api.GetTargetGadgetName(), jobType2))));

					// The row's management record gives the win icon sprite name, drawn from the
					// loaded atlas, and the record id whose key count fills Label_win.
					Ixrelin.DataSheet.StringRecordSheet.StringRecord tableManageMent = Ixrelin.DataSheet.StringRecordSheet.Find(tableElementManageMentCampaign.GetManagementId(i));
					Ixrelin.Gui.Util.SetSprite(Ixrelin.Gui.Util.GetComponent<UISprite>(obj2_2, "Job_icon"), Ixrelin.Gui.Util.GetJobTypeIconName(jobType2));
					Ixrelin.Gui.Util.SetSprite(Ixrelin.Gui.Util.GetComponent<UISprite>(obj2_2, "Win_icon"), tableManageMent.GetStringValue3(), this._managementIconAtlasManager.GetAtlas());
					int managementKeyCount = Ixrelin.Db.Api.GetManagementKeyCount(tableManageMent.GetRecordId());
					Ixrelin.Gui.Util.SetText(Ixrelin.Gui.Util.GetComponent<UILabel>(obj2_2, "Label_win"), Ixrelin.Gui.Util.GetGuiText(string.Format(Ixrelin.Gui.Util.GetGuiText("$fsys_clsum_04").GetText(), managementKeyCount)));
				}
				Ixrelin.Gui.Api.PlaySE(Constants.SoundEffectKind.system_se_window_in, false);
				// Showing starts here; WaitShow polls until the show loop is reached.
				product.ShowHideLayoutControl(true, false);

				m_Status = Status.WaitShow;
			}
		}
		break;
		case Status.WaitShow: {
			GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>(this._obj);
			if (product.IsShowHideLoopLayoutControl(true)) {
				m_Status = Status.WaitSelect;
			}
		}
		break;
		// Idle: progress comes only from a click handler setting Hide.
		case Status.WaitSelect: {
		}
		break;
		// The hide and the atlas unload start together, and WaitHide requires both to finish.
		case Status.Hide: {
			GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>(this._obj);
			product.ShowHideLayoutControl(false, false);

			// リソースアンロード
			_managementIconAtlasManager.UnLoadResource();

			m_Status = Status.WaitHide;
		}
		break;
		case Status.WaitHide: {
			GuiProduct product = Ixrelin.Gui.Util.GetProduct<GuiProduct>(this._obj);
			// The child control is marked for hide-destroy and removed by name through the product
			// on this GameObject, then this product is itself marked and hidden.
			if (product.IsShowHideLoopLayoutControl(false) && this._managementIconAtlasManager.IsUnLoaded()) {
				this._managementIconAtlasManager = null;
				product.SetHideDestroy(true);
				GuiProduct parentProduct = Ixrelin.Gui.Util.GetProduct<GuiProduct>(base.gameObject);
				parentProduct.DestroyControl(product.name);
				this._obj = null;

				base.SetHideDestroy(true);
				base.Hide();

				// ここまできたら終了
				m_Status = Status.End;
			}
		}
		break;
		// Terminal state: nothing more happens in this product's update.
		case Status.End: {
		}
		break;
		}
	}
}
