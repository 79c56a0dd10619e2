/*
 * Implements the jammer power-up. On activation it scans every other enabled driver, hits those
 * within the jammer radius, and blanks the player's minimap when the player is within a second
 * radius. It then counts down a timer that the update path reports back to PowerUp. One effect
 * model, loaded in the constructor, is attached to the race world on first activation, follows the
 * user's vehicle transform each frame, and hides itself when its activate animation fires its end
 * trigger. Every voice line goes through PlayVO, which prefixes the clip name with the jammer
 * folder.
 */
using cynovik;
using cynovik.app;
using cynovik.componentsold.transforms;
using sydaro.car;
using sydaro.debug;
using sydaro.layers;
using System.Collections.Generic;
using Vectormath.Aos;

#pragma warning disable 1591

namespace sydaro.powerups
{
    public class JammerPowerUp : PowerUp, AnimPlayer3D.TriggerListener
    {
        public JammerPowerUp()
            :
            base(PowerUpID.Jammer)
        {
            m_Model = new Model();
            m_Model.Load("/published/models/cars/fx_radarjam.m3g");
            // Registering this as trigger listener is what lets OnAnimTrigger hide the model
            // again; until OnActivate turns rendering on, the model stays hidden.
            m_Model.GetAnimPlayer3D().SetTriggerListener(this);

            m_Model.GetGroup().SetRenderingEnable(false);
        }

        public void OnAnimTrigger(string triggerId, AnimPlayer3D source)
        {
            // Only the end-of-activate trigger is handled, so the model is hidden when the
            // one-shot animation finishes even if the active timer is still running.
            if (triggerId == "EndActivate")
            {
                m_Model.GetGroup().SetRenderingEnable(false);
            }
        }

        public override void PlayRechargingVO()
        {
            this.PlayVO("charging", CarSoundComponent.VOPriority.Chatter);
        }
        public override void PlayChargedVO()
        {
            this.PlayVO("charged", CarSoundComponent.VOPriority.Chatter);
        }
        /// <summary>
        /// Left empty because OnActivate already plays either the activated or the failed line,
        /// depending on whether anyone was hit.
        /// </summary>
        public override void PlayActivatedVO()
        {
        }

        protected override bool OnUpdateActive(Timestep timestep)
        {
            m_Model.GetGroup().SetTransformTo(m_Xform.GetWorldTransform());
            m_Model.GetAnimPlayer3D().UpdateAnim(timestep.GetMilliseconds());

            // The timer holds seconds; after a failed activation it starts at 0, so the first
            // update with a positive step drives it negative.
            m_ActiveTimer -= timestep.GetSeconds();

            // Returning true reports the active period as over; for example, with a 3 s disable
            // time and 0.016 s steps, the timer first goes negative on the 188th update (3 - 188 *
            // 0.016 = -0.008).
            return (m_ActiveTimer < 0.0f);
        }

        protected override void OnUpdateInactive(Timestep timestep)
        {
            // Keeps the model following the car after deactivation only while its animation is
            // still visible; rendering is only switched on in OnActivate, which also sets m_Xform,
            // so m_Xform is set by the time this runs.
            if (m_Model.GetGroup().IsRenderingEnabled())
            {
                m_Model.GetGroup().SetTransformTo(m_Xform.GetWorldTransform());
                m_Model.GetAnimPlayer3D().UpdateAnim(timestep.GetMilliseconds());
            }
        }

        protected override void OnActivate()
        {
            GetParentState().GetParentManager().EnablePowerUps();

            // Jamming clears an EMP that is currently affecting the user.
            if (GetDriver().IsAffectedByPowerUp(PowerUpID.EMP))
            {
                GetDriver().OnCancelPowerUp(PowerUpID.EMP);
            }

            bool bHitSomeone = false;
            RaycastDriver driver = GetDriver();
            List<Driver> alldrivers = GetAllDrivers();
            // Both the user's and each opponent's position come from GetOpponentTransform, so they
            // are measured the same way, and squared distances are compared against squared tweak
            // radii to avoid a square root.
            Matrix4 worldXform = GetOpponentTransform(driver);
            Vector3 worldPos = worldXform.getTranslation();
            foreach (Driver d in alldrivers)
            {
                if (d.IsEnabled() && (d != driver))
                {
                    Matrix4 xform = GetOpponentTransform(d);
                    Vector3 pos = xform.getTranslation();
                    if (Vector3.lengthSqr(pos - worldPos) < Tweaks.GetJammerRadiusSq())
                    {
                        // If the victim is running an EMP aimed at this driver, an event is posted
                        // to this driver before the hit is applied.
                        if (d.GetPowerUpManager().IsPowerUpActive(PowerUpID.EMP) == true)
                        {
                            EMPPowerUp empPU = (EMPPowerUp)d.GetPowerUpManager().GetPowerUpUnsafe(PowerUpID.EMP);
                            if ((empPU != null) && (empPU.GetTarget() == GetDriver()))
                            {
                                GetDriver().PostEvent(new BaseEvent(1074));
                            }
                        }

                        d.OnHitByPowerUp(GetType());
                        // Traffic cars are hit like anyone else but do not make the activation
                        // count as a success.
                        if (!d.IsTraffic())
                        {
                            bHitSomeone = true;
                        }
                    }

                    // The minimap radius is tested separately from the hit radius, so depending on
                    // the two tweaks the player can lose the minimap without being hit, or be hit
                    // without losing it.
                    if (Vector3.lengthSqr(pos - worldPos) < Tweaks.GetJammerMiniMapRadiusSq())
                    {
                        RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
                        if (d == raceLayer.GetNFSScene().GetPlayer())
                        {
                            raceLayer.GetHUDLayer().OnEvent(new PowerUpDisableMiniMapEvent(GetType(), GetDriver().IsPlayer()));
                            bHitSomeone = true;
                        }
                    }
                }
            }

            driver.GetSounds().StartJammerSound();

            // Success and failure both start the jammer sound; only success gives the effect a
            // nonzero duration.
            if (bHitSomeone)
            {
                driver.OnPowerUpSuccessful(GetType());
                m_ActiveTimer = Tweaks.GetJammerDisableTime();

                PlayVO("activated", CarSoundComponent.VOPriority.Critical);
            }
            else
            {
                driver.OnPowerUpFailure(GetType());
                m_ActiveTimer = 0;

                PlayVO("failed", CarSoundComponent.VOPriority.Chatter);
            }

            // The group is added to the world only once, and m_Xform is captured at that same
            // moment, so later activations keep using the transform found the first time.
            if (m_Model.GetGroup().GetParent() == null)
            {
                Application.GetApplication().GetRaceLayer().GetM3GWorld().AddChild(m_Model.GetGroup());
                m_Xform = GetDriver().GetVehicleActor().GetTransformComponent();
            }

            m_Model.GetAnimPlayer3D().SetAnim("ACTIVATE", 48);
            m_Model.GetGroup().SetRenderingEnable(true);
        }

        protected override void OnDeactivate()
        {
            GetDriver().GetSounds().StopJammerSound();
            PlayVO("succeeded", CarSoundComponent.VOPriority.Notification);
        }

        /// <summary>
        /// Runs the base cancel, then the same sound stop and voice line as a normal deactivation,
        /// and hides the model at once instead of waiting for the EndActivate trigger.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();

            OnDeactivate();

            m_Model.GetGroup().SetRenderingEnable(false);
        }

        void PlayVO(string vo, CarSoundComponent.VOPriority priority)
        {
            // This is odd that it is a hard link into the jammer class, but every power up has special VO requirements.
            // A PowerUpVODriver would probably be the cleanest way to manage this, but that would mean
            // having one for each powerup, which currently isn't worth the memory and effort.
            this.GetDriver().GetSounds().PlayVOCareer("jammer/" + vo, priority);
        }

        /// <summary>
        /// Seconds left in the active period, set in OnActivate and counted down in OnUpdateActive.
        /// </summary>
        protected float m_ActiveTimer;
        protected Model m_Model;
        protected TransformComponent m_Xform;
    }
}
