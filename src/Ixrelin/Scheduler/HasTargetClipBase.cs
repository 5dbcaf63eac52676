/*
 * Base for clips that point at other clips; the target list starts empty.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public abstract class HasTargetClipBase : ClipBase
	{
		public ClipBase[] TargetClips = new ClipBase[0];
	}
}
