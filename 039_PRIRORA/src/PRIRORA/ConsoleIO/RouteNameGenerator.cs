/*
 * Turns a pair of addresses, or a route's endpoints, into a readable route name of the form
 * "<source domain> to <destination domain>". An endpoint with no resolvable domain falls back to
 * the raw address text, and a note is appended. A fully masked endpoint yields a fixed invalid
 * name.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.AudioEngineLib;
using PRIRORA.BulkIO;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using Options;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using ConsoleIO;

namespace PRIRORA.ConsoleIO
{
    public class RouteNameGenerator : IGeneratesRouteName
    {
        private static readonly string InvalidRouteName = "Invalid route";

        public string GenerateRouteName(Address sourceAddress, Address destinationAddress)
        {
            // A fully masked address on either side returns early, before any domain lookup.
            if (sourceAddress.Equals(Address.FullyMasked) ||
                destinationAddress.Equals(Address.FullyMasked))
                return InvalidRouteName;

            bool isSourceUnknown = false;
            bool isDestinationUnknown = false;

            // A null from the domain builder marks that endpoint as unknown; the ?. stops
            // DisplayDomainName being called on it.
            string sourceDomainName = DomainDisplayNameGenerator.BuildPhysicalDomainName(sourceAddress, false)?.DisplayDomainName();
            string destinationDomainName = DomainDisplayNameGenerator.BuildPhysicalDomainName(destinationAddress, false)?.DisplayDomainName();

            if (sourceDomainName == null)
            {
                isSourceUnknown = true;
                sourceDomainName = sourceAddress.ToString();
            }

            if (destinationDomainName == null)
            {
                isDestinationUnknown = true;
                destinationDomainName = destinationAddress.ToString();
            }

            StringBuilder sb = new StringBuilder(sourceDomainName + " to " + destinationDomainName);

            if (isSourceUnknown)
            {
                sb.Append(", unknown source address");
            }

            // The joining wording depends on whether the source note is already present. Example:
            // with both unknown the result is "S to D, unknown source address and unknown
            // destination address", where S and D are the addresses' ToString text. With only the
            // destination unknown it is "X to D, unknown destination address".
            if (isDestinationUnknown)
            {
                if (isSourceUnknown)
                    sb.Append(" and unknown destination address");
                else
                    sb.Append(", unknown destination address");
            }

            return sb.ToString();
        }

        public string GenerateRouteName(Route route)
        {
            return GenerateRouteName(route.Source.Address, route.Destination.Address);
        }
    }
}
