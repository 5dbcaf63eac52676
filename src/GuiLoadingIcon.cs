/*
 * Shows an animated loading icon. Init places and scales the object relative to screen size and
 * can shift every sprite's depth. It then collects the named sprites, the label and the show/hide
 * tweens through GuiInit. Each frame, OnUpdateProduct passes those references and the elapsed time
 * to GuiUpdate. GuiUpdate spins two rings half a turn apart, pulses the mark and text, and fades
 * them with the show and hide tweens. Both static methods take all state as parameters, so any
 * caller holding such fields can drive the same animation.
 */
using UnityEngine;
using System.Collections.Generic;

using Ixrelin.Common;
using Ixrelin.Gui;
using Api = Ixrelin.Gui.Api;

public class GuiLoadingIcon : GuiProduct
{
	#region 型/定数
	
	public enum Skin
	{
		BlueCircle  =  0,
		WhiteCircle =  1,
	};
	
	public class Param
	{
		public Skin						m_Skin		= Skin.BlueCircle;
		/// <summary>
		/// A fraction of screen size: (0.5, 0) puts the icon half a screen width right of its
		/// parent origin.
		/// </summary>
		public Vector2					m_Pos		= new Vector2( 0.0f,  0.0f );
		public Vector2					m_Scale		= new Vector2( 1.0f,  1.0f );
		/// <summary>
		/// Added to every child sprite's depth in Init; zero leaves depths unchanged.
		/// </summary>
		public int						m_depth		= 0;
		public Constants.SortId			m_SortId	= Constants.SortId.NowLoading;
		
		public	Param( Vector2 Pos, Vector2 Scale, Skin skin = Skin.BlueCircle, Constants.SortId sortId = Constants.SortId.NowLoading, int depth = 0)
		{
			m_Skin		= skin;
			m_SortId	= sortId;
			m_Pos		= Pos;
			m_Scale		= Scale;
			m_depth	= depth;
		}
	}
	
	// 生成要求
	public class CreateInstanceArg : Api.CreateInstanceArg
	{
		public Param	m_Param;
		
		public CreateInstanceArg( Param param ) : base( param.m_SortId, null, null )
		{
			m_Param	= param;
		}
	}
	#endregion
	
	#region 変数

	// １画面内に配置する各スプライトへの参照群
	List<UISprite>   _allSprites;
	// 各スプライトのα値
	List<float>		_allSpriteBaseAlphas;

	// １画面内に配置する各スプライトへの参照群
	List<UILabel>    _allLabels;
	
	UISprite     _circle1Sprite;             // 回転スプライト：アイコンリング
	UISprite     _circle2Sprite;             // 回転スプライト：アイコンリング
	UISprite     _markSprite;                // 固定スプライト：アイコン本体（転送中マーク）
	UILabel      _textLabel;                 // ラベルテキスト
	TweenAlpha   _show;
	TweenAlpha   _hide;
	/// <summary>
	/// Set once a hide tween is seen enabled and never cleared, so afterwards the icon stays fully
	/// transparent even if that tween is disabled.
	/// </summary>
	bool         _calcHide;

	PreciseTime	_elapsedTime;                   // 経過時間
	
	
	/// <summary>
	/// Replaced by the argument's Param in Init.
	/// </summary>
	Param	m_Param						= new Param(new Vector2( 0.0f, 0.0f ), new Vector2( 1.0f, 1.0f ), Skin.BlueCircle, Constants.SortId.NowLoading );	

	#endregion
	
	#region 静的メソッド
	/// <summary>
	/// Scans every UISprite, UILabel and TweenAlpha under root. A name match fills an out
	/// reference, the last match wins, and names never matched stay null. Every sprite and label is
	/// also collected, including the matched ones.
	/// </summary>
	public static void GuiInit( 
		  GameObject root
		, out UISprite circle1
		, out UISprite circle2
		, out UISprite mark
		, out UILabel text
		, out TweenAlpha show
		, out TweenAlpha hide
		, out List<UISprite> allSprites
		, out List<UILabel> allLabels
		, out List<float> allSpriteBaseAlphas
		, string circle1Name
		, string circle2Name
		, string markName
		, string textName
		)
	{
		allSpriteBaseAlphas = new List<float>();
		allSprites = new List<UISprite>();
		allLabels  = new List<UILabel>();
		
		circle1 = null;
		circle2 = null;
		mark    = null;
		text    = null;
		show    = null;
		hide    = null;

		UISprite[] sprites = root.transform.GetComponentsInChildren<UISprite>();
		UILabel[]  labels  = root.transform.GetComponentsInChildren<UILabel>();

		for ( int i = 0; i < sprites.Length; i++ )
		{
			if ( sprites[i].name == circle1Name )
			{
				circle1 = sprites[i];
			}
			else if ( sprites[i].name == circle2Name )
			{
				circle2 = sprites[i];
			}
			else if ( sprites[i].name == markName )
			{
				mark = sprites[i];
			}
			
			allSprites.Add(sprites[i]);
			// Base alphas are read now and indexed in step with allSprites, so GuiUpdate scales
			// each sprite from its original alpha rather than its current one.
			allSpriteBaseAlphas.Add( sprites[i].alpha );
		}

		for( int i = 0; i < labels.Length; i++ )
		{
			if ( labels[i].name == textName )
			{
				text = labels[i];
			}

			allLabels.Add(labels[i]);
		}
		
		TweenAlpha[] alphas = root.transform.GetComponentsInChildren<TweenAlpha>();
		for( int i = 0; i < alphas.Length; i++ )
		{
			// Tweens are told apart by m_GuiAction; a tween with any other action is ignored.
			if( alphas[i].m_GuiAction == Constants.Action.Show )
			{
				show = alphas[i];
			}
			else if( alphas[i].m_GuiAction == Constants.Action.Hide )
			{
				hide = alphas[i];
			}
		}
	}

	// アニメーション
	public static void GuiUpdate( 
		  UISprite					circle1
		, UISprite					circle2
		, UISprite					mark
		, UILabel					text
		, TweenAlpha				show
		, TweenAlpha				hide
		, ref bool					calcHide
		, PreciseTime				elapsedTime
		, List<UISprite>			allSprites
		, List<float>				allSpriteBaseAlphas
		, List<UILabel>				allLabels
	)
	{
		// Pulse between 0 and 1 with a two-second period: at 0.5 s it is 1, at 1.5 s it is 0.
		float normIcon = Mathf.Sin( elapsedTime.GetSecond() * Mathf.PI) * 0.5f + 0.5f;

		// ハイドに必要な状態値には必ず初期値を設定しておく事
		float iconFactor   = 1.0F;
		float labelFactor  = 1.0F;
		// While showing, only the rings, mark and text follow the tween; labelFactor stays 1, so
		// the other sprites and labels keep their alpha.
		if( show != null && show.enabled )
		{
			iconFactor = show.tweenFactor;
		}
		// Hide takes priority over show and fades every part: at a hide tweenFactor of 0.25 both
		// factors are 0.75.
		if( hide != null && hide.enabled )
		{
			calcHide = true;
			iconFactor  = 1.0F - hide.tweenFactor;
			labelFactor = iconFactor;
		}
		else if( calcHide )
		{
			iconFactor  = 0.0F;
			labelFactor = iconFactor;
		}
		
		// hide状態なら全体のラベルやマスク類を一気に更新
		if( labelFactor < 1.0F )
		{
			// Each sprite is scaled from its base alpha, e.g. base 0.8 at factor 0.5 gives 0.4,
			// while labels take the factor itself; the rings, mark and text are set again below.
			for( int i = 0; i < allSprites.Count; i++ )
			{
				allSprites[i].alpha = labelFactor * allSpriteBaseAlphas[i];
			}
			for( int i = 0; i < allLabels.Count; i++ )
			{
				allLabels[i].alpha = labelFactor;
			}
		}

		
		// 外側アイコン回転
		if ( circle1 != null )
		{
			// One full clockwise turn per second (negative z angle); the second ring turns at the
			// same rate, offset by 180 degrees.
			circle1.gameObject.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, elapsedTime.GetSecond() * -360f));
			circle1.alpha = iconFactor;
		
		}

		// 内側アイコン回転
		if ( circle2 != null )
		{
			circle2.gameObject.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, elapsedTime.GetSecond() * -360f + 180f));
			circle2.alpha = iconFactor;
			
		}
		
		// 中央のマークを点滅
		if( mark != null )
		{
			mark.alpha = normIcon * iconFactor;
		}
		
		// 下のテキストを点滅
		if( text != null )
		{
			text.alpha = normIcon * iconFactor;
		}
	}

	#endregion
	
	#region GuiProduct::継承メンバ
	public override void Init( Api.CreateInstanceArg tag )
	{
		CreateInstanceArg arg	= (CreateInstanceArg)tag;
		base.Init( arg );
		
		Util.SetText( Util.GetComponent<UILabel>( gameObject, "Label_Text" ), Util.GetGuiText("$sys_mes_03") );
		// Pos is scaled by the screen size here, so the stored Param keeps fractions and not
		// pixels.
		transform.localPosition = new Vector3( Util.GetScreenSize().x * arg.m_Param.m_Pos.x,  Util.GetScreenSize().y * arg.m_Param.m_Pos.y,  0f );
		transform.localScale    = new Vector3( arg.m_Param.m_Scale.x,  arg.m_Param.m_Scale.y,  1f );
		
		m_Param					= arg.m_Param;
		
		// Every sprite gets the same offset, so their relative order is kept; GuiInit afterwards
		// reads only names and alphas.
		var sprites = transform.GetComponentsInChildren<UISprite>(); 
		if( m_Param.m_depth != 0)
		{
			for( int i = 0 ; i < sprites.Length; ++i )
			{
				sprites[i].depth = sprites[i].depth + m_Param.m_depth;
			}
		}
		
		GuiLoadingIcon.GuiInit(
			  this.gameObject
			, out _circle1Sprite
			, out _circle2Sprite
			, out _markSprite
			, out _textLabel
			, out _show
			, out _hide
			, out _allSprites
			, out _allLabels
			, out _allSpriteBaseAlphas
			, "Sprite_circle1"
			, "Sprite_circle2"
			, "Sprite_Mark"
			, "Label_Text"
			);

	}
	
	protected override void OnStartProduct()
	{
		m_bHideDestroy = true;
		
		base.OnStartProduct();
	}
	
	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		
		// GuiUpdate receives the time before this frame's delta is added, so the first frame draws
		// at elapsed time zero.
		Ixrelin.Common.PreciseTime preciseTime = Ixrelin.App.Api.GetPreciseTime();
		GuiUpdate(_circle1Sprite,_circle2Sprite,_markSprite,_textLabel,_show,_hide,ref _calcHide,_elapsedTime,_allSprites,_allSpriteBaseAlphas,_allLabels);
		_elapsedTime += preciseTime;
	}
	#endregion
	
	#region GuiLoadingIcon::Virtual関数
	#endregion
	
	#region GuiLoadingIcon::メンバ関数
	#endregion

	#region オーバーライド可能なイベントハンドラ
	#endregion
}
