/*
 * Interprets one Glow tree decoded from a client against the shared root node. Commands and
 * parameters are acted on; every other element kind is only traced. A GetDirectory command
 * resolves its path with RootNode.CheckLine and sends the result back; other defined commands log
 * a warning, and undefined command numbers are ignored. A parameter carrying a value is a set
 * request, answered as described in OnParameter.
 */
using System;
using System.Diagnostics;
using System.Linq;
using EmberLib.Glow;
using PRIRORA.EmberPlus;
using PRIRORA.EmberPlus.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace EmberPlus
{
	internal class EmberPlusWalker : GlowWalker
	{
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EmberPlusWalker");

		private readonly EmberPlusClient client;

		internal EmberPlusNode RootNode => client.RootNode;

		public EmberPlusWalker(EmberPlusClient client)
		{
			this.client = client;
		}

		protected override void OnCommand(GlowCommand glow, int[] path)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnCommand: {0}", glow.Number);
			if (Enum.IsDefined(typeof(CommandType), glow.Number))
			{
				CommandType command = (CommandType)Enum.ToObject(typeof(CommandType), glow.Number);
				if (command == CommandType.GetDirectory)
				{
					// Path indexes are cast to ushort before lookup.
					EmberPlusElement element = RootNode.CheckLine((from index in path
					select (ushort)index).ToArray());
					client.SendElement(element);
				}
				else
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "OnCommand: Received unsupported command {0} ({1})", glow.Number, EnumValueHelper<CommandType>.GetEnumValueDisplayName(command));
				}
			}
		}

		protected override void OnParameter(GlowParameterBase glow, int[] path)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnParameter");
			GlowValue value = glow.Value;
			// A parameter without a value gets no reply.
			if (value == null)
			{
				return;
			}
			if (RootNode.CheckLine((from index in path
			select (ushort)index).ToArray()) is EmberPlusParameter parameter)
			{
				// The current value is sent back directly whenever the set is not attempted
				// (hidden, or Access neither 2 nor 3) or RequestSetValue returns false; when it
				// returns true, no reply is sent from here. A path that does not resolve to a
				// parameter gets no reply at all.
				bool sendCurrentValue = true;
				if (!parameter.Hidden && (parameter.Access == 2 || parameter.Access == 3))
				{
					sendCurrentValue = !parameter.RequestSetValue(value);
				}
				if (sendCurrentValue)
				{
					client.SendElement(parameter);
				}
			}
		}

		protected override void OnNode(GlowNodeBase glow, int[] path)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnNode");
		}

		protected override void OnMatrix(GlowMatrixBase glow, int[] path)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnMatrix");
		}

		protected override void OnStreamEntry(GlowStreamEntry glow)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnStreamEntry");
		}

		protected override void OnFunction(GlowFunctionBase glow, int[] path)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnFunction");
		}

		protected override void OnInvocationResult(GlowInvocationResult glow)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnInvocationResult");
		}

		protected override void OnTemplate(GlowTemplateBase glow, int[] path)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "OnTemplate");
		}
	}
}
