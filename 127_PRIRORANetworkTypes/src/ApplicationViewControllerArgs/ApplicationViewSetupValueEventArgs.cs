/*
 * Names an application view for setup only. The three-argument base constructor sets unique id 0,
 * screen ScreenID.NotDefined and IsAlive true.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.ApplicationViewControllerArgs
{
    [ProtoContract]
    [DataContract]
    public class ApplicationViewSetupValueEventArgs : ApplicationViewValueEventArgs
    {
        public ApplicationViewSetupValueEventArgs(ScreenViewMenuRootItem name) :
            base(0, name, ScreenID.NotDefined)
        {
        }

        public ApplicationViewSetupValueEventArgs()
        {
        }
    }
}
