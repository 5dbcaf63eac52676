/*
 * Declares an empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace Ixrelin.Renderer
{
  public class CameraManagerInterface : MonoBehaviour
  {
  }
}
