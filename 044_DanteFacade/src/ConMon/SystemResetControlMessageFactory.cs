/*
 * Builds a system reset control message in which the mode's enum name goes into the label and its
 * numeric value, cast to uint, becomes the payload.
 */
namespace DanteFacade.ConMon
{
    /// <summary>
    /// Generates system_reset_control messages.
    /// </summary>
    public class SystemResetControlMessageFactory
    {
        public TxMessage BuildControlMessage(string deviceName, SystemResetMode mode)
        {
            return AudinateMessage.Build(deviceName, AudinateMessage.SystemResetControl, "system reset " + mode, (uint)mode);
        }
    }
}
