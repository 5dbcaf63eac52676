using UnityEngine;

/// <summary>
/// Pan gesture component of the field menu. The field menu only keeps a reference to it.
/// </summary>
public class GuiGesturePan : MonoBehaviour
{
}
