/*
 * Supplies the RedNet pieces shared by stage box drivers: a RedNet ConMon device host, a messaging
 * gateway taken from the environment's services, and a generic audio IO builder. It also
 * implements IMessageProcessor with empty unit-change and command handlers that subclasses may
 * override; Mp8rDeviceDriver overrides the unit-change one.
 */
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.DanteRedNetVendor.Implementation;
using static PRIRORA.DanteRedNetVendor.Implementation.Constants;

namespace PRIRORA.RedNetStageBox.Driver
{
    /// <summary>
    /// Base device driver for Red Net stage box.
    /// </summary>
    public abstract class BaseDeviceDriver : DanteDeviceDriver, IMessageProcessor
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="BaseDeviceDriver"/> class.
        /// </summary>
        /// <inheritdoc />
        protected BaseDeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        /// <inheritdoc />
        public override void BuildConMonDeviceHost()
        {
            // Mp8rDeviceDriver reads ConMonDevice from the host set here and casts it to
            // RedNetConMonDevice when it wires the value managers for its channel parameters.
            ConMonDeviceHost = new RedNetConMonDeviceHost(this);
        }

        /// <inheritdoc />
        protected override ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment)
            => environment.Services.Get<RedNetConMonMessagingGateway>();

        /// <inheritdoc />
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new GenericAudioDeviceIOBuilder();
        }

        /// <inheritdoc />
        public virtual void ProcessUnitChangeMessage(UnitChangeMessage message)
        {
        }

        /// <inheritdoc />
        public virtual void ProcessCommandMessage(CommandMessage message)
        {
        }
    }
}
