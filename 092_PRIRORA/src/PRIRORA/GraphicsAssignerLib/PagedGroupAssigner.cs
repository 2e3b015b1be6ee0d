/*
 * Assigns a contiguous range of control groups to function groups paged by a monitored regularity
 * and regular. The constructor looks up every control group, starts a background worker and binds
 * an automatic control to the monitoring function. When that control's display reports a new
 * selection, the values are snapshotted under m_threadLock and an AutoResetEvent wakes the worker.
 * For each control group the worker computes the function group in the page containing the
 * selected regular, looks it up and assigns it. It assigns no functions when none applies or the
 * group is not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
	public class PagedGroupAssigner
	{
		/// <summary>
		/// Create a PagedGroupAssigner
		/// </summary>
		/// <param name="controlGroupName">Name of the control group (e.g. a routing number).</param>
		/// <param name="controlGroupRegularity">AssignerRegularity pf the control group(s) in this bank (normally RoutingIndex).</param>
		/// <param name="controlGroupMinRegular">The regular of the first control group.</param>
		/// <param name="controlGroupMaxRegular">The regular of the last control group.</param>
		/// <param name="functionGroupName">Name of the function group.</param>
		/// <param name="selectedRegularityRegularFunctionId">The address of the monitoring source which enables to change between multiple function groups.</param>
		/// <param name="defaultFunctionGroupRegularity">Optional regularity for the function groups.</param>
		/// <param name="blankFunctionGroupId">Optional blank FunctionGroup to assign to a non existing function group.</param>
		public PagedGroupAssigner(string controlGroupName, AssignerRegularity controlGroupRegularity, int controlGroupMinRegular, int controlGroupMaxRegular, string functionGroupName, NetworkFunctionId selectedRegularityRegularFunctionId, AssignerRegularity defaultFunctionGroupRegularity = AssignerRegularity.NoRegularity, FunctionGroupId blankFunctionGroupId = null)
		{
            m_defaultFunctionGroupRegularity = defaultFunctionGroupRegularity;
            m_blankFunctionGroupId = blankFunctionGroupId;

			// Holds one entry per regular from min to max inclusive, so min 1 and max 4 give four
			// control groups.
			m_controlGroups = new List<ControlGroup>(1 + controlGroupMaxRegular - controlGroupMinRegular);
			for (int i = controlGroupMinRegular; i <= controlGroupMaxRegular; i++)
			{
				ControlGroupId controlGroupId = new ControlGroupId(controlGroupName, controlGroupRegularity, i, 0);
				ControlGroup group = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
				if (null == group)
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "PagedGroupAssigner: Cannot find control group {0}", controlGroupId);
					// A missing control group aborts construction after the error is traced.
					throw new ArgumentException("PagedGroupAssigner: Cannot find control group " + controlGroupId);
				}
				m_controlGroups.Add(group);
			}
			// The page size used by getFunctionGroupId equals the number of control groups.
			m_numBanksOfControlGroups = m_controlGroups.Count;

			m_functionGroupName = functionGroupName;

			Thread thr = new Thread(AssignToGroups) { IsBackground = true, Name = string.Format("SelectedPathGroupAssigner {0} Assign Thread", controlGroupName)};

			ThreadManager.Add(thr);
			thr.Start();

			// Create a resolver for selecting the function group.
			m_selectedRegularityRegularControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic, 0, 0);
			m_selectedRegularityRegularControl.DisplayChanged += OnSelectedRegularityRegularDisplayChanged;
			// Binding the control to the monitoring function is what makes selection changes
			// arrive through OnSelectedRegularityRegularDisplayChanged. No assignment happens
			// before the first such event.
			AssignerLib.Assigner.TheAssigner.AssignById(m_selectedRegularityRegularControl, selectedRegularityRegularFunctionId, selectedRegularityRegularFunctionId.Location);
		}

		private void OnSelectedRegularityRegularDisplayChanged(object sender, ValueEventArgs v)
		{
			if (v is RegularityRegularValueEventArgs rp)
			{
				// Other event types are ignored. The first matching event always triggers an
				// assignment because m_cfsUnitialized starts true, even when its values equal the
				// initial ones. Later events trigger only on a change.
				if (rp.Regularity != m_selectedPathRegularity
					|| rp.Regular != m_selectedPathRegular
					|| m_cfsUnitialized)
				{
					m_selectedPathRegularity = rp.Regularity;
					m_selectedPathRegular = rp.Regular;
					m_cfsUnitialized = false;
					SetBankHasChanged();
				}
			}
		}
		/// <summary>
		/// Regularity and regular are copied together under the lock so the worker reads a
		/// consistent pair. Several signals before the worker runs collapse into one pass using the
		/// latest values.
		/// </summary>
		private void SetBankHasChanged()
		{
			lock (m_threadLock)
			{
				m_updateInfo.SelectedPathRegularity = m_selectedPathRegularity;
				m_updateInfo.SelectedPathRegular = m_selectedPathRegular;
			}
			m_bankAssignThreadEvent.Set();
		}
		#region Interface
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("PagedGroupAssigner");
		private readonly List<ControlGroup> m_controlGroups;
		private readonly String m_functionGroupName;
		private readonly FunctionGroupId m_blankFunctionGroupId;
		private readonly Object m_threadLock = new Object();
		private readonly AutoResetEvent m_bankAssignThreadEvent = new AutoResetEvent(false);
		private readonly int m_numBanksOfControlGroups;
		private readonly AssignerRegularity m_defaultFunctionGroupRegularity;

		private struct UpdateInfo
		{
			public AssignerRegularity SelectedPathRegularity;
			public int SelectedPathRegular;

			public void CopyFrom(UpdateInfo other)
			{
				this.SelectedPathRegularity = other.SelectedPathRegularity;
				SelectedPathRegular = other.SelectedPathRegular;
			}
		}

		// Local copies of member variables, used in the AssignToGroups() thread.
		private UpdateInfo m_updateInfo;

		private AssignerRegularity m_selectedPathRegularity;
		private int m_selectedPathRegular = -1;
		private readonly AutoEventAssignerControl m_selectedRegularityRegularControl;
		private bool m_cfsUnitialized = true;

		private FunctionGroupId getFunctionGroupId(AssignerRegularity selectedRegularity,int selectedRegular, int groupNum)
		{
			//get actuals
			AssignerRegularity selectedRegularityActual;
			int selectedRegularActual;

			// With no selected regularity, the default regularity is used at its minimum regular,
			// so the groups show its first page. If the default is also NoRegularity, the blank id
			// is returned, which may be null.
			if (selectedRegularity == AssignerRegularity.NoRegularity)
			{
				selectedRegularityActual = m_defaultFunctionGroupRegularity;
				selectedRegularActual = AssignerRegularityHelper.Min(selectedRegularityActual);
			}
			else
			{
				selectedRegularityActual = selectedRegularity;
				selectedRegularActual = selectedRegular;
			}

			//assign			

			if (selectedRegularityActual == AssignerRegularity.NoRegularity)
			{
				return m_blankFunctionGroupId;
			}

			// Rounds the selection down to the start of its page and adds the group's position.
			// With a minimum of 1, four control groups and selected regular 6: (6-1)/4 is 1, times
			// 4 is 4, so groups 0 to 3 get regulars 5 to 8.
			int regular = (((selectedRegularActual - AssignerRegularityHelper.Min(selectedRegularityActual)) / m_numBanksOfControlGroups) * m_numBanksOfControlGroups)
				+ groupNum
				+ AssignerRegularityHelper.Min(selectedRegularityActual);

			// Slots past the regularity's maximum get the blank id; for example, 11 and 12 when
			// the maximum is 10 and the page runs 9 to 12.
			if (regular > AssignerRegularityHelper.Max(selectedRegularityActual))
			{
				return m_blankFunctionGroupId; //no function available for this regular don't assign
			}

			return new FunctionGroupId(m_functionGroupName, selectedRegularityActual, regular, 0);
		}

		private void AssignToGroups()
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

					for (int controlGroupId = 0; controlGroupId < m_controlGroups.Count; controlGroupId++)
					{
						ControlGroup controlGroup = m_controlGroups[controlGroupId];

						FunctionGroup functionGroup;
						// controlGroupId is the zero-based list position, used as the offset
						// within the page.
						FunctionGroupId functionGroupId = getFunctionGroupId(update.SelectedPathRegularity, update.SelectedPathRegular, controlGroupId);
						// A null id, or an id with no matching function group, leaves the control
						// group with no functions.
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
							Singleton<GroupManager>.Instance.Assign(controlGroup, functionGroup);
						}
						else
						{
							Singleton<GroupManager>.Instance.AssignNoFunctions(controlGroup);
						}
					}
				}
				catch (Exception e)
				{
					// Errors are traced and the loop goes back to waiting, so one failed pass does
					// not stop the worker.
					TraceSource.TraceEvent(TraceEventType.Error, 0, e.Message);
				}
			}
		}
		#endregion
	}
}
