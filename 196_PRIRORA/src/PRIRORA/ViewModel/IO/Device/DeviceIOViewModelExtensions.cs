/*
 * Hands each settings object to the IO view model at the same position, as an update from the
 * server.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.IO.Device;

public static class DeviceIOViewModelExtensions
{
    public static void ProcessSettings<TSettings>(this IEnumerable<DeviceIOViewModel<TSettings>> ioRange, IEnumerable<TSettings> settings) where TSettings : class, IDeepCloneable, new()
    {
        // Zip stops at the shorter sequence, so surplus settings or view models are skipped.
        foreach (var i in settings.Zip(ioRange, (s, io) => new { s, io }))
        {
            i.io.ProcessSettingsFromServer(i.s);
        }
    }
}
