/*
 * Application view event that carries an IsVisible flag. Its constructor uses the three-argument
 * base form, so IsAlive is always true when built this way. Its ProtoMember 1 sits in the
 * subtype's own message and does not clash with the base's member 1.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    [ProtoContract]
    [DataContract]
    public class ApplicationViewVisibilityValueEventArgs : ApplicationViewValueEventArgs
    {
        public ApplicationViewVisibilityValueEventArgs(long appUniqueId, ScreenViewMenuRootItem name, bool visible,
            ScreenID screenId) : base(appUniqueId, name, screenId)
        {
            IsVisible = visible;
        }

        public ApplicationViewVisibilityValueEventArgs()
        {
        }

        /// <summary>
        ///     Specifies if the application is visible in display or select
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        public bool IsVisible { get; private set; }
    }
}
