/*
 * Tests path searches over PathNode graphs built as children of a PathFinder's root object. A
 * search with start, end and route is stepped until it ends or fails, either directly through
 * UpdateFindPath or through PathManager.Exec draining the slot-0 queue. The tests expect the path
 * to follow linked nodes of the asked-for route and skip nodes of other routes. A search on an
 * unknown route is expected to fail without blocking the queue.
 */
using Ixrelin.Field;
using UnityEngine;
using Xunit;

namespace Game.Tests.Field
{
	public class PathFinderTests
	{
		/// <summary>
		/// Creates a node at (x, 0, 0) under root, tagged with route; callers set its links through
		/// nodes afterwards.
		/// </summary>
		static PathNode Node(GameObject root, string route, float x)
		{
			var go = new GameObject("node" + x);
			go.transform.parent = root.transform;
			go.transform.position = new Vector3(x, 0, 0);
			var node = go.AddComponent<PathNode>();
			node.route = route;
			return node;
		}

		static PathFinder.Finder Search(PathFinder finder, Vector3 from, Vector3 to, string route)
		{
			var search = new PathFinder.Finder { Slot = PathNode.SLOT.SLOT0, StartPosition = from, EndPosition = to, Route = route };
			// The 50-step cap makes a search that never settles fail its assertions instead of
			// hanging the test.
			for (int i = 0; i < 50 && !search.IsEnd() && !search.IsNotFound(); i++)
			{
				search.UpdateFindPath(finder);
			}
			return search;
		}

		[Fact]
		public void FindsTheRouteAlongLinkedNodesOfItsOwnRouteOnly()
		{
			var root = new GameObject("paths");
			var finder = root.AddComponent<PathFinder>();
			PathNode a = Node(root, "r1", 0), b = Node(root, "r1", 10), c = Node(root, "r1", 20);
			// This node sits at the same spot as b and is linked from a, but its route r2 must
			// keep it out of the r1 path.
			PathNode other = Node(root, "r2", 10);
			PathNode lone = Node(root, "r1", 40);
			a.nodes = new[] { b, other };
			b.nodes = new[] { a, c };
			c.nodes = new[] { b };
			other.nodes = new[] { a, c };

			var found = Search(finder, new Vector3(1, 0, 0), new Vector3(19, 0, 0), "r1");
			Assert.True(found.IsEnd());
			Assert.Equal(new[] { a.transform.position, b.transform.position, c.transform.position }, found.pathPositionList.ToArray());

			// the nearest end node is not linked to the start: the open list runs dry
			var lost = Search(finder, new Vector3(1, 0, 0), new Vector3(39, 0, 0), "r1");
			Assert.True(lost.IsNotFound());
			Assert.Empty(lost.pathPositionList);
		}

		[Fact]
		public void ManagerRunsEachSearchOnThePathFinderHoldingItsRoute()
		{
			var manager = new PathManager();
			var others = new GameObject("others");
			manager.AddPathFinder(others.AddComponent<PathFinder>());
			// A finder holding only an r0 node is added first, so the r1 searches must be matched
			// to the second finder.
			Node(others, "r0", 5).nodes = new PathNode[0];
			var root = new GameObject("paths");
			manager.AddPathFinder(root.AddComponent<PathFinder>());
			PathNode a = Node(root, "r1", 0), b = Node(root, "r1", 10), c = Node(root, "r1", 20);
			a.nodes = new[] { b };
			b.nodes = new[] { a, c };
			c.nodes = new[] { b };

			PathFinder.Finder Run(Vector3 from, Vector3 to)
			{
				var search = new PathFinder.Finder { Slot = PathNode.SLOT.SLOT0, StartPosition = from, EndPosition = to, Route = "r1" };
				manager.finderList[0].AddLast(search);
				// Five Exec calls at most, so a queue that never empties ends the loop.
				for (int i = 0; i < 5 && manager.finderList[0].Count > 0; i++)
				{
					manager.Exec();
				}
				return search;
			}

			var there = Run(new Vector3(1, 0, 0), new Vector3(19, 0, 0));
			Assert.True(there.IsEnd());
			Assert.Equal(new[] { a.transform.position, b.transform.position, c.transform.position }, there.pathPositionList.ToArray());

			// the way back starts from clean nodes, not from the first search's goal
			var back = Run(new Vector3(19, 0, 0), new Vector3(1, 0, 0));
			Assert.True(back.IsEnd());
			Assert.Equal(new[] { c.transform.position, b.transform.position, a.transform.position }, back.pathPositionList.ToArray());
		}

		[Fact]
		public void SearchOnARouteNoFinderHoldsIsNotFoundAndLeavesTheQueue()
		{
			var manager = new PathManager();
			var root = new GameObject("paths");
			manager.AddPathFinder(root.AddComponent<PathFinder>());
			PathNode a = Node(root, "r1", 0), b = Node(root, "r1", 10);
			a.nodes = new[] { b };
			b.nodes = new[] { a };

			// The first search asks for r9, which no finder holds. It is queued ahead of the
			// second, showing that a failed search leaves the queue and lets the next one run.
			var lost = new PathFinder.Finder { Slot = PathNode.SLOT.SLOT0, StartPosition = new Vector3(1, 0, 0), EndPosition = new Vector3(9, 0, 0), Route = "r9" };
			var next = new PathFinder.Finder { Slot = PathNode.SLOT.SLOT0, StartPosition = new Vector3(1, 0, 0), EndPosition = new Vector3(9, 0, 0), Route = "r1" };
			manager.finderList[0].AddLast(lost);
			manager.finderList[0].AddLast(next);
			for (int i = 0; i < 5 && manager.finderList[0].Count > 0; i++)
			{
				manager.Exec();
			}

			Assert.True(lost.IsNotFound());
			Assert.True(next.IsEnd());
			Assert.Empty(manager.finderList[0]);
		}
	}
}
