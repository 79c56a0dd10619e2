/*
 * Timed cinematic step for the escape-car intro. On activation it puts the race into a
 * cutscene-rolling state with traffic off and hands the camera to a track-following controller
 * aimed at the target driver. It also disables the cop if one exists and fades the in-game engine
 * sound category to zero. Timing comes from TimedCallbackComponent: the constructor sets a 2
 * second trigger, but a serialized TriggerTime read in the base LoadData replaces it. OnFinish
 * puts the engine category back to full volume.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.serialization;
using sydaro.car;
using sydaro.debug;
using sydaro.layers;
using sydaro.sound;
using sydaro.track;
using sydaro.cameras;
using App = cynovik.app.Application;
using Math = System.Math;
using Vector3 = Vectormath.Aos.Vector3;
using Vectormath.Aos;

namespace sydaro.event_.state
{
    public class EscapeCarCinematicComponent : TimedCallbackComponent
    {
        new public static ComponentType Type() { return TYPE; }
        public override ComponentType GetType() { return Type(); }

        public static Component Create() { return new EscapeCarCinematicComponent(); }

        public override void LoadData(ISceneLookup sceneDeserializer, cynovik.serialization.Object object_)
        {
            base.LoadData(sceneDeserializer, object_);
        }

        /// <summary>
        /// Registers the factory and deserializer with TimedCallbackComponent as the parent type.
        /// </summary>
        private static ComponentType TYPE = new ComponentType("EscapeCarCinematicComponent", TimedCallbackComponent.Type(), Create, Deserialize);

        /// <summary>
        /// The cast throws InvalidCastException if the component is of another type.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            EscapeCarCinematicComponent sndc = (EscapeCarCinematicComponent)component;

            sndc.LoadData(sceneDeserializer, object_);
        }

        public EscapeCarCinematicComponent()
        {
            SetTriggerTime(2.0f);
        }

        /// <summary>
        /// Passed, together with the X value, to SetTrackSpaceVelocity as the camera's track-space
        /// bias.
        /// </summary>
        const float trackSpaceVelocityZ = 0.1f;
        const float trackSpaceVelocityX = 0.1f;
        const float maxDistanceForFollowingTarget = 60.0f;

        public override void OnActivate()
        {
            // The base resets the timer to zero, so each activation counts its two seconds from
            // the start.
            base.OnActivate();

            //Add the Driver into the world and disable player.
            GetOwner().GetRaceLayer().GetRaceComponent().SetDriverStates(RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ROLLING,
                                                                         RaceComponent.DriverStateMod.DRIVER_STATE_DISABLED,
                                                                         RaceComponent.TrafficState.TRAFFIC_INACTIVE);

            float cameraFollowDuration = 0.0f;

            // The multiplier is zero, so distanceBehindPlayer is always 0: at 30 m/s it is 30 * 0
            // = 0. The camera is therefore placed at the driver's own distance along the spline,
            // with a side offset of 0.
            float cameraDistanceBehindPlayer = 0.0f;
            float distanceBehindPlayer = Vector3.length(GetOwner().GetTargetDriver().GetRigidBodyComponent().GetLinearVelocity())
             * cameraDistanceBehindPlayer;
            float distanceToTheSide = 0.0f;

            float trackSpaceBiasX = trackSpaceVelocityX;
            float trackSpaceBiasZ = trackSpaceVelocityZ;
            float height = Tweaks.GetCameraHeightAboveTrack();

            TrackPositionCameraController trackPosC = new TrackPositionCameraController();
            {
                NFSScene nfsScene = GetOwner().GetScene();
                trackPosC.SetTrackComponent(nfsScene.GetTrackComponent());
                trackPosC.SetTarget(GetOwner().GetTargetDriver().GetVehicleActor().GetTransformComponent());
                trackPosC.SetTrackSpaceVelocity(trackSpaceBiasX, trackSpaceBiasZ);
                trackPosC.SetHeight(height);
                trackPosC.SetSnapToAvoidCars(false);
                trackPosC.SetMaxDistanceForFollowingTarget(maxDistanceForFollowingTarget);
                trackPosC.InitPosition();

                // Reads the target vehicle's current spline coordinate and path, which the new
                // camera position is built from.
                TrackPositionComponent tpc = GetOwner().GetTargetDriver().GetVehicleActor().GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
                TrackSplineCoordinate tsc = tpc.GetSplineCoordinate();
                TrackSplineCoordinate newCoords = new TrackSplineCoordinate(
                    tsc.GetDistance() + distanceBehindPlayer,
                    distanceToTheSide);

                // The controller is handed to the camera manager with a zero cross-fade duration,
                // and its track position is set right after.
                nfsScene.GetCameraControllerManager().CrossFadeTo(trackPosC, cameraFollowDuration);
                trackPosC.SetTrackPosition(newCoords, tpc.GetPath());
            }

            if (GetOwner().GetCop() != null)
            {
                // Disable the police until after the player is done with his escape!
                GetOwner().GetCop().SetEnabled(false);
            }

            // Fades the engine category toward volume 0 at medium speed. OnFinish restores it with
            // a direct SetCategoryVolume call rather than a fade.
            SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game/engine", SoundManager.FadeSpeed.Medium, 0.0f);
        }

        public override void OnFinish()
        {
            base.OnFinish();

            SoundManager.GetSoundManager().SetCategoryVolume("sounds/in_game/engine", 1.0f);
        }
    }
}
