/*
 * Runs a lap-based road race along the track's main path. LoadData reads the intro, outro and
 * result states from scene data. Initialize then places the start and finish lines, settles the
 * driving direction, and loads the player, the opponents and the grid. Each added driver gets a
 * RacerInformation entry, whose previous and current main-path distances are refreshed on every
 * in-race fixed update. InRaceCallback turns those distances into line crossings, laps, respawns
 * and finishes, and UpdateRanking orders the racers still running by total progress. Completing
 * the last lap, running out of time or losing all player health queues an outro state and
 * completes the race; OnRaceEnded then queues the result state.
 */
namespace sydaro.event_ {
    using cynovik;
    using cynovik.app;
    using cynovik.componentsold;
    using cynovik.m3g;
    using cynovik.serialization;
    using sydaro.car;
    using sydaro.debug;
    using sydaro.driveractions;
    using sydaro.event_.description;
    using sydaro.event_.state;
    using sydaro.gamedata;
    using sydaro.multiplayer;
    using sydaro.powerups;
    using sydaro.track;
    using System;
    using System.Collections.Generic;
    using Object = cynovik.serialization.Object;
    using Array = System.Array;

    /// <summary>
    /// Main-path distances here run from 0 up to m_MainPathTotalSize and wrap on looped tracks;
    /// when m_Reversed is set, racing progress means decreasing distance.
    /// </summary>
    public class RoadRaceComponent : RaceComponent {
        /// <summary>
        /// Per-racer progress record. It is a struct, so GetInfoForDriver returns a copy, and every
        /// change is made through m_RacerDescriptions[i] or a ref parameter.
        /// </summary>
        public struct RacerInformation {
            public RaycastDriver m_RaycastDriver;
            public CarDescriptionComponent m_CarDescription;
            public Actor m_Actor;
            /// <summary>
            /// Distance at the previous in-race tick. Together with m_CurrentMainPathDistance it
            /// forms the segment that CheckRacerCrossedLine and DriverGoingWrongWay test.
            /// </summary>
            public float m_PreviousMainPathDistance;
            public float m_CurrentMainPathDistance;
            /// <summary>
            /// Finish-line crossings still to be absorbed: RacerCrossedFinishLine decrements this
            /// instead of counting a lap. InRaceCallback only ever assigns 0 or 1. m_LapCount minus
            /// this value is the effective lap used for progress and flares.
            /// </summary>
            public int m_BackwardsCrossings;
            /// <summary>
            /// Zero-based place. UpdateRanking refreshes it for running racers, RacerCompletedLap
            /// fixes it when the racer finishes, and the result code casts it to Rating.
            /// </summary>
            public int m_CalculatedRanking;
            public int m_LapCount;
            /// <summary>
            /// Incremented once for each lap on which IsFirstToLap held for this racer.
            /// </summary>
            public int m_FirstInLap;
            /// <summary>
            /// True once the racer is past the start line in the race direction; until then,
            /// progress counts as a negative distance behind the start.
            /// </summary>
            public bool m_InitialCrossing;
            /// <summary>
            /// Cleared when the required laps are done; finished racers are skipped by ranking and
            /// by the distance queries.
            /// </summary>
            public bool m_InRace;
            /// <summary>
            /// Set only during one InRaceCallback, for a forward finish-line crossing, and cleared
            /// again by the loop that orders finishers.
            /// </summary>
            public bool m_MarkedCrossedLine;
            /// <summary>
            /// Scratch flag for the selection passes in UpdateRanking.
            /// </summary>
            public bool m_MarkedNeedsRanking;
            public StartPositionComponent m_StartPosition;
            public TrackPositionComponent m_TrackPosition;
            public CarCrashManager m_CrashManager;
        }

        protected CinematicStateComponent m_WinOutroState;
        protected CinematicStateComponent m_LoseOutroState;

        /// <summary>
        /// Always a placeholder ResultStateComponent, created in LoadData and queued by
        /// OnRaceEnded.
        /// </summary>
        protected RaceStateComponent m_ResultState;

        protected float m_TargetDistance;//the distance away from the finish line that it should say '1KM to go' or similar

        /// <summary>
        /// One entry per driver passed to OnDriverAdded, in the order they were added;
        /// LoadStartPositions maps grid slots onto these indices.
        /// </summary>
        private RacerInformation[] m_RacerDescriptions = new RacerInformation[0];

        private CrossableLine m_StartLinePosition;

        private CrossableLine m_FinishLinePosition;

        /// <summary>
        /// Limit for the race timer, in seconds.
        /// </summary>
        private float m_MaxRaceTimeSecs;
        private int m_LapsRequired;
        /// <summary>
        /// Number of racers finished so far. It is also the next finishing place and the base added
        /// to the ranks of racers still running.
        /// </summary>
        private int m_RacersFinished;
        /// <summary>
        /// Start and end line positions mapped onto the main path. When the two are equal, a lap is
        /// the whole track length.
        /// </summary>
        private float m_StartMainPathDistance;
        private float m_EndMainPathDistance;

        /// <summary>
        /// End distance of the main path. It serves as the full lap length and as the amount added
        /// when unwrapping positions across the seam.
        /// </summary>
        private float m_MainPathTotalSize;

        /// <summary>
        /// Restarted whenever the in-race state begins; the time limit uses GetRaceTimer instead.
        /// </summary>
        private TimerComponent m_Timer;
        /// <summary>
        /// Seconds left until UpdateRanking is forced to run; set to 0.4 after each refresh.
        /// </summary>
        private float m_RankingChangedCountdown;
        /// <summary>
        /// While above zero, the next in-race tick seeds each racer's distances instead of testing
        /// crossings. It is set to 1 at race start, after the intro and on reset, and decremented
        /// once per tick.
        /// </summary>
        private int m_FirstFrame;
        private float m_StartingPlayerHealth;
        /// <summary>
        /// The local driver's remaining lap distance from the previous tick, kept to detect the
        /// moment it drops to m_TargetDistance.
        /// </summary>
        private float m_RemainingDistance;
        private bool m_Reversed;
        private TrackFixedPositionComponent m_StartLine;
        private TrackFixedPositionComponent m_FinishLine;
        private CinematicStateComponent m_RacerCrashOutroState;

        private Actor m_FinishLineActor;
        private Actor m_LapLineActor;


        private enum FlareType {
            FLARETYPE_NONE = 0,
            FLARETYPE_CHECKPOINT,
            FLARETYPE_FINISH,
            FLARETYPE_COUNT
        };

        /// <summary>
        /// Tracks which of m_FinishLineActor and m_LapLineActor is currently enabled.
        /// </summary>
        private FlareType m_FlareCurrentlyVisible;

        /// <summary>
        /// Registers the component under RaceComponent so that scene data can create and
        /// deserialize it by name.
        /// </summary>
        private static readonly ComponentType result = new ComponentType(
                "RoadRaceComponent", RaceComponent.Type(),
                new ComponentType.CreateCallback(Create),
                new ComponentType.DeserializeCallback(Deserialize));

        public RoadRaceComponent() {
            m_StartLinePosition = null;
            m_Timer = new TimerComponent();
            m_RacersFinished = 0;
            m_TargetDistance = 0;
            m_RankingChangedCountdown = 0;
            m_FirstFrame = 0;
            m_RemainingDistance = 0.0f;
            m_FinishLineActor = null;
            m_LapLineActor = null;
            m_FlareCurrentlyVisible = FlareType.FLARETYPE_NONE;
            // Kept when the race description has no RoadRaceDescriptionComponent.
            m_StartingPlayerHealth = 100.0f;
        }

        public static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return (result);
        }

        public static Component Create() {
            return (Component)new RoadRaceComponent();
        }

        /// <summary>
        /// Returns the live array, not a copy of it.
        /// </summary>
        public virtual RacerInformation[] GetRacerDescriptions() {
            return (m_RacerDescriptions);
        }

        /// <summary>
        /// Returns true here, so the time-limit check in InRaceCallback stays active unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual bool HasTimeLimit() {
            return (true);
        }

        /// <summary>
        /// Any outro or intro state missing from the data is replaced by a placeholder, so the
        /// later state switches always have a target.
        /// </summary>
        public virtual void LoadData(Object object_, ISceneLookup sceneDeserializer) {
            CinematicStateComponent introState = GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("IntroState"), sceneDeserializer, CinematicStateComponent.Type());
            if (introState == null) {
                introState = CreatePlaceholderState<CinematicStateComponent>();
            }
            SetIntroState(introState);
            SetupIntroToShowEventDescription();

            // The in-race state is always a placeholder; Initialize attaches InRaceCallback to it
            // as the per-tick logic.
            RaceStateComponent inRaceState = CreatePlaceholderState<InRaceStateComponent>();
            SetInRaceState(inRaceState);

            m_WinOutroState = GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("PlayerWinOutroState"), sceneDeserializer, CinematicStateComponent.Type());
            if (m_WinOutroState == null) {
                m_WinOutroState = CreatePlaceholderState<CinematicStateComponent>();
                // Placeholder win and lose outros also get an EscapeCarCinematicComponent on the
                // same actor. The crash outro placeholder below gets none.
                CreatePlaceholderState<EscapeCarCinematicComponent>(m_WinOutroState.GetActorUnsafe());
                m_WinOutroState.SetTarget(CinematicTarget.TARGET_RACER);
            }

            m_LoseOutroState = GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("PlayerLoseOutroState"), sceneDeserializer, CinematicStateComponent.Type());
            if (m_LoseOutroState == null) {
                m_LoseOutroState = CreatePlaceholderState<CinematicStateComponent>();
                CreatePlaceholderState<EscapeCarCinematicComponent>(m_LoseOutroState.GetActorUnsafe());
                m_LoseOutroState.SetTarget(CinematicTarget.TARGET_RACER);
            }

            m_RacerCrashOutroState = GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("PlayerCrashOutroState"), sceneDeserializer, CinematicStateComponent.Type());
            if (m_RacerCrashOutroState == null) {
                m_RacerCrashOutroState = CreatePlaceholderState<CinematicStateComponent>();
                m_RacerCrashOutroState.SetTarget(CinematicTarget.TARGET_RACER);
            }

            m_ResultState = CreatePlaceholderState<ResultStateComponent>();

            // Stored in seconds: a value of 3.5 minutes becomes 210.
            m_MaxRaceTimeSecs = 60.0f * object_.GetFloat("MaxRaceTimeMinutes");
        }

        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer) {
            // Base fields are read first, then the road-race states, through the same component
            // instance.
            RaceComponent.Deserialize(component, object_, sceneDeserializer);

            RoadRaceComponent component_ = component as RoadRaceComponent;
            component_.LoadData(object_, sceneDeserializer);
        }

        /// <summary>
        /// The order matters. The line distances must exist before the direction check, and the
        /// direction must be settled before opponent AI controllers and grid offsets are built from
        /// m_Reversed.
        /// </summary>
        public override void Initialize(EventLoaderTask loader) {
            SetRaceDescription(loader.GetRaceDescription());

            // Fills m_StartMainPathDistance, m_EndMainPathDistance and m_MainPathTotalSize, which
            // everything below reads.
            InitialiseStartFinishLine(loader);

            RoadRaceDescriptionComponent raceDescription = loader.GetRaceDescription().GetActor().GetComponent<RoadRaceDescriptionComponent>(RoadRaceDescriptionComponent.Type());
            if (raceDescription != null) {
                m_Reversed = raceDescription.GetTrackReversed();
            }
            else {
                m_Reversed = false;
            }

            m_StartingPlayerHealth = raceDescription != null ? raceDescription.GetPlayerHealth() : m_StartingPlayerHealth;

            // Check that direction override is consistent with the locations of the start line and finish line.
            if (m_StartMainPathDistance != m_EndMainPathDistance) {
                if (m_EndMainPathDistance > m_StartMainPathDistance) {
                    if (m_NfsScene.GetTrackComponent().GetLooped()) {
                        // With length 1000, start 100 and end 900, the forward route is 800 and
                        // the wrapped route is 200, so the flag flips.
                        float distance = m_EndMainPathDistance - m_StartMainPathDistance;
                        float trackLength = m_MainPathTotalSize;
                        float distance2 = trackLength - m_EndMainPathDistance + m_StartMainPathDistance;

                        if (distance2 < distance) {
                            // Well this situation doesn't make much sense, but let's say the designer
                            //   intended driving to be reversed more than they wanted it normal.If it's the other way around,
                            //   we'll assume they know what they want...
                            m_Reversed = !m_Reversed;
                        }
                    }
                    else {
                        // Non-looped paths must be forwards.
                        m_Reversed = false;
                    }
                }
                else {
                    if (m_NfsScene.GetTrackComponent().GetLooped()) {
                        // Here the finish is below the start: distance is the reversed route and
                        // distance2 the forward route around the seam.
                        float distance = m_StartMainPathDistance - m_EndMainPathDistance;
                        float trackLength = m_MainPathTotalSize;
                        float distance2 = trackLength - m_StartMainPathDistance + m_EndMainPathDistance;

                        if (distance < distance2) {
                            m_Reversed = !m_Reversed;
                        }
                    }
                    else {
                        // Non-looped path are forwards - reversed would be backwards.
                        m_Reversed = true;
                    }
                }
            }

            OpponentsComponent opponents = loader.GetRaceDescription().GetActor().GetComponent<OpponentsComponent>(OpponentsComponent.Type());

            // The player is loaded before the opponents because the opponents copy the player's
            // cop status.
            RacerInformation player = LoadPlayerCarDescription(loader);

            bool isPlayerCop = player.m_CarDescription.IsCop();

            List<OpponentsComponent.OpponentDescription> opponentList = opponents.GetOpponentList();
            for (int i = 0; i < opponentList.Count; ++i) {
                LoadOpponentCarDescription(i, loader, opponentList[i], isPlayerCop);
            }

            // Grid slots are assigned to the racer entries created so far, so every car must be
            // loaded first.
            LoadStartPositions(loader);
            InitialiseRaceActions(loader);
            // SetNumLapsRequired already ran inside InitialiseStartFinishLine before these actors
            // existed, which is why it null-checks them.
            CreateFinishLineMesh(loader);
            m_NfsScene.GetEffectsManager().AllocateEffect("/published/particles/explosion.bin", 4);

            // The local driver fills both the racer and the cop role in every cinematic.
            SetupCinematicLocators(GetIntroState(), GetLocalDriver());
            SetupCinematicLocators(m_WinOutroState, GetLocalDriver());
            SetupCinematicLocators(m_LoseOutroState, GetLocalDriver());
            SetupCinematicLocators(m_RacerCrashOutroState, GetLocalDriver());
            m_RacerCrashOutroState.SetOnCompleteCallback(OnOutroComplete);
            GetIntroState().SetOnCompleteCallback(OnIntroComplete);
            m_WinOutroState.SetOnCompleteCallback(OnOutroComplete);
            m_LoseOutroState.SetOnCompleteCallback(OnOutroComplete);
            // InRaceCallback runs as the fixed-update handler of the in-race state; the win, lose
            // and crash outros all return through OnOutroComplete.
            GetInRaceState().SetOnFixedUpdateCallback(new RaceStateComponent.rsc_UpdateCallback(InRaceCallback));
            m_ResultState.SetOnCompleteCallback(OnResultStateComplete);



            base.Initialize(loader);
            // Gives every racer a ranking before the first in-race tick.
            UpdateRanking();
        }

        public virtual bool DriverCompletedRace(Driver driver) {
            return (!GetInfoForDriver(driver).m_InRace);
        }

        /// <summary>
        /// For example, a 500-long lap with 125 covered gives 25. Before the start line, the
        /// covered distance is negative, so the percentage is negative too.
        /// </summary>
        public virtual float GetPercentCompleteForCurrentLap(Driver driver) {
            RacerInformation info = GetInfoForDriver(driver);
            if (!info.m_InRace) {
                return 100.0f;
            }

            float distance = 0, totalDistance = 0;
            GetRemainingDistanceInternal(ref info, out distance, out totalDistance);

            return (100.0f * distance / totalDistance);
        }


        /// <summary>
        /// Despite the name, distance receives the distance covered in the current lap, and
        /// totalDistance receives the lap length. Both are 0 for racers who have left the race.
        /// </summary>
        protected void GetRemainingDistanceInternal(ref RacerInformation info, out float distance, out float totalDistance) {
            if (!info.m_InRace) {
                distance = 0.0f;
                totalDistance = 0.0f;
                return;
            }


            distance = 0;
            // Effective lap: a pending backwards crossing lowers it by one, so a racer still
            // behind the line reads as lap -1.
            int lap = info.m_LapCount - info.m_BackwardsCrossings;
            totalDistance = m_MainPathTotalSize;
            // The lap runs from start to end in the race direction, or the full track when the
            // lines coincide.
            if (m_EndMainPathDistance != m_StartMainPathDistance) {
                totalDistance = SignedDistance(m_EndMainPathDistance,
                        m_StartMainPathDistance);

            }


            // Behind the start: the distance since the start minus a full track, which gives a
            // negative value.
            if (lap == -1 || !info.m_InitialCrossing) {
                distance = SignedDistance(info.m_CurrentMainPathDistance,
                        m_StartMainPathDistance) - m_MainPathTotalSize;
                return;
            }

            // First lap: measured from the start line.
            if (lap == 0) {
                distance = SignedDistance(info.m_CurrentMainPathDistance,
                        m_StartMainPathDistance);
                return;
            }

            // Later laps are measured from the finish line, which also serves as the lap line.
            distance = SignedDistance(info.m_CurrentMainPathDistance,
                    m_EndMainPathDistance);
        }

        public virtual float GetRemainingDistanceForCurrentLap(Driver driver) {
            RacerInformation info = GetInfoForDriver(driver);
            if (!info.m_InRace) {
                return (0.0f);
            }

            float distance = 0, totalDistance = 0;
            GetRemainingDistanceInternal(ref info, out distance, out totalDistance);

            // Lap length minus covered distance; this is what the 1KM message compares with
            // m_TargetDistance.
            return (totalDistance - distance);
        }

        public override bool DriverGoingWrongWay(Driver driver) {
            if (!IsInRace()) {
                return (false);
            }

            RacerInformation info = GetInfoForDriver(driver);
            sydaro.track.TrackCarDirection.CarDirection direction = info.m_RaycastDriver.GetTrackPositionComponent().GetDirection();

            // The smallest of three deltas (raw, plus one track, minus one track) is kept, so
            // crossing the seam is not read as a huge jump. With length 1000, previous 990 and
            // current 5, the candidates are −985, 15 and −1985, so 15 wins and this reads as
            // forward motion.
            float distance = info.m_CurrentMainPathDistance - info.m_PreviousMainPathDistance;
            float otherDistance = info.m_CurrentMainPathDistance + m_MainPathTotalSize - info.m_PreviousMainPathDistance;
            if (Math.Abs(otherDistance) < Math.Abs(distance)) {
                distance = otherDistance;
            }

            otherDistance = info.m_CurrentMainPathDistance - m_MainPathTotalSize - info.m_PreviousMainPathDistance;
            if (Math.Abs(otherDistance) < Math.Abs(distance)) {
                distance = otherDistance;
            }

            // Wrong way means moving toward increasing distance in a reversed race, or toward
            // decreasing distance otherwise, unless the track component already reports the
            // matching direction. A zero delta is never wrong way.
            if (m_Reversed) {
                return (distance > 0
                        && direction != sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD);

            }

            // Moving in negative direction
            return (distance < 0
                    && direction != sydaro.track.TrackCarDirection.CarDirection.DIRECTION_FORWARD);
        }

        protected override void OnStartRace() {
            // Makes the first in-race tick seed distances instead of detecting crossings from
            // stale values.
            m_FirstFrame = 1;
            m_RacersFinished = 0;
            m_RankingChangedCountdown = 0.0f;

            SetNextState(GetIntroState());
            AdvanceState();

            StartSounds();

            if (GetLocalDriver().IsCop()) {
                GetLocalDriver().GetSounds().StartSirenSound();
            }
        }

        public override float GetRacePlayingTime() {
            return GetRaceTimer().GetSeconds();
        }

        protected override void OnStateChanged() {
            // Every entry into an in-race state restarts m_Timer from zero.
            if (GetCurrentState() != null && GetCurrentState().GetType().IsOfType(sydaro.event_.state.InRaceStateComponent.Type())) {
                m_Timer.Enable();
                m_Timer.SetSeconds(0);
            }
        }

        protected override void OnIntroComplete() {
            base.OnIntroComplete();
            SetNextState(GetInRaceState());
            m_Timer.Enable();
            m_Timer.SetSeconds(0);
            // The race timer used by the time limit starts only once the intro ends.
            GetRaceTimer().Enable();
            GetRaceTimer().SetSeconds(0);
            m_FirstFrame = 1;
            AdvanceState();

            // Baseline, so the 1KM message fires only when the remaining distance later drops
            // through the target.
            m_RemainingDistance = GetRemainingDistanceForCurrentLap(GetLocalDriver());
            // The target is 1000 when the kph option is on; otherwise it is MitoKm(1) scaled by
            // 1000.
            if (Application.GetApplication().GetOptions().useKPH.GetValue()) {
                m_TargetDistance = 1000.0f;
            }
            else {
                m_TargetDistance = general.math.MathUtilities.MitoKm(1) * 1000.0f;
            }
        }

        protected override void OnOutroComplete() {
            base.OnOutroComplete();
            AdvanceState();
        }

        protected override void OnResultStateComplete() {
            base.OnResultStateComplete();
            AdvanceState();
        }

        /// <summary>
        /// Tests whether the segment from the previous to the current distance passed lineToCheck.
        /// On a looped track, a move across the seam is first unwrapped by adding the track length.
        /// Motion toward decreasing distance counts as a backwards crossing in a forward race and
        /// as a forward crossing in a reversed one.
        /// </summary>
        protected virtual bool CheckRacerCrossedLine(ref RacerInformation info,
                float lineToCheck, out bool crossedBackwards) {
            float thisTime = info.m_PreviousMainPathDistance;
            float nextTime = info.m_CurrentMainPathDistance;
            crossedBackwards = false;

            // A racer that has not moved crosses nothing.
            if (thisTime == nextTime) {
                return (false);
            }

            float lineDistance = lineToCheck;
            bool reversed = m_Reversed;
            if (m_NfsScene.GetTrackComponent().GetLooped()) {
                // With length 1000, previous 990 and current 10, the backward gap of 980 exceeds
                // the forward gap of 20, so current becomes 1010. A line at 0 becomes 1000, and
                // the second test below reports a forward crossing.
                if (thisTime > nextTime) {
                    if (thisTime - nextTime > nextTime + m_MainPathTotalSize
                            - thisTime) {
                        nextTime += m_MainPathTotalSize;
                        if (lineDistance < thisTime) {
                            lineDistance += m_MainPathTotalSize;
                        }
                    }
                }
                else {
                    // Mirror case: previous 10 and current 990 become 1010 and 990, and a line at
                    // 0 becomes 1000, so the first test below reports a backwards crossing.
                    if (nextTime - thisTime > thisTime + m_MainPathTotalSize
                            - nextTime) {
                        thisTime += m_MainPathTotalSize;
                        if (lineDistance < nextTime) {
                            lineDistance += m_MainPathTotalSize;
                        }
                    }
                }
            }

            crossedBackwards = false;
            // The line lies within (current, previous]: the racer moved toward decreasing distance
            // across it.
            if (lineDistance <= thisTime && lineDistance > nextTime) {
                if (!reversed) {
                    crossedBackwards = true;
                    return (true);
                }

                return (true);
            }

            // The line lies within [previous, current): the racer moved toward increasing distance
            // across it.
            if (lineDistance >= thisTime && lineDistance < nextTime) {
                if (!reversed) {
                    return (true);
                }

                crossedBackwards = true;
                return (true);
            }

            return (false);
        }

        public override int GetRanking(Driver driver) {
            return (GetInfoForDriver(driver).m_CalculatedRanking);
        }

        /// <summary>
        /// In this method, finishLine holds m_StartMainPathDistance and startLine holds
        /// m_EndMainPathDistance. It sets m_InitialCrossing when the racer is less than half a
        /// track past the start line. It returns true when the end line lies between the racer and
        /// the start line, so the next finish-line crossing must be absorbed.
        /// </summary>
        protected virtual bool NeedsInitialCrossing(ref RacerInformation info) {
            float finishLine = m_StartMainPathDistance;
            float startLine = m_EndMainPathDistance;
            float currentPos = info.m_CurrentMainPathDistance;
            if (m_Reversed) {
                // A reversed race progresses toward lower distance, so "past the start" means
                // below it, by less than the wrapped gap.
                if (currentPos > finishLine || finishLine - currentPos > m_MainPathTotalSize
                        - finishLine + currentPos) {
                    info.m_InitialCrossing = false;
                }
                else {
                    info.m_InitialCrossing = true;
                }

                if (finishLine > currentPos
                        && finishLine - currentPos > m_MainPathTotalSize - finishLine + currentPos) {
                    currentPos += m_MainPathTotalSize;
                    if (currentPos > startLine) {
                        startLine += m_MainPathTotalSize;
                    }
                }

                if (startLine <= currentPos && startLine >= finishLine) {
                    return (true);
                }
            }
            else {
                // Not yet past the start when the start is ahead, or when the racer is more than
                // half a track beyond it, which means it is really behind it across the seam.
                if (finishLine > currentPos || currentPos - finishLine > m_MainPathTotalSize
                        - currentPos + finishLine) {
                    info.m_InitialCrossing = false;
                }
                else {
                    info.m_InitialCrossing = true;
                }

                // Unwraps a racer that is behind the start across the seam. On a 1000 circuit with
                // both lines at 0 and a car at 990, the start becomes 1000 and the end becomes
                // 1000, the end test passes, and the first finish-line crossing is absorbed.
                if (currentPos > finishLine
                        && currentPos - finishLine > m_MainPathTotalSize - currentPos + finishLine) {
                    finishLine += m_MainPathTotalSize;
                    if (currentPos > startLine) {
                        startLine += m_MainPathTotalSize;
                    }
                }

                if (startLine >= currentPos && startLine <= finishLine) {
                    return (true);
                }
            }

            return (false);
        }

        /// <summary>
        /// Per-tick race logic. It hides opponents far from the player, advances each racer's
        /// distances, detects start and finish crossings, respawns racers driven too far behind the
        /// start, and processes finishers in crossing order. It then refreshes rankings and checks
        /// the time and health fail conditions.
        /// </summary>
        protected virtual void InRaceCallback(Timestep timestep) {
            TrackPositionComponent pathComponent = GetLocalDriver().GetTrackPositionComponent();
            if (!pathComponent.IsOnTrack()) {
                return;
            }

            sydaro.track.TrackCarDirection.CarDirection direction = pathComponent.GetDirection();
            float distance = pathComponent.GetMainPathDistance();
            float rangeStart, rangeEnd;
            // The visibility window wraps on the length of path 0, not on m_MainPathTotalSize.
            float mainPathTotalDistance = m_NfsScene.GetTrackComponent().GetPaths()[0].GetLength();

            // The window reaches 150 ahead and 10 behind in the direction the player is facing, or
            // 60 each way when no direction is reported.
            if (direction == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD) {
                rangeStart = distance - 150;
                rangeEnd = distance + 10;
            }
            else if (direction == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_FORWARD) {
                rangeStart = distance - 10;
                rangeEnd = distance + 150;
            }
            else {
                rangeStart = distance - 60;
                rangeEnd = distance + 60;
            }

            List<Driver> drivers = GetDrivers();
            foreach (Driver driver in drivers) {
                if (driver.IsTraffic() || driver == GetLocalDriver()) {
                    continue;
                }

                bool visible = false;
                TrackPositionComponent driverPathPosition = driver.GetTrackPositionComponent();
                if (!driverPathPosition.IsOnTrack()) {
                    continue;
                }

                float driverDistance = driverPathPosition.GetMainPathDistance();

                // A window that spills past either end of the path also covers the wrapped part.
                // With length 1000 and the player at 5 facing forward, the range is −5 to 155, so
                // an opponent at 998 stays visible.
                if (rangeStart < 0) {
                    if (driverDistance > mainPathTotalDistance + rangeStart
                            || driverDistance < rangeEnd)// Ugly against
                        // discontinunity
                        visible = true;
                }
                else if (rangeEnd > mainPathTotalDistance) {// Ugly against
                    // discontinunity
                    if (driverDistance > rangeStart
                            || (driverDistance + mainPathTotalDistance < rangeEnd))
                        visible = true;
                }
                else if (driverDistance > rangeStart && driverDistance < rangeEnd) {
                    visible = true;
                }

                driver.SetVisibility(visible);
            }

            int racerFinishedThisFrame = 0;
            for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                m_RacerDescriptions[i].m_MarkedCrossedLine = false;

                if (m_RacerDescriptions[i].m_CrashManager != null) {
                    m_RacerDescriptions[i].m_CrashManager.Update(timestep);
                }

                // Off-track racers keep their old distances, so no crossing is ever detected for
                // them during that tick.
                if (!m_RacerDescriptions[i].m_TrackPosition.IsOnTrack()) {
                    continue;
                }

                m_RacerDescriptions[i].m_PreviousMainPathDistance = m_RacerDescriptions[i].m_CurrentMainPathDistance;
                m_RacerDescriptions[i].m_CurrentMainPathDistance = m_RacerDescriptions[i].m_TrackPosition.GetMainPathDistance();

                // On a seeding tick, previous is set equal to current so nothing is crossed, and
                // the pending-crossing count is recomputed from the racer's grid position.
                if (m_FirstFrame > 0) {
                    m_RacerDescriptions[i].m_PreviousMainPathDistance = m_RacerDescriptions[i].m_CurrentMainPathDistance;

                    if (NeedsInitialCrossing(ref m_RacerDescriptions[i])) {
                        m_RacerDescriptions[i].m_BackwardsCrossings = 1;
                    }
                    else {
                        m_RacerDescriptions[i].m_BackwardsCrossings = 0;
                    }

                    continue;
                }

                bool crossedBackwards;
                // End line first. A backwards crossing arms one absorbed crossing; a forward one
                // is only marked here and handled after the loop, in crossing order.
                if (CheckRacerCrossedLine(ref m_RacerDescriptions[i],
                        m_EndMainPathDistance, out crossedBackwards)) {

                    if (crossedBackwards) {
                        m_RacerDescriptions[i].m_BackwardsCrossings = 1;
                    }
                    else {
                        m_RacerDescriptions[i].m_MarkedCrossedLine = true;
                        ++racerFinishedThisFrame;
                    }
                }

                // Start line: the first forward pass enables progress counting, and backing over
                // it during lap zero undoes that.
                if (CheckRacerCrossedLine(ref m_RacerDescriptions[i],
                        m_StartMainPathDistance, out crossedBackwards)) {

                    if (!m_RacerDescriptions[i].m_InitialCrossing && !crossedBackwards) {
                        m_RacerDescriptions[i].m_InitialCrossing = true;
                    }
                    else if (m_RacerDescriptions[i].m_LapCount == 0) {
                        if (crossedBackwards) {
                            m_RacerDescriptions[i].m_InitialCrossing = false;
                        }
                    }
                }

                // The respawn line sits the tweak distance behind the start: below it in a forward
                // race, above it in a reversed one.
                float startReSpawnDistance = Tweaks.GetResetDistanceBehindStartLine() * (m_Reversed ? 1 : -1);

                // Only racers that have not properly started are checked, so racers on later laps
                // are never pulled back when they cross this line.
                if (m_RacerDescriptions[i].m_BackwardsCrossings != 0 || !m_RacerDescriptions[i].m_InitialCrossing) {
                    if (CheckRacerCrossedLine(ref m_RacerDescriptions[i],
                            m_StartMainPathDistance + startReSpawnDistance, out crossedBackwards)) {
                        if (crossedBackwards) {
                            //We have gone behind the start line, so respawn.
                            RespawnDriver(m_RacerDescriptions[i].m_RaycastDriver, m_StartLine.GetSplinePointInfo());
                            m_RacerDescriptions[i].m_PreviousMainPathDistance = m_StartMainPathDistance;
                            m_RacerDescriptions[i].m_CurrentMainPathDistance = m_StartMainPathDistance;

                            // After the respawn, both distances equal the start, so the pending
                            // crossing is recomputed. On a circuit where the lines coincide, it is
                            // always armed.
                            if (NeedsInitialCrossing(ref m_RacerDescriptions[i]) || m_StartMainPathDistance == m_EndMainPathDistance) {
                                m_RacerDescriptions[i].m_BackwardsCrossings = 1;
                            }
                            else {
                                m_RacerDescriptions[i].m_BackwardsCrossings = 0;
                            }
                        }
                    }
                }
            }
            // Decremented after the loop, so each seeding request covers exactly one whole tick.
            if (m_FirstFrame > 0) {
                m_FirstFrame--;
            }

            if (Application.GetApplication().GetOptions().useKPH.GetValue()) {
                m_TargetDistance = 1000.0f;
            }
            else {
                m_TargetDistance = general.math.MathUtilities.MitoKm(1) * 1000.0f;
            }

            // Posts the HUD message once, on the tick the remaining distance drops from above the
            // target to the target or below it, while still positive.
            float currentDistance = GetRemainingDistanceForCurrentLap(GetLocalDriver());
            if (currentDistance > 0
                    && m_RemainingDistance > m_TargetDistance
                    && currentDistance <= m_TargetDistance) {
                GetLocalDriver().PostEvent(new BaseEvent(
                        (int)sydaro.GameEvent.GameEvent.HUD_DISPLAY_1KM_MESSAGE));
            }

            m_RemainingDistance = currentDistance;

            RacerInformation player = GetInfoForDriver(GetLocalDriver());
            // Only multi-lap races swap flares, and only once the player is past halfway through
            // the lap. The finish flare appears during the last lap; the checkpoint flare returns
            // while the effective lap is 0.
            if (m_LapsRequired > 1 && m_FlareCurrentlyVisible == FlareType.FLARETYPE_CHECKPOINT && GetPercentCompleteForCurrentLap(GetLocalDriver()) > 50.0f && player.m_LapCount - player.m_BackwardsCrossings == m_LapsRequired - 1) {
                m_FinishLineActor.SetEnabled(true);
                m_LapLineActor.SetEnabled(false);
                m_FlareCurrentlyVisible = FlareType.FLARETYPE_FINISH;
            }
            else if (m_LapsRequired > 1 && m_FlareCurrentlyVisible == FlareType.FLARETYPE_FINISH && GetPercentCompleteForCurrentLap(GetLocalDriver()) > 50.0f && player.m_LapCount - player.m_BackwardsCrossings == 0) {
                m_FinishLineActor.SetEnabled(false);
                m_LapLineActor.SetEnabled(true);
                m_FlareCurrentlyVisible = FlareType.FLARETYPE_CHECKPOINT;
            }
            // Several racers can cross in one tick. Each pass takes the marked racer furthest past
            // the line, clears its mark and processes it, so the earlier crosser gets the better
            // place.
            bool needsUpdate = false;
            while (racerFinishedThisFrame-- > 0) {
                // The reversed branch picks the marked racer with the lowest distance, with a wrap
                // adjustment for those above the finish line.
                if (m_Reversed) {
                    int minRacerIndex = 0;
                    float minDistance = m_MainPathTotalSize + 1.0f;
                    for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                        if (!m_RacerDescriptions[i].m_MarkedCrossedLine) {
                            continue;
                        }

                        if (m_RacerDescriptions[i].m_CurrentMainPathDistance > m_EndMainPathDistance
                                && m_RacerDescriptions[i].m_CurrentMainPathDistance
                                        - m_MainPathTotalSize < minDistance) {
                            minDistance = m_RacerDescriptions[i].m_CurrentMainPathDistance
                                    + m_MainPathTotalSize;
                            minRacerIndex = i;
                        }
                        else if (m_RacerDescriptions[i].m_CurrentMainPathDistance
                                < minDistance) {
                            minDistance = m_RacerDescriptions[i].m_CurrentMainPathDistance;
                            minRacerIndex = i;
                        }
                    }

                    m_RacerDescriptions[minRacerIndex].m_MarkedCrossedLine = false;

                    // The call sits left of the || so that it runs for every finisher even after
                    // needsUpdate is already true.
                    needsUpdate = RacerCrossedFinishLine(ref m_RacerDescriptions[minRacerIndex]) || needsUpdate;
                }
                else {
                    // Forward order: positions below the end line are treated as wrapped by one
                    // track length. With the end at 995 on a 1000 track, a racer at 3 scores 1003
                    // and is processed before one at 998.
                    int minRacerIndex = 0;
                    float minDistance = -1.0f;
                    for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                        if (!m_RacerDescriptions[i].m_MarkedCrossedLine) {
                            continue;
                        }

                        if (m_RacerDescriptions[i].m_CurrentMainPathDistance < m_EndMainPathDistance
                                && m_RacerDescriptions[i].m_CurrentMainPathDistance
                                        + m_MainPathTotalSize > minDistance) {
                            minDistance = m_RacerDescriptions[i].m_CurrentMainPathDistance
                                    + m_MainPathTotalSize;
                            minRacerIndex = i;
                        }
                        else if (m_RacerDescriptions[i].m_CurrentMainPathDistance
                                > minDistance) {
                            minDistance = m_RacerDescriptions[i].m_CurrentMainPathDistance;
                            minRacerIndex = i;
                        }
                    }

                    m_RacerDescriptions[minRacerIndex].m_MarkedCrossedLine = false;

                    needsUpdate = RacerCrossedFinishLine(ref m_RacerDescriptions[minRacerIndex]) || needsUpdate;
                }
            }

            // Rankings refresh at once after any counted lap, and otherwise at least every 0.4
            // seconds.
            m_RankingChangedCountdown -= timestep.GetSeconds();
            if (m_RankingChangedCountdown < 0) {
                needsUpdate = true;
            }

            if (needsUpdate) {
                UpdateRanking();
                m_RankingChangedCountdown = 0.4f;
            }

            // Exceeding the time limit fails everyone still running and plays the lose outro.
            if (IsInRace() && HasTimeLimit() && m_MaxRaceTimeSecs < GetRaceTimer().GetSeconds()) {
                FailRemainingDrivers();
                SetNextState(m_LoseOutroState);
                CompleteRace();
            }

            // A player racer whose health has reached zero fails the race through the crash outro.
            if(GetLocalDriver().IsRacer() && GetLocalDriver().GetHealthComponent().GetHealth() <= 0.0f) {
                FailRemainingDrivers();
                SetNextState(m_RacerCrashOutroState);
                CompleteRace();
            }

            // The race timer advances after the limit check, so the check sees the previous tick's
            // time.
            GetRaceTimer().Update(timestep);

        }

        /// <summary>
        /// Entries minus finishers; UpdateRanking uses this as its number of places to fill.
        /// </summary>
        public virtual int GetActiveRacerCount() {
            return m_RacerDescriptions.Length - m_RacersFinished;
        }

        /// <summary>
        /// Distance travelled from origin to current in the race direction, wrapping across the
        /// seam. Forward, with length 1000, origin 900 and current 100: 1000 + 100 − 900 = 200.
        /// Reversed, with origin 100 and current 900: 1000 − 900 + 100 = 200.
        /// </summary>
        protected float SignedDistance(float current, float origin) {
            if (m_Reversed) {
                if (current < origin) {
                    return (origin - current);
                }
                else {
                    return (m_MainPathTotalSize - current + origin);
                }
            }
            else {
                if (current < origin) {
                    return (m_MainPathTotalSize + current - origin);
                }
                return (current - origin);
            }
        }

        /// <summary>
        /// Selection ranking: each pass picks the unranked running racer with the largest total
        /// progress and gives it the next place after the racers already finished.
        /// </summary>
        protected virtual void UpdateRanking() {
            for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                if (m_RacerDescriptions[i].m_InRace) {
                    m_RacerDescriptions[i].m_MarkedNeedsRanking = true;
                }
            }

            int activeRacerCount = GetActiveRacerCount();
            int ranking = 0;

            float mainPathTotalDistance = m_MainPathTotalSize;
            if (m_EndMainPathDistance != m_StartMainPathDistance) {
                mainPathTotalDistance = SignedDistance(m_EndMainPathDistance,
                        m_StartMainPathDistance);
            }

            while (ranking < activeRacerCount) {
                int maxDistanceIndex = 0;
                bool init = false;
                float maxDistance = 0;

                for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                    if (!m_RacerDescriptions[i].m_InRace
                            || !m_RacerDescriptions[i].m_MarkedNeedsRanking) {
                        continue;
                    }

                    float distance;
                    // Progress is negative behind the start and counts from the start on lap 0.
                    // Later laps add full tracks plus the first lap length. With length 1000,
                    // start 100 and end 600, the first lap is 500, so a racer on effective lap 2
                    // who is 300 past the end scores 1000 + 500 + 300 = 1800.
                    int tmp = m_RacerDescriptions[i].m_LapCount - m_RacerDescriptions[i].m_BackwardsCrossings;
                    if (tmp == -1 || !m_RacerDescriptions[i].m_InitialCrossing) {
                        distance = SignedDistance(
                                m_RacerDescriptions[i].m_CurrentMainPathDistance,
                                m_StartMainPathDistance)
                                - m_MainPathTotalSize;
                    }
                    else if (tmp == 0) {
                        distance = SignedDistance(
                                m_RacerDescriptions[i].m_CurrentMainPathDistance,
                                m_StartMainPathDistance);
                    }
                    else {
                        distance = (tmp - 1)
                                * m_MainPathTotalSize
                                + mainPathTotalDistance
                                + SignedDistance(
                                        m_RacerDescriptions[i].m_CurrentMainPathDistance,
                                        m_EndMainPathDistance);
                    }

                    // Only strictly smaller values are skipped, so on a tie the later entry in the
                    // array takes the place.
                    if (distance < maxDistance && init) {
                        continue;
                    }

                    maxDistance = distance;
                    maxDistanceIndex = i;
                    init = true;
                }

                // Stops early when no unranked running racer is left.
                if (!init) {
                    return;
                }

                m_RacerDescriptions[maxDistanceIndex].m_CalculatedRanking = m_RacersFinished + ranking;
                m_RacerDescriptions[maxDistanceIndex].m_MarkedNeedsRanking = false;
                ranking++;
            }
        }

        /// <summary>
        /// Returns whether a lap was counted. An armed backwards crossing swallows this crossing
        /// instead.
        /// </summary>
        protected virtual bool RacerCrossedFinishLine(ref RacerInformation info) {
            if (info.m_BackwardsCrossings > 0) {
                info.m_BackwardsCrossings--;
                return (false);
            }

            // Counted before IsFirstToLap, which therefore sees this racer at its new lap count.
            info.m_LapCount++;
            if (IsFirstToLap(ref info)) {
                ++(info.m_FirstInLap);
            }

            RacerCompletedLap(ref info);
            return (true);
        }

        /// <summary>
        /// Only a racer that has reached m_LapsRequired finishes. The racer's place is the finisher
        /// count before the increment, so the first finisher gets place 0.
        /// </summary>
        protected virtual void RacerCompletedLap(ref RacerInformation info) {
            if (info.m_LapCount < m_LapsRequired)
                return;

            info.m_InRace = false;
            info.m_CalculatedRanking = m_RacersFinished;
            m_RacersFinished++;
            SetEventResult(info.m_RaycastDriver, new RatedEventResult(
                    EventResultType.EventResultType.SUCCESS,
                    (Rating.Rating)info.m_CalculatedRanking));

            DriverCompleted(ref info);

            // Only the local driver's finish ends the race. The outro follows the result just
            // recorded, and CompleteRace is called after the next state is set.
            if (info.m_RaycastDriver == GetLocalDriver()) {
                if (GetEventResult(info.m_RaycastDriver).GetResult() == EventResultType.EventResultType.SUCCESS) {
                    SetNextState(m_WinOutroState);
                }
                else {
                    SetNextState(m_LoseOutroState);
                }

                CompleteRace();

                Application.GetApplication().GetRaceLayer().PlayWhiteFlash(0.7f);
            }

        }

        /// <summary>
        /// Records success with the current ranking for every racer still running.
        /// </summary>
        protected void RankRemainingDrivers() {
            for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                if (m_RacerDescriptions[i].m_InRace) {
                    SetEventResult(m_RacerDescriptions[i].m_RaycastDriver,
                            new RatedEventResult(EventResultType.EventResultType.SUCCESS,
                                    (Rating.Rating)m_RacerDescriptions[i].m_CalculatedRanking));
                }
            }
        }

        /// <summary>
        /// Records an unrated failure for every racer still running; finishers keep their results.
        /// </summary>
        protected void FailRemainingDrivers() {
            for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                if (m_RacerDescriptions[i].m_InRace) {
                    SetEventResult(m_RacerDescriptions[i].m_RaycastDriver,
                            new RatedEventResult(EventResultType.EventResultType.FAILURE,
                                    Rating.Rating.UNRATED));
                }
            }
        }

        /// <summary>
        /// Opponents with an AI controller pull over once done; the local driver is left alone.
        /// </summary>
        protected virtual void DriverCompleted(ref RacerInformation info) {
            if (info.m_RaycastDriver != GetLocalDriver()) {
                AICarController controller = info.m_RaycastDriver.GetController() as AICarController;
                if (controller != null) {
                    controller.DoPullOver();
                }
            }
        }

        public virtual int GetNumLapsRequired() {
            return m_LapsRequired;
        }

        /// <summary>
        /// Changing the lap count always resets the display to the finish flare, skipping any actor
        /// not yet created.
        /// </summary>
        protected void SetNumLapsRequired(int count) {
            m_LapsRequired = count;

            if (m_LapLineActor != null) {
                m_LapLineActor.SetEnabled(false);
            }

            if (m_FinishLineActor != null) {
                m_FinishLineActor.SetEnabled(true);
            }

            m_FlareCurrentlyVisible = FlareType.FLARETYPE_FINISH;
        }

        protected void CreateFinishLineMesh(EventLoaderTask loader) {
            string finishLineMeshName = null;
            // Race IDs containing "cop_06" use the blue finish mesh.
            if (loader.GetRaceDescription().GetRaceID().IndexOf("cop_06") != -1) {
                finishLineMeshName = "/published/objects/finishline_blue.prefabs.sb";
            }
            else {
                finishLineMeshName = "/published/objects/finishline.prefabs.sb";
            }

            // Both meshes stand at the finish line position, and only one is enabled at a time.
            m_FinishLineActor = CreateCrossableLine(loader.GetNFSScene(), finishLineMeshName, m_FinishLinePosition.GetLinePosition());
            m_LapLineActor = CreateCrossableLine(loader.GetNFSScene(), "/published/objects/checkpoint.prefabs.sb", m_FinishLinePosition.GetLinePosition());

            m_LapLineActor.SetEnabled(false);
            m_FinishLineActor.SetEnabled(true);
            m_FlareCurrentlyVisible = FlareType.FLARETYPE_FINISH;
        }

        /// <summary>
        /// Looks up both lines by the names on the race description actor and sets the required lap
        /// count from the finish line name component.
        /// </summary>
        public void InitialiseStartFinishLine(EventLoaderTask loader) {
            Actor actor = loader.GetRaceDescription().GetActorUnsafe();
            StartLineNameComponent startLineName = actor.GetComponent<StartLineNameComponent>(StartLineNameComponent.Type());

            TrackFixedPositionComponent startLinePos = GetPositionOfLine(startLineName.GetName(), loader.GetNFSScene());

            m_StartLinePosition = new CrossableLine(startLinePos, CrossableLine.LineType.StartLine);

            FinishLineNameComponent finishLineName = actor.GetComponent<FinishLineNameComponent>(FinishLineNameComponent.Type());

            TrackFixedPositionComponent finishLinePos = GetPositionOfLine(finishLineName.GetName(), loader.GetNFSScene());

            m_FinishLinePosition = new CrossableLine(finishLinePos, CrossableLine.LineType.StartLine);

            SetNumLapsRequired(finishLineName.GetLapCount());

            // Each line's distance on its own path is mapped onto the main path, so all progress
            // comparisons share one scale.
            m_StartMainPathDistance = startLinePos.GetPathComponent().MapCurrentPathToMainPath(startLinePos.GetDistance());
            m_EndMainPathDistance = finishLinePos.GetPathComponent().MapCurrentPathToMainPath(finishLinePos.GetDistance());
            m_StartLine = startLinePos;
            m_FinishLine = finishLinePos;
            // The track length is taken from the main path reached through the finish line's path
            // component.
            m_MainPathTotalSize = finishLinePos.GetPathComponent().GetMainPath().GetEndDistance();

        }

        protected virtual void ResetDriverPosition(ref RacerInformation info) {
            info.m_StartPosition.SetDriverToStartPosition(m_Reversed);
        }

        /// <summary>
        /// Places each racer on a two-column grid behind the start line and registers the same
        /// offsets with the intro cutscene, if one exists.
        /// </summary>
        public void LoadStartPositions(EventLoaderTask loader) {
            StartingGridComponent grid = loader.GetRaceDescription().GetActorUnsafe().GetComponent<StartingGridComponent>(StartingGridComponent.Type());
            if (grid == null) {
                grid = new StartingGridComponent();
            }

            float leftFront = 0.0f, leftFile = 0.0f, rightFront = 0.0f, rightFile = 0.0f;
            // Left and right grid offsets are swapped for forward races.
            if (IsPathBackwards()) {
                leftFront = grid.GetGridLeftFrontOffset();
                leftFile = grid.GetGridLeftFileOffset();
                rightFront = grid.GetGridRightFrontOffset();
                rightFile = grid.GetGridRightFileOffset();
            }
            else {
                leftFront = grid.GetGridRightFrontOffset();
                leftFile = grid.GetGridRightFileOffset();
                rightFront = grid.GetGridLeftFrontOffset();
                rightFile = grid.GetGridLeftFileOffset();
            }

            // Swaps the front offsets together with the file offsets, so that the left column
            // always has the smaller file value.
            if (rightFile < leftFile) {
                float tmp = rightFile;
                rightFile = leftFile;
                leftFile = tmp;

                float tmp_ = rightFront;
                rightFront = leftFront;
                leftFront = tmp_;
            }

            AnimatedCutsceneComponent introSplineOffset = GetIntroState().FindCutsceneComponent();

            int driverIndex = 0;
            int driverCount = m_RacerDescriptions.Length;
            // Grid slot i is filled from entry grid_pos. Entry 0 takes the slot where driverIndex
            // equals the grid's player position. Otherwise index 0 is skipped, and indices past
            // the end fall back to 0. With three racers and player position 3, slots 0, 1 and 2
            // receive entries 1, 2 and 0.
            for (int i = 0; i < driverCount; ++i) {
                int grid_pos = driverIndex;
                if (driverIndex == grid.GetPlayerPosition()) {
                    grid_pos = 0;
                }
                else if (driverIndex == 0) {
                    ++driverIndex;
                    grid_pos = driverIndex;
                }
                else if (driverCount <= driverIndex) {
                    grid_pos = 0;
                }

                ++driverIndex;//Important to advance no matter the driver index!

                // Pairs of slots share a row. Even slots go left and odd slots go right. With a
                // rank offset of 5, slot 3 gets an offset of 5 + rightFront and the file
                // rightFile. Reversed races negate the offset.
                float offset = (i >> 1) * grid.GetGridRankOffset();
                float file = 0.0f;
                if ((i & 1) == 0) {
                    offset += leftFront;
                    file = leftFile;
                }
                else {
                    offset += rightFront;
                    file = rightFile;
                }

                if (m_Reversed) {
                    offset = -offset;
                }

                int row = i + 1;

                TrackComponent track = m_NfsScene.GetTrackComponent();
                m_RacerDescriptions[grid_pos].m_StartPosition = new StartPositionComponent(
                        m_RacerDescriptions[grid_pos].m_RaycastDriver, track,
                        m_StartLinePosition.GetLinePosition(), row, offset, file);

                m_RacerDescriptions[grid_pos].m_StartPosition.SetDriverToStartPosition(m_Reversed);

                if (introSplineOffset != null) {
                    introSplineOffset.AddSplineOffsetCar(
                            m_RacerDescriptions[grid_pos].m_RaycastDriver, offset, file);
                }
            }
        }

        /// <summary>
        /// Registers a single MovingUpAction with the loader's action manager.
        /// </summary>
        public void InitialiseRaceActions(EventLoaderTask loader) {
            DriverActionManager actionManager = loader.GetDriverActionManager();
            MovingUpAction move = new MovingUpAction(loader.GetNFSScene(), actionManager,
                    "MovingUpAction");
            actionManager.AddDriverAction(move);
        }

        /// <summary>
        /// Returns a copy, so writes to the result do not reach the array. Any driver not found
        /// gets the first entry.
        /// </summary>
        public virtual RacerInformation GetInfoForDriver(Driver driver) {
            for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                if (m_RacerDescriptions[i].m_RaycastDriver == driver) {
                    return (m_RacerDescriptions[i]);
                }
            }

            // Unknown driver - should never happen
            return (m_RacerDescriptions[0]);
        }

        public override bool IsPathBackwards() {
            return (m_Reversed);
        }

        public TrackSplinePointInfo GetStartLineInfo() {
            return (m_StartLinePosition.GetLinePosition().GetSplinePointInfo());
        }

        public TrackSplinePointInfo GetFinishLineInfo() {
            return (m_FinishLinePosition.GetLinePosition().GetSplinePointInfo());
        }

        /// <summary>
        /// Appends a fresh entry for every added driver. Traffic is included too, since no driver
        /// is filtered out here.
        /// </summary>
        protected override void OnDriverAdded(Driver driver) {
            base.OnDriverAdded(driver);

            int newIndex = m_RacerDescriptions == null ? 0 : m_RacerDescriptions.Length;

            Actor driverActor = driver.GetVehicleActor();
            // Grows the array by one per driver, so n drivers cost n resizes.
            Array.Resize(ref m_RacerDescriptions, newIndex + 1);

            m_RacerDescriptions[newIndex].m_PreviousMainPathDistance = 0;
            m_RacerDescriptions[newIndex].m_CurrentMainPathDistance = 0;
            m_RacerDescriptions[newIndex].m_LapCount = 0;
            m_RacerDescriptions[newIndex].m_FirstInLap = 0;
            m_RacerDescriptions[newIndex].m_InRace = true;
            m_RacerDescriptions[newIndex].m_RaycastDriver = driver as RaycastDriver;
            m_RacerDescriptions[newIndex].m_InitialCrossing = false;
            m_RacerDescriptions[newIndex].m_TrackPosition = driver.GetVehicleActor().GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
            m_RacerDescriptions[newIndex].m_BackwardsCrossings = 0;

            bool playerPowerUpsOnly = false;
            // With the tweak set, every driver other than the local one is flagged as
            // player-power-ups-only.
            if (driver != GetLocalDriver() && Tweaks.GetPlayerPowerUpsOnly()) {
                playerPowerUpsOnly = true;
            }

            // Only a local driver that is a racer gets a health component, sized from
            // m_StartingPlayerHealth as it stands when the driver is added.
            if (driver == GetLocalDriver() && GetLocalDriver().IsRacer()) {
                HealthComponent healthComponent = new HealthComponent();
                healthComponent.SetMaxHealth(m_StartingPlayerHealth);
                driverActor.AddComponent(healthComponent);
                GetLocalDriver().SetHealthComponent(healthComponent);
                healthComponent.SetCarDamageAmountCollection(Tweaks.GetPlayerCarDamageAmountCollection());
                healthComponent.SetTrafficDamageAmountCollection(Tweaks.GetPlayerTrafficDamageAmountCollection());
                healthComponent.SetWallDamageAmountCollection(Tweaks.GetPlayerWallDamageAmountCollection());
                healthComponent.SetMultiplayer(false);
                healthComponent.SetIsPlayer(true);

            }

            LoadPowerUps(driver as RaycastDriver, playerPowerUpsOnly);
        }

        /// <summary>
        /// Cancels power-ups and stops sounds, then moves to the result state. When an outro is
        /// already queued, it advances into that outro and queues the result state behind it.
        /// </summary>
        protected override void OnRaceEnded() {
            base.OnRaceEnded();

            foreach (Driver driver in GetDrivers()) {
                PowerUpManager powerUpManager = driver.GetPowerUpManager();
                if (powerUpManager != null) {
                    powerUpManager.KeepGraphicAfterDeactivatedAllPowerUps();
                    powerUpManager.CancelAllPowerUps();
                }
            }

            if (GetLocalDriver().IsCop()) {
                GetLocalDriver().GetSounds().StopSirenSound();
            }
            else {
                GetLocalDriver().GetSounds().StopOverdriveSound();
            }

            GetLocalDriver().GetSounds().StopEngineSound();

            if (GetNextState() == null) {
                SetNextState(m_ResultState);
                AdvanceState();
            }
            else {
                AdvanceState();
                SetNextState(m_ResultState);
            }
        }

        /// <summary>
        /// Returns a racer's entry to its pre-race values and puts the car back on its grid slot.
        /// Distances and ranking are left for the next seeding tick and the next UpdateRanking to
        /// refresh.
        /// </summary>
        protected virtual void ResetDriver(Driver driver) {
            for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                if (m_RacerDescriptions[i].m_RaycastDriver == driver) {
                    m_RacerDescriptions[i].m_LapCount = 0;
                    m_RacerDescriptions[i].m_FirstInLap = 0;
                    m_RacerDescriptions[i].m_InitialCrossing = false;
                    m_RacerDescriptions[i].m_InRace = true;
                    m_RacerDescriptions[i].m_CrashManager = null;
                    m_RacerDescriptions[i].m_RaycastDriver.GetController().SetActive(true);
                    m_RacerDescriptions[i].m_BackwardsCrossings = 0;

                    ResetDriverPosition(ref m_RacerDescriptions[i]);
                    break;
                }
            }

            // Also restores the player's maximum health.
            if (driver == GetLocalDriver() && GetLocalDriver().IsRacer()) {
                GetLocalDriver().GetHealthComponent().SetMaxHealth(m_StartingPlayerHealth);
            }
        }

        /// <summary>
        /// The count includes the racer itself, so the result is true only when no other racer has
        /// reached the same lap count.
        /// </summary>
        protected virtual bool IsFirstToLap(ref RacerInformation info) {
            int laps = info.m_LapCount;
            int driversAheadCount = 0;
            for (int i = 0; i < m_RacerDescriptions.Length; ++i) {
                if (m_RacerDescriptions[i].m_LapCount >= laps) {
                    ++driversAheadCount;
                }
            }

            return (driversAheadCount == 1);
        }

        protected void SetupCinematicLocators(CinematicStateComponent state, RaycastDriver player) {
            state.SetRacer(player);
            state.SetCop(player);
            state.SetStartLinePosition(m_StartLinePosition.GetLinePosition());
            state.SetTrackComponent(m_NfsScene.GetTrackComponent());
        }

        /// <summary>
        /// Reset runs before restart: m_FirstFrame is set to 1 so the next in-race tick re-seeds
        /// every racer, and the flares return to the finish line.
        /// </summary>
        protected override void OnReset() {
            base.OnReset();

            GetLocalDriver().GetSounds().StopEngineSound();
            m_Timer.Disable();
            m_Timer.SetSeconds(0);
            List<Driver> drivers = GetDrivers();
            for (int i = 0; i < drivers.Count; i++) {
                if (!drivers[i].IsTraffic()) {
                    ResetDriver(drivers[i]);
                }
            }
            m_WinOutroState.Reset();
            m_LoseOutroState.Reset();
            m_ResultState.Reset();
            m_RacerCrashOutroState.Reset();
            m_FirstFrame = 1;
            m_LapLineActor.SetEnabled(false);
            m_FinishLineActor.SetEnabled(true);
            m_FlareCurrentlyVisible = FlareType.FLARETYPE_FINISH;
        }

        /// <summary>
        /// Multiplayer sync is a no-op for road races, and GetAllResults returns the default
        /// HostResult.
        /// </summary>
        public override void PrepareMultiplayerUpdate(RaceUpdate raceState) {
        }

        public override void ApplyMultiplayerUpdate(RaceUpdate raceState, Timestep delta) {
        }

        public override HostResult GetAllResults() {
            return default(HostResult);
        }

        private RacerInformation LoadPlayerCarDescription(EventLoaderTask loader) {
            RacerInformation racer = new RacerInformation();
            sydaro.gamedata.CareerType.CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();

            racer.m_CarDescription = GetPlayerCarDescription();
            // The player is a cop when the selected career has the CareerType_Cop bit set, and the
            // car colour comes from the progression manager by car ID.
            racer.m_RaycastDriver = LoadRaycastDriver(loader, "Player",
                    racer.m_CarDescription, CreatePlayerController(loader), true,
                    (careerType & sydaro.gamedata.CareerType.CareerType.CareerType_Cop) != 0, Application.GetApplication().GetProgressionManager().GetCarColor(racer.m_CarDescription.GetID()));
            racer.m_RaycastDriver.SetFlipFlags(6);
            racer.m_Actor = racer.m_RaycastDriver.GetVehicleActor();

            return (racer);
        }

        /// <summary>
        /// Loads an opponent prefab from the published cars folder. The AI controller follows the
        /// settled race direction. Cop opponents use white; other opponents use their configured
        /// colour.
        /// </summary>
        private RacerInformation LoadOpponentCarDescription(int index, EventLoaderTask loader, OpponentsComponent.OpponentDescription opponent, bool isCop) {
            RacerInformation racer = new RacerInformation();

            ObjectCache cache = Application.GetApplication().GetM3GCache();

            string basePath = "/published/cars/";

            racer.m_Actor = SceneDeserializer.DeserializePrefab(basePath + opponent.m_PrefabName, "root", cache);
            racer.m_CarDescription = racer.m_Actor.GetComponent<CarDescriptionComponent>(CarDescriptionComponent.Type());

            // Every opponent takes the player's cop status.
            racer.m_CarDescription.SetIsCop(isCop);
            if (racer.m_CarDescription.IsCop()) {
                racer.m_RaycastDriver = LoadRaycastDriver(loader, opponent.m_Name,
                    racer.m_CarDescription, CreateAIController(loader, opponent, m_Reversed ? SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards : SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards, false, true), false, true, Color.WHITE);
            }
            else {
                racer.m_RaycastDriver = LoadRaycastDriver(
                        loader,
                        opponent.m_Name,
                        racer.m_CarDescription,
                        CreateAIController(loader, opponent, m_Reversed ? SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards : SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards, false, true),
                        false, false, opponent.m_Color);
            }

            racer.m_RaycastDriver.SetFlipFlags(1);
            return (racer);
        }

        protected override void PostCompletionEvent(Rating.Rating rating) {
            GetLocalDriver().PostEvent(new WinRoadRaceEvent(rating));
        }

        /// <summary>
        /// Returns the raw lap count, without subtracting any pending backwards crossing.
        /// </summary>
        public virtual int GetLapsCompleted(Driver driver) {
            return GetInfoForDriver(driver).m_LapCount;
        }
    }
}
