using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.SystemStartSequencerService
{
    /// <summary>
    /// Where a program stands in the start sequence. The sequencer's two versions name three states differently:
    /// PreQuit, Complete and Stopping are Unstarted, FullyStarted and Closing. Running, Online and Offline are
    /// the names another reader of the progress uses.
    /// </summary>
    public enum ProgressStatus
    {
        InvalidStatus,
        Unstarted,
        Starting,
        FullyStarted,
        Closing,
        Running,
        Online,
        Offline,
        PreQuit = Unstarted,
        Complete = FullyStarted,
        Stopping = Closing
    }

    /// <summary>
    /// One program's state and its start (or, when closing, close) percentage.
    /// </summary>
    [DataContract]
    public class Progress
    {
        public Progress(ProgressStatus status, int progressPercent)
        {
            Status = status;
            ProgressPercent = progressPercent;
        }

        [DataMember]
        public ProgressStatus Status { get; private set; }

        [DataMember]
        public int ProgressPercent { get; private set; }

        public override string ToString() => $"{Status} {ProgressPercent}%";
    }

    /// <summary>
    /// The progress of every program the sequencer runs, by App ID, as it sends it to each registered program.
    /// </summary>
    [DataContract]
    public class DetailedProgressEventArgs : EventArgs
    {
        public DetailedProgressEventArgs(Dictionary<string, Progress> progresses)
        {
            Progresses = progresses;
        }

        [DataMember]
        public Dictionary<string, Progress> Progresses { get; private set; }

        public override string ToString() => string.Join(", ", Progresses.Select(p => $"{p.Key}: {p.Value}"));
    }
}
