/*
 * Maps a driver's parameters to their net parameters, collected into a read-only distinct
 * collection.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
    static partial class DeviceDriverExtensions
    {
        public static ReadOnlyDistinctCollection<Parameter> ExtractNetParameters(this DeviceDriverBase driver) {
            // A null driver fails the assertion before Parameters is read.
            PriroraAssert.Assert(driver != null);
            return new ReadOnlyDistinctCollection<Parameter>(driver.Parameters.Select(parameter => parameter.NetParameter));
        }
    }
}
