/*
 * Forwards Update and LateUpdate to MainLoop's end hooks when an instance exists.
 */
using UnityEngine;

public class MainLoopEnd : MonoBehaviour
{
	void Update()
	{
		if(MainLoop.Instance != null){MainLoop.Instance.UpdateEnd();}
	}
	
	void LateUpdate()
	{
		if(MainLoop.Instance != null){MainLoop.Instance.LateUpdateEnd();}
	}
}
