/*
 * Tracks one power up's activation state and charge cycle, and drives it each frame. Charging
 * leads to Ready; Activate needs Ready and starts a cooldown. When the cooldown runs out, Update
 * picks a new random charge time, and when that runs out the power up is Ready again. The wrapped
 * PowerUp does the actual effect, is told when to activate, deactivate and play charge voice
 * lines, and can end itself through its own Update. Multiplayer updates overwrite the activation
 * state and force Ready.
 */
using System;
using sydaro.debug;
using sydaro.multiplayer;
using sydaro.physics;

//
// OVERVIEW
//
//  Each power up provides information about its state that can be
//    used by the GUI
//
//    - GetDisplayLevel();
//      Returns a level between 0 and 1.
//      This level can be used by the GUI. Currently this is used
//      for the power up duration.
//
namespace sydaro.powerups
{
   public class PowerUpState
	{
      /// <summary>
      /// DisabledForTutorial freezes charging and has no timeout. Disabled counts down
      /// m_ActivationTimer and then returns to Inactive.
      /// </summary>
      public enum ActivationState
      {
         Disabled,
         DisabledForTutorial,
         Inactive,
         Active
      }

      public enum ChargeState
      {
         Charging, // This needs to be here so that the cooldown timers on nitro and the powerups work correctly.
         Ready,
         Discharging
      }

		#region Constructor/Destructor

		//
		// Constructor
		//
		public PowerUpState ( PowerUp powerUp, float coolDownTimeSeconds, float minChargeUpTimeSeconds, float maxChargeUpTimeSeconds )
		{
         // Starts Inactive and Charging with a full charge timer, so the first Ready comes after
         // the maximum charge time. The instant-recharge cheat starts the timer at 0, so the first
         // Update makes it Ready.
         m_ActivationState = ActivationState.Inactive;
         m_ChargeState = ChargeState.Charging;

         m_ChargeTimer = Cheats.InstantlyRechargePowerups() ? 0f : maxChargeUpTimeSeconds;
         m_ChargeTimerMax = maxChargeUpTimeSeconds;

         m_CoolDownTime = coolDownTimeSeconds;
         m_MinChargeUpTime = minChargeUpTimeSeconds;
         m_MaxChargeUpTime = maxChargeUpTimeSeconds;

         m_PowerUp = powerUp;
         m_Parent = null;
         
         powerUp.SetParentState(this);
      }


		public void Destructor()
		{
			if ( m_PowerUp != null ) { m_PowerUp.Destructor(); }
			m_PowerUp = null;
		}

		#endregion


		//
		// Determine active state helpers
		//
		public PowerUpID GetType() { return m_PowerUp.GetType(); }

      public bool Activate()
      {
         // Only Disabled blocks activation; DisabledForTutorial does not, though charging is
         // frozen in that state. On success, the charge timer becomes the cooldown, which counts
         // down while Discharging.
         if ( m_ActivationState != ActivationState.Disabled && 
              m_ChargeState == ChargeState.Ready )
         {
            m_PowerUp.Activate();  
            m_ActivationState = ActivationState.Active;
            m_ChargeState = ChargeState.Discharging;
            m_ChargeTimer = m_CoolDownTime;
            return true;
         }

         return false;
      }

      public bool Deactivate()
      {
         // The charge state is left as is, so a cooldown started by Activate keeps running after
         // deactivation.
         if ( m_ActivationState == ActivationState.Active )
         {
            m_PowerUp.Deactivate();
            m_ActivationState = ActivationState.Inactive;
            return true;
         }

         return false;
      }

      public void OnKeepGraphicAfterDeactivated()
      {
         // Forwarded only while Active, whereas OnKillGraphicAfterDeactivated forwards in any
         // state.
         if ( m_ActivationState == ActivationState.Active )
         {
            m_PowerUp.OnKeepGraphicAfterDeactivated();
         }
      }

      public void OnKillGraphicAfterDeactivated()
      {         
         m_PowerUp.OnKillGraphicAfterDeactivated();
      }

      public void OnTargetEliminated( car.Driver target )
      { 
         m_PowerUp.OnTargetEliminated(target);
      }

      public void Enable()
      {
         // Lifts only the two disabled states; an Inactive or Active power up is untouched.
         if ( m_ActivationState == ActivationState.Disabled ||
              m_ActivationState == ActivationState.DisabledForTutorial )
         {
            m_ActivationState = ActivationState.Inactive;
         }
      }

      public void Disable(float disabledTime)
      {
         // Ignored while Active; otherwise Update returns the state to Inactive after disabledTime
         // seconds.
         if ( m_ActivationState != ActivationState.Active )
         {
            m_ActivationTimer = disabledTime;
		    m_ActivationState = ActivationState.Disabled;
         }
      }
      
      public void DisableForTutorial()
      { 
         // Has no timeout: only Enable lifts it.
         if ( m_ActivationState != ActivationState.Active )
         {
            m_ActivationState = ActivationState.DisabledForTutorial;
         }
      }

      //
      // Update powerups
      //
      public void Update( cynovik.Timestep timestep )
		{
         // Update charging
         if ( m_ChargeState != ChargeState.Ready && m_ActivationState != ActivationState.DisabledForTutorial )
         {
            // The timer holds the remaining charge time while Charging and the remaining cooldown
            // while Discharging. Neither advances in DisabledForTutorial.
            m_ChargeTimer -= timestep.GetSeconds();

            if ( m_ChargeTimer < 0.0f )
            {
               // Charging or instant charge done
               if ( m_ChargeState == ChargeState.Charging || Cheats.InstantlyRechargePowerups() )
               {
                  // Reached when charging finishes, or when a cooldown finishes with the
                  // instant-recharge cheat on, which skips the recharge.
                  m_ChargeState = ChargeState.Ready;
                  m_PowerUp.PlayChargedVO();
               }
               else
               {
                  // Cooldown finished: a fresh random charge time starts. For example, min 5, max
                  // 10 and a draw of 0.4 give 7 s.
                  m_ChargeState = ChargeState.Charging;

                  // Init new charging timer
                  CalculateChargeTime();

                  m_PowerUp.PlayRechargingVO();
               }
            }
         }
         
         // Update activation
         if ( m_ActivationState == ActivationState.Disabled )
         {
            // Disabled counts down its own timer instead of updating the power up.
            m_ActivationTimer -= timestep.GetSeconds();

            if ( m_ActivationTimer < 0.0f )
            {
               m_ActivationState = ActivationState.Inactive;
            }
         }
         else
         {            
            // In every other state, the power up updates itself. A true return calls Deactivate
            // and sets Inactive, whatever the activation state was.
            if ( m_PowerUp.Update( timestep ) )
            {
               m_PowerUp.Deactivate();
               m_ActivationState = ActivationState.Inactive;
            }
         }
      }

      //
      // State query helpers
      //
      
      public bool IsActive() 
      {
         // Overdrive also needs its own active flag, so it can read as inactive while the state is
         // Active.
         return m_ActivationState == ActivationState.Active &&
                ( GetType() != PowerUpID.Overdrive || ((OverdrivePowerUp)m_PowerUp).IsActive() );
      }

      public bool IsDisabled() { return m_ActivationState == ActivationState.Disabled; }
      public bool IsDisabledForTutorial() { return m_ActivationState == ActivationState.DisabledForTutorial; }
      public bool IsChargingUp() { return m_ChargeState == ChargeState.Charging; }
      public bool IsDischarging() { return m_ChargeState == ChargeState.Discharging; }
      public bool IsReady() { return m_ChargeState == ChargeState.Ready; }

		/// <summary>
		/// Return a value representing the state of the powerup
		///   0 .. 1
		/// In practice this result is only used for the cooldown time
		/// in the hud. It is also inaccurate based on changing the
		/// max charge up time. Better would be if we could ask the powerup
		/// for its current duration, as that would include lots of other
		/// buffs too.
		/// </summary>
		/// <returns>A value between 0 and 1</returns>
		public float GetDisplayLevel()
		{
			if ( m_PowerUp.GetType() == PowerUpID.Nitro )
			{
				return ((NitroPowerUp)m_PowerUp).GetNitroCharge();
			}
			
			// Charging reads from 1 down towards 0 as m_ChargeTimer falls. Discharging reads from
			// 0 up towards 1; for example, a cooldown of 4 with 1 s left gives 0.75.
			switch ( m_ChargeState )
			{
				case ( ChargeState.Charging    ): return ( m_ChargeTimer / m_ChargeTimerMax );
				case ( ChargeState.Discharging ): return ( 1.0f - ( m_ChargeTimer / m_CoolDownTime) );
				case ( ChargeState.Ready       ): return ( 0.0f ); // Should not be able to get here
				default                        : return ( 0.0f ); // Should not be able to get here
			}
		}

      public void AddChargeSeconds(float chargeSeconds)
      {
         // Only shortens an ongoing charge. A timer pushed below 0 becomes Ready on the next
         // Update; for example, 6 s left minus 2 leaves 4.
         if ( m_ChargeState == ChargeState.Charging
            && m_ActivationState != ActivationState.DisabledForTutorial )
         {
            m_ChargeTimer -= chargeSeconds;
         }
      }

      public void SetChargeTimes(float minChargeUpTimeSeconds, float maxChargeUpTimeSeconds)
      {
         m_MinChargeUpTime = minChargeUpTimeSeconds;
         m_MaxChargeUpTime = maxChargeUpTimeSeconds;
   
         // Both zero falls back to 5 and 10 s. The charge timer is then reset to the new maximum
         // without touching the charge state or m_ChargeTimerMax.
         if (m_MinChargeUpTime == 0 && m_MaxChargeUpTime == 0)
         {
	        m_MinChargeUpTime = 5f;
	        m_MaxChargeUpTime = 10f;
         }

         m_ChargeTimer = m_MaxChargeUpTime;
      }
      

      public PowerUp GetPowerUp() { return m_PowerUp; }

      //
      // Parent manager
      //
      public void SetParentManager( PowerUpManager parent ) { m_Parent = parent; }
      public PowerUpManager GetParentManager() { return m_Parent; }

      
      #region Multiplayer

      public void PrepareUpdate( multiplayer.PowerupStateUpdate powerupUpdate )
      {
         // The activation state travels as its integer value, alongside the power up's own data.
         powerupUpdate.activationState = (int)m_ActivationState;
         
         m_PowerUp.PrepareUpdate( powerupUpdate.powerup );
      }

      public void ApplyUpdate( multiplayer.PowerupStateUpdate powerupUpdate )
      {
         m_PowerUp.ApplyUpdate( powerupUpdate.powerup );

         // Calls Deactivate when leaving a local Active state, or Activate when the remote state
         // is Active, before adopting the remote state.
         if ( powerupUpdate.activationState != (int)m_ActivationState )
         {
            if ( m_ActivationState == ActivationState.Active )
            {
               m_PowerUp.Deactivate();
            }
            else if ( powerupUpdate.activationState == (int)ActivationState.Active )
            {
               m_PowerUp.Activate();
            }
         }

         m_ActivationState = (ActivationState)powerupUpdate.activationState;
         // Charge timing is not synchronised; forcing Ready also stops Update from running the
         // charge timer on this side.
         m_ChargeState = ChargeState.Ready;
      }

      #endregion


      public void EnableMultiplayer()
      {
         m_PowerUp.EnableMultiplayer();
      }


      public void Cancel()
      { 
         // Returns to Inactive and restarts a full random charge before telling the power up to
         // cancel.
         m_ActivationState = ActivationState.Inactive;
         m_ActivationTimer = 10000.0f;
         m_ChargeState = ChargeState.Charging;
		 CalculateChargeTime();
		 m_PowerUp.Cancel();
      }




	  private void CalculateChargeTime()
	  {
		Random rand = new Random();
		// Uniform in [min, max). Setting m_ChargeTimerMax as well makes the Charging display start
		// at 1.
		m_ChargeTimerMax = m_MinChargeUpTime + ((float)rand.NextDouble() * (m_MaxChargeUpTime - m_MinChargeUpTime));
		m_ChargeTimer = m_ChargeTimerMax;
	  }

      #region Data Variables

		private ActivationState m_ActivationState;
      /// <summary>
      /// Only counted down while Disabled.
      /// </summary>
      private float m_ActivationTimer;

      private ChargeState m_ChargeState;
      private float m_CoolDownTime;

      private float m_MinChargeUpTime;
      private float m_MaxChargeUpTime;
      private float m_ChargeTimer;
      /// <summary>
      /// Length of the current charge, used as the denominator for the Charging display level.
      /// </summary>
      private float m_ChargeTimerMax;

      private PowerUpManager m_Parent;
      private PowerUp m_PowerUp;
#endregion
   }
} // namespace sydaro.powerups {}
