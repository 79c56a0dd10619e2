using System;
using System.Linq;

using cynovik.serialization;
using cynovik.componentsold;

namespace multiplayer.data
{
    public class NetworkStringStruct
    {
        /// <summary>
        /// Longer strings are cut to this length.
        /// </summary>
        public const int NetworkStringMaxLength = 32;

        public uint Length;
        /// <summary>
        /// The buffer is always 32 chars; Length says how many are in use.
        /// </summary>
        public char[] Buffer = new char[NetworkStringMaxLength];

        public NetworkStringStruct()
        {
            Length = 0;
        }

        public static implicit operator bool (NetworkStringStruct ImpliedObject)
        {
            // True when non-empty. A null reference throws NullReferenceException.
            return ImpliedObject.Length != 0;
        }
    }



    public class NetworkString
    {
        // conversion methods
        /// <summary>
        /// convert a string to a NetworkStringStruct
        /// </summary>
        /// <param name="string_">string to convert to NetworkStringStruct</param>
        /// <returns>converted string</returns>
        public static NetworkStringStruct ToStruct(string string_)
        {
            NetworkStringStruct result = new NetworkStringStruct();
            ToStruct(string_, ref result);

            return result;
        }

        /// <summary>
        /// convert a string to a NetworkStringStruct
        /// </summary>
        /// <param name="string_">string to convert to NetworkStringStruct</param>
        /// <param name="networkString">networkString to assign result to</param>
        public static void ToStruct(string string_, ref NetworkStringStruct networkString)
        {
            bool terminate = false;

            // A null string throws NullReferenceException.
            networkString.Length = (uint)string_.Length;

            // Strings of exactly 32 chars are kept whole. Longer ones keep 31 chars plus '…', so a
            // 40-char name becomes 31 chars and '…'.
            if (networkString.Length > NetworkStringStruct.NetworkStringMaxLength)
            {
                networkString.Length = NetworkStringStruct.NetworkStringMaxLength;
                terminate = true;
            }
            
            // Chars past Length keep whatever an earlier string left; readers use only the first
            // Length.
            for (int i=0; i < networkString.Length; ++i)
            {
                networkString.Buffer[i] = string_[i];

                if (terminate && i == networkString.Length - 1)
                {
                    networkString.Buffer[i] = '…';
                }
            }
        }

        /// <summary>
        /// converts a NetworkStringStruct to string
        /// </summary>
        /// <param name="networkString">NetworkStringStruct to convert</param>
        /// <returns>converted string</returns>
	    public static string ToString(NetworkStringStruct networkString)
        {
            // A Length over 32 makes the string constructor throw ArgumentOutOfRangeException.
            return new string(networkString.Buffer, 0, (int)networkString.Length);
        }

        /// <summary>
        /// converts a NetworkStringStruct to string
        /// </summary>
        /// <param name="networkString">NetworkStringStruct to convert</param>
        /// <param name="string_">string to assign result to</param>
        public static void ToString(NetworkStringStruct networkString, ref string string_)
        {
            string_ = new string(networkString.Buffer, 0, (int)networkString.Length);
        }


        /// <summary>
        /// constructor from a string
        /// </summary>
        /// <param name="string_">string to convert</param>
        public NetworkString(string string_)
        {
            m_String = string_;
            m_Struct = new NetworkStringStruct();
            // m_String keeps the full text while the struct may be truncated, so GetString can be
            // longer than the struct's text.
            ToStruct(m_String, ref m_Struct);
        }

        /// <summary>
        /// constructor from NetworkSTringStruct
        /// </summary>
        /// <param name="networkString">struct to convert</param>
        public NetworkString(NetworkStringStruct networkString)
        {
            m_String = null;
            // The struct is shared, not copied, so later changes to it do not reach m_String.
            m_Struct = networkString;
            ToString(m_Struct, ref m_String);
        }

        /// <summary>
        /// accesses this network string
        /// </summary>
        /// <returns>the string represented by this object</returns>
        public string GetString()
        {
            return m_String;
        }

        /// <summary>
        /// accesses the struct representation of this network string
        /// </summary>
        /// <returns>struct form of this class</returns>
        public NetworkStringStruct GetStruct()
        {
            return m_Struct;
        }


        protected string m_String;                  // the local string represented by this object
        protected NetworkStringStruct m_Struct;     // the NetworkString Struct representation of the string
    } // end of class NetworkString



} // end of namespace multiplayer.data
