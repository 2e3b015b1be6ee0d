/*
 * Names two context kinds, None and PrevNext, as enum values.
 */
namespace PRIRORA.VirtualKeyboard
{
    public enum ContextType
    {
        None,
        PrevNext
    }
}
