/*
 * Plays one car actor's audio: the engine loop, a tyre surface sound, a siren, power-up effects,
 * collision one-shots and a queue of voice-over lines ordered by priority. The local car gets the
 * engine, wheel, power-up and voice sounds, while remote cop cars get a positional siren.
 * OnActorAddedToScene finds the car and engine components that Update and FrameUpdate later read.
 * On each tick, Update feeds rpm and load to the engine and positions the 3D sounds. FrameUpdate
 * swaps the surface sound, releases power-up sounds that have finished, restarts the siren and
 * advances the voice-over queues. Those queues hold lines only after SetVOQueueBlocked(false) has
 * been called, and they drop lines whose time-to-live runs out.
 */
using System;
using cynovik.componentsold;
using cynovik;
using System.Collections.Generic;
using System.Xml.Linq;
using sydaro.car;
using Vectormath.Aos;
using bullet;
using cynovik.physics;
using sydaro.physics;
using sydaro.sound;
using sydaro.gamedata;
using sydaro.debug;
namespace sydaro.car
{
    public class CarSoundComponent : Component
    {
        /// <summary>
        /// Registers the component type under its name with Component as its parent; Type() and
        /// GetType() both return this one shared instance.
        /// </summary>
        private static ComponentType result = new ComponentType("CarSoundComponent",
                                                             Component.Type());

        /// <summary>
        /// Seconds a queued voice-over may wait before UpdateVOQueue drops it: critical lines
        /// expire soonest at 2 s, notifications at 5 s and chatter at 9 s.
        /// </summary>
        private const float VOTTL_Critical = 2.0f;
        private const float VOTTL_Notification = 5.0f;
        private const float VOTTL_Chatter = 9.0f;

        /// <summary>
        /// This is a mutable value type, so a copy read from a list must be written back, as
        /// UpdateVOQueue does, or any change to its TTL is lost.
        /// </summary>
        public struct QueuedVO
        {
            public string m_EventID;
            public float m_Ttl;
            public QueuedVO(string eventID, float ttlSeconds) { m_EventID = eventID; m_Ttl = ttlSeconds; }
        };
        
        private bool m_IsLocal;
        private bool m_IsCop;

        private string m_EngineSoundBaseName;

        private RaycastCarComponent m_Car;
        private EngineComponent m_Engine;
        /// <summary>
        /// Ground chosen on the previous UpdateWheelSound call; a change restarts the surface
        /// sound.
        /// </summary>
        private GroundMaterial m_LastGround;

        private Sound m_SurfaceSound;
        private Sound m_SoundNitro;
        private Sound m_SoundEngine;
        private Sound m_SoundJammer;
        private Sound m_SoundEMP;
        private Sound m_SoundOverdrive;
        private Sound m_SoundOilslick;
        /// <summary>
        /// Set by StartSirenSound and StopSirenSound; while it is true, FrameUpdate restarts the
        /// siren whenever it has stopped playing.
        /// </summary>
        private bool m_SirenOn;
        private Sound m_SoundSiren;
        private Sound m_SoundRoadblock;

        /// <summary>
        /// Voice-over now playing or most recently played, null until the first one starts;
        /// m_VoPriority records the queue it came from, which decides whether a critical line may
        /// cut it off.
        /// </summary>
        private Sound m_Vo;
        public enum VOPriority{Critical, Notification, Chatter};
        VOPriority m_VoPriority;
        /// <summary>
        /// Starts true in the constructor, so PlayVOCanonical discards every request until
        /// SetVOQueueBlocked(false) is called.
        /// </summary>
        bool m_IsVOQueueBlocked;

        /// <summary>
        /// One first-in, first-out queue per priority; PlayNextVO always takes index 0.
        /// </summary>
        List<QueuedVO> m_VoQueueCritical = new List<QueuedVO>();
        List<QueuedVO> m_VoQueueNotification = new List<QueuedVO>();
        List<QueuedVO> m_VoQueueChatter = new List<QueuedVO>();

        public CarSoundComponent(bool isLocal, bool isCop, string baseName) 
        {
            m_IsLocal = isLocal;
            m_IsCop = isCop;
            m_EngineSoundBaseName = baseName;
            
            m_SirenOn = false;
            m_Vo = null;
            m_IsVOQueueBlocked = true;

            // No wheel scan yields GroundMaterialCount, so the first UpdateWheelSound call always
            // sees a change and starts a surface sound.
            m_LastGround = GroundMaterial.GroundMaterialCount;//have to initialize to whack val
            m_SurfaceSound = null;

            m_SoundOilslick = null;
            // The engine sound is loaded only for a local car with a non-empty base name;
            // Destructor unloads under the same condition, which keeps load and unload paired.
            if(isLocal && baseName.Length > 0)
            {
                m_SoundEngine = SoundLoader.LoadEngine(baseName);
                m_SoundEngine.SetVolume(0.3f);
            }
        }

        public override void Destructor() {
            if(m_SoundEngine != null)
            {
                // Cancels any rpm or load interpolation still aimed at the engine sound before its
                // data is unloaded below.
                SoundManager.GetSoundManager().StopInterpolateUserProperty(m_SoundEngine);
            }
            
            if(m_IsLocal && m_EngineSoundBaseName.Length > 0)
            {
                SoundLoader.UnloadEngine(m_EngineSoundBaseName);
            }
            
            base.Destructor();
        }

        public static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return Type();
        }

        public override void OnActorAddedToScene(Scene scene) 
        {
            // Climbs to the top of the actor hierarchy so that the car and engine components are
            // found wherever this component sits beneath it; only the first match of each is kept.
            Actor rootActor = GetActor();
            while (rootActor.GetParent() != null) {
                rootActor = rootActor.GetParent();
            }

            List<RaycastCarComponent> carList = new List<RaycastCarComponent>();
            rootActor.GetComponentsInChildren(carList);
            if (carList.Count > 0)
            {
                m_Car = carList[0];
            }
            
            if(m_IsLocal)
            {
                // The engine is looked up only when an engine sound was loaded, since Update needs
                // both to drive the rpm and load parameters.
                if(m_SoundEngine != null)
                {
                    List<EngineComponent> engineList = new List<EngineComponent>();
                    rootActor.GetComponentsInChildren(engineList);
                    if(engineList.Count > 0)
                    {
                        m_Engine = engineList[0];
                    }
                }
            }
            
            if(m_Car != null)
            {
                if(m_IsLocal)
                {
                    
                    // For a local car UpdateWheelSound reads the wheel list every frame, so the
                    // wheels must be discovered here first.
                    if (!m_Car.AreWheelsFound()) 
                    {
                        m_Car.FindRaycastWheelComponents();
                    }
                    if(m_IsCop) 
                    {
                        m_SoundSiren = new Sound("effects/cop_player/siren");
                    }
                }
                else
                {
                    // A remote cop car gets a positional siren unless the event is an APB; then
                    // m_SoundSiren stays null and every siren call does nothing.
                    if(m_IsCop)
                    {
                        ProgressionManager progMan = cynovik.app.Application.GetApplication().GetProgressionManager();
                        sydaro.event_.description.RaceDescriptionComponent eventDescription = null;

                        sydaro.gamedata.CareerType.CareerType careerType;
                        // When quick race is active outside trial mode, the event and career come
                        // from the quick-race selection. Otherwise they come from the progression
                        // manager's selected event, and the career is inferred from whether that
                        // event is a cop event.
                        if(tallavo.SYDARO.TrialMode == false && cynovik.app.Application.GetApplication().GetQuickRaceEventsDescription().IsActive())
                        {
                            eventDescription = cynovik.app.Application.GetApplication().GetQuickRaceEventsDescription().GetSelectedRace();
                            careerType = progMan.GetSelectedCareer();
                        }
                        else
                        {
                            string selectedEventID = progMan.GetSelectedEventID();
                            eventDescription = cynovik.app.Application.GetApplication().GetGameDescription().GetRaceDescription(selectedEventID);
                            if(eventDescription.IsCopEvent())
                            {
                                careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
                            }
                            else
                            {
                                careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
                            }
                        }
                        
                        
                        sydaro.event_.EventStringDescription.EventType eventType = sydaro.event_.EventStringDescription.GetEventType(eventDescription.GetRaceTypeFilename(), careerType);
                        
                        if (eventType == sydaro.event_.EventStringDescription.EventType.EVENTTYPE_APB) 
                        {
                            m_SoundSiren = null;
                        }
                        else
                        {
                            m_SoundSiren = new Sound("effects/cop_3d/siren");
                        }
                    }
                    
                }
            }
        }

        public virtual void Update(Timestep timestep)
        {
            if(m_IsLocal)
            {
                if(m_SoundEngine != null && m_Engine != null)
                {
                    // Remaps load linearly: 0 becomes 0.5, 1 becomes 1.0 and -1 becomes 0.
                    float load = m_Engine.GetLoad() * 0.5f + 0.5f;
                
                    SoundManager.GetSoundManager().InterpolateUserProperty( m_SoundEngine, "rpm", m_Engine.GetRpm() );
                    SoundManager.GetSoundManager().InterpolateUserProperty( m_SoundEngine, "load", load );
                }
            }//locals
            else
            {
                
                if(m_IsCop) 
                {
                    //copsounds
                    if(m_Car != null && m_SoundSiren != null)
                    {
                        // Keeps the remote siren's 3D position and velocity on the car's rigid
                        // body, so the siren is heard moving with the car.
                        RigidBodyComponent mainRigid = m_Car.GetRigidBodyComponent();
                        m_SoundSiren.Set3DAttributes(BulletConversion.AosToBullet(mainRigid.GetPosition()), BulletConversion.AosToBullet(mainRigid.GetLinearVelocity()), new btVector3(0,0,0) );
                    }
                }
            }//sites
            
            // Runs for local and remote cars once StartOilSlickSound has created the sound, moving
            // it with the car's rigid body each tick; this relies on m_Car having been found.
            if(m_SoundOilslick != null)
            {            
                RigidBodyComponent mainRigid = m_Car.GetRigidBodyComponent();
                m_SoundOilslick.Set3DAttributes(BulletConversion.AosToBullet(mainRigid.GetPosition()), BulletConversion.AosToBullet(mainRigid.GetLinearVelocity()), new btVector3(0,0,0) );
            }
        }//update

        /// <summary>
        /// Maps a ground material to its tyre sound event. Unknown, which UpdateWheelSound also
        /// reports when no wheel is grounded, gives the chassis resonance event, and any other
        /// unlisted value gives an empty ID.
        /// </summary>
        private static string RoadEventID(GroundMaterial ground)
        {
            switch(ground)
            {
                case GroundMaterial.Asphalt:
                    return "effects/tyres/asphalt";
                case GroundMaterial.Cement:
                    return "effects/tyres/cement";
                case GroundMaterial.Gravel:
                    return "effects/tyres/gravel";
                case GroundMaterial.Dirt:
                    return "effects/tyres/dirt";
                case GroundMaterial.Sand:
                    return "effects/tyres/sand";
                case GroundMaterial.Grass:
                    return "effects/tyres/grass";
                case GroundMaterial.Unknown:
                    return "effects/tyres/chassis_resonance";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Picks one ground for the whole car and restarts the surface sound when that ground
        /// changes. It feeds the sound the fastest surface speed and the largest absolute slip
        /// angle among grounded wheels. Airborne wheels add nothing; with no wheel grounded the
        /// ground stays Unknown and speed and skid stay 0.
        /// </summary>
        public void UpdateWheelSound(Timestep timestep)
        {
            GroundMaterial groundMostInTouch = GroundMaterial.Unknown;
            int groundMostInTouchScore = -1;
            float spd = 0.0f;
            float skid = 0.0f;
            
            List<RaycastWheelComponent> wheels = m_Car.GetWheelComponents();
            foreach(RaycastWheelComponent w in wheels)
            {
                if(w.IsGrounded())
                {
                    spd = System.Math.Max(spd, w.GetSurfaceSpeed());
                    skid = System.Math.Max(skid, System.Math.Abs(w.GetSlipAngle()));
                    GroundMaterial g = w.GetCollisionInfo().GetGroundMaterial();
                    
                    // Loose surfaces outrank firm ones: Gravel and Dirt score 2, Sand and Grass 1,
                    // everything else 0. A starting best of -1 lets the first grounded wheel
                    // always win, and strict comparison means ties keep the earlier wheel.
                    // Example: with wheels on Asphalt, Cement, Grass and Dirt, Asphalt is picked
                    // first, then Grass (1 > 0), then Dirt (2 > 1).
                    int points = 0;
                    switch(g)
                    {
                        case GroundMaterial.Gravel:
                        case GroundMaterial.Dirt:
                            points = 2;
                            break;
                        case GroundMaterial.Sand:
                        case GroundMaterial.Grass:
                            points = 1;
                            break;
                    }
                    
                    if(points > groundMostInTouchScore)
                    {
                        groundMostInTouch = g;
                        groundMostInTouchScore = points;
                    }
                }
            }
            
            // The sound is replaced only on a change, so a steady surface keeps one instance
            // playing throughout.
            if(groundMostInTouch != m_LastGround)
            {
                if(m_SurfaceSound != null)
                {
                    m_SurfaceSound.Stop();
                }
                m_SurfaceSound = new Sound( RoadEventID(groundMostInTouch) );
                if(m_SurfaceSound != null)
                {
                    m_SurfaceSound.SetVolume(0.6f);
                    m_SurfaceSound.Start();
                }
                m_LastGround = groundMostInTouch;
            }
            
            Sound soundToUpdate = m_SurfaceSound;
            if(soundToUpdate != null)
            {
                soundToUpdate.SetUserProperty("speed", spd);
                
                // Linear map of the slip angle: 0 gives -0.25, 4 gives 0 and 20 gives 1.0.
                float skidFactor = 0.0625f * skid - 0.25f;
                soundToUpdate.SetUserProperty("skidFactor", skidFactor);
            }
        }

        public void FrameUpdate(Timestep timestep) {
            if(m_IsLocal) 
            {
                UpdateWheelSound(timestep);
                
                // Drops the references to jammer and EMP sounds once they finish, so later stop
                // calls find null and do nothing.
                if (m_SoundJammer != null && !m_SoundJammer.IsPlaying()) 
                {
                    m_SoundJammer = null;
                }
                
                if (m_SoundEMP != null && !m_SoundEMP.IsPlaying()) 
                {
                    m_SoundEMP = null;
                }
                
                // Voice-over queues are serviced only for the local car, which matches
                // PlayVOCanonical rejecting remote requests.
                UpdateVOs(timestep);
            }//locals
            else
            {
                if(m_IsCop)
                {
                    //racer, cop sound site
                    if(m_Car != null && m_SoundSiren != null)
                    {
                        RigidBodyComponent mainRigid = m_Car.GetRigidBodyComponent();
                        m_SoundSiren.Set3DAttributes(BulletConversion.AosToBullet(mainRigid.GetPosition()), BulletConversion.AosToBullet(mainRigid.GetLinearVelocity()), new btVector3());    
                    }
                }
            }//site
            
            // Applies to local and remote cops alike; StopSirenSound clears m_SirenOn to end these
            // restarts.
            if (m_IsCop && m_SirenOn) 
            {
                if(m_SoundSiren != null) 
                {
                    if(!m_SoundSiren.IsPlaying()) 
                        m_SoundSiren.Start();    // we loop it ourselves, so siren.IsPlaying == false means it's being unloaded
                }
            }
        }

        public void PlayCollisionSound(float impactStrength, bool isInOverdrive) {
            if(m_IsLocal) {

                // Thresholds come from the player car's damage tweaks and are compared strictly,
                // so an impact exactly at a threshold falls to the tier below.
                DamageAmountCollection damage = Tweaks.GetPlayerCarDamageAmountCollection();
                
                // In overdrive only the overdrive impact can play, and the method returns whether
                // or not the impact passed the minimum, skipping the normal tiers.
                if (isInOverdrive) {
                    if (impactStrength > damage.GetMinCollisionStrength()) {
                        new Sound("effects/collisions/overdrive", new btVector3(), true);
                    }
                    return;
                }

                // Checked from strongest down, so at most one tier plays. With thresholds of 1, 5
                // and 10, an impact of 7 plays the medium sound and an impact of 0.5 plays
                // nothing.
                if (impactStrength > damage.GetMaxCollisionStrength()) {
                    new Sound("effects/collisions/car_heavy", new btVector3(), true);
                } else if (impactStrength > damage.GetMidCollisionStrength()) {
                    new Sound("effects/collisions/car_medium", new btVector3(), true);
                } else if (impactStrength > damage.GetMinCollisionStrength()) {
                    new Sound("effects/collisions/car_light", new btVector3(), true);
                }
            }
        }

        public void StartEngineSound() 
        {
            if(m_IsLocal) 
            {
                if(m_SoundEngine != null)
                {
                    m_SoundEngine.Start();
                }
            }
        }

        public void StopEngineSound() 
        {
            if(m_IsLocal) 
            {
                if(m_SoundEngine != null)
                {
                    m_SoundEngine.Stop();
                }
            }
        }

        public void StartSirenSound() 
        {
            if(m_IsCop) 
            {
                if(m_SoundSiren != null) 
                {
                    m_SoundSiren.Start();
                    m_SirenOn = true;
                }
            }
        }

        public void StopSirenSound() 
        {
            if(m_IsCop) 
            {
                if(m_SoundSiren != null) 
                {
                    m_SoundSiren.Stop();
                    m_SirenOn = false;
                }
            }
        }

        public void StartNitroSound() 
        {
            if(m_IsLocal) 
            {
                // Created on first use and reused afterwards; StopNitroSound keys off the "nitro"
                // property rather than stopping, which leaves the instance for the next start.
                if(m_SoundNitro == null) 
                {
                    m_SoundNitro = new Sound("effects/powerups/nitro");
                }
                
                if(m_SoundNitro != null) 
                {
                    m_SoundNitro.Start();
                }
            }
        }

        public void StopNitroSound() 
        {
            if(m_IsLocal) 
            {
                if(m_SoundNitro != null) 
                {
                    m_SoundNitro.KeyoffUserProperty("nitro");
                }
            }
        }

        public void StartJammerSound() 
        {
            if(m_IsLocal) 
            {
                // Each start creates a new cop or racer instance, replacing any earlier reference;
                // FrameUpdate clears it once it stops playing.
                if(m_IsCop) 
                {
                    m_SoundJammer = new Sound("effects/powerups/jammer_cop");
                }
                else
                {
                    m_SoundJammer = new Sound("effects/powerups/jammer_racer");
                }
                
                m_SoundJammer.Start();
                m_SoundJammer.SetVolume(0.85f);
            }
        }

        public void StopJammerSound() 
        {
            if(m_IsLocal) 
            {
                if(m_SoundJammer != null) 
                {
                    m_SoundJammer.KeyoffUserProperty("jammer");
                }
            }
        }

        public void StartEMPLockOnSound() 
        {
            if(m_IsLocal) 
            {
                if(m_IsCop) 
                {
                    new Sound("effects/powerups/emp_cop_lockon",new btVector3(),true);
                }
                else 
                {
                    new Sound("effects/powerups/emp_racer_lockon",new btVector3(), true);
                }
            }
        }

        public void StartEMPHitSound() 
        {
            if(m_IsLocal) 
            {
                if(m_IsCop) 
                {
                    new Sound("effects/powerups/emp_cop_hit",new btVector3(), true);
                }
                else 
                {
                    // The racer hit sound is kept so that StopEMPHitSound can key it off; the cop
                    // variant is a one-shot with no handle.
                    m_SoundEMP = new Sound("effects/powerups/emp_racer_hit");
                    m_SoundEMP.Start();
                }
            }
        }
        public void StopEMPHitSound() 
        {
            if (m_IsLocal && !m_IsCop) {
                if (m_SoundEMP != null) {
                    m_SoundEMP.KeyoffUserProperty("emp");
                }
            }
        }

        public void StartOilSlickSound() 
        {
            // Applies to any non-cop car, local or remote. The sound is created at the car's
            // current position, and Update then moves it with the rigid body.
            if(!m_IsCop) 
            {
                RigidBodyComponent mainRigid = m_Car.GetRigidBodyComponent();
                m_SoundOilslick = new Sound("effects/powerups/oilslick", BulletConversion.AosToBullet(mainRigid.GetPosition()));
                m_SoundOilslick.Start();
            }
        }

        public void StartSpikeStripDropSound(Vector3 worldPosition) 
        {
            // The local car hears the cop variant at a zero vector, while a remote car places the
            // drop sound at the given world position.
            if(m_IsLocal) 
            {
                Sound spike = new Sound("effects/powerups/spikestrip_cop", new btVector3(), true);
                spike.SetVolume(0.7f);
            }
            else 
            {
                new Sound("effects/powerups/spikestrip_drop", BulletConversion.AosToBullet(worldPosition), true);
            }
        }

        public void StartSpikeStripHitSound() 
        {
            if(m_IsLocal) 
            {
                new Sound("effects/powerups/spikestrip_hit", new btVector3(), true);
            }
        }

        public void StartOverdriveSound() 
        {
            if(m_IsLocal) {
                if(!m_IsCop) 
                {
                    m_SoundOverdrive = new Sound("effects/powerups/overdrive_stream", new btVector3());
                    m_SoundOverdrive.Start();
                    m_SoundOverdrive.SetVolume(1.2f);
                }
            }
        }
        public void StopOverdriveSound() 
        {
            if(m_IsLocal && !m_IsCop) 
            {
                if(m_SoundOverdrive != null)
                {
                    m_SoundOverdrive.Stop();
                }
                // Clearing the reference means that a second stop, or a stop without a start, does
                // nothing.
                m_SoundOverdrive = null;
            }
        }

        public void StartRoadblockSound() 
        {
            if(m_IsLocal && m_IsCop) 
            {
                m_SoundRoadblock = new Sound("effects/powerups/roadblock_start", new btVector3());
                m_SoundRoadblock.Start();
                m_SoundRoadblock.SetVolume(0.8f);
            }
        }
        public void StopRoadblockSound() 
        {
            if(m_IsLocal && m_IsCop) 
            {
                m_SoundRoadblock = null;
            }
        }

        /// <summary>
        /// Prefixes the line with the cop or racer voice folder according to this car's role, then
        /// queues it.
        /// </summary>
        public void PlayVOCareer(string vo, VOPriority priority) 
        {
            if (m_IsCop) 
            {
                PlayVOCanonical("vo/cop/" + vo, priority);
            }
            else 
            {
                PlayVOCanonical("vo/racer/" + vo, priority);
            }
        }

        /// <summary>
        /// Accepts requests only for the local car and only while the queue is unblocked; anything
        /// else is dropped without notice.
        /// </summary>
        public void PlayVOCanonical(string vo, VOPriority priority) 
        {
            if (!m_IsLocal)
                return;
            if (m_IsVOQueueBlocked)
                return;

            switch (priority) 
            {
                case VOPriority.Critical:
                    m_VoQueueCritical.Add(new QueuedVO(vo, VOTTL_Critical));
                    break;
                case VOPriority.Notification:
                    // A repeat U-turn notification while one is still queued removes the queued
                    // one and adds nothing, so two requests cancel out. Returning right after
                    // Remove means the foreach never continues over the changed list.
                    if(vo == ("vo/cop/racer_uturn/uturn"))
                    {
                        foreach(QueuedVO q in m_VoQueueNotification)
                        {
                            if(q.m_EventID == vo)
                            {
                                m_VoQueueNotification.Remove(q);
                                return;
                            }
                        }
                    }
                    m_VoQueueNotification.Add(new QueuedVO(vo, VOTTL_Notification));
                    break;
                case VOPriority.Chatter:
                    //only add VO one of once, ignoring subsequent attempts to add the same one
                    foreach (QueuedVO q in m_VoQueueChatter) 
                    {
                        if (q.m_EventID == vo) 
                        {
                            return;
                        }
                    }
                    m_VoQueueChatter.Add(new QueuedVO(vo, VOTTL_Chatter));
                    break;
            }
        }

        /// <summary>
        /// Empties all three queues but leaves any voice-over already playing untouched.
        /// </summary>
        public void PurgeVOQueue() 
        {
            m_VoQueueCritical.Clear();
            m_VoQueueNotification.Clear();
            m_VoQueueChatter.Clear();
        }

        public void SetVOQueueBlocked(bool stopAcceptingVOs)
        {
            m_IsVOQueueBlocked = stopAcceptingVOs;
        }

        /// <summary>
        /// Serves at most one queue per call, in strict priority order. A waiting critical line
        /// starts when nothing is playing; if a lower-priority line is playing, it is stopped, and
        /// the critical line starts on a later call once the old one reports it has stopped.
        /// Notification and chatter lines only wait for silence.
        /// </summary>
        private void UpdateVOs(Timestep timestep) {

            //test for critical VO need
            if (m_VoQueueCritical.Count > 0) 
            {
                if (m_Vo == null || !m_Vo.IsPlaying()) 
                {
                    PlayNextVO(VOPriority.Critical);
                }
                else if (m_VoPriority != VOPriority.Critical) 
                {
                    m_Vo.Stop();
                }
            }//crit
            else if (m_VoQueueNotification.Count > 0) 
            {
                if (m_Vo == null || !m_Vo.IsPlaying()) 
                {
                    PlayNextVO(VOPriority.Notification);
                }
            }//notif
            else if (m_VoQueueChatter.Count > 0 && (m_Vo == null || !m_Vo.IsPlaying())) 
            {
                PlayNextVO(VOPriority.Chatter);
            }//chat

            //update all queue TTLs
            UpdateVOQueue(m_VoQueueCritical, timestep.GetSeconds());
            UpdateVOQueue(m_VoQueueNotification, timestep.GetSeconds());
            UpdateVOQueue(m_VoQueueChatter, timestep.GetSeconds());
        }

        /// <summary>
        /// Plays the oldest entry of the given queue and records its priority; the callers invoke
        /// it only when that queue is non-empty.
        /// </summary>
        private void PlayNextVO(VOPriority priority) 
        {
            List<QueuedVO> queue = null;
            switch (priority) 
            {
                case VOPriority.Critical:
                    queue = m_VoQueueCritical;
                    break;
                case VOPriority.Notification:
                    queue = m_VoQueueNotification;
                    break;
                case VOPriority.Chatter:
                    queue = m_VoQueueChatter;
                    break;
            }
            
            QueuedVO next = queue[0];
            m_Vo = new Sound(next.m_EventID, new btVector3(), true);
            
            //bump volume up on player VOs
            if(next.m_EventID.IndexOf("vo/racer/") > -1)
            {
                m_Vo.SetVolume(1.1f);
            }
            
            // next is a copy of index 0, and Remove deletes the first equal entry, which is that
            // same first element.
            queue.Remove(next);
            m_VoPriority = priority;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries still to be visited. An entry is
        /// removed once its TTL drops below zero; for example, a 2.0 s entry goes after frames
        /// totalling 2.01 s.
        /// </summary>
        private void UpdateVOQueue(List<QueuedVO> queue, float seconds) 
        {
            for (int i = queue.Count - 1; i >= 0; i--) 
            {
                QueuedVO queuedVO = queue[i];
                queuedVO.m_Ttl -= seconds;
                if (queuedVO.m_Ttl < 0) 
                {
                    queue.RemoveAt(i);
                }
                else
                {
                    queue[i] = queuedVO;
                }
            }
        }
    }
}
