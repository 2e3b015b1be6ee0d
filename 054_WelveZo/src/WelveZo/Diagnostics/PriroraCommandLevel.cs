/*
 * Groups every MEF-exported Command under one "PRIRORA" command level and attaches that level to a
 * parent through AddToLevel. It also traces each instruction that MessageHandler reports.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.Severity;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace WelveZo.Diagnostics
{
    [Export(typeof(ICommand))]
    internal class PriroraCommandLevel : ICommand
    {
        private readonly CmdLevel commandLevel;
        private static readonly TraceSource traceSource = new SeverityTraceSource("WelveZo.Diagnostics");

        [ImportingConstructor]
        public PriroraCommandLevel([ImportMany] IEnumerable<PRIRORA.WelveZo.Diagnostics.Command> commands)
        {
            MessageHandler.Instance.ReceivedInstruction += OnReceivedInstruction;

            commandLevel = new CmdLevel("PRIRORA", "PRIRORA vendor ConMon commands");
            foreach(var command in commands)
            {
                // BuildCmd is read once for each import here. A Command whose BuildCmd throws,
                // such as an UnsupportedCommand subclass, makes this constructor fail.
                commandLevel.AddCmd(command.BuildCmd);
            }
        }

        private void OnReceivedInstruction(object sender, InstructionEventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "PRIRORA Vendor message handler got {0} instruction on {1} channel: {2}",
                e.Direction, e.ChannelType, e.Instruction);
        }

        public void AddToLevel(CmdLevel level)
        {
            // Adds the whole level as one entry, so the collected commands appear nested under
            // PRIRORA.
            level.AddCmd(commandLevel);
        }
    }
}
