/*
 * Answers the requests one client sends as a Glow tree. The GlowWalker base visits each decoded
 * element and calls these overrides with the element and its number path. Commands and parameter
 * writes are looked up in the client's element tree and answered through the client's SendElement.
 * Every other element kind is only logged.
 */
namespace EmberPlus
{
    using System;
    using System.Diagnostics;
    using System.Linq;

    using EmberLib.Glow;

    using PRIRORA.EmberPlus;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal class EmberPlusRequestWalker : GlowWalker
    {
        #region Static Fields

        private static readonly SeverityTraceSource s_log = new SeverityTraceSource("EmberPlusWalker");
        private readonly EmberPlusProviderClient r_gewClient;

        #endregion

        #region Constructors and Destructors

        public EmberPlusRequestWalker(EmberPlusProviderClient gewClient)
        {
            this.r_gewClient = gewClient;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read again from the client's UpdateReference on every lookup rather than cached in the
        /// walker.
        /// </summary>
        internal EmberPlusNode ResolveTreeNode
        {
            get
            {
                return this.r_gewClient.UpdateReference;
            }
        }

        #endregion

        #region Methods

        protected override void OnCommand(GlowCommand glow, int[] path)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnCommand: {0}", glow.Number);
            // Command numbers outside CommandType are dropped without a log line; defined but
            // unsupported ones get a warning below.
            if (Enum.IsDefined(typeof(CommandType), glow.Number))
            {
                CommandType command = (CommandType)Enum.ToObject(typeof(CommandType), glow.Number);
                if (command == CommandType.GetDirectory)
                {
                    // Glow paths arrive as int arrays and are cast element by element to the
                    // ushort path that FindElement takes.
                    EmberPlusElement element = this.ResolveTreeNode.FindElement(path.Select(i => (ushort)(i)).ToArray());
                    this.r_gewClient.SendElement(element);
                }
                else
                {
                    s_log.TraceEvent(TraceEventType.Warning, 0, "OnCommand: Received unsupported command {0} ({1})", glow.Number, EnumValueHelper<CommandType>.GetEnumValueDisplayName(command));
                }
            }
        }
        
        protected override void OnParameter(GlowParameterBase glow, int[] path)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnParameter");
            GlowValue value = glow.Value;
            // A parameter message without a value is ignored, and no reply is sent.
            if (value != null)
            {
                if (this.ResolveTreeNode.FindElement(path.Select(i => (ushort)i).ToArray()) is EmberPlusParameter param)
                {
                    bool send = true;
                    // Hidden, read-only and unmatched-access parameters skip the write and keep
                    // send true, so the client gets the parameter back as it stands.
                    if (!param.Hidden)
                    {
                        if (param.Access == (int)ParameterAccessLevel.ReadWrite || param.Access == (int)ParameterAccessLevel.WriteOnly)
                        {
                            // A true result from RequestSetValue sends nothing from here; a false
                            // result returns the parameter, so the consumer sees its current
                            // state.
                            send = !param.RequestSetValue(value);
                        }
                    }

                    if (send)
                    {
                        this.r_gewClient.SendElement(param);
                    }
                }
            }
        }
        
        /// <summary>
        /// This and the overrides below only log; nodes, matrices, stream entries, functions,
        /// invocation results and templates get no reply.
        /// </summary>
        protected override void OnNode(GlowNodeBase glow, int[] path)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnNode");
        }

        protected override void OnMatrix(GlowMatrixBase glow, int[] path)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnMatrix");
        }
        
        protected override void OnStreamEntry(GlowStreamEntry glow)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnStreamEntry");
        }
        
        protected override void OnFunction(GlowFunctionBase glow, int[] path)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnFunction");
        }

        protected override void OnInvocationResult(GlowInvocationResult glow)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnInvocationResult");
        }

        protected override void OnTemplate(GlowTemplateBase glow, int[] path)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "OnTemplate");
        }

        #endregion
    }
}
