using System;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Settings of an AES input pair (196 AesInputPairViewModel). A partial settings object: only the
    /// fields in <see cref="FieldsSet"/> were sent, so only those change.
    /// </summary>
    [DataContract]
    public class AesInputPairSettings : IDeepCloneable
    {
        [Flags]
        public enum Fields
        {
            None = 0,
            LockStatus = 1,
            SrcEnabled = 2,
        }

        [DataMember] private bool lockStatus;
        [DataMember] private bool srcEnabled;

        /// <summary>The fields this settings object carries.</summary>
        [DataMember]
        public Fields FieldsSet { get; private set; }

        public bool LockStatus
        {
            get { return lockStatus; }
            set { lockStatus = value; FieldsSet |= Fields.LockStatus; }
        }

        public bool SrcEnabled
        {
            get { return srcEnabled; }
            set { srcEnabled = value; FieldsSet |= Fields.SrcEnabled; }
        }

        public object DeepClone()
        {
            return MemberwiseClone();
        }
    }
}
