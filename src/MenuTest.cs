/*
 * A test scene menu whose status moves between choosing a test and running it, with TestKind
 * listing the available tests. Start sets the GUI manager's menu-test flag and loads the raid
 * battle resource pack; OnDestroy unloads the pack and clears the flag, so the two must stay
 * paired. The remaining fields hold parameters for single tests, such as auto clip ids, a message
 * box id, atlas browsing state and a web view object.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Field;
using Ixrelin.Gui;

public class MenuTest : MonoBehaviour
{
	private enum Status
	{
		SelectTest, //テスト項目を選択する
		TestNow, //選んだテスト項目を実行中
		Max,
	}

	private const int TEST_NUM_LIST = 10; //どれくらい生成するか

	private Status m_Status;

	private enum TestKind
	{
		Field, //フィールド画面
		CinemaControllder, //シネマコントローラ
		Test2,
		NowLoading, //ローディング
		LoadingMsg,
		LoadingIcon,
		TalkLog,
		MessageBox, //メッセージボックス
		Battle, //バトル
		Fade3D, //フェード3dテスト
		StepResult, //ステップ結果テスト
		CardMenu,
		FairyStoneShop,
		AutoClip,
		BillBoard,
		Information, //インフォメーション画面テスト
		Spline,
		CardDeck,
		UserPolicy,
		MainMenu,
		AtlasChecker,
		AtlasChecker2,
		WebView,
		LoginBonusWindow,
		CardDetail,
		AwakeAutoAbility,

		//チュートリアル
		CardDeckTutorial,//カードデッキ
		CardDeckTutorial2,
		CardCompositTutorial,//カード合成
		SkillSeedTutorial,//スキルの種セット
		RentalCardTutorial,//レンタルカードの取得

		QuestReception,//クエスト受付
		ItemsExchange, //アイテム強化
		Max,
	}

	/// <summary>
	/// Starts at Max, a value past every real test kind.
	/// </summary>
	private TestKind m_Kind = TestKind.Max;
	private Ixrelin.Gui.Api.GuiHandle m_Handle;
	private int m_idxPage;

	//終了ボタン用の矩形
	private Rect m_ExitRect = new Rect(Screen.width - 60, 10, 70, 60);

	//フラグ
	private bool m_bLoadSystemMenu;

	//たまに使う自動で色々付けるタイプのM&Yの
	private GameObject m_TmpObj;

	private Rect m_TestNowRect;

	private string m_AutoClipTextId = "$load_info2";
	private string m_AutoClipImageId = "00001";


	//メッセージボックスのテストパラメータ
	private string m_MessageBoxId = "$sys_test";

	//アトラス一覧チェーカー用のデータ
	List<UIAtlas> m_AtlasList = new List<UIAtlas>();
	/// <summary>
	/// Starts at -1, before the first list index.
	/// </summary>
	int m_idxAtlas = -1;
	GameObject m_AtlasObj;
	GuiFillTextureSprite m_AtlasSprite;
	Vector3 m_AtlasCenter = Vector3.zero;
	int m_AtlasScale = 1;

	//ウェブビュー用
	GameObject m_WebViewObj;

	void Start()
	{
		// A centred strip half the screen wide that starts 200 pixels above the bottom; on a
		// 1280x720 screen it is x 320, y 520, width 640, height 720, using integer division.
		m_TestNowRect = new Rect(Screen.width / 2 - Screen.width / 4, Screen.height - 200, Screen.width / 2, Screen.height);

		Ixrelin.Gui.GuiManager.Instance.IsMenuTest = true;

		Ixrelin.Gui.Api.LoadResource(Ixrelin.Gui.GuiManager.ResourcePack.RaidBattlePack);
	}

	void OnDestroy()
	{
		Ixrelin.Gui.Api.UnLoadResource(Ixrelin.Gui.GuiManager.ResourcePack.RaidBattlePack);
		Ixrelin.Gui.GuiManager.Instance.IsMenuTest = false;
	}
}
