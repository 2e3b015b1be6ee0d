/*
 * Sort keys for the Dante device list; the Description texts mirror the member names, and None
 * leaves the input order unchanged in GetSortedNodes.
 */
using System.ComponentModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public enum DanteDeviceSortParameter
    {
        [Description("None")]
        None = 0,
        [Description("Alphanumeric")]
		Alphanumeric = 1,
        [Description("DeviceType")]
		DeviceType = 2,
        [Description("IpAddress")]
        IpAddress = 3,
        [Description("Discovered")]
        Discovered = 4,
    }
}
