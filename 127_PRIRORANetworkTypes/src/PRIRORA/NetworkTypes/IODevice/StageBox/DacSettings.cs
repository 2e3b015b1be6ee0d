using System;
using System.Runtime.Serialization;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkTypes.IODevice.StageBox
{
    /// <summary>
    /// Settings of one analogue output channel (196 DacViewModel). A partial settings object: only the
    /// fields it was given are set, so only those change.
    /// </summary>
    [DataContract]
    public class DacSettings : IDeepCloneable
    {
        [Flags]
        public enum Fields
        {
            None = 0,
            Name = 1,
            Gain = 2,
        }

        [DataMember] private Fields fieldsSet;
        [DataMember] private string name;
        [DataMember] private double gain;

        public string Name { get { return name; } set { name = value; fieldsSet |= Fields.Name; } }
        public double Gain { get { return gain; } set { gain = value; fieldsSet |= Fields.Gain; } }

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
