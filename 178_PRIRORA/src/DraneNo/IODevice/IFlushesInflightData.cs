/*
 * Contract for ensuring a ConMon client's in-flight data has flushed.
 */
using PRIRORA.DanteDotNet.ConMon;

namespace DraneNo.IODevice
{
    internal interface IFlushesInflightData
    {
        void EnsureInflightDataHasFlushed(Client client);
    }
}
