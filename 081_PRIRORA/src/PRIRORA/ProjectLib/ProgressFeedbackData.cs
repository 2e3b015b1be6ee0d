/*
 * Pairs an event handler with an auto-reset event that starts unsignaled, so one object carries
 * both the progress callback and the completion signal a caller such as SafeShutdown blocks on.
 */
using System;
using System.Threading;

namespace PRIRORA.ProjectLib
{
    public class ProgressFeedbackData
    {
        // Used to signal when finished
        private readonly AutoResetEvent completionResetEvent;

        private EventHandler handler;

        public ProgressFeedbackData()
        {
            completionResetEvent = new AutoResetEvent(false);
        }

        public EventHandler Handler
        {
            get { return handler; }
            set { handler = value; }
        }

        public AutoResetEvent CompletionResetEvent { get { return completionResetEvent; } }
    }
}
