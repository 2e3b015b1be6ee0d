/*
 * Lists the copy modes: none, a single copy or multiple copies.
 */
namespace PRIRORA.ViewModel
{
    public enum CopyMode
    {
        None,
        SingleCopy,
        MultiCopy,
    }
}
