/*
 * Receives unit-change and command messages; devices invoke it for unit changes only while idle.
 */
using PRIRORA.DanteRedNetVendor.Implementation;

namespace PRIRORA.DanteRedNetVendor.Device
{
    public interface IMessageProcessor
    {
        void ProcessUnitChangeMessage(UnitChangeMessage message);
        void ProcessCommandMessage(CommandMessage message);
    }
}
