using System.Reflection;
using Ixrelin.ScriptApi;
using Xunit;

namespace Game.Tests.Runtime
{
	public class CSharpVmTests
	{
		[Fact]
		public void RunsScriptMethodsByClassAndMethodNameAndAnswersMinusOneOtherwise()
		{
			var vm = new CSharpVm();
			vm.Initialize();
			Assert.Equal(0, vm.execScript("Common", "GetRandom", new object[] { 1 }));
			Assert.Equal(-1, vm.execScript("NoSuchScript", "GetRandom", new object[] { 1 }));
			Assert.Equal(-1, vm.execScript("Common", "NoSuchMethod", null));
			// Overloaded names cannot be picked by name alone.
			Assert.Throws<AmbiguousMatchException>(() => vm.execScript("Common", "IsNumeric", new object[] { "1" }));
			// Registration is once per VM: a second Initialize finds the names taken.
			Assert.Throws<System.ArgumentException>(() => vm.Initialize());
		}
	}
}
