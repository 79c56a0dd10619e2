/*
 * An event that reports a multiplayer error as a code naming what failed and a type grading how
 * severe it is, passed to the base event with a fixed id and name. Clone rebuilds the event
 * through the constructor, and ToString appends both values to the base text.
 */
using System;
using cynovik.componentsold;
using cynovik;

namespace multiplayer.event_
{
    public class ErrorEvent : CloneableBaseEvent
    {
        public enum ErrorCode
        {
            ERROR_WIFI_BONJOUR_HOST_FAILED,
            ERROR_WIFI_BONJOUR_CLIENT_SEARCH_FAILED,
            ERROR_WIFI_BONJOUR_CLIENT_RESOLVE_FAILED,
            ERROR_WIFI_BONJOUR_CLIENT_RESOLVE_UNKNOWN_SERVICE,
            ERROR_WIFI_SOCKET_HOSTDOWN,
            ERROR_WIFI_SOCKET_HOSTUNREACH,
            ERROR_BLUETOOTH_UNAVAILABLE,
            ERROR_BLUETOOTH_CONNECT_TIMEOUT,
            ERROR_BLUETOOTH_CONNECTION,
            ERROR_BLUETOOTH_SESSION,
            ERROR_BLUETOOTH_PROGRAMMER
        }
        public enum ErrorType
        {
            /// <summary>
            /// Listed first, so it is the zero value of ErrorType.
            /// </summary>
            NO_ERROR,
            ERROR_TYPE_RECOVERABLE,
            ERROR_TYPE_RESTART,
            ERROR_TYPE_FATAL
        }

        public ErrorEvent(ErrorCode errCode, ErrorType errType) : base(1023, "multiplayer::ErrorEvent") 
        {
            m_ErrorCode = errCode;
            m_ErrorType = errType;
        }

        public override String ToString()
        {
            String eventString = base.ToString();
            // Enum values concatenate by name, e.g. the base text followed by
            // (code=ERROR_BLUETOOTH_UNAVAILABLE, type=ERROR_TYPE_FATAL).
            String derriedEventString = eventString + "(code=" + GetErrorCode() + ", type=" + GetErrorType() + ")";
            return derriedEventString;
        }

        protected ErrorCode m_ErrorCode;
        protected ErrorType m_ErrorType;
        override public Event Clone()
        {
            ErrorEvent e = new ErrorEvent(m_ErrorCode, m_ErrorType);
            return e;
        }

        public ErrorCode GetErrorCode()
        {
            return m_ErrorCode;
        }

        public ErrorType GetErrorType()
        {
            return m_ErrorType;
        }
    }
}
