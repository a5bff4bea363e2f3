/*
 * Plays a battle presentation as a per-frame state machine over an ordered list of events. Each
 * event either builds a TimelinePlayer from a timeline prefab, whose TrackPlayers animate scene
 * objects through their SegmentPlayers, or wraps a BattleTask in a ProgrammableTimelinePlayer.
 * Update calls whatever updateState points to. The sequence step advances the current player,
 * hands unfinished players to postTimelinePlayers so they keep running, and moves to the next
 * event when the current event's time ends or a skip is requested. Nothing plays until
 * setEventList has supplied events and setReady has been called. After the last event the state
 * chain fades out, builds the result screen, fades back in and stops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleFlowManager : MonoBehaviour
{
    /// <summary>
    /// BattleTask that loads an asset through AsyncAssetLoader and, when it arrives, places an
    /// inactive copy named GiganticRaidBossBG under BattleGrandParent. createPrefabs queues it for
    /// clip names that have no timeline prefab and start with that prefix. It finishes when the
    /// load callback fires or after 6 seconds, whichever comes first.
    /// </summary>
    public class LoadFromFileServerTask : BattleTask
    {

        private string fileName;
        private BattleFlowManager parent;

        /// <summary>
        /// Seconds accumulated from Time.deltaTime since the task began executing; used only for
        /// the 6-second timeout.
        /// </summary>
        private float t = 0f;
        /// <summary>
        /// Set by the load callback whether or not the load succeeded.
        /// </summary>
        private bool bLoad;

        public LoadFromFileServerTask(string fileName)
            : base("LoadFromFileServerTask")
        {
            this.fileName = fileName;
        }

        protected override void initialize()
        {
            // Looked up once before the load starts and captured by the callback. If it is
            // missing, the copy is still created but stays at the scene root and active.
            GameObject battleGrandParent = GameObject.Find("BattleGrandParent");
            // The second argument is the length of the eff_GiganticRaidBoss prefix, which every
            // file name that createPrefabs routes here begins with.
            string substr = AssetPathConverter.convertUnity3dUrl(fileName, "eff_GiganticRaidBoss".Length);
            ServiceLocator<AsyncAssetLoader>.Instance.loadObject(substr, fileName, "vsBattleAssets", loadedAsset =>
            {
                // Set first so that a failed or non-GameObject load still ends the task on the
                // next innerExecute instead of waiting out the timeout.
                this.bLoad = true;
                if (loadedAsset != null)
                {
                    GameObject newObj = loadedAsset as GameObject;
                    if (newObj != null)
                    {
                        GameObject dupObj = GameObject.Instantiate(newObj) as GameObject;
                        dupObj.name = "GiganticRaidBossBG";
                        if (battleGrandParent != null)
                        {
                            dupObj.transform.parent = battleGrandParent.transform;
                            // The copy is deactivated only in the branch where it was parented.
                            dupObj.SetActiveRecursively(false);
                        }
                    }
                }
                else
                {
                    Debug.Log("failed to load Object...");
                }
            });
        }

        protected override bool innerExecute()
        {
            t += Time.deltaTime;
            // Example: at 30 fps each frame adds about 0.033, so without a callback the task
            // returns true on roughly the 180th frame.
            if (t >= 6.0f || this.bLoad) return true;


            return false;

        }
    }

    /// <summary>
    /// Each step of the manager's state chain is one of these methods. A step runs once per Update
    /// and moves the chain forward by assigning the next step: updateStateSequence, fadeOut,
    /// fadeOutWait, wakeupResult, fadeIn, fadeInWait, result.
    /// </summary>
    private delegate void UpdateState();
    private UpdateState updateState;

    public bool useInnerFlow;
    /// <summary>
    /// Makes the first eligible updateStateSequence call build the player for event 0 through
    /// sequenceChange(0).
    /// </summary>
    private bool bFirstUpdate = true;

    /// <summary>
    /// Players that keep running outside the current event: unfinished main players, sub-timelines
    /// from clipNames, and task players. Each one is terminated and removed once it has both ended
    /// and finished its event time.
    /// </summary>
    private List<TimelinePlayer> postTimelinePlayers = new List<TimelinePlayer>();

    /// <summary>
    /// Placeholder until sequenceChange replaces it, which happens before the sequence step first
    /// updates it.
    /// </summary>
    private TimelinePlayer curTimelinePlayer = new TimelinePlayer();
    /// <summary>
    /// Index into eventList of the current event; reaching eventList.Count ends the sequence.
    /// </summary>
    private int count;

    private List<BattleFlowList.Clips> eventList = new List<BattleFlowList.Clips>();

    /// <summary>
    /// Debug lines shown by OnGUI when env.dumpEvents is set.
    /// </summary>
    private List<string> outputEvents = new List<string>();

    /// <summary>
    /// Set by skipSequence and consumed by updateStateSequence on its next transition.
    /// </summary>
    private bool bRequestSkip;
    private bool bReady;

    /// <summary>
    /// Category id passed to BattleDebug; static so the nested player classes can use it too.
    /// </summary>
    private static int debugID_g = 1;

    /// <summary>
    /// segment animation player
    /// </summary>
    protected class SegmentPlayer
    {
        /// <summary>
        /// A state returns true when it switched to another state this frame, which makes update
        /// run the new state at once in the same frame.
        /// </summary>
        private delegate bool State(float dt);
        private State state;

        private GameObject obj;
        private AnimationClip clip;

        /// <summary>
        /// Seconds still to wait before starting the clip and after it stops; both are counted down
        /// in place.
        /// </summary>
        public float remainStartOffset;
        public float remainEndOffset;

        private bool bEnd = false;

        /// <summary>
        /// A null object marks the segment ended immediately, so update returns true without ever
        /// running a state.
        /// </summary>
        public SegmentPlayer(GameObject obj, BattleEventTimeline.ClipUnit clipUnit)
        {
            this.obj = obj;
            this.clip = clipUnit.animationClip;  // can be null, in this case, still enter wait phase
            this.remainStartOffset = clipUnit.startOffsetTime;
            this.remainEndOffset = clipUnit.endOffsetTime;

            this.state = preStart;

            if (obj == null)
                this.bEnd = true;
        }

        /// <summary>
        /// Recurses once per state transition within a frame, through preStart, start, wait and
        /// afterAnim, so the chain goes at most four calls deep. Each call re-reads Time.deltaTime,
        /// so one frame's delta can be taken off both remainStartOffset and remainEndOffset when
        /// wait finishes at once.
        /// </summary>
        public bool update()
        {
            if (!bEnd && state(Time.deltaTime))
            {
                update();
            }
            return bEnd;
        }

        /// <summary>
        /// Example: with a 0.1 offset and a dt of 0.05, the offset reaches zero on the second frame
        /// and start runs in that same frame.
        /// </summary>
        private bool preStart(float dt)
        {
            this.remainStartOffset -= dt;

            if (remainStartOffset <= 0f)
            {
                this.state = start;
                return true;
            }
            else
            {
                BattleDebug.Log("preStart yet(" + remainStartOffset.ToString() + ")", BattleFlowManager.debugID_g);
                return false;
            }
        }

        private bool start(float dt)
        {
            // Adds an Animation component when none exists so the Play and isPlaying calls have a
            // target. A freshly added component holds no clips, so GetClip then returns null and
            // the warning path runs.
            if (obj.animation == null)
            {
                obj.AddComponent<Animation>();
            }

            if (clip != null)
            {
                // Plays by name only when the object's Animation already contains a clip with that
                // name; the timeline's clip reference itself is never added to the component.
                AnimationClip cp = obj.animation.GetClip(clip.name);

                if (cp == null)
                {
                    BattleDebug.LogWarning("Failed to play [" + clip.name + "] in " + obj.name, debugID_g);
                }
                else
                {
                    obj.animation.Play(clip.name);
                    BattleDebug.Log("Start Segment Animation: " + obj.name + " <- " + clip.name, debugID_g);
                }
            }

            // Moves to wait even when nothing was played. With a null or missing clip, wait ends
            // on its first check because nothing is playing.
            this.state = wait;

            return true;
        }

        private bool wait(float dt)
        {

            // The segment counts as finished when the object's Animation component has nothing
            // playing, whichever clip that is.
            if (obj != null && !obj.animation.isPlaying)
            {
                BattleDebug.Log("Finish Segment Animation: " + obj.name + " // " + (clip == null ? String.Empty : clip.name), debugID_g);
                this.state = afterAnim;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts down the end offset, then marks the segment ended so TrackPlayer can move to the
        /// next segment.
        /// </summary>
        private bool afterAnim(float dt)
        {
            this.remainEndOffset -= dt;

            if (remainEndOffset <= 0f)
            {
                this.bEnd = true;
                BattleDebug.Log("End Segment Animation: " + obj.name, debugID_g);
                return true;
            }
            return false;
        }
    }


    /// <summary>
    /// Track player, manage SegmentPlayer
    /// </summary>
    private class TrackPlayer
    {
        /// <summary>
        /// Returns true only once the track has ended. preStart always returns false; startUpdate
        /// returns true after the last segment ends.
        /// </summary>
        private delegate bool State();
        State state;

        /// <summary>
        /// Played strictly in list order; curSegmentId indexes the segment now playing.
        /// </summary>
        List<SegmentPlayer> segments = new List<SegmentPlayer>();
        private int curSegmentId;

        private bool bEnd = true;
        private bool bActive;
        private bool bDestroy;
        private bool bSyncParentDestroy;

        private GameObject myObj;
        private int id;

        private float startOffsetTime;
       
        /// <summary>
        /// Sets the object's active state immediately from isActive. createNewTimelinePlayer passes
        /// true for this only when the whole timeline has no start offset.
        /// </summary>
        public TrackPlayer(int id, GameObject obj, List<BattleEventTimeline.ClipUnit> clips, bool isDestory, bool isActive, bool isSyncParentDestroy)
        {
            this.id = id;
            if (obj == null)
            {
                BattleDebug.LogWarning("obj is null in track.", debugID_g);
                this.bEnd = true;
            }

            this.myObj = obj;
            this.myObj.SetActiveRecursively(isActive);

            this.bDestroy = isDestory;

            this.bSyncParentDestroy = isSyncParentDestroy;

            bool bExistAnim = false;
            for (int i = 0; i < clips.Count; i++)
            {

                // Clips with no animation and a zero start offset are dropped. A clip with a null
                // animation but a positive start offset is kept, so it acts as a pure delay
                // followed by its end offset.
                if (clips[i].animationClip == null && clips[i].startOffsetTime == 0f)
                {
                    continue;
                }

                segments.Add(new SegmentPlayer(obj, clips[i]));
                bExistAnim = true;
            }

            this.bEnd = false;

            if (!bExistAnim)
            {
                BattleDebug.LogWarning("AnimaionClip is not contained in TimelinePlayer.", debugID_g);
            }
            else
            {
                if (segments.Count > 0)
                {
                    BattleDebug.Log(segments.Count.ToString() + " clips in track " + id.ToString(), debugID_g);
                }
            }

            state = startUpdate;

        }

        /// <summary>
        /// A positive offset swaps the initial state to preStart and hides the object until the
        /// offset elapses. Zero or a negative offset leaves startUpdate as the first state.
        /// </summary>
        public void setStartOffsetTime(float offsetTime)
        {
            startOffsetTime = offsetTime;
            if (startOffsetTime > 0)
            {
                this.state = preStart;
                if (myObj != null)
                {
                    myObj.SetActiveRecursively(false);
                }
            }
        }

        /// <summary>
        /// Called by TimelinePlayer once its own start offset has elapsed. Activation is skipped
        /// for tracks that have their own start offset, because preStart shows those objects later;
        /// deactivation always applies.
        /// </summary>
        public void setActive(bool isActive)
        {
            bActive = isActive;
            if (isActive)
            {
                if (myObj != null && startOffsetTime == 0f)
                {
                    myObj.SetActiveRecursively(isActive);
                }
            }
            else
            {
                if(myObj != null)
                {
                    myObj.SetActiveRecursively(isActive);
                }
            }
        }

        public bool update()
        {
            if (bEnd)
                return true;


            return state();

        }

        /// <summary>
        /// Counts down only after the owning timeline has activated the track. It always returns
        /// false, so the track cannot end in this state, and startUpdate first runs on the
        /// following frame.
        /// </summary>
        private bool preStart()
        {

            if (bActive)
            {
                startOffsetTime -= Time.deltaTime;
                if (startOffsetTime <= 0f)
                {
                    if (myObj != null)
                    {
                        myObj.SetActiveRecursively(true);
                    }
                    state = startUpdate;
                }
            }
            return false;
        }

        /// <summary>
        /// An empty segment list ends the track on its first call: curSegmentId becomes 1, which is
        /// &gt;= 0. When a segment ends, the next one is started in the same frame through update.
        /// Example: with two segments, the frame in which segment 0 finishes also runs segment 1's
        /// first update.
        /// </summary>
        private bool startUpdate()
        {

            if (segments.Count == 0 || segments[curSegmentId].update())
            {
                curSegmentId++;
                if (curSegmentId >= segments.Count)
                {
                    bEnd = true;
                    return bEnd;
                }
                else
                {
                    return update();
                }
            }


            return false;
        }

        public int getId()
        {
            return id;
        }

        /// <summary>
        /// Destroys the object only for tracks flagged destroy. It is reached through
        /// TimelinePlayer.terminate for the tracks collected in removeTracks.
        /// </summary>
        public void terminate()
        {
            if (myObj != null && bDestroy)
            {
                BattleDebug.Log("******* " + myObj.name + " is destroyed. *******");
                Destroy(myObj);
            }

        }

        public bool isDestory()
        {
            return bDestroy;
        }

        public bool isSyncParentDestroy()
        {
            return bSyncParentDestroy;
        }

        /// <summary>
        /// Destroys the object only for tracks set to follow the destruction of their parent
        /// timeline.
        /// </summary>
        public void notifyDestroy()
        {
            if (bSyncParentDestroy)
            {
                if (myObj != null)
                {
                    Destroy(myObj);
                }
            }
        }
    }

    /// <summary>
    /// Timeline player which is defined by timeline configuration and called from BattleEventEnvironment and SequenceParser
    /// </summary>
    private class TimelinePlayer
    {
        protected float startOffsetTime = 0f;
        /// <summary>
        /// Used only after setEventTime. When enabled, the event's time ends when this countdown
        /// reaches zero, regardless of tracks that are still running.
        /// </summary>
        protected float timelineInterval = 0f;
        protected bool useTimelineInterval = false;

        protected bool bActive = false;
        protected bool bEnd = false;
        /// <summary>
        /// Tells updateStateSequence it may move on to the next event. bEnd, by contrast, means
        /// every track has finished.
        /// </summary>
        protected bool bEventTimeEnd = false;
        protected List<TrackPlayer> tracks = new List<TrackPlayer>();

        /// <summary>
        /// Finished tracks flagged destroy, kept until terminate destroys their objects.
        /// </summary>
        protected List<TrackPlayer> removeTracks = new List<TrackPlayer>();
        /// <summary>
        /// Still holds sync-destroy tracks after they leave tracks, so notifyTrackDestroy can reach
        /// them even once they have finished.
        /// </summary>
        protected List<TrackPlayer> syncDestroyTracks = new List<TrackPlayer>();

        protected string name = String.Empty;

        /// <summary>
        /// Sub-timelines created from the event's clipNames; terminate notifies them so their
        /// sync-destroy objects are removed.
        /// </summary>
        protected List<TimelinePlayer> childrenTimeLines = new List<TimelinePlayer>();

        public TimelinePlayer()
        {
        }

        public void addTrack(TrackPlayer track)
        {
            tracks.Add(track);
            if (track.isSyncParentDestroy())
            {
                syncDestroyTracks.Add(track);
            }
        }

        public void setName(string name)
        {
            this.name = name;
        }

        public string getName()
        {
            return name;
        }

        public void setEventTime(float interval)
        {
            this.useTimelineInterval = true;
            this.timelineInterval = interval;
        }

        public void setStartOffsetTime(float offset)
        {
            this.startOffsetTime = offset;
        }

        public void addChildTimeline(TimelinePlayer child)
        {
            childrenTimeLines.Add(child);
        }

        /// <summary>
        /// update timeline.
        /// returns TimelinePlayer is end or not.
        /// </summary>
        /// <returns></returns>
        public virtual bool update()
        {

            // Before activation, counts down startOffsetTime and returns bEnd, which is still
            // false. On the frame the offset reaches zero, all tracks are activated and updated in
            // that same frame.
            if (!bActive)
            {
                this.startOffsetTime -= Time.deltaTime;
                if (this.startOffsetTime <= 0f)
                {
                    bActive = true;
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        tracks[i].setActive(true);
                    }
                }
                else
                {
                    return bEnd;
                }
            }

            // Counts only from the activation frame onward.
            timelineInterval -= Time.deltaTime;

            // The index advances only when a track stays; a finished track is removed, so the next
            // track shifts into index i.
            for (int i = 0; i < tracks.Count; )
            {
                if (tracks[i].update())
                {
                    if (tracks[i].isDestory())
                    {
                        removeTracks.Add(tracks[i]);
                    }
                    else
                    {
                        BattleDebug.Log("track " + tracks[i].getId() + " is removed.", debugID_g);
                    }
                    // Tracks not flagged destroy are simply dropped, and their objects remain in
                    // the scene.
                    tracks.Remove(tracks[i]);
                }
                else
                {
                    i++;
                }
            }
            // Example: with an interval of 2.0 and tracks lasting 3 seconds, event time ends after
            // 2 seconds, so the flow moves on while this player finishes as a post player. Without
            // an interval, both flags flip together once the last track ends.
            if (bActive)
            {
                // if there is settings of timeline interval, count up it for event change..
                if (useTimelineInterval)
                {
                    if (timelineInterval <= 0f)
                    {
                        this.bEventTimeEnd = true;
                    }
                    if (tracks.Count == 0)
                    {
                        bEnd = true;
                    }
                }
                else
                {
                    if (tracks.Count == 0)
                    {
                        bEnd = true;
                        this.bEventTimeEnd = true;
                    }
                }
            }

            return bEnd;
        }

        public bool isFinishEventTime()
        {
            return this.bEventTimeEnd;
        }

        public bool isEnd()
        {
            return this.bEnd;
        }

        /// <summary>
        /// Destroys the objects of finished destroy-flagged tracks, then asks each child timeline
        /// to destroy the objects of its sync-destroy tracks.
        /// </summary>
        public virtual void terminate()
        {
            foreach (TrackPlayer t in removeTracks)
            {
                t.terminate();
            }

            // end class connection each other
            foreach (TimelinePlayer t in this.childrenTimeLines)
            {
                t.notifyTrackDestroy();
            }

        }

        /// <summary>
        /// Walks both the still-running tracks and the sync list, so a sync-destroy track that
        /// already finished is still reached.
        /// </summary>
        protected void notifyTrackDestroy()
        {
            foreach (TrackPlayer t in tracks)
            {
                t.notifyDestroy();
            }
            foreach (TrackPlayer t in syncDestroyTracks)
            {
                t.notifyDestroy();
            }
        }
    }


    /// <summary>
    /// control PG task in each event
    /// </summary>
    private class ProgrammableTimelinePlayer : TimelinePlayer
    {
        /// <summary>
        /// Wraps one BattleTask and has no tracks of its own.
        /// </summary>
        private BattleTask task;
        private bool bTaskEnd;

        public ProgrammableTimelinePlayer(BattleTask task)
            : base()
        {
            this.task = task;
        }

        /// <summary>
        /// After the start offset, runs the task once per frame until it returns true. Without an
        /// interval, task completion ends both the player and its event time. With an interval,
        /// only the interval's expiry ends them, and a task that finished earlier is no longer
        /// called.
        /// </summary>
        override public bool update()
        {
            if (!bActive)
            {
                this.startOffsetTime -= Time.deltaTime;
                if (this.startOffsetTime <= 0f)
                {
                    bActive = true;
                }
                else
                {
                    return bEnd;
                }
            }

            if (!bTaskEnd)
            {
                bTaskEnd = task.update();
                if (!useTimelineInterval)
                {
                    this.bEnd = bEventTimeEnd = bTaskEnd;
                }
            }

            timelineInterval -= Time.deltaTime;

            if (useTimelineInterval && timelineInterval <= 0f)
            {
                this.bEventTimeEnd = true;
                bEnd = true;
            }

            return bEnd;
        }

        /// <summary>
        /// Intentionally empty, so no track objects or child timelines are touched when this player
        /// is removed.
        /// </summary>
        override public void terminate()
        {
        }
    }




    /// <summary>
    /// Task that moves an object's local y from its starting value by ofs_Y in 10% steps, one step
    /// per execution. Example: with ofs_Y 20, the object reaches +20 after ten calls and the task
    /// returns true. Progress is counted per call, not per second.
    /// </summary>
    class PosMove : BattleTask
    {
        float ofs_Y;
        float init_Y;
        GameObject obj;
        float cur;
        float unit = 0.1f;

        public PosMove(GameObject obj, float ofs_Y)
            : base("PosMove")
        {
            this.obj = obj;
            this.ofs_Y = ofs_Y;

            if (obj)
            {
                init_Y = obj.transform.localPosition.y;
            }
        }
        protected override bool innerExecute()
        {
            cur += unit;
            if (cur >= 1f)
            {
                cur = 1f;
            }

            // A null or destroyed object ends the task at once.
            if (obj == null)
            {
                return true;
            }

            Vector3 newPos = obj.transform.localPosition;
            newPos.y = init_Y + cur * ofs_Y;
            obj.transform.localPosition = newPos;

            if (cur >= 1)
            {
                return true;
            }
            else
            { 
                return false;
            }
            
        }
    }

    //-----------------

    private GameObject grandParent;
    /// <summary>
    /// Parent for timeline roots whose prefab name carries the &lt;BG&gt; head. Everything else
    /// goes under grandParent, which wakeupResult destroys.
    /// </summary>
    private GameObject bgParent;
    private BattleEnvironment env;

    /// <summary>
    /// When dumping is enabled, lists outputEvents newest first in a fixed on-screen box.
    /// </summary>
    void OnGUI()
    {
        if (env != null && env.dumpEvents)
        {
            string eventDump = string.Empty;
            for (int i = outputEvents.Count-1; i >= 0; i--)
            {
                eventDump += outputEvents[i] + "\n";
            }
            GUI.TextArea(new Rect(600, 60, 300, 500), eventDump);
        }
    }
    // Use this for initialization
    void Start()
    {
        // Creates the two hierarchy roots. LoadFromFileServerTask looks up BattleGrandParent by
        // this name.
        updateState = updateStateSequence;
        grandParent = new GameObject("BattleGrandParent");
        bgParent = new GameObject("BattleBGParent");

        env = ObjFinder<BattleEnvironment>.FindComponent("BattleEnvironment");

        // prefabManager may already be set if createPrefabs ran before Start.
        if (prefabManager == null)
        {
            this.prefabManager = env.gameObject.GetComponent<BattlePrefabManager>();
            if (prefabManager == null)
            {
                BattleDebug.LogWarning("can not find BattleEnvironment or BattlePrefabManager component in Hierarchy.", debugID_g);
            }
        }
    }

    private BattlePrefabManager prefabManager;
    private bool isPendingSequence(string sequenceName)
    {
        // True only for the exact name __Pending__.
        return sequenceName == "__Pending__";
    }

    // Update is called once per frame
    void Update()
    {
        updateState();
    }

    /// <summary>
    /// Does nothing until the event list is non-empty and setReady has been called. Post players
    /// are advanced and pruned before the current player, so a player handed to the post list this
    /// frame is next advanced by that loop on the following frame.
    /// </summary>
    void updateStateSequence()
    {
        if (eventList.Count == 0)
        {
            return;
        }
        
        if (!bReady)
        {
            return;
        }

        if (bFirstUpdate)
        {
            BattleDebug.drawLog("Flow update start");
            sequenceChange(0);
            bFirstUpdate = false;
        }

        for (int i = 0; i < postTimelinePlayers.Count; )
        {
            // Both conditions are required, so a player whose tracks have finished but whose
            // interval is still running keeps being updated until the interval runs out.
            if (postTimelinePlayers[i].update() && postTimelinePlayers[i].isFinishEventTime())
            {
                BattleDebug.Log("Remove timeline [" + postTimelinePlayers[i].getName() + "]", 1);
                postTimelinePlayers[i].terminate();
                postTimelinePlayers.Remove(postTimelinePlayers[i]);
            }
            else
            {
                i++;
            }
        }

        // Keeps the current player from running once every event has been consumed.
        if (count >= eventList.Count)
        {
            // when post timeline players are all finished.
            return;
        }

        curTimelinePlayer.update();
        // A skip request forces the move to the next event even if event time remains.
        if (curTimelinePlayer.isFinishEventTime() || bRequestSkip)
        {
            bRequestSkip = false;
            // An unfinished player moves to the post list so its tracks keep playing; a finished
            // one is terminated at once.
            if (!curTimelinePlayer.isEnd())
            {
                postTimelinePlayers.Add(curTimelinePlayer);
            }
            else
            {
                curTimelinePlayer.terminate();
            }

            count++;
            if (count >= eventList.Count)
            {
                BattleDebug.Log("All Sequences ware finished in FlowManager.", 1);
                // Leaving the last event goes straight to fade-out, without waiting for the post
                // players.
                updateState = fadeOut;
                return;
            }
            sequenceChange(count);
            if (count < eventList.Count)
            {
                BattleDebug.Log(count + " / " + eventList.Count + "  [" + eventList[count].callName + "]", 1);
            }

            bRequestSkip = false;
        }
    }

    void fadeOut()
    {
        // Starts the environment fade once, then hands over to a step that polls until it
        // completes.
        env.setFade(1f, 3.0f);
        updateState = fadeOutWait;
    }

    void fadeOutWait()
    {
        if (env.isFading() == false)
        {
            updateState = wakeupResult;
        }
    }

    void wakeupResult()
    {
        // Looks the environment up again by name and retries each frame until it is found.
        BattleEnvironment env = ObjFinder<BattleEnvironment>.FindComponent("BattleEnvironment");

        if (env == null)
            return;

        float ofs_Y = 0f;

        // The gauges are copied with Instantiate and no parent, so the copies sit at the scene
        // root and survive grandParent's destruction below. ofs_Y is 0 here, so their positions
        // are unchanged.
        Transform gauge_L = grandParent.transform.FindChild("btl_Gauge_L_001");
        if (gauge_L != null)
        {
            GameObject gaugeCopy = (GameObject)Instantiate(gauge_L.gameObject);
            Vector3 pos = gaugeCopy.transform.localPosition;
            pos.y -= ofs_Y;
            gaugeCopy.transform.localPosition = pos;
        }

        Transform gauge_R = grandParent.transform.FindChild("btl_Gauge_R_001");
        if (gauge_R != null)
        {
            GameObject gaugeCopy = (GameObject)Instantiate(gauge_R.gameObject);
            Vector3 pos = gaugeCopy.transform.localPosition;
            pos.y -= ofs_Y;
            gaugeCopy.transform.localPosition = pos;
        }

        GameObject obj_back = GameObject.Find("btl_Back_HiddenPower(Clone)");
        if (null != obj_back)
        {
            GameObject.Destroy(obj_back);
        }

        GameObject.Destroy(grandParent);

        // The result screen is instantiated only after the battle hierarchy is gone. fadeIn then
        // reveals it.
        GameObject resultPrefab = SceneResources.load<GameObject>("BattleResultPrefab");
        GameObject.Instantiate(resultPrefab);
        updateState = fadeIn;
    }

    void fadeIn()
    {
        env.setFade(0, 3.0f);
        updateState = fadeInWait;
    }

    void fadeInWait()
    {
        if (env.isFading() == false)
        {
            updateState = result;
        }
    }

    /// <summary>
    /// Final state of the chain; it does nothing from here on.
    /// </summary>
    void result()
    {
    }

    //------ 以下 TrackPlayBack track対応の為のコード ------

    /// <summary>
    /// split prefab name and head which tells BG or other effects
    /// </summary>
    /// <param name="src"></param>
    /// <param name="head"></param>
    /// <returns></returns>
    private string pickUpPrefabName(string src, out string head)
    {
        // Example: "<BG>bg_01" yields head "<BG>" and returns "bg_01". Replace removes every
        // occurrence of the head, not only the leading one.
        head = String.Empty;

        if (src.StartsWith("<BG>"))
        {
            head = "<BG>";
        }

        return head == String.Empty ? src : src.Replace(head, String.Empty);
    }

    /// <summary>
    /// instanciate a prefab and pick up BattleEventTimeline component from it.
    /// </summary>
    /// <param name="prefabName"></param>
    /// <returns></returns>
    private BattleEventTimeline loadEventTimeline(string prefabName)
    {
        string head;
        prefabName = pickUpPrefabName(prefabName, out head);

        // Strips any head again, so callers may pass a name with or without one. Returns null when
        // the prefab cannot be loaded; GetComponent also yields null when the component is absent.
        GameObject timelinePrefab = BattleResourceLoader.loadPrefab(prefabName);
        
        if (timelinePrefab == null)
        {
            Debug.LogWarning("can't find timeline prefub... [" + prefabName + "]");
            return null;
        }

        BattleDebug.Log("create timeline prefub: " + prefabName + " (eventOrder = " + count + ")", debugID_g);

        return timelinePrefab.GetComponent<BattleEventTimeline>();
    }

    /// <summary>
    /// Raises objects whose names fall into the listed prefix families: by 45 units in the Low
    /// layout and by 20 otherwise.
    /// </summary>
    void patchPosition(GameObject gm, string prefabName)
    {
        bool bMove;

        if (prefabName.StartsWith("btl_Param_Busho"))
        {
            bMove = true;
        }else if(prefabName.StartsWith("btl_Param_Pleyer")){
            bMove = true;
        }else if(prefabName.StartsWith("eff_Num_")){
            bMove = true;
        }else if(prefabName.StartsWith("btl_Param_Change_Num_")){
            bMove = true;
        }else{
            bMove = false;
        }

        if (bMove)
        {
            int moveNum;

            switch (ServiceLocator<Configs>.Instance.Layout)
            {
                case Configs.LayoutType.Low:
                    moveNum = 45;
                    break;
                default:
                    moveNum = 20;
                    break;
            }
            
            Vector3 p = gm.transform.localPosition;
            gm.transform.localPosition = new Vector3(p.x, p.y + moveNum, p.z);
        }
    }

    void patchScale(GameObject gm, string prefabName)
    {
        if (prefabName.StartsWith("btl_Fade_00"))
        {
            // Stretches the fade object vertically by 16/9, about 1.778.
            gm.transform.localScale = new Vector3(1.0f, 16.0f / 9.0f, 1.0f);
        }
    }


    /// <summary>
    /// Instanciate timelineprefab and make a new timeline player control it.
    /// </summary>
    /// <param name="prefubName"></param>
    /// <returns></returns>
    private bool createNewTimelinePlayer(string prefubName, TimelinePlayer newPlayer)
    {
        // make a root object on GameObject.
        GameObject parentInHierarchy = this.grandParent;

        // The head is read here to choose the hierarchy parent before loadEventTimeline strips it
        // again.
        string head;
        prefubName = pickUpPrefabName(prefubName, out head);

        if (head == "<BG>")
        {
            parentInHierarchy = this.bgParent;
        }

        BattleEventTimeline te = loadEventTimeline(prefubName);
        if (te == null)
        {
            // if this prefub has no timeline event...
            BattleDebug.LogWarning(prefubName + " is found, but has no timeline", debugID_g);
            return false;
        }
        
        // for debugging.
        if (this.env.dumpEvents)
        {
            // Adds one copy of the prefab name per track in the timeline.
            foreach (BattleEventTimeline.Track track in te.tracks)
            {
                this.outputEvents.Add(prefubName);
            }
        }

        newPlayer.setName(prefubName);
        newPlayer.setStartOffsetTime(te.startOffsetTime);
        if (te.useEventInterval)
        {
            newPlayer.setEventTime(te.eventInterval);
        }

        List<BattleEventTimeline.Track> tracks = te.getTrackList();
        int count = 0;
        // Counts every track for log messages, including tracks that are skipped.
        int trackNum = -1;

        // Track objects are shown at construction only when the timeline has no start offset;
        // otherwise they stay hidden until TimelinePlayer.update activates them.
        bool bActiveImmediately = te.startOffsetTime == 0f;

        BattleDebug.Log(tracks.Count.ToString() + " tracks included.", debugID_g);

        foreach (BattleEventTimeline.Track track in tracks)
        {
            trackNum++;

            if (track.root == null)
            {
                BattleDebug.Log("no root model found in timeline trank element " + trackNum.ToString() + ".", debugID_g);
                continue;
            }

            if (track.model == null)
            {
                BattleDebug.Log("no model found in timeline trank element " + trackNum.ToString() + ".", debugID_g);
                continue;
            }

            BattleDebug.Log("include root " + track.root.name + " and model " + track.model.name + " in timeline.", debugID_g);
            // An active object with the root's name is reused. forceInstanciate makes a new
            // instance even when one exists.
            GameObject rootObject = GameObject.Find(track.root.name);
            
            if (null == rootObject || track.forceInstanciate)
            {
                BattleDebug.Log("not found root model [" + track.root.name + "] in hierarchy..., try instanciation.", debugID_g);
                rootObject = prefabManager.instance(track.root.name, track.pos, Quaternion.identity);

                if (rootObject == null)
                {
                    BattleDebug.LogWarning("failed to instanciate " + track.root.name, debugID_g);
                    continue;
                }

                // Position and scale patches are applied only to newly instantiated roots, not to
                // reused ones.
                patchPosition(rootObject, track.root.name);
                patchScale(rootObject, track.root.name);
            }

            BattleDebug.Log("success to get timeline from " + prefubName + ".", debugID_g);
            // Reused roots are reparented too, which moves them under this timeline's hierarchy
            // parent.
            rootObject.transform.parent = parentInHierarchy.transform;

            // The model is looked up under the root. A model whose name equals the root's name
            // resolves to the root itself.
            Transform modelTransform = rootObject.transform.FindChild(track.model.name);
            if (modelTransform == null)
            {
                if (track.model.name == track.root.name)
                {
                    modelTransform = rootObject.transform;
                }
                else
                {
                    BattleDebug.LogWarning("failed to find child GameObject [" + track.model.name + "] in root model " + track.root.name, debugID_g);
                    continue;
                }
            }

            // Ids come from count, which increments only for tracks actually created. Skipped
            // tracks therefore leave no gaps in the ids, although trackNum does advance.
            TrackPlayer player = new TrackPlayer(count, modelTransform.gameObject,track.clips, track.destroy, bActiveImmediately, track.syncParentDestroy);
            player.setStartOffsetTime(track.startOffsetTime);
            newPlayer.addTrack(player);
            BattleDebug.Log("create track " + count + " [" + modelTransform.gameObject.name + "]", debugID_g);
            count++;
        }
        // Returns true even when no track was created; only a missing prefab or missing component
        // returns false.
        return true;
    }
    /// <summary>
    /// Preloads the root prefab of each track whose root is not already in the scene. Nothing is
    /// instantiated here.
    /// </summary>
    private void createPrefabsInTimeline(BattleEventTimeline timeline)
    {
        if (timeline == null)
        {
            return;
        }

        List<BattleEventTimeline.Track> tracks = timeline.getTrackList();

        int trackNum = -1;
        foreach (BattleEventTimeline.Track track in tracks)
        {
            trackNum++;

            if (track.root == null)
            {
                BattleDebug.LogWarning("no root model found in timeline trank element " + trackNum.ToString() + ".", debugID_g);
                continue;
            }

            if (track.model == null)
            {
                BattleDebug.LogWarning("no model found in timeline trank element " + trackNum.ToString() + ".", debugID_g);
                continue;
            }

            BattleDebug.Log("in creation prefab, detected root model " + track.root.name + "and model " + track.model.name + " in timeline.", debugID_g);
            GameObject rootObject = GameObject.Find(track.root.name);

            if (null == rootObject)
            {

                this.prefabManager.loadPrefab(track.root.name);
            }
        }
    }

    /// <summary>
    /// Walks eventList, so it must run after setEventList; it does nothing when useOldVersion0 is
    /// set. Clip names that have no timeline prefab and use the eff_GiganticRaidBoss prefix are
    /// appended to the caller's task list as loader tasks.
    /// </summary>
    public void createPrefabs(List<BattleTask> tasks)
    {
        if (BattleDebug.useOldVersion0)
            return;

        if (this.prefabManager == null)
        {
            GameObject parentInHierarchy = GameObject.Find("BattleEnvironment");
            this.prefabManager = parentInHierarchy.GetComponent<BattlePrefabManager>();
        }

        BattleDebug.Log("start criating timeline prefabs.", debugID_g);
        
        foreach (BattleFlowList.Clips eventName in eventList)
        {
            // --------
            // call name
            string callName = eventName.callName;
            BattleEventTimeline timeline = loadEventTimeline(callName);
            if (timeline != null)
            {
                createPrefabsInTimeline(timeline);
            }

            // --------
            // cliip names
            foreach (string clipName in eventName.clipNames)
            {
                BattleEventTimeline clipTimeline = loadEventTimeline(clipName);
                if (clipTimeline != null)
                {
                    createPrefabsInTimeline(clipTimeline);
                }
                else if (clipName.StartsWith("eff_GiganticRaidBoss"))
                {
                    tasks.Add(new LoadFromFileServerTask(clipName));
                }
            }

        }
    }

    /// <summary>
    /// call this function when sequence is changed
    /// </summary>
    /// <param name="count"></param>
    public void sequenceChange(int count)
    {
        // callName must have at least two characters for the check below. Names beginning with two
        // underscores are programmable events: their mainTask becomes the current player, no
        // timeline is loaded, and clipNames are ignored.
        string callName = eventList[count].callName;

        if (eventList[count].callName[0] == '_' && eventList[count].callName[1] == '_')
        {
            BattleDebug.drawLog("PG Event [" + eventList[count].callName + "]",0.5f);

            // Without a mainTask, curTimelinePlayer is left as it was.
            if (eventList[count].mainTask != null)
            {
                ProgrammableTimelinePlayer pg = new ProgrammableTimelinePlayer(eventList[count].mainTask);
                this.curTimelinePlayer = pg;
            }
        }
        else
        {
            // ---- start main timeline of eventList[count].callName

            this.curTimelinePlayer = new TimelinePlayer();
            // The return value is ignored, so a missing prefab leaves a player with no tracks.
            // That player activates on its first update because its offset is 0, finds no tracks
            // and ends at once, so the flow moves on in that frame.
            createNewTimelinePlayer(callName, curTimelinePlayer);

            BattleDebug.drawLog("Event [" + eventList[count].callName + "]",0.05f);

            // ---- start sub timeline of eventList[count].clipNames[]
            foreach (string clipName in eventList[count].clipNames)
            {
                TimelinePlayer player = new TimelinePlayer();
                // The child is linked before creation is attempted, so it is notified on terminate
                // even if its prefab failed to load.
                curTimelinePlayer.addChildTimeline(player);
                if (createNewTimelinePlayer(clipName, player))
                {
                    // Only sub-timelines that were created successfully are run.
                    postTimelinePlayers.Add(player);
                }
            }

            if (this.env.dumpEvents)
            {
                this.outputEvents.Add("\n");
            }
        }

        // programmable tasks
        foreach (BattleTask task in eventList[count].taskEvents)
        {
            ProgrammableTimelinePlayer pg = new ProgrammableTimelinePlayer(task);
            postTimelinePlayers.Add(pg);
        }
    }

    public void setEventList(List<BattleFlowList.Clips> eventList)
    {
        // Stores the caller's list itself rather than a copy.
        this.eventList = eventList;
    }

    public void setEventList(List<string> eventList)
    {
        this.eventList = new List<BattleFlowList.Clips>();
        foreach (string e in eventList)
        {
            // Each string becomes both the call name and the single clip name, so each event's
            // prefab plays as the main timeline and again as a sub-timeline.
            BattleFlowList.Clips clip = new BattleFlowList.Clips(e, new string[]{e});
            this.eventList.Add(clip);
        }
    }

    /// <summary>
    /// Makes skipToResult take effect only once.
    /// </summary>
    private bool bSkipResult;

    /// <summary>
    /// When this function is called , sequence will be skipped to next sequence.
    /// </summary>
    public void skipSequence()
    {
        // Acted on the next time updateStateSequence reaches the current player.
        bRequestSkip = true;
    }

    public void setReady()
    {
        // Until this is called, updateStateSequence returns without doing anything.
        this.bReady = true;
    }

    /// <summary>
    /// Jumps to the first event whose callName matches and builds its player at once. The previous
    /// current player is replaced without being terminated or moved to the post list. Returns
    /// false, with nothing changed, when there is no match.
    /// </summary>
    public bool skipTo(string clipName)
    {
        for (int i = 0; i < eventList.Count; i++)
        {
            BattleFlowList.Clips clip = eventList[i];
            if (clip.callName == clipName)
            {
                count = i;
                sequenceChange(count);
                return true;
            }
        }
        return false;
    }

    public void skipToResult()
    {
        // Jumps straight to fade-out from whatever state is current; later calls have no effect.
        if (!bSkipResult)
        {
            updateState = fadeOut;
            bSkipResult = true;
        }

    }

}
