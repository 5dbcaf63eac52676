/*
 * Extension helpers for Unity hierarchies. They provide a depth-first search by name, a reparent
 * that keeps the child's local position, rotation and scale instead of its world pose, and a layer
 * setter that recurses into every descendant.
 */
using UnityEngine;

using Ixrelin.ScriptApi;

//------------------------------------------------------------------------------
/// <summary>
/// 階層化されたヒエラルキーを再帰検索する
/// </summary>
/// <param name="self"></param>
/// <param name="name"></param>
/// <returns></returns>
public static class CustomTransform
{
    public static Transform FindDeep(this Transform self, string name)
    {
        Transform child = null;

        // Transform.Find only looks at direct children or an explicit path, so deeper levels are
        // reached by the recursion below.
        child = self.Find(name);

        // 見つからないときは、配下の子供を再帰検索
        if (!child)
        {
            for (int i = 0; i < self.childCount; i++)
            {
                // The search is depth-first in child order, so when two descendants share a name,
                // the one under the earlier child wins.
                child = FindDeep(self.GetChild(i), name);
                if (child)
                {
                    break;
                }
            }
        }

        return child;
    }

    public static void SetParentLocalKeep(this Transform self, Transform parent)
    {
        Vector3 pos = self.localPosition;
        Quaternion rot = self.localRotation;
        Vector3 scl = self.localScale;

        // Assigning parent keeps the world pose by rewriting the local values; restoring the saved
        // locals afterwards makes the object keep its offset relative to the new parent instead.
        self.parent = parent;

        self.localPosition = pos;
        self.localRotation = rot;
        self.localScale = scl;
    }

    public static void SetLayerDeep(this GameObject self, int layer)
    {
        self.layer = layer;

        for (int i = 0; i < self.transform.childCount; i++)
        {
            SetLayerDeep(self.transform.GetChild(i).gameObject, layer);
        }
    }
}
