/*
 * Keeps a process-wide singleton registry of ConMonDevice objects. Devices are grouped by DeviceId
 * into sets, and devices with a null id are kept in a separate set. One reader-writer lock guards
 * both collections, and readers get array copies. Registering a device subscribes to its
 * DeviceIdChanged event. When that event fires, the handler deregisters the device and registers
 * it again, which moves it to the set for its new id. Deregistration finds a device by where it is
 * filed rather than by its current id, because the id may already have changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DanteFacade;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using DanteFacade.ConMon;

namespace PRIRORA.DanteDotNet.ConMon
{
  public sealed class DeviceRegistry
  {
    private static SeverityTraceSource traceSource = new SeverityTraceSource("DeviceRegistry");
    private static readonly Lazy<DeviceRegistry> instance = new Lazy<DeviceRegistry>(() => new DeviceRegistry());

    private readonly ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
    /// <summary>
    /// Every set stored here has at least one device: empty sets are removed, and a new set gets
    /// its device straight away.
    /// </summary>
    private readonly Dictionary<DeviceId, HashSet<ConMonDevice>> devices = new Dictionary<DeviceId, HashSet<ConMonDevice>>();
    /// <summary>
    /// Devices whose DeviceId was null when they were registered.
    /// </summary>
    private readonly HashSet<ConMonDevice> unresolvedDevices = new HashSet<ConMonDevice>();

    private DeviceRegistry()
    {
    }


    public static DeviceRegistry Instance
    {
      get { return instance.Value; }
    }


    /// <summary>
    /// Builds a new array from every id set plus the unresolved set, all under one read lock.
    /// </summary>
    public ConMonDevice[] AllDevices
    {
      get
      {
        using (rwLock.Read())
        {
          ConMonDevice[] devices = Enumerables.Flatten(new IEnumerable<ConMonDevice>[]
            {
              this.devices
                .Values
                .SelectMany(h => h),
              unresolvedDevices
            })
            .ToArray();
          return devices;
        }
      }
    }


    /// <summary>
    /// Returns null when no set exists for the id; otherwise returns a copy of the set.
    /// </summary>
    public ConMonDevice[] GetDevices(DeviceId deviceId)
    {
      using (rwLock.Read())
      {
        HashSet<ConMonDevice> set = devices.TryGetValueOrDefault(deviceId);
        return set?.ToArray();
      }
    }


    /// <summary>
    /// A duplicate registration returns false and does not add the event handler a second time. A
    /// null id files the device as unresolved; any other id files it in that id's set, creating the
    /// set if needed.
    /// </summary>
    public bool RegisterDevice(ConMonDevice device)
    {
      PriroraAssert.Assert(device != null);

      using (rwLock.Write())
      {
        DeviceId deviceId = device.DeviceId;
        if (deviceId == null)  // no device id
        {
          if (unresolvedDevices.Contains(device))
          {
            traceSource.TraceEvent(TraceEventType.Error,
              0, "Offline ConMon device has already been registered");
            return false;
          }
          unresolvedDevices.Add(device);
        }
        else // has a device id
        {
          if (devices.TryGetValue(deviceId, out var set))
          {
            if (set.Contains(device))
            {
              traceSource.TraceEvent(TraceEventType.Error,
                0, "Online ConMon device has already been registered");
              return false;
            }
          }
          else
          {
            devices[deviceId] = set = new HashSet<ConMonDevice>();
          }

          set.Add(device);
        }
        // Subscribed only on a successful registration, which pairs with each unsubscribe in the
        // deregister methods.
        device.DeviceIdChanged += OnDeviceIdChanged;
        return true;
      }
    }


    /// <summary>
    /// Drops the whole set for the id and unsubscribes each of its devices. Unresolved devices are
    /// untouched. Returns false if no set exists.
    /// </summary>
    public bool DeregisterAllOnlineDevicesWithId(DeviceId deviceId)
    {
      PriroraAssert.Assert(deviceId != null);
      using (rwLock.Write())
      {
        HashSet<ConMonDevice> set = devices.TryGetValueOrDefault(deviceId);
        if (set == null)
        {
          return false;
        }

        foreach (ConMonDevice device in set)
        {
          device.DeviceIdChanged -= OnDeviceIdChanged;
        }
        if (!devices.Remove(deviceId))
        {
          PriroraAssert.Fail("Unable to remove devices from collection.");
        }
        return true;
      }
    }


    public bool DeregisterDevice(ConMonDevice device)
    {
      PriroraAssert.Assert(device != null);

      // Read before the lock; if the device has already taken a new id, the key it was filed under
      // is looked up below. OnDeviceIdChanged relies on the registry still holding the old key.
      DeviceId deviceId = device.DeviceId;
      using (rwLock.Write())
      {
        // Unresolved devices are checked first, and a match needs no id lookup.
        if (unresolvedDevices.Remove(device))
        {
          device.DeviceIdChanged -= OnDeviceIdChanged;
          return true;
        }

        // The current id may already be the new one; use the key the device is actually filed under.
        DeviceId filedId = devices.FirstOrDefault(p => p.Value.Contains(device)).Key;
        if (filedId != null)
        {
          deviceId = filedId;
        }
        if (deviceId == null)
        {
          return false;
        }
        HashSet<ConMonDevice> set = devices.TryGetValueOrDefault(deviceId);
        if (set == null)
        {
          return false;
        }

        device.DeviceIdChanged -= OnDeviceIdChanged;
        set.Remove(device);
        // Removes the set once it is empty, which keeps the invariant that no stored set is empty.
        if (set.Count == 0)
        {
          devices.Remove(deviceId);
        }
        return true;
      }
    }


    /// <summary>
    /// Re-registers only if deregistration found the device. The two calls take the write lock one
    /// after the other, not nested, so between them the device briefly appears in no collection.
    /// </summary>
    private void OnDeviceIdChanged(object sender, EventArgs e)
    {
      ConMonDevice device = (ConMonDevice)sender;
      if (DeregisterDevice(device))
      {
        RegisterDevice(device);
      }
    }

  }
}
