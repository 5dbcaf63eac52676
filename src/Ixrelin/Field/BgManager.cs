/*
 * Loads, instantiates, shows and hides background blocks for a fixed set of slots, each of which
 * holds a current mapset number and a pending one. Callers queue changes through ChangeMapSet,
 * Setup, Reload, Clear or ClearSlot, and then must call Exec repeatedly. Exec runs a step machine
 * that removes instances no longer needed, unloads their resources, loads missing ones, creates
 * new instances inactive, and then decides visibility. Block lists come from data sheet records
 * looked up by mapset number and are rebuilt from every slot that has a mapset. Visibility,
 * however, follows only the highest-indexed active slot and that slot's hide list. The slot array
 * and the resource, instance and newcomer lists are shared by all steps and exist only after
 * Setup.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Common;


namespace Ixrelin.Field
{
	public class BgManager
	{
        /// <summary>
        /// Shared instance. Most slot methods index the slot array without checking it, so Setup
        /// must run on this instance first.
        /// </summary>
        public static BgManager Instance = new BgManager();

		/// <summary>
		/// Indices into the slot array; Max is the count (13) and not a real slot. Order matters
		/// because _UpdateActive gives priority to higher values, so Etc2 beats Battle and Battle
		/// beats Field0.
		/// </summary>
		public enum Slot
		{
            Regident,
            RegidentMenu,
            RegidentMenu2,
            RegidentMenu3,
            RegidentMenu4,
            RegidentMenu5,
            Field0,
            Field1,
            Battle,
            Menu,
            Etc0,
            Etc1,
            Etc2,
            Max,
		};

        /// <summary>
        /// Decides whether a block also gets an instance created and its visibility managed after
        /// loading, or is only loaded.
        /// </summary>
        private enum BlockAttribute
        {
            LOAD_RESOURCE_CREATE_INSTANCE,  // 読み込んでインスタンス生成
            LOAD_RESOURCE,  // 読み込みのみ
        };

        /// <summary>
        /// One block of a mapset: its resource name, the folder used to build its load path, and
        /// whether it is instantiated. Slot and BasePosition are filled in only when Exec rebuilds
        /// the current block list; blocks built in _UpdateActive keep the defaults.
        /// </summary>
        private class BlockInfo
        {
            private string _blockName = null;
            private string _folderName = null;
            private BlockAttribute _attribute;
            private Slot _slot;
            private Vector3 _basePosition = Vector3.zero;

            public BlockInfo(string name, string folder, BlockAttribute attr)
            {
                _blockName = name;
                _folderName = folder;
                _attribute = attr;
            }

            public bool IsCreateInstance()
            {
                return _attribute == BlockAttribute.LOAD_RESOURCE_CREATE_INSTANCE;
            }

            //----------------------------------

            public string BlockName
            {
                get { return _blockName; }
            }

            public string FolderName
            {
                get { return _folderName; }
            }

            public Slot Slot
            {
                get { return _slot; }
                set { _slot = value; }
            }

            public Vector3 BasePosition
            {
                get { return _basePosition; }
                set { _basePosition = value; }
            }
        };

        /// <summary>
        /// Per-slot state: the mapset in use, a pending one queued by ChangeMapset, the base
        /// position given to new instances, an active flag, and the block names hidden in this
        /// slot. An empty pending number means that no change is waiting.
        /// </summary>
        private class MapsetSlot
        {
            public MapsetSlot()
            {
            }

            /// <summary>
            /// Exec calls this only for slots with a non-empty pending number, when it starts a
            /// change.
            /// </summary>
            public void UpdateCurrentMapsetNumber()
            {
                _currentMapsetNumber = _nextMapsetNumber;
                _nextMapsetNumber = string.Empty;
            }

            /// <summary>
            /// A request equal to the current mapset is ignored, but it does not cancel an earlier,
            /// different request: with current A and pending B, ChangeMapset(A) leaves B pending.
            /// Passing an empty string withdraws a pending request, except when the current mapset
            /// is also empty.
            /// </summary>
            public void ChangeMapset( string mapsetNumber )
            {
                if (_currentMapsetNumber == mapsetNumber)
                {
                    return;
                }
                _nextMapsetNumber = mapsetNumber;
            }

            /// <summary>
            /// If the marker is not found, the previous base position is kept. The position reaches
            /// blocks only when Exec rebuilds its block list, so it must be set before Exec picks
            /// up the slot's change.
            /// </summary>
            public void SetBasePositionMarker(string posMarker)
            {
                PositionMarkerManager.SRT posmarker = Api.FindPositionMarker(posMarker);
                if (posmarker != null)
                {
                    _basePosition = posmarker.position;
                }
            }

            public bool IsChangeMapset()
            {
                return !string.IsNullOrEmpty(_nextMapsetNumber);
            }

            /// <summary>
            /// Linear search of the hide list by exact name.
            /// </summary>
            public bool IsHideBlock(string blockName)
            {
                bool ret = false;
                for (var node = _hideList.First; node != null; node = node.Next)
                {
                    if (node.Value == blockName)
                    {
                        ret = true;
                        break;
                    }
                }
                return ret;
            }

            /// <summary>
            /// Returns true only when the hide list actually changed, so repeating a call with the
            /// same value reports false and the list never holds duplicates.
            /// </summary>
            public bool SetVisible( string blockName , bool visible )
            {
                bool changed = false;
                if (visible)
                {
                    // 表示したいので、非表示リストの中にあったら消す
                    if (_hideList.Contains(blockName))
                    {
                        _hideList.Remove(blockName);
                        changed = true;
                    }
                }
                else
                {
                    // 非表示にしたいので、非表示リストに無かったら追加する
                    if (!_hideList.Contains(blockName))
                    {
                        _hideList.AddFirst( blockName );
                        changed = true;
                    }
                }
                return changed;
            }

            /// <summary>
            /// Does not refresh visibility by itself; the names become visible at the next
            /// _UpdateActive.
            /// </summary>
            public void ClearHideBlockList()
            {
                _hideList.Clear();
            }

            //----------------------------------

            public string CurrentMapsetNumber
            {
                get { return _currentMapsetNumber; }
            }

            public string NextMapsetNumber
            {
                get { return _nextMapsetNumber; }
            }

            public Vector3 BasePosition
            {
                get { return _basePosition; }
            }

            public bool Active
            {
                get { return _active; }
                set { _active = value; }
            }

            //----------------------------------

            private bool _active = false;
            private string _currentMapsetNumber = string.Empty;
            private string _nextMapsetNumber = string.Empty;
            private Vector3 _basePosition = Vector3.zero;
            private LinkedList<string> _hideList = new LinkedList<string>();
        };

        //----------------------------------------------------------------
        //  コールバック
        //----------------------------------------------------------------
        public delegate void ChangeMapsetCallback();
        /// <summary>
        /// Receives a block instance just before its activation state changes.
        /// </summary>
        public delegate void ChangeActiveCallback( GameObject obj );
        public delegate int GetInteger();
        public delegate string GetString();
        /// <summary>
        /// The end callback fires after visibility has been applied at the end of a change; the
        /// other three fire at the start of the remove, unload and load steps.
        /// </summary>
        public ChangeMapsetCallback changeMapsetEndCallback;
        public ChangeMapsetCallback changeMapsetLoadResourceStartCallback;
        public ChangeMapsetCallback changeMapsetRemoveInstanceStartCallback;
        public ChangeMapsetCallback changeMapsetUnloadResourceStartCallback;
        public ChangeActiveCallback changeActiveCallback;
        public ChangeActiveCallback changeDeactiveCallback;
        /// <summary>
        /// Queued by Reload, Clear and ClearSlot to empty a slot. It is a non-empty string, so it
        /// counts as a real pending change and is looked up in the data sheet like any other
        /// number.
        /// </summary>
        public static string s_EmptyMapsetNumber = "mapset9999_00";

        public bool SetupEnd { get { return _setuped; } }

        /// <summary>
        /// Returns the pending mapset if one is queued, otherwise the current one, so callers see
        /// where a slot is heading. Returns an empty string before Setup.
        /// </summary>
        public string GetCurrentMapsetNumber(BgManager.Slot slot)
        {
            if (_slots == null)
            {
                return string.Empty;
            }
            return (_slots[(int)slot].IsChangeMapset()) ? _slots[(int)slot].NextMapsetNumber : _slots[(int)slot].CurrentMapsetNumber;
        }

        public ChangeMapsetStep GetChangeMapsetStep()
        {
            return changeMapsetStep;
        }

        public string GetCurrentBlockListString()
        {
            return _debugBlockList;
        }

        /// <summary>
        /// Only queues the change; nothing loads until Exec runs.
        /// </summary>
        public void ChangeMapSet(Slot slot, string mapsetNumber)
        {
            _slots[(int)slot].ChangeMapset(mapsetNumber);
        }

        //  ブロックの表示・非表示
        public void SetVisibleBlock(Slot slot, string blockName, bool visible)
        {
            if (_slots != null)
            {
                bool changed = _slots[(int)slot].SetVisible(blockName, visible);
                // Visibility is recomputed only when the hide list changed, which avoids a full
                // pass over the current blocks.
                if (changed)
                {
                    _UpdateActive();
                }
            }
        }


        /// <summary>
        /// True only when no change is running and no slot has a pending mapset; a queued change
        /// that Exec has not yet picked up counts as unstable.
        /// </summary>
        public bool IsStable()
        {
            bool stable = true;
            if (GetChangeMapsetStep() != BgManager.ChangeMapsetStep.None)
            {
                stable = false;
            }
            else
            {
                for (int i = 0; i < _slots.Length; i++)
                {
                    MapsetSlot slot = _slots[i];
                    if (slot.IsChangeMapset())
                    {
                        stable = false;
                        break;
                    }
                }
            }
            return stable;
        }

        //----------------------------------------------------------------
        //  アクティブ状態の更新処理
        //----------------------------------------------------------------
        private void _UpdateActive()
        {
            // 現在表示されるべきオブジェクトのリストを取得する
            HashSet<string> displayList = new HashSet<string>();
            // Walks the slots from the highest index down and uses only the first one that is
            // active and has a current mapset. For example, with Battle and Field0 both active,
            // only Battle's blocks are displayed. Load-only blocks and hidden names never enter
            // the list.
            for (int i = ((int)BgManager.Slot.Max) - 1; i >= 0; i--)
            {
                if( _slots[i].Active == true && !string.IsNullOrEmpty( _slots[i].CurrentMapsetNumber ) )
                {
                    List<BlockInfo> blocks = new List<BlockInfo>();

                    // 表示されるブロック一覧を取得する
                    string mapsetNumber = _slots[i].CurrentMapsetNumber;
                    // The block list is rebuilt from the data sheet here rather than taken from
                    // _currentBlocks.
                    var data_mapset_list_nickname = DataSheet.KeyedRecordSheet.Find(mapsetNumber);
                    _GetMapBlocks(ref blocks, data_mapset_list_nickname);

                    for (int j = 0; j < blocks.Count; j++)
                    {
                        BlockInfo block = blocks[j];
                        if( block.IsCreateInstance() )
                        {
                            if (!_slots[i].IsHideBlock( block.BlockName ) )
                            {
                                displayList.Add(block.BlockName);
                            }
                        }
                    }
                    //  最初に当たったスロットだけ処理する
                    break;
                }
            }

            // 現在読み込んでいる全てのインスタンスが_currentBlocksに含まれているはずなので
            // _currentBlocksから検索する
            if(_currentBlocks != null)
            {
                // まずは非アクティブにしておく
                foreach (var block in _currentBlocks)
                {
                    // First pass: every instanced block outside the display list is deactivated.
                    // The deactivate callback fires only for objects that are still active in the
                    // hierarchy.
                    if (block.IsCreateInstance())
                    {
                        // Blocks whose instance does not exist yet, as during a change, are
                        // skipped in both passes.
                        GameObject obj = App.Api.FindBgGameObject(block.BlockName);
                        if (obj != null)
                        {
                            bool inDisplayList = false;
                            if (displayList.Contains(block.BlockName))
                            {
                                inDisplayList = true;
                            }
                            if (!inDisplayList)
                            {
                                // 無効化するときにコールバックを呼ぶ
                                if (obj.activeInHierarchy && changeDeactiveCallback != null)
                                {
                                    changeDeactiveCallback(obj);
                                }
                                obj.SetActive(false);
                            }
                        }
                    }
                }

                // 表示されるべきものをアクティブにする
                for (int i = 0; i < _currentBlocks.Count; i++)
                {
                    // Second pass: runs after all deactivations, so within one update every
                    // deactivate callback fires before any activate callback. The activate
                    // callback fires only for objects not yet active.
                    BlockInfo block = _currentBlocks[i];
                    if( block.IsCreateInstance() )
                    {
                        GameObject obj = App.Api.FindBgGameObject(block.BlockName);
                        if( obj != null )
                        {
                            bool inDisplayList = false;
                            if (displayList.Contains(block.BlockName))
                            {
                                inDisplayList = true;
                            }
                            if (inDisplayList)
                            {
                                // 有効化するときにコールバックを呼ぶ
                                if (!obj.activeInHierarchy && changeActiveCallback != null)
                                {
                                    changeActiveCallback(obj);
                                }
                                obj.SetActive(true);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Takes effect at once: visibility is recomputed immediately, even while a change is
        /// running.
        /// </summary>
        public void SetActive(Slot slot, bool active)
        {
            _slots[(int)slot].Active = active;
            _UpdateActive();
        }

        public bool IsActive(Slot slot)
        {
            return _slots[(int)slot].Active;
        }

        /// <summary>
        /// The position is copied into blocks when the block list is rebuilt, so call this before
        /// Exec picks up the slot's change.
        /// </summary>
        public void SetSlotBasePositionMarker(Slot slot, string positionMarker)
        {
            _slots[(int)slot].SetBasePositionMarker(positionMarker);
        }

		/// <summary>
		/// A second call returns true at once and resets nothing. The first call creates the lists
		/// and slots, loads four character specs and queues mapsets for the first five slots; these
		/// load only once Exec runs. _currentBlocks and _removeResources stay null until Exec first
		/// reaches RemoveInstance.
		/// </summary>
		public bool Setup()
		{
			if( _setuped )
			{
				return _setuped;
			}

			_setuped = false;

            _createInstances = new LinkedList<string>();
            _createInstancesNewcomer = new LinkedList<string>();
            _loadedResources = new LinkedList<string>();

			_slots = new MapsetSlot[(int)Slot.Max];
			for( int i = 0; i < (int)Slot.Max; i++ )
			{
                _slots[i] = new MapsetSlot();
			}

            Loader.Api.LoadCharaSpec("fa9011");
            Loader.Api.LoadCharaSpec("fa9011_fairy");
            Loader.Api.LoadCharaSpec("fa9011_multi");
            Loader.Api.LoadCharaSpec("fa1001");

            _slots[(int)Slot.Regident].ChangeMapset("mapset9998_00");
            _slots[(int)Slot.RegidentMenu].ChangeMapset("mapset0002_00");
            _slots[(int)Slot.RegidentMenu2].ChangeMapset("mapset0004_00");
            _slots[(int)Slot.RegidentMenu3].ChangeMapset("mapset0010_00");
            _slots[(int)Slot.RegidentMenu4].ChangeMapset("mapset0005_00");

			_setuped = true;
			return _setuped;
		}

        /// <summary>
        /// Ignored while a change is running. Otherwise it queues the empty mapset for every slot,
        /// runs Exec once to start that change, and then queues each slot's former mapset again.
        /// Since the current mapset is now the empty one, each former number becomes pending and is
        /// picked up when the emptying change finishes.
        /// </summary>
        public void Reload()
        {
            if (changeMapsetStep != ChangeMapsetStep.None)
            {
                return;
            }

            string[] numbers = new string[(int)Slot.Max];
            for (int i = 0; i < (int)Slot.Max; i++)
            {
                MapsetSlot slot = _slots[i];
                numbers[i] = slot.CurrentMapsetNumber;
                slot.ChangeMapset(s_EmptyMapsetNumber);
            }
            Exec();

            for (int i = 0; i < (int)Slot.Max; i++)
            {
                MapsetSlot slot = _slots[i];
                slot.ChangeMapset(numbers[i]);
            }
        }

        /// <summary>
        /// Empties every slot except Regident, and has no running-change guard. After Exec, a slot
        /// whose pending number is still the empty mapset keeps it queued, because its change could
        /// not start yet. Any other slot gets ChangeMapset(string.Empty), which withdraws any
        /// remaining request.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < (int)Slot.Max; i++)
            {
                MapsetSlot slot = _slots[i];
                if (i != (int)Slot.Regident)
                {
                    slot.ChangeMapset(s_EmptyMapsetNumber);
                }
            }
            Exec();

            for (int i = 0; i < (int)Slot.Max; i++)
            {
                MapsetSlot slot = _slots[i];
                if (i != (int)Slot.Regident && slot.NextMapsetNumber != s_EmptyMapsetNumber)
                {
                    slot.ChangeMapset(string.Empty );
                }
            }
        }
        /// <summary>
        /// Works like Clear for one slot, but also clears the slot's hide list and finally
        /// deactivates the slot, which recomputes visibility.
        /// </summary>
        public void ClearSlot(Slot slot)
        {
            _slots[(int)slot].ClearHideBlockList();
            _slots[(int)slot].ChangeMapset(s_EmptyMapsetNumber);
            Exec();
            if (_slots[(int)slot].NextMapsetNumber != s_EmptyMapsetNumber)
                _slots[(int)slot].ChangeMapset(string.Empty);
            SetActive(slot, false);
        }

        /// <summary>
        /// Copies, in load order, the names requested by the latest LoadResource step; names
        /// matching the five-character rule are never added. Returns null rather than an empty
        /// array when there are none. The list is cleared when the next change starts.
        /// </summary>
        public string[] GetCreateInstancesNewcomer()
        {
            if (_createInstancesNewcomer.Count <= 0)
            {
                return null;
            }
            string[] names = new string[_createInstancesNewcomer.Count];
            var node = _createInstancesNewcomer.First;
            int i = 0;
            while( node != null )
            {
                names[i] = node.Value;
                node = node.Next;
                i++;
            }
            return names;
        }

        /// <summary>
        /// Copies the names scheduled for removal by the latest change; returns null when there are
        /// none.
        /// </summary>
        public string[] GetRemoveResource()
        {
            if (_removeResources.Count <= 0)
            {
                return null;
            }

            string[] names = new string[_removeResources.Count];
            for (int i = 0; i < _removeResources.Count; i++)
            {
                names[i] = _removeResources[i];
            }
            return names;
        }

        /// <summary>
        /// Unlike the two methods above, this returns an empty array rather than null when every
        /// block is already loaded. A block name used by several slots appears once.
        /// </summary>
        public string[] GetLoadResource()
        {
            List<string> resList = new List<string>();
            foreach (var block in _currentBlocks)
            {
                if (!_loadedResources.Contains( block.BlockName ) &&
                    !resList.Contains(block.BlockName))
                {
                    resList.Add(block.BlockName);
                }
            }

            string[] array = new string[resList.Count];
            for (int i = 0; i < resList.Count; i++)
            {
                array[i] = resList[i];
            }
            return array;
        }

        /// <summary>
        /// Appends blocks in a fixed order: names from the GradeSheet record (folder "share", load
        /// only), its first integer list (instanced prefabs), the keyed record's own values
        /// (instanced prefabs), and the GradeSheet record's third integer list (load-only prefabs).
        /// Numbers become "b" plus at least three digits, so 7 gives "b007" and 1234 gives "b1234".
        /// Zeros and empty names are skipped.
        /// </summary>
        private static void _GetMapBlocks(ref List<BlockInfo> blocks, DataSheet.KeyedRecordSheet.KeyedRecord elemMapsetWrapper)
        {
            var share = DataSheet.GradeSheet.Find(elemMapsetWrapper.GetTextTwo());
            for (int i = 0; i < share.CountName(); i++)
            {
                string blockName = share.GetName(i);
                if (blockName.Length > 0)
                {
                    blocks.Add(new BlockInfo(blockName, "share", BlockAttribute.LOAD_RESOURCE));
                }
            }
            for (int i = 0; i < share.CountIntOne(); i++)
            {
                int blockNumber = share.GetIntOne(i);
                if (blockNumber != 0)
                {
                    blocks.Add(new BlockInfo(string.Format("b" + blockNumber.ToString("D3") ), "prefab", BlockAttribute.LOAD_RESOURCE_CREATE_INSTANCE));
                }
            }
            for (int i = 0; i < elemMapsetWrapper.CountValue(); i++)
            {
                int blockNumber = elemMapsetWrapper.GetValueAt(i);
                if (blockNumber != 0)
                {
                    blocks.Add(new BlockInfo(string.Format("b" + blockNumber.ToString("D3")), "prefab", BlockAttribute.LOAD_RESOURCE_CREATE_INSTANCE));
                }
            }
            for (int i = 0; i < share.CountIntThree(); i++)
            {
                int blockNumber = share.GetIntThree(i);
                if (blockNumber != 0)
                {
                    blocks.Add(new BlockInfo(string.Format("b" + blockNumber.ToString("D3")), "prefab", BlockAttribute.LOAD_RESOURCE));
                }
            }
        }

        /// <summary>
        /// Advances the step machine as far as it can in one call. The loop repeats while a pass
        /// changed the step, so steps that finish at once chain together, and it returns when a
        /// wait step is still waiting. CreateInstance stays on its step after issuing one instance,
        /// so each call creates at most one instance. Keep calling Exec until IsStable is true.
        /// </summary>
        public void Exec()
        {
            ChangeMapsetStep enterStep;
            do
            {
                enterStep = changeMapsetStep;

                switch (changeMapsetStep)
                {
                    case ChangeMapsetStep.None:
                        {
                            // Picks up every pending slot at once, so one change covers all slots
                            // queued so far.
                            bool foundChange = false;
                            if (_slots != null)
                            {
                                foreach (var slot in _slots)
                                {
                                    if (!string.IsNullOrEmpty(slot.NextMapsetNumber))
                                    {
                                        slot.UpdateCurrentMapsetNumber();
                                        foundChange = true;
                                    }
                                }
                                if (foundChange)
                                {
                                    changeMapsetStep = ChangeMapsetStep.RemoveInstance;
                                }
                            }
                        }
                        break;
                    case ChangeMapsetStep.RemoveInstance:
                        {
                            _createInstancesNewcomer.Clear();

                            // Rebuilds the block list from every slot with a current mapset,
                            // active or not, so inactive slots keep their resources loaded. Each
                            // block records its slot and the slot's base position. A slot whose
                            // mapset has no record adds nothing.
                            _currentBlocks = new List<BlockInfo>();
                            _removeResources = new List<string>();

                            _debugBlockList = string.Empty;
                            for (int i = 0; i < (int)Slot.Max; i++)
                            {
                                MapsetSlot slot = _slots[i];
                                if (!string.IsNullOrEmpty(slot.CurrentMapsetNumber))
                                {
                                    string mapsetNumber = slot.CurrentMapsetNumber;
                                    DataSheet.KeyedRecordSheet.KeyedRecord data_mapset_list_nickname = DataSheet.KeyedRecordSheet.Find(mapsetNumber);
                                    if (data_mapset_list_nickname != null)
                                    {
                                        List<BlockInfo> blocks = new List<BlockInfo>();
                                        _GetMapBlocks(ref blocks, data_mapset_list_nickname);
                                        foreach (var block in blocks)
                                        {
                                            block.Slot = (Slot)i;
                                            block.BasePosition = slot.BasePosition;
                                            _currentBlocks.Add(block);
                                        }
                                    }
                                }
                            }

                            //|  今回の処理で必要のないリソースは削除リストに入れる
                            //
                            foreach (var resName in _loadedResources)
                            {
                                // A loaded resource that no block uses is scheduled for removal. A
                                // name shared by two slots survives as long as either slot still
                                // uses it.
                                bool found = false;
                                foreach (var block in _currentBlocks)
                                {
                                    if (block.BlockName == resName)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    _removeResources.Add(resName);
                                }
                            }

                            if (changeMapsetRemoveInstanceStartCallback != null)
                            {
                                changeMapsetRemoveInstanceStartCallback();
                            }

                            //|  リストに入っているインスタンスを削除していく
                            foreach (string resName in _removeResources)
                            {
                                // Removal is commanded for every scheduled name, including
                                // load-only ones that have no instance.
                                GameObject obj = App.Api.FindBgGameObject(resName);
                                if( obj != null && obj.activeInHierarchy )
                                {
                                    //無効化時のコールバック
                                    if (changeDeactiveCallback != null)
                                    {
                                        changeDeactiveCallback(obj);
                                    }
                                }
                                App.Api.RemoveBgInstanceCommand(resName, null);
                                _createInstances.Remove(resName);
                            }

                            // Removal is asynchronous; the next step polls until the objects are
                            // gone.
                            changeMapsetStep = ChangeMapsetStep.RemoveInstanceWait;
                        }
                        break;
                    case ChangeMapsetStep.RemoveInstanceWait:
                        {
                            //|  削除リストに含まれているインスタンスが破棄されたかチェック
                            bool stillFound = false;
                            // Waits until none of the removed names can still be found as a
                            // background object.
                            foreach (string resName in _removeResources)
                            {
                                if (App.Api.FindBgGameObject(resName) != null)
                                {
                                    stillFound = true;
                                    break;
                                }
                            }

                            if (!stillFound)
                            {
                                changeMapsetStep = ChangeMapsetStep.UnloadResource;
                            }
                        }
                        break;
                    case ChangeMapsetStep.UnloadResource:
                        {
                            if (changeMapsetUnloadResourceStartCallback != null)
                            {
                                changeMapsetUnloadResourceStartCallback();
                            }

                            //|  リストに入っているリソースを読み込み済みリストから削除
                            foreach (string resName in _removeResources)
                            {
                                bool forceRuntimeMap = false;
                                // Names of exactly five characters whose second character is '1'
                                // or '2', such as "b1234" or "b2001", are never unloaded here and
                                // never loaded in LoadResource. They are only dropped from the
                                // loaded list.
                                if (resName.Length == (3 + 2))
                                {
                                    if ((resName[1] == '1') || (resName[1] == '2'))
                                    {
                                        forceRuntimeMap = true;
                                    }
                                }
                                if (!forceRuntimeMap)
                                {
                                    // Each name is unloaded as two resources, the map and its "_t"
                                    // texture resource. _taskid keeps only the last id returned,
                                    // which is the one the wait step polls.
                                    _taskid = Loader.Api.UnloadBgResource(resName, null);
                                    _taskid = Loader.Api.UnloadBgResource(resName + "_t", null);
                                }
                                _loadedResources.Remove(resName);
                            }

                            changeMapsetStep = ChangeMapsetStep.UnloadResourceWait;
                        }
                        break;
                    case ChangeMapsetStep.UnloadResourceWait:
                        {
                            // Polls only the task id stored last.
                            if (!App.Api.IsExistTaskId(_taskid))
                            {
                                changeMapsetStep = ChangeMapsetStep.LoadResource;
                                _taskid = 0;
                            }
                        }
                        break;
                    case ChangeMapsetStep.LoadResource:
                        {
                            if (changeMapsetLoadResourceStartCallback != null)
                            {
                                changeMapsetLoadResourceStartCallback();
                            }

                            //|  リスト内の必要なリソース
                            foreach (BlockInfo block in _currentBlocks)
                            {
                                // ロードしていないか
                                if (!_loadedResources.Contains(block.BlockName))
                                {
                                    // Names matching the same five-character rule are marked
                                    // loaded without any load call and are not reported as
                                    // newcomers.
                                    bool forceRuntimeMap = false;
                                    if (block.BlockName.Length == (3 + 2))
                                    {
                                        if ((block.BlockName[1] == '1') || (block.BlockName[1] == '2'))
                                        {
                                            forceRuntimeMap = true;
                                        }
                                    }

                                    if (forceRuntimeMap)
                                    {
                                        _loadedResources.AddLast(block.BlockName);
                                    }
                                    else
                                    {
                                        // A name containing "share/" loads as one resource. Any
                                        // other name loads a texture resource under the name plus
                                        // "_t" from the "_textures" path, and then the map itself.
                                        // For example, block "b007" in folder "prefab" loads
                                        // "Bg/prefab/b007_textures" and "Bg/prefab/b007".
                                        if (block.BlockName.Contains("share/"))
                                        {
                                            _taskid = Loader.Api.LoadBgResource(block.BlockName, "Bg/" + block.FolderName + "/" + block.BlockName, true, false, null);

                                        }
                                        else
                                        {
                                            //  テクスチャ用アセットリソース読み込み
                                            _taskid = Loader.Api.LoadBgResource(block.BlockName + "_t", "Bg/" + block.FolderName + "/" + block.BlockName + "_textures", true, false, null);
                                            //  マップアセットリソース読み込み
                                            _taskid = Loader.Api.LoadBgResource(block.BlockName, "Bg/" + block.FolderName + "/" + block.BlockName, false, false, null);
                                        }
                                        // Marked loaded when the request is issued, not when it
                                        // completes, so a block name repeated in _currentBlocks is
                                        // requested only once.
                                        _loadedResources.AddLast(block.BlockName);
                                        _createInstancesNewcomer.AddLast(block.BlockName);
                                    }
                                }
                            }

                            changeMapsetStep = ChangeMapsetStep.LoadResourceWait;
                        }
                        break;
                    case ChangeMapsetStep.LoadResourceWait:
                        {
                            //|   リソースのロードをチェック
                            if (!App.Api.IsExistTaskId(_taskid))
                            {
                                changeMapsetStep = ChangeMapsetStep.CreateInstance;
                                _taskid = 0;
                            }
                        }
                        break;
                    case ChangeMapsetStep.CreateInstance:
                        {
                            //|  作るべきなのにまだ作っていないモノを積む
                            bool stillCreate = true;
                            {
                                // Scans loaded resources in load order for the first instanced
                                // block that has no instance yet. Its create command places it at
                                // the slot's base position and creates it inactive, so
                                // _UpdateActive decides visibility later. Once nothing remains to
                                // create, the step moves to waiting.
                                foreach (var resName in _loadedResources)
                                {
                                    BlockInfo blockInfo = null;
                                    // When a name is used by several slots, the first matching
                                    // block in _currentBlocks supplies the position.
                                    foreach (var block in _currentBlocks)
                                    {
                                        if (resName == block.BlockName)
                                        {
                                            blockInfo = block;
                                            break;
                                        }
                                    }

                                    if (blockInfo.IsCreateInstance())
                                    {
                                        if (!_createInstances.Contains(resName))
                                        {
                                            GameInstanceManager.CreateInstanceArg arg = new GameInstanceManager.CreateInstanceArg();
                                            arg.resource = resName;
                                            arg.callback = AppManager._i.appActorManager.delegateCreateActorBg;
                                            delegateCreateActorBgArg cab = new delegateCreateActorBgArg();
                                            cab.pos = blockInfo.BasePosition;
                                            cab.active = false;     // 非アクティブにして生成する
                                            arg.callbacktag = cab;

                                            App.Api.CreateBgInstanceCommand(resName, arg);
                                            // Recorded before the object exists;
                                            // CreateInstanceWait polls these names.
                                            _createInstances.AddLast(resName);

                                            stillCreate = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            if (stillCreate)
                            {
                                changeMapsetStep = ChangeMapsetStep.CreateInstanceWait;
                            }
                        }
                        break;
                    case ChangeMapsetStep.CreateInstanceWait:
                        {
                            bool stillCreate = false;
                            // Waits until every name in _createInstances, not only those from this
                            // change, can be found.
                            foreach (var resName in _createInstances)
                            {
                                GameObject obj = App.Api.FindBgGameObject(resName);
                                if (obj == null)
                                {
                                    //|  まだインスタンスは完全には生成されていない
                                    stillCreate = true;
                                    break;
                                }
                            }

                            if (!stillCreate)
                            {
                                //|  生成完了時点では非アクティブにしている
                                changeMapsetStep = ChangeMapsetStep.None;

                                // Visibility is applied only once every instance exists. The loop
                                // then runs once more in None and may start another queued change
                                // right away.
                                _UpdateActive();

                                if (changeMapsetEndCallback != null)
                                {
                                    changeMapsetEndCallback();
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            } while (enterStep != changeMapsetStep);

        }

        
		/// <summary>
		/// Exec moves through these in declared order and returns to None when a change ends.
		/// </summary>
		public enum ChangeMapsetStep
		{
			None,                   //何もしていない状態。
			RemoveInstance,         //インスタンスの削除を開始。
			RemoveInstanceWait,     //インスタンスの削除の終了待ち。
			UnloadResource,         //リソースの破棄開始。
			UnloadResourceWait,     //リソースの破棄終了待ち。
            LoadResource,           //リソースの読み込み開始。
            LoadResourceWait,       //リソースの読み込み終了待ち。
            CreateInstance,         //インスタンスの生成開始。
            CreateInstanceWait,     //インスタンスの生成終了待ち。
		};

        /// <summary>
        /// One entry per Slot value, indexed by (int)Slot; null until Setup.
        /// </summary>
        MapsetSlot[] _slots = null;
        bool _setuped = false;
        ChangeMapsetStep changeMapsetStep = ChangeMapsetStep.None; //転換状態.
        /// <summary>
        /// Id of the last load or unload task issued; the wait steps poll only this id and reset it
        /// to 0.
        /// </summary>
        uint _taskid = 0;
        /// <summary>
        /// Rebuilt at the start of each change from all slots with a mapset; it may hold the same
        /// block name more than once.
        /// </summary>
        List<BlockInfo> _currentBlocks = null;  // 読み込みと生成を行うブロック達へのポインタが入っている
        /// <summary>
        /// Names for which a create command was issued; a name leaves when its removal is
        /// commanded.
        /// </summary>
        LinkedList<string> _createInstances = null; // 生成されているオブジェクトへのポインタが入っている(削除注意)
        /// <summary>
        /// Names requested by the latest LoadResource step; cleared when a change starts.
        /// </summary>
        LinkedList<string> _createInstancesNewcomer = null;


        /// <summary>
        /// Names counted as loaded, including five-character names that were never loaded. Entries
        /// are added when a load is requested, not when it completes.
        /// </summary>
        LinkedList<string> _loadedResources = null; // ロードされているリソースへのポインタが入っている(削除注意)
        /// <summary>
        /// Rebuilt each change: the loaded names that no current block uses.
        /// </summary>
        List<string> _removeResources = null;       // 次フレームで破棄するリソースへのポインタ
        Dictionary<string, int> _resourceReference = null;


        private string _debugBlockList;
	};
}
