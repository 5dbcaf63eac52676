/*
 * Holds a master play speed in the 0 to 1 range; Start and Update are empty.
 */
using UnityEngine;

public class VfxManager : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float m_MasterPlaySpeed = 1.0f;

    void Start()
    {
    }

    void Update()
    {
    }
};
