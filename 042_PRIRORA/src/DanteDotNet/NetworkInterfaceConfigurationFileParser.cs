/*
 * Reads optional primary and secondary network adapter names from an XML file in the outer
 * executable's directory and returns them as a per-network pair. A missing file, a root element
 * not named config, or any exception while loading all return null. A missing child element or
 * name attribute gives a null entry instead of failing the whole read.
 */
using System.IO;
using System.Xml.Linq;
using System.Diagnostics;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using System;

namespace DanteDotNet
{
    internal static class NetworkInterfaceConfigurationFileParser
    {
        private const string NetworkInterfaceConfigurationFileName = "DanteNetworkInterfaceConfig.xml";

        private const string NetworkInterfaceConfigRootElementName = "config";
        private const string PrimaryNetworkInterfaceElementName = "primaryInterface";
        private const string SecondaryNetworkInterfaceElementName = "secondaryInterface";
        private const string NameElementAttributeName = "name";

        private static readonly SeverityTraceSource _diagnosticTrace = new SeverityTraceSource("NetworkInterfaceConfigurationFileParser", SourceLevels.Information);

        public static PerNetworkResources<string> ReadNetworkAdapterNames()
        {
            try
            {
                string filePath = Path.Combine(ProcessUtil.OuterExecutableDirectory, NetworkInterfaceConfigurationFileName);
                if (File.Exists(filePath))
                {
                    // XDocument.Element returns the root only when it has this name, so a wrong
                    // root name is reported here rather than thrown.
                    XElement configurationElement = XDocument.Load(filePath).Element(NetworkInterfaceConfigRootElementName);
                    if (configurationElement == null)
                    {
                        _diagnosticTrace.TraceEvent(TraceEventType.Error, 0, "Failed to read network adapter names from config file. No root element found.");
                        return null;
                    }
                    else
                    {
                        // The primary name is passed first and the secondary second, and either
                        // may be null.
                        return PerNetworkResources<string>.BuildFrom(new[] { GetNetworkInterfaceName(configurationElement, PrimaryNetworkInterfaceElementName), GetNetworkInterfaceName(configurationElement, SecondaryNetworkInterfaceElementName) });
                    }
                }
                else
                {
                    //No configuration file is fine -- we'll just search all network adapters

                    return null;
                }
            }
            catch (Exception ex)
            {
                // I/O and XML parse errors are both caught here, logged with the exception, and
                // return null like a missing file.
                _diagnosticTrace.TraceEvent(TraceEventType.Error, 0, "Failed to read network adapter names from config file with {0}", ex);
                return null;
            }
        }

        /// <summary>
        /// Example: a root holding primaryInterface with name set to Ethernet 2 gives Ethernet 2
        /// for the primary lookup.
        /// </summary>
        private static string GetNetworkInterfaceName(XElement configurationElement, string networkInterfaceTypeName)
        {
            var networkInterfaceElement = configurationElement?.Element(networkInterfaceTypeName);
            var networkInterfaceNameElementAttribute = networkInterfaceElement == null ? null : networkInterfaceElement.Attribute(NameElementAttributeName);
            return networkInterfaceNameElementAttribute?.Value;
        }
    }
}
