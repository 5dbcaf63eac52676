// Stand-in for the Unity engine: see README.md.
namespace UnityEngine
{
}
