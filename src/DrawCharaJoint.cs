/*
 * Finds the child transform named "root" when the component wakes and keeps it.
 */
using UnityEngine;

public class DrawCharaJoint : MonoBehaviour {
	#region joint
	private Transform m_rootTransform;
	#endregion

	public float	lineLength	= 0.01f;
	void Awake(){
		m_rootTransform = gameObject.transform.Find("root");
	}
}
