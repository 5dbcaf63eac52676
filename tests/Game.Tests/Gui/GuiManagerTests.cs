using System.Reflection;
using Ixrelin.App;
using Ixrelin.Gui;
using UnityEngine;
using Xunit;

namespace Game.Tests.Gui
{
	[Collection("MainLoop statics")]
	public class GuiManagerTests
	{
		// The callback GameInstanceManager calls once a GUI instance exists.
		static void Created(string name, Ixrelin.Gui.Api.CreateInstanceArg arg)
		{
			if (arg.Handle == null) arg.Handle = new Ixrelin.Gui.Api.GuiHandle();
			typeof(GuiManager).GetMethod("_DelegateCreateProduct", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(GuiManager.Instance, new object[] { name, new GameObject(), arg });
		}

		// Products register by handle, name and type; destroying is a queued command that waits for the
		// Update queue when the handle is registered and for LateUpdateEnd when it is not yet.
		[Fact]
		public void ProductsRegisterAndTheirDestroyCommandsWaitForTheirQueue()
		{
			GuiManager gm = GuiManager.Instance;
			var arg1 = new Ixrelin.Gui.Api.CreateInstanceArg(Constants.SortId.Default);
			var arg2 = new Ixrelin.Gui.Api.CreateInstanceArg(Constants.SortId.Default);
			Created("__test_product1", arg1);
			Created("__test_product2", arg2);
			GuiProduct p1 = gm.GetProduct(arg1.Handle), p2 = gm.GetProduct(arg2.Handle);
			Assert.NotNull(p1);
			Assert.Same(p1, arg1.Handle.Product);
			Assert.Same(p2, gm.GetProduct("__test_product2"));
			Assert.Same(p2, gm.GetProduct<GuiProduct>());

			gm.DestroyProduct(arg2.Handle);
			Assert.Same(p2, gm.GetProduct(arg2.Handle));
			GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_Update);
			Assert.Null(gm.GetProduct(arg2.Handle));
			Assert.Null(gm.GetProduct("__test_product2"));
			Assert.NotNull(gm.GetProduct<GuiProduct>());

			// A handle whose product is made later in the frame: its destroy runs only at LateUpdateEnd.
			var arg3 = new Ixrelin.Gui.Api.CreateInstanceArg(Constants.SortId.Default);
			arg3.Handle = new Ixrelin.Gui.Api.GuiHandle();
			gm.DestroyProduct(arg3.Handle);
			Created("__test_product3", arg3);
			GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_Update);
			Assert.NotNull(gm.GetProduct(arg3.Handle));
			GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_LateUpdateEnd);
			Assert.Null(gm.GetProduct(arg3.Handle));

			// The type entry goes only with the last product of that type.
			gm.DestroyProduct(arg1.Handle);
			GameCommandManager.Instance.execCommnad(GameCommandManager.GameCommandQueType.GameCommandQueType_Update);
			Assert.Null(gm.GetProduct<GuiProduct>());
		}

		// A menu request for the tab and mode already open finishes both sides at once and changes nothing.
		[Fact]
		public void RequestingTheOpenMenuFinishesAtOnce()
		{
			GuiManager gm = GuiManager.Instance;
			GuiManager.MenuMode mode = gm.menuMode;
			gm._OnZoneStatePrevMenuDestroyRequest(gm.ActiveTab, mode);
			Assert.True(gm.IsPrevMenuFinish);
			Assert.True(gm.IsNextMenuFinish);
			Assert.Equal(mode, gm.menuMode);
			// With the next menu already finished, creating it does nothing.
			gm._OnZoneStateCreateMenu();
			Assert.Equal(mode, gm.menuMode);
		}
	}
}
