using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.UIFramework.Sorter;

/// <summary>
/// Base class for a settings file manager. Provides generic functionality to manage settings files
/// , including deletion and creation, and detecting errors in a consistent manor. Derive from this class to impliment
/// functionality for a feature that identifies with its own settings.
/// The constructor of the derived class is responsible for setting <see cref="ConfigFilePath"/>
/// </summary>
public abstract class UserSettingsFileManager<T>
{
    /// <summary>
    /// One trace source per closed generic type T, since static fields are per generic
    /// instantiation.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new("UserSettingsFileManager");
    
    private readonly string _configFilePath;
    
    public string ConfigFilePath => _configFilePath;

    protected UserSettingsFileManager()
    {
        // The file name comes from the executable name and the settings type, so each settings
        // type in one process resolves to its own path.
        var basename = ProcessUtil.ExecutableName + typeof(T).Name + "UserSettings.cfg";
        _configFilePath = Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, basename);
    }
    
    /// <summary>
    /// Attempts to read and deserialize the present settings file to a FileBrowserUserSettings object
    /// as defined by the filepath provided in the constructor
    /// </summary>
    /// <returns>
    /// The user settings object on success, otherwise null.
    /// Caller must check if null is returned and handle this event appropriately
    /// </returns>
    public T ReadFromConfigFile()
    {
        try
        {
            // Settings saved before each type had its own file are read from the file the types
            // shared, until this type's own file is written.
            var path = File.Exists(_configFilePath)
                ? _configFilePath
                : Path.Combine(SystemFilePaths.ProductPerUserHiddenDataDir, ProcessUtil.ExecutableName + "UserSettings.cfg");
            // A missing file is not an error; it falls through to return default.
            if (File.Exists(path))
            {
                // Deserialization errors are logged as a warning and also yield default, so
                // callers must handle null.
                return FileSerializableObject<T>.DeserializeViaDataContractSerializer(path);
            }
        }
        catch ( Exception exception )
        {
            s_trace.TraceEvent(TraceEventType.Warning,
                               0,
                               "UserSettingsFileManager: failed reading user settings from file:\n{0}",
                               exception);
            Console.WriteLine();
        }

        return default;
    }
    
    /// <summary>
    /// Writes the given user settings object to the settings file as defined by the filepath
    /// provided in the constructor.
    /// </summary>
    /// <param name="settingsToWrite"></param>
    /// <returns>
    /// True on success, false on failure. Caller should check and assume failure is possible.
    /// </returns>
    public bool WriteToConfigFile(T settingsToWrite)
    {
        // Any exception during writing is caught and logged, so the caller only sees false.
        return WriteToConfigFile(settingsToWrite, _configFilePath);
    }
    
    private bool WriteToConfigFile(T settingsToWrite, string storageConfigFilePath)
    {
        try
        {
            FileSerializableObject<T>.SerializeViaDataContractSerializer(
                settingsToWrite, storageConfigFilePath
            );
            return true;
        }
        catch (Exception exception)
        {
            s_trace.TraceEvent(TraceEventType.Error,
                               0,
                               "Error: encountered exception writing user settings to {0}:\n{1}",
                               storageConfigFilePath,
                               exception);
        }

        return false;
    }
}
