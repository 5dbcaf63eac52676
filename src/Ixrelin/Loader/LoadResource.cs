/*
 * Tracks one resource through a load and unload cycle as a step machine that advances once per
 * Update. Load and Unload only request a transition; Update issues the work and, for Spec, stores
 * the returned task ID and polls until that ID no longer exists before settling.
 */
using UnityEngine;
using PreciseTime = Ixrelin.Common.PreciseTime;

namespace Ixrelin.Loader {
	public class LoadResource {

		public enum Step {
			LoadRequestWait,		// ロード要求待ち
			Load,					// ロードを開始する
			LoadWait,				// ロード終了待ち
			UnloadRequestWait,		// アンロード要求待ち
			Unload,					// アンロードを開始する
			UnloadWait,				// アンロード終了待ち
		}


		private Step	_step;
		private string	_resourceName;
		private int		_priority;
		private LoadStack.Category _category;
		/// <summary>
		/// Holds the ID returned by Api.LoadCharaSpec or Api.UnLoadCharaSpec; the wait steps treat
		/// its disappearance as completion.
		/// </summary>
		private uint	_taskid;						// サーバー側の実行IDが入る


		public LoadResource( string resourceName, LoadStack.Category category, int priority )
		{
			_resourceName = resourceName;
			_step = Step.LoadRequestWait;
			_priority = priority;
			_category = category;
		}

		public Step GetStep()
		{
			return _step;
		}

		public string ResourceName { get { return _resourceName; } }
		/// <summary>
		/// Overwritten by CacheManager on each rebuild with the highest merged LoadStack priority.
		/// </summary>
		public int Priority { get { return _priority; } set { _priority = value; } }

		public LoadStack.Category GetCategory()
		{
			return _category;
		}

		public bool IsLoaded()
		{
			// True for Load, LoadWait and UnloadRequestWait, so a resource counts as loaded from
			// the moment its load begins until its unload starts.
			return (_step > Step.LoadRequestWait && _step <= Step.UnloadRequestWait);
		}

		public void Unload()
		{
			// Accepted only from UnloadRequestWait, the resting step after a finished load; any
			// other step ignores the call.
			if( ! IsLoaded() )		{ return; }
			if( _step != Step.UnloadRequestWait )	{ return; }
			_step = Step.Unload;
		}

		public void Load()
		{
			// Accepted only from LoadRequestWait; any other step ignores the call.
			if( IsLoaded() )   { return; }
			if( _step != Step.LoadRequestWait )	{ return; }
			_step = Step.Load;
		}

		public void Update()
		{
			switch( _step ) {
			case Step.LoadRequestWait:
				break;

			case Step.Load:
				switch( _category ) {
				case LoadStack.Category.Bg:		break;
				case LoadStack.Category.Eff:	break;
				case LoadStack.Category.Sound:	break;
				case LoadStack.Category.Spec:	_taskid = Api.LoadCharaSpec( _resourceName );	break;
				}
				_step = Step.LoadWait;
				break;

			case Step.LoadWait:
				bool loaded = false;	// trueになったらロード終了になる
				switch( _category ) {
				case LoadStack.Category.Bg:		break;
				case LoadStack.Category.Eff:	break;
				case LoadStack.Category.Sound:	break;
				case LoadStack.Category.Spec:	if( ! Ixrelin.App.Api.IsExistTaskId(_taskid) ) { loaded = true; }	break;
				}
				if( loaded ) {
					// UnloadRequestWait is the loaded resting step, where an Unload request is
					// awaited.
					_step = Step.UnloadRequestWait;
				}
				break;

			case Step.UnloadRequestWait:
				break;

			case Step.Unload:
				switch( _category ) {
				case LoadStack.Category.Bg:		break;
				case LoadStack.Category.Eff:	break;
				case LoadStack.Category.Sound:	break;
				case LoadStack.Category.Spec:	_taskid = Api.UnLoadCharaSpec( _resourceName );	break;
				}
				_step = Step.UnloadWait;
				break;

			case Step.UnloadWait:
				bool unloaded = false;	// trueになったらアンロード終了になる
				switch( _category ) {
				case LoadStack.Category.Bg:		break;
				case LoadStack.Category.Eff:	break;
				case LoadStack.Category.Sound:	break;
				case LoadStack.Category.Spec:	if( ! Ixrelin.App.Api.IsExistTaskId(_taskid) ) { unloaded = true; }	break;
				}
				if( unloaded ) {
					// Returning to LoadRequestWait lets the same object be loaded again later.
					_step = Step.LoadRequestWait;
				}
				break;

			default:
				break;
			}
		}
	}
}
