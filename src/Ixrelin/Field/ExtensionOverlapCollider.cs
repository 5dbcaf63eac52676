/*
 * Forwards trigger contacts on this object to the Character set by ExtensionModel.Init, both on
 * entry and on every stay frame; nothing is forwarded while no Character is set or while it is
 * disabled.
 */
using UnityEngine;

namespace Ixrelin.Field
{
	public class ExtensionOverlapCollider : MonoBehaviour {
		private Character m_chara = null;
		public Character Character
		{
			get
				{
					return m_chara;
				}
			set
				{
					m_chara = value;
				}
		}

		void OnTriggerEnter (Collider collider)
		{
			//	これだけだと拡張子から辿るプラットフォーム次第でaccessorが変わったりして不便なので
			//	Additionalした際に親Characterを保持しておいて参照するようにしておいてはどうだろう？
			//	なお無ければ破棄ということで。
			if(m_chara && m_chara.enabled ) {
				m_chara.HitOverlap (gameObject, collider);
			}
		}
		void OnTriggerStay (Collider collider)
		{
			// Enter漏らし救済コード
				if(m_chara && m_chara.enabled) {
					m_chara.HitOverlap(gameObject,collider);
				}
		}
	}
}
