/*
 * Finds a path between two positions over the PathNode children of a component, using an
 * incremental A*-style search. A Finder holds the start, end, route name and slot, and each
 * UpdateFindPath call performs one step: INIT resets the slot on all nodes, FIND_FIRST seeds the
 * open list with the node nearest the start and flags the node nearest the end, and each LOOP call
 * expands the cheapest open node on the route. Once an open entry flagged End is met, its Parent
 * chain is copied into pathPositionList in start-to-end order. PathFinder components register with
 * the field path manager when started or enabled and unregister when disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.Zone;

namespace Ixrelin.Field
{
    /// <summary>
    /// FieldPathFinderです。
    /// </summary>
    public class PathFinder : MonoBehaviour
    {
        /// <summary>
        /// FieldPathFinderです。
        /// </summary>
        public class Finder
        {
            /// <summary>
            /// 現在のステップです。
            /// </summary>
            private enum STEP
            {
                /// <summary>
                /// 初期化です。
                /// </summary>
                INIT,
                /// <summary>
                /// Locates the start and end nodes and seeds the open list.
                /// </summary>
                FIND_FIRST,
                /// <summary>
                /// Expands one open node per call until the goal is reached or the list empties.
                /// </summary>
                LOOP,
                /// <summary>
                /// 終了です。
                /// </summary>
                END,
            }

            /// <summary>
            /// Opening PathNodeのリストです。
            /// </summary>
            private LinkedList<PathNode.AStar> _openList;

            /// <summary>
            /// Index into each node's slots array, which lets searches using different slots keep
            /// separate A* state on the same nodes.
            /// </summary>
            private PathNode.SLOT _slot;
            private Vector3 _startPos;
            private Vector3 _endPos;
            /// <summary>
            /// Only nodes whose route string equals this one are searched or expanded.
            /// </summary>
            private string _route;

            /// <summary>
            /// 現在のステップです。
            /// </summary>
            private STEP _step;

            /// <summary>
            /// Vector3 List です。
            /// </summary>
            public List<Vector3> pathPositionList;

            /// <summary>
            /// コンストラクタ。
            /// </summary>
            public Finder()
            {
                _openList = new LinkedList<PathNode.AStar>();
                _step = STEP.INIT;
                pathPositionList = new List<Vector3>();
            }

            /// <summary>
            /// ノードリストから、始点と終点を繋いでみるチャレンジをします。
            /// </summary>
            /// <param name="pathFinder"></param>
            public void UpdateFindPath(PathFinder pathFinder)
            {
                switch (_step)
                {
                    case STEP.INIT:
                        {
                            // Clears this slot's state on every child node before any node is
                            // opened.
                            pathFinder.InitSlot(_slot);
                            _step = STEP.FIND_FIRST;
                            break;
                        }
                    case STEP.FIND_FIRST:
                        {
                            PathNode startPathNode = pathFinder.FindNearestPathNode(_startPos, _route);
                            PathNode endPathNode = pathFinder.FindNearestPathNode(_endPos, _route);
                            // If either end has no node on this route, the search goes to LOOP
                            // with an empty open list, which IsNotFound reports as a failed search.
                            if (startPathNode != null && endPathNode != null)
                            {
                                // Opens the start node with no parent, aiming at the end position;
                                // the cost rules live in PathNode.
                                startPathNode.Open(null, _endPos, _slot);
                                _openList.AddFirst(startPathNode.slots[(int)_slot]);

                                // The goal is reached when this node's slot turns up in the open
                                // list with End set.
                                endPathNode.slots[(int)_slot].End = true;
                            }
                            _step = STEP.LOOP;
                            break;
                        }
                    case STEP.LOOP:
                        {
                            // A large starting score, so the first open entry on the route becomes
                            // the best candidate.
                            float score = 1.0e+10f;
                            PathNode nextPathNode = null;
                            foreach (PathNode.AStar slot in _openList)
                            {
                                if (slot.End)
                                {
                                    // The loop does not stop here, so the cheapest-node expansion
                                    // below still runs on this call.
                                    _step = STEP.END;
                                    // 経路が見つかった
                                    // 逆から辿る
                                    int pathCount = 0;
                                    // The Parent chain is walked twice: once to count the entries,
                                    // then again to collect them. For example, goal→B→start counts
                                    // 3 entries, collects them as goal, B, start and reverses that
                                    // order.
                                    var tmpAstar = slot;
                                    while (tmpAstar != null)
                                    {
                                        ++pathCount;
                                        tmpAstar = tmpAstar.Parent;
                                    }
                                    var reverseList = new List<Vector3>(pathCount);
                                    pathPositionList.Capacity = pathCount;
                                    tmpAstar = slot;
                                    while (tmpAstar != null)
                                    {
                                        // Marks each node on the found chain as part of the route.
                                        tmpAstar.Route = true;
                                        reverseList.Add(tmpAstar.Node.transform.position);
                                        tmpAstar = tmpAstar.Parent;
                                    }

                                    for (int i = reverseList.Count - 1; i >= 0; --i)
                                    {
                                        pathPositionList.Add(reverseList[i]);
                                    }
                                }
                                // Only entries on the searched route are candidates, and on a tie
                                // the first one seen is kept.
                                if (slot.Cost < score && _route == slot.Node.route)
                                {
                                    nextPathNode = slot.Node;
                                    score = slot.Cost;
                                }
                            }

                            if (nextPathNode != null)
                            {
                                foreach (PathNode node in nextPathNode.nodes)
                                {
                                    // 経路が違うノードは無視する。
                                    if (_route != node.route)
                                    {
                                        continue;
                                    }
                                    // Only neighbours for which Open returns true are added to the
                                    // front of the open list.
                                    if (node.Open(nextPathNode, _endPos, _slot))
                                    {
                                        _openList.AddFirst(node.slots[(int)_slot]);
                                    }
                                }
                                nextPathNode.Close(_slot);
                                // The expanded node is closed and removed. When nothing is left to
                                // open, the list empties, and that is what IsNotFound reports.
                                _openList.Remove(nextPathNode.slots[(int)_slot]);
                            }
                            break;
                        }
                    case STEP.END:
                        break;
                }
            }

            /// <summary>
            /// リストに登録。
            /// </summary>
            public void AddOpenAStar(PathNode.AStar astar)
            {
                _openList.AddFirst(astar);
            }

            /// <summary>
            /// リストから削除。
            /// </summary>
            public void RemoveOpenAStar(PathNode.AStar astar)
            {
                _openList.Remove(astar);
            }

            /// <summary>
            /// 終わってるかどうか。
            /// </summary>
            /// <returns></returns>
            public bool IsEnd()
            {
                // Stays true from the call that met the goal onward; later UpdateFindPath calls do
                // nothing.
                return _step == STEP.END;
            }

            /// <summary>
            /// 経路が見つからない場合。オープンリストが空で、LOOP更新している場合。
            /// </summary>
            /// <returns></returns>
            public bool IsNotFound()
            {
                // A search whose start or end had no node on the route reaches this state right
                // after FIND_FIRST, because the list was never seeded.
                return _step == STEP.LOOP && _openList.Count == 0;
            }

            /// <summary>
            /// スロットを得る。
            /// </summary>
            public PathNode.SLOT Slot
            {
                get { return _slot; }
                // Must be set before the first UpdateFindPath, because INIT and every later step
                // index node slots with it.
                set { _slot = value; }
            }

            /// <summary>
            /// 始点を得る。
            /// </summary>
            public Vector3 StartPosition
            {
                get { return _startPos; }
                set { _startPos = value; }
            }

            /// <summary>
            /// 終了点を得る。
            /// </summary>
            public Vector3 EndPosition
            {
                get { return _endPos; }
                set { _endPos = value; }
            }

            /// <summary>
            /// 経路。
            /// </summary>
            public string Route
            {
                get { return _route; }
                // Must match PathNode.route exactly, since nodes are filtered by string equality.
                set { _route = value; }
            }
        }

        /// <summary>
        /// 経路を探す位置から指定した経路から一番近い Node を探す
        /// </summary>
        public PathNode FindNearestPathNode(Vector3 position, string route)
        {
            // A linear scan over the PathNode components under this object;
            // GetComponentsInChildren without arguments skips inactive objects. It returns null
            // when no node has the route or every node is 999999 or more away.
            var nodes = GetComponentsInChildren<PathNode>();
            PathNode pathNode = null;
            float length = 999999.0f;
            foreach (PathNode node in nodes)
            {
                if (node.route != route)
                {
                    continue;
                }
                float tmp = Vector3.Distance(node.gameObject.transform.position, position);
                if (tmp < length)
                {
                    pathNode = node;
                    length = tmp;
                }
            }
            return pathNode;
        }

        void Start()
        {
            // Start and OnEnable both register this component; AddPathFinder ignores duplicates,
            // so it stays in the list once.
            FieldManager.Instance.pathManager.AddPathFinder(this);
        }

        void OnEnable()
        {
            FieldManager.Instance.pathManager.AddPathFinder(this);
        }

        void OnDestory()
        {
            FieldManager.Instance.pathManager.RemovePathFinder(this);
        }

        void OnDisable()
        {
            // Disabling unregisters this component, so the manager runs no searches against it
            // until it is enabled again.
            FieldManager.Instance.pathManager.RemovePathFinder(this);
        }

        /// <summary>
        /// 指定した Slot を子ノードすべてで初期化する。
        /// </summary>
        public void InitSlot(PathNode.SLOT slot)
        {
            PathNode[] nodes = GetComponentsInChildren<PathNode>();
            foreach (PathNode node in nodes)
            {
                // Resets the given slot on every child node, the same reset that INIT performs
                // before a search.
                node.slots[(int)slot].Init();
            }
        }

    }
}
