/*
 * Defines two serializable work requests that a client runs through DoTheClientWork: one safely
 * shuts down a named project item, the other switches the client to interactive GC mode.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
    [DataContract]
    [ProtoContract]
    public class SafeShutdownWorkRequest : ClientWorkRequest
    {
        public SafeShutdownWorkRequest(string itemName, string proxyTagName)
            : base(proxyTagName)
        {
            Description = "Safe shutdown item " + itemName + " for " + proxyTagName;

            // The item name travels as the first input data element, which DoTheClientWork reads
            // back.
            InputData.Add(new WorkElementStringData { StringData = itemName });
        }

        private SafeShutdownWorkRequest()
        {
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            // Throws NullReferenceException when the first element is missing or is not
            // WorkElementStringData.
            var itemName = (InputData.FirstOrDefault() as WorkElementStringData).StringData;

            client.SafeShutdownProjectItem(itemName);
        }
    }

    [DataContract]
    [ProtoContract]
    class SetInteractiveGcModeWorkRequest : ClientWorkRequest
    {
        public SetInteractiveGcModeWorkRequest()
        {
        }

        public SetInteractiveGcModeWorkRequest(string clientTagName)
            : base(clientTagName)
        {
            Description = "Set interactive GC mode for " + clientTagName;
        }

        protected override void DoTheClientWork(IProjectClient client)
        {
            client.SetInteractiveGcMode();
        }
    }
}
