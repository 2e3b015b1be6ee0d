/*
 * Exported as a shared IMadiPortDriversAssigner, this assigner passes each primary port driver to
 * every IControlsMadiPorts component in Components, one port at a time, so all components handle a
 * port before the next port starts.
 */
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.UtilsLib.Platform.Composition;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace BulkIO.GenericControl
{
    [Export(typeof(IMadiPortDriversAssigner))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class MadiPortControlsAssigner : InitComponentImporter<IControlsMadiPorts>, IMadiPortDriversAssigner
    {
        void IMadiPortDriversAssigner.Assign(IEnumerable<MainDspCorePrimaryMadiPortDriver> portDrivers)
        {
            foreach (var pair in portDrivers)
            {
                foreach (var process in Components)
                {
                    process.ProcessPort(pair);
                }
            }
        }
    }
}
