namespace PRIRORA.UIFramework.Sorter.FileBrowser
{
    /// <summary>
    /// What the file browser sorts its nodes by. The names are those the view passes to the sort
    /// command; Alphanumeric is 1, the stored default (BaseSorterUserSettings.DefaultSortParam).
    /// </summary>
    public enum FileBrowserSortParameters
    {
        None = 0,
        Alphanumeric = 1,
        ModifiedDateTime = 2,
    }
}
