/*
 * Tracks one car's main-path distance across updates and, whenever two consecutive samples fall on
 * opposite sides of a line's distance, counts the crossing and sends a start-line or finish-line
 * event with that count to the race layer. Update does nothing until both SetLine and SetDriver
 * have run. SetDriver caches the vehicle's TrackPositionComponent, which Update reads. Reset
 * clears the count and the stored sample, so the next update only records a fresh distance.
 */
using System;
using sydaro.track;
using cynovik.componentsold;
using sydaro.car;
using general.components;
using cynovik;
using cynovik.app;

namespace sydaro.event_ {
    public class CheckLineCrossComponent : UpdateComponent {
        private static ComponentType result = new ComponentType("CheckLineCrossComponent", UpdateComponent.Type());

        private CrossableLine m_Line;
        private TrackPositionComponent m_CarPosition;
        /// <summary>
        /// -1 means there is no sample yet, so the first update after construction or Reset only
        /// stores a distance.
        /// </summary>
        private float m_PreviousCarDistance;
        private Driver m_Driver;
        private int m_TimesCrossed;

        public CheckLineCrossComponent() : base("RaceRuleChecker") {
            m_Line = null;
            m_PreviousCarDistance = -1.0f;
            m_Driver = null;
            m_CarPosition = null;
            m_TimesCrossed = 0;
        }

        public static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return Type();
        }

        public void SetLine(CrossableLine line) {
            m_Line = line;
        }

        public void SetDriver(Driver driver) {
            m_Driver = driver;
            cynovik.componentsold.Actor vehicle = driver.GetVehicleActor();
            m_CarPosition = vehicle.GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
        }

        public override void Update(Timestep timestep) {
            if (m_Line != null && m_CarPosition != null) {
                float carDistance = m_CarPosition.GetMainPathDistance();
                if (m_PreviousCarDistance != -1.0f) {
                    // Either direction counts. A sample landing exactly on the line distance is on
                    // neither side, so that step fires nothing.
                    if (carDistance > m_Line.GetLinePosition().GetDistance() && m_PreviousCarDistance < m_Line.GetLinePosition().GetDistance() ||
                            carDistance < m_Line.GetLinePosition().GetDistance() && m_PreviousCarDistance > m_Line.GetLinePosition().GetDistance()) {
                        CrossedLine();
                    }
                }

                m_PreviousCarDistance = carDistance;
            }
        }

        public void Reset() {
            m_TimesCrossed = 0;
            m_PreviousCarDistance = -1;
        }

        private void CrossedLine() {
            // Every crossing, forward or backward, raises the count that the events carry.
            m_TimesCrossed++;

            if (m_Line.GetLineType() == CrossableLine.LineType.StartLine) {
                CrossedStartLineEvent event_ = new CrossedStartLineEvent(m_Driver, m_Line.GetLinePosition(), m_TimesCrossed);
                Application.GetApplication().GetRaceLayer().OnEvent(event_);
            }

            if (m_Line.GetLineType() == CrossableLine.LineType.FinishLine) {
                CrossedFinishLineEvent event_ = new CrossedFinishLineEvent(m_Driver, m_Line.GetLinePosition(), m_TimesCrossed);
                Application.GetApplication().GetRaceLayer().OnEvent(event_);
            }
        }

    }
}
