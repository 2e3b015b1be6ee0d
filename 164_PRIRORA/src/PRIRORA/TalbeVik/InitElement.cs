namespace PRIRORA.TalbeVik
{
    using System.Diagnostics;
    using System.Text;

    using global::PRIRORA.Severity;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Initialisation element containing a single named action.
    /// </summary>
    public class InitElement : IPerformsInit
    {
        #region Constructors

        /// <summary>
        /// Create an object which performs some initialisation
        /// </summary>
        /// <param name="initTrace">trace source</param>
        /// <param name="timer">initialisation time recorder</param>
        /// <param name="name">name of this action, bound by brackets in configuration files, used by other actions to register before/after themselves with reference to this name.</param>
        /// <param name="impl">the method to execute</param>
        public InitElement(SeverityTraceSource initTrace, InitTimer timer, string name, InitElementImpl impl)
        {
            this.initTrace = initTrace;
            this.initTimer = timer;
            this.name = name;
            this.impl = impl;
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Get the trace source to use
        /// </summary>
        private SeverityTraceSource InitTrace => initTrace;

        /// <summary>
        /// Get the timer which records how long our action takes
        /// </summary>
        private InitTimer InitTimer => initTimer;

        /// <summary>
        /// Get the impl
        /// </summary>
        private InitElementImpl Impl => impl;

        #endregion

        #region IPerformsInit Members

        /// <summary>
        /// Get the name of an initialiser object.
        /// </summary>
        public string Name => name;

        /// <summary>
        /// Perform our action
        /// </summary>
        public void PerformInit(InitParameters parameters)
        {
            try
            {
                this.InitTrace.TraceInformation(this.Name);
                // The work is timed through InitTimer, so the step shows up in the timer's report
                // under this element's name.
                this.InitTimer.Init(this.Name, () => this.Impl(parameters));
            }
            catch (System.Exception exception)
            {
                // The assert reports which step failed, and the exception is still rethrown so the
                // enclosing section sees the failure.
                PriroraAssert.Assert(false, $"InitElement '{this.Name}': Initialisation failed with {exception}");
                throw;
            }
        }

        /// <summary>
        /// Print the finalised initialisation operations in order
        /// </summary>
        /// <param name="stringBuilder"></param>
        /// <param name="prefix"></param>
        public void Print(StringBuilder stringBuilder, string prefix="")
        {
            // One line per element, indented by whatever prefix the owning section passes down.
            stringBuilder.Append(prefix).AppendLine(this.Name);
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Trace source for reporting initialisation stages
        /// </summary>
        private readonly SeverityTraceSource initTrace;

        /// <summary>
        /// Initialisation time recorder
        /// </summary>
        private readonly InitTimer initTimer;

        /// <summary>
        /// Name of this initialiser action, needed for registering before/
        /// after it.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// The method to perform our action.
        /// </summary>
        private readonly InitElementImpl impl;
        #endregion
    }
}
