using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

// ReSharper disable once CheckNamespace
namespace SB_32_24.Driver
{
    /// <summary>
    /// A Dante module builder
    /// </summary>
    internal sealed class AssemblyFactoryPaneEditor : SourceDeviceIOBuilder<DanteDeviceIO>
    {
        /// <summary>
        /// A Dante module builder
        /// </summary>
        public AssemblyFactoryPaneEditor() { }

        protected override DanteDeviceIO BuildOne(Slot slot, int number)
        {
            // Only module number 2 is built as a DanteModuleWithSrc; every other number gets a
            // plain DanteModule.
            if (number == 2)
            {
                return new DanteModuleWithSrc(slot, number); 
            }
            return new DanteModule(slot, number); 
        }
    }
}
