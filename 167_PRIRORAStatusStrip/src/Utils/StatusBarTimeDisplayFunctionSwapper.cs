/*
 * Follows the application view shown at this assigner's location and rewires the status-bar time
 * controls to match. When the view list changes, the first view whose application name maps to the
 * current location sets the screen. For one of the three console screens the time-of-day control
 * and control id are bound to that screen's plugin function; any other screen, including Unknown,
 * gets a local default function reporting ControlOn. A change of the time-of-day LED state picks
 * the time-of-day or timecode group and swaps it into the parent group at a fixed swap point. The
 * per-screen function ids are filled by RestoreDefaults at the end of the constructor.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using ApplicationViewControllerArgs = PRIRORA.NetworkTypes.ApplicationViewControllerArgs;

namespace PRIRORA.StatusStrip.Utils
{
	using Assigner = PRIRORA.AssignerLib.Assigner;
	/// <summary>
	/// This class alters the assigned FunctionId and swaps the time FunctionGroup when the
	/// Application View changes to show time as timecode or time of day.
	/// </summary>

	public class StatusBarTimeDisplayFunctionSwapper
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(StatusBarTimeDisplayFunctionSwapper));
		private ScreenID m_screenId;
		/// <summary>
		/// Set from the time-of-day LED; true selects the time-of-day group, false the timecode
		/// group.
		/// </summary>
		private bool m_alwaysShowTimeOfday;

		// This may be a subset of all the application view, so not all views will control the status bar.
		private static readonly HashSet<ScreenID> s_validScreens = new HashSet<ScreenID>
		{
			ScreenID.Console,
			ScreenID.ConsoleMedium,
			ScreenID.ConsoleSmall,
		};
		public static HashSet<ScreenID> ValidScreens
		{
			// Returns a new copy on each call, so callers cannot change the set this class checks
			// screens against.
			get { return new HashSet<ScreenID>(s_validScreens); }
		}

		private readonly AssignerGroups.FunctionGroup m_parentGroup;
		private readonly AssignerGroups.FunctionGroup m_timecodeGroup;
		private readonly AssignerGroups.FunctionGroup m_timeOfDayGroup;
		/// <summary>
		/// One entry per valid screen, named as the LED name followed by the screen, so Console
		/// gives "StatusBarTimeIsTimeOfDayConsole".
		/// </summary>
		private readonly Dictionary<ScreenID, FunctionId> m_functionIdsByScreen;
		private readonly ControlId m_timeIsTimeOfDayControlId;

		private readonly AutoEventAssignerControl m_timeIsTimeOfDayControl;
		/// <summary>
		/// Local fallback function whose name includes the assigner location; it reports ControlOn
		/// with no LED colour.
		/// </summary>
		private static readonly ReadonlyLedAssignerFunction s_defaultTimeIsTimeOfDayFunction = new ReadonlyLedAssignerFunction("DefaultStatusBarTimeIsTimeOfDayAssignerFunction" + Assigner.TheAssigner.Location.ToString(),
			AssignerRegularity.Default, ledStatus: LedStatus.ControlOn, ledColourType: LedColourType.None);

		/// <summary>
		/// Create a new instance.
		/// </summary>
		/// <param name="timecodeGroup">Timecode FunctionGroup from app.</param>
		/// <param name="timeOfDayGroup">TimeOfDay FunctionGroup from app.</param>
		/// <param name="parentGroup">Application status bar time FunctionGroup.</param>

		public StatusBarTimeDisplayFunctionSwapper(FunctionGroup parentGroup, FunctionGroup timecodeGroup, FunctionGroup timeOfDayGroup)
		{
			PriroraAssert.Assert(parentGroup != null);
			PriroraAssert.Assert(timecodeGroup != null);
			PriroraAssert.Assert(timeOfDayGroup != null);

			m_parentGroup = parentGroup;
			m_timecodeGroup = timecodeGroup;
			m_timeOfDayGroup = timeOfDayGroup;
			m_functionIdsByScreen = new Dictionary<ScreenID, FunctionId>();

			// Get nodes
			AutoEventAssignerControl x_appViewNode = new AutoEventAssignerControl(nameof(PRIRORA.NetworkTypes.ApplicationViewDisplayControlId.ApplicationViewDisplayControl), AssignerRegularity.NonRegular);
			x_appViewNode.DisplayChanged += ApplicationViewDisplayListControlDisplayChangedHandler;
			Assigner.TheAssigner.AssignByName(x_appViewNode, nameof(PRIRORA.NetworkTypes.ApplicationViewDisplayFunctionId.ApplicationViewDisplayFunction), AssignerRegularity.NonSpecificRegular,
				location: AssignerFunctionLocation.Plugin);

			// This control receives the time-of-day LED state, while the separate control id below
			// is what SetTimeFunctionAssignerLink binds by id.
			m_timeIsTimeOfDayControl = new AutoEventAssignerControl("ScreenStatusBarTimeIsTimeOfDay", AssignerRegularity.NonRegular);
			m_timeIsTimeOfDayControl.DisplayChanged += StatusBarTimeIsTimeOfDayControlDisplayChangedHandler;
			m_timeIsTimeOfDayControlId = new ControlId(nameof(LogicalLedId.StatusBarTimeIsTimeOfDay), AssignerRegularity.NonSpecificRegular);

			RestoreDefaults();
		}

		#region event handlers
		private void ApplicationViewDisplayListControlDisplayChangedHandler(object p_sender, ValueEventArgs p_e)
		{
			// Any other argument type is asserted against and ignored, leaving the current screen
			// unchanged.
			if (!(p_e is ApplicationViewControllerArgs.ApplicationViewDisplayListValueEventArgs x_displayList))
			{
				PriroraAssert.Assert(false, nameof(StatusBarTimeDisplayFunctionSwapper) + "." + nameof(ApplicationViewDisplayListControlDisplayChangedHandler) + " received unsupported value type " + p_e.GetType());
				return;
			}
			var x_currentAssignmentInfo = new CurrentLocationMatcher { CurrentLocation = Assigner.TheAssigner.Location };
			ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs x_view = x_displayList.ApplicationViewDisplayList.FirstOrDefault(x_currentAssignmentInfo.Exists);
			// With no view matching this location the screen becomes Unknown, which is not a valid
			// screen, so both updates below fall back to the local default function.
			m_screenId = x_view?.ScreenId ?? ScreenID.Unknown;
			// Both calls read m_screenId, so they must follow its assignment.
			UpdateTimeFunctions();
			SetTimeFunctionAssignerLink();
		}

		private void StatusBarTimeIsTimeOfDayControlDisplayChangedHandler(object p_sender, System.EventArgs p_e)
		{
			if (!(p_e is LedValueEventArgs x_argsLed))
			{
				PriroraAssert.Assert(false, nameof(StatusBarTimeDisplayFunctionSwapper) + "." + nameof(StatusBarTimeIsTimeOfDayControlDisplayChangedHandler) + " received unsupported value type " + p_e.GetType());
				return;
			}
			// Any LED status other than ControlOn counts as not showing time of day.
			m_alwaysShowTimeOfday = x_argsLed.LedStatus == LedStatus.ControlOn;
			UpdateTimeFunctionGroupSelectionLink();
		}
		#endregion event handlers

		/// <summary>
		/// Assign the time of day control to the FunctionId of the current screen.
		/// </summary>
		private void SetTimeFunctionAssignerLink()
		{
			if (m_functionIdsByScreen.TryGetValue(m_screenId, out FunctionId x_functionId))
			{
				Assigner.TheAssigner.AssignById(m_timeIsTimeOfDayControlId, AssignerControlLocation.Local, x_functionId, AssignerFunctionLocation.Plugin);
				return;
			}

			// Unknown means no view matched and is logged as information; any other screen missing
			// from the table is logged as an error.
			TraceEventType x_eventType = (m_screenId == ScreenID.Unknown) ? TraceEventType.Information : TraceEventType.Error;
			s_trace.TraceEvent(x_eventType, 0, string.Format("{0} is an invalid ScreenID.", m_screenId));
			// The id-based link moves to the local default rather than keeping the previous
			// screen's function.
			Assigner.TheAssigner.AssignById(m_timeIsTimeOfDayControlId, AssignerControlLocation.Local, s_defaultTimeIsTimeOfDayFunction.Id, AssignerFunctionLocation.Local);
		}

		/// <summary>
		/// Swaps the parent group between the timecode and time of day groups.
		/// </summary>
		private void UpdateTimeFunctionGroupSelectionLink()
		{
			// For example, a ControlOn LED swaps in the time-of-day group; any other status swaps
			// in the timecode group.
			m_parentGroup.Swap("StatusTimeSwapPoint", (m_alwaysShowTimeOfday) ? m_timeOfDayGroup : m_timecodeGroup);
		}

		/// <summary>
		/// Alters the time Assigner Refresh Node to use, depending on the current screen ID.
		/// </summary>
		private void UpdateTimeFunctions()
		{
			// Screens outside the valid set, such as Unknown, get the local default function.
			if (!s_validScreens.Contains(m_screenId))
			{
				Assigner.TheAssigner.Assign(m_timeIsTimeOfDayControl, s_defaultTimeIsTimeOfDayFunction);
				return;
			}
			// Uses the same name pattern as the ids built in RestoreDefaults, for example
			// "StatusBarTimeIsTimeOfDayConsoleSmall".
			Assigner.TheAssigner.AssignByName(m_timeIsTimeOfDayControl, nameof(LogicalLedId.StatusBarTimeIsTimeOfDay) + m_screenId, AssignerRegularity.Default,
				location: AssignerFunctionLocation.Plugin);
		}

		/// <summary>
		/// Prepare the FunctionId Dictionary.
		/// </summary>
		private void RestoreDefaults()
		{
			foreach (ScreenID x_screenId in s_validScreens)
			{
				// Indexer assignment overwrites an existing entry instead of throwing on a
				// repeated key.
				m_functionIdsByScreen[x_screenId] = new FunctionId(nameof(LogicalLedId.StatusBarTimeIsTimeOfDay) + x_screenId, AssignerRegularity.Default);
			}
		}

		/// <summary>
		/// Holds the current location so that Exists can be passed as the FirstOrDefault predicate.
		/// </summary>
		private sealed class CurrentLocationMatcher
		{
			public ServerLocation CurrentLocation;
			internal bool Exists(ApplicationViewControllerArgs.ApplicationViewDisplayValueEventArgs p_x)
			{
				// A view matches when its application name converts to the same server location as
				// this assigner.
				return p_x.ApplicationName.ToServerLocation() == CurrentLocation;
			}
		}
	}
}
