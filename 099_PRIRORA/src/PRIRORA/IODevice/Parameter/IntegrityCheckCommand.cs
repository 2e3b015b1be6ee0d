/*
 * Registers an INTEGRITY console command that prints each selected device parameter next to the
 * result of its CheckDataIntegrity call. Execute narrows the selection step by step, stopping at
 * the first argument that is absent. With no IO name it takes every input and output of every
 * collection; after that it narrows to a collection, an IO style, an IO number and finally one
 * parameter name. Display aligns the results into a column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
    public class IntegrityCheckCommand
    {
        private readonly IHasDeviceIO ioDeviceHost;

        public IntegrityCheckCommand(IHasDeviceIO deviceIOHost, CmdLevel cmdLevel)
        {
            // The handler CheckNow is bound to this instance, so every invocation checks this
            // host.
            ioDeviceHost = deviceIOHost;
            cmdLevel.AddCmd(new Cmd(
                "INTEGRITY",
                string.Format("Checks the integrity of device parameter values in {0}.", deviceIOHost),
                CheckNow,
                StandardArguments.ToArray()));
        }

        public static IEnumerable<Argument> StandardArguments
        {
            // Every argument is optional; the iterator yields them lazily and the constructor
            // materialises them with ToArray.
            get
            {
                yield return CommandArgument.DeviceIoName.BuildOptionalArgument();
                yield return CommandArgument.IoStyle.BuildOptionalArgument();
                yield return CommandArgument.IoNumber.BuildOptionalArgument();
                yield return CommandArgument.ParamName.BuildOptionalArgument();
            }
        }

        private void CheckNow(UserArgumentValues args)
        {
            try
            {
                // Any exception thrown while selecting or checking parameters is printed rather
                // than propagated.
                Execute(args, ioDeviceHost);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error getting/setting device parameter values: {0}", e.Message);
            }
        }

        public static void Execute(UserArgumentValues args, IHasDeviceIO deviceIOHost)
        {
            string ioName;
            if (!args.GetValueForArgument(CommandArgument.DeviceIoName.NameString(), out ioName))
            {
                // Null entries among a collection's inputs and outputs are dropped here before
                // their parameters are read.
                Display(deviceIOHost.DeviceIOCollections.
                    SelectMany(collection => Enumerables.Flatten(new IEnumerable<DeviceIO>[] { collection.Inputs, collection.Outputs })).
                    WhereNotNull().
                    SelectMany(deviceIO => deviceIO.DeviceParameters).
                    ToArray());
                return;
            }
            DeviceIOCollection deviceIOCollection = deviceIOHost.GetDeviceIOCollection(ioName);
            if (deviceIOCollection == null)
            {
                Console.WriteLine("Failed to find \"{0}\" in \"{1}\"", ioName, deviceIOHost);
                return;
            }
            DeviceIOCollection.IoSlotId ioStyle;
            // Without a style, all inputs and outputs of the named collection are checked.
            if (!args.GetEnumValueForArgument(CommandArgument.IoStyle.NameString(), out ioStyle))
            {
                Display(new IEnumerable<DeviceIO>[]
                {
                    deviceIOCollection.Inputs, deviceIOCollection.Outputs
                }.SelectMany(deviceIOs => deviceIOs.SelectMany(deviceIO => deviceIO.DeviceParameters)).ToArray());
                return;
            }
            // A null array from DeleteImage is reported as a failed lookup; otherwise its IOs are
            // all checked when no number follows.
            DeviceIO[] deviceIos = deviceIOCollection.DeleteImage(ioStyle);
            if (deviceIos == null)
            {
                Console.WriteLine("Failed to find \"{0}\" {1} in \"{2}\"", ioName, ioStyle, deviceIOHost);
                return;
            }
            int ioNumber;
            if (!args.GetInt32ValueForArgument(CommandArgument.IoNumber.NameString(), out ioNumber))
            {
                Display(deviceIos.SelectMany(deviceIO => deviceIO.DeviceParameters).ToArray());
                return;
            }
            // The single IO is looked up again through the host by name, style and number rather
            // than indexed in the array above.
            DeviceIO deviceIO = deviceIOHost.UncheckDockingPane(ioName, ioStyle, ioNumber);
            if (deviceIO == null)
            {
                Console.WriteLine("Failed to find \"{0}\" {1} {2} in \"{3}\"", ioName, ioStyle, ioNumber, deviceIOHost);
                return;
            }
            string parameterName;
            // The parameter name is only consulted once name, style and number are all given; an
            // IO with no parameters gets an explicit message instead of empty output.
            if (!args.GetValueForArgument(CommandArgument.ParamName.NameString(), out parameterName))
            {
                DeviceParameter[] deviceParameters = deviceIO.DeviceParameters.ToArray();
                if (deviceParameters.Length == 0)
                {
                    Console.WriteLine("No parameters associated with \"{0}\"", deviceIO);
                    return;
                }
                Display(deviceParameters);
                return;
            }
            // Unlike PARAM's substring filter, this match is exact and case-sensitive, and only
            // the first matching parameter is checked.
            DeviceParameter deviceParameter = deviceIO.DeviceParameters.FirstOrDefault(parameter => parameter.Name.Equals(parameterName));
            if (deviceParameter == null)
            {
                Console.WriteLine("Failed to find \"{0}\" in \"{1}\"", parameterName, deviceIO);
                return;
            }
            Display(deviceParameter);
        }

        public static void Display(params DeviceParameter[] deviceParameters)
        {
            // Each parameter's text and integrity result are computed once, before any output, so
            // the column width can be derived from the full set; an empty selection prints
            // nothing.
            var array =
                deviceParameters.Select(parameter => new { asString = parameter.ToString(), integrity = parameter.CheckDataIntegrity() }).ToArray();
            if (array.Length == 0)
            {
                return;
            }
            // The padded width is the longest text length plus one: with texts of 5 and 8
            // characters it is 9, so the shorter gets 4 spaces and the longer 1 before ": ".
            int num = array.Select(entry => entry.asString).OrderBy(text => text.Length).Last().Length + 1;
            foreach (var entry in array)
            {
                Console.Write(entry.asString);
                Console.Write(new string(' ', num - entry.asString.Length));
                Console.Write(": ");
                Console.WriteLine(entry.integrity);
            }
        }
    }
}
