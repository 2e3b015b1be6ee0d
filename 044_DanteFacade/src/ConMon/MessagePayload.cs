/*
 * Holds a ConMon message payload as a managed byte array, either copied from native memory or
 * wrapping an array the caller passes in. It can render that array as grouped hex text for logs.
 * The static properties report the size limits for static, control and monitoring bodies.
 */
using DanteFacade;
using msclr.interop;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DanteFacade.ConMon
{
    public class MessagePayload
    {
        private byte[] m_data;

        public static uint MaxStaticSizeBytes
        {
            get { return 1448; }
        }
        public unsafe static uint MaxControlSizeBytes
        {
            get { return Client.ControlMessageMaxBodySizeBytes; }
        }
        public static uint MaxMonitoringSizeBytes
        {
            get { return Client.MonitoringMessageMaxBodySizeBytes; }
        }

        /// <summary>
        /// Copies length bytes out of native memory with Marshal.Copy, so later changes to the
        /// native buffer do not affect this payload; a length of 0 gives an empty array.
        /// </summary>
        internal unsafe MessagePayload(byte* data, ushort length)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data");
            }
            m_data = new byte[length];
            System.IntPtr p = new IntPtr(data);
            System.Runtime.InteropServices.Marshal.Copy(p, m_data, 0, length);
        }

        /// <summary>
        /// Keeps the caller's array without copying it, so later changes to that array show through
        /// Data and Length.
        /// </summary>
        public MessagePayload(byte[] data)
        {
            if (data == null)
            {
                throw new System.ArgumentNullException("data");
            }
            m_data = data;
        }

        public byte[] Data
        {
            get { return m_data; }
        }

        public int Length
        {
            get { return m_data.Length; }
        }

        public override string ToString()
        {
            int length = m_data.Length;
            return "Payload [Length: " + length + "]";
        }

        /// <summary>
        /// Writes each byte as two hex digits, with "|" between bytes inside a group of 8, a space
        /// after each group and a line break after every 32 bytes. For example, bytes 0 to 8 give
        /// "00|01|02|03|04|05|06|07 08|".
        /// </summary>
        public string GetDataAsString()
        {
            StringBuilder sb = new StringBuilder();

            ushort i = 1;
            foreach (byte b in m_data)
            {
                sb.Append(b.ToString("X2"));
                if ((i % 8) == 0)
                {
                    if ((i % 32) == 0)
                    {
                        sb.AppendLine();
                    }
                    else
                    {
                        sb.Append(" ");
                    }
                }
                else
                {
                    sb.Append("|");
                }

                ++i;
            }

            return sb.ToString();
        }
    }
}
