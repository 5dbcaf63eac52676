using System.Collections.Generic;

namespace Ixrelin.Debug.DebugMenu
{
	/// <summary>
	/// Debug menu page that keeps the action sequences played on the field. The constructor
	/// publishes the most recently built instance through the static _i.
	/// </summary>
	public class ActionSequence
	{
		public List<ActionSequenceParam> list = new List<ActionSequenceParam>();

		public ActionSequence()
		{
			_i = this;
		}

		public static ActionSequence _i = null;
	}
}
