using System;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>
    /// Settings of one analogue input channel (196 AdcViewModel). A partial settings object: only the
    /// fields it was given are set, so only those change.
    /// </summary>
    [DataContract]
    public class AdcSettings : IDeepCloneable
    {
        [Flags]
        public enum Fields
        {
            None = 0,
            Name = 1,
            HighSensitivity = 2,
            PhantomPower = 4,
            Attention = 8,
            Pad = 16,
            Filter = 32,
            Limiter = 64,
        }

        [DataMember] private Fields fieldsSet;
        [DataMember] private string name;
        [DataMember] private bool highSensitivity;
        [DataMember] private bool phantomPower;
        [DataMember] private bool attention;
        [DataMember] private bool pad;
        [DataMember] private bool filter;
        [DataMember] private bool limiter;

        public string Name { get { return name; } set { name = value; fieldsSet |= Fields.Name; } }
        public bool HighSensitivity { get { return highSensitivity; } set { highSensitivity = value; fieldsSet |= Fields.HighSensitivity; } }
        public bool PhantomPower { get { return phantomPower; } set { phantomPower = value; fieldsSet |= Fields.PhantomPower; } }
        public bool Attention { get { return attention; } set { attention = value; fieldsSet |= Fields.Attention; } }
        public bool Pad { get { return pad; } set { pad = value; fieldsSet |= Fields.Pad; } }
        public bool Filter { get { return filter; } set { filter = value; fieldsSet |= Fields.Filter; } }
        public bool Limiter { get { return limiter; } set { limiter = value; fieldsSet |= Fields.Limiter; } }

        public bool FieldIsSet(Fields field)
        {
            return (fieldsSet & field) == field;
        }

        public object DeepClone()
        {
            return MemberwiseClone();
        }
    }
}
