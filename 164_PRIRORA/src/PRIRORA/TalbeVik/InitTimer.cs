namespace PRIRORA.TalbeVik
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Time initialisation operations, storing name, timestamps and async state.
    /// Normal use would be via a member variable and private init(), thus:
    /// 
    ///     private void Initialise()
    ///     {
    ///         this.initTimer.init(MethodBase.GetCurrentMethod().Name, this.InitMain);
    ///     }
    /// 
    /// Note the GetCurrentMethod().Name method, more efficient if done as a textual constant.
    /// 
    /// If an asynchronous operation is being timed, then ...
    /// 
    ///     private void DhdServiceStart()
    ///     {
    ///         InitData timerData = this.initTimer.InitStart(MethodBase.GetCurrentMethod().Name);
    ///         this.dhdService.Start();
    ///         this.initTimer.InitEnd(timerData);
    ///     }
    /// </summary>
    public class InitTimer
    {
        /// <summary>
        /// Optional instance trace to use
        /// </summary>
        private SeverityTraceSource progressTrace = null;

        /// <summary>
        /// To store start/message/(end) timestamps
        /// </summary>
        private readonly List<InitData> initDataList = new List<InitData>();

        /// <summary>
        /// Indentation level for nested initialisation
        /// </summary>
        private int indentLevel;

        /// <summary>
        /// Create new timer
        /// </summary>
        public InitTimer() 
        {

        }

        /// <summary>
        /// Turn on tracing for each message
        /// </summary>
        /// <param name="traceSource">trace to use</param>
        public void ShowProgress(SeverityTraceSource traceSource)
        {
            this.progressTrace = traceSource;
        }

        /// <summary>
        /// Initialise with timed scoped operation
        /// </summary>
        /// <param name="name">message</param>
        /// <param name="action">code block for method</param>
        public void Init(string name, Action action)
        {
            // If the action throws, InitEnd is skipped, so the step is never recorded and the
            // indent level stays one too high.
            InitData initData = this.InitStart(name);
            action();
            this.InitEnd(initData);
        }

        /// <summary>
        /// Start an externally timed operation
        /// </summary>
        /// <param name="name">message</param>
        /// <returns>initialisation data with timestamp</returns>
        public InitData InitStart(string name)
        {
            // The nesting depth is raised at start and lowered in InitEnd, so nested Init calls
            // record deeper indents. The counter has no lock, so one timer shared across threads
            // can give wrong levels.
            this.indentLevel++;
            var initData = new InitData()
            {
                Name = name,
                StartTime = Stopwatch.GetTimestamp(),
                IndentLevel = this.indentLevel
            };
            
            // Issue message that we're about to do
            if (this.progressTrace != null)
            {
                this.progressTrace.TraceEvent(TraceEventType.Information, 0, "Init '{0}'...", name);
            }

            return initData;
        }

        /// <summary>
        /// Stop the timer and save the result
        /// </summary>
        /// <param name="initData">initialisation data timestamps and message</param>
        /// <remarks>Could be used for to timing async methods</remarks>
        public void InitEnd(InitData initData)
        {
            initData.EndTime = Stopwatch.GetTimestamp();
            // Entries are added when they finish, so nested steps are listed before the step that
            // contains them.
            this.initDataList.Add(initData);
            this.indentLevel--;
        }

        /// <summary>
        /// Output self to main console
        /// </summary>
        public void Show()
        {
            // Max on an empty list throws InvalidOperationException, so Show needs at least one
            // finished step.
            var maxLen = initDataList.Select(element => element.Name.Length).Max();
            Console.WriteLine("Init Times:");
            foreach (var element in initDataList)
            {
                element.WriteToConsole(maxLen);
            }
        }

        /// <summary>
        /// Store details of a single initialisation operation
        /// </summary>
        public class InitData
        {
            /// <summary>
            /// Method/operation name
            /// </summary>
            private string name;

            /// <summary>
            /// Start timestamp
            /// </summary>
            private long startTime;

            /// <summary>
            /// End timestamp
            /// </summary>
            private long endTime;

            /// <summary>
            /// Operation run time, if known
            /// </summary>
            private long? runTime;

            /// <summary>
            /// Did the initialisation operation run asynchronously
            /// </summary>
            private bool asynch;

            /// <summary>
            /// Indentation level for nesting initialise
            /// </summary>
            private int indentLevel;
            
            /// <summary>
            /// Get or set the method name.
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            /// <summary>
            /// Get or set the start timestamp.
            /// </summary>
            public long StartTime
            {
                get { return startTime; }
                set { startTime = value; }
            }

            /// <summary>
            /// Get or set the end timestamp.
            /// </summary>
            public long EndTime
            {
                get { return endTime; }
                set { endTime = value; }
            }

            /// <summary>
            /// Get or set the run time.
            /// </summary>
            public long? RunTime
            {
                get { return runTime; }
                set { runTime = value; }
            }

            /// <summary>
            /// Get or set whether this was an async method.
            /// </summary>
            public bool Asych
            {
                get { return asynch; }
                set { asynch = value; }
            }
            
            /// <summary>
            /// Get or set the indentation level.
            /// </summary>
            public int IndentLevel
            {
                get { return indentLevel; }
                set { indentLevel = value; }
            }

            /// <summary>
            /// Output one line to the main console
            /// </summary>
            /// <param name="maxLen">maximum indentation</param>
            internal void WriteToConsole(int maxLen)
            {
                // PadLeft aligns names to the right, with four extra columns per nesting level.
                // Example: maxLen 10 and level 2 give width 18.
                var name = this.Name.PadLeft(maxLen + (this.IndentLevel * 4));
                Console.WriteLine(
                    "{0} {1} {2} {3}",
                    name,
                    TimeSpan.FromMilliseconds(StopwatchHelperFunctions.TimestampTicksToMilliseconds(this.EndTime - this.StartTime)).ToString(@"mm\:ss\.f", CultureInfo.InvariantCulture),
                    this.Asych ? "=>" : string.Empty,
                    this.RunTime != null
                    ? TimeSpan.FromMilliseconds(StopwatchHelperFunctions.TimestampTicksToMilliseconds(this.RunTime.Value - this.StartTime)).ToString(@"mm\:ss\.f", CultureInfo.InvariantCulture)
                    : string.Empty);
            }
        }
    }
}
