/*
 * Decides which resources stay loaded by turning an action sequence into prioritised requests,
 * then running load and unload work one step per frame. Load registers LoadStack entries in
 * _cache, keyed by action name plus sequence position. The zone executor's start and end
 * callbacks, and SetPreEndAction, move those entries between priority layers and raise _rebuild.
 * When the command queue is empty and a rebuild is pending, _UpdateCommand merges the entries into
 * one LoadResource per name and queues Unload then Load commands under per-category caps. Update
 * drives this chain every frame, and Command advances each LoadResource through its steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixrelin.Zone;
using Ixrelin.Field;
using PreciseTime = Ixrelin.Common.PreciseTime;


namespace Ixrelin.Loader {
	/// <summary>
	/// ロード関連を管理するクラス.
	/// </summary>
	public class CacheManager : IDisposable {
		
		// いくつロードできるか.
		private enum ProtatypeLoadNum : int {
			/// <summary>
			/// Per-category cap on how many resources are kept loaded; _UpdateCommand reads these
			/// in the order Bg, Eff, Sound, Spec, which matches the LoadStack.Category values 0 to
			/// 3 that it uses as array indices.
			/// </summary>
			Bg		= 8,
			Eff		= 5,
			Sound	= 3,
			Spec	= 6,
		}



		/// <summary>
		/// Set whenever an entry's priority changes, but consumed by _UpdateCommand only once the
		/// command queue is empty, so requests raised while commands run wait for the queue to
		/// drain.
		/// </summary>
		private bool				_rebuild;

		/// <summary>
		/// FIFO of pending load and unload commands; only the head is advanced each frame, so
		/// commands run strictly one after another.
		/// </summary>
		private LinkedList<Command>	_commandList = new LinkedList<Command>();
		/// <summary>
		/// One entry per distinct resource name, merged from every LoadStack; entries survive
		/// rebuilds so their load step is kept, and Update drops them once they are not loaded and
		/// have no priority.
		/// </summary>
		private List<LoadResource>	_loadList = new List<LoadResource>();

		private ActionInfo[]		_actionSequence;

		/// <summary>
		/// Stepped once per Update from Init to End; it stays None until SetActionSequence sets
		/// Init outside co-op, and no load requests are made before then.
		/// </summary>
		private StepActionSequence	_stepActionSequence;		// ロード予約タイミングの管理.


		public enum StepActionSequence {
			None,
			Init,
			LoadCutScheduler,
			LoadCutSchedulerWait,
			RequestLoad,
			End,
		}


		/// <summary>
		/// Keyed by action name + "__" + sequence position; different ids may name the same
		/// resource, and _UpdateCommand merges those.
		/// </summary>
		private Dictionary<string, List<LoadStack>> _cache = new Dictionary<string, List<LoadStack>>();



		public CacheManager()
		{
			// Hooks the executor's action change callbacks so priorities follow the running
			// sequence; Dispose removes them again.
			Ixrelin.Zone.ZoneActionSequenceExecutor.Instance.changeActionStartCallback1	+= this.ChangeActionStart;
			Ixrelin.Zone.ZoneActionSequenceExecutor.Instance.changeActionEndCallback1		+= this.ChangeActionEnd;
		}

		public void Dispose()
		{
			Ixrelin.Zone.ZoneActionSequenceExecutor.Instance.changeActionStartCallback1	-= this.ChangeActionStart;
			Ixrelin.Zone.ZoneActionSequenceExecutor.Instance.changeActionEndCallback1		-= this.ChangeActionEnd;
		}


		/// <summary>
		/// Clears only the registered entries; _loadList and queued commands remain, so loaded
		/// resources are unloaded only by a later rebuild, once their merged priority is zero.
		/// </summary>
		public void Initialize()
		{
			_cache.Clear();
		}


		/// <summary>
		/// リソースをロードします.
		/// </summary>
		/// <param name="category">Category.</param>
		/// <param name="resourceName">Resource name.</param>
		public LoadStack Load( string id, LoadStack.Category category, string resourceName )
		{
			// Within one id a resource name is registered once; a repeated call returns the
			// existing entry so the caller can update its priority in place.
			if( ! _cache.ContainsKey( id ) ) {
				_cache.Add( id, new List<LoadStack>() );
			}
		
			// もし既に登録済みならそのリソースを返す.
			foreach( var c in _cache[ id ] ) {
				if( c.ResourceName == resourceName ) {
					return c;
				}
			}

			// 新規ロードとして登録する.
			LoadStack ret = new LoadStack( id, category, resourceName );
			// A new entry has base priority 0 and the default layer value 0 (Finish), so its
			// priority is 0 until the caller sets one.
			_cache[ id ].Add( ret );
			return ret;
		}

		/// <summary>
		/// リソースをアンロードします.
		/// </summary>
		/// <param name="category">Category.</param>
		/// <param name="resourceName">Resource name.</param>
		public void Unload( string id, LoadStack.Category category, string resourceName )
		{
		}

		/// <summary>
		/// Sorts descending by priority (y minus x), so 5547 comes before 4546.
		/// </summary>
		private int ComparerLoadStack(LoadStack x, LoadStack y) {
			return y.Priority - x.Priority;
		}

		private int ComparerLoadResource(LoadResource x, LoadResource y) {
			return y.Priority - x.Priority;
		}

		/// <summary>
		/// コマンドを実行します.
		/// </summary>
		private void _ExecCommand()
		{
			if( _commandList.First != null ) {
				if( _commandList.First.Value.Update() )	{
					_commandList.RemoveFirst();
				}
			}
		}


		/// <summary>
		/// コマンドを発行します.
		/// </summary>
		private void _UpdateCommand()
		{
			// Builds only when a rebuild is pending and no command is queued, so a new plan never
			// interleaves with one still running.
			if( _rebuild && _commandList.Count <= 0 ) {
				//-------------------------------------------------------
				// 格納されているアイテムを引き抜いてプライオリティでソートする.
				List<LoadStack> sortedList = new List<LoadStack>();
				foreach( KeyValuePair<string, List<LoadStack>> pair in _cache ) {
					foreach( LoadStack c in pair.Value ) {
						sortedList.Add( c );
					}
				}
				sortedList.Sort( ComparerLoadStack );

				//-------------------------------------------------------
				// 重複を含めずに実行リストを作っていく
				foreach( LoadResource c in _loadList ) {
					// Priorities are recomputed from scratch; a resource with no remaining
					// LoadStack keeps 0 and is treated as unused below.
					c.Priority = 0;
				}
				// Since sortedList is in descending order, the first stack for a name sets a new
				// entry's priority and later ones can only raise an existing entry. Example:
				// stacks at 5547 and 4546 for one name give the resource 5547.
				foreach( LoadStack c2 in sortedList ) {
					bool haveResource = false;
					foreach( LoadResource c1 in _loadList ) {
						if( c1.ResourceName == c2.ResourceName ) {
							haveResource = true;
							// 優先順位が低いものは高いものに置き換える.
							if( c1.Priority < c2.Priority ) {
								c1.Priority = c2.Priority;
							}
						}
					}
					if( ! haveResource ) {
						_loadList.Add( new LoadResource( c2.ResourceName, c2.GetCategory(), c2.Priority ) );
					}
				}

				// Sorting first makes the per-category counts below rank by priority, so the
				// highest resources within each cap are the ones kept.
				_loadList.Sort( ComparerLoadResource );

				//-------------------------------------------------------
				// アンロードコマンドを予約
				int[] PrototypeLoadNum = new int[]{ (int)ProtatypeLoadNum.Bg, (int)ProtatypeLoadNum.Eff, (int)ProtatypeLoadNum.Sound, (int)ProtatypeLoadNum.Spec };
				int[] refcount = new int[PrototypeLoadNum.Length];
				for( int i = 0; i < PrototypeLoadNum.Length; i++ ) {
					refcount[i] = 0;
				}
				// Unload pass: a resource is unloaded if it is loaded and ranks beyond its
				// category cap, or if nothing needs it (priority 0 or less). With Spec capped at
				// 6, the seventh Spec resource is unloaded if loaded. These commands are queued
				// before any load.
				for( int i = 0; i < _loadList.Count; i++ ) {
					LoadResource c = _loadList[ i ];
					int category = (int)c.GetCategory();
					refcount[category] += 1;
					if( ( PrototypeLoadNum[category] < refcount[category] && c.IsLoaded() ) ||	// カテゴリ別の最大数を超えたら
						( c.Priority <= 0 ) ) {		// もう使っていないリソースだったら.
						_commandList.AddLast( new Command( Command.Type.Unload, c ) );
					}
				}
	
				//-------------------------------------------------------
				// ロードコマンドを予約
				for( int i = 0; i < PrototypeLoadNum.Length; i++ ) {
					refcount[i] = 0;
				}
				// Load pass: counts restart, and each resource within its cap that is not loaded
				// and has positive priority gets a Load command.
				for( int i = 0; i < _loadList.Count; i++ ) {
					LoadResource c = _loadList[ i ];
					int category = (int)c.GetCategory();
					refcount[category] += 1;
					if( PrototypeLoadNum[category] >= refcount[category] && ! c.IsLoaded() &&
						c.Priority > 0 ) {
						_commandList.AddLast( new Command( Command.Type.Load, c ) );
					}
				}
				
				// ビルドが終わったのでフラグをクリアする.
				_rebuild = false;
			}
		}

		/// <summary>
		/// 毎フレーム更新処理
		/// </summary>
		/// <param name="delta">Delta.</param>
		public void Update( PreciseTime delta )
		{
			// A zero or negative frame delta skips the whole frame, including command execution.
			if( delta.Get() <= 0 ) { return; }

			//----------------------------------------------
			// シーケンスを解析してロード予約を行う.
			switch( _stepActionSequence ) {
			case StepActionSequence.None:
				break;
			// Init, LoadCutScheduler and LoadCutSchedulerWait each last one Update, so requests
			// are issued on the fourth Update after SetActionSequence.
			case StepActionSequence.Init:
				_stepActionSequence = StepActionSequence.LoadCutScheduler;
				break;
			case StepActionSequence.LoadCutScheduler:
				_stepActionSequence = StepActionSequence.LoadCutSchedulerWait;
				break;
			case StepActionSequence.LoadCutSchedulerWait:
				_stepActionSequence = StepActionSequence.RequestLoad;
				break;
			case StepActionSequence.RequestLoad:
				// Actions before the server's current sequence index get base priority 0, and
				// later ones get 50 - i, so nearer actions rank higher. Example: with sindex 2, i
				// = 5 gives 45 and i = 1 gives 0.
				int sindex = (int)Ixrelin.Db.Api.GetServerSequenceIndex();
				for( int i = 0; i < _actionSequence.Length; i++ ) {
					LoadStack loadstack = null;
					ActionInfo c = _actionSequence[ i ];
					switch( c.ActionType ) {
					case ActionInfo.Type.Sequence_Move:
						// 移動
						string[] callspecs = Field.FieldManager.Instance.npcManager.GetSpecList( c );
						foreach( string spec in callspecs ) {
							// This id format matches the key ChangeActionStart, ChangeActionEnd
							// and SetPreEndAction build from the server sequence index, which is
							// how they find these entries.
							loadstack = this.Load( c.Action + "__" + i, LoadStack.Category.Spec, spec );
							loadstack.SetBasePriority( i < sindex ? 0 : 50 - i );
						}
						break;
					case ActionInfo.Type.Sequence_Battle:		// バトル
					case ActionInfo.Type.Sequence_BossBattle:	// バトル
						HashSet<string> charaSpecs = Ixrelin.Battle.BattleManager.GetLoadCharaSpecList(c.GetElementAction().actionId);
						foreach( string spec in charaSpecs ) {
							loadstack = this.Load( c.Action + "__" + i, LoadStack.Category.Spec, spec );
							loadstack.SetBasePriority( i < sindex ? 0 : 50 - i );
						}
						break;
					case ActionInfo.Type.Sequence_TalkEvent:	// 会話
						string[] resources = Field.FieldTalkManager.GetLoadResourceList(c.GetElementAction().actionId);
						foreach( string spec in resources ) {
							loadstack = this.Load( c.Action + "__" + i, LoadStack.Category.Spec, spec );
							loadstack.SetBasePriority( i < sindex ? 0 : 50 - i );
						}
						break;
					case ActionInfo.Type.Sequence_HitBossVisibleModel:			// BOSS出現ヒットアクション
					case ActionInfo.Type.Sequence_AppearBoss:					// BOSS出現
						// ターゲットから現れるgadgetを探す.
						string gadgetname = Field.Api.GetTargetGadgetName();
						string spec1 = Ixrelin.Field.SequenceAction.GetViewModelCharaSpec( gadgetname );
						loadstack = this.Load( c.Action + "__" + i, LoadStack.Category.Spec, spec1 );
						loadstack.SetBasePriority( i < sindex ? 0 : 50 - i );
						break;
					default:
						break;
					}
				}
				// Requests are issued once per SetActionSequence; registering does not set
				// _rebuild, so these entries reach the load list at the next rebuild raised by a
				// callback or SetRebuild.
				_stepActionSequence = StepActionSequence.End;
				break;
			case StepActionSequence.End:
				break;
			}


			//----------------------------------------------
			// コマンドを実行
			_ExecCommand();


			//----------------------------------------------
			// キャッシュから必要なリソースをコマンドにして積む.
			_UpdateCommand();


			//----------------------------------------------
			// 不要になったロードリストのアイテムを排除する.
			for( int i = _loadList.Count - 1; i >= 0; i-- ) {
				// Walks backwards so removals do not skip entries; loaded entries stay until their
				// Unload command finishes.
				LoadResource c = _loadList[ i ];
				if( ! c.IsLoaded() && c.Priority <= 0 ) {
					_loadList.Remove( c );
				}
			}
		}


		/// <summary>
		/// 自分が利用するアクションシーケンスを指定します.
		/// </summary>
		/// <param name="actionSequence">Action sequence.</param>
		public void SetActionSequence( ActionInfo[] actionSequence )
		{
			_actionSequence = actionSequence;
			// In co-op the step is left as it is, so this sequence issues no load requests.
			if( ! Ixrelin.Field.Api.IsCoop() ) {
				_stepActionSequence = StepActionSequence.Init;
			}
		}


		public void SetRebuild()
		{
			// Forces a build and runs the head command at once; if commands are still queued,
			// _UpdateCommand builds nothing and only the head advances.
			_rebuild = true;
			this._UpdateCommand();	// 強制的にビルドさせる
			this._ExecCommand();	// 実際にコマンドを発行する
		}


		public void SetPreEndAction()
		{
			// Drops the current action's entries to CurrentEnd (3500), below Next (4500), so the
			// next action's resources outrank them on rebuild.
			var action = Ixrelin.Zone.Api.GetCurrentAction();
			if( action != null ) {
				string key = action.Action + "__" + Ixrelin.Db.Api.GetServerSequenceIndex();
				if( _cache.ContainsKey( key ) ) {
					for( int i = 0; i < _cache[ key ].Count; i++ ) {
						_cache[ key ][i].SetPriorityLayer( LoadStack.PriorityLayer.CurrentEnd );
						_rebuild = true;
					}
				}
			}
		}


		/// <summary>
		/// アクション切り替え開始時の処理.
		/// </summary>
		public void ChangeActionStart()
		{
			// The current action's entries fall to layer Finish and base 0, a total of 0, so on
			// rebuild each of their resources is unloaded unless another entry still gives it
			// priority.
			var action = Ixrelin.Zone.Api.GetCurrentAction();
			string key = action.Action + "__" + Ixrelin.Db.Api.GetServerSequenceIndex();
			if( _cache.ContainsKey( key ) ) {
				for( int i = 0; i < _cache[ key ].Count; i++ ) {
					_cache[ key ][i].SetPriorityLayer( LoadStack.PriorityLayer.Finish );
					_cache[ key ][i].SetBasePriority( 0 );
					_rebuild = true;
				}
			}
		}


		/// <summary>
		/// アクション切り替え完了時の処理.
		/// </summary>
		public void ChangeActionEnd()
		{
			// Entries of the now-current action move to Current (5500), and those at sequence
			// index + 1 move to Next (4500).
			var action0 = Ixrelin.Zone.Api.GetCurrentAction();
			string key0 = action0.Action + "__" + Ixrelin.Db.Api.GetServerSequenceIndex();
			if( _cache.ContainsKey( key0 ) ) {
				for( int i = 0; i < _cache[ key0 ].Count; i++ ) {
					_cache[ key0 ][i].SetPriorityLayer( LoadStack.PriorityLayer.Current );
					_rebuild = true;
				}
			}

			var action1 = Ixrelin.Zone.Api.GetNextAction();
			if( action1 != null ) {
				string key1 = action1.Action + "__" + (Ixrelin.Db.Api.GetServerSequenceIndex()+1);
				if( _cache.ContainsKey( key1 ) ) {
					for( int i = 0; i < _cache[ key1 ].Count; i++ ) {
						_cache[ key1 ][i].SetPriorityLayer( LoadStack.PriorityLayer.Next );
						_rebuild = true;
					}
				}
			}

			// アクションシーケンスが終了したら必ず消す
			var action2 = Ixrelin.Zone.Api.GetCurrentAction();
			if( action2.ActionType == ActionInfo.Type.Sequence_End ) {
				// At Sequence_End every entry is removed, so the rebuild leaves all load-list
				// resources at priority 0 and queues unloads for them.
				_cache.Clear();
				_rebuild = true;
			}
		}


		/// <summary>
		/// One line per cache entry, as id/category/priority/resourceName.
		/// </summary>
		public List<string> GetDebugStringList()
		{
			List<string> ret = new List<string>();
			foreach( KeyValuePair<string, List<LoadStack>> pair in _cache ) {
				foreach( var c in pair.Value ) {
					ret.Add( c.ID + "/" + c.GetCategory().ToString() + "/" + c.Priority + "/" + c.ResourceName );
				}
			}
			return ret;
		}


		/// <summary>
		/// One line per merged resource, as name/priority/step.
		/// </summary>
		public List<string> GetDebugResourceStringList()
		{
			List<string> ret = new List<string>();
			foreach( var c in _loadList ) {
				ret.Add( c.ResourceName + "/" + c.Priority + "/" + c.GetStep().ToString() );
			}
			return ret;
		}

	}

}
