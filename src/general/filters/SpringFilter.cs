/*
 * Drives a value toward a target as a damped spring. Each Update first turns the offset from the
 * target into an acceleration, then updates velocity, then moves the value with that new velocity.
 * Optional velocity and target limits switch on once their setter is called. Reset sets value and
 * target together and stops all motion.
 */
using cynovik;
using cynovik.math;

namespace general.filters
{
	using math = cynovik.math.math;

	/// <summary>
	/// A simple spring filter with a target
	/// </summary>
	public class SpringFilter
	{
		private float m_Stiffness;
		private float m_Damping;

		private float m_Velocity;
		private float m_Value;

		private float m_Target;

		private float m_MaxVelocity;
		private float m_MinVelocity;

		private bool m_ClampVelocity;


		private float m_MaxValue;
		private float m_MinValue;
		
		private bool m_ClampValue;

		public SpringFilter(float stiffness,float damping)
		{
			m_Stiffness=stiffness;
			m_Damping=damping;
		}

		public void SetTargetValue(float targetValue)
		{
			m_Target=targetValue;

			// Only the target is clamped; the value itself can still overshoot the limits while it
			// springs.
			if(m_ClampValue)
			{
				m_Target=math.clamp(m_Target,m_MinValue,m_MaxValue);
			}
		}

		public void SetStretch(float stretchValue)
		{
			// The target is set relative to the current value: a value of 5 with a stretch of 2
			// gives a target of 3.
			SetTargetValue(m_Value-stretchValue);
		}

		public void Update(Timestep timestep)
		{
			float diff=m_Value-m_Target;//relative offset from rest

			float a=-(m_Stiffness)*(diff)-m_Damping*(m_Velocity);//spring and friction force

			// With stiffness 10, damping 2, value 1, target 0, velocity 0 and a 0.1 s step, a is
			// -10, velocity becomes -1 and value becomes 0.9.
			m_Velocity=m_Velocity+(a)*timestep.GetSeconds();

			if(m_ClampVelocity)
			{
				m_Velocity=math.clamp(m_Velocity,m_MinVelocity,m_MaxVelocity);
			}

			m_Value=m_Value+m_Velocity*timestep.GetSeconds();
		}

		public void Reset(float value)
		{
			m_Value=value;
			m_Target=value;
			m_Velocity=0.0f;
		}

		public float GetValue()
		{
			return m_Value;
		}

		public void SetMinMaxVelocity(float minVelocity,float maxVelocity)
		{
			m_MinVelocity=minVelocity;
			m_MaxVelocity=maxVelocity;
			// Nothing in this class clears this flag, so clamping stays on after the first call.
			m_ClampVelocity=true;
		}

		public void SetMinMaxValue(float minValue,float maxValue)
		{
			m_MinValue=minValue;
			m_MaxValue=maxValue;
			m_ClampValue=true;
		}

		public float GetMinValue()
		{
			return m_MinValue;
		}

		public float GetMaxValue()
		{
			return m_MaxValue;
		}
	}

}
