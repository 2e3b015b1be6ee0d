using System;
using System.Collections.Generic;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.NetworkUtils.Platform;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Gives the Dante network the audio server's adapters: those detected for the primary and secondary Dante roles (the
    /// adapters are detected before the Dante network starts, so the specification is ready from the start).
    /// </summary>
    internal sealed class AudioServerNetworkAdapterConfigurationProvider : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes()
        {
            yield return ConfigurationMode.ToSpecification;
        }

        public event EventHandler SpecificationBecameReady
        {
            add { }
            remove { }
        }

        public bool SpecificationIsReady => true;

        /// <summary>The adapters' connection names; a role with no adapter is left out.</summary>
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames()
        {
            return PerNetworkResources<string>.BuildFrom(new[] { GetAdapterName(NetAdapterId.DantePrimary), GetAdapterName(NetAdapterId.DanteSecondary) });
        }

        private static string GetAdapterName(NetAdapterId id)
        {
            return NetworkAdapters.Instance.GetAdapterConfig(id)?.ConnectionName;
        }
    }
}
