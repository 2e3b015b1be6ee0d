/*
 * Abstract base that owns one device's serial connection object together with its FTDI description
 * text and a firmware-update flag, and keeps the connection behind a single lock. Derived classes
 * set the protected fields. Callers use ToggleWindow to ask whether the link is usable, AddSymbol
 * to print diagnostics and CloseConnection to release it. The finalizer closes any connection
 * still held when the object is collected.
 */
using System;
using System.Diagnostics;
using PRIRORA.SerialFramework;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SyncCard
{
    internal abstract class ConnectionHandler
    {
        protected ConnectionHandler(string deviceId)
        {
            this.deviceId = deviceId;
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ConnectionHandler");

        /// <summary>
        /// Calls CloseConnection only when a connection is still held, so a handler that was closed
        /// normally does not log the already-closed error. Any exception from closing is discarded,
        /// because an exception escaping a finalizer would end the process.
        /// </summary>
        ~ConnectionHandler()
        {
            if (connection == null)
                return;
            try
            {
                CloseConnection();
            }
            catch (Exception)
            {
            }
        }

        protected ActivatorServicePaneEditor connection;
        protected readonly string deviceId;
        protected string ftdiDescription;
        protected bool updatingFirmware;

        /// <summary>
        /// True only when a connection object exists and reports itself open. The read takes
        /// connectionLock so it cannot see the connection halfway through CloseConnection.
        /// </summary>
        public bool ToggleWindow
        {
            get
            {
                lock (connectionLock)
                {
                    return connection != null && connection.ConnectionOpen;
                }
            }
        }

        protected readonly object connectionLock = new object();

        /// <summary>
        /// Prints a console dump with every line prefixed. ftdiDescription and updatingFirmware are
        /// read outside the lock, so they may not match the connection printed after them.
        /// </summary>
        public virtual void AddSymbol(string prefix)
        {
            Console.WriteLine(prefix + "FTDI Description: " + (ftdiDescription ?? "No description. Not Connected?"));
            Console.WriteLine(string.Format("{0}Updating Firmware: {1}", prefix, updatingFirmware));
            lock (connectionLock)
            {
                if (connection == null)
                {
                    Console.WriteLine(prefix + "Connection: Connection NULL.");
                    return;
                }
                Console.WriteLine(prefix + "Connection:");
                connection.Show(prefix + "  ");
            }
        }

        
        /// <summary>
        /// A second call is harmless: it only logs an error and returns. Clearing ftdiDescription
        /// makes AddSymbol print its not-connected text afterwards.
        /// </summary>
        internal void CloseConnection()
        {
            lock (connectionLock)
            {
                if (connection == null)
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                                    "CloseConnection: Asked to close already closed card.");
                    return;
                }

                trace.TraceEvent(TraceEventType.Information, 0,
                                "CloseConnection: Closing connection {0}",
                                connection.DeviceCommunication.Identifier);
                connection.Close();
                connection = null;
                ftdiDescription = null;

            }
        }

        internal string DeviceId
        {
            get { return deviceId; }
        }
    }
}
