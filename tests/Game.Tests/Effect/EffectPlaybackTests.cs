using Ixrelin.Effect.Constants;
using UnityEngine;
using Xunit;
using EffectApi = Ixrelin.Effect.Api;

namespace Game.Tests.Effect
{
	public class EffectPlaybackTests
	{
		// Battle and menu steps wait on IsFinishEffect: an effect counts as playing from its
		// creation (the instance is made in the frame's last command pass) until it is destroyed,
		// and one whose prefab is missing is never made and counts as finished.
		[Fact]
		public void EffectPlaysFromCreationUntilDestroyedAndAMissingOneIsFinished()
		{
			var pack = new GameObject("pack");
			var resources = pack.AddComponent<Ixrelin.Loader.PrefabResourceComponent>();
			resources.prefabData = new[] { new GameObject("hit_001") };
			Ixrelin.Loader.AssetBundleManager.Instance.effectLoader.addResource("TestVfx", "VFX_Test/test_vfx__pack", null, pack);

			Assert.Null(EffectApi.CreateInstance(new EffectApi.CreateInstanceArg("TestVfx", "hit_002", null, null)));
			Assert.Null(EffectApi.CreateMenuEffect(MenuEffectResident.none, pack));
			Assert.True(EffectApi.IsFinishEffect(null));

			EffectApi.EffectHandle handle = EffectApi.CreateInstance(new EffectApi.CreateInstanceArg("TestVfx", "hit_001", Vector3.up, Quaternion.identity, Vector3.one));
			Assert.False(EffectApi.IsFinishEffect(handle));
			Assert.Null(handle.EffectComponent);

			Ixrelin.App.GameCommandManager.Instance.execCommnad(Ixrelin.App.GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd);
			Assert.NotNull(handle.EffectComponent);
			Assert.Equal(Vector3.up, handle.EffectComponent.transform.position);
			Assert.Same(Ixrelin.Effect.EffectManager.Instance.GetEffectLayerRoot(EffectLayer.Default).transform, handle.EffectComponent.root.transform.parent);
			Assert.False(EffectApi.IsFinishEffect(handle));

			EffectApi.DestroyEffect(handle);
			Assert.True(EffectApi.IsFinishEffect(handle));
		}

		// An effect placed straight into the scene (no handle, no parent) sets itself up on Start:
		// it gets its root and hangs under it like one made through the effect API.
		[Fact]
		public void EffectPlacedAtTheTopOfTheSceneSetsItselfUp()
		{
			var go = new GameObject("placed_vfx");
			go.SetActive(false);
			go.AddComponent<VfxBaseControl>().m_DurationTime = 2.0f;
			var effect = go.AddComponent<VfxEffectComponent>();
			go.SetActive(true);
			PlayerLoop.RunFrame(0.1f);
			Assert.NotNull(effect.root);
			Assert.Same(effect.root.transform, go.transform.parent);
		}

		// An effect control runs from its start time for its duration; a looping one wraps its
		// time from the loop end back to the loop begin until looping is turned off, then ends.
		[Fact]
		public void LoopingControlWrapsUntilLoopOffThenFinishes()
		{
			var control = new GameObject("control").AddComponent<VfxBaseControl>();
			control.m_StartTime = 1.0f;
			control.m_DurationTime = 2.0f;
			control.m_EnableLoop = true;
			control.m_BeginLoop = 0.25f;
			control.m_EndLoop = 0.75f;
			for (int i = 0; i < 20; i++)
			{
				PlayerLoop.RunFrame(0.5f);
			}
			Assert.True(control.IsPlaying());

			control.SetLoopOff();
			for (int i = 0; i < 4; i++)
			{
				PlayerLoop.RunFrame(0.5f);
			}
			Assert.False(control.IsPlaying());
		}
	}
}
