/*
 * Implements the SHOW console command, which lists device drivers on MADI ports. The supported
 * switch short-circuits to listing the device types from DeviceFactoryRegistry. Otherwise the host
 * and port numbers pick the scope: both give one port, host alone gives every main DSP core
 * primary port in that range, and neither gives all device drivers known to DeviceManager.
 * UpdateReference prints the chosen collection one per line, in short or verbose form.
 */
using PRIRORA.IODevice;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform.Composition;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIRORA.BulkIO.Diagnostics
{
    /// <summary>
    /// Command for getting which devices are mounted on I/O ports.
    /// </summary>
    [Export(typeof(CommandBase))]
    public sealed class ShowDevicesCommand : CommandBase
    {
        #region Fields

        private readonly Cmd captionSet;

        #endregion

        #region Constructors

        [ImportingConstructor]
        private ShowDevicesCommand()
        {
            captionSet = new Cmd(
                "SHOW",
                "Shows current devices on I/O ports; omit all arguments to see a summary of current devices.",
                ResolveTreeNode,
                OptionalHostArgument,
                OptionalPortArgument,
                SwitchAllArgument,
                SwitchPendingArgument,
                SwitchVerboseArgument,
                SwitchSupportedArgument);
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
                // Checked first, so the supported switch overrides every other argument.
                if (captionSet.ArgumentIsPresent(SwitchSupportedArgument.Name)) { CopyOptions(); return; }

                bool urlInitialized = captionSet.ArgumentIsPresent(SwitchVerboseArgument.Name);

                int methodKey;

                /* Only show devices on the given port number if a range number is given... */
                if (captionSet.GetInt32ValueForArgument(OptionalHostArgument.Name, out methodKey))
                {
                    int methodInputOutput;

                    /* If a port number is given also then show devices on only that port, not its range... */
                    if (captionSet.GetInt32ValueForArgument(OptionalPortArgument.Name, out methodInputOutput))
                    {
                        MainDspCorePrimaryMadiPortDriver reference = GetMadiPort(methodKey, methodInputOutput);

                        // The pending switch only matters on this path: with it, the port's
                        // conflicting devices are listed instead of its hosted ones. A port that
                        // is not found prints nothing from this method.
                        if (reference != null)
                            UpdateReference(
                                captionSet.ArgumentIsPresent(SwitchPendingArgument.Name) ?
                                    reference.DevicesHost.ConflictingDevices.AsEnumerable().ToArray() :
                                    reference.DevicesHost.HostedDevices.AsEnumerable().ToArray(),
                                urlInitialized);
                    }
                    else
                    {
                        MadiPortRangeDriver range = GetMadiPortRange(methodKey);

                        // OfType skips ports that are not MainDspCorePrimaryMadiPortDriver, and
                        // the devices of the remaining ports are merged into one list.
                        if (range != null)
                            UpdateReference(
                                range.PrimaryMadiPortDrivers.OfType<MainDspCorePrimaryMadiPortDriver>().SelectMany(
                                    port => port.DevicesHost.HostedDevices).ToArray(),
                            urlInitialized);
                    }
                }
                else
                    UpdateReference(DeviceManager.AllDeviceDrivers.ToArray(), urlInitialized);
            }
            catch (Exception ex) { Console.WriteLine("Encountered an error showing devices: {0}", ex.Message); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// An empty collection, such as a range whose ports host no devices, prints a single notice
        /// instead of the header. The verbose flag picks ToVerboseString over ToString for each
        /// entry.
        /// </summary>
        private static void UpdateReference(ICollection<DeviceDriverBase> captionSet, bool urlInitialized)
        {
            if (captionSet.Count == 0) { Console.WriteLine("No devices are configured."); return; }

            Console.WriteLine("The following devices are configured:");

            EnumerableExtensions.DisplayOnePerLine(urlInitialized ? captionSet.Select(activity => activity.ToVerboseString()) : captionSet.Select(device => device.ToString()));
        }

        /// <summary>
        /// Lists the device classifications registered with DeviceFactoryRegistry; the help text of
        /// FORCE's deviceType argument points users to this switch.
        /// </summary>
        private void CopyOptions()
        {
            Console.WriteLine("Supported device types:");

            EnumerableExtensions.DisplayOnePerLine(DeviceFactoryRegistry.Instance.SupportedClassifications);
        }

        #endregion

    }
}
