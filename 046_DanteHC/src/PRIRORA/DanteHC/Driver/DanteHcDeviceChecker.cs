/*
 * Singleton detection check that matches devices against the DanteHC classification through
 * HcDeviceChecker.
 */
namespace PRIRORA.DanteHC.Driver
{
    public sealed class DanteHcDeviceChecker : HcDeviceChecker
    {
		private static readonly DanteHcDeviceChecker instance = new DanteHcDeviceChecker();

        private DanteHcDeviceChecker() : base(DanteHcDeviceClassification.Instance)
		{
		}

		public static DanteHcDeviceChecker Instance => instance;
    }
}
