/*
 * Lets one component act on a whole sequence of primary port drivers.
 */
using System.Collections.Generic;
using PRIRORA.BulkIO;

namespace BulkIO.GenericControl
{
    internal interface IMadiPortDriversAssigner
    {
        void Assign(IEnumerable<MainDspCorePrimaryMadiPortDriver> portDrivers);
    }
}
