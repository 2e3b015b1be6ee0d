/*
 * Keeps one process-wide registry of controls and functions, each keyed by a 64-bit hash of its
 * id, and links a control to a function on request. All the AssignByName and AssignById overloads
 * build ids and funnel into AssignByIdOrByReference, which finds the control and then the
 * function. Until LifetimeManagement.OnEndInit fires, a request whose control or function cannot
 * yet be found is queued; FlushCommandQueue then replays the queue once and nulls it, so later
 * misses are only logged. Reader-writer locks guard the two dictionaries, and plain locks guard
 * the deprecated-name set and the queue. It also publishes an interpreter command level for
 * diagnostics.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Assigner;

namespace PRIRORA.AssignerLib
{
    public abstract class Assigner : IAssignerInternals
    {
        /// <summary>
        /// Trace source at Information level, so the Verbose messages in the constructor and
        /// FlushCommandQueue are only written when the switch is lowered to admit them.
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("Assigner", SourceLevels.Information);

        /// <summary>
        /// Recursion is allowed on the function lock because RegisterFunction calls
        /// InformServiceOfNewFunction while holding the write lock; an override that looks up a
        /// function on the same thread can then take the read lock again. The control lock uses the
        /// default policy, so re-entering it on one thread throws LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim allFunctionsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly ReaderWriterLockSlim allControlsLock = new ReaderWriterLockSlim();

        private event EventHandler<MsgEventArgs> assignerStatusEvent;

        /// <summary>
        /// Keyed by ControlId.HashU64, so two controls whose ids hash alike count as duplicates in
        /// AddControl.
        /// </summary>
        private readonly Dictionary<ulong, AssignerControl> allControls;
        /// <summary>
        /// Keyed by FunctionId.HashU64; entries are added by RegisterFunction and removed by
        /// RemoveFunction.
        /// </summary>
        private readonly Dictionary<ulong, AssignableFunction> allFunctions;
        /// <summary>
        /// Names that RegisterFunction refuses from now on, guarded by locking the set itself
        /// rather than a reader-writer lock.
        /// </summary>
        private readonly HashSet<string> deprecatedFunctionNames;

        /// <summary>
        /// Running total of Stopwatch ticks and the call count, both updated with Interlocked by
        /// RecordAssignMetrics and read by StatsCmd.
        /// </summary>
        private long sumTimes = 0L;
        private int numTimes = 0;
        /// <summary>
        /// Set once by the constructor, whose assert demands that no other instance exists yet.
        /// </summary>
        private static Assigner theAssigner = null;
        private readonly IAssignerLatencyManager assignerLatencyManager = null;
        private readonly AssignableFunction noFunction;

        /// <summary>
        /// Order matters: the singleton check runs first, the dictionaries and theAssigner are in
        /// place before NoAssignerFunction and the two LED functions are created, and the OnEndInit
        /// hook is added last. The LED functions are not stored here; creating them after
        /// theAssigner is set lets any registration their constructors make reach this instance.
        /// </summary>
        protected Assigner(int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager = null, bool singleThreadInput = false, bool singleThreadOutput = false)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "Creating instance of Assigner...");

            PriroraAssert.Assert(theAssigner == null);

            if (singleThreadInput)
            {
                AssignableFunction.OpenPciture();
            }

            if (singleThreadOutput)
            {
                AssignerControl.AllocateOutline();
            }

            this.assignerLatencyManager = latencyManager;

            PublishCommands();

            allControls = new Dictionary<ulong, AssignerControl>(controlDictionarySize);
            allFunctions = new Dictionary<ulong, AssignableFunction>(functionDictionarySize);

            deprecatedFunctionNames = new HashSet<string>();

            theAssigner = this;

            noFunction = new NoAssignerFunction();

            // Define convenience functions.
            new ReadonlyLedAssignerFunction("LedOff", AssignerRegularity.Global, 0, 0, LedStatus.Off);
            new ReadonlyLedAssignerFunction("LedOn", AssignerRegularity.Global, 0, 0, LedStatus.On);

            // When initialization ends, the deferred assignments collected so far are replayed.
            LifetimeManagement.OnEndInit += OnEndInit;
        }

        /// <summary>
        /// Exposes the private event through explicit accessors, so only this class and its
        /// subclasses (through ReportStatus) can raise it.
        /// </summary>
        public event EventHandler<MsgEventArgs> AssignerStatusEvent
        {
            add => assignerStatusEvent += value;
            remove => assignerStatusEvent -= value;
        }

        private void OnEndInit(object sender, EventArgs e)
        {
            FlushCommandQueue();
        }

        /// <summary>
        /// Null until the first subclass constructor has run.
        /// </summary>
        public static Assigner TheAssigner => theAssigner;

        public AssignableFunction NoFunction => noFunction;

        /// <summary>
        /// The null-conditional invoke makes a report with no subscribers a no-op.
        /// </summary>
        protected void ReportStatus(MsgEventArgs message)
        {
            assignerStatusEvent?.Invoke(this, message);
        }

        public abstract ServerLocation Location { get; }

        /// <summary>
        /// Checks for a duplicate and adds under the write lock, logging both controls and the
        /// stack trace, but throws only after the lock has been released. Example: adding a second
        /// control whose Id.HashU64 equals one already stored leaves the dictionary unchanged and
        /// throws InvalidOperationException.
        /// </summary>
        internal void AddControl(AssignerControl control)
        {
            bool duplicate;
            var id = control.Id.HashU64;
            allControlsLock.EnterWriteLock();
            try
            {
                duplicate = allControls.ContainsKey(id);
                if (!duplicate)
                {
                    allControls.Add(id, control);
                }
                else
                {
                    var registeredControl = allControls[id];
                    Log.TraceEvent(TraceEventType.Error, 0, "allControls already contains key {0}", id);
                    Log.TraceEvent(TraceEventType.Error, 0, "registered control is {0}", registeredControl);
                    Log.TraceEvent(TraceEventType.Error, 0, "new control is {0}", control);
                    Log.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                allControlsLock.ExitWriteLock();
            }
            if (duplicate)
            {
                throw new InvalidOperationException("Attempt to add a duplicate control to the assigner! " + control);
            }
        }

        /// <summary>
        /// Removes by hash under the write lock and throws after releasing it if no control with
        /// that hash was registered.
        /// </summary>
        internal void RemoveControl(AssignerControl control)
        {
            bool found;
            var id = control.Id.HashU64;
            allControlsLock.EnterWriteLock();
            try
            {
                found = allControls.ContainsKey(id);
                if (found)
                {
                    allControls.Remove(id);
                }
            }
            finally
            {
                allControlsLock.ExitWriteLock();
            }
            if (!found)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered Control from the assigner! " + control);
            }
        }

        /// <summary>
        /// Rejects a deprecated name first, under the set's own lock, then checks for a duplicate
        /// hash under the write lock. On success the function is stored and
        /// InformServiceOfNewFunction runs still inside the write lock, so other threads' function
        /// lookups wait until that hook returns. The duplicate exception is thrown outside the
        /// lock.
        /// </summary>
        void IAssignerInternals.RegisterFunction(AssignableFunction function)
        {
            bool duplicate;
            ulong id = function.Id.HashU64;
            lock (deprecatedFunctionNames)
            {
                if (deprecatedFunctionNames.Contains(function.Id.Name))
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "Cannot add a Function called \"{0}\" to the Assigner as the name has been used before.", function.Id.Name);
                    Log.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                    throw new InvalidOperationException("Attempt to add a Function with a deprecated name to the assigner! " + function);
                }
            }
            allFunctionsLock.EnterWriteLock();
            try
            {
                duplicate = allFunctions.ContainsKey(id);
                if (!duplicate)
                {
                    allFunctions.Add(id, function);
                    InformServiceOfNewFunction(function);
                }
                else
                {
                    var registeredFunction = allFunctions[id];
                    Log.TraceEvent(TraceEventType.Error, 0, "allfunctions already contains key {0}", id);
                    Log.TraceEvent(TraceEventType.Error, 0, "registered function is {0}", registeredFunction);
                    Log.TraceEvent(TraceEventType.Error, 0, "new function is {0}", function);
                    Log.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                }
            }
            finally
            {
                allFunctionsLock.ExitWriteLock();
            }
            if (duplicate)
            {
                throw new InvalidOperationException("Attempt to add a duplicate function to the assigner! " + function);
            }
        }

        /// <summary>
        /// Hook for subclasses, empty by default; it runs while the function write lock is held.
        /// </summary>
        protected virtual void InformServiceOfNewFunction(AssignableFunction newFunction) { }

        /// <summary>
        /// Removes by hash and throws if nothing with that hash is registered; the function's name
        /// is not added to the deprecated set.
        /// </summary>
        internal void RemoveFunction(AssignerFunction function)
        {
            bool found;
            var id = function.Id.HashU64;
            allFunctionsLock.EnterWriteLock();
            try
            {
                found = allFunctions.ContainsKey(id);
                if (found)
                {
                    allFunctions.Remove(id);
                }
            }
            finally
            {
                allFunctionsLock.ExitWriteLock();
            }
            if (!found)
            {
                throw new InvalidOperationException("Attempt to remove a non-registered function from the assigner! " + function);
            }
        }

        /// <summary>
        /// Affects only later registrations: a function already registered under this name stays.
        /// Adding the same name twice is harmless.
        /// </summary>
        public void DeprecateFunctionName(string name)
        {
            lock (deprecatedFunctionNames)
            {
                deprecatedFunctionNames.Add(name);
            }
        }

        /// <summary>
        /// Performs the link directly through the control's BatchBuildDrive, with no lookup and no
        /// deferral.
        /// </summary>
        public void Assign(AssignableControl control, AssignableFunction function)
        {
            control.BatchBuildDrive(function);
        }

        #region Name based

        public void AssignByName(ControlId controlId, AssignerControlLocation controlLocation, string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex, AssignerFunctionLocation functionLocation)
        {
            AssignById(controlId, controlLocation, new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), functionLocation);
        }

        public void AssignByName(AssignableControl control, string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex, AssignerFunctionLocation functionLocation)
        {
            AssignById(control, new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), functionLocation);
        }

        /// <summary>
        /// Index 0 of the function named, wherever the assigner finds it (109 KvmCardManager).
        /// </summary>
        public void AssignByName(ControlId controlId, AssignerControlLocation controlLocation, string functionName, AssignerRegularity functionRegularity, int functionRegular)
        {
            // Fills in index 0 and the default function location.
            AssignByName(controlId, controlLocation, functionName, functionRegularity, functionRegular, 0, AssignerFunctionLocation.Default);
        }

        /// <summary>
        /// Index 0 of the function named, wherever the assigner finds it (109 KvmCardManager).
        /// </summary>
        public void AssignByName(AssignableControl control, string functionName, AssignerRegularity functionRegularity, int functionRegular)
        {
            // Same defaults as the ControlId overload above, but the control is passed by
            // reference, so no control lookup happens.
            AssignByName(control, functionName, functionRegularity, functionRegular, 0, AssignerFunctionLocation.Default);
        }

        /// <summary>
        /// The function named, with FunctionId's own defaults for the rest, wherever the assigner finds it.
        /// </summary>
        public void AssignByName(AssignableControl control, string functionName)
        {
            AssignById(control, new FunctionId(functionName), AssignerFunctionLocation.Default);
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            AssignById(new ControlId(controlName, controlRegularity, controlRegular, controlIndex), controlLocation, functionId, functionLocation);
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, AssignerControlLocation controlLocation, AssignableFunction function)
        {
            AssignById(new ControlId(controlName, controlRegularity, controlRegular, controlIndex), controlLocation, function);
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular, AssignerControlLocation controlLocation, string functionName, AssignerRegularity functionRegularity, int functionRegular, AssignerFunctionLocation functionLocation)
        {
            // Uses index 0 for both the control and the function.
            this.AssignByName(controlName, controlRegularity, controlRegular, 0, controlLocation, functionName, functionRegularity, functionRegular, 0, functionLocation);
        }

        public void AssignByName(string controlName, AssignerRegularity controlRegularity, int controlRegular, int controlIndex, AssignerControlLocation controlLocation, string functionName, AssignerRegularity functionRegularity, int functionRegular, int functionIndex, AssignerFunctionLocation functionLocation)
        {
            AssignById(new ControlId(controlName, controlRegularity, controlRegular, controlIndex), controlLocation, new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), functionLocation);
        }
        #endregion

        #region ID based
        public void AssignById(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            AssignByIdOrByReference(controlId, controlLocation, functionId, functionLocation);
        }

        public void AssignById(AssignableControl control, FunctionId functionId, AssignerFunctionLocation functionLocation)
        {
            // The control object is passed through, so AssignByIdOrByReference skips FindControl;
            // its location is recorded as Local.
            AssignByIdOrByReference(control.Id, AssignerControlLocation.Local, functionId, functionLocation, control);
        }

        /// <summary>
        /// The function wherever the assigner finds it.
        /// </summary>
        public void AssignById(AssignableControl control, FunctionId functionId)
        {
            AssignById(control, functionId, AssignerFunctionLocation.Default);
        }

        public void AssignById(ControlId controlId, AssignerControlLocation controlLocation, AssignableFunction function)
        {
            // The function object is passed through, so FindFunction is skipped; its location is
            // recorded as Local, which only shows up in logs and deferred entries.
            AssignByIdOrByReference(controlId, controlLocation, function.Id, AssignerFunctionLocation.Local, null, function);
        }
        #endregion

        /// <summary>
        /// A control or function passed by reference is used as is; otherwise each is looked up,
        /// control first. A missing function queues the request with the caller's control reference
        /// (null if the control was looked up), and a missing control queues it with the caller's
        /// function reference. Any exception is logged with both ids and swallowed unless
        /// ProcessUtil.UnhandledExceptionsTerminateProcess is set. Example: assigning by name
        /// before that function is registered queues the request, and the OnEndInit replay calls
        /// FindFunction again.
        /// </summary>
        protected virtual void AssignByIdOrByReference(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation, AssignableControl control = null, AssignableFunction assignableFunction = null)
        {
            try
            {
                var theControl = control ?? FindControl(controlId);
                if (theControl != null)
                {
                    // We got the control - find the function
                    var theFunction = assignableFunction ?? FindFunction(functionId, functionLocation);
                    if (theFunction != null)
                    {
                        Assign(theControl, theFunction);
                    }
                    else
                    {
                        DeferAssignmentTillFunctionsAreCreated(
                            controlId,
                            controlLocation,
                            functionId,
                            functionLocation,
                            control);
                    }
                }
                else
                {
                    DeferAssignmentTillControlsAreCreated(
                        controlId,
                        controlLocation,
                        functionId,
                        functionLocation,
                        assignableFunction);
                }
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "AssignById FAILED assigning Function:[{0} {1}] -> Control[{2} {3}]", functionId, functionLocation, controlId, controlLocation);
                Log.TraceEvent(TraceEventType.Error, 0, "{0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The caller supplies a Stopwatch.GetTimestamp() taken before the work. The duration is
        /// kept in raw ticks and converted only when StatsCmd prints it. Interlocked keeps each
        /// counter correct when assignments run on several threads.
        /// </summary>
        protected void RecordAssignMetrics(Int64 startTime)
        {
            Int64 duration = Stopwatch.GetTimestamp() - startTime;
            Interlocked.Add(ref this.sumTimes, duration);
            Interlocked.Increment(ref this.numTimes);
        }

        /// <summary>
        /// Takes the read lock, so lookups can run in parallel; returns null when the hash is
        /// absent, because TryGetValue leaves the out value at its default.
        /// </summary>
        protected AssignerControl FindControl(ControlId controlId)
        {
            allControlsLock.EnterReadLock();
            AssignerControl result;
            try
            {
                allControls.TryGetValue(controlId.HashU64, out result);
            }
            finally
            {
                allControlsLock.ExitReadLock();
            }

            return result;
        }

        AssignableFunction IAssignerInternals.FindFunctionLocally(string name, AssignerRegularity functionRegularity, int functionRegular, int functionIndex)
        {
            // Hashes the fields directly without building a FunctionId; it finds the entry only if
            // GetHashCodeU64 yields what FunctionId.HashU64 gives for the same fields.
            var hashU64 = FunctionId.GetHashCodeU64(name, functionRegularity, functionRegular, functionIndex);
            return FindFunctionLocally(hashU64);
        }

        AssignableFunction IAssignerInternals.FindFunctionLocally(FunctionId functionId)
        {
            return FindFunctionLocally(functionId.HashU64);
        }

        /// <summary>
        /// Returns null when no function has that hash.
        /// </summary>
        private AssignableFunction FindFunctionLocally(ulong id)
        {
            allFunctionsLock.EnterReadLock();
            AssignableFunction result;
            try
            {
                allFunctions.TryGetValue(id, out result);
            }
            finally
            {
                allFunctionsLock.ExitReadLock();
            }
            return result;
        }

        int IAssignerInternals.GetControlDictionarySize() { return allControls.Count; }

        int IAssignerInternals.GetFunctionDictionarySize() { return allFunctions.Count; }

        /// <summary>
        /// Subclasses decide how each location is searched; returning null makes
        /// AssignByIdOrByReference defer the request or, after initialization, log it.
        /// </summary>
        protected internal abstract AssignableFunction FindFunction(FunctionId functionId, AssignerFunctionLocation functionLocation);

        #region Deferred Assignment
        /// <summary>
        /// Holds queued requests until FlushCommandQueue swaps it for null; from then on null marks
        /// that initialization is over and nothing more is queued.
        /// </summary>
        private List<DeferredAssignment> deferredWork = new List<DeferredAssignment>();
        private readonly object deferredWorkLock = new object();

        /// <summary>
        /// Snapshot of one request that could not be resolved yet. The defer methods set at most
        /// one of the two object references.
        /// </summary>
        private class DeferredAssignment
        {
            private readonly ControlId controlId;
            private readonly AssignerControlLocation controlLocation;
            private readonly FunctionId functionId;
            private readonly AssignerFunctionLocation functionLocation;
            private readonly AssignableControl control;
            private readonly AssignableFunction assignableFunction;

            public DeferredAssignment(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation, AssignableControl control, AssignableFunction assignableFunction)
            {
                this.controlId = controlId;
                this.controlLocation = controlLocation;
                this.functionId = functionId;
                this.functionLocation = functionLocation;
                this.control = control;
                this.assignableFunction = assignableFunction;
            }

            public ControlId ControlId => controlId;

            public AssignerControlLocation ControlLocation => controlLocation;

            public FunctionId FunctionId => functionId;

            public AssignerFunctionLocation FunctionLocation => functionLocation;

            public AssignableControl Control => control;

            public AssignableFunction AssignableFunction => assignableFunction;
        }

        /// <summary>
        /// Queues the request while initialization is still running; once the queue has been
        /// flushed, it only logs that the function could not be found.
        /// </summary>
        private void DeferAssignmentTillFunctionsAreCreated(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation, AssignableControl assignableControl)
        {
            lock (deferredWorkLock)
            {
                if (deferredWork == null)
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "AssignById could not find function [{0} {1}]", functionId, functionLocation);
                    return;
                }

                deferredWork.Add(new DeferredAssignment(controlId, controlLocation, functionId, functionLocation, assignableControl, null));
            }
        }

        /// <summary>
        /// Counterpart of the method above for a missing control, keeping any function reference
        /// the caller passed in.
        /// </summary>
        private void DeferAssignmentTillControlsAreCreated(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation, AssignableFunction assignableFunction = null)
        {
            lock (deferredWorkLock)
            {
                if (deferredWork == null)
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "AssignById could not find control [{0} {1}]", controlId, controlLocation);
                    return;
                }

                deferredWork.Add(new DeferredAssignment(controlId, controlLocation, functionId, functionLocation, null, assignableFunction));
            }
        }

        /// <summary>
        /// Takes the list and nulls the field under the lock, then replays outside it, because
        /// replaying can call the defer methods, which take the same lock. Since the field is then
        /// null, a request that still fails is logged rather than queued again, so the loop cannot
        /// refill itself. Example: three queued requests, two of which now resolve, give two
        /// assignments and one error log, and the summary still reports 3 because it counts
        /// attempts.
        /// </summary>
        private void FlushCommandQueue()
        {
            List<DeferredAssignment> toProcess;
            lock (deferredWorkLock)
            {
                toProcess = deferredWork;
                deferredWork = null;   // a poison pill to catch further deferred work.
            }

            Log.TraceEvent(TraceEventType.Information, 0, "Making deferred assignments...");
            foreach (var packageContext in toProcess)
            {
                // The check stops the four arguments from being formatted when Verbose tracing is
                // off.
                if (Log.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    Log.TraceEvent(TraceEventType.Verbose, 0, "Making deferred assignment: Function:[{0} {1}] -> Control:[{2} {3}]", packageContext.FunctionId, packageContext.FunctionLocation, packageContext.ControlId, packageContext.ControlLocation);
                }
                AssignByIdOrByReference(
                    packageContext.ControlId,
                    packageContext.ControlLocation,
                    packageContext.FunctionId,
                    packageContext.FunctionLocation,
                    packageContext.Control,
                    packageContext.AssignableFunction);
            }
            Log.TraceEvent(TraceEventType.Information, 0, "Made {0} deferred assignments.", toProcess.Count);
        }
        #endregion

        #region Command Interpreter

        /// <summary>
        /// Command level built by PublishCommands and registered with the interpreter; the property
        /// setter is private, so it is set only there.
        /// </summary>
        private CmdLevel cmdLevel;

        public CmdLevel CmdLevel
        {
            get => cmdLevel;
            private set => cmdLevel = value;
        }

        /// <summary>
        /// Does nothing when no latency manager was supplied.
        /// </summary>
        void IAssignerInternals.SetAssignerLatencyMode(AssignerLatencyMode mode)
        {
            assignerLatencyManager?.SetAssignerLatencyMode(mode);
        }

        /// <summary>
        /// Reports Normal when no latency manager was supplied.
        /// </summary>
        AssignerLatencyMode IAssignerInternals.GetAssignerLatencyMode()
        {
            return assignerLatencyManager?.GetAssignerLatencyMode() ?? AssignerLatencyMode.Normal;
        }

        /// <summary>
        /// Builds the command level and its commands, each bound to a handler in this class or a
        /// static helper, then registers the level with the Interp singleton. It runs in the
        /// constructor before the dictionaries exist, which works because the handlers only run
        /// later, from the interpreter.
        /// </summary>
        private void PublishCommands()
        {
            CmdLevel = new CmdLevel("ASSigner", "Assigner diagnostics");
            CmdLevel.AddCmd(new Cmd("STats", "Show some interesting stats.", StatsCmd));
            CmdLevel.AddCmd(new ListAllFunctionsCommand("LFuncs", "[options] List LOCAL functions (case sensitive). Help for options.", ListLocalFunctions).Cmd);
            CmdLevel.AddCmd(new ListAllControlsCommand("LCons", "[options] List LOCAL controls (case sensitive). Help for options", ListLocalControls).Cmd);
            CmdLevel.AddCmd(new Cmd("FCHist", "Show function control histogram.", FunctionControlHistogramCmd));
            CmdLevel.AddCmd(new Cmd("LAtency", "Set the latency mode",
                new CmdArgsDelegate(LatencyCmd),
                new Argument[] { new MandatoryArgument("latency mode", "Latency Mode") }));
            CmdLevel.AddCmd(new AssignFunctionCommand().Cmd);
            CmdLevel.AddCmd(new Cmd("MESSage", "<message> Send a message using the Assigner's status event", MessageCmd));
            CmdLevel.AddCmd(new Cmd("Touch", "[-e exclude last] Cause the next function actioned to output its details",
                new CmdArgsDelegate(TouchCmd),
                new Argument[]
                {
                    new SwitchArgument('e', "excludeLast", "Exclude the last function shown from being shown again")
                }));
            CmdLevel.AddCmd(new Cmd("NFIDStats", "Show NetworkFunctionId cache stats.", NetworkFunctionId.ShowCacheStats));
            CmdLevel.AddCmd(new Cmd("ShowTOuched", "Show the (local) assigner functions which are touched", ShowTouchedCmd));
            Singleton<Interp>.Instance.AddCmd(CmdLevel);
        }

        /// <summary>
        /// Only entries that are AssignerFunction and whose TouchedBy returns non-null are printed.
        /// Each toucher is cast to SurfaceId and collected in a HashSet, so a surface appears once
        /// per function.
        /// </summary>
        private void ShowTouchedCmd()
        {
            Console.WriteLine("Listing all touched functions and the surfaces touching them:");
            foreach (var f in allFunctions)
            {
                var touchedBy = (f.Value as AssignerFunction)?.TouchedBy();
                if (touchedBy != null)
                {
                    var surfaceIds = new HashSet<SurfaceId>();
                    foreach (var s in touchedBy)
                    {
                        surfaceIds.Add((SurfaceId)s);
                    }
                    Console.WriteLine("Function {0} touched by {1}", f, HashSetExtensions.ToAllString(surfaceIds, null));
                }
            }
        }

        /// <summary>
        /// Sets static flags on AssignableFunction, so the effect is on the whole process rather
        /// than on this instance; with -e the last function shown is also excluded.
        /// </summary>
        private void TouchCmd(UserArgumentValues user)
        {
            if (user.ArgumentIsPresent("excludeLast"))
            {
                AssignableFunction.ExcludeLastShownFromTouchTerminalCommand();
            }
            AssignableFunction.EnableOptions = true;
        }

        /// <summary>
        /// Takes the rest of the command line as the text and raises it to status-event subscribers
        /// with Medium duration.
        /// </summary>
        private void MessageCmd()
        {
            string message = Singleton<Interp>.Instance.RestOfLine();
            Console.WriteLine("Sending message \"{0}\"", message);
            ReportStatus(new MsgEventArgs(message, NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Medium));
        }

        /// <summary>
        /// Virtual so subclasses can extend the output. The average is total milliseconds divided
        /// by the call count; for example, ticks that convert to 60 ms over 20 calls print 3.
        /// </summary>
        protected virtual void StatsCmd()
        {
            Console.WriteLine("Assigner stats:");
            if (assignerLatencyManager != null)
            {
                assignerLatencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("  No latency manager installed...");
            }
            Console.WriteLine("  Number of controls [{0}]", allControls.Count);
            Console.WriteLine("  Number of functions [{0}]", allFunctions.Count);
            Console.WriteLine("  Number of calls to assign by name [{0}]", numTimes);
            Console.WriteLine("  Average time taken for assign by name [{0}ms]", StopwatchHelperFunctions.TimestampTicksToMilliseconds(sumTimes) / numTimes);
            Console.WriteLine("  Total time according to stopwatch [{0}ms]", StopwatchHelperFunctions.TimestampTicksToMilliseconds(sumTimes));
        }

        /// <summary>
        /// Returns a snapshot array of all local functions, or only those the filter passes when
        /// one is given.
        /// </summary>
        private AssignableFunction[] ListLocalFunctions(Filter<AssignableFunction> x)
        {
            lock (allFunctions)
            {
                var r = allFunctions.Values.AsEnumerable<AssignableFunction>();
                return x == null ? r.ToArray() : x(r).ToArray();
            }
        }

        /// <summary>
        /// Same as ListLocalFunctions, but over registered controls.
        /// </summary>
        private AssignableControl[] ListLocalControls(Filter<AssignableControl> x)
        {
            lock (allControls)
            {
                var toret = allControls.Values.AsEnumerable<AssignableControl>();
                return x == null ? toret.ToArray() : x(toret).ToArray();
            }
        }

        /// <summary>
        /// Counts functions by how many controls each has, in 32 buckets; any count of 31 or more
        /// lands in the last bucket, so a function with 40 controls is counted under 31.
        /// </summary>
        private void FunctionControlHistogramCmd()
        {
            int[] fChist = new int[32];
            lock (allFunctions)
            {
                foreach (var f in allFunctions.Values)
                {
                    int bucket = Math.Min(f.NumControls, 31);
                    fChist[bucket]++;
                }
            }
            Console.WriteLine("Num controls per function histogram:");
            for (var x = 0; x < fChist.Length; x++)
            {
                Console.WriteLine(x + " " + fChist[x]);
            }
        }

        /// <summary>
        /// Reads the enum from the mandatory argument, applies it, then prints the manager's
        /// settings; without a manager it only says so.
        /// </summary>
        private void LatencyCmd(UserArgumentValues user)
        {
            AssignerLatencyMode mode = AssignerLatencyMode.Normal;

            user.GetEnumValueForArgument("latency mode", out mode);

            if (assignerLatencyManager != null)
            {
                assignerLatencyManager.SetAssignerLatencyMode(mode);

                Console.WriteLine("Assigner Latency Mode Set:");
                assignerLatencyManager.Show("  ");
            }
            else
            {
                Console.WriteLine("No latency manager installed for this Assigner.");
            }
        }

        /// <summary>
        /// Passes the reason to the manager's LowLatency; a no-op when no manager was supplied.
        /// </summary>
        internal void PutLatency(string reason)
        {
            assignerLatencyManager?.LowLatency(reason);
        }

        #endregion
    }
}
