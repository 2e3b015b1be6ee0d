/*
 * Exposes a settable IConMonValueManager so a manager can be attached or read.
 */
namespace PRIRORA.DraneNo.IODevice.Control
{
    public interface ISupportsConMonValueManager
    {
        IConMonValueManager ConMonValueManager { get; set; }
    }
}
