namespace general.filters
{

//PLEASE NOTE: This has not been fully tested - if you use it it might just crash everywhere
	/// <summary>
	/// Based upon a GDC 2013 talk on moving character limbs with verlet simulation
	/// </summary>
	public class VerletSpringFilter
	{
		private float m_Stiffness;
		private float m_Damping;

		private float m_Value;

		private float m_PreviousValue;

		private float m_Target;

		private float m_MaxValue;
		private float m_MinValue;

		public VerletSpringFilter(float stiffness,float damping)
		{
			m_Stiffness=stiffness;
			m_Damping=damping;
		}

		public void SetTargetValue(float targetValue)
		{
			m_Target=targetValue;
		}

		public float GetTargetValue()
		{
			return m_Target;
		}

		public void SetStretch(float stretchValue)
		{
			SetTargetValue(m_Value-stretchValue);
		}

		public void Update(cynovik.Timestep timestep)
		{
			float diff=m_Value-m_Target;//relative offset from rest

			float a=-(m_Stiffness)*(diff);//spring force

			// Velocity is implicit in value minus previous value; damping 0 keeps all of it, 1
			// drops it. Value 1, previous 0.9, at the target, damping 0 gives 1.1.
			float newValue=((2-m_Damping)*(m_Value))-((1-m_Damping)*(m_PreviousValue))+(a*timestep.GetSeconds()*timestep.GetSeconds());

			m_PreviousValue=m_Value;
			m_Value=newValue;
		}

		public void Reset(float value)
		{
			m_Value=value;
			m_PreviousValue=value;
			m_Target=value;
		}

		public float GetValue()
		{
			return m_Value;
		}

		/// <summary>
		/// Sets both values so the implied velocity is zero.
		/// </summary>
		public void SetValue(float value)
		{
			m_Value=value;
			m_PreviousValue=value;
		}

		public void SetMinMaxValue(float minValue,float maxValue)
		{
			m_MinValue=minValue;
			m_MaxValue=maxValue;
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
