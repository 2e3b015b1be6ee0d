using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     The project's assertions: a failed one is traced (with the caller's stack) to the registered trace source and
    ///     reported to the debugger; execution then goes on.
    /// </summary>
    public static class PriroraAssert
    {
        private static TraceSource s_trace;

        public static void RegisterTraceSource(TraceSource traceSource) => s_trace = traceSource;

        public static void Assert(bool condition) => Assert(condition, (string)null);

        public static void Assert(bool condition, string message)
        {
            if (condition)
                return;
            string text = "Assertion failed" + (message == null ? "" : ": " + message) + Environment.NewLine + new StackTrace(1, true);
            s_trace?.TraceEvent(TraceEventType.Critical, 0, text);
            if (Debugger.IsAttached)
                Debugger.Break();
        }

        /// <summary>
        /// As <see cref="Assert(bool, string)"/>, but the message is built only when the assertion fails.
        /// </summary>
        public static void Assert(bool condition, Func<string> message)
        {
            if (condition)
                return;
            Assert(false, message?.Invoke());
        }

        public static void Fail(string message) => Assert(false, message);

        public static bool ForAll<T>(IEnumerable<T> items, Func<T, bool> predicate) => items == null || items.All(predicate);
    }
}
