/*
 * Abstract unit of work arranged in a tree. The child constructor registers the new element with
 * its parent and subscribes the parent to the child's status events. The parent then re-raises
 * those events and recomputes its own completion percent. Run wraps the subclass's DoTheWork with
 * an optional thread priority change, timing, Started, Finished and Error events, and exception
 * routing through HandleException. A cancel request is applied to the whole subtree only if every
 * element in it allows cancelling. A cancelled element returns from Run without doing any work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    public abstract class WorkElement
    {
        /// <summary>
        /// The order of addition sets each child's ChildIndex.
        /// </summary>
        private readonly List<WorkElement> _childList = new List<WorkElement>();
        /// <summary>
        /// Holds start and end ticks, completion percent and the cancel request. Completion percent
        /// is read and written under _lock.
        /// </summary>
        private readonly WorkElementExecutionDetail _executionDetail = new WorkElementExecutionDetail();
        private readonly object _lock = new object();
        private readonly ElementInfo _info;

        public event EventHandler<WorkElementStatusChangeEventArgs> WorkElementStatusChange;

        public string UserWarningMessage { get; protected set; }

        public string UserErrorMessage { get; protected set; }

        /// <summary>
        /// Null means Run leaves the thread priority unchanged.
        /// </summary>
        public ThreadPriority? Priority { get; private set; }

        public int CompletionPercent
        {
            get { lock (_lock) { return _executionDetail.CompletionPercent; } }
            private set { lock (_lock) { _executionDetail.CompletionPercent = value; } }
        }

        public int ExecutionTicks { get { lock (_lock) { return _executionDetail.ExecutionTicks; } } }

        public ElementInfo Info { get { lock (_lock) { return _info; } } }

        private object Lock { get { return _lock; } }

        /// <summary>
        /// Returns the list itself, not a copy, so changes made through it affect the element.
        /// </summary>
        protected List<WorkElement> ChildList { get { lock (_lock) { return _childList; } } }

        public const string DefaultErrorString = @"Showfile command error.";

        /// <summary>
        /// The current number of children. It is used as the divisor for averaging and as the index
        /// of the next child.
        /// </summary>
        private int MaxChildCount { get { lock (_lock) { return _childList.Count; } } }

        public List<WorkElementData> InputData { get; private set; }

        public List<WorkElementData> OutputData { get; private set; }

        public List<WorkElementData> FeedbackData { get; private set; }

        protected WorkElement(int jobId, string description, ThreadPriority? priority = null)
        {
            Priority = priority;

            _info = new ElementInfo(jobId, description, 0, 0);
            InitializeDataLists();
        }

        /// <summary>
        /// The child inherits the parent's priority unless one is given. The Info object is built
        /// before the child is added, so the parent's count is still the new child's 0-based index.
        /// For example, a third child gets position parent+1 and index 2.
        /// </summary>
        protected WorkElement(WorkElement parentElement, string description, ThreadPriority? priority = null)
        {
            Priority = parentElement.Priority;
            if (priority != null) { Priority = priority; }

            _info = new ElementInfo(parentElement.Info.JobId, description, parentElement.Info.HierarchyPosition + 1, parentElement.MaxChildCount);
            parentElement.AddChildWorkElement(this);
            parentElement.ConnectToChildEvents(this);
            InitializeDataLists();
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(@"WorkElement", SourceLevels.Error);

        public void Run()
        {
            // A Pending request raises Cancelled once and is marked Finished. In both cases Run
            // returns without working, so a later Run returns silently with no event.
            if (_executionDetail.CancelRequest != null)
            {
                if (_executionDetail.CancelRequest.State == CancelRequestState.Pending)
                {
                    RaiseWorkElementStatusChange(new WorkElementStatusChangeEventArgs(this, StatusChangeEventType.Cancelled));
                    _executionDetail.CancelRequest.State = CancelRequestState.Finished;
                }
                if (_executionDetail.CancelRequest.State == CancelRequestState.Finished)
                {
                    return;
                }
            }

            // Stays null when no priority was set, so the finally block knows whether to restore
            // the priority.
            ThreadPriority? savedPriority = null;

            try
            {
                if (Priority != null)
                {
                    savedPriority = Thread.CurrentThread.Priority;
                    Thread.CurrentThread.Priority = (ThreadPriority)Priority;
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Run: [{0}] set prioriy to {1}", this, Priority.Value);
                }
                // Start ticks are set before Started is raised, so listeners already see a running
                // ExecutionTicks.
                _executionDetail.ExecutionStartTicks = Environment.TickCount;
                RaiseWorkElementStatusChange(new WorkElementStatusChangeEventArgs(this, StatusChangeEventType.Started));
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Run: started for {0}", Info);

                DoTheWork();

                // Reaching 100 switches ExecutionTicks to the recorded end minus start.
                CompletionPercent = 100;
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Run: finished for {0}", Info);
                RaiseWorkElementStatusChange(new WorkElementStatusChangeEventArgs(this, StatusChangeEventType.Finished));
            }
            catch (WorkElementInvalidOperationException e)
            {
                // This exception type goes straight to HandleException without an Error event. The
                // default handler rethrows it.
                HandleException(e);
            }
            catch (Exception e)
            {
                // Other exceptions raise Error carrying UserErrorMessage, which is
                // DefaultErrorString unless a subclass changed it. The exception is then wrapped
                // and passed to HandleException.
                TraceSource.TraceEvent(TraceEventType.Warning, 0, @"Run: Element '{0}' threw: {1}", Info, e.Message);
                RaiseWorkElementStatusChange(new WorkElementErrorEventArgs(this, UserErrorMessage, e.ToString()));
                HandleException(new WorkElementInvalidOperationException(UserErrorMessage, Info, e));
            }
            finally
            {
                // The original priority is restored and end ticks are recorded even on failure.
                // After a failure the percent is not 100, so the logged duration runs to the
                // current tick count.
                if (savedPriority != null)
                {
                    Thread.CurrentThread.Priority = (ThreadPriority)savedPriority;
                    TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Run: [{0}] restore priority.", this);
                }
                _executionDetail.ExecutionEndTicks = Environment.TickCount;
                TraceSource.TraceEvent(TraceEventType.Information,
                    $"Run: [{this}] took {_executionDetail.ExecutionTicks} ms.");
            }

            // Reached only if HandleException did not throw, so the warning is shown only after
            // success or a handled error.
            if (!string.IsNullOrEmpty(UserWarningMessage))
            {
                StatusBar.SendMessage(new WarningMsgEventArgs(UserWarningMessage));
            }
        }

        protected abstract void DoTheWork();

        /// <summary>
        /// Checks the whole subtree first and then hands one new request to every element. Run
        /// raises Cancelled later, and only if that request's State is Pending.
        /// </summary>
        public CancelRequestState RequestCancel()
        {
            if (!DoCancelCheck())
            {
                return CancelRequestState.Rejected;
            }
            DoCancel(new CancelRequest());
            return CancelRequestState.Pending;
        }

        /// <summary>
        /// Recursive, so a single element in the subtree that refuses makes the whole request
        /// Rejected.
        /// </summary>
        protected bool DoCancelCheck()
        {
            if (!CanBeCancelled())
            {
                return false;
            }
            return ChildList.All(w => w.DoCancelCheck());
        }

        /// <summary>
        /// The same request instance is shared by the whole subtree. Once one element's Run sets it
        /// to Finished, other elements see Finished and return without raising Cancelled.
        /// </summary>
        protected void DoCancel(CancelRequest request)
        {
            _executionDetail.CancelRequest = request;
            foreach (WorkElement w in ChildList)
                w.DoCancel(request);
        }

        /// <summary>
        /// Override to return false so that cancel requests are rejected for this element and its
        /// ancestors.
        /// </summary>
        protected virtual bool CanBeCancelled()
        {
            return true;
        }

        /// <summary>
        /// Override to report or absorb the error. Run continues to the warning message only if
        /// this method returns.
        /// </summary>
        protected virtual void HandleException(Exception e)
        {
            throw e;
        }

        protected virtual void AddChildWorkElement(WorkElement child)
        {
            lock (Lock)
            {
                _childList.Add(child);
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Added Child element {0} to {1}", child, ToString());
            }
        }

        protected virtual void ConnectToChildEvents(WorkElement childWorkElement)
        {
            // The parent receives every status event the child raises, including events the child
            // re-raised from its own children.
            childWorkElement.WorkElementStatusChange += ChildElementStatusChange;
        }

        private void ChildElementStatusChange(object caller, WorkElementStatusChangeEventArgs args)
        {
            // Passes the child's args on unchanged, so events bubble up to the root with
            // SourceElement still set to the element where they started.
            if (args.EventType == StatusChangeEventType.Finished)
            {
                UpdateCompletionPercent();
            }
            RaiseWorkElementStatusChange(args);
        }

        protected virtual void UpdateCompletionPercent()
        {
            // Integer average over the children. For example, 100, 100 and 50 give 250 / 3 = 83.
            // It is only called from a child event, so there is at least one child.
            CompletionPercent = ChildList.Sum(child => child.CompletionPercent) / MaxChildCount;
        }

        private void InitializeDataLists()
        {
            // Checks that this runs once per element, from the constructor. It also sets the
            // default user error message.
            PriroraAssert.Assert(InputData == null);
            PriroraAssert.Assert(OutputData == null);
            PriroraAssert.Assert(FeedbackData == null);

            InputData = new List<WorkElementData>();
            OutputData = new List<WorkElementData>();
            FeedbackData = new List<WorkElementData>();
            UserErrorMessage = DefaultErrorString;
        }

        private void RaiseWorkElementStatusChange(WorkElementStatusChangeEventArgs args)
        {
            WorkElementStatusChange?.Invoke(this, args);
        }

        public override string ToString()
        {
            return string.Format(@"{0}:{1}", GetType().Name, Info) +
                string.Format(@" ({0}%)", CompletionPercent);
        }
    }


    /// <summary>
    /// Position of an element within a job's tree, plus a text label.
    /// </summary>
    public class ElementInfo
    {
        public int JobId { get; private set; }

        public int HierarchyPosition { get; private set; } // 0-based

        public int ChildIndex { get; private set; } // 0-based

        public string UserDescription { get; private set; }

        /// <summary>
        /// Position 1 and index 2 give "1.2". ToString then gives, for example, "7:1.2 'Copy'".
        /// </summary>
        public string OrderString => HierarchyPosition + @"." + ChildIndex;

        public ElementInfo(int jobId, string userDescription, int hierarchyPosition, int childIndex)
        {
            JobId = jobId;
            UserDescription = userDescription ?? @"Unknown";
            HierarchyPosition = hierarchyPosition;
            ChildIndex = childIndex;
        }

        public override string ToString()
        {
            return $@"{JobId}:{OrderString} '{UserDescription}'";
        }
    }

    public class WorkElementExecutionDetail
    {
        public int ExecutionStartTicks { get; set; }

        public int ExecutionEndTicks { get; set; }

        public int CompletionPercent { get; set; }

        public CancelRequest CancelRequest { get; set; }

        /// <summary>
        /// Returns 0 before start. While running or after a failure it returns the time elapsed
        /// until now. After completion it returns end minus start, for example 1500 - 1000 = 500
        /// ms.
        /// </summary>
        public int ExecutionTicks
        {
            get
            {
                if (ExecutionStartTicks != 0)
                {
                    return CompletionPercent == 100 ? ExecutionEndTicks - ExecutionStartTicks : Environment.TickCount - ExecutionStartTicks;
                }
                return 0;
            }
        }
    }

    public class WorkElementStatusChangeEventArgs : EventArgs
    {
        public WorkElementStatusChangeEventArgs(WorkElement sourceElement, StatusChangeEventType eventType)
        {
            SourceElement = sourceElement;
            EventType = eventType;
        }

        public WorkElement SourceElement { get; private set; }

        public StatusChangeEventType EventType { get; private set; }

        public override string ToString()
        {
            return $@"{EventType}:{SourceElement}";
        }
    }
}
