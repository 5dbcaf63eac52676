using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests.Gui
{
	[Collection("MainLoop statics")]
	public class BattleCardAbilityTests
	{
		static void Frame(GuiBattleCardAbility card)
		{
			typeof(GuiBattleCardAbility).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(card, null);
		}

		// A battle card hidden and then shown again (the next turn's hand) stays on screen and
		// moves on to its loop; it is not switched off by the earlier hide.
		[Fact]
		public void ACardShownAgainAfterAHideStaysShown()
		{
			GuiBattleCardAbility card = new GameObject("__BattleCard").AddComponent<GuiBattleCardAbility>();
			var info = new GuiBattleMenu.AbilityButtonInfo { cardIconName = "cs_00012" };
			card.Show(0, info);
			Frame(card);
			card.Hide();
			Frame(card);
			Assert.False(card.gameObject.activeSelf);

			card.Show(0, info);
			Frame(card);
			Assert.True(card.gameObject.activeSelf);
			Assert.True(card.Shown);
		}
	}
}
