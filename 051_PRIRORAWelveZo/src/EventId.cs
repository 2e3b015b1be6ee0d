using System;
using System.ComponentModel;

using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Enumerates the events that a device can report.
    /// </summary>
    [VersionOneDotThreeFeature]
    public enum EventId : UInt32
    {
        /// <summary>
        /// An event that doesn't fall into any of the more specific categories.
        /// </summary>
        [Description("unknown event")] UnknownEvent = 1,

        /// <summary>
        /// A failure to transmit a ConMon status message, due to a timeout, is received.
        /// </summary>
        [Description("ConMon status error: timed-out")]
        ConMonStatusErrorTimedOut = 2,
        
        /// <summary>
        /// A failure to transmit a ConMon status message, due to the operating system withholding buffers, is received.
        /// </summary>
        [Description("ConMon status error: no buffers")]
        ConMonStatusErrorNoBufs = 3,
        
        /// <summary>
        /// A failure to transmit a ConMon status message, for an unknown reason, is received.
        /// </summary>
        [Description("ConMon status error: other")]
        ConMonStatusErrorOther = 4,
        
        /// <summary>
        /// ConMon status transmission failed due to a time-out, but the device has initiated a retry.
        /// </summary>
        [Description("ConMon status retry: timed-out")]
        ConMonStatusRetryTimedOut = 5,
        
        /// <summary>
        /// ConMon status transmission failed due to buffers being withheld by the operating system,
        /// but the device has initiated a retry.
        /// </summary>
        [Description("ConMon status retry: no buffers")]
        ConMonStatusRetryNoBufs = 6,
        
        /// <summary>
        /// ConMon status transmission failed for an unknown reason,
        /// but the device has initiated a retry.
        /// </summary>
        [Description("ConMon status retry: other")]
        ConMonStatusRetryOther = 7,
        
        /// <summary>
        /// ConMon failed to update UNIX domain sockets.
        /// The ConMon protocol should recover from this automatically.
        /// </summary>
        [Description("ConMon update sockets error")]
        ConMonUpdateSocketsError = 8,
        
        /// <summary>
        /// ConMon failed to process and handle the sending of meter messages.
        /// </summary>
        [Description("ConMon meter process error")]
        ConMonMeterProcessError = 9,
        
        /// <summary>
        /// Some other ConMon operation failure occurred.
        /// </summary>
        [Description("ConMon ConMon process error")]
        ConMonConMonProcessError = 10,

        /// <summary>
        /// A failure to transmit a ConMon meter status message, for an unknown reason, is received.
        /// </summary>
        [Description("ConMon meter status error")]
        ConMonMeterStatusError = 11,
        
        /// <summary>
        /// A failure to transmit a ConMon meter control message, for an unknown reason, is received.
        /// </summary>
        [Description("ConMon meter control error")]
        ConMonMeterControlError = 12,

        /// <summary>
        /// A failure to transmit a ConMon meter data message, for an unknown reason, is received.
        /// </summary>
        [Description("ConMon meter message error")]
        ConMonMeterMessageError = 13,

        /// <summary>
        /// The ConMon local query mechanism has failed.
        /// The ConMon implementation should detect and clear the error.
        /// </summary>
        [Description("ConMon local query error")]
        ConMonLocalQueryError = 14
    }
}
