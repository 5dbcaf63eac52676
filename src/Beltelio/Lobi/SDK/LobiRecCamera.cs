#if UNITY_EDITOR
#elif NETFX_CORE
#else
using UnityEngine;

namespace Beltelio.Lobi.SDK {
public class LobiRecCamera : MonoBehaviour{
	void OnPreRender()
	{
		LobiRec.CameraPreRender();
	}
}
}
#endif
