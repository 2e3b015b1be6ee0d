/*
 * Result codes for clocking-status and sample-rate change requests, each member carrying a
 * System.ComponentModel Description with readable text.
 */
using System.ComponentModel;

namespace PRIRORA.DanteDotNet.Routing
{
    public enum ClockStatusChangeRequestResult
    {
        [Description("Clocking status change request accepted")] 
        Ok,

        [Description("Requested clocking status is the same as the one already in use")] 
        NoChange,

        [Description("Not accepting requests because initial clocking status has not been established")] StateUnestablished,

        [Description("Failed to communicate with the device")] 
        CommsFailed
    }

    /// <summary>
    /// Shares Ok, NoChange, StateUnestablished and CommsFailed with the clock result, and adds
    /// RateIsFixed, for a rate the device will not let be changed remotely, and RateUnsupported,
    /// for a rate it cannot run.
    /// </summary>
    public enum SampleRateChangeRequestResult
    {
        [Description("Sample rate change request accepted")] 
        Ok,

        [Description("Requested rate is the same as the one already in use")] 
        NoChange,

        [Description("Not accepting requests because initial sample rate status has not been established")] StateUnestablished,

        [Description("Rate is fixed and can not be changed remotely")] 
        RateIsFixed,

        [Description("Rate is not supported by the device")] 
        RateUnsupported,

        [Description("Failed to communicate with the device")] 
        CommsFailed
    }
}
