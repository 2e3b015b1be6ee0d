/*
 * MEF-exported shared IEnvironment whose constructor fills a service Container: the DSP router,
 * the DSP, GPI and MIDI registries and the net manager, the imported router, streaming-node
 * factory and TDM port lookup, plus MIDI controller and operating-level providers. When the audio
 * engine has a firmware updater, that updater's version data builder is added too. The finished
 * container is exposed through Services. The object records itself in the static Instance only
 * after the container is built without error.
 */
#region

using System;
using System.ComponentModel.Composition;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.IO;
using PRIRORA.TalbeVik.IO;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using PRIRORA.MidiIO;

#endregion

namespace PRIRORA.ConsoleIO
{
  /// <summary>
  /// IO Device Environment used when running with Audio Engine.
  /// </summary>
  [Export(typeof(IEnvironment))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public sealed class DeviceEnvironment : IEnvironment
  {
    /// <summary>
    /// The trace source.
    /// </summary>
    private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ConsoleIO.DeviceEnvironment");

    /// <summary>
    /// The services container.
    /// </summary>
    private readonly Container services;

    /// <summary>
    /// Environment instance.
    /// </summary>
    private static DeviceEnvironment instance;

    /// <summary>
    /// Initializes a new instance of the <see cref="DeviceEnvironment"/> class.
    /// </summary>
    [ImportingConstructor]
    private DeviceEnvironment(
      Router router,
      StaticStreamingNode.Factory streamingNodesFactory, 
      ILooksUpLocalHostTdmTerminals tdmPortsFactory)
    {
      // Only one instance is expected: Instance is set at the end of a successful constructor, so
      // a second construction trips this assertion.
      PriroraAssert.Assert(Instance == null, "Instance == null");

      try
      {
        var container = new Container();
        container.Register(DspSignalRouter.Instance);
        container.Register(DspIoRegistry.Instance);
        container.Register(GpiIoRegistry.Instance);
        container.Register(MidiIoRegistry.Instance);
        container.Register(NetManager.Instance);
        container.Register(router);
        container.Register(streamingNodesFactory);
        container.Register(tdmPortsFactory);
        container.Register<IHasMidiControllers>(new global::ConsoleIO.AudioEngineMidiControllers());
        container.Register<IProvidesOperatingLevel>(new OperatingLevelProvider());

        IOFirmwareUpdater ioFirmwareUpdater = AudioEngineLib.AudioEngine.Instance.IoFirmwareUpdater;
        // Firmware version data is registered only when the engine provides an updater; otherwise
        // the container has no IBuildsFirmwareVersionData.
        if (ioFirmwareUpdater != null)
        {
          container.Register<IBuildsFirmwareVersionData>(ioFirmwareUpdater.VersionDataBuilder);
        }

        services = container;
      }
      catch(Exception e)
      {
        // Failures are logged with the exception and rethrown, so construction fails and Instance
        // stays unset.
        traceSource.TraceEvent(TraceEventType.Error, 0, "Error in I/O device environment init: {0}", e);
        services = null;
        throw;
      }

      Instance = this;
    }

    /// <summary>
    /// Gets the single instance.
    /// </summary>
    public static DeviceEnvironment Instance
    {
      get { return instance; }
      private set { instance = value; }
    }

    /// <summary>
    /// Gets the services provided to device editors.
    /// </summary>
    public Container Services { get { return services; } }
  }
}
