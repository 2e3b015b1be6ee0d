using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter;

public sealed class BaseSorterUserSettings : FileSerializableObject<BaseSorterUserSettings>
{
    /// <summary>
    /// Dictionary that maps from a string to an integer representing all the sorting parameters defined
    /// based on the string name (that is encoded as the KeyName of the dictionary) they are sorting on.
    /// If the presetmodulename is company it works from compo -> 1
    /// </summary>
    private Dictionary<string, int> _sortPerValueName;

    /// <summary>
    /// Dictionary that maps from a string to an integer representing all the sorting orders defined
    /// based on the string name (that is encoded as the KeyName of the dictionary) they are sorting on.
    /// [PresetModuleName] to [Enum value]
    /// If the presetmodulename is company it works from compo -> 1
    /// </summary>
    private Dictionary<string, int> _sortOrderPerValueName;

    /// <summary>
    /// Defaults for a key with no stored entry.
    /// </summary>
    public const int DefaultSortParam = 1;
    public const int DefaultSortOrder = 1;

    public BaseSorterUserSettings()
    {
        // Both maps start empty so a new settings object can be filled at once.
        SortParametersCfg = new Dictionary<string, int>();
        SortOrdersCfg = new Dictionary<string, int>();
    }

    public Dictionary<string, int> SortParametersCfg
    {
        get => _sortPerValueName;
        set => _sortPerValueName = value;
    }

    public Dictionary<string, int> SortOrdersCfg
    {
        get => _sortOrderPerValueName;
        set => _sortOrderPerValueName = value;
    }
}
