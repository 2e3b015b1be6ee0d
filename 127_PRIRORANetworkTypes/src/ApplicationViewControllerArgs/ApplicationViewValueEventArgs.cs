/*
 * Base event data that identifies an application view by unique id, name, screen and alive flag.
 * The display, select, setup and visibility types extend it. Serializers learn the subtypes from
 * the attributes on this class, so a message typed as this base can carry any of them.
 */
using ProtoBuf;
using System.Runtime.Serialization;
using System.Text;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(ApplicationViewDisplayValueEventArgs))]
    [ProtoInclude(101, typeof(ApplicationViewSelectValueEventArgs))]
    [ProtoInclude(102, typeof(ApplicationViewSetupValueEventArgs))]
    [ProtoInclude(103, typeof(ApplicationViewVisibilityValueEventArgs))]
    [KnownType(typeof(ApplicationViewDisplayValueEventArgs))]
    [KnownType(typeof(ApplicationViewSelectValueEventArgs))]
    [KnownType(typeof(ApplicationViewSetupValueEventArgs))]
    [KnownType(typeof(ApplicationViewVisibilityValueEventArgs))]
    public class ApplicationViewValueEventArgs : ValueEventArgs
    {
        public ApplicationViewValueEventArgs(long appUniqueId, ScreenViewMenuRootItem appName, ScreenID screenId, bool alive)
        {
            ApplicationUniqueId = appUniqueId;
            ApplicationName = appName;
            ScreenId = screenId;
            IsAlive = alive;
        }

        /// <summary>
        /// Same as the four-argument form, with alive set to true.
        /// </summary>
        public ApplicationViewValueEventArgs(long appUniqueId, ScreenViewMenuRootItem appName, ScreenID screenId)
        {
            ApplicationUniqueId = appUniqueId;
            ApplicationName = appName;
            ScreenId = screenId;
            IsAlive = true;
        }

        public ApplicationViewValueEventArgs()
        {
        }

        /// <summary>
        /// The unique id of the application view
        ///</summary>
        [ProtoMember(1)]
        [DataMember()]
        public long ApplicationUniqueId { get; private set; }

        /// <summary>
        /// The friendly name of the application 
        ///</summary>
        [ProtoMember(2)]
        [DataMember()]
        public ScreenViewMenuRootItem ApplicationName { get; private set; }

        /// <summary>
        /// The screen Id that is registering for this information
        ///</summary>
        [ProtoMember(3)]
        [DataMember()]
        public ScreenID ScreenId { get; private set; }

        /// <summary>
        /// A flag to signal that the screen is alive and useable
        /// </summary>
        [DataMember()]
        [ProtoMember(4)]
        public bool IsAlive { get; private set; }

        public override string ToString()
        {
            // Output starts with ValueEventArgs's text, then " Unique ID: 5," on the first line,
            // for example. Then come "Application Name: ..., ScreenId: ...," and "Alive: True",
            // each ending with a line break.
            var eventUpdateString = new StringBuilder(base.ToString());
            eventUpdateString.Append(' ');
            eventUpdateString.AppendLine(string.Format("Unique ID: {0},", ApplicationUniqueId));
            eventUpdateString.AppendLine(string.Format("Application Name: {0}, ScreenId: {1},", ApplicationName, ScreenId));
            eventUpdateString.AppendLine(string.Format("Alive: {0}", IsAlive));

            return eventUpdateString.ToString();
        }
    }
}
