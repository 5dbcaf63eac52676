/*
 * Loads, shows and later removes the crowd NPC character specs that go with a move action, acting
 * as a background loader for the zone action sequence executor. The executor's calls only set a
 * starting step or flags. Update, given the elapsed time, walks the Step machine: load the specs,
 * wait with the NPCs faded in, fade them out, remove their actors, unload the specs. Active starts
 * the move timer on the normal unload path. Deactive stops region sounds and switches to the late
 * path, where End skips the fade and IsUnloaded answers true at once.
 */
namespace Ixrelin.Field
{
    using System;
    using System.Collections.Generic;
    using Ixrelin;
    using Ixrelin.App;
    using Ixrelin.Common;
    using Ixrelin.DataSheet;
    using Ixrelin.Db;
    using Ixrelin.Loader;
    using Ixrelin.Zone;
    using UnityEngine;

    public class NpcManager : BackgroundLoader
    {
        /// <summary>
        /// This is the action whose gadget record supplies the spec list. Load sets it and the End
        /// step clears it.
        /// </summary>
        private ActionInfo _loadAction;
        private StatSheet3.StatRecord elemSituation;
        private List<NpcInfo> npcs;
        private float[] motionRatio;
        private float loopValue;
        private NpcInfo info;
        private float currentValue;
        /// <summary>
        /// Chooses between the fade-out path that Unload starts and the direct removal path that
        /// End starts.
        /// </summary>
        private UnloadMode _unloadMode;
        /// <summary>
        /// Counts down in Update. The action camera and resource checks wait for it to reach zero
        /// unless the action is skipped.
        /// </summary>
        private PreciseTime _timer;
        private Step _step;
        /// <summary>
        /// Names of the app actors to fade and remove. The list is new for each load and null once
        /// the End step has run.
        /// </summary>
        private List<string> npcActorList;
        /// <summary>
        /// Only the most recent request's task id is kept, so both wait steps poll that single
        /// task.
        /// </summary>
        private uint _taskid;
        /// <summary>
        /// Makes sure the fade-in is issued only once per load.
        /// </summary>
        private bool _fadeIn;
        /// <summary>
        /// Region sound handles by key. Deactive copies each one's elapsed playback time into
        /// m_regionSePlayBackTime before stopping it.
        /// </summary>
        private Dictionary<string, int> m_regionSeList = new Dictionary<string, int>();
        private Dictionary<string, int> m_regionSePlayBackTime = new Dictionary<string, int>();

        public NpcManager()
        {
            ZoneActionSequenceExecutor.Instance.AddBackgourdLoader(ActionInfo.Type.Sequence_Move, this);
        }
        
        /// <summary>
        /// Sorts markers by ascending length. Lengths 3 and 7 give -1, so the shorter one comes
        /// first, and markers left at the default length of 10000 sort after shorter ones.
        /// </summary>
        private static int CompareByNpcPopMarker(NpcPopMarker a, NpcPopMarker b)
        {
            if (a.length == b.length)
            {
                return 0;
            }
            return ((a.length - b.length) > 0f) ? 1 : -1;
        }
        
        public override void Load(int actionIndex)
        {
            // Load only picks the starting step; the specs are requested on the next Update.
            this._step = Step.LoadResource;
            this._loadAction = ZoneActionSequenceExecutor.Instance.GetAction(actionIndex);
        }

        public override bool IsLoaded(int actionIndex)
        {
            // True once the spec tasks are done or there was nothing to load. The step stays at
            // EndRequestWait until Unload or End moves it on.
            return (this._step == Step.EndRequestWait);
        }

        public static PreciseTime GetMoveTimer()
        {
            // Both lookups pass 3 as their default, and a banish battle reads its own setting
            // instead.
            float residentFloat = Api.GetResidentFloat("MoveTime", 3f);
            if (MainLoop.IsBanishBattle())
            {
                residentFloat = Api.GetResidentFloat("MoveTimeIgnoreBattle", 3f);
            }
            return new PreciseTime(residentFloat);
        }

        /// <summary>
        /// The move becomes active: the move timer that IsEndActionCamera waits for starts, and
        /// unloading goes back to the normal fade-out path until Deactive asks for a late unload.
        /// </summary>
        public override void Active(int actionIndex)
        {
            this._unloadMode = UnloadMode.NormalUnload;
            this._timer = GetMoveTimer();
        }

        public override void Deactive(int actionIndex)
        {
            // Clearing first keeps only the times recorded by this call. Each sound's elapsed time
            // is read before StopSound, so it reflects where playback stood.
            this.m_regionSePlayBackTime.Clear();
            foreach (string key in this.m_regionSeList.Keys)
            {
                int element = this.m_regionSeList[key];
                int elapsedPlayBackTime = Ixrelin.Sound.Api.GetElapsedPlayBackTime(element);
                this.m_regionSePlayBackTime[key] = elapsedPlayBackTime;
                Ixrelin.Sound.Api.StopSound(element, 500);
            }
            this.m_regionSeList.Clear();
            // From here on, Unload no longer starts a fade, End removes the actors directly, and
            // IsUnloaded answers true.
            this._unloadMode = UnloadMode.LateUnload;
        }

        public override void Unload(int actionIndex)
        {
            // Acts only while waiting at EndRequestWait on the normal path; in any other step the
            // call does nothing.
            if (((this._unloadMode == UnloadMode.NormalUnload) && (this._step == Step.EndRequestWait)) && true)
            {
                this._step = Step.FadeOut;
            }
        }

        public override void End(int actionIndex)
        {
            // The late path goes straight to RemoveActor with no fade, and only from
            // EndRequestWait.
            if (((this._unloadMode == UnloadMode.LateUnload) && (this._step == Step.EndRequestWait)) && true)
            {
                this._step = Step.RemoveActor;
            }
        }

        public override bool IsUnloaded(int actionIndex)
        {
            if (this._unloadMode == UnloadMode.NormalUnload)
            {
                // On the normal path, unloading counts as finished only after the End step has
                // reset the machine to None.
                return (this._step == Step.None);
            }
            return true;
        }

        public override bool IsEndActionCamera(int actionIndex)
        {
            if (this._unloadMode == UnloadMode.NormalUnload)
            {
                // The normal path also needs the load to have reached EndRequestWait. The late
                // path waits on the timer alone, and a skipped action ends the wait early.
                if (this._step < Step.EndRequestWait)
                {
                    return false;
                }
                return ((this._timer.Get() <= 0L) || FieldManager.Instance.currentActionSkip);
            }
            return ((this._timer.Get() <= 0L) || FieldManager.Instance.currentActionSkip);
        }
        
        public override bool IsEndResource(int actionIndex)
        {
            // Uses the same rule as IsEndActionCamera.
            if (this._unloadMode == UnloadMode.NormalUnload)
            {
                if (this._step < Step.EndRequestWait)
                {
                    return false;
                }
                return ((this._timer.Get() <= 0L) || FieldManager.Instance.currentActionSkip);
            }
            return ((this._timer.Get() <= 0L) || FieldManager.Instance.currentActionSkip);
        }
        
        public override bool IsUnloadable(int actionIndex, string resourceName)
        {
            return true;
        }

        public override bool IsRequestNext(int actionIndex)
        {
            // Relies on Step's declaration order: every step from EndRequestWait on, the unload
            // steps included, counts as ready.
            return (this._step >= Step.EndRequestWait);
        }

        public void Update(PreciseTime delta)
        {
            // The timer is only reduced while positive, so it can end a little below zero. Every
            // check treats <= 0 as expired.
            if (this._timer.Get() > 0L)
            {
                this._timer -= delta;
            }
            switch (this._step)
            {
                case Step.None:
                    return;

                case Step.LoadResource:
                {
                    // Each load resets the fade-in flag and the actor list, so names from the
                    // previous load are not carried over.
                    this._fadeIn = false;
                    this.npcActorList = new List<string>();
                    string[] specList = this.GetSpecList(this._loadAction);
                    // An empty list (banish battle, no crowd, ecology mode or missing item) skips
                    // loading and goes straight to waiting.
                    if (specList.Length <= 0)
                    {
                        this._step = Step.EndRequestWait;
                    }
                    else
                    {
                        foreach (string str in specList)
                        {
                            // Each spec is requested, but _taskid ends up holding only the last
                            // request's id.
                            this._taskid = Ixrelin.Loader.Api.LoadCharaSpec(str);
                        }
                        this._step = Step.LoadResourceWait;
                    }
                    return;
                }
                case Step.LoadResourceWait:
                    // Moves on once the task system no longer lists the kept id.
                    if (!Ixrelin.App.Api.IsExistTaskId(this._taskid))
                    {
                        this._step = Step.EndRequestWait;
                    }
                    return;

                case Step.EndRequestWait:
                    // Fade-in waits until every listed actor can be found. It then raises each
                    // actor's Application alpha layer to 1 with a duration of PreciseTime(1f).
                    // With an empty list nothing fades.
                    if (!this._fadeIn && (this.npcActorList.Count > 0))
                    {
                        bool flag = true;
                        foreach (string str2 in this.npcActorList)
                        {
                            if (Ixrelin.App.Api.FindAppActor(str2) == null)
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (flag)
                        {
                            this._fadeIn = true;
                            foreach (string str3 in this.npcActorList)
                            {
                                // The first actor of each app actor is cast to FieldNpcActor to
                                // reach its Character.
                                Character chara = (Ixrelin.App.Api.FindAppActor(str3).actors[0] as FieldNpcActor).Chara;
                                chara.alphaContainer.SetBlendAlpha(AlphaContainer.AlphaLayer.Application, 1f, new PreciseTime(1f));
                            }
                        }
                    }
                    return;

                case Step.FadeOut:
                    // Starts fading every listed actor toward 0 in a single pass, then waits in
                    // FadeOutWait.
                    foreach (string str4 in this.npcActorList)
                    {
                        Character character2 = (Ixrelin.App.Api.FindAppActor(str4).actors[0] as FieldNpcActor).Chara;
                        character2.alphaContainer.SetBlendAlpha(AlphaContainer.AlphaLayer.Application, 0f, new PreciseTime(1f));
                    }
                    this._step = Step.FadeOutWait;
                    return;

                case Step.FadeOutWait:
                    {
                        bool flag2 = true;
                        foreach (string str5 in this.npcActorList)
                        {
                            Character character3 = (Ixrelin.App.Api.FindAppActor(str5).actors[0] as FieldNpcActor).Chara;
                            float currentAlpha = character3.alphaContainer.GetCurrentAlpha();
                            // An actor counts as faded out once its alpha is below
                            // AlphaBlender.s_alphaDiff. Any actor still at or above it keeps the
                            // whole group waiting.
                            if (currentAlpha >= AlphaContainer.AlphaBlender.s_alphaDiff)
                            {
                                flag2 = false;
                                break;
                            }
                        }
                        if (flag2)
                        {
                            this._step = Step.RemoveActor;
                        }
                        break;
                    }

                case Step.RemoveActor:
                    foreach (string str6 in this.npcActorList)
                    {
                        // Each removal is queued as a command with the app actor manager's removal
                        // callback. RemoveActorWait then polls until no listed name has a game
                        // object.
                        GameInstanceManager.RemoveInstanceArg arg = new GameInstanceManager.RemoveInstanceArg();
                        arg.callback = AppManager._i.appActorManager.delegateRemoveActor;
                        arg.callbacktag = null;
                        Ixrelin.App.Api.RemoveCharaInstanceCommand(str6, arg);
                    }
                    this._step = Step.RemoveActorWait;
                    return;

                case Step.RemoveActorWait:
                    {
                        bool flag3 = true;
                        foreach (string str7 in this.npcActorList)
                        {
                            if (Ixrelin.App.Api.FindChrGameObject(str7) != null)
                            {
                                flag3 = false;
                                break;
                            }
                        }
                        if (flag3)
                        {
                            this._step = Step.UnloadResource;
                        }
                        break;
                    }

                case Step.UnloadResource:
                {
                    // The spec list is rebuilt from the current save data and action, not kept
                    // from the load step. An empty list goes straight to End.
                    string[] strArray2 = this.GetSpecList(this._loadAction);
                    if (strArray2.Length <= 0)
                    {
                        this._step = Step.End;
                    }
                    else
                    {
                        foreach (string str8 in strArray2)
                        {
                            this._taskid = Ixrelin.Loader.Api.UnLoadCharaSpec(str8);
                        }
                        this._step = Step.UnloadResourceWait;
                    }
                    return;
                }
                case Step.UnloadResourceWait:
                    if (!Ixrelin.App.Api.IsExistTaskId(this._taskid))
                    {
                        this._step = Step.End;
                    }
                    return;

                case Step.End:
                    // Clearing the action and list and returning to None completes the cycle for
                    // IsUnloaded and readies the loader for the next Load.
                    this._loadAction = null;
                    this.npcActorList = null;
                    this._step = Step.None;
                    return;
            }
        }

        /// <summary>
        /// Returns the gadget record's eight crowd-count getters in the order the region's crowd
        /// index selects.
        /// </summary>
        private static Func<int>[] _GetCrowNpcCounts( RecordSheet10.DataRecord elemGadget )
		{
			Func<int>[] presetList =
			{
				elemGadget.GetScore0,
				elemGadget.GetScore1,
				elemGadget.GetScore2,
				elemGadget.GetScore3,
				elemGadget.GetScore4,
				elemGadget.GetScore5,
				elemGadget.GetScore6,
				elemGadget.GetScore7
			};
			
			return presetList;
		}

        /// <summary>
        /// Returns the character specs to load: the label and tag of the item picked by the
        /// region's crowd index, with empty and duplicate values skipped. For example, label "x"
        /// and tag "x" give one entry, while an empty label with tag "y" gives only "y".
        /// </summary>
        public string[] GetSpecList(ActionInfo action)
        {
            if (MainLoop.IsBanishBattle())
            {
                return new string[0];
            }
            DbManager.RegionSaveData regionSaveData = Ixrelin.Db.Api.GetRegionSaveData();
            RecordSheet10.DataRecord elemGadget = RecordSheet10.Find( action.Gadget );

            Func<int>[] funcArray2 = _GetCrowNpcCounts( elemGadget );
            
			Func<string>[] funcArray = new Func<string>[] {
				elemGadget.GetCode0,
				elemGadget.GetCode1,
				elemGadget.GetCode2,
				elemGadget.GetCode3,
				elemGadget.GetCode4,
				elemGadget.GetCode5,
				elemGadget.GetCode6,
				elemGadget.GetCode7
			};
            // crowdIndex must be 0 to 7 to index these eight-entry arrays. A crowd count of zero,
            // or ecology mode, means no NPCs.
            if ((funcArray2[(int)regionSaveData.crowdIndex]() == 0) || Ixrelin.Db.Api.IsEcology())
            {
                return new string[0];
            }
            ItemSheet11.ItemRecord itemRecord = ItemSheet11.Find(funcArray[(int)regionSaveData.crowdIndex]());
            if (itemRecord == null)
            {
                return new string[0];
            }
            List<string> list = new List<string>();
            Func<string>[] funcArray3 = new Func<string>[] { new Func<string>(itemRecord.GetLabel), new Func<string>(itemRecord.GetTag) };
            foreach (Func<string> func in funcArray3)
            {
                string item = func();
                if ((item.Length > 0) && !list.Contains(item))
                {
                    list.Add(item);
                }
            }
            return list.ToArray();
        }

        public Step GetStep()
        {
            return this._step;
        }

        public class NpcPopMarker
        {
            public NpcManager.NpcPopMarker.RouteType type;
            public Vector3 routeStartPos;
            public Vector3 routeEndPos;
            public bool walk;
            public bool run;
            public int routeIndex = -1;
            public List<int> talkIndexs = new List<int>();
            public List<int> idleIndexs = new List<int>();
            public float length = 10000f;

            /// <summary>
            /// Packs the movement flags into the hundreds: walk adds 100, run 200, both 300. For
            /// example, routeIndex 5 with only run set gives 205.
            /// </summary>
            public int PropertyRouteIndex
            {
                get
                {
                    if (this.walk)
                    {
                        if (this.run)
                        {
                            return (this.routeIndex + 300);
                        }
                        return (this.routeIndex + 100);
                    }
                    if (this.run)
                    {
                        return (this.routeIndex + 200);
                    }
                    return this.routeIndex;
                }
            }
            
            /// <summary>
            /// Turns that encoding back into a name: 205 gives "Run5", 305 gives "WalkRun5", and 5
            /// gives "5". The round trip holds only for route indices 0 to 99.
            /// </summary>
            public static string GetNpcRouteName(int propertyRouteIndex)
            {
                if (propertyRouteIndex >= 300)
                {
                    return ("WalkRun" + (propertyRouteIndex % 100).ToString());
                }
                if (propertyRouteIndex >= 200)
                {
                    return ("Run" + (propertyRouteIndex % 100).ToString());
                }
                if (propertyRouteIndex >= 100)
                {
                    return ("Walk" + (propertyRouteIndex % 100).ToString());
                }
                return (propertyRouteIndex % 100).ToString();
            }

            public enum RouteType
            {
                Route,
                Talk,
                Idle
            }
        }

        public class NpcInfo
        {
            public NpcManager.MotionType type;
            public float[] ratio;
            public float greetRatio;

            public NpcInfo()
            {
                // One ratio per MotionType value before max, all starting at 0.
                this.ratio = new float[4];
                for (int i = 0; i < 4; i++)
                {
                    this.ratio[i] = 0f;
                }
            }
        }

        public enum MotionType
        {
            walk,
            run,
            idle,
            talk,
            max
        }

        /// <summary>
        /// The order is significant: the checks above compare steps with &lt; and &gt;=, so any new
        /// step must be placed with that in mind.
        /// </summary>
        public enum Step
        {
            None,
            LoadResource,
            LoadResourceWait,
            EndRequestWait,
            FadeOut,
            FadeOutWait,
            RemoveActor,
            RemoveActorWait,
            UnloadResource,
            UnloadResourceWait,
            End
        }

        private enum UnloadMode
        {
            NormalUnload,
            LateUnload
        }
    }
}
