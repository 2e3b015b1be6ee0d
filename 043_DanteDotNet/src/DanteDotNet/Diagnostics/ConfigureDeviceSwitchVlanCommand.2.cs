/*
 * Registers a command-line command that changes the switch VLAN configuration of one named device.
 * The Cmd property binds the command word and its two mandatory arguments to ConfigureSwitchVlan.
 * That handler resolves the device, parses the id into a SwitchVlanId, traces the attempt and then
 * hands the id to the device's SwitchVlanConfigHandler. If either lookup fails, the call ends
 * without a request.
 */
using System;
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Command which sets the requested VLAN configuration at the indicated device.
    /// </summary>
    internal sealed class ConfigureDeviceSwitchVlanCommand : Command
    {
        public ConfigureDeviceSwitchVlanCommand()
        {
        }

        private static readonly PRIRORA.Severity.SeverityTraceSource Trace = new PRIRORA.Severity.SeverityTraceSource("ConfigureDeviceSwitchVlanCommand",
                                                                                                                    SourceLevels.Information);

        private static readonly Argument DeviceNameArgument = new MandatoryArgument("device name", "Exact name of the device whose switch VLAN config is to be changed.");
        /// <summary>
        /// The help text lists every SwitchVlanId name, read once when the type is initialised, so
        /// new enum members appear without edits here.
        /// </summary>
        private static readonly Argument IdArgument = new MandatoryArgument("id", "Switch VLAN config to switch to; options are: {0}.",
                                                                                    Enum.GetNames(typeof(SwitchVlanId)).AsString());

        public override Cmd Cmd
        {
            get { return new Cmd("CONFIGSWITCHVLAN", "Configure switch VLAN at a given device.", ConfigureSwitchVlan, DeviceNameArgument, IdArgument); }
        }

        private void ConfigureSwitchVlan(UserArgumentValues commandArguments)
        {
            var device = GetExistingDeviceFromArg(commandArguments);

            // No device was resolved, so nothing is traced or requested.
            if (device == null) return;

            SwitchVlanId id;

            // An id that the argument values can't turn into a SwitchVlanId stops the command
            // here, before any trace or request.
            if (!commandArguments.GetEnumValueForArgument(IdArgument.Name, out id)) return;

            Trace.TraceEvent(TraceEventType.Information, 0,
                                  "Attempting to change the switch VLAN config of {0} to {1} via the command line.", device,
                                  id);
            device.SwitchVlanConfigHandler.RequestSetSwitchVlanConfig(id);
        }
    }
}
