/*
 * Base power-up with a shared active/inactive lifecycle and helpers for targeting other drivers.
 * Update sends each tick to OnUpdateInactive or OnUpdateActive, and in single player it
 * deactivates when the active hook reports it is finished. Activate and Deactivate toggle the
 * flag, call the subclass hooks, and send events to the HUD and, for the local driver, to the
 * camera controllers. In multiplayer, an activation count carried by PrepareUpdate and ApplyUpdate
 * keeps copies in step. SetParentState must come before anything that calls GetDriver, because
 * GetDriver goes through m_Parent.
 */
using System.Collections.Generic;

using cynovik;
using sydaro.car;
using sydaro.multiplayer;

using Vectormath.Aos;

namespace sydaro.powerups
{
    public class PowerUp
    {
        public PowerUpID GetType()
        {
            return m_Type;
        }

        public static string GetName(PowerUpID powerUpID)
        {
            switch (powerUpID)
            {
                case PowerUpID.Nitro: return "Nitro";
                case PowerUpID.Overdrive: return "Overdrive";
                case PowerUpID.OilSlick: return "Oil Slick";
                case PowerUpID.Jammer: return "Jammer";
                case PowerUpID.Roadblock: return "Roadblock";
                case PowerUpID.SpikeStrip: return "Spike Strip";
                case PowerUpID.EMP: return "EMP";
            }

            // Any other ID gives a text made of the ID and a trailing newline.
            return "unknown powerup:" + powerUpID + "\n";
        }

        public bool Update(Timestep timestep) 
        {
            // Returns true only when this call deactivated the power-up. In multiplayer the
            // power-up stays active after the hook reports completion, so its flag and count are
            // left as they are.
            if(!m_Active)
                OnUpdateInactive(timestep);
            else if (OnUpdateActive(timestep))
            {
                // we don't want to deactivate the power-up in multiplayer
                // because that's what sets the activation count
                // which is how we sync things up without requiring the power-up
                // to send a packet
                if (!m_Multiplayer)
                {
                    Deactivate();
                    return true;
                }
            }
            return false;
        }

        public void Activate()
        {
            // Activating an already active power-up calls OnReactivate first, then still runs
            // OnActivate and increments the count.
            if (m_Active)
                OnReactivate();
            // Every activation raises the count, which ApplyUpdate compares against the count from
            // incoming updates.
            m_ActivationCount++;
            m_Active = true;
            OnActivate();

            var app = cynovik.app.Application.GetApplication().GetRaceLayer();
            var localDriver = app.GetRaceComponent().GetLocalDriver();
            // The HUD gets the activation event for any driver, but the camera controllers only
            // get it when this power-up belongs to the local driver.
            bool isLocal = localDriver == GetDriver();

            var puEvent = new PowerUpActivatedEvent(GetType(), isLocal);

            app.GetHUDLayer().OnEvent(puEvent);
            if (isLocal)
            {
                app.GetNFSScene().GetCameraControllerManager().OnEvent(puEvent);
            }
            PlayActivatedVO();
        }

        public void Deactivate()
        {
            // The hook and the camera event run only on an active-to-inactive change, while the
            // count is reset to 0 on every call.
            if (m_Active)
            {
                m_Active = false;
                OnDeactivate();
                var app = cynovik.app.Application.GetApplication().GetRaceLayer();
                var localDriver = app.GetRaceComponent().GetLocalDriver();
                if(localDriver == GetDriver())
                {
                    app.GetNFSScene().GetCameraControllerManager().OnEvent(
                        new PowerUpDeactivatedEvent(
                            GetType(),
                            localDriver == GetDriver()));
                }
            }
            m_ActivationCount = 0;
        }

        public bool IsActive()
        {
            return m_Active;
        }

        public void SetParentState(PowerUpState parent)
        {
            m_Parent = parent;
        }

        public PowerUpState GetParentState()
        {
            return m_Parent;
        }

        public RaycastDriver GetDriver()
        {
            // Follows the parent state to its manager's driver and casts that driver to
            // RaycastDriver.
            return (RaycastDriver)m_Parent.GetParentManager().GetParentDriver();
        }

        public virtual void PrepareUpdate(PowerupUpdate powerupUpdate)
        {
            powerupUpdate.activationCount = m_ActivationCount;
        }

        public virtual void ApplyUpdate(PowerupUpdate powerupUpdate)
        {
            // For example, with a local count of 1 and an incoming count of 2, Activate runs and
            // brings the local count to 2. An incoming count of 3 needs a second update to catch
            // up, because each call activates once. Nothing happens while the parent state is
            // inactive.
            if (m_Parent.IsActive() &&
                powerupUpdate.activationCount > m_ActivationCount)
            {
                Activate();
            }
        }

        public virtual void EnableMultiplayer()
        {
            m_Multiplayer = true;
        }

        public virtual void PlayRechargingVO()
        {
        }

        public virtual void PlayChargedVO()
        {
        }

        public virtual void PlayActivatedVO()
        {
        }

        public virtual void Cancel()
        {
            // Every driver the race component lists is told that this power-up type was cancelled;
            // afterwards the power-up is deactivated if it was active.
            var otherDrivers = GetAllDrivers();
            foreach (var driver in otherDrivers)
            {
                driver.OnCancelPowerUp(GetType());
            }
            if (IsActive())
            {
                Deactivate();
            }
        }

        public virtual Vector3 GetWorldPosition()
        {
            // Uses the driver's current spline point, so the result follows the track line rather
            // than the car body.
            return GetDriver().GetTrackPositionComponent().GetSplinePointInfo().GetPosition();
        }

        public virtual Vector3 GetWorldFacing()
        {
            return GetDriver().GetTrackPositionComponent().GetSplinePointInfo().GetTangent();
        }

        public virtual void OnKeepGraphicAfterDeactivated()
        {
        }

        public virtual void OnKillGraphicAfterDeactivated()
        {
        }

        // called when an AI owner destroys a powerup target
        public virtual void OnTargetEliminated(Driver target)
        {
        }

        public PowerUp(PowerUpID type)
        {
            m_Type = type;
            m_Active = false;
            m_ActivationCount = 0;
            m_Parent = null;
            m_Multiplayer = false;
        }

        public virtual void Destructor()
        {
        }

        protected virtual bool OnUpdateActive(Timestep timestep) { return false; }
        protected virtual void OnUpdateInactive(Timestep timestep) { }
        protected virtual void OnActivate() { }
        protected virtual void OnDeactivate() { }
        protected virtual void OnReactivate() { }

        protected float GetTotalTrackDistance()
        {
            return GetDriver().GetTrackPositionComponent().GetPath().GetTotalTrackDistance();
        }

        protected float GetOpponentDistance(Driver opponent)
        {
            // The distance along the opponent's current path is mapped onto the main path so it
            // can be compared across paths.
            float distance = opponent.GetTrackPositionComponent().GetLocalPathDistance();
            return opponent.GetTrackPositionComponent().GetPath().MapCurrentPathToMainPath(distance);
        }

        protected float GetDistanceToOpponent(Driver opponent)
        {
            // positive result means the opponent is in front
            Driver racer = GetDriver();
            sydaro.track.TrackPositionComponent targetTrackPositionComponent = opponent.GetTrackPositionComponent();
            sydaro.track.TrackPositionComponent driverTrackPositionComponent = racer.GetTrackPositionComponent();

            float targetDistance;
            float driverDistance;
            float result;

            sydaro.track.TrackSplineCoordinate coord = targetTrackPositionComponent.GetSplineCoordinate();
            targetDistance = coord.GetDistance();

            driverDistance = driverTrackPositionComponent.GetSplineCoordinate().GetDistance();

            // Both spline distances are mapped to the main path first, so drivers on branch paths
            // are measured on one scale.
            targetDistance = targetTrackPositionComponent.GetPath().MapCurrentPathToMainPath(targetDistance);
            driverDistance = driverTrackPositionComponent.GetPath().MapCurrentPathToMainPath(driverDistance);

            result = driverTrackPositionComponent.GetPath().GetSignedDistance(driverDistance, targetDistance);
            // For a driver travelling backward the sign is flipped, so positive still means ahead
            // in that driver's direction of travel.
            if (driverTrackPositionComponent.GetDirection() != sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
            {
                return result;
            }

            return -result;
        }

        protected bool IsOpponentGoingTheWrongWay(Driver opponent)
        {
            var race = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent() as event_.RoadRaceComponent;
            // In a road race, non-traffic opponents use the race's own wrong-way check. Everyone
            // else counts as going the wrong way when their track direction is backward.
            if (race != null && !opponent.IsTraffic())
            {
                return race.DriverGoingWrongWay(opponent);
            }
            
            return opponent.GetTrackPositionComponent().GetDirection() == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD; 
        }

        protected bool CanDespawnObject(Driver opponent, float objectDistance, float despawnDistance)
        {
            sydaro.track.TrackPositionComponent opponentTrackPositionComponent = opponent.GetTrackPositionComponent();
            // Without a track position component, the object can always be despawned.
            if (opponentTrackPositionComponent == null)
            {
                return true;
            }

            float opponentDistance = opponentTrackPositionComponent.GetMainPathDistance();
            // This is the signed main-path distance from the object to the opponent, positive when
            // the opponent is ahead, matching the sign used in GetDistanceToOpponent.
            float distance = opponentTrackPositionComponent.GetTrackComponent().GetMainPath().GetSignedDistance(objectDistance, opponentDistance);

            // An opponent going the wrong way leaves the object behind on the negative side, so
            // the test is mirrored. With despawnDistance 50, a distance of -60 despawns and 60
            // does not.
            if (IsOpponentGoingTheWrongWay(opponent))
            {
                return distance < -despawnDistance;
            }

            return distance > despawnDistance;
        }

        protected bool CanDespawnObject(Driver opponent, Vector3 objectPosition, float despawnDistance)
        {
            Vector3 opponentPosition = opponent.GetRigidBodyComponent().GetPosition();
            // Comparing squared lengths avoids a square root. For example, objects 30 apart with a
            // 25 despawn distance give 900 > 625, so the result is true.
            float distanceSqr = Vector3.lengthSqr(objectPosition - opponentPosition);
            float despawnDistanceSqr = despawnDistance * despawnDistance;
            return distanceSqr > despawnDistanceSqr;
        }

        protected Matrix4 GetOpponentTransform(Driver opponent)
        {
            return opponent.GetVehicleActor().GetComponent<cynovik.componentsold.transforms.TransformComponent>(cynovik.componentsold.transforms.TransformComponent.Type()).GetWorldTransform();
        }

        /// <summary>
        /// Returns the nearest opponent ahead when there is one, otherwise the nearest one behind,
        /// or null when none qualifies. Passing true considers only opponents strictly ahead.
        /// </summary>
        protected Driver GetClosestOpponent(bool ignoreTrailingOpponents)
        {
            Driver chosenOpponent = null;
            float chosenOpponentDistance = float.MaxValue;
                
            Driver racer = GetDriver();
            var otherDrivers = GetAllDrivers(); 
            
            // if this is a RoadRaceComponent, make sure we never target drivers that have finished the race already.
            var race = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent() as event_.RoadRaceComponent;
            foreach (var otherDriver in otherDrivers)
            {
                if(otherDriver.IsEnabled())
                {
                    if (race == null || !race.DriverCompletedRace(otherDriver))
                    {
                        if (otherDriver != racer)
                        {
                            // Skips drivers that are under their intro/outro controller or whose
                            // controller is inactive.
                            if (otherDriver.GetController() == otherDriver.GetIntroOutroController() || !otherDriver.GetController().GetActive())
                            {
                                continue;
                            }

                            float distanceToOpponent = GetDistanceToOpponent(otherDriver);

                            if (!ignoreTrailingOpponents || distanceToOpponent > 0)
                            {
                                bool newPotential = false;
                                // Any opponent at distance 0 or ahead replaces a trailing choice,
                                // and among opponents ahead the smallest distance wins. A trailing
                                // opponent replaces only a trailing choice that is farther behind.
                                // For distances -10, 30 and 5, the choice goes from -10 to 30 to
                                // 5.
                                if (distanceToOpponent < 0.0f)
                                {
                                    if (chosenOpponent != null)
                                    {
                                        if (distanceToOpponent > chosenOpponentDistance)
                                        {
                                            newPotential = true;
                                        }
                                    }
                                    else
                                    {
                                        newPotential = true;
                                    }
                                }
                                else if (chosenOpponentDistance < 0.0f)
                                {
                                    newPotential = true;
                                }
                                else if (distanceToOpponent < chosenOpponentDistance)
                                {
                                    newPotential = true;
                                }

                                if (newPotential)
                                {
                                    chosenOpponentDistance = distanceToOpponent;
                                    chosenOpponent = otherDriver;
                                }
                            }
                        }
                    }
                }
            }

            return chosenOpponent;
        }

        protected Driver GetBestRankedOpponent()
        {
            List<Driver> otherDrivers = GetAllDrivers();
            
            // if this is a RoadRaceComponent, return the best ranking driver that hasn't finished yet.
            var race = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent() as event_.RoadRaceComponent;
            // In a road race, this picks the lowest rank among enabled, non-traffic drivers that
            // haven't finished; the first eligible driver is always taken, and null is returned if
            // none is eligible. Other race types fall back to the closest opponent, trailing ones
            // included.
            if(race != null)
            {
                uint bestRank = uint.MaxValue;
                Driver bestRankedDriver = null;
                foreach (var driver in otherDrivers)
                {
                    if (driver.IsEnabled() && !driver.IsTraffic() && !race.DriverCompletedRace(driver))
                    {
                        var rank = race.GetRanking(driver);
                        if(rank < bestRank || bestRankedDriver == null)
                        {
                            bestRank = (uint)rank;
                            bestRankedDriver = driver;
                        }
                    }
                }
                return bestRankedDriver;

            }
            
            return GetClosestOpponent(false);
        }

        protected List<sydaro.car.Driver> GetAllDrivers()
        {
            return cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent().GetDrivers();
        }

        static public void DrawArrow(Vector3 from, Vector3 to, cynovik.Color colour)
        {
            cynovik.debug.LineGraphics.GetLineGraphics().DrawArrow(from, to, colour);
        }

        static public void DrawLine(Vector3 from, Vector3 to, cynovik.Color colour)
        {
            cynovik.debug.LineGraphics.GetLineGraphics().DrawLine(from, to, colour);
        }

        static public void DrawMarker(Vector3 position, cynovik.Color colour)
        {
            DrawMarker(position, colour, 1);
        }

        /// <summary>
        /// Draws three axis-aligned lines, each of length scale, crossing at the given position.
        /// </summary>
        static public void DrawMarker(Vector3 position, cynovik.Color colour, float scale)
        {
            DrawLine(position - new Vector3(scale*0.5f, 0.0f, 0.0f), position + new Vector3(scale * 0.5f, 0.0f, 0.0f), colour);
            DrawLine(position - new Vector3(0.0f, scale * 0.5f, 0.0f), position + new Vector3(0.0f, scale * 0.5f, 0.0f), colour);
            DrawLine(position - new Vector3(0.0f, 0.0f, scale * 0.5f), position + new Vector3(0.0f, 0.0f, scale * 0.5f), colour);
        }

        static public void DrawTransform(Matrix4 transform)
        {
            // Draws each basis axis as an arrow from the translation: X in red, Y in green and Z
            // in blue.
            Vector3 translation = transform.getTranslation();
            Matrix3 upper3x3 = transform.getUpper3x3();
            DrawArrow(translation, translation + (upper3x3 * new Vector3(1.0f, 0.0f, 0.0f)), cynovik.Color.RED);
            DrawArrow(translation, translation + (upper3x3 * new Vector3(0.0f, 1.0f, 0.0f)), cynovik.Color.GREEN);
            DrawArrow(translation, translation + (upper3x3 * new Vector3(0.0f, 0.0f, 1.0f)), cynovik.Color.BLUE);
        }

        protected sydaro.powerups.PowerUpState m_Parent;
        private PowerUpID m_Type;
        private bool m_Active;
        /// <summary>
        /// Number of activations since the last Deactivate. It is sent in updates and compared when
        /// updates are received, to keep activations in step across machines.
        /// </summary>
        private int m_ActivationCount;
        protected bool m_Multiplayer;
    }
}
