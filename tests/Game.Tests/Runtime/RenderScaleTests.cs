using System.Reflection;
using Ixrelin.Renderer;
using UnityEngine;
using Xunit;

namespace Game.Tests.Runtime
{
	[Collection("MainLoop statics")]
	public class RenderScaleTests
	{
		// The device table's top resolution slot is 2.0. The renderer divides the view size by
		// round(1 / scale), so the scale must stay a reciprocal of a whole number of at least 1.
		[Fact]
		public void ViewScaleAboveOneSnapsToOne()
		{
			FieldInfo shared = typeof(RenderContext).GetField("s_renderContext", BindingFlags.NonPublic | BindingFlags.Static);
			object previous = shared.GetValue(null);
			var go = new GameObject("render_context");
			try
			{
				var context = go.AddComponent<RenderContext>();
				context.SetViewResolutionScale(2.0f);
				Assert.Equal(1.0f, context.GetViewResolutionScale());
				context.SetViewResolutionScale(1.5f);
				Assert.Equal(1.0f, context.GetViewResolutionScale());
				context.SetViewResolutionScale(0.4f);
				Assert.Equal(0.5f, context.GetViewResolutionScale());
			}
			finally
			{
				Object.DestroyImmediate(go);
				shared.SetValue(null, previous);
			}
		}
	}
}
