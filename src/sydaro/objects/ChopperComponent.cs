/*
 * Flies a helicopter actor above a track spline, making it follow a cop car, drop in front of a
 * target car and then chase it, while aiming a searchlight at the target. Each Update looks up the
 * race objects the first time it runs. It then either snaps straight to the desired spot (after
 * ResetChopper) or runs, in order, the overhang check, the AI state machine, the desired-position
 * step and the velocity targeting. That last step feeds SignalFilters whose smoothed values
 * UpdatePositionAndOrientation integrates into spline distance, lateral offset and height. The
 * states share m_DesiredSplinePosition, m_DesiredHeightOffset, the random variance offsets and
 * m_IsInOverhang, so the order of the calls inside Update matters. OnActorAddedToScene must run
 * before the first Update and before SetTargetDriver or SetCopDriver, because it resolves the
 * position component, the searchlight and the rotor children that these methods use.
 */
using System;
using System.Linq;
using System.Text;
using sydaro.event_;
using cynovik;
using cynovik.math;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.componentsold.m3g;
using cynovik.serialization;
using Vectormath.Aos;
using sydaro.track;
using sydaro.car;
using cynovik.app;
using sydaro.layers;
using general.components;
using microedition.m3g;
using sydaro.cameras;

namespace sydaro.objects
{
    /// <summary>
    /// The chopper moves by rewriting the spline coordinate of its actor's TrackPositionComponent
    /// and the height of its transform every frame, rather than through a rigid body.
    /// </summary>
    public class ChopperComponent : UpdateComponent
    {
        /// <summary>
        /// Registers the component under the name "ChopperComponent" as a child of the
        /// UpdateComponent type, so the scene loader can build it through Create and then fill it
        /// through Deserialize.
        /// </summary>
        private static ComponentType Type_result = new ComponentType("ChopperComponent", UpdateComponent.Type(),
            new ComponentType.CreateCallback(Create), new ComponentType.DeserializeCallback(Deserialize));
        public static ComponentType Type() { return Type_result; }
        /// <summary>
        /// Returns the shared static type object, so every instance reports the registered
        /// ChopperComponent type.
        /// </summary>
        public override ComponentType GetType() { return Type(); }
        public static Component Create() { return new ChopperComponent(); }


        /// <summary>
        /// Transitions are decided in UpdateAIState. PATROL goes to FOUND_TARGET_DROP, then to
        /// FOUND_TARGET_WAIT, then to CHASING, then to TRACKING. Any state other than PATROL falls
        /// back to PATROL when the target driver becomes disabled.
        /// </summary>
        public enum AIState
        {
            AI_STATE_PATROL, // hovers high in the sky above the cop
            AI_STATE_FOUND_TARGET_DROP, // heli drops down ahead of the cop
            AI_STATE_FOUND_TARGET_WAIT, // heli waits a few seconds
            AI_STATE_CHASING, // heli attempts to catch up with a target
            AI_STATE_TRACKING, // heli stays close to the target
        }
        /** In normal chase, chopper remains about this many units above its target. */
        public const float HEIGHT_FROM_TARGET_NORMAL = 8.0f;

        /// <summary>
        /// Height above ground used in FOUND_TARGET_DROP and FOUND_TARGET_WAIT, so the chopper
        /// hangs low in front of the cop car.
        /// </summary>
        public const float HEIGHT_FROM_TARGET_SHOWING_OFF = 5.0f;

        /** When within an overhang, stay about this many units above ground. Should be about the height of the chopper above ground. */
        public const float HEIGHT_FROM_TARGET_OVERHANG = 40.0f;

        /** When stationary, stay about this many units-above-ground above ground. Should be about the height of the chopper above ground. */
        public const float HEIGHT_FROM_TARGET_PATROLLING = 40.0f;

        /** During various states, the chopper moves back and forth a bit to feel more alive. */
        public enum AnonymousEnum1
        {
            /// <summary>
            /// Every 500 ms of UpdateAIDesiredPosition, new random lateral and height offsets are
            /// rolled. They only take effect in states whose variance multiplier is 1.
            /// </summary>
            VARIENCE_OFFSET_PERIOD_MILLIS = 500,
        }

        /** Can't follow target's spline position exactly; lose our grip on it. */
        public enum AnonymousEnum2
        {
            /// <summary>
            /// When the along-spline target speed is smaller in magnitude than the current filtered
            /// speed, the filter is advanced with double the elapsed milliseconds.
            /// </summary>
            ALONG_SPLINE_DECELL_MULTIPLIER = 2,
        }

        /** When climbing, don't go up at maximum acceleration (i.e. more than gravity). */
        public enum AnonymousEnum3
        {
            /// <summary>
            /// Applied in Update when the filtered vertical velocity is below its target: the
            /// height filter is then advanced with double the elapsed milliseconds.
            /// </summary>
            CLIMB_ACCEL_MULTIPLIER = 2,
        }

        /** How long to reach desired velocities and positions. */
        public enum AnonymousEnum4
        {
            /// <summary>
            /// Passed as the time parameter of the along-spline, lateral and height velocity
            /// filters in the constructor.
            /// </summary>
            ACHEIVE_DESIRED_VELOCITY_TIME_MILLIS = 2000,
        }

        /** How long to reach desired rotation. */
        public enum AnonymousEnum5
        {
            /// <summary>
            /// Passed as the time parameter of the heading filter m_RotationRad.
            /// </summary>
            ACHEIVE_DESIRED_ROTATION_TIME_MILLIS = 3000,
        }

        /// <summary>
        /// Caps the combined along-spline and lateral target speed in UpdateControlsTarget. It is
        /// also the speed at which the forward tilt in UpdatePositionAndOrientation reaches its 45
        /// degree maximum.
        /// </summary>
        public const float MAXIMUM_LATERAL_VELOCITY = 100.0f;
        /// <summary>
        /// Together with MAXIMUM_VERTICAL_VELOCITY, clamps the height difference that
        /// UpdateControlsTarget uses directly as the vertical velocity target, giving the range -15
        /// to 10.
        /// </summary>
        public const float MINIMUM_VERTICAL_VELOCITY = -15.0f;
        public const float MAXIMUM_VERTICAL_VELOCITY = 10.0f;

        /// <summary>
        /// Releases the four rotor components found in OnActorAddedToScene and nulls them before
        /// the base class tears down. The null checks cover a component that was never added to a
        /// scene.
        /// </summary>
        public override void Destructor()
        {
            if (m_MainRotorGroup != null)
                m_MainRotorGroup.Destructor();
            m_MainRotorGroup = null;
            if (m_TailRotorGroup != null)
                m_TailRotorGroup.Destructor();
            m_TailRotorGroup = null;
            if (m_MainRotorMesh != null)
                m_MainRotorMesh.Destructor();
            m_MainRotorMesh = null;
            if (m_TailRotorMesh != null)
                m_TailRotorMesh.Destructor();
            m_TailRotorMesh = null;

            base.Destructor();
        }
        /// <summary>
        /// One scratch buffer shared by every instance. UpdateGroup fills it with a rotor
        /// orientation and copies it out at once, without allocating per frame.
        /// </summary>
        static float[] rawQuaternion = new float[4];



        public ChopperComponent()
            :
            base("ChopperComponent")
        {
            // Holds the random generator used for the variance offsets, one per chopper.
            m_Random = new System.Random();
            m_CameraManager = null;
            m_AiState = AIState.AI_STATE_PATROL;
            m_RaceComponent = null;
            m_InterceptorBaseComponent = null;
            m_SnapPosition = false;
            m_SpotlightRender = false;
            m_SpotlightActor = null;
            m_MainRotorGroup = null;
            m_TailRotorGroup = null;
            m_MainRotorMesh = null;
            m_TailRotorMesh = null;
            m_RotorAnimationTimeSecs = 0;
            m_TargetDriver = null;
            m_CopDriver = null;
            m_PositionComponent = null;


            m_VarienceOffsetMultiple = 1.0f;
            // A negative countdown makes the first UpdateAIDesiredPosition roll fresh random
            // offsets at once, because subtracting the frame time keeps it below zero.
            m_VarienceOffsetTimeLeftMillis = -1;
            m_VarienceOffsetLateral = 0.0f;
            m_VarienceOffsetHeight = 0.0f;

            m_DesiredSplinePosition = new TrackSplineCoordinate(0, 0);
            m_DesiredHeightOffset = 0.0f;
            // All three velocity filters start with a value of 0, so a new chopper is stationary
            // until UpdateControlsTarget sets targets.
            m_DesiredVelocityAlongSpline = new SignalFilter(0,
                                                            (float)AnonymousEnum4.ACHEIVE_DESIRED_VELOCITY_TIME_MILLIS,
                                                            0.0f);
            m_DesiredVelocityLateral = new SignalFilter(0,
                                                        (float)AnonymousEnum4.ACHEIVE_DESIRED_VELOCITY_TIME_MILLIS,
                                                        0.0f);
            m_DesiredVelocityHeight = new SignalFilter(0,
                                                       (float)AnonymousEnum4.ACHEIVE_DESIRED_VELOCITY_TIME_MILLIS,
                                                       0.0f);
            m_RotationRad = new SignalFilter(0,
                                             (float)AnonymousEnum5.ACHEIVE_DESIRED_ROTATION_TIME_MILLIS,
                                             0.0f);

            m_IsInOverhang = false;

            // Entering PATROL sets the desired height offset to HEIGHT_FROM_TARGET_PATROLLING, the
            // variance multiplier to 1 and the state timer to 0.
            AiStateTransition(AIState.AI_STATE_PATROL);
        }

        /// <summary>
        /// The car being chased. CHASING and TRACKING position on it, and the searchlight aims at
        /// it when it is set.
        /// </summary>
        private RaycastDriver m_TargetDriver;
        /// <summary>
        /// The car that PATROL and the two FOUND_TARGET states position relative to.
        /// </summary>
        RaycastDriver m_CopDriver;
        private TrackPositionComponent m_PositionComponent;

        /// <summary>
        /// Either 1 or 0, set per state in AiStateTransition. It gates whether the random lateral
        /// and height offsets are applied.
        /// </summary>
        private float m_VarienceOffsetMultiple;
        /// <summary>
        /// Milliseconds until the next random roll. Any value below zero triggers a roll.
        /// </summary>
        private int m_VarienceOffsetTimeLeftMillis;
        private float m_VarienceOffsetLateral;
        private float m_VarienceOffsetHeight;

        /// <summary>
        /// Where the chopper wants to be, as a distance along the track path plus a lateral offset.
        /// It is rebuilt by the per-state helpers, and the variance offset is then added on top.
        /// </summary>
        private TrackSplineCoordinate m_DesiredSplinePosition;
        private float m_DesiredHeightOffset;
        /// <summary>
        /// Filtered values of these three are velocities in units per second.
        /// UpdatePositionAndOrientation multiplies them by the frame time to move the chopper.
        /// </summary>
        private SignalFilter m_DesiredVelocityAlongSpline;
        private SignalFilter m_DesiredVelocityLateral;
        private SignalFilter m_DesiredVelocityHeight;
        /// <summary>
        /// Smoothed yaw in radians. Its target is set through SetDesiredRotationRad so that it
        /// never turns more than half a circle.
        /// </summary>
        private SignalFilter m_RotationRad;

        private System.Random m_Random;

        private CameraControllerManager m_CameraManager;

        private AIState m_AiState;
        /// <summary>
        /// Seconds since the last AiStateTransition. Only FOUND_TARGET_WAIT reads it.
        /// </summary>
        private float m_AiStateTimeSecs;

        private RaceComponent m_RaceComponent;
        /// <summary>
        /// Null when the race component is not an InterceptorBaseComponent. In that case PATROL
        /// never advances and TRACKING never returns to PATROL through the race check.
        /// </summary>
        private InterceptorBaseComponent m_InterceptorBaseComponent;

        /// <summary>
        /// Set by ResetChopper and cleared by the next Update after it has teleported the chopper.
        /// </summary>
        private bool m_SnapPosition;
        /// <summary>
        /// Read once in OnActorAddedToScene to enable the searchlight actor and on every Update to
        /// decide whether to aim it. Changing it later does not re-enable or disable the actor.
        /// </summary>
        private bool m_SpotlightRender;
        private Actor m_SpotlightActor;

        private GroupComponent m_MainRotorGroup;
        private GroupComponent m_TailRotorGroup;
        private MeshComponent m_MainRotorMesh;
        private MeshComponent m_TailRotorMesh;
        private float m_RotorAnimationTimeSecs;

        /// <summary>
        /// True when the chopper is off the track or near a track piece that forbids the chopper.
        /// It forces the overhang height and interrupts several states.
        /// </summary>
        private bool m_IsInOverhang;

        /// <summary>
        /// Expects the component built by Create, and copies the serialized LayerName into the
        /// inherited m_LayerName.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            var chopper = component as ChopperComponent;

            chopper.m_LayerName = object_.GetString("LayerName");
        }
        public override void AddRequiredComponents(Actor actor)
        {
            base.AddRequiredComponents(actor);
        }

        /// <summary>
        /// Resolves the child actors by relative path from this actor. These lookups must succeed,
        /// because their results are dereferenced here, in Update and in the Destructor.
        /// </summary>
        public override void OnActorAddedToScene(Scene scene)
        {
            base.OnActorAddedToScene(scene);

            m_PositionComponent = GetActorUnsafe().GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
            m_SpotlightActor = GetActorUnsafe().FindRelativeActor("chopper/MESH_searchlight_add/mesh");
            m_SpotlightActor.SetEnabled(m_SpotlightRender);

            // With the searchlight off, each submesh appearance of its mesh gets a fog object with
            // zero density and mode NONE. The loop compares with != and does nothing for a mesh
            // with no submeshes.
            if (m_SpotlightRender == false)
            {
                var fogNone = new Fog();
                fogNone.SetDensity(0);
                fogNone.SetMode(Fog.NONE);
                var mesh = m_SpotlightActor.GetComponent<MeshComponent>(MeshComponent.Type()).GetMesh();
                int submeshCount = mesh.GetSubmeshCount();
                for (int submeshIndex = 0; submeshIndex != submeshCount; ++submeshIndex)
                    mesh.GetAppearance(submeshIndex).SetFog(fogNone);
            }

            m_MainRotorGroup = GetActorUnsafe().FindRelativeActor("chopper/MESH_main_rotor").GetComponent<GroupComponent>(GroupComponent.Type());
            m_TailRotorGroup = GetActorUnsafe().FindRelativeActor("chopper/MESH_rear_rotor").GetComponent<GroupComponent>(GroupComponent.Type());
            m_MainRotorMesh = GetActorUnsafe().FindRelativeActor("chopper/MESH_main_rotor/mesh").GetComponent<MeshComponent>(MeshComponent.Type());
            m_TailRotorMesh = GetActorUnsafe().FindRelativeActor("chopper/MESH_rear_rotor/mesh").GetComponent<MeshComponent>(MeshComponent.Type());
        }

        public override void Update(Timestep timestep)
        {
            // The race layer is queried only once, on the first Update, because its results are
            // cached in these fields. The camera manager obtained here is needed by
            // UpdateSpotlight later in the same frame.
            if (m_RaceComponent == null)
            {
                var raceLayer = Application.GetApplication().GetRaceLayer();
                m_RaceComponent = raceLayer.GetRaceComponent();
                m_InterceptorBaseComponent = m_RaceComponent as InterceptorBaseComponent;
                m_CameraManager = raceLayer.GetNFSScene().GetCameraControllerManager();
            }

            m_AiStateTimeSecs += timestep.GetSeconds();

            // The snap path skips the overhang check, the state machine and the filters. It forces
            // the overhang height so that GetDesiredPositionY adds HEIGHT_FROM_TARGET_OVERHANG,
            // and the next normal frame recomputes m_IsInOverhang.
            if (m_SnapPosition)
            {
                UpdateAIDesiredPosition(timestep);
                m_IsInOverhang = true;
                SnapToDesiredPosition();
                m_SnapPosition = false;
            }
            else
            {
                // Order matters here. The overhang flag feeds the state checks, the state chooses
                // the desired position, and that position must exist before UpdateControlsTarget
                // turns the gap into velocity targets.
                UpdateOverhang();
                UpdateAIState();
                UpdateAIDesiredPosition(timestep);
                UpdateControlsTarget(timestep);

                // Compares magnitudes, so slowing down in either direction along the spline uses
                // the doubled time step. For example, a target of -5 against a filtered value of
                // -20 counts as slowing down.
                if (Math.Abs(m_DesiredVelocityAlongSpline.GetTargetValue()) < Math.Abs(m_DesiredVelocityAlongSpline.GetFilteredValue()))
                {
                    m_DesiredVelocityAlongSpline.Update((int)AnonymousEnum2.ALONG_SPLINE_DECELL_MULTIPLIER * timestep.GetMilliseconds());
                }
                else
                {
                    m_DesiredVelocityAlongSpline.Update(timestep.GetMilliseconds());
                }
                m_DesiredVelocityLateral.Update(timestep.GetMilliseconds());

                // Only a vertical velocity below its target, meaning one that is increasing toward
                // a climb or a smaller descent, gets the doubled step.
                if( m_DesiredVelocityHeight.GetFilteredValue() < m_DesiredVelocityHeight.GetTargetValue())
                    m_DesiredVelocityHeight.Update((int)AnonymousEnum3.CLIMB_ACCEL_MULTIPLIER * timestep.GetMilliseconds());
                else
                    m_DesiredVelocityHeight.Update(timestep.GetMilliseconds());

                m_RotationRad.Update(timestep.GetMilliseconds());
            }

            // Runs on both paths. After a snap the filters are at 0, so only the on-track
            // realignment and the heading are applied.
            UpdatePositionAndOrientation(timestep);

            if (m_SpotlightRender)
                UpdateSpotlight();

            m_RotorAnimationTimeSecs += timestep.GetSeconds();
            // Rotor time is converted to whole milliseconds for the animation. For example, 2.3456
            // s becomes 2345 ms.
            int animTimeMillis = (int)(1000 * m_RotorAnimationTimeSecs);
            UpdateGroup(m_MainRotorGroup, m_MainRotorMesh, animTimeMillis);
            UpdateGroup(m_TailRotorGroup, m_TailRotorMesh, animTimeMillis);
        }

        /// <summary>
        /// Teleports on the next Update rather than now, and drops back to PATROL. The target and
        /// cop drivers are kept.
        /// </summary>
        public void ResetChopper()
        {
            m_SnapPosition = true;
            AiStateTransition(AIState.AI_STATE_PATROL);
        }

        /// <summary>
        /// Only stores the flag. UpdateSpotlight starts or stops on the next Update, but the
        /// searchlight actor's enabled state stays as set in OnActorAddedToScene.
        /// </summary>
        public void SetSpotlightEnabled(bool enableSpotlight)
        {
            m_SpotlightRender = enableSpotlight;
        }

        public bool IsTargetDriverSet()
        {
            return m_TargetDriver != null;
        }
        /// <summary>
        /// The first non-null driver given to this method or to SetCopDriver, while the chopper has
        /// no track, attaches the chopper's position component to that driver's track and main
        /// path. Later calls only replace the driver, and passing null clears the target without
        /// touching the track.
        /// </summary>
        public void SetTargetDriver(RaycastDriver target)
        {
            m_TargetDriver = target;
            if (target != null && m_PositionComponent.GetTrackComponent() == null)
            {
                var targetTrackComponent = target.GetTrackPositionComponent().GetTrackComponent();
                m_PositionComponent.SetTrackComponent(targetTrackComponent);
                m_PositionComponent.SetPath(targetTrackComponent.GetMainPath());
            }
        }
        /// <summary>
        /// Same track adoption rule as SetTargetDriver, applied to the cop car that PATROL and the
        /// FOUND_TARGET states follow.
        /// </summary>
        public void SetCopDriver(RaycastDriver cop)
        {
            m_CopDriver = cop;
            if (cop != null && m_PositionComponent.GetTrackComponent() == null)
            {
                var copTrackComponent = cop.GetTrackPositionComponent().GetTrackComponent();
                m_PositionComponent.SetTrackComponent(copTrackComponent);
                m_PositionComponent.SetPath(copTrackComponent.GetMainPath());
            }
        }

        /// <summary>
        /// Advances the rotor group's animation to the given time, reads its orientation quaternion
        /// into the shared buffer, normalizes it and copies it onto the mesh actor's local rotation
        /// in x, y, z, w order. A group with no underlying group object is left alone.
        /// </summary>
        private void UpdateGroup(GroupComponent group, MeshComponent mesh,
            int animTimeMillis)
        {
            if (group.GetGroup() != null)
            {
                group.GetGroup().Animate(animTimeMillis);
                group.GetGroup().GetOrientationQuat(ref rawQuaternion);
                var rotorQuat = new Vector4(rawQuaternion[0], rawQuaternion[1], rawQuaternion[2], rawQuaternion[3]);
                rotorQuat = Vector4.normalize(rotorQuat);
                mesh.GetActorUnsafe().GetTransformComponent().SetLocalRotation(new
                    Quat(rotorQuat.mX, rotorQuat.mY, rotorQuat.mZ, rotorQuat.mW));
            }
        }

        private void SetDesiredRotationRad(float desiredRotationRad)
        {
            // Ensure the rotation is on the correct side of the sphere.

            float forward = m_RotationRad.GetFilteredValue();
            // These two loops shift the desired angle by whole turns until it lies within pi of
            // the current filtered heading, so the filter takes the short way round. For example,
            // with a filtered value of 3.0 and a desired value of -3.0, the first loop gives
            // 3.283, and the chopper turns 0.283 rad instead of 6.0.
            for (; desiredRotationRad < forward - (float)Math.PI; desiredRotationRad += (float)(2 * Math.PI))
            {
            }
            for (; forward + (float)Math.PI < desiredRotationRad; desiredRotationRad -= (float)(2 * Math.PI))
            {
            }
            m_RotationRad.SetTargetValue(desiredRotationRad);
        }

        /// <summary>
        /// Moves the position component to the desired spline coordinate, sets the height to the
        /// desired Y, and zeroes all three velocities so no motion carries over.
        /// </summary>
        private void SnapToDesiredPosition()
        {
            var transform = GetActorUnsafe().GetTransformComponent();
            m_PositionComponent.UpdateFromSplineCoordinate(m_DesiredSplinePosition);
            transform.SetLocalPosition(new Vector3(transform.GetLocalPosition().mX, GetDesiredPositionY(), transform.GetLocalPosition().mZ));
            m_DesiredVelocityAlongSpline.SetSteadyState(0);
            m_DesiredVelocityLateral.SetSteadyState(0);
            m_DesiredVelocityHeight.SetSteadyState(0);

            // Wraps the heading target into the range -pi to pi before settling the filter on it.
            // For example, 7.0 becomes 0.717.
            var rawRotation = m_RotationRad.GetTargetValue();
            for (; rawRotation < -(float)Math.PI; rawRotation += (float)(2 * Math.PI))
            {
            }
            for (; (float)Math.PI < rawRotation; rawRotation -= (float)(2 * Math.PI))
            {
            }
            m_RotationRad.SetSteadyState(rawRotation);
        }

        /// <summary>
        /// Off the track, the chopper is always treated as in an overhang. On the track, the
        /// current piece decides, and if it allows the chopper, points 60 tangents ahead of and
        /// behind the chopper are also probed so that it reacts before reaching a forbidding piece.
        /// </summary>
        private void UpdateOverhang()
        {
            if (m_PositionComponent.IsOnTrack() == false)
            {
                m_IsInOverhang = true;
                return;
            }

            var onTrackPiece = m_PositionComponent.GetTrackPieceComponent();
            var onForbidsChopper = onTrackPiece.ForbidsChopper();
            m_IsInOverhang = onForbidsChopper;

            if (onForbidsChopper == false)
            {
                const float POINT_FORWARD_OFFSET = 60.0f;
                var localPosition = new Vector3(GetActorUnsafe().GetTransformComponent().GetLocalPosition());
                var tangentProjected = new Vector3(POINT_FORWARD_OFFSET * m_PositionComponent.GetSplinePointInfo().GetTangent());

                var pointForward = new Vector3(localPosition + tangentProjected);
                TrackPieceComponent trackPieceForward;
                var pieceValidForward = m_PositionComponent.GetTrackComponent().GetTrackPieceComponent(
                    pointForward, out trackPieceForward);
                // A probe point that maps to no valid piece, or to a null piece, leaves the flag
                // as already set from the current piece.
                if (pieceValidForward && trackPieceForward != null && trackPieceForward.ForbidsChopper())
                {
                    m_IsInOverhang = true;
                    return;
                }

                var pointBackward = localPosition - tangentProjected;
                TrackPieceComponent trackPieceBack;
                var pieceValidBackward = m_PositionComponent.GetTrackComponent().GetTrackPieceComponent(
                    pointBackward, out trackPieceBack);
                if (pieceValidBackward && trackPieceBack != null && trackPieceBack.ForbidsChopper())
                {
                    m_IsInOverhang = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the height offset (40 in an overhang, otherwise the state's offset), the ground
        /// height and the scaled random height variance. For example, with an offset of 8, ground
        /// 5, variance 0.5 and multiplier 1, the result is 13.5.
        /// </summary>
        private float GetDesiredPositionY()
        {
            float heightOffset = m_IsInOverhang ? HEIGHT_FROM_TARGET_OVERHANG : m_DesiredHeightOffset;

            var localPosition = new Vector3(GetActorUnsafe().GetTransformComponent().GetWorldPosition());


            float desiredPositionY = 0.0f;

            float desiredGroundY = 0.0f;
            float surfaceY = 0.0f;
            // When no track height is found under the chopper, the ground height stays 0. A
            // forward probe can still raise it.
            bool heightValid = m_PositionComponent.GetTrackComponent().GetHeight(localPosition, ref surfaceY);
            if (heightValid)
                desiredGroundY = surfaceY;

            if (m_PositionComponent.IsOnTrack())
            {
                const float POINT_FORWARD_OFFSET = 15.0f;

                // Samples 15 tangents ahead in the direction of travel and keeps the higher
                // ground. For example, ground 2 under the chopper and 5 ahead gives 5, so the
                // chopper climbs before rising ground.
                switch (m_PositionComponent.GetDirection())
                {
                    case TrackCarDirection.CarDirection.DIRECTION_FORWARD:
                        Vector3 pointForward = new Vector3(localPosition);
                        pointForward += POINT_FORWARD_OFFSET * m_PositionComponent.GetSplinePointInfo().GetTangent();
                        if (m_PositionComponent.GetTrackComponent().GetHeight(pointForward, ref surfaceY))
                            desiredGroundY = Math.Max(desiredGroundY, surfaceY);
                        break;
                    case TrackCarDirection.CarDirection.DIRECTION_BACKWARD:
                        Vector3 pointBackward = new Vector3(localPosition);
                        pointBackward -= POINT_FORWARD_OFFSET * m_PositionComponent.GetSplinePointInfo().GetTangent();
                        if (m_PositionComponent.GetTrackComponent().GetHeight(pointBackward, ref surfaceY))
                            desiredGroundY = Math.Max(desiredGroundY, surfaceY);
                        break;
                }
            }

            desiredPositionY = heightOffset + desiredGroundY + m_VarienceOffsetMultiple * m_VarienceOffsetHeight;

            return desiredPositionY;
        }



        /// <summary>
        /// Resets the state timer, picks the state's height offset and variance multiplier, and
        /// sets the countdown to -1 so new random offsets are rolled on the next desired-position
        /// step.
        /// </summary>
        private void AiStateTransition(AIState aiState)
        {
            m_AiState = aiState;
            m_AiStateTimeSecs = 0;

            switch (m_AiState)
            {
                case AIState.AI_STATE_PATROL:
                    m_DesiredHeightOffset = HEIGHT_FROM_TARGET_PATROLLING;
                    break;
                case AIState.AI_STATE_FOUND_TARGET_DROP:
                case AIState.AI_STATE_FOUND_TARGET_WAIT:
                    m_DesiredHeightOffset = HEIGHT_FROM_TARGET_SHOWING_OFF;
                    break;
                case AIState.AI_STATE_CHASING:
                case AIState.AI_STATE_TRACKING:
                    m_DesiredHeightOffset = HEIGHT_FROM_TARGET_NORMAL;
                    break;
            }

            // Variance is off in FOUND_TARGET_DROP and CHASING, which keeps the arrival checks of
            // those states from being thrown off by random offsets.
            switch (m_AiState)
            {
                case AIState.AI_STATE_PATROL:
                case AIState.AI_STATE_FOUND_TARGET_WAIT:
                case AIState.AI_STATE_TRACKING:
                    m_VarienceOffsetMultiple = 1.0f;
                    break;
                default:
                    m_VarienceOffsetMultiple = 0.0f;
                    break;
            }

            m_VarienceOffsetTimeLeftMillis = -1;
        }

        private void UpdateAIState()
        {
            // In any state other than PATROL, a target that has been disabled sends the chopper
            // back to PATROL and clears the target. The switch below then sees PATROL, and with no
            // target set it stays there.
            if (m_AiState != AIState.AI_STATE_PATROL)
            {
                var targ = m_TargetDriver;
                if (targ != null && targ.IsEnabled() == false)
                {
                    AiStateTransition(AIState.AI_STATE_PATROL);
                    m_TargetDriver = null;
                }
            }

            switch (m_AiState)
            {
                case AIState.AI_STATE_PATROL:
                    // Leaving PATROL needs a target driver, an interceptor race component and that
                    // component's permission.
                    if (IsTargetDriverSet() && m_InterceptorBaseComponent != null &&
                        m_InterceptorBaseComponent.ChopperShouldLeavePatrol())
                    {
                        AiStateTransition(AIState.AI_STATE_FOUND_TARGET_DROP);
                    }
                    break;
                case AIState.AI_STATE_FOUND_TARGET_DROP:
                    {
                        const float Y_ARRIVE_POSITION_THRESHOLD = 0.25f;
                        // Arrival is tested before the overhang check, so a chopper within 0.25 of
                        // its desired height moves on to WAIT even when in an overhang. For
                        // example, desired 45.1 against an actual 44.9 gives 0.2, which counts as
                        // arrived.
                        float posYDiff = GetDesiredPositionY() - GetActorUnsafe().GetTransformComponent().GetWorldPosition().mY;
                        if (-Y_ARRIVE_POSITION_THRESHOLD <= posYDiff && posYDiff <= Y_ARRIVE_POSITION_THRESHOLD)
                        {
                            AiStateTransition(AIState.AI_STATE_FOUND_TARGET_WAIT);
                        }
                        else if (m_IsInOverhang)
                        {
                            AiStateTransition(AIState.AI_STATE_PATROL);
                        }
                    }
                    break;
                case AIState.AI_STATE_FOUND_TARGET_WAIT:
                    {
                        const float FOUND_TARGET_WAIT_TIME_SECS = 2.0f;
                        // After 2 seconds in WAIT, the chopper starts chasing. Before that, an
                        // overhang aborts to PATROL.
                        if (FOUND_TARGET_WAIT_TIME_SECS <= m_AiStateTimeSecs)
                        {
                            AiStateTransition(AIState.AI_STATE_CHASING);
                        }
                        else if (m_IsInOverhang)
                        {
                            AiStateTransition(AIState.AI_STATE_PATROL);
                        }
                    }
                    break;
                case AIState.AI_STATE_CHASING:
                    {
                        const float TRACKING_XZ_THRESHOLD_DISTANCE = 2.0f;
                        const float TRACKING_Y_THRESHOLD_DISTANCE = 1.0f;

                        // compute tracking xz
                        float trackXzDiff = m_PositionComponent.GetPath().GetSignedDistance(m_DesiredSplinePosition.GetDistance(), m_PositionComponent.GetSplineCoordinate().GetDistance());
                        float trackYDiff = GetDesiredPositionY() - GetActorUnsafe().GetTransformComponent().GetWorldPosition().mY;
                        float trackLatDiff = m_DesiredSplinePosition.GetLateralOffset() - m_PositionComponent.GetSplineCoordinate().GetLateralOffset();
                        float trackXzLenSq = trackXzDiff * trackXzDiff + trackLatDiff * trackLatDiff;
                        if (trackXzLenSq < TRACKING_XZ_THRESHOLD_DISTANCE * TRACKING_XZ_THRESHOLD_DISTANCE &&
                            Math.Abs(trackYDiff) <= TRACKING_Y_THRESHOLD_DISTANCE)
                        {
                            AiStateTransition(AIState.AI_STATE_TRACKING);
                        }
                    }
                    break;
                case AIState.AI_STATE_TRACKING:
                    // TRACKING ends back in PATROL when the interceptor race is no longer running.
                    // An overhang drops it back to CHASING, which uses the higher normal position
                    // above the target instead of ahead of it.
                    if (m_InterceptorBaseComponent != null && m_InterceptorBaseComponent.IsInRace() == false)
                    {
                        AiStateTransition(AIState.AI_STATE_PATROL);
                    }
                    else if (m_IsInOverhang)
                    {
                        // the player can become stuck on the underside of an overpass if chasing
                        AiStateTransition(AIState.AI_STATE_CHASING);
                    }
                    break;
            }

        }

        /// <summary>
        /// PATROL and the FOUND_TARGET states follow the cop driver, while CHASING and TRACKING
        /// follow the target driver. The rotation helpers read the chosen driver's position
        /// component whenever the chopper is on track, so that driver is expected to be set.
        /// </summary>
        private void UpdateAIDesiredPosition(Timestep timestep)
        {
            switch (m_AiState)
            {
                case AIState.AI_STATE_PATROL:
                    var target1 = m_CopDriver;
                    UpdateAIDesiredPositionAbove(target1);
                    // PATROL centers the chopper laterally each frame before the variance offset
                    // is added below.
                    m_DesiredSplinePosition.SetLateralOffset(0.0f);
                    UpdateAIDesiredRotationSpline(target1);
                    break;
                case AIState.AI_STATE_FOUND_TARGET_DROP:
                case AIState.AI_STATE_FOUND_TARGET_WAIT:
                    var target2 = m_CopDriver;
                    UpdateAIDesiredPositionShowingOff(target2);
                    UpdateAIDesiredRotationSpline(target2);
                    break;
                case AIState.AI_STATE_CHASING:
                    var target3 = m_TargetDriver;
                    UpdateAIDesiredPositionAbove(target3);
                    UpdateAIDesiredRotationSpline(target3);
                    break;
                case AIState.AI_STATE_TRACKING:
                    var target4 = m_TargetDriver;
                    UpdateAIDesiredPositionAhead(target4);
                    UpdateAIDesiredRotationSplineAngled(target4);
                    break;
            }

            m_VarienceOffsetTimeLeftMillis -= timestep.GetMilliseconds();

            if (m_VarienceOffsetTimeLeftMillis < 0)
            {
                m_VarienceOffsetTimeLeftMillis = (int)AnonymousEnum1.VARIENCE_OFFSET_PERIOD_MILLIS;
                const float MAX_VARIENCE_LATERAL = 4.0f;
                const float MAX_VARIENCE_HORIZONTAL = 1.0f;
                // NextDouble is in the range 0 to 1, giving a lateral offset from -4 up to 4 and a
                // height offset from -1 up to 1. For example, 0.75 gives 0.75 * 8 - 4 = 2.
                m_VarienceOffsetLateral = (float)m_Random.NextDouble() * (MAX_VARIENCE_LATERAL * 2.0f) - MAX_VARIENCE_LATERAL;
                m_VarienceOffsetHeight = (float)m_Random.NextDouble() * (MAX_VARIENCE_HORIZONTAL * 2.0f) - MAX_VARIENCE_HORIZONTAL;
            }

            // The offset is added to whatever lateral value the state's helper left. If that
            // helper did not rebuild the coordinate this frame, the addition lands on last frame's
            // value.
            m_DesiredSplinePosition.SetLateralOffset(m_DesiredSplinePosition.GetLateralOffset() + m_VarienceOffsetMultiple * m_VarienceOffsetLateral);
        }

        /// <summary>
        /// Copies the target's spline coordinate when the target is on track. Otherwise the
        /// previous desired position is kept.
        /// </summary>
        private void UpdateAIDesiredPositionAbove(RaycastDriver target)
        {
            if (target != null)
            {
                var targetPositionComponent = target.GetTrackPositionComponent();
                if (targetPositionComponent.IsOnTrack())
                {
                    m_DesiredSplinePosition = new TrackSplineCoordinate(targetPositionComponent.GetSplineCoordinate());
                }
            }
        }
        /// <summary>
        /// Places the chopper 20 units ahead of the target along its direction of travel, or 30
        /// units when m_TargetDriver is the player. The lateral offset is also rescaled by a bias
        /// that depends on the target's side of the track.
        /// </summary>
        private void UpdateAIDesiredPositionAhead(RaycastDriver target)
        {
            if (target != null)
            {
                var targetPositionComponent = target.GetTrackPositionComponent();
                if (targetPositionComponent.IsOnTrack())
                {
                    var splinePointInfo = targetPositionComponent.GetSplinePointInfo();
                    Vector3 splinePosition = new Vector3(splinePointInfo.GetPosition());

                    m_DesiredSplinePosition = new TrackSplineCoordinate(targetPositionComponent.GetSplineCoordinate());

                    float bias = 0.0f;
                    const float ZERO = 0.0001f;

                    float lateralOffset = targetPositionComponent.GetSplineCoordinate().GetLateralOffset();
                    // The final lateral value equals minus the road width times the target's
                    // offset divided by the track width on that side. For example, an offset of
                    // -3, a track width of -6 and a road width of -4 give a bias of 5 and a
                    // lateral value of 2. Widths within 0.0001 of zero leave the bias at 0 and
                    // avoid the division.
                    if (lateralOffset < 0)
                    {
                        float trackWidthMin = splinePointInfo.GetTrackWidthMin();
                        if (trackWidthMin < -ZERO)
                            bias = -splinePointInfo.GetRoadWidthMin() * (lateralOffset / trackWidthMin) - lateralOffset;
                    }
                    else
                    {
                        float trackWidthMax = splinePointInfo.GetTrackWidthMax();
                        if (ZERO < trackWidthMax)
                            bias = -splinePointInfo.GetRoadWidthMax() * (lateralOffset / trackWidthMax) - lateralOffset;
                    }

                    float forwardDistance = 20.0f;
                    if (m_TargetDriver.IsPlayer())
                        forwardDistance = 30.0f;

                    if (targetPositionComponent.GetDirection() == TrackCarDirection.CarDirection.DIRECTION_FORWARD)
                        m_DesiredSplinePosition.SetDistance(m_DesiredSplinePosition.GetDistance() + forwardDistance);
                    else
                        m_DesiredSplinePosition.SetDistance(m_DesiredSplinePosition.GetDistance() - forwardDistance);
                    m_DesiredSplinePosition.SetLateralOffset(m_DesiredSplinePosition.GetLateralOffset() + bias);
                }
            }
        }
        /// <summary>
        /// Sets the desired position 20 units ahead of the cop car in its direction of travel,
        /// keeping the car's own lateral offset.
        /// </summary>
        private void UpdateAIDesiredPositionShowingOff(RaycastDriver target)
        {
            if (target != null)
            {
                var targetPositionComponent = target.GetTrackPositionComponent();
                if (targetPositionComponent.IsOnTrack())
                {
                    var splinePointInfo = targetPositionComponent.GetSplinePointInfo();
                    var splinePosition = new Vector3(splinePointInfo.GetClosestPointOnSpline());

                    m_DesiredSplinePosition = new TrackSplineCoordinate(targetPositionComponent.GetSplineCoordinate());

                    const float forwardDistance = 20.0f;
                    if (targetPositionComponent.GetDirection() == TrackCarDirection.CarDirection.DIRECTION_FORWARD)
                        m_DesiredSplinePosition.SetDistance(m_DesiredSplinePosition.GetDistance() + forwardDistance);
                    else
                        m_DesiredSplinePosition.SetDistance(m_DesiredSplinePosition.GetDistance() - forwardDistance);
                }
            }
        }

        /// <summary>
        /// Heads along the chopper's own spline tangent, reversed when the followed car drives
        /// backward. The yaw is atan2(z, x) minus pi/2, so a tangent of (0, 0, 1) gives 0 and a
        /// tangent of (1, 0, 0) gives -pi/2.
        /// </summary>
        private void UpdateAIDesiredRotationSpline(RaycastDriver target)
        {
            if (m_PositionComponent.IsOnTrack())
            {
                Vector3 projectedTangentDesired = new Vector3(m_PositionComponent.GetSplinePointInfo().GetTangent());
                if (target.GetTrackPositionComponent().GetDirection() == TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
                    projectedTangentDesired = -projectedTangentDesired;

                SetDesiredRotationRad((float)Math.Atan2(projectedTangentDesired.mZ, projectedTangentDesired.mX) - (float)(Math.PI / 2));
            }
        }
        /// <summary>
        /// Like UpdateAIDesiredRotationSpline, but it also turns by up to 45 degrees toward the
        /// track center, depending on how far across the track the chopper sits.
        /// </summary>
        private void UpdateAIDesiredRotationSplineAngled(RaycastDriver target)
        {
            if (m_PositionComponent.IsOnTrack())
            {
                const float ZERO = 0.0001f;
                TrackSplinePointInfo splinePointInfo = m_PositionComponent.GetSplinePointInfo();
                Vector3 projectedTangentDesired = new Vector3(splinePointInfo.GetTangent());

                float lateralOffsetNormalized = 0.0f;
                float lateralOffset = m_PositionComponent.GetSplineCoordinate().GetLateralOffset();
                // The lateral offset is divided by the track width on its own side and clamped to
                // the range -1 to 1. For example, an offset of -3 with a minimum track width of -6
                // gives -0.5.
                if (lateralOffset < 0)
                {
                    float trackWidthMin = splinePointInfo.GetTrackWidthMin();
                    if (trackWidthMin < -ZERO)
                        lateralOffsetNormalized = math.clamp(lateralOffset / -trackWidthMin, -1.0f, 1.0f);
                }
                else
                {
                    float trackWidthMax = splinePointInfo.GetTrackWidthMax();
                    if (ZERO < trackWidthMax)
                        lateralOffsetNormalized = math.clamp(lateralOffset / trackWidthMax, -1.0f, 1.0f);
                }

                if (target.GetTrackPositionComponent().GetDirection() == TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
                {
                    projectedTangentDesired = -projectedTangentDesired;
                    lateralOffsetNormalized = -lateralOffsetNormalized;
                }

                const float forwardAngle = (float)(Math.PI / 2);
                const float sideAngle = (float)(45.0 * Math.PI / 180.0);
                // For example, a normalized offset of 0.5 subtracts pi/2 + pi/8 instead of pi/2.
                var sidewaysAngle = forwardAngle + lateralOffsetNormalized * sideAngle;
                SetDesiredRotationRad((float)Math.Atan2(projectedTangentDesired.mZ, projectedTangentDesired.mX) - sidewaysAngle);
            }
        }

        /// <summary>
        /// Turns the gap between the current and desired positions into target velocities, one unit
        /// per second for each unit of gap. It then leads the target by its speed along its tangent
        /// and caps the result.
        /// </summary>
        private void UpdateControlsTarget(Timestep timestep)
        {
            var target = m_TargetDriver;
            TrackSplineCoordinate coord = m_PositionComponent.GetSplineCoordinate();
            var localYPosition = GetActorUnsafe().GetTransformComponent().GetWorldPosition().mY;

            // The signed distance is negated, so the velocity points from the current distance
            // toward the desired one under the path's sign convention.
            var diffAlongSpline = -m_PositionComponent.GetPath().GetSignedDistance(
                m_DesiredSplinePosition.GetDistance(),
                coord.GetDistance());

            TrackSplineCoordinate splineDiff = new TrackSplineCoordinate(diffAlongSpline,
                m_DesiredSplinePosition.GetLateralOffset() - coord.GetLateralOffset());
            float heightDiff = GetDesiredPositionY() - localYPosition;

            if (target != null)
            {
                var projectedTargetVelocity = Vector3.dot(
                    target.GetTrackPositionComponent().GetSplinePointInfo().GetTangent(), target.GetRigidBodyComponent().GetLinearVelocity());
                splineDiff.SetDistance(splineDiff.GetDistance() + projectedTargetVelocity);
            }

            var lateralVelocityMax = MAXIMUM_LATERAL_VELOCITY;
            // A descent is limited to -15. A climb is limited to 10 and also shrinks the
            // horizontal speed cap. For example, a climb of 4 gives 100 * (1 - 0.4) = 60, and a
            // climb of 10 or more gives 0.
            if (heightDiff < 0)
            {
                heightDiff = Math.Max(MINIMUM_VERTICAL_VELOCITY, heightDiff);
            }
            else if(0 < heightDiff)
            {
                heightDiff = Math.Min(heightDiff, MAXIMUM_VERTICAL_VELOCITY);
                lateralVelocityMax *= 1- heightDiff / MAXIMUM_VERTICAL_VELOCITY;
            }

            var speedSq = splineDiff.GetDistance() * splineDiff.GetDistance() + splineDiff.GetLateralOffset() * splineDiff.GetLateralOffset();
            // Scales the along and lateral speeds together so their combined length fits the cap.
            // For example, 80 and 60 under a cap of 60 scale by 0.6 to 48 and 36. A zero gap never
            // reaches the division.
            if (lateralVelocityMax * lateralVelocityMax < speedSq)
            {
                var scale = (float)(lateralVelocityMax / Math.Sqrt(speedSq));
                splineDiff.SetDistance(scale * splineDiff.GetDistance());
                splineDiff.SetLateralOffset(scale * splineDiff.GetLateralOffset());
            }

            m_DesiredVelocityAlongSpline.SetTargetValue(splineDiff.GetDistance());
            m_DesiredVelocityLateral.SetTargetValue(splineDiff.GetLateralOffset());
            m_DesiredVelocityHeight.SetTargetValue(heightDiff);
        }

        /// <summary>
        /// Moves the chopper by the filtered velocities times the frame time, in spline space and
        /// in height, then realigns it onto the spline point and tilts it toward its direction of
        /// motion.
        /// </summary>
        private void UpdatePositionAndOrientation(Timestep timestep)
        {
            float secondsElapsed = timestep.GetSeconds();
            var transform = GetActorUnsafe().GetTransformComponent();

            // Apply motion in spline space.

            TrackSplineCoordinate splinePosition = m_PositionComponent.GetSplineCoordinate();
            var alongSplinePosition = splinePosition.GetDistance() + secondsElapsed * m_DesiredVelocityAlongSpline.GetFilteredValue();
            var lateralPosition = splinePosition.GetLateralOffset() + secondsElapsed * m_DesiredVelocityLateral.GetFilteredValue();
            TrackSplineCoordinate newSplinePosition = new TrackSplineCoordinate(alongSplinePosition, lateralPosition);
            m_PositionComponent.UpdateFromSplineCoordinate(newSplinePosition);

            var newHeight = transform.GetWorldPosition().mY + secondsElapsed * m_DesiredVelocityHeight.GetFilteredValue();
            Vector3 localPosition = new Vector3(transform.GetLocalPosition().mX, newHeight, transform.GetLocalPosition().mZ);
            transform.SetLocalPosition(localPosition);

            // Update orientation according to updated transform.

            if (m_PositionComponent.IsOnTrack())
            {
                var splinePointInfo = m_PositionComponent.GetSplinePointInfo();

                // While on track, the horizontal position is taken from the spline point of the
                // updated coordinate, and only the newly integrated height is kept.
                Vector3 pointYEqual = new Vector3(splinePointInfo.GetPosition());
                pointYEqual.mY = transform.GetWorldPosition().mY;
                transform.SetLocalPosition(pointYEqual);

                var projectedTangentDesired = new Vector3(m_DesiredVelocityAlongSpline.GetFilteredValue() * splinePointInfo.GetTangent() +
                    m_DesiredVelocityLateral.GetFilteredValue() * splinePointInfo.GetNormal());

                float lateralSpeed = (float)Math.Sqrt(projectedTangentDesired.mX * projectedTangentDesired.mX + projectedTangentDesired.mZ * projectedTangentDesired.mZ);
                const float maxRotationForwardAngle = (float)(Math.PI / 4); // 45 deg
                // The tilt angle grows with horizontal speed. For example, 50 units per second
                // gives pi/8, which is 22.5 degrees.
                var forwardAngle = maxRotationForwardAngle * (lateralSpeed / MAXIMUM_LATERAL_VELOCITY) ;
                const float lateralSpeedThreshold = 0.5f;

                // The axis (z, 0, -x) lies level and perpendicular to the motion, so rotating
                // about it tips the nose in the direction of travel.
                Vector3 rotationAxis = new Vector3(projectedTangentDesired.mZ, 0, -projectedTangentDesired.mX);
                var rotationLength = Vector3.length(rotationAxis);

                // Below a horizontal speed of 0.5 the rotation is not updated, and the chopper
                // keeps last frame's orientation, including its heading.
                if (rotationLength > lateralSpeedThreshold)
                {
                    rotationAxis /= rotationLength;
                    var desiredOrientationForwards = new Quat(Quat.rotation(forwardAngle, rotationAxis));
                    // The yaw from the filtered heading is applied about the -Y axis after the
                    // tilt.
                    desiredOrientationForwards *= Quat.rotation(m_RotationRad.GetFilteredValue(), new Vector3(0, -1, 0));
                    transform.SetLocalRotation(desiredOrientationForwards);
                }
            }
        }

        /// <summary>
        /// Aims the searchlight from the chopper at the target car's rigid body, or at a point one
        /// unit along the chopper's local (0, -0.7071, 0.7071) direction when there is no target.
        /// The up hint runs from the chopper toward the camera manager's position.
        /// </summary>
        private void UpdateSpotlight()
        {
            var choppershipTransform = new Matrix4(GetActorUnsafe().GetTransformComponent().GetLocalTransform());
            var choppershipOrientationInverse = new Matrix3(Matrix3.inverse(choppershipTransform.getUpper3x3()));
            var choppershipPosition = new Vector3(choppershipTransform.getTranslation());

            var lightTargetPosition = new Vector3();

            var target = m_TargetDriver;
            if (target == null)
            {
                lightTargetPosition = choppershipPosition + choppershipTransform.getUpper3x3() * new Vector3(0, -0.7071f, 0.7071f);
            }
            else
            {
                lightTargetPosition = target.GetRigidBodyComponent().GetTransform().getTranslation();
            }

            var diffBetweenChoAndCamera = m_CameraManager.GetTransformComponent().GetLocalPosition() - choppershipTransform.getTranslation();

            var targetOrientation = Matrix4.lookAt(new Point3(choppershipPosition), new Point3(lightTargetPosition), diffBetweenChoAndCamera);
            // Negates every element of the look-at matrix. Only its upper 3x3 part is used below.
            targetOrientation *= -1;


            // Multiplying by the inverse of the chopper's own rotation expresses the aim in the
            // chopper's local frame. The searchlight keeps its current local position.
            m_SpotlightActor.GetTransformComponent().SetLocalTransform(new Matrix4(choppershipOrientationInverse * targetOrientation.getUpper3x3(), m_SpotlightActor.GetTransformComponent().GetLocalPosition()));
        }
    }
}
