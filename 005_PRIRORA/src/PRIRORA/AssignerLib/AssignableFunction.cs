/*
 * Connects one assignable function to the controls assigned to it. Controls are added and removed
 * through OpenReference and SearchStub, values go out to them through SendToDisplays, and input
 * comes back through ConnectAddin into the abstract Input. The control list is guarded by a lock
 * object shared by every function. Loops work on a copied snapshot, and DeleteBuilder waits on the
 * count of snapshots still outstanding. Prepare data is collated by derived classes on the first
 * assignment, and each control gets a clone of it. Once OpenPciture has run, input passed to
 * ConnectAddin goes onto one static queue instead of straight to Input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace PRIRORA.AssignerLib
{
    public abstract class AssignableFunction
    {
        /// <summary>
        /// A single static instance, so every caller of NoValueEventArgs gets the same object.
        /// </summary>
        private static readonly ValueEventArgs NoValue =  new ValueEventArgs();

        /// <summary>
        /// Static, so one lock serialises control-list access across all functions, not per
        /// instance.
        /// </summary>
        private static readonly object _functionListLockObject = new object();

        private readonly FunctionId _id;
        /// <summary>
        /// Null whenever no control is assigned. AddControl creates it with capacity 1 and
        /// SearchStub sets it back to null when the last control goes, so NumControls and ListMenu
        /// treat null as empty.
        /// </summary>
        private List<AssignableControl> _functionList;

        /// <summary>
        /// Null until the first OpenReference on a ready function collates it; AssignerFunction
        /// refreshes prepare data only once it is non-null.
        /// </summary>
        private PrepareEventArgs _prepareData;

        /// <summary>
        /// Holds a clone made in SendToDisplays, so later changes to the caller's object don't
        /// reach it. Null means nothing is sent on assignment or preparation.
        /// </summary>
        private ValueEventArgs _lastDisplayedValue;
        /// <summary>
        /// Counts snapshots taken by GetConnectedControls and not yet released; DeleteBuilder waits
        /// for it to drop to zero.
        /// </summary>
        private byte _functionListLockCount;
        /// <summary>
        /// Set through EnableOptions. ConnectAddin prints the next non-programmatic input of a
        /// function not in UntouchableList and then clears the flag, so each setting prints at most
        /// one function.
        /// </summary>
        private static bool _toggleVerboseOutput;
        /// <summary>
        /// The function last printed that way; ExcludeLastShownFromTouchTerminalCommand adds it to
        /// UntouchableList.
        /// </summary>
        private static AssignableFunction _saveLastFunction;

        /// <summary>
        /// The control that last passed input through ConnectAddin. SendMessage replies only to it,
        /// and ListMenu marks it with an arrow.
        /// </summary>
        private AssignableControl _lastControl;

        /// <summary>
        /// PrepareAllControls tests only for CallDisplay, so every other member, InvalidateData
        /// included, prepares the controls without sending the last value.
        /// </summary>
        protected enum PrepareDisplayAction
        {
            CallDisplay,
            DontCallDisplay,
            // Prepares the controls only; their display comes with the next value.
            PrepareControl = DontCallDisplay,
            // Named by the graphics assigner (092).
            InvalidateData,
        }

        private static readonly SeverityTraceSource ClassTraceSource =
            new SeverityTraceSource("AssignableFunction");

        /// <summary>
        /// Called with each input, either directly from ConnectAddin or, once OpenPciture has run,
        /// from the queue through ProcessQueuedInput.
        /// </summary>
        protected internal abstract void Input(ValueEventArgs e);

        /// <summary>
        /// </summary>
        /// <param name="name">Unique name of this function.</param>
        /// <param name="regularity">Whether or not the function is regular.</param>
        /// <param name="regular">A number that specifies which function group this assignable function belongs to.</param>
        /// <param name="index">An index that classifies this function.</param>
        /// <param name="initVal">Initial value for the function.</param>
        protected AssignableFunction(string name, AssignerRegularity regularity, int regular, int index,
                                     ValueEventArgs initVal) : this(new FunctionId(name, regularity, regular, index), initVal)
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="functionId">Unique functionId of this function.</param>
        /// <param name="initVal">Initial value for the function.</param>
        protected AssignableFunction(FunctionId functionId, ValueEventArgs initVal)
        {
            _id = functionId;
            _functionList = null;
            // initVal is stored as given, without the clone SendToDisplays makes. A non-null one
            // is sent to controls assigned before any SendToDisplays call.
            _lastDisplayedValue = initVal;
        }

        public static ValueEventArgs NoValueEventArgs => NoValue;

        public FunctionId Id => _id;

        public string Name => Id.Name;

        public AssignerRegularity Regularity => Id.Regularity;

        public int Regular => Id.Regular;

        public int Index => Id.Index;

        protected PrepareEventArgs PrepareData
        {
            get { return _prepareData; }
            set { _prepareData = value; }
        }

        private AssignableControl LastControl
        {
            get { return _lastControl; }
            set { _lastControl = value; }
        }

        public ValueEventArgs LastDisplayedValue => _lastDisplayedValue;

        /// <summary>Whether a newly assigned control is sent the last displayed value at once.</summary>
        protected bool SentToDisplaysOnAssignment { get; set; } = true;

        /// <summary>
        /// Write-only; setting it true arms the one-shot printout in ConnectAddin.
        /// </summary>
        internal static bool EnableOptions
        {
            set { _toggleVerboseOutput = value; }
        }

        /// <summary>
        /// Static set of functions that the verbose printout in ConnectAddin skips, shared by all
        /// functions.
        /// </summary>
        private static readonly HashSet<AssignableFunction> UntouchableList = new HashSet<AssignableFunction>();

        public void ExcludeFromTouchTerminalCommand()
        {
            UntouchableList.Add(this);
        }

        public static void ExcludeLastShownFromTouchTerminalCommand()
        {
            Console.WriteLine(@"Adding last function shown to untouchables....");
            UntouchableList.Add(_saveLastFunction);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString(), 128);
            sb.Append(" ID: ").Append(Id);
            return sb.ToString();
        }

        public void ShowIdAndType(string preamble)
        {
            Console.WriteLine(@"{0}Name: ""{1}""  Regularity: {2}  Regular: {3}  Index: {4}", preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
            Console.WriteLine(@"{0}Type: {1}", preamble, GetType());
        }

        public virtual void Show(string preamble)
        {
            ShowAssignableFunction(preamble);
            
        }

        /// <summary>
        /// Builds the assigned control ids, each in parentheses and separated by commas, for
        /// example "(A), (B)" for two controls. It returns an empty string when none are assigned.
        /// The snapshot is released in finally, so the pending count drops even if formatting
        /// throws.
        /// </summary>
        public string GetAssignedControlsString()
        {
            string result = string.Empty;
            var connectedControls = GetConnectedControls();
            if (connectedControls != null)
            {
                try
                {
                    var controlList = connectedControls.ToList();
                    if (controlList.Count > 0)
                    {
                        result = controlList.Select(control => control.Id)
                                            .Aggregate(string.Empty,
                                                       (current, controlId) =>
                                                           AppendControlId(current, controlId));
                    }
                }
                finally
                {
                    ReleaseConnectedControls();
                }
            }
            return result;
        }

        /// <summary>
        /// Aggregate is seeded with the empty string, so the first id gets no leading separator.
        /// </summary>
        private static string AppendControlId(string current, ControlId controlId)
        {
            if (!string.IsNullOrEmpty(current))
            {
                return current + ", (" + controlId.ToString() + ")";
            }
            return "(" + controlId.ToString() + ")";
        }

        /// <summary>
        /// Prints the id, the connected controls, the prepare data and the last value to the
        /// console for diagnostics.
        /// </summary>
        protected void ShowAssignableFunction(string preamble)
        {
            ShowIdAndType(preamble);

            if (_functionList != null && _functionList.Count > 0)
            {
                Console.WriteLine(@"{0}Connected controls:", preamble);
                Console.Write(@"{0}", ListMenu(preamble + "  "));
            }
            else
            {
                Console.WriteLine(@"{0}No controls connected.", preamble);
            }

            if (PrepareData != null)
            {
                Console.WriteLine(@"{0}Prepare data:", preamble);
                Console.WriteLine(@"{0}  {1}", preamble, PrepareData);
            }
            else
            {
                Console.WriteLine(@"{0}No prepare data - never prepared?", preamble);
            }

            if (LastDisplayedValue != null)
            {
                Console.WriteLine(@"{0}Last displayed value:", preamble);
                Console.WriteLine(@"{0}  {1}", preamble, LastDisplayedValue);
            }
            else
            {
                Console.WriteLine(@"{0}No last displayed value.", preamble);
            }
        }

        /// <summary>
        /// Returns a copy of the control list taken under the lock, or null when none are assigned.
        /// Each non-null result raises the pending count and must be matched by
        /// ReleaseConnectedControls, as every caller here does in a finally block. Working on the
        /// copy lets controls be added or removed while callers loop.
        /// </summary>
        private IEnumerable<AssignableControl> GetConnectedControls()
        {
            List<AssignableControl> list = null;

            lock (_functionListLockObject)
            {
                if (_functionList != null)
                {
                    list = new List<AssignableControl>(_functionList);
                    _functionListLockCount++;
                }
            }

            return list;
        }

        private void ReleaseConnectedControls()
        {
            lock (_functionListLockObject)
            {
                // The guard keeps the byte count from wrapping below zero on an unmatched release.
                if (_functionListLockCount > 0)
                {
                    _functionListLockCount--;
                }
            }
        }

        /// <summary>
        /// The assigner's NoFunction placeholder never records its controls, yet ControlAdded still
        /// runs for it.
        /// </summary>
        private void AddControl(AssignableControl control)
        {
            if (!ReferenceEquals(this, Assigner.TheAssigner.NoFunction))
            {
                lock (_functionListLockObject)
                {
                    if (_functionList == null)
                    {
                        _functionList = new List<AssignableControl>(1);
                    }
                    _functionList.Add(control);
                }
            }
            ControlAdded();
        }

        protected virtual void ControlAdded()
        {
        }

        protected virtual void CollatePrepareData()
        {
        }

        protected virtual void CheckPrepare()
        {
        }

        /// <summary>
        /// Adds the control first. If the function is ready, it collates and checks prepare data
        /// the first time only, then sends the control its own clone as a template. After that it
        /// sends the last displayed value when there is one and SentToDisplaysOnAssignment allows
        /// it. When FunctionReady is false the control is recorded but gets no template here.
        /// </summary>
        internal void OpenReference(AssignableControl control)
        {
            PriroraAssert.Assert(control != null);

            AddControl(control);

            if (FunctionReady())
            {
                // Collation happens here only once; later changes reach PrepareData through the
                // refresh in the derived class.
                if (PrepareData == null)
                {
                    CollatePrepareData();
                    CheckPrepare();
                }

                if (PrepareData != null)
                {
                    // Each control gets its own clone, so no control shares the prepare data
                    // object with the function or with another control.
                    control.AddTemplate((PrepareEventArgs)PrepareData.Clone());

                    if (_lastDisplayedValue != null && SentToDisplaysOnAssignment)
                    {
                        control.DisableSelection(_lastDisplayedValue);
                    }
                }
                else
                {
                    ClassTraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find prepare data for function {0}", this);
                }
            }
        }

        /// <summary>
        /// Removes the control, which does nothing if it isn't listed, and drops the list to null
        /// when it empties. ControlRemoved runs even for NoFunction.
        /// </summary>
        internal void SearchStub(AssignableControl control)
        {
            if (!ReferenceEquals(this, Assigner.TheAssigner.NoFunction))
            {
                lock (_functionListLockObject)
                {
                    if (_functionList != null)
                    {
                        _functionList.Remove(control);
                        if (_functionList.Count == 0)
                        {
                            _functionList = null;
                        }
                    }
                }
            }

            ControlRemoved();
        }

        protected virtual void ControlRemoved()
        {
            
        }

        /// <summary>
        /// Returns at once when nothing is pending. Otherwise it sleeps 1 ms at a time until the
        /// pending count is zero or about 1000 ms of tick count have passed. It then logs the
        /// number of loops, plus an error if the deadline passed. For example, with TickCount 5000
        /// on entry, the loop stops by 6000 at the latest.
        /// </summary>
        internal void DeleteBuilder()
        {
            if (_functionListLockCount != 0)
            {
                int timeoutCount = Environment.TickCount + 1000;
                int spinCount = 0;

                while (_functionListLockCount > 0 && Environment.TickCount < timeoutCount)
                {
                    Thread.Sleep(1);
                    spinCount++;
                }

                ClassTraceSource.TraceEvent(TraceEventType.Information, 0,
                                            @"WaitForPendingUpdates: Looped {0} times waiting for pending updates.", spinCount);
               
                if (Environment.TickCount > timeoutCount)
                {
                    ClassTraceSource.TraceEvent(TraceEventType.Error, 0,
                              @"WaitForPendingUpdates: Timed out waiting for pending updates to complete.");
                }
            }
        }

        /// <summary>
        /// Gets the number of controls currently associated with this function
        /// </summary>
        public int NumControls
        {
            get
            {
                lock (_functionListLockObject)
                {
                    return _functionList?.Count ?? 0;
                }
            }
        }

        /// <summary>
        /// Lists each assigned control on its own prefixed line ending in CRLF, with "-&gt;" before
        /// the control that last gave input. It returns an empty string when none are assigned and
        /// runs under the shared lock.
        /// </summary>
        internal string ListMenu(string prefix)
        {
            lock (_functionListLockObject)
            {
                if (_functionList == null)
                {
                    return string.Empty;
                }

                StringBuilder sb = new StringBuilder();

                foreach (var control in _functionList)
                {
                    if (ReferenceEquals(control, _lastControl))
                    {
                        sb.Append(prefix).Append(@"->").Append(control).Append("\r\n");
                    }
                    else
                    {
                        sb.Append(prefix).Append(control).Append("\r\n");
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Prepares all controls connected to this Function.
        /// </summary>
        protected void PrepareAllControls(PrepareDisplayAction displayAction = PrepareDisplayAction.CallDisplay)
        {
            // Sends each assigned control a fresh clone of PrepareData and, for CallDisplay only,
            // the last displayed value. PrepareData must already be set; AssignerFunction calls
            // this only after collating it. An exception from one control is logged and the loop
            // goes on to the next. When ProcessUtil.UnhandledExceptionsTerminateProcess is set,
            // the exception is rethrown instead, after the finally releases the snapshot.
            var connectedControls = GetConnectedControls();

            if (connectedControls != null)
            {
                try
                {
                    foreach (var control in connectedControls)
                    {
                        try
                        {
                            control.AddTemplate((PrepareEventArgs) PrepareData.Clone());
                            if ((displayAction == PrepareDisplayAction.CallDisplay) && (_lastDisplayedValue != null))
                            {
                                control.DisableSelection(_lastDisplayedValue);
                            }
                        }
                        catch (Exception e)
                        {
                            ClassTraceSource.TraceEvent(TraceEventType.Error, "{0}: PrepareAllControls updating {1} got exception: {2}", this, control, e);

                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseConnectedControls();
                }
            }
        }

        /// <summary>
        /// Calls BuildForm on every assigned control. Unlike the display loops, an exception here
        /// stops the loop and propagates.
        /// </summary>
        public void ProcessDisconnectAllControls()
        {
            var connectedControls = GetConnectedControls();

            if (connectedControls != null)
            {
                try
                {
                    foreach (var control in connectedControls)
                    {
                        control.BuildForm();
                    }
                }
                finally
                {
                    ReleaseConnectedControls();
                }
            }
        }

        /// <summary>
        /// Gates OpenReference: while it returns false, controls are recorded but get no prepare
        /// data or value.
        /// </summary>
        protected virtual bool FunctionReady()
        {
            return true;
        }

        /// <summary>
        /// Clones the value before storing it, then sends the stored copy to every control; e must
        /// be non-null.
        /// </summary>
        public virtual void SendToDisplays(ValueEventArgs e)
        {
            _lastDisplayedValue = (ValueEventArgs)e.Clone();
            DisplayOnAllControls();
        }

        /// <summary>
        /// After this, new assignments and CallDisplay preparations send no value until the next
        /// SendToDisplays.
        /// </summary>
        protected void ClearLastDisplayedValueWithoutSending()
        {
            _lastDisplayedValue = null;
        }

        /// <summary>
        /// Per-control errors are handled as in PrepareAllControls: logged and skipped, or rethrown
        /// when UnhandledExceptionsTerminateProcess is set.
        /// </summary>
        private void DisplayOnAllControls()
        {
            var connectedControls = GetConnectedControls();

            if (connectedControls != null)
            {
                try
                {
                    foreach (var control in connectedControls)
                    {
                        try
                        {
                            control.DisableSelection(_lastDisplayedValue);
                        }
                        catch (Exception e)
                        {
                            ClassTraceSource.TraceEvent(TraceEventType.Error, "{0}: TimedDisplay on {1} of value {2} got exception: {3}", this, control, _lastDisplayedValue, e);

                            if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                            {
                                throw;
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseConnectedControls();
                }
            }
        }

        /// <summary>
        /// Only the control that last gave input gets the message; nothing is sent before any input
        /// has arrived.
        /// </summary>
        public void SendMessage(MsgEventArgs m)
        {
            LastControl?.DisplayMessage(m);
        }

        /// <summary>
        /// Broadcasts through AllDisplayMessage to every assigned control; an exception from one
        /// control stops the rest.
        /// </summary>
        public void AllSendMessage(MsgEventArgs m)
        {
            ClassTraceSource.TraceEvent(TraceEventType.Verbose, 0, @"AllSendMessage gets ""{0}""",m);

            var connectedControls = GetConnectedControls();

            if (connectedControls != null)
            {
                try
                {
                    foreach (var control in connectedControls)
                    {
                        ClassTraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                                    @"    AllSendMessage sending to control [{0}]", control);
                        control.AllDisplayMessage(m);
                    }
                }
                finally
                {
                    ReleaseConnectedControls();
                }
            }
        }

        #region Thread switch stuff

        /// <summary>
        /// Pairs a function with its value, so the one static queue shared by all functions can
        /// route each item back to the right Input.
        /// </summary>
        private class QueuedInput
        {
            private readonly AssignableFunction _function;
            private readonly ValueEventArgs _value;

            public QueuedInput(AssignableFunction function, ValueEventArgs value)
            {
                _function = function;
                _value = value;
            }

            public AssignableFunction TheFunction => _function;

            public ValueEventArgs TheValue => _value;
        }

        /// <summary>
        /// Null until OpenPciture runs; nothing in this class clears it afterwards.
        /// </summary>
        private static PcDataQueue<QueuedInput> _queue;

        /// <summary>
        /// Non-programmatic input drives the one-shot verbose printout and a latency mark.
        /// LastControl is set before queuing, so SendMessage targets the control that sent the
        /// newest input even while that input is still queued.
        /// </summary>
        internal virtual void ConnectAddin(AssignableControl control, ValueEventArgs value)
        {
            if (!value.IsProgrammaticInput)
            {
                if (_toggleVerboseOutput && !UntouchableList.Contains(this))
                {
                    Console.WriteLine(@"Function got input value [{0}]", value);
                    Show("  ");

                    _toggleVerboseOutput = false;
                    _saveLastFunction = this;
                }
                Assigner.TheAssigner.PutLatency(@"FUNCTION: " + Name);
            }

            LastControl = control;
            if (_queue != null)
            {
                _queue.Enqueue(new QueuedInput(this, value));
            }
            else
            {
                Input(value);
            }
        }

        /// <summary>
        /// Creates the single static input queue. The assertion flags a second call, and the null
        /// check keeps the first queue if the assertion does not stop execution. Input arriving
        /// before this call goes straight to Input.
        /// </summary>
        internal static void OpenPciture()
        {
            PriroraAssert.Assert(!(_queue != null),
                             "You should only ask for single threading to be enabled once.");
            if (_queue == null)
            {
                _queue = new PcDataQueue<QueuedInput>("Single Thread Assigner Input Queue",
                                                        ClassTraceSource,
                                                        ProcessQueuedInput,
                                                        ThreadPriority.Normal);
            }
        }

        /// <summary>
        /// The callback given to the queue; it calls the stored function's Input with the stored
        /// value.
        /// </summary>
        private static void ProcessQueuedInput(QueuedInput queuedInput)
        {
            queuedInput.TheFunction.Input(queuedInput.TheValue);
        }

        #endregion
    }
}
