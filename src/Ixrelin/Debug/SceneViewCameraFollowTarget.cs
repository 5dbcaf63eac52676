using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
namespace Ixrelin.Debug
{
	[ExecuteInEditMode]
	public class SceneViewCameraFollowTarget : MonoBehaviour
	{
		public Transform followTarget;
		public float distance = 0.1f;
		public bool fixDistance = false;
		public Vector3 offsetPosition = new Vector3();
		public Vector3 offsetRotation = new Vector3();
		
		public enum UpVectorSpece
		{
			World,
			Target,
		}
		public UpVectorSpece upVectorSpace = UpVectorSpece.World;
		
		public Vector3 upVector = Vector3.up;

		void LateUpdate()
		{
		}
	}
}
