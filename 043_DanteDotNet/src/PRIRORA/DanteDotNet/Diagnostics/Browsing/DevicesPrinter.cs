/*
 * Prints a table of browsed Dante devices to the console. A single static Tabulator is built with
 * two column sets. PrintDevices prints a device count and then passes the devices and the caller's
 * verbose flag to Tabulate. An empty array produces only a message.
 */
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Diagnostics.Browsing
{
    public static class DevicesPrinter
    {
        /// <summary>
        /// The table is built once and shared by every call. Its column lambdas read each device
        /// when Tabulate runs, so the values show the device state at print time.
        /// </summary>
        static readonly Tabulator<DanteFacade.Browsing.Device> DeviceTable = new Tabulator<DanteFacade.Browsing.Device>(
            new[] {
                new ColumnDefinition<DanteFacade.Browsing.Device>("name", (device => device.Name)),
                new ColumnDefinition<DanteFacade.Browsing.Device>("man", (device => device.ManufacturerIdCharsAsString)),
                new ColumnDefinition<DanteFacade.Browsing.Device>("discovery time", (device => device.InitialDiscoveryTime)) },
            new[] {
                new ColumnDefinition<DanteFacade.Browsing.Device>("default name", (device => device.DefaultName)),
                new ColumnDefinition<DanteFacade.Browsing.Device>("instance id", (device => device.DanteInstanceId)),
                new ColumnDefinition<DanteFacade.Browsing.Device>("model id", (device => device.ModelId)),
                new ColumnDefinition<DanteFacade.Browsing.Device>("conmon id", (device => device.ConMonVendorId)),
                new ColumnDefinition<DanteFacade.Browsing.Device>("router", (device => {
                    // The cell is empty when no router info is known. Otherwise the info and
                    // version are joined; for example, info "R" with version 4 gives "R v4".
                    string routerInfo = device.RouterInfo;
                    if (string.IsNullOrEmpty(routerInfo)) {
                        return string.Empty;
                    }

                    return $"{routerInfo} v{device.RouterVersion}";
                    })),
                new ColumnDefinition<DanteFacade.Browsing.Device>("refresh", (device => device.LastRefreshTime.ToLongTimeString())),
                new ColumnDefinition<DanteFacade.Browsing.Device>("lost", (device => device.LostContact.ToYNString())),
                new ColumnDefinition<DanteFacade.Browsing.Device>("invalid", (device => device.IsInvalidated.ToYNString())) }
         );

        public static void PrintDevices(DanteFacade.Browsing.Device[] devicesArray, bool verbose)
        {
            int count = devicesArray.Length;

            // With no devices only the message is printed, and the table is skipped.
            if (count == 0)
            {
                System.Console.WriteLine("No devices.");
                return;
            }

            System.Console.WriteLine("Number of devices: " + count);
            System.Console.WriteLine(DeviceTable.Tabulate(devicesArray, verbose));
        }
    }
}
