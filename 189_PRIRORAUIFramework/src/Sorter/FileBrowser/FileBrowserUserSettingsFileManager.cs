using PRIRORA.TalbeVik;

namespace PRIRORA.UIFramework.Sorter.FileBrowser;

/// <summary>
/// UserSettingsFileManager for responding to requests related to FileBrowserUserSettings.cfg
/// </summary> 
public sealed class FileBrowserUserSettingsFileManager : UserSettingsFileManager<FileBrowserUserSettings>
{
    /// <summary>
    /// Single shared manager; the constructor is private so the file path is resolved once.
    /// </summary>
    private static readonly FileBrowserUserSettingsFileManager s_defaultInstance
        = new();

    private FileBrowserUserSettingsFileManager() { }

    public static FileBrowserUserSettingsFileManager Instance => s_defaultInstance;
}
