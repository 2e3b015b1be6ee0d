namespace PRIRORA.UIFramework.Properties
{
    /// <summary>
    /// What a control shows, where a view model tags it so that its view renders it as one (183's fan and power supply
    /// view models tag their status LEDs).
    /// </summary>
    public enum VisualControlType
    {
        /// <summary>An untagged control: nothing more than its own kind.</summary>
        None,
        FanStatus,
        PsuStatus,
    }
}
