using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace PRIRORA.TermMan
{
    /// <summary>
    ///     A writer that passes everything written to it on to several writers (the console, telnet clients...).
    ///     Text is queued and written by a thread of its own, so a slow writer never holds up the caller.
    /// </summary>
    public class MultiWriter : TextWriter
    {
        private static TraceSource s_trace;

        private readonly object m_lock = new object();
        private readonly List<TextWriter> m_writers = new List<TextWriter>();
        private readonly Queue<string> m_pending = new Queue<string>();
        private readonly string m_name;
        private bool m_writing;

        public MultiWriter(string name, TextWriter writer)
        {
            m_name = name;
            m_writers.Add(writer);
            new Thread(WriteQueued) { IsBackground = true, Name = name }.Start();
        }

        public static void SetTraceSource(TraceSource traceSource) => s_trace = traceSource;

        public override Encoding Encoding => Encoding.UTF8;

        public void AddWriter(TextWriter writer)
        {
            lock (m_lock)
                m_writers.Add(writer);
        }

        public void RemoveWriter(TextWriter writer)
        {
            lock (m_lock)
                m_writers.Remove(writer);
        }

        public override void Write(char value) => Write(value.ToString());

        public override void Write(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            lock (m_lock)
            {
                m_pending.Enqueue(value);
                Monitor.PulseAll(m_lock);
            }
        }

        public override void Write(char[] buffer, int index, int count) => Write(new string(buffer, index, count));

        /// <returns>False when text was still waiting after <paramref name="timeoutMs"/>.</returns>
        public bool WaitForOutputToBeWritten(int timeoutMs)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (m_lock)
            {
                while (m_pending.Count > 0 || m_writing)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(m_lock, left);
                }
            }

            return true;
        }

        private void WriteQueued()
        {
            while (true)
            {
                string text;
                TextWriter[] writers;
                lock (m_lock)
                {
                    m_writing = false;
                    Monitor.PulseAll(m_lock);
                    while (m_pending.Count == 0)
                        Monitor.Wait(m_lock);
                    text = m_pending.Dequeue();
                    writers = m_writers.ToArray();
                    m_writing = true;
                }

                foreach (var writer in writers)
                {
                    try
                    {
                        writer.Write(text);
                        writer.Flush();
                    }
                    catch (Exception ex)
                    {
                        RemoveWriter(writer);
                        s_trace?.TraceEvent(TraceEventType.Warning, 0, "{0}: writer removed after it failed: {1}", m_name, ex.Message);
                    }
                }
            }
        }
    }
}
