/*
 * Spawns a copy of the linked prefab as a child of this object when it starts, in edit mode as
 * well as play mode. A static call destroys a scene object found by a fixed name.
 */
namespace Ixrelin.Field {
using UnityEngine;

[ExecuteInEditMode]
public class GameObjectLinker : MonoBehaviour
{
    public GameObject linker;

    public static string s_ClonePrefabName = "_clone_prefab";

    private GameObject instance;

    public static void CleanUp()
    {
        var cloneObj = GameObject.Find(s_ClonePrefabName);
        if (cloneObj)
        {
            GameObject.DestroyImmediate(cloneObj);
        }
    }

    void Start()
    {
        instance = (GameObject)Instantiate(linker);
        instance.name = linker.name;
        instance.transform.parent = gameObject.transform;
        // Parenting keeps the copy's world pose, so these resets place it exactly on this object.
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;    
    }
}
}
