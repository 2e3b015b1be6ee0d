using PRIRORA.WelveZo;
using PRIRORA.IONet.Domains;

namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// A diagnostic event of an SB 32.24 (an event id's count on the box's diagnostic port).
    /// </summary>
    public sealed class DiagnosticEvent : DraneNo.IODevice.DiagnosticEvent
    {
        internal DiagnosticEvent(EventId eventId, Slot slot) : base(eventId, slot)
        {
        }

        protected override string ParameterNamePrefix => "SB_32_24.DiagnosticEvent.";
    }
}
