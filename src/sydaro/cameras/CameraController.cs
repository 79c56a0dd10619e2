using Vectormath.Aos;

namespace sydaro.cameras
{
    /// <summary>
    /// Holds the pose and field of view that a subclass sets in OnUpdate. CameraControllerManager
    /// reads them to place the scene camera.
    /// </summary>
    public class CameraController
    {
        public CameraController()
        {
            m_Position = new Vector3( 0.0f );
            m_Rotation = Quat.identity();
            m_Fov = 45.0f;
        }

        // Accessors
        public Vector3 GetPosition()
        {
            return m_Position;
        }

        public Quat GetRotation()
        {
            return m_Rotation;
        }

        public float GetFov()
        {
            return m_Fov;
        }

        /// <summary>
        /// The public entry points only forward to the virtual hooks below.
        /// </summary>
        public void Update( cynovik.Timestep timestep )
        {
            OnUpdate( timestep );
        }

        public void Event( cynovik.Event event_ )
        {
            OnEvent( event_ );
        }

        public void Reset()
        {
            OnReset();
        }

        public virtual void OnAdded( sydaro.cameras.CameraControllerManager cameraManager ) {}
        public virtual bool OnEvent( cynovik.Event event_ ) { return false; }

    #region Protected
        protected void SetPosition( Vector3 position )
        {
            m_Position = position;
        }

        protected void SetRotation( Quat rotation )
        {
            m_Rotation = rotation;
        }

        // transform is a view matrix (Matrix4.lookAt): the camera frame is its inverse
        protected void SetTransform( Matrix4 transform )
        {
            // orthoInverse holds only for rotation plus translation, which lookAt produces. A
            // scaled matrix would give a wrong pose.
            transform = Matrix4.orthoInverse( transform );
            SetPosition( transform.getTranslation() );
            SetRotation( new Quat( transform.getUpper3x3() ) );
        }

        protected void SetFov( float fov )
        {
            m_Fov = fov;
        }

        // Override this method to update your controller rotation and/or position
        public virtual void OnUpdate( cynovik.Timestep timestep ) {}

        // Override this method to reset the camera behaviour to its starting position. 
        // For example, a chase cam would want to reset to be behind its target
        protected virtual void OnReset() {}
    #endregion
        
    #region Private
        private Vector3 m_Position;
        private Quat m_Rotation;
        private float m_Fov;
    #endregion
    }
}
