/*
 * Decides which power-ups a racer may switch on or off, based on which power-ups the manager
 * reports as active and on the current Nitro charge. Nitro and Overdrive are coupled: Nitro may
 * only start while Overdrive is off, and may only be stopped while Overdrive is on.
 */
using sydaro.debug;

namespace sydaro.powerups
{
    public class RacerPowerUpUsageRules : PowerUpUsageRules
    {
        public RacerPowerUpUsageRules()
        {
        }

        /**
         * @inheritDoc
         */
        protected override bool OnCanActivate(PowerUpID id, PowerUpManager manager)
        {
            switch (id)
            {
                case PowerUpID.Nitro:
                    // The charge must be strictly above the racer threshold, so a charge equal to
                    // it is refused. The cast assumes that the Nitro state holds a NitroPowerUp.
                    return !manager.IsPowerUpActive(PowerUpID.Overdrive) && ((NitroPowerUp)(manager.GetPowerUpState(PowerUpID.Nitro).GetPowerUp())).GetNitroCharge() > Tweaks.GetNitroActivationThresholdRacer();
                case PowerUpID.Overdrive:
                    return true;

                case PowerUpID.OilSlick:
                    return true;
                case PowerUpID.Jammer:
                    return true;

                // These are never available to a racer.
                case PowerUpID.Roadblock:
                case PowerUpID.SpikeStrip:
                case PowerUpID.EMP:
                    return false;

                default:
                    return false;
            }
        }

        /**
         * @inheritDoc
         */
        protected override bool OnCanDeactivate(PowerUpID id, PowerUpManager manager)
        {
            // No other power-up can ever be deactivated here.
            return id == PowerUpID.Nitro && manager.IsPowerUpActive(PowerUpID.Overdrive);
        }
    }
}
