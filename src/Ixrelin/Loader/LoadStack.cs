using UnityEngine;

namespace Ixrelin.Loader {
	public class LoadStack {


		/// <summary>
		/// リソースの種別.
		/// </summary>
		public enum Category {
			Bg		= 0,		// 背景
			Eff		= 1,		// エフェクト
			Sound	= 2,		// サウンド(SE)
			Spec	= 3,		// 3dモデル
		}


		/// <summary>
		/// 優先順位の調整.
		/// </summary>
		public enum PriorityLayer {
			Current		= 5500,	// 直前のアクションコマンド
			Next		= 4500,	// 次のアクションコマンド
			CurrentEnd	= 3500,	// 直前のアクションコマンド(最後の方)
			NextOver	= 2500,	// 次のアクションコマンド(*+1の最初の方)
			/// <summary>
			/// Finish plus base 0 gives priority 0, which CacheManager treats as no longer used and
			/// unloads.
			/// </summary>
			Finish		= 0,	// 使用完了
		}


		private Category	_category;
		private string		_id;
		private string		_resourceName;
		private PriorityLayer _priorityLayer;	// プライオリティ計算用レイヤー
		private int			_basePriority;		// プライオリティ計算用初期値


		public LoadStack( string id, Category category, string resourceName )
		{
			_id = id;
			_category = category;
			_resourceName = resourceName;
		}

		public string ID { get { return _id; } }

		public Category GetCategory()
		{
			return _category;
		}

		public string ResourceName { get { return _resourceName; } }

		/// <summary>
		/// プライオリティ 値が高いほど優先をするもの.
		/// </summary>
		/// <value>The priority.</value>
		public int Priority {
			get {
				// Layers are 1000 apart and base priorities stay below 50, so the layer decides
				// the order first. Example: layer Next with base 47 gives 4547, always above
				// CurrentEnd plus any base.
				return ( _basePriority + (int)_priorityLayer );
			}
		}

		/// <summary>
		/// ベースとなる優先順位を設定する.
		/// </summary>
		/// <param name="priority">Priority.</param>
		public void SetBasePriority( int priority )
		{
			_basePriority = priority;
		}

		/// <summary>
		/// プライオリティの位置を設定.
		/// </summary>
		/// <param name="layer">Layer.</param>
		public void SetPriorityLayer( PriorityLayer layer )
		{
			_priorityLayer = layer;
		}

	}
}
