using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.Blacklight;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace DanteHC.Bridge
{
	/// <summary>
	/// Handles reading and writing of the global Dante HC configuration to a file.
	/// </summary>
	internal static class ConfigurationFileIO
	{
		#region Member data

		/// <summary>
		/// Trace source for configuration file reading and writing.
		/// </summary>
		private static readonly SeverityTraceSource traceSource_g;
        /// <summary>
        /// The file is read from and written to this name inside SystemFilePaths.ConfigFileDir.
        /// </summary>
        public const string ConfigFileName = "DanteHc.config";
        private static readonly string configFileName_g;

		private const int STORE_INDEX = 0;
		#endregion

		#region Methods

		/// <summary>
		/// Static constructor.
		/// </summary>
		static ConfigurationFileIO()
		{
			// Setup the trace source, which is on by default
			traceSource_g = new SeverityTraceSource("DanteHC.Bridge.Config.ConfigurationFileIO", SourceLevels.Information);

			// Make sure config path exists.
		    try
		    {
                // When this fails, the error is traced and configFileName_g stays null, so later
                // file calls fail when they are given that null path.
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
                configFileName_g = Path.Combine(SystemFilePaths.ConfigFileDir, ConfigFileName);
            }
		    catch (Exception e)
		    {
		        traceSource_g.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", e);
            }
		}

		/// <summary>
		/// Creates the serializer used for the configuration file.
		/// </summary>
		private static XmlObjectSerializer CreateSerializer()
		{
			return new DataContractSerializer(typeof(GlobalConfiguration));
		}

		/// <summary>
		/// Writes the Dante HC configuration to the file.
		/// </summary>
		public static void WriteConfiguration(GlobalConfiguration configuration)
		{
			var serializer = CreateSerializer();
			// FileMode.Create truncates the file first, and FileShare.None blocks other access
			// while it is written.
			using (var file = File.Open(configFileName_g, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				serializer.WriteObject(file, configuration);
			}
		}

		/// <summary>
		/// Reads the stored Dante HC configuration from the file.
		/// </summary>
		/// <returns>
		/// The deserialized configuration if it could be loaded, null if something went wrong during deserialization.
		/// </returns>
		public static GlobalConfiguration ReadConfiguration()
		{
			// Check if the file exists
			if (!File.Exists(configFileName_g))
			{
				// No existing configuration, return a new, blank configuration
				var configuration = new GlobalConfiguration();
				// Writes a blank file at once, so the next start reads it back instead of creating
				// a new one.
				WriteConfiguration(configuration);
				return configuration;
			}

			// A configuration file already exists
			XmlObjectSerializer serializer = CreateSerializer();
			using (var file = File.Open(configFileName_g, FileMode.Open, FileAccess.Read))
			{
				try
				{
					// Only a SerializationException is caught; IO and other errors reach the
					// caller.
					return (GlobalConfiguration)serializer.ReadObject(file);
				}
				catch (SerializationException e)
				{
					// The serialized Dante HC configuration was probably malformed when serialized across versions
					traceSource_g.TraceEvent(TraceEventType.Error, STORE_INDEX, "Failed to deserialize Dante HC config from file: {0}.", e.Message);
					// The caller gets null in place of a configuration, and the file is left as it
					// was.
					return null;
				}
			}
		}
		#endregion
	}
}
