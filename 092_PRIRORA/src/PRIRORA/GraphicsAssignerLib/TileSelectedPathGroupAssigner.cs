/*
 * Assigns one function group to a range of control groups, choosing the group from the regularity
 * and regular reported by a selected-path function. The constructor resolves every control group
 * up front, starts a background assign thread, and assigns a control to the selected-path
 * function. Display events and SetTestMode update the chosen name, regularity and regular under a
 * lock, and RequestUpdate copies them into a snapshot and signals the thread. The thread builds a
 * function group id from the snapshot and assigns that group to every control group, or falls back
 * to a blank group or to no functions when there is no regularity.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class TileSelectedPathGroupAssigner
    {
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileSelectedPathGroupAssigner");

        /// <summary>
        /// One entry per regular from the minimum to the maximum inclusive, all under the same name
        /// and regularity.
        /// </summary>
        private readonly List<ControlGroup> m_controlGroups;
        private readonly AutoEventAssignerControl m_keyControl;

        private readonly string m_testModeFunctionGroupName;
        private readonly AssignerRegularity m_testModeFunctionGroupRegularity;
        private readonly int m_testModeFunctionGroupRegular;

        private readonly FunctionGroupId m_blankFunctionGroupId;

        private readonly object m_selectedPathUpdateLock = new object();

        private readonly object m_updatePictureLock = new object();
        /// <summary>
        /// Auto-reset, so several requests made before the worker wakes are merged into one
        /// assignment pass.
        /// </summary>
        private readonly AutoResetEvent m_updatePictureEvent = new AutoResetEvent(false);
        private UpdateInfoPluginData m_updateInfo;

        private string m_functionGroupName;

        private bool m_testMode;

        private AssignerRegularity m_keyValueRegularity;
        private int m_keyValueRegular;

        public TileSelectedPathGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, 
            int controlGroupMinRegular, int controlGroupMaxRegular,
            string functionGroupName, 
            string testModeFunctionGroupName, AssignerRegularity testModeFunctionGroupRegularity,  int testModeFunctionGroupRegular,
            NetworkFunctionId selectedPathFunctionId,
            FunctionGroupId blankFunctionGroupId = null)
        {
            // Capacity matches the inclusive range; for example, a minimum of 1 and a maximum of 4
            // gives 4 groups.
            m_controlGroups = new List<ControlGroup>(1+ controlGroupMaxRegular-controlGroupMinRegular);
            for (int controlGroupRegular = controlGroupMinRegular; controlGroupRegular <= controlGroupMaxRegular; ++controlGroupRegular)
            {
                var controlGroupId = new ControlGroupId(controlGroupName, controlGroupRegularity, controlGroupRegular, 0);
                var controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
                if (controlGroup == null)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Cannot find control group {0}", controlGroupId);
                    // Every control group in the range must already exist, or construction fails
                    // after the error is traced.
                    throw new ArgumentException("TileSelectedPathGroupAssigner: Cannot find control group " + controlGroupId);
                }
                m_controlGroups.Add(controlGroup);
            }
              
            m_nonTestModeFunctionGroupName = functionGroupName;
            m_blankFunctionGroupId = blankFunctionGroupId;

            m_testModeFunctionGroupName = testModeFunctionGroupName;
            m_testModeFunctionGroupRegularity = testModeFunctionGroupRegularity;
            m_testModeFunctionGroupRegular = testModeFunctionGroupRegular;

            m_testMode = false;
            // Starts in normal mode with the non-test name; regularity and regular stay at their
            // defaults until a key value arrives.
            m_functionGroupName = m_nonTestModeFunctionGroupName;

            var thread = new Thread(UpdateThreadDoWork) {IsBackground = true,
                                                         Name = string.Format("TileSelectedPathGroupAssigner {0} Assign Thread", controlGroupName)};
            ThreadManager.Add(thread);
            thread.Start();

            // An automatic control assigned by id to the selected-path function; its display
            // values supply the regularity and regular of the group to assign.
            m_keyControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic);
            m_keyControl.DisplayChanged += HandleKeyValueRegularityRegularDisplay;

            AssignerLib.Assigner.TheAssigner.AssignById(m_keyControl, selectedPathFunctionId, selectedPathFunctionId.Location);
        }

        public void SetTestMode(bool inTestMode)
        {
            if (m_testMode == inTestMode)
                return;

            m_testMode = inTestMode;

            // In test mode, the fixed test group replaces whatever the selected path reports.
            if (m_testMode)
            {
                lock (m_selectedPathUpdateLock)
                {
                    m_keyValueRegular = m_testModeFunctionGroupRegular;
                    m_keyValueRegularity = m_testModeFunctionGroupRegularity;
                    m_functionGroupName = m_testModeFunctionGroupName;
                }
                RequestUpdate();
            }
            else
            {
                lock (m_selectedPathUpdateLock)
                {
                    // Leaving test mode restores the last key value reported by the control, as
                    // recorded by the display handler during test mode.
                    m_keyValueRegular = m_keyControlRegular;
                    m_keyValueRegularity = m_keyControlRegularity;
                    m_functionGroupName = m_nonTestModeFunctionGroupName;
                }
                RequestUpdate();
            }
        }

        private void HandleKeyValueRegularityRegularDisplay(object sender, ValueEventArgs args)
        {
            var val = args as RegularityRegularValueEventArgs;
            if (val == null)
                return;

            // A repeated value is ignored, which avoids waking the worker for no change.
            if (val.Regularity == m_keyControlRegularity && val.Regular == m_keyControlRegular)
                return;

            // Recorded even in test mode, so the latest value is available when test mode ends.
            m_keyControlRegularity = val.Regularity;
            m_keyControlRegular = val.Regular;

            if (m_testMode)
                return;

            lock (m_selectedPathUpdateLock)
            {
                m_keyValueRegularity = m_keyControlRegularity;
                m_keyValueRegular = m_keyControlRegular;
            }
            RequestUpdate();
        }

        private AssignerRegularity m_keyControlRegularity;
        /// <summary>
        /// Starts at -1, so a first value with regular 0 still counts as a change.
        /// </summary>
        private int m_keyControlRegular = -1;
        private readonly string m_nonTestModeFunctionGroupName;

        private void RequestUpdate()
        {
            lock (m_updatePictureLock)
            {
                // All three values are copied together, so the worker sees a name paired with its
                // regularity and regular.
                m_updateInfo.m_functionGroupRegularity = m_keyValueRegularity;
                m_updateInfo.m_functionGroupRegular = m_keyValueRegular;
                m_updateInfo.m_functionGroupName = m_functionGroupName;
            }
            m_updatePictureEvent.Set();
        }

        private void UpdateThreadDoWork()
        {
            ThreadManager.Add();
            var updateInfo = new UpdateInfoPluginData();
            while (m_updatePictureEvent.WaitOne())
            {
                try
                {
                    lock (m_selectedPathUpdateLock)
                    {
                        updateInfo.CopyFrom(m_updateInfo);
                    }

                    // A regularity of zero, such as the default before any key value is set,
                    // selects the blank group id instead, and that id may be null.
                    var functionGroupId = updateInfo.m_functionGroupRegularity != 0
                        ? new FunctionGroupId(updateInfo.m_functionGroupName, updateInfo.m_functionGroupRegularity, updateInfo.m_functionGroupRegular, 0)
                        : m_blankFunctionGroupId;
                    // A null id, meaning no regularity and no blank group given, clears functions
                    // from every control group.
                    if (functionGroupId == null)
                    {
                        foreach (var controlGroup in m_controlGroups)
                        {
                            Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroup);
                        }
                    }
                    else
                    {
                        var functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(functionGroupId);

                        // The same function group is assigned to every control group in the range.
                        if (functionGroup != null)
                        {
                            foreach (var controlGroup in m_controlGroups)
                            {
                                Singleton<GroupManager>.Instance.Assign(controlGroup, functionGroup);
                            }
                        }
                        else
                        {
                            // If the group is not found, the control groups keep their previous
                            // assignment, and only the error is traced.
                            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to find FunctionGroup {0}", functionGroupId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the loop continues waiting for the next request.
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, ex.Message);
                }
            }
        }

        /// <summary>
        /// Value-type snapshot, so the worker's copy does not change when RequestUpdate writes new
        /// values.
        /// </summary>
        private struct UpdateInfoPluginData
        {
            public AssignerRegularity m_functionGroupRegularity;
            public int m_functionGroupRegular;
            public string m_functionGroupName;

            public void CopyFrom(UpdateInfoPluginData other)
            {
                m_functionGroupRegularity = other.m_functionGroupRegularity;
                m_functionGroupRegular = other.m_functionGroupRegular;
                m_functionGroupName = other.m_functionGroupName;
            }
        }
    }
}
