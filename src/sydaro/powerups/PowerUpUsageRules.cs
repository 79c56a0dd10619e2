using cynovik;
using sydaro.car;

namespace sydaro.powerups
{
    /// <summary>
    /// The base rules deny every activation and deactivation. Subclasses widen this through
    /// OnCanActivate and OnCanDeactivate, while the cooldown check in CanActivate always applies
    /// first.
    /// </summary>
    public class PowerUpUsageRules
    {

        public PowerUpUsageRules()
        {
        }

        public bool CanActivate(PowerUpID id, PowerUpManager manager)
        {
            // there is no global cool-down because it does not make sense for a driver to have to wait before activating 
            // a nitro after using the shockwave, for example. However, it does make sense for the cop to have to wait a bit
            // before activating another power-up after using a spike-strip

            // In any case, Nitro is the exception because it's interface has to be intuitive/fast.
            if (id != PowerUpID.Nitro && IsPowerUpCoolingDown(/*ignore nitro*/true, manager))
            {
                return false;
            }
            return OnCanActivate(id, manager);
        }

        public bool CanDeactivate(PowerUpID id, PowerUpManager manager)
        {
            return OnCanDeactivate(id, manager);
        }

        protected virtual bool OnCanActivate(PowerUpID id, PowerUpManager manager)
        {
            // disallow anything by default
            return false;
        }

        protected virtual bool OnCanDeactivate(PowerUpID id, PowerUpManager manager)
        {
            // disallow anything by default
            return false;
        }

        /// <summary>
        /// Cooling down means any power-up state is discharging. This relies on the ids running
        /// contiguously from 0 up to Count. Ids without a state are skipped.
        /// </summary>
        protected bool IsPowerUpCoolingDown(bool ignoreNitro, PowerUpManager manager)
        {
            for (int i = 0; i < (int)PowerUpID.Count; ++i)
            {
                if (ignoreNitro && i == (int)PowerUpID.Nitro)
                {
                    continue;
                }

                if (manager.GetPowerUpState((PowerUpID)i) != null &&
                    manager.GetPowerUpState((PowerUpID)i).IsDischarging())
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class CopPowerUpUsageRules : PowerUpUsageRules
    {
        public CopPowerUpUsageRules()
            : base()
        {
        }

        protected override bool OnCanActivate(PowerUpID id, PowerUpManager manager)
        {
            RaycastDriver parent = manager.GetParentDriver() as RaycastDriver;
            // A jammed cop can activate nothing, nitro included, so this check comes before the
            // per-id rules. If the parent is not a RaycastDriver, the check is skipped.
            if(parent != null && parent.IsAffectedByPowerUp(PowerUpID.Jammer)) return false;
            switch (id)
            {
                // These ids are never allowed for the cop.
                case PowerUpID.Overdrive:
                case PowerUpID.OilSlick:
                case PowerUpID.Jammer:
                    return false;
            }

            //the cop can have up to 3 power-ups in play - only charging state validation is needed
            switch (id)
            {
                case PowerUpID.Nitro:
                    // Requires a nitro state to exist. The charge must strictly exceed the cop
                    // threshold.
                    return ((NitroPowerUp)manager.GetPowerUpState(PowerUpID.Nitro).GetPowerUp()).GetNitroCharge() > sydaro.debug.Tweaks.GetNitroActivationThresholdCop();
                case PowerUpID.Roadblock:
                    return true;
                case PowerUpID.SpikeStrip:
                    return true;
                case PowerUpID.EMP:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The cop can never deactivate a power-up through these rules.
        /// </summary>
        protected override bool OnCanDeactivate(PowerUpID id, PowerUpManager manager)
        {
            return false;
        }
    }
}
