/*
 * Turns the player's driving input events into the per-frame inputs of the vehicle's input state
 * component. OnEvent routes each event to a handler through cached delegates. The handlers only
 * record raw throttle, brake, handbrake and steering values, or activate and deactivate powerups
 * on the powerup manager. OnUpdate later combines those raw values with the car's speed, nitro and
 * overdrive state to derive throttle, brake, handbrake, reverse, drift weight and a curve-shaped
 * steering angle. OnSetVehicle must cache the car components before an active update, because
 * OnUpdate dereferences them without a check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cynovik.serialization;
using cynovik;
using cynovik.math;
using cynovik.componentsold;
using sydaro.track;
using sydaro.ui;
using Vectormath.Aos;
using sydaro.powerups;
using sydaro.debug;
using general.math;
using sydaro.GameEvent;

namespace sydaro.car
{
    public class PlayerCarController : Controller, IEventListener
    {
        /// <summary>
        /// Raw steering magnitudes are clamped to this before shaping, and it sets the x extent of
        /// both steering curves' control points.
        /// </summary>
        public const int MaxInputAngle = 30;
        /// <summary>
        /// Symmetric limit on the steering angle written to the vehicle; it is applied after the
        /// curve lookup and after the sign is restored.
        /// </summary>
        public const int MaxOutputAngle = 30;

        /// <summary>
        /// Builds the handler delegates once, registers this controller as a listener with the
        /// layout layer factory, and builds the steering curves. Both curves use the control points
        /// (0,0), (15,10) and (30,30), since the integer divisions of 30 give 15 and 10. The drift
        /// weight starts at 0 with a rate of change of 2.
        /// </summary>
        public PlayerCarController()
            : base()
        {
            OnStartAcceleratingEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartAcceleratingEvent);
            OnStopAcceleratingEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStopAcceleratingEvent);
            OnStartBrakingEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartBrakingEvent);
            OnStopBrakingEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStopBrakingEvent);
            OnStartHandBrakingEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartHandBrakingEvent);
            OnStopHandBrakingEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStopHandBrakingEvent);
            OnSwipeDownStartedEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnSwipeDownStartedEvent);
            OnSwipeDownFinishedEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnSwipeDownFinishedEvent);
            OnSteeringEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnSteeringEvent);
            OnStartNitroEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartNitroEvent);
            OnStopNitroEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStopNitroEvent);
            OnToggleNitroEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnToggleNitroEvent);
            OnStartOverdriveEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartOverdriveEvent);
            OnStartOilSlickEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartOilSlickEvent);
            OnStartJammerEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartJammerEvent);
            OnStartRoadblockEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartRoadblockEvent);
            OnStartSpikeStripEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartSpikeStripEvent);
            OnStartEMPEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnStartEMPEvent);

            m_RawAccelerateInput = 0.0f;
            m_RawBrakeInput = 0.0f;
            m_RawHandBrakeInput = 0.0f;
            m_TimeStopped = 0.0f;
            m_RawSteeringAngle = 0.0f;
            m_RaycastCarComponent = null;
            m_TrackPositionComponent = null;
            m_ForceBraking = false;

            LayoutLayerFactory.GetInstance().AddEventListener(this);
            List<Vector2> points = new List<Vector2>();
            points.Add(new Vector2(0.0f, 0.0f));
            points.Add(new Vector2(MaxInputAngle / 2, MaxInputAngle / 3));
            points.Add(new Vector2(MaxInputAngle, MaxInputAngle));
            m_SteeringCurve = new Spline2D(points);
            points.Clear();
            points.Add(new Vector2(0.0f, 0.0f));
            points.Add(new Vector2(MaxInputAngle / 2, MaxInputAngle / 3));
            points.Add(new Vector2(MaxInputAngle, MaxInputAngle));
            m_DriftSteeringCurve = new Spline2D(points);
            m_DriftModeWeight.SetValue(0.0f);
            m_DriftModeWeight.SetRateOfChange(2.0f);
            Reset();
        }

        /// <summary>
        /// Offers the event to each handler together with the event type it accepts; EventDispatch
        /// decides which handler runs, and GetResult reports the outcome. Swipe handlers are
        /// offered only when the swipe-to-handbrake tweak is on. Powerup handlers are offered only
        /// while a powerup manager is set, which is why those handlers dereference it without a
        /// check.
        /// </summary>
        public virtual bool OnEvent(Event event_)
        {
            EventDispatch dispatch = new EventDispatch(event_);
            dispatch.Dispatch<PlayerCarController>(this, OnStartAcceleratingEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartAccelerating);
            dispatch.Dispatch<PlayerCarController>(this, OnStopAcceleratingEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StopAccelerating);
            dispatch.Dispatch<PlayerCarController>(this, OnStartBrakingEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartBraking);
            dispatch.Dispatch<PlayerCarController>(this, OnStopBrakingEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StopBraking);
            dispatch.Dispatch<PlayerCarController>(this, OnStartHandBrakingEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartHandBraking);
            dispatch.Dispatch<PlayerCarController>(this, OnStopHandBrakingEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StopHandBraking);

            if(Tweaks.GetSwipeTriggersHandBrake())
            {
                dispatch.Dispatch<PlayerCarController>(this, OnSwipeDownStartedEventDelegate, GameEvent.GameEvent.SWIPE_DOWN_STARTED);
                dispatch.Dispatch<PlayerCarController>(this, OnSwipeDownFinishedEventDelegate, GameEvent.GameEvent.SWIPE_DOWN_FINISHED);
            }

            dispatch.Dispatch<PlayerCarController>(this, OnSteeringEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_Steering);

          
            if (m_PowerUpManager != null)
            {
                dispatch.Dispatch<PlayerCarController>(this, OnStartNitroEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartNitro);
                dispatch.Dispatch<PlayerCarController>(this, OnStopNitroEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StopNitro);
                dispatch.Dispatch<PlayerCarController>(this, OnToggleNitroEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_ToggleNitro);
                dispatch.Dispatch<PlayerCarController>(this, OnStartOverdriveEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartOverdrive);
                dispatch.Dispatch<PlayerCarController>(this, OnStartOilSlickEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartOilSlick);
                dispatch.Dispatch<PlayerCarController>(this, OnStartJammerEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartJammer);
                dispatch.Dispatch<PlayerCarController>(this, OnStartRoadblockEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartRoadblock);
                dispatch.Dispatch<PlayerCarController>(this, OnStartSpikeStripEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartSpikeStrip);
                dispatch.Dispatch<PlayerCarController>(this, OnStartEMPEventDelegate, GameEvent.GameEvent.DRIVINGINPUT_StartEMP);
            }

            return dispatch.GetResult();
        }

        public bool OnStartAcceleratingEvent(Event event_)
        {
            m_RawAccelerateInput = 1.0f;
            return true;
        }
        public bool OnStopAcceleratingEvent(Event event_)
        {
            m_RawAccelerateInput = 0.0f;
            return true;
        }
        /// <summary>
        /// Braking also drives reverse: OnUpdate turns brake input into reverse input once
        /// m_TimeStopped exceeds the reverse delay.
        /// </summary>
        public bool OnStartBrakingEvent(Event event_)
        {
            m_RawBrakeInput = 1.0f;
            // This applies only when the car was already counted as stopped. Setting the timer
            // equal to the delay still needs one more frame of accumulation, because OnUpdate
            // requires the timer to be strictly greater than the delay.
            if (m_TimeStopped > 0.0f)
            {
                // Jump past the throttle delay to the end of the brake delay so we hit reverse faster
                m_TimeStopped = Tweaks.GetReverseDelay();
            }
            return true;
        }
        public bool OnStopBrakingEvent(Event event_)
        {
            m_RawBrakeInput = 0.0f;
            return true;
        }
        public bool OnStartHandBrakingEvent(Event event_)
        {
            m_RawHandBrakeInput = 1.0f;
            return true;
        }
        public bool OnStopHandBrakingEvent(Event event_)
        {
            m_RawHandBrakeInput = 0.0f;
            return true;
        }
        /// <summary>
        /// Treats a swipe down as a handbrake press, but only while the race layer is not paused.
        /// When paused, it returns false and leaves the handbrake input untouched. The handbrake
        /// handler ignores its argument, so a freshly built event is enough.
        /// </summary>
        public bool OnSwipeDownStartedEvent(Event event_)
        {
            bool result = false;
            if (!cynovik.app.Application.GetApplication().GetRaceLayer().IsPaused())
            {
                OnStartHandBrakingEvent(new StartHandBrakingEvent());
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Releases the handbrake whatever the pause state is, so a swipe begun before a pause can
        /// still be released.
        /// </summary>
        public bool OnSwipeDownFinishedEvent(Event event_)
        {
            OnStopHandBrakingEvent(new StopHandBrakingEvent());
            return true;
        }
        /// <summary>
        /// Stores the signed value unchanged; clamping, sensitivity, dead zones and curve shaping
        /// happen later in AdjustSteeringAngle during OnUpdate. Events of any other type are
        /// rejected with false.
        /// </summary>
        public bool OnSteeringEvent(Event event_)
        {
            if (event_.GetType() != SteeringEvent.Type())
            {
                return false;
            }
            m_RawSteeringAngle = ((SteeringEvent)event_).m_Value;
            return true;
        }
        /// <summary>
        /// This and the powerup handlers below are reached only through the branch of OnEvent that
        /// requires a non-null powerup manager.
        /// </summary>
        public bool OnStartNitroEvent(Event event_)
        {
            m_PowerUpManager.ActivatePowerUp(PowerUpID.Nitro);
            return true;
        }
        public bool OnStopNitroEvent(Event event_)
        {
            m_PowerUpManager.DeactivatePowerUp(PowerUpID.Nitro);
            return true;
        }
        /// <summary>
        /// Flips nitro based on the manager's current state, so a single input can both start and
        /// stop it.
        /// </summary>
        public bool OnToggleNitroEvent(Event event_)
        {
            if (m_PowerUpManager.IsPowerUpActive(PowerUpID.Nitro))
            {
                m_PowerUpManager.DeactivatePowerUp(PowerUpID.Nitro);
            }
            else
            {
                m_PowerUpManager.ActivatePowerUp(PowerUpID.Nitro);
            }
            return true;
        }
        public bool OnStartOverdriveEvent(Event event_)
        {
            m_PowerUpManager.ActivatePowerUp(PowerUpID.Overdrive);
            return true;
        }
        public bool OnStartOilSlickEvent(Event event_)
        {
            m_PowerUpManager.ActivatePowerUp(PowerUpID.OilSlick);
            return true;
        }
        public bool OnStartJammerEvent(Event event_)
        {
            m_PowerUpManager.ActivatePowerUp(PowerUpID.Jammer);
            return true;
        }
        public bool OnStartRoadblockEvent(Event event_)
        {
            m_PowerUpManager.ActivatePowerUp(PowerUpID.Roadblock);
            return true;
        }
        public bool OnStartSpikeStripEvent(Event event_)
        {
            m_PowerUpManager.ActivatePowerUp(PowerUpID.SpikeStrip);
            return true;
        }
        public bool OnStartEMPEvent(Event event_)
        {
            m_PowerUpManager.ActivatePowerUp(PowerUpID.EMP);
            return true;
        }
        /// <summary>
        /// Clears the raw inputs and the forced-brake flag. m_TimeStopped and the drift weight are
        /// left alone and keep evolving in OnUpdate.
        /// </summary>
        public override void Reset()
        {
            m_RawAccelerateInput = 0.0f;
            m_RawBrakeInput = 0.0f;
            m_RawHandBrakeInput = 0.0f;
            m_RawSteeringAngle = 0.0f;
            m_ForceBraking = false;
        }
        /// <summary>
        /// Takes effect only while the controller is inactive; OnUpdate then writes zero throttle
        /// with full brake and handbrake every frame. Reset clears the flag.
        /// </summary>
        public void ForceBrakes() { m_ForceBraking = true; }
        
        public float GetRawSteeringAngle() { return m_RawSteeringAngle; }

        /// <summary>
        /// Caches the car components that OnUpdate and AdjustSteeringAngle use; both dereference
        /// m_RaycastCarComponent without a null check.
        /// </summary>
        protected override void OnSetVehicle() 
        {
            m_RaycastCarComponent = m_Vehicle.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            m_TrackPositionComponent = m_Vehicle.GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
        }

        protected override void OnSetTrackComponent()
        {

        }

        /// <summary>
        /// Runs each frame. When inactive, it writes nothing unless brakes are forced, so the last
        /// written inputs stay in place. When active, it works only on local values and writes all
        /// six inputs at the end, so the order of the adjustments below decides which rule wins.
        /// </summary>
        protected override void OnUpdate(Timestep timestep) 
        {           
            // Make changes to the current driving input based on what our controls are
            VehicleInputStateComponent driver = GetVehicleInputStateComponent();

            if (!GetActive()) 
            {
                if (m_ForceBraking)
                {
                    driver.SetInput(VehicleInputStateComponent.InputType.Throttle, 0.0f);
                    driver.SetInput(VehicleInputStateComponent.InputType.Brake, 1.0f);
                    driver.SetInput(VehicleInputStateComponent.InputType.Handbrake, 1.0f);
                }
                return;
            }

            // Auto accelerate replaces the raw throttle with the inverse of the brake inputs
            // before anything below reads it.
            if(cynovik.app.Application.GetApplication().GetOptions().autoAccelerate.GetValue())
            {
                UpdateAutoAccelerate();
            }

            bool nitroActive = m_RaycastCarComponent.GetEngineComponent().IsNitroActive();
            bool overdriveActive = m_RaycastCarComponent.GetEngineComponent().IsOverdriveActive();
            // Speeds from -2 to 2 inclusive count as stopped. Anything faster in either direction
            // resets the timer, so entering reverse needs a continuous stop.
            bool movingBackwards = m_RaycastCarComponent.GetSpeed() < -2.0f;
            bool speedSlowEnoughForReverse = !movingBackwards && m_RaycastCarComponent.GetSpeed() <= 2.0f;
            if(speedSlowEnoughForReverse)
            {
                m_TimeStopped += timestep.GetSeconds();
            }
            else
            {
                m_TimeStopped = 0.0f;
            }
            
            // Reverse mode is read back from the input written last frame; this is how reverse
            // persists from one frame to the next.
            float currentHandBrakeInput = driver.GetInput(VehicleInputStateComponent.InputType.Handbrake);
            float currentReverseInput = driver.GetInput(VehicleInputStateComponent.InputType.Reverse);
            bool inReverseMode = currentReverseInput > 0.0f;            
            float newAccelerateInput = m_RawAccelerateInput;
            float newBrakeInput = m_RawBrakeInput;
            float newReverseInput = 0.0f;
            // Starts from last frame's handbrake so the decay continues from it, including the 1.0
            // written by forced braking.
            float newHandBrakeInput = currentHandBrakeInput;

            // Handle hand brake input potentially activating drift mode
            if (m_RawHandBrakeInput > 0.0f)
            {
                newHandBrakeInput = 1.0f;
            }
            // Handle hand brake input wearing down to emulate fighting the brandishing wheels
            else
            {
                // Decays by a quarter per second and is clamped at 0. For example, a full
                // handbrake falls to 0.5 after 2 seconds and reaches 0 after 4.
                newHandBrakeInput -= timestep.GetSeconds() / 4.0f;
                if(newHandBrakeInput < 0.0f)
                {
                    newHandBrakeInput = 0.0f;
                }
            }

            // Handle nitro overriding throttle input
            if(nitroActive)
            {
                newAccelerateInput = 1.0f;
            }

            // Handle overdrive overriding throttle input
            if (overdriveActive && MathUtilities.MStoKMH(m_RaycastCarComponent.GetAverageSpeed()) < Tweaks.GetOverdriveMinSpeedKPH())
            {
                // Overdrive forces full throttle only below the tweak's minimum speed. The car's
                // average speed is converted from m/s to km/h for that comparison.
                newAccelerateInput = 1.0f;
            }

            // Handle brake input triggering reverse behavior because timing
            if (!nitroActive && !overdriveActive && !inReverseMode && newBrakeInput > 0.0f && m_RawHandBrakeInput == 0.0f && m_TimeStopped > Tweaks.GetReverseDelay())
            {
                // Enters reverse by moving the brake value to reverse and dropping normal braking.
                // Nitro, overdrive, an existing reverse or a held handbrake block this, and the
                // stopped timer must strictly exceed the delay.
                newReverseInput = newBrakeInput;
                newBrakeInput = 0.0f;
            }

            // Handle resetting the reverse state when not pressing reverse controls
            if ( !nitroActive && !overdriveActive && inReverseMode)
            {
                // Once reversing, brake keeps mapping to reverse without rechecking the timer.
                // Releasing brake writes a reverse of 0, which ends reverse mode on the next
                // frame. With nitro or overdrive active, both branches are skipped, so reverse is
                // written as 0.
                newReverseInput = newBrakeInput;
                newBrakeInput = 0.0f;
            }

            // A cop under nitro or a racer under overdrive loses brake and handbrake while below
            // the matching minimum speed. When nitro is active, the nitro threshold is used, even
            // for a racer who qualified through overdrive.
            if((m_RaycastCarComponent.GetDriver().IsCop() && nitroActive != false) ||
               (m_RaycastCarComponent.GetDriver().IsRacer() && overdriveActive != false))
            {
                if(m_RawBrakeInput > 0.0f || m_RawHandBrakeInput > 0.0f)
                {
                    float minBrakeSpeed = 0.0f;
                    if(nitroActive)
                    {
                        minBrakeSpeed = Tweaks.GetNitroBrakingMinSpeedKPH();
                    }
                    else
                    {
                        minBrakeSpeed = Tweaks.GetOverdriveBrakingMinSpeedKPH();
                    }


                    if (MathUtilities.MStoKMH(m_RaycastCarComponent.GetAverageSpeed()) < minBrakeSpeed)
                    {
                        newBrakeInput = 0.0f;
                        newHandBrakeInput = 0.0f;
                    }
                }
            }

            // Floor for the drift weight this frame. It is 0.31 at speed 15 or more, and 0 when
            // stopped or moving backwards. Between 0 and 15, it is the clamped 1 - Normalize(10,
            // 15, speed) scaled by 0.7 and by throttle, so it is at most 0.7 and is 0 with the
            // throttle released.
            float minDriftWeightSpeed = 0.31f;
            float speed = m_RaycastCarComponent.GetSpeed();
            float driftWeight;
            if (speed <= 0.0f)
            {
                minDriftWeightSpeed = 0.0f;
            }
            else if (speed < 15.0f)
            {
                driftWeight = 1.0f - MathUtilities.Normalize(10.0f, 15.0f, speed);
                driftWeight = math.clamp(driftWeight, 0.0f, 1.0f);
                minDriftWeightSpeed = driftWeight * 0.7f * newAccelerateInput;
            }

            // A higher floor is applied at once. A lower one is only set as the target, so the
            // weight eases down at the rate set in the constructor.
            if(minDriftWeightSpeed > m_DriftModeWeight.GetCurrentValue())
            {
                m_DriftModeWeight.SetValue(minDriftWeightSpeed);
            }
            else
            {
                m_DriftModeWeight.SetTarget(minDriftWeightSpeed);
            }
            m_DriftModeWeight.Update(timestep);
            float daDriftWeight = m_DriftModeWeight.GetCurrentValue();

            // Handbrake suppresses drift: a full handbrake gives 0, and a decaying handbrake of
            // 0.25 keeps 75 percent of the weight.
            daDriftWeight *= (1.0f - newHandBrakeInput);

            driver.SetInput(VehicleInputStateComponent.InputType.DriftWeight, daDriftWeight);
            driver.SetInput(VehicleInputStateComponent.InputType.Throttle, newAccelerateInput);
            driver.SetInput(VehicleInputStateComponent.InputType.Brake, newBrakeInput);
            driver.SetInput(VehicleInputStateComponent.InputType.Handbrake, newHandBrakeInput);
            driver.SetInput(VehicleInputStateComponent.InputType.Reverse, newReverseInput);
            // Steering is shaped with the car component's own drift mode weight, not with the
            // value written a few lines above.
            driver.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, AdjustSteeringAngle(m_RawSteeringAngle));
        }

        /// <summary>
        /// Throttle is 1 minus the sum of both brake inputs clamped to 0..1. No brakes gives 1,
        /// either brake fully held gives 0, and 0.4 plus 0.3 gives 0.3.
        /// </summary>
        private void UpdateAutoAccelerate()
        {
            m_RawAccelerateInput = 1.0f - cynovik.math.math.clamp(m_RawBrakeInput + m_RawHandBrakeInput, 0.0f, 1.0f);
        }

        /// <summary>
        /// Works on the magnitude and restores the sign at the end, so left and right are shaped
        /// alike. Sensitivity is applied after the input clamp, so the curve lookup can go past
        /// MaxInputAngle; the final clamp still keeps the result within plus or minus
        /// MaxOutputAngle. For example, -40 becomes 40, is clamped to 30, then scaled, reduced by
        /// the dead zone, looked up, blended and negated.
        /// </summary>
        private float AdjustSteeringAngle(float angle)
        {
            bool angleIsPositive = true;
            if(angle < 0.0f)
            {
                angle = -angle;
                angleIsPositive = false;
            }
            
            angle = math.clamp(angle, 0.0f, MaxInputAngle);

            // Adjust the steering curve lookup based on the tilt sensitivity
            angle *= cynovik.app.Application.GetApplication().GetOptions().tiltSensitivity.GetValue();

            // Each curve has its own dead zone; any input inside a dead zone reads that curve at
            // 0.
            float steeringAngle = m_SteeringCurve.GetYValueAt(Math.Max(angle - Tweaks.GetSteeringDeadZone(), 0.0f));
            float driftSteeringAngle = m_DriftSteeringCurve.GetYValueAt(Math.Max(angle - Tweaks.GetDriftingDeadZone(), 0.0f));

            // Blends normal and drift steering by the car component's drift mode weight.
            float finalAngle = MathUtilities.Lerp(m_RaycastCarComponent.GetDriftModeWeight(), steeringAngle, driftSteeringAngle);
            if(angleIsPositive == false)
            {
                finalAngle *= -1.0f;
            }

            finalAngle = cynovik.math.math.clamp(finalAngle, -MaxOutputAngle, MaxOutputAngle);
            return finalAngle;
        }

        /// <summary>
        /// Set to 0 or 1 by press and release events; under auto accelerate, the throttle is
        /// instead derived from the brakes.
        /// </summary>
        private float m_RawAccelerateInput;
        private float m_RawBrakeInput;
        private float m_RawHandBrakeInput;
        /// <summary>
        /// Seconds spent in the stopped speed band, compared against the reverse delay.
        /// </summary>
        private float m_TimeStopped;
        /// <summary>
        /// Last signed value taken from a SteeringEvent.
        /// </summary>
        private float m_RawSteeringAngle;
        private Spline2D m_SteeringCurve;
        private Spline2D m_DriftSteeringCurve;

        private RaycastCarComponent m_RaycastCarComponent;
        private TrackPositionComponent m_TrackPositionComponent;

        /// <summary>
        /// Smoothed floor that is written as the DriftWeight input after the handbrake scaling.
        /// </summary>
        private Interpolated m_DriftModeWeight;
        private bool m_ForceBraking;

        /// <summary>
        /// Built once in the constructor and handed to EventDispatch on every OnEvent call.
        /// </summary>
        private EventDispatch.DispathEventToTypeCallback OnStartAcceleratingEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStopAcceleratingEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartBrakingEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStopBrakingEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartHandBrakingEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStopHandBrakingEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnSwipeDownStartedEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnSwipeDownFinishedEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnSteeringEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartNitroEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStopNitroEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnToggleNitroEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartOverdriveEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartOilSlickEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartJammerEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartRoadblockEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartSpikeStripEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnStartEMPEventDelegate;
    }
}
