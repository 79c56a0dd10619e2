/*
 * Random camera shake that fades out over a set duration. StartShake restarts a 0-to-1 smooth
 * interpolator, and OnUpdate advances it and draws new X and Y offsets each frame. When the
 * interpolator finishes, the shake goes inactive with a zero translation.
 */
using microedition.m3g;
using Vectormath.Aos;
using cynovik;

namespace sydaro.cameras
{
    public class CameraShake
    {
        public CameraShake()
        {
            m_IsActive = false;
            m_Random = new System.Random();
            m_WeightInterpolator = new InterpolatorFloat(0.0f);
            m_Strength = 0.0f;
            m_ShakeTranslation = new Vector3(0.0f);
        }

        public bool IsActive()
        {
            return m_IsActive;
        }

        public float GetStrength()
        {
            return (1.0f - m_WeightInterpolator.GetValue()) * m_Strength;
        }

        public Vector3 GetShakeTranslation()
        {
            return m_ShakeTranslation;
        }

        public void StartShake(float strength, float length)
        {
            // Length is in seconds and is converted to whole milliseconds. Calling this during a
            // shake restarts the fade at full strength.
            m_WeightInterpolator.Reset(0.0f, 1.0f, (int)(length * 1000), InterpolationType.INTERP_Smooth);
            m_Strength = strength;
            m_IsActive = true;
        }

        public void OnUpdate(Timestep timestep)
        {
            if (m_IsActive)
            {
                m_WeightInterpolator.OnUpdate(timestep);
                if (m_WeightInterpolator.IsFinished())
                {
                    m_IsActive = false;
                    m_ShakeTranslation = new Vector3(0.0f);
                }
                else
                {
                    float weight = 1.0f - m_WeightInterpolator.GetValue();
                    // The offset is uniform in [-strength, strength] scaled by the remaining
                    // weight. For strength 0.5 at interpolator value 0.25, the range is ±0.375. Z
                    // is never changed.
                    m_ShakeTranslation.mX = weight * (float)(m_Random.NextDouble() * 2.0 * m_Strength - m_Strength);
                    m_ShakeTranslation.mY = weight * (float)(m_Random.NextDouble() * 2.0 * m_Strength - m_Strength);
                }
            }
        }

        protected bool m_IsActive;

        protected System.Random m_Random;
        protected InterpolatorFloat m_WeightInterpolator;
        protected float m_Strength;
        protected Vector3 m_ShakeTranslation;
    }
}
