/*
 * Shows the chapter and title label for a cut-scene. OnEnter creates the GUI instance and sets
 * Auto. OnIdle waits until the handle has a product, fills the language-specific labels, shows it,
 * sets Normal and uses _init so the work runs once. OnExit hides the product.
 */
using Ixrelin.Gui;

namespace Ixrelin.Scheduler
{
	public class LocationTitleClip : ResizableClip
	{
		private Ixrelin.Gui.Api.GuiHandle _handle;

		private bool _init;

		protected override void OnEnter(ClipParameter clipParameter)
		{
			this._handle = Ixrelin.Gui.Api.CreateInstance(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CinemaTitleLabel.ToString());
			Ixrelin.Gui.Api.SetHideDestroy(this._handle);
			this._init = false;
			this.SubStatus = ClipSubStatus.Auto;
		}

		protected override void OnIdle(ClipParameter clipParameter)
		{
			if (this._init)
			{
				return;
			}
			// The product may not exist yet right after creation, so it is fetched again on each
			// idle until found.
			if (this._handle.Product == null)
			{
				this._handle.SetProduct(GuiManager.Instance.GetProduct(this._handle));
				if (this._handle.Product == null)
				{
					return;
				}
			}
			UnityEngine.GameObject gameObject;
			// The "jp" branch does not activate CinemaTitle_JP and keeps the prefab's own active
			// state. Other languages hide the JP node and show the US one.
			if (Ixrelin.App.Api.GetLang() == "jp")
			{
				gameObject = this._handle.Product.gameObject.transform.FindChild("CinemaTitle_JP").gameObject;
			}
			else
			{
				this._handle.Product.gameObject.transform.FindChild("CinemaTitle_JP").gameObject.SetActive(false);
				gameObject = this._handle.Product.gameObject.transform.FindChild("CinemaTitle_US").gameObject;
				gameObject.SetActive(true);
			}
			// For scheduler "ev_0100", the keys are "$l0100_001" for the chapter and "$l0100_002"
			// for the title.
			string text = clipParameter.Scheduler.Name.Substring("ev_".Length);
			string text2 = "$l" + text + "_001";
			UILabel component = Util.GetComponent<UILabel>(gameObject, "Label_Cahpter", false);
			Util.SetText(component, Util.GetGuiText(text2), true);
			text2 = "$l" + text + "_002";
			component = Util.GetComponent<UILabel>(gameObject, "Label_Title", false);
			Util.SetText(component, Util.GetGuiText(text2), true);
			this._handle.Product.Show();
			this._init = true;
			this.SubStatus = ClipSubStatus.Normal;
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			if (this._handle.Product != null)
			{
				this._handle.Product.Hide();
			}
		}
	}
}
