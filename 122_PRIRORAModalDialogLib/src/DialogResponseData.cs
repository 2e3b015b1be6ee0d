/*
 * Holds a user's answer to one dialog as a data contract: the dialog's GUID, the response type,
 * and an optional string that defaults to empty rather than null.
 */
using System;
using System.Runtime.Serialization;

namespace PRIRORA.ModalDialogLib
{
    [DataContract]
    public class DialogResponseData
    {
        public DialogResponseData(Guid guid, ResponseType type, string response = "")
        {
            DialogId = guid;
            Type = type;
            ResponseString = response;
        }
        [DataMember]
        public Guid DialogId { get; private set; }
        [DataMember]
        public ResponseType Type { get; private set; }
        [DataMember]
        public string ResponseString { get; private set; }

        public override string ToString()
        {
            return $"Type={Type} message='{ResponseString}' DialogID={DialogId}";
        }
    }
}
