/*
 * Assigner for the local server location: function lookups always go to the local table, and
 * assignments are wrapped with error tracing and timing around the base implementation.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
	public class LocalAssigner : Assigner
	{
		protected LocalAssigner(int controlDictionarySize, int functionDictionarySize, IAssignerLatencyManager latencyManager = null, bool singleThreadInput = false, bool singleThreadOutput = false)
			: base(controlDictionarySize, functionDictionarySize, latencyManager, singleThreadInput, singleThreadOutput)
		{
		}

		public override ServerLocation Location => ServerLocation.Local;

		/// <summary>
		/// A non-local location is traced as an error, but the lookup still runs locally.
		/// </summary>
		protected internal override AssignableFunction FindFunction(FunctionId functionId, AssignerFunctionLocation functionLocation)
		{
			if (functionLocation != AssignerFunctionLocation.Local)
				traceSource.TraceEvent(TraceEventType.Error, 0, $"FindFunction for function [{functionId}] passed location [{functionLocation}] but expected [{AssignerFunctionLocation.Local}].");

			return ((IAssignerInternals)this).FindFunctionLocally(functionId);
		}

		/// <summary>
		/// A failed assignment is traced with its ids and the exception. It is rethrown only when
		/// ProcessUtil.UnhandledExceptionsTerminateProcess is set and is otherwise swallowed. The
		/// finally block records assignment metrics from aStart on success and failure alike.
		/// </summary>
		protected override void AssignByIdOrByReference(ControlId controlId, AssignerControlLocation controlLocation, FunctionId functionId, AssignerFunctionLocation functionLocation, AssignableControl control = null, AssignableFunction assignableFunction = null)
		{
			long aStart = Stopwatch.GetTimestamp();
			try
			{
				base.AssignByIdOrByReference(controlId, controlLocation, functionId, functionLocation, control, assignableFunction);
			}
			catch (Exception e)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "AssignByIdOrByReference FAILED assigning Function:[{0} {1}] -> Control:[{2} {3}]", functionId, functionLocation, controlId, AssignerControlLocation.Local);
				traceSource.TraceEvent(TraceEventType.Error, 0, "{0}", e);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				RecordAssignMetrics(aStart);
			}
		}

		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(LocalAssigner), SourceLevels.Information);
	}
}
