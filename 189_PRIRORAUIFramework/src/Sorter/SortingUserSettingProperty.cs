namespace PRIRORA.UIFramework.Sorter
{
    /// <summary>
    /// Which of the stored sorting maps a setting goes to.
    /// </summary>
    public enum SortingUserSettingProperty
    {
        SortParameterCfg = 0,
        SortOrderCfg
    }
}
