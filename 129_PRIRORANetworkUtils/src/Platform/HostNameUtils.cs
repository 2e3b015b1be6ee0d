/*
 * Manages the Windows host name on a console: it validates names, writes them to three registry
 * locations and keeps them in two XML files through the nested Memento. Initialise loads the
 * saved-name file and the restore file, then deletes the restore file, so the restore name is kept
 * only in memory. It then waits for NetworkAdapters to raise LicenceAdapterAssigned once. At that
 * point a default install name is replaced by the saved or MAC-derived name; otherwise the restore
 * name is reapplied. SetNewMachineName, CreateHostNameRestoreFile and Initialise do nothing or
 * fail unless IsOnAConsole is true.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public class HostNameUtils : Singleton<HostNameUtils>
    {
        /// <summary>
        /// Compared case-sensitively in SetNewMachineName but case-insensitively against the live
        /// machine name in TryUpdateHostNameFromDefault.
        /// </summary>
        public const string DefaultInstallName = "L500";

        #region Nested types
        /// <summary>
        /// XML-serialized record holding one host name; the same type is used for both HostName.xml
        /// and HostName.Restore.xml.
        /// </summary>
        public class Memento : FileSerializableObject<Memento>
        {
            public Memento() { }

            public string Name { get; set; }
        }
        #endregion

        #region Member data
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("HostNameUtils", SourceLevels.Information);
        /// <summary>
        /// Allows only ASCII letters, digits and hyphens; the empty string also matches, so
        /// emptiness is rejected separately in StringIsValidWindowsHostName.
        /// </summary>
        private static readonly Regex s_allowedNameCharsRegex = new Regex("^[a-zA-Z0-9-]*$");

        /// <summary>
        /// Cache of the name last loaded from or written to the save file; null when none is known.
        /// SaveConsoleNameToFile compares against it to skip redundant writes.
        /// </summary>
        private string m_hostNameSavedToFile;
        /// <summary>
        /// Validated name read from the restore file during Initialise; it stays null if the file
        /// was absent or held an invalid name.
        /// </summary>
        private string m_hostNameSavedInRestoreArchive;

        private readonly string m_saveFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, "HostName.xml");
        private readonly string m_restoreFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, "HostName.Restore.xml");
        #endregion

        #region Members
        /// <summary>
        /// If possible, change the Windows machine name using the supplied name
        /// </summary>
        /// <param name="newName">Name to assign to the current Windows host</param>
        /// <returns>True if successful, otherwise false</returns>
        public bool SetNewMachineName(string newName)
        {
            if ( !TempestUtils.ProcessUtil.IsOnAConsole )
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot set the console name unless on an embedded Windows OS");
                return false;
            }

            bool retVal = false;

            // Only a warning: the default name is still applied if it passes validation.
            if (newName.Equals(DefaultInstallName))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SetNewMachineName called with default install name \"{0}\"", DefaultInstallName);
            }

            if ( StringIsValidWindowsHostName( newName ) )
            {
                // Registry first, then the save file, so a later LoadConsoleNameFromFile returns
                // the name that was just applied.
                SetHostNameInRegistry( newName );
                SaveConsoleNameToFile( newName );
                retVal = true;
            }
            else
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "SetNewMachineName: name \"{0}\" contains invalid characters", newName );
            }

            return retVal;
        }

        public void CreateHostNameRestoreFile()
        {
            if ( TempestUtils.ProcessUtil.IsOnAConsole )
            {
                // Captures the current machine name so that the next Initialise can restore it
                // after the machine name is reset.
                SaveMemento(new Memento {Name = UtilsLib.ProcessUtil.MachineName}, m_restoreFilePath );
            }
        }

        public void DeleteHostNameRestoreFile()
        {
            if ( File.Exists( m_restoreFilePath ) )
            {
                try
                {
                    File.Delete( m_restoreFilePath );
                }
                catch ( Exception e )
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "DeleteHostNameRestoreFile threw {0}", e );
                }
            }
        }

        private void LoadHostNameRestoreFile()
        {
            // LoadMemento returns null for a missing or unreadable file, and the is-check below
            // rejects that null.
            Memento restoreHostNameMemento = LoadMemento(m_restoreFilePath);

            if (restoreHostNameMemento is Memento && StringIsValidWindowsHostName(restoreHostNameMemento.Name))
            {
                m_hostNameSavedInRestoreArchive = restoreHostNameMemento.Name;
            }
        }

        public void Initialise()
        {
            if (TempestUtils.ProcessUtil.IsOnAConsole)
            {
                // Must run before the event subscription so the handler sees both cached names.
                LoadHostNameBackupFiles();

                // The rename is deferred until the licence adapter is known, because the
                // MAC-derived name needs its address.
                Singleton<NetworkAdapters>.Instance.LicenceAdapterAssigned += InstanceOnLicenceAdapterAssigned;
            }
        }

        private void LoadHostNameBackupFiles()
        {
            LoadConsoleNameFromFile();
            // Loaded before the delete on the next line, so the restore name is kept in memory
            // even though the file is gone.
            LoadHostNameRestoreFile();
            DeleteHostNameRestoreFile();
        }

        private void InstanceOnLicenceAdapterAssigned(object sender, EventArgs e)
        {
            // Unsubscribes before doing any work, so the update runs at most once per Initialise
            // even if the event is raised again.
            Singleton<NetworkAdapters>.Instance.LicenceAdapterAssigned -= InstanceOnLicenceAdapterAssigned;

            TryUpdateHostNameFromDefault(Singleton<NetworkAdapters>.Instance.GetLicenceAdapterConfiguration().MacAddress);
        }

        public void LoadConsoleNameFromFile()
        {
            // Cleared first so that a missing or invalid file does not leave a stale name from an
            // earlier load.
            m_hostNameSavedToFile = null;

            Memento serializableData = LoadMemento(m_saveFilePath);

            if (serializableData is Memento && StringIsValidWindowsHostName(serializableData.Name))
            {
                m_hostNameSavedToFile = serializableData.Name;
            }
        }

        private void TryUpdateHostNameFromDefault(string macAddressStr)
        {
            if ( !TempestUtils.ProcessUtil.IsOnAConsole )
            {
                return;
            }

            string newHostName = UtilsLib.ProcessUtil.MachineName;

            // Only a machine still carrying the default install name is renamed from the saved or
            // MAC-derived name; any other name takes the restore branch or is kept.
            if (DefaultInstallName.Equals(newHostName, StringComparison.InvariantCultureIgnoreCase))
            {
                string properConsoleName = GetProperConsoleName(macAddressStr);
                if ( String.IsNullOrWhiteSpace( properConsoleName ) )
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "TryUpdateHostName: could not create a host name for this machine" );
                    properConsoleName = DefaultInstallName;
                }

                SetHostNameInRegistry( properConsoleName );
                newHostName = properConsoleName;
            }
            else if ( m_hostNameSavedInRestoreArchive != null )
            {
                SetHostNameInRegistry( m_hostNameSavedInRestoreArchive );
                newHostName = m_hostNameSavedInRestoreArchive;
            }

            // Reached on every branch, including when the name was left unchanged, so the save
            // file ends up recording the current name.
            SaveConsoleNameToFile(newHostName);
        }

        private void SaveConsoleNameToFile(string name)
        {
            // Static object.Equals copes with a null cache; identical names cause no file write.
            if (!Equals(m_hostNameSavedToFile, name))
            {
                SaveMemento(new Memento {Name = name}, m_saveFilePath);
                // Updated even if the write failed, because SaveMemento logs and swallows its
                // exceptions.
                m_hostNameSavedToFile = name;
            }
        }

        public static bool StringIsValidWindowsHostName( string name )
        {
            // Checks, in order: not empty or whitespace, allowed characters only, first character
            // a letter or digit (so "-ABC" fails), and at most 15 characters. For example,
            // "LIVE-A2B3" passes with 9 characters.
            return !String.IsNullOrWhiteSpace( name ) &&
                s_allowedNameCharsRegex.IsMatch( name ) &&
                Char.IsLetterOrDigit( name, 0 ) &&
                name.Length <= 15;
        }

        private string GetProperConsoleName(string macAddrStr)
        {
            // Is there a file saved from before, or do we need to generate the name from the MAC address
            return m_hostNameSavedToFile ?? GetNameFromMacAddr(macAddrStr);
        }

        private string GetNameFromMacAddr(string macAddrStr)
        {
            if (!String.IsNullOrWhiteSpace(macAddrStr) &&
                macAddrStr.Length > 4)
            {
                // Appends the last four characters to the product prefix; for example, a MAC
                // string "00155D01A2B3" with the live prefix gives "LIVE-A2B3". A string of
                // exactly four characters goes to the error path.
                return GetConsoleNamePrefix() + macAddrStr.Substring(macAddrStr.Length - 4, 4);
            }

            s_trace.TraceEvent(TraceEventType.Error, 0, "GetNameFromMacAddr: No valid MAC address, this normally means that the main LAN hardware is missing or faulty.");

            // The result is not null or whitespace, so the caller still writes it to the registry.
            return "UNKNOWN";
        }

        private string GetConsoleNamePrefix()
        {
            // The live check comes first, so it wins if both family flags are set.
            if (Options.Options.IsLiveFamily)
            {
                return "LIVE-";
            }
            else if (Options.Options.IsBroadcastFamily)
            {
                return "SYST-";
            }
            s_trace.TraceEvent(TraceEventType.Error, 0, "GetConsoleNamePrefix: Cannot determine the product type!");
            return "UNKNOWN-";
        }

        private void SetHostNameInRegistry( string name )
        {
            try
            {
                // Writes the same name to the active and pending computer-name keys and to the two
                // TCP/IP host-name values; each missing key is logged on its own while the others
                // are still written.
                RegistryKey baseKey = Microsoft.Win32.Registry.LocalMachine;

                // CreateSubKey opens the key for writing, creating it if it does not exist.
                RegistryKey activeNameRegistryKey = baseKey.CreateSubKey(
                    @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName" );
                if ( activeNameRegistryKey != null )
                {
                    activeNameRegistryKey.SetValue( "ComputerName", name );
                    activeNameRegistryKey.Close();
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName" );
                }

                RegistryKey computerNameRegistryKey = baseKey.CreateSubKey(
                    @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName" );
                if ( computerNameRegistryKey != null )
                {
                    computerNameRegistryKey.SetValue( "ComputerName", name );
                    computerNameRegistryKey.Close();
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0,
                        "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName" );
                }

                RegistryKey hostNameRegistryKey = baseKey.CreateSubKey(
                    @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\" );
                if ( hostNameRegistryKey != null )
                {
                    hostNameRegistryKey.SetValue( "Hostname", name );
                    hostNameRegistryKey.SetValue( "NV Hostname", name );
                    hostNameRegistryKey.Close();
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "StoreHostNameInRegistry: Could not access registry subkey {0}",
                        @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\" );
                }

                // Logged once the three key writes have been attempted, even if one of the keys
                // could not be opened.
                s_trace.TraceEvent(TraceEventType.Information, 0, "The Windows machine name was updated in registry to \"{0}\"", name);
            }
            catch ( Exception e )
            {
                // Any exception stops the remaining writes but is not rethrown, so callers such as
                // SetNewMachineName go on to save the name to file.
                s_trace.TraceEvent( TraceEventType.Error, 0, "Unhandled exception: {0}", e );
            }
        }

        private Memento LoadMemento(string filePath)
        {
            try
            {
                Memento retVal = null;
                if (File.Exists(filePath))
                {
                    retVal = Memento.DeserializeViaXmlSerializer(filePath);
                }
                else
                {
                    // A missing file is expected on first run, so it is traced only at Verbose
                    // level.
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, 
                        "LoadMemento: the file path \"" + filePath + "\" was not found");
                }
                return retVal;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "LoadMemento: failed to load from file {0}", e);
                // Deserialization errors yield null, the same as a missing file, so callers need
                // to handle only one failure case.
                return null;
            }
        }

        private void SaveMemento(Memento memento, string filePath)
        {
            try
            {
                Memento.SerializeViaXmlSerializer( memento, filePath );
            }
            catch ( Exception e )
            {
                s_trace.TraceEvent( TraceEventType.Error, 0, "SaveMemento: failed to save {0} to {1}", e, filePath );
            }
        }
        #endregion
    }
}
