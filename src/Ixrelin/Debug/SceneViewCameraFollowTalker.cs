using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
namespace Ixrelin.Debug
{
	[ExecuteInEditMode]
	public class SceneViewCameraFollowTalker : MonoBehaviour
	{
		public Transform followTarget;
		public float distance = 0.15f;
		public bool fixDistance = true;
		public Vector3 offsetPosition = new Vector3(-0.05f,0,0);
		public Vector3 offsetRotation = new Vector3(-90,0,0);
		
		public enum UpVectorSpece
		{
			World,
			Target,
		}
		public UpVectorSpece upVectorSpace = UpVectorSpece.Target;
		
		public Vector3 upVector = Vector3.left;

		void LateUpdate()
		{
		}
	}
}
