/*
 * Wraps an M3G Camera so an actor can carry a perspective camera as a component, with pass-through
 * getters and setters for its projection parameters. The component requires its actor to have a
 * TransformComponent. Its own Transform is used only as scratch space for reading the projection
 * matrix.
 */
using Vectormath.Aos;

using microedition.m3g;

using cynovik.componentsold.transforms;

namespace cynovik.componentsold.cameras
{
    public class CameraComponent : Component
    {
        private static ComponentType result = new ComponentType("Camera", Component.Type());

        private Camera m_Camera;
        private Transform m_Transform;

        public CameraComponent()
        {
            m_Camera = new Camera();
            m_Transform = new Transform();
            // Starts with a 60-degree vertical field of view, square aspect and clip planes at
            // 0.01 and 100 until the setters change them.
            m_Camera.SetPerspective(60.0f, 1.0f, 0.01f, 100.0f);
        }

        public static ComponentType Type() { return result; }
        override public ComponentType GetType() { return Type(); }
        override public void AddRequiredComponents(Actor actor)
        {
            base.AddRequiredComponents(actor);
            actor.AddRequiredComponent<TransformComponent>(TransformComponent.Type());
        }

        public float GetFovy() { return m_Camera.GetFovy(); }
        public float GetAspectRatio() { return m_Camera.GetAspectRatio(); }
        public float GetNearClip() { return m_Camera.GetNearClip(); }
        public float GetFarClip() { return m_Camera.GetFarClip(); }
        public int GetScope() { return m_Camera.GetScope(); }

        /// <summary>
        /// Each call rewrites m_Transform from the camera's current projection before reading its
        /// matrix, so the result reflects any setter calls made before it.
        /// </summary>
        public Matrix4 GetProjectionTransform() { m_Camera.GetProjection(m_Transform); return m_Transform.GetMatrix(); }

        public void SetFovy(float fov) { m_Camera.SetFovy(fov); }
        public void SetAspectRatio(float aspectRatio) { m_Camera.SetAspectRatio(aspectRatio); }
        public void SetNearClip(float near) { m_Camera.SetNearClip(near); }
        public void SetFarClip(float far) { m_Camera.SetFarClip(far); }

        public Camera GetM3GCamera() { return m_Camera; }
    }
}
