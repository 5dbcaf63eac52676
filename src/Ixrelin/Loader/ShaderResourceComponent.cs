/*
 * Holds an Inspector-assigned shader array, with no lookup or initialization logic.
 */
using UnityEngine;


namespace Ixrelin.Loader
{
    public class ShaderResourceComponent : MonoBehaviour
    {
        public Shader[] shaderData;
    }
}
