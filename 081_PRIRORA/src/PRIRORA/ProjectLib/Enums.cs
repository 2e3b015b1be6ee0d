/*
 * Enumerations shared across the project library. They cover save, load and clear operations and
 * their callback phases, cancellation and command state, and the status of work elements and
 * requests. Several of them are read in this document: WorkElement uses CancelRequestState and
 * StatusChangeEventType, and the service callback returns ProcessingStatus.
 */
using System.Diagnostics.CodeAnalysis;

namespace PRIRORA.ProjectLib
{
    [SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames", Justification = "I don't like the plural version")]
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification = "I don't like the plural version")]
    public enum Modification
    {
        Save,
        Load,
        Clear
    }

    public enum ClientLocation
    {
        WithinServerApp,
        OutsideServerApp
    }

    /// <summary>
    /// Each operation has a Start member and a matching End member, so a callback receives a pair
    /// around the operation.
    /// </summary>
    public enum CallbackOpType
    {
        LoadStart,
        SaveStart,
        ClearStart,
        PreLoadClearStart,
        LoadEnd,
        SaveEnd,
        ClearEnd,
        PreLoadClearEnd
    }

    /// <summary>
    /// WorkElement.RequestCancel returns Rejected or Pending. WorkElement.Run moves a Pending
    /// request to Finished.
    /// </summary>
    public enum CancelRequestState
    {
        NotRequested,
        Rejected,
        Pending,
        Finished
    }

    public enum ClearDataBehaviour
    {
        ClearClientDataOnly,
        ClearClientAndFsData
    }

    public enum ClearWaitBehaviour
    {
        DontWaitForAsyncTasks,
        WaitForAsyncTasks
    }

    public enum ClientDataBehaviour
    {
        DataOriginator,
        DataMirror
    }

    public enum CommandState
    {
        CommandPending,
        RemovedFromQueue,
        CommandExecuting,
        CommandFinished
    }

    public enum FileModificationType
    {
        CopyToBackgroundDir,
        DeletionInTempDir
    }

    /// <summary>
    /// Returned by IProjectServiceCallback.GetProcessingStatus.
    /// </summary>
    public enum ProcessingStatus
    {
        Idle,
        Busy
    }

    public enum RequestStatus
    {
        Pending,
        ExecutedOk,
        ExecutedWithError
    }

    /// <summary>
    /// Raised by WorkElement: Started and Finished around DoTheWork, Cancelled for a pending cancel
    /// request, and Error for an unexpected exception.
    /// </summary>
    public enum StatusChangeEventType
    {
        Started,
        Finished,
        Cancelled,
        Error
    }

    public enum WorkPhase
    {
        None,
        MainWorkPhase,
        ErrorRecoveryPhase,
        CancelRecoveryPhase
    }

    public enum WorkStatus
    {
        Unknown,
        Started,
        Finished,
        Error,
        Cancelled
    }

}
