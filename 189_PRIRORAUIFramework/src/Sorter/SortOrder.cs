namespace PRIRORA.UIFramework.Sorter
{
    /// <summary>
    /// Direction and case sensitivity of a sort. Numbering starts at 1, the stored default
    /// (BaseSorterUserSettings.DefaultSortOrder); 0 is a sorter's unset order, so its first order
    /// always selects a comparer.
    /// </summary>
    public enum SortOrder
    {
        Ascending = 1,
        Descending,
        AscendingCaseSensitive,
        DescendingCaseSensitive,
    }
}
