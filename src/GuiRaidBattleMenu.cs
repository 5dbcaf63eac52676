using UnityEngine;


public class GuiRaidBattleMenu : MonoBehaviour
{
	public GuiBattleControlReference playerTimeReference;
	public GuiBattleControlReference playerTurnReference;
	public GuiBattleControlReference turnTitleReference;
	public GuiBattleControlReference loadingReference;
	public GuiBattleControlReference turnEndTitleReference;
	public GuiBattleControlReference[] playerGaugeReference = new GuiBattleControlReference[4];
	public GuiBattleControlReference[] reviveAreaReference = new GuiBattleControlReference[4];
	public GuiBattleControlReference itemButtonReference;
	public Vector2 playerReviveAreaSize = new Vector2(530f, 100f);
	public Vector2 playerReviveColliderSize = new Vector2(530f, 300f);
	public Vector2 playerReviveColliderCenter = new Vector2(0f, 0f);
	public Vector2 friendReviveAreaSize = new Vector2(340f, 62f);
	public Vector2 friendReviveColliderSize = new Vector2(340f, 180f);
	public Vector2 friendReviveColliderCenter = new Vector2(0f, 34f);
	public GuiBattleControlReference decideButtonReference;
	public GuiBattleControlReference backButtonReference;
	public GuiBattleControlReference loading2Reference;
	public GameObject bossGaugePrefab;
	private GuiBattleEnemyGauge[] bossGaugeList = new GuiBattleEnemyGauge[4];
	public Transform[] stampTransforms = new Transform[4];
	private Transform[] sortedStampTransforms = new Transform[4];
	private bool isInputCommand = false;

	private Step step = Step.None;


	private void Awake()
	{
		if (this.playerGaugeReference != null)
		{
			for (int i = 0; i < this.playerGaugeReference.Length; ++i)
			{
				if (this.playerGaugeReference[i] != null)
				{
					this.playerGaugeReference[i].CreateInstance().SetActive(false);
				}
			}
		}
		if (this.playerTimeReference != null)
		{
			this.playerTimeReference.CreateInstance().SetActive(false);
		}
		if (this.playerTurnReference != null)
		{
			this.playerTurnReference.CreateInstance().SetActive(false);
		}
		if (this.turnTitleReference != null)
		{
			this.turnTitleReference.CreateInstance().SetActive(false);
		}
		if (this.loadingReference != null)
		{
			this.loadingReference.CreateInstance().SetActive(false);
		}
		if (this.turnEndTitleReference != null)
		{
			this.turnEndTitleReference.CreateInstance().SetActive(false);
		}
		if (this.itemButtonReference != null)
		{
			GameObject itemButton = this.itemButtonReference.CreateInstance();
			itemButton.SetActive(false);
		}
		for (int i = 0; i < this.reviveAreaReference.Length; ++i)
		{
			if (this.reviveAreaReference[i] != null)
			{
				this.reviveAreaReference[i].CreateInstance().SetActive(false);
				UIWidget widget = this.reviveAreaReference[i].Instance.GetComponent<UIWidget>();
				BoxCollider collider = this.reviveAreaReference[i].Instance.GetComponent<BoxCollider>();
				widget.autoResizeBoxCollider = false;
				if (i == 0)
				{
					widget.width = (int)this.playerReviveAreaSize.x;
					widget.height = (int)this.playerReviveAreaSize.y;
					collider.size = new Vector3(this.playerReviveColliderSize.x, this.playerReviveColliderSize.y);
					collider.center = new Vector3(this.playerReviveColliderCenter.x, this.playerReviveColliderCenter.y);
				}
				else
				{
					widget.width = (int)this.friendReviveAreaSize.x;
					widget.height = (int)this.friendReviveAreaSize.y;
					collider.size = new Vector3(this.friendReviveColliderSize.x, this.friendReviveColliderSize.y);
					collider.center = new Vector3(this.friendReviveColliderCenter.x, this.friendReviveColliderCenter.y);
				}
				this.reviveAreaReference[i].Instance.GetComponent<GuiRaidBattleReviveArea>().ItemButton = this.itemButtonReference.Instance.GetComponent<GuiRaidBattleItemButton>();
			}
		}
		if (this.decideButtonReference != null)
		{
			this.decideButtonReference.CreateInstance().SetActive(false);
		}
		if (this.backButtonReference != null)
		{
			this.backButtonReference.CreateInstance().SetActive(false);
		}
		if (this.loading2Reference != null)
		{
			this.loading2Reference.CreateInstance().SetActive(false);
		}
	}

	private void Update()
	{
		switch (this.step)
		{
			case Step.Show:
				Ixrelin.Gui.Api.ProcPlayStamp(this.sortedStampTransforms, null);
				if (this.loadingReference != null)
				{
					if (Ixrelin.Party.Api.WaitPartySnap(false))
					{
						if (!this.loadingReference.Instance.GetComponent<GuiRaidBattleLoading>().enabled)
						{
							this.loadingReference.Instance.GetComponent<GuiRaidBattleLoading>().Show();
						}
					}
					else
					{
						if (this.loadingReference.Instance.GetComponent<GuiRaidBattleLoading>().enabled)
						{
							this.loadingReference.Instance.GetComponent<GuiRaidBattleLoading>().Hide();
						}
					}
				}
				if (this.loading2Reference != null && this.loading2Reference.Instance != null)
				{
					GuiRaidBattleLoading2 l2 = this.loading2Reference.Instance.GetComponent<GuiRaidBattleLoading2>();
					if (Ixrelin.Party.Api.IsBattleReady())
					{
						if (l2.CurrentStep == GuiRaidBattleLoading2.Step.None || l2.CurrentStep == GuiRaidBattleLoading2.Step.Hide)
						{
							l2.Show();
						}
					}
					else
					{
						if (l2.CurrentStep == GuiRaidBattleLoading2.Step.Show || l2.CurrentStep == GuiRaidBattleLoading2.Step.Loop)
						{
							l2.Hide();
						}
					}
				}
				if (GuiBattleMenu.Instance != null)
				{
					if (GuiBattleMenu.Instance.ElementRing.MenuOpened)
					{
						if (Ixrelin.Gui.Api.IsShowHideStampButton(true))
						{
							Ixrelin.Gui.Api.ShowHideStampButton(false);
						}
					}
					else
					{
						if (Ixrelin.Gui.Api.IsShowHideStampButton(false))
						{
							Ixrelin.Gui.Api.ShowHideStampButton(true);
						}
					}
				}
				if (this.isInputCommand)
				{
					if (Ixrelin.Battle.BattleManager.Instance.GetSelfActor() != null)
					{
						int[,] commandStock = Ixrelin.Party.Api.GetCommandStock(Ixrelin.Battle.BattleManager.Instance.GetSelfActor().PartySlot, true);
						if (this.backButtonReference != null)
						{
							this.backButtonReference.Instance.SetActive(commandStock != null && commandStock.Length > 0 && commandStock[0,0] < 5);
						}
					}
				}
				break;
			case Step.Hide:
				break;
		}
	}


	/// <summary>
	/// 表示させます
	/// </summary>
	/// <param name="actors">メンバー情報</param>
	public void Show(Ixrelin.Battle.BattleActor[] actors)
	{
#if !UNITY_FLASH
		base.gameObject.SetActive(true);
		this.step = Step.Show;

		Ixrelin.Battle.BattleActor playerActor = Ixrelin.Battle.BattleManager.Instance.GetSelfActor();

		// ソートされたスタンプ表示先
		for (int i = 0; i < this.sortedStampTransforms.Length; ++i)
		{
			this.sortedStampTransforms[i] = null;
		}

		int friendIdx = 1;
		int emptyIdx = actors.Length - 1;
		for (int i = 0; i < actors.Length; ++i)
		{
			if (actors[i] != null)
			{
				GuiRaidBattleReviveArea reviveAreaComponent;
				GuiRaidBattlePlayerGauge playerGaugeComponent;

				if (actors[i] == playerActor)
				{
					// プレイヤーのボタン
					reviveAreaComponent = this.reviveAreaReference[0].Instance.GetComponent<GuiRaidBattleReviveArea>();
					playerGaugeComponent = this.playerGaugeReference[0].Instance.GetComponent<GuiRaidBattlePlayerGauge>();

					// スタンプのトランスフォーム
					this.sortedStampTransforms[actors[i].PartySlot] = this.stampTransforms[0];
				}
				else
				{
					// フレンドのボタン
					reviveAreaComponent = this.reviveAreaReference[friendIdx].Instance.GetComponent<GuiRaidBattleReviveArea>();
					playerGaugeComponent = this.playerGaugeReference[friendIdx].Instance.GetComponent<GuiRaidBattlePlayerGauge>();

					// スタンプのトランスフォーム
					this.sortedStampTransforms[actors[i].PartySlot] = this.stampTransforms[friendIdx];

					++friendIdx;
				}

				reviveAreaComponent.TargetActor = actors[i];
				reviveAreaComponent.Show();
				playerGaugeComponent.Show(actors[i]);
			}
			else
			{
				this.reviveAreaReference[emptyIdx].Instance.SetActive(false);
				this.playerGaugeReference[emptyIdx].Instance.SetActive(false);
				--emptyIdx;
			}
		}
		if (this.playerTurnReference != null)
		{
			GuiRaidBattlePlayerTurn playerTurn = this.playerTurnReference.Instance.GetComponent<GuiRaidBattlePlayerTurn>();
			if (playerTurn != null)
			{
				playerTurn.Show(playerActor);
			}
		}
		if (this.itemButtonReference != null)
		{
			this.itemButtonReference.Instance.GetComponent<GuiRaidBattleItemButton>().Show();
		}
#endif
	}


	/// <summary>
	/// 非表示にします
	/// </summary>
	public void Hide()
	{
#if !UNITY_FLASH
		for (int i = 0; i < this.reviveAreaReference.Length; ++i)
		{
			if (this.reviveAreaReference[i] != null)
			{
				if (this.reviveAreaReference[i].Instance != null)
				{
					this.reviveAreaReference[i].Instance.SetActive(false);
				}
			}
		}
		if (this.loading2Reference != null)
		{
			this.loading2Reference.Instance.SetActive(false);
		}
		if (this.decideButtonReference != null)
		{
			this.decideButtonReference.Instance.GetComponent<GuiRaidBattleDecideButton>().Hide();
		}
		if (this.backButtonReference != null)
		{
			this.backButtonReference.Instance.SetActive(false);
		}
		for (int i = 0; i < this.bossGaugeList.Length; ++i)
		{
			if (this.bossGaugeList[i] != null)
			{
				this.bossGaugeList[i].Hide();
			}
		}
		if (this.itemButtonReference != null)
		{
			this.itemButtonReference.Instance.GetComponent<GuiRaidBattleItemButton>().Hide();
		}
		if (this.loadingReference != null)
		{
			this.loadingReference.Instance.GetComponent<GuiRaidBattleLoading>().Hide();
		}
		if (this.turnTitleReference != null)
		{
			this.turnTitleReference.Instance.GetComponent<GuiRaidBattleTurnTitle>().Hide();
		}
		if (this.playerTimeReference != null)
		{
			this.playerTimeReference.Instance.GetComponent<GuiRaidBattlePlayerTime>().Hide();
		}
		if (this.playerTurnReference != null)
		{
			this.playerTurnReference.Instance.SetActive(false);
		}
		if (this.playerGaugeReference != null)
		{
			for (int i = 0; i < this.playerGaugeReference.Length; ++i)
			{
				if (this.playerGaugeReference[i] != null)
				{
					if (this.playerGaugeReference[i].Instance != null)
					{
						this.playerGaugeReference[i].Instance.GetComponent<GuiRaidBattlePlayerGauge>().Hide();
					}
				}
			}
		}
		this.step = Step.Hide;

		base.gameObject.SetActive(false);
#endif
	}

	
	/// <summary>
	/// 指定したキャラクターのステート表示を更新させます
	/// </summary>
	/// <param name="actor">対象キャラクター</param>
	/// <param name="states">ステートリスト</param>
	public void SetPlayerStates(Ixrelin.Battle.BattleActor actor, GuiBattleStateData[] states)
	{
#if !UNITY_FLASH
		GuiRaidBattlePlayerGauge playerGauge = FindPlayerGauge(actor);
		if (playerGauge != null)
		{
			if (playerGauge.stateIconManager != null)
			{
				playerGauge.stateIconManager.SetStates(states, true);
			}
		}
#endif
	}


	/// <summary>
	/// 指定されたバトルアクターからライフゲージを検索します
	/// </summary>
	/// <param name="actor">バトルアクター</param>
	/// <returns>プレイヤーゲージ</returns>
	private GuiRaidBattlePlayerGauge FindPlayerGauge(Ixrelin.Battle.BattleActor actor)
	{
#if !UNITY_FLASH
		for (int i = 0; i < this.playerGaugeReference.Length; ++i)
		{
			GuiBattleControlReference playerGaugeRef = this.playerGaugeReference[i];
			if (playerGaugeRef != null)
			{
				if (playerGaugeRef.Instance != null)
				{
					GuiRaidBattlePlayerGauge playerGauge = playerGaugeRef.Instance.GetComponent<GuiRaidBattlePlayerGauge>();
					if (playerGauge != null)
					{
						if (playerGauge.TargetPlayerActor == actor)
						{
							return playerGauge;
						}
					}
				}
			}
		}
#endif
		return null;
	}

	/// <summary>
	/// 入力開始
	/// </summary>
	public void OnStartInput()
	{
#if !UNITY_FLASH
		if (this.turnTitleReference != null)
		{
			this.turnTitleReference.Instance.GetComponent<GuiRaidBattleTurnTitle>().Show(GuiRaidBattleTurnTitle.TitleType.InputCommand);
		}
		for (int i = 0; i < this.playerGaugeReference.Length; ++i)
		{
			GuiBattleControlReference playerGaugeRef = this.playerGaugeReference[i];
			if (playerGaugeRef != null)
			{
				if (playerGaugeRef.Instance != null)
				{
					playerGaugeRef.Instance.GetComponent<GuiRaidBattlePlayerGauge>().OnStartInput();
				}
			}
		}
		this.isInputCommand = true;
#endif
	}
		
	/// <summary>
	/// 入力終了
	/// </summary>
	public void OnEndInput(GuiRaidBattleTurnEndTitle.Type type)
	{
		if (Ixrelin.Battle.BattleManager.Instance.GetPlayerActor() == Ixrelin.Battle.BattleManager.Instance.GetSelfActor())
		{
			if (this.turnEndTitleReference != null)
			{
				this.turnEndTitleReference.Instance.GetComponent<GuiRaidBattleTurnEndTitle>().Show(type);
			}
		}
		if (this.decideButtonReference != null)
		{
			this.decideButtonReference.Instance.GetComponent<GuiRaidBattleDecideButton>().Hide();
		}
		if (this.backButtonReference != null)
		{
			this.backButtonReference.Instance.SetActive(false);
		}
		
		// リキャストを表示していたら終わる
		if (GuiBattleMenu.Instance != null && GuiBattleMenu.Instance.ElementRing != null)
		{
			if (GuiBattleMenu.Instance.ElementRing.MenuOpened)
			{
				if (GuiBattleMenu.Instance.ElementRing.recastElementManager != null)
				{
					GuiBattleMenu.Instance.ElementRing.MenuOpened = false;
					GuiBattleMenu.Instance.ElementRing.recastElementManager.UIPassive();
				}
			}
		}
		isInputCommand = false;
	}


	/// <summary>
	/// コマンドを実行し終えた時
	/// </summary>
	public void OnFinishCommand()
	{
		if (this.playerTimeReference != null)
		{
			if (!Ixrelin.Battle.BattleManager.Instance.GetSelfActor().IsDead())
			{
				this.playerTimeReference.Instance.GetComponent<GuiRaidBattlePlayerTime>().Hide();
			}
		}
		for (int i = 0; i < this.playerGaugeReference.Length; ++i)
		{
			GuiBattleControlReference playerGaugeRef = this.playerGaugeReference[i];
			if (playerGaugeRef != null)
			{
				if (playerGaugeRef.Instance != null)
				{
					playerGaugeRef.Instance.GetComponent<GuiRaidBattlePlayerGauge>().OnFinishCommand();
				}
			}
		}
	}


	/// <summary>
	/// プレイヤーターン開始時
	/// </summary>
	/// <param name="actor">プレイヤーアクター</param>
	public void OnStartPlayerTurn(Ixrelin.Battle.BattleActor actor)
	{
		if (this.turnTitleReference != null)
		{
			this.turnTitleReference.Instance.GetComponent<GuiRaidBattleTurnTitle>().ShowPlayerTurn(actor.PartyMemberName);
		}
	}


	/// <summary>
	/// 敵ターン開始時
	/// </summary>
	public void OnStartEnemyTurn()
	{
		if (this.playerTimeReference != null)
		{
			if (this.playerTimeReference.Instance != null)
			{
				GuiRaidBattlePlayerTime playerTime = this.playerTimeReference.Instance.GetComponent<GuiRaidBattlePlayerTime>();
				if (playerTime != null)
				{
					if (playerTime.CurrentCountType == GuiRaidBattlePlayerTime.CountType.Turn)
					{
						playerTime.Hide();
					}
				}
			}
		}
		if (this.turnTitleReference != null)
		{
			this.turnTitleReference.Instance.GetComponent<GuiRaidBattleTurnTitle>().Show(GuiRaidBattleTurnTitle.TitleType.EnemyAttack);
		}
		for (int i = 0; i < this.playerGaugeReference.Length; ++i)
		{
			GuiBattleControlReference playerGaugeRef = this.playerGaugeReference[i];
			if (playerGaugeRef != null)
			{
				if (playerGaugeRef.Instance != null)
				{
					playerGaugeRef.Instance.GetComponent<GuiRaidBattlePlayerGauge>().OnStartEnemyTurn();
				}
			}
		}
	}


	private enum Step
	{
		None,
		Show,
		Hide,
	}
}
