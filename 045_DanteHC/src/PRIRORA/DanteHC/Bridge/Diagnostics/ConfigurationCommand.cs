/*
 * Console diagnostic command "CONFigure" that reads and edits the global Dante HC device
 * configuration. Execute picks exactly one action from the arguments present: no port prints every
 * device; a port with the delete switch removes that entry; a port with a device name writes a
 * whole configuration; a port with any channel count or offset updates only the dual-domain
 * ranges; a port alone prints that device. Each action runs through WithGlobalConfiguration, which
 * prints an error and does nothing when no global configuration exists. All results are written
 * with Console.WriteLine rather than returned.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Bridge.Diagnostics;
using PRIRORA.DualDomainRouting.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteHC.Bridge.Diagnostics
{
    /// <summary>
    /// Exported as ICommand so composition can gather it into a command level with the other
    /// diagnostic commands.
    /// </summary>
    [global::System.ComponentModel.Composition.Export(typeof (ICommand))]
    public class ConfigurationCommand : ICommand
    {
        private const string CommandName = "CONFigure";
        private const string CommandDescription = "Sets the configuration of a numbered Dante HC device; omit all arguments to see the current configuration.";
        private const string BlacklightPortNumberArgument = "blacklightPortNumber";
        private const string DeviceNameArgument = "danteHcDeviceName";
        private const string LocationArgument = "location";
        private const string HasSrcArgument = "hasSrc";
        private const string DeleteArgument = "delete";
        private const string InputCountArgument = "dualDomainInputCount";
        private const string InputOffsetArgument = "dualDomainInputOffset";
        private const string OutputCountArgument = "dualDomainOutputCount";
        private const string OutputOffsetArgument = "dualDomainOutputOffset";

        /// <summary>
        /// Constructor used by composition; it builds a test harness configuration function for the
        /// TestHarness regularity at regular 0, index 0.
        /// </summary>
        private ConfigurationCommand()
        {
            var danteHcDeviceInitializer = new global::DanteHC.Bridge.TestHarnessDanteHcConfigFunction("TestHarness.DanteHc.Config", AssignerRegularity.TestHarness, 0, 0);
        }

        /// <summary>
        /// Reads one count and offset pair; returns null only when neither argument was given,
        /// which callers treat as leave this range unchanged.
        /// </summary>
        private static DualDomainChannelsConfiguration ParseChannelsConfiguration(string countArgument, string offsetArgument, UserArgumentValues argumentValues)
        {
            PriroraAssert.Assert(argumentValues != null);
            int count;
            int offset;
            // The non-short-circuit | runs both lookups so both out values are assigned; if only
            // one argument is given, the other keeps whatever value its failed lookup assigned.
            if (!(argumentValues.GetInt32ValueForArgument(countArgument, out count) | argumentValues.GetInt32ValueForArgument(offsetArgument, out offset)))
            {
                return null;
            }
            // The ushort casts wrap in an unchecked context: a count of 70000 becomes 4464 and -1
            // becomes 65535.
            return new DualDomainChannelsConfiguration((ushort)count, (ushort)offset);
        }

        /// <summary>
        /// A new Cmd is built on every read, bound to Execute. The port, name and location are
        /// optional named arguments; s and d are plain switches; i, x, o and z carry the channel
        /// counts and offsets.
        /// </summary>
        CmdBase ICommand.Cmd
        {
            get
            {
                return new Cmd(CommandName, CommandDescription, Execute,
                    new OptionalArgument(BlacklightPortNumberArgument, "Blacklight port number (one based)."),
                    new OptionalArgument(DeviceNameArgument, "Name of the Dante HC device to be expected at the indicated Blacklight port."),
                    new OptionalArgument(LocationArgument, "Location of device ({0}).", Enum.GetNames(typeof (Location)).AsString(false)),
                    new SwitchArgument('s', HasSrcArgument, "Whether Dante HC device has SRC; omit to default to not having SRC."),
                    new SwitchArgument('d', DeleteArgument, "Whether to delete the specified configuration."),
                    new SwitchValueArgument('i', InputCountArgument,
                        "Number of inputs to be reserved for dual domain routing (max {0}).", 512),
                    new SwitchValueArgument('x', InputOffsetArgument,
                        "Offset at which the range of inputs reserved for dual domain routing begins (one based)."),
                    new SwitchValueArgument('o', OutputCountArgument, "Number of outputs to be reserved for dual domain routing (max {0}).",
                        512),
                    new SwitchValueArgument('z', OutputOffsetArgument,
                        "Offset at which the range of outputs reserved for dual domain routing begins (one based)."));
            }
        }

        private GlobalConfiguration GetGlobalConfiguration()
        {
            return HcDevicesConfigurationProvider.GlobalConfiguration;
        }

        /// <summary>
        /// Central guard: every action runs through here, so a missing global configuration yields
        /// one error line and no change.
        /// </summary>
        private void WithGlobalConfiguration(Action<GlobalConfiguration> action)
        {
            GlobalConfiguration globalConfiguration = GetGlobalConfiguration();
            if (globalConfiguration == null)
            {
                Console.WriteLine("ERROR: No global configuration available.");
                return;
            }
            action(globalConfiguration);
        }

        private void Execute(UserArgumentValues argumentValues)
        {
            int blacklightPortNumber;

            // Without a port number the other arguments are ignored and the whole configuration is
            // printed.
            if (!argumentValues.GetInt32ValueForArgument(BlacklightPortNumberArgument, out blacklightPortNumber))
            {
                PrintGlobalConfiguration();
                return;
            }

            // Delete wins over every other argument supplied with the port.
            if (argumentValues.ArgumentIsPresent(DeleteArgument))
            {
                DeleteDeviceConfiguration(blacklightPortNumber);
                return;
            }

            string danteHcDeviceName;

            // A device name turns the call into a full write, which reads the channel arguments
            // itself instead of using the update path below.
            if (argumentValues.GetValueForArgument(DeviceNameArgument, out danteHcDeviceName))
            {
                WriteDeviceConfiguration(argumentValues, blacklightPortNumber, danteHcDeviceName,
                    argumentValues.ArgumentIsPresent(HasSrcArgument));
                return;
            }

            // The ranges are parsed only when no device name was given.
            var deviceDualDomainChannels = ParseChannelsConfiguration(InputCountArgument, InputOffsetArgument, argumentValues);
            var outputDualDomainChannels = ParseChannelsConfiguration(OutputCountArgument, OutputOffsetArgument, argumentValues);

            // Either range alone is enough; UpdateDualDomainChannels fills the missing one from
            // the stored configuration.
            if (deviceDualDomainChannels != null || outputDualDomainChannels != null)
            {
                UpdateDualDomainChannels(blacklightPortNumber, deviceDualDomainChannels, outputDualDomainChannels);
                return;
            }

            // A port with no action arguments just prints that port.
            PrintDeviceConfiguration(blacklightPortNumber);
        }

        private void PrintGlobalConfiguration()
        {
            WithGlobalConfiguration(delegate(GlobalConfiguration globalConfiguration)
            {
                Console.WriteLine("Global Dante HC configuration:");
                DualDomainDevicesPrinter.Print(globalConfiguration.DevicesByPortNumber.Values);
            });
        }

        private void PrintDeviceConfiguration(int blacklightPortNumber)
        {
            WithGlobalConfiguration(delegate(GlobalConfiguration globalConfiguration)
            {
                DeviceConfiguration deviceConfiguration = globalConfiguration.GetConfigurationAtBlacklightPortNumber(blacklightPortNumber);
                if (deviceConfiguration == null)
                {
                    // PrintDeviceConfiguration treats null from the lookup as meaning nothing is
                    // stored at that port.
                    Console.WriteLine("No device configured at Blacklight port {0}.", blacklightPortNumber);
                    return;
                }
                DualDomainDevicesPrinter.Print(deviceConfiguration);
            });
        }

        private void DeleteDeviceConfiguration(int blacklightPortNumber)
        {
            WithGlobalConfiguration(delegate(GlobalConfiguration globalConfiguration)
            {
                bool value = globalConfiguration.RemoveConfigurationAtBlacklightPort(blacklightPortNumber);
                // Only the boolean from the remove call is reported, so the reason for a failed
                // delete is not shown.
                Console.WriteLine((value ? "Successfully deleted " : "Failed to delete ") + "configuration at Blacklight port " + blacklightPortNumber + ".");
            });
        }

        private void UpdateDualDomainChannels(int blacklightPortNumber, DualDomainChannelsConfiguration inputsConfiguration, DualDomainChannelsConfiguration outputsConfiguration)
        {
            WithGlobalConfiguration(delegate(GlobalConfiguration globalConfiguration)
            {
                // A null range is taken from the port's stored configuration, which must then
                // exist: the lookup returns null for an empty port, and reading a range from null
                // throws. When both ranges are given, no lookup happens.
                DualDomainChannelsConfiguration inputDualDomainChannels = inputsConfiguration ?? globalConfiguration.GetConfigurationAtBlacklightPortNumber(blacklightPortNumber).DualDomainChannels;
                DualDomainChannelsConfiguration outputDualDomainChannels = outputsConfiguration ?? globalConfiguration.GetConfigurationAtBlacklightPortNumber(blacklightPortNumber).DualDomainOutputs;
                // Sends both ranges to the global configuration, so the one taken from storage is
                // written back as it was.
                bool value = globalConfiguration.UpdateDualDomainChannelsConfigurationAtBlacklightPort(blacklightPortNumber, inputDualDomainChannels, outputDualDomainChannels);
                // The message shows the ranges as the user gave them; one taken from storage
                // concatenates as empty text because it is null here.
                Console.WriteLine((value ? "Successfully updated " : "Failed to update ") + "dual-domain configuration at Blacklight port " + blacklightPortNumber + " with inputs configuration " + inputsConfiguration + " and outputs configuration " + outputsConfiguration + ".");
            });
        }

        private void WriteDeviceConfiguration(UserArgumentValues argumentValues, int blacklightPortNumber, string deviceName, bool hasSrc)
        {
            PriroraAssert.Assert(argumentValues != null);
            PriroraAssert.Assert(deviceName != null);
            Location location;
            // A missing or unparsable location falls back to Local.
            if (!argumentValues.GetEnumValueForArgument<Location>(LocationArgument, out location))
            {
                location = Location.Local;
            }

            WithGlobalConfiguration(delegate(GlobalConfiguration globalConfiguration)
            {
                // Channel ranges not given keep the port's stored ranges, or reserve none when the
                // port has no configuration yet; location and SRC are always overwritten.
                DeviceConfiguration existingConfiguration = globalConfiguration.GetConfigurationAtBlacklightPortNumber(blacklightPortNumber);
                var dualDomainChannels = ParseChannelsConfiguration(InputCountArgument, InputOffsetArgument, argumentValues) ?? (existingConfiguration != null ? existingConfiguration.DualDomainChannels : new DualDomainChannelsConfiguration(0, 0));
                var dualDomainChannels2 = ParseChannelsConfiguration(OutputCountArgument, OutputOffsetArgument, argumentValues) ?? (existingConfiguration != null ? existingConfiguration.DualDomainOutputs : new DualDomainChannelsConfiguration(0, 0));
                // The new configuration combines the given name, location and SRC flag with the
                // resolved ranges.
                var deviceConfiguration = new DeviceConfiguration(blacklightPortNumber, deviceName, location, dualDomainChannels, dualDomainChannels2, hasSrc);
                Console.WriteLine("Preparing to write {0} to the global configuration.", deviceConfiguration);
                // Success or failure comes only from the boolean returned by
                // UpdateDeviceConfiguration.
                Console.WriteLine(globalConfiguration.UpdateDeviceConfiguration(deviceConfiguration) ? "Updated global configuration." : "Failed to write device configuration to the global configuration.");
            });
        }
    }
}
