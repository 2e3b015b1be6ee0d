using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Xml.Serialization;

namespace PRIRORA.ScreenConfigurationLib
{
    /// <summary>
    /// Loads the screen configuration once and matches detected screens and globals against it.
    /// </summary>
    public class ScreenConfigFileManager
    {
        /// <summary>
        /// Trace Source for this tool.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ScreenConfigFileManager", SourceLevels.Information);

        /// <summary>
        /// Try to load the screen configuration data from the specified configuration file.
        ///  Uses the configuration manager to read in the appSettings value for “ScreenConfigurationFile”
        ///  If that value is not set, the file will be assumed to be ScreenConfiguration.xml or
        /// ScreenConfigurationDevelopment.xml in a development environment.
        /// </summary>
        /// <param name="configurationFileName">A pathless file name of a xml file in the Current assembly directory or a full path.
        /// Default: from app.config, ScreenConfiguration.xml for release or ScreenConfigurationDevelopment.xml for development.</param>
        public void LoadScreenConfigurationFile(string configurationFileName)
        {
            // determine the file to load
            if (string.IsNullOrWhiteSpace(configurationFileName))
            {
                // A null appSetting falls back to the built-in names; an empty one is kept and
                // becomes the directory path.
                configurationFileName = ConfigurationManager.AppSettings["ScreenConfigurationFile"];

                if (configurationFileName == null)
                {
                    configurationFileName = ProcessUtil.IsInDevelopmentMode ? "ScreenConfigurationDevelopment.xml" : "ScreenConfiguration.xml";
                }
            }

            // if name is not a qualified path then make it one in the current assembly location
            if (!Path.IsPathRooted(configurationFileName))
            {
                configurationFileName = Path.Combine(ProcessUtil.ExecutableDirectory, configurationFileName);
            }

            if (!File.Exists(configurationFileName))
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to find " + configurationFileName);
                // A missing file leaves the configuration null, so every getter returns null.
                return;
            }

            FileStream configurationFileStream = null;
            try
            {
                // load the configuration file
                XmlSerializer serializer = new XmlSerializer(typeof(ScreenConfig));
                configurationFileStream = new FileStream(configurationFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // A failed deserialize is logged, not thrown, and keeps the previous
                // configuration.
                this.configuration = (ScreenConfig)serializer.Deserialize(configurationFileStream);

                traceSource.TraceEvent(TraceEventType.Information, 0, "Loaded screen configuration from file {0}", configurationFileName);
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Error loading screen configuration from file {0}: {1}", configurationFileName, exception.Message);
            }
            finally
            {
                if (configurationFileStream != null)
                {
                    configurationFileStream.Close();
                }
            }
        }

        /// <summary>
        /// private members.
        /// </summary>
        private ScreenConfig configuration;

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="configurationFileName"></param>
        public ScreenConfigFileManager(string configurationFileName = null)
        {
            this.LoadScreenConfigurationFile(configurationFileName);
        }

        /// <summary>
        /// A null AppNames applies to every application; otherwise the entry assembly name must
        /// appear in it.
        /// </summary>
        private static bool IsPrimary(string primary)
        {
            if (primary == null)
            {
                return true;
            }

            // GetEntryAssembly is null when called from unmanaged hosts, which would throw here.
            var entryAssemblyName = Assembly.GetEntryAssembly().GetName();
            var entryAssemblyBaseName = entryAssemblyName.Name;

            return primary.Contains(entryAssemblyBaseName);
        }

        private static bool IsMatchingDeviceId(string deviceIds, string detectedDeviceId)
        {
            // An empty id matches only an empty id; a configured list matches when any
            // comma-separated part is a substring of the detected id.
            if (string.IsNullOrEmpty(deviceIds) && string.IsNullOrEmpty(detectedDeviceId))
            {
                return true;
            }

            if (string.IsNullOrEmpty(deviceIds) || string.IsNullOrEmpty(detectedDeviceId))
            {
                return false;
            }

            return deviceIds.Split(',').Any(part => detectedDeviceId.Contains(part));
        }

        private static bool IsValidProcessArchitecture(Architecture Arch)
        {
            // The default Architecture value means any architecture.
            if (Arch == default(Architecture)) return true;
            return ProcessUtil.Architecture == Arch;
        }

        /// <summary>
        /// Get the global screen configuration settings, if they exist.
        /// </summary>
        /// <returns></returns>
        public GlobalSettings GetGlobalSettings()
        {
            // Configuration order matters: the first matching Globals entry wins.
            return this.configuration == null || this.configuration.Globals == null ? null :

                         this.configuration.Globals.FirstOrDefault(
                             item =>
                             IsPrimary(item.AppNames) 
                             && IsValidProcessArchitecture(item.Arch)
                        );
        }

        public DigitizerSettings[] GetDigitizerSettings()
        {
            return this.configuration == null || this.configuration.Digitizers == null ? null :
                    this.configuration.Digitizers;
        }

        /// <summary>
        /// Get the screen configuration setting for the detected screen.
        /// </summary>
        /// <param name="detectedScreen">The screen detected to be connected to the system.</param>
        /// <returns>The screen settings for the input detectedScreen.</returns>
        public ScreenSettings GetConfiguredSettings(ScreenSettings detectedScreen)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "Get configured settings for detected screen:");
            detectedScreen.TraceDetectedSettings(traceSource);

            if (this.configuration == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "GetConfiguredSettings: No screen configuration was loaded.");
                return null;
            }
            if (this.configuration.Screens == null)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0,
                                       "GetConfiguredSettings: No screens in loaded configuration.");
                return null;
            }

            if (string.IsNullOrEmpty(detectedScreen.DeviceId))
            {
                // A screen with no device id at 640x480 is taken to be the Internal2 screen.
                if (detectedScreen.Bounds.Width == 640)
                {
                    if (detectedScreen.Bounds.Height == 480)
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0, "GetConfiguredSettings: Detected DeviceID is empty and resolution is 640x480 so returning Internal2");
                        return this.configuration.Screens.FirstOrDefault(item => item.Id == ScreenID.Internal2);
                    }
                }
                traceSource.TraceEvent(TraceEventType.Error, 0, "GetConfiguredSettings: Detected DeviceID is empty"); 
                return null;
            }

            // Exact configured ids are tried first; screens with no DeviceId only serve as a
            // fallback.
            var screens = this.configuration.Screens.Where(screen => IsMatchingDeviceId(screen.DeviceId, detectedScreen.DeviceId)).ToList();

            // If no screens match specified device ID, but there are some screens with no ScreenID configured, then return
            // one of them. Known use-case: multi-screen application with one screen using a portable DP<->VGA dongle.
            if (screens.Count == 0)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "No screens match ID.");
                screens = this.configuration.Screens.Where(screen => string.IsNullOrEmpty(screen.DeviceId)).ToList();
            }

            if (screens.Count == 0)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    "GetConfiguredSettings: Unable to find configuration for screen with ID " + detectedScreen.DeviceId);
                return null;
            }

            ScreenSettings settings = screens.First();

            // If more than one DeviceID is matched, then screen the list for a screen configuration that matches the Primary property. If
            // only one match for Primary, then return it.
            if (screens.Count > 1)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "Matched more than one screen configuration, filtering by primary attribute.");
                // Among several matches, one with the same Primary value is preferred, else the
                // first match.
                List<ScreenSettings> primaryScreens = screens.Where(screen => screen.Primary == detectedScreen.Primary).ToList();

                if (primaryScreens.Count == 0)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "No screen configurations match primary attribute. Returning the first screen");
                }
                else
                {
                    settings = primaryScreens.First();
                    if (primaryScreens.Count > 1)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "GetConfiguredSettings: Multiple screens with DeviceId " + detectedScreen.DeviceId + " and "
                               + string.Format("Primary \"{0}\" are configured. Returning the first screen.", detectedScreen.Primary));
                    }
                }
            }


            traceSource.TraceEvent(TraceEventType.Information, 0, "Got configured settings for detected screen:");
            settings.TraceConfigurationSettings(traceSource);

            // return the first settings found.
            return settings;
        }

        public void ShowConfigCmd()
        {
            Console.WriteLine("Loaded screen configuration:");
            Console.WriteLine();
            // Throws when no configuration was loaded.
            this.configuration.Show("  ");
        }
    }
}
