/*
 * Declares callback contracts for configuring imported controllers over primary MADI port drivers,
 * for processing one port, and for processing one device index in a port's device collection.
 */
using System.Collections.Generic;

namespace PRIRORA.BulkIO.GenericControl
{
    public interface IConfiguresImportedControllers
    {
        void ConfigureImportedControllers(IEnumerable<MainDspCorePrimaryMadiPortDriver> ports);
    }

    public interface IControlsMadiPorts
    {
        void ProcessPort(MainDspCorePrimaryMadiPortDriver primaryMadiPortDriver);
    }
    public interface IControlsIndexedDevice
    {
        void ProcessDeviceIndexOnPort(PrimaryMadiPortDriver primaryMadiPortDriver, IODevice.DeviceCollection deviceCollection, int deviceIndex);
    }
}
