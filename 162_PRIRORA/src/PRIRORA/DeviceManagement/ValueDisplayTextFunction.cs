using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// ValueDisplayTextFunction sends the display string of a value and, if a timeout is set,
    /// reverts it to an empty string after that time.
    /// </summary>
    public class ValueDisplayTextFunction : ReadonlyStringAssignerFunction, IDisplaysLegendOrValue, IDisposable
    {
        // Get rid of any previous display after this amount of time
        private readonly int? timeout;

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ValueDisplayTextFunction", SourceLevels.Warning);
        static readonly String[] displayNames = new[] { "VDF", "Value Display Func" };

        private System.Threading.Timer progressMessageTimer;

        /// <summary>
        /// Initializes a new ValueDisplayTextFunction instance. 
        /// </summary>
        /// <param name="name">The function Name.</param>
        /// <param name="regularity">The parameter range for this assigner.</param>
        /// <param name="regular">The value of the high end of that range.</param>
        /// <param name="index">The family index.</param>
        /// <param name="msValueDisplayTimeout">How long to display the value before reverting to blank.</param>
        public ValueDisplayTextFunction(string name, AssignerRegularity regularity, int regular, int index, int? msValueDisplayTimeout) : base(name, regularity, regular, index, string.Empty, displayNames)
        {
            this.timeout = msValueDisplayTimeout;
            // Created without a due time, so it does not fire until a value is displayed.
            this.progressMessageTimer = new System.Threading.Timer(RevertTextCallback);
        }

        /// <summary>
        /// Invoked on a timer thread by progressMessageTimer.
        /// </summary>
        /// <param name="state">Unused</param>
        void RevertTextCallback(Object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RevertTextCallback");
                // Runs on a timer thread and can race a new value sent at the same moment.
                this.SendValue(string.Empty);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RevertTextCallback failed with {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    // Rethrowing from a timer callback ends the process.
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs e)
        {}

        void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs e, PrepareEventArgs lastPrepareData, bool isEnabled)
        {
            if (isEnabled)
            {
                this.SendValue(valueDisplayStringGenerator.FullDisplayString(e, lastPrepareData));
                if (this.timeout.HasValue)
                {
                    // Each new value restarts the single-shot countdown, so the text clears only
                    // after the last update.
                    this.progressMessageTimer.Change(this.timeout.Value, Timeout.Infinite);
                }
            }
        }

        // Dispose pattern implementation 
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);           
        }
        
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.progressMessageTimer != null)
                {
                    this.progressMessageTimer.Dispose();
                    // DisplayValue after Dispose with a timeout set would throw on the null timer.
                    this.progressMessageTimer = null;
                }
            }
        }
    }
}
