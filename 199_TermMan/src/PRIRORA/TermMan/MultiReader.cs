using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace PRIRORA.TermMan
{
    /// <summary>
    ///     A reader that gives the lines of several readers (e.g. the console and telnet), in the order they arrive.
    ///     Each reader is read by a thread of its own; a reader that ends or fails is dropped.
    /// </summary>
    public class MultiReader : TextReader
    {
        private static TraceSource s_trace;

        private readonly Queue<string> m_lines = new Queue<string>();
        private int m_open;

        public MultiReader(params TextReader[] readers)
        {
            m_open = readers.Length;
            foreach (var reader in readers)
                new Thread(() => ReadAll(reader)) { IsBackground = true, Name = nameof(MultiReader) }.Start();
        }

        public static void SetTraceSource(TraceSource traceSource) => s_trace = traceSource;

        /// <returns>The next line, or null once every reader has ended.</returns>
        public override string ReadLine()
        {
            lock (m_lines)
            {
                while (m_lines.Count == 0 && m_open > 0)
                    Monitor.Wait(m_lines);
                return m_lines.Count > 0 ? m_lines.Dequeue() : null;
            }
        }

        private void ReadAll(TextReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (m_lines)
                    {
                        m_lines.Enqueue(line);
                        Monitor.PulseAll(m_lines);
                    }
                }
            }
            catch (Exception ex)
            {
                s_trace?.TraceEvent(TraceEventType.Warning, 0, "reader dropped after it failed: {0}", ex.Message);
            }

            lock (m_lines)
            {
                m_open--;
                Monitor.PulseAll(m_lines);
            }
        }
    }
}
