/*
 * Checks that BuildTalkChain rewrites a talk entry's camera type in place: a voiced entry asking
 * for the knee shot becomes the voice knee shot.
 */
using System.Collections.Generic;
using Ixrelin.Field;
using Xunit;

namespace Game.Tests.Field
{
	public class TalkCameraControllerTests
	{
		[Fact]
		public void VoicedKneeShotGetsTheVoiceKneeShot()
		{
			var info = new FieldTalkManager.TalkInfo { talker = "a", listener = "b", camera_type = TalkCameraController.TalkCameraType.TalkCamera_KNEESHOT, voiceSpeak = true };
			new TalkCameraController().BuildTalkChain(new List<FieldTalkManager.TalkInfo> { info });
			Assert.Equal(TalkCameraController.TalkCameraType.TalkCamera_VOICE_KNEESHOT, info.camera_type);
		}
	}
}
