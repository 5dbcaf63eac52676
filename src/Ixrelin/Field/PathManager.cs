using System.Collections.Generic;
using UnityEngine;
using Ixrelin.Zone;

namespace Ixrelin.Field
{
    /// <summary>
    /// PathFinderのマネージャクラスです。
    /// </summary>
    public class PathManager
    {
        /// <summary>
        /// 経路探索するノードリストです。
        /// </summary>
        public LinkedList<PathFinder.Finder>[] finderList = new LinkedList<PathFinder.Finder>[]{
			new LinkedList<PathFinder.Finder>() ,
			new LinkedList<PathFinder.Finder>(),
			new LinkedList<PathFinder.Finder>()
		};
		
        /// <summary>
        /// 登録されている PathFinder のリスト。
        /// </summary>
        private List<PathFinder> _pathFinderList = new List<PathFinder>();

        /// <summary>
        /// コンストラクタ。
        /// </summary>
		public PathManager()
		{}
		
        /// <summary>
        /// クリア。
        /// </summary>
        public void Clear()
        {
            _pathFinderList.Clear();
		}
		
		/// <summary>
        /// Finderの待ちリストを消化します。
        /// </summary>
		public void Exec()
		{
			for(int index = 0; index < finderList.Length; index ++){
				
       			LinkedList<PathFinder.Finder> list = finderList[index]; 

    			if(list.Count > 0){
					PathFinder.Finder finder = list.First.Value;
    				PathFinder pathFinder = null;
    				// The search runs on the PathFinder holding nodes of the finder's route, so the
    				// slot reset, the search and the final reset all touch the same nodes.
    				PathFinder routeFinder = _pathFinderList.Find(item => item.FindNearestPathNode(finder.StartPosition, finder.Route) != null);
			    	// Each queue head gets up to 10 rounds over every registered PathFinder per
			    	// call, so a search can span several frames.
			    	for(var i = 0; i < 10; ++i)
					{
					    // 登録された pathFinder の数に応じた回数を １フレーム中で処理させる。
			        	for(var index3 = 0; index3 < _pathFinderList.Count; ++index3)
						{
				            PathFinder target = routeFinder != null ? routeFinder : _pathFinderList[index3];
				            finder.UpdateFindPath(target);
							
							// After a search ends, further calls only break out of the inner loop,
							// so remaining outer rounds do no new work.
							if(finder.IsEnd() || finder.IsNotFound())
							{
								pathFinder = target;
								break;
							}
				        }
					}

    				if(pathFinder)
					{
				        // The slot is reset and the finder is dequeued only on success or failure;
				        // otherwise it stays at the head for the next frame.
				        pathFinder.InitSlot(finder.Slot);
				        list.RemoveFirst();
					}
				}
			}
		}
		
        /// <summary>
        /// FieldPathFinderを登録。
        /// </summary>
        public void AddPathFinder(PathFinder finder)
        {
            if (!_pathFinderList.Contains(finder))
            {
                _pathFinderList.Add(finder);
            }
        }

        /// <summary>
        /// FieldPathFinderを削除。
        /// </summary>
        public void RemovePathFinder(PathFinder finder)
        {
            if (_pathFinderList.Contains(finder))
            {
                _pathFinderList.Remove(finder);
            }
        }
    }
}
