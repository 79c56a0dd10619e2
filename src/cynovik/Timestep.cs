namespace cynovik
{
	// The time that passed since the last frame.
	public class Timestep
	{
		private int m_Milliseconds;

		public Timestep(int milliseconds)
		{
			m_Milliseconds = milliseconds;
		}

		public Timestep(Timestep other)
		{
			m_Milliseconds = other.m_Milliseconds;
		}

		public int GetMilliseconds()
		{
			return m_Milliseconds;
		}

		public float GetSeconds()
		{
			return m_Milliseconds / 1000.0f;
		}
	}
}
