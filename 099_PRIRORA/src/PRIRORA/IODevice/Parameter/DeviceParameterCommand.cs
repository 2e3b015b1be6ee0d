/*
 * Registers a PARAM console command that lists or assigns device parameter values on one host.
 * Execute first gathers parameters, either for a named device IO through GetParametersForDeviceIO
 * or for the whole host through GetAllParameters, then narrows them by a case-insensitive name
 * substring. If a value is supplied, it is assigned to every remaining parameter and each outcome
 * is printed. Otherwise the parameters are printed as a table whose columns depend on the input or
 * readonly switches. ExecuteCommand wraps Execute so that any exception is reported on the console
 * instead of escaping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public class DeviceParameterCommand
    {
		private const string InputSwitchName = "input";
        private const string ReadOnlySwitchName = "readonly";

        private readonly IHasDeviceIO ioHost;

        public DeviceParameterCommand(IHasDeviceIO deviceIOHost, CmdLevel cmdLevel)
        {
            PriroraAssert.Assert(deviceIOHost != null, "deviceIOHost != null");
            PriroraAssert.Assert(cmdLevel != null, "cmdLevel != null");
            ioHost = deviceIOHost;
            // The command is bound to this instance's ExecuteCommand, so each invocation acts on
            // the host passed here.
            cmdLevel.AddCmd(new Cmd(
                "PARAM",
                string.Format("Gets/sets values of device parameters of {0}.", deviceIOHost),
                ExecuteCommand,
                StandardArguments.ToArray()));
        }

        /// <summary>
        /// Shared by all instances; each column pairs a header with a selector that runs per
        /// parameter when Tabulate is called.
        /// </summary>
        private static readonly Tabulator<DeviceParameter> defaultTabulator = new Tabulator<DeviceParameter>(
            new ColumnDefinition<DeviceParameter>[]
            {
                new ColumnDefinition<DeviceParameter>("host", parameter => parameter.Host),
                new ColumnDefinition<DeviceParameter>("name", parameter => parameter.Name),
                new ColumnDefinition<DeviceParameter>("value", parameter => parameter.Value),
                new ColumnDefinition<DeviceParameter>("enabled", parameter => parameter.IsEnabled.ToCheckMarkString()),
                new ColumnDefinition<DeviceParameter>("active", parameter => parameter.IsActive.ToCheckMarkString()),
                new ColumnDefinition<DeviceParameter>("read-only", parameter =>
                {
                    string readOnly = parameter.IsReadOnly.ToCheckMarkString();
                    // A locally read-only parameter gets " (local)" appended to its read-only
                    // mark.
                    if (parameter.IsLocallyReadOnly(false))
                    {
                        readOnly += " (local)";
                    }
                    return readOnly;
                }),
                new ColumnDefinition<DeviceParameter>("propagation", parameter => parameter.PropagationPolicy),
                new ColumnDefinition<DeviceParameter>("can set", parameter => parameter.CanSetValueInHost.ToCheckMarkString()),
                new ColumnDefinition<DeviceParameter>("colour", parameter => parameter.Colour)
            });

        private static readonly Tabulator<DeviceParameter> acceptedInputTabulator = new Tabulator<DeviceParameter>(
            new ColumnDefinition<DeviceParameter>[]
            {
                new ColumnDefinition<DeviceParameter>("name", parameter => parameter.Name),
                new ColumnDefinition<DeviceParameter>("accepted input", parameter => parameter.AcceptedValues)
            });

        /// <summary>
        /// Breaks read-only state into its parts: the overall flag, an on-host column ticked when
        /// CanSetValueInHost is false, the local flag and the tokens' debug text.
        /// </summary>
        private static readonly Tabulator<DeviceParameter> readOnlyTabulator = new Tabulator<DeviceParameter>(
            new ColumnDefinition<DeviceParameter>[]
            {
                new ColumnDefinition<DeviceParameter>("name", parameter => parameter.Name),
                new ColumnDefinition<DeviceParameter>("read-only", parameter => parameter.IsReadOnly.ToCheckMarkString()),
                new ColumnDefinition<DeviceParameter>("on-host", parameter => (!parameter.CanSetValueInHost).ToCheckMarkString()),
                new ColumnDefinition<DeviceParameter>("locally", parameter => parameter.IsLocallyReadOnly(false).ToCheckMarkString()),
                new ColumnDefinition<DeviceParameter>("tokens", parameter => parameter.ReadOnlyTokensDebugString)
            });

        public static IEnumerable<Argument> StandardArguments
        {
            get
            {
                // A new array is built on each read; switch letters d, s, n, p, i, v and r map to
                // the arguments that Execute looks up by name.
                return new Argument[]
                {
                    CommandArgument.DeviceIoName.BuildSwitchValueArgument('d'),
                    CommandArgument.IoStyle.BuildSwitchValueArgument('s'),
                    CommandArgument.IoNumber.BuildSwitchValueArgument('n'),
                    CommandArgument.ParamName.BuildSwitchValueArgument('p'),
                    new SwitchArgument('i', InputSwitchName, "Print the accepted input values."),
                    CommandArgument.Value.BuildSwitchValueArgument('v'),
                    new SwitchArgument('r', ReadOnlySwitchName, "Print in-depth ReadOnly state.")
                };
            }
        }

        private void ExecuteCommand(UserArgumentValues args)
        {
            // Catching every exception here keeps a failed lookup or assignment from propagating
            // into the command interpreter; only the message is printed.
            try
            {
                Execute(args, ioHost);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error getting/setting device parameter values: {0}", e.Message);
            }
        }

        public static void Execute(UserArgumentValues args, IHasDeviceIO deviceIOHost)
        {
            PriroraAssert.Assert(args != null);
            IEnumerable<DeviceParameter> parameters;
            string ioName;
            // Giving a device IO name restricts the search to that IO; a null result means the
            // helper already printed why, so Execute stops without further output.
            if (args.GetValueForArgument(CommandArgument.DeviceIoName.NameString(), out ioName))
            {
                parameters = GetParametersForDeviceIO(deviceIOHost, args, ioName);
            }
            else
            {
                parameters = GetAllParameters(deviceIOHost);
            }
            if (parameters == null)
            {
                return;
            }
            string parameterName;
            if (args.GetValueForArgument(CommandArgument.ParamName.NameString(), out parameterName))
            {
                // Filtering is case-insensitive substring matching: "-p gain" keeps both
                // "InputGain" and "GainTrim". The Where is deferred and runs when the parameters
                // are enumerated below.
                string lowerName = parameterName.ToLower();
                parameters = parameters.Where(parameter => parameter.Name.ToLower().Contains(lowerName));
            }
			string assignValue;
            // When a value is given, no table is printed; every parameter still in the sequence
            // receives the same string, so omitting the name filter assigns it to all of them.
            if (args.GetValueForArgument(CommandArgument.Value.NameString(), out assignValue))
            {
                foreach (DeviceParameter deviceParameter in parameters)
                {
                    // SetValue's boolean result only chooses between the success and failure
                    // message; a failure does not stop the remaining assignments.
                    Console.WriteLine(
                        deviceParameter.SetValue(assignValue)
                            ? "Set \"{0}\" to \"{1}\""
                            : "Failed to set \"{0}\" to \"{1}\"",
                        deviceParameter.Name,
                        assignValue);
                }
                return;
            }
            Tabulator<DeviceParameter> tabulator = defaultTabulator;
            if (args.ArgumentIsPresent(InputSwitchName))
            {
                tabulator = acceptedInputTabulator;
            }
            // Checked after the input switch, so when both are given the read-only table wins.
            if (args.ArgumentIsPresent(ReadOnlySwitchName))
            {
                tabulator = readOnlyTabulator;
            }
            Console.WriteLine(tabulator.Tabulate(parameters, false));
        }

        private static IEnumerable<DeviceParameter> GetAllParameters(IHasDeviceIO deviceIOHost)
        {
            // Driver-level parameters are included only when the host is a DeviceDriverBase; any
            // other host contributes just the parameters of its device IOs.
            DeviceDriverBase deviceDriverBase = deviceIOHost as DeviceDriverBase;
            return
                Enumerables.Flatten(new[]
                {
                    deviceDriverBase == null ? Enumerable.Empty<DeviceParameter>() : deviceDriverBase.Parameters,
                    deviceIOHost.SelectAllIO().SelectMany(deviceIO => deviceIO.DeviceParameters)
                });
        }

        /// <summary>
        /// The IO style is required whenever a name is given, but the IO number is optional. With a
        /// number, the parameters of one device IO are returned; without it, those of every IO
        /// matching the name and style. Returns null after printing a message if the style is
        /// missing or the lookup fails.
        /// </summary>
        private static IEnumerable<DeviceParameter> GetParametersForDeviceIO(IHasDeviceIO deviceIOHost, UserArgumentValues args, string ioName)
        {
            DeviceIOCollection.IoSlotId ioStyle;
            if (!args.GetEnumValueForArgument(CommandArgument.IoStyle.NameString(), out ioStyle))
            {
                Console.WriteLine("{0} must be supplied if {1} is specified.",
                    CommandArgument.IoStyle,
                    CommandArgument.DeviceIoName);
                return null;
            }
            int ioNumber;
            if (args.GetInt32ValueForArgument(CommandArgument.IoNumber.NameString(), out ioNumber))
            {
                DeviceIO deviceIO = deviceIOHost.UncheckDockingPane(ioName, ioStyle, ioNumber);
                if (deviceIO == null)
                {
                    Console.WriteLine("Failed to find \"{0}\" {1} {2} in \"{3}\"", ioName, ioStyle, ioNumber, deviceIOHost);
                    return null;
                }
                return deviceIO.DeviceParameters.ToArray();
            }
            IEnumerable<DeviceIO> deviceIOs = deviceIOHost.UncheckDockingPane(ioName, ioStyle);
            if (deviceIOs == null)
            {
                Console.WriteLine("Failed to find \"{0}\" {1} in \"{2}\"", ioName, ioStyle, deviceIOHost);
                return null;
            }
            return deviceIOs.SelectMany(deviceIO => deviceIO.DeviceParameters).ToArray();
        }
    }
}
