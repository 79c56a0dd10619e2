using sydaro.car;
using Vectormath.Aos;
using sydaro.multiplayer;
using sydaro.debug;

namespace sydaro.powerups
{
    /// <summary>
    /// Holds at most one PowerUpState per PowerUpID, stored at the slot whose index is the id's
    /// integer value. A null slot means the vehicle does not carry that power-up, so every loop and
    /// query here checks for null first.
    /// </summary>
    public class PowerUpManager
    {
        /// <summary>
        /// Every PowerUpID cast to int must be below this, or indexing m_PowerUps throws
        /// IndexOutOfRangeException.
        /// </summary>
        private const int Count = 7;
        private Driver m_Driver;
        private PowerUpUsageRules m_Rules;
        private PowerUpState[] m_PowerUps = new PowerUpState[Count];

        #region Construction/Destruction

        /// <summary>
        /// Default constructor
        /// </summary>
        public PowerUpManager()
        {
            m_Driver = null;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        public void Destructor()
        {
            // Every slot ends up null, so a second call does nothing.
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].Destructor();
                }
                m_PowerUps[i] = null;
            }
        }

        #endregion

        #region Polling

        /// <summary>
        /// Called every frame to progress each power-up state
        /// </summary>
        /// <param name="timestep">Current dt information</param>
        public void Update(cynovik.Timestep timestep)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].Update(timestep);
                }
            }
        }

        #endregion

        #region Adding and Activating

        /// <summary>
        /// Adds a power-up state to the power-up manager for processing
        /// </summary>
        public void AddPowerUp(PowerUpState powerUp)
        {
            // The cast to int shows this GetType is the state's own id accessor, not System.Type.
            // A second state with the same id replaces the first without calling its Destructor.
            m_PowerUps[(int)powerUp.GetType()] = powerUp;
            // The parent link is set only after the state is stored, so a state is never left
            // pointing at a manager that doesn't hold it.
            m_PowerUps[(int)powerUp.GetType()].SetParentManager(this);
        }

        /// <summary>
        /// Uses a power-up, entering the active state if currently available and permitted
        /// </summary>
        public bool ActivatePowerUp(PowerUpID id)
        {
            PowerUpState state = m_PowerUps[(int)id];
            if (state == null)
            {
                return false;
            }

            // Until SetUsageRules is called, no activation succeeds. CanPowerUpBeActivated, by
            // contrast, skips the rule check when no rules are set.
            if (m_Rules == null)
            {
                return false;
            }

            // The state's own checks come before the rules, so CanActivate is only consulted for a
            // ready, enabled state.
            if (state.IsReady() && !state.IsDisabled() && !state.IsDisabledForTutorial() && m_Rules.CanActivate(id, this))
            {
                state.Activate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stops a power-up, leaving the active state if currently active and permitted
        /// </summary>
        public bool DeactivatePowerUp(PowerUpID id)
        {
            PowerUpState state = m_PowerUps[(int)id];
            if (state == null)
            {
                return false;
            }

            if (m_Rules == null)
            {
                return false;
            }

            // Only an active state is offered to CanDeactivate. The result is false, not an error,
            // when it is already inactive.
            if (state.IsActive() && m_Rules.CanDeactivate(id, this))
            {
                state.Deactivate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Query to see if a given power-up is active
        /// </summary>
        public bool IsPowerUpActive(PowerUpID id)
        {
            PowerUpState state = m_PowerUps[(int)id];
            if (state == null)
            {
                return false;
            }

            return state.IsActive();
        }

        /// <summary>
        /// Query to see if a given power-up is discharging
        /// </summary>
        public bool IsPowerUpDischarging(PowerUpID id)
        {
            PowerUpState state = m_PowerUps[(int)id];
            if (state == null)
            {
                return false;
            }

            return state.IsDischarging();
        }

        #endregion

        #region Disabling

        /// <summary>
        /// /// Called during periods where the player gets spun-out or is landing from a crazy jump, preventing 
        /// him from using power-ups
        /// </summary>
        public void DisablePowerUps(float disabledTimer)
        {
            // SpringyShield and MachineGun are released and then disabled. Every other id is
            // disabled as it stands, except an active SpookinatorShield.
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    // Always deacticate the shield (If the machine gun is enabled it will deactivate it
                    // later in the loop)
                    if ((PowerUpID)i == PowerUpID.SpringyShield)
                    {
                        // Release shield
                        m_PowerUps[i].Deactivate();
                    }

                    // Always deacticate the machine gun
                    if ((PowerUpID)i == PowerUpID.MachineGun)
                    {
                        // Release machine gun
                        m_PowerUps[i].Deactivate();
                    }

                    // Disable the shield power up if not active
                    if ((PowerUpID)i != PowerUpID.SpookinatorShield ||
                        ((PowerUpID)i == PowerUpID.SpookinatorShield &&
                        !m_PowerUps[i].IsActive()))
                    {
                        // Reached for every id except SpookinatorShield while it is active, which
                        // keeps running through the disable.
                        m_PowerUps[i].Disable(disabledTimer);
                    }
                }
            }
        }

        /// <summary>
        /// Causes all currently-disabled power-ups to enter the available state
        /// </summary>
        public void EnablePowerUps()
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].Enable();
                }
            }
        }

        /// <summary>
        /// Called to indefinitely disable powerups during the first playthrough
        /// </summary>
        public void DisablePowerUpsForTutorial()
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    if ((PowerUpID)i == PowerUpID.SpringyShield)
                    {
                        // Release shield
                        m_PowerUps[i].Deactivate();
                    }

                    // Always deacticate the machine gun
                    if ((PowerUpID)i == PowerUpID.MachineGun)
                    {
                        // Release machine gun
                        m_PowerUps[i].Deactivate();
                    }

                    // Unlike DisablePowerUps, this takes no timer and leaves out the
                    // SpookinatorShield exception.
                    m_PowerUps[i].DisableForTutorial();
                }
            }
        }

        /// <summary>
        /// Causes the nitro power-up to become available for tutorial
        /// </summary>
        public void EnableNitroForTutorial()
        {
            if (m_PowerUps[(int)PowerUpID.Nitro] != null)
            {
                // This assumes the Nitro slot wraps a NitroPowerUp; any other type throws
                // InvalidCastException. The charge of 0.5f is half of the 1.0f used by
                // SetNitroFullyCharged.
                m_PowerUps[(int)PowerUpID.Nitro].Enable();
                ((NitroPowerUp)m_PowerUps[(int)PowerUpID.Nitro].GetPowerUp()).SetNitroCharge(0.5f);
            }
        }

        /// <summary>
        /// Enables Nitro and fills its charge to 1.0f. Does nothing when the vehicle has no Nitro.
        /// </summary>
        public void SetNitroFullyCharged()
        {
            if (m_PowerUps[(int)PowerUpID.Nitro] != null)
            {
                m_PowerUps[(int)PowerUpID.Nitro].Enable();
                ((NitroPowerUp)m_PowerUps[(int)PowerUpID.Nitro].GetPowerUp()).SetNitroCharge(1.0f);
            }
        }

        /// <summary>
        /// Sets the power-up usage rules to be used throughout the current race
        /// </summary>
        public void SetUsageRules(PowerUpUsageRules rules)
        {
            // May be null, which makes ActivatePowerUp and DeactivatePowerUp return false.
            m_Rules = rules;
        }

        #endregion

        #region Query

        /// <summary>
        /// Provides access to the internal power-up state */
        /// </summary>
        public PowerUpState GetPowerUpState(PowerUpID id)
        {
            // Returns null when the vehicle lacks this power-up.
            return m_PowerUps[(int)id];
        }

        /// <summary>
        /// Provides access to the internal power-up state
        /// </summary>
        public PowerUp GetPowerUpUnsafe(PowerUpID id)
        {
            if (m_PowerUps[(int)id] != null)
            {
                return m_PowerUps[(int)id].GetPowerUp();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Used to determine whether a power-up is available on the race vehicle
        /// </summary>
        public bool IsPowerUpAvailable(PowerUpID id)
        {
            // "Available" here means only present on the vehicle. Readiness is checked by
            // IsPowerUpReady.
            return (m_PowerUps[(int)id] != null);
        }

        /// <summary>
        /// Used to determine whether a power-up is available for use on the race vehicle
        /// </summary>
        public bool IsPowerUpReady(PowerUpID id)
        {
            PowerUpState state = m_PowerUps[(int)id];
            if (state == null)
            {
                return false;
            }

            return state.IsReady();
        }

        /// <summary>
        /// Used to determine whether a power-up can be activated by requests from either the scripting
        /// system or the player
        /// </summary>
        public bool CanPowerUpBeActivated(PowerUpID id)
        {
            // Checked in order: present, ready, then rules if set. The disabled and
            // tutorial-disabled flags are not checked here, though ActivatePowerUp checks them.
            if (!IsPowerUpAvailable(id))
            {
                return false;
            }

            if (!IsPowerUpReady(id))
            {
                return false;
            }

            if (m_Rules != null)
            {
                if (!m_Rules.CanActivate(id, this))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Used internally: Assigns the power-up manager to the driver that owns it      
        /// </summary>
        public void SetParentDriver(Driver driver)
        {
            m_Driver = driver;
        }

        /// <summary>
        /// Retrieves the parent driver that owns this power-up manager
        /// </summary>
        public Driver GetParentDriver()
        {
            return m_Driver;
        }

        #endregion

        #region Multiplayer

        /// <summary>
        /// Each present state writes into the entry for its own id. Entries for absent ids are left
        /// as they were.
        /// </summary>
        public void PrepareUpdate(PowerupManagerUpdate powerupUpdate)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].PrepareUpdate(powerupUpdate.GetPowerupStateUpdate((PowerUpID)i));
                }
            }
        }

        /// <summary>
        /// Applied per id in the same slot order that PrepareUpdate used.
        /// </summary>
        public void ApplyUpdate(PowerupManagerUpdate powerupUpdate)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].ApplyUpdate(powerupUpdate.GetPowerupStateUpdate((PowerUpID)i));
                }
            }
        }

        public void EnableMultiplayer()
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].EnableMultiplayer();
                }
            }
        }

        #endregion

        #region Power-up termination

        /// <summary>
        /// Called when the player gets wrecked; powerups typically deactivate on wreck
        /// </summary>
        public void KeepGraphicAfterDeactivatedAllPowerUps()
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                   m_PowerUps[i].OnKeepGraphicAfterDeactivated();
                }
            }
        }

        /// <summary>
        /// Called when the player gets wrecked; powerups typically deactivate on wreck
        /// </summary>
        public void KillGraphicAfterDeactivatedAllPowerUps()
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].OnKillGraphicAfterDeactivated();
                }
            }
        }

        /// <summary>
        /// Called when a player leaves the race so that powerups locked onto that target can cancel themselves
        /// appropriately.
        /// </summary>
        public void CancelPowerUpsTargettingDriver(Driver target)
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].OnTargetEliminated(target);
                }
            }
        }

        /// <summary>
        /// Called when a player moves to the next sector and powerups which should not persist into the 
        /// next sector can cancel themselves.
        /// </summary>
        public void CancelAllPowerUps()
        {
            for (int i = 0; i < Count; ++i)
            {
                if (m_PowerUps[i] != null)
                {
                    m_PowerUps[i].Cancel();
                }
            }
        }

        /// <summary>
        /// Called when a player moves to the next sector and powerups which should not persist into the 
        /// next sector can cancel themselves.
        /// </summary>
        public void CancelNonRoadBlockPowerUps()
        {
            for (int i = 0; i < Count; ++i)
            {
                // The roadblock is kept so it can persist into the next sector.
                if (i != (int)PowerUpID.Roadblock)
                {
                    if (m_PowerUps[i] != null)
                    {
                        m_PowerUps[i].Cancel();
                    }                    
                }
            }
        }


        #endregion

        #region Interaction with Tweaks

        /// <summary>
        /// When points are earned the charge of the discharging powerups is increased
        /// </summary>
        public void DistributePointsForCharge(int points)
        {
            // Float division keeps fractions. For example, 250 points at 2.0 seconds per 100 gives
            // 250 / 100.0 * 2.0 = 5 seconds; integer division would have given 4. Negative points
            // remove charge.
            float powerupsSecondsPer100Points = points / 100.0f * Tweaks.GetPowerupRechargePer100Points();

            for(int i = 0; i < Count; i++)
            {
                // Nitro never gains charge from points here. Its charge is set through
                // SetNitroCharge instead.
                if(m_PowerUps[i] != null
                    && i != (int)PowerUpID.Nitro)
                {
                    m_PowerUps[i].AddChargeSeconds(powerupsSecondsPer100Points);
                }
            }
        }

        #endregion

    };
}
