/*
 * Declares a read-write Checked flag for the types that implement it.
 */
namespace PRIRORA.GUIUtils
{
    public interface ICheckable
    {
        bool Checked { get; set; }
    }
}
