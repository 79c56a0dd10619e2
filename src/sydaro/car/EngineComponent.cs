/*
 * Models a car's gearbox and clutch, plus the RPM and load values derived from them, from gears
 * read from scene data. Slot 0 serves reverse, and forward gears run from 1 to the last index.
 * Each gear stores a top speed and an acceleration, multiplied by global tweaks, per-car scales
 * and an EMP penalty. The owner sets car speed, throttle and wheel spin, then calls Update each
 * frame to ease RPM and load, advance the clutch, commit a pending shift once the clutch is
 * released and pick the next gear from speed. For the local driver's car, clutch push and release
 * events go to the camera controller manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using sydaro.GameEvent;
using sydaro.layers;
using Component = cynovik.componentsold.Component;
using sydaro.debug;

namespace sydaro.car
{
    /// <summary>
    /// One gearbox entry: the speed at which this gear runs out and the acceleration it gives. Both
    /// are raw values; EngineComponent applies the scales.
    /// </summary>
    class Gear
    {
        public Gear(float maxSpeed, float acceleration)
        {
            m_MaxSpeed = maxSpeed;
            m_Acceleration = acceleration;
        }

        public float GetAcceleration(){return m_Acceleration;}
        public float GetMaxSpeed() { return m_MaxSpeed; }
        /// <summary>
        /// Treats any negative acceleration as reverse.
        /// </summary>
        public bool IsReverse() { return (m_Acceleration < 0); }

        private float m_MaxSpeed;
        private float m_Acceleration;
    }
    public class EngineComponent : Component
    {
        private static ComponentType result = new ComponentType("EngineComponent", cynovik.componentsold.Component.Type(), Create, Deserialize);
        //!< inherited from Component
        override public ComponentType GetType() { return Type(); }
        static public ComponentType Type() { return result; }
        static public Component Create() { return new EngineComponent(); }

        /// <summary>
        /// Fills an instance from scene data: RPM range and clutch times, then gears in array
        /// order, so array entry 0 becomes slot 0. A MaxSpeed of zero or less falls back to the
        /// last gear's unscaled top speed, or to 0 if the array holds at most one gear.
        /// </summary>
        static public void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            EngineComponent entity = component as EngineComponent;

            entity.m_MinRpm = object_.GetFloat("MinRPM");
            entity.m_MaxRpm = object_.GetFloat("MaxRPM");

            entity.m_ClutchTimeIn = object_.GetFloat("ClutchTimeIn");
            entity.m_ClutchTimeOut = object_.GetFloat("ClutchTimeOut");

            cynovik.serialization.Array gears = object_.GetArray("Gears");
            for (int i = 0; i < gears.Size(); i++)
            {
                entity.AddGear(gears.GetObject(i).GetFloat("MaximumSpeed"),gears.GetObject(i).GetFloat("Acceleration"));
            }
            float maxSpeed = object_.GetFloat("MaxSpeed");
            if (maxSpeed <= 0)
            {
                maxSpeed = entity.GetGearBoxMaxSpeed();
            }
            entity.m_MaxSpeed = maxSpeed;
        }

        /// <summary>
        /// The int RPM arguments are stored as floats. The gear list starts empty and the car
        /// starts in slot 1, so gears must be added before any gear lookup.
        /// </summary>
        public EngineComponent(int minRpm, int maxRpm, float clutchTimeIn, float clutchTimeOut) :
            base()
        {
            m_Gears = new List<Gear>();
            m_MaxSpeed = 0.0f;
            m_CarSpeed = 0.0f;
            m_MinRpm = minRpm;
            m_MaxRpm = maxRpm;
            m_Gear = 1;
            m_TargetGear = 1;
            m_DownShiftRatio = 0.8f;
            m_SpeedScale = 1.0f;
            m_AccelerationScale = 1.0f;
            m_IsNitroActive = false;
            m_IsOverdriveActive = false;
            m_IsEMPActive = false;
            m_Clutch = new CarClutch();
            m_ClutchTimeIn = clutchTimeIn;
            m_ClutchTimeOut = clutchTimeOut;
            m_ThrottlePosition = 0.0f;
            m_BrakePosition = 0.0f;
            m_WheelSpin = 0.0f;
            m_Rpm = new Interpolated(0.0f);
            m_EnableNitroEffect = true;  
            m_Clutch.SetValue(1.0f);
            m_Load.SetRateOfChange(3.5f);
        }

        /// <summary>
        /// Used by Create ahead of Deserialize; RPM range and clutch times stay 0 until Deserialize
        /// fills them.
        /// </summary>
        public EngineComponent() :
            base()
        {
            m_Gears = new List<Gear>();
            m_MaxSpeed = 0.0f;
            m_CarSpeed = 0.0f;
            m_MinRpm = 0.0f;
            m_MaxRpm = 0.0f;
            m_Gear = 1;
            m_TargetGear = 1;
            m_DownShiftRatio = 0.8f;
            m_SpeedScale = 1.0f;
            m_AccelerationScale = 1.0f;
            m_IsNitroActive = false;
            m_IsOverdriveActive = false;
            m_IsEMPActive = false;
            m_Clutch = new CarClutch();
            m_ClutchTimeIn = 0.0f;
            m_ClutchTimeOut = 0.0f;
            m_ThrottlePosition = 0.0f;
            m_BrakePosition = 0.0f;
            m_WheelSpin = 0.0f;
            m_Rpm = new Interpolated(0.0f);
            m_EnableNitroEffect = true;
            m_Clutch.SetValue(1.0f);
            m_Load.SetRateOfChange(3.5f);
        }

        override public void OnActorAddedToScene(Scene scene)
        {
            base.OnActorAddedToScene(scene);
        }

        /// <summary>
        /// Appends, so call order sets the slot: the first call fills slot 0.
        /// </summary>
        public void AddGear(float maxVelocity, float force)
        {
            Gear newGear = new Gear(maxVelocity, force);
            m_Gears.Add(newGear);
        }

        /// <summary>
        /// AddGear - creates new gear and adds it to the list of gears
        /// </summary>
        /// <param name="thisGearRatio">The Gear ratio for this gear</param>
        /// <param name="finalGearRatio">The Final drive ratio</param>
        /// <param name="wheelRadius">Wheel Radius</param>
        /// <param name="force">Gear Force</param>
        public void AddGear(float thisGearRatio, float finalGearRatio, float wheelRadius, float force)
        {
            // Derives top speed from the redline, since wheel turns per second equal engine turns
            // per second over the overall ratio. Example: MaxRpm 6000 is 100 rev/s; ratios 3 and 4
            // give 12; radius 0.3 gives a circumference of about 1.885, so the top speed is 100 /
            // 12 * 1.885 ≈ 15.7. m_MaxRpm must already be set, or the gear gets a top speed of 0.
            float gearRatio = thisGearRatio * finalGearRatio;
            float circumference = 2.0f * (float)System.Math.PI * wheelRadius;
            float rotationsPerSecond = m_MaxRpm / 60.0f; //60 seconds in a minute
            float maximumSpeed = rotationsPerSecond / gearRatio * circumference;
            AddGear(maximumSpeed, force);
        }

        public int GetGearCount() { return m_Gears.Count; }

        public int GetCurrentGear()
        {
            return m_Gear;
        }

        public void SetCurrentGear(int gear)
        {
            // Only slots 1 to count-1 are accepted; other values are ignored without notice.
            // Setting both fields means no clutch shift takes place.
            if (gear > 0 && gear < GetGearCount())
            {
                m_Gear = gear;
                m_TargetGear = gear;
            }
        }

        public bool IsChangingGear()
        {
            // True from the moment the clutch is pushed in until its release finishes.
            return false == m_Clutch.IsReleased();
        }

        public void UpGear()
        {
            // Moves only the target; m_Gear follows in Update once the clutch has been released.
            if (m_TargetGear + 1 < GetGearCount())
            {
                m_TargetGear++;
                m_Clutch.PushIn(m_ClutchTimeIn);
            }
        }

        public void DownGear()
        {
            // Unlike SetCurrentGear, this lets the target reach slot 0.
            if (m_TargetGear - 1 >= 0)
            {
                m_TargetGear--;
                m_Clutch.PushIn(m_ClutchTimeIn);
            }
        }

        public void ChangeGear(int gear)
        {
            // Used as given with no range check, and it becomes m_Gear when the clutch is
            // released.
            m_TargetGear = gear;
            m_Clutch.PushIn(m_ClutchTimeIn);


            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            // The event goes only to the local driver's own car, and is skipped when there is no
            // race layer.
            if (raceLayer != null && raceLayer.GetRaceComponent().GetLocalDriver().GetVehicleActor() == GetActor())
            {
                ClutchPushEvent sndEvent = new ClutchPushEvent();
                raceLayer.GetNFSScene().GetCameraControllerManager().OnEvent(sndEvent);
            }
        }

        public void SetCarSpeed(float carSpeed) { m_CarSpeed = carSpeed; }

        /// <summary>
        /// Below slot 0's scaled top speed, returns slot 0's acceleration with its sign flipped,
        /// scaled by the reverse tweak, the clutch and the per-car acceleration scale; at or above
        /// that speed it returns 0. The global and EMP acceleration factors aren't applied here.
        /// </summary>
        public float GetReverseGearAcceleration()
        {
            if ((float)Math.Abs(m_CarSpeed) < (float)GetScaledGearMaxSpeed(0))
            {
                return (-Tweaks.GetReverseAccelerationScale() * m_Gears[0].GetAcceleration()) * m_Clutch.GetValueOut() * m_AccelerationScale;
            }

            return 0f;
        }
        public float GetMaxAcceleration()
        {
            // Starts at 0, so negative entries never win and an empty gearbox yields 0.
            float maxAcceleration = 0f;
            for (int i = 0; i < m_Gears.Count; i++)
            {
                if (maxAcceleration < m_Gears[i].GetAcceleration())
                {
                    maxAcceleration = m_Gears[i].GetAcceleration();
                }
            }

            return maxAcceleration;
        }

        public int GetRpm()
        {
            return (int)m_Rpm.GetCurrentValue();
        }

        /// <summary>
        /// Maps speed linearly onto the RPM range for a gear, using the speed's magnitude. Example
        /// with MinRpm 1000, MaxRpm 6000 and a gear top speed of 20: speed 10 gives 3000, speed 2
        /// gives 600 and clamps to 1000, and speed 25 clamps to 6000. A gear top speed of 0 returns
        /// MinRpm.
        /// </summary>
        public int GetRpm(int gearId)
        {
            float gearMaxSpeed = GetScaledGearMaxSpeed(gearId);
            
            float delta = 0.0f;
            if (gearMaxSpeed > 0.0f)
            {
                delta = (float)Math.Abs(m_CarSpeed) / gearMaxSpeed;
            }

            return (int)cynovik.math.math.clamp(m_MaxRpm * delta, m_MinRpm, m_MaxRpm);
        }

        public void UpdateRpm(Timestep timestep)
        {
            float lastRpm = m_Rpm.GetCurrentValue();
            float newRpm = 0.0f;
            // Not shifting: RPM follows speed in the current gear.
            if (m_Gear == m_TargetGear)
            {
                newRpm = GetRpm(m_Gear);

                // bump up the rpm if the wheels are spinning
                // this will appear as a temporary over-rev
                if (m_WheelSpin > 0.0f)
                {
                    // Adding the full MaxRpm drives the target to the MaxRpm clamp, at twice the
                    // normal rate of change.
                    newRpm += m_MaxRpm;
                    m_Rpm.SetRateOfChange(m_MaxRpm);
                }
                else
                {
                    m_Rpm.SetRateOfChange(m_MaxRpm / 2.0f);
                }
            }
            else
            {
                int currentRpm = GetRpm(m_Gear);
                int targetRpm = GetRpm(m_TargetGear);
                // During a shift RPM blends from the old gear toward the new one. While pushing
                // in, the new gear's weight goes from 0 at GetValueOut 1 to 0.5 at GetValueOut 0.
                // While releasing it continues from 0.5 at 0 up to 1 at 1, so the two halves meet
                // without a jump.
                if (m_Clutch.PushingIn())
                {
                    float clutchValue = (1.0f - m_Clutch.GetValueOut()) / 2.0f;
                    float invValue = 1.0f - clutchValue;
                    newRpm = (currentRpm * invValue) + (targetRpm * clutchValue);
                }
                else
                {
                    float clutchValue = m_Clutch.GetValueOut() / 2.0f + 0.5f;
                    float invValue = 1.0f - clutchValue;
                    newRpm = (currentRpm * invValue) + (targetRpm * clutchValue);
                }
                // The rate scales with GetValueOut, so RPM barely moves while that value is near
                // 0.
                m_Rpm.SetRateOfChange(6000.0f * m_Clutch.GetValueOut());
            }

            m_Rpm.SetTarget(cynovik.math.math.clamp(newRpm, m_MinRpm, m_MaxRpm));

            m_Rpm.Update(timestep);

            // hacky maths, should be better but it works well enough

            float maxRpmRateOfChange = (m_MaxRpm - m_MinRpm) * 0.2f * timestep.GetSeconds();
            // Load is this frame's RPM change relative to 20% of the RPM range per second.
            // Example: a range of 5000 and a 0.02 s step allow 20, so a rise of 10 gives 0.5 and a
            // fall gives a negative load, clamped to -1..1.
            float loadTarget = cynovik.math.math.clamp((m_Rpm.GetCurrentValue() - lastRpm) / maxRpmRateOfChange, -1.0f, 1.0f);
            // With throttle applied, load isn't allowed to fall; it is replaced by a value between
            // 0.5 and 1 driven by throttle position.
            if (GetThrottlePosition() > 0.0f && loadTarget < m_Load.GetCurrentValue())
            {
                loadTarget = general.math.MathUtilities.Lerp(GetThrottlePosition(), 0.5f, 1.0f);
            }
            // The clutch's GetValueIn then pulls the result toward -1, and the load eases there at
            // the rate of 3.5 set in the constructor.
            loadTarget = general.math.MathUtilities.Lerp(m_Clutch.GetValueIn(), loadTarget, -1.0f);
            m_Load.SetTarget(loadTarget);

            m_Load.Update(timestep);
        }

        public float GetLoad()
        {
            return m_Load.GetCurrentValue();
        }

        /// <summary>
        /// Order matters: RPM uses last frame's clutch state, then the clutch advances, then a
        /// finished shift is committed and a new one may start.
        /// </summary>
        public void Update(Timestep timestep)
        {
            UpdateRpm(timestep);

            m_Clutch.Update(timestep);

            // Cleared every call, so DidIncreaseGear reports only the update in which a higher
            // gear was committed.
            m_DidIncreaseGear = false;
            // Once the clutch is fully in, its release starts at once over m_ClutchTimeOut.
            if (m_Clutch.IsPushedIn())
            {
                m_Clutch.Release(0.0f,m_ClutchTimeOut);
                RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
                if (raceLayer != null && raceLayer.GetRaceComponent().GetLocalDriver().GetVehicleActor() == GetActor())
                {
                    ClutchReleaseEvent sndEvent = new ClutchReleaseEvent();
                    raceLayer.GetNFSScene().GetCameraControllerManager().OnEvent(sndEvent);
                }
            }

            if (m_Clutch.IsReleased())
            {
                // The target is committed only after release, so m_Gear changes at the end of a
                // shift, not the start.
                if (m_Gear != m_TargetGear)
                {
                    if (m_Gear < m_TargetGear)
                    {
                        m_DidIncreaseGear = true;
                    }
                    m_Gear = m_TargetGear;
                }

                if (false == IsChangingGear())
                {
                    // Automatic gearbox: as soon as one shift ends, another starts if the speed
                    // calls for it.
                    int gear = GetDesiredGear(m_CarSpeed); 
                    if (gear != m_Gear)
                    {
                        ChangeGear(gear);
                    }
                }
            }
        }

        /// <summary>
        /// Searches down from the last slot and returns the first gear whose lower neighbour's
        /// scaled top speed the speed has reached. Example with scaled tops 5, 10, 20, 30: speed 25
        /// gives 3, speed 15 gives 2 and speed 5 gives 1. With two slots or fewer it returns 1 at
        /// once.
        /// </summary>
        public int FindCorrectGear(float speed)
        {
            //The top gear gets a special case - no DownShiftRatio is used
            int gear = GetGearCount() - 1;
            while (gear > 1)
            {
                //max speed 'Area' for the previous gear
                if (speed >= GetScaledGearMaxSpeed(gear - 1))
                {
                        return gear;
                }
                --gear;
            }
            //You cannot go below gear 1
            return 1;
        }
        /// <summary>
        /// Moves up at most one gear per call but down as many as needed. It upshifts at or above
        /// the current gear's scaled top speed unless already in the last slot; otherwise it drops
        /// while speed is at or below the gear's downshift speed.
        /// </summary>
        public int GetDesiredGear(float speed)
        {
            int gear = m_Gear;
            if (speed >= GetScaledGearMaxSpeed(m_Gear) && m_Gear < GetGearCount() -1)
            {
                ++gear;
            }
            else
            {
                // Example: if gear 2 tops out at 20 and the ratio is 0.8, gear 3 drops back at 16,
                // not 20, so speeds between 16 and 20 don't flip between gears.
                while ((speed <= GetScaledGearDownShiftSpeed(gear)) && (gear > 1))
                {
                    --gear;
                }
            }

            return gear;
        }

        public float GetScaledMaxSpeed()
        {
            return m_MaxSpeed * GetCombinedSpeedScale();
        }

        /// <summary>
        /// Unscaled top speed of the last slot; 0 when there is no forward gear.
        /// </summary>
        public float GetGearBoxMaxSpeed()
        {
            if (GetGearCount() <= 1)
            {
                return 0;
            }

            return m_Gears[GetGearCount() - 1].GetMaxSpeed();
        }

        /// <summary>
        /// gearIndex must lie in 0..count-1, since the List indexer throws otherwise.
        /// </summary>
        public float GetScaledGearMaxSpeed(int gearIndex)
        {
            EnsureValidGearIndex(gearIndex);
            return m_Gears[gearIndex].GetMaxSpeed() * GetCombinedSpeedScale();
        }

        public float GetScaledGearDownShiftSpeed(int gearIndex)
        {
            EnsureValidGearIndex(gearIndex);
            // Gears are indexed from '1' up to (GetGearCount()-1)
            if (gearIndex <= 1)
            {
                // Gear 1 and below return 0, so no speed can trigger a drop below gear 1.
                return 0.0f;
            }
            return GetScaledGearMaxSpeed(gearIndex - 1) * m_DownShiftRatio;
        }
        public float GetScaledAcceleration()
        {
            // Drive stops at or above either the current gear's or the car's scaled top speed.
            // Example: gear top 20, car top 18 and speed 19 give 0.
            if ((float)Math.Abs(m_CarSpeed) < (float)GetScaledGearMaxSpeed(m_Gear)  &&
                (float)Math.Abs(m_CarSpeed) < (float)GetScaledMaxSpeed())
            {
                return GetScaledGearAcceleration(m_Gear);
            }
            return 0.0f;
        }

        public float GetScaledGearAcceleration(int gearIndex)
        {
            EnsureValidGearIndex(gearIndex);
            return m_Gears[gearIndex].GetAcceleration() * GetCombinedAccelerationScale();
        }

        public float GetSpeedScale()
        {
            return m_SpeedScale;
        }

        public void SetSpeedScale(float scale)
        {
            m_SpeedScale = scale;
        }

        public float GetCombinedSpeedScale()
        {
            // Global tweak times per-car scale, times the EMP tweak while EMP is on; every scaled
            // speed above goes through this.
            float scale = Tweaks.GetCarSpeedScale() * GetSpeedScale();
            if (m_IsEMPActive)
            {
                scale *= Tweaks.GetEMPEffectSpeedScale();
            }
            return scale;
        }

        public float GetCombinedAccelerationScale()
        {
            // Global tweak times per-car scale, times the EMP tweak while EMP is on; every scaled
            // gear acceleration goes through this.
            float scale = Tweaks.GetRaycastCarAccelerationScale() * GetAccelerationScale();
            if (m_IsEMPActive)
            {
                scale *= Tweaks.GetEMPEffectAccelerationScale();
            }
            return scale;
        }

        public float GetAccelerationScale()
        {
            return m_AccelerationScale;
        }

        public void SetAccelerationScale(float scale)
        {
            m_AccelerationScale = scale;
        }

        public bool IsNitroActive()
        {
            return m_IsNitroActive;
        }

        public bool IsOverdriveActive()
        {
            return m_IsOverdriveActive;
        }

        public bool IsEMPActive() { return m_IsEMPActive; }

        public void SetNitroActive(bool nitroActive)
        {
            m_IsNitroActive = nitroActive;

            // Looks up the nitro component on every call; without one, only the flag changes.
            NitroComponent nitroComp = GetActorUnsafe().GetComponent<NitroComponent>(NitroComponent.Type());
            if(nitroComp != null)
            {
                // only disable effect temporarily
                nitroComp.EnableEffect(m_EnableNitroEffect && nitroActive);

                if(nitroActive)
                {
                    // don't just set nitro amount to 1.f here because that will start the effect,
                    // but potentially this session (i.e. same gear, stop nitro, start nitro) ends
                    // before the effect has been seen, since transitioning to the active state might
                    // take several updates.
                    nitroComp.EnableNitro();
                }
                else 
                {
                    // even if we will re-enable the nitro comp for this session, we want to
                    // disable it altogether upon stopping the nitro effect such that
                    // we transition to the deactivation of the effect
                    nitroComp.DisableNitro();
                }
            }
        }

        /// <summary>
        /// Clears only the flag. Unlike SetNitroActive(false), it leaves the nitro component and
        /// its effect untouched.
        /// </summary>
        public void DisableNitro()
        {
            m_IsNitroActive = false;
        }

        /// <summary>
        /// Applied to the component now and remembered, so later SetNitroActive calls keep the
        /// effect off while this is false.
        /// </summary>
        public void EnableNitroEffect(bool enable)
        {
            NitroComponent nitroComp = GetActorUnsafe().GetComponent<NitroComponent>(NitroComponent.Type());
            if (nitroComp != null)
            {
                nitroComp.EnableEffect(enable);
            }

            m_EnableNitroEffect = enable;
        }

        public void SetOverdriveActive(bool overdriveActive)
        {
            m_IsOverdriveActive = overdriveActive;
        }

        public void SetEMPActive(bool active)
        {
            m_IsEMPActive = active;
        }

        public bool DidIncreaseGear()
        {
            return m_DidIncreaseGear;
        }

        public float GetThrottlePosition()
        {
            if (m_Gear > m_TargetGear)
            {
                // maximum throttle while clutch is in
                return m_Clutch.GetValueIn();
            }

            // Otherwise the set throttle is scaled by GetValueOut, so drive fades during a shift.
            return m_ThrottlePosition * m_Clutch.GetValueOut();
        }

        public void SetThrottlePosition(float throttle)
        {
            m_ThrottlePosition = throttle;
        }

        public float GetBrakePosition()
        {
            return m_BrakePosition;
        }

        public void SetBrakePosition(float brakePosition)
        {
            m_BrakePosition = brakePosition;
        }

        public float GetWheelSpin()
        {
            return m_WheelSpin;
        }

        public void SetWheelSpin(float wheelSpin)
        {
            m_WheelSpin = wheelSpin;
        }

        /// <summary>
        /// Copies the clutch and both gear indices for network sync; RPM, load, speed and throttle
        /// aren't included.
        /// </summary>
        public void PrepareUpdate(multiplayer.EngineState engineUpdate)
        {
            m_Clutch.PrepareUpdate(ref engineUpdate.clutch);
            engineUpdate.currentGear = m_Gear;
            engineUpdate.targetGear = m_TargetGear;
        }

        /// <summary>
        /// Overwrites gear state directly, so a remote shift is taken over without ChangeGear's
        /// clutch push or camera event.
        /// </summary>
        public void ApplyUpdate(multiplayer.EngineState engineUpdate)
        {
            m_Clutch.ApplyUpdate(engineUpdate.clutch);
            m_Gear = engineUpdate.currentGear;
            m_TargetGear = engineUpdate.targetGear;
        }

        private void EnsureValidGearIndex(int gearIndex)
        {
        }

        /// <summary>
        /// Slot 0 is read for reverse; slots 1 to count-1 are the forward gears.
        /// </summary>
        List<Gear> m_Gears;

        /// <summary>
        /// Unscaled car top speed; read through GetScaledMaxSpeed.
        /// </summary>
        float m_MaxSpeed;
        /// <summary>
        /// Set by the owner, and may be negative, which is why the speed checks use its magnitude.
        /// </summary>
        float m_CarSpeed;
        int m_Gear;
        /// <summary>
        /// Differs from m_Gear while a shift is in progress.
        /// </summary>
        int m_TargetGear;
        /// <summary>
        /// Fraction of the lower gear's top speed at which a gear drops back.
        /// </summary>
        float m_DownShiftRatio;
        bool m_DidIncreaseGear;
        float m_SpeedScale;
        float m_AccelerationScale;
        bool m_IsNitroActive;
        bool m_IsOverdriveActive;
        bool m_IsEMPActive;
        float m_ThrottlePosition;
        float m_BrakePosition;
        float m_WheelSpin;
        float m_MinRpm;
        float m_MaxRpm;
        Interpolated m_Rpm;
        /// <summary>
        /// Engine load in -1..1, eased at rate 3.5.
        /// </summary>
        Interpolated m_Load;
        float m_ClutchTimeIn;
        float m_ClutchTimeOut;
        CarClutch m_Clutch;

        bool m_EnableNitroEffect;
    }
}
