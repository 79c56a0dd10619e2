/*
 * Runs the eliminator race, driven by lap completions reported from the base race. Only the first
 * racer to reach each new lap number triggers an elimination. Rankings are then refreshed, and the
 * worst-ranked racer still in the race is marked out with a failed, unrated result. If that racer
 * is the local driver, the race ends in the lose outro. When one racer is left, it gets ranking 0
 * and a gold success and, if it is local, the win outro with a white flash. OnReset clears the
 * count and the lap mark.
 */
namespace sydaro.event_ {
    using cynovik.app;
    using cynovik.componentsold;
    using sydaro.car;
    using Object = cynovik.serialization.Object;

    // A road race where, each time the leader completes a lap, the racer in last place is eliminated;
    // the last racer left wins.
    public class EliminatorComponent : RoadRaceComponent {
        private static readonly ComponentType result = new ComponentType(
                "EliminatorComponent", RoadRaceComponent.Type(),
                new ComponentType.CreateCallback(Create),
                new ComponentType.DeserializeCallback(RoadRaceComponent.Deserialize));

        private int m_NumEliminated;
        private int m_EliminationLap;

        public new static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return result;
        }

        public new static Component Create() {
            return new EliminatorComponent();
        }

        public int GetNumEliminatedDrivers() {
            return m_NumEliminated;
        }

        public RaycastDriver GetOpponent(int index) {
            return GetRacerDescriptions()[index].m_RaycastDriver;
        }

        public override int GetActiveRacerCount() {
            return base.GetActiveRacerCount() - m_NumEliminated;
        }

        protected override void RacerCompletedLap(ref RacerInformation info) {
            // Later racers finishing the same lap return here: with m_EliminationLap at 2, the
            // first racer to finish lap 3 triggers an elimination and sets the mark to 3, and the
            // next racer finishing lap 3 is skipped.
            if (info.m_LapCount <= m_EliminationLap) {
                return;
            }
            m_EliminationLap = info.m_LapCount;

            UpdateRanking();
            RacerInformation[] racers = GetRacerDescriptions();
            int last = -1;
            for (int i = 0; i < racers.Length; ++i) {
                // A higher m_CalculatedRanking means further back; the first racer still in the
                // race with the largest value is chosen.
                if (racers[i].m_InRace && (last == -1 || racers[i].m_CalculatedRanking > racers[last].m_CalculatedRanking)) {
                    last = i;
                }
            }
            if (last == -1) {
                return;
            }

            m_NumEliminated++;
            racers[last].m_InRace = false;
            // With 6 racers, the first racer eliminated gets ranking 5 and the second gets 4, so
            // eliminated racers fill the back places in order.
            racers[last].m_CalculatedRanking = racers.Length - m_NumEliminated;
            SetEventResult(racers[last].m_RaycastDriver, new RatedEventResult(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED));
            DriverCompleted(ref racers[last]);
            // Losing locally ends the race at once, without naming a winner among the rest.
            if (racers[last].m_RaycastDriver == GetLocalDriver()) {
                SetNextState(m_LoseOutroState);
                CompleteRace();
                return;
            }

            // GetActiveRacerCount subtracts m_NumEliminated from the base count, so this check
            // relies on the increment above.
            if (GetActiveRacerCount() == 1) {
                for (int i = 0; i < racers.Length; ++i) {
                    if (racers[i].m_InRace) {
                        racers[i].m_InRace = false;
                        // Ranking 0 is first place.
                        racers[i].m_CalculatedRanking = 0;
                        SetEventResult(racers[i].m_RaycastDriver, new RatedEventResult(EventResultType.EventResultType.SUCCESS, Rating.Rating.GOLD));
                        DriverCompleted(ref racers[i]);
                        if (racers[i].m_RaycastDriver == GetLocalDriver()) {
                            SetNextState(m_WinOutroState);
                            CompleteRace();
                            Application.GetApplication().GetRaceLayer().PlayWhiteFlash(0.7f);
                        }
                    }
                }
            }
        }

        protected override void OnReset() {
            base.OnReset();
            m_NumEliminated = 0;
            m_EliminationLap = 0;
        }
    }
}
