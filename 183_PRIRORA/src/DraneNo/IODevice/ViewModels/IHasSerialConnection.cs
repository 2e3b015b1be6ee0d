/*
 * Describes a serial connection: its address text, a status LED and the licensed feature that the
 * connection requires.
 */
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    namespace Interfaces.Device
    {
        public interface IHasSerialConnection
        {
            ValueDisplayStringViewModel ConnectionAddress { get; }
            LedAssignerControlViewModel ConnectionStatus { get; }
            LicensedFeature RequiredLicenceForConnection { get; }
        }
    }
}
