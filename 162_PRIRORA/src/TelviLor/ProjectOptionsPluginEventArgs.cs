/*
 * An immutable progress report holding a message, a percentage and in-progress and failed flags.
 * Values are set only through the constructor and read through internal properties.
 */
namespace TelviLor
{
  internal struct ProjectOptionsPluginEventArgs
  {
    private readonly bool m_inProgress;
    private readonly bool m_hasFailed;
    private readonly string m_message;
    /// <summary>
    /// Stored exactly as given, with no range check on the percentage.
    /// </summary>
    private readonly int m_percentageProgress;

    public ProjectOptionsPluginEventArgs(string message, int percentageProgress, bool inProgress, bool hasFailed)
    {
      m_inProgress = inProgress;
      m_hasFailed = hasFailed;
      m_message = message;
      m_percentageProgress = percentageProgress;
    }

    internal bool InProgress => m_inProgress;

    internal bool HasFailed => m_hasFailed;

    internal string Message => m_message;

    internal int PercentageProgress => m_percentageProgress;
  }
}
