/*
 * Turns elapsed input inactivity into an enum state and publishes it. A 500 ms timer reads the
 * shared InputInactivityCounter and checks each state's configured time, from the highest value
 * down. It sends the first state whose time has passed, or the zero value when none has. Times
 * arrive through an InputTimeControl registered per state, and any setting change resets the
 * counter. The manager's enabled LED starts and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using RalneRen;

namespace PRIRORA.RalneRen.InputMonitor
{
	public abstract class InputMonitor<TEnum> where TEnum : struct
	{
		private readonly string m_enumName;

		// Only trace warnings or higher - may as well leave in, in case we want to enable it
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("InputMonitor." + typeof(TEnum).Name, System.Diagnostics.SourceLevels.Warning);
		private bool m_enabled = true;

		private const int TimerPeriod = 500;

		private readonly Timer m_screenSaverTimer;
		private TEnum m_enumValue;
		private readonly ReadonlyEnumAssignerFunction<TEnum> m_tenumState;
		private readonly Dictionary<TEnum, InputTimeControl> m_inputStates = new Dictionary<TEnum, InputTimeControl>();
		private readonly IEnumerable<TEnum> m_enumValuesDescending;
		private readonly InputInactivityCounter m_inputInactivityMonitor;

		protected InputMonitor(InputInactivityCounter inactivityCounter, HibernationSource hibernationSource)
		{
			PriroraAssert.Assert(inactivityCounter != null, "TileScreenSaverMonitor provied null InputInactivityCounter parameter");
			m_enumName = typeof(TEnum).Name;
			m_inputInactivityMonitor = inactivityCounter;

			var functionLocation = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.ControlRoom : AssignerFunctionLocation.User;
			// Start a screensaver monitoring timer. Note that we don't assume the timer thread
			// will get triggered every TimerPeriod, but if there are delays, that's ok.
			m_screenSaverTimer = new Timer(UpdateScreenSaver, null, TimerPeriod, TimerPeriod);

			// Enum.GetValues returns values sorted by their underlying number, so reversing puts
			// the highest first. The timer loop relies on this order to pick the highest state
			// whose time has passed.
			m_enumValuesDescending = Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Reverse(); // Greatest first

			// Published as InputMonitor.<source>.<type name>; an InputManager receives it when
			// RegisterInputMonitor is given this function's id.
			m_tenumState = new ReadonlyEnumAssignerFunction<TEnum>(string.Format("InputMonitor.{0}.{1}", hibernationSource, m_enumName),
					AssignerRegularity.RegularInstance, 0, 0, new TEnum());
			var inputMonitorCtrl = new EventAssignerControl("InputMonitor." + m_enumName, AssignerRegularity.RegularInstance, 0, 0);
			inputMonitorCtrl.DisplayChanged += LedEnabled;

			// The name uses the enum type's name, so it connects only when the InputManager was
			// created with that same name, as TileScreenSaverManager is.
			AssignerLib.Assigner.TheAssigner.AssignByName(inputMonitorCtrl, "InputManager." + m_enumName + ".InputMonitorEnabledLed",
				AssignerRegularity.RegularInstance, 0, 0, functionLocation);
		}

		public void RegisterInputTimeFunctionForState(TEnum enumState, NetworkFunctionId networkFunctionId)
		{
			var inputTimeCtrl = new InputTimeControl(
				string.Format("InputMonitor.{0}.{1}.TimeCtrl", m_enumName, enumState), AssignerRegularity.RegularInstance, 0, 0, m_inputInactivityMonitor.ResetInactivityCount);

			AssignerLib.Assigner.TheAssigner.AssignById(inputTimeCtrl, networkFunctionId, networkFunctionId.Location);

			// Registering the same state again replaces the stored control for lookups.
			m_inputStates[enumState] = inputTimeCtrl;
		}

		private void LedEnabled(object sender, ValueEventArgs e)
		{
			var led = e as LedValueEventArgs;

			if (led == null)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, string.Format("InputMonitor enabled received unexpected args {0}, expected Led Args", e));
				return;
			}

			bool newState = led.LedStatus == LedStatus.On;
			s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, string.Format("InputMonitor enabled set to {0} currently {1}", led.LedStatus, m_enabled));

			// An LED value equal to the current setting is ignored, so the counter is not reset
			// again.
			if (m_enabled != newState)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, string.Format("InputMonitor enabled set to {0}", led.LedStatus));
				if (newState)
				{
					// The counter keeps ticking while the monitor is off, so it is reset to
					// measure inactivity from the moment of enabling.
					m_inputInactivityMonitor.ResetInactivityCount();
					m_screenSaverTimer.Change(TimerPeriod, TimerPeriod);
					m_enabled = true;
				}
				else
				{
					m_screenSaverTimer.Change(-1, -1); //-1 will disable the timer completely
					m_enabled = false;
				}
			}
		}

		private void UpdateScreenSaver(object state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("InputMonitor." + m_enumName + ".TimerCallback");

				// If we are disabled then we use a timer setting, so we can shut it off
				// completely.
				if (!m_enabled) return;

				// Getting time since last Input
				var inputInactivityMs = m_inputInactivityMonitor.CurrentInactivityTimeMs();

				//Check the time times against the time screen saver times
				var newEnumValue = new TEnum(); // default state is 0 for inactive
				// Example: with only On registered at 1200000 ms, On is chosen after 2401 ticks
				// (1200500 ms). At exactly 1200000 the strict comparison still gives the zero
				// value. States without a valid time are skipped.
				foreach (var eState in m_enumValuesDescending)
				{
					var funcTimeMs = GetInactivityTimeMs(eState);
					if (funcTimeMs != null && inputInactivityMs > funcTimeMs)
					{
						newEnumValue = eState;
						break;
					}
				}

				//Update the screen saver state if it has changed
				if (!m_enumValue.Equals(newEnumValue))
				{
					s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("Updating screensaver to {0}", newEnumValue));
					m_enumValue = newEnumValue;

					m_tenumState.SendEnumValueToDisplays(newEnumValue);
				}
			}
			catch (System.Exception ex)
			{
				s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Unhandled exception in ActivityTimerCallback: {0}", ex);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private int? GetInactivityTimeMs(TEnum enumValue)
		{
			InputTimeControl timeCtrl;
			// Returns null when the state has no registered control or its control has no valid
			// time.
			return m_inputStates.TryGetValue(enumValue, out timeCtrl)
					   ? timeCtrl.InactivityTimeMs
					   : (int?)null;
		}
	}
}
