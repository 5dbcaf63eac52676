using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effect material component. Every enabled one is listed; once a frame ResetProperty
/// records whether any of them needs the directional blur or the depth comparison pass, which
/// the cameras then ask for.
/// </summary>
[ExecuteInEditMode]
public class StandardEffect : MonoBehaviour
{
	/// <summary>
	/// The value is the rotation in degrees.
	/// </summary>
	public enum TextureRotationType
	{
		Rotation0 = 0,
	}

	[SerializeField]
	private bool directionalBlurEnabled = false;

	[SerializeField]
	private bool depthComparisonEnabled = false;

	//--------------------------------------

	private static List<StandardEffect> s_container = new List<StandardEffect>();
	private static bool s_directionalBlurExisted = false;
	private static bool s_depthComparisonExisted = false;

	public static void ResetProperty()
	{
		s_directionalBlurExisted = s_container.Exists(target => target.directionalBlurEnabled);
		s_depthComparisonExisted = s_container.Exists(target => target.depthComparisonEnabled);
	}

	public static bool IsDirectionalBlurExisted()
	{
		return s_directionalBlurExisted;
	}

	public static bool IsDepthComparisonExisted()
	{
		return s_depthComparisonExisted;
	}

	//--------------------------------------
	// UnityEngine

	public void OnEnable()
	{
		s_container.Add(this);
	}

	public void OnDisable()
	{
		s_container.Remove(this);
	}

	//--------------------------------------

	/// <summary>
	/// Draws this effect's material in the given queue.
	/// </summary>
	public void SetRenderQueue(int renderQueue)
	{
		Renderer target = GetComponent<Renderer>();
		if (target != null && target.material != null)
		{
			target.material.renderQueue = renderQueue;
		}
	}
}
