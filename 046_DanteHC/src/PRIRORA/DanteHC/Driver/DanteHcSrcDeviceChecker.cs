/*
 * Singleton detection check that accepts only devices whose classification equals the Dante HC SRC
 * classification.
 */
namespace PRIRORA.DanteHC.Driver
{
    public sealed class DanteHcSrcDeviceChecker : HcDeviceChecker
    {
        private static readonly DanteHcSrcDeviceChecker instance = new DanteHcSrcDeviceChecker();

        private DanteHcSrcDeviceChecker() : base(DanteHcSrcDeviceClassification.Instance)
        {
        }

        public static DanteHcSrcDeviceChecker Instance => instance;
    }
}
