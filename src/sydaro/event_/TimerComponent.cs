using System;

using cynovik;
using cynovik.componentsold;
using cynovik.serialization;


using bullet;
using general.components;

using sydaro.car;
using sydaro.layers;


namespace sydaro.event_
{
	/// <summary>
	/// Component that controls a Timer counting time up or down.
	/// </summary>
	public class TimerComponent : UpdateComponent 
	{
	    public static ComponentType Type()
	    {
	        return result;
	    }

	    public override ComponentType GetType()
	    {
	        return Type();
	    }
		

		/// <summary>
		/// Constructor for TimerComponent. Initializes memebers to a valid state.
		/// </summary>
		public TimerComponent() : base("RaceRuleChecker")
		{	
			// Starts at 0, disabled and counting up. Update changes nothing until Enable is
			// called.
			m_TimeSeconds = 0.0f;
            m_Enabled = false;
			m_Reversed = false;
		}

        /// <summary>
        /// Enables this component for tracking Time
        /// </summary>
        public void Enable()
        {
            m_Enabled = true;
        }
        /// <summary>
        /// Disables this component for tracking Time
        /// </summary>
        public void Disable()
        {
            m_Enabled = false;
        }

		public float GetSeconds()
		{
			return m_TimeSeconds;
		}

		/// <summary>
		/// Sets the Time in seconds
		/// </summary>
		/// <param name="timeSeconds"> Seconds to set time to.</param>
		public void SetSeconds(float timeSeconds)
		{
			m_TimeSeconds = timeSeconds;
		}
		
		/// <summary>
		/// Callback function in the Update Framework which updates this components data. Called every FixedTimestep.
		/// </summary>
		/// <param name="timestep">The Timestep interval object for this Update Call</param> 
		public override void Update(Timestep timestep)
		{	
            // A disabled timer is frozen. For example, a reversed timer at 5.0 with a 0.016 s step
            // becomes 4.984.
            if (m_Enabled)
            {
				if (m_Reversed)
				{
					m_TimeSeconds -= timestep.GetSeconds();
				}
				else
				{
                	m_TimeSeconds += timestep.GetSeconds();
				}
            }
		}

        public bool Enabled()
        {
            return m_Enabled;
        }

		/// <summary>
		/// Changes only the direction, never the current time.
		/// </summary>
		public void Reverse(bool reverse)
		{
			m_Reversed = reverse;
		}
		
		public bool IsReversed()
		{
			return m_Reversed;
		}
		
		/// <summary>
		/// The time in seconds tracked by this timer
		/// </summary>
		private float m_TimeSeconds;
		
	    private static ComponentType result = new ComponentType("TimerComponent", UpdateComponent.Type());
		
        private bool m_Enabled;

		private bool m_Reversed;
	}
}
