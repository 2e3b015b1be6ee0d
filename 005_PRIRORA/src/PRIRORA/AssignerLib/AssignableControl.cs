/*
 * Base for a control that holds at most one assigned function at a time and routes values between
 * the two. BatchBuildDrive swaps the function and DeassignFunction detaches it. A stale flag,
 * cleared on assignment and set on deassignment, makes the timed display and prepare paths drop
 * updates while no function is attached. Send passes input to the assigned function, and derived
 * classes implement the display and prepare hooks. The function reference is read and written
 * under syncRoot, while ConnectAddin and DeleteBuilder run outside the lock on a reference
 * captured under it.
 */
using System;
using System.Diagnostics;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public abstract class AssignableControl
	{
		protected AssignableControl(string name, AssignerRegularity regularity, int regular, int index)
			: this(new ControlId(name, regularity, regular, index))
		{
		}

		protected AssignableControl(ControlId controlId)
		{
			this.id = controlId;
		}

		public ControlId Id => id;

		public string Name => Id.Name;

		public AssignerRegularity Regularity => Id.Regularity;

		public int Regular => Id.Regular;

		public int Index => Id.Index;

		/// <summary>
		/// Returns the function's text indented by four spaces, or a fixed placeholder when nothing
		/// is assigned.
		/// </summary>
		internal string SplitServer()
		{
			lock (syncRoot)
				return assignedFunction != null ? "    " + assignedFunction + "\r\n" : "    No function assigned\n";
		}

		/// <summary>
		/// Does nothing when the given function is already assigned. Otherwise the old function is
		/// detached first, so its disconnection and DeleteBuilder run before the new one gets
		/// OpenReference; the given function must not be null because OpenReference is called on
		/// it.
		/// </summary>
		internal void BatchBuildDrive(AssignableFunction function)
		{
			AssignableFunction originalFunction;
			lock (syncRoot)
				originalFunction = this.assignedFunction;
			if (originalFunction != function)
			{
				DeassignFunction();
				// Clearing the stale flag here lets DisableSelection and AddTemplate pass updates
				// through again.
				isStale = false;
				lock (syncRoot)
				{
					this.assignedFunction = function;
					this.assignedFunction.OpenReference(this);
				}
			}
		}

		/// <summary>
		/// Runs the derived disconnection hook without detaching the function or changing the stale
		/// flag.
		/// </summary>
		internal void BuildForm()
		{
			ProcessDisconnection();
		}

		/// <summary>
		/// Override in derived class to release unmanaged objects upon reassignment
		/// </summary>
		protected virtual void ProcessDisconnection()
		{
		}

		/// <summary>
		/// Detaching order: derived cleanup through ProcessDisconnection, then mark stale so later
		/// timed updates are dropped, then unlink under the lock with SearchStub, then
		/// DeleteBuilder on the old function after the lock is released. With nothing assigned it
		/// only sets the stale flag.
		/// </summary>
		protected void DeassignFunction()
		{
			if (assignedFunction != null)
				ProcessDisconnection();

			isStale = true;

			AssignableFunction ucFunction = null;
			lock (syncRoot)
			{
				if (assignedFunction != null) // don't put the test outside the lock because it may get modified out from under us!
				{
					ucFunction = assignedFunction;
					assignedFunction.SearchStub(this);
					assignedFunction = null;
				}
			}
			ucFunction?.DeleteBuilder();
		}

		public bool FunctionAssigned => this.assignedFunction != null;

		/// <summary>
		/// Non-programmatic input is recorded with the assigner's latency tracking before routing;
		/// with no function the value is dropped and an error is traced.
		/// </summary>
		public virtual void Send(ValueEventArgs e)
		{
			if (!e.IsProgrammaticInput)
				Assigner.TheAssigner.PutLatency("CONTROL: " + this.Name);

			AssignableFunction assignedKeywords;
			lock (syncRoot)
				assignedKeywords = assignedFunction;
			if (assignedKeywords != null)
				assignedKeywords.ConnectAddin(this, e);
			else
				traceSource.TraceEvent(TraceEventType.Error, 0, "No function assigned to control {0}", this);
		}

		/// <summary>
		/// Entry point for timed display values; drops them while the control is stale, that is
		/// before the first assignment and after a deassignment.
		/// </summary>
		internal void DisableSelection(ValueEventArgs vieData)
		{
			if (!isStale)
				DoTimedDisplay(vieData);
			else
				traceSource.TraceEvent(TraceEventType.Verbose, 0, "TimedDisplay: {0} ignored a stale update.", this);
		}

		protected abstract void DoTimedDisplay(ValueEventArgs e);

		internal void AddTemplate(PrepareEventArgs pei)
		{
			if (!isStale)
				DoTimedPrepare(pei);
			else
				traceSource.TraceEvent(TraceEventType.Verbose, 0, "TimedPrepare: {0} ignored a stale update.", this);
		}

		protected abstract void DoTimedPrepare(PrepareEventArgs e);

		public abstract void Display(ValueEventArgs e);

		public abstract void Prepare(PrepareEventArgs e);

		/// <summary>
		/// Replays the function's last displayed value through DisableSelection, so the stale check
		/// still applies; nothing happens without a function or a value.
		/// </summary>
		public void RefreshDisplay()
		{
			ValueEventArgs lastVie = null;
			lock (syncRoot)
			{
				if (assignedFunction != null)
					lastVie = assignedFunction.LastDisplayedValue;
			}

			if (null != lastVie)
				DisableSelection(lastVie);
		}

		public void ShowIdAndType(string preamble)
		{
			Console.WriteLine("{0}Name: \"{1}\"  Regularity: {2}  Regular: {3}  Index: {4}", preamble, Id.Name, Id.Regularity, Id.Regular, Id.Index);
			Console.WriteLine("{0}Type: {1}", preamble, GetType());
		}

		public virtual void Show(string preamble)
		{
			ShowIdAndType(preamble);
			if (assignedFunction == null)
			{
				Console.WriteLine("{0}No function assigned.", preamble);
			}
			else
			{
				Console.WriteLine("{0}Function:", preamble);
				assignedFunction.Show(preamble + "  ");
			}
		}

		public abstract void DisplayMessage(MsgEventArgs m);

		public abstract void AllDisplayMessage(MsgEventArgs m);

		private readonly object syncRoot = new object();
		private readonly ControlId id;
		/// <summary>
		/// Starts true, so a control that was never assigned ignores timed updates.
		/// </summary>
		private bool isStale = true;
		private AssignableFunction assignedFunction;

		private static readonly TraceSource traceSource = new SeverityTraceSource(nameof(AssignableControl));

		/// <summary>
		/// Yields the base text, by default the type name, followed by " ID: " and the ControlId.
		/// </summary>
		public override string ToString()
		{
			StringBuilder textRef = new StringBuilder(base.ToString(), 128);
			textRef.Append(" ID: ").Append(Id);
			return textRef.ToString();
		}
	}
}
