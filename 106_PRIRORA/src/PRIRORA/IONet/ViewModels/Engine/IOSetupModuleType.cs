namespace PRIRORA.IONet.ViewModels.Engine
{
    /// <summary>
    /// The kind of IO setup page a console shows; the setup menu's engine IO page (150) offers the engine's address
    /// settings (DHCP or static) only in the advanced IO setup.
    /// </summary>
    public enum IOSetupModuleType
    {
        AdvancedIOSetup,
    }
}
