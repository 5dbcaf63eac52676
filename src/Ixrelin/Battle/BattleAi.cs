/*
 * Decides what a battle actor does, using designer pattern data that is looked up by the name in
 * m_name. OnBehavior scans each pattern whose timing matches and walks its behaviors in order. For
 * each behavior it narrows a candidate target list with CheckTargetCondition and
 * CheckTargetConditionType, tests boolean conditions with CheckCondition and CheckConditionType,
 * then runs the behavior's processes through Process until one of them makes the actor act. Both
 * condition checkers read parenthesis counts and And/Or connectors from the data and recurse over
 * a shared index for nested groups. The counters, flag word, special counter and damage bits stay
 * on the instance between calls; conditions test them, and processes or outside code change them
 * through the accessors.
 */
using System.Collections.Generic;

namespace Ixrelin.Battle
{
    // AI
    // デザイナーによって構築されたパターンデータ(BattleAiData)に従って行動を決定します.
    // パターンデータは管理クラス(BattleAiDataManager)から取得します.
    public class BattleAi
    {
        /// <summary>
        /// The three members have the values 0, 1 and 2. CheckConditionType tests m_takeDamageBit
        /// against 0x01, 0x02 and 0x04, which are 1 shifted left by those values.
        /// </summary>
        public enum TakeDamageTypeBit
        {
            Weakness,   // 弱点
            Resist,     // レジスト
            Break,      // 破壊
        };

        /// <summary>
        /// Key passed to BattleAiDataManager.GetAiData on every OnBehavior call. Reset replaces it
        /// and clears the AI state only when the new key differs.
        /// </summary>
        private string m_name;          // 名前 (=AI ID)
        /// <summary>
        /// Owner of this AI. Its HP, attributes, action counts, priority and target are read and
        /// written here, and its IsParty answer decides which side a target pool is drawn from.
        /// </summary>
        private BattleActor m_actor;    // このAIを持つアクター
        /// <summary>
        /// Actor picked at random from the last non-empty target list in the current OnBehavior
        /// call, and cleared when a call finds data. A later behavior whose target check yields no
        /// list leaves the earlier pick in place. It is read by GetActor selector 2 and by process
        /// 13.
        /// </summary>
        private BattleActor m_targetActor;  // AI用のターゲット
        /// <summary>
        /// False until the first ability process (9 or 10) of the current OnBehavior call. After
        /// that, further ability processes in the same call are queued with AddRequestAbility
        /// instead of restarting the action.
        /// </summary>
        private bool m_useAbilityFlag;  // AIでアビリティを使用しているかどうか
        /// <summary>
        /// Sixteen counters indexed by values from the data. Conditions 2 to 4 and processes 3 and
        /// 4 index the array directly, so their first argument must stay within 0..15. Conditions
        /// 48 to 50 and processes 29 and 30 check both indices against the array length.
        /// </summary>
        private int[] m_counters = new int[16]; // AI処理用の汎用カウンタ
        /// <summary>
        /// Word of 32 flags: process 5 sets bit (n &amp; 31), process 6 clears it, and condition 5
        /// tests bit n. C# uses only the low five bits of a shift count on an int, so the test and
        /// the writes address the same bit for any n.
        /// </summary>
        private int m_flag;                     // AI処理理様のフラグ
        /// <summary>
        /// Single integer that conditions 9 to 11 compare and processes 7 and 8 assign or increase.
        /// </summary>
        private int m_spCounter;                // AI処理用の特殊カウンタ
        /// <summary>
        /// Read through bits 0x01, 0x02 and 0x04 by conditions 24, 25 and 27. In this class it
        /// changes only through the TakeDamageBit setter, and ClearParam leaves it untouched.
        /// </summary>
        private byte m_takeDamageBit;           // ダメージを受けているかどうかを表すビット
        /// <summary>
        /// One bit per element attribute, read by condition 34. It changes only through the
        /// TakeDamageAttributeBit setter and is not cleared by ClearParam.
        /// </summary>
        private byte m_takeDamageAttributeBit;  // ダメージを受けた属性を表すビット

        // コンストラクタ
        public BattleAi( string name, BattleActor actor)
        {
            // Stores only the key and the owner. The counters and flags already start at zero from
            // field initialization, so no ClearParam call is needed here.
            m_name = name;
            m_actor = actor;
        }
        // パラメータクリア
        public void ClearParam()
        {
            // Zeroes the flag word, the sixteen counters in place and the special counter. The
            // damage bits and the chosen target are left as they are.
            m_flag = 0;
            System.Array.Clear(m_counters, 0, m_counters.Length);
            m_spCounter = 0;
        }
        // 再設定
        public void Reset( string name)
        {
            // Switching to a different key starts the new AI with zeroed counters and flags.
            // Passing the current key keeps them, so the same AI can be reapplied without losing
            // its progress.
            if (m_name != name)
            {
                m_name = name;
                ClearParam();
            }
        }

        ////////////////////////////////////////////////////////////////
        // AI動作
        ////////////////////////////////////////////////////////////////
        // AI動作
        public bool OnBehavior( BattleAiData.Pattern.TimingType timing, string argStr = "")
        {
            // AIデータ取得
            var aiData = BattleAiDataManager.GetAiData(m_name);
            // Without data for this key the call does nothing and reports false. m_targetActor and
            // m_useAbilityFlag then keep their values from the previous call.
            if (aiData == null || aiData.pattern == null)
            {
                return false;
            }

            // パターンチェック
            m_targetActor = null;
            // Cleared on every call, so the first ability process of this call restarts the
            // owner's action instead of only queueing.
            m_useAbilityFlag = false;
            bool ret = false;
            // Every pattern in the data is scanned. Breaking out after an action ends only the
            // current pattern, so later patterns with the same timing are still evaluated in the
            // same call.
            foreach( var pattern in aiData.pattern)
            {
                if (pattern.timing == timing)
                {
                    // アクション開始のタイミングでターゲットを設定
                    if (pattern.timing == BattleAiData.Pattern.TimingType.Action)
                    {
                        // Only Action-timing patterns refresh the owner's target from
                        // BattleManager. This happens before any behavior runs, so GetActor
                        // selector 3 and the conditions see the new target.
                        m_actor.TargetActor = BattleManager.Instance.GetEnemyTargetActor(m_actor);
                    }

                    // Nesting depth opened by passing behaviors within this pattern; a behavior
                    // whose layer exceeds it is skipped. Process type 1 raises the depth and type
                    // 2 lowers it. Example: behavior A at layer 0 holds a type 1 process and
                    // behavior B at layer 1 follows; B runs only when A passed its checks, and a
                    // type 2 process in B returns the depth to 0 for what comes after.
                    int deltaLayer = 0;
                    foreach ( var behavior in pattern.behaviors)
                    {
                        // パレントレベルに応じて処理をスキップ
                        if (behavior.layer > deltaLayer)
                        {
                            continue;
                        }

                        // ターゲット条件チェック
                        int index = 0;
                        // Receives the count of closing levels consumed; the top-level call
                        // discards it.
                        int nextSubParenthesisEndNum;
                        List<BattleActor> actorList = null;
                        // The index starts at 0 for the outermost group, and actorList starts null
                        // so the check builds its own pool. An empty or null condition list passes
                        // and leaves actorList null.
                        if (!CheckTargetCondition(behavior.targetConditions, ref index, 0, out nextSubParenthesisEndNum, ref actorList))
                        {
                            continue;
                        }
                        // A null or empty list keeps whatever target an earlier behavior picked.
                        if (actorList != null && actorList.Count > 0)
                        {
                            // The random value modulo the count picks the index. With three
                            // candidates and a random value of 7, 7 % 3 = 1 selects the second.
                            m_targetActor = actorList[(int)(Api.GetRandomUnsignedInteger() % actorList.Count)]; // いずれかを選択
                        }

                        // 条件チェック
                        index = 0;
                        // Runs after the target step, so conditions that use GetActor selector 2
                        // see the target picked for this behavior.
                        if (!CheckCondition(behavior.conditions, argStr, ref index, 0, out nextSubParenthesisEndNum))
                        {
                            continue;
                        }

                        // 処理
                        ret = true;
                        // Becomes true when a process reports that the actor acts. After that, the
                        // remaining processes of this behavior are skipped, except layer markers,
                        // which still change the depth.
                        bool processAbility = false;
                        foreach ( var process in behavior.processes)
                        {
                            // パレントレベルの変化
                            if ( process.type == 1)
                            {
                                // Layer markers adjust the depth here and never reach Process.
                                deltaLayer += 1;
                                continue;
                            }
                            else if ( process.type == 2)
                            {
                                // The depth can go below zero if the data closes more layers than
                                // it opened; only behaviors at that layer or lower then run.
                                deltaLayer -= 1;
                                continue;
                            }

                            if (!processAbility)
                            {
                                // アビリティ使用、アビリティ使用予約
                                if (Process(timing, process))
                                {
                                    processAbility = true;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }

                        // After an acting process, the rest of this pattern's behaviors are
                        // abandoned. ret stays true because this behavior already passed its
                        // checks.
                        if (processAbility)
                        {
                            break;
                        }
                    }
                }
            }

            // True when at least one behavior in a matching pattern passed both checks, whether or
            // not a process made the actor act.
            return ret;
        }

        // ターゲット条件チェック
        public bool CheckTargetCondition( BattleAiData.Condition[] conditionList, ref int index, int subParenthesisBeginNum, out int subParenthesisEndNum, ref List<BattleActor> actorList)
        {
            // With no conditions, the method returns true and leaves actorList as it was.
            // Otherwise actorList is replaced by the combined result, and the return says whether
            // that result is non-empty. subParenthesisBeginNum is the group depth this call works
            // at; subParenthesisEndNum reports how many closing levels were consumed at the
            // condition where the call stopped.
            bool ret = true;
            subParenthesisEndNum = 0;
            // Each condition becomes part of an entry (TargetConditionInfo): a run of filter
            // conditions, a narrowing condition, or a nested group. The entries are then evaluated
            // and folded into one list.
            if (conditionList != null && conditionList.Length > 0)
            {
                // 対象を絞り込む処理
                List<TargetConditionInfo> infoList = new List<TargetConditionInfo>();
                // Entry that collects consecutive filter conditions. It is flushed into infoList
                // when a group starts, when a narrowing condition follows an Or connector, or at
                // the end.
                TargetConditionInfo info = null;
                // Connector of the last filter condition added. It decides whether a following
                // narrowing condition joins the current entry or starts a new one.
                BattleAiData.Condition.ConnectType NextConnectType = BattleAiData.Condition.ConnectType.None;                
                // The loop stops at the end of the list, or earlier when a condition closes this
                // call's group.
                while ( index < conditionList.Length)
                {
                    // A condition that opens more groups than this call's depth starts a
                    // sub-group. Example: a begin count of 2 at depth 0 recurses to depth 1 and
                    // again to depth 2, where the condition is finally read as an ordinary one.
                    if ( conditionList[index].parenthesisBeginNum - subParenthesisBeginNum > 0)
                    {
                        // かっこを含む行は階層化
                        if (info != null)
                        {
                            // Pending filter conditions are closed off first, so the sub-group
                            // becomes an entry of its own.
                            infoList.Add(info);
                        }
                        info = new TargetConditionInfo();
                        if (actorList != null)
                        {
                            // The group starts from a copy of the current pool, so its filtering
                            // cannot alter the list this level keeps using.
                            info.actorList = new List<BattleActor>(actorList);
                        }
                        // The recursion leaves index on the condition that closes the group. It
                        // overwrites info.actorList with the group's combined result.
                        CheckTargetCondition( conditionList, ref index, subParenthesisBeginNum + 1, out subParenthesisEndNum, ref info.actorList);
                        // The closing condition's connector joins the whole group to the entry
                        // that follows.
                        info.connectType = conditionList[index].connectType;
                        infoList.Add(info);
                        info = null;
                        // Clears the connector after a group, so a narrowing condition right after
                        // the group starts a fresh entry.
                        NextConnectType = BattleAiData.Condition.ConnectType.None;
                    }
                    else
                    {
                        // データ整理
                        if (conditionList[index].type == -10)
                        {
                            // Type -10 replaces the pool with every living actor for which the
                            // owner's IsParty returns false, discarding any earlier pool. The -10
                            // condition itself then continues as a filter of a type
                            // CheckTargetConditionType does not list, which matches every actor
                            // unless its not flag is set.
                            actorList = new List<BattleActor>();
                            for (int i = 0; i < BattleManager.Instance.GetActorList().Count; i++)
                            {
                                var actor = BattleManager.Instance.GetActorList()[i];
                                if (!actor.IsDead() && m_actor.IsParty(actor) == false)
                                {
                                    actorList.Add(actor);
                                }
                            }
                        }
                        else if (actorList == null)
                        {
                            // Without -10, the first condition seeds the pool with the living
                            // actors for which the owner's IsParty returns true.
                            actorList = new List<BattleActor>();
                            for (int i = 0; i < BattleManager.Instance.GetActorList().Count; i++)
                            {
                                var actor = BattleManager.Instance.GetActorList()[i];
                                if (!actor.IsDead() && m_actor.IsParty(actor) == true)
                                {
                                    actorList.Add(actor);
                                }
                            }
                        }
                        // 絞り込みは抽出条件とは分ける
                        if ( conditionList[index].type >= 100)
                        {
                            // Types of 100 and above pick one best actor instead of filtering.
                            // After an Or connector they start a fresh entry that narrows the
                            // whole pool; otherwise they attach to the pending entry and narrow
                            // its filtered actors.
                            if (NextConnectType == BattleAiData.Condition.ConnectType.Or)
                            {
                                if (info != null)
                                {
                                    infoList.Add(info);
                                }
                                info = new TargetConditionInfo();
                            }
                            else if (info == null) {
                                info = new TargetConditionInfo();
                            }
                            // A pending entry that already holds filter conditions now carries
                            // both kinds, so narrowing chooses among the actors that passed those
                            // filters.
                            info.narrowCondition = conditionList[index];
                            info.connectType = conditionList[index].connectType;
                            // A narrowing condition closes its entry, so any condition after it
                            // starts a new one.
                            infoList.Add(info);
                            info = null;
                            NextConnectType = BattleAiData.Condition.ConnectType.None;
                        }
                        else
                        {
                            // Filter conditions keep accumulating in the same entry until
                            // something flushes it.
                            if (info == null)
                            {
                                info = new TargetConditionInfo();
                            }
                            if (info.conditionList == null)
                            {
                                info.conditionList = new List<BattleAiData.Condition>(4);
                            }
                            // Each condition's own connector is applied per actor in the
                            // evaluation loop below.
                            info.conditionList.Add(conditionList[index]);
                            info.connectType = conditionList[index].connectType;
                            // Remembered so a following narrowing condition knows whether it was
                            // joined by Or.
                            NextConnectType = conditionList[index].connectType;
                        }
                    }
                    // Only the first condition read by this call can open this call's groups;
                    // later conditions are compared against zero.
                    subParenthesisBeginNum = 0;
                    var condition = conditionList[index];
                    // A condition that closes more levels than already consumed ends this call
                    // without advancing index, so the caller re-reads the same condition. With an
                    // end count of 2 at depth 2, the innermost call returns with 1, the middle
                    // call returns with 2, and the outer call sees no excess, resets the count and
                    // moves on.
                    if (condition.parenthesisEndNum - subParenthesisEndNum > 0)
                    {
                        subParenthesisEndNum += 1;
                        break;
                    }
                    else
                    {
                        // Closing levels are counted per condition, so the count restarts before
                        // the next condition.
                        subParenthesisEndNum = 0;
                        index += 1;
                    }
                }
                // 残っている情報を追加
                if ( info != null)
                {
                    // A trailing filter entry is added here when no group or narrowing condition
                    // closed it.
                    infoList.Add(info);
                }

                // 情報から対象を選択
                for ( int i = 0; i < infoList.Count; i++)
                {
                    var item = infoList[i];

                    // 実際の値と判定してチェック
                    if (item.conditionList != null && item.conditionList.Count > 0)
                    {
                        // Each filter entry is tested against this level's pool, not against the
                        // results of other entries.
                        item.actorList = new List<BattleActor>();
                        for (int actorIndex = 0; actorIndex < actorList.Count; actorIndex++)
                        {
                            var actor = actorList[actorIndex];
                            bool ok = false;
                            // Conditions are read left to right for each actor. A failure joined
                            // by And rejects the actor at once, and a success joined by Or accepts
                            // it at once; otherwise the actor takes the last result. With (A And,
                            // B None) an actor passes only if both match; with (A Or, B None) it
                            // passes if either does.
                            for ( int conditionIndex = 0; conditionIndex < item.conditionList.Count; conditionIndex++)
                            {
                                var condition = item.conditionList[conditionIndex];
                                var matched = CheckTargetConditionType( condition, actor);
                                if ( condition.connectType == BattleAiData.Condition.ConnectType.And && matched == false)
                                {
                                    ok = false;
                                    break;
                                }
                                else if (condition.connectType == BattleAiData.Condition.ConnectType.Or && matched == true)
                                {
                                    ok = true;
                                    break;
                                }
                                // With a None connector the loop simply carries this result
                                // forward to the next condition or the end.
                                ok = matched;
                            }
                            if ( ok)
                            {
                                item.actorList.Add(actor);
                            }
                        }
                    }

                    // 一番いいやつを選択
                    if ( item.narrowCondition != null)
                    {
                        // Narrowing uses the entry's filtered list when it has one, otherwise the
                        // whole pool.
                        var abotList = (item.actorList != null) ? item.actorList : actorList;
                        // A null return (empty input or an unsupported type) leaves the entry's
                        // list unchanged.
                        var selectedActor = CheckTargetConditionType(item.narrowCondition, abotList);
                        if (selectedActor != null)
                        {
                            // A narrowing-only entry has no list yet, so one is created here. On
                            // success the entry holds exactly one actor.
                            if (item.actorList == null)
                            {
                                item.actorList = new List<BattleActor>(4);
                            }
                            else
                            {
                                item.actorList.Clear();
                            }
                            item.actorList.Add(selectedActor);
                        }
                    }
                }

                // 結合方法に従って対象をまとめる
                List<BattleActor> selectedActorList = null;
                NextConnectType = BattleAiData.Condition.ConnectType.None;
                // Entries are folded left to right, each joined by the connector stored on the
                // entry before it. And keeps actors present in both lists; Or appends actors not
                // yet present. An entry after a None connector leaves the result unchanged and
                // does not update the connector, so every later entry is ignored too.
                for (int i = 0; i < infoList.Count; i++)
                {
                    if (selectedActorList == null)
                    {
                        // The first entry's list is copied, so later removals and additions do not
                        // touch that entry.
                        selectedActorList = new List<BattleActor>(infoList[i].actorList);
                        NextConnectType = infoList[i].connectType;
                    }
                    else if (NextConnectType == BattleAiData.Condition.ConnectType.And)
                    {
                        // Walking backwards lets RemoveAt run without skipping the element that
                        // slides into the freed slot.
                        for ( int s = selectedActorList.Count - 1; s >= 0; s--)
                        {
                            var actor = selectedActorList[s];
                            bool exist = false;
                            for ( int m = 0; m < infoList[i].actorList.Count; m++)
                            {
                                var subActor = infoList[i].actorList[m];
                                if (actor == subActor)
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if (!exist)
                            {
                                selectedActorList.RemoveAt(s);
                            }
                        }
                        NextConnectType = infoList[i].connectType;
                    }
                    else if ( NextConnectType == BattleAiData.Condition.ConnectType.Or)
                    {
                        // Only actors present before this entry are compared, since the entry's
                        // own actors are appended behind them.
                        var actorCount = selectedActorList.Count - 1;
                        for (int s = 0; s < infoList[i].actorList.Count; s++)
                        {
                            var actor = infoList[i].actorList[s];
                            bool exist = false;
                            for (int m = actorCount; m >= 0; m--)
                            {
                                if (actor == selectedActorList[m])
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if (!exist)
                            {
                                selectedActorList.Add(actor);
                            }
                        }
                        NextConnectType = infoList[i].connectType;
                    }
                }
                // The ref parameter now holds the combined list. OnBehavior picks from it, or a
                // parent call stores it as the group's entry list.
                actorList = selectedActorList;
                // Filters that reject everyone make the target check fail, which skips the
                // behavior in OnBehavior.
                ret = (actorList.Count > 0);
            }
            return ret;
        }

        // ターゲット条件の種類に合わせて条件確認
        public bool CheckTargetConditionType( BattleAiData.Condition condition, BattleActor actor)
        {
            // isError starts true and is cleared only when the argument count fits the type. A
            // wrong count leaves matched false, which the not flag can still invert.
            bool matched = false;
            bool isError = true;
            switch (condition.type)
            {
                case 2: // ターゲットが自分
                    // Matches only the owner of this AI. The argument array must be empty to clear
                    // isError, but it does not affect the result.
                    matched = (m_actor == actor);
                    isError = (condition.argInts.Length != 0);
                    break;
                case 3: // ターゲットのHPが指定値以上
                    if (condition.argInts.Length == 1)
                    {
                        // HP percent comes from GetHpRate, so an actor at 0.4% HP reads as 1 here.
                        matched = (GetHpRate(actor) >= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 4: // ターゲットのHPが指定値以下
                    if (condition.argInts.Length == 1)
                    {
                        // A threshold of 0 matches only actors whose HP rate is not positive,
                        // because any positive rate reads as at least 1.
                        matched = (GetHpRate(actor) <= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 5: // 状態異常: 状態異常があること
                    if (condition.argInts.Length == 1)
                    {
                        // argInts[0] is cast to a status effect group, and the actor's entry for
                        // that group is looked up.
                        matched = (actor.IsStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[0]) == true);
                        isError = false;
                    }
                    break;
                case 6: // 状態異常:バフ数が指定値以上
                    if (condition.argInts.Length == 1)
                    {
                        // Cases 6 to 9 compare buff or debuff counts from the actor against
                        // argInts[0], inclusive at the bound.
                        matched = (actor.GetStatusEffectBuffNum() >= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 7: // 状態異常:バフ数が指定値以下
                    if (condition.argInts.Length == 1)
                    {
                        matched = (actor.GetStatusEffectBuffNum() <= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 8: // 状態異常:デバフ数が指定値以上
                    if (condition.argInts.Length == 1)
                    {
                        matched = (actor.GetStatusEffectDebuffNum() >= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 9: // 状態異常:デバフ数が指定値以下
                    if (condition.argInts.Length == 1)
                    {
                        matched = (actor.GetStatusEffectDebuffNum() <= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 10:// BattleChara.Spec.type
                    if (condition.argInts.Length == 1)
                    {
                        // The actor matches when either of its two spec type values equals
                        // argInts[0].
                        EnemyType[] typeArray = new EnemyType[] {(EnemyType)actor.GetBattleCharaSpecElem().GetType00(), (EnemyType)actor.GetBattleCharaSpecElem().GetType01()};
                        for (int i = 0; i < typeArray.Length; ++i)
                        {
                            if ((int)typeArray[i] == condition.argInts[0])
                            {
                                matched = true;
                                break;
                            }
                        }
                        isError = false;
                    }
                    break;
                case 11:// BattleChara.Spec.bossFlag
                    if (condition.argInts.Length == 0)
                    {
                        // Any non-zero boss flag counts as a boss. This case expects no arguments.
                        matched = (actor.GetBattleCharaSpecElem().GetBossFlag() != 0);
                        isError = false;
                    }
                    break;

                case 12:// この敵の行動順
                    if (condition.argInts.Length == 1)
                    {
                        // The comparison is delegated entirely to BattleManager.IsActionOrder with
                        // argInts[0].
                        matched = BattleManager.Instance.IsActionOrder( actor, condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 13:// ターゲット:状態異常の効果量が指定値と同じ
                    if (condition.argInts.Length == 2)
                    {
                        // [0]:GroupType [1]:値
                        int effectValue = 0;
                        // An actor without the effect is treated as having value 0, so an equality
                        // test against 0 matches it.
                        int[] entry = actor.GetStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[0]);
                        if (entry != null)
                        {
                            // Cases 13 to 15 compare index 1 of the effect entry.
                            effectValue = entry[1];
                        }
                        matched = (effectValue == condition.argInts[1]);
                        isError = false;
                    }
                    break;
                case 14:// ターゲット:状態異常の効果量が指定値以上
                    if (condition.argInts.Length == 2)
                    {
                        // [0]:GroupType [1]:値
                        int effectValue = 0;
                        int[] entry = actor.GetStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[0]);
                        if (entry != null)
                        {
                            effectValue = entry[1];
                        }
                        matched = (effectValue >= condition.argInts[1]);
                        isError = false;
                    }
                    break;
                case 15:// ターゲット:状態異常の効果量が指定値以下
                    if (condition.argInts.Length == 2)
                    {
                        // [0]:GroupType [1]:値
                        int effectValue = 0;
                        int[] entry = actor.GetStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[0]);
                        if (entry != null)
                        {
                            effectValue = entry[1];
                        }
                        matched = (effectValue <= condition.argInts[1]);
                        isError = false;
                    }
                    break;
                default: // その他：なし
                    // Types this switch does not list, such as the -10 pool marker, match every
                    // actor before the not flag is applied.
                    matched = true;
                    isError = false;
                    break;
            }
            if (isError)
            {
            }
            // The not flag inverts the final result in every case, including cases with the wrong
            // argument count.
            if (condition.not)
            {
                matched = !matched;
            }
            return matched;
        }

        public BattleActor CheckTargetConditionType(BattleAiData.Condition condition, List<BattleActor> actorList)
        {
            // Returns one actor chosen at random among those that share the extreme value. It
            // returns null for an empty list or for a type outside 100 to 104.
            BattleActor matchedActor = null;
            bool isError = true;
            List<BattleActor> selectedList = null;
            switch (condition.type)
            {
                case 100:// 絞り込み：HPが最大/最小
                    // For type 100, the not flag selects the highest HP and its absence selects
                    // the lowest. Types 101 to 104 run the other way round: not selects the lowest
                    // value.
                    if (condition.not)
                    {
                        // 最大値で絞り込み
                        int valueMax = -1;
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.Hp;
                            // Equal values join the tie list, and a strictly better value clears
                            // the list first. With HP 30, 50, 50 the list ends as the two actors
                            // at 50. Starting at -1 lets an actor at 0 be selected.
                            if (value >= valueMax)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value > valueMax)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMax = value;
                            }
                        }
                    }
                    else
                    {
                        // 最小値で絞り込み
                        int valueMin = int.MaxValue;
                        // Starting from int.MaxValue makes the first actor enter the list whatever
                        // its value.
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.Hp;
                            if (value <= valueMin)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value < valueMin)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMin = value;
                            }
                        }
                    }
                    isError = false;
                    break;
                case 101:// 絞り込み：HPMaxが最大/最小
                    if (condition.not)
                    {
                        // 最小値で絞り込み
                        int valueMax = int.MaxValue;
                        // Same tie handling as HP, applied to HpMax, with the not flag keeping the
                        // lowest values.
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.HpMax;
                            if (value <= valueMax)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value < valueMax)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMax = value;
                            }
                        }
                    }
                    else
                    {
                        // 最大値で絞り込み
                        int valueMin = -1;
                        // Without the not flag, the highest HpMax wins; ties are kept for the
                        // random pick.
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.HpMax;
                            if (value >= valueMin)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value > valueMin)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMin = value;
                            }
                        }
                    }
                    isError = false;
                    break;
                case 102:// 絞り込み：BpMaxが最大/最小
                    if (condition.not)
                    {
                        // 最小値で絞り込み
                        int valueMax = int.MaxValue;
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.BpMax;
                            if (value <= valueMax)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value < valueMax)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMax = value;
                            }
                        }
                    }
                    else
                    {
                        // 最大値で絞り込み
                        int valueMin = -1;
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.BpMax;
                            if (value >= valueMin)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value > valueMin)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMin = value;
                            }
                        }
                    }
                    isError = false;
                    break;
                case 103:// 絞り込み：アタックが最大/最小
                    if (condition.not)
                    {
                        // 最小値で絞り込み
                        int valueMax = int.MaxValue;
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.Power;
                            if (value <= valueMax)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value < valueMax)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMax = value;
                            }
                        }
                    }
                    else
                    {
                        // 最大値で絞り込み
                        int valueMin = -1;
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.Power;
                            if (value >= valueMin)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value > valueMin)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMin = value;
                            }
                        }
                    }
                    isError = false;
                    break;
                case 104:// 絞り込み：ディフェンスが最大/最小
                    if (condition.not)
                    {
                        // 最小値で絞り込み
                        int valueMax = int.MaxValue;
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.Defense;
                            if (value <= valueMax)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value < valueMax)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMax = value;
                            }
                        }
                    }
                    else
                    {
                        // 最大値で絞り込み
                        int valueMin = -1;
                        for (int i = 0; i < actorList.Count; i++)
                        {
                            var actor = actorList[i];
                            int value = actor.Defense;
                            if (value >= valueMin)
                            {
                                if (selectedList == null)
                                {
                                    selectedList = new List<BattleActor>();
                                }
                                if (value > valueMin)
                                {
                                    selectedList.Clear();
                                }
                                selectedList.Add(actor);
                                valueMin = value;
                            }
                        }
                    }
                    isError = false;
                    break;
            }

            // 絞り込んだ中から、ランダムで選出
            if (selectedList != null)
            {
                // Ties are broken at random. With two tied actors, an even random value picks the
                // first.
                uint rate = (uint)(Api.GetRandomUnsignedInteger() % selectedList.Count);
                matchedActor = selectedList[(int)rate];
            }

            // エラー check
            if (isError)
            {
            }
            // Null here means nothing was selected; the caller then keeps the entry's previous
            // list.
            return matchedActor;
        }

        // 条件チェック
        public bool CheckCondition( BattleAiData.Condition[] conditionList, string argStr, ref int index, int subParenthesisBeginNum, out int subParenthesisEndNum )
        {
            // Evaluates conditions from index as a left-to-right chain without operator
            // precedence, recursing into groups the same way as CheckTargetCondition, and returns
            // the last result. An empty list returns true.
            subParenthesisEndNum = 0;
            bool ret = true;
            // Set after a short circuit. The result is settled, and the remaining conditions are
            // only scanned to find where this group closes.
            bool skipFlag = false;
            // Net parenthesis depth seen while skipping; it drops below zero at the condition that
            // closes this call's group.
            int deltaParenthesisNum = 0;
            while ( index < conditionList.Length)
            {
                if (!skipFlag)
                {
                    // 条件チェック
                    if (conditionList[index].parenthesisBeginNum - subParenthesisBeginNum > 0)
                    {
                        // A group's value replaces ret as a single operand. index is left on the
                        // group's closing condition.
                        ret = CheckCondition(conditionList, argStr, ref index, subParenthesisBeginNum + 1, out subParenthesisEndNum);
                    }
                    else
                    {
                        // An ordinary condition's result replaces ret outright; it is combined
                        // only through the short circuit below.
                        ret = CheckConditionType(conditionList[index], argStr);
                    }
                    // As in the target check, only the first condition read by this call can open
                    // this call's groups.
                    subParenthesisBeginNum = 0;
                    var condition = conditionList[index];
                    if (condition.parenthesisEndNum - subParenthesisEndNum > 0)
                    {
                        // Returning with the count raised lets each enclosing call finish the same
                        // closing condition in turn.
                        subParenthesisEndNum += 1;
                        break;
                    }
                    // Closing levels are counted per condition, so the count restarts for the next
                    // one.
                    subParenthesisEndNum = 0;
                }
                else
                {
                    var condition = conditionList[index];
                    // While skipping, nested groups are stepped over by counting their opening and
                    // closing levels instead of evaluating them.
                    deltaParenthesisNum += condition.parenthesisBeginNum;
                    deltaParenthesisNum -= condition.parenthesisEndNum;
                    // Example: skipping inside a group whose last condition has an end count of 1
                    // takes the depth from 0 to -1 there, so the call stops on that condition and
                    // reports one closed level.
                    if (deltaParenthesisNum < 0)
                    {
                        subParenthesisEndNum += 1;
                        break;
                    }
                }

                // A None connector ends the chain, so any conditions after it in the list are not
                // read by this call.
                if (conditionList[index].connectType == BattleAiData.Condition.ConnectType.None )
                {
                    break;
                }
                else
                {
                    index += 1;
                    // The short circuit uses the connector of the condition just evaluated: And
                    // after false, or Or after true, settles the chain. With (A And, B Or, C)
                    // where A fails, the result is false even if C holds.
                    if ( (conditionList[index-1].connectType == BattleAiData.Condition.ConnectType.And && ret == false) || (conditionList[index-1].connectType == BattleAiData.Condition.ConnectType.Or && ret == true) )
                    {
                        skipFlag = true;
                    }
                }
            }

            // Returns the last computed result; during skipping it keeps the value that triggered
            // the skip.
            return ret;
        }

        // 条件の種類に合わせて条件確認
        public bool CheckConditionType(BattleAiData.Condition condition, string argStr)
        {
            // Each case checks that the argument count fits before reading the arguments;
            // otherwise matched stays false before the not flag.
            bool matched = false;
            bool isError = true;
            switch (condition.type)
            {
                case 1: // Playerとの水平角
                    if (condition.argInts.Length == 2)
                    {
                        var targetActor = BattleManager.Instance.GetPlayerActor();
                        if (targetActor != null)
                        {
                            // argInts[0] degrees rotate the owner's facing about the vertical
                            // axis.
                            var animal = m_actor.chara.transform.forward;
                            var angle = UnityEngine.Quaternion.AngleAxis(condition.argInts[0], UnityEngine.Vector3.up);
                            var actorForward = angle * animal;
                            // Both that direction and the direction to the player are flattened to
                            // the horizontal plane before comparing.
                            actorForward.y = 0.0f;
                            var playerPosition = targetActor.chara.transform.position - m_actor.chara.transform.position;
                            playerPosition.y = 0.0f;
                            var cos = UnityEngine.Vector3.Dot(actorForward.normalized, playerPosition.normalized);
                            // Clamping keeps Acos defined when rounding pushes the dot product
                            // just past ±1.
                            cos = UnityEngine.Mathf.Clamp(cos, -1.0f, 1.0f);
                            var angleRadian = UnityEngine.Mathf.Acos(cos);
                            // Matches when the player lies strictly within argInts[1] degrees on
                            // either side. With {0, 45} that is a 90-degree cone centred on the
                            // facing. With no player actor the condition never matches before the
                            // not flag.
                            matched = (angleRadian < condition.argInts[1] * UnityEngine.Mathf.Deg2Rad);
                        }
                        isError = false;
                    }
                    break;
                case 2: // AI汎用カウンタが値と同じ
                    if( condition.argInts.Length == 2)
                    {
                        // argInts[0] indexes the counters directly and must lie within 0..15.
                        matched = (m_counters[condition.argInts[0]] == condition.argInts[1]);
                        isError = false;
                    }
                    break;
                case 3: // AIカウンタが値以上
                    if (condition.argInts.Length == 2)
                    {
                        // Cases 3 and 4 compare inclusively, so a counter equal to the value
                        // matches both.
                        matched = m_counters[condition.argInts[0]] >= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 4: // AIカウンタが値以下
                    if (condition.argInts.Length == 2)
                    {
                        matched = m_counters[condition.argInts[0]] <= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 5: // AI汎用フラグが立っているか?
                    if (condition.argInts.Length == 1)
                    {
                        // Tests bit argInts[0]. Processes 5 and 6 write the same bit because C#
                        // uses only the low five bits of a shift count.
                        matched = ((m_flag & (1 <<condition.argInts[0])) != 0);
                        isError = false;
                    }
                    break;
                case 6: // 自分の残りHPが%指定値以上
                    if (condition.argInts.Length == 1)
                    {
                        // Own HP percent, rounded as in GetHpRate.
                        matched = (GetHpRate(m_actor) >= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 7: // 自分の残りHPが%指定値以下
                    if (condition.argInts.Length == 1)
                    {
                        matched = (GetHpRate(m_actor) <= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 8: // パーセンテージの確率
                    if (condition.argInts.Length == 1)
                    {
                        // A value of 30 matches when the random number modulo 100 is 0 to 29,
                        // about 30 times in 100. A value of 0 never matches, and 100 or more
                        // always does.
                        matched = ((Api.GetRandomUnsignedInteger() % 100) < condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 9: // AIスペシャルカウンタが値
                    if (condition.argInts.Length == 1)
                    {
                        // Compares against the special counter that processes 7 and 8 write.
                        matched = (m_spCounter == condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 10:// AIスペシャルカウンタが値以上
                    if (condition.argInts.Length == 1)
                    {
                        matched = (m_spCounter >= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 11:// AIスペシャルカウンタが値以下
                    if (condition.argInts.Length == 1)
                    {
                        matched = (m_spCounter <= condition.argInts[0]);
                        isError = false;
                    }
                    break;
                case 12:// ターゲットのHPが指定値以上
                    if (condition.argInts.Length == 2)
                    {
                        // argInts[0] chooses the actor through GetActor. An unknown selector gives
                        // null, whose HP percent reads as 0.
                        var actor = GetActor(condition.argInts[0]);
                        matched = GetHpRate(actor) >= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 13:// ターゲットのHPが指定値以下
                    if (condition.argInts.Length == 2)
                    {
                        // Because a null actor reads as 0%, an unknown selector here matches any
                        // threshold of 0 or more.
                        var actor = GetActor(condition.argInts[0]);
                        matched = GetHpRate(actor) <= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 14:// ターゲット:状態異常に指定状態異常があること
                    if (condition.argInts.Length == 2)
                    {
                        // A null actor leaves matched false; cases 15 to 18 follow the same rule.
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            matched = (actor.IsStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[1]) == true);
                        }
                        isError = false;
                    }
                    break;
                case 15:// ターゲット:状態異常:バフ数が指定値以上
                    if (condition.argInts.Length == 2)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            matched = (actor.GetStatusEffectBuffNum() >= condition.argInts[1]);
                        }
                        isError = false;
                    }
                    break;
                case 16:// ターゲット:状態異常:バフ数が指定値以下
                    if (condition.argInts.Length == 2)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            matched = (actor.GetStatusEffectBuffNum() <= condition.argInts[1]);
                        }
                        isError = false;
                    }
                    break;
                case 17:// ターゲット:状態異常:デバフ数が指定値以上
                    if (condition.argInts.Length == 2)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            matched = (actor.GetStatusEffectDebuffNum() >= condition.argInts[1]);
                        }
                        isError = false;
                    }
                    break;
                case 18:// ターゲット:状態異常:デバフ数が指定値以下
                    if (condition.argInts.Length == 2)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            matched = (actor.GetStatusEffectDebuffNum() <= condition.argInts[1]);
                        }
                        isError = false;
                    }
                    break;
                case 19:// ターゲットのレベルが値以上
                    if (condition.argInts.Length == 2)
                    {
                        int value = 0;
                        // argInts[0] selects the side: 0 reads the enemy level from BattleManager
                        // and 1 the ally level. Any other value compares 0.
                        switch ( condition.argInts[0])
                        {
                            case 0: // 敵
                                value = BattleManager.Instance.EnemyLevel;
                                break;
                            case 1: // 味方
                                if (Ixrelin.App.Api.IsPartyMode())
                                {
                                    // Party mode compares against a fixed 99 instead of the stored
                                    // level parameter.
                                    value = 99; // 現状の100レベル攻略ではレベル変化のイベント戦がない
                                }
                                else
                                {
                                    // Outside party mode, the ally level is the level parameter
                                    // from the database API.
                                    value = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.Level);
                                }
                                break;
                        }
                        matched = value >= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 20:// ターゲットのレベルが値以下
                    if (condition.argInts.Length == 2)
                    {
                        int value = 0;
                        switch (condition.argInts[0])
                        {
                            case 0: // 敵
                                value = BattleManager.Instance.EnemyLevel;
                                break;
                            case 1: // 味方
                                if (Ixrelin.App.Api.IsPartyMode())
                                {
                                    value = 99;
                                }
                                else
                                {
                                    value = Ixrelin.Db.Api.GetParameter(Ixrelin.Db.DbManager.ParameterType.Level);
                                }
                                break;
                        }
                        matched = value <= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 21:// ターゲットが属性を持つか
                    if (condition.argInts.Length == 2)
                    {
                        int value = 0;
                        switch (condition.argInts[0])
                        {
                            case 0: // 敵
                                // Side 0 reads the owner's attribute bits. Side 1 leaves the value
                                // at 0, so it never matches before the not flag.
                                value = m_actor.GetElementAttributeBit();
                                break;
                            case 1: // 味方
                                break;
                        }
                        // GetAttribute turns 10 and 11 into a bit number derived from the owner's
                        // attributes; other values pass through.
                        int attribute = GetAttribute(condition.argInts[1]);
                        // With attribute 2 the mask is 0b100, so the owner matches when bit 2 of
                        // its attribute bits is set.
                        matched = ((value & (1 << attribute)) != 0);
                        isError = false;
                    }
                    break;
                case 22:// ターゲットが自身のBP%以上
                    if (condition.argInts.Length == 2)
                    {
                        int value = 0;
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            // The BP rate becomes a rounded percent: 0.426 gives 42.6 + 0.5 =
                            // 43.1, truncated to 43. A null actor reads as 0.
                            value = (int)(actor.GetBpRate() * 100.0f + 0.5f);
                        }
                        matched = value >= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 23:// ターゲットが自身のBP%以下
                    if (condition.argInts.Length == 2)
                    {
                        int value = 0;
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            value = (int)(actor.GetBpRate() * 100.0f + 0.5f);
                        }
                        matched = value <= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 24:// 一回でも弱点属性でダメージを受けているか
                    if (condition.argInts.Length == 0)
                    {
                        // Bit 0x01 is 1 shifted by TakeDamageTypeBit.Weakness.
                        matched = ((m_takeDamageBit & 0x01) != 0);
                        isError = false;
                    }
                    break;
                case 25:// 一回でもレジストしたか
                    if (condition.argInts.Length == 0)
                    {
                        // Bit 0x02 is 1 shifted by TakeDamageTypeBit.Resist.
                        matched = ((m_takeDamageBit & 0x02) != 0);
                        isError = false;
                    }
                    break;
                case 26:// argStrに指定の値が入っているか
                    if (condition.argStrings.Length == 1)
                    {
                        // Compares with the string passed to OnBehavior, which defaults to empty.
                        matched = (condition.argStrings[0] == argStr);
                        isError = false;
                    }
                    break;
                case 27:// 一回でも破壊したか
                    if (condition.argInts.Length == 0)
                    {
                        // Bit 0x04 is 1 shifted by TakeDamageTypeBit.Break.
                        matched = ((m_takeDamageBit & 0x04) != 0);
                        isError = false;
                    }
                    break;
                case 28:// オートアビリティがついているか
                    if (condition.argInts.Length == 2)
                    {
                        switch (condition.argInts[0])
                        {
                            case 1: // プレイヤー
                                if (BattleManager.Instance.GetPlayerActor() != null)
                                {
                                    // Only selector 1, the player, is handled. The auto ability
                                    // type is argInts[1] minus 1000, so 1005 names type 5.
                                    matched = BattleManager.Instance.GetPlayerActor().IsAutoAbility((Ixrelin.Db.DbManager.AutoAbilityType)(condition.argInts[1] - 1000));
                                }
                                break;
                        }
                        isError = false;
                    }
                    break;
                case 29:// 所持マナ数が指定値以上
                    if (condition.argInts.Length == 2)
                    {
                        int value = 0;
                        int attribute = GetAttribute(condition.argInts[0]);
                        // A value of -1, whether given directly or produced by GetAttribute for 10
                        // or 11 when no matching bit exists, counts all held mana.
                        if (attribute == -1)
                        {
                            // The total is the length of the held mana array, not a sum of
                            // per-element counts.
                            value = Api.GetManaElements().Length;
                        }
                        else if( 0 <= attribute && attribute < 8)
                        {
                            // For attribute 0 to 7, the per-element count array is read at that
                            // index. Any other value compares 0.
                            int[] numList = Api.GetManaElementNums();
                            value = numList[attribute];
                        }
                        matched = (value >= condition.argInts[1]);
                    }
                    break;
                case 30:// 所持マナ数が指定値以下
                    if (condition.argInts.Length == 2)
                    {
                        int value = 0;
                        int attribute = GetAttribute(condition.argInts[0]);
                        if (attribute == -1)
                        {
                            value = Api.GetManaElements().Length;
                        }
                        else if (0 <= attribute && attribute < 8)
                        {
                            int[] numList = Api.GetManaElementNums();
                            value = numList[attribute];
                        }
                        matched = (value <= condition.argInts[1]);
                    }
                    break;
                case 31:// 敵の共通カウンタが値と同じ
                    if (condition.argInts.Length == 2)
                    {
                        // Shared counters are held by BattleManager rather than this instance;
                        // processes 16 and 17 write them.
                        matched = (BattleManager.Instance.GetEnemyAiCommonCounter(condition.argInts[0]) == condition.argInts[1]);
                        isError = false;
                    }
                    break;
                case 32:// 敵の共通カウンタが値以上
                    if (condition.argInts.Length == 2)
                    {
                        // Inclusive comparison, as with the per-AI counters.
                        matched = BattleManager.Instance.GetEnemyAiCommonCounter(condition.argInts[0]) >= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 33:// 敵の共通カウンタが値以下
                    if (condition.argInts.Length == 2)
                    {
                        matched = BattleManager.Instance.GetEnemyAiCommonCounter(condition.argInts[0]) <= condition.argInts[1];
                        isError = false;
                    }
                    break;
                case 34:// 一回でも指定属性でダメージを受けているか
                    if (condition.argInts.Length == 1)
                    {
                        int attribute = GetAttribute(condition.argInts[0]);
                        if (attribute == -1)
                        {
                            // -1 matches only when no damage attribute has been recorded.
                            matched = (m_takeDamageAttributeBit == 0);
                        }
                        else
                        {
                            // With attribute 4, mask 0x10 tests whether damage of that attribute
                            // has been recorded.
                            matched = ((m_takeDamageAttributeBit & (1 << attribute)) != 0);
                        }
                        isError = false;
                    }
                    break;
                case 35:// 行動回数が指定値と一致
                    if (condition.argInts.Length == 1)
                    {
                        // Compares the owner's action count, which processes 22 and 23 set or
                        // adjust.
                        matched = m_actor.ActionNum == condition.argInts[0];
                        isError = false;
                    }
                    break;
                case 36:// 行動回数が指定値以上
                    if (condition.argInts.Length == 1)
                    {
                        // Cases 36 and 37 compare inclusively.
                        matched = m_actor.ActionNum >= condition.argInts[0];
                        isError = false;
                    }
                    break;
                case 37:// 行動回数が指定値以下
                    if (condition.argInts.Length == 1)
                    {
                        matched = m_actor.ActionNum <= condition.argInts[0];
                        isError = false;
                    }
                    break;
                case 38:// ターゲット:状態異常の指定効果
                    if (condition.argInts.Length == 3)
                    {
                        // [0]:ターゲット [1]:GroupType [2]:値
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            int[] entry = actor.GetStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[1]);
                            if (entry != null)
                            {
                                // Index 2 of the entry holds the value compared here; an absent
                                // effect never matches.
                                matched = (entry[2] == condition.argInts[2]);
                            }
                        }
                        isError = false;
                    }
                    break;
                case 39:// ターゲットが指定キャラか
                    if (condition.argInts.Length == 1 && condition.argStrings.Length == 1)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            // Compares the spec identifier string that GetBattleCharaSpec returns.
                            matched = (actor.GetBattleCharaSpec() == condition.argStrings[0]);
                        }
                        isError = false;
                    }
                    break;
                case 40:// オートアビリティの値が指定値と等しい
                    if (condition.argInts.Length == 3)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            int value = 0;
                            // value takes whatever GetAutoAbilityParam writes to its out
                            // parameter; the method's return value does not affect the match.
                            actor.GetAutoAbilityParam((Ixrelin.Db.DbManager.AutoAbilityType)(condition.argInts[1] - 1000), out value);
                            matched = (value == condition.argInts[2]);
                        }
                        isError = false;
                    }
                    break;
                case 41:// オートアビリティの値が指定値以上
                    if (condition.argInts.Length == 3)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            int value = 0;
                            // Same lookup as case 40, with an inclusive lower bound.
                            actor.GetAutoAbilityParam((Ixrelin.Db.DbManager.AutoAbilityType)(condition.argInts[1] - 1000), out value);
                            matched = (value >= condition.argInts[2]);
                        }
                        isError = false;
                    }
                    break;
                case 42:// オートアビリティの値が指定値以下
                    if (condition.argInts.Length == 3)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            int value = 0;
                            actor.GetAutoAbilityParam((Ixrelin.Db.DbManager.AutoAbilityType)(condition.argInts[1] - 1000), out value);
                            matched = (value <= condition.argInts[2]);
                        }
                        isError = false;
                    }
                    break;
                case 43:// ターゲットにかかる状態異常が無効か
                    if (condition.argInts.Length == 2)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            // Starts as effective. Only debuff groups and Provoke can be judged
                            // ineffective; other groups stay matched.
                            matched = true; // 効くと評価する
                            BattleStatusEffect.GroupType gt = ((BattleStatusEffect.GroupType)condition.argInts[1]);
                            // Whether a group counts as a debuff is decided by
                            // BattleUtility.IsStatusEffectGroupDebuff.
                            if( BattleUtility.IsStatusEffectGroupDebuff(gt) || gt == BattleStatusEffect.GroupType.Provoke)
                            {
                                // 状態異常系は特殊な判定
                                int[] statusEffect = actor.GetStatusEffectEntry(gt);
                                // An entry whose index 2 holds 2 makes the effect ineffective
                                // regardless of resistance.
                                if (statusEffect != null && statusEffect[2] == 2)
                                {
                                    // 永久状態異常がかかっていたら数値に関係なく効かないと評価する
                                    matched = false;
                                }
                                else
                                {
                                    // Resistance starts from the owner-independent DebuffResist
                                    // total of the target actor.
                                    int value = actor.GetStatusEffectValue(BattleStatusEffect.ProcType.DebuffResist);
                                    if (actor.IsPlayer())
                                    {
                                        // プレイヤーなら属性に対応したプレイヤーのオートアビリティ効果量を加算する
                                        int id = (int)gt - 50;
                                        // For a player, the auto ability at type 350 plus (group -
                                        // 50) is added: group 53 reads type 353.
                                        int add = 0;
                                        // The bonus is added only when GetAutoAbilityParam returns
                                        // true.
                                        if (actor.GetAutoAbilityParam((Ixrelin.Db.DbManager.AutoAbilityType)(350 + id), out add))
                                        {
                                            value += add;
                                        }
                                    }
                                    // A total of 100 or more counts as immune; for example 60 + 40
                                    // = 100 makes the effect ineffective.
                                    if (value >= 100)
                                    {
                                        // 効果無効なら
                                        matched = false;
                                    }
                                }
                            }
                        }
                        isError = false;
                    }
                    break;
                case 44:// ターゲット:状態異常の効果量が指定値と同じ
                    if (condition.argInts.Length == 3)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            // [0]:ターゲット [1]:GroupType [2]:値
                            int effectValue = 0;
                            int[] entry = actor.GetStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[1]);
                            if (entry != null)
                            {
                                effectValue = entry[1];
                            }
                            matched = (effectValue == condition.argInts[2]);
                        }
                        isError = false;
                    }
                    break;
                case 45:// ターゲット:状態異常の効果量が指定値以上
                    if (condition.argInts.Length == 3)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            // [0]:ターゲット [1]:GroupType [2]:値
                            int effectValue = 0;
                            int[] entry = actor.GetStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[1]);
                            if (entry != null)
                            {
                                effectValue = entry[1];
                            }
                            matched = (effectValue >= condition.argInts[2]);
                        }
                        isError = false;
                    }
                    break;
                case 46:// ターゲット:状態異常の効果量が指定値以下
                    if (condition.argInts.Length == 3)
                    {
                        var actor = GetActor(condition.argInts[0]);
                        if (actor != null)
                        {
                            // [0]:ターゲット [1]:GroupType [2]:値
                            int effectValue = 0;
                            int[] entry = actor.GetStatusEffectEntry((BattleStatusEffect.GroupType)condition.argInts[1]);
                            if (entry != null)
                            {
                                effectValue = entry[1];
                            }
                            matched = (effectValue <= condition.argInts[2]);
                        }
                        isError = false;
                    }
                    break;

                case 47: // プレイヤーの職業が指定属性を持つ
                    if (condition.argInts.Length == 2)
                    {
                        var playerActor = GetActor(condition.argInts[0]);
                        if (playerActor != null)
                        {
                            // [0]:ターゲット [1]:属性
                            // ジョブが使用する属性の配列を取得
                            ElementAttributeType[] attributeTypes = BattleUtility.GetJobUseAttributeArray(playerActor.Deck, false);
                            // Matches when any attribute the job uses, taken from the player's
                            // Deck, equals argInts[1].
                            for (int i = 0; i < attributeTypes.Length; ++i)
                            {
                                if ((int)attributeTypes[i] == condition.argInts[1])
                                {
                                    matched = true;
                                    break;
                                }
                            }
                            isError = false;
                        }
                    }
                    break;
                case 48:// 指定カウンタ値とカウンタ値が等しい
                    if (condition.argInts.Length == 2)
                    {
                        // Both indices are checked against the counter array; an out-of-range
                        // index leaves matched false.
                        if (0 <= condition.argInts[0] && condition.argInts[0] < m_counters.Length &&
                            0 <= condition.argInts[1] && condition.argInts[1] < m_counters.Length)
                        {
                            // Cases 48 to 50 compare two counters with each other, not a counter
                            // with a constant.
                            matched = (m_counters[condition.argInts[0]] == m_counters[condition.argInts[1]]);
                            isError = false;
                        }
                    }
                    break;
                case 49:// 指定カウンタ値以上
                    if (condition.argInts.Length == 2)
                    {
                        if (0 <= condition.argInts[0] && condition.argInts[0] < m_counters.Length &&
                            0 <= condition.argInts[1] && condition.argInts[1] < m_counters.Length)
                        {
                            matched = (m_counters[condition.argInts[0]] >= m_counters[condition.argInts[1]]);
                            isError = false;
                        }
                    }
                    break;
                case 50:// 指定カウンタ値以下
                    if (condition.argInts.Length == 2)
                    {
                        if (0 <= condition.argInts[0] && condition.argInts[0] < m_counters.Length &&
                            0 <= condition.argInts[1] && condition.argInts[1] < m_counters.Length)
                        {
                            matched = (m_counters[condition.argInts[0]] <= m_counters[condition.argInts[1]]);
                            isError = false;
                        }
                    }
                    break;
                default: // その他：なし
                    // Unsupported types match, so such a condition passes unless its not flag is
                    // set.
                    matched = true;
                    isError = false;
                    break;
            }
            if( isError)
            {
            }
            if( condition.not)
            {
                matched = !matched;
            }
            return matched;
        }

        // BattleAiを実行する
        public bool Process( BattleAiData.Pattern.TimingType timing, BattleAiData.Process process)
        {
            // Returns true only when the process makes the actor act. OnBehavior then skips the
            // remaining processes and ends the pattern.
            bool attack = false;
            bool isError = true;
            switch (process.type)
            {
                case 3: // AI汎用カウンタに値を設定
                    if (process.argInts.Length == 2)
                    {
                        // The counter index must lie within 0..15; cases 3 and 4 do not check it.
                        m_counters[process.argInts[0]] = process.argInts[1];
                        isError = false;
                    }
                    break;
                case 4: // AI汎用カウンタの値を増加
                    if (process.argInts.Length == 2)
                    {
                        m_counters[process.argInts[0]] += process.argInts[1];
                        isError = false;
                    }
                    break;
                case 5: // AI汎用フラグを立てる
                    if (process.argInts.Length == 1)
                    {
                        // Masking with 31 keeps the shift within one int; a value of 33 sets bit
                        // 1.
                        m_flag |= (1 << (process.argInts[0] & 31));
                        isError = false;
                    }
                    break;
                case 6: // AI汎用フラグを下げる
                    if (process.argInts.Length == 1)
                    {
                        m_flag &= ~(1 << (process.argInts[0] & 31));
                        isError = false;
                    }
                    break;
                case 7: // スペシャルカウンタに代入
                    if (process.argInts.Length == 1)
                    {
                        m_spCounter = process.argInts[0];
                        isError = false;
                    }
                    break;
                case 8: // スペシャルカウンタを増加
                    if (process.argInts.Length == 1)
                    {
                        m_spCounter += process.argInts[0];
                        isError = false;
                    }
                    break;
                case 9: // アビリティ発動(行動する場合はそのシーケンスを抜ける)
                case 10:// アビリティ予約発動
                    if (process.argStrings.Length == 1)
                    {
                        // アクションの開始/終了処理
                        if (!m_useAbilityFlag)
                        {
                            // Only the first ability of an OnBehavior call ends and restarts the
                            // owner's action; the restart passes false to OnActionStart.
                            m_actor.OnActionEnd();
                            m_actor.OnActionStart(false);
                        }

                        int commandGroupId = 0;
                        // A numeric argument is used as a command group id, and any other string
                        // as a label.
                        if (int.TryParse(process.argStrings[0], out commandGroupId))
                        {
                            // 数値指定なら指定のコマンドグループを使用
                            if (!m_useAbilityFlag)
                            {
                                // The first ability is used immediately and puts the owner into
                                // the AI ability state.
                                m_actor.UseAbility(commandGroupId);
                                m_actor.SetAiAbilityState();
                                m_useAbilityFlag = true;
                            }
                            else
                            {
                                // Later abilities in the same call are queued behind the first.
                                m_actor.AddRequestAbility(commandGroupId);
                            }
                        }
                        else
                        {
                            // 文字列ならラベル指定でコマンドグループを使用
                            if( !m_useAbilityFlag)
                            {
                                // Label form of the same sequence: use, set the AI ability state,
                                // and mark the call as having used an ability.
                                m_actor.UseAbility(process.argStrings[0]);
                            m_actor.SetAiAbilityState();
                                m_useAbilityFlag = true;
                            }
                            else
                            {
                                m_actor.AddRequestAbility(process.argStrings[0]);
                            }
                        }
                        // Type 9 makes the actor act and stops further processing. Type 10 only
                        // uses or queues the ability and lets the list continue.
                        attack = (process.type == 9);
                        isError = false;
                }
                    break;
                case 11:// 属性を変更
                case 14:// (単発)属性を変更
                    if (process.argInts.Length == 1)
                    {
                        // 10 and 11 resolve to the owner's first attribute bit or first weakness
                        // bit.
                        int attribute = GetAttribute(process.argInts[0]);
                        if (attribute == -1)
                        {
                            // -1 clears every changed attribute bit.
                            m_actor.ChangeElementAttributeBit = 0;
                        }
                        else
                        {
                            // Attribute 3 sets the value to 0x0008, a single bit.
                            m_actor.ChangeElementAttributeBit = (ushort)(1 << attribute);
                        }
                        // Types 11 and 12 end the sequence as an action; types 14 and 15 make the
                        // same change but let processing continue.
                        attack = (process.type == 11);
                        isError = false;
                    }
                    break;
                case 12: // キャラクターを変更
                case 15: // (単発)キャラクターを変更
                    if (process.argStrings.Length == 1)
                    {
                        // The new spec id is handed to the owner as a pending change.
                        m_actor.SetChangeBtCharaSpecId(process.argStrings[0]);
                        attack = (process.type == 12);
                        isError = false;
                    }
                    break;
                case 13: // ターゲット設定
                    if (process.argStrings.Length == 0)
                    {
                        // With no picked target, the owner's current target stays as it is.
                        if (m_targetActor != null)
                        { 
                            // 挑発状態でPlayerは対象選択しない
                            if (!(m_targetActor.IsPlayer() && m_actor.IsStatusEffectEntry(BattleStatusEffect.GroupType.Provoke)))
                            {
                                // Copies the target picked by this behavior's target check onto
                                // the owner, unless that target is a player while the owner is
                                // under Provoke.
                                m_actor.TargetActor = m_targetActor;
                            }
                        }
                        isError = false;
                    }
                    break;
                case 16:// AI共通カウンタ設定
                    if (process.argInts.Length == 2)
                    {
                        // Writes the shared counter held by BattleManager, which conditions 31 to
                        // 33 read.
                        BattleManager.Instance.SetEnemyAiCommonCounter(process.argInts[0], process.argInts[1]);
                        isError = false;
                    }
                    break;
                case 17:// AI共通カウンタ増減
                    if (process.argInts.Length == 2)
                    {
                        // Read-modify-write through BattleManager, so an increment of -1
                        // decrements.
                        int value = BattleManager.Instance.GetEnemyAiCommonCounter(process.argInts[0]);
                        value += process.argInts[1];
                        BattleManager.Instance.SetEnemyAiCommonCounter(process.argInts[0], value);
                        isError = false;
                    }
                    break;
                case 18:// ターゲットに状態異常を付与
                    if (process.argInts.Length == 4)
                    {
                        var actor = GetActor(process.argInts[0]);
                        if (actor != null)
                        {
                            // Arguments are [actor selector, first AddStatusEffect argument, state
                            // type, second AddStatusEffect argument]. The state type sits third in
                            // the data but last in the call.
                            actor.AddStatusEffect(process.argInts[1], process.argInts[3], (BattleStatusEffect.StateType)process.argInts[2]);
                            isError = false;
                        }
                    }
                    break;
                case 19:// ターゲットの状態異常を削除
                    if (process.argInts.Length == 3)
                    {
                        var actor = GetActor(process.argInts[0]);
                        if (actor != null)
                        {
                            // Arguments are [actor selector, group, state type]. A null actor does
                            // nothing.
                            actor.RemoveStatusEffect((BattleStatusEffect.GroupType)process.argInts[1], (BattleStatusEffect.StateType)process.argInts[2]);
                            isError = false;
                        }
                    }
                    break;
                case 20:// ターゲットのバッファを削除
                    if (process.argInts.Length == 3)
                    {
                        var actor = GetActor(process.argInts[0]);
                        if (actor != null)
                        {
                            // Here argInts[1] is the state type and argInts[2] is passed first,
                            // the reverse of case 19's layout.
                            actor.RemoveStatusEffectBuff(process.argInts[2], (BattleStatusEffect.StateType)process.argInts[1]);
                            isError = false;
                        }
                    }
                    break;
                case 21:// ターゲットの状態異常のデバフを削除
                    if (process.argInts.Length == 3)
                    {
                        var actor = GetActor(process.argInts[0]);
                        if (actor != null)
                        {
                            // Same argument layout as case 20, removing debuffs instead of buffs.
                            actor.RemoveStatusEffectDebuff(process.argInts[2], (BattleStatusEffect.StateType)process.argInts[1]);
                            isError = false;
                        }
                    }
                    break;
                case 22:// 行動回数設定
                    if (process.argInts.Length == 1)
                    {
                        // Writes the owner's action count directly; conditions 35 to 37 read it
                        // back.
                        m_actor.ActionNum = process.argInts[0];
                        isError = false;
                    }
                    break;
                case 23:// 行動回数加減
                    if (process.argInts.Length == 1)
                    {
                        // Adds to the action count; a negative argument reduces it.
                        m_actor.ActionNum += process.argInts[0];
                        isError = false;
                    }
                    break;
                case 24:// 行動順設定
                    if (process.argInts.Length == 1)
                    {
                        // Sets the owner's ActionPriority; case 25 adds to it instead.
                        m_actor.ActionPriority = process.argInts[0];
                        isError = false;
                    }
                    break;
                case 25:// 行動順加減
                    if (process.argInts.Length == 1)
                    {
                        m_actor.ActionPriority += process.argInts[0];
                        isError = false;
                    }
                    break;
                case 26:// 行動回数上限値を設定
                    if (process.argInts.Length == 1)
                    {
                        // Cases 26 and 27 set or adjust the owner's ActionNumMax the same way.
                        m_actor.ActionNumMax = process.argInts[0];
                        isError = false;
                    }
                    break;
                case 27:// 行動回数上限値加減
                    if (process.argInts.Length == 1)
                    {
                        m_actor.ActionNumMax += process.argInts[0];
                        isError = false;
                    }
                    break;
                case 28:// 行動する場合はそのシーケンスを抜ける
                    // Makes OnBehavior stop this pattern without doing anything else.
                    attack = true;
                    isError = false;
                    break;
                case 29:// コピー汎用カウンタ設定
                    // Both indices are checked against the counter array; out-of-range data does
                    // nothing.
                    if (process.argInts.Length == 2 && 
                        0 <= process.argInts[0] && process.argInts[0] < m_counters.Length &&
                        0 <= process.argInts[1] && process.argInts[1] < m_counters.Length)
                    {
                        m_counters[process.argInts[0]] = m_counters[process.argInts[1]];
                        isError = false;
                    }
                    break;
                case 30:// 加算汎用カウンタ設定
                    if (process.argInts.Length == 2 &&
                        0 <= process.argInts[0] && process.argInts[0] < m_counters.Length &&
                        0 <= process.argInts[1] && process.argInts[1] < m_counters.Length)
                    {
                        // Adds the source counter's current value into the destination; using the
                        // same index for both doubles it.
                        m_counters[process.argInts[0]] += m_counters[process.argInts[1]];
                        isError = false;
                    }
                    break;
                default:
                    // Unknown types do nothing and return false, which lets the process list
                    // continue.
                    isError = false;
                    break;
            }
            if( isError)
            {
            }
            return attack;
        }

        // BattleAiを実行するために対象を取得する
        private BattleActor GetActor(int actorType)
        {
            // Maps a selector from the data to an actor: 0 is the owner, 1 the player, 2 the
            // target picked by target conditions in this call, and 3 the owner's current
            // TargetActor. Any other value gives null.
            switch (actorType)
            {
                case 0:     // 自分(このキャラクター)
                    return m_actor;
                case 1:     // プレイヤー
                    return (BattleActor)BattleManager.Instance.GetPlayerActor();
                case 2:     // ターゲット:カスタムで指定したキャラ
                    return m_targetActor;
                case 3:     // ターゲット:AIパターンデータで設定されたターゲット
                    return m_actor.TargetActor;
                default:    // それ以外はnullを返します
                    return null;
            }
        }

        ////////////////////////////////////////////////////////////////
        // アクセサ
        ////////////////////////////////////////////////////////////////
        // AI用汎用カウンタの設定/取得
        public int[] Counters
        {
            get { return m_counters; }
            // Setting replaces the array. Bounds-checked cases use its Length, but the unchecked
            // ones need at least as many entries as the indices used in the data.
            set { m_counters = value; }
        }
        // AI用汎用フラグの設定/取得
        public int Flag
        {
            // Reads or replaces the whole flag word at once instead of single bits.
            get { return m_flag; }
            set { m_flag = value; }
        }
        // AI用スペシャルカウンタの設定/取得
        public int SpCounter
        {
            // Gives outside code direct access to the value compared by conditions 9 to 11.
            get { return m_spCounter; }
            set { m_spCounter = value; }
        }
        // TakeDamageBit
        public byte TakeDamageBit
        {
            // In this class, the damage bits change only through these setters; ClearParam and
            // Reset leave them alone.
            get { return m_takeDamageBit; }
            set { m_takeDamageBit = value; }
        }
        // TakeDamageAttributeBit
        public byte TakeDamageAttributeBit
        {
            get { return m_takeDamageAttributeBit; }
            set { m_takeDamageAttributeBit = value; }
        }

        // AttributeをBit番号に変換
        public int GetAttribute(int value)
        {
            // アクターが相性を持つ属性
            if (value == 10)
            {
                // 10 yields the lowest set bit among bits 0 to 6 of the owner's attributes, or -1
                // when none is set; bits 0b0100 give 2.
                value = -1;
                int attributeBit = m_actor.GetElementAttributeBit();
                // Only seven bit positions are scanned, so a set bit 7 alone still yields -1.
                for (int i = 0; i < 7; i++)
                {
                    if ((attributeBit & (1 << i)) != 0)
                    {
                        value = i;
                        break;
                    }
                }
            }
            // アクターが弱点を持つ属性
            else if (value == 11)
            {
                value = -1;
                // 11 does the same on the bits that BattleUtility.GetInverseAttributeBit returns.
                int attributeBit = BattleUtility.GetInverseAttributeBit(m_actor.GetElementAttributeBit());
                for (int i = 0; i < 7; i++)
                {
                    if ((attributeBit & (1 << i)) != 0)
                    {
                        value = i;
                        break;
                    }
                }
            }
            // Any other value passes through unchanged, so data may name a bit number directly or
            // use -1.
            return value;
        }

        // HPのパーセンテージ取得
        private int GetHpRate(BattleActor actor)
        {
            // A null actor reads as 0%.
            int value = 0;
            if (actor != null)
            {
                float rate = actor.GetHpRate();
                // Rounds to the nearest integer: 0.126 gives 12.6 + 0.5 = 13.1, truncated to 13.
                value = (int)(rate * 100.0f + 0.5f);
                // A positive rate never reads as 0: 0.004 rounds to 0 and is raised to 1, so an
                // "HP at most 0" check matches only when the rate is not positive.
                if (value <= 0 && 0.0f < rate)
                {
                    value = 1;
                }
            }
            return value;
        }

        /// <summary>
        /// One operand of the target combination: a run of filter conditions, a narrowing
        /// condition, or a nested group's result, together with the connector to the next operand.
        /// </summary>
        private class TargetConditionInfo
        {
            /// <summary>
            /// Actors that pass this operand. For a group it is the group's combined result; for a
            /// narrowing-only entry it stays null until narrowing succeeds.
            /// </summary>
            public List<BattleActor> actorList;
            /// <summary>
            /// Filter conditions, evaluated per actor in order with their own connectors.
            /// </summary>
            public List<BattleAiData.Condition> conditionList;
            /// <summary>
            /// A condition of type 100 to 104 that reduces the list to one actor.
            /// </summary>
            public BattleAiData.Condition narrowCondition;
            /// <summary>
            /// Connector joining this entry to the next one during the final fold.
            /// </summary>
            public BattleAiData.Condition.ConnectType connectType;
        }
    }
}
