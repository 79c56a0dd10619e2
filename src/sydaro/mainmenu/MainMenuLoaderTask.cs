/*
 * Loads everything the main menu needs and passes it to a MainMenuLayer: UI texture packs, the
 * front-end scene, an intro cutscene camera, a freelook camera, the selected cop and racer cars,
 * road actors and a component update manager. Run repeats LoadMainMenu until progress reaches 1,
 * which LoadMainMenu sets at its end, and then defers to the base task. The loaded objects stay in
 * fields behind getters. The MainMenuLayer is given this task so it can read them, and
 * GetGameLayer returns that same layer.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.m3g;
using microedition.m3g;
using sydaro.car;
using sydaro.cameras;
using sydaro.layers;
using sydaro.rendering;
using sydaro.track;
using sydaro.ui;
using sydaro.debug;
using cynovik.ipsp;
using sydaro.event_;
using sydaro.gamedata;
using sydaro.gamedata.CareerType;
using general.components;
using sydaro.physics;

namespace sydaro.mainmenu
{
    public class MainMenuLoaderTask : LayerLoaderTask
    {
        private Node m_CopNode;
        private Node m_RacerNode;
        private CutscenePlayer m_CutscenePlayer;
        private FreelookCameraController m_FreelookCameraController;
        private CameraControllerManager m_CameraControllerManager;
        private Scene m_Scene;
        private Actor m_CopActor;
        private Actor m_RacerActor;
        private RaycastCarComponent m_CopRaycastCarComponent;
        private RaycastCarComponent m_RacerRaycastCarComponent;
        private List<Actor> m_RoadMeshes = new List<Actor>();
        private ComponentUpdateManager m_ComponentUpdateManager;

        // To get the same layer again when reinserting LoadedTask.
        private MainMenuLayer m_MainMenuLayer;

        /// <summary>
        /// Screen index handed to MainMenuLayer; the parameterless constructor passes 1.
        /// </summary>
        int m_TransitionToScreen;
        public MainMenuLoaderTask() : this(1) { }
        public MainMenuLoaderTask(int transitionToScreen)
        {
            // Both managers are created here rather than during loading, so their getters return
            // them before LoadMainMenu runs.
            m_CameraControllerManager = new CameraControllerManager();
            m_ComponentUpdateManager = new ComponentUpdateManager();
            m_TransitionToScreen = transitionToScreen;
        }

        public Node GetCopNode()
        {
            return m_CopNode;
        }

        public Node GetRacerNode()
        {
            return m_RacerNode;
        }

        public CutscenePlayer GetCutscenePlayer()
        {
            return m_CutscenePlayer;
        }

        public FreelookCameraController GetFreelookCameraController()
        {
            return m_FreelookCameraController;
        }

        public CameraControllerManager GetCameraControllerManager()
        {
            return m_CameraControllerManager;
        }

        public Scene GetScene()
        {
            return m_Scene;
        }

        public Actor GetCopActor()
        {
            return m_CopActor;
        }

        public Actor GetRacerActor()
        {
            return m_RacerActor;
        }

        public RaycastCarComponent GetCopRaycastCarComponent()
        {
            return m_CopRaycastCarComponent;
        }

        public RaycastCarComponent GetRacerRaycastCarComponent()
        {
            return m_RacerRaycastCarComponent;
        }

        public List<Actor> GetRoadMeshes()
        {
            return m_RoadMeshes;
        }

        public ComponentUpdateManager GetComponentUpdateManager()
        {
            return m_ComponentUpdateManager;
        }

        // LoaderTask
        public override Layer GetGameLayer()
        {
            return m_MainMenuLayer;
        }

        public override void Run()
        {
            // LoadMainMenu ends by setting progress to 1, so a pass that reaches that line exits
            // the loop after one call.
            while (GetProgress() < 1)
            {
                LoadMainMenu();
            }
            base.Run();
        }

        private void LoadMainMenu()
        {
            IPSP.GetIPSP().ResumeLogging();
            ObjectCache cache = Application.GetApplication().GetM3GCache();
            // The cache is tied to this task while loading runs and released with SetTask(null)
            // just before progress is marked complete.
            cache.SetTask(this);

            // The in-game UI pack is cleared before the main-menu and dialog packs are loaded.
            sydaro.ui.LayoutLayerFactory.GetInstance().ClearTexturePack("/published/texturepacks_ui/in_game.m3g");
            sydaro.ui.LayoutLayerFactory.GetInstance().LoadTexturePack("/published/texturepacks_ui/main_menu.m3g");
            sydaro.ui.LayoutLayerFactory.GetInstance().LoadTexturePack("/published/texturepacks_ui/dialog.m3g");
            // Registers component types with the numbers 5 down to 1; only the chopper component
            // is given the fixed-update type.
            m_ComponentUpdateManager.AddLayer("AnimationComponent", 5);
            m_ComponentUpdateManager.AddLayer("RaceRuleChecker", 4);
            m_ComponentUpdateManager.AddLayer("BrakelightComponent", 3);
            m_ComponentUpdateManager.AddLayer("ShadowComponent", 2);
            m_ComponentUpdateManager.AddLayer("ChopperComponent", 1, ComponentUpdateManager.UpdateType.FixedUpdateComponent);
            // Any event loader left from earlier is cleared; without one this step is skipped.
            if (Application.GetApplication().eventLoader != null)
            {
                Application.GetApplication().eventLoader.Clear();
            }

            TrackLoaderSB loader = new TrackLoaderSB();
            // The scene file is read through the shared cache and built into a front-end scene by
            // the track loader.
            SceneDeserializer sceneDeserializer = SceneDeserializer.NewInstance("/published/scenes/main_menu.scene.sb", cache);
            TrackLoader.Result result = loader.LoadFrontEndScene(sceneDeserializer);

            m_Scene = result.GetScene();

            //create cutscene player
            m_CutscenePlayer = CutscenePlayer.CreateCutscenePlayer("/published/models/cameras/camera_intro.m3g", "/published/models/cameras/camera_intro.bin", "Look_at", "Look_from");

            //create freelook camera controller
            m_FreelookCameraController = new FreelookCameraController();

            //set default camera to match the one in the cutscene
            m_CameraControllerManager.SetCameraComponent(m_Scene.GetDefaultCamera());
            //jump to start of cutscene
            m_CameraControllerManager.SnapTo(m_CutscenePlayer.GetCameraController());
            m_CameraControllerManager.DisableHorizonTilt(0);

            // Anchor nodes for the two cars are looked up by name in the cutscene data.
            m_CopNode = m_CutscenePlayer.GetLocatorNode("J_car_cop_root");
            m_RacerNode = m_CutscenePlayer.GetLocatorNode("J_car_racer_root");

            CarLoader carLoader = new CarLoader();

            // Each car is the one the progression manager has selected for that career; the racer
            // also receives its saved colour, looked up by car ID.
            sydaro.gamedata.CareerType.CareerType careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
            string carId = Application.GetApplication().GetProgressionManager().GetSelectedCar(careerType);
            CarDescriptionComponent carDescription = Application.GetApplication().GetGameDescription().GetCarDescription(carId, careerType);
            m_CopActor = carLoader.LoadFrontendPrefab(carDescription.GetPrefabFilename(), cache, true);

            careerType = sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
            carId = Application.GetApplication().GetProgressionManager().GetSelectedCar(careerType);
            carDescription = Application.GetApplication().GetGameDescription().GetCarDescription(carId, careerType);
            m_RacerActor = carLoader.LoadFrontendPrefab(carDescription.GetPrefabFilename(), cache, true, Application.GetApplication().GetProgressionManager().GetCarColor(carDescription.GetID()));

            // The cop and racer get separate front-end hemisphere textures, and each is given the
            // camera controller manager.
            CarLoader.AddHemisphereMap(m_CopActor, HemisphereMapDatabase.GetFrontEndCopTexture(), m_CameraControllerManager);
            CarLoader.AddHemisphereMap(m_RacerActor, HemisphereMapDatabase.GetFrontEndRacerTexture(), m_CameraControllerManager);

            // A car joins the root actors only if loading returned it; otherwise its raycast
            // component field stays unset.
            if (m_RacerActor != null)
            {
                m_Scene.AddRootActor(m_RacerActor);
                m_RacerRaycastCarComponent = m_RacerActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            }
            if (m_CopActor != null)
            {
                m_Scene.AddRootActor(m_CopActor);
                m_CopRaycastCarComponent = m_CopActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            }
            
            // Three road actors are fetched by name and appended to the list.
            m_RoadMeshes.Add(m_Scene.GetActor("road_1"));
            m_RoadMeshes.Add(m_Scene.GetActor("road_2"));
            m_RoadMeshes.Add(m_Scene.GetActor("road_3"));

            // Every root actor, including the two cars just added, is registered with the update
            // manager before it is activated.
            if (m_Scene != null)
            {
                List<Actor> actors = m_Scene.GetRootActors();

                foreach (Actor actor in actors)
                {
                    m_ComponentUpdateManager.AddActor(actor);
                }
            }
            m_ComponentUpdateManager.Activate();

            // The layer is created last, once every object that it reads through the getters
            // exists.
            m_MainMenuLayer = new MainMenuLayer(this, m_TransitionToScreen);
            LayoutLayerFactory.GetInstance().PreloadEventSelect();

            cache.SetTask(null);
            // Setting progress to 1 ends the loop in Run.
            SetProgress(1);
        }
    }
}
