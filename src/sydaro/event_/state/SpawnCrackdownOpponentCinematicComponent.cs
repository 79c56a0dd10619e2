/*
 * Runs a short timed cinematic for a crackdown opponent spawn: on activation it puts drivers into
 * the crackdown cutscene state, cross-fades to a fixed camera and fades out tyre and power-up
 * sounds. The three time constants split GetCurrentTime into phases. First the camera moves from
 * behind the cop to behind the racer while simulation speed eases down. It then holds on the racer
 * at the slow rate, and finally moves back toward the cop while speed eases up. OnFixedUpdate only
 * repositions the camera, while OnFrameUpdate drives the speed, a one-time white flash and a
 * one-time cross-fade back to the in-game camera. OnFinish restores full speed and fades the
 * sounds back in.
 */
using System;
using System.Linq;
using Vectormath.Aos;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.math;
using sydaro.sound;
using sydaro.cameras;
using sydaro.track;
using sydaro.layers;
using sydaro.car;

namespace sydaro.event_.state
{
    public class SpawnCrackdownOpponentCinematicComponent : TimedCallbackComponent
    {
        /// <summary>
        /// Registers the type with its create and deserialize callbacks, with
        /// TimedCallbackComponent's type as its parent.
        /// </summary>
        private static cynovik.componentsold.ComponentType result = new ComponentType("SpawnCrackdownOpponentCinematicComponent", TimedCallbackComponent.Type(), new ComponentType.CreateCallback(SpawnCrackdownOpponentCinematicComponent.Create), new ComponentType.DeserializeCallback(SpawnCrackdownOpponentCinematicComponent.Deserialize));

        /// <summary>
        /// Phase boundaries on GetCurrentTime: 0 to 0.15 eases down and pans to the racer, 0.15 to
        /// 0.30 holds, and 0.30 to 0.43 eases up and pans back.
        /// </summary>
        private const float TIME_REACH_OPPONENT = 0.150f;
        private const float TIME_GOTO_PLAYER = 0.300f;
        private const float TIME_REACH_PLAYER = 0.430f;
        /// <summary>
        /// Lowest simulation speed, reached at TIME_REACH_OPPONENT and held until TIME_GOTO_PLAYER.
        /// </summary>
        private const float SLOW_SIMULATION_RATE = 0.075f;

        TrackSplineCoordinate m_PlayerCoordinate;
        DumbCameraController m_Camera;

        /// <summary>
        /// One-shot flags so the flash and the outro cross-fade fire only on the first frame past
        /// their times; OnReset clears them.
        /// </summary>
        bool m_FoundRacerFlash;
        bool m_CameraOutroFadeStarted;
        
        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new SpawnCrackdownOpponentCinematicComponent();
        }

        public override void LoadData(ISceneLookup sceneDeserializer, cynovik.serialization.Object object_)
        {
            base.LoadData(sceneDeserializer, object_);
        }

        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            SpawnCrackdownOpponentCinematicComponent positionComponent = (SpawnCrackdownOpponentCinematicComponent)component;
            positionComponent.LoadData(sceneDeserializer, object_);
        }

        public SpawnCrackdownOpponentCinematicComponent()
        {
            m_PlayerCoordinate = new TrackSplineCoordinate(0f, 0f);
            m_Camera = null;
            m_FoundRacerFlash = false;
            m_CameraOutroFadeStarted = false;

            // The trigger time matches the end of the last phase.
            SetTriggerTime(TIME_REACH_PLAYER);
        }

        /// <summary>
        /// Order matters: the cutscene driver states are set first, then the camera is created and
        /// cross-faded in over the first phase, then posed once so it has a position before the
        /// next fixed update.
        /// </summary>
        public override void OnActivate()
        {
            base.OnActivate();

            RaceComponent racecomponent = GetOwner().GetRaceLayer().GetRaceComponent();
            sydaro.layers.NFSScene nfsscene = GetOwner().GetScene();
            
            // Setup cinematic state
            racecomponent.SetDriverStates(RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_CRACKDOWN, RaceComponent.DriverStateMod.DRIVER_STATE_NONE, RaceComponent.TrafficState.TRAFFIC_DEFAULT);

            // Create fixed camera
            m_Camera = new DumbCameraController();
            m_Camera.SetFov(62f);
            nfsscene.GetCameraControllerManager().CrossFadeTo(m_Camera, TIME_REACH_OPPONENT, false);
            
            // Find the player's track coordinate on the main path
            RaycastDriver playerdriver = GetOwner().GetTargetDriver(CinematicTarget.TARGET_COP);
            TrackPositionComponent playerpositioncomp = playerdriver.GetTrackPositionComponent();
            m_PlayerCoordinate.SetDistance(playerpositioncomp.GetPath().MapCurrentPathToMainPath(playerpositioncomp.GetSplineCoordinate().GetDistance()));

            UpdateCamera();
            
            FadeOutSoundEffects();
        }

        public override void OnReset()
        {
            base.OnReset();

            m_FoundRacerFlash = false;
            m_CameraOutroFadeStarted = false;
        }

        public override void OnFixedUpdate(Timestep timestep)
        {
            base.OnFixedUpdate(timestep);

            UpdateCamera();
        }

        public override void OnFrameUpdate(Timestep timestep)
        {
            base.OnFrameUpdate(timestep);

            float elapsedtime = GetCurrentTime();
            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            // Elapsed 0 gives speed 1.0; reaching 0.15 leaves this branch, and the next branch
            // holds the slow rate.
            if (elapsedtime < TIME_REACH_OPPONENT)
            {
                // Slow down from full simulation speed
                float intime = 1.0f - (elapsedtime / TIME_REACH_OPPONENT);
                // intime runs from 1 down to 0, and 3t^2 - 2t^3 turns it into a smooth ramp mapped
                // onto SLOW_SIMULATION_RATE..1; for example, elapsed 0.075 gives intime 0.5, ramp
                // 0.5 and speed 0.5 * 0.925 + 0.075 = 0.5375.
                float dampTime = intime * intime * (3.0f - 2.0f * intime);
                float simulationspeed = (dampTime * (1.0f - SLOW_SIMULATION_RATE)) + SLOW_SIMULATION_RATE;
                raceLayer.SetSimulationSpeed(math.clamp(simulationspeed, SLOW_SIMULATION_RATE, 1.0f));
            }
            else if (elapsedtime < TIME_GOTO_PLAYER)
            {
                // Simulation at SLOW_SIMULATION_RATE
                raceLayer.SetSimulationSpeed(SLOW_SIMULATION_RATE);
            }
            else if (elapsedtime < TIME_REACH_PLAYER)
            {
                // Speed back up to full simulation speed
                float intime = (elapsedtime - TIME_GOTO_PLAYER) / (TIME_REACH_PLAYER - TIME_GOTO_PLAYER);
                // The same curve runs forward: elapsed 0.365 gives intime (0.365 - 0.3) / 0.13 =
                // 0.5 and speed 0.5375; past TIME_REACH_PLAYER no branch sets the speed, and
                // OnFinish resets it to 1.
                float dampTime = intime * intime * (3.0f - 2.0f * intime);
                float simulationspeed = (dampTime * (1.0f - SLOW_SIMULATION_RATE)) + SLOW_SIMULATION_RATE;
                raceLayer.SetSimulationSpeed(math.clamp(simulationspeed, SLOW_SIMULATION_RATE, 1.0f));
            }
            
            // Play opponent flash
            if (!m_FoundRacerFlash && TIME_REACH_OPPONENT <= elapsedtime)
            {
                // Fires on the first frame at or after TIME_REACH_OPPONENT, even if that frame
                // lands late.
                raceLayer.PlayWhiteFlash(0.55f);
                m_FoundRacerFlash = true;
            }

            // Start the camera controller fade when we want to
            if (!m_CameraOutroFadeStarted && TIME_GOTO_PLAYER <= elapsedtime)
            {
                // The fade length is the time left until TIME_REACH_PLAYER minus 0.05, so the
                // in-game camera returns just before the trigger; at elapsed 0.31 it is 0.43 -
                // 0.31 - 0.05 = 0.07, and a later first frame gives a shorter fade.
                GetOwner().GetScene().GetCameraControllerManager().CrossFadeToInGameCamera(TIME_REACH_PLAYER - elapsedtime - 0.05f, false);
                m_CameraOutroFadeStarted = true;
            }
        }

        public override void OnFinish()
        {
            base.OnFinish();

            // No need to reset cinematic state; it will be reset after the timer is finished

            FadeInSoundEffects();

            // Full speed is restored here, whatever the ramp last set.
            Application.GetApplication().GetRaceLayer().SetSimulationSpeed(1.0f);
        }

        private void FadeOutSoundEffects()
        {
            SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game/tyres", SoundManager.FadeSpeed.Medium, TIME_REACH_OPPONENT);
            SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game/powerups", SoundManager.FadeSpeed.Medium, TIME_REACH_OPPONENT);
        }

        private void FadeInSoundEffects()
        {
            SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game/tyres", SoundManager.FadeSpeed.Medium, 0.6f);
            SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game/powerups", SoundManager.FadeSpeed.Medium, 1.0f);
        }
        
        /// <summary>
        /// Chooses the camera pose by phase: a linear blend from behind the cop to behind the
        /// racer, then the racer alone, then a blend back; after TIME_REACH_PLAYER it leaves the
        /// camera where it was.
        /// </summary>
        private void UpdateCamera()
        {
            float elapsedtime = GetCurrentTime();
            if (elapsedtime < TIME_REACH_OPPONENT)
            {
                Vector3 copLookFrom, copLookAt;
                Vector3 raceLookFrom, raceLookAt;
                RaycastDriver copDriver = GetOwner().GetTargetDriver(CinematicTarget.TARGET_COP);
                RaycastDriver raceDriver = GetOwner().GetTargetDriver(CinematicTarget.TARGET_RACER);
                this.CalculateCameraValuesBehindDriver(copDriver, out copLookFrom, out copLookAt);
                this.CalculateCameraValuesBehindDriver(raceDriver, out raceLookFrom, out raceLookAt);

                float intime = elapsedtime / TIME_REACH_OPPONENT;
                float outtime = 1.0f - intime;
                // At elapsed 0 the camera is fully behind the cop; at 0.075 both poses weigh 0.5.
                Vector3 finalLookFrom = new Vector3((outtime * copLookFrom) + (intime * raceLookFrom));
                Vector3 finalLookAt = new Vector3((outtime * copLookAt) + (intime * raceLookAt));
                this.UpdateCamera(finalLookFrom, finalLookAt);
            }
            else if (elapsedtime < TIME_GOTO_PLAYER)
            {
                Vector3 raceLookFrom, raceLookAt;
                RaycastDriver raceDriver = GetOwner().GetTargetDriver(CinematicTarget.TARGET_RACER);
                this.CalculateCameraValuesBehindDriver(raceDriver, out raceLookFrom, out raceLookAt);
                this.UpdateCamera(raceLookFrom, raceLookAt);
            }
            else if (elapsedtime < TIME_REACH_PLAYER)
            {
                Vector3 copLookFrom, copLookAt;
                Vector3 raceLookFrom, raceLookAt;
                RaycastDriver copDriver = GetOwner().GetTargetDriver(CinematicTarget.TARGET_COP);
                RaycastDriver raceDriver = GetOwner().GetTargetDriver(CinematicTarget.TARGET_RACER);
                this.CalculateCameraValuesBehindDriver(copDriver, out copLookFrom, out copLookAt);
                this.CalculateCameraValuesBehindDriver(raceDriver, out raceLookFrom, out raceLookAt);

                float intime = (elapsedtime - TIME_GOTO_PLAYER) / (TIME_REACH_PLAYER - TIME_GOTO_PLAYER);
                float outtime = 1.0f - intime;
                // The weights are swapped compared with the first phase, so the blend starts on
                // the racer and ends on the cop.
                Vector3 finalLookFrom = new Vector3((intime * copLookFrom) + (outtime * raceLookFrom));
                Vector3 finalLookAt = new Vector3((intime * copLookAt) + (outtime * raceLookAt));
                this.UpdateCamera(finalLookFrom, finalLookAt);
            }
        }

        /// <summary>
        /// Computes a chase pose from the driver's track spline point rather than from the car
        /// actor: the camera looks at a point 0.4 above the spline position from 4 units back along
        /// the driving direction.
        /// </summary>
        private void CalculateCameraValuesBehindDriver(RaycastDriver driver, out Vector3 lookFrom, out Vector3 lookAt)
        {
            TrackPositionComponent drivertrackposition = driver.GetTrackPositionComponent();
            TrackSplinePointInfo driverSplinePointInfo = driver.GetTrackPositionComponent().GetSplinePointInfo();
            Vector3 drivertangent = driverSplinePointInfo.GetTangent();
            // Flipping the tangent for backward drivers keeps the camera behind the direction the
            // car travels.
            if (drivertrackposition.GetDirection() == TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
            {
                drivertangent = -drivertangent;
            }
            
            lookAt = driverSplinePointInfo.GetPosition();
            lookAt.mY += 0.4f;
            
            lookFrom = driverSplinePointInfo.GetPosition();
            lookFrom -= 4.0f * drivertangent;
            // This is an absolute height of 2.0, not an offset; UpdateCamera adds the track height
            // under this point when it finds one, which puts the camera 2.0 above the track.
            lookFrom.mY = 2.0f;
        }

        private void UpdateCamera(Vector3 lookFrom, Vector3 lookAt)
        {
            // Works on a new vector, so the height adjustment does not change the caller's
            // lookFrom.
            Vector3 cameraLookFrom = new Vector3(lookFrom);
            TrackComponent trackComponent = GetOwner().GetScene().GetTrackComponent();
            if (trackComponent != null)
            {
                float height = 0.0f;
                // When no height is found, the camera keeps the unadjusted Y from
                // CalculateCameraValuesBehindDriver.
                if (trackComponent.GetHeight(cameraLookFrom, ref height))
                {
                    cameraLookFrom.mY = cameraLookFrom.mY + height;
                }
            }

            // World up is +Y; the rotation comes from the matrix's upper 3x3 and the position from
            // its translation.
            Matrix4 m = Matrix4.lookAt(new Point3(cameraLookFrom), new Point3(lookAt), new Vector3(0.0f, 1.0f, 0.0f));
            Quat rotation = new Quat(m.getUpper3x3());
            m_Camera.SetPosition(m.getTranslation());
            m_Camera.SetRotation(rotation);
        }
    }
}
