/*
 * Each switch function in the constructor's dictionary gets its own event control bound to that
 * function, and when that control's LED turns on, the function group mapped to it becomes the
 * selection. The selection is copied into a queued slot under a lock and an auto-reset event wakes
 * a background thread, which assigns the latest queued group to the one control group found at
 * construction. Several quick presses before the thread wakes give a single pass that uses only
 * the newest choice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
	/// <summary>
	/// Functions are assigned based on the state of the switches for the function.
	/// </summary>
	/// <remarks>Assigner is updated when a control (identified by name and regularity) is activated, update the function group whp-ch the funcntion is a part of.</remarks>
	public class SwitchedGroupAssigner
	{
		private readonly ControlGroup m_controlGroup;
		/// <summary>
		/// Latest group picked by a switch; stays null until the first LED turns on, so the thread
		/// assigns nothing before then.
		/// </summary>
		private FunctionGroupId m_selectedFunctionGroupId;
		private FunctionGroupReference m_queuedReference;
	    /// <summary>
	    /// Keyed by the control objects created in the constructor; filled only there and read by
	    /// the display handler.
	    /// </summary>
	    private readonly Dictionary<EventAssignerControl, FunctionGroupId> m_switchControls = new Dictionary<EventAssignerControl, FunctionGroupId>();
	    private readonly object m_selectionLock = new object();
	    private readonly object m_queueLock = new object();
	    /// <summary>
	    /// Several Set calls before the thread wakes leave one signal, so they produce one
	    /// assignment pass.
	    /// </summary>
	    private readonly AutoResetEvent m_updateEvent = new AutoResetEvent(false);

		/// <summary>
		/// </summary>
		/// <param name="controlGroupName">Name of the control type.</param>
		/// <param name="controlGroupRegularity">The regularity of the control type.</param>
		/// <param name="controlGroupRegular">Reguler number of the control</param>
		/// <param name="controlGroupIndex">The index within the regular of the control</param>
		/// <param name="switchFunctionsAndGroups">A dictionary of possible functions on the signal side, and groups to select from</param>
		public SwitchedGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, int controlGroupRegular, int controlGroupIndex, Dictionary<NetworkFunctionId, FunctionGroupId> switchFunctionsAndGroups)
		{
			var controlGroupId = new ControlGroupId(controlGroupName, controlGroupRegularity, controlGroupRegular, controlGroupIndex);
			m_controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);

			// The constructor throws before the thread starts, so every instance holds a non-null
			// control group.
			if (m_controlGroup == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot find control group {0}", controlGroupId);
				throw new ArgumentException("SwitchedGroupAssigner: Cannot find control group " + controlGroupId);
			}

			var assignThread = new Thread(AssignThread) { IsBackground = true, Name = $"SwitchedGroupAssigner {controlGroupName} Assign Thread" };
			ThreadManager.Add(assignThread);
			assignThread.Start();

			foreach (var function in switchFunctionsAndGroups)
			{
				var networkFunctionId = function.Key;
				// The control mirrors the function's regularity, regular and index with "Control"
				// appended to its name, e.g. function "Mic" regular 3 gives control "MicControl"
				// regular 3.
				var newSwitchFunction = new EventAssignerControl(networkFunctionId.Name + "Control",
																					 networkFunctionId.Regularity,
																					 networkFunctionId.Regular,
																					 networkFunctionId.Index);
				// Added to the map before the handler is attached and the assignment is made, so
				// any display change finds its entry.
				m_switchControls.Add(newSwitchFunction, function.Value);
				newSwitchFunction.DisplayChanged += SwitchControl_DisplayChanged;

                // Binds the new control at the machine location to the network function at that
                // function's own location.
                AssignerLib.Assigner.TheAssigner.AssignById(newSwitchFunction.Id, AssignerControlLocation.EtmsMachineLocation, networkFunctionId,
                                                networkFunctionId.Location);
			}
		}

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwitchedGroupAssigner");

		private void SwitchControl_DisplayChanged(object sender, ValueEventArgs e)
		{
            var ledValue = e as LedValueEventArgs;
            if (ledValue != null)
            {
                // Only an On status selects a group; other statuses are ignored, so the last
                // selection stays after a switch goes off.
                if (ledValue.LedStatus == LedStatus.On)
                {
                    var eventAssignerControl = sender as EventAssignerControl;
                    if (eventAssignerControl != null)
                    {
                        FunctionGroupId value;
                        // A control missing from the map is logged and leaves the current
                        // selection and queue untouched.
                        if (!m_switchControls.TryGetValue(eventAssignerControl, out value))
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0,
                                                    "Received switch control input from unregistered control {0}",
                                                    eventAssignerControl);
                            return;
                        }

                        lock (m_selectionLock)
                        {
                            m_selectedFunctionGroupId = value;
                        }

                        QueueAssignment();
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                                                "Received switch control input from unknown control type: {0}",
                                                sender.GetType());
                    }
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                                        "Received unsupported switch control input type: {0}", e.GetType());
            }
        }

	    private void QueueAssignment()
	    {
		    lock (m_queueLock)
		    {
			    // The queued slot is overwritten, not appended, so only the newest selection
			    // survives until the thread reads it.
			    m_queuedReference.Value = m_selectedFunctionGroupId;
		    }
            m_updateEvent.Set();
	    }

        private void AssignThread()
        {
            ThreadManager.Add();
            FunctionGroupReference temporaryLineProviderReference = new FunctionGroupReference();
            // WaitOne with no timeout returns true on each signal, so this loop runs for the life
            // of the background thread.
            while (m_updateEvent.WaitOne())
            {
                try
                {
                    lock (m_queueLock)
                    {
                        // Copying under the lock gives the thread one value to work with while the
                        // handler may overwrite the slot.
                        temporaryLineProviderReference.CopyFrom(m_queuedReference);
                    }
                    FunctionGroupId temporaryFunctionGroupId = temporaryLineProviderReference.Value;
                    if (temporaryFunctionGroupId != null)
                        Singleton<GroupManager>.Instance.Assign(m_controlGroup, temporaryFunctionGroupId);
                }
                catch (Exception exception)
                {
                    // Logging and continuing keeps the loop alive, so a failed assignment does not
                    // block later selections.
                    s_trace.TraceEvent(TraceEventType.Error, 0, exception.Message);
                }
            }
        }

        /// <summary>
        /// Wraps one group reference so the handler and the thread exchange it through a single
        /// field copy.
        /// </summary>
        private struct FunctionGroupReference
        {
            public FunctionGroupId Value;

            public void CopyFrom(FunctionGroupReference other)
            {
                this.Value = other.Value;
            }
        }
	}
}
