namespace PRIRORA.DawControl
{
    using System;

    /// <summary>
    /// Event arguments for DAW control message event.
    /// </summary>
    public class DawInputEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are kept as passed, and the setters are private, so the arguments never
        /// change after construction.
        /// </summary>
        public DawInputEventArgs(DawControlMessage dawControlMessageType, DawControlValue value)
        {
            this.DawControlMessageType = dawControlMessageType;
            this.Value = value;
        }

        /// <summary>Gets the <see cref="DawControlMessage"/>.</summary>
        public DawControlMessage DawControlMessageType { get; private set; }

        /// <summary>Gets the value of the message.</summary>
        public DawControlValue Value { get; private set; }
    }

    /// <summary>
    /// Event arguments for numeric DAW event.
    /// </summary>
    public class DawNumEventArgs : EventArgs
    {
        /// <summary>
        /// No range check is made, so any int, including zero or negative, is stored.
        /// </summary>
        public DawNumEventArgs(int daw)
        {
            this.Daw = daw;
        }

        /// <summary>Gets the index.</summary>
        public int Daw { get; private set; }
    }

    /// <summary>
    /// Event arguments for DAW port event.
    /// </summary>
    public class DawPortEventArgs : EventArgs
    {
        /// <summary>
        /// Port is stored unchecked, like Daw.
        /// </summary>
        public DawPortEventArgs(int port)
        {
            this.Port = port;
        }

        /// <summary>Gets the index.</summary>
        public int Port { get; private set; }
    }
}
