/*
 * Plays a cutscene timed against GetCurrentTime up to 5.75 seconds. The player's and the
 * opponent's cars are driven along the main path at constant speed, with the opponent 60 units
 * ahead when it is the racer or 60 behind when it is the cop. Meanwhile the camera swings from
 * beside the player to behind it, across to beside the opponent, holds there, and returns behind
 * the player. Fixed updates advance the shared m_PlayerCoordinate and place the cars and camera
 * from it. Frame updates drive physics time dilation, a one-off white flash and the crossfade.
 * OnFinish restores full simulation rate and launches both cars.
 */
using System;
using System.Linq;
using sydaro.cameras;
using sydaro.car;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using Vectormath.Aos;
using sydaro.track;
using sydaro.rendering;
using sydaro.layers;
using cynovik;
using cynovik.app;
using cynovik.math;
using general.math;

namespace sydaro.event_.state {
    /// <summary>
    /// Cinematic that places the opponent on the track relative to the player and shows it with the camera.
    /// </summary>
    public class SpawnOpponentCinematicComponent : TimedCallbackComponent {
        private static ComponentType result = new ComponentType("SpawnOpponentCinematicComponent", TimedCallbackComponent.Type(), Create, Deserialize);

        /// <summary>
        /// Phase boundaries in seconds: 0–2 moves from beside the player to behind it, 2–3.25 moves
        /// from behind the player to beside the opponent, 3.25–4.75 holds on the opponent, and
        /// 4.75–5.75 returns behind the player.
        /// </summary>
        private const float TIME_GOTO_OPPONENT = 2f;
        private const float TIME_REACH_OPPONENT = 3.25f;
        private const float TIME_GOTO_PLAYER = 4.75f;
        private const float TIME_REACH_PLAYER = 5.75f;
        private const float TIME_FADE_CAMERA_OUT = 0.5f;

        /// <summary>
        /// 86.4 / 3.6 = 24 m/s, used both for the scripted motion and for the launch velocity in
        /// OnFinish.
        /// </summary>
        private float CAR_VELOCITY = MathUtilities.KMHtoMS(86.4f);    // 86.4 kmh

        private CinematicTarget m_PlayerTarget;
        private CinematicTarget m_OpponentTarget;
        /// <summary>
        /// Main-path distance that both cars are placed from. Only its distance is ever changed, so
        /// the lateral offset stays at the constructor's 0.
        /// </summary>
        private TrackSplineCoordinate m_PlayerCoordinate;
        private DumbCameraController m_Camera;
        private bool m_FoundRacerFlash;
        private bool m_CameraOutroFadeStarted;

        public static ComponentType Type() {
            return result;
        }

        public override ComponentType GetType() {
            return Type();
        }

        public static Component Create() {
            return new SpawnOpponentCinematicComponent();
        }

        public override void LoadData(ISceneLookup sceneDeserializer, cynovik.serialization.Object object_) {
            base.LoadData(sceneDeserializer, object_);
        }

        //
        // D E S E R I A L I Z A T I O N
        //
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer) {
            SpawnOpponentCinematicComponent realComponent = (SpawnOpponentCinematicComponent)component;

            realComponent.LoadData(sceneDeserializer, object_);
        }

        public SpawnOpponentCinematicComponent() {
            m_PlayerTarget = CinematicTarget.TARGET_DEFAULT;
            m_OpponentTarget = CinematicTarget.TARGET_DEFAULT;
            m_PlayerCoordinate = new TrackSplineCoordinate(0.0f, 0.0f);
            m_Camera = null;
            m_FoundRacerFlash = false;
            m_CameraOutroFadeStarted = false;

            // The trigger time is the end of the last camera phase.
            SetTriggerTime(TIME_REACH_PLAYER);
        }

        public override void OnActivate() {
            base.OnActivate();

            // set driver states
            RaceComponent rc = GetOwner().GetRaceLayer().GetRaceComponent();
            NFSScene scene = GetOwner().GetScene();
            rc.SetDriverStates(RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ANIMATED, RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ANIMATED, RaceComponent.TrafficState.TRAFFIC_INACTIVE);

            // lock in player and who are we targeting?
            float minFov = 62.0f;
            m_Camera = new DumbCameraController();
            m_Camera.SetFov(minFov);
            scene.GetCameraControllerManager().SnapTo(m_Camera);
            // The opponent always takes the other role: a cop player gets a racer opponent, and a
            // racer player gets a cop opponent.
            if (rc.GetLocalDriver().IsCop()) {
                m_PlayerTarget = CinematicTarget.TARGET_COP;
                m_OpponentTarget = CinematicTarget.TARGET_RACER;
            } else {
                m_PlayerTarget = CinematicTarget.TARGET_RACER;
                m_OpponentTarget = CinematicTarget.TARGET_COP;
            }
            RaycastDriver playerDriver = GetOwner().GetTargetDriver(m_PlayerTarget);
            TrackPositionComponent playerTrackComponent = playerDriver.GetTrackPositionComponent();
            // Stored as a main-path distance because UpdateCarOnSpline places both cars on the
            // main path.
            m_PlayerCoordinate.SetDistance(playerTrackComponent.GetPath().MapCurrentPathToMainPath(playerTrackComponent.GetSplineCoordinate().GetDistance()));

            // Places the cars and camera at once, so the first frame already shows the cutscene
            // framing. The zero timestep selects the MoveCar overload without a timestep.
            UpdateCarsOnSpline(new Timestep(0));
            UpdateCamera();
        }

        /// <summary>
        /// Clearing these flags lets the flash and crossfade fire again if the cinematic runs once
        /// more.
        /// </summary>
        public override void OnReset() {
            base.OnReset();

            m_FoundRacerFlash = false;
            m_CameraOutroFadeStarted = false;
        }

        public override void OnFixedUpdate(Timestep timestep) {
            base.OnFixedUpdate(timestep);

            // Advances the scripted distance by speed times step; for example, 24 m/s over a 0.02
            // s step moves 0.48.
            m_PlayerCoordinate.SetDistance(m_PlayerCoordinate.GetDistance() + CAR_VELOCITY * timestep.GetSeconds());

            UpdateCarsOnSpline(timestep);
            UpdateCamera();
        }

        public override void OnFrameUpdate(Timestep timestep) {
            base.OnFrameUpdate(timestep);

            // time dilation
            float time = GetCurrentTime();
            // Simulation rate per phase: 1 until 2 s, then falling linearly to 0 by 3.25 s (0.5 at
            // 2.625 s), then held at 0.05 during the opponent hold, then rising linearly from 0 to
            // 1 by 5.75 s. At or after 5.75 s this method leaves the rate unchanged, and OnFinish
            // sets it back to 1.
            if (time < TIME_GOTO_OPPONENT) {
                GetOwner().GetScene().GetPhysicsWorld().SetSimulationRate(1.0f);
            } else if (time < TIME_REACH_OPPONENT) {
                float dilationAlpha = (time - TIME_GOTO_OPPONENT) / (TIME_REACH_OPPONENT - TIME_GOTO_OPPONENT);
                GetOwner().GetScene().GetPhysicsWorld().SetSimulationRate(1.0f - math.clamp(dilationAlpha, 0.0f, 1.0f));
            } else if (time < TIME_GOTO_PLAYER) {
                GetOwner().GetScene().GetPhysicsWorld().SetSimulationRate(0.05f);
            } else if (time < TIME_REACH_PLAYER) {
                float dilationAlpha = (time - TIME_GOTO_PLAYER) / (TIME_REACH_PLAYER - TIME_GOTO_PLAYER);
                GetOwner().GetScene().GetPhysicsWorld().SetSimulationRate(math.clamp(dilationAlpha, 0.0f, 1.0f));
            }

            // "camera flash" and fade out are kind of thrown in
            if (!m_FoundRacerFlash && TIME_REACH_OPPONENT <= time) {
                // Fires on the first frame at or after 3.25 s; the flag set next keeps it from
                // repeating.
                Application.GetApplication().GetRaceLayer().PlayWhiteFlash(0.55f);
                m_FoundRacerFlash = true;
            }
            if (!m_CameraOutroFadeStarted && TIME_REACH_PLAYER - TIME_FADE_CAMERA_OUT <= time) {
                // Starts at 5.25 s and fades over the remaining time minus 0.05 s. For example, if
                // first reached at exactly 5.25 s the fade lasts 0.45 s and ends just before 5.75
                // s.
                GetOwner().GetScene().GetCameraControllerManager().CrossFadeToInGameCamera(TIME_REACH_PLAYER - time - 0.05f);
                m_CameraOutroFadeStarted = true;
            }
        }

        public override void OnFinish() {
            base.OnFinish();
            GetOwner().GetScene().GetPhysicsWorld().SetSimulationRate(1.0f);

            // give cars initial movement
            RaycastDriver playerDriver = GetOwner().GetTargetDriver(m_PlayerTarget );
            RaycastDriver opponentDriver = GetOwner().GetTargetDriver(m_OpponentTarget);
            // Both cars get the same 24 m/s that the scripted motion used, pointed along their
            // current facing.
            ApplyCarSpeed(playerDriver, CAR_VELOCITY);
            ApplyCarSpeed(opponentDriver, CAR_VELOCITY);
        }

        private void UpdateCarsOnSpline(Timestep timestep) {
            RaycastDriver playerDriver = GetOwner().GetTargetDriver(m_PlayerTarget);
            UpdateCarOnSpline(timestep, playerDriver, 0.0f);
            RaycastDriver opponentDriver = GetOwner().GetTargetDriver(m_OpponentTarget);
            // The player sits at offset 0. A racer opponent is placed 60 ahead and a cop opponent
            // 60 behind, so the cop is always the trailing car.
            if (m_OpponentTarget == CinematicTarget.TARGET_RACER)
                UpdateCarOnSpline(timestep, opponentDriver, 60.0f);
            else if (m_OpponentTarget == CinematicTarget.TARGET_COP)
                UpdateCarOnSpline(timestep, opponentDriver, -60.0f);
        }

        private void UpdateCarOnSpline(Timestep timestep, RaycastDriver driver, float offset) {
            TrackPositionComponent driverTrackPosition = driver.GetTrackPositionComponent();
            PathComponent path = driverTrackPosition.GetPath().GetMainPath();

            TrackSplineCoordinate coordinate = new TrackSplineCoordinate(m_PlayerCoordinate.GetDistance() + offset, m_PlayerCoordinate.GetLateralOffset());
            float pathLength = path.GetLength();
            // Wraps the distance into [0, pathLength). With a length of 1000, a player at 30 and
            // an offset of -60 give -30, which wraps to 970.
            while (coordinate.GetDistance() < 0)
                coordinate.SetDistance(coordinate.GetDistance() + pathLength);
            while (pathLength <= coordinate.GetDistance())
                coordinate.SetDistance(coordinate.GetDistance() - pathLength);

            TrackSplinePointInfo info = path.GetSplinePointInfo(coordinate);
            // The columns are the path normal, world up and the negated tangent. ApplyCarSpeed
            // later reads the negated third column back as the driving direction.
            Matrix4 transform = new Matrix4(new Matrix3(info.GetNormal(), new Vector3(0.0f, 1.0f, 0.0f), -info.GetTangent()), info.GetPosition());
            if (0 < timestep.GetMilliseconds())
                CutscenePlayer.MoveCar(timestep, driverTrackPosition.GetTrackComponent(), driver, transform);
            else
                CutscenePlayer.MoveCar(driverTrackPosition.GetTrackComponent(), driver, transform);
        }

        private void UpdateCamera() {
            float time = GetCurrentTime();
            // Each phase blends two camera poses by time. At or after 5.75 s no branch runs, and
            // the camera keeps its last pose.
            if (time < TIME_GOTO_OPPONENT) {
                // short fading transition from player to opponent
                RaycastDriver playerDriver = GetOwner().GetTargetDriver(m_PlayerTarget);
                Vector3 sideLookFrom, sideLookAt, behindLookFrom, behindLookAt;
                CalculateCameraValuesSideOfDriver(playerDriver, out sideLookFrom, out sideLookAt);
                CalculateCameraValuesBehindDriver(playerDriver, out behindLookFrom, out behindLookAt);
                // Squared ease from the side view to the behind view. At 0 s the camera is fully
                // at the side; at 1 s alpha is 0.25, so it is three quarters of the way behind.
                float alpha = 1.0f - time / TIME_GOTO_OPPONENT;
                alpha = alpha * alpha;
                float beta = 1.0f - alpha;
                Vector3 lookFrom = new Vector3(alpha * sideLookFrom + beta * behindLookFrom);
                Vector3 lookAt = new Vector3(alpha * sideLookAt + beta * behindLookAt);
                UpdateCamera(lookFrom, lookAt);
            } else if (time < TIME_REACH_OPPONENT) {
                // camera gets positioned outside of sight from behind player to alongside opponent
                RaycastDriver playerDriver = GetOwner().GetTargetDriver(m_PlayerTarget);
                RaycastDriver opponentDriver = GetOwner().GetTargetDriver(m_OpponentTarget);
                Vector3 behindLookFrom, behindLookAt, sideLookFrom, sideLookAt;
                CalculateCameraValuesBehindDriver(playerDriver, out behindLookFrom, out behindLookAt);
                CalculateCameraValuesSideOfDriver(opponentDriver, out sideLookFrom, out sideLookAt);
                // Linear blend; for example, at 2.625 s the camera is half behind the player and
                // half beside the opponent.
                float alpha = (time - TIME_GOTO_OPPONENT) / (TIME_REACH_OPPONENT - TIME_GOTO_OPPONENT);
                float beta = 1.0f - alpha;
                Vector3 lookFrom = new Vector3(beta * behindLookFrom + alpha * sideLookFrom);
                Vector3 lookAt = new Vector3(beta * behindLookAt + alpha * sideLookAt);
                UpdateCamera(lookFrom, lookAt);
            } else if (time < TIME_GOTO_PLAYER) {
                // hold on opponent
                RaycastDriver opponentDriver = GetOwner().GetTargetDriver(m_OpponentTarget);
                Vector3 sideLookFrom, sideLookAt;
                CalculateCameraValuesSideOfDriver(opponentDriver, out sideLookFrom, out sideLookAt);
                UpdateCamera(sideLookFrom, sideLookAt);
            } else if (time < TIME_REACH_PLAYER) {
                // short fading transition from opponent to player
                RaycastDriver playerDriver = GetOwner().GetTargetDriver(m_PlayerTarget);
                RaycastDriver opponentDriver = GetOwner().GetTargetDriver(m_OpponentTarget);
                Vector3 behindLookFrom, behindLookAt, sideLookFrom, sideLookAt;
                CalculateCameraValuesBehindDriver(playerDriver, out behindLookFrom, out behindLookAt);
                CalculateCameraValuesSideOfDriver(opponentDriver, out sideLookFrom, out sideLookAt);
                // Linear blend from beside the opponent at 4.75 s to behind the player at 5.75 s.
                float alpha = (time - TIME_GOTO_PLAYER) / (TIME_REACH_PLAYER - TIME_GOTO_PLAYER);
                float beta = 1.0f - alpha;
                Vector3 lookFrom = new Vector3(alpha * behindLookFrom + beta * sideLookFrom);
                Vector3 lookAt = new Vector3(alpha * behindLookAt + beta * sideLookAt);
                UpdateCamera(lookFrom, lookAt);
            }
        }

        private void CalculateCameraValuesBehindDriver(RaycastDriver driver, out Vector3 lookFrom, out Vector3 lookAt) {
            TrackPositionComponent driverTrackPosition = driver.GetTrackPositionComponent();
            TrackSplinePointInfo driverSplineInfo = driverTrackPosition.GetSplinePointInfo();

            lookAt = driverSplineInfo.GetPosition();
            lookAt.mY += 0.4f;

            lookFrom = driverSplineInfo.GetPosition();
            // Steps back 3.25 units, the value of TIME_REACH_OPPONENT, against the path tangent.
            lookFrom = lookFrom - TIME_REACH_OPPONENT * driverSplineInfo.GetTangent();
            // The height is an absolute 1.6 here. UpdateCamera adds the track height under this
            // point, which puts the camera 1.6 above the surface when a height is found.
            lookFrom.mY = 1.6f;
        }

        private void CalculateCameraValuesSideOfDriver(RaycastDriver driver, out Vector3 lookFrom, out Vector3 lookAt) {
            TrackPositionComponent driverTrackPosition = driver.GetTrackPositionComponent();
            TrackSplinePointInfo driverSplineInfo = driverTrackPosition.GetSplinePointInfo();

            lookAt = driverSplineInfo.GetPosition();
            lookFrom = driverSplineInfo.GetPosition();
            // Places the camera 3 back along the tangent and 1.25 out along the normal, at the
            // same 1.6 height, looking at the driver's spline point.
            lookFrom = lookFrom - 3.0f * driverSplineInfo.GetTangent();
            lookFrom = lookFrom + 1.25f * driverSplineInfo.GetNormal();
            lookFrom.mY = 1.6f;
        }

        private void UpdateCamera(Vector3 lookFrom, Vector3 lookAt) {

            Vector3 lookFromPosition = new Vector3(lookFrom);
            TrackComponent trackComponent = GetOwner().GetScene().GetTrackComponent();
            if (trackComponent != null) {
                float height = 0.0f;
                // Only the eye position gets the track height added. lookAt keeps the raw spline
                // height, plus 0.4 for the behind view.
                if (trackComponent.GetHeight(lookFromPosition, ref height))
                    lookFromPosition.mY += height;
            }

            // Builds a look-at matrix with world up and copies its translation and rotation into
            // the DumbCameraController.
            Matrix4 targetTransform = Matrix4.lookAt(new Point3(lookFromPosition), new Point3(lookAt), new Vector3(0.0f, 1.0f, 0.0f));
            Quat rotation = new Quat(targetTransform.getUpper3x3());
            m_Camera.SetPosition(targetTransform.getTranslation());
            m_Camera.SetRotation(rotation);
        }

        private void ApplyCarSpeed(RaycastDriver driver, float speed) {
            Actor vehicle = driver.GetVehicleActor();
            sydaro.physics.RigidBodyComponent rbc = vehicle.GetComponent<sydaro.physics.RigidBodyComponent>(sydaro.physics.RigidBodyComponent.Type());
            TransformComponent tc = vehicle.GetComponent<TransformComponent>(TransformComponent.Type());

            // Cars lacking either component are left untouched.
            if (rbc != null && tc != null) {
                Vector3 direction;
                Vector4 translationAndDir = tc.GetWorldTransform().mCol2;
                // Uses the negated third column of the world transform, which matches the negated
                // tangent UpdateCarOnSpline wrote. The launch therefore follows the path while the
                // car still faces that way, and angular velocity is zeroed.
                direction = -(translationAndDir.getXYZ());

                rbc.SetLinearVelocity(direction*speed);
                rbc.SetAngularVelocity(new Vector3(0f));
            }
        }
    }

}
