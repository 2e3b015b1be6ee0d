using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
	/// <summary>
	/// Supports configuration of the assignement of a function group that can be reassigned dynamically at runtime
	/// </summary>
	/// <remarks>For instance a plugins containing a lot of html pages on the server tend to flash. 
	/// It might be better to split the plugin configuration into smaller pieces.
	/// The constructor of this class accepts an ID of a function group and an ID of a control group. As the assignment is not regular anymore it is not possible to
	/// find the functioon group assigner by its ID.</remarks>
	public class TileFunctionStaticGroupAssigner
	{
		/// <summary>
		/// This is the trace for static group assigners, it it declared here, because the application noe passes us in the static group configs a function group assigner, so we can not hard code the trace name. Instead we hardcode the name of the class containing the common functionality. the class itself will be derived for specific configs
		/// </summary>
		public static readonly SeverityTraceSource Trace = new SeverityTraceSource("TileFunctionStaticGroupAssigner", SourceLevels.Information);

		/// <summary>
		/// </summary>
		/// <param name="functionGroupName">Name of the function group to be assigned.</param>
		/// <param name="functionGroupRegularity">The regularity of the function group.</param>
		/// <param name="functionGroupRegular">The regular number of the function group.</param>
		/// <param name="functionGroupIndex">The index within a regular of the function group.</param>
		/// <param name="controlGroupName">Name of the control type.</param>
		/// <param name="controlGroupRegularity">The regularity of the control type.</param>
		/// <param name="controlGroupRegular">The regular number of the control type.</param>
		/// <param name="controlGroupIndex">The index within a regular of the control type.</param>
		/// <param name="testModeControlGroupName">Name of the control type.</param>
		/// <param name="testModeControlGroupRegularity">The regularity of the control type.</param>
		/// <param name="testModeControlGroupRegular">The regular number of the control type.</param>
		/// <param name="testModeControlGroupIndex">The index within a regular of the control type.</param>
		public TileFunctionStaticGroupAssigner(	string functionGroupName,
																			AssignerRegularity functionGroupRegularity,
																			int functionGroupRegular,
																			int functionGroupIndex,
																			string controlGroupName,
																			AssignerRegularity controlGroupRegularity,
																			int controlGroupRegular,
																			int controlGroupIndex,
																			string testModeControlGroupName,
																			AssignerRegularity testModeControlGroupRegularity,
																			int testModeControlGroupRegular,
																			int testModeControlGroupIndex)
		{
			// The function group is resolved once. A missing group is traced, and construction
			// then fails with an ArgumentException.
			var functionGroupId = new FunctionGroupId(functionGroupName, functionGroupRegularity, functionGroupRegular, functionGroupIndex);
			m_functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(functionGroupId);
			if (m_functionGroup == null)
			{
				Trace.TraceEvent(TraceEventType.Error, 0, "TileFunctionStaticGroupAssigner: Cannot find function group {0}", functionGroupId);
				throw new ArgumentException("TileFunctionStaticGroupAssigner: Cannot find function group " + functionGroupId);
			}

			m_controlGroupId = new ControlGroupId(controlGroupName, controlGroupRegularity, controlGroupRegular, controlGroupIndex);
			// The test mode target is a separate control group; only one of the two holds the
			// function group at a time.
			m_testModeControlGroupId = new ControlGroupId(testModeControlGroupName, testModeControlGroupRegularity, testModeControlGroupRegular, testModeControlGroupIndex);

			// The thread waits until the QueueAssignment call below signals it.
			var assignThread = new Thread(AssignThread) { IsBackground = true, Name = $"TileFunctionStaticGroupAssigner {functionGroupName} Assign Thread" };
			ThreadManager.Add(assignThread);
			assignThread.Start();

			m_inTestMode = false;
			// The initial queue puts the function group on the normal control group and clears the
			// test mode one.
			QueueAssignment();
		}

        public void SetTestMode(bool inTestMode)
        {
            // A repeated value queues nothing, so calling SetTestMode with the current mode does
            // not reassign.
            if (m_inTestMode == inTestMode)
                return;

            m_inTestMode = inTestMode;
            QueueAssignment();
        }

		private readonly object m_queueLock = new object();
		private readonly FunctionGroup m_functionGroup;
		private readonly ControlGroupId m_controlGroupId;
		private readonly ControlGroupId m_testModeControlGroupId;
		private readonly AutoResetEvent m_updateEvent = new AutoResetEvent(false);
		private bool m_inTestMode;
		private TestModeReference m_queuedTestMode;

		/// <summary>
		/// Only the newest mode is kept. Several toggles before the thread wakes apply just the
		/// final mode.
		/// </summary>
		private void QueueAssignment()
		{
			lock (m_queueLock)
			{
				m_queuedTestMode.Value = m_inTestMode;
			}
			m_updateEvent.Set();
		}

		private void AssignThread()
		{
			ThreadManager.Add();
			TestModeReference testModePluginReference = new TestModeReference();
			// WaitOne without a timeout only returns true, so this loop runs for the life of the
			// process.
			while (m_updateEvent.WaitOne()) // event set every time we update
			{
				try
				{
					// collect the latest groupID for test mode
					lock (m_queueLock)
					{
						// get a single copy of the queued test mode
						testModePluginReference.CopyFrom(m_queuedTestMode);
					}
					bool inTestMode = testModePluginReference.Value;

					// Each branch assigns to one control group first and then clears the other. If
					// Assign throws, the clear is skipped and the error is traced.
					if (inTestMode)
					{
						Trace.TraceEvent(TraceEventType.Verbose, 0, "TileFunctionStaticGroupAssigner: Assigning test control group");
						Singleton<GroupManager>.Instance.Assign(m_testModeControlGroupId, m_functionGroup);
						Singleton<GroupManager>.Instance.AssignNoFunctions(m_controlGroupId);
					}
					else
					{
						Trace.TraceEvent(TraceEventType.Verbose, 0, "TileFunctionStaticGroupAssigner: Assigning normal control group");
						Singleton<GroupManager>.Instance.Assign(m_controlGroupId, m_functionGroup);
						Singleton<GroupManager>.Instance.AssignNoFunctions(m_testModeControlGroupId);
					}
				}
				catch (Exception exception)
				{
					// we dont want the thread to die..
					Trace.TraceEvent(TraceEventType.Error, 0, exception.Message);
				}
			}
		}

        /// <summary>
        /// A wrapper for the queued mode. It is copied under m_queueLock so the thread reads one
        /// value written by a single QueueAssignment call.
        /// </summary>
        private struct TestModeReference
        {
            public bool Value;

            public void CopyFrom(TestModeReference other)
            {
                this.Value = other.Value;
            }
        }
	}
}
