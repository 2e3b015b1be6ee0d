/*
 * Represents one AES input pair, where one settings object covers two wired channels. Its only
 * editable control is an SRC toggle, alongside a lock indicator that has no edit handler. Build
 * pairs each initial settings entry with two consecutive route name entries. The constructor wraps
 * these in two AesInputViewModel channels, exposed as First and Second. SrcEnabled edits go out as
 * a settings object with only that property assigned. Incoming settings update LockStatus and
 * SrcEnabled only where their field flags are set.
 */
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    public sealed class AesInputPairViewModel : DeviceIOViewModel<AesInputPairSettings>, IHasPairedIO
    {
        internal AesInputPairViewModel(
            int index,
            AesInputPairSettings initialSettings,
            RouteNamesAssignerControlViewModel route1,
            RouteNamesAssignerControlViewModel route2)
            : base(index)
        {
            // Creates the two channel view models from the supplied route names before the pair's
            // own controls are built.
            SetupWires(route1, route2);
            // LockStatus gets no RequestSetValue, so unlike SrcEnabled it only shows what arrives
            // through ProcessSettingsFromServer.
            AddChildren(SrcEnabled = new BoolViewModel
                                         {
                                             RequestSetValue = DisplaySrcEnabled,
                                             Legend = "SRC In",
                                             LongLegend = "SRC In"
                                         },
                        LockStatus = new BoolViewModel
                                         {
                                             Legend = "Lock",
                                             LongLegend = "Lock status"
                                         });
            // Must follow AddChildren, because ProcessSettingsFromServer writes to LockStatus and SrcEnabled.
            ProcessSettingsFromServer(initialSettings);
        }

        public BoolViewModel LockStatus { get; private set; }

        public BoolViewModel SrcEnabled { get; private set; }

        public IIo First { get; private set; }

        public IIo Second { get; private set; }

        void SetupWires(RouteNamesAssignerControlViewModel route1, RouteNamesAssignerControlViewModel route2)
        {
            // Channel numbers are one-based, two per pair: pair index 0 gives channels 1 and 2,
            // and index 2 gives channels 5 and 6.
            int channelNumber = Index * 2 + 1;
            First = new AesInputViewModel(channelNumber) { RouteNames = route1 };
            Second = new AesInputViewModel(channelNumber + 1) { RouteNames = route2 };
        }

        void DisplaySrcEnabled(bool value)
        {
            RequestChangeSettings(new AesInputPairSettings {SrcEnabled = value});
        }

        /// <summary>
        /// Clears the child and channel references when disposing explicitly; the finally block
        /// makes base disposal run even if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    LockStatus = null;
                    SrcEnabled = null;
                    First = null;
                    Second = null;
                }
            }
            finally { base.Dispose(disposing); }
        }

        internal override bool ProcessSettingsFromServer(AesInputPairSettings value)
        {
            // Settings that the base check rejects return false before any control is touched.
            if (!base.ProcessSettingsFromServer(value)) { return false; }
            // A message that leaves a flag unset keeps that control's current display, so partial
            // updates are safe to apply.
            if (value.FieldsSet.HasFlag(AesInputPairSettings.Fields.LockStatus))
            {
                LockStatus.Display(value.LockStatus);
            }
            if (value.FieldsSet.HasFlag(AesInputPairSettings.Fields.SrcEnabled))
            {
                SrcEnabled.Display(value.SrcEnabled);
            }
            return true;
        }

        public override string ToString()
        {
            // First and Second are formatted through their own ToString. SrcEnabled is set to null
            // on disposal, so this call only works before Dispose.
            return string.Format("AES input pair VM [{0}/{1}] [SRC in: {2}]", First, Second, SrcEnabled.Value);
        }

        public static AesInputPairViewModel[] Build(RangeSpecification rangeSpecification)
        {
            return
                rangeSpecification
                    .InitialSettings
                    .Select(
                        (is1, index) =>
                            {
                                // This is a zero-based route index, unlike the one-based channel
                                // number in SetupWires. Route names are laid out two per pair, so
                                // pair index 1 takes entries 2 and 3. RouteNames must therefore
                                // hold at least twice as many entries as InitialSettings.
                                int channelNumber = index * 2;
                                RouteNamesAssignerControlViewModel route1 =
                                    rangeSpecification.RouteNames[channelNumber];
                                RouteNamesAssignerControlViewModel route2 =
                                    rangeSpecification.RouteNames[channelNumber + 1];
                                return new AesInputPairViewModel(index, is1, route1, route2);
                            })
                    .ToArray();
        }
    }
}
