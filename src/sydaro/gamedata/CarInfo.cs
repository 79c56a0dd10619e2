/*
 * Holds one car's catalogue data: its ID, career ID, cop flag, required rank ID and default
 * colour, all fixed at construction. The only mutable state is an unlock flag, which starts false,
 * can be set either way by SetUnlocked, and returns to false on Reset.
 */
using System;
using cynovik;

namespace sydaro.gamedata
{
    public class CarInfo
    {
        private String m_CarID;
        private String m_CareerID;
        private bool m_IsCop;
        private String m_RequiredRankID;
        private Color m_DefaultColor;

        private bool m_Unlocked;

        public CarInfo(String carID, String careerID, bool isCop, String requiredRankID, Color defaultColor)
        {
            m_CarID = carID;
            m_CareerID = careerID;
            m_IsCop = isCop;
            m_RequiredRankID = requiredRankID;
            m_DefaultColor = defaultColor;

            m_Unlocked = false;
        }

        public String GetCarID()
        {
            return m_CarID;
        }

        public String GetCareerID()
        {
            return m_CareerID;
        }

        public bool IsCop()
        {
            return m_IsCop;
        }

        public String GetRequiredRankID()
        {
            return m_RequiredRankID;
        }

        public Color GetDefaultColor()
        {
            return m_DefaultColor;
        }

        public bool IsUnlocked()
        {
            return m_Unlocked;
        }

        public void SetUnlocked(bool unlocked)
        {
            m_Unlocked = unlocked;
        }

        /// <summary>
        /// Clears only the unlock flag; the values passed to the constructor stay unchanged.
        /// </summary>
        public void Reset()
        {
            m_Unlocked = false;
        }
    }
}
