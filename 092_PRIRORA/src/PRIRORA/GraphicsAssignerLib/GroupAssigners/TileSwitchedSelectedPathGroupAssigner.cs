/*
 * Assigns a control group to a function group whose id is built from two inputs. The regularity
 * and regular come from the display of a selected-path function. The name comes from whichever of
 * several switch functions was last pressed. The constructor finds the control group and starts a
 * worker thread. It then assigns one event control to the selected-path function, plus one control
 * per dictionary entry to the switch function named by its key. Each switch control is mapped to
 * the group name in its value. The display handlers store the latest pieces in the m_missed fields
 * and call NotifyAssigner. NotifyAssigner copies them, with the test-mode flag, into a buffer and
 * signals the worker. The worker builds the FunctionGroupId and assigns it. In test mode, the
 * stored name, regularity and regular are replaced by the test-mode values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using PRIRORA.GraphicsAssignerLib;

using PRIRORA.AssignerGroups;

using PRIRORA.AssignerLib;

using PRIRORA.NetworkTypes;

using GroupManager = PRIRORA.AssignerGroups.GroupManager;

using PRIRORA.Severity;

using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
    public class TileSwitchedSelectedPathGroupAssigner
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileSwitchedSelectedPathGroupAssigner");

        // control, function group name
        private readonly Dictionary<EventAssignerControl, string> m_lookup = new Dictionary<EventAssignerControl, string>();

        // Written by M/UI thread.
        // Read by worker thread.
        private readonly object m_missedInputLock = new object();

        // Written by worker thread.
        // Read by M/UI thread.
        private readonly object m_assignmentLock = new object();
        /// <summary>
        /// Never null once the constructor returns, because a missing group throws.
        /// </summary>
        private readonly ControlGroup m_ctrlGroup;
        /// <summary>
        /// Its display updates carry the regularity and regular of the currently selected path.
        /// </summary>
        private readonly EventAssignerControl m_selectedPathControl;

        // Written by M/UI thread.
        // Read by worker thread.
        // guarded by m_missedInputLock, as we only want to read a certain subset.
        private AssignerRegularity m_missedRegularity;
        private int m_missedRegular; // FunctionGroup indexes, as Line, in current implementation.
        /// <summary>
        /// Null until a switch press arrives; in normal mode the worker assigns nothing while it is
        /// null.
        /// </summary>
        private string m_missedName;

        private readonly string m_inTestModeFunctionName;
        private readonly int m_inTestModeSelectedFunctionRegular;
        private readonly AssignerRegularity m_inTestModeSelectedFunctionRegularity;
        /// <summary>
        /// Auto-reset, so several notifications before the worker wakes are handled as one pass
        /// over the latest buffer.
        /// </summary>
        private readonly AutoResetEvent m_assignEvent = new AutoResetEvent(false);

        /// <summary>
        /// Only its value at the time of NotifyAssigner reaches the worker.
        /// </summary>
        private bool m_inTestMode;
        /// <summary>
        /// The snapshot handed to the worker, overwritten by each NotifyAssigner call.
        /// </summary>
        private AssignerInput m_inputBuffer;

        /// <summary>
        /// Constructor
        /// </summary>
        public TileSwitchedSelectedPathGroupAssigner(
            string controlGroupName,
            AssignerRegularity controlGroupRegularity,
            int controlGroupRegular,
            int controlGroupIndex,
            NetworkFunctionId selectedPathFunctionId,
            Dictionary<string, string> switchFunctionsAndGroups,
            string testModeFunctionGroupName,
            AssignerRegularity testModeFunctionGroupRegularity,
            int testModeFunctionGroupRegular)
        {
            m_inTestModeFunctionName = testModeFunctionGroupName;
            m_inTestModeSelectedFunctionRegularity = testModeFunctionGroupRegularity;
            m_inTestModeSelectedFunctionRegular = testModeFunctionGroupRegular;

            // Try and find the control group specified
            var controlGroupId = new ControlGroupId(
                controlGroupName,
                controlGroupRegularity,
                controlGroupRegular,
                controlGroupIndex);
            m_ctrlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
            // Throwing here happens before the thread or any assigner controls are created.
            if (m_ctrlGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot find control group {0}", controlGroupId);
                throw new ArgumentException("TileSwitchedSelectedPathGroupAssigner: Cannot find control group " + controlGroupId);
            }

            // A background thread does not keep the process alive on exit.
            var assignThread = new Thread(AssignWorker)
            {
                IsBackground = true,
                Name = string.Format("TileSwitchedSelectedPathGroupAssigner {0} Assign Thread", controlGroupName)
            };

            ThreadManager.Add(assignThread);
            assignThread.Start();

            // Setup the event assigner control for the currently selected function selector
            m_selectedPathControl = new EventAssignerControl("SwitchGroupAssigner" + selectedPathFunctionId.Name, AssignerRegularity.Temp, 0, 0);
            m_selectedPathControl.DisplayChanged += OnSelectedPathChanged;
            // The control is assigned by id at the Nominal control location to the selected-path
            // function at that function's own location.
            AssignerLib.Assigner.TheAssigner.AssignById(m_selectedPathControl.Id, AssignerControlLocation.Nominal,
                selectedPathFunctionId, selectedPathFunctionId.Location);

            // Each key is a switch function name and each value is the function group name that a
            // press of that switch selects.
            foreach (var kvp in switchFunctionsAndGroups)
            {
                var functionName = kvp.Key;
                var functionControl = new EventAssignerControl(functionName + "Control", AssignerRegularity.Temp, 0, 0);

                // Keyed by the control instance, so OnSwitchControlChanged can map its sender back
                // to the group name.
                m_lookup.Add(functionControl, kvp.Value);
                functionControl.DisplayChanged += OnSwitchControlChanged;
                // Each switch control is bound to the Assignable function with that name, regular
                // 0 and index 0, at the Alt function location.
                AssignerLib.Assigner.TheAssigner.AssignById(functionControl.Id,
                    AssignerControlLocation.Nominal,
                    new FunctionId(functionName, AssignerRegularity.Assignable, 0, 0),
                    AssignerFunctionLocation.Alt);
            }
        }

        /// <summary>
        /// Gets or sets the test mode, specifying whether the assigner is in "test" mode.
        /// </summary>
        public bool InTestMode
        {
            get { return m_inTestMode; }
            // Setting the property directly does not queue a reassignment; SetTestMode does.
            set { m_inTestMode = value; }
        }

        public void SetTestMode(bool inTestMode)
        {
            // An unchanged value returns early, avoiding a redundant reassignment.
            if (InTestMode == inTestMode)
            {
                return;
            }
            InTestMode = inTestMode;
            NotifyAssigner();
        }

        /// <summary>
        /// Callback form selected switch selection hardware assignment.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectedPathChanged(object sender, ValueEventArgs e)
        {
            // Displays of other types are ignored without logging.
            var assigned = e as RegularityRegularValueEventArgs;
            if (assigned != null)
            {
                // Only act if anything has changed.
                if (assigned.Regularity != m_missedRegularity
                    || assigned.Regular != m_missedRegular)
                {
                    lock (m_missedInputLock)
                    {
                        m_missedRegularity = assigned.Regularity;
                        m_missedRegular = assigned.Regular;
                    }
                    NotifyAssigner();
                }
            }
        }

        private void OnSwitchControlChanged(object sender, ValueEventArgs e)
        {
            var newValue = e as LedValueEventArgs;
            if (newValue != null)
            {
                var ledState = newValue.LedStatus;
                // Only a PressRelease status selects a group; other LED states are ignored without
                // logging.
                if (ledState == LedStatus.PressRelease)
                {
                    var assignerControl = sender as EventAssignerControl;
                    if (assignerControl != null)
                    {
                        string newName;
                        // A sender that was not registered in the constructor is logged and
                        // changes nothing.
                        if (m_lookup.TryGetValue(assignerControl, out newName))
                        {
                            // Broadcast the missed input.
                            lock (m_missedInputLock)
                            {
                                m_missedName = newName;
                            }

                            NotifyAssigner();
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Received switch control input from unregistered control {0}", assignerControl);
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Received switch control input from unknown control type: {0}", sender.GetType());
                    }
                }
            }
            else
            {
                // Non-LED displays from a switch control are logged as errors.
                s_trace.TraceEvent(TraceEventType.Error, 0, "Received unsupported switch control input type: {0}", e.GetType());
            }
        }

        /// <summary>
        /// Captures the current name, regularity, regular and test-mode flag together, so the
        /// worker sees one consistent set.
        /// </summary>
        private void NotifyAssigner()
        {
            // Load up the buffer so that the worker thread can get the most recent input.
            lock (m_assignmentLock)
            {
                m_inputBuffer.InTestMode = InTestMode;
                m_inputBuffer.Name = m_missedName;
                m_inputBuffer.Regular = m_missedRegular;
                m_inputBuffer.Regularity = m_missedRegularity;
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
                    lock (m_assignmentLock)
                    {
                        // Copying under the lock gives a consistent snapshot, and the GroupManager
                        // call below runs without holding it.
                        inputValue.CopyFrom(m_inputBuffer);
                    }

                    string functionName;
                    AssignerRegularity functionIndex;
                    int functionRegular;

                    // Test mode uses the fixed test-mode name, regularity and regular in place of
                    // the values from the controls.
                    if (inputValue.InTestMode)
                    {
                        functionName = m_inTestModeFunctionName;
                        functionIndex = m_inTestModeSelectedFunctionRegularity;
                        functionRegular = m_inTestModeSelectedFunctionRegular;
                    }
                    else
                    {
                        functionName = inputValue.Name;
                        functionIndex = inputValue.Regularity;
                        functionRegular = inputValue.Regular;
                    }

                    // Assignment happens only when a name is present and the buffered regularity
                    // is not System. For example, a selected path reporting System leaves the
                    // current assignment unchanged.
                    if (functionName != null && inputValue.Regularity != AssignerRegularity.System)
                    {
                        // The group index is always 0, and the group is assigned by id without
                        // first being looked up.
                        var fgi = new FunctionGroupId(functionName, functionIndex, functionRegular, 0);
                        Singleton<GroupManager>.Instance.Assign(m_ctrlGroup, fgi);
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
            public bool InTestMode;
            public string Name;
            public int Regular;
            public AssignerRegularity Regularity;

            public void CopyFrom(AssignerInput source)
            {
                InTestMode = source.InTestMode;
                Name = source.Name;
                Regular = source.Regular;
                Regularity = source.Regularity;
            }
        }
    }
}
