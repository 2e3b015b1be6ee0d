using System;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// Settings of an AES output pair; members are added by the parts that name them. A partial settings
    /// object (196 AesOutputPairViewModel): only the fields it was given are set, so only those change.
    /// </summary>
    [DataContract]
    public class AesOutputPairSettings : IDeepCloneable
    {
        [Flags]
        public enum Fields
        {
            None = 0,
            SrcEnabled = 1,
            Clock = 2,
            Rate = 4,
        }

        [DataMember] private Fields fieldsSet;
        [DataMember] private bool srcEnabled;
        [DataMember] private ClockSelection clock;
        [DataMember] private Rate rateSelection;

        public bool SrcEnabled { get { return srcEnabled; } set { srcEnabled = value; fieldsSet |= Fields.SrcEnabled; } }
        public ClockSelection Clock { get { return clock; } set { clock = value; fieldsSet |= Fields.Clock; } }
        public Rate RateSelection { get { return rateSelection; } set { rateSelection = value; fieldsSet |= Fields.Rate; } }

        public bool FieldIsSet(Fields field)
        {
            return (fieldsSet & field) == field;
        }

        public object DeepClone()
        {
            return MemberwiseClone();
        }

        public enum ClockSelection
        {
        Internal,
            Incoming,
        }

        public enum Rate
        {
        Default,
            X1,
        X2,
            X4,
        }
    }
}
