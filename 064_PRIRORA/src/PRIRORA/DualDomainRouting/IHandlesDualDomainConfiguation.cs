/*
 * Callbacks for a device configuration: one before it changes and one after.
 */
namespace PRIRORA.DualDomainRouting
{
    public interface IHandlesDualDomainConfiguation
    {
        void HandleConfigurationChanging(ISpecifiesDualDomainDevice configuration);

        void HandleConfigurationChanged(ISpecifiesDualDomainDevice configuration);
    }
}
