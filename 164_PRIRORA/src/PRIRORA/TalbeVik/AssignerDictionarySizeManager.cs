namespace PRIRORA.TalbeVik
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Manage writing of final Assigner dictionary sizes to .ini file
    /// </summary>
    public class AssignerDictionarySizeManager : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Create new object to manage final dictionary sizes in Assigner
        /// </summary>
        /// <param name="dictionarySizeReporter"></param>
        public AssignerDictionarySizeManager(IReportsAssignerDictionarySizes dictionarySizeReporter)
        {
            this.dictionarySizeReporter = dictionarySizeReporter;
            // The first save happens five minutes after construction, then about once a minute, on
            // a thread-pool thread.
            saveTimer = new Timer(
                this.SaveConfig,
                null,
                300000,
                PRIRORA.UtilsLib.Constants.OneMinuteTimerPeriodInMilliseconds);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Read in Control dictionary size from file
        /// </summary>
        /// <remarks>
        /// Could have competition if we use this in multiple threads.
        /// </remarks>
        /// <returns></returns>
        public static int FetchControlDictionarySizeFromIniFile()
        {
            // If it's not in the file use 100
            int controlDictionarySize = 100;
            // Falls back to 100 when there is no ini file, when the key is missing, or when the
            // stored text does not convert to int.
            IniFile iniFile = IniFileManager.GetProcessIniFile();
            if (iniFile != null)
            {
                if (!iniFile.TryGet(ControlDictionarySizeKey, out controlDictionarySize))
                {
                    // TryGet sets the out value to 0 on failure, so the default has to be put back
                    // here.
                    controlDictionarySize = 100;
                }
            }
            else
            {
                TalbeVikTrace.TraceEvent(TraceEventType.Warning, 0, "Could not get .ini file");
            }

            return controlDictionarySize;
        }

        /// <summary>
        /// Read in Function dictionary size from file
        /// </summary>
        /// <remarks>
        /// Could have competition if we use this in multiple threads.
        /// </remarks>
        /// <returns></returns>
        public static int FetchFunctionDictionarySizeFromIniFile()
        {
            // If it's not in the file use 100
            int functionDictionarySize = 100;
            IniFile iniFile = IniFileManager.GetProcessIniFile();
            if (iniFile != null)
            {
                // Same fallback rule as for the control size: 100 whenever the value cannot be
                // read.
                if (!iniFile.TryGet(FunctionDictionarySizeKey, out functionDictionarySize))
                {
                    functionDictionarySize = 100;
                }
            }
            else
            {
                TalbeVikTrace.TraceEvent(TraceEventType.Warning, 0, "Could not get .ini file");
            }

            return functionDictionarySize;
        }
        
        /// <summary>
        /// Write the dictionary sizes to the config file so they are preserved when we reboot
        /// </summary>
        /// <param name="state"></param>
        private void SaveConfig(object state)
        {
            try
            {
                // Runs on a thread-pool timer thread, so the debug name is set per call and
                // cleared in finally.
                ThreadManager.AddAndSetDebugName("Assigner.StoreSizes");
                
                // See what sizes our dictionaries are.
                int newFunctionDictSize = dictionarySizeReporter.GetFunctionDictionarySize();
                int newControlDictSize = dictionarySizeReporter.GetControlDictionarySize();

                // see if either of them has got bigger
                // don't write them if they've got smaller, because we want to remember the biggest size
                // if Assigner restarts 
                if ((newFunctionDictSize > functionDictionarySize) || (newControlDictSize > controlDictionarySize))
                {
                    // record the new values
                    functionDictionarySize = newFunctionDictSize;
                    // Both values are overwritten together, so one can drop below its earlier
                    // recorded size when only the other grew. Example: cached 50/80, new 60/70,
                    // stored 60/70.
                    controlDictionarySize = newControlDictSize;
                    IniFile iniFile = IniFileManager.GetProcessIniFile();
                    if (iniFile != null)
                    {
                        iniFile.Set(ControlDictionarySizeKey, controlDictionarySize);
                        iniFile.Set(FunctionDictionarySizeKey, functionDictionarySize);
                        // A failed save returns false without throwing, and the cached sizes are
                        // already updated, so that growth is not written again until a size grows
                        // further.
                        iniFile.TrySave();
                    }
                }
            }
            catch (Exception exception)
            {
                // We don't want any unhandled exception.
                TalbeVikTrace.TraceEvent(TraceEventType.Error, 0, "Failed to store collection sizes {0}", exception);
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // Rethrowing from a timer callback is unhandled on the pool thread and ends
                    // the process; otherwise the error is only logged.
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        #endregion
        
        #region IDisposable Members

        /// <summary>
        /// Normal .Net Dispose pattern
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the timer stops further ticks, but a callback already running may
                // still finish.
                saveTimer?.Dispose();
            }
        }

        /// <summary>
        /// Default .Net dispose pattern
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Data Members

        private const string ControlDictionarySizeKey = "AssignerControlDictionarySize";
        private const string FunctionDictionarySizeKey = "AssignerFunctionDictionarySize";

        /// <summary>
        /// Source for objects which we can ask for the dictionary sizes
        /// </summary>
        private readonly IReportsAssignerDictionarySizes dictionarySizeReporter;

        /// <summary>
        /// Final size of function dictionary.
        /// </summary>
        private int functionDictionarySize;

        /// <summary>
        /// Final size of control dictionary
        /// </summary>
        private int controlDictionarySize;

        /// <summary>
        /// Timer for saving the config about once a minute
        /// </summary>
        private Timer saveTimer;

        /// <summary>
        /// Logging
        /// </summary>
        private static readonly SeverityTraceSource TalbeVikTrace = new SeverityTraceSource("AssignerDictionarySizeManagement", SourceLevels.Information);

        #endregion
    }
}
