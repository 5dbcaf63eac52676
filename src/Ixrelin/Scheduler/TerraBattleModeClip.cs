/*
 * Creates the battle-mode message singleton on enter and marks the clip Auto. On exit, destroys
 * that product if it still exists.
 */
using Ixrelin.Gui;

namespace Ixrelin.Scheduler
{
	public class TerraBattleModeClip : ClipBase
	{
		protected override void OnEnter(ClipParameter clipParameter)
		{
			this.SubStatus = ClipSubStatus.Auto;
			Ixrelin.Gui.Util.CreateSingleton<GuiCinemaTerraBattleMessage>(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_CinemaTitleLabel2.ToString(), Constants.SortId.CinemaMessage, null);
		}

		protected override void OnExit(ClipParameter clipParameter)
		{
			GuiProduct product = GuiManager.Instance.GetProduct<GuiCinemaTerraBattleMessage>();
			if (product)
			{
				Ixrelin.Gui.Api.DestroyProduct(product.Handle);
			}
		}
	}
}
