/*
 * Paces and steers a pursuing car relative to one target driver. Each update first measures the
 * signed track distance to the rubber-banding target, then updates a manager of weighted actions
 * (pursue, bash, spike strip, roadblock, EMP, block), then runs the base controller. The manager
 * can supply lateral offsets before and after traffic handling, plus a distance shift for rubber
 * banding. Rubber banding turns that distance, both speeds and the target's boost state into
 * accelerator and brake positions. Difficulty blends the driving parameters and the action weights
 * between easy and hard tweak values.
 */
using System;
using System.Linq;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;
using sydaro.layers;
using sydaro.physics;
using sydaro.track;
using sydaro.traffic;
using general;
using sydaro.debug;
using Vectormath.Aos;
using general.math;
using cynovik;
using general.components;
using sydaro.cameras;
using cynovik.math;
using sydaro.powerups;
using sydaro.driveractions;
using sydaro.queries;
using Event = cynovik.Event;
using Vector3 = Vectormath.Aos.Vector3;
using Vector4 = Vectormath.Aos.Vector4;

using Matrix4 = Vectormath.Aos.Matrix4;

namespace sydaro.car
{
    /// <summary>
    /// High-level AI controller for cop cars.
    /// </summary>
    public class InterceptorCopAIController : AICarController
    {
        /// <summary>
        /// The numeric value of each member is the id under which its action is registered, started
        /// and weighted, so every call to the manager casts the same member to int.
        /// </summary>
        private enum Actions
        {
            Pursue,
            Bash,
            SpikeStrip,
            Roadblock,
            EMP,
            Block
        }

        /// <summary>
        /// Builds a forwards-driving controller that ignores racers, and registers the same six
        /// actions as the other constructor under their Actions ids.
        /// </summary>
        public InterceptorCopAIController(TrafficManager trafficManager)
            : base(trafficManager, SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards, false)
        {
            m_ActionManager = new CopAIActionManager(this);
            m_RubberBanding = new CopAIRubberBanding();

            SetIgnoreRacers(true);

            CopAIAction pursueAction = new PursueCopAIAction(8.5f, 2.0f);

            CopAIAction bashAction = new BashCopAIAction();
            CopAIAction spikeAction = new SpikeStripCopAIAction();
            CopAIAction roadblockAction = new RoadblockCopAIAction();
            CopAIAction empAction = new EMPCopAIAction();
            CopAIAction blockAction = new BlockCopAIAction();

            m_ActionManager.AddAction((int)Actions.Pursue, pursueAction);
            m_ActionManager.AddAction((int)Actions.Bash, bashAction);
            m_ActionManager.AddAction((int)Actions.SpikeStrip, spikeAction);
            m_ActionManager.AddAction((int)Actions.Roadblock, roadblockAction);
            m_ActionManager.AddAction((int)Actions.EMP, empAction);
            m_ActionManager.AddAction((int)Actions.Block, blockAction);
        }

        /// <summary>
        /// Same setup as the forwards constructor, except that the caller picks the track
        /// direction, which CalculateSignedDistanceToTarget later uses to flip the sign of the
        /// distance.
        /// </summary>
        public InterceptorCopAIController(TrafficManager trafficManager, SteeringAssistController.TrackDirection trackDirection)
            : base(trafficManager, trackDirection, false)
        {
            m_ActionManager = new CopAIActionManager(this);
            m_RubberBanding = new CopAIRubberBanding();

            SetIgnoreRacers(true);

            CopAIAction pursueAction = new PursueCopAIAction(8.5f, 2.0f);

            CopAIAction bashAction = new BashCopAIAction();
            CopAIAction spikeAction = new SpikeStripCopAIAction();
            CopAIAction roadblockAction = new RoadblockCopAIAction();
            CopAIAction empAction = new EMPCopAIAction();
            CopAIAction blockAction = new BlockCopAIAction();

            m_ActionManager.AddAction((int)Actions.Pursue, pursueAction);
            m_ActionManager.AddAction((int)Actions.Bash, bashAction);
            m_ActionManager.AddAction((int)Actions.SpikeStrip, spikeAction);
            m_ActionManager.AddAction((int)Actions.Roadblock, roadblockAction);
            m_ActionManager.AddAction((int)Actions.EMP, empAction);
            m_ActionManager.AddAction((int)Actions.Block, blockAction);
        }

        /// <summary>
        /// Returns the value cached at the start of the latest OnUpdate, not a fresh measurement.
        /// </summary>
        public float GetSignedDistanceToTarget()
        {
            return m_SignedDistanceToTarget;
        }

        public bool IsGoingSameDirectionAsTarget()
        {
            return IsGoingSameDirectionAsDriver(GetTarget());
        }

        /// <summary>
        /// Returns the driver given to SetTarget, which stays null until SetTarget is called.
        /// </summary>
        public RaycastDriver GetTarget()
        {
            return m_ManualTarget;
        }

        /// <summary>
        /// Produces a lateral offset beside the target for overtaking. It returns false and leaves
        /// lateralOffset untouched when the car is already far enough past the target in the
        /// desired direction, when it is too far from the target along the track, or when the
        /// target is too far to the side to be in the way.
        /// </summary>
        public bool CalculatePassingLateralOffset(ref float lateralOffset, float desiredSignedDistanceToTarget)
        {
            RaycastDriver target;
            TrackSplineCoordinate targetCoordinate;
            float targetLateralOffset;
            float minPassedTargetDistance;
            float signedDistanceToTarget;
            bool passedTarget;
            float lateralPassingOffsetMagnitude;
            float aiControlledLateralOffset;
            float direction;
            float trackWidth;
            float passingLateralOffset;

            target = GetTarget();
            targetCoordinate = target.GetTrackPositionComponent().GetSplineCoordinate();

            // Calculate target lateral offset
            targetLateralOffset = targetCoordinate.GetLateralOffset() - GetTrackPositionComponent().GetSplineCoordinate().GetLateralOffset();

            // Make sure we haven't passed our target
            minPassedTargetDistance = Tweaks.GetAiCopMinPassedTargetDistance();
            signedDistanceToTarget = GetSignedDistanceToTarget();
            // Passed means the current distance has the same sign as the desired one and exceeds
            // the margin: for example, desired +5, current +8 and a margin of 3 make the method
            // return false.
            passedTarget = cynovik.math.math.sign(desiredSignedDistanceToTarget) == cynovik.math.math.sign(signedDistanceToTarget)
                && Math.Abs(signedDistanceToTarget) > minPassedTargetDistance;
            if (passedTarget)
            {
                return false;
            }

            // Check for close proximity and if we're in a good spot to pass
            if (Math.Abs(GetSignedDistanceToTarget()) > Tweaks.GetAiCopMinLateralPassingDistance())
            {
                return false;
            }
            // targetLateralOffset is measured relative to this car, so passing is only worked out
            // when the target sits within this many units to either side.
            lateralPassingOffsetMagnitude = Tweaks.GetAiCopLateralPassingOffset();
            if (Math.Abs(targetLateralOffset) > lateralPassingOffsetMagnitude)
            {
                return false;
            }

            // Calculate direction to go, awawy from target.
            aiControlledLateralOffset = GetTrackPositionComponent().GetSplineCoordinate().GetLateralOffset();
            // Negating the sign points the offset to the side opposite the target, as seen from
            // this car.
            direction = -cynovik.math.math.sign(targetLateralOffset);

            // Make sure we don't go off track
            if (direction <= 0.0f)
            {
                TrackSplinePointInfo trackInfo;

                trackInfo = GetTrackPositionComponent().GetSplinePointInfo();
                // A direction of zero or below uses the minimum track width edge, and a positive
                // one uses the maximum; only the absolute value is compared below.
                trackWidth = trackInfo.GetTrackWidthMin();
            }
            else
            {
                trackWidth = GetTrackPositionComponent().GetSplinePointInfo().GetTrackWidthMax();
            }

            // Calculate passing offset, pass on the other side if it would leave the track
            passingLateralOffset = targetCoordinate.GetLateralOffset() + (direction * lateralPassingOffsetMagnitude);
            // Example: with the target at lateral 1.0, this car at 0.0 and a passing offset of 2,
            // direction is -1 and the aim is 1.0 - 2.0 = -1.0; it flips to 1.0 + 2.0 = 3.0 only if
            // 1.0 exceeds that edge's absolute width.
            if (Math.Abs(passingLateralOffset) > Math.Abs(trackWidth))
            {
                direction = -direction; // swap direction
                passingLateralOffset = targetCoordinate.GetLateralOffset() + (direction * lateralPassingOffsetMagnitude);
            }
            lateralOffset = passingLateralOffset;

            return true;
        }

        protected override void OnSetVehicle()
        {
            base.OnSetVehicle();
            // Pursue is started once a vehicle is assigned, after the base has finished its own
            // setup.
            m_ActionManager.StartAction((int)Actions.Pursue);
        }

        protected override void OnUpdate(Timestep timestep)
        {
            // The distance is refreshed before the action manager updates, so actions and
            // GetSignedDistanceToTarget callers see this frame's value.
            m_SignedDistanceToTarget = CalculateSignedDistanceToTarget();

            m_ActionManager.Update(timestep);
            base.OnUpdate(timestep);
        }

        /// <summary>
        /// Reads the other body's collision group but returns true whatever was hit.
        /// </summary>
        protected override bool OnCarCollision(Event e)
        {
            OnCollisionEnterEvent collisionEvent = e as OnCollisionEnterEvent;
            RigidBodyComponent otherRB = collisionEvent.GetCollisionInfo().GetOtherRigidBodyComponent();

            int otherCollisionGroup = otherRB.GetCollisionGroup();

            return true;
        }

        protected override void OnUpdateRubberBanding(Timestep timestep)
        {
            // Use the normal cornering speed.
            SetCorneringSpeedScale(1.0f);
            // Distances and speeds here come from the rubber-banding target, which can differ from
            // the driver set by SetTarget.
            RaycastDriver target = GetRubberBandingTarget();

            float targetSpeed = target.GetRaycastCarComponent().GetSpeed();
            float mySpeed = GetRaycastCarComponent().GetSpeed();
            float maxSpeed = GetRaycastCarComponent().GetEngineComponent().GetScaledMaxSpeed();

            // The manager's offset shifts the distance used both for the braking check and for
            // rubber banding; for example, an actual distance of 12 with an offset of -4 is
            // treated as 8.
            float signedDistanceToTarget = m_SignedDistanceToTarget + m_ActionManager.CalculateRubberBandingOffset();
            float accelPosition = 1.0f;
            float brakePosition = 0.0f;
            bool isTargetInNos = false;
            EngineComponent engineComponent = target.GetRaycastCarComponent().GetEngineComponent();
            if (engineComponent != null)
            {
                // Either nitro or overdrive on the target counts as boosting for rubber banding.
                isTargetInNos = engineComponent.IsNitroActive() || engineComponent.IsOverdriveActive();
            }

            // Heading the other way from the target while the shifted distance is 10 or more
            // forces full brake with no throttle and bypasses rubber banding.
            if (!IsGoingSameDirectionAsDriver(target) && signedDistanceToTarget >= 10.0f)
            {
                SetAccelerationPosition(0.0f);
                SetBrakePosition(1.0f);
            }
            else
            {
                // The defaults of full throttle and no brake stand unless CalculateInputs
                // overwrites them through the ref parameters.
                m_RubberBanding.CalculateInputs(signedDistanceToTarget, targetSpeed, isTargetInNos, mySpeed, ref accelPosition, ref brakePosition);

                SetAccelerationPosition(accelPosition);
                SetBrakePosition(brakePosition);
            }

            // Only check if the car is stuck while the target is moving.
            if (targetSpeed < 1.0f)
            {
                SetCheckIfStuck(false);
            }
            else
            {
                SetCheckIfStuck(true);
            }

            // Set the car to cruise to its own max speed.
            GetBrakeAssistController().SetTargetSpeed(Math.Max(0.0f, maxSpeed));
        }

        protected override void OnUpdateEventLogicPreTraffic(Timestep timestep)
        {
            float lateralOffset = 0.0f;
            // The offset is applied only when the manager returns true; otherwise SetLateralOffset
            // is not called here.
            if (m_ActionManager.CalculateLateralOffsetPreTraffic(ref lateralOffset))
            {
                GetSteeringAssistController().SetLateralOffset(lateralOffset);
            }
        }

        protected override void OnUpdateEventLogicPostTraffic(Timestep timestep)
        {
            float lateralOffset = 0.0f;
            // Same rule after traffic handling, so a post-traffic offset replaces any pre-traffic
            // one set in the same frame.
            if (m_ActionManager.CalculateLateralOffsetPostTraffic(ref lateralOffset))
            {
                GetSteeringAssistController().SetLateralOffset(lateralOffset);
            }
        }

        public override void SetDifficulty(float difficulty)
        {
            base.SetDifficulty(difficulty);

            // Each parameter is a blend of its Easy and Hard tweaks with difficulty as the factor;
            // a difficulty halfway between the ends lands halfway between the tweaks, so 50 and 30
            // give 40.
            m_PanicDistance = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopPanicDistanceEasy(), Tweaks.GetAiCopPanicDistanceHard());
            m_MatchDistance = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopMatchDistanceEasy(), Tweaks.GetAiCopMatchDistanceHard());
            m_RelaxDistance = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopRelaxDistanceEasy(), Tweaks.GetAiCopRelaxDistanceHard());
            m_RelaxSpeedScale = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopRelaxSpeedScaleEasy(), Tweaks.GetAiCopRelaxSpeedScaleHard());
            m_MinSpeedKPH = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopMinSpeedKPHEasy(), Tweaks.GetAiCopMinSpeedKPHHard());
            m_SpeedLimitNoiseStrength = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopSpeedLimitNoiseStrengthEasy(), Tweaks.GetAiCopSpeedLimitNoiseStrengthHard());
            m_BehindAcceleration = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopBehindAccelerationEasy(), Tweaks.GetAiCopBehindAccelerationHard());
            m_PanicAcceleration = MathUtilities.Lerp(difficulty, Tweaks.GetAiCopPanicAccelerationEasy(), Tweaks.GetAiCopPanicAccelerationHard());

            // The weights are worked out again on every difficulty change, so the mix of actions
            // follows difficulty in the same way as the driving parameters.
            SetActionWeights(difficulty);
            m_ActionManager.SetDifficulty(difficulty);
        }

        protected void SetActionWeights(float difficulty)
        {
            m_ActionManager.SetActionWeight((int)Actions.Pursue, MathUtilities.Lerp(difficulty, Tweaks.GetAiCopPursueEasyWeight(), Tweaks.GetAiCopPursueHardWeight()));
            m_ActionManager.SetActionWeight((int)Actions.SpikeStrip, MathUtilities.Lerp(difficulty, Tweaks.GetAiCopSpikeStripEasyWeight(), Tweaks.GetAiCopSpikeStripHardWeight()));
            m_ActionManager.SetActionWeight((int)Actions.Bash, MathUtilities.Lerp(difficulty, Tweaks.GetAiCopBashEasyWeight(), Tweaks.GetAiCopBashHardWeight()));
            m_ActionManager.SetActionWeight((int)Actions.Roadblock, MathUtilities.Lerp(difficulty, Tweaks.GetAiCopRoadblockEasyWeight(), Tweaks.GetAiCopRoadblockHardWeight()));
            m_ActionManager.SetActionWeight((int)Actions.EMP, MathUtilities.Lerp(difficulty, Tweaks.GetAiCopEMPEasyWeight(), Tweaks.GetAiCopEMPHardWeight()));
            m_ActionManager.SetActionWeight((int)Actions.Block, MathUtilities.Lerp(difficulty, Tweaks.GetAiCopBlockEasyWeight(), Tweaks.GetAiCopBlockHardWeight()));
        }

        protected override bool ShouldUseNitro()
        {
            RaycastDriver target = GetTarget();
            // Uses the SetTarget driver, not the rubber-banding target, and wants nitro only when
            // heading the same way with a distance above the tweak.
            float distance = GetSignedDistanceToDriver(target);
            return IsGoingSameDirectionAsDriver(target) && distance > Tweaks.GetAiCopNitroMinDistanceBehind();

        }

        protected override bool OnUsePowerup()
        {
            return false; // Cops don't use powerups.
        }

        public override void SetTarget(RaycastDriver target)
        {
            m_ManualTarget = target;
        }

        /// <summary>
        /// Chooses one of two collision masks from where the car sits relative to the camera. The
        /// negated third column of the camera world matrix serves as the forward axis, and the car
        /// counts as behind when its offset from the camera projects below -10 on that axis. A
        /// projection of -12 picks the behind mask, and -5 picks the in-front mask.
        /// </summary>
        private void UpdateCollisionMask()
        {
            CameraControllerManager cameraControllerManager;
            TransformComponent cameraTransformComponent;
            Matrix4 cameraTransform;
            Vector3 cameraPosition;
            Vector4 cameraForward;
            Vector3 targetForward;
            Vector3 targetPosition;
            float forwardDot;
            bool isBehindPlayer;

            RigidBodyComponent rigidBodyComponent;

            cameraControllerManager = cynovik.app.Application.GetApplication().GetRaceLayer().GetNFSScene().GetCameraControllerManager();
            cameraTransformComponent = cameraControllerManager.GetTransformComponent();
            cameraPosition = cameraTransformComponent.GetWorldPosition();
            cameraTransform = cameraTransformComponent.GetWorldTransform();
            cameraForward = cameraTransform.mCol2;
            targetForward = -cameraForward.getXYZ();
            targetPosition = GetRaycastCarComponent().GetRigidBodyComponent().GetPosition();
            forwardDot = Vector3.dot(targetForward, targetPosition - cameraPosition);

            isBehindPlayer = forwardDot < -10.0f;

            rigidBodyComponent = GetRaycastCarComponent().GetRigidBodyComponent();
            if (isBehindPlayer)
            {
                rigidBodyComponent.SetCollisionMask(collisionMask_behind);
            }
            else
            {
                rigidBodyComponent.SetCollisionMask(collisionMask_infront);
            }
        }

        /// <summary>
        /// Measures the distance to the rubber-banding target along the main path. Both spline
        /// distances are first mapped from their current paths to main-path distances, so cars on
        /// different branches are compared on one scale. The path's signed distance is negated,
        /// then negated again for backwards-driving controllers, so the sign follows this car's
        /// direction of travel.
        /// </summary>
        private float CalculateSignedDistanceToTarget()
        {
            RaycastDriver target;
            float targetDistance;
            float driverDistance;
            float distance;
            TrackSplineCoordinate targetCoordinate;
            TrackSplineCoordinate driverCoordinate;

            target = GetRubberBandingTarget();

            targetCoordinate = target.GetTrackPositionComponent().GetSplineCoordinate();
            driverCoordinate = GetTrackPositionComponent().GetSplineCoordinate();

            targetDistance = targetCoordinate.GetDistance();
            driverDistance = driverCoordinate.GetDistance();

            // Convert both to the main paths coordinates
            targetDistance = target.GetTrackPositionComponent().GetPath().MapCurrentPathToMainPath(targetDistance);
            driverDistance = GetTrackPositionComponent().GetPath().MapCurrentPathToMainPath(driverDistance);

            distance = -GetTrackPositionComponent().GetPath().GetSignedDistance(driverDistance, targetDistance);

            if (GetSteeringAssistController().GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
            {
                distance = -distance;
            }

            return distance;
        }

        /// <summary>
        /// UpdateCollisionMask sets these masks on the car's rigid body: the first when the car is
        /// behind the camera, the second otherwise.
        /// </summary>
        private const int collisionMask_behind = 26;
        private const int collisionMask_infront = 63;

        private RaycastDriver m_ManualTarget;
        private float m_SignedDistanceToTarget;

        /// <summary>
        /// Each of these is worked out again from its Easy/Hard tweak pair whenever SetDifficulty
        /// runs.
        /// </summary>
        private float m_PanicDistance;
        private float m_MatchDistance;
        private float m_RelaxDistance;
        private float m_RelaxSpeedScale;
        private float m_MinSpeedKPH;
        private float m_SpeedLimitNoiseStrength;
        private float m_BehindAcceleration;
        private float m_PanicAcceleration;

        // Internal
        private CopAIActionManager m_ActionManager;
        /// <summary>
        /// Turns distance, speeds and boost state into pedal positions for OnUpdateRubberBanding.
        /// </summary>
        private CopAIRubberBanding m_RubberBanding;
    }
}
