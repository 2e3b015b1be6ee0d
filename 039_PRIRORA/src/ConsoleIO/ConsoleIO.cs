/*
 * Holds the console glue for the host. ClientList is exported for composition and keeps the local
 * host's audio sample rate in step with the console's sample-rate status. ProjectEditor returns
 * sub-hosts by ID: it uses a map built once at construction and otherwise creates a titled,
 * layered sub-host. OutlineSerializer passes MIDI controller lookups to the audio engine.
 * AddinHelper defines the PARAMControl command, which filters the parameter-control registry by
 * route-point text and optional regularity and regular values, then prints each match's
 * controllers and monitors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AudioEngineLib;
using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO;
using PRIRORA.ConsoleIO.Control;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.IO;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace ConsoleIO
{
    #region CLIENTGLUE

    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class ClientList : ServerBootstrapComponent
    {
        private readonly Host _host;

        private ClientList()
        {
            // The host is fetched once, so a later change of the local host provider is not
            // followed.
            _host = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost;
            ConsoleSampleRateStatus.Instance.SampleRateChanged += OnSampleRateChanged;
            // The initial push makes the host match the current rate without waiting for the first
            // change event.
            UpdateHostSampleRate();
        }

        private void UpdateHostSampleRate()
        {
            // A null rate is written as the default value of its type, not left unchanged.
            _host.AudioSampleRate = ConsoleSampleRateStatus.Instance.SampleRate.GetValueOrDefault();
        }

        private void OnSampleRateChanged(object sender, SampleRateEventArgs e)
        {
            UpdateHostSampleRate();
        }
    }
    #endregion

    #region EXTRALOAD

    internal sealed class ProjectEditor : DisposableObject
    {
        private Host _host;
        private Dictionary<SubHostID, SubHost> _hostSubHosts;

        public ProjectEditor(Host host)
        {
            _host = host;
            // The map is a snapshot taken at construction. Sub-hosts built by CreateNewSubHost are
            // not added to it, so each call for a missing ID builds a new instance.
            _hostSubHosts = _host.BuildMapOfConsoleSubHostsToIds();
        }

        public SubHost CheckPartition(SubHostID id)
        {
            return GetExistingSubHost(id) ?? CreateNewSubHost(id);
        }

        private SubHost GetExistingSubHost(SubHostID id)
        {
            // Returns null when the ID is absent, which makes CheckPartition fall through to
            // creation.
            return _hostSubHosts.TryGetValueOrDefault(id, null);
        }

        private SubHost CreateNewSubHost(SubHostID id)
        {
            ILabelsSubHost labeller =
                Singleton<SubHostLabellersRegistry>.Instance.GetLabeller(id);
            // A registered labeller's title wins; otherwise the ID supplies its own default title.
            string title = labeller != null
                ? labeller.Title
                : id.GetDefaultTitle();
            SubHost retVal = new SubHost(_host, (ushort)id, title);
            ((NetEntity)retVal).Layers = id.GetLayers();
            return retVal;
        }

        #region Spadework for IDisposable...

        protected override void Dispose(bool disposing)
        {
            // References are dropped only on explicit disposal, and the finally block runs base
            // disposal even if clearing fails.
            try
            {
                if (disposing)
                {
                    _hostSubHosts = null;
                    _host = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }

    #endregion

    #region XREF

    internal sealed class OutlineSerializer : IHasMidiControllers
    {
        /// <summary>
        /// Explicit implementation, so this is reachable only through IHasMidiControllers; the
        /// index is passed to the audio engine unchanged.
        /// </summary>
        MidiController IHasMidiControllers.GetMidiController(int index)
        {
            return AudioEngine.Instance.GetMidiController(index);
        }
    }

    internal sealed class AddinHelper
    {
        internal AddinHelper()
        {
            // Arguments: the mandatory route-point text, an optional regularity and regular pair,
            // a verbose switch, and a slave-index switch that takes a value and overrides verbose.
            Cmd = new Cmd(
                "PARAMControl",
                "Display parameter controllers/monitors associated with routing points.",
                ExecuteParamControl,
                new MandatoryArgument(
                    "routePoint",
                    "Routing source or destination name (e.g. 'Input A')."),
                new OptionalArgument(
                    "regularity",
                    "Regularity of the parent of the route point."),
                new OptionalArgument(
                    "regular",
                    "Regular of the parent of the route point (must be supplied if regularity was)."),
                new SwitchArgument(
                    'v',
                    "verbose",
                    "Display verbose output (ignored if -s is specified)."),
                new SwitchValueArgument(
                    's',
                    "slaveIndex",
                    "Index of a formatted slave."));
        }

        public CmdBase Cmd { get; private set; }

        private void ExecuteParamControl(UserArgumentValues args)
        {
            try
            {
                string name;
                args.GetValueForArgument("routePoint", out name);
                // The query is deferred and runs once at ToArray. Each registry key is turned into
                // text, and a record is kept only if that text contains the route-point argument
                // as a substring.
                var results = DspAudioParameterControllersLookup.DspDestParameterControlRegistry.Records
                    .Select(item => new BitmapToken<string, IProvidesParameterControl>(
                        item.Key.ToString(),
                        item.Value))
                    .Where(item => item.DestString.Contains(name));

                AssignerRegularity regularity;
                if (args.GetEnumValueForArgument("regularity", out regularity))
                {
                    string key = regularity.ToString();
                    // Filters compose, so a record must also contain the regularity enum's name.
                    results = results.Where(item => item.DestString.Contains(key));
                }

                int regula;
                if (args.GetInt32ValueForArgument("regular", out regula))
                {
                    // For regula 3 the pattern is "3 " and offset is 2. For "Input 3 A" the first
                    // space is at 5 and 9 > 7, so Substring(6, 2) gives "3 " and the record
                    // matches. "Input 13 A" gives "13" and does not match. "Input 3" is too short,
                    // so it yields an empty string and is dropped. Only the text after the first
                    // space is checked.
                    string patternCheck = $"{regula} ";
                    int offset = patternCheck.Length;
                    Func<string, string> parse = s =>
                    {
                        int space = s.IndexOf(' ');
                        if (space == -1)
                            return string.Empty;
                        return s.Length > space + offset
                            ? s.Substring(space + 1, offset)
                            : string.Empty;
                    };
                    results = results.Where(item => parse(item.DestString).Contains(patternCheck));
                }

                // Materialising here means registry access and filtering happen inside the try, so
                // their exceptions reach the catch.
                var resultsArray = results.ToArray();
                if (resultsArray.Length == 0)
                {
                    Console.WriteLine("Found no records.");
                }
                else
                {
                    Console.WriteLine("Found {0} record(s):\n", resultsArray.Length);

                    Action<IMapsToParameter> displayMap = map =>
                    {
                        Parameter parameter = map.Parameter;
                        // Casting to object forces a reference null check that bypasses any
                        // overloaded == on Parameter.
                        string param = (object)parameter == null ? "no parameter" : parameter.ToString();
                        Console.WriteLine("\t{0} [{1}]", map.MappingKey, param);
                    };

                    int index;
                    // When a slave index is given, only that slave's maps are shown and verbose is
                    // ignored.
                    if (args.GetInt32ValueForArgument("slaveIndex", out index))
                    {
                        foreach (var item in resultsArray)
                        {
                            Console.WriteLine("{0}: {1}", item.DestString, item.ParameterControlProvider);
                            var maps = item.ParameterControlProvider.GetControllersAndMonitors(index);
                            // Null means the provider has no slave with this index; the loop moves
                            // on to the next record.
                            if (maps == null)
                            {
                                Console.WriteLine(" No slave {0} for {1}", index, item.DestString);
                                continue;
                            }

                            Console.WriteLine(" Slave {0}:", index);
                            foreach (var map in maps)
                                displayMap(map);
                        }
                    }
                    else
                    {
                        bool verbose = args.ArgumentIsPresent("verbose");

                        foreach (var item in resultsArray)
                        {
                            Console.WriteLine("{0}: {1}", item.DestString, item.ParameterControlProvider);

                            // Slave keys are always listed, and their maps are printed only in
                            // verbose mode.
                            foreach (var pair in item.ParameterControlProvider.AllControllersAndMonitors)
                            {
                                Console.WriteLine(" Slave {0}:", pair.Key);
                                if (verbose)
                                    foreach (var map in pair.Value)
                                        displayMap(map);
                            }
                        }
                    }
                }

                Console.WriteLine();
            }
            catch (Exception e)
            {
                // Any failure becomes one console line and the command does not rethrow.
                Console.WriteLine("Encountered an error querying parameter control: " + e.Message);
            }
        }
    }

    #endregion
}
