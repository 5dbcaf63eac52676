using Ixrelin.Cutin;
using Ixrelin.Field;
using Ixrelin.Gui;
using Ixrelin.Menu;
using Ixrelin.Battle;
using Ixrelin.Common;
using Ixrelin.Sound;
using Ixrelin.Command;
using Ixrelin.Network;
using Ixrelin.Tutorial;
using Ixrelin.MobileDevice;

//============================================================
/// <summary>バトル.</summary>
/// 
/// バトルで使う
/// </summary>
public class GuiBattleProduct : GuiProduct
{

	protected override void OnAwakeProduct()
	{
		base.OnAwakeProduct();

		// Set at awake, before start, for every battle screen that derives from this.
		m_bIsSkipShowAction = true;

	}

};
