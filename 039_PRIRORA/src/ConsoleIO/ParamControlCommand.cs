/*
 * Implements the PARAMControl console command, which lists the parameter controllers and monitors
 * registered against routing destinations. The constructor builds the command and binds
 * DisplayParameterControl as its handler. The handler pairs each registry key's string with its
 * provider and narrows the pairs by route-point text, an optional regularity and an optional
 * regular. It then prints either one slave's mappings per record or every slave key, with mappings
 * only when verbose. Any error is printed as a message instead of propagating.
 */
#region Using Directives

using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using System;
using System.Linq;
using Interp = PRIRORA.CmdInterp.Interp;

#endregion

namespace ConsoleIO
{
    internal sealed class ParamControlCommand
    {
        #region Internal constructors

        internal ParamControlCommand()
        {
            // The argument names declared here must match the strings that DisplayParameterControl
            // reads back, such as "routePoint", "regular" and "slaveIndex".
            Cmd = new Cmd("PARAMControl", "Display parameter controllers/monitors associated with routing points."
                , DisplayParameterControl
                , new MandatoryArgument("routePoint", "Routing source or destination name (e.g. 'Input A')."
                )
                , new OptionalArgument("regularity", "Regularity of the parent of the route point."
                )
                , new OptionalArgument("regular", "Regular of the parent of the route point (must be supplied if regularity was).")
                , new SwitchArgument('v', "verbose", "Display verbose output (ignored if -s is specified).")
                , new SwitchValueArgument('s', "slaveIndex", "Index of a formatted slave."));
        }

        #endregion

        #region Public properties

        public CmdBase Cmd
        {
            get => cmd;
            private set => cmd = value;
        }

        #endregion

        #region Private methods

        private void DisplayParameterControl(UserArgumentValues argumentValues)
        {
            try
            {
                argumentValues.GetValueForArgument("routePoint", out string routePoint);
                // The query is lazy, so the Where clauses added below chain onto it and the
                // registry is only read when ToArray runs inside the try block. Matching is an
                // ordinal, case-sensitive substring test on the key's ToString, so "Input" keeps
                // both "Input A" and "Input B".
                var destsAndPcs =
                    DspAudioParameterControllersLookup.DspDestParameterControlRegistry.Records.Select(
                        record => new MethodStream<string, IProvidesParameterControl>(record.Key.ToString(), record.Value)).Where(
                            destsAndPc => destsAndPc.DestString.Contains(routePoint));
                // Applied only when the argument parses as an AssignerRegularity, and the member's
                // name must appear anywhere in the destination string.
                if (argumentValues.GetEnumValueForArgument("regularity",
                                                           out AssignerRegularity
                                                               routingRegularity))
                {
                    string regularityString = routingRegularity.ToString();
                    destsAndPcs = destsAndPcs.Where(destsAndPc => destsAndPc.DestString.Contains(regularityString));
                }

                // This filter is independent of the regularity filter and runs only when the
                // argument parses as an int. For regular 3 the pattern is "3 " with length 2. For
                // "Bus 3 Left" the first space is at index 3, the two characters from index 4 are
                // "3 ", and the record is kept. "Bus 13 Left" yields "13" and is dropped, and the
                // trailing space stops 3 from matching 30.
                if (argumentValues.GetInt32ValueForArgument("regular",
                                                            out int routingRegular))
                {
                    string regularString =
                        string.Format("{0} ", routingRegular);
                    int regularLength =
                        regularString.Length;
                    Func<string, string> getRegularPart = destString =>
                    {
                        var index = destString.IndexOf(' ');
                        if (index == -1) return string.Empty;

                        // A string with no space, or too short to hold regularLength characters
                        // after its first space, gives an empty part that never contains the
                        // pattern, so the record is dropped. The length check also keeps Substring
                        // in range.
                        return destString.Length <= index + regularLength ? string.Empty : destString.Substring(index + 1, regularLength);
                    };
                    destsAndPcs = destsAndPcs.Where(destsAndPc => getRegularPart(destsAndPc.DestString).Contains(regularString));
                }

                // Materialised once so the count and the output loop do not rerun the filters.
                var destsAndPcArray = destsAndPcs.ToArray();

                if (destsAndPcArray.Length == 0) Console.WriteLine("Found no records.");
                else
                {
                    Console.WriteLine("Found {0} record(s):\n",
                                      destsAndPcArray.Length);
                    // Shared by both output modes; a mapping whose Parameter is null prints "no
                    // parameter" instead of throwing.
                    Action<IMapsToParameter> writeMethod = controllerAndMonitor =>
                    {
                        Parameter parameter = controllerAndMonitor.Parameter;
                        string parameterString = parameter == null ? "no parameter" : parameter.ToString();
                        Console.WriteLine("\t{0} [{1}]", controllerAndMonitor.MappingKey, parameterString);
                    };
                    // When a slave index is given, the verbose switch is never read.
                    if (argumentValues.GetInt32ValueForArgument("slaveIndex",
                                                                out int index))
                        foreach (var destsAndPc in destsAndPcArray)
                        {
                            Console.WriteLine("{0}: {1}",
                                              destsAndPc.DestString,
                                              destsAndPc.ParameterControlProvider);
                            var controllersAndMonitors =
                                destsAndPc.ParameterControlProvider.GetControllersAndMonitors(index);
                            // A null result means this provider has no such slave, and the loop
                            // continues with the next record.
                            if (controllersAndMonitors == null) Console.WriteLine(" No slave {0} for {1}", index, destsAndPc.DestString);
                            else
                            {
                                Console.WriteLine(" Slave {0}:", index);
                                foreach (var controllerAndMonitor in controllersAndMonitors)
                                    writeMethod(controllerAndMonitor);
                            }
                        } else
                    {
                        var verboseOutput = argumentValues.ArgumentIsPresent("verbose");
                        foreach (var destsAndPc in destsAndPcArray)
                        {
                            Console.WriteLine("{0}: {1}",
                                              destsAndPc.DestString,
                                              destsAndPc.ParameterControlProvider);
                            foreach (var kvp in destsAndPc.ParameterControlProvider.AllControllersAndMonitors)
                            {
                                Console.WriteLine(" Slave {0}:", kvp.Key);
                                if (verboseOutput)
                                    foreach (var controllerAndMonitor in kvp.Value)
                                        writeMethod(controllerAndMonitor);
                            }
                        }
                    }
                }

                Console.WriteLine();
            }
            catch (Exception ex)
            {
                // Any exception, including one raised by the lazy registry query, ends the command
                // with only its message, and the trailing blank line is skipped.
                Console.WriteLine("Encountered an error querying parameter control: "
                                   + ex.Message);
            }
        }


        #endregion

        #region Private fields

        private CmdBase cmd;

        #endregion
    }
}
