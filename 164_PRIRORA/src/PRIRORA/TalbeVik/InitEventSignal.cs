namespace PRIRORA.TalbeVik
{
    using System.Threading;
    using PRIRORA.Severity;

    using System.Text;

    /// <summary>
    /// Initialisation action element to set an event, used to allow another element to
    /// perform. This element is either a single element which has number of collaborating
    /// action elements which are in different threads, or it has other InitSections with a separate
    /// thread to this one.
    /// Methods for creating an initialiser InitEventSignal and initialiser InitEventWait elements.
    /// The two created elements operate with the same underling event,
    /// allowing the initialisation actions associated with the respective elements
    /// to proceed in different threads, but appear in the same order in the single InitSection initialiser list.
    /// </summary>
    public static class InitEventSignalWait
    {
        /// <summary>
        /// Create an event signal and waiter element
        /// </summary>
        /// <param name="initTrace"></param>
        /// <param name="eventName"></param>
        /// <param name="initEventSignal"></param>
        /// <param name="initEventWait"></param>
        public static void CreateSignalAndWaitPair(SeverityTraceSource initTrace, string eventName, out InitEventSignal initEventSignal, out InitEventWait initEventWait)
        {
            // The event is created unsignalled and shared by both elements, so the waiter blocks
            // until the signal element runs. An auto-reset event lets exactly one WaitOne through
            // per Set.
            var autoResetEvent = new AutoResetEvent(false);
            initEventSignal = new InitEventSignal(initTrace, eventName, autoResetEvent);
            initEventWait = new InitEventWait(initTrace, eventName, autoResetEvent);
        }
    }

    /// <summary>
    /// setter in same thread
    /// Initialisation action element to set an event.
    /// </summary>
    public class InitEventSignal : IPerformsInit
    {
        #region Contructors

        /// <summary>
        /// Create an initialisation element which sets an event.
        /// </summary>
        /// <param name="initTrace">The trace source for reporting initialisation.</param>
        /// <param name="eventName"></param>
        /// <param name="autoResetEvent">The event to set in PerformInit</param>
        internal InitEventSignal(SeverityTraceSource initTrace, string eventName, AutoResetEvent autoResetEvent)
        {
            this.initTrace = initTrace;
            // Signal and wait names share the event name with different prefixes, so both show up
            // as a pair in printed lists and traces.
            this.name = "InitEventSignal: " + eventName;
            this.autoResetEvent = autoResetEvent;
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The trace source for reporting initialisation.
        /// </summary>
        private SeverityTraceSource InitTrace => initTrace;

        /// <summary>
        /// Get the event to set in PerformInit.
        /// </summary>
        private AutoResetEvent AutoResetEvent => autoResetEvent;

        #endregion

        #region IPerformsInit Members

        /// <summary>
        /// Get name of this initialiser instance.
        /// </summary>
        public string Name => name;

        /// <summary>
        /// Performs the initialisation on this element.
        /// Signals AutoResetEvent.
        /// </summary>
        /// <param name="parameters"></param>
        public void PerformInit(InitParameters parameters)
        {
            InitTrace.TraceInformation(Name + ": signalling");
            // If Set runs before the waiter arrives, the event stays signalled and the later
            // WaitOne returns at once.
            AutoResetEvent.Set();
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
