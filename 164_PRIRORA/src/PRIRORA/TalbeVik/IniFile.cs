namespace PRIRORA.TalbeVik
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Provides access to an .ini file.
    /// Note that in this class ini file means an initialisation file containing key/values pairs which is persisted after the process has terminated,
    /// typically by serialising the key/values in xml.
    /// </summary>
    public static class IniFileManager
    {
        #region Methods

        /// <summary>
        /// Get or create the .ini file for this process
        /// </summary>
        /// <returns>a .ini file opportunity for this process</returns>
        public static IniFile GetProcessIniFile()
        {
            // Each process gets its own file, named from the executable name plus ".ini".
            return GetIniFile(UtilsLib.ProcessUtil.ExecutableName + ".ini");
        }

        /// <summary>
        /// Get or create the .ini file from filename
        /// </summary>
        /// <param name="fileName">path for the .ini file</param>
        /// <returns>IniFile object for requested file</returns>
        public static IniFile GetIniFile(string fileName)
        {
            // The cache dictionary has no lock, so concurrent first calls for the same name can
            // race on Add.
            if (iniFiles.TryGetValue(fileName, out IniFile iniFile))
            {
                return iniFile;
            }

            iniFile = new IniFile(fileName);
            // The file is cached even when loading fails, so a missing or corrupt file gives an
            // empty settings object rather than null.
            iniFile.TryLoad();
            iniFiles.Add(fileName, iniFile);
            return iniFile;
        }

        /// <summary>
        /// Save all .ini files asynchronously
        /// </summary>
        public static void SaveIniFiles()
        {
            foreach (IniFile iniFile in iniFiles.Values)
            {
                // One task per file, and the method returns without waiting, so saves may still be
                // running after it returns.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SaveIniFiles");
                        iniFile.TrySave();
                    }
                    catch (Exception e)
                    {
                        IniFileTraceSource.TraceEvent(TraceEventType.Error, 0, "IniFileManager: SaveIniFiles: Exception: {0}", e);
                        if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // A rethrow inside Task.Run is stored on the task, which nobody
                            // observes, so the process is not ended here.
                            throw;
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
        }

        #endregion
        

        #region Data Members

        private static SeverityTraceSource IniFileTraceSource = new SeverityTraceSource("IniFileManager");
        
        /// <summary>
        /// .ini files keyed on filename
        /// </summary>
        private static readonly Dictionary<string, IniFile> iniFiles = new Dictionary<string, IniFile>();

        #endregion
    }

    /// <summary>
    /// An .ini file consisting of key/value pairs.
    /// An .ini file is an initialisation file which is persisted as xml after the process has terminated.
    /// </summary>
    public class IniFile
    {
        #region Constructors

        /// <summary>
        /// Create IniFile object
        /// </summary>
        /// <param name="fileName">path to file</param>
        public IniFile(string fileName)
        {
            this.fileName = fileName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get the file name (without the directory)
        /// </summary>
        public string Filename => fileName;

        #endregion

        #region Methods

        /// <summary>
        /// Try to load all keys and values in file into IniFile object
        /// </summary>
        /// <returns>true if was able to load, otherwise false</returns>
        public bool TryLoad()
        {
            // The stored name is joined with the fixed ini directory, so the file always lives in
            // SystemFilePaths.IniFileDir.
            string path = Path.Combine(SystemFilePaths.IniFileDir, Filename);
            if (File.Exists(path))
            {
                // Try to load document
                System.Xml.Linq.XDocument document;
                try
                {
                    // Read access with FileShare.Read lets other readers open the file but fails
                    // while a writer holds it open.
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        document = System.Xml.Linq.XDocument.Load(stream);
                    }
                }
                catch (Exception e)
                {
                    IniFileTraceSource.TraceEvent(TraceEventType.Error, 0, "TryLoad threw {0}", e);
                    return false;
                }

                // A document with no root element loads nothing but still counts as a successful
                // load.
                if (document != null && document.Root != null)
                {
                    lock (keyValues)
                    {
                        // Get the new keys and values from the root node
                        foreach (System.Xml.Linq.XElement keyValueNode in document.Root.Descendants())
                        {
                            // Keys already in memory win, so a reload never overwrites values set
                            // since the last load, and for duplicate names the first one in the
                            // file wins.
                            if (!keyValues.ContainsKey(keyValueNode.Name.ToString()))
                            {
                                keyValues.Add(keyValueNode.Name.ToString(), keyValueNode.Value);
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Save the keys and values in IniFile object
        /// </summary>
        /// <returns>true if save was successful, otherwise false</returns>
        public bool TrySave()
        {
            // If this fails, it shouldn't cause a great problem. We'll get the next opportunity anyway.
            try
            {
                // Directory may not exist yet - we may be the first icdserver process running after a reboot
                Directory.CreateDirectory(SystemFilePaths.IniFileDir);
                string path = Path.Combine(SystemFilePaths.IniFileDir, Filename);
                System.Xml.Linq.XDocument document;
                // Only the snapshot is built under the lock; writing to disk happens outside it so
                // setters are not blocked by I/O.
                lock (keyValues)
                {
                    // Save the current state of the settings in xml
                    document = new System.Xml.Linq.XDocument(new System.Xml.Linq.XElement("initialisation",
                            keyValues.Select(pair => new System.Xml.Linq.XElement(pair.Key, pair.Value))));
                }

                // Two saves of the same file at once, for example timer plus SaveIniFiles, can
                // collide here; the loser logs and returns false.
                document.Save(path);
            }
            catch (Exception e)
            {
                // Report, but none-the-wiser
                IniFileTraceSource.TraceEvent(TraceEventType.Error, 0, "TrySave threw {0}", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Try to get value for given key from IniFile object
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="key">Key to get value for</param>
        /// <param name="value">Value returned for key</param>
        /// <returns>true if key was found, otherwise false</returns>
        public bool TryGet<T>(string key, out T value)
        {
            lock (keyValues)
            {
                if (keyValues.TryGetValue(key, out string stringValue))
                {
                    try
                    {
                        // Invariant culture matches the text written by Set, which formats
                        // formattable values with invariant culture too.
                        value = (T)Convert.ChangeType(stringValue, typeof(T), CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception e)
                    {
                        IniFileTraceSource.TraceEvent(TraceEventType.Error, 0, "TryGet threw {0}", e);
                    }
                }
            }

            // A key that is present but fails to convert gives the same false and default result
            // as a missing key.
            value = default(T);
            return false;
        }

        /// <summary>
        /// Try to get value for given key from IniFile object
        /// </summary>
        /// <param name="key">Key to get value for</param>
        /// <param name="value">Value returned for key</param>
        /// <returns>true if key was found, otherwise false</returns>
        public bool TryGet(string key, out string value)
        {
            lock (keyValues)
            {
                return keyValues.TryGetValue(key, out value);
            }
        }

        /// <summary>
        /// Set a key and its value in the IniFile object
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="key">Key to save</param>
        /// <param name="value"> Value for the key</param>
        public void Set<T>(string key, T value)
        {
            lock (keyValues)
            {
                // Values are stored with invariant-culture ToString; a null value throws
                // NullReferenceException here.
                string text = value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                if (keyValues.ContainsKey(key))
                {
                    keyValues[key] = text;
                }
                else
                {
                    keyValues.Add(key, text);
                }
            }
        }

        /// <summary>
        /// Remove key/value pair from IniFile object
        /// </summary>
        /// <param name="key">Key to remove</param>
        public void Remove(string key)
        {
            lock (keyValues)
            {
                keyValues.Remove(key);
            }
        }

        /// <summary>
        /// Clear all keys and values from IniFile object
        /// </summary>
        public void Clear()
        {
            lock (keyValues)
            {
                keyValues.Clear();
            }
        }

        #endregion
        #region Data Members

        /// <summary>
        /// Filename for ini file
        /// </summary>
        private readonly string fileName;

        /// <summary>
        /// Keys and values for ini file
        /// </summary>
        private readonly Dictionary<string, string> keyValues = new Dictionary<string, string>();
        /// <summary>
        /// This trace source is separate from the one in IniFileManager, so load and save errors
        /// are logged under a different name.
        /// </summary>
        private static readonly SeverityTraceSource IniFileTraceSource = new SeverityTraceSource("IniFile");
        #endregion
    }
}
