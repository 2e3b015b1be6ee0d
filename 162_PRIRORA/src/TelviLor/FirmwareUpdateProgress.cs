namespace TelviLor
{
  /// <summary>
  /// This is an immutable snapshot of a long operation's status. The values are stored as given,
  /// and the percentage is not range-checked.
  /// </summary>
  internal struct FirmwareUpdateProgress
  {
    public FirmwareUpdateProgress(string message, int percentage, bool inProgress, bool hasFailed)
    {
      this.InProgress = inProgress;
      this.HasFailed = hasFailed;
      this.Message = message;
      this.PercentageProgress = percentage;
    }

    /// <summary>
    /// Gets a value indicating whether an operation is in progress.
    /// </summary>
    internal bool InProgress { get; }

    /// <summary>
    /// Gets a value indicating whether an operation has failed.
    /// </summary>
    internal bool HasFailed { get; }

    /// <summary>
    /// Gets the message describing the last operation.
    /// </summary>
    internal string Message { get; }

    /// <summary>
    /// Gets the percentage progress towards completion of the (long) current operation.
    /// </summary>
    internal int PercentageProgress { get; }
  }
}
