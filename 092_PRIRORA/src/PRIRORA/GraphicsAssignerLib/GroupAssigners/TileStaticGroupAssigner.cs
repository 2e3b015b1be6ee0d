/*
 * Keeps a control group assigned to one fixed function group, doing the assignment on a background
 * worker thread. The constructor finds the control group, starts the worker, subscribes to the
 * enabler and queues a first assignment. NotifyAssigner writes the wanted group id and enable
 * state into a shared buffer under a lock and signals an auto-reset event. The worker copies that
 * buffer under the same lock. It assigns the named function group when enabled, or no functions
 * when disabled. Because the buffer is overwritten and the event is auto-reset, several quick
 * notifications can collapse into one assignment that uses the newest values. Test mode swaps in
 * the test-mode group and forces enabling.
 */
using System;
using System.Diagnostics;
using System.Threading;

using PRIRORA.GraphicsAssignerLib;

using PRIRORA.AssignerGroups;

using PRIRORA.NetworkTypes;

using PRIRORA.UtilsLib;

using PRIRORA.Severity;

using GroupManager = PRIRORA.AssignerGroups.GroupManager;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
    public class TileStaticGroupAssigner
    {
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileStaticGroupAssigner");
        /// <summary>
        /// Guards m_inputBuffer between the threads calling NotifyAssigner and the worker thread.
        /// </summary>
        private readonly object m_missedInputLock = new object();
        /// <summary>
        /// Each Set releases at most one wait; repeated Sets before the worker waits again count as
        /// one signal.
        /// </summary>
        private readonly AutoResetEvent m_assignEvent = new AutoResetEvent(false);
        /// <summary>
        /// Never null once the constructor returns, because a missing group throws.
        /// </summary>
        private readonly ControlGroup m_ctrlGroup;
        private readonly string m_name;
        private readonly AssignerRegularity m_regularity;
        private readonly int m_regular;
        private readonly int m_index;
        private readonly string m_testModeFunctionName;
        private readonly AssignerRegularity m_testModeFunctionRegularity;
        private readonly int m_testModeFunctionRegular;
        private readonly int m_testModeFunctionIndex;

        /// <summary>
        /// Chooses which group id NotifyAssigner writes into the buffer.
        /// </summary>
        private bool m_inTestMode;

        /// <summary>
        /// The latest requested assignment, overwritten in place by each NotifyAssigner.
        /// </summary>
        private AssignerInput m_inputBuffer;

        /// <summary>
        /// An enabler for the group assignment.
        /// </summary>
        private readonly IHasGroupAssignmentEnableState m_groupAssignerEnabler;


        /// <summary>
        /// Constructor
        /// </summary>
        public TileStaticGroupAssigner(
            string controlGroupName,
            AssignerRegularity controlGroupRegularity,
            int controlGroupRegular,
            int controlGroupIndex,
            string functionGroupName,
            AssignerRegularity functionGroupRegularity,
            int functionGroupRegular,
            int functionGroupIndex,
            string testModeFunctionGroupName,
            AssignerRegularity testModeFunctionGroupRegularity,
            int testModeFunctionGroupRegular,
            int testModeFunctionGroupIndex,
            IHasGroupAssignmentEnableState groupAssignmentEnabler = null)
        {
            // A null enabler is treated as always enabled.
            m_groupAssignerEnabler = groupAssignmentEnabler ?? SimpleGroupAssignerEnabler.AlwaysEnabled;
            var controlGroupId = new ControlGroupId(
                controlGroupName,
                controlGroupRegularity,
                controlGroupRegular,
                controlGroupIndex);
            m_ctrlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
            // Throwing here happens before the worker thread is started or the enabler event is
            // subscribed.
            if (m_ctrlGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "TileSelectedPathGroupAssigner: Cannot find control group {0}", controlGroupId);
                throw new ArgumentException("TileSelectedPathGroupAssigner: Cannot find control group " + controlGroupId);
            }
            m_name = functionGroupName;
            m_regularity = functionGroupRegularity;
            m_regular = functionGroupRegular;
            m_index = functionGroupIndex;
            m_testModeFunctionName = testModeFunctionGroupName;
            m_testModeFunctionRegularity = testModeFunctionGroupRegularity;
            m_testModeFunctionRegular = testModeFunctionGroupRegular;
            m_testModeFunctionIndex = testModeFunctionGroupIndex;

            // A background thread does not keep the process alive on exit.
            var assignThread = new Thread(AssignWorker)
            {
                IsBackground = true,
                Name = string.Format("TileStaticGroupAssigner {0} Assign Thread", controlGroupName)
            };
            ThreadManager.Add(assignThread);
            assignThread.Start();

            m_inTestMode = false;

            m_groupAssignerEnabler.EnableStateChanged += AssignerEnablerStateChanged;

            // Queues the first assignment so the control group is set up without waiting for a
            // change.
            NotifyAssigner();
        }

        public void SetTestMode(bool inTestMode)
        {
            // An unchanged value returns early, avoiding a redundant reassignment.
            if (m_inTestMode == inTestMode)
            {
                return;
            }
            m_inTestMode = inTestMode;
            NotifyAssigner();
        }

        /// <summary>
        /// Handler for changes in the Assigner Enabler Handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssignerEnablerStateChanged(object sender, System.EventArgs e)
        {
            NotifyAssigner();
        }

        private void NotifyAssigner()
        {
            // Load up the buffer so that the worker thread can get the most recent input.
            lock (m_missedInputLock)
            {
                if (m_inTestMode)
                {
                    m_inputBuffer.Name = m_testModeFunctionName;
                    m_inputBuffer.Regularity = m_testModeFunctionRegularity;
                    m_inputBuffer.Regular = m_testModeFunctionRegular;
                    m_inputBuffer.Index = m_testModeFunctionIndex;
                    m_inputBuffer.EnableState = GroupAssignerEnableState.Enabled; // Force enable if we are configuring things.
                }
                else
                {
                    m_inputBuffer.Name = m_name;
                    m_inputBuffer.Regularity = m_regularity;
                    m_inputBuffer.Regular = m_regular;
                    m_inputBuffer.Index = m_index;
                    // The enabler's state is sampled now; a later change arrives through
                    // AssignerEnablerStateChanged.
                    m_inputBuffer.EnableState = m_groupAssignerEnabler.EnableState;
                }
            }

            // Wake up the worker thread.
            m_assignEvent.Set();
        }

        private void AssignWorker()
        {
            ThreadManager.Add((string)null);
            var inputValue = new AssignerInput();
            // WaitOne with no timeout blocks until signalled, so the loop runs for the life of the
            // thread.
            while (m_assignEvent.WaitOne())
            {
                try
                {
                    lock (m_missedInputLock)
                    {
                        // Copying under the lock gives a consistent snapshot, and the GroupManager
                        // calls below run without holding it.
                        inputValue.CopyFrom(m_inputBuffer);
                    }
                    if (inputValue.EnableState == GroupAssignerEnableState.Enabled)
                    {
                        var fgi = new FunctionGroupId(
                            inputValue.Name,
                            inputValue.Regularity,
                            inputValue.Regular,
                            inputValue.Index);
                        var fg = Singleton<GroupManager>.Instance.FindFunctionGroup(fgi);
                        // If the group is not found, the error is logged and the current
                        // assignment is left as it is.
                        if (fg != null)
                        {
                            Singleton<GroupManager>.Instance.Assign(m_ctrlGroup, fg);
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Failed to find FunctionGroup {0}", fgi);
                        }
                    }
                    else
                    {
                        // A disabled state clears the control group's assignment rather than
                        // leaving the previous group in place.
                        Singleton<GroupManager>.Instance.AssignNoFunctions(m_ctrlGroup);
                    }
                }
                catch (Exception e)
                {
                    // Only the message is logged, and the loop carries on waiting for the next
                    // signal.
                    s_trace.TraceEvent(TraceEventType.Error, 0, e.Message);
                }
            }
        }

        /// <summary>
        /// A value type, so NotifyAssigner sets m_inputBuffer's fields directly and CopyFrom fills
        /// the worker's own local copy.
        /// </summary>
        private struct AssignerInput
        {
            public string Name;
            public AssignerRegularity Regularity;
            public int Regular;
            public int Index;
            public GroupAssignerEnableState EnableState;

            public void CopyFrom(AssignerInput source)
            {
                Name = source.Name;
                Regularity = source.Regularity;
                Regular = source.Regular;
                Index = source.Index;
                EnableState = source.EnableState;
            }
        }
    }
}
