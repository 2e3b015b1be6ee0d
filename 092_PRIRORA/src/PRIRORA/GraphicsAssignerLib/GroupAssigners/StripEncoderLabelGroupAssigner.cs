using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
	/// <summary>
	/// Uses the current tile id to assign a function group from the given function group.
	/// The functions in the function group will be assigned to the function depending on the BAY number of the application.
	/// </summary>
	public class StripEncoderLabelGroupAssigner
	{
		/// <summary>
		/// </summary>
		/// <param name="controlGroupId">The control group to be assigned with the function.</param>
		/// <param name="functionGroupName">The function group to be assigned with the control.</param>
		/// <param name="blankFunctionGroupId">The function group that is assigned to the control if the current tile ID is not registered.</param>
		public StripEncoderLabelGroupAssigner([NotNull] ControlGroupId controlGroupId, [NotNull] string functionGroupName, [NotNull] FunctionGroupId blankFunctionGroupId)
		{
			// The control group is resolved once and reused by the assign thread. A missing group
			// is traced, and construction then fails with an ArgumentException.
			m_controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
			if (m_controlGroup == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot find control group {0}", controlGroupId);
				throw new ArgumentException("StripEncoderLabelGroupAssigner: Cannot find control group " + controlGroupId);
			}
            m_functionGroupName = functionGroupName;
            m_blankFunctionGroupId = blankFunctionGroupId;
            // The thread starts before anything is queued and blocks on the update event until the
            // first signal. IsBackground keeps it from holding the process open at exit.
            var assignThread = new Thread(AssignThread) { IsBackground = true, Name = $"StripEncoderLabelGroupAssigner {controlGroupId} Assign Thread" };
            ThreadManager.Add(assignThread);
            assignThread.Start();

			// Every change of the followed detail tile recomputes which bay group this control
			// group gets.
			ConsoleHardwareConfigStore.FollowDetailTileIdChanged += FollowDetailTileIdChanged;

			// The assigner is registered under s_lock so RegisterChanTile can recompute every live
			// assigner when a new tile arrives.
			lock (s_lock)
            {
                s_assigners.Add(this);
            }

			// This sets the initial assignment: the blank group, unless the followed tile is
			// already registered.
			UpdateReference();
		}

		#region Static members

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("StripEncoderLabelGroupAssigner");
		private static readonly List<StripEncoderLabelGroupAssigner> s_assigners = new List<StripEncoderLabelGroupAssigner>();
		private static readonly object s_lock = new object();
		private static readonly Dictionary<int, int> s_tileBayNumbers = new Dictionary<int, int>();

		/// <summary>
		/// Registers a new tile id with its function group prefix for use with the StripEncoderLabelGroupAssigner
		/// The number after the function group name prefix depends on the bay number, e.g. bay 1 uses FuntionGroup1, bay 8 uses FunctionGroup8.
		/// </summary>
		/// <param name="tileId">Tile id to register.</param>
		/// <param name="bayNumber">Bay number that will be used as the suffix for the function group name.</param>
		public static void RegisterChanTile(int tileId, int bayNumber)
		{
			lock (s_lock)
            {
                // Dictionary.Add throws ArgumentException for a tile id that is already present, so
                // each tile can be registered only once.
                s_tileBayNumbers.Add(tileId, bayNumber);

                // UpdateReference takes s_lock again while this loop holds it. That works because
                // Monitor locks are reentrant on the same thread.
                foreach (var assigner in s_assigners)
                {
                    assigner.UpdateReference();
                }
            }
		}

		#endregion

		private readonly string m_functionGroupName;
		private readonly FunctionGroupId m_blankFunctionGroupId;
		private readonly ControlGroup m_controlGroup;
		private FunctionGroupId m_currentFunctionGroupId;
		private readonly object m_queueLock = new object();
		private FunctionGroupReference m_queuedReference;
		private readonly AutoResetEvent m_updateEvent = new AutoResetEvent(false);

		private void FollowDetailTileIdChanged(object sender, ConsoleHardwareConfigStore.FollowDetailTileIdEventArgs e)
		{
			UpdateReference();
		}

		private void UpdateReference()
		{
			// The blank group is kept when no tile is followed or the followed tile has no
			// registered bay.
			FunctionGroupId temporaryFunctionGroupId = m_blankFunctionGroupId; //default
			int? tileId = ConsoleHardwareConfigStore.GetFollowDetailTileId();
			if (tileId != null)
			{
				lock (s_lock)
                {
                    int bayNumber;
                    if (s_tileBayNumbers.TryGetValue(tileId.Value, out bayNumber))
                    {
                        // The bay number becomes the regular of the group, with index 0. For
                        // example, name "Strip" with bay 3 gives PartiallyRegular group "Strip",
                        // regular 3, index 0.
                        temporaryFunctionGroupId = new FunctionGroupId(m_functionGroupName, AssignerRegularity.PartiallyRegular, bayNumber, 0);
                    }
                }
			}
            // store the generated function group id and update the control
			m_currentFunctionGroupId = temporaryFunctionGroupId;
            // Only the id is queued here; the actual assignment runs on the assign thread.
            QueueAssignment();
		}

        // separate thread to avoid screen flashing
        private void QueueAssignment()
        {
			lock (m_queueLock)
			{
                // overwrite the queued reference with the lastest one
                m_queuedReference.Value = m_currentFunctionGroupId;
			}
            // AutoResetEvent folds several Sets before a wake-up into one, and the thread then
            // reads only the newest queued id. Intermediate ids are skipped.
            m_updateEvent.Set();
        }

		private void AssignThread()
		{
			ThreadManager.Add();
			FunctionGroupReference temporaryNetworkReference = new FunctionGroupReference();
			// WaitOne without a timeout only returns true, so this loop runs for the life of the
			// process.
			while (m_updateEvent.WaitOne()) // event set every time we update
			{
				try
				{
                    // collect the latest groupID
				    lock (m_queueLock)
					{
                        // get a single reference to the queued name object
                        temporaryNetworkReference.CopyFrom(m_queuedReference);
					}
					FunctionGroupId temporaryFunctionGroupId = temporaryNetworkReference.Value;

					// A null id is skipped instead of being passed to Assign.
					if (temporaryFunctionGroupId != null)
					    Singleton<GroupManager>.Instance.Assign(m_controlGroup, temporaryFunctionGroupId);
				}
				catch (Exception exception)
				{
					// we dont want the thread to die..
					s_trace.TraceEvent(TraceEventType.Error, 0, exception.Message);
				}
			}
		}

        /// <summary>
        /// A wrapper for the queued id. It is copied under m_queueLock so the thread reads one
        /// value written by a single QueueAssignment call.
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
