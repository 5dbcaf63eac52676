using Ixrelin.Debug;
using UnityEngine;

namespace Ixrelin.Debug
{
	/// <summary>
	/// Holds an update frequency and a frame-rate value whose setter only this class and subclasses
	/// can use.
	/// </summary>
	public class MemoryDebug : MonoBehaviour
	{
		public float Frequency = 0.5f; // updates per second
		public int FramePerSecond { get; protected set; }
	}
}
