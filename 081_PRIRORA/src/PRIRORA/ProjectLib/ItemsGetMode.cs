/*
 * Chooses whether items are fetched with requests merged or unmerged.
 */
namespace PRIRORA.ProjectLib
{
    public enum ItemsGetMode
    {
        NoMergeRequests,
        MergeRequests
    }
}
