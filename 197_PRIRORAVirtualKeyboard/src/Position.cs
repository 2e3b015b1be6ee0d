/*
 * Three placement values, Bottom, Right and Last, in declaration order.
 */
namespace PRIRORA.VirtualKeyboard
{
    public enum Position
    {
        Bottom,
        Right,
        Last
    }
}
