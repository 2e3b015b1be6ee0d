/*
 * Defines the device classification named "Generic"; GenericDevice's classification attribute
 * reuses its name constant.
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
