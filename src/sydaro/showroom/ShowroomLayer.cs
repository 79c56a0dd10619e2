/*
 * Layer that shows the loaded showroom scene and the chosen car, built from objects a
 * ShowroomLoaderTask has already prepared. Each update drives camera controllers, M3G animators,
 * component updates and the fade layer in a fixed order, and each draw renders the scene through
 * its default camera. When the layer is inserted into the stack, it pushes the showroom menu
 * layout above itself and links the freelook camera controller back to this layer. It also
 * registers as the only event listener of the layout layer factory until Dispose removes it.
 */
#region

using System.Collections.Generic;
using cynovik;
using microedition.m3g;
using sydaro.car;
using sydaro.cameras;
using sydaro.gamedata;
using sydaro.layers;
using sydaro.track;
using Vectormath.Aos;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using Camera = microedition.m3g.Camera;
using Transform = microedition.m3g.Transform;
using Renderer = microedition.m3g.Renderer;

#endregion

namespace sydaro.showroom
{
    public class ShowroomLayer : Layer
    {
        private ShowroomCameraController m_FreelookCameraController;
        private CameraControllerManager m_CameraControllerManager;
        private Scene m_Scene;
        private Actor m_CarActor;
        private RaycastCarComponent m_RaycastCarComponent;
        private general.components.ComponentUpdateManager m_ComponentUpdateManager;
        private sydaro.layers.FadeLayer m_FadeLayer;
        private List<cynovik.componentsold.m3g.M3GAnimatorComponent> m_M3gAnimators;
        private CarDescriptionComponent m_CarDescription;
        private int m_TransitionToScreen;

        private Background m_Background;

        public ShowroomLayer(ShowroomLoaderTask loaderTask)
            : this(loaderTask, 0)
        {
        }

        public ShowroomLayer(ShowroomLoaderTask loaderTask, int transitionToScreen)
        {
            // The loader task's getters supply every reference below, so the task must have
            // finished loading before this constructor runs.
            m_FadeLayer = new FadeLayer();
            m_CarActor = loaderTask.GetCarActor();
            m_CameraControllerManager = loaderTask.GetCameraControllerManager();
            m_Scene = loaderTask.GetScene();
            m_ComponentUpdateManager = loaderTask.GetComponentUpdateManager();
            m_RaycastCarComponent = loaderTask.GetRaycastCarComponent();
            m_M3gAnimators = loaderTask.GetAnimators();
            m_TransitionToScreen = transitionToScreen;
            m_FreelookCameraController = loaderTask.GetFreelookCameraController();
            m_CarDescription = loaderTask.GetCarDescription();

            // The background clears depth only, so the colour buffer keeps whatever was drawn
            // before this layer renders.
            m_Background = new Background();
            m_Background.SetDepthClearEnable(true);
            m_Background.SetColorClearEnable(false);

            // Clearing first leaves this layer as the factory's only listener.
            sydaro.ui.LayoutLayerFactory.GetInstance().ClearEventListeners();
            sydaro.ui.LayoutLayerFactory.GetInstance().AddEventListener(this);
        }

        public void Dispose()
        {
            sydaro.ui.LayoutLayerFactory.GetInstance().RemoveEventListener(this);
            sydaro.ui.LayoutLayerFactory.GetInstance().ClearCutscenePlayer();
        }

        public override bool OnUpdate(cynovik.Timestep timestep)
        {
            if (m_CameraControllerManager != null)
            {
                m_CameraControllerManager.UpdateControllers(timestep);
            }

            foreach (M3GAnimatorComponent animatorComponent in m_M3gAnimators)
            {
                animatorComponent.Animate(timestep);
            }

            // Fixed-step components update before frame components. The composite camera is
            // updated last, so it uses the positions produced this frame.
            m_ComponentUpdateManager.FixedUpdate(timestep);
            m_ComponentUpdateManager.FrameUpdate(timestep);

            m_FadeLayer.OnUpdate(timestep);

            if (m_CameraControllerManager != null)
            {
                m_CameraControllerManager.UpdateCompositeCamera(timestep);
            }
            
            return false;
        }

        public override void SetOrientation(cynovik.Orientation orientation)
        {
            base.SetOrientation(orientation);

            // Example: a 480 by 320 layer gives the scene's default camera an aspect ratio of 1.5.
            float aspectRatio = (float) GetWidth()/(float) GetHeight();

            if (m_Scene.GetDefaultCamera() != null)
                m_Scene.GetDefaultCamera().SetAspectRatio(aspectRatio);
        }

        private void ContinueToMenu()
        {
            
        }

        public override bool OnEvent(cynovik.Event event_)
        {
            if (event_.GetType() == (int)cynovik.Event.CoreEventType.LAYER_INSERT)
            {
                // Each LAYER_INSERT event creates and pushes a new menu layout carrying the task's
                // car description.
                sydaro.ui.ShowroomLayoutLayer showroomMenu = sydaro.ui.LayoutLayerFactory.GetInstance().CreateLayoutLayer((int)sydaro.ui.Screen.SCREEN_CAR_SHOWROOM) as sydaro.ui.ShowroomLayoutLayer;
                showroomMenu.SetCarDescription(m_CarDescription);
                GetLayerStack().Push(showroomMenu);
                m_FreelookCameraController.SetShowroomLayer(this);
            }

            // Every event, LAYER_INSERT included, is then passed on to the camera controller
            // manager.
            m_CameraControllerManager.OnEvent(event_);

            return false;
        }

        public override void OnDraw(Renderer renderer)
        {
            if(m_Scene!=null && m_Scene.GetDefaultCamera()!=null)
            {
                renderer.Clear(m_Background);

                cynovik.componentsold.cameras.CameraComponent cameraComponent = m_Scene.GetDefaultCamera();
                cynovik.componentsold.transforms.TransformComponent cameraTransform = cameraComponent.GetActorUnsafe().GetTransformComponent();

                // The camera actor's world transform is copied into an M3G Transform, because the
                // renderer takes the camera and its transform as separate arguments.
                Transform transform = new Transform();
                transform.Set(cameraTransform.GetWorldTransform());

                renderer.SetCamera(cameraComponent.GetM3GCamera(), transform);
                renderer.Render(m_Scene);
            }
        }
    }
}
