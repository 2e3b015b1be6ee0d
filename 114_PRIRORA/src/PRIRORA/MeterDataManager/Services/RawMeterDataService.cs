/*
 * Adds to the inherited endpoint subscription handling only a version query, which reports the
 * fixed API version 1 for IRawMeterDataService callers.
 */
using PRIRORA.UtilsLib;
using PRIRORA.MeterDataServices;

namespace PRIRORA.MeterDataManager.Services
{
    public class RawMeterDataService : MeterDataEndpointService, IRawMeterDataService
    {
        const int RawMeterDataServiceAPIVersion = 1;

        public RawMeterDataService()
        {
        }

        public int RawMeterDataServiceVersion()
        {
            return RawMeterDataServiceAPIVersion;
        }
    }
}
