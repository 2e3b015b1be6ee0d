/*
 * Holds a serializable record of one dialog: the request's content combined with the creating
 * client's identity and the creation time. One constructor copies another instance and the other
 * merges a RequestData with a ClientIdentification. Only the title, body and progress can be
 * changed after construction. IsTargetedToComponent treats an empty target list as meaning every
 * component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ModalDialogLib
{
    [DataContract]
    public class DialogData
    {
        /// <summary>
        /// Field-by-field copy. TargetApps and IpAddressList are list references, so the copy and
        /// the source share the same list objects, and a change to either list shows in both.
        /// </summary>
        public DialogData(DialogData other)
        {
            SourceId = other.SourceId;
            DialogId = other.DialogId;
            Component = other.Component;
            CreationTime = other.CreationTime;
            CreationIpAddress = other.CreationIpAddress;
            CreationNetworkGroupName = other.CreationNetworkGroupName;
            DialogType = other.DialogType;
            DialogDisplayScope = other.DialogDisplayScope;
            TargetApps = other.TargetApps;
            ButtonType = other.ButtonType;
            ButtonDisplayScope = other.ButtonDisplayScope;
            IpAddressList = other.IpAddressList;
            TitleText = other.TitleText;
            BodyText = other.BodyText;
            Progress = other.Progress;
        }

        /// <summary>
        /// SourceId, Component, address and network group come from the client identification, and
        /// everything else comes from the request. IpAddressList is null when the request was built
        /// without an address list.
        /// </summary>
        public DialogData(RequestData requestData, ClientIdentification clientIdentData, DateTime creationTime)
        {
            SourceId = clientIdentData.ClientGuid;
            DialogId = requestData.DialogId;
            Component = clientIdentData.CompType;
            CreationTime = creationTime;
            CreationIpAddress = clientIdentData.IpAddr;
            CreationNetworkGroupName = clientIdentData.NetworkGroupName;
            DialogType = requestData.DialogType;
            DialogDisplayScope = requestData.DialogDisplayScope;
            TargetApps = requestData.TargetApps;
            ButtonType = requestData.ButtonType;
            ButtonDisplayScope = requestData.ButtonDisplayScope;
            IpAddressList = requestData.IpAddressList;
            TitleText = requestData.TitleText;
            BodyText = requestData.BodyText;
            Progress = requestData.Progress;
        }

        [DataMember]
        public Guid SourceId { get; private set; }

        [DataMember]
        public Guid DialogId { get; private set; }
        [DataMember]
        public ComponentType Component { get; private set; }
        [DataMember]
        public DateTime CreationTime { get; private set; }
        [DataMember]
        public string CreationIpAddress { get; private set; }
        [DataMember]
        public string CreationNetworkGroupName { get; private set; }
        [DataMember]
        public DialogType DialogType { get; private set; }
        [DataMember]
        public NetworkDisplayScope DialogDisplayScope { get; private set; }
        [DataMember]
        public List<ComponentType> TargetApps { get; private set; }
        [DataMember]
        public UserPromptButtonType ButtonType { get; private set; }
        [DataMember]
        public NetworkDisplayScope ButtonDisplayScope { get; private set; }
        [DataMember]
        public List<string> IpAddressList { get; private set; }
        /// <summary>
        /// TitleText, BodyText and Progress have public setters, unlike the other properties, so a
        /// live dialog's text and progress can be updated in place.
        /// </summary>
        [DataMember]
        public string TitleText { get; set; }
        [DataMember]
        public string BodyText { get; set; }
        [DataMember]
        public float Progress { get; set; }

        /// <summary>
        /// An empty TargetApps means all components. For example, an empty list returns true for
        /// any comp, while [OnAir] returns true only for OnAir.
        /// </summary>
        public bool IsTargetedToComponent(ComponentType comp)
        {
            return TargetApps.Contains(comp) || !TargetApps.Any();
        }

        public override string ToString()
        {
            return string.Format("src=[{0}-{1}]:id={2}:{3}:{4}:{5}", CreationIpAddress, Component, DialogId, TitleText,
                DialogType, Progress);
        }

    }
}
