using System.Collections.Generic;

namespace Ixrelin.Debug.DebugMenu
{
	/// <summary>
	/// Debug menu page that keeps the camera sequences chosen on the field, newest first. The
	/// constructor publishes the most recently built instance through the static _i.
	/// </summary>
	public class CameraSequence
	{
		public LinkedList<string> sequenceHistory = new LinkedList<string>();

		public CameraSequence()
		{
			_i = this;
		}

		public static CameraSequence _i = null;
	}
}
