/*
 * Sizes the attached UISprite to the screen size from Ixrelin.Gui.Util.GetScreenSize once, at
 * Start, rounding each axis to whole pixels.
 */
using UnityEngine;
using Ixrelin.Gui;

/// <summary>
/// 画面サイズを自動設定します。UI解像度設定で決定した
/// サイズを元に、リサイズします。
/// 
/// </summary>
public class GuiSetScreenSize : MonoBehaviour 
{
	private UISprite m_Sprite;
	// Use this for initialization
	void Start () {
		m_Sprite = this.gameObject.GetComponent<UISprite>();
		if( m_Sprite == null ){
			return;
		}

		Vector2 setSize = Ixrelin.Gui.Util.GetScreenSize();
		m_Sprite.width = Mathf.RoundToInt(setSize.x);
		m_Sprite.height = Mathf.RoundToInt(setSize.y);
	}
}
