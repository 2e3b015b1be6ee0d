using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.GroupAssigners
{
	/// <summary>
	/// Uses the current MCP application's Bay number in control position to assign a function group from the given function group.
	/// The functions in the function group will be assigned to the function depending on the name of the function group id in combination with the BAY number of the application.
	/// </summary>
	public class BroadcastStripEncoderLabelGroupAssigner
	{
		/// <summary>
		/// </summary>
		/// <param name="controlGroupId">The control group to be assigned with the function.</param>
		/// <param name="functionGroupName">The function group reference name to be assigned with the control.</param>
		/// <param name="blankFunctionGroupId">The function group that is assigned to the control if the bay number is not registered.</param>
		/// <param name="controlLocation">The location that is currently operating as the master</param>
		public BroadcastStripEncoderLabelGroupAssigner([NotNull] ControlGroupId controlGroupId,
                                              [NotNull] string functionGroupName,
                                              [NotNull] FunctionGroupId blankFunctionGroupId,
                                                        AssignerControlLocation controlLocation)
		{
			// These asserts check arguments; the null and empty cases are not otherwise handled
			// below.
			PriroraAssert.Assert(controlGroupId != null);
			PriroraAssert.Assert(!string.IsNullOrEmpty(functionGroupName));
			PriroraAssert.Assert(controlLocation != AssignerControlLocation.None);

            // A missing control group is traced, and construction then fails with an
            // ArgumentException.
            m_controlGroup = Singleton<GroupManager>.Instance.FindControlGroup(controlGroupId);
            if (m_controlGroup == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Cannot find control group {0}", controlGroupId);
                throw new ArgumentException($"BroadcastStripEncoderLabelGroupAssigner: Cannot find control group {controlGroupId}");
            }
            m_functionGroupName = functionGroupName;
            m_blankFunctionGroupId = blankFunctionGroupId;
            m_controlLocation = controlLocation;

            // The thread waits on the update event; nothing is queued until a display change or a
            // tile registration arrives.
            var assignThread = new Thread(AssignThread) { IsBackground = true, Name = $"StripEncoderLabelGroupAssigner {controlGroupId} Assign Thread" };
            ThreadManager.Add(assignThread);
            assignThread.Start();

			lock (s_lock)
            {
                s_assigners.Add(this);
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, $"BroadcastStripEncoderLabelGroupAssigner: Control Group {controlGroupId.Name}, Function Group {functionGroupName}, Location {controlLocation}");

		    // Each DisplayChanged on this control carries the current application view list and
		    // triggers a recompute. The constructor itself queues nothing, so the control group
		    // keeps its existing assignment until then.
		    var applicationSelectControl = new AutoEventAssignerControl("ApplicationViewSelectCtrl",
                                              AssignerRegularity.Automatic, 0, 0);
            applicationSelectControl.DisplayChanged += ApplicationViewSelectCtrl_DisplayChanged;
            // This binds the control to ApplicationViewSelectFunction at the user interface
            // location, which is the source of those display changes.
            AssignerLib.Assigner.TheAssigner.AssignByName(applicationSelectControl, "ApplicationViewSelectFunction", AssignerRegularity.Regular, 0, 0,
                                              AssignerFunctionLocation.UserInterfaceLocation);
		}

		#region Static members

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BroadcastStripEncoderLabelGroupAssigner", SourceLevels.Warning);
		private static readonly List<BroadcastStripEncoderLabelGroupAssigner> s_assigners = new List<BroadcastStripEncoderLabelGroupAssigner>();
		private static readonly object s_lock = new object();
		private static readonly Dictionary<ScreenType, int> s_screenTypeBayNumbers = new Dictionary<ScreenType, int>();

		/// <summary>
		/// Registers a new tile id with its function group prefix for use with the StripEncoderLabelGroupAssigner
		/// The number after the function group name prefix depends on the bay number, e.g. bay 1 uses FuntionGroup1, bay 8 uses FunctionGroup8.
		/// </summary>
		/// <param name="tileId">Tile id to register.</param>
		/// <param name="bayNumber">Bay number that will be used as the suffix for the function group name.</param>
		public static void RegisterChanTile(int tileId, int bayNumber)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, $"RegisterChanTile tile id {tileId}, bay number {bayNumber}");
			ScreenType screenType;
			// A tile with no known screen type is only traced and otherwise ignored.
			if (ConsoleHardwareConfigStore.GetScreenTypeForTileId(tileId, out screenType))
			{
			    s_trace.TraceEvent(TraceEventType.Information, 0, $"RegisterChanTile tile id {tileId}, bay number {bayNumber}, screen type {screenType}");
                // UpdateReference re-enters s_lock on the same thread, which Monitor allows.
                lock (s_lock)
                {
                    // This map is keyed by screen type. A second tile with the same screen type
                    // replaces the earlier bay number.
                    s_screenTypeBayNumbers[screenType] = bayNumber;

                    foreach (var assigner in s_assigners)
                    {
                        assigner.UpdateReference();
                    }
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
		private ApplicationViewSelectListValueEventArgs m_applicationViewSelectList;
	    private readonly AutoResetEvent m_updateEvent = new AutoResetEvent(false);
	    private readonly AssignerControlLocation m_controlLocation;

		private void ApplicationViewSelectCtrl_DisplayChanged(object sender, ValueEventArgs e)
		{
            // Any other value type is only traced, and the previous list stays in use.
            if (e is ApplicationViewSelectListValueEventArgs appViewListValueEventArgs)
            {
                m_applicationViewSelectList = appViewListValueEventArgs;
                UpdateReference();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ApplicationViewSelectCtrl_DisplayChanged received unsupported value type " + e.GetType());
            }
        }

	    private void UpdateReference()
	    {
	        var temporaryGroupId = m_blankFunctionGroupId;
            // Reading the field once keeps the whole computation on one list even if the UI thread
            // replaces it meanwhile.
            var listValueEventArgs = m_applicationViewSelectList; //store reference as other thread can update at any time

            if (listValueEventArgs != null)
            {
                // Find returns the first view whose application maps to this assigner's control
                // location, or null if none does.
                ApplicationViewSelectValueEventArgs applicationViewSelectValueEventArgs =
                    listValueEventArgs.ApplicationViewSelectList.Find(IsControlLocation);

                // Only a shown view with one of these two screen ids selects a bay group. Every
                // other case falls back to the blank group.
                if (applicationViewSelectValueEventArgs != null &&
                    applicationViewSelectValueEventArgs.Show &&
                    (applicationViewSelectValueEventArgs.ScreenId == ScreenID.PlatformCountdownClock || applicationViewSelectValueEventArgs.ScreenId == ScreenID.PlatformLedSignShort))
                {
                    if (ScreenTypeHelpers.ToScreenType(applicationViewSelectValueEventArgs.ScreenId, out var screenType))
                    {
                        lock (s_lock)
                        {
                            // A screen type that has no registered bay also leaves the blank
                            // group.
                            if (s_screenTypeBayNumbers.TryGetValue(screenType, out var bayNumber))
                            {
                                temporaryGroupId = new FunctionGroupId(m_functionGroupName, AssignerRegularity.PartiallyRegular, bayNumber, 0);
                            }
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "ApplicationViewSelectCtrl_DisplayChanged: Couldn't find ScreenType for {0}",applicationViewSelectValueEventArgs.ScreenId);
                    }
                }
			}

			m_currentFunctionGroupId = temporaryGroupId;

			// This is Information level, but the trace source was created with
			// SourceLevels.Warning, so it is filtered out unless reconfigured.
			s_trace.TraceEvent(TraceEventType.Information, 0, $"ApplicationViewSelectCtrl_DisplayChanged: Control Group {m_controlGroup.Id.Name}, Function Group {m_currentFunctionGroupId.Name}, Location {m_controlLocation}");
			QueueAssignment();
        }

        private void QueueAssignment()
        {
			lock (m_queueLock)
			{
                // overwrite the queued reference with the lastest one
                m_queuedReference.Value = m_currentFunctionGroupId;
			}
	        // Sets that come before the thread wakes collapse into one; only the newest queued id
	        // is assigned.
	        m_updateEvent.Set();
        }

		private void AssignThread()
		{
			ThreadManager.Add();
            FunctionGroupReference temporaryNetworkReference = new FunctionGroupReference();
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

	    private bool IsControlLocation(ApplicationViewSelectValueEventArgs applicationView)
	    {
            // Application names that do not parse to a control location never match.
            if (applicationView.ApplicationName.ToServerLocation().ToAssignerControlLocation(out var parsedLocation))
            {
                return parsedLocation == m_controlLocation;
            }

            return false;
        }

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
