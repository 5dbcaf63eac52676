/*
 * Runs the world-map menu as a state machine that OnUpdateProduct steps once per frame through
 * m_Status: it loads the earth model and map set and picks background music, then groups the
 * region sheet records into buttons, pins markers and link splines on the globe, reveals newly
 * opened regions, and finally shows a detail panel that leads to a region change request.
 * OnLateUpdateProduct turns pinch, drag and fling input into camera moves around the globe and
 * keeps each button group over its marker. Click and popup callbacks act only when m_Status holds
 * the state they expect, and most of them just set the next state. OnHide moves any state to
 * WaitHide, which tears everything down and ends in End once the unload and sync tasks finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixrelin.App;
using Ixrelin.Field;
using Ixrelin.Gui;
using Ixrelin.Network;
using Ixrelin.Renderer;
using Ixrelin.DataSheet;
using App = Ixrelin.App;
using Field = Ixrelin.Field;
using Gui = Ixrelin.Gui;
using DataSheet = Ixrelin.DataSheet;
using Loader = Ixrelin.Loader;
using Effect = Ixrelin.Effect;
using Db = Ixrelin.Db;
using Sound = Ixrelin.Sound;
using Zone = Ixrelin.Zone;
using CameraManager = Ixrelin.Renderer.CameraManager;

/// ワールドマップに関するクラス
public class GuiWorldMap : GuiProduct {
	/// とりあえずハードコード　マジックナンバー
	/// Createした画像サイズがCameraによってかわるので、適当につじつまあわせただけです
	/// ベース解像度さえフィットすれば、どの端末でもボタンは正しい位置に配置されます
	const float BUTTON_WIDTH_SCALE    = 0.12f;
	/// <summary>
	/// Button height as a fraction of the cached screen height. OnLateUpdateProduct passes it to
	/// SetTransformGuiPos together with BUTTON_WIDTH_SCALE.
	/// </summary>
	const float BUTTON_HEIGHT_SCALE   = 0.05f;

	/// <summary>
	/// Extra height added for each region slot after the first. A group with guiRegionCount 3 gets
	/// 0.05 + 2 * 0.025 = 0.10 of the screen height.
	/// </summary>
	const float BUTTON_BROTHER_REGION_HEIGHT_SCALE   = 0.025f;

	/// <summary>
	/// The camera is created, looked up and removed by this name, so all three calls must use the
	/// same string.
	/// </summary>
	const string c_WorldMapCameraName = "WorldMapCamera";
	/// <summary>
	/// Term key for a common world-map track. A lookup result equal to this key is treated as
	/// meaning no common track is set, and the theme-song list is used instead.
	/// </summary>
	const string c_WorldMapBgmId = "worldMapBgm";
	/// <summary>
	/// One spec id drives the earth through its whole life: loader request, instance creation, the
	/// lookup in WaitShow, the effect resource for every marker, and removal and unload in
	/// WaitHide. Changing it in one place only would break the later steps.
	/// </summary>
	const string c_EarthSpec = "fa9001";
	/// <summary>
	/// Seconds over which fling inertia decays to zero after the finger is lifted. It is also the
	/// value m_LeftTimer restarts from on every drag frame.
	/// </summary>
	const float c_stopTime = 4.0f;
	/// <summary>
	/// Upper limit, in degrees, on the per-frame drag rotation that feeds fling inertia. Larger
	/// frame-to-frame angles are scaled down to this before being turned into a speed.
	/// </summary>
	const float c_MaxAngularSpeed = 4.0f;

	// 演出用の時間
	readonly float m_OpenTimeEnd = 2.000f;
	/// <summary>
	/// Pause between marker effect creations in WaitShow. m_OpenTimer starts at this value, so the
	/// first marker is created on the first frame with a positive delta, and each later one waits
	/// another 0.02 s.
	/// </summary>
	readonly float m_MarkerTimeEnd = 0.020f;

	/// <summary>
	/// 現在の状態
	/// </summary>
	public Status WorldMapStatus {
		get { return m_Status; }
	}

	private string _SelectRegionName {
		get {
			// Builds the region key from the selected number using four-digit zero padding. 12
			// gives "region0012", and the unset value -1 gives "region-0001".
			return "region" + m_SelectRegion.ToString("D4");
		}
	}

	// public : MonoBehaviour 
	//--------------------------------------------------------------------------
	// フレームワーク
	//======================================================================
	/// <summary>
	/// マウス入力が有効な画面範囲かどうか
	/// </summary>
	/// <param name="position">入力位置(GetScreenPosition(GetMousePosition())で取得)</param>
	/// <returns></returns>
	bool IsMouseInner(Vector2 position) {
		// True only when both viewport coordinates are numbers inside the closed range 0 to 1. For
		// example (1.0, 0.5) counts as inside and (1.01, 0.5) does not.
		return !float.IsNaN(position.x) && !float.IsNaN(position.y) &&
			position.x >= 0.0f && position.y >= 0.0f &&
			position.x <= 1.0f && position.y <= 1.0f;
	}

	bool IsMouseSense(MouseButton mouseButton) {
		// Requires an exact match for all three buttons: each one must be held if and only if its
		// flag is set. So Left with both left and right held gives false, and None gives true only
		// when no button is held.
		return ((((mouseButton & MouseButton.Left  ) != 0) == Input.GetMouseButton(0)) &&
				(((mouseButton & MouseButton.Right ) != 0) == Input.GetMouseButton(1)) &&
				(((mouseButton & MouseButton.Middle) != 0) == Input.GetMouseButton(2)));
	}

	bool IsKeySense(CompanionKey companionKey) {
		// Each modifier group compares its flag against the left key and the right key and accepts
		// either match. With Control set, holding either Ctrl key passes; with Control clear, the
		// group passes unless both Ctrl keys are held. All three groups must pass.
		return ((((companionKey & CompanionKey.Alt    ) != 0) == Input.GetKey(KeyCode.LeftAlt     )) ||
				(((companionKey & CompanionKey.Alt    ) != 0) == Input.GetKey(KeyCode.RightAlt    )))
			&& ((((companionKey & CompanionKey.Control) != 0) == Input.GetKey(KeyCode.LeftControl )) ||
				(((companionKey & CompanionKey.Control) != 0) == Input.GetKey(KeyCode.RightControl)))
			&& ((((companionKey & CompanionKey.Shift  ) != 0) == Input.GetKey(KeyCode.LeftShift   )) ||
				(((companionKey & CompanionKey.Shift  ) != 0) == Input.GetKey(KeyCode.RightShift  )));
	}

	//--------------------------------------------------------------------------
	// public static
	//======================================================================
	public static Color getButtonColor(Field.Api.RegionType type,bool bDetailMenu) {
		// Globe buttons use alpha 0.94 and the detail menu uses 1.0. Normal and any unlisted type
		// share the default blue, and CoopBattle is the only type with a different shade for each
		// context.
		float a = (bDetailMenu ? 1.0f : 0.94f);
		switch(type) {
		case Field.Api.RegionType.Normal:
		default:		return new Color(0.16f,0.39f,0.70f,a);
		case Field.Api.RegionType.Bonus:
		case Field.Api.RegionType.Tower:
		case Field.Api.RegionType.Special:
		case Field.Api.RegionType.Challenge:
						return new Color(0.43f,0.08f,0.08f,a);
		case Field.Api.RegionType.Hunt:	return new Color(0.43f,0.35f,0.12f,a);
		case Field.Api.RegionType.Daily:
						return new Color(0.5098039f,0.1960784f,0.8235294f,a);
		case Field.Api.RegionType.CoopBattle:
			return (bDetailMenu ? new Color(0.8627451f,0.5882353f,0.07843137f,a) :
									new Color(1.0f,0.5098039f,0.0f,a));
		}
	}
	public static Color getPressedColor(Field.Api.RegionType type,bool bDetailMenu) {
		// The pressed and hover tint is translucent (alpha 0.47) on the globe and opaque in the
		// detail menu. Each context has its own switch, and unlisted types fall back to the Normal
		// colour.
		float a = (bDetailMenu ? 1.0f : 0.47f);
		if (bDetailMenu) {
			switch(type) {
			case Field.Api.RegionType.Normal:
			default:		return new Color(0.16f,0.43f,0.70f,a);
			case Field.Api.RegionType.Bonus:
			case Field.Api.RegionType.Tower:
			case Field.Api.RegionType.Special:
			case Field.Api.RegionType.Challenge:
							return new Color(0.47f,0.08f,0.08f,a);
			case Field.Api.RegionType.Hunt:	return new Color(0.47f,0.39f,0.12f,a);
			case Field.Api.RegionType.Daily:
							return new Color(0.7058824f,0.3921569f,1.0f,a);
			case Field.Api.RegionType.CoopBattle:
							return new Color(1.0f,0.7450981f,0.0f,a);
			}
		} else {
			switch(type) {
			case Field.Api.RegionType.Normal:
			default:		return new Color(0.20f,0.55f,0.90f,a);
			case Field.Api.RegionType.Bonus:
			case Field.Api.RegionType.Tower:
			case Field.Api.RegionType.Special:
			case Field.Api.RegionType.Challenge:
							return new Color(0.82f,0.39f,0.39f,a);
			case Field.Api.RegionType.Hunt:	return new Color(0.70f,0.59f,0.24f,a);
			case Field.Api.RegionType.Daily:
							return new Color(0.7843137f,0.4705882f,0.8627451f,a);
			case Field.Api.RegionType.CoopBattle:
							return new Color(1.0f,0.5098039f,0.0f,a);
			}
		}
	}
	/// <summary>
	/// Opaque colour for panel, line and base sprites on region buttons and detail buttons. It
	/// matches the globe pressed tint for Normal, the red group and Hunt.
	/// </summary>
	public static Color getBackColor(Field.Api.RegionType type) {
		switch(type) {
		case Field.Api.RegionType.Normal:
		default:		return new Color(0.20f,0.55f,0.90f);
		case Field.Api.RegionType.Bonus:
		case Field.Api.RegionType.Tower:
		case Field.Api.RegionType.Special:
		case Field.Api.RegionType.Challenge:
						return new Color(0.82f,0.39f,0.39f);
		case Field.Api.RegionType.Hunt:	return new Color(0.70f,0.59f,0.24f);
		case Field.Api.RegionType.Daily:
						return new Color(0.8235294f,0.3921569f,0.9803922f);
		case Field.Api.RegionType.CoopBattle:
						return new Color(1.0f,0.5882353f,0.0f);
		}
	}
	/// <summary>
	/// Colour written to label gradientBottom on region captions and titles. Each region type keeps
	/// a pale shade of its button hue.
	/// </summary>
	public static Color getTextColor(Field.Api.RegionType type) {
		switch(type) {
		case Field.Api.RegionType.Normal:
		default:		return new Color(0.78f,0.94f,1.0f);
		case Field.Api.RegionType.Bonus:
		case Field.Api.RegionType.Tower:
		case Field.Api.RegionType.Special:
		case Field.Api.RegionType.Challenge:
						return new Color(1.0f,0.9f,0.9f);
		case Field.Api.RegionType.Hunt:	return new Color(1.0f,0.94f,0.78f);
		case Field.Api.RegionType.Daily:
						return new Color(0.9803922f,0.9019608f,1.0f);
		case Field.Api.RegionType.CoopBattle:
						return new Color(1.0f,0.9411765f,0.8627451f);
		}
	}
	/// <summary>
	/// Dark outline colour for detail-menu titles and the teleport label. It is also used as the
	/// colour of the gate's base sprite.
	/// </summary>
	public static Color getTextEffectColor(Field.Api.RegionType type) {
		switch(type) {
		case Field.Api.RegionType.Normal:
		default:		return new Color(0.0f,0.16f,0.27f);
		case Field.Api.RegionType.Bonus:
		case Field.Api.RegionType.Tower:
		case Field.Api.RegionType.Special:
		case Field.Api.RegionType.Challenge:
						return new Color(0.20f,0.00f,0.00f);
		case Field.Api.RegionType.Hunt:	return new Color(0.20f,0.16f,0.00f);
		case Field.Api.RegionType.Daily:
						return new Color(0.1176471f, 0.0f, 0.1960784f);
		case Field.Api.RegionType.CoopBattle:
						return new Color(0.3529412f,0.1568628f,0.0f);
		}
	}
	/// <summary>
	/// Tint applied to the gate's Sprite_Magic when the detail menu is set up for a region type.
	/// </summary>
	public static Color getMagicColor(Field.Api.RegionType type) {
		switch(type) {
		case Field.Api.RegionType.Normal:
		default:		return new Color(0.31f,0.55f,0.78f);
		case Field.Api.RegionType.Bonus:
		case Field.Api.RegionType.Tower:
		case Field.Api.RegionType.Special:
		case Field.Api.RegionType.Challenge:
						return new Color(0.59f, 0.31f, 0.35f);
		case Field.Api.RegionType.Hunt:	return new Color(0.51f,0.39f,0.31f);
		case Field.Api.RegionType.Daily:
						return new Color(0.7843137f,0.4705882f,0.8627451f);
		case Field.Api.RegionType.CoopBattle:
						return new Color(1.0f,0.5882353f,0.0f);
		}
	}
	/// <summary>
	/// Chooses the sub-resource inside the earth's effect resource. CoopBattle is not listed, so it
	/// falls to the default Normal marker, and Daily shares the red group's marker.
	/// </summary>
	string getMarkerEffectResourceName(Field.Api.RegionType type) {
		switch(type) {
		case Field.Api.RegionType.Normal:
		default:		return "marker_001";
		case Field.Api.RegionType.Bonus:
		case Field.Api.RegionType.Tower:
		case Field.Api.RegionType.Special:
		case Field.Api.RegionType.Challenge:
						return "marker_003";
		case Field.Api.RegionType.Hunt:	return "marker_002";
		case Field.Api.RegionType.Daily:
						return "marker_003";
		}
	}

	//--------------------------------------------------------------------------
	// private MonoBehaviour 
	//======================================================================
	protected void __OnMousePress() {
		// OnLateUpdateProduct reads this flag in WaitSelect, and while it is set with fewer than
		// two touches, the globe follows a one-finger drag.
		m_OnWorldMapClick = true;
	}
	protected void __OnMouseRelease() {
		// Clearing the flag moves the next late update into the fling-inertia branch.
		m_OnWorldMapClick = false;
	}
	// protected : IMonoBehaviour 
	//--------------------------------------------------------------------------
	// フレームワーク
	//======================================================================
	/// <summary>
	/// 最初のUpdate直前に呼ばれる
	/// </summary>
	protected override void OnStartProduct()
	{
		// Set before the base start runs, so the product skips its show action.
		m_bIsSkipShowAction = true;
		base.OnStartProduct();
	}
	/// <summary>
	/// GUIの削除コマンドを受信したら呼ばれる
	/// </summary>
	protected override void OnDestroyProduct()
	{
		base.OnDestroyProduct();
		// Runs after the base teardown so the manager records that the previous menu has finished.
		GuiManager.Instance.SetPrevMenuFinish();
	}
	/// <summary>
	/// GUIの状態オブジェクトの初期化(初期値の代入など)
	/// </summary>
	/// <param name="arg">GUIオブジェクト生成用引数</param>
	public override void Init(Gui.Api.CreateInstanceArg arg)
	{
		base.Init(arg);
		// Lets the world map take focus.
		m_bIsCanFocus = true;
	}

	protected override void OnUpdateProduct()
	{
		base.OnUpdateProduct();
		// Each frame runs one state's work. Any early return leaves m_Status unchanged, so the
		// same state is tried again on the next frame.
		switch (m_Status)
		{
			case Status.Init:
			{
				// Init runs exactly once. It sets up the scene, sends the asynchronous loads and
				// moves straight to WaitLoadResource.
				m_RegionChanged = false;
				// Creates the collider that receives drag input for the globe.
				Util.CreateMouseDragEvent(gameObject);//ドラッグモニター用collider作成
				App.Api.SetActiveFieldActors(App.Api.ActiveFieldActorsLayer.Application, false);	//フィールドのアクターを非表示
				App.Api.SetActiveCinemaActors(true);	//シネマのアクターを表示
				CameraManager.GetInstance().SetViewRenderEnabled(true);
				// Screen size is read once here and used in every late update to size the region
				// buttons.
				m_ScreenSize = Util.GetScreenSize();
				
				// 地球ロードするの
				m_TaskId = Loader.Api.LoadCharaSpec(c_EarthSpec);
				// The menu slot's map set must settle before WaitLoadResource goes on, which is
				// checked with IsStableBgManager.
				Field.Api.ChangeMapSet(BgManager.Slot.Menu, "mapset0002_00");
				Field.Api.SetMapsetActive( BgManager.Slot.Menu, true );
				Field.Api.SetEndAreaFreeTalk(true);

				// 各種取得
				m_InfoItem = Db.Api.GetWorldInfomationItem();

				// 配置ビルボードの生成
				m_WorldInfoAtlas = new GuiAtlasData("__ClipImage", GuiAtlasData.Kind.BillBoard);
				m_RegionDetailAtlas = new GuiAtlasData("__RegionDetailImage", GuiAtlasData.Kind.BillBoard);
				// The first three characters of sBillBoard are dropped and the rest is parsed as
				// the atlas picture id, so a value "xyz0042" loads picture 42. int.Parse throws if
				// the remaining text is not a number.
				string bbnum = m_InfoItem.sBillBoard;
				bbnum = bbnum.Substring(3);
				int picid = int.Parse(bbnum);
				m_WorldInfoAtlas.LoadResource(picid);

				// カメラベースをデータシートから読み込み
				m_CameraInit.x = Field.Api.GetResidentFloat("worldmap_cam_initX", 1.5f);
				m_CameraInit.y = Field.Api.GetResidentFloat("worldmap_cam_initY", 1.0f);
				m_CameraInit.z = Field.Api.GetResidentFloat("worldmap_cam_initZ", 2.5f);
				m_CameraOffset.x = Field.Api.GetResidentFloat("worldmap_cam_offsetX", -0.3f);
				m_CameraOffset.y = Field.Api.GetResidentFloat("worldmap_cam_offsetY", 0.5f);
				m_CameraOffset.z = Field.Api.GetResidentFloat("worldmap_cam_offsetZ", 0.0f);
				m_CamApproachNear.x = Field.Api.GetResidentFloat("worldmap_cam_near",2.5f);
				m_CamApproachFar.x  = Field.Api.GetResidentFloat("worldmap_cam_far" ,4.8f);

				// フィールドから遷移してきた時だけBGMを再生する
				if (GuiManager.Instance.prevMenuMode == GuiManager.MenuMode.FieldIdle)
				{
					// BGMをゾーンデータシートから選んで再生する
					string bgm = string.Empty;
					// Music is chosen only when arriving from field idle. The zone sheet of the
					// current region is tried first, then the common world-map term, then a random
					// theme song.
					var zone_sheet = SheetData2.Find( Db.Api.GetRegionName() );
					if( zone_sheet!=null ){
						int offset = 0;
						// The first empty choice ends the list, and offset becomes the number of
						// usable tracks before it. With choices a, b, empty, offset is 2, and a
						// random unsigned value modulo 2 picks a or b.
						for( int i=0; i<zone_sheet.GetChoiceCount(); i++ ){	// ゾーンデータシートのBGM0～9として設定した中からランダムでフィールドBGMを再生する
							if( string.IsNullOrEmpty( zone_sheet.GetChoiceAt( i ) ) ){
								offset = i;
								break;
							}
						}
						if( offset > 0 ){
							int index = (int)( Ixrelin.Common.Random.GetInstance().GetUnsignedInteger() % (uint)offset );
							bgm = zone_sheet.GetChoiceAt( index );
						}
					}
					// ゾーンデータシートでBGM指定が一つもない場合、他のワールドマップと共通のBGMかワールドマップのテーマソングをランダムで再生する
					if( string.IsNullOrEmpty( bgm ) ){
						// Reached when the zone sheet gives no track. It looks up the common
						// world-map track term.
						bgm = Ixrelin.App.Api.GetTermString( c_WorldMapBgmId, null );	// ①共通BGM再生
						if( bgm == c_WorldMapBgmId ){
							// Only theme keys whose resident string is non-empty become
							// candidates. enableBGM is filled from index 0 and num counts how many
							// entries are valid.
							string[] worldmapBGM = new string[]{ "worldmap_bgm_01","worldmap_bgm_02","worldmap_bgm_03","worldmap_bgm_04","worldmap_bgm_05" };	// ②テーマソングから選んで再生
							string[] enableBGM = new string[ worldmapBGM.Length ];
							uint num = 0;
							for( int i=0; i<worldmapBGM.Length; i++ ){
								if( !string.IsNullOrEmpty( DataSheet.Api.GetResidentString( worldmapBGM[i], string.Empty ) ) ){
									enableBGM[num] = worldmapBGM[i];
									num++;
								}
							}
							if( num > 0 ){
								uint index = Ixrelin.Common.Random.GetInstance().GetUnsignedInteger() % num;
								// Picks a candidate key at random and resolves it through the
								// resident strings, falling back to the prelude track.
								bgm = Field.Api.GetResidentString( enableBGM[index], "music_prelude" );
							} else {
								bgm = "music_prelude";
							}
						}
					}
					// Starts the chosen track on the world-map BGM layer. WaitHide stops this
					// layer unless a region change took place.
					Sound.Api.PlayBgm(Sound.BgmManager.BgmLayer.Bgm_WorldMap, bgm, 500, 1.0f);
				}

				// Always moves on, whether or not music was started.
				m_Status = Status.WaitLoadResource;
			}
			break;
			case Status.WaitLoadResource:
			{
				// Waits for both the earth spec load and a stable background manager before
				// building any UI.
				if(App.Api.IsExistTaskId(m_TaskId))								{	return;	}
				if(!Field.Api.IsStableBgManager())								{	return;	}
				m_TaskId = 0;
				// リソースがまだ存在しなければ廻るだけ
				if(m_WorldInfoAtlas != null)
				{
					// The atlas must first load and then create its instance. Either check may
					// return and retry next frame, which is harmless because nothing below has
					// been built yet.
					if(m_WorldInfoAtlas.IsLoaded() == false)					{	return;	}
					if(m_WorldInfoAtlas.CreateInstance() == false)				{	return;	}
				}
				// 配置GUI作成
				// 備考のセット
				GameObject newProduct = CreateControl(
					Gui.GuiManager.ResourcePack.ResidentPack,
					Gui.GuiManager.ResidentResource.g_LayoutWorldMapInfo.ToString(),
					"__worldMapLayout",
					new GuiProduct.CreateControlInstanceArg(gameObject, (int)LayoutControl.Max));

				// The info layout is created with LayoutControl.Max slots. Its title, date text,
				// picture sprite and full-list button are filled from the world information item.
				if(newProduct)
				{
					GuiProduct product = newProduct.GetComponent<GuiProduct>();
					GameObject layoutObj = product.GetLayoutControl(0);
					// もともと入ってるNew仕様やめます
					UISprite spec = Util.GetComponent<UISprite>(layoutObj, "Sprite_Spec", false);
					if(spec) {
						spec.gameObject.SetActive(false);
					}
					m_LabelTitle = Util.GetComponent<UILabel>(layoutObj, "Label_Title", false);
					if(m_LabelTitle) {
						Util.SetText(m_LabelTitle, Util.GetGuiText(m_InfoItem.sTitle));
					}
					// Beta表記
					m_Sprite = Util.GetComponent<UISprite>(layoutObj, "Sprite_beta", false);
					if( m_Sprite ) {
						m_Sprite.atlas = m_WorldInfoAtlas.GetAtlas();
						// The sprite name is assigned only when the loaded atlas has at least one
						// sprite.
						if( m_WorldInfoAtlas.GetAtlas().spriteList.Count > 0 ){
							m_Sprite.spriteName = m_InfoItem.spriteName;
						}
					}
					m_LabelDate= Util.GetComponent<UILabel>(layoutObj, "Label_Date", false);
					Util.SetText(m_LabelDate, Util.GetGuiText(m_InfoItem.textId));

					// The full-list button opens the detail view over every enabled region, sorted
					// by kind.
					GameObject wmbon = product.GetLayoutControl("WorldMapButton");
					UIButton button = Util.GetComponent<UIButton>(wmbon, "Button");
					if(button) {
						m_FullListButon = button;
						Util.SetUpButton(button.gameObject, gameObject, "__OnClickFullListButton", "$wldmp_sys_006", "Button");
					}
				}

				// 全ゾーンタグ調査
				m_RegionButtonCollection.Clear();
				// First pass: records with no parent key become group roots keyed by their own
				// key, and a child is appended to its parent's idList. A child is grouped only if
				// its parent's record came earlier in GetRecords order, because TryGetValue finds
				// nothing otherwise.
				foreach(SheetData2.DataRecord rec in SheetData2.GetRecords())
				{
					string parentName = rec.GetNameKey();
					// 親ゾーンが設定されてないならそのゾーンが親ゾーンです
					if(string.IsNullOrEmpty(parentName))
					{
						RegionButton mybutton = new RegionButton();
						string myname = rec.GetKey();
						mybutton.currentId = myname;
						mybutton.idList.Add(myname);
						m_RegionButtonCollection[rec.GetKey()] = mybutton;
					}
					// 親ゾーンが設定されているなら親ゾーンに登録します
					else
					{
						RegionButton parentButton;
						m_RegionButtonCollection.TryGetValue(parentName, out parentButton);
						if(parentButton != null)
						{
							string childName = rec.GetKey();
							parentButton.idList.Add(childName);
						}
					}
					// Disabled regions still belong to their groups but are left out of the full
					// list.
					if(Db.Api.IsEnableRegion(rec.GetKey()) == false){continue;}
					{// 全部入りリストに登録
						// The FullList entry is created the first time an enabled region is seen.
						// dataOnly keeps it out of every loop that builds or places globe buttons.
						RegionButton fullListButton = null;
						if(!m_RegionButtonCollection.ContainsKey("FullList"))
						{
							fullListButton = new RegionButton();
							m_RegionButtonCollection["FullList"]=fullListButton;
							fullListButton.dataOnly = true;
						}
						else
						{
							fullListButton = m_RegionButtonCollection["FullList"];
						}
						bool add = false;
						// Insertion sort by kind, ascending. A new record goes in front of the
						// first entry with a strictly larger kind: with kinds 1, 3, 3 a new 3 is
						// appended and a new 2 lands at index 1. Equal kinds therefore keep sheet
						// order.
						for( int i=0; i<fullListButton.idList.Count; ++i)
						{
							if(rec.GetKind() < SheetData2.Find(fullListButton.idList[i]).GetKind()){
								fullListButton.idList.Insert(i, rec.GetKey());
								add = true;
								break;
							}
						}
						if(add == false)
						{
							fullListButton.idList.Add(rec.GetKey());
						}
						// The full list preselects the region the player is in now.
						if(Db.Api.GetRegionName() == rec.GetKey()){
							fullListButton.currentId = rec.GetKey();
						}
					}
				}
				// 作ったゾーンタグリンクリストを元にボタンを配置する
				Vector3 guiApartPos = new Vector3(0, 200);
				foreach(KeyValuePair<string, RegionButton> pair in m_RegionButtonCollection)
				{
					// 登録専用ボタンは無視する
					RegionButton myButton = pair.Value;
					if(myButton.dataOnly){continue;}
					// A group control has three region slots, named by these child objects.
					string[] titlekey = new string[]{"Title1","Title2","Title3"};
					int uisuu = 0;
					bool bAllOpen = true;
					List<string> setReg = new List<string>();
					// 有効なリージョンが表示枠より多い場合、Newのリージョンを先頭に並べる
					int sum = 0;
					// Counts enabled regions to decide whether the slots can show them all.
					for( int i=0; i<myButton.idList.Count; ++i){
						if( Db.Api.IsEnableRegion(myButton.idList[i]) ){
							sum++;
						}
					}
					// Up to three enabled regions keep idList order. With more, new and enabled
					// regions move to the front: a, b, c, d with c new becomes c, a, b, d, and
					// only the first three enabled ones get slots.
					if( sum <= titlekey.Length ){
						setReg.AddRange(myButton.idList);
					} else {
						List<string> newReg = new List<string>();
						for( int i=0; i<myButton.idList.Count; ++i){
							string regionname =  myButton.idList[i];
							if(Db.Api.IsNewRegion(regionname) && Db.Api.IsEnableRegion(regionname)){
								newReg.Add(regionname);
							} else {
								setReg.Add(regionname);
							}
						}
						setReg.InsertRange(0, newReg);
					}
					// Disabled regions are skipped and use no slot. Each enabled region is styled
					// by its own type from the sheet.
					for( int idlst=0; idlst<setReg.Count; ++idlst)
					{
						string regionname = setReg[idlst];
						if(Db.Api.IsEnableRegion(regionname) == false){continue;}
						SheetData2.DataRecord regionData = SheetData2.Find(regionname);
						// The record's GetCost value is read as the region type throughout this
						// class.
						Field.Api.RegionType type = (Field.Api.RegionType)regionData.GetCost();
						Color color = getButtonColor(type,false);
						Color pressedcolor = getPressedColor(type,false);
						Color backcolor = getBackColor(type);
						Color textcolor = getTextColor(type);

						// IsOpenRegion marks a region whose reveal is still pending. Any region in
						// the group without that mark clears bAllOpen, so the group starts
						// visible.
						bool bOpen = Db.Api.IsOpenRegion(regionname);
						if(!bOpen){bAllOpen = false;}
						// ボタンセットアップ
						if(myButton.menu == null)
						{
							// The first enabled region creates the group control. The control name
							// "__RegionButton:<group key>" is what __OnClickRegionButton splits on
							// ':' to find the group again.
							GameObject buttonProduct = CreateControl(
								Gui.GuiManager.ResourcePack.ResidentPack,
								Gui.GuiManager.ResidentResource.g_LayoutWorldMapButtonControl.ToString(),
								string.Format("__RegionButton:{0}",pair.Key),
								new GuiProduct.CreateControlInstanceArg(gameObject, 0));
							if(null != buttonProduct)
							{
								GuiProduct product = buttonProduct.GetComponent<GuiProduct>();
								GameObject layoutObj = product.GetLayoutControl(0);
								UILabel menuCaption = Util.GetComponent<UILabel>(layoutObj, "SubTilte", false);
								Util.SetText(menuCaption, Util.GetGuiText(regionData.GetColorCode()));
								UISprite icontime = Util.GetComponent<UISprite>(layoutObj, "Icon_Time");
								UIButton button = Util.GetComponent<UIButton>(layoutObj, "Button");
								// ボタンの配置探しが面倒なので、タップ範囲をレイアウトの外に出します
								BoxCollider boxcol = button.gameObject.AddComponent<BoxCollider>();
								boxcol.center = new Vector3(-240,-110,0);
								boxcol.size   = new Vector3(130,130,0);
								boxcol.isTrigger = true;
								Util.SetUpButton(button.gameObject, gameObject, "__OnClickRegionButton", string.Empty, "Button");
								// 色の変更
								UISprite diffSprite = Util.GetComponent<UISprite>(layoutObj, "SlicedSprite_diff");
								UISprite lineupSprite = Util.GetComponent<UISprite>(layoutObj, "lineUP");
								UISprite linedownSprite = Util.GetComponent<UISprite>(layoutObj, "line1_2");
								UISprite baseSprite = Util.GetComponent<UISprite>(layoutObj, "Base");
								// Default and disabled share the base colour, and hover and
								// pressed share the pressed tint.
								button.defaultColor = color;
								button.disabledColor = color;
								button.hover = pressedcolor;
								button.pressed = pressedcolor;
								diffSprite.color = backcolor;
								lineupSprite.color = backcolor;
								linedownSprite.color = backcolor;
								baseSprite.color = backcolor;
								menuCaption.gradientBottom = textcolor;
								// The time icon is shown only for Tower and Special regions.
								if( type == Field.Api.RegionType.Tower || type == Field.Api.RegionType.Special )
								{
									icontime.gameObject.SetActive( true );
								} else {
									icontime.gameObject.SetActive( false );
								}

								product.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
								product.HideLayoutAutoDeActive = true;
								// menu, currentId and regionType of a group come from its first
								// enabled region, and currentId may later change through the
								// detail list.
								myButton.menu = product;
								myButton.currentId = regionname;
								myButton.regionType = type;
							}
						}
						// 一つのゾーンタグの枠に3つまで表示できます
						if(uisuu < titlekey.Length)
						{
							// uisuu moves forward even when the slot child is missing, so a
							// missing child uses up a slot without adding to guiRegionCount.
							Transform regView = Util.FindAllChildren(myButton.menu.gameObject, titlekey[uisuu]);
							uisuu ++;
							if(regView != null)
							{
								myButton.guiRegionCount++;
								UISprite panel = Util.GetComponent<UISprite>(myButton.menu.gameObject, "SlicedSprite_diff");
								// The background panel grows by 300 for each slot filled, for
								// example 600 for two regions.
								panel.height = (uisuu) * 300;
								UILabel caption = Util.GetComponent<UILabel>(regView.gameObject, "Title");
								Util.SetText(caption, Util.GetGuiText(regionData.GetPrefab()));
								caption.gradientBottom = textcolor;
								UILabel captionClear = Util.GetComponent<UILabel>(regView.gameObject, "Clear");
								Util.SetText(captionClear, Util.GetGuiText("$wldmp_sys_002"));
								// The record's GetScore value is the region number passed to the
								// clear, complete and count queries, and later to the bonus time
								// and maintenance checks.
								captionClear.gameObject.SetActive( Db.Api.IsRegionCleared(regionData.GetScore()) );
								UISprite iconClear = Util.GetComponent<UISprite>(regView.gameObject, "Icon_AllClear");
								iconClear.gameObject.SetActive(Db.Api.IsRegionCompleted(regionData.GetScore()));
								UILabel captionNew = Util.GetComponent<UILabel>(regView.gameObject, "New");
								Util.SetText(captionNew, Util.GetGuiText("$wldmp_sys_001"));
								bool bNew = Db.Api.IsNewRegion(regionname);
								captionNew.gameObject.SetActive(bNew);
								UILabel captionHuntCount = Util.GetComponent<UILabel>(regView.gameObject, "Clear2");
								int meat = Db.Api.GetClearGadgetCountChallengeRegion(regionData.GetScore());
								string setClearString = string.Format(Util.GetGuiText("$wldmp_sys_003").GetText(), meat);
								Util.SetText(captionHuntCount, Util.GetGuiText(setClearString));
								captionHuntCount.gameObject.SetActive(meat > 0);
								// A region waiting for its reveal starts hidden, and
								// WaitOpenRegion activates its view later.
								regView.gameObject.SetActive(!bOpen);
								if(bOpen)
								{
									// The view is recorded for the reveal. Each group joins the
									// reveal queue once, and Bonus groups go to the front.
									myButton.openObjDic[regionname] = regView.gameObject;
									if(!m_OpenRegionList.Contains(myButton))
									{
										if(type == Field.Api.RegionType.Bonus){
											m_OpenRegionList.Insert(0, myButton);
										} else {
											m_OpenRegionList.Add(myButton);
										}
									}
								}
							}
						}
					}
					// 全部新規オープンのリージョンなら閉じておきます
					if(myButton.menu != null)
					{
						// A group whose enabled regions all await reveal starts hidden with opened
						// false. That keeps it out of the WaitShow marker effects and the link
						// splines until WaitOpenRegion shows it.
						if(bAllOpen)
						{
							myButton.menu.ShowHideLayoutControl(false, false);
							myButton.opened = false;
						}
						else
						{
							myButton.menu.ShowHideLayoutControl(true, false);
						}
						myButton.menu.transform.localPosition = guiApartPos;
					}
				}
				// Marker for the player's current region. The late update moves it or hides it
				// each frame.
				m_CurrentRegionIcon = CreateControl(
					Gui.GuiManager.ResourcePack.ResidentPack,
					Gui.GuiManager.ResidentResource.g_FieldPlaceIcon.ToString(),
					"__CurrentRegionIcon",
					new GuiProduct.CreateControlInstanceArg(gameObject, 0));
				Gui.Api.SetupSort(m_CurrentRegionIcon.gameObject	,-41);

				// 詳細会場の生成
				GameObject regionDetailMenu = CreateControl(
					Gui.GuiManager.ResourcePack.ResidentPack,
					Gui.GuiManager.ResidentResource.g_LayoutWorldMapMenu.ToString(),
					"__RegionDetail",
					new GuiProduct.CreateControlInstanceArg(gameObject, 0));
				if(regionDetailMenu != null) {
					m_RegionDetailMenu = regionDetailMenu.GetComponent<GuiProduct>();

					// The detail menu gets a list component that holds the scrolling region list
					// built when a group with two or more enabled regions is opened.
					m_MapButtonControl2List = regionDetailMenu.AddComponent<GuiWorldMapButtonControl2List>();
					m_MapButtonControl2List.Create(Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_WorldMapButtonControl2.ToString()));
					m_MapButtonControl2List.Clear();
					// ハードコードでgui_game側のコントロールの設定に触れない様な調整
					BoxCollider box = Util.GetComponent<BoxCollider>(m_MapButtonControl2List.gameObject, "BackGround");
					if(box != null){
						// The background collider gets a fixed size.
						box.size = new Vector3(864.0f,500.0f,0.0f);
					}

					// ボタン
					GameObject layout_00 =  m_RegionDetailMenu.GetLayoutControl("UniqueName_01");
					if( layout_00 != null ){
						// A UIPanel with sort 100 is added to the gate layout.
						layout_00.AddComponent<UIPanel>();
						Gui.Api.SetupPanelSort(layout_00, 100);
					}
					GameObject entry = m_RegionDetailMenu.GetLayoutControl( "Button_01" );
					if(entry != null){
						UIButton entrybutton = Util.GetComponent<UIButton>(entry, "Button");
						// Button_01 is the button that starts the move, through
						// __OnClickDetailButton.
						GameObject select = Util.SetUpButton(entrybutton.gameObject, gameObject, "__OnClickDetailButton", string.Empty, "Button");
						Util.SetUpButtonSE(select, Gui.Constants.SoundEffectKind.system_se_decision_01);
					}

					m_RegionDetailMenu.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
					m_RegionDetailMenu.HideLayoutAutoDeActive = true;
					// All three detail panels start inactive. ShowRegionDetail shows them and
					// OnBackButtonClick hides them.
					m_RegionDetailMenu.gameObject.SetActive(false);
				}

				// 詳細会場の生成
				GameObject regionInfo = CreateControl(
					Gui.GuiManager.ResourcePack.ResidentPack,
					Gui.GuiManager.ResidentResource.g_LayoutWorldMapInfoDisplay.ToString(),
					"__RegionInfo",
					new GuiProduct.CreateControlInstanceArg(gameObject, 0));
				if(regionInfo != null) {
					m_RegionInfoDisplay = regionInfo.GetComponent<GuiProduct>();
					m_RegionInfoDisplay.SetupShowHideLayoutControl(false, 0.25f, 0.25f);
					m_RegionInfoDisplay.HideLayoutAutoDeActive = true;
					m_RegionInfoDisplay.gameObject.SetActive(false);
				}

				// キャンペーン情報の生成
				GameObject regionCampaign = CreateControl(
					Gui.GuiManager.ResourcePack.ResidentPack,
					Gui.GuiManager.ResidentResource.g_LayoutWorldMapInfoDisplay2.ToString(),
					"__RegionCampain",
					new GuiProduct.CreateControlInstanceArg(gameObject, 0));
				if(regionCampaign != null) {
					m_RegionCampaignDisplay = regionCampaign.GetComponent<GuiProduct>();
					m_RegionCampaignDisplay.SetupShowHideLayoutControl(true, 0.25f, 0.25f);
					m_RegionCampaignDisplay.HideLayoutAutoDeActive = true;
					m_RegionCampaignDisplay.gameObject.SetActive(false);
				}

				// 地球のインスタンス生成
				{
					// Asks for the earth as a cinema actor at the origin. WaitShow polls
					// FindChrGameObject until it exists.
					var cr = new GameInstanceManager.CreateInstanceArg();
					cr.resource = c_EarthSpec;
					cr.callback = Ixrelin.App.AppManager._i.appActorManager.delegateCreateActor;
					var deltokdata = new delegateCreateActorArg();
					deltokdata.spec = c_EarthSpec;
					deltokdata.mode = ActorMode.ActorMode_CINEMA;
					deltokdata.fieldType = FieldControllerType.FieldControllerType_NONE;
					deltokdata.cinemaType = CinemaControllerType.CinemaControllerType_MENU;
					deltokdata.battleType = BattleControllerType.BattleControllerType_NONE;
					deltokdata.talkType   = TalkControllerType.TalkControllerType_NONE;
					deltokdata.pos         = Vector3.zero;
					deltokdata.rot         = Vector3.zero;
					cr.callbacktag = deltokdata;
					App.Api.CreateCharaInstanceCommand(c_EarthSpec, cr);
				}

				// Priming the timer to the interval lets the first WaitShow frame pass at once.
				m_OpenTimer = m_MarkerTimeEnd;
				m_Status = Status.WaitShow;
			}
			break;
			case Status.WaitShow:
			{
				// Effects are created no faster than one per interval.
				m_OpenTimer += App.Api.GetDeltaTime();
				if (m_OpenTimer <= m_MarkerTimeEnd ) { return; } else { m_OpenTimer = 0.0f; }
				// エフェクトセット
				foreach(var pair in m_RegionButtonCollection)
				{
					RegionButton myButton = pair.Value;
					if(myButton.dataOnly){continue;}
					// At most one marker effect is created per pass, followed by a return. With N
					// opened groups, WaitShow needs N intervals before it looks for the earth.
					// Placement happens later, in SetBgActive.
					if(myButton.opened && myButton.effectHandle == null){
						Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
						arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Chr, c_EarthSpec);
						arg.m_strSubResource = getMarkerEffectResourceName(myButton.regionType);
						myButton.effectHandle = Effect.Api.CreateInstance(arg);
						return;
					}
				}
				// 地球探し
				GameObject earthObject = App.Api.FindChrGameObject(c_EarthSpec);
				// Waits for the earth instance requested in WaitLoadResource.
				if (earthObject == null ) { return; }
				m_Earth = earthObject;

				// ワールドマップ用カメラ作成
				if( App.Api.GetCamera( c_WorldMapCameraName ) == null )
				{
					// The camera is created only if none exists with this name. Its aim is the
					// earth position plus the offset and its eye is the aim plus the init vector:
					// with the earth at the origin and the fallback values, aim is (-0.3, 0.5, 0)
					// and eye is (1.2, 1.5, 2.5).
					m_worldMapCamera = App.Api.CreateCamera( c_WorldMapCameraName, Ixrelin.App.CameraLayer.CameraLayer_MENU );
					m_currentAim = earthObject.transform.position + m_CameraOffset;
					m_currentEye = m_currentAim + m_CameraInit;
					m_currentUp = Vector3.up;
				}

				// The view camera cached here is needed by the late update, the ray casts and the
				// screen-turn helper.
				m_cameraManager      = Ixrelin.Renderer.CameraManager.GetInstance();
				m_ViewObjCamera      = Ixrelin.Renderer.CameraManager.GetInstance().GetViewCameraGameObject().GetComponent<Camera>();

				// Tells the manager that this menu has finished opening.
				GuiManager.Instance.SetNextMenuFinish();
				m_Status = Status.SetBgActive;
			}
			break;
			case Status.SetBgActive:
			{
				// The marker pass needs the earth's transform, and the link pass after it needs
				// every marker, so the two passes run in this order.
				App.Api.SetActiveBgObjects(true);

				System.Collections.Generic.Dictionary<string, RegionButton>.Enumerator iter = m_RegionButtonCollection.GetEnumerator();
				while(iter.MoveNext()) {
					RegionButton myButton = iter.Current.Value;
					if(myButton.dataOnly){continue;}
					if(myButton.menu == null) {continue;}
					// One marker object per group, named by the group key and read from the sheet
					// record of that key.
					var mark = new GameObject(iter.Current.Key);

					var regionData = SheetData2.Find(iter.Current.Key);

					// 経度回転（データシートの座標系->unity3d用の座標系への変換）
					var pos = Vector3.forward;
					// Longitude: forward is turned by minus GetScale degrees about the up axis.
					pos = Quaternion.AngleAxis(-regionData.GetScale(), Vector3.up) * pos;
					// 緯度方向へ回転
					float height = regionData.GetSpeed();
					// Latitude: the direction is slerped toward a pole by |GetSpeed| / 90. A value
					// of 45 gives a direction halfway up, and -90 gives straight down. The result
					// has unit length, so every marker sits on a unit sphere in the earth's local
					// space.
					if (height >= 0) { pos = Vector3.Slerp(pos,Vector3.up, regionData.GetSpeed() / 90.0f); }
					else             { pos = Vector3.Slerp(pos,Vector3.down,-regionData.GetSpeed() / 90.0f); }
					// The parent is set before the local position, so the position is read in the
					// earth's space.
					mark.transform.parent      = m_Earth.transform;
					mark.transform.localPosition = pos;
					myButton.worldMarker = mark;
					// Moves the group's marker effect onto the marker and turns it to face outward
					// from the origin.
					Ixrelin.Effect.Api.SetEffectMatrix(
						myButton.effectHandle,
						myButton.worldMarker.transform.position,
						Quaternion.LookRotation(myButton.worldMarker.transform.position),
						Vector3.one);

					// The group holding the current region is turned to the centre of the screen
					// at once, because no interpolation time is given.
					if(myButton.idList.Contains(Db.Api.GetRegionName()))
					{
						_turnCameraWorldPosToScreenPos(mark.transform.position,new Vector2(0.5f,0.5f));	// 起動したタイミングで自分のゾーンが画面の中心に位置する
					}
				}
				// Second pass: links need the parent group's marker, which is set only once the
				// first pass has finished.
				iter = m_RegionButtonCollection.GetEnumerator();
				while(iter.MoveNext()) {
					RegionButton myButton = iter.Current.Value;
					if(myButton.menu == null || !myButton.opened || myButton.dataOnly){continue;}
					var regionData = SheetData2.Find(myButton.currentId);

					// 繋がっているゾーンでのリンクを結ぶ
					if(regionData != null && !string.IsNullOrEmpty(regionData.GetIconKey()))
					{
						// The record's GetIconKey names the group this one is linked to. A link is
						// drawn only when that group exists and has a marker.
						RegionButton parentButton = null;
						if(m_RegionButtonCollection.TryGetValue(regionData.GetIconKey(), out parentButton))
						{
							if(parentButton.worldMarker != null)
							{
								var regionType = (Field.Api.RegionType)regionData.GetCost();
								var color = getButtonColor(regionType,false);
								myButton.vfxSpline = Effect.Api.CreateSpline(myButton.currentId);
								var height   = Field.Api.GetResidentFloat("worldmap_vfxSpline_height",0.02f);
								var parent   = parentButton.worldMarker.transform.position;
								var cild     = myButton.worldMarker.transform.position;
								// Three control points at t = 0, 0.5 and 1. The direction is
								// lerped and renormalized, the radius is lerped between the two
								// markers, and 4t - 4t² lifts the middle: 0 at both ends and the
								// full height at t = 0.5, so with 0.02 the midpoint rises 0.02.
								foreach(var mingo in new[] { 0.0f, 0.5f, 1.0f })
								{
									Vector3 t   = Vector3.Lerp(parent.normalized,cild.normalized,mingo);
									float   h   = height * (4*mingo - 4*mingo*mingo);
									float   mag = Mathf.Lerp(parentButton.worldMarker.transform.position.magnitude,myButton.worldMarker.transform.position.magnitude,mingo);
									myButton.vfxSpline.AddControlPoint(t.normalized * (mag + h));
								}
								myButton.vfxSpline.m_Color = color;
							}
						}
					}
				}
				// The reveal sequence runs only when the database reports regions waiting to open.
				// Otherwise the map is ready for input.
				if(Db.Api.HasOpenRegion())
				{
					m_Status = Status.CheckOpenRegion;
				}
				else
				{
					m_Status = Status.WaitSelect;
				}
			}
			break;
			case Status.CheckOpenRegion:
				// Waits one second between reveals, then turns the camera over 0.5 s to centre the
				// group at the front of the queue.
				if(m_OpenRegionList.Count > 0)
				{
					m_OpenTimer += App.Api.GetDeltaTime();
					if(m_OpenTimer > 1.0f)
					{
						m_OpenTimer = 0.0f;
						RegionButton regionButton = m_OpenRegionList[0];
						_turnCameraWorldPosToScreenPos(regionButton.worldMarker.transform.position,new Vector2(0.5f,0.5f),0.5f);
						m_Status = Status.WaitOpenRegion;
					}
				}
				else
				{
					m_Status = Status.WaitSelect;
				}
				break;
			case Status.WaitOpenRegion:
			{
				// Timeline after the camera turn: from 0.5 s the pop effect and sound, the marker
				// effect and the link spline are each created once, guarded by null checks. At 3 s
				// the group is shown and its regions are revealed.
				RegionButton regionButton = m_OpenRegionList[0];
				m_OpenTimer += App.Api.GetDeltaTime();
				if(m_OpenTimer >= 3.0f)
				{
					regionButton.openEffectHandle = null;
					// A group that was hidden because all its regions were new is shown now and
					// marked opened, so the late update starts managing it.
					if(!regionButton.menu.gameObject.activeInHierarchy)
					{
						regionButton.menu.ShowHideLayoutControl(true, false);
						regionButton.opened = true;
					}
					foreach(KeyValuePair<string, GameObject> pair in regionButton.openObjDic)
					{
						// Clears each region's pending-open flag in the database and activates its
						// slot view.
						Db.Api.ClearOpenRegion(pair.Key);
						pair.Value.SetActive(true);
					}
					// Dequeues the group and goes back for the next one after another one-second
					// gap.
					m_OpenRegionList.RemoveAt(0);
					m_OpenTimer = 0.0f;
					m_Status = Status.CheckOpenRegion;
				}
				else if(m_OpenTimer >= 0.5f)
				{
					if(regionButton.openEffectHandle == null)
					{
						Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
						arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Chr, c_EarthSpec);
						arg.m_strSubResource = "marker_pop_001";
						arg.m_Matrix.m_vPos = regionButton.worldMarker.transform.position;
						arg.m_Matrix.m_Rotation = Quaternion.LookRotation(regionButton.worldMarker.transform.position);
						regionButton.openEffectHandle = Effect.Api.CreateInstance(arg);
						Sound.Api.CreateSound(
							Sound.SoundManager.SoundCategory.Gui,
							Sound.Api.GetSoundResourceName("Resident"),
							"system_se_newregion_appear", 1.0f, 0, 0, false, -1, 1.0f);
					}
					if(regionButton.effectHandle == null)
					{
						Effect.Api.CreateInstanceArg arg = new Effect.Api.CreateInstanceArg();
						arg.m_strResourceName = Effect.Api.GetResourceName(Effect.Constants.ResourceCategory.Chr, c_EarthSpec);
						arg.m_strSubResource = getMarkerEffectResourceName(regionButton.regionType);
						arg.m_Matrix.m_vPos = regionButton.worldMarker.transform.position;
						arg.m_Matrix.m_Rotation = Quaternion.LookRotation(regionButton.worldMarker.transform.position);
						regionButton.effectHandle = Effect.Api.CreateInstance(arg);
					}
					if(regionButton.vfxSpline == null)
					{
						var regionData = SheetData2.Find(regionButton.currentId);
						if(regionData != null && !string.IsNullOrEmpty(regionData.GetIconKey()))
						{
							RegionButton parentButton = null;
							if(m_RegionButtonCollection.TryGetValue(regionData.GetIconKey(),out parentButton))
							{
								if(parentButton.worldMarker != null)
								{
									var regionType = (Field.Api.RegionType)regionData.GetCost();
									var color = getButtonColor(regionType,false);
									regionButton.vfxSpline = Effect.Api.CreateSpline(regionButton.currentId);
									var height = Field.Api.GetResidentFloat("worldmap_vfxSpline_height",0.02f);
									var parent = parentButton.worldMarker.transform.position;
									var cild   = regionButton.worldMarker.transform.position;
									foreach(float v in new []{0.0f,0.5f,1.0f})
									{
										Vector3 t   = Vector3.Lerp(parent.normalized,cild.normalized,v);
										float   h   = height * (4*v - 4*v*v);
										float   mag = Mathf.Lerp(parentButton.worldMarker.transform.position.magnitude,regionButton.worldMarker.transform.position.magnitude,v);
										regionButton.vfxSpline.AddControlPoint(t.normalized * (mag + h));
									}
									regionButton.vfxSpline.m_Color = color;
								}
							}
						}
					}
				}
				break;
			}
			case Status.WaitSelect:
			{
				// Nothing runs here. Camera input is handled in OnLateUpdateProduct, and region
				// clicks come in through the button callbacks.
				break;
			}
			case Status.WaitHide:
				// かんぺきに終わったんで撤収します
				if( IsHideLoop )
				{
					App.Api.SetActiveCinemaActors(false);	//シネマのアクターを非表示
					App.Api.SetActiveFieldActors(App.Api.ActiveFieldActorsLayer.Application, true);	//フィールドのアクターを表示

					GameInstanceManager.RemoveInstanceArg arg = new GameInstanceManager.RemoveInstanceArg();
					
					arg.callback    = Ixrelin.App.AppManager._i.appActorManager.delegateRemoveActor;
					arg.callbacktag = null;
					App.Api.RemoveCharaInstanceCommand( c_EarthSpec, arg );
					m_TaskId = Ixrelin.Loader.Api.UnLoadCharaSpec(c_EarthSpec);	//キャラクターを開放
					Ixrelin.Field.Api.ClearMapsetSlot(Ixrelin.Field.BgManager.Slot.Menu);
					foreach(var pair in m_RegionButtonCollection)
					{
						RegionButton myButton = pair.Value;
						if(myButton.dataOnly){continue;}
						// Marker effects are set to stop looping rather than removed, and the
						// splines are deleted.
						Effect.Api.SetEffectLoopOff(myButton.effectHandle);
						if(myButton.vfxSpline != null)
						{
							Effect.Api.DeleteSpline(myButton.vfxSpline);
							myButton.vfxSpline = null;
						}
					}
					App.Api.RemoveCamera(c_WorldMapCameraName);
					m_worldMapCamera = null;
					if(m_WorldInfoAtlas != null)
					{
						m_WorldInfoAtlas.UnLoadResource();
						Util.SetAtlas(m_Sprite, null);
					}
					if(m_RegionDetailAtlas != null)
					{
						m_RegionDetailAtlas.UnLoadResource();
						Util.SetAtlas(m_SpriteInfoDisplay, null);
					}
					if(m_RayCastCamera != null)
					{
						GameObject.Destroy(m_RayCastCamera.gameObject);
					}
					// The world-map music stops only if no region change was started and the menu
					// is returning to field idle.
					if( m_RegionChanged == false && GuiManager.Instance.menuMode == GuiManager.MenuMode.FieldIdle ){
						Sound.Api.StopBgm(Sound.BgmManager.BgmLayer.Bgm_WorldMap, 500);
					}
					// 念のためにキュー流し切っとく
					if((Db.Api.IsNeedSyncOpenRegion() || Zone.Api.IsGoToWorldMap() || (Db.DbManager.Instance._worldFlag & 1u) != 0u) )
					{
						// The same sync condition as in _changeRegion. Pending region openings are
						// sent, tracked by m_TaskId2.
						m_TaskId2 = App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, "OpenRegion");
					}
					m_Status = Status.WaitUnLoadResource;
				}
				break;
			case Status.WaitUnLoadResource:
			{
				// Finishes only after the spec unload, a stable background manager and the
				// optional sync task.
				if(App.Api.IsExistTaskId(m_TaskId))					{	return;	}
				if(!Field.Api.IsStableBgManager())					{	return;	}
				if(App.Api.IsExistTaskId(m_TaskId2))				{	return;	}
				Field.Api.SetEndAreaFreeTalk(false);
				// Marks the product for destruction after hiding and drops the information item.
				m_bHideDestroy = true;
				m_InfoItem = null;
				m_Status = Status.End;
			}
			break;
			case Status.ShowRegionDetail:
			{
				// IDが登録されているかセレクトボタン
				RegionButton regionButton;
				// A missing group key sends the machine back to WaitSelect without showing
				// anything.
				if( m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) )
				{
					// For a region with a picture, this state spins until the detail atlas has
					// loaded, requesting the load itself if no request is pending. A region
					// without a picture goes on without an atlas.
					SheetData2.DataRecord detailTag = SheetData2.Find(regionButton.currentId);
					if( m_RegionDetailAtlas.IsLoaded() == false ) {
						if( detailTag != null && detailTag.GetWeight() > 0 ) {
							if( m_RegionDetailAtlas.IsUnLoaded() ) { m_RegionDetailAtlas.LoadResource(detailTag.GetWeight()); }
							break;
						}
					} else {
						// The atlas instance is created each time this state finds the atlas
						// loaded.
						m_RegionDetailAtlas.CreateInstance();
					}

					m_RegionInfoDisplay.ShowHideLayoutControl(true, false);

					// Detail colours use the opaque variants, and every panel below is styled from
					// this record's type.
					SheetData2.DataRecord regionTag = SheetData2.Find(regionButton.currentId);
						var regionType = (Field.Api.RegionType)regionTag.GetCost();
						Color color = getButtonColor(regionType,true);
						Color pressedcolor = getPressedColor(regionType,true);
						Color backcolor = getBackColor(regionType);
						Color textcolor = getTextColor(regionType);
						Color textEffectColor = getTextEffectColor(regionType);
						Color mapTextureColor = getMagicColor(regionType);
						{// ゲート部分の色変更
							// The gate layout gets its tint, teleport label and base colour.
							GameObject layout_00 = m_RegionDetailMenu.GetLayoutControl("UniqueName_01");
							if(layout_00 != null)
							{
								UISprite magic = Util.GetComponent<UISprite>(layout_00, "Sprite_Magic");
								magic.color = mapTextureColor;
								UILabel tp = Util.GetComponent<UILabel>(layout_00, "Label_Teleport");
								tp.gradientBottom = textcolor;
								tp.effectColor    = textEffectColor;
								Util.SetText(tp, Util.GetGuiText("$msg_title_011"));
								UISprite bace = Util.GetComponent<UISprite>(layout_00, "Sprite_Base");
								bace.color = textEffectColor;
							}
						}
						{// 短い説明部分
							GameObject layout_00 = m_RegionInfoDisplay.GetLayoutControl("InfoDisplay");
							if(layout_00 != null)
							{
								UILabel skillDescription00 = Util.GetComponent<UILabel>(layout_00, "Label_Description");
								if(skillDescription00 != null) {
									// The description in InfoDisplay is hidden, and the picture is
									// set from the first sprite of the detail atlas only when that
									// atlas has an instance.
									skillDescription00.gameObject.SetActive(false);
								}
								m_SpriteInfoDisplay = Util.GetComponent<UISprite>(layout_00, "Sprite_beta");
								if( m_RegionDetailAtlas.IsCreated() ) {
									Util.SetSprite(m_SpriteInfoDisplay, m_RegionDetailAtlas.GetAtlas().spriteList[0].name, m_RegionDetailAtlas.GetAtlas());
								}
							}
							GameObject layout_01 = m_RegionInfoDisplay.GetLayoutControl("UniqueName");
							if(layout_01)
							{
								UILabel skillDescription00 = Util.GetComponent<UILabel>(layout_01, "Label_Description");
								// The longer description goes into a scroll view, drawn with a
								// black outline of width 2.
								Util.SetScrollViewText(skillDescription00, Util.GetGuiText(regionTag.GetShape()));
								skillDescription00.effectStyle = UILabel.Effect.Outline;
								skillDescription00.effectDistance = new Vector2(2,2);
								skillDescription00.effectColor = Color.black;
							}
						}
						// キャンペーン情報の表示
						GameObject layoutCampainInfo = m_RegionCampaignDisplay.GetLayoutControl("CampaignInfo");
						GameObject layoutInfoLabel = m_RegionCampaignDisplay.GetLayoutControl("InfoLabel");
						GameObject layoutSekiban = m_RegionCampaignDisplay.GetLayoutControl("Sekiban2");
						GameObject layoutRestTime = m_RegionCampaignDisplay.GetLayoutControl("UniqueName");

						// Clearing these labels stops the per-frame countdown in WaitRegionDetail
						// unless the Bonus or Daily branch fills them again.
						for(int i=0;i<m_CampainRestTimeLabel.Length;i++){
							m_CampainRestTimeLabel[i] = null;
						}

						// Bonus regions show the entry-key rule, the player's key count and, while
						// time remains, a countdown. The key count falls back to 5 when the
						// resident value is missing.
						if( regionType == Field.Api.RegionType.Bonus) {	// 挑戦可能時間がきまっているのでそれの説明＋カウントを表示
							if(layoutCampainInfo) {
								layoutCampainInfo.SetActive(false);
							}
							if(layoutInfoLabel) {
								layoutInfoLabel.SetActive(true);
								UILabel labelDescription = Util.GetComponent<UILabel>(layoutInfoLabel, "Label_Description");
								var bonusKeySheet = Ixrelin.DataSheet.StringRecordSheet.Find("iBonusKey");
								var entryKeyCount = Ixrelin.Field.Api.GetResidentInteger("BonusRegionEntryKeyCount",5);
								string setMessage = string.Format(Util.GetGuiText("$area_msg_012").GetText(), new Gui.GuiText(bonusKeySheet.GetStringValue1()).GetText(), entryKeyCount);
								Util.SetText(labelDescription, Util.GetGuiText(setMessage));
							}
							if(layoutSekiban) {
								layoutSekiban.SetActive(true);
								UILabel label1 = Util.GetComponent<UILabel>(layoutSekiban, "Label_Title");
								UILabel label2 = Util.GetComponent<UILabel>(layoutSekiban, "Label_Num");
								UILabel label3 = Util.GetComponent<UILabel>(layoutSekiban, "Label_x");
								GuiMainMenu.UpdateDailyMissionBonusKey(null,null,label2,label3,null,label1,0);
							}
							if(layoutRestTime) {
								// The label order Time2, Unit2, Time1, Unit1 matches the four
								// strings from GetTimeString, where index 0 and 1 are the higher
								// unit. A countdown with no time left hides the whole row.
								var ts = Db.Api.GetBonusRegionRestTime(regionTag.GetScore());
								if(ts > System.TimeSpan.Zero) {
									layoutRestTime.SetActive(true);
									string[] labels = new []{"Label_Time2","Label_Unit2","Label_Time1","Label_Unit1"};
									for(int i=0;i<labels.Length;i++){
										m_CampainRestTimeLabel[i] = Util.GetComponent<UILabel>(layoutRestTime, labels[i]);
										m_CampainRestTimeLabel[i].gameObject.SetActive(true);
									}
									UILabel label1 = Util.GetComponent<UILabel>(layoutRestTime, "Label_Title");
									label1.gameObject.SetActive(false);
									UILabel label2 = Util.GetComponent<UILabel>(layoutRestTime, "Label_Count");
									Util.SetText(label2, Util.GetGuiText("$field_info_39"));
								} else {
									layoutRestTime.SetActive(false);
								}
							}
							m_RegionCampaignDisplay.ShowHideLayoutControl(true, false);
						} else if( regionType == Field.Api.RegionType.Daily && Db.Api.IsEnablePleiadesPass() ){ // パスが有効
							if(layoutCampainInfo) {
								layoutCampainInfo.SetActive(false);
							}
							if(layoutInfoLabel) {
								layoutInfoLabel.SetActive(false);
							}
							if(layoutSekiban) {
								layoutSekiban.SetActive(false);
							}
							if(layoutRestTime) {
								var ts = Db.Api.GetPleiadesRestTime();
								if(ts > System.TimeSpan.Zero) {
									layoutRestTime.SetActive(true);
									string[] labels = new []{"Label_Time2","Label_Unit2","Label_Time1","Label_Unit1"};
									for(int i=0;i<labels.Length;i++){
										m_CampainRestTimeLabel[i] = Util.GetComponent<UILabel>(layoutRestTime, labels[i]);
										m_CampainRestTimeLabel[i].gameObject.SetActive(true);
									}
									UILabel label1 = Util.GetComponent<UILabel>(layoutRestTime, "Label_Title");
									Util.SetText(label1, Util.GetGuiText("$fld_plei_001"));
									UILabel label2 = Util.GetComponent<UILabel>(layoutRestTime, "Label_Count");
									Util.SetText(label2, Util.GetGuiText("$field_info_39"));
								} else {
									layoutRestTime.SetActive(false);
								}
							}
							m_RegionCampaignDisplay.ShowHideLayoutControl(true, false);
						} else if( regionType == Field.Api.RegionType.Hunt && !string.IsNullOrEmpty(regionTag.GetHint()) ) { 	// シード表示
							if(layoutSekiban) {
								layoutSekiban.SetActive(false);
							}
							if(layoutRestTime) {
								layoutRestTime.SetActive(false);
							}
							if(layoutCampainInfo)
							{
								layoutCampainInfo.SetActive(true);
								// まずは表示項目のデフォルトを入れる
								var dayOfWeek		 = new System.DayOfWeek[]{System.DayOfWeek.Sunday,System.DayOfWeek.Monday,System.DayOfWeek.Tuesday,System.DayOfWeek.Wednesday,System.DayOfWeek.Thursday,System.DayOfWeek.Friday,System.DayOfWeek.Saturday};
								var dayOfWeekDiffuse = new float[] {1.0f                  ,1.0f                  ,1.0f                   ,1.0f                     ,1.0f                    ,1.0f                ,1.0f};
								var dayOfWeekSeed	 = new string[          dayOfWeek.Length];
								// The icon names are in the same order as the rate getters below.
								var seedAtlasName	 = new string[]{"icon_Seed_fire","icon_Seed_water","icon_Seed_wind"        ,"icon_Seed_earth"        ,"icon_Seed_light"       ,"icon_Seed_dark"    ,"icon_Seed_rainbow"};
								// データシートで検索
								var birthDay = Db.Api.GetUTCDate();
								int today = 0;
								// Follows GetNextKey from record to record until the chain ends or
								// all seven days have an icon.
								for(CampaignSheet.CampaignRecord profst = CampaignSheet.Find(regionTag.GetHint()); profst != null; profst = CampaignSheet.Find(profst.GetNextKey()))
								{
									ulong term_start = (ulong)profst.GetTermStart();
									ulong term_end   = (ulong)profst.GetTermEnd();
									bool  bingo      = true;
									if(term_start>0 && term_end>0) {
										var dt_start = Ixrelin.Db.Api.GetAppUTCTimeFromTime(term_start);
										var dt_end   = Ixrelin.Db.Api.GetAppUTCTimeFromTime(term_end);
										if(!(dt_start <= birthDay && birthDay < dt_end)) {
											bingo = false;
										}
									}
									if(bingo)
									{
										// The record is placed on the lowest weekday bit of its
										// mask: mask 6 (bits 1 and 2) puts it on Monday, and mask
										// 0 leaves the index at Sunday.
										int index			     = 0;
										for(int i=0;i<dayOfWeek.Length;i++) {
											if (((1<<(int)dayOfWeek[i]) & profst.GetDayOfWeekMask()) != 0) {
												index = (int)dayOfWeek[i];
												break;
											}
										}
										// The first record placed on a day wins, and later records
										// never overwrite it.
										if(string.IsNullOrEmpty(dayOfWeekSeed[index]))
										{
											var rate = new float[]{profst.GetFireRate(),
																   profst.GetWaterRate(),
																   profst.GetWindRate(),
																   profst.GetEarthRate(),
																   profst.GetLightRate(),
																   profst.GetDarkRate(),
																   profst.GetRainbowRate()};
											// The first positive rate chooses both the displayed
											// value and the icon. With rates 0, 0, 1.5 and so on,
											// the day shows 1.5 with the third icon.
											for(int i=0;i<rate.Length;i++)
											{
												var r = rate[i];
												if(r > 0)
												{
													dayOfWeekDiffuse[index] = r;
													dayOfWeekSeed   [index] = seedAtlasName[i];
													// If the record's mask includes today's local
													// weekday, the slot it was placed on is highlighted
													// as today.
													var dow = (int)Ixrelin.Db.Api.GetLocalDate().DayOfWeek;
													if ((profst.GetDayOfWeekMask() & (1<<dow)) != 0) {
														today     = index;
													}
													break;
												}
											}
										}
									}
									bool all_filled = true;
									for(int i=0;i<dayOfWeekSeed.Length;i++)
									{
										if(string.IsNullOrEmpty(dayOfWeekSeed[i]))
										{
											all_filled = false;
											break;
										}
									}
									if(all_filled){break;}
								}
								{
									// Layout keys are Week7 for Sunday and Week1 to Week6 for
									// Monday to Saturday, so array index i matches DayOfWeek value
									// i.
									var                     day_name_key   = new string[]{"Week7"                  ,"Week1"                  ,"Week2"                  ,"Week3"               ,"Week4"                 ,"Week5"           ,"Week6"};
									var                     day_name_value = new string[]{"$week_sun"              ,"$week_mon"              ,"$week_tue"              ,"$week_wed"           ,"$week_thu"             ,"$week_fri"       ,"$week_sat"};
									for(int i=0;i<day_name_key.Length;i++) {
										Transform weekTrans = Util.FindAllChildren(layoutCampainInfo, day_name_key[i]);
										if( weekTrans != null ) {
											var sprite      = Util.GetComponent<UISprite>(weekTrans.gameObject, "Sprite_Base");
											var labelWeek   = Util.GetComponent<UILabel> (weekTrans.gameObject, "Label_Week");
											var labelDiffuse= Util.GetComponent<UILabel> (weekTrans.gameObject, "Label_Num");
											var spriteIcon  = Util.GetComponent<UISprite>(weekTrans.gameObject, "Sprite_Icon");
											Util.SetText(labelWeek,Util.GetGuiText(day_name_value[i]));
											string seedvalue = string.Format(Util.GetGuiText("$wldmp_camp_002").GetText(),dayOfWeekDiffuse[i]);
											Util.SetText(labelDiffuse,Util.GetGuiText(seedvalue));
											Util.SetSprite(spriteIcon,dayOfWeekSeed[i]);
											// Today is drawn at full alpha, and the other days are
											// dimmed to 0.3 for the base and 0.7 for text and
											// icon.
											var shutter = (i == today ? 1.0f : 0.3f);
											var diffuse = (i == today ? 1.0f : 0.7f);
											sprite.alpha      = shutter;
											labelWeek.alpha   = diffuse;
											labelDiffuse.alpha= diffuse;
											spriteIcon.alpha  = diffuse;
										}
									}
									{
										var text = Util.GetComponent<UILabel> (layoutCampainInfo.gameObject, "Label_Title");
										Util.SetText(text, Util.GetGuiText("$wldmp_camp_001"));
									}
								}
							}
							if(layoutInfoLabel) {
								UILabel label1 = Util.GetComponent<UILabel>(layoutInfoLabel, "Label_Description");
								var huntSheet = CampaignSheet.Find(regionTag.GetHint());
								if(huntSheet != null) {
									Util.SetText(label1, Util.GetGuiText(huntSheet.GetDescription()));
								}
								layoutInfoLabel.SetActive(true);
							}
							m_RegionCampaignDisplay.ShowHideLayoutControl(true, false);
						} else {
							// Other region types hide the campaign panel.
							m_RegionCampaignDisplay.ShowHideLayoutControl(false, false);
						}
					// Finds the nearest enabled region after and before currentId in group order.
					// If currentId is not in the list, IndexOf gives -1: the forward search starts
					// at index 0 and no previous region is found.
					int indexofCurrent = regionButton.idList.IndexOf(regionButton.currentId);
					string nextId = null;
					for(int i = indexofCurrent + 1; i < regionButton.idList.Count; ++i)
					{
						if(Db.Api.IsEnableRegion(regionButton.idList[i]))
						{
							nextId = regionButton.idList[i];
							break;
						}
					}
					string prevId = null;
					for(int i = indexofCurrent - 1; i >= 0; --i)
					{
						if(Db.Api.IsEnableRegion(regionButton.idList[i]))
						{
							prevId = regionButton.idList[i];
							break;
						}
					}
					int viewEableZoneTagCount = 0;
					for(int i = 0; i < regionButton.idList.Count; ++i)
					{
						if(Db.Api.IsEnableRegion(regionButton.idList[i]))
						{
							viewEableZoneTagCount++;
						}
					}
					// With two or more enabled regions, the three fixed buttons are hidden because
					// the scrolling list built on click replaces them. Otherwise Button_01 to
					// Button_03 show current, next and previous, and a lone region leaves the last
					// two empty.
					if(viewEableZoneTagCount >= 2)
					{
						var regionDetaillayout = new string[]{"Button_01","Button_02","Button_03"};
						for(int i=0; i<regionDetaillayout.Length; i++)
						{
							GameObject button = m_RegionDetailMenu.GetLayoutControl( regionDetaillayout[i] );
							Util.SetActive(button, false);
						}
					}
					else
					{
						var regionDetaillayout = new[]{regionButton.currentId,nextId,prevId};
						var layoutkey = new string[]{"Button_01","Button_02","Button_03"};

						for(int i=0; i<layoutkey.Length; i++){
							GameObject button = m_RegionDetailMenu.GetLayoutControl( layoutkey[i] );
							string regionId = regionDetaillayout[i];
							bool bMainButton = (i == 0);
							// Side buttons are drawn slightly transparent compared with the main
							// one.
							float alpha = bMainButton ? 1.0f : 0.80f;
							if(button != null) {
								if(!string.IsNullOrEmpty(regionId))
								{
									var regionData = SheetData2.Find(regionId);
									var button2 = Util.GetComponent<UIButton>(button, "Button");
									button2.defaultColor = color;
									button2.disabledColor = color;
									button2.hover = pressedcolor;
									button2.pressed = pressedcolor;
									var lineup = Util.FindAllChildren(button, "lineUP");
									var line12 = Util.GetComponent<UISprite>(lineup.gameObject, "line1_2");
									line12.color = backcolor;
									var linedown = Util.FindAllChildren(button, "lineDown");
									var line12_2 = Util.GetComponent<UISprite>(linedown.gameObject, "line1_2");
									line12_2.color = backcolor;
									var sub	= Util.GetComponent<UILabel>(button, "SubTilte");
									Util.SetText(sub, Util.GetGuiText(regionData.GetColorCode()));
									sub.gradientBottom = textcolor;
									var subbase = Util.GetComponent<UISprite>(sub.gameObject, "Base");
									subbase.color = backcolor;
									// Only the main button shows the subtitle.
									sub.gameObject.SetActive(bMainButton);
									var bg		= Util.GetComponent<UISprite>(button, "bg");
									bg.color = pressedcolor;
									var title	= Util.GetComponent<UILabel>(button, "Title");
									Util.SetText(title, Util.GetGuiText(regionData.GetPrefab()));
									title.gradientBottom = textcolor;
									title.effectColor    = textEffectColor;
									var time	= Util.GetComponent<UISprite>(button, "Icon_Time");
									time.gameObject.SetActive( false );
									var clear	= Util.GetComponent<UISprite>(button, "Icon_AllClear");
									clear.gameObject.SetActive(Db.Api.IsRegionCompleted(regionData.GetScore()));
									var captionClear = Util.GetComponent<UILabel>(button.gameObject, "Clear");
									Util.SetText(captionClear, Util.GetGuiText("$wldmp_sys_002"));
									captionClear.gameObject.SetActive( Db.Api.IsRegionCleared(regionData.GetScore()) );
									var captionNew = Util.GetComponent<UILabel>(button, "New");
									Util.SetText(captionNew, Util.GetGuiText("$wldmp_sys_001"));
									bool bNew = Db.Api.IsNewRegion(regionId);
									captionNew.gameObject.SetActive(bNew);

									var captionHuntCount = Util.GetComponent<UILabel>(button.gameObject, "Clear2");
									int meat = Db.Api.GetClearGadgetCountChallengeRegion(regionData.GetScore());
									string setClearString = string.Format(Util.GetGuiText("$wldmp_sys_003").GetText(),meat);
									Util.SetText(captionHuntCount, Util.GetGuiText(setClearString));
									captionHuntCount.gameObject.SetActive(meat > 0);

									// 期間表示はやめます
									var period  = Util.GetComponent<UILabel>(button, "Period");
									period.gameObject.SetActive(false);
									// 移動先ボタンアクティブ
									button.SetActive(true);

									// When the menu is already visible, as when it is set up again
									// after a list change, the Show action is played and the
									// collider re-enabled at once.
									if(m_RegionDetailMenu.gameObject.activeInHierarchy)
									{
										Util.PlayAction(button, Gui.Constants.Action.Show, 1.0f);
										Util.SetColliderEnable(button, true);
									}
								}
								else
								{
									button.SetActive( false );
								}
								// Alpha is set through a UISprite on the button object, which is
								// added if missing.
								UISprite alphaSprite = button.GetComponent<UISprite>();
								if(alphaSprite == null)
								{
									alphaSprite = button.AddComponent<UISprite>();
								}
								alphaSprite.alpha = alpha;
							}
						}
					}
					if(!m_RegionDetailMenu.gameObject.activeInHierarchy)
					{
						m_RegionDetailMenu.ShowHideLayoutControl( true, false );
					}
					{
						// Opened globe groups are hidden while the detail is open. When WaitSelect
						// returns, the late update shows them again according to distance.
						System.Collections.Generic.Dictionary<string, RegionButton>.Enumerator iter = m_RegionButtonCollection.GetEnumerator();
						while(iter.MoveNext()) {
							if(iter.Current.Value.dataOnly){continue;}
							if(iter.Current.Value.menu != null)
							{
								if(iter.Current.Value.opened)
								{
									if(iter.Current.Value.menu.gameObject.activeInHierarchy)
									{
										iter.Current.Value.menu.ShowHideLayoutControl(false, false);
									}
								}
							}
						}
					}
					// The full-list button is hidden and the back button shown, so back leads into
					// OnBackButtonClick.
					Util.SetActive(m_FullListButon.gameObject, false);
					GuiManager.Instance.MainMenuShowHideBackButton(true);

					// From the full list, the camera turns over 0.5 s to put the marker of the
					// region's root group, found through the parent key, at viewport point (0.2,
					// 0.29).
					if(m_SelectButtonId == "FullList"){
						var mark = regionButton.currentId;
						var key = SheetData2.Find( mark );
						if(!string.IsNullOrEmpty(key.GetNameKey())) {
							mark = key.GetNameKey();
						}
						RegionButton mybutton = null;
						if(m_RegionButtonCollection.TryGetValue(mark, out mybutton)) {
							_turnCameraWorldPosToScreenPos( mybutton.worldMarker.transform.position, new Vector2(0.2f, 0.29f), 0.5f );
						}
					}
					m_Status = Status.WaitRegionDetail;
				}
				else { m_Status = Status.WaitSelect; }
				break;
			}
			case Status.WaitRegionDetail_HideInfo:
				// Runs once the info panel has hidden. The detail atlas is unloaded when the
				// selected region has a picture, so the new picture can be loaded.
				if(m_RegionInfoDisplay.IsShowHideLoopLayoutControl(false)) {
					RegionButton regionButton;
					if ( m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) && m_RegionDetailAtlas != null )
					{
						SheetData2.DataRecord regionTag = SheetData2.Find(regionButton.currentId);
						if( regionTag != null && regionTag.GetWeight() > 0 ) {
							m_RegionDetailAtlas.UnLoadResource();
						}
					}
					m_Status = Status.WaitRegionDetail_AtlasLoad;
				}
				break;
			// Starts the new load as soon as the atlas reports unloaded and waits while the unload
			// is still in progress. Regions without a picture go straight back to
			// ShowRegionDetail.
			case Status.WaitRegionDetail_AtlasLoad: {
				RegionButton regionButton;
				if ( m_RegionDetailAtlas != null && m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) ) {
					SheetData2.DataRecord regionTag = SheetData2.Find(regionButton.currentId);
					if( regionTag != null && regionTag.GetWeight() > 0 ) {
						if(m_RegionDetailAtlas.IsUnLoaded())
						{
							m_RegionDetailAtlas.LoadResource(regionTag.GetWeight());
						} else {
							break;
						}
					}
				}
				m_Status = Status.ShowRegionDetail;
				break;
			}
			case Status.WaitRegionDetail: {
				RegionButton regionButton;
				if( m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) ) {
					// While a countdown row is visible, it is refreshed every frame from the Bonus
					// or Daily rest time. At zero it is clamped, written once and then hidden.
					GameObject layoutRestTime = m_RegionCampaignDisplay.GetLayoutControl("UniqueName");
					if(layoutRestTime != null && layoutRestTime.activeInHierarchy && m_CampainRestTimeLabel[0] != null) {
						SheetData2.DataRecord regionTag = SheetData2.Find(regionButton.currentId);
						var regionType = (Field.Api.RegionType)regionTag.GetCost();
						var ts = System.TimeSpan.Zero;
						if(regionType == Field.Api.RegionType.Bonus) {
							ts = Db.Api.GetBonusRegionRestTime(regionTag.GetScore());
						} else if( regionType == Field.Api.RegionType.Daily )  {
							ts = Db.Api.GetPleiadesRestTime();
						}
						var tsover = false;
						if(ts <= System.TimeSpan.Zero) {
							ts = System.TimeSpan.Zero;
							tsover = true;
						}
						string[] timestrs = Util.GetTimeString(ts);
						// A top-unit string of "0" hides the higher-unit pair, so only the lower
						// unit stays visible.
						if(timestrs[0] == "0") {
							// 上位の単位が0の時は表示しない
							m_CampainRestTimeLabel[0].gameObject.SetActive(false);
							m_CampainRestTimeLabel[1].gameObject.SetActive(false);
						}
						Util.SetText(m_CampainRestTimeLabel[0], Util.GetGuiText(timestrs[0]));
						Util.SetText(m_CampainRestTimeLabel[1], Util.GetGuiText(timestrs[1]));
						Util.SetText(m_CampainRestTimeLabel[2], Util.GetGuiText(timestrs[2]));
						Util.SetText(m_CampainRestTimeLabel[3], Util.GetGuiText(timestrs[3]));
						if(tsover) {
							layoutRestTime.SetActive(false);
						}
					}

					{// ユーザがリストから移動先を変更した場合、選択中のリージョンを再セットアップ
						// When the user scrolls the list to another region, the selection changes,
						// which starts the hide, reload and re-setup sequence.
						var current = m_MapButtonControl2List.GetItem( m_MapButtonControl2List.CurrentIndex ) as GuiWorldMapButtonControl2List.Item;
						if(current != null && current.RegionId != regionButton.currentId)
						{
							UpdateSelectButtonCurrentId(current.RegionId);
						}
					}
				}
				break;
			}
			case Status.AskBonusRegionJump:
			{
				// A fresh ask always starts without the reset flag. The back button is turned off
				// while the popup is open.
				_resetBonusRegion = false;
				_CreateBonusWindow(false, "_PopupBonusRegion");
				// ポップアップ出したので戻るボタンを一時切る
				GuiManager.Instance.MainMenuShowHideBackButton(false);
				m_Status = Status.WaitBonusRegionJumpAnswer;
				break;
			}
			case Status.WaitBonusRegionJumpAnswer:
			{
				// The popup countdown runs every frame, and when time runs out the popup closes
				// through CancelBonus.
				_UpdateBonusRestTime();
				break;
			}
			case Status.AskBonusRegionResetJump:
			{
				// Forced to the key or no-key window, so the timed window and its Reset button are
				// not offered a second time.
				_CreateBonusWindow(true, "_PopupBonusRegion2");

				// ポップアップ出したので戻るボタンを一時切る
				GuiManager.Instance.MainMenuShowHideBackButton(false);
				m_Status = Status.WaitBonusRegionResetJumpAnswer;
				break;
			}
			case Status.WaitBonusRegionResetJumpAnswer:
			{
				_UpdateBonusRestTime();
				break;
			}
			case Status.WaitRegionChange:
			{
				// Waits for the change request sent by _changeRegion.
				if(App.Api.IsExistTaskId(m_TaskId)){ return; }
			
				var regionData = SheetData2.Find( Db.Api.GetUninitRegionName() );
				// Uninit holds the region the player was in before the request. Jumping to that
				// same region goes back home unless its GetCost value is 1, the case treated as a
				// bonus region.
				if(_SelectRegionName == Db.Api.GetUninitRegionName() && regionData.GetCost() != 1)
				{// 同じゾーンに飛んだ時はだめ　ボーナスリージョンだけは同じゾーンに飛べるので例外
					GuiManager.Instance.MainMenuShowHideBackButton(false);
					GuiManager.Instance.BackToHomeTab();
					m_Status = Status.WaitHome;
				}
				else
				{
					m_TaskId = 0;
					// Moves to the requested region and plays the warp sound. A region change is
					// recorded here, so WaitHide leaves the music playing.
					Ixrelin.Zone.Api.MoveToNextRegion();
					GuiManager.Instance._OnZoneStateRegionJumpRequest();
					m_RegionChanged = true;
					Sound.Api.CreateSound(
						Sound.SoundManager.SoundCategory.Gui,
						Sound.Api.GetResidentResourceName(),
						"system_se_worldregion_warp",
						1.0f, 0, 0, false, -1, 1.0f);

					// 戻るボタンを一時切る
					GuiManager.Instance.MainMenuShowHideBackButton(false);

					m_Status = Status.WaitZoneJump;
				}
				break;
			}
			case Status.WaitMaintenanceAnswer:
				// A non-negative result means the message box was answered, and the detail view
				// comes back.
				var answer = Util.CheckMessageBox(ref m_MsgHandle);
				if(answer >= 0)
				{
					m_Status = Status.WaitRegionDetail;
				}
				break;
		}
	}

	/// <summary>
	/// 戻るボタンが押されたとき
	/// </summary>
	public override bool OnBackButtonClick()
	{
		// Back is handled here only while the detail is shown. It hides the three panels, unloads
		// the picture, clears the list, restores the full-list button and returns true to consume
		// the press. Other states defer to the base.
		switch( m_Status )
		{
			case Status.WaitRegionDetail:	//リージョン詳細情報を表示していた時
			{
				m_SelectRegion = -1;
				m_RegionDetailMenu.ShowHideLayoutControl( false, false );
				m_RegionInfoDisplay.ShowHideLayoutControl( false, false );
				m_RegionCampaignDisplay.ShowHideLayoutControl( false, false );
				m_Status  = Status.WaitSelect;

				GuiManager.Instance.MainMenuShowHideBackButton(false);
				m_RegionDetailAtlas.UnLoadResource();
				m_MapButtonControl2List.Clear();
				m_MapButtonControl2List.gameObject.SetActive(false);
				Util.SetActive(m_FullListButon.gameObject, true);
				return true;
			}
		}
		return base.OnBackButtonClick();
	}

	void __OnClickRegionButton()
	{
		// Only accepted while the map is idle.
		if( m_Status != Status.WaitSelect ) { return; }
		var collider = UICamera.currentTouch.pressed;
		// The pressed collider's grandparent is the group control named "__RegionButton:<key>", so
		// index 1 of the split is the group key: "__RegionButton:abc" gives "abc".
		GameObject thisObject = collider.transform.parent.parent.gameObject;
		string[] nameParts = thisObject.name.Split(new char[]{ ':' });
		Ixrelin.Gui.Util.ConsoleLog((MainLoop.IsTTY() ? ("__OnClickRegionButton() name: " + thisObject.name) : string.Empty));
		
		m_SelectButtonId = nameParts[1];
		RegionButton regionButton;
		// The picture load starts here so that ShowRegionDetail waits less.
		if( m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) && m_RegionDetailAtlas != null ) {
			SheetData2.DataRecord regionTag = SheetData2.Find(regionButton.currentId);
			if( regionTag != null && regionTag.GetWeight() > 0 ) {
				if(m_RegionDetailAtlas.IsUnLoaded())
				{
					m_RegionDetailAtlas.LoadResource(regionTag.GetWeight());
				}
			}
		}
		Gui.Api.PlaySE( Gui.Constants.SoundEffectKind.system_se_decision_01, false );

		// The scrolling list is built only for two or more enabled regions, the same threshold
		// ShowRegionDetail uses to hide the fixed buttons.
		int viewEableZoneTagCount = 0;
		for(int i = 0; i < regionButton.idList.Count; ++i)
		{
			if(Db.Api.IsEnableRegion(regionButton.idList[i]))
			{
				viewEableZoneTagCount++;
			}
		}
		if(viewEableZoneTagCount >= 2)
		{
			m_MapButtonControl2List.Clear();
			m_MapButtonControl2List.CreateButtonList(Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_WorldMapButtonControl2.ToString()), regionButton.idList, regionButton.currentId);
		}
		m_Status = Status.ShowRegionDetail;
	}

	public void __OnClickFullListButton()
	{
		// The full list always builds the scrolling list.
		if( m_Status != Status.WaitSelect ) { return; }
		var collider = UICamera.currentTouch.pressed;
		GameObject thisObject = collider.transform.parent.parent.gameObject;
		Ixrelin.Gui.Util.ConsoleLog((MainLoop.IsTTY() ? ("__OnClickRegionButton() name: " + thisObject.name) : string.Empty));
		
		m_SelectButtonId = "FullList";
		RegionButton regionButton;
		if( m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) && m_RegionDetailAtlas != null ) {
			if(string.IsNullOrEmpty(regionButton.currentId))
			{
				// If the current region is not in the full list, the first, lowest-kind entry is
				// selected.
				regionButton.currentId = regionButton.idList[0];
			}
			SheetData2.DataRecord regionTag = SheetData2.Find(regionButton.currentId);
			if( regionTag != null && regionTag.GetWeight() > 0 ) {
				if(m_RegionDetailAtlas.IsUnLoaded())
				{
					m_RegionDetailAtlas.LoadResource(regionTag.GetWeight());
				}
			}
		}
		Gui.Api.PlaySE( Gui.Constants.SoundEffectKind.system_se_decision_01, false );
		m_MapButtonControl2List.Clear();
		m_MapButtonControl2List.CreateButtonList(Gui.Api.GetResource(GuiManager.ResourcePack.ResidentPack, GuiManager.ResidentResource.g_WorldMapButtonControl2.ToString()), regionButton.idList, regionButton.currentId);
		m_Status = Status.ShowRegionDetail;
	}

	public void UpdateSelectButtonCurrentId(string id)
	{
		// Accepted only while the detail is shown, and only for an id in the selected group. The
		// info panel is hidden first, and WaitRegionDetail_HideInfo continues from there.
		if( m_Status != Status.WaitRegionDetail ) { return; }

		RegionButton regionButton;
		if( m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) ) {
			if(regionButton.idList.Contains(id))
			{
				regionButton.currentId = id;
				m_RegionInfoDisplay.ShowHideLayoutControl( false, false );
				m_Status = Status.WaitRegionDetail_HideInfo;
			}
		}
	}

	private void _changeRegion(bool reset){
		// 現在のリージョン名の保存
		// リージョンデータ送信リクエストを発行
		Db.Api.SetUninitRegionName(Db.Api.GetRegionName());
		Db.Api.SetConnectRegion(m_SelectRegion, reset);
		// Pending region openings are sent in the same command, before the change.
		if(Db.Api.IsNeedSyncOpenRegion() || Zone.Api.IsGoToWorldMap() || (Db.DbManager.Instance._worldFlag & 1u) != 0u )
		{
			m_TaskId        = App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, "OpenRegion","ChangeRegion");
		}
		else
		{
			m_TaskId        = App.Api.AddMainAsyncCommand(NetworkManager.execCommandCoordinateWithIdentifier, "ChangeRegion");
		}
		// The collider is disabled so that no input reaches the map while the request is pending.
		Util.SetColliderEnable(gameObject, false);
		m_Status = Status.WaitRegionChange;
	}

	/// <summary>
	/// リージョン詳細に移る時
	/// </summary>
	public void __OnClickDetailButton()
	{
		// Ignored outside the detail view or while a bonus popup exists.
		if( m_Status != Status.WaitRegionDetail) { return; }
		if(_popupWindowBonus != null) { return; }

		var collider = UICamera.currentTouch.pressed;
		GameObject thisObject = collider.transform.parent.gameObject;
		Ixrelin.Gui.Util.ConsoleLog((MainLoop.IsTTY() ? ("__OnClickDetailButton() name: " + thisObject.name) : string.Empty));

		RegionButton regionButton;
		if( m_RegionButtonCollection.TryGetValue(m_SelectButtonId, out regionButton) ) {
			SheetData2.DataRecord regionTag = SheetData2.Find(regionButton.currentId);
			if( regionTag != null ) {
				// The selected number comes from the record's GetScore value. The maintenance
				// check and every bonus lookup use it.
				m_SelectRegion = regionTag.GetScore();
			}
		}
		// 選んだリージョンがメンテナンスリージョンならメッセージを出す
		if( Db.Api.IsMaintenanceRegion( m_SelectRegion ) ) {
			Util.CheckMessageBox(
				ref m_MsgHandle,
				"$msg_ttl_ext01",
				"$msg_inf_ext01",
				GuiMessageBox.Buttons.OK,
				GuiMessageBox.Skin.Default,
				false,
				null,
				Gui.Constants.SoundEffectKind.system_se_attention_01 );

			m_Status = Status.WaitMaintenanceAnswer;
			return;
		}
		// Rebuilds the region key from the number, the same way as _SelectRegionName. A GetCost
		// value of 1 asks for confirmation, and any other value changes region at once.
		string setRegionName = "region" + m_SelectRegion.ToString("D4");
		SheetData2.DataRecord nextTag = SheetData2.Find(setRegionName);
		if(nextTag.GetCost() == 1){
			// ボーナスリージョンの場合は確認する
			m_Status = Status.AskBonusRegionJump;
		} else {
			// 通常のリージョンは問答無用で移動
			_changeRegion(false);
		}
	}

	/// <summary>
	/// Countdown labels of the timed popup. They are cleared whenever the popup closes, so
	/// _UpdateBonusRestTime stops writing to them.
	/// </summary>
	UILabel[] _popupRestTimeLabel = new UILabel[] {null,null,null,null};
	void __OnPopupWindowOkClick() {
		// Taps count only in states where a popup can be open, and only once it is fully shown.
		// The popup is destroyed by name, and the change is sent with the reset flag chosen
		// earlier.
		if( m_Status != Status.WaitBonusRegionJumpAnswer &&
			m_Status != Status.WaitBonusRegionResetJumpAnswer && 
			m_Status != Status.WaitRegionDetail) { return; }
		var prod = _popupWindowBonus.GetComponent<GuiProduct>();
		if(!prod.IsShowHideLoopLayoutControl(true)) { return; }
		
		Ixrelin.Gui.Util.ConsoleLog((MainLoop.IsTTY() ? ("__OnPopupWindowOkClick() name: " + _popupWindowBonus.name) : string.Empty));
		_popupRestTimeLabel[0] = null;
		_popupRestTimeLabel[1] = null;
		_popupRestTimeLabel[2] = null;
		_popupRestTimeLabel[3] = null;
		GuiProduct proc = gameObject.GetComponent<GuiProduct>();

		proc.SetHideDestroyControl(_popupWindowBonus.name);
		_changeRegion(_resetBonusRegion);//選んだリージョンを上書き
	}
	void __OnPopupWindowResetClick() {
		Ixrelin.Gui.Util.ConsoleLog((MainLoop.IsTTY() ? ("__OnPopupWindowResetClick() name: " + _popupWindowBonus.name) : string.Empty));
		// Only the first popup offers Reset. It closes and opens the second, forced window with
		// the reset flag set.
		if( m_Status != Status.WaitBonusRegionJumpAnswer) { return; }
		var prod = _popupWindowBonus.GetComponent<GuiProduct>();
		if(!prod.IsShowHideLoopLayoutControl(true)) { return; }
		
		_popupRestTimeLabel[0] = null;
		_popupRestTimeLabel[1] = null;
		_popupRestTimeLabel[2] = null;
		_popupRestTimeLabel[3] = null;
		GuiProduct proc = gameObject.GetComponent<GuiProduct>();
		proc.SetHideDestroyControl(_popupWindowBonus.name);

		_resetBonusRegion = true;
		m_Status = Status.AskBonusRegionResetJump;
	}
	void CancelBonus(bool timeOver) {
		// Time-out always returns to the detail. Otherwise the second popup goes back to the first
		// question and the first goes back to the detail. The state changes before the shown
		// check.
		if(timeOver) {
			m_Status = Status.WaitRegionDetail;
		} else {
			switch(m_Status) {
			case Status.WaitBonusRegionJumpAnswer:
				m_Status = Status.WaitRegionDetail;
				break;
			case Status.WaitBonusRegionResetJumpAnswer:
				m_Status = Status.AskBonusRegionJump;
				break;
			case Status.WaitRegionDetail:
				break;
			default:
				return;
			}
		}
		var prod = _popupWindowBonus.GetComponent<GuiProduct>();
		if(!prod.IsShowHideLoopLayoutControl(true)) { return; }
		
		_popupRestTimeLabel[0] = null;
		_popupRestTimeLabel[1] = null;
		_popupRestTimeLabel[2] = null;
		_popupRestTimeLabel[3] = null;
		GuiProduct proc = gameObject.GetComponent<GuiProduct>();
		proc.SetHideDestroyControl(_popupWindowBonus.name);

		GuiManager.Instance.MainMenuShowHideBackButton(true);
	}
	void __OnPopupWindowCancelClick() {
		Ixrelin.Gui.Util.ConsoleLog((MainLoop.IsTTY() ? ("__OnPopupWindowCancelClick() name: " + _popupWindowBonus.name) : string.Empty));
		CancelBonus(false);
	}
	void _UpdateBonusRestTime(){
		// Counts down for the selected bonus region, clamped at zero. The popup labels and the
		// campaign labels are updated together, and when time runs out the popup closes.
		var ts = Db.Api.GetBonusRegionRestTime(m_SelectRegion);
		bool tsover = false;
		if(ts <= System.TimeSpan.Zero) {
			ts = System.TimeSpan.Zero;
			tsover = true;
		}
		string[] timestrs = Util.GetTimeString(ts);
		if(_popupRestTimeLabel[0] != null) {
			// 上位の単位が0の時は表示しない
			if(timestrs[0] == "0") {
				_popupRestTimeLabel[0].gameObject.SetActive(false);
				_popupRestTimeLabel[1].gameObject.SetActive(false);
			}
			Util.SetText(_popupRestTimeLabel[0], Util.GetGuiText(timestrs[0]));
			Util.SetText(_popupRestTimeLabel[1], Util.GetGuiText(timestrs[1]));
			Util.SetText(_popupRestTimeLabel[2], Util.GetGuiText(timestrs[2]));
			Util.SetText(_popupRestTimeLabel[3], Util.GetGuiText(timestrs[3]));
		}
		GameObject layoutRestTime = m_RegionCampaignDisplay.GetLayoutControl("UniqueName");
		if(layoutRestTime != null && layoutRestTime.activeInHierarchy && m_CampainRestTimeLabel[0] != null) {
			if(timestrs[0] == "0") {
				// 上位の単位が0の時は表示しない
				m_CampainRestTimeLabel[0].gameObject.SetActive(false);
				m_CampainRestTimeLabel[1].gameObject.SetActive(false);
			}
			Util.SetText(m_CampainRestTimeLabel[0], Util.GetGuiText(timestrs[0]));
			Util.SetText(m_CampainRestTimeLabel[1], Util.GetGuiText(timestrs[1]));
			Util.SetText(m_CampainRestTimeLabel[2], Util.GetGuiText(timestrs[2]));
			Util.SetText(m_CampainRestTimeLabel[3], Util.GetGuiText(timestrs[3]));
		}
		if(tsover) {
			CancelBonus(true);
		}
	}

	void _CreateBonusWindow(bool forceSimpleJumpWindow,string instanceName) {
		// Three popup variants: timed entry with a Reset button while time remains and the window
		// is not forced; key-consuming entry when the player holds at least entryKeyCount keys
		// (fallback 5); otherwise a no-key window whose only button is Cancel.
		string setRegionName = "region" + m_SelectRegion.ToString("D4");
		SheetData2.DataRecord nextTag = SheetData2.Find(setRegionName);
		int setDepth = 100;
		var ts = Db.Api.GetBonusRegionRestTime(m_SelectRegion);

		var bonusKeySheet     = Ixrelin.DataSheet.StringRecordSheet.Find("iBonusKey");
		UILabel label1 = null;
		var labelValue1= string.Empty;
		UILabel label2 = null;
		var labelValue2= string.Empty;
		UILabel label3 = null;
		UILabel label4 = null;
		UILabel label5 = null;
		UILabel label6 = null;
		UILabel label7 = null;
		GameObject UniqueName03 = null;
		GameObject UniqueName04 = null;
		GameObject UniqueName05 = null;

		var entryKeyCount = Ixrelin.Field.Api.GetResidentInteger("BonusRegionEntryKeyCount",5);

		var entryButton = "$area_mns_trp";		// ワープする

		if(ts > System.TimeSpan.Zero && !forceSimpleJumpWindow) {	// 挑戦可能な時間
			//通常ワープ生成、数値セット
			_popupWindowBonus = CreateControl(
				Gui.GuiManager.ResourcePack.ResidentPack,
				Gui.GuiManager.ResidentResource.g_LayoutFieldBonusTelepoTimeWindow.ToString(),
				instanceName,
				new GuiProduct.CreateControlInstanceArg(gameObject, 0));
			var prod = Util.GetProduct<GuiProduct>(_popupWindowBonus);
			var panel = prod.gameObject.AddComponent<UIPanel>();
			panel.depth = GuiManager.Instance.GetPanelDepth(Gui.Constants.PanelKind.MessageBox);
			prod.ShowHideLayoutControl(true, false);

			var regTag = prod.GetLayoutControl("UniqueName");
			label1     = Util.GetComponent<UILabel>(regTag,"Label_header", false);
			labelValue1 = new Gui.GuiText("$msg_title_011").GetText();

			var bonOkTag  = prod.GetLayoutControl("UniqueName_01");
			label2     = Util.GetComponent<UILabel>(bonOkTag,"Label_header", false);
			labelValue2 = new Gui.GuiText("$area_msg_011").GetText();

			var bonInfTag = prod.GetLayoutControl("UniqueName_07");
			label3     = Util.GetComponent<UILabel>(bonInfTag,"Label_header", false);

			var rstTimTag = prod.GetLayoutControl("UniqueName_04");
			label7     = Util.GetComponent<UILabel>(rstTimTag,"Label_Title", false);
			_popupRestTimeLabel[0] = Util.GetComponent<UILabel>(rstTimTag,"Label_Time2", false);
			_popupRestTimeLabel[1] = Util.GetComponent<UILabel>(rstTimTag,"Label_Unit2", false);
			_popupRestTimeLabel[2] = Util.GetComponent<UILabel>(rstTimTag,"Label_Time1", false);
			_popupRestTimeLabel[3] = Util.GetComponent<UILabel>(rstTimTag,"Label_Unit1", false);

			UniqueName03     = prod.GetLayoutControl("UniqueName_02");
			entryButton = "$button_trp_b"; // 入る
		
			UniqueName04 = prod.GetLayoutControl("Button_Reset");
			UniqueName05 = prod.GetLayoutControl("UniqueName_05");
			
			
		} else if(Db.DbManager.Instance.bonusRegionKey >= entryKeyCount) { //キー、所持数チェック
			//キー消費ワープ生成、数値セット
			_popupWindowBonus = CreateControl(
				Gui.GuiManager.ResourcePack.ResidentPack,
				Gui.GuiManager.ResidentResource.g_LayoutFieldBonusTelepoWindow.ToString(),
				instanceName,
				new GuiProduct.CreateControlInstanceArg(gameObject, 0));
			var prod = Util.GetProduct<GuiProduct>(_popupWindowBonus);
			var panel = prod.gameObject.AddComponent<UIPanel>();
			panel.depth = GuiManager.Instance.GetPanelDepth(Gui.Constants.PanelKind.MessageBox);
			prod.ShowHideLayoutControl(true, false);

			var regTag = prod.GetLayoutControl("UniqueName");
			label1     = Util.GetComponent<UILabel>(regTag,"Label_header", false);
			labelValue1 = new Gui.GuiText("$msg_title_011").GetText();
			
			var bonOkTag  = prod.GetLayoutControl("UniqueName_01");
			label2     = Util.GetComponent<UILabel>(bonOkTag,"Label_header", false);
			labelValue2 = new Gui.GuiText("$area_msg_010").GetText();
			labelValue2 = string.Format(labelValue2, new Gui.GuiText(bonusKeySheet.GetStringValue1()).GetText(), new Gui.GuiFormatArg(bonusKeySheet.GetStringValue1(), entryKeyCount));
		
			var bonInfTag = prod.GetLayoutControl("UniqueName_07");
			label3     = Util.GetComponent<UILabel>(bonInfTag,"Label_header", false);
		
			var sekibanTag = prod.GetLayoutControl("Sekiban");
			label4     = Util.GetComponent<UILabel>(sekibanTag,"Label_Title", false);
			label5     = Util.GetComponent<UILabel>(sekibanTag,"Label_Num", false);
			label6     = Util.GetComponent<UILabel>(sekibanTag,"Label_x", false);

			UniqueName03 = prod.GetLayoutControl("UniqueName_02");
			UniqueName05 = prod.GetLayoutControl("UniqueName_05");
		} else { //キー、所持数チェック
			//NoKey生成
			_popupWindowBonus = CreateControl(
				Gui.GuiManager.ResourcePack.ResidentPack,
				Gui.GuiManager.ResidentResource.g_LayoutFieldBonusTelepoNoWindow.ToString(),
				instanceName,
				new GuiProduct.CreateControlInstanceArg(gameObject, 0));
			var prod = Util.GetProduct<GuiProduct>(_popupWindowBonus);
			var panel = prod.gameObject.AddComponent<UIPanel>();
			panel.depth = GuiManager.Instance.GetPanelDepth(Gui.Constants.PanelKind.MessageBox);
			prod.ShowHideLayoutControl(true, false);

			var regTag = prod.GetLayoutControl("UniqueName");
			label1     = Util.GetComponent<UILabel>(regTag,"Label_header", false);
			labelValue1 = new Gui.GuiText("$button_trp_b").GetText();
			
			var bonOkTag  = prod.GetLayoutControl("UniqueName_01");
			label2     = Util.GetComponent<UILabel>(bonOkTag,"Label_header", false);
			labelValue2 = new Gui.GuiText("$area_msg_012").GetText();
			labelValue2 = string.Format(labelValue2, new Gui.GuiText(bonusKeySheet.GetStringValue1()).GetText(), new Gui.GuiFormatArg(bonusKeySheet.GetStringValue1(), entryKeyCount));

			var bonInfTag = prod.GetLayoutControl("UniqueName_06");
			label3     = Util.GetComponent<UILabel>(bonInfTag,"Label_header", false);

			var sekibanTag = prod.GetLayoutControl("Sekiban");
			label4     = Util.GetComponent<UILabel>(sekibanTag,"Label_Title", false);
			label5     = Util.GetComponent<UILabel>(sekibanTag,"Label_Num", false);
			label6     = Util.GetComponent<UILabel>(sekibanTag,"Label_x", false);
			
			UniqueName05 = prod.GetLayoutControl("UniqueName_02");
		}
		// Each variant gets a message-box panel depth, a collision mask behind it, no show action
		// and sort 100.
		Ixrelin.Gui.GuiManager.Instance.CreateCollisionMask(_popupWindowBonus,false);
		GuiProduct prod2 = Ixrelin.Gui.Util.GetProduct<GuiProduct>(_popupWindowBonus);
		prod2.SkipShowAction = true;

		Gui.Api.SetupSort( _popupWindowBonus	,setDepth);
		if(label1 != null){
			Ixrelin.Gui.Util.SetText( label1, Ixrelin.Gui.Util.GetGuiText(labelValue1) );
		}
		if(label2 != null){
			Ixrelin.Gui.Util.SetText( label2, Ixrelin.Gui.Util.GetGuiText(labelValue2) );
		}
		if(label3 != null){
			Ixrelin.Gui.Util.SetText( label3, Ixrelin.Gui.Util.GetGuiText(nextTag.GetPrefab()) );
		}
		if(label7 != null){
			//時間
			Ixrelin.Gui.Util.SetText( label7, Ixrelin.Gui.Util.GetGuiText("$field_info_39") );
		}
			
		// Fills the key title, count and multiplier labels where the variant has them. The timed
		// variant passes nulls.
		GuiMainMenu.UpdateDailyMissionBonusKey( null, null , label5, label6,null,label4,0);

		if(UniqueName03 != null) {
			GameObject tokBut = Util.SetUpButton(UniqueName03.gameObject, gameObject, "__OnPopupWindowOkClick",new Gui.GuiText(entryButton).GetText(),"Button");
			if( tokBut != null ) {
				Util.SetUpButtonSE( tokBut, Gui.Constants.SoundEffectKind.system_se_decision_01 );
			}
		}
		if(UniqueName04 != null) {//リセットして入る
			GameObject tokBut = Util.SetUpButton(UniqueName04.gameObject, gameObject, "__OnPopupWindowResetClick",new Gui.GuiText("$button_trp_re").GetText(),"Button");
			if( tokBut != null ) {
				Util.SetUpButtonSE( tokBut, Gui.Constants.SoundEffectKind.system_se_decision_01 );
			}
		}
		if(UniqueName05 != null) {
			GameObject tokBut = Util.SetUpButton(UniqueName05.gameObject, gameObject, "__OnPopupWindowCancelClick",new Gui.GuiText("$sys_mes_08").GetText(),"Button");
			if( tokBut != null ) {
				Util.SetUpButtonSE( tokBut, Gui.Constants.SoundEffectKind.system_se_cancel_01 );
			}
		}
	}

	protected override void OnLateUpdateProduct()
	{
		base.OnLateUpdateProduct();
		// These are cached in WaitShow, and the states that use them are only reached after that.
		var c = m_cameraManager;
		var v = m_ViewObjCamera;
		bool bBigButton    = false;
		bool bAllButton    = false;
		// Cleared every frame and set again only while a pinch or drag is going on.
		m_OnWorldMapDragging = false;
		switch (m_Status)
		{
			case Status.WaitSelect:
			{
				bBigButton = true;
				bAllButton = true;
				// A separate camera is used for ray casts so that the drag hit points keep the
				// pose from the start of the drag. It is created once from the view camera.
				if(m_RayCastCamera == null)
				{
					GameObject tok = new GameObject("RaycastCamera");
					m_RayCastCamera = tok.AddComponent<Camera>();
					m_RayCastCamera.transform.position           = v.transform.position;
					m_RayCastCamera.transform.rotation           = v.transform.rotation;
					m_RayCastCamera.depth                        = v.depth;
					m_RayCastCamera.clearFlags                   = v.clearFlags;
					m_RayCastCamera.orthographic                 = v.orthographic;
					m_RayCastCamera.orthographicSize             = v.orthographicSize;
					m_RayCastCamera.useOcclusionCulling          = v.useOcclusionCulling;
					m_RayCastCamera.nearClipPlane                = v.nearClipPlane;
					m_RayCastCamera.farClipPlane                 = v.farClipPlane;
					m_RayCastCamera.pixelRect                    = v.pixelRect;
					m_RayCastCamera.fieldOfView                  = v.fieldOfView;
				}
				if(UnityEngine.Input.touchCount == 2)
				{
					m_OnWorldMapDragging = true;
					if( !m_Pinching ) { _setupStartCamInfo(); }
					m_Pinching      = true; m_Flicking = false;

					Vector2 p0 = UnityEngine.Input.GetTouch( 0 ).position;
					Vector2 p1 = UnityEngine.Input.GetTouch( 1 ).position;
					// Zero means not set yet. The first pinch frame latches the start positions,
					// and _setupStartCamInfo clears them.
					if (m_StartPinchPosition0 == Vector2.zero) { m_StartPinchPosition0 = p0; }
					if (m_StartPinchPosition1 == Vector2.zero) { m_StartPinchPosition1 = p1; }

					Vector3 transEyeAim = Vector3.zero;
					Quaternion rot = Quaternion.identity;
					Vector3 scl = Vector3.one;

					// Calc zoom.
					{
						
						var p0g = c.GetPresentationPosition(p0);
						var p1g = c.GetPresentationPosition(p1);
						var y    = c.GetPresentationPosition(m_StartPinchPosition0);
						var q0    = c.GetPresentationPosition(m_StartPinchPosition1);
						Vector2 np     = p0g - p1g;
						Vector2 op    = y - q0;
						// Pinch zoom: length is the change in finger spread. The eye distance
						// becomes radius - 5 * length, normalized between near and far, with
						// Vector2.Lerp clamping. With near 2.5, far 4.8, radius 4 and spread +0.1,
						// camZ is 3.5 and the camera moves 0.5 forward.
						float   length = np.magnitude - op.magnitude;
						if(!float.IsNaN(length)) {
							var radius         = Vector3.Distance(m_StartCameraEye,Vector3.zero);
							var realDistance   = radius + (-(length) * 5.0f);
							var scale          = (realDistance- m_CamApproachNear.x) / (m_CamApproachFar.x - m_CamApproachNear.x);
							var camZ           = Vector2.Lerp(m_CamApproachNear,m_CamApproachFar,scale).x;
							transEyeAim        = m_StartCameraRot * new Vector3(0,0,radius-camZ);
						}
					}

					// Calc rotate.
					{
						var newV = (c.GetPresentationPosition(p0)-c.GetPresentationPosition(p1));
						var oldV = (c.GetPresentationPosition(m_StartPinchPosition0)-c.GetPresentationPosition(m_StartPinchPosition1));
						// Twist: the angle between the start and current finger vectors, signed by
						// the z of their cross product. It is applied about the view axis and
						// expressed in world space.
						var theta = Vector3.Angle(oldV,newV);
						if(Vector3.Cross(oldV,newV).z > 0) { theta = -theta; }
						rot = m_StartCameraRot * Quaternion.Euler(0,0,theta) * Quaternion.Inverse(m_StartCameraRot);
					}
					// Zoom and twist are combined and applied to the start pose, so each frame is
					// computed from the start, not added to the last frame.
					Matrix4x4 m = Matrix4x4.TRS( transEyeAim, rot, scl);
					m_currentAim        = m.MultiplyPoint3x4(m_StartCameraAim);
					m_currentEye        = m.MultiplyPoint3x4(m_StartCameraEye);
					m_currentUp         = m.MultiplyPoint3x4(m_StartUp);
				} else if(m_OnWorldMapClick) {
					m_OnWorldMapDragging = true;
					if (!m_Flicking)
					{
						_setupStartCamInfo();
					}
					m_Flicking = true; m_Pinching = false;
					Vector2 p0      = App.Api.GetTouchEmulatePosition();
							p0      = c.GetPresentationPosition(p0);
					// One-finger drag: the ray from the raycast camera hits the globe under the
					// finger.
					Ray ray         = m_RayCastCamera.ViewportPointToRay(new Vector3(p0.x, p0.y,0));
					RaycastHit cast;
					cast            = new RaycastHit();
					if(Physics.Raycast(ray, out cast))
					{
						// 回転途中の時はm_RayCastCameraの姿勢が変化しているので開始時姿勢に補正します
						var currentPos = m_StartCameraRot * Quaternion.Inverse(m_RayCastCamera.transform.rotation) * cast.point;
						var start2Camvec  = m_StartPos   - m_Earth.transform.position;
						var current2Cam = currentPos - m_Earth.transform.position;
						Debug.DrawLine(m_RayCastCamera.transform.position,m_StartPos,Color.green);
						Debug.DrawLine(m_RayCastCamera.transform.position,currentPos,Color.red);
						var rot         = Quaternion.FromToRotation(current2Cam, start2Camvec);
						m_currentAim    = rot * m_StartCameraAim;
						m_currentEye    = rot * m_StartCameraEye;
						m_currentUp     = rot * m_StartUp;
						Debug.DrawLine(m_currentAim,m_currentEye,Color.yellow);

						// 最後のドラッグ情報から、どのくらいワールドマップを回転させるかを算出してドラッグ終了後の慣性に利用します(実際にはドラッグ終了後変化するので大体です)
						var lastPos              = m_PrevPos     - m_Earth.transform.position;
						// The inertia angle comes from the previous hit. Below 0.1° an older memo
						// point is used instead, so tiny steps do not zero the speed.
						var angle = Vector3.Angle(current2Cam,lastPos);
						if(angle < 0.1f) {
							lastPos  = m_PrevPosMemo - m_Earth.transform.position;
							angle = Vector3.Angle(current2Cam,lastPos);
							m_PrevPosMemo = currentPos;
						}
						m_AngleMemo    = angle;
						Vector3 eulerRot;
						// The angle is capped at c_MaxAngularSpeed by slerping: an 8° step is
						// slerped by 0.5 to 4°.
						if(angle > c_MaxAngularSpeed) {
							var newlastPos = Vector3.Slerp(lastPos,current2Cam,c_MaxAngularSpeed / angle);
							var subRot           = Quaternion.FromToRotation(newlastPos, lastPos);
							eulerRot             = subRot.eulerAngles;
						} else {
							var subRot           = Quaternion.FromToRotation(current2Cam, lastPos);
							eulerRot             = subRot.eulerAngles;
						}
						// Euler angles are wrapped into -180..180 and divided by the frame time to
						// get degrees per second. The decay timer restarts at c_stopTime.
						eulerRot.y = eulerRot.y > 180.0f ? eulerRot.y - 360.0f : eulerRot.y;
						eulerRot.x = eulerRot.x > 180.0f ? eulerRot.x - 360.0f : eulerRot.x;
						eulerRot.z = eulerRot.z > 180.0f ? eulerRot.z - 360.0f : eulerRot.z;
						m_LeftRot =  eulerRot / App.Api.GetDeltaTime();
						m_LeftTimer = c_stopTime;
						m_PrevPos = currentPos;
					}
				} else {
					m_Flicking = false; m_Pinching = false;
					// After release, rotation decays. With t = remaining / 4 and weight = 1 - t³,
					// one second after release t is 0.75, the weight is about 0.578, and about 42%
					// of the speed is applied.
					if(m_LeftTimer > 0){
						m_LeftTimer -= App.Api.GetDeltaTime();
						if(m_LeftTimer < 0) {m_LeftTimer = 0.0f;}
						float t = m_LeftTimer / c_stopTime;
						float t2 = 1.0f - t * t * t;
						Vector3 realRot = Vector3.Lerp(m_LeftRot * App.Api.GetDeltaTime(),Vector3.zero,t2);
						var q = Quaternion.Euler(realRot);
						m_currentAim    = q * m_currentAim;
						m_currentEye    = q * m_currentEye;
						m_currentUp     = q * m_currentUp;
					}
				}
			}
			break;
			// Reveal states place and resize every group. WaitRegionDetail only places groups and
			// updates the current mark.
			case Status.WaitOpenRegion:
			{
				bAllButton = true;
				bBigButton = true;
				break;
			}
			case Status.CheckOpenRegion:
			{
				bAllButton = true;
				bBigButton = true;
				break;
			}
			case Status.WaitRegionDetail:
			{
				bBigButton = true;
				break;
			}
		}
		if (m_worldMapCamera != null)
		{
			// Interpolation: progress is elapsed / duration, eased, and slerped from no rotation
			// to m_interpQuat, then applied to the pose snapshot. Roll is passed as 0. When it
			// ends, the else branch shows m_current, which already holds the final pose.
			if(m_interp){
				m_interpSec += App.Api.GetDeltaTime();
				float perc = 1.0f;
				if(m_interpEndSec != 0) {
					perc = m_interpSec / m_interpEndSec;
				}
				if(perc >= 1.0f){
					perc = 1.0f;
					m_interp = false;
				}
				Vector3 pos2 = Vector3.zero;
				Vector3 pos3 = Vector3.zero;
				float rot2 = 0.0f;
				Vector3 up = Vector3.up;
				perc = Field.Api.GetCurveValue(Field.Api.CurveType.FastInSlowOut, perc, 0.0f, 0.0f);
				var rot = Quaternion.Slerp(Quaternion.identity,m_interpQuat,perc);
				pos2 = rot * m_interpEye;
				pos3 = rot * m_interpAim;
				up   = rot * m_interpUp;
				m_worldMapCamera.SetCamera(pos2, pos3, rot2, up);
			} else {
				m_worldMapCamera.SetCamera(m_currentEye, m_currentAim, m_currentRoll, m_currentUp);
			}
		}
		if(bAllButton || bBigButton)
		{
			bool atleastAddCurrentMark = false;
			foreach(var pair in m_RegionButtonCollection)
			{
				RegionButton myButton = pair.Value;
				if(myButton.dataOnly){continue;}
				if(myButton.menu == null) {continue;}
				// Each group follows its marker, sized from the screen and guiRegionCount.
				Ixrelin.Gui.Util.SetTransformGuiPos(
					myButton.menu.gameObject,
					myButton.worldMarker.transform,
					Vector3.zero,
					new Vector2(m_ScreenSize.x * BUTTON_WIDTH_SCALE, m_ScreenSize.y * (BUTTON_HEIGHT_SCALE + ((myButton.guiRegionCount-1) * BUTTON_BROTHER_REGION_HEIGHT_SCALE))));
				{
					if(!myButton.opened) {continue;}
					// A group is shown when its marker is within 0.82 of the camera's distance
					// from the origin, which roughly covers the near side of the globe, and hidden
					// otherwise. Only opened groups are handled.
					var mag = (myButton.worldMarker.transform.position - v.transform.position).magnitude;
					if(bAllButton)
					{
						bool toBig = mag <= v.transform.position.magnitude * 0.82f;
						if(myButton.menu.IsShowHideLoopLayoutControl(true) && !toBig) {
							myButton.menu.ShowHideLayoutControl(false, false);
						}
						else if(myButton.menu.IsShowHideLoopLayoutControl(false) && toBig) {
							myButton.menu.ShowHideLayoutControl(true, false);
						}
					}
					// The current-region icon appears when the marker is no farther than the
					// camera is from the origin, 0.2 below it in GUI offset.
					if(bBigButton && myButton.idList.Contains(Db.Api.GetRegionName())) {
						atleastAddCurrentMark = true;
						// カメラから見て地球の表側にある場合はマークを出す
						if(mag <= v.transform.position.magnitude) {
							m_CurrentRegionIcon.SetActive(true);
							Util.SetTransformGuiPos(m_CurrentRegionIcon,myButton.worldMarker.transform,Vector3.zero,new Vector2(0.0f, -0.2f));
						} else {
							m_CurrentRegionIcon.SetActive(false);
						}
					}
				}
			}
			// If no group contains the current region, the icon is hidden.
			if(!atleastAddCurrentMark) {
				m_CurrentRegionIcon.SetActive(false);
			}
		}
	}

	protected override void OnHide()
	{
		base.OnHide();
		// Any state moves to WaitHide, and teardown then waits there for the hide animation.
		m_Status = Status.WaitHide;
	}


	public override bool IsEnableTabButton(ref bool bEnableCollision) {
		// Tab buttons work only while the map is idle. bEnableCollision is left as it was.
		switch(m_Status) {
		case Status.WaitSelect:
			return true;
		}
		return false;
	}
	//--------------------------------------------------------------------------
	// public
	//======================================================================
	public bool isWorldMapDragging() {
		// Drag flag for the current frame, set only by pinch or drag in WaitSelect.
		return m_OnWorldMapDragging;
	}
	/// <summary>
	/// Remaining fling time, counting down from c_stopTime to zero.
	/// </summary>
	public float getLeftTimer() {
		return m_LeftTimer;
	}
	/// <summary>
	/// Fling speed in Euler degrees per second from the last drag frame.
	/// </summary>
	public Vector3 getLeftRot() {
		return m_LeftRot;
	}

	//--------------------------------------------------------------------------
	// private
	//======================================================================
	/// <summary>
	/// カメラ補間の開始
	/// </summary>
	void _setCameraInterp(float interpSec)
	{
		// A duration of zero or less cancels interpolation, so the next late update snaps to
		// m_current. Nothing starts without the world-map camera.
		if(interpSec > 0.0f)
		{
			if(m_worldMapCamera != null)
			{
				// If an interpolation is already running, its snapshot is blended toward the
				// current pose at the progress reached, and the new interpolation starts from
				// there.
				if(m_interp)
				{
					// 補間中なら途中の状態から補間し直す
					float perc = 1.0f;
					if(m_interpEndSec != 0) {
						perc = m_interpSec / m_interpEndSec;
					}
					Field.CameraSequence.BlendCamera(
						ref m_interpAim, ref m_interpEye, ref m_interpFov, ref m_interpRoll,
						m_interpAim, m_interpEye, m_interpFov, m_interpRoll,
						m_currentAim, m_currentEye, m_currentFov, m_currentRoll,
						perc, Field.CameraSequence.BlendType.Curve,
						Vector3.zero, Vector3.zero, 0.0f, 0.0f,
						Vector3.zero, Vector3.zero, 0.0f, 0.0f);
					m_interpUp = Vector3.Lerp(m_interpUp, m_currentUp, Field.Api.GetCurveValue(Field.Api.CurveType.Curve, perc, 0.0f, 0.0f));
				}
				else
				{
					m_interpEye  = m_currentEye;
					m_interpAim  = m_currentAim;
					m_interpFov  = m_currentFov;
					m_interpRoll = m_currentRoll;
					m_interpUp   = m_currentUp;
				}
				// The timer restarts for the new duration. The caller sets m_interpQuat
				// afterwards.
				m_interp       = true;
				m_interpSec    = 0.0f;
				m_interpEndSec = interpSec;
			}
		}
		else
		{
			m_interp = false;
		}
	}

	/// <summary>
	/// ワールド座標の位置が画面上の指定位置に来るようにカメラを回す
	/// </summary>
	bool _turnCameraWorldPosToScreenPos(Vector3 worldPos, Vector2 targetScreenPos, float interpTime = 0.0f)
	{
		// Casts from the target viewport point to the globe and takes the rotation from the hit
		// direction to the target direction. Rotating the camera by it brings worldPos to that
		// screen point. Returns false when there is no view camera or no hit.
		if(m_ViewObjCamera != null)
		{
			Ray ray = m_ViewObjCamera.ViewportPointToRay(new Vector3(targetScreenPos.x, targetScreenPos.y, 0));
			RaycastHit cast;
			cast = new RaycastHit();
			if(Physics.Raycast(ray, out cast))
			{
				Vector3 hitPos    = cast.point;
				Vector3 targetVec = (worldPos - m_Earth.transform.position).normalized;
				Vector3 hitVec    = (hitPos   - m_Earth.transform.position).normalized;
				Quaternion rot    = Quaternion.FromToRotation(hitVec, targetVec);
				// The snapshot is taken before m_current is rotated, so the interpolation runs
				// from the old pose to the new one.
				_setCameraInterp(interpTime);
				m_interpQuat = rot;
				m_currentEye = rot * m_currentEye;
				m_currentAim = rot * m_currentAim;
				m_currentUp  = rot * m_currentUp;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ドラッグ開始時のカメラ情報を保存
	/// </summary>
	void _setupStartCamInfo()
	{
		// Records the start of a drag or pinch. The start hit is cast with the raycast camera's
		// old pose before that camera is synced to the view camera, so the hit can be mapped into
		// the view orientation.
		var c = m_cameraManager;
		var v = m_ViewObjCamera;
		Vector2 p0 = App.Api.GetTouchEmulatePosition();
		p0 = c.GetPresentationPosition(p0);
		m_StartScreenViewport = p0;
		Ray ray = m_RayCastCamera.ViewportPointToRay(new Vector3(p0.x, p0.y, 0));
		RaycastHit cast;
		cast = new RaycastHit();
		if(Physics.Raycast(ray, out cast))
		{
			m_StartPos    = v.transform.rotation * Quaternion.Inverse(m_RayCastCamera.transform.rotation) * cast.point;
			m_PrevPos     = m_StartPos;
			m_PrevPosMemo = m_StartPos;
		}
		m_StartCameraAim = m_currentAim;
		m_StartCameraEye = m_currentEye;
		m_StartCameraRot = v.transform.rotation;
		m_StartUp        = m_currentUp;
		m_StartRoll      = m_currentRoll;
		// The raycast camera is synced to the view camera so that hits during the drag use the
		// pose from its start.
		m_RayCastCamera.transform.position           = v.transform.position;
		m_RayCastCamera.transform.rotation           = v.transform.rotation;
		m_RayCastCamera.depth                        = v.depth;
		m_RayCastCamera.clearFlags                   = v.clearFlags;
		m_RayCastCamera.orthographic                 = v.orthographic;
		m_RayCastCamera.orthographicSize             = v.orthographicSize;
		m_RayCastCamera.useOcclusionCulling          = v.useOcclusionCulling;
		m_RayCastCamera.nearClipPlane                = v.nearClipPlane;
		m_RayCastCamera.farClipPlane                 = v.farClipPlane;
		m_RayCastCamera.pixelRect                    = v.pixelRect;
		m_RayCastCamera.fieldOfView                  = v.fieldOfView;
		m_StartPinchPosition0 = Vector2.zero;
		m_StartPinchPosition1 = Vector2.zero;
	}

	//--------------------------------------------------------------------------
	// protected
	//======================================================================
	// リージョンボタン情報
	private class RegionButton {
		/// <summary>
		/// A group of regions shown as one globe button, or the FullList entry when dataOnly is
		/// set.
		/// </summary>
		public				string						currentId;						// 全部入り選択リストで選ばれた時に対象となる
		public				Field.Api.RegionType		regionType;
		/// <summary>
		/// Null when the group has no enabled region. Loops check it before placing, linking or
		/// hiding.
		/// </summary>
		public				GuiProduct					menu;
		/// <summary>
		/// Set in SetBgActive, and needed by the late update, the reveal and the camera turns.
		/// </summary>
		public				GameObject					worldMarker;
		public				Effect.Api.EffectHandle		effectHandle;
		public				Effect.Api.EffectHandle		openEffectHandle;
		public				VfxSplineRenderer			vfxSpline;
		/// <summary>
		/// Number of filled slots, which sets the button height in the late update.
		/// </summary>
		public				int							guiRegionCount;
		public				bool						dataOnly;
		/// <summary>
		/// The root first, then children in sheet order. The FullList entry is sorted by kind
		/// instead.
		/// </summary>
		public				System.Collections.Generic.List<string   >	idList     = new System.Collections.Generic.List<string   >();
		public				System.Collections.Generic.Dictionary<string,
														  GameObject  >	openObjDic = new System.Collections.Generic.Dictionary<string,GameObject>();
		// 開いている時
		public				bool						opened    = true;
	}
	//--------------------------------------------------------------------------
	// メンバー変数
	//======================================================================
    /// <summary>
    /// 配置物のレイアウト情報
    /// </summary>
    public enum LayoutControl
    {
        /// <summary>
        /// Max is the slot count passed when the info layout is created.
        /// </summary>
        Announce,
        Max
    }
	/// <summary>
	/// シーケンス状態
	/// </summary>
	public enum Status
	{
		/// <summary>
		/// Declaration order is not the flow order. WaitZoneJump and WaitHome have no case in
		/// OnUpdateProduct, so the machine stays in them until OnHide.
		/// </summary>
		Init,
		WaitShow,
		CheckOpenRegion,
		WaitOpenRegion,
		SetBgActive,
		WaitSelect,
		WaitHide,
		ShowRegionDetail,
		WaitRegionDetail_AtlasLoad,
		WaitRegionDetail,
		WaitRegionDetail_HideInfo,
		AskBonusRegionJump,
		WaitBonusRegionJumpAnswer,
		AskBonusRegionResetJump,
		WaitBonusRegionResetJumpAnswer,
		WaitRegionChange,
		WaitZoneJump,
		WaitLoadResource,
		WaitUnLoadResource,
		WaitMaintenanceAnswer,
		WaitHome,
		End
	}
	public enum MouseButton {
		None   = 0,
		Left   = 1 << 0,
		Right  = 1 << 1,
		Middle = 1 << 2,
	}
	public enum CompanionKey {
		None    = 0,
		Alt     = 1 << 0,
		Control = 1 << 1,
		Shift   = 1 << 2,
	}

	/// <summary>
	/// Keyed by group root key plus "FullList". Both passes and every handler look groups up here.
	/// </summary>
	System.Collections.Generic.Dictionary<string,RegionButton> m_RegionButtonCollection = new System.Collections.Generic.Dictionary<string,RegionButton>();
	/// <summary>
	/// Reveal queue. Its front item is the one in progress, and Bonus groups go in at the front.
	/// </summary>
	System.Collections.Generic.List<RegionButton> m_OpenRegionList = new System.Collections.Generic.List<RegionButton>();
	/// <summary>
	/// Region number chosen for a move, -1 when nothing is chosen.
	/// </summary>
	int                     m_SelectRegion = -1;

	/// <summary>
	/// The initializers are overwritten in Init by resident values.
	/// </summary>
	Vector3                 m_CameraInit = new Vector3(1.5f, 1.0f, 2.5f);
	Vector3                 m_CameraOffset = new Vector3(-0.3f, 0.7f, 0.0f);
	Vector3					m_StartPos = Vector3.zero;
	Vector2					m_StartScreenViewport = Vector2.zero;
	Vector3					m_PrevPos = Vector3.zero;
	Vector3					m_PrevPosMemo = Vector3.zero;
	Vector2					m_StartPinchPosition0 = Vector2.zero;
	Vector2					m_StartPinchPosition1 = Vector2.zero;
	/// <summary>
	/// Only x is used, as the zoom range in the pinch branch.
	/// </summary>
	Vector2					m_CamApproachNear = Vector2.zero;
	Vector2					m_CamApproachFar  = Vector2.zero;

	private Vector2                            m_ScreenSize;
	private Status                             m_Status;
	private Status                             m_MemoStatus;             //一時的なステータス保管用（次をサーチしたりするときに使用）
	private string                             m_SelectButtonId;
	bool                                       m_RegionChanged;

	/// <summary>
	/// Task of the sync command sent during teardown. WaitUnLoadResource waits for it.
	/// </summary>
	private uint                               m_TaskId2;

	private Ixrelin.App.CameraObject     		m_worldMapCamera;
	private Ixrelin.Renderer.CameraManager		m_cameraManager;
	private UnityEngine.Camera                	m_ViewObjCamera;	
	/// <summary>
	/// Created in WaitSelect and destroyed in WaitHide.
	/// </summary>
	private UnityEngine.Camera                	m_RayCastCamera;
	private GameObject							m_CurrentRegionIcon;
	private Vector3								m_StartCameraEye;
	private Vector3								m_StartCameraAim;
	private Quaternion							m_StartCameraRot;
	private Vector3								m_StartUp;
	private float								m_StartRoll;
	private	bool								m_OnWorldMapDragging;
	/// <summary>
	/// Pose the camera shows when not interpolating. Drag, pinch, fling and screen turns all write
	/// it.
	/// </summary>
	private	Vector3								m_currentEye;
	private	Vector3								m_currentAim;
	private	Vector3								m_currentUp;
	private	float								m_currentFov;
	private	float								m_currentRoll;
	/// <summary>
	/// Start pose of the running interpolation.
	/// </summary>
	private	Vector3								m_interpAim;
	private	Vector3								m_interpEye;
	private	float								m_interpFov;
	private	float								m_interpRoll;
	private	Vector3 							m_interpUp;
	private	Quaternion 							m_interpQuat;
	private bool 								m_interp;
	private float								m_interpSec;
	private float								m_interpEndSec;
	private GameObject 							m_Earth;
	/// <summary>
	/// Fling speed in degrees per second, applied while m_LeftTimer is positive.
	/// </summary>
	private Vector3 							m_LeftRot;
	private float 								m_LeftTimer;
	private	bool 								m_OnWorldMapClick;
	private	bool 								m_Flicking;
	private	bool 								m_Pinching;
	/// <summary>
	/// Shared by the WaitShow interval and the reveal timing. It is reset when each step ends.
	/// </summary>
	private float								m_OpenTimer;

	//--------------------------------------------------------------------------
	// リソース＆ テキストコンポーネント情報
	//======================================================================
	GuiAtlasData                 				m_WorldInfoAtlas;
	public float								m_AngleMemo;
	/// テキスト
	UISprite									m_Sprite;
	UISprite									m_SpriteInfoDisplay;
	UILabel										m_LabelTitle;
	UILabel										m_LabelDate;
	Ixrelin.Db.DbManager.InfomationItem			m_InfoItem;

	/// <summary>
	/// The open bonus popup. __OnClickDetailButton ignores taps while it is set.
	/// </summary>
	GameObject _popupWindowBonus = null;
	/// <summary>
	/// Set by Reset and cleared when the first popup is created again, then passed to
	/// _changeRegion.
	/// </summary>
	bool _resetBonusRegion = false;		// リセットして入る

	#region リージョンMenu情報
	/// 関連ページのGUI
	GuiProduct									m_RegionDetailMenu;
	GuiProduct									m_RegionInfoDisplay;
	GuiProduct									m_RegionCampaignDisplay;
	GuiWorldMapButtonControl2List				m_MapButtonControl2List;
	UIButton									m_FullListButon;
	/// <summary>
	/// Picture of the selected region, loaded by sheet weight and unloaded when the selection
	/// changes or on back.
	/// </summary>
	GuiAtlasData								m_RegionDetailAtlas;
	#endregion
	#region ポップアップ情報
	/// <summary>
	/// Countdown labels of the campaign panel. They are filled only for Bonus and Daily, and the
	/// per-frame update checks the first one.
	/// </summary>
	UILabel[] m_CampainRestTimeLabel = new UILabel[] {null,null,null,null};
	#endregion
}
