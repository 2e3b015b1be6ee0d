/*
 * Adds to the endpoint subscription bookkeeping inherited from MeterDataEndpointService only a
 * version query, which answers IMeterDataDistributorService callers with the fixed API version 1.
 */
using PRIRORA.UtilsLib;
using PRIRORA.MeterDataServices;
using PRIRORA.MeterDataManager.Services;

namespace PRIRORA.MeterDataManager
{
    /// <summary>
    /// MeterDataDistributorService implementation.
    /// </summary>
    class MeterDataDistributorService : MeterDataEndpointService, IMeterDataDistributorService
    {
        const int MeterDataDistributorServiceAPIVersion = 1;
        
        public MeterDataDistributorService()
        {
        }
        
        public int MeterDataDistributorServiceVersion()
        {
            return MeterDataDistributorServiceAPIVersion;
        }
    }
}
