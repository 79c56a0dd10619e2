/*
 * Drives one car actor from its physics, collision events and power-up hits, and feeds the results
 * back into the car's rigid body, steering input, grip, sound and particle effects. OnSetVehicle
 * and OnSetTrackComponent must run before the per-tick methods, because they cache the car,
 * transform and track components that almost every other method uses without a null check.
 * OnUpdate runs the fixed-step work in this order: power-up handling, car simulation, track
 * position, lateral clamp, flip detection, then grip. Collision events come in through OnEvent and
 * go to OnCollisionEnter or OnCollisionStay, which change velocity and spawn throttled spark and
 * smoke effects. The m_HitByPowerUp array, indexed by PowerUpID, is the state shared between
 * OnHitByPowerUp, UpdateRuinedHandling, OnCancelPowerUp and the collision code.
 */
using System;
using System.Collections.Generic;
using general.components;
using general.math;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.math;
using sydaro.cameras;
using sydaro.debug;
using sydaro.GameEvent;
using sydaro.layers;
using sydaro.physics;
using sydaro.powerups;
using sydaro.rendering;
using sydaro.sound;
using sydaro.track;
using Vectormath.Aos;

namespace sydaro.car
{
    /// <summary>
    /// Registers itself with the vehicle's EventsComponent in OnSetVehicle, which is how collision
    /// events reach OnEvent.
    /// </summary>
    public class RaycastDriver : Driver, IEventListener
    {
        /// <summary>
        /// Pairs an actor with an effect instance it owns, for tracking collision effects that are
        /// still playing.
        /// </summary>
        public struct ActorEffectInstance
        {
            public Actor actor;

            public EffectInstance effect;
        }

        /// <summary>
        /// Bit flags for m_FlipFlags. The damage mask is the single allow-damage bit, while the
        /// reset mask needs both reset bits, so resetting on flip must be both allowed and enabled.
        /// </summary>
        [Flags]
        public enum Flip
        {
            FLIP_ALLOW_DO_DAMAGE = 1,
            FLIP_ALLOW_DO_RESET = 2,
            FLIP_ENABLE_DO_RESET = 4,
            FLIP_DAMAGE_MASK = 1,
            FLIP_RESET_MASK = 6
        }

        /// <summary>
        /// Bit flags for m_VisibilityFlags. Each render value combines a camera bit with
        /// VISIBILITY_CAR_DRAWN (5 = 1|4, 6 = 2|4), so a part is shown only when its camera mode is
        /// selected and the car is drawn.
        /// </summary>
        [Flags]
        private enum Visibility
        {
            VISIBILITY_CAMERA_CHASSIS = 1,
            VISIBILITY_CAMERA_BONNET = 2,
            VISIBILITY_CAR_DRAWN = 4,
            VISIBILITY_RENDER_CHASSIS = 5,
            VISIBILITY_RENDER_BONNET = 6
        }

        /// <summary>
        /// Per power-up record of how this car was hit. OnHitByPowerUp fills it in and
        /// UpdateRuinedHandling advances and expires it.
        /// </summary>
        public struct HitByPowerUpInfo
        {
            /// <summary>
            /// True from the hit until m_Timer reaches m_Duration or the power-up is cancelled;
            /// IsAffectedByPowerUp reports this flag.
            /// </summary>
            public bool m_WasHit;

            /// <summary>
            /// Picked at random on each hit, and decides which way the steering or yaw disturbance
            /// pushes.
            /// </summary>
            public bool m_SkewHandlingLeft;

            /// <summary>
            /// Seconds since the hit, advanced by the fixed timestep in UpdateRuinedHandling.
            /// </summary>
            public float m_Timer;

            public float m_Duration;

            /// <summary>
            /// Strength of the effect. It is the yaw kick for a spike strip and the peak steering
            /// wobble for EMP.
            /// </summary>
            public float m_Severity;

            /// <summary>
            /// Used only by EMP, as the divisor of time in the cosine wobble, so a larger value
            /// gives a slower wobble.
            /// </summary>
            public float m_Frequency;
        }

        /// <summary>
        /// Event posted when the player's car hits a track collidable object that has not been hit
        /// yet.
        /// </summary>
        public class DriverDestroyedScenery : BaseEvent
        {
            public DriverDestroyedScenery()
                : base((int)GameEvent.GameEvent.RACEWORLD_DRIVERDESTROYEDSCENERY)
            {
            }
        }

        /// <summary>
        /// Handlers are stored once in fields so that OnEvent does not build new delegates on every
        /// event.
        /// </summary>
        private EventDispatch.DispathEventToTypeCallback OnCollisionEnterDelegate;

        private EventDispatch.DispathEventToTypeCallback OnCollisionStayDelegate;

        private bool m_IsCop;

        /// <summary>
        /// Seconds spent on track with no wheel grounded. It is compared against the flipped
        /// threshold in IsFlipped.
        /// </summary>
        private float m_FlippedTimer;

        private float m_ScreechTimer;

        /// <summary>
        /// Number of extra delayed spark bursts still to spawn after SpawnDeathSparks.
        /// OnFrameUpdate counts it down.
        /// </summary>
        private int m_DeathSparkState;

        private float m_DeathSparkTimer;

        /// <summary>
        /// Set by SpawnDeathSparks and cleared by Reset. While it is set, most light sparks are
        /// suppressed and initial impacts use the heavy sparks.
        /// </summary>
        private bool m_Crashed;

        private bool m_EnableSFX;

        /// <summary>
        /// Seconds of flipped time not yet turned into damage. It is drained in steps of one second
        /// in OnUpdate.
        /// </summary>
        private float m_FlippedDamageTime;

        /// <summary>
        /// Starts at float.MaxValue and is set to zero by car collisions and while any power-up hit
        /// is active; otherwise it grows by the timestep each update.
        /// </summary>
        private float m_FullDamageTimer;

        private int m_FlipFlags;

        private int m_VisibilityFlags;

        private string m_Name;

        /// <summary>
        /// Cooldown for collision effects. CreateCollisionEffect does nothing while it is positive,
        /// and OnFrameUpdate counts it down.
        /// </summary>
        private float m_EffectTimer;

        /// <summary>
        /// Index of the raw contact that the next collision effect starts from. It moves forward
        /// one per effect and wraps back to zero, so repeated contacts spread their sparks over
        /// different points.
        /// </summary>
        private int m_LastCollisionContact;

        private RaycastCarComponent m_RaycastCarComponent;

        private TransformComponent m_TransformComponent;

        private CarSoundComponent m_CarSoundComponent;

        private HealthComponent m_HealthComponent;

        private List<ActorEffectInstance> m_ActiveCollisionEffects;

        /// <summary>
        /// Lateral grip multiplier, 1 when grip is normal. Power-ups and AI collisions reset it to
        /// a lower value that rises back to 1 over time, and OnUpdate passes it to the car each
        /// tick.
        /// </summary>
        private InterpolatorFloat m_AdjustedGripScale;

        /// <summary>
        /// Written only by OnSetController, which sets it to false. When it is true, EMP steering
        /// changes are skipped.
        /// </summary>
        private bool m_ControllerIsMultiplayer;

        /// <summary>
        /// One entry per PowerUpID value, so a PowerUpID cast to int is always a valid index.
        /// </summary>
        private HitByPowerUpInfo[] m_HitByPowerUp = new HitByPowerUpInfo[(int)PowerUpID.Count];

        /// <summary>
        /// Child actors found by name in OnSetVehicle. Either may be null, and UpdateVisibilty
        /// checks for that.
        /// </summary>
        private Actor m_Chassis;

        private Actor m_Bonnet;

        /// <summary>
        /// Visibility starts as chassis camera plus drawn, so the chassis is shown once
        /// UpdateVisibilty runs. The full-damage timer starts at its maximum, as if no recent hit
        /// had happened.
        /// </summary>
        public RaycastDriver(string name, bool isCop)
        {
            OnCollisionEnterDelegate = OnCollisionEnter;
            OnCollisionStayDelegate = OnCollisionStay;
            m_RaycastCarComponent = null;
            m_TransformComponent = null;
            m_FlippedTimer = 0f;
            m_IsCop = isCop;
            m_FlipFlags = 0;
            m_VisibilityFlags = (int)Visibility.VISIBILITY_RENDER_CHASSIS;
            m_Name = name;
            m_HealthComponent = null;
            m_FlippedDamageTime = 0f;
            m_FullDamageTimer = float.MaxValue;
            m_ActiveCollisionEffects = new List<ActorEffectInstance>();
            m_AdjustedGripScale = new InterpolatorFloat(1f);
            m_EffectTimer = 0f;
            m_ScreechTimer = 0f;
            m_DeathSparkState = 0;
            m_Crashed = false;
            m_EnableSFX = true;
            m_LastCollisionContact = 0;
            // Each driver gets its own power-up manager. Its usage rules are chosen once here from
            // the cop flag.
            PowerUpManager powerUpManager = new PowerUpManager();
            PowerUpUsageRules usageRules;
            if (isCop)
            {
                usageRules = new CopPowerUpUsageRules();
            }
            else
            {
                usageRules = new RacerPowerUpUsageRules();
            }
            for (int i = 0; i < (int)PowerUpID.Count; i++)
            {
                m_HitByPowerUp[i].m_WasHit = false;
                m_HitByPowerUp[i].m_Duration = 0f;
                m_HitByPowerUp[i].m_Timer = 0f;
                m_HitByPowerUp[i].m_Frequency = 0f;
                m_HitByPowerUp[i].m_Severity = 0f;
            }
            powerUpManager.SetUsageRules(usageRules);
            SetPowerUpManager(powerUpManager);
        }

        /// <summary>
        /// Returns true only after the car has been on track with no wheel grounded for at least
        /// the flipped threshold. A grounded wheel resets the timer, but being off track returns
        /// false and leaves the timer as it is. Example: with a 2 s threshold and 0.5 s steps, the
        /// fourth airborne step in a row returns true.
        /// </summary>
        public bool IsFlipped(Timestep timestep)
        {
            if (IsOnTrack())
            {
                if (!m_RaycastCarComponent.IsOneWheelGrounded())
                {
                    m_FlippedTimer += timestep.GetSeconds();
                    if (m_FlippedTimer >= Tweaks.GetTimeInAirToFlipped())
                    {
                        return true;
                    }
                    return false;
                }
                m_FlippedTimer = 0f;
            }
            return false;
        }

        /// <summary>
        /// False when no track position component has been set yet.
        /// </summary>
        public bool IsOnTrack()
        {
            if (GetTrackPositionComponent() != null)
            {
                return GetTrackPositionComponent().IsOnTrack();
            }
            return false;
        }

        /// <summary>
        /// Puts the car upright on the track at its current spline point. The basis uses the spline
        /// normal as X, up = normal × tangent as Y, and the negated tangent as Z. Up is computed
        /// before the backwards-path flip; negating both normal and tangent would leave that cross
        /// product unchanged anyway.
        /// </summary>
        public void resetOrientation()
        {
            TrackSplinePointInfo splinePointInfo = GetTrackPositionComponent().GetSplinePointInfo();
            Vector3 normal = splinePointInfo.GetNormal();
            Vector3 tangent = GetTrackPositionComponent().GetSplinePointInfo().GetTangent();
            Vector3 up = Vector3.cross(normal, tangent);
            if (Application.GetApplication().GetRaceLayer().GetRaceComponent().IsPathBackwards())
            {
                normal = -normal;
                tangent = -tangent;
            }
            // Z is set to -tangent because forward for these transforms is local -Z, the same axis
            // the overdrive check in OnCollisionEnter uses.
            Matrix3 orientation = new Matrix3(normal, up, -tangent);
            m_RigidBodyComponent.SetRotation(new Quat(orientation));
            Vector3 position = m_RigidBodyComponent.GetPosition();
            float height = 0f;
            // Snaps the height to the track surface under the car, then lifts the car by the
            // chassis rest height along the new up axis so the wheels do not start inside the
            // ground.
            m_TrackComponent.GetHeight(position, ref height);
            position.mY = height;
            position += up * m_RaycastCarComponent.GetChassisRestHeight();
            m_RigidBodyComponent.SetPosition(position);
            // Both velocities are zeroed so the car does not keep tumbling, and the flipped timer
            // is cleared so the reset does not fire again on the next tick.
            Vector3 velocity = new Vector3(0f, 0f, 0f);
            m_RigidBodyComponent.SetAngularVelocity(velocity);
            m_RigidBodyComponent.SetLinearVelocity(velocity);
            m_FlippedTimer = 0f;
        }

        /// <summary>
        /// Reads the transform component, while the setters below write to the rigid body, so a
        /// value set here may not show in the getters until physics updates the transform.
        /// </summary>
        public Vector3 GetCarPosition()
        {
            return m_TransformComponent.GetLocalPosition();
        }

        public Quat GetCarRotation()
        {
            return m_TransformComponent.GetLocalRotation();
        }

        public Vector3 GetCarVelocity()
        {
            return m_RigidBodyComponent.GetLinearVelocity();
        }

        public bool IsCop()
        {
            return m_IsCop;
        }

        public bool IsRacer()
        {
            return !m_IsCop;
        }

        public void SetCarVelocity(Vector3 velocity)
        {
            m_RigidBodyComponent.SetLinearVelocity(velocity);
        }

        public void SetCarAngularVelocity(Vector3 angularVelocity)
        {
            m_RigidBodyComponent.SetAngularVelocity(angularVelocity);
        }

        public void SetCarPosition(Vector3 position)
        {
            m_RigidBodyComponent.SetPosition(position);
        }

        public void SetCarRotation(Quat rotation)
        {
            m_RigidBodyComponent.SetRotation(rotation);
        }

        /// <summary>
        /// Splits the matrix into its translation and the rotation from its upper 3×3.
        /// </summary>
        public void SetCarTransform(Matrix4 transform)
        {
            SetCarPosition(transform.getTranslation());
            SetCarRotation(new Quat(transform.getUpper3x3()));
        }

        /// <summary>
        /// Keeps only the yaw of the direction, so the car ends up level and facing that way
        /// horizontally.
        /// </summary>
        public void SetCarToFaceDown(Vector3 direction)
        {
            float yawAngleFromVector = MathUtilities.GetYawAngleFromVector(direction);
            SetCarRotation(Quat.rotationY(yawAngleFromVector));
        }

        /// <summary>
        /// Sends the event to OnCollisionEnter or OnCollisionStay according to its type and returns
        /// the combined result of the dispatch.
        /// </summary>
        public virtual bool OnEvent(Event event_)
        {
            EventDispatch eventDispatch = new EventDispatch(event_);
            eventDispatch.Dispatch(this, OnCollisionEnterDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
            eventDispatch.Dispatch(this, OnCollisionStayDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionStay);
            return eventDispatch.GetResult();
        }

        /// <summary>
        /// Handles a new contact in stages: sound, a check for being rammed by an overdrive car,
        /// visual effects, velocity changes by what was hit, AI grip loss, and camera shake for the
        /// player. Every branch keys off the collision group of the other body.
        /// </summary>
        public bool OnCollisionEnter(Event event_)
        {
            CollisionInfo collisionInfo = (event_ as OnCollisionEnterEvent).GetCollisionInfo();
            RigidBodyComponent rigidBodyComponent = collisionInfo.GetRigidBodyComponent();
            RigidBodyComponent otherRigidBodyComponent = collisionInfo.GetOtherRigidBodyComponent();
            // Track collidable objects give a cone sound for the player only. Anything else plays
            // a collision sound scaled by the normal impact speed, with a different variant while
            // this car's own Overdrive is active.
            if (m_CarSoundComponent != null)
            {
                if ((otherRigidBodyComponent.GetCollisionGroup() & (short)CollisionGroup.collisionGroup.CollisionGroup_TrackCollidable) != 0)
                {
                    if (IsPlayer())
                    {
                        new Sound("effects/collisions/cone", default(bullet.btVector3), true);
                    }
                }
                else
                {
                    float collisionRelativeNormalVelocity = collisionInfo.GetCollisionRelativeNormalVelocity();
                    bool isActive = GetPowerUpManager().IsPowerUpActive(PowerUpID.Overdrive);
                    m_CarSoundComponent.PlayCollisionSound(collisionRelativeNormalVelocity, isActive);
                }
            }
            // Any car-on-car contact restarts the full damage timer. Then, unless this car is
            // already suffering an Overdrive hit, the code looks for the driver that owns the
            // other body and checks whether it has Overdrive active.
            if (otherRigidBodyComponent.GetCollisionGroup() == (short)CollisionGroup.collisionGroup.CollisionGroup_Car)
            {
                m_FullDamageTimer = 0f;
                if (!m_HitByPowerUp[(int)PowerUpID.Overdrive].m_WasHit)
                {
                    List<Driver> drivers = Application.GetApplication().GetRaceLayer().GetRaceComponent()
                        .GetDrivers();
                    foreach (Driver driver in drivers)
                    {
                        RaycastDriver raycastDriver = driver as RaycastDriver;
                        if (raycastDriver != null && raycastDriver.GetRigidBodyComponent() == otherRigidBodyComponent && raycastDriver.GetPowerUpManager().IsPowerUpActive(PowerUpID.Overdrive))
                        {
                            // The other car's forward is its local -Z axis. The dot product with
                            // the unit direction toward this car is the cosine of the angle off
                            // its nose, so with a threshold of 0.7 only hits within about 45° of
                            // straight ahead count.
                            Vector3 otherForward = otherRigidBodyComponent.GetTransform().getUpper3x3() * new Vector3(0f, 0f, -1f);
                            Vector3 toThisCar = Vector3.normalize(rigidBodyComponent.GetPosition() - otherRigidBodyComponent.GetPosition());
                            if (Vector3.dot(otherForward, toThisCar) >= Tweaks.GetOverdriveImpactFOV())
                            {
                                OnHitByPowerUp(PowerUpID.Overdrive);
                            }
                        }
                    }
                }
            }
            // Car and traffic contacts take the car-impact effect path. Every other group takes
            // the general wall and ground path.
            CreateCollisionEffect(collisionInfo, (collisionInfo.GetOtherRigidBodyComponent().GetCollisionGroup() & (short)(CollisionGroup.collisionGroup.CollisionGroup_Car | CollisionGroup.collisionGroup.CollisionGroup_Traffic)) != 0);
            if (collisionInfo.GetOtherRigidBodyComponent().GetCollisionGroup() == (short)CollisionGroup.collisionGroup.CollisionGroup_Traffic)
            {
                // Traffic collisions take speed away along the current direction of travel. The
                // loss grows with speed between the min and max loss speeds. For example, with
                // speeds 10–30, losses 2–6 and a current speed of 20, t = 0.5 and the car loses 4,
                // leaving 16.
                Vector3 linearVelocity = collisionInfo.GetRigidBodyComponent().GetLinearVelocity();
                float speed = Vector3.length(linearVelocity);
                if (speed > Tweaks.GetTrafficCollisionMinEnergyLossSpeed())
                {
                    float trafficCollisionMinEnergyLossSpeed = Tweaks.GetTrafficCollisionMinEnergyLossSpeed();
                    float trafficCollisionMaxEnergyLossSpeed = Tweaks.GetTrafficCollisionMaxEnergyLossSpeed();
                    Vector3 velocityDirection = linearVelocity / speed;
                    float t = math.clamp((speed - trafficCollisionMinEnergyLossSpeed) / (trafficCollisionMaxEnergyLossSpeed - trafficCollisionMinEnergyLossSpeed), 0f, 1f);
                    speed -= MathUtilities.Lerp(t, Tweaks.GetTrafficCollisionMinEnergyLoss(), Tweaks.GetTrafficCollisionMaxEnergyLoss());
                    // Stops a large loss from turning into reverse velocity.
                    if (speed < 0f)
                    {
                        speed = 0f;
                    }
                    collisionInfo.GetRigidBodyComponent().SetLinearVelocity(speed * velocityDirection);
                }
            }
            else if (collisionInfo.GetOtherRigidBodyComponent().GetCollisionGroup() == (short)CollisionGroup.collisionGroup.CollisionGroup_TrackWall)
            {
                // Removes the part of the velocity that points along the wall normal, so the car
                // slides along the wall without bouncing. Example: v = (10,0,5) and n = (0,0,-1)
                // give a normal speed of -5 and a sliding velocity of (10,0,0).
                Vector3 linearVelocity = collisionInfo.GetRigidBodyComponent().GetLinearVelocity();
                Vector3 normal = collisionInfo.GetNormal();
                float normalSpeed = Vector3.dot(normal, linearVelocity);
                Vector3 slidingVelocity = linearVelocity - 1f * normalSpeed * normal;
                collisionInfo.GetRigidBodyComponent().SetLinearVelocity(slidingVelocity);
            }
            else if (collisionInfo.GetOtherRigidBodyComponent().GetCollisionGroup() == (short)CollisionGroup.collisionGroup.CollisionGroup_TrackCollidable && IsPlayer())
            {
                // The event fires only for an object not yet marked as hit, so each piece of
                // scenery is reported at most once per hit state.
                TrackCollidableComponent trackCollidable = collisionInfo.GetOtherRigidBodyComponent().GetActorUnsafe().GetComponent<TrackCollidableComponent>(TrackCollidableComponent.Type());
                if (trackCollidable != null && !trackCollidable.HasBeenHit())
                {
                    PostEvent(new DriverDestroyedScenery());
                }
            }
            // A non-cop AI car that is bumped by the player loses lateral grip, which then rises
            // back to 1 linearly over the tweak time. This is skipped while Oil Slick or Overdrive
            // hits already control its grip.
            if (Application.GetApplication().GetRaceLayer() != null && !IsPlayer() && collisionInfo.GetOtherRigidBodyComponent().GetCollisionGroup() == (short)CollisionGroup.collisionGroup.CollisionGroup_Car && !m_HitByPowerUp[(int)PowerUpID.OilSlick].m_WasHit && !m_HitByPowerUp[(int)PowerUpID.Overdrive].m_WasHit)
            {
                RaycastCarComponent otherCar = collisionInfo.GetOtherRigidBodyComponent().GetActorUnsafe().GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
                if (!IsCop() && otherCar != null && otherCar.GetDriver() != null && otherCar.GetDriver().IsPlayer())
                {
                    m_AdjustedGripScale.Reset(Tweaks.GetAICollisionGripLossScale(), 1f, (int)(Tweaks.GetAICollisionGripLossTime() * 1000f), InterpolationType.INTERP_Linear);
                }
            }
            // Camera shake is only for the player's own car.
            if (Application.GetApplication().GetRaceLayer() != null && IsPlayer())
            {
                StartCameraShakeEffect(collisionInfo);
            }
            return true;
        }

        /// <summary>
        /// Ongoing contact only produces the throttled non-initial effects. It does not change
        /// velocity or trigger power-up logic.
        /// </summary>
        public bool OnCollisionStay(Event event_)
        {
            CollisionInfo collisionInfo = (event_ as OnCollisionStayEvent).GetCollisionInfo();
            CreateCollisionEffect(collisionInfo, initialCarImpact: false);
            return true;
        }

        public RaycastCarComponent GetRaycastCarComponent()
        {
            return m_RaycastCarComponent;
        }

        /// <summary>
        /// Needs a track position component. Unlike IsOnTrack, this does not check for null.
        /// </summary>
        public TrackPieceComponent GetTrackPieceComponent()
        {
            return GetTrackPositionComponent().GetTrackPieceComponent();
        }

        public TransformComponent GetTransformComponent()
        {
            return m_TransformComponent;
        }

        public void SetHealthComponent(HealthComponent healthComponent)
        {
            m_HealthComponent = healthComponent;
        }

        public HealthComponent GetHealthComponent()
        {
            return m_HealthComponent;
        }

        public void SetSounds(CarSoundComponent sounds)
        {
            m_CarSoundComponent = sounds;
        }

        public CarSoundComponent GetSounds()
        {
            return m_CarSoundComponent;
        }

        public string GetName()
        {
            return m_Name;
        }

        public void InitDebug(string debugName, RaycastDriver self)
        {
        }

        /// <summary>
        /// Clears both camera bits, so neither chassis nor bonnet is shown. The drawn bit is left
        /// as it was.
        /// </summary>
        public void SetVisibilityNone()
        {
            m_VisibilityFlags &= ~(int)(Visibility.VISIBILITY_CAMERA_CHASSIS | Visibility.VISIBILITY_CAMERA_BONNET);
            UpdateVisibilty();
        }

        /// <summary>
        /// Chassis and bonnet camera bits are exclusive: setting one clears the other before
        /// visibility is reapplied.
        /// </summary>
        public void SetVisibilityChassis()
        {
            m_VisibilityFlags |= (int)Visibility.VISIBILITY_CAMERA_CHASSIS;
            m_VisibilityFlags &= ~(int)Visibility.VISIBILITY_CAMERA_BONNET;
            UpdateVisibilty();
        }

        public void SetVisibilityBonnet()
        {
            m_VisibilityFlags |= (int)Visibility.VISIBILITY_CAMERA_BONNET;
            m_VisibilityFlags &= ~(int)Visibility.VISIBILITY_CAMERA_CHASSIS;
            UpdateVisibilty();
        }

        /// <summary>
        /// Returns the rotation that turns the input direction onto the target, about their common
        /// perpendicular and by the angle between them.
        /// </summary>
        private static Quat AlignToVector(Vector3 input, Vector3 target)
        {
            float angle = math.angleBetween(input, target);
            return Quat.rotation(angle, Vector3.cross(input, target));
        }

        /// <summary>
        /// Spawns the crash effects. Sparks and smoke face along the car rotated a quarter turn
        /// about X, and five secondary spark emitters are scattered at random world offsets of up
        /// to ±1.5, ±0.6 and ±1.9 on X, Y and Z. It then arms four more delayed bursts for
        /// OnFrameUpdate, after an initial 0.3 s delay.
        /// </summary>
        public void SpawnDeathSparks()
        {
            Matrix4 worldTransform = m_VehicleActor.GetTransformComponent().GetWorldTransform();
            Matrix4 inverseWorldTransform = Matrix4.inverse(worldTransform);
            EffectInstance effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/deathsparks.bin", true);
            Quat effectRotation = GetCarRotation() * Quat.rotation((float)Math.PI / 2f, new Vector3(1f, 0f, 0f));
            Matrix4 effectTransform = new Matrix4(effectRotation, worldTransform.getTranslation());
            // Each effect transform is built in world space and then multiplied by the inverse of
            // the car's world transform, so that, once attached to the car's transform, the effect
            // sits at the intended world spot and then moves with the car.
            effectTransform = inverseWorldTransform * effectTransform;
            effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
            effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/deathsmoke.bin", true);
            effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
            // Setting m_Crashed here also changes how CreateCollisionEffect chooses effects until
            // Reset runs.
            m_DeathSparkState = 4;
            m_DeathSparkTimer = 0.3f;
            m_Crashed = true;
            for (int i = 0; i < 5; i++)
            {
                EffectInstance sparkEffect = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/deathsparks2.bin", true);
                Vector3 translation = worldTransform.getTranslation();
                translation.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 3f;
                translation.mY += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 1.2f;
                translation.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 3.8f;
                Quat emitterRotation = GetCarRotation() * Quat.rotation((float)Math.PI / 2f, new Vector3(1f, 0f, 0f));
                Matrix4 sparkTransform = new Matrix4(new Quat(0f, 0f, 0f, 1f), translation);
                // The emitter is oriented separately from the instance, whose own rotation is the
                // identity. The sparks therefore follow the car's rotation while the positions
                // stay on world-axis offsets.
                sparkEffect.GetParticleEffect().GetEmitter(0).SetTransformTo(new Matrix4(emitterRotation, new Vector3(0f, 0f, 0f)));
                sparkTransform = inverseWorldTransform * sparkTransform;
                sparkEffect.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), sparkTransform);
            }
            effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/deathsparks3.bin", true);
            Vector3 carPosition = worldTransform.getTranslation();
            effectTransform = new Matrix4(new Quat(0f, 0f, 0f, 1f), carPosition);
            effectTransform = inverseWorldTransform * effectTransform;
            effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
            effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/deathsparks4.bin", true);
            effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
        }

        /// <summary>
        /// Returns the driver to a normal state: rigid body reset, car enabled and drawn,
        /// death-spark and crash state cleared, full lateral grip, EMP engine state off, and every
        /// power-up hit record zeroed.
        /// </summary>
        public void Reset()
        {
            m_RigidBodyComponent.OnActorReset();
            m_EffectTimer = 0f;
            GetVehicleActor().SetEnabled(enabled: true);
            SetVisibility(visible: true);
            m_DeathSparkState = 0;
            m_Crashed = false;
            m_EnableSFX = true;
            m_AdjustedGripScale.SetConstantValue(1f);
            m_RaycastCarComponent.GetEngineComponent().SetEMPActive(false);
            for (int i = 0; i < (int)PowerUpID.Count; i++)
            {
                m_HitByPowerUp[i].m_WasHit = false;
                m_HitByPowerUp[i].m_Duration = 0f;
                m_HitByPowerUp[i].m_Timer = 0f;
                m_HitByPowerUp[i].m_Frequency = 0f;
                m_HitByPowerUp[i].m_Severity = 0f;
            }
        }

        /// <summary>
        /// True when the single allow-damage bit is set.
        /// </summary>
        public bool GetDamageOnFlip()
        {
            return (m_FlipFlags & (int)Flip.FLIP_DAMAGE_MASK) == (int)Flip.FLIP_DAMAGE_MASK;
        }

        /// <summary>
        /// True only when both the allow-reset and enable-reset bits are set. Either bit alone is
        /// not enough.
        /// </summary>
        public bool GetResetOnFlip()
        {
            return (m_FlipFlags & (int)Flip.FLIP_RESET_MASK) == (int)Flip.FLIP_RESET_MASK;
        }

        /// <summary>
        /// Replaces every flag, whereas Enable and Disable change only the bits passed in.
        /// </summary>
        public void SetFlipFlags(int flipFlags)
        {
            m_FlipFlags = flipFlags;
        }

        public void EnableFlipFlags(int flipFlags)
        {
            m_FlipFlags |= flipFlags;
        }

        public void DisableFlipFlags(int flipFlags)
        {
            m_FlipFlags &= ~flipFlags;
        }

        public override float GetSpeed()
        {
            _ = m_RaycastCarComponent;
            return m_RaycastCarComponent.GetSpeed();
        }

        /// <summary>
        /// Speed divided by the global car speed scale tweak, giving the speed in scaled units.
        /// </summary>
        public override float GetScaledSpeed()
        {
            _ = m_RaycastCarComponent;
            return m_RaycastCarComponent.GetSpeed() / Tweaks.GetCarSpeedScale();
        }

        public override bool IsEnabled()
        {
            return GetVehicleActor().IsEnabled();
        }

        /// <summary>
        /// A disabled car is also moved to the no-collision layer so other bodies pass through it.
        /// Enabling always restores the car collision group, whatever group the car had before.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            GetVehicleActor().SetEnabled(enabled);
            if (enabled)
            {
                GetRigidBodyComponent().SetCollisionGroup((short)CollisionGroup.collisionGroup.CollisionGroup_Car);
            }
            else
            {
                GetRigidBodyComponent().SetCollisionGroup((short)CollisionMaskConstants.CollisionLayer.CollisionLayer_NoCollision);
            }
        }

        public float GetFullDamageTimer()
        {
            return m_FullDamageTimer;
        }

        public void ResetFullDamageTimer()
        {
            m_FullDamageTimer = 0f;
        }

        public void SetCarMeshLayer(int layer)
        {
            // Sets the layer on the first appearance of each chassis sub-mesh and of the four
            // wheel meshes, found by their paths under the vehicle actor.
            CarLoader.GetMesh(m_VehicleActor, "Chassis/MESH_metal/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/MESH_badging/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/MESH_lights/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/MESH_plastic/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/MESH_windows/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/FrontAxle/Locator_wheel_front_left/MESH_wheel_custom_28/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/FrontAxle/Locator_wheel_front_right/MESH_wheel_custom_28/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/RearAxle/Locator_wheel_rear_left/MESH_wheel_custom_28/mesh").GetAppearance(0).SetLayer(layer);
            CarLoader.GetMesh(m_VehicleActor, "Chassis/RearAxle/Locator_wheel_rear_right/MESH_wheel_custom_28/mesh").GetAppearance(0).SetLayer(layer);
        }

        /// <summary>
        /// Starts the hit record for the power-up: marks it hit, restarts its timer and picks a
        /// random skew side. Then it applies the immediate effect for the type.
        /// UpdateRuinedHandling drives the effect over time and ends it when m_Timer passes
        /// m_Duration.
        /// </summary>
        public override void OnHitByPowerUp(PowerUpID powerUpID)
        {
            base.OnHitByPowerUp(powerUpID);
            m_HitByPowerUp[(int)powerUpID].m_WasHit = true;
            m_HitByPowerUp[(int)powerUpID].m_Timer = 0f;
            // A new Random is created on each call to choose the left or right skew with equal
            // odds.
            Random random = new Random();
            m_HitByPowerUp[(int)powerUpID].m_SkewHandlingLeft = (random.NextDouble() < 0.5);
            // A spike strip hit sets the duration and severity (player and AI read different
            // tweaks), may apply damage if enough time has passed since the last health change,
            // drops lateral grip to a fixed scale, and adds a yaw kick.
            if (powerUpID == PowerUpID.SpikeStrip)
            {
                GetSounds().StartSpikeStripHitSound();
                m_HitByPowerUp[(int)powerUpID].m_Duration = ((!IsPlayer()) ? Tweaks.GetSpikeStripEffectDuration() : Tweaks.GetSpikeStripPlayerEffectDuration());
                m_HitByPowerUp[(int)powerUpID].m_Severity = ((!IsPlayer()) ? Tweaks.GetSpikeStripEffectSeverity() : Tweaks.GetSpikeStripPlayerEffectSeverity());
                if (GetHealthComponent() != null && GetHealthComponent().GetTimeSinceLatestChange() > Tweaks.GetSpikeStripDamageInterval())
                {
                    float damage = (!IsPlayer()) ? Tweaks.GetSpikeStripDamageAmount() : Tweaks.GetSpikeStripAIDamageAmount();
                    GetHealthComponent().ApplyDamage(damage, true);
                }
                // A constant value is used rather than an interpolated one, so grip stays low
                // until UpdateRuinedHandling starts the recovery halfway through the effect.
                m_AdjustedGripScale.SetConstantValue(Tweaks.GetSpikeStripGripLossScale());
                Vector3 angularVelocity = m_RaycastCarComponent.GetRigidBodyComponent().GetAngularVelocity();
                // The yaw kick grows with speed up to the scale speed. Example: severity 2, speed
                // 15 and scale speed 30 give t = 0.5, so ±1 is added to the yaw angular velocity.
                float t = math.clamp(m_RaycastCarComponent.GetSpeed() / Tweaks.GetSpikeStripAngularVelocitySpeedScale(), 0f, 1f);
                if (m_HitByPowerUp[(int)powerUpID].m_SkewHandlingLeft)
                {
                    angularVelocity.mY -= m_HitByPowerUp[(int)powerUpID].m_Severity * t;
                }
                else
                {
                    angularVelocity.mY += m_HitByPowerUp[(int)powerUpID].m_Severity * t;
                }
                m_RaycastCarComponent.GetRigidBodyComponent().SetAngularVelocity(angularVelocity);
            }
            else if (powerUpID == PowerUpID.EMP)
            {
                GetSounds().StartEMPHitSound();
                GetSounds().PlayVOCareer("emp/started", CarSoundComponent.VOPriority.Critical);
                GetPowerUpManager().DisablePowerUps(Tweaks.GetEMPDisableTime());
                m_HitByPowerUp[(int)powerUpID].m_Duration = Tweaks.GetEMPEffectDuration();
                m_HitByPowerUp[(int)powerUpID].m_Severity = Tweaks.GetEMPEffectSeverity();
                m_HitByPowerUp[(int)powerUpID].m_Frequency = Tweaks.GetEMPEffectFrequency();
                GetRaycastCarComponent().GetEngineComponent().SetEMPActive(true);
            }
            else if (powerUpID == PowerUpID.OilSlick)
            {
                m_HitByPowerUp[(int)powerUpID].m_Duration = Tweaks.GetOilSlickEffectDuration();
                // Grip starts at the oil-slick scale and rises linearly back to 1 over the whole
                // effect duration, given in milliseconds.
                m_AdjustedGripScale.Reset(Tweaks.GetOilSlickGripLossScale(), 1f, (int)(Tweaks.GetOilSlickEffectDuration() * 1000f), InterpolationType.INTERP_Linear);
            }
            else if (powerUpID == PowerUpID.Jammer)
            {
                // The Jammer hit lasts for the delay plus the disable time, because the actual
                // lockout starts only once the delay has passed in UpdateRuinedHandling.
                m_HitByPowerUp[(int)powerUpID].m_Duration = Tweaks.GetJammerDisableTime() + Tweaks.GetJammerDisableDelayTime();
                GetSounds().StartJammerSound();
                GetSounds().PlayVOCareer("jammer/lockon", CarSoundComponent.VOPriority.Critical);
                // Being jammed cancels this driver's own active EMP and reports it as a failure.
                PowerUpState powerUpState = GetPowerUpManager().GetPowerUpState(PowerUpID.EMP);
                if (powerUpState != null && powerUpState.IsActive())
                {
                    powerUpState.Cancel();
                    OnPowerUpFailure(PowerUpID.EMP);
                }
            }
            else if (powerUpID == PowerUpID.Overdrive)
            {
                m_HitByPowerUp[(int)powerUpID].m_Duration = Tweaks.GetOverdriveVictimSteeringDuration();
            }
        }

        /// <summary>
        /// Ends an active hit early and undoes its Jammer or EMP sound and engine state. Other
        /// types just have the flag cleared. A cancelled Nitro is also deactivated in this driver's
        /// own manager, whether or not it was marked as hit.
        /// </summary>
        public override void OnCancelPowerUp(PowerUpID powerUpID)
        {
            base.OnCancelPowerUp(powerUpID);
            if (m_HitByPowerUp[(int)powerUpID].m_WasHit)
            {
                m_HitByPowerUp[(int)powerUpID].m_WasHit = false;
                if (powerUpID == PowerUpID.Jammer)
                {
                    GetSounds().StopJammerSound();
                    PostEvent(new StoppedBeingPowerUpTargetEvent(powerUpID, IsPlayer()));
                }
                else if (powerUpID == PowerUpID.EMP)
                {
                    GetSounds().StopEMPHitSound();
                    GetRaycastCarComponent().GetEngineComponent().SetEMPActive(false);
                }
            }
            if (powerUpID == PowerUpID.Nitro)
            {
                GetPowerUpManager().DeactivatePowerUp(powerUpID);
            }
        }

        /// <summary>
        /// Only EMP gives a warning when targeted: a lock-on sound and voice line, before any hit.
        /// </summary>
        public override void OnBecameTargetForPowerUp(PowerUpID powerUpID)
        {
            base.OnBecameTargetForPowerUp(powerUpID);
            if (powerUpID == PowerUpID.EMP)
            {
                GetSounds().StartEMPLockOnSound();
                GetSounds().PlayVOCareer("emp/lockon", CarSoundComponent.VOPriority.Critical);
            }
        }

        public override bool IsAffectedByPowerUp(PowerUpID powerUpID)
        {
            return m_HitByPowerUp[(int)powerUpID].m_WasHit;
        }

        public void SetEnableSFX(bool value)
        {
            m_EnableSFX = value;
        }

        public bool GetEnableSFX()
        {
            return m_EnableSFX;
        }

        /// <summary>
        /// Changes only the drawn bit. Visibility and the nitro effect are updated only when that
        /// bit actually changes, so calling this again with the same value does nothing.
        /// </summary>
        public override void SetVisibility(bool visible)
        {
            int visibilityFlags = m_VisibilityFlags & ~(int)Visibility.VISIBILITY_CAR_DRAWN | (visible ? (int)Visibility.VISIBILITY_CAR_DRAWN : 0);
            if (m_VisibilityFlags != visibilityFlags)
            {
                m_VisibilityFlags = visibilityFlags;
                UpdateVisibilty();
                GetRaycastCarComponent().GetEngineComponent().EnableNitroEffect(visible);
            }
        }

        /// <summary>
        /// Fixed-step update, skipped while the vehicle actor is disabled. Power-up handling runs
        /// before the car update so its steering overrides are in the input when the car simulates,
        /// and the lateral clamp runs after the track position has been refreshed from the new
        /// transform.
        /// </summary>
        protected override void OnUpdate(Timestep timestep)
        {
            if (IsEnabled())
            {
                UpdateRuinedHandling(timestep);
                m_RaycastCarComponent.Update(timestep);
                GetTrackPositionComponent().UpdateFromTransformComponent();
                // Static or kinematic bodies are not clamped, so code that moves them directly is
                // not overridden.
                if (!m_RigidBodyComponent.IsStaticOrKinematic())
                {
                    ClampLateralPositionToTrack();
                }
                // An active power-up hit holds the full damage timer at zero; otherwise it counts
                // time since the last reset.
                m_FullDamageTimer += timestep.GetSeconds();
                for (int i = 0; i < (int)PowerUpID.Count; i++)
                {
                    if (m_HitByPowerUp[i].m_WasHit)
                    {
                        m_FullDamageTimer = 0f;
                    }
                }
                // Flipped time turns into damage once per whole second: each second drained
                // applies the per-second percentage of max health. Example: 2.5 s of flipped time
                // gives two hits and leaves 0.5 s. Leaving the flipped state drops the remainder.
                if (IsFlipped(timestep))
                {
                    m_FlippedDamageTime += timestep.GetSeconds();
                    // With reset on flip enabled, the car is set upright on the first flipped
                    // tick, which also zeroes m_FlippedTimer, so the damage time rarely builds up
                    // alongside it.
                    if (GetResetOnFlip())
                    {
                        resetOrientation();
                    }
                    if (GetDamageOnFlip() && m_HealthComponent != null && m_FlippedDamageTime >= 1f)
                    {
                        m_HealthComponent.ApplyDamage(Tweaks.GetFlippedDamagePercentPerSecond() * m_HealthComponent.GetMaxHealth(), true);
                        m_FlippedDamageTime -= 1f;
                    }
                }
                else
                {
                    m_FlippedDamageTime = 0f;
                }
                foreach (ActorEffectInstance item in m_ActiveCollisionEffects)
                {
                    EffectInstance effect = item.effect;
                    if (effect != null && !effect.IsActive())
                    {
                        m_ActiveCollisionEffects.Remove(item);
                    }
                }
                // The interpolator is advanced before it is read, so grip recovers by one step
                // each tick.
                m_AdjustedGripScale.OnUpdate(timestep);
                m_RaycastCarComponent.SetUsableLateralGripScale(m_AdjustedGripScale.GetValue());
                // Longitudinal grip is reduced only during an oil slick hit, and never below half.
                // Otherwise it is held at 1.
                if (m_HitByPowerUp[(int)PowerUpID.OilSlick].m_WasHit)
                {
                    m_RaycastCarComponent.SetUsableLongitudinalGripScale(Math.Max(m_AdjustedGripScale.GetValue(), 0.5f));
                }
                else
                {
                    m_RaycastCarComponent.SetUsableLongitudinalGripScale(1f);
                }
            }
        }

        /// <summary>
        /// Per-frame work: car sound, effect and scrape cooldowns, and the delayed death spark
        /// bursts.
        /// </summary>
        protected override void OnFrameUpdate(Timestep timestep)
        {
            if (m_CarSoundComponent != null)
            {
                m_CarSoundComponent.FrameUpdate(timestep);
            }
            m_EffectTimer -= timestep.GetSeconds();
            m_ScreechTimer -= timestep.GetSeconds();
            if (m_DeathSparkState > 0)
            {
                m_DeathSparkTimer -= timestep.GetSeconds();
                // Each time the timer runs out, one more spark burst appears near the car centre,
                // the next delay is set at random between 0 and 0.1 s, and the counter drops.
                // After the four bursts armed by SpawnDeathSparks, this stops.
                if (m_DeathSparkTimer < 0f)
                {
                    Matrix4 worldTransform = m_VehicleActor.GetTransformComponent().GetWorldTransform();
                    Matrix4 inverseWorldTransform = Matrix4.inverse(worldTransform);
                    EffectInstance effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/deathsparks3.bin", true);
                    Vector3 translation = worldTransform.getTranslation();
                    translation.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.8f;
                    translation.mY += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                    translation.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 1.3f;
                    Quat effectRotation = GetCarRotation() * Quat.rotation((float)Math.PI / 2f, new Vector3(1f, 0f, 0f));
                    Matrix4 effectTransform = new Matrix4(effectRotation, translation);
                    effectTransform = inverseWorldTransform * effectTransform;
                    effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                    m_DeathSparkTimer = (float)Application.GetRandomFast().NextDouble() * 0.1f;
                    m_DeathSparkState--;
                }
            }
        }

        protected override void OnUpdateSounds(Timestep timestep)
        {
            if (m_CarSoundComponent != null)
            {
                m_CarSoundComponent.Update(timestep);
            }
        }

        protected override void OnSetController()
        {
            m_ControllerIsMultiplayer = false;
        }

        /// <summary>
        /// Binds the track to the position component and the ground collider. It then reserves two
        /// instances of each impact effect so CreateCollisionEffect can draw from them. The spark
        /// variants reserved depend on the device tier, in the same way CreateCollisionEffect picks
        /// between them.
        /// </summary>
        protected override void OnSetTrackComponent()
        {
            if (GetTrackPositionComponent() != null)
            {
                GetTrackPositionComponent().SetTrackComponent(m_TrackComponent);
            }
            m_RaycastCarComponent.SetGroundCollider(m_TrackComponent.GetGroundColliderComponent());
            m_TrackComponent.GetScene().GetEffectsManager().AllocateEffect("/published/particles/impact_sparks_nfs_hp.bin", 2u);
            if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
            {
                m_TrackComponent.GetScene().GetEffectsManager().AllocateEffect("/published/particles/impact_sparks_low.bin", 2u);
            }
            else
            {
                m_TrackComponent.GetScene().GetEffectsManager().AllocateEffect("/published/particles/impact_sparks_low2_hightier.bin", 2u);
                m_TrackComponent.GetScene().GetEffectsManager().AllocateEffect("/published/particles/impact_sparks_low_hightier.bin", 2u);
            }
            m_TrackComponent.GetScene().GetEffectsManager().AllocateEffect("/published/particles/impact_sparks_high.bin", 2u);
            m_TrackComponent.GetScene().GetEffectsManager().AllocateEffect("/published/particles/impact_smoke.bin", 2u);
            m_TrackComponent.GetScene().GetEffectsManager().AllocateEffect("/published/particles/impact_sparks_heavy.bin", 2u);
        }

        /// <summary>
        /// Caches the components that the update and collision code use without null checks, and
        /// registers for events so collisions reach OnEvent. Chassis and Bonnet are looked up by
        /// child name and may be absent.
        /// </summary>
        protected override void OnSetVehicle()
        {
            m_RaycastCarComponent = m_VehicleActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            m_TransformComponent = m_VehicleActor.GetComponent<TransformComponent>(TransformComponent.Type());
            SetTrackPositionComponent(m_VehicleActor.GetComponent<TrackPositionComponent>(TrackPositionComponent.Type()));
            m_VehicleActor.GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);
            m_Chassis = GetVehicleActor().FindChild("Chassis");
            _ = m_Chassis;
            m_Bonnet = GetVehicleActor().FindChild("Bonnet");
            _ = m_Bonnet;
        }

        /// <summary>
        /// Moves the contact point onto a sphere of radius 0.85 around the car centre, along the
        /// centre-to-contact direction. A contact 2 units ahead of the centre becomes one 0.85
        /// ahead, which keeps effects close to the body whatever the contact geometry.
        /// </summary>
        private static Vector3 FudgeContact(Vector3 point, Matrix4 centre)
        {
            Vector3 v = point - centre.getTranslation();
            v *= 0.85f / Vector3.length(v);
            return centre.getTranslation() + v;
        }

        /// <summary>
        /// Spawns particle effects for a contact. It is skipped under reduced physics, with SFX
        /// disabled, when the car is not drawn, or while the cooldown is running. Each call
        /// restarts the cooldown, limits the effects to a budget that depends on tier, and starts
        /// from a contact index that moves forward on every call.
        /// </summary>
        private void CreateCollisionEffect(CollisionInfo info, bool initialCarImpact)
        {
            if (Application.GetApplication().UseReducedPhysics() || !GetEnableSFX() || (m_VisibilityFlags & (int)Visibility.VISIBILITY_CAR_DRAWN) == 0 || m_EffectTimer > 0f)
            {
                return;
            }
            EffectInstance effectInstance = null;
            if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
            {
                // Low tier waits 0.5–0.65 s between effects; higher tiers wait 0.1–0.25 s.
                m_EffectTimer = (float)Application.GetRandomFast().NextDouble() * 0.15f + 0.5f;
            }
            else
            {
                m_EffectTimer = (float)Application.GetRandomFast().NextDouble() * 0.15f + 0.1f;
            }
            // Wraps the start index when the new contact set has fewer points than the last index
            // used.
            if (m_LastCollisionContact >= info.GetRawContactCount())
            {
                m_LastCollisionContact = 0;
            }
            // Per-call budget of contact effects: 1 on low tier, 3 on very high tier, 2 otherwise.
            // It is counted down in the contact loops.
            int effectsLeft = 2;
            if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
            {
                effectsLeft = 1;
            }
            else if (Application.GetApplication().GetTier() == Application.Tier.TIER_VERYHIGH)
            {
                effectsLeft = 3;
            }
            Matrix4 worldTransform = m_VehicleActor.GetTransformComponent().GetWorldTransform();
            Matrix4 inverseWorldTransform = Matrix4.inverse(worldTransform);
            // Car or traffic contact. Ongoing contact adds smoke at the collision point, and an
            // initial impact on tiers above low adds one burst of oriented sparks on the first
            // contact handled.
            if ((info.GetOtherRigidBodyComponent().GetCollisionGroup() & (short)(CollisionGroup.collisionGroup.CollisionGroup_Car | CollisionGroup.collisionGroup.CollisionGroup_Traffic)) != 0)
            {
                bool spawnImpactSparks = initialCarImpact && Application.GetApplication().GetTier() != Application.Tier.TIER_LOW;
                if (!initialCarImpact)
                {
                    effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_smoke.bin");
                    Matrix4 effectTransform = new Matrix4(new Quat(0f, 0f, 0f, 1f), info.GetWorldPosition());
                    effectTransform = inverseWorldTransform * effectTransform;
                    effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                }
                for (int i = m_LastCollisionContact; i < info.GetRawContactCount(); i++)
                {
                    // Post-decrement: the budget is checked before it is reduced, so a budget of 2
                    // lets exactly two contacts through.
                    if (effectsLeft-- <= 0)
                    {
                        break;
                    }
                    bool spawnContactSparks = initialCarImpact;
                    Vector3 contact = info.GetRawContacts()[i] - worldTransform.getTranslation();
                    // Scrape sparks are used only when the car is moving faster than 1, the
                    // contact is at most 0.2 above the car centre, and the contact normal is
                    // mostly sideways to the car's forward direction (|dot| < 0.3). Track
                    // collidable contacts never get them.
                    if (!(GetSpeed() > 1f && contact.mY <= 0.2f) || Math.Abs(Vector3.dot(info.GetRawNormals()[i], RaycastCarComponent.GetForwardDirection(worldTransform))) >= 0.3f)
                    {
                        spawnContactSparks = initialCarImpact;
                    }
                    else
                    {
                        bool hitTrackCollidable = (info.GetOtherRigidBodyComponent().GetCollisionGroup() & (short)CollisionGroup.collisionGroup.CollisionGroup_TrackCollidable) != 0;
                        if (!hitTrackCollidable)
                        {
                            if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
                            {
                                effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_low.bin", true);
                            }
                            else
                            {
                                effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_low_hightier.bin", true);
                            }
                            contact = FudgeContact(info.GetRawContacts()[i], worldTransform);
                            contact.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.1f;
                            contact.mY += (float)Application.GetRandomFast().NextDouble() * 0.2f;
                            contact.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.1f;
                            // The scrape emitter's down axis is turned onto the car's velocity so
                            // the sparks trail along the direction of travel.
                            Quat emitterRotation = AlignToVector(new Vector3(0f, -1f, 0f), GetCarVelocity());
                            Matrix4 effectTransform = new Matrix4(new Quat(0f, 0f, 0f, 1f), contact);
                            effectInstance.GetParticleEffect().GetEmitter(0).SetTransformTo(new Matrix4(emitterRotation, new Vector3(0f, 0f, 0f)));
                            effectTransform = inverseWorldTransform * effectTransform;
                            effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                            // The scrape sound plays only for the player, on an initial impact or
                            // once the 0.8–1.3 s screech cooldown has run out, and only when the
                            // normal is nearly perpendicular to the velocity.
                            if ((initialCarImpact || m_ScreechTimer < 0f) && IsPlayer() && Math.Abs(Vector3.dot(info.GetRawNormals()[i], GetCarVelocity())) < 0.1f)
                            {
                                new Sound("effects/collisions/scrape", default(bullet.btVector3), true);
                                m_ScreechTimer = 0.8f + (float)Application.GetRandomFast().NextDouble() * 0.5f;
                            }
                        }
                    }
                    if (spawnImpactSparks)
                    {
                        effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_low2_hightier.bin");
                        Quat effectRotation = GetCarRotation() * Quat.rotation((float)Math.PI / 2f, new Vector3(1f, 0f, 0f));
                        Matrix4 effectTransform = new Matrix4(effectRotation, FudgeContact(info.GetRawContacts()[i], worldTransform));
                        effectTransform = inverseWorldTransform * effectTransform;
                        effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                        // Cleared after its first use so the impact burst appears once per call,
                        // not once per contact.
                        spawnImpactSparks = false;
                    }
                    if (!spawnContactSparks)
                    {
                        continue;
                    }
                    // A normal impact speed above 5 picks the heavy sparks. Both types are
                    // jittered by up to ±0.1 on each axis and point their up axis along the
                    // contact normal.
                    if (info.GetCollisionRelativeNormalVelocity() > 5f)
                    {
                        effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_heavy.bin");
                        contact = FudgeContact(info.GetRawContacts()[i], worldTransform);
                        contact.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mY += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        Quat effectRotation = AlignToVector(new Vector3(0f, 1f, 0f), info.GetRawNormals()[i]);
                        Matrix4 effectTransform = new Matrix4(effectRotation, contact);
                        effectTransform = inverseWorldTransform * effectTransform;
                        effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                    }
                    else
                    {
                        effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_high.bin");
                        contact = FudgeContact(info.GetRawContacts()[i], worldTransform);
                        contact.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mY += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        Quat effectRotation = AlignToVector(new Vector3(0f, 1f, 0f), info.GetRawNormals()[i]);
                        Matrix4 effectTransform = new Matrix4(effectRotation, contact);
                        effectTransform = inverseWorldTransform * effectTransform;
                        effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                    }
                }
            }
            else
            {
                // Contacts with anything other than cars or traffic. Smoke appears on an initial
                // contact or when the normal speed is above 0.4.
                if (initialCarImpact || info.GetCollisionRelativeNormalVelocity() > 0.4f)
                {
                    effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_smoke.bin");
                    Matrix4 effectTransform = new Matrix4(new Quat(0f, 0f, 0f, 1f), info.GetWorldPosition());
                    effectTransform = inverseWorldTransform * effectTransform;
                    effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                }
                // A streak of sparks at the collision point needs an intact car moving faster than
                // 1.5 and a body that is neither track ground nor a track collidable.
                if (!m_Crashed && GetSpeed() > 1.5f && info.GetOtherRigidBodyComponent().GetCollisionGroup() != (short)CollisionGroup.collisionGroup.CollisionGroup_TrackGround && info.GetOtherRigidBodyComponent().GetCollisionGroup() != (short)CollisionGroup.collisionGroup.CollisionGroup_TrackCollidable)
                {
                    effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_low2_hightier.bin");
                    Quat effectRotation = GetCarRotation() * Quat.rotation((float)Math.PI / 2f, new Vector3(1f, 0f, 0f));
                    Matrix4 effectTransform = new Matrix4(effectRotation, info.GetWorldPosition());
                    effectTransform = inverseWorldTransform * effectTransform;
                    effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                }
                for (int j = m_LastCollisionContact; j < info.GetRawContactCount(); j++)
                {
                    if (effectsLeft-- <= 0)
                    {
                        break;
                    }
                    Vector3 contact = FudgeContact(info.GetRawContacts()[j], worldTransform);
                    // Heavy sparks come from hard contacts (normal speed above 5) and from any
                    // initial contact after a crash. Lighter sparks need an intact car and a body
                    // other than track ground.
                    if (info.GetCollisionRelativeNormalVelocity() > 5f || (m_Crashed && initialCarImpact != false))
                    {
                        effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_heavy.bin");
                        contact.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mY += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        Quat effectRotation = AlignToVector(new Vector3(0f, 1f, 0f), info.GetRawNormals()[j]);
                        Matrix4 effectTransform = new Matrix4(effectRotation, contact);
                        effectTransform = inverseWorldTransform * effectTransform;
                        effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                    }
                    else if (!m_Crashed && info.GetOtherRigidBodyComponent().GetCollisionGroup() != (short)CollisionGroup.collisionGroup.CollisionGroup_TrackGround)
                    {
                        effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_nfs_hp.bin");
                        contact.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mY += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        contact.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.2f;
                        // The light sparks are turned only halfway from the identity toward the
                        // contact normal, so they spray between straight up and the normal.
                        Quat effectRotation = Quat.lerp(0.5f, new Quat(0f, 0f, 0f, 1f), AlignToVector(new Vector3(0f, 1f, 0f), info.GetRawNormals()[j]));
                        Matrix4 effectTransform = new Matrix4(effectRotation, contact);
                        effectTransform = inverseWorldTransform * effectTransform;
                        effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                    }
                    // Uses the same scrape test as the car branch, on the fudged contact point, so
                    // low sideways contacts along walls leave trailing sparks.
                    if (!m_Crashed && GetSpeed() > 1f && contact.mY <= 0.2f && Math.Abs(Vector3.dot(info.GetRawNormals()[j], RaycastCarComponent.GetForwardDirection(worldTransform))) < 0.3f)
                    {
                        if (Application.GetApplication().GetTier() == Application.Tier.TIER_LOW)
                        {
                            effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_low.bin", true);
                        }
                        else
                        {
                            effectInstance = m_TrackComponent.GetScene().GetEffectsManager().InstanceEffect("/published/particles/impact_sparks_low_hightier.bin", true);
                        }
                        contact = FudgeContact(info.GetRawContacts()[j], worldTransform);
                        contact.mX += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.1f;
                        contact.mY += (float)Application.GetRandomFast().NextDouble() * 0.2f;
                        contact.mZ += ((float)Application.GetRandomFast().NextDouble() - 0.5f) * 0.1f;
                        Quat emitterRotation = AlignToVector(new Vector3(0f, -1f, 0f), GetCarVelocity());
                        Matrix4 effectTransform = new Matrix4(new Quat(0f, 0f, 0f, 1f), contact);
                        effectInstance.GetParticleEffect().GetEmitter(0).SetTransformTo(new Matrix4(emitterRotation, new Vector3(0f, 0f, 0f)));
                        effectTransform = inverseWorldTransform * effectTransform;
                        effectInstance.SetupRelativeTransform(m_VehicleActor.GetTransformComponent(), effectTransform);
                    }
                }
            }
            // Moves the start contact forward by one per call, so a steady contact changes which
            // points emit each time.
            m_LastCollisionContact++;
        }

        /// <summary>
        /// Shakes the camera for the player during a race or tutorial, except against track
        /// collidables or below a minimum car speed. Strength comes from the normal impact speed in
        /// km/h, mapped between min and max thresholds that differ for walls and cars. For example,
        /// min 20, max 100 and an impact of 60 km/h give 0.5 of the maximum shake.
        /// </summary>
        private void StartCameraShakeEffect(CollisionInfo collisionInfo)
        {
            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            if (raceLayer == null || raceLayer.GetRaceComponent() == null || (!raceLayer.GetRaceComponent().IsInRace() && !raceLayer.GetRaceComponent().IsInTutorial()))
            {
                return;
            }
            if (collisionInfo.GetOtherRigidBodyComponent().GetCollisionGroup() == (short)CollisionGroup.collisionGroup.CollisionGroup_TrackCollidable)
            {
                return;
            }
            float speedKph = MathUtilities.MStoKMH(m_RaycastCarComponent.GetSpeed());
            if (speedKph < Tweaks.GetCameraShakeMinSpeedKPH())
            {
                return;
            }
            bool hitWall = collisionInfo.GetOtherRigidBodyComponent().GetCollisionGroup() == (short)CollisionGroup.collisionGroup.CollisionGroup_TrackWall;
            float minCollisionSpeedKph = (!hitWall) ? Tweaks.GetCameraShakeMinCarCollisionSpeedKPH() : Tweaks.GetCameraShakeMinWallCollisionSpeedKPH();
            float maxCollisionSpeedKph = (!hitWall) ? Tweaks.GetCameraShakeMaxCarCollisionSpeedKPH() : Tweaks.GetCameraShakeMaxWallCollisionSpeedKPH();
            float collisionSpeedKph = Math.Abs(MathUtilities.MStoKMH(collisionInfo.GetCollisionRelativeNormalVelocity()));
            float shakeStrength = MathUtilities.InverseLerp(collisionSpeedKph, minCollisionSpeedKph, maxCollisionSpeedKph);
            // Clamped so that impacts above the max give full shake and impacts below the min give
            // none, and the shake is skipped.
            shakeStrength = math.clamp(shakeStrength, 0f, 1f);
            if (shakeStrength > 0f)
            {
                CameraControllerManager cameraControllerManager = raceLayer.GetNFSScene().GetCameraControllerManager();
                if (cameraControllerManager != null)
                {
                    cameraControllerManager.ApplyScreenShake(shakeStrength * Tweaks.GetMaxCameraShakeStrength(), Tweaks.GetCameraShakeLength());
                }
            }
        }

        /// <summary>
        /// Keeps the car 0.75 inside each edge of the track width at its spline point. Example:
        /// width limits −6 and 6 allow −5.25 to 5.25, so an offset of 5.6 is pulled to 5.25. The
        /// body is moved to the clamped spline position but keeps its current height.
        /// </summary>
        private void ClampLateralPositionToTrack()
        {
            TrackSplinePointInfo splinePointInfo = GetTrackPositionComponent().GetSplinePointInfo();
            TrackSplineCoordinate trackSplineCoordinate = new TrackSplineCoordinate(GetTrackPositionComponent().GetSplineCoordinate());
            float minLateralOffset = splinePointInfo.GetTrackWidthMin() + 0.75f;
            float maxLateralOffset = splinePointInfo.GetTrackWidthMax() - 0.75f;
            float lateralOffset = trackSplineCoordinate.GetLateralOffset();
            if (lateralOffset < minLateralOffset || lateralOffset > maxLateralOffset)
            {
                lateralOffset = math.clamp(lateralOffset, minLateralOffset, maxLateralOffset);
                trackSplineCoordinate.SetLateralOffset(lateralOffset);
                // Updates the position component from the clamped coordinate before reading the
                // spline point, so the position read is that of the clamped point and not the old
                // one.
                GetTrackPositionComponent().UpdateFromSplineCoordinate(trackSplineCoordinate);
                Vector3 position = GetTrackPositionComponent().GetSplinePointInfo().GetPosition();
                position.mY = m_TransformComponent.GetLocalPosition().mY;
                m_RigidBodyComponent.SetPosition(position);
            }
        }

        /// <summary>
        /// True only on the step where the timer crosses the threshold. With threshold 1, steps
        /// 0.98 → 1.01 return true and the next step from 1.01 returns false, so events fire once.
        /// </summary>
        private static bool TriggerTime(float previousTime, float currentTime, float threshold)
        {
            return previousTime < threshold && currentTime >= threshold;
        }

        /// <summary>
        /// Advances every active hit by the timestep. Until the hit's duration passes, it applies
        /// that type's handling change each tick; after that it clears the hit and ends its sounds
        /// and events. Oil Slick has no per-tick work here, because its grip curve was set when the
        /// hit happened.
        /// </summary>
        private void UpdateRuinedHandling(Timestep timestep)
        {
            for (int i = 0; i < (int)PowerUpID.Count; i++)
            {
                if (!m_HitByPowerUp[i].m_WasHit)
                {
                    continue;
                }
                float previousTimer = m_HitByPowerUp[i].m_Timer;
                m_HitByPowerUp[i].m_Timer += timestep.GetSeconds();
                if (m_HitByPowerUp[i].m_Timer < m_HitByPowerUp[i].m_Duration)
                {
                    if (i == (int)PowerUpID.SpikeStrip)
                    {
                        VehicleInputStateComponent vehicleInputStateComponent = m_RaycastCarComponent.GetVehicleInputStateComponent();
                        // Spike strip steering is forced to zero for the whole effect. Halfway
                        // through, grip starts rising linearly from the loss scale back to 1 over
                        // the remaining half.
                        vehicleInputStateComponent.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, 0f);
                        if (TriggerTime(previousTimer, m_HitByPowerUp[i].m_Timer, m_HitByPowerUp[i].m_Duration * 0.5f))
                        {
                            m_AdjustedGripScale.Reset(Tweaks.GetSpikeStripGripLossScale(), 1f, (int)(m_HitByPowerUp[i].m_Duration * 0.5f * 1000f), InterpolationType.INTERP_Linear);
                        }
                    }
                    else if (i == (int)PowerUpID.EMP)
                    {
                        VehicleInputStateComponent vehicleInputStateComponent = m_RaycastCarComponent.GetVehicleInputStateComponent();
                        float steeringAngle = vehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.SteeringAngle);
                        // EMP: an AI car's steering gets a cosine wobble that fades linearly to
                        // zero by the end. Example: severity 0.4, duration 4, frequency 0.5 and
                        // timer 1 give amplitude 0.3 and cos(2π) = 1, adding ±0.3. The player's
                        // steering is inverted instead. Multiplayer-controlled cars are left
                        // alone.
                        if (!IsMultiplayerControlled())
                        {
                            if (!IsPlayer())
                            {
                                float wobbleAmplitude = m_HitByPowerUp[i].m_Severity * (1f - m_HitByPowerUp[i].m_Timer / m_HitByPowerUp[i].m_Duration);
                                float wobble = (float)(wobbleAmplitude * Math.Cos(3.1415927f * m_HitByPowerUp[i].m_Timer / m_HitByPowerUp[i].m_Frequency));
                                steeringAngle += (m_HitByPowerUp[i].m_SkewHandlingLeft ? (0f - wobble) : wobble);
                            }
                            if (IsPlayer())
                            {
                                steeringAngle *= -1f;
                            }
                        }
                        vehicleInputStateComponent.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, steeringAngle);
                    }
                    else if (i == (int)PowerUpID.Jammer)
                    {
                        // The Jammer lockout starts once, when the delay is crossed, and only for
                        // cops. Only the player posts the disable event.
                        if (TriggerTime(previousTimer, m_HitByPowerUp[i].m_Timer, Tweaks.GetJammerDisableDelayTime()) && IsCop())
                        {
                            if (IsPlayer())
                            {
                                PostEvent(new PowerUpDisablePowerUpsEvent(PowerUpID.Jammer, false));
                            }
                            GetSounds().PlayVOCareer("jammer/started", CarSoundComponent.VOPriority.Critical);
                            GetPowerUpManager().DisablePowerUps(Tweaks.GetJammerDisableTime());
                        }
                    }
                    else if (i == (int)PowerUpID.Overdrive)
                    {
                        // An Overdrive hit adds a constant steering bias to the side chosen at the
                        // hit. After the grip-loss delay, grip dips and recovers, and if this
                        // driver has a spike strip active it is deployed.
                        VehicleInputStateComponent vehicleInputStateComponent = m_RaycastCarComponent.GetVehicleInputStateComponent();
                        float steeringAngle = vehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.SteeringAngle);
                        float overdriveVictimSteeringAngle = Tweaks.GetOverdriveVictimSteeringAngle();
                        steeringAngle += ((!m_HitByPowerUp[i].m_SkewHandlingLeft) ? overdriveVictimSteeringAngle : (0f - overdriveVictimSteeringAngle));
                        vehicleInputStateComponent.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, steeringAngle);
                        if (TriggerTime(previousTimer, m_HitByPowerUp[i].m_Timer, Tweaks.GetOverdriveVictimGripLossDelay()))
                        {
                            m_AdjustedGripScale.Reset(Tweaks.GetOverdriveVictimGripLossScale(), 1f, (int)(Tweaks.GetOverdriveVictimGripLossDuration() * 1000f), InterpolationType.INTERP_Linear);
                            PowerUpState powerUpState = GetPowerUpManager().GetPowerUpState(PowerUpID.SpikeStrip);
                            if (powerUpState != null && powerUpState.IsActive())
                            {
                                SpikeStripPowerUp spikeStripPowerUp = GetPowerUpManager().GetPowerUpUnsafe(PowerUpID.SpikeStrip) as SpikeStripPowerUp;
                                if (spikeStripPowerUp != null)
                                {
                                    spikeStripPowerUp.DeployStrip();
                                }
                            }
                        }
                    }
                    // Skips the expiry code below while the effect is still running.
                    continue;
                }
                // Expired: EMP and Jammer stop their sounds, play an ended voice line and post a
                // stopped-being-targeted event. EMP also restores the engine.
                m_HitByPowerUp[i].m_WasHit = false;
                if (i == (int)PowerUpID.EMP)
                {
                    GetSounds().StopEMPHitSound();
                    GetSounds().PlayVOCareer("emp/ended", CarSoundComponent.VOPriority.Notification);
                    PostEvent(new StoppedBeingPowerUpTargetEvent((PowerUpID)i, IsPlayer()));
                    GetRaycastCarComponent().GetEngineComponent().SetEMPActive(false);
                }
                else if (i == (int)PowerUpID.Jammer)
                {
                    GetSounds().StopJammerSound();
                    GetSounds().PlayVOCareer("jammer/ended", CarSoundComponent.VOPriority.Notification);
                    PostEvent(new StoppedBeingPowerUpTargetEvent((PowerUpID)i, IsPlayer()));
                }
            }
        }

        private bool IsMultiplayerControlled()
        {
            return m_ControllerIsMultiplayer;
        }

        /// <summary>
        /// Chassis is shown only when both the chassis camera bit and the drawn bit are set, and
        /// the bonnet works the same way. Example: flags 5 show the chassis, and after
        /// SetVisibility(false) the flags become 1 and it is hidden.
        /// </summary>
        private void UpdateVisibilty()
        {
            if (m_Chassis != null)
            {
                m_Chassis.GetNodeComponent().SetVisible((m_VisibilityFlags & (int)Visibility.VISIBILITY_RENDER_CHASSIS) == (int)Visibility.VISIBILITY_RENDER_CHASSIS);
            }
            if (m_Bonnet != null)
            {
                m_Bonnet.GetNodeComponent().SetVisible((m_VisibilityFlags & (int)Visibility.VISIBILITY_RENDER_BONNET) == (int)Visibility.VISIBILITY_RENDER_BONNET);
            }
        }
    }
}
