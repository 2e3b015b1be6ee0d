/*
 * Extension methods that copy fields from a device driver, its parameters and its IO collections
 * into the transport info types returned by the query service; each treats a null driver as a null
 * result.
 */
namespace PRIRORA.DraneNo.IODevice.Service
{
    using System.Linq;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Parameter;
    using IONet;
    using Remote;

    public static class ServiceExtensions
    {
        /// <summary>
        /// IndexOnHost is cast to int for the transport type.
        /// </summary>
        public static DanteDeviceInfo BuildDanteDeviceInfo(this DeviceDriverBase deviceDriver)
        {
            if (deviceDriver == null)
                return null;

            return new DanteDeviceInfo(deviceDriver.DeviceId, deviceDriver.Name, deviceDriver.Classification.Name, (int) deviceDriver.IndexOnHost, deviceDriver.IsOnline);
        }

        public static DanteParameterInfo[] BuildDanteParameterCollectionForDevice(this DeviceDriverBase deviceDriver)
        {
            if (deviceDriver == null)
                return null;

            // Each parameter's key is the name of its first mapped object's mapping key.
            return deviceDriver.Parameters.Select(parameter =>
                new DanteParameterInfo(parameter.NetParameter.MappedObjects.First().MappingKey.Name,
                parameter.Name, parameter.IsEnabled, parameter.IsReadOnly, parameter.NetParameter.DisplayAs))
                .ToArray();
        }

        public static DanteIoInfo[] BuildDanteIoCollectionForDevice(this DeviceDriverBase deviceDriver)
        {
            if (deviceDriver == null)
                return null;

            // One entry per IO collection, carrying its name and its input and output counts.
            return deviceDriver.DeviceIOCollections.Select(collection => new DanteIoInfo(collection.Name, collection.Inputs.Count(), collection.Outputs.Count())).ToArray();
        }

        public static DanteParameterInfo[] BuildParametersForDeviceIo(this DeviceDriverBase deviceDriver, string ioName, bool ioIsInput, uint ioNumber)
        {
            // Takes the first collection whose name matches ioName with an ordinal, case-sensitive
            // comparison.
            var deviceIOCollection = deviceDriver?.DeviceIOCollections.FirstOrDefault(delegate (DeviceIOCollection collection)
            {
                var name = collection.Name;
                string text = ioName;
                return name.Equals(text);
            });
            if (deviceIOCollection == null)
            {
                return null;
            }
            // ioNumber selects a channel from the inputs or outputs depending on ioIsInput.
            var list = ioIsInput ? deviceIOCollection.Inputs.ToList() : deviceIOCollection.Outputs.ToList();
            // ioNumber is 1-based: with 4 outputs, ioNumber 4 reads list[3] and ioNumber 5 returns
            // an empty array.
            if ((long)list.Count() < (long)((ulong)ioNumber))
            {
                return new DanteParameterInfo[0];
            }
            return list[(int)ioNumber - 1].DeviceParameters.Select(parameter => new DanteParameterInfo(parameter.NetParameter.MappedObjects.First().MappingKey.Name, parameter.Name, parameter.IsEnabled, parameter.IsReadOnly, parameter.NetParameter.DisplayAs)).ToArray();
        }
    }
}
