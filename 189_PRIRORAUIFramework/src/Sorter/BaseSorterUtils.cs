using System.Collections.Generic;

namespace PRIRORA.UIFramework.Sorter;

/// <summary>
/// Basic utility to approach all the different sorting settings persistently.
/// Serves to provide a common map for the config GUI and the GUI to interpretationin the InspectionTable.
/// </summary>
public abstract class BaseSorterUtils
{
    private BaseSorterUserSettings _baseSorterUserSettings;

    protected BaseSorterUserSettings BaseSorterUserSettings
    {
        get => _baseSorterUserSettings;
        set => _baseSorterUserSettings = value;
    }

    /// <summary>
    /// BaseSorterUserSettings must be assigned by the derived class before these are read.
    /// </summary>
    public Dictionary<string, int> SortParametersCfg => BaseSorterUserSettings.SortParametersCfg;

    public Dictionary<string, int> SortOrdersCfg => BaseSorterUserSettings.SortOrdersCfg;

    /// <summary>
    /// sets one of the two internal settings properties based onts string path, using its name.
    /// </summary>
    /// <param name="property">parameter indicating which of the dicts (sort param or sort order) that was changed</param>
    /// <param name="key">the PropertyName property (friendly name) of the module that changed</param>
    /// <param name="value">The new sort parameter or sort order for that value</param>
    public void SetSortingUserProperty(SortingUserSettingProperty property, string key, int value)
    {
        // Overwrites or adds the entry for key in memory only; persisting is up to the caller.
        switch (property)
        {
            case SortingUserSettingProperty.SortParameterCfg:
                BaseSorterUserSettings.SortParametersCfg[key] = value;
                break;
            case SortingUserSettingProperty.SortOrderCfg:
                BaseSorterUserSettings.SortOrdersCfg[key] = value;
                break;
        }
    }
}
