/*
 * Looks up device configurations by TDM port or by device name, and signals configuration changes.
 */
using System;

namespace PRIRORA.DualDomainRouting
{
    public interface IProvidesDualDomainDevices
    {
        ISpecifiesDualDomainDevice GetConfigurationAtTdmPortNumber(int tdmPortNumber);

        ISpecifiesDualDomainDevice GetConfigurationOfDevice(string deviceName);

        event EventHandler ConfigurationChanged;
    }
}
