/*
 * Exported as a shared IMadiPortDriversAssigner, this assigner hands each device slot of every
 * port driver to each component in Components. Ports form the outer loop, slot indexes 0 and 1 the
 * middle loop and components the inner loop, so every component sees slot 0 of a port before any
 * component sees slot 1.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib.Platform.Composition;

namespace BulkIO.GenericControl
{
    [Export(typeof(IMadiPortDriversAssigner))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class IndexedDeviceControlsAssigner : InitComponentImporter<IControlsIndexedDevice>, IMadiPortDriversAssigner
    {
        private const int DevicesPerPort = 2;

        void IMadiPortDriversAssigner.Assign(IEnumerable<MainDspCorePrimaryMadiPortDriver> portDriversPair)
        {
            foreach (var pair in portDriversPair)
            {
                // The cast throws if DevicesHost holds some other type.
                var hostedDevices = ((DevicesHost)pair.DevicesHost).HostedDevices;

                for (int i = 0; i < DevicesPerPort; i++)
                {
                    foreach (var assigner in Components)
                    {
                        assigner.ProcessDeviceIndexOnPort(pair, hostedDevices, i);
                    }
                }
            }
        }
    }
}
