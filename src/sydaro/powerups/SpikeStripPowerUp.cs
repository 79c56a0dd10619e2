/*
 * Implements a power-up that, once its delay conditions are met, drops a spike strip on the track
 * oriented by the track spline's tangent. On each active update it then checks every nearby
 * enabled driver for crossing the strip. A hit is found by testing whether a driver's motion
 * during the last physics step crossed the plane through the deploy point, whose normal is the
 * deploy facing, within a lateral limit. Two strip models share one render-flag byte, so an
 * earlier strip can fade out at index 1 while a new one is shown at index 0. In multiplayer the
 * deployed flag and position travel through PrepareUpdate and ApplyUpdate, and deployment waits
 * for that received state instead of a timer.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;
using cynovik;
using cynovik.app;
using cynovik.componentsold.transforms;
using cynovik.physics;
using general.math;
using sydaro.car;
using sydaro.layers;
using sydaro.multiplayer;
using sydaro.physics;
using sydaro.track;
using sydaro.debug;

namespace sydaro.powerups
{
    public class SpikeStripPowerUp : PowerUp, AnimPlayer3D.TriggerListener
    {

        /// <summary>
        /// Each model has two bits: ENABLED while it is the live strip, and PROTECTED while it is
        /// kept on screen after deactivation; a model renders if either of its bits is set.
        /// </summary>
        private const byte RENDER_STRIP_0_ENABLED = 0x01;
        private const byte RENDER_STRIP_1_ENABLED = 0x04;
        private const byte RENDER_STRIP_0_PROTECTED = 0x02;
        private const byte RENDER_STRIP_1_PROTECTED = 0x08;

        private byte m_ModelRenderFlags;
        private Model[] m_SpikeStrip = new Model[2];
        private bool m_Successful;
        private bool m_SuccessMessageShown;
        private bool m_FadeOutInProgress;
        /// <summary>
        /// Milliseconds since OnActivate, advanced in OnUpdateActive.
        /// </summary>
        private uint m_Timer;
        /// <summary>
        /// Milliseconds since the current fade-out started; fading always applies to the model at
        /// index 1.
        /// </summary>
        private uint m_FadeOutTimer;

        private Vector3 m_DeployPosition;
        private Vector3 m_DeployFacing;
        private bool m_Deployed;

        /// <summary>
        /// Deployed state last received from the network; it lets OnActivate deploy at once if the
        /// remote update arrived before activation.
        /// </summary>
        private bool m_MultiplayerDeployed;

        public SpikeStripPowerUp()
        : base(PowerUpID.SpikeStrip)
        {
            m_ModelRenderFlags = 0x00;
            m_Successful = false;
            m_SuccessMessageShown = false;
            m_FadeOutInProgress = false;
            m_Timer = 0;
            m_FadeOutTimer = 0;
            m_DeployPosition = new Vector3();
            m_DeployFacing = new Vector3();
            m_Deployed = false;

            m_MultiplayerDeployed = false;

            // Both models load the same mesh and start hidden; after this, visibility changes only
            // through AddRenderFlags and RemoveRenderFlags.
            for (int i = 0; i < m_SpikeStrip.Length; ++i)
            {
                m_SpikeStrip[i] = new Model();
                m_SpikeStrip[i].Load("/published/models/cars/fx_spikestrip.m3g");
                m_SpikeStrip[i].GetGroup().SetRenderingEnable(false);
                m_SpikeStrip[i].GetAnimPlayer3D().SetTriggerListener(this);
            }
        }

        //-------------------------------------------
        // AnimPlayer3D.TriggerListener functions

        public void OnAnimTrigger(String triggerId, AnimPlayer3D source)
        {
            // When the one-shot activation animation ends, the model switches to its ACTIVE
            // animation.
            if (triggerId == "EndActivate")
            {
                source.SetAnim("ACTIVE", 56);
            }
        }

        public override void PlayChargedVO()
        {
            PlayVO("charged", CarSoundComponent.VOPriority.Chatter);
        }

        //-------------------------------------------

        public override Vector3 GetWorldPosition()
        {
            return m_DeployPosition;
        }

        public override Vector3 GetWorldFacing()
        {
            return m_DeployFacing;
        }

        public bool HasBeenDeployed()
        {
            return m_Deployed;
        }

        public uint TimeSinceActivation()
        {
            return m_Timer;
        }

        public uint RemainingTimeUntilDeployment()
        {
            if (!m_Deployed)
            {
                // While waiting, this is the delay minus the elapsed milliseconds; for example, a
                // 3000 ms delay with 1200 ms elapsed gives 1800. Once deployed it returns 0.
                return Tweaks.GetSpikeStripDeploymentDelay() - m_Timer;
            }

            return 0;
        }

        public uint MaximumTimeUntilDeployment()
        {
            return Tweaks.GetSpikeStripDeploymentDelay();
        }

        public void DeployStrip()
        {
            m_Deployed = true;

            TransformComponent vehicleTransform = GetDriver().GetVehicleActor().GetTransformComponent();
            TrackPositionComponent trackPos = GetDriver().GetTrackPositionComponent();
            TrackSplinePointInfo splineInfo = GetDriver().GetTrackPositionComponent().GetSplinePointInfo();

            // The position is taken from the vehicle, then its height is replaced by the track
            // surface height when the track reports one, so the strip sits on the road.
            m_DeployPosition = vehicleTransform.GetWorldPosition();

            float height = 0f;
            if (trackPos.GetTrackComponent().GetHeight(m_DeployPosition, ref height))
            {
                m_DeployPosition.mY = height;
            }

            // The facing comes from the driver's current spline point, not from the car's heading.
            OnStripDeployed(splineInfo);
        }

        protected override bool OnUpdateActive(Timestep timestep)
        {
            // Fade-out and animation advance on every active update, even before deployment.
            UpdateFadeOut(timestep);
            UpdateSpikeStripMeshes(timestep);

            m_Timer += (uint)timestep.GetMilliseconds();
            if (DelayConditionsMet())
            {
                // The first update that meets the delay conditions deploys; later ones run the hit
                // test.
                if (!m_Deployed)
                {
                    DeployStrip();
                }
                else
                {
                    // Stays true unless some non-traffic driver is within range; if only traffic,
                    // or nobody, is near the strip, the method returns true.
                    bool trafficOnly = true;
                    Driver driver = GetDriver();
                    List<Driver> drivers = GetAllDrivers();
                    foreach (Driver targetDriver in drivers)
                    {
                        // Only drivers for which CanDespawnObject returns false at the minimum
                        // despawn distance are tested, and the owner can be one of them.
                        if (targetDriver.IsEnabled() && !CanDespawnObject(targetDriver, m_DeployPosition, Tweaks.GetSpikeStripMinDespawnDistance()))
                        {
                            if (!targetDriver.IsTraffic())
                            {
                                trafficOnly = false;
                            }

                            // The owner is skipped until m_Timer reaches the deployment delay plus
                            // 1000 ms, so its own strip cannot hit it during that second.
                            if (targetDriver != driver || m_Timer >= Tweaks.GetSpikeStripDeploymentDelay() + 1000)
                            {
                                RigidBodyComponent rb = targetDriver.GetRigidBodyComponent();
                                Matrix4 initialTransform = rb.GetPhysicsStepInitialTransform();
                                Vector3 initialPos = initialTransform.getTranslation();
                                Vector3 finalPos = rb.GetTransform().getTranslation();

                                // First value: movement along the facing during the last physics
                                // step. Second value: signed distance from the step's start to the
                                // strip plane along the same axis.
                                float distToDeployPlane = Vector3.dot(m_DeployFacing, finalPos - initialPos);
                                float distFromStartToDeployPlane = -Vector3.dot(m_DeployFacing, initialPos - m_DeployPosition);

                                // Skips drivers moving parallel to the plane, which would divide
                                // by almost zero.
                                if (Math.Abs(distToDeployPlane) > 0.0001f)
                                {
                                    // Fraction of the step at which the plane is crossed; for
                                    // example, facing (0,0,1), strip at z=10, start z=9 and end
                                    // z=11 give 1/2 = 0.5 and an intersection at z=10.
                                    float intersectWeight = distFromStartToDeployPlane / distToDeployPlane;

                                    Vector3 intersectionPoint = initialPos + (finalPos - initialPos) * intersectWeight;

                                    // World up crossed with the facing gives the horizontal axis
                                    // across the track; the intersection's offset along that axis
                                    // must be within the lateral limit to count as a hit.
                                    Vector3 worldRight = Vector3.cross(new Vector3(0, 1, 0), m_DeployFacing);

                                    float distFromDeployBase = Vector3.dot(intersectionPoint - m_DeployPosition, worldRight);

                                    Color debugColor = Color.DARK_GREEN;
                                    // test for a hit
                                    if (intersectWeight > 0.0f && intersectWeight < 1.0f && Math.Abs(distFromDeployBase) < Tweaks.GetSpikeStripHitLateralOffset())
                                    {
                                        // A weight strictly between 0 and 1 means the crossing
                                        // happened inside this step; every such driver is
                                        // notified, including traffic and, after its grace period,
                                        // the owner.
                                        targetDriver.OnHitByPowerUp(GetType());

                                        // play success message only once
                                        if (!m_SuccessMessageShown)
                                        {
                                            // Only a hit on another non-traffic driver counts as
                                            // success, and only the first such hit plays the
                                            // message.
                                            if (targetDriver != driver && !targetDriver.IsTraffic())
                                            {
                                                GetDriver().OnPowerUpSuccessful(GetType());
                                                PlayVO("succeeded", CarSoundComponent.VOPriority.Critical);
                                                m_Successful = true;
                                                m_SuccessMessageShown = true;
                                            }
                                        }
                                        debugColor = Color.DARK_RED;
                                    }

                                    // The debug overlay draws each tested driver's lateral hit
                                    // span, in red when that driver was hit.
                                    if (Tweaks.DebugSpikeStripBaseWidth())
                                    {
                                        Matrix4 mtx = targetDriver.GetRigidBodyComponent().GetTransform();
                                        Vector3 dir = mtx.getUpper3x3() * new Vector3(1, 0, 0);
                                        PowerUp.DrawLine(mtx.getTranslation() - dir * Tweaks.GetSpikeStripHitLateralOffset() * 0.5f,
                                            mtx.getTranslation() + dir * Tweaks.GetSpikeStripHitLateralOffset() * 0.5f, debugColor);
                                    }
                                }
                            }
                        }
                    }

                    if (trafficOnly)
                    {
                        return true;
                    }
                    else
                    {
                        if (Tweaks.DebugSpikeStripBaseWidth())
                        {
                            Matrix4 mtx = m_SpikeStrip[0].GetGroup().GetWorldTransform().GetMatrix();
                            Vector3 dir = mtx.getUpper3x3() * new Vector3(1, 0, 0);

                            PowerUp.DrawLine(mtx.getTranslation() - dir * Tweaks.GetSpikeStripBaseWidth() * 0.5f,
                                mtx.getTranslation() + dir * Tweaks.GetSpikeStripBaseWidth() * 0.5f, Color.GREEN);
                        }
                    }
                }
            }
            // Returns false while waiting to deploy and whenever a non-traffic driver is near the
            // strip.
            return false;
        }

        protected override void OnUpdateInactive(Timestep timestep)
        {
        }

        protected override void OnActivate()
        {
            for (int i = 0; i < m_SpikeStrip.Length; ++i)
            {
                // Models are attached to the race world once; later activations reuse that
                // attachment.
                if (m_SpikeStrip[i].GetGroup().GetParent() == null)
                {
                    cynovik.app.Application.GetApplication().GetRaceLayer().GetM3GWorld().AddChild(m_SpikeStrip[i].GetGroup());
                }
            }

            m_Deployed = false;
            m_Successful = false;
            m_SuccessMessageShown = false;
            m_Timer = 0;

            // If a network update already reported deployment, the strip appears immediately at
            // the received position.
            if (m_Multiplayer && m_MultiplayerDeployed)
            {
                DeployStripMultiplayer();
            }
        }

        protected override void OnDeactivate()
        {
            // Only a deployed strip reports failure and ends its special-object registration.
            if (m_Deployed)
            {
                m_Deployed = false;

                m_MultiplayerDeployed = false;

                if (!m_Successful)
                {
                    GetDriver().OnPowerUpFailure(GetType());
                    PlayVO("failed", CarSoundComponent.VOPriority.Chatter);
                }

                cynovik.app.Application.GetApplication().GetSpecialObjectManager().EndSpikeStrip(this);

                // Clears only the ENABLED bits; PROTECTED bits, if set, keep a model visible.
                RemoveRenderFlags(RENDER_STRIP_0_ENABLED | RENDER_STRIP_1_ENABLED);
            }
        }

        protected override void OnReactivate()
        {
            // Moves any visible strip to index 1 to fade, freeing index 0 for the next deployment.
            StartFadeOut();
            m_Deployed = false;
        }

        public override void OnKeepGraphicAfterDeactivated()
        {
            // Copies each model's ENABLED bit to its PROTECTED bit; for example, flags 0x01 add
            // 0x02, so the model stays drawn after ENABLED is cleared.
            byte flags = 0;
            if ((m_ModelRenderFlags & RENDER_STRIP_0_ENABLED) != 0)
            {
                flags |= RENDER_STRIP_0_PROTECTED;
            }

            if ((m_ModelRenderFlags & RENDER_STRIP_1_ENABLED) != 0)
            {
                flags |= RENDER_STRIP_1_PROTECTED;
            }
            if (flags != 0)
            {
                AddRenderFlags(flags);
            }
        }

        public override void OnKillGraphicAfterDeactivated()
        {
            // Models whose ENABLED bit is also clear become hidden.
            RemoveRenderFlags((byte)(RENDER_STRIP_0_PROTECTED | RENDER_STRIP_1_PROTECTED));
        }

        public override void PrepareUpdate(PowerupUpdate powerupUpdate)
        {
            base.PrepareUpdate(powerupUpdate);

            powerupUpdate.extraState.spikestrip_deployed = m_Deployed;

            // Position fields are written only when deployed; ApplyUpdate reads them only when the
            // deployed flag is set.
            if (m_Deployed)
            {
                powerupUpdate.extraState.spikestrip_deployPosition0 = m_DeployPosition.mX;
                powerupUpdate.extraState.spikestrip_deployPosition1 = m_DeployPosition.mY;
                powerupUpdate.extraState.spikestrip_deployPosition2 = m_DeployPosition.mZ;
            }
        }

        public override void ApplyUpdate(PowerupUpdate powerupUpdate)
        {
            m_MultiplayerDeployed = powerupUpdate.extraState.spikestrip_deployed;
            if (m_MultiplayerDeployed)
            {
                float[] array = { powerupUpdate.extraState.spikestrip_deployPosition0, powerupUpdate.extraState.spikestrip_deployPosition1, powerupUpdate.extraState.spikestrip_deployPosition2 };
                m_DeployPosition = MathUtilities.ArrayToVector(array);
                // Deploys locally once, and only while the parent is active; otherwise OnActivate
                // does it later from m_MultiplayerDeployed.
                if (!m_Deployed && m_Parent.IsActive())
                {
                    DeployStripMultiplayer();
                }
            }

            base.ApplyUpdate(powerupUpdate);
        }

        private bool DelayConditionsMet()
        {
            // In multiplayer it just relies on the host synchronistaion event
            if (m_Multiplayer)
            {
                // OnUpdateActive therefore never calls DeployStrip in multiplayer; deployment
                // comes from DeployStripMultiplayer.
                return m_Deployed;
            }

            else if (GetDriver().IsPlayer())
            {
                // The player deploys when the delay has passed, or earlier whenever the HUD layer
                // allows it.
                return m_Deployed || m_Timer >= Tweaks.GetSpikeStripDeploymentDelay() ||
                Application.GetApplication().GetRaceLayer().GetHUDLayer().CanDropSpikeStripNow();
            }
            else
            {
                // AI drivers wait for their own delay; this stays true after deployment because
                // m_Timer only grows until the next activation.
                return m_Timer >= Tweaks.GetSpikeStripAIDeploymentDelay();
            }
        }

        private void DeployStripMultiplayer()
        {
            m_Deployed = true;

            // The facing is looked up from the track spline at the received position, rather than
            // from the driver's current spline point.
            TrackSplinePointInfo splineInfo = GetDriver().GetTrackPositionComponent().GetTrackComponent().GetSplinePointInfo(m_DeployPosition);

            OnStripDeployed(splineInfo);
        }

        private void OnStripDeployed(TrackSplinePointInfo info)
        {
            // The spline tangent becomes the plane normal used by the hit test.
            m_DeployFacing = info.GetTangent();

            Application.GetApplication().GetSpecialObjectManager().TriggerSpikeStrip(this);

            GetDriver().GetSounds().StartSpikeStripDropSound(m_DeployPosition);
            PlayVO("activated", CarSoundComponent.VOPriority.Critical);

            m_SpikeStrip[0].GetAnimPlayer3D().SetAnim("ACTIVATE", 48);
            m_SpikeStrip[0].SetAlphaFactor(1.0f);
            AddRenderFlags(RENDER_STRIP_0_ENABLED);
            // The basis columns are the spline normal, world up and the tangent, so the mesh lines
            // up with the track at the deploy point.
            m_SpikeStrip[0].GetGroup().SetTransformTo(new Matrix4(new Matrix3(info.GetNormal(), new Vector3(0, 1, 0), info.GetTangent()), m_DeployPosition));

            // inform the targets that they are being chased for this power up
            // note: targets do not include the driver that deployed the power up
            Driver driver = GetDriver();
            List<Driver> drivers = GetAllDrivers();
            foreach (Driver targetDriver in drivers)
            {
                // Every other enabled driver, traffic included, is told it is targeted.
                if (targetDriver != driver && targetDriver.IsEnabled())
                {
                    targetDriver.OnBecameTargetForPowerUp(GetType());
                }
            }
        }

        private void PlayVO(string vo, CarSoundComponent.VOPriority priority)
        {
            GetDriver().GetSounds().PlayVOCareer("spikestrip/" + vo, priority);

            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            RaycastDriver localPlayer = raceLayer.GetRaceComponent().GetLocalDriver();

            // Hear enemy picking it up
            if (GetDriver() != localPlayer && vo != "charged")
            {
                // When the owner is some other driver, the local player also hears the line,
                // except for "charged".
                localPlayer.GetSounds().PlayVOCareer("spikestrip/" + vo, priority);
            }
        }

        private void StartSpikeStripAnimation()
        {
            m_SpikeStrip[0].GetAnimPlayer3D().SetAnim("ACTIVATE", 48);
            m_SpikeStrip[0].SetAlphaFactor(1.0f);
            AddRenderFlags(RENDER_STRIP_0_ENABLED);
        }

        private void PositionSpikeStripMeshesOnCar()
        {
            RigidBodyComponent rb = GetDriver().GetRaycastCarComponent().GetRigidBodyComponent();

            // Places strip 0 just behind the car, at half the collision box length plus 0.1 and
            // with the car's rotation; for example, a half extent of 2.0 puts it 2.1 units back.
            float offset = rb.GetCCDBoundingBox().GetHalfExtents().mZ + 0.1f;
            Matrix4 carTransform = rb.GetTransform();
            Vector3 fwd = -offset * RaycastCarComponent.GetForwardDirection(carTransform);
            Vector3 pos = GetDriver().GetCarPosition() + fwd;

            m_SpikeStrip[0].GetGroup().SetTransformTo(new Matrix4(carTransform.getUpper3x3(), pos));
        }

        private void UpdateSpikeStripMeshes(Timestep timestep)
        {
            for (int i = 0; i < m_SpikeStrip.Length; ++i)
            {
                AnimPlayer3D animPlayer = m_SpikeStrip[i].GetAnimPlayer3D();
                // Both models advance their animation, including one fading at index 1.
                animPlayer.UpdateAnim(timestep.GetMilliseconds());
            }
        }

        private void AddRenderFlags(byte flags)
        {
            // After merging the bits, each model with either of its bits set is enabled; this
            // method never hides a model.
            m_ModelRenderFlags |= flags;

            if ((m_ModelRenderFlags & (RENDER_STRIP_0_ENABLED | RENDER_STRIP_0_PROTECTED)) != 0)
            {
                m_SpikeStrip[0].GetGroup().SetRenderingEnable(true);
            }
            if ((m_ModelRenderFlags & (RENDER_STRIP_1_ENABLED | RENDER_STRIP_1_PROTECTED)) != 0)
            {
                m_SpikeStrip[1].GetGroup().SetRenderingEnable(true);
            }
        }

        private void RemoveRenderFlags(byte flags)
        {
            // The complement clears just the given bits; a model is hidden only when both of its
            // bits are clear.
            m_ModelRenderFlags &= ((byte)~flags);

            if ((m_ModelRenderFlags & (RENDER_STRIP_0_ENABLED | RENDER_STRIP_0_PROTECTED)) == 0)
            {
                m_SpikeStrip[0].GetGroup().SetRenderingEnable(false);
            }
            if ((m_ModelRenderFlags & (RENDER_STRIP_1_ENABLED | RENDER_STRIP_1_PROTECTED)) == 0)
            {
                m_SpikeStrip[1].GetGroup().SetRenderingEnable(false);
            }
        }

        private void SwapRenderFlags()
        {
            // Mirrors each bit to the other model index, for example 0x03 becomes 0x0C, to match
            // the model swap in StartFadeOut.
            byte oldflags = m_ModelRenderFlags;
            m_ModelRenderFlags = 0;
            if ((oldflags & RENDER_STRIP_0_ENABLED) != 0)
            {
                m_ModelRenderFlags |= RENDER_STRIP_1_ENABLED;
            }

            if ((oldflags & RENDER_STRIP_0_PROTECTED) != 0)
            {
                m_ModelRenderFlags |= RENDER_STRIP_1_PROTECTED;
            }

            if ((oldflags & RENDER_STRIP_1_ENABLED) != 0)
            {
                m_ModelRenderFlags |= RENDER_STRIP_0_ENABLED;
            }

            if ((oldflags & RENDER_STRIP_1_PROTECTED) != 0)
            {
                m_ModelRenderFlags |= RENDER_STRIP_0_PROTECTED;
            }
        }

        private void StartFadeOut()
        {
            // if activated before fade out is complete, swap last 2 models and re-fade
            if ((m_ModelRenderFlags & RENDER_STRIP_0_ENABLED) != 0)
            {
                // The array and the flags are swapped together, so each model keeps its own bits.
                Model tmp = m_SpikeStrip[0];
                m_SpikeStrip[0] = m_SpikeStrip[1];
                m_SpikeStrip[1] = tmp;

                SwapRenderFlags();

                m_FadeOutTimer = 0;
                m_FadeOutInProgress = true;
            }
            else
            {
                // With nothing visible at index 0, there is nothing to fade.
                m_FadeOutInProgress = false;
            }
        }

        private void UpdateFadeOut(Timestep timestep)
        {
            if (m_FadeOutInProgress)
            {
                m_FadeOutTimer += (uint)timestep.GetMilliseconds();
                // Once the fade time has passed, the old strip's ENABLED bit is cleared; until
                // then alpha falls linearly, for example 250 ms into a 500 ms fade gives 0.5.
                if (m_FadeOutTimer > Tweaks.GetSpikeStripFadeOutTime())
                {
                    RemoveRenderFlags(RENDER_STRIP_1_ENABLED);
                    m_FadeOutInProgress = false;
                }
                else
                {
                    float weight = (float)m_FadeOutTimer / (float)(Tweaks.GetSpikeStripFadeOutTime());
                    m_SpikeStrip[1].SetAlphaFactor(1.0f - weight);
                }
            }
        }
    }
}
