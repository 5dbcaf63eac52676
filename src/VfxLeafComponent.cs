/*
 * Inspector data listing extra effects for VfxEffectComponent.Init to spawn. Each entry names a
 * pack, a prefab, a bind element and an initial matrix.
 */
using UnityEngine;
using Ixrelin.Effect;

public class VfxLeafComponent : MonoBehaviour
{
    [System.Serializable()]
    public class EffectInfo
    {
        public GameObject m_Prefab = null; //! Prefab

        public string m_strPackName = string.Empty;	//! エフェクトのパック名

        public string m_strBindElement = string.Empty; //!< キャラにアタッチメントする際のエレメント指定

        /// <summary>
        /// Init replaces a zero scale or an all-zero rotation here with one and identity.
        /// </summary>
        public VfxMatrix m_Matrix = new VfxMatrix(Vector3.zero, Quaternion.identity, Vector3.one); // エフェクトの初期値
    };
    public GameObject m_TestBindActor = null;//!< テスト検証用

    public EffectInfo[] m_EffectList = null; // 葉エフェクトの設定変更点
};
