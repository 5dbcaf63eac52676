/*
 * Draws the sprite as a simple fill over its whole texture by forcing the outer bounds to 0..1
 * before SimpleFill.
 */
using UnityEngine;

public class GuiFillTextureSprite : UISprite {
	
	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
		s_OuterL = 0;
		s_OuterT = 0;
		s_OuterR = 1;
		s_OuterB = 1;
        SimpleFill( verts, uvs, cols );
    }
}
