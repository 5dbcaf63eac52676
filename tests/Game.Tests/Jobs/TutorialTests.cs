using Ixrelin.Db;
using Xunit;
using Step = GuiBattleTutorial.Step;
using TUTORIAL_STEP = Ixrelin.Db.DbManager.TUTORIAL_STEP;

namespace Game.Tests.Jobs
{
	[Collection("DbManager statics")]
	public class TutorialTests
	{
		// The battle tutorial opens each battle of the tutorial with the lesson for the stage the
		// server has saved and the battle's number in the stage's action sequence (as
		// BattleTutorialManager.Init asks): the first battle of stage 4 starts from the beginning,
		// later battles at the intermission after the last lesson; a battle past the stage's lessons,
		// or one in a stage without battle lessons, shows none.
		[Fact]
		public void BattleTutorialLessonFollowsTheSavedStageAndTheBattleNumber()
		{
			DbManager db = DbManager.Instance;
			uint saved = db._tutorial_step;
			try
			{
				Step Lesson(TUTORIAL_STEP stage, int battle)
				{
					db._tutorial_step = (uint)stage;
					return GuiBattleTutorial.GetDesiredStep(Ixrelin.Db.Api.GetTutorialStep(), battle);
				}
				Assert.Equal(Step.Intermission_Battle1, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_BATTLE1, 1));
				Assert.Equal(Step.Intermission_Practice1ToBreak, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_BATTLE1, 4));
				Assert.Equal(Step.Intermission_BreakToPractice2, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_BATTLE1, 5));
				Assert.Equal(Step.End, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_BATTLE1, 6));
				Assert.Equal(Step.Intermission_Battle2, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_BATTLE2, 3));
				Assert.Equal(Step.Intermission_AutoToPractice4, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_BATTLE3, 2));
				Assert.Equal(Step.Intermission_JobAbilityToPractice5, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_BATTLE4, 2));
				Assert.Equal(Step.End, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_DECK1, 1));
				Assert.Equal(Step.End, Lesson(TUTORIAL_STEP.TUTORIAL_STEP_FINISH, 1));
			}
			finally
			{
				db._tutorial_step = saved;
			}
		}
	}
}
