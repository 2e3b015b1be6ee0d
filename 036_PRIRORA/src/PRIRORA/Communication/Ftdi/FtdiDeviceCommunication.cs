/*
 * Wraps a single FTDI device, keyed by its serial number, behind the PriroraDeviceCommunication
 * contract by forwarding opening, closing, configuration, reads and writes to FtdiDriver calls on
 * the handle held in the cached device node. Objects are registered in a static list so that
 * lookups by serial number find an existing object: GetInstanceForDeviceNodeAndUpdate returns and
 * refreshes a listed object or constructs a new one, which adds itself. The list is guarded by
 * locking it, and each object's node and handle by its own deviceLock; paths needing both take the
 * list first. OpenDevice must succeed before the asserting setters and I/O are used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.ValdaRio;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.Communication.Ftdi
{
  public sealed class FtdiDeviceCommunication : PriroraDeviceCommunication
  {
    /// <summary>
    /// Shared by every instance, so each message names the device's serial number to tell the
    /// devices apart.
    /// </summary>
    private static readonly SeverityTraceSource traceSource;
    /// <summary>
    /// Registry of every object the private constructor has built. It is the lookup table for
    /// GetInstanceForDeviceNodeAndUpdate and the data the diagnostic commands print, and all access
    /// locks the list object itself.
    /// </summary>
    private static readonly List<FtdiDeviceCommunication> activeDevices;

    /// <summary>
    /// Runs once, before the first use of the type, so the FTDI diagnostic commands exist only
    /// after some code has touched this class.
    /// </summary>
    static FtdiDeviceCommunication()
    {
      traceSource = new SeverityTraceSource("FtdiDeviceCommunication", SourceLevels.Information);
      activeDevices = new List<FtdiDeviceCommunication>();

      // Register diagnostic commands
      RegisterCommands();
    }

    /// <summary>
    /// Per-instance lock guarding deviceNode, including its DeviceHandle; instance members that
    /// read or change the node take it, and Monitor reentrancy lets them call one another while
    /// holding it.
    /// </summary>
    private readonly object deviceLock = new object();
    /// <summary>
    /// Cached driver description of this device. The reference is fixed, but UpdateDevice,
    /// OpenDevice and CloseDevice change its fields in place, and a non-zero DeviceHandle is what
    /// marks the device as open.
    /// </summary>
    private readonly FtdiDriver.FT_DEVICE_LIST_INFO_NODE deviceNode;

    /// <summary>
    /// Private so that objects come only from GetInstanceForDeviceNodeAndUpdate; registering in
    /// activeDevices here is what lets later calls with the same serial number find this object.
    /// </summary>
    private FtdiDeviceCommunication(FtdiDriver.FT_DEVICE_LIST_INFO_NODE node)
    {
      deviceNode = node;
      traceSource.TraceEvent(TraceEventType.Information, 0, "Created FtdiDevice with serial " + this.deviceNode.SerialNumber + ", description: " + this.deviceNode.Description);
      lock (activeDevices)
        FtdiDeviceCommunication.activeDevices.Add(this);
    }

    /// <summary>
    /// Fixed at 65536 for every FTDI device; nothing here queries the hardware.
    /// </summary>
    public override uint? MaxRxBytesBufferSize
    {
      get { return 65536; }
    }

    /// <summary>
    /// Returns the serial number, which is also the key used to match nodes in
    /// GetInstanceForDeviceNodeAndUpdate.
    /// </summary>
    public override string Identifier
    {
      get
      {
        lock (this.deviceLock)
          return deviceNode.SerialNumber;
      }
    }

    public override string Description
    {
      get
      {
        lock (this.deviceLock)
          return deviceNode.Description;
      }
    }

    /// <summary>
    /// Open state comes only from the handle, not from the node's Flags, so it reflects OpenDevice
    /// and CloseDevice on this object.
    /// </summary>
    public override bool IsOpen
    {
      get
      {
        lock (this.deviceLock)
          return deviceNode.DeviceHandle != IntPtr.Zero;
      }
    }

    /// <summary>
    /// Creates or reuses the interpreter level "FTDI" and binds the Active and DriverVersion
    /// commands to the two Show methods below.
    /// </summary>
    private static void RegisterCommands()
    {
      CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel("FTDI", "FTDI Library Diagnostics");
      level.AddCmd(new Cmd("Active", "Show active devices", ShowActiveDevices));
      level.AddCmd(new Cmd("DriverVersion", "Show driver version", ShowDriverVersion));
    }

    /// <summary>
    /// Prints the driver version using the first listed device that is open, since querying the
    /// version needs an open handle.
    /// </summary>
    private static void ShowDriverVersion()
    {
      lock (FtdiDeviceCommunication.activeDevices)
      {
        // Only consider the open devices...
        FtdiDeviceCommunication ftdiOpenDevice = FtdiDeviceCommunication.activeDevices.Find(
          device => device.IsOpen);

        // Find returns null when no listed device is open, including when the list is empty.
        if (ftdiOpenDevice == null)
        {
          Console.WriteLine("There must be at least one open active device to determine the driver version...");
          return;
        }

        // Checked again because the list lock does not guard handles: another thread holding only
        // deviceLock can close the device after Find returned it.
        if (ftdiOpenDevice.IsOpen)
        {
          string driverVersion;

          FtdiDriver.FT_STATUS result = FtdiDeviceCommunication.GetDriverVersionString(ftdiOpenDevice, out driverVersion);
          if (result == FtdiDriver.FT_STATUS.FT_OK)
            Console.WriteLine("Driver version " + driverVersion);
          else
            Console.WriteLine(string.Format("Failed to get driver version: {0}", result));
        }
        else
          Console.WriteLine("The found open device was no longer open when we came to get the driver version...");
      }
    }

    /// <summary>
    /// Shared by the DriverVersion command and OpenDevice. The Monitor lock is reentrant, so
    /// calling it from OpenDevice, which already holds deviceLock, does not block. Returns
    /// FT_INVALID_HANDLE with a null string when the device is closed.
    /// </summary>
    private static FtdiDriver.FT_STATUS GetDriverVersionString(FtdiDeviceCommunication device, out string driverVersion)
    {
      lock (device.deviceLock)
      {
        driverVersion = null;

        // Check it's still open since we unlocked it.
        if (device.IsOpen)
        {
          uint version = 0;
          FtdiDriver.FT_STATUS result = FtdiDriver.GetDriverVersion(device.deviceNode.DeviceHandle, ref version);
          if (result != FtdiDriver.FT_STATUS.FT_OK)
            return result;

          // Prints the low three bytes as hex fields, highest first, ignoring the top byte:
          // 0x00021204 becomes "2.12.4".
          driverVersion = string.Format("{0:x}.{1:x}.{2:x}", (version >> 16) & 0xff, (version >> 8) & 0xff, version & 0xff);
          return FtdiDriver.FT_STATUS.FT_OK;
        }

        return FtdiDriver.FT_STATUS.FT_INVALID_HANDLE;
      }
    }

    /// <summary>
    /// Lists each registered device with its node's string form and open state. CloseDevice does
    /// not remove a device, so closed ones are listed too. Lock order is the list, then each
    /// device's lock inside IsOpen.
    /// </summary>
    private static void ShowActiveDevices()
    {
      lock (FtdiDeviceCommunication.activeDevices)
      {
        if (FtdiDeviceCommunication.activeDevices.Count == 0)
        {
          Console.WriteLine("There are no active devices.");
          return;
        }

        foreach (FtdiDeviceCommunication ftdiDevice in FtdiDeviceCommunication.activeDevices)
          Console.WriteLine(string.Format("  [{0}] is open {1} ", ftdiDevice.deviceNode, ftdiDevice.IsOpen));
      }
    }

    /// <summary>
    /// Either get the existing ftdi device communication object for this node
    /// or generate a new (managed) object if this is the first time we've
    /// built the device. Just in case the device has been updated we'll
    /// transfer the new node to the managed node.
    /// </summary>
    static public FtdiDeviceCommunication GetInstanceForDeviceNodeAndUpdate(FtdiDriver.FT_DEVICE_LIST_INFO_NODE ftdiNode)
    {
      // The list lock is held while comparing serial numbers and while UpdateDevice takes the
      // device lock, keeping the list-then-device lock order used elsewhere.
      lock (FtdiDeviceCommunication.activeDevices)
      {
        foreach (FtdiDeviceCommunication device in FtdiDeviceCommunication.activeDevices)
          if (device.deviceNode.SerialNumber == ftdiNode.SerialNumber)
          {
            // The managed device has the same serial number as our FTDI node so ensure
            // it's updated and return it.
            device.UpdateDevice(ftdiNode);
            return device;
          }
      }

      // This device has never been seen before, so create it. Creating the device
      // will add it to the managed device list so we never double instantiate
      // the managed device. 
      return new FtdiDeviceCommunication(ftdiNode);
    }

    /// <summary>
    /// Copies Description, Flags, ID, LocId and Type from a fresh enumeration node, tracing each
    /// change. SerialNumber and DeviceHandle are left alone, so an open handle survives a refresh.
    /// </summary>
    private void UpdateDevice(FtdiDriver.FT_DEVICE_LIST_INFO_NODE node)
    {
      lock (this.deviceLock)
      {
        // The entities should both be the same serial number...
        if (this.deviceNode.SerialNumber == node.SerialNumber)
        {
          // OK. Update the description ...
          if (this.deviceNode.Description != node.Description)
          {
            FtdiDeviceCommunication.traceSource.TraceEvent(TraceEventType.Information, 0,
              "UpdateDevice: Update Description for " + this.deviceNode.SerialNumber + " from \"" + this.deviceNode.Description + "\" to \"" + node.Description + "\"");
            this.deviceNode.Description = node.Description;
          }

          // (which for our uses) represents whether the device is open ...
          if (this.deviceNode.Flags != node.Flags)
          {
            FtdiDeviceCommunication.traceSource.TraceEvent(TraceEventType.Information, 0,
              string.Format("UpdateDevice: Update Flags for {0} from {1} to {2}",
              this.deviceNode.SerialNumber, this.deviceNode.Flags, node.Flags));
            this.deviceNode.Flags = node.Flags;
          }

          if (this.deviceNode.ID != node.ID)
          {
            FtdiDeviceCommunication.traceSource.TraceEvent(TraceEventType.Information, 0,
              string.Format("UpdateDevice: Update ID for {0} from {1} to {2}",
              this.deviceNode.SerialNumber, this.deviceNode.ID, node.ID));
            this.deviceNode.ID = node.ID;
          }

          if (this.deviceNode.LocId != node.LocId)
          {
            FtdiDeviceCommunication.traceSource.TraceEvent(TraceEventType.Information, 0,
              string.Format("UpdateDevice: Update LocId for {0} from {1} to {2}",
              this.deviceNode.SerialNumber, this.deviceNode.LocId, node.LocId));
            this.deviceNode.LocId = node.LocId;
          }

          if (this.deviceNode.Type != node.Type)
          {
            FtdiDeviceCommunication.traceSource.TraceEvent(TraceEventType.Information, 0,
              string.Format("UpdateDevice: Update LocId for {0} from {1} to {2}",
              this.deviceNode.SerialNumber, this.deviceNode.Type, node.Type));
            this.deviceNode.Type = node.Type;
          }
        }
        else
        {
          // This shouldn't happen, but in any case we don't want to update it.
          FtdiDeviceCommunication.traceSource.TraceEvent(TraceEventType.Error, 0,
            "UpdateDevice: Attempt to update a device {0} with a different serial number {1}",
            deviceNode.SerialNumber, node.SerialNumber);
        }
      } // End locked section.
    }

    /// <summary>
    /// Opens the device by its serial number and stores the handle straight into the node, which
    /// makes IsOpen true. Returns false and traces a warning if the driver reports an error.
    /// </summary>
    public override bool OpenDevice()
    {
      lock (this.deviceLock)
      {
        FtdiDriver.FT_STATUS ftStatus = FtdiDriver.OpenBySerialNumber(deviceNode.SerialNumber, ref deviceNode.DeviceHandle);
        if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("OpenDevice: Failed to open device {0}: {1}",
            deviceNode.SerialNumber, ftStatus));
          return false;
        }

        string driverVersion = null;
        // Only Windows variants read the driver version here; elsewhere driverVersion stays null
        // and the success trace omits it.
        if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
        {
          ftStatus = GetDriverVersionString(this, out driverVersion);
          if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
          {
            traceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("OpenDevice: Failed to get driver version for device {0}: {1}",
              deviceNode.SerialNumber, ftStatus));
            // Closing on failure leaves the object closed rather than returning false while still
            // holding an opened handle.
            CloseDevice();
            return false;
          }
        }

        traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("OpenDevice: Device {0} opened with handle {1} {2}",
          deviceNode.SerialNumber, deviceNode.DeviceHandle, driverVersion == null ? "" : ("Driver version " + driverVersion)));

        return true;
      } // End locked section        
    }

    /// <summary>
    /// Returns false without calling the driver when no handle is held, so closing twice traces an
    /// error rather than passing a zero handle to Close.
    /// </summary>
    public override bool CloseDevice()
    {
      lock (this.deviceLock)
      {
        if (deviceNode.DeviceHandle == IntPtr.Zero)
        {
          traceSource.TraceEvent(TraceEventType.Error, 0, "CloseDevice: Device " + deviceNode.SerialNumber + " was already closed.");
          return false;
        }
        traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("CloseDevice: Closing device {0} with handle {1}", deviceNode.SerialNumber, deviceNode.DeviceHandle));

        FtdiDriver.FT_STATUS ftStatus = FtdiDriver.Close(deviceNode.DeviceHandle);
        // The handle is cleared whatever Close returned, so after a failed close the object still
        // reports closed and a second CloseDevice hits the early return.
        deviceNode.DeviceHandle = IntPtr.Zero;

        if (ftStatus != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Warning, 0, string.Format("Ftdi Device Error Close: {0} for {1}", ftStatus, deviceNode.SerialNumber));
          return false;
        }

        traceSource.TraceEvent(TraceEventType.Information, 0, "Ftdi device " + deviceNode.SerialNumber + " closed.");

        return true;
      } // End locked section        
    }

    /// <summary>
    /// Accepts only the exact rates listed. Any other value, such as 250000, traces a message and
    /// becomes 115200, so SetBaudRate can report success at a rate other than the one asked for.
    /// </summary>
    private FtdiDriver.FT_BAUD_RATE ConvertBaudRate(uint baudRate)
    {
      FtdiDriver.FT_BAUD_RATE ftBaudRate;
      switch (baudRate)
      {
        case 300:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_300;
          break;
        case 600:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_600;
          break;
        case 1200:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_1200;
          break;
        case 2400:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_2400;
          break;
        case 4800:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_4800;
          break;
        case 9600:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_9600;
          break;
        case 14400:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_14400;
          break;
        case 19200:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_19200;
          break;
        case 38400:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_38400;
          break;
        case 57600:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_57600;
          break;
        case 115200:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200;
          break;
        case 230400:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_230400;
          break;
        case 460800:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_460800;
          break;
        case 921600:
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_921600;
          break;
        default:
          traceSource.TraceEvent(TraceEventType.Information, 0,
            string.Format("Unable to convert {0} to FTDI baud rate. Defaulting to {1}.", baudRate, FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200));
          ftBaudRate = FtdiDriver.FT_BAUD_RATE.FT_BAUD_115200;
          break;
      }
      return ftBaudRate;
    }

    /// <summary>
    /// Returns true only when the driver accepts the converted rate; the handle must have been set
    /// by OpenDevice.
    /// </summary>
    public override bool SetBaudRate(uint baudRate)
    {
      lock (this.deviceLock)
      {
        PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Invalid Ftdi device handle when setting baud rate.");

        // Convert the uint baud rate the user supplied into the FTDI enum.
        FtdiDriver.FT_BAUD_RATE ftBaudRate = ConvertBaudRate(baudRate);
        FtdiDriver.FT_STATUS status = FtdiDriver.SetBaudRate(deviceNode.DeviceHandle, ftBaudRate);
        return (status == FtdiDriver.FT_STATUS.FT_OK);
      }
    }

    /// <summary>
    /// Send a buffer of bytes over the serial port
    /// </summary>
    /// <param name="buffer">array of bytes to send</param>
    /// <param name="numBytes">number of bytes in the array to send</param>
    /// <param name="numBytesSent">number of bytes actually sent</param>
    /// <returns>True if the data was successfully sent, false otherwise</returns>
    public override bool SendBuffer(byte[] buffer, uint numBytes, ref uint numBytesSent)
    {
      lock (this.deviceLock)
      {
        try
        {
          PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Serial port stream is unable to write.");

          // Reset before the call so the count reflects only this write.
          numBytesSent = 0;
          FtdiDriver.FT_STATUS status = FtdiDriver.Write(deviceNode.DeviceHandle, buffer, numBytes, ref numBytesSent);
          // Success depends only on the driver status: a write that reports FT_OK with
          // numBytesSent below numBytes still returns true, so a short write shows up only in
          // numBytesSent.
          if (status == FtdiDriver.FT_STATUS.FT_OK)
            traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("Ftdi device {0} had {1} bytes written",
              deviceNode.SerialNumber, numBytesSent));
          else
            traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("Failed to write bytes {0}", status));
          return (status == FtdiDriver.FT_STATUS.FT_OK);
        }
        catch (Exception ex)
        {
          // Any exception from the try block, such as one from the driver call, is traced and
          // turned into a false return instead of propagating.
          traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("SendBytes to device {0} failed with {1}",
            deviceNode.SerialNumber, ex));
          return false;
        }
      } // End deviceLock locked section.
    }

    /// <summary>
    /// Generate a debug string that contains the number of bytes that are in the
    /// rx and tx buffers.
    /// </summary>
    /// <param name="preamble">The preamble you want to appear at the front of the returned string.</param>
    /// <returns>Return a debug string that details how many characters are in the tx and rx buffers</returns>
    public override string GetDebugString(string preamble)
    {
      lock (this.deviceLock)
      {
        // Otherwise, check the FTDI status
        uint rxBytes = 0;
        uint txBytes = 0;
        // Event flags are requested because GetStatus fills all three outputs; only this method
        // reports them.
        FtdiDriver.FT_EVENT_FLAGS eventStatus = 0;
        FtdiDriver.FT_STATUS status = FtdiDriver.GetStatus(deviceNode.DeviceHandle, ref rxBytes, ref txBytes, ref eventStatus);
        if (status != FtdiDriver.FT_STATUS.FT_OK)
          return string.Format("{0}FTDI driver unable to GetStatus. Error code {1}", preamble, status);

        return string.Format("{0}Ftdi device {1} has rx:{2}, tx:{3}, status {4}", preamble, deviceNode.SerialNumber, rxBytes, txBytes, eventStatus);
      }
    }

    /// <summary>
    /// Reads the receive-queue count from GetStatus, discarding the tx count and event flags. On
    /// failure it sets numRxBytes to 0 and returns false. ReadByteArray polls through this method.
    /// </summary>
    public override bool GetNumRxBytes(out uint numRxBytes)
    {
      lock (this.deviceLock)
      {
        // Otherwise, check the FTDI status
        uint rxBytes = 0;
        uint txBytes = 0;
        FtdiDriver.FT_EVENT_FLAGS eventStatus = 0;
        FtdiDriver.FT_STATUS status = FtdiDriver.GetStatus(deviceNode.DeviceHandle, ref rxBytes, ref txBytes, ref eventStatus);
        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          numRxBytes = 0;
          traceSource.TraceEvent(TraceEventType.Warning, 0,
            string.Format("Ftdi device {0} unable to determine the number of rx bytes : {1}", deviceNode.SerialNumber, status));
          return false;
        }

        numRxBytes = rxBytes;
        return true;
      } // End deviceLock locked section.
    }

    /// <summary>
    /// Mirror of GetNumRxBytes that keeps only the transmit-queue count from the same GetStatus
    /// call.
    /// </summary>
    public override bool GetNumTxBytes(out uint numTxBytes)
    {
      lock (this.deviceLock)
      {
        // Otherwise, check the FTDI status
        uint rxBytes = 0;
        uint txBytes = 0;
        FtdiDriver.FT_EVENT_FLAGS eventStatus = 0;
        FtdiDriver.FT_STATUS status = FtdiDriver.GetStatus(deviceNode.DeviceHandle, ref rxBytes, ref txBytes, ref eventStatus);
        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          numTxBytes = 0;
          traceSource.TraceEvent(TraceEventType.Warning, 0,
            string.Format("Ftdi device {0} unable to determine the number of tx bytes : {1}", deviceNode.SerialNumber, status));
          return false;
        }

        numTxBytes = txBytes;
        return true;
      } // End deviceLock locked section.
    }

    /// <summary>
    /// Purges both queues like Purge, but has no handle assert and no return value. Failure is only
    /// a warning trace, and success an Information trace.
    /// </summary>
    public override void ClearIOQueue()
    {
      lock (this.deviceLock)
      {
        FtdiDriver.FT_STATUS status = FtdiDriver.Purge(deviceNode.DeviceHandle,
            FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_RX | FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_TX);

        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Warning, 0,
            string.Format("Ftdi device {0} had error {1} when purging", deviceNode.SerialNumber, status));
          return;
        }

        traceSource.TraceEvent(TraceEventType.Information, 0, "Ftdi device " + deviceNode.SerialNumber + " was purged");
      }
    }

    /// <summary>
    /// Waits for the requested count to be queued, then reads exactly that many bytes into a
    /// private buffer and copies them into readBuffer. Returns false on timeout, driver error or
    /// any exception during the read and copy.
    /// </summary>
    public override bool ReadByteArray(byte[] readBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
      // Allow maximum of 1 second
      int iTest;
      const int numTests = 10;
      const int waitTimeMs = 100;

      uint numBytesAvailable=0;
      // Polls up to 10 times, sleeping 100 ms between tries, and leaves early when enough bytes
      // are queued or the status query fails. For 8 bytes with queue counts 3, 5, 8 it exits at
      // iTest 2 after two sleeps.
      for (iTest = 0; iTest < numTests; iTest++)
      {
        if (!GetNumRxBytes(out numBytesAvailable) || numBytesAvailable >= numBytesToRead)
          break;

        Thread.Sleep(waitTimeMs);
      }

      // A failed query leaves numBytesAvailable at 0, so it lands here too unless zero bytes were
      // requested. iTest in the trace is 10 after a full timeout.
      if (numBytesAvailable < numBytesToRead)
      {
        traceSource.TraceEvent(TraceEventType.Information, 0,
          string.Format("Device {0}: Failed waiting for data after {1} attempt(s)", Identifier, iTest));
        return false;
      }

      // Sized to the request. readBuffer must hold at least numBytesToRead bytes, otherwise
      // Array.Copy throws and the catch returns false.
      byte[] localBuffer = new byte[numBytesToRead];

      try
      {
        FtdiDriver.FT_STATUS status;
        // The lock covers only the driver read; the wait loop above takes it once per
        // GetNumRxBytes call and releases it before each sleep.
        lock (this.deviceLock)
        {
          numBytesRead = 0;
          status = FtdiDriver.Read(deviceNode.DeviceHandle, localBuffer, numBytesToRead, ref numBytesRead);
        }

        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Information, 0,
            string.Format("Device {0}: ReadByteArray failed with {1}", Identifier, status));
          return false;
        }

        // Numbytes read is the number actually read by the inmplementation.
        if (numBytesRead != numBytesToRead)
          traceSource.TraceEvent(TraceEventType.Warning, 0,
            string.Format("Device {0}: Didn't read required number of bytes. Read {1}, requested {2}",
            Identifier, numBytesRead, numBytesToRead));

        // A short read is only a warning: the method still returns true and copies the full
        // requested length, so bytes past numBytesRead are whatever the local buffer holds there,
        // which starts as zeros.
        Array.Copy(localBuffer, 0, readBuffer, 0, numBytesToRead);
        return true;
      }
      catch (Exception ex)
      {
        traceSource.TraceEvent(TraceEventType.Information, 0,
          string.Format("Device {0}: ReadByteArray to device failed with {1}", Identifier, ex));
        return false;
      }
    }

    /// <summary>
    /// Translates parity, stop bits and word length into the driver's structure. 1.5 stop bits and
    /// 5- or 6-bit words throw NotSupportedException, and unknown enum values throw
    /// ArgumentOutOfRangeException; all of these propagate out of SetDataCharacteristics.
    /// </summary>
    private FtdiDriver.DeviceDataCharacteristics ConvertLineControl(LineControl lineControl)
    {
      FtdiDriver.DeviceDataCharacteristics ddc = new FtdiDriver.DeviceDataCharacteristics();

      switch (lineControl.Parity)
      {
        case Parity.None:
          ddc.Parity = FtdiDriver.FT_PARITY.FT_PARITY_NONE;
          break;
        case Parity.Odd:
          ddc.Parity = FtdiDriver.FT_PARITY.FT_PARITY_ODD;
          break;
        case Parity.Even:
          ddc.Parity = FtdiDriver.FT_PARITY.FT_PARITY_EVEN;
          break;
        case Parity.Mark:
          ddc.Parity = FtdiDriver.FT_PARITY.FT_PARITY_MARK;
          break;
        case Parity.Space:
          ddc.Parity = FtdiDriver.FT_PARITY.FT_PARITY_SPACE;
          break;
        default:
          throw new ArgumentOutOfRangeException("Parity");
      }

      switch (lineControl.StopBits)
      {
        case StopBits.One:
          ddc.StopBits = FtdiDriver.FT_STOP_BITS.FT_STOP_BITS_1;
          break;
        case StopBits.OneHalf:
          throw new NotSupportedException("Ftdi Device doesn't support one half stop bits");
        case StopBits.Two:
          ddc.StopBits = FtdiDriver.FT_STOP_BITS.FT_STOP_BITS_2;
          break;
        default:
          throw new ArgumentOutOfRangeException("deviceLineControl");
      }

      switch (lineControl.WordLength)
      {
        case WordLength.Five:
          throw new NotSupportedException("Ftdi Device doesn't support word length of five");
        case WordLength.Six:
          throw new NotSupportedException("Ftdi Device doesn't support word length of six");
        case WordLength.Seven:
          ddc.WordLength = FtdiDriver.FT_DATA_BITS.FT_BITS_7;
          break;
        case WordLength.Eight:
          ddc.WordLength = FtdiDriver.FT_DATA_BITS.FT_BITS_8;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      return ddc;
    }

    /// <summary>
    /// Applies a LineControl after converting it. Conversion exceptions are not caught here, so an
    /// unsupported setting throws instead of returning false.
    /// </summary>
    public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics)
    {
      lock (this.deviceLock)
      {
        PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Invalid Ftdi device handle when setting flow control.");

        FtdiDriver.DeviceDataCharacteristics ddc = ConvertLineControl(defaultDeviceDataCharacteristics);

        FtdiDriver.FT_STATUS status = FtdiDriver.SetDataCharacteristics(deviceNode.DeviceHandle, ddc);

        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to set flow control with {0}.", status));
        }

        return (status == FtdiDriver.FT_STATUS.FT_OK);
      }
    }

    /// <summary>
    /// Copies the XOn and XOff characters whatever the flow-control type and maps the type to the
    /// driver enum. The lock is reentrant when reached from SetFlowControl, which already holds it.
    /// </summary>
    private FtdiDriver.DeviceFlowControl ConvertFlowControl(FlowControl flowControl)
    {
      lock (this.deviceLock)
      {
        FtdiDriver.DeviceFlowControl dfc = new FtdiDriver.DeviceFlowControl { Xon = flowControl.XOn, Xoff = flowControl.XOff };

        switch (flowControl.FlowControlType)
        {
          case FlowControlType.None:
            dfc.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_NONE;
            break;
          case FlowControlType.RtsCts:
            dfc.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS;
            break;
          case FlowControlType.DtrDsr:
            dfc.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_DTR_DSR;
            break;
          case FlowControlType.XonXoff:
            dfc.FlowControl = FtdiDriver.FT_FLOW_CONTROL.FT_FLOW_XON_XOFF;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        return dfc;
      }
    }

    /// <summary>
    /// Sets flow control
    /// </summary>
    /// <returns>True for success</returns>
    public override bool SetFlowControl(FlowControl defaultDeviceFlowControl)
    {
      lock (this.deviceLock)
      {
        PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Invalid Ftdi device handle when setting flow control.");

        FtdiDriver.DeviceFlowControl dfc = ConvertFlowControl(defaultDeviceFlowControl);

        FtdiDriver.FT_STATUS status = FtdiDriver.SetFlowControl(deviceNode.DeviceHandle, dfc);

        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to set flow control with {0}.", status));
        }

        return (status == FtdiDriver.FT_STATUS.FT_OK);
      }
    }

    /// <summary>
    /// Sets read and write timout periods
    /// </summary>
    /// <param name="defaultReadTimeoutMs">Read timeout period in milliseconds</param>
    /// <param name="defaultWriteTimeoutMs">Write timeout period in milliseconds</param>
    /// <returns>True for success</returns>
    public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs)
    {
      lock (this.deviceLock)
      {
        PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Invalid Ftdi device handle when setting timeouts.");

        FtdiDriver.FT_STATUS status = FtdiDriver.SetTimeouts(deviceNode.DeviceHandle, defaultReadTimeoutMs, defaultWriteTimeoutMs);

        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to set timeouts with {0}.", status));
        }

        return (status == FtdiDriver.FT_STATUS.FT_OK);
      }
    }

    /// <summary>
    /// Sets latency timer
    /// </summary>
    /// <param name="defaultLatencyMs">Timer value in milliseconds</param>
    /// <remarks>Timer value between 0 and 255 millisecond allowed. 16ms seems to be industry standard. If tuned must be set this on driver close event, as it is not retained</remarks>
    /// <returns>True for success</returns>
    public override bool SetLatencyTimer(byte defaultLatencyMs)
    {
      lock (this.deviceLock)
      {
        PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Invalid Ftdi device handle when setting latency timer.");

        FtdiDriver.FT_STATUS status = FtdiDriver.SetLatencyTimer(deviceNode.DeviceHandle, defaultLatencyMs);

        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to set latency timer. {0}.", status));
        }

        return (status == FtdiDriver.FT_STATUS.FT_OK);
      }
    }

    /// <summary>
    /// Asks the driver to signal receivedDataEvent on FT_EVENT_RXCHAR, that is, when received
    /// characters arrive.
    /// </summary>
    public override bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent)
    {
      lock (this.deviceLock)
      {
        PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Invalid Ftdi device handle when setting latency timer.");

        FtdiDriver.FT_STATUS status;

        // Workaround for Mac OSX where SetEventNotification causes the driver to crash.
        if (ProcessUtil.SoftwarePlatform.IsMacOS())
        {
          // On macOS nothing is registered, yet FT_OK is used, so the method returns true while
          // this call never arms the event; code on macOS cannot count on it being set.
          traceSource.TraceEvent(TraceEventType.Warning, 0,
            "RegisterReceivedEvent is currently unsupported in OSX.");
          status = FtdiDriver.FT_STATUS.FT_OK;
        }
        else
        {
          status = FtdiDriver.SetEventNotification(deviceNode.DeviceHandle, FtdiDriver.FT_EVENT_FLAGS.FT_EVENT_RXCHAR, receivedDataEvent);

          if (status != FtdiDriver.FT_STATUS.FT_OK)
          {
            traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to set received event with {0}.", status));
          }
        }

        return (status == FtdiDriver.FT_STATUS.FT_OK);
      }
    }

    /// <summary>
    /// Same purge of receive and transmit queues as ClearIOQueue, but it asserts an open handle and
    /// returns whether the driver succeeded.
    /// </summary>
    public override bool Purge()
    {
      lock (this.deviceLock)
      {
        PriroraAssert.Assert(deviceNode.DeviceHandle != IntPtr.Zero, "Invalid Ftdi device handle when setting latency timer.");

        FtdiDriver.FT_STATUS status = FtdiDriver.Purge(deviceNode.DeviceHandle, FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_RX | FtdiDriver.FT_PURGE_FLAGS.FT_PURGE_TX);

        if (status != FtdiDriver.FT_STATUS.FT_OK)
        {
          traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Failed to purge device with {0}.", status));
        }

        return (status == FtdiDriver.FT_STATUS.FT_OK);
      }
    }
  }
}
