using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.Serialization;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace DanteHC.Bridge
{
    /// <summary>
    /// REads and Writes to the Blacklight config file.
    /// </summary>
    static class DeviceConfigurationFile
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteHC.Bridge.Config.ConfigurationFileIO", SourceLevels.Information);
        public const string ConfigFileName = "DanteHc.config";
        private static readonly string configFilePath;

        /// <summary>
        /// When the directory cannot be created the error is only traced; the path then stays null,
        /// and Save and Load will fail on it later.
        /// </summary>
        static DeviceConfigurationFile()
        {
            try
            {
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
                configFilePath = Path.Combine(SystemFilePaths.ConfigFileDir, ConfigFileName);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", e);
            }
        }

        /// <summary>
        /// Get the serializer used to make the file.
        /// </summary>
        /// <returns></returns>
        private static XmlObjectSerializer GetSerializer()
        {
            return new DataContractSerializer(typeof (GlobalConfiguration));
        }
        
        /// <summary>
        /// Write file to disk.
        /// </summary>
        /// <param name="configuration"></param>
        public static void Save(GlobalConfiguration configuration)
        {
            var serializer = GetSerializer();

            // FileMode.Create empties an existing file, so a failed write can leave it incomplete.
            using (var fs = File.Open(configFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                serializer.WriteObject(fs, configuration);
            }
        }

        /// <summary>
        /// Get config file from disk.
        /// </summary>
        /// <returns></returns>
        public static GlobalConfiguration Load()
        {
            // A missing file is replaced by one holding the defaults, so the next start finds it.
            if (!File.Exists(configFilePath))
            {
                // If config file does not exist then create, populate with defaults and save to disk.
                var config = new GlobalConfiguration();
                Save(config);
                return config;
            }

            var serializer = GetSerializer();
            // Only a deserialization failure is caught; errors opening or reading the file reach
            // the caller.
            using (var fs = File.Open(configFilePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    return (GlobalConfiguration)serializer.ReadObject(fs);
                }
                catch (SerializationException e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to deserialize Dante HC config from file: {0}.", e.Message);
                }
                // Callers must handle null, which means the file exists but holds no usable
                // configuration.
                return null;
            }
        }
    }
}
