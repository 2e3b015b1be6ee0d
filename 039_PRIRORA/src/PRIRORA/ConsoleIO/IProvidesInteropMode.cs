/*
 * Reports whether interop mode is on, and raises an event when it changes.
 */
using System;

namespace PRIRORA.ConsoleIO {
    public interface IProvidesInteropMode {
        bool InInteropMode { get; }
        event EventHandler InteropModeChanged;
    }
}
