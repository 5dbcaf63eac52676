namespace Ixrelin.Db
{
	public partial class DbManager
	{
		/// <summary>
		/// Tutorial steps in the order they are played. The battle tutorial runs from step 4 to
		/// step 13 (BattleManager), so the first battle is step 4.
		/// </summary>
		public enum TUTORIAL_STEP
		{
			TUTORIAL_STEP_BATTLE1 = 4,
			TUTORIAL_STEP_DECK1,
			TUTORIAL_STEP_BATTLE2,
			TUTORIAL_STEP_SKILL_SEED,
			TUTORIAL_STEP_BATTLE3,
			TUTORIAL_STEP_DECK2,
			TUTORIAL_STEP_BATTLE4,
			TUTORIAL_STEP_COMP,
			TUTORIAL_STEP_SUMMON,
			TUTORIAL_STEP_RENTAL,
			TUTORIAL_STEP_FINISH,
		}
	}
}
