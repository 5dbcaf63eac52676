using Ixrelin.Effect;
using Ixrelin.Gui;
using UnityEngine;

/// <summary> ナビゲーションマップ用のスプライト </summary>
public class GuiNavigationMapSprite : GuiFillTextureSprite
{
}
