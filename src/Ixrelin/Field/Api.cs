/*
 * Static facade for field code. It turns server unique indices and target ids into datasheet names
 * through caches built from the sheets, and it chooses and swaps the two field mapset slots. It
 * also works out battle numbers for a gadget or route, such as level, danger level, battle count
 * and stamina, from its current state change record, its boss save data and the story flags. Most
 * methods read the current region name and region save data from Db.Api at call time.
 * RegisterDsPackCallBack must run before the server-index lookups, and RefreshSheetData2Cache must
 * run after each region change before target ids are turned into names. The rest are thin wrappers
 * over FieldManager and BgManager, geometry helpers for curves and NPC markers, and RouteLockInfo,
 * which snapshots one route lock's counters and tests whether it is open.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixrelin.App;
using Ixrelin.Battle;
using Ixrelin.Db;
using Ixrelin.DataSheet;
using Ixrelin.Debug;
using Ixrelin.Gui;
using Ixrelin.Motion;
using Ixrelin.Network;
using Ixrelin.Script;
using Ixrelin.Party;
using Ixrelin.Talk;
using Ixrelin.Zone;
using Ixrelin.Field.Util;

namespace Ixrelin.Field
{
    public class Api
    {
        public const int sc_ActionServerUniqueIndex_RouteLockStart = 8200;
        //デバグで編成画面を起動する時に参照するプレイヤーのパラメータ
        public static string debugViewBattleCharaSpec = string.Empty;
        public static string debugViewCharaSpec = string.Empty;

        public static string debugGadgetMapset = string.Empty;

        /// <summary>
        /// Maps a server unique index to a sheet record id, one map each for state changes, actions
        /// and bosses. RegisterDsPackCallBack clears and refills all three, so they stay empty
        /// until it runs, and the three lookup methods below depend on it having been called.
        /// </summary>
        static Dictionary<uint, string> s_dicStateChangeUniqueIndex2Name = new Dictionary<uint, string>();
        static Dictionary<uint, string> s_dicActionUniqueIndex2Name = new Dictionary<uint, string>();
        static Dictionary<uint, string> s_dicBossUniqueIndex2Name = new Dictionary<uint, string>();

        /// <summary>
        /// Easing shapes evaluated by GetCurveValue. Every formula there maps 0 to 0 and 1 to 1 and
        /// differs only in how the value moves in between. For an input of 0.5, Linear gives 0.5,
        /// Curve gives 0.5, SlowInFastOut gives 0.25 and FastInSlowOut gives 0.75.
        /// </summary>
        public enum CurveType
        {
            Linear = 0,
            Curve,              // smoothstep
            SlowInFastOut,      // ease-in 2次curve
            FastInSlowOut,      // ease-out 
            Hermite,            // 引数2つ必要
        };
        /// <summary>
        /// Each layer can request its own dynamic shadow distance. SetupDynamicShadow sizes its
        /// arrays by Max and lets the enabled layer with the highest index win, so Menu overrides
        /// Field whenever both are enabled.
        /// </summary>
        public enum FieldDynamicShadowLayer
        {
            Field,
            Menu,
            Max
        };

        /// <summary>
        /// Read back by IsRegionMapAutoMoving. This class never writes it, so its value is owned by
        /// code that sets the public field directly.
        /// </summary>
        public static bool _regionMapAutoMoving = false;

        // GadgetRoute Name to TargetId
        static Dictionary<uint, string> s_dicGadgetRouteTargetId2Name = new Dictionary<uint, string>();

        /// <summary>
        /// Per-slot test, read from state change records as an integer and cast. True always
        /// passes, Equal needs the story flag to be set and NotEqual needs it to be clear. An
        /// integer outside 0 to 2 matches no case in _GetActionSequence, so it also passes.
        /// </summary>
        enum StateChangeConditionType
        {
            True,
            Equal,
            NotEqual
        };
        /// <summary>
        /// Scratch buffers shared by the three GetActionSequence methods. Candidate k (0 to 3) uses
        /// condition and flag entries 4k to 4k+3 and name entry k. Each call overwrites the buffers
        /// from a record before evaluating them, so their contents only mean something inside a
        /// single call, and two such calls must not interleave.
        /// </summary>
        static StateChangeConditionType[] s_conditions = new StateChangeConditionType[4 * 4];
        static string[] s_storyFlags = new string[4 * 4];
        static string[] s_actionSequenceNames = new string[4];

        /// <summary>
        /// A region counts as cooperative when the numeric field of its region record, read through
        /// GetCost, equals RegionType.CoopBattle (7). ChangeMapsetField uses this to load the same
        /// mapset into both field slots.
        /// </summary>
        public static bool IsCoop()
        {
            SheetData2.DataRecord regionContainer = SheetData2.Find(Db.Api.GetRegionName());
            if (regionContainer.GetCost() == (int)RegionType.CoopBattle)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the three server-index maps from the full record lists of RecordSheet21,
        /// RecordSheet15 and RecordSheet7, keying each record by an integer column cast to uint.
        /// Each map is cleared first, so calling this again replaces the old entries instead of
        /// merging with them. Dictionary.Add throws if two records of one sheet share an index, and
        /// a negative column value wraps to a large uint.
        /// </summary>
        public static void RegisterDsPackCallBack()
        {

            s_dicStateChangeUniqueIndex2Name.Clear();
            var recordsSc = RecordSheet21.GetRecords();
            foreach (RecordSheet21.Record data in recordsSc)
            {
                s_dicStateChangeUniqueIndex2Name.Add((uint)data.GetNumber2(), data.GetId());
            }

            s_dicActionUniqueIndex2Name.Clear();
            var records = RecordSheet15.GetRecords();
            foreach (RecordSheet15.Record data in records)
            {
                s_dicActionUniqueIndex2Name.Add((uint)data.GetCost(), data.GetId());
            }

            s_dicBossUniqueIndex2Name.Clear();
            var recordsB = RecordSheet7.GetRecords();
            foreach (RecordSheet7.SheetRecord data in recordsB)
            {
                s_dicBossUniqueIndex2Name.Add((uint)data.GetRank(), data.GetRecordId());
            }
        }

        /// <summary>
        /// Index 0 maps to an empty name without a lookup. Any other index missing from the map
        /// makes the dictionary indexer throw KeyNotFoundException, unlike
        /// GetActionNameFromServerUniqueIndex, which returns empty for every unknown index.
        /// </summary>
        public static string GetStateChangeNameFromServerUniqueIndex(uint uniqueIndex)
        {
            if (uniqueIndex == 0)
            {
                return string.Empty;
            }

            return s_dicStateChangeUniqueIndex2Name[uniqueIndex];
        }
        /// <summary>
        /// Returns empty for any index that is not in the map, so an unknown action never throws
        /// here.
        /// </summary>
        public static string GetActionNameFromServerUniqueIndex(uint uniqueIndex)
        {
            if (!s_dicActionUniqueIndex2Name.ContainsKey(uniqueIndex))
            {
                return string.Empty;
            }

            return s_dicActionUniqueIndex2Name[uniqueIndex];
        }

        /// <summary>
        /// The index must be one that RegisterDsPackCallBack stored. Any other value, 0 included,
        /// throws KeyNotFoundException from the indexer.
        /// </summary>
        public static string GetBossNameFromServerUniqueIndex(uint uniqueIndex)
        {
            return s_dicBossUniqueIndex2Name[uniqueIndex];
        }

        public static bool IsRegionMapAutoMoving()
        {
            return _regionMapAutoMoving;
        }

        //リージョンの状態に依存しているキャッシュを削除する
        //ボスIDを探すために、 s_dicGadgetRouteTargetId2Name を使用してるので
        //リージョンが変更されたら削除する必要がある
        public static void RefreshSheetData2Cache()
        {
            // Builds the target id to name cache read by GetGadgetRouteNameFromServerTargetId. A
            // gadget's id is its rank + 1, the system gadget's id is its state pool index + 1, and
            // a route's id is IntValue02 + 96 + 1. GetServerTargetIdFromGadgetRouteName applies
            // the same formulas in reverse. For example, a gadget of rank 4 gets id 5 and a route
            // with IntValue02 2 gets id 99.
            RecordSheet16.SheetRecord dsRegion = RecordSheet16.Find(Db.Api.GetRegionName());
            RecordSheet5.SheetRecord dsRegionRouteContainer = RecordSheet5.Find(Db.Api.GetRegionName());

            // The cache is cleared before the region check, so an unknown region leaves it empty
            // and every later id lookup returns an empty name.
            s_dicGadgetRouteTargetId2Name.Clear();
            if (dsRegion == null)
            {
                return;
            }

            for (int index = 0; index < dsRegion.CountSecondaryValues(); index++)
            {
                string gadgetName = dsRegion.GetSecondaryValueAt(index);
                // Empty slots in the region's gadget list are skipped, and so are names that have
                // no gadget record. Two gadgets with the same rank would make Add throw.
                if (gadgetName.Length > 0)
                {
                    RecordSheet10.DataRecord dsGadget = RecordSheet10.Find(gadgetName);
                    if (dsGadget != null)
                    {
                        s_dicGadgetRouteTargetId2Name.Add((uint)(dsGadget.GetRank() + 1), gadgetName);
                    }
                }
            }
            // The system gadget is added every time, after the gadgets and before the routes. If
            // any gadget's rank + 1 equals this id, Add throws.
            s_dicGadgetRouteTargetId2Name.Add((StatePoolManager.sc_SystemGadgetStatePoolIndex + 1), StatePoolManager.sc_SystemGadgetName);
            for (int index = 0; index < dsRegion.CountTertiaryValues(); index++)
            {
                string RouteName = dsRegion.GetTertiaryValueAt(index);
                if (RouteName.Length > 0)
                {
                    FullRecordSheet.FullRecord dsRoute = FullRecordSheet.Find(RouteName);
                    if (dsRoute != null)
                    {
                        // Route ids are shifted past the first 96 ids, the range that
                        // GetServerTargetIdFromGadgetRouteName marks as the users' gadgets. This
                        // keeps route ids apart from gadget ids as long as gadget ranks stay below
                        // 96.
                        s_dicGadgetRouteTargetId2Name.Add((uint)(dsRoute.GetIntValue02() + 96 + 1), RouteName);
                    }
                }
            }
        }

        /// <summary>
        /// A missing id, including 0, gives an empty name. GetTargetGadgetName passes the saved
        /// target id through here.
        /// </summary>
        public static string GetGadgetRouteNameFromServerTargetId(uint targetId)
        {
            if (!s_dicGadgetRouteTargetId2Name.ContainsKey(targetId))
            {
                return string.Empty;
            }

            return s_dicGadgetRouteTargetId2Name[targetId];
        }

        public static FieldManager.STEP GetStep()
        {
            return FieldManager.Instance.Step;
        }

        public static string FindRoute(string gadget0, string gadget1)
        {
            return FieldManager.FindRoute(gadget0, gadget1);
        }

        //指定ガジェットと隣り合ったガジェットとルートを返す
        public static void GetAroundGadgetRoute(string gadget, out List<string> aroundGadget, out List<string> aroundRoute)
        {
            // Both output lists are created fresh on every call and stay index-aligned:
            // aroundRoute[k] is the route that joins the gadget to aroundGadget[k]. A route's two
            // ends are its third and fourth text values, and the gadget may sit at either end, so
            // both are tested. A route whose two ends both equal the gadget is added twice.
            aroundGadget = new List<string>();
            aroundRoute = new List<string>();

            SheetData2.DataRecord dsRegion = SheetData2.Find(Db.Api.GetRegionName());
            RecordSheet16.SheetRecord dsRegionRouteContainer = RecordSheet16.Find(Db.Api.GetRegionName());

            for (int i = 0; i < dsRegionRouteContainer.CountTertiaryValues(); i++)
            {
                string RouteName = dsRegionRouteContainer.GetTertiaryValueAt(i);
                if (RouteName.Length > 0)
                {
                    FullRecordSheet.FullRecord dsRoute = FullRecordSheet.Find(RouteName);
                    if(dsRoute.GetTextValue03() == gadget)
                    {
                        aroundGadget.Add(dsRoute.GetTextValue04());
                        aroundRoute.Add(RouteName);
                    }

                    if(dsRoute.GetTextValue04() == gadget)
                    {
                        aroundGadget.Add(dsRoute.GetTextValue03());
                        aroundRoute.Add(RouteName);
                    }
                }
            }
        }

        /// <summary>
        /// The BgManager wrappers from here down to ClearMapset pass their arguments unchanged to
        /// the singleton, so BgManager.Instance must exist before any of them runs.
        /// </summary>
        public static void ChangeMapSet(BgManager.Slot slot, string blockNumber)
        {
            BgManager.Instance.ChangeMapSet(slot, blockNumber);
        }

        public static void SetMapsetActive(BgManager.Slot slot, bool active)
        {
            BgManager.Instance.SetActive(slot, active);
        }

        public static bool IsMapsetActive(BgManager.Slot slot)
        {
            return BgManager.Instance.IsActive(slot);
        }

        public static void SetMapsetSlotBasePositionMarker(BgManager.Slot slot, string positionMarker)
        {
            BgManager.Instance.SetSlotBasePositionMarker(slot, positionMarker);
        }

        public static BgManager.ChangeMapsetStep GetChangeMapsetStep()
        {
            return BgManager.Instance.GetChangeMapsetStep();
        }

        public static string GetCurrentMapset(BgManager.Slot slot)
        {
            return BgManager.Instance.GetCurrentMapsetNumber(slot);
        }

        public static string GetCurrentBlockListString()
        {
            return BgManager.Instance.GetCurrentBlockListString();
        }

        public static bool IsStableBgManager()
        {
            return BgManager.Instance.IsStable();
        }

        public static void ReloadMapset()
        {
            BgManager.Instance.Reload();
        }

        public static void ClearMapsetSlot(BgManager.Slot slot)
        {
            BgManager.Instance.ClearSlot(slot);
        }

        public static void ClearMapset()
        {
            BgManager.Instance.Clear();
        }

        /// <summary>
        /// Goes from the active field mapset's record to its world record through a text column. It
        /// then finds the first world entry whose third int is positive and whose second int is 0,
        /// and turns it into a block name: a stageId of 12 gives "b12". It returns empty when the
        /// mapset has no record or no entry qualifies.
        /// </summary>
        public static string GetCurrentMapsetEffectBlockName()
        {
            string dsMapsetName = GetActiveMapsetField();

            KeyedRecordSheet.KeyedRecord dsMapset = KeyedRecordSheet.Find(dsMapsetName);
            if (dsMapset != null)
            {
                GradeSheet.GradeRecord dsWorld = GradeSheet.Find(dsMapset.GetTextTwo());
                for (int i = 0; i < dsWorld.CountInts(); i++)
                {
                    int extra = dsWorld.GetIntTwo(i);
                    int stageId = dsWorld.GetIntThree(i);

                    if(stageId > 0 && extra == 0)
                    {
                        return "b" + stageId;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// True when either field slot currently holds the mapset, whether or not that slot is
        /// active.
        /// </summary>
        public static bool IsExistMapsetField(string mapset)
        {
            if(GetCurrentMapset(BgManager.Slot.Field0) == mapset || GetCurrentMapset(BgManager.Slot.Field1) == mapset)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Activates whichever slot holds the mapset and deactivates the other one, switching the
        /// old slot off before turning the new one on. Field0 wins if both slots hold the mapset,
        /// and nothing changes if neither does.
        /// </summary>
        public static void SetActiveField(string mapset)
        {
            if(GetCurrentMapset(BgManager.Slot.Field0) == mapset)
            {
                SetMapsetActive(BgManager.Slot.Field1, false);
                SetMapsetActive(BgManager.Slot.Field0, true);
            }
            else if(GetCurrentMapset(BgManager.Slot.Field1) == mapset)
            {
                SetMapsetActive(BgManager.Slot.Field0, false);
                SetMapsetActive(BgManager.Slot.Field1, true);
            }
        }

        /// <summary>
        /// Field0 is checked first. Whenever Field0 is inactive, Field1's mapset is returned,
        /// whether or not Field1 is active itself.
        /// </summary>
        public static string GetActiveMapsetField()
        {
            if(IsMapsetActive(BgManager.Slot.Field0)) {
                return GetCurrentMapset(BgManager.Slot.Field0);
            }
            return GetCurrentMapset(BgManager.Slot.Field1);
        }

        /// <summary>
        /// Mirror of GetActiveMapsetField: it returns the slot that method did not pick, so the two
        /// always name different slots.
        /// </summary>
        public static string GetDeActiveMapsetField()
        {
            if(IsMapsetActive(BgManager.Slot.Field0)) {
                return GetCurrentMapset(BgManager.Slot.Field1);
            }
            return GetCurrentMapset(BgManager.Slot.Field0);
        }

        /// <summary>
        /// Loads two mapsets into the field slots; in a cooperative region both slots get mapset0.
        /// The order is kept when Field0 already holds mapset0 and swapped otherwise. With Field0
        /// holding A, the call (A, B) gives Field0 = A and Field1 = B. With Field0 holding anything
        /// else, the same call gives Field0 = B and Field1 = A. ChangeMapSet is issued for both
        /// slots every time, Field0 first.
        /// </summary>
        public static void ChangeMapsetField(string mapset0, string mapset1)
        {
            //現在Field0がアクティブ
            if(IsCoop())
            {
                mapset1 = mapset0;
            }
            string[] changeMapset = { mapset0, mapset1 };

            if(GetCurrentMapset(BgManager.Slot.Field0) != mapset0)
            {
                changeMapset = new string[] { mapset1, mapset0 };
            }

            ChangeMapSet(BgManager.Slot.Field0, changeMapset[0]);
            ChangeMapSet(BgManager.Slot.Field1, changeMapset[1]);
        }

        /// <summary>
        /// Picks the mapset a gadget's action plays in. The four label-like columns of the action
        /// and of the gadget are per-mapset variants, chosen by the region save's mapsetIndex,
        /// which must be 0 to 3. A non-empty action column wins. Otherwise a foothold component's
        /// mapset is used if one exists, and only after that the gadget's own column.
        /// </summary>
        public static string GetGadgetMapset(RecordSheet10.DataRecord elemGadget, RecordSheet15.Record elemAction)
        {
            DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
            if(elemAction != null)
            {
                string[] actionMapsetName = { elemAction.GetLabel(), elemAction.GetCaption(), elemAction.GetHint(), elemAction.GetFlavor() };

                if(!string.IsNullOrEmpty(actionMapsetName[(int)((int)regionSaveData.mapsetIndex)]))
                {
                    string MapsetName = actionMapsetName[(int)((int)regionSaveData.mapsetIndex)];
                    // This literal name is a placeholder that is resolved at call time to the
                    // mapset of the currently active field slot.
                    if (MapsetName == "ActiveMapsetWrapper")
                    {
                        MapsetName = GetActiveMapsetField();
                    }
                    return MapsetName;
                }
            }

            // A foothold component overrides the gadget columns, but it cannot override a
            // non-empty action column, because that case has already returned above.
            if(Resident.footHoldComponet != null)
            {
                return Resident.footHoldComponet.mapset_name;
            }

            string[] gadgetMapsetName = { elemGadget.GetLabel0(), elemGadget.GetLabel1(), elemGadget.GetLabel2(), elemGadget.GetLabel3() };
            return gadgetMapsetName[(int)regionSaveData.mapsetIndex];
        }

        /// <summary>
        /// Uses the same mapsetIndex selection as GetGadgetMapset, but over the gadget's alias
        /// columns and with no action or foothold override.
        /// </summary>
        public static string GetGadgetBackgroundMapset(RecordSheet10.DataRecord elemGadget)
        {
            string[] gadgetMapsetName = { elemGadget.GetAlias0(), elemGadget.GetAlias1(), elemGadget.GetAlias2(), elemGadget.GetAlias3() };
            DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
            return gadgetMapsetName[(int)((int)regionSaveData.mapsetIndex)];
        }

        // リージョンテクスチャ番号通知
        public static int GetRegionTextureNumber()
        {
            // リージョン
            SheetData2.DataRecord dsRegion = SheetData2.Find(Db.Api.GetRegionName());
            // リージョンセーブ
            DbManager.RegionSaveData regionSave = Db.Api.GetRegionSaveData();
            // ビジュアル番号
            return dsRegion.GetIntValueAt(regionSave.regionTextureIndex);
        }

        /// <summary>
        /// Points the field camera controller at the named actor: its name, its game object, its
        /// CharacterController, its Character component and the player actor's state machine. An
        /// unknown name returns without touching the controller. The Player slot is cast with as,
        /// so the last line needs that slot to hold a FieldPlayerActor.
        /// </summary>
        public static void SetPlayer(string name)
        {
            AppActor appActor = Ixrelin.App.Api.FindAppActor(name);
            if(appActor == null)
            {
                return;
            }

            FieldPlayerActor actor = appActor.actors[(int)FieldManager.ActorType.Player] as FieldPlayerActor;
            FieldManager.Instance.fieldCameraController.playerName = name;
            FieldManager.Instance.fieldCameraController.player = appActor.getGameObject();
            FieldManager.Instance.fieldCameraController.charaController = appActor.getGameObject().GetComponent<CharacterController>();
            FieldManager.Instance.fieldCameraController.charactor = appActor.getGameObject().GetComponent<Character>();
            FieldManager.Instance.fieldCameraController.playerFsm = actor.GetFsm();
    }

        public static GameObject GetPlayer()
        {
            return FieldManager.Instance.fieldCameraController.player;
        }

        /// <summary>
        /// Clears the name, the game object and the CharacterController, so GetPlayer returns null
        /// afterwards. The Character and state machine fields are not reset here.
        /// </summary>
        public static void ClearPlayer()
        {
            FieldManager.Instance.fieldCameraController.playerName = string.Empty;
            FieldManager.Instance.fieldCameraController.player = null;
            FieldManager.Instance.fieldCameraController.charaController = null;
        }

        /// <summary>
        /// Uses the player name from Db, not the one stored on the camera controller, and does
        /// nothing if no actor has that name.
        /// </summary>
        public static void ResetPositionPlayer()
        {
            AppActor appActor = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerName());
            if (appActor != null)
            {
                FieldPlayerActor actor = appActor.actors[(int)FieldManager.ActorType.Player] as FieldPlayerActor;
                actor.ResetPosition();
            }
        }

        /// <summary>
        /// Returns -1 when the actor is missing or its Player slot is not a FieldPlayerActor.
        /// Otherwise it returns the triangle index of that actor's last ground hit, as stored.
        /// </summary>
        public static int GetActorTriangleIndex(string name)
        {
            int triangleIndex = -1;

            AppActor appActor = Ixrelin.App.Api.FindAppActor(name);
            if (appActor == null)
            {
                return triangleIndex;
            }

            FieldPlayerActor actor = appActor.actors[(int)FieldManager.ActorType.Player] as FieldPlayerActor;
            if (actor != null)
            {
                triangleIndex = actor.Hit.triangleIndex;
            }
            return triangleIndex;
        }

        /// <summary>
        /// Null unless the actor exists, its Player slot is a FieldPlayerActor and that actor's hit
        /// has a collider.
        /// </summary>
        public static GameObject GetActorGroundGameObject(string name)
        {
            AppActor appActor = Ixrelin.App.Api.FindAppActor(name);
            if (appActor == null)
            {
                return null;
            }

            FieldPlayerActor actor = appActor.actors[(int)FieldManager.ActorType.Player] as FieldPlayerActor;
            if (actor != null)
            {
                if (actor.Hit.collider != null)
                {
                    return actor.Hit.collider.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries the Player slot as a FieldPlayerActor, then as an OuterPlayerActor, then as a
        /// FieldNpcActor, and reports the first one whose hit has a collider. Both outputs are set
        /// to -1 and null up front, so on a false return the caller always sees those values and
        /// never a partial result.
        /// </summary>
        public static bool GetActorRaycastInfo(string name, out int triangleIndex, out GameObject groundGameObject)
        {
            triangleIndex = -1;
            groundGameObject = null;

            AppActor appActor = Ixrelin.App.Api.FindAppActor(name);
            if (appActor == null)
            {
                return false;
            }

            FieldPlayerActor actor = appActor.actors[(int)FieldManager.ActorType.Player] as FieldPlayerActor;
            if (actor != null)
            {
                if (actor.Hit.collider != null)
                {
                    triangleIndex = actor.Hit.triangleIndex;
                    groundGameObject = actor.Hit.collider.gameObject;
                    return true;
                }
            }
            OuterPlayerActor outerActor = appActor.actors[(int)FieldManager.ActorType.Player] as OuterPlayerActor;
            if (outerActor != null)
            {
                if (outerActor.Hit.collider != null)
                {
                    triangleIndex = outerActor.Hit.triangleIndex;
                    groundGameObject = outerActor.Hit.collider.gameObject;
                    return true;
                }
            }
            FieldNpcActor npcActor = appActor.actors[(int)FieldManager.ActorType.Player] as FieldNpcActor;
            if (npcActor != null)
            {
                if (npcActor.Hit.collider != null)
                {
                    triangleIndex = npcActor.Hit.triangleIndex;
                    groundGameObject = npcActor.Hit.collider.gameObject;
                    return true;
                }
            }
                return false;
        }
        /// <summary>
        /// The region build and release wrappers pass FieldManager's own success flags back
        /// unchanged.
        /// </summary>
        public static bool CreateRegion(string name)
        {
            return FieldManager.Instance.CreateRegion(name);
        }

        public static bool ReleseRegion()
        {
            return FieldManager.Instance.ReleseRegion();
        }

        public static bool IsBuildRegion()
        {
            return FieldManager.Instance.IsBuildRegion();
        }

        /// <summary>
        /// Resident parameter lookups. The second argument is passed through as def, and
        /// GetTargetDengerLevel and GetNpcPopMarker rely on it to supply their table and distance
        /// values.
        /// </summary>
        public static int GetResidentInteger(string id, int def)
        {
            return ResidentParameter.GetInteger(id, def);
        }

        public static float GetResidentFloat(string id, float def)
        {
            return ResidentParameter.GetFloat(id, def);
        }

        public static string GetResidentString(string id, string def)
        {
            return ResidentParameter.GetString(id, def);
        }

        /// <summary>
        /// Only queues a request. A new finder carrying the slot, both end points and the route
        /// name is appended to the path manager's list for that slot and returned at once. No path
        /// is computed here, so the returned finder is the caller's handle to the queued request.
        /// The slot value doubles as the list index.
        /// </summary>
        public static PathFinder.Finder SearchPath(Vector3 startPosition, Vector3 endPosition, PathNode.SLOT slot, string route) 
        {
            PathFinder.Finder finder = new PathFinder.Finder();
            finder.Slot = slot;
            finder.StartPosition = startPosition;
            finder.EndPosition = endPosition;
            finder.Route = route; 
            FieldManager.Instance.pathManager.finderList[(int)slot].AddLast(finder);
            return finder;
        }

        public static PositionMarkerManager.SRT FindPositionMarker(string name)
        {
            return FieldManager.Instance.positionMarkerManager.FindPositionMarker(name);
        }

        public static PositionMarkerManager.TriggerBoxSRT FindTriggerBox(string name)
        {
            return FieldManager.Instance.positionMarkerManager.FindTriggerBox(name);
        }

        /// <summary>
        /// Inverse of the ids cached by RefreshSheetData2Cache. The system gadget name is matched
        /// first; after that, a leading 'g' selects the gadget sheet and anything else the route
        /// sheet. Empty names and names without a record give 0. Example: a route whose IntValue02
        /// is 5 gets 5 + 1 + 96 = 102, and GetGadgetRouteNameFromServerTargetId(102) returns the
        /// same name once the cache is built.
        /// </summary>
        public static int GetServerTargetIdFromGadgetRouteName(string name)
        {
            int targetId = 0;
            if(string.IsNullOrEmpty(name))
            {
                return targetId;
            }
            if (name == StatePoolManager.sc_SystemGadgetName)
            {
                targetId = (int)(StatePoolManager.sc_SystemGadgetStatePoolIndex + 1);
            }
            else if (name[0] == 'g')
            {
                RecordSheet10.DataRecord dsGadget = RecordSheet10.Find(name);
                if (dsGadget == null)
                {
                    return targetId;
                }
                targetId = dsGadget.GetRank() + 1;
            }
            else
            {
                FullRecordSheet.FullRecord dsRoute = FullRecordSheet.Find(name);
                if (dsRoute == null)
                {
                    return targetId;
                }
                targetId = dsRoute.GetIntValue02() + 1;
                targetId += 96;  //ユーザーのガジェット分オフセット
            }

            return targetId;
        }

        /// <summary>
        /// True when any of four sources says an action sequence is pending. These are a non-empty
        /// action sequence in the temporary save, any state pool flagged SequenceEnd (checked only
        /// when sequenceEnd is true), a field menu gadget with a stacked action, or a positive
        /// TelepoTargetId. Each check can only set the result and none clears it, so their order
        /// does not matter. The only early false is a null raw save data array.
        /// </summary>
        public static bool IsExistActionSequenceFromSaveData(bool sequenceEnd)
        {

            bool ret = false;

            int tempOffsetDataBaseAddress = Network.Api.GetTemporarySaveDataOffset();
            byte[] saveData = Network.Api.GetSaveData();
            if (saveData == null)
            {
                return ret;
            }

            // 一時情報
            DbManager.TemporarySaveData actionTempSave = Db.Api.GetTemporarySaveData();
            // アクション
            if (actionTempSave.actionSequence != null && actionTempSave.actionSequence.Length > 0)
            {
                ret = true;
            }

            DbManager.RegionSaveData regionSave = Db.Api.GetRegionSaveData();

            //フィールド操作中
            if (sequenceEnd)
            {
                // Every pool is scanned even after a hit. A hit only turns the result true; a miss
                // leaves it as it was.
                for (int nIndex = 0; nIndex < regionSave.statePools.Length; ++nIndex)
                {
                    DbManager.StatePoolSaveData statePoolSave = regionSave.statePools[nIndex];
                    if ((statePoolSave.localFlag & (uint)DbManager.StatePoolSaveData.LocalFlag.SequenceEnd) > 0)
                    {
                        ret = true;
                    }
                }
            }

            GuiFieldMenu menu = Gui.Api.GetFieldMenu();
            if (menu != null)
            {
                // Runs only while a field menu exists. Gadgets come from the region's gadget list,
                // and the loop stops at the first one with a stacked action.
                RecordSheet16.SheetRecord dsRegionRouteContainer = RecordSheet16.Find(Db.Api.GetRegionName());
                for (int index = 0; index < dsRegionRouteContainer.CountSecondaryValues(); index++)
                {
                    string gadgetName = dsRegionRouteContainer.GetSecondaryValueAt(index);
                    if (!string.IsNullOrEmpty(gadgetName))
                    {
                        GuiFieldMenu.GadgetInfo info = menu.FindGadgetInfo(gadgetName);
                        if (info != null && info.IsExistStackAction())
                        {
                            ret = true;
                            break;
                        }
                    }
                }
            }

            if (FieldManager.Instance.TelepoTargetId > 0)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Boss level for one gadget. The gadget's position among the boss record's texts selects a
        /// column index i. A battle level index of 0 reads Number(i), 1 reads Score(i), and
        /// anything else reads Level(i). If that column also names a level formula, a coefficient
        /// is added, and the boss's currentAddLevel from save data is added last. A gadget that is
        /// not listed leaves the level at 0, but the add level is still applied.
        /// </summary>
        public static int GetBossLevel(string bossName, string gadgetName, int forceBattleLevelIndex)
        {
            if (string.IsNullOrEmpty(bossName) || string.IsNullOrEmpty(gadgetName))
            {
                return 0;
            }

            int level = 0;
            DbManager.BossSaveData saveData = GetBossSaveData(bossName);
            RecordSheet7.SheetRecord dsBoss = GetElementBoss(bossName);
            int max = dsBoss.CountTexts();
            for (int i = 0; i < max; i++)
            {
                if (dsBoss.GetText(i) == gadgetName)
                {
                    int battleLevelIndex = forceBattleLevelIndex;
                    // A negative forceBattleLevelIndex means no override and falls back to
                    // GetBattleLevelIndex. A value of 0 or more is used as it is.
                    if (battleLevelIndex < 0)
                    {
                        battleLevelIndex = GetBattleLevelIndex();
                    }

                    //戦闘レベル設定
                    switch (battleLevelIndex)
                    {
                        case 0:
                            level = dsBoss.GetNumber(i);
                            break;
                        case 1:
                            level = dsBoss.GetScore(i);
                            break;
                        default:
                            level = dsBoss.GetLevel(i);
                            break;
                    }
                    string levelFormula = dsBoss.GetName(i);
                    if (!string.IsNullOrEmpty(levelFormula))
                    {
                        //レベル算出式加算
                        int baseLevel = Db.Api.GetParameter(DbManager.ParameterType.Level);
                        // The formula record name is the formula prefix followed by the player
                        // level, clamped to 500 and padded to four digits. For formula X, level 37
                        // looks up X0037 and level 620 looks up X0500. The coefficient is then
                        // picked by the same battle level index.
                        if (baseLevel > 500)
                        {
                            baseLevel = 500;
                        }

                        SkillSheet2.SkillRecord dsFormula = SkillSheet2.Find(levelFormula + baseLevel.ToString("D4"));
                        level += dsFormula.GetCoefficientAt(battleLevelIndex);
                    }
                    break;
                }
            }

            return level + (int)saveData.currentAddLevel;
        }

        //ガジェット名からボス名を抽出
        public static string GetBossName(string gadgetName, out bool pop)
        {
            // pop is true only when the gadget has a current boss entry. The hidden map is checked
            // second and overrides the save data, so a gadget in both maps reports the hidden
            // boss's name with pop still true. A gadget found only in the hidden map gives its
            // name with pop false. An unknown gadget, or one in neither map, gives empty and
            // false.
            string bossName = string.Empty;
            pop = false;

            //引数指定したGadget取得
            RecordSheet10.DataRecord dsGadget = GetElementGadget(gadgetName);
            if (dsGadget == null)
            {
                return string.Empty;
            }

            //現在のステートで特定できない場合
            SheetData2.DataRecord region = SheetData2.Find(Db.Api.GetRegionName());
            DbManager.RegionSaveData regionSave = Db.Api.GetRegionSaveData();
            DbManager.BossSaveData bossSave = null;
            if (regionSave.dicGadgetName2CurrentBossSaveData.ContainsKey(gadgetName))
            {
                pop = true;
                bossSave = regionSave.dicGadgetName2CurrentBossSaveData[gadgetName];
            }
            if (regionSave.dicGadgetName2HiddenBossSaveData.ContainsKey(gadgetName))
            {
                bossSave = regionSave.dicGadgetName2HiddenBossSaveData[gadgetName];
            }
            if (bossSave != null)
            {
                bossName = bossSave.bossName;
            }

            return bossName;
        }

        /// <summary>
        /// The boss record's priority column is used as the slot index into the region save's boss
        /// array.
        /// </summary>
        public static DbManager.BossSaveData GetBossSaveData(string bossName)
        {
            DbManager.BossSaveData saveData = null;

            DbManager.RegionSaveData regionSave = Db.Api.GetRegionSaveData();
            RecordSheet7.SheetRecord dsBoss = RecordSheet7.Find(bossName);
            return regionSave.boss[dsBoss.GetPriority()];
        }

        public static RecordSheet13.RecordEntry GetTargetStepBattle(string targetName, App.Api.JobType specificJob)
        {
            //指定Gadget取得
            RecordSheet21.Record dsStateChange = RecordSheet21.Find(GetStateChangeName(targetName));
            if (dsStateChange == null)
            {
                return null;
            }

            return GetBranchStepBattle(dsStateChange, specificJob);
        }

        /// <summary>
        /// Starts from the record's default battle step name in Text115. It then takes the first
        /// non-empty slot whose term wrapper string for the given job is anything other than "off",
        /// and ignores later slots once one qualifies. The chosen name is then looked up in
        /// RecordSheet13.
        /// </summary>
        public static RecordSheet13.RecordEntry GetBranchStepBattle(RecordSheet21.Record elemStateChange, App.Api.JobType specificJob)
        {
            string battleStepName = elemStateChange.GetText115();
            for (int i = 0; i < elemStateChange.CountSlots(); ++i)
            {
                string name = elemStateChange.GetSlotAt(i);
                if (!string.IsNullOrEmpty(name))
                {
                    string terms = Ixrelin.App.Api.GetTermWrapperString(name, specificJob);
                    if (terms != "off")
                    {
                        //Datasheetの重複に注意。 datasheet/datasheetの一意性を参照
                        battleStepName = terms;
                        break;
                    }
                }
            }

            return RecordSheet13.Find(battleStepName);
        }

        /// <summary>
        /// The story level is the default. Only while a zone action sequence exists and its current
        /// action is a battle is the battle level the player last selected used instead.
        /// </summary>
        public static int GetBattleLevelIndex()
        {
            int ret = Ixrelin.Db.Api.GetStoryLevel();
            if (Ixrelin.Zone.Api.IsExistZoneActionSequence())
            {
                ActionInfo currentAction = Ixrelin.Zone.Api.GetCurrentAction();
                if (currentAction.IsBattle())
                {
                    ret = DbManager.Instance.lastSelectBattleLevelIndex;
                }
            }

            return ret;
        }

        /// <summary>
        /// A running party quest short-circuits everything and returns its quest record's column
        /// count. Otherwise the level is the step level at the battle level index, plus the formula
        /// coefficient computed as in GetBossLevel, plus a region work value. When bossLevel is set
        /// and the gadget's boss is currently popped, that sum is thrown away and replaced by
        /// GetBossLevel. The boss's quantity is then added on top when bossClearLevel is set.
        /// </summary>
        public static int GetTargetLevel(string targetName, bool bossLevel, bool bossClearLevel, int forceBattleLevelIndex, App.Api.JobType specificJob)
        {
            string partyQuestId = Party.Api.GetExecPartyQuestId();
            if (!string.IsNullOrEmpty(partyQuestId))
            {
                TextSheet2.TextRecord dsQuest = TextSheet2.Find(partyQuestId);
                return dsQuest.GetColumnCount();
            }

            RecordSheet13.RecordEntry step = GetTargetStepBattle(targetName, specificJob);

            if (step == null)
            {
                return 0;
            }
            int battleLevelIndex = forceBattleLevelIndex;
            if(battleLevelIndex < 0)
            {
                battleLevelIndex = GetBattleLevelIndex();
            }

            int level = step.GetLevelValue(battleLevelIndex);
            string levelFormula = step.GetName();

            if (!string.IsNullOrEmpty(levelFormula))
            {
                //レベル算出式加算
                int baseLevel = Db.Api.GetParameter(DbManager.ParameterType.Level);
                if (baseLevel > 500)
                {
                    baseLevel = 500;
                }

                SkillSheet2.SkillRecord dsFormula = SkillSheet2.Find(levelFormula + baseLevel.ToString("D4"));
                level += dsFormula.GetCoefficientAt(battleLevelIndex);
            }

            DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
            // regionSaveDataWork is indexed by the step's power column, so that column must be a
            // valid index into the work array.
            level += (int)regionSaveData.regionSaveDataWork[step.GetPower()];

            //ボスLv
            if (bossLevel)
            {
                //指定Gadgetからボス名取得
                bool pop;
                string bossName = GetBossName(targetName, out pop);
                if (pop)
                {
                    //ボスの基準R取得
                    RecordSheet7.SheetRecord elemBoss = RecordSheet7.Find(bossName);

                    //ボスの基準R+加算
                    level = GetBossLevel(bossName, targetName, forceBattleLevelIndex);

                    //討伐していたら+クリアR値
                    if (bossClearLevel)
                    {
                        level += (int)elemBoss.GetQuantity();
                    }
                }
            }

            return level;
        }

        //指定したターゲットの危険度を取得(倒したときにもらえるダメージレベルなど)
        public static int GetTargetDengerLevel(string targetName, App.Api.JobType specificJob)
        {
            //指定したターゲットの戦闘設定取得
            RecordSheet13.RecordEntry step = GetTargetStepBattle(targetName, specificJob);
            if (step == null)
            {
                return 0;
            }

            // Worked example with the default borders 3, 6, 9 and values 0, 1, 3, 5. diffLevel
            // starts at 5, and the loop walks the borders from index 2 downwards, taking each
            // value while battleCount is within that border and stopping at the first miss. A
            // count of 2 passes 9, 6 and 3 and gets 0. A count of 7 passes 9, fails 6 and gets 3.
            // A count of 12 fails 9 at once and keeps 5.
            int battleCount = GetTargetBattleCount(targetName, specificJob);
            int[] battleBordar = { GetResidentInteger("stepBattleAddDiffLevelBorderTable0", 3), GetResidentInteger("stepBattleAddDiffLevelBorderTable1", 6), GetResidentInteger("stepBattleAddDiffLevelBorderTable2", 9), GetResidentInteger("stepBattleAddDiffLevelBorderTable3", 50) };
            int[] battleDiffLevel = { GetResidentInteger("stepBattleAddDiffLevelValueTable0", 0), GetResidentInteger("stepBattleAddDiffLevelValueTable1", 1), GetResidentInteger("stepBattleAddDiffLevelValueTable2", 3), GetResidentInteger("stepBattleAddDiffLevelValueTable3", 5) };

            int diffLevel = battleDiffLevel[battleDiffLevel.Length - 1];
            for (int i = battleBordar.Length-2 ; i >= 0; i--)
            {
                if(battleCount <= battleBordar[i])
                {
                    diffLevel = battleDiffLevel[i];
                }
                else
                {
                    break;
                }
            }

            // The danger level is the target level with boss level on and the clear bonus off,
            // plus the step's cost column, plus the count-based diff level.
            return GetTargetLevel(targetName, true, false, -1, specificJob) + (int)step.GetCost() + diffLevel;
        }

        /// <summary>
        /// Counts labels up to the first empty one, so labels a, b, empty, c give 2.
        /// GetTargetBattleCount uses this as its starting count.
        /// </summary>
        private static int GetCost(RecordSheet13.RecordEntry elemStepBattle)
        {
            int count = 0;
            for (int i = 0; i < elemStepBattle.CountLabels(); i++)
            {
                if (string.IsNullOrEmpty(elemStepBattle.GetLabel(i)))
                {
                    break;
                }
                count++;
            }

            return count;
        }

        /// <summary>
        /// A zero-length name returns empty before any lookup. Otherwise the result is the icon
        /// name of the target's battle step.
        /// </summary>
        public static string GetTargetManaTableId(string targetName, App.Api.JobType specificJob)
        {
            if (targetName.Length <= 0)
            {
                return string.Empty;
            }

            string manaTableId = string.Empty;
            RecordSheet13.RecordEntry step = GetTargetStepBattle(targetName, specificJob);
            manaTableId = step.GetIconName();

            return manaTableId;
        }

        /// <summary>
        /// Total battles for a target. It adds the step's leading non-empty labels, one for each
        /// battle action in the boss's action sequence while that boss is popped, and one for each
        /// battle action in the area battle sequence chosen by the story flags. When the boss's
        /// UseFlag bit is set, the boss sequence comes from its description column instead of its
        /// title.
        /// </summary>
        public static int GetTargetBattleCount(string targetName, App.Api.JobType specificJob)
        {
            int count = 0;
            RecordSheet13.RecordEntry step = GetTargetStepBattle(targetName, specificJob);
            if (step == null)
            {
                return 0;
            }
            count = GetCost(step);

            bool pop;
            string bossName = GetBossName(targetName, out pop);

            //現在ボス戦の場合、シーンアクションのボス戦をカウントする
            if (!string.IsNullOrEmpty(bossName) && pop)
            {
                RecordSheet7.SheetRecord eBoss = RecordSheet7.Find(bossName);
                DbManager.BossSaveData bossSave = GetBossSaveData(bossName);

                string bossActionSequence = eBoss.GetTitle();
                if ((bossSave.bossFlag & (uint)(DbManager.BossSaveData.BossFlag.UseFlag)) > 0)
                {
                    bossActionSequence = eBoss.GetDescription();
                }
                string[] actionList = GetActionSequenceActionList(bossActionSequence);
                foreach (string name in actionList)
                {
                    ActionInfo actionInfo = new ActionInfo(targetName, name);
                    if (actionInfo.IsBattle())
                    {
                        ++count;
                    }
                }
            }

            //エリア戦をカウントする
            string areaBattleActionSequenceName = GetActionSequenceAreaBattle(targetName);
            if (!string.IsNullOrEmpty(areaBattleActionSequenceName))
            {
                string[] actionList = GetActionSequenceActionList(areaBattleActionSequenceName);
                foreach (string name in actionList)
                {
                    ActionInfo actionInfo = new ActionInfo(targetName, name);
                    if (actionInfo.IsBattle())
                    {
                        ++count;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Stamina is the step's cost value at the current battle level index. A Challenge region
        /// reports 0 whatever the step says.
        /// </summary>
        public static int GetTargetStamina(string targetName, App.Api.JobType specificJob)
        {
            int Stamina = 0;
            SheetData2.DataRecord dsRegion = SheetData2.Find(Db.Api.GetRegionName());
            DbManager.RegionSaveData saveData = Db.Api.GetRegionSaveData();
            RecordSheet13.RecordEntry step = GetTargetStepBattle(targetName, specificJob);
            int index = GetBattleLevelIndex();
            Stamina = step.GetCostValue(index);
            //コロシアムはスタミナ値0
            if (dsRegion.GetCost() == (int)RegionType.Challenge)
            {
                Stamina = 0;
            }

            return Stamina;
        }

        /// <summary>
        /// Scans the sequence's action list from the end and returns the first battle action it
        /// meets, which is the last battle in play order, or empty if there is none. ActionInfo
        /// gets an empty target name here because only its battle test is used.
        /// </summary>
        public static string GetLastBattleAction(string actionSequence)
        {
            string lastBattleAction = string.Empty;
            string[] actionList = GetActionSequenceActionList(actionSequence);
            for (int j = actionList.Length - 1; j >= 0; j--)
            {
                if (actionList[j].Length > 0)
                {
                    ActionInfo actionInfo = new ActionInfo(string.Empty, actionList[j]);
                    if (actionInfo.IsBattle())
                    {
                        lastBattleAction = actionList[j];
                        break;
                    }
                }
            }
            return lastBattleAction;
        }

        /// <summary>
        /// First-match selection over the candidates: a candidate passes when all four of its
        /// conditions hold, and its name is then returned even if that name is empty. Example: with
        /// conditions Equal f1, True, True, True and flag f1 unset, candidate 0 fails and candidate
        /// 1 is tried next. Empty is returned when no candidate passes. The stride index * Length +
        /// i equals index * 4 + i because the names array has four entries, matching the 4 * 4
        /// buffers.
        /// </summary>
        private static string _GetActionSequence(StateChangeConditionType[] conditionTypes, string[] storyFlags, string[] actionSequenceNames)
        {
            for (int index = 0; index < actionSequenceNames.Length; index++)
            {
                bool valid = true;
                for (int i = 0; i < 4; ++i)
                {
                    int terms_index = index * actionSequenceNames.Length + i;
                    switch (conditionTypes[terms_index])
                    {
                        case StateChangeConditionType.True:
                            // continue inside this switch moves on to the next condition, not the
                            // next candidate. A failed condition does not stop the remaining
                            // checks; it only leaves valid false.
                            continue;
                        case StateChangeConditionType.Equal:
                            if (!Db.Api.IsStoryFlag(storyFlags[terms_index]))
                            {
                                valid = false;
                            }
                            continue;
                        case StateChangeConditionType.NotEqual:
                            if (Db.Api.IsStoryFlag(storyFlags[terms_index]))
                            {
                                valid = false;
                            }
                            continue;
                    }
                }
                if (valid)
                {
                    return actionSequenceNames[index];
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Fills the buffers from the visit columns of the gadget's current state change record.
        /// Each candidate block spans 27 columns. Candidate 0 uses condition numbers 4, 6, 8 and
        /// 10, flag texts 3, 5, 7 and 9, and name text 11. Candidates 1 to 3 repeat that pattern at
        /// +27, +54 and +81.
        /// </summary>
        public static string GetActionSequenceVisit(string gadgetRoute)
        {
            RecordSheet21.Record dsStateChange = RecordSheet21.Find(GetStateChangeName(gadgetRoute));

            s_conditions[0] = (StateChangeConditionType)dsStateChange.GetNumber4();
            s_conditions[1] = (StateChangeConditionType)dsStateChange.GetNumber6();
            s_conditions[2] = (StateChangeConditionType)dsStateChange.GetNumber8();
            s_conditions[3] = (StateChangeConditionType)dsStateChange.GetNumber10();
            s_conditions[4] = (StateChangeConditionType)dsStateChange.GetNumber31();
            s_conditions[5] = (StateChangeConditionType)dsStateChange.GetNumber33();
            s_conditions[6] = (StateChangeConditionType)dsStateChange.GetNumber35();
            s_conditions[7] = (StateChangeConditionType)dsStateChange.GetNumber37();
            s_conditions[8] = (StateChangeConditionType)dsStateChange.GetNumber58();
            s_conditions[9] = (StateChangeConditionType)dsStateChange.GetNumber60();
            s_conditions[10] = (StateChangeConditionType)dsStateChange.GetNumber62();
            s_conditions[11] = (StateChangeConditionType)dsStateChange.GetNumber64();
            s_conditions[12] = (StateChangeConditionType)dsStateChange.GetNumber85();
            s_conditions[13] = (StateChangeConditionType)dsStateChange.GetNumber87();
            s_conditions[14] = (StateChangeConditionType)dsStateChange.GetNumber89();
            s_conditions[15] = (StateChangeConditionType)dsStateChange.GetNumber91();

            s_storyFlags[0] = dsStateChange.GetText3();
            s_storyFlags[1] = dsStateChange.GetText5();
            s_storyFlags[2] = dsStateChange.GetText7();
            s_storyFlags[3] = dsStateChange.GetText9();
            s_storyFlags[4] = dsStateChange.GetText30();
            s_storyFlags[5] = dsStateChange.GetText32();
            s_storyFlags[6] = dsStateChange.GetText34();
            s_storyFlags[7] = dsStateChange.GetText36();
            s_storyFlags[8] = dsStateChange.GetText57();
            s_storyFlags[9] = dsStateChange.GetText59();
            s_storyFlags[10] = dsStateChange.GetText61();
            s_storyFlags[11] = dsStateChange.GetText63();
            s_storyFlags[12] = dsStateChange.GetText84();
            s_storyFlags[13] = dsStateChange.GetText86();
            s_storyFlags[14] = dsStateChange.GetText88();
            s_storyFlags[15] = dsStateChange.GetText90();

            s_actionSequenceNames[0] = dsStateChange.GetText11();
            s_actionSequenceNames[1] = dsStateChange.GetText38();
            s_actionSequenceNames[2] = dsStateChange.GetText65();
            s_actionSequenceNames[3] = dsStateChange.GetText92();

            return _GetActionSequence(s_conditions, s_storyFlags, s_actionSequenceNames);
        }

        /// <summary>
        /// Same layout as GetActionSequenceVisit shifted by 9 columns. Candidate 0 uses conditions
        /// 13 to 19, flags 12 to 18 and name 20, and the pattern repeats every 27 columns.
        /// </summary>
        public static string GetActionSequenceSearchMove(string gadgetRoute)
        {
            RecordSheet21.Record dsStateChange = RecordSheet21.Find(GetStateChangeName(gadgetRoute));

            s_conditions[0] = (StateChangeConditionType)dsStateChange.GetNumber13();
            s_conditions[1] = (StateChangeConditionType)dsStateChange.GetNumber15();
            s_conditions[2] = (StateChangeConditionType)dsStateChange.GetNumber17();
            s_conditions[3] = (StateChangeConditionType)dsStateChange.GetNumber19();
            s_conditions[4] = (StateChangeConditionType)dsStateChange.GetNumber40();
            s_conditions[5] = (StateChangeConditionType)dsStateChange.GetNumber42();
            s_conditions[6] = (StateChangeConditionType)dsStateChange.GetNumber44();
            s_conditions[7] = (StateChangeConditionType)dsStateChange.GetNumber46();
            s_conditions[8] = (StateChangeConditionType)dsStateChange.GetNumber67();
            s_conditions[9] = (StateChangeConditionType)dsStateChange.GetNumber69();
            s_conditions[10] = (StateChangeConditionType)dsStateChange.GetNumber71();
            s_conditions[11] = (StateChangeConditionType)dsStateChange.GetNumber73();
            s_conditions[12] = (StateChangeConditionType)dsStateChange.GetNumber94();
            s_conditions[13] = (StateChangeConditionType)dsStateChange.GetNumber96();
            s_conditions[14] = (StateChangeConditionType)dsStateChange.GetNumber98();
            s_conditions[15] = (StateChangeConditionType)dsStateChange.GetNumber100();

            s_storyFlags[0] = dsStateChange.GetText12();
            s_storyFlags[1] = dsStateChange.GetText14();
            s_storyFlags[2] = dsStateChange.GetText16();
            s_storyFlags[3] = dsStateChange.GetText18();
            s_storyFlags[4] = dsStateChange.GetText39();
            s_storyFlags[5] = dsStateChange.GetText41();
            s_storyFlags[6] = dsStateChange.GetText43();
            s_storyFlags[7] = dsStateChange.GetText45();
            s_storyFlags[8] = dsStateChange.GetText66();
            s_storyFlags[9] = dsStateChange.GetText68();
            s_storyFlags[10] = dsStateChange.GetText70();
            s_storyFlags[11] = dsStateChange.GetText72();
            s_storyFlags[12] = dsStateChange.GetText93();
            s_storyFlags[13] = dsStateChange.GetText95();
            s_storyFlags[14] = dsStateChange.GetText97();
            s_storyFlags[15] = dsStateChange.GetText99();

            s_actionSequenceNames[0] = dsStateChange.GetText20();
            s_actionSequenceNames[1] = dsStateChange.GetText47();
            s_actionSequenceNames[2] = dsStateChange.GetText74();
            s_actionSequenceNames[3] = dsStateChange.GetText101();

            return _GetActionSequence(s_conditions, s_storyFlags, s_actionSequenceNames);
        }

        /// <summary>
        /// Area battle variant, shifted by 18 from the visit columns. Candidate 0 uses conditions
        /// 22 to 28, flags 21 to 27 and name 29, and the pattern repeats every 27 columns. When no
        /// record is found it returns empty.
        /// </summary>
        public static string GetActionSequenceAreaBattle(string gadgetRoute)
        {
            string name = string.Empty;

            RecordSheet21.Record dsStateChange = RecordSheet21.Find(GetStateChangeName(gadgetRoute));
            if (dsStateChange != null)
            {
                s_conditions[0] = (StateChangeConditionType)dsStateChange.GetNumber22();
                s_conditions[1] = (StateChangeConditionType)dsStateChange.GetNumber24();
                s_conditions[2] = (StateChangeConditionType)dsStateChange.GetNumber26();
                s_conditions[3] = (StateChangeConditionType)dsStateChange.GetNumber28();
                s_conditions[4] = (StateChangeConditionType)dsStateChange.GetNumber49();
                s_conditions[5] = (StateChangeConditionType)dsStateChange.GetNumber51();
                s_conditions[6] = (StateChangeConditionType)dsStateChange.GetNumber53();
                s_conditions[7] = (StateChangeConditionType)dsStateChange.GetNumber55();
                s_conditions[8] = (StateChangeConditionType)dsStateChange.GetNumber76();
                s_conditions[9] = (StateChangeConditionType)dsStateChange.GetNumber78();
                s_conditions[10] = (StateChangeConditionType)dsStateChange.GetNumber80();
                s_conditions[11] = (StateChangeConditionType)dsStateChange.GetNumber82();
                s_conditions[12] = (StateChangeConditionType)dsStateChange.GetNumber103();
                s_conditions[13] = (StateChangeConditionType)dsStateChange.GetNumber105();
                s_conditions[14] = (StateChangeConditionType)dsStateChange.GetNumber107();
                s_conditions[15] = (StateChangeConditionType)dsStateChange.GetNumber109();

                s_storyFlags[0] = dsStateChange.GetText21();
                s_storyFlags[1] = dsStateChange.GetText23();
                s_storyFlags[2] = dsStateChange.GetText25();
                s_storyFlags[3] = dsStateChange.GetText27();
                s_storyFlags[4] = dsStateChange.GetText48();
                s_storyFlags[5] = dsStateChange.GetText50();
                s_storyFlags[6] = dsStateChange.GetText52();
                s_storyFlags[7] = dsStateChange.GetText54();
                s_storyFlags[8] = dsStateChange.GetText75();
                s_storyFlags[9] = dsStateChange.GetText77();
                s_storyFlags[10] = dsStateChange.GetText79();
                s_storyFlags[11] = dsStateChange.GetText81();
                s_storyFlags[12] = dsStateChange.GetText102();
                s_storyFlags[13] = dsStateChange.GetText104();
                s_storyFlags[14] = dsStateChange.GetText106();
                s_storyFlags[15] = dsStateChange.GetText108();

                s_actionSequenceNames[0] = dsStateChange.GetText29();
                s_actionSequenceNames[1] = dsStateChange.GetText56();
                s_actionSequenceNames[2] = dsStateChange.GetText83();
                s_actionSequenceNames[3] = dsStateChange.GetText110();
            }

            // The arrays are static, so they are evaluated only when a record was found and filled
            // them above.
            return dsStateChange != null ? _GetActionSequence(s_conditions, s_storyFlags, s_actionSequenceNames) : name;
        }

        //優先順
        //ブロック上転送対応
        // タップガジェット
        // 現在ガジェット
        public static string GetTargetGadgetName()
        {
            DbManager.TemporarySaveData tempSaveData = Db.Api.GetTemporarySaveData();

            string targetName = string.Empty;
            GuiFieldMenu menu = Gui.Api.GetFieldMenu();
            // Priority order: the tapped object on the field menu, then the saved target id, then
            // the manager's tapped gadget. The current gadget is used when the tapped gadget is
            // empty.
            if (menu != null && menu.TapGameObject != null)
            {
                targetName = menu.TapGameObject.name;
            }
            else if (tempSaveData != null && tempSaveData.targetGadgetId > 0)
            {
                // A saved target id is resolved through the cache built by RefreshSheetData2Cache,
                // so this branch yields empty if that cache has not been built for the current
                // region.
                targetName = GetGadgetRouteNameFromServerTargetId(tempSaveData.targetGadgetId);
            }
            else if (FieldManager.Instance != null && !string.IsNullOrEmpty(FieldManager.Instance.tapGadget))
            {
                targetName = FieldManager.Instance.tapGadget;
            } 
            else if (FieldManager.Instance != null)
            {
                targetName = GetCurrentGadgetName();
            }

            return targetName;
        }

        /// <summary>
        /// Display text for the name key of the target gadget; empty when the target has no gadget
        /// record.
        /// </summary>
        public static string GetTargetGadgetDisplayName()
        {
            RecordSheet10.DataRecord elemGadget = Api.GetElementGadget(Api.GetTargetGadgetName());
            if (elemGadget != null)
            {
                return Ixrelin.Gui.Util.GetGuiText(elemGadget.GetName()).GetText();
            }

            return string.Empty;
        }

        /// <summary>
        /// Decides which region-map icons a gadget shows and which action sequence backs them. An
        /// area battle sequence sets the boss icon and the sequence. A boss name then replaces the
        /// sequence with the boss's title column, or its description column when UseFlag is set. A
        /// popped boss of hidden type shows the hidden icon, any other popped boss shows the boss
        /// icon, and an unpopped boss shows the hidden icon. Both icons can end up true when an
        /// area battle coexists with a hidden boss.
        /// </summary>
        public static void GetVisibleBossHidden(string gadgetName, out bool viewBossIcon, out bool viewHiddenIcon, out string bossActionSequence)
        {
            DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
            DbManager.StatePoolSaveData statePoolSaveData = GetStatePoolSaveData(gadgetName);

            viewBossIcon = false;
            viewHiddenIcon = false;
            bossActionSequence = string.Empty;

            //エリア戦アクション取得
            string areaBattleActionSquenceName = GetActionSequenceAreaBattle(gadgetName);
            if (!string.IsNullOrEmpty(areaBattleActionSquenceName))
            {
                bossActionSequence = areaBattleActionSquenceName;
                viewBossIcon = true;
            }
            //エリア戦に無い場合
            bool pop;
            string bossName = GetBossName(gadgetName, out pop);
            if (!string.IsNullOrEmpty(bossName))
            {
                RecordSheet7.SheetRecord bossData = GetElementBoss(bossName);
                DbManager.BossSaveData bossSaveData = regionSaveData.boss[bossData.GetPriority()];

                bossActionSequence = bossData.GetTitle();
                if ((bossSaveData.bossFlag & (uint)DbManager.BossSaveData.BossFlag.UseFlag) > 0)
                {
                    bossActionSequence = bossData.GetDescription();
                }

                if (pop)
                {
                    if (bossData.GetPoints() == (int)DbManager.BossSaveData.BossType.Hidden)
                    {
                        viewHiddenIcon = true;
                    }
                    else
                    {
                        viewBossIcon = true;
                    }
                }
                else
                {
                    viewHiddenIcon = true;
                }
            }
        }

        //ボス戦、イレギュラー戦で戦闘を無視するかどうか
        //yield return以降の動作を無視
        public static bool IsUseIgnoreBattle(string gadgetName, out string battleScene)
        {
            // Returns true unless the gadget's state change names an icon option record containing
            // an UnuseIgnoreBattle entry. In that case it returns false and battleScene takes that
            // entry's name, the last one if several match. An empty gadget name returns false
            // before any lookup.
            battleScene = string.Empty;

            if (string.IsNullOrEmpty(gadgetName))
            {
                return false;
            }

            bool at = true;
            RecordSheet10.DataRecord eGadget = GetElementGadget(gadgetName);
            string stateChangeName = GetStateChangeName(eGadget.GetId());
            RecordSheet21.Record scElem = RecordSheet21.Find(stateChangeName);
            if (!string.IsNullOrEmpty(scElem.GetText118()))
            {
                RecordSheet2.Record iconOption = RecordSheet2.Find(scElem.GetText118());

                int optionNum = iconOption.CountFlags();
                for (int i = 0; i < optionNum; i++)
                {
                    GuiFieldMenu.RegionMapIconOption option = (GuiFieldMenu.RegionMapIconOption)iconOption.GetFlag(i);
                    if (option == GuiFieldMenu.RegionMapIconOption.UnuseIgnoreBattle)
                    {
                        battleScene = iconOption.GetName(i);
                        at = false;
                    }
                }
            }

            return at;
        }

        /// <summary>
        /// Builds display titles for a boss or area battle scene. When IsUseIgnoreBattle returns
        /// true, the scene is the icon of the last battle action in the target gadget's boss or
        /// area sequence. Otherwise it is the scene name IsUseIgnoreBattle handed back. Scene tags
        /// are kept only when their ConfigSheet2 record has an asset path, and their titles are
        /// turned into GUI text. Null means no scene was found.
        /// </summary>
        public static string[] GetBossAreaBattleDisplayName()
        {
            string battleSceneName = string.Empty;
            if (IsUseIgnoreBattle(GetTargetGadgetName(), out battleSceneName))
            {
                bool viewBossIcon, viewHiddenIcon;
                string bossActionSequence;
                GetVisibleBossHidden(GetTargetGadgetName(), out viewBossIcon, out viewHiddenIcon, out bossActionSequence);
                if (string.IsNullOrEmpty(bossActionSequence))
                {
                    return null;
                }

                //アクションシーケンスの最終アクションを取得
                string lastBattleAction = GetLastBattleAction(bossActionSequence);
                if (!string.IsNullOrEmpty(lastBattleAction))
                {
                    RecordSheet15.Record actionElem = RecordSheet15.Find(lastBattleAction);
                    battleSceneName = actionElem.GetIcon();
                }
            }

            if (string.IsNullOrEmpty(battleSceneName))
            {
                return null;
            }

            LevelSheet.LevelRecord dsScene = LevelSheet.Find(battleSceneName);
            List<string> optionNames = new List<string>();
            for (int i = 0; i < dsScene.CountTags(); ++i)
            {
                string sceneActionName = dsScene.GetTag(i);
                if (!string.IsNullOrEmpty(sceneActionName))
                {
                    ConfigSheet2.Record action = ConfigSheet2.Find(sceneActionName);
                    if (!string.IsNullOrEmpty(action.GetAssetPath()))
                    {
                        optionNames.Add(Gui.Util.GetGuiText(action.GetTitle()).GetText());
                    }
                }
            }

            return optionNames.ToArray();
        }
        public static string GetCurrentGadgetName()
        {
            return FieldManager.Instance.currentGadgetName;
        }
        /// <summary>
        /// Empty when the gadget or route has no state pool; otherwise the name of the pool's
        /// current state change. Many methods above pass this straight to RecordSheet21.Find.
        /// </summary>
        public static string GetStateChangeName(string gadgetRoute)
        {
            DbManager.StatePoolSaveData statePool = Db.Api.GetStatePool(gadgetRoute);
            if (statePool == null)
            {
                return string.Empty;
            }
            return Db.Api.GetStateChangeName(statePool.currentStateChange);
        }
        public static DbManager.StatePoolSaveData GetStatePoolSaveData(string gadgetRoute)
        {
            return Db.Api.GetStatePool(gadgetRoute);
        }
        public static RecordSheet10.DataRecord GetElementGadget(string name)
        {
            return RecordSheet10.Find(name);
        }

        public static RecordSheet21.Record GetElementStateChange(string name)
        {
            return RecordSheet21.Find(name);
        }

        public static RecordSheet7.SheetRecord GetElementBoss(string name)
        {
            return RecordSheet7.Find(name);
        }

        /// <summary>
        /// The talk wrappers pass calls straight to FieldManager's talk manager, so
        /// FieldManager.Instance must exist.
        /// </summary>
        public static void SetTalkEvent(string name)
        {
            FieldManager.Instance.talkManager.SetTalk(name);
        }

        public static bool IsTalkEventEnd()
        {
            return FieldManager.Instance.talkManager.IsTalkEventEnd();
        }

        public static void SetSkipTalk()
        {
            FieldManager.Instance.talkManager.SkipTalk();
        }

        /// <summary>
        /// Runs an NPC sequence named after the game object, but only when the matching actor's
        /// Talk slot holds a TalkActor. The object's name must belong to a registered actor.
        /// </summary>
        public static void SetCharaTalkEvent(GameObject chara)
        {
            AppActor appActor = Ixrelin.App.Api.FindAppActor(chara.name);
            TalkActor talk = appActor.actors[(int)FieldManager.ActorType.Talk] as TalkActor;
            if (talk != null)
            {
                ZoneFootHoldSequenceExecutor._i.ExecNpcSequence(chara.name);

            }
        }

        public static bool IsTalkWaitingSelection()
        {
            return FieldManager.Instance.talkManager.IsWaitingSelection();
        }


        public static void SetFieldFootHold(bool value)
        {
            FieldManager.Instance.SetFieldFootHold(value);
        }

        public static bool IsFieldFootHold()
        {
            return FieldManager.Instance.IsFieldFootHold();
        }

        /// <summary>
        /// Reads the flag from the temporary save rather than from FieldManager, so it reflects the
        /// saved state. Any non-zero value counts as true.
        /// </summary>
        public static bool IsFieldFootHoldDirect()
        {
            DbManager.TemporarySaveData temp = Db.Api.GetTemporarySaveData();
            return (temp.hasFootHold != 0) ? true : false;
        }

        public static bool IsUserEnable()
        {
            return FieldManager.Instance.IsUserEnable();
        }

        /// <summary>
        /// Returns 0 when the player actor is not found. Otherwise its Player slot must hold a
        /// FieldPlayerActor.
        /// </summary>
        public static float GetPlayerMoveDistanceOnPress()
        {
            AppActor appActor = Ixrelin.App.Api.FindAppActor(Db.Api.GetPlayerName());
            if (appActor != null)
            {
                FieldPlayerActor playerActor = appActor.actors[(int)FieldManager.ActorType.Player] as FieldPlayerActor;
                return playerActor.MoveDistanceOnPress;
            }
            
            return 0.0f;   
        }

        /// <summary>
        /// overDriveValue is read as a percentage added to 1: a value of 50 gives 1.5 and 0 gives
        /// 1.0. A missing temporary save also gives 1.0.
        /// </summary>
        public static float GetOverDriveRatio()
        {
            var temp = Db.Api.GetTemporarySaveData();
            if (temp == null) {
                return 1.0f;
            }
            return temp.overDriveValue * 0.01f + 1.0f;
        }

        /// <summary>
        /// Hermite is the cubic Hermite basis with its end points fixed at 0 and 1 and the two
        /// tangents as the slopes at those ends. Tangents 0 and 0 reduce it to the smoothstep used
        /// by Curve, and tangents 1 and 1 reduce it to Linear. An enum value not listed here
        /// returns 0.
        /// </summary>
        public static float GetCurveValue(CurveType type, float val, float tangent0 = 0.0f, float tangent1 = 0.0f)
        {
            float ret = 0.0f;
            switch (type)
            {
                case CurveType.Linear:
                    ret = val;
                    break;
                case CurveType.Curve:
                    ret = 3.0f * val * val - 2.0f * val * val * val;
                    break;
                case CurveType.SlowInFastOut:
                    ret = val * val;
                    break;
                case CurveType.FastInSlowOut:
                    ret = 1.0f - (1.0f - val) * (1.0f - val);
                    break;
                case CurveType.Hermite:
                    ret = (tangent0 - 2.0f + tangent1) * (val * val * val) + (-2.0f * tangent0 + 3.0f - tangent1) * (val * val) + (tangent0 * val);
                    break;
            }
            return ret;
        }

        // 物理をリセットする
        public static void ResetPhysics(GameObject instance)
        {
            if (instance == null) {
                return;
            }

            // A Character on the object takes precedence: its own controller and every constrained
            // object's controller are reset. A plain PhysicsController is reset only when no
            // Character is present.
            Character chara = instance.GetComponent<Character>();

            if (chara != null) {
                ResetPhysics(chara);
                return;
            }

            PhysicsController controller = instance.GetComponent<PhysicsController>();

            if (controller != null) {
                controller.Reset(1.0f);
            }
        }
        /// <summary>
        /// The character's own controller and each constrained object's controller are reset with
        /// the same 1.0 argument. Constrained objects without a controller are skipped.
        /// </summary>
        public static void ResetPhysics(Character chara)
        {
            PhysicsController controller = chara.GetPhysicsControllerComponent();

            if (controller != null) {
                controller.Reset(1.0f);
            }

            for (int i = 0; i < chara.constrainedObjects.Count; ++i) {
                PhysicsController other_controller = chara.constrainedObjects[i].GetComponent<PhysicsController>();

                if (other_controller != null) {
                    other_controller.Reset(1.0f);
                }
            }
        }


        /// <summary>
        /// This overload always uses the User enable layer; the overload below lets the caller
        /// choose the layer.
        /// </summary>
        public static void SetPhysicsGroupEnable(GameObject instance, string name, bool enable)
        {
            PhysicsController controller = instance.GetComponent<PhysicsController>();

            if (controller != null) {
                controller.SetPhysicsGroupEnableEx(name, PhysicsGroupEnableLayer.User, enable);
            }
        }

        public static void SetPhysicsGroupEnable(GameObject instance, string name, PhysicsGroupEnableLayer layer, bool enable)
        {
            PhysicsController controller = instance.GetComponent<PhysicsController>();

            if (controller != null) {
                controller.SetPhysicsGroupEnableEx(name, layer, enable);
            }
        }


        // 表情を変更する
        public static void ChangeFacialExpression(GameObject instance, FacialExpressionType type)
        {
            FacialController controller = instance.GetComponent<FacialController>();

            if (controller != null) {
                controller.ChangeFacialExpression(type);
            }
        }

        // リップシンク
        public static void StartLipSync(GameObject instance, float time)
        {
            FacialController controller = instance.GetComponent<FacialController>();

            if (controller != null)
            {
                controller.StartLipsync(time);
            }
        }

        // リップシンクを止める
        public static void StopLipsync(GameObject instance)
        {
            FacialController controller = instance.GetComponent<FacialController>();

            if (controller != null)
            {
                controller.StopLipsync();
            }
        }

        // 間をエルミートで補間した配列
        public static List <Vector3> GetCurvePosList(List <Vector3> posList, float divideLength)
        {
            // Two or fewer points are returned as the same list object, not as a new list.
            if ( posList.Count <= 2 ) {
                return posList;
            }
            // Each inner point's tangent is half the sum of its two neighbouring segment vectors,
            // and each end point uses its single segment. Each segment is then sampled
            // floor(length / divideLength) times, at least once, with u starting at 0 and stepping
            // by 1 / count. A segment's end point is therefore left to the next segment, and the
            // last input point is appended once at the end. Example: a segment 2.5 long with
            // divideLength 1 gives 2 samples, at u 0 and 0.5.
            Vector3 hs = new Vector3( 0.5f, 0.5f, 0.5f );
            Vector3[] ms = new Vector3[ posList.Count ];
            Vector3[] vs = new Vector3[ posList.Count - 1];
            float[] ls = new float[ posList.Count - 1];
            for (int i=0; i<posList.Count - 1; ++i) {
                vs[i] = posList[i+1] - posList[i];
                ls[i] = vs[i].magnitude;
            }
            ms[0] = vs[0];
            ms[posList.Count - 1] = vs[posList.Count - 2];
            for (int i=0; i<posList.Count - 2; ++i) {
                ms[i+1] = vs[i] + vs[i+1];
                ms[i+1].Scale( hs );
            }

            List< Vector3> curvePosList = new List< Vector3>();
            for (int i=0; i<posList.Count - 1; ++i) {
                int cnt0 = (int)(ls[i]/divideLength);
                if (cnt0 < 1) {
                    cnt0 = 1;
                }
                float step = 1.0f /(float)cnt0;
                float u = 0.0f;
                for (int j=0; j<cnt0; ++j) {
                    Vector3 p;
                    Gui.Util.GetHermitePos(out p, posList[i], ms[i], posList[i+1], ms[i+1], u);
                    curvePosList.Add( p );
                    u += step;
                }
            }
            curvePosList.Add( posList[posList.Count - 1] );

            return curvePosList;
        }
        
        // ガジェットのオフセット
        public static Vector3 GetGadgetOffset(string gadgetName, Ixrelin.Field.Util.IDatasheetAccessor accessor)
        {
 
            Vector3 offset = Vector3.zero;
            switch(accessor.GetGadgetIconType(gadgetName))
            {
            case (int)(GuiFieldMenu.RegionMapIconType.Visit):
            case (int)(GuiFieldMenu.RegionMapIconType.Move):
            case (int)(GuiFieldMenu.RegionMapIconType.SearchMove):
            case (int)(GuiFieldMenu.RegionMapIconType.Treasure):
            {
                float fScale = accessor.GetRegionMapIconSizeLarge();
                offset = new Vector3(0.0f, fScale / 2048, 0.0f);
                break;
            }
            default:
            {
                float fScale = accessor.GetRegionMapIconSizeSmall();
                offset = new Vector3(0.0f, fScale / 2048, 0.0f);
                break;
            }
            }
            return offset;
        }

        /// <summary>
        /// Returns null when the sequence has no record. Otherwise it returns the non-empty action
        /// names in column order, packed together, so texts a, empty, b give [a, b]. Null means no
        /// record; an empty array means a record with no actions.
        /// </summary>
        public static string[] GetActionSequenceActionList(string actionSequenceName)
        {
            TypedColumnSheet.TypedRow elementAction = TypedColumnSheet.Find(actionSequenceName);
            if (elementAction == null)
            {
                return null;
            }

            List<string> list = new List<string>();
            int MaxActionNum = elementAction.CountTexts();
            for (int i = 0; i < MaxActionNum; ++i)
            {
                string actionName = elementAction.GetTextAt(i);
                if (!string.IsNullOrEmpty(actionName))
                {
                    list.Add(actionName);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Turns the temporary save's action indices into names, lets ZoneActionSequence update the
        /// whole list, and returns resources for the first action only. A move gives NPC specs, a
        /// battle or boss battle gives the chara specs of its battle scene, and a talk event gives
        /// the talk resource list. Any other action type, no pending sequence, or a battle with no
        /// specs gives null.
        /// </summary>
        public static string[] GetFirstActionResourceList()
        {
            DbManager.TemporarySaveData temp = Db.Api.GetTemporarySaveData();

            string[] list = null;
            if (temp.actionSequence != null && temp.actionSequence.Length > 0)
            {
                ActionInfo[] actionInfoList = new ActionInfo[temp.actionSequence.Length];
                for (int i = 0; i < temp.actionSequence.Length; ++i)
                {
                    actionInfoList[i] = new ActionInfo("firstAction", GetActionNameFromServerUniqueIndex(temp.actionSequence[i]));
                }

                // The list is passed by ref, so index 0 is read only after this call returns.
                ZoneActionSequence.UpdateActionInfoList(ref actionInfoList);

                ActionInfo actionInfo = actionInfoList[0];
                switch (actionInfo.ActionType)
                {
                case ActionInfo.Type.Sequence_Move:
                    list = FieldManager.Instance.npcManager.GetSpecList(actionInfo);
                    break;
                case ActionInfo.Type.Sequence_Battle:
                case ActionInfo.Type.Sequence_BossBattle:
                    {
                        HashSet<string> set = BattleManager.GetLoadCharaSpecList(actionInfo.GetElementAction().GetIcon());
                        if (set.Count > 0)
                        {
                            list = new string[set.Count];
                            int index = 0;
                            foreach (string spec in set)
                            {
                                list[index] = spec;
                                index++;
                            }
                        }
                        break;
                    }
                case ActionInfo.Type.Sequence_TalkEvent:
                    list = FieldTalkManager.GetLoadResourceList(actionInfo.GetElementAction().GetIcon());
                    break;
                }
            }

            return list;
        }

        /// <summary>
        /// Distance from point P to segment AB. A dot product below float.Epsilon means P projects
        /// onto or beyond A's end, so the distance to A is used; the same test is then made at B.
        /// Otherwise the cross product's length divided by |AB| gives the perpendicular distance.
        /// Example: A (0,0,0), B (2,0,0), P (1,1,0): both dots are 2, the cross product is (0,0,2),
        /// so the result is 2 / 2 = 1.
        /// </summary>
        public static float Distance_DotAndLine(Vector3 P, Vector3 A, Vector3 B)
        {
            if (Vector3.Dot(B - A, P - A) < float.Epsilon)
            {
                return Mathf.Abs((P - A).magnitude);
            }
            if (Vector3.Dot(A - B, P - B) < float.Epsilon)
            {
                return Mathf.Abs((P - B).magnitude);
            }
            return Mathf.Abs(Vector3.Cross(B - A, P - A).magnitude) / Mathf.Abs((B - A).magnitude);
        }

        /// <summary>
        /// Makes three talk stand points along the marker's forward axis. Column 2 of the TRS
        /// matrix is the local forward direction scaled by scale.z, so dist is that vector times
        /// offset. Entry 0 stands in front and is turned 180 degrees about up to face back. Entry 1
        /// is the marker itself, and entry 2 stands behind it with the marker's rotation.
        /// </summary>
        public static Matrix4x4[] GetTalkTransform(PositionMarkerManager.SRT srt, float offset)
        {
            Matrix4x4 base_mat = Matrix4x4.identity;
            base_mat.SetTRS(srt.position, srt.rot, srt.scale);

            // 回転
            Vector3 dist = (Vector3)base_mat.GetColumn(2);
            dist.Scale(new Vector3(offset, offset, offset));

            // 配置
            Matrix4x4[] posList = new Matrix4x4[3];

            Quaternion quaternion = Quaternion.AngleAxis(180.0f, Vector3.up);
            posList[0].SetTRS(srt.position + dist, srt.rot * quaternion, srt.scale);
            posList[1].SetTRS(srt.position, srt.rot, srt.scale);
            posList[2].SetTRS(srt.position - dist, srt.rot, srt.scale);
            return posList;
        }

        /// <summary>
        /// Column 3 of each matrix is its translation, so this is the smallest distance from any of
        /// the given positions to the route segment. positions must hold at least one matrix.
        /// </summary>
        public static float GetDistanceLine2Positions(NpcManager.NpcPopMarker route, Matrix4x4[] positions)
        {
            float minDistance = Distance_DotAndLine(positions[0].GetColumn(3), route.routeStartPos, route.routeEndPos);
            for (int i = 1; i < positions.Length; ++i)
            {
                float distance = Distance_DotAndLine(positions[i].GetColumn(3), route.routeStartPos, route.routeEndPos);
                if (minDistance > distance)
                {
                    minDistance = distance;
                }
            }
            return minDistance;
        }

        /// <summary>
        /// The index order matters: GetNpcPopMarker pairs entry j with walkList[j] and runList[j].
        /// So the empty prefix neither walks nor runs, Walk walks, Run runs and WalkRun does both.
        /// </summary>
        public static string[] GetNpcRoutePropertyStrings()
        {
            string[] typeStrings = {
            "",
            "Walk",
            "Run",
            "WalkRun",
        };
            return typeStrings;
        }

        /// <summary>
        /// Collects NPC markers in three passes over indices 0 to 31, with getSRTFunc returning
        /// null for a missing marker name. Pass one makes a route for each index and prefix that
        /// has both a start and an end marker, such as MoveStartNpcRun3 with MoveEndNpcRun3. Pass
        /// two attaches each talk marker to the first marker whose line comes within
        /// NpcRouteUnityLength (0.8 by default) of any of its three stand points, or else adds it
        /// as its own marker. Pass three does the same for idle markers.
        /// </summary>
        public static List<NpcManager.NpcPopMarker> GetNpcPopMarker(System.Func<string, PositionMarkerManager.SRT> getSRTFunc)
        {
            List<NpcManager.NpcPopMarker> markerList = new List<NpcManager.NpcPopMarker>();

            string[] prefixes = GetNpcRoutePropertyStrings();
            bool[] walkList = {
            false,
            true,
            false,
            true,
        };
            bool[] runList = {
            false,
            false,
            true,
            true,
        };

            for (int i = 0; i < 32; i++)
            {
                string index_str = i.ToString();
                for (int j = 0; j < prefixes.Length; j++)
                {
                    PositionMarkerManager.SRT start = getSRTFunc("MoveStartNpc" + prefixes[j] + index_str);
                    PositionMarkerManager.SRT end = getSRTFunc("MoveEndNpc" + prefixes[j] + index_str);
                    if (start != null && end != null)
                    {
                        NpcManager.NpcPopMarker marker = new NpcManager.NpcPopMarker();
                        marker.type = NpcManager.NpcPopMarker.RouteType.Route;
                        marker.routeIndex = i;
                        marker.routeStartPos = start.position;
                        marker.routeEndPos = end.position;
                        marker.walk = walkList[j];
                        marker.run = runList[j];
                        markerList.Add(marker);
                    }
                }
            }

            float unityLength = GetResidentFloat("NpcRouteUnityLength", 0.8f);
            float talkOffset = GetResidentFloat("NpcRouteTalkOffset", 0.5f);

            for (int i = 0; i < 32; i++)
            {
                PositionMarkerManager.SRT talkSRT = getSRTFunc("TalkNpc" + i.ToString());
                if (talkSRT != null)
                {
                    Matrix4x4[] talkTransforms = GetTalkTransform(talkSRT, talkOffset);
                    bool integrate = false;

                    for (int m = 0; m < markerList.Count; m++)
                    {
                        NpcManager.NpcPopMarker marker = markerList[m];
                        float distance = GetDistanceLine2Positions(marker, talkTransforms);
                        // The first match wins and later markers are not checked. markerList grows
                        // during this pass, so a talk point can join a talk marker created for an
                        // earlier index.
                        if (distance < unityLength)
                        {
                            marker.talkIndexs.Add(i);
                            integrate = true;
                            break;
                        }
                    }
                    if (!integrate)
                    {
                        NpcManager.NpcPopMarker marker = new NpcManager.NpcPopMarker();
                        marker.type = NpcManager.NpcPopMarker.RouteType.Talk;
                        marker.talkIndexs.Add(i);
                        // A standalone talk marker's line runs from the front stand point to the
                        // back one, so later talk and idle points are measured against it just as
                        // against a route.
                        marker.routeStartPos = talkTransforms[0].GetColumn(3);
                        marker.routeEndPos = talkTransforms[2].GetColumn(3);
                        markerList.Add(marker);
                    }
                }
            }

            for (int i = 0; i < 32; i++)
            {
                PositionMarkerManager.SRT srt = getSRTFunc("IdleNpc" + i.ToString());

                if (srt != null)
                {
                    bool integrate = false;

                    for (int m = 0; m < markerList.Count; m++)
                    {
                        NpcManager.NpcPopMarker marker = markerList[m];
                        float distance = Distance_DotAndLine(srt.position, marker.routeStartPos, marker.routeEndPos);
                        if (distance < unityLength)
                        {
                            marker.idleIndexs.Add(i);
                            integrate = true;
                            break;
                        }
                    }
                    if (!integrate)
                    {
                        // Standalone idle markers are added without a start or end position, and
                        // later idle points in this pass are also compared against them.
                        NpcManager.NpcPopMarker marker = new NpcManager.NpcPopMarker();
                        marker.type = NpcManager.NpcPopMarker.RouteType.Idle;
                        marker.idleIndexs.Add(i);
                        markerList.Add(marker);
                    }
                }
            }
            return markerList;
        }

        /// <summary>
        /// Maps a reward item id to a datasheet record id according to its category. Items and
        /// equipment scan their whole sheet for the first record whose number equals the low id, or
        /// give empty. Fairies, ability cards and job cards format the low 28 bits of the id with
        /// at least four digits, so low bits of 12 give ef0012, c0012 or, for an R job card,
        /// jr0012. Values above 9999 keep all their digits. Unlisted categories give empty.
        /// </summary>
        public static string GetItemId2DahasheetStringId(uint itemId)
        {
            string str = string.Empty;
            uint itemLowId = Db.DbManager.TemporaryRewardItemCore.GetItemLowId(itemId);
            switch (Db.DbManager.TemporaryRewardItemCore.GetItemCategory(itemId))
            {
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.Item:
                {
                    var records = StringRecordSheet.GetRecords();
                    foreach (StringRecordSheet.StringRecord record in records) {
                        if (record.GetIntValue() == itemLowId) {
                            str = record.GetRecordId();
                            break;
                        }
                    }
                    break;
                }
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.Equipment:
                {
                    var records = HashedSheet.GetRecords();
                    foreach (HashedSheet.HashedRecord record in records) {
                        if (record.GetLevel() == itemLowId) {
                            str = record.GetKey();
                            break;
                        }
                    }
                    break;
                }
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.Fairy:
                {
                    str = "ef" + (itemId & 0x0FFFFFFFu).ToString("D4");
                    break;
                }
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.AbilityCard:
                {
                    str = "c" + (itemId & 0x0FFFFFFFu).ToString("D4");
                    break;
                }
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardR:
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardS:
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardM:
            case Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardF:
                {
                    string dsJobCardSecond = string.Empty;
                    switch (Db.DbManager.TemporaryRewardItemCore.GetItemCategory(itemId))
                    {
                    case Ixrelin.Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardR:
                        dsJobCardSecond = "r";
                        break;
                    case Ixrelin.Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardS:
                        dsJobCardSecond = "s";
                        break;
                    case Ixrelin.Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardM:
                        dsJobCardSecond = "m";
                        break;
                    case Ixrelin.Db.DbManager.TemporaryRewardItemCore.RewardCategory.JobCardF:
                        dsJobCardSecond = "f";
                        break;
                    }
                    str = "j" + dsJobCardSecond + (itemId & 0x0FFFFFFFu).ToString("D4");
                    break;
                }
            }

            return str;
        }

        /// <summary>
        /// The outer player and area free talk wrappers from here on read or write FieldManager's
        /// outer player manager directly.
        /// </summary>
        public static bool IsEnableOuterPlayer()
        {
            return FieldManager.Instance.outerPlayerManager.EnableOuterPlayer;
        }

        public static void SetViewTypeOuterPlayerViewMy(bool b)
        {
            FieldManager.Instance.outerPlayerManager.ViewTypeOuterPlayerViewMy = b;
        }

        public static void SetAreaFreeTalkDataType(AreaFreeTalkManager.ViewType type)
        {
            FieldManager.Instance.outerPlayerManager.DataViewType = type;
        }

        public static void SetEndAreaFreeTalk(bool b)
        {
            FieldManager.Instance.outerPlayerManager.SetEnd(b);
        }

        public static void SetOuterPlayer(DbManager.OuterPlayer[] players)
        {
            FieldManager.Instance.outerPlayerManager.SetOuterPlayers(players);
        }

        public static bool IsEndOuterPlayer()
        {
            return FieldManager.Instance.outerPlayerManager.IsEnd();
        }

        public static int GetCurrentOuterPlayerIndex()
        {
            return FieldManager.Instance.outerPlayerManager.ActiveIndex;
        }

        /// <summary>
        /// Collects global counter ids as strings of each counter record's quantity column, each
        /// with a value of 0. One source is the global counter conditions of every route lock in
        /// the current region. The other is the tags of the scene records reached through actions
        /// whose level column is 1045. ContainsKey keeps each id once, so an id found in both
        /// sources is added only once.
        /// </summary>
        public static Dictionary<string, long > GetGlobalCounterIds()
        {
            Dictionary<string, long> dic = new Dictionary<string, long>();
            RecordSheet5.SheetRecord datasheetRegionRoute
                = RecordSheet5.Find(Ixrelin.Db.Api.GetRegionName());
            for (int n = 0; n < datasheetRegionRoute.CountRouteLocks(); n++)
            {
                string routeLockName = datasheetRegionRoute.GetRouteLockAt(n);
                if (!string.IsNullOrEmpty(routeLockName))
                {
                    // Each RouteLockInfo reads live save data in its constructor. Only its
                    // conditionList is used here, and that list is null for lock types other than
                    // Condition and ImageCondition, which is why null lists are skipped.
                    RouteLockInfo info = new RouteLockInfo(Ixrelin.Db.Api.GetRegionName(), routeLockName);
                    if (info.conditionList == null)
                    {
                        continue;
                    }
                    foreach (RouteLockInfo.Condition cond in info.conditionList)
                    {
                        if (cond.IsGlobalCounter() == true )
                        {
                            ItemSheet8.ItemEntry dsGolbalCounter
                                = ItemSheet8.Find(cond.stringArg1);
                            string id = dsGolbalCounter.GetQuantity().ToString();
                            if (!dic.ContainsKey(id))
                            {
                                dic.Add(id, 0);
                            }
                        }
                    }
                }
            }

            foreach (RecordSheet15.Record record in RecordSheet15.GetRecords())
            {
                if (record.GetLevel() == 1045)
                {
                    SkillSheet.SkillRecord dsScene
                        = SkillSheet.Find(record.GetIcon());
                    for (int n = 0; n < dsScene.CountTags(); n++)
                    {
                        string te = dsScene.GetTagAt(n);
                        if (!string.IsNullOrEmpty(te))
                        {
                            ItemSheet8.ItemEntry dsGolbalCounter
                                = ItemSheet8.Find(te);
                            string id = dsGolbalCounter.GetQuantity().ToString();
                            if (!dic.ContainsKey(id))
                            {
                                dic.Add(id, 0);
                            }
                        }
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Joins every counter record's quantity, each followed by a comma, including after the
        /// last one: quantities 3 and 7 give "3,7,", and an empty sheet gives an empty string.
        /// </summary>
        public static string GetGlobalCounterIdsFromDatasheet()
        {
            string str = string.Empty;
            foreach (ItemSheet8.ItemEntry record in ItemSheet8.GetRecords())
            {
                str += record.GetQuantity().ToString();
                str += ",";
            }
            return str;
        }

        /// <summary>
        /// Continuing is refused in a Challenge region. It is also refused when the target gadget's
        /// current state change record exists and its option column is anything other than
        /// ContinueEnable. A target with no state change record depends only on the region type.
        /// </summary>
        public static bool IsContinueable()
        {
            bool isContinueable = true;
            RecordSheet21.Record stateChange = RecordSheet21.Find(GetStateChangeName(GetTargetGadgetName()));
            SheetData2.DataRecord region = SheetData2.Find(Db.Api.GetRegionName());
            if (region.GetCost() == (int)RegionType.Challenge ||
                (stateChange != null && stateChange.GetNumber130() != (int)StateChange.AtevChangeOption.ContinueEnable))
            {
                isContinueable = false;
            }

            return isContinueable;
        }

        /// <summary>
        /// A preset value of 0 means the level has not been entered. GetColosseumStamina treats the
        /// stored presets as 1-based for the same reason.
        /// </summary>
        public static bool IsEntryColosseum(ColosseumLevel level)
        {
            DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
            ushort colosseumData = regionSaveData.colosseumBattlePreset[(int)level];

            if (colosseumData == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stamina comes from a table indexed as [preset - 1, level, battle level index]. Preset 1
        /// reads the public block and preset 2 the FULL block, and each block holds rows for the
        /// three levels. Example: preset 2, Intermediate and battle index 0 read Number11. Presets
        /// other than 1 and 2, or a battle index outside 0 to 2, fall outside the table. A preset
        /// of 0, or a region without a colosseum caption, gives 0.
        /// </summary>
        public static int GetColosseumStamina(ColosseumLevel level)
        {
            int Stamina = 0;
            SheetData2.DataRecord dsRegion = SheetData2.Find(Db.Api.GetRegionName());
            if (!string.IsNullOrEmpty(dsRegion.GetCaption()))
            {
                RecordSheet14.RecordEntry dsColosseum = RecordSheet14.Find(dsRegion.GetCaption());
                DbManager.RegionSaveData saveData = Db.Api.GetRegionSaveData();
                int[, ,] StaminaTable = new int[,,] {
                    {   //公開
			            {dsColosseum.GetNumber02(),dsColosseum.GetNumber03(),dsColosseum.GetNumber04()},    //初級
			            {dsColosseum.GetNumber08(),dsColosseum.GetNumber09(),dsColosseum.GetNumber10()},    //中級
			            {dsColosseum.GetNumber14(),dsColosseum.GetNumber15(),dsColosseum.GetNumber16()}     //上級
		            }, {	//FULL
			            {dsColosseum.GetNumber05(),dsColosseum.GetNumber06(),dsColosseum.GetNumber07()},    //初級
			            {dsColosseum.GetNumber11(),dsColosseum.GetNumber12(),dsColosseum.GetNumber13()},    //中級
			            {dsColosseum.GetNumber17(),dsColosseum.GetNumber18(),dsColosseum.GetNumber19()}     //上級
		            }
                };
                ushort table = saveData.colosseumBattlePreset[(int)level];
                if (table > 0)
                {
                    // The decrement is needed because stored presets are 1-based, with 0 reserved
                    // for not entered.
                    table--;
                    Stamina = StaminaTable[table, (int)level, GetBattleLevelIndex()];
                }
            }

            return Stamina;
        }

        /// <summary>
        /// Records one layer's request and pushes a single far distance to the shadow container.
        /// That distance is the one of the highest-index enabled layer, or 0 when no layer is
        /// enabled. Example: Field enabled at 50 and Menu enabled at 10 gives 10; disabling Menu
        /// then gives 50. The arrays are created on the first call with every layer disabled.
        /// </summary>
        public static void SetupDynamicShadow(FieldDynamicShadowLayer layer, bool enable, float farDistance)
        {
            if(_fieldDynamicShadowEnables == null) {
                _fieldDynamicShadowEnables = new bool[(int)FieldDynamicShadowLayer.Max];
                _fieldDynamicShadowFarDistances = new float[(int)FieldDynamicShadowLayer.Max];
                for(int n=0; n < (int)FieldDynamicShadowLayer.Max; n++) {
                    _fieldDynamicShadowEnables[n] = false;
                    _fieldDynamicShadowFarDistances[n] = 0.0f;
                }
            }
            _fieldDynamicShadowEnables[(int)layer] = enable;
            _fieldDynamicShadowFarDistances[(int)layer] = farDistance;
            float far = 0.0f;
            for (int n = (int)FieldDynamicShadowLayer.Max-1; n >= 0; n--) {
                if (_fieldDynamicShadowEnables[n]) {
                    far = _fieldDynamicShadowFarDistances[n];
                    break;
                }
            }
            FieldManager.Instance.fieldDynamicShadowContainer.SetParam( far );
        }

        /// <summary>
        /// Allocated by the first SetupDynamicShadow call and indexed by FieldDynamicShadowLayer;
        /// null until then.
        /// </summary>
        private static bool[] _fieldDynamicShadowEnables = null;
        private static float[] _fieldDynamicShadowFarDistances = null;

        private delegate string GetString();

        /// <summary>
        /// Used both as the index into the region save's colosseumBattlePreset array and as the
        /// level row of the stamina table, so the order of its members matters.
        /// </summary>
        public enum ColosseumLevel
        {
            Beginner,
            Intermediate,
            Advanced
        }

        // ルートロック情報
        public class RouteLockInfo
        {
            /// <summary>
            /// A required item: integerArg is the count needed and value is the count found in the
            /// region save's item list, or 0 when no item matches.
            /// </summary>
            public class ManagementKey
            {
                public string managementKeyName;
                public int integerArg;
                public int value;
            }
            /// <summary>
            /// One unlock requirement: integerArg is the threshold and value is the current total
            /// computed by the RouteLockInfo constructor. IsUnlock needs value to reach integerArg.
            /// </summary>
            public class Condition
            {
                public enum ConditionType
                {
                    None,
                    KillCount,
                    JobKillCount,
                    ClearGadget,
                    Item,
                    GlobalCounter
                };

                public ConditionType conditionType;
                public string stringArg0;
                public string stringArg1;
                public int integerArg;
                public int value;

                // IsLockがグローバルカウンダイスチェックが可能か
                public bool IsGlobalCounter()
                {
                    if (conditionType == ConditionType.GlobalCounter)
                    {
                        return true;
                    }
                    return false;
                }
            }
            /// <summary>
            /// Holds the single integer argument of its lock type: a version for the two service
            /// release types, and a region number for the entry and clear region types.
            /// </summary>
            public class ServiceRelease
            {
                public int integerArg;
            }
            public class EntryRegion
            {
                public int integerArg;
            }
            public class ClearRegion
            {
                public int integerArg;
            }
            public class ServiceReleaseAuto
            {
                public int integerArg;
            }

            /// <summary>
            /// Read from the lock record's IntValue5 and cast, so the member order must match the
            /// sheet's numbers.
            /// </summary>
            public enum LockType
            {
                Auto,
                ManagementKey,
                Condition,
                ServiceRelease,
                EntryRegion,
                ClearRegion,
                ServiceReleaseAuto,
                Stop,
                ImageCondition, // 使用されていない。　新しいデータを使用する場合は、Conditionを使用すること
            }

            public LockType lockType;
            public List<ManagementKey> managementKeyList;
            public List<Condition> conditionList;
            public ServiceRelease serviceRelease;
            public EntryRegion entryRegion;
            public ClearRegion clearRegion;
            public ServiceReleaseAuto serviceReleaseAuto;
            /// <summary>
            /// Snapshots one route lock's current state. The lock type decides which single field
            /// gets filled; the others stay null. For ManagementKey and Condition locks, entries
            /// are read column by column until the first empty name or non-positive condition
            /// number. Each entry's current value is computed right away from region save data, so
            /// the object shows the save data as it was at construction and must be rebuilt to see
            /// later changes.
            /// </summary>
            public RouteLockInfo(string regionName, string routeLockName)
            {
                SheetData2.DataRecord dsRegion = SheetData2.Find(regionName);
                ItemSheet9.ItemEntry dsLockInfo = ItemSheet9.Find(routeLockName);
                DbManager.RegionSaveData regionSaveData = Db.Api.GetRegionSaveData();
                lockType = (LockType)dsLockInfo.GetIntValue5();
                switch (lockType)
                {
                    case LockType.Auto:
                        break;

                    case LockType.ManagementKey:
                        {
                            managementKeyList = new List<ManagementKey>();
                            for (int n = 0; n < dsLockInfo.CountIntValues(); n++)
                            {
                                string str = dsLockInfo.GetTextValues1(n);
                                // Reading stops at the first empty key name and later columns are
                                // not read. value stays 0 if no item in the save matches the key's
                                // item number.
                                if (str.Length <= 0)
                                {
                                    break;
                                }
                                ManagementKey key = new ManagementKey();
                                key.managementKeyName = str;
                                key.integerArg = dsLockInfo.GetIntValues2(n);

                                StringRecordSheet.StringRecord dsItem = StringRecordSheet.Find(key.managementKeyName);
                                DbManager.ItemInfo[] item = Ixrelin.Db.Api.GetRegionSaveData().itemList;
                                foreach( var rec in item)
                                {
                                    if( rec.itemId == dsItem.GetIntValue())
                                    {
                                        key.value = (int)rec.itemCount;
                                        break;
                                    }
                                }
                                managementKeyList.Add(key);
                            }
                        }
                        break;
                    case LockType.Condition:
                    case LockType.ImageCondition:
                        {
                            conditionList = new List<Condition>();
                            for (int n = 0; n < dsLockInfo.CountIntValues(); n++)
                            {
                                int conNum = dsLockInfo.GetIntValue(n);
                                if (conNum <= 0)
                                {
                                    break;
                                }
                                Condition cond = new Condition();
                                cond.conditionType = (Condition.ConditionType)conNum;
                                cond.stringArg0 = dsLockInfo.GetTextValues1(n);
                                cond.stringArg1 = dsLockInfo.GetTextValues2(n);
                                cond.integerArg = dsLockInfo.GetIntValues2(n);

                                // ClearGadget counts the cleared gadgets across the current
                                // region's whole gadget list. Item reads the owned count, as for
                                // management keys. GlobalCounter reads the counter named by the
                                // counter record's quantity. The kill-count types read the
                                // per-condition total saved for this route lock, indexed by
                                // IntValue2 and by the column n.
                                if (cond.conditionType == Condition.ConditionType.ClearGadget)
                                {
                                    cond.value = 0;
                                    RecordSheet16.SheetRecord dsRegionRaute = RecordSheet16.Find(Ixrelin.Db.Api.GetRegionName());
                                    for (int regionGadNum = 0; regionGadNum < dsRegionRaute.CountSecondaryValues(); regionGadNum++)
                                    {
                                        DbManager.StatePoolSaveData gadState = Ixrelin.Field.Api.GetStatePoolSaveData(dsRegionRaute.GetSecondaryValueAt(regionGadNum));
                                        if (gadState != null && gadState.IsClear())
                                        {
                                            cond.value++;
                                        }
                                    }
                                }
                                else if (cond.conditionType == Condition.ConditionType.Item)
                                {
                                    StringRecordSheet.StringRecord dsItem = StringRecordSheet.Find(cond.stringArg1);
                                    DbManager.ItemInfo[] item = Ixrelin.Db.Api.GetRegionSaveData().itemList;
                                    foreach (var rec in item)
                                    {
                                        if (rec.itemId == dsItem.GetIntValue())
                                        {
                                            cond.value = (int)rec.itemCount;
                                            break;
                                        }
                                    }
                                }else if(cond.conditionType == Condition.ConditionType.GlobalCounter)
                                {
                                    ItemSheet8.ItemEntry dsGolbalCounter
                                        = ItemSheet8.Find(cond.stringArg1);
                                    cond.value = (int)Ixrelin.Db.Api.GetGlobalCounter(dsGolbalCounter.GetQuantity().ToString());
                                }
                                else
                                {
                                    cond.value = (int)regionSaveData.routeLockList[dsLockInfo.GetIntValue2()].conditionTotalValue[n];
                                }
                                conditionList.Add(cond);

                            }
                        }
                        break;
                    case LockType.ServiceRelease:
                        {
                            serviceRelease = new ServiceRelease();
                            serviceRelease.integerArg = dsLockInfo.GetIntValues2(0);
                        }
                        break;
                    case LockType.EntryRegion:
                        {
                            entryRegion = new EntryRegion();
                            // Drops the first 11 characters of the text and parses the rest as an
                            // integer. int.Parse throws if what remains is not a plain number.
                            entryRegion.integerArg = int.Parse(dsLockInfo.GetTextValues1(0).Remove(0, 11));
                        }
                        break;
                    case LockType.ClearRegion:
                        {
                            clearRegion = new ClearRegion();
                            clearRegion.integerArg = int.Parse(dsLockInfo.GetTextValues1(0).Remove(0, 11));
                        }
                        break;
                    case LockType.ServiceReleaseAuto:
                        {
                            serviceReleaseAuto = new ServiceReleaseAuto();
                            serviceReleaseAuto.integerArg = dsLockInfo.GetIntValues2(0);
                        }
                        break;
                }
            }

            // ルートロックが開放されたかどうかを返します
            public bool IsUnlock()
            {
                // ManagementKey and Condition locks are open only when every entry's value is at
                // least its integerArg, so an empty list counts as open, and a value of 3 against
                // an integerArg of 5 keeps the lock closed. The service release types compare
                // their version with the managed version. EntryRegion checks the region named
                // Region plus four digits, so 7 gives Region0007. ClearRegion checks by number.
                // Auto and Stop always report locked.
                bool isUnlock = false;

                switch (lockType)
                {
                    case LockType.ManagementKey:
                        isUnlock = true;
                        foreach (ManagementKey key in managementKeyList)
                        {
                            if (key.integerArg > key.value)
                            {
                                isUnlock = false;
                                break;
                            }
                        }
                        break;

                    case LockType.Condition:
                    case LockType.ImageCondition:
                        isUnlock = true;
                        foreach (Condition cond in conditionList)
                        {
                            if (cond.integerArg > cond.value)
                            {
                                isUnlock = false;
                                break;
                            }
                        }
                        break;
                    case LockType.ServiceRelease:
                        if (serviceRelease.integerArg <= DbManager.Instance._managed_version)
                        {
                            isUnlock = true;
                        }
                        break;
                    case LockType.EntryRegion:
                        if (Ixrelin.Db.Api.IsEnableRegion("Region" + entryRegion.integerArg.ToString("D4")))
                        {
                            isUnlock = true;
                        }
                        break;
                    case LockType.ClearRegion:
                        if (Ixrelin.Db.Api.IsClearRegion(clearRegion.integerArg))
                        {
                            isUnlock = true;
                        }
                        break;
            case LockType.ServiceReleaseAuto:
             if (serviceReleaseAuto.integerArg <= DbManager.Instance._managed_version)
                        {
                            isUnlock = true;
                        }
                        break;


                    case LockType.Auto:
                    case LockType.Stop:
                        break;
                    // Any other type value logs an error and reports locked.
                    default:
                        Ixrelin.Debug.Api.ConsoleLogError("未対応");
                        break;
                }

                return isUnlock;
            }
            public bool IsLock()
            {
                return !IsUnlock();
            }

            // IsLockがグローバルカウンダイスチェックが可能か
            public bool IsGlobalCounter()
            {
                // True only for Condition or ImageCondition locks that hold at least one
                // GlobalCounter condition. Every other type returns false without reading any
                // list.
                bool bGlobal = false;
                switch(lockType)
                {
                case LockType.Condition:
                case LockType.ImageCondition:
                    foreach (Condition cond in conditionList)
                    {
                        if(cond.IsGlobalCounter())
                        {
                            bGlobal = true;
                            break;
                        }
                    }
                    break;
                default:
                    break;
                }
                return bGlobal;
            }
        }

        /// <summary>
        /// Read by casting the region record's numeric column, so the member order must match the
        /// sheet. CoopBattle drives IsCoop, and Challenge zeroes stamina and blocks continuing.
        /// </summary>
        public enum RegionType
        {
            Normal, //通常
            Bonus,  //高難度,
            Tower,  //戦争用エリア
            Special,//特殊環境エリア
            Hunt,	//討伐指令
            Challenge,//連続討伐,
            Daily,  //デイリーエリア,
            CoopBattle  //協力バトル,
        }
    }
}
