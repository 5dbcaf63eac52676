/*
 * Scene component pairing a rail's camera parameter track with its path nodes, read by
 * RailCameraController when it builds the rail camera.
 */
using Ixrelin.Scheduler;
using UnityEngine;

namespace Ixrelin.Field {
	public class RailCameraDataSet : MonoBehaviour {
		public Ixrelin.Scheduler.CutSceneCameraParameter RailParam;
		public RailCameraPathNode[] RailPathNodes;
	}
}
