/*
 * Reads the names of the primary and secondary network interfaces from an XML file in the outer
 * executable's directory and wraps them as per-network resources. A missing file, a missing root
 * element, or any exception while loading gives null, and the last two are traced as errors. A
 * missing interface element or name attribute gives a null name for that slot.
 */
namespace DanteDotNet
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Linq;

    using PRIRORA.DanteDotNet.Network;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal static class DrivePaneEditor
    {
        private const string ConfigFileName = "DanteNetworkInterfaceConfig.xml";

        private const string RootElementName = "config";

        private const string PrimaryInterfaceElementName = "primaryInterface";

        private const string SecondaryInterfaceElementName = "secondaryInterface";

        private const string NameAttributeName = "name";

        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("NetworkInterfaceConfigurationFileParser", SourceLevels.Information);

        public static PerNetworkResources<string> ExitOptions()
        {
            try
            {
                var filePath = Path.Combine(ProcessUtil.OuterExecutableDirectory, ConfigFileName);
                if (File.Exists(filePath))
                {
                    var xdefinition = XDocument.Load(filePath).Element(RootElementName);
                    if (xdefinition == null)
                    {
                        Tracer.TraceEvent(TraceEventType.Error, 0, "Failed to read network adapter names from config file. No root element found.");
                        return null;
                    }

                    // The array lists the primary name before the secondary one.
                    return PerNetworkResources<string>.BuildFrom(new[] { ResolveDevice(xdefinition, PrimaryInterfaceElementName), ResolveDevice(xdefinition, SecondaryInterfaceElementName) });
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, "Failed to read network adapter names from config file with {0}", ex);
            }

            // Reached when the file does not exist or loading threw.
            return null;
        }

        private static string ResolveDevice(XElement root, string elementName)
        {
            // The null-conditional chain yields null instead of throwing when the element or its
            // name attribute is absent.
            return root?.Element(elementName)?.Attribute(NameAttributeName)?.Value;
        }
    }
}
