/*
 * Plays an animated 3D cutscene from an M3G model file and animation data. Each frame it feeds a
 * camera controller the transforms of a look-from and a look-at locator node, and it can also
 * drive race cars along animated locators. The player listens for its own AnimPlayer3D events. A
 * "flash:<ms>" trigger plays a white flash, a "fov:<start>:<end>" window blends the camera field
 * of view, and a "snap" window holds the animation at the window's start or end time. Callers add
 * cars and may set an origin and an exit speed before starting. Each Update then advances the
 * animation, moves the cars and updates the camera. When the animation stops, the cars are
 * released and, if requested, given the exit speed. The ground-snapping track component is only
 * looked up when a cutscene starts.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using sydaro.track;

using microedition.m3g;

using Vectormath.Aos;
using sydaro.cameras;
using sydaro.car;
using cynovik.app;
using sydaro.layers;

namespace sydaro.rendering
{
    public class CutscenePlayer : AnimPlayer3D.WindowListener, AnimPlayer3D.TriggerListener
    {
        public static CutscenePlayer CreateCutscenePlayer(
            string modelDataFilename,
            string animDataFilename,
            string lookAtNodeID,
            string lookFromNodeID)
        {
            AnimData3D data3D = AnimData3D.GetAnimData3D(animDataFilename);

            // The first loaded object is taken as the scene root; if it is not a Node, the root is
            // null.
            List<Object3D> loadedData = microedition.m3g.Loader.Load(modelDataFilename);
            Node root = loadedData[0] as Node;

            return new CutscenePlayer(root, data3D, lookAtNodeID, lookFromNodeID);
        }

        private CutscenePlayer(microedition.m3g.Node rootNode, AnimData3D animData, string lookAtNodeID, string lookFromNodeID)
        {
            m_RootNode = rootNode;
            m_OriginTransform = Matrix4.identity();
            m_SnapAnim = false;
            m_SnapAnimTime = 0;
            m_TrackComponent = null;

            m_AnimatingCarList = new List<AnimatingCar>();
            m_AnimatingCarsHaveExitSpeed = false;
            m_AnimatingCarExitSpeed = 0;

            // Both locators are found by id. A missing or non-Node match gives null, and the
            // camera update later needs both.
            m_LookAt = m_RootNode.Find(lookAtNodeID) as Node;
            m_LookFrom = m_RootNode.Find(lookFromNodeID) as Node;

            m_AnimPlayer3D = new AnimPlayer3D();
            m_AnimPlayer3D.SetNode(rootNode, animData);
            m_AnimPlayer3D.SetTriggerListener(this);
            m_AnimPlayer3D.SetWindowListener(this);

            // One camera controller per player, handed out by GetCameraController and updated from
            // the locators every frame.
            m_AnimatingCameraController = new Anim3dCameraController();
        }
        /// <summary>
        /// Releases the model graph; after this GetRootNode returns null.
        /// </summary>
        public void Destructor()
        {
            if (m_RootNode != null)
            {
                m_RootNode.Destructor();
            }
            m_RootNode = null;
        }
        public bool IsRunning()
        {
            return m_AnimPlayer3D.IsAnimating();
        }
        public bool IsFinished()
        {
            // Simply the negation of IsRunning, so a player that was never started also reports
            // finished.
            return !m_AnimPlayer3D.IsAnimating();
        }
        public bool IsLooping()
        {
            return m_AnimPlayer3D.IsLooping();
        }
        public float GetAnimationTimeRemaining()
        {
            if (m_AnimPlayer3D.IsAnimating())
            {
                // Animation times are in milliseconds, since Update feeds UpdateAnim with
                // GetMilliseconds. A duration of 5000 at time 3500 gives 1.5 seconds.
                return 0.001f * (m_AnimPlayer3D.GetAnimDuration() - m_AnimPlayer3D.GetAnimTime());
            }
            return 0.0f;
        }
        public Anim3dCameraController GetCameraController()
        {
            return m_AnimatingCameraController;
        }
        public virtual void OnAnimTrigger(string triggerId, AnimPlayer3D source)
        {
            // Flash trigger comes in format
            // "flash:<duration>"
            if (triggerId.IndexOf("flash:") == 0)
            {
                // "flash:250" becomes 0.25 seconds.
                cynovik.app.Application.GetApplication().GetRaceLayer().PlayWhiteFlash(GetFlashDurationSecs(triggerId));
            }
        }
        public virtual void OnAnimWindowStart(string windowId, int windowStartTime, int windowEndTime, AnimPlayer3D source)
        {
            // FOV windows are in format
            // "fov:<start fov>:<end fov>"
            if (windowId.IndexOf("fov:") == 0)
            {
                // Sets the start value at once so the first frame of the window already uses it.
                m_AnimatingCameraController.SetFov(GetStartFOV(windowId));
            }
            else if (windowId == "snap")
            {
                // Update re-poses the node at m_SnapAnimTime while this flag is set.
                m_SnapAnim = true;
                m_SnapAnimTime = windowStartTime;
            }
        }
        public virtual void OnAnimWindowUpdate(string windowId, int windowStartTime, int windowEndTime, AnimPlayer3D source, float windowFraction)
        {
            if (windowId.IndexOf("fov:") == 0)
            {
                float startFov = GetStartFOV(windowId);
                float endFov = GetEndFOV(windowId);
                // Linear blend. For "fov:40:80" at fraction 0.25, the result is 80*0.25 + 40*0.75
                // = 50.
                float fov = endFov * windowFraction + startFov * (1.0f - windowFraction);
                m_AnimatingCameraController.SetFov(fov);
            }
            else if (windowId == "snap")
            {
                // Holds whichever end of the window is nearer. The first half uses the start time,
                // and from fraction 0.5 on it uses the end time.
                if (windowFraction >= 0.5f)
                {
                    m_SnapAnimTime = windowEndTime;
                }
                else
                {
                    m_SnapAnimTime = windowStartTime;
                }
            }
        }
        public virtual void OnAnimWindowEnd(string windowId, int windowStartTime, int windowEndTime, AnimPlayer3D source)
        {
            if (windowId.IndexOf("fov:") == 0)
            {
                // Finishes on the exact end value, whatever fraction the last update reached.
                m_AnimatingCameraController.SetFov(GetEndFOV(windowId));
            }
            else if (windowId == "snap")
            {
                m_SnapAnim = false;
            }
        }
        public void SetOrigin(Vector3 origin, Quat rotation)
        {
            // Create a temp matrix from origin & rotation
            Matrix4 originMatrix = new Matrix4(rotation, origin);

            // Call the other SetOrigin function which takes a partial matrix
            SetOrigin(originMatrix);
        }
        /// <summary>
        /// Every locator's world transform is this origin times its composite transform, so the
        /// origin moves the whole cutscene.
        /// </summary>
        public void SetOrigin(Matrix4 transform)
        {
            m_OriginTransform = transform;

            // Adjust start position for ground
            if (m_TrackComponent != null)
            {
                Vector3 vectorTransform = new Vector3(m_OriginTransform.getTranslation());
                float groundHeight = 0.0f;
                if (m_TrackComponent.GetHeight(vectorTransform, ref groundHeight))
                {
                    vectorTransform.setY(groundHeight);
                    m_OriginTransform.setTranslation(vectorTransform);
                }
            }
        }
        public void StartCutscene(string cameraAnimId)
        {
            // The one-shot and looping starts differ only in the flag value passed to SetAnim, 16
            // here and 8 for looping.
            ActualStartCutscene(cameraAnimId, 16);
        }

        public void StartLoopingCutscene(string cameraAnimId)
        {
            ActualStartCutscene(cameraAnimId, 8);
        }
        public void SnapCutsceneToEnd(string cameraAnimId)
        {
            ActualStartCutscene(cameraAnimId, 16);
            // Jumps the whole duration in one step. This call does not move cars or the camera
            // itself, since those are updated in Update.
            m_AnimPlayer3D.UpdateAnim(m_AnimPlayer3D.GetAnimDuration());
        }
        public void SetTargetBlendValue(string animID1, string animID2, float anim1Weight)
        {
            m_AnimPlayer3D.SetTargetBlend(animID1, animID2, anim1Weight);
        }
        public void StopCutscene()
        {
            // Releases the cars at once rather than waiting for Update to see the animation stop.
            m_AnimPlayer3D.SetAnimating(false);
            OnFinished();
        }
        public void Update(cynovik.Timestep timestep)
        {
            if (m_AnimPlayer3D.IsAnimating())
            {
                // Order matters here. The animation advances first, then the snap pose overrides
                // it. Cars and the camera are moved only after that, so they read the held pose.
                m_AnimPlayer3D.UpdateAnim(timestep.GetMilliseconds());

                if (m_SnapAnim)
                {
                    m_AnimPlayer3D.GetNode().Animate(m_SnapAnimTime);
                }
                foreach (AnimatingCar car in m_AnimatingCarList)
                {
                    UpdateAnimatingCar(timestep, car);
                }
                ApplytoCameraControllerTransform();
                // The animation can end during this step; the cars are released in the same frame.
                if (!m_AnimPlayer3D.IsAnimating())
                {
                    OnFinished();
                }
            }
        }
        public Node GetRootNode()
        {
            return m_RootNode;
        }
        public Node GetLocatorNode(string nodeId)
        {
            return m_RootNode.Find(nodeId) as Node;
        }
        /// <summary>
        /// Exit speed must be applied while the list still holds the cars. The flag is then reset,
        /// so a speed set by SetAnimatingCarsSpeed applies to one release only.
        /// </summary>
        public void ClearAnimatingCars()
        {
            foreach (AnimatingCar animCar in m_AnimatingCarList)
            {
                animCar.carDriver.EnableFlipFlags(4);
            }
            ApplyAnimatingCarsSpeed();
            m_AnimatingCarsHaveExitSpeed = false;
            m_AnimatingCarList.Clear();
        }
        public void AddAnimatingCar(sydaro.car.RaycastDriver carDriver, string animId)
        {
            AnimatingCar animCar = new AnimatingCar();
            animCar.carDriver = carDriver;
            // Looked up by the animation id; the car's world transform comes from this locator
            // each frame.
            animCar.animatedLocator = m_RootNode.Find(animId) as Node;

            //Stop the car from flipping over
            carDriver.DisableFlipFlags(4);

            m_AnimatingCarList.Add(animCar);
        }
        /// <summary>
        /// Speed in metres per second. It is not applied now, only when the cars are released.
        /// </summary>
        public void SetAnimatingCarsSpeed(float speedMPS)
        {
            m_AnimatingCarsHaveExitSpeed = true;
            m_AnimatingCarExitSpeed = speedMPS;
        }
        /// <summary>
        /// Places the car, then derives its velocity from the move. Moving 2 metres in a 0.1 second
        /// step gives 20 m/s. The timestep must be non-zero.
        /// </summary>
        public static void MoveCar(cynovik.Timestep timestep, TrackComponent trackComponent, sydaro.car.RaycastDriver carDriver, Matrix4 affineTransform)
        {
            Vector3 originalPosition = new Vector3(carDriver.GetRigidBodyComponent().GetPosition());

            MoveCar(trackComponent,carDriver, affineTransform);

            Vector3 newPosition = new Vector3(carDriver.GetRigidBodyComponent().GetPosition());
            Vector3 velocity = new Vector3((newPosition - originalPosition) / timestep.GetSeconds());
            carDriver.SetCarVelocity(velocity);
        }

        /// <summary>
        /// Without a track, or with the car off track, the animated transform is used unchanged.
        /// Otherwise the height is snapped to the ground plus the chassis rest height, and the
        /// orientation is rebuilt from the track spline frame.
        /// </summary>
        public static void MoveCar(TrackComponent trackComponent, sydaro.car.RaycastDriver carDriver, Matrix4 affineTransform)
        {
            Matrix3 carTransform = new Matrix3(affineTransform.getUpper3x3());
            Vector3 carPos = new Vector3(affineTransform.getTranslation());
            if (trackComponent != null && carDriver.GetTrackPositionComponent().IsOnTrack())
            {
                float height = 0;
                if (trackComponent.GetHeight(carPos, ref height))
                {	//if there is a height
                    carPos.setY(height);	//then set it!
                }

                //Adjust height of car based to that carDriver is at
                sydaro.track.TrackSplinePointInfo info = carDriver.GetTrackPositionComponent().GetSplinePointInfo();
                Vector3 tangent = new Vector3(info.GetTangent());
                Vector3 normal = Vector3.normalize(info.GetNormal());
                // The frame's columns are normal, normal × tangent and -tangent; the second column
                // is the axis the yaw turn uses.
                Vector3 orthNormal = Vector3.cross(normal, tangent);

                float splineYaw = general.math.MathUtilities.GetYawAngleFromVector(tangent);
                float originalYaw = general.math.MathUtilities.GetYawAngleFromVector(-carTransform.getCol2());
                // Keeps the animated heading relative to the spline. For example, a car yaw of 0.5
                // against a spline yaw of 0.2 is turned by 0.3 about the frame's second column.
                float deltaYaw = originalYaw - splineYaw;

                carTransform = Matrix3.rotation(deltaYaw, orthNormal) * new Matrix3(normal, orthNormal, -tangent);
                // Added after the ground height so the chassis sits at its rest height above the
                // surface.
                carPos.setY(carPos.getY() + carDriver.GetRaycastCarComponent().GetChassisRestHeight());

            }
            Matrix4 carPosTransform = new Matrix4(carTransform, carPos);
            carDriver.SetCarTransform(carPosTransform);
        }

        private static float GetFlashDurationSecs(string triggerId)
        {


            // Parses everything after the first colon as integer milliseconds; Convert.ToInt32
            // throws on text that is not a number.
            int paramStart = triggerId.IndexOf(":");
            float durationSecs = (float)System.Convert.ToInt32(triggerId.Substring(paramStart + 1));
            return 0.001f * durationSecs;
        }
        private static float GetStartFOV(string windowId)
        {
            int startParamStart = windowId.IndexOf(":");
            int endParamStart = windowId.LastIndexOf(":");
            // Reads the text between the first and last colon. For "fov:40:80", that is
            // Substring(4, 2), which is "40".
            float startFOV = (float)System.Convert.ToInt32(windowId.Substring(startParamStart + 1, endParamStart - startParamStart - 1));
            // A parsed value of 62 is returned as 66; the end value gets the same treatment.
            if (startFOV == 62.0f)
            {
                startFOV = 66.0f;
            }
            return startFOV;
        }
        private static float GetEndFOV(string windowId)
        {
            int endParamStart = windowId.LastIndexOf(":");
            // Reads the text after the last colon, "80" in "fov:40:80".
            float endFOV = (float)System.Convert.ToInt32(windowId.Substring(endParamStart + 1));

            if (endFOV == 62.0f)
            {
                endFOV = 66.0f;
            }
            return endFOV;
        }

        void OnFinished()
        {
            //Tidy up anything
            ClearAnimatingCars();
        }
        private void ApplytoCameraControllerTransform()
        {
            //Need to move relative cut to world space
            Matrix4 cameraLocalTransform = new Matrix4(NodeToLocalTransform(m_LookFrom));
            Matrix4 targetLocalTransform = new Matrix4(NodeToLocalTransform(m_LookAt));
            m_AnimatingCameraController.SetTransform(cameraLocalTransform, targetLocalTransform, m_OriginTransform);
        }
        private void UpdateAnimatingCar(cynovik.Timestep timestep, AnimatingCar animatingCar)
        {
            sydaro.car.RaycastDriver carDriver = animatingCar.carDriver;
            Matrix4 worldTransform = new Matrix4(NodeToWorldTransform(animatingCar.animatedLocator));
            MoveCar(timestep, m_TrackComponent, carDriver, worldTransform);

        }
        /// <summary>
        /// Both helpers share the one static Transform used by every CutscenePlayer, and their
        /// callers copy the result into a new Matrix4 right away.
        /// </summary>
        Matrix4 NodeToLocalTransform(Node node)
        {
            node.GetCompositeTransform(ref trans);
            return trans.GetMatrix();
        }
        Matrix4 NodeToWorldTransform(Node node)
        {
            node.GetCompositeTransform(ref trans);
            return m_OriginTransform * trans.GetMatrix();
        }
        void ActualStartCutscene(string cameraAnimId, int animFlags)
        {
            m_AnimPlayer3D.SetAnimating(true);
            m_AnimPlayer3D.SetAnim(cameraAnimId, animFlags);

            RaceLayer raceLayer = Application.GetApplication().GetRaceLayer();
            if (raceLayer != null && raceLayer.GetNFSScene() != null)
            {
                // Refreshed on every start from the current race scene; it stays null when there
                // is no race layer or scene, which turns off ground snapping.
                m_TrackComponent = raceLayer.GetNFSScene().GetTrackComponent();
            }
            else
            {
                m_TrackComponent = null;
            }
        }
        void ApplyAnimatingCarsSpeed()
        {
            if (m_AnimatingCarsHaveExitSpeed)
            {
                foreach (AnimatingCar animCar in m_AnimatingCarList)
                {
                    RaycastDriver carDriver = animCar.carDriver;
                    Actor vehicleActor = carDriver.GetVehicleActor();
                    sydaro.physics.RigidBodyComponent rigidBody = vehicleActor.GetComponent<sydaro.physics.RigidBodyComponent>(sydaro.physics.RigidBodyComponent.Type());
                    cynovik.componentsold.transforms.TransformComponent carTransformComponent = vehicleActor.GetComponent<cynovik.componentsold.transforms.TransformComponent>(cynovik.componentsold.transforms.TransformComponent.Type());
                    if (rigidBody != null && carTransformComponent != null)
                    {
                        // The velocity is the car's world -Z axis times the exit speed, and spin
                        // is cleared. Cars lacking a rigid body or transform component are
                        // skipped.
                        Matrix4 carWorldTransform = carTransformComponent.GetWorldTransform();
                        Vector4 forwardAxis = carWorldTransform.getCol2();
                        Vector3 forwardVelocity = -forwardAxis.getXYZ();
                        rigidBody.SetLinearVelocity(forwardVelocity * m_AnimatingCarExitSpeed);
                        rigidBody.SetAngularVelocity(new Vector3(0));
                    }
                }
            }
        }
        AnimPlayer3D m_AnimPlayer3D;
        Matrix4 m_OriginTransform;
        bool m_SnapAnim;
        /// <summary>
        /// Animation time in milliseconds, either the snap window's start time or its end time.
        /// </summary>
        int m_SnapAnimTime;

        bool m_AnimatingCarsHaveExitSpeed;
        float m_AnimatingCarExitSpeed;
	
	    private struct AnimatingCar 
	    {
		    public sydaro.car.RaycastDriver carDriver;
		    public Node animatedLocator;
	    }
	
	    /// <summary>
	    /// Also assigned in the constructor; it holds the cars being moved until they are released.
	    /// </summary>
	    List<AnimatingCar> m_AnimatingCarList = new List<AnimatingCar>();

        Anim3dCameraController m_AnimatingCameraController;

        // Scenes track component
        TrackComponent m_TrackComponent;
        Node m_RootNode;
        Node m_LookFrom;
        Node m_LookAt;
        /// <summary>
        /// Scratch transform shared by all instances.
        /// </summary>
        static Transform trans = new Transform();
    }
}
