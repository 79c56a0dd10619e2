using System;
using System.Collections.Generic;

using Vectormath.Aos;

using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.cameras;
using cynovik.componentsold.transforms;
using general.math;
using sydaro.car;

namespace sydaro.cameras
{
    // Drives the scene camera from one camera controller, or a cross fade between two,
    // then adds the horizon tilt, the screen shake and the camera space effects
    public class CameraControllerManager
    {
        public CameraControllerManager()
        {
            m_CameraComponent = null;
            m_CurrentController = null;
            m_PreviousController = null;
            m_FadeDuration = 0.0f;
            m_FadeTime = 0.0f;
            m_FadeEased = true;
            m_FadeInPolar = false;
            m_PolarCentre = new Vector3(0.0f);
            m_HorizonTilt = new HorizonTilt();
            m_CameraShake = new CameraShake();
            m_CameraSpaceEffects = new List<CameraSpaceEffect>();
            m_InGameCameraType = CameraType.CameraChase;
            m_CullingFrustum = new CullingFrustum(Matrix4.identity());

            // Never added to a scene here. Its transform component keeps each frame's camera pose
            // before shake and tilt are added.
            m_PreHorizonTiltActor = new Actor("PreHorizonTiltCamera");
            m_PreHorizonTiltTransformComponent = new TransformComponent();
            m_PreHorizonTiltActor.AddComponent(m_PreHorizonTiltTransformComponent);
        }

        public void SetCameraComponent(CameraComponent cameraComponent)
        {
            m_CameraComponent = cameraComponent;
        }

        public CameraComponent GetCameraComponent()
        {
            return m_CameraComponent;
        }

        public TransformComponent GetTransformComponent()
        {
            // Requires SetCameraComponent to have been called.
            return m_CameraComponent.GetActorUnsafe().GetTransformComponent();
        }

        public TransformComponent GetPreHorizonTiltTransformComponent()
        {
            return m_PreHorizonTiltTransformComponent;
        }

        public CullingFrustum GetCullingFrustum()
        {
            return m_CullingFrustum;
        }

        #region In game cameras
        /// <summary>
        /// Until this runs, the in-game controllers are null and the snap and cross fade calls for
        /// them do nothing.
        /// </summary>
        public void InitializeInGameCameras(RaycastDriver player)
        {
            Actor carActor = player.GetVehicleActor();

            m_ChaseCameraController = new ChaseCameraController();
            m_ChaseCameraController.SetCarActor(carActor);
            m_ChaseCameraController.SetDriver(player);

            m_BonnetCameraController = new BonnetCameraController();
            m_BonnetCameraController.SetCarActor(carActor);
            m_BonnetCameraController.SetDriver(player);

            m_BumperCameraController = new BumperCameraController();
            m_BumperCameraController.SetCarActor(carActor);
            m_BumperCameraController.SetDriver(player);
        }

        public ChaseCameraController GetChaseCameraController()
        {
            return m_ChaseCameraController;
        }

        public CameraType GetInGameCameraType()
        {
            return m_InGameCameraType;
        }

        public CameraController GetCurrentInGameCamera()
        {
            switch (m_InGameCameraType)
            {
                case CameraType.CameraBumper:
                    return m_BumperCameraController;
                case CameraType.CameraBonnet:
                    return m_BonnetCameraController;
                default:
                    return m_ChaseCameraController;
            }
        }

        public void SwitchInGameCamera(CameraType cameraType)
        {
            // Read before the type changes. The new camera is snapped in only when the old in-game
            // camera is showing; otherwise the type waits for the next snap or fade.
            bool inGame = m_CurrentController != null && m_CurrentController == GetCurrentInGameCamera();
            m_InGameCameraType = cameraType;
            if (inGame)
            {
                SnapToInGameCamera();
            }
        }

        public void SnapToInGameCamera()
        {
            CameraController camera = GetCurrentInGameCamera();
            if (camera != null)
            {
                // Reset first so the controller starts from its starting pose rather than where it
                // was left.
                camera.Reset();
                SnapTo(camera);
            }
        }

        public void CrossFadeToInGameCamera(float duration)
        {
            CrossFadeToInGameCamera(duration, true);
        }

        public void CrossFadeToInGameCamera(float duration, bool eased)
        {
            CameraController camera = GetCurrentInGameCamera();
            if (camera != null)
            {
                camera.Reset();
                CrossFadeTo(camera, duration, eased);
            }
        }
        #endregion

        #region Switching controllers
        public void SnapTo(CameraController controller)
        {
            m_PreviousController = null;
            m_FadeDuration = 0.0f;
            m_FadeTime = 0.0f;
            SetCurrent(controller);
        }

        public void CrossFadeTo(CameraController controller, float duration)
        {
            CrossFadeTo(controller, duration, true);
        }

        public void CrossFadeTo(CameraController controller, float duration, bool eased)
        {
            // Snapping when the duration is zero or less keeps the blend from dividing by it.
            if (m_CurrentController == null || duration <= 0.0f)
            {
                SnapTo(controller);
                return;
            }
            // A fade started mid-fade blends from the controller that was fading in, not from the
            // blended pose on screen.
            m_PreviousController = m_CurrentController;
            m_FadeDuration = duration;
            m_FadeTime = 0.0f;
            m_FadeEased = eased;
            m_FadeInPolar = false;
            SetCurrent(controller);
        }

        public void CrossFadeToInPolar(CameraController controller, float duration, Vector3 centre)
        {
            CrossFadeTo(controller, duration, true);
            // Set after CrossFadeTo, which clears it.
            m_FadeInPolar = true;
            m_PolarCentre = centre;
        }

        private void SetCurrent(CameraController controller)
        {
            m_CurrentController = controller;
            if (controller != null)
            {
                // Called whenever a controller becomes current, even when it already was.
                controller.OnAdded(this);
            }
        }
        #endregion

        #region Effects
        public void EnableHorizonTilt(float rateOfChange)
        {
            m_HorizonTilt.SetTargetWeight(1.0f, rateOfChange);
        }

        public void DisableHorizonTilt(float rateOfChange)
        {
            m_HorizonTilt.SetTargetWeight(0.0f, rateOfChange);
        }

        public float GetTiltRadians()
        {
            return m_HorizonTilt.GetTiltRadians();
        }

        public void ApplyScreenShake(float strength, float length)
        {
            m_CameraShake.StartShake(strength, length);
        }

        public void AddCameraSpaceEffect(CameraSpaceEffect effect)
        {
            if (!m_CameraSpaceEffects.Contains(effect))
            {
                m_CameraSpaceEffects.Add(effect);
            }
        }
        #endregion

        public bool OnEvent(Event event_)
        {
            bool handled = false;
            if (m_CurrentController != null)
            {
                handled = m_CurrentController.OnEvent(event_);
            }
            if (m_PreviousController != null)
            {
                // During a fade both controllers get the event, even when the current one handled
                // it.
                handled |= m_PreviousController.OnEvent(event_);
            }
            return handled;
        }

        // Steps the controllers (at the physics rate)
        public void UpdateControllers(Timestep timestep)
        {
            if (m_PreviousController != null)
            {
                // The outgoing controller keeps updating so the pose it fades from stays live.
                m_PreviousController.Update(timestep);
            }
            if (m_CurrentController != null)
            {
                m_CurrentController.Update(timestep);
            }
        }

        // Blends the controllers into the scene camera (once a frame)
        public void UpdateCompositeCamera(Timestep timestep)
        {
            // Without a camera or a controller, the fade clock does not advance.
            if (m_CameraComponent == null || m_CurrentController == null)
            {
                return;
            }

            Vector3 position = m_CurrentController.GetPosition();
            Quat rotation = m_CurrentController.GetRotation();
            float fov = m_CurrentController.GetFov();

            if (m_PreviousController != null)
            {
                m_FadeTime += timestep.GetSeconds();
                // With a duration of 2 s and 0.5 s gone, t is 0.25, eased to 0.15625.
                float t = Math.Min(1.0f, m_FadeTime / m_FadeDuration);
                if (m_FadeEased)
                {
                    t = t * t * (3.0f - 2.0f * t);
                }

                Vector3 fromPosition = m_PreviousController.GetPosition();
                if (m_FadeInPolar)
                {
                    // The angle about the Y axis, the horizontal radius and the height are blended
                    // separately, so the camera swings round the centre instead of cutting across
                    // it.
                    Vector3 from = fromPosition - m_PolarCentre;
                    Vector3 to = position - m_PolarCentre;
                    float fromAngle = (float)Math.Atan2(from.mX, from.mZ);
                    float toAngle = (float)Math.Atan2(to.mX, to.mZ);
                    float delta = toAngle - fromAngle;
                    // Wrapping to minus pi..pi takes the short way round, so 170 to -170 degrees
                    // becomes +20, not -340.
                    if (delta > Math.PI) delta -= 2.0f * (float)Math.PI;
                    if (delta < -Math.PI) delta += 2.0f * (float)Math.PI;
                    float angle = fromAngle + delta * t;
                    float fromRadius = (float)Math.Sqrt(from.mX * from.mX + from.mZ * from.mZ);
                    float toRadius = (float)Math.Sqrt(to.mX * to.mX + to.mZ * to.mZ);
                    float radius = fromRadius + (toRadius - fromRadius) * t;
                    float height = from.mY + (to.mY - from.mY) * t;
                    // Sin for x and cos for z undo Atan2(x, z).
                    position = m_PolarCentre + new Vector3(radius * (float)Math.Sin(angle), height, radius * (float)Math.Cos(angle));
                }
                else
                {
                    position = Vector3.lerp(t, fromPosition, position);
                }
                rotation = Quat.slerp(t, m_PreviousController.GetRotation(), rotation);
                fov = m_PreviousController.GetFov() + (fov - m_PreviousController.GetFov()) * t;

                // This frame has already used the full blend at t = 1 before the old controller is
                // dropped.
                if (m_FadeTime >= m_FadeDuration)
                {
                    m_PreviousController = null;
                    m_FadeInPolar = false;
                }
            }

            m_CameraShake.OnUpdate(timestep);
            m_HorizonTilt.Update(timestep);

            Matrix4 cameraTransform = new Matrix4(rotation, position);
            m_PreHorizonTiltTransformComponent.SetLocalTransform(cameraTransform);

            // Post-multiplied, so the shake offset and the tilt act in the camera's own axes, with
            // the tilt rolling about its Z axis.
            if (m_CameraShake.IsActive())
            {
                cameraTransform = cameraTransform * Matrix4.translation(m_CameraShake.GetShakeTranslation());
            }
            cameraTransform = cameraTransform * Matrix4.rotationZ(m_HorizonTilt.GetTiltRadians());

            GetTransformComponent().SetLocalTransform(cameraTransform);
            m_CameraComponent.SetFovy(fov);

            // Culling uses the final transform, with shake and tilt included.
            m_CullingFrustum.Set(m_CameraComponent.GetProjectionTransform() * Matrix4.inverse(cameraTransform));

            foreach (CameraSpaceEffect effect in m_CameraSpaceEffects)
            {
                if (effect.IsEnabled())
                {
                    effect.Update(cameraTransform);
                }
            }
        }

        private CameraComponent m_CameraComponent;
        private CameraController m_CurrentController;
        private CameraController m_PreviousController;
        private float m_FadeDuration;
        private float m_FadeTime;
        private bool m_FadeEased;
        private bool m_FadeInPolar;
        private Vector3 m_PolarCentre;

        private HorizonTilt m_HorizonTilt;
        private CameraShake m_CameraShake;
        private List<CameraSpaceEffect> m_CameraSpaceEffects;
        private CullingFrustum m_CullingFrustum;

        private Actor m_PreHorizonTiltActor;
        private TransformComponent m_PreHorizonTiltTransformComponent;

        private CameraType m_InGameCameraType;
        private ChaseCameraController m_ChaseCameraController;
        private BonnetCameraController m_BonnetCameraController;
        private BumperCameraController m_BumperCameraController;
    }
}
