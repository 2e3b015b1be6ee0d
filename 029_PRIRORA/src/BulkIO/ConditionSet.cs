/*
 * Implements the FORCE console command, which forces a device driver of a named type onto MADI
 * ports, and the DEVice command level that holds it. After reading the device type, the handler
 * picks a scope: the all switch covers every primary port of every range, a host number alone
 * covers one range, and a host plus port number covers one port. Each path calls
 * DeviceManager.ForceDevice per port and prints the results. TreeNodeOptions, composed through
 * MEF, places every exported command under one static DEVice level and attaches that level beneath
 * the level from IProvidesBulkIoCmdLevel.
 */
using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.CmdInterp;
using PRIRORA.BulkIO.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib.Platform.Composition;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace BulkIO
{
    /// <summary>
    /// Command for forcing instances of device drivers on I/O ports.
    /// </summary>
    [Export(typeof(CommandBase))]
    internal sealed class ConditionSet : CommandBase
    {
        #region Fields

        private readonly Cmd captionSet;

        #endregion

        #region Constructors

        [ImportingConstructor]
        private ConditionSet()
        {
            captionSet = new Cmd(
                "FORCE",
                "Forces instances of device drivers on I/O ports.",
                ResolveTreeNode,
                new MandatoryArgument(
                    "deviceType",
                    "Type of device to configure (string - use \"supported\" switch to see valid input)."),
                OptionalHostArgument,
                OptionalPortArgument,  
                SwitchAllArgument);
        }

        #endregion

        #region Properties

        public override Cmd Cmd { get { return captionSet; } }

        #endregion

        #region Event Handlers

        private void ResolveTreeNode(UserArgumentValues captionSet)
        {
            try
            {
                string locale;
                if (!captionSet.GetValueForArgument("deviceType", out locale))
                {
                    Console.WriteLine("You must specify the type of device in order to force an instance of the driver.");
                    return;
                }

                // The all switch takes priority, so any host or port numbers given with it are
                // ignored.
                if (captionSet.ArgumentIsPresent("all")) { ListDeployment(locale); return; }

                int methodKey;

                // Without all, a host (range) number is required; a port number below narrows the
                // force from the whole range to a single port.
                if (!captionSet.GetInt32ValueForArgument(OptionalHostArgument.Name, out methodKey))
                { Console.WriteLine("You must specify a port range number or use the \"all\" argument."); return; }

                int methodInputOutput;

                /* If a port number is given also then force the device on only that port, not its range... */
                if (captionSet.GetInt32ValueForArgument(OptionalPortArgument.Name, out methodInputOutput))
                    DeployFunction(methodKey, methodInputOutput, locale);
                else
                    SaveConfig(methodKey, locale);
            }
            catch (Exception ex) { Console.WriteLine("Encountered an error forcing devices: {0}", ex.Message); }
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Forces the device type on every primary port of one range, and a null range ends
        /// silently. GetDeviceSettings is resolved again for each port. Each printed line carries
        /// the device type with the range number, so all ports of one range print the same label.
        /// </summary>
        private void SaveConfig(int captionSet, string urlInitialized)
        {
            MadiPortRangeDriver decoding = GetMadiPortRange(captionSet);

            if (decoding == null) return;

            foreach (PrimaryMadiPortDriver port in decoding.PrimaryMadiPortDrivers)
                Console.WriteLine(
                    DeviceManager.ForceDevice(GetDeviceSettings(urlInitialized), port.GlobalIndex) ? 
                        "Forced {0} on {1}." : "Failed to force {0} on {1}.", 
                    urlInitialized, 
                    captionSet);
        }


        /// <summary>
        /// Forces the device type on one port; a missing port or an unresolved device type ends
        /// without output from this method. The label joins the numbers as given, e.g. range 2 and
        /// port 5 give "2.5".
        /// </summary>
        private void DeployFunction(int captionSet, int urlInitialized, string generatorID)
        {
            MainDspCorePrimaryMadiPortDriver decoding = GetMadiPort(captionSet, urlInitialized);

            if (decoding == null) return;

            DeviceSettings locale = GetDeviceSettings(generatorID);

            if (locale == null) return;

            string opt = $"{captionSet}.{urlInitialized}";

            Console.WriteLine(
                DeviceManager.ForceDevice(locale, decoding.GlobalIndex) ? 
                    "Forced {0} on {1}." : "Failed to force {0} on {1}.", 
                generatorID, 
                opt);
        }

        /// <summary>
        /// Tries the device type on every primary port of every range and prints only the failures,
        /// so successful ports produce no output. Labels use one-based numbers: a range with
        /// GlobalIndex 0 and a port with IndexOnHost 3 print "1.4".
        /// </summary>
        private void ListDeployment(string captionSet)
        {
            DeviceSettings urlInitialized = GetDeviceSettings(captionSet);

            if (urlInitialized == null) return;

            // ForceDevice runs inside the Where filter, so each force happens lazily as the
            // foreach pulls the next port.
            foreach (string opt in DeviceManager.MadiPortRangeDrivers.SelectMany(
                range => range.PrimaryMadiPortDrivers, 
                (range, port) => new { 
                    portRange = range,
                    port }).Where(
                entries => !DeviceManager.ForceDevice(urlInitialized, entries.port.GlobalIndex)).Select(
                    entries =>
                    {
                        return $"{entries.portRange.GlobalIndex + 1}.{entries.port.IndexOnHost + 1}";
                    }))
                Console.WriteLine("Failed to force device on {0}.", opt);
        }

        #endregion

    }

    /// <summary>
    /// Parent of subtree of CMD(s) for managing bulk I/O devices.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class TreeNodeOptions : ServerBootstrapComponent
    {
        #region Fields

        private static readonly CmdLevel idListAndurlInitialized = new CmdLevel("DEVice", "Commands relating to bulk I/O devices.");

        #endregion

        #region Constructors

        [ImportingConstructor]
        private TreeNodeOptions(
            [Import] IProvidesBulkIoCmdLevel captionSet,
            [ImportMany] IEnumerable<CommandBase> urlInitialized)
        {
            // Each imported command's Cmd is added before DEVice is attached, so the subtree is
            // complete when it joins the parent level.
            foreach (var methodKey in urlInitialized) idListAndurlInitialized.AddCmd(methodKey.Cmd);

            captionSet.CmdLevel.AddCmd(idListAndurlInitialized);
        }

        #endregion

    }
}
