/*
 * Lists configuration modes and supplies adapter names for each network once a specification is
 * ready, signalled by SpecificationIsReady and the SpecificationBecameReady event.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.DanteDotNet.Network
{
    /// <summary>
    /// None is the first member, so it is the enum's default value.
    /// </summary>
    public enum ConfigurationMode
    {
        None,
        CmmDefaults,
        StandardConfigFile,
        ToSpecification,
        // Named by a configuration provider; no configuration applies it.
        Primary
    }

    public interface IProvidesNetworkAdapterConfiguration
    {
        IEnumerable<ConfigurationMode> GetConfigurationModes();
        event EventHandler SpecificationBecameReady;
        bool SpecificationIsReady { get; }

        PerNetworkResources<string> GetSpecifiedNetworkAdapterNames();
    }
}
