using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PRIRORA.TermMan
{
    /// <summary>
    ///     A reader whose lines are written into it by another part of the process (e.g. a telnet client's typing);
    ///     <see cref="ReadLine"/> waits until a line has been written.
    /// </summary>
    public class WriteableReader : TextReader
    {
        private readonly Queue<string> m_lines = new Queue<string>();

        public void WriteLine(string line)
        {
            lock (m_lines)
            {
                m_lines.Enqueue(line);
                Monitor.PulseAll(m_lines);
            }
        }

        public override string ReadLine()
        {
            lock (m_lines)
            {
                while (m_lines.Count == 0)
                    Monitor.Wait(m_lines);
                return m_lines.Dequeue();
            }
        }
    }
}
