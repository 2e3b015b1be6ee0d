namespace PRIRORA.DisplayUtils.DynamicAutomation
{
    /// <summary>
    /// Standard states that are required for GUI to present automation mode correctly to user
    /// 
    /// Implementing UI will not react directly / globally to button state changes, merely records what mode the GUI wants to be in and which modes it does not support
    /// </summary>
    public enum UiAutomationState
    {
        /// <summary>
        /// Display no colour representing state off, default
        /// </summary>
        Off,

        /// <summary>
        /// Display colour representing state of readyToWrite - e.g. this parameter could be written too
        /// </summary>
        ReadyToWrite,

        /// <summary>
        /// Display colour representing state of write enabled and actively writing to controls, should not be able to write out
        /// </summary>
        InWrite,

        /// <summary>
        /// Display colour representing protected, should not be able to write out
        /// </summary>
        Protect,

        /// <summary>
        /// Display colour representing safe, should not be able to write out
        /// </summary>
        Safe,

        /// <summary>
        /// Display colour representing Protect but allowing automation writes even though button is not available to click
        /// </summary>
        ProtectWithBlockedWrites
    }
}
