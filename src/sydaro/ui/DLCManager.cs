/*
 * Single instance that applies bounty-pack purchases. InstallDLC turns a sell id into a point
 * amount, adds it to both the cop and racer career points, updates progression, saves the game and
 * sets a flag readable through HasPurchasedBounty.
 */
using cynovik.app;
using sydaro.gamedata;
using CareerType = sydaro.gamedata.CareerType;

namespace sydaro.ui
{
    public class DLCManager
    {
        public const int BOUNTY_500K_INC = 825962;
        public const int BOUNTY_500K_BV = 825963;
        public const int BOUNTY_1500K_INC = 825964;
        public const int BOUNTY_1500K_BV = 825965;
        public const int BOUNTY_3000K_INC = 825966;
        public const int BOUNTY_3000K_BV = 826458;

        /// <summary>
        /// Built when the type loads and returned by GetDLCManager; the private constructor allows
        /// no other instance.
        /// </summary>
        private static DLCManager ptr = new DLCManager();

        public static DLCManager GetDLCManager()
        {
            return ptr;
        }

        /// <summary>
        /// Only an empty filename is handled; any other filename, or a sell id not listed below,
        /// returns false with nothing changed. Each pack has two ids mapping to one amount:
        /// BOUNTY_1500K_INC and BOUNTY_1500K_BV both give 1500000.
        /// </summary>
        public bool InstallDLC(string filename, int sellId)
        {
            if (filename.Length == 0)
            {
                cynovik.app.Application app = cynovik.app.Application.GetApplication();
                ProgressionManager progressionManager = app.GetProgressionManager();
                int amount = 0;
                switch (sellId)
                {
                    case BOUNTY_500K_INC:
                    case BOUNTY_500K_BV:
                        amount = 500000;
                        break;
                    case BOUNTY_1500K_INC:
                    case BOUNTY_1500K_BV:
                        amount = 1500000;
                        break;
                    case BOUNTY_3000K_INC:
                    case BOUNTY_3000K_BV:
                        amount = 3000000;
                        break;
                    default:
                        return false;
                }

                if (amount > 0)
                {
                    //increment career points by the amount for both careers
                    progressionManager.SetCareerPoints(
                        (uint)amount + progressionManager.GetCareerPoints(CareerType.CareerType.CareerType_Cop),
                        CareerType.CareerType.CareerType_Cop);

                    // Same addition for the racer career: a racer balance of 2000 becomes 1502000
                    // for the 1500000 pack.
                    progressionManager.SetCareerPoints(
                        (uint)amount + progressionManager.GetCareerPoints(CareerType.CareerType.CareerType_Racer),
                        CareerType.CareerType.CareerType_Racer);

                    // Progression is updated after both balances change and before the save is
                    // written.
                    progressionManager.UpdateProgression();
                    app.GetSaveGame().Save();

                    //we purchsed the bounty pack, so set the flag so we can display it in the tuning menu
                    m_PurchasedBounty = true;

                    return true;
                }
                return false;
            }
            return false;
        }

        public bool HasPurchasedBounty()
        {
            return m_PurchasedBounty;
        }

        /// <summary>
        /// Lets other code set or restore the purchase flag directly.
        /// </summary>
        public void SetHasPurchasedBounty(bool purchased)
        {
            m_PurchasedBounty = purchased;
        }

        protected void Shutdown()
        {

        }

        private DLCManager()
        {
            m_PurchasedBounty = false;
        }

        private bool m_PurchasedBounty;
    }
}
