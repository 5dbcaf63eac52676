/*
 * Base actor whose create and release succeed by default; subclasses override them.
 */
using UnityEngine;

namespace Ixrelin.Scheduler
{
	public class ScheduleActor : ScriptableObject
	{
		public virtual bool Create()
		{
			return true;
		}
		public virtual bool Release()
		{
			return true;
		}
	}
}
