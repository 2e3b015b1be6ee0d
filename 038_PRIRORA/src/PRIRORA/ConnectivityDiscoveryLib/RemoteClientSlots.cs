using PRIRORA.NetworkDatabaseLib;
using PRIRORA.ProjectLib;
using PRIRORA.NetworkAuthentication;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    using Project = PRIRORA.ProjectLib.Project;

    /// <summary>
    /// There isn't really any association with connectivity, but this
    /// class gets passed the same way as the app mode data from the
    /// <see cref="AppModeServer"/>, hence it lives here.
    /// 
    /// This is the CN v4 version, however, including the meter bridge IP address
    /// which is not actually important in the v3 implementation.
    /// </summary>
    public class RemoteClientSlotDataEventArgs : EventArgs
    {
        public RemoteClientSlots.Info Data { get; set; }
    }


    /// <summary>
    /// This class keeps track of which clients/subscribers/remote surfaces
    /// are treated as being the same e.g. the Subscriber on ATSCC 123 using
    /// ATSCC 456 as a server would be assigned to subscriber (remote) slot X.
    /// 
    /// The cope of this class is to control the assignment/reassignment of 
    /// the IP addresses to slot numbers.
    /// 
    /// The slot numbers are then used by eg <see cref="GenericFunctionLib.GenericCommand"/> objects
    /// the same as <see cref="NetworkNodeType.Server"/> or
    /// <see cref="NetworkNodeType.Client"/>, falling back on
    /// <see cref="ServerOrClientName"/>
    /// </summary>
    public class RemoteClientSlots
    {
        /// <summary>
        /// Index 0 is never used, so slots are numbered from 1 to MaximumClientSlots. That is why
        /// the array has maxSlots+1 entries.
        /// </summary>
        private readonly string[] clientSlotAssignments;

        private readonly object accessLock = new object();

        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("RemoteClientSlots", SourceLevels.Warning);

        /// <summary>
        /// Event fired when a client IP address is added.
        /// </summary>
        public event EventHandler<RemoteClientSlotDataEventArgs>
            ClientSlotAssignmentAdded;

        /// <summary>
        /// Event fired when a client IP address is removed.
        /// </summary>
        public event EventHandler<RemoteClientSlotDataEventArgs>
            ClientSlotAssignmentRemoved;

        /// <summary>
        /// Maximum number of slots available.
        /// </summary>
        private int MaximumClientSlots { get; }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="maxSlots">Maximum number of slots to make available.</param>
        public RemoteClientSlots(int maxSlots)
        {
            MaximumClientSlots = maxSlots;
            // For example, maxSlots 4 gives a five-element array whose usable slots are 1 to 4.
            clientSlotAssignments = new string[maxSlots+1];
        }

        /// <summary>
        /// Interface to get the next available slot from device repository
        /// </summary>
        /// <param name="clientIpAddress">Client IP address.</param>
        /// <returns>Slot assigned to the IP.</returns>
        public int? GetSlotForClientIpAddress(string clientIpAddress)
        {
            lock (accessLock)
            {
                // IndexOf returns -1 when the address is absent, and the slot > 0 test turns that
                // into null. A match in the unused slot 0 would also give null.
                int slot = Array.IndexOf(clientSlotAssignments, clientIpAddress);
                return slot > 0 ? slot : (int?) null;
            }
        }

        public List<int> GetFreeSlots()
        {
            int projectMaxSlots = Singleton<Project>.Instance.Server.MaxRemoteClientSlots();
            // The project limit can reduce the slots offered but never raise them above the array
            // size. A project limit of zero or less gives an empty list.
            int max = Math.Min(projectMaxSlots, MaximumClientSlots);
            List<int> freeSlots = new List<int>();

            lock (accessLock)
            {
                for (int index = 1; index <= max; ++index)
                {
                    if (String.IsNullOrWhiteSpace(clientSlotAssignments[index]))
                    {
                        freeSlots.Add(index);
                    }
                }
            }

            return freeSlots;

        }


        /// <summary>
        /// Interface to get the IP for a client with a specific index, eg when
        /// preparing grouped messages.
        /// </summary>
        /// <param name="slot">Slot to look up.</param>
        /// <returns>IP address.</returns>
        public string GetIpAddressforSlot(int slot)
        {
            string ip = null;
            lock (accessLock)
            {
                // Out-of-range slots, including 0 and negative values, return null rather than
                // throwing.
                if (IsValidSlotNumber(slot))
                {
                    ip = clientSlotAssignments[slot];
                }
            }

            return ip;
        }

        /// <summary>
        /// Called when clients come and go to update which we should
        /// currently know about.
        /// </summary>
        /// <param name="subs">The clients or local remote subscribers working to us at the moment.</param>
        public void UpdateClientSlotData(
            IEnumerable<AuthenticatingSubscriberInformation> subs)
        {
            lock (accessLock)
            {
                // Errors for each subscriber are caught one at a time, so one bad entry does not
                // stop the rest from being processed.
                foreach (AuthenticatingSubscriberInformation sub in subs)
                {
                    try
                    {
                        // A blank address is thrown and then caught below, which amounts to
                        // logging and skipping that subscriber.
                        if (String.IsNullOrWhiteSpace(sub.IpAddress))
                        {
                            throw new NullReferenceException("NULL IP address");
                        }

                        Tracer.TraceEvent(TraceEventType.Information, 0,
                            "UpdateClientSlotData: Processing client {0}", sub.IpAddress);

                        // A subscriber with no valid index loses any slot it held, so moving a
                        // client out of range frees its slot.
                        if (sub.ConnectionIndex != null && IsValidSlotNumber(sub.ConnectionIndex.Value))
                        {
                            TryAssignSlotToIpAddress(sub.ConnectionIndex.Value, sub.IpAddress);
                        }
                        else
                        {
                            TryDeassignIpAddress(sub.IpAddress);
                        }
                    }
                    catch (Exception e)
                    {
                        Tracer.TraceEvent(TraceEventType.Error, 0,
                            "UpdateClientSlotData threw {0}", e);
                    }
                }

                // Look for things no longer there and deassign those too
                List<string> deadIps = (from ip in GetSavedIpAddresses()
                    where !subs.Any(sub => ip.Equals(sub.IpAddress))
                    select ip).ToList();

                foreach (string deadIp in deadIps)
                {
                    Tracer.TraceEvent(TraceEventType.Information, 0,
                        "UpdateClientSlotData: Removing dead client IP address {0}", deadIp);
                    TryDeassignIpAddress(deadIp);
                }
            }

        }


        internal void DeployAddin()
        {
            lock (accessLock)
            {
                for (int index = 1; index <= MaximumClientSlots; ++index)
                {
                    Console.WriteLine("Slot {0} => {1}", index, String.IsNullOrWhiteSpace(clientSlotAssignments[index]) ? "Not assigned" : clientSlotAssignments[index]);
                }
            }   
                
        }

        // Build a list of the IP addresses we've saved away.

        private List<string> GetSavedIpAddresses()
        {
            List<string> savedIps = new List<string>();

            for (int index = 1; index <= MaximumClientSlots; ++index)
            {
                if (!String.IsNullOrWhiteSpace(clientSlotAssignments[index]))
                {
                    savedIps.Add(clientSlotAssignments[index]);
                }
            }

            return savedIps;
        }

        /// <summary>
        /// Strictly an inner function with no error checking - this should only
        /// be called if the call-ee has already done the work of establishing
        /// whether the IP address/index are safe to use.
        /// </summary>
        /// <param name="slot">The slot/index to assign the IP address to.</param>
        /// <param name="ipAddress">The IP address to assign to the index.</param>
        private void TryAssignSlotToIpAddress(int slot, string ipAddress)
        {
            // An address that already holds a slot keeps it; a request for a different slot is
            // ignored, not moved.
            if (clientSlotAssignments.Contains(ipAddress))
            {
                Tracer.TraceEvent(TraceEventType.Verbose, 0,
                    $"TryAssignSlotToIpAddress Cannot assign IP address {ipAddress} to new index {slot}");
                return;
            }

            // The first claimant keeps a slot, so two clients asking for the same index leave the
            // second one unassigned.
            if (!String.IsNullOrWhiteSpace(clientSlotAssignments[slot]))
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    $"TryAssignSlotToIpAddress Cannot reassign slot {slot}, already assigned to {clientSlotAssignments[slot]}");
                return;
            }


            clientSlotAssignments[slot] = ipAddress;

            Tracer.TraceEvent(TraceEventType.Information, 0,
                $"TryAssignSlotToIpAddress: Assigning slot {slot} to {ipAddress}");
            
            

            // The meter bridge lookup and the Added event both run while the caller still holds
            // accessLock.
            Info slotData = new Info(ipAddress, slot)
            {
                MeterBridgeIpAddress = FindMeterBridgeforSubscriber(ipAddress)
            };

            ClientSlotAssignmentAdded?.Invoke(this,
                new RemoteClientSlotDataEventArgs
                {
                    Data = slotData
                });


        }


        private void TryDeassignIpAddress(string ipAddress)
        {
            // Each address is expected to appear at most once, which the Contains check in
            // TryAssignSlotToIpAddress enforces, so clearing the first match frees it fully.
            int slot = Array.IndexOf(clientSlotAssignments, ipAddress);
            if (slot > 0)
            {
                Tracer.TraceEvent(TraceEventType.Information, 0,
                    $"TryDeassignIpAddress De-assigning slot {slot} from {ipAddress}");
                clientSlotAssignments[slot] = null;

                // The removed event carries the freed slot number together with a fresh meter
                // bridge lookup for the address.
                Info slotData = new Info(ipAddress, slot)
                {
                    MeterBridgeIpAddress = FindMeterBridgeforSubscriber(ipAddress)
                };

                ClientSlotAssignmentRemoved?.Invoke(this,
                    new RemoteClientSlotDataEventArgs
                    {
                        Data = slotData
                    });

            }
        }

        // Might not find anything, obviously!

        private string FindMeterBridgeforSubscriber(string ipAddress)
        {
            string meterBridgeIp = null;
            string networkGroup = NetworkDatabase.Instance.GetNetworkGroup(ipAddress);

            // With no known network group there is nothing to search, and the result is null.
            if (networkGroup != null)
            {
                // There should be only one, but in networks with mixed ATSCC
                // and CN levels, this might detect everything in there matching...
                List<string> mbips =
                    NetworkDatabase.Instance.FindMachinesProvidingComponentInGivenNetworkGroup(
                        NetworkComponentType.ConsoleMeterBridge, networkGroup).ToList();

                if (mbips.Any())
                {
                    Tracer.TraceEvent(TraceEventType.Information, 0,
                        "FindMeterBridgeForSubscriber: Subscriber has Meter Bridge " + mbips.First());
                    // Only take the first, but warn if there were more.
                    meterBridgeIp = mbips.First();

                    if (mbips.Count > 1)
                    {
                        Tracer.TraceEvent(TraceEventType.Warning, 0,
                        "FindMeterBridgeForSubscriber: Subscriber " + ipAddress + " has" +
                        $" {mbips.Count} Meter Bridges - expected only one!");

                    }

                }
            }

            return meterBridgeIp;
        }


        /// <summary>
        /// Whether the proposed connection index is sensible.
        /// </summary>
        /// <param name="connectionIndex">The proposed slot number.</param>
        /// <returns>Whether it would be OK to assign this slot to an IP address.</returns>
        private bool IsValidSlotNumber(int connectionIndex)
        {
            // For example, with 4 slots, indexes 1 to 4 are valid and 0 and 5 are not.
            return connectionIndex > 0 && connectionIndex <= MaximumClientSlots;
        }

        /// <summary>
        /// Equality and hashing use only IpAddress and Slot; MeterBridgeIpAddress is ignored.
        /// GetHashCode throws if IpAddress is null.
        /// </summary>
        public struct Info
        {
            public readonly string IpAddress;
            public readonly int Slot;
            public string MeterBridgeIpAddress { get; set; }

            public Info(string ipAddres, int slot)
            {
                IpAddress = ipAddres;
                Slot = slot;
                MeterBridgeIpAddress = null;
            }

            public override bool Equals(Object obj)
            {
                if (obj is Info)
                {
                    Info o = (Info)obj;
                    return Equals(Slot, o.Slot) && Equals(IpAddress, o.IpAddress);
                }
                return false;
            }

            public override int GetHashCode()
            {
                return IpAddress.GetHashCode() ^ Slot.GetHashCode();
            }

            public static Boolean operator ==(Info x, Info y)
            {
                return Equals(x.IpAddress, y.IpAddress) && Equals(x.Slot, y.Slot);
            }

            public static Boolean operator !=(Info x, Info y)
            {
                return !Equals(x.IpAddress, y.IpAddress) || !Equals(x.Slot, y.Slot);
            }

        }

    }
}
