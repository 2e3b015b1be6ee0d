using System.Runtime.Serialization;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Sorter.FileBrowser;

/// <summary>
/// The file browser focused class for saving sortings settings within the GUI in the selectable modus.
/// should be as deserializable as possible without any complex transformation, because we want the deserialization
/// at the start of the appplication to be as fast as possible.
/// </summary>
public sealed class FileBrowserUserSettings : FileSerializableObject<FileBrowserUserSettings>
{
    /// <summary>
    /// Generic configuration setting that is shared across all that implement
    /// <see cref="BaseSorter{TEnum}"/>, that can provide a mapping between different
    /// SortParameter values and their performed sorting parameters and their
    /// asceding and descending respectives. The settings should overwrite the default values.
    /// </summary>
    [DataMember]
    private BaseSorterUserSettings _baseSorterUserSettings;

    /// <summary>
    /// May be null after deserializing a file without this member; FileBrowserSettingsUtils
    /// replaces null with an empty object.
    /// </summary>
    public BaseSorterUserSettings BaseSorterUserSettings
    {
        get => _baseSorterUserSettings;
        set => _baseSorterUserSettings = value;
    }
}
