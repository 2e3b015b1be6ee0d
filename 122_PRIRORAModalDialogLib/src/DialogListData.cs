/*
 * Holds a numbered list of dialogs from one source GUID as a data contract. A null list becomes an
 * empty one, so the Count in ToString never sees null for constructed instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.ModalDialogLib
{
    [DataContract]
    public class DialogListData
    {
        public DialogListData(Guid originatorGuid, int seqNo, List<DialogData> dialogDatas)
        {
            SourceId = originatorGuid;
            SeqNo = seqNo;
            Dialogs = dialogDatas ?? new List<DialogData>();
        }

        [DataMember]
        public int SeqNo { get; private set; }
        [DataMember]
        public Guid SourceId { get; private set; }
        [DataMember]
        public List<DialogData> Dialogs { get; private set; }

        public override string ToString()
        {
            return $"Source ID={SourceId} Seq={SeqNo} count={Dialogs.Count}";
        }
    }
}
