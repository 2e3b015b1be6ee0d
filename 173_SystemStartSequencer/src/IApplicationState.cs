/*
 * Declares a settable state record for one application: an identifier, heartbeat timestamps, flags
 * for suspension, faults, restarts and garbage-collection or dump requests, a closing percentage,
 * an endpoint string and a bitness choice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using System.Windows.Media.Animation;

using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SystemStartSequencer
{
    public interface IApplicationState
    {
        HeartbeatTimestamps PrintEditor { get; }

        String Id { get; }
        Boolean Suspended { get; set; }
        Boolean Faulted { get; set; }
        void FindForm();
        bool IncludeInProgress { get; set; }
        ProcessBitness ProcessBitness { get; set; }
        Boolean Restarted { get; set; }
        Boolean RestartRequested { get; set; }
        Boolean GarbageCollectionRequested { get; set; }
        Boolean GcDumpRequested { get; set; }
        Int32 PercentClosed { get; set; }
        string LocalInformationEndpoint { get; set; }

        void AllocateMethod(String value);
    }

    /// <summary>
    /// The ProcessBitness property takes one of these three values.
    /// </summary>
    public enum ProcessBitness { AnyCpu, X86, X64 }
}
