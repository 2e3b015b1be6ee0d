/*
 * Maps message event types to the text prefix shown before a message; types not in the table get
 * an empty string.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public static class MsgPrefix
    {
        #region Private readonly fields
        private readonly static Dictionary<Type, string> _messageTypePrefixes = new Dictionary<Type, string>
        {
            { typeof(ErrorMsgEventArgs), "ERROR: " },
            { typeof(WarningMsgEventArgs), "Warning: " },
            { typeof(DebugMsgEventArgs), "Debug: " },
            { typeof(DebugErrorMsgEventArgs), "DEBUG: " }
        };
        #endregion Private readonly fields

        #region Public methods
        public static string GetMsgPrefix(MsgEventArgs msg)
        {
            // @note: In the case where the message type is unknown it will get no prefix.
            string retval = string.Empty;
            string prefix;
            // Lookup is by exact runtime type, so a subclass of a listed type gets no prefix; the
            // two debug prefixes differ only in letter case.
            if (_messageTypePrefixes.TryGetValue(msg.GetType(), out prefix))
            {
                retval = prefix;
            }

            return retval;
        }
        #endregion Public methods
    }
}
