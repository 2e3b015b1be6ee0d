using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.AudioServer.Settings
{
    /// <summary>
    /// The layer and bank called on each channel bay, kept by the audio server for each panel that connects to it
    /// (reached through <c>Singleton&lt;LayerBankSettingManager&gt;</c>): a "LayerBankSetting" (AllTiles) per bay
    /// regular (Channel) and connection, as the graphics assigner (092's LayerBankSettingSwapper) looks it up: index the
    /// local connection (LocalClient), or 1000 above the remote connection (RemoteClient). A layer and bank sent to it
    /// is shown to every panel on it and kept in the console storage; none is called at first.
    /// </summary>
    public sealed class LayerBankSettingManager
    {
        public const string FunctionName = "LayerBankSetting";

        /// <summary>A remote connection's settings sit this far above the local ones.</summary>
        private const int RemoteConnectionIndexOffset = 1000;

        private LayerBankSettingManager()
        {
        }

        /// <summary>The server's "LayerBank Settings" step.</summary>
        public void Init()
        {
            foreach (int bayRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Channel))
            {
                foreach (int connection in AssignerRegularityHelper.AllRegulars(AssignerRegularity.LocalClient))
                {
                    new LayerBankSetting(bayRegular, connection);
                }
                foreach (int connection in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RemoteClient))
                {
                    new LayerBankSetting(bayRegular, RemoteConnectionIndexOffset + connection);
                }
            }
        }

        private sealed class LayerBankSetting : GenericFunctionLib.GenericFunction
        {
            public LayerBankSetting(int bayRegular, int index) : base(new LayerBankEventArgs())
            {
                SetFunctions(new LayerBankAssignerFunction(new FunctionId(FunctionName, AssignerRegularity.AllTiles, bayRegular, index), this),
                             new ConsoleStorageGenericStorage(this),
                             new NoGenericGrouping(this));
            }

            protected override void UpdateHardware()
            {
            }
        }

        /// <summary>Takes a layer and bank (<see cref="LayerBankEventArgs"/>) as the new value; other input is ignored.</summary>
        private sealed class LayerBankAssignerFunction : GenericAssignerFunction
        {
            private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(LayerBankAssignerFunction));

            public LayerBankAssignerFunction(FunctionId functionId, GenericFunctionLib.GenericFunction setting)
                : base(functionId, DisplayAs.Screen, new[] { "LyrB", "Layer Bank" }, setting)
            {
            }

            public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
            {
                var layerBank = linkedRawInputVal as LayerBankEventArgs;
                ignoreAction = layerBank == null;
                if (ignoreAction)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0} takes a layer and bank, not {1}", Id, linkedRawInputVal.GetType());
                    return currentUngroupedValue;
                }
                return new LayerBankEventArgs(layerBank.LayerId, layerBank.BankIndex);
            }
        }
    }
}
