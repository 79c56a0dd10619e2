using System;
using Vectormath.Aos;

namespace microedition.m3g
{
    // A 4x4 matrix; Get/Set of float[16] are row-major as in JSR-184.
    public class Transform
    {
        public Transform()
        {
            m_Matrix = Matrix4.identity();
        }

        public Transform( Transform transform )
        {
            m_Matrix = transform.m_Matrix;
        }

        public Transform( Matrix4 matrix )
        {
            m_Matrix = matrix;
        }

        public Matrix4 GetMatrix()
        {
            return m_Matrix;
        }

        public void SetIdentity()
        {
            m_Matrix = Matrix4.identity();
        }

        public void Set( Transform transform )
        {
            m_Matrix = transform.m_Matrix;
        }

        public void Set( Matrix4 matrix )
        {
            m_Matrix = matrix;
        }

        public void SetMatrix( Matrix4 matrix )
        {
            m_Matrix = matrix;
        }

        public void Set( float[] matrix )
        {
            // The input is row-major, so column j takes elements j, j+4, j+8 and j+12. A
            // translation in elements 3, 7 and 11 lands in column 3, where GetTranslate reads it.
            m_Matrix = new Matrix4(
                new Vector4( matrix[ 0 ], matrix[ 4 ], matrix[ 8 ], matrix[ 12 ] ),
                new Vector4( matrix[ 1 ], matrix[ 5 ], matrix[ 9 ], matrix[ 13 ] ),
                new Vector4( matrix[ 2 ], matrix[ 6 ], matrix[ 10 ], matrix[ 14 ] ),
                new Vector4( matrix[ 3 ], matrix[ 7 ], matrix[ 11 ], matrix[ 15 ] ) );
        }

        /// <summary>
        /// Writes row-major, the reverse of Set(float[]). The array must hold at least 16 elements.
        /// </summary>
        public void Get( ref float[] matrix )
        {
            for( int row = 0; row < 4; row++ )
                for( int col = 0; col < 4; col++ )
                    matrix[ row * 4 + col ] = m_Matrix.getCol( col ).getElem( row );
        }

        public void Invert()
        {
            m_Matrix = Matrix4.inverse( m_Matrix );
        }

        public void PostMultiply( Transform transform )
        {
            // The argument goes on the right. With column vectors it acts on a point before this
            // matrix does.
            m_Matrix = m_Matrix * transform.m_Matrix;
        }

        public void PostScale( float sx, float sy, float sz )
        {
            m_Matrix = m_Matrix * Matrix4.scale( new Vector3( sx, sy, sz ) );
        }

        // Angle in degrees about the axis (ax, ay, az).
        public void PostRotate( float angle, float ax, float ay, float az )
        {
            // A zero angle leaves the matrix unchanged without touching the axis.
            if( angle == 0.0f )
                return;
            Vector3 axis = Vector3.normalize( new Vector3( ax, ay, az ) );
            // Degrees are converted to radians, so 90 becomes π/2.
            m_Matrix = m_Matrix * Matrix4.rotation( angle * ( (float)Math.PI / 180.0f ), axis );
        }

        // fovy in degrees.
        public void PostPerspective( float fovy, float aspectRatio, float near, float far )
        {
            m_Matrix = m_Matrix * Camera.PerspectiveMatrix( fovy, aspectRatio, near, far );
        }

        public void GetTranslate( ref float x, ref float y, ref float z )
        {
            x = m_Matrix.mCol3.mX;
            y = m_Matrix.mCol3.mY;
            z = m_Matrix.mCol3.mZ;
        }

        // Multiplies (x, y, z, w) by this matrix in place; a 3-component vector is a direction (w = 0).
        public void TransformVector( ref float[] vector )
        {
            // A 3-element vector gets w = 0, so the translation column has no effect on it. A
            // 4-element vector uses its own w.
            Vector4 v = m_Matrix * new Vector4( vector[ 0 ], vector[ 1 ], vector[ 2 ], vector.Length > 3 ? vector[ 3 ] : 0.0f );
            vector[ 0 ] = v.mX;
            vector[ 1 ] = v.mY;
            vector[ 2 ] = v.mZ;
            if( vector.Length > 3 )
                vector[ 3 ] = v.mW;
        }

        private Matrix4 m_Matrix;
    }
}
