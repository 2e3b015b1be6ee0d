using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The project server's mode for a client: Load, Save and Shutdown allow those operations on
    /// its items, Reset is the idle mode, Browser the one a client falls back to when it loses the server.
    /// </summary>
    public enum CommandMode
    {
        Reset,
        Load,
        Save,
        Shutdown,
        Browser,
        // Named by the graphics assigner (092).
        CommandGraphics,
        Disconnected,
        HardwareControl,
    }

    public class CommandModeChangedEventArgs : EventArgs
    {
        public CommandMode OldMode { get; set; }
        public CommandMode NewMode { get; set; }
    }

    /// <summary>Which of a project item's data a save request asks for.</summary>
    public enum SaveRequestDataMode
    {
        /// <summary>The item's data, dirty or not; the unsaved flag stays.</summary>
        SaveCurrentDataIfAny,
        /// <summary>The data of a dirty item only, clearing its flag.</summary>
        SaveIfDirty,
        /// <summary>The item's data, clearing its unsaved flag.</summary>
        ClearDirtyFlag,
    }
}
