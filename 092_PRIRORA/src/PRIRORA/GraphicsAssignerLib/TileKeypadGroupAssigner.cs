/*
 * Chooses which function group drives a tile keypad control group, based on test mode, keypad
 * visibility, a soft lock to user keys and an external enable state. Event handlers on the
 * caller's threads record this state, and RequestUpdate snapshots it under a lock and signals an
 * AutoResetEvent. A background thread wakes on that signal, copies the snapshot, and performs the
 * group assignment away from the event threads. Several Set calls made before the thread wakes are
 * merged into one pass, and that pass uses the latest snapshot.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    public class TileKeypadGroupAssigner
    {
        private readonly ControlGroupId m_defaultControlGroup;
        private readonly FunctionGroupId m_defaultFunctionGroup;
        private readonly FunctionGroupId m_testModeFunctionGroup;
        private readonly FunctionGroupId m_userKeyFunctionGroup;
        private bool m_testMode;
        private bool m_keypadVisible;
        /// <summary>
        /// Starts as Unknown, so lock display values are ignored until a prepare event reports the
        /// output as valid.
        /// </summary>
        private OutputValidity m_keypadSoftlockMode;
        private bool m_keypadLockedToUserKeys;

        private readonly object m_updateInfoLock = new object();
        /// <summary>
        /// Auto-reset, so each wake consumes one signal, and repeated requests made while an
        /// assignment is running lead to at most one more pass.
        /// </summary>
        private readonly AutoResetEvent m_updateEvent = new AutoResetEvent(false);
        private UpdateInfoPluginData m_updateInfo;
        private readonly IHasGroupAssignmentEnableState m_groupAssignmentEnabler;
        public static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileKeypadGroupAssigner");

        public TileKeypadGroupAssigner(ControlGroupId ctrlGroup, FunctionGroupId fnGroup, FunctionGroupId testFnGroup, FunctionGroupId userKeyFnGroup, IHasGroupAssignmentEnableState groupAssignmentEnabler = null)
        {
            // With no enabler given, a shared always-enabled instance is used, so group assignment
            // is never disabled by external state.
            m_groupAssignmentEnabler = groupAssignmentEnabler ?? SimpleGroupAssignerEnabler.AlwaysEnabled;
            m_defaultControlGroup = ctrlGroup;
            m_defaultFunctionGroup = fnGroup;
            m_testModeFunctionGroup = testFnGroup;
            m_userKeyFunctionGroup = userKeyFnGroup;

            // The worker thread is started before any handlers are hooked up, so it is already
            // waiting when the first RequestUpdate signals.
            var thread = new Thread(UpdateThreadDoWork) { IsBackground = true, Name = string.Format("TileKeypadGroupAssigner {0} Assign Thread", ctrlGroup.Name) };
            ThreadManager.Add(thread);
            thread.Start();

            m_groupAssignmentEnabler.EnableStateChanged += HandleGroupAssignmentEnableStateChanged;

            var keyboardVisibleCtrl = new AutoEventAssignerControl(ctrlGroup.Name + ".KeyboardVisibleListener", AssignerRegularity.All);
            keyboardVisibleCtrl.DisplayChanged += HandleKeyboardVisibleDisplay;
            AssignerLib.Assigner.TheAssigner.AssignByName(keyboardVisibleCtrl, "Keyboard.Visible", AssignerRegularity.Keyboard, 0, 0, AssignerFunctionLocation.All);
            m_keypadSoftlockMode = OutputValidity.Unknown;
            m_keypadLockedToUserKeys = false;
            var keypadLockCtrl = new AutoEventAssignerControl(ctrlGroup.Name + ".KeypadLockToUserKeysListener", AssignerRegularity.All);
            keypadLockCtrl.PrepareChanged += HandleKeypadSoftlockModePrepared;
            keypadLockCtrl.DisplayChanged += HandleKeypadSoftlockModeDisplay;
            AssignerLib.Assigner.TheAssigner.AssignByName(keypadLockCtrl, "KeypadLockMode", AssignerRegularity.Console, 0, 0, AssignerFunctionLocation.Core);
        }

        private void HandleGroupAssignmentEnableStateChanged(object sender, EventArgs e)
        {
            RequestUpdate();
        }

        private void HandleKeyboardVisibleDisplay(object sender, ValueEventArgs args)
        {
            var val = args as LedValueEventArgs;
            if (val == null)
                return;

            // Only the ON status counts as visible; any other status counts as hidden.
            m_keypadVisible = (val.LedStatus == LedStatus.ON);
            if (!m_testMode)
                RequestUpdate();
        }

        private void HandleKeypadSoftlockModePrepared(object sender, PrepareEventArgs args)
        {
            // Only records validity; no update is requested until a display value arrives.
            m_keypadSoftlockMode = args.OutputValid;
        }

        private void HandleKeypadSoftlockModeDisplay(object sender, ValueEventArgs args)
        {
            var val = args as LedValueEventArgs;
            if (val == null)
                return;

            // When validity is not Valid, the previous lock flag is kept rather than being reset.
            if (m_keypadSoftlockMode == OutputValidity.Valid)
                m_keypadLockedToUserKeys = (val.LedStatus == LedStatus.ON);

            // In test mode the new state is recorded but not pushed; it takes effect when
            // SetTestMode turns test mode off and requests an update.
            if (!m_testMode)
                RequestUpdate();
        }

        public void SetTestMode(bool inTestMode)
        {
            // Repeating the current mode does nothing, so the worker is not woken needlessly.
            if (m_testMode != inTestMode)
            {
                m_testMode = inTestMode;
                RequestUpdate();
            }
        }

        private void UpdateThreadDoWork()
        {
            ThreadManager.Add();
            var updateInfo = new UpdateInfoPluginData();
            while (m_updateEvent.WaitOne())
            {
                try
                {
                    lock (m_updateInfoLock)
                    {
                        // The worker copies the shared snapshot into its own local struct so that
                        // it can assign without holding the lock.
                        updateInfo.CopyFrom(m_updateInfo);
                    }

                    // Test mode takes precedence over the visibility, lock and enable state.
                    if (updateInfo.m_testMode)
                    {
                        Singleton<GroupManager>.Instance.Assign(m_defaultControlGroup, m_testModeFunctionGroup);
                    }
                    else
                    {
                        if (updateInfo.m_groupAssignmentState == GroupAssignerEnableState.Enabled)
                        {
                            // if soft key lock mode obeys user key mode, always use user override group
                            // normal operation (not in user key mode), use group dependent on keypad visible or invisible
                            if (updateInfo.m_keypadVisible && !m_keypadLockedToUserKeys)
                            {
                                Singleton<GroupManager>.Instance.Assign(m_defaultControlGroup, m_defaultFunctionGroup);
                            }
                            else
                            {
                                Singleton<GroupManager>.Instance.Assign(m_defaultControlGroup, m_userKeyFunctionGroup);
                            }
                        }
                        else
                        {
                            // When assignment is not enabled, the control group is left with no
                            // functions assigned.
                            Singleton<GroupManager>.Instance.AssignNoFunctions(m_defaultControlGroup);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged by message only, and the loop keeps waiting so that later
                    // requests are still handled.
                    s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                }
            }
        }

        private void RequestUpdate()
        {
            lock (m_updateInfoLock)
            {
                m_updateInfo.m_testMode = m_testMode;
                m_updateInfo.m_keypadVisible = m_keypadVisible;
                m_updateInfo.m_keypadSoftlockMode = m_keypadLockedToUserKeys;
                // Test mode reports Enabled no matter what the enabler says, matching the worker's
                // handling of test mode.
                m_updateInfo.m_groupAssignmentState = m_testMode ? GroupAssignerEnableState.Enabled : m_groupAssignmentEnabler.EnableState;
            }
            m_updateEvent.Set();
        }

        /// <summary>
        /// A value type, so the worker's copy is independent of the shared instance that
        /// RequestUpdate writes into.
        /// </summary>
        private struct UpdateInfoPluginData
        {
            public bool m_testMode;
            public bool m_keypadVisible;
            public bool m_keypadSoftlockMode;
            public GroupAssignerEnableState m_groupAssignmentState;

            public void CopyFrom(UpdateInfoPluginData other)
            {
                m_testMode = other.m_testMode;
                m_keypadVisible = other.m_keypadVisible;
                m_groupAssignmentState = other.m_groupAssignmentState;
                m_keypadSoftlockMode = other.m_keypadSoftlockMode;
            }
        }
    }
}
