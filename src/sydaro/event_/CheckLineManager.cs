/*
 * Detects, for a fixed set of drivers, when a driver's main-path distance passes any check line
 * between two updates, and broadcasts a CrossedCheckLineEvent with the direction to every
 * registered listener. The constructor converts each check line's position to a main-path distance
 * once. OnUpdate compares each on-track driver's previous and current distance against those
 * points. On looped tracks it first unwraps the lap seam, so a step across it reads as a short
 * move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using sydaro.car;
using sydaro.track;
using cynovik;

namespace sydaro.event_ {
	public class CheckLineManager {

		private class ChecklinePoint {

			public float m_MainPathDistance;
			public CheckLineComponent m_Checkline;
		};

		public class DriverInfo {

			public Driver driver;
			/// <summary>
			/// -1 marks that there is no sample yet; the first on-track update only records a
			/// distance.
			/// </summary>
			public float previousSplineDistance;
		};

		private List<CheckLineComponent> m_CheckLines;
		private List<ChecklinePoint> m_ChecklinePoints = new List<ChecklinePoint>();
		private List<DriverInfo> m_DriverInfos = new List<DriverInfo>();
		private List<IEventListener> m_EventListeners = new List<IEventListener>();
		private bool m_Looping;
		private float m_MainPathTotalSize;

		public CheckLineManager(List<CheckLineComponent> checkLines, List<Driver> drivers, TrackComponent trackComponent) {

			m_CheckLines = checkLines;
			m_Looping = trackComponent.GetLooped();

			if (checkLines.Count > 0) {
				m_MainPathTotalSize = checkLines[(0)].GetTrackFixedPositionComponent().GetPathComponent().GetMainPath().GetEndDistance();
			}

			foreach (Driver driver in drivers) {
				DriverInfo driverInfo = new DriverInfo();
				driverInfo.driver = driver;
				driverInfo.previousSplineDistance = -1.0f;
				m_DriverInfos.Add(driverInfo);
			}

			foreach (CheckLineComponent checkLine in m_CheckLines) {
				ChecklinePoint checkLinePoint = new ChecklinePoint();
				checkLinePoint.m_Checkline = checkLine;
				checkLinePoint.m_MainPathDistance = checkLinePoint.m_Checkline.GetTrackFixedPositionComponent().GetPathComponent().MapCurrentPathToMainPath(checkLinePoint.m_Checkline.GetTrackFixedPositionComponent().GetDistance());

				m_ChecklinePoints.Add(checkLinePoint);
			}
		}


		public void OnUpdate(cynovik.Timestep timestep) {

			foreach (DriverInfo driverInfo in m_DriverInfos) {
				Driver driver = driverInfo.driver;
				TrackPositionComponent carSplinePosition = driver.GetTrackPositionComponent();
				// Off-track drivers keep their last on-track sample, so the next comparison spans
				// the whole gap.
				if (!carSplinePosition.IsOnTrack()) {
					continue;
				}

				float previousDistance = driverInfo.previousSplineDistance;
				float currentDistance = carSplinePosition.GetMainPathDistance();

				bool adjusted = false;
				float greaterDistance = 0.0f;

				if (previousDistance != -1.0f) {

					// adjust for looping
					if (m_Looping) {

						// Example with a total size of 1000: previous 990 and current 10 give
						// forward 20 and backward 980, so current becomes 1010 and lines below 990
						// shift up by 1000. In the other branch, previous 10 and current 990 move
						// previous to 1010, which reads as a backward step.
						if (previousDistance > currentDistance) {
							float distanceForward = currentDistance + m_MainPathTotalSize - previousDistance;
							float distanceBackward = previousDistance - currentDistance;

							if (distanceBackward > distanceForward) {
								currentDistance += m_MainPathTotalSize;

								adjusted = true;
								greaterDistance = previousDistance;
							}
						}	
						else {
							float distanceForward = previousDistance + m_MainPathTotalSize - currentDistance;
							float distanceBackward = currentDistance - previousDistance;

							if (distanceForward < distanceBackward ) {
								previousDistance += m_MainPathTotalSize;

								adjusted = true;
								greaterDistance = currentDistance;
							}
						}

					}

					// test if any checklines have been crossed and adjust them for looping
					foreach(ChecklinePoint point in m_ChecklinePoints) {
						float pointDistance = point.m_MainPathDistance;

						// move check lines after loop forward
						if (adjusted) {
							// With the seam unwrapped, a line at 5 becomes 1005 and lies between
							// 990 and 1010.
							if (pointDistance < greaterDistance) {
								pointDistance += m_MainPathTotalSize;
							}
						}

						// crossed forward
						if ((previousDistance < pointDistance) && (currentDistance >= pointDistance)) {

							// The test is strict on the previous side and inclusive on the current
							// side. A driver stopping exactly on a line fires once, and the next
							// update, starting on the line, does not fire again.
							this.OnEvent(new CrossedCheckLineEvent(point.m_Checkline, driver, TrackCarDirection.CarDirection.DIRECTION_FORWARD));

						} else if ((previousDistance > pointDistance) && (currentDistance <= pointDistance)) {

							this.OnEvent(new CrossedCheckLineEvent(point.m_Checkline, driver, TrackCarDirection.CarDirection.DIRECTION_BACKWARD));
						}
					}
				}

				driverInfo.previousSplineDistance = currentDistance;

			}
		}

		public bool OnEvent(Event event_) {
            foreach( IEventListener listener in m_EventListeners)
            {
				listener.OnEvent(event_);
			}
			// Listeners get the event in registration order, and the return value is always false.
			return false;
		}

		/// <summary>
		/// Null and already-registered listeners are ignored, so each listener receives a given
		/// event once.
		/// </summary>
		public void RegisterEventListener(IEventListener func) {
			if (func == null) {
				return;
			}

			if (m_EventListeners.Contains(func)) {
				return;
			}

			m_EventListeners.Add(func);
		}

		public void UnregisterEventListener(IEventListener func) {

			if (func == null) {
				return;
			}

            m_EventListeners.Remove(func);
		}
	}
}
