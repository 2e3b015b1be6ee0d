using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;

namespace Project
{
    /// <summary>
    /// Table of client slot tag assignments. Each tag string names a slot (local or remote network group, client type
    /// and slot index) and maps to the <see cref="TagAssignmentData"/> of the client that fills it.
    /// </summary>
    internal class ClientTagAssignments
    {
     public EventHandler<TagAssignmentEventArgs> ClientTagAdded;
     public EventHandler<TagAssignmentEventArgs> ClientTagRemoved;

     private string _currentServerIpAddress;

     /// <summary>
     /// Sorted by tag string, so enumeration and display list slots in ordinal key order. Every
     /// access goes through a lock on this dictionary.
     /// </summary>
     private readonly SortedDictionary<string, TagAssignmentData> AssignmentsBySlotTag = new SortedDictionary<string, TagAssignmentData>();

     public ClientTagAssignments(string currentServerIpAddress)
     {
      CurrentServerIpAddress = currentServerIpAddress;
     }

     private static readonly SeverityTraceSource Logger = new SeverityTraceSource("TagAssignments", SourceLevels.Warning);

     public string CurrentServerIpAddress
     {
      get
      {
       return _currentServerIpAddress;
      }
      private set
      {
       _currentServerIpAddress = value;
      }
     }

     public bool AddTag(TagAssignmentData tagAssignmentData, bool remote)
     {
      // Slot indices are 1-based. Zero is rejected, and so is anything above the remote or local
      // maximum, before a tag string is built.
      if (tagAssignmentData.SlotIndex > (remote ? Server.MaxRemoteClientIndex : Server.MaxLocalClientIndex) || tagAssignmentData.SlotIndex == 0)
      {
       Logger.TraceEvent(TraceEventType.Error, 0, "AddTag: The slot index {0} is invalid", new object[]
       {
        tagAssignmentData.SlotIndex
       });
       return false;
      }
      string text = CreateTagString(tagAssignmentData);
      lock (AssignmentsBySlotTag)
      {
       // A slot already held by the same machine under a different process ID is taken to be a
       // restarted client, and its entry is replaced. Any other holder, including the same process
       // re-adding, is refused.
       if (AssignmentsBySlotTag.ContainsKey(text))
       {
        TagAssignmentData existingData = AssignmentsBySlotTag[text];
        if (existingData.MachineIpAddr == tagAssignmentData.MachineIpAddr && existingData.AppProcessId != tagAssignmentData.AppProcessId)
        {
         Logger.TraceEvent(TraceEventType.Warning, 0, string.Format("AddTag: Replacing tag data {0} for client at {1} whose Process ID has changed from {2} to {3}", new object[]
         {
          tagAssignmentData,
          tagAssignmentData.MachineIpAddr,
          existingData.AppProcessId,
          tagAssignmentData.AppProcessId
         }));
        }
        else
        {
         Logger.TraceEvent(TraceEventType.Error, 0, string.Format("AddTag: {0} client Tag {1} is already assigned to {2}:{3}", new object[]
         {
          remote ? "remote" : "local",
          text,
          existingData.MachineIpAddr,
          existingData.AppProcessId
         }));
         return false;
        }
       }
       // The Added event is raised inside the lock, so handlers run while the table is locked and
       // must not block on another thread that uses it.
       AssignmentsBySlotTag[text] = tagAssignmentData;
       OnAssignmentChanged(ClientTagAdded, text, tagAssignmentData);
      }
      return true;
     }

     public bool RemoveTag(TagAssignmentData tagData)
     {
      string text = CreateTagString(tagData);
      lock (AssignmentsBySlotTag)
      {
       if (AssignmentsBySlotTag.ContainsKey(text))
       {
        TagAssignmentData tagAssignmentData = AssignmentsBySlotTag[text];
        // Only the exact holder (same machine and process ID) may free a slot. A mismatch is
        // logged and leaves the entry in place.
        if (tagAssignmentData.AppProcessId == tagData.AppProcessId && tagAssignmentData.MachineIpAddr == tagData.MachineIpAddr)
        {
         return RemoveTag(text);
        }
        Logger.TraceEvent(TraceEventType.Error, 0, string.Format("RemoveTag: failed to remove client Tag {0}: found tag data {1}:{2} ", text, tagAssignmentData.MachineIpAddr, tagAssignmentData.AppProcessId) + string.Format("does not match incoming data {0}:{1}", tagData.MachineIpAddr, tagData.AppProcessId));
       }
       return false;
      }
     }

     /// <summary>
     /// Remove all tag assignments held by clients on the specified host.
     /// </summary>
     /// <param name="remoteHostIp">The IP address of the host whose clients' tags are removed</param>
     /// <returns>True if any tag was removed.</returns>
     public bool RemoveTagsForMachine(string remoteHostIp)
     {
      if (string.IsNullOrWhiteSpace(remoteHostIp))
      {
       return false;
      }
      lock (AssignmentsBySlotTag)
      {
       // Matches are copied to an array first, because removing entries while enumerating the
       // SortedDictionary would throw.
       KeyValuePair<string, TagAssignmentData>[] array = AssignmentsBySlotTag
        .Where(kvPair => kvPair.Value.MachineIpAddr.Equals(remoteHostIp))
        .ToArray();
       foreach (KeyValuePair<string, TagAssignmentData> keyValuePair in array)
       {
        RemoveTag(keyValuePair.Key);
       }
       return array.Length != 0;
      }
     }

     /// <summary>
     /// Get slot tag string for a slot filled by the client at the specifed componentInfo;
     /// <para>N.B. only <see cref="ProxyClientDetails.IpAddress"/> and <see cref="ProxyClientDetails.Type"/> are examined.</para>
     /// <para>Note that any repeater appID of this type is not examined, so this should be used only for 1-per-processor
     /// App types like drivers and network managers.
     /// </para>
     /// </summary>
     /// <param name="appInfo">The componentInfo that identifies the client</param>
     /// <returns>The string of the slot tag filled by the specifed client, or an empty string if none is found.</returns>
     public string GetAssignedTag(ProxyClientDetails appInfo)
     {
      lock (AssignmentsBySlotTag)
      {
       KeyValuePair<string, TagAssignmentData> keyValuePair = AssignmentsBySlotTag.FirstOrDefault(kvPair => kvPair.Value.AppType == appInfo.Type && kvPair.Value.MachineIpAddr == appInfo.IpAddress);
       // FirstOrDefault on a KeyValuePair yields a default pair with a null Key when nothing
       // matches, so an empty string is returned instead.
       return keyValuePair.Key ?? string.Empty;
      }
     }

     /// <summary>
     /// Get the slot index assigned to the requested client
     /// <para>N.B. only <see cref="ProxyClientDetails.IpAddress"/> and <see cref="ProxyClientDetails.Type"/> are examined.</para>
     /// </summary>
     /// <param name="appInfo">The client of interest</param>
     /// <returns>The slot index tag assigned to this client, or null if no matching tag assignment was found.</returns>
     public uint? GetSlotIndex(ProxyClientDetails appInfo)
     {
      TagAssignmentData assignedTagData = GetAppTagAssignmentData(appInfo);
      return assignedTagData?.SlotIndex;
     }

     /// <summary>
     /// Test to see if there is a tag assignment to a client which matches this tag string
     /// </summary>
     /// <param name="controlTagString">A slot tag string</param>
     /// <returns>True if has the client.</returns>
     public bool ServerHasClient(string controlTagString)
     {
      lock (AssignmentsBySlotTag)
      {
       return AssignmentsBySlotTag.ContainsKey(controlTagString);
      }
     }

     /// <summary>
     /// Look for any occurences of the current server IP address and replace with the specified new IP address
     /// </summary>
     /// <param name="newServerIpAddress">IP address for the Server code</param>
     public void UpdateLocalServerIp(string newServerIpAddress)
     {
      lock (AssignmentsBySlotTag)
      {
       foreach (KeyValuePair<string, TagAssignmentData> keyValuePair in AssignmentsBySlotTag)
       {
        if (keyValuePair.Value.MachineIpAddr == CurrentServerIpAddress)
        {
         // The value objects are mutated in place. Keys do not contain the IP, so the dictionary
         // is never modified during enumeration.
         keyValuePair.Value.MachineIpAddr = newServerIpAddress;
         Logger.TraceEvent(TraceEventType.Warning, 0, "RemakeLocalMachineIpAddressTags: Slot'{0}' -> Client:{1} {2} {3} {4}", new object[]
         {
          keyValuePair.Key,
          keyValuePair.Value.MachineIpAddr,
          keyValuePair.Value.AppType,
          keyValuePair.Value.SlotIndex,
          keyValuePair.Value.NetworkGroupName
         });
        }
       }
       // Updated last, because the loop compares against the old address.
       CurrentServerIpAddress = newServerIpAddress;
      }
     }

     private string CreateTagString(TagAssignmentData tagAssignmentData)
     {
      // The tag is "Local" or "Remote" followed by app type and slot index, for example "Remote" +
      // type + 3. Machine IP is not part of the key, so one slot holds one client.
      string text = string.Format("{0}{1}{2}", IsLocalNetworkGroup(tagAssignmentData.NetworkGroupName), tagAssignmentData.AppType, tagAssignmentData.SlotIndex);
      Logger.TraceEvent(TraceEventType.Information, 0, "CreateTagString: made {0}", new object[]
      {
       text
      });
      return text;
     }


     public List<string> TagsOfSameAssignment(ProxyClientDetails appInfo)
     {
      lock (AssignmentsBySlotTag)
      {
       TagAssignmentData tagAssignmentData = GetAppTagAssignmentData(appInfo);
       if (tagAssignmentData != null)
       {
        // Returns the other tags in the caller's network group that share this client's slot
        // index, excluding the client's own entry.
        return AssignmentsBySlotTag
         .Where(kvPair => !kvPair.Value.Equals(tagAssignmentData) && kvPair.Value.NetworkGroupName.Equals(appInfo.NetworkGroup) && kvPair.Value.SlotIndex.Equals(tagAssignmentData.SlotIndex))
         .Select(kvPair => kvPair.Key)
         .ToList();
       }
       return new List<string>();
      }
     }


     private TagAssignmentData GetAppTagAssignmentData(ProxyClientDetails appInfo)
     {
      // The lock is reentrant, so calling this from TagsOfSameAssignment while the lock is held
      // does not deadlock.
      lock (AssignmentsBySlotTag)
      {
       KeyValuePair<string, TagAssignmentData> keyValuePair = AssignmentsBySlotTag.FirstOrDefault(kvPair => kvPair.Value.AppType == appInfo.Type && kvPair.Value.MachineIpAddr == appInfo.IpAddress);
       return keyValuePair.Value;
      }
     }

     private bool RemoveTag(string tagString)
     {
      lock (AssignmentsBySlotTag)
      {
       if (AssignmentsBySlotTag.ContainsKey(tagString))
       {
        TagAssignmentData tagData = AssignmentsBySlotTag[tagString];
        AssignmentsBySlotTag.Remove(tagString);
        OnAssignmentChanged(ClientTagRemoved, tagString, tagData);
        return true;
       }
       return false;
      }
     }


     private void OnAssignmentChanged(EventHandler<TagAssignmentEventArgs> tagEvent, string tagString, TagAssignmentData tagData)
     {
      EventHandler<TagAssignmentEventArgs> eventHandler = tagEvent;
      if (eventHandler != null)
      {
       eventHandler(this, new TagAssignmentEventArgs
       {
        Tag = tagString,
        Data = new TagAssignmentData(tagData.AppType, tagData.MachineIpAddr, tagData.NetworkGroupName, tagData.SlotIndex, -1)
       });
      }
     }


     /// <summary>
     /// Print the table of client tag strings and client data to the console
     /// </summary>
     public void DisplayTagAssignments()
     {
      lock (AssignmentsBySlotTag)
      {
       foreach (KeyValuePair<string, TagAssignmentData> keyValuePair in AssignmentsBySlotTag)
       {
        Console.WriteLine("Slot:{0} -> Client:{1} {2} {3} {4} {5}", new object[]
        {
         keyValuePair.Key,
         keyValuePair.Value.MachineIpAddr,
         keyValuePair.Value.AppType,
         keyValuePair.Value.SlotIndex,
         keyValuePair.Value.NetworkGroupName,
         keyValuePair.Value.AppProcessId
        });
       }
      }
     }

     private static string IsLocalNetworkGroup(string networkGroupName)
     {
      // Throws if the group name is null. Any name other than the manager's current group counts
      // as remote.
      if (!networkGroupName.Equals(NetworkGroupManager.Instance.GetNetworkGroup()))
      {
       return "Remote";
      }
      return "Local";
     }
    }
}
