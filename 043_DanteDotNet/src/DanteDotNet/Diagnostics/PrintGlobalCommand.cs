/*
 * Prints each channel in the global subscriber's subscription list together with whether it is
 * currently globally subscribed.
 */
using PRIRORA.CmdInterp;
using static PRIRORA.DanteDotNet.DanteAPI;
using System;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    ///     ConMon subscription commands
    /// </summary>
    internal sealed class PrintGlobalCommand : ConMon.Command
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public PrintGlobalCommand()
        {
        }

        /// <summary>
        ///     Command attach point
        /// </summary>
        public override CmdBase Cmd => new Cmd("PrintGlobal", "Print global ConMon channel subscriptions.",
                                               PrintGlobalSubscriptions);

        /// <summary>
        ///     Handle command
        /// </summary>
        void PrintGlobalSubscriptions()
        {
            foreach (var s in ConMonClient.GlobalChannelSubscriber.AllSubscriptions)
            {
                // The Subscribed value comes from a separate IsGloballySubscribedToChannel call
                // for each channel, not from the list entry itself. An empty list prints nothing.
                Console.WriteLine("Channel {0}, Subscribed {1}", s, ConMonClient.GlobalChannelSubscriber.IsGloballySubscribedToChannel(s));
            }
        }
    }
}
