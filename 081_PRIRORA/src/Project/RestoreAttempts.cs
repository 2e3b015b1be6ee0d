namespace Project
{
  using System.Collections.Generic;

  using PRIRORA.ProjectLib;

  /// <summary>
  /// Helper class for storing client restore failure.. or any other counts for that matter
  /// </summary>
  class RestoreAttempts
  {
    /// <summary>
    /// Number of times we can try to restore
    /// </summary>
    public const int Limit = 3;

    /// <summary>
    /// Dictionary of each client against the number of times it's tried to restore
    /// </summary>
    private readonly Dictionary<string, int> counts = new Dictionary<string, int>();

    /// <summary>
    /// Initializes a new instance of the RestoreAttempts class.
    /// </summary>
    public RestoreAttempts()
    {
    }

    /// <summary>
    /// Adds another restoration attempt to the dictionary
    /// </summary>
    /// <param name="client">The client whose count is incremented</param>
    public void Increment(string client)
    {
      // The entry is created at zero first, so the first increment gives a count of 1.
      if (!this.counts.ContainsKey(client))
      {
        this.counts[client] = 0;
      }

      this.counts[client]++;
    }

    /// <summary>
    /// Resets a client's count to zero
    /// </summary>
    /// <remarks>Not currently an error to invoke unconditionally</remarks>
    /// <param name="client">The client whose count is cleared</param>
    public void Clear(string client)
    {
      // An unknown client is ignored, which is why calling this unconditionally is harmless.
      if (this.counts.ContainsKey(client))
      {
        this.counts[client] = 0;
      }
    }

    /// <summary>
    /// returns count of attempt so far for specified client
    /// </summary>
    /// <param name="client">The client of interest</param>
    /// <returns>the number of attempts this client has made at restoration</returns>
    public int GetCount(string client)
    {
      // An unknown client reads as zero attempts, which is below Limit, so a new client is always
      // allowed to try.
      if (this.counts.ContainsKey(client))
      {
        return this.counts[client];
      }

      return 0;
    }
  }
}
