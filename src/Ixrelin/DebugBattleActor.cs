/*
 * Empty MonoBehaviour for a debug battle actor.
 */
using UnityEngine;
using Ixrelin.Battle;

namespace Ixrelin
{
	namespace Debug
	{
		public class DebugBattleActor : MonoBehaviour
		{
		}
	}
}
