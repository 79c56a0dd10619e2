using System;
using System.Collections.Generic;
using sydaro.cameras;
using sydaro.car;
using cynovik.componentsold;
using sydaro.traffic;
using sydaro.layers;
using sydaro.physics;
using cynovik.app;
using cynovik.componentsold.transforms;
using Vectormath.Aos;
using cynovik.math;
using sydaro.track;
using cynovik;
using sydaro.debug;

namespace sydaro.event_.state {
    /// <summary>
    /// Cinematic that crashes the target car in slow motion. The timing of the slowdown
    /// is advanced in fixed time, because it was authored with that in mind.
    /// </summary>
    public class ExplodeCarCinematicComponent : FixedUpdateTimedCallbackComponent {
        /// <summary>
        /// The base type is FixedUpdateTimedCallbackComponent, so OnFixedUpdate drives the slowdown
        /// in fixed steps.
        /// </summary>
        private static ComponentType result = new ComponentType("ExplodeCarCinematicComponent", FixedUpdateTimedCallbackComponent.Type(), Create, Deserialize);

        private bool m_IsOutro;
        private float m_SlowdownFadeInDurationSecs;
        private float m_SlowdownDurationSecs;
        private float m_SlowdownMagnitude;
        private float m_SlowdownFadeOutDurationSecs;

        private InterpolatorFloat m_SimulationSpeed;

        private TrackPositionCameraController m_TrackPositionCameraController;
        /// <summary>
        /// One crash manager per component. OnActivate initializes it and every fixed step updates
        /// it.
        /// </summary>
        private CarCrashManager m_CarCrashManager = new CarCrashManager();

        public static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return Type();
        }

        public static Component Create() {
            return new ExplodeCarCinematicComponent();
        }

        public override void LoadData(ISceneLookup sceneDeserializer, cynovik.serialization.Object object_) {
            base.LoadData(sceneDeserializer, object_);

            // deserialize custom parameters in here
            m_IsOutro = object_.GetBoolean("IsOutro");
            // This field has two uses. OnActivate first reads the loaded value as the
            // interpolation duration. It is then reset to 0 and counts elapsed seconds in
            // OnFixedUpdate.
            m_SlowdownFadeInDurationSecs = object_.GetFloat("SlowdownFadeInDurationSecs");
            m_SlowdownDurationSecs = object_.GetFloat("SlowdownDurationSecs");
            m_SlowdownMagnitude = object_.GetFloat("SlowdownMagnitude");
            m_SlowdownFadeOutDurationSecs = object_.GetFloat("SlowdownFadeOutDurationSecs");
        }

        //
        // D E S E R I A L I Z A T I O N
        //
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer) {
            ExplodeCarCinematicComponent realComponent = (ExplodeCarCinematicComponent)component;

            realComponent.LoadData(sceneDeserializer, object_);
        }

        public ExplodeCarCinematicComponent() {
            m_IsOutro = false;
            m_SlowdownFadeInDurationSecs = 0.0f;
            m_SlowdownDurationSecs = 0.0f;
            m_SlowdownMagnitude = 0.0f;
            m_SlowdownFadeOutDurationSecs = 0.0f;

            m_SimulationSpeed = new InterpolatorFloat(1.0f);
            m_TrackPositionCameraController = null;
        }

        public override void OnFixedUpdate(Timestep timestep) {
            base.OnFixedUpdate(timestep);

            // we fix update slowdown fade in time always as it's often used as "extra buffer time" before banner appears
            m_SlowdownFadeInDurationSecs += timestep.GetSeconds();

            // calculate slowdown multiplier
            float slowdownMultiplier = 1.0f;
            // Multiplier ramp: it holds at 0.2 until 0.2 s. After that it climbs by 1/0.35 per
            // second and clamps at 1.0 from 0.48 s. Example: at 0.3 s it is 0.2 + 0.1/0.35 ≈ 0.49.
            if (m_SlowdownFadeInDurationSecs < 0.2f) {
                slowdownMultiplier = 0.2f;
            } else if (0.2f < m_SlowdownFadeInDurationSecs) {
                slowdownMultiplier = 0.2f + (m_SlowdownFadeInDurationSecs-0.2f) / 0.35f;
                if (1.0f < slowdownMultiplier)
                    slowdownMultiplier = 1.0f;
            }

            // update explosions
            m_CarCrashManager.Update(timestep);
            // The race layer timestep and the physics rate get the same value, so gameplay timing
            // and simulation slow down together.
            Application.GetApplication().GetRaceLayer().SetTimestepScale(slowdownMultiplier);
            GetOwner().GetScene().GetPhysicsWorld().SetSimulationRate(slowdownMultiplier);
        }

        public override void OnDeactivate() {
            // re-activate all traffic
            TrafficManager trafficManager = GetOwner().GetScene().GetTrafficManager();

            // A scene may have no traffic manager, so null is allowed, as in OnActivate.
            if (trafficManager != null)
                trafficManager.SetSpawnAndDestroyTraffic(true);
        }

        public override void OnActivate() {
            base.OnActivate();

            // flash
            Application.GetApplication().GetRaceLayer().PlayWhiteFlash(0.6f);

            NFSScene scene = GetOwner().GetScene();
            RaycastDriver explodeCar = GetOwner().GetTargetDriver();

            // change driver states
            if (m_IsOutro) {
                GetOwner().GetRaceLayer().GetRaceComponent().SetDriverStates(
                    RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_PHYSICS_ONLY,
                    RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_PHYSICS_ONLY,
                    RaceComponent.TrafficState.TRAFFIC_STOP_SPAWN);
            }
            else {
                GetOwner().GetRaceLayer().GetRaceComponent().SetStateForRaycastDriver(explodeCar, RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_PHYSICS_ONLY);
            }

            // crash the car
            m_CarCrashManager.Initialize(explodeCar, CarCrashManager.CarCrashType.Roll);
            explodeCar.DisableFlipFlags(4);

            // x: how far forward or backward compared to the car - positive number is forward movement
            Vector3 carTangent = explodeCar.GetTrackPositionComponent().GetSplinePointInfo().GetTangent();
            // The sign of velocity along the track tangent is +1, -1, or 0. A car at rest gives 0,
            // so x and z are 0: the camera sits at the car's distance with no relative velocity.
            float direction = Math.Sign(Vector3.dot(carTangent, explodeCar.GetRigidBodyComponent().GetLinearVelocity()));
            // Moving forward puts the camera 50 ahead along the spline, drifting back at -10.
            float x = 50.0f * direction;
            // y: how high above the track are we supposed to be
            float y = -4.0f;
            // z: how fast is our relative velocity compared to the car - positive number is forward movement
            float z = -10.0f * direction;
            // a: how fast/hard we can lerp into and out of the full velocity
            float a = 0.1f;

            // place
            TrackPositionCameraController camera = new TrackPositionCameraController();
            camera.SetTrackComponent(scene.GetTrackComponent());
            camera.SetTarget(explodeCar.GetVehicleActor().GetTransformComponent());
            camera.SetTrackSpaceVelocity(z, a);
            camera.SetHeight(Tweaks.GetCameraHeightAboveTrack());
            camera.SetFovAdjuster(true);
            camera.SetSnapToAvoidCars(true);
            TrackPositionComponent explodeCarTrackPosition = explodeCar.GetVehicleActor().GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());

            // place camera
            TrackSplineCoordinate carPosition = explodeCarTrackPosition.GetSplineCoordinate();
            // y goes in as the second TrackSplineCoordinate argument, the lateral offset, the same
            // way the spline coordinates are built elsewhere. Height comes from SetHeight.
            TrackSplineCoordinate cameraPosition = new TrackSplineCoordinate(carPosition.GetDistance() + x, y);
            scene.GetCameraControllerManager().SnapTo(camera);
            camera.SetTrackPosition(cameraPosition, explodeCarTrackPosition.GetPath());
            camera.InitPosition();

            m_TrackPositionCameraController = camera;
            // Converts seconds to milliseconds, truncated: 0.5 s becomes 500. This must run before
            // the field is reset to 0 at the end of OnActivate.
            m_SimulationSpeed.SetTargetValue(m_SlowdownMagnitude, (int)(1000.0f*m_SlowdownFadeInDurationSecs), InterpolationType.INTERP_SmoothIn);

            // identify who hit us while exploding
            Actor lastHit = null;
            CollisionInfo lastCollision = explodeCar.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type()).GetLastDamagingCollisionInfo();
            // The last damaging collision may have no other rigid body. lastHit then stays null.
            if (lastCollision.GetOtherRigidBodyComponent() != null)
                lastHit = lastCollision.GetOtherRigidBodyComponent().GetActor();

            // only animate the traffic that hit us while it's exploding, rest should be desepawned
            if (scene.GetTrafficManager() != null && m_IsOutro) {
                List<TrafficDriver> trafficDrivers = scene.GetTrafficManager().GetTrafficDrivers();

                // Every traffic driver is disabled except the one whose vehicle is lastHit.
                foreach (TrafficDriver driver in trafficDrivers) {
                    bool hitDuringExplosion = (driver.GetVehicleActor() == lastHit);
                    driver.SetEnabled(hitDuringExplosion);
                }
            }

            // set duration
            if (m_IsOutro) {
                // Only the outro replaces the trigger time. Otherwise the time loaded by the base
                // class stays in effect.
                m_SlowdownDurationSecs = Tweaks.GetInterceptorCrashSpeedupTimer() + m_SlowdownFadeOutDurationSecs;
                SetTriggerTime(Tweaks.GetOutroExplodeBannerWaitTime());
            }
            // Restarts the counter so the ramp in OnFixedUpdate measures time from activation.
            m_SlowdownFadeInDurationSecs = 0.0f;
        }
    }

}
