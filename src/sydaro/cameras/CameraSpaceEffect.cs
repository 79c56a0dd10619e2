using Vectormath.Aos;

using microedition.m3g;

namespace sydaro.cameras
{
    // A model that stays fixed in front of the camera (the nitro and overdrive streaks)
    public class CameraSpaceEffect
    {
        public CameraSpaceEffect(Model model)
        {
            m_Model = model;
            m_Enabled = false;
            m_Transform = new Transform();
        }

        public Model GetModel()
        {
            return m_Model;
        }

        public bool IsEnabled()
        {
            return m_Enabled;
        }

        public void SetEnabled(bool enabled)
        {
            m_Enabled = enabled;
        }

        /// <summary>
        /// Copies the camera matrix onto the model's group so the model sits in camera space; it
        /// has to run every frame the camera moves. This is applied whether or not the effect is
        /// enabled.
        /// </summary>
        public void Update(Matrix4 cameraTransform)
        {
            m_Transform.Set(cameraTransform);
            m_Model.GetGroup().SetTransform(m_Transform);
        }

        private Model m_Model;
        private bool m_Enabled;
        private Transform m_Transform;
    }
}
