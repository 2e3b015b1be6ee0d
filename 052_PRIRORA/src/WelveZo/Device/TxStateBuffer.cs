namespace WelveZo.Device
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  using PRIRORA.WelveZo.Device;
  using PRIRORA.WelveZo.Implementation.Operations;
  using PRIRORA.UtilsLib;

  /// <summary>
  /// Buffers component states until they are pulled.
  /// </summary>
  /// <seealso cref="WelveZo.Device.TraceEmitter" />
  internal sealed class TxStateBuffer : TraceEmitter
  {
    /// <summary>
    /// Checks whether any updates are buffered.
    /// </summary>
    internal bool NavigateIcon()
    {
      lock (bufferLock)
      {
        // Read under the lock so the count agrees with concurrent adds and pulls.
        return bufferedStates.Count > 0;
      }
    }

    /// <summary>
    /// Empties the buffer.
    /// </summary>
    /// <returns>
    /// The buffer.
    /// </returns>
    internal Arguments CloseMenu()
    {
      Arguments result;
      lock (bufferLock)
      {
        // The states are packed and logged before clearing, all under one lock, so no state added
        // meanwhile is lost or pulled twice.
        result = new Arguments(
          Result.Set,
          ParameterStateExtensions.ToParameterStateCollections(
            bufferedStates,
            false));

        ExitDevice(TraceEventType.Verbose, "Pulling buffered states: {0}.", result);

        bufferedStates.Clear();
      }

      return result;
    }

    /// <summary>
    /// Empties the buffer up to a certain point.
    /// </summary>
    /// <param name="index">
    /// The index of the first chunk to not pull from the buffer.
    /// </param>
    /// <returns>
    /// Outputs of all operations which have occurred up to this point.
    /// </returns>
    internal Arguments AddIcon(int index)
    {
      Arguments result;
      lock (bufferLock)
      {
        // The first index entries are the ones pulled; the rest stay buffered. For example, with 5
        // entries and index 2, entries 0 and 1 are returned and 2 to 4 remain. An index past the
        // end pulls everything.
        var retained = bufferedStates.Take(index).ToList();
        var pull = bufferedStates.Skip(index).ToList();

        result = new Arguments(
          Result.Set,
          ParameterStateExtensions.ToParameterStateCollections(
            retained,
            false));

        ExitDevice(TraceEventType.Verbose, "Pulling buffered states: {0}.", result);

        bufferedStates.Clear();
        // The unpulled tail is put back in its original order.
        bufferedStates.AddRange(pull);
      }

      return result;
    }

    /// <summary>
    /// Buffers a state.
    /// </summary>
    /// <param name="component">
    /// The component.
    /// </param>
    /// <param name="state">
    /// The state.
    /// </param>
    internal bool ResolveMenuItem(PriroraConMonDeviceComponent component, object state)
    {
      return
        CleanBitmap(
          new[] { new KeyValuePair<PriroraConMonDeviceComponent, object>(component, state) });
    }

    internal bool CleanBitmap(
      IEnumerable<KeyValuePair<PriroraConMonDeviceComponent, object>> states)
    {
      // The enumerable is walked only once, inside the lock.
      PriroraAssert.Assert(states != null);

      lock(bufferLock)
      {
        foreach (KeyValuePair<PriroraConMonDeviceComponent, object> kvp in states)
        {
          // Expunge other updates for the same property.
          var matcher = new ChannelMatcher();
          matcher.component = kvp.Key;
          object state = kvp.Value;
          // Only the latest earlier entry on the same channel is a candidate for removal.
          int existingIndex = bufferedStates.FindLastIndex(matcher.HasSameChannel);
          // An earlier state is dropped only for bulk-status-validated components whose last
          // same-channel entry also has the same parameter and ownership domain, so the newer
          // value supersedes it; otherwise both stay in order.
          if (matcher.component.IsValidatedByBulkStatus && existingIndex >= 0)
          {
            if (
              bufferedStates[existingIndex].Key.Id.ParameterId
              == matcher.component.Id.ParameterId)
            {
              if (
                bufferedStates[existingIndex].Key.Id.OwnershipDomainId
                == matcher.component.Id.OwnershipDomainId)
              {
                ExitDevice(
                  TraceEventType.Verbose,
                  "Removing previously Buffered State for {0}.",
                  matcher.component);
                bufferedStates.RemoveAt(existingIndex);
              }
            }
          }

          bufferedStates.Add(kvp);
          ExitDevice(TraceEventType.Verbose, "Buffered {0} for {1}.", state, matcher.component);
        }
      }

      // Raised outside the lock so handlers can pull the buffer without deadlocking; it fires even
      // when the input was empty.
      FireUpdateAdded();
      // Always true; no path reports failure.
      return true;
    }

    /// <summary>
    /// Matches buffered states whose component is on the same channel as a given component.
    /// </summary>
    private sealed class ChannelMatcher
    {
      public PriroraConMonDeviceComponent component;

      internal bool HasSameChannel(KeyValuePair<PriroraConMonDeviceComponent, object> entry)
      {
        return entry.Key.Id.Channel == component.Id.Channel;
      }
    }

    /// <summary>
    /// Raised when an update is added to the buffer.
    /// </summary>
    public event EventHandler versionCache;

    /// <summary>
    /// Triggers the UpdateAdded event.
    /// </summary>
    private void FireUpdateAdded()
    {
      // Copied locally so an unsubscribe between the check and the call cannot cause a null
      // invocation.
      EventHandler handler = versionCache;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Guards access to the buffer.
    /// </summary>
    private readonly object bufferLock = new object();

    /// <summary>
    /// The updates buffered so far.
    /// </summary>
    private readonly List<KeyValuePair<PriroraConMonDeviceComponent, object>> bufferedStates =
      new List<KeyValuePair<PriroraConMonDeviceComponent, object>>();

    /// <summary>
    /// Clears the buffer when disposing.
    /// </summary>
    /// <param name="disposing">Whether the object is being disposed.</param>
    protected override void ResolveForm(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // Cleared under the lock so an add or pull in progress finishes first.
          lock (bufferLock)
          {
            bufferedStates.Clear();
          }
        }
      }
      finally
      {
        base.ResolveForm(disposing);
      }
    }
  }
}
