namespace DraneNo.IODevice.Gpio {
  using PRIRORA.GpiIO;
  using PRIRORA.RoutingEngine.Streaming;
  using System.ComponentModel.Composition;
  using PRIRORA.DraneNo.IODevice.Routing.Streaming;

  /// <summary>
  /// Signal streamer for routing engine extension.
  /// </summary>
  [Export(typeof(IProvidesDanteDeviceSignalStreamer))]
  sealed class GpiSignalStreamerProvider : IProvidesDanteDeviceSignalStreamer {
    /// <summary>
    /// Directly set the signal streamer.
    /// </summary>
    /// <param name="streamer">The streamer input</param>
    [ImportingConstructor]
    GpiSignalStreamerProvider(GpiSignalStreamer streamer) {
      // The streamer comes from the MEF container through the importing constructor and is never
      // replaced afterwards.
      SignalStreamer = streamer;
    }
    /// <summary>
    /// Gets the signal streamer.
    /// </summary>
    /// <value>The streamer.</value>
    public IStreamsSignalTypes SignalStreamer { get; private set; }
  }
}
