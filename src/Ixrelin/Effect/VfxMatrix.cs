using UnityEngine;

namespace Ixrelin.Effect
{
    /// <summary>
    /// Position, rotation and scale of an effect or a placed object, in its parent's space.
    /// </summary>
    [System.Serializable]
    public class VfxMatrix
    {
        public Vector3 m_vPos;
        public Quaternion m_Rotation;
        public Vector3 m_vScale;

        public VfxMatrix(Vector3 vPos, Quaternion rotation, Vector3 vScale)
        {
            m_vPos = vPos;
            m_Rotation = rotation;
            m_vScale = vScale;
        }

        /// <summary>
        /// Takes the local position, rotation and scale of the transform.
        /// </summary>
        public VfxMatrix(Transform transform)
        {
            m_vPos = transform.localPosition;
            m_Rotation = transform.localRotation;
            m_vScale = transform.localScale;
        }

        /// <summary>
        /// Gives the transform this matrix as its local position, rotation and scale.
        /// </summary>
        public void Get(Transform transform)
        {
            transform.localPosition = m_vPos;
            transform.localRotation = m_Rotation;
            transform.localScale = m_vScale;
        }
    }
}
