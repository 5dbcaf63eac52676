/*
 * Finds the child transform named "root" when the component wakes and keeps it.
 */
using UnityEngine;

public class DrawCharaJointName : MonoBehaviour {
	#region joint
	private Transform m_rootTransform;
	#endregion

	void Awake(){
		m_rootTransform = gameObject.transform.Find("root");
	}
}
