using System.IO;
using System.Text;

namespace PRIRORA.Telnet
{
    /// <summary>
    ///     Writes to every client connected to the <see cref="TelnetListener"/>.
    /// </summary>
    public class TelnetWriter : TextWriter
    {
        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value) => TelnetListener.Send(value.ToString());

        public override void Write(string value)
        {
            if (!string.IsNullOrEmpty(value))
                TelnetListener.Send(value);
        }

        public override void Write(char[] buffer, int index, int count) => Write(new string(buffer, index, count));
    }
}
