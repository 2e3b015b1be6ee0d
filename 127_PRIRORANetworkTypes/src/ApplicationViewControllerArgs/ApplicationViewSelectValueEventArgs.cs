/*
 * Adds a Show flag to an application view event for the selection list.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    [ProtoContract]
    [DataContract]
    public class ApplicationViewSelectValueEventArgs : ApplicationViewValueEventArgs
    {
        public ApplicationViewSelectValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId, bool show, bool alive)
            : base(appUniqueId, name, screenId, alive)
        {
            Show = show;
        }

        /// <summary>
        /// Shorthand that sets both Show and IsAlive to true.
        /// </summary>
        public ApplicationViewSelectValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, ScreenID screenId)
            : base(appUniqueId, name, screenId, true)
        {
            Show = true;
        }

        public ApplicationViewSelectValueEventArgs()
        {
        }

        /// <summary>
        /// Specifies if the application is available for selection
        ///</summary>
        [DataMember()]
        [ProtoMember(1)]
        public bool Show { get; private set; }

        public override string ToString()
        {
            // The base text ends with a line break, so the Show value lands on its own line after
            // the Alive line.
            return base.ToString() + $" Show={Show}";
        }
    }
}
