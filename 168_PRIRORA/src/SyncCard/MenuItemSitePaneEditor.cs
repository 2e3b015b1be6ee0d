/*
 * Holds the card core's firmware version as a ushort and pushes it to registered displays each
 * time it is set, through a nested AssignerFunction subclass. The setter stores the value and
 * calls QuoteSolution with a major of 0 and the fixed status "Up to date", so the major text is
 * always empty on this path. QuoteSolution turns zero numbers into empty strings, picks a device
 * label from the broadcast-family option, wraps one VersionData in VersionListValueEventArgs and
 * sends it. Input is empty, so values coming back from displays are ignored.
 */
using System.Globalization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SyncCard
{
    /// <summary>
    /// Holds the card core firmware version and publishes it
    /// through an assigner to the registered displays
    /// </summary>

    internal class MenuItemSitePaneEditor
    {
        private ushort valuesDisposed;
        private readonly DeviceInvokerPaneEditor currentPath;

        // Constructor
        public MenuItemSitePaneEditor()
        {
            currentPath = new DeviceInvokerPaneEditor(); //Displays version info
        }

        public ushort ConnectDevice
        {
            get
            {
                return valuesDisposed;
            }
            set
            {
                valuesDisposed = value;
                currentPath.QuoteSolution(valuesDisposed, 0, @"Up to date", false);
            }
        }

        private sealed class DeviceInvokerPaneEditor : AssignerFunction
        {
            public DeviceInvokerPaneEditor()
                : base("SyncCardCoreFirmwareVersionData", AssignerRegularity.Ushort, viewIncoming: 0, caption: 0, DisplayAs.FwVersion, lastEvent: null,
                            input: InputValidity.Optional, output: OutputValidity.NotRequired, DisplayUnits.Frames, LedColourType.Green, transactions: true)
            {
            }

            public void QuoteSolution(ushort valuesDisposed, ushort currentPath, string currentWindow, bool parentNames)
            {
                // Stick the string into the generic info event arg and send it to who is registered to receive it
                string versionN = valuesDisposed == 0 ? string.Empty : valuesDisposed.ToString(CultureInfo.InvariantCulture);
                string major = currentPath == 0 ? string.Empty : currentPath.ToString(CultureInfo.InvariantCulture);

                // The label is recomputed on every send, so a change to the option takes effect at
                // the next version update.
                string deviceType = Options.Options.IsBroadcastFamily ? "TCM1 Core" : "Sync Card Core";

                var value = new VersionListValueEventArgs(
                new[] { new VersionData(deviceType, versionN, major, currentWindow, parentNames, "Update") }
                );

                SendToDisplays(value);
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }
    }
}
