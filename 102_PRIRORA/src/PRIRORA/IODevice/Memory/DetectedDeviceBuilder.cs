/*
 * Builds device drivers from a snapshot of memory by asking detectors to recognise a device type
 * at MemoryOffset. When a detector succeeds, the base builder gets or builds a driver of that type
 * at the daisy chain index, marked as Detected. A driver that handles asynchronous memory changes
 * is then given a window from the offset to the end of the memory. DeviceDetectorRegistry is a
 * lazily created, process-wide list of detectors that callers register into and enumerate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Memory
{
  public sealed class DetectedDeviceBuilder : DeviceBuilder
  {
    private static readonly SeverityTraceSource Trace = new SeverityTraceSource("IODevice.DetectedDeviceBuilder");

    /// <summary>
    /// In development mode this source logs at Information level; otherwise it logs at Verbose.
    /// </summary>
    private static readonly SeverityTraceSource InfoTrace = ProcessUtil.IsInDevelopmentMode
      ? new SeverityTraceSource("IODevice.DetectedDeviceBuilder(Info)", SourceLevels.Information)
      : new SeverityTraceSource("IODevice.DetectedDeviceBuilder(Info)", SourceLevels.Verbose);

    private readonly uint[] _memory;
    private uint _memoryOffset;

    public DetectedDeviceBuilder(IHostsDevices devicesHost, uint[] memory) : base(devicesHost)
    {
      _memory = memory;
    }

    public uint MemoryOffset
    {
      get { return _memoryOffset; }
      set { _memoryOffset = value; }
    }

    public DeviceDriverBase DetectAndBuildDevice(IEnumerable<IDetectsDevices> detectors, int daisyChainIndex)
    {
        // Select is lazy, so detectors are tried in order and trying stops at the first one that
        // yields a device; later detectors are not asked.
        return detectors
            .Select(detector => DetectAndBuildDevice(detector, daisyChainIndex))
            .FirstOrDefault(device => device != null);
    }
      public DeviceDriverBase DetectAndBuildDevice(IDetectsDevices detector, int daisyChainIndex)
    {
      var factory = detector.DeviceFactory;
      if (factory == null)
      {
        Trace.TraceEvent(TraceEventType.Warning, 0, "Provided detector has no means of building devices");
        return null;
      }

      Type detectedType = null;
      // The detector receives the whole memory and the current MemoryOffset, so the offset must be
      // set before calling.
      var success = detector.TryDetectDevice(_memory, MemoryOffset, ref detectedType);
      if (!success)
      {
        return null;
      }

      InfoTrace.TraceEvent(TraceEventType.Information, 0, "Detected {0} at {1} on {2}", detectedType, daisyChainIndex,
                            DevicesHost);

      // Build device of type T and with origin Detected
      var result = GetOrBuildDevice(daisyChainIndex, factory, detectedType, DeviceOrigin.Detected);

        if( result == null )
        {
          Trace.TraceEvent(TraceEventType.Information, 0, "Detected \"{0}\" at {1} but failed to get/build instance",
                            detectedType, DevicesHost);
          return null;
        }

      InfoTrace.TraceEvent(TraceEventType.Verbose, 0, "{0} detected and got/built \"{1}\"", this, result);

      // Only a device that was actually got or built receives its memory window.
      SaveConfig(result);
      return result;
    }


    private void SaveConfig(DeviceDriverBase theDevice)
    {      
      // Devices that do not implement IHandlesAsyncMemoryChanges receive no initial memory.
      var handler = theDevice as IHandlesAsyncMemoryChanges;
      if (handler == null)
      {
        return;
      }
      var memoryLength = (uint) _memory.Length;
      // The window starts at the offset and is sized from it, e.g. length 1024 with offset 24 gives
      // a 1000-word window.
      var detectedWindowSize = memoryLength - MemoryOffset;
      handler.HandleMemoryChanged(new MemoryWindow(_memory, MemoryOffset, detectedWindowSize));
    }

    public override string ToString()
    {
      return string.Format("DetectedDeviceBuilder @ {0}", DevicesHost);
    }
  }

	public class DeviceDetectorRegistry
	{
		public static readonly SeverityTraceSource
			Trace = new SeverityTraceSource("IODevice.Memory.DeviceDetectorRegistry");

	  private static readonly Lazy<DeviceDetectorRegistry> _lazy = new Lazy<DeviceDetectorRegistry>(() => new DeviceDetectorRegistry());
		public static DeviceDetectorRegistry Instance => _lazy.Value;


	  public IEnumerable<IDetectsDevices> Detectors
	  {
	    get
	    {
	      lock (_detectors)
	      {
	        // Returns a copy taken under the lock, so callers can enumerate while other threads
	        // register.
	        return _detectors.ToArray();
	      }
	    }
	  }

		public bool Register( IDetectsDevices detector )
		{
			lock ( _detectors )
			{
				// A detector already in the list is not added again, and false is returned.
				if ( _detectors.Contains( detector ) )
					return false;

				_detectors.Add( detector );
			}
			return true;
		}
		private readonly List<IDetectsDevices> _detectors = new List<IDetectsDevices>();

		private DeviceDetectorRegistry()
		{
		}
	}
}
