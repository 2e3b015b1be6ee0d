using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// Passed as the eventArgs in a <see cref="Tile.TextValueRequestEvent"/>, indicates this request is considered temporary. <br/>
    /// If given this event type... <br/>
    /// DO NOT set the <see cref="ControlState"/> to <see cref="ControlState.Display"/> <br/> 
    /// DO NOT send any more than a single event back to each requester (store off "busy" event args and use the same handle for all responses)<br/>
    /// </summary>
    [DataContract, ProtoContract]
    public class TempTextValueEventArgs : TextValueEventArgs {
        /// <summary>
        /// The runtime type alone marks the request as temporary. Receivers check the type, not a
        /// flag.
        /// </summary>
        public TempTextValueEventArgs(string txtValue) : base(txtValue) {
        }

        /// <summary> Serialization constructor (empty) </summary>
        public TempTextValueEventArgs() {
        }
    }
}
