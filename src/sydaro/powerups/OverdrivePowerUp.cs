/*
 * Runs the Overdrive power-up. On activation it looks up the vehicle's rigid body, overdrive
 * component and engine component, then adds time to m_Elapsed on each active update. The first
 * update past the Tweaks delay calls Trigger. Trigger saves and raises the engine scales, disables
 * damage, cancels nitro, enables the overdrive component and shakes the player's camera. From then
 * on, a car whose speed falls below half its recorded velocity is snapped back to that velocity
 * and heading. OnDeactivate undoes the engine and damage changes. In multiplayer, the elapsed time
 * and saved scales travel in powerup updates instead of ending the power-up locally.
 */
using System;
using System.Collections.Generic;
using sydaro.cameras;
using sydaro.car;
using sydaro.debug;
using Vectormath.Aos;

namespace sydaro.powerups
{
    public class OverdrivePowerUp : PowerUp
    {
        public OverdrivePowerUp()
            : base(PowerUpID.Overdrive)
        {
            m_OldSpeedScale = 1.0f;
            m_OldAccelerationScale = 1.0f;
        }
        public bool IsActive()
        {
            // True only once elapsed time has passed the delay, which is the same test that lets
            // the active update call Trigger and start the obstruction handling.
            return m_Elapsed > Tweaks.GetOverdriveDelay();
        }
        protected override bool OnUpdateActive(cynovik.Timestep timestep)
        {
            m_Elapsed += timestep.GetSeconds();

            // Only single player ends here, after delay plus duration; in multiplayer this method
            // never returns true.
            if (m_Multiplayer == false && m_Elapsed > Tweaks.GetOverdriveDuration() + Tweaks.GetOverdriveDelay())
            {
                return true;
            }
            else if (m_Elapsed > Tweaks.GetOverdriveDelay())
            {
                // Catches the first update past the delay, when the previous elapsed value was
                // still below it. With delay 1.0 and steps of 0.3, elapsed goes 0.9 then 1.2, and
                // 1.2 - 0.3 = 0.9 < 1.0, so Trigger fires; on the next step 1.5 - 0.3 = 1.2 does
                // not.
                if (m_Elapsed - timestep.GetSeconds() < Tweaks.GetOverdriveDelay())
                {
                    Trigger();
                }

                float ourSpeed = Vector3.length(m_RigidBody.GetLinearVelocity());

                //If our speed is Half the desired speed and still faster than zero - then the driver is obstructed!
                if (ourSpeed < Vector3.length(m_DriverVelocity) * 0.5f && ourSpeed > 1.0f)
                {
                    m_RigidBody.SetLinearVelocity(m_DriverVelocity);
                    // Keeps the current position and puts back only the recorded rotation.
                    m_RigidBody.SetTransform(new Matrix4(m_DriverOrientation, m_RigidBody.GetPosition()));
                }
                else
                {
                    //Update our velocity mode
                    m_DriverOrientation = m_RigidBody.GetTransform().getUpper3x3();
                    m_DriverVelocity = m_RigidBody.GetLinearVelocity();
                }
            }
            return false;
        }
        protected override void OnUpdateInactive(cynovik.Timestep timestep)
        {
        }
        protected override void OnActivate()
        {
            RaycastDriver driver = GetDriver();

            // The components are fetched on the first activation and reused on later ones.
            if (m_RigidBody == null)
            {
                m_RigidBody = driver.GetVehicleActor().GetComponent<sydaro.physics.RigidBodyComponent>(sydaro.physics.RigidBodyComponent.Type());
            }
            if (m_OverdriveComponent == null)
            {
                List<OverdriveComponent> overdriveComponents = new List<OverdriveComponent>();
                driver.GetVehicleActor().GetComponentsInChildren(overdriveComponents);
                // Takes the first OverdriveComponent found among the vehicle's children. Indexing
                // an empty list throws, so one must exist.
                m_OverdriveComponent = overdriveComponents[0];
            }
            if (m_EngineComponent == null)
            {
                m_EngineComponent = driver.GetVehicleActor().GetComponent<EngineComponent>(sydaro.car.EngineComponent.Type());
            }
            // Resetting here makes the delay start over on every activation.
            m_Elapsed = 0.0f;
        }
        protected override void OnDeactivate()
        {
            if (GetDriver().GetHealthComponent() != null)
            {
                GetDriver().GetHealthComponent().SetDamageEnabled(true);
            }

            m_OverdriveComponent.DisableOverdrive();
            // The saved scales are restored only if the engine reports overdrive active, which
            // Trigger sets, so a deactivation before the delay leaves the scales untouched.
            if (m_EngineComponent.IsOverdriveActive())
            {
                m_EngineComponent.SetSpeedScale(m_OldSpeedScale);
                m_EngineComponent.SetAccelerationScale(m_OldAccelerationScale);
            }
            m_EngineComponent.SetOverdriveActive(false);
            PlayVO("succeeded", CarSoundComponent.VOPriority.Notification);
            PlayVOForCops("ended", CarSoundComponent.VOPriority.Chatter);

        }
        /// <summary>
        /// m_OverdriveComponent is non-null only after OnActivate has run, so a cancel before any
        /// activation is ignored, and OnDeactivate, which dereferences it, is not reached through
        /// here.
        /// </summary>
        public override void Cancel()
        {
            if (m_OverdriveComponent != null)
            {
                base.Cancel();
            }
        }
        public override void PrepareUpdate(sydaro.multiplayer.PowerupUpdate powerupUpdate)
        {
            base.PrepareUpdate(powerupUpdate);
            // Sends the saved scales along with elapsed time so the receiving side can restore the
            // engine and carry on the same timing.
            powerupUpdate.extraState.overdrive_oldSpeedScale = m_OldSpeedScale;
            powerupUpdate.extraState.overdrive_oldAccelerationScale = m_OldAccelerationScale;
            powerupUpdate.extraState.overdrive_elapsedTime = m_Elapsed;
        }
        public override void ApplyUpdate(sydaro.multiplayer.PowerupUpdate powerupUpdate)
        {
            // Outside multiplayer the local timing and saved scales are kept and only the base
            // update is applied.
            if (m_Multiplayer == true)
            {
                m_OldSpeedScale = powerupUpdate.extraState.overdrive_oldSpeedScale;
                m_OldAccelerationScale = powerupUpdate.extraState.overdrive_oldAccelerationScale;
                m_Elapsed = powerupUpdate.extraState.overdrive_elapsedTime;

            }
            base.ApplyUpdate(powerupUpdate);
        }
        public override void PlayRechargingVO()
        {
            PlayVO("charging", sydaro.car.CarSoundComponent.VOPriority.Chatter);
        }
        public override void PlayChargedVO()
        {
            PlayVO("charged", sydaro.car.CarSoundComponent.VOPriority.Chatter);
        }
        public override void PlayActivatedVO()
        {
            PlayVO("activated", sydaro.car.CarSoundComponent.VOPriority.Critical);
            PlayVOForCops("started", sydaro.car.CarSoundComponent.VOPriority.Chatter);
        }
        void PlayVO(String vo, CarSoundComponent.VOPriority priority)
        {
            GetDriver().GetSounds().PlayVOCareer("overdrive/" + vo, priority);
        }
        void PlayVOForCops(String vo, CarSoundComponent.VOPriority priority)
        {
            // Plays the line for every enabled, non-traffic driver that is a RaycastDriver flagged
            // as a cop.
            List<Driver> all = GetAllDrivers();
            foreach (Driver driver in all)
            {
                if (driver.IsEnabled() && driver.IsTraffic() == false)
                {
                    RaycastDriver rcDriver = driver as RaycastDriver;
                    if (rcDriver != null && rcDriver.IsCop())
                    {
                        rcDriver.GetSounds().PlayVOCareer("overdrive/" + vo, priority);
                    }
                }
            }
        }
        /// <summary>
        /// Called once per activation, on the first update past the delay.
        /// </summary>
        void Trigger()
        {
            //Start overdrive sound
            RaycastDriver driver = GetDriver();
            driver.GetSounds().StartOverdriveSound();

            if (driver.GetHealthComponent() != null)
            {
                driver.GetHealthComponent().SetDamageEnabled(false);
            }

            // Records the starting motion, which the obstruction check in OnUpdateActive compares
            // against.
            m_DriverVelocity = m_RigidBody.GetLinearVelocity();
            m_DriverOrientation = m_RigidBody.GetTransform().getUpper3x3();
            m_OverdriveComponent.EnableOverdrive();

            //Add screen shake
            if (driver.IsPlayer())
            {
                CameraControllerManager cameraControllerManager = cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene().GetCameraControllerManager();
                cameraControllerManager.ApplyScreenShake(Tweaks.GetCameraSkakeOverdriveStrength(), Tweaks.GetCameraShakeOverdriveLength());
            }

            // Cancels any running Nitro power-up on this driver.
            driver.OnCancelPowerUp(PowerUpID.Nitro);

            // Saves the current scales before overwriting them so OnDeactivate can put them back.
            m_OldSpeedScale = m_EngineComponent.GetSpeedScale();
            m_OldAccelerationScale = m_EngineComponent.GetAccelerationScale();
            m_EngineComponent.SetSpeedScale(Tweaks.GetOverdriveSpeedScale());
            m_EngineComponent.SetAccelerationScale(Tweaks.GetOverdriveAccelerationScale());
            m_EngineComponent.SetOverdriveActive(true);
        }
        /// <summary>
        /// Seconds since activation; in multiplayer it can be overwritten by ApplyUpdate.
        /// </summary>
        float m_Elapsed;
        /// <summary>
        /// Last unobstructed velocity, used as the target when the car is found obstructed.
        /// </summary>
        Vector3 m_DriverVelocity;
        Matrix3 m_DriverOrientation;
        sydaro.physics.RigidBodyComponent m_RigidBody;
        OverdriveComponent m_OverdriveComponent;
        EngineComponent m_EngineComponent;
        float m_OldSpeedScale;
        float m_OldAccelerationScale;
    }
 }
