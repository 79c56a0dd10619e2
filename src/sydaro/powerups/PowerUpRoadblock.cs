/*
 * Runs the roadblock power-up: activation picks a target, has the special object manager place a
 * roadblock actor ahead of it, fades that actor's meshes in, and records its world position and
 * facing. Collisions reach OnRoadBlockHit, which marks the deploy successful once and handles each
 * hit driver a single time, with an active Overdrive turning the hit into that driver's success.
 * Each active update advances both fades and measures every roadblock rigid body's distance along
 * the track. It returns false while any enabled non-traffic driver is too close to despawn, and
 * true once all are clear, after marking unhit drivers as evaders. Reactivation moves the current
 * actor into a fade-out slot, deactivation disables both slots, and multiplayer updates carry the
 * deployed flag and roadblock index.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;
using cynovik;
using cynovik.app;
using sydaro.physics;
using sydaro.track;
using sydaro.car;
using sydaro.layers;
using sydaro.multiplayer;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using sydaro.debug;

namespace sydaro.powerups
{
    public class RoadblockPowerUp : PowerUp
    {
        /// <summary>
        /// Event posted only to a player driver whose active Overdrive absorbed a roadblock hit.
        /// </summary>
        public class DriverOverdriveRoadBlock : BaseEvent
        {
            public DriverOverdriveRoadBlock() : base(EventType.DRIVER_OVERDRIVE_ROADBLOCK)
            {
            }
        }

        public RoadblockPowerUp() : base(PowerUpID.Roadblock) 
        {
            m_HitDrivers = new List<Driver>();
            m_RigidBodyDistances = new List<float>();
            // Stays at uint.MaxValue until OnActivate or ApplyUpdate writes an index.
            m_RoadblockIndex = uint.MaxValue;
            // Fade-in starts at alpha 0 and fade-out at alpha 1, the values each interpolator runs
            // from once Reset.
            m_AlphaFactorFadeIn = new InterpolatorFloat(0.0f);
            m_AlphaFactorFadeOut = new InterpolatorFloat(1.0f);
            m_FadingIn = false;
            m_FadingOut = false;
        }

        /// <summary>
        /// Called with a collided body and impact strength; the body is matched against each
        /// driver's vehicle actor to find who drove into the roadblock.
        /// </summary>
        public void OnRoadBlockHit(RigidBodyComponent body, float strength)
        { 
            Driver playerDriver = this.GetDriver();
            List<Driver> allDrivers = this.GetAllDrivers();
            foreach (Driver d in allDrivers)
            {
                // Qualifies only enabled, non-traffic drivers other than the owner, whose vehicle
                // is the struck body, and only when the impact exceeds the tweak minimum.
                if (d.IsEnabled() && d != playerDriver && !d.IsTraffic() &&
                    d.GetVehicleActor() == body.GetActor() && strength > Tweaks.GetRoadblockMinCollisionStrength())
                {
                    bool bOverdriveactive = d.GetPowerUpManager().IsPowerUpActive(PowerUpID.Overdrive);

                    // The first qualifying hit on a driver without Overdrive credits the owner;
                    // m_Successful keeps later hits from crediting or playing the voice line
                    // again.
                    if (!bOverdriveactive && !m_Successful)
                    {
                        // Successful Roadblock deploy
                        this.GetDriver().OnPowerUpSuccessful(PowerUpID.Roadblock);
                        m_Successful = true;
                        PlayVO("succeeded", CarSoundComponent.VOPriority.Critical);
                    }

                    if (!this.HasBeenHitByDriver(d))
                    {
                        // If the target driver is in overdrive, then the roadblock has failed
                        if (bOverdriveactive)
                        {
                            d.OnPowerUpSuccessful(PowerUpID.Overdrive);
                            // The failure line and event go only to a player driver; AI drivers in
                            // Overdrive just get the Overdrive success.
                            if (d.IsPlayer())
                            {
                                PlayVO("failed_overdrive", CarSoundComponent.VOPriority.Critical);
                                d.PostEvent(new DriverOverdriveRoadBlock());
                            }
                        }
                        else // We got successfully hit by roadblock
                            d.OnHitByPowerUp(PowerUpID.Roadblock);

                        // Recorded whether the hit succeeded or was absorbed, so the driver is
                        // neither processed again nor later counted as an evader.
                        m_HitDrivers.Add(d);
                    }
                }
            }
        }

        /// <summary>
        /// Track distance of the roadblock, written by TriggerRoadBlock in OnActivate; also used
        /// for rigid bodies that lie off every track piece.
        /// </summary>
        public float GetRoadblockDistance()
        {
            return m_RoadblockDistance;
        }

        public uint GetRoadblockIndex()
        {
            return m_RoadblockIndex;
        }

        public override void PlayChargedVO()
        {
            PlayVO("charged", CarSoundComponent.VOPriority.Chatter);
        }

        public override void PlayActivatedVO()
        {
            PlayVO("activated", CarSoundComponent.VOPriority.Notification);
        }

        public override Vector3 GetWorldPosition() { return m_WorldPosition; }
        public override Vector3 GetWorldFacing() { return m_WorldFacing; }

        /// <summary>
        /// Fades advance before the deployed check, so a fading actor keeps fading even when
        /// nothing is deployed.
        /// </summary>
        protected override bool OnUpdateActive(Timestep timestep)
        {
            UpdateFadeIn(timestep);
            UpdateFadeOut(timestep);

            if (!m_Deployed)
            {
                return true;
            }

            SpecialObjectManager specialObjectManager = Application.GetApplication().GetSpecialObjectManager();
            TrackComponent trackComponent = Application.GetApplication().GetRaceLayer().GetNFSScene().GetTrackComponent();
            m_RigidBodyDistances.Clear();
            for (int i = 0; i < m_RigidBodies.Count; i++)
            {
                TrackPieceComponent trackPieceComponent;
                // Each body's distance is its spline coordinate plus the start distance of its
                // path node's spline, so a body 120 units along a spline that starts at 1000 gets
                // 1120.
                if (trackComponent.GetTrackPieceComponent(m_RigidBodies[i].GetPosition(), out trackPieceComponent))
                {
                    int pathNodeIndex = 0;
                    TrackSplinePointInfo splinePointInfo = trackPieceComponent.CalculateSplinePointInfo(m_RigidBodies[i].GetPosition(), ref pathNodeIndex);
                    PathNodeComponent pathNode = trackPieceComponent.GetPathNode(pathNodeIndex);
                    m_RigidBodyDistances.Add(splinePointInfo.GetSplineCoordinate().GetDistance() + pathNode.GetSpline().GetPathStartDistance());
                }
                else
                {
                    // Off-track bodies fall back to the roadblock distance, keeping this list
                    // aligned one-to-one with m_RigidBodies.
                    m_RigidBodyDistances.Add(m_RoadblockDistance);
                }
            }

            List<Driver> gridDrivers = GetAllDrivers();
            foreach (Driver driver in gridDrivers)
            {
                if (!driver.IsTraffic() && driver.IsEnabled())
                {
                    for (int i = 0; i < m_RigidBodyDistances.Count; i++)
                    {
                        // Drivers whose vehicle actor is disabled are skipped and cannot hold the
                        // roadblock in place.
                        if (driver.GetVehicleActor().IsEnabled())
                        {
                            if(!CanDespawnObject(driver, m_RigidBodyDistances[i], Tweaks.GetRoadblockMinDespawnDistance()))
                            {
                                // One driver within despawn range of any body ends the update
                                // here, so no evasion is recorded yet.
                                return false;
                            }
                        }
                    }
                }
            }

            // Any drivers thay didn't get hit are evaded now because the player can't hit them
            // by driving forward.
            foreach (Driver driver in gridDrivers)
            {
                // Reached only when every driver is far enough away; each driver in the list that
                // never hit the roadblock is told it evaded.
                if (!this.HasBeenHitByDriver(driver))
                {
                    driver.OnEvadedPowerUp(PowerUpID.Roadblock);
                }
            }

            return true;
        }

        protected override void OnUpdateInactive(Timestep timestep)
        {
            Application.GetApplication().GetSpecialObjectManager().DebugDraw();
        }

        protected override void OnActivate()
        {
            // Falls back from the best-ranked opponent to the closest opponent, then to the owner;
            // deployment happens only if one of them exists.
            Driver target = GetBestRankedOpponent();
            if (target == null)
            {
                target = GetClosestOpponent(false);
            }

            if (target == null)
            {
                target = GetDriver();
            }

            if (target != null)
            {
                SpecialObjectManager specialObjectManager = Application.GetApplication().GetSpecialObjectManager();
                // In multiplayer the manager places the roadblock without the target's distance or
                // direction; either overload writes the chosen distance and index back through the
                // ref arguments.
                if (m_Multiplayer)
                {
                    specialObjectManager.TriggerRoadBlock(this, ref m_RoadblockDistance, ref m_RoadblockIndex);
                }
                else
                {
                    specialObjectManager.TriggerRoadBlock(this, GetOpponentDistance(target), IsOpponentGoingTheWrongWay(target), ref m_RoadblockDistance, ref m_RoadblockIndex);
                }

                List<MeshComponent> meshComponentList = new List<MeshComponent>();
                m_Roadblock[0] = specialObjectManager.GetRoadBlockActor(m_RoadblockIndex);
                m_RigidBodies.Clear();
                // The rigid bodies collected here are the ones OnUpdateActive measures against the
                // despawn distance.
                m_Roadblock[0].GetComponentsInChildren<RigidBodyComponent>(m_RigidBodies);
                m_Roadblock[0].GetComponentsInChildren<MeshComponent>(meshComponentList);

                for (int i = 0; i < meshComponentList.Count; i++)
                {
                    // Opaque REPLACE blending would make the alpha factor have no effect, so such
                    // appearances are switched to ALPHA before fading.
                    if (meshComponentList[i].GetMesh().GetAppearance(0).GetCompositingMode().GetBlending() == microedition.m3g.CompositingMode.REPLACE)
                    {
                        meshComponentList[i].GetMesh().GetAppearance(0).GetCompositingMode().SetBlending(microedition.m3g.CompositingMode.ALPHA);
                    }

                    // Every mesh starts fully transparent; UpdateFadeIn raises the alpha over the
                    // fade-in time.
                    meshComponentList[i].GetMesh().SetAlphaFactor(0.0f);
                }

                m_AlphaFactorFadeIn.Reset(0.0f, 1.0f, (int)Tweaks.GetRoadblockFadeInTimeMilli(), InterpolationType.INTERP_Linear);
                m_FadingIn = true;

                // Allow the players' traffic to target this roadblock for evades.
                target.OnBecameTargetForPowerUp(this.GetType());

                // Per-deploy state is reset so drivers hit by an earlier roadblock can be hit
                // again and success is judged anew.
                m_HitDrivers.Clear();
                m_Successful = false;

                this.GetDriver().GetSounds().StartRoadblockSound();

                // Position and facing come from the roadblock's spline point and are what
                // GetWorldPosition and GetWorldFacing report.
                TrackPositionComponent trackPositionComponent = m_Roadblock[0].GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
                m_WorldPosition = trackPositionComponent.GetSplinePointInfo().GetPosition();
                m_WorldFacing = trackPositionComponent.GetSplinePointInfo().GetTangent();

                m_Deployed = true;
            }
            else
            {
                // Without a target nothing is placed, so OnUpdateActive returns true straight away
                // and OnDeactivate skips cleanup.
                m_Deployed = false;
            }
        }

        protected override void OnDeactivate()
        {
            // A deploy that no driver hit without Overdrive counts as a failure for the owner.
            if (!m_Successful)
            {
                this.GetDriver().OnPowerUpFailure(PowerUpID.Roadblock);
                PlayVO("failed", CarSoundComponent.VOPriority.Chatter);
            }

            if (m_Deployed)
            {
                SpecialObjectManager specialObjectManager = Application.GetApplication().GetSpecialObjectManager();
                // Both slots are disabled, so an actor still fading out in slot 1 is removed along
                // with the current one.
                for (int i = 0; i < 2; ++i)
                {
                    specialObjectManager.DisableRoadBlock(m_Roadblock[i]);
                    m_Roadblock[i] = null;
                }
                specialObjectManager.EndRoadBlock(this);
            }
        }
        protected override void OnReactivate()
        {
            // Reactivating sends the current roadblock into the fade-out slot.
            this.StartFadeOut();
        }

        public override void PrepareUpdate(PowerupUpdate powerupUpdate)
        {
            base.PrepareUpdate(powerupUpdate);

            // The index is sent only when deployed, and ApplyUpdate reads it back only under the
            // same flag.
            powerupUpdate.extraState.roadblock_deployed = m_Deployed;
            if ( powerupUpdate.extraState.roadblock_deployed )
            {
                powerupUpdate.extraState.roadblock_deployedIndex = m_RoadblockIndex;
            }
        }

        public override void ApplyUpdate(PowerupUpdate powerupUpdate)
        {
            if ( powerupUpdate.extraState.roadblock_deployed )
            {
                // The received index is stored before base.ApplyUpdate runs.
                m_RoadblockIndex = powerupUpdate.extraState.roadblock_deployedIndex;
            }

            base.ApplyUpdate(powerupUpdate);
        }

        private void PlayVO(string vo, CarSoundComponent.VOPriority priority)
        {
            // Voice paths are prefixed, so "succeeded" plays "roadblock/succeeded" on the owner's
            // sounds.
            this.GetDriver().GetSounds().PlayVOCareer("roadblock/" + vo, priority);
            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            RaycastDriver player = raceLayer.GetRaceComponent().GetLocalDriver();
            // When the owner is not the local driver, the local driver hears the line too, except
            // the "charged" line; a local owner hears it once.
            if (this.GetDriver() != player && vo != "charged")
            {
                player.GetSounds().PlayVOCareer("roadblock/" + vo, priority);
            }
        }

        private bool HasBeenHitByDriver(Driver driver)
        {
            // Matches by reference with a linear scan over the hit list.
            foreach (Driver hitDriver in m_HitDrivers)
            {
                if (hitDriver == driver)
                {
                    return true;
                }
            }
            return false;
        }
        
        // FADING ==================================================================

        private void StartFadeOut()
        {
            SpecialObjectManager specialObjectManager = Application.GetApplication().GetSpecialObjectManager();
            // With no current roadblock there is nothing to fade, so only the fade-out flag is
            // cleared.
            if (m_Roadblock[0] != null)
            {
                // An actor still fading in slot 1 is cut off at once to free the slot.
                specialObjectManager.DisableRoadBlock(m_Roadblock[1]);
                m_Roadblock[1] = null;
                Actor actor = m_Roadblock[0];
                // After the swap slot 1 holds the current actor and slot 0 is null, because slot 1
                // was emptied first.
                m_Roadblock[0] = m_Roadblock[1];
                m_Roadblock[1] = actor;

                if (m_Roadblock[1] != null)
                {
                    this.GetDriver().GetSounds().StopRoadblockSound();
                    m_FadingOut = true;
                    // Alpha runs linearly from 1 to 0 over the tweak's fade-out milliseconds.
                    m_AlphaFactorFadeOut.Reset(1.00f, 0.0f, (int)Tweaks.GetRoadblockFadeOutTimeMilli(), InterpolationType.INTERP_Linear);
                }
            }
            else
            {
                m_FadingOut = false;
            }
        }

        private void UpdateFadeIn(Timestep timestep)
        {
            // The interpolator advances every call, even when no fade is in progress.
            m_AlphaFactorFadeIn.OnUpdate(timestep);
            SpecialObjectManager specialObjectManager = Application.GetApplication().GetSpecialObjectManager();
            if (m_FadingIn)
            {
                if (m_AlphaFactorFadeIn.IsFinished())
                {
                    m_FadingIn = false;
                }
                else if (m_Roadblock[0] != null)
                {
                    // The mesh list is rebuilt each frame from slot 0's children, and each mesh
                    // gets the current alpha.
                    List<MeshComponent> meshComponentList = new List<MeshComponent>();
                    m_Roadblock[0].GetComponentsInChildren<MeshComponent>(meshComponentList);
                    for (int i = 0; i < meshComponentList.Count; i++)
                    {
                        meshComponentList[i].GetMesh().SetAlphaFactor(m_AlphaFactorFadeIn.GetValue());
                    }
                }
            }
        }

        private void UpdateFadeOut(Timestep timestep)
        {
            // Mirrors UpdateFadeIn but drives slot 1, and disables that actor once the fade ends.
            m_AlphaFactorFadeOut.OnUpdate(timestep);
            SpecialObjectManager specialObjectManager = Application.GetApplication().GetSpecialObjectManager();
            if (m_FadingOut)
            {
                if (m_AlphaFactorFadeOut.IsFinished())
                {
                    // On completion the faded actor is disabled and the slot emptied, so
                    // StartFadeOut can reuse it.
                    specialObjectManager.DisableRoadBlock(m_Roadblock[1]);
                    m_Roadblock[1] = null;
                    m_FadingOut = false;
                }
                else if (m_Roadblock[1] != null)
                {
                    List<MeshComponent> meshComponentList = new List<MeshComponent>();
                    m_Roadblock[1].GetComponentsInChildren<MeshComponent>(meshComponentList);
                    for (int i = 0; i < meshComponentList.Count; i++)
                    {
                        meshComponentList[i].GetMesh().SetAlphaFactor(m_AlphaFactorFadeOut.GetValue());
                    }
                }
            }
        }

        private bool m_Successful;
        private bool m_Deployed;
        /// <summary>
        /// Each driver appears at most once, guarded by HasBeenHitByDriver.
        /// </summary>
        private List<Driver> m_HitDrivers;

        private bool m_FadingIn;
        private bool m_FadingOut;

        /// <summary>
        /// Slot 0 holds the deployed roadblock and slot 1 the one fading out.
        /// </summary>
        private Actor[] m_Roadblock = new Actor[2];
        uint m_RoadblockIndex;
        private float m_RoadblockDistance;
        private Vector3 m_WorldPosition;
        private Vector3 m_WorldFacing;
        private InterpolatorFloat m_AlphaFactorFadeIn;
        private InterpolatorFloat m_AlphaFactorFadeOut;
        private List<RigidBodyComponent> m_RigidBodies = new List<RigidBodyComponent>();
        /// <summary>
        /// Index-aligned with m_RigidBodies and rebuilt on every deployed active update.
        /// </summary>
        private List<float> m_RigidBodyDistances = new List<float>();
    }
}
