/*
 * Defines the CONFIGSWITCHVLAN command, which asks one named device to switch to a chosen
 * SwitchVlanId configuration. Cmd wires the command name, help text and the two mandatory
 * arguments to Execute. Execute resolves the device, parses the id, traces the attempt and passes
 * the id to the device's SwitchVlanConfigHandler, returning early if either argument can't be
 * resolved.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ConfigureDeviceSwitchVlanCommand : Command
    {
        public ConfigureDeviceSwitchVlanCommand()
        {
        }

        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("ConfigureDeviceSwitchVlanCommand", SourceLevels.Information);

        private static readonly Argument deviceNameArgument =
            new MandatoryArgument("device name",
                "Exact name of the device whose switch VLAN config is to be changed.");

        /// <summary>
        /// The help text gets the enum names joined with commas, computed once at type
        /// initialisation.
        /// </summary>
        private static readonly Argument vlanIdArgument = new MandatoryArgument("id",
            "Switch VLAN config to switch to; options are: {0}.",
            System.Enum.GetNames(typeof(SwitchVlanId)).AsString(false, false, ","));

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("CONFIGSWITCHVLAN", "Configure switch VLAN at a given device.", Execute,
                    new Argument[] { deviceNameArgument, vlanIdArgument });
            }
        }

        private void Execute(UserArgumentValues values)
        {
            var device = GetExistingDeviceFromArg(values);
            if (device == null)
            {
                return;
            }

            // Stops without a trace or a request when the id argument can't be read as a
            // SwitchVlanId.
            if (!values.GetEnumValueForArgument<SwitchVlanId>(vlanIdArgument.Name, out var vlanId))
            {
                return;
            }

            trace.TraceEvent(TraceEventType.Information, 0,
                "Attempting to change the switch VLAN config of {0} to {1} via the command line.", device,
                vlanId);
            device.SwitchVlanConfigHandler.RequestSetSwitchVlanConfig(vlanId);
        }
    }
}
