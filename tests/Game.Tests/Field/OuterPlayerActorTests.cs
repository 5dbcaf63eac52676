/*
 * Checks where an outer player actor stands after an active change on its background object. On
 * the first change it is expected to snap to the idle marker under that background. After it is
 * told to walk off and updated for a frame, a second change is expected to leave it where it is.
 */
using Ixrelin.Field;
using UnityEngine;
using Xunit;

namespace Game.Tests.Field
{
	public class OuterPlayerActorTests
	{
		[Fact]
		public void ActiveChangeAfterAFrameDoesNotPullTheWalkerBackToTheIdleMarker()
		{
			var bg = new GameObject("b9_outer");
			var start = new GameObject("MoveStartOuterPlayer1");
			start.transform.parent = bg.transform;
			start.transform.position = new Vector3(0, 0, -5);
			var idle = new GameObject("MoveIdleOuterPlayer1");
			idle.transform.parent = bg.transform;
			var markers = FieldManager.Instance.positionMarkerManager;
			// Registering the background is what lets the actor find its child markers, and the
			// finally block removes it again so the shared manager instance does not keep it for
			// later tests.
			markers.AddPositionMarker(bg);
			try
			{
				var go = new GameObject("friend");
				go.AddComponent<Character>();
				go.AddComponent<CharacterController>();
				var actor = new OuterPlayerActor("friend@base1@1@_03", go);
				actor.ChangeActiveCallback(bg);
				Assert.Equal(idle.transform.position, go.transform.position);

				// goodbye: the character walks off toward the end marker
				actor.SetMoveStepEnd();
				// Moving the character by hand gives a spot away from the idle marker, so the last
				// assertion can tell whether the second change pulled it back.
				go.transform.position = new Vector3(3, 0, 3);
				actor.Update(0);
				actor.ChangeActiveCallback(bg);
				Assert.Equal(new Vector3(3, 0, 3), go.transform.position);
			}
			finally
			{
				markers.RemovePositionMarker(bg);
			}
		}
	}
}
