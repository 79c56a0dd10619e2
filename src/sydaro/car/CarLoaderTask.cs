/*
 * A loading task that builds one car actor from a prefab file and prepares it for display. The
 * constructor only stores its settings; Run does the work: it loads either the frontend or the
 * in-race prefab through the application's M3G cache, then gives an unlocked car the hemisphere
 * map or a locked car the locked texture, adds the nitro camera effect only to a local race car,
 * and reports full progress. GetCarActor returns null until Run has finished.
 */
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;
using cynovik.app;
using microedition.m3g;
using cynovik.debug;
using cynovik.m3g;
using sydaro.cameras;

namespace sydaro.car
{
    public class CarLoaderTask : Task
    {
        public CarLoaderTask(string carPrefabFilename, bool frontendCar, bool locked, bool isLocal, Color color, Texture2D hemisphereMap, CameraControllerManager cameraControllerManager)
        {
            m_CarPrefabFilename = carPrefabFilename;
            m_FrontendCar = frontendCar;
            m_IsLocal = isLocal;
            m_Locked = locked;
            m_Color = color;
            m_HemisphereMap = hemisphereMap;
            m_CameraControllerManager = cameraControllerManager;
            m_CarActor = null;

            // Locked cars always load in white, whatever colour was passed.
            if (m_Locked)
            {
                m_Color = Color.WHITE;
            }
        }

        public Actor GetCarActor()
        {
            return m_CarActor;
        }

        public override void Run()
        {
            CarLoader carLoader = new CarLoader();

            ObjectCache objectCache = Application.GetApplication().GetM3GCache();

            if (m_FrontendCar)
            {
                m_CarActor = carLoader.LoadFrontendPrefab(m_CarPrefabFilename, objectCache, true, m_Color);
            }
            else
            {
                m_CarActor = carLoader.LoadPrefab(m_CarPrefabFilename, objectCache, m_Color);
            }

            if (!m_Locked)
            {
                CarLoader.AddHemisphereMap(m_CarActor, m_HemisphereMap, m_CameraControllerManager);
            }
            else
            {
                CarLoader.ApplyLocked(m_CarActor, objectCache, "/published/textures/cars/texture_car_locked.m3g");
            }

            // Only add the nitro camera effect to the local player in a multiplayer scenario
            if (!m_FrontendCar && m_IsLocal)
            {
                CarLoader.CreateNitroCameraSpaceEffect(m_CarActor);
            }
            // Progress is reported once, as complete, after all the steps above.
            SetProgress(1.0f);
        }

        private Actor m_CarActor;
        private string m_CarPrefabFilename;
        private Color m_Color;
        private Texture2D m_HemisphereMap;
        private CameraControllerManager m_CameraControllerManager;
        private bool m_FrontendCar;
        private bool m_Locked;
        private bool m_IsLocal;
    }
}
