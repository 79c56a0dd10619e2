/*
 * Stores a session's descriptive data as two fixed-length lists, one of strings and one of
 * unsigned numbers, whose lengths are set at construction. The sized constructor pre-fills them
 * with empty strings and zeros, and the parameterless one leaves both empty. Setters only
 * overwrite existing slots and report false past the end instead of growing a list, while getters
 * assert that the index is in range. Clone copies both lists into a new instance, so later sets on
 * either copy don't reach the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cynovik;

namespace multiplayer.data
{
    /// <summary>
    /// Incomplete info for a room
    /// </summary>
    public class SessionInfo
    {
        public const int SessionInfoMaxStringFields = 2;
        public const int SessionInfoMaxNumberFields = 4;

        protected List<string> m_StringFields;
        protected List<uint> m_NumberFields;

        public SessionInfo()
        {
            m_StringFields = new List<string>();
            m_NumberFields = new List<uint>();
        }

        public SessionInfo(int stringFields, int numberFields)
        {
            m_StringFields = new List<string>(Enumerable.Repeat(string.Empty, stringFields));

            m_NumberFields = new List<uint>(Enumerable.Repeat(0u, numberFields));
        }

        public uint GetStringFieldCount()
        {
            return (uint)m_StringFields.Count;
        }

        public string GetStringField(uint fieldIndex)
        {
            // Widening both sides to ulong keeps the comparison unsigned; this assert is the only
            // range check before the list indexer.
            DebugUtils.Assert((ulong)fieldIndex < (ulong)m_StringFields.Count);
            return m_StringFields[(int)fieldIndex];
        }

        public virtual bool SetStringField(int fieldIndex, string fieldValue)
        {
            // The list never grows here: with 2 string fields, index 2 returns false and leaves
            // the list unchanged.
            if (fieldIndex < m_StringFields.Count)
            {
                m_StringFields[fieldIndex] = fieldValue;
                return true;
            }
            return false;
        }

        public uint GetNumberFieldCount()
        {
            return (uint)m_NumberFields.Count;
        }

        public uint GetNumberField(uint fieldIndex)
        {
            DebugUtils.Assert((ulong)fieldIndex < (ulong)m_NumberFields.Count);
            return m_NumberFields[(int)fieldIndex];
        }

        public virtual bool SetNumberField(int fieldIndex, uint fieldValue)
        {
            if (fieldIndex < m_NumberFields.Count)
            {
                m_NumberFields[fieldIndex] = fieldValue;
                return true;
            }
            return false;
        }

        public virtual SessionInfo Clone()
        {
            SessionInfo cloned;
            // Builds the base type through the empty constructor, then swaps in copies of this
            // object's lists, so the clone's lengths and values match the source.
            cloned = new SessionInfo();
            cloned.m_StringFields = new List<string>(m_StringFields);
            cloned.m_NumberFields = new List<uint>(m_NumberFields);

            return cloned;
        }
    }
}
