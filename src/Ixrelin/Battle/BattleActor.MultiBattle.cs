/*
 * Handles the multiplayer side of a battle actor: it queues, cancels and sends the commands a
 * party member picks during the shared input phase, then replays the commands the party layer
 * hands back for this actor's slot. During input, SetMultiBattleCommand appends each pick to
 * m_multiBattleCmdList and mirrors it into the Party stock with an element and a global target
 * index. CancelMultiBattleCommand undoes the newest pick, and SendMultiBattleCommand closes the
 * turn with a COMMAND_END entry. In the execution phase, ProcMultiBattleAcion pulls the next
 * command for PartySlot, retargets, runs the action and drops the oldest local entry, so the list
 * stays in step with what has run. Role ordering, target recovery and a sphere-cast melee position
 * helper complete the set.
 */
namespace Ixrelin.Battle
{
    using UnityEngine;
    
    using System.Collections.Generic;
    using Ixrelin.Party;
	using Ixrelin.Gui;
    using Ixrelin.DataSheet;
    using Ixrelin.Db;
    using Ixrelin.Field;
    using Ixrelin.App;

public partial class BattleActor : System.IDisposable, Ixrelin.App.IBaseActor
    {
        /// <summary>
        /// アクション番号
        /// </summary>
        public int GuiActionNum
        {
            // Outside the three multi-battle input steps this falls back to m_actionNum, so the
            // GUI shows remaining picks only while commands are being chosen.
            get
            {
                // 本来使われているActionNumがバトルスタートでもコマンドチェンジでも >0 であるため
                // 別個用意しました
                if (BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInputStart||
                    BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInputStartWait||
                    BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInput)
                {
                   return m_commandNum;
                }
                return m_actionNum;
            }
        }

        /// <summary>
        /// Joins each queued command's enum name followed by a space, so two entries give for
        /// example "NORMAL_ATTACK JOB_ABLITY " with a trailing space, and an empty queue gives an
        /// empty string.
        /// </summary>
        public string CommandStr
        {
            get
            {
                string str = string.Empty;

                for (int i = 0; i < m_multiBattleCmdList.Count; i++)
                {
                    str += m_multiBattleCmdList[i].command.ToString() + " ";
                }

                return str;
            }
        }

        /// <summary>
        /// マルチバトル用　MyCommandと同じ内容を取得するため追加
        /// </summary>
        public List<MultiBattleCommand> CommandList
        {
            // Returns the live list instance, so callers see, and can alter, the same queue that
            // SetMultiBattleCommand, CancelMultiBattleCommand and ProcMultiBattleAcion change.
            get {
                return m_multiBattleCmdList;
            }
        }

        /// <summary>
        /// マルチ限定 パーティの役割
        /// </summary>
        public Party.Api.PARTY_MEMBER_TYPE PartyMemberType
        {
            get {
                return m_partyMemberType;
            }
        }

        /// <summary>
        /// マルチ専用表記順
        /// </summary>
        public int PartyOrder
        {
            get
            {
                return m_partyOrder;
            }
        }

        /// <summary>
        /// マルチ専用表記順を設定
        /// </summary>
        /// <param name="order"></param>
        public void SetPartyOrder(int order)
        {
            // Only stores the value; nothing here reorders actors or refreshes the GUI.
            m_partyOrder = order;
        }

        /// <summary>
        /// マルチ用スロット名(Party.MemberSlotType)
        /// </summary>
        public int PartySlot
        {
            get
            {
                return m_partySlot;
            }
        }

        public string PartyMemberName
        {
            get
            {
                return m_partyMemberName;
            }
        }

        /// <summary>
        /// スナップ強制送信を行うかどうかの取得設定
        /// </summary>
        public bool ForceSendSnap
        {
            get {
                return m_forceSendSnap;
            }
            set {
                m_forceSendSnap = value;
            }
        }

        /// <summary>
        /// サーバー返却コマンド数の取得設定
        /// </summary>
        public int CommandNum
        {
            // m_commandNum is what CancelMultiBattleCommand gives back on undo, and what
            // UseActionPass and IsReachedInputLimit compare against zero.
            set { m_commandNum = value; }
            get { return m_commandNum; }
        }

        /// <summary>
        /// こっちのターン入力終了(全員共通)
        /// </summary>
        public bool CommandInputEnd
        {
            get {
                return m_commandInputEnd;
            }
            set { m_commandInputEnd = value; }
        }

        /// <summary>
        /// 入力上限に達したかどうか
        /// </summary>
        public bool IsReachedInputLimit
        {
            get {

                // True when no picks remain, or when the party's stocked command count has reached
                // the resident value "multi_inputUpperLimit", with 8 passed as the fallback. For
                // example, m_commandNum 2 with 8 stocked and the fallback limit gives true, while
                // m_commandNum 2 with 7 stocked gives false.
                return (m_commandNum <= 0||!(Party.Api.GetStockCommandCount() < Field.Api.GetResidentInteger("multi_inputUpperLimit", 8)));
            }
        }

       
        public void UseActionPass(bool passOnly = false, bool multiBattleAi = false)
        {
            // During the input step, or when the AI picks for this actor, a pass only ends this
            // actor's input and queues an ACTION_PASS entry if picks remain. Nothing is played
            // until that command comes back through ProcMultiBattleAcion.
            if (BattleManager.Instance.GetStep() == BattleManager.BattleStep.MultiBattleInput || multiBattleAi)
            {
				m_commandInputEnd = true;
                if (m_commandNum > 0)
                {
                    SetMultiBattleCommand(PartyCommonSaveData.PartyCommandType.ACTION_PASS);
                }
                return;
            }
            // Outside input, the pass is carried out at once: the action is marked as passed and
            // ended before any state-specific handling.
            this.ActionPass = true;
            OnActionEnd();
            // With passOnly, status effects and revenge damage are advanced right away, in the
            // order action effects, action-end effects, revenge, with
            // m_updateStatusEffectActionEnd set first.
            if (passOnly)
            {
                m_updateStatusEffectActionEnd = true;
                this.UpdateStatusEffectAction();
                this.UpdateStatusEffectActionEnd();
                this.UpdateRevengeDamage();
            }
            // An actor caught mid-ability or mid-melee steps back toward guard, with the
            // target-select camera aimed at its target. This reads m_targetActor's position, so a
            // target must be set in these two states.
            if (this.State == BattleActor.StateType.Ability)
            {
                this.ToGuardBackStep(true);
                BattleManager.Instance.CameraManager.SetInterpolation(0.7f, CameraSequence.BlendType.Curve, true);
                BattleManager.Instance.CameraManager.InitTargetSelect(BattleManager.Instance.m_boss, this, m_targetActor);
                BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
                BattleManager.Instance.CameraManager.SetTargetSelectTargetPos(m_targetActor.chara.transform.position, true);
                this.m_abilitySubState = BattleActor.AbilitySubStateType.ToGuard;
            }
            else if (this.State == BattleActor.StateType.CloseAttack)
            {
                this.ToGuardBackStep(true);
                BattleManager.Instance.CameraManager.SetInterpolation(0.7f, CameraSequence.BlendType.Curve, true);
                BattleManager.Instance.CameraManager.InitTargetSelect(BattleManager.Instance.m_boss, this, m_targetActor);
                BattleManager.Instance.CameraManager.ChangeCamera(BattleCameraManager.CameraType.TargetSelect);
                BattleManager.Instance.CameraManager.SetTargetSelectTargetPos(m_targetActor.chara.transform.position, true);
                m_closeAttackSubState = BattleActor.CloseAttackSubStateType.ToIdle;
            }
            else
            {
                // Any other state goes straight to guard without camera changes.
                this.StartGuard();
            }
            // Slow motion is ended on every path that does not return during input.
            BattleManager.Instance.EndSlow();
        }

        private bool GetCloseAttackPos(out Vector3 pos)
        {
            // Uses the actor's own root position as the distance base and its "body_center"
            // element as the cast origin.
            return GetCloseAttackPos(out pos, this.chara.transform.position, this.chara.GetElementIdTransform("body_center").position);
        }

        private bool GetCloseAttackPos(out Vector3 pos, Vector3 basePos, Vector3 centerPos)
        {
            // pos stays Vector3.zero and the result stays false when there is no target or the
            // cast hits nothing.
            pos = Vector3.zero;
            bool result = false;
            float maxDistance = 0f;
            if (m_targetActor != null)
            {
                // Direction and cast length come from basePos to the target's root, but the cast
                // itself starts at centerPos. The length is therefore the base-to-target distance,
                // not the center-to-target distance.
                Vector3 vector = m_targetActor.chara.transform.position - basePos;
                maxDistance = vector.magnitude;
                Ray ray = new Ray(centerPos, vector.normalized);
                RaycastHit raycastHit = default(RaycastHit);
                int layerMask = 0;
                // A player target is searched on the "Phy Character" layer; any other target on
                // the union of "Phy DamageReceive" and "Phy EnemyCharacter".
                if (this.m_targetActor.IsPlayer())
                {
                    layerMask = 1 << LayerMask.NameToLayer("Phy Character");
                }
                else
                {
                    layerMask = (1 << LayerMask.NameToLayer("Phy DamageReceive")) | (1 << LayerMask.NameToLayer("Phy EnemyCharacter"));
                }
                float radius;
                // The sphere uses this actor's capsule radius, or 0.5 without a capsule, so the
                // returned point is where a sphere of that size first touches a collider on those
                // layers.
                CapsuleCollider component = this.chara.GetComponent<CapsuleCollider>();
                if (component)
                {
                    radius = component.radius;
                }
                else
                {
                    radius = 0.5f;
                }
                if (Physics.SphereCast(ray, radius, out raycastHit, maxDistance, layerMask))
                {
                    UnityEngine.Debug.DrawLine(centerPos, raycastHit.point, Color.red);
                    pos = raycastHit.point;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 自分以外のマルチメンバーかどうか
        /// </summary>
        public bool IsMultiMember()
        {
            // Every member type other than ME counts, so this is false only for the local player's
            // own actor.
            return m_partyMemberType != Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME;
        }

        /// <summary>
        /// マルチ実行コマンド入力
        /// </summary>
        public void SetMultiBattleCommand(PartyCommonSaveData.PartyCommandType commandType, int arg0 = 0, int arg1 = 0)
        {
            // Outside party mode nothing is queued or stocked.
            if (!App.Api.IsPartyMode())
            {
                return;
            }

            MultiBattleCommand multiCommand;
            multiCommand.command = commandType;
            multiCommand.arg0 = arg0;
            multiCommand.arg1 = arg1;

            // The local entry is added before the stock push, so CommandList and the Party stock
            // grow together; CancelMultiBattleCommand removes from both.
            m_multiBattleCmdList.Add(multiCommand);

            ElementAttributeType attType = getCommandAttributeType(commandType, arg0, arg1);

            // The local player's pick aims at the battle manager's current target, while another
            // member's pick uses that member's own TargetActor.
            BattleActor targetActor = BattleManager.Instance.GetTargetActor();
            if (PartyMemberType != Party.Api.PARTY_MEMBER_TYPE.PARTY_MEMBER_TYPE_ME)
            {
                targetActor = TargetActor;
            }
           

            int targetIndex = BattleManager.Instance.GetTargetGlobalIndex(targetActor);

            // The stock entry carries the slot, command, element, global target index and both
            // arguments; ProcMultiBattleAcion later reads them back by slot.
            Party.Api.SetCommandStock(PartySlot, (int)commandType, (int)attType, targetIndex, arg0, arg1);
        }

        /// <summary>
        /// マルチ用アクションの1つ前から取り下げる
        /// </summary>
        public void CancelMultiBattleCommand()
        {
            if (!App.Api.IsPartyMode())
            {
                return;
            }

            // Only the local actor can cancel; other members' queues are left untouched here.
            if (IsMultiMember())
            {
                return;
            }

            if (m_multiBattleCmdList.Count > 0)
            {
                bool isSkillComboCard = false;

                // Only the newest entry is undone, last in first out.
                int arryMax = (m_multiBattleCmdList.Count - 1);
                switch (m_multiBattleCmdList[arryMax].command)
                {
                    case PartyCommonSaveData.PartyCommandType.JOB_ABLITY:
                        // Undoing a job ability refreshes the job ability gauge.
                        UpdateJobAbilityGauge();
                        break;
                    case PartyCommonSaveData.PartyCommandType.CARD_ABLITY:
                        // Undoing a card ability uses arg0 as the card index and resets that
                        // card's turn counter to its charge turn.
                        int index = m_multiBattleCmdList[arryMax].arg0;
                        Gui.Api.SetBattleCardAbilityTurnCount(index, (int)m_cardAbilityInfos[index].chargeTurn);
                        // A card with ability skill 5402 gives no pick back when cancelled; every
                        // other cancelled entry adds one back to m_commandNum.
                        isSkillComboCard = IsUseCardAbilitySkill(index, DbManager.AbilitySkillType.ABILITYSKILL_TYPE_5402);
                        break;
                }

                m_multiBattleCmdList.RemoveAt(m_multiBattleCmdList.Count - 1);

                if (!isSkillComboCard)
                {
                    m_commandNum++;
                }

                // The Party stock entry is popped to match the local removal, then the action name
                // is cleared and the cancel sound plays.
                Party.Api.PopCommandStock();
                Gui.Api.SetBattlePlayerActionName(string.Empty);

				Gui.Api.PlaySE(Gui.Constants.SoundEffectKind.system_se_cancel_01, false);

                // シミュレートも解除
                m_manaManager.UpdateSimulate();
            }
        }

        /// <summary>
        /// マルチ用　コマンド入力終了を送信
        /// </summary>
        public void SendMultiBattleCommand(bool multiBattleAi = false)
        {
            // The end marker carries the current target's global index, element -1 and zero
            // arguments.
            int targetIndex = BattleManager.Instance.GetTargetGlobalIndex(TargetActor);

            Party.Api.SetCommandStock(PartySlot, (int)MultiBattleCommandType.COMMAND_END, -1, targetIndex, 0, 0);

            // The AI path leaves the GUI action name as it is.
            if (!multiBattleAi)
            {
                Gui.Api.SetBattlePlayerActionName(string.Empty);
            }
        }

        private ElementAttributeType getCommandAttributeType(PartyCommonSaveData.PartyCommandType commandType,int arg0,int arg1)
        {
            // Normal attacks, job abilities, passes and any command without a case here all give
            // None.
            ElementAttributeType retAttType = ElementAttributeType.None;

            switch (commandType)
            {
                case Ixrelin.Party.PartyCommonSaveData.PartyCommandType.NORMAL_ATTACK:
                case Ixrelin.Party.PartyCommonSaveData.PartyCommandType.JOB_ABLITY:
                case Ixrelin.Party.PartyCommonSaveData.PartyCommandType.ACTION_PASS:
                    retAttType = ElementAttributeType.None;
                    break;

                case Ixrelin.Party.PartyCommonSaveData.PartyCommandType.CARD_ABLITY:
                    {
                        // An out-of-range card index, or a card id with no sheet record, leaves
                        // the result at None.
                        int abilityCardIndex = arg0;
                        if (abilityCardIndex >= 0 && abilityCardIndex < m_cardAbilityInfos.Length)
                        {
                            BattleActor.CardAbilityInfo abilityInfo = m_cardAbilityInfos[abilityCardIndex];
                            RecordSheet18.Record skillData = RecordSheet18.Find(abilityInfo.id);
                            if (skillData != null)
                            {
                                // Fire is the starting value, so a record with none of the seven
                                // flags set still gives Fire. The flags are checked in order and
                                // each later one overwrites the earlier ones, so a record with
                                // both the Water and Dark flags gives Dark.
                                ElementAttributeType attType = ElementAttributeType.Fire;
                                if (skillData.GetVerifiedSbyteValue22() != 0)
                                {
                                    attType = ElementAttributeType.Fire;
                                }
                                if (skillData.GetVerifiedSbyteValue23() != 0)
                                {
                                    attType = ElementAttributeType.Water;
                                }
                                if (skillData.GetVerifiedSbyteValue24() != 0)
                                {
                                    attType = ElementAttributeType.Wind;
                                }
                                if (skillData.GetVerifiedSbyteValue25() != 0)
                                {
                                    attType = ElementAttributeType.Earth;
                                }
                                if (skillData.GetVerifiedSbyteValue26() != 0)
                                {
                                    attType = ElementAttributeType.Light;
                                }
                                if (skillData.GetVerifiedSbyteValue27() != 0)
                                {
                                    attType = ElementAttributeType.Dark;
                                }
                                if (skillData.GetVerifiedSbyteValue28() != 0)
                                {
                                    attType = ElementAttributeType.Recovery;
                                }
                                retAttType = attType;
                            }
                        }
                    }
                    break;

                case Ixrelin.Party.PartyCommonSaveData.PartyCommandType.ELEMENT_RECAST:
                    // For a recast, arg0 is itself the element value.
                    retAttType = (ElementAttributeType)arg0;
                    break;
            }

            return retAttType;
        }

        /// <summary>
        /// このカードスキルをコマンドリストに積まれているかどうか
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool IsMultiBattleCommandCardAbility(int index)
        {
            // Outside party mode this always reports false.
            bool ret = false;
            if (!App.Api.IsPartyMode())
            {
                return ret;
            }

            // Returns true at the first CARD_ABLITY entry whose arg0 equals index; other command
            // types are ignored.
            for (int i = 0; i < m_multiBattleCmdList.Count; i++)
            {
                if (m_multiBattleCmdList[i].command == PartyCommonSaveData.PartyCommandType.CARD_ABLITY)
                {
                    if (m_multiBattleCmdList[i].arg0 == index)
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// ターゲット変更
        /// </summary>
        /// <param name="index"></param>
        public void SetTargetByGlobalIndex(int index)
        {
            // An index that resolves to an active enemy becomes the new target, and OnTargetChange
            // and the manager update run only when it differs from the current one.
            BattleActor targetActor = BattleManager.Instance.GetTargetByGlobalIndex(index);

            if (targetActor != null && targetActor.IsEnemy() && targetActor.IsActive())
            {
                if (targetActor != m_targetActor)
                {
                    m_targetActor = targetActor;
                    OnTargetChange();
                    BattleManager.Instance.SetCurrentTarget(targetActor);
                }
            }
            else if (m_targetActor == null || !m_targetActor.IsActive())
            {
                // 付け焼刃実装
                List<BattleActor> actorList = BattleManager.Instance.GetActorList();
                // When the index gives no active enemy and the current target is missing or
                // inactive, the first active enemy in the manager's actor list is taken. If there
                // is none, the actor looked up by index is assigned as it stands, which may be
                // null. If the current target is still active, an unusable index changes nothing.
                for (int i = 0; i < actorList.Count; i++)
                {
                    BattleActor a = actorList[i];
                    if (a != null && a.IsEnemy() && a.IsActive())
                    {
                        targetActor = a;
                        break;
                    }
                }

                m_targetActor = targetActor;
                OnTargetChange();
                BattleManager.Instance.SetCurrentTarget(targetActor);
            }
        }

        /// <summary>
        /// マルチ用　ブレイク状態更新
        /// </summary>
        /// <param name="freeAction"></param>
        public void UpdateBreakStateMulti(bool freeAction)
        {
            // The break count is updated before IsBreak is sampled into m_breakDamage, and
            // UpdateBreakState runs last, so it sees both.
            this.UpdateBreakCount(freeAction);
            m_breakDamage = this.IsBreak();

            this.UpdateBreakState();
        }

        /// <summary>
        /// かかっている状態を処理
        /// </summary>
        public void ProcMultiBattleAcion()
        {
            if (!App.Api.IsPartyMode()) {
                return;
            }

            // Runs only when this actor can take a command: while player input is open, when idle
            // with no actions left, when dead, or while guarding.
            if (IsPlayerInput() || 
                ((ActionNum == 0)&&State == StateType.Idle|| 
                IsDead() || State == StateType.Guard)) {

                //スナップ受信中ならスナップ受信まで待機
                if (Party.Api.IsExistForceSnap())
                {
                    // While a forced snapshot is pending, the actor passes, ends its multi turn
                    // and clears the party commands instead of running anything.
                    this.UseActionPass();
                    MultiTurnEnd = true;
                    Party.Api.ClearCommand();
                    return;
                }

                int comType = 0;
                int targetIndex = 0;
                int commandID = 0;
                int cardIndex = 0;
                int attID = 0;

                // The party layer returns the next command for this slot; cardIndex holds the card
                // index for card abilities and the element for recasts.
                if (Party.Api.IsExistPartyCommand(this.PartySlot, out comType, out attID, out targetIndex, out cardIndex, out commandID))
                {
                    // 昔ながらの決められた順番でTURN01から入ってくるわけではない
                    switch (comType)
                    {
                        // コマンド入力終了
                        case (int)MultiBattleCommandType.COMMAND_END:
                            // The end marker passes only when actions remain and no pass has been
                            // made yet, then flags the multi turn as over.
                            if (m_actionNum > 0 && !m_actionPass) {
                                this.UseActionPass();
                            }
                            MultiTurnEnd = true;
                            break;

                        // 通常攻撃
                        case (int)MultiBattleCommandType.NORMAL_ATTACK:
                            {
                                // Each targeted command first retargets by the global index sent
                                // with it, falling back to the first active enemy if needed.
                                SetTargetByGlobalIndex(targetIndex);
                                this.NormalAttack(Vector3.forward, true, false);

                                // After the action starts, the oldest local entry is dropped so
                                // the head of the queue matches the next command to run; an empty
                                // queue is left as it is.
                                if (m_multiBattleCmdList.Count > 0) {
                                    m_multiBattleCmdList.RemoveAt(0);
                                }
                            }

                            break;

                        // カードスキル
                        case (int)MultiBattleCommandType.CARD_ABILITY:
                            {
                                SetTargetByGlobalIndex(targetIndex);
                                this.UseCardAbility(cardIndex, true, false);

                                if (m_multiBattleCmdList.Count > 0) {
                                    m_multiBattleCmdList.RemoveAt(0);
                                }
                            }
                            break;

                        // ジョブスキル
                        case (int)MultiBattleCommandType.JOB_ABLITY:
                            {
                                SetTargetByGlobalIndex(targetIndex);
                                this.UseJobAbility(true, false);

                                if (m_multiBattleCmdList.Count > 0) {
                                    m_multiBattleCmdList.RemoveAt(0);
                                }
                            }
                            break;

                        // リキャスト
                        case (int)MultiBattleCommandType.ELEMENT_RECAST:
                            {

                                // The element for a recast arrives in the card index slot.
                                ElementAttributeType attributeType = (ElementAttributeType)cardIndex;

                                this.UseRecast(attributeType, true, false);

                                if (m_multiBattleCmdList.Count > 0) {
                                    m_multiBattleCmdList.RemoveAt(0);
                                }
                            }
                            break;

                        // パス
                        case (int)MultiBattleCommandType.ACTION_PASS:
                            this.UseActionPass();
                            if (m_multiBattleCmdList.Count > 0) {
                                m_multiBattleCmdList.RemoveAt(0);
                            }
                            break;

                        //本来ならアビリティで攻撃だが獲得できるアビリティがなければコンボする
                        case (int)MultiBattleCommandType.ABILITY_ATTACK:
                            SetTargetByGlobalIndex(targetIndex);
                            // Tries AutoAbilityAttack and falls back to a normal attack when it
                            // returns false.
                            bool Ret = AutoAbilityAttack();
                            if (!Ret) NormalAttack(Vector3.forward, true, false);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

		/// <summary>
		/// 指定したロールのジャンプが終わっているかどうか
		/// </summary>
		/// <param name="roleType"></param>
		/// <returns></returns>
		private bool IsToFinishAction(Party.Api.PARTY_ROLE_TYPE roleType)
		{
			// Role values without a branch here give false.
			bool ret = false;

			List<BattleActor> actorList = BattleManager.Instance.GetMultiBattleActorList();

            // Only party members that are alive, not under auto AI and not yet finished with their
            // commands can hold an actor back.
            if (roleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER)
			{
				ret = true;
				for (int i = 0; i < actorList.Count; i++)
				{
					if (!Party.Api.IsFinishMyCommand(actorList[i].PartySlot) && !actorList[i].IsDead() && !Party.Api.IsAutoAiStatus(actorList[i].PartySlot))
					{
						// The role comes from the current job's class code. An attacker waits only
						// on unfinished supporters.
						Party.Api.PARTY_ROLE_TYPE actorRoleType = (Party.Api.PARTY_ROLE_TYPE)actorList[i].CurrentJobRow.GetClassCode();
						if (actorRoleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR)
						{
							ret = false;
							break;
						}
					}
				}
			}
            // 攻撃役終了で他の役の行動終了確認
            else if (roleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_BREAKER)
			{
				// A breaker waits on any unfinished supporter, attacker or defender.
				ret = true;
				for (int i = 0; i < actorList.Count; i++)
				{
					if (!Party.Api.IsFinishMyCommand(actorList[i].PartySlot) && !actorList[i].IsDead() && !Party.Api.IsAutoAiStatus(actorList[i].PartySlot))
					{
						Party.Api.PARTY_ROLE_TYPE actorRoleType = (Party.Api.PARTY_ROLE_TYPE)actorList[i].CurrentJobRow.GetClassCode();
						if (actorRoleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR ||
							actorRoleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER ||
							actorRoleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER)
						{
							ret = false;
							break;
						}
					}
				}
			}
            else if (roleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_DEFFENDER)
			{
				// A defender waits on unfinished supporters and attackers, so the resulting order
				// is supporter, then attacker, then defender, then breaker.
				ret = true;
				for (int i = 0; i < actorList.Count; i++)
				{
					if (!Party.Api.IsFinishMyCommand(actorList[i].PartySlot) && !actorList[i].IsDead() && !Party.Api.IsAutoAiStatus(actorList[i].PartySlot))
					{
						Party.Api.PARTY_ROLE_TYPE actorRoleType = (Party.Api.PARTY_ROLE_TYPE)actorList[i].CurrentJobRow.GetClassCode();
						if (actorRoleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR || actorRoleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_ATTAKER)
						{
							ret = false;
							break;
						}
					}
				}
			}
            // サポート役は即出す
            else if (roleType == Party.Api.PARTY_ROLE_TYPE.PARTY_ROLE_TYPE_SUPORTOR)
			{
				ret = true;
			}

			return ret;
		}

        /// <summary>
        /// マルチ限定 ビジュアルの参加者順位情報を取得
        /// </summary>
        public int GuardianIndex
        {
            get {
                return m_guardianIndex;
            }
        }
    }
}
