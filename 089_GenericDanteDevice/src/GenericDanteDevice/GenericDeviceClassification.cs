/*
 * Defines the Dante device classification named "Generic" by passing that constant name to the
 * base classification constructor.
 */
using PRIRORA.DraneNo.IODevice;

namespace GenericDanteDevice
{
    internal sealed class GenericDeviceClassification : DanteDeviceClassification
    {
        public const string ClassificationName = "Generic";
        public GenericDeviceClassification()
            : base(ClassificationName)
        {
        }
    }
}
