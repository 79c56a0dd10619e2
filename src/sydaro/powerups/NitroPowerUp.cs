/*
 * Nitro boost with a charge from 0 to 1 that refills while inactive and drains while active.
 * Racers and cops use separate timings and scales, all read from Tweaks. On activation it saves
 * the engine's current speed and acceleration scales and switches to the initial nitro scales;
 * each active update then blends toward the final scales, and deactivation restores the saved
 * values. When the charge runs out, OnUpdateActive returns true, which the base Update uses to
 * deactivate in single player.
 */
using cynovik;

using sydaro.car;

namespace sydaro.powerups
{
    public class NitroPowerUp : PowerUp
    {
        public NitroPowerUp(bool isRacer, EngineComponent engineComponent, CarSoundComponent carSounds) : base(PowerUpID.Nitro)
        {
            m_Engine = engineComponent;
            m_OldAccelScale = 1.0f;
            m_OldSpeedScale = 1.0f;
            m_NitroCharge = 0.0f;
            m_NitroUsed = 0.0f;
            m_CarSounds = carSounds;
            m_IsRacer = isRacer;
        }

        public float GetNitroCharge()
        { 
            return m_NitroCharge;
        }

        public void SetNitroCharge(float nitroCharge)
        {
            m_NitroCharge = nitroCharge;
        }

        protected override bool OnUpdateActive(Timestep timestep)
        {
            // Charge drains at 1 / discharge time per second. For example, with a 4 s discharge
            // time, a 0.5 s step uses 0.125.
            float used = timestep.GetSeconds() / GetNitroDischargeTime();
            m_NitroCharge -= used;
            m_NitroUsed += used;
            // m_NitroUsed counts the charge spent since this activation. lerpAmount reaches 1 once
            // 0.75 of a full charge has been used and then stays clamped; with 0.375 used, it is
            // 0.5.
            float lerpAmount = cynovik.math.math.clamp(m_NitroUsed / 0.75f, 0, 1);
            m_Engine.SetSpeedScale(general.math.MathUtilities.Lerp(lerpAmount, GetNitroInitialSpeedScale(), GetNitroFinalSpeedScale()));
            m_Engine.SetAccelerationScale(general.math.MathUtilities.Lerp(lerpAmount, GetNitroInitialAccelerationScale(), GetNitroFinalAccelerationScale()));
            // A negative charge is clamped back to 0, and true is returned only on that step.
            if (m_NitroCharge < 0.0f)
            {
                m_NitroCharge = 0.0f;
                return true;  // indicate that we've run out of nitro
            }                                                                
            return false;
        }

        public override void Cancel()
        {
            // The base Cancel notifies drivers and deactivates if active, which restores the
            // engine scales before the charge is zeroed.
            base.Cancel();

            // immediately set nitro to 0
            m_NitroCharge = 0;
        }

        protected override void OnUpdateInactive(Timestep timestep)
        {
            // Recharges at 1 / charge time per second up to a cap of 1. Recharging pauses while
            // the parent state is disabled for the tutorial.
            if (m_NitroCharge < 1.0f)
            {
                if (!GetParentState().IsDisabledForTutorial())
                {
                    m_NitroCharge += timestep.GetSeconds() / GetNitroChargeTime();
                    if (m_NitroCharge > 1.0f)
                    {
                        m_NitroCharge = 1.0f;
                    }
                }
            }
        }

        protected override void OnActivate()
        {
            if (m_Engine != null)
            {
                // The scales in effect before boosting are saved so that OnDeactivate can put them
                // back.
                m_OldAccelScale = m_Engine.GetAccelerationScale();
                m_OldSpeedScale = m_Engine.GetSpeedScale();
                m_Engine.SetNitroActive(true);
                m_Engine.SetSpeedScale(GetNitroInitialSpeedScale());
                m_Engine.SetAccelerationScale(GetNitroInitialAccelerationScale());
            }
            if (m_CarSounds != null)
            {
                m_CarSounds.StartNitroSound();
            }
            // Reset so that the scale blend starts from the initial values on every activation.
            m_NitroUsed = 0;
        }

        protected override void OnDeactivate()
        {
            if (m_Engine != null)
            {
                m_Engine.SetNitroActive(false);
                m_Engine.SetAccelerationScale(m_OldAccelScale);
                m_Engine.SetSpeedScale(m_OldSpeedScale);
            }
            if (m_CarSounds != null)
            {
                m_CarSounds.StopNitroSound();
            }
        }

        /// <summary>
        /// Each of these getters picks the racer or cop tuning value from Tweaks according to
        /// m_IsRacer.
        /// </summary>
        private float GetNitroChargeTime()
        {
            return m_IsRacer ? sydaro.debug.Tweaks.GetNitroChargeTimeRacer() : sydaro.debug.Tweaks.GetNitroChargeTimeCop();
        }

        private float GetNitroDischargeTime()
        {
            return m_IsRacer ? sydaro.debug.Tweaks.GetNitroDischargeTimeRacer() : sydaro.debug.Tweaks.GetNitroDischargeTimeCop();
        }

        private float GetNitroInitialAccelerationScale()
        {
            return m_IsRacer ? sydaro.debug.Tweaks.GetNitroInitialAccelerationScaleRacer() : sydaro.debug.Tweaks.GetNitroInitialAccelerationScaleCop();
        }

        private float GetNitroInitialSpeedScale()
        {
            return m_IsRacer ? sydaro.debug.Tweaks.GetNitroInitialSpeedScaleRacer() : sydaro.debug.Tweaks.GetNitroInitialSpeedScaleCop();
        }

        private float GetNitroFinalAccelerationScale()
        {
            return m_IsRacer ? sydaro.debug.Tweaks.GetNitroFinalAccelerationScaleRacer() : sydaro.debug.Tweaks.GetNitroFinalAccelerationScaleCop();
        }

        private float GetNitroFinalSpeedScale()
        {
            return m_IsRacer ? sydaro.debug.Tweaks.GetNitroFinalSpeedScaleRacer() : sydaro.debug.Tweaks.GetNitroFinalSpeedScaleCop();
        }

        private EngineComponent m_Engine;
        private CarSoundComponent m_CarSounds;
        private float m_OldAccelScale;
        private float m_OldSpeedScale;
        /// <summary>
        /// Kept in the range 0 to 1, where 1 is a full charge.
        /// </summary>
        private float m_NitroCharge;
        private float m_NitroUsed;
        private bool m_IsRacer;
    }
}
