/*
 * Holds the per-field foothold data in one shared instance: NPC specs, NPC actors with their
 * marker objects, and named action sequences, all registered before setup. SetUpField loads the
 * specs, creates any missing actors at their markers, waits until every actor can be found, and
 * adds talk icons. UnSetUpField removes the actors, unloads the specs and resets everything.
 * ExecSequenceList turns a sheet row into a ZoneActionSequence for ZoneActionSequenceExecutor, and
 * records which sequence indices have run in a 32-bit mask that is saved to Db. Update advances
 * the current ZoneFootHoldSequence, which waits on the exit flag set by ExitSequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Ixrelin.DataSheet;
using Ixrelin.Field;

namespace Ixrelin.Zone {
	public class ZoneFootHoldSequenceExecutor {
		public delegate string GetString();

		ZoneFootHoldSequence _currentFieldSequence;	/// フィールドシーケンス
		/// <summary>
		/// Bit i is set once sequence index i has been started, and UnSetUpField clears the mask
		/// back to 0.
		/// </summary>
		uint sequenceMask;
		/// <summary>
		/// Read by ZoneFootHoldSequence while it is Idle; once set it stays true until UnSetUpField
		/// resets it.
		/// </summary>
		private bool exitSequence;
		private List<string> npcSpec = new List<string>();		// npcspec
		/// <summary>
		/// Kept in step with npcActorMarker: entry i of both lists belongs to the same actor, which
		/// ExecNpcSequence and SetUpField rely on.
		/// </summary>
		private List<string> npcActor = new List<string>();		// npcactor
		private List<GameObject> npcActorMarker = new List<GameObject>();		// npcactor のマーカー
		private List<string> sequenceList = new List<string>();	// シーケンスリスト
		/// <summary>
		/// Set even when the sheet row is not found.
		/// </summary>
		public string playFootHoldActionSequenceId = string.Empty;	// 再生中のシーケンスID

		public ZoneFootHoldSequenceExecutor() {
		}

		// シングルトン
		public static ZoneFootHoldSequenceExecutor _i = new ZoneFootHoldSequenceExecutor();

		// シーケンス終了
		public void ExitSequence() {
			exitSequence = true;
		}

		public bool IsExitSequence() {
			return exitSequence;
		}

		// シーケンスマスク設定
		public void SetSequenceMask(uint mask) {
			sequenceMask = mask;
		}

		// アクションシーケンスの設定
		public void SetFieldSequence(ZoneFootHoldSequence sequence) {
			_currentFieldSequence = sequence;
		}

		// 更新
		public void Update() {
			if (_currentFieldSequence != null) {
				_currentFieldSequence.Update ();
				// Dropping the reference in the same call where the sequence ends means IsEnd
				// turns true on that frame.
				if (_currentFieldSequence.IsEnd ()) {
					_currentFieldSequence = null;
				}
			}
		}

		// 終了判定
		public bool IsEnd() {
			return _currentFieldSequence == null;
		}

		// 現在アクションの取得
		public ActionInfo GetAction() {
			if (IsEnd ()) {
				return null;
			}
			return _currentFieldSequence.GetAction ();
		}

		// シーケンスリスト設定
		public void SetSequenceList(string name) {
			// Duplicate names are ignored, so each name's index is its first insertion order,
			// which is the index used by ExecSequenceList(int).
			if (!sequenceList.Contains(name)) {
				sequenceList.Add(name);
			}
		}

		// シーケンスリスト実行
		public void ExecSequenceList(string actionSequence) {
			TypedColumnSheet.TypedRow actionInfo = TypedColumnSheet.Find(actionSequence);

			playFootHoldActionSequenceId = actionSequence;

			if (actionInfo == null) {
				return;
			}

			List<string> set = new List<string> ();
			// Text columns are read in order up to the first null or empty one; any entries after
			// a gap are ignored.
			for (int i = 0; i < actionInfo.GetTextCount(); i++) {
				string macro = actionInfo.GetTextAt(i);
				if (string.IsNullOrEmpty (macro)) {
					break;
				}
				set.Add (macro);
			}

			// When the row's second number is positive, aCoopActionSequence goes just before the
			// first aCoopBattleQuest or aCoopBattleItem, which is moved to the end; for example
			// [aTalk, aCoopBattleQuest, aWait] becomes [aTalk, aWait, aCoopActionSequence,
			// aCoopBattleQuest]. Otherwise, in coop play, only aCoopChangeMapset is appended.
			if (actionInfo.GetSecondNumber() > 0) {
				if (set.Contains ("aCoopBattleQuest")) {
					set.Remove ("aCoopBattleQuest");
					set.Add ("aCoopActionSequence");
					set.Add ("aCoopBattleQuest");
				} else if (set.Contains ("aCoopBattleItem")) {
					set.Remove ("aCoopBattleItem");
					set.Add ("aCoopActionSequence");
					set.Add ("aCoopBattleItem");
				} else {
					set.Add ("aCoopActionSequence");
				}
			} else if (Field.Api.IsCoop()) {
				set.Add ("aCoopChangeMapset");
			}

			string name = actionSequence;
			// 拠点シーケンス
			ActionInfo[] actions = new ActionInfo[set.Count];
			for (int j = 0; j < set.Count; j++) {
				// Every action carries the sequence id as its name, together with one macro.
				actions [j] = new ActionInfo (name, set [j]);
			}
			GameObject player =  Field.Api.GetPlayer ();
			// The player's position and rotation are saved before the sequence is handed over;
			// GetPlayer must return a player here.
			Db.Api.SetFootHoldPlayerPos (player.transform.position);	// プレイヤー位置保存
			Db.Api.SetFootHoldPlayerRot(player.transform.localRotation);	// プレイヤー回転保存

			Api.SetZoneActionSequence (new ZoneActionSequence (actions, Db.Api.GetFootHoldLocalSequenceId ()));
		}

		public void ExecSequenceList(int index, bool ignoreMask = false) {
			// Does nothing while another zone action sequence is still running, so the call does
			// not queue anything.
			if (!ZoneActionSequenceExecutor.Instance.IsEnd ()) {
				return;
			}
			// C# uses only the low five bits of an int shift count, so both tests treat index 33
			// the same as index 1; for example index 2 with a mask of 0 passes and leaves the mask
			// at 4.
			if (!ignoreMask && ((sequenceMask & (uint)(1 << index)) != 0)) {
				return;
			}
			sequenceMask |= (uint)(1 << (index & 31));
			// sequenceList must hold an entry at index, or this throws
			// ArgumentOutOfRangeException.
			ExecSequenceList (sequenceList [index]);
			Db.Api.SetFootHoldServerSequenceIndex(index);
			Db.Api.SetFootHoldServerSequenceMask(sequenceMask);
		}

		// NPCスペック設定
		public void SetNpcSpec(string name) {
			if (!npcSpec.Contains(name)) {
				npcSpec.Add(name);
			}
		}

		// NPCアクター設定
		public void SetNpcActor(string name, GameObject marker) {
			if (!npcActor.Contains(name)) {
				npcActor.Add(name);
				npcActorMarker.Add(marker);
			}
		}

		// セットアップ
		public IEnumerator SetUpField() {
			// Only the task id from the last spec load is kept, so the wait below follows that one
			// task.
			uint task = 0;
			for (int i = 0; i < npcSpec.Count; i++) {
				task = Loader.Api.LoadCharaSpec (npcSpec[i]);
			}

			while (App.Api.IsExistTaskId(task)) {
				yield return null;
			}

			for (int i = 0; i < npcActor.Count; i++) {
				GameObject talker = App.Api.FindChrGameObject (npcActor [i]);

				// Actors that cannot be found are created with their resource and spec taken from
				// the ItemSheet category, with talk controllers, placed at their marker's position
				// and local Euler angles.
				if (talker == null) {
					ItemSheet.ItemRecord actorInfo = ItemSheet.Find (npcActor [i]);

					App.GameInstanceManager.CreateInstanceArg argChara = new App.GameInstanceManager.CreateInstanceArg ();
					argChara.resource = actorInfo.GetCategory ();
					argChara.callback = App.AppManager._i.appActorManager.delegateCreateActor;

					App.delegateCreateActorArg option = new App.delegateCreateActorArg ();
					option.spec = actorInfo.GetCategory();
					option.mode = App.ActorMode.ActorMode_FIELD;
					option.fieldType = App.FieldControllerType.FieldControllerType_TALK;
					option.cinemaType = App.CinemaControllerType.CinemaControllerType_NONE;
					option.battleType = App.BattleControllerType.BattleControllerType_NONE;
					option.talkType = App.TalkControllerType.TalkControllerType_TALK;
					option.pos = npcActorMarker[i].transform.position;
					option.rot = npcActorMarker[i].transform.localEulerAngles;
					argChara.callbacktag = option;

					App.Api.CreateCharaInstanceCommand (npcActor [i], argChara);
				}
			}

			bool run = true;
			// Polls each frame until every actor name can be found, and yields at least once even
			// if all of them already exist.
			while (run) {
				run = false;
				for (int i = 0; i < npcActor.Count; i++) {
					GameObject talker = App.Api.FindChrGameObject (npcActor [i]);
					if (talker == null) {
						run = true;
						break;
					}
				}
				yield return null;
			}

			for (int i = 0; i < npcActor.Count; i++) {
				FootHoldNpcComponent npcComponent = npcActorMarker[i].GetComponent<FootHoldNpcComponent>();
				if (npcComponent != null) {
					// A talk icon is added only for actors whose marker has a FootHoldNpcComponent
					// with a valid sequence.
					if (npcComponent.HasValidSequence ()) {
						GameObject talker = App.Api.FindChrGameObject (npcActor [i]);
						if (talker != null) {
							Gui.Api.CreateTalkIcon (talker, "icon_name");
						}
					}
				}
			}
			yield return null;
		}

		/// 話しかけアイコンを消す
		public void ClearTalkIcon() {
			for (int i = 0; i < npcActor.Count; i++) {
				GameObject talker = App.Api.FindChrGameObject(npcActor[i]);
				if (talker != null) {
					Gui.Api.DestroyTalkIcon(talker);
				}
			}
		}

		// アンセットアップ
		public IEnumerator UnSetUpField() {
			// This runs first because it looks each actor up by name; once the actors are gone the
			// lookup returns null and their icons would be skipped.
			ClearTalkIcon (); 

			for (int i = 0; i < npcActor.Count; i++) {
				App.GameInstanceManager.RemoveInstanceArg argChara = new App.GameInstanceManager.RemoveInstanceArg ();
				argChara.callback = App.AppManager._i.appActorManager.delegateRemoveActor;
				argChara.callbacktag = null;

				App.Api.RemoveCharaInstanceCommand (npcActor [i], argChara);
			}

			bool run = true;
			// Waits frame by frame until none of the removed actors can be found any more, before
			// the specs are unloaded.
			while (run) {
				run = false;
				for (int i = 0; i < npcActor.Count; i++) {
					GameObject talker = App.Api.FindChrGameObject (npcActor [i]);
					if (talker != null) {
						run = true;
						break;
					}
				}
				yield return null;
			}

			uint task = 0;
			for (int i = 0; i < npcSpec.Count; i++) {
				task = Loader.Api.UnLoadCharaSpec (npcSpec[i]);
			}

			while (App.Api.IsExistTaskId(task)) {
				yield return null;
			}

			// Clearing all lists together keeps actors and markers aligned, and resetting the mask
			// and exit flag lets the next setup start again from index 0.
			npcSpec.Clear();
			npcActor.Clear();
			npcActorMarker.Clear();
			sequenceList.Clear ();
			sequenceMask = 0;
			exitSequence = false;

			yield return null;
		}

		public void ExecNpcSequence(string npc) {
			// The marker is found at the same index as the actor name; unknown names and markers
			// without the component are ignored.
			if (npcActor.Contains(npc)) {
				FootHoldNpcComponent npcInfo = npcActorMarker[ npcActor.IndexOf(npc) ].GetComponent<FootHoldNpcComponent>();
				if (npcInfo != null) {
					npcInfo.ExecSequence ();
				}
			}
		}
	}
}
