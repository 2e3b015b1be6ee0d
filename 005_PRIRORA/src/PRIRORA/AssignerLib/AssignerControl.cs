/*
 * Adds registration with the global assigner, timed display and prepare execution, and user
 * message routing on top of the assignable control. Timed values either run at once or, after
 * AllocateOutline has created the static output queue, are wrapped in OutputInfo items and
 * enqueued. OutputAction unwraps each item and runs the same Execute method, which times the call.
 * Messages go to a display registered for the message's exact type, otherwise to the control's
 * default display. PrepareForDestroy undoes the constructor's registration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
	public abstract class AssignerControl : AssignableControl
	{
		protected AssignerControl(string name, AssignerRegularity regularity, int regular, int index = 0)
			: this(new ControlId(name, regularity, regular, index)) { }

		/// <summary>
		/// Registers the control with Assigner.TheAssigner during construction and copies the
		/// static default display; a later SetDefaultDefaultMessageDisplay call affects only
		/// controls built after it.
		/// </summary>
		protected AssignerControl(ControlId controlId) : base(controlId)
		{
			Assigner.TheAssigner.AddControl(this);
			defaultMessageDisplay = defaultDefaultMessageDisplay;
		}

		/// <summary>
		/// Derived classes return false to force direct display and prepare even when the output
		/// queue exists.
		/// </summary>
		protected virtual bool AddToOutputQueue => true;

		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(AssignerControl));

		/// <summary>
		/// Queued when the shared queue exists and this control opts in; otherwise Display runs on
		/// the caller's thread.
		/// </summary>
		protected override void DoTimedDisplay(ValueEventArgs e)
		{
			if (null != outputQueue && AddToOutputQueue)
			{
				outputQueue.Enqueue(new DisplayOutputInfo(this, e));
			}
			else
			{
				ExecuteDisplay(e);
			}
		}

		/// <summary>
		/// Elapsed time is measured only when Warning tracing is on. A Display taking 25 ms exceeds
		/// the 20 ms limit and is traced as a warning; one taking 15 ms is not.
		/// </summary>
		private void ExecuteDisplay(ValueEventArgs e)
		{
			long bStart = Stopwatch.GetTimestamp();

			Display(e);

			if (traceSource.Switch.ShouldTrace(TraceEventType.Warning))
			{
				float displayTime = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - bStart);
				if (displayTime > 20.0f)
					traceSource.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Display. TOO LONG!", this, displayTime);
			}
		}

		protected override void DoTimedPrepare(PrepareEventArgs e)
		{
			if (null != outputQueue && AddToOutputQueue)
			{
				outputQueue.Enqueue(new PrepareOutputInfo(this, e));
			}
			else
			{
				ExecutePrepare(e);
			}
		}

		private void ExecutePrepare(PrepareEventArgs e)
		{
			long bStart = Stopwatch.GetTimestamp();

			Prepare(e);

			if (traceSource.Switch.ShouldTrace(TraceEventType.Warning))
			{
				float displayTime = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - bStart);
				if (displayTime > 20.0f)
					traceSource.TraceEvent(TraceEventType.Warning, 0, "{0} took {1} to execute Prepare. TOO LONG!", this, displayTime);
			}
		}

		/// <summary>
		/// Deassigning first makes the disconnection hook and the function's cleanup run while the
		/// control is still registered.
		/// </summary>
		public void PrepareForDestroy()
		{
			DeassignFunction();
			Assigner.TheAssigner.RemoveControl(this);
		}

		/// <summary>
		/// The lookup uses the message's exact runtime type, so a derived message type without its
		/// own entry goes to the default display; with no default set, the message is only traced.
		/// </summary>
		public override void DisplayMessage(MsgEventArgs m)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "I want to display message \"{0}\"", m.Message);
			if (null != specificMessageDisplays && specificMessageDisplays.TryGetValue(m.GetType(), out IUserMessageDisplay ccDisplay))
				ccDisplay.DisplayUserMessage(m);
			else
				defaultMessageDisplay?.DisplayUserMessage(m);
		}

		public override void AllDisplayMessage(MsgEventArgs m)
		{
			DisplayMessage(m);
		}

		public void SetDefaultMessageDisplay(IUserMessageDisplay display)
		{
			defaultMessageDisplay = display;
		}

		/// <summary>
		/// Affects only the default copied into controls constructed afterwards.
		/// </summary>
		public static void SetDefaultDefaultMessageDisplay(IUserMessageDisplay display)
		{
			defaultDefaultMessageDisplay = display;
		}

		/// <summary>
		/// The dictionary is created on first use; registering the same type twice throws
		/// ArgumentException from Dictionary.Add.
		/// </summary>
		public void AddSpecificMessageDisplay(Type messageType, IUserMessageDisplay disp)
		{
			if (specificMessageDisplays == null)
				specificMessageDisplays = new Dictionary<Type, IUserMessageDisplay>();
			specificMessageDisplays.Add(messageType, disp);
		}

		private IUserMessageDisplay defaultMessageDisplay;
		private Dictionary<Type, IUserMessageDisplay> specificMessageDisplays;

		/// <summary>
		/// Creates one output queue shared by all controls; a second call trips the assertion and,
		/// if execution continues, keeps the existing queue.
		/// </summary>
		internal static void AllocateOutline()
		{
			PriroraAssert.Assert(null == outputQueue, "You should only ask for single threading to be enabled once.");

			if (null == outputQueue)
			{
				outputQueue = new PcDataQueue<OutputInfo>("Single Thread Assigner Output Queue", traceSource, OutputAction, ThreadPriority.Normal);
			}
		}

		/// <summary>
		/// Handler given to the queue: dispatches each item by its concrete type to the matching
		/// Execute method, so the timing check also applies to queued work.
		/// </summary>
		private static void OutputAction(OutputInfo info)
		{
			if (info is DisplayOutputInfo displayValueEventArgsQueueElement)
			{
				info.TheControl.ExecuteDisplay(displayValueEventArgsQueueElement.DisplayValue);
				return;
			}

			if (info is PrepareOutputInfo prepareEventArgsQueueElement)
			{
				info.TheControl.ExecutePrepare(prepareEventArgsQueueElement.PrepareValue);
				return;
			}

			traceSource.TraceEvent(TraceEventType.Error, 0, "OutputAction: Got unexpected type of OutputInfo!");
		}

		public override void Show(string preamble)
		{
			base.Show(preamble);
			Console.WriteLine("{0}Default message display: {1}", preamble, defaultMessageDisplay);
			if (specificMessageDisplays == null)
			{
				Console.WriteLine("{0}No specific message displays.", preamble);
			}
			else
			{
				Console.WriteLine("{0}Specific message displays:", preamble);
				foreach (KeyValuePair<Type, IUserMessageDisplay> kvp in specificMessageDisplays)
					Console.WriteLine("{0}  {1}: {2}", preamble, kvp.Key, kvp.Value);
			}
		}

		private static IUserMessageDisplay defaultDefaultMessageDisplay;

		/// <summary>
		/// Null until AllocateOutline runs; while it is null, every control executes display and
		/// prepare directly.
		/// </summary>
		private static PcDataQueue<OutputInfo> outputQueue;

		/// <summary>
		/// Queue item carrying the control the queued work belongs to; the subclasses add the value
		/// to display or prepare.
		/// </summary>
		private class OutputInfo
		{
			internal AssignerControl TheControl { get; }

			internal OutputInfo(AssignerControl control)
			{
				this.TheControl = control;
			}
		}

		private class DisplayOutputInfo : OutputInfo
		{
			internal ValueEventArgs DisplayValue { get; }

			internal DisplayOutputInfo(AssignerControl control, ValueEventArgs displayValue)
				: base(control)
			{
				DisplayValue = displayValue;
			}
		}

		private class PrepareOutputInfo : OutputInfo
		{
			internal PrepareEventArgs PrepareValue { get; }

			internal PrepareOutputInfo(AssignerControl control, PrepareEventArgs prepareValue)
				: base(control)
			{
				this.PrepareValue = prepareValue;
			}
		}
	}
}
