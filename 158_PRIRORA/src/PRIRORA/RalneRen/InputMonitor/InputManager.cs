/*
 * Combines the states reported by several input monitors for one enum type into one published
 * state. Each monitor bound through RegisterInputMonitor reports via its own listener.
 * StateChanged keeps the latest value per source and takes the lowest. UpdateDisplay publishes
 * that value and the enabled LED, or publishes the default state when the user switch is off or a
 * tile test mode is active. Subclasses bind the protected enable control to their own switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.InputMonitor
{
	public abstract class InputManager<TEnum> where TEnum : struct
	{
		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputManager." + typeof (TEnum).Name, System.Diagnostics.SourceLevels.Information);
		private readonly string m_enumName;

		protected bool IsEnabled { get; private set; }
		/// <summary>
		/// Holds the latest state per source. A source appears only after its first valid report,
		/// so a source that never reported does not affect the minimum.
		/// </summary>
		private readonly Dictionary<HibernationSource, TEnum> m_inputStates = new Dictionary<HibernationSource, TEnum>();

		protected TEnum CurrentTEnumState { get; private set; }
		private readonly EventAssignerControl m_userEnabledCtrl;
		private readonly ReadonlyEnumAssignerFunction<TEnum> m_currentState;
		private readonly ReadonlyLedAssignerFunction m_isEnabledLed;
		private bool m_testModeActive;
		private readonly TEnum m_defaultState;

		/// <summary>
		/// Exposed so that a subclass can assign the user-enable control to its own switch
		/// function; the base only subscribes to it.
		/// </summary>
		protected EventAssignerControl m_inputManagerEnabledCtrl
		{
			get { return m_userEnabledCtrl; }
		}

		protected InputManager(string enumName, TEnum defaultState)
		{
			m_enumName = enumName;
			IsEnabled = true;
			m_defaultState = defaultState;
			CurrentTEnumState = m_defaultState;

			m_userEnabledCtrl = new EventAssignerControl("InputManager." + m_enumName + ".UserEnabled", AssignerRegularity.RegularInstance, 0, 0);
			m_inputManagerEnabledCtrl.DisplayChanged += InputManagerEnabled;

			// Starts at the zero value of TEnum and changes only when UpdateDisplay sends a value.
			m_currentState = new ReadonlyEnumAssignerFunction<TEnum>("InputManager." + m_enumName + ".State", AssignerRegularity.RegularInstance, 0, 0, new TEnum());
			// InputMonitor binds to this LED by the name
			// InputManager.<enumName>.InputMonitorEnabledLed to start or stop its timer.
			m_isEnabledLed = new ReadonlyLedAssignerFunction("InputManager." + m_enumName + ".InputMonitorEnabledLed", AssignerRegularity.RegularInstance, 0, 0, LedStatus.On,
				new[] { "InEn", "InpEnb", "Input " + m_enumName + " Enabled" });

			var functionLocation = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.ControlRoom : AssignerFunctionLocation.User;

			var testModeCtrl = new EventAssignerControl("InputManager." + m_enumName + ".TileTestModeMonitor", AssignerRegularity.RegularInstance, 0, 0);
			testModeCtrl.DisplayChanged += TestModeMonitor;
			AssignerLib.Assigner.TheAssigner.AssignByName(testModeCtrl, "TileTestMode", AssignerRegularity.RegularInstance, 0, 0, functionLocation);

			RegisterTestCommands();

			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Created InputManager." + m_enumName);
		}

		private void InputManagerEnabled(object sender, ValueEventArgs e)
		{
			LedValueEventArgs ledArgs = e as LedValueEventArgs;

			if (ledArgs == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, string.Format("User Enabled received unexpected args {0}, expected LedValueEventArgs", e));
				return;
			}

			// Any LED status other than On counts as disabled.
			IsEnabled = ledArgs.LedStatus == LedStatus.On;
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("User enabled state changed to {0}", IsEnabled));
			UpdateDisplay();
		}

		public void RegisterInputMonitor(FunctionId inputMonitorFuncId, HibernationSource inputSource, AssignerFunctionLocation functionLocation)
		{
			// Each registration gets its own listener object that carries the source, so one
			// handler can tell which monitor reported. Registering the same source twice adds a
			// second control that writes the same dictionary entry.
			var plugin = new InputSourceListener { This = this, Source = inputSource };
			var eventControl = new EventAssignerControl(string.Format("InputManager.{0}.{1}.InputMonitorCtrl", m_enumName, plugin.Source), AssignerRegularity.RegularInstance, 0, 0);
			eventControl.DisplayChanged += plugin.OnStateChanged;
			AssignerLib.Assigner.TheAssigner.AssignById(eventControl, inputMonitorFuncId, functionLocation);
		}

		void UpdateDisplay()
		{
			// Both the user switch and test mode must allow it for the LED to be on and the
			// combined state to be sent. Otherwise the default state is sent, while
			// CurrentTEnumState keeps its value for when they allow it again.
			var enabled = IsEnabled && !m_testModeActive;
			m_isEnabledLed.SendToDisplays(enabled ? LedValueEventArgs.On : LedValueEventArgs.Off);

			var targetState = enabled ? CurrentTEnumState : m_defaultState;
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("InputManager.{0} user enabled {1}. Applying state {2}", m_enumName, IsEnabled, targetState));
			m_currentState.SendEnumValueToDisplays(targetState);
		}

		void StateChanged(object sender, ValueEventArgs e, HibernationSource inputMonitorId)
		{
			var args = e as EnumValueEventArgs<TEnum>;
			if (args == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, string.Format("InputMonitor state changed received unexpected args {0}, expected EnumValueEventArgs", e));
				return;
			}

			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("Input source {0} updated TEnum state to {1}", inputMonitorId, args.EnumValue));

			m_inputStates[inputMonitorId] = args.EnumValue;

			// Min compares the enum's underlying values. If sources report 2 and 0, the result is
			// 0 until the second source also reports 2.
			CurrentTEnumState = m_inputStates.Values.Min();

			UpdateDisplay();
		}

		private void TestModeMonitor(object sender, ValueEventArgs e)
		{
			var args = e as EnumValueEventArgs<TileTestModeType>;
			if (args == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Invalid test mode args");
				return;
			}
			// Any value other than DebugRenderTestModeNone counts as test mode being active.
			m_testModeActive = args.EnumValue != TileTestModeType.DebugRenderTestModeNone;
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("Notified that test mode is set to {0}. TestMode Active {1}", args.EnumValue, m_testModeActive));

			UpdateDisplay();
		}

		private void RegisterTestCommands()
		{
			var interp = Singleton<CmdInterp.Interp>.Instance;
			var imLevel = interp.FindOrAddLevel("InputManger", "Input Manager test commands").FindOrAddLevel(m_enumName, m_enumName + " test commands");

			// The accepted argument lists every name of TEnum joined with |, so the command
			// follows the enum's definition.
			string stateEnum = string.Join("|", Enum.GetNames(typeof(TEnum)));

			imLevel.AddCmd(new CmdInterp.Cmd("Set", "Sets the current " + m_enumName + " state (" + stateEnum + ")", SetStateCommand, new CmdInterp.MandatoryArgument("state", stateEnum)));
			imLevel.AddCmd(new CmdInterp.Cmd("Show", "Shows debug information", ShowDebugInfo));
		}

		void ShowDebugInfo()
		{
			var states = m_inputStates.ToArray();

			Console.WriteLine(string.Format("Current state: {0}", CurrentTEnumState));
			Console.WriteLine(string.Format("{0} manager enabled : {1}", m_enumName, IsEnabled));
			foreach (var state in states)
				Console.WriteLine(string.Format(" Input source {0} is in {1} {2} state", state.Key, state.Value, m_enumName));
		}

		void SetStateCommand(CmdInterp.UserArgumentValues uav)
		{
			TEnum state;
			if (uav.GetEnumValueForArgument("state", out state))
			{
				// A forced state lasts only until the next StateChanged, which recomputes the
				// minimum over the sources.
				CurrentTEnumState = state;
				UpdateDisplay();
			}
		}

		private sealed class InputSourceListener
		{
			public InputManager<TEnum> This;
			public HibernationSource Source;

			internal void OnStateChanged(object sender, ValueEventArgs e)
			{
				This.StateChanged(sender, e, Source);
			}
		}
	}
}
