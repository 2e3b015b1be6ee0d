using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics
{
    /// <summary>
    /// List the content of the save queue (the queue of offline telemetry) as part of the diagnostics commands.
    /// </summary>
    public static class ListQueues
    {
        /// <summary>
        /// Add this command to be able to list the queue (as called from Main).
        /// </summary>
        public static void AddCommands()
        {
            // The "limit" argument is optional and only trims the Name column; the "d" switch
            // sorts by deepest depth, shallowest first.
            Singleton<Interp>.Instance.FindOrAddLevel("QueueList", "The Queue Lister.").AddCmd(new Cmd("List", "List all the Queues showing their depth info...", ListCommand, new OptionalArgument("limit", "Limit for name length (useful if names are long)"), new SwitchArgument('d', "depthOrder", "List the Queues in depth order.")));
            // The report lists every queue with no name limit and in manager order.
            Singleton<ExportReport>.Instance.RegisterInfoAction("Queues", ListForReport);
        }

        private static void ListForReport()
        {
            ListQueueInfo(QueueManager.GetQueues());
        }

        private static void ListCommand(UserArgumentValues args)
        {
            int? nameLimit = null;
            int intValue;
            if (args.GetInt32ValueForArgument("limit", out intValue))
            {
                nameLimit = intValue;
            }

            bool depthOrder = args.ArgumentIsPresent("depthOrder");
            ListQueueInfo(QueueManager.GetQueues(), nameLimit, depthOrder);
        }

        private static void ListQueueInfo(List<QueueManager.QueueInfo> queues, int? nameLimit = null, bool depthOrder = false)
        {
            // Picks the queue with the longest thread name so the Name column fits it; an empty
            // queue list gives a width of zero.
            int nameLength = queues.Count == 0 ? 0 : queues.Aggregate((x, y) => x.Queue?.ThreadName.Length > y.Queue.ThreadName.Length ? x : y).Queue.ThreadName.Length;
            if (nameLimit.HasValue)
            {
                // A limit only ever shrinks the column, so a limit of 40 with a longest name of 25
                // keeps the width at 25.
                nameLength = nameLength > nameLimit.Value ? nameLimit.Value : nameLength;
            }

            if (depthOrder)
            {
                // Ascending order puts the shallowest queues first and the deepest last, nearest
                // the prompt.
                queues = queues.OrderBy(x => x.Queue.DeepestDepth).ToList();
            }

            // The header is padded and truncated to the same width as the rows so the columns line
            // up.
            Console.WriteLine($"Idx: {"Name:".PadRight(nameLength).Truncate(nameLength)} Depth: Deepest:  Max: Running:");

            foreach (var queueInfo in queues)
            {
                // A queue with no maximum depth shows "Inf."; the invariant culture keeps the
                // number free of local group separators.
                Console.WriteLine($"{queueInfo.QueueIndex,4} {queueInfo.Queue.ThreadName.PadRight(nameLength).Truncate(nameLength)} {queueInfo.Queue.CurrentDepth,6} {queueInfo.Queue.DeepestDepth,8} " + $"{(queueInfo.Queue.MaxDepth.HasValue ? queueInfo.Queue.MaxDepth.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "Inf."),5} {(queueInfo.Queue.Running ? "True" : "False").PadRight(8)}");
            }
        }
    }
}
