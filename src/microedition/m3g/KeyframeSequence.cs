using System;
using Vectormath.Aos;

namespace microedition.m3g
{
    // Keyframes (time, value of componentCount floats) and how to interpolate between them.
    public class KeyframeSequence : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 19;

        public const int LINEAR = 176;
        public const int SLERP = 177;
        public const int SPLINE = 178;
        public const int SQUAD = 179;
        public const int STEP = 180;

        public const int CONSTANT = 192;
        public const int LOOP = 193;

        public KeyframeSequence()
        {
            m_Interpolation = LINEAR;
            m_RepeatMode = CONSTANT;
        }

        public KeyframeSequence( int keyframeCount, int componentCount, int interpolation )
        {
            m_Interpolation = interpolation;
            m_RepeatMode = CONSTANT;
            SetKeyframeSize( keyframeCount, componentCount );
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public void SetKeyframeSize( int keyframeCount, int componentCount )
        {
            m_ComponentCount = componentCount;
            m_Times = new int[ keyframeCount ];
            m_Values = new float[ keyframeCount * componentCount ];
            m_ValidFirst = 0;
            m_ValidLast = keyframeCount - 1;
        }

        public int GetComponentCount()
        {
            return m_ComponentCount;
        }

        public int GetInterpolationType()
        {
            return m_Interpolation;
        }

        public void SetInterpolation( int interpolation )
        {
            m_Interpolation = interpolation;
        }

        public void SetRepeatMode( int mode )
        {
            m_RepeatMode = mode;
        }

        public int GetDuration()
        {
            return m_Duration;
        }

        public void SetDuration( int duration )
        {
            m_Duration = duration;
        }

        public void SetValidRange( int first, int last )
        {
            m_ValidFirst = first;
            m_ValidLast = last;
        }

        // Keyframes stored as 16-bit values that SetScaleAndBias maps back to floats.
        public void SetEncoding( bool scaleBiased )
        {
            m_ScaleBiased = scaleBiased;
        }

        public void SetScaleAndBias( float[] scale, float[] bias )
        {
            m_Scale = (float[])scale.Clone();
            m_Bias = (float[])bias.Clone();
        }

        public void SetKeyframe( int index, int time, float[] value )
        {
            m_Times[ index ] = time;
            Array.Copy( value, 0, m_Values, index * m_ComponentCount, m_ComponentCount );
        }

        // value[j] * scale[j] + bias[j].
        public void SetScaleBiasedKeyframe( int index, int time, ushort[] value )
        {
            m_Times[ index ] = time;
            for( int j = 0; j < m_ComponentCount; j++ )
                m_Values[ index * m_ComponentCount + j ] = value[ j ] * m_Scale[ j ] + m_Bias[ j ];
        }

        private int GetKeyframe( int index, float[] value )
        {
            if( value != null )
                Array.Copy( m_Values, index * m_ComponentCount, value, 0, m_ComponentCount );
            return m_Times[ index ];
        }

        // The value at the given sequence time; returns how long (ms) it stays the same (0 while it changes).
        public int Sample( int time, float[] value )
        {
            return SampleAt( time, value );
        }

        // The components from the given one on.
        public void Sample( float time, int component, ref float[] value )
        {
            float[] sample = new float[ m_ComponentCount ];
            SampleAt( time, sample );
            Array.Copy( sample, component, value, 0, Math.Min( value.Length, m_ComponentCount - component ) );
        }

        // The given component of the value at the given time.
        public float Sample( float time, int component )
        {
            float[] value = new float[ m_ComponentCount ];
            SampleAt( time, value );
            return value[ component ];
        }

        private int SampleAt( float time, float[] value )
        {
            int count = m_ValidLast - m_ValidFirst + 1;
            if( count <= 0 || m_Times.Length == 0 )
                return int.MaxValue;

            int first = m_ValidFirst;
            int last = m_ValidLast;
            if( count == 1 )
            {
                GetKeyframe( first, value );
                return int.MaxValue;
            }

            if( m_RepeatMode == LOOP && m_Duration > 0 )
            {
                time = time % m_Duration;
                if( time < 0 )
                    time += m_Duration;
            }

            if( time < m_Times[ first ] )
            {
                if( m_RepeatMode == LOOP && m_Duration > 0 )
                    return Interpolate( last, first, m_Times[ last ] - m_Duration, m_Times[ first ], time, value );
                GetKeyframe( first, value );
                return (int)Math.Ceiling( m_Times[ first ] - time );
            }
            if( time >= m_Times[ last ] )
            {
                if( m_RepeatMode == LOOP && m_Duration > 0 )
                    return Interpolate( last, first, m_Times[ last ], m_Times[ first ] + m_Duration, time, value );
                GetKeyframe( last, value );
                return int.MaxValue;
            }

            int k = first;
            while( k + 1 < last && m_Times[ k + 1 ] <= time )
                k++;
            return Interpolate( k, k + 1, m_Times[ k ], m_Times[ k + 1 ], time, value );
        }

        private int Interpolate( int k0, int k1, float t0, float t1, float time, float[] value )
        {
            if( m_Interpolation == STEP || t1 <= t0 )
            {
                GetKeyframe( k0, value );
                return (int)Math.Ceiling( t1 - time );
            }

            float s = ( time - t0 ) / ( t1 - t0 );
            int c = m_ComponentCount;
            int a = k0 * c;
            int b = k1 * c;

            if( ( m_Interpolation == SLERP || m_Interpolation == SQUAD ) && c == 4 )
            {
                Quat q = Quat.slerp( s, new Quat( m_Values[ a ], m_Values[ a + 1 ], m_Values[ a + 2 ], m_Values[ a + 3 ] ),
                                        new Quat( m_Values[ b ], m_Values[ b + 1 ], m_Values[ b + 2 ], m_Values[ b + 3 ] ) );
                value[ 0 ] = q.mX;
                value[ 1 ] = q.mY;
                value[ 2 ] = q.mZ;
                value[ 3 ] = q.mW;
                return 0;
            }

            if( m_Interpolation == SPLINE )
            {
                // Catmull-Rom through the neighbouring keyframes (the end keyframes stand in for missing ones).
                int kPrev = Math.Max( k0 - 1, m_ValidFirst );
                int kNext = Math.Min( k1 + 1, m_ValidLast );
                float s2 = s * s;
                float s3 = s2 * s;
                for( int j = 0; j < c; j++ )
                {
                    float p0 = m_Values[ kPrev * c + j ];
                    float p1 = m_Values[ a + j ];
                    float p2 = m_Values[ b + j ];
                    float p3 = m_Values[ kNext * c + j ];
                    value[ j ] = 0.5f * ( 2.0f * p1 + ( p2 - p0 ) * s
                        + ( 2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3 ) * s2
                        + ( 3.0f * p1 - p0 - 3.0f * p2 + p3 ) * s3 );
                }
                return 0;
            }

            for( int j = 0; j < c; j++ )
                value[ j ] = m_Values[ a + j ] + ( m_Values[ b + j ] - m_Values[ a + j ] ) * s;
            return 0;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            KeyframeSequence sequence = (KeyframeSequence)ret;
            sequence.m_Interpolation = m_Interpolation;
            sequence.m_RepeatMode = m_RepeatMode;
            sequence.m_Duration = m_Duration;
            sequence.m_ComponentCount = m_ComponentCount;
            sequence.m_ValidFirst = m_ValidFirst;
            sequence.m_ValidLast = m_ValidLast;
            sequence.m_Times = (int[])m_Times.Clone();
            sequence.m_Values = (float[])m_Values.Clone();
            sequence.m_ScaleBiased = m_ScaleBiased;
        }

        private int m_Interpolation;
        private int m_RepeatMode;
        private int m_Duration;
        private int m_ComponentCount;
        private int m_ValidFirst;
        private int m_ValidLast = -1;
        private int[] m_Times = new int[ 0 ];
        private float[] m_Values = new float[ 0 ];
        private bool m_ScaleBiased;
        private float[] m_Scale;
        private float[] m_Bias;
    }
}
