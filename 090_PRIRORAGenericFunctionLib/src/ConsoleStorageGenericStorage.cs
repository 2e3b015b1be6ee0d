using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Exposes an implementation of <see cref="GenericStorage"/> that stores the values of each mapped 
    /// <see cref="GenericFunction"/> in a single collection of key-value pairs in a file in the folder named by
    /// <see cref="SystemFilePaths.ConfigFileDir"/>.  The filename is based on the name of the running executable.
    /// </summary>
    public class ConsoleStorageGenericStorage : FileStorageGenericStorage
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ConsoleStorageGenericStorage", SourceLevels.Information);
        /// <summary>
        /// One file is shared by every instance in the process; each constructor adds itself to
        /// this file storage.
        /// </summary>
        private static readonly FileStorage s_fileStorage;

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <remarks>
        /// Call <see cref="LoadValuesFromFile"/> to load the stored values and <see cref="PrepareForShutdown"/> as you terminate your program.
        /// </remarks>
        public ConsoleStorageGenericStorage(GenericFunction genericFunction) : base(genericFunction)
        {
            s_fileStorage.Add(this);
        }

        /// <summary>
        /// Runs before the first instance is created, so the shell commands and the file path exist
        /// before anything is added.
        /// </summary>
        static ConsoleStorageGenericStorage()
        {
            RegisterCommands();
            try
            {
                // A failure is only traced. Storage is still created, and reading or writing the
                // file may fail later.
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            }
            catch (Exception exception)
            {
                s_trace.TraceEvent(TraceEventType.Error, "Unable to create config file directory with {0}", exception);
            }

            string name = ProcessUtil.ExecutableName;
            if (string.Equals(name, "LiveAudioServer", StringComparison.Ordinal))
            {
                // LiveAudioServer shares the storage file of AudioServer.
                name = "AudioServer";
            }

            else if (string.Equals(name, "BroadcastFrontPanel", StringComparison.Ordinal))
            {
                // This executable shares the storage file of MainMenu.
                name = "MainMenu";
            }

            // The file name is the mapped executable name followed by "ConsoleStorage.cfg".
            var str = Path.Combine(SystemFilePaths.ConfigFileDir, name + "ConsoleStorage" + ".cfg");
            s_fileStorage = new FileStorage(
                new SeverityTraceSource("ConsoleStorageGenericStorage.FileStorage", SourceLevels.Information), str);
        }
        
        /// <summary>
        /// Reloads the stored values from the config file for all <see cref="ConsoleStorageGenericStorage"/> objects, 
        /// then raises <see cref="InitialisedFromFile"/>.
        /// </summary>
        public static void LoadValuesFromFile()
        {
			// The event is raised only after every instance has loaded its values.
			s_fileStorage.LoadValuesFromFile(null);
			InitialisedFromFile?.Invoke(null, EventArgs.Empty);
        }

		/// <summary>
		/// Manually trigger the configuration storage process before shutdown.
		/// </summary>
		public static void PrepareForShutdown()
		{
			s_fileStorage.PrepareForShutdown();
		}

        /// <summary>
        /// Same steps as LoadValuesFromFile, run from the shell command.
        /// </summary>
        private static void LoadCommand()
        {
            s_fileStorage.LoadValuesFromFile(null);
            InitialisedFromFile?.Invoke(null, EventArgs.Empty);
        }

        private static void SaveCommand() => s_fileStorage.SaveValuesToFile(null);

		/// <summary>
		/// Public event raised after the values have been loaded from the file.
		/// </summary>
		public static event EventHandler InitialisedFromFile;
        
        /// <summary>
        /// Registers the shell commands that load and save the stored values.
        /// </summary>
        private static void RegisterCommands()
        {
            CmdLevel handle = new CmdLevel("CSGS", "Console Storage Generic Storage");
            handle.AddCmd(new Cmd("LOAD", "Loads all settings associated with CSGS", LoadCommand));
            handle.AddCmd(new Cmd("SAVE", "Saves all settings associated with CSGS", SaveCommand));
            // Registered with the shared interpreter once per process, from the static
            // constructor.
            Singleton<Interp>.Instance.AddCmd(handle);
            
        }

		
        protected override FileStorage GetFileStorage()
        {
            return s_fileStorage;
        }
    }
}
