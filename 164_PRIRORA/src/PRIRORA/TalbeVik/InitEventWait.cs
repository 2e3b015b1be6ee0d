namespace PRIRORA.TalbeVik
{
    using System.Threading;

    using global::PRIRORA.Severity;

    using System.Text;

    /// <summary>
    /// Initialisation action element to wait for an event.
    /// </summary>
    public class InitEventWait : IPerformsInit
    {
         #region Constructors

        /// <summary>
        /// Constructor for this element.
        /// </summary>
        /// <param name="initTrace">Trace source for reporting initialisation</param>
        /// <param name="eventName"></param>
        /// <param name="autoResetEvent">Event used to synchronise initialisation in different elements of init section tree.</param>
        internal InitEventWait(SeverityTraceSource initTrace, string eventName, AutoResetEvent autoResetEvent)
        {
            this.initTrace = initTrace;
            this.name = "InitEventWait: " + eventName;
            this.autoResetEvent = autoResetEvent;
        }

        #endregion

        #region Private Properties
        /// <summary>
        /// The trace source for reporting initialisation.
        /// </summary>
        private SeverityTraceSource InitTrace => initTrace;

        #endregion

        #region IPerformsInit Members
        /// <summary>
        /// Descriptive name of this initialisation element.
        /// </summary>
        public string Name => name;

        /// <summary>
        /// Event used to synchronise initialisation in different threads.
        /// </summary>
        private AutoResetEvent AutoResetEvent => autoResetEvent;

        /// <summary>
        /// Performs the initialisation on this element.
        /// Waits on and then resets AutoResetEvent.
        /// </summary>
        /// <param name="parameters">Not used.</param>
        public void PerformInit(InitParameters parameters)
        {
            InitTrace.TraceInformation("'" + Name + "': waiting");
            // Blocks with no timeout, so a signal element that never runs, for example after an
            // earlier step throws, hangs this thread.
            AutoResetEvent.WaitOne();
            InitTrace.TraceInformation("'" + Name + "': continuing");
            // The auto-reset event has already cleared itself on release; this Reset also drops
            // any second Set that arrived in between.
            AutoResetEvent.Reset();
        }

        /// <summary>
        /// Output the contents of this initialisation section.
        /// </summary>
        /// <param name="stringBuilder">destination</param>
        /// <param name="prefix">a string to prepend to all lines</param>
        public void Print(StringBuilder stringBuilder, string prefix = "")
        {
            stringBuilder.Append(prefix).AppendLine(Name);
        }
        #endregion

        #region Data Members

        /// <summary>
        /// The trace source for reporting initialisation.
        /// </summary>
        private readonly SeverityTraceSource initTrace;

        /// <summary>
        /// Descriptive name of this initialisation element.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Event used to synchronise initialisation in different threads.
        /// </summary>
        private readonly System.Threading.AutoResetEvent autoResetEvent;
        #endregion
    }
}
