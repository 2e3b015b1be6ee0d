/*
 * Creates the Dante module IO objects for a slot. The base driver sets Count from the attribute's
 * DanteModuleCount.
 */
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    internal sealed class DanteModuleBuilder : SourceDeviceIOBuilder<DanteDeviceIO>
    {
        public DanteModuleBuilder()
        {
        }

        protected override DanteDeviceIO BuildOne(Slot slot, int number)
        {
            // Number 2 gets a DanteModuleWithSrc; every other number gets a plain DanteModule.
            if(number == 2)
            {
                return new DanteModuleWithSrc(slot, number);
            }
            return new DanteModule(slot, number);
        }
    }
}
