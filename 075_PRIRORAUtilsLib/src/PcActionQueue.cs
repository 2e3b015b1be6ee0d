using System;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    /// A producer-consumer queue of tasks: EnqueueTask returns at once, and the queue's own thread
    /// runs the tasks one at a time in the order they were queued.
    /// </summary>
    public class PcActionQueue : PcDataQueue<Action>
    {
        public PcActionQueue(string name, TraceSource trace, ThreadPriority priority = ThreadPriority.Normal)
            : base(name, trace, task => task(), priority)
        {
        }

        public void EnqueueTask(Action task)
        {
            Enqueue(task);
        }
    }
}
