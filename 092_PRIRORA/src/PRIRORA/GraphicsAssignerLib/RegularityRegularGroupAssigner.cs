using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
	/// <summary>
	/// Manages the Addressing and Assignment of FunctionGroups to ControlGroups based on a MONITORING controller which is the "monitoring source".
	/// </summary>
	public class RegularityRegularGroupAssigner
	{
		/// <summary>
		/// Create a RegularityRegularGroupAssigner
		/// </summary>
		/// <param name="controlGroupName">Name of the control group (e.g. a routing number).</param>
		/// <param name="controlGroupRegularity">AssignerRegularity pf the control group(s) in this bank (normally RoutingIndex).</param>
		/// <param name="controlGroupRegular">The regular of the control group.</param>
		/// <param name="functionGroupName">Name of the function group.</param>
		/// <param name="selectedRegularityRegularFunctionId">The address of the monitoring source which enables to change between multiple function groups.</param>
		/// <param name="blankFunctionGroupId">The virtual function group to apply when no my group is found. Optional.</param>
		/// <param name="forceFunctionGroupRegular">The selected regular to address the function group if different. Optional.</param>
		/// <param name="startAssignmentThread">Starts the assignment thread for the group. Defaults to true.</param>
		public RegularityRegularGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, int controlGroupRegular, string functionGroupName, NetworkFunctionId selectedRegularityRegularFunctionId, FunctionGroupId blankFunctionGroupId = null, int? forceFunctionGroupRegular = null, bool startAssignmentThread = true)
		{
			m_blankFunctionGroupId = blankFunctionGroupId;
			m_forceFunctionGroupRegular = forceFunctionGroupRegular;

			// Find our control group.
			ControlGroupId controlGroupId = new ControlGroupId(controlGroupName, controlGroupRegularity, controlGroupRegular, 0);
			m_controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
			if (null == m_controlGroup)
			{
				TraceSource.TraceEvent(TraceEventType.Error, 0, "Cannot find control group {0}", controlGroupId);
				throw new ArgumentException("RegularityRegularGroupAssigner: Cannot find control group " + controlGroupId);
			}

			m_functionGroupName = functionGroupName;

			// Create a resolver for selecting the function group.
			m_selectedRegularityRegularControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic, 0, 0);
			m_selectedRegularityRegularControl.PrepareChanged += m_selectedRegularityRegularControl_PrepareChanged;
			m_selectedRegularityRegularControl.DisplayChanged += OnSelectedRegularityRegularDisplayChanged;
			AssignerLib.Assigner.TheAssigner.AssignById(m_selectedRegularityRegularControl, selectedRegularityRegularFunctionId, selectedRegularityRegularFunctionId.Location);

			if (startAssignmentThread)
			{
				StartAssignmentThread();
			}
		}

		/// <summary>
		/// Starts the assignment thread.
		/// </summary>
        public void StartAssignmentThread()
		{
			// Exchange sets the flag and returns the previous value in one step, so only the first
			// caller starts a thread even when callers race.
			if (Interlocked.Exchange(ref m_threadStartedState, 1) == 1)
			{
				TraceSource.TraceEvent(TraceEventType.Error, 0, "StartAssignmentThread() called but assignment thread already started");
				return;
			}

			Thread thr = new Thread(AssignToGroup) { IsBackground = true };
			thr.Name = string.Format("SelectedPathGroupAssigner {0} Assign Thread", m_controlGroup?.Id.Name);


			ThreadManager.Add(thr);
			thr.Start();

			// Queues an initial assignment from whatever selection is already known, since a
			// display change may have come in before the thread existed.
			SetGroupHasChanged();
		}

		#region Handlers
		protected virtual void m_selectedRegularityRegularControl_PrepareChanged(object sender, PrepareEventArgs e)
		{

		}
		/// <summary>
		/// Used by an overriding class to resolve the function group based on the selected_regularity/regular and to set the bank if it changes.
		/// </summary>
		protected virtual void ApplyRegularityRegular()
		{
			SetGroupHasChanged();
		}
		private void OnSelectedRegularityRegularDisplayChanged(object sender, ValueEventArgs v)
		{
			if (v is RegularityRegularValueEventArgs rp)
			{
				// Unlike the paged assigner, an unchanged first value is ignored here; the initial
				// assignment comes from StartAssignmentThread instead.
				if (rp.Regularity != m_selectedPathRegularity
					|| rp.Regular != m_selectedPathRegular)
				{
					m_selectedPathRegularity = rp.Regularity;
					m_selectedPathRegular = rp.Regular;
					ApplyRegularityRegular();
				}
			}
		}
		#endregion
		private void SetGroupHasChanged()
		{
			lock (m_threadLock)
			{
				m_updateInfo.SelectedPathRegularity = m_selectedPathRegularity;
				m_updateInfo.SelectedPathRegular = m_selectedPathRegular;
			}
			m_bankAssignThreadEvent.Set();
		}

		private void AssignToGroup()
		{
			ThreadManager.Add((string)null);
			UpdateInfo update = new UpdateInfo();
			while (m_bankAssignThreadEvent.WaitOne())
			{
				try
				{
					lock (m_threadLock)
					{
						update.CopyFrom(m_updateInfo);
					}

					FunctionGroupId functionGroupId;
					if (update.SelectedPathRegularity != AssignerRegularity.NoRegularity)
					{
						// When set, the forced regular replaces the source's regular, while the
						// source's regularity is still used.
						int regular = m_forceFunctionGroupRegular ?? update.SelectedPathRegular;
						functionGroupId = new FunctionGroupId(m_functionGroupName, update.SelectedPathRegularity, regular, 0);
					}
					else
					{
						// With no regularity selected the optional blank group is used; when that
						// is null the control group gets no functions.
						functionGroupId = m_blankFunctionGroupId;
					}

					FunctionGroup functionGroup;
					if (functionGroupId != null)
					{
						functionGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(functionGroupId);
						if (functionGroup == null)
						{
							TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to find FunctionGroup {0}", functionGroupId);
						}
					}
					else
					{
						functionGroup = null;
					}

					if (functionGroup != null)
					{
						Singleton<GroupManager>.Instance.Assign(m_controlGroup, functionGroup);
					}
					else
					{
						Singleton<GroupManager>.Instance.AssignNoFunctions(m_controlGroup);
					}
				}
				catch (Exception e)
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, e.Message);
				}
			}
		}


		#region Interface
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("RegularityRegularGroupAssigner");
		private readonly ControlGroup m_controlGroup;
		private readonly String m_functionGroupName;
		private readonly FunctionGroupId m_blankFunctionGroupId;
		private readonly int? m_forceFunctionGroupRegular;
		private readonly Object m_threadLock = new Object();
		private readonly AutoResetEvent m_bankAssignThreadEvent = new AutoResetEvent(false);
		private int m_threadStartedState = 0; // an int used to make sure thread is only started once, using Interlocked to read/write/compare-and-exchange

		private struct UpdateInfo
		{
			private AssignerRegularity selectedPathRegularity;
			private int selectedPathRegular;
			public AssignerRegularity SelectedPathRegularity {
				get
				{
					return selectedPathRegularity;
				}
				set
				{
					selectedPathRegularity = value;
				}
			}
			public int SelectedPathRegular {
				get
				{
					return selectedPathRegular;
				}
				set
				{
					selectedPathRegular = value;
				}
			}

			public void CopyFrom(UpdateInfo other)
			{
				SelectedPathRegularity = other.SelectedPathRegularity;
				SelectedPathRegular = other.SelectedPathRegular;
			}
		}

		// Local copies of member variables, used in the AssignToGroup() thread.
		private UpdateInfo m_updateInfo;

		protected AssignerRegularity m_selectedPathRegularity = AssignerRegularity.NoRegularity;
		protected int m_selectedPathRegular = -1;
		protected readonly AutoEventAssignerControl m_selectedRegularityRegularControl;
		#endregion
	}
}
