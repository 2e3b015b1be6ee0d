/*
 * Adds to the inherited endpoint subscription handling only a version query, which reports the
 * fixed API version 1 for IMeterDataForwarderService callers.
 */
using PRIRORA.UtilsLib;
using PRIRORA.MeterDataServices;

namespace PRIRORA.MeterDataManager.Services
{
    public class MeterDataForwarderService : MeterDataEndpointService, IMeterDataForwarderService
    {
        const int MeterDataForwarderServiceAPIVersion = 1;

        public MeterDataForwarderService()
        {
        }

        public int MeterDataForwarderServiceVersion()
        {
            return MeterDataForwarderServiceAPIVersion;
        }
    }
}
