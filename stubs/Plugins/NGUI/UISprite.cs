// Stand-in for the NGUI UI library (the project's modified copy): UISprite, a widget showing a
// sprite of an atlas. Keeps atlas, sprite name and fill amount; the geometry helpers used by the
// project's sprite subclasses fill buffers but nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	[SerializeField] float mFillAmount = 1f;

	protected UISpriteData mSprite;

	/// <summary>Project addition: the outer UV rectangle (left, top, right, bottom) used by OnFill.</summary>
	public static float s_OuterL = 0f;
	public static float s_OuterT = 0f;
	public static float s_OuterR = 1f;
	public static float s_OuterB = 1f;

	/// <summary>Project addition: the rectangle set by CalculateDimensions (left, bottom, right, top).</summary>
	protected float mDimensionX;
	protected float mDimensionY;
	protected float mDimensionZ;
	protected float mDimensionW;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas == value) return;
			mAtlas = value;
			mSprite = null;
			MarkAsChanged();
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName == value) return;
			mSpriteName = value;
			mSprite = null;
			MarkAsChanged();
		}
	}

	/// <summary>How much of the sprite is shown, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount == v) return;
			mFillAmount = v;
			MarkAsChanged();
		}
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
	}

	/// <summary>The sprite's data in the atlas, or null when the atlas lacks it.</summary>
	public UISpriteData GetAtlasSprite()
	{
		if (mSprite == null && mAtlas != null) mSprite = mAtlas.GetSprite(mSpriteName);
		return mSprite;
	}

	/// <summary>Project addition: copies the drawing rectangle into mDimensionX..W.</summary>
	protected void CalculateDimensions()
	{
		Vector4 d = drawingDimensions;
		mDimensionX = d.x;
		mDimensionY = d.y;
		mDimensionZ = d.z;
		mDimensionW = d.w;
	}

	/// <summary>One quad over the rectangle with the s_Outer UVs and the widget colour.</summary>
	protected void SimpleFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		CalculateDimensions();
		Color c = color;
		c.a = finalAlpha;
		Color32 col = (mAtlas != null && mAtlas.premultipliedAlpha) ? NGUITools.ApplyPMA(c) : c;

		verts.Add(new Vector3(mDimensionX, mDimensionY));
		verts.Add(new Vector3(mDimensionX, mDimensionW));
		verts.Add(new Vector3(mDimensionZ, mDimensionW));
		verts.Add(new Vector3(mDimensionZ, mDimensionY));

		uvs.Add(new Vector2(s_OuterL, s_OuterT));
		uvs.Add(new Vector2(s_OuterL, s_OuterB));
		uvs.Add(new Vector2(s_OuterR, s_OuterB));
		uvs.Add(new Vector2(s_OuterR, s_OuterT));

		cols.Add(col, 4);
	}
}
