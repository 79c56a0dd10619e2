/*
 * Tracks one car actor's health and lowers it when its rigid body collides with other cars,
 * traffic, roadblocks or track walls. Once the actor is in a scene, the component registers for
 * events, and OnEvent sends collision-enter and collision-stay events to handlers chosen by the
 * other body's collision group. Each handler reads a damage value from a DamageAmountCollection by
 * impact speed, applies special cases, then calls the ApplyDamage overloads, which clamp health at
 * zero and record the latest change. Update advances the timers that those records and the
 * opponent-protection rules read. In multiplayer, PrepareUpdate and ApplyUpdate copy health to and
 * from a ScoringState, and local damage is ignored.
 */
using System;
using System.Linq;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using general.components;
using sydaro.GameEvent;
using sydaro.physics;
using general.math;
using cynovik.debug;
using sydaro.debug;
using sydaro.multiplayer;
using sydaro.CollisionGroup;
using sydaro.powerups;

namespace sydaro.car
{
    /// <summary>
    /// The collision handlers fetch a RaycastCarComponent from the same actor, and
    /// OnActorAddedToScene fetches an EventsComponent, so the actor needs both.
    /// </summary>
    public class HealthComponent : Component, IEventListener
    {
        /// <summary>
        /// Where on this car's bounding box a car-to-car contact lands, as worked out by
        /// CalculateCollisionType; each value picks its own damage scale from Tweaks.
        /// </summary>
        public enum CollisionType : int
        {
            Front, Side, Back
        }

        /// <summary>
        /// Built once in each constructor and reused by every OnEvent call to route the two
        /// collision event kinds.
        /// </summary>
        private EventDispatch.DispathEventToTypeCallback OnDriverCollisionEnterDelegate;
        private EventDispatch.DispathEventToTypeCallback OnDriverCollisionStayDelegate;
        /// <summary>
        /// An instance this component keeps; each damaging collision overwrites its contents
        /// through CopyOf, so GetLastDamagingCollisionInfo keeps handing out the same object with
        /// changing contents.
        /// </summary>
        private CollisionInfo m_LastDamagingCollisionInfo;
        private float m_Health;
        private float m_MaxHealth;
        /// <summary>
        /// Positive when health dropped; ApplyUpdate stores old minus new, so a network update that
        /// raises health makes it negative.
        /// </summary>
        private float m_LatestChange;
        /// <summary>
        /// Starts at 1000000 seconds so readers see "no recent change" until the first damage or
        /// update resets it to zero.
        /// </summary>
        private float m_TimeSinceLatestChange;
        private DamageAmountCollection m_CarDamageAmountCollection;
        private DamageAmountCollection m_TrafficDamageAmountCollection;
        private DamageAmountCollection m_WallDamageAmountCollection;
        private bool m_DamageEnabled;
        private bool m_MultiplayerDriver;
        private bool m_IsPlayer;
        /// <summary>
        /// Seconds since this non-player car last touched another car. While it is below the Tweaks
        /// threshold, a lethal wall or traffic hit is allowed; it starts at the threshold, so
        /// protection is active from the start.
        /// </summary>
        private float m_AfterCollisionDamageTime;        

        /// <summary>
        /// With max and current health at zero, every ApplyDamage call does nothing until
        /// SetMaxHealth or SetHealth supplies a positive value.
        /// </summary>
        public HealthComponent()
        {
            OnDriverCollisionEnterDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionEnter);
            OnDriverCollisionStayDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionStay);
            m_MaxHealth = 0.0f;
            m_Health = 0.0f;
            m_LastDamagingCollisionInfo = new CollisionInfo();
            m_TimeSinceLatestChange = 1000000.0f;
            m_LatestChange = 0.0f;
            m_CarDamageAmountCollection = null;
            m_TrafficDamageAmountCollection = null;
            m_WallDamageAmountCollection = null;
            m_MultiplayerDriver = false;
            m_DamageEnabled = true;
            m_AfterCollisionDamageTime = Tweaks.GetAiAfterCollisionDamageTime();
        }

        /// <summary>
        /// Starts at full health; a null collection turns off damage from that collision category,
        /// because its handler returns early.
        /// </summary>
        public HealthComponent(float maxHealth, DamageAmountCollection carDamageAmountCollection, DamageAmountCollection trafficDamageAmountCollection, DamageAmountCollection wallDamageAmountCollection)
        {
            OnDriverCollisionEnterDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionEnter);
            OnDriverCollisionStayDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionStay);
            m_MaxHealth = maxHealth;
            m_Health = maxHealth;
            m_LastDamagingCollisionInfo = new CollisionInfo();
            m_TimeSinceLatestChange = 1000000.0f;
            m_LatestChange = 0.0f;
            m_CarDamageAmountCollection = carDamageAmountCollection;
            m_TrafficDamageAmountCollection = trafficDamageAmountCollection;
            m_WallDamageAmountCollection = wallDamageAmountCollection;
            m_MultiplayerDriver = false;
            m_DamageEnabled = true;
            m_AfterCollisionDamageTime = Tweaks.GetAiAfterCollisionDamageTime();
        }

         /// <summary>
         /// Registers the component type under its name with its parent type; Create, used as the
         /// factory, builds instances with the parameterless constructor.
         /// </summary>
         private static ComponentType result = new ComponentType("HealthComponent", Component.Type(), Create, Deserialize);
        public static ComponentType Type()
        {
            return result;
        }

        //! necessary to be able to get the type of a concrete component while only holding a superclass reference
        public override ComponentType GetType() { return Type(); }

        public static Component Create() { return new HealthComponent(); }

        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
        }

        public override void OnActorAddedToScene(Scene scene)
        {
            // Without this registration OnEvent never receives collisions, so no collision damage
            // happens.
            GetActorUnsafe().GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);
        }
        
        public float GetHealth()
        {
            return m_Health;
        }

        public void SetHealth(float health)
        {
            m_Health = health;
        }

        public void SetCarDamageAmountCollection(DamageAmountCollection carDamageAmountCollection)
        {
            m_CarDamageAmountCollection = carDamageAmountCollection;
        }

        public void SetTrafficDamageAmountCollection(DamageAmountCollection trafficDamageAmountCollection)
        {
            m_TrafficDamageAmountCollection = trafficDamageAmountCollection;
        }

        public void SetWallDamageAmountCollection(DamageAmountCollection wallDamageAmountCollection)
        {
            m_WallDamageAmountCollection = wallDamageAmountCollection;
        }

        public float GetHealthPercent()
        {
            // Example: health 30 of max 120 gives 30 / 120 * 100 = 25.
            return m_Health / m_MaxHealth * 100.0f;
        }

        public float GetLatestPercentChange()
        {
            // Example: a latest change of 12 with max 120 gives 10 percent; after a healing
            // network update the result is negative.
            return m_LatestChange / m_MaxHealth * 100.0f;
        }

        public float GetTimeSinceLatestChange()
        {
            return m_TimeSinceLatestChange;
        }

        /// <summary>
        /// The opponent timer advances only for non-players, because only opponents are protected
        /// from lethal wall and traffic hits.
        /// </summary>
        public virtual void Update(Timestep timestep)
        {
            m_TimeSinceLatestChange += timestep.GetSeconds();
            if (!IsPlayer())
            {
                m_AfterCollisionDamageTime += timestep.GetSeconds();
            }
        }

        public float GetMaxHealth()
        {
            return m_MaxHealth;
        }

        /// <summary>
        /// Also refills current health, so changing the maximum mid-race fully heals the car.
        /// </summary>
        public void SetMaxHealth(float maxHealth)
        {
            m_MaxHealth = maxHealth;
            m_Health = maxHealth;
        }

        /// <summary>
        /// Leaves the opponent timer, the damage-enabled flag, the multiplayer flag and the player
        /// flag unchanged.
        /// </summary>
        public void Reset()
        {
            m_Health = m_MaxHealth;
            m_LatestChange = 0;
            m_TimeSinceLatestChange = 1000000.0f;
        }

        /// <summary>
        /// Both dispatch calls run for each event, and only the one matching the event's type
        /// invokes its delegate; the handlers return true only when damage was applied.
        /// </summary>
        public virtual bool OnEvent(Event event_)
        {
            EventDispatch eventDispatch = new EventDispatch(event_);
            eventDispatch.Dispatch(this, OnDriverCollisionEnterDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
            eventDispatch.Dispatch(this, OnDriverCollisionStayDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionStay);
            return eventDispatch.GetResult();
        }

        /// <summary>
        /// The roadblock group goes through the traffic handler, which checks for roadblocks again
        /// to decide whether lethal hits are spared. Any group not listed causes no damage.
        /// </summary>
        public bool OnDriverCollisionEnter(Event event_)
        {
            // The result of "as" is not null-checked, so this handler relies on being reached only
            // for collision-enter events.
            OnCollisionEnterEvent collisionEvent = event_ as OnCollisionEnterEvent;
            CollisionInfo collisionInfo = collisionEvent.GetCollisionInfo();
            RigidBodyComponent otherRigidBodyComponent = collisionInfo.GetOtherRigidBodyComponent();
            switch( (collisionGroup)otherRigidBodyComponent.GetCollisionGroup() )
            {
                case collisionGroup.CollisionGroup_Car:
                    return CollideDriverEnter( collisionEvent );
                case collisionGroup.CollisionGroup_Traffic:
                case collisionGroup.CollisionGroup_Roadblock:
                     return CollideTrafficEnter( collisionEvent );
                case collisionGroup.CollisionGroup_TrackWall:
                     return CollideTrackEnter( collisionEvent );
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Only contact with another car does anything on stay: it resets the opponent timer. Every
        /// branch returns false, so stay events never count as handled.
        /// </summary>
        public bool OnDriverCollisionStay(Event event_)
        {
            OnCollisionStayEvent collisionEvent = event_ as OnCollisionStayEvent;
            CollisionInfo collisionInfo = collisionEvent.GetCollisionInfo();
            RigidBodyComponent otherRigidBodyComponent = collisionInfo.GetOtherRigidBodyComponent();
            switch( (collisionGroup)otherRigidBodyComponent.GetCollisionGroup() )
            {
                case collisionGroup.CollisionGroup_Car:
                    return CollideDriverStay( collisionEvent );
                case collisionGroup.CollisionGroup_Traffic:
                     return CollideTrafficStay( collisionEvent );
                case collisionGroup.CollisionGroup_Track:
                     return CollideTrackStay( collisionEvent );
                default:
                    break;
            }
            return false;
        }

        public void ApplyDamage(float damage, CollisionInfo collisionInfo)
        {
            ApplyDamage(damage, collisionInfo, false);
        }

        /// <summary>
        /// Guards run in order: the car must be alive and not a multiplayer driver, damage must be
        /// enabled or forced, and the matching invulnerability cheat must be off. Forcing skips
        /// only the enabled flag. The collision info is recorded only when all guards pass.
        /// </summary>
        public void ApplyDamage(float damage, CollisionInfo collisionInfo, bool forceDamage)
        {
            if(m_Health > 0.0f && !m_MultiplayerDriver)
            {
                if (m_DamageEnabled || forceDamage)
                {
                    if (IsPlayer() && Cheats.InvulnerablePlayer())
                        return; //nop

                    if (!IsPlayer() && Cheats.InvulnerableOpponents())
                    {
                        return; //nop
                    }
                    // The overload called here checks health, the multiplayer flag and the enabled
                    // flag again, so calling it directly also skips the cheat checks.
                    ApplyDamage(damage, forceDamage);
                    m_LastDamagingCollisionInfo.CopyOf(collisionInfo);
                }
            }
        }

        public void ApplyDamage(float damage)
        {
            ApplyDamage(damage, false);
        }

        public void ApplyDamage(float damage, bool forceDamage)
        {
            if (m_Health > 0.0f && !m_MultiplayerDriver)
            {
                if (m_DamageEnabled || forceDamage)
                {
                    // Example: health 20 and damage 35 give -15, clamped to 0, while
                    // m_LatestChange records the full 35 rather than the 20 actually lost.
                    m_Health -= damage;
                    m_Health = Math.Max(m_Health, 0.0f);
                    m_TimeSinceLatestChange = 0.0f;
                    m_LatestChange = damage;
                }
            }
        }

        public CollisionInfo GetLastDamagingCollisionInfo()
        {
            return m_LastDamagingCollisionInfo;
        }

        public void PrepareUpdate(ScoringState scoringUpdate)
        {
            // Writes local health into the outgoing scoring state for other peers.
            scoringUpdate.health = m_Health;
        }

        public void ApplyUpdate(ScoringState scoringUpdate)
        {
            // Resets the change timer only when the value really differs, so repeated identical
            // updates don't look like fresh damage. This path skips the multiplayer guard that
            // blocks ApplyDamage.
            if (scoringUpdate.health != m_Health)
            {
                // Example: local 80 and remote 65 give a latest change of 15, the same sign that
                // ApplyDamage would record.
                m_LatestChange = m_Health - scoringUpdate.health;
                m_TimeSinceLatestChange = 0.0f;
                m_Health = scoringUpdate.health;
            }
        }

        public void SetMultiplayer(bool multiplayer)
        {
            m_MultiplayerDriver = multiplayer;
        }

        public bool GetDamageEnabled()
        {
            return m_DamageEnabled;
        }

        public void SetDamageEnabled(bool damageEnabled)
        {
            m_DamageEnabled = damageEnabled;
        }

        public bool IsPlayer()
        {
            return m_IsPlayer;
        }

        public void SetIsPlayer(bool IsPlayer)
        {
            m_IsPlayer = IsPlayer;
        }

        private CollisionType CalculateCollisionType(CollisionInfo collisionInfo)
        {
            BoundingBox boundingBox = collisionInfo.GetRigidBodyComponent().GetCCDBoundingBox();
            Vectormath.Aos.Matrix4 transform = collisionInfo.GetRigidBodyComponent().GetTransform();

            // Forward is taken as the negated third column of the transform, so d is positive when
            // the contact lies ahead of the box center.
            Vectormath.Aos.Vector3 zAxis = (-transform.mCol2).getXYZ();
            Vectormath.Aos.Vector3 boundingBoxCenter = transform.getTranslation() + boundingBox.GetCenterPosition();
            Vectormath.Aos.Vector3 dirToCollision = collisionInfo.GetWorldPosition() - boundingBoxCenter;
            float d = Vectormath.Aos.Vector3.dot( zAxis, dirToCollision );
            // Example: a half-length of 2 gives a threshold of 1.8; d = 1.9 is Front, d = -1.9 is
            // Back and d = 0.5 is Side.
            float zFront = boundingBox.GetHalfExtents().mZ * 0.9f /*kind of a hack to make 'SIDE' always front or back*/;
            
            if (Math.Abs(d) < zFront)
            {
                return CollisionType.Side;
            }
            return d > 0.0f ? CollisionType.Front : CollisionType.Back;
        }

        private float GetCollisionTypeDamageScale(CollisionType collisionType)
        {
            // The three enum members each return a tuned scale; the default of 1 applies only to a
            // value cast from outside the enum.
            switch(collisionType)
            {
            case CollisionType.Front:
                return Tweaks.GetFrontCollisionDamageScale();
            case CollisionType.Side:
                return Tweaks.GetSideCollisionDamageScale();
            case CollisionType.Back:
                return Tweaks.GetBackCollisionDamageScale();
            default:
                return 1.0f;
            }
        }

        /// <summary>
        /// Wall damage depends on the relative normal velocity. It is dropped while Overdrive is
        /// active. For an opponent, a hit that would kill is also dropped unless the car is under
        /// EMP or touched another car within the Tweaks window. It goes through the unforced
        /// ApplyDamage, so it respects the damage-enabled flag.
        /// </summary>
        private bool CollideTrackEnter(OnCollisionEnterEvent event_)
        {
            if (m_WallDamageAmountCollection == null)
            {
                return false;
            }

            float relVel = event_.GetCollisionInfo().GetCollisionRelativeNormalVelocity();
            float damage = m_WallDamageAmountCollection.GetDamage(relVel);

            RaycastCarComponent raycastCar = GetActor().GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            RaycastDriver driver = raycastCar.GetDriver();
            PowerUpManager powerUpMngr = driver.GetPowerUpManager();

            //special cases

            //no damage through powerups
            if (powerUpMngr != null && powerUpMngr.IsPowerUpActive(PowerUpID.Overdrive))
            {
                damage = 0.0f;
            }

            //no killing opponents through driving into a wall
            else if (!IsPlayer() && damage >= m_Health && 
                !driver.IsAffectedByPowerUp(PowerUpID.EMP) && m_AfterCollisionDamageTime >= Tweaks.GetAiAfterCollisionDamageTime())
            {
                damage = 0.0f;
            }

            // Returns true only when a positive damage value was passed on, even if the guards
            // inside ApplyDamage then ignore it.
            if(damage > 0.0f)
            {
                ApplyDamage(damage, event_.GetCollisionInfo());
                return true;
            }
            return false;
        }

        private bool CollideTrackStay(OnCollisionStayEvent event_)
        {
            return false;
        }

        /// <summary>
        /// Same rules as the wall handler, except that a lethal hit from a roadblock always gets
        /// through to opponents.
        /// </summary>
        private bool CollideTrafficEnter(OnCollisionEnterEvent event_)
        {
            if (m_TrafficDamageAmountCollection == null)
            {
                return false;
            }

            float relVel = event_.GetCollisionInfo().GetCollisionRelativeNormalVelocity();
            float damage = m_TrafficDamageAmountCollection.GetDamage(relVel);

            RaycastCarComponent raycastCar = GetActor().GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            RaycastDriver driver = raycastCar.GetDriver();
            PowerUpManager powerUpMngr = driver.GetPowerUpManager();


            //special cases

            //no damage through powerups
            if (powerUpMngr != null && powerUpMngr.IsPowerUpActive(PowerUpID.Overdrive))
            {
                damage = 0.0f;
            }

            //no killing opponents through traffic, except roadblocks
            else if( !IsPlayer() && damage >= m_Health )
            {
                // The group is read again here because the traffic and roadblock groups share this
                // handler.
                CollisionGroup.collisionGroup collider = (CollisionGroup.collisionGroup)(event_.GetCollisionInfo().GetOtherRigidBodyComponent().GetCollisionGroup());
                bool collidedWithRoadBlock = (collider == CollisionGroup.collisionGroup.CollisionGroup_Roadblock);
                if ( !driver.IsAffectedByPowerUp(PowerUpID.EMP) && 
                    !collidedWithRoadBlock && m_AfterCollisionDamageTime >= Tweaks.GetAiAfterCollisionDamageTime())
                {  
                    damage = 0.0f;
                }
            }
            

            if (damage > 0.0f)
            {
                ApplyDamage(damage, event_.GetCollisionInfo());
                return true;
            }

            return false;
        }

        private bool CollideTrafficStay(OnCollisionStayEvent event_)
        {
            return false;
        }

        /// <summary>
        /// Only the car moving slower along the contact normal takes damage, so the rammer is
        /// spared. Equal speeds count as being hit. Damage is scaled by the contact side and forced
        /// past the damage-enabled flag.
        /// </summary>
        private bool CollideDriverEnter(OnCollisionEnterEvent event_)
        {
            if (m_CarDamageAmountCollection == null)
            {
                return false;
            }

            Vectormath.Aos.Vector3 vel = event_.GetCollisionInfo().GetRigidBodyComponent().GetLinearVelocity();
            Vectormath.Aos.Vector3 otherVel = event_.GetCollisionInfo().GetOtherRigidBodyComponent().GetLinearVelocity();
            Vectormath.Aos.Vector3 normal = event_.GetCollisionInfo().GetNormal();

            float normalVel = Math.Abs(Vectormath.Aos.Vector3.dot(vel, normal));
            float otherNormalVel = Math.Abs(Vectormath.Aos.Vector3.dot(otherVel, normal));


            float relVel = event_.GetCollisionInfo().GetCollisionRelativeNormalVelocity();
           
            // Example: this car at 5 along the normal and the other at 12 gives impact false, so
            // this car takes damage.
            bool impact = normalVel > otherNormalVel;
            if (!impact)
            {
                float damage = m_CarDamageAmountCollection.GetDamage( relVel );

                if( damage > 0.0f )
                {
                    CollisionType type = CalculateCollisionType(event_.GetCollisionInfo());
                    float scale = GetCollisionTypeDamageScale(type);
                    ApplyDamage( scale * damage, event_.GetCollisionInfo(), true );

                    if (!IsPlayer())
                    {
                        // Opens the window in which a following lethal wall or traffic hit may
                        // finish this opponent.
                        m_AfterCollisionDamageTime = 0.0f;
                    }
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Sustained contact with another car keeps resetting the opponent timer, holding that
        /// window open for as long as the cars touch.
        /// </summary>
        private bool CollideDriverStay(OnCollisionStayEvent event_)
        {
            if (!IsPlayer())

            {
                m_AfterCollisionDamageTime = 0.0f;
            }
            return false;
        }
    }
}
