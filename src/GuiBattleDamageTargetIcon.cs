/*
 * Shows or hides a small target-range icon depending on the ability target type: a single target
 * hides the object, while range and all each set their own sprite and activate it.
 */
using UnityEngine;
using Ixrelin.Battle;
using Ixrelin.Db;

/// <summary>
/// ガンビットなどで対象が単体ではない(レンジ攻撃・全体攻撃)の時に
/// 出てくる小アイコン.
/// </summary>
public class GuiBattleDamageTargetIcon : MonoBehaviour {
	public UISprite iconSprite;

	private Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE damageTarget;
	public Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE DamageTarget {
		get { return damageTarget; }
		set {
			damageTarget = value;
			switch (damageTarget) {
				// default shares the single-target case, so any unlisted target type also hides
				// the icon.
				default:
				case Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_SINGLE:
					gameObject.SetActive( false );
					break;
				case Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_RANGE:
					if (iconSprite != null) {
						iconSprite.spriteName = "icon_range02";
					}
					gameObject.SetActive( true );
					break;
				case Ixrelin.Db.Api.CARD_ABILITY_TARGET_TYPE.CARD_ABILITY_TARGET_TYPE_ALL:
					if (iconSprite != null) {
						iconSprite.spriteName = "icon_range01";
					}
					gameObject.SetActive( true );
					break;
			}
		}
	}
}
