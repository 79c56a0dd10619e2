/*
 * Measures frame timesteps: a subclass supplies a raw clock through GetTime and its rate through
 * GetUnitsPerSecond, and Tick turns the gap since the previous Tick into a clamped step that
 * GetTimestep and GetTimestepSeconds then report. GameTimer reads the platform clock in
 * milliseconds and seeds the last time at construction, so its first Tick measures from creation.
 */
using System;
using Microsoft.Xna.Framework;
using cynovik;

namespace cynovik
{
	public abstract class Timer
	{
		protected long m_LastTime;
		protected int m_Timestep;
		protected int m_MinTimestep;
		protected int m_MaxTimestep;
		
		public abstract long GetTime();
		public abstract float GetUnitsPerSecond();
		
		protected Timer()
		{
			m_Timestep = 0;
			m_MinTimestep = 0;
			m_MaxTimestep = int.MaxValue;
		}
		
		// Return the time since the last call, adjusted by
		// the minimum and maximum timesteps.
		public int Tick()
		{
			long currentTime = GetTime();
			// Clamps the gap to [min, max]; with min 10 and max 100, a gap of 3 gives 10 and 250
			// gives 100.
			m_Timestep = Math.Min(m_MaxTimestep,
				Math.Max(m_MinTimestep, (int)(currentTime - m_LastTime)));
			m_LastTime = currentTime;
			return m_Timestep;
		}
		
		public int GetTimestep()
		{
			return m_Timestep;
		}
		
		public void SetMinimumTimestep(int milliseconds)
		{
			m_MinTimestep = milliseconds;
		}
		
		public int GetMinimumTimestep()
		{
			return m_MinTimestep;
		}
		
		public void SetMaximumTimestep(int milliseconds)
		{
			m_MaxTimestep = milliseconds;
		}
		
		public int GetMaximumTimestep()
		{
			return m_MaxTimestep;
		}
		
		public virtual float GetTimestepSeconds()
		{
			// With GameTimer, a step of 16 gives 16 / 1000 = 0.016 seconds.
			return m_Timestep / GetUnitsPerSecond();
		}
	}
	
	// Tracks time in milliseconds.
	public class GameTimer : Timer
	{
		private Platform m_Platform;
		
		public GameTimer() : base()
		{
			m_Platform = Platform.GetPlatform();
			m_LastTime = GetTime();
		}
		
		public override long GetTime()
		{
			return m_Platform.GetTime();
		}
		
		public override float GetUnitsPerSecond()
		{
			return 1000.0f;
		}
	}
}
