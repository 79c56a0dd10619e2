using System;
using Vectormath.Aos;

namespace microedition.m3g
{
    // An object with a translation T, an orientation R, a scale S and a generic matrix M; its composite is T R S M.
    public class Transformable : Object3D
    {
        public Transformable()
        {
            // Translation starts at 0 and scale at 1 from the field initializers. The orientation
            // starts as no rotation.
            m_Orientation = Quat.identity();
        }

        public void SetTranslation( float tx, float ty, float tz )
        {
            m_Translation = new Vector3( tx, ty, tz );
        }

        public void Translate( float tx, float ty, float tz )
        {
            m_Translation = m_Translation + new Vector3( tx, ty, tz );
        }

        public float GetXTranslation()
        {
            return m_Translation.mX;
        }

        public float GetZTranslation()
        {
            return m_Translation.mZ;
        }

        public void GetTranslation( ref float[] xyz )
        {
            xyz[ 0 ] = m_Translation.mX;
            xyz[ 1 ] = m_Translation.mY;
            xyz[ 2 ] = m_Translation.mZ;
        }

        public void SetScale( float sx, float sy, float sz )
        {
            m_Scale = new Vector3( sx, sy, sz );
        }

        public void Scale( float sx, float sy, float sz )
        {
            // Multiplies per axis. Translate adds instead.
            m_Scale = new Vector3( m_Scale.mX * sx, m_Scale.mY * sy, m_Scale.mZ * sz );
        }

        public void GetScale( ref float[] xyz )
        {
            xyz[ 0 ] = m_Scale.mX;
            xyz[ 1 ] = m_Scale.mY;
            xyz[ 2 ] = m_Scale.mZ;
        }

        // Angle in degrees about the axis (ax, ay, az).
        public void SetOrientation( float angle, float ax, float ay, float az )
        {
            m_Orientation = AngleAxis( angle, ax, ay, az );
        }

        public void PostRotate( float angle, float ax, float ay, float az )
        {
            // The new rotation goes on the right, so it turns about the object's already-rotated
            // axes.
            m_Orientation = m_Orientation * AngleAxis( angle, ax, ay, az );
        }

        public void SetOrientationQuat( float qx, float qy, float qz, float qw )
        {
            m_Orientation = new Quat( qx, qy, qz, qw );
        }

        // Fills qx, qy, qz, qw.
        public void GetOrientationQuat( ref float[] quat )
        {
            quat[ 0 ] = m_Orientation.mX;
            quat[ 1 ] = m_Orientation.mY;
            quat[ 2 ] = m_Orientation.mZ;
            quat[ 3 ] = m_Orientation.mW;
        }

        // Fills angle (degrees), ax, ay, az.
        public void GetOrientation( ref float[] angleAxis )
        {
            Quat q = m_Orientation;
            // For a unit quaternion, s = sin(angle/2). Below 1e-6 the result is reported as angle
            // 0 about (0, 0, 1), which avoids dividing by s. Example: q = (0, 0, 0.7071, 0.7071)
            // gives s = 0.7071, atan2 = 45°, so the angle is 90° about (0, 0, 1).
            float s = (float)Math.Sqrt( q.mX * q.mX + q.mY * q.mY + q.mZ * q.mZ );
            if( s < 1e-6f )
            {
                angleAxis[ 0 ] = 0.0f;
                angleAxis[ 1 ] = 0.0f;
                angleAxis[ 2 ] = 0.0f;
                angleAxis[ 3 ] = 1.0f;
                return;
            }
            angleAxis[ 0 ] = 2.0f * (float)Math.Atan2( s, q.mW ) * ( 180.0f / (float)Math.PI );
            angleAxis[ 1 ] = q.mX / s;
            angleAxis[ 2 ] = q.mY / s;
            angleAxis[ 3 ] = q.mZ / s;
        }

        public void SetTransform( ref Transform transform )
        {
            SetTransform( transform );
        }

        // A copy of transform becomes the generic matrix M; null makes M the identity.
        public void SetTransform( Transform transform )
        {
            if( transform == null )
                m_Transform.SetIdentity();
            else
                m_Transform.Set( transform );
        }

        public void SetTransform()
        {
            m_Transform.SetIdentity();
        }

        public void GetTransform( ref Transform transform )
        {
            // transform must be non-null; its contents are overwritten.
            transform.Set( m_Transform );
        }

        // Makes the composite transform equal to the matrix: T, R and S become identities and M the matrix.
        public void SetTransformTo( Matrix4 matrix )
        {
            // The composite T R S M equals the matrix only because T, R and S are reset to
            // identities here.
            m_Translation = new Vector3( 0.0f, 0.0f, 0.0f );
            m_Scale = new Vector3( 1.0f, 1.0f, 1.0f );
            m_Orientation = Quat.identity();
            m_Transform.Set( matrix );
        }

        public void SetTransformTo( Transform transform )
        {
            SetTransformTo( transform.GetMatrix() );
        }

        // Sets transform to T R S M.
        public void GetCompositeTransform( ref Transform transform )
        {
            transform.Set( GetCompositeMatrix() );
        }

        protected Matrix4 GetCompositeMatrix()
        {
            // Applied to a point, M acts first, then S, R and T.
            return Matrix4.translation( m_Translation )
                * Matrix4.rotation( m_Orientation )
                * Matrix4.scale( m_Scale )
                * m_Transform.GetMatrix();
        }

        public override void UpdateAnimationProperty( int property, float[] value )
        {
            // The base class handles its own properties first. Properties not listed below are
            // ignored here.
            base.UpdateAnimationProperty( property, value );

            switch( property )
            {
            case AnimationTrack.TRANSLATION:
                // The value needs at least 3 components.
                m_Translation = new Vector3( value[ 0 ], value[ 1 ], value[ 2 ] );
                break;
            case AnimationTrack.SCALE:
                // A single component scales uniformly; {2} gives (2, 2, 2).
                if( value.Length >= 3 )
                    m_Scale = new Vector3( value[ 0 ], value[ 1 ], value[ 2 ] );
                else
                    m_Scale = new Vector3( value[ 0 ], value[ 0 ], value[ 0 ] );
                break;
            case AnimationTrack.ORIENTATION:
                // Normalized, because an interpolated keyframe value need not have unit length.
                m_Orientation = Quat.normalize( new Quat( value[ 0 ], value[ 1 ], value[ 2 ], value[ 3 ] ) );
                break;
            }
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Transformable transformable = (Transformable)ret;
            transformable.m_Translation = m_Translation;
            transformable.m_Scale = m_Scale;
            transformable.m_Orientation = m_Orientation;
            // A new Transform is made, so later changes to M on one object leave the other
            // unchanged.
            transformable.m_Transform = new Transform( m_Transform );
        }

        private static Quat AngleAxis( float angle, float ax, float ay, float az )
        {
            // A zero angle or zero axis gives no rotation, so a zero vector is never normalized.
            if( angle == 0.0f || ( ax == 0.0f && ay == 0.0f && az == 0.0f ) )
                return Quat.identity();
            return Quat.rotation( angle * ( (float)Math.PI / 180.0f ), Vector3.normalize( new Vector3( ax, ay, az ) ) );
        }

        private Vector3 m_Translation = new Vector3( 0.0f, 0.0f, 0.0f );
        private Vector3 m_Scale = new Vector3( 1.0f, 1.0f, 1.0f );
        private Quat m_Orientation;
        private Transform m_Transform = new Transform();
    }
}
