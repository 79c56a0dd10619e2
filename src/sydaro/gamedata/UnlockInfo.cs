/*
 * Pairs an unlock ID with its ProgressionType; both are fixed at construction and only read back.
 */
using System;
using sydaro.gamedata.ProgressionType;

namespace sydaro.gamedata
{
    public class UnlockInfo
    {
        String m_Id;
        ProgressionType.ProgressionType m_ProgressionType;

        public UnlockInfo( String id, ProgressionType.ProgressionType type )
        {
            m_Id = id;
            m_ProgressionType = type;
        }

        public String GetID()
        {
            return m_Id;
        }

        /// <summary>
        /// Hides object.GetType for calls made through an UnlockInfo reference.
        /// </summary>
        public ProgressionType.ProgressionType GetType()
        {
            return m_ProgressionType;
        }
    }
}
