/*
 * Base for battle GUI parts: it sets m_bIsSkipShowAction on awake, so derived products skip the
 * default show action.
 */
using Ixrelin.Field;
using Ixrelin.Gui;
using Ixrelin.Battle;
using Ixrelin.Common;
using Ixrelin.Sound;
using Ixrelin.Network;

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

		m_bIsSkipShowAction = true;

	}

};
