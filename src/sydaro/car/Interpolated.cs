using cynovik;

namespace sydaro.car
{
    // A value that moves towards its target at a set rate of change (units a second; 0 jumps straight there).
    // A struct, so a field of this type works before it is assigned.
    public struct Interpolated
    {
        public Interpolated(float value)
        {
            m_CurrentValue = value;
            m_TargetValue = value;
            m_RateOfChange = 0.0f;
        }

        public float GetCurrentValue()
        {
            return m_CurrentValue;
        }

        public void SetValue(float value)
        {
            m_CurrentValue = value;
            m_TargetValue = value;
        }

        public void SetTarget(float target)
        {
            m_TargetValue = target;
        }

        public void SetRateOfChange(float rateOfChange)
        {
            m_RateOfChange = rateOfChange;
        }

        public void Reset()
        {
            SetValue(0.0f);
        }

        public void Update(Timestep timestep)
        {
            // A rate of zero or below snaps straight to the target, so a value made by the
            // constructor or Reset never lags.
            if (m_RateOfChange <= 0.0f)
            {
                m_CurrentValue = m_TargetValue;
                return;
            }

            // The step is distance per update, e.g. rate 10 over 0.5 s moves 5 units; Min/Max stop
            // it at the target rather than overshooting.
            float step = m_RateOfChange * timestep.GetSeconds();
            if (m_CurrentValue < m_TargetValue)
            {
                m_CurrentValue = System.Math.Min(m_TargetValue, m_CurrentValue + step);
            }
            else
            {
                m_CurrentValue = System.Math.Max(m_TargetValue, m_CurrentValue - step);
            }
        }

        private float m_CurrentValue;
        private float m_TargetValue;
        private float m_RateOfChange;
    }
}
