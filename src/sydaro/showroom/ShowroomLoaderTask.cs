/*
 * Loads the showroom in the background. It loads the career-specific scene and picks and loads a
 * car prefab, then places a mirrored copy under the same locator. It registers every root actor
 * with a component update manager and finally builds the ShowroomLayer from the results. The layer
 * reads everything through this task's getters, so those values are complete only after
 * LoadShowroom finishes. Run repeats LoadShowroom while progress is below 1, and LoadShowroom sets
 * progress to 1 at its end, so one completed pass ends the loop. The M3G object cache is bound to
 * this task while loading and released at the end.
 */
#region

using System.Collections.Generic;
using microedition.m3g;
using sydaro.car;
using sydaro.cameras;
using sydaro.gamedata;
using CareerType = sydaro.gamedata.CareerType;
using sydaro.layers;
using sydaro.track;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using Renderer = microedition.m3g.Renderer;

#endregion

namespace sydaro.showroom
{
    public class ShowroomLoaderTask : LayerLoaderTask
    {
        private ShowroomCameraController m_FreelookCameraController;
        private Actor m_CarActor;
        private CameraControllerManager m_CameraControllerManager;
        private CarDescriptionComponent m_CarDescription;
        private Scene m_Scene;
        private Actor m_ReflectedCarActor;
        private RaycastCarComponent m_RaycastCarComponent;
        /// <summary>
        /// Filled in LoadShowroom with every M3GAnimatorComponent found under the scene's root
        /// actors; the layer animates this same list on each update.
        /// </summary>
        private List<M3GAnimatorComponent> m_M3gAnimators = new List<M3GAnimatorComponent>();
        private general.components.ComponentUpdateManager m_ComponentUpdateManager;
        private ShowroomLayer m_ShowroomLayer;
        private int m_TransitionToScreen;


        public ShowroomLoaderTask(int transitionToScreen)
        {
            m_CarActor = null;
            m_CameraControllerManager = new CameraControllerManager();
            m_Scene = null;
            m_ComponentUpdateManager = new general.components.ComponentUpdateManager();
            m_RaycastCarComponent = null;
            m_ShowroomLayer = null;

            m_TransitionToScreen = transitionToScreen;

            m_FreelookCameraController = null;
        }

        public ShowroomCameraController GetFreelookCameraController()
        {
            return m_FreelookCameraController;
        }

        public Scene GetScene()
        {
            return m_Scene;
        }

        public Actor GetCarActor()
        {
            return m_CarActor;
        }

        public Actor GetReflectedActor()
        {
            return m_ReflectedCarActor;
        }

        public RaycastCarComponent GetRaycastCarComponent()
        {
            return m_RaycastCarComponent;
        }

        public List<M3GAnimatorComponent> GetAnimators()
        {
            return m_M3gAnimators;
        }

        public general.components.ComponentUpdateManager GetComponentUpdateManager()
        {
            return m_ComponentUpdateManager;
        }

        public CameraControllerManager GetCameraControllerManager()
        {
            return m_CameraControllerManager;
        }

        public CarDescriptionComponent GetCarDescription()
        {
            return m_CarDescription;
        }

        public override cynovik.Layer GetGameLayer()
        {
            return m_ShowroomLayer;
        }

        public override void Run()
        {
            // LoadShowroom ends with SetProgress(1.0f), so one pass that reaches its end satisfies
            // this condition.
            while (GetProgress() < 1)
            {
                LoadShowroom();
            }
        }

        private void LoadShowroom()
        {
            cynovik.ipsp.IPSP.GetIPSP().ResumeLogging();

            cynovik.m3g.ObjectCache cache = cynovik.app.Application.GetApplication().GetM3GCache();
            // Binds the cache to this task while the scene and car prefabs are deserialized; it is
            // set back to null as the last step.
            cache.SetTask(this);

            sydaro.ui.LayoutLayerFactory.GetInstance().ClearTexturePack("/published/texturepacks_ui/in_game.m3g");

            general.components.ComponentUpdateManager updateManager = m_ComponentUpdateManager;
            // Update layers are registered before any actor is added. Only the ChopperComponent
            // layer is given an update type, FixedUpdateComponent; the others are added without
            // one.
            updateManager.AddLayer("AnimationComponent", 5);
            updateManager.AddLayer("RaceRuleChecker", 4);
            updateManager.AddLayer("BrakelightComponent", 3);
            updateManager.AddLayer("ShadowComponent", 2);
            updateManager.AddLayer("ChopperComponent", 1, general.components.ComponentUpdateManager.UpdateType.FixedUpdateComponent);

            CareerType.CareerType selectedCareer =
                cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();

            TrackLoaderSB trackLoader = new TrackLoaderSB();

            // Cop careers load the cop showroom scene and every other career loads the racer one,
            // both through the same front-end scene loader.
            if (selectedCareer == CareerType.CareerType.CareerType_Cop)
            {
                SceneDeserializer sceneDeserializer = SceneDeserializer.NewInstance("/published/scenes/showroom_cop.scene.sb", cache);

                TrackLoader.Result trackResult = trackLoader.LoadFrontEndScene(sceneDeserializer);
                m_Scene = trackResult.GetScene();
                
            }
            else
            {
                SceneDeserializer sceneDeserializer = SceneDeserializer.NewInstance("/published/scenes/showroom_racer.scene.sb", cache);
                TrackLoader.Result trackResult = trackLoader.LoadFrontEndScene(sceneDeserializer);
                m_Scene = trackResult.GetScene();
            }

            m_FreelookCameraController = new ShowroomCameraController();
            // The camera manager is bound to the new scene's default camera and snapped straight
            // to the freelook controller. That controller receives the car actor later, once the
            // car is loaded.
            m_CameraControllerManager.SetCameraComponent(m_Scene.GetDefaultCamera());
            m_CameraControllerManager.SnapTo(m_FreelookCameraController);
            m_CameraControllerManager.DisableHorizonTilt(0);

            // The loaders use the cache
            CarLoader carLoader = new CarLoader();

            if (!cynovik.app.Application.GetApplication().GetDebugShowroom())
            {
                List<CarDescriptionComponent> carDescriptions =
                    cynovik.app.Application.GetApplication().GetGameDescription().GetCarDescriptions(selectedCareer);
                // Each unlocked car overwrites the choice, so the last unlocked description in
                // list order wins. Example: A unlocked, B locked and C unlocked selects C.
                for (int i = 0; i < carDescriptions.Count; i++)
                {
                    if (cynovik.app.Application.GetApplication().GetProgressionManager().IsCarUnlocked(carDescriptions[i].GetID()))
                    {
                        m_CarDescription = carDescriptions[i];
                    }
                }
            }
            else
            {
                // In the debug showroom the debug flag is reset, and the progression manager's
                // selected car for the career is used instead of the unlocked scan.
                cynovik.app.Application.GetApplication().ResetDebugShowroom();

                CareerType.CareerType careerType =
                    cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
                string currentCarStr =
                    cynovik.app.Application.GetApplication()
                        .GetProgressionManager()
                        .GetSelectedCar(careerType);

                m_CarDescription =
                    cynovik.app.Application.GetApplication().GetGameDescription().GetCarDescription(
                        currentCarStr, careerType);
            }

            if (selectedCareer == CareerType.CareerType.CareerType_Cop)
            {
                // Cop cars load without a colour argument, while racer cars pass the colour the
                // progression manager holds for that car ID.
                m_CarActor = carLoader.LoadFrontendPrefab(m_CarDescription.GetPrefabFilename(), cache, false);
            }
            else
            {
                m_CarActor = carLoader.LoadFrontendPrefab(m_CarDescription.GetPrefabFilename(), cache, false,
                                                          cynovik.app.Application.GetApplication().GetProgressionManager().
                                                              GetCarColor(m_CarDescription.GetID()));
            }

            // Setup showroom camera manually
            m_FreelookCameraController.SetCarActor(m_CarActor);
            // A zero-length step positions the freelook and composite cameras before the first
            // real update.
            m_FreelookCameraController.OnUpdate(new cynovik.Timestep(0));
            m_CameraControllerManager.UpdateCompositeCamera(new cynovik.Timestep(0));

            if (m_CarActor != null)
            {
                if (selectedCareer == CareerType.CareerType.CareerType_Cop)
                {
                    CarLoader.AddHemisphereMap(m_CarActor, HemisphereMapDatabase.GetShowroomCopTexture(),
                                               m_CameraControllerManager);
                }
                else
                {
                    CarLoader.AddHemisphereMap(m_CarActor, HemisphereMapDatabase.GetShowroomRacerTexture(),
                                               m_CameraControllerManager);
                }
                m_RaycastCarComponent = m_CarActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());

                m_CarActor.GetTransformComponent().SetLocalPosition(new Vectormath.Aos.Vector3(m_CarActor.GetTransformComponent().GetLocalPosition().mX,
                                                                        m_CarActor.GetTransformComponent().GetLocalPosition().mY +
                                                                        0.03f,
                                                                        m_CarActor.GetTransformComponent().GetLocalPosition().mZ));

                // The car, lifted 0.03 units on Y, is parented to the actor named car_locator in
                // the loaded scene.
                m_Scene.GetActor("car_locator").AddChild(m_CarActor);

                if (selectedCareer == CareerType.CareerType.CareerType_Cop)
                {
                    // A second instance of the same prefab, following the same colour rule,
                    // becomes the mirrored reflection.
                    m_ReflectedCarActor = carLoader.LoadFrontendPrefab(m_CarDescription.GetPrefabFilename(), cache, false);
                }
                else
                {
                    m_ReflectedCarActor = carLoader.LoadFrontendPrefab(m_CarDescription.GetPrefabFilename(), cache, false,
                                                          cynovik.app.Application.GetApplication().GetProgressionManager().
                                                              GetCarColor(m_CarDescription.GetID()));
                }

                // Scaling Y by -1 mirrors the copy vertically; it is then moved down by twice the
                // main car's chassis rest height. Example: a rest height of 0.4 moves it down 0.8.
                m_ReflectedCarActor.GetTransformComponent().SetLocalScale(new Vectormath.Aos.Vector3(1,-1, 1));

                m_ReflectedCarActor.GetTransformComponent().SetLocalPosition(new Vectormath.Aos.Vector3(m_ReflectedCarActor.GetTransformComponent().GetLocalPosition().mX,
                                                                        m_ReflectedCarActor.GetTransformComponent().GetLocalPosition().mY -
                                                                        m_RaycastCarComponent.GetChassisRestHeight()*2,
                                                                        m_ReflectedCarActor.GetTransformComponent().GetLocalPosition().mZ));

                // The reflection is wrapped in a plain holder actor before going under
                // car_locator, so the locator gains both the car and this holder as children.
                Actor holder = new Actor();
                holder.AddChild(m_ReflectedCarActor);

                m_Scene.GetActor("car_locator").AddChild(holder);
            }

            if (m_Scene != null)
            {
                List<Actor> rootActors = m_Scene.GetRootActors();
                // Root actors are handed to the update manager, and each root's child animators
                // are appended to m_M3gAnimators.
                foreach (Actor actor in rootActors)
                {
                    m_ComponentUpdateManager.AddActor(actor);
                    // Also look for child m3g-animators
                    actor.GetComponentsInChildren(m_M3gAnimators);
                }
            }

            // Activation happens only after every root actor has been added.
            m_ComponentUpdateManager.Activate();

            // Create the showroom layer for this task.
            m_ShowroomLayer = new ShowroomLayer(this,m_TransitionToScreen);
            // The layer is created just before this, once every getter it reads holds its final
            // value. Setting progress to 1 then ends Run's loop.
            SetProgress(1.0f);

            cache.SetTask(null);
        }
    }
}
