/*
 * Setting keys for the Dante sorter; StoreSortingParameters casts them to
 * SortingUserSettingProperty by value.
 */
namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public enum DanteControllerSortingUserSettingProperty
    {
        DanteSortParameterCfg = 0,
        SortOrderCfg
    }
}
