/*
 * Keeps a registry of slot tags held by client applications. Each tag is built from a Local/Remote
 * prefix, the app type and the slot index, and maps to the machine and process holding it. Adding
 * checks the slot against the server's local or remote limit and refuses a tag held by another
 * client, except that a new process on the same machine takes it over. A successful add raises
 * TagAdded, while removal, by exact owner or by machine address, raises TagRemoved. Every
 * dictionary access is made under a lock on it, and events are raised while that lock is held.
 * Lookups by client details match on app type and machine address.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.ProjectLib;
using System.ServiceModel;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkDatabaseLib;


namespace Project
{
    class TagAssignmentManager
    {
        /// <summary>
        /// Both events run inside the lock on tags, so a handler that blocks holds up every other
        /// tag operation.
        /// </summary>
        public EventHandler<ProcessHelperPaneEditor> TagAdded;
        public EventHandler<ProcessHelperPaneEditor> TagRemoved;
        /// <summary>
        /// Entries whose address equals this value are treated as the server's own machine by
        /// RemakeLocalMachineIpAddressTags.
        /// </summary>
        private string currentServerIpAddress;
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("TagAssignments",SourceLevels.Warning);
        /// <summary>
        /// Keyed by tag string in sorted order, so FirstOrDefault lookups and DumpTags walk tags in
        /// that order.
        /// </summary>
        private readonly SortedDictionary<string, TagAssignmentData> tags = new SortedDictionary<string, TagAssignmentData>();

        public TagAssignmentManager(string serverIpAddress)
        {
            CurrentServerIpAddress = serverIpAddress;
        }

        public string CurrentServerIpAddress
        {
            get { return currentServerIpAddress; }
            private set { currentServerIpAddress = value; }
        }
        public bool AddTag(TagAssignmentData tagData, bool isRemote)
        {
            int maxSlotIndex = isRemote ? Server.MaxRemoteClientIndex : Server.MaxLocalClientIndex;
            // Valid slots run from 1 to the limit for the client kind, e.g. with a local limit of
            // 4, slots 1–4 pass and 0 or 5 are rejected.
            if (tagData.SlotIndex > maxSlotIndex || tagData.SlotIndex == 0)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "AddTag: The slot index {0} is invalid", new object[]{tagData.SlotIndex});
                return false;
            }
            string tag = CreateTagString(tagData);
            lock (tags)
            {
                if (tags.ContainsKey(tag))
                {
                    TagAssignmentData existing = tags[tag];
                    // Only the same machine with a different process id may take over a held tag;
                    // the same process again, or any other machine, is refused and the stored
                    // entry is kept.
                    if (existing.MachineIpAddr == tagData.MachineIpAddr && existing.AppProcessId != tagData.AppProcessId)
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0, string.Format("AddTag: Replacing tag data {0} for client at {1} whose Process ID has changed from {2} to {3}", tagData, tagData.MachineIpAddr, existing.AppProcessId, tagData.AppProcessId));
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, string.Format("AddTag: {0} client Tag {1} is already assigned to {2}:{3}", isRemote ? "remote" : "local", tag, existing.MachineIpAddr, existing.AppProcessId));
                        return false;
                    }
                }
                // Plain insert for a new tag, overwrite in the takeover case; TagAdded is raised
                // either way, with no TagRemoved for the replaced entry.
                tags[tag] = tagData;
                RaiseTagEvent(TagAdded, tag, tagData);
                return true;
            }
        }
        public bool RemoveTag(TagAssignmentData tagData)
        {
            string tag = CreateTagString(tagData);
            lock (tags)
            {
                if (tags.ContainsKey(tag))
                {
                    TagAssignmentData existing = tags[tag];
                    // Only the holder may remove a tag: both process id and machine address must
                    // match the stored entry.
                    if (existing.AppProcessId == tagData.AppProcessId && existing.MachineIpAddr == tagData.MachineIpAddr)
                    {
                        return RemoveTagByKey(tag);
                    }
                    trace.TraceEvent(TraceEventType.Error, 0, string.Format("RemoveTag: failed to remove client Tag {0}: found tag data {1}:{2} ", tag, existing.MachineIpAddr, existing.AppProcessId) + string.Format("does not match incoming data {0}:{1}", tagData.MachineIpAddr, tagData.AppProcessId));
                }
                return false;
            }
        }
        public bool RemoveTagsForMachine(string machineIpAddress)
        {
            if (string.IsNullOrWhiteSpace(machineIpAddress))
            {
                return false;
            }
            lock (tags)
            {
                // ToArray takes the matches before removal, since removing from the dictionary
                // while enumerating it would throw.
                var matching = tags.Where(entry => entry.Value.MachineIpAddr.Equals(machineIpAddress)).ToArray();
                foreach (var entry in matching)
                {
                    RemoveTagByKey(entry.Key);
                }
                // True when at least one tag was removed.
                return matching.Length != 0;
            }
        }
        public string GetTagForClient(ProxyClientDetails details)
        {
            lock (tags)
            {
                // Gives the first match in tag order; with no match the default pair's Key is
                // null, so the empty string is returned.
                return tags.FirstOrDefault(entry => entry.Value.AppType == details.Type && entry.Value.MachineIpAddr == details.IpAddress).Key ?? string.Empty;
            }
        }

        public uint? GetSlotIndexForClient(ProxyClientDetails details)
        {
            // Null when the client holds no tag.
            return FindTagData(details)?.SlotIndex;
        }

        public bool IsTagAssigned(string tag)
        {
            lock (tags)
            {
                return tags.ContainsKey(tag);
            }
        }
        public void RemakeLocalMachineIpAddressTags(string newIpAddress)
        {
            lock (tags)
            {
                // Only stored values change here; the address is not part of the tag key, so no
                // entry needs re-keying.
                foreach (var entry in tags)
                {
                    if (entry.Value.MachineIpAddr == CurrentServerIpAddress)
                    {
                        entry.Value.MachineIpAddr = newIpAddress;
                        trace.TraceEvent(TraceEventType.Warning, 0, "RemakeLocalMachineIpAddressTags: Slot'{0}' -> Client:{1} {2} {3} {4}", entry.Key, entry.Value.MachineIpAddr, entry.Value.AppType, entry.Value.SlotIndex, entry.Value.NetworkGroupName);
                    }
                }
                // Later calls compare against the new address, so a second change moves the same
                // entries again.
                CurrentServerIpAddress = newIpAddress;
            }
        }
        private string CreateTagString(TagAssignmentData tagData)
        {
            // E.g. a client of type Foo in slot 3 of the local network group gives "LocalFoo3";
            // two clients of one type in the same slot and location share a tag.
            var tag = string.Format("{0}{1}{2}", GetLocationPrefix(tagData.NetworkGroupName), tagData.AppType, tagData.SlotIndex);
            trace.TraceEvent(TraceEventType.Information, 0, "CreateTagString: made {0}", tag);
            return tag;
        }

        public List<string> GetOtherTagsInSameSlot(ProxyClientDetails details)
        {
            lock (tags)
            {
                TagAssignmentData clientData = FindTagData(details);
                if (clientData != null)
                {
                    // Excludes the client's own entry and filters on the network group from the
                    // caller's details, not the group stored with the client's entry.
                    return tags.Where(entry => !entry.Value.Equals(clientData) && entry.Value.NetworkGroupName.Equals(details.NetworkGroup) && entry.Value.SlotIndex.Equals(clientData.SlotIndex)).Select(b => b.Key).ToList();
                }
                return new List<string>();
            }
        }

        private TagAssignmentData FindTagData(ProxyClientDetails details)
        {
            lock (tags)
            {
                // With no match this yields the default pair, so Value is null and callers must
                // check for it.
                var match = tags.FirstOrDefault(entry => entry.Value.AppType == details.Type && entry.Value.MachineIpAddr == details.IpAddress);
                return match.Value;
            }
        }
        private bool RemoveTagByKey(string tag)
        {
            // Callers already inside the lock on tags can call this, because C# lock is re-entrant
            // for the same thread.
            lock (tags)
            {
                if (tags.ContainsKey(tag))
                {
                    TagAssignmentData removed = tags[tag];
                    tags.Remove(tag);
                    RaiseTagEvent(TagRemoved, tag, removed);
                    return true;
                }
                return false;
            }
        }

        void RaiseTagEvent(EventHandler<ProcessHelperPaneEditor> handler, string tag, TagAssignmentData tagData)
        {
            // Copying the delegate to a local keeps it from changing between the null check and
            // the call.
            var e = handler;
            // Handlers get a new TagAssignmentData built from type, address, group and slot with
            // -1 as its last argument, never the stored object itself.
            e?.Invoke(this, new ProcessHelperPaneEditor()
            {
                Tag = tag,
                Data = new TagAssignmentData(tagData.AppType,tagData.MachineIpAddr,tagData.NetworkGroupName, tagData.SlotIndex, -1)
            });
        }


        public void DumpTags()
        {
            lock (tags)
            {
                foreach (var entry in tags)
                {
                    Console.WriteLine("Slot:{0} -> Client:{1} {2} {3} {4} {5}", entry.Key, entry.Value.MachineIpAddr, entry.Value.AppType, entry.Value.SlotIndex, entry.Value.NetworkGroupName, entry.Value.AppProcessId);
                }
            }
        }

        private static string GetLocationPrefix(string networkGroupName)
        {
            // Any group other than the one NetworkGroupManager currently reports is labelled
            // "Remote"; a null group name throws here.
            if (!networkGroupName.Equals(NetworkGroupManager.Instance.GetNetworkGroup()))
            {
                return "Remote";
            }
            return "Local";
        }
    }
}
