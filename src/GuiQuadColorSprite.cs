/*
 * Draws an NGUI sprite as a single quad whose four corners each carry their own tint, multiplied
 * with the widget's color. The corner colors are serialized and default to white. Every setter
 * stores new colors and sets mGeometryChanged so that NGUI refills the geometry. OnFill then emits
 * four vertices, UVs and colors in matching order.
 */
using UnityEngine;

public class GuiQuadColorSprite : UISprite {
    /// <summary>
    /// 指定なしの場合は白を表示する。指定の頂点カラーと掛けて最終的なカラーを出力する。
    /// </summary>

    [SerializeField]
    private Color m_LeftTop = Color.white; /// 左上
    [SerializeField]
    private Color m_RightTop = Color.white; /// 右上
    [SerializeField]
    private Color m_LeftBottom = Color.white; /// 左下
    [SerializeField]
    private Color m_RightBottom = Color.white; /// 右下

    //=====================================================
    // 各カラー値へのアクセサ
    public Color LeftTop {
        get { return m_LeftTop; }
    }

    public Color RightTop {
        get { return m_RightTop; }
    }
    
    public Color LeftBottom {
        get{ return m_LeftBottom; }
    }
    
    public Color RightBottom {
        get{ return m_RightBottom; }
    }
    //=====================================================

    public void SetColor(){
        // Resetting all corners to white leaves only the widget color and alpha in effect.
        this.m_LeftTop = Color.white;
        this.m_RightTop = Color.white;
        this.m_LeftBottom = Color.white;
        this.m_RightBottom = Color.white;
        this.mGeometryChanged = true;
    }
    
    public void SetColor( Color color ){
        this.m_LeftTop = color;
        this.m_RightTop = color;
        this.m_LeftBottom = color;
        this.m_RightBottom = color;
        this.mGeometryChanged = true;
    }
    
    public void SetLeftTopColor( Color color ){
        this.m_LeftTop = color;
        this.mGeometryChanged = true;
    }
    
    public void SetRightTopColor( Color color ){
        this.m_RightTop = color;
        this.mGeometryChanged = true;
    }
    
    public void SetLeftBottomColor( Color color ){
        this.m_LeftBottom = color;
        this.mGeometryChanged = true;
    }
    
    public void SetRightBottomColor( Color color ){
        this.m_RightBottom = color;
        this.mGeometryChanged = true;
    }
        
    public void SetColor( Color leftTopColor ,Color rightTopColor ,Color leftBottomColor, Color rightBottomColor ){
        this.m_LeftTop = leftTopColor;
        this.m_RightTop = rightTopColor;
        this.m_LeftBottom = leftBottomColor;
        this.m_RightBottom = rightBottomColor;
        this.mGeometryChanged = true;
    }


    /// <summary>
    /// Fill the geometry's buffers.
    /// </summary>

	public override void OnFill( BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Texture tex = material.mainTexture;
		// Converts pixels to UV units. For example, a 512-pixel-wide texture gives a step of
		// 1/512.
		float texelSizeX = 1f / (float)tex.width;
		float texelSizeY = 1f / (float)tex.height;

        // Maps the sprite's pixel rect to UVs with V flipped. For a sprite at y = 0, 64 pixels
        // high, in a 256-pixel texture, s_OuterT = 1 - 64/256 = 0.75 and s_OuterB = 1.
        s_OuterL = mSprite.x * texelSizeX;
        s_OuterT = 1f - (mSprite.y + mSprite.height) * texelSizeY;
        s_OuterR = (mSprite.x + mSprite.width) * texelSizeX;
        s_OuterB = (1f - mSprite.y * texelSizeY);


        Color c = color;
        // finalAlpha replaces the widget color's own alpha before tinting.
        c.a = finalAlpha;

        // Colors multiply per channel, so a white corner keeps the widget color. For example, (1,
        // 0.5, 0.5) times (0.5, 1, 1) gives (0.5, 0.5, 0.5).
        Color32 leftBottom = c * this.m_LeftBottom;
        Color32 leftTop = c * this.m_LeftTop;
        Color32 rightTop = c * this.m_RightTop;
        Color32 rightBottom = c * this.m_RightBottom;

        // Updates the mDimension bounds that the vertices below are built from.
        CalculateDimensions();

        // The vertices run left-bottom, left-top, right-top, right-bottom. The UV and color lists
        // follow the same order, so the nth entry of each belongs to the same corner.
        verts.Add( new Vector3( mDimensionX , mDimensionY) );
        verts.Add( new Vector3( mDimensionX , mDimensionW) );
        verts.Add( new Vector3( mDimensionZ , mDimensionW) );
        verts.Add( new Vector3( mDimensionZ , mDimensionY) );

        uvs.Add( new Vector2( s_OuterL, s_OuterT ) );
        uvs.Add( new Vector2( s_OuterL, s_OuterB ) );
        uvs.Add( new Vector2( s_OuterR, s_OuterB ) );
        uvs.Add( new Vector2( s_OuterR, s_OuterT ) );

        cols.Add(leftBottom);
        cols.Add(leftTop);
        cols.Add(rightTop);
        cols.Add(rightBottom);
	}
}
