using System;
using DanteHC.Bridge;

namespace PRIRORA.DanteHC.Bridge.Config
{
    public static class HcDevicesConfigurationProvider
    {
		/// <summary>
		/// Retrieve the global configuration.
		/// </summary>
	    public static GlobalConfiguration GlobalConfiguration
	    {
			get { return globalConfiguration_g; }
	    }

		/// <summary>
		/// Singleton
		/// </summary>
		private static readonly GlobalConfiguration globalConfiguration_g;

		/// <summary>
		/// Static constructor
		/// </summary>
		static HcDevicesConfigurationProvider()
		{
			// This is null when the file does not deserialize; every consumer then receives null.
			globalConfiguration_g = ConfigurationFileIO.ReadConfiguration();

            // On start-up, write back the configuration to the file. We do this to make sure that the initial write of the configuration
            // to file is of the correct format, i.e. if the serialized configuration is written back all default initialized members will
            // have the correct values.
            if (GlobalConfiguration != null)
            {
                // Every configuration change is written to the file from here on.
                GlobalConfiguration.ConfigurationChanged += ConfigurationChangedHandler;
                // The file is rewritten with the current serialized form, so members that were
                // missing from an older file are written with their default values.
                WriteGlobalConfiguration();
            }
        }

        /// <summary>
        /// Called when configuration changes, persisting it to disc.
        /// </summary>
        private static void ConfigurationChangedHandler(object sender, EventArgs e)
        {
            WriteGlobalConfiguration();
        }

        /// <summary>
        /// Writes the current global configuration out to disc.
        /// </summary>
        private static void WriteGlobalConfiguration()
        {
            ConfigurationFileIO.WriteConfiguration(GlobalConfiguration);
        }
	}
}
