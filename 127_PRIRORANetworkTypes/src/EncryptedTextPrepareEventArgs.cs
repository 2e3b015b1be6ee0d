/*
 * Prepare-event data carrying a password for encrypted text; ToString prints <hidden> in place of
 * the password.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class EncryptedTextPrepareEventArgs : PrepareEventArgs
    {
        public EncryptedTextPrepareEventArgs()
        {
            Password = null;
        }

        [DataMember]
        [ProtoMember(1)]
        public string Password { get; set; }

        public override string ToString()
        {
            return base.ToString() + " Password=<hidden>";
        }
    }
}
