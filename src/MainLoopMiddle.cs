/*
 * Forwards Update and LateUpdate to MainLoop's middle hooks when an instance exists.
 */
using UnityEngine;

public class MainLoopMiddle : MonoBehaviour
{
	void Update()
	{
		if(MainLoop.Instance != null){MainLoop.Instance.UpdateMiddle();}
	}

	void LateUpdate()
	{
		if(MainLoop.Instance != null){MainLoop.Instance.LateUpdateMiddle();}
	}
}
