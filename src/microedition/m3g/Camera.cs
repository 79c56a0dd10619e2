using System;
using Vectormath.Aos;

namespace microedition.m3g
{
    public class Camera : Node
    {
        public new const int M3G_UNIQUE_CLASS_ID = 5;

        public const int GENERIC = 48;
        public const int PARALLEL = 49;
        public const int PERSPECTIVE = 50;

        /// <summary>
        /// The parameters stay 0 until a setter is called. A generic camera starts with a new
        /// Transform as its projection.
        /// </summary>
        public Camera()
        {
            m_ProjectionType = GENERIC;
            m_Projection = new Transform();
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public static new Camera m3g_cast( Object3D obj )
        {
            return obj as Camera;
        }

        // fovy in degrees.
        public void SetPerspective( float fovy, float aspectRatio, float near, float far )
        {
            m_ProjectionType = PERSPECTIVE;
            // The type must be set before SetParams, because SetParams picks the matrix by type.
            SetParams( fovy, aspectRatio, near, far );
        }

        // height is the height of the view volume; its width is aspectRatio * height.
        public void SetParallel( float height, float aspectRatio, float near, float far )
        {
            m_ProjectionType = PARALLEL;
            SetParams( height, aspectRatio, near, far );
        }

        public float GetFovy()
        {
            return m_Params[ 0 ];
        }

        public void SetFovy( float fovy )
        {
            // Each single setter keeps the other three parameters. On a generic camera they only
            // store values and leave the matrix alone.
            SetParams( fovy, m_Params[ 1 ], m_Params[ 2 ], m_Params[ 3 ] );
        }

        public float GetAspectRatio()
        {
            return m_Params[ 1 ];
        }

        public void SetAspectRatio( float aspectRatio )
        {
            SetParams( m_Params[ 0 ], aspectRatio, m_Params[ 2 ], m_Params[ 3 ] );
        }

        public float GetNearClip()
        {
            return m_Params[ 2 ];
        }

        public void SetNearClip( float near )
        {
            SetParams( m_Params[ 0 ], m_Params[ 1 ], near, m_Params[ 3 ] );
        }

        public float GetFarClip()
        {
            return m_Params[ 3 ];
        }

        public void SetFarClip( float far )
        {
            SetParams( m_Params[ 0 ], m_Params[ 1 ], m_Params[ 2 ], far );
        }

        // Keeps the parameters and, for a perspective or parallel camera, makes its matrix from them.
        private void SetParams( float fovyOrHeight, float aspectRatio, float near, float far )
        {
            m_Params[ 0 ] = fovyOrHeight;
            m_Params[ 1 ] = aspectRatio;
            m_Params[ 2 ] = near;
            m_Params[ 3 ] = far;
            if( m_ProjectionType == PERSPECTIVE )
            {
                m_Projection.Set( PerspectiveMatrix( fovyOrHeight, aspectRatio, near, far ) );
            }
            else if( m_ProjectionType == PARALLEL )
            {
                // For example, height 2 and aspect ratio 1.5 give h 1 and w 1.5, so x runs from
                // -1.5 to 1.5 and y from -1 to 1.
                float h = fovyOrHeight * 0.5f;
                float w = aspectRatio * h;
                m_Projection.Set( Matrix4.orthographic( -w, w, -h, h, near, far ) );
            }
        }

        // JSR-184's perspective projection (fovy in degrees).
        internal static Matrix4 PerspectiveMatrix( float fovy, float aspectRatio, float near, float far )
        {
            // fovy * pi / 360 is half the angle, in radians. For example, fovy 90 gives tan 45° =
            // 1, so h is 1; with aspect ratio 2, w is 0.5.
            float h = 1.0f / (float)Math.Tan( fovy * ( (float)Math.PI / 360.0f ) );
            float w = h / aspectRatio;
            // For example, near 1 and far 11 give d = -0.1, so the z terms are 12 * -0.1 = -1.2
            // and 2 * 1 * 11 * -0.1 = -2.2. Each Vector4 is a column.
            float d = 1.0f / ( near - far );
            return new Matrix4(
                new Vector4( w, 0.0f, 0.0f, 0.0f ),
                new Vector4( 0.0f, h, 0.0f, 0.0f ),
                new Vector4( 0.0f, 0.0f, ( near + far ) * d, -1.0f ),
                new Vector4( 0.0f, 0.0f, 2.0f * near * far * d, 0.0f ) );
        }

        public void SetGeneric( Transform transform )
        {
            m_ProjectionType = GENERIC;
            m_Projection.Set( transform );
        }

        public void SetGeneric( Matrix4 matrix )
        {
            m_ProjectionType = GENERIC;
            m_Projection.Set( matrix );
        }

        // Copies the projection matrix into transform and returns the projection type.
        public int GetProjection( Transform transform )
        {
            // A null transform only asks for the type.
            if( transform != null )
                transform.Set( m_Projection );
            return m_ProjectionType;
        }

        // Copies fovy (or height), aspect ratio, near and far into params and returns the projection type.
        public int GetProjection( float[] params_ )
        {
            // For a generic camera params is left as it was.
            if( params_ != null && m_ProjectionType != GENERIC )
                Array.Copy( m_Params, params_, 4 );
            return m_ProjectionType;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Camera camera = (Camera)ret;
            camera.m_ProjectionType = m_ProjectionType;
            // The parameters and projection are copied, so the two cameras do not share them.
            camera.m_Params = (float[])m_Params.Clone();
            camera.m_Projection = new Transform( m_Projection );
        }

        private int m_ProjectionType;
        private float[] m_Params = new float[ 4 ];
        private Transform m_Projection;
    }
}
