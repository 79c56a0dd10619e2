namespace sydaro.track
{
    public struct TrackSplineCoordinate
	{
		private float m_Distance;
		private float m_LateralOffset;

		public TrackSplineCoordinate (float distance, float offset)
		{
			m_Distance = distance;
			m_LateralOffset = offset;
		}

        public TrackSplineCoordinate(TrackSplineCoordinate t)
		{
            m_Distance = t.GetDistance();
			m_LateralOffset = t.GetLateralOffset();
		}

		public float GetDistance()
		{
			return m_Distance;
		}

		public void SetDistance(float distance)
		{
			m_Distance = distance;
		}

		public float GetLateralOffset()
		{	
			return m_LateralOffset;
		}

		public void SetLateralOffset(float lateralOffset)
		{	
			m_LateralOffset = lateralOffset;
		}

	};
}
