/*
 * Read-only flags for metering, heavyweight controller mode and browsing for SDPs.
 */
namespace PRIRORA.DraneNo.IODevice
{
    public interface ISpecifiesEnvironmentConfiguration
    {
        bool MeteringIsEnabled { get; }
        bool HeavyweightController { get; }
        bool BrowseForSdps { get; }
    }
}
