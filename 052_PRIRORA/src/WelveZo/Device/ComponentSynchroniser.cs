namespace WelveZo.Device
{
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  using PRIRORA.WelveZo.Device;

  /// <summary>
  /// Synchronises the states of a device's unsynchronised components.
  /// </summary>
  /// <seealso cref="TraceEmitter" />
  /// <seealso cref="PRIRORA.WelveZo.Device.ISynchronises" />
  internal sealed class ComponentSynchroniser : TraceEmitter, ISynchronises
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ComponentSynchroniser"/> class.
    /// </summary>
    /// <param name="supportedIds">The supported ids.</param>
    /// <param name="bufferedDevice">The buffered device.</param>
    internal ComponentSynchroniser(
      ILooksUpComponents supportedIds,
      IBuffersTxComponentStates bufferedDevice)
    {
      this.supportedIds = supportedIds;
      this.bufferedDevice = bufferedDevice;
    }

    /// <summary>
    /// Whether the device is synchronised or not
    /// </summary>
    public bool IsSynchronised
    {
      get
      {
        return !UnsynchronisedComponents().Any();
      }
    }

    /// <summary>
    /// Tell buffered devices to synchronise their states
    /// </summary>
    /// <returns>
    /// True if the device might be synchronised
    /// False if the device is definitely synchronised
    /// </returns>
    public bool Synchronise()
    {
      // Materialised once so the emptiness check and the loop see the same components.
      PriroraConMonDeviceComponent[] unsynchronisedComponents =
        UnsynchronisedComponents().ToArray();
      if (unsynchronisedComponents.Length == 0)
      {
        // False means nothing needed synchronising, so callers can stop retrying.
        return false;
      }

      SynchronizeDevice(unsynchronisedComponents);
      return true;
    }
    
    private void SynchronizeDevice(PriroraConMonDeviceComponent[] components)
    {
      ExitDevice(TraceEventType.Verbose, "Synchronising {0} unsynchronised components.", components.Length);

      // Buffering wraps the whole loop so all synchronised states are gathered together; the
      // finally always stops it, even if a component throws.
      bufferedDevice.StartBuffering(this);
      try
      {
        foreach (PriroraConMonDeviceComponent component in components)
        {
          component.SynchroniseState();
        }
      }
      finally
      {
        bufferedDevice.StopBuffering(this);
      }
    }

    private IEnumerable<PriroraConMonDeviceComponent> UnsynchronisedComponents()
    {
      // ToArray snapshots the values, so synchronising a component cannot alter the dictionary
      // being enumerated.
      return
        (from component in supportedIds.ComponentsById.Values
         where !component.StateIsSynchronised
         select component).ToArray();
    }

    protected override void ResolveForm(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // References are dropped on dispose; any use after that fails on null.
          supportedIds = null;
          bufferedDevice = null;
        }
      }
      finally
      {
        base.ResolveForm(disposing);
      }
    }

    private ILooksUpComponents supportedIds;

    private IBuffersTxComponentStates bufferedDevice;
  }
}
